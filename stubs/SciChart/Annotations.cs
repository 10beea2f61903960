// Stand-in for SciChart's annotations (SciChart.Charting.Visuals.Annotations), written for this program: positions and looks are kept, nothing is drawn.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SciChart.Charting.Visuals.Annotations
{
    /// <summary>
    /// Each annotation setting is a WPF dependency property registered on the class that carries
    /// it, so XAML can set and bind it. The concrete annotations here add no behaviour to the
    /// properties they inherit.
    /// </summary>
    public enum AnnotationCoordinateMode { Absolute, Relative, RelativeX, RelativeY }

    public enum LabelPlacement { Auto, Axis, Left, Right, Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight }

    public enum HorizontalAnchorPoint { Left, Center, Right }

    public enum VerticalAnchorPoint { Top, Center, Bottom }

    public interface IAnnotation
    {
        IComparable X1 { get; set; }
        IComparable Y1 { get; set; }
        IComparable X2 { get; set; }
        IComparable Y2 { get; set; }
    }

    /// <summary>An annotation placed on the chart by data coordinates; it can hold content.</summary>
    public abstract class AnnotationBase : ContentControl, IAnnotation
    {
        public static readonly DependencyProperty X1Property = DependencyProperty.Register(nameof(X1), typeof(IComparable), typeof(AnnotationBase));
        public static readonly DependencyProperty Y1Property = DependencyProperty.Register(nameof(Y1), typeof(IComparable), typeof(AnnotationBase));
        public static readonly DependencyProperty X2Property = DependencyProperty.Register(nameof(X2), typeof(IComparable), typeof(AnnotationBase));
        public static readonly DependencyProperty Y2Property = DependencyProperty.Register(nameof(Y2), typeof(IComparable), typeof(AnnotationBase));
        public static readonly DependencyProperty CoordinateModeProperty = DependencyProperty.Register(nameof(CoordinateMode), typeof(AnnotationCoordinateMode), typeof(AnnotationBase));

        public IComparable X1 { get => (IComparable)GetValue(X1Property); set => SetValue(X1Property, value); }
        public IComparable Y1 { get => (IComparable)GetValue(Y1Property); set => SetValue(Y1Property, value); }
        public IComparable X2 { get => (IComparable)GetValue(X2Property); set => SetValue(X2Property, value); }
        public IComparable Y2 { get => (IComparable)GetValue(Y2Property); set => SetValue(Y2Property, value); }
        public AnnotationCoordinateMode CoordinateMode { get => (AnnotationCoordinateMode)GetValue(CoordinateModeProperty); set => SetValue(CoordinateModeProperty, value); }
    }

    public abstract class LineAnnotationBase : AnnotationBase
    {
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(nameof(Stroke), typeof(Brush), typeof(LineAnnotationBase));
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(LineAnnotationBase), new PropertyMetadata(1d));
        public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register(nameof(StrokeDashArray), typeof(DoubleCollection), typeof(LineAnnotationBase));

        public Brush Stroke { get => (Brush)GetValue(StrokeProperty); set => SetValue(StrokeProperty, value); }
        public double StrokeThickness { get => (double)GetValue(StrokeThicknessProperty); set => SetValue(StrokeThicknessProperty, value); }
        public DoubleCollection StrokeDashArray { get => (DoubleCollection)GetValue(StrokeDashArrayProperty); set => SetValue(StrokeDashArrayProperty, value); }
    }

    public abstract class LineAnnotationWithLabelsBase : LineAnnotationBase
    {
        public static readonly DependencyProperty ShowLabelProperty = DependencyProperty.Register(nameof(ShowLabel), typeof(bool), typeof(LineAnnotationWithLabelsBase));
        public static readonly DependencyProperty LabelPlacementProperty = DependencyProperty.Register(nameof(LabelPlacement), typeof(LabelPlacement), typeof(LineAnnotationWithLabelsBase));
        public static readonly DependencyProperty LabelValueProperty = DependencyProperty.Register(nameof(LabelValue), typeof(object), typeof(LineAnnotationWithLabelsBase));

        public bool ShowLabel { get => (bool)GetValue(ShowLabelProperty); set => SetValue(ShowLabelProperty, value); }
        public LabelPlacement LabelPlacement { get => (LabelPlacement)GetValue(LabelPlacementProperty); set => SetValue(LabelPlacementProperty, value); }
        public object LabelValue { get => GetValue(LabelValueProperty); set => SetValue(LabelValueProperty, value); }
    }

    public class HorizontalLineAnnotation : LineAnnotationWithLabelsBase { }

    public class VerticalLineAnnotation : LineAnnotationWithLabelsBase { }

    public class BoxAnnotation : AnnotationBase { }

    public abstract class AnchorPointAnnotation : AnnotationBase
    {
        public static readonly DependencyProperty HorizontalAnchorPointProperty = DependencyProperty.Register(nameof(HorizontalAnchorPoint), typeof(HorizontalAnchorPoint), typeof(AnchorPointAnnotation));
        public static readonly DependencyProperty VerticalAnchorPointProperty = DependencyProperty.Register(nameof(VerticalAnchorPoint), typeof(VerticalAnchorPoint), typeof(AnchorPointAnnotation));

        public HorizontalAnchorPoint HorizontalAnchorPoint { get => (HorizontalAnchorPoint)GetValue(HorizontalAnchorPointProperty); set => SetValue(HorizontalAnchorPointProperty, value); }
        public VerticalAnchorPoint VerticalAnchorPoint { get => (VerticalAnchorPoint)GetValue(VerticalAnchorPointProperty); set => SetValue(VerticalAnchorPointProperty, value); }
    }

    /// <summary>An annotation whose look is its content (a derived class's XAML).</summary>
    public class CustomAnnotation : AnchorPointAnnotation { }

    public class AnnotationCollection : ObservableCollection<IAnnotation> { }
}
