/*
 * Defines an attached Icon property of type ImageSource, defaulting to null. Any UIElement can
 * carry it, and it is read and written through the static GetIcon and SetIcon pair that XAML
 * attached-property syntax uses.
 */
using System.Windows;
using System.Windows.Media;

namespace ProLink.Controls
{
    static class ControlEx
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.RegisterAttached("Icon",
            typeof(ImageSource), typeof(ControlEx), new PropertyMetadata(null));
        public static void SetIcon(UIElement element, ImageSource value)
        {
            element.SetValue(IconProperty, value);
        }
        public static ImageSource GetIcon(UIElement element)
        {
            return (ImageSource)element.GetValue(IconProperty);
        }
    }
}
