/*
 * Turns connection properties into the initial item values of an offline device and opens stored
 * offline devices from a SQLite database. The constructor builds the device identity from the
 * connection properties. Initialize must run next: it creates the database context in _ProLinkDB
 * and branches on MODE to InitializeNew or InitializeExisting. InitializeParameters derives
 * feature switches, identity items and optional settings from the feature key and other
 * properties, then writes them in one Write call. The remaining private helpers compare two
 * feature keys by their legacy feature lists and format the differing features as text.
 */
namespace ProLink.DA.Offline
{
    using ProLink.Core;
    using ProLink.Core.Configuration;
    using ProLink.DataEntityLibrary;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    public partial class OfflineDataSource : DataSource
    {
        /// <summary>
        /// Database context created by Initialize; it stays null until then, so InitializeExisting
        /// called first throws inside its try block and returns false.
        /// </summary>
        private ProLinkDBContext _ProLinkDB;
        public ItemValueResultCollection ReadonLoadValueResultCollection { get; set; }
        public System.ComponentModel.BackgroundWorker ConnectionBackgroundWorker { get; set; }
        public FloatingPointByteorderSettings FloatingPointByteorderSettings { get; set; }
        public DoubleFloatingPointByteorderSettings DoubleFloatingPointByteorderSettings { get; set; }
        private readonly CultureInfo _EnglishCultureInfo = new CultureInfo("en-US");
        public Dictionary<string, string> _OfflinecmItemsList = new Dictionary<string, string>();
        public string _OfflineCurveitemname = string.Empty;
        public string _OfflineCurveitemValue = string.Empty;
        /// <summary>
        /// Read once from the application settings when the object is built; a missing key gives a
        /// null string, which only fails later when Initialize opens the connection.
        /// </summary>
        readonly string _DBConnectionString = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionString"];
        private OfflineDeviceIdentity _OfflineIdentity;
        private string _NeptuneSensorType = string.Empty;
        public string sensoritemname = string.Empty;
        public string sensoritemValue = string.Empty;
        public List<ECP820> ECP820Parameters = new List<ECP820>();
        private int _NeptuneSensorIndex;
        private readonly string[] _NonSensorDependentValues = new string[] {"SensorIndexSP", "Tag_Str8",
     "Description_Str16", "UserMessage_Str32", "FinalAssemblyNumber",
     "DSPBasicCalcUpdateRate", "WorldAreaCode", "CustodyTransferSecuritySwitch"};
        private readonly Dictionary<string, OfflineFeatureKeyItems> featureKeyCodeItems = new Dictionary<string, OfflineFeatureKeyItems>();
        private readonly Configuration configuration = new Configuration();
        private bool isProLinkIIIFile;
        private bool _isConfigLoaded;
        private readonly List<DataItemValue> valueCollection = new List<DataItemValue>();
        private ItemValueCollection _Gen5MutualExclusiveFeatures;
        private OfflineDevice _OfflineDevice;
        private Section configurationLoaddataValueSection;
        private ClearSlots _ClearTemperatureSlots;
        private ClearSlots _ClearpressureSlots;

        public OfflineDataSource(NamedProperties connectionProperties)
            : base(connectionProperties)
        {
            _OfflineIdentity = new OfflineDeviceIdentity(connectionProperties);
            try
            {
                // SoftwareRevision is shown with one decimal and a literal trailing 'x', so
                // revision 77 becomes 7.7 and then "7.7x".
                _OfflineIdentity.VersionText = string.Format("{0:0.0x}", _OfflineIdentity.SoftwareRevision / 10f);
            }
            catch (Exception exc)
            {
                // A formatting failure is only logged, so the identity is still assigned and
                // construction goes on.
                log.Error("Exception Captured", exc);
            }
            // Identity is set on the base class after VersionText, so the base identity already
            // holds the formatted version.
            Identity = _OfflineIdentity;
            // Both byte-order settings start as default instances and can be replaced through
            // their public setters.
            FloatingPointByteorderSettings = new FloatingPointByteorderSettings();
            DoubleFloatingPointByteorderSettings = new DoubleFloatingPointByteorderSettings();
        }

        /// <summary>
        /// Builds one batch of item values from the connection properties and the identity, then
        /// writes it in a single call. It returns false only when an exception is thrown along the
        /// way, and true otherwise.
        /// </summary>
        private bool InitializeParameters()
        {
            ItemValueCollection valuesToWrite = new ItemValueCollection();
            ItemValue itemValue = null;
            ItemResultCollection writeResults;
            DiagnosticInfoCollection diagnostics;
            try
            {
                itemValue = new ItemValue("FeatureKeyCode");
                // The feature key stays in itemValue.Value until itemValue is reused for
                // ManufacturerIDCode, so every feature bit test must come before that reuse.
                itemValue.Value = ConnectionProperties.GetAsInteger("FEATURE_KEY");
                valuesToWrite.Add(itemValue);
                
                //Orion Transmitter 
                if (Identity.DeviceTypeCode == 61 && Identity.VendorCode != (byte)38)
                {
                    int deviceBoardtype = ConnectionProperties.GetAsInteger("OrionDeviceBoardType");
                    int deviceType = ConnectionProperties.GetAsInteger("OrionDeviceType");
                    // Board type 23 qualifies only with device type 0, and board type 22 qualifies
                    // with device type 0 or 1; any other pair adds neither flag.
                    if ((deviceBoardtype == 23 && deviceType == 0) || (deviceBoardtype == 22 && (deviceType == 0 || deviceType == 1)))
                    {
                        // Bit 0x10 enables UserEnableCM and bit 0x8 enables UserEnableAPI, tested
                        // on their own, so a key of 0x18 adds both items.
                        if ((Convert.ToInt32(itemValue.Value) & 0x10) != 0)
                        {
                            ItemValue userenablecm = new ItemValue("UserEnableCM");
                            userenablecm.Value = 1;
                            valuesToWrite.Add(userenablecm);
                        }
                        if ((Convert.ToInt32(itemValue.Value) & 0x8) != 0)  
                        {
                            ItemValue userenableapi = new ItemValue("UserEnableAPI");
                            userenableapi.Value = 1;
                            valuesToWrite.Add(userenableapi); 
                        }
                    }
                }
                //enableDiscreteBacther
                if (Identity.DeviceTypeCode != 37 && Identity.DeviceTypeCode != 57 && Identity.DeviceTypeCode != 59 && Identity.DeviceTypeCode != 65 &&    //isolated meter 
                    ((Convert.ToInt32(itemValue.Value) & 0x20) != 0))
                {
                    // Reached when bit 0x20 is set and the device type is not one of the four
                    // excluded codes; a key of 0x20 on device type 40 adds EnableDiscreteBatcher.
                    ItemValue enablediscretebatcher = new ItemValue("EnableDiscreteBatcher");
                    enablediscretebatcher.Value = 1;
                    valuesToWrite.Add(enablediscretebatcher);
                }

                //enabled Sensor available features
                if (Identity.DeviceTypeCode == 36 || Identity.DeviceTypeCode == 37 || Identity.DeviceTypeCode == 38 || Identity.DeviceTypeCode == 39 ||
                           Identity.DeviceTypeCode == 41 || Identity.DeviceTypeCode == 42 || Identity.DeviceTypeCode == 361)
                {
                    // From revision 77 on, each feature is read from its own bit. Below 77, the
                    // whole key has to equal one of the switch cases.
                    if (Identity.SoftwareRevision >= 77)
                    {
                        // With FEATURE_KEY 0x1404 (5124), bits 0x400, 0x1000 and 0x4 are set, so
                        // PVRFeature, TMRFeature and GasLinearization are queued, and TBRFeature
                        // and FCFeature are not.
                        if ((Convert.ToInt32(itemValue.Value) & 0x0400) != 0)
                        {
                            ItemValue pvr = new ItemValue("PVRFeature");
                            pvr.Value = 1;
                            valuesToWrite.Add(pvr);
                        }
                        if ((Convert.ToInt32(itemValue.Value) & 0x1000) != 0)
                        {
                            ItemValue tmr = new ItemValue("TMRFeature");
                            tmr.Value = 1;
                            valuesToWrite.Add(tmr);
                        }
                        if ((Convert.ToInt32(itemValue.Value) & 0x2000) != 0)
                        {
                            ItemValue tbr = new ItemValue("TBRFeature");
                            tbr.Value = 1;
                            valuesToWrite.Add(tbr);
                        }
                        if ((Convert.ToInt32(itemValue.Value) & 0x8000) != 0)
                        {
                            ItemValue fc = new ItemValue("FCFeature");
                            fc.Value = 1;
                            valuesToWrite.Add(fc);
                        }
                        if ((Convert.ToInt32(itemValue.Value) & 0x4) != 0)
                        {
                            ItemValue gasLinearization = new ItemValue("GasLinearization");
                            gasLinearization.Value = 1;
                            valuesToWrite.Add(gasLinearization);
                        }

                        // Queued for every listed sensor type at revision 77 or later, whatever
                        // the key bits are.
                        var hartuniversalmode= new ItemValue("HartUniversalMode");
                        hartuniversalmode.Value = 7;
                        valuesToWrite.Add(hartuniversalmode);


                    }
                    else
                    {
                        int featurekeycode = Convert.ToInt32(itemValue.Value);
                        ItemValue cpceqnumbervalue = new ItemValue("CEQNumber");
                        ItemValue ctpceqnumbervalue = new ItemValue("CPCEQNumber");
                        // Exact-value match, so a combined key such as 4100 (0x1004) hits no case
                        // and adds nothing; only 8192, 516, 4096 and 4 add items.
                        switch (featurekeycode)
                        {

                            // Both the CEQNumber and CPCEQNumber items are queued together, each
                            // with the fixed pair of numbers for this key.
                            case 8192:
                                {
                                    cpceqnumbervalue.Value = 23065;
                                    ctpceqnumbervalue.Value = 22166;
                                    valuesToWrite.Add(cpceqnumbervalue);
                                    valuesToWrite.Add(ctpceqnumbervalue);
                                    break;
                                }

                            // 516 is 0x204; here it enables EnableMVDTBR and sets no equation
                            // numbers.
                            case 516:
                                {
                                    ItemValue enableMVDTBR = new ItemValue("EnableMVDTBR");
                                    enableMVDTBR.Value = 1;
                                    valuesToWrite.Add(enableMVDTBR);
                                    break;
                                }

                            case 4096:
                                {
                                    cpceqnumbervalue.Value = 22871;
                                    ctpceqnumbervalue.Value = 18922;
                                    valuesToWrite.Add(cpceqnumbervalue);
                                    valuesToWrite.Add(ctpceqnumbervalue);
                                    break;
                                }
                            case 4:
                                {
                                    cpceqnumbervalue.Value = 23236;
                                    ctpceqnumbervalue.Value = 23235;
                                    valuesToWrite.Add(cpceqnumbervalue);
                                    valuesToWrite.Add(ctpceqnumbervalue);
                                    break;
                                }
                        }
                    }
                }

                //API specific MVD
                if (Identity.DeviceTypeCode == 50)
                {
                    // For device type 50 the same key values map only to CEQNumber. The value
                    // taken here matches the second number of each pair in the sensor switch
                    // above, for example 4096 gives 18922 in both places.
                    int featurekeycode = Convert.ToInt32(itemValue.Value);
                    ItemValue cpceqnumbervalue = new ItemValue("CEQNumber");
                    switch (featurekeycode)
                    {

                        // 8192 and 8708 share one branch, so either key adds CEQNumber 22166
                        // together with EnableMVDTBR.
                        case 8192:
                        case 8708:
                            {
                                cpceqnumbervalue.Value = 22166;
                                ItemValue enableMVDTBR = new ItemValue("EnableMVDTBR");
                                enableMVDTBR.Value = 1;
                                valuesToWrite.Add(cpceqnumbervalue);
                                valuesToWrite.Add(enableMVDTBR);
                                break;
                            }

                        case 516:
                            {
                                ItemValue enableMVDTBR = new ItemValue("EnableMVDTBR");
                                enableMVDTBR.Value = 1;
                                valuesToWrite.Add(enableMVDTBR);
                                break;
                            }

                        case 4096:
                            {
                                cpceqnumbervalue.Value = 18922;
                                valuesToWrite.Add(cpceqnumbervalue);
                                break;
                            }
                        case 4:
                            {
                                cpceqnumbervalue.Value = 23235;
                                valuesToWrite.Add(cpceqnumbervalue);
                                break;
                            }
                    }
                }

                     //FeatureKeyCode for Hart transmitter models 
                if (ConnectionProperties.ContainsKey("Protocol"))
                {
                    // Protocol 1 takes the Modbus path and queues the version items. Any other
                    // value only sets HartFeatureValue. Without a Protocol property neither flag
                    // is added.
                    if (ConnectionProperties.GetAsInteger("Protocol") == 1)
                    {
                        ItemValue ModbusItemValue = new ItemValue("ModbusFeatureValue");
                        ModbusItemValue.Value = true;
                        valuesToWrite.Add(ModbusItemValue);

                        ItemValue softwareRevision = new ItemValue("SoftwareRevision");
                        ItemValue formatversionnumber = new ItemValue("FormatSoftwareRevision");
                        // The presence check is on ConnectionProperties while the value comes from
                        // Identity; when VERSION is absent both items are still queued with no
                        // value set.
                        if (ConnectionProperties.ContainsKey("VERSION"))
                        {
                            softwareRevision.Value = Identity["VERSION"];
                            formatversionnumber.Value = Identity["VERSION"];
                        }
                        valuesToWrite.Add(formatversionnumber);
                        valuesToWrite.Add(softwareRevision);
                    }
                    else
                    {
                        ItemValue HartItemValue = new ItemValue("HartFeatureValue");
                        HartItemValue.Value = true;
                        valuesToWrite.Add(HartItemValue);
                    }
                }

                //Enabled features for CEM Transmitter
                if (Identity.DeviceTypeCode == 40)
                {
                    // Convert.ToBoolean on the masked key is true when either bit 0x200 or bit 0x4
                    // is set, so a key of 4 or of 512 enables EnableMVDTBR.
                    if (Convert.ToBoolean(Convert.ToInt32(itemValue.Value) & 0x204))
                    {
                        ItemValue EnablemvdTBR = new ItemValue("EnableMVDTBR");
                        EnablemvdTBR.Value = 1;
                        valuesToWrite.Add(EnablemvdTBR);
                    }
                    if ((Convert.ToInt32(itemValue.Value) & 0x10) != 0)
                    {
                        ItemValue EnablemvdEnhanced = new ItemValue("EnableEnhancedDensity");
                        EnablemvdEnhanced.Value = 1;
                        valuesToWrite.Add(EnablemvdEnhanced);
                    }
                    if ((Convert.ToInt32(itemValue.Value) & 0x8) != 0)
                    {
                        ItemValue EnableAPI = new ItemValue("EnableAPI2540");
                        EnableAPI.Value = 1;
                        valuesToWrite.Add(EnableAPI);
                    }
                }
                else if (Identity.DeviceTypeCode == 70 ||Identity.DeviceTypeCode == 72 || Identity.DeviceTypeCode == 73 || Identity.DeviceTypeCode == 71 ||
               Identity.DeviceTypeCode == 74 || Identity.DeviceTypeCode == 78 || 
               Identity.DeviceTypeCode == 75 || Identity.DeviceTypeCode == 76 || Identity.DeviceTypeCode == 79 || Identity.DeviceTypeCode == 82)
                {
                    {
                        // Each bit below is tested on its own, so one key can enable several
                        // features; a key of 0x209 enables custody transfer, API2540 and historian
                        // download.
                        if ((Convert.ToInt32(itemValue.Value) & 0x1) != 0)
                        {
                            ItemValue EnablemvdCTS = new ItemValue("EnableCustodyTransfer");
                            EnablemvdCTS.Value = 1;
                            valuesToWrite.Add(EnablemvdCTS);
                        }
                        if ((Convert.ToInt32(itemValue.Value) & 0x8) != 0)
                        {
                            ItemValue EnableAPI = new ItemValue("EnableAPI2540");
                            EnableAPI.Value = 1;
                            valuesToWrite.Add(EnableAPI);
                        }
                        if ((Convert.ToInt32(itemValue.Value) & 0x10) != 0)
                        {
                            ItemValue EnablemvdEnhanced = new ItemValue("EnableEnhancedDensity");
                            EnablemvdEnhanced.Value = 1;
                            valuesToWrite.Add(EnablemvdEnhanced);
                        }
                        if ((Convert.ToInt32(itemValue.Value) & 0x200) != 0)
                        {
                            ItemValue historianItemValue = new ItemValue("HistorianDownloadFeature");
                            historianItemValue.Value = 1;
                            valuesToWrite.Add(historianItemValue);
                        }
                        if ((Convert.ToInt32(itemValue.Value) & 0x40) != 0)
                        {
                            ItemValue sil = new ItemValue("SILFeature");
                            sil.Value = 1;
                            valuesToWrite.Add(sil);
                        }
                        if ((Convert.ToInt32(itemValue.Value) & 0x400) != 0)
                        {
                            ItemValue enabledisablenoc = new ItemValue("EnableDisableNOCFeature");
                            enabledisablenoc.Value = 1;
                            valuesToWrite.Add(enabledisablenoc);
                        }
                        if ((Convert.ToInt32(itemValue.Value) & 0x100) != 0)
                        {
                            ItemValue tbr = new ItemValue("EnableDisableTBR");
                            tbr.Value = 1;
                            valuesToWrite.Add(tbr);
                        }
                        if ((Convert.ToInt32(itemValue.Value) & 0x8000) != 0)
                        {
                            ItemValue Fuel = new ItemValue("EnableFuelConsumption");
                            Fuel.Value = 1;
                            valuesToWrite.Add(Fuel);
                        }
                        // Device type 75 never gets EnableLinearization, even with bit 0x2 set;
                        // the other bits apply to type 75 as they do to the rest of this group.
                        if ((Convert.ToInt32(itemValue.Value) & 0x2) != 0 && Identity.DeviceTypeCode != 75)
                        {
                            ItemValue linearzation = new ItemValue("EnableLinearization");
                            linearzation.Value = 1;
                            valuesToWrite.Add(linearzation);
                        }
                        if ((Convert.ToInt32(itemValue.Value) & 0x4) != 0)
                        {
                            ItemValue NOCMultiWell = new ItemValue("NOCMultiWell");
                            NOCMultiWell.Value = 1;
                            valuesToWrite.Add(NOCMultiWell);
                        }
                        if ((Convert.ToInt32(itemValue.Value) & 0x2000) != 0)
                        {
                            ItemValue WetGas = new ItemValue("EnableWetGasMeasurement");
                            WetGas.Value = 1;
                            valuesToWrite.Add(WetGas);
                        }
                    }
                }

                //ManufacturerIDCode
                itemValue = new ItemValue("ManufacturerIDCode");
                // From here on itemValue holds identity items, not the feature key.
                itemValue.Value = Identity.VendorCode;
                valuesToWrite.Add(itemValue);

                // The same SoftwareRevision value is written under two item names.
                itemValue = new ItemValue("TransmitterSoftwareRevision");
                itemValue.Value = Identity.SoftwareRevision;
                valuesToWrite.Add(itemValue);
                itemValue = new ItemValue("TransmitterSoftwareVersionNumber");
                itemValue.Value = Identity.SoftwareRevision;
                valuesToWrite.Add(itemValue);

                if (ConnectionProperties.ContainsKey("EnableGasStdVolCalcs"))
                {
                    itemValue = new ItemValue(new ItemIdentifier("EnableGasStdVolCalcs"));
                    itemValue.Value = ConnectionProperties.GetAsBool("EnableGasStdVolCalcs");
                    valuesToWrite.Add(itemValue);
                }

                if (ConnectionProperties.ContainsKey("OutputOptionBoard"))
                {
                    itemValue = new ItemValue(new ItemIdentifier("OutputOptionBoard"));
                    itemValue.Value = ConnectionProperties.GetAsInteger("OutputOptionBoard");
                    valuesToWrite.Add(itemValue);
                }
                if (ConnectionProperties.ContainsKey("InterfaceType"))
                {
                    itemValue = new ItemValue(new ItemIdentifier("InterfaceType"));
                    itemValue.Value = ConnectionProperties.GetAsInteger("InterfaceType");
                    valuesToWrite.Add(itemValue);
                    // GetAsInteger returns an int, so the boxed value unboxes directly;
                    // InterfaceType 0 also queues OutputChannelBTypeAssignment with value 8.
                    if ((int)itemValue.Value == 0)
                    {
                        itemValue = new ItemValue(new ItemIdentifier("OutputChannelBTypeAssignment"));
                        itemValue.Value = 8;
                        valuesToWrite.Add(itemValue);

                    }
                }
                if (ConnectionProperties.ContainsKey("Tag_Str8"))
                {
                    itemValue = new ItemValue(new ItemIdentifier("Tag_Str8"));
                    // GetFailSafeString is used for the tag, which is text, while the other
                    // optional properties are read as integers or bools.
                    itemValue.Value = ConnectionProperties.GetFailSafeString("Tag_Str8");
                    valuesToWrite.Add(itemValue);
                }
                if (ConnectionProperties.ContainsKey("OrionDeviceBoardType"))
                {
                    itemValue = new ItemValue(new ItemIdentifier("OutputOptionBoard"));
                    itemValue.Value = ConnectionProperties.GetAsInteger("OrionDeviceBoardType");
                    valuesToWrite.Add(itemValue);
                }

                if (ConnectionProperties.ContainsKey("OrionDeviceType"))
                {
                    int orionDeviceType = ConnectionProperties.GetAsInteger("OrionDeviceBoardType");
                    // The board type chooses which item receives the OrionDeviceType value: board
                    // 21 stores it as GasMeasurementType and board 22 as ForkType.
                    // InitializeExisting reads these same items back by the same board numbers.
                    if (orionDeviceType == 21)
                    {
                        itemValue = new ItemValue(new ItemIdentifier("GasMeasurementType"));
                        itemValue.Value = ConnectionProperties.GetAsInteger("OrionDeviceType");
                        valuesToWrite.Add(itemValue);
                    }
                    else if (orionDeviceType == 22)
                    {
                        itemValue = new ItemValue(new ItemIdentifier("ForkType"));
                        itemValue.Value = ConnectionProperties.GetAsInteger("OrionDeviceType");
                        valuesToWrite.Add(itemValue);
                    }

                }
                 if (ConnectionProperties.ContainsKey("FeatureKeyCodePermanentLicense"))
                {
                    itemValue = new ItemValue(new ItemIdentifier("FeatureKeyCodePermanentLicense"));
                    itemValue.Value = ConnectionProperties.GetAsInteger("FeatureKeyCodePermanentLicense");
                    // The permanent license is merged with the current feature key by bitwise OR;
                    // a license of 0x10 and a key of 0x8 give 0x18.
                    itemValue.Value = Convert.ToInt32(itemValue.Value) | Convert.ToInt32(ConnectionProperties.GetAsInteger("FEATURE_KEY"));
                    valuesToWrite.Add(itemValue);
                }
                 writeResults = null;
                 diagnostics = null;
                 // All queued values go out in this one call. The out results and diagnostics are
                 // not examined, so only a thrown exception leads to a false return.
                 Write(new OperationContext(), valuesToWrite, out writeResults, out diagnostics);
            }
            catch (Exception e)
            {
                log.Error("Error while initializing default parameter",e);
                return false;
            }
             return true;       
        }


        /// <summary>
        /// Opens the configuration database and initializes a new or an existing offline device.
        /// </summary>
        /// <returns></returns>
        public bool Initialize()
        {
            log.Info("Initializing Database configuration");
            try
            {
                // Each call creates a new context over a new SQLite connection built from the
                // configured connection string.
                _ProLinkDB = new ProLinkDBContext(new SQLiteConnection(_DBConnectionString));

                // Clears values gathered on an earlier run so they do not mix with those of the
                // device now being loaded.
                valueCollection.Clear();

                    // MODE is compared with == on strings, which is ordinal and case-sensitive, so
                    // "new" or "open" matches neither branch.
                    if (ConnectionProperties.ContainsKey("MODE") && ConnectionProperties.GetFailSafeString("MODE") == "New")

                    {
                        return InitializeNew();
                    }
                    if (ConnectionProperties.ContainsKey("MODE") && ConnectionProperties.GetFailSafeString("MODE") == "Open")
                    {
                        return InitializeExisting();
                    }
                }
             catch (Exception exc)
                {
                    // Any exception, including a failure to open the connection, is logged and
                    // reported as false.
                    log.Error("Unable to initialize the database configuration", exc);

                    return false;
                }
            // Reached only when MODE is missing or is neither "New" nor "Open", and the method
            // then returns false.
            log.Info("Initializing Database configuration.. Done");
            return false;
             }
         
        /// <summary>
        /// Initializes an existing device.
        /// </summary>
        /// <returns></returns>
        public bool InitializeExisting()
        {
            // Loads the stored device whose name matches the identity, picks its device definition
            // and configuration, and restores its address and tag from stored values. It returns
            // true on success and false after any logged exception.
            log.Info("Opeining existing Database configuration..");
            try
            {
                 // Single throws when no stored device has this name or when more than one does,
                 // and the catch below turns that into a false return.
                 _OfflineDevice = _ProLinkDB.OfflineDevice.Where(device2 => device2.Name == _OfflineIdentity.Name).Single();

                    
                    DataItemValue dbOutputOptionBoard = null, forktype = null, gasmeasurementtype = null;
                    // DeviceType and VendorCode are stored as text, so the same type 61 and vendor
                    // 38 test used in InitializeParameters is written here with string literals.
                    if (_OfflineDevice.DeviceType == "61" && _OfflineDevice.VendorCode != "38")
                    {
                        lock (_Lock)
                        {
                            // The stored OutputOptionBoard value decides which sub-type item is
                            // looked up next: board 22 reads ForkType and board 21 reads
                            // GasMeasurementType, which matches how InitializeParameters stored
                            // them.
                            dbOutputOptionBoard = _ProLinkDB.DataItemValue.Where(itemValue => itemValue.OfflineDevice.ID == _OfflineDevice.ID && itemValue.Name == "OutputOptionBoard").FirstOrDefault();
                            if (dbOutputOptionBoard != null && dbOutputOptionBoard.Value.ToString() == "22")
                            {
                                forktype = _ProLinkDB.DataItemValue.Where(itemValue => itemValue.OfflineDevice.ID == _OfflineDevice.ID && itemValue.Name == "ForkType").FirstOrDefault();
                            }
                            if (dbOutputOptionBoard != null && dbOutputOptionBoard.Value.ToString() == "21")
                            {
                                gasmeasurementtype = _ProLinkDB.DataItemValue.Where(itemValue => itemValue.OfflineDevice.ID == _OfflineDevice.ID && itemValue.Name == "GasMeasurementType").FirstOrDefault();
                            }
                        }
                    }
                    if (Identity != null)
                    {
                        //Section adaptive
                        if (dbOutputOptionBoard != null && Identity.DeviceTypeCode == 61 && _OfflineDevice.VendorCode != "38")
                        {
                            DeviceInformationDefinition devicenformationdefinitions = null;
                            if (forktype != null && dbOutputOptionBoard.Value.ToString() == "22")
                            {
                                devicenformationdefinitions = DeviceRegistry.Configuration.GetOrionDeviceInformation(Identity.VendorCode.ToString(), Identity.DeviceTypeCode.ToString(),
                                    dbOutputOptionBoard.Value.ToString().ToString(), forktype.Value.ToString());

                            }
                            else if (gasmeasurementtype != null && dbOutputOptionBoard.Value.ToString() == "21")
                            {
                                devicenformationdefinitions = DeviceRegistry.Configuration.GetOrionDeviceInformation(Identity.VendorCode.ToString(), Identity.DeviceTypeCode.ToString(),
                               dbOutputOptionBoard.Value.ToString(), gasmeasurementtype.Value.ToString());

                            }
                            else
                            {
                                // When the sub-type row is missing, or the board is neither 21 nor
                                // 22, device type "0" is passed to the lookup.
                                devicenformationdefinitions = DeviceRegistry.Configuration.GetOrionDeviceInformation(Identity.VendorCode.ToString(), Identity.DeviceTypeCode.ToString(),
                               dbOutputOptionBoard.Value.ToString(), "0");
                            }
                            // The definition is looked up with the vendor, type, board and
                            // sub-type codes returned by the Orion lookup, together with the
                            // identity's revision. If that lookup returned null, the member access
                            // here throws and the method returns false.
                            DeviceDefinition = DeviceRegistry.Configuration.GetDeviceDefinition(devicenformationdefinitions.VendorCode, devicenformationdefinitions.DeviceTypeCode,
                                Identity.SoftwareRevision.ToString(), devicenformationdefinitions.OptionBoardCode, devicenformationdefinitions.DeviceType);

                            // Copies the resolved board and sub-type back onto the identity;
                            // Convert.ToInt16 throws on codes that are not numeric or do not fit a
                            // short, and the catch turns that into false.
                            Identity.OrionDeviceBoardType = Convert.ToInt16(devicenformationdefinitions.OptionBoardCode);
                            Identity.OrionDeviceType = Convert.ToInt16(devicenformationdefinitions.DeviceType);

                        }
                        else
                        {
                            DeviceDefinition = DeviceRegistry.Configuration.GetDeviceDefinition(Identity);
                        }
                        // A new configuration object replaces any previous one. It is loaded only
                        // when a definition was found and is otherwise left empty.
                        DeviceConfiguration = new NDDADeviceConfiguration();
                        if (DeviceDefinition != null)
                        {
                            DeviceConfiguration.Load(DeviceDefinition.SeverDeviceDefinition.ConfigurationPath);
                        }

                        ItemValueResult readResult = new ItemValueResult();
                        // Address falls back to "0" and 0 when no stored value exists; a stored
                        // value above 32767 makes Convert.ToInt16 throw, and the method then
                        // returns false.
                        ReadFromDB(new Item("ModbusSlaveAddress"), out readResult);
                        if (readResult != null && readResult.Value != null)
                        {
                            _OfflineDevice.Address = readResult.Value.ToString();
                            Identity.Address = Convert.ToInt16(readResult.Value);
                        }
                        else
                        {
                            _OfflineDevice.Address = "0";
                            Identity.Address = 0;
                        }

                        readResult = new ItemValueResult();
                        // Without a stored tag, both the device and the identity get an empty
                        // string instead of null.
                        ReadFromDB(new Item("Tag_Str8"), out readResult);
                        if (readResult != null && readResult.Value != null)
                        {
                            _OfflineDevice.DeviceTag = readResult.Value.ToString();
                            Identity.DeviceTag = readResult.Value.ToString();
                        }
                        else
                        {
                            _OfflineDevice.DeviceTag = "";
                            Identity.DeviceTag = "";
                        }
                    }
                    // True is returned even when Identity is null, in which case no definition,
                    // configuration, address or tag is set.
                    return true;
                }
            catch (Exception exc)
                {
                    log.Error("Initializing existing database failed", exc); 
                }
            // Reached only after an exception has been logged, just before returning false.
            log.Info("Opeining existing Database configuration..Done");
            return false;
        }

        /// <summary>
        /// Verify processing, display and restore constants Compare for Features
        /// </summary>
        /// <param name="currerntFeatureKey"></param>
        /// <param name="fileToLoadfeatureKey"></param>
        /// <returns></returns>
        private bool IsFeatureKeyMismatch(uint currerntFeatureKey, uint fileToLoadfeatureKey)
        {
            // Returns true when the keys are equal, or when the file key enables no legacy feature
            // that the current key lacks. It returns false only when CompareFeatures finds at
            // least one such extra feature.
            if (currerntFeatureKey != fileToLoadfeatureKey)
            {
                var mismatchedfeatures = CompareFeatures(currerntFeatureKey, fileToLoadfeatureKey);
                if (mismatchedfeatures != null && mismatchedfeatures.Count > 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compare Features
        /// </summary>
        /// <param name="currerntFeatureKey"></param>
        /// <param name="fileToDeviceFetureKey"></param>
        /// <returns></returns>
        private List<string> CompareFeatures(uint currerntFeatureKey, uint fileToDeviceFetureKey)
        {
            // Set difference by feature name: features enabled by the file key minus those of the
            // current key. Features only the current key has are ignored, and Except also drops
            // repeated names.
            List<string> deviceListFeature = GetLegacyFeatures(currerntFeatureKey);
            // The reassignment has no further effect; only the returned list is used.
            return deviceListFeature = GetLegacyFeatures(fileToDeviceFetureKey).Except(deviceListFeature).ToList();
        }

        /// <summary>
        /// Formatting Feature for Error while restore
        /// </summary>
        /// <param name="featurecollection"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private StringBuilder FormatMismatchItem(List<string> featurecollection, string value)
        {
            // A null or empty list returns an empty builder, and empty names are skipped.
            StringBuilder mismatchedItem = new StringBuilder();
            if (featurecollection != null && featurecollection.Count > 0)
            {
                foreach (string feature in featurecollection)
                {
                    if (!string.IsNullOrEmpty(feature))
                    {
                        // Each feature becomes its localized name from the string provider,
                        // followed by " = ", the given value and a carriage return. Features ["A",
                        // "B"] with value "Off" give the localized A, " = Off", "\r", then the
                        // same for B.
                        mismatchedItem.Append(String.Format("{0} = {1}", DeviceIdentity.stringProvider.GetString(feature), value));
                        mismatchedItem.Append("\r");
                    }
                }
            }
            return mismatchedItem;
        }
    }
}
