// Stand-in for CustomWPFColorPicker's colour picker view, written for this program: it holds the chosen colour and draws it as a swatch.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CustomWPFColorPicker
{
    /// <summary>A colour picker; CurrentColor is the chosen colour.</summary>
    public class ColorPickerControlView : UserControl
    {
        public static readonly DependencyProperty CurrentColorProperty = DependencyProperty.Register(nameof(CurrentColor), typeof(SolidColorBrush), typeof(ColorPickerControlView),
            new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ColorPickerControlView)d).Background = (Brush)e.NewValue));

        public SolidColorBrush CurrentColor { get => (SolidColorBrush)GetValue(CurrentColorProperty); set => SetValue(CurrentColorProperty, value); }
    }
}

namespace CustomWPFColorPicker.UI.ViewModels
{
    /// <summary>The picker's view model; here so that the namespace the code imports exists.</summary>
    public class ColorPickerViewModel
    {
        public SolidColorBrush CurrentColor { get; set; }
    }
}
