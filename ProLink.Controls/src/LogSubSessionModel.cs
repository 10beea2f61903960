using System;

namespace ProLink.Controls
{
    /// <summary>
    /// One timed part of a session with its interval, timing and logged devices.
    /// </summary>
    public class LogSubSessionModel
    {
        #region Private Members
        private Guid _SubSessionId;
        /// <summary>
        /// Read together with TimeUnit; the number alone has no unit.
        /// </summary>
        private int _TimeInterval;
        private string _TimeUnit;
        private DateTime _StartTime;
        private DateTime _StopTime;
        /// <summary>
        /// Null means no scheduled start was set.
        /// </summary>
        private DateTime? _ScheduledStartTime;
        private DateTime? _ScheduledStopTime;
        /// <summary>
        /// Devices are keyed by Tag, so two devices with the same Tag cannot both be added.
        /// </summary>
        private LogDevieModelList _LogDevices;
        #endregion

        #region Constructor
        public LogSubSessionModel()
        {
            _SubSessionId=Guid.NewGuid(); 
            this.LogDevices = new LogDevieModelList();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the SubSessionId.
        /// </summary>
        public Guid SubSessionId
        {
            get { return _SubSessionId; }
            set { _SubSessionId = value; }
        }

        /// <summary>
        /// Gets or sets the Time Interval for Logging.
        /// </summary>
        public int TimeInterval
        {
            get { return _TimeInterval; }
            set { _TimeInterval = value; }
        }

        /// <summary>
        /// Gets or sets the Time Unit for Logging.
        /// </summary>
        public string TimeUnit
        {
            get { return _TimeUnit; }
            set { _TimeUnit = value; }
        }

        /// <summary>
        /// Gets or sets the Start Time for Logging.
        /// </summary>
        public DateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        /// <summary>
        /// Gets or sets the Stop Time for Logging.
        /// </summary>
        public DateTime StopTime
        {
            get { return _StopTime; }
            set { _StopTime = value; }
        }

        /// <summary>
        /// Gets or sets the Scheduled Start Time for Logging.
        /// </summary>
        public DateTime? ScheduledStartTime
        {
            get { return _ScheduledStartTime; }
            set { _ScheduledStartTime = value; }
        }

        /// <summary>
        /// Gets or sets the Scheduled Stop Time for Logging.
        /// </summary>
        public DateTime? ScheduledStopTime
        {
            get { return _ScheduledStopTime; }
            set { _ScheduledStopTime = value; }
        }

        /// <summary>
        /// Gets or sets the Log Devices.
        /// </summary>
        public LogDevieModelList LogDevices
        {
            get
            {
                return _LogDevices;
            }
            set
            {
                _LogDevices = value;
            }
        }
        #endregion
    }
}
