/*
 * Discovers Modbus devices over a Wi-Fi TCP connection by polling each address in a configured
 * list. Initialize reads the port, start IP, role, encoded password and address set, and sets the
 * time estimate; Find then runs the scan on the caller's thread. For each address, Run writes the
 * login role and password, checks the login and session status, and reads the device type code.
 * For a found device it then reads the board type, transmitter tag, vendor code and software
 * revision, and records the device through the base class. Failed addresses are reported together
 * in one DiagnosticInfo at the end, and a login failure ends the whole scan early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NLog;
using System.Net;
using ProLink.Core;
using ProLink.Core.Util;
using System.ComponentModel;
using ProLink.Core.Common;

namespace ProLink.DA.Modbus
{
    public class ModbusWifiDeviceFinder : DeviceFinderBase, IDeviceFinder
    {
        private static readonly ILogger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created in Run from the channel definition and reused for every polled address, with
        /// only its Address switched between devices.
        /// </summary>
        private IModbusDataSource m_Source;
        private IPAddress _IPAddress;
        /// <summary>
        /// Defaults to 502, the standard Modbus TCP port, whenever PORT cannot be converted.
        /// </summary>
        private int _Port;

        public int LoginStatusValue { get { return _LoginStatusValue; } }

        public int SessionStatusValue { get { return _SessionStatusValue; } }

        public String Role { get; set; }

        public String Password { get; set; }


        /// <summary>
        /// Starts true and is only ever set to false; nothing here sets it back to true.
        /// </summary>
        private bool _IsLoginSucessFull = true;
        /// <summary>
        /// -1 means no login status has been read yet; afterwards it holds the parsed LoginStatus
        /// register.
        /// </summary>
        private int _LoginStatusValue = -1;
        private int _SessionStatusValue = -1;
        /// <summary>
        /// Initialize overwrites this with 2000 ms; the value is used only for the time-remaining
        /// estimate, not as a real timeout.
        /// </summary>
        private int _SingleDevicePollTimeOut = 300;

        private List<Int32> _DeviceAddressList = new List<Int32>();

        public ModbusWifiDeviceFinder() { }

        public override void Initialize(NamedProperties connectionProperties)
        {
            base.Initialize(connectionProperties);

            _DeviceAddressList = new List<int>();
            _Port = 502;
            try
            {
                // A missing or non-numeric PORT is logged and the default set above is kept.
                _Port = Convert.ToInt32(ConnectionProperties["PORT"]);
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            // Parse throws on a null or malformed address, and nothing here catches it, so
            // Initialize fails.
            _IPAddress = IPAddress.Parse(ConnectionProperties["START_IPADDRESS"] as String);
            Role = ConnectionProperties["Role"] as String;

            // The configured password is stored encoded and is converted with
            // HexStringToNormalString before it is written to the device as LoginPassword.
            Password = (ConnectionProperties["Password"] as String).HexStringToNormalString();
            _DeviceAddressList = NamedProperties.ToList(ConnectionProperties["ADDRESS_SET"] as String);
            _SingleDevicePollTimeOut = 2000;
            // The estimate is the number of addresses times the per-device time; for example, 3
            // addresses × 2000 = 6000 ms. Run subtracts 2000 once for each address polled.
            TimeRemaining = _DeviceAddressList.Count * _SingleDevicePollTimeOut;

        }

        #region DeviceFinder member
        public int GetTimeRemaining()
        {
            return TimeRemaining;
        }

        /// <summary>
        /// Blocks until the scan finishes or stops, because Run executes on this thread.
        /// </summary>
        public void Find()
        {
            _IsInProgress = true;

            Run();
        }

        /// <summary>
        /// Swaps the byte order, so 0x01020304 becomes 0x04030201. On a little-endian host this
        /// gives the network-order layout that the IPAddress(long) constructor expects.
        /// </summary>
        protected UInt32 reverseBytesArray(UInt32 ip)
        {
            //to reverse bytes array and to get host order ip address
            return (UInt32)BitConverter.ToInt32(BitConverter.GetBytes(ip).Reverse().ToArray(), 0);

        }
        protected UInt32 ipToUint(byte[] ipBytes)
        {
            //convert IP byte array to UINT data type
            ByteConverter converter = new ByteConverter();
            UInt32 ipUint = 0;

            int power = 24;
            foreach (byte b in ipBytes)
            {
                if (ipUint == 0)
                {
                    ipUint = (UInt32)(converter.ConvertTo(b, typeof(UInt32))) << power;
                    power -= 8;
                }
                else
                {
                    if (power >= 8)
                    {
                        ipUint += (UInt32)(converter.ConvertTo(b, typeof(UInt32))) << power;

                    }
                    else
                    {
                        ipUint += (UInt32)(converter.ConvertTo(b, typeof(UInt32)));
                    }
                    power -= 8;
                }
            }
            return ipUint;
        }
        public IEnumerable<String> GetIPRange(IPAddress startIP, IPAddress endIP)
        {
            //IP address range generator 
            UInt32 sIP = ipToUint(startIP.GetAddressBytes());
            UInt32 eIP = ipToUint(endIP.GetAddressBytes());


            while (sIP <= eIP)
            {
                yield return new IPAddress(this.reverseBytesArray(sIP)).ToString();
                sIP++;
            }


        }

        private void Run()
        {
            // Without Initialize there are no connection properties, so nothing is polled.
            if (ConnectionProperties == null)
            {
                log.Error("Error. No ConnectionProperties information found..");
                return;
            }
            DiagnosticInfo errors = null;
            ItemValueResult result = null;
            this._IsInProgress = true;

            // The per-address limit in ms is used twice: once for the login and device-type loop,
            // and again for the board and tag loop.
            int timeOut = 10000;
            if (ConnectionProperties.ContainsKey("MAX_TIMEOUT"))
            {
                timeOut = ConnectionProperties.GetAsInteger("MAX_TIMEOUT");
            }
            // A successful read of DeviceTypeCode is what marks an address as holding a device.
            Item item = new Item();
            item.Name = "DeviceTypeCode";
            ModbusDeviceIdentity deviceIdentity = null;



            var interationEnumerator = _DeviceAddressList.GetEnumerator();

            List<int> failedAddress = new List<int>();
            try
            {
                // Written into the shared properties before the data source is created, so the new
                // source is initialised with these IP, port and buffer settings.
                ConnectionProperties["IPADDRESS"] = _IPAddress.ToString();
                ConnectionProperties["PORT"] = _Port.ToString();
                ConnectionProperties["BufferMaxLength"] = 246;
                String connectionTtype = ConnectionProperties["CONNECTION_TYPE"] as String;
                // The CONNECTION_TYPE entry selects the data source type and the configuration
                // file that the finder loads by reflection.
                ChannelDefinition channelDefinition = DeviceRegistry.Configuration.GetChannelDefinition(connectionTtype);
                if (channelDefinition != null)
                {
                    var configPath = ProLinkPath.GetAbsoultePath(channelDefinition.DeviceFinderDataSourceConfigurationPath);

                    var instance = Activator.CreateInstance(TypeLoader.LoadType(channelDefinition.DeviceFinderDataSourceType));
                    // If the loaded type does not implement IModbusDataSource, the next line
                    // throws, and the catch below ends the scan.
                    var source = instance as IModbusDataSource;
                    source.ConfigurationPath = configPath;
                    source.ConnectionProperties = ConnectionProperties;
                    source.Identity = new ModbusDeviceIdentity(ConnectionProperties);
                    source.Initialize();
                    m_Source = source;
                    
                }
            }
            catch (Exception ex)
            {
                // Any failure while setting up the source ends the scan: the stop flag is set and
                // the remaining time is set to zero.
                log.Error(ex);
                _IsInProgress = false;
                IsStop = true;
                TimeRemaining = 0;
                return;
            }

            // Polls addresses in list order until the list is exhausted or IsStop is set by
            // another caller.
            while (IsStop == false && interationEnumerator.MoveNext())
            {
                // The timer restarts for each address, so each device gets its own timeOut window.
                HiPerfTimer timer = new HiPerfTimer();
                timer.Start(timeOut);
                try
                {
                    _CurrentPollDevice = interationEnumerator.Current.ToString();
                    var foundDevice = false;
                    m_Source.Address = interationEnumerator.Current;
                    deviceIdentity = new ModbusDeviceIdentity(ConnectionProperties);
                    deviceIdentity.Address = interationEnumerator.Current;
                    log.Debug("Polling for device Address " + interationEnumerator.Current.ToString());
                    var operationContext = new OperationContext();
                    operationContext.NumberOfRetry = 3;  // as per recommendation in modbus specifications section 3.5.1
                    errors = null;
                    StatusCode sta;
                    // Each pass logs in again, rereads the login and session status, and retries
                    // the DeviceTypeCode read until a device is found, the timer expires or a stop
                    // is requested.
                    do
                    {
                        String[] autoFillIds = { "LoginRole", "LoginPassword" };
                        String[] autoFillSources = { Role.ToLower(), Password };
                        List<StatusCode> statusList = new List<StatusCode>();
                        int cnt = 0;

                        foreach (var id in autoFillIds)
                        {
                            ItemResult xRe;
                            DiagnosticInfo ex;
                            var itemV = new ItemValue();
                            itemV.Name = id;
                            itemV.Value = autoFillSources[cnt++];
                            var r = m_Source.Write(new OperationContext() { }, itemV, out xRe, out ex);
                            statusList.Add(r);

                        }


                        Item loginStatusName = new Item() { Name = "LoginStatus" }; //current lg in status  invalid password/not yet logeed in
                        ItemValueResult loginStatus;

                        loginStatus = null;
                        sta = m_Source.Read(operationContext, loginStatusName, out loginStatus, out errors);
                        // A value that does not parse leaves the field at 0, which the check below
                        // treats as not logged in.
                        int.TryParse(loginStatus.Value.ToString(), out _LoginStatusValue);
                        ConnectionProperties["LogInStatus"] = _LoginStatusValue;
                        // Reads the session status and may log the session out, using the value
                        // kept from the previous pass.
                        _SessionStatusValue = ReadSessionOperation();

                        // A failed LoginStatus read exits with a bad status, so the address counts
                        // as not found rather than as a login failure.
                        if (!StatusCode.IsGood(sta))
                        {
                            break;
                        }
                        // Any other combination counts as a login failure; for example, login
                        // status 3 with session -1 from a failed session read.
                        if ((LoginStatusValue == 3) && (_SessionStatusValue == 1 || _SessionStatusValue == 2)) // 3 --> logged in , 1 --> live, 2 --> pending
                        {
                            sta = m_Source.Read(operationContext, item, out result, out errors);
                            if (StatusCode.IsGood(sta))
                            {
                                foundDevice = true;
                            }
                            // A stop request after a successful login is also flagged as a login
                            // failure, so Run returns early below.
                            if (IsStop)
                            {
                                _IsLoginSucessFull = false;
                                break;
                            }
                        }
                        else
                        {
                            _IsLoginSucessFull = false;
                            break;
                        }
                    } while (!IsStop && !timer.IsExpired && !foundDevice);//loop until we timeout

                    // Returns from Run entirely: the remaining addresses are skipped and no
                    // failed-address report is added.
                    if (!_IsLoginSucessFull)
                    {//As it seems to be no scope for fing more devices after login failure but there is a chance that after successfull login we get the connection data where we can underdtand that role is not sufficient
                        _IsInProgress = false;
                        TimeRemaining = TimeRemaining - _SingleDevicePollTimeOut;
                        return;
                    }

                    // At this point a bad status comes either from the LoginStatus read or from
                    // the last DeviceTypeCode attempt before the timer expired.
                    if (!StatusCode.IsGood(sta))
                    {
                        log.Debug("Polling for device Address " + interationEnumerator.Current.ToString() + " Not Found");
                        failedAddress.Add(interationEnumerator.Current);
                        TimeRemaining = TimeRemaining - _SingleDevicePollTimeOut;
                        // Each exit path subtracts the per-device time exactly once, because
                        // continue skips the subtraction at the end of the loop body.
                        continue; //timeout polling the next device eg:address 247 -> 1
                    }

                    //Acquire the board Type
                    Item outputOptionBoardItem = new Item() { Name = "OutputOptionBoard" };
                    ItemValueResult outputOptionBoardItemValue = null;
                    Item transmitterModelItem = new Item("TransmitterTag");
                    ItemValueResult transmitterModelItemValue = null;

                    // A fresh timer gives the board and tag reads their own timeOut window.
                    timer = new HiPerfTimer();
                    timer.Start(timeOut);

                    StatusCode retcode = StatusCode.Bad, modelTagRetCode = StatusCode.Bad;

                    // Retries only while both reads fail; for example, if OutputOptionBoard
                    // succeeds and TransmitterTag fails, the loop ends after that pass and
                    // DeviceTag stays unset.
                    do
                    {
                        try
                        {
                            retcode = m_Source.Read(operationContext, outputOptionBoardItem, out outputOptionBoardItemValue, out errors);
                            if (StatusCode.IsGood(retcode))
                            {
                                deviceIdentity.BoardType = Convert.ToInt32(outputOptionBoardItemValue.Value);
                            }

                            modelTagRetCode = m_Source.Read(operationContext, transmitterModelItem, out transmitterModelItemValue, out errors);
                            if (StatusCode.IsGood(modelTagRetCode) && transmitterModelItemValue != null)
                            {
                                deviceIdentity.DeviceTag = transmitterModelItemValue.Value.ToString();
                            }

                        }
                        catch (Exception ex)   //for some reason we get timeout expi mexception even though we dont set the time hence this fix
                        {
                            log.Error(ex.Message);
                        }

                    } while (!timer.IsExpired && !StatusCode.IsGood(retcode) && !StatusCode.IsGood(modelTagRetCode));

                    //Acquire the Device type
                    if (StatusCode.IsGood(sta) && result?.Value != null && result.IsSuccess())
                    {

                        DeviceInformationDefinition device = null;
                        deviceIdentity.DeviceTypeCode = Convert.ToInt32(result.Value);
                        // The registry is keyed by the type code as a string; the model name is
                        // set only when an entry with a non-empty name exists.
                        device = DeviceRegistry.Configuration.GetDeviceInformation(deviceIdentity.DeviceTypeCode.ToString());

                        if (device != null && !String.IsNullOrEmpty(device.Name))
                        {
                            deviceIdentity.DeviceModel = device.Name;
                        }

                        // FillDeviceInfo runs after the identity is added and sets the vendor and
                        // revision on this same object.
                        AddDeviceList(deviceIdentity);

                        log.Debug("Device Finder found the  device : Device Type code " + (result.Value)?.ToString());
                        FillDeviceInfo(deviceIdentity);
                    }
                    else
                    {
                        failedAddress.Add(interationEnumerator.Current);
                        TimeRemaining = TimeRemaining - _SingleDevicePollTimeOut;
                        continue; //timeout polling the next device eg:address 247 -> 1
                    }

                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }

                TimeRemaining = TimeRemaining - _SingleDevicePollTimeOut;
            }

            // The failed addresses are joined into one message; for example, addresses 5 and 12
            // give "The System could not poll the following device(s){ 5, 12 }", followed by a
            // second line.
            StringBuilder builder = new StringBuilder();
            if (failedAddress.Count > 0)
            {
                errors = new DiagnosticInfo();
                builder.Append(string.Join(", ", failedAddress));
                builder.Insert(0, "The System could not poll the following device(s){ ");
                builder.AppendLine(" }");
                builder.AppendLine("SerialPort was opened successfully");
                errors.AdditionalInfo = builder.ToString();
                errors.NamespaceUri = ProLinkNamespace.Connection;
                errors.SymbolicId = ModbusErrors.DeviceNotFound;
                AddErrors(errors);
            }
            // Reached only when the loop ends normally; the login-failure path clears this flag
            // itself before returning.
            _IsInProgress = false;

        }

        /// <summary>
        /// Returns the SessionStatus register as an int, or -1 when the read fails.
        /// </summary>
        private int ReadSessionOperation()
        {
            DiagnosticInfo errors = null;
            int sessionstatus = -1;
            OperationContext context = new OperationContext();
            ItemValueResult value = null;
            Item item = new Item { Name = "SessionStatus" };
            StatusCode r = m_Source.Read(context, item, out value, out errors);
            if (StatusCode.IsGood(r))
            {
                sessionstatus = Convert.ToInt16(value.Value);
                // Tests the field kept from the previous call, not the value just read; for
                // example, if the last pass saw 1 (live), this call writes WiFiLogOut before
                // returning the new value.
                if (_SessionStatusValue == 1 || _SessionStatusValue == 2) //if lived or pending
                {
                    //perform session log out
                    ItemResult outputValue;
                    DiagnosticInfo diagnosticInfo;
                    var item1 = new ItemValue();
                    item1.Name = "WiFiLogOut";
                    item1.Value = 1;
                    m_Source.Write(new OperationContext() { }, item1, out outputValue, out diagnosticInfo);
                    Thread.Sleep(2000); //Thread.Sleep() for waiting until the login registers are updated and to overcome the error response (which not even in the specifications)
                }

            }
            return sessionstatus;
        }

        /// <summary>
        /// For finding any more inforamtion of the device and adding them into properties dictionary
        /// </summary>
        /// <param name="deviceInfo"></param>
        private void FillDeviceInfo(DeviceIdentity deviceInfo)
        {


            // The vendor code is retried with critical priority for up to 10 s until a read
            // succeeds.
            Item vendorCodeItem = new Item { Name = "ManufacturerIDCode" };
            ItemValueResult vendorValue;
            DiagnosticInfo diagnosticInfo;

            var tm = new ProLink.Core.Util.HiPerfTimer();
            tm.Start(10 * 1000);
            StatusCode s;

            do
            {
                s = m_Source.Read(new OperationContext(IOPriority.Critical), vendorCodeItem, out vendorValue,
                                        out diagnosticInfo);
            } while (!tm.IsExpired && !StatusCode.IsGood(s));


            // Only checks that a result object exists, not the status; a null Value converts to 0.
            if (vendorValue != null)
            {
                deviceInfo.VendorCode = Convert.ToInt32(vendorValue.Value);
            }
            Item softwareVersionItem = new Item() { Name = "TransmitterSoftwareVersionNumber" };
            // Reset to 0 so that the fallback read below runs when the version-number read gives
            // nothing.
            deviceInfo.SoftwareRevision = 0;
            ItemValueResult revision;
            m_Source.Read(new OperationContext(), softwareVersionItem, out revision, out diagnosticInfo);
            if (revision != null && revision.Value != null)
            {
                deviceInfo.SoftwareRevision = Convert.ToInt32(revision.Value);
                // For vendor code 31 the revision is shown as hundredths to one decimal with a
                // literal x, e.g. 152 becomes "1.5x".
                if (deviceInfo.VendorCode == 31)
                {
                    deviceInfo.VersionText = string.Format("{0:0.0x}", deviceInfo.SoftwareRevision / 100f);
                }
            }

            // Falls back to TransmitterSoftwareRevision when the version number is missing or 0;
            // VersionText is not rebuilt from this fallback value.
            if (revision == null || deviceInfo.SoftwareRevision == 0)
            {
                Item c = new Item() { Name = "TransmitterSoftwareRevision" };
                m_Source.Read(new OperationContext(), c, out revision, out diagnosticInfo);
                if (revision != null && revision.Value != null)
                {
                    deviceInfo.SoftwareRevision = Convert.ToInt32(revision.Value);

                }

            }
        }


        #endregion
    }
}
