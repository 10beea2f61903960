/*
 * Lists offline device records held by a WCF Data Services (OData) endpoint and lets the user open
 * or delete the selected records. Initialize must run first. It resolves services from the
 * container and builds the data service context from the ServiceUrl app setting. It then sets the
 * view model as DataContext, loads every OfflineDevices record into an observable collection bound
 * to the list, and prepares a paged query of up to MAX_COUNT records. Opening, by double-click or
 * the Open button, turns each device into a settings string and passes the list to the view
 * model's ConnectDevices. Deleting calls a service operation for each selected record, then
 * removes those records from the bound collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using ProLink.DataEntityLibrary;

using ProLink.Core;
using Unity;

using ProLink.Controls;

using System.Collections.ObjectModel;
using System.Data.Services.Client;
using System.Configuration;

using log4net;
using ProLink.MessageBox;

using ProLink.Core.Client.Connection;
using Connection.View;


namespace Connection.Offline
{
    /// <summary>
    /// Interaction logic for OfflineConfigurationListView.xaml
    /// </summary>
    public partial class OfflineConfigurationListView : UserControl
    {
        /// <summary>
        /// Static, so one logger is shared by every instance of this view.
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(typeof(OfflineConfigurationListView));

        /// <summary>
        /// Page size for RefreshData; the page offset moves in steps of this value, for example 0,
        /// 9, 18.
        /// </summary>
        const int MAX_COUNT = 9;
        #region Variables

        IResourceProvider _ResourceProvider;
        ProLink.Core.Client.Connection.IConnectionService _ConnectionService;
        IUnityContainer _Container;

        /// <summary>
        /// Created in Initialize; the full list, the paged query and every delete request all go
        /// through this one context.
        /// </summary>
        ProLinkDBEntitiesService _ProLinkDB;

        /// <summary>
        /// Created from _ProLinkDB in Initialize, so paging can only run after Initialize.
        /// </summary>
        DataServiceQuery<OfflineDevice> logDataQuery;

        /// <summary>
        /// Zero-based index of the first record of the current page.
        /// </summary>
        int _CurrentPostion = 0;
        List<OfflineDevice> _CurrentLogDataList;

        OfflineDeviceViewModel ViewModel;

        /// <summary>
        /// Replaced by RefreshList on each call; btnDelete_Click removes items from it, and the
        /// ListView updates through the collection's change notifications.
        /// </summary>
        ObservableCollection<OfflineDevice> _DeviceCollection;

        
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public OfflineConfigurationListView()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The order matters. _ProLinkDB must exist before RefreshList and CreateQuery use it, and
        /// _ResourceProvider must be resolved before ApplyLabels.
        /// </summary>
        public void Initialize(IUnityContainer container)
        {
            _Container = container;

            ViewModel = new OfflineDeviceViewModel(_Container);
            _ResourceProvider = container.Resolve<IResourceProvider>();
            _ConnectionService = container.Resolve<IConnectionService>();
            // If the ServiceUrl setting is absent, the lookup yields null and the Uri constructor
            // throws.
            Uri ServiceBaseUrl = new Uri(ConfigurationSettings.AppSettings["ServiceUrl"]);
            _ProLinkDB = new ProLinkDBEntitiesService(ServiceBaseUrl);

            // ReplaceOnUpdate sends updates as full entity replacements, not merges. AppendOnly
            // keeps entities the context already tracks unchanged when later queries return them
            // again.
            _ProLinkDB.SaveChangesDefaultOptions = SaveChangesOptions.ReplaceOnUpdate;
            _ProLinkDB.MergeOption = MergeOption.AppendOnly;
            this.DataContext = ViewModel;
            RefreshList();
            
            logDataQuery = _ProLinkDB.CreateQuery<OfflineDevice>("OfflineDevices");

            ShowFirst();
            ApplyLabels();
        }

        private void ShowFirst()
        {
            _CurrentPostion = 0;
            RefreshData();
        }

        private void ShowNext()
        {
            _CurrentPostion = _CurrentPostion + MAX_COUNT;
            RefreshData();
        }
        private void ShowPrevious()
        {
            _CurrentPostion = _CurrentPostion - MAX_COUNT;
            RefreshData();
        }


        private void RefreshData()
        {
            // Skip and Take become $skip and $top on the request, and ToList sends it. For
            // example, offset 9 with MAX_COUNT 9 fetches records 10 through 18.
            _CurrentLogDataList = logDataQuery.Skip(_CurrentPostion).Take(MAX_COUNT).ToList();

            List<Connection.View.OfflineData> dataCollection = new List<Connection.View.OfflineData>();

            Connection.View.OfflineData _ViewData;
            foreach (OfflineDevice _Device in _CurrentLogDataList)
            {
                _ViewData = new Connection.View.OfflineData(_Device.Name, _Device.DeviceType, _Device.Version, _Device.Created, _Device.Updated);
                dataCollection.Add(_ViewData);
            }
        }

        public int SelectedDeviceTypeCode
        {
            get;
            set;
        }

        public int SelectedDeviceVersion
        {
            get;
            set;
        }

        #endregion

        private void lvOfflineRecords_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs before the null check, so the button panel is enabled on every selection
            // change, including one that leaves nothing selected.
            btnStackPanel.IsEnabled = true;

            ListView lv = sender as ListView;

            // With several rows selected, SelectedItem is the first selected one.
            OfflineDevice selectedDevice = lv.SelectedItem as OfflineDevice;

            if (selectedDevice != null)
            {
                // DeviceType and Version must hold integer text, because int.Parse throws
                // otherwise. When the selection is cleared, both properties keep their previous
                // values.
                SelectedDeviceTypeCode = int.Parse(selectedDevice.DeviceType);
                SelectedDeviceVersion = int.Parse(selectedDevice.Version);
            }
        }

        /// <summary>
        /// To connect the device on double click of an item
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event args</param>
        protected void HandleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Acts only when the sender is a ListViewItem holding an OfflineDevice; any other
                // sender does nothing.
                ListViewItem item = sender as ListViewItem;
                if (item != null)
                {
                    OfflineDevice device = item.Content as OfflineDevice;

                    if (device != null)
                    {
                        // Wraps the single device in a list so it goes through the same path as
                        // the Open button.
                        this.ConnectDevices(new List<OfflineDevice>() { device });
                    }
                }
            }
            catch (Exception ex)
            {

                log.Debug("Error occured while deleting the offline record", ex);
            }
        }

        /// <summary>
        /// Any exception while building the strings or inside the view model call is caught and
        /// logged at debug level. An empty device list still reaches the view model, as an empty
        /// settings list.
        /// </summary>
        protected void ConnectDevices(List<OfflineDevice> devices)
        {
            try
            {
                List<string> settings = new List<string>();
                string deviceSets;
                
                foreach (OfflineDevice device in devices )
                {
                    // Each device becomes one semicolon-separated key=value string, for example
                    // "CONNECTION_TYPE=galravio.offline.database;NAME=A;DEVICE_TYPE_CODE=5;VERSION=2;ESTIMATED_TIME=0;MODE=Open;PORT=FileSystem;".
                    deviceSets = string.Empty;

                    deviceSets += "CONNECTION_TYPE=galravio.offline.database;";
                    deviceSets += "NAME=" + device.Name + ";";
                    deviceSets += "DEVICE_TYPE_CODE=" + device.DeviceType + ";";
                    deviceSets += "VERSION=" + device.Version + ";";
                    deviceSets += "ESTIMATED_TIME=0;";
                    deviceSets += "MODE=Open;";
                    deviceSets += "PORT=FileSystem;";

                    settings.Add(deviceSets);
                }
                ViewModel.ConnectDevices(settings);
            }
            catch (Exception ex)
            {

                log.Debug("Error occured while deleting the offline record", ex);
            }
        }


        /// <summary>
        /// To connect to the device on click of open button
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event args</param>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            List<OfflineDevice> selectedDevices = new List<OfflineDevice>();

            // SelectedItems is copied into a typed list; every selected item must be an
            // OfflineDevice, or the cast in the foreach throws.
            foreach (OfflineDevice item in lvOfflineRecords.SelectedItems)
            {
                selectedDevices.Add(item);
            }
            this.ConnectDevices(selectedDevices);
        }

        /// <summary>
        /// To delete an item from ListView
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event args</param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Only a No answer returns early; any other result goes on to delete.
                MessageBoxResults result = ProlinkMessageBox.Show(_ResourceProvider.GetString("RowDelete"), _ResourceProvider.GetString("ProlinkIII"), MessageBoxButtons.YesNo);

                //If the result is no the report will not be deleted from local database
                if (result == MessageBoxResults.No)
                {
                    return;
                }
                try
                {
                    string relativeUri = string.Empty;
                    foreach (OfflineDevice item in lvOfflineRecords.SelectedItems)
                    {
                        // Each selected record gets its own service operation request, with its ID
                        // passed as a quoted string parameter.
                        relativeUri = string.Format("DeleteOfflineRecords?deviceId='{0}'", item.ID);

                        try
                        {
                            Uri uri = new Uri(relativeUri, UriKind.Relative);
                            var response = _ProLinkDB.Execute<Int32>(uri);
                        }
                        catch (DataServiceQueryException ex)
                        {
                            var response = ex.Response;
                        }
                    }
                    // The selection is copied first because removing items from the ItemsSource
                    // changes SelectedItems while it is being enumerated.
                    foreach (OfflineDevice item in lvOfflineRecords.SelectedItems.Cast<OfflineDevice>().ToList())
                    {
                        if (_DeviceCollection.Contains(item))
                        {
                            _DeviceCollection.Remove(item);
                        }
                    }
                }
                catch (Exception ex)
                {

                    log.Error("Error while deleting the offline record", ex);
                }
                // Runs even when the inner catch swallowed an error, so the panel is disabled
                // after any confirmed delete attempt.
                btnStackPanel.IsEnabled = false;
            }
            catch (Exception ex)
            {

                log.Debug("Error occured while deleting the offline record", ex);
            }
        }

        /// <summary>
        /// Donot save anything on cancel. Cancel has to stop the connection
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event args</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only stops the connection through the view model; no records are saved or
            // deleted.
            ViewModel.StopConnection();
        }

        /// <summary>
        /// Labels for the UI elements in the user control
        /// </summary>
        private void ApplyLabels()
        {
            // Depends on _ResourceProvider, which is set in Initialize.
            btnCancel.Content = _ResourceProvider.GetString("Cancel");
            btnOpen.Content = _ResourceProvider.GetString("OfflineOpen");
            btnDelete.Content = _ResourceProvider.GetString("DeleteSelected");
            Col1.Header  = _ResourceProvider.GetString("Name");
            grdviewModified.Header = _ResourceProvider.GetString("Created");
            grdviewType.Header = _ResourceProvider.GetString("DeviceType");
            grdviewVersion.Header = _ResourceProvider.GetString("Version");
            txtTimeRemaining.Text = _ResourceProvider.GetString("TimeRemaining");
        }

        internal void RefreshList()
        {
            // Enumerating _ProLinkDB.OfflineDevices sends one query that returns every record, not
            // a single page. Assigning a new collection as ItemsSource replaces whatever the list
            // showed before.
            _DeviceCollection = new System.Collections.ObjectModel.ObservableCollection<OfflineDevice>();
            foreach (OfflineDevice item in _ProLinkDB.OfflineDevices)
            {
                _DeviceCollection.Add(item);
            }
            this.lvOfflineRecords.ItemsSource = _DeviceCollection;
        }
    }
}
