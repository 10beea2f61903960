/*
 * Define configuration for groups and their items. GroupDefinition holds string names for six
 * default PVs and for a grid of default PVs at rows 2 and 3, columns 1 to 3. GroupItemDefinition
 * describes one item: priority, address, device ID name and flags for coil, default check, trend
 * inclusion and range. Every property is tied to an XML attribute by ConfigXMLField.
 */
using System;
using ProLink.Core.Configuration;
namespace ProLink.Core
{
    [System.Serializable]
    public class GroupDefinition : ElementDefinition
    {
        #region Attributes

        /// <summary>
        /// All default PV names are auto-properties with no initializer, so any slot not configured
        /// reads null.
        /// </summary>
        [ConfigXMLField("defaultPV1")]
        public string DefaultPV1 { get; set; }
        [ConfigXMLField("defaultPV2")]
        public string DefaultPV2 { get; set; }
        [ConfigXMLField("defaultPV3")]
        public string DefaultPV3 { get; set; }
        [ConfigXMLField("defaultPV4")]
        public string DefaultPV4 { get; set; }
        [ConfigXMLField("defaultPV5")]
        public string DefaultPV5 { get; set; }
        [ConfigXMLField("defaultPV6")]
        public string DefaultPV6 { get; set; }
        /// <summary>
        /// The row and column PV slots start at row 2, so there are none for row 1 here.
        /// </summary>
        [ConfigXMLField("defaultRow2Column1PV")]
        public string DefaultRow2Column1PV { get; set; }
        [ConfigXMLField("defaultRow2Column2PV")]
        public string DefaultRow2Column2PV { get; set; }
        [ConfigXMLField("defaultRow2Column3PV")]
        public string DefaultRow2Column3PV { get; set; }
        [ConfigXMLField("defaultRow3Column1PV")]
        public string DefaultRow3Column1PV { get; set; }
        [ConfigXMLField("defaultRow3Column2PV")]
        public string DefaultRow3Column2PV { get; set; }
        [ConfigXMLField("defaultRow3Column3PV")]
        public string DefaultRow3Column3PV { get; set; }



        #endregion 
    }

    [System.Serializable]
    public class GroupItemDefinition : ElementDefinition
    {
        #region Attributes

        /// <summary>
        /// isCoil, IsDefaultChecked and IsRangeAvailable default to false when their attributes are
        /// absent.
        /// </summary>
        private bool _isCoil;
        private bool _IsDefaultChecked;
        private bool _IsRangeAvailable;
        /// <summary>
        /// Starts true, so an item is included in trends unless isTrendInclude sets it false.
        /// </summary>
        private bool _IsTrendInclude = true;



        /// <summary>
        /// Priority is kept as a string, so any ordering by it is decided by the code that reads
        /// it.
        /// </summary>
        [ConfigXMLField("priority")]
        public string Priority { get; set; }
        /// <summary>
        /// Kept as a string, not a bool, although the attribute is named isPriorityExist.
        /// </summary>
        [ConfigXMLField("isPriorityExist")]
        public string IsSamePriorityExist { get; set; }
        [ConfigXMLField("address")]
        public string Address { get; set; }
        [ConfigXMLField("deviceIDName")]
        public string deviceIDName { get; set; }
        [ConfigXMLField("isCoil")]
        public bool isCoil { 
            get { return _isCoil; }
            set { _isCoil = value; }
        }
        [ConfigXMLField("isDefaultChecked")]
        public  bool IsDefaultChecked 
        {
            get { return _IsDefaultChecked; }
            set { _IsDefaultChecked = value; }
        }

        [ConfigXMLField("isTrendInclude")]
        public bool IsTrendInclude
        {
            get { return _IsTrendInclude; }
            set { _IsTrendInclude = value; }
        }
        [ConfigXMLField("isRangeAvailable")]
        public bool IsRangeAvailable 
        { 
            get {return _IsRangeAvailable;}
            set {_IsRangeAvailable = value ;}
        }


     
        #endregion Attributes

    
       

    
    }
}
