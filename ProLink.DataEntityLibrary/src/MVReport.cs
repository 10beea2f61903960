/*
 * Maps one row of the MVReport table: scalar columns describing a run, plus four child collections
 * whose rows point back to it through their ReportID column. The constructor builds each
 * collection with an add and a remove callback. Adding an entity to a collection sets that
 * entity's MVReport to this report, and removing it sets the entity's MVReport to null; in the
 * child setters shown in this code, that copies or clears the child's key. Every scalar setter
 * raises PropertyChanging, stores the value and raises PropertyChanged, but only when the new
 * value differs from the stored one.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Data.Linq.Mapping;

namespace ProLink.DataEntityLibrary
{
    [Table(Name = "MVReport")]
    public class MVReport : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// A single shared instance is passed for every PropertyChanging raise, including the ones
        /// from the collection callbacks, so no arguments are allocated per call.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs("");

        private string _cpHartUniqueID;
        private System.Nullable<System.DateTime> _dateTime;
        private string _id;
        private System.Nullable<bool> _isOffline;
        private System.Nullable<bool> _result;
        private System.Nullable<int> _runNumber;
        /// <summary>
        /// Backed by a nullable int, although the mapping declares the column non-nullable; a newly
        /// constructed report holds null here until a value is assigned.
        /// </summary>
        private System.Nullable<int> _rowid;
        private System.Nullable<int> _baselineCount;
        private string _sensorSerialNumber;
        private System.Nullable<int> _sourceType;
        /// <summary>
        /// These sets are created in the constructor. Child setters call Add and Remove on them
        /// directly, so a report built with new already has all four ready before any child links
        /// to it.
        /// </summary>
        private DbLinq.Data.Linq.EntitySet<MVData> _MVData;
        private DbLinq.Data.Linq.EntitySet<MVDataSetData> _MVDataSetData;
        private DbLinq.Data.Linq.EntitySet<MVDeviceInfo> _MVDeviceInfo;
        private DbLinq.Data.Linq.EntitySet<MVTestInfo> _MVTestInfo;

        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            // The event field is read once for the check and again for the call, with no local
            // copy.
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public MVReport()
        {
            // Each set gets an add/remove pair of methods from this class. The sets run these when
            // entities are added or removed, and that keeps each child's MVReport reference, and
            // through it the child's key, in step with membership.
            _MVData = new DbLinq.Data.Linq.EntitySet<MVData>(new Action<MVData>(MVData_Attach), new Action<MVData>(MVData_Detach));
            _MVDataSetData = new DbLinq.Data.Linq.EntitySet<MVDataSetData>(new Action<MVDataSetData>(MVDataSetData_Attach), new Action<MVDataSetData>(MVDataSetData_Detach));
            _MVDeviceInfo = new DbLinq.Data.Linq.EntitySet<MVDeviceInfo>(new Action<MVDeviceInfo>(MVDeviceInfo_Attach), new Action<MVDeviceInfo>(MVDeviceInfo_Detach));
            _MVTestInfo = new DbLinq.Data.Linq.EntitySet<MVTestInfo>(new Action<MVTestInfo>(MVTestInfo_Attach), new Action<MVTestInfo>(MVTestInfo_Detach));
        }

        [Column(Storage = "_cpHartUniqueID", Name = "CPHartUniqueID", DbType = "nvarchar(50)", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string CPHartUniqueID
        {
            get
            {
                return _cpHartUniqueID;
            }
            set
            {
                if (_cpHartUniqueID != value)
                {
                    SendPropertyChanging();
                    _cpHartUniqueID = value;
                    SendPropertyChanged("CPHartUniqueID");
                }
            }
        }

        [Column(Storage = "_dateTime", Name = "DateTime", DbType = "datetime", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public System.Nullable<System.DateTime> DateTime
        {
            get
            {
                return _dateTime;
            }
            set
            {
                // The comparison on nullable values is lifted. Assigning null to a field that is
                // already null counts as equal and raises nothing, while null against any date
                // counts as a change.
                if (_dateTime != value)
                {
                    SendPropertyChanging();
                    _dateTime = value;
                    SendPropertyChanged("DateTime");
                }
            }
        }

        /// <summary>
        /// Children copy this value into their ReportID when they are linked. Changing ID
        /// afterwards does not touch children that are already linked, because this setter never
        /// looks at the collections.
        /// </summary>
        [Column(Storage = "_id", Name = "ID", DbType = "nvarchar(100)", IsPrimaryKey = true, AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    SendPropertyChanging();
                    _id = value;
                    SendPropertyChanged("ID");
                }
            }
        }

        [Column(Storage = "_isOffline", Name = "IsOffline", DbType = "bit", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public System.Nullable<bool> IsOffline
        {
            get
            {
                return _isOffline;
            }
            set
            {
                if (_isOffline != value)
                {
                    SendPropertyChanging();
                    _isOffline = value;
                    SendPropertyChanged("IsOffline");
                }
            }
        }

        [Column(Storage = "_result", Name = "Result", DbType = "bit", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public System.Nullable<bool> Result
        {
            get
            {
                return _result;
            }
            set
            {
                if (_result != value)
                {
                    SendPropertyChanging();
                    _result = value;
                    SendPropertyChanged("Result");
                }
            }
        }

        [Column(Storage = "_runNumber", Name = "RunNumber", DbType = "INTEGER", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public System.Nullable<int> RunNumber
        {
            get
            {
                return _runNumber;
            }
            set
            {
                if (_runNumber != value)
                {
                    SendPropertyChanging();
                    _runNumber = value;
                    SendPropertyChanged("RunNumber");
                }
            }
        }

        /// <summary>
        /// Both ID and ROWID are flagged as primary-key columns, so the mapped key spans the two.
        /// ROWID is also flagged as generated by the database.
        /// </summary>
        [Column(Storage = "_rowid", Name = "ROWID", DbType = "INTEGER", IsPrimaryKey = true, AutoSync = AutoSync.Never, IsDbGenerated = true, CanBeNull = false)]
        [System.Diagnostics.DebuggerNonUserCode]
        public System.Nullable<int> ROWID
        {
            get
            {
                return _rowid;
            }
            set
            {
                if (_rowid != value)
                {
                    SendPropertyChanging();
                    _rowid = value;
                    SendPropertyChanged("ROWID");
                }
            }
        }

        [Column(Storage = "_baselineCount", Name = "BaselineCount", DbType = "INTEGER", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public System.Nullable<int> BaselineCount
        {
            get
            {
                return _baselineCount;
            }
            set
            {
                if (_baselineCount != value)
                {
                    SendPropertyChanging();
                    _baselineCount = value;
                    SendPropertyChanged("BaselineCount");
                }
            }
        }

        [Column(Storage = "_sensorSerialNumber", Name = "SensorSerialNumber", DbType = "nvarchar(50)", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string SensorSerialNumber
        {
            get
            {
                return _sensorSerialNumber;
            }
            set
            {
                if (_sensorSerialNumber != value)
                {
                    SendPropertyChanging();
                    _sensorSerialNumber = value;
                    SendPropertyChanged("SensorSerialNumber");
                }
            }
        }

        [Column(Storage = "_sourceType", Name = "SourceType", DbType = "integer", AutoSync = AutoSync.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public System.Nullable<int> SourceType
        {
            get
            {
                return _sourceType;
            }
            set
            {
                if (_sourceType != value)
                {
                    SendPropertyChanging();
                    _sourceType = value;
                    SendPropertyChanged("SourceType");
                }
            }
        }

        /// <summary>
        /// Children are matched where their ReportID equals this report's ID. The child side of
        /// each link is the one marked as the foreign key.
        /// </summary>
        [Association(Storage = "_MVData", OtherKey = "ReportID", ThisKey = "ID", Name = "fk_MVData_0")]
        [System.Diagnostics.DebuggerNonUserCode]
        public DbLinq.Data.Linq.EntitySet<MVData> MVData
        {
            get
            {
                return _MVData;
            }
            set
            {
                // The setter replaces the whole set and raises no events. The replacement keeps
                // only the callbacks it was built with, so the pair wired in the constructor no
                // longer applies to this relation.
                _MVData = value;
            }
        }

        [Association(Storage = "_MVDataSetData", OtherKey = "ReportID", ThisKey = "ID", Name = "fk_MVDataSetData_0")]
        [System.Diagnostics.DebuggerNonUserCode]
        public DbLinq.Data.Linq.EntitySet<MVDataSetData> MVDataSetData
        {
            get
            {
                return _MVDataSetData;
            }
            set
            {
                _MVDataSetData = value;
            }
        }

        [Association(Storage = "_MVDeviceInfo", OtherKey = "ReportID", ThisKey = "ID", Name = "fk_MVDeviceInfo_0")]
        [System.Diagnostics.DebuggerNonUserCode]
        public DbLinq.Data.Linq.EntitySet<MVDeviceInfo> MVDeviceInfo
        {
            get
            {
                return _MVDeviceInfo;
            }
            set
            {
                _MVDeviceInfo = value;
            }
        }

        [Association(Storage = "_MVTestInfo", OtherKey = "ReportID", ThisKey = "ID", Name = "fk_MVTestInfo_0")]
        [System.Diagnostics.DebuggerNonUserCode]
        public DbLinq.Data.Linq.EntitySet<MVTestInfo> MVTestInfo
        {
            get
            {
                return _MVTestInfo;
            }
            set
            {
                _MVTestInfo = value;
            }
        }

        /// <summary>
        /// The report's changing event is raised first. Assigning the child's MVReport is then left
        /// to the child's own setter.
        /// </summary>
        private void MVData_Attach(MVData entity)
        {
            SendPropertyChanging();
            entity.MVReport = this;
        }

        /// <summary>
        /// The mirror of MVData_Attach: clearing the child's MVReport lets the child's setter drop
        /// the link.
        /// </summary>
        private void MVData_Detach(MVData entity)
        {
            SendPropertyChanging();
            entity.MVReport = null;
        }

        private void MVDataSetData_Attach(MVDataSetData entity)
        {
            SendPropertyChanging();
            entity.MVReport = this;
        }

        private void MVDataSetData_Detach(MVDataSetData entity)
        {
            SendPropertyChanging();
            entity.MVReport = null;
        }

        /// <summary>
        /// Trace for a report with ID "R1": calling MVDeviceInfo.Add(d) reaches this callback. Here
        /// d.MVReport is set to this report; d stores the reference, calls Add again, and sets its
        /// key to "R1". Any second pass through this method finds d.MVReport already equal to this
        /// report and stops.
        /// </summary>
        private void MVDeviceInfo_Attach(MVDeviceInfo entity)
        {
            SendPropertyChanging();
            entity.MVReport = this;
        }

        /// <summary>
        /// Setting d.MVReport to null makes d clear its reference before calling Remove again, so a
        /// repeat of this callback is a no-op, and d's ReportID becomes null.
        /// </summary>
        private void MVDeviceInfo_Detach(MVDeviceInfo entity)
        {
            SendPropertyChanging();
            entity.MVReport = null;
        }

        /// <summary>
        /// Same pattern as the device-info pair, but for test info. The MVTestInfo setter copies
        /// this report's ID into the child's ReportID.
        /// </summary>
        private void MVTestInfo_Attach(MVTestInfo entity)
        {
            SendPropertyChanging();
            entity.MVReport = this;
        }

        /// <summary>
        /// The child's setter clears its reference before removing itself from this set again, so
        /// re-entry stops, and it leaves the child's ReportID null.
        /// </summary>
        private void MVTestInfo_Detach(MVTestInfo entity)
        {
            SendPropertyChanging();
            entity.MVReport = null;
        }
    }
}
