/*
 * Exposes a HART field device as a data source by turning generic item names into HART commands.
 * It reads those commands from a configuration file and uses an embedded Modbus channel.
 * Initialize must run before any Read or Write: it gets and registers the channel, loads the HART
 * configuration with a back-reference to this object, settles the master type and rebuilds the
 * identity. Every Read and Write overload follows the same path: it pre-fills one result per
 * requested item and groups item names by the command the configuration maps them to. It then
 * sends one command per group and copies each command's per-item statuses back into the caller's
 * results. Communication failures are debounced through a failure counter, and a small
 * name-to-value cache holds index values for other components.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.DA.Modbus;


namespace ProLink.DA.HART
{   
    /// <summary>
    /// Data source for one HART device; connection properties, identity, device definition and
    /// communication status come from the DataSource base class.
    /// </summary>
    public class HartDataSource : DataSource, IHartDataSource
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// HART command and parameter configuration, created in Initialize from ConfigurationPath;
        /// null before that and after Dispose, while every Read and Write overload dereferences it.
        /// </summary>
        public HartConfiguration _configuration;

        /// <summary>
        /// The parameterized constructor sets this to SecondaryMaster. Initialize raises it to
        /// PrimaryMaster only when the channel settings carry a matching MASTER_TYPE.
        /// </summary>
        private HartMasterType _MasterType;

        /// <summary>
        /// Filled only when the device definition lists a serial Modbus RTU or ASCII data source;
        /// otherwise stays null.
        /// </summary>
        public Configuration _ModbusConfiguration;

        /// <summary>
        /// Counts consecutive non-Connected reports in SetCommunicationStatus; a Connected report
        /// resets it to 0.
        /// </summary>
        private int _FailCount;

        /// <summary>
        /// Disposed and cleared in Dispose; nothing in this class assigns it.
        /// </summary>
        public ItemValueResultCollection ReadonLoadValueResultCollection { get; set; }

        /// <summary>
        /// Obtained from ChannelFactory and registered in Initialize, released in Disconnect; null
        /// until Initialize runs.
        /// </summary>
        internal IChannel _Channel;

        public HartMasterType MasterType
        {
            get { return _MasterType; }
            set { _MasterType = value; }
        }

        /// <summary>
        /// Initialize resets this to 10, and resets the two index values below to 0 and
        /// AnalogOutNumCode to 2.
        /// </summary>
        public int AlarmIndexCode { get; set; }

        public int FCFVerificationDataSetIndex { get; set; }

        public int FCFVDatalog_Index { get; set; }

        public int AnalogOutNumCode { get; set; }

        /// <summary>
        /// Keyed by item name; SetIndexItemValue overwrites and GetIndexItemValue falls back to 0
        /// for unknown names.
        /// </summary>
        private Dictionary<string, object> _IndexItemValueCache = new Dictionary<string, object>();
        /// <summary>
        /// Sets no ConnectionProperties or Identity, so these must be assigned before Initialize,
        /// which passes ConnectionProperties to the channel factory and identity.
        /// </summary>
        public HartDataSource()
        {
            _CommunicationStatus = ConnectionStatus.Connected;
            FloatingPointByteorderSettings = new FloatingPointByteorderSettings();
            DoubleFloatingPointByteorderSettings = new DoubleFloatingPointByteorderSettings();
        }

        /// <summary>
        /// The guard rejects null or empty properties; the identity built here is replaced again by
        /// Initialize.
        /// </summary>
        public HartDataSource(NamedProperties connectionProperties)
        {
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionProperties");
            _CommunicationStatus = ConnectionStatus.Connected;

            ConnectionProperties = connectionProperties;

            _MasterType = HartMasterType.SecondaryMaster;
            Identity = new HartDeviceIdentity(connectionProperties);
            FloatingPointByteorderSettings = new FloatingPointByteorderSettings();
            DoubleFloatingPointByteorderSettings = new DoubleFloatingPointByteorderSettings();
        }

        public String ConfigurationPath { get; set; }

        #region IHartDataSource Members
        /// <summary>
        /// A repeated name replaces the earlier value, so the cache keeps one value per name.
        /// </summary>
        public void SetIndexItemValue(string name, object value)
        {
            _IndexItemValueCache[name] = value;
        }

        /// <summary>
        /// A missing name returns a boxed int 0, so callers cannot tell a stored 0 from a name that
        /// was never set.
        /// </summary>
        public object GetIndexItemValue(string name)
        {
            if (!_IndexItemValueCache.ContainsKey(name))
            {
                return 0;
            }
            return _IndexItemValueCache[name];
        }

        #endregion

        /// <summary>
        /// The order matters: the channel comes first because the master type is read from its
        /// settings. The configuration needs DataSource set before its own Initialize. The NDDA and
        /// Modbus loads come last, and their failures are only logged, so Initialize still
        /// completes.
        /// </summary>
        public void Initialize()
        {
            DiagnosticInfo diagnosticInfo = null;
            _CommunicationStatus = ConnectionStatus.Connected;
            AlarmIndexCode = 10;
            FCFVerificationDataSetIndex = 0;
            FCFVDatalog_Index = 0;
            AnalogOutNumCode = 2;
            //To Get the embedded MODBUS Channel
            _Channel = ChannelFactory.GetChannel(new OperationContext(), ConnectionProperties, out diagnosticInfo);
            // Registers this source as a user of the channel; Disconnect undoes it with
            // ReleaseChannel.
            _Channel.RequestChannel(this);

            _configuration = new HartConfiguration(ConfigurationPath);
            _configuration.DataSource = this;
            _configuration.Initialize();

            // The setting is compared as an integer against the PrimaryMaster enum value. A
            // missing key leaves the master type as it was.
            if (_Channel.Settings.ContainsKey("MASTER_TYPE") && Convert.ToInt32(_Channel.Settings["MASTER_TYPE"]) == (int)HartMasterType.PrimaryMaster)
            {
                _MasterType = HartMasterType.PrimaryMaster;
            }

            // Replaces any earlier identity, so an Address set before Initialize is overwritten by
            // the value built from ConnectionProperties.
            Identity = new HartDeviceIdentity(ConnectionProperties);
            Identity.DeviceType = "PhysicalDevice";

             try
             {
                 // Both loads share one try, so if the NDDA load throws, the Modbus load is
                 // skipped.
                 LoadNDDAConfiguration();
                 LoadModbusConfiguration();
             }
             catch (Exception ex)
             {
                 log.Error("Could not load configuration files ", ex);
             }
        }



        /// <summary>
        /// Debounces failures. A Connected report applies at once and clears the counter. A failure
        /// report changes the status only once the counter has already reached 4. Starting from
        /// Connected, failures one to four leave the status Connected and raise the counter to 4;
        /// the fifth consecutive failure sets the new status.
        /// </summary>
        public override void SetCommunicationStatus(int status)
        {
            if (status == ConnectionStatus.Connected)
            {
                _CommunicationStatus = status;
                _FailCount = 0;
            }
            if (status != ConnectionStatus.Connected)
            {
                if (_FailCount >= 4)
                {
                    _CommunicationStatus = status;
                }
                _FailCount++;
                
            }
        }

        /// <summary>
        /// Searches the device definition's data-source children for one of the two serial Modbus
        /// names. It loads the configuration file of the first match. With no device definition or
        /// no match, the field stays as it was. Exceptions are logged and not rethrown.
        /// </summary>
        private void LoadModbusConfiguration()
        {
            try
            {
                string modbustypeName = null;

                if (DeviceDefinition != null)
                {
                    // The query is deferred, so Count and First below each enumerate the children
                    // again.
                    var selectedModbusName = from item in DeviceDefinition.DataSources.Children
                                             where item.Name == "galravio.modbus.serial.rtu"
                                                 || item.Name == "galravio.modbus.serial.ascii"
                                             select new { Name = item.Name };

                    if(selectedModbusName != null && selectedModbusName.Count() > 0)
                    {
                        modbustypeName = selectedModbusName.First().Name;
                    }

                    if (modbustypeName != null)
                    {
                        _ModbusConfiguration = new Configuration();
                        // Looks the data source up again by the matched name to get its
                        // ConfigurationPath.
                        DataSourceDefinition definition = DeviceDefinition.GetDataSource(modbustypeName);
                        _ModbusConfiguration.Load(definition.ConfigurationPath);
                    }
                }

            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
        }


        /// <summary>
        /// Returns null until Initialize has run.
        /// </summary>
        public IChannel Channel
        {
            get { return _Channel; }
        }


        /// <summary>
        /// Reads and writes go straight through to Identity, so the identity must exist first.
        /// </summary>
        public int Address
        {
            get
            {
                return Identity.Address;
            }
            set
            {
                Identity.Address = value;
            }
        }

        /// <summary>
        /// Collection read. Each requested name gets an entry, and names are grouped by their read
        /// command. Items A and B mapping to command X and C to command Y cause two command reads.
        /// The return value holds the latest command's status, replaced by any non-Good item status
        /// in that command's responses. An exception yields Bad.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode result = StatusCode.Good;
            diagnosticInfo = null;
            // Pre-filling means every requested name has an entry even when its item is unmapped
            // or its command is missing.
            values = new ItemValueResultCollection();
            
            try
            {
                //First adding in the results response output collection that is implemented in this method all the request parameters
                foreach (String itemName in itemsToRead.Select(x => x.Name))
                {
                    //Add in the each parameter response with error value that can be replaced with the correct values parsed from CFG after calling the read operation
                    ItemValueResult valueResult = new ItemValueResult(new ItemIdentifier(itemName));
                    values.Add(valueResult);
                }

                //Sort the items
                Dictionary<string, List<string>> CommandsToItemMappings = new Dictionary<string, List<string>>();
                // Items whose read mapping is missing or has no command name are logged and
                // skipped, keeping their pre-filled entry. A name requested twice is added to its
                // command group only once.
                foreach (String itemName in itemsToRead.Select(x => x.Name))
                {
                    //To pass the service generic read parameter name and get the corresponding Hart Get Request object for that parameter from CFG file
                    HartParamInfo param = _configuration.GetReadCommandNameForItem(itemName);
                    if ((param == null) || String.IsNullOrEmpty(param.CommandName))
                    {
                        log.Error("Item not available " + itemName);
                        continue;
                    }

                    if (CommandsToItemMappings.ContainsKey(param.CommandName))
                    {
                        if (!CommandsToItemMappings[param.CommandName].Contains(itemName))
                        {
                            CommandsToItemMappings[param.CommandName].Add(itemName);
                        }
                    }
                    else
                    {
                        List<String> paramList = new List<string>();
                        paramList.Add(itemName);
                        CommandsToItemMappings.Add(param.CommandName, paramList);
                    }
                }

                int totalItems = 0;
                foreach (String commndName in CommandsToItemMappings.Keys)
                {
                    HartCommand command = _configuration.GetCommandByName(commndName);
                    // A command name the configuration cannot resolve is skipped, and its items
                    // keep their pre-filled entries.
                    if (command == null)
                    {
                        continue;    
                    }
                    ItemCollection requestParams = new ItemCollection();
                    foreach (String itemName in CommandsToItemMappings[commndName])
                    {
                        Item item = new Item();
                        item.Name = itemName;
                        requestParams.Add(item);
                    }
                    ItemValueResultCollection responseVales;

                    // Each command call reassigns both result and diagnosticInfo, so the
                    // diagnostics returned come from the last command sent.
                    result = command.Read(context, requestParams, out responseVales, out diagnosticInfo);
                    if (responseVales != null)
                    {
                        foreach (ItemValueResult responseValue in responseVales)
                        {
                            // A bad item status is logged, but the value and status are still
                            // copied into the entry below.
                            if (!StatusCode.IsGood(responseValue.StatusCode))
                            {
                                log.Error("Error while reading the item" + responseValue.Name);
                            }
                            // Only names that were requested are updated; any extra responses from
                            // the command are ignored for the entries.
                            if (values.Contains(responseValue.Name))
                            {
                                totalItems++;
                                ItemValueResult resultEntry = values[responseValue.Name];
                                resultEntry.Value = responseValue.Value;
                                resultEntry.StatusCode = responseValue.StatusCode;
                            }
                            if (responseValue.StatusCode != StatusCode.Good)
                            {
                                result = responseValue.StatusCode;
                            }
                        }
                        
                    }                    
                }
            }
            catch (Exception ex)
            {
                // Entries already updated before the exception keep their values; the overall
                // result becomes Bad.
                log.Error("Read Error" + ex);
                result = StatusCode.Bad;
            }

            return result;
        }

        /// <summary>
        /// Single-item form that wraps the item in a collection and returns the first entry and the
        /// first diagnostic. Entry 0 exists because the collection overload pre-fills one entry per
        /// requested name.
        /// </summary>
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToRead, "itemToRead");
            StatusCode result = StatusCode.Good;
            resultValue = null;
            diagnosticInfo = null;
            ItemCollection readItemCollection = new ItemCollection();
            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diagnosticInfos = null;
            try
            {
                readItemCollection.Add(itemToRead);
                result = Read(context, readItemCollection, out values, out diagnosticInfos);
                if (values != null && values.Count > 0)
                {
                    resultValue = values[0];
                }
                if (diagnosticInfos != null && diagnosticInfos.Count > 0)
                {
                    diagnosticInfo = diagnosticInfos[0];
                }
            }
            catch (Exception ex)
            {
                log.Error("Read Error", ex);
                result = StatusCode.Bad;
            }
            return result;
        }

        /// <summary>
        /// Collection write. Every result starts Bad, and names are grouped by their write command.
        /// One write is sent per group and the loop stops at the first command whose status is not
        /// good. At the end every entry is overwritten with the overall status. With two commands
        /// where the first succeeds and the second fails, all items, including those the first
        /// command wrote, report the failure.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            StatusCode result = StatusCode.Good;
            diagnosticInfo = null;
            results = new ItemResultCollection();

            //First adding in the results response output collection that is implemented in this method all the request parameters
            foreach (String itemName in itemsToWrite.Select(x => x.Name))
            {
                ItemResult valueResult = new ItemResult();
                valueResult.Name = itemName;
                valueResult.StatusCode = (StatusCode)StatusCode.Bad;
                results.Add(valueResult);
            }

            //Sorting out list of items to Commands from CFG file
            Dictionary<string, List<string>> CommandsToItemMappings = new Dictionary<string, List<string>>();
            try
            {             
                //Sort the items
                foreach (String itemName in itemsToWrite.Select(x => x.Name))
                {
                    //To pass the service generic read parameter name and get the corresponding Hart Get Request object for that parameter from CFG file
                    HartParamInfo param = _configuration.GetWriteCommandNameForItem(itemName);
                    // An unmapped item ends the call before any command is sent, so nothing is
                    // written and all results stay Bad.
                    if(param == null)
                    {
                        // If item does not exists in the config, return result with status bad
                        return StatusCode.Bad;
                    }
                    // A null command name makes the dictionary lookup throw ArgumentNullException,
                    // which the catch below turns into Bad.
                    if (CommandsToItemMappings.ContainsKey(param.CommandName))
                    {
                        if (!CommandsToItemMappings[param.CommandName].Contains(itemName))
                        {
                            CommandsToItemMappings[param.CommandName].Add(itemName);
                        }
                    }
                    else
                    {
                        List<String> paramList = new List<string>();
                        paramList.Add(itemName);
                        CommandsToItemMappings.Add(param.CommandName, paramList);
                    }
                }
                                
                foreach (String commndName in CommandsToItemMappings.Keys)
                {
                    HartCommand command = _configuration.GetCommandByName(commndName);
                    if (command != null)
                    {
                        ItemValueCollection requestParams = new ItemValueCollection();

                        foreach (String itemName in CommandsToItemMappings[commndName])
                        {
                            // Passes the caller's own ItemValue objects, looked up by name, to the
                            // command.
                            requestParams.Add(itemsToWrite[itemName]);
                        }
                        ItemResultCollection responseVales = null;
                        result = command.Write(context, requestParams, out responseVales, out diagnosticInfo);
                        // Commands already written are not rolled back when a later command fails;
                        // the rest are not sent.
                        if (!StatusCode.IsGood(result))
                        {
                            break;
                        }

                        //To Update the result status in case of success Good and Bad for failure
                        if (responseVales != null)
                        {
                            foreach (ItemResult responseValue in responseVales)
                            {
                                if (results.Contains(responseValue.Name))
                                {
                                    // These per-item statuses are replaced by the overall status
                                    // in the final loop below.
                                    results[responseValue.Name].StatusCode = responseValue.StatusCode;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Write Error " + ex);
                result = StatusCode.Bad;
            }
            //To update the final method status code depending on any of the response status codes failure to me having the return method status code as bad
            foreach (ItemResult resultItemResult in results)
            {
                resultItemResult.StatusCode = result.Code;
            }
            return result;
        }

        //Updated method with signature Write(context, item, null, null) required for the parameters which sets different MODBUS address for the param
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode returnStatus = StatusCode.Good;
            result = null;
            diagnosticInfo = null;
            ItemValueCollection toWriteItem = new ItemValueCollection();
            ItemResultCollection results = new ItemResultCollection();
            DiagnosticInfoCollection diagnosticInfos = new DiagnosticInfoCollection();

            try
            {
                toWriteItem.Add(itemToWrite);
                returnStatus = Write(context, toWriteItem, out results, out diagnosticInfos);
                
                if (results != null && results.Count > 0)
                {
                    result = results[0];
                }
                if (diagnosticInfos != null && diagnosticInfos.Count > 0)
                {
                    diagnosticInfo = diagnosticInfos[0];
                }
            }
            catch(Exception ex)
            {
                log.Error("Write Error", ex);
                returnStatus = StatusCode.Bad;
            }

            return returnStatus;
        }

        /// <summary>
        /// Requires Initialize to have run, since _Channel is only assigned there.
        /// </summary>
        public void Disconnect()
        {
            _Channel.ReleaseChannel(this);
        }

        #region IDataSource Members

        /// <summary>
        /// The per-address array form is not supported and always throws.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, ItemValueResult[] values, DiagnosticInfo[] diagnosticInfos, int address)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Array read. Results go into the caller's array by each item's position in itemsToRead.
        /// Slots start as BadConfigurationError, and positions beyond the array length are skipped.
        /// After the commands run, the first null slot yields BadConfigurationError, otherwise the
        /// first non-Good slot sets the result. With three items and an array of four, slot 3 stays
        /// null and the call returns BadConfigurationError.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, ItemValueResult[] values, DiagnosticInfo[] diagnosticInfos)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");  
            StatusCode result = StatusCode.Good;            
            try
            {
                //First adding in the results response output collection that is implemented in this method all the request parameters
                foreach (Item readItem in itemsToRead)
                {
                    ItemValueResult valueResult = new ItemValueResult(new ItemIdentifier(readItem.Name));
                    valueResult.StatusCode = StatusCode.BadConfigurationError;
                    {
                        // IndexOf finds the first matching position, so duplicate items share one
                        // slot.
                        int readItemIndex = itemsToRead.IndexOf(readItem);
                        if (readItemIndex < values.Length)
                        {
                            values[readItemIndex] = valueResult;
                        }
                    }
                }

                //Sort the items
                Dictionary<string, List<string>> CommandsToItemMappings = new Dictionary<string, List<string>>();
                foreach (String itemName in itemsToRead.Select(x => x.Name))
                {
                    //To pass the service generic read parameter name and get the corresponding Hart Get Request object for that parameter from CFG file
                    HartParamInfo param = _configuration.GetReadCommandNameForItem(itemName);
                    if ((param == null) || String.IsNullOrEmpty(param.CommandName))
                    {
                        log.Error("Item not available " + itemName);
                        continue;
                    }

                    if (CommandsToItemMappings.ContainsKey(param.CommandName))
                    {
                        if (!CommandsToItemMappings[param.CommandName].Contains(itemName))
                        {
                            CommandsToItemMappings[param.CommandName].Add(itemName);
                        }
                    }
                    else
                    {
                        List<String> paramList = new List<string>();
                        paramList.Add(itemName);
                        CommandsToItemMappings.Add(param.CommandName, paramList);
                    }
                }
                
                int totalItems = 0;
                foreach (String commndName in CommandsToItemMappings.Keys)
                {
                    // Stops sending commands if the configuration is missing.
                    if (null == _configuration)
                    {
                        break;
                    }
                    HartCommand command = _configuration.GetCommandByName(commndName);
                    if (command != null)
                    {                     
                        ItemCollection requestParams = new ItemCollection();
                        foreach (String itemName in CommandsToItemMappings[commndName])
                        {
                            Item item = new Item();
                            item.Name = itemName;
                            requestParams.Add(item);
                        }
                        ItemValueResultCollection responseVales;
                        // The command's diagnostics stay in this local; the caller's
                        // diagnosticInfos array is not written.
                        DiagnosticInfoCollection diagnosticInfo = null;

                        result = command.Read(context, requestParams, out responseVales, out diagnosticInfo);

                        if (responseVales != null)
                        {
                            foreach (ItemValueResult responseValue in responseVales)
                            {
                                // Maps a response back to the position of its name in the request,
                                // ignoring names that are not there or fall outside the array.
                                int responseValueIndex = itemsToRead.IndexOf(responseValue.Name);
                                if ((responseValueIndex >= 0) && (responseValueIndex < values.Length))
                                {
                                    totalItems++;
                                    // Puts the command's own result object in the slot in place of
                                    // the pre-filled one, rather than copying fields.
                                    values[responseValueIndex] = responseValue;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Read Error" + ex);
                result = StatusCode.Bad;
            }
            // The scan stops at the first null or non-Good slot, so only that one status is
            // reported.
            foreach (ItemValueResult value in values)
            {
                if(value == null)
                {
                    result = StatusCode.BadConfigurationError;
                    break;
                }
                if ((value!= null) && (value.StatusCode != StatusCode.Good))
                {
                    result = value.StatusCode;
                    break;
                }

            }
            return result;
        }


        /// <summary>
        /// The per-address array form is not supported and always throws.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ItemResult[] results, DiagnosticInfo[] diagnosticInfos, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Array write. Slots start Bad by position, and items are grouped by write command. Any
        /// unmapped item returns Bad before any write. For most device type codes each group is
        /// written in one call. When the identity's device type code is 12, items are written one
        /// at a time, each followed by a write of eeprom_select through the C39_EEpromControl
        /// command. Statuses are then copied back by position.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ItemResult[] results, DiagnosticInfo[] diagnosticInfos)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");
            StatusCode result = StatusCode.Good;

            //First adding in the results response output collection that is implemented in this method all the request parameters
            foreach (ItemValue itemSent in itemsToWrite)
            {
                // Items beyond the array length get no slot and are not reported.
                int itemSentIndex = itemsToWrite.IndexOf(itemSent);

                if (itemSentIndex < results.Length)
                {
                    ItemResult valueResult = new ItemResult();
                    valueResult.Name = itemSent.Name;
                    valueResult.StatusCode = (StatusCode)StatusCode.Bad;
                    results[itemSentIndex] = valueResult;
                }

            }
            //Sorting out list of items to Commands from CFG file
            Dictionary<string, List<string>> CommandsToItemMappings = new Dictionary<string, List<string>>();
            try
            {
                //Sort the items
                foreach (String itemName in itemsToWrite.Select(x => x.Name))
                {
                    //To pass the service generic read parameter name and get the corresponding Hart Get Request object for that parameter from CFG file
                    HartParamInfo param = _configuration.GetWriteCommandNameForItem(itemName);
                    if(param == null)
                    {
                        log.Error("Write HartParamInfo is NULL for item " + itemName);
                        return StatusCode.Bad;
                    }
                    if (CommandsToItemMappings.ContainsKey(param.CommandName))
                    {
                        if (!CommandsToItemMappings[param.CommandName].Contains(itemName))
                        {
                            CommandsToItemMappings[param.CommandName].Add(itemName);
                        }
                    }
                    else
                    {
                        List<String> paramList = new List<string>();
                        paramList.Add(itemName);
                        CommandsToItemMappings.Add(param.CommandName, paramList);
                    }
                }
                                
                foreach (String commndName in CommandsToItemMappings.Keys)
                {
                    HartCommand command = _configuration.GetCommandByName(commndName);
                    if (command != null)
                    {
                        ItemValueCollection requestParams = new ItemValueCollection();
                        foreach (String itemName in CommandsToItemMappings[commndName])
                        {
                            requestParams.Add(itemsToWrite[itemName]);
                        }
                        ItemResultCollection responseVales = null;
                        DiagnosticInfoCollection diagnosticInfo = null;
                        ItemResultCollection testResponse = new ItemResultCollection();
                        // The branch is chosen by the identity's device type code alone; only the
                        // per-item branch below adds the eeprom_select follow-up writes.
                        if (Identity.DeviceTypeCode != 12)
                        {
                            result = command.Write(context, requestParams, out responseVales, out diagnosticInfo);
                        }
                        else
                        {
                            // One eeprom_select value of 0 is built once and reused for every
                            // follow-up write in this group.
                            object value = 0;
                            ItemValue itemValue = new ItemValue("eeprom_select", value);
                            foreach (ItemValue param in requestParams)
                            {
                                ItemResult testResp;
                                ItemResult tempResult;
                                DiagnosticInfo diag;
                                // Each single-item result is kept in testResponse so its status
                                // can be mapped back to the caller's array below.
                                result = command.Write(context, param, out testResp, out diag);
                                testResponse.Add(testResp);
                                // The follow-up write is sent only when the item write did not
                                // report an error.
                                if (!StatusCode.IsError(result))
                                {
                                    // A missing eeprom_select write mapping stops the call with
                                    // Bad after earlier items in the group may already have been
                                    // written.
                                    HartParamInfo paramInfo = _configuration.GetWriteCommandNameForItem("eeprom_select");
                                    if (paramInfo == null)
                                    {
                                        // If item does not exists in the config, return result with status bad
                                        log.Error("Write HartParamInfo is NULL for item " + "eeprom_select");
                                        return StatusCode.Bad;
                                    }
                            
                                    HartCommand commandWRFlag = _configuration.GetCommandByName("C39_EEpromControl");
                                    // No follow-up write is sent when the item itself is
                                    // eeprom_select. Otherwise result takes the follow-up write's
                                    // status.
                                    if (command != null && param.Name != "eeprom_select")
                                        result = commandWRFlag.Write(context, itemValue, out tempResult, out diag);
                                }
                            }
                        }

                        //To Update the result status in case of success Good and Bad for failure
                        if (responseVales != null)
                        {
                            // Filled only in the grouped branch; only requested names inside the
                            // array bounds are updated.
                            foreach (ItemResult responseValue in responseVales.Where(x => itemsToWrite.Contains(x.Name)))
                            {
                                 ItemValue itemSent = itemsToWrite[responseValue.Name];
                                 int itemSentIndex = itemsToWrite.IndexOf(itemSent);
                                 if (itemSentIndex != -1 && itemSentIndex < results.Length)
                                 {
                                     results[itemSentIndex].StatusCode = responseValue.StatusCode;
                                 }
                            }
                        }
                        // Filled only in the per-item branch, so at most one of these two mapping
                        // blocks has entries for a given command.
                        if ((testResponse != null) && (testResponse.Count > 0))
                        {
                            foreach (ItemResult responseValue in testResponse.Where(x => itemsToWrite.Contains(x.Name)))
                            {
                                ItemValue itemSent = itemsToWrite[responseValue.Name];
                                int itemSentIndex = itemsToWrite.IndexOf(itemSent);
                                if (itemSentIndex != -1 && itemSentIndex < results.Length)
                                {
                                    results[itemSentIndex].StatusCode = responseValue.StatusCode;
                                }
                            }
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Write Error " + ex);
                result = StatusCode.Bad;
            }
            // The first null slot, which appears when the array is longer than itemsToWrite, sets
            // the literal code. Otherwise the first non-Good slot becomes the result.
            foreach (ItemResult resultItemResult in results)
            {
                if (resultItemResult == null)
                {
                    result.Code = 0x803B0000u;
                    break;
                }
                if (resultItemResult != null && (resultItemResult.StatusCode != StatusCode.Good))
                {
                    result = resultItemResult.StatusCode;
                    break;
                }
                
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Updates the identity when a connection setting differs from the stored one. ADDRESS is
        /// applied through the Address property and also into the identity's ADDRESS entry.
        /// BAUDRATE, PARITY and STOP_BITS are copied only when both property sets and the identity
        /// hold the key and the values differ. The comparisons run against the current
        /// ConnectionProperties before the base call.
        /// </summary>
        public override void SetConnectionParameters(NamedProperties properties)
        {
            //Resetting HART address in identity with the updated instance level address
            if ((properties.ContainsKey("ADDRESS") && ConnectionProperties.ContainsKey("ADDRESS"))
                    && (properties["ADDRESS"] != ConnectionProperties["ADDRESS"]))
            {
                // The new address is parsed with Convert.ToInt32 and written into
                // Identity.Address.
                this.Address = Convert.ToInt32(properties["ADDRESS"]);
                if ((Identity.ContainsKey("ADDRESS"))
                    && (Identity["ADDRESS"] != properties["ADDRESS"]))
                {
                    Identity["ADDRESS"] = properties["ADDRESS"];
                }
            }

            if ((properties.ContainsKey("BAUDRATE") && ConnectionProperties.ContainsKey("BAUDRATE"))
                    && (properties["BAUDRATE"] != ConnectionProperties["BAUDRATE"])
                    && (Identity.ContainsKey("BAUDRATE"))
                    && (Identity["BAUDRATE"] != properties["BAUDRATE"]))
            {
                Identity["BAUDRATE"] = properties["BAUDRATE"];
            }

            if ((properties.ContainsKey("PARITY") && ConnectionProperties.ContainsKey("PARITY"))
                    && (properties["PARITY"] != ConnectionProperties["PARITY"])
                    && (Identity.ContainsKey("PARITY"))
                    && (Identity["PARITY"] != properties["PARITY"]))
            {
                Identity["PARITY"] = properties["PARITY"];
            }

            if ((properties.ContainsKey("STOP_BITS") && ConnectionProperties.ContainsKey("STOP_BITS"))
                                    && (properties["STOP_BITS"] != ConnectionProperties["STOP_BITS"])
                                    && (Identity.ContainsKey("STOP_BITS"))
                                    && (Identity["STOP_BITS"] != properties["STOP_BITS"]))
            {
                Identity["STOP_BITS"] = properties["STOP_BITS"];
            }


            base.SetConnectionParameters(properties);
        }
        /// <summary>
        /// Set in both constructors and cleared in Dispose.
        /// </summary>
        public FloatingPointByteorderSettings FloatingPointByteorderSettings { get; set; }

        public DoubleFloatingPointByteorderSettings DoubleFloatingPointByteorderSettings { get; set; }

        

        #region IDisposable Members
        /// <summary>
        /// Clears the cache and disposes the configuration objects and result collection this class
        /// holds, then defers to the base. The channel is released only through Disconnect.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                if (_IndexItemValueCache != null)
                {
                    _IndexItemValueCache.Clear();
                    _IndexItemValueCache = null;
                }

                if (ReadonLoadValueResultCollection != null)
                {
                    ReadonLoadValueResultCollection.Dispose();
                    ReadonLoadValueResultCollection = null;
                }

                if (_configuration != null)
                {
                    _configuration.Dispose();
                    _configuration = null;
                }

                if (_ModbusConfiguration != null)
                {
                    _ModbusConfiguration.Dispose();
                    _ModbusConfiguration = null;
                }

                if (FloatingPointByteorderSettings != null)
                    FloatingPointByteorderSettings = null;

                if (DoubleFloatingPointByteorderSettings != null)
                    DoubleFloatingPointByteorderSettings = null;
            }

            base.Dispose(disposing);
        }        
        #endregion

       #region IDataSource Members
        /// <summary>
        /// The explicit IDataSource members below all forward to the matching base-class members.
        /// </summary>
        string IDataSource.DeviceID
        {
            get
            {
                return base.DeviceID;
            }
            set
            {
                base.DeviceID = value;
            }
        }
        DeviceIdentity IDataSource.Identity
        {
            get
            {
                return base.Identity;
            }
            set
            {
                base.Identity = value;
            }
        }
        IConfiguration IDataSource.DeviceConfiguration
        {
            get { return base.DeviceConfiguration; }
        }
        bool IDataSource.isManualDisconnect
        {
            get
            {
                return base.isManualDisconnect;
            }
            set
            {
                base.isManualDisconnect = value;
            }
        }
        NamedProperties IDataSource.ConnectionProperties
        {
            get
            {
                return base.ConnectionProperties;
            }
            set
            {
                base.ConnectionProperties = value;
            }
        }
        #endregion IDataSource Members       
    }
}
