using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProLink.Core;
using ProLink.Core.Util;
namespace ProLink.DA.Modbus
{
    /// <summary>
    /// To find the device based on the input.
    /// </summary>
    public class ModbusDeviceFinder : DeviceFinderBase, IDeviceFinder
    {
        #region Private Members

        /// <summary>
        /// Instance of Logger class to be used for logging
        /// </summary>
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Device type codes of the 5700 and 1600 families. Their software version is read from a
        /// different item and scaled by 100 instead of 10.
        /// </summary>
        private const int Device_5700C = 70;
        private const int Device_5700IS = 71;
        private const int Device_5700E = 72;
        private const int Device_5700FF = 73;
        private const int Device_5700PA = 74;
        private const int Device_1600C = 79; 
        #endregion

        #region Private Variables
        /// <summary>
        /// To get the data source for polling.
        /// </summary>
        private IModbusDataSource m_Source;

        /// <summary>
        /// Addresses to poll, in the order parsed from ADDRESS_SET.
        /// </summary>
        List<int> _DeviceAddressList = new List<int>();// temporary request to check product code for Modbus Serial
        /// <summary>
        /// Estimated poll time for one address in milliseconds, set by Initialize and subtracted
        /// from TimeRemaining after each address.
        /// </summary>
        int _SingleDevicePollTimeOut;
        #endregion

        #region Public Methods
        /// <summary>
        /// To get time remaining.
        /// </summary>
        /// <returns>timeRemaining</returns>
        public Int32 GetTimeRemaining()
        {
            return TimeRemaining;
        }

