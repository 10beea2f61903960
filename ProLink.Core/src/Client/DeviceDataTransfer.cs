/*
 * Copies configuration items from a source device to a destination on a background thread, one
 * item at a time, and reports progress through events. Start saves the primary curve index and
 * launches Run. Run reorders and extends the list set by SetCollection, reads each item from the
 * source, restores curve and sensor suffixes on the result names, and passes good results to
 * WriteData, which writes them to the destination. After the loop Run writes the held-back API
 * process items, restores the curve and sensor selections and raises the completed event. Stop
 * only sets a flag, which Run checks once per item.
 */
using NLog;
using ProLink.Core.Util;
using System;
using System.Linq;
using System.Threading;


namespace ProLink.Core.Client
{
    public class DeviceDataTransfer : IDeviceDataTransfer 
    {
        #region Constructor
        private readonly Logger log =LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Read side of the transfer. Its Device also takes direct writes here: curve selection,
        /// sensor selection, alarm codes and pressure correction factors.
        /// </summary>
        private IDeviceDataDownload _source;
        /// <summary>
        /// Write side; only WriteData writes to it. Its runtime type name decides whether Run
        /// applies the live-destination steps.
        /// </summary>
        private IDeviceDataUpload _destination;
        /// <summary>
        /// Holds the status of the last WriteData call, or Good when an item produced nothing to
        /// write. It is reported in each progress event and checked before the byte-order wait.
        /// </summary>
        private StatusCode status = StatusCode.Good;
        private ushort _primaryCurveIndex=0;
        private IResourceProvider _ResourceProvider;
        public IResourceProvider ResourceProvider
        {
            get { return _ResourceProvider; }
            set { _ResourceProvider = value; }
        }
        /// <summary>
        /// True when the source is neither simulation nor offline. Run sets it at its start and
        /// IsItemUploadable reads it.
        /// </summary>
        bool _CurrentConnection = false;

        //Items that may not be uploaded from a live connection
        private static readonly string[] uploadNotAllowedItemsSimulation = new string[] { "FrequencyOutputPulsesPerUnit", "FrequencyOutputUnitsPerPulse", "FrequencyInputPulsesPerUnit", "FrequencyInputUnitsPerPulse", "MVLPOExportStiffnessBias", "MVRPOExportStiffnessBias" };

        public DeviceDataTransfer(IDeviceDataDownload source, IDeviceDataUpload destination)
        {
            _source = source;
            _destination = destination;
        }

        /// <summary>
        /// Replaces both ends of the transfer. Run reads these fields throughout, so the new ends
        /// apply to whatever Run reads next.
        /// </summary>
        public void SetSourceDestination(IDeviceDataDownload source, IDeviceDataUpload destination)
        {
            _source = source;
            _destination = destination;
        }
        #endregion

        #region Transfer over thread

        /// <summary>
        /// Creates the worker thread first. For devices with either ED feature it then saves the
        /// current CurveConfigurationIndex before starting the thread, so the saved value is in
        /// place before Run switches curves.
        /// </summary>
        public void Start()
        {
            _thread = new Thread(Run);
            #region save initial primary curve
            if (_source.Device.IsFeatureEnabled("IsEDFeatureEnabled") || _source.Device.IsFeatureEnabled("ED"))
            {
                object cindex = null;
                StatusCode scode = _source.Device.Read("CurveConfigurationIndex", out cindex);

                if (StatusCode.IsGood(scode))
                    if (cindex != null)
                    { 
                    _primaryCurveIndex = Convert.ToUInt16(cindex); 
                   }
            }
            #endregion
            _thread.Start();
        }
        /// <summary>
        /// Call this before Start. For a live destination, Run dereferences this collection without
        /// a null check and then replaces it with a reordered copy.
        /// </summary>
        public void SetCollection(ItemValueCollection itemCollection)
        {
            _itemCollection = itemCollection;
        }

