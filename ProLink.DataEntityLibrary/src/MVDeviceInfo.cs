/*
 * Maps one row of the MVDeviceInfo table, holding sensor and transmitter details for a report, to
 * an object that raises a changing event before and a changed event after each real change to a
 * mapped column. ReportID is both this row's primary key and its link to a parent report. Setting
 * MVReport or RFMVReport also updates that parent's MVDeviceInfo collection and copies the
 * parent's ID straight into the key field. Once the MVReport reference has been loaded or
 * assigned, changing ReportID through its own setter throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Data.Linq.Mapping;

namespace ProLink.DataEntityLibrary
{
    [Table(Name = "MVDeviceInfo")]
    public class MVDeviceInfo : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// One static instance is reused for every PropertyChanging raise rather than building
        /// arguments per property, unlike SendPropertyChanged, which passes the real property name.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs("");

        private string _reportID;
        private string _sensorModel;
        private string _tag;
        private string _transmitterModel;
        private string _transmitterSerialNumber;
        /// <summary>
        /// Holds the mapped parent report; its HasLoadedOrAssignedValue flag is what makes the
        /// ReportID setter refuse changes.
        /// </summary>
        private DbLinq.Data.Linq.EntityRef<MVReport> _MVReport;
        /// <summary>
        /// Second parent reference that writes the same _reportID field as _MVReport, so whichever
        /// of the two setters ran last decides the stored key.
        /// </summary>
        private DbLinq.Data.Linq.EntityRef<RFMVReport> _RFMVReport;

        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot leave a null delegate to invoke.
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

        public MVDeviceInfo()
        {
        }

        /// <summary>
        /// ReportID alone is the primary key, so each report ID can have at most one row in this
        /// table; the mapping also declares the column non-nullable.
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
                    // Once a report reference exists, the key has to follow that reference, so a
                    // direct change to a different value throws. Only _MVReport is checked here,
                    // not _RFMVReport.
                    if (_MVReport.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    // Changing is raised before the field is written and changed after it, so
                    // listeners see the old value first and the new value second.
                    SendPropertyChanging();
                    _reportID = value;
                    SendPropertyChanged("ReportID");
                }
            }
        }

        [Column(Storage = "_sensorModel", Name = "SensorModel", DbType = "nvarchar(50)", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string SensorModel
        {
            get
            {
                return _sensorModel;
            }
            set
            {
                if (_sensorModel != value)
                {
                    SendPropertyChanging();
                    _sensorModel = value;
                    SendPropertyChanged("SensorModel");
                }
            }
        }

        [Column(Storage = "_tag", Name = "Tag", DbType = "char(10)", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                if (_tag != value)
                {
                    SendPropertyChanging();
                    _tag = value;
                    SendPropertyChanged("Tag");
                }
            }
        }

        [Column(Storage = "_transmitterModel", Name = "TransmitterModel", DbType = "char(20)", AutoSync = AutoSync.Never, CanBeNull = false)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string TransmitterModel
        {
            get
            {
                return _transmitterModel;
            }
            set
            {
                if (_transmitterModel != value)
                {
                    SendPropertyChanging();
                    _transmitterModel = value;
                    SendPropertyChanged("TransmitterModel");
                }
            }
        }

        [Column(Storage = "_transmitterSerialNumber", Name = "TransmitterSerialNumber", DbType = "char(20)", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string TransmitterSerialNumber
        {
            get
            {
                return _transmitterSerialNumber;
            }
            set
            {
                if (_transmitterSerialNumber != value)
                {
                    SendPropertyChanging();
                    _transmitterSerialNumber = value;
                    SendPropertyChanged("TransmitterSerialNumber");
                }
            }
        }

        [Association(Storage = "_MVReport", OtherKey = "ID", ThisKey = "ReportID", Name = "fk_MVDeviceInfo_0", IsForeignKey = true)]
        [System.Diagnostics.DebuggerNonUserCode]
        public MVReport MVReport
        {
            get
            {
                return _MVReport.Entity;
            }
            set
            {
                // Comparing as object tests reference identity. Assigning the report that is
                // already linked does nothing, which is what stops the re-entrant calls below.
                if ((object)_MVReport.Entity != (object)value)
                {
                    if (_MVReport.Entity != null)
                    {
                        MVReport previous = _MVReport.Entity;
                        // The reference is cleared before Remove is called. If the parent's remove
                        // callback sets MVReport to null again, that call finds null already
                        // stored and returns, instead of recursing.
                        _MVReport.Entity = null;
                        previous.MVDeviceInfo.Remove(this);
                    }
                    // The new reference is stored before Add is called. If the parent's add
                    // callback assigns this same report back, the identity check above ends that
                    // call at once.
                    _MVReport.Entity = value;
                    if (value != null)
                    {
                        value.MVDeviceInfo.Add(this);
                        // The key is written to the field directly, skipping the ReportID setter,
                        // so neither its exception nor any change events fire. For example, a
                        // parent with ID "R1" leaves ReportID set to "R1".
                        _reportID = value.ID;
                    }
                    else
                    {
                        // Unlinking from a report also clears the key.
                        _reportID = null;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as MVReport, but against the RFMVReport parent's MVDeviceInfo collection.
        /// This property carries no Association attribute.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public RFMVReport RFMVReport
        {
            get
            {
                return _RFMVReport.Entity;
            }
            set
            {
                if ((object)_RFMVReport.Entity != (object)value)
                {
                    if (_RFMVReport.Entity != null)
                    {
                        RFMVReport previous = _RFMVReport.Entity;
                        _RFMVReport.Entity = null;
                        previous.MVDeviceInfo.Remove(this);
                    }
                    _RFMVReport.Entity = value;
                    if (value != null)
                    {
                        value.MVDeviceInfo.Add(this);
                        // This overwrites the key that the MVReport setter may have written, and
                        // it also bypasses the ReportID setter.
                        _reportID = value.ID;
                    }
                    else
                    {
                        _reportID = null;
                    }
                }
            }
        }
    }
}
