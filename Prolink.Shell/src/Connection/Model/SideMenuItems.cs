/*
 * A view model behind a device connection's side menu. It shows the connection state, device name
 * and version, tag, sensor text and status icons, and builds the navigation tree from the device
 * configuration. Assigning Device starts the setup: it reads the revision, fills the device tab
 * and subscribes to value containers. Wi-Fi events, value-container changes and device property
 * changes all lead to SetOnline or SetOffline. Those two share the IsDeviceConnected, InActivity,
 * _IsMessageDisplayed and isPopupshow flags so popups are not repeated. Menu commands either pass
 * the selection to the device widget on the main thread or run Disconnect.
 */
using PLog;
using ProLink.Controls;
using ProLink.Controls.Base;
using ProLink.Controls.Converter;
using ProLink.Controls.Enum;
using ProLink.Controls.GALRAVIO.Device;
using ProLink.Controls.Permissions;
using ProLink.Controls.Permissions.Abstractions;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Common;
using ProLink.Core.Configuration;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using Prolink.Shell.Connection.Utility;
using Prolink.Shell.Connection.VM;
using Prolink.Shell.Connection.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ConnectionType = ProLink.Core.ConnectionType;
using EventArgs = ProLink.Controls.EventArgs<ProLink.Controls.Enum.WiFiConnectionState>;
using Page = Xamarin.Forms.Page;
using ValueChangedEventArgs = ProLink.Core.ValueChangedEventArgs;

namespace Prolink.Shell.Connection.Model
{
    /// <summary>
    /// Each bindable property setter stores its value and passes its own property name to
    /// OnPropertyChanged; Device's setter also runs the whole device setup.
    /// </summary>
    public class SideMenuItems : BaseModel
    {
        /// <summary>
        /// Logger for exceptions caught in SetDeviceStatus.
        /// </summary>
        private readonly PLog.ILog log= PLog.LogManager.GetLogger("SideMenuItems");
        #region Fields

        /// <summary>
        /// Turns resource strings into the image path strings assigned to ConnectionImagePath and
        /// DeviceAlertStatus.
        /// </summary>
        private ImageConverter imageConverter;

        /// <summary>
        /// Set by Disconnect's session-expired path and cleared by OnAppearFromBackground; while
        /// true, SetOnline returns at once.
        /// </summary>
        private bool isPopupshow;

        /// <summary>
        /// Supplies the resource provider for language changes and the IsSideMenuPresented flag
        /// that the menu commands open and close.
        /// </summary>
        private MasterViewModels _MasterViewModels;

        private ObservableCollection<MenuItemInfo> groupCollection;

        /// <summary>
        /// Gates the Wi-Fi disconnected message box in SetOffline so it appears once per offline
        /// spell. SetOnline clears it on a physical connection, and Disconnect sets it so a
        /// deliberate disconnect shows no box.
        /// </summary>
        private bool InActivity = false;

        /// <summary>
        /// Gates the snack bar in SetOffline; Disconnect sets it and OnAppearFromBackground clears
        /// it.
        /// </summary>
        private bool _IsMessageDisplayed;
        private string _ConnectionStatus;
        private string _SensorTag;
        private string _SsidTag;
        private bool _IsWifi;
        private string _ConnectionImagePath;
        private string _DeviceName;
        private string _DeviceTag;
        private string _DeviceImage;
        private string _DeviceAlertStatus;
        private string _MenuText;

        /// <summary>
        /// Passed as the sensor index to UpdateSensorInfo; while it is empty the sensor text
        /// carries no index.
        /// </summary>
        private string sensorNumber = String.Empty;
        /// <summary>
        /// Last trimmed sensor type, set by SetDeviceTab and by sensor-container changes, and
        /// reused when the language changes.
        /// </summary>
        private string sensorModel = String.Empty;
        private double _MenuHeight = 230;
        private bool _IsDeviceConnected;

        private bool _IsSelected;

        private ObservableCollection<MenuItemInfo> _GroupCollection;

        private GALRAVIODevice _Device;

        private string _DeviceToolsText;
        /// <summary>
        /// Stays -1 until SetOnline reads SessionStatus over Wi-Fi; a value of 0 sends Disconnect
        /// down its session-expired path.
        /// </summary>
        private int sessionStatusValue = -1;
        #endregion Fields

        #region Properties
        public double MenuHeight
        {
            get
            {
                return _MenuHeight;
            }
            set
            {
                _MenuHeight = value;
                OnPropertyChanged("MenuHeight");
            }
        }

        /// <summary>
        /// Connection Status Property
        /// </summary>
        public string ConnectionStatus
        {
            get { return _ConnectionStatus; }
            set
            {
                _ConnectionStatus = value;
                OnPropertyChanged("ConnectionStatus");
            }
        }

        /// <summary>
        /// Sensor Tag
        /// </summary>
        public string SensorTag
        {
            get { return _SensorTag; }
            set
            {
                _SensorTag = value;
                OnPropertyChanged("SensorTag");
            }
        }

        /// <summary>
        /// SSID Tag
        /// </summary>
        public string SsidTag
        {
            get { return _SsidTag; }
            set
            {
                _SsidTag = value;
                OnPropertyChanged("SsidTag");
            }
        }

        /// <summary>
        /// Is wifi
        /// </summary>
        public bool IsWifi
        {
            get { return _IsWifi; }
            set
            {
                _IsWifi = value;
                OnPropertyChanged("IsWifi");
            }
        }

