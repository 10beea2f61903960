/*
 * Runs a device widget that saves a device's configuration to a file (the download path) or loads
 * a file into the device (the upload path), and hands the transfer itself to an
 * UploadDownloadModel that is also the data context. Initialize chooses save or restore wizard
 * mode from SaveorLoadFileConfigurationIndex, builds the model's item tree, and decides which
 * optional prompt-group checkboxes the device type shows. Checkboxes and tree stay in step both
 * ways: clicks reach the model through SetTreeItemState, and tree changes come back through
 * TreeStateChanged. Cancel, close, a matching disconnect, a communication status of 1 and Dispose
 * all stop the running operation.
 */
namespace ProLink.Controls
{
    using Microsoft.Practices.Composite.Presentation.Commands;
    using Unity;
    using NLog;
    using ProLink.Controls.ViewModels;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.Core.UI;
    using ProLink.Core.Util;
    using ProLink.Infrastructure;
    using ProLink.Infrastructure.Events;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Timers;
    using System.Windows.Markup;
    using System.Windows.Forms;

    /// <summary>
    /// Interaction logic for UploadDownloadView.xaml
    /// </summary>
    public partial class UploadDownloadDeviceWidget : ProLinkWidgetControl, IProLinkControl, IProLinkControlEx, IProLinkContainerControl, IComponentConnector, IStyleConnector
    {
        /// <summary>
        /// Gets or sets the visibility of the grid.
        /// </summary>
        /// <value>The visibility of the grid.</value>
        public Visibility GridVisibility { get; set; }
        /// <summary>
        /// Created in the constructor with this widget passed in, and set as DataContext; Start,
        /// Stop, file paths, operation type and tree state all go through it.
        /// </summary>
        private ViewModels.UploadDownloadModel _UploadDownloadModel;
        /// <summary>
        /// Created with a 500 ms interval in Initialize but started only by text changes. No
        /// SynchronizingObject is set, so Elapsed is raised on a thread-pool thread, not the UI
        /// thread.
        /// </summary>
        System.Timers.Timer _searchTimer;
        /// <summary>
        /// Latest text of the search box, written on the UI thread by txtsearch_TextChanged and
        /// read by Timer1_Elapsed when the debounce interval runs out.
        /// </summary>
        string _SearchedText;
        /// <summary>
        /// True after UploadConfiguration and false after DownloadConfiguration;
        /// ResourceProvider_LanguageChanged uses it to pick the Start button label. Before any file
        /// is chosen it is false, so a language change gives the download label.
        /// </summary>
        private bool uploadbtn;

        /// <summary>
        /// Scratch slot for the child item that TreeStateChanged finds for each special item name;
        /// it is overwritten on every pass of that loop.
        /// </summary>
        private UploadDownloadItemInfo _UpDownInfo;
        /// <summary>
        /// Holds the model's Operation as a string while chkURDTemplateSettings_Click
        /// re-initializes the model, so a download selection can be put back afterwards.
        /// </summary>
        string OperationType;

        private Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Each group name must equal the DataItemName of a tree item, because TreeStateChanged and
        /// SetTreeItemState match checkboxes to tree items by this string. Nine of them are passed
        /// to the model's Initialize as a set.
        /// </summary>
        private string DeviceAddressGroupName = "DeviceAddressInformation";
        private String MilliampTrimGroupName = "MilliampOutputTrimInformation";
        private String ZeroFlowGroupName = "ZeroFlowOffsetInformation";
        private String KdvInfoGroupName = "VerificationData";
        private String IPAddressGroupName = "IPSettingsInformation";
        private String communicationInfoGroupName = "CommunicationsInformations";
        private String WiFiNetworkSettingsInfo = "WiFiNetworkSettingsInfo";
        private String WetGasFactorySettingsGroupName = "WetGasFactorySettingsInformation";
        /// <summary>
        /// Not in the set given to the model's Initialize; TreeStateChanged is the only place that
        /// reads it, to keep the URD template checkbox in step.
        /// </summary>
        private String URDTemplateGroupName = "URDTemplateInformation";
        private String ModbusTCPPortSettingsGroupName = "ModbusTCPPort";

        /// <summary>
        /// The down device list
        /// </summary>
        public DeviceCollection _DataTransferDeviceList = null;

        /// <summary>
        /// The device disconnected event
        /// </summary>
        private DeviceDisconnectedEvent deviceDisconnectedEvent;

        /// <summary>
        /// Copy of the model's PromptVariableList taken right after the model is initialized in
        /// Initialize. TreeStateChanged uses it to find these items among the children of the
        /// "Configuration" node.
        /// </summary>
        private List<string> _SpecialTreeItems = new List<string>();
        /// <summary>
        /// The device's "DeviceCommunicationStatus" container. A value of 1 stops any running
        /// operation, either at once in Initialize or later through ValueContainer_ValueChanged.
        /// </summary>
        private IValueContainer ValueContainer;

