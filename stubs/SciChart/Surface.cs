// Stand-in for SciChart's surface, legend and scrollbar (SciChart.Charting.Visuals), written for this program: it holds series, axes, annotations and modifiers and draws nothing.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.ChartData;
using SciChart.Charting.ViewportManagers;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;

[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.Axes")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.Axes.LogarithmicAxis")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.RenderableSeries")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.PointMarkers")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.Annotations")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.ChartModifiers")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Model.DataSeries")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Data.Model")]

namespace SciChart.Charting
{
    public enum XyDirection { None, XDirection, YDirection, XYDirection }
}

namespace SciChart.Charting.Visuals
{
    public enum ZoomStates { UserZooming, AtExtents, UnZoomed }

    /// <summary>The chart: series, axes, annotations and a modifier. Nothing is drawn.</summary>
    public class SciChartSurface : Control, IDisposable
    {
        public static readonly DependencyProperty RenderableSeriesProperty = DependencyProperty.Register(nameof(RenderableSeries), typeof(ObservableCollection<IRenderableSeries>), typeof(SciChartSurface), new PropertyMetadata(null, OnRenderableSeriesChanged));
        public static readonly DependencyProperty XAxesProperty = DependencyProperty.Register(nameof(XAxes), typeof(AxisCollection), typeof(SciChartSurface));
        public static readonly DependencyProperty YAxesProperty = DependencyProperty.Register(nameof(YAxes), typeof(AxisCollection), typeof(SciChartSurface));
        public static readonly DependencyProperty XAxisProperty = DependencyProperty.Register(nameof(XAxis), typeof(IAxis), typeof(SciChartSurface), new PropertyMetadata(null, (d, e) => ((SciChartSurface)d).SetFirst(((SciChartSurface)d).XAxes, (IAxis)e.NewValue)));
        public static readonly DependencyProperty YAxisProperty = DependencyProperty.Register(nameof(YAxis), typeof(IAxis), typeof(SciChartSurface), new PropertyMetadata(null, (d, e) => ((SciChartSurface)d).SetFirst(((SciChartSurface)d).YAxes, (IAxis)e.NewValue)));
        public static readonly DependencyProperty AnnotationsProperty = DependencyProperty.Register(nameof(Annotations), typeof(AnnotationCollection), typeof(SciChartSurface));
        public static readonly DependencyProperty ChartModifierProperty = DependencyProperty.Register(nameof(ChartModifier), typeof(ChartModifierBase), typeof(SciChartSurface));
        public static readonly DependencyProperty ViewportManagerProperty = DependencyProperty.Register(nameof(ViewportManager), typeof(IViewportManager), typeof(SciChartSurface));

        public SciChartSurface()
        {
            RenderableSeries = new ObservableCollection<IRenderableSeries>();
            XAxes = new AxisCollection();
            YAxes = new AxisCollection();
            Annotations = new AnnotationCollection();
        }

        public ObservableCollection<IRenderableSeries> RenderableSeries { get => (ObservableCollection<IRenderableSeries>)GetValue(RenderableSeriesProperty); set => SetValue(RenderableSeriesProperty, value); }
        public AxisCollection XAxes { get => (AxisCollection)GetValue(XAxesProperty); set => SetValue(XAxesProperty, value); }
        public AxisCollection YAxes { get => (AxisCollection)GetValue(YAxesProperty); set => SetValue(YAxesProperty, value); }

        /// <summary>The first X axis; setting it replaces the first of XAxes.</summary>
        public IAxis XAxis { get => XAxes?.FirstOrDefault(); set => SetAxis(XAxisProperty, XAxes, value); }

        /// <summary>The first Y axis; setting it replaces the first of YAxes.</summary>
        public IAxis YAxis { get => YAxes?.FirstOrDefault(); set => SetAxis(YAxisProperty, YAxes, value); }

        public AnnotationCollection Annotations { get => (AnnotationCollection)GetValue(AnnotationsProperty); set => SetValue(AnnotationsProperty, value); }
        public ChartModifierBase ChartModifier { get => (ChartModifierBase)GetValue(ChartModifierProperty); set => SetValue(ChartModifierProperty, value); }
        public IViewportManager ViewportManager { get => (IViewportManager)GetValue(ViewportManagerProperty); set => SetValue(ViewportManagerProperty, value); }

