/*
 * Maps the ProLinkDBModel conceptual model onto .NET objects through the Entity Framework
 * ObjectContext API. ProLinkDBEntitiesService opens the connection and hands out one cached
 * ObjectSet per entity set, and queries started from those sets return entity objects that the
 * context then tracks. Each scalar setter reports the change to the tracker before and after it
 * writes its backing field, so SaveChanges can later turn the edits into updates. Related rows are
 * reached through navigation properties that ask the RelationshipManager for a relationship and
 * role by name, and every constructor turns lazy loading on. New rows are built by the static
 * factory methods, which set every non-nullable scalar, and are queued for insert through the
 * AddTo methods.
 */
using System;
using System.ComponentModel;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ProLink.Shell
{
    #region Contexts
    
    /// <summary>
    /// Unit of work over the ProLinkDBEntitiesService entity container: one instance tracks every
    /// entity it loads or adds, and its sets, its AddTo methods and the entities' lazy navigation
    /// all share its connection and state manager.
    /// </summary>
    public class ProLinkDBEntitiesService : ObjectContext
    {
        #region Private Fields
        /// <summary>
        /// Each field caches the ObjectSet of one entity set; it stays null until its property is
        /// first read and then holds that instance for the life of the context.
        /// </summary>
        private ObjectSet<DataItemIndex> _DataItemIndexes;
        private ObjectSet<DataItemValue> _DataItemValues;
        private ObjectSet<DeviceProperty> _DeviceProperties;
        private ObjectSet<MVData> _MVDatas;
        private ObjectSet<MVDataSetData> _MVDataSetDatas;
        private ObjectSet<MVDeviceInfo> _MVDeviceInfoes;
        private ObjectSet<MVReport> _MVReports;
        private ObjectSet<MVTestInfo> _MVTestInfoes;
        private ObjectSet<OfflineDevice> _OfflineDevices;
        #endregion
    
        #region Constructors
        
        /// <summary>
        /// Initializes a new ProLinkDBEntitiesService object using the connection string found in the 'ProLinkDBEntitiesService' section of the application configuration file.
        /// </summary>
        public ProLinkDBEntitiesService() : base("name=ProLinkDBEntitiesService", "ProLinkDBEntitiesService")
        {
            // Lazy loading lets navigation properties such as DataItemValue.OfflineDevice fetch
            // the related row the first time they are read on an attached entity; with it off they
            // stay null or empty until Load is called on the reference or collection.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Initialize a new ProLinkDBEntitiesService object.
        /// </summary>
        public ProLinkDBEntitiesService(string connectionString) : base(connectionString, "ProLinkDBEntitiesService")
        {
            // Same setting as the parameterless constructor, so behaviour does not depend on which
            // constructor is used; the second base argument fixes the default container in which
            // every entity set name below is resolved.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Initialize a new ProLinkDBEntitiesService object.
        /// </summary>
        public ProLinkDBEntitiesService(EntityConnection connection) : base(connection, "ProLinkDBEntitiesService")
        {
            // The caller supplies an already built EntityConnection, which must point at metadata
            // containing the ProLinkDBEntitiesService container, since every set name used by the
            // properties and AddTo methods is looked up there.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
        #endregion
    
        #region Public Properties
        
        /// <summary>
        /// Queries over DataItemIndex rows start here; LINQ written against this property is
        /// translated into a store query, and the rows it returns are attached to this context
        /// according to the set's merge option.
        /// </summary>
        public ObjectSet<DataItemIndex> DataItemIndexes
        {
            get
            {
                // The set is created only on first read, and every later read returns the same
                // instance, so a setting made on it, such as MergeOption, sticks for later queries
                // from the same context.
                if ((_DataItemIndexes == null))
                {
                    // The string must equal the entity set name in the container; a misspelt name
                    // makes CreateObjectSet fail on first access rather than at construction.
                    _DataItemIndexes = base.CreateObjectSet<DataItemIndex>("DataItemIndexes");
                }
                return _DataItemIndexes;
            }
        }
        
        /// <summary>
        /// Same lazy caching as DataItemIndexes; a DataItemValue is the single parent that
        /// DataItemIndex rows point to through FK_DataItemIndex_0.
        /// </summary>
        public ObjectSet<DataItemValue> DataItemValues
        {
            get
            {
                if ((_DataItemValues == null))
                {
                    _DataItemValues = base.CreateObjectSet<DataItemValue>("DataItemValues");
                }
                return _DataItemValues;
            }
        }
        
        /// <summary>
        /// Cached like the other sets; each DeviceProperty refers to one OfflineDevice through
        /// FK_DeviceProperty_0.
        /// </summary>
        public ObjectSet<DeviceProperty> DeviceProperties
        {
            get
            {
                if ((_DeviceProperties == null))
                {
                    _DeviceProperties = base.CreateObjectSet<DeviceProperty>("DeviceProperties");
                }
                return _DeviceProperties;
            }
        }
        
        /// <summary>
        /// Cached like the other sets; MVData, MVDataSetData and MVDeviceInfo rows each point at an
        /// MVReport through their own relationships.
        /// </summary>
        public ObjectSet<MVData> MVDatas
        {
            get
            {
                if ((_MVDatas == null))
                {
                    _MVDatas = base.CreateObjectSet<MVData>("MVDatas");
                }
                return _MVDatas;
            }
        }
        
        /// <summary>
        /// Cached like the other sets; MVDataSetData has a three-part key, so identifying a row
        /// needs ReportID, ID and Name together.
        /// </summary>
        public ObjectSet<MVDataSetData> MVDataSetDatas
        {
            get
            {
                if ((_MVDataSetDatas == null))
                {
                    _MVDataSetDatas = base.CreateObjectSet<MVDataSetData>("MVDataSetDatas");
                }
                return _MVDataSetDatas;
            }
        }
        
        public ObjectSet<MVDeviceInfo> MVDeviceInfoes
        {
            get
            {
                if ((_MVDeviceInfoes == null))
                {
                    _MVDeviceInfoes = base.CreateObjectSet<MVDeviceInfo>("MVDeviceInfoes");
                }
                return _MVDeviceInfoes;
            }
        }
        
        /// <summary>
        /// Cached like the other sets; MVReport is the target type of the FK_MVData_0,
        /// FK_MVDataSetData_0 and FK_MVDeviceInfo_0 references.
        /// </summary>
        public ObjectSet<MVReport> MVReports
        {
            get
            {
                if ((_MVReports == null))
                {
                    _MVReports = base.CreateObjectSet<MVReport>("MVReports");
                }
                return _MVReports;
            }
        }
        
        public ObjectSet<MVTestInfo> MVTestInfoes
        {
            get
            {
                if ((_MVTestInfoes == null))
                {
                    _MVTestInfoes = base.CreateObjectSet<MVTestInfo>("MVTestInfoes");
                }
                return _MVTestInfoes;
            }
        }
        
        /// <summary>
        /// Cached like the other sets; OfflineDevice is the target type of both the DataItemValue
        /// and the DeviceProperty references.
        /// </summary>
        public ObjectSet<OfflineDevice> OfflineDevices
        {
            get
            {
                if ((_OfflineDevices == null))
                {
                    _OfflineDevices = base.CreateObjectSet<OfflineDevice>("OfflineDevices");
                }
                return _OfflineDevices;
            }
        }
        #endregion
        #region AddTo Methods
    
        /// <summary>
        /// Deprecated Method for adding a new object to the DataItemIndexes EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToDataItemIndexes(DataItemIndex dataItemIndex)
        {
            // AddObject puts the entity into the Added state under the named set; nothing reaches
            // the database until SaveChanges, and an entity already tracked by another context
            // cannot be added here.
            base.AddObject("DataItemIndexes", dataItemIndex);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the DataItemValues EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToDataItemValues(DataItemValue dataItemValue)
        {
            // Adding a DataItemValue whose OfflineDevice or DataItemIndexes are already filled
            // with detached entities brings those in as Added too, since AddObject takes the graph
            // reachable from the entity.
            base.AddObject("DataItemValues", dataItemValue);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the DeviceProperties EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToDeviceProperties(DeviceProperty deviceProperty)
        {
            base.AddObject("DeviceProperties", deviceProperty);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the MVDatas EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToMVDatas(MVData mVData)
        {
            base.AddObject("MVDatas", mVData);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the MVDataSetDatas EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToMVDataSetDatas(MVDataSetData mVDataSetData)
        {
            base.AddObject("MVDataSetDatas", mVDataSetData);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the MVDeviceInfoes EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToMVDeviceInfoes(MVDeviceInfo mVDeviceInfo)
        {
            base.AddObject("MVDeviceInfoes", mVDeviceInfo);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the MVReports EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToMVReports(MVReport mVReport)
        {
            base.AddObject("MVReports", mVReport);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the MVTestInfoes EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToMVTestInfoes(MVTestInfo mVTestInfo)
        {
            base.AddObject("MVTestInfoes", mVTestInfo);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the OfflineDevices EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToOfflineDevices(OfflineDevice offlineDevice)
        {
            base.AddObject("OfflineDevices", offlineDevice);
        }

        #endregion
    }
    

    #endregion
    #region Entities
    
    /// <summary>
    /// Entity for the DataItemIndexes set, keyed by ID, with required Name and Value strings and a
    /// DataItemID number, plus a reference to one DataItemValue. Serializable allows binary
    /// serialization, and IsReference=true makes DataContract serialization write shared objects
    /// once and follow the cycle back through DataItemValue.DataItemIndexes without recursing
    /// forever.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ProLinkDBModel", Name="DataItemIndex")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class DataItemIndex : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new DataItemIndex object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="value">Initial value of the Value property.</param>
        /// <param name="dataItemID">Initial value of the DataItemID property.</param>
        public static DataItemIndex CreateDataItemIndex(long id, global::System.String name, global::System.String value, global::System.Int64 dataItemID)
        {
            // Fills every non-nullable column in the order ID, Name, Value, DataItemID; since the
            // string setters reject null, CreateDataItemIndex(1, "A", null, 5) throws at the Value
            // assignment and returns nothing. The result belongs to no context until it is added.
            DataItemIndex dataItemIndex = new DataItemIndex();
            dataItemIndex.ID = id;
            dataItemIndex.Name = name;
            dataItemIndex.Value = value;
            dataItemIndex.DataItemID = dataItemID;
            return dataItemIndex;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// EntityKeyProperty=true makes ID the whole key of DataItemIndex, so two instances with
        /// the same ID cannot both be tracked by one context.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public long ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // A tracked entity's key may not be changed through the change tracker, so this
                // equality check turns reassigning the same ID, such as 7 to 7, into a no-op
                // instead of a key change.
                if (_ID != value)
                {
                    // Changing must come before the write so the tracker can take the original
                    // value, and Changed after it so the property is recorded as modified;
                    // dropping either leaves the tracker without a correct record of the edit.
                    ReportPropertyChanging("ID");
                    // For a long, SetValidValue only returns the value, so any number, zero and
                    // negatives included, is accepted.
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }
        /// <summary>
        /// Backing fields for the scalar properties; writing them directly skips the change
        /// notifications, so SaveChanges would not see the edit.
        /// </summary>
        private long _ID;
        private string _Value;
        private long _DataItemID;
        private string _Name;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // No equality check here, so every assignment, even of the current value, raises
                // both change notifications.
                ReportPropertyChanging("Name");
                // With isNullable false, SetValidValue throws a ConstraintException on null, so
                // the field keeps its old value when null is assigned.
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                ReportPropertyChanging("Value");
                _Value = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Value");
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long DataItemID
        {
            get
            {
                return _DataItemID;
            }
            set
            {
                ReportPropertyChanging("DataItemID");
                _DataItemID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DataItemID");
            }
        }
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// XmlIgnore and SoapIgnore keep the navigation out of XML and SOAP serialization, while
        /// DataMember still includes it in DataContract serialization, where IsReference on both
        /// classes handles the loop.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ProLinkDBModel", "FK_DataItemIndex_0", "DataItemValue")]
        public DataItemValue DataItemValue
        {
            get
            {
                // Returns the related DataItemValue or null; with lazy loading on and this entity
                // attached, the first read of an unloaded reference queries the database, while on
                // a detached entity it returns only what was set by hand.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DataItemValue>("ProLinkDBModel.FK_DataItemIndex_0", "DataItemValue").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DataItemValue>("ProLinkDBModel.FK_DataItemIndex_0", "DataItemValue").Value = value;
            }
        }
        
        /// <summary>
        /// Exposes the EntityReference itself, so callers can check IsLoaded, call Load explicitly
        /// or read the EntityKey without loading the row; Browsable false hides it from property
        /// grids.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<DataItemValue> DataItemValueReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<DataItemValue>("ProLinkDBModel.FK_DataItemIndex_0", "DataItemValue");
            }
            set
            {
                // A null value is ignored and the current reference stays; a non-null one is
                // handed to InitializeRelatedReference, which is how a deserialized reference gets
                // attached to this entity.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<DataItemValue>("ProLinkDBModel.FK_DataItemIndex_0", "DataItemValue", value);
                }
            }
        }
        #endregion
    }
    
    /// <summary>
    /// Entity for the DataItemValues set keyed by ID, with required Name, Value and Device_ID, an
    /// optional IndexItemName, a collection of DataItemIndex children and a reference to one
    /// OfflineDevice, so a loaded graph can run from OfflineDevice through DataItemValue to
    /// DataItemIndex.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ProLinkDBModel", Name="DataItemValue")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class DataItemValue : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new DataItemValue object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="value">Initial value of the Value property.</param>
        /// <param name="device_ID">Initial value of the Device_ID property.</param>
        public static DataItemValue CreateDataItemValue(long id, global::System.String name, global::System.String value, global::System.Int64 device_ID)
        {
            // Sets only the required columns; IndexItemName stays null, which its setter allows,
            // and the collection and the OfflineDevice reference start empty until filled or
            // loaded.
            DataItemValue dataItemValue = new DataItemValue();
            dataItemValue.ID = id;
            dataItemValue.Name = name;
            dataItemValue.Value = value;
            dataItemValue.Device_ID = device_ID;
            return dataItemValue;
        }
        #endregion
        #region Primitive Properties
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public long ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // Same key guard as DataItemIndex.ID: only a real change of ID reaches the change
                // tracker.
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }
        private long _ID;
        private string _Value;
        private long _Device_ID;
        private string _Name;
        private string _IndexItemName;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                ReportPropertyChanging("Value");
                _Value = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Value");
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Device_ID
        {
            get
            {
                return _Device_ID;
            }
            set
            {
                ReportPropertyChanging("Device_ID");
                _Device_ID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Device_ID");
            }
        }
        
        /// <summary>
        /// IsNullable=true here, unlike Name and Value, so null is a valid IndexItemName and
        /// SetValidValue passes it through.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string IndexItemName
        {
            get
            {
                return _IndexItemName;
            }
            set
            {
                ReportPropertyChanging("IndexItemName");
                _IndexItemName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("IndexItemName");
            }
        }
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// The many side of FK_DataItemIndex_0: each DataItemIndex in this collection has this
        /// DataItemValue as its DataItemValue reference, and a link made or removed at either end
        /// shows up at the other end within the context.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ProLinkDBModel", "FK_DataItemIndex_0", "DataItemIndex")]
        public EntityCollection<DataItemIndex> DataItemIndexes
        {
            get
            {
                // With lazy loading on, enumerating the collection on an attached entity loads the
                // children once; on a detached entity it holds only what was added by hand.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<DataItemIndex>("ProLinkDBModel.FK_DataItemIndex_0", "DataItemIndex");
            }
            set
            {
                // Null is ignored; a non-null collection is installed through
                // InitializeRelatedCollection, which is the path DataContract deserialization
                // takes through this setter to rebuild the children.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<DataItemIndex>("ProLinkDBModel.FK_DataItemIndex_0", "DataItemIndex", value);
                }
            }
        }
        
        /// <summary>
        /// Reference to the parent OfflineDevice through FK_DataItemValue_0; assigning null removes
        /// the link from the context's relationship state.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ProLinkDBModel", "FK_DataItemValue_0", "OfflineDevice")]
        public OfflineDevice OfflineDevice
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<OfflineDevice>("ProLinkDBModel.FK_DataItemValue_0", "OfflineDevice").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<OfflineDevice>("ProLinkDBModel.FK_DataItemValue_0", "OfflineDevice").Value = value;
            }
        }
        
        /// <summary>
        /// Gives the EntityReference for IsLoaded, Load and EntityKey access without touching the
        /// OfflineDevice row itself.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<OfflineDevice> OfflineDeviceReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<OfflineDevice>("ProLinkDBModel.FK_DataItemValue_0", "OfflineDevice");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<OfflineDevice>("ProLinkDBModel.FK_DataItemValue_0", "OfflineDevice", value);
                }
            }
        }
        #endregion
    }
    
    /// <summary>
    /// Entity for the DeviceProperties set: a Name and Value pair keyed by ID with a required
    /// Device_ID, linked to one OfflineDevice through FK_DeviceProperty_0; unlike DataItemValue it
    /// has no child collection and no optional columns.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ProLinkDBModel", Name="DeviceProperty")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class DeviceProperty : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new DeviceProperty object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="value">Initial value of the Value property.</param>
        /// <param name="device_ID">Initial value of the Device_ID property.</param>
        public static DeviceProperty CreateDeviceProperty(long id, global::System.String name, global::System.String value, global::System.Int64 device_ID)
        {
            // Every argument maps to a non-nullable property, so a null name or value throws from
            // its setter.
            DeviceProperty deviceProperty = new DeviceProperty();
            deviceProperty.ID = id;
            deviceProperty.Name = name;
            deviceProperty.Value = value;
            deviceProperty.Device_ID = device_ID;
            return deviceProperty;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// ID alone is the key, guarded in its setter like the ID keys of the other entities.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public long ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }
        private long _ID;
        private string _Value;
        private long _Device_ID;
        private string _Name;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                ReportPropertyChanging("Value");
                _Value = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Value");
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Device_ID
        {
            get
            {
                return _Device_ID;
            }
            set
            {
                ReportPropertyChanging("Device_ID");
                _Device_ID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Device_ID");
            }
        }
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// Reading this on an attached entity with lazy loading on fetches the OfflineDevice once;
        /// later reads return the loaded entity.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ProLinkDBModel", "FK_DeviceProperty_0", "OfflineDevice")]
        public OfflineDevice OfflineDevice
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<OfflineDevice>("ProLinkDBModel.FK_DeviceProperty_0", "OfflineDevice").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<OfflineDevice>("ProLinkDBModel.FK_DeviceProperty_0", "OfflineDevice").Value = value;
            }
        }
        
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<OfflineDevice> OfflineDeviceReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<OfflineDevice>("ProLinkDBModel.FK_DeviceProperty_0", "OfflineDevice");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<OfflineDevice>("ProLinkDBModel.FK_DeviceProperty_0", "OfflineDevice", value);
                }
            }
        }
        #endregion
    }
    
    /// <summary>
    /// Entity for the MVDatas set: a Name and optional Value attached to a report, keyed by ID
    /// alone; ReportID is a required string outside the key, so the key does not stop several
    /// MVData rows from sharing a ReportID.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ProLinkDBModel", Name="MVData")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class MVData : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new MVData object.
        /// </summary>
        /// <param name="reportID">Initial value of the ReportID property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="id">Initial value of the ID property.</param>
        public static MVData CreateMVData(global::System.String reportID, global::System.String name, global::System.Int64 id)
        {
            // Sets ReportID and Name before ID; Value is left null, which its setter allows.
            MVData mVData = new MVData();
            mVData.ReportID = reportID;
            mVData.Name = name;
            mVData.ID = id;
            return mVData;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// Because ReportID is not a key member, its setter has no equality guard and it may change
        /// on a tracked entity like any other column.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string ReportID
        {
            get
            {
                return _ReportID;
            }
            set
            {
                ReportPropertyChanging("ReportID");
                _ReportID = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("ReportID");
            }
        }
        private string _ReportID;
        private string _Value;
        private string _Name;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }
        
        /// <summary>
        /// Nullable, so null passes SetValidValue unchanged.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                ReportPropertyChanging("Value");
                _Value = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Value");
            }
        }
        
        /// <summary>
        /// The ID key is declared after the other properties here; key membership comes from the
        /// attribute, not from the order of declaration.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public long ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }
        private long _ID;
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// Each MVData points at one MVReport through FK_MVData_0; MVDataSetData and MVDeviceInfo
        /// reach the same type through separate relationships.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ProLinkDBModel", "FK_MVData_0", "MVReport")]
        public MVReport MVReport
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MVReport>("ProLinkDBModel.FK_MVData_0", "MVReport").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MVReport>("ProLinkDBModel.FK_MVData_0", "MVReport").Value = value;
            }
        }
        
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<MVReport> MVReportReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MVReport>("ProLinkDBModel.FK_MVData_0", "MVReport");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<MVReport>("ProLinkDBModel.FK_MVData_0", "MVReport", value);
                }
            }
        }
        #endregion
    }
    
    /// <summary>
    /// Entity for the MVDataSetDatas set whose key is ReportID, ID and Name together: rows with
    /// ReportID "R1" and ID 3 but Names "A" and "B" are two different entities, while an identical
    /// triple cannot be tracked twice in one context. Value is its only optional column.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ProLinkDBModel", Name="MVDataSetData")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class MVDataSetData : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new MVDataSetData object.
        /// </summary>
        /// <param name="reportID">Initial value of the ReportID property.</param>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        public static MVDataSetData CreateMVDataSetData(global::System.String reportID, global::System.Int64 id, global::System.String name)
        {
            // Assigns all three key parts in one call; a null reportID or name throws from its
            // setter before any object is returned.
            MVDataSetData mVDataSetData = new MVDataSetData();
            mVDataSetData.ReportID = reportID;
            mVDataSetData.ID = id;
            mVDataSetData.Name = name;
            return mVDataSetData;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// Part of the composite key, so it carries the same equality guard as ID.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public string ReportID
        {
            get
            {
                return _ReportID;
            }
            set
            {
                // String != compares contents, so assigning an equal but separate string instance
                // is also a no-op.
                if (_ReportID != value)
                {
                    ReportPropertyChanging("ReportID");
                    _ReportID = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("ReportID");
                }
            }
        }
        private string _ReportID;
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public long ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }
        private long _ID;
        /// <summary>
        /// Name is a key member here, unlike the Name of every other entity in this file, which is
        /// why its setter is guarded.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (_Name != value)
                {
                    ReportPropertyChanging("Name");
                    _Name = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("Name");
                }
            }
        }
        private string _Name;
        
        /// <summary>
        /// Optional and outside the key, so it can be changed on a tracked entity, and null is
        /// accepted.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                ReportPropertyChanging("Value");
                _Value = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Value");
            }
        }
        private string _Value;
        #endregion
        #region Navigation Properties
        
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ProLinkDBModel", "FK_MVDataSetData_0", "MVReport")]
        public MVReport MVReport
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MVReport>("ProLinkDBModel.FK_MVDataSetData_0", "MVReport").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MVReport>("ProLinkDBModel.FK_MVDataSetData_0", "MVReport").Value = value;
            }
        }
        
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<MVReport> MVReportReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MVReport>("ProLinkDBModel.FK_MVDataSetData_0", "MVReport");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<MVReport>("ProLinkDBModel.FK_MVDataSetData_0", "MVReport", value);
                }
            }
        }
        #endregion
    }
    
    /// <summary>
    /// Entity for the MVDeviceInfoes set keyed by ReportID alone, so one context can track at most
    /// one MVDeviceInfo per ReportID; TransmitterModel is the only other required column, while
    /// Tag, TransmitterSerialNumber and SensorModel may be null.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="ProLinkDBModel", Name="MVDeviceInfo")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class MVDeviceInfo : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new MVDeviceInfo object.
        /// </summary>
        /// <param name="reportID">Initial value of the ReportID property.</param>
        /// <param name="transmitterModel">Initial value of the TransmitterModel property.</param>
        public static MVDeviceInfo CreateMVDeviceInfo(global::System.String reportID, global::System.String transmitterModel)
        {
            // Sets the key and the one other required column; the three optional strings start as
            // null.
            MVDeviceInfo mVDeviceInfo = new MVDeviceInfo();
            mVDeviceInfo.ReportID = reportID;
            mVDeviceInfo.TransmitterModel = transmitterModel;
            return mVDeviceInfo;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// As the sole key, ReportID identifies the row within the MVDeviceInfoes set; the guard
        /// keeps same-value assignments away from the tracker.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public string ReportID
        {
            get
            {
                return _ReportID;
            }
            set
            {
                if (_ReportID != value)
                {
                    ReportPropertyChanging("ReportID");
                    _ReportID = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("ReportID");
                }
            }
        }
        private string _ReportID;
        /// <summary>
        /// Nullable: SetValidValue(value, true) returns null unchanged instead of throwing.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Tag
        {
            get
            {
                return _Tag;
            }
            set
            {
                ReportPropertyChanging("Tag");
                _Tag = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Tag");
            }
        }
        private string _Tag;
        private string _SensorModel;
        private string _TransmitterSerialNumber;
        private string _TransmitterModel;
        /// <summary>
        /// Required column: a null model makes SetValidValue throw a ConstraintException.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string TransmitterModel
        {
            get
            {
                return _TransmitterModel;
            }
            set
            {
                ReportPropertyChanging("TransmitterModel");
                _TransmitterModel = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("TransmitterModel");
            }
        }
        
        /// <summary>
        /// Optional like Tag and SensorModel, with no guard, so each assignment reports a change.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string TransmitterSerialNumber
        {
            get
            {
                return _TransmitterSerialNumber;
            }
            set
            {
                ReportPropertyChanging("TransmitterSerialNumber");
                _TransmitterSerialNumber = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("TransmitterSerialNumber");
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string SensorModel
        {
            get
            {
                return _SensorModel;
            }
            set
            {
                ReportPropertyChanging("SensorModel");
                _SensorModel = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("SensorModel");
            }
        }
        #endregion
        #region Navigation Properties
        
        /// <summary>
        /// Links this device record to its MVReport through FK_MVDeviceInfo_0; reading it follows
        /// the same lazy loading rules as the other references.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ProLinkDBModel", "FK_MVDeviceInfo_0", "MVReport")]
        public MVReport MVReport
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MVReport>("ProLinkDBModel.FK_MVDeviceInfo_0", "MVReport").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MVReport>("ProLinkDBModel.FK_MVDeviceInfo_0", "MVReport").Value = value;
            }
        }
        
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<MVReport> MVReportReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MVReport>("ProLinkDBModel.FK_MVDeviceInfo_0", "MVReport");
            }
            set
            {
                // Null is ignored here, so clearing the relationship has to go through the
                // MVReport property instead.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<MVReport>("ProLinkDBModel.FK_MVDeviceInfo_0", "MVReport", value);
                }
            }
        }
        #endregion
    }
    
    #endregion
    
}
