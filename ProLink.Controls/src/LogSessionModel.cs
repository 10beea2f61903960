/*
 * Holds one logging session: a Guid identifier, newly generated for each instance, and a list of
 * sub-sessions that each carry their own timing and devices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace ProLink.Controls
{
    public class LogSessionModel
    {
        #region Private Members
        private Guid _Id;
      
        private List<LogSubSessionModel> _LogSubSessions;
        #endregion

        #region Constructor
        public LogSessionModel()
        {
            _Id = Guid.NewGuid();
            // The list starts empty rather than null, so callers can add sub-sessions at once. The
            // setter can still replace it, with null as well.
            _LogSubSessions = new List<LogSubSessionModel>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the SessionId.
        /// </summary>
        public Guid Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        /// <summary>
        /// Gets or sets the SubSession Collection.
        /// </summary>
        public List<LogSubSessionModel> LogSubSessions
        {
            get { return _LogSubSessions; }
            set { _LogSubSessions = value; }
        }

        #endregion
    }
}
