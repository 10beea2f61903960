/*
 * Scans a list of Modbus device addresses behind one TCP endpoint and identifies each device that
 * answers. Initialize reads the port, start IP and address set from the connection properties and
 * seeds the TimeRemaining estimate. Find then runs Run synchronously: Run builds a data source
 * from the channel definition and polls each address for its device type code. For each device
 * that answers, it reads the board type, tag, vendor and firmware values, resolves a model name
 * from the device registry and records the device with AddDeviceList. Addresses that never answer
 * are collected into one diagnostic error at the end, and Initialize must come before Find because
 * Run depends on the fields it sets.
 */
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Util;
using System.Net;
using System;
using System.Linq;
using ProLink.Core.Configuration;
using System.Text;
using System.ComponentModel;
using NLog;

namespace ProLink.DA.Modbus
{
    public class ModbusTCPDeviceFinder : DeviceFinderBase, IDeviceFinder
    {
        #region ctor


        public ModbusTCPDeviceFinder()
        {
        }

        #endregion ctor

        #region Fields

        /// <summary>
        /// Device type codes of the 5700 family, compared against DeviceTypeCode to pick the
        /// revision item, the version scaling and the firmware thresholds.
        /// </summary>
        private const int Device_5700C = 70;
        private const int Device_5700IS = 71;
        private const int Device_5700E = 72;
        private const int Device_5700FF = 73;
        private const int Device_5700PA = 74;
        /// <summary>
        /// Created in Run from the channel definition and reused for every address; only its
        /// Address changes between polls.
        /// </summary>
        private IModbusDataSource m_Source;
        private IPAddress _IPAddress;
        private int _Port;

        /// <summary>
        /// Per-address budget used only to estimate TimeRemaining, not as a read timeout;
        /// Initialize overwrites the 300 with 2000.
        /// </summary>
        private int _SingleDevicePollTimeOut = 300;
        private List<int> _DeviceAddressList = new List<int>();
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Explicit interface members forward to the base class members of the same name.
        /// </summary>
        NamedProperties IDeviceFinder.ConnectionProperties
        {
            get { return ConnectionProperties; }
        }

        DiagnosticInfoCollection IDeviceFinder.GetErrors()
        {
            return this.GetErrors();
        }

        #endregion Fields

        #region Find

        /// <summary>
        /// If PORT cannot be converted, the exception is logged and the default 502 stays in place.
        /// An unparsable START_IPADDRESS is not caught here and propagates to the caller.
        /// </summary>
        public override void Initialize(NamedProperties connectionProperties)
        {
            base.Initialize(connectionProperties);
            _DeviceAddressList = new List<int>();
            _Port = 502;

            try
            {
                _Port = Convert.ToInt32(ConnectionProperties["PORT"]);
            }
            catch (Exception exce)
            {
                log.Error("Exception Captured", exce);
            }

            _IPAddress = IPAddress.Parse(ConnectionProperties["START_IPADDRESS"] as string);
            _DeviceAddressList = NamedProperties.ToList(ConnectionProperties["ADDRESS_SET"] as string);

            _SingleDevicePollTimeOut = 2000;
            // Gives an estimate of 2000 ms per address, so five addresses give 10000 ms; Run
            // lowers it by the same step once for each address it polls.
            TimeRemaining = _DeviceAddressList.Count * _SingleDevicePollTimeOut;
        }

        public int GetTimeRemaining()
        {
            return TimeRemaining;
        }

        /// <summary>
        /// Blocks until the whole address list is scanned, stopped or setup fails.
        /// </summary>
        public void Find()
        {
            _IsInProgress = true;
            Run();
        }

        protected uint reverseBytesArray(uint ip)
        {
            return (UInt32)BitConverter.ToInt32(BitConverter.GetBytes(ip).Reverse().ToArray(), 0);
        }

