/*
 * Writes a widget's pending ("hot") item values to the device and reports when the device rejects
 * them. On a Modbus connection whose address is not 111, if any serial-link or slave-address item
 * is pending, Execute may warn about other devices on the same port. It then writes the items one
 * by one and, after each good write, moves the data source and serial channel to the written
 * settings through HandleDeviceDynamicConnection. A final write of all hot items follows. Success
 * starts an async refresh, and failure shows an error box, built from NoteMessage for vendor code
 * 31 and from the status message lines otherwise.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using System.Linq;
using ProLink.Core.Configuration;
using ProLink.MessageBox;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using ProLink.DA.Modbus;
using System.IO.Ports;
using ProLink.DA.HART;
using ItemCollection = ProLink.Core.ItemCollection;



namespace ProLink.DeviceUI
{
    /// <summary>
    /// The string-to-setting helpers (GetBaudRateValue and the GetUpdatedParity and
    /// GetUpdatedStopBits overloads) are public and can be called on their own. NoteMessage depends
    /// on _stringProvider, which only Execute sets.
    /// </summary>
    public class WriteHotItemsOperation : OperationBase
    {
        
        public WriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Written to only in HandleDeviceDynamicConnection, where a failed reconnect is logged
        /// instead of thrown.
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Assigned at the start of every Execute call, so NoteMessage and the error boxes must run
        /// after that assignment.
        /// </summary>
        private IResourceProvider _stringProvider;

        /// <summary>
        /// Returns true only when the final status is good, after queuing a refresh. It returns
        /// false when the user declines the multi-drop warning or the device rejects a value.
        /// </summary>
        public override bool Execute()
        {
            _stringProvider = _DeviceWidget.Context.ResourceProvider;
            // Snapshot taken before any write; its Count later decides whether the final bulk
            // write runs, even after some items were cleared as hot in the loop.
            ItemValueCollection _allHotValues = _DeviceWidget.GetHotItems();
            ItemValueCollection _partialSuccessValueCollection = new ItemValueCollection();
            StatusCode _status = StatusCode.Good;

            bool multiDropped = false;
            // Contains is case-sensitive, so only a connection type with lowercase "modbus"
            // counts. The type is read from the context's device but the address from the widget's
            // device.
            if (_DeviceWidget.Context.Device.Identity.ConnectionType.Contains("modbus") && _DeviceWidget.Device.Identity.Address != 111)
            {
                multiDropped = true;
            }

            if (multiDropped)
            {
                // Null when the data source is not Modbus; the per-item writes still happen, but
                // the connection is then not updated.
                ModbusDataSource ds = _DeviceWidget.Device.DataSource as ModbusDataSource;
                // Only these eight names send the write down the item-by-item path; any other set
                // of hot items goes straight to the bulk write.
                if (_allHotValues.Contains("RS485BaudRateSetting") || _allHotValues.Contains("RS485ParitySetting") ||
                    _allHotValues.Contains("RS485StopBitsSetting") || _allHotValues.Contains("ModbusSlaveAddress") ||
                    _allHotValues.Contains("CommunicationsStopBits") || _allHotValues.Contains("CommunicationsBaudRate") ||
                    _allHotValues.Contains("CommunicationsParity") || _allHotValues.Contains("Modbus_Address"))
                {
                    ItemValueCollection _Itemvalues = new ItemValueCollection();
                    ItemCollection _Itemcollection = new ItemCollection();

                    // The prompt appears only when Find sees more than one matching device on this
                    // port. No or Unknown returns false before anything is written.
                    if (Find() == true)
                    {
                        MessageBoxResults result = ProlinkMessageBox.Show(_DeviceWidget.Device.Context.ResourceProvider.GetString("MultiDroppedConnectionWarning"),
                        _DeviceWidget.Device.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
                        if (result == MessageBoxResults.No || result == MessageBoxResults.Unknown)
                        {
                            return false;
                        }
                    }

                    // The loop covers every hot item, not just the link items. Both collections
                    // keep growing, so with three hot items the writes send one, then two, then
                    // three values.
                    foreach (var i in _allHotValues)
                    {
                        Item varietm = new Item(i);
                        _Itemcollection.Add(varietm);
                        _Itemvalues.Add(i);

                        // Overwritten on every pass. Because entering this branch means
                        // _allHotValues is non-empty, the bulk write below always replaces this
                        // status.
                        _status = _DeviceWidget.WriteHotItems(_Itemvalues);

                        if (StatusCode.IsGood(_status))
                        {
                            if (ds != null)
                            {
                                // The flag is raised only around clearing and reconnecting.
                                // HandleDeviceDynamicConnection catches its own exceptions, so the
                                // reset below still runs if reconnecting fails.
                                ds.isDynamicChange = true;
                                _DeviceWidget.ClearHotItems(_Itemcollection);
                                // Receives the whole accumulated collection, so link settings
                                // written on earlier passes are applied again each time.
                                HandleDeviceDynamicConnection(_Itemvalues);
                                ds.isDynamicChange = false;
                            }
                        }
                    }
                } 
            }

           

            // With no hot items this is skipped, and _status keeps its initial Good, so the method
            // refreshes and returns true.
            if (_allHotValues.Count > 0)
            {
                _status = _DeviceWidget.WriteHotItems();
            }
          

            if (StatusCode.IsGood(_status) && _partialSuccessValueCollection.Count <= 0)
            {
                _DeviceWidget.RefreshAsync();
                return true;
            }
            else
            {
                // Vendor code 31 takes a separate message path. In that path, the device's status
                // text is not shown.
                if (Device.Identity.VendorCode == 31)
                {
                    DataItem flowcal = _DeviceWidget.GetItem("FlowCalFactor_Str10");
                    string combinedMessage;


                    // Only when the flow calibration factor is among the failed pending items are
                    // its help text and label shown. In that case the help window is opened on
                    // each of the three named widgets that exists in the context.
                    if (flowcal != null && flowcal.IsHot)
                    {
                        _DeviceWidget.ShowControlHelp(_DeviceWidget.ResourceProvider.GetString("FlowCalFactor_Str10Description"));
                        _DeviceWidget.ShowControlLabel(_DeviceWidget.ResourceProvider.GetString("FlowCalFactor_Str10"));
                        IDeviceWidget characterizationPropGridWidget = Device.Context.GetWidget("characterizationPropertyGridWidget");
                        if (characterizationPropGridWidget != null)
                        {
                            Widget characterizationPropGridControl = characterizationPropGridWidget.Widget as Widget;
                            if (characterizationPropGridControl != null)
                                characterizationPropGridControl.ShowHelpWindow();
                        }
                        characterizationPropGridWidget = Device.Context.GetWidget("Task1TSeriesSensorTypeCharacterizationScreen");
                        if (characterizationPropGridWidget != null)
                        {
                            Widget characterizationPropGridControl = characterizationPropGridWidget.Widget as Widget;
                            if (characterizationPropGridControl != null)
                                characterizationPropGridControl.ShowHelpWindow();
                        }
                        characterizationPropGridWidget = Device.Context.GetWidget("Task1OtherSensorTypeCharacterizationScreen");
                        if (characterizationPropGridWidget != null)
                        {
                            Widget characterizationPropGridControl = characterizationPropGridWidget.Widget as Widget;
                            if (characterizationPropGridControl != null)
                                characterizationPropGridControl.ShowHelpWindow();
                        }
                    }
                    // Empty unless a write-protection message or a feature note applies. The
                    // result is looked up through GetString again before it is placed between the
                    // rejection text and the timestamp.
                    combinedMessage = NoteMessage();
                    ProlinkMessageBox.Show(_stringProvider.GetString("TransmitterRejectedValue") + "\n\n" + _stringProvider.GetString(combinedMessage) + " \n \n" + DateTime.Now.ToString(),
                   _stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                }
                else
                {
                StringBuilder _messageBuilder = new StringBuilder();
                _messageBuilder.Append(_stringProvider.GetString("TransmitterRejectedValue"));
                _messageBuilder.Append("\r\n");
                if (!string.IsNullOrEmpty(_status.Message))
                {
                    string _prefix = _stringProvider.GetString("Device") + ": ";
                    bool _first = true;
                    // Each CRLF-separated line becomes a resource key. Only the first line carries
                    // the localized "Device: " prefix, and later lines get the same number of
                    // spaces so they align: an 8-character prefix gives 8 spaces.
                    foreach(string _message in _status.Message.Split(new string[]{"\r\n"},StringSplitOptions.None))
                    {
                        _messageBuilder.Append(_prefix);
                        _messageBuilder.Append(_stringProvider.GetString(_message));
                        _messageBuilder.Append("\r\n");
                        if (_first)
                        {
                            _prefix = new string(' ',_prefix.Length);
                            _first = false;
                        }
                    }
                }
                _messageBuilder.Append(DateTime.Now.ToString());

                ProlinkMessageBox.Show(_messageBuilder.ToString(),_stringProvider.GetString("ProLinkIII"),MessageBoxButtons.OK, MessageBoxImage.Error);

           }
              
                // Reached on any non-good status, after the error box has been closed.
                return false;
            }

        }

        /// <summary>
        /// Starts from a copy of the current connection properties and overrides BAUDRATE, PARITY,
        /// STOP_BITS and ADDRESS for each link item present. It hands the result to the data
        /// source, then sets an RTU or ASCII serial channel directly and reopens its port. When
        /// both the RS485 and the Communications variant of a setting are present, the later
        /// assignment (the Communications one) wins.
        /// </summary>
        public void HandleDeviceDynamicConnection(ItemValueCollection _valueCollection)
        {
            try
            {
                if (_valueCollection == null)
                    return;

                NamedProperties newConnectionParams = (_DeviceWidget.Device.DataSource.ConnectionProperties).Clone();


                if (_valueCollection.Contains("RS485BaudRateSetting"))
                {

                    // A device code becomes a rate string, for example "4" gives "19200".
                    newConnectionParams["BAUDRATE"] = GetBaudRateValue(_valueCollection["RS485BaudRateSetting"].Value.ToString());
                }



                if (_valueCollection.Contains("CommunicationsBaudRate"))
                {

                    newConnectionParams["BAUDRATE"] = GetBaudRateValue(_valueCollection["CommunicationsBaudRate"].Value.ToString());
                }

                if (_valueCollection.Contains("RS485ParitySetting"))
                {

                    // Stored as the raw device code; GetUpdatedParity translates it for the
                    // channel below.
                    newConnectionParams["PARITY"] = _valueCollection["RS485ParitySetting"].Value.ToString();

                }

                if (_valueCollection.Contains("CommunicationsParity"))
                {

                    newConnectionParams["PARITY"] = _valueCollection["CommunicationsParity"].Value.ToString();

                }

                if (_valueCollection.Contains("RS485StopBitsSetting"))
                {

                    newConnectionParams["STOP_BITS"] = _valueCollection["RS485StopBitsSetting"].Value.ToString();
                }

                if (_valueCollection.Contains("CommunicationsStopBits"))
                {

                    newConnectionParams["STOP_BITS"] = _valueCollection["CommunicationsStopBits"].Value.ToString();
                }


                if (_valueCollection.Contains("ModbusSlaveAddress"))
                {

                    newConnectionParams["ADDRESS"] = _valueCollection["ModbusSlaveAddress"].Value.ToString();
                }

                if (_valueCollection.Contains("Modbus_Address"))
                {

                    newConnectionParams["ADDRESS"] = _valueCollection["Modbus_Address"].Value.ToString();
                }


                // The data source receives all edits at once, after every override above has been
                // applied.
                _DeviceWidget.Device.DataSource.SetConnectionParameters(newConnectionParams);

                ModbusDataSource ds = Device.DataSource as ModbusDataSource;
                if (ds != null && ds.Channel is ModbusSerialRTUChannel)
                {
                    ModbusSerialRTUChannel channel = ds.Channel as ModbusSerialRTUChannel;
                    if (channel == null)
                        return;
                    if (_valueCollection.Contains("RS485BaudRateSetting") || _valueCollection.Contains("CommunicationsBaudRate"))
                    {
                        // An unmapped code passes through GetBaudRateValue unchanged, and then a
                        // non-numeric string throws here. That exception is caught and logged
                        // below, and the port is then not reopened.
                        channel.BaudRate = Convert.ToUInt32(newConnectionParams["BAUDRATE"]);
                    }
                    if (_valueCollection.Contains("RS485ParitySetting") || _valueCollection.Contains("CommunicationsParity"))
                    {
                        GetUpdatedParity(channel, (string)newConnectionParams["PARITY"]);
                    }

                    if (_valueCollection.Contains("RS485StopBitsSetting") || _valueCollection.Contains("CommunicationsStopBits"))
                    {
                        GetUpdatedStopBits(channel, (string)newConnectionParams["STOP_BITS"]);
                    }


                    // The new baud rate, parity and stop bits take effect only when the port is
                    // closed and opened again.
                    channel.CloseSerialPort();
                    channel.TryToReopenPort();
                }
                else if (ds != null && ds.Channel is ModbusSerialASCIIChannel)
                {
                    // Same steps as the RTU branch, using the ASCII overloads of the parity and
                    // stop-bit helpers.
                    ModbusSerialASCIIChannel channel = ds.Channel as ModbusSerialASCIIChannel;

                    if (channel == null)
                        return;

                    if (_valueCollection.Contains("RS485BaudRateSetting") || _valueCollection.Contains("CommunicationsBaudRate"))
                    {
                        channel.BaudRate = Convert.ToUInt32(newConnectionParams["BAUDRATE"]);
                    }
                    if (_valueCollection.Contains("RS485ParitySetting") || _valueCollection.Contains("CommunicationsParity"))
                    {

                        GetUpdatedParity(channel, (string)newConnectionParams["PARITY"]);
                    }

                    if (_valueCollection.Contains("RS485StopBitsSetting") || _valueCollection.Contains("CommunicationsStopBits"))
                    {

                        GetUpdatedStopBits(channel, (string)newConnectionParams["STOP_BITS"]);
                    }

                    channel.CloseSerialPort();
                    channel.TryToReopenPort();





                }
            }
            catch (Exception e)
            {
                // Swallowed after logging, so Execute continues with its remaining item writes and
                // the final bulk write.
                log.Error(e.Message + " error while changing connection parameters dynamically");
            }

        }

        /// <summary>
        /// Codes "0", "1" and "2" give None, Odd and Even. Any other string leaves the channel's
        /// parity as it was.
        /// </summary>
        public void GetUpdatedParity(ModbusSerialRTUChannel channel, string newParity)
        {
            if (newParity == "0")
            {
                channel.m_PortParity = Parity.None;
            }
            else
               if (newParity == "1")
            {
                channel.m_PortParity = Parity.Odd;
            }
            else
               if (newParity == "2")
            {
                channel.m_PortParity = Parity.Even;
            }


        }

        /// <summary>
        /// Maps the device stop-bit code to a port setting: "0" and "1" are One, as a port cannot be
        /// opened with no stop bits, and "2" is Two. Any other code leaves the setting unchanged.
        /// </summary>
        public void GetUpdatedStopBits(ModbusSerialRTUChannel channel, string newStopBits)
        {
            if (newStopBits == "0")
            {
                channel.m_PortStopBits = StopBits.One;
            }
            else
               if (newStopBits == "1")
            {
                channel.m_PortStopBits = StopBits.One;
            }
            else
               if (newStopBits == "2")
            {
                channel.m_PortStopBits = StopBits.Two;
            }



        }

        /// <summary>
        /// Counts listed devices that are Modbus, not at address 111 and on the same Port as this
        /// widget's device. The current device also matches when it is in the list, so a second
        /// match on the port is enough to return true.
        /// </summary>
        public bool Find()
        {
            bool multiDropped = false;
            // When the context device is not an IDeviceUI, or fewer than two devices are listed,
            // the count stays 0 and no warning is shown.
            IDeviceUI ui = _DeviceWidget.Context.Device as IDeviceUI;
            if (ui != null)
            {
                int count = 0;
                DeviceCollection Devicecollection = ui.GetDevices();
                if (Devicecollection != null && Devicecollection.Count > 1)
                {
                    foreach (var device in Devicecollection.Select(x => x.Identity))
                    {
                        if (device.ConnectionType.Contains("modbus") && device.Address != 111 && device.Port == _DeviceWidget.Device.Identity.Port)

                        {
                            count++;
                        }
                    }

                }

                if (count > 1)
                {
                    multiDropped = true;
                }

            }

            return multiDropped;




        }

        /// <summary>
        /// Codes "0" to "7" map to 1200, 2400, 4800, 9600, 19200, 38400, 57600 and 115200. Any
        /// other input is returned unchanged, so "9600" stays "9600".
        /// </summary>
        public string GetBaudRateValue(string newBaudRate)
        {

            switch (newBaudRate)
            {
                case "0":
                    newBaudRate = "1200";
                    break;

                case "1":
                    newBaudRate = "2400";
                    break;

                case "2":
                    newBaudRate = "4800";
                    break;

                case "3":
                    newBaudRate = "9600";
                    break;

                case "4":
                    newBaudRate = "19200";
                    break;

                case "5":
                    newBaudRate = "38400";
                    break;

                case "6":
                    newBaudRate = "57600";
                    break;

                case "7":
                    newBaudRate = "115200";
                    break;



            }

            return newBaudRate;
        }

        /// <summary>
        /// ASCII counterpart of the RTU overload, with the same code-to-parity mapping and the same
        /// no-change default.
        /// </summary>
        public void GetUpdatedParity(ModbusSerialASCIIChannel channel, string newParity)
        {
            if (newParity == "0")
            {
                channel.m_PortParity = Parity.None;
            }
            else
               if (newParity == "1")
            {
                channel.m_PortParity = Parity.Odd;
            }
            else
               if (newParity == "2")
            {
                channel.m_PortParity = Parity.Even;
            }


        }

        /// <summary>
        /// ASCII counterpart of the RTU overload, with the same stop-bit mapping and the same
        /// no-change default.
        /// </summary>
        public void GetUpdatedStopBits(ModbusSerialASCIIChannel channel, string newStopBits)
        {
            if (newStopBits == "0")
            {
                channel.m_PortStopBits = StopBits.One;
            }
            else
               if (newStopBits == "1")
            {
                channel.m_PortStopBits = StopBits.One;
            }
            else
               if (newStopBits == "2")
            {
                channel.m_PortStopBits = StopBits.Two;
            }



        }
        /// <summary>
        /// A write-protection message always takes precedence. Otherwise a feature note label is
        /// returned only for the flow configuration widgets when the gas calculation item is
        /// pending and not connected, and when the device's feature set matches the expression
        /// chosen by its type code. In every other case the result is empty.
        /// </summary>
        string NoteMessage()
        {

            string noteMessage = string.Empty;
            string NoteMessageAutoWrite = string.Empty;

            NoteMessageAutoWrite = Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage();
            if (!string.IsNullOrEmpty(NoteMessageAutoWrite))
            {
                noteMessage = NoteMessageAutoWrite;

            }
            else if (_DeviceWidget.Definition.Name == "FlowConfigurationPropertyGridWidget" || _DeviceWidget.Definition.Name.Contains("ConfigIOFlowScreenWidget"))
            {
                DataItem enbleGasItem = _DeviceWidget.GetItem("EnableGasStdVolCalcs");
                IProLinkControl featurecontrol = _DeviceWidget.GetControl("FeatureNote");
                if (featurecontrol != null && enbleGasItem != null && enbleGasItem.IsHot && enbleGasItem.Status == IOStatus.NotConnected)
                {
                    switch (_DeviceWidget.Device.Identity.DeviceTypeCode)
                    {

                        case 65:
                            if (_DeviceWidget.Device.IsFeatureSetMatch("API Or ED Or Gas Or NOC"))
                            {
                                noteMessage = _stringProvider.GetString(featurecontrol.Definition.Label);
                            }
                            break;
                        case 70:
                            // At software revision 120 or below the wider expression is tried
                            // first. Above that, and when the wider one fails, only the narrower
                            // expression is checked.
                            if (_DeviceWidget.Device.Identity.SoftwareRevision <= 120 &&
                                _DeviceWidget.Device.IsFeatureSetMatch("API Or ED Or Gas Or IsAdvancePhaseMeasurement"))
                            {
                                noteMessage = _stringProvider.GetString(featurecontrol.Definition.Label);
                            }
                            else if (_DeviceWidget.Device.IsFeatureSetMatch("API Or ED Or Gas"))
                            {
                                noteMessage = _stringProvider.GetString(featurecontrol.Definition.Label);
                            }
                            break;
                        case (37):
                        case (39):
                        case (41):
                            if (_DeviceWidget.Device.IsFeatureSetMatch("Gas Or IsPVREnabled"))
                            {
                                noteMessage = _stringProvider.GetString(featurecontrol.Definition.Label);
                            }
                            break;
                        case (36):
                        case (38):
                        case (42):
                        case (361):
                            if (_DeviceWidget.Device.IsFeatureSetMatch("API Or ED Or Gas Or IsPVREnabled Or FCFeature"))
                            {
                                noteMessage = _stringProvider.GetString(featurecontrol.Definition.Label);
                            }
                            break;
                        case 50:
                            if (_DeviceWidget.Device.IsFeatureSetMatch("API Or ED Or Gas Or IsPVREnabled"))
                            {
                                noteMessage = _stringProvider.GetString(featurecontrol.Definition.Label);
                            }
                            break;

                        // Device type codes not listed above use the narrowest expression.
                        default:
                            if (_DeviceWidget.Device.IsFeatureSetMatch("API Or ED Or Gas"))
                            {
                                noteMessage = _stringProvider.GetString(featurecontrol.Definition.Label);
                            }
                            break;
                    }
                }

            }
            return noteMessage;
        }
    }
}