        /// <summary>
        /// Connection Image Path
        /// </summary>
        public string ConnectionImagePath
        {
            get { return _ConnectionImagePath; }
            set
            {
                _ConnectionImagePath = value;
                OnPropertyChanged("ConnectionImagePath");
            }
        }

        /// <summary>
        /// Device Name
        /// </summary>
        public string DeviceName
        {
            get { return _DeviceName; }
            set
            {
                _DeviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        /// <summary>
        /// Device Tag
        /// </summary>
        public string DeviceTag
        {
            get { return _DeviceTag; }
            set
            {
                _DeviceTag = value;
                OnPropertyChanged("DeviceTag");
            }
        }

        /// <summary>
        /// Device Image Source
        /// </summary>
        public string DeviceImage
        {
            get { return _DeviceImage; }
            set
            {
                _DeviceImage = value;
                OnPropertyChanged("DeviceImage");
            }
        }

        /// <summary>
        /// Device Alert Status Image Source
        /// </summary>
        public string DeviceAlertStatus
        {
            get { return _DeviceAlertStatus; }
            set
            {
                _DeviceAlertStatus = value;
                OnPropertyChanged("DeviceAlertStatus");
            }
        }

        /// <summary>
        /// Menu Text
        /// </summary>
        public string MenuText
        {
            get { return _MenuText; }
            set
            {
                _MenuText = value;
                OnPropertyChanged("MenuText");
            }
        }
        /// <summary>
        /// WidgetContainer
        /// </summary>
        public Page WorkArea { get; set; }

        /// <summary>
        ///IsDeviceConnected Property
        /// </summary>
        public bool IsDeviceConnected
        {
            get { return _IsDeviceConnected; }
            set
            {
                _IsDeviceConnected = value;
                OnPropertyChanged("IsDeviceConnected");
            }
        }

        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// TreeMenu Items Property
        /// </summary>
        public ObservableCollection<MenuItemInfo> GroupCollection
        {
            get { return _GroupCollection; }
            set
            {
                _GroupCollection = value;
                OnPropertyChanged("GroupCollection");
            }
        }

        /// <summary>
        /// Device Property
        /// </summary>
        public GALRAVIODevice Device
        {
            // SetRevision runs before SetDeviceTab because the Modbus branch there formats
            // TransmitterRevision. The three container setters then attach change handlers to the
            // new device.
            get { return _Device; }
            set
            {
                _Device = value;
                OnPropertyChanged("Device");
                SetRevision();
                SetDeviceTab();
                SetConnectionContainer();
                SetTagContainer();
                SetSensorContainer();
            }
        }
        /// <summary>
        /// Device Menu Tools Text
        /// </summary>
        public string DeviceToolsText
        {
            get { return _DeviceToolsText; }

            set
            {
                _DeviceToolsText = value;
                OnPropertyChanged("DeviceToolsText");
            }
        }
        /// <summary>
        /// These expression-bodied getters build a new Command on each read, each bound to one of
        /// the private handlers below.
        /// </summary>
        public ICommand MenuItemSelectedCommand => new Command(MenuItemSelected);
        public ICommand TreeItemSelectedCommand => new Command(TreeItemSelected);

        public ICommand HomeIconCommand => new Command(HomeIconClicked);
        #endregion Properties

        #region Constructor
        /// <summary>
        /// IsWifi starts false and becomes true only when SetDeviceTab finds an SSID in the
        /// connection properties.
        /// </summary>
        public SideMenuItems(string menuText, MasterViewModels masterViewModels, Page workArea)
        {
            MenuText = menuText;
            DeviceToolsText = menuText;
            _MasterViewModels = masterViewModels;
            WorkArea = workArea;
            IsWifi = false;
            imageConverter = new ImageConverter();
            // The Wi-Fi handler reads _Device, so Device must be assigned before any Wi-Fi event
            // arrives.
            DependencyService.Get<IWifiConnection>().WiFiChanged += SideMenuItems_WiFiChanged;
            groupCollection = new ObservableCollection<MenuItemInfo>();
            // Removing the handler before adding it keeps at most one LanguageChanged subscription
            // for this instance.
            _MasterViewModels.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            _MasterViewModels.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
        }

        /// <summary>
        /// Simulated devices ignore phone Wi-Fi events. Disconnecting or Disconnected makes the
        /// menu offline. During the connecting states, a Wi-Fi device counts as online only while
        /// the phone's current SSID equals SsidTag, and a different network makes it offline. A
        /// wired device instead takes its state from DeviceCommunicationStatus. Any other state is
        /// ignored.
        /// </summary>
        private void SideMenuItems_WiFiChanged(object sender, EventArgs e)
        {
            string ssid = DependencyService.Get<IWifiConnection>().GetStatusWifi(true);
            if (!_Device.IsFeatureEnabled("IsSimulation"))
            {
                switch (e.Value)
                {
                    case WiFiConnectionState.Disconnecting:
                    case WiFiConnectionState.Disconnected:
                        SetOffline();
                        break;
                    case WiFiConnectionState.Connecting:
                    case WiFiConnectionState.Authenticating:
                    case WiFiConnectionState.Connected:
                        if (IsWifi)
                        {
                            if (ssid == SsidTag)
                            {
                                SetOnline();
                            }
                            else
                            {
                                SetOffline();
                            }
                        }
                        else
                        {
                            SetDeviceCommunicationStatus();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the device's "WiFi_SSID" item and returns it trimmed, or an empty string when the
        /// status code is not good or the value is empty.
        /// </summary>
        private string ReadSSID()
        {
            OperationContext context = new OperationContext();
            Item item = new Item();
            string ssid = string.Empty;
            item.Name = "WiFi_SSID";
            ItemValueResult itemValueResult;
            DiagnosticInfo diagnosticInfo;
            StatusCode result = _Device.Read(context, item, out itemValueResult, out diagnosticInfo);
            if (StatusCode.IsGood(result) && !string.IsNullOrEmpty(itemValueResult.Value.ToString()))
            {
                ssid = itemValueResult.Value.ToString().Trim();
            }
            return ssid;
        }

        /// <summary>
        /// Shows the disconnected text and both disconnected icons, and marks the device as not
        /// connected so the next SetOnline can run again. The message box and the snack bar each
        /// depend on their own flag, so repeated offline signals do not stack them up.
        /// </summary>
        private void SetOffline()
        {
            ConnectionStatus = GetString("Disconnected");
            ConnectionImagePath = imageConverter.Convert(Application.Current.Resources["DisConnectedIcon"].ToString(), null, null, null).ToString();
            DeviceAlertStatus = imageConverter.Convert(Application.Current.Resources["disconnecteddeviceiconblue"].ToString(), null, null, null).ToString();
            IsDeviceConnected = false;
            
            if (!InActivity)
            {
                InActivity = true;
                if (ConnectionStatus == "Disconnected")
                {
                    ProlinkMessageBox.Show(_Device.ResourceProvider.GetString("WifiDisconnectedPopup"), _Device.ResourceProvider.GetString("WifiDisconnectedPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Information);
                }
            }
            if (!_IsMessageDisplayed)
            {
                _IsMessageDisplayed = true;
                // The snack bar's button runs the callback, which opens the phone's Wi-Fi
                // settings.
                DependencyService.Get<ISnackBar>().ShowMessage(DeviceIdentity.stringProvider.GetString("SnackBarMessage"), SnackbarDuration.Long, DeviceIdentity.stringProvider.GetString("SnackBarButton"), () =>
                {
                    DependencyService.Get<IWifiConnection>().NavigateToSettings();
                });
            }
        }

        /// <summary>
        /// Returns early when the device data is incomplete, when the device is already marked
        /// connected, or after the session-expired popup. Because of the IsDeviceConnected check,
        /// repeated online signals do nothing until SetOffline or OnAppearFromBackground clears the
        /// flag.
        /// </summary>
        private void SetOnline()
        {
            if (Device == null || Device.DataSource == null || Device.Identity == null || Device.Identity.ConnectionType == null || IsDeviceConnected || isPopupshow)
            {
                return;
            }

            string image = string.Empty;
            // Over Wi-Fi, the device's SessionStatus item decides the outcome. A value of 0 means
            // the session has ended: the menu shows disconnected and Disconnect runs. Any other
            // value marks the device connected. If the read fails, the flag stays false and only
            // the image update below runs, with an empty image.
            if (IsWifi)
            {
                OperationContext context = new OperationContext();
                Item item = new Item();
                item.Name = "SessionStatus";
                ItemValueResult itemValueResult;
                DiagnosticInfo diagnosticInfo;
                StatusCode result = _Device.Read(context, item, out itemValueResult, out diagnosticInfo);
                if (StatusCode.IsGood(result))
                {
                    // Convert.ToInt16 throws if the value does not fit a 16-bit integer or cannot
                    // be converted.
                    sessionStatusValue = Convert.ToInt16(itemValueResult.Value);
                    if (sessionStatusValue == 0)
                    {
                        ConnectionStatus = GetString("Disconnected");
                        ConnectionImagePath = imageConverter.Convert(Application.Current.Resources["DisConnectedIcon"].ToString(), null, null, null).ToString();
                        DeviceAlertStatus = imageConverter.Convert(Application.Current.Resources["disconnecteddeviceiconblue"].ToString(), null, null, null).ToString();
                        IsDeviceConnected = false;
                        Disconnect();
                        return;
                    }
                    else
                    {
                        IsDeviceConnected = true;
                    }
                }
                if (IsDeviceConnected)
                {
                    // Refreshes SsidTag from the device itself, keeping the previous tag when the
                    // read returns empty.
                    string ssid = ReadSSID();
                    if (!string.IsNullOrEmpty(ssid))
                    {
                        SsidTag = ssid;
                    }
                    // On this Wi-Fi path only the physical-connection status picks an image; any
                    // other status leaves it empty.
                    ConnectionStatus = LoadComboBoxData(Device.Identity.ConnectionType);
                    if (ConnectionStatus == GetString("Physical_Connection"))
                    {
                        image = Application.Current.Resources["PhysicalDevice"].ToString();
                        InActivity = false;
                    }
                }
            }
            else
            {
                // For wired connections the connection-type category picks one of three icons, and
                // a physical connection also clears InActivity.
                ConnectionStatus = LoadComboBoxData(Device.Identity.ConnectionType);
                if (ConnectionStatus == GetString("Physical_Connection"))
                {
                    image = Application.Current.Resources["PhysicalDevice"].ToString();
                    InActivity = false;
                }
                else if (ConnectionStatus == GetString("Simulation_Connection"))
                {
                    image = Application.Current.Resources["SimulatedDeviceIcon"].ToString();
                }
                else if (ConnectionStatus == GetString("Offline_Connection"))
                {
                    image = Application.Current.Resources["OfflineDeviceIcon"].ToString();
                }
            }          
            // The image is still empty when no branch matched, and the converter's result is
            // assigned either way.
            ConnectionImagePath = imageConverter.Convert(image, null, null, null).ToString();
        }

        private void SetAddress()
        {

        }


        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// OpenWidget
        /// </summary>
        private void MenuItemSelected(object obj)
        {
            // Group headers (MenuDefinition) are ignored. Phones close the side menu first, and
            // other idioms keep it open. The Disconnect item returns early, so only the idiom rule
            // applies to it. Any other item goes to the device widget on the main thread. After
            // that, orientation overrides the idiom choice: landscape closes the menu and portrait
            // shows it. For example, a tablet in landscape ends with the menu closed.
            var orientation = DependencyService.Get<IOrientation>().GetCurrentOrientation();
            if (obj is MenuDefinition)
            {
                return;
            }
            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
            {
                _MasterViewModels.IsSideMenuPresented = false;
            }
            else
            {
                _MasterViewModels.IsSideMenuPresented = true;
            }
            if (obj is MenuItemDefinition)
            {
                if ((obj as MenuItemDefinition).Name == "Disconnect")
                {
                    Disconnect();
                    return;
                }
                else
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        Device.DeviceWidget.ProcessMenu(obj as MenuItemDefinition);
                    });
                }
            }
            if (orientation == Orientation.LandscapeLeft || orientation == Orientation.LandscapeRight)
            {
                _MasterViewModels.IsSideMenuPresented = false;
            }
            else
            {
                _MasterViewModels.IsSideMenuPresented = true;
            }
        }
        /// <summary>
        /// Process Tree Menu Selection
        /// </summary>
        private void TreeItemSelected(object obj)
        {
            if (obj is MenuDefinition)
            {
                return;
            }

            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
            {
                _MasterViewModels.IsSideMenuPresented = false;
            }
            else
            {
                _MasterViewModels.IsSideMenuPresented = true;
            }

            if (obj is MenuItemInfo)
            {
                if ((obj as MenuItemInfo).MenuItemName == "Disconnect")
                {
                    Disconnect();
                }
                else
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        Device.DeviceWidget.ProcessMenu((obj as MenuItemInfo).MenuItemDefinition);
                    });
                }
            }
        }

        /// <summary>
        /// OpenWidget
        /// </summary>
        private void HomeIconClicked(object obj)
        {
            // Opens the widget named "HomeWidgetScreen", then hides the side menu.
            Device.LaunchWidget("HomeWidgetScreen");
            _MasterViewModels.IsSideMenuPresented = false;
        }

        /// <summary>
        /// Navigate To Android Settings
        /// </summary>
        private async void NavigateAndroidSettings()
        {
            // With location permission granted this opens the Wi-Fi settings; otherwise it opens
            // the app's own settings page.
            if (await CrossPermissions.Current.CheckStatusAsync(Permission.Location) == PermissionStatus.Granted)
            {
                DependencyService.Get<IWifiConnection>().NavigateToSettings();
            }
            else
            {
                DependencyService.Get<IWifiConnection>().NavigateToApplicationSettings();
            }
        }

        /// <summary>
        /// Disconnect The Device
        /// </summary>
        private async Task Disconnect()
        {
            // The whole sequence runs on the main thread. When sessionStatusValue is 0, it first
            // removes every open popup; ToList copies the stack so pages can be removed while
            // looping. It then sets isPopupshow, shows the expiry message, shows the loading
            // indicator for one second, and closes the device whatever PrepareToClose returns.
            await MainThread.InvokeOnMainThread(async () =>
                 {
                    if (sessionStatusValue == 0)
                    {
                        var popuplist = AlertPopup.Popup.Services.PopupNavigation.PopupStack.ToList();
                        foreach (var item in popuplist)
                        {
                            await AlertPopup.Popup.Services.PopupNavigation.RemovePageAsync(item);
                        }
                        isPopupshow = true;
                        await ProlinkMessageBox.Show(_Device.ResourceProvider.GetString("SessionExpired"), "", MessageBoxButtons.OK, MessageBoxImage.Information);
                        DependencyService.Get<IDisplyAlert>().ShowLoading(_Device.ResourceProvider.GetString("Disconnecting"));
                        await Task.Delay(1000);
                        // Device is read into a DeviceUI local, which the null check guards before
                        // PrepareToClose and Close.
                        ProLink.Controls.DeviceUI cntrl = Device;
                        if (cntrl != null)
                        {
                            await cntrl.PrepareToClose();
                            cntrl.Close();
                        }
                    }
                    else
                    {
                        // A user-started disconnect sets both message flags, so a later SetOffline
                        // shows neither the message box nor the snack bar. The device closes only
                        // if PrepareToClose returns true; otherwise the loading indicator is
                        // hidden and the device stays open.
                        InActivity = true;
                        _IsMessageDisplayed = true;
                        DependencyService.Get<IDisplyAlert>().ShowLoading(_Device.ResourceProvider.GetString("Disconnecting"));
                        await Task.Delay(1000);
                        ProLink.Controls.DeviceUI cntrl = Device;
                        if (cntrl != null)
                        {
                            if (await cntrl.PrepareToClose())
                            {
                                cntrl.Close();
                            }
                            else
                            {
                                DependencyService.Get<IDisplyAlert>().HideLoading(true);
                            }
                        }
                    }
                });
        }
        /// <summary>
        /// Initialize The Menu Tree
        /// </summary>
        public void InitializeTree()
        {
            // Builds GroupCollection from the "DeviceMenuGroup" element of the configuration's
            // "navigationSection". It returns quietly when either is missing.
            MenuItemInfo menuInfo = new MenuItemInfo();
            menuInfo.MenuItemName = "DeviceMenuGroup";
            menuInfo.MenuItemLabel = "DeviceMenuGroup";
            menuInfo.TypeOf = "UpDownGroup";
            string devicegroup = "DeviceMenuGroup";
            ProLink.Core.Configuration.Section section = Device.DeviceConfiguration.GetSection("navigationSection");
            if (section == null) return;
            MenuGroupDefinition menuGroup = section.GetElement(devicegroup) as MenuGroupDefinition;
            if (menuGroup == null) return;
            if (devicegroup == "DeviceMenuGroup")
            {
                // Adds a Disconnect item to the group definition itself, so the selection handlers
                // receive it like any configured item.
                var mgd = menuGroup;
                var mi = new MenuItemDefinition();
                mi.Name = "Disconnect";
                mi.Label = "Disconnect";
                mi.SmallIconPath = @"Images/disconnect.png";
                mgd.AddElement(mi);
            }
            MenuItemInfo menuItemInfo = null;
            ObservableCollection<MenuItemInfo> collection = new ObservableCollection<MenuItemInfo>();
            // An item is kept when its IncludeIf is empty or matches the device's feature set.
            // Licensed items that fail the license check are removed from the definition. The rest
            // are converted only if they have no children or at least one visible child.
            foreach (MenuItemDefinition item in menuGroup.Children)
            {
                if (string.IsNullOrEmpty(item.IncludeIf) || Device.IsFeatureSetMatch(item.IncludeIf))
                {
                    if (!string.IsNullOrEmpty(item.LicensedIf) && Device.Context.LicenseService != null && !Device.Context.LicenseService.IsValid(item.LicensedIf))
                    {
                        menuGroup.RemoveElement(item);
                        continue;
                    }
                    if (IsChildItemExist(item))
                    {
                        menuItemInfo = ChildItemExist(item);
                        if (menuItemInfo != null)
                        {
                            collection.Add(menuItemInfo);
                        }
                    }
                }
            }
            // GroupCollection is replaced only when at least one item survived, so an empty result
            // leaves the previous tree in place.
            if (collection != null && collection.Count > 0)
                GroupCollection = collection;
        }

        /// <summary>
        /// Returns true for an item with no children, or when any child's IncludeIf is blank or
        /// matches the feature set. For example, children with IncludeIf "A" and "" give true
        /// through the blank one. If no child's condition matches, the result is false.
        /// </summary>
        private bool IsChildItemExist(MenuItemDefinition menuitem)
        {
            bool isExist = false;
            if (menuitem.Children.Count > 0)
            {
                foreach (var child in menuitem.Children)
                {
                    ElementDefinition element = (ElementDefinition)child;
                    if (string.IsNullOrWhiteSpace(element.IncludeIf) || Device.IsFeatureSetMatch(element.IncludeIf))
                    {
                        isExist = true;
                        break;
                    }
                }
            }
            else
            {
                return true;
            }
            return isExist;
        }

        /// <summary>
        /// Wraps the definition, with its parent, in a MenuItemInfo and never returns null. When
        /// the first child's TypeOf is "Property", the children are not expanded, so the item
        /// becomes a leaf in the tree. Otherwise each visible, licensed child is converted
        /// recursively. Children is set to a fresh copy of the accumulated list after each
        /// addition, and stays unset when no child qualifies.
        /// </summary>
        public MenuItemInfo ChildItemExist(MenuItemDefinition menuitem, MenuItemDefinition parent = null)
        {
            MenuItemInfo info = new MenuItemInfo(menuitem, Device, parent);

            if (menuitem.Children.Count > 0)
            {
                if (menuitem.Children[0].TypeOf != "Property")
                {
                    List<MenuItemInfo> children = new List<MenuItemInfo>();
                    foreach (MenuItemDefinition item in menuitem.Children)
                    {
                        if (string.IsNullOrEmpty(item.IncludeIf) || Device.IsFeatureSetMatch(item.IncludeIf))
                        {
                            if (!string.IsNullOrEmpty(item.LicensedIf) && Device.Context.LicenseService != null && !Device.Context.LicenseService.IsValid(item.LicensedIf))
                            {
                                menuitem.RemoveElement(item);
                                continue;
                            }
                            if (IsChildItemExist(menuitem))
                            {
                                MenuItemInfo childInfo = ChildItemExist(item, menuitem);

                                if (childInfo != null)
                                {
                                    children.Add(childInfo);
                                }

                                if (children.Count > 0)
                                {
                                    info.Children = new List<MenuItemInfo>(children);
                                }
                            }
                        }
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Rebuilds the sensor text, and through it the tag, using strings from the new language.
        /// </summary>
        private void ResourceProvider_LanguageChanged(string culture)
        {
            UpdateSensorInfo(sensorModel, sensorNumber);
            LoadComboBoxData(_Device.Identity.ConnectionType);
        }
        #endregion Private Methods

        /// <summary>
        /// Subscribes to changes of the device's "SensorType_Str16" value so the sensor text
        /// follows the device.
        /// </summary>
        public void SetSensorContainer()
        {
            string containerId = "SensorType_Str16";
            IValueContainer container = _Device.GetOrCreateValueContainer(containerId);
            if (!String.IsNullOrWhiteSpace(containerId) && container != null)
            {
                container.ValueChanged += SensorModelValueContainer_ValueChanged;
            }
        }

        /// <summary>
        /// Subscribes to the device's "DeviceCommunicationStatus" value; its handler maps 1 to
        /// offline and 0 to online.
        /// </summary>
        public void SetConnectionContainer()
        {
            IValueContainer container = _Device.GetOrCreateValueContainer("DeviceCommunicationStatus");

            if (container != null)
            {
                container.ValueChanged += DeviceCommunicationStatusValueContainer_ValueChanged;
            }
        }

        /// <summary>
        /// Subscribes to the device's "Tag_Str8" value so the shown tag follows changes on the
        /// device.
        /// </summary>
        public void SetTagContainer()
        {
            IValueContainer container = _Device.GetOrCreateValueContainer("Tag_Str8");
            if (container != null)
            {
                container.ValueChanged += valueContainer_ValueChanged;
            }
        }

        /// <summary>
        /// Stores the "TransmitterSoftwareVersionNumber" reading, which SetDeviceTab's Modbus
        /// branch uses for the version text.
        /// </summary>
        public void SetRevision()
        {
            _Device.TransmitterRevision = _Device.ReadValue<int>("TransmitterSoftwareVersionNumber");
        }

        public void UpdateSensorInfo(string sensorModel, string sensorIndex)
        {
            if (!String.IsNullOrEmpty(sensorIndex))
            {
                SensorTag = string.IsNullOrWhiteSpace(sensorModel) || sensorModel.Contains("@") ? _Device.ResourceProvider.GetString("Sensor") + " " + sensorIndex + " = <none>" : _Device.ResourceProvider.GetString("Sensor") + " " + sensorIndex + " = " + sensorModel;
            }
            else
            {
                SensorTag = string.IsNullOrWhiteSpace(sensorModel) || sensorModel.Contains("@") ? _Device.ResourceProvider.GetString("Sensor") + " = <none>" : _Device.ResourceProvider.GetString("Sensor") + " = " + sensorModel;
            }
            SetTag();
        }
        /// <summary>
        /// Fills the device tab with the icon, the SSID and Wi-Fi flag, the tag, the sensor text,
        /// and a display name made of a model name plus a version. It also subscribes to the
        /// device's PropertyChanged, which drives communication and status updates.
        /// </summary>
        public void SetDeviceTab()
        {
            _Device.PropertyChanged += Device_PropertyChanged;
            if (Device.DeviceIcon != null)
                DeviceImage = Device.DeviceIcon.ToString();
            // When the connection properties carry an SSID, the device is a Wi-Fi device; the
            // stored value is converted with HextStringToNormalString before it is shown.
            if (Device.DataSource.ConnectionProperties.ContainsKey("SSID"))
            {
                SsidTag = Device.DataSource.ConnectionProperties["SSID"].ToString().HextStringToNormalString();
                IsWifi = true;
            }
            SetTag();
            int softwareVersion = _Device.Identity.SoftwareRevision;
            sensorModel = _Device.ReadValue<string>("SensorType_Str16").Trim();
            string titledeviceName = string.Empty;
            if (!String.IsNullOrWhiteSpace(softwareVersion.ToString()))
            {
                // Live HART devices show the software version divided by 10 with a literal
                // trailing x: 65 becomes "6.5x". For VendorCode 38 they show
                // Universal.FieldDevice.Software revisions joined by dots instead.
                if (_Device.IsFeatureEnabled("IsHart") && !_Device.IsFeatureEnabled("IsSimulation") && !_Device.IsFeatureEnabled("IsOffline"))
                {
                    titledeviceName = _Device.Identity.VendorCode != 38 ? string.Format("{0:0.0x}", (Convert.ToDouble(softwareVersion) / 10)) : _Device.Identity.UniversalRevision + "." + _Device.Identity.FieldDeviceRevision + "." + softwareVersion.ToString();
                    UpdateSensorInfo(sensorModel, string.Empty);
                }
                else if (_Device.IsFeatureEnabled("IsModbus"))
                {
                    // For Modbus devices with VendorCode 38, the version is the software version
                    // divided by 10 with one decimal: 12 becomes "1.2". Other Modbus devices use
                    // TransmitterRevision divided by 100 (415 becomes "4.15") and fall back to the
                    // software version divided by 10 (12 becomes "1.20").
                    if (_Device.Identity.VendorCode == 38)
                    {
                        titledeviceName = softwareVersion.ToString();
                        titledeviceName = string.Format("{0:0.0}", Convert.ToDouble(titledeviceName) / 10);
                    }
                    else
                    {
                        int transmitterRevision = _Device.TransmitterRevision;
                        titledeviceName = transmitterRevision > 0 ? string.Format("{0:0.00}", (Convert.ToDouble(transmitterRevision) / 100)) : string.Format("{0:0.00}", (Convert.ToDouble(softwareVersion) / 10));
                    }
                    UpdateSensorInfo(sensorModel, sensorNumber);
                }
                else
                {
                    // Other connections with VendorCode 38 read three revisions from the device
                    // and join them with dots. The rest show the software version divided by 10
                    // with two decimals.
                    if (_Device.Identity.VendorCode == 38)
                    {
                        int fieldDeviceRevision = _Device.ReadValue<int>("FieldDeviceRevision");
                        int universalRevision = _Device.ReadValue<int>("UniversalRevision");
                        int softwareRevision = _Device.ReadValue<int>("SoftwareRevision");
                        titledeviceName = universalRevision.ToString() + "." + fieldDeviceRevision.ToString() + "." + softwareRevision.ToString();
                    }
                    else
                    {
                        titledeviceName = string.Format("{0:0.00}", (Convert.ToDouble(softwareVersion) / 10));
                    }

                    if (_Device.Identity.DeviceTypeCode == 23 || _Device.Identity.DeviceTypeCode == 24)
                    {
                        UpdateSensorInfo(sensorModel, sensorNumber);
                    }
                    else
                    {
                        SensorTag = _Device.ResourceProvider.GetString("Sensor") + " = <none>";
                    }
                }
            }
            SetAddress();
            string deviceName = String.Empty;
            // The model name is chosen by device type code, with a separate code table for
            // VendorCode 31. Unknown codes leave the name empty.
            if (_Device.Identity.VendorCode == 31)
            {
                switch (_Device.Identity.DeviceTypeCode)
                {
                    case 70:
                        deviceName = "5700C";
                        break;
                    case 72:
                        deviceName = "5700E";
                        break;
                    case 73:
                        deviceName = "5700F";
                        break;
                    case 71:
                        deviceName = "5700I";
                        break;
                    case 74:
                        deviceName = "5700P";
                        break;
                    case 57:
                        deviceName = "FMT";
                        break;
                    case 59:
                        deviceName = "FMTP";
                        break;
                    case 23:
                        deviceName = "K Series";
                        break;
                    case 22:
                        deviceName = "MVD9739";
                        break;
                    case 40:
                        deviceName = "CP";
                        break;
                    case 50:
                        deviceName = "ECP";
                        break;
                    case 24:
                        deviceName = "ECP820";
                        break;
                    case 30:
                        deviceName = "IFT9701/03";
                        break;
                    case 37:
                        deviceName = "1500";
                        break;
                    case 361:
                        deviceName = "2500";
                        break;
                    case 41:
                        deviceName = "1700A";
                        break;
                    case 39:
                        deviceName = "1700I";
                        break;
                    case 42:
                        deviceName = "2700A";
                        break;
                    case 36:
                        deviceName = "2700C";
                        break;
                    case 38:
                        deviceName = "2700I";
                        break;
                    case 44:
                        deviceName = "2700P";
                        break;
                    case 43:
                        deviceName = "2700F";
                        break;
                    case 58:
                        deviceName = "2200S";
                        break;
                    case 52:
                        deviceName = "2400SA";
                        break;
                    case 54:
                        deviceName = "2400SD";
                        break;
                    case 55:
                        deviceName = "2400SP";
                        break;
                    case 7:
                        deviceName = "RFT9712";
                        break;
                    case 21:
                        deviceName = "RFT9739";
                        break;
                    case 65:
                        deviceName = "Series 3000";
                        break;
                    case 75:
                        deviceName = "4200";
                        break;
                    case 60:
                        deviceName = "ALTUS NOC";
                        break;
                }
            }
            else
            {
                switch (_Device.Identity.DeviceTypeCode)
                {
                    case 12:
                        deviceName = "8712H";
                        break;
                    case 58:
                        deviceName = "8800D";
                        break;
                    case 87:
                        deviceName = "8712E";
                        break;
                    case 60:
                        // Type code 60 picks between two names using FieldDeviceRevision of 4 or
                        // less (when the identity has a "FieldDeviceVersion" key) or a Modbus
                        // SoftwareRevision below 43. It also writes the chosen name into the
                        // identity's DeviceName and DeviceModel.
                        if ((_Device.Identity.ContainsKey("FieldDeviceVersion") && _Device.Identity.FieldDeviceRevision <= 4) || (_Device.IsFeatureEnabled("IsModbus") && _Device.Identity.SoftwareRevision < 43))
                        {
                            deviceName = "8732E";
                            _Device.Identity.DeviceName = "8732E";
                            _Device.Identity.DeviceModel = "8732E";
                        }
                        else
                        {
                            deviceName = "8712EM/8732EM";
                            _Device.Identity.DeviceName = "8712EM/8732EM";
                            _Device.Identity.DeviceModel = "8712EM/8732EM";
                        }
                        break;
                    case 111:
                        _Device.Identity.DeviceName = "8712EM/8732EM HART 7";
                        _Device.Identity.DeviceModel = "8712EM/8732EM HART 7";
                        deviceName = "8712EM/8732EM HART 7";
                        break;
                    case 115:
                        deviceName = "8800D HR7";
                        break;
                    case 63:
                        deviceName = "8600D";
                        break;
                }
            }
            // The version is appended after " v". An unknown model with version "1.20" gives "
            // v1.20", while DeviceShortName gets the bare model name.
            DeviceName = deviceName + " v" + titledeviceName;
            Device.DeviceShortName = deviceName;
        }

        /// <summary>
        /// Maps a connection-type identifier to a localized category. The serial, TCP and Wi-Fi
        /// types map to physical, the offline database to offline, and simulation to simulation.
        /// Any other identifier returns an empty string, which matches no icon in SetOnline.
        /// </summary>
        public string LoadComboBoxData(string connectionStatus)
        {
            string connectionstatus_data = string.Empty;
            switch (connectionStatus)
            {
                case "galravio.modbus.serial.rtu":
                case "galravio.modbus.serial.ascii":
                case "galravio.hart.serial.bel202":
                case "galravio.hart.serial.rs485":
                case "galravio.modbus.serial.tcp":
                case "galravio.modbus.wifi.tcp":
                    connectionstatus_data = GetString("Physical_Connection");
                    break;
                case "galravio.offline.database":
                    connectionstatus_data = GetString("Offline_Connection");
                    break;
                case "galravio.simulation":
                    connectionstatus_data = GetString("Simulation_Connection");
                    break;
            }
            return connectionstatus_data;
        }

        /// <summary>
        /// Without a resource provider the key itself comes back, so GetString("Disconnected")
        /// returns "Disconnected".
        /// </summary>
        public string GetString(string ConnectionString)
        {
            if(Device.Context.ResourceProvider==null)
            {
                return ConnectionString;
            }
            return Device.Context.ResourceProvider.GetString(ConnectionString);
        }

        /// <summary>
        /// Clears the connected, popup and snack-bar flags so the next status signal is evaluated
        /// afresh and the snack bar can appear again. InActivity is left as it is, so the message
        /// box stays suppressed.
        /// </summary>
        public void OnAppearFromBackground()
        {
            isPopupshow = false;
            IsDeviceConnected = false;
            _IsMessageDisplayed = false;
        }

        /// <summary>
        /// Copies the new tag into the device identity before SetTag reads it back from there.
        /// </summary>
        private void valueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args.Value != null)
            {
                _Device.Identity.DeviceTag = args.Value.ToString();                
                SetTag();
            }
        }

        /// <summary>
        /// Keeps the trimmed sensor model for later language changes and redraws the sensor text.
        /// </summary>
        private void SensorModelValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args != null && args.Value != null)
            {
                sensorModel = args.Value.ToString().Trim();
                UpdateSensorInfo(sensorModel, sensorNumber);
            }
        }

        /// <summary>
        /// Marshals to the main thread because the handler changes bound properties. A value of 1
        /// means offline, 0 means online, and any other value is ignored.
        /// </summary>
        private void DeviceCommunicationStatusValueContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                if (args != null && args.Value != null)
                {
                    var isDeviceConnected = Convert.ToInt32(args.Value);
                    if (isDeviceConnected == 1)
                    {
                        SetOffline();
                    }
                    if (isDeviceConnected == 0)
                    {
                        SetOnline();
                    }
                }
            });
        }