        // convert byte array into IP address uint.
        protected uint ipToUint(byte[] ipBytes)
        {
            ByteConverter bc = new ByteConverter();
            UInt32 address = 0;
            int pos = 24;

            // Convert IP address bytes to uint
            foreach (byte b in ipBytes)
            {
                // First byte should be treated differently, 
                // as its the leading byte from the left
                // dotted notation.
                if (address == 0)
                {
                    address = (UInt32)bc.ConvertTo(b, typeof(UInt32)) << pos;
                    pos -= 8;
                }
                else
                {
                    // we need to do some bitwise shift operations.
                    // to get each byte of the address.
                    if (pos >= 8)
                    {
                        address += ((UInt32)bc.ConvertTo(b, typeof(UInt32))) << pos;
                    }
                    else
                    {
                        address += ((UInt32)bc.ConvertTo(b, typeof(UInt32)));
                    }

                    pos -= 8;
                }
            }
            return address;
        }

        /// <summary>
        /// Lazily yields every address from start to end inclusive, as strings; if start is above
        /// end, nothing is yielded.
        /// </summary>
        public IEnumerable<string> GetIPRange(IPAddress startIP, IPAddress endIP)
        {
            var sIP = ipToUint(startIP.GetAddressBytes());
            var eIP = ipToUint(endIP.GetAddressBytes());

            while (sIP <= eIP)
            {
                yield return new IPAddress(reverseBytesArray(sIP)).ToString();
                sIP++;
            }
        }

