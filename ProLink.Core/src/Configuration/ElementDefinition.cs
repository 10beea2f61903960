/*
 * Holds the settings of one configured element. Each property is mapped to an XML attribute
 * through ConfigXMLField, and most of them only store the value. Formatter falls back to the data
 * type when unset, and the Height setter also records that a height was given. Absent attributes
 * keep field-initializer defaults, such as a column and row span of 1 with search and gauge
 * display switched on.
 */
using System;
using ProLink.Core.UI;
using ProLink.Core.Util;

namespace ProLink.Core.Configuration
{
    [Serializable]
    public class ElementDefinition : ConfigurationElement
    {
        /// <summary>
        /// Empty rather than null by default.
        /// </summary>
        private string _description = "";
        private string _access;
        /// <summary>
        /// A string defaulting to the text "false", not a bool; its XML attribute is
        /// isSaveDisabled.
        /// </summary>
        private string isSaveDisable = "false";
        /// <summary>
        /// True by default; its property is named sortUpdownGroup in lower camel case.
        /// </summary>
        private bool _sortUpdownGroup = true;
        [ConfigXMLField("description")]
        public string Description
        {
            get { return _description; }           
            set { _description = value; }      
        }

        [ConfigXMLField("access")]
        public string Access
        {
            get { return _access; }
            set { _access = value; }
        }
        /// <summary>
        /// SensorIndex is virtual, so subclasses may change how it is stored or computed.
        /// </summary>
        string strSensorIndex = null;
        [ConfigXMLField("sensorIndex")]
        public virtual string SensorIndex
        {
            get { return strSensorIndex; }
            set { strSensorIndex = value; }
        }
        [ConfigXMLField("isSaveDisabled")]
        public string SaveDisabled
        {
            get { return isSaveDisable; }
            set { isSaveDisable = value; }
        }

        [ConfigXMLField("sortUpdownGroup")]
        public bool sortUpdownGroup
        {
            get { return _sortUpdownGroup; }
            set { _sortUpdownGroup = value; }
        }

        /// <summary>
        /// Protected so subclasses can read or seed the unitmargin value directly; empty by
        /// default.
        /// </summary>
        protected string _unitMargin = string.Empty;
        [ConfigXMLField("unitmargin")]
        public string unitMargin
        {
            get { return _unitMargin; }
            set { _unitMargin = value; }
        }


        private string _dataType;

        /// <summary>
        /// DataType is virtual, but Formatter's fallback reads the _dataType field, so overriding
        /// DataType does not change what Formatter returns.
        /// </summary>
        [ConfigXMLField("dataType")]
        public virtual string DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        [ConfigXMLField("printIf")]
        public string PrintIf { get; set; }

        [ConfigXMLField("dynamicDatatype")]
        public string DynamicDatatype { get; set; }

        private string _source;

        // either wire or cache
        [ConfigXMLField("source")]
        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }

        private string _type;

        /// <summary>
        /// Holds a type name as text; TypeDefinition and ConfigurationElementTypeSection turn it
        /// into a Type through TypeLoader.
        /// </summary>
        [ConfigXMLField("type")]
        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private string _formatter;

        [ConfigXMLField("formatter")]
        public string Formatter
        {
            get
            {
                // Example: with formatter unset and dataType "float", Formatter returns "float".
                // An empty formatter counts as unset, and when both are unset the result is null.
                if (!string.IsNullOrEmpty(_formatter))
                {
                    return _formatter;
                }
                else
                {
                    return _dataType;
                }
            }
            set
            {
                _formatter = value;
            }
        }

        private string _formatstring;

        [ConfigXMLField("formatString")]
        public string FormatString
        {
            get { return _formatstring; }
            set { _formatstring = value; }
        }

        private string _cache;

        [ConfigXMLField("cache")]
        public string Cache
        {
            get { return _cache; }
            set { _cache = value; }
        }

        private string _value;

        [ConfigXMLField("value")]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        private string _specialUnit;

        [ConfigXMLField("specialUnit")]
        public string SpecialUnit
        {
            get { return _specialUnit; }
            set { _specialUnit = value; }
        }
        /// <summary>
        /// False unless setDynamicDatatype is given.
        /// </summary>
        private bool _setDynamicDatatype;

        [ConfigXMLField("setDynamicDatatype")]
        public bool SetDynamicDatatype
        {
            get { return _setDynamicDatatype; }
            set { _setDynamicDatatype = value; }
        }

        #region Properties for ValueRangeTable

        private bool _isIndexed;

        [ConfigXMLField("isIndexed")]
        public bool IsIndexed
        {
            get { return _isIndexed; }
            set { _isIndexed = value; }
        }

        private string _indexType;

        [ConfigXMLField("indexType")]
        public string IndexType
        {
            get { return _indexType; }
            set { _indexType = value; }
        }


        /// <summary>
        /// Starts at -1 with IsHeightMentioned false; even setting -1 explicitly marks the height
        /// as mentioned, so test the flag rather than the value.
        /// </summary>
        protected int _Height = -1;
        /// <summary>
        ///Always updates the IsHeightMentioned flag while
        ///setting the height
        /// </summary>
        [ConfigXMLField("height")]
        public int Height
        {
            get { return _Height; }
            set { IsHeightMentioned = true; _Height = value; }
        }
        /// <summary>
        /// If no height is specified thet keeps false
        /// </summary>
        public bool IsHeightMentioned { get; set; }


        /// <summary>
        /// The row and column bounds below are 0 when their attributes are absent.
        /// </summary>
        private int _rowMinIndex;