        /// <summary>
        /// Marshals to the main thread and refreshes either the communication state or the status
        /// icon, depending on the changed property's name.
        /// </summary>
        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           
           Xamarin.Forms.Device.BeginInvokeOnMainThread(()=> {
                if (e.PropertyName == "DeviceCommunicationStatus")
               {
                     SetDeviceCommunicationStatus(); 
                }                        
                else if (e.PropertyName == "DeviceStatus")
                {
                     SetDeviceStatus();
                }               
           });
        }
        /// <summary>
        /// Uses the same mapping as the container handler: 1 means offline, 0 means online, and
        /// anything else leaves the display unchanged.
        /// </summary>
        protected void SetDeviceCommunicationStatus()
        {
            if (_Device.DeviceCommunicationStatus == 1)
            {
               
                SetOffline();
            }
            if (_Device.DeviceCommunicationStatus == 0)
            {
                SetOnline();
            }
        }

        /// <summary>
        /// Device type codes 70 to 75 use the menu icon set with five status values; all others use
        /// a four-value set. A status that matches none leaves the image empty. Any exception is
        /// logged and swallowed, so DeviceAlertStatus keeps its previous value.
        /// </summary>
        protected void SetDeviceStatus()
        {
            try
            {
                if (_Device == null || _Device.DataSource == null || _Device.Identity == null)
                {
                    return;
                }
                string image = string.Empty;
                if ((_Device.Identity.DeviceTypeCode == 70) || (_Device.Identity.DeviceTypeCode == 71) || (_Device.Identity.DeviceTypeCode == 72) || (_Device.Identity.DeviceTypeCode == 73) || (_Device.Identity.DeviceTypeCode == 74) || (_Device.Identity.DeviceTypeCode == 75))
                {
                    if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.GOOD))
                    {
                        image = Application.Current.Resources["menugoodstatus"].ToString();
                    }
                    else if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.Error_Status))
                    {
                        image = Application.Current.Resources["menualert"].ToString();
                    }
                    else if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.CHECK_FUNCTION))
                    {
                        image = Application.Current.Resources["menucheckfunction"].ToString();
                    }
                    else if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.Off_Specification))
                    {
                        image = Application.Current.Resources["menuspecification"].ToString();
                    }
                    else if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.NE107_Maintenance))
                    {
                        image = Application.Current.Resources["menumaintenance"].ToString();
                    }
                }
                else
                {
                    if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.GOOD))
                    {
                        image = Application.Current.Resources["DeviceStatusGood"].ToString();
                    }
                    else if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.FAULT))
                    {
                        image = Application.Current.Resources["DeviceStatusFault"].ToString();
                    }
                    else if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.MAINTENANCE))
                    {
                        image = Application.Current.Resources["DeviceStatusMaintenance"].ToString();
                    }
                    else if (_Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.ADVISORY))
                    {
                        image = Application.Current.Resources["Advisory"].ToString();
                    }
                }
                DeviceAlertStatus = imageConverter.Convert(image, null, null, null).ToString();
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured",ex);

            }
        }
        protected void SetTag()
        {
            // Shows the identity's tag with trailing spaces removed.
            DeviceTag = _Device.Identity.DeviceTag.ToString().TrimEnd();
        }

    }
   
}