        /// <summary>Sets the library's run-time licence key; the stand-in has no licensing.</summary>
        public static void SetRuntimeLicenseKey(string key) { }

        /// <summary>Holds redrawing until disposed; the stand-in does not draw.</summary>
        public IDisposable SuspendUpdates() => new UpdateSuspender();

        /// <summary>AtExtents until the user zooms; the stand-in has no mouse zoom, so it stays there.</summary>
        public ZoomStates ZoomState { get; private set; } = ZoomStates.AtExtents;

        /// <summary>Fits the axes to the data; the stand-in does not draw.</summary>
        public void ZoomExtents()
        {
            ZoomState = ZoomStates.AtExtents;
        }

        /// <summary>Fits the X axes to the data; the stand-in does not draw.</summary>
        public void ZoomExtentsX()
        {
            ZoomState = ZoomStates.AtExtents;
        }

        /// <summary>Lets go of the series, axes and annotations.</summary>
        public void Dispose()
        {
            RenderableSeries?.Clear();
            XAxes?.Clear();
            YAxes?.Clear();
            Annotations?.Clear();
        }

        /// <summary>Asks for a redraw; the stand-in does not draw.</summary>
        public void InvalidateElement() { }

        internal IAxis FindAxis(AxisCollection axes, string id)
        {
            return axes?.FirstOrDefault(a => a.Id == id) ?? axes?.FirstOrDefault();
        }

        private void SetAxis(DependencyProperty property, AxisCollection axes, IAxis axis)
        {
            // The same value again raises no change, so the collection is set here.
            if (ReferenceEquals(GetValue(property), axis))
                SetFirst(axes, axis);
            else
                SetValue(property, axis);
        }

        private void SetFirst(AxisCollection axes, IAxis axis)
        {
            if (axes == null)
                return;
            if (axes.Count > 0)
                axes.RemoveAt(0);
            if (axis != null)
                axes.Insert(0, axis);
        }

        private static void OnRenderableSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var surface = (SciChartSurface)d;
            if (e.OldValue is ObservableCollection<IRenderableSeries> oldSeries)
                oldSeries.CollectionChanged -= surface.OnSeriesCollectionChanged;
            if (e.NewValue is ObservableCollection<IRenderableSeries> newSeries)
            {
                newSeries.CollectionChanged += surface.OnSeriesCollectionChanged;
                foreach (var series in newSeries.OfType<BaseRenderableSeries>())
                    series.ParentSurface = surface;
            }
        }

        private void OnSeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (var series in e.NewItems.OfType<BaseRenderableSeries>())
                    series.ParentSurface = this;
        }

        private sealed class UpdateSuspender : IDisposable
        {
            public void Dispose() { }
        }
    }

    /// <summary>The legend: shows the series listed in LegendData.</summary>
    public class SciChartLegend : ItemsControl
    {
        public static readonly DependencyProperty LegendDataProperty = DependencyProperty.Register(nameof(LegendData), typeof(ChartDataObject), typeof(SciChartLegend), new PropertyMetadata(null, (d, e) => ((SciChartLegend)d).ItemsSource = ((ChartDataObject)e.NewValue)?.SeriesInfo));
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(SciChartLegend));
        public static readonly DependencyProperty ShowVisibilityCheckboxesProperty = DependencyProperty.Register(nameof(ShowVisibilityCheckboxes), typeof(bool), typeof(SciChartLegend));

        public ChartDataObject LegendData { get => (ChartDataObject)GetValue(LegendDataProperty); set => SetValue(LegendDataProperty, value); }
        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public bool ShowVisibilityCheckboxes { get => (bool)GetValue(ShowVisibilityCheckboxesProperty); set => SetValue(ShowVisibilityCheckboxesProperty, value); }
    }

    /// <summary>
    /// The stub is an empty control. SciChart's scrollbar is tied to an axis and lets the user drag
    /// that axis's visible range.
    /// </summary>
    public class SciChartScrollbar : Control { }
}
