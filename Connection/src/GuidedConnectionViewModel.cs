/*
 * Holds the state behind a guided serial connection screen: the chosen protocol, port, baud rate,
 * parity, stop bits, master type, address and device tag, each taken from a selection list that
 * Initialize builds. Choosing a protocol through GuidedConnectionType runs
 * OnConnectionTypeChanged, which resets the serial fields to that protocol's defaults and sets
 * which of them the user may edit. ComposeConnectionString expands every "DontKnow" choice into
 * the concrete values and returns one connection string per combination. ConnectPolledDevices
 * hands such a list to a DeviceConnector, whose progress and completion events drive the busy
 * flags, the progress values and the connected state. PollDevice instead builds a single property
 * set for polling. SaveSettings stores selections by name, and LoadSettings restores them in
 * dependency order as the last step of Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProLink.Core;
using Connection.ConnectionViews.ConnectionModels;
using Unity;

using ProLink.Core.Util;
using System.Configuration;
using ProLink.Infrastructure;
using System.Collections.ObjectModel;

namespace Connection
{
    /// <summary>
    /// Extends GuidedConnectionModel and inherits members used here but not declared here, such as
    /// _ResourceProvider for display text, Port, PollingRangeNote, ConnectionStatus,
    /// DeviceConnected, MainView and _Container. The constructor passes the Unity container to that
    /// base.
    /// </summary>
    public class GuidedConnectionViewModel : GuidedConnectionModel
    {
        #region "**** Fields ****"
        /// <summary>
        /// These five constants follow the order in which Initialize adds the protocols to
        /// ConnectionTypeCollection: Modbus RTU is 0, Modbus ASCII 1, the service port 2, HART over
        /// RS-485 3 and HART over Bell 202 is 4.
        /// </summary>
        private const int PROTOCOL_MODBUS_RTU = 0;
        private const int PROTOCOL_MODBUS_ASCII = 1;
        private const int PROTOCOL_SERVICE_PORT = 2;
        private const int PROTOCOL_HART_RS485 = 3;
        private const int PROTOCOL_HART_BELL202 = 4;

        /// <summary>
        /// One logger is shared by every instance. LoadSettings and SaveSettings log caught
        /// exceptions through it, and Initialize logs its start, its port scan and any duplicate
        /// port name.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(GuidedConnectionViewModel));

        /// <summary>
        /// These backing fields hold the current selections and are written only inside their
        /// property setters, so each change raises its notification and calls its change hook.
        /// </summary>
        private SelectionModel _GuidedConnectionType;
        private SelectionModel _GuidedBaudRate;
        private SelectionModel _GuidedPort;
        private SelectionModel _GuidedParity;
        private SelectionModel _GuidedStopBits;
        private SelectionModel _GuidedMasterType;
        private string _SelectedPortText;
        private bool _IsBaudRateEnabled;
        private bool _IsParityEnabled;
        private bool _IsStopBitsEnabled;
        /// <summary>
        /// This is the single device address used when connecting by address.
        /// OnConnectionTypeChanged sets it to 111 for ServicePort and to 0 for both HART protocols,
        /// and leaves it as it was for Modbus RTU and ASCII.
        /// </summary>
        private int _GuidedAddress;
        private bool _IsConnectViaTag;
        /// <summary>
        /// This range text goes out as ADDRESS_SET from PollDevice. OnConnectionTypeChanged writes
        /// "1-247" for the two Modbus serial protocols and "0-15" for the two HART protocols.
        /// </summary>
        private string _PollAddressRange;
        private bool _IsAddressChecked;
        private bool _GuidedIsToggleRTS;
        private bool _IsConnectEnabled;
        /// <summary>
        /// ConnectPolledDevices raises the first flag, and the progress handler raises both. The
        /// completion handler and StopPollConnect clear both.
        /// </summary>
        private bool _PollConnectionInProgress;
        private bool _PollDeviceConnectionInProgress;
        private string _PolledDeviceConnectTimeRemaining;
        private int _PolledDeviceConnectProgress;
        private int _PollDeviceProgress;
        /// <summary>
        /// This field holds the connector for the attempt in progress, or null between attempts.
        /// The null checks in StopPollConnect and the completion handler depend on that.
        /// </summary>
        private DeviceConnector _PollDeviceConnector;
        /// <summary>
        /// This starts true. OnConnectionTypeChanged sets it to true again for ServicePort and both
        /// Modbus protocols, and no shown path sets it to false.
        /// </summary>
        private bool _IsConnectViaAddress = true;
        private string _IPAddress = "192.168.1.103";
        /// <summary>
        /// The ModbusTCP branch of PollDevice sends this port as text under PORT.
        /// </summary>
        private int _IPPort = 502;
        /// <summary>
        /// The ModbusTCP branch of PollDevice sends the start and end addresses as START_IPADDRESS
        /// and END_IPADDRESS. Both start with the same value.
        /// </summary>
        private string _StartIPAddress = "1.1.1.1";
        private string _EndIPAddress = "1.1.1.1";
        /// <summary>
        /// This starts as an empty string rather than null. ComposeConnectionString reads the field
        /// directly as DEVICE_TAG when HART RTS toggling is on.
        /// </summary>
        private string _GuidedDeviceTag = string.Empty;
        /// <summary>
        /// This starts true and changes only through its property.
        /// </summary>
        private bool _IsToggleRTSEnabled = true;

        /// <summary>
        /// This creates the polled-device list and then calls Initialize, which builds every
        /// selection list, scans the ports, applies the ServicePort defaults and loads saved
        /// settings. A new instance is therefore fully populated when the constructor returns.
        /// </summary>
        public GuidedConnectionViewModel(IUnityContainer unityContainer) : base(unityContainer)
        {
            PolledDeviceCollection = new ObservableCollection<DeviceIdentity>();
            Initialize();
        }

        #region "Connection string utility functions"
        /// <summary>
        /// Composes the connection string using the options selected above
        /// </summary>
        /// <returns></returns>
        public List<String> ComposeConnectionString()
        {
            // Returns one connection string per combination of the selected protocol and every
            // baud rate, parity and stop-bits value that applies. A "DontKnow" choice expands to
            // every other entry of its collection, so with baud, parity and stop bits all unknown
            // this yields 6 × 3 × 2 = 36 strings. If GuidedConnectionType or GuidedPort (no serial
            // port found) is null the protocol list stays empty and the result is empty.
            List<String> connectionStrings = new List<string>();
            // At most one protocol is ever added, so the outer loop below runs once or not at all.
            List<SelectionModel> protocols = new List<SelectionModel>();
            SelectionModel _Protocol = GuidedConnectionType;

            if (_Protocol != null && GuidedPort != null)
            {
                protocols.Add(_Protocol);
            }

            // If target baud rate is set to unknown then poll all baud rates
            List<SelectionModel> baudList = new List<SelectionModel>();
            SelectionModel _BaudRate = GuidedBaudRate;

            // Unlike protocol, baud rate, parity and stop bits are read without a null check, so
            // all three must already be set before this runs. Initialize sets them through the
            // ServicePort defaults.
            if (GuidedBaudRate.StringID == "DontKnow")
            {
                // The collection order is kept, so with baud unknown the list runs 1200, 2400,
                // 4800, 9600, 19200, 38400, which is six entries.
                foreach (SelectionModel element in BaudRateCollection)
                {
                    if (element.StringID != "DontKnow")
                    {
                        baudList.Add(element);
                    }
                }
            }
            else
            {
                baudList.Add(_BaudRate);
            }

            // If target parity bit is set to unknown then poll all parity
            List<SelectionModel> parityList = new List<SelectionModel>();
            SelectionModel _Parity = GuidedParity;

            if (_Parity.StringID == "DontKnow")
            {
                // With parity unknown this gives None, Odd and Even, in that order, which is three
                // entries.
                foreach (SelectionModel element in ParityCollection)
                {
                    if (element.StringID != "DontKnow")
                    {
                        parityList.Add(element);
                    }
                }
            }
            else
            {
                parityList.Add(_Parity);
            }

            // IF target stop bit is set to unknown then poll all stop bits
            List<SelectionModel> stopBitsList = new List<SelectionModel>();
            SelectionModel _StopBits = GuidedStopBits;
            if (_StopBits.StringID == "DontKnow")
            {
                // With stop bits unknown this gives One and then Two, which is two entries.
                foreach (SelectionModel element in StopBitsCollection)
                {
                    if (element.StringID != "DontKnow")
                    {
                        stopBitsList.Add(element);
                    }
                }
            }
            else
            {
                stopBitsList.Add(_StopBits);
            }

            // These locals are reused across iterations. Each one gets a new NamedProperties
            // before it is pushed, so no set already on the stack is changed by a later iteration.
            NamedProperties protocolNamedProperties;
            NamedProperties baudRateNamedProperties;
            NamedProperties parityNamedProperties;
            NamedProperties stopBitsNamedProperties;
            string cs;

                // Poll all protocols
                Stack<NamedProperties> namedProperties = new Stack<NamedProperties>();
                foreach (SelectionModel protocol in protocols)
                {
                    // Each protocol gets a fresh property set, which stays at the bottom of the
                    // stack while all its baud, parity and stop-bit combinations are built above
                    // it.
                    protocolNamedProperties = new NamedProperties();
                    // A protocol name outside these five pushes an empty property set, so its
                    // strings carry only baud, parity and stop bits.
                    if (protocol.Name == "ModbusRTU" ||
                        protocol.Name == "ModbusASCII" ||
                        protocol.Name == "ServicePort")
                    {
                        // For the Modbus and service-port protocols the address is stored as an
                        // int. The HART branch may store the text "0-15" under the same key
                        // instead.
                        protocolNamedProperties["ADDRESS"] = GuidedAddress;
                        // GuidedPort cannot be null here, because the protocol list is filled only
                        // when a port is selected.
                        protocolNamedProperties["PORT"] = GuidedPort.Name;

                        if (protocol.Name == "ModbusRTU" || protocol.Name == "ServicePort")
                        {
                            // ServicePort shares the Modbus RTU connection type. It is set apart
                            // only by the defaults applied in OnConnectionTypeChanged.
                            protocolNamedProperties["CONNECTION_TYPE"] = "galravio.modbus.serial.rtu";
                        }
                        else if (protocol.Name == "ModbusASCII")
                        {
                            protocolNamedProperties["CONNECTION_TYPE"] = "galravio.modbus.serial.ascii";
                        }
                    }
                    else if (protocol.Name == "HartRS485" ||
                        protocol.Name == "HartBell202")
                    {                      
                        // With RTS toggling on, HART polls the whole 0-15 address range and
                        // matches on the device tag instead of using the single address.
                        if (GuidedIsToggleRTS)
                        {
                            protocolNamedProperties["ADDRESS"] = "0-15";
                            protocolNamedProperties["DEVICE_TAG"] =  _GuidedDeviceTag;
                        }
                        else
                        {
                            // Without RTS toggling, HART uses the single GuidedAddress, and no
                            // DEVICE_TAG is written.
                            protocolNamedProperties["ADDRESS"] = GuidedAddress;
                        }
                        // The port name is written after the address choice, so both HART paths
                        // carry PORT.
                        protocolNamedProperties["PORT"] = GuidedPort.Name;

                       
                        // Each HART variant is sent as the connection type carried by its entry
                        // in ConnectionTypeCollection.
                        protocolNamedProperties["CONNECTION_TYPE"] = protocol.Value;
                        protocolNamedProperties["TOGGLES_RTS"] = GuidedIsToggleRTS ? "true" : "false";
                        // GuidedMasterType is read without a null check. OnConnectionTypeChanged
                        // sets it to Primary whenever a HART protocol is chosen, and LoadSettings
                        // replaces it only with an entry from MasterTypeCollection.
                        protocolNamedProperties["MASTER_TYPE"] = GuidedMasterType.Value;
                    }
                    // The protocol set is pushed first, so it sits under every combination built
                    // inside this loop and comes last in each composed string.
                    namedProperties.Push(protocolNamedProperties);

                    // Poll all baud rates
                    foreach (SelectionModel baud in baudList)
                    {
                        baudRateNamedProperties = new NamedProperties();
                        // BAUDRATE takes the entry's Value text, for example "9600" for the 9600
                        // entry.
                        baudRateNamedProperties["BAUDRATE"] = baud.Value;
                        namedProperties.Push(baudRateNamedProperties);

                        // Poll all parity
                        foreach (SelectionModel parity in parityList)
                        {
                            parityNamedProperties = new NamedProperties();
                            // PARITY takes the Value of the parity entry: "0" for None, "1" for
                            // Odd or "2" for Even.
                            parityNamedProperties["PARITY"] = parity.Value;;
                            namedProperties.Push(parityNamedProperties);

                            // Poll all stop bits
                            foreach (SelectionModel stopBit in stopBitsList)
                            {
                                stopBitsNamedProperties = new NamedProperties();
                                // STOP_BITS takes the Value of the stop-bits entry, which is an
                                // int for One and Two.
                                stopBitsNamedProperties["STOP_BITS"] = stopBit.Value;
                                namedProperties.Push(stopBitsNamedProperties);

                                // The string is rebuilt from scratch for each stop-bits value, so
                                // nothing carries over between combinations.
                                cs = "";
                                // Enumerating a Stack goes from top to bottom, so each string is
                                // built in the order stop bits, parity, baud, protocol.
                                foreach (NamedProperties namedProperty in namedProperties)
                                {
                                    // Each set is appended through its string form, with no
                                    // separator added between sets. For example, with HART over
                                    // RS-485 and every field known, four sets are on the stack and
                                    // exactly one string results. With baud unknown, six strings
                                    // result.
                                    cs += namedProperty;
                                }
                                connectionStrings.Add(cs);
                                // Every Pop matches the Push at the same nesting level. Moving or
                                // dropping one would let entries from one combination leak into
                                // the next.
                                namedProperties.Pop();
                            }
                            // This removes the parity set once all stop-bit values for it are
                            // done.
                            namedProperties.Pop();
                        }
                        namedProperties.Pop();
                    }
                    // This removes the protocol set, leaving the stack empty when the loop ends.
                    namedProperties.Pop();
                }
            // The list is empty when no protocol or port is set. Otherwise its length is the
            // product of the three list sizes. For example, 1 × 3 × 1 = 3 when only parity is
            // unknown.
            return connectionStrings;
        }
        #endregion

        /// <summary>
        /// Applies the defaults for each protocol and enables or disables the serial fields the
        /// user may edit. ServicePort and HartBell202 fix baud, parity and stop bits. ServicePort
        /// also fixes the address at 111 and leaves PollAddressRange unchanged.
        /// </summary>
        void OnConnectionTypeChanged(SelectionModel protocolSelected)
        {
            // GuidedConnectionType must not be set to null, because Name is read here without a
            // check.
            switch (protocolSelected.Name)
            {
                case "ServicePort":
                    // Each indexer lookup here needs a key that Initialize has already added to
                    // the collection.
                    GuidedBaudRate = BaudRateCollection["38400"];
                    GuidedParity = ParityCollection["None"];
                    GuidedStopBits = StopBitsCollection["One"];
                    IsConnectViaAddress = true;
                    IsParityEnabled = false;
                    IsStopBitsEnabled = false;
                    IsBaudRateEnabled = false;
                    GuidedAddress = 111;
                    // The empty note clears any polling-range note left by the previously chosen
                    // protocol.
                    PollingRangeNote = "";
                    break;

                // Modbus RTU and ASCII get identical defaults here. They differ only in the
                // CONNECTION_TYPE that ComposeConnectionString writes for them.
                case "ModbusRTU":
                    GuidedBaudRate = BaudRateCollection["38400"];
                    GuidedParity = ParityCollection["None"];
                    GuidedStopBits = StopBitsCollection["One"];
                    PollAddressRange = "1-247";
                    IsConnectViaAddress = true;
                    IsParityEnabled = true;
                    IsStopBitsEnabled = true;
                    IsBaudRateEnabled = true;
                    // The note text is looked up by resource key, so both Modbus protocols show
                    // the same text.
                    PollingRangeNote = _ResourceProvider.GetString("ModbusProtocolPollingRange");
                    break;

                case "ModbusASCII":
                    GuidedBaudRate = BaudRateCollection["38400"];
                    GuidedParity = ParityCollection["None"];
                    GuidedStopBits = StopBitsCollection["One"];
                    PollAddressRange = "1-247";
                    IsConnectViaAddress = true;
                    IsParityEnabled = true;
                    IsStopBitsEnabled = true;
                    IsBaudRateEnabled = true;
                    PollingRangeNote = _ResourceProvider.GetString("ModbusProtocolPollingRange");
                    break;

                // HART over RS-485 starts at 1200 baud, odd parity, one stop bit and the Primary
                // master, but unlike Bell 202 it leaves those fields editable. IsConnectViaAddress
                // keeps its previous value for both HART cases.
                case "HartRS485":
                    GuidedBaudRate = BaudRateCollection["1200"];
                    GuidedParity = ParityCollection["Odd"];
                    GuidedStopBits = StopBitsCollection["One"];
                    // Only the two HART cases set the master type. The Modbus and service-port
                    // cases leave it as it was.
                    GuidedMasterType = MasterTypeCollection["Primary"];
                    PollAddressRange = "0-15";
                    GuidedAddress = 0;
                    IsParityEnabled = true;
                    IsStopBitsEnabled = true;
                    IsBaudRateEnabled = true;
                    PollingRangeNote = _ResourceProvider.GetString("HartProtocolPollingRange");
                    break;

                // Bell 202 gets the same values as RS-485 but locks baud rate, parity and stop
                // bits.
                case "HartBell202":
                    GuidedBaudRate = BaudRateCollection["1200"];
                    GuidedParity = ParityCollection["Odd"];
                    GuidedStopBits = StopBitsCollection["One"];
                    GuidedMasterType = MasterTypeCollection["Primary"];
                    GuidedAddress = 0;
                    PollAddressRange = "0-15";
                    IsParityEnabled = false;
                    IsStopBitsEnabled = false;
                    IsBaudRateEnabled = false;
                    PollingRangeNote = _ResourceProvider.GetString("HartProtocolPollingRange");
                    break;

                // ModbusTCP is not in ConnectionTypeCollection, so this case and the default case
                // leave every setting unchanged.
                case "ModbusTCP":
                    break;

                default:
                    break;
            }
        }

        void OnStopMasterType(SelectionModel _MasterType)
        {
        }
        #endregion

        #region "--- Load/Save Protocol Settings ---"
        /// <summary>
        /// Every restore checks that the saved name is still in its collection, so a port that has
        /// gone away or an unknown value keeps the current selection. The connection type is
        /// restored first because its setter resets baud, parity, stop bits and master type.
        /// Restoring it later would overwrite the saved values for those fields.
        /// </summary>
        public override void LoadSettings()
        {
            // Each block below checks for both null and a matching collection key before it
            // assigns, so an unknown saved name is skipped and does not throw.
            try
            {
                // Connection type
                if (ProLinkSettings.GuidedConnection.GuidedConnectionType != null && ConnectionTypeCollection.Contains(ProLinkSettings.GuidedConnection.GuidedConnectionType))
                {
                    GuidedConnectionType = ConnectionTypeCollection[ProLinkSettings.GuidedConnection.GuidedConnectionType];
                }

                // Parity
                if (ProLinkSettings.GuidedConnection.GuidedParity != null && ParityCollection.Contains(ProLinkSettings.GuidedConnection.GuidedParity))
                {
                    // The saved value is used as the collection key, the same kind of key
                    // OnConnectionTypeChanged uses, such as "Odd" for parity.
                    GuidedParity = ParityCollection[ProLinkSettings.GuidedConnection.GuidedParity];
                }

                // Stop bit
                if (ProLinkSettings.GuidedConnection.GuidedStopBits != null && StopBitsCollection.Contains(ProLinkSettings.GuidedConnection.GuidedStopBits))
                {
                    GuidedStopBits = StopBitsCollection[ProLinkSettings.GuidedConnection.GuidedStopBits];
                }

                // Poll suggested baud rate
                if (ProLinkSettings.GuidedConnection.GuidedBaudRate != null && BaudRateCollection.Contains(ProLinkSettings.GuidedConnection.GuidedBaudRate))
                {
                    // A saved "DontKnow" baud rate is a valid key, so it is restored.
                    // ComposeConnectionString then expands it to all six rates.
                    GuidedBaudRate = BaudRateCollection[ProLinkSettings.GuidedConnection.GuidedBaudRate];
                }

                // Master type
                if (ProLinkSettings.GuidedConnection.GuidedMasterType!= null && MasterTypeCollection.Contains(ProLinkSettings.GuidedConnection.GuidedMasterType))
                {
                    GuidedMasterType = MasterTypeCollection[ProLinkSettings.GuidedConnection.GuidedMasterType];
                }

                // Poll device tag
                if (ProLinkSettings.GuidedConnection.GuidedDeviceTag != null)
                {
                    // An empty saved tag is restored as empty. Only a null tag is skipped, which
                    // keeps the current value.
                    GuidedDeviceTag = ProLinkSettings.GuidedConnection.GuidedDeviceTag;
                }

                // The toggle flag is restored with no validation, as any bool is valid.
                GuidedIsToggleRTS = ProLinkSettings.GuidedConnection.GuidedToggleRTS;
                //Port
                if (ProLinkSettings.GuidedConnection.GuidedPort != null && PortCollection.Contains(ProLinkSettings.GuidedConnection.GuidedPort))
                {
                    // When this runs from Initialize, the selection it keeps for an unmatched port
                    // is PortCollection[0], or null if no port was found.
                    GuidedPort = PortCollection[ProLinkSettings.GuidedConnection.GuidedPort];
                }
            }
            catch (Exception e)
            {
                // Any exception stops the restore partway through. Fields already applied keep
                // their loaded values and the rest keep their defaults.
                log.Error("Exception occured in LoadSettings", e);
            }
        }

        /// <summary>
        /// Saves each selection by its Name, which is the same key LoadSettings uses for its
        /// collection lookups. Null selections leave the stored value as it was.
        /// </summary>
        public override void SaveSettings()
        {
            // Each write below is independent, so an exception partway through leaves the earlier
            // fields saved and the later ones as they were.
            try
            {
                // Connection Type
                if (GuidedConnectionType != null)
                {
                    ProLinkSettings.GuidedConnection.GuidedConnectionType = GuidedConnectionType.Name;
                }

                // Parity
                if (GuidedParity != null)
                {
                    ProLinkSettings.GuidedConnection.GuidedParity = GuidedParity.Name;
                }

                // Stop bits
                if (GuidedStopBits != null)
                {
                    ProLinkSettings.GuidedConnection.GuidedStopBits = GuidedStopBits.Name;
                }

                // Baud rate
                if (GuidedBaudRate != null)
                {
                    ProLinkSettings.GuidedConnection.GuidedBaudRate = GuidedBaudRate.Name;
                }

                // Poll suggested master type
                if (GuidedMasterType != null)
                {
                    ProLinkSettings.GuidedConnection.GuidedMasterType = GuidedMasterType.Name;
                }

                // Poll device tag
                ProLinkSettings.GuidedConnection.GuidedDeviceTag = GuidedDeviceTag;
                // The tag and the toggle flag are written without a null check. A null tag saved
                // here is skipped by LoadSettings, which then keeps the empty default.
                ProLinkSettings.GuidedConnection.GuidedToggleRTS = GuidedIsToggleRTS;

                // Port
                if (GuidedPort != null)
                {
                    // The value stored is Port, not GuidedPort.Name, while LoadSettings checks the
                    // stored value against PortCollection names.
                    ProLinkSettings.GuidedConnection.GuidedPort = Port;
                }
            }

            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so a caller cannot tell from this method
                // whether the save succeeded.
                log.Error("Exception occured in SaveSettings", e);
            }
        }
        private List<String> GetComposeConenctionString()
        {
            return ComposeConnectionString();
        }
        #endregion

        /// <summary>
        /// Order matters here: every collection must exist before GuidedConnectionType is assigned,
        /// because its setter indexes into them. LoadSettings runs last so that saved values
        /// override the ServicePort defaults.
        /// </summary>
        protected virtual void Initialize()
        {
            log.Info("Initialize connection model start");
            // The entries are added in the order the PROTOCOL_ constants follow. The Value of the
            // selected entry is what PollDevice sends as CONNECTION_TYPE for every protocol.
            ConnectionTypeCollection = new SelectionModelCollection();
            ConnectionTypeCollection.Add(new SelectionModel("ModbusRTU",
                                                            "ModbusRTU8Bit",
                                                            _ResourceProvider.GetString("ModbusRTU8Bit"),
                                                            "galravio.modbus.serial.rtu"));

            ConnectionTypeCollection.Add(new SelectionModel("ModbusASCII",
                                                            "ModbusASCII7Bit",
                                                            _ResourceProvider.GetString("ModbusASCII7Bit"),
                                                            "galravio.modbus.serial.ascii"));

            ConnectionTypeCollection.Add(new SelectionModel("ServicePort",
                                                            "ServicePort",
                                                            _ResourceProvider.GetString("ServicePort"),
                                                            "galravio.modbus.serial.rtu"));

            ConnectionTypeCollection.Add(new SelectionModel("HartRS485",
                                                            "HARTRS485",
                                                            _ResourceProvider.GetString("HARTRS485"),
                                                            "galravio.hart.serial.rs485"));

            ConnectionTypeCollection.Add(new SelectionModel("HartBell202",
                                                            "HARTBELL202",
                                                            _ResourceProvider.GetString("HARTBELL202"),
                                                            "galravio.hart.serial.bel202"));

            // This list has seven entries: six real rates and a "DontKnow" entry that
            // ComposeConnectionString expands into those six.
            BaudRateCollection = new SelectionModelCollection();
            BaudRateCollection.Add(new SelectionModel("1200",
                                                      "1200",
                                                      _ResourceProvider.GetString("1200"),
                                                      "1200"));

            // This is the only baud entry whose resource key, "2400Baud", differs from its name.
            BaudRateCollection.Add(new SelectionModel("2400",
                                                      "2400Baud",
                                                      _ResourceProvider.GetString("2400Baud"),
                                                      "2400"));

            BaudRateCollection.Add(new SelectionModel("4800",
                                                      "4800",
                                                      _ResourceProvider.GetString("4800"),
                                                      "4800"));

            BaudRateCollection.Add(new SelectionModel("9600",
                                                      "9600",
                                                      _ResourceProvider.GetString("9600"),
                                                      "9600"));

            BaudRateCollection.Add(new SelectionModel("19200",
                                                      "19200",
                                                      _ResourceProvider.GetString("19200"),
                                                      "19200"));

            BaudRateCollection.Add(new SelectionModel("38400",
                                                      "38400",
                                                      _ResourceProvider.GetString("38400"),
                                                      "38400"));

            BaudRateCollection.Add(new SelectionModel("DontKnow",
                                          "DontKnow",
                                          _ResourceProvider.GetString("DontKnow"),
                                          "DontKnow"));

            // The parity entries are looked up by name, such as "Odd", but carry the numeric texts
            // "0" to "2", which are sent as PARITY.
            ParityCollection = new SelectionModelCollection();
            ParityCollection.Add(new SelectionModel("None",
                                                    "0",
                                                    _ResourceProvider.GetString("None"),
                                                    "0"));

            ParityCollection.Add(new SelectionModel("Odd",
                                                    "1",
                                                    _ResourceProvider.GetString("Odd"),
                                                    "1"));

            ParityCollection.Add(new SelectionModel("Even",
                                                    "2",
                                                    _ResourceProvider.GetString("Even"),
                                                    "2"));

            ParityCollection.Add(new SelectionModel("DontKnow",
                                                    "DontKnow",
                                                    _ResourceProvider.GetString("DontKnow"),
                                                    "DontKnow"));


            StopBitsCollection = new SelectionModelCollection();
            // Unlike the other entries, the stop-bit values are ints rather than strings.
            StopBitsCollection.Add(new SelectionModel("One",
                                                      "1",
                                                      _ResourceProvider.GetString("1"),
                                                      0));

            StopBitsCollection.Add(new SelectionModel("Two",
                                                      "2",
                                                      _ResourceProvider.GetString("2"),
                                                      2));
            StopBitsCollection.Add(new SelectionModel("DontKnow",
                                                      "DontKnow",
                                                      _ResourceProvider.GetString("DontKnow"),
                                                      "DontKnow"));

            MasterTypeCollection = new SelectionModelCollection();
            // MASTER_TYPE as the HART code takes it (HartMasterType): 1 primary, 0 secondary.
            MasterTypeCollection.Add(new SelectionModel("Primary",
                                                     "Primary",
                                                     _ResourceProvider.GetString("Primary"),
                                                     "1"));

            MasterTypeCollection.Add(new SelectionModel("Secondary",
                                                     "Secondary",
                                                     _ResourceProvider.GetString("Secondary"),
                                                     "0"));
            // Unlike baud, parity and stop bits, a "DontKnow" master type is not expanded by
            // ComposeConnectionString. Whatever this entry holds is sent as MASTER_TYPE.
            MasterTypeCollection.Add(new SelectionModel("DontKnow",
                                                     "DontKnow",
                                                     _ResourceProvider.GetString("DontKnow"),
                                                     "DontKnow"));

            log.Info("start initializing ports");
            // The port list is built from the live port status each time Initialize runs. Saved
            // settings only pick an entry from it.
            PortCollection = new SelectionModelCollection();
            PortStatusList portStatus = null;
            PortStatusFinder statusFinder = new PortStatusFinder();
            // Only ports reported as available or in use by the server are listed. A null status
            // list leaves PortCollection empty, and GuidedPort then stays null.
            statusFinder.GetPortStatus(new OperationContext(), out portStatus, _ResourceProvider);

            if (portStatus != null)
            {
                foreach (PortStatus status in portStatus)
                {
                    // Ports with any other status are left out, so LoadSettings cannot restore
                    // them either.
                    if (status.Status == PortStatus.Available || status.Status == PortStatus.InUseByServer)
                    {
                        // If a port name is reported twice, only its first entry is kept and the
                        // duplicate is logged.
                        if (!PortCollection.Contains(status.Name))
                        {
                            // Every field but Description is set to the port name, so the name
                            // serves as both the lookup key and the display text. Description
                            // holds the friendly name.
                            PortModel sm = new PortModel();
                            sm.Name = status.Name;
                            sm.StringID = status.Name;
                            sm.Text = status.Name;
                            sm.Value = status.Name; ;
                            sm.Description = status.FriendlyName;
                            sm.PortType = CommPortType.COM;
                            sm.PortAvailablity = PortAvaialblityType.AVAILABLE;
                            PortCollection.Add(sm);
                        }
                        else
                        {
                            log.Error("Duplicate COM port found for port number " + status.Name);
                        }
                    }
                }
            }            
             // Selecting ServicePort here runs OnConnectionTypeChanged, which sets the starting
             // baud, parity and stop bits that ComposeConnectionString relies on.
             GuidedConnectionType = ConnectionTypeCollection["ServicePort"];
             // The first listed port becomes the default, and LoadSettings may then replace it.
             // With no ports, GuidedPort stays null, and ComposeConnectionString returns an empty
             // list.
             if (PortCollection.Count > 0)
             {
                 GuidedPort = PortCollection[0];
             }

            // Load port and connection settings from persistent data.
            LoadSettings();           
            log.Info("Initialize connection model end");
        }

        #region "--- GuidedConnection Selection ---"
        /// <summary>
        /// This is created once in the constructor. Its private setter means the instance bound to
        /// a view is never replaced.
        /// </summary>
        public ObservableCollection<DeviceIdentity> PolledDeviceCollection { get; private set; }
        /// <summary>
        /// Each collection is built once in Initialize. OnConnectionTypeChanged and LoadSettings
        /// index into them by name, so those names must not change.
        /// </summary>
        public SelectionModelCollection BaudRateCollection { get; private set; }
        public SelectionModelCollection ParityCollection { get; private set; }
        public SelectionModelCollection StopBitsCollection { get; private set; }
        public SelectionModelCollection MasterTypeCollection { get; private set; }
        public SelectionModelCollection PortCollection { get; private set; }
        /// <summary>
        /// Setting this also applies the protocol defaults, which overwrite any baud, parity, stop
        /// bits, address or master type chosen beforehand.
        /// </summary>
        public SelectionModel GuidedConnectionType
        {
            // This returns the selection last set, which starts as the ServicePort entry after
            // Initialize.
            get
            {
                return _GuidedConnectionType;
            }

            set
            {
                // The field and its notification are updated before the defaults are applied. A
                // view sees the new protocol first and then each field that
                // OnConnectionTypeChanged resets.
                _GuidedConnectionType = value;
                OnPropertyChanged("GuidedConnectionType");
                OnConnectionTypeChanged(_GuidedConnectionType);
            }
        }

        /// <summary>
        /// OnConnectionTypeChanged and LoadSettings set this. ComposeConnectionString needs it to
        /// be non-null, because it reads StringID without a check.
        /// </summary>
        public SelectionModel GuidedBaudRate
        {
            get
            {
                return _GuidedBaudRate;
            }

            set
            {
                _GuidedBaudRate = value;
                OnPropertyChanged("GuidedBaudRate");
                OnBaudRateChanged(_GuidedBaudRate);
            }
        }

        void OnBaudRateChanged(SelectionModel _GuidedBaudRate)
        {

        }

        /// <summary>
        /// Setting this to null makes ComposeConnectionString return an empty list. PollDevice does
        /// not read it and sends the inherited Port value instead.
        /// </summary>
        public SelectionModel GuidedPort
        {
            get
            {
                return _GuidedPort;
            }

            set
            {
                _GuidedPort = value;
                OnPropertyChanged("GuidedPort");
                OnPortChanged(_GuidedPort);
            }
        }

        void OnPortChanged(SelectionModel Guidedport)
        {

        }

        public SelectionModel GuidedParity
        {
            get
            {
                return _GuidedParity;
            }

            set
            {
                _GuidedParity = value;
                OnPropertyChanged("GuidedParity");
                OnParityChanged(_GuidedParity);
            }
        }

        void OnParityChanged(SelectionModel parity)
        {

        }


        /// <summary>
        /// Protocol changes and LoadSettings set this. Both ComposeConnectionString and PollDevice
        /// read it without a null check.
        /// </summary>
        public SelectionModel GuidedStopBits
        {
            get
            {
                return _GuidedStopBits;
            }

            set
            {
                _GuidedStopBits = value;
                OnPropertyChanged("GuidedStopBits");
                OnStopBitsChanged(_GuidedStopBits);
            }
        }

        void OnStopBitsChanged(SelectionModel stopBits)
        {
    
        }

        /// <summary>
        /// Only the HART paths read this, as MASTER_TYPE in both ComposeConnectionString and
        /// PollDevice.
        /// </summary>
        public SelectionModel GuidedMasterType
        {
            get
            {
                return _GuidedMasterType;
            }

            set
            {
                _GuidedMasterType = value;
                OnPropertyChanged("GuidedMasterType");
                OnStopMasterType(_GuidedMasterType);
            }
        }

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
        /// OnConnectionTypeChanged sets this and the parity and stop-bits flags together: false for
        /// ServicePort and HartBell202, and true for the other three protocols.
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

        /// <summary>
        /// This flag is exposed for binding, and no method here reads it.
        /// </summary>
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
        /// ComposeConnectionString reads this as ADDRESS for the Modbus and service-port protocols,
        /// and for HART when RTS toggling is off.
        /// </summary>
        public int GuidedAddress
        {
            get
            {
                return _GuidedAddress;
            }
            set
            {
                _GuidedAddress = value;
                OnPropertyChanged("GuidedAddress");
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
        /// This stays null until a Modbus or HART protocol is chosen, because the ServicePort
        /// defaults that Initialize applies do not set it.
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

        /// <summary>
        /// ComposeConnectionString reads the backing field directly, so changes made here reach it
        /// the same way.
        /// </summary>
        public string GuidedDeviceTag
        {
            get
            {
                return _GuidedDeviceTag;
            }
            set
            {
                _GuidedDeviceTag = value;
                OnPropertyChanged("GuidedDeviceTag");
            }
        }

        /// <summary>
        /// For HART, ComposeConnectionString uses this flag to choose between the 0-15 range with
        /// DEVICE_TAG and the single address. PollDevice does not read it.
        /// </summary>
        public bool GuidedIsToggleRTS
        {
            get
            {
                return _GuidedIsToggleRTS;
               

            }
            set
            {
                _GuidedIsToggleRTS = value;
                OnPropertyChanged("GuidedIsToggleRTS");

            }
        }
        /// <summary>
        /// Nothing in this class reads this flag. It only raises its notification when set.
        /// </summary>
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
        /// <summary>
        /// This is exposed for binding, and no method here sets it.
        /// </summary>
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
        #endregion

        #region "--- command implementation ---"

        /// <summary>
        /// This passes the text to the PollDevice overload that takes a string. The parameterless
        /// PollDevice below ends by calling this method.
        /// </summary>
        public void PollDevices(string connectionString)
        {
            PollDevice(connectionString);
        }
        /// <summary>
        /// Builds a single polling property set from the current selections, unlike
        /// ComposeConnectionString, which builds every combination. Progress is reset first so the
        /// display starts from zero.
        /// </summary>
        internal void PollDevice()
        {
            PollProgress = 0;
            PolledDeviceConnectProgress = 0;
            NamedProperties namedProperties = new NamedProperties();
            // GuidedConnectionType is read before the switch, so it must be set. For ServicePort,
            // and for any name not listed below, CONNECTION_TYPE is the only property sent.
            namedProperties["CONNECTION_TYPE"] = GuidedConnectionType.Value;

            switch (GuidedConnectionType.Name)
            {
                case "ModbusTCP":
                    namedProperties["START_IPADDRESS"] = StartIPAddress;
                    namedProperties["END_IPADDRESS"] = EndIPAddress;
                    // The port number is sent as text, for example "502" with the default IPPort.
                    namedProperties["PORT"] = IPPort.ToString();
                    break;

                case "HartRS485":
                case "HartBell202":
                case "ModbusRTU":
                case "ModbusASCII":
                    
                    // This throws if PollAddressRange is null. ServicePort never sets it, so it
                    // keeps whatever the previous protocol left, or null on a fresh start.
                    namedProperties["ADDRESS_SET"] = PollAddressRange.ToString();
                    // PORT here is the inherited Port value, not GuidedPort.Name as in
                    // ComposeConnectionString.
                    namedProperties["PORT"] = Port;
                    // Unlike ComposeConnectionString, a "DontKnow" selection is not expanded here.
                    // The Value of the selected entry is sent as it is.
                    namedProperties["BAUDRATE"] = GuidedBaudRate.Value;
                    namedProperties["STOP_BITS"] = GuidedStopBits.Value;
                    namedProperties["PARITY"] = GuidedParity.Value;
                    if (GuidedConnectionType.Name == "HartBell202"
                       || GuidedConnectionType.Name == "HartRS485")
                    {
                        // Only the two HART protocols send MASTER_TYPE, and both Modbus serial
                        // protocols omit it.
                        namedProperties["MASTER_TYPE"] = GuidedMasterType.Value;
                    }
                    if (GuidedConnectionType.Name == "HartBell202")
                    {
                        // For Bell 202, polling always sends RTS toggling as false, whatever
                        // GuidedIsToggleRTS holds.
                        namedProperties["TOGGLES_RTS"] = false;
                    }
                    break;
                default:
                    break;

            }

            // The whole property set goes out through its string form as one connection string,
            // rather than a list.
            PollDevices(namedProperties.ToString());
        }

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

        public String PolledDeviceConnectTimeRemaining 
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
        /// Stops a running connection attempt, unhooks its handlers and sets the connector to null.
        /// </summary>
        public void StopPollConnect()
        {
            // This does nothing when no attempt is running, so a second call has no effect.
            if (_PollDeviceConnector != null)
            {
                _PollDeviceConnector.StopDeviceConnection();
                _PollDeviceConnector.ConnectionInProgress -= _PollDeviceConnector_ConnectionInProgress;
                _PollDeviceConnector.ConnectionCompleted -= _PollDeviceConnector_ConnectionCompleted;
                // The flags are cleared here directly. With the handlers removed, the completion
                // handler will not run for this connector.
                PollConnectionInProgress = false;
                PollDeviceConnectionInProgress = false;
                _PollDeviceConnector = null;
            }
        }

        /// <summary>
        /// Builds a fresh connector for each call, and the completion handler unhooks and releases
        /// it. The service URL comes from the OPCUAServiceUrl app setting.
        /// </summary>
        internal void ConnectPolledDevices(List<string> connectionStrings)
        {
            PollProgress = 0;

            // The flag is raised before the connector starts, so the view shows busy before the
            // first progress event arrives.
            PollConnectionInProgress = true;

            // A missing key gives null here, and that null is passed to ConnectDevice as it is.
            String opcServiceUrl = ConfigurationSettings.AppSettings["OPCUAServiceUrl"];
            // The connector gets the same inherited container, and its handlers are attached
            // before ConnectDevice starts so no early event is missed.
            _PollDeviceConnector = new DeviceConnector(_Container);
            _PollDeviceConnector.ConnectionInProgress += _PollDeviceConnector_ConnectionInProgress;
            _PollDeviceConnector.ConnectionCompleted += _PollDeviceConnector_ConnectionCompleted;
            // The whole list is handed over in one call, such as the strings from
            // ComposeConnectionString.
            _PollDeviceConnector.ConnectDevice(opcServiceUrl, connectionStrings, false);
        }

        /// <summary>
        /// Clears both in-progress flags before anything else, so the UI leaves its busy state
        /// whether or not a device connected.
        /// </summary>
        void _PollDeviceConnector_ConnectionCompleted(object sender, ProLink.Core.Client.Connection.DeviceConnectionEventArgs args)
        {
            // Both flags are cleared before the null check below, so they drop even when the
            // connector was already released.
            PollConnectionInProgress = false;
            PollDeviceConnectionInProgress = false;

            // This guards against the field having already been set to null, for example by
            // StopPollConnect.
            if (_PollDeviceConnector != null)
            {
                _PollDeviceConnector.ConnectionInProgress -= _PollDeviceConnector_ConnectionInProgress;
                _PollDeviceConnector.ConnectionCompleted -= _PollDeviceConnector_ConnectionCompleted;
                _PollDeviceConnector = null;
            }

            // DeviceConnected is set only to true, and only here. A failed attempt leaves it at
            // its previous value.
            if (args.IsDeviceConnected)
            {
                DeviceConnected = true;

                // When MainView is null, the connected state is recorded without notifying any
                // view.
                if (MainView != null)
                {
                    MainView.NotifyConnectionEstablished(DeviceConnected);
                }
            }
        }

        void _PollDeviceConnector_ConnectionInProgress(object sender, ProLink.Core.Client.Connection.DeviceConnectionEventArgs args)
        {
            // Both flags are raised on every progress event, including
            // PollDeviceConnectionInProgress, which ConnectPolledDevices does not set.
            PollConnectionInProgress = true;
            PollDeviceConnectionInProgress = true;

            if (args != null)
            {
                // TimeRemaining is only formatted when present. Otherwise the previous text stays
                // on display.
                if (args.TimeRemaining != null)
                {
                    // TimeRemaining is nullable, so it is cast to int only after the null check
                    // above.
                    PolledDeviceConnectTimeRemaining = GetFormatedTimeRemaining((int)args.TimeRemaining);
                }

                // Progress and status are copied on every non-null event, even when TimeRemaining
                // is absent.
                PolledDeviceConnectProgress = args.Progress;
                ConnectionStatus = args.Status;
            }
        }
        #endregion
    }
}
