/*
 * Drives the form for opening a simulated device connection. It lists the simulation devices found
 * in the device registry configuration and lets the user pick a device, firmware version, feature
 * keys, channel license options, flow type and tag. It then packs those choices into a
 * NamedProperties set that goes to the base class's ConnectDevice. Assigning Device starts a
 * chain: the type code is cached, the highest version is chosen, and each Version change rebuilds
 * the feature key list and flow type visibility before the Gen5 license and channel state is set.
 * Checkbox commands keep groups of feature keys mutually exclusive, a language change relabels
 * everything and resets the device, and a static address counter is shared by all instances.
 */
namespace Prolink.Shell.Connection.VM
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;
    using PLog = global::WindowsUtilities.Logging;
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Configuration;
    using System.Windows.Input;
    using Xamarin.Forms;
    using Prolink.Shell.Connection.Model;
    using Prolink.Shell.Connection.Views;

    /// <summary>
    /// Simulation ViewModel class 
    /// </summary>
    public class SimulationViewModel : DeviceConnectionModel, ILocalizable
    {
        #region Private field...

        /// <summary>
        /// Private log property
        /// </summary>
        private readonly PLog.ILog _Log = PLog.LogManager.GetLogger(typeof(SimulationViewModel));

        /// <summary>
        /// Version
        /// </summary>
        private double _Version;

        /// <summary>
        /// Filled from the selected device's RF version list by InitializeVersionRF and sent as the
        /// VersionRF connection parameter; it stays null until a device with RF versions is chosen.
        /// </summary>
        private string _VersionRF;

        /// <summary>
        /// advanced setting text 
        /// </summary>
        private string _AdanceSettingsText;

        /// <summary>
        /// device type text
        /// </summary>
        private string _DeviceTypeText;

        /// <summary>
        /// device tag text
        /// </summary>
        private string _DeviceTagText;

        /// <summary>
        /// feature key text
        /// </summary>
        private string _FeatureKeyText;
        /// <summary>
        /// Channels key text
        /// </summary>
        private string _ChannelsText;

        /// <summary>
        /// flow type  label text
        /// </summary>
        private string _FlowTypeText;

        /// <summary>
        /// FirmwareRevisionText label text
        /// </summary>
        private string _FirmwareRevisionText;

        /// <summary>
        /// License Option label text
        /// </summary>
        private string _LicenseOptionText;


        /// <summary>
        /// Device device output
        /// </summary>
        private ProLink.Controls.DeviceInfo _Device;

        /// <summary>
        /// Copy of the selected device's type code, read by FeatureSupport, GetFlowType and
        /// Gen5ChannelsList; it stays 0 until a device is assigned.
        /// </summary>
        private int _DeviceTypecode;

        /// <summary>
        /// Prolink unitycontainer 
        /// </summary>
        private IProLinkContainer _Container;

        /// <summary>
        /// channel item selected manually
        /// </summary>
        private bool _IsChannelitemSelectedManullay;

        /// <summary>
        /// Getting the device info from device list
        /// </summary>
        private DeviceInfo deviceInfo;

        /// <summary>
        /// device name list
        /// </summary>
        private ObservableCollection<DeviceInfo> _DeviceNameList;

        /// <summary>
        /// selected flow type
        /// </summary>
        private string _SelectedFlowType;

        /// <summary>
        /// FeatureChannelTabItems
        /// </summary>
        private ObservableCollection<TabItem> _FeatureChannelTabItems;

        /// <summary>
        /// Selected TabItem
        /// </summary>
        private TabItem _SelectedTabItem;

        /// <summary>
        /// Protocol
        /// </summary>
        private int _Protocol;

        /// <summary>
        /// FeatureKey
        /// </summary>
        private int _FeatureKey;

        /// <summary>
        /// ChannelKey
        /// </summary>
        private int _ChannelKey;

        private bool _IsOrion;

        private bool _HasOrionType;

        /// <summary>
        /// FeatureKeyItmeList
        /// </summary>
        private FeatureKeyItemList _FeatureKeyItemList;


        /// <summary>
        /// Channel license items loaded by Gen5ChannelsList; ConnectClicked reads its SelectedItems
        /// only for Gen5 types.
        /// </summary>
        private ChannelLicenseKeyItemList _ChannelsList;

        /// <summary>
        /// IsGen5DeviceChannels
        /// </summary>
        private bool _IsGen5DeviceChannels;

        /// <summary>
        /// IsGen5Device
        /// </summary>
        private bool _IsGen5Device;



        /// <summary>
        /// FlowType List
        /// </summary>
        private List<String> _FlowType;

        /// <summary>
        /// OrionType List
        /// </summary>
        private Dictionary<int, string> _OrionType;

        /// <summary>
        /// _DeviceTag
        /// </summary>
        private string _DeviceTag = String.Empty;

        /// <summary>
        /// IsFlowTypeVisible
        /// </summary>
        private bool _IsFlowTypeVisible = true;

        /// <summary>
        /// IsFlowTypeEnable
        /// </summary>
        private bool _IsFlowTypeEnable = true;

        /// <summary>
        /// IsLicenseEnabled 
        /// </summary>
        private bool _IsLicenseEnabled = true;

        /// <summary>
        /// SelectedIndexItem
        /// </summary>
        private int _SelectedIndexItem = 1;

        /// <summary>
        ///初始Address为1
        /// </summary>
        private static int Address = 1;

        #endregion Private field...

        #region Public Properties...

        /// <summary>
        /// Gets or sets SimulationDeviceCollection
        /// </summary>
        public DeviceInfoCollection SimulationDeviceCollection { get; set; }

        /// <summary>
        /// Selected Device Version
        /// </summary>
        public int SelectedDeviceVersion { get; set; }

        /// <summary>
        /// Selected ElectronicsInterface
        /// </summary>
        public int SelectedElectronicsInterface { get; set; }

        /// <summary>
        /// Gets or sets AdanceSettingsText
        /// </summary>
        public string AdanceSettingsText
        {
            get
            {
                return _AdanceSettingsText;
            }

            set
            {
                _AdanceSettingsText = value;
                OnPropertyChanged("AdanceSettingsText");
            }
        }

        /// <summary>
        /// Gets or sets DeviceTypeText
        /// </summary>
        public string DeviceTypeText
        {
            get
            {
                return _DeviceTypeText;
            }

            set
            {
                _DeviceTypeText = value;
                OnPropertyChanged("DeviceTypeText");
            }
        }

        /// <summary>
        /// Gets or sets FirmwareRevisionText
        /// </summary>
        public string FirmwareRevisionText
        {
            get
            {
                return _FirmwareRevisionText;
            }

            set
            {
                _FirmwareRevisionText = value;
                OnPropertyChanged("FirmwareRevisionText");
            }
        }

        /// <summary>
        /// Gets or sets DeviceTagText
        /// </summary>
        public string DeviceTagText
        {
            get
            {
                return _DeviceTagText;
            }

            set
            {
                _DeviceTagText = value;
                OnPropertyChanged("DeviceTagText");
            }
        }

        /// <summary>
        /// Gets or sets FeatureKeyText
        /// </summary>
        public string FeatureKeyText
        {
            get
            {
                return _FeatureKeyText;
            }

            set
            {
                _FeatureKeyText = value;
                OnPropertyChanged("FeatureKeyText");
            }
        }

        /// <summary>
        ///  Gets or sets ChannelsText
        /// </summary>
        public string ChannelsText
        {
            get
            {
                return _ChannelsText;
            }

            set
            {
                _ChannelsText = value;
                OnPropertyChanged("ChannelsText");
            }
        }

        /// <summary>
        /// Gets or sets FlowTypeText
        /// </summary>
        public string FlowTypeText
        {
            get
            {
                return _FlowTypeText;
            }

            set
            {
                _FlowTypeText = value;
                OnPropertyChanged("FlowTypeText");
            }
        }

        /// <summary>
        /// Gets or sets LicenseOptionText
        /// </summary>
        public string LicenseOptionText
        {
            get
            {
                return _LicenseOptionText;
            }

            set
            {
                _LicenseOptionText = value;
                OnPropertyChanged("LicenseOptionText");
            }
        }

        /// <summary>
        /// Gets or sets DeviceNameList
        /// </summary>
        public ObservableCollection<ProLink.Controls.DeviceInfo> DeviceNameList
        {
            get
            {
                return _DeviceNameList;
            }

            set
            {
                _DeviceNameList = value;
                OnPropertyChanged("DeviceNameList");
            }
        }

        /// <summary>
        /// Gets or sets SelectedFlowType
        /// </summary>
        public string SelectedFlowType
        {
            get
            {
                return _SelectedFlowType;
            }

            set
            {
                _SelectedFlowType = value;
                OnPropertyChanged("SelectedFlowType");
            }
        }

        /// <summary>
        /// Gets or sets FeatureChannelTabItems
        /// </summary>
        public ObservableCollection<TabItem> FeatureChannelTabItems
        {
            get
            {
                // Created on first read so the constructor can add tab items before anything
                // assigns the collection; this lazy creation raises no PropertyChanged.
                if (_FeatureChannelTabItems == null)
                {
                    _FeatureChannelTabItems = new ObservableCollection<TabItem>();
                }

                return _FeatureChannelTabItems;
            }
            set
            {
                _FeatureChannelTabItems = value;
                OnPropertyChanged("FeatureChannelTabItems");
            }
        }

        /// <summary>
        /// Gets or sets SelectedTabItem
        /// </summary>
        public TabItem SelectedTabItem
        {
            get
            {
                return _SelectedTabItem;
            }

            set
            {
                _SelectedTabItem = value;
                OnPropertyChanged("SelectedTabItem");
            }
        }

        /// <summary>
        /// Gets or sets Stringprovider
        /// </summary>
        public ProLink.Core.IResourceProvider Stringprovider { get; set; }

        /// <summary>
        /// Gets or sets Version
        /// </summary>
        public double Version
        {
            get
            {
                return _Version;
            }

            set
            {
                _Version = value;
                OnPropertyChanged("Version");
                // Every Version assignment, including the one from InitializeVersion, replaces the
                // feature key list with one fetched for this version and recomputes flow type
                // visibility.
                FeatureSupport();
            }
        }

        public string VersionRF
        {
            get
            {
                return _VersionRF;
            }

            set
            {
                _VersionRF = value;
                OnPropertyChanged("VersionRF");
            }
        }

        /// <summary>
        /// Gets or Sets Device
        /// </summary>
        public ProLink.Controls.DeviceInfo Device
        {
            get
            {
                return _Device;
            }

            set
            {
                _Device = value;
                OnPropertyChanged("Device");

                if (_Device != null)
                {
                    // Cached before InitializeVersion because the Version setter calls
                    // FeatureSupport, which reads _DeviceTypecode; in the other order the feature
                    // list would be built for the previous device's type.
                    _DeviceTypecode = _Device.DeviceTypeCode;
                    InitializeVersion();
                    // RF versions are optional; when the list is null or empty, VersionRF keeps
                    // whatever the previously selected device left in it.
                    if (Device.VersionsRF != null && Device.VersionsRF.Count > 0)
                    {
                        InitializeVersionRF();
                    }
                    // Second FeatureSupport run, after the RF version is set; the first already
                    // happened inside the Version setter.
                    FeatureSupport();

                    // Five Gen5 type codes take the license path here; Gen5Transmitter is not
                    // among them, though Connect treats it as Gen5 for the permanent license
                    // parameter.
                    if (Device.DeviceTypeCode == (int)DeviceTypes.Gen5Meter || Device.DeviceTypeCode == (int)DeviceTypes.Gen5Density ||
                        Device.DeviceTypeCode == (int)DeviceTypes.Gen5XGMeter || Device.DeviceTypeCode == (int)DeviceTypes.Gen5GasDensity ||
                        Device.DeviceTypeCode == (int)DeviceTypes.Gen5PressureMeter)
                    {
                        IsGen5Device = true;
                        // Resetting the license option index to 1 and deriving IsLicenseEnabled
                        // from it means each Gen5 selection starts with IsLicenseEnabled false,
                        // the state in which ConnectClicked applies the preset channel mask.
                        SelectedIndexItem = 1;
                        IsSimulationLicenseEnabled();
                        // Only the meter and XG meter types load the channel license list here;
                        // the density types fall to the else branch, which hides the channels and
                        // leaves ChannelsList as it was.
                        if (Device.DeviceTypeCode == (int)DeviceTypes.Gen5Meter || Device.DeviceTypeCode == (int)DeviceTypes.Gen5XGMeter)
                        {
                            IsGen5DeviceChannels = true;
                            Gen5ChannelsList();
                        }
                        else if (Device.DeviceTypeCode == (int)DeviceTypes.Gen5PressureMeter)
                        {
                            // The pressure meter is handled like the meter types and also loads
                            // its channel license list for its own type code.
                            IsGen5DeviceChannels = true;
                            IsGen5Device = true;
                            Gen5ChannelsList();
                        }
                        else
                        {
                            IsGen5DeviceChannels = false;
                        }
                    }
                    else
                    {
                        // For non-Gen5 devices the license option is enabled and the channels are
                        // hidden; ChannelsList is left as it is, since ConnectClicked reads it
                        // only for Gen5 types.
                        IsGen5Device = false;
                        IsLicenseEnabled = true;
                        IsGen5DeviceChannels = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sent as the Tag_Str8 connection parameter; the constructor seeds the field with "FD"
        /// without raising PropertyChanged.
        /// </summary>
        public string DeviceTag
        {
            get
            {
                return _DeviceTag;
            }

            set
            {
                _DeviceTag = value;
                OnPropertyChanged("DeviceTag");
            }
        }

        /// <summary>
        /// Gets or Sets Protocol
        /// </summary>
        public int Protocol
        {
            get
            {
                return _Protocol;
            }

            set
            {
                _Protocol = value;
                OnPropertyChanged("Protocol");
            }
        }

        /// <summary>
        /// Gets or Sets Feature Key
        /// </summary>
        public int FeatureKey
        {
            get
            {
                return _FeatureKey;
            }

            set
            {
                _FeatureKey = value;
                OnPropertyChanged("FeatureKey");
            }
        }

        /// <summary>
        /// Gets or Sets Channel Key
        /// </summary>
        public int ChannelKey
        {
            get
            {
                return _ChannelKey;
            }

            set
            {
                _ChannelKey = value;
                OnPropertyChanged("ChannelKey");
            }
        }

        /// <summary>
        ///  Gets or Sets IsFlowTypeVisible
        /// </summary>
        public bool IsFlowTypeVisible
        {
            get
            {
                return _IsFlowTypeVisible;
            }

            set
            {
                _IsFlowTypeVisible = value;
                OnPropertyChanged("IsFlowTypeVisible");
            }
        }

        /// <summary>
        /// Gets or Sets IsFlowTypeEnable
        /// </summary>
        public bool IsFlowTypeEnable
        {
            get
            {
                return _IsFlowTypeEnable;
            }

            set
            {
                _IsFlowTypeEnable = value;
                OnPropertyChanged("IsFlowTypeEnable");
            }
        }

        public bool IsOrion
        {
            get
            {
                return _IsOrion;
            }

            set
            {
                _IsOrion = value;
                OnPropertyChanged("IsOrion");
            }
        }

        public bool HasOrionType
        {
            get
            {
                return _HasOrionType;
            }

            set
            {
                _HasOrionType = value;
                OnPropertyChanged("HasOrionType");
            }
        }

        /// <summary>
        /// Feature Key Item List
        /// </summary>
        public FeatureKeyItemList FeatureKeyItemList
        {
            get
            {
                return _FeatureKeyItemList;
            }

            set
            {
                _FeatureKeyItemList = value;
                OnPropertyChanged("FeatureKeyItemList");
            }
        }

        public ChannelLicenseKeyItemList ChannelsList
        {
            get
            {
                return _ChannelsList;
            }

            set
            {
                _ChannelsList = value;
                OnPropertyChanged("ChannelsList");
            }
        }

        /// <summary>
        /// Gets or Sets IsGen5DeviceChannels
        /// </summary>
        public bool IsGen5DeviceChannels
        {
            get
            {
                return _IsGen5DeviceChannels;
            }

            set
            {
                _IsGen5DeviceChannels = value;
                OnPropertyChanged("IsGen5DeviceChannels");
            }
        }

        /// <summary>
        /// Gets or Sets IsGen5Device
        /// </summary>
        public bool IsGen5Device
        {
            get
            {
                return _IsGen5Device;
            }

            set
            {
                _IsGen5Device = value;
                OnPropertyChanged("IsGen5Device");
            }
        }

        /// <summary>
        /// Gets or sets IsLicenseEnabled
        /// </summary>
        public bool IsLicenseEnabled
        {
            get
            {
                return _IsLicenseEnabled;
            }

            set
            {
                _IsLicenseEnabled = value;
                OnPropertyChanged("IsLicenseEnabled");
            }
        }

        /// <summary>
        /// Gets or sets SelectedIndexItem
        /// </summary>
        public int SelectedIndexItem
        {
            get
            {
                return _SelectedIndexItem;
            }

            set
            {
                _SelectedIndexItem = value;
                OnPropertyChanged("SelectedIndexItem");
            }
        }

        /// <summary>
        /// Gets or sets the option board featuregroup.
        /// </summary>
        public List<String> OptionBoardFeatureGroup { get; set; }

        /// <summary>
        /// Gets or sets FlowType feature group.
        /// </summary>
        public List<String> FlowType
        {
            get
            {
                return _FlowType;
            }
            set
            {
                _FlowType = value;
                OnPropertyChanged("FlowType");
            }
        }

        /// <summary>
        /// Gets or sets OrionBoardType.
        /// </summary>
        public Dictionary<int, string> OrionBoardType { get; set; }

        /// <summary>
        /// Gets or sets orionType.
        /// </summary>
        public Dictionary<int, string> OrionType
        {
            get
            {
                return _OrionType;
            }
            set
            {
                _OrionType = value;
                OnPropertyChanged("OrionType");
            }
        }

        /// <summary>
        /// Gets FetureKeyItemSelectedCommand
        /// </summary>
        public ICommand FetureKeyItemSelectedCommand
        {
            get
            {
                return new Command(new Action<object>((obj) =>
                {
                    // Items that arrive without a SelectableItem wrapper are ignored; the Data
                    // payload is cast to FeatureKeyItem, so a payload of another type arrives at
                    // the handlers as null.
                    var selectableItem = obj as SelectableItem;
                    if (selectableItem != null)
                    {
                        // IsSelected already holds the new checkbox state, so the branch follows
                        // the direction of the change.
                        if (selectableItem.IsSelected == true)
                        {
                            FeatureListCheckBoxChecked(selectableItem.Data as FeatureKeyItem);
                        }
                        else
                        {
                            FeatureListCheckBoxUnChecked(selectableItem.Data as FeatureKeyItem);
                        }
                    }

                }));
            }
        }

        /// <summary>
        /// Gets ChannelKeySelectedCommand
        /// </summary>
        public ICommand ChannelKeySelectedCommand
        {
            get
            {
                return new Command(new Action<object>((obj) =>
                {
                    // Marks the channel selection as manual whenever not every channel is
                    // selected; e.g. 3 of 5 selected gives true, and selecting all 5 again clears
                    // it. ConnectClicked applies the preset channel mask only while this flag is
                    // false.
                    _IsChannelitemSelectedManullay = (ChannelsList.SelectedItems.Count() == ChannelsList.Count()) ? false : true;
                }));
            }
        }

        #endregion Public Properties...

        #region Constructor...

        /// <summary>
        /// Initializes a new instance of the <see cref="SimulationViewModel"/> class
        /// </summary>
        /// <param name="unityContainer">Prolink unity container</param>
        public SimulationViewModel(IProLinkContainer unityContainer) : base(unityContainer)
        {
            try
            {
                // Use the LanguageChanged event to perform any actions when the ViewModel culture is changed.
                ResourceProvider.LanguageChanged -= new LanguageChangedDelegate(ResourceProviderLanguageChanged);
                // Removing the handler before adding it keeps a single subscription for this
                // instance, so ResourceProviderLanguageChanged runs once per language change.
                ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProviderLanguageChanged);

                SimulationDeviceCollection = new DeviceInfoCollection();
                DeviceNameList = new ObservableCollection<DeviceInfo>();
                if (unityContainer != null)
                {
                    _Container = unityContainer;
                    // Stringprovider is set only when a container is passed; with a null container
                    // the GetString calls below throw, and the catch logs it, leaving the view
                    // model partly built.
                    Stringprovider = unityContainer.Resolve<IResourceProvider>();
                }

                // Tab order matters: index 0 is the feature key list and index 1 the channel list,
                // and ResourceProviderLanguageChanged relabels them by those indexes. Both views
                // bind to this view model.
                this.FeatureChannelTabItems.Add(new TabItem() { HeaderText = Stringprovider.GetString("FeatureKey"), Content = new FetureKeyItemListView() { BindingContext = this } });
                this.FeatureChannelTabItems.Add(new TabItem() { HeaderText = Stringprovider.GetString("ChannelsFeatures"), Content = new ChannelItemListView() { BindingContext = this } });

                this.SelectedTabItem = this.FeatureChannelTabItems[0];
                // InitializeDevices assigns Device, which runs the whole selection cascade (type
                // code, version, feature list, Gen5 license state) before the steps below.
                this.InitializeDevices();
                FeatureSupport();
                // The keys and tag are written to the fields directly, bypassing the setters, so
                // no PropertyChanged is raised for these starting values.
                _FeatureKey = 0;
                _ChannelKey = 0;
                _DeviceTag = "FD";
                // SetFlowType needs Stringprovider, so it must run after the container has been
                // resolved above.
                this.SetFlowType();
                this.ApplyLabels();
            }
            catch (Exception ex)
            {
                _Log.Error("Exception Captured", ex);
            }
        }

        #endregion Constructor...

        /// <summary>
        /// Connect device
        /// </summary>
        public override void ConnectClicked()
        {
            // The base connect handler runs first; this override then computes the version and
            // keys that Connect sends.
            base.ConnectClicked();
            this.IsConnectionInProgress = true;
            // Versions are shown as one-decimal values and sent as integers times ten, reversing
            // the division in InitializeDevices; e.g. 7.7 gives 77. Convert.ToInt32 rounds to
            // nearest, so a product such as 76.99999 still gives 77.
            SelectedDeviceVersion = Convert.ToInt32(Convert.ToDouble(Version) * 10);
            int featureKeyValue = 0;
            int channelKeyValue = 0;
            foreach (FeatureKeyItem item in FeatureKeyItemList.SelectedItems)
            {
                // Each selected feature adds its code as bits; e.g. codes 4 and 1024 combine to
                // 1028, and no selection gives 0.
                featureKeyValue |= item.Code;
            }
            FeatureKey = featureKeyValue;

            if (Device.DeviceTypeCode == (int)DeviceTypes.Gen5Meter ||
                Device.DeviceTypeCode == (int)DeviceTypes.Gen5Density ||
                Device.DeviceTypeCode == (int)DeviceTypes.Gen5XGMeter ||
                Device.DeviceTypeCode == (int)DeviceTypes.Gen5GasDensity ||
                Device.DeviceTypeCode == (int)DeviceTypes.Gen5PressureMeter)
            {
                // The preset mask is used only when the user hasn't narrowed the channel selection
                // and the license option index is 1 (IsLicenseEnabled false); otherwise the key is
                // built from the selected channels alone.
                if (!this._IsChannelitemSelectedManullay && !IsLicenseEnabled)
                {
                    channelKeyValue = 2031616;  //If users select Permanent then Channel Options need to sen all enabled.
                }

                // Selected channel codes are OR'ed onto the starting value, so with the preset
                // applied, channels whose bits are already in it add nothing.
                foreach (ChannelFeatureKeyItem item in ChannelsList.SelectedItems)
                {
                    channelKeyValue |= item.Code;
                }
                // ChannelKey is recomputed only for these five types; for other devices it keeps
                // its previous value, initially 0.
                ChannelKey = channelKeyValue;
            }
            this.Connect();
        }

        private void SetFlowType()
        {
            // Index 0 is the liquid entry and index 1 the gas entry; Connect and the feature
            // handlers rely on these positions, not on the localized text. The field is written
            // directly, so no FlowType PropertyChanged is raised.
            _FlowType = new List<string>() { Stringprovider.GetString("Liquid"), Stringprovider.GetString("Gas") };
            // Selection resets to liquid whenever the list is rebuilt, so SelectedFlowType stays
            // an entry of the current localized list and IndexOf in Connect can find it.
            SelectedFlowType = _FlowType.First();
        }

        /// <summary>
        /// ResourceProvider LanguageChanged
        /// </summary>
        /// <param name="culture">culture</param>
        private void ResourceProviderLanguageChanged(String culture)
        {
            // Labels, feature list, channel list and flow type list are all rebuilt so their
            // localized text matches the new language.
            this.ApplyLabels();
            FeatureSupport();
            Gen5ChannelsList();
            SetFlowType();
            // This uses the name of the currently selected Device.
            Device.DisplayName = ResourceProvider.GetString(Device.Name);
            // Resetting Device reruns the full selection cascade, so the earlier device, version
            // and feature choices are replaced by the default device.
            Device = SimulationDeviceCollection.Contains("Gen5Meter") ? SimulationDeviceCollection["Gen5Meter"] : SimulationDeviceCollection[0];
            // Relies on the tab order set in the constructor: index 0 is the feature key tab and
            // index 1 the channel tab.
            FeatureChannelTabItems[0].HeaderText = Stringprovider.GetString("FeatureKey");
            FeatureChannelTabItems[1].HeaderText = Stringprovider.GetString("ChannelsFeatures");
        }

        /// <summary>
        /// Apply labels
        /// </summary>
        private void ApplyLabels()
        {
            AdanceSettingsText = Stringprovider.GetString("AdvancedSettings");
            DeviceTypeText = Stringprovider.GetString("DeviceType");
            FirmwareRevisionText = Stringprovider.GetString("FirmwareRevision");
            DeviceTagText = Stringprovider.GetString("DeviceTag");
            FeatureKeyText = Stringprovider.GetString("FeatureKey");
            FlowTypeText = Stringprovider.GetString("FlowType");
            LicenseOptionText = Stringprovider.GetString("LicenseOption");
            ChannelsText = Stringprovider.GetString("ChannelsFeatures");
            ConnectButtonText = Stringprovider.GetString("Connect");
            CancelButtonText = Stringprovider.GetString("Cancel");
        }

        /// <summary>
        /// Initializes simulation devices
        /// </summary>
        private void InitializeDevices()
        {
            // Starts from an empty collection so repeated calls don't accumulate devices; if the
            // section is missing, the method returns with this collection empty and Device
            // unchanged.
            SimulationDeviceCollection = new DeviceInfoCollection();
            DeviceInfoCollection deviceList = new DeviceInfoCollection();
            Section section = DeviceRegistry.Configuration.GetSection("deviceSection");
            if (section == null)
            {
                return;
            }

            foreach (ProLink.Core.Configuration.IConfigurationElement configElement in section.Children)
            {
                ConfigurationElement element = (ConfigurationElement)configElement;
                try
                {
                    // Only device definitions marked as simulation become entries; other children
                    // of the section are skipped.
                    if (!(element is DeviceDefinition))
                    {
                        continue;
                    }

                    DeviceDefinition def = element as DeviceDefinition;
                    if (!def.IsSimulation)
                    {
                        continue;
                    }

                    // Orion definitions are looked up with their option board code and device type
                    // as well; every other type is resolved by vendor and type code only.
                    DeviceInformationDefinition info = Convert.ToInt32(def.DeviceTypeCode) == (int)DeviceTypes.Orion ? DeviceRegistry.Configuration.GetOrionDeviceInformation(def.VendorCode, def.DeviceTypeCode, def.OptionBoardCode, def.DeviceType) : DeviceRegistry.Configuration.GetDeviceInformation(def.VendorCode, def.DeviceTypeCode);

                    // Definitions without registry information or without a name are skipped,
                    // since entries are keyed by name.
                    if (info == null || string.IsNullOrEmpty(info.Name))
                    {
                        continue;
                    }
                    //Identify the devicename from it's device code.
                    if (deviceList.Contains(info.Name))
                    {
                        // Several definitions can share one device name, one per firmware version;
                        // later ones reuse the first entry and only add their version. The display
                        // name is localized only on this path, so a device with a single
                        // definition keeps its raw name.
                        deviceInfo = deviceList[info.Name];
                        deviceInfo.DisplayName = ResourceProvider.GetString(deviceInfo.Name);
                    }
                    else
                    {
                        deviceInfo = new DeviceInfo();
                        deviceInfo.Name = info.Name;
                        deviceInfo.DisplayName = info.Name;
                        deviceInfo.DeviceTypeCode = Convert.ToInt32(info.DeviceTypeCode);
                        deviceInfo.VenderCode = info.VendorCode;
                        deviceList.Add(deviceInfo);
                    }

                    ////Populating the Device version
                    if (deviceInfo != null)
                    {
                        // Configuration versions are stored times ten; e.g. a value of 77 becomes
                        // 7.7, which ConnectClicked multiplies back to 77.
                        double version = Convert.ToDouble(def.Version) / 10.0;
                        deviceInfo.AddVersion(version);
                    }
                }
                catch (Exception ex)
                {
                    // A failing definition is logged and skipped so one bad entry doesn't stop the
                    // rest from loading.
                    _Log.Error("Exception Captured", ex);
                }
            }

            //Adding the software device name is in alphabatical order.
            foreach (DeviceInfo item in deviceList.OrderBy(di => di.DisplayName))
            {
                // Sorted by DisplayName, which may mix localized names and raw names.
                SimulationDeviceCollection.Add(item);
            }

            // Gen5Meter is the default when present, otherwise the first entry in sorted order;
            // with no simulation devices the index 0 lookup throws, and the constructor's catch
            // logs it.
            Device = SimulationDeviceCollection.Contains("Gen5Meter") ? SimulationDeviceCollection["Gen5Meter"] : SimulationDeviceCollection[0];

            // Refilled in the same sorted order as SimulationDeviceCollection, after Device has
            // been set.
            DeviceNameList.Clear();

            foreach (DeviceInfo device in SimulationDeviceCollection)
            {
                DeviceNameList.Add(device);
            }
        }

        /// <summary>
        /// feature list item check has been changed
        /// </summary>
        /// <param name="item">FeatureKeyItem item</param>
        private void FeatureListCheckBoxChecked(FeatureKeyItem item)
        {
            // The whole set of exclusivity rules is skipped for Promass_80_83_40, so any
            // combination of its features can be checked.
            if (this.Device.DeviceTypeCode != (int)DeviceTypes.Promass_80_83_40)
            {
                // Exclusivity among MV, MFD, MFM, DM and SD applies only from version 7.7; e.g. at
                // 7.6 these can be combined.
                if (Version >= 7.7)
                {
                    switch (item.Code)
                    {
                        case 1024:  //Mass Flow Diagnostics(MFD) is checked so, uncheck the  MV, MFM, DM feature codes
                            // Each of the five group codes first clears code 1, CM and PM, then
                            // queues clearing of a selected member among the other four.
                            CheckorUncheckExclusiveItems();
                            CheckorUncheckFKFeatures((int)FeatureValue.MVValue, (int)FeatureValue.MFMValue, (int)FeatureValue.DMValue, (int)FeatureValue.SDValue);
                            break;
                        case 4096:  //MFM is checked so, uncheck the  MV, MFD, DM feature codes
                            CheckorUncheckExclusiveItems();
                            CheckorUncheckFKFeatures((int)FeatureValue.MVValue, (int)FeatureValue.MFDValue, (int)FeatureValue.DMValue, (int)FeatureValue.SDValue);
                            break;
                        case 8192:  //DM is checked so, uncheck the  MV, MFD, MFM feature codes
                            CheckorUncheckExclusiveItems();
                            CheckorUncheckFKFeatures((int)FeatureValue.MVValue, (int)FeatureValue.MFDValue, (int)FeatureValue.MFMValue, (int)FeatureValue.SDValue);
                            break;
                        case 32768:  //SD is checked so, uncheck the  MV, MFD, MFM, DM feature codes
                            CheckorUncheckExclusiveItems();
                            CheckorUncheckFKFeatures((int)FeatureValue.MVValue, (int)FeatureValue.MFDValue, (int)FeatureValue.MFMValue, (int)FeatureValue.DMValue);
                            break;
                        case 4:     //MV is checked so, uncheckthe  MFD, MFM, DM feature codes
                            CheckorUncheckExclusiveItems();
                            CheckorUncheckFKFeatures((int)FeatureValue.MFDValue, (int)FeatureValue.MFMValue, (int)FeatureValue.DMValue, (int)FeatureValue.SDValue);
                            break;
                        case 1:
                            // Code 1 clears all five group features instead.
                            CheckFKItems();
                            break;
                    }
                }

                // PM and CM exclude each other and the five group features at every version;
                // either one forces the liquid flow type and locks the drop-down.
                if (item.Code == (int)FeatureValue.PMValue)
                {
                    CheckFKItems();
                    CheckorUncheckAPICMFeature(item.Code, (int)FeatureValue.CMValue);
                    this.SelectedFlowType = this.FlowType[0];
                    this.IsFlowTypeEnable = false;
                }
                else if (item.Code == (int)FeatureValue.CMValue)
                {
                    CheckFKItems();
                    CheckorUncheckAPICMFeature(item.Code, (int)FeatureValue.PMValue);
                    this.SelectedFlowType = this.FlowType[0];
                    this.IsFlowTypeEnable = false;
                }

                // The three ETO features exclude each other: checking one queues the unselect of a
                // selected one of the other two.
                switch (item.Code)
                {
                    case (int)FeatureValue.GasETOValue:
                        CheckorUncheckETOFeatures((int)FeatureValue.MassFlowETOValue, (int)FeatureValue.VolumeFlowETOValue);
                        break;
                    case (int)FeatureValue.VolumeFlowETOValue:
                        CheckorUncheckETOFeatures((int)FeatureValue.GasETOValue, (int)FeatureValue.MassFlowETOValue);
                        break;
                    case (int)FeatureValue.MassFlowETOValue:
                        CheckorUncheckETOFeatures((int)FeatureValue.GasETOValue, (int)FeatureValue.VolumeFlowETOValue);
                        break;
                }
            }
        }

        /// <summary>
        /// feature list item check has been changed
        /// </summary>
        /// <param name="item">FeatureKeyItem item</param>
        private void FeatureListCheckBoxUnChecked(FeatureKeyItem item)
        {
            // Checking the CM Checkbox is not checked then enabling the Flow type drop down.
            foreach (var fk in FeatureKeyItemList)
            {
                var feature = fk.Data as FeatureKeyItem;
                // If CM or PM is still checked after this uncheck, the flow type stays locked to
                // liquid and the method stops.
                if (feature.Code == (int)FeatureValue.CMValue || feature.Code == (int)FeatureValue.PMValue)
                {
                    if (FeatureKeyItemList.SelectedItems.Contains(feature))
                    {
                        this.SelectedFlowType = this.FlowType[0];
                        this.IsFlowTypeEnable = false;
                        return;
                    }
                }

                // For devices whose vendor code isn't "38" the flow type is reset to liquid and
                // unlocked; for vendor "38" it is left as it was. This can run for items before a
                // CM or PM match, and that later match then relocks it.
                if (Device.VenderCode != "38")
                {
                    this.SelectedFlowType = this.FlowType[0];
                    this.IsFlowTypeEnable = true;
                }
            }
        }

        /// <summary>
        /// Unchecks the MV, MFD, MFM, DM and SD feature keys
        /// </summary>
        private void CheckFKItems()
        {
            // Walks the full item list rather than SelectedItems and unselects synchronously, so
            // several items can be cleared in one call; a null or empty list does nothing.
            if (FeatureKeyItemList != null && FeatureKeyItemList.Count > 0)
            {
                foreach (var fk in FeatureKeyItemList)
                {
                    var feature = fk.Data as FeatureKeyItem;
                    if (feature.Code == (int)FeatureValue.MVValue || feature.Code == (int)FeatureValue.MFDValue || feature.Code == (int)FeatureValue.MFMValue || feature.Code == (int)FeatureValue.DMValue || feature.Code == (int)FeatureValue.SDValue)
                    {
                        if (FeatureKeyItemList.SelectedItems.Contains(feature))
                        {
                            FeatureKeyItemList.SelectUnItem(feature, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unchecks the features that exclude the selected one
        /// </summary>
        private void CheckorUncheckExclusiveItems()
        {
            if (FeatureKeyItemList != null && FeatureKeyItemList.Count > 0)
            {
                foreach (var fk in FeatureKeyItemList)
                {
                    var feature = fk.Data as FeatureKeyItem;
                    // Code 1, CM and PM are the features cleared when one of the five group
                    // features is checked.
                    if (feature.Code == 1 || feature.Code == (int)FeatureValue.CMValue || feature.Code == (int)FeatureValue.PMValue)
                    {
                        if (FeatureKeyItemList.SelectedItems.Contains(feature))
                        {
                            FeatureKeyItemList.SelectUnItem(feature, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// To Check or Uncheck the Advanced Phase Measurement feature
        /// </summary>
        /// <param name="selectedKey">selected key</param>
        /// <param name="cantainsKey">Contains Key</param>
        private void CheckorUncheckAPICMFeature(int selectedKey, int cantainsKey)
        {
            // Only the first selected item with the other key is unselected, and that unselect is
            // queued on the main thread, so the item is still selected when this method returns.
            foreach (var fkitem in FeatureKeyItemList.SelectedItems)
            {
                if (fkitem.Code == cantainsKey)
                {
                    MainThread.BeginInvokeOnMainThread((Action)(() =>
                    {
                        FeatureKeyItemList.SelectUnItem(fkitem, false);
                    }));

                    break;
                }
            }
        }

        /// <summary>
        /// Checking or Unchecking the ETO features
        /// </summary>
        /// <param name="selectedKey1">selected key</param>
        /// <param name="selectedKey2">Key</param>
        private void CheckorUncheckETOFeatures(int selectedKey1, int selectedKey2)
        {
            // Same pattern as the other helpers: at most one matching item is unselected, later,
            // on the main thread.
            foreach (var fkitem in FeatureKeyItemList.SelectedItems)
            {
                if (fkitem.Code == selectedKey1 || fkitem.Code == selectedKey2)
                {
                    MainThread.BeginInvokeOnMainThread((Action)(() =>
                    {
                        FeatureKeyItemList.SelectUnItem(fkitem, false);
                    }));

                    break;
                }
            }
        }

        /// <summary>
        /// Checking or Unchecking the Featuretures
        /// </summary>
        /// <param name="selectedKey1">selected key</param>
        /// <param name="selectedKey2">Key</param>
        /// <param name="selectedKey3">selected key</param>
        /// <param name="selectedKey4">Key</param>
        private void CheckorUncheckFKFeatures(int selectedKey1, int selectedKey2, int selectedKey3, int selectedKey4)
        {
            // Removes at most one of the four given codes per call, queued on the main thread; at
            // version 7.7 and above the group allows only one selected member, so one is enough.
            foreach (var fkitem in FeatureKeyItemList.SelectedItems)
            {
                if (fkitem.Code == selectedKey1 || fkitem.Code == selectedKey2 || fkitem.Code == selectedKey3 || fkitem.Code == selectedKey4)
                {
                    MainThread.BeginInvokeOnMainThread((Action)(() =>
                    {
                        FeatureKeyItemList.SelectUnItem(fkitem, false);
                    }));

                    break;
                }
            }
        }

        /// <summary>
        /// Initialize the device version combo box
        /// </summary>
        public void InitializeVersion()
        {
            if (Device != null)
            {
                // Picks the highest listed version, starting from 0; e.g. versions 6.0, 7.7 and
                // 7.2 give 7.7, and an empty list gives 0. Setting Version rebuilds the feature
                // list.
                double version = 0;
                foreach (double item in Device.Versions)
                {
                    if (version < item)
                    {
                        version = item;
                    }
                }

                Version = version;
            }
        }

        /// <summary>
        /// Initialize the device version combo box
        /// </summary>
        public void InitializeVersionRF()
        {
            if (Device != null)
            {
                // Leaves VersionRF at the last entry enumerated; e.g. two entries give the second,
                // and each assignment raises PropertyChanged.
                foreach (string item in Device.VersionsRF)
                {
                    VersionRF = item;
                }
            }
        }

        /// <summary>
        /// Features the support.
        /// </summary>
        public void FeatureSupport()
        {
            // Orion devices need option board code, device type and electronics interface for
            // their feature list; other devices use type code and version.
            this.FeatureKeyItemList = this._DeviceTypecode == (int)DeviceTypes.Orion ? FeatureKeyItemList.GetOrionFeatureKeyItemsList(Device.OptionBoardCode, Device.DeviceType, Version, _Container, SelectedElectronicsInterface) : FeatureKeyItemList.GetFeatureKeyItemsList(_DeviceTypecode, Version, _Container);

            // Visibility is reset to shown before GetFlowType, which can only hide it, so each
            // call recomputes it for the current type and version.
            this.IsFlowTypeVisible = true;
            GetFlowType();
        }

        /// <summary>
        /// Checking the device selection  for gen5 device and loading the license items
        /// </summary>
        public void Gen5ChannelsList()
        {
            this.ChannelsList = new ChannelLicenseKeyItemList();
            // The first assignment is replaced at once by the list returned for the cached type
            // code, so PropertyChanged is raised twice.
            this.ChannelsList = ChannelLicenseKeyItemList.GetChannelLicenseFeatureKeyItemsList(_DeviceTypecode, _Container);
        }

        /// <summary>
        /// Is License Option selected as license.
        /// </summary>
        public void IsSimulationLicenseEnabled()
        {
            // Index 1 disables the license option and any other index enables it; e.g. 0 gives
            // true.
            IsLicenseEnabled = (SelectedIndexItem == 1) ? false : true;
        }

        /// <summary>
        /// Get Flow Type.
        /// </summary>
        public void GetFlowType()
        {
            // These types never show the flow type, at any version.
            if (this._DeviceTypecode == (int)DeviceTypes.Promass_3000_F || this._DeviceTypecode == (int)DeviceTypes.Promass_A || this._DeviceTypecode == (int)DeviceTypes.Coriolis_D300 || this._DeviceTypecode == (int)DeviceTypes.Mass2100_200 || this._DeviceTypecode == (int)DeviceTypes.Promass_80_83_40)
            {
                this.IsFlowTypeVisible = false;
            }

            // Thresholds are compared against the one-decimal Version; e.g. Promass_Eca at 4.9
            // hides the drop-down and at 5.0 shows it.
            if ((this._DeviceTypecode == (int)DeviceTypes.Promass_Eca || this._DeviceTypecode == (int)DeviceTypes.CoriolisPlus || this._DeviceTypecode == (int)DeviceTypes.Coriolis_D600 || this._DeviceTypecode == (int)DeviceTypes.Mass2100_400 || this._DeviceTypecode == (int)DeviceTypes.Promass_83_100_S100 || this._DeviceTypecode == (int)DeviceTypes.IntelliMass) && Version < 5)
            {
                IsFlowTypeVisible = false;
            }

            if ((this._DeviceTypecode == (int)DeviceTypes.Promass_84_100_A) && Version < 4)
            {
                this.IsFlowTypeVisible = false;
            }

            if ((this._DeviceTypecode == (int)DeviceTypes.Promass_83_Eca_1_2_and_1) && Version < 5)
            {
                this.IsFlowTypeVisible = false;
            }

            if ((this._DeviceTypecode == (int)DeviceTypes.Promass_84_Eca_A1) && Version < 4)
            {
                this.IsFlowTypeVisible = false;
            }

            if ((this._DeviceTypecode == (int)DeviceTypes.Eks270551_Interacl_SO_300) && Version < 7)
            {
                this.IsFlowTypeVisible = false;
            }
            // Orion devices never show the flow type.
            if (this._DeviceTypecode == (int)DeviceTypes.Orion)
            {
                this.IsFlowTypeVisible = false;
            }
        }

        /// <summary>
        /// connect to device
        /// </summary>
        public void Connect()
        {
            NamedProperties parms = new NamedProperties();

            parms["CONNECTION_TYPE"] = "galravio.simulation";
            parms["DEVICE_TYPE_CODE"] = Device.DeviceTypeCode;
            // Address is static, so the counter is shared by all instances: the first connection
            // in the process uses 1, the next 2, and so on. It is incremented before ConnectDevice
            // runs, whatever the outcome.
            parms["ADDRESS"] = Address;
            Address++;
            parms["VERSION"] = SelectedDeviceVersion;
            parms["InterfaceType"] = SelectedElectronicsInterface;
            parms["PORT"] = "SIMULATION";
            parms["FEATURE_KEY"] = this.FeatureKey;
            parms["FULLSWVERSION"] = 0;
            // The Protocol parameter is added only for XMP devices with vendor code "38".
            if (Device.DeviceTypeCode == (int)DeviceTypes.XMP && Device.VenderCode == "38")
            {
                parms["Protocol"] = Protocol;
            }
            // VersionRF may be null when the device has no RF versions.
            parms["VersionRF"] = VersionRF;
            parms["VENDOR"] = Device.VenderCode;
            // Sends True only when the gas entry at index 1 is selected; liquid, or a selection
            // not in the list, gives False.
            parms["EnableGasStdVolCalcs"] = (this.FlowType.IndexOf(this.SelectedFlowType) == 1) ? "True" : "False";
            parms["Tag_Str8"] = this.DeviceTag;

            if (Device.DeviceTypeCode == (int)DeviceTypes.Orion)
            {
                parms["OrionDeviceBoardType"] = Device.OptionBoardCode;
                parms["OrionDeviceType"] = Device.DeviceType;
            }

            // Gen5Transmitter gets the permanent license key here although ConnectClicked doesn't
            // compute ChannelKey for it, so it sends the last stored value.
            if (Device.DeviceTypeCode == (int)DeviceTypes.Gen5PressureMeter || Device.DeviceTypeCode == (int)DeviceTypes.Gen5Meter ||
                Device.DeviceTypeCode == (int)DeviceTypes.Gen5XGMeter || Device.DeviceTypeCode == (int)DeviceTypes.Gen5Density ||
                Device.DeviceTypeCode == (int)DeviceTypes.Gen5GasDensity || Device.DeviceTypeCode == (int)DeviceTypes.Gen5Transmitter)
            {
                parms["FeatureKeyCodePermanentLicense"] = ChannelKey;
            }
            // The assembled parameters go to the base class, which opens the connection.
            base.ConnectDevice(parms);
        }

        /// <summary>
        /// OnCultureChanged
        /// </summary>
        /// <param name="culture">string</param>
        public void OnCultureChanged(string culture)
        {
        }
    }
}
