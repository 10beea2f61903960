/*
 * Serves device reads and writes from a set of in-memory simulators instead of a connected device.
 * Initialize loads the NDDA device configuration and then a simulation configuration. The type
 * section of that configuration maps simulator names to .NET types, and its simulation section
 * lists named simulators. Each simulator is created, given this data source and its definition,
 * initialized, and stored in SimulatorMap under its name. Initialize ends by writing identity and
 * connection-derived parameters through the same Write path. Read and Write find the simulator
 * whose name equals the item name, convert values to the item's native data type when the device
 * configuration defines one, and use status codes to mark missing simulators or failed writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.DA.Simulation;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using NLog;
using System.Diagnostics;
using System.Collections.ObjectModel;
using GALRAVIO.Device;

namespace ProLink.Density
{
    /// <summary>
    /// Data source that serves device values from configured simulators.
    /// </summary>
    public class DensitySimulationDataSource : DataSource, IDataSource, ISimulationDataAccess
    {
        #region Private Fields

        /// <summary>
        /// Status set on a single-item read result when no simulator is registered under the item's
        /// name. The method's own return value stays Good in that case.
        /// </summary>
        private const uint ItemNotSimulatedStatus = 0x80330000;
        /// <summary>
        /// Status used when a simulator rejects a write or throws during one. The collection writes
        /// also use it for items with no simulator, and the array read uses it for a null per-item
        /// result.
        /// </summary>
        private const uint DeviceFailureStatus = 0x80890000;

        /// <summary>
        /// The galravio.simulation entry from the device definition's data sources. When its
        /// ConfigurationPath loads, it is used instead of the default Simulation.xml.
        /// </summary>
        private DataSourceDefinition _DataSourceDefinition = null;
        /// <summary>
        /// Keyed by simulation definition name. Every read and write looks up the item name here,
        /// so an item is simulated only if a simulator with exactly that name was created. A later
        /// definition with the same name replaces the earlier entry.
        /// </summary>
        public Dictionary<String, IDataSimulator> SimulatorMap = new Dictionary<String, IDataSimulator>();
        /// <summary>
        /// Holds the most recent simulator created by Initialize. Dispose disposes this one object,
        /// while the other entries are only removed from the map.
        /// </summary>
        private IDataSimulator simulator = null;
        /// <summary>
        /// Maps a value name listed under a simulation definition to each simulator definition that
        /// lists it, together with its PerformOnly setting. In this class it is only filled in
        /// Initialize and cleared in Dispose.
        /// </summary>
        private Dictionary<string, List<DependencyItem>> _DependencyMap = new Dictionary<string, List<DependencyItem>>();
        private Configuration _SimuationConfiguration = null;

        #endregion Private Fields

        #region Public Constructor

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public DensitySimulationDataSource()
        {
            // This constructor sets no identity or connection properties; those come from the
            // other constructor or from Initialize.
            FloatingPointByteorderSettings = new FloatingPointByteorderSettings();
            DoubleFloatingPointByteorderSettings = new DoubleFloatingPointByteorderSettings();
        }

        /// <summary>
        /// Primary Constructor.
        /// </summary>
        /// <param name="connectionProperties">Connection properties for device</param>
        public DensitySimulationDataSource(NamedProperties connectionProperties): base(connectionProperties)
        {
            // PORT defaults to Simulation only when the caller supplied none, so an explicit PORT
            // is kept.
            connectionProperties.SetValueIfNoExists("PORT", "Simulation");
			Identity = new SimulatedDeviceIdentity(connectionProperties);
            try
            {
                // The revision is shown in tenths followed by a literal x: a SoftwareRevision of
                // 125 gives 12.5 and the text 12.5x. A failure is logged and construction
                // continues with the version text unset.
                Identity.VersionText = String.Format("{0:0.0x}", Identity.SoftwareRevision / 10.0f);
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            this.FloatingPointByteorderSettings = new FloatingPointByteorderSettings();
            this.DoubleFloatingPointByteorderSettings = new DoubleFloatingPointByteorderSettings();
            
        }

        #endregion

        #region IDataSource Implementation

        /// <summary>
        /// Initalizes the simulation layer with the initial
        /// simulation values feeded in Simulation Configuration file
        /// </summary>
        public override void Initialize(DeviceDefinition definition)
        {
            // Rebuilds the identity from the current connection properties in the same way as the
            // primary constructor, then loads both configurations and builds the simulators. This
            // order matters because InitializeSimulationParameters, called last, writes through
            // the simulators created here.
            Definition = definition;
            ConnectionProperties.SetValueIfNoExists("PORT", "Simulation");
            Identity = new SimulatedDeviceIdentity(ConnectionProperties);
            try
            {
                Identity.VersionText = String.Format("{0:0.0x}", Identity.SoftwareRevision / 10.0f);
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            log.Info("Simulation is loading the Device Configuration");
            // Load device configuration (using NDDA configuration factory
            LoadNDDAConfiguration();
			_SimuationConfiguration = new Configuration();
            // Stays false unless a configuration file actually loads. A definition path that
            // throws or returns false therefore falls back to Simulation.xml.
            bool configFileFound = false;
            //search if configpath is their in dataSource definition.
            _DataSourceDefinition = this.Definition.DataSources.GetElement("galravio.simulation") as DataSourceDefinition;
            if (_DataSourceDefinition != null)
            {
                //load if definition has configpath.
                try
                {
                    // The configured path is resolved through ProLinkPath before loading. An
                    // exception is logged and treated as not found.
                    configFileFound = _SimuationConfiguration.Load(ProLink.Core.Util.ProLinkPath.GetAbsoultePath(_DataSourceDefinition.ConfigurationPath));
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
                
            }
            //load if no config file is defined in definition.
            if (!configFileFound)
            {
                // The fallback's return value is stored, but it does not stop the method; the
                // sections are read from whatever the configuration holds.
                configFileFound = _SimuationConfiguration.Load(ProLink.Core.Util.ProLinkPath.GetAbsoultePath("Simulation.xml"));
            }
            // Get the different section in simulation configuration
            Section typeSection = _SimuationConfiguration.GetSection("typeSection");
            Section simSection = _SimuationConfiguration.GetSection("simulationSection");
            
            // Maps the Simulator name of each simulation definition to the type to instantiate. A
            // repeated type name overwrites the earlier type.
            Dictionary<string, Type> typeMap = new Dictionary<string, Type>();
            //Create Map of simulator objects
            foreach (TypeDefinition type in typeSection.Children)
            {
                //Catch the buggy simulator definition, which is not mentioned in 
                //Simulator section but exists in type map section
                try
                {
                // An exception from one type entry is logged and only that entry is skipped.
                typeMap[type.Name] = type.ObjectType;
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }

            //Intialize the simulators.
            foreach (SimulationDefinition simDefinition in simSection.Children)
            {
                try
                {
                    // A Simulator name missing from typeMap throws KeyNotFoundException, which the
                    // catch below logs, skipping only that simulator. The type needs a public
                    // parameterless constructor. A type that does not implement IDataSimulator
                    // gives null and is skipped without logging.
                    simulator = Activator.CreateInstance(typeMap[simDefinition.Simulator]) as IDataSimulator;
                    if (simulator != null)
                    {
                        //Set the data source object and defintion and intialize
                        simulator.DataSource = this;
                        simulator.Definition = simDefinition;
                        simulator.Initialize();
                        // The simulator is registered only after its Initialize returns, so a
                        // simulator whose Initialize throws is never added to the map.
                        SimulatorMap[simDefinition.Name] = simulator;
                        // Each child is a ValueChangeDefinition naming a value, and the
                        // simulator's name is appended to that value's list in _DependencyMap.
                        // Example: if simulators A and B both list Density,
                        // _DependencyMap[Density] holds entries for A and then B, in configuration
                        // order.
                        if (simDefinition.Children != null && simDefinition.GetElementCount() > 0)
                        {
                            foreach (ValueChangeDefinition value in simDefinition.Children)
                            {
                                DependencyItem item = new DependencyItem();
                                item.Name = simDefinition.Name;
                                item.PerfomOnly = value.PerformOnly;
                                if (_DependencyMap.ContainsKey(value.Name))
                                {
                                    _DependencyMap[value.Name].Add(item);
                                }
                                else
                                {
                                    List<DependencyItem> lst = new List<DependencyItem>();
                                    lst.Add(item);
                                    _DependencyMap[value.Name] = lst;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures in creation, initialization or dependency recording are logged per
                    // simulator. If dependency recording fails, the simulator stays registered
                    // because it was added to the map first.
                    log.Error("Error while initializing simulator " + ex.Message);
                    log.Debug(ex);
                }
            }

            //Intailize the simulation parameters like Feature kay Code and device
            //type code and Firmware revision number.
            InitializeSimulationParameters();
        }

        /// <summary>
        /// Sets the simulation parameters
        /// </summary>
        private void InitializeSimulationParameters()
        {
            // Collects identity and connection values into one collection and writes them through
            // Write, so each value reaches the simulator named after its item. Items without a
            // simulator get the device-failure status in the discarded results and are otherwise
            // ignored.
            ItemValueCollection reqCol = new ItemValueCollection();
            ItemValue val = new ItemValue(@"DeviceTypeCode");
            val.Value = Identity.DeviceTypeCode;
            reqCol.Add(val);

            val = new ItemValue(@"FeatureKeyCode");
            // val now holds the feature key, and the bit tests below read it from this item.
            val.Value = ConnectionProperties.GetAsInteger("FEATURE_KEY");
            reqCol.Add(val);

            // Applies only when the identity reports device type code 61 with vendor code 31. Even
            // then it applies only for board type 23 with device type 0, or board type 22 with
            // device type 0 or 1.
            if (Identity.DeviceTypeCode == 61 && Identity.VendorCode == 31)
            {
                Int32 deviceBoardType = ConnectionProperties.GetAsInteger("OrionDeviceBoardType");
                Int32 deviceType = ConnectionProperties.GetAsInteger("OrionDeviceType");
                if ((deviceBoardType == 23 && deviceType == 0) ||
                    (deviceBoardType == 22 && (deviceType == 0 || deviceType == 1)))
                {
                    // Feature key bits 0x8 and 0x10 each enable one extra item. A feature key of
                    // 24 (0x18) sets both UserEnableAPI and UserEnableCM to 1, while 8 sets only
                    // UserEnableAPI.
                    if ((Convert.ToInt32(val.Value) & 0x8) != 0)
                    {
                        ItemValue valAPI = new ItemValue("UserEnableAPI");
                        valAPI.Value = 1;
                        reqCol.Add(valAPI);
                    }                    
                    if ((Convert.ToInt32(val.Value) & 0x10) != 0)
                    {
                        ItemValue valCM = new ItemValue("UserEnableCM");
                        valCM.Value = 1;
                        reqCol.Add(valCM);
                    }
                }
            }

            // val is reassigned only after the feature-key tests, so those tests still saw
            // FeatureKeyCode.
            val = new ItemValue(@"ManufacturerIDCode");
            val.Value = Identity.VendorCode;
            reqCol.Add(val);

            // Read the device Major and minor revision values.
            val = new ItemValue(@"TransmitterSoftwareVersionNumber");
            // Both version items receive the same SoftwareRevision value.
            val.Value = Identity.SoftwareRevision;
            reqCol.Add(val);

            val = new ItemValue(@"TransmitterSoftwareRevision");
            val.Value = Identity.SoftwareRevision;
            reqCol.Add(val);

            // The optional items below are added only when their key is present in the connection
            // properties. An absent setting leaves that simulator untouched.
            if (ConnectionProperties.ContainsKey("EnableGasStdVolCalcs"))
            {
                val = new ItemValue(new ItemIdentifier("EnableGasStdVolCalcs"));
                val.Value = ConnectionProperties.GetAsBool("EnableGasStdVolCalcs");
                reqCol.Add(val);
            }

            if (ConnectionProperties.ContainsKey("OutputOptionBoard"))
            {
                val = new ItemValue(new ItemIdentifier("OutputOptionBoard"));
                val.Value = ConnectionProperties.GetAsInteger("OutputOptionBoard");
                reqCol.Add(val);
            }

            if (ConnectionProperties.ContainsKey("Tag_Str8"))
            {
                val = new ItemValue(new ItemIdentifier("Tag_Str8"));
                val.Value = ConnectionProperties.GetFailSafeString("Tag_Str8");
                reqCol.Add(val);
            }

            // The board type is also written to the OutputOptionBoard item. Write handles the
            // collection in order, so when both keys exist, this value is written after the
            // OutputOptionBoard property value.
            if (ConnectionProperties.ContainsKey("OrionDeviceBoardType"))
            {
                val = new ItemValue(new ItemIdentifier("OutputOptionBoard"));
                val.Value = ConnectionProperties.GetAsInteger("OrionDeviceBoardType");
                reqCol.Add(val);
            }

            if (ConnectionProperties.ContainsKey("InterfaceType"))
            {
                val = new ItemValue(new ItemIdentifier("InterfaceType"));
                val.Value = ConnectionProperties.GetAsInteger("InterfaceType");
                reqCol.Add(val);
                // GetAsInteger stored an Int32, so this unboxing cast matches. Interface type 0
                // also sets OutputChannelBTypeAssignment to 8.
                if ((int)val.Value == 0)
                {
                    val = new ItemValue(new ItemIdentifier("OutputChannelBTypeAssignment"));
                    val.Value = 8;
                    reqCol.Add(val);
                }
            }

            if (ConnectionProperties.ContainsKey("OrionDeviceType"))
            {
                Int32 deviceBoardType = ConnectionProperties.GetAsInteger("OrionDeviceBoardType");
                // The device type is routed by board type: 21 writes it to GasMeasurementType, 22
                // writes it to ForkType, and any other board type writes nothing.
                switch (deviceBoardType)
                {
                    case 21:
                        val = new ItemValue(new ItemIdentifier("GasMeasurementType"));
                        val.Value = ConnectionProperties.GetAsInteger("OrionDeviceType");
                        reqCol.Add(val);
                        break;
                    case 22:
                        val = new ItemValue(new ItemIdentifier("ForkType"));
                        val.Value = ConnectionProperties.GetAsInteger("OrionDeviceType");
                        reqCol.Add(val);
                        break;
                    default:
                        break;
                }
            }
            //Call Write to write the simulation parameters.
            ItemResultCollection results;
            DiagnosticInfoCollection diagInfo;
            // The per-item results and the returned status are not checked, so a failed parameter
            // write does not stop Initialize; only exceptions inside Write are logged.
            this.Write(new OperationContext(), reqCol, out results, out diagInfo);
        }

        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, ItemValueResult[] values, DiagnosticInfo[] diagnosticInfos, int address)
        {
            // Address-based reads are not supported by this source.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the specified item value, from Simulation layer. 
        /// </summary>
        /// <param name="context">Operation context. Cannot be null</param>
        /// <param name="itemToRead">Item values that needs to read. Cannot be null.</param>
        /// <param name="resultValue">Result value of read operation</param>
        /// <param name="diagnosticInfo">Diagnostic information for the read operation.</param>
        /// <returns></returns>
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo)
        {
            // Every return path returns Good. An unsimulated item is signalled only through
            // resultValue.StatusCode and a null value.
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToRead, "itemToRead");

            StatusCode resultValueCode = StatusCode.Good;
            IDataSimulator simulator = null;
            diagnosticInfo = null;
            // An unknown name leaves simulator null and leads to the not-simulated branch below.
            SimulatorMap.TryGetValue(itemToRead.Name, out simulator);
            resultValue = new ItemValueResult(itemToRead);
            if (simulator != null)
            {
                //convert to native value..
                if (base.DeviceConfiguration != null)
                {
                    // The device configuration is used as an NDDADeviceConfiguration to find the
                    // item's data type. When no tag exists, the raw simulator value is returned.
                    DataItemDefinition definition = (this.DeviceConfiguration as NDDADeviceConfiguration).GetDataItemTag(itemToRead.Name);
                    if (definition != null)
                    {
                        object detval = null;
                        // The value from simulator.Read() is converted to the definition's data
                        // type. When conversion yields null, the value is read from the simulator
                        // again and returned unconverted.
                        LanguageNeutralConvertor.ConvertValueToNativeType(definition.DataType, simulator.Read(), out detval);
                        if (detval != null)
                        {
                            resultValue.Value = detval;
                            return resultValueCode;
                        }
                        else
                        {
                            resultValue.Value = simulator.Read();
                            return resultValueCode;
                        }
                    }
                    else
                    {
                        resultValue.Value = simulator.Read();
                        return resultValueCode;
                    }
                }
                else
                {
                    resultValue.Value = simulator.Read();
                    return resultValueCode;
                }
            }
            else
            {
                resultValue.StatusCode = (StatusCode)ItemNotSimulatedStatus;
                resultValue.Value = null;
                log.Error("Simulator not found for item " + itemToRead.Name);
                return resultValueCode;
            }
        }
        /// <summary>
        /// Reads the specified collection of item values, from Simulation layer.
        /// </summary>
        /// <param name="context">Operation context. Cannot be null.</param>
        /// <param name="itemsToRead">Collection of itemidentifiers for which value shoud be read. Cannot be null.</param>
        /// <param name="values">Output parameter which has the read values. This must not be null when this call is successful.</param>
        /// <param name="diagnosticInfo">Diagnostic information for the items for which the read opertaion is called. </param>
        /// <returns></returns>
        public StatusCode Read(ProLink.Core.OperationContext context, ProLink.Core.ItemCollection itemsToRead, out ProLink.Core.ItemValueResultCollection values, out ProLink.Core.DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            // The guard rejects an empty collection, so the loop runs at least once and the
            // initial Bad is always replaced.
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode result = StatusCode.Bad;
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
            foreach (Item itemToRead in itemsToRead)
            {
                ItemValueResult resultToValue = new ItemValueResult();
                DiagnosticInfo diag = null;
                // Items are read in order, and values and diagnosticInfo grow together with one
                // entry per item.
                result = this.Read(context, itemToRead, out resultToValue, out diag);
                if (StatusCode.IsGood(result))
                {
                    values.Add(resultToValue);
                    diagnosticInfo.Add(diag);
                }
                else
                {
                    // On the first non-Good status the whole read is abandoned: values becomes
                    // null and diagnosticInfo keeps only the failing item's entry. The single-item
                    // Read returns Good on every path, so per-item problems show up in each
                    // result's StatusCode instead.
                    values = null;
                    diagnosticInfo.Clear();
                    diagnosticInfo.Add(diag);
                    break;
                }
            }
            return result;
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
        {
            // Address-based writes are not supported.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes the item values through out Simulation layeer.
        /// </summary>
        /// <param name="context">Operation context. Cannot be null</param>
        /// <param name="itemToWrite">Item value that needs to be written. Cannot be null.</param>
        /// <param name="result">Result of write operation.</param>
        /// <param name="diagnosticInfo">Diagnostic information foor the write operaton.</param>
        /// <returns></returns>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");
            StatusCode resultCode = StatusCode.Good;
            diagnosticInfo = null;
            IDataSimulator simulator = null;
            // An item without a simulator is logged but still returns Good with a Good result. The
            // collection writes report the same case as a device failure.
            SimulatorMap.TryGetValue(itemToWrite.Name, out simulator);
            result = new ItemResult(itemToWrite);
            result.StatusCode = StatusCode.Good;
            if (simulator != null)
            {
                try
                {
                    if (base.DeviceConfiguration != null)
                    {
                        // When the configuration defines the item's data type, the value is
                        // converted and the caller's ItemValue is updated in place. A null
                        // conversion leaves the original value.
                        DataItemDefinition definition = (this.DeviceConfiguration as NDDADeviceConfiguration).GetDataItemTag(itemToWrite.Name);
                        if ((definition != null) && (definition.DataType != null))
                        {
                            object detval = null;
                            LanguageNeutralConvertor.ConvertValueToNativeType(definition.DataType, itemToWrite.Value, out detval);
                            if (detval != null)
                            {
                                itemToWrite.Value = detval;
                            }
                        }
                    }
                    // A rejected value or an exception from conversion or the simulator marks
                    // the result with the device-failure status.
                    if (!simulator.Write(itemToWrite.Value))
                    {
                        result.StatusCode = (StatusCode)DeviceFailureStatus;
                        // The returned code mirrors the result status, so callers can check either
                        // one.
                        resultCode = result.StatusCode;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error while writing to simulator " + ex.Message);
                    log.Debug(ex);
                    result.StatusCode = (StatusCode)DeviceFailureStatus;
                    resultCode = result.StatusCode;
                }
            }
            else
            {
                log.Error("Simulator not avalaible for " + itemToWrite.Name);
            }
            return resultCode;
        }

        /// <summary>
        /// Writes the item value through Simulation layer.
        /// </summary>
        /// <param name="context">Operation context. Cannot be null</param>
        /// <param name="itemsToWrite">Collection of item indenitfiers forr which the value should be written. Cannot be null.</param>
        /// <param name="results">Result of write operation.</param>
        /// <param name="diagnosticInfo">ANy diagonistic information about write opertaion.</param>
        /// <returns></returns>
        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            // Returns the first non-Good item status, or Good if every item succeeded. Example:
            // for three items where only the second has no simulator, results are Good, device
            // failure, Good, and the device-failure status is returned. diagnosticInfo is always
            // null.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            StatusCode result = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = null;
            foreach (ItemValue itemToWrite in itemsToWrite)
            {
                IDataSimulator simulator = null;
                SimulatorMap.TryGetValue(itemToWrite.Name, out simulator);
                ItemResult tempResult = new ItemResult(itemToWrite);
                tempResult.StatusCode = StatusCode.Good;
                // Each item gets a Good result before the write is tried; failures or missing
                // simulators change it to the device-failure status.
                results.Add(tempResult);
                if (simulator != null)
                {
                    try
                    {
                        if (base.DeviceConfiguration != null)
                        {
                            // As in the single-item write, the converted value replaces
                            // itemToWrite.Value in the caller's collection.
                            DataItemDefinition definition = (this.DeviceConfiguration as NDDADeviceConfiguration).GetDataItemTag(itemToWrite.Name);
                            if ((definition != null) && (definition.DataType != null))
                            {
                                object detval = null;
                                LanguageNeutralConvertor.ConvertValueToNativeType(definition.DataType, itemToWrite.Value, out detval);
                                if (detval != null)
                                {
                                    itemToWrite.Value = detval;
                                }
                            }
                        }
                        if (!simulator.Write(itemToWrite.Value))
                        {
                            tempResult.StatusCode = (StatusCode)DeviceFailureStatus;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error while writing to simulator " + ex.Message);
                        log.Debug(ex);
                        tempResult.StatusCode = (StatusCode)DeviceFailureStatus;
                    }
                }
                else
                {
                    tempResult.StatusCode = (StatusCode)DeviceFailureStatus;
                }
                // Only the first failure is kept; later failures do not replace it.
                if (StatusCode.IsGood(result) && !StatusCode.IsGood(tempResult.StatusCode))
                {
                    result = tempResult.StatusCode;
                }
            }

            return result;
        }

        /// <summary>
        /// Disconnects the device.
        /// </summary>
        public void Disconnect()
        {

        }

        public StatusCode Read(OperationContext context, Item itemToRead, ItemValueResult resultValue, DiagnosticInfo diagnosticInfo)
        {
            // This overload only validates its arguments and reports Good; it fills neither
            // resultValue nor diagnosticInfo.
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToRead, "itemToRead");
            return StatusCode.Good;
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, ItemResult result, DiagnosticInfo diagnosticInfo)
        {
            // This overload only validates its arguments and reports Good; result and
            // diagnosticInfo are left untouched.
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");
            return StatusCode.Good;
        }
        #endregion IDataSource Implementation

        #region ISimulationDataAccess Implementation

        /// <summary>
        /// Gets simulated value for given item value.
        /// </summary>
        /// <param name="itemName">Name of item</param>
        /// <returns>Current Simulated Value</returns>
        public object GetValue(string itemName)
        {
            // The name must belong to a registered simulator. For an unknown name, TryGetValue
            // leaves simulator null and the call below throws NullReferenceException.
            Guard.ArgumentNotNull(itemName, "itemName");
            IDataSimulator simulator = null;
            SimulatorMap.TryGetValue(itemName, out simulator);
            return simulator.GetValue();
        }

        #endregion ISimulationDataAccess Implementation

        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, ItemValueResult[] values, DiagnosticInfo[] diagnosticInfos)
        {
            // values and diagnosticInfos are caller-supplied arrays filled by position, so each
            // must have at least as many slots as itemsToRead has items.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode result = StatusCode.Bad;
            int count = 0;
            foreach (Item itemToRead in itemsToRead)
            {
                ItemValueResult resultToValue = new ItemValueResult();
                DiagnosticInfo diag = null;
                // Each item goes through the single-item Read, so an unsimulated item lands in
                // values with its not-simulated status instead of stopping the loop.
                result = this.Read(context, itemToRead, out resultToValue, out diag);
                if (resultToValue != null)
                {
                    values[count] = resultToValue;
                }
                else
                {
                    resultToValue = new ItemValueResult(new ItemIdentifier(itemToRead.Name));
                    resultToValue.StatusCode = (StatusCode)DeviceFailureStatus;
                    values[count] = resultToValue;
                }
                count++;
            }
            count = 0;
            // A second pass copies each result's status into a new DiagnosticInfo at the same
            // index. Null slots, such as spare array entries, are skipped but still advance the
            // index.
            foreach (ItemValueResult val in values)
            {
                if (val != null)
                {
                    DiagnosticInfo info = new DiagnosticInfo();
                    info.StatusCode = val.StatusCode;
                    diagnosticInfos[count] = info;
                }
                count++;
            }
            // The return value is the first non-Good status in array order. If there is none, it
            // is the last single-item Read status, which is Good.
            foreach (ItemValueResult val in values)
            {
                if (val != null && val.StatusCode != StatusCode.Good)
                {
                    result = val.StatusCode;
                    break;
                }
            }

            return result;
        }

        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ItemResult[] results, DiagnosticInfo[] diagnosticInfos, int address)
        {
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ItemResult[] results, DiagnosticInfo[] diagnosticInfos)
        {
            // Handles each item the same way as the collection-returning Write. Here, though,
            // results and diagnosticInfos are caller-supplied arrays filled by position and must
            // be at least as long as itemsToWrite.
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            StatusCode result = StatusCode.Good;
            int count = 0;
            foreach (ItemValue itemToWrite in itemsToWrite)
            {
                IDataSimulator simulator = null;
                SimulatorMap.TryGetValue(itemToWrite.Name, out simulator);
                ItemResult tempResult = new ItemResult(itemToWrite);
                tempResult.StatusCode = StatusCode.Good;
                if (simulator != null)
                {
                    try
                    {
                        if (base.DeviceConfiguration != null)
                        {
                            DataItemDefinition definition = (this.DeviceConfiguration as NDDADeviceConfiguration).GetDataItemTag(itemToWrite.Name);
                            if ((definition != null) && (definition.DataType != null))
                            {
                                object detval = null;
                                LanguageNeutralConvertor.ConvertValueToNativeType(definition.DataType, itemToWrite.Value, out detval);
                                if (detval != null)
                                {
                                    itemToWrite.Value = detval;
                                }
                            }
                        }
                        // A simulator that reports false or throws marks the item with the
                        // device-failure status.
                        if (!simulator.Write(itemToWrite.Value))
                        {
                            tempResult.StatusCode = (StatusCode)DeviceFailureStatus;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error while writing to simulator " + ex.Message);
                        log.Debug(ex);
                        tempResult.StatusCode = (StatusCode)DeviceFailureStatus;
                    }
                }
                else
                {
                    // An item with no simulator is reported as a device failure here.
                    tempResult.StatusCode = (StatusCode)DeviceFailureStatus;
                }
                // Every slot is set, failures included, so results[i] always matches the i-th
                // item.
                results[count] = tempResult;
                count++;
            }
            count = 0;
            // As in the array Read, each non-null result's status is copied into a DiagnosticInfo
            // at the same index. The first non-Good status then becomes the return value.
            foreach (ItemResult val in results)
            {
                if (val != null)
                {
                    DiagnosticInfo info = new DiagnosticInfo();
                    info.StatusCode = val.StatusCode;
                    diagnosticInfos[count] = info;
                }
                count++;
            }
            foreach (ItemResult val in results)
            {
                if (val != null && val.StatusCode != StatusCode.Good)
                {
                    result = val.StatusCode;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Not assigned in this class; Dispose releases it when it is set.
        /// </summary>
        public ItemValueResultCollection ReadonLoadValueResultCollection { get; set; }

        /// <summary>
        /// Records one simulator that lists a value under its definition; it is stored in
        /// _DependencyMap under that value's name.
        /// </summary>
        private class DependencyItem
        {
            public string Name { get; set; }

            /// <summary>
            /// Copied from the value definition's PerformOnly setting.
            /// </summary>
            public string PerfomOnly { get; set; }
        }

        /// <summary>
        /// Both byte-order settings are created fresh by each constructor and set to null in
        /// Dispose.
        /// </summary>
        public FloatingPointByteorderSettings FloatingPointByteorderSettings { get; set; }
        public DoubleFloatingPointByteorderSettings DoubleFloatingPointByteorderSettings { get; set; }

        /// <summary>
        /// Dispose design pattern method to cleanup resources.
        /// </summary>
        /// <param name="disposing"> Indicates whether managed resources need to be disposed or not</param>
        protected override void Dispose(bool disposing)
        {
            // The maps are cleared and released. Simulators inside SimulatorMap are not disposed
            // here, except the one still referenced by the simulator field.
            if (disposing)
            {
                if(_DependencyMap!=null)
                {
                    _DependencyMap.Clear();
                    _DependencyMap = null;
                }
                if(SimulatorMap!=null)
                {
                    SimulatorMap.Clear();
                    SimulatorMap = null;
                }
                if(ReadonLoadValueResultCollection!=null)
                {
                    ReadonLoadValueResultCollection.Dispose();
                    ReadonLoadValueResultCollection = null;
                }
                if(_SimuationConfiguration!=null)
                {
                    _SimuationConfiguration.Dispose();
                    _SimuationConfiguration = null;
                }
                if(simulator!=null)
                {
                    simulator.Dispose();
                    simulator = null;
                }
                this.FloatingPointByteorderSettings = null;
                this.DoubleFloatingPointByteorderSettings = null;
            }
            // The base class is disposed last, after this class has released its own references.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Instance field initializers run before constructor bodies, so log is ready for the catch
        /// block in the primary constructor.
        /// </summary>
        private readonly NLog.Logger log = LogManager.GetCurrentClassLogger();
    }
}
