// Stand-in for ProEssentials' enumerations (Gigasoft.ProEssentials.Enums), written for this program: the values it uses.
namespace Gigasoft.ProEssentials.Enums
{
    public enum AllowZooming { None, Horizontal, Vertical, HorzAndVert }
    public enum AxisLocation { None, Left_Y, Right_Y }
    public enum AnnotationInFront { Behind, InFront, DrawInFront }
    public enum CursorPromptLocation { Top, ToolTip, UpleftOuterEdge }
    public enum CursorPromptStyle { None, XValue, YValue, XYValues }
    public enum CustomMenu { Show, Hide, Checked, UnChecked, Grayed }
    public enum CustomMenuLocation { Top, AboveSeparator, BelowSeparator, Bottom }
    public enum DataPrecision { NoDecimals, OneDecimal, TwoDecimals, ThreeDecimals, FourDecimals }
    public enum DataShadows { None, Shadows, ThreeDimensional }
    public enum ExportDestDef { Clipboard, File, Printer }
    public enum ForceVerticalPoints { Horizontal, Horz, Vertical, On, Slanted }
    public enum HotSpotType { None, Subset, Point, Data }
    public enum GraphPlottingMethod { Line, Bar, Point, Area, PointsPlusLine }
    public enum GraphPlottingMethodII { Default, Line, Bar, BasicSolidLines }
    public enum GraphPlottingMethods { Line, Bar, Point, PointsPlusLine }
    public enum GridLineControl { Both, YAxis, XAxis, None }
    public enum GridStyle { Thin, Thick, Dot, Dash, OnePixel }
    public enum LegendStyle { TwoLines, OneLine, OneLineTopOfAxis }
    public enum LineType { ThinSolid, Dash, Dot, MediumSolid, ThickSolid }
    public enum ManualScaleControl { None, Min, Max, MinMax, MinAndMax }
    public enum MenuControl { Hide, Show }
    public enum MultiAxisStyle { None, GroupAllAxes, SeparateAxes }
    public enum PageIDs { ALL, First }
    public enum PointSize { Small, Medium, Large }
    public enum PointType { Square, SquareSolid, UpTriangle, UpTriangleSolid, DotSolid, HorizontalLine, PlusLeftBar }
    public enum PointsToGraphInit { First, Last, LastPoint, LastPoints }
    public enum QuickStyle { None, LightInset, MediumShadow }
    public enum RenderEngine { Gdi, GdiPlus }
    public enum ShowAxis { All, AllSubset, FirstLeft2 }
    public enum ZoomStyle { FramedRect, FilledRect, Ro2Not }

    // The types below are named only in using aliases; the program uses no member of them.
    public enum DataOrientation { }
    public enum Director { }
    public enum GraphingMethod { }
    public enum LegendPosition { }
    public enum MeasuredTimeRange { }
    public enum PointerCursor { }
    public enum PointerDetail { }
    public enum PointerFocus { }
    public enum PointerStyle { }
    public enum PwRuntimeDataMode { }
    public enum RegionControl { }
    public enum RulerMode { }
    public enum StatisticsType { }
    public enum TrackingMode { }
}

namespace Gigasoft.ProEssentials.Enums.Fill
{
    /// <summary>Named only in a using alias; the program uses no member of it.</summary>
    public enum Mode { }
}
