/*
 * Lets the user pick a device model, output type and converter, set port settings, and connect
 * directly or to devices chosen from a poll result. The constructor loads the configuration and
 * localizes labels. Loaded binds the view model and fills the model combo, which fills the
 * output-type combo, which builds terminal-image tabs whose hot spots pick a converter. Hot-spot
 * clicks and protocol changes apply default port settings and rebuild the converter texts. Each
 * connect stores a DeviceConnector with two attached handlers; cancel or completion detach them
 * and clear it, and a connected result closes the parent window.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Input;
using Connection.UserControls;
using log4net;
using Microsoft.Practices.Composite.Events;
using Unity;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client.Connection;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.Infrastructure;
using ProLink.MessageBox;

#endregion

namespace Connection.View
{
    /// <summary>
    ///     Interaction logic for CommunicationSettings.xaml
    /// </summary>
    public partial class CommunicationSettings
    {
        /// <summary>
        ///     The log.
        /// </summary>
        private static readonly ILog log =
            LogManager.GetLogger(typeof (CommunicationSettings));

        /// <summary>
        /// These indices are the positions the code expects in the Protocol combo.
        /// SetDefaultCommuncicationParams writes them to Protocol.SelectedIndex, while
        /// ComposeConnectionString and Protocol_SelectionChanged read the view model's
        /// ProtocolSelectedIndex against them, so both must follow the same ordering. For example,
        /// the third entry gives index 2, which is treated as the service port everywhere,
        /// including the Poll-button rule in the cancel and completion handlers.
        /// </summary>
        private const int PROTOCOL_MODBUS_RTU = 0;
        private const int PROTOCOL_MODBUS_ASCII = 1;
        private const int PROTOCOL_SERVICE_PORT = 2;
        private const int PROTOCOL_HART_RS485 = 3;
        private const int PROTOCOL_HART_BELL202 = 4;
        /// <summary>
        /// Only ComposeConnectionString has a case for this index; Protocol_SelectionChanged maps
        /// no hot-spot key to it, so selecting it applies no default settings.
        /// </summary>
        private const int PROTOCOL_ModbusTCP = 5;

        /// <summary>
        ///     The device communication view model.
        /// </summary>
        private DeviceCommunicationViewModel _DeviceCommunicationViewModel;

        /// <summary>
        ///     The section.
        /// </summary>
        private Section _section;

        /// <summary>
        ///     The _container.
        /// </summary>
        private IUnityContainer _container;

        /// <summary>
        ///     The _event aggregator.
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        ///     The configuration.
        /// </summary>
        private Configuration configuration;

        /// <summary>
        ///     The resource provider.
        /// </summary>
        private IResourceProvider resourceProvider;

        /// <summary>
        ///     The _ connection service.
        /// </summary>
        private IConnectionService _ConnectionService;

        /// <summary>
        ///     The _ parent view.
        /// </summary>
        private IGuidedConnection _ParentView;

        /// <summary>
        ///     The connector.
        /// </summary>
        private DeviceConnector connector;

        /// <summary>
        ///     The _ default protocol.
        /// </summary>
        private Dictionary<string, string> _DefaultProtocol;

        /// <summary>
        ///     Note The outputtype definition
        /// </summary>
        private DeviceOutputTypeDefinition outputTypeDefinition;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CommunicationSettings" /> class.
        /// </summary>
        /// <param name="container">
        ///     The container.
        /// </param>
        /// <param name="eventAggregator">
        ///     The event aggregator.
        /// </param>
        /// <param name="deviceCommunicationViewModel">
        ///     The device communication view model.
        /// </param>
        /// <param name="parentView">
        ///     The parent view.
        /// </param>
        public CommunicationSettings(IUnityContainer container,
                                     IEventAggregator eventAggregator,
                                     DeviceCommunicationViewModel
                                         deviceCommunicationViewModel,
                                     IGuidedConnection parentView)
        {
            // InitializeComponent has to run before ApplyLabels below, because the labels are
            // written straight into the named controls it creates.
            this.InitializeComponent();
            this._container = container;
            // The connection service comes from the same container that is later handed to each
            // DeviceConnector and HotSpotImageControl.
            this._ConnectionService = this._container.Resolve<IConnectionService>();
            this._eventAggregator = eventAggregator;
            this._ParentView = parentView;
            this._DeviceCommunicationViewModel = deviceCommunicationViewModel;
            this.configuration = new Configuration();
            // The configuration file is read once, synchronously, here. InitializeView,
            // FillModelCombo and the converter handlers then take the deviceInformationSection,
            // deviceTerminalImageSection and converterMapSection sections from this one instance.
            this.configuration.Load(ProLinkPath.GetAbsoultePath("Repositories/GuidedConfiguration.xml"));
            this.resourceProvider = this._container.Resolve<IResourceProvider>();
            // Labels are localized in the constructor, before the page is shown, and do not depend
            // on the view model.
            this.ApplyLabels();
            // Binding the view model and filling the combos waits for Loaded, when the visual tree
            // of the page exists.
            this.Loaded += this.CommunicationSettings_Loaded;
        }

        /// <summary>
        ///     The communication settings_ loaded.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void CommunicationSettings_Loaded(object sender, RoutedEventArgs e)
        {
            // Only dpConnectionView receives the view model as DataContext; the controls outside
            // it are driven from code in this class.
            this.dpConnectionView.DataContext = this._DeviceCommunicationViewModel;

            // need to set index to the port, when page is loaded.
            this._DeviceCommunicationViewModel.SerialPortName = this._DeviceCommunicationViewModel.Port;
            // From here on, every property change on the view model, whatever its name, refreshes
            // the device grid and may reset the Connect and Cancel buttons.
            this._DeviceCommunicationViewModel.PropertyChanged +=
                this.ConnectionViewModel_PropertyChanged;
            // InitializeView runs after the binding so that FillModelCombo can read the view
            // model's TransmitterClass.
            this.InitializeView();
        }

        /// <summary>
        ///     The apply labels.
        /// </summary>
        private void ApplyLabels()
        {
            // Each text comes from the resource provider under a fixed key. Address, Tag, Connect
            // and Cancel are assigned twice with the same keys, so the later assignments give the
            // same result.
            this.ProtocolTextBlock.Text = this.resourceProvider.GetString("Protocol");
            this.chkConverterTogglerRTS.Content = this.resourceProvider.GetString("ToggleRTS");
            this.BaudRate.Text = this.resourceProvider.GetString("BaudRate");
            this.Parity.Text = this.resourceProvider.GetString("Parity");
            this.StopBits.Text = this.resourceProvider.GetString("StopBits");
            this.txtMasterType.Text = this.resourceProvider.GetString("MasterType");
          
            this.rbAddress.Content = this.resourceProvider.GetString("Address");
            this.rbTag.Content = this.resourceProvider.GetString("Tag");
            this.btnConnect.Content = this.resourceProvider.GetString("Connect");
            this.btnCancel.Content = this.resourceProvider.GetString("Cancel");
            this.txtblkConnect.Text = this.resourceProvider.GetString("Connect");
            this.rbAddress.Content = this.resourceProvider.GetString("Address");
            this.rbTag.Content = this.resourceProvider.GetString("Tag");
            // The polling group's texts are set here as well, so the polling panel is already
            // localized whenever it becomes visible.
            this.txtblkViaPolling.Text = this.resourceProvider.GetString("ConnectViapolling");
            this.txtBlockRange.Text = this.resourceProvider.GetString("Setpollrange");
            this.lblDeviceFound.Content = this.resourceProvider.GetString("DevicesFound");
            this.lblSelect.Content = this.resourceProvider.GetString("SelectDevices");
            this.chkSelectAll.Content = this.resourceProvider.GetString("SelectAllDevices");
            this.btnPollConnect.Content = this.resourceProvider.GetString("Connect");
            this.btnPoll.Content = this.resourceProvider.GetString("Poll");
            this.btnPollStop.Content = this.resourceProvider.GetString("PollStop");
            this.btnConnect.Content = this.resourceProvider.GetString("Connect");
            this.btnCancel.Content = this.resourceProvider.GetString("Cancel");
            this.txtblkRange.Text = this.resourceProvider.GetString("Setrange");
        }

        /// <summary>
        ///     The initialize view.
        /// </summary>
        public void InitializeView()
        {
            // _section must be set before FillModelCombo, which looks up the device category in it
            // by the view model's TransmitterClass. The section is read again on each call.
            this._section =
                this.configuration.GetSection(
                    "deviceInformationSection");
            //Load model Combo box
            this.FillModelCombo();
        }

        /// <summary>
        /// This delegate matches the handler's signature so that the handler can be queued on the
        /// grid's dispatcher with the same sender and arguments.
        /// </summary>
        private delegate void ConnectionViewModel_PropertyChangedDelegate(object sender, PropertyChangedEventArgs e);

        /// <summary>
        ///     The connection view model_ property changed.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void ConnectionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The view model may raise PropertyChanged from another thread. Off the UI thread, the
            // handler calls itself again through Dispatcher.Invoke, which blocks the raising
            // thread until the UI thread has run it; on that second pass CheckAccess succeeds.
            if(this.grdDeviceFound.Dispatcher.CheckAccess())
            {
                if(this.grdDeviceFound.Items == null)
                {
                    this.grdDeviceFound.Items.Add("No Devices Found");
                }

                if(this.grdDeviceFound.Items != null)
                {
                    // Refresh re-reads the grid's items, so a changed found-device list shows up
                    // after any view-model property change.
                    this.grdDeviceFound.Items.Refresh();
                }

                // A collapsed time-remaining display is taken to mean that no connection is
                // running, so Cancel is turned off and Connect back on. While the display is
                // visible, the buttons are left as they are.
                if(this._DeviceCommunicationViewModel.TimeRemainingVisibility == Visibility.Collapsed)
                {
                    this.btnCancel.IsEnabled = false;
                    this.btnConnect.IsEnabled = true;
                }
            }
            else
            {
                this.grdDeviceFound.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                      new ConnectionViewModel_PropertyChangedDelegate(
                                                          this.ConnectionViewModel_PropertyChanged),
                                                      sender, e);
            }
        }

        /// <summary>
        ///     The btn cancel_ click.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel the connection service
            if(this.connector != null)
            {
                // The connector is stopped first, then both handlers are removed, so events raised
                // by this connector afterwards no longer update the page. Clearing the field also
                // makes the completion handler's own detach block skip.
                this.connector.StopDeviceConnection();
                this.connector.ConnectionInProgress -=
                    this._ConnectionService_ConnectionInProgress;
                this.connector.ConnectionCompleted -=
                    this._ConnectionService_ConnectionCompleted;
                this.connector = null;
            }

            //Enable the controls
            this.lbMasterType.IsEnabled = true;
            // The controls that Connection_Click and the poll handlers disable are re-enabled
            // here, together with the view model's own controls.
            this._DeviceCommunicationViewModel.EnableControls(true);
            this.btnConnect.IsEnabled = true;
            this.lbMasterType.IsEnabled = true;
            this.txtAddress.IsEnabled = true;
            this.btnCancel.IsEnabled = false;
            this.cmbModel.IsEnabled = true;
            this.cmbOutput.IsEnabled = true;
            // Poll stays disabled for the service port. With ProtocolSelectedIndex 2
            // (PROTOCOL_SERVICE_PORT) the result is false; with 0 (Modbus RTU) it is true.
            this._DeviceCommunicationViewModel.IsPollButtonEnabled =
                this._DeviceCommunicationViewModel.ProtocolSelectedIndex == 2 ? false : true;
            // Clearing this flag ends the in-progress state that Connection_Click set.
            this._DeviceCommunicationViewModel.IsConnectionInProgress = false;
        }

        /// <summary>
        ///     The btn poll_ click.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void btnPoll_Click(object sender, RoutedEventArgs e)
        {
            // PollClick runs synchronously on the UI thread, so the wait cursor shows only while
            // it executes and is reset at the end of this handler. The inputs stay disabled until
            // Poll Stop or Cancel re-enables them.
            this.Cursor = Cursors.Wait;
            this.btnConnect.IsEnabled = false;
            // Connect is disabled before polling starts; the grid's selection handler re-enables
            // it only when the selection becomes empty.
            this._DeviceCommunicationViewModel.PollClick();
            this.lbMasterType.IsEnabled = false;
            this.txtAddress.IsEnabled = false;
            this.cmbModel.IsEnabled = false;
            this.cmbOutput.IsEnabled = false;
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        ///     The btn poll stop_ click.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void btnPollStop_Click(object sender, RoutedEventArgs e)
        {
            // This undoes btnPoll_Click: Connect and the inputs that poll locked are enabled again
            // around the synchronous PollStopClick call.
            this.btnConnect.IsEnabled = true;
            this.Cursor = Cursors.Wait;
            this._DeviceCommunicationViewModel.PollStopClick();
            this.lbMasterType.IsEnabled = true;
            this.txtAddress.IsEnabled = true;
            this.cmbModel.IsEnabled = true;
            this.cmbOutput.IsEnabled = true;
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        ///     The btn poll connect_ click.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void btnPollConnect_Click(object sender, EventArgs e)
        {
            // The cursor is restored as soon as ConnectDevice returns; the outcome arrives later
            // through the connector's events.
            this.Cursor = Cursors.Wait;

            // The list holds the ToString text of each selected DeviceIdentity and is never null,
            // so an empty selection ends at the check below.
            var selectedDevices = this.GetSelectedDevicesFromPollResult();
            this.cmbModel.IsEnabled = false;
            this.cmbOutput.IsEnabled = false;
            // With nothing selected it re-enables the model and output combos, restores the
            // cursor and returns.
            if(selectedDevices != null && selectedDevices.Count == 0)
            {
                this.cmbModel.IsEnabled = true;
                this.cmbOutput.IsEnabled = true;
                this.Cursor = Cursors.Arrow;
                return;
            }

            // The service URL is read from the OPCUAServiceUrl key of the application settings; a
            // missing key yields null, which is passed on to ConnectDevice as it is.
            string url =
                System.Configuration.ConfigurationSettings.AppSettings["OPCUAServiceUrl"];
            // A new connector is made for each attempt. Its handlers are attached before
            // ConnectDevice, so events raised during or after the call reach this page.
            this.connector = new DeviceConnector(this._container);
            this.connector.ConnectionInProgress +=
                this._ConnectionService_ConnectionInProgress;
            this.connector.ConnectionCompleted += this._ConnectionService_ConnectionCompleted;

            // The same false flag is passed here as in Connection_Click; the device list replaces
            // the composed connection string.
            this.connector.ConnectDevice(url, selectedDevices, false); 
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        ///     The _ connection service_ connection completed.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="args">
        ///     The args.
        /// </param>
        private void _ConnectionService_ConnectionCompleted(object sender, DeviceConnectionEventArgs args)
        {
            // The in-progress flag is cleared on every completion that reaches this handler,
            // whether connected or not.
            this._DeviceCommunicationViewModel.IsConnectionInProgress = false;
            // Only a finished attempt that was neither cancelled nor connected counts as device
            // not found. In that case the message is shown and the inputs are re-enabled exactly
            // as in btnCancel_Click, including the service-port rule for Poll.
            if(args != null && (!args.IsConnectionCancelled && !args.IsDeviceConnected))
            {
                ProlinkMessageBox.Show(this.resourceProvider.GetString("DeviceNotFound_Message"), "",
                    MessageBoxButtons.OK, MessageBoxImage.Information);

                //Enable the controls

                this.lbMasterType.IsEnabled = true;
                this._DeviceCommunicationViewModel.EnableControls(true);
                this.btnConnect.IsEnabled = true;
                this.lbMasterType.IsEnabled = true;
                this.txtAddress.IsEnabled = true;
                this.btnCancel.IsEnabled = false;
                this.cmbModel.IsEnabled = true;
                this.cmbOutput.IsEnabled = true;
                this._DeviceCommunicationViewModel.IsPollButtonEnabled =
                    this._DeviceCommunicationViewModel.ProtocolSelectedIndex == 2 ? false : true;
                this._DeviceCommunicationViewModel.IsConnectionInProgress = false;
            }
            // The handlers are detached and the connector is dropped before the window may close,
            // so a late event from this connector no longer reaches the page. Cancel detaches them
            // itself, so a cancelled connector does not reach this handler.
            if(this.connector != null)
            {
                this.connector.ConnectionInProgress -=
                    this._ConnectionService_ConnectionInProgress;
                this.connector.ConnectionCompleted -=
                    this._ConnectionService_ConnectionCompleted;
                this.connector = null;

                // The parent window closes only for a connected result. Otherwise the page stays
                // open with its inputs enabled for another try.
                if(args.IsDeviceConnected)
                {
                    this._ParentView.WindowClose();
                }
            }
        }

        /// <summary>
        ///     The _ connection service_ connection in progress.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="args">
        ///     The args.
        /// </param>
        private void _ConnectionService_ConnectionInProgress(object sender, DeviceConnectionEventArgs args)
        {
            // Every non-null progress event enables Cancel. Progress, status and time remaining
            // are copied only when TimeRemaining has a value.
            if(args != null)
            {
                this._DeviceCommunicationViewModel.IsCancelButtonEnabled = true;
                if(args.TimeRemaining != null)
                {
                    this._DeviceCommunicationViewModel.ConnectionProgress = args.Progress;
                    this._DeviceCommunicationViewModel.ConnectionStatus = args.Status;
                    this._DeviceCommunicationViewModel.ConnectionTimeRemaining =
                        this._DeviceCommunicationViewModel.GetFormatedTimeRemaining(
                            args.TimeRemaining.Value);

                    // The same progress and formatted time go to the poll fields as well, so
                    // whichever progress panel is showing displays the same numbers.
                    this._DeviceCommunicationViewModel.PollProgressBarValue =
                        args.Progress;
                    this._DeviceCommunicationViewModel.PollTimeRemainingInfo =
                        this._DeviceCommunicationViewModel.GetFormatedTimeRemaining(
                            args.TimeRemaining.Value);
                }
            }
        }

        /// <summary>
        ///     The bg_ run worker completed.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void bg_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Closes the parent window when the background work finishes.
            this._ParentView.WindowClose();
        }

        /// <summary>
        ///     The bg_ progress changed.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void bg_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            string deviceConfig = e.UserState as string;
        }

        /// <summary>
        ///     The get selected devices from poll result.
        /// </summary>
        /// <returns>
        ///     The <see cref="List" />.
        /// </returns>
        protected List<string> GetSelectedDevicesFromPollResult()
        {
            // Only DeviceIdentity entries are taken; any other item selected in the grid, such as
            // a text entry, is skipped. With two device rows and one other item selected, the list
            // has two strings.
            var selectedDevices = new List<string>();
            foreach(var sequence in this.grdDeviceFound.SelectedItems)
            {
                if(sequence != null && sequence is DeviceIdentity)
                {
                    var device = sequence as DeviceIdentity;
                    // The identity's ToString text is what btnPollConnect_Click hands to
                    // ConnectDevice as the list of devices.
                    selectedDevices.Add(device.ToString());
                }
            }
            return selectedDevices;
        }

        /// <summary>
        ///     The grd device found_ selection changed.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void grdDeviceFound_SelectionChanged(object sender,
                                                     SelectionChangedEventArgs
                                                         e)
        {
            // With no selection, Poll Connect is hidden and Connect is enabled. With at least one
            // selection, Poll Connect appears and Connect is disabled, but only while no poll is
            // running; during a poll the buttons keep their state.
            if(this.grdDeviceFound.SelectedItems.Count == 0)
            {
                this.btnPollConnect.Visibility = Visibility.Collapsed;
                this.btnConnect.IsEnabled = true;
            }
            if(this.grdDeviceFound.SelectedItems.Count > 0 && !this._DeviceCommunicationViewModel.IsPollInProgress)
            {
                this.btnPollConnect.Visibility = Visibility.Visible;
                this.btnConnect.IsEnabled = false;
            }
        }

        /// <summary>
        ///     The get selectedled device.
        /// </summary>
        private void GetSelectedledDevice()
        {
            // The typed foreach casts each selected item, so every selected item must be a
            // DeviceIdentity or an InvalidCastException is thrown.
            List<DeviceIdentity> selectedDevices = new List<DeviceIdentity>();
            foreach(DeviceIdentity device in this.grdDeviceFound.SelectedItems)
            {
                selectedDevices.Add(device);
            }

            // The whole selection is handed to the view model in one call.
            this._DeviceCommunicationViewModel.SetSelectedDevices(selectedDevices);
        }

        /// <summary>
        ///     The chk select all_ checked changed.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void chkSelectAll_CheckedChanged(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        ///     The txt address_ preview text input.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void txtAddress_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Input is rejected when any character of the typed text is not a digit, so "12"
            // passes and "1a" is blocked as a whole. char.IsDigit accepts every Unicode decimal
            // digit, not only 0 to 9. Empty text has no characters and passes.
            if(!e.Text.All(char.IsDigit))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        ///     The fill model combo.
        /// </summary>
        private void FillModelCombo()
        {
            // The category is found by the view model's TransmitterClass. If no element matches,
            // or the element is not a DeviceCategoryDefinition, the combos are left untouched and
            // only the terminal-image tab is enabled.
            var category =
                this._section.GetElement(this._DeviceCommunicationViewModel.TransmitterClass) as
                DeviceCategoryDefinition;

            Section deviceTerminalImageSection =
                this.configuration.GetSection("deviceTerminalImageSection");

            // enable TerminalImageTab                   
            this.tabTermialImage.IsEnabled = true;

            if(category != null)
            {
                try
                {
                    // A category with no child models offers no model choice. Its own image
                    // reference supplies the terminal image, both combos are disabled, the output
                    // combo is cleared to -1 and the model combo is set to 0.
                    if(category.GetElementCount() <= 0)
                    {
                        if(category.ImageReference == null)
                        {
                            foreach(TabItem item in this.tabTermialImage.Items)
                            {
                                item.Content = deviceTerminalImageSection.GetElement(category.ImageReference);
                            }
                            // Without an image reference on the category, the terminal-image tab
                            // is disabled.
                            this.tabTermialImage.IsEnabled = false;
                        }

                        else
                        {
                            var deviceTermialImageDefinition =
                            deviceTerminalImageSection.GetElement(category.ImageReference) as
                            DeviceTerminalImageDefinition;
                            this.SetupSelectedDevice(deviceTermialImageDefinition);
                        }
                        //Set ther output types combo box
                        this.cmbOutput.IsEnabled = false;
                        this.cmbModel.IsEnabled = false;
                        this.cmbOutput.SelectedIndex = -1;
                        this.cmbModel.SelectedIndex = 0;
                    }
                    else
                    {
                        // Otherwise each child is taken as a DeviceModelDefinition. Its Label key
                        // is replaced in place by the localized text, so the definition objects
                        // themselves carry the display label.
                        this.cmbModel.IsEnabled = true;

                        var models = new List<DeviceModelDefinition>();
                        foreach(DeviceModelDefinition sequence in
                            category.Children)
                        {
                            var definition = (DeviceModelDefinition)sequence;
                            string label = this.resourceProvider.GetString(definition.Label);
                            definition.Label = label;
                            models.Add(definition);
                        }
                        // The models become the combo's source, shown by their Label, with the
                        // first model selected.
                        this.cmbModel.ItemsSource = models;
                        this.cmbModel.DisplayMemberPath = "Label";
                        this.cmbModel.SelectedIndex = 0;
                    }

                    // The output-type combo is filled after either branch, and this also builds
                    // the terminal-image tabs for the current model.
                    this.FillOutputTypeCombo();
                }
                catch(Exception ex)
                {
                    // Any exception from these lookups is logged at debug level, and the page
                    // keeps whatever was filled before it.
                    log.Debug("Error while loading model combobox", ex);
                }
            }
        }

        /// <summary>
        ///     The setup selected device.
        /// </summary>
        /// <param name="device">
        ///     The device.
        /// </param>
        private void SetupSelectedDevice(DeviceTerminalImageDefinition device)
        {
            // The dictionary and the tabs are reset before the null check, so a null definition
            // leaves an empty tab control.
            this._DefaultProtocol = new Dictionary<string, string>();
            this.tabTermialImage.Items.Clear();
            if(device == null)
            {
                return;
            }
            try
            {
                // An exception ends this loop and is ignored; tabs already added remain.
                foreach(DeviceTerminalImageTabDefinition tabDefinition in
                    device.Children)
                {
                    // Each tab definition gets its own HotSpotImageControl. The control shares the
                    // container, the event aggregator and the view model's current Converter, and
                    // its hot-spot clicks are routed to imageControl_HotStopClick.
                    var imageControl = new HotSpotImageControl(this._container,
                                                               this._eventAggregator,
                                                               this._DeviceCommunicationViewModel.Converter);
                    imageControl.HotStopClick +=
                        this.imageControl_HotStopClick;

                    imageControl.Definition = tabDefinition;

                    // The tab header is the definition's Name as it stands, without localization.
                    var nItem = new TabItem();
                    nItem.Header = tabDefinition.Name;
                    nItem.Content = imageControl;
                    this.tabTermialImage.Items.Add(nItem);
                }
                // The first tab is selected so that one image is shown after a rebuild.
                if(this.tabTermialImage.Items.Count > 0)
                {
                    var tabitem = this.tabTermialImage.Items[0] as TabItem;
                    tabitem.IsSelected = true;
                }
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        ///     The image control_ hot stop click.
        /// </summary>
        /// <param name="element">
        ///     The element.
        /// </param>
        private void imageControl_HotStopClick(HotSpotElement element)
        {
            // The clicked hot spot is selected by name on every tab, so a converter drawn on
            // several images becomes selected on all of them.
            foreach(TabItem terminal in this.tabTermialImage.Items)
            {
                var imageControl = terminal.Content as HotSpotImageControl;
                if(imageControl != null && imageControl.HotSpotCollection != null)
                {
                    foreach(HotSpotElement spotelement in
                        imageControl.HotSpotCollection)
                    {
                        if(spotelement.Name == element.Name)
                        {
                            imageControl.SetUserSelection(spotelement);
                            // The clicked element itself is marked IsDefault once any tab holds a
                            // spot with its name.
                            element.IsDefault = true;
                        }
                    }
                }
            }

            // The available-converter text is rebuilt from scratch, and the current converter text
            // becomes the localized name of the clicked hot spot.
            this.statusavaConverter.Text = string.Empty;
            this.currentselectedConverter.Text = this.resourceProvider.GetString(element.Name);

            Section converterMapSection =
                this.configuration.GetSection("converterMapSection");

            // Each converter section in converterMapSection lists the device classes it works
            // with. For every converter that lists the view model's TransmitterClass, the
            // converter's localized name is appended unless it equals the current converter text.
            // For example, if converters A and B both list the class and A was clicked, the text
            // becomes "B ".
            foreach(ConverterDefinition converterSection in
                converterMapSection.Children)
            {
                int availCount = converterMapSection.Children.Count;

                foreach(ConverterMapDefinition deviceSection in
                    converterSection.Children)
                {
                    if(deviceSection.Name != this._DeviceCommunicationViewModel.TransmitterClass) continue;
                    if(this.resourceProvider.GetString(converterSection.Name.ToString()) != this.currentselectedConverter.Text)
                    {
                        this.statusavaConverter.Text += this.resourceProvider.GetString(converterSection.Name) + " ";
                    }
                }
            }

            // The comparison is against the literal text "Service Port", and the appended item is
            // the localized "ServicePort" entry after " , ".
            if(this.currentselectedConverter.Text != "Service Port")
            {
                this.statusavaConverter.Text += (" , " + this.resourceProvider.GetString("ServicePort"));
            }

            // For these four output image references, the available-converter text is cleared
            // again, so nothing is listed.
            if (this.outputTypeDefinition!=null)
            {
                if(this.outputTypeDefinition.ImageReference == "2700P" ||
                   this.outputTypeDefinition.ImageReference == "2700F" ||
                   this.outputTypeDefinition.ImageReference == "2400SProfibus" ||
                   this.outputTypeDefinition.ImageReference == "2400SDeviceNet")
                {
                    this.statusavaConverter.Text = string.Empty;
                }
            }          

            // The hot spot's name is then used as the protocol key. A name with no matching case
            // in SetDefaultCommuncicationParams changes no port setting.
            this.SetDefaultCommuncicationParams(element.Name);
        }

        /// <summary>
        /// The set default communcication params.
        /// </summary>
        /// <param name="protocol">
        ///     The protocol.
        /// </param>
        public void SetDefaultCommuncicationParams(string protocol)
        {
            // Any exception is caught and ignored, so the settings applied before it stay.
            try
            {
                // The keys are the hot-spot names and the names chosen in
                // Protocol_SelectionChanged; any other value matches no case and changes nothing.
                // Baud rate, parity and stop bits are selected by item text rather than by index.
                switch(protocol)
                {
                    case "ServicePort":
                        // The service port uses a fixed address of 111 with the address entry
                        // locked, the master type locked and the RTS toggle hidden.
                        this.Protocol.SelectedIndex = PROTOCOL_SERVICE_PORT;
                        this.lbBaudRate.SelectedItem = "38400";
                        this.lbParity.SelectedItem = "0";
                        this.lbStopBits.SelectedItem = "1";
                        this.lbMasterType.IsEnabled = false;
                        this._DeviceCommunicationViewModel.ConverterTogglerRTSVisibility = Visibility.Collapsed;
                        this.txtAddress.Text = "111";
                        this.txtAddress.IsEnabled = false;
                        break;
                    case "RS485":
                        // RS485 selects index 0, Modbus RTU, and then also sets SelectedItem to
                        // the RTU connection-type text.
                        this.Protocol.SelectedIndex = 0;
                        this.Protocol.SelectedItem = "galravio.modbus.serial.rtu";
                        this.lbBaudRate.SelectedItem = "1200";
                        this.lbParity.SelectedItem = "1";
                        this.lbStopBits.SelectedItem = "1";
                        this.txtAddress.IsEnabled = true;
                        this.lbMasterType.IsEnabled = false;
                        this._DeviceCommunicationViewModel.ConverterTogglerRTSVisibility = Visibility.Collapsed;
                        break;

                    case "Bell202":
                        {
                            // Bell202 is the only case that shows the RTS toggle. It also resets
                            // the master type to its first entry.
                            this.Protocol.SelectedIndex = PROTOCOL_HART_BELL202;
                            this.lbBaudRate.SelectedItem = "1200";
                            this.lbParity.SelectedItem = "1";
                            this.lbStopBits.SelectedItem = "1";
                            this.lbMasterType.SelectedIndex = 0;
                            this.txtAddress.IsEnabled = true;
                            this.lbMasterType.IsEnabled = true;
                            this._DeviceCommunicationViewModel.ConverterTogglerRTSVisibility = Visibility.Visible;
                        }
                        break;
                    case "HartRS485":
                        {
                            // HART over RS485 uses 38400 baud with parity item "0" and disables
                            // the select-all box; the address and master type stay editable.
                            this.Protocol.SelectedIndex = PROTOCOL_HART_RS485;
                            this.lbBaudRate.SelectedItem = "38400";
                            this.lbParity.SelectedItem = "0";
                            this.lbStopBits.SelectedItem = "1";
                            this.lbMasterType.IsEnabled = true;
                            this.txtAddress.IsEnabled = true;
                            this._DeviceCommunicationViewModel.ConverterTogglerRTSVisibility = Visibility.Collapsed;
                            this.chkSelectAll.IsEnabled = false;
                        }
                        break;
                    case "SP_RS485":
                        {
                            // SP_RS485 selects Modbus ASCII with the same port values as HART over
                            // RS485.
                            this.Protocol.SelectedIndex = PROTOCOL_MODBUS_ASCII;
                            this.lbBaudRate.SelectedItem = "38400";
                            this.lbParity.SelectedItem = "0";
                            this.lbStopBits.SelectedItem = "1";
                            this.lbMasterType.IsEnabled = true;
                            this.txtAddress.IsEnabled = true;
                            this._DeviceCommunicationViewModel.ConverterTogglerRTSVisibility = Visibility.Collapsed;
                            this.chkSelectAll.IsEnabled = false;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The get localized output types.
        /// </summary>
        /// <param name="configElement">
        /// The config element.
        /// </param>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        private List<DeviceOutputTypeDefinition> GetLocalizedOutputTypes(
            ReadOnlyObservableConfigurationElementCollection configElement)
        {
            // As with the models, each definition's Label key is overwritten in place with the
            // localized text, and the definitions are returned in configuration order.
            var types = new List<DeviceOutputTypeDefinition>();
            foreach(DeviceOutputTypeDefinition definition in configElement)
            {
                string label = this.resourceProvider.GetString(definition.Label);
                definition.Label = label;
                types.Add(definition);
            }
            return types;
        }

        /// <summary>
        ///     The fill output type combo.
        /// </summary>
        private void FillOutputTypeCombo()
        {
            try
            {
                // Nothing happens when no model is selected or when the model is "DontKnow", so
                // the output combo and the terminal tabs keep their previous state.
                if(this.cmbModel.SelectedItem == null)
                {
                    return;
                }
                var selectedModel = this.cmbModel.SelectedItem as DeviceModelDefinition;
                if(selectedModel.Name == "DontKnow")
                {
                    return;
                }

                Section deviceTerminalImageSection =
                    this.configuration.GetSection("deviceTerminalImageSection");

                // A model with output types enables the combo, selects the first type, and builds
                // the tabs from that type's image reference. A model without output types disables
                // and clears the combo and uses the model's own image reference.
                if(selectedModel.GetElementCount() > 0)
                {
                    this.cmbOutput.IsEnabled = true;

                    this.cmbOutput.ItemsSource =
                        this.GetLocalizedOutputTypes(selectedModel.Children);

                    this.cmbOutput.DisplayMemberPath = "Label";
                    this.cmbOutput.SelectedIndex = 0;
                    var selectionBoxText = this.cmbOutput.SelectionBoxItem.ToString();

                    var selectedOutputType = this.cmbOutput.SelectionBoxItem as DeviceOutputTypeDefinition;


                    var deviceTermialImageDefinition =
                        deviceTerminalImageSection.GetElement(selectedOutputType.ImageReference) as
                        DeviceTerminalImageDefinition;
                    this.SetupSelectedDevice(deviceTermialImageDefinition);
                }
                else
                {
                    this.cmbOutput.IsEnabled = false;
                    this.cmbOutput.SelectedIndex = -1;

                    var deviceTermialImageDefinition =
                        deviceTerminalImageSection.GetElement(selectedModel.ImageReference) as
                        DeviceTerminalImageDefinition;
                    this.SetupSelectedDevice(deviceTermialImageDefinition);
                }
            }
            catch(Exception ex)
            {
                // Errors are logged at debug level; any combo or tab changes made before the
                // failure remain.
                log.Debug("Error while loading output type combobox", ex);
            }
        }

        /// <summary>
        ///     The cmb model_ selection changed.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void cmbModel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Changing the model refills the output types and rebuilds the terminal tabs;
                // errors are logged here as well.
                this.FillOutputTypeCombo();
            }
            catch(Exception ex)
            {
                log.Debug("Error while changing the model combo box", ex);
            }
        }

        /// <summary>
        ///     The image path converter.
        /// </summary>
        /// <param name="filePath">
        ///     The file path.
        /// </param>
        /// <returns>
        ///     The <see cref="ImageSource" />.
        /// </returns>
        private ImageSource ImagePathConverter(string filePath)
        {
            // ImageSourceConverter turns a path or URI string into an ImageSource.
            var converter = new ImageSourceConverter();
            return (ImageSource) converter.ConvertFrom(filePath);
        }

        /// <summary>
        ///     The compose connection string.
        /// </summary>
        /// <returns>
        ///     The <see cref="List" />.
        /// </returns>
        private List<string> ComposeConnectionString()
        {
            // Builds exactly one connection string for the current protocol and returns it as a
            // one-element list. Fields are KEY=value pairs joined by ";".
            var composedString = new List<string>();
            string result = null;
            int nProtocol = this._DeviceCommunicationViewModel.ProtocolSelectedIndex;
            switch(nProtocol)
            {
                // Modbus RTU, Modbus ASCII and the service port share the ADDRESS/PORT form. The
                // service port is sent as Modbus RTU. Example with address 1 on COM3 over RTU:
                // "ADDRESS=1;PORT=COM3;CONNECTION_TYPE=galravio.modbus.serial.rtu".
                case PROTOCOL_MODBUS_RTU:
                case PROTOCOL_MODBUS_ASCII:
                case PROTOCOL_SERVICE_PORT:
                    result = "ADDRESS=" + this._DeviceCommunicationViewModel.Address;
                    result += ";PORT=" + this._DeviceCommunicationViewModel.Port;
                    if(nProtocol == PROTOCOL_MODBUS_RTU || nProtocol == PROTOCOL_SERVICE_PORT)
                    {
                        result += ";CONNECTION_TYPE=galravio.modbus.serial.rtu";
                    }
                    else if(nProtocol == PROTOCOL_MODBUS_ASCII)
                    {
                        result += ";CONNECTION_TYPE=galravio.modbus.serial.ascii";
                    }
                    break;
                // Modbus TCP always sends ADDRESS=0 and takes the host and port from the IP
                // fields, so its PORT is the IP port rather than a serial port name.
                case PROTOCOL_ModbusTCP:
                    result = "CONNECTION_TYPE=galravio.modbus.serial.tcp;ADDRESS=0;IPADDRESS=" +
                             this._DeviceCommunicationViewModel.IPAddress +
                             ";PORT=" + this._DeviceCommunicationViewModel.IPPort + ";";
                    break;
                case PROTOCOL_HART_RS485:
                case PROTOCOL_HART_BELL202:
                    // Connecting by tag sends the address range 0-15 together with DEVICE_TAG
                    // instead of one address. Example:
                    // "ADDRESS=0-15;DEVICE_TAG=FT101;PORT=COM3;CONNECTION_TYPE=galravio.hart.serial.bel202;TOGGLES_RTS=false;MASTER_TYPE=0".
                    if(this._DeviceCommunicationViewModel.IsTagChecked)
                    {
                        result = "ADDRESS=0-15";
                        result += ";DEVICE_TAG=" + this._DeviceCommunicationViewModel.DeviceTag;
                    }
                    else
                    {
                        result = "ADDRESS=" + this._DeviceCommunicationViewModel.Address;
                    }
                    result += ";PORT=" + this._DeviceCommunicationViewModel.Port;
                    // The same CONNECTION_TYPE is written for both HART indices; they differ only
                    // in the values the view model supplies.
                    result += ";CONNECTION_TYPE=galravio.hart.serial.bel202";
                    // RTS and MASTER_TYPE are added only for HART. MASTER_TYPE is the selected
                    // index of the master-type list, for example 0 for its first entry.
                    result += this._DeviceCommunicationViewModel.IsConverterTogglerRTSChecked
                                  ? ";TOGGLES_RTS=true"
                                  : ";TOGGLES_RTS=false";
                    result += string.Format(";MASTER_TYPE={0}",
                                            this._DeviceCommunicationViewModel.MasterTypeSelectedIndex);
                    break;
            }

            // The baud rate is sent as the Id of the BaudRate entry at the selected index, so a
            // selection must exist; an index outside the list throws. The same Id feeds the
            // estimated connection time.
            var baudRateId =
                this._DeviceCommunicationViewModel.BaudRate[this._DeviceCommunicationViewModel.BaudRateSelectedIndex].Id;
            // For an index that no case handles, result is still null here. C# concatenation
            // treats null as empty, so the string then starts with ";BAUDRATE=".
            result += string.Format(";BAUDRATE={0}", baudRateId);
            result += ";ESTIMATED_TIME=" +
                      this._DeviceCommunicationViewModel.CalculteDeviceConnectionTime(baudRateId);
            // Parity and stop bits are sent as selected indices, not as values; for example,
            // indices 0 and 1 give ";PARITY=0;STOP_BITS=1".
            result += ";PARITY=" + this._DeviceCommunicationViewModel.ParitySelectedIndex;
            result += ";STOP_BITS=" + this._DeviceCommunicationViewModel.StopBitsSelectedIndex;
            composedString.Add(result);
            return composedString;
        }

        /// <summary>
        ///     The is conver match.
        /// </summary>
        /// <param name="deviceCategory">
        ///     The device category.
        /// </param>
        /// <returns>
        ///     The <see cref="bool" />.
        /// </returns>
        private bool IsConverMatch(string deviceCategory)

        {
            // Returns true when the current converter text equals the localized name of a
            // converter section that lists deviceCategory. A missing section gives false. For
            // example, with the current text equal to converter A's localized name and A listing
            // "X", IsConverMatch("X") is true.
            Section converterMapSection =
                this.configuration.GetSection("converterMapSection");

            if(converterMapSection == null)
            {
                return false;
            }

            foreach(ConverterDefinition converterSection in converterMapSection.Children)
            {
                if(this.currentselectedConverter.Text ==
                   this.resourceProvider.GetString(converterSection.Name))
                {
                    foreach (ConverterMapDefinition deviceSection in converterSection.Children)
                    {
                        if(deviceSection.Name == deviceCategory)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        ///     The connection_ click.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void Connection_Click(object sender, RoutedEventArgs e)
        {
            // The inputs are locked and the in-progress state is set before anything is sent, and
            // SaveSettings runs before the connection string is built.
            this.btnConnect.IsEnabled = false;
            this.btnCancel.IsEnabled = true;
            this.cmbModel.IsEnabled = false;
            this.cmbOutput.IsEnabled = false;
            this._DeviceCommunicationViewModel.IsConnectionInProgress = true;
            this._DeviceCommunicationViewModel.IsCancelButtonEnabled = true;
            this._DeviceCommunicationViewModel.SaveSettings();
            this._DeviceCommunicationViewModel.TimeRemainingControlsVisible(Visibility.Visible);
            this._DeviceCommunicationViewModel.EnableControls(false);
            this.lbMasterType.IsEnabled = false;
            this.txtAddress.IsEnabled = false;
            this._DeviceCommunicationViewModel.IsPollButtonEnabled = false;

            // The connect goes ahead only when the button holds non-empty string content, which
            // ApplyLabels provides. Otherwise Connect stays disabled and the inputs stay locked.
            string buttonContent = this.btnConnect.Content as string;

            if(!string.IsNullOrEmpty(buttonContent))
            {
                this.btnCancel.IsEnabled = true;
                this.btnConnect.IsEnabled = false;
                // The connection string comes from the view model's ComposeConnectionString, not
                // from the private method of the same name in this class. A null or empty list
                // starts no connector, and the inputs locked above stay locked.
                List<string> composedStr = this.GetComposeConenctionString();
                if(composedStr != null && composedStr.Count > 0)
                {
                    // As in btnPollConnect_Click, the handlers are attached before ConnectDevice
                    // so that its events reach this page; cancel or completion clears the
                    // connector again.
                    this.connector = new DeviceConnector(this._container);
                    this.connector.ConnectionInProgress +=
                        this._ConnectionService_ConnectionInProgress;
                    this.connector.ConnectionCompleted +=
                        this._ConnectionService_ConnectionCompleted;
                    string url =
                    System.Configuration.ConfigurationSettings.AppSettings["OPCUAServiceUrl"];
                    this.connector.ConnectDevice(url, composedStr, false);
                }
            }
            else
            {
                this.btnConnect.IsEnabled = false;
            }
        }

        /// <summary>
        /// The get compose conenction string.
        /// </summary>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        private List<string> GetComposeConenctionString()
        {
            // Delegates to the view model's ComposeConnectionString, whose list Connection_Click
            // sends.
            return this._DeviceCommunicationViewModel.ComposeConnectionString();
        }

        /// <summary>
        ///     The cmb output_ selection changed.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void cmbOutput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both converter texts are rebuilt for the new output type.
            this.statusavaConverter.Text = string.Empty;
            this.currentselectedConverter.Text = string.Empty;

            // The selection is stored for the hot-spot and protocol handlers, which clear the
            // available-converter text for four image references.
            this.outputTypeDefinition = this.cmbOutput.SelectedItem as DeviceOutputTypeDefinition;
            if(this.outputTypeDefinition != null)
            {
                // For "DontKnow", the view model's converter is shown as current and the existing
                // tabs are kept.
                if(this.outputTypeDefinition.Name == "DontKnow")
                {
                    this.statusavaConverter.Text += " ";
                    this.currentselectedConverter.Text = this._DeviceCommunicationViewModel.Converter;
                    return;
                }

                Section deviceTerminalImageSection =
                    this.configuration.GetSection("deviceTerminalImageSection");
                var deviceTermialImageDefinition =
                    deviceTerminalImageSection.GetElement(this.outputTypeDefinition.ImageReference) as
                    DeviceTerminalImageDefinition;
                // The tabs are rebuilt from the output type's terminal image before its hot spots
                // are scanned.
                this.SetupSelectedDevice(deviceTermialImageDefinition);

                // Every hot-spot element on every tab of the matching image is checked. The
                // element named like the view model's Converter becomes the current text without
                // localization, and each other name is appended once, localized. Contains blocks
                // repeats, but it also skips a name whose text already appears inside the string.
                // For example, "RS485" on two tabs plus "Bell202", with converter "Bell202", gives
                // the localized RS485 once and a current text of "Bell202".
                foreach(DeviceTerminalImageDefinition deviceImageDefinition in deviceTerminalImageSection.Children)
                {
                    if(deviceImageDefinition.Name == this.outputTypeDefinition.ImageReference)
                    {
                        foreach(DeviceTerminalImageTabDefinition tabDefinition in deviceImageDefinition.Children)
                        {
                            foreach (IConfigurationElement element in tabDefinition.Children)
                            {
                                if(element.Name != this._DeviceCommunicationViewModel.Converter)
                                {
                                    if(!this.statusavaConverter.Text.Contains(this.resourceProvider.GetString(element.Name)))
                                    {
                                        this.statusavaConverter.Text += this.resourceProvider.GetString(element.Name) + " ";
                                    }
                                }
                                else
                                {
                                    this.currentselectedConverter.Text = element.Name;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The protocol_ selection changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Protocol_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string protocol = string.Empty;
            string converter = string.Empty;
            // The connect-via-polling group is hidden only for the "UnknownDevice" class.
            if(this._DeviceCommunicationViewModel.TransmitterClass == "UnknownDevice")
            {
                this.ugbConnectViaPolling.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.ugbConnectViaPolling.Visibility = Visibility.Visible;
            }

            // The index maps to a protocol key and a converter resource key. Modbus RTU and ASCII
            // both use the RS485 converter, and both HART protocols use Bell202. Any other index,
            // such as Modbus TCP, leaves both keys empty.
            int nSelection = this._DeviceCommunicationViewModel.ProtocolSelectedIndex;
            switch(nSelection)
            {
                case PROTOCOL_MODBUS_RTU:
                    protocol = "RS485";
                    converter = "RS485";
                    break;
                case PROTOCOL_MODBUS_ASCII:
                    protocol = "SP_RS485";
                    converter = "RS485";
                    break;
                case PROTOCOL_SERVICE_PORT:
                    protocol = "ServicePort";
                    converter = "ServicePort";
                    break;
                case PROTOCOL_HART_RS485:
                    protocol = "HartRS485";
                    converter = "Bell202";
                    break;
                case PROTOCOL_HART_BELL202:
                    protocol = "Bell202";
                    converter = "Bell202";
                    break;
            }

            // Defaults are applied before the converter texts are rebuilt.
            this.SetDefaultCommuncicationParams(protocol);
            this.currentselectedConverter.Text = string.Empty;
            this.currentselectedConverter.Text = this.resourceProvider.GetString(converter);

            // Each hot spot named like the protocol key is marked UserSelected and selected on
            // every tab, so the images follow the combo.
            foreach(TabItem terminal in this.tabTermialImage.Items)
            {
                var imageControl = terminal.Content as HotSpotImageControl;
                if(imageControl != null && imageControl.HotSpotCollection != null)
                {
                    foreach(HotSpotElement spotelement in
                        imageControl.HotSpotCollection)
                    {
                        if(spotelement.Name == protocol)
                        {
                            spotelement.Selection = SelectionType.UserSelected;
                            imageControl.SetUserSelection(spotelement);
                        }
                    }
                }
            }
            // This rebuild is the same as in imageControl_HotStopClick, except that the Service
            // Port item is joined with a plain space instead of " , ".
            this.statusavaConverter.Text = String.Empty;
            Section converterMapSection =
                this.configuration.GetSection("converterMapSection");
            Section deviceTerminalImageSection =
                this.configuration.GetSection("deviceTerminalImageSection");

           this.statusavaConverter.Text = string.Empty;
            foreach(ConverterDefinition converterSection in
                converterMapSection.Children)
            {
                int availCount = converterMapSection.Children.Count;

                foreach(ConverterMapDefinition deviceSection in
                    converterSection.Children)
                {
                    if(deviceSection.Name != this._DeviceCommunicationViewModel.TransmitterClass) continue;
                    if(this.resourceProvider.GetString(converterSection.Name.ToString()) != this.currentselectedConverter.Text)
                    {
                        this.statusavaConverter.Text += this.resourceProvider.GetString(converterSection.Name) + " ";
                    }
                }
            }

            if(this.currentselectedConverter.Text != "Service Port")
            {
                this.statusavaConverter.Text += (" " + this.resourceProvider.GetString("ServicePort"));
            }

            // For "UnknownDevice", the available-converter text becomes a single space.
            if(this._DeviceCommunicationViewModel.TransmitterClass == "UnknownDevice")
            {
                this.statusavaConverter.Text = " ";
            }

            // As in the hot-spot handler, these four output image references leave the
            // available-converter text empty.
            if (this.outputTypeDefinition!=null)
            {
                if(this.outputTypeDefinition.ImageReference == "2700P" ||
                   this.outputTypeDefinition.ImageReference == "2700F" ||
                   this.outputTypeDefinition.ImageReference == "2400SProfibus" ||
                   this.outputTypeDefinition.ImageReference == "2400SDeviceNet")
                    {
                        this.statusavaConverter.Text = string.Empty;
                    }
            }          
        }
    }
}