        [ConfigXMLField("rowMinIndex")]
        public int RowMinIndex
        {
            get { return _rowMinIndex; }
            set { _rowMinIndex = value; }
        }

        private int _rowMaxIndex;

        [ConfigXMLField("rowMaxIndex")]
        public int RowMaxIndex
        {
            get { return _rowMaxIndex; }
            set { _rowMaxIndex = value; }
        }

        private int _colMinIndex;

        [ConfigXMLField("colMinIndex")]
        public int ColMinIndex
        {
            get { return _colMinIndex; }
            set { _colMinIndex = value; }
        }

        private int _colMaxIndex;

        [ConfigXMLField("colMaxIndex")]
        public int ColMaxIndex
        {
            get { return _colMaxIndex; }
            set { _colMaxIndex = value; }
        }

        private string _rowIndexVariable;

        [ConfigXMLField("rowIndexVariable")]
        public string RowIndexVariable
        {
            get { return _rowIndexVariable; }
            set { _rowIndexVariable = value; }
        }

        private string _colIndexVariable;

        [ConfigXMLField("colIndexVariable")]
        public string ColIndexVariable
        {
            get { return _colIndexVariable; }
            set { _colIndexVariable = value; }
        }

        /// <summary>
        /// Empty rather than null when absent, as are alternateValue and alternateLabel below.
        /// </summary>
        private string _onValueChange = string.Empty;
        [ConfigXMLField("onValueChange")]
        public string OnValueChange
        {
            get { return _onValueChange; }
            set { _onValueChange=value; }
        }

        private string _indexItemName;
        [ConfigXMLField("indexItemName")]
        public string IndexItemName
        {
            get { return _indexItemName; }
            set { _indexItemName = value; }
        }
        #endregion Properties for ValueRangeTable
        /// <summary>
        /// Both spans default to 1 when columnSpan or rowSpan is absent.
        /// </summary>
        private int _ColumnSpan = 1;

        /// <summary>
        /// Span allow an item to take more than one cell (row/column or both) of the design grid on the screen
        /// 
        /// </summary>
        [ConfigXMLField("columnSpan")]
        public int ColumnSpan
        {
            get { return _ColumnSpan; }
            set { _ColumnSpan = value; }
        }
        private int _RowSpan = 1;

        [ConfigXMLField("rowSpan")]
        public int RowSpan
        {
            get { return _RowSpan; }
            set { _RowSpan = value; }
        }
        private string _alternateValue = string.Empty;
        [ConfigXMLField("alternateValue")]
        public string AlternateValue
        {
            get { return _alternateValue; }
            set { _alternateValue = value; }
        }
        private string _alternatelabel = string.Empty;
        [ConfigXMLField("alternateLabel")]
        public string AlternateLabel
        {
            get { return _alternatelabel; }
            set { _alternatelabel = value; }
        }
        /// <summary>
        /// On by default; its XML attribute is CanGaugeDisplay, unlike the property name.
        /// </summary>
        private bool _GaugeDisplay=true;
        [ConfigXMLField("CanGaugeDisplay")]
        public bool GaugeDisplay
        {
            get { return _GaugeDisplay; }
            set { _GaugeDisplay = value; }
        }
        private string _Gaugeformat=string.Empty;
        [ConfigXMLField("gaugeformat")]
        public string GaugeFormat
        {
            get { return _Gaugeformat; }
            set { _Gaugeformat = value; }
        }

        private string _licensedIf;

        /// <summary>
        /// Enablement of options based on source licensing
        /// </summary>
        [ConfigXMLField("licensedIf")]
        public string LicensedIf
        {
            get { return _licensedIf; }
            set { _licensedIf = value; }
        }
        /// <summary>
        /// Mapped from the avoidNaN attribute; false unless given.
        /// </summary>
        private bool _IsAvoidNaN;
        [ConfigXMLField("avoidNaN")]
        public bool IsAvoidNaN
        {
            get{ return _IsAvoidNaN;}
            set{ _IsAvoidNaN = value;}
        }

        /// <summary>
        /// True by default when isSearch is absent.
        /// </summary>
        private bool _IsSearch = true;
        [ConfigXMLField("isSearch")]
        public bool IsSearch
        {
            get { return _IsSearch; }
            set { _IsSearch = value; }
        }

        #region Container change support
        //For Curent Implementation values
        private string _valueContainterType;

        /// <summary>
        /// These attribute names keep the spelling Containter, so the XML must use
        /// valueContainterType, listValueContainterType and searchContainterType exactly.
        /// </summary>
        [ConfigXMLField("valueContainterType")]
        public string ValueContainterType
        {
            get { return _valueContainterType; }
            set { _valueContainterType = value; }
        }
        //Fir list implementation dataitems
        private string _lstvalueContainterType;

        [ConfigXMLField("listValueContainterType")]
        public string ListValueContainterType
        {
            get { return _lstvalueContainterType; }
            set { _lstvalueContainterType = value; }
        }
        //For Search
        private string _searchContainterType;

        [ConfigXMLField("searchContainterType")]
        public string SearchContainterType
        {
            get { return _searchContainterType; }
            set { _searchContainterType = value; }
        }
        #endregion end

        #region SearchIf

        private string _searchIf;
        [ConfigXMLField("searchIf")]
        public string SearchIf
        {
            get { return _searchIf; }
            set { _searchIf = value; }
        }


        #endregion

        /// <summary>
        /// False unless isIndexItem is given.
        /// </summary>
        private bool _isIndexItem = false;
        [ConfigXMLField("isIndexItem")]
        public bool IsIndexItem
        {
            get { return _isIndexItem; }
            set { _isIndexItem = value; }
        }
    }
}
