/*
 * A WPF control that collects a name, a device version and a set of features for a new offline
 * device, checks them, and passes them to an OfflineDeviceViewModel. Initialize must run before
 * any handler, because it sets the container services, the data-service client and the DataContext
 * that the handlers use. Connect rejects a blank name or one already used by an offline device on
 * the data service. It then packs the selected features into a bitmask and calls NewConnection.
 * Cancel calls StopConnection, and key-up hides the empty-name error once text appears.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Unity;
using ProLink.Core;
using ProLink.Core.Client.Connection;
using System.Configuration;
using ProLink.MessageBox;
using System.Windows.Input;
using ProLink.Controls;
using System.Data.Services.Client;
using ProLink.DataEntityLibrary;

namespace Connection.Offline
{
    /// <summary>
    /// Interaction logic for OfflineConfigurationView.xaml
    /// </summary>
    public partial class OfflineConfigurationView : UserControl
    {
        #region Instance/Private

        IResourceProvider _ResourceProvider;
        IConnectionService _ConnectionService;
        IUnityContainer _Container;
        ProLinkDBEntitiesService _ProLinkDB;
        #endregion Instance/Private


        #region Public
        public OfflineDeviceViewModel ViewModel { get; set; }
        #endregion Public

        #region Construction/Initialization

        public OfflineConfigurationView()
        {
            InitializeComponent();
        }

        internal void Initialize(IUnityContainer unityContainer)
        {
            _Container = unityContainer;
            ViewModel = new OfflineDeviceViewModel(_Container);

            _ResourceProvider = this._Container.Resolve<IResourceProvider>();
            _ConnectionService = this._Container.Resolve<IConnectionService>();
            // The Uri constructor throws if the ServiceUrl app setting is missing, so
            // initialization stops here.
            var serviceUri = new Uri(ConfigurationSettings.AppSettings["ServiceUrl"]);
            _ProLinkDB = new ProLinkDBEntitiesService(serviceUri);
            // ReplaceOnUpdate makes updates send the whole entity, and AppendOnly leaves entities
            // already tracked by this context unchanged when a query returns them again.
            _ProLinkDB.SaveChangesDefaultOptions = SaveChangesOptions.ReplaceOnUpdate;
            _ProLinkDB.MergeOption = MergeOption.AppendOnly;
            this.DataContext = ViewModel;
            ApplyLabels();
        }
        #endregion Construction/Initialization

        private void ApplyLabels()
        {
            //view labels
            txtblkName.Text = this._ResourceProvider.GetString("Name");
            txtString.Text = this._ResourceProvider.GetString("EnterConfigName");
            txtblkSelectDevice.Text = this._ResourceProvider.GetString("SelectDevice");
            txtblkSelectVersion.Text = this._ResourceProvider.GetString("SelectVersion");
            txtblkFeatures.Text = this._ResourceProvider.GetString("DeviceFeatures");            
            btnConnect.Content = this._ResourceProvider.GetString("Connect");
            btnCancel.Content = this._ResourceProvider.GetString("Cancel");
            txtTimeRemaining.Text = this._ResourceProvider.GetString("TimeRemaining");
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(txtFileName.Text))
            {
                // When the service exposes no OfflineDevices set, the duplicate-name check is
                // skipped and the connection goes ahead.
                if (_ProLinkDB.OfflineDevices != null)
                {
                    try
                    {
                        // SingleOrDefault gives null when no device has this name. Any exception
                        // from the query shows the SQLServerNotStarted message and stops the
                        // connect.
                        OfflineDevice offlineDevice = _ProLinkDB.OfflineDevices.Where(p => p.Name == txtFileName.Text).SingleOrDefault();

                        if (offlineDevice != null)
                        {
                            ProlinkMessageBox.Show(_ResourceProvider.GetString("FileNameExist"), _ResourceProvider.GetString("PLIII"));
                            return;
                        }
                    }
                    catch (Exception )
                    {
                        ProlinkMessageBox.Show(_ResourceProvider.GetString("SQLServerNotStarted"));
                        return;
                    }
                }

                ViewModel.FileName = txtFileName.Text.Trim();

                ViewModel.SelectedDeviceVersion = Convert.ToInt32(Convert.ToDouble(cmbSelectVersion.SelectedItem) * 10);

                // Each selected feature's code is ORed into one key, so codes 0x01 and 0x04 give
                // 0x05, and no selection gives 0.
                int featureKey = 0x00;
                foreach (FeatureKeyItem featureKeyItem in lstDeviceFeatures.SelectedItems)
                {
                    featureKey |= featureKeyItem.Code;
                }

                ViewModel.FeatureKey = featureKey;
                ViewModel.NewConnection();
            }
            else
            {
                ViewModel.ErrorControl = Visibility.Visible;
                lblmsg.Content = this._ResourceProvider.GetString("FileNameEmpty");
            }
        }

        private void txtString_KeyUp(object sender, KeyEventArgs e)
        {
            // The error is only cleared here, never shown, so deleting the text leaves the state
            // unchanged until Connect is pressed.
            if (!string.IsNullOrWhiteSpace(txtFileName.Text))
            {
                lblmsg.Content = string.Empty;
                ViewModel.ErrorControl = Visibility.Collapsed;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.StopConnection();
        }

    }
}
