/*
 * Builds a HART command catalogue from a loaded configuration file and answers lookups against it.
 * Initialize loads the file, then walks every element of the command section through
 * AddCommandTag. That call turns request and reply sections into parameter tag collections and
 * records, for each parameter name, which commands can write or read it, together with a priority.
 * After all commands are added, SortCommandByPriority copies those per-parameter lists into sorted
 * dictionaries. GetReadCommandNameForItem and GetWriteCommandNameForItem return the first entry of
 * those sorted lists, and GetCommandByName builds a runnable command object through a small
 * container.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ReadOnlyObservableConfigurationElementCollection = ProLink.Core.Configuration.ReadOnlyObservableConfigurationElementCollection;

namespace ProLink.DA.HART
{
    public class HartConfiguration : Core.Configuration.Configuration
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds every command definition added through AddCommandTag, keyed so that
        /// RemoveCommandTag and GetCommandByName can find it by command name.
        /// </summary>
        private HartCommandTagCollection _commandTagCollection = new HartCommandTagCollection();
        /// <summary>
        /// Must hold a HartDataSource before GetCommandByName is called, because that method reads
        /// its Channel.
        /// </summary>
        private IDataSource _DataSource;
        private HartDataItemTagCollection _dataItemTagCollection = new HartDataItemTagCollection();
        private readonly string _configPath;
        /// <summary>
        /// Maps a parameter name to every command whose reply can read it, in the order the
        /// commands were added; filled only while commands are added.
        /// </summary>
        private readonly HartCommandDictionary _readCommandDictionary =
            new HartCommandDictionary();
        /// <summary>
        /// Maps a parameter name to every command whose request or extension request carries it, in
        /// the order the commands were added.
        /// </summary>
        private readonly HartCommandDictionary _writeCommandDictionary =
            new HartCommandDictionary();
        /// <summary>
        /// Sorted copies of the read map, built once by SortCommandByPriority; lookups read only
        /// these, so a name added to the unsorted map afterwards is not found.
        /// </summary>
        private readonly HartCommandDictionary _ModifiedReadCommandDictionary =
            new HartCommandDictionary();
        /// <summary>
        /// Sorted copy of the write map, filled and queried in the same way as the read copy.
        /// </summary>
        private readonly HartCommandDictionary _ModifiedWriteCommandDictionary =
            new HartCommandDictionary();
        /// <summary>
        /// Initializes a new instance of the <see cref="HartConfiguration"/> class.
        /// </summary>
        public HartConfiguration(string configPath)
        {
            // Only stored here; the file is read later, when Initialize calls Load.
            _configPath = configPath;
        }

        /// <summary>
        /// Get the command Tag collection in configuration
        /// </summary>
        public HartCommandTagCollection CommandTagCollection
        {
            get { return _commandTagCollection; }
            set { _commandTagCollection = value; }
        }

        public HartDataItemTagCollection DataItemTagCollection
        {
            get { return _dataItemTagCollection; }
            set { _dataItemTagCollection = value; }
        }

        /// <summary>
        /// Adds the write param command map.
        /// </summary>
        /// <param name="paramName">Name of the param.</param>
        /// <param name="paramInfo">The param info.</param>
        private void AddWriteParamCommandMap(
            string paramName,
            HartParamInfo paramInfo)
        {
            // Both arguments are checked before the dictionary is touched, so an empty name never
            // becomes a key.
            paramName.StringNotNullOrEmpty("paramName");
            paramInfo.ArgumentNotNull("paramInfo");

            // The first command seen for a name creates its list; later commands append, so one
            // parameter can be writable through several commands.
            if (!_writeCommandDictionary.ContainsKey(paramName))
            {
                _writeCommandDictionary[paramName] = new List<HartParamInfo>();
            }
            _writeCommandDictionary[paramName].Add(paramInfo);
        }

        /// <summary>
        /// Adds the parameter command map.
        /// </summary>
        /// <param name="paramName">Name of the param.</param>
        /// <param name="paramInfo">The param info.</param>
        private void AddReadParamCommandMap(
            string paramName,
            HartParamInfo paramInfo)
        {
            paramName.StringNotNullOrEmpty("paramName");
            paramInfo.ArgumentNotNull("paramInfo");

            // Same first-use list creation as the write map; duplicates are kept, so a name listed
            // twice in one reply appears twice.
            if (!_readCommandDictionary.ContainsKey(paramName))
            {
                _readCommandDictionary[paramName] = new List<HartParamInfo>();
            }
            _readCommandDictionary[paramName].Add(paramInfo);
        }

        /// <summary>
        /// Runs once per Initialize, after all commands are added, because the sorted dictionaries
        /// are snapshots of the unsorted ones at that moment.
        /// </summary>
        private void SortCommandByPriority()
        {
            // One sorter instance is reused for every list; each list is copied to an array first
            // so the unsorted maps keep their insertion order.
            ComparisionSorter sorter = new ComparisionSorter();

            try
            {
                // Sort the read commands by the priority regarding to items in each command.
                foreach (
                    string itemName in _readCommandDictionary.Keys)
                {
                    HartParamInfo[] arrayOfParams = _readCommandDictionary[itemName].ToArray();
                    // Sorts the whole array, from index 0 with the element count passed as the end
                    // bound, using HartParamInfoComparer to order entries by their priority.
                    sorter.QuickSort(ref arrayOfParams, 0,
                                     arrayOfParams.Count(),
                                     new HartParamInfoComparer());

                    // The sorted array becomes a new list under the same name, so index 0 of this
                    // list is what GetReadCommandNameForItem returns.
                    _ModifiedReadCommandDictionary.Add(itemName, arrayOfParams.ToList());
                }

                // Sort the write commands by the priority
                foreach (
                    string itemName in _writeCommandDictionary.Keys)
                {
                    HartParamInfo[] arrayOfParams = _writeCommandDictionary[itemName].ToArray();
                    sorter.QuickSort(ref arrayOfParams, 0,
                                     arrayOfParams.Count(),
                                     new HartParamInfoComparer());

                    _ModifiedWriteCommandDictionary.Add(itemName, arrayOfParams.ToList());
                }
            }
            catch (System.Exception ex)
            {
                log.Debug("Exception caught in HartConfiguration::SortCommandByPriority", ex);
            }
        }

        /// <summary>
        /// Adds the command tag.
        /// </summary>
        /// <param name="cmdItemTag">The elementdefintion.</param>
        public void AddCommandTag(IConfigurationElement cmdItemTag)
        {
            // The element must also be a HartCommandDefinition; any other type makes the cast
            // below throw InvalidCastException.
            cmdItemTag.ArgumentNotNull("IConfigurationElement");

            HartCommandDefinition commandInfo = (HartCommandDefinition)cmdItemTag;

            // Each optional section is looked up by its element name and skipped when it is absent
            // or of another type.
            HartRequestDefinition requestDefinition = cmdItemTag.GetElement("Request") as HartRequestDefinition;
            if (requestDefinition != null)
            {
                // Every section gets its own HartCommandInfo, so the read-only flag set for reply
                // sections never leaks into the request sections.
                HartCommandInfo currentCommand = new HartCommandInfo(commandInfo.Name);
                // Every request parameter is registered as writable through this command, whatever
                // the command's Access value.
                commandInfo.Request = AddWriteParameterTagCollection(requestDefinition.Children, currentCommand);
            }

            HartExtensionRequestDefinition extensionRequestDefinition =
                cmdItemTag.GetElement("ExtensionRequest") as HartExtensionRequestDefinition;
            if (extensionRequestDefinition != null)
            {
                HartCommandInfo currentCommand = new HartCommandInfo(commandInfo.Name);
                commandInfo.ExtendedRequest =
                    AddWriteParameterTagCollection(extensionRequestDefinition.Children, currentCommand);
            }

            HartReplyDefinition replyDefinition =
                cmdItemTag.GetElement("Reply") as HartReplyDefinition;

            if (replyDefinition != null)
            {
                HartCommandInfo currentCommand = new HartCommandInfo(commandInfo.Name);
                // Only a command whose Access is exactly "ReadWrite" counts as not read-only; for
                // such a command the reply parameters are parsed but not registered as read
                // routes.
                currentCommand.IsReadOnly = IsReadOnly(commandInfo.Access);
                commandInfo.Reply = AddReadParameterTagCollection(replyDefinition.Children, currentCommand);
            }

            HartExtensionReplyDefinition extensionReplyDefinition =
                cmdItemTag.GetElement("ExtensionReply") as HartExtensionReplyDefinition;

            if (extensionReplyDefinition != null)
            {
                HartCommandInfo currentCommand = new HartCommandInfo(commandInfo.Name);
                currentCommand.IsReadOnly = IsReadOnly(commandInfo.Access);
                commandInfo.ExtendedReply = AddReadParameterTagCollection(extensionReplyDefinition.Children,
                                                                          currentCommand);
            }

            HartStatusDefinition statusDefinition =
                cmdItemTag.GetElement("Status") as HartStatusDefinition;

            if (statusDefinition != null)
            {
                // Status children are indexed by HART error code so a reply's status can be
                // matched to its error definition.
                foreach (ConfigurationElement child in statusDefinition.Children.OfType<ConfigurationElement>())
                {
                    HartCommandErrorDefinition temp = child as HartCommandErrorDefinition;
                    try
                    {
                        // A child that is not a HartCommandErrorDefinition leaves temp null and
                        // throws here; this and any other failure from the Add is logged and that
                        // child skipped, while the rest of the status section is still processed.
                        commandInfo.CommandStatus.Add(temp.HartErrorCode, temp);
                    }
                    catch (System.Exception ex)
                    {
                        log.Error("Error while processing HartStatus in configuration.", ex);
                    }
                }
            }
            // The command is stored only after all its sections are processed, so its Request,
            // Reply and status entries are already filled in.
            _commandTagCollection.Add(commandInfo);
        }

        /// <summary>
        /// The comparison is exact and case-sensitive: "ReadWrite" gives false; "Read", "Write",
        /// "readwrite" or null all give true.
        /// </summary>
        private bool IsReadOnly(string accessType)
        {
            bool IsReadonly = true;
            if (accessType == "ReadWrite")
            {
                IsReadonly = false;
            }
            return IsReadonly;
        }

        /// <summary>
        /// Adds the parameter tag collection.
        /// </summary>
        /// <param name="elementCollection">The element collection.</param>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        private HartParameterTagCollection AddReadParameterTagCollection(
            ReadOnlyObservableConfigurationElementCollection elementCollection,
            HartCommandInfo command)
        {
            command.ArgumentNotNull("command");

            HartParameterTagCollection collection = new HartParameterTagCollection();
            foreach (var element in elementCollection.OfType<ConfigurationElement>())
            {
                ElementDefinition tDefinition = element as ElementDefinition;

                // Groups nest to any depth, since each level calls this method again on its own
                // children.
                if (tDefinition != null && tDefinition.TypeOf == "ParameterGroup")
                {
                    foreach (HartParameterTag param in AddReadParameterTagCollection(tDefinition.Children, command))
                    {

                        collection.Add(param);
                    }
                }
            }
            foreach (var element in elementCollection.OfType<ConfigurationElement>())
            {
                ElementDefinition tDefinition = element as ElementDefinition;

                // This second pass takes every element that is not a group; elements that are
                // neither groups nor HartParamDefinition are ignored.
                if (tDefinition == null || !(tDefinition.TypeOf == "ParameterGroup"))
                {
                    HartParamDefinition tParam = element as HartParamDefinition;

                    if (tParam != null)
                    {
                        HartParamInfo paramInfo = new HartParamInfo();
                        paramInfo.CommandName = command.CommandName;
                        int tPriority = 0;
                        // The priority goes through its string form; a value that does not parse
                        // as an integer leaves tPriority at 0, as TryParse sets its output to 0 on
                        // failure.
                        Int32.TryParse(tParam.Priority.ToString(), out tPriority);
                        paramInfo.Priority = tPriority;

                        // Read routes are recorded only for read-only commands, so
                        // GetReadCommandNameForItem never points at a ReadWrite command's reply.
                        if (command.IsReadOnly)
                        {
                            AddReadParamCommandMap(tParam.Name, paramInfo);
                        }
                        HartParameterTag parameterData = new HartParameterTag();
                        parameterData.Name = tParam.Name;
                        // Length and Index are converted only when present, so an absent value
                        // leaves the tag's default instead of failing the conversion.
                        if (tParam.Length != null)
                        {
                            parameterData.Length = Convert.ToInt32(tParam.Length);
                        }
                        parameterData.DataType = tParam.DataType;
                        parameterData.Value = tParam.Value;
                        parameterData.Group = tParam.Group;
                        parameterData.IsHART7Index = tParam.IsHART7Index;


                        if (tParam.Index != null)
                        {
                            parameterData.Index = Convert.ToInt32(tParam.Index);
                        }

                        collection.Add(parameterData);
                    }
                }
            }
            return collection;
        }

        /// <summary>
        /// Adds the parameter tag collection.
        /// </summary>
        /// <param name="elementCollection">The element collection.</param>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        private HartParameterTagCollection AddWriteParameterTagCollection(
            ReadOnlyObservableConfigurationElementCollection elementCollection,
            HartCommandInfo command)
        {
            command.ArgumentNotNull("HartCommandInfo");

            HartParameterTagCollection collection = new HartParameterTagCollection();

            foreach (var element in elementCollection.OfType<ConfigurationElement>())
            {
                {
                    HartParamDefinition tParam = element as HartParamDefinition;

                    if (tParam != null)
                    {
                        HartParamInfo paramInfo = new HartParamInfo();
                        paramInfo.CommandName = command.CommandName;
                        // The info is added to the write map before its priority is set;
                        // HartParamInfo is a reference type, since the lookups can return null for
                        // it, so the map entry still receives the priority assigned below.
                        AddWriteParamCommandMap(tParam.Name, paramInfo);

                        HartParameterTag parameterData = new HartParameterTag();
                        parameterData.Name = tParam.Name;
                        if (tParam.Length != null)
                        {
                            parameterData.Length = Convert.ToInt32(tParam.Length);
                        }
                        int tPriority = 0;
                        Int32.TryParse(tParam.Priority.ToString(), out tPriority);
                        paramInfo.Priority = tPriority;
                        parameterData.DataType = tParam.DataType;
                        parameterData.Value = tParam.Value;
                        parameterData.Group = tParam.Group;
                        // Only write parameters copy IsCacheable and UseModbusOverHart; reply
                        // parameters leave them at their defaults.
                        parameterData.IsCacheable = tParam.IsCacheable;
                        parameterData.UseModbusOverHart = tParam.UseModbusOverHart;
                        parameterData.IsHART7Index = tParam.IsHART7Index;


                        if (tParam.Index != null)
                        {
                            parameterData.Index = Convert.ToInt32(tParam.Index);
                        }
                        collection.Add(parameterData);
                    }
                }
            }
            return collection;
        }


        /// <summary>
        /// Removes the command tag.
        /// </summary>
        /// <param name="commandName">Name of the command.</param>
        public void RemoveCommandTag(string commandName)
        {
            commandName.StringNotNullOrEmpty("commandName");

            // Removes only the definition; the read and write route maps still list this command
            // name for its parameters.
            _commandTagCollection.Remove(commandName);
        }


        /// <summary>
        /// Gets the data source.
        /// </summary>
        /// <value>The data source.</value>
        public IDataSource DataSource
        {
            get { return _DataSource; }
            set { _DataSource = value; }
        }

        /// <summary>
        /// Gets the type of the command.
        /// </summary>
        /// <param name="commandName">Name of the command.</param>
        /// <returns></returns>
        public Type GetCommandType(string commandName)
        {
            // Returns null when the name is not in the type section; the section named
            // "typeSection" must exist, otherwise the call on a null section throws.
            commandName.StringNotNullOrEmpty("commandName");
            Type type = null;

            Section section = GetSection("typeSection") as Section;

            if (section.ContainsElement(commandName))
            {
                // The element must be a TypeDefinition; the command's concrete class comes from
                // its ObjectType.
                type = (section.GetElement(commandName) as TypeDefinition).ObjectType;
            }
            return type;
        }

        /// <summary>
        /// Gets the command by name.
        /// </summary>
        /// <param name="commandName">Name of the command.</param>
        /// <returns></returns>
        public HartCommand GetCommandByName(string commandName)
        {
            commandName.StringNotNullOrEmpty("commandName");
            HartCommand command = null;

            if (_commandTagCollection.Contains(commandName))
            {
                HartCommandDefinition tag = _commandTagCollection[commandName];
                var ioc = new InversionOfControl.CompactContainer();

                // The data source, definition, configuration and channel are registered under
                // fixed names so the resolved command can receive them from the container.
                ioc.AddComponentInstance("dataSource", typeof(ProLink.Core.IDataSource), _DataSource);
                ioc.AddComponentInstance("tag", typeof(HartCommandDefinition), tag);
                ioc.AddComponentInstance("config", typeof(HartConfiguration), this);

                // A data source that is not a HartDataSource leaves hds null, and reading its
                // Channel then throws.
                HartDataSource hds = _DataSource as HartDataSource;
                ioc.AddComponentInstance("channel", typeof(ProLink.Core.IChannel), hds.Channel);
                // The definition's Value, not its Name, is the key looked up in the type section
                // to pick the concrete command class.
                Type type = GetCommandType(tag.Value);
                ioc.AddComponent("command", typeof(HartCommand), type);
                command = ioc.Resolve<HartCommand>();
            }
            return command;
        }

        /// <summary>
        /// Returns the first command in the sorted list for the parameter, or null when the name
        /// has no read route or the lists were never built by Initialize.
        /// </summary>
        public HartParamInfo GetReadCommandNameForItem(string itemName)
        {
            itemName.StringNotNullOrEmpty("itemName");

            if (_ModifiedReadCommandDictionary.ContainsKey(itemName) &&
                _ModifiedReadCommandDictionary[itemName].Count > 0)
            {
                return _ModifiedReadCommandDictionary[itemName][0];
            }
            return null;
        }

        /// <summary>
        /// Write counterpart of the read lookup; every parameter found in any request or extension
        /// request can have an entry here.
        /// </summary>
        public HartParamInfo GetWriteCommandNameForItem(string itemName)
        {
            itemName.StringNotNullOrEmpty("itemName");

            if (_ModifiedWriteCommandDictionary.ContainsKey(itemName)
                && _ModifiedWriteCommandDictionary[itemName].Count > 0)
            {
                return _ModifiedWriteCommandDictionary[itemName][0];
            }
            return null;
        }

        /// <summary>
        /// Gets the type of the frame.
        /// </summary>
        /// <param name="frame">The frame.</param>
        /// <returns></returns>
        public HartFrameType GetFrameType(string frame)
        {
            // Only the exact string "Long" selects the long frame; any other non-empty value,
            // including "long", falls back to Short.
            frame.StringNotNullOrEmpty("frame");
            HartFrameType type = HartFrameType.Short;
            if (frame == "Long")
            {
                type = HartFrameType.Long;
            }
            return type;
        }

        /// <summary>
        /// Gets the type of the access.
        /// </summary>
        /// <param name="accessType">Type of the access.</param>
        /// <returns></returns>
        public AccessType GetAccessType(string accessType)
        {
            accessType.StringNotNullOrEmpty("accessType");
            // Matching is exact and case-sensitive; an unknown value throws ArgumentException
            // instead of picking a default.
            switch (accessType)
            {
                case "Read":
                    return AccessType.Read;
                case "Write":
                    return AccessType.Write;
                case "ReadWrite":
                    return AccessType.ReadWrite;
                default:
                    throw new ArgumentException("accessType must be either of Read Write or ReadWrite", "accessType");
            }
        }

        /// <summary>
        /// Gets the type of the data source.
        /// </summary>
        /// <param name="dataSourceType">Type of the data source.</param>
        /// <returns></returns>
        public DataSourceType GetDataSourceType(string dataSourceType)
        {
            dataSourceType.StringNotNullOrEmpty("dataSourceType");
            // The same exact, case-sensitive matching as GetAccessType, with ArgumentException for
            // any other string.
            switch (dataSourceType)
            {
                case "Device":
                    return DataSourceType.Device;
                case "Static":
                    return DataSourceType.Static;
                case "Reserved":
                    return DataSourceType.Reserved;
                default:
                    throw new ArgumentException("dataSourceType must be either of Device or Static or Reserved",
                                                "dataSourceType");
            }
        }

        /// <summary>
        /// Initializes the configuration from the config path.
        /// </summary>
        public override void Initialize()
        {
            // The base setup runs first, then the include directory is added before Load so it is
            // already registered while the file is being read.
            base.Initialize();
            _IncludeDirectoryCollection.Add(ProLinkPath.GetAbsoultePath("\\Devices"));
            Load(_configPath);
            // Commands are built only after Load, because they come from the loaded command
            // section.
            InitializeHartCommand();
        }

        private void InitializeHartCommand()
        {
            // A file without a command section leaves every map empty, and all the item lookups
            // then return null.
            if (ContainsElement("commandSection"))
            {
                foreach (IConfigurationElement element in GetElement("commandSection").Children)
                {
                    AddCommandTag(element);
                }

                // Sorting waits until every command is added so that each parameter's list is
                // complete before it is copied.
                SortCommandByPriority();
            }
        }

        /// <summary>
        /// Get the DataItemDefinition, to check for if it is more or not.
        /// (critical vs normal)
        /// </summary>
        /// <param name="name">Name of thr data item.</param>
        public DataItemDefinition GetDataItemDefinition(string name)
        {
            // Returns null when the section is missing, when the element is not a
            // DataItemDefinition, or when the lookup throws; that exception is logged, not passed
            // on.
            name.StringNotNullOrEmpty("name");

            Section dataItemSection = GetSection("dataItemSection");
            DataItemDefinition itemDefinition = null;

            try
            {
                if (dataItemSection != null)
                {
                    itemDefinition = dataItemSection.GetElement(name) as DataItemDefinition;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            return itemDefinition;
        }

    }
}
