// Stand-in for ProEssentials' Pego graph control (Windows Forms), written for this program: its property groups keep what is set, the functions draw nothing.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Gigasoft.ProEssentials.Enums;
using Gigasoft.ProEssentials.EventArg;
using Gigasoft.ProEssentials.Structs;

namespace Gigasoft.ProEssentials
{
    /// <summary>The graph control: titles, data, colours and options in property groups.</summary>
    public class Pego : UserControl
    {
        public Pego()
        {
            PeString = new PeStringProperties();
            PeData = new PeDataProperties(PeString.PointLabels);
            PeFunction = new PeFunctionProperties(this);
        }

        public PeStringProperties PeString { get; }
        public PeDataProperties PeData { get; }
        public PeFunctionProperties PeFunction { get; }
        public PeAnnotationProperties PeAnnotation { get; } = new PeAnnotationProperties();
        public PeColorProperties PeColor { get; } = new PeColorProperties();
        public PeConfigureProperties PeConfigure { get; } = new PeConfigureProperties();
        public PeFontProperties PeFont { get; } = new PeFontProperties();
        public PeGridProperties PeGrid { get; } = new PeGridProperties();
        public PeLegendProperties PeLegend { get; } = new PeLegendProperties();
        public PePlotProperties PePlot { get; } = new PePlotProperties();
        public PeTableProperties PeTable { get; } = new PeTableProperties();
        public PeUserInterfaceProperties PeUserInterface { get; } = new PeUserInterfaceProperties();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color GraphForeground { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color GraphBackground { get; set; }

        /// <summary>Raised when the user picks one of the custom menu entries (the stand-in shows no menu).</summary>
        public event CustomMenuEventHandler PeCustomMenu;
    }

    public class PeStringProperties
    {
        public string MainTitle { get; set; }
        public string SubTitle { get; set; }
        public string XAxisLabel { get; set; }
        public string YAxisLabel { get; set; }
        public string RYAxisLabel { get; set; }
        public PeArray<string> SubsetLabels { get; } = new PeArray<string>();
        public PeArray<string> PointLabels { get; } = new PeArray<string>();
    }

    public class PeDataProperties
    {
        internal PeDataProperties(PeArray<string> pointLabels)
        {
            PointLabels = pointLabels;
        }

        public int Subsets { get; set; }
        public int Points { get; set; }
        public DataPrecision Precision { get; set; }
        public bool SubsetByPoint { get; set; }
        public double NullDataValue { get; set; }
        public PeArray<int> SubsetsToShow { get; } = new PeArray<int>();
        public PeArray2D<double> X { get; } = new PeArray2D<double>();
        public PeArray2D<double> Y { get; } = new PeArray2D<double>();

        /// <summary>The same labels as PeString.PointLabels.</summary>
        public PeArray<string> PointLabels { get; }
    }

    public class PeFunctionProperties
    {
        private readonly Pego _Owner;
        private HotSpotData _HotSpot;

        internal PeFunctionProperties(Pego owner)
        {
            _Owner = owner;
        }

        public PeDialogFunctions Dialog { get; } = new PeDialogFunctions();
        public PeImageFunctions Image { get; } = new PeImageFunctions();

        /// <summary>Takes in the settings and data; the stand-in draws nothing.</summary>
        public void Reinitialize() { }

        /// <summary>Takes in the settings and data and redraws; the stand-in draws nothing.</summary>
        public void ReinitializeResetImage() { }

        /// <summary>Redraws at the given size; the stand-in draws nothing.</summary>
        public void ResetImage(int width, int height) { }

        /// <summary>Switches the control's own texts to a language; the stand-in has none.</summary>
        public void ChangeResoureces(string language, int pageSize, bool reinitialize, bool resetImage) { }

        /// <summary>Looks for a hot spot at the point; with nothing drawn there is none.</summary>
        public void GetHotSpot(int x, int y)
        {
            _HotSpot = new HotSpotData { Type = HotSpotType.None };
        }

        /// <summary>The result of the latest GetHotSpot.</summary>
        public HotSpotData GetHotSpotData() => _HotSpot;
    }

    public class PeDialogFunctions
    {
        /// <summary>Shows the customisation dialog; the stand-in has none.</summary>
        public void Customize(PageIDs page) { }

