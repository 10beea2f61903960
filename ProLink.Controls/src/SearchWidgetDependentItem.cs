/*
 * A data control that closes itself once it is unloaded. Initialize subscribes the Unloaded
 * handler, and that handler calls Close, which only defers to the base implementation; without
 * Initialize the control never closes itself this way.
 */
using System.Windows;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using MahApps.Metro.Controls;

namespace ProLink.Controls
{
    class SearchWidgetDependentItem : ProLinkDataControl
    {
        public SearchWidgetDependentItem()
        {
        }

        public override void Initialize()
        {
            this.Unloaded += new RoutedEventHandler(SearchWidgetDependentItem_Unloaded);
        }

        void SearchWidgetDependentItem_Unloaded(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public override void Close()
        {
            base.Close();
        }
    }
}
