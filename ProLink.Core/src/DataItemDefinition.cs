using System;
using System.Linq;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
   /// <summary>
   /// Represents definitions used to create <see cref="DataItem">data items</see>, which are representations of
   /// data that is communicated on the <see cref="ICommunicationChannel"/>.
   /// </summary>
   [Serializable]
   public class DataItemDefinition : ElementDefinition
   {
      /// <summary>
      /// Operator and admin login-field visibility flags are read from attributes of the same
      /// names. Admin visibility defaults to true and operator visibility to false.
      /// </summary>
      private bool _IsOperatorlogInFieldVisible;
      private bool _IsAdminlogInFieldVisible =true;
      private bool _IsOperatorLoginStandardUse;
      /// <summary>
      /// Used when the definition gives no defaultSeverity attribute.
      /// </summary>
      private int _DefaultSeverity = 3;
      /// <summary>
      /// -1 means no bit position is configured. Non-negative values select a single bit.
      /// </summary>
      private int _BitPosition = -1;
      private bool _UseModbusOverHart = false;
      private bool _isHART7Index;
      private bool _isSort = true;
      /// <summary>
      /// The constructor sets IsReal and IsImaginary to false after these initializers run, so a
      /// new instance starts with both false, not true.
      /// </summary>
      private bool _isReal = true;
      private bool _isImaginary = true;
      private bool _isUploadSort = true;
      /// <summary>
      /// These two flags have no ConfigXMLField attribute, so the XML definitions never set them.
      /// They stay true unless code changes them.
      /// </summary>
      private bool _updateMaxSensorVal = true;
      private bool _updateMinSernsorVal = true;
      /// <summary>
      /// Initializes a new instance of the <see cref="DataItemDefinition"/> class.
      /// </summary>
      public DataItemDefinition() {
         // Constructor defaults apply whenever the XML leaves the attribute out. Subclasses may
         // override them in their own constructors, which run after this one.
         this.Source = "Device";
         this.StorageType = "Dynamic";
         // -1 keeps the item non-cacheable, because IsCacheable needs a positive value.
         this.Cache = -1;
         this.SensorLowerLimit = string.Empty;
         this.SensorUpperLimit = string.Empty;
         this.UpperRange = string.Empty;
         this.IsSort = true;
         this.DynamicLabel = string.Empty;
         this.UpdateOnWrite = false;
         this.PrintEnum = string.Empty;
         this.Curve = string.Empty;
         this.ReadingNull = false;
         this.IsReal = false;
         this.IsImaginary = false;
         this.BindedElement = string.Empty;
         this.LoadSensor_Id = false;
      }

      [ConfigXMLField("IsOperatorLoginStandardUse")]
      public bool IsOperatorLoginStandardUse
      {
         get { return _IsOperatorLoginStandardUse; }
         set { _IsOperatorLoginStandardUse = value; }
      }

      [ConfigXMLField("IsOperatorlogInFieldVisible")]
      public bool IsOperatorlogInFieldVisible
      {
         get { return _IsOperatorlogInFieldVisible; }
         set { _IsOperatorlogInFieldVisible = value; }
      }

      [ConfigXMLField("IsAdminlogInFieldVisible")]
      public bool IsAdminlogInFieldVisible {
         get { return _IsAdminlogInFieldVisible; }
         set { _IsAdminlogInFieldVisible = value; }
      }

      [ConfigXMLField("LoadSensor_Id")]
      public bool LoadSensor_Id { get; set; }

      [ConfigXMLField("SensorVal")]
      public string SensorVal {
         get; set;
      }

      /// <summary>
      /// Address of the register to where the data will be loaded or from where the data will be read.
      /// </summary>
      [ConfigXMLField("ModbusAddress")]
      public string ModbusAddress {
         get;
         set;
      }

      /// <summary>
      /// No ConfigXMLField attribute, so this flag is set only in code and starts false.
      /// </summary>
      public bool ReadingNull {
         get;
         set;
      }
      /// <summary>
      /// Details of whether to update the corresponding register while editing the data in the application.
      /// </summary>
      [ConfigXMLField("updateOnWrite")]
      public bool UpdateOnWrite {
         get;
         set;
      }
      /// <summary>
      /// Dynamic label to represent this data item
      /// </summary>
      [ConfigXMLField("dynamicLabel")]
      public string DynamicLabel {
         get;
         set;
      }

      /// <summary>
      /// Static prefix label to represent this data item. For example, 0 |u- Zero.
      /// In this case, the static part 0 |u- is the prefix label.
      /// </summary>
      [ConfigXMLField("prefixLabel")]
      public string PrefixLabel{
         get;
         set;
      }
      
      /// <summary>
      /// Printable version of the data.
      /// </summary>
      [ConfigXMLField("printEnum")]
      public string PrintEnum {
         get;
         set;
      }

      [ConfigXMLField("curve")]
      public string Curve {
         get;
         set;
      }

      /// <summary>
      /// Used in variable labels of the <i>Sensor Info</i> and <i>Transmitter Info</i> screens to specify if the variable 
      /// label is editable or not.
      /// </summary>
      [ConfigXMLField("isEditable")]
      public bool IsEditable {
         get;
         set;
      }

      /// <summary>
      /// Specifies the maximum length of the variable label.
      /// </summary>
      [ConfigXMLField("maxLength")]
      public string MaxLength {
         get;
         set;
      }

      [ConfigXMLField("fixedValue")]
      public string FixedValue
      {
         get;
         set;
      }

      /// <summary>
      /// It specifies the <i>Ignore</i> data item name. It indicates that the data item holding the inhibit bitmask 
      /// should be ignored and whether the data item holding the severity bitmask below should be ignored.
      /// </summary>
      [ConfigXMLField("ignoreItem")]
      public string Ignoreitem{
         get;
         set;
      }

      /// <summary>
      /// It specifies the AcknowledgeItem data item name. It indicates that if the flag has validity attribute for 
      /// acknowledge and has acknowledged in the its bitmask.
      /// </summary>
      [ConfigXMLField("acknowledgeItem")]
      public string AcknowledgeItem {
         get;
         set;
      }

      /// <summary>
      /// It specifies the SeverityItem data item name. It indicates that if the flag has validity attribute for 
      /// acknowledge and has process alarm value in the its bitmask.
      /// </summary>
      [ConfigXMLField("severityItem")]
      public string SeverityItem {
         get;
         set;
      }

      /// <summary>
      /// It specifies the default severity of process alarm.
      /// </summary>
      [ConfigXMLField("defaultSeverity")]
      public int DefaultSeverity {
         get { return _DefaultSeverity; }
         set { _DefaultSeverity = value; }
      }

      [ConfigXMLField("sensorUpperLimit")]
      public string SensorUpperLimit
      {
         get;
         set;
      }

      [ConfigXMLField("upperRange")]
      public string UpperRange
      {
         get;
         set;
      }

      /// <summary>
      /// It specifies the binded element fully qualified name. This binded element contains 
      /// the variables units information. 
      /// </summary>
      [ConfigXMLField("bindedElement")]
      public string BindedElement
      {
         get;
         set;
      }
      /// <summary>
      /// It specifies the the enumerated unit item name based on the value of this element.
      /// </summary>
      [ConfigXMLField("enumItemUnit")]
      public string EnumItemUNIT
      {
         get;
         set;
      }

      /// <summary>
      /// It specifies whether the data item is dependent on the multiindex value.
      /// </summary>
      [ConfigXMLField("isMultiIndexDependent")]
      public bool IsMultiIndexDependent
      {
         get;
         set;
      }

      /// <summary>
      /// It specifies whether the data item dependant on bit index data item or not.
      /// </summary>
      [ConfigXMLField("isBitIndexDependent")]
      public bool IsBitIndexDependent
      {
         get;
         set;
      }

      /// <summary>
      ///  It specifies whether the severity data item dependant on bit index data item or not.
      /// </summary>
      [ConfigXMLField("isSeverityBitIndexDependent")]
      public bool IsSeverityBitIndexDependent
      {
         get;
         set;
      }

      /// <summary>
      /// It specifies whether the data item is dependent on the multiindex value index data item.
      /// </summary>
      [ConfigXMLField("multiIndexDependentItem")]
      public string MultiIndexDependentItem
      {
         get;
         set;
      }

      [ConfigXMLField("bitPosition")]
      public int BitPosition
      {
         get { return _BitPosition; }
         set { _BitPosition = value; }
      }

      [ConfigXMLField("dynamicPrecision")]
      public string DynamicPrecision {
         // Kept as a string, exactly as written in the XML. No numeric parsing is done here.
         get; set;
      }

      [ConfigXMLField("sensorLowerLimit")]
      public string SensorLowerLimit {
         get; set;
      }

      [ConfigXMLField("storageType")]
      public string StorageType {
         get;
         set;
      }

      [ConfigXMLField("cache")]
      public int Cache
      {
         // Zero and negative values both mean "do not cache". For example, 0 and -1 are treated
         // the same way.
         get; 
         set;
      }

      /// <summary>
      /// Returns value True if this DataItem should be cached. Returns value False otherwise.
      /// </summary>
      public bool IsCacheable
      {
         // True only when Cache is strictly positive. For example, Cache = 5 gives true and Cache
         // = 0 gives false.
         get { return Cache > 0; }
      }

      [ConfigXMLField("useModbusOverHart")]
      public bool UseModbusOverHart{
         get { return _UseModbusOverHart; }
         set { _UseModbusOverHart = value; }
      }

      /// <summary>
      /// It indicates if the index of the data item is of the HART 7 types.
      /// </summary>
      [ConfigXMLField("isHART7Index")]
      public bool IsHART7Index{
         get { return _isHART7Index; }
         set { _isHART7Index = value; }
      }


      [ConfigXMLField("isSort")]
      public bool IsSort
      {
         get { return _isSort; }
         set { _isSort = value; }
      }

      [ConfigXMLField("isReal")]
      public bool IsReal
      {
         get { return _isReal; }
         set { _isReal = value; }
      }

      [ConfigXMLField("isImaginary")]
      public bool IsImaginary
      {
         get { return _isImaginary; }
         set { _isImaginary = value; }
      }

      [ConfigXMLField("isUploadSort")]
      public bool IsUploadSort
      {
         get { return _isUploadSort; }
         set { _isUploadSort = value; }
      }

      public bool UpdateMaxSensorVal {
         get { return _updateMaxSensorVal; }
         set { _updateMaxSensorVal = value; }
      }

      public bool UpdateMinSernsorVal {
         get { return _updateMinSernsorVal; }
         set { _updateMinSernsorVal = value; }
      }

      /// <summary>
      /// Returns null when there is no "Unit" child, or when that child is not an
      /// ElementDefinition. Callers must handle null.
      /// </summary>
      public string Unit {
         get {
            if (ContainsElement("Unit")) {
               var element= GetElement("Unit") as ElementDefinition;
               if (element != null) {
                   return element.Value;
               }
            }
            return null;
         }
      }

      /// <summary>
      /// Same lookup as Unit, but returns the child element itself rather than its Value.
      /// </summary>
      public ElementDefinition UnitElement
      {
         get
         {
            if(ContainsElement("Unit"))
            {
               return GetElement("Unit") as ElementDefinition;
            }
            
            return null;
         }
      }

      /// <summary>
      /// Returns null when there is no "Enum" child or it has a different type.
      /// </summary>
      public ElementDefinition EnumElement
      {
         get
         {
            if (ContainsElement("Enum"))
            {
               return GetElement("Enum") as ElementDefinition;
            }

            return null;
         }
      }
   }
}
