/*
 * Maps one row of the MVTestInfo table, holding text fields such as company, location, tester,
 * test name and version, and links it to a parent report through ReportID. Scalar setters raise
 * PropertyChanging and PropertyChanged around each value that actually changes. The MVReport and
 * RFMVReport setters both keep the parent's MVTestInfo collection in step and write the parent's
 * ID straight into _reportID, so the key follows whichever parent was set last. Once the MVReport
 * reference has been loaded or assigned, the ReportID setter throws on any change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Data.Linq.Mapping;

namespace ProLink.DataEntityLibrary
{
    [Table(Name = "MVTestInfo")]
    public class MVTestInfo : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// One shared argument object is passed for every changing notification; only the changed
        /// event carries the property name.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs("");

        private string _company;
        private string _instrumentOwner;
        private string _note;
        private string _location;
        private string _appService;
        private string _reportID;
        private string _telephone;
        private string _testedBy;
        private string _testName;
        private string _prolinkVersion;
        /// <summary>
        /// Its HasLoadedOrAssignedValue flag is the one condition the ReportID setter checks before
        /// it refuses a change.
        /// </summary>
        private DbLinq.Data.Linq.EntityRef<MVReport> _MVReport;
        /// <summary>
        /// Also writes _reportID when it is set, with no guard of its own.
        /// </summary>
        private DbLinq.Data.Linq.EntityRef<RFMVReport> _RFMVReport;

        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            // Taking a local copy means the handler cannot become null between the check and the
            // call if a subscriber is removed at that moment.
            PropertyChangingEventHandler handler = this.PropertyChanging;
            if ((handler != null))
            {
                handler(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if ((handler != null))
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public MVTestInfo()
        {
        }

        /// <summary>
        /// The association joins this row's ReportID to the report's ID and marks this side as the
        /// foreign key. Because ReportID is also the whole primary key, a report ID can have at
        /// most one test-info row.
        /// </summary>
        [Association(Storage = "_MVReport", OtherKey = "ID", ThisKey = "ReportID", Name = "fk_MVTestInfo_0", IsForeignKey = true)]
        [System.Diagnostics.DebuggerNonUserCode]
        public MVReport MVReport
        {
            get
            {
                return _MVReport.Entity;
            }
            set
            {
                // An identity check: reassigning the report that is already linked ends here, and
                // that is what ends the re-entrant calls from the report's callbacks.
                if ((object)_MVReport.Entity != (object)value)
                {
                    if (_MVReport.Entity != null)
                    {
                        MVReport previous = _MVReport.Entity;
                        // The reference is cleared before Remove. When the report's remove
                        // callback sets MVReport to null again, that nested call sees null and
                        // returns.
                        _MVReport.Entity = null;
                        previous.MVTestInfo.Remove(this);
                    }
                    // The new reference is stored before Add, so the report's add callback, which
                    // sets MVReport to the same report, finds it equal and stops.
                    _MVReport.Entity = value;
                    if (value != null)
                    {
                        value.MVTestInfo.Add(this);
                        // The field is written directly, so the ReportID guard and its change
                        // events are skipped. For example, a report with ID "T7" gives ReportID
                        // "T7".
                        _reportID = value.ID;
                    }
                    else
                    {
                        // Unlinking leaves the key null, even though the column is declared
                        // non-nullable.
                        _reportID = null;
                    }
                }
            }
        }

        [Column(Storage = "_appService", Name = "AppService", DbType = "nvarchar(50)", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string AppService
        {
            get
            {
                return _appService;
            }
            set
            {
                if (_appService != value)
                {
                    SendPropertyChanging();
                    _appService = value;
                    SendPropertyChanged("AppService");
                }
            }
        }

        /// <summary>
        /// The setter does not check length against the declared char(20).
        /// </summary>
        [Column(Storage = "_location", Name = "Location", DbType = "char(20)", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string Location
        {
            get
            {
                return _location;
            }
            set
            {
                if (_location != value)
                {
                    SendPropertyChanging();
                    _location = value;
                    SendPropertyChanged("Location");
                }
            }
        }

        [Column(Storage = "_company", Name = "Company", DbType = "char(20)", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string Company
        {
            get
            {
                return _company;
            }
            set
            {
                if (_company != value)
                {
                    SendPropertyChanging();
                    _company = value;
                    SendPropertyChanged("Company");
                }
            }
        }

        [Column(Storage = "_instrumentOwner", Name = "InstrumentOwner", DbType = "char(20)", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string InstrumentOwner
        {
            get
            {
                return _instrumentOwner;
            }
            set
            {
                if (_instrumentOwner != value)
                {
                    SendPropertyChanging();
                    _instrumentOwner = value;
                    SendPropertyChanged("InstrumentOwner");
                }
            }
        }

        [Column(Storage = "_note", Name = "Note", DbType = "nvarchar(50)", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string Note
        {
            get
            {
                return _note;
            }
            set
            {
                if (_note != value)
                {
                    SendPropertyChanging();
                    _note = value;
                    SendPropertyChanged("Note");
                }
            }
        }

        /// <summary>
        /// ReportID is the whole primary key and is declared non-nullable; in normal use it gets
        /// its value from the parent links below.
        /// </summary>
        [Column(Storage = "_reportID", Name = "ReportID", DbType = "nvarchar(100)", IsPrimaryKey = true, AutoSync = AutoSync.Never, CanBeNull = false)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string ReportID
        {
            get
            {
                return _reportID;
            }
            set
            {
                if (_reportID != value)
                {
                    // Only _MVReport is checked. A link set through RFMVReport does not block this
                    // setter.
                    if (_MVReport.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    // The changing event fires before the write and the changed event after it, so
                    // listeners can read the old value first.
                    SendPropertyChanging();
                    _reportID = value;
                    SendPropertyChanged("ReportID");
                }
            }
        }

        [Column(Storage = "_telephone", Name = "Telephone", DbType = "char(20)", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string Telephone
        {
            get
            {
                return _telephone;
            }
            set
            {
                if (_telephone != value)
                {
                    SendPropertyChanging();
                    _telephone = value;
                    SendPropertyChanged("Telephone");
                }
            }
        }

        [Column(Storage = "_testedBy", Name = "TestedBy", DbType = "char(20)", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string TestedBy
        {
            get
            {
                return _testedBy;
            }
            set
            {
                if (_testedBy != value)
                {
                    SendPropertyChanging();
                    _testedBy = value;
                    SendPropertyChanged("TestedBy");
                }
            }
        }

        [Column(Storage = "_testName", Name = "TestName", DbType = "char(20)", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string TestName
        {
            get
            {
                return _testName;
            }
            set
            {
                if (_testName != value)
                {
                    SendPropertyChanging();
                    _testName = value;
                    SendPropertyChanged("TestName");
                }
            }
        }

        [Column(Storage = "_prolinkVersion", Name = "ProlinkVersion", DbType = "char(10)", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string ProlinkVersion
        {
            get
            {
                return _prolinkVersion;
            }
            set
            {
                if (_prolinkVersion != value)
                {
                    SendPropertyChanging();
                    _prolinkVersion = value;
                    SendPropertyChanged("ProlinkVersion");
                }
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public RFMVReport RFMVReport
        {
            get
            {
                return _RFMVReport.Entity;
            }
            set
            {
                // The same identity check as MVReport, here against the RFMVReport parent.
                if ((object)_RFMVReport.Entity != (object)value)
                {
                    if (_RFMVReport.Entity != null)
                    {
                        RFMVReport previous = _RFMVReport.Entity;
                        // The reference is cleared before calling Remove on the old parent's
                        // MVTestInfo collection.
                        _RFMVReport.Entity = null;
                        previous.MVTestInfo.Remove(this);
                    }
                    _RFMVReport.Entity = value;
                    if (value != null)
                    {
                        value.MVTestInfo.Add(this);
                        // Overwrites any key that the MVReport setter wrote earlier; the two
                        // parents share this one field.
                        _reportID = value.ID;
                    }
                    else
                    {
                        // Clearing this link nulls the key, even if an MVReport reference is still
                        // held.
                        _reportID = null;
                    }
                }
            }
        }
    }
}
