// Stand-in for SciChart's axes and tick/label providers (SciChart.Charting.Visuals.Axes, ...Numerics.TickProviders), written for this program: settings are kept, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Data.Model;

namespace SciChart.Charting.Visuals.Axes
{
    /// <summary>
    /// Axis settings are dependency properties on AxisCore and AxisBase. The only parts that
    /// compute anything are NumericTickProvider, which spreads ticks over a DoubleRange visible
    /// range, and NumericLabelProvider, which turns a value into text.
    /// </summary>
    public enum AxisAlignment { Default, Left, Top, Right, Bottom }

    public enum AutoRange { Once, Always, Never }

    public interface IAxisParams
    {
        IRange VisibleRange { get; set; }
    }

    public interface IAxisCore
    {
        string Id { get; set; }
        string AxisTitle { get; set; }
        IRange VisibleRange { get; set; }
        IRange VisibleRangeLimit { get; set; }
        RangeClipMode VisibleRangeLimitMode { get; set; }
        IRange<double> GrowBy { get; set; }
        AutoRange AutoRange { get; set; }
        int MaxAutoTicks { get; set; }
        bool FlipCoordinates { get; set; }
        IComparable MajorDelta { get; set; }
        IComparable MinorDelta { get; set; }
        ITickProvider TickProvider { get; set; }
        ILabelProvider LabelProvider { get; set; }
        bool IsLabelCullingEnabled { get; set; }
        string TextFormatting { get; set; }
    }

    public interface IAxis : IAxisCore, IAxisParams
    {
        new IRange VisibleRange { get; set; }
        Visibility Visibility { get; set; }
        AxisAlignment AxisAlignment { get; set; }
        void Clear();
        void AnimateVisibleRangeTo(IRange range, TimeSpan duration);
    }

    /// <summary>Axis settings as dependency properties, so XAML can set and bind them.</summary>
    public abstract class AxisCore : Control, IAxisCore
    {
        public static readonly DependencyProperty IdProperty = DependencyProperty.Register(nameof(Id), typeof(string), typeof(AxisCore), new PropertyMetadata("DefaultAxisId"));
        public static readonly DependencyProperty AxisTitleProperty = DependencyProperty.Register(nameof(AxisTitle), typeof(string), typeof(AxisCore));
        public static readonly DependencyProperty VisibleRangeProperty = DependencyProperty.Register(nameof(VisibleRange), typeof(IRange), typeof(AxisCore));
        public static readonly DependencyProperty VisibleRangeLimitProperty = DependencyProperty.Register(nameof(VisibleRangeLimit), typeof(IRange), typeof(AxisCore));
        public static readonly DependencyProperty VisibleRangeLimitModeProperty = DependencyProperty.Register(nameof(VisibleRangeLimitMode), typeof(RangeClipMode), typeof(AxisCore));
        public static readonly DependencyProperty GrowByProperty = DependencyProperty.Register(nameof(GrowBy), typeof(IRange<double>), typeof(AxisCore));
        public static readonly DependencyProperty AutoRangeProperty = DependencyProperty.Register(nameof(AutoRange), typeof(AutoRange), typeof(AxisCore));
        public static readonly DependencyProperty AxisAlignmentProperty = DependencyProperty.Register(nameof(AxisAlignment), typeof(AxisAlignment), typeof(AxisCore));
        public static readonly DependencyProperty TextFormattingProperty = DependencyProperty.Register(nameof(TextFormatting), typeof(string), typeof(AxisCore));
        public static readonly DependencyProperty MaxAutoTicksProperty = DependencyProperty.Register(nameof(MaxAutoTicks), typeof(int), typeof(AxisCore), new PropertyMetadata(10));
        public static readonly DependencyProperty FlipCoordinatesProperty = DependencyProperty.Register(nameof(FlipCoordinates), typeof(bool), typeof(AxisCore));
        public static readonly DependencyProperty MajorDeltaProperty = DependencyProperty.Register(nameof(MajorDelta), typeof(IComparable), typeof(AxisCore));
        public static readonly DependencyProperty MinorDeltaProperty = DependencyProperty.Register(nameof(MinorDelta), typeof(IComparable), typeof(AxisCore));
        public static readonly DependencyProperty TickProviderProperty = DependencyProperty.Register(nameof(TickProvider), typeof(ITickProvider), typeof(AxisCore));
        public static readonly DependencyProperty LabelProviderProperty = DependencyProperty.Register(nameof(LabelProvider), typeof(ILabelProvider), typeof(AxisCore));
        public static readonly DependencyProperty IsLabelCullingEnabledProperty = DependencyProperty.Register(nameof(IsLabelCullingEnabled), typeof(bool), typeof(AxisCore), new PropertyMetadata(true));

