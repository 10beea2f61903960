/*
 * Simulates a device data source. Initialize loads a simulation configuration, creates one
 * IDataSimulator for each configured entry and stores it in SimulatorMap under the item name. It
 * also records in _DependencyMap which simulators watch which items, then writes a set of start-up
 * parameters derived from the device identity and connection properties. Reads and writes look up
 * the simulator for each item name, convert values to the native type given by the device
 * configuration's item metadata when present, and call the simulator. After a read or an accepted
 * write, NotifyDependents passes the item name and value to the simulators registered for that
 * item with a matching access. The item FlowCalFactor_Str10 is read by composing two other items
 * and written by splitting into them, and Dispose empties and nulls the maps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.DA.Simulation;
using System.Xml.Serialization;
using System.Linq;
using NLog;

namespace ProLink.DA.Simulation
{
    /// <summary>
    /// Provides access to the simulated device.
    /// </summary>
    public class SimulationDataSource : DataSource, IDataSource, ISimulationDataAccess
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set in Initialize from the data source element named galravio.simulation; stays null
        /// when no such element exists, and is disposed in Dispose.
        /// </summary>
        private DataSourceDefinition _DataSourceDefinition;
        /// <summary>
        /// Maps a watched item name to the simulators that react to it. It is filled in Initialize
        /// from each simulation's ValueChangeDefinition children, read by NotifyDependents, and set
        /// to null by Dispose.
        /// </summary>
        private Dictionary<string, List<DependencyItem>> _DependencyMap = new Dictionary<string, List<DependencyItem>>();
        /// <summary>
        /// Holds the loaded simulation configuration whose typeSection and simulationSection drive
        /// simulator creation; this source owns it and disposes it.
        /// </summary>
        private ProLink.Core.Configuration.Configuration _SimuationConfiguration = null;
        /// <summary>
        /// Item name to simulator. A later simulation definition with the same name replaces an
        /// earlier one, and every read and write path looks items up here by exact name.
        /// </summary>
        public Dictionary<string, IDataSimulator> SimulatorMap = new Dictionary<string, IDataSimulator>();
        public Dictionary<string, object[, , ,]> MultiIndexDic = new Dictionary<string, object[, , ,]>();
        /// <summary>
        /// Disposed by Dispose, so a collection assigned here becomes owned by this source.
        /// </summary>
        public ItemValueResultCollection ReadonLoadValueResultCollection { get; set; }

        #region Constructors

        /// <summary>
        /// Both constructors create fresh byte-order settings objects; Dispose sets them back to
        /// null.
        /// </summary>
        public SimulationDataSource()
            : base()
        {
            FloatingPointByteorderSettings = new FloatingPointByteorderSettings();
            DoubleFloatingPointByteorderSettings = new DoubleFloatingPointByteorderSettings();
        }

        /// <summary>
        /// Same as the default constructor, but hands the connection properties to the base class;
        /// Initialize later reads PORT, FEATURE_KEY, Protocol and other keys from them.
        /// </summary>
        public SimulationDataSource(NamedProperties connectionProperties)
            : base(connectionProperties)
        {
            FloatingPointByteorderSettings = new FloatingPointByteorderSettings();
            DoubleFloatingPointByteorderSettings = new DoubleFloatingPointByteorderSettings();
        }
        #endregion


        /// <summary>
        /// Must run before any read or write, because it fills SimulatorMap and _DependencyMap and
        /// then writes the start-up parameters through the simulators it has just created.
        /// </summary>
        public override void Initialize(DeviceDefinition definition)
        {
            Definition = definition;
            // Sets PORT only when the connection properties lack it, so an explicitly given port
            // is kept.
            ConnectionProperties.SetValueIfNoExists("PORT", "Simulation");

            // The identity is built from the connection properties and is read later for device
            // type code, software revision and vendor code.
            Identity = new SimulatedDeviceIdentity(ConnectionProperties);

            try
            {
                // Shows the revision in tenths followed by a literal x: a SoftwareRevision of 77
                // gives 7.7, shown as 7.7x. A failure here is only logged and leaves VersionText
                // as it was.
                Identity.VersionText = string.Format("{0:0.0x}", Identity.SoftwareRevision / 10.0f);
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            log.Info("Simulation is loading the Device Configuration");
            LoadNDDAConfiguration();

            _SimuationConfiguration = new ProLink.Core.Configuration.Configuration();

            // Stays false when no galravio.simulation element exists or when its load throws, and
            // either case triggers the fallback load of Simulation.xml.
            var result = false;
            _DataSourceDefinition = Definition.DataSources.GetElement("galravio.simulation") as DataSourceDefinition;
            if (_DataSourceDefinition != null)
            {
                try
                {
                    // The configured path is made absolute before loading; an exception here is
                    // logged and treated like a failed load.
                    result = _SimuationConfiguration.Load(ProLinkPath.GetAbsoultePath(_DataSourceDefinition.ConfigurationPath));
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }

            //if we could not load the configured file, load the default Simulation.xml
            if (!result)
                result = _SimuationConfiguration.Load(ProLinkPath.GetAbsoultePath("Simulation.xml"));

            // The sections are read whether or not the fallback load succeeded.
            var typeSection = _SimuationConfiguration.GetSection("typeSection");
            var simulationSection = _SimuationConfiguration.GetSection("simulationSection");

            // Maps each type name from typeSection to its Type. A later entry with the same name
            // wins, and an entry whose ObjectType throws is logged and left out.
            var typeDic = new Dictionary<string, Type>();

            foreach (TypeDefinition data in typeSection.Children.OfType<TypeDefinition>())
            {
                try
                {
                    typeDic[data.Name] = data.ObjectType;
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }

            // Each simulation entry names its simulator type by a typeSection name. An unknown
            // name throws KeyNotFoundException in the lookup below, which the catch logs, so that
            // entry gets no simulator and the loop carries on with the next one.
            foreach (SimulationDefinition sim in simulationSection.Children.OfType<SimulationDefinition>())
            {
                try
                {
                    var simulator = Activator.CreateInstance(typeDic[sim.Simulator]) as IDataSimulator;
                    // A type that does not implement IDataSimulator gives null from the as-cast
                    // and is skipped without a log entry.
                    if (simulator != null)
                    {
                        // DataSource and Definition are assigned before Initialize so the
                        // simulator can use them during its own setup. It is registered only after
                        // Initialize returns, so a throwing Initialize leaves no map entry.
                        simulator.DataSource = this;
                        simulator.Definition = sim;
                        simulator.Initialize();
                        SimulatorMap[sim.Name] = simulator;

                        // Dependency map creation
                        if ((sim.Children != null) && (sim.GetElementCount() > 0))
                        {
                            // Only ValueChangeDefinition children count. For each one the key is
                            // the item it names, and the entry records this simulation's name with
                            // its PerformOnly; for example, simulation A with a child naming item
                            // X and PerformOnly Write adds A under X.
                            var dependenceyList = sim.Children.Where(elementDef => elementDef is ValueChangeDefinition);

                            foreach (ElementDefinition depedenecyElements in dependenceyList.OfType<ElementDefinition>())
                            {
                                var simDependency = depedenecyElements as ValueChangeDefinition;
                                var item = new DependencyItem();
                                item.Name = sim.Name;
                                item.PerfomOnly = simDependency.PerformOnly;
                                // Appends to an existing list so several simulators can watch one
                                // item. An item listed twice by the same simulation gets two
                                // entries and is notified twice.
                                if (_DependencyMap.ContainsKey(simDependency.Name))
                                {
                                    _DependencyMap[simDependency.Name].Add(item);
                                }
                                else
                                {
                                    var itemList = new List<DependencyItem>();
                                    itemList.Add(item);
                                    _DependencyMap[simDependency.Name] = itemList;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure after the simulator was registered, such as one in the dependency
                    // loop, leaves that simulator in SimulatorMap.
                    log.Error("Error while initializing simulator " + ex.Message);
                    log.Debug(ex);
                }
            }

            // Runs last, after every simulator exists, because it writes the start-up values
            // through those simulators and so also triggers their Write dependents.
            InitializeSimulationParameters();
        }
        /// <summary>
        /// For all features that are enabled, update the simulation parameters
        /// in order to turn on the features, and make the simuation appear
        /// to be a proper device.
        /// </summary>
        private void InitializeSimulationParameters()
        {
            // Collects every start-up item here and writes them all in one call at the end of the
            // method.
            var collection = new ItemValueCollection();

            var value = new ItemValue("DeviceTypeCode");
            value.Value = Identity.DeviceTypeCode;
            collection.Add(value);

            // From here until ManufacturerIDCode, the variable value holds this FeatureKeyCode
            // item, and every feature test below reads value.Value. The later reassignment of
            // value must stay after those tests.
            value = new ItemValue("FeatureKeyCode");
            value.Value = ConnectionProperties.GetAsInteger("FEATURE_KEY");
            collection.Add(value);
            var varFeature = Convert.ToInt32(value.Value);

            // Bit value 32 is tested for every device type, before any type-specific check.
            if ((varFeature & 32) != 0)
            {
                var simluationSmartMeterEnabled = new ItemValue("EnableDiscreteBatcher");
                simluationSmartMeterEnabled.Value = 1;
                collection.Add(simluationSmartMeterEnabled);
            }
            #region "Enabling Features"
            // For these device type codes the software revision decides how the key is read: from
            // revision 77 each bit is tested on its own, and below 77 the whole key must equal one
            // switch case.
            if ((Identity.DeviceTypeCode == 36) || (Identity.DeviceTypeCode == 37) || (Identity.DeviceTypeCode == 38) || (Identity.DeviceTypeCode == 39) || (Identity.DeviceTypeCode == 41) || (Identity.DeviceTypeCode == 42) || (Identity.DeviceTypeCode == 361))
            {
                if (Identity.SoftwareRevision >= 77)
                {
                    // Each test is independent, so a key of 1024 | 4096 = 5120 adds both
                    // PVRFeature and TMRFeature.
                    if ((Convert.ToInt32(value.Value) & 1024) != 0)
                    {
                        var simulationLMMAvail = new ItemValue("PVRFeature");
                        simulationLMMAvail.Value = 1;
                        collection.Add(simulationLMMAvail);
                    }

                    if ((Convert.ToInt32(value.Value) & 4096) != 0)
                    {
                        var simulationSmartMeterEnabled = new ItemValue("TMRFeature");
                        simulationSmartMeterEnabled.Value = 1;
                        collection.Add(simulationSmartMeterEnabled);
                    }

                    if ((Convert.ToInt32(value.Value) & 8192) != 0)
                    {
                        var simluationMVDTBREnabled = new ItemValue("TBRFeature");
                        simluationMVDTBREnabled.Value = 1;
                        collection.Add(simluationMVDTBREnabled);
                    }

                    if ((Convert.ToInt32(value.Value) & 32768) != 0)
                    {
                        var simluationFCEnabled = new ItemValue("FCFeature");
                        simluationFCEnabled.Value = 1;
                        collection.Add(simluationFCEnabled);
                    }

                    if ((Convert.ToInt32(value.Value) & 4) != 0)
                    {
                        var simulationMVDetailAvail = new ItemValue("GasLinearization");
                        simulationMVDetailAvail.Value = 1;
                        collection.Add(simulationMVDetailAvail);
                    }

                    if ((Convert.ToInt32(value.Value) & 2048) != 0)
                    {
                        var simulationSMVEnable = new ItemValue("MeterVerification");
                        simulationSMVEnable.Value = 1;
                        collection.Add(simulationSMVEnable);
                    }

                    // Added on every revision-77-or-later path for these device types, whatever
                    // the key.
                    var simulationHartMode = new ItemValue("HartUniversalMode");
                    simulationHartMode.Value = 7;
                    collection.Add(simulationHartMode);

                }
                else
                {
                    // Exact match, not a bit test: a key of 4100 (4096 | 4) matches no case and
                    // adds neither item. Both items are created up front but only added by the
                    // cases that set them; case 516 adds CEQNumber with EnableMVDTBR and leaves
                    // CPCEQNumber out.
                    var CffFeatureInt = Convert.ToInt32(value.Value);
                    var simulationSmartMeterEnabled = new ItemValue("CEQNumber");
                    var simulationPIDNumber = new ItemValue("CPCEQNumber");

                    switch (CffFeatureInt)
                    {
                        case 8192:
                            simulationSmartMeterEnabled.Value = 23065;
                            simulationPIDNumber.Value = 22166;
                            collection.Add(simulationSmartMeterEnabled);
                            collection.Add(simulationPIDNumber);
                            break;

                        case 516:
                            simulationSmartMeterEnabled.Value = 23877;
                            var simluationMVDTBREnabled = new ItemValue("EnableMVDTBR");
                            simluationMVDTBREnabled.Value = 1;
                            collection.Add(simulationSmartMeterEnabled);
                            collection.Add(simluationMVDTBREnabled);
                            break;

                        case 4096:
                            simulationSmartMeterEnabled.Value = 22871;
                            simulationPIDNumber.Value = 18922;
                            collection.Add(simulationSmartMeterEnabled);
                            collection.Add(simulationPIDNumber);
                            break;

                        case 4:
                            simulationSmartMeterEnabled.Value = 23236;
                            simulationPIDNumber.Value = 23235;
                            collection.Add(simulationSmartMeterEnabled);
                            collection.Add(simulationPIDNumber);
                            break;
                    }
                }
            }

            // Device type 50 also matches whole key values. Most combined cases add the items of
            // their parts; for example, 6144 = 4096 + 2048 adds CEQNumber 18922 as case 4096 does,
            // plus the meter verification item as case 2048 does. Case 10756 sets its own
            // CEQNumber instead of the 8192 one.
            if (Identity.DeviceTypeCode == 50)
            {
                var CffFeatureInt = Convert.ToInt32(value.Value);
                var simulationSmartMeterEnabled = new ItemValue("CEQNumber");

                // A key matching no case adds nothing here; CEQNumber is created each time but
                // only added by the cases that assign it a value.
                switch (CffFeatureInt)
                {
                    case 8192:
                        simulationSmartMeterEnabled.Value = 22166;
                        var simluationMVDTBREnabled = new ItemValue("EnableMVDTBR");
                        simluationMVDTBREnabled.Value = 1;
                        collection.Add(simulationSmartMeterEnabled);
                        collection.Add(simluationMVDTBREnabled);
                        break;

                    case 516:
                        var simluationMVDTBREnabled1 = new ItemValue("EnableMVDTBR");
                        simluationMVDTBREnabled1.Value = 1;
                        collection.Add(simluationMVDTBREnabled1);
                        break;

                    case 4096:
                        simulationSmartMeterEnabled.Value = 18922;
                        collection.Add(simulationSmartMeterEnabled);
                        break;

                    case 4:
                        simulationSmartMeterEnabled.Value = 23235;
                        collection.Add(simulationSmartMeterEnabled);
                        break;

                    case 2048:
                        // AddSMVFeature appends MeterVerificationEnable = 1 to this same
                        // collection.
                        AddSMVFeature(ref collection);
                        break;

                    case 6144:
                        simulationSmartMeterEnabled.Value = 18922;
                        collection.Add(simulationSmartMeterEnabled);
                        AddSMVFeature(ref collection);
                        break;

                    case 2564:
                        var simluationMVDTBREnabled2 = new ItemValue("EnableMVDTBR");
                        simluationMVDTBREnabled2.Value = 1;
                        collection.Add(simluationMVDTBREnabled2);
                        AddSMVFeature(ref collection);
                        break;

                    case 2056:
                        var simluationAPI2540Enabled1 = new ItemValue("EnableAPI2540");
                        simluationAPI2540Enabled1.Value = 1;
                        collection.Add(simluationAPI2540Enabled1);
                        AddSMVFeature(ref collection);
                        break;

                    case 2064:
                        var simulationEnhancedDensityEnabled1 = new ItemValue("EnableEnhancedDensity");
                        simulationEnhancedDensityEnabled1.Value = 1;
                        collection.Add(simulationEnhancedDensityEnabled1);
                        AddSMVFeature(ref collection);
                        break;

                    case 2052:
                        simulationSmartMeterEnabled.Value = 23235;
                        collection.Add(simulationSmartMeterEnabled);
                        AddSMVFeature(ref collection);
                        break;

                    case 10240:
                        simulationSmartMeterEnabled.Value = 22166;
                        var simluationMVDTBREnabled3 = new ItemValue("EnableMVDTBR");
                        simluationMVDTBREnabled3.Value = 1;
                        collection.Add(simulationSmartMeterEnabled);
                        collection.Add(simluationMVDTBREnabled3);
                        AddSMVFeature(ref collection);
                        break;

                    case 10756:
                        simulationSmartMeterEnabled.Value = 22701;
                        var simluationMVDTBREnabled4 = new ItemValue("EnableMVDTBR");
                        simluationMVDTBREnabled4.Value = 1;
                        collection.Add(simulationSmartMeterEnabled);
                        collection.Add(simluationMVDTBREnabled4);
                        AddSMVFeature(ref collection);
                        break;

                    case 2572:
                        var simluationAPI2540Enabled2 = new ItemValue("EnableAPI2540");
                        simluationAPI2540Enabled2.Value = 1;
                        collection.Add(simluationAPI2540Enabled2);
                        var simluationMVDTBREnabled5 = new ItemValue("EnableMVDTBR");
                        simluationMVDTBREnabled5.Value = 1;
                        collection.Add(simluationMVDTBREnabled5);
                        AddSMVFeature(ref collection);
                        break;

                    case 8708:
                        simulationSmartMeterEnabled.Value = 22166;
                        var simluationMVDTBREnabled6 = new ItemValue("EnableMVDTBR");
                        simluationMVDTBREnabled6.Value = 1;
                        collection.Add(simulationSmartMeterEnabled);
                        collection.Add(simluationMVDTBREnabled6);
                        break;

                    case 8:
                        var simluationAPI2540Enabled3 = new ItemValue("EnableAPI2540");
                        simluationAPI2540Enabled3.Value = 1;
                        collection.Add(simluationAPI2540Enabled3);
                        break;

                    case 16:
                        var simulationEnhancedDensityEnabled = new ItemValue("EnableEnhancedDensity");
                        simulationEnhancedDensityEnabled.Value = 1;
                        collection.Add(simulationEnhancedDensityEnabled);
                        break;

                    case 524:
                        var simluationAPI2540Enabled4 = new ItemValue("EnableAPI2540");
                        simluationAPI2540Enabled4.Value = 1;
                        collection.Add(simluationAPI2540Enabled4);
                        var simluationMVDTBREnabled7 = new ItemValue("EnableMVDTBR");
                        simluationMVDTBREnabled7.Value = 1;
                        collection.Add(simluationMVDTBREnabled7);
                        break;
                }
            }

            if (Identity.DeviceTypeCode == 40)
            {
                // Convert.ToBoolean of the masked value is true when either bit of 516 (512 or 4)
                // is set, so a key of 4 alone adds EnableMVDTBR.
                if (Convert.ToBoolean(Convert.ToInt32(value.Value) & 516))
                {
                    var simluationMVDTBREnabled = new ItemValue("EnableMVDTBR");
                    simluationMVDTBREnabled.Value = 1;
                    collection.Add(simluationMVDTBREnabled);
                }

                // These two tests are independent of the first, so a key of 4 | 16 | 8 = 28 adds
                // all three items.
                if ((Convert.ToInt32(value.Value) & 16) != 0)
                {
                    var simulationEnhancedDensityEnabled = new ItemValue("EnableEnhancedDensity");
                    simulationEnhancedDensityEnabled.Value = 1;
                    collection.Add(simulationEnhancedDensityEnabled);
                }

                if ((Convert.ToInt32(value.Value) & 8) != 0)
                {
                    var simluationAPI2540Enabled = new ItemValue("EnableAPI2540");
                    simluationAPI2540Enabled.Value = 1;
                    collection.Add(simluationAPI2540Enabled);
                }
            }

            // Without a Protocol key, neither the Modbus nor the HART item is added.
            if (ConnectionProperties.ContainsKey("Protocol"))
            {
                // A value of 1 selects the Modbus items; any other value selects HartFeatureValue.
                if (ConnectionProperties.GetAsInteger("Protocol") == 1)
                {
                    var simulationModbusFeature = new ItemValue("ModbusFeatureValue");
                    simulationModbusFeature.Value = true;
                    collection.Add(simulationModbusFeature);

                    var simulationSoftwareRevision = new ItemValue("SoftwareRevision");
                    var simulationFormatSoftwareRevision = new ItemValue("FormatSoftwareRevision");
                    // Without VERSION in the connection properties, both revision items are still
                    // added, with no value assigned.
                    if (ConnectionProperties.ContainsKey("VERSION"))
                    {
                        simulationSoftwareRevision.Value = Identity["VERSION"];
                        simulationFormatSoftwareRevision.Value = Identity["VERSION"];
                    }
                    collection.Add(simulationFormatSoftwareRevision);
                    collection.Add(simulationSoftwareRevision);
                }
                else
                {
                    var simulationHartFeature = new ItemValue("HartFeatureValue");
                    simulationHartFeature.Value = true;
                    collection.Add(simulationHartFeature);
                }
            }

            // Each bit is tested on its own for this device group; for example, a key of 1 | 8 = 9
            // adds EnableCustodyTransfer and EnableAPI2540.
            if ((Identity.DeviceTypeCode == 70) || (Identity.DeviceTypeCode == 72) || (Identity.DeviceTypeCode == 73) || (Identity.DeviceTypeCode == 71) || (Identity.DeviceTypeCode == 74) || (Identity.DeviceTypeCode == 75) || (Identity.DeviceTypeCode == 78) || (Identity.DeviceTypeCode == 76) || (Identity.DeviceTypeCode == 79) || (Identity.DeviceTypeCode == 82))
            {
                if ((Convert.ToInt32(value.Value) & 1) != 0)
                {
                    var simluationLCOEnabled = new ItemValue("EnableCustodyTransfer");
                    simluationLCOEnabled.Value = 1;
                    collection.Add(simluationLCOEnabled);
                }

                if ((Convert.ToInt32(value.Value) & 4) != 0)
                {
                    var simluationPGEnabled = new ItemValue("EnablePhaseGenius");
                    simluationPGEnabled.Value = 1;
                    collection.Add(simluationPGEnabled);
                }

                if ((Convert.ToInt32(value.Value) & 8) != 0)
                {
                    var simluationAPI2540Enabled = new ItemValue("EnableAPI2540");
                    simluationAPI2540Enabled.Value = 1;
                    collection.Add(simluationAPI2540Enabled);
                }

                if ((Convert.ToInt32(value.Value) & 16) != 0)
                {
                    var simulationEnhancedDensityEnabled = new ItemValue("EnableEnhancedDensity");
                    simulationEnhancedDensityEnabled.Value = 1;
                    collection.Add(simulationEnhancedDensityEnabled);
                }

                if ((Convert.ToInt32(value.Value) & 512) != 0)
                {
                    var simluationHRTEnabled = new ItemValue("HistorianDownloadFeature");
                    simluationHRTEnabled.Value = 1;
                    collection.Add(simluationHRTEnabled);
                }

                if ((Convert.ToInt32(value.Value) & 64) != 0)
                {
                    var simluationSILEnabled = new ItemValue("SILFeature");
                    simluationSILEnabled.Value = 1;
                    collection.Add(simluationSILEnabled);
                }

                if ((Convert.ToInt32(value.Value) & 1024) != 0)
                {
                    var simulationIOPEnabled = new ItemValue("EnableDisableNOCFeature");
                    simulationIOPEnabled.Value = 1;
                    collection.Add(simulationIOPEnabled);
                }

                if ((Convert.ToInt32(value.Value) & 256) != 0)
                {
                    var simluationMVDTBREnabled = new ItemValue("EnableDisableTBR");
                    simluationMVDTBREnabled.Value = 1;
                    collection.Add(simluationMVDTBREnabled);
                }

                if ((Convert.ToInt32(value.Value) & 32768) != 0)
                {
                    var simulationFCEnabled = new ItemValue("EnableFuelConsumption");
                    simulationFCEnabled.Value = 1;
                    collection.Add(simulationFCEnabled);
                }

                if ((Convert.ToInt32(value.Value) & 2) != 0)
                {
                    var simulationLinearization = new ItemValue("EnableLinearization");
                    simulationLinearization.Value = 1;
                    collection.Add(simulationLinearization);
                }

                if ((Convert.ToInt32(value.Value) & 8192) != 0)
                {
                    var simulationWetGasEnabled = new ItemValue("EnableWetGasMeasurement");
                    simulationWetGasEnabled.Value = 1;
                    collection.Add(simulationWetGasEnabled);
                }
            }
            #endregion
            #region "Other Items in the Simulation Params"
            // The variable value is reused from here on, so the feature tests above that read
            // value.Value must stay before this line.
            value = new ItemValue("ManufacturerIDCode");
            value.Value = Identity.VendorCode;
            collection.Add(value);

            // Both revision items take the same SoftwareRevision from the identity.
            value = new ItemValue("TransmitterSoftwareVersionNumber");
            value.Value = Identity.SoftwareRevision;
            collection.Add(value);

            value = new ItemValue("TransmitterSoftwareRevision");
            value.Value = Identity.SoftwareRevision;
            collection.Add(value);

            // Optional items are added only when their connection key exists, so an absent key
            // leaves that simulator untouched at start-up.
            if (ConnectionProperties.ContainsKey("EnableGasStdVolCalcs"))
            {
                value = new ItemValue(new ItemIdentifier("EnableGasStdVolCalcs"));
                value.Value = ConnectionProperties.GetAsBool("EnableGasStdVolCalcs");
                collection.Add(value);
            }

            if (ConnectionProperties.ContainsKey("OutputOptionBoard"))
            {
                value = new ItemValue(new ItemIdentifier("OutputOptionBoard"));
                value.Value = ConnectionProperties.GetAsInteger("OutputOptionBoard");
                collection.Add(value);
            }

            // Device types 73 and 74 take their tag from FieldbusTag, and every other type takes
            // it from Tag_Str8.
            if ((Identity.DeviceTypeCode == 73) || (Identity.DeviceTypeCode == 74))
            {
                if (ConnectionProperties.ContainsKey("FieldbusTag"))
                {
                    value = new ItemValue(new ItemIdentifier("FieldbusTag"));
                    value.Value = ConnectionProperties.GetFailSafeString("FieldbusTag");
                    collection.Add(value);
                }
            }
            else
            {
                if (ConnectionProperties.ContainsKey("Tag_Str8"))
                {
                    value = new ItemValue(new ItemIdentifier("Tag_Str8"));
                    value.Value = ConnectionProperties.GetFailSafeString("Tag_Str8");
                    collection.Add(value);
                }
            }

            if (ConnectionProperties.ContainsKey("FeatureKeyCodePermanentLicense"))
            {
                value = new ItemValue(new ItemIdentifier("FeatureKeyCodePermanentLicense"));
                value.Value = ConnectionProperties.GetAsInteger("FeatureKeyCodePermanentLicense");
                // The permanent license value is ORed with FEATURE_KEY, so the written value
                // carries both sets of bits; for example, 2048 | 4 gives 2052.
                value.Value = Convert.ToInt32(value.Value) | Convert.ToInt32(ConnectionProperties.GetAsInteger("FEATURE_KEY"));

                collection.Add(value);
            }

            ItemResultCollection results = null;
            DiagnosticInfoCollection diagnostic = null;
            #endregion
            // Uses the multi-write overload that returns results. It skips items without a
            // simulator, and the results are not examined here.
            Write(new OperationContext(), collection, out results, out diagnostic);
        }

        /// <summary>
        /// Hands a value that was read or written to the simulators whose ValueChangeDefinition names
        /// the item and whose performOnly is that access ("Read" or "Write").
        /// </summary>
        private void NotifyDependents(string itemName, object value, string access)
        {
            List<DependencyItem> dependents;
            // _DependencyMap is null after Dispose; the guard also returns at once for items that
            // no simulator watches.
            if (_DependencyMap == null || !_DependencyMap.TryGetValue(itemName, out dependents))
            {
                return;
            }
            // access is compared case-sensitively with the configured PerformOnly, so a dependency
            // whose PerformOnly is Write is skipped on reads. A dependent whose simulator is not
            // in SimulatorMap is skipped.
            foreach (var dependent in dependents.Where(d => d.PerfomOnly == access))
            {
                IDataSimulator simulator;
                if (SimulatorMap.TryGetValue(dependent.Name, out simulator))
                {
                    simulator.OnDataChanged(itemName, value);
                }
            }
        }

        /// <summary>
        /// Appends MeterVerificationEnable = 1 to the caller's collection; used by every device
        /// type 50 case whose key includes bit value 2048.
        /// </summary>
        private void AddSMVFeature(ref ItemValueCollection collection)
        {
            var simluationSMVEnabled = new ItemValue("MeterVerificationEnable");
            simluationSMVEnabled.Value = 1;
            collection.Add(simluationSMVEnabled);
        }

        #region IDataSource Members
        /// <summary>
        /// These explicit interface members forward to the base class members of the same names.
        /// </summary>
        string IDataSource.DeviceID { get { return DeviceID; } set { DeviceID = value; } }
        DeviceIdentity IDataSource.Identity { get { return Identity; } set { Identity = value; } }

        IConfiguration IDataSource.DeviceConfiguration { get { return DeviceConfiguration; } }


        bool IDataSource.isManualDisconnect { get { return isManualDisconnect; } set { isManualDisconnect = value; } }

        NamedProperties IDataSource.ConnectionProperties { get { return ConnectionProperties; } set { ConnectionProperties = value; } }

        #region IDataSource Read Member
        /// <summary>
        /// Each addressed Read and Write overload in this class throws NotSupportedException.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, ItemValueResult[] values, DiagnosticInfo[] diagnosticInfos, int address)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Read, single item read
        /// </summary>
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToRead, "itemToRead");
            // rc stays Good on every path; a missing simulator is reported only through
            // resultValue.StatusCode.
            StatusCode rc = StatusCode.Good;
            IDataSimulator simulator = null;
            diagnosticInfo = null;
            SimulatorMap.TryGetValue(itemToRead.Name, out simulator);
            resultValue = new ItemValueResult(itemToRead);

            if (simulator != null)
            {

                if (DeviceConfiguration != null)
                {
                    // Casts DeviceConfiguration to NDDADeviceConfiguration and looks up the item's
                    // metadata by name; the metadata supplies the native data type for conversion.
                    var itemMetaData = (DeviceConfiguration as NDDADeviceConfiguration).GetDataItemTag(itemToRead.Name);

                    // DateTimeSimulator values and items without metadata are passed through
                    // without conversion.
                    if (itemMetaData != null && !(simulator is DateTimeSimulator))
                    {
                        object value = null;
                        // The conversion's bool result is not checked; only a non-null converted
                        // value is used.
                        LanguageNeutralConvertor.ConvertValueToNativeType(itemMetaData.DataType, simulator.Read(), out value);
                        if (value != null)
                        {
                            resultValue.Value = value;
                            // Dependents registered for Read see the converted value, not the
                            // simulator's raw one.
                            NotifyDependents(itemToRead.Name, resultValue.Value, "Read");
                            return rc;
                        }
                        else
                        {
                            // When conversion gives no value, Read is called on the simulator
                            // again and that value is returned without conversion.
                            resultValue.Value = simulator.Read();
                            NotifyDependents(itemToRead.Name, resultValue.Value, "Read");
                            return rc;
                        }
                    }
                    else
                    {
                        resultValue.Value = simulator.Read();
                        NotifyDependents(itemToRead.Name, resultValue.Value, "Read");
                        return rc;
                    }
                }
                else
                {
                    resultValue.Value = simulator.Read();
                    NotifyDependents(itemToRead.Name, resultValue.Value, "Read");
                    return rc;
                }

            }
            else
            {
                // The item still gets a result object, with a null value and BadNodeIdInvalid as
                // its status.
                resultValue.StatusCode = StatusCode.BadNodeIdInvalid;
                resultValue.Value = null;
                log.Error("Simulator not found for item " + itemToRead.Name);

                return rc;
            }

        }

        /// <summary>
        /// Read, multi item read
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            // An empty collection is rejected, so the loop runs at least once and rc is always
            // overwritten from its starting Bad.
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode rc = StatusCode.Bad;
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (Item item in itemsToRead)
            {
                ItemValueResult result;
                DiagnosticInfo errorDiagnostics = null;
                // The single read returns Good even for an item without a simulator, so values
                // receives one entry per item in order, with any failure carried on the entry's
                // own StatusCode.
                rc = Read(context, item, out result, out errorDiagnostics);

                if (StatusCode.IsGood(rc))
                {
                    values.Add(result);
                    // The single read sets its diagnostic to null, so diagnosticInfo fills with
                    // null entries, one per item.
                    diagnosticInfo.Add(errorDiagnostics);
                }
                else
                {
                    // On a non-Good return the output collection is replaced by null and
                    // diagnostics keep only this item's entry.
                    values = null;
                    diagnosticInfo.Clear();
                    diagnosticInfo.Add(errorDiagnostics);
                    break;
                }
            }

            return rc;
        }
        /// <summary>
        /// Read, single item read, results are preallocated
        /// </summary>
        public StatusCode Read(OperationContext context, Item itemToRead, ItemValueResult resultValue, DiagnosticInfo diagnosticInfo)
        {
            // Validates the arguments and returns Good without reading anything or touching
            // resultValue.
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToRead, "itemToRead");
            return StatusCode.Good;
        }

        /// <summary>
        /// Read, multi item read, results are preallocated 
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, ItemValueResult[] values, DiagnosticInfo[] diagnosticInfos)
        {
            // values and diagnosticInfos must have room for one entry per item; index i matches
            // the i-th item read.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");


            StatusCode rc = StatusCode.Bad;

            int i = 0;
            foreach (Item item in itemsToRead)
            {
                ItemValueResult result;
                DiagnosticInfo errorDiagnostics = null;
                // Each item is read through the single-item overload first, so its simulator runs
                // and its Read dependents are notified before any special handling.
                rc = Read(context, item, out result, out errorDiagnostics);
                // Intialize FlowCalFactor here
                if (item.Name == "FlowCalFactor_Str10")
                {
                    try
                    {

                        // The ten-character value is rebuilt from two other items: six characters
                        // of the factor at four decimals, then four characters of the coefficient
                        // at two decimals. For example, 0.9876 and 1.23 give 0.98761.23.
                        var tempstr = new char[10];
                        var itemCollection = new ItemCollection();

                        itemCollection.Add(new Item("AltusCompatibleFlowCalFactor"));
                        itemCollection.Add(new Item("AltusCompatibleFlowTempCoeff"));


                        ItemValueResultCollection resultCollection = null;
                        DiagnosticInfoCollection diagnosticsInfo = null;
                        // Uses the collection read, which reads both items through their own
                        // simulators and notifies their dependents.
                        Read(new OperationContext(), itemCollection, out resultCollection, out diagnosticsInfo);

                        // A null value converts to 0, so an item without a simulator shows as
                        // 0.0000 or 0.00.
                        var sval1 = String.Format("{0:0.0000}", Convert.ToSingle(resultCollection[0].Value));
                        var sval2 = String.Format("{0:0.00}", Convert.ToSingle(resultCollection[1].Value));

                        int j;

                        // Non-negative values always format to at least six and four characters
                        // (0.0000, 0.00), so both copies stay in range. Longer strings are cut
                        // off; for example, 12.3456 gives 12.345.
                        for (j = 0; j < 6; j++)
                        {
                            tempstr[j] = sval1[j];
                        }
                        int k = 0;

                        for (j = 6; j < 10; j++)
                        {
                            tempstr[j] = sval2[k++];
                        }

                        var tempStr = new string(tempstr);
                        result.StatusCode = StatusCode.Good;
                        result.Value = tempStr;
                    }
                    catch (Exception e1)
                    {
                        // On any failure here the item keeps the value and status its own
                        // simulator produced.
                        log.Error("OfflineDataSource.cs :: OfflineDataSource : ReadFromDB() - " + e1.Message);
                    }
                }

                if (result != null)
                {
                    values[i] = result;
                }
                else
                {
                    result = new ItemValueResult(new ItemIdentifier(item.Name));
                    result.StatusCode = StatusCode.BadConfigurationError;

                    values[i] = result;
                }

                i++;
            }

            // Each non-null result gets a new diagnostic carrying its status at the same index.
            i = 0;
            foreach (var value in values)
            {
                if (value != null)
                {
                    DiagnosticInfo di = new DiagnosticInfo();
                    di.StatusCode = value.StatusCode;

                    diagnosticInfos[i] = di;
                }

                i++;
            }

            // Returns the first non-Good status among the results, otherwise the status of the
            // last single read.
            var firstOrDefault = values.FirstOrDefault(itemValue => itemValue.StatusCode != StatusCode.Good);

            rc = firstOrDefault != null ? firstOrDefault.StatusCode : rc;

            return rc;
        }
        #endregion Read Members

        #region IDataSource Write Member
        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ItemResult[] results, DiagnosticInfo[] diagnosticInfos, int address)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Write, multi item write
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ItemResult[] results, DiagnosticInfo[] diagnosticInfos)
        {
            // Writes the items in order into the preallocated results array, converting values by
            // their metadata first, and stops early when part of a FlowCalFactor_Str10 split
            // fails.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            // rc starts Good and is replaced at the end by the first non-Good result.
            StatusCode rc = StatusCode.Good;

            var i = 0;

            foreach (ItemValue itemToWrite in itemsToWrite)
            {
                IDataSimulator simulator = null;
                ItemResult result = null;
                // SimulatorMap is null only after Dispose; the loop then stops and the results
                // stay null.
                if (SimulatorMap == null)
                {
                    break;
                }

                //We need to write the value using simulator.Write()

                SimulatorMap.TryGetValue(itemToWrite.Name, out simulator);

                result = new ItemResult(itemToWrite);
                // Each result starts Good and is downgraded below only on a refused write, an
                // exception or a missing simulator.
                result.StatusCode = StatusCode.Good;


                if (simulator != null)
                {
                    try
                    {
                        // Conversion and the FlowCalFactor_Str10 split need device metadata, and
                        // both are skipped for DateTimeSimulator items.
                        if (DeviceConfiguration != null && !(simulator is DateTimeSimulator))
                        {
                            // Read the DataItemDefinition from the NDDA.
                            var metaData = (DeviceConfiguration as NDDADeviceConfiguration).GetDataItemTag(itemToWrite.Name);

                            if (metaData != null)
                            {
                                // FlowCalFactor_Str10 is written as two items: characters 0 to 5
                                // go to AltusCompatibleFlowCalFactor, and 6 to 9 go to
                                // AltusCompatibleFlowTempCoeff. For example, 0.98761.23 writes
                                // 0.9876 and 1.23, and this item's own simulator is not written.
                                if (itemToWrite.Name == "FlowCalFactor_Str10")
                                {
                                    try
                                    {
                                        // A string longer than eleven characters, or one with a
                                        // character that does not fit in a byte, throws here. The
                                        // catch below only logs it, and the item still ends as
                                        // Good.
                                        var str10buff = new byte[11];//to trim the value to get six char for F.C.F and remaining char for F.C.F. T.C
                                        var stringobj = itemToWrite.Value.ToString();

                                        for (var k = 0; k <= stringobj.Length - 1; k++)
                                        {
                                            str10buff[k] = Convert.ToByte(stringobj[k]);
                                        }

                                        var tempstr = new byte[7];

                                        for (var k = 0; k < 6; k++)
                                        {
                                            tempstr[k] = str10buff[k];
                                        }

                                        // The terminating zero byte decodes to a NUL character at
                                        // the end of the string handed to the single write.
                                        tempstr[6] = 0;
                                        var sVal1 = Encoding.UTF8.GetString(tempstr);

                                        ItemResult resultWriteFlow;
                                        DiagnosticInfo diagnosticsInfoResult;
                                        // Goes through the single-item write, so conversion and
                                        // the Write dependents of the factor item apply there.
                                        var rctemp = Write(new OperationContext(), new ItemValue("AltusCompatibleFlowCalFactor", sVal1), out resultWriteFlow, out diagnosticsInfoResult);

                                        // A failed part ends the whole loop: this result is stored
                                        // and no later item in the collection is written.
                                        if (!StatusCode.IsGood(rctemp))
                                        {
                                            result.StatusCode = rctemp;
                                            results[i] = result;
                                            i++;
                                            break;
                                        }

                                        var tempbuff = new byte[5];

                                        for (var k = 0; k < 4; k++)
                                        {
                                            tempbuff[k] = str10buff[k + 6];
                                        }

                                        tempbuff[4] = 0;
                                        var sVal2 = Encoding.UTF8.GetString(tempbuff);

                                        // Trims NUL characters; a coefficient part that is blank
                                        // or only zero bytes, as with a six-character input, is
                                        // written as 0.
                                        if (string.IsNullOrWhiteSpace(sVal2.Trim(new char[1])))
                                        {
                                            sVal2 = "0";
                                        }

                                        rctemp = Write(new OperationContext(), new ItemValue("AltusCompatibleFlowTempCoeff", sVal2), out resultWriteFlow, out diagnosticsInfoResult);

                                        if (!StatusCode.IsGood(rctemp))
                                        {
                                            result.StatusCode = rctemp;
                                            results[i] = result;
                                            i++;
                                            break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.Error("Exception captured", ex);
                                    }
                                }
                                else
                                {
                                    // For other items the conversion's bool result is not checked,
                                    // and a non-null converted value replaces the item's value,
                                    // changing the caller's ItemValue in place.
                                    object value = null;
                                    LanguageNeutralConvertor.ConvertValueToNativeType(metaData.DataType, itemToWrite.Value, out value);

                                    if (value != null)
                                    {
                                        // Attempt value conversion in cases where data item defines a conversion.
                                        itemToWrite.Value = value;
                                    }
                                }
                            }
                        }


                        // FlowCalFactor_Str10 skips simulator.Write and goes straight to
                        // NotifyDependents with the full ten-character string.
                        if (itemToWrite.Name != "FlowCalFactor_Str10" && !simulator.Write(itemToWrite.Value))
                        {
                            result.StatusCode = StatusCode.BadConfigurationError;
                        }
                        else
                        {
                            NotifyDependents(itemToWrite.Name, itemToWrite.Value, "Write");
                        }
                    }
                    catch (Exception e1)
                    {
                        log.Error("Error while writing to simulator " + e1.Message);
                        log.Debug(e1);
                        // An exception from conversion or from the simulator marks only this item;
                        // the loop goes on to the next one.
                        result.StatusCode = StatusCode.BadConfigurationError;
                    }
                }
                else
                {
                    // An item without a simulator is marked BadConfigurationError.
                    result.StatusCode = StatusCode.BadConfigurationError;
                }

                results[i] = result;
                i++;
            }

            i = 0;
            // Each non-null result gets a diagnostic carrying its status at the same index,
            // matching the item order.
            foreach (var value in results)
            {
                if (value != null)
                {
                    DiagnosticInfo di = new DiagnosticInfo();
                    di.StatusCode = value.StatusCode;

                    diagnosticInfos[i] = di;

                }
                i++;
            }


            // The first non-Good result decides the return value; otherwise it stays Good.
            foreach (var itemResult in results)
            {
                if (itemResult != null && (itemResult.StatusCode != StatusCode.Good))
                {
                    rc = itemResult.StatusCode;
                    break;
                }
            }

            return rc;
        }
        /// <summary>
        /// Write, single item write
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, ItemResult result, DiagnosticInfo diagnosticInfo)
        {
            // Validates the arguments and returns Good; nothing is written and result is left as
            // passed in.
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            return StatusCode.Good;
        }
        /// <summary>
        /// Addressed single write; like the other addressed overloads it throws
        /// NotSupportedException.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// A conversion failure returns the error status, but result.StatusCode stays Good. A
        /// refused value or an exception marks both with the error status. A missing simulator
        /// is only logged and still returns Good.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");


            StatusCode rc = StatusCode.Good;
            diagnosticInfo = null;
            IDataSimulator simulator = null;

            // Looks the simulator up by the item's exact name; a missing entry leaves simulator
            // null and takes the logging branch below.
            SimulatorMap.TryGetValue(itemToWrite.Name, out simulator);

            result = new ItemResult(itemToWrite);

            result.StatusCode = StatusCode.Good;

            if (simulator != null)
            {
                try
                {
                    if (DeviceConfiguration != null && !(simulator is DateTimeSimulator))
                    {
                        // Read the DataItemDefinition from the NDDA.
                        var metaData = (DeviceConfiguration as NDDADeviceConfiguration).GetDataItemTag(itemToWrite.Name);

                        if (metaData != null)
                        {
                            object value = null;
                            if (LanguageNeutralConvertor.ConvertValueToNativeType(metaData.DataType, itemToWrite.Value, out value) == false)
                            {
                                rc = StatusCode.BadConfigurationError;
                                return rc;
                            }

                            // The caller's ItemValue is updated in place with the converted value
                            // before the simulator sees it.
                            if (value != null)
                            {
                                // Attempt value conversion in cases where data item defines a conversion.
                                itemToWrite.Value = value;
                            }
                        }
                    }

                    // Dependents are notified with the value the simulator accepted, after any
                    // conversion.
                    if (simulator.Write(itemToWrite.Value))
                        NotifyDependents(itemToWrite.Name, itemToWrite.Value, "Write");
                    else
                        rc = result.StatusCode = StatusCode.BadConfigurationError;
                }
                catch (Exception e1)
                {
                    log.Error("Error while writing to simulator " + e1.Message);
                    log.Debug(e1);
                    rc = result.StatusCode = StatusCode.BadConfigurationError;
                }
            }
            else
            {
                log.Error("Simulator not avalaible for " + itemToWrite.Name);
            }

            return rc;
        }
        /// <summary>
        /// Write, multi item write, get all results.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            // Used by InitializeSimulationParameters for the start-up write.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode rc = StatusCode.Good;
            results = new ItemResultCollection();
            // diagnosticInfo is always null on return.
            diagnosticInfo = null;

            // Every item is attempted and a failure does not stop the loop. The return value is
            // BadConfigurationError if any item failed, otherwise Good.
            foreach (ItemValue itemToWrite in itemsToWrite)
            {
                IDataSimulator simulator = null;
                SimulatorMap.TryGetValue(itemToWrite.Name, out simulator);

                var result = new ItemResult(itemToWrite);

                result.StatusCode = StatusCode.Good;
                // Each result is added before the write, so results has one entry per item in
                // order; items without a simulator keep Good.
                results.Add(result);

                if (simulator != null)
                {
                    try
                    {
                        // Unlike the other write paths, DateTimeSimulator items also go through
                        // conversion here, and the conversion's bool result is not checked.
                        if (DeviceConfiguration != null)
                        {
                            // Read the DataItemDefinition from the NDDA.
                            var metaData = (DeviceConfiguration as NDDADeviceConfiguration).GetDataItemTag(itemToWrite.Name);
                            if (metaData != null)
                            {
                                object value = null;
                                LanguageNeutralConvertor.ConvertValueToNativeType(metaData.DataType, itemToWrite.Value, out value);

                                if (value != null)
                                {
                                    // Attempt value conversion in cases where data item defines a conversion.
                                    itemToWrite.Value = value;
                                }
                            }
                        }

                        if (simulator.Write(itemToWrite.Value))
                            NotifyDependents(itemToWrite.Name, itemToWrite.Value, "Write");
                        else
                            rc = result.StatusCode = StatusCode.BadConfigurationError;
                    }
                    catch (Exception e1)
                    {
                        log.Error("Error while writing to simulator " + e1.Message);
                        log.Debug(e1);
                        rc = result.StatusCode = StatusCode.BadConfigurationError;
                    }
                }
            }

            return rc;
        }
        #endregion Write Members

        #region IDataSource Functions
        /// <summary>
        /// Only logs; nothing is released and no state changes.
        /// </summary>
        public void Disconnect()
        {
            log.Info("Disconnect() : This function is not implemented");
        }

        #endregion

        #endregion IDataSource Members
        /// <summary>
        /// Returns the simulator's GetValue directly, with no metadata conversion and no dependent
        /// notification, unlike Read.
        /// </summary>
        public object GetValue(string itemName)
        {
            Guard.ArgumentNotNull(itemName, "itemName");
            IDataSimulator simulator = null;
            SimulatorMap.TryGetValue(itemName, out simulator);
            return simulator.GetValue();
        }
        /// <summary>
        /// Contains the definition of the host machines floating point implementation.
        /// </summary>
        public FloatingPointByteorderSettings FloatingPointByteorderSettings { get; set; }
        /// <summary>
        /// Contains the definition of the host machines floating point implementation.
        /// </summary>
        public DoubleFloatingPointByteorderSettings DoubleFloatingPointByteorderSettings { get; set; }

        /// <summary>
        /// Releases the maps and owned objects only when disposing. Afterwards the map fields are
        /// null, which NotifyDependents and the array multi-write check for.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_DependencyMap != null)
                {
                    _DependencyMap.Clear();
                    _DependencyMap = null;
                }
                if (SimulatorMap != null)
                {
                    SimulatorMap.Clear();
                    SimulatorMap = null;
                }
                if (MultiIndexDic != null)
                {
                    MultiIndexDic.Clear();
                    MultiIndexDic = null;
                }
                if (ReadonLoadValueResultCollection != null)
                {
                    ReadonLoadValueResultCollection.Dispose();
                    ReadonLoadValueResultCollection = null;
                }
                if (_SimuationConfiguration != null)
                {
                    _SimuationConfiguration.Dispose();
                    _SimuationConfiguration = null;
                }
                if (_DataSourceDefinition != null)
                {
                    _DataSourceDefinition.Dispose();
                    _DataSourceDefinition = null;
                }

                FloatingPointByteorderSettings = null;
                DoubleFloatingPointByteorderSettings = null;
            }

            // Base disposal runs last, after this class's own fields have been released.
            base.Dispose(disposing);
        }


        // Used for determining what depedency access a simulation has
        private class DependencyItem
        {
            /// <summary>
            /// Name of the simulation that depends on the watched item, looked up in SimulatorMap
            /// when notifying.
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Access that triggers the notification, compared case-sensitively with Read or Write
            /// in NotifyDependents.
            /// </summary>
            public string PerfomOnly { get; set; }

            public DependencyItem()
            {
            }
        }
    }

}
