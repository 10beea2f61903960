/*
 * Declares a tree of definition classes rooted in ControlDefinition, each a bag of settings such
 * as size, position, font style, visibility, enable and visible conditions, data item names and
 * widget behaviour, exposed as properties tagged with ConfigXMLField names. The only logic is in
 * constructors and a few accessors. ControlDefinition's constructor fills the shared defaults,
 * then each subclass constructor runs after it and overrides TypeOf, ShowUnit or its own fields,
 * so the most derived assignment wins. Two getters fall back to the inherited Name, and the Width,
 * LabelWidth and MaxLength setters record that a size was given. Several subclasses redeclare base
 * properties of the same name, which hides them rather than overriding them.
 */
using System;
using System.Xml.Serialization;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    #region ControlDefinitions
    /// <summary>
    /// Every other definition here derives from this class, except SwitchOptionDefinition and
    /// WidgetSetDefinition, which derive from ElementDefinition directly. Name, TypeOf and Label
    /// are inherited members. Defaults come in a fixed order: this class's field initializers, then
    /// the inherited constructor, then the body below. A value assigned in the body therefore
    /// replaces an initializer, and a subclass constructor body replaces both.
    /// </summary>
    [Serializable]
    public class ControlDefinition : ElementDefinition
    {
        /// <summary>
        /// Defaults are assigned through the property setters. Width, LabelWidth and MaxLength are
        /// not assigned here, so IsWidthMentioned and IsHeightMentioned keep the false set below
        /// until configuration assigns one of them. DataItem is set to empty, which makes its
        /// getter return Name until a non-empty value is stored.
        /// </summary>
        public ControlDefinition()
        {
            IsHeightMentioned = false;
            IsWidthMentioned = false;
            Enabled = true;
            Visible = true;
            LazyLoad = false;
            useDynamicLabel = false;
            Prepend = 0;
            Span = 1;
            Append = 0;
            IsLast = false;

            DefaultUnit = string.Empty;
            DataItem = string.Empty;
            UnitItem = string.Empty;
            LabelItem = string.Empty;
            Enumeration = string.Empty;

            EnableIf = string.Empty;
            VisibleIf = string.Empty;

            ShowUnit = false;

            Dock = "None";
            IsDockFill = false;

            Bold = false;
            PrefixLabel = string.Empty;
            Delimiter = string.Empty;
            Scroll = false;
            PrintPath = string.Empty;
            PrintValue = string.Empty;

            IsStatusIconVisible = false;
            PrintDependent = false;
        }

        /// <summary>
        /// There is no initializer, so this flag starts false, while the admin flag and the
        /// operator button flag below start true.
        /// </summary>
        private bool _IsOperatorlogInFieldVisible;
        [ConfigXMLField("IsOperatorlogInFieldVisible")]
        public bool IsOperatorlogInFieldVisible
        {
            get { return _IsOperatorlogInFieldVisible; }
            set { _IsOperatorlogInFieldVisible = value; }
        }

        private bool _IsAdminlogInFieldVisible = true;
        [ConfigXMLField("IsAdminlogInFieldVisible")]
        public bool IsAdminlogInFieldVisible
        {
            get { return _IsAdminlogInFieldVisible; }
            set { _IsAdminlogInFieldVisible = value; }
        }


        [ConfigXMLField("IsPasswordField")]
        public bool IsPasswordField
        {
            get;
            set;
        }

        /// <summary>
        /// The tag string is what ConfigXMLField receives, and it differs in case from the property
        /// name. Renaming the property leaves the tag unchanged, and the same holds for every
        /// tagged member below.
        /// </summary>
        [ConfigXMLField("printPath")]
        public string PrintPath
        {
            get;
            set;
        }

        private bool _IsOperatorButtonVisible = true;
        [ConfigXMLField("IsOperatorButtonVisible")]
        public bool IsOperatorButtonVisible
        {
            get { return _IsOperatorButtonVisible; }
            set { _IsOperatorButtonVisible = value; }
        }

        [ConfigXMLField("printValue")]
        public string PrintValue
        {
            get;
            set;
        }

        [ConfigXMLField("printDependent")]
        public bool PrintDependent
        {
            get;
            set;
        }

        [ConfigXMLField("helpLabel")]
        public string HelpLabel
        {
            get;
            set;
        }

        [ConfigXMLField("toolTip")]
        public string ToolTip
        {
            get;
            set;
        }

        [ConfigXMLField("scroll")]
        public bool Scroll
        {
            get;
            set;
        }

        private string _AttachString;
        [ConfigXMLField("attachString")]
        public string AttachString
        {
            get { return _AttachString; }
            set { _AttachString = value; }
        }

        private string _DataItem;
        /// <summary>
        /// The getter returns the inherited Name whenever the stored value is null or empty.
        /// Example: with DataItem set to "" and Name set to "Speed", the getter returns "Speed".
        /// After DataItem is set to "Flow" it returns "Flow", and assigning "" again restores the
        /// fallback. Because the constructor stores an empty string, a fresh definition reports its
        /// Name here.
        /// </summary>
        [ConfigXMLField("dataItem")]
        public string DataItem
        {
            get {
                if (!string.IsNullOrEmpty(_DataItem))
                {
                    return _DataItem;
                }
                else
                {
                    return this.Name;
                }
                
            }
            set { _DataItem = value; }
        }

        [ConfigXMLField("italic")]
        public bool Italic
        {
            get;
            set;
        }

        [ConfigXMLField("underline")]
        public bool Underline
        {
            get;
            set;
        }

        [ConfigXMLField("bold")]
        public bool Bold
        {
            get;
            set;
        }

        [ConfigXMLField("showUnit")]
        public bool ShowUnit
        {
            get;
            set;
        }

        [ConfigXMLField("enumeration")]
        public string Enumeration
        {
            get;
            set;
        }

        [ConfigXMLField("unitItem")]
        public string UnitItem
        {
            get;
            set;
        }

        [ConfigXMLField("labelItem")]
        public string LabelItem
        {
            get;
            set;
        }

        [ConfigXMLField("defaultUnit")]
        public string DefaultUnit
        {
            get;
            set;
        }

        [ConfigXMLField("prefixLabel")]
        public string PrefixLabel
        {
            get;
            set;
        }

        [ConfigXMLField("Delimiter")]
        public string Delimiter
        {
            get;
            set;
        }

        /// <summary>
        /// Starts at -1 and stays there until assigned. The setter raises IsWidthMentioned for any
        /// value, including -1, so the flag, not the number, shows whether a width was configured.
        /// </summary>
        protected int _Width = -1;
        [ConfigXMLField("width")]
        public int Width
        {
            get
            {
                return _Width;
            }
            set
            {
                IsWidthMentioned = true;
                _Width = value;
            }
        }

        /// <summary>
        /// Backed by the protected margin field declared below, which starts empty.
        /// GroupControlDefinition, UnitLineTextDefinition, CheckBoxDefinition and
        /// RadioButtonDefinition declare their own Margin. That hides this one, and theirs start
        /// null.
        /// </summary>
        [ConfigXMLField("margin")]
        public string Margin
        {
            get
            {
                return margin;
            }
            set
            {
                margin = value;
            }
        }

        protected string margin = string.Empty;


        /// <summary>
        /// Starts at -1. Any assignment, -1 included, also raises IsHeightMentioned. That flag is
        /// not declared in this class, so it comes from the inherited type.
        /// </summary>
        protected int _maxLength = -1;
        [ConfigXMLField("maxLength")]
        public int MaxLength
        {
            get
            {
                return _maxLength;
            }
            set
            {
                IsHeightMentioned = true;
                _maxLength = value;
            }
        }

        /// <summary>
        /// Defaults to 5 and stores any value unchanged, negatives included. Only Top is clamped.
        /// </summary>
        protected int _left = 5;
        [ConfigXMLField("left")]
        public int Left
        {
            get
            {
                return _left;
            }
            set
            {
                _left = value;
            }
        }

        /// <summary>
        /// The setter clamps anything below 20 up to 20. Assigning 5 stores 20, 20 stores 20, and
        /// 35 stores 35. With the initializer of 20, Top stays at 20 or more through the property,
        /// but a subclass writing the protected _top field directly skips the clamp.
        /// </summary>
        protected int _top = 20;
        [ConfigXMLField("top")]
        public int Top
        {
            get
            {
                return _top;
            }
            set
            {
                if (value < 20)
                {
                    _top = 20;
                    return;
                }

                _top = value;
            }
        }

        private string _halign=string.Empty;
        [ConfigXMLField("halign")]
        public string Halign
        {
            get
            {
                return _halign;
            }
            set
            {
                _halign = value;
            }
        }

        private string _valign = string.Empty;
        [ConfigXMLField("valign")]
        public string Valign
        {
            get
            {
                return _valign;
            }
            set
            {
                _valign = value;
            }
        }

        /// <summary>
        /// Set false by the constructor and set true by the Width and LabelWidth setters. Nothing
        /// here resets it, so once either is assigned it stays true unless code assigns false
        /// explicitly.
        /// </summary>
        public bool IsWidthMentioned { get; set; }

        private bool _Enabled=true;
        [ConfigXMLField("enabled")]
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
            }
        }

        [ConfigXMLField("visible")]
        public bool Visible
        {
            get;
            set;
        }

        [ConfigXMLField("enableIf")]
        public string EnableIf
        {
            get;
            set;
        }

        [ConfigXMLField("visibleIf")]
        public string VisibleIf
        {
            get;
            set;
        }

        [ConfigXMLField("isDockFill")]
        public bool IsDockFill
        {
            get;
            set;
        }

        [ConfigXMLField("dock")]
        public string Dock
        {
            get;
            set;
        }

        [ConfigXMLField("lazyLoad")]
        public bool LazyLoad
        {
            get;
            set;
        }

        /// <summary>
        /// The tag is useDynamicLbl, which is shorter than the property name, so searching for the
        /// property name will not find the tag string.
        /// </summary>
        [ConfigXMLField("useDynamicLbl")]
        public bool useDynamicLabel
        {
            get;
            set;
        }

        /// <summary>
        /// The constructor sets Prepend to 0, Span to 1 and Append to 0. No range is enforced, so
        /// zero or negative values are stored as given.
        /// </summary>
        [ConfigXMLField("span")]
        public int Span
        {
            get;
            set;
        }

        [ConfigXMLField("prepend")]
        public int Prepend
        {
            get;
            set;
        }

        [ConfigXMLField("append")]
        public int Append
        {
            get;
            set;
        }

        [ConfigXMLField("isLast")]
        public bool IsLast
        {
            get;
            set;
        }

        /// <summary>
        /// Tagged bindableItemName and initialized to empty rather than null.
        /// </summary>
        private string _BindableItemName = string.Empty;
        [ConfigXMLField("bindableItemName")]
        public string BinadableItemName
        {
            get
            {
                return _BindableItemName;
            }
            set
            {
                _BindableItemName = value;
            }
        }

        /// <summary>
        /// Row and Column have no initializer or constructor assignment, so both start at 0.
        /// </summary>
        private int row;
        [ConfigXMLField("row")]
        public int Row
        {
            get { return this.row; }
            set { this.row = value; }
        }

        private int column;
        [ConfigXMLField("column")]
        public int Column
        {
            get { return this.column; }
            set { this.column = value; }
        }

        private bool _autoWrite = false;
        [ConfigXMLField("autoWrite")]
        public bool AutoWrite
        {
            get
            {
                return _autoWrite;
            }
            set
            {
                _autoWrite = value;
            }
        }

        private string _groupName;
        [ConfigXMLField("groupName")]
        public string GroupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }

        [ConfigXMLField("background")]
        public string Background
        {
            get;
            set;
        }

        private bool _IsHyperlink = false;
        [ConfigXMLField("isHyperlink")]
        public bool IsHyperlink
        {
            get { return _IsHyperlink; }
            set { _IsHyperlink = value; }
        }

        private bool _IsDataHyperLink = false;
        [ConfigXMLField("isdataHyperlink")]
        public bool IsDataHyperlink
        {
            get { return _IsDataHyperLink; }
            set { _IsDataHyperLink = value; }
        }

        [ConfigXMLField("constantItemName")]
        public string ConstantItemName
        {
            get;
            set;
        }

        private bool _isAscii = false;
        [ConfigXMLField("isAscii")]
        public bool IsAscii
        {
            get { return _isAscii; }
            set { _isAscii = value; }
        }

        private bool _isContentNotBold = false;
        [ConfigXMLField("isContentNotBold")]
        public bool IsContentNotBold
        {
            get { return _isContentNotBold; }
            set { _isContentNotBold = value; }
        }

        private bool _isStatusIconVisible = false;
        [ConfigXMLField("isStatusIconVisible")]
        public bool IsStatusIconVisible
        {
            get { return _isStatusIconVisible; }
            set { _isStatusIconVisible = value; }
        }

        // Members of ProLink.Core.Configuration.ControlDefinition, the other copy of this class.
        private int _maxwidth;
        /// <summary>
        /// Interval is kept as the string "1", not a number, and Style starts as "defaultStyle".
        /// MinWidth and LabelWidth start at -1, but _maxwidth has no initializer, so MaxWidth
        /// starts at 0 while MinWidth starts at -1.
        /// </summary>
        private string _Interval = "1";
        private string _Style = "defaultStyle";
        private int _Minwidth = -1;
        private string _HorizontalAlignment = "strech";
        private string _Action;
        protected int _LabelWidth = -1;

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

        [ConfigXMLField("tabIndent")]
        public int TabIndent { get; set; }

        [ConfigXMLField("noTitle")]
        public bool NoTitle { get; set; }

        [ConfigXMLField("textAlignment")]
        public string TextAlignment { get; set; }

        [ConfigXMLField("orientation")]
        public string Orientation { get; set; }

        [ConfigXMLField("verticalAlignment")]
        public string VerticalAlignment { get; set; }

        /// <summary>
        /// StackLayoutDefinition, WrapLayoutDefinition, TableLayoutDefinition and HeadDefinition
        /// declare their own HorizontalAlignment. Code that holds one of those objects as
        /// ControlDefinition reads and writes this property and its initializer default, not the
        /// subclass value. Orientation and VerticalAlignment are hidden the same way in the stack
        /// and wrap layouts.
        /// </summary>
        [ConfigXMLField("horizontalAlignment")]
        public string HorizontalAlignment 
        { 
            get { return _HorizontalAlignment; }
            set { _HorizontalAlignment = value; }
        }

        [ConfigXMLField("navigationEvent")]
        public bool NavigationEvent { get; set; }

        [ConfigXMLField("navigationWidget")]
        public string NavigationWidget{ get; set; }

        [ConfigXMLField("isDynamic")]
        public bool IsDynamic { get; set; }

        /// <summary>
        /// Like Width, any assignment, even -1, sets IsWidthMentioned. The two setters share one
        /// flag, so the flag alone cannot show which of them was given.
        /// </summary>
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

        /// <summary>
        /// Falls back to Name only when the stored value is null, whereas DataItem also falls back
        /// on empty. No constructor assigns Action, so a fresh definition returns Name. Assigning
        /// "" makes it return "", and assigning null restores the fallback.
        /// </summary>
        [ConfigXMLField("action")]
        public string Action
        {
            get
            {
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

        /// <summary>
        /// TableColumnDefinition redeclares Style without an initializer. Through that type Style
        /// starts null, while through ControlDefinition the same object reports "defaultStyle".
        /// </summary>
        [ConfigXMLField("style")]
        public string Style 
        {
            get { return _Style; }
            set { _Style = value; }
        }
    }


    /// <summary>
    /// Adds no members. Its empty constructor still runs the ControlDefinition constructor
    /// implicitly, so every default above applies unchanged.
    /// </summary>
    [Serializable]
    public class GraphControlDefinition : ControlDefinition
    {
        public GraphControlDefinition()
        {
        }
    }
    #endregion ControlDefinitions

    #region ContainerDefinitions

    /// <summary>
    /// Adds no members and is the shared base of LayoutDefinition and WidgetDefinition.
    /// </summary>
    [Serializable]
    public class ContainerDefinition : ControlDefinition
    {
        public ContainerDefinition()
        {
        }
    }

    #region LayoutDefinitions

    /// <summary>
    /// Adds no members. Nine definitions below derive from it.
    /// </summary>
    [Serializable]
    public class LayoutDefinition : ContainerDefinition
    {
        public LayoutDefinition ()
        {}
    }

    [Serializable]
    public class PropertyGridDefinition : LayoutDefinition
    {
        public PropertyGridDefinition()
        { }
    }

    /// <summary>
    /// The constructor sets ColumnCount to 20 after the base constructors have run, so 20 is the
    /// default unless configuration assigns another value. Nothing bounds the count, so zero or
    /// negative values are kept.
    /// </summary>
    [Serializable]
    public class GridDefinition : LayoutDefinition
    {	
        public GridDefinition()
        {
            this.ColumnCount = 20;
        }


        [ConfigXMLField("columnCount")]
        public int ColumnCount
        {
            get;
            set;
        }

    }

    /// <summary>
    /// Redeclares Orientation, VerticalAlignment and HorizontalAlignment, which hides the
    /// ControlDefinition members of the same names. The constructor assigns the copies declared
    /// here. As a result, new StackLayoutDefinition().Orientation is "Vertical", yet the same
    /// object read as ControlDefinition reports the base Orientation, which is null.
    /// </summary>
    [Serializable]
    public class StackLayoutDefinition : LayoutDefinition
    {
        public StackLayoutDefinition()
        {
            this.Orientation = "Vertical";
            this.VerticalAlignment = "Top";
            this.HorizontalAlignment = "Stretch";
            this.ReLoadAlphabeticalOrderonlanguageChange = false;
        }

        [ConfigXMLField("orientation")]
        public string Orientation
        {
            set;
            get;
        }

        [ConfigXMLField("verticalAlignment")]
        public string VerticalAlignment
        {
            set;
            get;
        }

        [ConfigXMLField("horizontalAlignment")]
        public string HorizontalAlignment
        {
            set;
            get;
        }

        [ConfigXMLField("reLoadAlphabeticalOrderonlanguageChange")]
        public bool ReLoadAlphabeticalOrderonlanguageChange
        {
            set;
            get;
        }
    }

    /// <summary>
    /// Has the same shape as StackLayoutDefinition but defaults to "Horizontal" orientation. Its
    /// properties are separate from both the stack layout's and the base's, so a value set on one
    /// is not seen through the others.
    /// </summary>
    [Serializable]
    public class WrapLayoutDefinition : LayoutDefinition
    {
        public WrapLayoutDefinition()
        {
            this.Orientation = "Horizontal";
            this.VerticalAlignment = "Top";
            this.HorizontalAlignment = "Stretch";
            this.ReLoadAlphabeticalOrderonlanguageChange = false;
        }

        [ConfigXMLField("orientation")]
        public string Orientation
        {
            set;
            get;
        }

        [ConfigXMLField("verticalAlignment")]
        public string VerticalAlignment
        {
            set;
            get;
        }

        [ConfigXMLField("horizontalAlignment")]
        public string HorizontalAlignment
        {
            set;
            get;
        }

        [ConfigXMLField("reLoadAlphabeticalOrderonlanguageChange")]
        public bool ReLoadAlphabeticalOrderonlanguageChange
        {
            set;
            get;
        }
    }

    /// <summary>
    /// Sets the inherited TypeOf to "ProLinkBorder" after the base constructors run, which replaces
    /// any earlier value. FontWeight has no default and starts null.
    /// </summary>
    [Serializable]
    public class GroupLayoutDefinition : LayoutDefinition
    {
        public GroupLayoutDefinition()
        {
            this.TypeOf = "ProLinkBorder";
        }

        [ConfigXMLField("fontWeight")]
        public string FontWeight
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Only sets TypeOf to "Expander". It derives from ControlDefinition directly, not from any
    /// layout base.
    /// </summary>
    [Serializable]
    public class ExpanderDefinition : ControlDefinition
    {
        public ExpanderDefinition()
        {
            this.TypeOf = "Expander";
        }
    }


    /// <summary>
    /// Only sets TypeOf to "TableLayout". TableLayoutDefinition below uses "Table", so the two
    /// differ in TypeOf as well as in members.
    /// </summary>
    public class TableLayout : ControlDefinition
    {
        public TableLayout()
        {
            this.TypeOf = "TableLayout";
        }
    }

    /// <summary>
    /// Sets TypeOf to "Table". Its VerticalAlignment and HorizontalAlignment hide the base members
    /// and start null instead of at the base default.
    /// </summary>
    [Serializable]
    public class TableLayoutDefinition : ControlDefinition
    {
        public TableLayoutDefinition()
        {
            this.TypeOf = "Table";
        }
        [ConfigXMLField("verticalAlignment")]
        public string VerticalAlignment
        {
            set;
            get;
        }

        [ConfigXMLField("horizontalAlignment")]
        public string HorizontalAlignment
        {
            set;
            get;
        }

        [ConfigXMLField("canUserReorderColumns")]
        public bool CanUserReorderColumns
        {
            set;
            get;
        }
    }

    /// <summary>
    /// Declares the same three members as TableLayoutDefinition, but as separate properties, so the
    /// two types share no storage for them. TypeOf is "Head".
    /// </summary>
    [Serializable]
    public class HeadDefinition : ControlDefinition
    {
        public HeadDefinition()
        {
            this.TypeOf = "Head";
        }
        [ConfigXMLField("verticalAlignment")]
        public string VerticalAlignment
        {
            set;
            get;
        }

        [ConfigXMLField("horizontalAlignment")]
        public string HorizontalAlignment
        {
            set;
            get;
        }

        [ConfigXMLField("canUserReorderColumns")]
        public bool CanUserReorderColumns
        {
            set;
            get;
        }
    }

    [Serializable]
    public class TableHeaderDefinition : ControlDefinition
    {
        public TableHeaderDefinition() { }
    }

    /// <summary>
    /// Derives from TableBodyDefinition, which is declared further down. C# resolves base types
    /// regardless of declaration order, and neither class adds members or changes TypeOf.
    /// </summary>
    [Serializable]
    public class TableRow : TableBodyDefinition
    {
        public TableRow() {}
    }

    /// <summary>
    /// Style and NoTitle here hide the ControlDefinition members of the same names. Through this
    /// type both start null or false, and TypeOf is "TableColumn".
    /// </summary>
    public class TableColumnDefinition : ControlDefinition
    {
        public TableColumnDefinition()
        {
            this.TypeOf = "TableColumn";
        }

        [ConfigXMLField("style")]
        public string Style
        {
            set;
            get;
        }

        [ConfigXMLField("widthType")]
        public string WidthType
        {
            set;
            get;
        }

        [ConfigXMLField("noTitle")]
        public bool NoTitle
        {
            set;
            get;
        }
    }

    [Serializable]
    public class TableBodyDefinition : ControlDefinition
    {
        public TableBodyDefinition() { }
    }

    /// <summary>
    /// Sets TypeOf to "GroupLayout", while GroupLayoutDefinition sets "ProLinkBorder". The TypeOf
    /// string and the class name therefore do not line up for either class.
    /// </summary>
    [Serializable]
    public class BorderLayoutDefinition : LayoutDefinition
    {
        public BorderLayoutDefinition()
        {
            this.TypeOf = "GroupLayout";
        }
    }

    /// <summary>
    /// Only sets TypeOf to "KDVReportViewerLayout" and otherwise keeps the LayoutDefinition
    /// defaults.
    /// </summary>
    [Serializable]
    public class KDVReportViewerDefinition : LayoutDefinition
    {
        public KDVReportViewerDefinition()
        {
            this.TypeOf = "KDVReportViewerLayout";
        }
    }

    [Serializable]
    public class GroupControlDefinition : LayoutDefinition
    {
        public GroupControlDefinition()
        {
            this.UnitLabel = string.Empty;
        }
        /// <summary>
        /// Sets only Label, and this constructor does not call the parameterless one, so UnitLabel
        /// stays null. Example: new GroupControlDefinition("L1") has Label "L1" and UnitLabel null,
        /// while new GroupControlDefinition() has UnitLabel "".
        /// </summary>
        public GroupControlDefinition(string labelID)
        {
            this.Label = labelID;
        }

        [ConfigXMLField("unitLabel")]
        public string UnitLabel
        {
            set;
            get;
        }

        /// <summary>
        /// Hides ControlDefinition.Margin, and this auto-property starts null rather than empty. A
        /// value set through this type is not seen through a ControlDefinition reference.
        /// </summary>
        [ConfigXMLField("margin")]
        public string Margin
        {
            get;
            set;
        }
    }

    [Serializable]
    public class DockLayoutDefinition : LayoutDefinition
    {
        [ConfigXMLField("isLastChildFill")]
        public bool IsLastChildFill
        {
            get;
            set;
        }

        /// <summary>
        /// Sets IsLastChildFill to true, which differs from the bool default of false, so a
        /// definition that never sets it reports true.
        /// </summary>
        public DockLayoutDefinition()
        {
            IsLastChildFill = true;
        }
    }

    #endregion LayoutDefinitions

    #region WidgetDefinition

    [Serializable]
    public class GaugeDefinition : ControlDefinition
    {
        public GaugeDefinition()
        {
        }
    }
    

    [Serializable]
    public class SwitchDefinition : ControlDefinition
    {
        public SwitchDefinition()
        {
            // Assigns false, which is also the bool default, so the default does not depend on
            // this line. Template has no assignment and starts null.
            this.IsFixedLabel = false;

        }

        [ConfigXMLField("template")]
        public string Template
        {
            get;
            set;
        }

        [ConfigXMLField("fixedLabel")]
        public bool IsFixedLabel
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Derives from ElementDefinition, not ControlDefinition, so it has none of the layout, style
    /// or data properties declared above.
    /// </summary>
    [Serializable]
    public class SwitchOptionDefinition : ElementDefinition
    {
        public SwitchOptionDefinition()
        {
        }
    }
    #endregion WidgetDefinition

    #region WidgetDefinition

    /// <summary>
    /// Adds widget-level settings on top of ContainerDefinition. The constructor assigns most of
    /// them, but LoadOnStartup, CanClose, HorizontalScrollVisibility and WidgetType are never
    /// assigned. They therefore start false, false, false and null.
    /// </summary>
    [Serializable]
    public class WidgetDefinition : ContainerDefinition
    {
        public WidgetDefinition()
        {
            this.CanSubscribe = true;

            this.IsReadAsync = true;
            this.IsWriteAsync = true;
            // Defaults to 5. The value is stored as given, with no unit or range enforced here.
            this.UpdateInterval = 5;
            this.CanSave = true;
            this.SyncDataOnLoad = true;
            this.LoadAckAll = false;
            // Source is not declared in this class, so this line assigns an inherited member.
            this.Source = "Device";
            this.CanPrint = false;
            this.Target = "BottomWidget";
            this.IncludeStandardOperations = true;
            this.ContextMenu = string.Empty;
            this.IsSearch = true;

            this.ShowHeader = true;
            this.ShowHelp = false;
            this.IsShowHelpOpen = false;
            this.PopupClose = false;

            // The default is the string "0", not a number.
            this.Value = "0";
            this.IsModalDialog = false;

            this.ShowClose = true;
            this.IsRefreshAsync = true;

            this.IsActive = false;
            this.VerticalScrollVisibility = true;
            this.IsFieldbaseLine = false;
            this.ControlSyncLoad = false;
        }
        /// <summary>
        /// A public field rather than a property, and it carries no ConfigXMLField tag, unlike the
        /// members around it. The constructor sets it to false, which is also the field default.
        /// </summary>
        public bool ControlSyncLoad;

        [ConfigXMLField("isFieldbaseLine")]
        public bool IsFieldbaseLine
        {
            get;
            set;
        }
        [ConfigXMLField("isActive")]
        public bool IsActive
        {
            get;
            set;
        }

        [ConfigXMLField("verticalScrollVisibility")]
        public bool VerticalScrollVisibility
        {
            get;
            set;
        }

        [ConfigXMLField("horizontalScrollVisibility")]
        public bool HorizontalScrollVisibility
        {
            get;
            set;
        }

        [ConfigXMLField("target")]
        public string Target
        {
            get;
            set;
        }

        #region popup properties

        [ConfigXMLField("showClose")]
        public bool ShowClose
        {
            get;
            set;
        }

        [ConfigXMLField("showHelp")]
        public bool ShowHelp
        {
            get;
            set;
        }

        [ConfigXMLField("isShowHelpOpen")]
        public bool IsShowHelpOpen
        {
            get;
            set;
        }

        [ConfigXMLField("showHeader")]
        public bool ShowHeader
        {
            get;
            set;
        }

        [ConfigXMLField("popupClose")]
        public bool PopupClose
        {
            get;
            set;
        }
        #endregion popup properties

        [ConfigXMLField("contextMenu")]
        public string ContextMenu
        {
            get;
            set;
        }

        [ConfigXMLField("loadAckAll")]
        public bool LoadAckAll
        {
            get;
            set;
        }

        [ConfigXMLField("loadOnStartup")]
        public bool LoadOnStartup
        {
            get;
            set;
        }

        /// <summary>
        /// The tag is standardOperations, not the property name. The constructor defaults it to
        /// true.
        /// </summary>
        [ConfigXMLField("standardOperations")]
        public bool IncludeStandardOperations
        {
            get;
            set;
        }

        [ConfigXMLField("canSubscribe")]
        public bool CanSubscribe
        {
            get;
            set;
        }

        [ConfigXMLField("canPrint")]
        public bool CanPrint
        {
            get;
            set;
        }

        [ConfigXMLField("canClose")]
        public bool CanClose
        {
            get;
            set;
        }

        [ConfigXMLField("isSearch")]
        public bool IsSearch
        {
            get;
            set;
        }

        [ConfigXMLField("value")]
        public string Value
        {
            get;
            set;
        }

        [ConfigXMLField("canSave")]
        public bool CanSave
        {
            get;
            set;
        }

        [ConfigXMLField("isReadAsync")]
        public bool IsReadAsync
        {
            get;
            set;
        }

        [ConfigXMLField("isWriteAsync")]
        public bool IsWriteAsync
        {
            get;
            set;
        }

        [ConfigXMLField("updateInterval")]
        public int UpdateInterval
        {
            get;
            set;
        }

        [ConfigXMLField("syncDataOnLoad")]
        public bool SyncDataOnLoad
        {
            get;
            set;
        }

        [ConfigXMLField("widgetType")]
        public string WidgetType
        {
            get;
            set;
        }

        [ConfigXMLField("isModalDialog")]
        public bool IsModalDialog
        {
            get;
            set;
        }

        /// <summary>
        /// The wizard members use field initializers instead of constructor assignments.
        /// IsWizardButtonEnable starts true, IsLoadWidgetFromPopUp starts false, and ParentWizard
        /// and DynamicOperation start empty.
        /// </summary>
        private bool _isWizardButtonEnable = true;
        [ConfigXMLField("isWizardButtonEnable")]
        public bool IsWizardButtonEnable
        {
            get { return _isWizardButtonEnable; }
            set { _isWizardButtonEnable = value; }
        }

        private bool _isLoadWidgetFromPopUp = false;
        [ConfigXMLField("isLoadWidgetFromPopUp")]
        public bool IsLoadWidgetFromPopUp
        {
            get { return _isLoadWidgetFromPopUp; }
            set { _isLoadWidgetFromPopUp = value; }
        }

        private string _parentWizard = string.Empty;
        [ConfigXMLField("parentWizard")]
        public string ParentWizard
        {
            get { return _parentWizard; }
            set { _parentWizard = value; }
        }

        private string _dynamicOperation = string.Empty;
        [ConfigXMLField("dynamicOperation")]
        public string DynamicOperation
        {
            get { return _dynamicOperation; }
            set { _dynamicOperation = value; }
        }
        [ConfigXMLField("isRefreshAsync")]
        public bool IsRefreshAsync
        {
            get;
            set;
        }


    }
    #endregion WidgetDefinition
    #region  WizardWidgetDefinition

    /// <summary>
    /// Adds nothing, so it keeps every WidgetDefinition default, including Target "BottomWidget"
    /// and UpdateInterval 5.
    /// </summary>
    [Serializable]
    public class WizardWidgetDefinition : WidgetDefinition
    {
        public WizardWidgetDefinition()
        {
        }
    }
    #endregion WizardWidgetDefinition
    /// <summary>
    /// Derives from ElementDefinition directly. Its only member, IsMcWizard, has no assignment and
    /// starts false.
    /// </summary>
    [Serializable]
    public class WidgetSetDefinition : ElementDefinition
    {
        [ConfigXMLField("isMcWizard")]
        public bool IsMcWizard
        {
            get;
            set;
        }
    }

    [Serializable]
    public class DateDefinition : ControlDefinition
    {
        public DateDefinition()
        {
            this.TypeOf = "Date";
        }
    }

    /// <summary>
    /// Sets TypeOf to "Text". IsPropertyEffect starts false, and LineTextDefinition declares its
    /// own separate IsPropertyEffect.
    /// </summary>
    [Serializable]
    public class TextDefinition : ControlDefinition
    {
        public TextDefinition()
        {
            this.TypeOf = "Text";
        }

        private bool _isPropertyEffect = false;
        [ConfigXMLField("isPropertyEffect")]
        public bool IsPropertyEffect
        {
            get { return _isPropertyEffect; }
            set { _isPropertyEffect = value; }
        }
    }

    /// <summary>
    /// Unlike TextDefinition, this sets ShowUnit to true, replacing the false that the
    /// ControlDefinition constructor assigned just before.
    /// </summary>
    [Serializable]
    public class TextUnitDefinition : ControlDefinition
    {
        public TextUnitDefinition()
        {
            this.ShowUnit = true;
            this.TypeOf = "TextUnit";
        }
    }

    #region AreaChartDef
    [Serializable]
    public class AreaChartControlDefinition : ControlDefinition
    {
        public AreaChartControlDefinition()
        {
        }

    }
    #endregion AreaChartDef

    #region WaveControlDefinitions

    /// <summary>
    /// Sets no TypeOf. WaveLabelDefinition, GradientWaveLabelDefinition, WaveTextDefinition and
    /// WaveListDefinition do not set one either, so they keep the inherited value.
    /// </summary>
    [Serializable]
    public class WaveControlDefinition : ControlDefinition
    {
        public WaveControlDefinition()
        {
        }
    }

    [Serializable]
    public class WaveLabelDefinition : WaveControlDefinition
    {
        public WaveLabelDefinition()
        {
            this.ShowUnit = true;
        }
    }

    /// <summary>
    /// Its empty constructor still runs the WaveLabelDefinition constructor, so ShowUnit is true
    /// here too.
    /// </summary>
    [Serializable]
    public class GradientWaveLabelDefinition : WaveLabelDefinition
    {
        public GradientWaveLabelDefinition()
        {
            
        }
    }
    /// <summary>
    /// Sets ShowUnit to true and TypeOf to "WaveDate". LineDateDefinition, by contrast, leaves
    /// ShowUnit false.
    /// </summary>
    [Serializable]
    public class WaveDateDefinition : WaveControlDefinition
    {
        public WaveDateDefinition()
        {
            this.ShowUnit = true;
            this.TypeOf = "WaveDate";
        }
    }

    [Serializable]
    public class WaveTextDefinition : WaveControlDefinition
    {
        public WaveTextDefinition()
        {
            this.ShowUnit = true;
        }
    }

    /// <summary>
    /// Derives from ControlDefinition directly, not from WaveControlDefinition, so it is not one of
    /// the wave types as far as base-class checks go.
    /// </summary>
    [Serializable]
    public class ProLinkWaveTextDefinition : ControlDefinition
    {
        public ProLinkWaveTextDefinition()
        {
            this.ShowUnit = true;
            this.TypeOf = "ProLinkWaveText";
        }
    }

    [Serializable]
    public class WaveSelectDefinition : WaveControlDefinition
    {
        public WaveSelectDefinition()
        {
            this.TypeOf = "WaveSelect";
        }
    }

    [Serializable]
    public class WaveListDefinition : WaveControlDefinition
    {
        public WaveListDefinition()
        { }
    }

    [Serializable]
    public class CheckControlDefinition : ControlDefinition
    {
        public CheckControlDefinition()
        {
        }
    }
     
    /// <summary>
    /// Also derives from ControlDefinition directly rather than from WaveControlDefinition.
    /// </summary>
    [Serializable]
    public class WaveRadioButtonDefinition : ControlDefinition
    {
        public WaveRadioButtonDefinition()
        {
            this.TypeOf = "WaveRadioButton";
        }
    }

    /// <summary>
    /// Sets TypeOf to "LineControl". Subclasses that do not set their own TypeOf keep this value.
    /// </summary>
    [Serializable]
    public class LineControlDefinition : ControlDefinition
    {
        public LineControlDefinition()
        {
            this.TypeOf = "LineControl";
        }
    }

    /// <summary>
    /// The constructors run base first. ControlDefinition sets ShowUnit to false,
    /// LineControlDefinition sets TypeOf to "LineControl", and then this body sets ShowUnit to true
    /// and TypeOf to "LineLabel". The last assignment wins, so the result is "LineLabel" with the
    /// unit shown.
    /// </summary>
    [Serializable]
    public class LineLabelDefinition : LineControlDefinition
    {
        public LineLabelDefinition()
        {
            this.ShowUnit = true;
            this.TypeOf = "LineLabel";
        }
    }

    /// <summary>
    /// Assigns ShowUnit false again, matching the base default, and replaces TypeOf with
    /// "LineDate".
    /// </summary>
    [Serializable]
    public class LineDateDefinition : LineControlDefinition
    {
        public LineDateDefinition()
        {
            this.ShowUnit = false;
            this.TypeOf = "LineDate";
        }
    }

    /// <summary>
    /// Sets no TypeOf, so it keeps "LineControl" from its base while turning ShowUnit on.
    /// RegExPattern is only stored here and is not checked against anything in this class.
    /// </summary>
    [Serializable]
    public class LineTextDefinition : LineControlDefinition
    {
        public LineTextDefinition()
        {
            this.ShowUnit = true;
        }

        [ConfigXMLField("labelMargin")]
        public string LabelMargin
        {
            get;
            set;
        }

        [ConfigXMLField("waterMark")]
        public string waterMark
        {
            get;
            set;
        }

        private bool _isPropertyEffect=false;
        [ConfigXMLField("isPropertyEffect")]
        public bool IsPropertyEffect
        {
            get { return _isPropertyEffect; }
            set { _isPropertyEffect = value; }
        }

        [ConfigXMLField("regExPattern")]
        public string RegExPattern
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Derives from SelectDefinition, so new LineSelectDefinition().TypeOf is "Select", set by that
    /// base constructor. The added margin and font members start null, and IsEditable starts false.
    /// </summary>
    [Serializable]
    public class LineSelectDefinition : SelectDefinition
    {
        public LineSelectDefinition()
        {
        }

        [ConfigXMLField("labelMargin")]
        public string LabelMargin
        {
            get;
            set;
        }

        [ConfigXMLField("comboMargin")]
        public string ComboMargin
        {
            get;
            set;
        }

        [ConfigXMLField("fontWeight")]
        public string FontWeight
        {
            get;
            set;
        }

        [ConfigXMLField("isEditable")]
        public bool IsEditable
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Like LineSelectDefinition, it derives from SelectDefinition and keeps TypeOf "Select". Its
    /// members are separate from LineSelectDefinition's, and it adds Operation, which starts null.
    /// </summary>
    public class LineSelectButtonDefinition : SelectDefinition
    {
        public LineSelectButtonDefinition()
        {
        }

        [ConfigXMLField("labelMargin")]
        public string LabelMargin
        {
            get;
            set;
        }

        [ConfigXMLField("fontWeight")]
        public string FontWeight
        {
            get;
            set;
        }

        [ConfigXMLField("isEditable")]
        public bool IsEditable
        {
            get;
            set;
        }

        [ConfigXMLField("operation")]
        public string Operation
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Sets nothing, so TypeOf stays "LineControl" from its base.
    /// </summary>
    [Serializable]
    public class LineListDefinition : LineControlDefinition
    {
        public LineListDefinition()
        {
        }
    }

    /// <summary>
    /// Sets TypeOf to "Select". LineSelectDefinition and LineSelectButtonDefinition inherit this
    /// value unchanged.
    /// </summary>
    [Serializable]
    public class SelectDefinition : ControlDefinition
    {
        public SelectDefinition()
        {
            this.TypeOf = "Select";
        }
    }

    [Serializable]
    public class ListDefinition : ControlDefinition
    {
        public ListDefinition()
        {
        }
    }

    /// <summary>
    /// FontWeight starts as "Normal" here, whereas the FontWeight members of GroupLayoutDefinition
    /// and the line select types start null.
    /// </summary>
    [Serializable]
    public class LabelDefinition : ControlDefinition
    {
        public LabelDefinition()
        {
            FontWeight = "Normal";
        }

        [ConfigXMLField("fontWeight")]
        public string FontWeight
        {
            get;
            set;
        }

    }

    [Serializable]
    public class GaugeHeaderDefinition : ControlDefinition
    {
        public GaugeHeaderDefinition()
        {
        }
    }

    /// <summary>
    /// Margin hides the base Margin and starts null instead of empty.
    /// </summary>
    [Serializable]
    public class UnitLineTextDefinition: ControlDefinition
    {
        public UnitLineTextDefinition()
        {
        }

        [ConfigXMLField("margin")]
        public string Margin
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Sets TypeOf to "CheckBox". CheckControlDefinition above sets none, so the two differ in
    /// TypeOf.
    /// </summary>
    [Serializable]
    public class CheckBoxDefinition : ControlDefinition
    {
        public CheckBoxDefinition()
        {
            TypeOf = "CheckBox"; 
        }

        [ConfigXMLField("margin")]
        public string Margin
        {
            get;
            set;
        }
    } 

    /// <summary>
    /// Sets TypeOf to "RadioButton" and redeclares Margin, AutoWrite and ToolTip. Those hide the
    /// base members, so each has its own storage when reached through this type.
    /// </summary>
    [Serializable]
    public class RadioButtonDefinition : ControlDefinition
    {
        public RadioButtonDefinition()
        {
            TypeOf = "RadioButton"; 
        }


        [ConfigXMLField("margin")]
        public string Margin
        {
            get;
            set;
        }

        [ConfigXMLField("imageMargin")]
        public string ImageMargin
        {
            get;
            set;
        }

        [ConfigXMLField("radiobuttonMargin")]
        public string RadiobuttonMargin
        {
            get;
            set;
        }

        /// <summary>
        /// This field is independent of the base _autoWrite. Setting AutoWrite through a
        /// RadioButtonDefinition variable leaves ControlDefinition.AutoWrite false, and the reverse
        /// is also true.
        /// </summary>
        private bool _autoWrite = false;
        [ConfigXMLField("autoWrite")]
        public bool AutoWrite
        {
            get
            {
                return _autoWrite;
            }

            set
            {
                _autoWrite = value;
            }
        }
        private string _ImageSource;
        [ConfigXMLField("imageSource")]
        public string ImageSource
        {
            get { return this._ImageSource; }
            set { this._ImageSource = value; }
        }

        /// <summary>
        /// Height is declared only in this class and starts at 20. The setter stores any value
        /// without checks.
        /// </summary>
        private int _height = 20;
        [ConfigXMLField("height")]
        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// Starts empty, while the base ToolTip it hides starts null.
        /// </summary>
        private string _toolTip = string.Empty;
        [ConfigXMLField("toolTip")]
        public string ToolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; }
        }
    }

    #endregion WaveControlDefinitions
    #endregion  ControlDefinitions
}