        /// <summary>
        /// When true, the live reordering looks up each sensor string under both suffixed names,
        /// e.g. 'TemperatureUnitCodeSensorIndexNumber0' and '...1', instead of the bare name.
        /// </summary>
        public bool addSensorString = false;
        /// <summary>
        /// When not null, this value is written back to SensorIndexSP at the end of Run. After a
        /// good write, and if the identity has a sensor index, it is overwritten with the value
        /// read back.
        /// </summary>
        public object initialSensor = null;
        /// <summary>
        /// Worker body. It builds the final item list, transfers each item in turn, then restores
        /// device state. An exception in one item is logged and the loop moves on to the next.
        /// </summary>
        private void Run()
        {
            ItemValueCollection itmCollection = new ItemValueCollection();
            // Applies to device type code 65 read from a simulation or offline source that is not
            // in well-test mode. If the meter verification baseline has EnableWellTestMode set
            // true, every baseline item whose name contains '[' is queued and later appended after
            // the main list.
            if (_source.Device.Identity.DeviceTypeCode == 65 && 
                _source.Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && !_source.Device.IsFeatureEnabled("IsWellTestMode"))
            {
                ItemValueCollection baselineCollection = _source.Device.GetMeterVerificationBaselineCollection.BaselineCollection;
                if (baselineCollection != null && baselineCollection.Count > 0 && baselineCollection.Contains("EnableWellTestMode"))
                {
                    ItemValue wellTestItemValue = baselineCollection.FirstOrDefault(x => x.Name.Equals("EnableWellTestMode"));
                    if (wellTestItemValue != null && wellTestItemValue.Value != null && Convert.ToBoolean(wellTestItemValue.Value))
                    {
                        foreach (ItemValue item in baselineCollection.Where(item => item.Name.Contains("[")))
                        {
                            itmCollection.Add(item);
                        }
                    }
                }
               
            }
            if (DataTransferStarted != null)
            {
                DataTransferStarted(new EventArgs());
            }
            _IsInProgress = true;
            System.IO.TextWriter logFile = null;
            int currentIncrement = 0;
            // IsItemUploadable blocks its listed items only when this is true.
            _CurrentConnection = !_source.Device.IsFeatureSetMatch("IsSimulation Or IsOffline");
            DateTime timeStart = DateTime.Now;
            // The destination kind is recognised by runtime type name. 'LiveDeviceDataUpload'
            // turns on the reordering, the curve and sensor renaming of request names, the
            // uploadability check and the API item hold-back below.
            Type type = _destination.GetType();
            if (type != null && type.Name == "LiveDeviceDataUpload")
            {
                ItemValueCollection tempSensorStringCollection = new ItemValueCollection();
                // Each listed name that is present moves to the front of the new list, in array
                // order. Names not present are skipped.
                string[]sensorStrings = new string[]{ "FloatingPointByteOrderCode","EnableAPI2540", "UserEnableAPI", "API2540CTLTableType", "TemperatureUnitCode", "DensityUnitCode", "PressureUnitCode", "StdOrSpclMassFlowRateUnitCode", "BaseMassUnit", "BaseTimeUnitForSpecialMassUnit", "StdOrSpclVolumeFlowRateUnitCode", "BaseVolumeUnit", "BaseTimeUnitForSpecialVolumeUnit", "GSVFlowRateUnitCode", "BaseGSVUnit", "BaseTimeUnitForSpecialGSVUnit","APIThermalExpansionCoeff","SNS_APIRefPress","APIReferenceTemp"};

                // to seperate the common string between Live and Offline in editor
                for (int cnt = 0; cnt < sensorStrings.Length; cnt++ )
                {
                   string itemName = sensorStrings[cnt];
                    if (addSensorString )
                    {
                        for (int i = 0; i <= 1; i++)
                        {
                            string itemDummyName = itemName + "SensorIndexNumber" + i.ToString();
                            ItemValue itemValue = _itemCollection.FirstOrDefault(items => items.Name == itemDummyName);
                            if (itemValue != null)
                            {
                                // Each item found is removed from the old list, so the
                                // unit-pairing pass below does not add it a second time.
                                _itemCollection.Remove(itemValue);
                                tempSensorStringCollection.Add(itemValue);
                            }
                        }
                    }
                    else
                    {
                        ItemValue itemValue = _itemCollection.FirstOrDefault(items => items.Name == itemName);
                        if (itemValue != null)
                        {
                            _itemCollection.Remove(itemValue);
                            tempSensorStringCollection.Add(itemValue);
                        }
                    }
                }

                // to seperate the strings with Enums in editor
                while(_itemCollection.Count >0 )
                {
                    ItemValue this_itemValue = _itemCollection[0];
                    string this_itemName=string.Empty;

                    if (this_itemValue.Name.Contains("SensorIndexNumber"))
                    {
                        // A suffixed name is looked up by its part before 'SensorIndexNumber'.
                        string[] strSensorSplit = this_itemValue.Name.Split(new string[] { "SensorIndexNumber" }, StringSplitOptions.RemoveEmptyEntries);
                        this_itemName = strSensorSplit[0];
                    }
                    else
                        this_itemName = this_itemValue.Name;

                    DataItemDefinition this_definition = _source.Device.GetDataItemDefinition(this_itemName);
                    if (this_definition != null)
                    {
                        if (this_definition.ContainsElement("Unit"))
                        {
                            PropertyDefinition propDef = this_definition.GetElement("Unit") as PropertyDefinition;
                            if (propDef != null)
                            {
                                if (propDef.Value != null)
                                {
                                    ItemValue unitItemValue = _itemCollection.FirstOrDefault(items => items.Name == propDef.Value);
                                    if (unitItemValue != null)
                                    {
                                        _itemCollection.Remove(unitItemValue);
                                        tempSensorStringCollection.Add(unitItemValue);
                                    }
                                }
                            }
                        }
                    }
                    _itemCollection.Remove(this_itemValue);
                    tempSensorStringCollection.Add(this_itemValue);
                }

                // just to reorder the items in _itemCollection
                _itemCollection = tempSensorStringCollection;
                
                
            }
            // Only device type code 24 changes these. On a service port, simulation or offline
            // source, lowerSensorRefAdd holds the selected sensor index; otherwise it stays -1. On
            // other connections, upperSensorRefAdd and sensorIndexSP hold this sensor's and the
            // other sensor's Modbus slave addresses; otherwise they stay 0. sensorRefAddress is
            // the address used for each read and keeps its last value across items.
            int lowerSensorRefAdd = -1;
            int upperSensorRefAdd = 0;

            ushort sensorIndexSP = 0;
            int sensorRefAddress = -1;
            if (_source.Device.Identity.DeviceTypeCode == 24)
            {
                // For this device type the source's LoadConfigurationFiles connection property is
                // set to false before any item is read.
                _source.Device.DataSource.ConnectionProperties["LoadConfigurationFiles"] = false;
                if (_source.Device.IsFeatureSetMatch("IsServicePort Or IsSimulation Or IsOffline"))
                {
                    lowerSensorRefAdd = _source.Device.ReadValue<int>("SensorIndexSP");
                }
                else
                {
                    upperSensorRefAdd = _source.Device.ReadValue<int>("ModbusSlaveAddress");  //S
                    sensorIndexSP = _source.Device.ReadValue<ushort>("OthrSensorModbusSlaveAddress");//O
                }
            }
            // to move the fieldbus tag to the last possitonso that remaining items will be updated even if this item fails.
            if (_itemCollection != null && _itemCollection.Contains("FieldbusTag_Str32"))
            {
                ItemValue fieldbusDefinition = _itemCollection.FirstOrDefault(items => items.Name == "FieldbusTag_Str32");
                _itemCollection.Remove("FieldbusTag_Str32");
                // Inserting at Count appends. The meter verification items added next still go
                // after it.
                _itemCollection.Insert(_itemCollection.Count, fieldbusDefinition);
            }
            // to store a list of meter verification items at the end of the collection to write
            if (_itemCollection != null && itmCollection != null && itmCollection.Count > 0)
            {
                foreach (ItemValue item in itmCollection)
                {
                    _itemCollection.Add(item);
                }
            }
            //To add API Process Variable strings only for SNS compatible devices
            ItemValueCollection apiProcessConfigList = null;
            // Applies to vendor code 38 with a live destination and either of the two listed
            // features. These items are pulled out of the main list and written together by
            // WriteItems after the loop.
            if (_source.Device.Identity.VendorCode == 38 && type != null && type.Name == "LiveDeviceDataUpload")
            {
                if ((_source.Device.IsFeatureEnabled("Is8800DHR7_v116") || _source.Device.IsFeatureEnabled("Is8800DHR5_54")))
                {
                    apiProcessConfigList = new ItemValueCollection();
                    string[] apiProcessStrings = new string[] { "SuperHeatMode", "SuperHeatTempUnits", "SuperHeatThreshold", "ProcessPressure", "ProcessPressureUnits","PressureMeasurementType","AtmosphericPressure","FIXED_PROC_PRESS_UNITS","FIXED_PROC_PRESS_VALUE" };

                    for (int cnt = 0; cnt < apiProcessStrings.Length; cnt++)
                    {
                        string itemName = apiProcessStrings[cnt];
                        ItemValue itemValue = _itemCollection.FirstOrDefault(items => items.Name == itemName);
                        if (itemValue != null)
                        {
                            _itemCollection.Remove(itemValue);
                            apiProcessConfigList.Add(itemValue);
                        }
                    }   
                }
            }
            if (_itemCollection != null)
            {
                foreach (ItemValue item in _itemCollection)
                {
                    try
                    {
                        bool _isCurveIndex = false;
                        bool _isAlertIndex = false;
                        bool _isSensorIndex = false;
                        string strItemName = string.Empty;
                        if (item.Name.Contains("//*CurveNumber"))
                        {
                            string[] strCurveSplit = item.Name.Split(new string[] { "//*CurveNumber" }, StringSplitOptions.RemoveEmptyEntries);
                            ushort curveValue = Convert.ToUInt16(strCurveSplit[1]);
                            ushort CurrentCurveValue = _source.Device.ReadValue<ushort>("CurveConfigurationIndex");
                            if (CurrentCurveValue != curveValue)
                                _source.Device.Write("CurveConfigurationIndex", curveValue);
                            item.Name = strCurveSplit[0];
                            _isCurveIndex = true;
                        }
                        if (item.Name.Contains("_Severity"))
                        {
                            _isAlertIndex = true;
                        }
                        // Example: 'XSensorIndexNumber1' reads base item 'X' and records sensor
                        // '1' on the item. When lowerSensorRefAdd is active, SensorIndexSP is
                        // written only when the sensor changes. The new index is remembered, so a
                        // run of items for one sensor writes it once. item.Name keeps its suffix.
                        if (item.Name.Contains("SensorIndexNumber"))
                        {
                            string[] strSensorSplit = item.Name.Split(new string[] { "SensorIndexNumber" }, StringSplitOptions.RemoveEmptyEntries);
                            if (strSensorSplit.Length > 1)
                            {
                                strItemName = strSensorSplit[0];
                                if (lowerSensorRefAdd != -1)
                                {
                                    if (lowerSensorRefAdd.ToString() != strSensorSplit[1])
                                    {
                                        _source.Device.Write("SensorIndexSP", strSensorSplit[1]);
                                        int.TryParse(strSensorSplit[1], out lowerSensorRefAdd);
                                    }
                                }
                                item.SensorIndex = strSensorSplit[1];
                            }

                            _isSensorIndex = true;
                        }
                        else
                            strItemName = item.Name;

                        // A missing definition is only logged and the item still goes on to be
                        // read.
                        DataItemDefinition destinationItemDefintion = _source.Device.GetDataItemDefinition(strItemName);
                        if (destinationItemDefintion == null)
                            log.Error("NDDADataItemDefintion " + item.Name + " " + _source.Device.Identity.DeviceTypeCode + "not found while Upload/Download configuration");
                        // The request starts with the stripped base name and carries the item's
                        // curve index and Modbus fields.
                        UploadDownloadItem outputItem = new UploadDownloadItem(strItemName);
                        outputItem.CurveIndex = item.CurveIndex;
                        outputItem.Modbus = item.Modbus;
                        UploadDownloadItemCollection inputCollection = new UploadDownloadItemCollection();
                     
                            // For a live destination the request name gets its curve suffix back,
                            // using the curve index read from the device after the switch.
                            if (type != null && (type.Name == "LiveDeviceDataUpload") && _isCurveIndex)
                            {
                                ushort curveValue = _source.Device.ReadValue<ushort>("CurveConfigurationIndex");
                                outputItem.ItemName = item.Name + "//*CurveNumber" + Convert.ToString(curveValue);
                                outputItem.CurveIndex = Convert.ToString(curveValue);

                            }
                        
                            // For sensor items the request uses the original suffixed name, which
                            // item.Name still holds.
                            if (type != null && (type.Name == "LiveDeviceDataUpload") && _isSensorIndex)
                            {
                                if (!outputItem.ItemName.Contains("SensorIndexNumber"))
                                {
                                    outputItem.ItemName = item.Name;
                                }
                            }
                        
                        inputCollection.Add(outputItem);
                        UploadDownloadResultItemCollection outputCollection = null;
                        DiagnosticInfoCollection diagnosticInfoCollection = null;
                        try
                        {
                            StatusCode readStatus = StatusCode.Bad;
                            // Both addresses are nonzero only for device type code 24 on a live
                            // source. The item's sensor is compared with the connected identity's
                            // sensor index. A match reads at this sensor's slave address;
                            // otherwise it reads at the other sensor's address. For example,
                            // identity sensor '0' and item sensor '1' use the other address.
                            if (upperSensorRefAdd != 0 && sensorIndexSP != 0)
                            {

                                if(item.SensorIndex == "0")
                                {
                                    if(_source.Device.Identity.sensorIndex == "0")
                                        sensorRefAddress = upperSensorRefAdd;
                                    else
                                        sensorRefAddress = sensorIndexSP;
                                }
                                else if (item.SensorIndex == "1")
                                {
                                    if( _source.Device.Identity.sensorIndex == "1")
                                        sensorRefAddress = upperSensorRefAdd;
                                    else
                                        sensorRefAddress = sensorIndexSP;
                                }

                                if (sensorRefAddress != -1)
                                {
                                    // The read is tried up to three times in total at the chosen
                                    // address. Each retry runs only when the previous status was
                                    // not good.
                                    readStatus = _source.Read(inputCollection, out outputCollection, out  diagnosticInfoCollection, sensorRefAddress);
                                       //time-out handling
                                        if (!StatusCode.IsGood(readStatus))
                                            readStatus = _source.Read(inputCollection, out outputCollection, out  diagnosticInfoCollection, sensorRefAddress);
                                        if (!StatusCode.IsGood(readStatus))
                                            readStatus = _source.Read(inputCollection, out outputCollection, out  diagnosticInfoCollection, sensorRefAddress);
                                }
                            }
                            else
                            {
                                readStatus = _source.Read(inputCollection, out outputCollection, out  diagnosticInfoCollection);
                            }
                            // A bad read raises DataTransferError with a bare exception and empty
                            // text. Any good results in the collection are still processed.
                            if (!StatusCode.IsGood(readStatus))
                            {
                                if (DataTransferError != null)
                                    DataTransferError(new Exception(), "", new EventArgs());                                
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex);
                            if (DataTransferError != null)
                                    DataTransferError(ex, "", new EventArgs());
                        }
                        UploadDownloadResultItemCollection inputList = null;
                        UploadDownloadItemCollection outputList = new UploadDownloadItemCollection();
                        bool isItemUploadable=true;
                            // outputCollection is still null when the read threw or was not done;
                            // no results are taken then, and the item is still reported.
                            foreach (UploadDownloadResultItem itemResult in (outputCollection ?? Enumerable.Empty<UploadDownloadResultItem>()).Where(resultColl => StatusCode.IsGood(resultColl.Statuscode)))
                            {
                                {
                                    // On Gen5 devices the two password items are decrypted when
                                    // the destination is the live upload type and encrypted
                                    // otherwise.
                                    object deviceValue = itemResult.Value;
                                    // EmD Parameter Decrypt for Download, Encrypt for Upload
                                    if (_source.Device.IsGen5Device)
                                    {
                                        if(itemResult.ItemName == "OfflineDisplayMenuPassword" || itemResult.ItemName == "ConstantBatchModePassword")        
                                        {
                                            if (type != null)
                                            {
                                                if (type.Name == "LiveDeviceDataUpload")
                                                {
                                                    deviceValue = EncryptionDecryptions.Decrypt((deviceValue as string).ToString(), "").Trim();
                                                }
                                                else
                                                {
                                                    deviceValue = EncryptionDecryptions.Encrypt((deviceValue as string).ToString(), "");
                                                }
                                            }
                                        }
                                    }

                                    // Only a live destination runs the uploadability check; other
                                    // destinations take every good result.
                                    if (type != null && type.Name == "LiveDeviceDataUpload")
                                    {
                                        isItemUploadable = IsItemUploadable(itemResult.ItemName);
                                    }
                                    if(isItemUploadable)
                                    {
                                        if (_isCurveIndex)
                                        {
                                            ushort curveValue = _source.Device.ReadValue<ushort>("CurveConfigurationIndex");
                                            if (!itemResult.ItemName.Contains("//*CurveNumber"))
                                                itemResult.ItemName = (itemResult.ItemName + "//*CurveNumber" + Convert.ToString(curveValue)).Trim();
                                            itemResult.CurveIndex = Convert.ToString(curveValue);
                                        }
                                        if (_isSensorIndex)
                                        {
                                            if (!itemResult.ItemName.Contains("SensorIndexNumber"))
                                                itemResult.ItemName = itemResult.ItemName + "SensorIndexNumber" + item.SensorIndex;
                                        }

                                        // Copies the value together with the Modbus, index and
                                        // curve metadata from the read result.
                                        UploadDownloadItem deviceItem = new UploadDownloadItem(itemResult.ItemName, deviceValue);
                                        deviceItem.Modbus = itemResult.Modbus;
                                        deviceItem.IndexType = itemResult.IndexType;
                                        deviceItem.IsIndexed = itemResult.IsIndexed;
                                        deviceItem.IndexItemList = itemResult.IndexItemList;
                                        deviceItem.IndexItemName = itemResult.IndexItemName;
                                        deviceItem.CurveIndex = itemResult.CurveIndex;
                                        outputList.Add(deviceItem);
                                    }
                                }
                            }
                        try
                        {
                            if (outputList.Count > 0)
                            {
                                // On Modbus or HART sources, a result list whose first name is
                                // AltusCompatibleFlowCalFactor or AltusCompatibleFlowTempCoeff is
                                // not written. status then keeps its previous value for the
                                // progress report.
                                if (_source.Device.IsFeatureEnabled("IsModbus") || _source.Device.IsFeatureEnabled("IsHart"))
                                {
                                    if ((outputList[0].ItemName != "AltusCompatibleFlowCalFactor" && outputList[0].ItemName != "AltusCompatibleFlowTempCoeff"))
                                    {
                                       WriteData(_isAlertIndex, type, item, sensorRefAddress, outputList, inputList, diagnosticInfoCollection);
                                    }
                                }
                                else
                                {
                                    WriteData(_isAlertIndex, type, item, sensorRefAddress, outputList, inputList, diagnosticInfoCollection);
                                }
                                // On a live source, indexed items wait 3 seconds after writing
                                // before the next item starts.
                                if (destinationItemDefintion.IsIndexItem && _CurrentConnection)
                                {
                                    Thread.Sleep(3000);
                                }
                                // After a good write of FloatingPointByteOrderCode to a live
                                // destination, this polls the source's byte-order setting until it
                                // matches the written value. Each check sleeps 2 seconds, with at
                                // most 6 checks (12 s), followed by a further fixed 2 seconds.
                                if (StatusCode.IsGood(status) && type.Name == "LiveDeviceDataUpload" && destinationItemDefintion.Name == "FloatingPointByteOrderCode")
                                {
                                    int count=0;
                                    while (_source.Device.DataSource.FloatingPointByteorderSettings.FloatingPointByteorder != Convert.ToInt16(outputList[0].Value))
                                    {
                                        if (count > 5)
                                            break;
                                        count++;
                                        Thread.Sleep(2000);
                                    }
                                        Thread.Sleep(2000);
                                }
                            }
                            else if (outputList.Count == 0)
                                status = StatusCode.Good;
                            else if (!isItemUploadable)
                                status = StatusCode.Good;
                            else
                                status = StatusCode.Bad;
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex);
                            if (DataTransferError != null)
                                    DataTransferError(ex, "", new EventArgs());
                        }
                        // Remaining time is the average time per finished item multiplied by the
                        // items left. For example, 10 s after 4 of 20 items gives 2.5 s × 16 = 40
                        // s, and the percentage is 4 × 100 / 20 = 20. Both times are carried as
                        // DateTime values built from ticks.
                        TimeSpan timeElapsed = DateTime.Now - timeStart;
                        currentIncrement++;
                        TimeSpan timeRemaining = new TimeSpan(timeElapsed.Ticks / currentIncrement * (_itemCollection.Count - currentIncrement));
                        DateTime remainingTimeDateFormat = new DateTime(timeRemaining.Ticks);
                        DateTime elapsedTimeDateFormat = new DateTime(timeElapsed.Ticks);
                        // A Stop request ends the loop after the current item's write and before
                        // that item's progress event.
                        if (_isStopThread)
                        {
                            _thread = null;
                            break;
                        }
                        int percentageComplete = (currentIncrement * 100) / _itemCollection.Count;
                        TransferEventArgs DataTransferStatusArgs = new TransferEventArgs(new TransferItems { itemName = item.Name, itemlabel = item.Label, statCode = status, remainingTime = remainingTimeDateFormat, elapsedTime = elapsedTimeDateFormat, percentCompleted = percentageComplete, curveindex = item.CurveIndex, alertIndex = item.AlertIndex, sensorIndex = item.SensorIndex });

                        // An item with an empty label gets the destination's resource string for
                        // its definition's label key.
                        if (DataTransferStatusArgs.ItemLabel == "")
                            DataTransferStatusArgs.ItemLabel = _destination.Device.ResourceProvider.GetString(destinationItemDefintion.Label);
                        if (DataTransferStatus != null)
                        {
                            DataTransferStatus(DataTransferStatusArgs);
                        }

                    }
                    catch (Exception ex)
                    {
                        // Errors anywhere in an item are logged here and the loop continues with
                        // the next item.
                        if (logFile != null)
                        {
                            logFile.Close();
                        }
                        log.Error(ex);
                    }
                }
            }
            // The held-back API process items are written last, in one batch, after all other
            // items.
            if (type != null && type.Name == "LiveDeviceDataUpload")
            {
                if (apiProcessConfigList != null && apiProcessConfigList.Count > 0)
                {
                    try
                    {
                        WriteItems(apiProcessConfigList, type);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                        if (DataTransferError != null)
                            DataTransferError(ex, "", new EventArgs());
                    }
                }
            }
            //Resetting the Primary curve
            if (_source.Device.IsFeatureEnabled("IsEDFeatureEnabled") || _source.Device.IsFeatureEnabled("ED"))
            {
                // Returns the source to the curve saved in Start.
                _source.Device.Write("CurveConfigurationIndex", _primaryCurveIndex);
            }

