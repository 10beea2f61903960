using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ProLink.Controls
{
    /// <summary>
    /// Indents a TreeViewItem by its depth. It is bound to the item container itself, not to the
    /// item's data.
    /// </summary>
    public class TreeViewMarginConverter : IValueConverter
    {
        /// <summary>
        /// Length of each element. This will be increased by the element's depth.
        /// </summary>
        public double Length { get; set; }

        /// <summary>
        /// The convert method just returns a new Thickness structure where the length is set by the element's depth and the "Length" property.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TreeViewItem item = value as TreeViewItem;
            if (item == null)
            {
                return new Thickness(0);
            }
            // With Length 19, an item two levels below the root gets a left margin of 38, and a
            // top-level item gets 0.
            return new Thickness(Length * item.GetDepth(), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a binding that writes back gets no value.
            return DependencyProperty.UnsetValue;
        }
    }

    public static class TreeViewItemExtensions
    {
        /// <summary>
        /// Determines the depth fo an element within the TreeView
        /// </summary>
        public static int GetDepth(this TreeViewItem item)
        {
            TreeViewItem parent;
            if ((parent = GetParent(item)) != null)
            {
                return GetDepth(parent) + 1;
            }
            return 0;
        }

        private static TreeViewItem GetParent(TreeViewItem item)
        {
            DependencyObject parent = (item == null) ? null : VisualTreeHelper.GetParent(item);
            // Walks up past template parts and panels. It stops at the TreeView, so a top-level
            // item has no parent item and a depth of 0.
            while (parent != null && !(parent is TreeViewItem || parent is TreeView))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as TreeViewItem;
        }
    }

}
