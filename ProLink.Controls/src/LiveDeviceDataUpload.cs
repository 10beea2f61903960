/*
 * Writes upload/download items to a live device: it turns encoded item names into the device
 * writes they imply, then sends the plain values to the device in one batch. Before sending, items
 * whose names carry a curve or sensor suffix switch the device's curve or sensor selection,
 * indexed items write their index selectors, and listed password items are decrypted. On Modbus
 * connections, a write to a serial connection setting may prompt the user when several devices
 * share the port. After a good batch, the data source and serial channel are reconfigured to the
 * new address, baud rate, parity and stop bits. The prompt answers are kept in instance fields, so
 * one instance carries them across calls, and a second Write overload takes a target address and
 * skips all connection-setting handling.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DA.Modbus;
using ProLink.MessageBox;


namespace ProLink.Controls
{
    public class LiveDeviceDataUpload : IDeviceDataUpload
    {
        private ClientNDDADevice _device;
        /// <summary>
        /// Set once the user answers No or Cancel to the shared-port warning for a baud, parity or
        /// stop-bit setting; from then on, each such setting makes Write return Good without
        /// writing, for the life of this instance.
        /// </summary>
        private Boolean dontWriteConParms = false;
        /// <summary>
        /// Set once the user gives any answer other than No or Cancel to that warning; later baud,
        /// parity and stop-bit settings are then queued without asking again.
        /// </summary>
        private Boolean writeAutomatically = false;
        /// <summary>
        /// True when Find counted more than one Modbus device on this device's port at construction
        /// time; only then does Write compare and prompt for connection-setting changes.
        /// </summary>
        private Boolean _isMultiDrop = false;
        /// <summary>
        /// Set in the constructor for any connection type containing "modbus" whose identity
        /// address is not 111; it gates all connection-setting handling in the first batch Write.
        /// </summary>
        private Boolean isModbusRtu = false;
        /// <summary>
        /// Used only to record failures while the connection is reconfigured.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Replacing the device here does not recompute isModbusRtu or _isMultiDrop, which keep the
        /// values found for the device passed to the constructor.
        /// </summary>
        public ClientNDDADevice Device
        {
            get { return _device; }
            set { _device = value; }
        }

        public LiveDeviceDataUpload(ClientNDDADevice device)
        {
            _device = device;
            if (_device != null && _device.Identity.ConnectionType.Contains("modbus") && _device.Identity.Address != 111)
            {
                this.isModbusRtu = true;
                // Find runs once here, so a port that becomes shared later is not detected.
                this._isMultiDrop = Find();
            }
        }

        /// <summary>
        /// Passes the values straight to the device with a new OperationContext; none of the name
        /// decoding, decryption or connection handling of the other overloads is applied.
        /// </summary>
        public StatusCode Write(ItemValueCollection itemsToWrite, out ItemResultCollection result, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            return this._device.Write(new OperationContext(), itemsToWrite, out result, out diagnosticInfoCollection);

        }

        /// <summary>
        /// Decodes each item and collects the plain values for a single batch write at the end,
        /// while indexed values and selectors go to the device at once. Selector writes made in the
        /// loop stay on the device even if the call returns early. Returns Bad only when a
        /// connection setting has a null value; an early Good also ends the call without the batch
        /// write.
        /// </summary>
        public StatusCode Write(UploadDownloadItemCollection itemsToWrite, out UploadDownloadResultItemCollection result, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemValueCollection itemValueCollection = new ItemValueCollection();
            result = new UploadDownloadResultItemCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            String sensorName = string.Empty;
            // Becomes true once any item is a serial connection setting on a Modbus connection; it
            // then decides whether the connection is reconfigured after the batch.
            Boolean isConnectionParameter = false;

            foreach (UploadDownloadItem item in itemsToWrite)
            {
                if (item.ItemName.Contains("//*CurveNumber"))
                {
                    string[] listItemName = item.ItemName.Split(new string[] { "//*CurveNumber" }, StringSplitOptions.RemoveEmptyEntries);
                    item.ItemName = listItemName[0];
                    ushort curveIndex = Convert.ToUInt16(listItemName[1]);

                    if (this._device.ReadValue<ushort>("CurveConfigurationIndex") != curveIndex)
                    {
                        this._device.Write("CurveConfigurationIndex", curveIndex);
                    }
                }
                
                // For example, "TempSensorIndexNumber2" splits into "Temp" and "2";
                // "TempSensorIndexNumber" gives a single part and is left as it is.
                if (item.ItemName.Contains("SensorIndexNumber"))
                {
                    string[] listItemName = item.ItemName.Split(new string[] { "SensorIndexNumber" }, StringSplitOptions.RemoveEmptyEntries);

                    if (listItemName.Length > 1)
                    {
                        // SensorIndexSP is written only when the identity has a sensor index that
                        // differs from the suffix, so a null identity index never triggers this
                        // write.
                        if (_device.Identity.sensorIndex != null && _device.Identity.sensorIndex != listItemName[1])
                        {
                            Device.Write("SensorIndexSP", listItemName[1]);
                        }

                        // The prefix becomes the name sent in the batch, through sensorName below,
                        // while the item itself keeps its full name.
                        sensorName = listItemName[0];
                        item.SensorIndex = listItemName[1];
                    }                    
                }

                ItemValue itemValue = new ItemValue(item.ItemName);

                // sensorName applies only to the sensor item that set it and is cleared once used.
                if (sensorName != string.Empty)
                {
                    itemValue.Name = sensorName;
                    sensorName = string.Empty;
                }

                itemValue.Value = item.Value;

                // Each indexed selector is written directly to the device ahead of the item's own
                // value.
                foreach (IndexedItem indexedItem in item.IndexItemList)
                {
                    _device.Write(indexedItem.ItemName, indexedItem.Index);
                }


                // These five names carry encrypted text, which is decrypted and trimmed before it
                // is sent; when the device has the IsModbusTCP feature enabled, the value goes as
                // given.
                if (item.ItemName == "AdminPwd" || item.ItemName == "OperatorPwd" || item.ItemName == "WiFi_PreSharedKey"
                    || item.ItemName == "OfflineDisplayMenuPassword" || item.ItemName == "ConstantBatchModePassword")
                {
                    if (item.Value != null && !Device.IsFeatureEnabled("IsModbusTCP"))
                    {
                        string decryptPassword = EncryptionDecryption.Decrypt(item.Value.ToString(), string.Empty);
                        item.Value = decryptPassword.Trim();
                        itemValue.Value = item.Value;
                    }
                }

                // Names are matched by substring, so any name containing one of these eight keys
                // counts as a connection setting.
                if (isModbusRtu)
                {
                    if (item.ItemName.Contains("ModbusSlaveAddress") || item.ItemName.Contains("RS485StopBitsSetting")
                                  || item.ItemName.Contains("RS485BaudRateSetting") || item.ItemName.Contains("RS485ParitySetting")
                                  || item.ItemName.Contains("Modbus_Address") || item.ItemName.Contains("CommunicationsStopBits")
                                  || item.ItemName.Contains("CommunicationsBaudRate") || item.ItemName.Contains("CommunicationsParity"))
                    {
                        // Returning here ends the whole call before the batch write, so values
                        // queued from earlier items are not sent.
                        if (item.Value == null)
                        {
                            return StatusCode.Bad;
                        }
                        isConnectionParameter = true;
                        // On a single-device port, the setting is queued with no comparison or
                        // prompt.
                        if (this._isMultiDrop)
                        {
                            // CheckRTUDisconnection is true only when the new value differs from
                            // the current connection; an unchanged value returns Good here at
                            // once, and neither this item nor any later one is written.
                            if (!CheckRTUDisconnection(item.ItemName, item.Value.ToString()))
                            {
                                return StatusCode.Good;
                            }

                            // For baud rate, parity and stop bits, the answer is remembered in
                            // writeAutomatically or dontWriteConParms; the address branch below
                            // asks every time and stores nothing.
                            if (!item.ItemName.Contains("ModbusSlaveAddress") && !item.ItemName.Contains("Modbus_Address"))
                            {
                                if (!writeAutomatically)
                                {
                                    if (dontWriteConParms)
                                    {
                                        return StatusCode.Good;
                                    }

                                    var _result = MessageBoxResults.Yes;

                                    // Invoke runs the message box on the UI thread and blocks
                                    // until the user answers; _result starts as Yes and is
                                    // overwritten by that answer.
                                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                    (Action)(() =>
                                    {
                                        _result = ProlinkMessageBox.Show(_device.Context.ResourceProvider.GetString("MultiDroppedConnectionWarning")
                                            , _device.Context.ResourceProvider.GetString("ProLinkIII"),
                                            MessageBoxButtons.YesNoAll, MessageBoxImage.Warning);
                                    }));

                                    // Any other answer counts as consent and is remembered, so no
                                    // later baud, parity or stop-bit setting asks again.
                                    if (_result == MessageBoxResults.No || _result == MessageBoxResults.Cancel)
                                    {
                                        dontWriteConParms = true;
                                        return StatusCode.Good;
                                    }
                                    else
                                    {
                                        writeAutomatically = true;
                                    }
                                }
                            }
                            else
                            {
                                // An address change prompts on each occurrence; the answer is not
                                // kept in either field.
                                var _result = MessageBoxResults.Yes;
                                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                (Action)(() =>
                                {
                                    _result = ProlinkMessageBox.Show(_device.Context.ResourceProvider.GetString("MultiDroppedConnectionWarning")
                           , _device.Context.ResourceProvider.GetString("ProLinkIII"),
                                        MessageBoxButtons.YesNoAll, MessageBoxImage.Warning);
                                }));
                                if (_result == MessageBoxResults.No || _result == MessageBoxResults.Cancel)
                                {
                                    // Declining ends the call with Good, and nothing from this
                                    // batch is written.
                                    return StatusCode.Good;
                                }
                            }
                        }
                    }
                }

                // Plain items join the batch, except PulseScalingUnits, which is dropped; items
                // with an index type are written on their own to IndexItemName immediately.
                if (item.IndexType == IndexType.None)
                {
                    if (item.ItemName != "PulseScalingUnits")
                        itemValueCollection.Add(itemValue);
                 }
                else
                {
                    _device.Write(item.IndexItemName, item.Value);
                }

            }
            ItemResultCollection results = new ItemResultCollection();

            StatusCode statecode = StatusCode.Good;

            // mds is null for a non-Modbus data source, which skips the reconnection step below.
            ModbusDataSource mds = Device.DataSource as ModbusDataSource;
            statecode = this._device.Write(new OperationContext(), itemValueCollection, out results, out diagnosticInfoCollection);

            // After a batch that contained TransmitterMode, the thread blocks for 2000 ms before
            // the connection handling and the return.
            if (itemValueCollection.Contains("TransmitterMode"))
            {
                Thread.Sleep(2000);
            }

            // Reconfiguration follows only a good batch result, so a rejected write leaves the
            // current connection settings in place.
            if (isConnectionParameter && StatusCode.IsGood(statecode) && mds != null)
            {
                // isDynamicChange is raised only around the reconfiguration;
                // HandleDeviceDynamicConnection catches its own exceptions, so the reset to false
                // always runs.
                mds.isDynamicChange = true;
                HandleDeviceDynamicConnection(itemValueCollection);
                // The result stays Good whatever the reconfiguration did, since failures there are
                // only logged.
                statecode=StatusCode.Good;
                mds.isDynamicChange = false;
            }
            // Only each result's name is copied into the output; per-item status codes are not
            // carried over.
            if (results != null)
            {
                foreach (ItemResult itemResult in results)
                {
                    UploadDownloadResultItem uploadDownloadResultItem = new UploadDownloadResultItem(itemResult.Name);
                    result.Add(uploadDownloadResultItem);
                }
            }
            return statecode;
        }


        /// <summary>
        /// Reports whether writing value would change the live connection: the item name picks the
        /// connection property to compare, baud codes are mapped to rates first, and any other name
        /// returns false. The switch needs exact names while Write matches by substring, so a
        /// longer name that merely contains a key also returns false.
        /// </summary>
        private Boolean CheckRTUDisconnection(string itemName, string value)
        {
            // The comparison works on a clone and never changes the data source's own properties.
            NamedProperties nameProp = Device.DataSource.ConnectionProperties.Clone(); ;

            if (nameProp == null)
            {
                return false;
            }

            switch (itemName)
            {
                case "Modbus_Address":
                case "ModbusSlaveAddress":
                    if ((string)nameProp["ADDRESS"] != value)
                    {
                        return true;
                    }
                    break;

                case "RS485StopBitsSetting":
                case "CommunicationsStopBits":
                    if ((string)nameProp["STOP_BITS"] != value)
                    {
                        return true;
                    }
                    break;

                case "RS485BaudRateSetting":
                case "CommunicationsBaudRate":
                    // Example: with a current BAUDRATE of "9600", code "3" maps to the same rate
                    // and gives false, while code "4" gives "19200" and true.
                    if ((string)nameProp["BAUDRATE"] != GetBaudRateValue(value))
                    {
                        return true;
                    }
                    break;

                case "RS485ParitySetting":
                case "CommunicationsParity":
                    if ((string)nameProp["PARITY"] != value)
                    {
                        return true;
                    }
                    break;


            }
            return false;
        }


        /// <summary>
        /// Builds new connection properties from the batch values and applies them to the data
        /// source. For a serial RTU or ASCII channel, it also sets the channel's own port settings
        /// and then reopens the port. Any exception is logged and swallowed, so whatever was
        /// applied before the failure stays in place.
        /// </summary>
        public void HandleDeviceDynamicConnection(ItemValueCollection _valueCollection)
        {
            try
            {
                NamedProperties nameProp = Device.DataSource.ConnectionProperties.Clone();

                // The Communications keys are applied after the RS485 keys, so when a batch holds
                // both, the Communications value wins; baud is mapped from its code, and the other
                // values are stored as given.
                if (_valueCollection.Contains("RS485BaudRateSetting"))
                {
                    nameProp["BAUDRATE"] = GetBaudRateValue(_valueCollection["RS485BaudRateSetting"].Value.ToString());
                }
                if (_valueCollection.Contains("CommunicationsBaudRate"))
                {
                    nameProp["BAUDRATE"] = GetBaudRateValue(_valueCollection["CommunicationsBaudRate"].Value.ToString());
                }
                if (_valueCollection.Contains("RS485ParitySetting"))
                {
                    nameProp["PARITY"] = _valueCollection["RS485ParitySetting"].Value.ToString();
                }
                if (_valueCollection.Contains("CommunicationsParity"))
                {
                    nameProp["PARITY"] = _valueCollection["CommunicationsParity"].Value.ToString();
                }
                if (_valueCollection.Contains("RS485StopBitsSetting"))
                {
                    nameProp["STOP_BITS"] = _valueCollection["RS485StopBitsSetting"].Value.ToString();
                }
                if (_valueCollection.Contains("CommunicationsStopBits"))
                {
                    nameProp["STOP_BITS"] = _valueCollection["CommunicationsStopBits"].Value.ToString();
                }
                if (_valueCollection.Contains("ModbusSlaveAddress"))
                {
                    nameProp["ADDRESS"] = _valueCollection["ModbusSlaveAddress"].Value.ToString();
                }
                if (_valueCollection.Contains("Modbus_Address"))
                {
                    nameProp["ADDRESS"] = _valueCollection["Modbus_Address"].Value.ToString();
                }
                // The data source receives the full merged set, so unchanged properties keep their
                // cloned values.
                this.Device.DataSource.SetConnectionParameters(nameProp);

                ModbusDataSource modbusDataSource = Device.DataSource as ModbusDataSource;
                
                if(modbusDataSource != null)
                {
                    // Only settings present in the batch are copied onto the channel, read from
                    // the merged properties, so the channel matches what the data source was
                    // given.
                    if (modbusDataSource.Channel is ModbusSerialRTUChannel)
                    {
                        ModbusSerialRTUChannel modbusSerialRTUChannel = modbusDataSource.Channel as ModbusSerialRTUChannel;

                        if(modbusSerialRTUChannel == null)
                        {
                            return;
                        }
                        if (_valueCollection.Contains("RS485BaudRateSetting") || _valueCollection.Contains("CommunicationsBaudRate"))
                        {
                            // Convert.ToUInt32 throws on a non-numeric baud string, which lands in
                            // the catch below and skips the reopen.
                            modbusSerialRTUChannel.BaudRate = Convert.ToUInt32(nameProp["BAUDRATE"]);
                        }
                        if (_valueCollection.Contains("RS485ParitySetting") || _valueCollection.Contains("CommunicationsParity"))
                        {
                            GetUpdatedParity(modbusSerialRTUChannel, (string)nameProp["PARITY"]);
                        }
                        if (_valueCollection.Contains("RS485StopBitsSetting") || _valueCollection.Contains("CommunicationsStopBits"))
                        {
                            GetUpdatedStopBits(modbusSerialRTUChannel, (string)nameProp["STOP_BITS"]);
                        }

                        // The port is closed and reopened only after all new fields have been
                        // assigned to the channel.
                        modbusSerialRTUChannel.CloseSerialPort();
                        modbusSerialRTUChannel.TryToReopenPort();
                    }
                    else if (modbusDataSource.Channel is ModbusSerialASCIIChannel)
                    {
                        // The type test above ensures this cast yields a channel.
                        ModbusSerialASCIIChannel modbusSerialASCIIChannel = modbusDataSource.Channel as ModbusSerialASCIIChannel;
                        if (_valueCollection.Contains("RS485BaudRateSetting") || _valueCollection.Contains("CommunicationsBaudRate"))
                        {
                            modbusSerialASCIIChannel.BaudRate = Convert.ToUInt32(nameProp["BAUDRATE"]);
                        }
                        if (_valueCollection.Contains("RS485ParitySetting") || _valueCollection.Contains("CommunicationsParity"))
                        {
                            GetUpdatedParity(modbusSerialASCIIChannel, (string)nameProp["PARITY"]);
                        }
                        if (_valueCollection.Contains("RS485StopBitsSetting") || _valueCollection.Contains("CommunicationsStopBits"))
                        {
                            GetUpdatedStopBits(modbusSerialASCIIChannel, (string)nameProp["STOP_BITS"]);
                        }

                        modbusSerialASCIIChannel.CloseSerialPort();
                        modbusSerialASCIIChannel.TryToReopenPort();
                    }
                }

            }
            catch (Exception ex)
            {
                log.Error(ex.Message + " error while changing connection parameters dynamically");
            }
        }

        /// <summary>
        /// Maps device baud codes "0" to "7" onto 1200, 2400, 4800, 9600, 19200, 38400, 57600 and
        /// 115200; any other string, including a rate already in bits per second, is returned
        /// unchanged. Example: "5" gives "38400", and "9600" stays "9600".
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
        /// Maps parity codes "0", "1" and "2" to None, Odd and Even on the RTU channel; any other
        /// code leaves the channel's parity as it was.
        /// </summary>
        public void GetUpdatedParity(ModbusSerialRTUChannel channel, string newParity)
        {
            if (newParity == "0")
            {
                channel.m_PortParity = System.IO.Ports.Parity.None;
            }
            else if (newParity == "1")
            {
                channel.m_PortParity = System.IO.Ports.Parity.Odd;
            }
            else if (newParity == "2")
            {
                channel.m_PortParity = System.IO.Ports.Parity.Even;
            }
        }
        /// <summary>
        /// Codes 0, 1 and 2 give One, One and Two, as a port cannot be opened with no stop bits;
        /// any other code leaves the stop bits unchanged.
        /// </summary>
        public void GetUpdatedStopBits(ModbusSerialRTUChannel channel, string newStopBits)
        {
            if (newStopBits == "0")
            {
                channel.m_PortStopBits = System.IO.Ports.StopBits.One;
            }
            else if (newStopBits == "1")
            {
                channel.m_PortStopBits = System.IO.Ports.StopBits.One;
            }
            else if (newStopBits == "2")
            {
                channel.m_PortStopBits = System.IO.Ports.StopBits.Two;
            }
        }

        /// <summary>
        /// Same parity mapping as the RTU overload, applied to an ASCII channel; unknown codes
        /// leave the parity unchanged.
        /// </summary>
        public void GetUpdatedParity(ModbusSerialASCIIChannel channel, string newParity)
        {
            if (newParity == "0")
            {
                channel.m_PortParity = System.IO.Ports.Parity.None;
            }
            else if (newParity == "1")
            {
                channel.m_PortParity = System.IO.Ports.Parity.Odd;
            }
            else if (newParity == "2")
            {
                channel.m_PortParity = System.IO.Ports.Parity.Even;
            }
        }
        /// <summary>
        /// The ASCII counterpart of the RTU stop-bit mapping above, with the same codes and
        /// results.
        /// </summary>
        public void GetUpdatedStopBits(ModbusSerialASCIIChannel channel, string newStopBits)
        {
            if (newStopBits == "0")
            {
                channel.m_PortStopBits = System.IO.Ports.StopBits.One;
            }
            else if (newStopBits == "1")
            {
                channel.m_PortStopBits = System.IO.Ports.StopBits.One;
            }
            else if (newStopBits == "2")
            {
                channel.m_PortStopBits = System.IO.Ports.StopBits.Two;
            }
        }

        /// <summary>
        /// Decides whether the port is shared by counting ClientNDDADevice entries in the UI device
        /// list that are Modbus, not at address 111, and on this device's port. This device counts
        /// too if it is in the list, so two matches are needed. Returns false when the device is
        /// not an IDeviceUI or the list holds one device or fewer.
        /// </summary>
        public Boolean Find()
        {
            Boolean isMultiDrop = false;
            IDeviceUI deviceUi = _device as IDeviceUI;
            if (deviceUi != null)
            {
                int deviceCount = 0;
                DeviceCollection deviceCollection = deviceUi.GetDevices();
                if (deviceCollection != null && deviceCollection.Count > 1)
                {
                    foreach (var val in deviceCollection.OfType<ClientNDDADevice>())
                    {
                        // Devices are linked only by equal Port values, and the connection type is
                        // matched by substring.
                        if (val.Identity.ConnectionType.Contains("modbus") && val.Identity.Address != 111 &&
                            val.Identity.Port == _device.Identity.Port)
                        {
                            deviceCount++;
                        }
                    }
                }
                if (deviceCount > 1)
                {
                    isMultiDrop = true;
                }
            }
            return isMultiDrop;
        }



        /// <summary>
        /// Writes to the device at the given address, with the same item decoding as the other
        /// batch overload and the address passed to every write. It has no connection-setting
        /// checks, prompts or reconfiguration.
        /// </summary>
        public StatusCode Write(UploadDownloadItemCollection itemsToWrite, out UploadDownloadResultItemCollection result, out DiagnosticInfoCollection diagnosticInfoCollection, Int32 address)
        {
            ItemValueCollection itemValueCollection = new ItemValueCollection();
            result = new UploadDownloadResultItemCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            String sensorName = string.Empty;

            foreach (UploadDownloadItem item in itemsToWrite)
            {
                if (item.ItemName.Contains("//*CurveNumber"))
                {
                    string[] listItemName = item.ItemName.Split(new string[] { "//*CurveNumber" }, StringSplitOptions.RemoveEmptyEntries);
                    item.ItemName = listItemName[0];
                    ushort curveIndex = Convert.ToUInt16(listItemName[1]);

                    if (this._device.ReadValue<ushort>("CurveConfigurationIndex") != curveIndex)
                    {
                        this._device.Write("CurveConfigurationIndex", curveIndex);
                    }
                }

                if (item.ItemName.Contains("SensorIndexNumber"))
                {
                    string[] listItemName = item.ItemName.Split(new string[] { "SensorIndexNumber" }, StringSplitOptions.RemoveEmptyEntries);

                    if (listItemName.Length > 1)
                    {
                        if (_device.Identity.sensorIndex != null && _device.Identity.sensorIndex != listItemName[1])
                        {
                            Device.Write("SensorIndexSP", listItemName[1]);
                        }

                        sensorName = listItemName[0];
                        item.SensorIndex = listItemName[1];
                    }
                }

                ItemValue itemValue = new ItemValue(item.ItemName);

                if (sensorName != string.Empty)
                {
                    itemValue.Name = sensorName;
                    sensorName = string.Empty;
                }

                itemValue.Value = item.Value;

                foreach (IndexedItem indexedItem in item.IndexItemList)
                {
                    // Selectors go to the same address as the values they index.
                    _device.Write(indexedItem.ItemName, indexedItem.Index, address);
                }


                if (item.ItemName == "AdminPwd" || item.ItemName == "OperatorPwd" || item.ItemName == "WiFi_PreSharedKey"
                    || item.ItemName == "OfflineDisplayMenuPassword" || item.ItemName == "ConstantBatchModePassword")
                {
                    if (item.Value != null && !Device.IsFeatureEnabled("IsModbusTCP"))
                    {
                        string decryptPassword = EncryptionDecryption.Decrypt(item.Value.ToString(), string.Empty);
                        item.Value = decryptPassword.Trim();
                        itemValue.Value = item.Value;
                    }
                }
                
                if (item.IndexType == IndexType.None)
                {
                    if (item.ItemName != "PulseScalingUnits")
                        itemValueCollection.Add(itemValue);
                }
                else
                {
                    _device.Write(item.IndexItemName, item.Value, address);
                }

            }
            ItemResultCollection results = new ItemResultCollection();

            StatusCode statecode = StatusCode.Good;
            // An empty batch sends nothing and returns Good with an empty result set.
            if (itemValueCollection.Count > 0)
            {
                statecode = this._device.Write(new OperationContext(), itemValueCollection, out results, out diagnosticInfoCollection, address);

                if (itemValueCollection.Contains("TransmitterMode"))
                {
                    // As in the other overload, a batch containing TransmitterMode blocks the
                    // thread for 2000 ms before returning.
                    Thread.Sleep(2000);
                }
            }
            
            if (results != null)
            {
                foreach (ItemResult itemResult in results)
                {
                    UploadDownloadResultItem uploadDownloadResultItem = new UploadDownloadResultItem(itemResult.Name);
                    result.Add(uploadDownloadResultItem);
                }
            }
            return statecode;
        }
    }
}