            //Resetting the initial Sensor
            if (initialSensor != null)
            {
                // Writes back the starting sensor index. After a good write, and if the identity
                // has a sensor index, it reads the index back into initialSensor and then reads
                // the sensor type and tag strings.
                StatusCode sCode = _source.Device.Write("SensorIndexSP",initialSensor);
                if (_source.Device.Identity.sensorIndex != null)
                {
                    if (StatusCode.IsGood(sCode))
                    {
                        _source.Device.Read("SensorIndexSP",out initialSensor); //currentSensorIndex
                        _source.Device.ReadValue<string>("SensorType_Str16");
                        _source.Device.ReadValue<string>("Tag_Str8");
                    }
                }
            }
            if (logFile != null)
            {
                logFile.Close();
            }
            // Waits 1 second and marks the transfer stopped and not in progress.
            // DataTransferCompleted is then raised on this worker thread.
            System.Threading.Thread.Sleep(1000);
            _isStopThread = true;
            _IsInProgress = false;
            if (DataTransferCompleted != null)
            {
                DataTransferCompleted(new EventArgs());
            }
            _thread = null;
        }

        /// <summary>
        /// Reads every named item that has a definition in one batch request; items without a
        /// definition are dropped. All good results are then written in one WriteData call, with no
        /// alert flag, no reference address and a placeholder item with an empty name. Exceptions
        /// go to the caller in Run, which logs them and raises DataTransferError.
        /// </summary>
        private void WriteItems(ItemValueCollection itemValueCollection, Type upload)
        {
            UploadDownloadResultItemCollection inputList = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            UploadDownloadItemCollection outputCollection = new UploadDownloadItemCollection();
            ItemValue itemValue = new ItemValue();
            itemValue.Name = "";
            foreach (string item in itemValueCollection.Select(itemName => itemName.Name))
            {
                DataItemDefinition definition = _source.Device.GetDataItemDefinition(item);
                if (definition != null)
                {
                    UploadDownloadItem param = new UploadDownloadItem(item);
                    param.CurveIndex = "";
                    param.Modbus = "";
                    outputCollection.Add(param);
                }
            }

            _source.Read(outputCollection, out inputList, out diagnosticInfoCollection);


            UploadDownloadResultItemCollection outputList = null;
            UploadDownloadItemCollection inputCollection = new UploadDownloadItemCollection();
            foreach (UploadDownloadResultItem itemResult in inputList.Where(resultCode => StatusCode.IsGood(resultCode.Statuscode)))
            {
                object deviceValue = itemResult.Value;

                UploadDownloadItem deviceItem = new UploadDownloadItem(itemResult.ItemName, deviceValue);
                deviceItem.Modbus = itemResult.Modbus;
                deviceItem.IndexType = itemResult.IndexType;
                deviceItem.IsIndexed = itemResult.IsIndexed;
                deviceItem.IndexItemList = itemResult.IndexItemList;
                deviceItem.IndexItemName = itemResult.IndexItemName;
                deviceItem.CurveIndex = itemResult.CurveIndex;
                inputCollection.Add(deviceItem);

            }
            if (inputCollection.Count > 0)
                WriteData(false, upload, itemValue, -1, inputCollection, outputList, diagnosticInfoCollection);                
        }

