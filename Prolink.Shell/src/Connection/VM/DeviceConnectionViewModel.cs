/*
 * Backs the Android device connection screen: it holds the connection form state, validates it,
 * packs it into a named property set and hands that to the inherited ConnectDevice. Construction
 * switches to Wi-Fi login mode. Initialize then builds the connection type list, selects the Wi-Fi
 * type, restores saved settings, applies localized labels and fills the role list, and a Wi-Fi
 * status check starts last. A connect click resets progress and runs PhysicalConnectDevice, whose
 * branch depends on EnableModbusTCP and the selected ConnectionType. Setters chain into each
 * other: assigning ConnectionType presets serial parameters, and assigning IP, port or Modbus
 * address recomputes whether Connect is enabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.Content;
using Android.Locations;
using Plugin.CurrentActivity;
using Prolink.Shell.Connection.Model;
using ProLink.Controls;
using ProLink.Controls.Permissions;
using ProLink.Controls.Permissions.Abstractions;
using ProLink.Core;
using ProLink.Core.Common;
using ProLink.MessageBox;
using PLog;
using Xamarin.Forms;

namespace Prolink.Shell.Connection.VM
{
    /// <summary>
    /// ConnectionTypeCollection, ConnectButtonText, IsConnectButtonEnable, IsConnectionInProgress,
    /// IsConnectionCanceled, ResourceProvider and ConnectDevice are used here but declared in
    /// DeviceConnectionModel.
    /// </summary>
    public class DeviceConnectionViewModel : DeviceConnectionModel
    {
        /// <summary>
        /// Set by the view's login handler when the saved settings report a converter.
        /// PhysicalConnectDevice then requires a Modbus address and sends it; otherwise it skips
        /// that check and sends ADDRESS 1.
        /// </summary>
        public bool _converterSelected;
        /// <summary>
        /// Container passed in at construction; ApplyLabels resolves its IResourceProvider from it
        /// on every call.
        /// </summary>
        private IProLinkContainer _Container;
        private string _PasswordText;
        private string _IPAddressText;
        private string _TCPPortText;
        private string _ModbusAddressText;
        private string _UseModbusTCPText;
        private string _ModbusTitle;
        private string _SelectUserText;
        private string _WifiStatusText;
        private bool _IsWifiStatus;
        private bool _IsWifiConnecting;
        private string _WifiIsConnectedToText;
        private bool _PollDeviceConnectionInProgress;
        private string _PolledDeviceConnectTimeRemaining;
        private int _PolledDeviceConnectProgress;
        private int _PollDeviceProgress;
        private SelectionModel _ConnectionType;
        private SelectionModel _BaudRate;
        private SelectionModel _Port;
        private SelectionModel _Parity;
        private SelectionModel _StopBits;
        private SelectionModel _MasterType;
        private string _SelectedPortText;
        private bool _IsBaudRateEnabled;
        private bool _IsParityEnabled;
        private ImageSource _ErrorImage;
        private bool _IsStopBitsEnabled;
        private int _Address;
        private bool _EnableSsidPassword;
        private PermissionStatus _PermissionStatus;
        private string _SSID;
        private string _HyperLinkWifi;
        private List<string> _RoleList;
        private string _WifiListSelectedItem;
        private List<string> _WifiList;
        private string _Role;
        private string _Password;
        private bool _IsConnectViaTag;
        private string _PollAddressRange;
        private bool _IsHartPollSelected;
        private bool _IsAddressChecked;
        private bool _IsToggleRTS;
        private bool _IsConnectEnabled;
        private MasterViewModels _MasterViewModel;

        private readonly ILog _Log = LogManager.GetLogger(typeof(DeviceConnectionViewModel));
        /// <summary>
        /// Field initializers bypass the setters, so these defaults raise no change notification
        /// and leave IsConnectButtonEnable alone until a setter runs.
        /// </summary>
        private bool _IsConnectViaAddress = true;
        private string _ModbusAddress = "1";
        private string _IPAddress = "192.168.1.206";
        /// <summary>
        /// Starts true, but the constructor assigns false through the setter, so the effective
        /// starting mode is Wi-Fi login.
        /// </summary>
        private bool _EnableModbusTCP = true;
        private bool _HidePassword = true;
        private string _IPPort = "502";
        private string _StartIPAddress = "1.1.1.1";
        private string _DeviceTag = string.Empty;
        private bool _IsToggleRTSEnabled = true;

        /// <summary>
        /// MasterViewModel and the container are stored before Initialize because ApplyLabels,
        /// called from Initialize, resolves from _Container. WifiStatusCheck is started without
        /// await, so the constructor can return while its location check or message box is still
        /// pending.
        /// </summary>
        public DeviceConnectionViewModel(MasterViewModels masterViewModel, IProLinkContainer unityContainer) : base(unityContainer)
        {
            MasterViewModel = masterViewModel;
            _Container = unityContainer;
            // Runs the EnableModbusTCP setter. It rewrites IPAddress, and with it
            // IsConnectButtonEnable, and also ConnectButtonText. Because the flag is false,
            // LoadSettings later keeps the Wi-Fi default IP.
            EnableModbusTCP = false;
            // Created before Initialize, so the polled device list is never null; it starts empty.
            PolledDeviceCollection = new ObservableCollection<DeviceIdentity>();
            Initialize();
            WifiStatusCheck(true);
        }

        public ICommand HidePasswordCommand
        {
            // Each read of this property creates a new Command instance; executing any of them
            // flips HidePassword.
            get { return new Command(() => { HidePassword = !HidePassword; }); }
        }

        public string SelectUserText
        {
            get { return _SelectUserText; }
            set { _SelectUserText = value; OnPropertyChanged("SelectUserText"); }
        }

        public string WifiStatusText
        {
            get { return _WifiStatusText; }
            set { _WifiStatusText = value; OnPropertyChanged("WifiStatusText"); }
        }

        public string PasswordText
        {
            get { return _PasswordText; }
            set { _PasswordText = value; OnPropertyChanged("PasswordText"); }
        }

        public string IPAddressText
        {
            get { return _IPAddressText; }
            set { _IPAddressText = value; OnPropertyChanged("IPAddressText"); }
        }

        public string TCPPortText
        {
            get { return _TCPPortText; }
            set { _TCPPortText = value; OnPropertyChanged("TCPPortText"); }
        }

        public string ModbusAddressText
        {
            get { return _ModbusAddressText; }
            set { _ModbusAddressText = value; OnPropertyChanged("ModbusAddressText"); }
        }

        public string UseModbusTCPText
        {
            get { return _UseModbusTCPText; }
            set { _UseModbusTCPText = value; OnPropertyChanged("UseModbusTCPText"); }
        }

        public string ModbusTitle
        {
            get { return _ModbusTitle; }
            set { _ModbusTitle = value; OnPropertyChanged("ModbusTitle"); }
        }

        public bool IsWifiStatus
        {
            get { return _IsWifiStatus; }
            set { _IsWifiStatus = value; OnPropertyChanged("IsWifiStatus"); }
        }

        public bool IsWifiConnecting
        {
            get { return _IsWifiConnecting; }
            set { _IsWifiConnecting = value; OnPropertyChanged("IsWifiConnecting"); }
        }

        public string WifiIsConnectedToText
        {
            get { return _WifiIsConnectedToText; }
            set { _WifiIsConnectedToText = value; OnPropertyChanged("WifiIsConnectedToText"); }
        }

        public bool PollDeviceConnectionInProgress
        {
            get { return _PollDeviceConnectionInProgress; }
            set { _PollDeviceConnectionInProgress = value; OnPropertyChanged("PollDeviceConnectionInProgress"); }
        }

        public string PolledDeviceConnectTimeRemaining
        {
            get { return _PolledDeviceConnectTimeRemaining; }
            set { _PolledDeviceConnectTimeRemaining = value; OnPropertyChanged("PolledDeviceConnectTimeRemaining"); }
        }

        public int PolledDeviceConnectProgress
        {
            get { return _PolledDeviceConnectProgress; }
            set { _PolledDeviceConnectProgress = value; OnPropertyChanged("PolledDeviceConnectProgress"); }
        }

        public int PollDeviceProgress
        {
            get { return _PollDeviceProgress; }
            set { _PollDeviceProgress = value; OnPropertyChanged("PollDeviceProgress"); }
        }

        public ObservableCollection<DeviceIdentity> PolledDeviceCollection { get; private set; }

        public SelectionModelCollection BaudRateCollection { get; private set; }

        public SelectionModelCollection ParityCollection { get; private set; }

        public SelectionModelCollection StopBitsCollection { get; private set; }

        public SelectionModelCollection MasterTypeCollection { get; private set; }

        public SelectionModelCollection PortCollection { get; private set; }

        /// <summary>
        /// Notifies first and then runs OnConnectionTypeChanged, which presets serial parameters
        /// for the new protocol. A null value reaches protocolSelected.Name there and throws
        /// NullReferenceException.
        /// </summary>
        public SelectionModel ConnectionType
        {
            get { return _ConnectionType; }
            set
            {
                _ConnectionType = value;
                OnPropertyChanged("ConnectionType");
                OnConnectionTypeChanged(_ConnectionType);
            }
        }

        public SelectionModel BaudRate
        {
            get { return _BaudRate; }
            set { _BaudRate = value; OnPropertyChanged("BaudRate"); }
        }

        public SelectionModel Port
        {
            get { return _Port; }
            set { _Port = value; OnPropertyChanged("Port"); }
        }

        public SelectionModel Parity
        {
            get { return _Parity; }
            set { _Parity = value; OnPropertyChanged("Parity"); }
        }

        public SelectionModel StopBits
        {
            get { return _StopBits; }
            set { _StopBits = value; OnPropertyChanged("StopBits"); }
        }

        public SelectionModel MasterType
        {
            get { return _MasterType; }
            set { _MasterType = value; OnPropertyChanged("MasterType"); }
        }

        public string SelectedPortText
        {
            get { return _SelectedPortText; }
            set { _SelectedPortText = value; OnPropertyChanged("SelectedPortText"); }
        }

        public bool IsBaudRateEnabled
        {
            get { return _IsBaudRateEnabled; }
            set { _IsBaudRateEnabled = value; OnPropertyChanged("IsBaudRateEnabled"); }
        }

        public bool IsParityEnabled
        {
            get { return _IsParityEnabled; }
            set { _IsParityEnabled = value; OnPropertyChanged("IsParityEnabled"); }
        }

        public ImageSource ErrorImage
        {
            get { return _ErrorImage; }
            set { _ErrorImage = value; OnPropertyChanged("ErrorImage"); }
        }

        public bool IsStopBitsEnabled
        {
            get { return _IsStopBitsEnabled; }
            set { _IsStopBitsEnabled = value; OnPropertyChanged("IsStopBitsEnabled"); }
        }

        public bool IsConnectViaAddress
        {
            get { return _IsConnectViaAddress; }
            set { _IsConnectViaAddress = value; OnPropertyChanged("IsConnectViaAddress"); }
        }

        public int Address
        {
            get { return _Address; }
            set { _Address = value; OnPropertyChanged("Address"); }
        }

        /// <summary>
        /// Connect is enabled or disabled from this field alone. Clearing the Modbus address to ""
        /// disables it even when IP and port are filled, and a later IP edit re-enables it whatever
        /// this field holds.
        /// </summary>
        public string ModbusAddress
        {
            get { return _ModbusAddress; }
            set
            {
                _ModbusAddress = value;
                OnPropertyChanged("ModbusAddress");
                IsConnectButtonEnable = !string.IsNullOrWhiteSpace(_ModbusAddress);
            }
        }

        /// <summary>
        /// Same rule as ModbusAddress: only the IP value decides IsConnectButtonEnable at the
        /// moment it is set.
        /// </summary>
        public string IPAddress
        {
            get { return _IPAddress; }
            set
            {
                _IPAddress = value;
                OnPropertyChanged("IPAddress");
                IsConnectButtonEnable = !string.IsNullOrWhiteSpace(_IPAddress);
            }
        }

        /// <summary>
        /// True selects Modbus TCP: the IP comes from the saved ProLinkSettings value and the
        /// button reads Connect. False selects Wi-Fi login: the IP falls back to a fixed default
        /// and the button reads Login. Both paths go through the IPAddress setter, so a null saved
        /// IP disables Connect.
        /// </summary>
        public bool EnableModbusTCP
        {
            get { return _EnableModbusTCP; }
            set
            {
                _EnableModbusTCP = value;
                OnPropertyChanged("EnableModbusTCP");
                IPAddress = _EnableModbusTCP ? ProLinkSettings.Connection.IPAddress : "192.168.0.2";
                ConnectButtonText = _EnableModbusTCP ? ResourceProvider.GetString("Connect") : ResourceProvider.GetString("Login");
            }
        }

        public bool HidePassword
        {
            get { return _HidePassword; }
            set { _HidePassword = value; OnPropertyChanged("HidePassword"); }
        }

        public bool EnableSsidPassword
        {
            get { return _EnableSsidPassword; }
            set { _EnableSsidPassword = value; OnPropertyChanged("EnableSsidPassword"); }
        }

        /// <summary>
        /// Same rule as ModbusAddress: only the port value decides IsConnectButtonEnable when it is
        /// set.
        /// </summary>
        public string IPPort
        {
            get { return _IPPort; }
            set
            {
                _IPPort = value;
                OnPropertyChanged("IPPort");
                IsConnectButtonEnable = !string.IsNullOrWhiteSpace(_IPPort);
            }
        }

        /// <summary>
        /// Holds the last result of PermissionCheck for the location permission; the SSID setter
        /// and WifiStatusCheck read it.
        /// </summary>
        public PermissionStatus permissionStatus
        {
            get { return _PermissionStatus; }
            set { _PermissionStatus = value; OnPropertyChanged("permissionStatus"); }
        }

        /// <summary>
        /// The hyperlink text next to the SSID follows the location permission: Change when it is
        /// granted, EnableWifi otherwise.
        /// </summary>
        public string SSID
        {
            get { return _SSID; }
            set
            {
                _SSID = value;
                PermissionCheck();
                if (permissionStatus == PermissionStatus.Granted)
                {
                    HyperLinkWifi = ResourceProvider.GetString("Change");
                }
                else
                {
                    HyperLinkWifi = ResourceProvider.GetString("EnableWifi");
                }
                OnPropertyChanged("SSID");
            }
        }

        public string HyperLinkWifi
        {
            get { return _HyperLinkWifi; }
            set { _HyperLinkWifi = value; OnPropertyChanged("HyperLinkWifi"); }
        }

        public List<string> RoleList
        {
            get { return _RoleList; }
            set { _RoleList = value; OnPropertyChanged("RoleList"); }
        }

        public string WifiListSelectedItem
        {
            get { return _WifiListSelectedItem; }
            set { _WifiListSelectedItem = value; OnPropertyChanged("WifiListSelectedItem"); }
        }

        public List<string> WifiList
        {
            get { return _WifiList; }
            set { _WifiList = value; OnPropertyChanged("WifiList"); }
        }

        public string Role
        {
            get { return _Role; }
            set { _Role = value; OnPropertyChanged("Role"); }
        }

        public string Password
        {
            get { return _Password; }
            set { _Password = value; OnPropertyChanged("Password"); }
        }

        public bool IsConnectViaTag
        {
            get { return _IsConnectViaTag; }
            set { _IsConnectViaTag = value; OnPropertyChanged("IsConnectViaTag"); }
        }

        public string PollAddressRange
        {
            get { return _PollAddressRange; }
            set { _PollAddressRange = value; OnPropertyChanged("PollAddressRange"); }
        }

        public bool IsHartPollSelected
        {
            get { return _IsHartPollSelected; }
            set { _IsHartPollSelected = value; OnPropertyChanged("IsHartPollSelected"); }
        }

        public string StartIPAddress
        {
            get { return _StartIPAddress; }
            set { _StartIPAddress = value; OnPropertyChanged("StartIPAddress"); }
        }

        public bool IsAddressChecked
        {
            get { return _IsAddressChecked; }
            set { _IsAddressChecked = value; OnPropertyChanged("IsAddressChecked"); }
        }

        public string DeviceTag
        {
            get { return _DeviceTag; }
            set { _DeviceTag = value; OnPropertyChanged("DeviceTag"); }
        }

        public bool IsToggleRTS
        {
            get { return _IsToggleRTS; }
            set { _IsToggleRTS = value; OnPropertyChanged("IsToggleRTS"); }
        }

        public bool IsToggleRTSEnabled
        {
            get { return _IsToggleRTSEnabled; }
            set { _IsToggleRTSEnabled = value; OnPropertyChanged("IsToggleRTSEnabled"); }
        }

        public bool IsConnectEnabled
        {
            get { return _IsConnectEnabled; }
            set { _IsConnectEnabled = value; OnPropertyChanged("IsConnectEnabled"); }
        }

        /// <summary>
        /// Plain property without change notification; after a first login the view uses it to show
        /// the offline menu.
        /// </summary>
        public MasterViewModels MasterViewModel
        {
            get { return _MasterViewModel; }
            set { _MasterViewModel = value; }
        }

        /// <summary>
        /// Base handling runs first. Then progress and status text are cleared and IsWifiConnecting
        /// is raised before PhysicalConnectDevice, which lowers it again on every path that does
        /// not throw.
        /// </summary>
        public override void ConnectClicked()
        {
            base.ConnectClicked();
            ConnectionProgress = 0d;
            ConnectionStatus = string.Empty;
            IsWifiConnecting = true;
            PhysicalConnectDevice();
        }

        public override void CancelClicked()
        {
            IsWifiConnecting = false;
            IsConnectionInProgress = false;
            base.CancelClicked();
        }

        /// <summary>
        /// Each saved value is applied only when it is not null, so missing settings keep the field
        /// defaults. Values go through the setters, so the last non-null one among IP, port and
        /// Modbus address decides IsConnectButtonEnable. A non-numeric saved Address makes
        /// Convert.ToInt32 throw FormatException; it is logged, and every later assignment in this
        /// block is skipped.
        /// </summary>
        public override void LoadSettings()
        {
            try
            {
                if (ProLinkSettings.Connection.Address != null)
                {
                    Address = Convert.ToInt32(ProLinkSettings.Connection.Address);
                }
                if (ProLinkSettings.Connection.DeviceTag != null)
                {
                    DeviceTag = ProLinkSettings.Connection.DeviceTag;
                }
                if (ProLinkSettings.Connection.IPAddress != null)
                {
                    // In Wi-Fi login mode the saved IP is ignored and the fixed default is used,
                    // matching the EnableModbusTCP setter.
                    IPAddress = EnableModbusTCP ? ProLinkSettings.Connection.IPAddress : "192.168.0.2";
                }
                if (ProLinkSettings.Connection.IPPort != null)
                {
                    IPPort = ProLinkSettings.Connection.IPPort;
                }
                if (ProLinkSettings.Connection.ModbusAddress != null)
                {
                    ModbusAddress = ProLinkSettings.Connection.ModbusAddress;
                }
                IsToggleRTS = ProLinkSettings.Connection.ToggleRTS;
            }
            catch (Exception ex)
            {
                _Log.Error("Exception occured in LoadSettings", ex);
            }
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so callers such as the login handler carry on as if
        /// the save had succeeded.
        /// </summary>
        public override void SaveSettings()
        {
            try
            {
                if (ConnectionType != null)
                {
                    ProLinkSettings.Connection.ConnectionType = ConnectionType.Name;
                }
                // Address, tag, RTS, port and Modbus address are always written; the IP only in
                // Modbus TCP mode.
                // ConnectionType and Port are skipped while null, so the saved value stays as it
                // was.
                ProLinkSettings.Connection.Address = Address.ToString();
                ProLinkSettings.Connection.DeviceTag = DeviceTag;
                ProLinkSettings.Connection.ToggleRTS = IsToggleRTS;
                if (EnableModbusTCP)
                {
                    ProLinkSettings.Connection.IPAddress = IPAddress;
                }
                ProLinkSettings.Connection.IPPort = IPPort;
                ProLinkSettings.Connection.ModbusAddress = ModbusAddress;
                if (Port != null)
                {
                    ProLinkSettings.Connection.Port = Port.Name;
                }
            }
            catch (Exception ex)
            {
                _Log.Error("Exception occured in SaveSettings", ex);
            }
        }

        /// <summary>
        /// Only reads the current location permission status and does not request it. The result is
        /// stored through the notifying permissionStatus property.
        /// </summary>
        public async Task PermissionCheck()
        {
            permissionStatus = await CrossPermissions.Current.CheckStatusAsync(Permission.Location);
        }

        /// <summary>
        /// Ends in one of three outcomes. With the GPS provider off, the user is asked to turn
        /// location on and SSID is left unchanged. Without location permission, SSID becomes the
        /// localized prompt text. Otherwise the Wi-Fi service is queried, and an empty result keeps
        /// the previous SSID.
        /// </summary>
        public async Task WifiStatusCheck(bool showmessage)
        {
            var currentSsid = string.Empty;
            // Awaited so the permission branch below tests a fresh status.
            await PermissionCheck();
            // Android location system service, used only to test whether the gps provider is
            // enabled.
            var locationManager = (LocationManager)Android.App.Application.Context.GetSystemService("location");
            if (!locationManager.IsProviderEnabled("gps"))
            {
                var result = await ProlinkMessageBox.Show(ResourceProvider.GetString("LocationAlert"), "", MessageBoxButtons.OK, MessageBoxImage.Location, false);
                if (result == MessageBoxResults.OK)
                {
                    // OK opens the system location settings screen; this method does not refresh
                    // the SSID afterwards.
                    CrossCurrentActivity.Current.Activity.StartActivity(new Intent("android.settings.LOCATION_SOURCE_SETTINGS"));
                }
            }
            else if (permissionStatus != PermissionStatus.Granted)
            {
                // Goes through the SSID setter, which also updates HyperLinkWifi from the
                // permission status.
                SSID = ResourceProvider.GetString("EnablePermission");
            }
            else
            {
                currentSsid = DependencyService.Get<IWifiConnection>().GetStatusWifi(true);
                if (!string.IsNullOrEmpty(currentSsid))
                {
                    SSID = currentSsid;
                }
            }
        }

        /// <summary>
        /// Builds the NamedProperties for ConnectDevice from the form. Wi-Fi and TCP types are
        /// validated first: missing fields produce one message listing all of them, and the method
        /// stops. In Wi-Fi login mode an empty password also stops the connect. A null
        /// ConnectionType makes the Value access throw before any check.
        /// </summary>
        public void PhysicalConnectDevice()
        {
            var properties = new NamedProperties();
            bool hasMissingFields = false;
            string ipAddressMissing = null;
            string ipPortMissing = null;
            string modbusAddressMissing = null;

            // TCP mode overrides whatever type was picked; the setter also runs
            // OnConnectionTypeChanged, which sets the poll range to 1-247.
            if (EnableModbusTCP)
            {
                ConnectionType = ConnectionTypeCollection["ModbusTCP"];
            }
            // CONNECTION_TYPE carries the selection's Value, while the switch below keys on its
            // Name.
            properties["CONNECTION_TYPE"] = ConnectionType.Value.ToString();

            switch (ConnectionType.Name)
            {
                case "ModbusWIFI":
                case "ModbusTCP":
                    // Each missing field adds one bullet line. Example: IP empty, port 502 and no
                    // converter give a single bullet for the IP; the port and Modbus slots stay
                    // null, which string.Format writes as empty text.
                    if (string.IsNullOrEmpty(IPAddress))
                    {
                        ipAddressMissing = "• " + string.Format(ResourceProvider.GetString("IPAddress") + "\n");
                        hasMissingFields = true;
                    }
                    if (string.IsNullOrEmpty(IPPort))
                    {
                        ipPortMissing = "• " + string.Format(ResourceProvider.GetString("IPPort") + "\n");
                        hasMissingFields = true;
                    }
                    // The Modbus address is mandatory only behind a converter; without one, a
                    // fixed address is sent instead.
                    if (string.IsNullOrEmpty(ModbusAddress) && _converterSelected)
                    {
                        modbusAddressMissing = "• " + string.Format(ResourceProvider.GetString("ModbusAddress") + "\n");
                        hasMissingFields = true;
                    }
                    // The resource text is formatted with a newline as argument 0 and the three
                    // optional bullets as arguments 1 to 3. It is built on every pass but shown
                    // only when something is missing.
                    var missingFieldsWarning = string.Format(ResourceProvider.GetString("ConnectmissedVariableWarningmessage"), "\n", ipAddressMissing, ipPortMissing, modbusAddressMissing);
                    if (hasMissingFields)
                    {
                        // Show is not awaited, so the method returns at once with the message
                        // still open, and IsWifiConnecting is cleared on this early exit.
                        ProlinkMessageBox.Show(missingFieldsWarning, string.Empty, MessageBoxButtons.OK, MessageBoxImage.Question, false);
                        IsWifiConnecting = false;
                        return;
                    }

                    if (!EnableModbusTCP)
                    {
                        // In Wi-Fi login, SSID and password are hex-encoded with an empty
                        // separator before being sent; the role is sent as selected.
                        properties["SSID"] = StringExtensions.ToHexString(SSID, "");
                        properties["ROLE"] = Role;
                        properties["PASSWORD"] = StringExtensions.ToHexString(Password, "");
                        properties["ADDRESS"] = ModbusAddress;
                    }
                    else
                    {
                        ConnectionType = ConnectionTypeCollection["ModbusTCP"];
                    }
                    properties["IPADDRESS"] = IPAddress;
                    properties["PORT"] = IPPort;
                    // This assignment replaces any ADDRESS set above: the form's Modbus address
                    // with a converter, otherwise 1.
                    properties["ADDRESS"] = _converterSelected ? ModbusAddress : "1";
                    break;

                // Fixed MASTER_TYPE, VENDOR and DEVICE_TYPE_CODE values are sent with IP and port;
                // this branch performs no field checks.
                case "HartRIP":
                    properties["IPADDRESS"] = IPAddress;
                    properties["PORT"] = IPPort;
                    properties["MASTER_TYPE"] = "1";
                    properties["VENDOR"] = "38";
                    properties["DEVICE_TYPE_CODE"] = "90";
                    break;

                // Any other type gets IP, port and Modbus address unvalidated. BaudRate, Parity
                // and StopBits are not added to the properties in this method.
                default:
                    properties["IPADDRESS"] = IPAddress;
                    properties["PORT"] = IPPort;
                    properties["ADDRESS"] = ModbusAddress;
                    break;
            }

            // The connection is marked in progress before the password check, which resets it on
            // failure.
            IsWifiConnecting = false;
            IsConnectionInProgress = true;
            if (!EnableModbusTCP)
            {
                // Only Wi-Fi login needs a password; Modbus TCP never checks it.
                if (string.IsNullOrEmpty(Password))
                {
                    ProlinkMessageBox.Show(ResourceProvider.GetString("EnterPassword"), string.Empty, MessageBoxButtons.OK, MessageBoxImage.Question, false);
                    IsConnectionInProgress = false;
                    return;
                }
                // A cancel recorded in IsConnectionCanceled suppresses the connect only in Wi-Fi
                // mode; the TCP branch connects unconditionally.
                if (!IsConnectionCanceled)
                {
                    ConnectDevice(properties);
                }
            }
            else
            {
                ConnectDevice(properties);
            }
        }

        /// <summary>
        /// Fixed two-entry role list; the last entry, Operator, becomes the default Role. Each call
        /// replaces the previous list.
        /// </summary>
        public void SetRole()
        {
            var roles = new List<string>();
            roles.Add("Admin");
            roles.Add("Operator");
            RoleList = roles;
            Role = RoleList.Last();
        }

        /// <summary>
        /// Returns the Name key, for example ModbusWIFI, not the localized Text; throws if
        /// ConnectionType is null.
        /// </summary>
        public string GetConnectionType()
        {
            return ConnectionType.Name;
        }

        /// <summary>
        /// Each SelectionModel receives a name used as the collection key, a resource key, the
        /// localized text and a string identifier. The order that follows matters: the type is
        /// selected before LoadSettings, and labels are applied after it.
        /// </summary>
        private void Initialize()
        {
            _Log.Info("Initialize connection model start");
            var connectionTypes = new SelectionModelCollection();
            connectionTypes.Add(new SelectionModel("ModbusRTU", "ModbusRTU8Bit", ResourceProvider.GetString("ModbusRTU8Bit"), "galravio.modbus.serial.rtu"));
            connectionTypes.Add(new SelectionModel("ModbusASCII", "ModbusASCII7Bit", ResourceProvider.GetString("ModbusASCII7Bit"), "galravio.modbus.serial.ascii"));
            connectionTypes.Add(new SelectionModel("ServicePort", "ServicePort", ResourceProvider.GetString("ServicePort"), "galravio.modbus.serial.rtu"));
            connectionTypes.Add(new SelectionModel("ModbusTCP", "ModbusTCP", ResourceProvider.GetString("ModbusTCP"), "galravio.modbus.serial.tcp"));
            connectionTypes.Add(new SelectionModel("ModbusWIFI", "ModbusWIFI", ResourceProvider.GetString("ModbusWIFI"), "galravio.modbus.wifi.tcp"));
            ConnectionTypeCollection = connectionTypes;
            // Selecting Wi-Fi runs OnConnectionTypeChanged, which has no ModbusWIFI case, so the
            // serial fields stay untouched.
            ConnectionType = ConnectionTypeCollection["ModbusWIFI"];
            LoadSettings();
            // Gives the Wi-Fi service the same resource provider so its texts follow the current
            // language.
            DependencyService.Get<IWifiConnection>().ResourceProvider = ResourceProvider;
            _Log.Info("Initialize connection model end");
            // Removing before adding keeps exactly one subscription if Initialize runs again on
            // this instance.
            ResourceProvider.LanguageChanged -= ResourceProviderLanguageChanged;
            ResourceProvider.LanguageChanged += ResourceProviderLanguageChanged;
            // Runs after LoadSettings, so ConnectButtonText ends as the Login text, whatever the
            // EnableModbusTCP setter set earlier.
            ApplyLabels();
            SetRole();
        }

        /// <summary>
        /// Presets serial parameters by protocol name; names without a case, such as ModbusWIFI,
        /// change nothing. ServicePort fixes 38400 baud, no parity and one stop bit with the
        /// controls disabled and address 111. Modbus RTU and ASCII use the same values but leave
        /// them editable, with poll range 1-247. The two HART cases use 1200 baud, odd parity,
        /// primary master, address 0 and range 0-15.
        /// </summary>
        private void OnConnectionTypeChanged(SelectionModel protocolSelected)
        {
            switch (protocolSelected.Name)
            {
                case "ServicePort":
                    BaudRate = BaudRateCollection["38400"];
                    Parity = ParityCollection["None"];
                    StopBits = StopBitsCollection["One"];
                    IsConnectViaAddress = true;
                    IsParityEnabled = false;
                    IsStopBitsEnabled = false;
                    IsBaudRateEnabled = false;
                    Address = 111;
                    // Service port shows no polling note; cases that set no note keep the previous
                    // one.
                    PollingRangeNote = string.Empty;
                    break;

                case "ModbusRTU":
                case "ModbusASCII":
                    BaudRate = BaudRateCollection["38400"];
                    Parity = ParityCollection["None"];
                    StopBits = StopBitsCollection["One"];
                    PollAddressRange = "1-247";
                    IsConnectViaAddress = true;
                    IsParityEnabled = true;
                    IsStopBitsEnabled = true;
                    IsBaudRateEnabled = true;
                    PollingRangeNote = ResourceProvider.GetString("ModbusProtocolPollingRange");
                    break;

                case "HartRS485":
                    BaudRate = BaudRateCollection["1200"];
                    Parity = ParityCollection["Odd"];
                    StopBits = StopBitsCollection["One"];
                    MasterType = MasterTypeCollection["Primary"];
                    PollAddressRange = "0-15";
                    Address = 0;
                    IsParityEnabled = true;
                    IsStopBitsEnabled = true;
                    IsBaudRateEnabled = true;
                    break;

                case "HartBell202":
                    BaudRate = BaudRateCollection["1200"];
                    Parity = ParityCollection["Odd"];
                    StopBits = StopBitsCollection["One"];
                    MasterType = MasterTypeCollection["Primary"];
                    Address = 0;
                    PollAddressRange = "0-15";
                    IsParityEnabled = false;
                    IsStopBitsEnabled = false;
                    IsBaudRateEnabled = false;
                    PollingRangeNote = ResourceProvider.GetString("HartProtocolPollingRange");
                    break;

                // Modbus TCP only adjusts the poll range; serial fields keep their previous
                // values.
                case "ModbusTCP":
                    PollAddressRange = "1-247";
                    break;
            }
        }

        /// <summary>
        /// Runs on each language change of the resource provider; refreshes the selection
        /// collections' item texts and all labels.
        /// </summary>
        private void ResourceProviderLanguageChanged(string culture)
        {
            PollingRangeNote = ResourceProvider.GetString("ModbusProtocolPollingRange");
            PollingRangeNote = ResourceProvider.GetString("HartProtocolPollingRange");
            UpdateCollectionstring();
            ApplyLabels();
        }

        /// <summary>
        /// Resolves the resource provider from the container on each call and rewrites every label,
        /// including ConnectButtonText and CancelButtonText.
        /// </summary>
        private void ApplyLabels()
        {
            var resourceProvider = _Container.Resolve<IResourceProvider>();
            SelectUserText = resourceProvider.GetString("SelectUserText");
            WifiStatusText = resourceProvider.GetString("WifiStatusText");
            PasswordText = resourceProvider.GetString("SSIDPasswordText");
            UseModbusTCPText = resourceProvider.GetString("UseModbusTCPText");
            TCPPortText = resourceProvider.GetString("IPPort");
            ModbusAddressText = resourceProvider.GetString("ModbusAddress");
            ModbusTitle = resourceProvider.GetString("ModbusTitle");
            IPAddressText = resourceProvider.GetString("IPAddress");
            ConnectButtonText = resourceProvider.GetString("Login");
            CancelButtonText = resourceProvider.GetString("Cancel");
        }

        /// <summary>
        /// After each collection's texts are refreshed, change notification is raised for the
        /// matching selected property so bound controls redraw the selected item with its new text.
        /// </summary>
        private void UpdateCollectionstring()
        {
            UpdateCollection(ConnectionTypeCollection);
            OnPropertyChanged("ConnectionType");
            UpdateCollection(ParityCollection);
            OnPropertyChanged("Parity");
            UpdateCollection(StopBitsCollection);
            OnPropertyChanged("StopBits");
            UpdateCollection(MasterTypeCollection);
            OnPropertyChanged("MasterType");
            UpdateCollection(PortCollection);
            OnPropertyChanged("Port");
        }

        /// <summary>
        /// Null collections are skipped. Each item's Name doubles as its resource key: an item
        /// named ModbusTCP gets GetString("ModbusTCP").
        /// </summary>
        private void UpdateCollection(SelectionModelCollection collection)
        {
            if (collection != null)
            {
                foreach (var item in collection)
                {
                    item.Text = ResourceProvider.GetString(item.Name);
                }
            }
        }
    }
}
