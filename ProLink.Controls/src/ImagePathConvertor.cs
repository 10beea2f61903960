/*
 * Turns a bound value's string form into a full path via ProLinkPath.GetAbsoultePath for one-way
 * bindings, and returns null for a null value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ProLink.Core.Util;

namespace ProLink.Controls
{
    public class ImagePathConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                return ProLinkPath.GetAbsoultePath(value.ToString());
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting from the view back to the source is refused, so bindings that use this
            // converter must stay one-way.
            throw new NotSupportedException();
        }
    }
}
