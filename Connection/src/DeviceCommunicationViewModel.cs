/*
 * Backs a connection dialog for reaching a field device over a serial port. It offers the
 * protocol, port, baud rate, parity, stop bit, master type and address choices, saves them to an
 * INI file and restores them, and turns them into key=value connection and poll strings.
 * SelectedProtocol is the hub: setting ProtocolSelectedIndex runs it, and it applies each
 * protocol's fixed values, enabled flags and visibility, so any load or reset that sets the index
 * also rewrites other fields. Polling runs through a DeviceFinder whose progress and completion
 * events fill PolledDevices and the remaining-time text. Handlers for connection events drive
 * UpdateConnectionStatus, and SetEstimatedTime and the time-remaining handler move the progress
 * bars. The selected-index fields are positions in the lists ApplyLabels builds, so those lists
 * must exist before any index is used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using Unity;
using ProLink.Infrastructure;
using ProLink.Core;
using System.Configuration;
using log4net;
using System.Net.NetworkInformation;
using System.Net;
using ProLink.Infrastructure.Events;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using ProLink.Core.Client;
using ProLink.Core.Client.Connection;
using System.Windows.Threading;
using ProLink.Core.Util;
using System.Windows;
using System.IO;
using System.Runtime.InteropServices;
using ProLink.MessageBox;


namespace Connection
{
    public partial class DeviceCommunicationViewModel : INotifyPropertyChanged, ILocalizable
    {
        #region Global Variables

        private const string _EndpointsConfigurationSectionName = "Endpoints";

        /// <summary>
        /// Protocol indexes. Each one equals both the position and the Id (as text) of its entry in
        /// the Protocol list built by ApplyLabels, so ProtocolSelectedIndex, list position and
        /// FindByName lookups all agree.
        /// </summary>
        private const int PROTOCOL_MODBUS_RTU = 0;
        private const int PROTOCOL_MODBUS_ASCII = 1;
        private const int PROTOCOL_SERVICE_PORT = 2;
        private const int PROTOCOL_HART_RS485 = 3;
        private const int PROTOCOL_HART_BELL202 = 4;
        /// <summary>
        /// Has no entry in the Protocol list. SelectedProtocol handles it by hiding the port and
        /// parameter panels, and any index above it makes SelectedProtocol throw.
        /// </summary>
        private const int PROTOCOL_DontKnow = 5;
        private const int ADDRESS_TAG_CHECKED = 0;

        /// <summary>
        /// Positions in the BaudRate list from ApplyLabels: 0 is "1200" and 5 is "38400".
        /// SelectedProtocol writes these to BaudRateSelectedIndex for the protocols with a fixed
        /// rate.
        /// </summary>
        private const int BAUDRATE_1200 = 0;
        private const int BAUDRATE_38400 = 5;
        /// <summary>
        /// Parity list positions, whose Ids are the same digits. PROTOCOL_HART_BELL202 forces odd
        /// parity (1) and the service port forces none (0).
        /// </summary>
        private const int PARITY_NONE = 0;
        private const int PARITY_ODD = 1;
        /// <summary>
        /// Position 0 of the StopBits list, whose Id is "1".
        /// </summary>
        private const int STOP_BIT_1 = 0;

        /// <summary>
        /// Bit flags for the progressBarType argument of SetEstimatedTime: 1 updates the connection
        /// bar, 2 updates the poll bar, and 3 (both bits) updates both.
        /// </summary>
        private const int PROGRESSBAR_CONNECT = 1;
        private const int PROGRESSBAR_POLL = 2;
        private const int PROGRESSBAR_BOTH = 3;

        /// <summary>
        /// Addresses written into Address. SelectedProtocol uses 111 for the service port, resets a
        /// Modbus address outside 1–247 to 1, and uses 0 for both HART protocols.
        /// </summary>
        private const string SERVICEPORT_ADDRESS = "111";
        private const string MODBUS_DEFAULT_ADDRESS = "1";
        private const string HART_ADDRESS = "0";
        /// <summary>
        /// Starting device tag; LoadSettings replaces it when a DeviceTag value was saved.
        /// </summary>
        private const string HART_DEVICE_TAG = "M.RESET";

        /// <summary>
        /// These match the Win32 CreateFile values for an invalid handle, the open-existing
        /// disposition, and generic read and write access.
        /// </summary>
        private const int INVALID_HANDLE_VALUE = -1;
        private const uint OPEN_EXISTING = 3;
        private const uint GENERIC_READ = (0x80000000);
        private const uint GENERIC_WRITE = (0x40000000);

        #region Resource provider member declariation

        /// <summary>
        /// Localized text source resolved in the constructor. Every label, list name and message
        /// comes from it, and so does the INI section name.
        /// </summary>
        IResourceProvider _StringProvider = null;

        #endregion Resource provider member declariation

        #region Collection decration
        private ObservableCollection<UpdateData> Collection = new ObservableCollection<UpdateData>();
        /// <summary>
        /// Protocol choices rebuilt by ApplyLabels; ComposeConnectionString looks up the selected
        /// one by Id.
        /// </summary>
        private ObservableCollection<UpdateData> _Protocol;
        /// <summary>
        /// Owning window; DeviceConnectionCompleted closes it through WindowClose after a
        /// successful connect.
        /// </summary>
        Connection.View.IGuidedConnection _ParentView;

        private string _TransmitterClass = string.Empty;
        private string _Converter = string.Empty;

        /// <summary>
        /// Name of the device being polled. It is set from each poll progress event and cleared
        /// when polling completes.
        /// </summary>
        private string _CurrentPollDevice;

        /// <summary>
        /// Port name that InitializeComPorts hands to SerialPortName when at least one port is
        /// found.
        /// </summary>
        private string _Port = string.Empty;
        private string _ConverterCategory = string.Empty;
        #endregion Collection decration

        #region Connection Progress decration

        private int _ConnectionProgress;

        #endregion Connection Progress decration

        #region Connection Status decration

        private string _ConnectionStatus;
        #endregion Connection Status decration

        #region Poll Field declaration

        private bool _PollConnectionInProgress;
        private bool _IsPollInProgress;
        private int _PollProgress;
        #endregion Poll Field declaration

        #region IP Address Panel member declariations

        private string _IPAddress;
        private string _StartIPAddress = "1.1.1.1";
        private string _EndIPAddress = "1.1.1.1";
        private string _IPPort;

        #endregion IP Address Panel member declariations

        #region Protocol Panel member declariations

        /// <summary>
        /// Writing this field directly skips SelectedProtocol. The constructor and LoadSettings
        /// write the ProtocolSelectedIndex property, which does run it.
        /// </summary>
        private int _ProtocolSelectedIndex;

        #endregion Protocol Panel member declariations

        #region Transmitter ID Panel member declariations

        private bool _IsAddressChecked;


        private bool _IsTagChecked;


        private bool _IsConnectionInProgress;

        /// <summary>
        /// Starts at "0", but the constructor sets it to the service-port address through the
        /// Address property before anything reads it.
        /// </summary>
        private string _Address = "0";


        #endregion Transmitter ID Panel member declariations

        #region Communication Parameters Panel member declariations


        /// <summary>
        /// Lists built by ApplyLabels; each matching selected-index field is a position in one of
        /// them. The connection-string builders index into these lists directly, so an index past a
        /// list's end raises ArgumentOutOfRangeException there.
        /// </summary>
        private ObservableCollection<UpdateData> _BaudRate;

        private ObservableCollection<UpdateData> _Parity;

        private ObservableCollection<UpdateData> _StopBits;

        private ObservableCollection<UpdateData> _MasterType;

        /// <summary>
        /// Ports from PortStatusFinder whose status is Available or InUseByServer; LoadSettings
        /// matches the saved port name against this list.
        /// </summary>
        private ObservableCollection<ComPortItem> _SerialPort;

        #endregion Communication Parameters Panel member declariations

        #region Settings Panel member declariations

        /// <summary>
        /// Server URL from the OPCUAServiceUrl app setting; StartPolling passes it to
        /// DeviceFinder.PollDevice.
        /// </summary>
        private string _Server = string.Empty;

        private string _DeviceTag = string.Empty;

        /// <summary>
        /// Position in the MasterType list (0 Primary, 1 Secondary, 2 DontKnow). It is written as
        /// MASTER_TYPE in both connection and poll strings.
        /// </summary>
        private int _MasterTypeSelectedIndex = 0;

        /// <summary>
        /// Range typed by the user, such as "1-247" or "5". SelectedProtocol resets it for each
        /// protocol, and ValidatePollRangeValue parses it when polling starts.
        /// </summary>
        private string _PollAddressRange;

        /// <summary>
        /// Port name used as PORT in every connection and poll string; it is also the value saved
        /// under the SerialPort key.
        /// </summary>
        private string _SerialPortName;

        #endregion Settings Panel member declariations

        #region Visibility member declariations

        private int _SerialPortSelectedIndex;
        /// <summary>
        /// Visibility of the parameter panels. SelectedProtocol collapses it only for
        /// PROTOCOL_DontKnow and shows it for every listed protocol.
        /// </summary>
        private System.Windows.Visibility _NotDontKnow;
        private System.Windows.Visibility _ConverterTogglerRTSVisibility = System.Windows.Visibility.Collapsed;


        /// <summary>
        /// Positions in the BaudRate, Parity and StopBits lists; SaveSettings stores these
        /// positions, not the Ids.
        /// </summary>
        private int _BaudRateSelectedIndex;
        private int _ParitySelectedIndex;
        private int _StopBitsSelectedIndex;

        /// <summary>
        /// Enabled flags for the dialog's inputs. EnableControls sets them together when polling or
        /// connecting starts and ends, and SelectedProtocol sets the ones specific to a protocol.
        /// </summary>
        private bool _IsProtocolEnable = true;
        private bool _IsSerialPortEnable = true;
        private bool _IsMasterTypeEnable = true;
        private bool _IsBaudRateEnable;
        private bool _IsParityEnable;
        private bool _IsStopBitsEnable;
        private bool _PollAddressRangeEnable;

        private bool _IsConverterTogglerRTSChecked;

        private System.Windows.Visibility _IPAddressVisibility = System.Windows.Visibility.Collapsed;
        private System.Windows.Visibility _ModbusPortVisibility = System.Windows.Visibility.Collapsed;
        private System.Windows.Visibility _NotModbusTCPVisibility;
        private System.Windows.Visibility _MasterTypeVisibility = System.Windows.Visibility.Collapsed;

        private bool _IsConnectButtonEnable = true;
        private bool _IsCancelButtonEnabled;
        private bool _IsrbTagEnable;
        private bool _IsrbAddressEnable;
        #endregion Visibility member declariations

        #region Poll Visibiliy member declarations

        /// <summary>
        /// Filled by UpdatePorts through an out argument; it may be null when the finder returns
        /// none.
        /// </summary>
        public PortStatusList PortStatusList;
        private System.Windows.Visibility _IsSelectAllDeviceVisibility = System.Windows.Visibility.Collapsed;
        private bool _IsSelectAllDeviceChecked;
        private bool _IsPollDeviceFound;
        private System.Windows.Visibility _IsPollConnectButtonVisibility = System.Windows.Visibility.Collapsed;
        private System.Windows.Visibility _IsPollButtonVisibility;
        private bool _IsPollStopButtonEnabled;

        private bool _IsPollButtonEnabled;

        /// <summary>
        /// Devices listed in the poll result view. SelectedProtocol and PollingStoped read its
        /// Count, so it must be non-null before ProtocolSelectedIndex is first set; the constructor
        /// creates it before that first assignment.
        /// </summary>
        private ObservableCollection<DeviceIdentity> _devicesFound;
        private System.Windows.Visibility _TimeRemainingVisibility = System.Windows.Visibility.Collapsed;
        private System.Windows.Visibility _IsPollStopButtonVisibility = System.Windows.Visibility.Collapsed;

        #endregion Poll Visibiliy member declarations

        #region Variables to control ProgressBarText

        /// <summary>
        /// Hint shown under the poll range. SelectedProtocol sets it for each protocol and clears
        /// it for the service port.
        /// </summary>
        string _lblNoteContent;

        string _ConnectionTimeRemainingInfo;
        string _ConnectionTimeRemaining;

        string _PollTimeRemainingInfo;
        /// <summary>
        /// Progress bar values and maxima. SetEstimatedTime and the connection time-remaining
        /// handler set the value to the elapsed time, so a bar fills as the remaining time runs
        /// out.
        /// </summary>
        int _ConnectionProgressBarValue;
        double _ConnectionProgressBarMaxValue;
        int _PollProgressBarValue;
        double _PollProgressBarMaxValue;

        #endregion  Variables to control ProgressBarText

        #region PolL File Paths


        string _selectedPort;

        /// <summary>
        /// Largest estimate passed to SetEstimatedTime since TimeRemainingControlsVisible last
        /// reset it. The bar value is this number minus the newest estimate.
        /// </summary>
        int _estimatedTime = 0;

        readonly string PolledDeviceTableName = "PolledDevices";
        readonly string DEVICE_INFO_COLUMN = "DeviceInfo";
        readonly string KEY_COLUMN = "Key";
        readonly string ADDRESS_COLUMN = "Address";

        string _filePath = string.Empty;
        #endregion Poll File Paths

        /// <summary>
        /// Button texts and resource keys. The _Message keys follow the naming of
        /// "DeviceNotFound_Message", which DeviceNotConnected passes to GetString directly.
        /// </summary>
        readonly string STOP_CONNECT = "STOP";
        readonly string CONNECT = "Connect";
        readonly string CONNECTING_TO_SERVER = "ConnectionToServer_Message";

        readonly string CONNECTING_TO_DEVICE = "ConnectingToDevice_Message";
        readonly string NOT_CONNECTING_TO_DEVICE = "NotConnectingToDevice_Message";
        readonly string NOT_CONNECTING_TO_SERVER = "NotConnected_Message";
        readonly string CONNECTING_TO_DEVICE_STOPPED = "ConnectingToDeviceStopped_Message";
        readonly string DEVICE_NOT_FOUND = "DeviceNotFound_Message";
        readonly string FAILED_TO_START_POLLING = "FailedToStartPolling_Message";

        readonly string POLLING_STOPPED = "PollingStopped_Message";
        readonly string POLLING_FOR_DEVICES = "PollingForDevices_Message";
        readonly string POLLING_COMPLETED = "PollingCompleted_Message";

        /// <summary>
        /// One connection string per selected polled device, built by ConnectViaPolling from each
        /// DeviceIdentity's ToString.
        /// </summary>
        List<string> _connectionStrings;

        /// <summary>
        /// True from DeviceConnecting until DeviceConnectionCompleted. While it is set,
        /// HandleMultiConnection leaves the connect and poll buttons unchanged.
        /// </summary>
        bool _connectionIsInProgress;

        /// <summary>
        /// Devices chosen from the poll result; PollConnectClick returns at once while this is null
        /// or empty.
        /// </summary>
        List<DeviceIdentity> _SelectedDevices;

        /// <summary>
        /// Resolved in the constructor; UpdateConnectionStatus treats a null service the same way
        /// as an unlicensed one.
        /// </summary>
        ILicenseService _licenseService;

        /// <summary>
        /// Cleared by PollClick. When it is set, SetEstimatedTime shows the ScreenLoading text
        /// instead of a time.
        /// </summary>
        bool _isDeviceConnected = false;

        IEventAggregator _eventAggregator;

        private IUnityContainer _container;
        #endregion

        #region Constructor

        /// <summary>
        /// The order of steps matters. The string provider and the ApplyLabels lists must exist
        /// before any index is used, DevicesFound must exist before the first ProtocolSelectedIndex
        /// write, and the port list must exist before LoadSettings matches the saved port.
        /// </summary>
        public DeviceCommunicationViewModel(IUnityContainer unityContainer, IEventAggregator eventAggregator, Connection.View.IGuidedConnection parentView)
        {
            _eventAggregator = eventAggregator;
            _container = unityContainer;
            this._ParentView = parentView;
            _StringProvider = _container.Resolve<IResourceProvider>();

            // Subscribed for the object's lifetime. OnCultureChanged has an empty body, so the
            // lists built by ApplyLabels keep the language they had at construction.
            _StringProvider.LanguageChanged += new LanguageChangedDelegate(OnCultureChanged);
            DevicesFound = new ObservableCollection<DeviceIdentity>();
            _licenseService = unityContainer.Resolve<ILicenseService>();
            #region Subscribe to Events

            DeviceDisconnectedEvent deviceDisconnectedEvent = _eventAggregator.GetEvent<DeviceDisconnectedEvent>();

            // ThreadOption.UIThread delivers OnDeviceDisconnected on the UI thread, so it can set
            // bound properties. The final true keeps a strong reference to the subscriber.
            if (deviceDisconnectedEvent != null)
                deviceDisconnectedEvent.Subscribe((device) => OnDeviceDisconnected(device), ThreadOption.UIThread, true);

            #endregion Subscribe to Events

            // Builds the Protocol, BaudRate, Parity, StopBits and MasterType lists; the later
            // steps index into them.
            ApplyLabels();

            #region Connection Controls Initialization

            // A missing key leaves _Server null, and StartPolling passes that on unchanged.
            _Server = ConfigurationSettings.AppSettings["OPCUAServiceUrl"];


            // The INI file that holds the saved dialog choices; SaveSettings and LoadSettings both
            // use this path.
            _filePath = ProLinkPath.GetAbsoultePath("DefaultConnection.ini");

            _DeviceTag = HART_DEVICE_TAG;
            // Set through the property so the Address change is raised for binding.
            Address = SERVICEPORT_ADDRESS;
            _MasterTypeSelectedIndex = 0;

            // With no saved file, the port index starts at 0 and the protocol index keeps its
            // default 0 for now. With a file, the service-port protocol is applied at once, and
            // LoadSettings may then replace it with a saved index.
            if (!File.Exists(_filePath))
                _SerialPortSelectedIndex = 0;
            else
                ProtocolSelectedIndex = PROTOCOL_SERVICE_PORT;

            IsConnectionInProgress = false;

            EnableConnection_PollButton();

            #endregion Connection Controls Initialization


           
            // Must run before LoadSettings, which searches _SerialPort for the saved port name.
            // With the list still null, that search would throw and end the load inside its catch.
            InitializeComPorts();

            LoadSettings();

            // Applies the current protocol's rules again after loading. For the service port and
            // PROTOCOL_HART_BELL202 this replaces the loaded baud, parity, stop bits and address
            // with the fixed ones. For both HART protocols it resets Address to 0, and for Modbus
            // it checks the address range.
            SelectedProtocol();
            // The IP defaults are set last and are not among the INI keys, so they are the same on
            // every start.
            IPPort = "502";
            IPAddress = "192.168.1.103";
        }


        /// <summary>
        /// Builds a fresh list and assigns it once, which raises a single SerialPort change rather
        /// than one per port.
        /// </summary>
        public void InitializeComPorts()
        {
            ObservableCollection<ComPortItem> comPortItems = new ObservableCollection<ComPortItem>();
            PortStatusList result = null;

            // GetPortStatus fills result through an out parameter; a null result leaves the port
            // list empty.
            var provider = new PortStatusFinder();
            provider.GetPortStatus(new OperationContext(), out result, _StringProvider);
            if (result != null)
            {
                foreach (PortStatus status in result)
                {
                    // Ports in any other status are left out of the list.
                    if ((status.Status == PortStatus.Available) || (status.Status == PortStatus.InUseByServer))
                    {
                        comPortItems.Add(new ComPortItem()
                        {
                            Id = status.Name,
                            Name = status.Name,
                            Description = status.FriendlyName
                        });
                    }
                }
            }
            SerialPort = comPortItems;
            // With at least one port, SerialPortName takes _Port, which is the empty string unless
            // Port was set first. LoadSettings later picks the saved port or the first one.
            if (SerialPort.Count != 0)
                SerialPortName = _Port;
        }

        #endregion Constructor

        #region Initialization

        /// <summary>
        /// The display names come from the string provider, while the Ids stay fixed; connection
        /// strings use the Ids.
        /// </summary>
        private void ApplyLabels()
        {
            // Ids are the PROTOCOL_ values as text, in index order, so position, index and Id
            // agree.
            ObservableCollection<UpdateData> Protocol = new ObservableCollection<UpdateData>();
            Protocol.Add(new UpdateData() { Id = PROTOCOL_MODBUS_RTU.ToString(), Name = _StringProvider.GetString("ModbusRTU8Bit") });
            Protocol.Add(new UpdateData() { Id = PROTOCOL_MODBUS_ASCII.ToString(), Name = _StringProvider.GetString("ModbusASCII7Bit") });
            Protocol.Add(new UpdateData() { Id = PROTOCOL_SERVICE_PORT.ToString(), Name = _StringProvider.GetString("ServicePort") });
            Protocol.Add(new UpdateData() { Id = PROTOCOL_HART_RS485.ToString(), Name = _StringProvider.GetString("HARTRS485") });
            Protocol.Add(new UpdateData() { Id = PROTOCOL_HART_BELL202.ToString(), Name = _StringProvider.GetString("HARTBELL202") });
            this.Protocol = Protocol;

            // Ids are the rates as text, plus "DontKnow" at position 6. Choosing DontKnow makes
            // ComposeConnectionString try every real rate.
            ObservableCollection<UpdateData> BaudRate = new ObservableCollection<UpdateData>();
            BaudRate.Add(new UpdateData() { Id = "1200", Name = _StringProvider.GetString("1200") });
            BaudRate.Add(new UpdateData() { Id = "2400", Name = _StringProvider.GetString("2400Baud") });
            BaudRate.Add(new UpdateData() { Id = "4800", Name = _StringProvider.GetString("4800") });
            BaudRate.Add(new UpdateData() { Id = "9600", Name = _StringProvider.GetString("9600") });
            BaudRate.Add(new UpdateData() { Id = "19200", Name = _StringProvider.GetString("19200") });
            BaudRate.Add(new UpdateData() { Id = "38400", Name = _StringProvider.GetString("38400") });
            BaudRate.Add(new UpdateData() { Id = "DontKnow", Name = _StringProvider.GetString("DontKnow") });
            this.BaudRate = BaudRate;

            // Id and position agree for None, Odd and Even (0, 1 and 2).
            ObservableCollection<UpdateData> Parity = new ObservableCollection<UpdateData>();
            Parity.Add(new UpdateData() { Id = PARITY_NONE.ToString(), Name = _StringProvider.GetString("None") });
            Parity.Add(new UpdateData() { Id = PARITY_ODD.ToString(), Name = _StringProvider.GetString("Odd") });
            Parity.Add(new UpdateData() { Id = "2", Name = _StringProvider.GetString("Even") });
            Parity.Add(new UpdateData() { Id = "DontKnow", Name = _StringProvider.GetString("DontKnow") });
            this.Parity = Parity;

            // Each Id is the stop-bit count, one more than its position: position 0 has Id "1".
            ObservableCollection<UpdateData> StopBits = new ObservableCollection<UpdateData>();
            StopBits.Add(new UpdateData() { Id = "1", Name = _StringProvider.GetString("1") });
            StopBits.Add(new UpdateData() { Id = "2", Name = _StringProvider.GetString("2") });
            StopBits.Add(new UpdateData() { Id = "DontKnow", Name = _StringProvider.GetString("DontKnow") });
            this.StopBits = StopBits;

            // Position 0 is Primary and 1 is Secondary; GetParameters writes MASTER_TYPE only for
            // these two positions.
            ObservableCollection<UpdateData> MasterType = new ObservableCollection<UpdateData>();
            MasterType.Add(new UpdateData() { Id = "Primary", Name = _StringProvider.GetString("Primary") });
            MasterType.Add(new UpdateData() { Id = "Secondary", Name = _StringProvider.GetString("Secondary") });
            MasterType.Add(new UpdateData() { Id = "DontKnow", Name = _StringProvider.GetString("DontKnow") });
            this.MasterType = MasterType;
        }

        /// <summary>
        /// To Save the Settings
        /// </summary>
        internal void SaveSettings()
        {
            // Any failure, such as an unusable path, is swallowed. Settings may then be only
            // partly written, and the caller is not told.
            try
            {
                string outputData;
                // The section name is localized text, so it must resolve to the same value when
                // LoadSettings reads it back.
                string sectionName = _StringProvider.GetString("ConnectionSetting");

                string[] lsControlNames = GetControlNames();

                // Each key is written, in GetControlNames order, through a new IniFile for the
                // same path. A name with no matching case would be written with an empty value.
                foreach (var lsControlName in lsControlNames)
                {
                    outputData = string.Empty;
                    switch (lsControlName)
                    {
                        case "SerialPort":
                            outputData = _SerialPortName;
                            break;

                        // Protocol and the three parameter lists are saved as positions, so the
                        // list order in ApplyLabels is part of the file format.
                        case "Protocol":
                            outputData = ProtocolSelectedIndex.ToString();
                            break;

                        // Flags are saved as bool.ToString text, which LoadSettings reads back
                        // with Convert.ToBoolean.
                        case "ConverterTogglerRTS":
                            outputData = _IsConverterTogglerRTSChecked.ToString();
                            break;

                        case "BaudRate":
                            outputData = _BaudRateSelectedIndex.ToString();
                            break;

                        case "Parity":
                            outputData = _ParitySelectedIndex.ToString();
                            break;

                        case "StopBits":
                            outputData = _StopBitsSelectedIndex.ToString();
                            break;

                        case "MasterType":
                            outputData = _MasterTypeSelectedIndex.ToString();
                            break;

                        case "Address":
                            outputData = Address.ToString();
                            break;

                        case "DeviceTag":
                            outputData = _DeviceTag.ToString();
                            break;

                        case "rbAddress":
                            outputData = IsAddressChecked.ToString();
                            break;

                        case "rbTag":
                            outputData = IsTagChecked.ToString();
                            break;
                    }

                    // Indexes are stored as text and flags as "True"/"False". A null value (for
                    // example, no port name) makes the write delete the key instead of
                    // writing it.
                    new IniFile(this._filePath).WriteValue(sectionName, lsControlName.ToString(), outputData);
                }


            }
            catch (Exception) { }
        }

        /// <summary>
        /// To Load the settings into controls
        /// </summary>
        internal void LoadSettings()
        {
            // Any exception, such as a non-numeric index reaching Convert.ToInt32, ends the load
            // at that key. Values applied before it are kept.
            try
            {
                Dictionary<string, string> savedSettings = new Dictionary<string, string>();

                string sectionName = _StringProvider.GetString("ConnectionSetting");

                // One buffer is reused for every key. Each read clears it, so an empty read leaves
                // it empty and that key is skipped.
                StringBuilder buffer = new StringBuilder();

                string readData;
                foreach (var lsControlName in GetControlNames())
                {
                    readData = lsControlName;

                    buffer.Clear().Append(new IniFile(this._filePath).ReadValue(sectionName, readData));
                    if (readData != null)
                        if (buffer.Length > 0)
                            savedSettings.Add(readData, buffer.ToString());

                }

                // With no saved values, the port index goes to 0 and the service-port protocol is
                // applied through the property, which runs SelectedProtocol.
                if (savedSettings.Count <= 0)
                {
                    _SerialPortSelectedIndex = 0;
                    ProtocolSelectedIndex = PROTOCOL_SERVICE_PORT;
                    return;
                }

                string dataValue;
                bool isPortAssigned = false;
                int loopIndex;

                // Keys are applied in GetControlNames order, and the order matters. Protocol runs
                // SelectedProtocol, which sets fixed baud, parity, stop bits and address, and the
                // BaudRate, Parity, StopBits and Address keys that follow then replace those with
                // the saved values.
                foreach (var lsControlName in GetControlNames())
                {
                    if (savedSettings.ContainsKey(lsControlName))
                    {
                        switch (lsControlName)
                        {

                            // Picks the first port whose Name equals the saved text; the
                            // comparison is exact and case-sensitive.
                            case "SerialPort":
                                dataValue = savedSettings[lsControlName];
                                isPortAssigned = false;
                                loopIndex = 0;

                                foreach (ComPortItem portItem in _SerialPort)
                                {
                                    if (portItem.Name == dataValue)
                                    {
                                        SerialPortSelectedIndex = loopIndex;
                                        SerialPortName = _SerialPort[loopIndex].Name;
                                        isPortAssigned = true;
                                        break;
                                    }
                                    loopIndex++;
                                }
                                break;

                            // A value outside 0–5 makes SelectedProtocol throw. The catch below
                            // swallows that, and the remaining keys are skipped.
                            case "Protocol":
                                ProtocolSelectedIndex = Convert.ToInt32(savedSettings[lsControlName]);
                                break;

                            case "ConverterTogglerRTS":
                                IsConverterTogglerRTSChecked = Convert.ToBoolean(savedSettings[lsControlName]);
                                break;

                            case "BaudRate":
                                BaudRateSelectedIndex = Convert.ToInt32(savedSettings[lsControlName]);
                                break;

                            case "Parity":
                                ParitySelectedIndex = Convert.ToInt32(savedSettings[lsControlName]);
                                break;

                            case "StopBits":
                                StopBitsSelectedIndex = Convert.ToInt32(savedSettings[lsControlName]);
                                break;

                            case "MasterType":
                                MasterTypeSelectedIndex = Convert.ToInt32(savedSettings[lsControlName]);
                                break;

                            case "Address":
                                Address = Convert.ToString(savedSettings[lsControlName]);
                                break;

                            case "DeviceTag":
                                DeviceTag = Convert.ToString(savedSettings[lsControlName]);
                                break;

                            case "rbAddress":
                                IsAddressChecked = Convert.ToBoolean(savedSettings[lsControlName]);
                                break;

                            case "rbTag":
                                IsTagChecked = Convert.ToBoolean(savedSettings[lsControlName]);
                                break;
                        }

                        // When the saved port is no longer listed, the first available port is
                        // chosen. With no ports at all, the selection stays as it was.
                        if (lsControlName == "SerialPort")
                        {
                            if (isPortAssigned == false && _SerialPort.Count > 0)
                            {
                                SerialPortSelectedIndex = 0;
                                SerialPortName = _SerialPort[0].Name;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Defaults are applied here only when _filePath is null. Otherwise the dialog
                // keeps whatever was loaded before the failure.
                if (_filePath == null)
                {
                    SerialPortSelectedIndex = 0;
                    ProtocolSelectedIndex = PROTOCOL_SERVICE_PORT;
                }
            }
        }

        /// <summary>
        /// Prepare the Connection Control Names
        /// </summary>
        /// <returns>Return the Control Names into String Array</returns>
        private string[] GetControlNames()
        {
            // These names are both the INI keys and the cases in SaveSettings and LoadSettings.
            // Their order sets the load order, so Protocol must stay ahead of the keys that its
            // SelectedProtocol call would overwrite.
            string[] lsControlName = new string[]
            {
                "SerialPort",
                "Protocol",
                "ConverterTogglerRTS",
                "BaudRate",
                "Parity",
                "StopBits",
                "MasterType",              
                "rbAddress",
                "Address",
                "rbTag",
                "DeviceTag"
            };

            return lsControlName;
        }

        #endregion Initialization

        #region Connection Functionalities
        /// <summary>
        /// Builds the single connection string for a direct connect. Example for Modbus RTU,
        /// address 1, 9600, parity None, 1 stop bit:
        /// "ADDRESS=1;PORT=&lt;port&gt;;CONNECTION_TYPE=galravio.modbus.serial.rtu;BAUDRATE=9600;ESTIMATED_TIME=3003;PARITY=0;STOP_BITS=0".
        /// </summary>
        private List<string> PrepareConnectionString()
        {
            // Always returns a list holding exactly one string.
            List<string> connectionStrings = new List<string>();

            string connectionString = null;
            // An index other than 0–4 adds no address, port or type. The string then begins at
            // ";BAUDRATE=", because appending to a null string yields just the appended text.
            int protocolIndex = ProtocolSelectedIndex;
            switch (protocolIndex)
            {
                case PROTOCOL_MODBUS_RTU:
                case PROTOCOL_MODBUS_ASCII:
                case PROTOCOL_SERVICE_PORT:

                    // Modbus and service-port strings carry the numeric Address. The service port
                    // uses the RTU connection type, as Modbus RTU does.
                    connectionString = "ADDRESS=" + Address;
                    connectionString += ";PORT=" + _SerialPortName;
                    if (protocolIndex == PROTOCOL_MODBUS_RTU || protocolIndex == PROTOCOL_SERVICE_PORT)
                        connectionString += ";CONNECTION_TYPE=galravio.modbus.serial.rtu";
                    else if (protocolIndex == PROTOCOL_MODBUS_ASCII)
                        connectionString += ";CONNECTION_TYPE=galravio.modbus.serial.ascii";

                    break;

                case PROTOCOL_HART_RS485:
                case PROTOCOL_HART_BELL202:

                    // In tag mode the whole HART range 0-15 is sent together with DEVICE_TAG, so
                    // the device is identified by tag rather than by a single address.
                    if (IsTagChecked == true)
                    {
                        connectionString = "ADDRESS=0-15";
                        connectionString += ";DEVICE_TAG=" + _DeviceTag;
                    }
                    else
                        connectionString = "ADDRESS=" + Address;

                    connectionString += ";PORT=" + _SerialPortName;
                    connectionString += ";CONNECTION_TYPE=galravio.hart.serial.bel202";
                    // HART strings add the RTS flag as lowercase true or false, and MASTER_TYPE as
                    // the list position (0 Primary, 1 Secondary, 2 DontKnow).
                    connectionString += _IsConverterTogglerRTSChecked ? ";TOGGLES_RTS=true" : ";TOGGLES_RTS=false";
                    connectionString += string.Format(";MASTER_TYPE={0}", _MasterTypeSelectedIndex);
                    break;
            }

            // BAUDRATE is the list Id, so it reads "9600", not a position.
            connectionString += string.Format(";BAUDRATE={0}", _BaudRate[_BaudRateSelectedIndex].Id);

            // ESTIMATED_TIME is the retry time in milliseconds from CalculteDeviceConnectionTime.
            // That call also sets ConnectionProgressBarMaxValue and _DecrementingTime as side
            // effects.
            connectionString += ";ESTIMATED_TIME=" + CalculteDeviceConnectionTime(_BaudRate[_BaudRateSelectedIndex].Id);
            // PARITY and STOP_BITS are list positions here, so one stop bit is sent as 0, whereas
            // ComposeConnectionString sends the Id "1".
            connectionString += ";PARITY=" + _ParitySelectedIndex.ToString();
            connectionString += ";STOP_BITS=" + _StopBitsSelectedIndex.ToString();
            connectionStrings.Add(connectionString);
            return connectionStrings;
        }

        /// <summary>
        /// Estimates one attempt as 1000 × (1 + 11 / baud) ms, rounded, and multiplies by three
        /// attempts. For 9600: 11/9600 ≈ 0.00115, giving 1001 ms per attempt and 3003 returned; the
        /// bar maximum becomes 3 + 6 = 9 and _DecrementingTime 9/53 ≈ 0.17. For 1200: 1009 ms per
        /// attempt, 3027 returned, maximum 3 + 9 = 12.
        /// </summary>
        public int CalculteDeviceConnectionTime(string baudRate)
        {
            int calculted_Max_FingerprintLength = 11;
            float calculatedValue = calculted_Max_FingerprintLength / float.Parse(baudRate);
            calculatedValue++;
            int time = Convert.ToInt32(1000 * calculatedValue);
            int total_RetryCount = 3;
            int interNode_ReplyTimeoutCount = 3;
            int defaultTimeOutValue = 0;
            // Slower rates get a larger added count and a larger divisor; a rate outside the
            // switch keeps the starting values 3 and 0.
            switch (baudRate)
            {
                case "1200":
                    interNode_ReplyTimeoutCount = 9;
                    defaultTimeOutValue = 82;
                    break;
                case "2400":
                    interNode_ReplyTimeoutCount = 8;
                    defaultTimeOutValue = 66;
                    break;
                case "4800":
                    interNode_ReplyTimeoutCount = 7;
                    defaultTimeOutValue = 56;
                    break;
                case "9600":
                    interNode_ReplyTimeoutCount = 6;
                    defaultTimeOutValue = 53;
                    break;
                case "19200":
                    interNode_ReplyTimeoutCount = 5;
                    defaultTimeOutValue = 50;
                    break;
                case "38400":
                    interNode_ReplyTimeoutCount = 4;
                    defaultTimeOutValue = 49;
                    break;
            }
            int total_RetryInmiliSeconds = time * total_RetryCount;
            // Integer division drops the fraction, so 3027 ms counts as 3 seconds before the count
            // for the rate is added.
            ConnectionProgressBarMaxValue = (total_RetryInmiliSeconds / 1000) + interNode_ReplyTimeoutCount;
            _DecrementingTime = _ConnectionProgressBarMaxValue / defaultTimeOutValue;
            return total_RetryInmiliSeconds;
        }

        /// <summary>
        /// Handles a countdown in seconds, since TimeConversion reads the value as seconds. The
        /// first report sets the maximum if none is set yet; each report then shows elapsed time as
        /// maximum minus remaining. For example, a maximum of 9 with 6 left gives a bar value of 3.
        /// </summary>
        private void _deviceConnection_DeviceConnectionTimeRemaining(Object source, ConnectionProgressEventArgs<int> eventArgs)
        {
            int PollTimeRemaining = eventArgs.Data;
            if (ConnectionProgressBarMaxValue == 0)
                ConnectionProgressBarMaxValue = PollTimeRemaining;

            if (PollTimeRemaining > 0)
            {
                ConnectionTimeRemainingInfo = _StringProvider.GetString("TimeRemaining") + "  " + (TimeConversion(Convert.ToDouble(PollTimeRemaining)));
                ConnectionProgressBarValue = (int)ConnectionProgressBarMaxValue - PollTimeRemaining;
            }
            else
            {
                // At zero or below, the bar is shown full with the ScreenLoading text.
                ConnectionTimeRemainingInfo = _StringProvider.GetString("ScreenLoading");
                ConnectionProgressBarValue = (int)ConnectionProgressBarMaxValue;
            }
        }

        private void ServerNotConnected(Object source, EventArgs eventArgs)
        {
            // Shows the ServerNotFound message and discards the box's result.
            _ = ProlinkMessageBox.Show(_StringProvider.GetString("ServerNotFound"), _StringProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok
                        , System.Windows.MessageBoxImage.Exclamation, MessageBoxResults.Yes, System.Windows.MessageBoxOptions.ServiceNotification);

        }

        /// <summary>
        /// Success path: clears the in-progress flag so HandleMultiConnection works again, hides
        /// and resets the time controls, updates the buttons, then closes the owning window.
        /// </summary>
        private void DeviceConnectionCompleted(Object source, EventArgs eventArgs)
        {
            ConnectionTimeRemainingInfo = _StringProvider.GetString("ScreenLoading");
            _connectionIsInProgress = false;
            TimeRemainingControlsVisible(System.Windows.Visibility.Collapsed);
            UpdateConnectionStatus(ConnectionState.Connected);
            _ParentView.WindowClose();
        }

        /// <summary>
        /// Failure path: restores the controls and buttons, then picks a message from the
        /// connection's diagnostics.
        /// </summary>
        private void DeviceNotConnected(Object source, EventArgs eventArgs)
        {
            TimeRemainingControlsVisible(System.Windows.Visibility.Collapsed);
            EnableControls(true);
            IsPollButtonEnabled = true;
            UpdateConnectionStatus(ConnectionState.NotConnected);

            // Relies on _deviceConnection having been set by whatever started the connection; this
            // method only reads it.
            DiagnosticInfoCollection diagnosisInfo = _deviceConnection.GetErrors();
            string lngStr = _StringProvider.GetString("DeviceNotFound_Message");

            // Every entry is visited and each one overwrites lngStr, so only the last diagnostic's
            // code decides the message. With no entries, the generic DeviceNotFound_Message text
            // is shown.
            foreach (DiagnosticInfo diagnosticInfo in diagnosisInfo)
            {
                switch (diagnosticInfo.StatusCode.Code)
                {
                    case 0x81000003:
                        lngStr = _StringProvider.GetString("DeviceNotFound");
                        break;
                    case 0x8100001A:
                        lngStr = _StringProvider.GetString("UnableToConnectSelectedeDevice");
                        // This message also carries the current local date and time, in long
                        // format, between its two resource parts.
                        lngStr = lngStr + "  " + DateTime.Now.ToLongDateString().ToString() + " " + DateTime.Now.ToLongTimeString().ToString() + " ";
                        lngStr = lngStr + _StringProvider.GetString("UnableToConnectSelectedeDeviceContext");
                        break;
                    default:
                        lngStr = _StringProvider.GetString("DeviceNotFound_Message");
                        break;
                }
            }
            _ = ProlinkMessageBox.Show(lngStr, _StringProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok
                , System.Windows.MessageBoxImage.Exclamation, MessageBoxResults.Yes, System.Windows.MessageBoxOptions.ServiceNotification);
        }

        /// <summary>
        /// Marks a connection as running, so HandleMultiConnection no longer re-enables the connect
        /// and poll buttons.
        /// </summary>
        private void DeviceConnecting(Object source, EventArgs eventArgs)
        {
            UpdateConnectionStatus(ConnectionState.Connecting);
            _connectionIsInProgress = true;
        }

        public void DeviceDisConnect()
        {

            
        }

        /// <summary>
        /// Begins with SetCommonSettings, then each case applies one protocol's fixed values and
        /// visibility; any index other than 0–5 throws. It runs from the ProtocolSelectedIndex
        /// setter, from the constructor, and when polling stops or is stopped.
        /// </summary>
        public void SelectedProtocol()
        {
            SetCommonSettings();

            switch (ProtocolSelectedIndex)
            {
                case PROTOCOL_MODBUS_RTU:
                case PROTOCOL_MODBUS_ASCII:
                    NotDontKnow = System.Windows.Visibility.Visible;
                    this.IsAddressChecked = true;
                    IsPollButtonEnabled = true;
                    // A Modbus address must be 1–247; an empty one or one outside that range
                    // becomes 1, so "0" or "300" gives "1". Non-numeric text makes Convert.ToInt32
                    // throw out of this method.
                    if (!(string.IsNullOrEmpty(Address)))
                    {
                        int ID = Convert.ToInt32(Address);
                        if (ID < 1 || ID > 247)
                            Address = MODBUS_DEFAULT_ADDRESS;
                    }
                    else
                        Address = MODBUS_DEFAULT_ADDRESS;

                    IsPollDeviceFound = true;
                    PollAddressRangeEnable = true;
                    // The poll result controls reappear only when earlier poll results are still
                    // listed.
                    if (_devicesFound.Count > 0)
                    {
                        IsSelectAllDeviceVisibility = System.Windows.Visibility.Visible;
                        IsPollConnectButtonVisibility = System.Windows.Visibility.Visible;
                    }
                    lblNoteContent = "Note: Polling range for Modbus protocol is 1 - 247";
                    PollAddressRange = "1-247";
                    break;

                // The service port has fixed settings: 38400 baud, no parity, one stop bit and
                // address 111. Those inputs are disabled and polling is turned off.
                case PROTOCOL_SERVICE_PORT:
                    NotDontKnow = System.Windows.Visibility.Visible;
                    this.IsAddressChecked = true;
                    IsrbAddressEnable = false;
                    IsBaudRateEnable = false;
                    IsParityEnable = false;
                    IsStopBitsEnable = false;
                    BaudRateSelectedIndex = BAUDRATE_38400;
                    ParitySelectedIndex = PARITY_NONE;
                    StopBitsSelectedIndex = STOP_BIT_1;
                    Address = SERVICEPORT_ADDRESS;
                    IsPollButtonEnabled = false;
                    IsPollConnectButtonVisibility = System.Windows.Visibility.Collapsed;
                    IsPollDeviceFound = false;
                    PollAddressRangeEnable = false;
                    IsSelectAllDeviceVisibility = System.Windows.Visibility.Collapsed;
                    lblNoteContent = "";
                    PollAddressRange = "";
                    break;

                // RS-485 HART keeps the user's baud, parity and stop bits, shows the master type
                // and the tag option, and starts at address 0.
                case PROTOCOL_HART_RS485:
                    NotDontKnow = System.Windows.Visibility.Visible;
                    this.IsAddressChecked = true;
                    this.IsrbTagEnable = true;
                    MasterTypeVisibility = System.Windows.Visibility.Visible;
                    IsPollButtonEnabled = true;
                    Address = HART_ADDRESS;
                    // In tag mode the poll button is disabled.
                    if (IsTagChecked == true)
                    {
                        IsPollButtonEnabled = false;
                    }
                    IsPollDeviceFound = true;
                    PollAddressRangeEnable = true;
                    if (_devicesFound.Count > 0)
                    {
                        IsSelectAllDeviceVisibility = System.Windows.Visibility.Visible;
                        IsPollConnectButtonVisibility = System.Windows.Visibility.Visible;
                    }
                    lblNoteContent = "Note: Polling range for Hart protocol is 0 - 15";
                    PollAddressRange = "0-15";
                    break;

                // Bell 202 HART fixes 1200 baud, odd parity and one stop bit, and also shows the
                // RTS toggle option.
                case PROTOCOL_HART_BELL202:
                    NotDontKnow = System.Windows.Visibility.Visible;
                    this.IsAddressChecked = true;
                    ConverterTogglerRTSVisibility = System.Windows.Visibility.Visible;
                    this.IsrbTagEnable = true;
                    IsPollButtonEnabled = true;
                    IsBaudRateEnable = false;
                    IsParityEnable = false;
                    IsStopBitsEnable = false;
                    MasterTypeVisibility = System.Windows.Visibility.Visible;
                    BaudRateSelectedIndex = BAUDRATE_1200;
                    ParitySelectedIndex = PARITY_ODD;
                    StopBitsSelectedIndex = STOP_BIT_1;
                    Address = HART_ADDRESS;
                    if (IsTagChecked == true)
                    {
                        IsPollButtonEnabled = false;
                    }
                    IsPollDeviceFound = true;
                    PollAddressRangeEnable = true;
                    if (_devicesFound.Count > 0)
                    {
                        IsSelectAllDeviceVisibility = System.Windows.Visibility.Visible;
                        IsPollConnectButtonVisibility = System.Windows.Visibility.Visible;
                    }
                    lblNoteContent = "Note: Polling range for Hart protocol is 0 - 15";
                    PollAddressRange = "0-15";
                    break;

                // Hides the parameter and port panels and changes nothing else.
                case PROTOCOL_DontKnow:
                    NotDontKnow = System.Windows.Visibility.Collapsed;
                    ModbusPortVisibility = System.Windows.Visibility.Collapsed;
                    NotModbusTCPVisibility = System.Windows.Visibility.Collapsed;
                    ConverterTogglerRTSVisibility = System.Windows.Visibility.Collapsed;
                    break;
                default:
                    throw new System.Exception("Protocol not implemented");
            }

        }

        /// <summary>
        /// Resets what the protocol cases may change: parameter inputs enabled, RTS and master-type
        /// panels hidden, tag option off. HandleMultiConnection re-enables the buttons unless a
        /// connection is running.
        /// </summary>
        private void SetCommonSettings()
        {
            ConverterTogglerRTSVisibility = System.Windows.Visibility.Collapsed;
            IsBaudRateEnable = true;
            IsParityEnable = true;
            IsStopBitsEnable = true;
            NotModbusTCPVisibility = System.Windows.Visibility.Visible;
            MasterTypeVisibility = System.Windows.Visibility.Collapsed;
            ModbusPortVisibility = System.Windows.Visibility.Collapsed;
            HandleMultiConnection();
            IsrbAddressEnable = true;
            IsrbTagEnable = false;
        }

        /// <summary>
        /// Enable or disable the connect button when the address text changes
        /// </summary>
        /// <param name="address">The entered address</param>
        private void Address_TextChanged(string address)
        {
            // A blank or whitespace-only address disables Connect. Otherwise the buttons are
            // refreshed only if Connect is already enabled, so this method does not re-enable
            // Connect after a blank address.
            if (address.Trim() == string.Empty)
            {
                IsConnectButtonEnable = false;
                return;
            }

            if (IsConnectButtonEnable)
                HandleMultiConnection();
        }

        /// <summary>
        /// Update the button states for the given connection state
        /// </summary>
        /// <param name="connectionStatus">The connection state</param>
        public void UpdateConnectionStatus(ConnectionState connectionStatus)
        {
            // Connecting swaps Connect for Cancel, and NotConnected swaps them back.
            switch (connectionStatus)
            {
                case ConnectionState.Connecting:
                    IsConnectButtonEnable = false;
                    IsCancelButtonEnabled = true;
                    break;

                case ConnectionState.Connected:
                    // After a connect, Connect is re-enabled only with a valid license. Without
                    // one, or with no license service, Connect and Poll are both disabled and
                    // Cancel is left as it was.
                    if (_licenseService != null && _licenseService.IsLicensed())
                    {
                        IsConnectButtonEnable = true;
                        IsCancelButtonEnabled = false;
                        TimeRemainingControlsVisible(System.Windows.Visibility.Collapsed);
                    }
                    else
                    {
                        IsConnectButtonEnable = false;
                        IsPollButtonEnabled = false;
                    }
                    break;

                case ConnectionState.NotConnected:
                    IsConnectButtonEnable = true;
                    IsCancelButtonEnabled = false;
                    break;
            }
        }
        #endregion Connection Functionalities

        #region Property Changed Notification

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached; handlers run on whatever thread set
        /// the property.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion Property Changed Notification

        #region Address & Connection & Port Setting

        /// <summary>
        /// Get or Set the ConverterTogglerRTS Visibility
        /// </summary>
        public System.Windows.Visibility ConverterTogglerRTSVisibility
        {
            get
            {
                return _ConverterTogglerRTSVisibility;
            }
            set
            {
                _ConverterTogglerRTSVisibility = value;
                OnPropertyChanged("ConverterTogglerRTSVisibility");
            }
        }

        /// <summary>
        /// TransmitterClass, Converter, Port and ConverterCategory raise no change notification, so
        /// bindings do not see later changes to them.
        /// </summary>
        public string TransmitterClass
        {
            get
            {
                return _TransmitterClass;
            }
            set
            {
                _TransmitterClass = value;
            }
        }

        public string Converter
        {
            get
            {
                return _Converter;
            }
            set
            {
                _Converter = value;
            }
        }

        public string CurrentPollDevice
        {
            get
            {
                return _CurrentPollDevice;
            }
            set
            {
                _CurrentPollDevice = value;
                OnPropertyChanged("CurrentPollDevice");
            }
        }

        public string Port
        {
            get
            {
                return _Port;
            }
            set
            {
                _Port = value;
            }
        }

        public string ConverterCategory
        {
            get
            {
                return _ConverterCategory;
            }
            set
            {
                _ConverterCategory = value;
            }
        }

        #endregion

        #region Connection Progress

        /// <summary>
        /// Get or Set the Connection Progress
        /// </summary>
        public int ConnectionProgress
        {
            get
            {
                return this._ConnectionProgress;
            }
            set
            {
                this._ConnectionProgress = value;
                OnPropertyChanged("ConnectionProgress");
            }
        }

        /// <summary>
        /// Get or Set the Connection Status
        /// </summary>
        public string ConnectionStatus
        {
            get
            {
                return this._ConnectionStatus;
            }
            set
            {
                this._ConnectionStatus = value;
                OnPropertyChanged("ConnectionStatus");
            }
        }

        #endregion

        #region Protocol
        /// <summary>
        /// Get or set the protocal selection List
        /// </summary>
        public ObservableCollection<UpdateData> Protocol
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

        #endregion Protocol

        #region Poll

        public bool PollConnectionInProgress
        {
            get
            {
                return _PollConnectionInProgress;
            }
            set
            {
                _PollConnectionInProgress = value;
                OnPropertyChanged("PollConnectionInProgress");
            }
        }

        public bool IsPollInProgress
        {
            get
            {
                return _IsPollInProgress;
            }
            set
            {
                _IsPollInProgress = value;
                OnPropertyChanged("IsPollInProgress");
            }
        }

        public int PollProgress
        {
            get { return this._PollProgress; }
            set { this._PollProgress = value; OnPropertyChanged("PollProgress"); }
        }

        #endregion Poll



        #region IP Address



        public string IPAddress
        {
            get { return _IPAddress; }
            set { _IPAddress = value; OnPropertyChanged("IPAddress"); }
        }




        public string StartIPAddress
        {
            get { return _StartIPAddress; }
            set { _StartIPAddress = value; OnPropertyChanged("StartIPAddress"); }
        }


        public string EndIPAddress
        {
            get { return _EndIPAddress; }
            set { _EndIPAddress = value; OnPropertyChanged("EndIPAddress"); }
        }


        public string IPPort
        {
            get { return _IPPort; }
            set { _IPPort = value; OnPropertyChanged("IPPort"); }
        }


        /// <summary>
        /// The setter raises the change before it runs SelectedProtocol, so an index above 5 throws
        /// after the field has already changed.
        /// </summary>
        public int ProtocolSelectedIndex
        {
            get
            {
                return this._ProtocolSelectedIndex;
            }
            set
            {
                this._ProtocolSelectedIndex = value;
                OnPropertyChanged("ProtocolSelectedIndex");
                SelectedProtocol();
            }
        }
        #endregion IP Address

        #region Transmitter ID

        public bool IsAddressChecked
        {
            get
            {
                return _IsAddressChecked;
            }
            set
            {
                _IsAddressChecked = value;
                OnPropertyChanged("IsAddressChecked");
            }
        }

        public bool IsTagChecked
        {
            get
            {
                return _IsTagChecked;
            }

            set
            {
                _IsTagChecked = value;
                OnPropertyChanged("IsTagChecked");
            }
        }


        public bool IsConnectionInProgress
        {
            get { return _IsConnectionInProgress; }
            set { _IsConnectionInProgress = value; OnPropertyChanged("IsConnectionInProgress"); }
        }

        public string Address
        {
            get { return _Address; }
            set
            {
                _Address = value;
                OnPropertyChanged("Address");
            }
        }

        #endregion Transmitter ID

        #region Communication Parameters

        public ObservableCollection<UpdateData> BaudRate
        {
            get
            {
                return _BaudRate;
            }
            set
            {
                _BaudRate = value;
                OnPropertyChanged("BaudRate");
            }
        }

        public ObservableCollection<UpdateData> Parity
        {
            get
            {
                return _Parity;
            }
            set
            {
                _Parity = value;
                OnPropertyChanged("Parity");
            }
        }

        public ObservableCollection<UpdateData> StopBits
        {
            get
            {
                return _StopBits;
            }
            set
            {
                _StopBits = value;
                OnPropertyChanged("StopBits");
            }
        }

        public ObservableCollection<UpdateData> MasterType
        {
            get
            {
                return _MasterType;
            }
            set
            {
                _MasterType = value;
                OnPropertyChanged("MasterType");
            }
        }

        public ObservableCollection<ComPortItem> SerialPort
        {
            get
            {
                return _SerialPort;
            }
            set
            {
                _SerialPort = value;
                OnPropertyChanged("SerialPort");
            }
        }

        #endregion Communication Parameters

        #region Settings

        /// <summary>
        /// Raises no change notification.
        /// </summary>
        public string Server
        {
            get { return _Server; }
            set { _Server = value; }
        }


        public string DeviceTag
        {
            get { return _DeviceTag; }
            set { _DeviceTag = value; OnPropertyChanged("DeviceTag"); }
        }

        public int MasterTypeSelectedIndex
        {
            get
            {
                return this._MasterTypeSelectedIndex;
            }
            set
            {
                this._MasterTypeSelectedIndex = value;
                OnPropertyChanged("MasterTypeSelectedIndex");
            }
        }

        public string PollAddressRange
        {
            get { return _PollAddressRange; }
            set { _PollAddressRange = value; OnPropertyChanged("PollAddressRange"); }
        }


        public string SerialPortName
        {
            get { return _SerialPortName; }
            set
            {
                _SerialPortName = value;
                OnPropertyChanged("SerialPortName");
            }
        }

        public int SerialPortSelectedIndex
        {
            get
            {
                return this._SerialPortSelectedIndex;
            }
            set
            {
                this._SerialPortSelectedIndex = value;
                OnPropertyChanged("SerialPortSelectedIndex");
            }
        }

        public System.Windows.Visibility NotDontKnow
        {
            get
            {
                return this._NotDontKnow;
            }
            set
            {
                this._NotDontKnow = value;
                OnPropertyChanged("NotDontKnow");
            }
        }

        public int BaudRateSelectedIndex
        {
            get
            {
                return this._BaudRateSelectedIndex;
            }
            set
            {
                this._BaudRateSelectedIndex = value;
                OnPropertyChanged("BaudRateSelectedIndex");
            }
        }

        public int ParitySelectedIndex
        {
            get
            {
                return this._ParitySelectedIndex;
            }
            set
            {
                this._ParitySelectedIndex = value;
                OnPropertyChanged("ParitySelectedIndex");
            }
        }

        public int StopBitsSelectedIndex
        {
            get
            {
                return this._StopBitsSelectedIndex;
            }
            set
            {
                this._StopBitsSelectedIndex = value;
                OnPropertyChanged("StopBitsSelectedIndex");
            }
        }

        #endregion Settings

        #region Enable/Disable Properties

        public bool IsProtocolEnable
        {
            get { return _IsProtocolEnable; }
            set
            {
                _IsProtocolEnable = value;
                OnPropertyChanged("IsProtocolEnable");
            }
        }

        public bool IsSerialPortEnable
        {
            get { return _IsSerialPortEnable; }
            set
            {
                _IsSerialPortEnable = value;
                OnPropertyChanged("IsSerialPortEnable");
            }
        }

        public bool IsMasterTypeEnable
        {
            get { return _IsMasterTypeEnable; }
            set
            {
                _IsMasterTypeEnable = value;
                OnPropertyChanged("IsMasterTypeEnable");
            }
        }

        public bool IsBaudRateEnable
        {
            get { return _IsBaudRateEnable; }
            set
            {
                _IsBaudRateEnable = value;
                OnPropertyChanged("IsBaudRateEnable");
            }
        }

        public bool IsParityEnable
        {
            get { return _IsParityEnable; }
            set
            {
                _IsParityEnable = value;
                OnPropertyChanged("IsParityEnable");
            }
        }

        public bool IsStopBitsEnable
        {
            get { return _IsStopBitsEnable; }
            set
            {
                _IsStopBitsEnable = value;
                OnPropertyChanged("IsStopBitsEnable");
            }
        }

        public bool PollAddressRangeEnable
        {
            get { return _PollAddressRangeEnable; }
            set
            {
                _PollAddressRangeEnable = value;
                OnPropertyChanged("PollAddressRangeEnable");
            }
        }

        public bool IsConverterTogglerRTSChecked
        {
            get
            {
                return _IsConverterTogglerRTSChecked;
            }
            set
            {
                _IsConverterTogglerRTSChecked = value;
                OnPropertyChanged("IsConverterTogglerRTSChecked");
            }
        }

        #endregion Enable/Disable Properties

        #region Panels Visibility
        /// <summary>
        /// Get or set the IP Address panel visibility
        /// </summary>

        public System.Windows.Visibility IPAddressVisibility
        {
            get
            {
                return _IPAddressVisibility;
            }
            set
            {
                _IPAddressVisibility = value;
                OnPropertyChanged("IPAddressVisibility");
            }
        }

        /// <summary>
        /// Get or set the Serial Port panel visibility
        /// </summary>
        public System.Windows.Visibility ModbusPortVisibility
        {
            get
            {
                return _ModbusPortVisibility;
            }
            set
            {
                _ModbusPortVisibility = value;
                OnPropertyChanged("ModbusPortVisibility");
            }
        }

        /// <summary>
        /// Get or set the Serial Port panel visibility
        /// </summary>
        public System.Windows.Visibility NotModbusTCPVisibility
        {
            get
            {
                return _NotModbusTCPVisibility;
            }
            set
            {
                _NotModbusTCPVisibility = value;
                OnPropertyChanged("NotModbusTCPVisibility");
            }
        }

        /// <summary>
        /// Get or Set the Master Type panel visibility.
        /// </summary>
        public System.Windows.Visibility MasterTypeVisibility
        {
            get
            {
                return _MasterTypeVisibility;
            }
            set
            {
                _MasterTypeVisibility = value;
                OnPropertyChanged("MasterTypeVisibility");
            }
        }

        #endregion Panels Visibility

        #region Button and other label property
        /// <summary>
        /// Get or set connect button enable
        /// </summary>
        public bool IsConnectButtonEnable
        {
            get { return _IsConnectButtonEnable; }
            set { _IsConnectButtonEnable = value; OnPropertyChanged("IsConnectButtonEnable"); }
        }

        /// <summary>
        /// Get or set cancel button enable property
        /// </summary>
        public bool IsCancelButtonEnabled
        {
            get { return _IsCancelButtonEnabled; }
            set { _IsCancelButtonEnabled = value; OnPropertyChanged("IsCancelButtonEnabled"); }
        }

        public bool IsrbTagEnable
        {
            get { return _IsrbTagEnable; }
            set { _IsrbTagEnable = value; OnPropertyChanged("IsrbTagEnable"); }
        }

        public bool IsrbAddressEnable
        {
            get { return _IsrbAddressEnable; }
            set { _IsrbAddressEnable = value; OnPropertyChanged("IsrbAddressEnable"); }
        }
        #endregion
        #region Poll Tab property

        /// <summary>
        /// Refreshes the public PortStatusList field from PortStatusFinder; SerialPort is not
        /// changed here.
        /// </summary>
        public void UpdatePorts()
        {
            ObservableCollection<ComPortItem> comPortItems = new ObservableCollection<ComPortItem>();
            var provider = new PortStatusFinder();
            provider.GetPortStatus(new OperationContext(), out PortStatusList, _StringProvider);
            if (PortStatusList != null)
            {
                foreach (PortStatus status in PortStatusList)
                {
                    if ((status.Status == PortStatus.Available) || (status.Status == PortStatus.InUseByServer))
                    {
                        comPortItems.Add(new ComPortItem()
                        {
                            Id = status.Name,
                            Name = status.Name,
                            Description = status.FriendlyName
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Control to Select All Devices in the Load Devices puls
        /// </summary>
        public System.Windows.Visibility IsSelectAllDeviceVisibility
        {
            get { return _IsSelectAllDeviceVisibility; }
            set { _IsSelectAllDeviceVisibility = value; OnPropertyChanged("IsSelectAllDeviceVisibility"); }
        }

        /// <summary>
        /// Get or set the select all devices control
        /// </summary>
        public bool IsSelectAllDeviceChecked
        {
            get { return _IsSelectAllDeviceChecked; }
            set { _IsSelectAllDeviceChecked = value; OnPropertyChanged("IsSelectAllDeviceChecked"); }
        }

        /// <summary>
        /// Get or set the poll connect button visibility
        /// </summary>
        public System.Windows.Visibility IsPollConnectButtonVisibility
        {
            get { return _IsPollConnectButtonVisibility; }
            set { _IsPollConnectButtonVisibility = value; OnPropertyChanged("IsPollConnectButtonVisibility"); }
        }

        /// <summary>
        /// Get or set the poll button visibility
        /// </summary>
        public System.Windows.Visibility IsPollButtonVisibility
        {
            get { return _IsPollButtonVisibility; }
            set { _IsPollButtonVisibility = value; OnPropertyChanged("IsPollButtonVisibility"); }
        }

        /// <summary>
        /// Get or Set the Poll Stop Button enable property
        /// </summary>
        public bool IsPollStopButtonEnabled
        {
            get { return _IsPollStopButtonEnabled; }
            set { _IsPollStopButtonEnabled = value; OnPropertyChanged("IsPollStopButtonEnabled"); }
        }

        /// <summary>
        /// Get or Set the Poll button enable property
        /// </summary>
        public bool IsPollButtonEnabled
        {
            get { return _IsPollButtonEnabled; }
            set { _IsPollButtonEnabled = value; OnPropertyChanged("IsPollButtonEnabled"); }
        }

        /// <summary>
        /// Get or set the Devices found in the observable collection
        /// </summary>
        public ObservableCollection<DeviceIdentity> DevicesFound
        {
            get { return _devicesFound; }
            set { _devicesFound = value; OnPropertyChanged("DevicesFound"); }
        }

        /// <summary>
        /// Get or set the visibility of time remaining controls in the view
        /// </summary>
        public System.Windows.Visibility TimeRemainingVisibility
        {
            get { return _TimeRemainingVisibility; }
            set { _TimeRemainingVisibility = value; OnPropertyChanged("TimeRemainingVisibility"); }
        }
        /// <summary>
        /// Get or set the stop button visibility
        /// </summary>
        public System.Windows.Visibility IsPollStopButtonVisibility
        {
            get { return _IsPollStopButtonVisibility; }
            set { _IsPollStopButtonVisibility = value; OnPropertyChanged("IsPollStopButtonVisibility"); }
        }

        #endregion Poll Tab property

        #region Progress States

        /// <summary>
        /// Get or Set whether the poll device controls are enabled
        /// </summary>
        public bool IsPollDeviceFound
        {
            get { return _IsPollDeviceFound; }
            set
            {
                _IsPollDeviceFound = value;
                OnPropertyChanged("IsPollDeviceFound");
            }
        }

        /// <summary>
        /// Get ot Set the Note label text.
        /// </summary>
        public string lblNoteContent
        {
            get { return _lblNoteContent; }
            set { _lblNoteContent = value; OnPropertyChanged("lblNoteContent"); }
        }


        /// <summary>
        /// Get or set the time remaining status
        /// </summary>
        public string ConnectionTimeRemainingInfo
        {
            get { return _ConnectionTimeRemainingInfo; }
            set { _ConnectionTimeRemainingInfo = value; OnPropertyChanged("ConnectionTimeRemainingInfo"); }
        }


        /// <summary>
        /// Get or set the time remaining status
        /// </summary>
        public string ConnectionTimeRemaining
        {
            get { return _ConnectionTimeRemaining; }
            set { _ConnectionTimeRemaining = value; OnPropertyChanged("ConnectionTimeRemaining"); }
        }

        /// <summary>
        /// Get or set the poll time remaining status
        /// </summary>
        public string PollTimeRemainingInfo
        {
            get { return _PollTimeRemainingInfo; }
            set { _PollTimeRemainingInfo = value; OnPropertyChanged("PollTimeRemainingInfo"); }
        }

        /// <summary>
        /// Get or Set the Connection Progress bar value
        /// </summary>
        public int ConnectionProgressBarValue
        {
            get
            {
                return _ConnectionProgressBarValue;
            }
            set
            {
                _ConnectionProgressBarValue = value;
                OnPropertyChanged("ConnectionProgressBarValue");
            }
        }

        /// <summary>
        /// Get or Set the Connection Progress bar MaximumValue
        /// </summary>
        public double ConnectionProgressBarMaxValue
        {
            get
            {
                return _ConnectionProgressBarMaxValue;
            }
            set
            {
                _ConnectionProgressBarMaxValue = value;
                OnPropertyChanged("ConnectionProgressBarMaxValue");
            }
        }


        /// <summary>
        /// Get or Set the Poll Progress bar value
        /// </summary>
        public int PollProgressBarValue
        {
            get
            {
                return _PollProgressBarValue;
            }
            set
            {
                _PollProgressBarValue = value;
                OnPropertyChanged("PollProgressBarValue");
            }
        }

        /// <summary>
        /// Get or Set the Poll Progress bar MaximumValue
        /// </summary>
        public double PollProgressBarMaxValue
        {
            get
            {
                return _PollProgressBarMaxValue;
            }
            set
            {
                _PollProgressBarMaxValue = value;
                OnPropertyChanged("PollProgressBarMaxValue");
            }
        }
        #endregion  Progress States

        #region Poll

        /// <summary>
        /// Get or Set the property for SelectedPort
        /// </summary>
        public string SelectedPort
        {
            get
            {
                return _selectedPort;
            }
            set
            {
                _selectedPort = value;
                OnPropertyChanged("SelectedPort");
            }
        }

        /// <summary>
        /// Get or Set the Poll Time Remaining
        /// </summary>
        public string PollTimeRemaining { get { return _PollTimeRemaining; } set { _PollTimeRemaining = value; OnPropertyChanged("PollTimeRemaining"); } }

        /// <summary>
        ///  Device Poll Progress Occurs
        /// </summary>
        /// <param name="sender">The Object for Firing Event</param>
        /// <param name="args">The Events Arguments</param>
        private void _connectionService_DevicePollInProgress(object sender, DevicePollEventArgs args)
        {
            // A null args still marks polling as running. Only a non-empty device list replaces
            // PolledDevices, so a progress report with no devices keeps the earlier list.
            if (args != null)
            {
                // Set the poll progress bar level
                PollProgress = args.Progress;

                // Set the device currently being polled
                CurrentPollDevice = args.CurrentPollDevice;

                // Collect all of the devices found so far
                if (args.DeviceList != null && args.DeviceList.Count > 0)
                {
                    // Add new devices to the polled list
                    if (args.DeviceList != null)
                        PolledDevices = args.DeviceList;
                }

                // TimeRemaining is nullable and in milliseconds; when it is absent, the last text
                // stays.
                if (args.TimeRemaining != null)
                    PollTimeRemaining = GetFormatedTimeRemaining(args.TimeRemaining.Value);

            }

            // Set after every progress report, whatever args held.
            IsPollInProgress = true;
        }

        /// <summary>
        /// Get the Poll Remmaining Time
        /// </summary>
        /// <param name="milliSeconds">Time in Milliseconds</param>
        /// <returns>Formated Time Remaining</returns>
        public string GetFormatedTimeRemaining(int milliSeconds)
        {
            // Takes milliseconds and uses only the minute and second parts, so hours are dropped:
            // 3,700,000 ms (1 h 1 min 40 s) reads as 1 minute 40 seconds. 90,000 ms gives the
            // RemainingTime text formatted with 1 and 30, 120,000 ms gives "2 minutes", 45,000 ms
            // gives "45 seconds", and under 1000 ms gives an empty string.
            TimeSpan spanPollTimeRemaining = TimeSpan.FromMilliseconds(milliSeconds);

            if (spanPollTimeRemaining.Minutes > 0)
            {
                if (spanPollTimeRemaining.Seconds > 0)
                {
                    string displayLabel = _StringProvider.GetString("RemainingTime");
                    displayLabel = string.Format(displayLabel, spanPollTimeRemaining.Minutes, spanPollTimeRemaining.Seconds);
                    return displayLabel;
                }
                else
                {
                    return spanPollTimeRemaining.Minutes.ToString() + " " + _StringProvider.GetString("minutes");
                }
            }
            else if (spanPollTimeRemaining.Seconds > 0)
            {
                return spanPollTimeRemaining.Seconds.ToString() + " " + _StringProvider.GetString("seconds");
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Get or Set the PolledDevices
        /// </summary>
        public DeviceIdentifierList PolledDevices
        {
            get
            {
                return _PolledDevices;
            }
            set
            {
                _PolledDevices = value;
                OnPropertyChanged("PolledDevices");
            }
        }


        /// <summary>
        /// Device Poll Completed 
        /// </summary>
        /// <param name="sender">The Object Firing this Events</param>
        /// <param name="args">The Event Argument</param>
        private void _connectionService_DevicePollCompleted(object sender, DevicePollEventArgs args)
        {
            // On completion the finder's whole list replaces PolledDevices, even when empty. The
            // handlers are then removed and the finder dropped, so the next StartPolling creates a
            // new one.
            IsPollInProgress = false;
            CurrentPollDevice = "";

            if (args != null)
            {
                // Collect all of the devices found
                if (args.DeviceList != null)
                    PolledDevices = args.DeviceList;
            }


            if (finder != null)
            {
                finder.DevicePollCompleted -= new DevicePollDelegate(_connectionService_DevicePollCompleted);
                finder.DevicePollInProgress -= new DevicePollDelegate(_connectionService_DevicePollInProgress);
                finder = null;
            }
        }

        #region Globalizing Variables

        /// <summary>
        /// Current DeviceFinder; it is non-null from StartPolling until its completion event.
        /// </summary>
        DeviceFinder finder = null;
        int count = 0;
        /// <summary>
        /// Normalized range that ValidatePollRangeValue writes on each StartPolling. When empty,
        /// GetParameters falls back to 0-15 for HART and 1-247 otherwise.
        /// </summary>
        string addressRange = string.Empty;
        string _PollTimeRemaining;
        DeviceIdentifierList _PolledDevices;

        /// <summary>
        /// Compose the equipment string for the polled data
        /// </summary>
        /// <returns>Composed polled connection string.</returns>

        #endregion Globalizing Variables
        public List<string> ComposeConnectionString()
        {
            // Builds every combination of the chosen settings, expanding each DontKnow choice into
            // all real values of that list. DontKnow for baud, parity and stop bits gives 6 × 3 ×
            // 2 = 36 strings; fixed choices give one.
            List<string> connectionStrings = new List<string>();

            string protocol = ProtocolSelectedIndex.ToString();
            List<UpdateData> connectionProtocol = new List<UpdateData>();
            // The Protocol list has Ids 0–4, so PROTOCOL_DontKnow finds no entry and the method
            // returns an empty list.
            UpdateData sProtocol = FindByName(Protocol, protocol);
            if (sProtocol != null)
                connectionProtocol.Add(sProtocol);


            List<UpdateData> lstBaudRate = new List<UpdateData>();
            UpdateData baudRate = BaudRate[_BaudRateSelectedIndex];
            if (baudRate.Id == "DontKnow")
            {
                foreach (UpdateData baud in BaudRate)
                    if (baud.Id != "DontKnow")
                        lstBaudRate.Add(baud);
            }
            else
                lstBaudRate.Add(baudRate);

            List<UpdateData> lstParity = new List<UpdateData>();
            UpdateData parity = Parity[_ParitySelectedIndex];
            if (parity.Id == "DontKnow")
            {
                foreach (UpdateData p in Parity)
                    if (p.Id != "DontKnow")
                        lstParity.Add(p);
            }
            else
                lstParity.Add(parity);

            List<UpdateData> stopBits = new List<UpdateData>();
            UpdateData stopBit = StopBits[StopBitsSelectedIndex];
            if (stopBit.Id == "DontKnow")
            {
                foreach (UpdateData stop in StopBits)
                    if (stop.Id != "DontKnow")
                        stopBits.Add(stop);
            }
            else
                stopBits.Add(stopBit);

            // Parameter sets are kept on a stack. Each loop level pushes its set, the innermost
            // level joins the whole stack into one string, and each level pops its own set on
            // leaving, so at the join the stack holds exactly one set per level.
            Stack<NamedProperties> parameterString = new Stack<NamedProperties>();

            foreach (UpdateData prot in connectionProtocol)
            {
                int protocolIndex = Convert.ToInt32(prot.Id);
                NamedProperties protocolParams = new NamedProperties();

                switch (protocolIndex)
                {
                    case PROTOCOL_MODBUS_RTU:
                    case PROTOCOL_MODBUS_ASCII:
                    case PROTOCOL_SERVICE_PORT:

                        protocolParams["ADDRESS"] = Address;
                        protocolParams["PORT"] = _SerialPortName;
                        if (protocolIndex == PROTOCOL_MODBUS_RTU || protocolIndex == PROTOCOL_SERVICE_PORT)
                            protocolParams["CONNECTION_TYPE"] = "galravio.modbus.serial.rtu";
                        else if (protocolIndex == PROTOCOL_MODBUS_ASCII)
                            protocolParams["CONNECTION_TYPE"] = "galravio.modbus.serial.ascii";

                        break;

                    case PROTOCOL_HART_RS485:
                    case PROTOCOL_HART_BELL202:

                        if (IsTagChecked == true)
                        {
                            protocolParams["ADDRESS"] = "0-15";
                            protocolParams["DEVICE_TAG"] = _DeviceTag;
                        }
                        else
                            protocolParams["ADDRESS"] = Address;

                        protocolParams["PORT"] = _SerialPortName;
                        protocolParams["CONNECTION_TYPE"] = "galravio.hart.serial.bel202";

                        // Unlike PrepareConnectionString, this method sends parity and stop bits
                        // as list Ids, not positions.
                        protocolParams["TOGGLES_RTS"] = _IsConverterTogglerRTSChecked == true ? "true" : "false";
                        protocolParams["MASTER_TYPE"] = _MasterTypeSelectedIndex.ToString();
                        break;
                }

                parameterString.Push(protocolParams);

                foreach (UpdateData baud in lstBaudRate)
                {

                    NamedProperties baudRateString = new NamedProperties();
                    baudRateString["BAUDRATE"] = baud.Id;

                    parameterString.Push(baudRateString);
                    foreach (UpdateData parit in lstParity)
                    {
                        NamedProperties parityString = new NamedProperties();
                        parityString["PARITY"] = parit.Id;

                        parameterString.Push(parityString);

                        foreach (UpdateData stopBit1 in stopBits)
                        {
                            NamedProperties stopBitsString = new NamedProperties();
                            stopBitsString["STOP_BITS"] = stopBit1.Id;

                            parameterString.Push(stopBitsString);

                            string mixedConnectionString = "";
                            // A Stack enumerates from top to bottom, so each string starts with
                            // STOP_BITS and ends with the protocol set; each set's text comes from
                            // NamedProperties.ToString.
                            foreach (NamedProperties strings in parameterString)
                                mixedConnectionString += strings.ToString();
                            connectionStrings.Add(mixedConnectionString);
                            parameterString.Pop();
                        }
                        parameterString.Pop();
                    }
                    parameterString.Pop();
                }
                parameterString.Pop();
            }

            return connectionStrings;
        }

        /// <summary>
        /// Find By Name from the list
        /// </summary>
        /// <param name="collection">To Find the Data</param>
        /// <param name="name">Name to Compare</param>
        /// <returns></returns>
        public UpdateData FindByName(ObservableCollection<UpdateData> collection, string name)
        {
            // Matches on Id, not on the display Name; returns the first match, or null if there is
            // none.
            foreach (UpdateData c in collection)
                if (c.Id == name)
                    return c;

            return null;
        }

        /// <summary>
        /// Stop Polling.
        /// </summary>
        private void StopPolling()
        {
            try
            {
                // Only raises the finder's stop flag. The handlers stay attached until the finder
                // reports completion, which then removes them.
                if (finder != null)
                    finder.IsStopPolling = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Start Polling: the finder polls the selected port over the address range (the protocol's own range when
        /// PollAddressRange is blank or does not read as a range) and reports through the two poll handlers above.
        /// </summary>
        private void StartPolling()
        {
            // Rewrites the addressRange field from PollAddressRange. An invalid range leaves it
            // empty, so the protocol's full range is polled instead.
            ValidatePollRangeValue(ref addressRange);
            IsPollInProgress = true;
            // A previous finder is stopped and its handlers detached before a new finder replaces it.
            if (finder != null)
            {
                finder.IsStopPolling = true;
                finder.DevicePollCompleted -= new DevicePollDelegate(_connectionService_DevicePollCompleted);
                finder.DevicePollInProgress -= new DevicePollDelegate(_connectionService_DevicePollInProgress);
            }
            finder = new DeviceFinder(_container);
            finder.DevicePollInProgress += new DevicePollDelegate(_connectionService_DevicePollInProgress);
            finder.DevicePollCompleted += new DevicePollDelegate(_connectionService_DevicePollCompleted);
            // The parameter text starts empty, and GetParameters builds all of it.
            finder.PollDevice(_Server, GetParameters(string.Empty));
        }

        /// <summary>
        /// Get the Polling Parameters
        /// </summary>
        /// <returns>Return the Valid Parameter String</returns>
        private string GetParameters(string pollParameters)
        {
            // For Modbus RTU at 9600 with no range, the result is CONNECTION_TYPE set to the RTU
            // type, then ;ADDRESS_SET=1-247, ;PORT= with the port name, and
            // ;BAUDRATE=9600;STOP_BITS=0;PARITY=0;MASTER_TYPE=0;TOGGLES_RTS=false.
            int protocolIndex = ProtocolSelectedIndex;
            if (protocolIndex == PROTOCOL_MODBUS_RTU || protocolIndex == PROTOCOL_SERVICE_PORT)
                pollParameters += "CONNECTION_TYPE=galravio.modbus.serial.rtu";
            if (protocolIndex == PROTOCOL_MODBUS_ASCII)
                pollParameters += "CONNECTION_TYPE=galravio.modbus.serial.ascii";
            if (protocolIndex == PROTOCOL_HART_RS485 || protocolIndex == PROTOCOL_HART_BELL202)
                pollParameters += "CONNECTION_TYPE=galravio.hart.serial.bel202";

            if (protocolIndex == PROTOCOL_HART_RS485 || protocolIndex == PROTOCOL_HART_BELL202)
                pollParameters += string.Format(";{0}={1}", "ADDRESS_SET", string.IsNullOrEmpty(addressRange) ? "0-15" : addressRange);
            else
                pollParameters += string.Format(";{0}={1}", "ADDRESS_SET", string.IsNullOrEmpty(addressRange) ? "1-247" : addressRange);

            pollParameters += ";PORT=" + _SerialPortName;

            string baudRate = string.Empty;
            pollParameters += ";BAUDRATE=";
            // The service port always polls at 38400, whatever position is selected.
            if (ProtocolSelectedIndex == PROTOCOL_SERVICE_PORT)
                baudRate = "38400";
            else
                baudRate = _BaudRate[_BaudRateSelectedIndex].Id;
            pollParameters += baudRate;

            // STOP_BITS and PARITY are list positions, as in PrepareConnectionString.
            pollParameters += ";STOP_BITS=" + _StopBitsSelectedIndex.ToString();
            pollParameters += ";PARITY=" + _ParitySelectedIndex.ToString();

            // Only Modbus ASCII leaves out MASTER_TYPE and TOGGLES_RTS; Modbus RTU and the service
            // port include them. MASTER_TYPE is also left out when DontKnow (position 2) is
            // chosen.
            if (protocolIndex != PROTOCOL_MODBUS_ASCII)
            {
                if (_MasterTypeSelectedIndex == 0)
                    pollParameters += ";MASTER_TYPE=0";
                else if (_MasterTypeSelectedIndex == 1)
                    pollParameters += ";MASTER_TYPE=1";

                if (_IsConverterTogglerRTSChecked)
                    pollParameters += ";TOGGLES_RTS=true";
                else
                    pollParameters += ";TOGGLES_RTS=false";
            }

            return pollParameters;
        }

        /// <summary>
        /// Remove All Polled Devices
        /// </summary>
        public void RemoveAllPolledDevices()
        {
            // The change is raised even when the collection is null.
            if (this._devicesFound != null)
                this._devicesFound.Clear();
            OnPropertyChanged("DevicesFound");

        }

        /// <summary>
        /// Polling Stoped State .
        /// </summary>
        public void PollingStoped()
        {
            // Restores the idle poll state: poll button back, stop button hidden, controls
            // re-enabled and protocol rules applied again. When nothing was found, the result
            // controls are Hidden rather than Collapsed, so they keep their layout space.
            IsPollButtonVisibility = System.Windows.Visibility.Visible;
            IsPollStopButtonEnabled = false;
            IsPollStopButtonVisibility = System.Windows.Visibility.Collapsed;

            ShowPollControls(_devicesFound.Count > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden);
            IsPollButtonEnabled = true;
            EnableControls(true);
            SelectedProtocol();
        }

        #endregion Poll

        /// <summary>
        /// Set the Server URL.
        /// </summary>
        /// <param name="url">The Server URL</param>
        public void SetServerUrl(string url)
        {
        }

        /// <summary>
        /// Convert the Connection Strinb into Local String
        /// </summary>
        /// <param name="connectionParameters"> Connection Parameters</param>
        public void SetConnectionParameters(string connectionParameters)
        {
            LoadSettings();
        }

        /// <summary>
        /// Connect Via Polling
        /// </summary>
        public void PollConnectClick()
        {
            // Nothing happens without a selection.
            if (_SelectedDevices == null || _SelectedDevices.Count < 1)
                return;

            // With an empty result list, the result controls are collapsed before connecting.
            if (_devicesFound.Count == 0)
                ShowPollControls(System.Windows.Visibility.Collapsed);

            ConnectViaPolling();
        }

        /// <summary>
        /// Polling Click.
        /// </summary>
        public void PollClick()
        {
            // Starts a poll. Buttons and inputs stay locked until PollStopClick or PollingStoped
            // re-enables them.
            _isDeviceConnected = false;

            IsPollButtonEnabled = false;
            IsPollStopButtonEnabled = true;
            IsPollStopButtonVisibility = System.Windows.Visibility.Visible;
            EnableControls(false);
            IsSelectAllDeviceChecked = false;
            StartPolling();

        }

        /// <summary>
        /// Polling Stop Click.
        /// </summary>
        public void PollStopClick()
        {
            // Asks the finder to stop and unlocks the inputs. SelectedProtocol then sets the poll
            // button's enabled state for the current protocol.
            EnableControls(true);
            StopPolling();
            IsPollButtonVisibility = System.Windows.Visibility.Visible;
            IsPollStopButtonEnabled = false;
            IsPollStopButtonVisibility = System.Windows.Visibility.Collapsed;
            SelectedProtocol();
        }

        /// <summary>
        /// Enable Controls.
        /// </summary>
        /// <param name="bEnable">True to Enable; False to Disable</param>
        public void EnableControls(bool bEnable)
        {
            try
            {
                IsMasterTypeEnable = bEnable;

                IsConnectButtonEnable = bEnable;
                PollAddressRangeEnable = bEnable;
                // The tag choice is offered only for the two HART protocols, and the address
                // choice is never offered for the service port, whatever bEnable is.
                IsrbTagEnable = (ProtocolSelectedIndex == PROTOCOL_HART_RS485 || ProtocolSelectedIndex == PROTOCOL_HART_BELL202) ? bEnable : false;

                IsrbAddressEnable = (ProtocolSelectedIndex != PROTOCOL_SERVICE_PORT) ? bEnable : false;

                IsProtocolEnable = bEnable;
                IsSerialPortEnable = bEnable;
                // The service port and PROTOCOL_HART_BELL202 have fixed baud, parity and stop
                // bits, so those inputs stay disabled even when enabling.
                IsBaudRateEnable = (ProtocolSelectedIndex == PROTOCOL_SERVICE_PORT || ProtocolSelectedIndex == PROTOCOL_HART_BELL202) ? false : bEnable;
                IsParityEnable = (ProtocolSelectedIndex == PROTOCOL_SERVICE_PORT || ProtocolSelectedIndex == PROTOCOL_HART_BELL202) ? false : bEnable;
                IsStopBitsEnable = (ProtocolSelectedIndex == PROTOCOL_SERVICE_PORT || ProtocolSelectedIndex == PROTOCOL_HART_BELL202) ? false : bEnable;
            }
            catch (Exception ex)
            {
                // Only the message is logged, and no exception leaves this method.
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Validate the Poll Range Values
        /// </summary>
        /// <param name="addressRange">Device Address Range to Poll</param>
        /// <returns>True if Valid; Otherwise False</returns>
        private bool ValidatePollRangeValue(ref string addressRange)
        {
            // Parses PollAddressRange into "low-high" in addressRange: "5" gives "0-5", and "10 -
            // 20" gives "10-20". It returns false and leaves addressRange empty for "0", for a
            // reversed range such as "20-10", or for any non-numeric part. Blank input, or input
            // with three or more parts, returns true with addressRange empty.
            bool valid_Status = true;
            addressRange = string.Empty;
            try
            {
                if (string.IsNullOrWhiteSpace(PollAddressRange))
                    return valid_Status;

                int[] rangeValues = PollAddressRange.Split('-')
                                                    .Select(p => p.Trim())
                                                    .Select(x => int.Parse(x))
                                                    .ToArray();

                if (rangeValues.Count() == 1)
                {
                    if (rangeValues[0] == 0)
                        throw new System.Exception("Input string was not in a correct format.");

                    // A single number N means 0 to N, for both HART and Modbus.
                    addressRange = string.Format("0-{0}", rangeValues[0]);
                }
                else if (rangeValues.Count() == 2)
                {
                    if (rangeValues[0] > rangeValues[1])
                        throw new System.Exception("Input string was not in a correct format.");

                    addressRange = string.Format("{0}-{1}", rangeValues[0], rangeValues[1]);
                }

            }
            catch (Exception)
            {
                valid_Status = false;
            }

            return valid_Status;
        }

        /// <summary>
        /// Connect to the devices selected from the poll result
        /// </summary>
        private void ConnectViaPolling()
        {
            // Rebuilt on each call with one string per selected device. The time controls are then
            // shown and the inputs locked while connecting.
            _connectionStrings = new List<string>();
            foreach (DeviceIdentity device in _SelectedDevices)
                _connectionStrings.Add(device.ToString());

            TimeRemainingControlsVisible(System.Windows.Visibility.Visible);
            EnableControls(false);
            IsPollButtonEnabled = false;
        }

        /// <summary>
        /// Show Poll Controls
        /// </summary>
        /// <param name="bShow">The Visibility of the Control</param>
        private void ShowPollControls(System.Windows.Visibility bShow)
        {
            IsPollConnectButtonVisibility = bShow;
            IsSelectAllDeviceVisibility = bShow;
        }
        /// <summary>
        /// Get or Set the Time Remaining Control Visibility
        /// </summary>
        /// <param name="status">The Visibility</param>
        public void TimeRemainingControlsVisible(System.Windows.Visibility status)
        {
            // Resets the time display for a new run: the label goes back to
            // CalculatingTimeRemaining, and the bar and _estimatedTime go to 0, so the next
            // SetEstimatedTime starts a fresh maximum.
            TimeRemainingVisibility = status;
            ConnectionTimeRemainingInfo = _StringProvider.GetString("CalculatingTimeRemaining");
            ConnectionProgressBarValue = 0;
            _estimatedTime = 0;
        }

        /// <summary>
        /// Set the Estimated Time for Connection and Poll Connection.
        /// </summary>
        /// <param name="progressBarType"></param>
        /// <param name="estimatedTime">The Estimated Time.</param>
        public void SetEstimatedTime(string estimatedTime, int progressBarType)
        {
            // Trace with progressBarType 1 after a reset: "20" shows 20 seconds, sets the maximum
            // and _estimatedTime to 20, and sets the bar to 20 − 20 = 0. A later "15" shows 15
            // seconds, sets the maximum to 15 and the bar to 20 − 15 = 5.
            bool isProgressBarMaxValueSet = false;
            bool isTimeRemainingLabelSet = false;

            string timeRemainingLabel = string.Empty;
            double progressBarMaxValue = 0;

            if (Convert.ToDouble(estimatedTime) > 0)
            {
                timeRemainingLabel = _StringProvider.GetString("TimeRemaining") + "  " + (TimeConversion(Convert.ToDouble(estimatedTime)));
                isTimeRemainingLabelSet = true;

                progressBarMaxValue = Convert.ToDouble(estimatedTime);
                isProgressBarMaxValueSet = true;
            }
            // The estimate is rounded to an int before the comparison; for example "2.5" gives 2,
            // because Convert.ToInt32 rounds halves to even.
            int timeRemainingInMillisecond = Convert.ToInt32(Convert.ToDouble(estimatedTime));
            if (_estimatedTime < timeRemainingInMillisecond)
            {
                _estimatedTime = timeRemainingInMillisecond;
                progressBarMaxValue = _estimatedTime;
                isProgressBarMaxValueSet = true;
            }

            // Now holds the elapsed time: the largest estimate seen minus the current one.
            timeRemainingInMillisecond = _estimatedTime - timeRemainingInMillisecond;

            // Once a device is connected, the ScreenLoading text replaces the time text.
            if (_isDeviceConnected)
            {
                timeRemainingLabel = _StringProvider.GetString("ScreenLoading");
                isTimeRemainingLabelSet = true;
            }

            // Each flag bit selects one bar, so PROGRESSBAR_BOTH (3) updates both bars with the
            // same values.
            if ((progressBarType & PROGRESSBAR_CONNECT) == PROGRESSBAR_CONNECT)
            {
                if (isProgressBarMaxValueSet)
                    ConnectionProgressBarMaxValue = progressBarMaxValue;
                if (isTimeRemainingLabelSet)
                    ConnectionTimeRemainingInfo = timeRemainingLabel;

                ConnectionProgressBarValue = timeRemainingInMillisecond;
            }
            if ((progressBarType & PROGRESSBAR_POLL) == PROGRESSBAR_POLL)
            {
                if (isProgressBarMaxValueSet)
                    PollProgressBarMaxValue = progressBarMaxValue;
                if (isTimeRemainingLabelSet)
                    PollTimeRemainingInfo = timeRemainingLabel;

                PollProgressBarValue = timeRemainingInMillisecond;
            }
        }

        /// <summary>
        /// Convert Second to Minutes.
        /// </summary>
        /// <param name="pollTimeRemaining">Time in Seconds</param>
        /// <returns>Time Remaining</returns>
        public string TimeConversion(double pollTimeRemaining)
        {
            // Takes seconds and, like GetFormatedTimeRemaining, drops hours. 75 gives the
            // RemainingTime text formatted with 1 and 15, 120 gives "2 minutes", 45 gives "45
            // seconds", and 0 gives an empty string.
            TimeSpan spanPollTimeRemaining = TimeSpan.FromSeconds(pollTimeRemaining);

            if (spanPollTimeRemaining.Minutes > 0)
            {
                if (spanPollTimeRemaining.Seconds > 0)
                {
                    string displayLabel = _StringProvider.GetString("RemainingTime");
                    displayLabel = string.Format(displayLabel, spanPollTimeRemaining.Minutes, spanPollTimeRemaining.Seconds);
                    return displayLabel;
                }
                else
                {
                    return spanPollTimeRemaining.Minutes.ToString() + " " + _StringProvider.GetString("minutes");
                }
            }
            else if (spanPollTimeRemaining.Seconds > 0)
            {
                return spanPollTimeRemaining.Seconds.ToString() + " " + _StringProvider.GetString("seconds");
            }
            else if (spanPollTimeRemaining.Minutes == 0)
            {
                return string.Empty;
            }
            else
            {
                // Reached only for a negative span of at least a minute.
                return spanPollTimeRemaining.Minutes.ToString() + " " + _StringProvider.GetString("milliseconds");
            }
        }

        /// <summary>
        /// Enable Connection and Poll Button
        /// </summary>
        private void EnableConnection_PollButton()
        {
        }

        /// <summary>
        /// Set Connection Buton Enable Property
        /// </summary>
        private void HandleMultiConnection()
        {
            // Only ever enables. Nothing here disables Connect or Poll, neither changes while a
            // connection is running, and Poll is never enabled here for the service port.
            if (!_connectionIsInProgress)
                IsConnectButtonEnable = true;

            if (ProtocolSelectedIndex != PROTOCOL_SERVICE_PORT && !_connectionIsInProgress)
                IsPollButtonEnabled = true;
        }

        /// <summary>
        /// On License Validated.
        /// </summary>
        /// <param name="validate">The Device Status</param>
        private void OnLicenseValidated(string validate)
        {
            EnableConnection_PollButton();
        }

        /// <summary>
        /// On Device Disconnected Event
        /// </summary>
        /// <param name="device">Device object</param>
        public void OnDeviceDisconnected(ClientNDDADevice device)
        {
            // After a disconnect, the dialog can connect again.
            IsCancelButtonEnabled = false;
            IsConnectButtonEnable = true;
        }

        public void OnCultureChanged(string culture)
        {
            
        }

        internal void SetSelectedDevices(List<DeviceIdentity> deviceList)
        {
        }

        #region GlobalVariables

        /// <summary>
        /// Win32 imports for opening a file or device handle, reading the last error and closing
        /// the handle.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern IntPtr CreateFile(string filename, uint access, uint sharemode, uint security_attributes, uint creation, uint flags, uint template);
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern int GetLastError();
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool CloseHandle(IntPtr handle);



        /// <summary>
        /// Win32 profile-string imports for reading and writing INI-format files.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// A single logger shared by all instances of the class; EnableControls writes to it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(DeviceCommunicationViewModel));

        /// <summary>
        /// Set by CalculteDeviceConnectionTime to the bar maximum divided by the divisor for the
        /// rate.
        /// </summary>
        private double _DecrementingTime;

        private INetworkChannel _serverConnection;

        /// <summary>
        /// DeviceNotConnected reads this connection's diagnostics through GetErrors.
        /// </summary>
        private IDataSourceConnector _deviceConnection;

        private IConnectionService _connectionService;

        private bool _IsDeviceNotConnectedMsg;
        #endregion
    }
}
