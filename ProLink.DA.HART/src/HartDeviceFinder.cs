/*
 * Scans a list of HART polling addresses through a HartDataSource and collects a
 * HartDeviceIdentity for each device that answers. Initialize turns ADDRESS_SET into an address
 * list and sets the time estimate. Find creates and initializes the data source from the channel
 * definition, runs the scan in Run, and disconnects afterwards. Run reads the identity items at
 * each address, then reads vendor-specific details, looks up the model and label in the device
 * registry, and reads the tag. Every identity is added to the device list, unless DEVICE_TAG is
 * set, in which case only the device with that tag is added and the scan stops there.
 * TimeRemaining counts down by one poll timeout per address visited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using NLog;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class HartDeviceFinder : DeviceFinderBase, IDeviceFinder
    {
        #region Member Variables

        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Filled by Initialize from ADDRESS_SET and consumed in order by Run; duplicates in it are
        /// polled again.
        /// </summary>
        private List<int> _DeviceAddressList = new List<int>();
        private IHartDataSource _DataSource;
        private const float SINGLE_RETRY_TIME = 2.8f;
        /// <summary>
        /// Used both for the initial estimate and as the amount each visited address removes from
        /// TimeRemaining.
        /// </summary>
        private int _SingleDevicePollTimeOut;

        #endregion
        public HartDeviceFinder()
        {
        }
        public int GetTimeRemaining()
        {
            return TimeRemaining;
        }
        /// <summary>
        /// The guard requires all four connection keys. The data source is kept only if it
        /// implements IHartDataSource; otherwise the field stays null until Find replaces it.
        /// </summary>
        public HartDeviceFinder(IDataSource dataSource, NamedProperties connectionParameters)
        {
            Guard.ArgumentNotNull(dataSource, "deviceDataSource");
            Guard.ArgumentNotNull(connectionParameters, "connectionParameters");
            Guard.ExpectedKeysPresentInDictionary(connectionParameters, "connectionParameters", "ADDRESS_SET", "BAUDRATE", "STOP_BITS", "CONNECTION_TYPE");

            _DataSource = dataSource as IHartDataSource;
            var _HartDataSource = _DataSource; // will be null if failed to cast
            ConnectionProperties = connectionParameters;

            Initialize();
        }

        #region IDeviceFinder Members

        NamedProperties IDeviceFinder.ConnectionProperties
        {
            get { return ConnectionProperties; }
        }

        DiagnosticInfoCollection IDeviceFinder.GetErrors()
        {
            return GetErrors();
        }

        /// <summary>
        /// The base call stores the properties, and the private Initialize then rebuilds the
        /// address list and estimate from them. Calling this again resets TimeRemaining.
        /// </summary>
        public void Initialize(NamedProperties connectionProperties)
        {
            base.Initialize(connectionProperties);

            Initialize();

        }

        private void Initialize()
        {
            object _deviceAddresses = null;
            ConnectionProperties.TryGetValue("ADDRESS_SET", out _deviceAddresses);

            // A missing ADDRESS_SET gives a null object, which converts to an empty string and is
            // then rejected by the guard in ParseToStringList.
            _DeviceAddressList = ParseToStringList(Convert.ToString(_deviceAddresses));

            int _NBaudRateValue = Convert.ToInt32(ConnectionProperties["BAUDRATE"]);

            int _NStopBit = Convert.ToInt32(ConnectionProperties["STOP_BITS"]);
            int _NDataBit = 8;
            // Base single box timeout
            float _SPreData = (1 + _NDataBit + _NStopBit + 1);
            float _SBaseSingleBoxTimeout = _SPreData / _NBaudRateValue;

            // Get RTU timeout delta if RTU
            if ((ConnectionProperties["CONNECTION_TYPE"] as string).Contains("serial.bel202"))
            {
                GetRtuTimeOutDelta(_NBaudRateValue);
            }

            // Single retry 
            _SingleDevicePollTimeOut = 5600;
            // The estimate covers every address. For example, ADDRESS_SET "0-15" gives 16
            // addresses × 5600 = 89600.
            TimeRemaining = _DeviceAddressList.Count * _SingleDevicePollTimeOut;
        }

        private int GetRtuTimeOutDelta(int baudrate)
        {
            Guard.ArgumentNotNull(baudrate, "baudrate");

            int _NBaseBaudRate = 1200;
            int _RtuTimeoutDelta;

            _RtuTimeoutDelta = baudrate / _NBaseBaudRate;

            return _RtuTimeoutDelta;
        }

        /// <summary>
        /// Clamps at zero so the countdown never goes negative, however many failed addresses
        /// subtract from it.
        /// </summary>
        private void ReduceTimeRemaining(int amount)
        {
            TimeRemaining -= amount;
            if (TimeRemaining < 0)
                TimeRemaining = 0;
        }

        /// <summary>
        /// Runs synchronously on the caller's thread. Any exception is caught and logged, and
        /// _IsInProgress is cleared at the end either way. IsStop is checked between addresses and
        /// inside the retry loops so a stop request ends the scan early.
        /// </summary>
        private void Run()
        {
            if (ConnectionProperties == null)
            {
                log.Error("Error. No ConnectionProperties information found..");
                return;
            }
            try
            {
                object MaxConversionTimeObject = null;
                var MaxConversionTime = 10;
                // MAX_TIMEOUT replaces the default of 10 as the length given to the detection
                // timer.
                if (ConnectionProperties.ContainsKey("MAX_TIMEOUT"))
                {
                    ConnectionProperties.TryGetValue("MAX_TIMEOUT", out MaxConversionTimeObject);
                    MaxConversionTime = Convert.ToInt32(MaxConversionTimeObject);
                }
                ItemValueResultCollection valueCollection = null;
                DiagnosticInfoCollection diagnosticInfo = null;
                var result = StatusCode.Bad;
                int tempAddr = 0;
                bool _DoOnceSecondLoop = false;
                bool _DoOnce = false;

                // The tag path first writes the requested tag to the device, then reads back its
                // address. When that read succeeds, _DoOnce is set and the identity values are
                // copied from the data source, so the per-address identity read below is skipped.
                if (ConnectionProperties.ContainsKey("DEVICE_TAG"))
                {
                    string _tag;
                    _tag = ConnectionProperties.GetFailSafeString("DEVICE_TAG").Trim();
                    ItemValueCollection ValueCollection = new ItemValueCollection();

                    ItemResult[] itemResultCollection = new ItemResult[ValueCollection.Count];
                    DiagnosticInfo[] diagnosticInfoCollection = new DiagnosticInfo[ValueCollection.Count];
                    OperationContext operationContext = new OperationContext();
                    operationContext.NumberOfRetry = 3;

                    int loopCount = 0;

                    ItemValue tagValue = new ItemValue("Tag", _tag);
                    ValueCollection.Add(tagValue);
                    // The write is tried up to three times and stops early once the data source
                    // identity shows a positive device type code.
                    for (loopCount = 0; loopCount < 3; loopCount++)
                    {
                        result = _DataSource.Write(operationContext, ValueCollection, itemResultCollection, diagnosticInfoCollection);
                        
                        if (_DataSource.Identity.DeviceTypeCode > 0)
                            break;
                    }
                    Item SensorSerialNumberItem = new Item("DeviceAddress");
                    ItemValueResult deviceAddressResult = null;
                    DiagnosticInfo diagnosticInfoResult = null;
                    // tempAddr holds the address the device reports. It is later used as the
                    // identity's address in place of the polled address.
                    result = _DataSource.Read(operationContext, SensorSerialNumberItem, out deviceAddressResult, out diagnosticInfoResult);
                    if (StatusCode.IsGood(result) && deviceAddressResult != null && deviceAddressResult.Value != null)
                    {
                        _DoOnce = true;
                        valueCollection = new ItemValueResultCollection();
                        tempAddr = Convert.ToInt32(deviceAddressResult.Value);

                        ItemCollection itemCol = new ItemCollection();
                        itemCol.AddItems("ManufacturerIDCode",
                                            "TransmitterSoftwareRevision",
                                            "DeviceTypeCode",
                                            "DeviceID");
                        // Builds the same result collection the identity read would return, taking
                        // each value from the data source identity filled during the tag write.
                        foreach (var item in itemCol.Select(x => x.Name))
                        {
                            ItemValueResult idValueResult = new ItemValueResult();
                            switch (item)
                            {
                                case "ManufacturerIDCode":
                                    idValueResult.Name = item;
                                    idValueResult.Value = _DataSource.Identity.VendorCode;
                                    break;
                                case "TransmitterSoftwareRevision":
                                    idValueResult.Name = item;
                                    idValueResult.Value = _DataSource.Identity.SoftwareRevision;
                                    break;
                                case "DeviceTypeCode":
                                    idValueResult.Name = item;
                                    idValueResult.Value = _DataSource.Identity.DeviceTypeCode;
                                    break;
                                case "DeviceID":
                                    idValueResult.Name = item;
                                    idValueResult.Value = _DataSource.Identity.HARTID;
                                    break;
                            }
                            valueCollection.Add(idValueResult);
                        }
                    }
                }

                _IsInProgress = true;

                // Addresses are visited in list order. The identity collection also asks for both
                // document revision levels, which vendor 38 uses below.
                var deviceAddresses = _DeviceAddressList.GetEnumerator();
                var _DeviceIdentityCollection = new ItemCollection();
                _DeviceIdentityCollection.AddItems("ManufacturerIDCode",
                                                    "TransmitterSoftwareRevision",
                                                    "DeviceTypeCode",
                                                    "DeviceID",
                                                    "RevLevelUnivCmdDoc",
                                                    "RevLevelXmtrSpecificDoc");

                // The timer is started once before the loop, so the identity retries for every
                // address share it until a vendor 31 device restarts it.
                HiPerfTimer detectionTimer = new HiPerfTimer();
                detectionTimer.Start(MaxConversionTime);

                while (!IsStop && deviceAddresses.MoveNext())
                {
                    // The identity and address are reset before each poll so that values from the
                    // previous address do not carry over.
                    _DataSource.Identity = new DeviceIdentity();
                    _DataSource.Identity.Address = deviceAddresses.Current;
                    _DataSource.Address = deviceAddresses.Current;

                    _CurrentPollDevice = deviceAddresses.Current.ToString();

                    OperationContext operationContext1 = new OperationContext();
                    operationContext1.NumberOfRetry = 3;

                    if (!_DoOnce)
                    {
                        // A continue inside a do-while jumps to the loop condition, so failed
                        // reads repeat until one succeeds, IsStop is set or the timer expires.
                        // _DoOnceSecondLoop is never cleared, so after one success, later
                        // addresses get a single read.
                        do
                        {
                            result = _DataSource.Read(operationContext1, _DeviceIdentityCollection, out valueCollection, out diagnosticInfo);
                            if (!StatusCode.IsGood(result))
                            {
                                continue;
                            }
                            _DoOnceSecondLoop = true;
                        } while (!IsStop && detectionTimer.IsExpired == false && _DoOnceSecondLoop == false);
                    }

                    // An address that does not answer, or answers without a valid device type
                    // code, uses up one poll timeout of the estimate and is skipped.
                    if (!StatusCode.IsGood(result) || valueCollection == null)
                    {
                        ReduceTimeRemaining(_SingleDevicePollTimeOut);
                        continue;
                    }

                    if (!valueCollection.HasValidValue("DeviceTypeCode"))
                    {
                        ReduceTimeRemaining(_SingleDevicePollTimeOut);
                        continue;
                    }
                    if (!(StatusCode.IsGood(result) && valueCollection != null && valueCollection.Count > 0))
                        continue;

                    DeviceInformationDefinition deviceInformation = null;

                    // The new identity starts from the connection properties, and its codes are
                    // then overwritten with the values just read.
                    HartDeviceIdentity _DeviceInformation = new HartDeviceIdentity(ConnectionProperties);
                    _DeviceInformation.DeviceTypeCode = Convert.ToInt32(valueCollection["DeviceTypeCode"].Value);
                    _DeviceInformation.VendorCode = Convert.ToInt32(valueCollection["ManufacturerIDCode"].Value);
                    _DeviceInformation.SoftwareRevision = Convert.ToInt32(valueCollection["TransmitterSoftwareRevision"].Value);
                    _DeviceInformation.HartDeviceID = Convert.ToInt32(valueCollection["DeviceID"].Value);

                    // For vendor 38, both revision levels are taken from the identity read, but
                    // only when both are valid.
                    if (_DeviceInformation.VendorCode == 38)
                    {
                        log.Info("Pelvato Device Connected");
                        if (valueCollection.HasValidValue("RevLevelXmtrSpecificDoc") && valueCollection.HasValidValue("RevLevelUnivCmdDoc"))
                        {
                            _DeviceInformation.FieldDeviceRevision = Convert.ToInt16(valueCollection["RevLevelXmtrSpecificDoc"].Value);
                            _DeviceInformation.UniversalRevision = Convert.ToInt16(valueCollection["RevLevelUnivCmdDoc"].Value);
                        }
                    }

                    // On the tag path, the identity gets the address the device reported instead
                    // of the polled address.
                    if (!_DoOnce)
                    {
                        _DeviceInformation.Address = deviceAddresses.Current;
                    }
                    else
                    {
                        _DeviceInformation.Address = tempAddr;
                    }
                    // Published before the vendor-specific reads below, which go through the data
                    // source and address this identity.
                    _DataSource.Identity = _DeviceInformation;

                    // Vendor 31 devices need their output board type. The timer is restarted so
                    // this read has its own retry window, separate from the identity retries.
                    if (_DeviceInformation.VendorCode == 31)
                    {
                        detectionTimer = new HiPerfTimer();
                        detectionTimer.Start(MaxConversionTime);

                        ItemValueResult boardTypeResult;

                        // The read is retried until it succeeds, IsStop is set or the timer
                        // expires. On failure, whatever the last read returned is checked for null
                        // before use.
                        do
                        {
                            Item boardItem = new Item("OutputOptionBoard");
                            DiagnosticInfo boardTypeDiagnosticInfo;
                            result = _DataSource.Read(operationContext1, boardItem, out boardTypeResult, out boardTypeDiagnosticInfo);

                            if (!StatusCode.IsGood(result))
                            {
                                continue;
                            }

                        } while (!IsStop && detectionTimer.IsExpired == false && StatusCode.IsGood(result) == false);

                        if (boardTypeResult != null && boardTypeResult.Value != null)
                        {
                            _DeviceInformation.BoardType = Convert.ToInt32(boardTypeResult.Value);
                        }

                        // For device type 61, the board type picks which item sets the device
                        // subtype: ForkType for board 22, GasMeasurementType for board 21, and 0
                        // otherwise. All four codes are then used for the registry lookup. If this
                        // read fails, deviceInformation stays null and no model is assigned.
                        if (_DeviceInformation.DeviceTypeCode == 61) // Device Type Code = 61
                        {
                            ItemCollection _OrionDeviceTypeItems = new ItemCollection();
                            _OrionDeviceTypeItems.AddItems("GasMeasurementType", "ForkType");

                            result = _DataSource.Read(operationContext1, _OrionDeviceTypeItems, out valueCollection, out diagnosticInfo);

                            if (StatusCode.IsGood(result) && valueCollection != null && valueCollection.Count > 0)
                            {
                                _DeviceInformation.OrionDeviceBoardType = _DeviceInformation.BoardType;
                                if (_DeviceInformation.OrionDeviceBoardType == 22)
                                {
                                    _DeviceInformation.OrionDeviceType = Convert.ToInt32(valueCollection["ForkType"].Value);
                                }
                                else if (_DeviceInformation.OrionDeviceBoardType == 21)
                                {
                                    _DeviceInformation.OrionDeviceType = Convert.ToInt32(valueCollection["GasMeasurementType"].Value);
                                }
                                else
                                    _DeviceInformation.OrionDeviceType = 0;
                                deviceInformation = DeviceRegistry.Configuration.GetOrionDeviceInformation(
                                                                                        _DeviceInformation.VendorCode.ToString(),
                                                                                        _DeviceInformation.DeviceTypeCode.ToString(),
                                                                                        _DeviceInformation.BoardType.ToString(),
                                                                                        _DeviceInformation.OrionDeviceType.ToString());

                            }

                        }
                        else
                        {
                            // Other vendor 31 devices are looked up by device type code alone.
                            deviceInformation = DeviceRegistry.Configuration.GetDeviceInformation(_DeviceInformation.DeviceTypeCode.ToString());
                        }

                        // The revision is shown with one decimal and a literal "x". For example,
                        // revision 12 gives 1.2 and the text "1.2x".
                        _DeviceInformation.VersionText = String.Format("{0:0.0x}", (_DeviceInformation.SoftwareRevision / 10.0f));
                    }
                    else
                    {
                        if (_DeviceInformation.VendorCode == 38)
                        {
                            // Here the revision is not divided, so revision 7 gives "7.0x". Both
                            // revision levels are then read again and, when the read succeeds,
                            // replace the values from the identity read.
                            _DeviceInformation.VersionText = String.Format("{0:0.0x}", (float)_DeviceInformation.SoftwareRevision);

                            ItemValueResultCollection versionResultCollection;
                            DiagnosticInfoCollection diagnosticInfos;
                            ItemCollection itemCollection = new ItemCollection();
                            itemCollection.AddItems("RevLevelXmtrSpecificDoc", "RevLevelUnivCmdDoc");
                            result = _DataSource.Read(operationContext1, itemCollection, out versionResultCollection, out diagnosticInfos);

                            if (StatusCode.IsGood(result) && versionResultCollection != null && versionResultCollection.Count > 0)
                            {
                                
                                _DeviceInformation.FieldDeviceRevision = Convert.ToInt16(versionResultCollection["RevLevelXmtrSpecificDoc"].Value);
                                _DeviceInformation.UniversalRevision = Convert.ToInt16(versionResultCollection["RevLevelUnivCmdDoc"].Value);
                            }
                        }
            
                        // Lookup for every vendor except 31 uses the vendor code and device type
                        // code together.
                        deviceInformation = DeviceRegistry.Configuration.GetDeviceInformation(_DeviceInformation.VendorCode.ToString(), _DeviceInformation.DeviceTypeCode.ToString());
                    }

                    // The model and label are set only when the registry returned an entry with a
                    // name. Otherwise DeviceModel and DeviceName keep whatever the identity
                    // already held.
                    if (deviceInformation != null && !string.IsNullOrEmpty(deviceInformation.Name))
                    {
                        _DeviceInformation.DeviceModel = deviceInformation.Name;

                        // START
                        // Hack for ProLink II, so it displays same model number as the other clients
                        if (_DeviceInformation.DeviceTypeCode == 36 && _DeviceInformation.BoardType == 5)
                        {
                            _DeviceInformation.DeviceModel = "2500";
                        }

                        if (_DeviceInformation.DeviceTypeCode == 42 && _DeviceInformation.BoardType == 24)
                        {
                            _DeviceInformation.DeviceModel = "2700A CN";
                        }

                        if (_DeviceInformation.DeviceTypeCode == 41 && _DeviceInformation.BoardType == 24)
                        {
                            _DeviceInformation.DeviceModel = "1700A CN";
                        }
                        // END
                        if (_DeviceInformation.DeviceTypeCode == 60)
                        {
                            if (_DeviceInformation.FieldDeviceRevision <=3)
                            {
                                _DeviceInformation.DeviceModel = "8732E";
                            }
                            else
                            {
                                _DeviceInformation.DeviceModel = "8712EM/8732EM";
                            }
                            
                        }
                        if (deviceInformation != null && !string.IsNullOrEmpty(deviceInformation.Label))
                        {
                            _DeviceInformation.DeviceName = deviceInformation.Label;
                        }
                    }


                    // The tag is read for every responding device and trimmed. If the read fails,
                    // DeviceTag keeps its earlier value.
                    Item SensorSerialNumberItem = new Item("Tag_Str8");
                    ItemValueResult deviceTagResult = null;
                    DiagnosticInfo deviceTagInfoResult = null;
                    result = _DataSource.Read(operationContext1, SensorSerialNumberItem, out deviceTagResult, out deviceTagInfoResult);
                    if (StatusCode.IsGood(result) && deviceTagResult != null && deviceTagResult.Value != null)
                    {
                        _DeviceInformation.DeviceTag = deviceTagResult.Value.ToString().Trim();
                    }

                    // The tag match ignores case through ToUpper on both sides. A match stops the
                    // whole scan and skips the time reduction below, and devices that do not match
                    // are not added.
                    if (ConnectionProperties.ContainsKey("DEVICE_TAG"))
                    {
                        string _tag;
                        _tag = ConnectionProperties.GetFailSafeString("DEVICE_TAG").Trim();
                        if (_tag.ToUpper() == _DeviceInformation.DeviceTag.ToUpper())
                        {
                            IsStop = true;
                            AddDeviceList(_DeviceInformation);
                            break;
                        }
                    }
                    else
                    {
                        // Without a DEVICE_TAG filter, every responding device with a valid device
                        // type code is added.
                        AddDeviceList(_DeviceInformation);
                    }
                    // Each successfully polled address, matched or not, removes one poll timeout
                    // from the estimate.
                    ReduceTimeRemaining(_SingleDevicePollTimeOut);
                }
            }
            catch (Exception ex)
            {

                log.Error("Poll error ", ex);
            }
            _IsInProgress = false;
        }

        /// <summary>
        /// Replaces the data source with a new instance of the channel's
        /// DeviceFinderDataSourceType, which must be a HartDataSource because its members are set
        /// directly. Run, TimeRemaining reset and Disconnect each sit in their own try block, so a
        /// failed setup or scan still reaches Disconnect.
        /// </summary>
        public void Find()
        {
            try
            {
                string _ConnectionType = ConnectionProperties.GetValueAsString("CONNECTION_TYPE");
                ChannelDefinition channelDefinition = DeviceRegistry.Configuration.GetChannelDefinition(_ConnectionType);

                if (channelDefinition != null)
                {
                    var dataSourceType = TypeLoader.LoadType(channelDefinition.DeviceFinderDataSourceType);

                    if (dataSourceType != null)
                    {
                        // The instance needs the connection properties and configuration path
                        // before Initialize; the order below keeps that.
                        _DataSource = Activator.CreateInstance(dataSourceType) as IHartDataSource;

                        HartDataSource hartDataSource = _DataSource as HartDataSource;
                        hartDataSource.ConnectionProperties = this.ConnectionProperties;
                        _DataSource = hartDataSource;

                        hartDataSource.ConfigurationPath = channelDefinition.DeviceFinderDataSourceConfigurationPath;
                        hartDataSource.Initialize();
                    }
                }

                // Set only when setup completes without an exception; Run sets it again and clears
                // it when the scan ends.
                _IsInProgress = true;
            }
            catch (Exception ex)
            {
                log.Error("Error while finding device in HART", ex);
                _IsInProgress = false;
            }

            try
            {
                Run();
                // Reached only when Run returns normally, which clears any estimate left by
                // skipped addresses.
                TimeRemaining = 0;
            }
            catch (Exception _Ex)
            {
                log.Error("Poll error while finding device ", _Ex);
            }
            // Disconnect is attempted after every scan, whether or not Run completed.
            try
            {
                _DataSource.Disconnect();
            }
            catch (Exception _Ex)
            {
                log.Error("Poll error while disconnect device ", _Ex);
            } 
        }

        /// <summary>
        /// Returns integers despite the name. Entries are separated by commas, and an entry with a
        /// dash is an inclusive range. For example, "1, 3-5" gives 1, 3, 4, 5 and "0-15" gives 16
        /// addresses. Duplicates are kept, and a range whose start exceeds its end adds nothing.
        /// Non-numeric text makes Convert.ToInt32 throw.
        /// </summary>
        public List<int> ParseToStringList(string address)
        {
            Guard.StringNotNullOrEmpty(address, "address");

            List<int> addressList = new List<int>();

            string[] addressArray = address.Split(',');

            if (addressArray != null)
            {
                foreach (string _Address in addressArray)
                {
                    string trimAddress = _Address.Trim();
                    string[] addressRangeArray = trimAddress.Split(new char[] { '-' });
                    int startaddress = 0;
                    int endaddress = 0;

                    // Blank entries, such as the middle of "1,,2", are skipped rather than
                    // converted.
                    if (addressRangeArray != null && !String.IsNullOrEmpty(trimAddress))
                    {
                        if (addressRangeArray.Length == 1)
                        {
                            addressList.Add(Convert.ToInt32(trimAddress));
                        }
                        else
                        {
                            // Only the first two dash-separated parts are used, so "1-2-3" is read
                            // as the range 1 to 2.
                            startaddress = Convert.ToInt32(addressRangeArray[0]);
                            endaddress = Convert.ToInt32(addressRangeArray[1]);

                            for (int addressItem = startaddress; addressItem <= endaddress; addressItem++)
                            {
                                addressList.Add(addressItem);
                            }
                        }
                    }
                }
            }
            return addressList;
        }
        #endregion
    }
}
