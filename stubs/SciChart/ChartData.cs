// Stand-in for SciChart's legend data, viewport managers, example view model base and namespaces the code imports (SciChart.Charting.Model.ChartData, ...ViewportManagers, SciChart.Examples.ExternalDependencies.Common, ...), written for this program.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using SciChart.Charting.Visuals.RenderableSeries;

namespace SciChart.Charting.Model.ChartData
{
    /// <summary>What a legend shows: one SeriesInfo per series.</summary>
    public class ChartDataObject
    {
        public ObservableCollection<SeriesInfo> SeriesInfo { get; set; }
    }

    /// <summary>A series' name, colour and (for rollover) the point under the mouse.</summary>
    public class SeriesInfo
    {
        public SeriesInfo(IRenderableSeries renderableSeries)
        {
            RenderableSeries = renderableSeries;
            if (renderableSeries != null)
            {
                Stroke = renderableSeries.Stroke;
                SeriesName = renderableSeries.DataSeries?.SeriesName;
            }
        }

        public IRenderableSeries RenderableSeries { get; }
        public string SeriesName { get; set; }
        public Color Stroke { get; set; }
        public IComparable XValue { get; set; }
        public IComparable YValue { get; set; }
        public Point XyCoordinate { get; set; }
    }
}

namespace SciChart.Charting.ViewportManagers
{
    public interface IViewportManager
    {
    }

    public class DefaultViewportManager : IViewportManager
    {
    }
}

namespace SciChart.Examples.ExternalDependencies.Common
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

namespace SciChart.Charting.Model.ChartSeries
{
    /// <summary>A series view model; here so that the namespace the code imports exists.</summary>
    public interface IRenderableSeriesViewModel
    {
    }
}

namespace SciChart.Charting.Common
{
    /// <summary>A value given as text; here so that the namespace the code imports exists.</summary>
    public class StringlyTyped
    {
        public string Value { get; set; }
    }
}

namespace SciChart.Data.Numerics
{
    /// <summary>How a series is thinned before drawing; here so that the namespace the code imports exists.</summary>
    public enum ResamplingMode { None, MinMax, Auto }
}

namespace SciChart.Core.Utility
{
    /// <summary>The library's debug logger; here so that the namespace the code imports exists.</summary>
    public class SciChartDebugLogger
    {
    }
}