        /// <summary>
        /// Writes one item's values and sets status. Alert items for a live destination go to the
        /// source device as AlarmIndexCode then AlarmSeverityCode, at refAddress unless it is -1,
        /// and return with status Good. Other items go to the destination, at refAddress when one
        /// is given.
        /// </summary>
        public void WriteData(bool _isAlertIndex, Type upload, ItemValue item, int refAddress, UploadDownloadItemCollection readCol, UploadDownloadResultItemCollection outputCollection,
            DiagnosticInfoCollection diagnosticInfoCollection)
        {
            status = StatusCode.Good;
            if (_isAlertIndex && upload.Name == "LiveDeviceDataUpload")
            {
                if (refAddress != -1)
                {
                    _source.Device.Write("AlarmIndexCode", item.AlertIndex, refAddress);
                    _source.Device.Write("AlarmSeverityCode", item.Value, refAddress);
                    return;
                }
                _source.Device.Write("AlarmIndexCode", item.AlertIndex);
                _source.Device.Write("AlarmSeverityCode", item.Value);
                return;
            }
            
            if (refAddress != -1)
            {
                status = _destination.Write(readCol, out outputCollection, out diagnosticInfoCollection, refAddress);
            }
            else
            {
                //Supporting Download of coriolis pressure factor
                if (!_source.Device.IsFeatureEnabled("IsHart"))
                {
                    // For a non-HART source, a live destination and a Gen5 or FRP device, a
                    // pressure correction factor is written only when the device's current value
                    // is 0. A nonzero value is kept and the status counts as Good.
                    if (upload.Name == "LiveDeviceDataUpload" && (item.Name == "PressureCorrectionFactorForDensity" || item.Name == "PressureCorrectionFactorForFlow"))
                    {
                        if (_source.Device.IsGen5Device || _source.Device.IsFRPDevice)
                        {
                            if (_source.Device.ReadValue<float>(item.Name) != 0)
                            {
                                status = StatusCode.Good;
                            }
                            else
                                status = _destination.Write(readCol, out outputCollection, out diagnosticInfoCollection);
                        }
                        else
                        {
                            status = _destination.Write(readCol, out outputCollection, out diagnosticInfoCollection);
                        }
                    }
                    else
                    {
                        status = _destination.Write(readCol, out outputCollection, out diagnosticInfoCollection);
                    }
                }
                else
                {
                    status = _destination.Write(readCol, out outputCollection, out diagnosticInfoCollection);
                }
            }
            // When EnableCoriolisPressureComp is written as True with a zero status on a non-HART
            // Gen5 or FRP device, the density factor is filled from its recommended value. The
            // flow factor is filled from the liquid recommendation when EnableGasStdVolCalcs reads
            // 0, and from the gas one otherwise.
            if (!_source.Device.IsFeatureEnabled("IsHart") && upload.Name == "LiveDeviceDataUpload" && item.Name == "EnableCoriolisPressureComp")
            {
                if (_source.Device.IsGen5Device || _source.Device.IsFRPDevice)
                {
                    if (status == 0 && readCol[0].Value.ToString() == "True")
                    {
                        SetValue("PressureCorrectionFactorForDensity", "RecommendedDensityFactor");
                        if (_source.Device.ReadValue<int>("EnableGasStdVolCalcs") == 0)
                        {
                            SetValue("PressureCorrectionFactorForFlow", "RecommendedFlowFactorLiquid");
                        }
                        else
                        {
                            SetValue("PressureCorrectionFactorForFlow", "RecommendedFlowFactorGas");
                        }
                    }
                 }
            }
            // Only the first item's name appears in the log entry.
            if (status == (StatusCode.Bad))
                log.Error("Error while writing " + readCol[0].ItemName);
        }

