[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.norvazo.com/prolink", "ProLink.Core.UI")]

namespace ProLink.Core.UI
{
    using System.Windows;
    using System.Windows.Controls;
    using ProLink.Core;

    /// <summary>
    /// The XAML's ProLink:Localize.LocalizationKey: labels a text block (Text) or a button or other content
    /// control (Content) with the language string of the key, from the resource provider the start sets
    /// (DeviceIdentity.stringProvider).
    /// </summary>
    public static class Localize
    {
        public static readonly DependencyProperty LocalizationKeyProperty = DependencyProperty.RegisterAttached(
            "LocalizationKey", typeof(string), typeof(Localize), new PropertyMetadata(null, OnLocalizationKeyChanged));

        public static string GetLocalizationKey(DependencyObject element)
        {
            return (string)element.GetValue(LocalizationKeyProperty);
        }

        public static void SetLocalizationKey(DependencyObject element, string value)
        {
            element.SetValue(LocalizationKeyProperty, value);
        }

        private static void OnLocalizationKeyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            IResourceProvider provider = DeviceIdentity.stringProvider;
            string key = e.NewValue as string;
            if (provider == null || key == null)
            {
                return;
            }

            string text = provider.GetString(key);
            if (element is TextBlock textBlock)
            {
                textBlock.Text = text;
            }
            else if (element is ContentControl contentControl)
            {
                contentControl.Content = text;
            }
        }
    }
}