        /// <summary>
        /// To find the devices.
        /// </summary>
        public void Find()
        {
            // Set before the null check, so a call without properties returns with the flag still
            // true.
            _IsInProgress = true; //2.2.2-44
            // If No connection information given then get the default connection properties
            if (ConnectionProperties == null)
            {
                log.Error("Error. No ConnectionProperties information found..");
                return;
            }

            try
            {
                // for modbus, the idea is to start polling for device address #1...if nothing, then poll for next
                // until all possible addresses are scanned 

                // create a local copy of the datasource
                DiagnosticInfo info;
                String connectionType = ConnectionProperties["CONNECTION_TYPE"] as String;
                ChannelDefinition channelDefinition = DeviceRegistry.Configuration.GetChannelDefinition(connectionType);

                if (channelDefinition != null)
                {
                    // A separate data source, with its own configuration file from the channel
                    // definition, is used only for identifying devices.
                    IModbusDataSource dataSource = Activator.CreateInstance(TypeLoader.LoadType(channelDefinition.DeviceFinderDataSourceType)) as IModbusDataSource;
                    dataSource.ConfigurationPath = channelDefinition.DeviceFinderDataSourceConfigurationPath;
                    dataSource.ConnectionProperties = ConnectionProperties;
                    dataSource.Identity = new ModbusDeviceIdentity(ConnectionProperties);
                    dataSource.Initialize();
                    m_Source = dataSource;
                }

                // set our flags
                _IsInProgress = true;
                // Per-address polling window in milliseconds; MAX_TIMEOUT overrides the 1000 ms
                // default.
                int singleDevicePollTimeout = 1000;
                if (ConnectionProperties.ContainsKey("MAX_TIMEOUT"))
                {
                    singleDevicePollTimeout = ConnectionProperties.GetAsInteger("MAX_TIMEOUT");
                }

                ModbusDeviceIdentity modbusDeviceIdentity = null;

                // search to determine id
                IEnumerator<int> iAdresses = _DeviceAddressList.GetEnumerator();
                List<int> deviceAddressFound = new List<int>();

                // Addresses are scanned in list order until the list ends or a stop is requested;
                // every address is tried, even after one is found.
                while (!IsStop && iAdresses.MoveNext()) //2.2.2-44
                {
                    //
                    // Foreach address, look for a device
                    //

                    // set the search addr and get the data
                    bool isFound = false;
                    m_Source.Address = iAdresses.Current;
                    _CurrentPollDevice = iAdresses.Current.ToString();

                    modbusDeviceIdentity = new ModbusDeviceIdentity(ConnectionProperties);
                    modbusDeviceIdentity.Address = iAdresses.Current;

                    // Each address gets its own timer, so one silent address uses at most its
                    // window before the scan moves on.
                    HiPerfTimer timer = new HiPerfTimer();
                    // Start the timer and loop given address
                    timer.Start(singleDevicePollTimeout);

                    do
                    {
                        log.Debug("Polling for device Address " + iAdresses.Current.ToString());

                        OperationContext context = new OperationContext();
                        // Each read may retry up to three times, inside the timer-bounded loops
                        // below.
                        context.NumberOfRetry = 3;
                        
                        // read the device type code
                        Item deviceTypeItem = new Item("DeviceTypeCode");
                        ItemValueResult deviceTypeResult = null;

                        // read the output board type
                        Item outputBoardItem = new Item("OutputOptionBoard");
                        ItemValueResult outputBoardResult = null;

                        // Some devices answer the Transmitter Tag query reliably only
                        // after the tag has been read from the device at least once
                        Item deviceTagItem = new Item("TransmitterTag");
                        ItemValueResult itemValueResult = null;

                        // kep polling until the address of the device is found.
                        try
                        {
                            StatusCode statusCode;
                            // Repeats the type-code read until a good status, expiry or a stop.
                            do
                            {
                                // read the code
                                statusCode = m_Source.Read(context, deviceTypeItem, out deviceTypeResult, out info);
                                if (StatusCode.IsGood(statusCode))
                                {
                                    isFound = true;
                                }

                            } while (!IsStop && ((!IsStop && !timer.IsExpired) && !isFound));

                            // check if we got a type back
                            if (!StatusCode.IsGood(statusCode) || deviceTypeResult.Value == null || !deviceTypeResult.IsSuccess())
                            {
                                log.Debug("Polling for device Address " + iAdresses.Current.ToString() + " Not Found");
                                // Inside a do-while, continue jumps to the loop condition, so a
                                // failed read is retried until the address timer expires.
                                continue;
                            }

                            // set properties
                            modbusDeviceIdentity.DeviceTypeCode = Convert.ToInt32(deviceTypeResult.Value);

                            // set the timer back to start again
                            // Along with device type, we need board type value as well, to load the correct configuration file
                            // Track FMT Device is not listed under Modbus Serial ( OLO Pro link)
                            if (modbusDeviceIdentity.DeviceTypeCode != 21 && modbusDeviceIdentity.DeviceTypeCode != 40)
                            {
                                // A fresh timer gives the board read its own full window, separate
                                // from the time used on the type code.
                                timer = new HiPerfTimer();
                                timer.Start(singleDevicePollTimeout);

                                do
                                {
                                    // read the code
                                    statusCode = m_Source.Read(context, outputBoardItem, out outputBoardResult, out info);

                                } while (!IsStop && ((!IsStop && !timer.IsExpired) && !StatusCode.IsGood(statusCode)));

                                // A failed board read is not fatal; the device is still listed,
                                // with its default board type.
                                if (outputBoardResult != null && outputBoardResult.Value != null)
                                {
                                    modbusDeviceIdentity.BoardType = Convert.ToInt32(outputBoardResult.Value);
                                }
                            }
                            // reading the transmitter tag, so that if the polling for the board type is not successful also, we have the Texmitter type, 
                            // that can de used to set the  message boxes in device finder form combo box description
                            if (StatusCode.IsGood(m_Source.Read(context, deviceTagItem, out itemValueResult, out info)) && itemValueResult != null && itemValueResult.Value != null)
                            {
                                // The tag is read even when the board read failed, so the finder
                                // list can still describe the device.
                                modbusDeviceIdentity.DeviceTag = itemValueResult.Value.ToString();
                            }
                          
                            // Fill in misc. stuff
                            FillDeviceInfo(modbusDeviceIdentity);

                            // search for the device type in the hashatable
                            DeviceInformationDefinition deviceDefinition = null;

                            #region Orion specific 
                            // Type 61 is identified by board type together with a sub-type: board
                            // 22 takes ForkType, board 21 takes GasMeasurementType, and any other
                            // board uses 0.
                            if (modbusDeviceIdentity.DeviceTypeCode == 61)
                            {
                                ItemValueResultCollection itemValues = null;
                                DiagnosticInfoCollection errorList = null;
                                ItemCollection itemCollection = new ItemCollection();
                                // Adding these two parameters only for the Orion 0061 (Application Identifier) FORKTYPE OR GMT 
                                itemCollection.AddItems(new string[] { "GasMeasurementType", "ForkType" }); 
                                statusCode = m_Source.Read(context, itemCollection, out itemValues, out errorList);

                                if (StatusCode.IsGood(statusCode) && itemValues != null && itemValues.Count > 0)
                                {
                                    modbusDeviceIdentity.OrionDeviceBoardType = modbusDeviceIdentity.BoardType;

                                    // If the Device type is FORKTYPE
                                    if (modbusDeviceIdentity.OrionDeviceBoardType == 22)
                                    {
                                        modbusDeviceIdentity.OrionDeviceType = Convert.ToInt32(itemValues["ForkType"].Value);
                                    }
                                    // If the Device type is GMT
                                    else if (modbusDeviceIdentity.OrionDeviceBoardType == 21)
                                    {
                                        modbusDeviceIdentity.OrionDeviceType = Convert.ToInt32(itemValues["GasMeasurementType"].Value);
                                    }
                                    else
                                    {
                                        modbusDeviceIdentity.OrionDeviceType = 0;
                                    }
                                    // If the two-item read fails, deviceDefinition stays null and
                                    // the device is listed without a model name.
                                    deviceDefinition = DeviceRegistry.Configuration.GetOrionDeviceInformation((modbusDeviceIdentity.VendorCode).ToString(), (modbusDeviceIdentity.DeviceTypeCode).ToString(), (modbusDeviceIdentity.BoardType).ToString(), (modbusDeviceIdentity.OrionDeviceType).ToString());
                                }
                            }
                            #endregion orion
                            else
                            {
                                deviceDefinition = DeviceRegistry.Configuration.GetDeviceInformation((modbusDeviceIdentity.DeviceTypeCode).ToString());
                            }
                            // assign back
                            if (deviceDefinition!= null && !string.IsNullOrEmpty(deviceDefinition.Name))
                            {
                                modbusDeviceIdentity.DeviceModel = deviceDefinition.Name;

                                //Modification for device type code: 36 which has multiple board type versions.
                                if (modbusDeviceIdentity.DeviceTypeCode == 36 && modbusDeviceIdentity.BoardType == 5)
                                {
                                    modbusDeviceIdentity.DeviceModel = "2500";
                                }

                                //Modification for device type code: 42 but with BoardType 24
                                if (modbusDeviceIdentity.DeviceTypeCode == 42 && modbusDeviceIdentity.BoardType == 24)
                                {
                                    modbusDeviceIdentity.DeviceModel = "2700A CN";
                                }

                                // Modification for device type code: 41 but with BoardType 24
                                if (modbusDeviceIdentity.DeviceTypeCode == 41 && modbusDeviceIdentity.BoardType == 24)
                                {
                                    modbusDeviceIdentity.DeviceModel = "1700A CN";
                                }

                                // VendorCode 38 is 8712 EM /8732 EM and there is no dedicated MC , which is indicated with DeviceType code 60
                                if (modbusDeviceIdentity.DeviceTypeCode == 60 && modbusDeviceIdentity.VendorCode == 38)
                                {
                                    Item softwareRevisionItem = new Item("SoftwareRevision");
                                    ItemValueResult itemValueRes = null;
                                    statusCode = m_Source.Read(context, softwareRevisionItem, out itemValueRes, out info);

                                    if (StatusCode.IsGood(statusCode))
                                    {
                                        if (itemValueRes != null
                                            && itemValueRes.Value != null)
                                        {
                                            // Revision is kept in tenths. For example, 43 gives
                                            // 4.3 and the text "4.3x", because x is a literal
                                            // character in this format.
                                            modbusDeviceIdentity.SoftwareRevision = Convert.ToInt32(itemValueRes.Value);
                                            //Added code correctly to get the modbus version for this udt.
                                            modbusDeviceIdentity.VersionText = String.Format("{0:0.0x}", (modbusDeviceIdentity.SoftwareRevision / 10f));
                                        }

                                        // From revision 43 upward this device is the combined
                                        // model; below that it is the single model. A failed read
                                        // leaves the registry name.
                                        if (modbusDeviceIdentity.SoftwareRevision >= 43)
                                            modbusDeviceIdentity.DeviceModel = "8712EM/8732EM";
                                        else
                                            modbusDeviceIdentity.DeviceModel = "8732E";
                                    }
                                }
                                
                            }
                            //  Use Full Software Revision (TransmitterSoftwareVersionNumber) for 5700 family of products instead of 
                            // for the TransmitterSoftwareRevision
                            if (modbusDeviceIdentity.DeviceTypeCode == 43 || modbusDeviceIdentity.DeviceTypeCode == 44 || modbusDeviceIdentity.DeviceTypeCode == 72 || modbusDeviceIdentity.DeviceTypeCode == 73 || modbusDeviceIdentity.DeviceTypeCode == 65)
                            {
                                Item transmitterSoftwareVersionNoItem = new Item();
                                transmitterSoftwareVersionNoItem.Name = "TransmitterSoftwareVersionNumber";
                                ItemValueResult transmitterSoftwareVersionNoResult;
                                StatusCode retStatus;
                                retStatus = m_Source.Read(new OperationContext(), transmitterSoftwareVersionNoItem, out transmitterSoftwareVersionNoResult, out info);
                                if (StatusCode.IsGood(retStatus))
                                {
                                    int fullSoftwareRevision;
                                    // A value that fails to parse leaves 0, which is below every
                                    // threshold, so no full revision is stored.
                                    Int32.TryParse(transmitterSoftwareVersionNoResult.Value.ToString(), out fullSoftwareRevision);

                                        // The full revision is stored only when it is above the
                                        // family threshold; otherwise FullSoftwareRevision keeps
                                        // its earlier value.
                                        if ((fullSoftwareRevision > 800 && modbusDeviceIdentity.DeviceTypeCode == 43) || // NG
                                        (fullSoftwareRevision > 400 && modbusDeviceIdentity.DeviceTypeCode == 44) || // ST
                                        (fullSoftwareRevision > 120 && modbusDeviceIdentity.DeviceTypeCode == 72) || // E
                                        (fullSoftwareRevision > 100 && modbusDeviceIdentity.DeviceTypeCode == 73) || // FF
                                        (fullSoftwareRevision > 840 && modbusDeviceIdentity.DeviceTypeCode == 65)
                                    )
                                    {
                                        modbusDeviceIdentity.FullSoftwareRevision = fullSoftwareRevision;

                                    }
                                }


                            }
                            
                            // save the information in the hashtable
                            AddDeviceList(modbusDeviceIdentity);
                            deviceAddressFound.Add(iAdresses.Current);
                            log.Debug("Device Finder found the  device : Device Type code " + deviceTypeResult.Value);
                            // Ends the retry loop for this address after a successful
                            // identification.
                            isFound = true;
                        }
                        catch (Exception exception)
                        {
                            log.Error(exception.Message);
                        }

                    } while (!timer.IsExpired && !isFound);

                    // decrement the timeout
                    TimeRemaining -= _SingleDevicePollTimeOut;
                } // end for each address in list

                TimeRemaining = 0;

                // tell modbus dataSouce to close connection upon completion of retrying
                m_Source.Disconnect();

                // add final error messages for those devices not found
                if (_DeviceAddressList.Count != deviceAddressFound.Count)
                {
                    StringBuilder stb = new StringBuilder();
                    bool first = true;

                    foreach (int addr in _DeviceAddressList)
                    {
                        if (!deviceAddressFound.Contains(addr))
                        {
                            if (first)
                            {
                                stb.Append(addr.ToString());
                                first = false;
                            }
                            else
                            {
                                stb.Append(", ");
                                stb.Append(addr.ToString());
                            }
                        }
                    }
                    info = new DiagnosticInfo();
                    stb.Insert(0,"The System could not poll the following device(s){ ");
                    stb.AppendLine(" }");
                    stb.AppendLine("SerialPort was opened successfully");
                    info.AdditionalInfo = stb.ToString();

                    info.NamespaceUri = ProLinkNamespace.Connection;
                    info.SymbolicId = ModbusErrors.DeviceNotFound;
                    AddErrors(info);
                }
            }
            catch (Exception exception)
            {
                log.Error("Exception occurred in Find", exception);
            }

            // clean up any remains
            TimeRemaining = 0;
            _IsInProgress = false;
        }
        /// <summary>
        /// GetRtuTimeOutDelta. This method has been used to calculate exact step below 
        /// for step 3: to calculate rtu network timeout (RTU)
        /// </summary>
        /// <param name="baudrate"></param>
        /// <returns></returns>
        private int GetRtuTimeOutDelta(int baudrate)
        {
            switch (baudrate)
            {
                case 1200:
                    return 2;
                case 2400:
                    return 2;
                case 4800:
                    return 2;
                case 9600:
                    return 3;
                case 19200:
                    return 4;
                default:
                    return 4;
            }
        }
        /// <summary>
        /// Initializes the connection and identifications properties.
        /// </summary>
        /// <param name="connectionProperties">The connection properties.</param>
        public override void Initialize(NamedProperties connectionProperties)
        {
            // Must run before the rest, which reads ConnectionProperties as set by the base class.
            base.Initialize(connectionProperties);

            object value = null;
            ConnectionProperties.TryGetValue("ADDRESS_SET", out value);
            // A missing ADDRESS_SET becomes an empty string, which parses to an empty list, so
            // Find polls nothing.
            _DeviceAddressList = ParseToStringList(Convert.ToString(value));

            // Calculate "single_device_poll_time = modbus_network_timeout + 10ms "
            // modbus_network_timeout is calculated on the basis of transmission mode - 
            // ASCII, RTU or TCP--
            int single_device_poll_time = 1000; // default value
            String connType = ConnectionProperties["CONNECTION_TYPE"] as String;

            //Calculate modbus_network_timeout based on connection type just for Serial port - ASCII or RTU
            if (connType.Contains("ascii") || 
                connType.Contains("rtu")
                ) // network timeout calculation is for asscii or rtu mode only o	Modbus/Serial - ASCII 
            {
                // get the information 
                int nBaudRate = Convert.ToInt32(ConnectionProperties["BAUDRATE"]);
                int nStopBits = Convert.ToInt32(ConnectionProperties["STOP_BITS"]);
                int nParity = Convert.ToInt32(ConnectionProperties["PARITY"]);
                
                // the number of bits per character is derived by adding the start bit, 
                // the number of data bits, the number of stop bits and the parity bit.
                int nDataBits = 8;
                // Bits per character are 1 start bit, 8 data bits and the stop bits, plus 1 more
                // when parity is set.
                int nBitsPerChar = 1 + nDataBits + nStopBits;

                // if there is any parity bit, adding it
                if (nParity != 0)
                {
                    nBitsPerChar = nBitsPerChar + 1;
                }
                if (connType.Contains("ascii"))   // Modbus ascii
                {
                    // CHARACTERS PER SECOND DETERMINED BY UID
                    // CalculatedchardatasendperSecMfc is the characters send per sec by the Host
                    var calculatedchardatasendperSecMfc = (float)nBaudRate / (float)nBitsPerChar;
                    var dwtimeoutMfc = 60 / calculatedchardatasendperSecMfc; //number of seconds in 1 minute(60 sec) /calculatedchardatasendperSecMfc
                                                                             // Columnbiting 25 is the max time access value as per the Modbus Specifications
                    const int Columnbiting = 25;
                    //  Opentoclosenet is taken as 25 sec for Companion Board and BO050514 changes as opentoclosenet as 25
                    const int Opentoclosenet = 25;
                    var tempcalcDelayMFC = Columnbiting * dwtimeoutMfc;
                    var tempcalcTimeoutMFC = Opentoclosenet * dwtimeoutMfc;
                    // Max Turnaround time is 1.5 sec
                    const float Maxturn = 1.5F;
                    var networkTimeout = Maxturn + tempcalcDelayMFC + tempcalcTimeoutMFC;

                    // Example for 9600 baud, 1 stop bit, no parity: 10 bits per character gives
                    // 960 characters per second and 0.0625 per character. Then 1.5 + 25 × 0.0625 +
                    // 25 × 0.0625 = 4.625 s, which is 4625 ms.
                    single_device_poll_time = (int)(1000 * networkTimeout);
                }
                else if(connType.Contains("rtu"))   // Modbus Rtu
                {
                    //CalculatedchardatasendperSec is the characters send per sec by the Host
                    var calculatedchardatasendperSec = (float)nBitsPerChar / (float)nBaudRate;

                    // Columnbiting is the max time access value as per the Modbus Specifications
                    const int Columnbiting = 256;

                    // Get the delta 
                    int delta = GetRtuTimeOutDelta(nBaudRate);

                    // Example for 9600 baud and 10 bits per character: one character takes about
                    // 0.00104 s. Then 3 × 0.00104 × 257 ≈ 0.803 s, which is 803 ms.
                    single_device_poll_time = (int)(1000 * (delta * (calculatedchardatasendperSec + (calculatedchardatasendperSec * Columnbiting))));
                }
            }

            // network timeout calculation is complete... set the device poll time accordingly
            // 10 msec is for just the safety postelection
            _SingleDevicePollTimeOut = single_device_poll_time + 10;

            // single_net_device_poll_time = network_timeout for a single device * no. of devices in addresses.	
            TimeRemaining = (_DeviceAddressList.Count  * _SingleDevicePollTimeOut);
         }