        public string Id { get => (string)GetValue(IdProperty); set => SetValue(IdProperty, value); }
        public string AxisTitle { get => (string)GetValue(AxisTitleProperty); set => SetValue(AxisTitleProperty, value); }
        public IRange VisibleRange { get => (IRange)GetValue(VisibleRangeProperty); set => SetValue(VisibleRangeProperty, value); }
        public IRange VisibleRangeLimit { get => (IRange)GetValue(VisibleRangeLimitProperty); set => SetValue(VisibleRangeLimitProperty, value); }
        public RangeClipMode VisibleRangeLimitMode { get => (RangeClipMode)GetValue(VisibleRangeLimitModeProperty); set => SetValue(VisibleRangeLimitModeProperty, value); }
        [TypeConverter(typeof(DoubleRangeConverter))]
        public IRange<double> GrowBy { get => (IRange<double>)GetValue(GrowByProperty); set => SetValue(GrowByProperty, value); }
        public AutoRange AutoRange { get => (AutoRange)GetValue(AutoRangeProperty); set => SetValue(AutoRangeProperty, value); }
        public AxisAlignment AxisAlignment { get => (AxisAlignment)GetValue(AxisAlignmentProperty); set => SetValue(AxisAlignmentProperty, value); }
        public string TextFormatting { get => (string)GetValue(TextFormattingProperty); set => SetValue(TextFormattingProperty, value); }
        public int MaxAutoTicks { get => (int)GetValue(MaxAutoTicksProperty); set => SetValue(MaxAutoTicksProperty, value); }
        public bool FlipCoordinates { get => (bool)GetValue(FlipCoordinatesProperty); set => SetValue(FlipCoordinatesProperty, value); }
        public IComparable MajorDelta { get => (IComparable)GetValue(MajorDeltaProperty); set => SetValue(MajorDeltaProperty, value); }
        public IComparable MinorDelta { get => (IComparable)GetValue(MinorDeltaProperty); set => SetValue(MinorDeltaProperty, value); }
        public ITickProvider TickProvider { get => (ITickProvider)GetValue(TickProviderProperty); set => SetValue(TickProviderProperty, value); }
        public ILabelProvider LabelProvider { get => (ILabelProvider)GetValue(LabelProviderProperty); set => SetValue(LabelProviderProperty, value); }
        public bool IsLabelCullingEnabled { get => (bool)GetValue(IsLabelCullingEnabledProperty); set => SetValue(IsLabelCullingEnabledProperty, value); }
    }

    public abstract class AxisBase : AxisCore, IAxis
    {
        public static readonly DependencyProperty ScrollbarProperty = DependencyProperty.Register(nameof(Scrollbar), typeof(SciChartScrollbar), typeof(AxisBase));
        public static readonly DependencyProperty DrawMajorGridLinesProperty = DependencyProperty.Register(nameof(DrawMajorGridLines), typeof(bool), typeof(AxisBase), new PropertyMetadata(true));
        public static readonly DependencyProperty DrawMajorBandsProperty = DependencyProperty.Register(nameof(DrawMajorBands), typeof(bool), typeof(AxisBase));
        public static readonly DependencyProperty MinimalZoomConstrainProperty = DependencyProperty.Register(nameof(MinimalZoomConstrain), typeof(IComparable), typeof(AxisBase));
        public static readonly DependencyProperty TitleStyleProperty = DependencyProperty.Register(nameof(TitleStyle), typeof(Style), typeof(AxisBase));