        /// <summary>
        /// Gets or sets the widget definition.
        /// </summary>
        /// <value>The widget definition.</value>
        public WidgetDefinition WidgetDefinition
        {
            // The 'as' cast gives null when Definition is not a WidgetDefinition, so callers such
            // as Dispose check for null first.
            get { return Definition as WidgetDefinition; }
            set { this.Definition = value; }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="UploadDownloadDeviceWidget"/> class.
        /// </summary>
        public UploadDownloadDeviceWidget()
        {
            InitializeComponent();
            this.GridVisibility = System.Windows.Visibility.Collapsed;
            // The model gets a reference to this widget and becomes the DataContext before
            // Initialize runs, so XAML bindings find it as soon as the widget is loaded.
            _UploadDownloadModel = new ViewModels.UploadDownloadModel(this);
            this.DataContext = _UploadDownloadModel;
            // Unloaded removes the handlers added in Initialize and in UserControl_Loaded; Dispose
            // removes this handler in turn.
            this.Unloaded += UploadDownloadDeviceWidget_Unloaded;
        }



        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            log.Error(String.Format("UploadDownloadDeviceWidget_Initialize_Call_start  {0:HH:mm:ss.fff}", DateTime.Now));
            base.Initialize();
            // The interval is the debounce delay for search: SearchOperation runs 500 ms after the
            // last keystroke, not on each one.
            _searchTimer = new System.Timers.Timer(500);
            _searchTimer.Elapsed += Timer1_Elapsed;
            Loaded += new RoutedEventHandler(SaveLoadLoaded);
            treeSelect.Initialized += new EventHandler(treeSelect_Initialized);
            treeSelect.Loaded += new RoutedEventHandler(treeSelect_Loaded);
            SearchCntrl.txtsearch.TextChanged += new System.Windows.Controls.TextChangedEventHandler(txtsearch_TextChanged);
            // Becomes true only for restore wizard index 5. The block further down then unticks
            // the visible prompt groups.
            bool isSave = false;
            bool Is5700Device = Context.Device.IsGen5Device;
            int deviceType = Context.Device.Identity.DeviceTypeCode;
            //For URD template Visibility
            URDVisibility();
            // Wizard handling applies only to Gen5 devices and to device type codes 76, 79 and 82;
            // any other device keeps both the upload and download borders and the widget's own
            // label.
            if ((Is5700Device == true) || (deviceType == 76) || deviceType == 79 || deviceType == 82)
            {
                // Index 2 hides the upload border and marks a save; index 5 hides the download
                // border and marks a restore. Any other index leaves both borders visible and
                // IsSaveOperation unchanged.
                switch (Context.Device.SaveorLoadFileConfigurationIndex)
                {
                    //for "SaveConfigurationWizard"
                    case 2:
                        (Context.Device.DeviceConfiguration.GetWidgetDefinition("UploadDownloadWidget")).Label = Context.ResourceProvider.GetString("SaveConfigurationWizard");
                        bdupload.Visibility = System.Windows.Visibility.Collapsed;
                        _UploadDownloadModel.IsSaveOperation = true;
                        break;
                    //for "RestoreConfigurationWizard"
                    case 5:
                        (Context.Device.DeviceConfiguration.GetWidgetDefinition("UploadDownloadWidget")).Label = Context.ResourceProvider.GetString("RestoreConfigurationWizard");
                        bddownload.Visibility = System.Windows.Visibility.Collapsed;
                        _UploadDownloadModel.IsSaveOperation = false;
                        isSave = true;
                        break;
                }
                this.grpuploaddownload.Style = this.FindResource("GroupBoxBoldStyle") as Style;
            }

            // Uses WidgetDefinition.Label, which the switch above may just have replaced with a
            // wizard title, so this line must come after it.
            this.grpuploaddownload.Header = Context.ResourceProvider.GetString(WidgetDefinition.Label);

            var deviceConnectedEvent = EventAggregator.GetEvent<DeviceConnectedEvent>();
            if (deviceConnectedEvent != null)
            {
                // The last argument true keeps a strong reference to this widget. Dispose removes
                // the connected subscription and the Unloaded handler removes the disconnected
                // one.
                deviceConnectedEvent.Subscribe(DeviceConnected,
                                               Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread,
                                               true);
            }
            this.deviceDisconnectedEvent =
                this.EventAggregator.GetEvent<ProLink.Infrastructure.Events.DeviceDisconnectedEvent>();
            if (deviceDisconnectedEvent != null)
            {
                deviceDisconnectedEvent.Subscribe(OnDeviceDisconnected,
                                                  Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
            }
            ApplyLabel();

            log.Error(String.Format("_UploadDownloadModel.Initialize_Call_before  {0:HH:mm:ss.fff}", DateTime.Now));
            // Builds the model's item tree. TreeStateChanged becomes the callback for item
            // changes, and the nine group names mark the items the checkboxes stand for.
            // PromptVariableList is read from the model only after this call.
            _UploadDownloadModel.Initialize(new PropertyChangedEventHandler(TreeStateChanged), new HashSet<string> { DeviceAddressGroupName, IPAddressGroupName, MilliampTrimGroupName, ZeroFlowGroupName, KdvInfoGroupName, communicationInfoGroupName, WiFiNetworkSettingsInfo, WetGasFactorySettingsGroupName,ModbusTCPPortSettingsGroupName });
            _SpecialTreeItems = _UploadDownloadModel.PromptVariableList.ToList();
            log.Error(String.Format("_UploadDownloadModel.Initialize_Call_after  {0:HH:mm:ss.fff}", DateTime.Now));

            _UploadDownloadModel.MinMaxBtnVisibility = true;

            // Reads the dashboard layout to set IsMaximized and then updates the tooltip.
            IsWidgetMaximized();
            SetMinMaxBtnToolTip();

            // Must run before the isSave block, which checks each checkbox's Visibility to decide
            // which groups to clear.
            SetPromptOptionsVisibility();

            // Restore wizard: every prompt group that is visible is unticked in both the tree and
            // its checkbox, and the network group also tells the model. The milliamp, KDV and HART
            // groups are not changed here, unlike in SetPromptControlState.
            if (isSave)
            {
                _UploadDownloadModel.CustomUpDownEnabled = true;
                if (ChkDeviceAddressSettings.Visibility == Visibility.Visible)
                {
                    SetTreeItemState(DeviceAddressGroupName, false);
                    ChkDeviceAddressSettings.IsChecked = false;
                }
                if (ChkZeroFlowOffsetSettings.Visibility == Visibility.Visible)
                {
                    SetTreeItemState(ZeroFlowGroupName, false);
                    ChkZeroFlowOffsetSettings.IsChecked = false;
                }
                if (ChkIPAddressSettings.Visibility == Visibility.Visible)
                {
                    SetTreeItemState(IPAddressGroupName, false);
                    ChkIPAddressSettings.IsChecked = false;
                }
                if (ChkNetworkSettings.Visibility == Visibility.Visible)
                {
                    SetTreeItemState(WiFiNetworkSettingsInfo, false);
                    ChkNetworkSettings.IsChecked = false;
                    _UploadDownloadModel.CheckIfNetworkSettingsIsSelected(false);
                }
                if (ChkWetGasFactorySettings.Visibility == Visibility.Visible)
                {
                    SetTreeItemState(WetGasFactorySettingsGroupName, false);
                    ChkWetGasFactorySettings.IsChecked = false;
                }
                if (ChkModbusTCPPort.Visibility == Visibility.Visible)
                {
                    SetTreeItemState(ModbusTCPPortSettingsGroupName, false);
                    ChkModbusTCPPort.IsChecked = false;
                }
            }
            // Each change to the device's window-size settings resizes the configuration group
            // box; Dispose removes this handler.
            Context.Device.windowSizeChangedSettings.PropertyChanged += new PropertyChangedEventHandler(windowSizeChangedSettings_PropertyChanged);

            // If the status is already 1 the operation is stopped and Initialize returns early.
            // That skips the ValueChanged subscription, the LanguageChanged subscription and the
            // final timing log.
            ValueContainer = Context.Device.GetOrCreateValueContainer("DeviceCommunicationStatus");
            if (ValueContainer != null)
            {
                if ((ValueContainer.Value != null) && (Convert.ToInt32(ValueContainer.Value) == 1))
                {
                    _UploadDownloadModel.StopOperation();
                    return;
                }
                else
                {
                    ValueContainer.ValueChanged += ValueContainer_ValueChanged;
                }
            }

            // Subscribes on DeviceWidget.ResourceProvider. The Unloaded handler unsubscribes on
            // Context.ResourceProvider, and Dispose unsubscribes on both.
            DeviceWidget.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
            log.Error(String.Format("UploadDownloadDeviceWidget :: _Initialize_Call_end  {0:HH:mm:ss.fff}", DateTime.Now));


        }

        /// <summary>
        /// Stopping first makes the timer fire once per burst of typing. This runs on a thread-pool
        /// thread, so SearchOperation is called off the UI thread with the last text stored.
        /// </summary>
        private void Timer1_Elapsed(Object sender, ElapsedEventArgs e)
        {

            _searchTimer.Stop();
            _UploadDownloadModel.SearchOperation(_SearchedText);
        }

        /// <summary>
        /// Stop then Start restarts the 500 ms countdown. For example, typing three characters 200
        /// ms apart runs one search, 500 ms after the third, with all three characters.
        /// </summary>
        private void txtsearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            _SearchedText = string.Empty;
            _searchTimer.Stop();
            _searchTimer.Start();
            System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
            _SearchedText = tb.Text;
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public override void Close()
        {
            // The base close runs first, then any running transfer is stopped.
            base.Close();
            _UploadDownloadModel.StopOperation();
        }

        /// <summary>
        /// These three handlers only log timestamps so the load sequence can be timed.
        /// </summary>
        private void SaveLoadLoaded(object sender, RoutedEventArgs e)
        {
            log.Error(string.Format("SaveLoadLoadingCompleted  {0:HH:mm:ss.fff}", DateTime.Now));
        }

        void treeSelect_Initialized(object sender, EventArgs e)
        {
            log.Error(string.Format("TreeView_Initialized  {0:HH:mm:ss.fff}", DateTime.Now));
        }

        void treeSelect_Loaded(object sender, RoutedEventArgs e)
        {

            log.Error(string.Format("treeSelect_Loaded  {0:HH:mm:ss.fff}", DateTime.Now));
        }



        /// <summary>
        /// Three branches by identity. Type 61 from any vendor except 38 gets a reduced set; vendor
        /// 38 or types 7, 24, 73 and 74 hide the whole group; every other device gets explicit
        /// defaults that later tests then narrow.
        /// </summary>
        private void SetPromptOptionsVisibility()
        {
            int deviceType = Context.Device.Identity.DeviceTypeCode;
            int vendorCode = Context.Device.Identity.VendorCode;
            if (deviceType == 61 && vendorCode != 38)
            {
                // The device address checkbox is not set in this branch, so it keeps its XAML
                // visibility.
                ChkZeroFlowOffsetSettings.Visibility = ChkIPAddressSettings.Visibility = ChkWetGasFactorySettings.Visibility = ChkModbusTCPPort.Visibility = Visibility.Collapsed;

                Int32 boardType = Context.Device.Identity.OrionDeviceBoardType;
                Int32 DeviceType = Context.Device.Identity.OrionDeviceType;

                // KDV information is hidden only for board type 22 combined with Orion device type
                // 4 or 8.
                if (boardType == 22)
                {
                    if ((DeviceType == 4 || DeviceType == 8))
                    {
                        ChkKDVinformationSettings.Visibility = Visibility.Collapsed;
                    }
                }
                if (Context.Device.IsFeatureEnabled("IsHart") || (Context.Device.IsFeatureEnabled("IsOffline")))
                {
                    ChkMilliampSettings.Visibility = Visibility.Collapsed;
                }
                // The whole custom group is hidden only when all three remaining options (KDV,
                // address, milliamp) are hidden.
                if ((ChkKDVinformationSettings.Visibility == Visibility.Collapsed) && (ChkDeviceAddressSettings.Visibility == Visibility.Collapsed) && (ChkMilliampSettings.Visibility == Visibility.Collapsed))
                {
                    customUpDownGroups.Visibility = Visibility.Collapsed;
                }
                ChkHARTUniversalModeSettings.Visibility = Visibility.Collapsed;
            }
            else if ((Context.Device.Identity.VendorCode == 38) || (deviceType == 7) || deviceType == 24 || deviceType == 73 || deviceType == 74)
            {
                // Only the container is collapsed; the individual checkboxes keep their current
                // visibility. SetPromptControlState checks each checkbox's own Visibility, so it
                // can still tick them.
                customUpDownGroups.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Sets a known starting point for the default branch; the tests below only narrow
                // it or add IP, Modbus TCP, HART, network and wet gas.
                ChkZeroFlowOffsetSettings.Visibility = Visibility.Visible;
                ChkKDVinformationSettings.Visibility = Visibility.Collapsed;
                ChkMilliampSettings.Visibility = Visibility.Visible;
                ChkIPAddressSettings.Visibility = Visibility.Collapsed;
                ChkWetGasFactorySettings.Visibility = Visibility.Collapsed;
               ChkModbusTCPPort.Visibility = Visibility.Collapsed;
                // HART, offline, or any listed type code hides the milliamp option; all other
                // devices keep it visible.
                if ((Context.Device.IsFeatureEnabled("IsHart")) || (Context.Device.IsFeatureEnabled("IsOffline")) || 
                    (deviceType == 70 || deviceType == 72 || deviceType == 71 ||
                     deviceType == 57 || deviceType == 59 || deviceType == 40 ||
                     deviceType == 50 || deviceType == 54 || deviceType == 55 ||
                     deviceType == 43 || deviceType == 44 || deviceType == 30 ||
                     deviceType == 21 || deviceType == 75 || deviceType == 76 || deviceType == 78 ||
                    deviceType == 79 || deviceType == 82))
                {
                    ChkMilliampSettings.Visibility = Visibility.Collapsed;
                }

                if (Context.Device.IsFeatureEnabled("IsOrionConnected") ||
                    deviceType == 71 || deviceType == 21 || deviceType == 30)
                {
                    ChkZeroFlowOffsetSettings.Visibility = Visibility.Collapsed;
                }
            
                if (deviceType == 43 || deviceType == 44 || deviceType == 72 || deviceType == 78)
                {
                    ChkDeviceAddressSettings.Visibility = Visibility.Collapsed;
                }
                // This collapse test looks only at zero flow, address and milliamp. Boxes made
                // visible after it, such as IP for type 72, stay inside a collapsed group when it
                // fires.
                if ((ChkZeroFlowOffsetSettings.Visibility == Visibility.Collapsed) && (ChkDeviceAddressSettings.Visibility == Visibility.Collapsed) && (ChkMilliampSettings.Visibility == Visibility.Collapsed))
                {
                    customUpDownGroups.Visibility = Visibility.Collapsed;
                }

                if (deviceType == 72 || deviceType == 78)
                {
                    ChkIPAddressSettings.Visibility = Visibility.Visible;
                }
                if (deviceType == 72)
                {
                    // Visible when either condition holds. For example, revision 270 with IsModbus
                    // passes the first; revision 100 offline passes the second; revision 100 with
                    // Modbus while online gives Collapsed.
                    ChkModbusTCPPort.Visibility = ((Context.Device.Identity.SoftwareRevision >= 267) && Context.Device.IsFeatureEnabled("IsModbus")) ||
                        ((Context.Device.Identity.SoftwareRevision >= 30) && Context.Device.IsFeatureSetMatch("IsSimulation Or IsOffline")) ? Visibility.Visible : Visibility.Collapsed;
                }
                //Only enabling HART Universal Settings and Network Settings group visibility if device type supports it
                if (Context.Device.IsThisHARTUniversalModeSupportedDevice)
                {
                    ChkHARTUniversalModeSettings.Visibility = Visibility.Visible;
                }
                else
                {
                    ChkHARTUniversalModeSettings.Visibility = Visibility.Collapsed;
                }
                if (Context.Device.IsFeatureEnabled("IsDisplayTypeWiFi") && Context.Device.IsFeatureEnabled("IsModbus"))
                {
                    ChkNetworkSettings.Visibility = Visibility.Visible;
                }
               
                // Wet gas is offered only for type codes 70 and 72 in the save (2) or restore (5)
                // wizard, for non-HART devices with the feature licensed. Restore also needs a
                // valid license service check.
                if (deviceType == 70 || deviceType == 72)
                {
                    if (Context.Device.SaveorLoadFileConfigurationIndex == 2) //Save Configuration Wizard
                    {
                        if (Context.Device.IsFeatureSetMatch("Not IsHart And IsWetGasMeasurementFeatureLicensed"))
                        {
                            ChkWetGasFactorySettings.Visibility = Visibility.Visible;
                        }
                    }
                    else if (Context.Device.SaveorLoadFileConfigurationIndex == 5) // Restore Configuration Wizard
                    {
                        if (Context.Device.IsFeatureSetMatch("Not IsHart And IsWetGasMeasurementFeatureLicensed") && Context.LicenseService.IsValid("VelledexService"))
                        {
                            ChkWetGasFactorySettings.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the device dash board view.
        /// </summary>
        /// <returns>DeviceDashboardView</returns>
        private DeviceDashboardView GetDeviceDashBoardView()
        {
            if (Context == null || Context.Device == null)
            {
                log.Error("UploadDownloadDeviceWidget :: GetDeviceDashBoardView :: Context or Context.Device is null");
                return null;
            }
            if (Context.Device.IsFeatureEnabled("IsOffline"))
            {
                // Side effect: an offline device gets a one-unit top margin on the group box each
                // time the dashboard is looked up.
                grpuploaddownload.Margin = new Thickness(0, 1, 0, 0);
            }
            Microsoft.Practices.Composite.Regions.IRegion region = (Context.Device as IDeviceUI)._regionManager.Regions["DeviceRegion"];
            string uid = Context.Device.DataSource.Identity.UID.ToString();
            return (DeviceDashboardView)region.GetView(uid + "DeviceBasePanel");
        }

        /// <summary>
        /// Determines whether [is widget maximized].
        /// </summary>
        private void IsWidgetMaximized()
        {
            DeviceDashboardView parent = GetDeviceDashBoardView();
            if (parent != null)  //precautionary 
            {
                _UploadDownloadModel.IsMaximized = parent.GrdTopWidget.Visibility != Visibility.Visible;
            }
            SetMinMaxBtnToolTip();
        }

        /// <summary>
        /// Sets the min max BTN tool tip.
        /// </summary>
        private void SetMinMaxBtnToolTip()
        {
            if (_UploadDownloadModel.IsMaximized)
            {
                _UploadDownloadModel.ToolTipText = Context.ResourceProvider.GetString("RestoreToolTip");
            }
            else
            {
                _UploadDownloadModel.ToolTipText = Context.ResourceProvider.GetString("MaximizeToolTip");
            }
        }

        /// <summary>
        /// Trees the state changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        public void TreeStateChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UploadDownloadItemInfo itemInfo = sender as UploadDownloadItemInfo;
            bool? state = itemInfo.IsSelected;
            // Invoke is synchronous, so the callback returns only after the checkboxes are updated
            // on the UI thread. A null IsSelected (a partly selected item) makes the checkbox
            // indeterminate.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                  delegate()
                  {
                      if (itemInfo.DataItemName.Equals(DeviceAddressGroupName))
                      {
                          ChkDeviceAddressSettings.IsChecked = state;
                      }
                      else if (itemInfo.DataItemName.Equals(MilliampTrimGroupName))
                      {
                          ChkMilliampSettings.IsChecked = state;
                      }
                      else if (itemInfo.DataItemName.Equals(ZeroFlowGroupName))
                      {
                          ChkZeroFlowOffsetSettings.IsChecked = state;
                      }
                      else if (itemInfo.DataItemName.Equals(KdvInfoGroupName))
                      {
                          ChkKDVinformationSettings.IsChecked = state;
                      }
                      else if (itemInfo.DataItemName.Equals(IPAddressGroupName))
                      {
                          ChkIPAddressSettings.IsChecked = state;
                      }
                      else if (itemInfo.DataItemName.Equals(URDTemplateGroupName))
                      {
                          chkURDTemplateSettings.IsChecked = state;
                      }
                      else if (itemInfo.DataItemName.Equals(ModbusTCPPortSettingsGroupName))
                      {
                          ChkModbusTCPPort.IsChecked = state;
                      }

                      // A change on the "Configuration" node outside a save operation copies each
                      // special child's selection into its checkbox. HART, network and wet gas are
                      // not handled in this loop.
                      if (itemInfo.DataItemName.Equals("Configuration") && !_UploadDownloadModel.IsSaveOperation)
                      {
                          _SpecialTreeItems.ForEach(item =>
                          {
                              _UpDownInfo = itemInfo.Children.Find(x => x.DataItemName == item);
                              if (_UpDownInfo != null)
                              {
                                  if (_UpDownInfo.DataItemName.Equals(DeviceAddressGroupName))
                                  {
                                      ChkDeviceAddressSettings.IsChecked = _UpDownInfo.IsSelected;
                                  }
                                  if (_UpDownInfo.DataItemName.Equals(KdvInfoGroupName))
                                  {
                                      ChkKDVinformationSettings.IsChecked = _UpDownInfo.IsSelected;
                                  }
                                  if (_UpDownInfo.DataItemName.Equals(MilliampTrimGroupName))
                                  {
                                      ChkMilliampSettings.IsChecked = _UpDownInfo.IsSelected;
                                  }
                                  if (_UpDownInfo.DataItemName.Equals(ZeroFlowGroupName))
                                  {
                                      ChkZeroFlowOffsetSettings.IsChecked = _UpDownInfo.IsSelected;
                                  }
                                  if (_UpDownInfo.DataItemName.Equals(IPAddressGroupName))
                                  {
                                      ChkIPAddressSettings.IsChecked = _UpDownInfo.IsSelected;
                                  }
                                  if (_UpDownInfo.DataItemName.Equals(ModbusTCPPortSettingsGroupName))
                                  {
                                      ChkModbusTCPPort.IsChecked = _UpDownInfo.IsSelected;
                                  }
                              }
                          });
                      }
                      else if (itemInfo.DataItemName.Equals(communicationInfoGroupName))
                      {
                          ChkHARTUniversalModeSettings.IsChecked = state;
                      }
                      else if (itemInfo.DataItemName.Equals(WiFiNetworkSettingsInfo))
                      {
                          ChkNetworkSettings.IsChecked = state;
                      }
                      else if (itemInfo.DataItemName.Equals(WetGasFactorySettingsGroupName))
                      {
                          ChkWetGasFactorySettings.IsChecked = state;
                      }
                  }
                  ));
        }

        /// <summary>
        /// Resource Dictionary Dispose
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UploadDownloadDeviceWidget_Unloaded(object sender, RoutedEventArgs e)
        {

            if (Context != null)
            {
                if (Context.ResourceProvider != null)
                {
                    Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                }
            }
            DeviceDashboardView parent = GetDeviceDashBoardView() as DeviceDashboardView;
            if (parent != null)
            {
                parent.BottomWidgetHolder.SizeChanged -= new SizeChangedEventHandler(BottomWidgetHolder_SizeChanged);
            }
            Loaded -= new RoutedEventHandler(SaveLoadLoaded);
            if (treeSelect != null)
            {
                treeSelect.Initialized -= new EventHandler(treeSelect_Initialized);
                treeSelect.Loaded -= new RoutedEventHandler(treeSelect_Loaded);
            }
            if (deviceDisconnectedEvent != null)
            {
                deviceDisconnectedEvent.Unsubscribe(OnDeviceDisconnected);
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the windowSizeChangedSettings control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        void windowSizeChangedSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // For example, an ActualHeight of 400 gives a height of 345. WPF rejects a negative
            // Height, so a widget shorter than 55 keeps its current height.
            if (ProWidgetContrl.ActualHeight >= 55)
            {
                GrpBoxConfiguration.Height = ProWidgetContrl.ActualHeight - 55;
            }
        }

        /// <summary>
        /// Resources the provider_ language changed.
        /// </summary>
        /// <param name="culture">The culture.</param>
        void ResourceProvider_LanguageChanged(string culture)
        {
            ApplyLabel();

            this.grpuploaddownload.Header = Context.ResourceProvider.GetString(WidgetDefinition.Label);

            this.OnPropertyChanged("WidgetHeader");
            if (uploadbtn)
            {
                _UploadDownloadModel.StartButtonLabel = Context.ResourceProvider.GetString("StartUpload");
            }
            else
            {
                _UploadDownloadModel.StartButtonLabel = Context.ResourceProvider.GetString("StartDownload");
            }
        }

        /// <summary>
        /// Only a value of 1 matters; any other value leaves the operation running.
        /// </summary>
        private void ValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (Convert.ToInt32(args.Value) == 1)
            {
                _UploadDownloadModel.StopOperation();
            }
        }


        private void TreelistCheckBox_Click(object sender, RoutedEventArgs e)
        {
            //Nothing Needed
        }

        /// <summary>
        /// Btns the start_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            _UploadDownloadModel.StartOperation();
        }

        /// <summary>
        /// Handles the Click event of the Stop control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Stop_Click(object sender, EventArgs e)
        {
            _UploadDownloadModel.StopOperation();
        }

        /// <summary>
        /// Cancel Button event to close the widget
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            _UploadDownloadModel.StopOperation();
            OnRequestCloseDeviceWidget();
        }

        /// <summary>
        /// Handles the Click event of the btnMinMax control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnMinMax_Click(object sender, RoutedEventArgs e)
        {
            DeviceDashboardView parent = GetDeviceDashBoardView();
            if (parent != null)
            {
                _UploadDownloadModel.IsMaximized = parent.GrdTopWidget.Visibility == System.Windows.Visibility.Visible;
                if (_UploadDownloadModel.IsMaximized)
                {
                    _UploadDownloadModel.ToolTipText = Context.ResourceProvider.GetString("RestoreToolTip");
                }
                else
                {
                    _UploadDownloadModel.ToolTipText = Context.ResourceProvider.GetString("MaximizeToolTip");
                }
                parent.MinimizeMaximizeWidget();
            }
        }

        /// <summary>
        /// Handles the SizeChanged event of the BottomWidgetHolder control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs"/> instance containing the event data.</param>
        void BottomWidgetHolder_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            DeviceDashboardView parent = GetDeviceDashBoardView();
            if (parent != null && parent.BottomWidgetHolder.ActualHeight >= 70)
            {
                // For example, a holder 500 high gives 430 here; a holder under 70 keeps the height.
                GrpBoxConfiguration.Height = parent.BottomWidgetHolder.ActualHeight - 70;
            }
        }
        /// <summary>
        /// Handles the MouseDown event of the download control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void download_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DownloadConfiguration();
        }
        /// <summary>
        /// Handles the Click event of the btnDownload control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            DownloadConfiguration();
        }
        /// <summary>
        /// Downloads the configuration.
        /// </summary>
        private void DownloadConfiguration() //Save
        {
            uploadbtn = false;
            bddownload.BorderThickness = new Thickness(1);
            string filePath = GetSaveFilePath();
            // check if the user selected a file
            if (string.IsNullOrEmpty(filePath))
            {
                // reset border thickness and do nothing...
                bddownload.BorderThickness = new Thickness(0.0);
            }
            else // otherwise, we have a valid download file
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                ToSelectFilePath.Text = DeviceWidget.ResourceProvider.GetString("DownloadDeviceConfiguration");
                _UploadDownloadModel.StartButtonLabel = Context.ResourceProvider.GetString("StartDownload");
                _UploadDownloadModel.FilePath = filePath;
                _UploadDownloadModel.IsSaveOperation = true;
                grpErrorLabel.Text = Context.ResourceProvider.GetString("DownloadErrorLabel");
                _UploadDownloadModel.Operation = UploadDownloadModel.OperationType.OperationDownload;
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                bddownload.BorderThickness = new Thickness(1, 1, 2, 2);
                bdupload.BorderThickness = new Thickness(0.0);

                _UploadDownloadModel.CustomUpDownEnabled = false;

                // With the URD template ticked the prompt groups are all cleared; otherwise every
                // visible prompt group is ticked, so a plain save starts with them included.
                if (_UploadDownloadModel.URDTemplateIsChecked) //URD Template
                {
                    SetPromptControlState(false);
                }
                else
                {
                    SetPromptControlState(true);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the btnUpload control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            UploadConfiguration();
        }
        /// <summary>
        /// Handles the MouseDown event of the upload control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void upload_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UploadConfiguration();
        }
        /// <summary>
        /// Uploads the configuration.
        /// </summary>
        private void UploadConfiguration() // Load
        {
            uploadbtn = true;
            bdupload.BorderThickness = new Thickness(1);
            string filePath = GetLoadFilePath();
            _UploadDownloadModel.URDTemplateIsChecked = false;
            _UploadDownloadModel.URDTemplateEnabled = false;
            GrpBoxConfiguration.Header = DeviceWidget.ResourceProvider.GetString("Configuration");
            // check if the user selected a file
            if (string.IsNullOrEmpty(filePath))
            {
                // reset border thickness and do nothing...
                bdupload.BorderThickness = new Thickness(0.0);
            }
            else // else we can proceed with the validation for the selected download file...
            {
                // A failed validation returns with the model unchanged. The border keeps the
                // 1,1,2,2 thickness that GetLoadFilePath gave it.
                if (!_UploadDownloadModel.ValidateDownloadFile(filePath, true))
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                    return;
                }
                else
                {
                    // Reads the file's data values into the device's baseline collection before
                    // the model is set for the upload.
                    GetUploadItemCollection(filePath);

                    ToSelectFilePath.Text = DeviceWidget.ResourceProvider.GetString("UploadDeviceConfiguration");
                    _UploadDownloadModel.StartButtonLabel = Context.ResourceProvider.GetString("StartUpload");
                    _UploadDownloadModel.FilePath = filePath;
                    _UploadDownloadModel.IsSaveOperation = false;
                    grpErrorLabel.Text = Context.ResourceProvider.GetString("UploadErrorLabel");
                    _UploadDownloadModel.Operation = UploadDownloadModel.OperationType.OperationUpload;

                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;

                    bdupload.BorderThickness = new Thickness(1, 1, 2, 2);
                    bddownload.BorderThickness = new Thickness(0.0);

                    // Custom groups are enabled for a load, but all visible prompt groups start
                    // unticked so the user chooses which to include.
                    _UploadDownloadModel.CustomUpDownEnabled = true;
                    SetPromptControlState(false);
                }
            }
        }
        /// <summary>
        /// Sets the state of the prompt control.
        /// </summary>
        /// <param name="state">if set to <c>true</c> [state].</param>
        private void SetPromptControlState(bool state)
        {
            if (ChkDeviceAddressSettings.Visibility == Visibility.Visible)
            {
                SetTreeItemState(DeviceAddressGroupName, state);
                ChkDeviceAddressSettings.IsChecked = state;
            }
            if (ChkZeroFlowOffsetSettings.Visibility == Visibility.Visible)
            {
                SetTreeItemState(ZeroFlowGroupName, state);
                ChkZeroFlowOffsetSettings.IsChecked = state;
            }
            if (ChkMilliampSettings.Visibility == Visibility.Visible)
            {
                SetTreeItemState(MilliampTrimGroupName, state);
                ChkMilliampSettings.IsChecked = state;
            }
            if (ChkKDVinformationSettings.Visibility == Visibility.Visible)
            {
                SetTreeItemState(KdvInfoGroupName, state);
                ChkKDVinformationSettings.IsChecked = state;
            }
            if (ChkIPAddressSettings.Visibility == Visibility.Visible)
            {
                SetTreeItemState(IPAddressGroupName, state);
                ChkIPAddressSettings.IsChecked = state;
            }
            if (ChkHARTUniversalModeSettings.Visibility == Visibility.Visible)
            {
                SetTreeItemState(communicationInfoGroupName, state);
                ChkHARTUniversalModeSettings.IsChecked = state;
            }
            if (ChkNetworkSettings.Visibility == Visibility.Visible)
            {
                SetTreeItemState(WiFiNetworkSettingsInfo, state);
                ChkNetworkSettings.IsChecked = state;
                _UploadDownloadModel.CheckIfNetworkSettingsIsSelected(state);
            }
            if (ChkWetGasFactorySettings.Visibility == Visibility.Visible)
            {
                SetTreeItemState(WetGasFactorySettingsGroupName, state);
                ChkWetGasFactorySettings.IsChecked = state;
            }
            if (ChkModbusTCPPort.Visibility == Visibility.Visible)
            {
                SetTreeItemState(ModbusTCPPortSettingsGroupName, state);
                ChkModbusTCPPort.IsChecked = state;
            }
        }
        /// <summary>
        /// Gets the upload item collection.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        private void GetUploadItemCollection(string filePath)
        {
            ItemValueCollection tempColl = new ItemValueCollection();
            Configuration cfg = new Configuration();
            cfg.Load(filePath);
            var section = cfg.GetSection("dataValueSection");
            if (section == null)
            {
                return;
            }

            foreach (ItemValueDefinition itemValDef in section.Children.OfType<ItemValueDefinition>())
            {
                // A duplicate name keeps its first value: entries X=1 then X=2 give X=1.
                if (!tempColl.Contains(itemValDef.Name))
                {
                    tempColl.Add(new ItemValue(itemValDef.Name, itemValDef.Value));
                }
            }

            // Both stiffness-bias names must be present, or Is5700ConfigurationFile is set to
            // false. This method never sets it to true.
            if (!tempColl.Contains("MVLPOExportStiffnessBias") || !tempColl.Contains("MVRPOExportStiffnessBias"))
            {
                Context.Device.Is5700ConfigurationFile = false;
            }

            // Clear empties the old collection object before the new one replaces it, so any other
            // holder of the old reference also sees it empty.
            Context.Device.GetMeterVerificationBaselineCollection.BaselineCollection.Clear();
            Context.Device.GetMeterVerificationBaselineCollection.BaselineCollection = tempColl;
        }

        /// <summary>
        /// Handles the Loaded event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (ProWidgetContrl.ActualHeight >= 40)
            {
                // The guard skips sizing before layout has run, and a height that would be negative.
                GrpBoxConfiguration.Height = ProWidgetContrl.ActualHeight - 40;
            }
            // Bindings inside stkControls resolve against the device rather than the model.
            stkControls.DataContext = Context.Device;
            DeviceDashboardView parent = GetDeviceDashBoardView() as DeviceDashboardView;
            if (parent != null)
            {
                parent.BottomWidgetHolder.SizeChanged += new SizeChangedEventHandler(BottomWidgetHolder_SizeChanged);
            }
            IsWidgetMaximized();
        }
        /// <summary>
        /// Applies the label.
        /// </summary>
        private void ApplyLabel()
        {
            GrpBoxConfiguration.Header = DeviceWidget.ResourceProvider.GetString("Configuration");
            ToSelectFilePath.Text = DeviceWidget.ResourceProvider.GetString("SelectFile");
            Cancel.Content = DeviceWidget.ResourceProvider.GetString("Cancel");
            upload.Label = DeviceWidget.ResourceProvider.GetString("Upload");
            download.Label = DeviceWidget.ResourceProvider.GetString("Download");
            grpErrorLabel.Text = DeviceWidget.ResourceProvider.GetString("grpErrorLabel");
            txtDeviceAddress.Text = Context.ResourceProvider.GetString("IncludeDeviceAddressSettings");
            txtIPAddress.Text = Context.ResourceProvider.GetString("IncludeIPAddressSettings");
            txtMilliamp.Text = Context.ResourceProvider.GetString("IncludeMilliampOutputTrimSettings");
            txtZeroFlowOffset.Text = Context.ResourceProvider.GetString("IncludeZeroFlowOffsetSettings");
            txtKDVInformation.Text = Context.ResourceProvider.GetString("IncludeKDVInformation");
            txtHARTUniversalSettings.Text = Context.ResourceProvider.GetString("IncludeHARTUniversalSettings");
            txtNetworkSettings.Text = Context.ResourceProvider.GetString("IncludeNetworkSettings");
            txtWetGasFactorySettings.Text = Context.ResourceProvider.GetString("txtWetGasFactorySettings");
            txtModbusTCPPort.Text = Context.ResourceProvider.GetString("ModbusTCPPort");
            txtURDTemplate.Text = Context.ResourceProvider.GetString("txtURDTemplate");
        }
        /// <summary>
        /// Gets the widget header.
        /// </summary>
        /// <returns></returns>
        public override object GetWidgetHeader()
        {
            return this.grpuploaddownload.Header;
        }

        /// <summary>
        /// Devices the connected.
        /// </summary>
        /// <param name="device">The device.</param>
        private void DeviceConnected(ClientNDDADevice device)
        {

        }

        /// <summary>
        /// Called when [device disconnected].
        /// </summary>
        /// <param name="device">The device.</param>
        private void OnDeviceDisconnected(ClientNDDADevice device)
        {
            if (Context != null)
            {
                if (device != null && device.DataSource != null && device.DataSource.Identity != null && device.DataSource.Identity.DeviceID != null
                 && device.DeviceID == Context.Device.DeviceID)
                {
                    _UploadDownloadModel.StopOperation();
                }
                else
                {
                    log.Error("UploadDownloadDeviceWidget :: OnDeviceDisconnected() : DeviceID or DataSource or Identity is NULL");
                }
            }
        }

        /// <summary>
        /// in CheckBox clicked we can select checkbox
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        public void CustomGroupCheckBox_Clicked(object sender, RoutedEventArgs e)
        {
            if (sender == ChkDeviceAddressSettings)
            {
                SetTreeItemState(DeviceAddressGroupName, (bool)ChkDeviceAddressSettings.IsChecked);
            }
            else if (sender == ChkMilliampSettings)
            {
                SetTreeItemState(MilliampTrimGroupName, (bool)ChkMilliampSettings.IsChecked);
            }
            else if (sender == ChkZeroFlowOffsetSettings)
            {
                SetTreeItemState(ZeroFlowGroupName, (bool)ChkZeroFlowOffsetSettings.IsChecked);
            }
            else if (sender == ChkKDVinformationSettings)
            {
                SetTreeItemState(KdvInfoGroupName, (bool)ChkKDVinformationSettings.IsChecked);
            }
            else if (sender == ChkIPAddressSettings)
            {
                SetTreeItemState(IPAddressGroupName, (bool)ChkIPAddressSettings.IsChecked);
            }
            else if (sender == ChkHARTUniversalModeSettings)
            {
                SetTreeItemState(communicationInfoGroupName, (bool)ChkHARTUniversalModeSettings.IsChecked);
            }
            else if (sender == ChkNetworkSettings)
            {
                SetTreeItemState(WiFiNetworkSettingsInfo, (bool)ChkNetworkSettings.IsChecked);
                // The network group also tells the model directly whether it is selected.
                _UploadDownloadModel.CheckIfNetworkSettingsIsSelected((bool)ChkNetworkSettings.IsChecked);
            }
            else if (sender == ChkWetGasFactorySettings)
            {
                SetTreeItemState(WetGasFactorySettingsGroupName, (bool)ChkWetGasFactorySettings.IsChecked);
            }
            else if (sender == ChkModbusTCPPort)
            {
                SetTreeItemState(ModbusTCPPortSettingsGroupName, (bool)ChkModbusTCPPort.IsChecked);
            }
        }

        /// <summary>
        /// Sets the state of the tree item.
        /// </summary>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="state">if set to <c>true</c> [state].</param>
        private void SetTreeItemState(string itemName, bool state)
        {
            _UploadDownloadModel.SetItemState(itemName, state);
        }
        /// <summary>
        /// Gets the load file path.
        /// </summary>
        /// <returns></returns>
        private string GetLoadFilePath()
        {
            string loadPath = String.Empty;
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Configuration file (*.pcfg)|*.pcfg|Text files (*.txt)|*.txt|All files (*.*)|*.*";
            dialog.DefaultExt = "pcfg";
            dialog = (OpenFileDialog)ProLinkSettings.CreateOrSaveDialogPath(dialog, DeviceWidget.Name, null);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                loadPath = dialog.FileName.ToString();
                ProLinkSettings.DialogPathUpdate(DeviceWidget.Name, loadPath);
            }
            // Puts the process working directory back to the application path after the dialog.
            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
            bdupload.BorderThickness = new Thickness(1, 1, 2, 2);
            dialog.Dispose();
            return loadPath;
        }
        /// <summary>
        /// Gets the save file path.
        /// </summary>
        /// <returns></returns>
        private string GetSaveFilePath()
        {
            string savePath = String.Empty;
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.DefaultExt = "pcfg";
            dialog.Filter = "Prolink configuration file (*.pcfg)|*.pcfg| Text files (*.txt)|*.txt|All files (*.*)|*.*";
            dialog.RestoreDirectory = true;
            dialog.Title = "Save As";
            dialog = (SaveFileDialog)ProLinkSettings.CreateOrSaveDialogPath(dialog, DeviceWidget.Name, null);

            Regex csReg = new Regex(@"\p{IsCyrillic}+");
            string eachChar;
            string s1 = string.Empty;

            if (Context.Device.Identity.DeviceTypeCode == 60)
            {
                s1 = Context.Device.Identity.DeviceName;
            }
            else
            {
                s1 = Context.Device.DeviceName;
            }

            // Names that contain Cyrillic keep only their Cyrillic characters. Other names have
            // each run of characters outside ASCII letters, digits and space replaced by one
            // underscore.
            if (csReg.IsMatch(Context.ResourceProvider.GetString(s1)))
            {
                eachChar = RemoveSpclCharacter(Context.ResourceProvider.GetString(s1));
            }
            else
            {
                eachChar = System.Text.RegularExpressions.Regex.Replace(Context.ResourceProvider.GetString(s1), @"[^a-zA-Z0-9 ]+", "_");
            }

            // An empty or blank result falls back to the localized "ProLinkIII" string.
            if (eachChar == null || string.IsNullOrWhiteSpace(eachChar))
            {
                eachChar = Context.ResourceProvider.GetString("ProLinkIII");
            }
            // A trailing underscore is dropped, and in that case no URD prefix is added. For
            // example, "Model 5700 (HART)" becomes "Model 5700 _HART_" and then "Model 5700
            // _HART".
            if (eachChar[eachChar.Length - 1] == Convert.ToChar("_"))
            {
                dialog.FileName = (eachChar.Substring(0, eachChar.Length - 1)) ?? "";
            }
            else
            {
                // With URD ticked a name such as "Sensor A" is suggested as "URD_Sensor A".
                if (_UploadDownloadModel.URDTemplateIsChecked)
                {
                    dialog.FileName = "URD" + "_" + eachChar;
                }
                else
                {
                    dialog.FileName = eachChar;
                }
            }
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                savePath = dialog.FileName.ToString();
                ProLinkSettings.DialogPathUpdate(DeviceWidget.Name, savePath);
                string extension = Path.GetExtension(savePath);
                try
                {
                    // Passes in the extension already on the chosen path; an exception here is
                    // logged and savePath is returned as it stands.
                    FileHelper.AppendFileExtension(extension, ref savePath);
                }
                catch (Exception ex)
                {
                    log.Error("Unable to Append File Extension during Save Configuration in UpLoad/DownLoad Screen.", ex);
                }
            }
            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
            bddownload.BorderThickness = new Thickness(1, 1, 2, 2);
            dialog.Dispose();
            return savePath;
        }

        /// <summary>
        /// Removes the SPCL character.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns></returns>
        public static string RemoveSpclCharacter(string str)
        {
            StringBuilder CS = new StringBuilder();
            Regex csReg = new Regex(@"\p{IsCyrillic}+");

            string id = str;
            for (int i = 0; i < id.Length; i++)
            {
                char ch = id[i];
                if (csReg.IsMatch(ch.ToString()))
                {
                    CS.Append(ch);
                }
            }
            return CS.ToString();
        }

        /// <summary>
        /// Determines whether [is it safe to close].
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns>
        ///   <c>true</c> if [is it safe to close] [the specified status]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsItSafeToClose(ref string status)
        {
            if (this._UploadDownloadModel._OperationStatus == ViewModels.UploadDownloadModel.OperationStatus.OperationStarted)
            {
                status = this.GetDeviceDisplyNameAsLikeTabControl() + " , " + Context.ResourceProvider.GetString("Upload_DownloadInProcess");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the name of the device disply as like tab control.
        /// </summary>
        /// <returns></returns>
        protected string GetDeviceDisplyNameAsLikeTabControl()
        {
            string displyStr = Context.Device.Identity.DeviceTag;
            if (Context.Device.Identity.ContainsKey("IPADDRESS") && Context.Device.Identity.ContainsKey("PORT"))
            {
                displyStr = displyStr + "[" + Context.Device.Identity["IPADDRESS"].ToString() + ":" + Context.Device.Identity["PORT"].ToString() + "] - " + Context.Device.DeviceName;
            }
            else
            {
                displyStr = displyStr + "[" + Context.Device.Identity.Address.ToString() + "] - " + Context.ResourceProvider.GetString(Context.Device.DeviceName);

            }
            return displyStr;
        }




        #region IDIsposable Members

        /// <summary>
        /// The disposed
        /// </summary>
        bool disposed = false;
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="isDisposable"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool isDisposable)
        {
            if (disposed)
            {
                return; // If disposed already return
            }
            if (isDisposable)
            {
                Loaded -= new RoutedEventHandler(SaveLoadLoaded);
                treeSelect.Initialized -= new EventHandler(treeSelect_Initialized);
                treeSelect.Loaded -= new RoutedEventHandler(treeSelect_Loaded);
                Start.Click -= btnStart_Click;
                Cancel.Click -= Stop_Click;
                SearchCntrl.txtsearch.TextChanged -= txtsearch_TextChanged;

                if (Context != null)
                {
                    if (Context.ResourceProvider != null)
                    {
                        Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                    }
                }
                if (DeviceWidget != null)
                {
                    if (DeviceWidget.ResourceProvider != null)
                    {
                        DeviceWidget.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                    }

                }
                if (Context != null && Context.Device != null && Context.Device.windowSizeChangedSettings != null)
                {
                    Context.Device.windowSizeChangedSettings.PropertyChanged -= new PropertyChangedEventHandler(windowSizeChangedSettings_PropertyChanged);
                }
                if (ValueContainer != null)
                {
                    ValueContainer.ValueChanged -= ValueContainer_ValueChanged;
                }
                if (EventAggregator != null)
                {
                    var connectedEvent = EventAggregator.GetEvent<DeviceConnectedEvent>();
                    if (connectedEvent != null)
                    {
                        connectedEvent.Unsubscribe(DeviceConnected);
                    }
                }

                this.Unloaded -= UploadDownloadDeviceWidget_Unloaded;
                if (WidgetDefinition != null)
                {
                    // WidgetDefinition's setter writes Definition, so setting null clears the base
                    // definition too.
                    WidgetDefinition.Dispose();
                    WidgetDefinition = null;
                }
                if (_UploadDownloadModel != null)
                {
                    _UploadDownloadModel.StopOperation();
                    _UploadDownloadModel.Dispose();
                }
            }
            // Indicating that we have already disposed.
            disposed = true;
            base.Dispose(isDisposable);
        }
        /// <summary>
        /// Finaliser replacing destructor in C#
        /// </summary>
        ~UploadDownloadDeviceWidget()
        {
            // Passes false so none of the managed unhooking runs from the finalizer thread.
            Dispose(false);
        }
        #endregion
        /// <summary>
        /// Marks the tree's wheel event handled and raises a fresh MouseWheel with the same delta
        /// on the tree's logical parent, so the surrounding container scrolls instead of the
        /// TreeView. A null parent would throw.
        /// </summary>
        void treeSelect_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if ((sender is System.Windows.Controls.TreeView) && !e.Handled)
            {
                e.Handled = true;
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((System.Windows.Controls.Control)sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// To control the visibility of the URD option depending on the device type
        /// </summary>
        public void URDVisibility()
        {

            int deviceTypeCode = Context.Device.Identity.DeviceTypeCode;

            if (deviceTypeCode != 0 && Context.Device.IsFeatureEnabled("IsURD") && Context.Device.SaveorLoadFileConfigurationIndex != 5 && Context.Device.IsFeatureSetMatch("Not IsHart"))
            {
                switch (deviceTypeCode)
                {
                    case 22:
                    case 36:
                    case 37:
                    case 38:
                    case 39:
                    case 41:
                    case 42:
                    case 43:
                    case 44:
                    case 52:
                    case 54:
                    case 55:
                    case 57:
                    case 58:
                    case 59:
                    case 65:
                    case 70:
                    case 71:
                    case 72:
                    case 73:
                    case 74:
                    case 75:
                    case 76:
                    case 78:
                    case 361:
                        chkURDTemplateSettings.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        /// <summary>
        /// chkURDTemplateSettings checkbox click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkURDTemplateSettings_Click(object sender, RoutedEventArgs e)
        {
            if (_UploadDownloadModel != null)
            {
                if (_UploadDownloadModel.URDTemplateIsChecked)
                {
                    _UploadDownloadModel.TreeControlEnable = false;
                    GrpBoxConfiguration.Header = DeviceWidget.ResourceProvider.GetString("ConfigurationURD");
                    bddownload.IsEnabled = true;
                    bdupload.IsEnabled = true;
                    SetPromptControlState(false);
                    _UploadDownloadModel.GroupCollection.Clear();
                    // Replaces the model's download groups with the URD tree after the visible
                    // group collection has been cleared.
                    _UploadDownloadModel._DownloadGroupCollection = _UploadDownloadModel.InitializeTreeURD(false, true,false);
                }
                else
                {
                    // The operation is saved as a string before Initialize rebuilds the tree, then
                    // compared below to restore a download selection.
                    OperationType = Convert.ToString(_UploadDownloadModel.Operation);
                    _UploadDownloadModel.TreeControlEnable = true;
                    GrpBoxConfiguration.Header = DeviceWidget.ResourceProvider.GetString("Configuration");
                    // Must pass the same callback and group set as Initialize. _SpecialTreeItems
                    // is not refreshed here, so it keeps the list taken at startup.
                    _UploadDownloadModel.Initialize(new PropertyChangedEventHandler(TreeStateChanged), new HashSet<string> { DeviceAddressGroupName, IPAddressGroupName, MilliampTrimGroupName, ZeroFlowGroupName, KdvInfoGroupName, communicationInfoGroupName, WiFiNetworkSettingsInfo, WetGasFactorySettingsGroupName, ModbusTCPPortSettingsGroupName });

                    // Only a download is restored, by setting Operation again, showing the file
                    // path panel and enabling Start; an upload selection is not restored here.
                    if (OperationType == Convert.ToString(UploadDownloadModel.OperationType.OperationDownload))
                    {
                        _UploadDownloadModel.Operation = UploadDownloadModel.OperationType.OperationDownload;
                        _UploadDownloadModel.StkFilePathVisibility = Visibility.Visible;
                        _UploadDownloadModel.StartButtonEnable = true;
                    }
                     SetPromptControlState(true);
             
                }

            }
        }
    }
}
