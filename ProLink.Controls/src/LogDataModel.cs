using System;
using System.Runtime.CompilerServices;

namespace ProLink.Controls
{
    /// <summary>
    /// One logged sample of a variable at a given time.
    /// </summary>
    public class LogDataModel
    {
        #region Private Members
        private string _Name;
        /// <summary>
        /// Stored as text, so the value is kept as formatted and not as a number.
        /// </summary>
        private string _Value;
        private string _Unit;
        /// <summary>
        /// Defaults to DateTime.MinValue until set.
        /// </summary>
        private DateTime _Time;
        private string _SpecialUnit;
        private string _UnitText;
       
        #endregion

        #region Constructor
        public LogDataModel()
        {
           
        }
        #endregion

        #region Properties


        public string UnitText
        {
            get { return _UnitText; }
            set { _UnitText = value; }
        }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// Gets or sets the Unit.
        /// </summary>
        public string Unit
        {
            get { return _Unit; }
            set { _Unit = value; }
        }

        /// <summary>
        /// Gets or sets the Time.
        /// </summary>
        public DateTime Time
        {
            get { return _Time; }
            set { _Time = value; }
        }

        /// <summary>
        /// Gets or sets the SpecialUnit.
        /// </summary>
        public string SpecialUnit
        {
            get { return _SpecialUnit; }
            set { _SpecialUnit = value; }
        }

        #endregion
    }
}
