/*
 * Holds the settings shared by every configured control: size and position, alignment, data and
 * unit bindings, enable and visibility conditions, font flags, grid placement, action and style.
 * Each public property is tagged with ConfigXMLField and the key it maps to. The constructor sets
 * defaults first, so anything never assigned keeps those values. A few accessors do more than
 * store: the Width and LabelWidth setters raise IsWidthMentioned, Top raises values below 20 to
 * 20, and DataItem and Action fall back to Name when unset. Container, layout, data-grid and time
 * definitions inherit all of these members.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core.Configuration
{
    [Serializable]
    public class ControlDefinition : ElementDefinition
    {
        /// <summary>
        /// Sets the defaults: enabled and visible, Span 1 with Prepend and Append 0, empty strings
        /// for the unit, label, enumeration and condition keys, Dock "None" and Name "Layout".
        /// Width is not assigned here, so IsWidthMentioned stays false until the Width or
        /// LabelWidth setter runs.
        /// </summary>
        public ControlDefinition()
        {
            this.IsHeightMentioned = false;
            this.IsWidthMentioned = false;
            this.Enabled = true;
            this.Visible = true;
            this.LazyLoad = false;
            this.Prepend = 0;
            this.Span = 1;
            this.Append = 0;
            this.IsLast = false;
            this.NoTitle = false;
            this.DefaultUnit = string.Empty;
            // This goes through the setter and stores an empty string. The getter treats empty
            // like null, so DataItem still reads as Name.
            this.DataItem = string.Empty;
            this.UnitItem = string.Empty;
            this.LabelItem = string.Empty;
            this.Enumeration = string.Empty;
            this.EnableIf = string.Empty;
            this.VisibleIf = string.Empty;
            this.ShowUnit = false;
            this.Dock = "None";
            this.IsDockFill = false;
            this.Bold = false;
            this.PrefixLabel = string.Empty;
            this.Delimiter = string.Empty;
            this.Scroll = false;
            // Name also drives the DataItem and Action fallbacks, so until it changes both read
            // "Layout".
            this.Name = "Layout";
            this.IsImageRadioButton = false;
        }

        /// <summary>
        /// An empty override, so calling Initialize on a ControlDefinition, or on a subclass that
        /// doesn't override it, does nothing.
        /// </summary>
        public override void Initialize()
        {
        }

        #region Private Variables

        /// <summary>
        /// _Width and _LabelWidth start at -1 and are protected. A subclass that writes them
        /// directly skips the setters and leaves IsWidthMentioned unchanged.
        /// </summary>
        protected int _Width = -1;
        protected int _LabelWidth = -1;
        protected string _Margin = string.Empty;
        /// <summary>
        /// MaxWidth and MaxLength start at 0, and neither setter checks its value.
        /// </summary>
        private int _maxwidth;
        private int _maxLength;
        /// <summary>
        /// Left starts at 5 with no bounds. Top starts at 20, which is also the lowest value its
        /// setter stores.
        /// </summary>
        protected int _left = 5;
        protected int _top = 20;
        private string _halign = string.Empty;
        private string _valign = string.Empty;
        private string _DataItem;
        private bool _autoWrite;
        private string _groupName;
        /// <summary>
        /// The constructor never touches this field, so it stays null and Action returns Name until
        /// a value is assigned.
        /// </summary>
        private string _Action;
        private bool _Enabled = true;
        private string _BindableItemName = string.Empty;
        /// <summary>
        /// Interval is held as text with a default of "1", and Style defaults to "defaultStyle".
        /// Their setters store any value, null included.
        /// </summary>
        private string _Interval = "1";
        private string _Style = "defaultStyle";
        /// <summary>
        /// MinWidth starts at -1, like Width, but its setter doesn't mark IsWidthMentioned.
        /// </summary>
        private int _Minwidth = -1;
        private string _HorizontalAlignment = "strech";
        #endregion

        #region Public Variables

        [ConfigXMLField("keyPadType")]
        public string KeyPadType { get; set; }

        [ConfigXMLField("minwidth")]
        public int MinWidth
        {
            get { return _Minwidth; }
            set { _Minwidth = value; }
        }


        [ConfigXMLField("maxwidth")]
        public int MaxWidth
        {
            get { return _maxwidth; }
            set { _maxwidth = value; }
        }

        [ConfigXMLField("maxLength")]
        public int MaxLength
        {
            get { return _maxLength; }
            set { _maxLength = value; }
        }

        [ConfigXMLField("tabIndent")]
        public int TabIndent { get; set; }

        [ConfigXMLField("noTitle")]
        public bool NoTitle { get; set; }

        [ConfigXMLField("toolTip")]
        public string ToolTip { get; set; }

        [ConfigXMLField("textAlignment")]
        public string TextAlignment { get; set; }

        [ConfigXMLField("orientation")]
        public string Orientation { get; set; }

        [ConfigXMLField("verticalAlignment")]
        public string VerticalAlignment { get; set; }

        [ConfigXMLField("horizontalAlignment")]
        public string HorizontalAlignment 
        { 
            get { return _HorizontalAlignment; }
            set { _HorizontalAlignment = value; }
        }

        [ConfigXMLField("constantItemName")]
        public string ConstantItemName { get; set; }

        [ConfigXMLField("scroll")]
        public bool Scroll { get; set; }

        [ConfigXMLField("navigationEvent")]
        public bool NavigationEvent { get; set; }

        [ConfigXMLField("navigationWidget")]
        public string NavigationWidget{ get; set; }

        [ConfigXMLField("dataItem")]
        public string DataItem
        {
            // Any non-empty assigned value wins, and null or empty falls back to Name. For
            // example, DataItem set to "" with Name "Layout" reads "Layout".
            get {
                if (!string.IsNullOrEmpty(_DataItem))
                    return _DataItem;
                else
                    return this.Name;
            }
            set { _DataItem = value; }
        }
        [ConfigXMLField("italic")]
        public bool Italic { get; set; }

        [ConfigXMLField("underline")]
        public bool Underline { get; set; }

        [ConfigXMLField("bold")]
        public bool Bold { get; set; }

        [ConfigXMLField("isDynamic")]
        public bool IsDynamic { get; set; }

        [ConfigXMLField("showUnit")]
        public bool ShowUnit { get; set; }

        [ConfigXMLField("enumeration")]
        public string Enumeration { get; set; }


        [ConfigXMLField("unitItem")]
        public string UnitItem { get; set; }

        [ConfigXMLField("labelItem")]
        public string LabelItem { get; set; }

        [ConfigXMLField("defaultUnit")]
        public string DefaultUnit { get; set; }

        [ConfigXMLField("prefixLabel")]
        public string PrefixLabel { get; set; }

        [ConfigXMLField("Delimiter")]
        public string Delimiter { get; set; }

        [ConfigXMLField("width")]
        public int Width
        {
            get { return _Width; }
            set
            {
                // Every assignment, even of -1, sets this flag. LabelWidth's setter sets the same
                // flag, so the flag can't tell which of the two was given.
                this.IsWidthMentioned = true;
                _Width = value;
            }
        }

        [ConfigXMLField("labelwidth")]
        public int LabelWidth
        {
            get { return _LabelWidth; }
            set
            {
                this.IsWidthMentioned = true;
                _LabelWidth = value;
            }
        }

        [ConfigXMLField("margin")]
        public string Margin
        {
            get { return _Margin; }
            set { _Margin = value; }
        }

        [ConfigXMLField("left")]
        public int Left
        {
            get { return _left; }
            set { _left = value; }
        }

        [ConfigXMLField("top")]
        public int Top
        {
            get { return _top; }
            set
            {
                // Values under 20 are raised to 20: setting 5 or a negative value stores 20, while
                // setting 35 stores 35.
                if (value < 20)
                {
                    _top = 20;
                }
                else
                    _top = value;
            }
        }

        [ConfigXMLField("halign")]
        public string Halign
        {
            get { return _halign; }
            set { _halign = value; }
        }

        [ConfigXMLField("valign")]
        public string Valign
        {
            get { return _valign; }
            set { _valign = value; }
        }

        /// <summary>
        /// Carries no ConfigXMLField tag. In this class only the constructor (false) and the Width
        /// and LabelWidth setters (true) write it.
        /// </summary>
        public bool IsWidthMentioned { get; set; }

        [ConfigXMLField("enabled")]
        public bool Enabled
        {
            // _Enabled already starts true, and the constructor assigns true again through this
            // property.
            get { return _Enabled; }
            set { _Enabled = value; }
        }

        [ConfigXMLField("visible")]
        public bool Visible { get; set; }

        [ConfigXMLField("enableIf")]
        public string EnableIf { get; set; }

        [ConfigXMLField("visibleIf")]
        public string VisibleIf { get; set; }

        [ConfigXMLField("isDockFill")]
        public bool IsDockFill { get; set; }

        [ConfigXMLField("dock")]
        public string Dock { get; set; }

        [ConfigXMLField("lazyLoad")]
        public bool LazyLoad { get; set; }

        /// <summary>
        /// Span, Prepend and Append default to 1, 0 and 0 in the constructor and accept any int
        /// without range checks.
        /// </summary>
        [ConfigXMLField("span")]
        public int Span { get; set; }

        [ConfigXMLField("prepend")]
        public int Prepend { get; set; }

        [ConfigXMLField("append")]
        public int Append { get; set; }

        [ConfigXMLField("isLast")]
        public bool IsLast { get; set; }

        [ConfigXMLField("bindableItemName")]
        public string BinadableItemName 
        {
            // Starts as an empty string rather than null, unlike the auto-property strings the
            // constructor leaves unset, which start null.
            get { return _BindableItemName; }
            set { _BindableItemName = value; }
        }

        [ConfigXMLField("row")]
        public int Row { get; set; }

        [ConfigXMLField("column")]
        public int Column { get; set; }

        [ConfigXMLField("autoWrite")]
        public bool AutoWrite
        {
            get { return _autoWrite; }
            set { _autoWrite = value; }
        }

        [ConfigXMLField("groupName")]
        public string GroupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }

        [ConfigXMLField("background")]
        public string Background { get; set; }

        [ConfigXMLField("foreground")]
        public string Foreground { get; set; }

        [ConfigXMLField("minimum")]
        public string Minimum { get; set; }

        [ConfigXMLField("maximum")]
        public string Maximum { get; set; }

        [ConfigXMLField("interval")]
        public string Interval
        {
            get { return _Interval; }
            set { _Interval = value; }
        }

        [ConfigXMLField("action")]
        public string Action
        {
            get
            {
                // Only null triggers the fallback, and an empty string is returned as is. So
                // Action set to "" reads "", while DataItem set to "" would read Name.
                if (_Action == null)
                    return this.Name;
                else
                    return _Action;
            }
            set { _Action = value; }
        }

        [ConfigXMLField("actionType")]
        public string ActionType { get; set; }

        [ConfigXMLField("alertMessage")]
        public string AlertMessage { get; set; }

        [ConfigXMLField("preCondition")]
        public string PreCondition { get; set; }

        [ConfigXMLField("style")]
        public string Style 
        {
            get { return _Style; }
            set { _Style = value; }
        }
        #endregion
    }
}
