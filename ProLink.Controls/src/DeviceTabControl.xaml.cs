/*
 * Shows one device as a tab: its icon, tag, firmware version, address, sensor, connection state
 * and status icons, and a context menu built from the device's navigation configuration.
 * Initialize runs from the full constructor, or when the DataContext becomes a DeviceDashboardView
 * or a ClientNDDADevice. It binds the grid to the device, subscribes to value containers and to
 * device property changes, and finishes with NewDeviceTab and SetTag. Later value changes update
 * shared fields such as SensorModel, SensorNumber and the identity address, then rerun
 * UpdateSensorInfo, SetTag or NewDeviceTab, and SetTag builds its tooltip from the texts those
 * calls set. A click on the connection area publishes ShowMenuEvent, the matching tab builds,
 * prunes and opens the menu on the UI thread, and a menu click either disconnects the device or
 * publishes a LaunchUseCaseEvent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Unity;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Client;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using ProLink.Infrastructure.Events;
using NLog;
using System.Diagnostics;
using ProLink.Core.Common;
using System.Linq;
using ProLink.MessageBox;
using System.Threading;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for DeviceTabControl.xaml
    /// </summary>
    public partial class DeviceTabControl : UserControl
    {
        #region DependencyProperty
        /// <summary>
        /// The five visibility properties start with connection info, status info and the alert
        /// icon visible, and status and select collapsed. The wrappers below go through GetValue
        /// and SetValue, so XAML bindings and styles can set them.
        /// </summary>
        public static readonly DependencyProperty ConnInfoVisibilityProperty = DependencyProperty.Register("ConnInfoVisibility", typeof(Visibility), typeof(DeviceTabControl), new UIPropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty StatusInfoVisibilityProperty = DependencyProperty.Register("StatusInfoVisibility", typeof(Visibility), typeof(DeviceTabControl), new UIPropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty StatusVisibilityProperty = DependencyProperty.Register("StatusVisibility", typeof(Visibility), typeof(DeviceTabControl), new UIPropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty SelectVisibilityProperty = DependencyProperty.Register("SelectVisibility", typeof(Visibility), typeof(DeviceTabControl), new UIPropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty AlertStatusIconVisibilityProperty = DependencyProperty.Register("AlertStatusIconVisibility", typeof(Visibility), typeof(DeviceTabControl), new UIPropertyMetadata(Visibility.Visible));
        /// <summary>
        /// The device this tab shows. Initialize replaces it on every call, and nearly every other
        /// method reads it without a null check, so they assume Initialize has already set it.
        /// </summary>
        private ClientNDDADevice _Device;
        #endregion

        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Replaced by a fresh ContextMenu each time ShowContextMenu runs, so items never build up
        /// across openings.
        /// </summary>
        private ContextMenu contextMenu = new ContextMenu();
        private IUnityContainer _container;
        /// <summary>
        /// Set when SetOnline shows the session-expired message, so later status changes do not
        /// show it again. Initialize clears it when a device is bound again.
        /// </summary>
        private bool isPopupPresent = false;
        private IEventAggregator _eventAggregator = null;
        private IResourceProvider _ResourceProvider;
        private ILicenseService _licenseService;
        /// <summary>
        /// Set only when the DataContext is a DeviceDashboardView. It supplies the container, event
        /// aggregator and device used to initialize the tab.
        /// </summary>
        private DeviceDashboardView deviceBasePanel;
        /// <summary>
        /// SensorNumber holds the display index "1" or "2". It stays empty unless an ECP820 sensor
        /// index has been read, and is passed to UpdateSensorInfo with SensorModel, the trimmed
        /// SensorType_Str16 or SensorType_Model text.
        /// </summary>
        private string SensorNumber = string.Empty;
        private string SensorModel = string.Empty;

        /// <summary>
        /// Sets Unity Container for Composite UI.
        /// </summary>
        public IUnityContainer Container
        {
            get { return _container; }
            set { _container = value; }
        }

        public Visibility ConnInfoVisibility
        {
            get { return (Visibility)GetValue(ConnInfoVisibilityProperty); }
            set { SetValue(ConnInfoVisibilityProperty, value); }
        }

        public Visibility StatusInfoVisibility
        {
            get { return (Visibility)GetValue(StatusInfoVisibilityProperty); }
            set { SetValue(StatusInfoVisibilityProperty, value); }
        }

        public Visibility StatusVisibility
        {
            get { return (Visibility)GetValue(StatusVisibilityProperty); }
            set { SetValue(StatusVisibilityProperty, value); }
        }

        public Visibility SelectVisibility
        {
            get { return (Visibility)GetValue(SelectVisibilityProperty); }
            set { SetValue(SelectVisibilityProperty, value); }
        }

        public Visibility AlertStatusIconVisibility
        {
            get { return (Visibility)GetValue(AlertStatusIconVisibilityProperty); }
            set { SetValue(AlertStatusIconVisibilityProperty, value); }
        }

        /// <summary>
        /// Used when the control is created from XAML. The device and services arrive later through
        /// the DataContextChanged handler.
        /// </summary>
        public DeviceTabControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The container and aggregator are stored before Initialize because Initialize resolves
        /// ILicenseService from _container. The Unloaded handler is attached after Initialize has
        /// subscribed to language changes.
        /// </summary>
        public DeviceTabControl(IUnityContainer container, IEventAggregator eventAggregator, Visibility visible, ClientNDDADevice device)
        {
            InitializeComponent();

            _container = container;
            _eventAggregator = eventAggregator;
            _Device = device;

            //Initialize device with same info
            Initialize(device);

            Unloaded += DeviceTabControl_Unloaded;
        }

        void DeviceTabControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches the language handler when the tab leaves the visual tree, so the resource
            // provider no longer calls into it.
            _Device.ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
        }

        private void DeviceImageControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The DataContext is either a dashboard view, which also supplies the container,
            // aggregator and device and subscribes to ShowMenuEvent, or a bare device, which only
            // reinitializes the tab. Any other value changes nothing.
            deviceBasePanel = e.NewValue as DeviceDashboardView;
            if (deviceBasePanel != null)
            {
                _container = deviceBasePanel.Container;
                _eventAggregator = deviceBasePanel.EventAggregator;
                //Initialize Tab Control for given device.            
                Initialize(deviceBasePanel.Context.Device);
                // ThreadOption.UIThread runs OnShowMenu on the UI thread, and the final true keeps
                // a strong reference to this subscriber. Every tab subscribes to the same event,
                // which is why OnShowMenu compares the payload with itself.
                _eventAggregator.GetEvent<ShowMenuEvent>().Subscribe(OnShowMenu, ThreadOption.UIThread, true);
            }
            else if (e.NewValue is ClientNDDADevice)
            {
                _Device = e.NewValue as ClientNDDADevice;
                Initialize(_Device);
            }
        }

        /// <summary>
        /// Each subscribed tab receives every ShowMenuEvent. Only the tab passed as payload
        /// continues, and it queues ShowContextMenu on the thread pool, which then marshals back to
        /// the UI dispatcher.
        /// </summary>
        void OnShowMenu(DeviceTabControl tab)
        {
            if (tab == this)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(ShowContextMenu));
            }
        }

        private void SetAddress()
        {
            //For WiFi devices show the SSID instead of the address
            if (_Device.IsFeatureEnabled("IsWiFi"))
            {
                // When a WiFi device reports no WIFISSID, the SSID stays hidden and AddressTag
                // stays visible.
                if (_Device.Identity.ContainsKey("WIFISSID"))
                {
                    SSIDTag.Visibility = Visibility.Visible;
                    // The SSID is held as a hex string and turned into readable text by the
                    // HexStringToNormalString extension before display.
                    SSIDTag.Text = (_Device.Identity["WIFISSID"] as string).HexStringToNormalString();
                    AddressTag.Visibility = Visibility.Collapsed;
                }
            }

            // AddressTag text is set even when a WiFi device has hidden it, because SetTag and
            // other callers rely on the text being current.
            if (_Device.Identity.ContainsKey("IPADDRESS"))
            {
                AddressTag.Text = _Device.ResourceProvider.GetString("IPAddr") + " = " + _Device.Identity["IPADDRESS"];
            }
            else if (_Device.IsFeatureEnabled("IsHart")) // check for Hart device
            {
                AddressTag.Text = _Device.ResourceProvider.GetString("HARTAddr") + " = " + _Device.Identity.Address;
            }
            else if (_Device.IsFeatureEnabled("IsModbus"))// check for Modbus Device
            {
                AddressTag.Text = _Device.ResourceProvider.GetString("ModbusAddr") + " = " + _Device.Identity.Address;
            }
            else
            {
                AddressTag.Text = _Device.ResourceProvider.GetString("Address") + " = <none>";
            }

        }


        /// <summary>
        /// Initializes device to tab.
        /// </summary>
        /// <param name="device"></param>
        private void Initialize(ClientNDDADevice device)
        {
            // Each call rebinds the tab to a device: it resets the popup flag, hooks property
            // changes, sets the DataContext, resolves services, sets the status icon, subscribes
            // to value containers, reads addresses and sensor data, and ends by rebuilding the tab
            // text. Clearing the flag lets a new session show the session-expired message once
            // more.
            if (isPopupPresent)
            {
                isPopupPresent = false;
            }
            _Device = device;
            if (_Device != null)
            {
                // Device property changes drive Device_PropertyChanged, which refreshes the status
                // and communication icons on the UI thread.
                _Device.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Device_PropertyChanged);
            }
            // Bindings inside the grid's XAML read their values from the device set here.
            myGrid.DataContext = device;
            if (_Device != null)
            {
                _ResourceProvider = _Device.Context.ResourceProvider;
            }
            if (_container != null)
            {
                // When no container is set, _licenseService stays null. SetDeviceStatus then shows
                // EmptyIcon for a good status, and menu building skips all license checks.
                _licenseService = _container.Resolve<ILicenseService>();
            }
            // Runs after the license service is resolved because the GOOD case depends on whether
            // it exists.
            SetDeviceStatus();



            // Offline Orion_Hart devices have their curve names copied into the device settings
            // before anything else is shown.
            if (_Device.Context.Device.IsFeatureEnabled("IsOffline") && ((Device)_Device.Context.Device).Identity.DeviceTypeCode == DeviceTypeCode.Orion_Hart)
            {
                AssignCurveNames();
            }

            IValueContainer tagContainer;
            IValueContainer devComStatus;
            string containerName;
            string transmitterRevisionContainerName;
            IValueContainer transmitterIValue;
            {
                try
                {
                    // The icon comes from IDeviceUI when the device implements it. A failure here
                    // or in the language subscription is logged, and Initialize goes on.
                    IDeviceUI ui = _Device as Core.UI.IDeviceUI;
                    if (ui != null)
                        Icon.Source = ui.DeviceIcon as ImageSource;
                    _Device.Context.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }

                // statusInfo shows the localized kind of connection, such as physical, offline or
                // simulated. connectionInfo carries the localized DeviceTools label that opens the
                // menu.
                statusInfo.ConnectionStatus = LoadComboBoxData(_Device.Identity.ConnectionType);
                connectionInfo.ConnectionStatus = _Device.Context.ResourceProvider.GetString("DeviceTools");

                tagContainer = null;
                // The tag container depends on the device type: Tag_Str8_9701 for 9701/9703 and
                // RFT9712, FieldbusTag for 5700E, 5700F, 5700PA and 1600 Fieldbus, and Tag_Str8
                // for all others. valueContainer_ValueChanged checks for exactly these three names
                // before it updates the device tag.
                if (_Device.Identity.DeviceTypeCode == DeviceTypeCode.Micro_Motion_Interface_Unit_9701_9703 ||
                    _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_RFT9712)
                {
                    tagContainer = _Device.GetOrCreateValueContainer("Tag_Str8_9701");
                }
                else if (_Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_5700E_Coriolis ||
                    _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_5700F_Coriolis_ISD ||
                    _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_5700PA ||
                    _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_1600_Coriolis_Fieldbus)
                {
                    tagContainer = _Device.GetOrCreateValueContainer("FieldbusTag");
                }
                else
                {
                    tagContainer = _Device.GetOrCreateValueContainer("Tag_Str8");
                }

                if (tagContainer != null)
                {
                    // valueContainer_ValueChanged takes only the value of these tag containers as
                    // the device tag.
                    tagContainer.ValueChanged += new ValueChangedDelegate(valueContainer_ValueChanged);
                }

                // For 4700 HART, 1600 HART, 1600 Fieldbus and 4700 intrinsically safe devices, the
                // write-protect icon is set now from IsSecureModeEnabled. The write-protection
                // container is then subscribed so later changes set the icon again.
                if (_Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_4700_Coriolis_HART
                    || _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_1600_Coriolis_HART
                    || _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_1600_Coriolis_Fieldbus
                    || _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_4700_Coriolis_HART_Intrinsically_Safe)
                {
                    if (_Device.IsFeatureEnabled("IsSecureModeEnabled"))
                    {
                        ImgWriteProtectStatus.Source = Application.Current.FindResource("WriteProtectIcon") as ImageSource;
                    }
                    else
                    {
                        ImgWriteProtectStatus.Source = Application.Current.FindResource("EmptyIcon") as ImageSource;
                    }

                    IValueContainer enableWriteProtectionOfflnHrt;
                    // HART devices use the HART_EnableWriteProtection container, and the others
                    // use EnableWriteProtection.
                    if (_Device.Context.Device.IsFeatureEnabled("IsHart"))
                    {
                        enableWriteProtectionOfflnHrt = _Device.GetOrCreateValueContainer("HART_EnableWriteProtection");
                    }
                    else
                    {
                        enableWriteProtectionOfflnHrt = _Device.GetOrCreateValueContainer("EnableWriteProtection");
                    }

                    if (enableWriteProtectionOfflnHrt != null)
                    {
                        enableWriteProtectionOfflnHrt.ValueChanged += new ValueChangedDelegate(valueContainer_ValueChanged);
                    }


                }



                // For Micro Motion Orion HART devices, changes to the output board, fork type and
                // gas measurement type also go through valueContainer_ValueChanged, which leaves the
                // device tag as it is for them.
                if (_Device.Identity.DeviceTypeCode == DeviceTypeCode.Orion_Hart && _Device.Identity.VendorCode == VendorCode.Micro_Motion)
                {
                    // Each of the three Orion containers is subscribed only when
                    // GetOrCreateValueContainer returns one.
                    var outputOption = _Device.GetOrCreateValueContainer("OutputOptionBoard");
                    if (outputOption != null)
                        outputOption.ValueChanged += valueContainer_ValueChanged;

                    var forkType = _Device.GetOrCreateValueContainer("ForkType");
                    if (forkType != null)
                        forkType.ValueChanged += valueContainer_ValueChanged;

                    var gasMeasurementType = _Device.GetOrCreateValueContainer("GasMeasurementType");
                    if (gasMeasurementType != null)
                        gasMeasurementType.ValueChanged += valueContainer_ValueChanged;
                }

                // For ALTUS devices of vendor Pelvato_8732, Modbus_Address changes also go to the
                // shared handler, which leaves the tag as it is and sets the write-protect icon
                // again.
                if (_Device.Identity.DeviceTypeCode == DeviceTypeCode.ALTUS &&
                    _Device.Identity.VendorCode == VendorCode.Pelvato_8732)
                {
                    var modbusAddress = _Device.GetOrCreateValueContainer("Modbus_Address");
                    if (modbusAddress != null)
                    {
                        modbusAddress.ValueChanged += valueContainer_ValueChanged;

                    }
                }


                // DeviceCommunicationStatus drives the connection display: "1" means offline and
                // "0" means online. The current value is applied here, and later changes arrive
                // through DevComStatus_ValueChanged. Any other value, or a null one, leaves the
                // display as it is.
                devComStatus = _Device.GetOrCreateValueContainer("DeviceCommunicationStatus");
                if (devComStatus != null)
                {
                    devComStatus.ValueChanged += DevComStatus_ValueChanged;
                }
                if (devComStatus != null)
                {
                    if (devComStatus.Value != null)
                    {
                        string devComStatusValue = devComStatus.Value.ToString();

                        if (devComStatusValue == "1")
                        {
                            SetOffline();
                        }
                        else if (devComStatusValue == "0")
                        {
                            SetOnline();
                        }
                    }
                }


                // The address container depends on the protocol. Devices that are not HART and not
                // on a service port use ModbusSlaveAddress, HART devices use
                // HARTSlaveAddressNickname, and any other device gets no address subscription.
                containerName = string.Empty;
                // IsFeatureSetMatch takes a feature expression string such as "Not IsHart", while
                // IsFeatureEnabled tests a single feature name.
                if (_Device.IsFeatureSetMatch("Not IsHart") && !_Device.IsFeatureEnabled("IsServicePort"))
                {
                    containerName = "ModbusSlaveAddress";
                }
                else if (_Device.IsFeatureEnabled("IsHart"))
                {
                    containerName = "HARTSlaveAddressNickname";
                    // HART devices also copy HartUniversalMode into the identity's
                    // UniversalHartRevision while the address container is chosen.
                    _Device.Identity.UniversalHartRevision = (int)_Device.ReadValue<ushort>("HartUniversalMode");
                }

                if (!string.IsNullOrWhiteSpace(containerName))
                {
                    IValueContainer slaveAddress = _Device.GetOrCreateValueContainer(containerName);

                    // In simulation or offline mode the address is read once now and pushed into
                    // the identity, display name and tab tooltip, without waiting for a change
                    // event.
                    if (_Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                    {
                        int iAddress = _Device.ReadValue<int>(containerName);
                        _Device.Identity.Address = iAddress;

                        SetDeviceDisplayName();
                        //To refresh tab header on connect page.
                        SetTag();
                    }

                    // The subscription is added in every mode, so later address changes reach
                    // slaveAddressNameValueContainer_ValueChanged.
                    if (slaveAddress != null)
                    {
                        slaveAddress.ValueChanged += slaveAddressNameValueContainer_ValueChanged;
                    }
                }

                // SensorType_Str16 is subscribed for every device, so a sensor model change
                // updates the sensor text through SensorModelValueContainer_ValueChanged.
                transmitterRevisionContainerName = "SensorType_Str16";
                transmitterIValue = _Device.GetOrCreateValueContainer(transmitterRevisionContainerName);
                if (!string.IsNullOrWhiteSpace(transmitterRevisionContainerName))
                {
                    if (transmitterIValue != null)
                    {
                        transmitterIValue.ValueChanged += SensorModelValueContainer_ValueChanged;
                    }
                }

                // Devices that are not HART cache TransmitterSoftwareVersionNumber in
                // TransmitterRevision. NewDeviceTab falls back to this cached value when a fresh
                // read gives 0 or the device reports lost communication.
                if (!_Device.IsFeatureEnabled("IsHart"))
                {
                    _Device.TransmitterRevision = _Device.ReadValue<int>("TransmitterSoftwareVersionNumber");
                }

                // For Modbus devices of the listed MVD, I_Series and 2700 types, a
                // HartUniversalMode change triggers RevisionValueContainer_ValueChanged. That
                // handler reads the revision again and rebuilds the tab text.
                IValueContainer HartUniversalModeIValue = _Device.GetOrCreateValueContainer("HartUniversalMode");
                if (_Device.IsFeatureEnabled("IsModbus"))
                {
                    if (_Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_1500_MVD ||
                        _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_2500_MVD ||
                        _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_1700_MVD ||
                        _Device.Identity.DeviceTypeCode == DeviceTypeCode.I_Series ||
                        _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_2700_MVD ||
                        _Device.Identity.DeviceTypeCode == DeviceTypeCode.Modbus_Coriolis_Transmitter ||
                        _Device.Identity.DeviceTypeCode == DeviceTypeCode.MVD2700_Coriolis_Modbus)
                    {
                        if (HartUniversalModeIValue != null)
                        {
                            HartUniversalModeIValue.ValueChanged += RevisionValueContainer_ValueChanged;
                        }
                    }

                }

                // ECP820 takes its sensor model from SensorType_Model and its sensor index from
                // one of two containers. SensorIndexSP is used on a service port, in simulation or
                // offline, and is subscribed for changes. SensorIndexRTU is used otherwise and is
                // read only once here.
                if ((_Device.Identity.DeviceTypeCode == DeviceTypeCode.ECP820))
                {
                    string sensorIndexContainer = string.Empty;

                    transmitterRevisionContainerName = "SensorType_Model";
                    transmitterIValue = _Device.GetOrCreateValueContainer("SensorType_Model");

                    if (_Device.IsFeatureEnabled("IsServicePort") || _Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                    {
                        sensorIndexContainer = "SensorIndexSP";

                        if (!string.IsNullOrWhiteSpace(sensorIndexContainer))
                        {
                            IValueContainer sensorNumberIValue = _Device.GetOrCreateValueContainer(sensorIndexContainer);
                            if (sensorNumberIValue != null)
                            {
                                sensorNumberIValue.ValueChanged += SensorNumberValueContainer_ValueChanged;
                            }
                        }
                    }
                    else
                    {
                        // On the RTU path the other sensor's Modbus slave address is stored in the
                        // identity before the index is read.
                        _Device.Identity.OthrSensorAddress = _Device.ReadValue<ushort>("OthrSensorModbusSlaveAddress");
                        sensorIndexContainer = "SensorIndexRTU";
                    }


                    if (transmitterIValue != null)
                    {
                        transmitterIValue.ValueChanged += SensorModelValueContainer_ValueChanged;
                    }

                    if (!string.IsNullOrWhiteSpace(sensorIndexContainer))
                    {
                        ushort sensorNumberRead = _Device.ReadValue<ushort>(sensorIndexContainer);
                        device.Identity.sensorIndex = sensorNumberRead.ToString();
                        // An index of 0 is shown as sensor "1" and any other value as "2". For
                        // example, a read of 1 stores sensorIndex "1" and SensorNumber "2".
                        SensorNumber = sensorNumberRead.ToString() == "0" ? "1" : "2";
                    }
                }
                // WiFi devices show a role badge whose text is the localized AdminLogIn or
                // OperatorLogIn string, depending on IsAdminLoggedIn.
                if (_Device.IsFeatureEnabled("IsWiFi"))
                {
                    RoleBorder.Visibility = Visibility.Visible;
                    RoleText.Text = _Device.IsFeatureEnabled("IsAdminLoggedIn") ? RoleText.Text = _Device.Context.ResourceProvider.GetString("AdminLogIn")
                        : RoleText.Text = _Device.Context.ResourceProvider.GetString("OperatorLogIn");
                }
                // NewDeviceTab sets the firmware, sensor and address texts first, and SetTag then
                // builds the tooltip from them.
                NewDeviceTab();
                //To refresh tab header on connect page.
                SetTag();

            }
        }

        private void AssignCurveNames()
        {
            // Runs only for Orion specific-gravity or molecular-weight devices. Any other Orion
            // device keeps its curve labels as they are.
            if (_Device.Context.Device.IsFeatureEnabled("IsOrionSpecificGravity") ||
                _Device.Context.Device.IsFeatureEnabled("IsOrionMolecularWeight"))
            {
                object curveName1;
                object curveName2;
                object curveName3;
                object curveName4;
                object curveConfigIndex;
                // All five values are read through out parameters before any label is set, and
                // each curve name is turned into text with ToString.
                _Device.Context.Device.Read("CurveConfigurationIndex", out curveConfigIndex);
                _Device.Context.Device.Read("Curve1Name_Str12", out curveName1);
                _Device.Context.Device.Read("Curve2Name_Str12", out curveName2);
                _Device.Context.Device.Read("Curve3Name_Str12", out curveName3);
                _Device.Context.Device.Read("Curve4Name_Str12", out curveName4);
                // Labels are assigned by curve number, so each name goes to its matching label
                // whatever the order of these lines.
                _Device.Context.Device.Settings.CurveLabels.Curve1Label = curveName1.ToString();
                _Device.Context.Device.Settings.CurveLabels.Curve3Label = curveName3.ToString();
                _Device.Context.Device.Settings.CurveLabels.Curve2Label = curveName2.ToString();
                _Device.Context.Device.Settings.CurveLabels.Curve4Label = curveName4.ToString();
                // Writes back the same CurveConfigurationIndex value that was read at the start,
                // after the labels have been copied.
                _Device.Context.Device.Write("CurveConfigurationIndex", curveConfigIndex);
            }
        }

        private void SetDeviceDisplayName()
        {
            // Builds the display name "[tag] name - Address X". For example, tag FT1, name 4700
            // and address 5 give "[FT1] 4700 - Address 5". An IPADDRESS entry replaces the numeric
            // address. An ALTUS device with an empty name first fetches its model name.
            if (_Device.Identity.DeviceTypeCode == DeviceTypeCode.ALTUS &&
                                string.IsNullOrEmpty(_Device.Identity.DeviceName))
            {
                _Device.GetModelName();
            }

            // ALTUS names have every underscore replaced by a slash, so "A_B" becomes "A/B".
            if (_Device.Identity.DeviceName.Contains("_")
                    && _Device.Identity.DeviceTypeCode == DeviceTypeCode.ALTUS)
            {
                _Device.Identity.DeviceName = _Device.Identity.DeviceName.Replace("_", "/");
            }
            var displayName = "[" + _Device.Identity.DeviceTag + "] " +
                _Device.Identity.DeviceName + " - Address ";

            if (_Device.Identity.ContainsKey("IPADDRESS"))
            {
                displayName += _Device.Identity["IPADDRESS"].ToString();
            }
            else
            {
                displayName += _Device.Identity.Address.ToString();
            }

            // The same text goes to both the device and its identity, so both display names stay
            // equal.
            _Device.DisplayName = displayName;
            _Device.Identity.DisplayName = _Device.DisplayName;
        }

        private void slaveAddressNameValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // Null arguments or values are ignored. Otherwise the address is applied, and the
            // display name, address text and tooltip are refreshed in that order, because SetTag
            // reads AddressTag.Text.
            if (args != null && args.Value != null)
            {
                // Convert.ToInt32 throws for a value it cannot convert, and this handler does not
                // catch that exception.
                int address = Convert.ToInt32(args.Value);
                _Device.Identity.Address = address;

                SetDeviceDisplayName();

                SetAddress();
                //To set Tag Control Tool Tip
                SetTag();
            }
        }

        void ResourceProvider_LanguageChanged(string culture)
        {
            // Only the connection kind and the DeviceTools label are localized again here. Other
            // texts keep their language until their own refresh runs.
            statusInfo.ConnectionStatus = LoadComboBoxData(_Device.Identity.ConnectionType);
            connectionInfo.ConnectionStatus = _Device.Context.ResourceProvider.GetString("DeviceTools");
        }

        private void DevComStatus_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            try
            {
                // A value of 1 sets the offline display and 0 sets the online display. A
                // conversion failure is caught and logged.
                if (args != null && args.Value != null)
                {
                    int comStatus = Convert.ToInt32(args.Value);

                    if (comStatus == 1)//DisConnected
                    {
                        SetOffline();
                    }
                    else if (comStatus == 0)//Connected
                    {
                        SetOnline();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        private void SetOnline()
        {
            // Returns without a change when the device, its data source, its identity or its
            // connection type is missing.
            if (_Device == null || _Device.DataSource == null || _Device.Identity == null || _Device.Identity.ConnectionType == null)
            {
                return;
            }



            // On WiFi devices, SessionStatus is read first. If the read succeeds, the value is 0
            // and no popup is open, the tab detaches its handlers, disconnects the device and
            // shows a SessionExpired message.
            if (_Device.IsFeatureEnabled("IsWiFi")) // WiFi is enable
            {
                int sessionState = -1;
                object sessionStat;
                if (StatusCode.IsGood(_Device.Read("SessionStatus", out sessionStat)))
                {
                    // If parsing fails, TryParse sets sessionState to 0, and the check below
                    // treats that the same as an ended session.
                    int.TryParse(sessionStat.ToString(), out sessionState);
                    if (sessionState == 0 && !isPopupPresent)// if enabled and current session is no more valid
                    {

                        // The flag is set before anything else, so a status change while the
                        // message box is open does not show the message again.
                        isPopupPresent = true;
                        //Remove Binding
                        IValueContainer comValueContainer = _Device.GetOrCreateValueContainer("DeviceCommunicationStatus");
                        if (comValueContainer != null)
                        {
                            // A newly created delegate removes the earlier handler because
                            // delegates compare equal by target and method. With both handlers
                            // gone, status changes no longer reach this tab.
                            comValueContainer.ValueChanged -= new ValueChangedDelegate(DevComStatus_ValueChanged);
                        }
                        _Device.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Device_PropertyChanged);
                        DisconnectDevice();
                        ProlinkMessageBox.Show(_ResourceProvider.GetString("SessionExpired"), "", MessageBoxButtons.OK, MessageBoxImage.Information);
                    }
                }
            }

            // The connection text is then refreshed for every device, including the WiFi device
            // whose session has just ended.
            if (_Device != null)
            {
                if (_Device.Identity != null)
                {
                    statusInfo.ConnectionStatus = LoadComboBoxData(_Device.Identity.ConnectionType);
                }
            }
            // Icons are chosen by exact comparison of the localized connection text with the
            // literals "Connected", "Simulated" and "Offline". For any other text the icon stays
            // as it was. The Connected case also reruns NewDeviceTab to refresh the version and
            // sensor texts.
            if (statusInfo.ConnectionStatus == "Connected")
            {
                statusInfo.ConnectionImagePath = Application.Current.FindResource("PhysicalDevice") as ImageSource;
                NewDeviceTab();
            }
            if (statusInfo.ConnectionStatus == "Simulated")
            {
                statusInfo.ConnectionImagePath = Application.Current.FindResource("SimulatedDeviceIcon") as ImageSource;
            }
            if (statusInfo.ConnectionStatus == "Offline")
            {
                statusInfo.ConnectionImagePath = Application.Current.FindResource("OfflineDeviceIcon") as ImageSource;
            }
        }

        private void SetOffline()
        {
            // The offline state shows the localized Disconnected text and DisConnectedIcon, and it
            // clears the device status icon.
            statusInfo.ConnectionStatus = GetString("Disconnected");
            statusInfo.ConnectionImagePath = Application.Current.FindResource("DisConnectedIcon") as ImageSource;
            ImgDeviceStatus.Source = Application.Current.FindResource("EmptyIcon") as ImageSource;
        }

        private void valueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // This handler is shared by the tag, write-protection, Orion option and Modbus address
            // containers. A null value is ignored.
            if (args.Value != null)
            {
                // Blocks the thread that raised the change for one second before the tag and icon
                // are updated.
                System.Threading.Thread.Sleep(1000);//Added Sleep time because of reading values taking longer time..

                // Only a tag container's value is taken as the new device tag; write protection,
                // the Orion option containers and the Modbus address leave it as it is.
                if (args.Name == "Tag_Str8" || args.Name == "Tag_Str8_9701" || args.Name == "FieldbusTag")
                {
                    _Device.Identity.DeviceTag = args.Value.ToString();
                    SetTag();
                }

                // Only 4700 HART and 1600 Fieldbus devices in secure mode get the write-protect
                // icon here. Every other device type, and those two without secure mode, get
                // EmptyIcon.
                if (_Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_4700_Coriolis_HART
                    || _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_1600_Coriolis_Fieldbus)
                {
                    if (_Device.IsFeatureEnabled("IsSecureModeEnabled"))
                    {
                        ImgWriteProtectStatus.Source = Application.Current.FindResource("WriteProtectIcon") as ImageSource;
                        return;
                    }
                }

                ImgWriteProtectStatus.Source = Application.Current.FindResource("EmptyIcon") as ImageSource;
            }
        }


        /// <summary>
        /// Sets Tag information in Control
        /// </summary>
        protected void SetTag()
        {
            // Sets the visible tag with its trailing spaces removed and builds the multi-line
            // tooltip from texts that SetAddress, NewDeviceTab and UpdateSensorInfo set. For that
            // reason it runs after them.
            DeviceTag.Text = _Device.Identity.DeviceTag.ToString().TrimEnd();
            // WiFi devices show the SSID line in place of the address and skip the port check.
            if (_Device.IsFeatureEnabled("IsWiFi")) // WiFi is enable
            {
                myGrid.ToolTip = DeviceTag.Text + "\n" + FirmwareTag.Text + "\n" + SSIDTag.Text + "\n" + SensorTag.Text;
                return;
            }
            // An IPADDRESS entry gives tag, firmware, address and sensor lines, with no port line.
            if (_Device.Identity.ContainsKey("IPADDRESS"))
            {
                myGrid.ToolTip = DeviceTag.Text + "\n" + FirmwareTag.Text + "\n" + AddressTag.Text + "\n" + SensorTag.Text;

            }
            else if (_Device.IsFeatureEnabled("IsHart") || _Device.IsFeatureEnabled("IsModbus"))
            {
                // HART or Modbus devices with a serial port add a fifth line with the localized
                // SerialPort label and the port name.
                if (!string.IsNullOrEmpty(_Device.Identity.Port))
                {
                    var strPortProtocolInfo = _Device.ResourceProvider.GetString("SerialPort") + " = " + _Device.Identity.Port;
                    myGrid.ToolTip = DeviceTag.Text + "\n" + FirmwareTag.Text + "\n" + AddressTag.Text + "\n" + SensorTag.Text + "\n" + strPortProtocolInfo;
                }
                else
                {
                    myGrid.ToolTip = DeviceTag.Text + "\n" + FirmwareTag.Text + "\n" + AddressTag.Text + "\n" + SensorTag.Text;
                }
            }
            else
            {
                myGrid.ToolTip = DeviceTag.Text + "\n" + FirmwareTag.Text + "\n" + AddressTag.Text + "\n" + SensorTag.Text;
            }
        }

        /// <summary>
        /// creates new device tab.
        /// </summary>
        public void NewDeviceTab()
        {
            // Builds "name  v version" for FirmwareTag and stores the short type name on the
            // device. It also refreshes the sensor and address texts. The version format depends
            // on the protocol, the vendor code and the revisions the device reports.
            String version = string.Empty;
            int firmwareVersion = _Device.Identity.SoftwareRevision;
            // SensorModel is read from the device again on every call, so a model set by a change
            // handler is replaced by the current device value.
            SensorModel = _Device.ReadValue<string>("SensorType_Str16").Trim();
            if (!string.IsNullOrWhiteSpace(firmwareVersion.ToString()))
            {
                // Live HART devices, meaning not simulated and not offline, use this branch.
                // Simulated or offline HART devices fall through to the Modbus or generic
                // branches.
                if (_Device.IsFeatureEnabled("IsHart")
                    && !_Device.IsFeatureEnabled("IsSimulation")
                    && !_Device.IsFeatureEnabled("IsOffline"))
                {
                    // Vendor code 38 gives "universal.fielddevice.firmware", for example 7, 3 and
                    // 12 give "7.3.12".
                    if (_Device.Identity.VendorCode == 38)
                    {
                        version = _Device.Identity.UniversalRevision + "." + _Device.Identity.FieldDeviceRevision + "." + firmwareVersion;
                    }
                    else
                    {
                        // Other vendors divide the firmware by 10. In the custom format the x is
                        // copied literally, so 25 gives "2.5x".
                        version = String.Format("{0:0.0x}", Convert.ToDouble(firmwareVersion) / 10);
                    }
                    UpdateSensorInfo(SensorModel, string.Empty);
                }
                else if (_Device.IsFeatureEnabled("IsModbus"))
                {
                    // For Modbus devices, vendor code 38 divides the firmware by 10 with one
                    // decimal, so 25 gives "2.5".
                    if (_Device.Identity.VendorCode == 38)
                    {
                        version = firmwareVersion.ToString();
                        version = String.Format("{0:0.0}", Convert.ToDouble(version) / 10);
                    }
                    else
                    {
                        // Other Modbus vendors read TransmitterSoftwareVersionNumber and pass it
                        // to the shell title before any fallback is applied.
                        int transmitterRevision = _Device.ReadValue<int>("TransmitterSoftwareVersionNumber");
                        _Device.ShellTitleUpdate.DeviceDisplayVersion = transmitterRevision;
                        // The cached TransmitterRevision replaces the read value in two cases. The
                        // first is a Gen5, 4700, 4700 intrinsically safe or 1600 HART device whose
                        // read gives 0. The second is any other device whose communication status
                        // is 1.
                        if (((_Device.IsGen5Device || _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_4700_Coriolis_HART
                            || _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_4700_Coriolis_HART_Intrinsically_Safe
                            || _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_1600_Coriolis_HART
                            ) && transmitterRevision == 0)
                            || (_Device.IsGen5Device == false && _Device.Identity.DeviceTypeCode != DeviceTypeCode.Transmitter_4700_Coriolis_HART
                            && _Device.Identity.DeviceTypeCode != DeviceTypeCode.Transmitter_4700_Coriolis_HART_Intrinsically_Safe
                            && _Device.Identity.DeviceTypeCode != DeviceTypeCode.Transmitter_1600_Coriolis_HART
                            && _Device.DeviceCommunicationStatus == 1)
                            )
                        {
                            transmitterRevision = _Device.TransmitterRevision;
                        }

                        // A positive revision is divided by 100 with two decimals, so 123 gives
                        // "1.23". Otherwise the firmware is divided by 10, so 25 gives "2.50".
                        if (transmitterRevision > 0)
                        {
                            version = String.Format("{0:0.00}", Convert.ToDouble(transmitterRevision) / 100);
                        }
                        else
                        {
                            version = String.Format("{0:0.00}", Convert.ToDouble(firmwareVersion) / 10);
                        }
                    }
                    UpdateSensorInfo(SensorModel, SensorNumber);
                }
                else
                {
                    if (_Device.Identity.VendorCode == VendorCode.Pelvato_8732)
                    {
                        int fldDevRevison = _Device.ReadValue<int>("FieldDeviceRevision");
                        int universalRevision = _Device.ReadValue<int>("UniversalRevision");
                        int softwareRevision = _Device.ReadValue<int>("SoftwareRevision");

                        // The Pelvato_8732 vendor builds its version from three separately read
                        // revisions, for example 7.3.12.
                        version = universalRevision.ToString() + "." + fldDevRevison.ToString() + "." + softwareRevision.ToString();
                    }
                    else
                    {
                        // Devices of other protocols, and other vendors, divide the firmware by 10
                        // with two decimals, so 25 gives "2.50".
                        version = String.Format("{0:0.00}", Convert.ToDouble(firmwareVersion) / 10);
                    }

                    if (_Device.Identity.DeviceTypeCode == DeviceTypeCode.K_Series_Channel ||
                        _Device.Identity.DeviceTypeCode == DeviceTypeCode.ECP820)
                    {
                        UpdateSensorInfo(SensorModel, SensorNumber);
                    }
                    else
                    {
                        SensorTag.Text = _Device.ResourceProvider.GetString("Sensor") + " = <none>";
                    }
                }
            }

            // The address text is set before the type name is chosen, and FirmwareTag is written
            // last.
            SetAddress();

            string deviceTypeName = string.Empty;

            // Micro_Motion devices map their type code to a short name, and Orion_Hart asks
            // SetOrionTitle. A code not listed leaves the name empty, so FirmwareTag starts with "
            // v".
            if (_Device.Identity.VendorCode == VendorCode.Micro_Motion)
            {
                switch (_Device.Identity.DeviceTypeCode)
                {
                    case DeviceTypeCode.Transmitter_5700C_Coriolis:
                        {
                            deviceTypeName = "5700C";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_5700E_Coriolis:
                        {
                            deviceTypeName = "5700E";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_5700F_Coriolis_ISD:
                        {
                            deviceTypeName = "5700F";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_5700I_Coriolis_ISD:
                        {
                            deviceTypeName = "5700I";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_5700PA:
                        {
                            deviceTypeName = "5700PA";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_FMT_4wire:
                        {
                            deviceTypeName = "FMT";
                            break;
                        }
                    case DeviceTypeCode.VFFMT:
                        {
                            deviceTypeName = "FMTP";
                            break;
                        }
                    case DeviceTypeCode.K_Series_Channel:
                        {
                            deviceTypeName = "K Series";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_9739:
                        {
                            deviceTypeName = "MVD9739";
                            break;
                        }
                    case DeviceTypeCode.Coriolis_Professional:
                        {
                            deviceTypeName = "CP";
                            break;
                        }
                    case DeviceTypeCode.ECP_Coriolis:
                        {
                            deviceTypeName = "ECP";
                            break;
                        }
                    case DeviceTypeCode.ECP820:
                        {
                            deviceTypeName = "ECP820";
                            break;
                        }
                    case DeviceTypeCode.Micro_Motion_Interface_Unit_9701_9703:
                        {
                            deviceTypeName = "IFT9701/03";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_1500_MVD:
                        {
                            deviceTypeName = "1500";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_2500_MVD:
                        {
                            deviceTypeName = "2500";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_1700_MVD:
                        {
                            deviceTypeName = "1700A";
                            break;
                        }
                    case DeviceTypeCode.I_Series:
                        {
                            deviceTypeName = "1700I";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_2700_MVD:
                        {
                            deviceTypeName = "2700A";
                            break;
                        }
                    case DeviceTypeCode.Modbus_Coriolis_Transmitter:
                        {
                            deviceTypeName = "2700C";
                            break;
                        }
                    case DeviceTypeCode.MVD2700_Coriolis_Modbus:
                        {
                            deviceTypeName = "2700I";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_2700_Fieldbus:
                        {
                            deviceTypeName = "2700P";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_2700_Foundation:
                        {
                            deviceTypeName = "2700F";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_2200S_Coriolis:
                        {
                            deviceTypeName = "2200S";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_2400SA_Coriolis:
                        {
                            deviceTypeName = "2400SA";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_2400SD_Coriolis:
                        {
                            deviceTypeName = "2400SD";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_2400SP_Coriolis:
                        {
                            deviceTypeName = "2400SP";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_RFT9712:
                        {
                            deviceTypeName = "RFT9712";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_RFT9739_HART:
                        {
                            deviceTypeName = "RFT9739";
                            break;
                        }
                    case DeviceTypeCode.Series_3000_Coriolis:
                        {
                            deviceTypeName = "Series 3000";
                            break;
                        }
                    // The Orion name comes from the board and device type, and it is empty when
                    // neither matches a known value.
                    case DeviceTypeCode.Orion_Hart:
                        {
                            deviceTypeName = SetOrionTitle(_Device);
                            break;
                        }
                    case DeviceTypeCode.Transmitter_4200PA_Coriolis:
                        {
                            deviceTypeName = "4200";
                            break;
                        }
                    case DeviceTypeCode.ALTUS:
                        {
                            deviceTypeName = "ALTUS NOC";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_1600_Coriolis_Fieldbus:
                        {
                            deviceTypeName = "1600E";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_4700_Coriolis_HART:
                        {
                            deviceTypeName = "4700";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_1600_Coriolis_HART:
                        {
                            deviceTypeName = "1600C";
                            break;
                        }
                    case DeviceTypeCode.Transmitter_4700_Coriolis_HART_Intrinsically_Safe:
                        {
                            deviceTypeName = "4700IS";
                            break;
                        }
                }
            }
            else
            {
                // Check for ANT Device.
                switch (_Device.Identity.DeviceTypeCode)
                {
                    // Devices of other vendors map to their own short names. Some cases also
                    // overwrite the identity's DeviceName and DeviceModel, so other views show the
                    // same name.
                    case DeviceTypeCode.Transmitter_5900:
                        {
                            deviceTypeName = "8800D";
                            break;
                        }
                    case DeviceTypeCode.ANT_Transmitter:
                        {
                            // Because && binds tighter than ||, a device gets "8732ES" when it has
                            // a FieldDeviceVersion entry with FieldDeviceRevision of 3 or less, or
                            // when it is Modbus with SoftwareRevision below 43. For example, a
                            // Modbus device at revision 42 is "8732ES", and one at 43 with field
                            // revision 4 is "8712EM/8732EM".
                            if (_Device.Identity.ContainsKey("FieldDeviceVersion") && _Device.Identity.FieldDeviceRevision <= 3 ||
                           (_Device.IsFeatureEnabled("IsModbus") && _Device.Identity.SoftwareRevision < 43))
                            {
                                deviceTypeName = "8732ES";
                                _Device.Identity.DeviceName = "8732ES";
                                _Device.Identity.DeviceModel = "8732ES";
                            }
                            else
                            {
                                deviceTypeName = "8712EM/8732EM";
                                _Device.Identity.DeviceName = "8712EM/8732EM";
                                _Device.Identity.DeviceModel = "8712EM/8732EM";
                            }
                            break;
                        }
                    case DeviceTypeCode.Pelvato_Coriolis:
                        {
                            deviceTypeName = "8712ES";
                            break;
                        }

                    case DeviceTypeCode.ANT_2_Transmitter_Hart_7:
                        {
                            _Device.Identity.DeviceName = "8712EM/8732EM HART 7";
                            _Device.Identity.DeviceModel = "8712EM/8732EM HART 7";
                            deviceTypeName = "8712EM/8732EM HART 7";
                            break;
                        }

                    case DeviceTypeCode.Transmitter_8800D_Hart_7:
                        {
                            deviceTypeName = "8800D HR7";
                            _Device.Identity.DeviceModel = "8800D HR7";
                            break;
                        }

                    case DeviceTypeCode.Promass_E:
                        {
                            deviceTypeName = "8600D";
                            break;
                        }
                    case DeviceTypeCode.Promass_E_Balance_Link:
                        {
                            deviceTypeName = "8712H";
                            break;
                        }
                    case DeviceTypeCode.Promass_A:
                        {
                            deviceTypeName = "8782";
                            break;
                        }
                }
            }

           
            // Two spaces separate the name and the version, for example "4700  v1.23".
            FirmwareTag.Text = deviceTypeName + "  v" + version;
            // DeviceShortName keeps the same short name that FirmwareTag shows.
            _Device.DeviceShortName = deviceTypeName;
        }


        /// <summary>
        /// To Update Sensor Info in Device Tab control
        /// </summary>
        /// <param name="sensorModel"></param>
        /// <param name="sensorIndex"></param>
        public void UpdateSensorInfo(string sensorModel, string sensorIndex)
        {
            if (!string.IsNullOrEmpty(sensorIndex))
            {
                if (string.IsNullOrWhiteSpace(sensorModel) || sensorModel.Contains("@"))
                {
                    SensorTag.Text = _Device.ResourceProvider.GetString("Sensor") + " " + sensorIndex + " = <none>";
                }
                else
                {
                    SensorTag.Text = _Device.ResourceProvider.GetString("Sensor") + " " + sensorIndex + " = " + sensorModel;
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(sensorModel) || sensorModel.Contains("@"))
                {
                    SensorTag.Text = _Device.ResourceProvider.GetString("Sensor") + " = <none>";
                }
                else
                {
                    SensorTag.Text = _Device.ResourceProvider.GetString("Sensor") + " = " + sensorModel;
                }
            }

            SetTag();
        }

        /// <summary>
        /// Method to Set Orion device Types.
        /// </summary>
        /// <param name="_OrionDevice"></param>
        /// <returns></returns>
        public string SetOrionTitle(ClientNDDADevice _OrionDevice)
        {
            // Board type 23 gives CDM. Board type 22 maps device types 0, 1, 2, 4 and 8 to FDM,
            // FVM and three HFVM variants. Any other board maps 0, 1, 2 and 4 to GDM, SGM, RDM and
            // MWM. For example, board 22 with type 4 gives "HFVM-VD".
            string OrionDeviceType = String.Empty;
            // Both values are compared as text, so the numeric type of the identity fields does
            // not change the result.
            if (_OrionDevice.Identity.OrionDeviceBoardType.ToString() == "23")
            {
                OrionDeviceType = "CDM";
            }
            else if (_OrionDevice.Identity.OrionDeviceBoardType.ToString() == "22")
            {
                switch (_OrionDevice.Identity.OrionDeviceType.ToString())
                {
                    case "0":
                        OrionDeviceType = "FDM";
                        break;
                    case "1":
                        OrionDeviceType = "FVM";
                        break;
                    case "2":
                        OrionDeviceType = "HFVM-VM";
                        break;
                    case "4":
                        OrionDeviceType = "HFVM-VD";
                        break;
                    case "8":
                        OrionDeviceType = "HFVM-AB";
                        break;
                }
            }
            else
            {
                switch (_OrionDevice.Identity.OrionDeviceType.ToString())
                {
                    case "0":
                        OrionDeviceType = "GDM";
                        break;
                    case "1":
                        OrionDeviceType = "SGM";
                        break;
                    case "2":
                        OrionDeviceType = "RDM";
                        break;
                    case "4":
                        OrionDeviceType = "MWM";
                        break;
                }
            }
            return OrionDeviceType;
        }



        protected void SetDeviceStatus()
        {
            try
            {
                // Logs and returns without changing the icon when the device, its data source or
                // its identity is missing.
                if (_Device == null || _Device.DataSource == null || _Device.Identity == null)
                {
                    log.Error("DeviceTabControl :: SetDeviceStatus() : Device or DataSource or Identity or DeviceStatus is NULL");
                    return;
                }
                // Gen5, 4200PA, 4700 HART, 1600 HART and 4700 intrinsically safe devices use the
                // NE107 icon set: good, error, check function, off specification, maintenance and
                // fault. All other devices use good, fault, maintenance and advisory icons.
                if (_Device.IsGen5Device || _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_4200PA_Coriolis ||
                _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_4700_Coriolis_HART ||
                 _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_1600_Coriolis_HART ||
                _Device.Identity.DeviceTypeCode == DeviceTypeCode.Transmitter_4700_Coriolis_HART_Intrinsically_Safe)
                {
                    // A good status shows DeviceStatusGood only when a license service was
                    // resolved, and EmptyIcon otherwise. A status that matches no case leaves the
                    // icon unchanged.
                    if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.GOOD))
                    {
                        if (_licenseService != null)
                        {
                            ImgDeviceStatus.Source = Application.Current.FindResource("DeviceStatusGood") as ImageSource;
                        }
                        else
                        {
                            ImgDeviceStatus.Source = Application.Current.FindResource("EmptyIcon") as ImageSource;
                        }
                    }
                    else if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.Error_Status))
                    {
                        ImgDeviceStatus.Source = Application.Current.FindResource("NE107_ErrorStatusIcon") as ImageSource;
                    }
                    else if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.CHECK_FUNCTION))
                    {
                        ImgDeviceStatus.Source = Application.Current.FindResource("NE107_CheckFunction") as ImageSource;
                    }
                    else if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.Off_Specification))
                    {
                        ImgDeviceStatus.Source = Application.Current.FindResource("NE107_Off_Specification") as ImageSource;
                    }
                    else if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.NE107_Maintenance))
                    {
                        ImgDeviceStatus.Source = Application.Current.FindResource("NE107_Maintenance") as ImageSource;
                    }
                    else if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.FAULT))
                    {
                        ImgDeviceStatus.Source = Application.Current.FindResource("DeviceStatusFault") as ImageSource;
                    }
                }
                else
                {
                    // Any exception raised while choosing or loading an icon is caught below and
                    // logged.
                    if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.GOOD))
                    {
                        if (_licenseService != null)
                        {
                            ImgDeviceStatus.Source = Application.Current.FindResource("DeviceStatusGood") as ImageSource;
                        }
                        else
                        {
                            ImgDeviceStatus.Source = Application.Current.FindResource("EmptyIcon") as ImageSource;
                        }
                    }
                    else if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.FAULT))
                    {
                        ImgDeviceStatus.Source = Application.Current.FindResource("DeviceStatusFault") as ImageSource;
                    }
                    else if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.MAINTENANCE))
                    {
                        ImgDeviceStatus.Source = Application.Current.FindResource("DeviceStatusMaintenance") as ImageSource;
                    }
                    else if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.ADVISORY))
                    {
                        ImgDeviceStatus.Source = Application.Current.FindResource("Advisory") as ImageSource;
                    }
                }




            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        protected void SetDeviceCommunicationStatus()
        {
            // A status of 1 shows the offline state and 0 the online state. Any other value
            // changes nothing.
            if (_Device.DeviceCommunicationStatus == 1)
            {
                SetOffline();
            }
            if (_Device.DeviceCommunicationStatus == 0)
            {
                SetOnline();
            }
        }

        private void Device_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any property change refreshes both the status icon and the connection state. From a
            // worker thread the handler calls itself again through a synchronous
            // Dispatcher.Invoke, so the UI work always runs on the dispatcher thread.
            if (Dispatcher.CheckAccess())
            {
                SetDeviceStatus();
                SetDeviceCommunicationStatus();
            }
            else
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.ComponentModel.PropertyChangedEventHandler(Device_PropertyChanged), sender, e);
        }

        private void PreProcessMenu(MenuItem parentMenuItem, MenuItem menuItem)
        {
            // Removes empty submenus depth first. Children are copied to a list first because
            // Items cannot be changed while it is being enumerated.
            List<MenuItem> menuItemsList = new List<MenuItem>();
            // Perform pre cursing on the menu, removing unnecessary entries
            foreach (object obj in menuItem.Items)
            {
                MenuItem targetItem = obj as MenuItem;
                if (targetItem != null)
                {
                    menuItemsList.Add(targetItem);
                }
            }
            // Children are handled before the parent's own check, so a submenu whose children were
            // all removed is then removed as well.
            foreach (MenuItem clidItem in menuItemsList)
            {
                PreProcessMenu(menuItem, clidItem);
            }
            // Only items tagged MenuDefinition or MenuGroupDefinition are removed when empty.
            // Clickable leaves are kept.
            if (menuItem.Tag is MenuDefinition && menuItem.Items.Count == 0)
            {
                parentMenuItem.Items.Remove(menuItem);
            }
            if (menuItem.Tag is MenuGroupDefinition && menuItem.Items.Count == 0)
            {
                parentMenuItem.Items.Remove(menuItem);
            }
        }

        private void PreProcessMenu(ContextMenu contextMenu)
        {
            // Removes empty top-level menus and groups after pruning their children. Removals are
            // collected and applied after the loop so the collection is not changed during
            // enumeration.
            List<MenuItem> contextMenuItemsList = new List<MenuItem>();
            // Prepare a list of menu items to hide
            foreach (object obj in contextMenu.Items)
            {
                MenuItem item = obj as MenuItem;
                if (item != null && item.Items != null)
                {
                    try
                    {
                        // OfType and ToList take a copy, so the recursive calls can remove
                        // children of item. An error here is logged, and the item is still checked
                        // for emptiness.
                        foreach (object o in item.Items.OfType<MenuItem>().ToList())
                        {
                            MenuItem clidItem = o as MenuItem;
                            if (clidItem != null)
                            {
                                PreProcessMenu(item, clidItem);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("falied to create menu item", ex);
                    }
                    if (item.Tag is MenuDefinition && item.Items.Count == 0)
                    {
                        contextMenuItemsList.Add(item);
                    }
                    if (item.Tag is MenuGroupDefinition && item.Items.Count == 0)
                    {
                        contextMenuItemsList.Add(item);
                    }
                }
            }
            // Hide the menu items
            foreach (MenuItem item in contextMenuItemsList)
            {
                // Removed items are taken out of the menu before it opens, so empty menus and
                // groups never appear.
                contextMenu.Items.Remove(item);
            }
        }

        private void ShowContextMenu(object state)
        {
            // Runs on a thread pool thread and hands all menu building to the UI dispatcher
            // through a synchronous Invoke, because WPF controls must be created on that thread.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                // Returns without opening a menu when the device configuration has no
                // navigationSection, or the section has no DeviceMenuGroup.
                Section section = _Device.DeviceConfiguration.GetSection("navigationSection");
                if (section == null)
                {
                    return;
                }
                // The menu is placed below the connection area, and its Tag holds the device.
                contextMenu = new ContextMenu();
                contextMenu.Tag = _Device;
                contextMenu.PlacementTarget = connectionInfo;
                contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                MenuGroupDefinition deviceMenuGroupDefinition = section.GetElement("DeviceMenuGroup") as MenuGroupDefinition;
                if (deviceMenuGroupDefinition == null)
                {
                    return;
                }
                // A top-level entry is shown when its IncludeIf feature expression is empty or
                // matches. Its LicensedIf must also be empty or valid, but the license check is
                // skipped when no license service was resolved.
                foreach (MenuItemDefinition menuItemDefinition in deviceMenuGroupDefinition.Children)
                {
                    if (string.IsNullOrEmpty(menuItemDefinition.IncludeIf) || _Device.IsFeatureSetMatch(menuItemDefinition.IncludeIf))
                    {
                        // Separators are added as they are and skip the rest of the loop body.
                        if (_licenseService == null || string.IsNullOrEmpty(menuItemDefinition.LicensedIf) || _licenseService.IsValid(menuItemDefinition.LicensedIf))
                        {
                            if (menuItemDefinition is MenuSeparatorDefinition)
                            {
                                contextMenu.Items.Add(new Separator());
                                continue;
                            }
                            MenuItem menuItem = new MenuItem();
                            menuItem.Header = _ResourceProvider.GetString(menuItemDefinition.Label);
                            menuItem.Tag = menuItemDefinition;
                            contextMenu.Items.Add(menuItem);

                            // A MenuDefinition opens a submenu, so only other entries handle
                            // clicks. Their children are added through CreateMenu with the same
                            // two filters.
                            if (!(menuItemDefinition is MenuDefinition))
                            {
                                menuItem.Click += new RoutedEventHandler(menuItem_Click);
                            }

                            foreach (MenuItemDefinition menuItemDefinitionLocal in menuItemDefinition.Children)
                            {
                                if (string.IsNullOrEmpty(menuItemDefinitionLocal.IncludeIf) || _Device.IsFeatureSetMatch(menuItemDefinitionLocal.IncludeIf))
                                {
                                    if (_licenseService == null || string.IsNullOrEmpty(menuItemDefinitionLocal.LicensedIf) || _licenseService.IsValid(menuItemDefinitionLocal.LicensedIf))
                                    {
                                        CreateMenu(menuItem, menuItemDefinitionLocal);
                                    }
                                }
                            }
                        }

                    }
                }

                // A separator and the Disconnection item are always added last. The item's Tag
                // holds the device, which menuItem_Click uses to find what to close.
                contextMenu.Items.Add(new Separator());
                MenuItem item = new MenuItem();
                item.Header = _ResourceProvider.GetString("Disconnection");
                item.Tag = _Device;
                item.Click += new RoutedEventHandler(menuItem_Click);
                contextMenu.Items.Add(item);
                try
                {
                    // Pruning errors are logged, and the menu still opens with whatever items
                    // remain.
                    PreProcessMenu(contextMenu);
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
                if (contextMenu.Items.Count != 0)
                {
                    contextMenu.IsOpen = true;
                }
                return;
            }));
        }

        private void CreateMenu(MenuItem parent, MenuItemDefinition itemDefinition)
        {
            // Adds one entry under parent and recurses for submenus with the same IncludeIf and
            // LicensedIf filters as the top level. Separator definitions become separators.
            if (itemDefinition is MenuSeparatorDefinition)
            {
                parent.Items.Add(new Separator());
                return;
            }

            //For single device compare trends should not be displayed in the context menu
            if (itemDefinition.Name == "CompareTrends" &&
                     _Device.Context.ConnectionService.GetDevices().Count <= 1)
            {
                return;
            }

            // CompareTrends is skipped above when one device or none is connected. Each entry that
            // remains has its definition in Tag, which menuItem_Click reads for the action.
            MenuItem item = new MenuItem();
            item.Header = _ResourceProvider.GetString(itemDefinition.Label);
            item.Tag = itemDefinition;
            parent.Items.Add(item);
            // A MenuDefinition becomes a submenu with no click handler. Any other entry becomes a
            // clickable leaf.
            if (itemDefinition is MenuDefinition)
            {


                foreach (MenuItemDefinition localItemDef in itemDefinition.Children)
                {
                    if (string.IsNullOrEmpty(localItemDef.IncludeIf) || _Device.IsFeatureSetMatch(localItemDef.IncludeIf))
                    {
                        if (_licenseService == null || string.IsNullOrEmpty(localItemDef.LicensedIf) || _licenseService.IsValid(localItemDef.LicensedIf))
                        {
                            CreateMenu(item, localItemDef);
                        }
                    }
                }
            }
            else
            {
                item.Click += new RoutedEventHandler(menuItem_Click);
            }
        }

        /// <summary>
        /// Method to disconnect device.
        /// </summary>
        public void DisconnectDevice()
        {
            // Closes the device UI when PrepareToClose agrees and records the device count on the
            // device. Unlike the Disconnection menu item, it does not log out of WiFi or reset
            // wizard states.
            if (_Device != null)
            {
                // The count is taken before Close, so it includes the device being closed.
                int devCount = _Device.Context.ConnectionService.GetDevices().Count;
                IDeviceUI ui = _Device as Core.UI.IDeviceUI;
                if ((ui != null) && (ui.PrepareToClose()))
                {
                    ui.Close();
                }
                _Device.DeviceCount = devCount;

            }
        }

        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int devCount;
                var menuItem = sender as MenuItem;
                // The Disconnection item is recognized by comparing its header with the current
                // localized Disconnection text.
                if (menuItem.Header.ToString() == GetString("Disconnection"))// Check for Disconnect Button
                {

                    // Find the Device and Remove it
                    ClientNDDADevice device = menuItem.Tag as ClientNDDADevice;
                    if ((device != null))
                    {
                        if ((device.IsFeatureEnabled("IsWiFi")))
                        {
                            // WiFi devices are logged out by writing 1 to WiFiLogOut. A failed
                            // write is only logged, and the disconnect goes on.
                            if (!StatusCode.IsGood(device.Write("WiFiLogOut", 1)))
                            {
                                log.Debug("DeviceTabControl :: menuItem_Click() : Failed to log out");
                            }
                        }
                        devCount = device.Context.ConnectionService.GetDevices().Count;
                        IDeviceUI ui = device as IDeviceUI;
                        // Close and the resets below run only when PrepareToClose returns true.
                        // The device count is stored in either case.
                        if ((ui != null) && (ui.PrepareToClose()))
                        {
                            ui.Close();

                            // Resets the device's commissioning wizard tasks, ECP sensor tasks and
                            // batching wizard tasks to NotStarted, and the loop-test and trim
                            // results to NotPerformed.
                            CWSettings cwSettings1 = device.Settings.GetCommissioningWizardSettings("TaskStatus");
                            // Need to update the state of the device controller. Based on the task name
                            cwSettings1.Task1Status = cwSettings1.Task2Status =
                            cwSettings1.Task3Status = cwSettings1.Task4Status =
                            cwSettings1.Task5Status = cwSettings1.Task6Status =
                            cwSettings1.Task7Status = cwSettings1.Task8Status = cwSettings1.Task8Status_Legacy =
                            cwSettings1.Task9Status = cwSettings1.Task9Status_Gen5 = cwSettings1.Task10Status = "NotStarted";
                            CWSettings cwSettings4 = device.Settings.GetCommissioningWizardSettings("Task5LoopTestStatus");
                            cwSettings4.mAOutput1Status = cwSettings4.mAOutput2Status =
                            cwSettings4.FOStatus = cwSettings4.DO1Status =
                            cwSettings4.DO2Status = cwSettings4.DO3Status =
                            cwSettings4.DI1Status = cwSettings4.DI2Status =
                            cwSettings4.FIStatus = cwSettings4.MAIStatus = "NotPerformed";
                            CWSettings cwSettings5 = device.Settings.GetCommissioningWizardSettings("Task6TrimStatus");
                            cwSettings5.TrimmA1Status = cwSettings5.TrimmA2Status =
                            cwSettings5.Task5AnalogTrimStatus = cwSettings5.Task5PulseTrimStatus = cwSettings5.PulseOutputStatus =
                            cwSettings5.AnalogOutputStatus = "NotPerformed";

                            CWSettings cwSettings6 = device.Settings.GetCommissioningWizardSettings("ECPSensor1Status");
                            cwSettings6.ECPSensor1Task1Status =
                            cwSettings6.ECPSensor1Task2Status =
                            cwSettings6.ECPSensor1Task3Status =
                            cwSettings6.ECPSensor1Task4Status =
                            cwSettings6.ECPSensor1Task5Status =
                            cwSettings6.ECPSensor1Task6Status = "NotStarted";

                            CWSettings cwSettings7 = device.Settings.GetCommissioningWizardSettings("ECPSensor2Status");
                            cwSettings7.ECPSensor2Task1Status =
                            cwSettings7.ECPSensor2Task2Status =
                            cwSettings7.ECPSensor2Task3Status =
                            cwSettings7.ECPSensor2Task4Status =
                            cwSettings7.ECPSensor2Task5Status =
                            cwSettings7.ECPSensor2Task6Status = "NotStarted";

                            BatchingWizardSettings batchingWizardTaskStatus = device.Settings.GetBatchingWizardSettings("TaskStatus");
                            batchingWizardTaskStatus.BWTask1Status =
                            batchingWizardTaskStatus.BWTask2Status =
                            batchingWizardTaskStatus.BWTask3Status =
                            batchingWizardTaskStatus.BWTask4Status =
                            batchingWizardTaskStatus.BWTask5Status =
                            batchingWizardTaskStatus.BWTask6Status = "NotStarted";

                        }
                        device.DeviceCount = devCount;
                    }

                }
                // Every clicked item with a Tag reaches this point, including Disconnection. Its
                // Tag is a device, so the event carries empty action and target strings.
                if (_eventAggregator != null && menuItem.Tag != null)
                {
                    string actionMessage = string.Empty;
                    string actionTarget = string.Empty;
                    // A MenuItemDefinition with an Action supplies both the action and its
                    // ActionType. A MenuGroupDefinition supplies only the action.
                    if (menuItem.Tag is MenuItemDefinition)
                    {
                        MenuItemDefinition menuItemDefinition = menuItem.Tag as MenuItemDefinition;
                        if (!string.IsNullOrEmpty(menuItemDefinition.Action))
                        {
                            actionMessage = menuItemDefinition.Action;
                            actionTarget = menuItemDefinition.ActionType;
                        }
                    }
                    else if (menuItem.Tag is MenuGroupDefinition)
                    {
                        MenuGroupDefinition menuGroupDefinition = menuItem.Tag as MenuGroupDefinition;
                        if (!string.IsNullOrEmpty(menuGroupDefinition.Action))
                        {
                            actionMessage = menuGroupDefinition.Action;
                        }
                    }
                    // The use case is published for this tab's device together with the action and
                    // target. Any exception in the handler is logged, and the click ends quietly.
                    LaunchUseCaseEvent useCaseEvent = _eventAggregator.GetEvent<LaunchUseCaseEvent>();
                    if (useCaseEvent != null)
                    {
                        useCaseEvent.Publish(new UseCaseInfo(actionMessage, _Device, actionTarget));
                    }
                }
            }
            catch (System.Exception ex)
            {
                log.Error("DeviceTabControl.xaml.cs :: DeviceTabControl : menuItem_Click() - " + ex.Message);
                return;
            }

        }

        /// <summary>
        /// Method to load status globe image and tool tip depending on device connection status
        /// </summary>
        /// <param name="connectionStatus"></param>
        public string LoadComboBoxData(string connectionStatus)
        {
            // Maps a connection type id to localized text. Six serial, TCP and WiFi types give
            // Physical_Connection, the offline database gives Offline_Connection, and simulation
            // gives Simulation_Connection. Any other value, including null, gives an empty string.
            string deviceConnection = String.Empty;
            if (connectionStatus == "galravio.modbus.serial.rtu" || connectionStatus == "galravio.modbus.serial.ascii" ||
                    connectionStatus == "galravio.hart.serial.bel202" || connectionStatus == "galravio.hart.serial.rs485" ||
                    connectionStatus == "galravio.modbus.serial.tcp" || connectionStatus == "galravio.modbus.wifi.tcp")
            {
                deviceConnection = GetString("Physical_Connection");
            }
            else if (connectionStatus == "galravio.offline.database")
            {
                deviceConnection = GetString("Offline_Connection");
            }
            else if (connectionStatus == "galravio.simulation")
            {
                deviceConnection = GetString("Simulation_Connection");
            }
            return deviceConnection;
        }

        /// <summary>
        /// Gets the string from resource file.
        /// </summary>
        /// <param name="ConnectionString">The key to look up </param>
        /// <returns>The string found corresponding to the specified key, or the key itself if no resource provider is set.</returns>
        public string GetString(string ConnectionString)
        {
            // Before a device has supplied its resource provider, the key itself is returned, so
            // callers always get text.
            if (_ResourceProvider != null)
            {
                return _ResourceProvider.GetString(ConnectionString);
            }
            else
            {
                return ConnectionString;
            }
        }

        private void connectionInfo_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only writes a log entry. The menu opens from the PreviewMouseDown handler.
            log.Info("DeviceTabControl.xaml.cs : connectionInfo_Click()");
        }

        private void connectionInfo_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The menu is blocked while a file transfer, or a Pelvato long-running operation, is
            // in progress.
            if (_Device.IsFileTransferOperation.FileTransferOperationStatus == true ||
            (_Device.Identity.VendorCode == VendorCode.Pelvato_8732 &&
            _Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus))
            {
                return;
            }
            Point tempPoint = new Point();
            tempPoint = connectionInfo.PointToScreen(new Point());
            // Publishes to every subscribed tab, and OnShowMenu on each tab decides whether the
            // menu belongs to it.
            _eventAggregator.GetEvent<ShowMenuEvent>().Publish(this);
        }

        /// <summary>
        /// Event to retrieve sensor Number information from the device.
        /// </summary>
        /// <param name="sender"> object who called it</param>
        /// <param name="args">value</param>
        public void SensorNumberValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {

            // Null arguments or values are ignored. Otherwise an index of 0 is shown as sensor "1"
            // and any other value as "2", and the raw index is stored in the identity.
            if (args != null && args.Value != null)
            {
                SensorNumber = args.Value.ToString() == "0" ? "1" : "2";
                UpdateSensorInfo(SensorModel, SensorNumber);
                _Device.Identity.sensorIndex = args.Value.ToString();
            }

        }

        /// <summary>
        /// Event to retrieve sensor information from the device.
        /// </summary>
        /// <param name="sender"> object who called it</param>
        /// <param name="args">value</param>
        public void SensorModelValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // Stores the trimmed model and refreshes the sensor text with the current
            // SensorNumber, so an ECP820 keeps its sensor index.
            if (args != null)
            {
                SensorModel = args.Value.ToString().Trim();
                UpdateSensorInfo(SensorModel, SensorNumber);

            }
        }

        /// <summary>
        /// Event to retrieve Revision..
        /// </summary>
        /// <param name="sender">object who called it</param>
        /// <param name="args">value</param>
        public void RevisionValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // Ignores the new value, reads the revision from the device into the cached
            // TransmitterRevision, and rebuilds all tab text so the version shown uses it.
            _Device.TransmitterRevision = _Device.ReadValue<int>("TransmitterSoftwareVersionNumber");

            NewDeviceTab();
        }
        /// <summary>
        /// Event published to request the device menu of a tab.
        /// </summary>
        public class ShowMenuEvent : CompositePresentationEvent<DeviceTabControl>
        { };
    }
}
