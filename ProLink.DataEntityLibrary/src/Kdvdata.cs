/*
 * Maps one row of the KDVData table to a LINQ to SQL entity in which every column except DateTime
 * is held as a string. Each property setter compares the incoming value with its backing field
 * and, only when they differ, raises PropertyChanging, stores the value, then raises
 * PropertyChanged with the property's name. LINQ to SQL reads and writes the private fields named
 * in each Column's Storage directly, so loading a row fills the fields without raising either
 * event. Changes made through the properties are what a DataContext's change tracker and any UI
 * bindings observe. No property parses, validates or length-checks its value; the DbType widths
 * and not-null flags take effect only in the mapping and the database.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Diagnostics;
using System.Linq.Expressions;

namespace ProLink.DataEntityLibrary
{
    /// <summary>
    /// Binds the class to the table named KDVData, so generated SQL uses that name and the class
    /// name itself can change without touching the database. Implementing both change interfaces
    /// lets a DataContext start tracking an entity when PropertyChanging fires, instead of keeping
    /// a copy of every loaded entity for later comparison.
    /// </summary>
    [Table(Name = "KDVData")]
    public class Kdvdata : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// One static argument object that SendPropertyChanging passes for every change on every
        /// instance, so raising the event allocates nothing. Its property name is empty, so a
        /// PropertyChanging listener cannot tell which property is about to change and must use
        /// PropertyChanged for the name.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs("");
        /// <summary>
        /// Backing fields for the mapped columns. Each is named in a Column attribute's Storage,
        /// which is how LINQ to SQL fills it when building an entity from a row, bypassing the
        /// setter. Declaration order has no effect, because the mapping goes by name. Every string
        /// field starts as null until it is set or loaded.
        /// </summary>
        private string _caseTempStabilityAverageFailurebit4;
        private string _company;
        private string _contactName;
        private string _correctedTimePeriodAverageFailurebit0;
        private string _cphArtUniqueID;
        /// <summary>
        /// The only non-string column value. As a struct it starts at DateTime.MinValue (year 1),
        /// not null, so an entity whose DateTime was not assigned still carries that value into an
        /// insert.
        /// </summary>
        private DateTime _dateTime;
        private string _densityA1;
        private string _densityA2;
        private string _densityK0;
        private string _densityK0SEt1;
        private string _densityK0SEt2;
        private string _densityK0SEt3;
        private string _densityK0SEt4;
        private string _densityK1;
        private string _densityK1SEt1;
        private string _densityK1SEt2;
        private string _densityK1SEt3;
        private string _densityK1SEt4;
        private string _densityK2;
        private string _densityK2SEt1;
        private string _densityK2SEt2;
        private string _densityK2SEt3;
        private string _densityK2SEt4;
        private string _deviceModel;
        private string _driveGainAverage;
        private string _driveGainStability;
        private string _driveGainStabilityAverageFailurebit3;
        private string _elevation;
        private string _factoryAverageTimePeriodFactoryCalibration;
        private string _factoryAverageTimePeriodUserCalibration;
        /// <summary>
        /// Primary-key field, a string rather than a number. Nothing in this class generates it, so
        /// the caller has to supply the key before the entity is inserted.
        /// </summary>
        private string _id;
        private string _instrumentOwner;
        private string _kdvrEsult;
        private string _modelCode;
        private string _note;
        private string _viscosityV0ULtraLow;
        private string _viscosityV1HIgh;
        private string _viscosityV1LOw;
        private string _viscosityV1MEdium;
        private string _viscosityV1ULtraLow;
        private string _viscosityV2HIgh;
        private string _viscosityV2LOw;
        private string _viscosityV2MEdium;
        private string _viscosityV2ULtraLow;
        private string _pressureA5;
        private string _pressureA8;
        private string _caseTemperatureAverage;
        private string _caseTemperatureStability;
        private string _sensorSerialNumber;
        private string _specificGravityK0;
        private string _specificGravityK1;
        private string _specificGravityK2;
        private string _telephone;
        private string _temperatureA3;
        private string _temperatureA4;
        private string _temperatureA6;
        private string _temperatureA7;
        private string _temperatureAverage;
        private string _temperatureCheckAverage;
        private string _temperatureDifferenceAverage;
        private string _temperatureDifferenceMaxDev;
        private string _temperatureK18;
        private string _temperatureK18SEt1;
        private string _temperatureK18SEt2;
        private string _temperatureK19;
        private string _temperatureK19SEt1;
        private string _temperatureK19SEt2;
        private string _temperatureStabilityAverageFailurebit2;
        private string _testName;
        private string _timePeriodAverageFailurebit1;
        private string _timePeriodStabilityFactoryCalibration;
        private string _timePeriodStabilityUserCalibration;
        private string _velocityA9;
        private string _velocityK3;
        private string _velocityK4;
        private string _viscosityK20HIgh;
        private string _viscosityK20MEdium;
        private string _viscosityK21HIgh;
        private string _viscosityK21MEdium;
        private string _viscosityK22HIgh;
        private string _viscosityK22MEdium;
        private string _viscosityV0HIgh;
        private string _viscosityV0LOw;
        private string _viscosityV0MEdium;

        /// <summary>
        /// Leaves every field at its default: null strings and DateTime.MinValue. It raises no
        /// events. LINQ to SQL needs a public parameterless constructor like this one to create
        /// entities when it reads rows.
        /// </summary>
        public Kdvdata()
        {
        }

        /// <summary>
        /// Maps to column CaseTempStabilityAverageFailurebit_4, declared nvarchar(5). The setter
        /// does not check length, so a six-character value is accepted here and is only checked
        /// against the width when the change reaches the database.
        /// </summary>
        [DebuggerNonUserCode]
        [Column(Storage = "_caseTempStabilityAverageFailurebit4", Name = "CaseTempStabilityAverageFailurebit_4", DbType = "nvarchar(5)", AutoSync = AutoSync.Never)]
        public string CaseTempStabilityAverageFailurebit4
        {
            get => _caseTempStabilityAverageFailurebit4;
            set
            {
                // String == compares by value, ordinal and case-sensitive. Assigning "ab" over
                // "ab" does nothing, "AB" over "ab" raises both events, and null over null does
                // nothing, while "" over null counts as a change.
                if (!(_caseTempStabilityAverageFailurebit4 == value))
                {
                    // Raised before the field is written so listeners, including a DataContext's
                    // change tracker, can still see the old value. Swapping this call with the
                    // assignment would let them record the new value as the original.
                    SendPropertyChanging();
                    _caseTempStabilityAverageFailurebit4 = value;
                    // Raised after the write with the literal property name. The string must match
                    // the property's name exactly, or bindings listening for this property will
                    // not refresh.
                    SendPropertyChanged("CaseTempStabilityAverageFailurebit4");
                }
            }
        }

        /// <summary>
        /// Column Company, NVARCHAR(100), nullable in the mapping. Like the other string columns it
        /// uses the compare-then-notify setter, so assigning an equal string again raises nothing.
        /// </summary>
        [Column(Storage = "_company", Name = "Company", DbType = "NVARCHAR(100)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string Company
        {
            get => _company;
            set
            {
                if (!(_company == value))
                {
                    SendPropertyChanging();
                    _company = value;
                    SendPropertyChanged("Company");
                }
            }
        }

        /// <summary>
        /// Column ContactName, NVARCHAR(100). A row with NULL here loads as a null field, and
        /// assigning null afterwards raises no event because null == null.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_contactName", Name = "ContactName", DbType = "NVARCHAR(100)", AutoSync = AutoSync.Never)]
        public string ContactName
        {
            get => _contactName;
            set
            {
                if (!(_contactName == value))
                {
                    SendPropertyChanging();
                    _contactName = value;
                    SendPropertyChanged("ContactName");
                }
            }
        }

        /// <summary>
        /// Column CorrectedTimePeriodAverageFailurebit_0, nvarchar(5). It is stored as text rather
        /// than as a bit or bool, so the setter accepts any string, including an empty one, and
        /// only the column limits it to five characters.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_correctedTimePeriodAverageFailurebit0", Name = "CorrectedTimePeriodAverageFailurebit_0", DbType = "nvarchar(5)", AutoSync = AutoSync.Never)]
        public string CorrectedTimePeriodAverageFailurebit0
        {
            get => _correctedTimePeriodAverageFailurebit0;
            set
            {
                if (!(_correctedTimePeriodAverageFailurebit0 == value))
                {
                    SendPropertyChanging();
                    _correctedTimePeriodAverageFailurebit0 = value;
                    SendPropertyChanged("CorrectedTimePeriodAverageFailurebit0");
                }
            }
        }

        /// <summary>
        /// Column CPHartUniqueID, nvarchar(50), with CanBeNull = false in the mapping. The setter
        /// itself still accepts null, so a caller must supply a value before submitting, since the
        /// mapping declares the column non-nullable.
        /// </summary>
        [DebuggerNonUserCode]
        [Column(Storage = "_cphArtUniqueID", Name = "CPHartUniqueID", DbType = "nvarchar(50)", AutoSync = AutoSync.Never, CanBeNull = false)]
        public string CphArtUniqueID
        {
            get => _cphArtUniqueID;
            set
            {
                if (!(_cphArtUniqueID == value))
                {
                    SendPropertyChanging();
                    _cphArtUniqueID = value;
                    SendPropertyChanged("CphArtUniqueID");
                }
            }
        }

        /// <summary>
        /// Column DateTime of SQL type datetime, not nullable. That type only covers years from
        /// 1753 on, so the default DateTime.MinValue of an unassigned field cannot be stored, and
        /// callers need to set a real time before an insert.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_dateTime", Name = "DateTime", DbType = "datetime", AutoSync = AutoSync.Never, CanBeNull = false)]
        public DateTime DateTime
        {
            get => _dateTime;
            set
            {
                // DateTime's != compares only Ticks and ignores Kind. A value with the same Ticks
                // but a different Kind therefore counts as equal: the stored Kind stays unchanged
                // and no event fires, so 10:00 Utc assigned over 10:00 Local is ignored.
                if (_dateTime != value)
                {
                    SendPropertyChanging();
                    _dateTime = value;
                    SendPropertyChanged("DateTime");
                }
            }
        }

        /// <summary>
        /// Column Density_A1, NVARCHAR(20). The value is kept as text, so numeric equality plays no
        /// part: "1.00" assigned over "1.0" counts as a change and raises both events.
        /// </summary>
        [Column(Storage = "_densityA1", Name = "Density_A1", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string DensityA1
        {
            get => _densityA1;
            set
            {
                if (!(_densityA1 == value))
                {
                    SendPropertyChanging();
                    _densityA1 = value;
                    SendPropertyChanged("DensityA1");
                }
            }
        }

        /// <summary>
        /// Column Density_A2, NVARCHAR(20). As with Density_A1, the number's format and culture are
        /// whatever the caller writes, because nothing here parses the value.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_densityA2", Name = "Density_A2", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string DensityA2
        {
            get => _densityA2;
            set
            {
                if (!(_densityA2 == value))
                {
                    SendPropertyChanging();
                    _densityA2 = value;
                    SendPropertyChanged("DensityA2");
                }
            }
        }

        /// <summary>
        /// Column Density_K0, with an underscore, whereas its set variants below map to
        /// DensityK0Set1 through DensityK0Set4 without one. Hand-written SQL must use these column
        /// names, not the property names.
        /// </summary>
        [Column(Storage = "_densityK0", Name = "Density_K0", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string DensityK0
        {
            get => _densityK0;
            set
            {
                if (!(_densityK0 == value))
                {
                    SendPropertyChanging();
                    _densityK0 = value;
                    SendPropertyChanged("DensityK0");
                }
            }
        }

        /// <summary>
        /// Property DensityK0sEt1 maps to column DensityK0Set1 and to backing field _densityK0SEt1.
        /// The three spellings differ in case, and the Storage string must match the field name
        /// exactly for the mapping to find the field.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_densityK0SEt1", Name = "DensityK0Set1", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string DensityK0sEt1
        {
            get => _densityK0SEt1;
            set
            {
                if (!(_densityK0SEt1 == value))
                {
                    SendPropertyChanging();
                    _densityK0SEt1 = value;
                    SendPropertyChanged("DensityK0sEt1");
                }
            }
        }

        /// <summary>
        /// Column DensityK0Set2, NVARCHAR(20). The change notification uses the property's own
        /// casing, DensityK0sEt2, and that is the name bindings must listen for.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_densityK0SEt2", Name = "DensityK0Set2", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string DensityK0sEt2
        {
            get => _densityK0SEt2;
            set
            {
                if (!(_densityK0SEt2 == value))
                {
                    SendPropertyChanging();
                    _densityK0SEt2 = value;
                    SendPropertyChanged("DensityK0sEt2");
                }
            }
        }

        /// <summary>
        /// Column DensityK0Set3. A change raises PropertyChanging with an empty name and then
        /// PropertyChanged with DensityK0sEt3; nothing else in the entity is updated.
        /// </summary>
        [Column(Storage = "_densityK0SEt3", Name = "DensityK0Set3", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string DensityK0sEt3
        {
            get => _densityK0SEt3;
            set
            {
                if (!(_densityK0SEt3 == value))
                {
                    SendPropertyChanging();
                    _densityK0SEt3 = value;
                    SendPropertyChanged("DensityK0sEt3");
                }
            }
        }

        /// <summary>
        /// Column DensityK0Set4, the last of the four K0 sets. Each set is an independent column,
        /// and nothing here keeps the sets consistent with DensityK0 or with each other.
        /// </summary>
        [Column(Storage = "_densityK0SEt4", Name = "DensityK0Set4", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string DensityK0sEt4
        {
            get => _densityK0SEt4;
            set
            {
                if (!(_densityK0SEt4 == value))
                {
                    SendPropertyChanging();
                    _densityK0SEt4 = value;
                    SendPropertyChanged("DensityK0sEt4");
                }
            }
        }

        /// <summary>
        /// Column Density_K1, NVARCHAR(20). Setting it does not touch DensityK1sEt1 to
        /// DensityK1sEt4, which are stored and notified separately.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_densityK1", Name = "Density_K1", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string DensityK1
        {
            get => _densityK1;
            set
            {
                if (!(_densityK1 == value))
                {
                    SendPropertyChanging();
                    _densityK1 = value;
                    SendPropertyChanged("DensityK1");
                }
            }
        }

        /// <summary>
        /// Column DensityK1Set1. LINQ to SQL writes the field directly when it builds the entity
        /// from a row, so subscribers only hear about assignments made through this property.
        /// </summary>
        [Column(Storage = "_densityK1SEt1", Name = "DensityK1Set1", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string DensityK1sEt1
        {
            get => _densityK1SEt1;
            set
            {
                if (!(_densityK1SEt1 == value))
                {
                    SendPropertyChanging();
                    _densityK1SEt1 = value;
                    SendPropertyChanged("DensityK1sEt1");
                }
            }
        }

        /// <summary>
        /// Column DensityK1Set2, NVARCHAR(20). Assigning the current value again is a no-op, so
        /// re-applying a whole record whose fields are unchanged raises no events for this column.
        /// </summary>
        [Column(Storage = "_densityK1SEt2", Name = "DensityK1Set2", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string DensityK1sEt2
        {
            get => _densityK1SEt2;
            set
            {
                if (!(_densityK1SEt2 == value))
                {
                    SendPropertyChanging();
                    _densityK1SEt2 = value;
                    SendPropertyChanged("DensityK1sEt2");
                }
            }
        }

        /// <summary>
        /// Column DensityK1Set3. With AutoSync.Never, LINQ to SQL does not read this column back
        /// after an insert or update, so the in-memory value stays what was assigned even if the
        /// database alters it, for example through a default or a trigger.
        /// </summary>
        [Column(Storage = "_densityK1SEt3", Name = "DensityK1Set3", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string DensityK1sEt3
        {
            get => _densityK1SEt3;
            set
            {
                if (!(_densityK1SEt3 == value))
                {
                    SendPropertyChanging();
                    _densityK1SEt3 = value;
                    SendPropertyChanged("DensityK1sEt3");
                }
            }
        }

        /// <summary>
        /// Column DensityK1Set4, NVARCHAR(20). A 21-character string passes both the setter and the
        /// equality check, and is only checked against the width when the changes reach the
        /// database.
        /// </summary>
        [Column(Storage = "_densityK1SEt4", Name = "DensityK1Set4", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string DensityK1sEt4
        {
            get => _densityK1SEt4;
            set
            {
                if (!(_densityK1SEt4 == value))
                {
                    SendPropertyChanging();
                    _densityK1SEt4 = value;
                    SendPropertyChanged("DensityK1sEt4");
                }
            }
        }

        /// <summary>
        /// Column Density_K2. As with K0 and K1, the base value and the four set columns below it
        /// are separate, each with its own field and event name.
        /// </summary>
        [Column(Storage = "_densityK2", Name = "Density_K2", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string DensityK2
        {
            get => _densityK2;
            set
            {
                if (!(_densityK2 == value))
                {
                    SendPropertyChanging();
                    _densityK2 = value;
                    SendPropertyChanged("DensityK2");
                }
            }
        }

        /// <summary>
        /// Column DensityK2Set1. The notification name DensityK2sEt1 differs in case from the
        /// column name, so code that maps event names to columns cannot reuse the string as it is.
        /// </summary>
        [Column(Storage = "_densityK2SEt1", Name = "DensityK2Set1", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string DensityK2sEt1
        {
            get => _densityK2SEt1;
            set
            {
                if (!(_densityK2SEt1 == value))
                {
                    SendPropertyChanging();
                    _densityK2SEt1 = value;
                    SendPropertyChanged("DensityK2sEt1");
                }
            }
        }

        /// <summary>
        /// Column DensityK2Set2, NVARCHAR(20). Because of the setter's guard, assigning "0.5" twice
        /// in a row raises one PropertyChanging and one PropertyChanged, not two of each.
        /// </summary>
        [Column(Storage = "_densityK2SEt2", Name = "DensityK2Set2", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string DensityK2sEt2
        {
            get => _densityK2SEt2;
            set
            {
                if (!(_densityK2SEt2 == value))
                {
                    SendPropertyChanging();
                    _densityK2SEt2 = value;
                    SendPropertyChanged("DensityK2sEt2");
                }
            }
        }

        /// <summary>
        /// Column DensityK2Set3. Its Changing handler receives the same shared empty-name argument
        /// as every other property, so handling that depends on the property has to use
        /// PropertyChanged.
        /// </summary>
        [Column(Storage = "_densityK2SEt3", Name = "DensityK2Set3", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string DensityK2sEt3
        {
            get => _densityK2SEt3;
            set
            {
                if (!(_densityK2SEt3 == value))
                {
                    SendPropertyChanging();
                    _densityK2SEt3 = value;
                    SendPropertyChanged("DensityK2sEt3");
                }
            }
        }

        /// <summary>
        /// Column DensityK2Set4. It completes three groups of four density set columns, twelve in
        /// all, each mapped as NVARCHAR(20).
        /// </summary>
        [Column(Storage = "_densityK2SEt4", Name = "DensityK2Set4", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string DensityK2sEt4
        {
            get => _densityK2SEt4;
            set
            {
                if (!(_densityK2SEt4 == value))
                {
                    SendPropertyChanging();
                    _densityK2SEt4 = value;
                    SendPropertyChanged("DensityK2sEt4");
                }
            }
        }

        /// <summary>
        /// Column DeviceModel, NVARCHAR(100), nullable in the mapping. It is independent of
        /// ModelCode, and nothing here keeps the two in step.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_deviceModel", Name = "DeviceModel", DbType = "NVARCHAR(100)", AutoSync = AutoSync.Never)]
        public string DeviceModel
        {
            get => _deviceModel;
            set
            {
                if (!(_deviceModel == value))
                {
                    SendPropertyChanging();
                    _deviceModel = value;
                    SendPropertyChanged("DeviceModel");
                }
            }
        }

        /// <summary>
        /// Column DriveGainAverage, nvarchar(50). That is wider than the twenty-character
        /// measurement columns, though the setter accepts any length either way.
        /// </summary>
        [DebuggerNonUserCode]
        [Column(Storage = "_driveGainAverage", Name = "DriveGainAverage", DbType = "nvarchar(50)", AutoSync = AutoSync.Never)]
        public string DriveGainAverage
        {
            get => _driveGainAverage;
            set
            {
                if (!(_driveGainAverage == value))
                {
                    SendPropertyChanging();
                    _driveGainAverage = value;
                    SendPropertyChanged("DriveGainAverage");
                }
            }
        }

        /// <summary>
        /// Column DriveGainStability, nvarchar(50). It is stored independently of
        /// DriveGainStabilityAverageFailurebit3: each setter writes only its own field, so setting
        /// one does not update the other.
        /// </summary>
        [Column(Storage = "_driveGainStability", Name = "DriveGainStability", DbType = "nvarchar(50)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string DriveGainStability
        {
            get => _driveGainStability;
            set
            {
                if (!(_driveGainStability == value))
                {
                    SendPropertyChanging();
                    _driveGainStability = value;
                    SendPropertyChanged("DriveGainStability");
                }
            }
        }

        /// <summary>
        /// Column DriveGainStabilityAverageFailurebit_3, nvarchar(5). It is one of five Failurebit
        /// columns, numbered 0 to 4, which are all stored as short strings rather than combined
        /// into one integer.
        /// </summary>
        [Column(Storage = "_driveGainStabilityAverageFailurebit3", Name = "DriveGainStabilityAverageFailurebit_3", DbType = "nvarchar(5)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string DriveGainStabilityAverageFailurebit3
        {
            get => _driveGainStabilityAverageFailurebit3;
            set
            {
                if (!(_driveGainStabilityAverageFailurebit3 == value))
                {
                    SendPropertyChanging();
                    _driveGainStabilityAverageFailurebit3 = value;
                    SendPropertyChanged("DriveGainStabilityAverageFailurebit3");
                }
            }
        }

        /// <summary>
        /// Column Elevation, nvarchar(5), so only five characters fit in the database. A value such
        /// as "12345.6" passes the setter but exceeds the column.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_elevation", Name = "Elevation", DbType = "nvarchar(5)", AutoSync = AutoSync.Never)]
        public string Elevation
        {
            get => _elevation;
            set
            {
                if (!(_elevation == value))
                {
                    SendPropertyChanging();
                    _elevation = value;
                    SendPropertyChanged("Elevation");
                }
            }
        }

        /// <summary>
        /// Column FactoryAverageTimePeriod_FactoryCalibration, NVARCHAR(20). It and its
        /// UserCalibration counterpart are separate columns, and their setters do not affect each
        /// other.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_factoryAverageTimePeriodFactoryCalibration", Name = "FactoryAverageTimePeriod_FactoryCalibration", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string FactoryAverageTimePeriodFactoryCalibration
        {
            get => _factoryAverageTimePeriodFactoryCalibration;
            set
            {
                if (!(_factoryAverageTimePeriodFactoryCalibration == value))
                {
                    SendPropertyChanging();
                    _factoryAverageTimePeriodFactoryCalibration = value;
                    SendPropertyChanged("FactoryAverageTimePeriodFactoryCalibration");
                }
            }
        }

        /// <summary>
        /// Column FactoryAverageTimePeriod_UserCalibration is declared VARCHAR(20), non-Unicode
        /// unlike its NVARCHAR neighbours, so the database stores it in the column's code page
        /// rather than as Unicode text.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_factoryAverageTimePeriodUserCalibration", Name = "FactoryAverageTimePeriod_UserCalibration", DbType = "VARCHAR(20)", AutoSync = AutoSync.Never)]
        public string FactoryAverageTimePeriodUserCalibration
        {
            get => _factoryAverageTimePeriodUserCalibration;
            set
            {
                if (!(_factoryAverageTimePeriodUserCalibration == value))
                {
                    SendPropertyChanging();
                    _factoryAverageTimePeriodUserCalibration = value;
                    SendPropertyChanged("FactoryAverageTimePeriodUserCalibration");
                }
            }
        }

        /// <summary>
        /// The entity's primary key: column ID, nvarchar(100), not nullable. A DataContext uses it
        /// to keep one object per key in its identity cache and to build the WHERE clause for
        /// updates and deletes.
        /// </summary>
        [DebuggerNonUserCode]
        [Column(Storage = "_id", Name = "ID", DbType = "nvarchar(100)", IsPrimaryKey = true, AutoSync = AutoSync.Never, CanBeNull = false)]
        public string ID
        {
            get => _id;
            set
            {
                // Changing ID raises the same events, but LINQ to SQL rejects a changed key on an
                // entity it already tracks. In practice the value is therefore set once, before
                // the entity is inserted or attached.
                if (!(_id == value))
                {
                    SendPropertyChanging();
                    _id = value;
                    SendPropertyChanged("ID");
                }
            }
        }

        /// <summary>
        /// Column InstrumentOwner, NVARCHAR(100). It is kept apart from Company and ContactName,
        /// and each of the three is a separate nullable column.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_instrumentOwner", Name = "InstrumentOwner", DbType = "NVARCHAR(100)", AutoSync = AutoSync.Never)]
        public string InstrumentOwner
        {
            get => _instrumentOwner;
            set
            {
                if (!(_instrumentOwner == value))
                {
                    SendPropertyChanging();
                    _instrumentOwner = value;
                    SendPropertyChanged("InstrumentOwner");
                }
            }
        }

        /// <summary>
        /// Column KDVResult, nvarchar(5). The property keeps the spelling KdvrEsult, which is also
        /// the name raised in PropertyChanged, so listeners must use that exact string.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_kdvrEsult", Name = "KDVResult", DbType = "nvarchar(5)", AutoSync = AutoSync.Never)]
        public string KdvrEsult
        {
            get => _kdvrEsult;
            set
            {
                if (!(_kdvrEsult == value))
                {
                    SendPropertyChanging();
                    _kdvrEsult = value;
                    SendPropertyChanged("KdvrEsult");
                }
            }
        }

        /// <summary>
        /// Column ModelCode, NVARCHAR(20), narrower than the 100 characters of DeviceModel. In
        /// memory, both accept a string of any length.
        /// </summary>
        [Column(Storage = "_modelCode", Name = "ModelCode", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string ModelCode
        {
            get => _modelCode;
            set
            {
                if (!(_modelCode == value))
                {
                    SendPropertyChanging();
                    _modelCode = value;
                    SendPropertyChanged("ModelCode");
                }
            }
        }

        /// <summary>
        /// Column Note, NVARCHAR(100). It is compared ordinally like the others, so only an exact
        /// character-for-character match suppresses the events.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_note", Name = "Note", DbType = "NVARCHAR(100)", AutoSync = AutoSync.Never)]
        public string Note
        {
            get => _note;
            set
            {
                if (!(_note == value))
                {
                    SendPropertyChanging();
                    _note = value;
                    SendPropertyChanged("Note");
                }
            }
        }

        /// <summary>
        /// Column CaseTemperatureAverage, nvarchar(50). Its property and its field sit at different
        /// positions in the class, which does not matter because both the mapping and the events go
        /// by name.
        /// </summary>
        [Column(Storage = "_caseTemperatureAverage", Name = "CaseTemperatureAverage", DbType = "nvarchar(50)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string CaseTemperatureAverage
        {
            get => _caseTemperatureAverage;
            set
            {
                if (!(_caseTemperatureAverage == value))
                {
                    SendPropertyChanging();
                    _caseTemperatureAverage = value;
                    SendPropertyChanged("CaseTemperatureAverage");
                }
            }
        }

        /// <summary>
        /// Column Pressure_A5, NVARCHAR(20). It shares its naming with PressureA8 but is stored and
        /// notified on its own.
        /// </summary>
        [Column(Storage = "_pressureA5", Name = "Pressure_A5", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string PressureA5
        {
            get => _pressureA5;
            set
            {
                if (!(_pressureA5 == value))
                {
                    SendPropertyChanging();
                    _pressureA5 = value;
                    SendPropertyChanged("PressureA5");
                }
            }
        }

        /// <summary>
        /// Column Pressure_A8. As with every string column here, no unit or format is recorded,
        /// only the text the caller supplies.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_pressureA8", Name = "Pressure_A8", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string PressureA8
        {
            get => _pressureA8;
            set
            {
                if (!(_pressureA8 == value))
                {
                    SendPropertyChanging();
                    _pressureA8 = value;
                    SendPropertyChanged("PressureA8");
                }
            }
        }

        /// <summary>
        /// Column CaseTemperatureStability, nvarchar(50). It is separate from
        /// CaseTempStabilityAverageFailurebit4, whose column uses the shortened CaseTemp spelling.
        /// </summary>
        [Column(Storage = "_caseTemperatureStability", Name = "CaseTemperatureStability", DbType = "nvarchar(50)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string CaseTemperatureStability
        {
            get => _caseTemperatureStability;
            set
            {
                if (!(_caseTemperatureStability == value))
                {
                    SendPropertyChanging();
                    _caseTemperatureStability = value;
                    SendPropertyChanged("CaseTemperatureStability");
                }
            }
        }

        /// <summary>
        /// Column SensorSerialNumber, nvarchar(50), CanBeNull = false. It is one of four
        /// non-nullable columns, with ID, CphArtUniqueID and DateTime, and, as with the other
        /// strings, its setter accepts null without objection.
        /// </summary>
        [DebuggerNonUserCode]
        [Column(Storage = "_sensorSerialNumber", Name = "SensorSerialNumber", DbType = "nvarchar(50)", AutoSync = AutoSync.Never, CanBeNull = false)]
        public string SensorSerialNumber
        {
            get => _sensorSerialNumber;
            set
            {
                if (!(_sensorSerialNumber == value))
                {
                    SendPropertyChanging();
                    _sensorSerialNumber = value;
                    SendPropertyChanged("SensorSerialNumber");
                }
            }
        }

        /// <summary>
        /// Column SpecificGravity_K0, NVARCHAR(20). It shares the K0 suffix with DensityK0, but
        /// nothing in this class derives one value from the other.
        /// </summary>
        [Column(Storage = "_specificGravityK0", Name = "SpecificGravity_K0", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string SpecificGravityK0
        {
            get => _specificGravityK0;
            set
            {
                if (!(_specificGravityK0 == value))
                {
                    SendPropertyChanging();
                    _specificGravityK0 = value;
                    SendPropertyChanged("SpecificGravityK0");
                }
            }
        }

        /// <summary>
        /// Column SpecificGravity_K1. Null and a string are unequal, so assigning null over a
        /// stored "0.998" counts as a change and raises both events.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_specificGravityK1", Name = "SpecificGravity_K1", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string SpecificGravityK1
        {
            get => _specificGravityK1;
            set
            {
                if (!(_specificGravityK1 == value))
                {
                    SendPropertyChanging();
                    _specificGravityK1 = value;
                    SendPropertyChanged("SpecificGravityK1");
                }
            }
        }

        /// <summary>
        /// Column SpecificGravity_K2, the last of the three specific-gravity columns, each mapped
        /// as NVARCHAR(20).
        /// </summary>
        [Column(Storage = "_specificGravityK2", Name = "SpecificGravity_K2", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string SpecificGravityK2
        {
            get => _specificGravityK2;
            set
            {
                if (!(_specificGravityK2 == value))
                {
                    SendPropertyChanging();
                    _specificGravityK2 = value;
                    SendPropertyChanged("SpecificGravityK2");
                }
            }
        }

        /// <summary>
        /// Column Telephone, NVARCHAR(100). It is plain text with no format check, so "12 34" and
        /// "1234" are different values, and switching between them raises events.
        /// </summary>
        [Column(Storage = "_telephone", Name = "Telephone", DbType = "NVARCHAR(100)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string Telephone
        {
            get => _telephone;
            set
            {
                if (!(_telephone == value))
                {
                    SendPropertyChanging();
                    _telephone = value;
                    SendPropertyChanged("Telephone");
                }
            }
        }

        /// <summary>
        /// Column Temperature_A3, NVARCHAR(20). It is one of four A-numbered temperature columns
        /// (A3, A4, A6 and A7), alongside Density_A1, Density_A2, Pressure_A5, Pressure_A8 and
        /// Velocity_A9.
        /// </summary>
        [Column(Storage = "_temperatureA3", Name = "Temperature_A3", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string TemperatureA3
        {
            get => _temperatureA3;
            set
            {
                if (!(_temperatureA3 == value))
                {
                    SendPropertyChanging();
                    _temperatureA3 = value;
                    SendPropertyChanged("TemperatureA3");
                }
            }
        }

        /// <summary>
        /// Column Temperature_A4, NVARCHAR(20). The values are text, so "20" and "20.0" are
        /// distinct, and switching between them raises events.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_temperatureA4", Name = "Temperature_A4", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string TemperatureA4
        {
            get => _temperatureA4;
            set
            {
                if (!(_temperatureA4 == value))
                {
                    SendPropertyChanging();
                    _temperatureA4 = value;
                    SendPropertyChanged("TemperatureA4");
                }
            }
        }

        /// <summary>
        /// Column Temperature_A6. It is stored by the same compare-then-notify setter, with no
        /// conversion or rounding of the text.
        /// </summary>
        [Column(Storage = "_temperatureA6", Name = "Temperature_A6", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string TemperatureA6
        {
            get => _temperatureA6;
            set
            {
                if (!(_temperatureA6 == value))
                {
                    SendPropertyChanging();
                    _temperatureA6 = value;
                    SendPropertyChanged("TemperatureA6");
                }
            }
        }

        /// <summary>
        /// Column Temperature_A7, the last of the A-numbered temperature columns, again held as the
        /// caller's text.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_temperatureA7", Name = "Temperature_A7", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string TemperatureA7
        {
            get => _temperatureA7;
            set
            {
                if (!(_temperatureA7 == value))
                {
                    SendPropertyChanging();
                    _temperatureA7 = value;
                    SendPropertyChanged("TemperatureA7");
                }
            }
        }

        /// <summary>
        /// Column TemperatureAverage, nvarchar(50). It is stored separately from
        /// TemperatureCheckAverage and TemperatureDifferenceAverage, and setting it recomputes
        /// neither.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_temperatureAverage", Name = "TemperatureAverage", DbType = "nvarchar(50)", AutoSync = AutoSync.Never)]
        public string TemperatureAverage
        {
            get => _temperatureAverage;
            set
            {
                if (!(_temperatureAverage == value))
                {
                    SendPropertyChanging();
                    _temperatureAverage = value;
                    SendPropertyChanged("TemperatureAverage");
                }
            }
        }

        /// <summary>
        /// Column TemperatureCheckAverage, nvarchar(50). It has its own field and event name and is
        /// unaffected by TemperatureAverage.
        /// </summary>
        [Column(Storage = "_temperatureCheckAverage", Name = "TemperatureCheckAverage", DbType = "nvarchar(50)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string TemperatureCheckAverage
        {
            get => _temperatureCheckAverage;
            set
            {
                if (!(_temperatureCheckAverage == value))
                {
                    SendPropertyChanging();
                    _temperatureCheckAverage = value;
                    SendPropertyChanged("TemperatureCheckAverage");
                }
            }
        }

        /// <summary>
        /// Column TemperatureDifferenceAverage, nvarchar(50). This class does not compute it from
        /// the other temperature values; the caller supplies it directly.
        /// </summary>
        [Column(Storage = "_temperatureDifferenceAverage", Name = "TemperatureDifferenceAverage", DbType = "nvarchar(50)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string TemperatureDifferenceAverage
        {
            get => _temperatureDifferenceAverage;
            set
            {
                if (!(_temperatureDifferenceAverage == value))
                {
                    SendPropertyChanging();
                    _temperatureDifferenceAverage = value;
                    SendPropertyChanged("TemperatureDifferenceAverage");
                }
            }
        }

        /// <summary>
        /// Column TemperatureDifferenceMaxDev, nvarchar(50). Like the averages beside it, it is
        /// kept as text, fifty characters wide in the database.
        /// </summary>
        [Column(Storage = "_temperatureDifferenceMaxDev", Name = "TemperatureDifferenceMaxDev", DbType = "nvarchar(50)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string TemperatureDifferenceMaxDev
        {
            get => _temperatureDifferenceMaxDev;
            set
            {
                if (!(_temperatureDifferenceMaxDev == value))
                {
                    SendPropertyChanging();
                    _temperatureDifferenceMaxDev = value;
                    SendPropertyChanged("TemperatureDifferenceMaxDev");
                }
            }
        }

        /// <summary>
        /// The column is spelled Temperature_k18 with a lower-case k, unlike Temperature_K19. The
        /// mapping uses this exact string when it builds SQL.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_temperatureK18", Name = "Temperature_k18", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string TemperatureK18
        {
            get => _temperatureK18;
            set
            {
                if (!(_temperatureK18 == value))
                {
                    SendPropertyChanging();
                    _temperatureK18 = value;
                    SendPropertyChanged("TemperatureK18");
                }
            }
        }

        /// <summary>
        /// Column TemperatureK18Set1. The K18 and K19 groups each have two set columns, not four as
        /// the density groups do.
        /// </summary>
        [Column(Storage = "_temperatureK18SEt1", Name = "TemperatureK18Set1", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string TemperatureK18sEt1
        {
            get => _temperatureK18SEt1;
            set
            {
                if (!(_temperatureK18SEt1 == value))
                {
                    SendPropertyChanging();
                    _temperatureK18SEt1 = value;
                    SendPropertyChanged("TemperatureK18sEt1");
                }
            }
        }

        /// <summary>
        /// Column TemperatureK18Set2, raised in PropertyChanged as TemperatureK18sEt2.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_temperatureK18SEt2", Name = "TemperatureK18Set2", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string TemperatureK18sEt2
        {
            get => _temperatureK18SEt2;
            set
            {
                if (!(_temperatureK18SEt2 == value))
                {
                    SendPropertyChanging();
                    _temperatureK18SEt2 = value;
                    SendPropertyChanged("TemperatureK18sEt2");
                }
            }
        }

        /// <summary>
        /// Column Temperature_K19, with an upper-case K, unlike Temperature_k18; each mapping keeps
        /// its own spelling.
        /// </summary>
        [Column(Storage = "_temperatureK19", Name = "Temperature_K19", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string TemperatureK19
        {
            get => _temperatureK19;
            set
            {
                if (!(_temperatureK19 == value))
                {
                    SendPropertyChanging();
                    _temperatureK19 = value;
                    SendPropertyChanged("TemperatureK19");
                }
            }
        }

        /// <summary>
        /// Column TemperatureK19Set1, NVARCHAR(20). It is independent of TemperatureK19 and of its
        /// Set2 sibling.
        /// </summary>
        [Column(Storage = "_temperatureK19SEt1", Name = "TemperatureK19Set1", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string TemperatureK19sEt1
        {
            get => _temperatureK19SEt1;
            set
            {
                if (!(_temperatureK19SEt1 == value))
                {
                    SendPropertyChanging();
                    _temperatureK19SEt1 = value;
                    SendPropertyChanged("TemperatureK19sEt1");
                }
            }
        }

        /// <summary>
        /// Column TemperatureK19Set2, the last of the four temperature set columns across K18 and
        /// K19.
        /// </summary>
        [Column(Storage = "_temperatureK19SEt2", Name = "TemperatureK19Set2", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string TemperatureK19sEt2
        {
            get => _temperatureK19SEt2;
            set
            {
                if (!(_temperatureK19SEt2 == value))
                {
                    SendPropertyChanging();
                    _temperatureK19SEt2 = value;
                    SendPropertyChanged("TemperatureK19sEt2");
                }
            }
        }

        /// <summary>
        /// Column TemperatureStabilityAverageFailurebit_2, nvarchar(5). The setter does not
        /// restrict it to any particular flag text; any string is stored.
        /// </summary>
        [Column(Storage = "_temperatureStabilityAverageFailurebit2", Name = "TemperatureStabilityAverageFailurebit_2", DbType = "nvarchar(5)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string TemperatureStabilityAverageFailurebit2
        {
            get => _temperatureStabilityAverageFailurebit2;
            set
            {
                if (!(_temperatureStabilityAverageFailurebit2 == value))
                {
                    SendPropertyChanging();
                    _temperatureStabilityAverageFailurebit2 = value;
                    SendPropertyChanged("TemperatureStabilityAverageFailurebit2");
                }
            }
        }

        /// <summary>
        /// Column TestName, NVARCHAR(100). The comparison is exact, so trailing spaces make a value
        /// different and trigger both events.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_testName", Name = "TestName", DbType = "NVARCHAR(100)", AutoSync = AutoSync.Never)]
        public string TestName
        {
            get => _testName;
            set
            {
                if (!(_testName == value))
                {
                    SendPropertyChanging();
                    _testName = value;
                    SendPropertyChanged("TestName");
                }
            }
        }

        /// <summary>
        /// Column TimePeriodAverageFailurebit_1, declared as NVARCHAR(5) in upper case where the
        /// other failure-bit columns use nvarchar(5); the width is the same.
        /// </summary>
        [Column(Storage = "_timePeriodAverageFailurebit1", Name = "TimePeriodAverageFailurebit_1", DbType = "NVARCHAR(5)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string TimePeriodAverageFailurebit1
        {
            get => _timePeriodAverageFailurebit1;
            set
            {
                if (!(_timePeriodAverageFailurebit1 == value))
                {
                    SendPropertyChanging();
                    _timePeriodAverageFailurebit1 = value;
                    SendPropertyChanged("TimePeriodAverageFailurebit1");
                }
            }
        }

        /// <summary>
        /// Column TimePeriodStability_FactoryCalibration, NVARCHAR(20). It is independent of the
        /// FactoryAverageTimePeriod columns.
        /// </summary>
        [Column(Storage = "_timePeriodStabilityFactoryCalibration", Name = "TimePeriodStability_FactoryCalibration", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string TimePeriodStabilityFactoryCalibration
        {
            get => _timePeriodStabilityFactoryCalibration;
            set
            {
                if (!(_timePeriodStabilityFactoryCalibration == value))
                {
                    SendPropertyChanging();
                    _timePeriodStabilityFactoryCalibration = value;
                    SendPropertyChanged("TimePeriodStabilityFactoryCalibration");
                }
            }
        }

        /// <summary>
        /// Column TimePeriodStability_UserCalibration, NVARCHAR(20), unlike
        /// FactoryAverageTimePeriod_UserCalibration, which is VARCHAR.
        /// </summary>
        [Column(Storage = "_timePeriodStabilityUserCalibration", Name = "TimePeriodStability_UserCalibration", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string TimePeriodStabilityUserCalibration
        {
            get => _timePeriodStabilityUserCalibration;
            set
            {
                if (!(_timePeriodStabilityUserCalibration == value))
                {
                    SendPropertyChanging();
                    _timePeriodStabilityUserCalibration = value;
                    SendPropertyChanged("TimePeriodStabilityUserCalibration");
                }
            }
        }

        /// <summary>
        /// Column Velocity_A9, NVARCHAR(20), the highest of the A-numbered columns across density,
        /// temperature, pressure and velocity.
        /// </summary>
        [Column(Storage = "_velocityA9", Name = "Velocity_A9", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string VelocityA9
        {
            get => _velocityA9;
            set
            {
                if (!(_velocityA9 == value))
                {
                    SendPropertyChanging();
                    _velocityA9 = value;
                    SendPropertyChanged("VelocityA9");
                }
            }
        }

        /// <summary>
        /// Column Velocity_K3. The K3 and K4 velocity columns have no set variants, unlike the
        /// density and K18/K19 temperature groups.
        /// </summary>
        [Column(Storage = "_velocityK3", Name = "Velocity_K3", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string VelocityK3
        {
            get => _velocityK3;
            set
            {
                if (!(_velocityK3 == value))
                {
                    SendPropertyChanging();
                    _velocityK3 = value;
                    SendPropertyChanged("VelocityK3");
                }
            }
        }

        /// <summary>
        /// Column Velocity_K4, NVARCHAR(20). Assigning the value it already holds raises nothing.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_velocityK4", Name = "Velocity_K4", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string VelocityK4
        {
            get => _velocityK4;
            set
            {
                if (!(_velocityK4 == value))
                {
                    SendPropertyChanging();
                    _velocityK4 = value;
                    SendPropertyChanged("VelocityK4");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_K20_High. The K20, K21 and K22 groups have High and Medium columns
        /// only, while the V0, V1 and V2 groups below also have Low and UltraLow.
        /// </summary>
        [Column(Storage = "_viscosityK20HIgh", Name = "Viscosity_K20_High", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string ViscosityK20hIgh
        {
            get => _viscosityK20HIgh;
            set
            {
                if (!(_viscosityK20HIgh == value))
                {
                    SendPropertyChanging();
                    _viscosityK20HIgh = value;
                    SendPropertyChanged("ViscosityK20hIgh");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_K20_Medium. The property name ViscosityK20mEdium is the exact string
        /// sent in PropertyChanged.
        /// </summary>
        [Column(Storage = "_viscosityK20MEdium", Name = "Viscosity_K20_Medium", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string ViscosityK20mEdium
        {
            get => _viscosityK20MEdium;
            set
            {
                if (!(_viscosityK20MEdium == value))
                {
                    SendPropertyChanging();
                    _viscosityK20MEdium = value;
                    SendPropertyChanged("ViscosityK20mEdium");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_K21_High, NVARCHAR(20). It is independent of K20 and K22, and nothing
        /// compares its High and Medium values.
        /// </summary>
        [Column(Storage = "_viscosityK21HIgh", Name = "Viscosity_K21_High", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string ViscosityK21hIgh
        {
            get => _viscosityK21HIgh;
            set
            {
                if (!(_viscosityK21HIgh == value))
                {
                    SendPropertyChanging();
                    _viscosityK21HIgh = value;
                    SendPropertyChanged("ViscosityK21hIgh");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_K21_Medium. Assigning an equal string, such as the same "12.5" already
        /// loaded, raises no events for this column.
        /// </summary>
        [Column(Storage = "_viscosityK21MEdium", Name = "Viscosity_K21_Medium", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string ViscosityK21mEdium
        {
            get => _viscosityK21MEdium;
            set
            {
                if (!(_viscosityK21MEdium == value))
                {
                    SendPropertyChanging();
                    _viscosityK21MEdium = value;
                    SendPropertyChanged("ViscosityK21mEdium");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_K22_High, the last K group, with the same NVARCHAR(20) width as every
        /// viscosity column.
        /// </summary>
        [Column(Storage = "_viscosityK22HIgh", Name = "Viscosity_K22_High", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string ViscosityK22hIgh
        {
            get => _viscosityK22HIgh;
            set
            {
                if (!(_viscosityK22HIgh == value))
                {
                    SendPropertyChanging();
                    _viscosityK22HIgh = value;
                    SendPropertyChanged("ViscosityK22hIgh");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_K22_Medium. It closes the six K viscosity columns, two each for K20,
        /// K21 and K22.
        /// </summary>
        [Column(Storage = "_viscosityK22MEdium", Name = "Viscosity_K22_Medium", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string ViscosityK22mEdium
        {
            get => _viscosityK22MEdium;
            set
            {
                if (!(_viscosityK22MEdium == value))
                {
                    SendPropertyChanging();
                    _viscosityK22MEdium = value;
                    SendPropertyChanged("ViscosityK22mEdium");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_V0_High. Each V group has four columns (UltraLow, Low, Medium and
        /// High), which gives twelve V viscosity columns.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_viscosityV0HIgh", Name = "Viscosity_V0_High", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string ViscosityV0hIgh
        {
            get => _viscosityV0HIgh;
            set
            {
                if (!(_viscosityV0HIgh == value))
                {
                    SendPropertyChanging();
                    _viscosityV0HIgh = value;
                    SendPropertyChanged("ViscosityV0hIgh");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_V0_Low, NVARCHAR(20). Its field _viscosityV0LOw has the same casing as
        /// the property, and the Storage string must match it character for character.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_viscosityV0LOw", Name = "Viscosity_V0_Low", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string ViscosityV0lOw
        {
            get => _viscosityV0LOw;
            set
            {
                if (!(_viscosityV0LOw == value))
                {
                    SendPropertyChanging();
                    _viscosityV0LOw = value;
                    SendPropertyChanged("ViscosityV0lOw");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_V0_Medium. Nothing here orders the four V0 values, so Medium can be set
        /// lower than Low.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_viscosityV0MEdium", Name = "Viscosity_V0_Medium", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string ViscosityV0mEdium
        {
            get => _viscosityV0MEdium;
            set
            {
                if (!(_viscosityV0MEdium == value))
                {
                    SendPropertyChanging();
                    _viscosityV0MEdium = value;
                    SendPropertyChanged("ViscosityV0mEdium");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_V0_UltraLow. Its field is declared near the top of the class and the
        /// property comes after its V0 siblings; neither order affects the mapping.
        /// </summary>
        [Column(Storage = "_viscosityV0ULtraLow", Name = "Viscosity_V0_UltraLow", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string ViscosityV0uLtraLow
        {
            get => _viscosityV0ULtraLow;
            set
            {
                if (!(_viscosityV0ULtraLow == value))
                {
                    SendPropertyChanging();
                    _viscosityV0ULtraLow = value;
                    SendPropertyChanged("ViscosityV0uLtraLow");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_V1_High. The V1 group matches V0 column for column, each with its own
        /// field and event name.
        /// </summary>
        [Column(Storage = "_viscosityV1HIgh", Name = "Viscosity_V1_High", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string ViscosityV1hIgh
        {
            get => _viscosityV1HIgh;
            set
            {
                if (!(_viscosityV1HIgh == value))
                {
                    SendPropertyChanging();
                    _viscosityV1HIgh = value;
                    SendPropertyChanged("ViscosityV1hIgh");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_V1_Low. A change raises the empty-name Changing event, stores the
        /// string, then raises Changed with ViscosityV1lOw.
        /// </summary>
        [Column(Storage = "_viscosityV1LOw", Name = "Viscosity_V1_Low", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string ViscosityV1lOw
        {
            get => _viscosityV1LOw;
            set
            {
                if (!(_viscosityV1LOw == value))
                {
                    SendPropertyChanging();
                    _viscosityV1LOw = value;
                    SendPropertyChanged("ViscosityV1lOw");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_V1_Medium, NVARCHAR(20), with AutoSync.Never, so after SubmitChanges
        /// the object keeps the assigned text rather than re-reading the stored value.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_viscosityV1MEdium", Name = "Viscosity_V1_Medium", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string ViscosityV1mEdium
        {
            get => _viscosityV1MEdium;
            set
            {
                if (!(_viscosityV1MEdium == value))
                {
                    SendPropertyChanging();
                    _viscosityV1MEdium = value;
                    SendPropertyChanged("ViscosityV1mEdium");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_V1_UltraLow. An empty string and null are different values here, so
        /// clearing the value with "" and then with null raises two pairs of events.
        /// </summary>
        [Column(Storage = "_viscosityV1ULtraLow", Name = "Viscosity_V1_UltraLow", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string ViscosityV1uLtraLow
        {
            get => _viscosityV1ULtraLow;
            set
            {
                if (!(_viscosityV1ULtraLow == value))
                {
                    SendPropertyChanging();
                    _viscosityV1ULtraLow = value;
                    SendPropertyChanged("ViscosityV1uLtraLow");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_V2_High, the first of the V2 group, which again has UltraLow, Low,
        /// Medium and High columns.
        /// </summary>
        [Column(Storage = "_viscosityV2HIgh", Name = "Viscosity_V2_High", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string ViscosityV2hIgh
        {
            get => _viscosityV2HIgh;
            set
            {
                if (!(_viscosityV2HIgh == value))
                {
                    SendPropertyChanging();
                    _viscosityV2HIgh = value;
                    SendPropertyChanged("ViscosityV2hIgh");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_V2_Low. Like the others, it is nullable in the mapping, so a NULL in
        /// the row loads as a null string.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_viscosityV2LOw", Name = "Viscosity_V2_Low", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string ViscosityV2lOw
        {
            get => _viscosityV2LOw;
            set
            {
                if (!(_viscosityV2LOw == value))
                {
                    SendPropertyChanging();
                    _viscosityV2LOw = value;
                    SendPropertyChanged("ViscosityV2lOw");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_V2_Medium. As with every property here, DebuggerNonUserCode makes the
        /// debugger step over this accessor when Just My Code is enabled.
        /// </summary>
        [DebuggerNonUserCode, Column(Storage = "_viscosityV2MEdium", Name = "Viscosity_V2_Medium", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never)]
        public string ViscosityV2mEdium
        {
            get => _viscosityV2MEdium;
            set
            {
                if (!(_viscosityV2MEdium == value))
                {
                    SendPropertyChanging();
                    _viscosityV2MEdium = value;
                    SendPropertyChanged("ViscosityV2mEdium");
                }
            }
        }

        /// <summary>
        /// Column Viscosity_V2_UltraLow, the last mapped column. A new column needs a new field, a
        /// Column attribute naming that field in Storage, and a setter that raises both events with
        /// the property's own name.
        /// </summary>
        [Column(Storage = "_viscosityV2ULtraLow", Name = "Viscosity_V2_UltraLow", DbType = "NVARCHAR(20)", AutoSync = AutoSync.Never), DebuggerNonUserCode]
        public string ViscosityV2uLtraLow
        {
            get => _viscosityV2ULtraLow;
            set
            {
                if (!(_viscosityV2ULtraLow == value))
                {
                    SendPropertyChanging();
                    _viscosityV2ULtraLow = value;
                    SendPropertyChanged("ViscosityV2uLtraLow");
                }
            }
        }

        /// <summary>
        /// Raised by SendPropertyChanging before a property's field is written; LINQ to SQL
        /// subscribes to it to learn that a tracked entity is about to be modified.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Raised by SendPropertyChanged after a write and carries the property's name. Both events
        /// use the default event accessors, which make subscribing and unsubscribing from several
        /// threads safe to combine.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual, so a derived class can intercept the pre-change notification of every setter.
        /// An override that does not call this base version stops the events from reaching LINQ to
        /// SQL's change tracker.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            // Copies the delegate to a local first, so a handler removed on another thread between
            // the null check and the call cannot leave a null to invoke.
            var changingEventHandler = PropertyChanging;
            if (changingEventHandler != null)
            {
                // Passes the shared empty-name argument. With no subscribers nothing is raised,
                // and the only cost is the null check.
                changingEventHandler(this, emptyChangingEventArgs);
            }
        }

        /// <summary>
        /// Virtual for the same reason as SendPropertyChanging. The propertyName is passed through
        /// unchecked, so a misspelt literal in a setter reaches listeners exactly as written.
        /// </summary>
        protected virtual void SendPropertyChanged(string propertyName)
        {
            // Uses the same local copy as SendPropertyChanging, so an unsubscribe on another
            // thread cannot leave a null between the check and the call.
            var changedEventHandler = PropertyChanged;
            if (changedEventHandler != null)
            {
                // Allocates a new argument object on each raise because, unlike the changing
                // event, each one carries a specific name. Handlers run synchronously, so a slow
                // or throwing handler delays or aborts the setter after the field has already been
                // updated.
                changedEventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