        //Supporting Download of coriolis pressure factor
        private void SetValue(string actualValue, string recommendedValue)
        {
            // Copies the recommended value only when the actual value is 0 and the recommended one
            // is not, so a nonzero factor is never replaced.
            if (_source.Device.ReadValue<float>(actualValue) == 0)
            {
                float value = _source.Device.ReadValue<float>(recommendedValue);
                if (value != 0)
                    _source.Device.Write(actualValue, value);
            }
        }
        //Some items are not uploaded from a live connection
        public bool IsItemUploadable(string itemName)
        {
            // Returns false only for names in the blocked list while the source is live; every
            // other case returns true.
            if (uploadNotAllowedItemsSimulation.Contains(itemName) && _CurrentConnection == true)
                return false;
            return true;
        }

        public IValueFormatter GetFormatter(DataItemDefinition Definition)
        {
            // Picks the key in order: the definition's Formatter, then its DataType, then
            // 'Generic'. 'Generic' is also used when Definition is null.
            string formatter = "Generic";
            if (Definition != null && !string.IsNullOrWhiteSpace(Definition.Formatter))
            {
                formatter = Definition.Formatter;
            }
            else if (Definition != null && !string.IsNullOrWhiteSpace(Definition.DataType))
            {
                formatter = Definition.DataType;
            }
            return _source.Device.GetFormatter(formatter);
        }

        