        public SciChartScrollbar Scrollbar { get => (SciChartScrollbar)GetValue(ScrollbarProperty); set => SetValue(ScrollbarProperty, value); }
        public bool DrawMajorGridLines { get => (bool)GetValue(DrawMajorGridLinesProperty); set => SetValue(DrawMajorGridLinesProperty, value); }
        public bool DrawMajorBands { get => (bool)GetValue(DrawMajorBandsProperty); set => SetValue(DrawMajorBandsProperty, value); }

        /// <summary>The smallest span the user may zoom to.</summary>
        public IComparable MinimalZoomConstrain { get => (IComparable)GetValue(MinimalZoomConstrainProperty); set => SetValue(MinimalZoomConstrainProperty, value); }

        public Style TitleStyle { get => (Style)GetValue(TitleStyleProperty); set => SetValue(TitleStyleProperty, value); }

        /// <summary>Clears what the axis has drawn; the stand-in draws nothing.</summary>
        public void Clear() { }

        /// <summary>Moves to the range at once (no animation here).</summary>
        public void AnimateVisibleRangeTo(IRange range, TimeSpan duration)
        {
            VisibleRange = range;
        }

        /// <summary>Moves to the range at once, then calls onCompleted.</summary>
        public void AnimateVisibleRangeTo(IRange range, TimeSpan duration, Action onCompleted)
        {
            VisibleRange = range;
            onCompleted?.Invoke();
        }
    }

    public class NumericAxis : AxisBase { }

    public class DateTimeAxis : AxisBase { }

    public class AxisCollection : ObservableCollection<IAxis> { }
}

namespace SciChart.Charting.Visuals.Axes.LogarithmicAxis
{
    public class LogarithmicNumericAxis : NumericAxis
    {
        public static readonly DependencyProperty LogarithmicBaseProperty = DependencyProperty.Register(nameof(LogarithmicBase), typeof(double), typeof(LogarithmicNumericAxis), new PropertyMetadata(10d));

        public double LogarithmicBase { get => (double)GetValue(LogarithmicBaseProperty); set => SetValue(LogarithmicBaseProperty, value); }
    }
}

namespace SciChart.Charting.Visuals.Axes.LabelProviders
{
    public interface ILabelProvider
    {
        string FormatLabel(IComparable dataValue);
    }

    /// <summary>Writes an axis value as text.</summary>
    public class NumericLabelProvider : ILabelProvider
    {
        /// <summary>
        /// The axis's TextFormatting is ignored here, and the value is written in the current
        /// culture's default form, whereas the library's provider formats labels with the axis's
        /// TextFormatting.
        /// </summary>
        public virtual string FormatLabel(IComparable dataValue) => Convert.ToString(dataValue, System.Globalization.CultureInfo.CurrentCulture);
    }
}

namespace SciChart.Charting.Numerics.TickProviders
{
    public interface ITickProvider
    {
    }

    public abstract class TickProvider<T> : ITickProvider where T : IComparable
    {
        public abstract IList<T> GetMajorTicks(Visuals.Axes.IAxisParams axis);
        public abstract IList<T> GetMinorTicks(Visuals.Axes.IAxisParams axis);
    }

    /// <summary>Ticks evenly spread over the visible range.</summary>
    public class NumericTickProvider : TickProvider<double>
    {
        /// <summary>
        /// Majors split the visible range into 10 equal steps and minors into 50, both ends
        /// included, whatever MajorDelta, MinorDelta or MaxAutoTicks say; the library instead picks
        /// rounded steps from the axis's deltas. For a range of 0 to 5 the majors are 0, 0.5, ...,
        /// 5, which is 11 ticks.
        /// </summary>
        public override IList<double> GetMajorTicks(Visuals.Axes.IAxisParams axis) => Spread(axis, 10);
        public override IList<double> GetMinorTicks(Visuals.Axes.IAxisParams axis) => Spread(axis, 50);

        private static IList<double> Spread(Visuals.Axes.IAxisParams axis, int count)
        {
            // A visible range that is not a DoubleRange makes this cast throw
            // InvalidCastException.
            var range = (DoubleRange)axis.VisibleRange;
            var ticks = new double[count + 1];
            for (int i = 0; i <= count; i++)
                ticks[i] = range.Min + range.Diff * i / count;
            return ticks;
        }
    }
}