        /// <summary>Shows the export dialog; the stand-in has none.</summary>
        public void Export() { }

        /// <summary>Shows the print dialog; the stand-in has none.</summary>
        public void Print(bool fullPage, int width, int height) { }
    }

    public class PeImageFunctions
    {
        /// <summary>Writes the graph as a JPEG; the stand-in draws nothing, so it writes no file and says so.</summary>
        public bool JpegToFile(int width, int height, string fileName) => false;
    }

    public class PeAnnotationProperties
    {
        public bool Show { get; set; }
        public bool InFront { get; set; }
        public PeGraphAnnotations Graph { get; } = new PeGraphAnnotations();
    }

    public class PeGraphAnnotations
    {
        public PeArray<double> X { get; } = new PeArray<double>();
        public PeArray<double> Y { get; } = new PeArray<double>();
        public PeArray<int> Type { get; } = new PeArray<int>();
        public PeArray<string> Text { get; } = new PeArray<string>();
        public PeArray<Color> Color { get; } = new PeArray<Color>();
        public PeArray<AnnotationInFront> InFront { get; } = new PeArray<AnnotationInFront>();
        public PeArray<bool> Shadow { get; } = new PeArray<bool>();
        public PeArray<int> GradientStyle { get; } = new PeArray<int>();
    }

    public class PeColorProperties
    {
        public bool BitmapGradientMode { get; set; }
        public Color Desk { get; set; }
        public QuickStyle QuickStyle { get; set; }
        public Color RYAxis { get; set; }
        public Color YAxis { get; set; }
        public Color XAxis { get; set; }
        public Color Text { get; set; }
        public Color TableForeground { get; set; }
        public PeArray<Color> SubsetColors { get; } = new PeArray<Color>();
    }

    public class PeConfigureProperties
    {
        public bool AntiAliasGraphics { get; set; }
        public bool AntiAliasText { get; set; }
        public bool CacheBmp { get; set; }
        public bool PrepareImages { get; set; }
        public int ImageAdjustBottom { get; set; }
        public int ImageAdjustLeft { get; set; }
        public int ImageAdjustRight { get; set; }
        public int ImageAdjustTop { get; set; }
        public RenderEngine RenderEngine { get; set; }
    }

    public class PeFontProperties
    {
        public int GraphAnnotationTextSize { get; set; }
        public float SizeAxisLabelCntl { get; set; }
        public float SizeMultiSubTitleCntl { get; set; }
        public PeFontStyle Label { get; } = new PeFontStyle();
        public PeFontStyle MainTitle { get; } = new PeFontStyle();
        public PeFontStyle SubTitle { get; } = new PeFontStyle();
    }

    public class PeFontStyle
    {
        public bool Bold { get; set; }
    }

    public class PeGridProperties
    {
        public PeGridConfigure Configure { get; } = new PeGridConfigure();
        public PeGridOption Option { get; } = new PeGridOption();
        public ForceVerticalPoints ForceVerticalPoints { get; set; }
        public GridLineControl LineControl { get; set; }
        public GridStyle Style { get; set; }
        public PeArray<int> MultiAxesSubsets { get; } = new PeArray<int>();
        public int PointsToGraph { get; set; }
        public int WorkingAxis { get; set; }
    }

    public class PeGridConfigure
    {
        public int AltFreqThreshold { get; set; }
        public int AutoMinMaxPadding { get; set; }
        public string ManualMaxDataString { get; set; }
        public string ManualMaxPointLabel { get; set; }
        public ManualScaleControl ManualScaleControlY { get; set; }
        public ManualScaleControl ManualScaleControlRY { get; set; }
        public double ManualMinY { get; set; }
        public double ManualMaxY { get; set; }
        public double ManualMinRY { get; set; }
        public double ManualMaxRY { get; set; }
    }

    public class PeGridOption
    {
        public double AxisNumberSpacingX { get; set; }
        public MultiAxisStyle MultiAxisStyle { get; set; }
        public ShowAxis ShowYAxis { get; set; }
    }

    public class PeLegendProperties
    {
        public bool Show { get; set; }
        public bool SimpleLine { get; set; }
        public bool SimplePoint { get; set; }
        public LegendStyle Style { get; set; }
        public PeArray<LineType> SubsetLineTypes { get; } = new PeArray<LineType>();
        public PeArray<int> SubsetsToLegend { get; } = new PeArray<int>();
    }

