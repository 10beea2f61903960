/*
 * Holds a user's choices for connecting to a field device over serial Modbus, HART or, for one
 * product type, Modbus TCP, and exposes them as bindable selections that raise PropertyChanged.
 * Initialize builds the option lists, scans serial ports, applies service-port defaults and then
 * overlays saved values through LoadSettings. Assigning ConnectionType resets baud rate, parity,
 * stop bits, address and polling range, and sets which of them the user may edit.
 * PhysicalConnectDevice and PollDevice turn the current selections into a NamedProperties key set
 * for the base class's connect and poll paths. ConnectPolledDevices drives a DeviceConnector over
 * a list of connection strings and mirrors its progress events until it completes or
 * StopPollConnect ends it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Windows;
using Unity;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Client.Connection;
using ProLink.Core.Util;
using ProLink.Controls;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using log4net;


namespace Connection.ConnectionViews.ConnectionModels
{
    /// <summary>
    /// Each selection property holds an entry taken from one of the SelectionModelCollection lists
    /// built in Initialize. Its Name is the key used for collection lookups, for switches and for
    /// saved settings, and its Value is what goes into the connection parameters.
    /// </summary>
    public class DeviceConnectionViewModel : DeviceConnectionModel
    {
        /// <summary>
        /// Backing fields for the bindable properties below. Each setter stores the new value and
        /// raises PropertyChanged with the property's name, without first checking whether the
        /// value changed.
        /// </summary>
        private SelectionModel _ConnectionType;
        private SelectionModel _BaudRate;
        private SelectionModel _Port;
        private SelectionModel _Parity;
        private SelectionModel _StopBits;
        private SelectionModel _MasterType;
        private string _SelectedPortText;
        private bool _IsBaudRateEnabled;
        private bool _IsParityEnabled;
        private bool _IsStopBitsEnabled;
        private int _Address;
        private bool _IsConnectViaTag;
        private string _PollAddressRange;
        private bool _IsAddressChecked;
        private bool _IsToggleRTS;
        private bool _IsConnectEnabled;

        /// <summary>
        /// Poll-connect state, written by ConnectPolledDevices, StopPollConnect and the
        /// DeviceConnector event handlers.
        /// </summary>
        private bool _PollConnectionInProgress;
        private bool _PollDeviceConnectionInProgress;
        private string _PolledDeviceConnectTimeRemaining;
        private int _PolledDeviceConnectProgress;
        private int _PollDeviceProgress;
        /// <summary>
        /// Non-null only from ConnectPolledDevices until the completion handler or StopPollConnect
        /// clears it. Its two event handlers stay attached while it is set.
        /// </summary>
        private DeviceConnector _PollDeviceConnector;
        private bool _IsConnectViaAddress = true;
        /// <summary>
        /// Slave address sent as ADDRESS on a Modbus TCP connect and as ADDRESS_SET on a Modbus TCP
        /// poll.
        /// </summary>
        private int _ModbusAddress = 1;
        private string _IPAddress = @"192.168.1.103";
        /// <summary>
        /// 502 is the registered Modbus TCP port.
        /// </summary>
        private int _IPPort = 502;
        /// <summary>
        /// Both ends of the TCP poll range start out equal, so a poll covers a single host until
        /// one end is edited.
        /// </summary>
        private string _StartIPAddress = @"1.1.1.1";
        private string _EndIPAddress = @"1.1.1.1";
        private string _DeviceTag = string.Empty;
        private bool _IsToggleRTSEnabled = true;

        /// <summary>
        /// Logger
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(DeviceConnectionViewModel));

        /// <summary>
        /// PolledDeviceCollection is created before Initialize runs, so it already exists when
        /// LoadSettings and the connection-type defaults raise property notifications.
        /// </summary>
        public DeviceConnectionViewModel(IUnityContainer unityContainer)
            : base(unityContainer)
        {
            PolledDeviceCollection = new ObservableCollection<DeviceIdentity>();
            Initialize();
        }

        /// <summary>
        /// The collection is observable, so bound lists update as items are added or removed. The
        /// shown code assigns it only in the constructor.
        /// </summary>
        public ObservableCollection<DeviceIdentity> PolledDeviceCollection
        {
            get;
            private set;
        }

        /// <summary>
        /// Each of these lists is built once in Initialize and is indexed by entry Name, for
        /// example BaudRateCollection["38400"].
        /// </summary>
        public SelectionModelCollection BaudRateCollection { get; private set; }
        public SelectionModelCollection ParityCollection { get; private set; }
        public SelectionModelCollection StopBitsCollection { get; private set; }
        public SelectionModelCollection MasterTypeCollection { get; private set; }
        public SelectionModelCollection PortCollection { get; private set; }

        #region Properties

        /// <summary>
        /// The setter raises its own notification and then applies that protocol's defaults, which
        /// overwrite BaudRate, Parity, StopBits and related fields. Any of those values meant to
        /// survive must therefore be assigned after ConnectionType. The value must not be null,
        /// because OnConnectionTypeChanged reads its Name.
        /// </summary>
        public SelectionModel ConnectionType
        {
            get
            {
                return _ConnectionType;
            }
            set
            {
                _ConnectionType = value;
                OnPropertyChanged("ConnectionType");
                OnConnectionTypeChanged(_ConnectionType);
            }
        }
        public SelectionModel BaudRate
        {
            get
            {
                return _BaudRate;
            }
            set
            {
                _BaudRate = value;
                OnPropertyChanged("BaudRate");
                OnBaudRateChanged(_BaudRate);
            }
        }

        private void OnBaudRateChanged(SelectionModel _BaudRate)
        {
        }

        /// <summary>
        /// Only the Name of Port is saved and restored. The connect and poll parameters take their
        /// PORT entry from SelectedPortText instead.
        /// </summary>
        public SelectionModel Port
        {
            get
            {
                return _Port;
            }
            set
            {
                _Port = value;
                OnPropertyChanged("Port");
                OnPortChanged(_Port);
            }
        }

        private void OnPortChanged(SelectionModel port)
        {
        }

        public SelectionModel Parity
        {
            get
            {
                return _Parity;
            }
            set
            {
                _Parity = value;
                OnPropertyChanged("Parity");
                OnParityChanged(_Parity);
            }
        }

        private void OnParityChanged(SelectionModel parity)
        {
        }

        public SelectionModel StopBits
        {
            get
            {
                return _StopBits;
            }
            set
            {
                _StopBits = value;
                OnPropertyChanged("StopBits");
                OnStopBitsChanged(_StopBits);
            }
        }
        private void OnStopBitsChanged(SelectionModel stopBits)
        {
        }

        /// <summary>
        /// Read only for the two HART connection types, where its Value is sent as MASTER_TYPE.
        /// </summary>
        public SelectionModel MasterType
        {
            get
            {
                return _MasterType;
            }
            set
            {
                _MasterType = value;
                OnPropertyChanged("MasterType");
                OnStopMasterType(_MasterType);
            }
        }

        /// <summary>
        /// Sent as PORT in serial and HART connect and poll parameters. An empty or null value is
        /// passed on as it stands.
        /// </summary>
        public string SelectedPortText
        {
            get
            {
                return _SelectedPortText;
            }
            set
            {
                _SelectedPortText = value;
                OnPropertyChanged("SelectedPortText");
            }
        }
        /// <summary>
        /// This flag and the two that follow are set by OnConnectionTypeChanged: on for Modbus RTU,
        /// Modbus ASCII and HART RS485, off for the service port and HART Bell202.
        /// </summary>
        public bool IsBaudRateEnabled
        {
            get
            {
                return _IsBaudRateEnabled;
            }
            set
            {
                _IsBaudRateEnabled = value;
                OnPropertyChanged("IsBaudRateEnabled");
            }
        }
        public bool IsParityEnabled
        {
            get
            {
                return _IsParityEnabled;
            }
            set
            {
                _IsParityEnabled = value;
                OnPropertyChanged("IsParityEnabled");
            }
        }
        public bool IsStopBitsEnabled
        {
            get
            {
                return _IsStopBitsEnabled;
            }
            set
            {
                _IsStopBitsEnabled = value;
                OnPropertyChanged("IsStopBitsEnabled");
            }
        }
        public bool IsConnectViaAddress
        {
            get
            {
                return _IsConnectViaAddress;
            }
            set
            {
                _IsConnectViaAddress = value;
                OnPropertyChanged("IsConnectViaAddress");
            }
        }

        /// <summary>
        /// Used as ADDRESS for serial and HART connects. Selecting the service port sets it to 111,
        /// and selecting either HART type sets it to 0. The Modbus serial types leave it unchanged.
        /// </summary>
        public int Address
        {
            get
            {
                return _Address;
            }
            set
            {
                _Address = value;
                OnPropertyChanged("Address");
            }
        }
        public int ModbusAddress
        {
            get
            {
                return _ModbusAddress;
            }
            set
            {
                _ModbusAddress = value;
                OnPropertyChanged("ModbusAddress");
            }
        }
        public string IPAddress
        {
            get
            {
                return _IPAddress;
            }
            set
            {
                _IPAddress = value;
                OnPropertyChanged("IPAddress");
            }
        }
        public int IPPort
        {
            get
            {
                return _IPPort;
            }
            set
            {
                _IPPort = value;
                OnPropertyChanged("IPPort");
            }
        }
        /// <summary>
        /// For the HART types, true sends DEVICE_TAG instead of ADDRESS on connect. Polling ignores
        /// it.
        /// </summary>
        public bool IsConnectViaTag
        {
            get
            {
                return _IsConnectViaTag;
            }
            set
            {
                _IsConnectViaTag = value;
                OnPropertyChanged("IsConnectViaTag");
            }
        }


        /// <summary>
        /// A range string such as "1-247" or "0-15", sent as ADDRESS_SET when polling serial or
        /// HART devices. Selecting the service port does not touch it, so the previous type's range
        /// stays in place.
        /// </summary>
        public string PollAddressRange
        {
            get
            {
                return _PollAddressRange;
            }
            set
            {
                _PollAddressRange = value;
                OnPropertyChanged("PollAddressRange");
            }
        }
        /// <summary>
        /// StartIPAddress and EndIPAddress bound the Modbus TCP poll and are sent as
        /// START_IPADDRESS and END_IPADDRESS.
        /// </summary>
        public string StartIPAddress
        {
            get
            {
                return _StartIPAddress;
            }
            set
            {
                _StartIPAddress = value;
                OnPropertyChanged("StartIPAddress");
            }
        }
        public string EndIPAddress
        {
            get
            {
                return _EndIPAddress;
            }
            set
            {
                _EndIPAddress = value;
                OnPropertyChanged("EndIPAddress");
            }
        }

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
        /// Sent as TOGGLES_RTS only on a HART Bell202 connect. A Bell202 poll always sends false,
        /// whatever this holds.
        /// </summary>
        public bool IsToggleRTS
        {
            get
            {
                return _IsToggleRTS;
            }
            set
            {
                _IsToggleRTS = value;
                OnPropertyChanged("IsToggleRTS");
            }
        }
        public bool IsToggleRTSEnabled
        {
            get
            {
                return _IsToggleRTSEnabled;
            }
            set
            {
                _IsToggleRTSEnabled = value;
                OnPropertyChanged("IsToggleRTSEnabled");
            }
        }
        public bool IsConnectEnabled
        {
            get
            {
                return _IsConnectEnabled;
            }
            set
            {
                _IsConnectEnabled = value;
                OnPropertyChanged("IsConnectEnabled");
            }
        }
        /// <summary>
        /// Switches on the entry's Name, so each case label must match a Name added in Initialize.
        /// For example, HartRS485 gives 1200 baud, Odd parity, One stop bit, a Primary master,
        /// range "0-15" and address 0, all editable. ModbusTCP has no case, so choosing it leaves
        /// every serial field as the previous type set it. A collection lookup whose key is not
        /// present would fail inside the setter.
        /// </summary>
        private void OnConnectionTypeChanged(SelectionModel protocolSelected)
        {
            switch (protocolSelected.Name)
            {
                // The service port fixes its line settings at 38400/None/One and locks them, sets
                // address 111, and clears the polling note.
                case "ServicePort":
                    BaudRate = BaudRateCollection["38400"];
                    Parity = ParityCollection["None"];
                    StopBits = StopBitsCollection["One"];
                    IsConnectViaAddress = true;
                    IsParityEnabled = false;
                    IsStopBitsEnabled = false;
                    IsBaudRateEnabled = false;
                    Address = 111;
                    PollingRangeNote = "";
                    break;

                // Both Modbus serial types share these defaults and unlock the line settings, but
                // they keep whatever Address was already set.
                case "ModbusRTU":
                    BaudRate = BaudRateCollection["38400"];
                    Parity = ParityCollection["None"];
                    StopBits = StopBitsCollection["One"];
                    PollAddressRange = "1-247";
                    IsConnectViaAddress = true;
                    IsParityEnabled = true;
                    IsStopBitsEnabled = true;
                    IsBaudRateEnabled = true;
                    PollingRangeNote = _ResourceProvider.GetString("ModbusProtocolPollingRange");
                    break;

                case "ModbusASCII":
                    BaudRate = BaudRateCollection["38400"];
                    Parity = ParityCollection["None"];
                    StopBits = StopBitsCollection["One"];
                    PollAddressRange = "1-247";
                    IsConnectViaAddress = true;
                    IsParityEnabled = true;
                    IsStopBitsEnabled = true;
                    IsBaudRateEnabled = true;
                    PollingRangeNote = _ResourceProvider.GetString("ModbusProtocolPollingRange");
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
                    PollingRangeNote = _ResourceProvider.GetString("HartProtocolPollingRange");
                    break;

                // Same line settings as RS485, but baud rate, parity and stop bits are locked.
                // IsConnectViaAddress is not set here.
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
                    PollingRangeNote = _ResourceProvider.GetString("HartProtocolPollingRange");
                    break;
            }
        }
        #endregion Properties
        #region DropDownDataSelectionWindow Event_Handlers

        private void OnStopMasterType(SelectionModel _MasterType)
        {
        }

        #endregion DropDownDataSelectionWindow Event_Handlers

        #region IDeviceConnection Implementation

        /// <summary>
        /// Loads the last settings used, the invoking window should try to wrap around the call to the
        /// Initialize() to prevent ui hang at the time of loading the window.
        /// </summary>
        public override void LoadSettings()
        {
            // Applies saved values over the defaults Initialize has already set. A selection is
            // applied only if its saved Name is non-null and present in its list, so a missing
            // port or a type not offered here leaves the default in place. ConnectionType goes
            // first because its setter resets the serial fields, and the saved parity, stop bits
            // and baud rate then override those resets.
            try
            {
                if (ProLinkSettings.Connection.ConnectionType != null &&
                    ConnectionTypeCollection.Contains(ProLinkSettings.Connection.ConnectionType))
                {
                    ConnectionType = ConnectionTypeCollection[ProLinkSettings.Connection.ConnectionType];
                }
                if (ProLinkSettings.Connection.Parity != null &&
                    ParityCollection.Contains(ProLinkSettings.Connection.Parity))
                {
                    Parity = ParityCollection[ProLinkSettings.Connection.Parity];
                }
                if (ProLinkSettings.Connection.StopBits != null &&
                    StopBitsCollection.Contains(ProLinkSettings.Connection.StopBits))
                {
                    StopBits = StopBitsCollection[ProLinkSettings.Connection.StopBits];
                }
                if (ProLinkSettings.Connection.BaudRate != null &&
                    BaudRateCollection.Contains(ProLinkSettings.Connection.BaudRate))
                {
                    BaudRate = BaudRateCollection[ProLinkSettings.Connection.BaudRate];
                }
                if (ProLinkSettings.Connection.MasterType != null &&
                    MasterTypeCollection.Contains(ProLinkSettings.Connection.MasterType))
                {
                    MasterType = MasterTypeCollection[ProLinkSettings.Connection.MasterType];
                }
                // Convert.ToInt32 throws on non-numeric text. The catch below then logs it, and
                // every setting after that point keeps its current value.
                if (ProLinkSettings.Connection.Address != null)
                {
                    Address = System.Convert.ToInt32(ProLinkSettings.Connection.Address);
                }
                if (ProLinkSettings.Connection.DeviceTag != null)
                {
                    DeviceTag = ProLinkSettings.Connection.DeviceTag;
                }
                if (ProLinkSettings.Connection.IPAddress != null)
                {
                    IPAddress = ProLinkSettings.Connection.IPAddress;
                }
                if (ProLinkSettings.Connection.IPPort != null)
                {
                    IPPort = System.Convert.ToInt32(ProLinkSettings.Connection.IPPort);
                }
                if (ProLinkSettings.Connection.ModbusAddress != null)
                {
                    ModbusAddress = System.Convert.ToInt32(ProLinkSettings.Connection.ModbusAddress);
                }
                // Assigned unconditionally because the setting is a bool and has no null case.
                IsToggleRTS = ProLinkSettings.Connection.ToggleRTS;
                // Port is restored last and only if that port name was found by the scan in
                // Initialize.
                if (ProLinkSettings.Connection.Port != null && PortCollection.Contains(ProLinkSettings.Connection.Port))
                {
                    Port = PortCollection[ProLinkSettings.Connection.Port];
                }

            }
            catch (Exception ex)
            {
                log.Error("Exception occured in LoadSettings", ex);
            }
        }

        /// <summary>
        /// Writes selections by Name, the key LoadSettings looks up. A null selection leaves the
        /// stored value as it was. Numbers are stored as strings and read back with
        /// Convert.ToInt32.
        /// </summary>
        public override void SaveSettings()
        {
            try
            {
                if (ConnectionType != null)
                {
                    ProLinkSettings.Connection.ConnectionType = ConnectionType.Name;
                }
                if (Parity != null)
                {
                    ProLinkSettings.Connection.Parity = Parity.Name;
                }
                if (StopBits != null)
                {
                    ProLinkSettings.Connection.StopBits = StopBits.Name;
                }
                if (BaudRate != null)
                {
                    ProLinkSettings.Connection.BaudRate = BaudRate.Name;
                }
                if (MasterType != null)
                {
                    ProLinkSettings.Connection.MasterType = MasterType.Name;
                }
                // These values are written on every call. A null DeviceTag or IPAddress is stored
                // as null, and LoadSettings then skips it.
                ProLinkSettings.Connection.Address = Address.ToString();
                ProLinkSettings.Connection.DeviceTag = DeviceTag;
                ProLinkSettings.Connection.ToggleRTS = IsToggleRTS;
                ProLinkSettings.Connection.IPAddress = IPAddress;
                ProLinkSettings.Connection.IPPort = IPPort.ToString();
                ProLinkSettings.Connection.ModbusAddress = ModbusAddress.ToString();
                if (Port != null)
                {
                    ProLinkSettings.Connection.Port = Port.Name;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occured in SaveSettings", ex);
            }
        }
        /// <summary>
        /// Order matters. All lists must exist before ConnectionType is assigned, because its
        /// setter indexes BaudRateCollection, ParityCollection, StopBitsCollection and
        /// MasterTypeCollection. LoadSettings runs last so saved values win over the defaults.
        /// </summary>
        protected virtual void Initialize()
        {
            log.Info("Initialize connection model start");
            #region Connection Model Collections

            ConnectionTypeCollection = new SelectionModelCollection();
            // The first argument is the Name that OnConnectionTypeChanged, PhysicalConnectDevice
            // and PollDevice switch on.
            ConnectionTypeCollection.Add(new SelectionModel("ModbusRTU", "ModbusRTU8Bit", _ResourceProvider.GetString("ModbusRTU8Bit"), "galravio.modbus.serial.rtu"));
            ConnectionTypeCollection.Add(new SelectionModel("ModbusASCII", "ModbusASCII7Bit", _ResourceProvider.GetString("ModbusASCII7Bit"), "galravio.modbus.serial.ascii"));
            // ServicePort repeats ModbusRTU's last argument. The two entries differ in the
            // defaults OnConnectionTypeChanged applies to them.
            ConnectionTypeCollection.Add(new SelectionModel("ServicePort", "ServicePort", _ResourceProvider.GetString("ServicePort"), "galravio.modbus.serial.rtu"));
            ConnectionTypeCollection.Add(new SelectionModel("HartRS485", "HARTRS485", _ResourceProvider.GetString("HARTRS485"), "galravio.hart.serial.rs485"));
            ConnectionTypeCollection.Add(new SelectionModel("HartBell202", "HARTBELL202", _ResourceProvider.GetString("HARTBELL202"), "galravio.hart.serial.bel202"));
            // ModbusTCP is offered only for the POWER product type. For other products a saved
            // ModbusTCP choice fails the Contains check in LoadSettings, and the service-port
            // default remains.
            if(ProductTypes.POWER == _LicenseService.ProductType)
            {
                ConnectionTypeCollection.Add(new SelectionModel("ModbusTCP", "ModbusTCP", _ResourceProvider.GetString("ModbusTCP"), "galravio.modbus.serial.tcp"));
            }
            

            BaudRateCollection = new SelectionModelCollection();
            BaudRateCollection.Add(new SelectionModel("1200", "1200", _ResourceProvider.GetString("1200"), "1200"));
            BaudRateCollection.Add(new SelectionModel("2400", "2400Baud", _ResourceProvider.GetString("2400Baud"), "2400"));
            BaudRateCollection.Add(new SelectionModel("4800", "4800", _ResourceProvider.GetString("4800"), "4800"));
            BaudRateCollection.Add(new SelectionModel("9600", "9600", _ResourceProvider.GetString("9600"), "9600"));
            BaudRateCollection.Add(new SelectionModel("19200", "19200", _ResourceProvider.GetString("19200"), "19200"));
            BaudRateCollection.Add(new SelectionModel("38400", "38400", _ResourceProvider.GetString("38400"), "38400"));

            ParityCollection = new SelectionModelCollection();
            // Each value is the numeric System.IO.Ports.Parity member written as a string: None is
            // "0", Odd is "1", Even is "2".
            ParityCollection.Add(new SelectionModel("None", "None", _ResourceProvider.GetString("None"), ((int)System.IO.Ports.Parity.None).ToString()));
            ParityCollection.Add(new SelectionModel("Odd", "Odd", _ResourceProvider.GetString("Odd"), ((int)System.IO.Ports.Parity.Odd).ToString()));
            ParityCollection.Add(new SelectionModel("Even", "Even", _ResourceProvider.GetString("Even"), ((int)System.IO.Ports.Parity.Even).ToString()));

            StopBitsCollection = new SelectionModelCollection();
            // These values are passed as integers, unlike the string values used in the other
            // lists.
            StopBitsCollection.Add(new SelectionModel("One", "1", _ResourceProvider.GetString("1"), 0));
            StopBitsCollection.Add(new SelectionModel("Two", "2", _ResourceProvider.GetString("2"), 2));

            MasterTypeCollection = new SelectionModelCollection();
            // MASTER_TYPE as the HART code takes it (HartMasterType): 1 primary, 0 secondary.
            MasterTypeCollection.Add(new SelectionModel("Primary", "Primary", _ResourceProvider.GetString("Primary"), "1"));
            MasterTypeCollection.Add(new SelectionModel("Secondary", "Secondary", _ResourceProvider.GetString("Secondary"), "0"));

            log.Info("start initializing ports");
            // GetPortStatus fills portStatusList through its out parameter. Only ports reported
            // Available or InUseByServer are listed, each as a serial PortModel whose Name,
            // StringID, Text and Value are all the port name, with the friendly name as
            // Description.
            PortCollection = new SelectionModelCollection();
            PortStatusList portStatusList = null;
            OperationContext context = new OperationContext();
            PortStatusFinder pf = new PortStatusFinder();            
            pf.GetPortStatus(context, out portStatusList, _ResourceProvider);
            // A null list leaves PortCollection empty, so no port is preselected below.
            if (portStatusList != null)
            {
                foreach (PortStatus ps in portStatusList)
                {
                    if ((ps.Status == PortStatus.Available) || (ps.Status == PortStatus.InUseByServer))
                    {
                        // Duplicate port names are logged and skipped, so the first entry with a
                        // given name is kept and indexing by Name stays unambiguous.
                        if (!PortCollection.Contains(ps.Name))
                        {
                            PortModel p = new PortModel();
                            p.Name = ps.Name;
                            p.StringID = ps.Name;
                            p.Text = ps.Name;
                            p.Value = ps.Name;
                            p.Description = ps.FriendlyName;
                            p.PortType = CommPortType.Serial;
                            p.PortAvailablity = PortAvaialblityType.Normal;
                            PortCollection.Add(p);
                        }
                        else
                        {
                            log.Error("Duplicate COM port found for port number " + ps.Name);
                        }
                    }
                }
            }
            #endregion
            #region Connection Selection Defaults
            // Setting this first applies the service-port defaults: 38400/None/One, address 111,
            // fields locked.
            ConnectionType = ConnectionTypeCollection["ServicePort"];

            if (PortCollection.Count > 0)
                Port = PortCollection[0];

            LoadSettings();
            #endregion
            log.Info("Initialize connection model end");
        }
        /// <summary>
        /// Builds the connect key set from the current selections and hands it to the base class's
        /// ConnectDevice. ConnectionType must be set, and for the serial and HART types BaudRate,
        /// StopBits and Parity must be too, or reading their Value throws; HART also needs
        /// MasterType. For example, ModbusRTU left at its defaults sends BAUDRATE "38400",
        /// STOP_BITS 0 and PARITY "0", plus the current Address and SelectedPortText.
        /// </summary>
        internal void PhysicalConnectDevice()
        {
            NamedProperties connectionParams = new NamedProperties();
            connectionParams["CONNECTION_TYPE"] = ConnectionType.Value;
            switch (ConnectionType.Name)
            {
                // The TCP connect sends host, port and slave address only. Serial line settings
                // are not included.
                case "ModbusTCP":
                    {
                        connectionParams["IPADDRESS"] = IPAddress;
                        connectionParams["PORT"] = IPPort.ToString();
                        connectionParams["ADDRESS"] = ModbusAddress.ToString();
                        break;
                    }
                case "ModbusRTU":
                case "ServicePort":
                case "ModbusASCII":
                    connectionParams["ADDRESS"] = Address.ToString();
                    connectionParams["PORT"] = SelectedPortText;
                    connectionParams["BAUDRATE"] = BaudRate.Value;
                    connectionParams["STOP_BITS"] = StopBits.Value;
                    connectionParams["PARITY"] = Parity.Value;
                    break;

                case "HartBell202":
                case "HartRS485":
                    {
                        // A HART device is identified either by tag or by polling address, never
                        // both.
                        if (IsConnectViaTag)
                        {
                            connectionParams["DEVICE_TAG"] = DeviceTag;
                        }
                        else
                        {
                            connectionParams["ADDRESS"] = Address.ToString();
                        }
                        connectionParams["PORT"] = SelectedPortText;
                        connectionParams["BAUDRATE"] = BaudRate.Value;
                        connectionParams["STOP_BITS"] = StopBits.Value;
                        connectionParams["PARITY"] = Parity.Value;
                        connectionParams["MASTER_TYPE"] = MasterType.Value;
                        // TOGGLES_RTS is added as a bool rather than a string, and only for
                        // Bell202.
                        if (ConnectionType.Name == "HartBell202")
                            connectionParams["TOGGLES_RTS"] = IsToggleRTS;
                        break;
                    }
                // Any other Name gets the same keys as the Modbus serial types.
                default:
                    {
                        connectionParams["ADDRESS"] = Address.ToString();
                        connectionParams["PORT"] = SelectedPortText;
                        connectionParams["BAUDRATE"] = BaudRate.Value;
                        connectionParams["STOP_BITS"] = StopBits.Value;
                        connectionParams["PARITY"] = Parity.Value;
                        break;
                    }
            }
            log.InfoFormat("Connection parameters, {0}", connectionParams.ToString());
            ConnectDevice(connectionParams);
        }
        #endregion
        #region Polling
        /// <summary>
        /// Passes the serialized key set on to the PollDevice overload that takes a string.
        /// </summary>
        public void PollDevices(string connectionString)
        {
            PollDevice(connectionString);
        }

        /// <summary>
        /// Resets both progress values, builds the poll key set and passes its string form on
        /// through PollDevices. The service port has no case here, so its poll carries only
        /// CONNECTION_TYPE.
        /// </summary>
        internal void PollDevice()
        {
            PollProgress = 0;
            PolledDeviceConnectProgress = 0;
            NamedProperties connectionString = new NamedProperties();
            connectionString["CONNECTION_TYPE"] = ConnectionType.Value;
            switch (ConnectionType.Name)
            {
                case "ModbusTCP":
                    {
                        connectionString["START_IPADDRESS"] = StartIPAddress;
                        connectionString["END_IPADDRESS"] = EndIPAddress;
                        connectionString["PORT"] = IPPort.ToString();
                        // The slave address polled at each IP address, as the TCP connect sends ADDRESS.
                        connectionString["ADDRESS_SET"] = ModbusAddress.ToString();
                        break;
                    }
                case "ModbusRTU":
                case "ModbusASCII":
                case "HartBell202":
                case "HartRS485":
                    {
                        // Each of these four types sets PollAddressRange when it is selected, so
                        // the range is non-null here.
                        connectionString["ADDRESS_SET"] = PollAddressRange.ToString();
                        connectionString["PORT"] = SelectedPortText;
                        connectionString["BAUDRATE"] = BaudRate.Value;
                        connectionString["STOP_BITS"] = StopBits.Value;
                        connectionString["PARITY"] = Parity.Value;
                        if (ConnectionType.Name == "HartBell202" || ConnectionType.Name == "HartRS485")
                            connectionString["MASTER_TYPE"] = MasterType.Value;
                        // Bell202 polls always send TOGGLES_RTS false, whatever IsToggleRTS holds.
                        if (ConnectionType.Name == "HartBell202")
                            connectionString["TOGGLES_RTS"] = false;
                        break;
                    }
                default:
                    break;

            }
            log.InfoFormat("Poll parameters, {0}", connectionString.ToString());
            PollDevices(connectionString.ToString());
        }

        #endregion
        #region Multiple Device Connection
        /// <summary>
        /// Set true when ConnectPolledDevices starts and on each progress event, and set false on
        /// completion or by StopPollConnect.
        /// </summary>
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

        public bool PollDeviceConnectionInProgress
        {
            get
            {
                return _PollDeviceConnectionInProgress;
            }
            set
            {
                _PollDeviceConnectionInProgress = value;
                OnPropertyChanged("PollDeviceConnectionInProgress");
            }
        }

        /// <summary>
        /// Filled from each progress event's TimeRemaining through GetFormatedTimeRemaining. It
        /// keeps its last text if an event carries no time.
        /// </summary>
        public string PolledDeviceConnectTimeRemaining
        {
            get
            {
                return _PolledDeviceConnectTimeRemaining;
            }
            set
            {
                _PolledDeviceConnectTimeRemaining = value;
                OnPropertyChanged("PolledDeviceConnectTimeRemaining");
            }
        }

        public int PolledDeviceConnectProgress
        {
            get
            {
                return _PolledDeviceConnectProgress;
            }
            set
            {
                _PolledDeviceConnectProgress = value;
                OnPropertyChanged("PolledDeviceConnectProgress");
            }
        }

        public int PollDeviceProgress
        {
            get
            {
                return _PollDeviceProgress;
            }
            set
            {
                _PollDeviceProgress = value;
                OnPropertyChanged("PollDeviceProgress");
            }
        }

        /// <summary>
        /// Stops a running polled-device connect and detaches its handlers, so no event raised
        /// later reaches this model.
        /// </summary>
        public void StopPollConnect()
        {
            // The null check makes repeated calls, or a call after completion, do nothing.
            // Unsubscribing with a new delegate works because delegates compare equal when their
            // target and method match.
            if (null != _PollDeviceConnector)
            {
                _PollDeviceConnector.StopDeviceConnection();
                _PollDeviceConnector.ConnectionInProgress -= new DeviceConnectionDelegate(_PollDeviceConnector_ConnectionInProgress);
                _PollDeviceConnector.ConnectionCompleted -= new DeviceConnectionDelegate(_PollDeviceConnector_ConnectionCompleted);
                PollConnectionInProgress = false;
                PollDeviceConnectionInProgress = false;
                _PollDeviceConnector = null;
            }
        }

        /// <summary>
        /// Saves settings first so the current selections persist even if the connect fails. The
        /// handlers are attached before ConnectDevice is called so that events raised once the
        /// connect starts reach this model. The server URL is read from the OPCUAServiceUrl
        /// application setting.
        /// </summary>
        internal void ConnectPolledDevices(List<string> connectionStrings)
        {
            PollProgress = 0;
            PollConnectionInProgress = true;
            SaveSettings();
            string serverURL = ConfigurationSettings.AppSettings["OPCUAServiceUrl"];
            _PollDeviceConnector = new DeviceConnector(_Container);
            _PollDeviceConnector.ConnectionInProgress += new DeviceConnectionDelegate(_PollDeviceConnector_ConnectionInProgress);
            _PollDeviceConnector.ConnectionCompleted += new DeviceConnectionDelegate(_PollDeviceConnector_ConnectionCompleted);
            _PollDeviceConnector.ConnectDevice(serverURL, connectionStrings, false);
        }

        /// <summary>
        /// Clears both in-progress flags, then shows a failure message only when args reports the
        /// connect was neither cancelled nor successful. Null args, a cancel or a success show
        /// nothing. Detaching and clearing the connector afterwards means a later StopPollConnect
        /// has nothing to stop.
        /// </summary>
        private void _PollDeviceConnector_ConnectionCompleted(object sender, DeviceConnectionEventArgs args)
        {
            PollConnectionInProgress = false;
            PollDeviceConnectionInProgress = false;
            if (args != null && !args.IsConnectionCancelled && !args.IsDeviceConnected)
            {
                ProlinkMessageBox.Show(_ResourceProvider.GetString("PollDeviceConnectionFailed"), "", MessageBoxButtons.OK, MessageBoxImage.Information);
            }
            if (null != _PollDeviceConnector)
            {
                _PollDeviceConnector.ConnectionInProgress -= new DeviceConnectionDelegate(_PollDeviceConnector_ConnectionInProgress);
                _PollDeviceConnector.ConnectionCompleted -= new DeviceConnectionDelegate(_PollDeviceConnector_ConnectionCompleted);
                _PollDeviceConnector = null;
            }
        }

        /// <summary>
        /// Sets both in-progress flags again on every event, then copies progress and status from
        /// args. TimeRemaining is nullable, and a missing value leaves the previous text shown.
        /// ConnectionStatus takes args.Status on each event.
        /// </summary>
        private void _PollDeviceConnector_ConnectionInProgress(object sender, DeviceConnectionEventArgs args)
        {
            PollConnectionInProgress = true;
            PollDeviceConnectionInProgress = true;
            if (args != null)
            {
                if (args.TimeRemaining != null)
                {
                    PolledDeviceConnectTimeRemaining = GetFormatedTimeRemaining(args.TimeRemaining.Value);
                }
                PolledDeviceConnectProgress = args.Progress;
                ConnectionStatus = args.Status;
            }
        }
        #endregion
    }

}
