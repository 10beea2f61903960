/*
 * Value converters for WPF bindings: one turns a double into a transform that shifts an element
 * vertically, one turns a Color into a radial gradient brush, one maps a bool to Visibility and
 * back, and one joins validation error messages into a single text. None of them keeps state
 * between calls except the FalseEquivalent setting. Only BoolToVisibilityConverter implements
 * ConvertBack; the others throw if a binding tries to convert back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Globalization;

namespace ProLink.Controls
{
    public class RangeIndicatorLightPositionConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value becomes 0, so the element is not shifted; any non-null value must be a
            // boxed double, or the cast throws.
            var val = 0.0;
            if (value != null)
                val = (double)value;

            // The group holds a RotateTransform with its default angle of 0 first, then the
            // translation. For example, 12.5 moves the element 12.5 units down.
            TransformGroup transforms = new TransformGroup();
            RotateTransform transform1 = new RotateTransform();
            TranslateTransform transform2 = new TranslateTransform();
            transform2.Y = val;
            transforms.Children.Add(transform1);
            transforms.Children.Add(transform2);
            return transforms;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    public class BackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed Color is accepted; null or any other type makes the unboxing throw.
            var color = (System.Windows.Media.Color)value;
            var brush = new RadialGradientBrush();
            // The given color sits at offset 0.982, near the rim. The grey stop keeps the default
            // offset of 0, so the brush fades from grey at the centre to the bound color at the
            // edge.
            var gStop = new GradientStop();
            gStop.Offset = 0.982;
            gStop.Color = color;
            var gStop2 = new GradientStop();
            gStop2.Color = Color.FromArgb(255, 175, 178, 176);
            brush.GradientStops.Add(gStop);
            brush.GradientStops.Add(gStop2);
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibilityConverter : IValueConverter
    {
        public BoolToVisibilityConverter()
        {
            // Collapsed by default; set it to Hidden so that false keeps the element's layout
            // space.
            FalseEquivalent = Visibility.Collapsed;
        }
        public Visibility FalseEquivalent { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast accepts null or a bool, and null is treated as false. Only a parameter that
            // is a boxed bool true inverts the value; a string parameter or any other type leaves
            // it as is. Inverting null stays null, so the result is still FalseEquivalent.
            bool? val = (bool?)value;
            if (parameter is bool && (bool)parameter)
            {
                val = !val;
            }
            return val.GetValueOrDefault() ? Visibility.Visible : FalseEquivalent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter and FalseEquivalent are ignored here. Visible gives true, and Hidden
            // and Collapsed both give false.
            var result = (Visibility)value;
            if (result == Visibility.Hidden)
                result = Visibility.Collapsed;

            return result == Visibility.Visible;
        }
    }

    /// <summary>
    /// Joins the validation error messages into one text.
    /// </summary>
    public class ErrorsToMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            StringBuilder sb = new StringBuilder();
            // Any value other than a ReadOnlyCollection of ValidationError gives an empty string.
            // Errors with null content are skipped, and every message ends with a line break,
            // including the last one.
            var valErrors = value as ReadOnlyCollection<ValidationError>;
            if (valErrors != null)
            {
                foreach (var error in valErrors.Where(e => e.ErrorContent != null))
                    sb.AppendLine(error.ErrorContent.ToString());
            }
            return sb.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
