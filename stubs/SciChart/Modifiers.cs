// Stand-in for SciChart's chart modifiers (SciChart.Charting.ChartModifiers), written for this program: settings are kept, no mouse handling.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;
using SciChart.Charting.Model.ChartData;

namespace SciChart.Charting.ChartModifiers
{
    public enum ExecuteOn { MouseLeftButton, MouseMiddleButton, MouseRightButton, MouseDoubleClick, MouseMove }

    /// <summary>Base of the zoom, pan, rollover and legend modifiers.</summary>
    public abstract class ChartModifierBase : FrameworkElement
    {
        public static readonly DependencyProperty ExecuteOnProperty = DependencyProperty.Register(nameof(ExecuteOn), typeof(ExecuteOn), typeof(ChartModifierBase));

        public ExecuteOn ExecuteOn { get => (ExecuteOn)GetValue(ExecuteOnProperty); set => SetValue(ExecuteOnProperty, value); }
    }

    [ContentProperty(nameof(ChildModifiers))]
    public class ModifierGroup : ChartModifierBase
    {
        public ObservableCollection<ChartModifierBase> ChildModifiers { get; } = new ObservableCollection<ChartModifierBase>();
    }

    public class ZoomPanModifier : ChartModifierBase
    {
        public static readonly DependencyProperty XyDirectionProperty = DependencyProperty.Register(nameof(XyDirection), typeof(XyDirection), typeof(ZoomPanModifier), new PropertyMetadata(XyDirection.XYDirection));

        public XyDirection XyDirection { get => (XyDirection)GetValue(XyDirectionProperty); set => SetValue(XyDirectionProperty, value); }
    }

    public class RubberBandXyZoomModifier : ChartModifierBase
    {
        public static readonly DependencyProperty IsXAxisOnlyProperty = DependencyProperty.Register(nameof(IsXAxisOnly), typeof(bool), typeof(RubberBandXyZoomModifier));

        public bool IsXAxisOnly { get => (bool)GetValue(IsXAxisOnlyProperty); set => SetValue(IsXAxisOnlyProperty, value); }
    }

    /// <summary>
    /// There is no ExecuteOn default of its own here, so it reads MouseLeftButton, the first enum
    /// value, from the base property. SciChart's ZoomExtentsModifier instead defaults to a mouse
    /// double click.
    /// </summary>
    public class ZoomExtentsModifier : ChartModifierBase { }

    public class RolloverModifier : ChartModifierBase
    {
        /// <summary>Whether a series is shown in the rollover (attached to the series; true unless set).</summary>
        public static readonly DependencyProperty IncludeSeriesProperty = DependencyProperty.RegisterAttached("IncludeSeries", typeof(bool), typeof(RolloverModifier), new PropertyMetadata(true));

        public static void SetIncludeSeries(DependencyObject element, bool value) => element.SetValue(IncludeSeriesProperty, value);

        public static bool GetIncludeSeries(DependencyObject element) => (bool)element.GetValue(IncludeSeriesProperty);
    }

    public class MouseWheelZoomModifier : ChartModifierBase { }

    public class LegendModifier : ChartModifierBase
    {
        public static readonly DependencyProperty ShowLegendProperty = DependencyProperty.Register(nameof(ShowLegend), typeof(bool), typeof(LegendModifier));
        public static readonly DependencyProperty LegendDataProperty = DependencyProperty.Register(nameof(LegendData), typeof(ChartDataObject), typeof(LegendModifier));

        public bool ShowLegend { get => (bool)GetValue(ShowLegendProperty); set => SetValue(ShowLegendProperty, value); }
        /// <summary>
        /// The stub never fills LegendData, so it stays null unless it is set or bound. SciChart's
        /// LegendModifier builds it from the series on its surface.
        /// </summary>
        public ChartDataObject LegendData { get => (ChartDataObject)GetValue(LegendDataProperty); set => SetValue(LegendDataProperty, value); }
    }
}