        private void Run()
        {
            if (ConnectionProperties == null)
            {
                log.Error("Error. No ConnectionProperties information found..");
                return;
            }

            DiagnosticInfo diag = null;
            _IsInProgress = true;
            // Upper bound in milliseconds for each retry loop per address, 10 s unless MAX_TIMEOUT
            // is present.
            int timeout = 10000;
            if (ConnectionProperties.ContainsKey("MAX_TIMEOUT"))
                timeout = this.ConnectionProperties.GetAsInteger("MAX_TIMEOUT");

            var reg = new Item { Name = "DeviceTypeCode"};

            ItemValueResult readResult = null;
            ModbusDeviceIdentity deviceInfo = null;
            var itr = _DeviceAddressList.GetEnumerator();
            List<int> notConnectedData = new List<int>();

            try
            {
                // Writes the parsed endpoint back into the shared properties, because the data
                // source created below is given this same property set.
                ConnectionProperties["IPADDRESS"] = _IPAddress.ToString();
                ConnectionProperties["PORT"] = _Port.ToString();
                string channeltype = ConnectionProperties["CONNECTION_TYPE"] as string;
                ChannelDefinition chan = DeviceRegistry.Configuration.GetChannelDefinition(channeltype);

                if (chan != null)
                {
                    // The data source type comes from the channel definition's
                    // DeviceFinderDataSourceType and is created by reflection. If no channel
                    // matches CONNECTION_TYPE, m_Source is left unassigned here.
                    IModbusDataSource source = Activator.CreateInstance(TypeLoader.LoadType(chan.DeviceFinderDataSourceType)) as IModbusDataSource;
                    source.ConfigurationPath = chan.DeviceFinderDataSourceConfigurationPath;
                    source.ConnectionProperties = this.ConnectionProperties;
                    source.Identity = new ModbusDeviceIdentity(this.ConnectionProperties);
                    source.Initialize();
                    m_Source = source;
                }
            }
            catch (Exception e)
            {
                // Any setup failure ends the scan at once, with no devices polled and no time
                // remaining.
                log.Error(e);
                _IsInProgress = false;
                IsStop = true;
                TimeRemaining = 0;  
                return;
            }

           // IsStop is checked before each address and inside every retry loop, so a stop ends the
           // scan at the next check.
           while (!IsStop && itr.MoveNext())
            {
                var timer = new HiPerfTimer();

                timer.Start(timeout);

                try
                {
                    // Records which address is being polled for progress reporting.
                    _CurrentPollDevice = itr.Current.ToString();
                    bool bFound = false;
                    m_Source.Address = itr.Current;
                    deviceInfo = new ModbusDeviceIdentity(ConnectionProperties);
                    deviceInfo.Address = itr.Current;

                    log.Debug("Polling for device Address " + itr.Current.ToString());
                    var ctx = new OperationContext {NumberOfRetry = 3};
                    diag = null;
                    StatusCode s;
                    // Retries the DeviceTypeCode read until it succeeds, the timer expires or a
                    // stop is requested; the doubled IsStop test comes to the same condition.
                    do
                    {
                        s = ((IDataSource)m_Source).Read(ctx, reg, out readResult, out diag);
                        if (StatusCode.IsGood(s) == true)
                        {
                            bFound = true;
                        }
                    } while (!IsStop && !(IsStop || timer.IsExpired || bFound));

                    // An address that never gave a good type code is reported as not found. The
                    // continue skips the decrement at the bottom of the loop, so each address
                    // lowers TimeRemaining only once.
                    if (StatusCode.IsGood(s) == false)
                    {
                        log.Debug("Polling for device Address " + itr.Current.ToString() + " Not Found");
                        notConnectedData.Add(itr.Current);
                        TimeRemaining -= _SingleDevicePollTimeOut;
                        continue;
                    }

                    //Device Type Code did response back then..
                    var item1 = new Item {Name = "OutputOptionBoard"};

                    //New MVD Board Type
                    ItemValueResult board_type = null;
                    //New Transmitter Tag
                    var tag = new Item("TransmitterTag");
                    ItemValueResult readResult2 = null;

                    // A fresh timer gives the board-type and tag reads their own full timeout.
                    timer = new HiPerfTimer();
                    timer.Start(timeout);
                    StatusCode s1 = StatusCode.Bad;
                    StatusCode s2 = StatusCode.Bad;

                    // Loops until either read succeeds or the timer expires. A thrown read is
                    // logged and retried, so a partly filled deviceInfo is possible: one of
                    // BoardType or DeviceTag may be set and the other not.
                    do
                    {
                        try
                        {
                            s1 = ((IDataSource)m_Source).Read(ctx, item1, out board_type, out diag);
                            if (StatusCode.IsGood(s1) == true)
                            {
                                deviceInfo.BoardType = Convert.ToInt32(board_type.Value);
                            }
                            s2 = ((IDataSource)m_Source).Read(ctx, tag, out readResult2, out diag);
                            if (StatusCode.IsGood(s2) == true && readResult2 != null)
                            {
                                deviceInfo.DeviceTag = readResult2.Value.ToString();
                            }
                        }
                        catch (Exception re)
                        {
                            log.Error(re.Message);
                        }
                    } while (!(timer.IsExpired) && !(StatusCode.IsGood(s1) || StatusCode.IsGood(s2)));

                    //Device Type Code did response back then..
                    if (StatusCode.IsGood(s) && readResult.Value != null && readResult.IsSuccess())
                    {
                        DeviceInformationDefinition node = null;
                        // Must be set before FillDeviceInfo, which picks the revision item and the
                        // version scaling from DeviceTypeCode.
                        deviceInfo.DeviceTypeCode = Convert.ToInt32(readResult.Value);
                        // Fills the vendor code before the registry lookups below use it.
                        FillDeviceInfo(deviceInfo);
                        // Type code 61 needs a second lookup key. Board type 22 takes the ForkType
                        // value and 21 takes GasMeasurementType, and any other board gives 0. If
                        // this combined read fails, node stays null and the generic model name is
                        // not applied.
                        if (deviceInfo.DeviceTypeCode == 61)
                        {
                            ItemValueResultCollection orion_dev_type = null;
                            DiagnosticInfoCollection orion_diag = null;
                            var orion_read_items = new ItemCollection();
                            orion_read_items.AddItems("GasMeasurementType", "ForkType");

                            s = ((IDataSource)m_Source).Read(ctx, orion_read_items, out orion_dev_type, out orion_diag);

                            if (StatusCode.IsGood(s) && orion_dev_type != null && orion_dev_type.Count > 0)
                            {
                                deviceInfo.OrionDeviceBoardType = deviceInfo.BoardType;
                                if (deviceInfo.OrionDeviceBoardType == 22) // 22 - Fork
                                    deviceInfo.OrionDeviceType = Convert.ToInt32(orion_dev_type["ForkType"].Value);
                                else if (deviceInfo.OrionDeviceBoardType == 21) // 21 - Gas
                                    deviceInfo.OrionDeviceType = Convert.ToInt32(orion_dev_type["GasMeasurementType"].Value);
                                else
                                    deviceInfo.OrionDeviceType = 0;
                                node = DeviceRegistry.Configuration.GetOrionDeviceInformation(deviceInfo.VendorCode.ToString(), deviceInfo.DeviceTypeCode.ToString(), deviceInfo.BoardType.ToString(), deviceInfo.OrionDeviceType.ToString());
                            }
                        }
                        else
                        {
                            // All other types resolve their model from the type code alone.
                            node = DeviceRegistry.Configuration.GetDeviceInformation(deviceInfo.DeviceTypeCode.ToString());
                        }
                        if (node != null)
                        {
                            if (String.IsNullOrEmpty(node.Name) == false)
                            {
                                deviceInfo.DeviceModel = node.Name;
                                //1500 & 2500 both has DeviceTypeCode = 36 but different Board Type code. Here we rename the device
                                if (deviceInfo.DeviceTypeCode == 36 && deviceInfo.BoardType == 5)
                                {
                                    deviceInfo.DeviceModel = "2500";
                                }
                                // Same renaming as above for board type 24, which marks the CN
                                // variants of type codes 42 and 41.
                                if (deviceInfo.DeviceTypeCode == 42 && deviceInfo.BoardType == 24)
                                {
                                    deviceInfo.DeviceModel = "2700A CN";
                                }
                                if (deviceInfo.DeviceTypeCode == 41 && deviceInfo.BoardType == 24)
                                {
                                    deviceInfo.DeviceModel = "1700A CN";
                                }
                            }
                        }
                        // Full firmware revision is only kept for codes 43, 44, 5700E and 5700FF.
                        // s still holds the good type-code status here, because these codes never
                        // take the type-61 branch that reassigns it.
                        if (deviceInfo.DeviceTypeCode == 43 || deviceInfo.DeviceTypeCode == 44 || deviceInfo.DeviceTypeCode == Device_5700E || deviceInfo.DeviceTypeCode == Device_5700FF)
                        {
                            var item6 = new Item { Name = "TransmitterSoftwareVersionNumber" };
                            ItemValueResult readResult1 = null;
                            ((IDataSource)m_Source).Read(new OperationContext(), item6, out readResult1, out diag);

                            if (StatusCode.IsGood(s) == true && readResult1 != null && readResult1.Value != null)
                            {
                                int iFullFwVersion = 0;
                                // A value that does not parse leaves 0, which passes no threshold.
                                // With code 44, for example, 450 is stored and 400 is not.
                                int.TryParse(readResult1.Value.ToString(), out iFullFwVersion);
                                if (iFullFwVersion > 800 && (deviceInfo.DeviceTypeCode == 43) ||
                                    (iFullFwVersion > 400 && deviceInfo.DeviceTypeCode == 44) ||
                                    (iFullFwVersion > 120 && deviceInfo.DeviceTypeCode == Device_5700E)||
                                    (iFullFwVersion > 100 && deviceInfo.DeviceTypeCode == Device_5700FF))
                                {
                                   deviceInfo.FullSoftwareRevision = iFullFwVersion;
                                }
                            }
                        }

                        //Add device to a List
                        AddDeviceList(deviceInfo);
                        // Only devices that gave a successful, non-null type code reach
                        // AddDeviceList.
                        log.Debug("Device Finder found the  device : Device Type code " + readResult.Value?.ToString());
                    }
                    else
                    {
                        notConnectedData.Add(itr.Current);
                        TimeRemaining -= _SingleDevicePollTimeOut;
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from one address is logged and the scan moves on; the decrement
                    // below still runs for that address.
                    log.Error("Exception Captured", ex);
               
                }
                TimeRemaining -= _SingleDevicePollTimeOut;
            }

            try
            {
                // Disconnect failures are only logged, so the error report below is still built.
                m_Source.Disconnect();
            }
            catch(Exception ex)
            {
                log.Error("Exception Captured for Disconnection",ex);
            }

            var strBuilder = new StringBuilder();
            if (notConnectedData.Count > 0)
            {
                diag = new DiagnosticInfo();
                // For failed addresses 3 and 7 the text reads "The System could not poll the
                // following device(s){ 3, 7 }", followed by the line below.
                strBuilder.Append(string.Join(", ", notConnectedData));
                strBuilder.Insert(0, "The System could not poll the following device(s){ ");
                strBuilder.AppendLine(" }");
                strBuilder.AppendLine("SerialPort was opened successfully");
                diag.AdditionalInfo = strBuilder.ToString();
                diag.NamespaceUri = ProLinkNamespace.Connection;
                diag.SymbolicId = ModbusErrors.DeviceNotFound;
                AddErrors(diag);
            }
            // Cleared only after errors are recorded, so a caller watching the in-progress flag
            // sees the final error list.
            _IsInProgress = false;
        }

        /// <summary>
        /// Fills VendorCode, SoftwareRevision and, for vendor 31, VersionText, using the type code
        /// already set by Run.
        /// </summary>
        private void FillDeviceInfo(DeviceIdentity deviceInfo)
        {
            var item = new Item { Name = "ManufacturerIDCode" };
            ItemValueResult readResult;
            DiagnosticInfo diag;

            var timer = new HiPerfTimer();
            // Uses a fixed 10 s limit rather than MAX_TIMEOUT, and critical I/O priority, for the
            // manufacturer ID.
            timer.Start(10000);
            StatusCode s;
            do
            {
                s = ((IDataSource)m_Source).Read(new OperationContext(IOPriority.Critical), item, out readResult, out diag);
            } while (!timer.IsExpired && !StatusCode.IsGood(s));
            // VendorCode is taken from any non-null result even when the last status was not good.
            if (readResult != null)
                deviceInfo.VendorCode = Convert.ToInt32(readResult.Value);

            //handling NE53 spec - TransmitterSoftwareVersionNumber instead of TransmitterSoftwareRevision
            var revisionItem = new Item();
            if (deviceInfo.DeviceTypeCode == Device_5700C || deviceInfo.DeviceTypeCode == Device_5700E)
                revisionItem.Name = "TransmitterSoftwareVersionNumber";
            else
                revisionItem.Name = "TransmitterSoftwareRevision";

            // Reset first, so the fallback below runs whenever the read gives no usable value.
            deviceInfo.SoftwareRevision = 0;
            ItemValueResult readResult1;
            ((IDataSource)m_Source).Read(new OperationContext(), revisionItem, out readResult1, out diag);

            if (readResult1 != null)
            {
                if (readResult1.Value != null)
                {
                    deviceInfo.SoftwareRevision = Convert.ToInt32(readResult1.Value);

                    if (deviceInfo.VendorCode == 31)
                    {
                        switch (deviceInfo.DeviceTypeCode)
                        {
                            case Device_5700C:
                            case Device_5700IS:
                            case Device_5700E:
                            case Device_5700FF:
                            case Device_5700PA:


                                // In the custom format, the trailing x is copied as a literal. The
                                // 5700 family reports hundredths, so 123 becomes 1.23, shown as
                                // "1.2x"; other types report tenths, so 53 becomes "5.3x".
                                deviceInfo.VersionText = string.Format("{0:0.0x}", deviceInfo.SoftwareRevision / 100f);
                                break;
                            default:
                                deviceInfo.VersionText = string.Format("{0:0.0x}", deviceInfo.SoftwareRevision / 10f);
                                break;
                        }
                    }
                }
            }
            // Falls back to TransmitterSoftwareRevision when the first read gave nothing or zero.
            // For types that already read that item this is a second attempt, and VersionText is
            // not recomputed from the fallback value.
            if (readResult1 == null || deviceInfo.SoftwareRevision == 0)
            {
                var revisionItem1 = new Item { Name = "TransmitterSoftwareRevision" };
                ((IDataSource)m_Source).Read(new OperationContext(), revisionItem1, out readResult1, out diag);
                if (readResult1 != null)
                {
                    if (readResult1.Value != null)
                    {
                        deviceInfo.SoftwareRevision = Convert.ToInt32(readResult1.Value);
                    }
                }
            }
        }


        #endregion Find



        //end of class
    }


    //end of namespace
}