    public class PePlotProperties
    {
        public PePlotAllow Allow { get; } = new PePlotAllow();
        public PePlotOption Option { get; } = new PePlotOption();
        public DataShadows DataShadows { get; set; }
        public bool MarkDataPoints { get; set; }
        public GraphPlottingMethod Method { get; set; }
        public GraphPlottingMethodII MethodII { get; set; }
        public PeArray<GraphPlottingMethods> Methods { get; } = new PeArray<GraphPlottingMethods>();
        public PointSize PointSize { get; set; }
        public int RYAxisComparisonSubsets { get; set; }
        public PeArray<Color> SubsetColors { get; } = new PeArray<Color>();
        public PeArray<LineType> SubsetLineTypes { get; } = new PeArray<LineType>();
        public PeArray<PointType> SubsetPointTypes { get; } = new PeArray<PointType>();
    }

    public class PePlotAllow
    {
        public bool Ribbon { get; set; }
    }

    public class PePlotOption
    {
        public bool NegativeFromXAxis { get; set; }
        public bool NullDataGaps { get; set; }
    }

    public class PeTableProperties
    {
        public bool FontBold { get; set; }
    }

    public class PeUserInterfaceProperties
    {
        public PeAllow Allow { get; } = new PeAllow();
        public PeCursor Cursor { get; } = new PeCursor();
        public PeDialogOptions Dialog { get; } = new PeDialogOptions();
        public PeHotSpot HotSpot { get; } = new PeHotSpot();
        public PeMenu Menu { get; } = new PeMenu();
        public PeScrollbar Scrollbar { get; } = new PeScrollbar();
    }

    public class PeAllow
    {
        public bool FocalRect { get; set; }
        public bool Maximization { get; set; }
        public ZoomStyle ZoomStyle { get; set; }
        public AllowZooming Zooming { get; set; }
    }

    public class PeCursor
    {
        public bool MouseCursorControl { get; set; }
        public CursorPromptLocation PromptLocation { get; set; }
        public CursorPromptStyle PromptStyle { get; set; }
        public bool PromptTracking { get; set; }
    }

    public class PeDialogOptions
    {
        public ExportDestDef ExportDestDef { get; set; }
        public bool Subsets { get; set; }
    }

    public class PeHotSpot
    {
        public bool Data { get; set; }
        public bool Subset { get; set; }
    }

    public class PeMenu
    {
        public bool AnnotationControl { get; set; }
        public bool Show { get; set; }
        public MenuControl ShowLegend { get; set; }
        public PeArray<string> CustomMenuText { get; } = new PeArray<string>();
        public PeArray<CustomMenuLocation> CustomMenuLocation { get; } = new PeArray<CustomMenuLocation>();

        /// <summary>The state of each custom menu entry, by menu and sub-item.</summary>
        public PeArray2D<CustomMenu> CustomMenu { get; } = new PeArray2D<CustomMenu>();
    }

    public class PeScrollbar
    {
        public int CursorPageAmount { get; set; }
        public int HorzScrollPos { get; set; }
        public int PointsToGraph { get; set; }
        public PointsToGraphInit PointsToGraphInit { get; set; }
        public int ScrollingSubsets { get; set; }
        public bool ScrollingVertZoom { get; set; }
    }
}

namespace Gigasoft.ProEssentials.Structs
{
    /// <summary>What GetHotSpot found: its type and the subset or point numbers.</summary>
    public struct HotSpotData
    {
        public HotSpotType Type { get; set; }
        public int Data1 { get; set; }
        public int Data2 { get; set; }
    }
}

namespace Gigasoft.ProEssentials.EventArg
{
    public delegate void CustomMenuEventHandler(object sender, CustomMenuEventArgs e);

    /// <summary>The custom menu entry picked.</summary>
    public class CustomMenuEventArgs : EventArgs
    {
        public CustomMenuEventArgs(int menuIndex, int submenuIndex)
        {
            MenuIndex = menuIndex;
            SubmenuIndex = submenuIndex;
        }

        public int MenuIndex { get; }
        public int SubmenuIndex { get; }
    }
}