        public void Stop()
        {
            // Sets the flag and waits 500 ms. Run stops only after finishing its current item, so
            // the transfer may still be running when this returns.
            _isStopThread = true;
            System.Threading.Thread.Sleep(500);
        }
        #endregion

        #region Private
        /// <summary>
        /// Set to null when Run breaks out early and again when it finishes.
        /// </summary>
        private Thread _thread;
        /// <summary>
        /// Set by Stop and at the end of Run; Run checks it once per item.
        /// </summary>
        bool _isStopThread = false;
        /// <summary>
        /// Items to transfer. For a live destination Run replaces this with a reordered list, and
        /// it removes held-back API items from it.
        /// </summary>
        ItemValueCollection _itemCollection;
        #endregion
        #region IDeviceDataTransfer Members

        public bool IsInProgress
        {
            get { return _IsInProgress; }
        }
        bool _IsInProgress = false;
        public int GetItemsToTransfer()
        {
            // Counts the current list, so the result changes as Run reorders, appends to or
            // removes from it. It throws if SetCollection was never called.
            return _itemCollection.Count;
        }
        /// <summary>
        /// All four events are raised on the worker thread, not the caller of Start.
        /// </summary>
        public event DataTransferStartedDelegate DataTransferStarted;
        public event DataTransferStatusDelegate DataTransferStatus;
        public event DataTransferCompletedDelegate DataTransferCompleted;
        public event DataTransferErrorDelegate DataTransferError;
        #endregion


    }
}
