/*
 * Provides a search box whose key presses and menu picks query an ISearchService and show up to 20
 * matching rows in a popup grid, plus a menu for recent searches, the search scope and an options
 * dialog. The scope is read from ProLinkSettings.Search.SearchType: "0" searches only the device
 * held in the device property, and any other value searches without a device. The string provider
 * is fetched from SearchService when it is first needed and re-fetched whenever the menu opens, so
 * SearchService must be set before the user types or clicks the menu.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

using Unity;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Client.Connection;
using ProLink.Core.Common;
using ProLink.Core.UI;
using ProLink.StringProvider;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for SearchControl.xaml
    /// </summary>
    public partial class SearchControl : UserControl
    {
        /// <summary>
        /// Only used to resolve IConnectionService when a result link is clicked.
        /// </summary>
        public IUnityContainer _container;
        private DataTable searchTable;
        public ISearchService SearchService { get; set; }
        public IResourceProvider _stringProvider;
        public IDevice _CurrentActivedevice;
       
        /// <summary>
        /// Passed to the search only when SearchType is "0".
        /// </summary>
        public ClientNDDADevice device {get;set;}

        public SearchControl()
        {
            InitializeComponent();
            txtsearch.KeyUp += txtsearch_KeyUp;
            searchAllDevicesMenuItem.Click += searchAllDevicesMenuItem_Click;
            RecentSearches.Click += RecentSearch_Click;
            SearchOptions.Click += SearchOption_Click;
        }

        /// <summary>
        /// Relabels the control when the language changes; the handler is attached in
        /// txtsearch_KeyUp.
        /// </summary>
        void _stringProvider_LanguageChanged(string culture)
        {
            ApplyLabel();
        }
        
        public void ApplyLabel()
        {
            RecentSearches.Header = _stringProvider.GetString("RecentSearchesText");
            RecentSearches.Tag = "RecentSearchesText";

            searchAllDevicesMenuItem.Header = _stringProvider.GetString("SearchAllDevices");

            SearchOptions.Header = _stringProvider.GetString("SearchOptionsText");

            DeviceHeader.Header = _stringProvider.GetString("Device");
            DataItemHeader.Header = _stringProvider.GetString("DataItemName");
            TargetHeader.Header = _stringProvider.GetString("Target");
        }

        /// <summary>
        /// Trims the text and searches when the raw text is not blank or when Return is pressed, so
        /// Return on a blank box still searches for an empty string.
        /// </summary>
        private void txtsearch_KeyUp(object sender, KeyEventArgs e)
        {
            string searchText = txtsearch.Text.Trim();
            // Fetches the provider on the first key-up because the constructor cannot reach
            // SearchService, which is assigned after construction.
            if (_stringProvider == null)
            {
                _stringProvider = SearchService.GetResourceProvider();
                ApplyLabel();
            }
            if (!String.IsNullOrWhiteSpace(txtsearch.Text) || (e.Key == Key.Return))
            {
                if (ProLinkSettings.Search.SearchType == "0")
                {
                    searchTable = SearchService.Search(searchText, 20, device);
                }
                else
                {
                    searchTable = SearchService.Search(searchText, 20);
                }
                
                // Check if we have any data
                if (searchTable.Rows.Count == 0)
                {
                    pupSearchResults.IsOpen = false;
                    return;
                }

                // Update results
                datagrid.ItemsSource = searchTable.DefaultView;
                pupSearchResults.PlacementTarget = txtsearch;
                pupSearchResults.IsOpen = true;
            }
            else
            {
                pupSearchResults.IsOpen = false;
            }
            // This is reached on every key-up that does not hit the empty-result return.
            _stringProvider.LanguageChanged += new LanguageChangedDelegate(_stringProvider_LanguageChanged);
        }

        private void RecentSearch_Click(object sender, EventArgs e)
        {
            //Do Nothing
        }

        /// <summary>
        /// Stores the scope as the literal "1" or "0", because these literals are what the search
        /// code compares against. Checked means all connected devices and unchecked means the most
        /// recently focused device.
        /// </summary>
        private void searchAllDevicesMenuItem_Click(object sender, EventArgs e)
        {
            MenuItem clickItem=sender as MenuItem;
            if (clickItem.IsChecked)
            {
                ProLinkSettings.Search.SearchType = SearchType.ConnectedDevice.ToString();
                ProLinkSettings.Search.SearchType = "1"; //SearchType = ConnectedDevice
            }
            else
            {
                ProLinkSettings.Search.SearchType = Convert.ToString(SearchType.RecentFocusedDevice);
                ProLinkSettings.Search.SearchType = "0"; //SearchType = RecentFocusedDevice
            }
        }

        /// <summary>
        /// For each selected result row, this opens the row's widget on its device, then records
        /// the row's data item label as a recent search and puts it in the search box. The
        /// recording happens even when no widget is launched.
        /// </summary>
        public void OnHyperlinkClick(object sender, RoutedEventArgs e)
        {
            foreach (object item in datagrid.SelectedItems)
            {
                DataRowView drv = item as DataRowView;
                if(drv != null)
                {
                    string DeviceId = drv["DeviceID"] as string;
                    string widgetName = drv["WidgetName"] as string;
                    string dataitem = drv["DataItemLabel"] as string;

                    IConnectionService connectService = _container.Resolve<IConnectionService>();
                    if (connectService != null)
                    {
                        _CurrentActivedevice = connectService.GetDevice(DeviceId);

                        ClientNDDADevice NDDAdevice = _CurrentActivedevice as ClientNDDADevice;
                        if (NDDAdevice != null)
                        {
                            // The widget is launched only if the device has a definition for it
                            // whose Target is not "SideWidget", and only if the device is also a
                            // DeviceUI.
                            WidgetDefinition widgetDef = NDDAdevice.DeviceConfiguration.GetWidgetDefinition(widgetName);

                            if ((widgetDef!=null) &&  (widgetDef.Target != "SideWidget"))
                            {
                                IDeviceUI deviceui = _CurrentActivedevice as DeviceUI;
                                if (deviceui != null)
                                {
                                    deviceui.LaunchUseCase(widgetName);
                                }
                            }
                        }
                    }

                    ProLinkSettings.Search.AddRecentSearch(dataitem);
                    txtsearch.Text = dataitem;
                }
            }
        }

        /// <summary>
        /// Re-fetches the provider and relabels each time before opening, so the menu shows the
        /// current language.
        /// </summary>
        public void TheMenu_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
           _stringProvider = SearchService.GetResourceProvider();
           ApplyLabel();
           TheMenu.IsOpen = true;
        }

        /// <summary>
        /// Clicks from submenu items bubble up to here. The header item tagged "RecentSearchesText"
        /// is ignored, and any other item's header is put in the box and searched like typed text,
        /// but without the Return case or the language subscription.
        /// </summary>
        private void TheMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = e.OriginalSource as MenuItem;
            if(item != null && item.Tag!=null &&item.Tag.ToString() == "RecentSearchesText")
            {
                return;
            }
            if (item!=null)
            {
                txtsearch.Text = item.Header.ToString();
                string searchText = txtsearch.Text.Trim();
                if (!String.IsNullOrWhiteSpace(txtsearch.Text))
                {
                    if (ProLinkSettings.Search.SearchType == "0")
                    {
                        searchTable = SearchService.Search(searchText, 20, device);
                    }
                    else
                    {
                        searchTable = SearchService.Search(searchText, 20);
                    }
                
                    // Check if we have any data
                    if (searchTable.Rows.Count == 0)
                    {
                        pupSearchResults.IsOpen = false;
                        return;
                    }

                    // Update results
                    datagrid.ItemsSource = searchTable.DefaultView;
                    pupSearchResults.PlacementTarget = txtsearch;
                    pupSearchResults.IsOpen = true;
                }
                else
                {
                    pupSearchResults.IsOpen = false;
                }
            
            }
        }

        /// <summary>
        /// SetSearchOptions must run before ShowDialog so the dialog gets its labels and current
        /// values. If the provider is not a ResourceProvider, the dialog gets null, and its label
        /// step then fails inside its own try block.
        /// </summary>
        private void SearchOption_Click(object sender, RoutedEventArgs e)
        {
            SearchOptions_Search SearchWindow = new SearchOptions_Search();
            SearchWindow._stringProvider = _stringProvider as ResourceProvider;
            SearchWindow.SetSearchOptions();
            SearchWindow.ShowDialog();
        }



        /// <summary>
        /// Rebuilds the recent list each time the submenu opens, removing every empty entry. It
        /// also syncs the check mark with the stored scope, where "1" means all devices.
        /// </summary>
        private void TheMenu_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            List<string> RecentSearchesList = ProLinkSettings.Search.GetRecentSearches().ToList();

            while(RecentSearchesList.Contains(string.Empty))
            {
                RecentSearchesList.Remove(string.Empty);
            }
            RecentSearches.ItemsSource = RecentSearchesList;

            if (ProLinkSettings.Search.SearchType == "1")
                searchAllDevicesMenuItem.IsChecked = true;
            else
                searchAllDevicesMenuItem.IsChecked = false;

        }

        
    }
}
