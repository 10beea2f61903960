namespace ProLink.Controls
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using ProLink.Core;

    /// <summary>
    /// Shows a stored test name (a resource key) in the current language; without a resource provider the
    /// name is shown as stored.
    /// </summary>
    public class TestNameConverter : IValueConverter
    {
        public IResourceProvider ResourceProvider { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string name = value as string;
            if (string.IsNullOrEmpty(name) || ResourceProvider == null)
                return value;
            return ResourceProvider.GetString(name);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
