/*
 * Two one-way WPF converters that turn bound values into display text through ResourceProvider,
 * which must be set before the first conversion.
 */
using System;
using System.Text;
using System.Windows.Data;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class ResultConverter : IValueConverter
    {
        public IResourceProvider ResourceProvider { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // value must be a boxed bool: false gives "Fail" and true gives "Pass". A null or
            // non-bool value throws on the cast.
            if ((bool)value == false)
                return ResourceProvider.GetString("Fail");
            else
                return ResourceProvider.GetString("Pass");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class TestNameConverter : IValueConverter
    {
        public IResourceProvider ResourceProvider { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
         
            // Non-empty text is shown as is, so 0 gives "0". Null or "" gives the "notentered"
            // resource.
            if (value != null && !string.IsNullOrEmpty(value.ToString()))
                return value.ToString();
            else
                return ResourceProvider.GetString("notentered");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
