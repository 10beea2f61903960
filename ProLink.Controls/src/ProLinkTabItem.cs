/*
 * Extends the WPF tab item with a boolean IsHot dependency property, which can be set, bound or
 * styled like any other and defaults to false.
 */
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Controls
{
    public class ProLinkTabItem : TabItem
    {
        public static readonly DependencyProperty IsHotProperty = DependencyProperty.Register("IsHot", typeof(bool), typeof(ProLinkTabItem), null);

        public bool IsHot
        {
            get { return (bool)GetValue(IsHotProperty); }
            set { SetValue(IsHotProperty, value); }
        }
    }
}