        /// <summary>
        /// Parses a list of single addresses and inclusive ranges. For example, "1, 3-5" gives 1,
        /// 3, 4, 5, in input order and with duplicates kept.
        /// </summary>
        public List<Int32> ParseToStringList(string address)
        {
            List<Int32> listOfAddress = new List<Int32>();
            string[] strSets= address.Split(',');
            if (strSets != null)
            {
                foreach (String str in strSets)
                {
                    var value = str.Trim();
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Only the first two parts of a range are used. A range with start greater
                        // than end adds nothing, and text that is not a number throws
                        // FormatException.
                        String[] ssubSet = value.Split('-');
                        if (ssubSet != null && ssubSet.Length == 1)
                        {
                            listOfAddress.Add(Convert.ToInt32(value));
                        }
                        else
                        {
                            int start = Convert.ToInt32(ssubSet[0]);
                            int end = Convert.ToInt32(ssubSet[1]);
                            for (int i = start; i <= end; ++i)
                            {
                                listOfAddress.Add(i);
                            }
                        }
                    }
                }
            }
            return listOfAddress;
        }

        /// <summary>
        /// Retrieve MV50 manufacturer code, device id code, and software version revision.
        /// The response in the communications module of a 1700 or 2700 configured for
        /// MV50 protocol will recognize and process the command.
        /// </summary>
        /// <param name="deviceInfo">DeviceInfo object containing all information about the current device</param>
        private void FillDeviceInfo(DeviceIdentity deviceInfo)
        {
            Item vendor = new Item();
            vendor.Name = "ManufacturerIDCode";
            ItemValueResult vendorResult;
            DiagnosticInfo errorCode;
            m_Source.Read(new OperationContext(), vendor, out vendorResult, out errorCode);
            // Any non-null result is converted, even when the read status was not good.
            if (vendorResult != null)
            {
                deviceInfo.VendorCode = Convert.ToInt32(vendorResult.Value);
            }

            Item swItem = new Item();
            if (deviceInfo.DeviceTypeCode == Device_5700C ||
                deviceInfo.DeviceTypeCode == Device_5700IS ||
                deviceInfo.DeviceTypeCode == Device_5700E ||
                deviceInfo.DeviceTypeCode == Device_5700FF ||
                deviceInfo.DeviceTypeCode == Device_5700PA ||
                deviceInfo.DeviceTypeCode == Device_1600C)
            {
                swItem.Name = "TransmitterSoftwareVersionNumber";
            }
            else
            {
                swItem.Name = "TransmitterSoftwareRevision";
            }
            // Reset first, so a failed read leaves 0 instead of a value from another source.
            deviceInfo.SoftwareRevision = 0;
            ItemValueResult swItemResult;
            m_Source.Read(new OperationContext(), swItem, out swItemResult, out errorCode);

            if (swItemResult != null && swItemResult.Value != null)
            {
                deviceInfo.SoftwareRevision = Convert.ToInt32(swItemResult.Value);

                // Version text is produced only for vendor codes 31 and 38; for other vendors
                // VersionText is left as it was.
                if (deviceInfo.VendorCode == 31
                    || deviceInfo.VendorCode == 38
                    )
                {
                    switch (deviceInfo.DeviceTypeCode)
                    {
                        case Device_5700C:
                        case Device_5700IS:
                        case Device_5700E:
                        case Device_5700FF:
                        case Device_5700PA:
                        case Device_1600C:
                            // These families report hundredths. For example, 120 becomes "1.2x",
                            // while other devices use tenths, so 43 becomes "4.3x".
                            deviceInfo.VersionText = String.Format("{0:0.0x}", (deviceInfo.SoftwareRevision / 100f));
                            break;
                        default:
                            deviceInfo.VersionText = String.Format("{0:0.0x}", (deviceInfo.SoftwareRevision / 10f));
                            break;
                    }
                }
            }
        }

        #endregion
    }
}
