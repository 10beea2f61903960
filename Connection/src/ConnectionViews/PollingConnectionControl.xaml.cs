/*
 * Drives a user control that scans an IP address range for devices and connects to the ones the
 * user picks. Initialize must run after Container is set. It resolves the string provider, loads
 * the last poll range from ProLinkSettings into the two address fields and applies localized
 * labels. Poll pushes the range into the shared Model and saves it to the settings. Connect passes
 * the selected found devices to Model, while Stop and Cancel end polling or the polled connect.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Net;
using ProLink.Core;
using Unity;
using System.Collections.Generic;
using System.Windows.Threading;
using Connection.ConnectionViews.ConnectionModels;
using Microsoft.Practices.Composite.Events;
using Connection.View;
using Microsoft.Win32;
using ProLink.MessageBox;
namespace Connection.ConnectionViews
{
    public partial class PollingConnectionControl : UserControl
    {
       

        /// <summary>
        /// Resolved from Container in Initialize and null until then, so ApplyLabels must not run
        /// earlier.
        /// </summary>
        private IResourceProvider _StringProvider;

        public IUnityContainer Container
        {
            get;
            set;
        }

        public PollingConnectionControl()
        {
            InitializeComponent();
            // Both constructors hook this, so leaving the visual tree stops Model's polling and
            // connection work.
            this.Unloaded += new RoutedEventHandler(PollingConnectionControl_Unloaded);
        }

        private void PollingConnectionControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Model != null)
                {
                    // Stops polling, then the connection, then polled connecting. Any exception is
                    // swallowed so that unloading cannot fail on Model errors.
                    Model.StopPoll();
                    Model.StopConnection();
                    Model.StopPollConnect();
                }
            }
            catch (Exception)
            {
            }
        }

        public PollingConnectionControl(IUnityContainer unityContainer, IEventAggregator eventAggregator)
        {
            InitializeComponent();
            this.Unloaded += new RoutedEventHandler(PollingConnectionControl_Unloaded);
        }

        private void ApplyLabels()
        {
            this.txtRange.Text = this._StringProvider.GetString("Setpollrange");
            this.txtStartipRange.Text = this._StringProvider.GetString("StartIPRange");
            this.txtEndipRange.Text = this._StringProvider.GetString("EndIPRange");
            this.lblDeviceFound.Text = this._StringProvider.GetString("DevicesFound");
            this.chkSelectAll.Content = this._StringProvider.GetString("SelectDevices");
            this.btnPollConnect.Content = this._StringProvider.GetString("Connect");
            this.btnCancel.Content = this._StringProvider.GetString("Cancel");
            this.btnPoll.Content = this._StringProvider.GetString("Poll");
            this.btnPollStop.Content = this._StringProvider.GetString("PollStop");
            this.txtTimeRemaining.Text = this._StringProvider.GetString("TimeRemaining");
            this.txtPollTimeRemaining.Text = this._StringProvider.GetString("TimeRemaining");
        }

        internal void Initialize()
        {

            // Container must already be assigned, and the resolved provider feeds ApplyLabels
            // below.
            this._StringProvider = Container.Resolve<IResourceProvider>();

            try
            {

                // A missing or malformed saved address makes Parse throw. The catch then leaves
                // both fields as they were, and the labels are still applied.
                IPAddress _startIP = IPAddress.Parse(ProLinkSettings.Connection.PollStartIPAddress);
                IPAddress _endIP = IPAddress.Parse(ProLinkSettings.Connection.PollEndIPAddress);
                this.PollStartIPAddress.SetAddressBytes(_startIP.GetAddressBytes());
                this.PollEndIPAddress.SetAddressBytes(_endIP.GetAddressBytes());
            }
            catch (Exception)
            {

            }

            ApplyLabels();
        }

        private void btnPoll_Click(object sender, RoutedEventArgs e)
        {
            if (Model != null)
            {
                // The current field contents go into Model and into ProLinkSettings, so the next
                // Initialize restores this range.
                Model.StartIPAddress = this.PollStartIPAddress.ToString();
                Model.EndIPAddress = this.PollEndIPAddress.ToString();

                ProLinkSettings.Connection.PollStartIPAddress = Model.StartIPAddress;
                ProLinkSettings.Connection.PollEndIPAddress = Model.EndIPAddress;

                Model.PollDevice();
            }
        }

        /// <summary>
        /// Shared view model that does the polling and connecting, set by the owner. A null value
        /// makes Poll and Unloaded do nothing.
        /// </summary>
        public DeviceConnectionViewModel Model
        {
            get;
            set;
        }

        private void grdDeviceFound_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Connect stays hidden until at least one found device is selected. For example,
            // selecting two shows it, and clearing both hides it again.
            if (this.lstDeviceFound.SelectedItems.Count == 0)
            {
                this.stkPollConnectButton.Visibility = Visibility.Collapsed;
            }

            if (this.lstDeviceFound.SelectedItems.Count > 0)
            {
                this.stkPollConnectButton.Visibility = Visibility.Visible;
            }
        }

        private void btnPollConnect_Click(object sender, RoutedEventArgs e)
        {
            List<string> _DeviceAddressList = new List<string>();

            foreach (object item in this.lstDeviceFound.SelectedItems)
            {
                // Each selected item's ToString value is taken as the device address.
                _DeviceAddressList.Add(item.ToString());
            }

            // Model is called only when something is selected, so an empty selection sends
            // nothing.
            if (_DeviceAddressList.Count > 0)
            {
                this.Model.ConnectPolledDevices(_DeviceAddressList);
            }
        }

        private void btnPollStop_Click(object sender, RoutedEventArgs e)
        {
            Model.StopPoll();
        }

        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            this.lstDeviceFound.SelectAll();
        }

        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking clears the whole selection, including items picked by hand.
            this.lstDeviceFound.UnselectAll();
        }

        /// <summary>
        /// Only digits, commas and hyphens get through; any other typed text is marked handled and
        /// dropped.
        /// </summary>
        private void tbFileName_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // For example, "12,3-5" passes, while "a" or "." is blocked.
            if (!e.Text.All(c => char.IsDigit(c) || c == ',' || c == '-'))
            {
                e.Handled = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Ends only the polled connect, and leaves a running poll and any existing connection
            // as they are.
            Model.StopPollConnect();
        }
    }
}
