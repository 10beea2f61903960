// Stand-in for SciChart's renderable series and point markers (SciChart.Charting.Visuals.RenderableSeries, ...PointMarkers), written for this program: settings are kept, nothing is drawn.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.PointMarkers;

namespace SciChart.Charting.Visuals.RenderableSeries
{
    public interface IRenderableSeries
    {
        IDataSeries DataSeries { get; set; }
        IAxis XAxis { get; set; }
        IAxis YAxis { get; set; }
        string XAxisId { get; set; }
        string YAxisId { get; set; }
        Color Stroke { get; set; }
        int StrokeThickness { get; set; }
    }

    /// <summary>A series: its data, its axes (found by id on the surface) and its look.</summary>
    public abstract class BaseRenderableSeries : Control, IRenderableSeries
    {
        public static readonly DependencyProperty DataSeriesProperty = DependencyProperty.Register(nameof(DataSeries), typeof(IDataSeries), typeof(BaseRenderableSeries));
        public static readonly DependencyProperty XAxisIdProperty = DependencyProperty.Register(nameof(XAxisId), typeof(string), typeof(BaseRenderableSeries), new PropertyMetadata("DefaultAxisId"));
        public static readonly DependencyProperty YAxisIdProperty = DependencyProperty.Register(nameof(YAxisId), typeof(string), typeof(BaseRenderableSeries), new PropertyMetadata("DefaultAxisId"));
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(nameof(Stroke), typeof(Color), typeof(BaseRenderableSeries));
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(nameof(StrokeThickness), typeof(int), typeof(BaseRenderableSeries), new PropertyMetadata(1));
        public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register(nameof(StrokeDashArray), typeof(double[]), typeof(BaseRenderableSeries));
        public static readonly DependencyProperty PointMarkerProperty = DependencyProperty.Register(nameof(PointMarker), typeof(BasePointMarker), typeof(BaseRenderableSeries));

        public IDataSeries DataSeries { get => (IDataSeries)GetValue(DataSeriesProperty); set => SetValue(DataSeriesProperty, value); }
        public string XAxisId { get => (string)GetValue(XAxisIdProperty); set => SetValue(XAxisIdProperty, value); }
        public string YAxisId { get => (string)GetValue(YAxisIdProperty); set => SetValue(YAxisIdProperty, value); }
        public Color Stroke { get => (Color)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
        public int StrokeThickness { get => (int)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
        public double[] StrokeDashArray { get => (double[])GetValue(StrokeDashArrayProperty); set => SetValue(StrokeDashArrayProperty, value); }
        public BasePointMarker PointMarker { get => (BasePointMarker)GetValue(PointMarkerProperty); set => SetValue(PointMarkerProperty, value); }

        private IAxis _XAxis;
        private IAxis _YAxis;

        /// <summary>The surface that holds the series; set when it is added to a surface.</summary>
        internal SciChartSurface ParentSurface { get; set; }

        /// <summary>The axis set here, else the surface's X axis whose Id is XAxisId.</summary>
        public IAxis XAxis { get => _XAxis ?? ParentSurface?.FindAxis(ParentSurface.XAxes, XAxisId); set => _XAxis = value; }

        /// <summary>The axis set here, else the surface's Y axis whose Id is YAxisId.</summary>
        public IAxis YAxis { get => _YAxis ?? ParentSurface?.FindAxis(ParentSurface.YAxes, YAxisId); set => _YAxis = value; }
    }

    public class FastLineRenderableSeries : BaseRenderableSeries { }

    public class FastMountainRenderableSeries : BaseRenderableSeries
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(nameof(Fill), typeof(Brush), typeof(FastMountainRenderableSeries));

        public Brush Fill { get => (Brush)GetValue(FillProperty); set => SetValue(FillProperty, value); }
    }

    public class StackedMountainRenderableSeries : FastMountainRenderableSeries { }

    public class FastErrorBarsRenderableSeries : BaseRenderableSeries
    {
        public static readonly DependencyProperty DataPointWidthProperty = DependencyProperty.Register(nameof(DataPointWidth), typeof(double), typeof(FastErrorBarsRenderableSeries), new PropertyMetadata(0.2));

        public double DataPointWidth { get => (double)GetValue(DataPointWidthProperty); set => SetValue(DataPointWidthProperty, value); }
    }
}

namespace SciChart.Charting.Visuals.PointMarkers
{
    /// <summary>The marker drawn at each point of a series.</summary>
    public abstract class BasePointMarker : Control
    {
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(nameof(Stroke), typeof(Color), typeof(BasePointMarker));
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(nameof(Fill), typeof(Color), typeof(BasePointMarker));
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(BasePointMarker), new PropertyMetadata(1d));

        public Color Stroke { get => (Color)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
        public Color Fill { get => (Color)GetValue(FillProperty); set => SetValue(FillProperty, value); }
        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
    }

    public class EllipsePointMarker : BasePointMarker { }

    public class SquarePointMarker : BasePointMarker { }

    public class TrianglePointMarker : BasePointMarker { }
}
