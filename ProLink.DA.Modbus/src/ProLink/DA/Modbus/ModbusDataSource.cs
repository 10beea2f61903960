/*
 * Implements a Modbus data source that turns named items into Modbus request frames, sends them
 * over a channel and converts the reply bytes into item values. Initialize must run first. It
 * opens the channel, loads the device configuration and fills four name-keyed maps (read handlers,
 * write handlers and the two converter directions) from configuration sections. Item-level Read
 * and Write look up each item's definition and pass groups of items to the handler named there.
 * The frame-level Read, Write and BulkDataExchange build messages, run them through the channel,
 * parse the replies and update the shared communication status, which in turn sets the retry count
 * of the next query.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ninject;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using Convert = System.Convert;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// One instance serves one device. It holds one channel, one configuration, and the handler and
    /// converter maps. The ModbusItemCollection reads split items by location type and address into
    /// groups before framing. Per-call grouping state lives in locals, so between calls only the
    /// communication status, the file-transfer flag, the data cache and the maps persist.
    /// </summary>
    public class ModbusDataSource : DataSource, IModbusDataSource, IDataSource, IDisposable
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set by Initialize from ChannelFactory and released by Disconnect. Every frame exchange
        /// in this class calls ExecuteQuerySync on it, so it must be non-null before any Read,
        /// Write or BulkDataExchange at frame level.
        /// </summary>
        protected IChannel _Channel;
        /// <summary>
        /// The message builders turn a ModbusFrame into the bytes queued on the channel. Read
        /// frames go through the read builder and write frames through the write builder;
        /// BulkDataExchange picks one of them per request from its IOType. A single parser decodes
        /// every reply, whether it answers a read or a write.
        /// </summary>
        private readonly IModbusMessageBuilder m_ReadMessageBuilder = new ModbusReadRequestMessageBuilder();
        private readonly IModbusMessageBuilder m_WriteMessageBuilder = new ModbusWriteRequestMessageBuilder();
        private readonly IModbusMessageParser m_MessageParser = new ModbusResponseMessageParser();
        /// <summary>
        /// While this is true, SetCommunicationStatus stores a NotConnected report as Connected. It
        /// is set from outside through the _IsFileTransferInProgress property.
        /// </summary>
        private bool IsFileTransferInProgress = false;
        /// <summary>
        /// Initialize replaces this with a fresh ModbusDeviceConfiguration, whatever a constructor
        /// stored. It supplies item definitions by name and by address plus location type. It also
        /// supplies the sections that name the handler and converter types to create.
        /// </summary>
        private IModbusDeviceConfiguration _Configuration;
        /// <summary>
        /// The handler and converter maps are keyed by the Name of each ElementTypeDefinition in
        /// the matching configuration section. Registration uses the indexer, so a second
        /// definition with the same name replaces the first rather than failing.
        /// </summary>
        private Dictionary<string, IReadHandler> m_ReadHandlerDictionay = new Dictionary<string, IReadHandler>();
        private Dictionary<string, IWriteHandler> m_WriteHandlerDictionay = new Dictionary<string, IWriteHandler>();
        private Dictionary<string, IHostToDeviceConverter> m_HostToDeviceConvertorDictionay = new Dictionary<string, IHostToDeviceConverter>();
        /// <summary>
        /// The read paths look up a converter here by the DeviceToHostConverter name stored on each
        /// item definition. The dynamic-datatype path looks one up by a DataType read from
        /// configuration.
        /// </summary>
        private readonly Dictionary<string, IDeviceToHostConverter> m_DeviceToHostConvertorDictionay = new Dictionary<string, IDeviceToHostConverter>();
        public ItemValueResultCollection ReadonLoadValueResultCollection { get; set; }

        /// <summary>
        /// Gets the channel for the OPC device
        /// </summary>
        /// <value>
        /// The channel.
        /// </value>
        public IChannel Channel
        {
            get
            {
                return _Channel;
            }
        }

        /// <summary>
        /// Gets or sets the configuration path.
        /// </summary>
        /// <value>
        /// The configuration path.
        /// </value>
        public string ConfigurationPath { get; set; }


        /// <summary>
        /// Checks whether is file transfer is in progress
        /// </summary>
        public bool _IsFileTransferInProgress
        {
            get { return IsFileTransferInProgress; }
            set
            {
                IsFileTransferInProgress = value;
            }
        }


        /// <summary>
        /// Gets the read message builder.
        /// </summary>
        /// <value>The read message builder.</value>
        public IModbusMessageBuilder ReadMessageBuilder
        {
            get { return m_ReadMessageBuilder; }
        }

        /// <summary>
        /// Gets the write message builder.
        /// </summary>
        /// <value>The write message builder.</value>
        public IModbusMessageBuilder WriteMessageBuilder
        {
            get { return m_WriteMessageBuilder; }
        }

        /// <summary>
        /// Gets the Modbus read request frame builder.
        /// </summary>
        /// <value>The Modbus read request frame builder.</value>
        public IModbusReadRequestFrameBuilder ModbusReadRequestFrameBuilder
        {
            // Null until Initialize creates the read frame builder, and the same holds for the
            // write frame builder below.
            get { return m_ReadFrameBuilder; }
        }

        /// <summary>
        /// Gets the Modbus write request frame builder.
        /// </summary>
        /// <value>The Modbus write request frame builder.</value>
        public IModbusWriteRequestFrameBuilder ModbusWriteRequestFrameBuilder
        {
            get { return m_WriteFrameBuilder; }
        }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>The address.</value>
        public int Address
        {
            // Identity.Address is converted on every access, so a change made by
            // SetConnectionParameters takes effect on the next frame built. Several callers cast
            // the result to short before passing it to a frame builder.
            get { return Convert.ToInt32(Identity.Address); }
            set
            {
                // Writes the integer back into the identity, which is also what the getter
                // converts on the next read.
                Identity.Address = value;
            }
        }

        /// <summary>
        /// Initialize assigns new default instances to both settings objects, so values set on them
        /// before Initialize do not survive it.
        /// </summary>
        public FloatingPointByteorderSettings FloatingPointByteorderSettings { get; set; }
        public DoubleFloatingPointByteorderSettings DoubleFloatingPointByteorderSettings { get; set; }

        /// <summary>
        /// Gets or sets the maximum length of the buffer.
        /// </summary>
        /// <value>The maximum length of the buffer.</value>
        public short MaxBufferLength
        {
            // The getter and setter expose the grouping limit. The collection reads compare it
            // against the running sum of item Length in a group. A group closes as soon as the
            // next item would push the sum past this value, so several frames may be sent for one
            // contiguous block.
            get
            {
                return _MaxBufferLength;
            }
            set
            {
                _MaxBufferLength = value;
            }
        }

        /// <summary>
        /// Created in Initialize with this data source as its argument. BuildFrame is called with
        /// an address and either one ModbusItem or a whole ModbusItemCollection, depending on the
        /// read overload.
        /// </summary>
        private IModbusReadRequestFrameBuilder m_ReadFrameBuilder;

        private IModbusWriteRequestFrameBuilder m_WriteFrameBuilder;

        /// <summary>
        /// Default limit, in bytes, on how much item data one grouped read may span. Initialize
        /// overwrites it from the BufferMaxLength connection property when one is given.
        /// </summary>
        private short _MaxBufferLength = 246;

        /// <summary>
        /// Name-keyed values stored by SetDatatoCache and read by GetDataFromCache. Storing under
        /// an existing name overwrites the earlier value.
        /// </summary>
        private readonly Dictionary<string, object> _DataCacheDictinary = new Dictionary<string, object>();

        /// <summary>
        /// Guard rejects a null configuration or identity before anything is logged or stored. The
        /// as-cast keeps the configuration only when it is a ModbusDeviceConfiguration and leaves
        /// the field null otherwise. Initialize replaces it in either case. This constructor opens
        /// no channel; Initialize still has to run.
        /// </summary>
        public ModbusDataSource(IModbusDeviceConfiguration modbusDeviceConfiguration, DeviceIdentity deviceIdentifier)
        {
            Guard.ArgumentNotNull(modbusDeviceConfiguration, "modbusDeviceConfiguration");
            Guard.ArgumentNotNull(deviceIdentifier, "deviceIdentifier");
            log.Info("Data Source created for " + deviceIdentifier);
            Identity = deviceIdentifier;
            _Configuration = (modbusDeviceConfiguration as ModbusDeviceConfiguration);
        }
        /// <summary>
        /// Leaves ConnectionProperties, Identity and ConfigurationPath unset. Initialize reads
        /// ConnectionProperties and ConfigurationPath, so a caller using this constructor must
        /// assign them first, for example through the IModbusDataSource.ConnectionProperties
        /// setter.
        /// </summary>
        public ModbusDataSource()
        {

        }

        /// <summary>
        /// Ninject selects this constructor because of its Inject attribute. Guard throws for a
        /// null definition or a null channel before the object is used further.
        /// </summary>
        [Inject]
        public ModbusDataSource(DataSourceDefinition dataSourceDefinition, IModbusDeviceConfiguration modbusDeviceConfiguration, IChannel channel)
        {
            Guard.ArgumentNotNull(dataSourceDefinition, "dataSourceDefinition");
            Guard.ArgumentNotNull(channel, "channel");
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Starts from a new configuration object, so anything passed to a constructor is
            // discarded here. ConfigurationPath must already be set, because Load below reads from
            // it.
            _Configuration = new ModbusDeviceConfiguration();
            DiagnosticInfo diagnosticInfoChannel = null;
            // The connection screens give no BufferMaxLength for a serial or TCP line; the default (246) then stays.
            if (ConnectionProperties.ContainsKey("BufferMaxLength"))
                MaxBufferLength = Convert.ToInt16(ConnectionProperties["BufferMaxLength"]);
            // The channel is chosen from the connection properties using a throwaway
            // OperationContext. The returned diagnostic info is not examined, so a failure shows
            // up only as a null channel.
            _Channel = ChannelFactory.GetChannel(new OperationContext(), ConnectionProperties, out diagnosticInfoChannel);

            if (_Channel != null)
            {
                // Registers this data source as a user of the channel. Disconnect later undoes
                // this with ReleaseChannel, so the two calls form a pair for the lifetime of the
                // source.
                _Channel.RequestChannel(this);
            }

            // Loading must come before the frame builders, configuration Initialize and all
            // registrations. The registration methods read their sections from the loaded
            // configuration.
            _Configuration.Load(ConfigurationPath);

            // Both frame builders receive this instance, so they are bound to this data source
            // rather than shared between devices.
            m_ReadFrameBuilder = new ModbusReadRequestFrameBuilder(this);
            m_WriteFrameBuilder = new ModbusWriteRequestFrameBuilder(this);
            FloatingPointByteorderSettings = new FloatingPointByteorderSettings();
            DoubleFloatingPointByteorderSettings = new DoubleFloatingPointByteorderSettings();
            // Runs before the four registration calls, each of which reads one named section from
            // the configuration. A missing section is logged and skipped, so Initialize still
            // completes with that map left empty.
            _Configuration.Initialize();
            // Register Handlers        
            RegisterReadHander();
            RegisterWriteHander();
            RegisterDeviceToHostConverter();
            RegisterHostToDeviceConvertor();

            LoadNDDAConfiguration();
        }

        /// <summary>
        /// Writes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemToWrite">The item to write.</param>
        /// <param name="result">The result.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // Starts from Bad with a null result and a Bad diagnostic. These values come back
            // unchanged when the item has no definition or the handler lookup yields null.
            StatusCode statusCode = StatusCode.Bad;
            result = null;
            diagnosticInfo = new DiagnosticInfo(StatusCode.Bad);

            try
            {
                // Finds the item's definition by name and then the write handler named in it. A
                // handler name that was never registered makes the dictionary indexer throw
                // KeyNotFoundException. That lands in the general catch below, where only its
                // message is logged.
                IWriteHandler writeHandler = GetWriteHandlerForItem(itemToWrite.Name);

                if (writeHandler != null)
                {
                    statusCode = writeHandler.Write(context, itemToWrite, out result, out diagnosticInfo);
                }
            }
            catch (ConfigurationException e)
            {
                log.Error(e.ToString() + itemToWrite.Name);
                // A ConfigurationException carries its own DiagnosticInfo, which replaces the
                // default Bad one so the caller sees the configuration error. Any other exception
                // leaves the Bad diagnostic in place.
                diagnosticInfo = e.DiagnosticInfo;
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }

            return statusCode;
        }

        /// <summary>
        /// Same flow as the overload above. The only difference is that the explicit slave address
        /// is handed to the write handler, so one data source can address another device on the
        /// same channel for this item.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
        {
            StatusCode statusCode = StatusCode.Bad;
            result = null;
            diagnosticInfo = new DiagnosticInfo(StatusCode.Bad);

            try
            {
                IWriteHandler writeHandler = GetWriteHandlerForItem(itemToWrite.Name);

                if (writeHandler != null)
                {
                    statusCode = writeHandler.Write(context, itemToWrite, out result, out diagnosticInfo, address);
                }
            }
            catch (ConfigurationException e)
            {
                log.Error(e.ToString() + itemToWrite.Name);
                diagnosticInfo = e.DiagnosticInfo;
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }

            return statusCode;

        }



        /// <summary>
        /// Disconnects and releases the channel
        /// </summary>
        public void Disconnect()
        {
            log.Info("Disconnecting data source " + Identity.DeviceID);
            // Releases the channel requested in Initialize. _Channel must be non-null here, so
            // Disconnect cannot be called on an instance whose Initialize found no channel.
            _Channel.ReleaseChannel(this);
        }

        protected override void Dispose(bool disposing)
        {
            // On explicit disposal, the handler maps are cleared and dropped before the base class
            // disposes. After this, GetReadHandler finds no map and returns null with a logged
            // error instead of resolving a handler.
            if (disposing)
            {
                if (m_ReadHandlerDictionay != null)
                {
                    m_ReadHandlerDictionay.Clear();
                    m_ReadHandlerDictionay = null;
                }

                if (m_WriteHandlerDictionay != null)
                {
                    m_WriteHandlerDictionay.Clear();
                    m_WriteHandlerDictionay = null;
                }

                if (m_HostToDeviceConvertorDictionay != null)
                {
                    m_DeviceToHostConvertorDictionay.Clear();
                    m_HostToDeviceConvertorDictionay = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemToRead">The item to read.</param>
        /// <param name="resultValue">The result value.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo)
        {
            // Adapts a single-item read to the collection overload. The status returned is that
            // overload's aggregate. The first result and diagnostic are taken only when the
            // collections hold at least one entry, so both outputs may stay null.
            resultValue = null;
            diagnosticInfo = null;
            ItemValueResultCollection resultValueCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(itemToRead);
            StatusCode status = Read(context, itemCollection, out resultValueCollection, out diagnosticInfoCollection);

            if (resultValueCollection != null && resultValueCollection.Count >= 1)
            {
                resultValue = resultValueCollection[0];
            }

            if (diagnosticInfoCollection != null && diagnosticInfoCollection.Count >= 1)
            {
                diagnosticInfo = diagnosticInfoCollection[0];
            }

            return status;
        }

        /// <summary>
        /// Gets the modbus configuration.
        /// </summary>
        /// <value>
        /// The modbus configuration.
        /// </value>
        public IModbusDeviceConfiguration ModbusConfiguration
        {
            get { return _Configuration; }
        }

        /// <summary>
        /// Reads the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemCollection">The item collection.</param>
        /// <param name="resultCollection">The result collection.</param>
        /// <param name="infoCollection">The info collection.</param>
        /// <returns></returns>
        public StatusCode Read(OperationContext context, ModbusItemCollection itemCollection, out ModbusItemValueResultCollection resultCollection, out DiagnosticInfoCollection infoCollection, bool slot)
        {
            // Groups items as the other collection reads do, but sends each item of a group as its
            // own frame. This lets a tag whose SetDynamicDatatype flag is set choose its converter
            // from a datatype read from the device just before its bytes are converted.
            StatusCode statusCode = StatusCode.Bad;
            infoCollection = new DiagnosticInfoCollection();
            resultCollection = new ModbusItemValueResultCollection();
            List<ModbusItemCollection> readItemCollection;

            // One sorted set per location type, so coils, input bits and registers are never mixed
            // in one frame. Items are ordered by ModbusAddressCompare. Two items that the comparer
            // ranks equal are kept only once, because SortedSet.Add rejects an element equal to
            // one it already holds.
            Dictionary<LocationType, SortedSet<ModbusItem>> dic = new Dictionary<LocationType, SortedSet<ModbusItem>>();
            foreach (ModbusItem item in itemCollection)
            {
                // A result and a diagnostic are added for every input item before the try. The
                // outputs therefore have one entry per input even when a Tag is null or grouping
                // fails. Converted values are later placed into these entries by tag name.
                resultCollection.Add(new ModbusItemValueResult(item.Tag));
                infoCollection.Add(new DiagnosticInfo());
                try
                {
                    if (item.Tag != null)
                    {
                        if (!dic.ContainsKey(item.Tag.LocationType))
                        {
                            dic.Add(item.Tag.LocationType, new SortedSet<ModbusItem>(new ModbusAddressCompare()));
                        }

                        dic[item.Tag.LocationType].Add(item);
                    }
                }
                catch (Exception e)
                {
                    // A failure while grouping one item is only logged. That item is left out of
                    // every frame and keeps the result created for it above.
                    log.Error(e);
                }
            }

            // reorganize the collection based on ascending addresses so that the frame builder can  build frame to the 
            // optimal buffer length
            foreach (KeyValuePair<LocationType, SortedSet<ModbusItem>> kvp in dic)
            {
                readItemCollection = new List<ModbusItemCollection>();
                ModbusItemCollection currentCollection = null;
                // No real address equals this negative sentinel, so the first item of each
                // location type always opens a new group. The currentCollection null check below
                // then never skips an item.
                int previousAddress = -123;
                int currentCollectionLength = 0;
                foreach (ModbusItem modbusItem in kvp.Value)
                {
                    if (modbusItem.Tag != null)
                    {
                        // A new group starts when an item does not begin exactly where the
                        // previous one ended, or when it would overflow the buffer limit. With the
                        // default limit of 246, a group already holding 244 bytes starts fresh for
                        // a contiguous 4-byte item, because 244 + 4 = 248 > 246.
                        if (previousAddress != modbusItem.Tag.Address || (currentCollectionLength + modbusItem.Tag.Length) > MaxBufferLength)
                        {
                            currentCollection = new ModbusItemCollection();
                            readItemCollection.Add(currentCollection);
                            currentCollectionLength = 0;
                        }

                        if (currentCollection != null)
                        {
                            currentCollection.Add(modbusItem);
                        }

                        // Coils and input bits advance the expected next address by one per item.
                        // Registers advance by Length / 2, since Length counts bytes and a
                        // register holds two. Example: a register item at 100 with Length 4 sets
                        // the expectation to 102, so an item at 102 joins the group and an item at
                        // 103 starts a new one.
                        if (kvp.Key == LocationType.Coil || kvp.Key == LocationType.InputBit)
                        {
                            previousAddress = modbusItem.Tag.Address + 1;
                        }
                        else
                        {
                            previousAddress = modbusItem.Tag.Address + (modbusItem.Tag.Length / 2);
                        }

                        // Length is added for bit items too, so the buffer limit also closes
                        // groups of coils and input bits.
                        currentCollectionLength = currentCollectionLength + modbusItem.Tag.Length;
                    }
                }

                foreach (ModbusItemCollection modbusItemCollection in readItemCollection)
                {
                    DiagnosticInfo diagnosticInfo = null;
                    ModbusFrame resFrame = null;
                    ModbusFrame reqFrame = null;
                    try
                    {
                        // When slave id is over 247 - 255 : use interface address
                        foreach (ModbusItem item in modbusItemCollection)
                        {
                            // Builds a frame for this item alone using the Address property, even
                            // though the items were grouped above. Grouping here only decides the
                            // order in which the per-item frames go out.
                            reqFrame = m_ReadFrameBuilder.BuildFrame(Address, item);

                            statusCode = Read(context, reqFrame, out resFrame, out diagnosticInfo);

                            if (StatusCode.IsGood(statusCode) && resFrame != null && resFrame.Data != null)
                            {
                                // Both offsets stay zero because each reply carries only this
                                // item's data. A bit item is therefore read from bit 0 of the
                                // first data byte, and a register item from the start of the data.
                                int startIndex = 0;
                                int currentIndex = 0;
                                MemoryStream memStr = null;
                                IDeviceToHostConverter deviceToHostConverter;
                                ModbusItemValueResult resultValue;

                                if (kvp.Key == LocationType.Coil || kvp.Key == LocationType.InputBit)
                                {
                                    //currentIndex start from 0 to Number to read
                                    //byteLocationPosition
                                    startIndex = currentIndex / 8;
                                    byte val = 0x01;
                                    // With currentIndex fixed at zero, the mask is always 0x01, so
                                    // only the lowest bit of the first byte decides the coil state
                                    // written to the one-byte stream.
                                    val = (byte)((int)val << (currentIndex % 8));

                                    byte currentCoilStatus = 0x00;
                                    if ((resFrame.Data[startIndex] & val) == val)
                                    {
                                        currentCoilStatus = 0x01;
                                    }
                                    memStr = new MemoryStream();
                                    memStr.WriteByte(currentCoilStatus);
                                    memStr.Position = 0;
                                }
                                else
                                {
                                    try
                                    {
                                        // Wraps the reply bytes starting at offset 0 for the
                                        // item's Length. If the reply is shorter than Length, the
                                        // MemoryStream constructor throws ArgumentException.
                                        // memStr then stays null and the converter below receives
                                        // a null stream.
                                        memStr = new MemoryStream(resFrame.Data, startIndex, item.Tag.Length);
                                    }
                                    catch (Exception e)
                                    {
                                        log.Error(e);
                                        log.Error(item.Tag);
                                    }
                                }

                                if (item.Tag != null)
                                {
                                    // Only a tag marked for a dynamic datatype and naming a
                                    // datatype item takes the device-driven path. Every other tag
                                    // uses the converter named in its own definition.
                                    if (item.Tag.SetDynamicDatatype)
                                    {
                                        if (!string.IsNullOrWhiteSpace(item.Tag.DynamicDatatype))
                                        {
                                            Item dynamicItemTag = new Item();
                                            dynamicItemTag.Name = item.Tag.DynamicDatatype;
                                            ItemValueResult diagnosticValueResult;
                                            DiagnosticInfo diagnosticInfo2;
                                            string dataType = string.Empty;
                                            // Performs a nested read of the datatype item, which
                                            // itself runs a full collection read through the
                                            // channel. This adds one round trip before the current
                                            // item's bytes are converted.
                                            deviceToHostConverter = GetSlotDeviceToHostConvertorRead(context, dynamicItemTag, out diagnosticValueResult, out diagnosticInfo2, out dataType);
                                            if (deviceToHostConverter != null)
                                            {
                                                // Stores the converter name on the tag, so later
                                                // reads use it through the plain lookup. Clearing
                                                // SetDynamicDatatype means the datatype item is read
                                                // only once per tag until something sets the flag
                                                // again.
                                                item.Tag.DeviceToHostConverter = dataType;
                                            }
                                            else
                                            {
                                                // When the device-supplied datatype resolves to no
                                                // converter, the tag's configured converter is used
                                                // instead.
                                                deviceToHostConverter = GetDeviceToHostConvertor(item.Tag.DeviceToHostConverter);
                                            }
                                            item.Tag.SetDynamicDatatype = false;
                                        }
                                        else
                                        {
                                            deviceToHostConverter = GetDeviceToHostConvertor(item.Tag.DeviceToHostConverter);
                                        }
                                    }
                                    else
                                    {
                                        deviceToHostConverter = GetDeviceToHostConvertor(item.Tag.DeviceToHostConverter);
                                    }

                                    // The result slot is found by the tag's name in the collection
                                    // created at the start of the method, so the converter writes
                                    // into the entry the caller receives.
                                    resultValue = resultCollection[resultCollection.IndexOf(item.Tag.Name)];
                                    try
                                    {
                                        // Convert fills resultValue through ref. An exception from
                                        // a converter, including one caused by a null stream, is
                                        // logged together with the tag, and the item keeps its
                                        // earlier result.
                                        deviceToHostConverter.Convert(memStr, ref resultValue);
                                    }
                                    catch (Exception e)
                                    {
                                        log.Error(e);
                                        log.Error(item.Tag);
                                    }
                                }
                            }
                        }
                    }
                    catch (ConfigurationException e)
                    {
                        log.Error(e);
                    }
                }
            }

            // Each frame overwrites statusCode, so the value returned is the status of the last
            // frame sent. The outcome for earlier items is visible only in their individual
            // results.
            return statusCode;
        }

        /// <summary>
        /// Gets the device to host convertor for a dynamic datatype.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.Exception">Device to Host Converter not found</exception>
        public IDeviceToHostConverter GetSlotDeviceToHostConvertorRead(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo, out string dataType)
        {
            // Returns the converter named by a datatype that is read from the device. Returns null
            // when no datatype can be found, which lets the caller fall back to the tag's own
            // converter.
            dataType = string.Empty;

            if (StatusCode.IsGood(Read(context, itemToRead, out resultValue, out diagnosticInfo)))
            {
                int dynamicAddress = 0;
                if (resultValue != null && resultValue.Value != null)
                {
                    // An unparsable value leaves dynamicAddress at 0. The increment then makes the
                    // lookup address 1. Example: a read value of "4" leads to the input-register
                    // definition at address 5, and that definition's DataType names the converter.
                    int.TryParse(resultValue.Value.ToString(), out dynamicAddress);
                    dynamicAddress++;
                    ModbusDataItemDefinition datatypeItemDefinition = _Configuration.GetDataItemDefinition(dynamicAddress, LocationType.InputRegister);
                    if (datatypeItemDefinition != null)
                    {
                        dataType = datatypeItemDefinition.DataType;
                    }
                }
            }

            if (string.IsNullOrWhiteSpace(dataType))
            {
                return null;
            }

            // The indexer throws KeyNotFoundException for a datatype name that was never
            // registered as a converter. The null check below is reached only for a name
            // registered with a null converter.
            IDeviceToHostConverter deviceToHost = m_DeviceToHostConvertorDictionay[dataType];

            if (deviceToHost == null)
            {
                throw new ConfigurationException(StatusCode.BadConfigurationError.Code, dataType + " Device To Host Converter not found");
            }

            return deviceToHost;
        }

        /// <summary>
        /// Gets the host to device convertor.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        /// <exception cref="System.Exception">Host to Device Converter not found</exception>
        public IHostToDeviceConverter GetHostToDeviceConvertor(string name)
        {
            // Looks up a host-to-device converter by name. An unregistered name throws
            // KeyNotFoundException from the indexer, and a name registered with null raises
            // ConfigurationException with BadConfigurationError.
            IHostToDeviceConverter hostToDevice = m_HostToDeviceConvertorDictionay[name];

            if (hostToDevice == null)
            {
                throw new ConfigurationException(StatusCode.BadConfigurationError.Code, name + " Host to Device Converter not found");
            }

            return hostToDevice;
        }

        /// <summary>
        /// Gets the device to host convertor.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        /// <exception cref="System.Exception">Device to Host Converter not found</exception>
        public IDeviceToHostConverter GetDeviceToHostConvertor(string name)
        {
            // Used by every read path that converts reply bytes. An unregistered name throws
            // KeyNotFoundException; a null entry raises ConfigurationException, which the grouped
            // reads catch per frame.
            IDeviceToHostConverter deviceToHost = m_DeviceToHostConvertorDictionay[name];

            if (deviceToHost == null)
            {
                throw new ConfigurationException(StatusCode.BadConfigurationError.Code, name + " Device To Host Converter not found");
            }

            return deviceToHost;
        }

        /// <summary>
        /// Gets the read handler.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public IReadHandler GetReadHandler(string name)
        {
            // Returns null, with a logged error, when the map is null after disposal or holds no
            // handlers. A non-empty map without the requested name throws KeyNotFoundException
            // rather than returning null.
            IReadHandler readHandler = null;
            if (m_ReadHandlerDictionay != null && m_ReadHandlerDictionay.Count > 0)
            {
                readHandler = m_ReadHandlerDictionay[name];
            }

            if (readHandler == null)
            {
                log.Error("Read Handler not found for {0}", name);
            }

            return readHandler;
        }

        public IWriteHandler GetWriteHandlerForItem(string itemName)
        {
            // Returns null when the configuration has no definition for the name. Otherwise it
            // returns whatever GetWriteHandler yields for the handler name in the definition,
            // including its exceptions.
            ModbusDataItemDefinition itemDefination = _Configuration.GetDataItemDefinition(itemName);
            if (itemDefination != null)
            {
                return GetWriteHandler(itemDefination.WriteHandler);
            }
            return null;
        }


        public IWriteHandler GetWriteHandler(string name)
        {

            // An unregistered handler name throws KeyNotFoundException from the indexer. A name
            // registered with null raises ConfigurationException, which the item-level Write
            // methods catch and report through the diagnostic.
            IWriteHandler writeHandler = m_WriteHandlerDictionay[name];

            if (writeHandler == null)
            {
                throw new ConfigurationException(StatusCode.BadConfigurationError.Code, name + " Write handler not found");
            }

            return writeHandler;
        }



        public StatusCode Read(OperationContext context, ModbusItem item, out ModbusItemValueResult result, out DiagnosticInfo info)
        {
            // Wraps one item into a collection and runs the address-less collection read. The
            // first result and diagnostic are copied out only when that read returns a good
            // status; otherwise both outputs stay null.
            StatusCode statusCode = StatusCode.Bad;
            result = null;
            info = null;
            ModbusItemCollection itemCollection = new ModbusItemCollection();
            DiagnosticInfoCollection infoCollection = null;
            ModbusItemValueResultCollection resultCollection = null;
            itemCollection.Add(item);
            statusCode = Read(context, itemCollection, out resultCollection, out infoCollection);
            if (StatusCode.IsGood(statusCode))
            {
                info = infoCollection[0];
                result = resultCollection[0];
            }

            return statusCode;

        }

        /// <summary>
        /// Reads the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemCollection">The item collection.</param>
        /// <param name="resultCollection">The result collection.</param>
        /// <param name="infoCollection">The info collection.</param>
        /// <returns></returns>
        public StatusCode Read(OperationContext context, ModbusItemCollection itemCollection, out ModbusItemValueResultCollection resultCollection, out DiagnosticInfoCollection infoCollection, int address)
        {
            // Same grouping as the address-less collection read, but every frame is built for the
            // given slave address. Its first loop has no Tag null check, so an item with a null
            // Tag throws there, is logged, and is left out of the frames.
            StatusCode statusCode = StatusCode.Bad;
            infoCollection = new DiagnosticInfoCollection();
            resultCollection = new ModbusItemValueResultCollection();
            List<ModbusItemCollection> readItemCollection;

            Dictionary<LocationType, SortedSet<ModbusItem>> dic = new Dictionary<LocationType, SortedSet<ModbusItem>>();
            foreach (ModbusItem item in itemCollection)
            {
                resultCollection.Add(new ModbusItemValueResult(item.Tag));
                infoCollection.Add(new DiagnosticInfo());
                try
                {
                    if (!dic.ContainsKey(item.Tag.LocationType))
                    {
                        dic.Add(item.Tag.LocationType, new SortedSet<ModbusItem>(new ModbusAddressCompare()));
                    }

                    dic[item.Tag.LocationType].Add(item);
                }
                catch (Exception e)
                {
                    log.Error(e);
                }
            }

            // reorganize the collection based on ascending addresses so that the frame builder can  build frame to the 
            // optimal buffer length
            foreach (KeyValuePair<LocationType, SortedSet<ModbusItem>> kvp in dic)
            {
                readItemCollection = new List<ModbusItemCollection>();
                ModbusItemCollection currentCollection = null;
                int previousAddress = -123;
                int currentCollectionLength = 0;
                foreach (ModbusItem modbusItem in kvp.Value)
                {
                    if (modbusItem.Tag != null)
                    {
                        if (previousAddress != modbusItem.Tag.Address || (currentCollectionLength + modbusItem.Tag.Length) > MaxBufferLength)
                        {
                            currentCollection = new ModbusItemCollection();
                            readItemCollection.Add(currentCollection);
                            currentCollectionLength = 0;
                        }

                        if (currentCollection != null)
                        {
                            currentCollection.Add(modbusItem);
                        }

                        if (kvp.Key == LocationType.Coil || kvp.Key == LocationType.InputBit)
                        {
                            previousAddress = modbusItem.Tag.Address + 1;
                        }
                        else
                        {
                            previousAddress = modbusItem.Tag.Address + (modbusItem.Tag.Length / 2);
                        }

                        currentCollectionLength = currentCollectionLength + modbusItem.Tag.Length;
                    }
                }

                foreach (ModbusItemCollection modbusItemCollection in readItemCollection)
                {
                    DiagnosticInfo diagnosticInfo = null;
                    ModbusFrame resFrame = null;
                    ModbusFrame reqFrame = null;

                    try
                    {
                        // When slave id is over 247 - 255 : use interface address
                        reqFrame = m_ReadFrameBuilder.BuildFrame(address, modbusItemCollection);

                        statusCode = Read(context, reqFrame, out resFrame, out diagnosticInfo);

                        if (StatusCode.IsGood(statusCode) && resFrame != null && resFrame.Data != null)
                        {
                            int startIndex = 0;
                            int currentIndex = 0;
                            // Items are unpacked in group order. Register items take consecutive
                            // byte slices: lengths 2, 4 and 2 read offsets 0, 2 and 6. Bit items
                            // each take the next bit position, counted by currentIndex.
                            foreach (ModbusDataItemDefinition currentDB in from itemTag in modbusItemCollection select itemTag.Tag)
                            {
                                MemoryStream memStr = null;
                                if (kvp.Key == LocationType.Coil || kvp.Key == LocationType.InputBit)
                                {
                                    //currentIndex start from 0 to Number to read
                                    //byteLocationPosition
                                    startIndex = currentIndex / 8;
                                    byte val = 0x01;
                                    val = (byte)((int)val << (currentIndex % 8));

                                    byte currentCoilStatus = 0x00;
                                    if ((resFrame.Data[startIndex] & val) == val)
                                    {
                                        currentCoilStatus = 0x01;
                                    }
                                    memStr = new MemoryStream();
                                    memStr.WriteByte(currentCoilStatus);
                                    memStr.Position = 0;

                                    currentIndex++;
                                }
                                else
                                {
                                    try
                                    {
                                        // The offset moves on only when the slice succeeds.
                                        // Example: with 8 data bytes and three 4-byte items, the
                                        // third slice (offset 8, length 4) throws, is logged, and
                                        // that item is converted from a null stream.
                                        memStr = new MemoryStream(resFrame.Data, startIndex, currentDB.Length);
                                        startIndex = startIndex + currentDB.Length;
                                    }
                                    catch (Exception e)
                                    {
                                        log.Error(e);
                                        log.Error(currentDB);
                                    }
                                }
                                // The lookup sits outside the inner try. A ConfigurationException
                                // here abandons the rest of the group at the outer catch, while a
                                // KeyNotFoundException for an unregistered converter name leaves
                                // the method entirely.
                                IDeviceToHostConverter deviceToHostConverter = GetDeviceToHostConvertor(currentDB.DeviceToHostConverter);
                                ModbusItemValueResult resultValue = resultCollection[resultCollection.IndexOf(currentDB.Name)];
                                try
                                {
                                    deviceToHostConverter.Convert(memStr, ref resultValue);
                                }
                                catch (Exception e)
                                {
                                    log.Error(e);
                                }
                            }
                        }
                    }
                    catch (ConfigurationException e)
                    {
                        log.Error(e);
                    }
                }
            }

            // Like the other grouped reads, this returns the status of the last frame exchanged. A
            // failed reply does not force Bad here, so a Bad exchange status passes through as the
            // channel reported it.
            return statusCode;
        }

        /// <summary>
        /// Reads the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemCollection">The item collection.</param>
        /// <param name="resultCollection">The result collection.</param>
        /// <param name="infoCollection">The info collection.</param>
        /// <returns></returns>
        public StatusCode Read(OperationContext context, ModbusItemCollection itemCollection, out ModbusItemValueResultCollection resultCollection, out DiagnosticInfoCollection infoCollection)
        {
            // Grouped read for the Address property. Items are split per location type into
            // contiguous groups within MaxBufferLength, each group is read with one frame, and
            // each item's bytes are converted into the result entry that has its tag name.
            StatusCode statusCode = StatusCode.Bad;
            infoCollection = new DiagnosticInfoCollection();
            resultCollection = new ModbusItemValueResultCollection();
            List<ModbusItemCollection> readItemCollection;

            Dictionary<LocationType, SortedSet<ModbusItem>> dic = new Dictionary<LocationType, SortedSet<ModbusItem>>();
            foreach (ModbusItem item in itemCollection)
            {
                resultCollection.Add(new ModbusItemValueResult(item.Tag));
                infoCollection.Add(new DiagnosticInfo());
                try
                {
                    // Items with a null Tag stay out of the sorted sets, which is why the grouping
                    // loop below can read modbusItem.Tag without checking it.
                    if (item.Tag != null)
                    {
                        if (!dic.ContainsKey(item.Tag.LocationType))
                        {
                            dic.Add(item.Tag.LocationType, new SortedSet<ModbusItem>(new ModbusAddressCompare()));
                        }

                        dic[item.Tag.LocationType].Add(item);
                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                }
            }

            // reorganize the collection based on ascending addresses so that the frame builder can  build frame to the 
            // optimal buffer length
            foreach (KeyValuePair<LocationType, SortedSet<ModbusItem>> kvp in dic)
            {
                readItemCollection = new List<ModbusItemCollection>();
                ModbusItemCollection currentCollection = null;
                int previousAddress = -123;
                int currentCollectionLength = 0;
                foreach (ModbusItem modbusItem in kvp.Value)
                {
                    if (previousAddress != modbusItem.Tag.Address || (currentCollectionLength + modbusItem.Tag.Length) > MaxBufferLength)
                    {
                        currentCollection = new ModbusItemCollection();
                        readItemCollection.Add(currentCollection);
                        currentCollectionLength = 0;
                    }

                    if (currentCollection != null)
                    {
                        currentCollection.Add(modbusItem);
                    }

                    if (kvp.Key == LocationType.Coil || kvp.Key == LocationType.InputBit)
                    {
                        previousAddress = modbusItem.Tag.Address + 1;
                    }
                    else
                    {
                        previousAddress = modbusItem.Tag.Address + (modbusItem.Tag.Length / 2);
                    }

                    currentCollectionLength = currentCollectionLength + modbusItem.Tag.Length;
                }

                foreach (ModbusItemCollection modbusItemCollection in readItemCollection)
                {
                    DiagnosticInfo diagnosticInfo = null;
                    ModbusFrame resFrame = null;
                    ModbusFrame reqFrame = null;

                    try
                    {
                        // When slave id is over 247 - 255 : use interface address
                        reqFrame = m_ReadFrameBuilder.BuildFrame(Address, modbusItemCollection);

                        statusCode = Read(context, reqFrame, out resFrame, out diagnosticInfo);

                        if (StatusCode.IsGood(statusCode) && resFrame != null && resFrame.Data != null)
                        {
                            int startIndex = 0;
                            int currentIndex = 0;
                            foreach (ModbusDataItemDefinition currentDB in from itemTag in modbusItemCollection select itemTag.Tag)
                            {
                                MemoryStream memStr = null;
                                if (kvp.Key == LocationType.Coil || kvp.Key == LocationType.InputBit)
                                {
                                    //currentIndex start from 0 to Number to read
                                    //byteLocationPosition
                                    startIndex = currentIndex / 8;
                                    byte val = 0x01;
                                    val = (byte)((int)val << (currentIndex % 8));

                                    byte currentCoilStatus = 0x00;
                                    if ((resFrame.Data[startIndex] & val) == val)
                                    {
                                        currentCoilStatus = 0x01;
                                    }
                                    memStr = new MemoryStream();
                                    memStr.WriteByte(currentCoilStatus);
                                    memStr.Position = 0;

                                    currentIndex++;
                                }
                                else
                                {
                                    try
                                    {
                                        memStr = new MemoryStream(resFrame.Data, startIndex, currentDB.Length);
                                        startIndex = startIndex + currentDB.Length;
                                    }
                                    catch (Exception e)
                                    {
                                        log.Error(e);
                                        log.Error(currentDB);
                                    }
                                }
                                IDeviceToHostConverter deviceToHostConverter = GetDeviceToHostConvertor(currentDB.DeviceToHostConverter);
                                ModbusItemValueResult resultValue = resultCollection[resultCollection.IndexOf(currentDB.Name)];
                                try
                                {
                                    deviceToHostConverter.Convert(memStr, ref resultValue);
                                }
                                catch (Exception e)
                                {
                                    log.Error(e);
                                }
                            }
                        }
                        else
                        {
                            // A missing or failed reply makes this frame's status Bad. A later
                            // group that succeeds still overwrites it, because only the last
                            // frame's status is returned.
                            statusCode = StatusCode.Bad;
                        }
                    }
                    catch (ConfigurationException e)
                    {
                        log.Error(e);
                    }
                }
            }

            return statusCode;
        }



        /// <summary>
        /// Reads one item with one frame and converts it straight into a new result. A null Tag
        /// returns Bad at once with an empty result and diagnostic, and no frame is sent.
        /// </summary>
        public StatusCode ReadSingleModbusItem(OperationContext context, ModbusItem item, out ModbusItemValueResult result, out DiagnosticInfo info)
        {
            StatusCode statusCode = StatusCode.Bad;
            result = new ModbusItemValueResult(item.Tag);
            info = new DiagnosticInfo();
            if (item.Tag == null)
            {
                return statusCode;
            }

            LocationType locationType = item.Tag.LocationType;
            ModbusFrame resFrame = null;
            ModbusFrame reqFrame = null;

            try
            {
                // When slave id is over 247 - 255 : use interface address
                reqFrame = m_ReadFrameBuilder.BuildFrame(Address, item);

                statusCode = Read(context, reqFrame, out resFrame, out info);

                if (StatusCode.IsGood(statusCode) && resFrame != null && resFrame.Data != null)
                {
                    MemoryStream memStr = null;
                    if (locationType == LocationType.Coil || locationType == LocationType.InputBit)
                    {
                        memStr = new MemoryStream();
                        // For bit items, the whole first data byte is handed to the converter
                        // rather than a single masked bit, unlike the grouped reads.
                        memStr.WriteByte(resFrame.Data[0]);
                        memStr.Position = 0;
                    }
                    else
                    {
                        try
                        {
                            memStr = new MemoryStream(resFrame.Data, 0, item.Tag.Length);
                        }
                        catch (Exception e)
                        {
                            log.Error(e);
                            log.Error(item.Tag);
                        }
                    }
                    // A missing converter throws from the lookup rather than returning null. An
                    // unregistered name escapes as KeyNotFoundException, while a
                    // ConfigurationException is caught below and leaves the result unconverted.
                    IDeviceToHostConverter deviceToHostConverter = GetDeviceToHostConvertor(item.Tag.DeviceToHostConverter);
                    if (deviceToHostConverter != null)
                    {
                        deviceToHostConverter.Convert(memStr, ref result);
                    }
                }
            }
            catch (ConfigurationException e)
            {
                log.Error(e);

            }

            return statusCode;
        }

        public override void SetCommunicationStatus(int status)
        {
            /*
             * we will keep communication status as connected when
             * the device is under file transfer or dynamic datatype change
             * 
             * This is because, during file transfer the modbus client keeps on retrying to
             * reconnect and this lead to lose of TCP connection
             * 
             * During dynamic datatype change, the dynamic datatype related comom tags
             * can take upto 1 or 2 seconds to refelect desired result
             */
            if ((status == (int)ConnectionStatus.NotConnected && IsFileTransferInProgress) ||
                            (status == (int)ConnectionStatus.NotConnected && isDynamicChange))
            {
                status = (int)ConnectionStatus.Connected;
            }
            // Every frame exchange reads this field to choose its retry count. Holding it at
            // Connected during a file transfer or dynamic change therefore keeps full retries
            // instead of dropping to a single attempt.
            _CommunicationStatus = status;
        }

        /// <summary>
        /// Reads the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="reqFrame">The req frame.</param>
        /// <param name="resFrame">The res frame.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public StatusCode Read(OperationContext context, ModbusFrame reqFrame, out ModbusFrame resFrame, out DiagnosticInfo diagnosticInfo, int address)
        {
            // The frame-level read with an explicit address always throws. Callers must use the
            // overload without an address, which takes the slave address from the frame itself.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="reqFrame">The req frame.</param>
        /// <param name="resFrame">The res frame.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public StatusCode Read(OperationContext context, ModbusFrame reqFrame, out ModbusFrame resFrame, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode statusCode = StatusCode.Bad;
            resFrame = null;
            diagnosticInfo = new DiagnosticInfo();
            var query = new ChannelQuery();
            diagnosticInfo = new DiagnosticInfo();

            // The request frame is encoded by the read message builder. Retries come from the
            // context only while the status is Connected; after any failure has set NotConnected,
            // each query gets a single attempt until a good reply restores the status.
            query.Data = m_ReadMessageBuilder.BuildMessage(reqFrame);
            ChannelResponse channelResponse = _Channel.ExecuteQuerySync(query, _CommunicationStatus == (int)ConnectionStatus.Connected ? context.NumberOfRetry : 1, context.Priority);
            // The channel's code is copied first, so every case of the switch below that does not
            // reassign statusCode returns the channel's own code to the caller.
            statusCode.Code = channelResponse.StatusCode;

            /*
            * If COM port is removed during active communication
            * the channelresponse.statuscode is getting set as
            * good, but the channelresponse doesn't contain
            * bulkdata or data from device.
            * Channelexception is canceled with SerialPortRemoved
            * exception
            */
            if (channelResponse.BulkData == null && channelResponse.Data == null
                        && channelResponse.DiagnosticInfo == null && isManualDisconnect)
            {
                // Setting the response code as well moves the switch below off the Good branch. A
                // good-looking but empty response is then treated as a failure instead of reaching
                // the null-data check.
                statusCode = StatusCode.Bad;
                channelResponse.StatusCode = StatusCode.Bad.Code;
            }


            // The channel's diagnostic is passed through when present. Otherwise a new one is
            // built from the status decided so far.
            diagnosticInfo = channelResponse.DiagnosticInfo;
            if (channelResponse.DiagnosticInfo == null)
            {
                diagnosticInfo = new DiagnosticInfo(statusCode);
            }
            switch ((uint)channelResponse.StatusCode)
            {
                case StatusCode.GoodCode:
                    // A Good channel code with no data is still a failure. The device is marked
                    // NotConnected and Bad is returned.
                    if (channelResponse.Data == null)
                    {
                        log.Error("Failed to get data from device..  Null data error");
                        SetCommunicationStatus((int)ConnectionStatus.NotConnected);
                        statusCode = new StatusCode(StatusCode.BadCode);
                    }
                    else if (channelResponse.Data != null
                          && channelResponse.Data.Length < 3)
                    {
                        // A reply shorter than three bytes cannot carry a slave address, a
                        // function code and any payload. For example, a 2-byte reply marks the
                        // device NotConnected and returns Bad without parsing.
                        SetCommunicationStatus((int)ConnectionStatus.NotConnected);
                        log.Error("Failed to get data from device..  Insufficient data error. " +
                                             "Data received " + channelResponse.Data.Length);
                        statusCode = new StatusCode(StatusCode.BadCode);
                    }
                    else
                    {
                        try
                        {
                            resFrame = m_MessageParser.Parse(channelResponse.Data);
                            statusCode = new StatusCode(StatusCode.GoodCode);
                            // A reply from another slave, or for another function code, is marked
                            // Bad but still leaves resFrame set. The connection is still marked
                            // Connected below, because the device did answer.
                            if (reqFrame.SlaveAddress != resFrame.SlaveAddress || reqFrame.FunctionCode !=
                                resFrame.FunctionCode)
                            {
                                log.Error("Failed to get data from device.. Invalied response");
                                statusCode = new StatusCode(StatusCode.BadCode);
                            }
                            if (resFrame.IsErrorFrame)
                            {
                                // The ModbusException is caught by the catch below. An exception
                                // reply from the device therefore returns Bad with the frame
                                // address logged, and the connection status is not set to
                                // Connected.
                                throw new ModbusException(resFrame.ErrorCode);
                            }
                            // Reached only when parsing succeeded and the reply was not an
                            // exception frame. This is the only place in the read path that
                            // restores Connected.
                            SetCommunicationStatus((int)ConnectionStatus.Connected);
                        }
                        catch (Exception e)
                        {
                            log.Error(string.Format("Exception while parsing Modbus frame data, for address {0}", reqFrame.Address), e);
                            statusCode = new StatusCode(StatusCode.BadCode);
                        }
                    }

                    break;
                case StatusCode.ChannelTimeoutCode:
                case StatusCode.BadCommunicationCode:
                    // Channel timeout and communication failure mark the device NotConnected and
                    // return the channel's code unchanged.
                    SetCommunicationStatus((int)ConnectionStatus.NotConnected);
                    log.Error("Failed to get data from device.. Error Code " + channelResponse.StatusCode);
                    break;
                case StatusCode.BadTimeoutCode:
                    SetCommunicationStatus((int)ConnectionStatus.NotConnected);
                    log.Error("Failed to get data from device due to timeout.. " +
                                "Error Code " + channelResponse.StatusCode);
                    break;
                case StatusCode.BadInsufficientDataCode:
                    SetCommunicationStatus((int)ConnectionStatus.NotConnected);
                    log.Error("Failed to get data from device due to insufficient data.. " +
                                "Error Code " + channelResponse.StatusCode);
                    break;
                // Any other channel code is only logged. The connection status stays as it was,
                // and the channel's code is returned.
                default:
                    log.Error("Failed to get data from device.. Error Code " + channelResponse.StatusCode);
                    break;
            }


            // Good is returned only for a parsed, non-exception reply whose slave address and
            // function code match the request.
            return statusCode;
        }
        public StatusCode Write(OperationContext context, ModbusItemValue item, out ModbusItemResult result, out DiagnosticInfo info, int address)
        {
            StatusCode statusCode = StatusCode.Good;
            info = null;
            // The result starts as BadCode. The write frame is built before the try, so an
            // exception from the frame builder reaches the caller instead of being turned into a
            // Bad result.
            result = new ModbusItemResult(item.Tag, (uint)StatusCode.BadCode);

            ModbusFrame reqFrame = m_WriteFrameBuilder.BuildFrame((short)address, item);
            result.RequestFrame = reqFrame;

            try
            {
                ModbusFrame resFrame = null;
                statusCode = Write(context, reqFrame, out resFrame, out info);
                result.ResponseFrame = resFrame;

                // A missing or exception reply marks BadResponseWriteFailed. A good frame-level
                // status then overrides it with Good. Example: a reply from another slave leaves
                // the frame-level status Bad, and since it is neither null nor an exception frame,
                // the result keeps its initial BadCode.
                if (result.ResponseFrame == null || result.ResponseFrame.IsErrorFrame)
                {
                    result.StatusCode = (uint)StatusCode.BadResponseWriteFailedCode;
                }

                if (StatusCode.IsGood(statusCode))
                {
                    result.StatusCode = (uint)StatusCode.GoodCode;
                }
            }
            catch (Exception e)
            {
                log.Error("Exception while writing ", e);
                result.StatusCode = StatusCode.Bad.Code;
                statusCode = StatusCode.Bad;
            }
            return statusCode;
        }

        public StatusCode Write(OperationContext context, ModbusItemValue item, out ModbusItemResult result, out DiagnosticInfo info)
        {
            // Same sequence as the overload above, but the frame is addressed with this data
            // source's own Address, cast to short.
            StatusCode statusCode = StatusCode.Good;
            info = null;
            result = new ModbusItemResult(item.Tag, (uint)StatusCode.BadCode);

            ModbusFrame reqFrame = m_WriteFrameBuilder.BuildFrame((short)Address, item);
            result.RequestFrame = reqFrame;

            try
            {
                ModbusFrame resFrame = null;
                statusCode = Write(context, reqFrame, out resFrame, out info);
                result.ResponseFrame = resFrame;

                if (result.ResponseFrame == null || result.ResponseFrame.IsErrorFrame)
                {
                    result.StatusCode = (uint)StatusCode.BadResponseWriteFailedCode;
                }

                if (StatusCode.IsGood(statusCode))
                {
                    result.StatusCode = (uint)StatusCode.GoodCode;
                }
            }
            catch (Exception e)
            {
                log.Error("Exception while writing ", e);
                result.StatusCode = StatusCode.Bad.Code;
                statusCode = StatusCode.Bad;
            }
            return statusCode;
        }

        /// <summary>
        /// Writes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="reqFrame">The req frame.</param>
        /// <param name="resFrame">The res frame.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public StatusCode Write(OperationContext context, ModbusFrame reqFrame, out ModbusFrame resFrame, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode statusCode = StatusCode.Bad;
            resFrame = null;
            // Frame-level write. It encodes with the write message builder, sends with the same
            // retry rule as the read path, and parses the reply. Unlike the read path, a good
            // reply does not set the connection status, and only ChannelTimeoutCode sets
            // NotConnected.
            diagnosticInfo = new DiagnosticInfo();
            ChannelQuery cng = new ChannelQuery();
            ChannelResponse chRsp = null;

            try
            {
                cng.Data = m_WriteMessageBuilder.BuildMessage(reqFrame);
                chRsp = _Channel.ExecuteQuerySync(cng, _CommunicationStatus == (int)ConnectionStatus.Connected ? context.NumberOfRetry : 1, context.Priority);
                statusCode.Code = chRsp.StatusCode;
                diagnosticInfo = chRsp.DiagnosticInfo;
                if (diagnosticInfo == null)
                {
                    diagnosticInfo = new DiagnosticInfo((StatusCode)statusCode.Code);
                }
            }
            catch (ConfigurationException e)
            {
                // A ConfigurationException from building or sending returns its own status at
                // once, with its diagnostic, and skips the switch. Other exceptions propagate to
                // the caller.
                log.Error(e.ToString() + reqFrame.Address);
                diagnosticInfo = e.DiagnosticInfo;
                return (StatusCode)e.StatusCode;
            }

            switch (chRsp.StatusCode)
            {
                case StatusCode.GoodCode:
                    if (chRsp.Data == null)
                    {
                        log.Error("Device returned null data during write");
                        // Unlike the read path, which uses Bad, a null reply returns
                        // BadCommunication and a short reply returns BadInsufficientData.
                        statusCode = new StatusCode(StatusCode.BadCommunicationCode);
                    }
                    else if (chRsp.Data != null && chRsp.Data.Length < 3)
                    {
                        log.Error("Device returned insufficient data during write Response length : " + chRsp.Data.Length);
                        statusCode = new StatusCode(StatusCode.BadInsufficientDataCode);
                    }
                    else
                    {
                        try
                        {
                            resFrame = m_MessageParser.Parse(chRsp.Data);
                            statusCode = new StatusCode(StatusCode.GoodCode);
                            if (reqFrame.SlaveAddress != resFrame.SlaveAddress || reqFrame.FunctionCode !=
                                 resFrame.FunctionCode)
                            {
                                log.Error("Failed to get data from device.. Invalied response");
                                statusCode = new StatusCode(StatusCode.BadCode);
                            }
                            if (resFrame.IsErrorFrame)
                            {
                                log.Error(" We got an modbus exception" + (reqFrame.Address + 1));
                                // An exception reply is turned into a ConfigurationException that
                                // carries the Modbus error code. The catch below returns that code
                                // as the write status.
                                throw new ConfigurationException((uint)resFrame.ErrorCode);
                            }
                        }
                        catch (ConfigurationException e)
                        {
                            log.Error(e.ToString() + reqFrame.Address);
                            diagnosticInfo = e.DiagnosticInfo;
                            return (StatusCode)e.StatusCode;
                        }
                    }
                    break;
                case StatusCode.BadCommunicationCode:
                    log.Error("Failed to write data to device.. Error Code " + chRsp.StatusCode);
                    break;
                case StatusCode.ChannelTimeoutCode:
                    // Only the channel timeout marks the device NotConnected during a write. The
                    // other failure codes below are logged and returned without touching the
                    // connection status.
                    SetCommunicationStatus((int)ConnectionStatus.NotConnected);
                    log.Error("Failed to write data to device.. Error Code " + chRsp.StatusCode);
                    break;
                case StatusCode.BadTimeoutCode:
                    log.Error("Failed to write data to from device due to timeout.. Error Code " + chRsp.StatusCode);
                    break;
                case StatusCode.BadInsufficientDataCode:
                    log.Error("Failed to write data to device due to insufficient data.. Error Code " + chRsp.StatusCode);
                    break;
                default:
                    log.Error("Failed to write data to device.. Error Code " + chRsp.StatusCode);
                    break;
            }


            return statusCode;
        }

        public StatusCode Write(OperationContext context, ModbusItemValueCollection itemCollection, out ModbusItemResultCollection resultCollection, out DiagnosticInfoCollection infoCollection)
        {
            // Collection writes at frame level always throw. The item-level array overloads
            // instead write items one at a time.
            throw new NotSupportedException();
        }
        #region "Read Handler related methods"
        public void RegisterReadHander(string name, IReadHandler readHandler)
        {
            // Adds or replaces the handler under the given name; no duplicate check is made.
            m_ReadHandlerDictionay[name] = readHandler;
        }

        /// <summary>
        /// Registers the read hander.
        /// </summary>
        /// <param name="readHandlerDefinition">The read handler definition.</param>
        public void RegisterReadHander(ElementTypeDefinition readHandlerDefinition)
        {
            try
            {
                // Each definition gets its own container. This instance is added as an
                // IModbusDataSource component, and the configured target type is then resolved as
                // the read handler.
                InversionOfControl.CompactContainer container = new InversionOfControl.CompactContainer();
                container.AddComponentInstance(this.ToString(), typeof(IModbusDataSource), this);
                container.AddComponent("type", readHandlerDefinition.TargetType);

                IReadHandler target = container.Resolve<IReadHandler>("type");
                RegisterReadHander(readHandlerDefinition.Name, target);
            }
            catch (Exception e)
            {
                // A type that cannot be created or resolved is logged and skipped. Items naming
                // this handler later find no entry in the map.
                log.Error("ModbusDataSource :: RegisterReadHander - Could not create ReadHandler type definition for {0} with error {1} ",
                    readHandlerDefinition.Name,
                      e.Message);
            }
        }

        /// <summary>
        /// Registers the read handers.
        /// </summary>
        private void RegisterReadHander()
        {
            // Reads handler definitions from the readHandlerSection. Only children that are
            // ElementTypeDefinition are registered; other child types are ignored.
            Section readHandler = _Configuration.GetSection("readHandlerSection");

            if (readHandler == null)
            {
                log.Error("Could not find readHandlerSection in configuration");
                return;
            }

            foreach (ElementTypeDefinition readElementTypeDefinition in readHandler.Children.OfType<ElementTypeDefinition>())
            {
                RegisterReadHander(readElementTypeDefinition);
            }
        }
        #endregion "Read Handler related methods"

        #region "Write Handler related methods"

        public void RegisterWriteHander(string name, IWriteHandler writeHandler)
        {
            // Adds or replaces the write handler under the given name; a repeated name keeps the
            // last one registered.
            m_WriteHandlerDictionay[name] = writeHandler;
        }

        /// <summary>
        /// Registers the write hander.
        /// </summary>
        /// <param name="writeHandlerDefinition">The write handler definition.</param>
        public void RegisterWriteHander(ElementTypeDefinition writeHandlerDefinition)
        {
            try
            {
                // Resolved the same way as read handlers, with this data source available to the
                // container as IModbusDataSource while the target type is created.
                InversionOfControl.CompactContainer container = new InversionOfControl.CompactContainer();
                container.AddComponentInstance(this.ToString(), typeof(IModbusDataSource), this);
                container.AddComponent("type", writeHandlerDefinition.TargetType);

                IWriteHandler target = container.Resolve<IWriteHandler>("type");
                RegisterWriteHander(writeHandlerDefinition.Name, target);
            }
            catch (Exception e)
            {
                log.Error("ModbusDataSource :: RegisterWriteHander - Could not create WriteHander type definition for {0} with error {1} ",
                    writeHandlerDefinition.Name,
                      e.Message);
            }
        }

        /// <summary>
        /// Registers the write handers.
        /// </summary>
        private void RegisterWriteHander()
        {
            // Reads writeHandlerSection. A missing section leaves the write map empty, so every
            // item write later fails in the dictionary lookup.
            Section writeHandler = _Configuration.GetSection("writeHandlerSection");

            if (writeHandler == null)
            {
                log.Error("Could not find writeHandlerSection in configuration");
                return;
            }

            foreach (ElementTypeDefinition writeElementTypeDefinition in writeHandler.Children.OfType<ElementTypeDefinition>())
            {
                RegisterWriteHander(writeElementTypeDefinition);
            }
        }

        #endregion "Write Handler related methods"

        #region "HostToDeviceConvertor Handle related methods"

        /// <summary>
        /// Registers the host to device convertor.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="hostToDeviceConvertor">The host to device convertor.</param>
        public void RegisterHostToDeviceConvertor(string name, IHostToDeviceConverter hostToDeviceConvertor)
        {
            // Adds or replaces the converter under its name.
            m_HostToDeviceConvertorDictionay[name] = hostToDeviceConvertor;
        }

        /// <summary>
        /// Registers the host to device convertor.
        /// </summary>
        /// <param name="hostToDeviceDefinition">The host to device definition.</param>
        public void RegisterHostToDeviceConvertor(ElementTypeDefinition hostToDeviceDefinition)
        {
            try
            {
                InversionOfControl.CompactContainer container = new InversionOfControl.CompactContainer();
                container.AddComponentInstance(this.ToString(), typeof(IModbusDataSource), this);
                container.AddComponent("type", hostToDeviceDefinition.TargetType);

                IHostToDeviceConverter target = container.Resolve<IHostToDeviceConverter>("type");
                // The converter is initialized before it is registered. If Initialize throws, the
                // catch logs it and the converter never enters the map.
                target.Initialize();
                RegisterHostToDeviceConvertor(hostToDeviceDefinition.Name, target);
            }
            catch (Exception e)
            {
                log.Error("ModbusDataSource :: hostToDeviceDefinition - Could not create hostToDeviceDefinition type definition for {0} with error {1} ",
                    hostToDeviceDefinition.Name,
                      e.Message);
            }
        }

        /// <summary>
        /// Registers the hosttodevice convertor.
        /// </summary>
        private void RegisterHostToDeviceConvertor()
        {
            // Reads hostToDeviceConverterSection. A missing section is logged, and the rest of
            // Initialize continues with this map empty.
            Section hostToDeviceConverter = _Configuration.GetSection("hostToDeviceConverterSection");

            if (hostToDeviceConverter == null)
            {
                log.Error("Could not find hostToDeviceConverterSection in configuration");
                return;
            }

            foreach (ElementTypeDefinition hostToDeviceDefinition in hostToDeviceConverter.Children.OfType<ElementTypeDefinition>())
            {
                RegisterHostToDeviceConvertor(hostToDeviceDefinition);
            }
        }

        #endregion "HostToDeviceConvertor Handle related methods"

        #region "DeviceToHostConvertor Handle related methods"

        /// <summary>
        /// Registers the device to hsot convertor.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="deviceToHostHandler">The device to hsot handler.</param>
        public void RegisterDeviceToHostConverter(string name, IDeviceToHostConverter deviceToHostHandler)
        {
            // Adds or replaces the device-to-host converter under its name. The read paths look it
            // up by the DeviceToHostConverter name on each item definition.
            m_DeviceToHostConvertorDictionay[name] = deviceToHostHandler;
        }

        /// <summary>
        /// Registers the handler.
        /// </summary>
        /// <param name="deviceToHostDefinition">The device to host definition.</param>
        public void RegisterDeviceToHostConverter(ElementTypeDefinition deviceToHostDefinition)
        {
            try
            {
                InversionOfControl.CompactContainer container = new InversionOfControl.CompactContainer();
                container.AddComponentInstance(this.ToString(), typeof(IModbusDataSource), this);
                container.AddComponent("type", deviceToHostDefinition.TargetType);

                IDeviceToHostConverter target = container.Resolve<IDeviceToHostConverter>("type");
                // As with host-to-device converters, Initialize runs first. A converter that fails
                // it is logged and left out of the map.
                target.Initialize();
                RegisterDeviceToHostConverter(deviceToHostDefinition.Name, target);
            }
            catch (Exception e)
            {
                log.Error("ModbusDataSource :: RegisterDeviceToHostConverter - Could not create deviceToHost type definition for {0} with error {1} ",
                    deviceToHostDefinition.Name,
                      e.Message);
            }
        }

        /// <summary>
        /// Registers the devicetohostconvertor.
        /// </summary>
        private void RegisterDeviceToHostConverter()
        {
            // Reads deviceToHostConverterSection. Without it every read that reaches conversion
            // fails at the converter lookup.
            Section deviceToHostConverter = _Configuration.GetSection("deviceToHostConverterSection");

            if (deviceToHostConverter == null)
            {
                log.Error("Could not find deviceToHostConverterSection in configuration");
                return;
            }

            foreach (ElementTypeDefinition deviceToHostDefinition in deviceToHostConverter.Children.OfType<ElementTypeDefinition>())
            {
                RegisterDeviceToHostConverter(deviceToHostDefinition);
            }
        }

        #endregion "DeviceToHostConvertor Handle related methods"

        #region IDataSource
        public ModbusDataSource(NamedProperties connectionProperties)
        {
            // Stores the connection properties that Initialize later reads, and builds the
            // identity from the same properties. Initialize must still run before any I/O.
            ConnectionProperties = connectionProperties;
            Identity = new ModbusDeviceIdentity(connectionProperties);
            Identity.DeviceType = "PhysicalDevice";
        }

        /// <summary>
        /// Both the IModbusDataSource and the IDataSource views read and write the same base
        /// ConnectionProperties, so a value set through either interface is seen by Initialize.
        /// </summary>
        NamedProperties IModbusDataSource.ConnectionProperties
        {
            get
            {
                return ConnectionProperties;
            }
            set
            {
                ConnectionProperties = value;
            }
        }

        string IDataSource.DeviceID
        {
            // These explicit implementations forward directly to the base members without adding
            // behaviour.
            get { return base.DeviceID; }
            set { base.DeviceID = value; }
        }

        DeviceIdentity IDataSource.Identity
        {
            get { return base.Identity; }
            set { base.Identity = value; }
        }

        IConfiguration IDataSource.DeviceConfiguration
        {
            get { return base.DeviceConfiguration; }
        }
        bool IDataSource.isManualDisconnect
        {
            get { return base.isManualDisconnect; }
            set { base.isManualDisconnect = value; }
        }

        NamedProperties IDataSource.ConnectionProperties
        {
            get
            {
                return ConnectionProperties;
            }
            set
            {
                ConnectionProperties = value;
            }
        }


        /// <summary>
        /// Read method (sync)
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The values.</param>
        /// <param name="diagnosticInfos">The diagnostic infos.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">itemsToRead;Argument 'itemsToRead' must not be null!</exception>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, ItemValueResult[] values, DiagnosticInfo[] diagnosticInfos, int address)
        {
            // Groups only adjacent items that share a read handler. Handlers A, A, B, A give three
            // groups: [A, A], [B] and [A]. Each group is read with the given address. values must
            // be at least as long as itemsToRead, because results are stored at each item's index.
            Guard.ArgumentNotNull(itemsToRead, "itemsToRead");
            List<ItemCollection> groupedCollection = new List<ItemCollection>();
            ItemCollection currentItemsToRead = null;
            StatusCode statusCode = StatusCode.Bad;

            string readHandler = "";
            foreach (Item item in itemsToRead)
            {
                ModbusDataItemDefinition modbusDataItemDefinition = null;

                //get the data item definition from configuration
                try
                {
                    modbusDataItemDefinition = _Configuration.GetDataItemDefinition(item.Name);
                }
                catch (Exception e)
                {
                    // A failing definition lookup writes BadConfigurationError into this item's
                    // slot and skips it. The item then takes part in no group.
                    log.Error("Read ", e);

                    ItemValueResult valueResult = new ItemValueResult(item.Name,
                        StatusCode.BadConfigurationError.Code);

                    int currentIndex = itemsToRead.IndexOf(item);
                    values[currentIndex] = valueResult;

                    //continue to the next DB
                    continue;
                }

                //collect the items based on db_name and their data type
                //sending items with different data types will result in error
                if (currentItemsToRead != null && readHandler == modbusDataItemDefinition.ReadHandler)
                {
                    // An item joins the open group only while its handler matches the previous
                    // one; otherwise a new group is opened with this item first.
                    currentItemsToRead.Add(item);
                }
                else
                {
                    currentItemsToRead = new ItemCollection();
                    groupedCollection.Add(currentItemsToRead);
                    readHandler = modbusDataItemDefinition.ReadHandler;
                    //collect the items to read for different DB and data types separate
                    currentItemsToRead.Add(item);
                }
            }

            foreach (ItemCollection itemCollection in groupedCollection)
            {
                ItemValueResultCollection resultValueCollection = null;
                DiagnosticInfoCollection diagnosticInfoCollection = null;

                // The handler for a group is taken from its first item's definition, which is
                // valid because every item in the group shares that handler.
                ModbusDataItemDefinition modbusDataItemDefinition = _Configuration.GetDataItemDefinition(itemCollection[0].Name);

                try
                {
                    // A null handler from GetReadHandler makes this call throw
                    // NullReferenceException. The general catch logs it, and the group's slots
                    // keep their earlier values.
                    statusCode = GetReadHandler(modbusDataItemDefinition.ReadHandler).
                        Read(context, itemCollection, out resultValueCollection, out diagnosticInfoCollection, address);
                }
                catch (ModbusException e)
                {
                    log.Error("ModbusException in Read Function", e);
                }
                catch (Exception e)
                {
                    log.Error("Exception in Read Function", e);
                }

                //attach the result to the corresponding values using index
                foreach (Item item in itemCollection)
                {
                    int currentIndex = itemsToRead.IndexOf(item);
                    // Copies only results the handler returned under the item's name. Other slots
                    // stay as they were, possibly null.
                    if (values != null && values.Length > currentIndex && resultValueCollection != null && resultValueCollection.Contains(item.Name))
                    {
                        values[currentIndex] = resultValueCollection[item.Name];
                    }
                }
            }

            //check for bad result
            if (values != null)
            {
                // The first null slot turns the status into BadConfigurationError, and the first
                // non-good result supplies its own status. Example: results Good, BadTimeout, null
                // return BadTimeout. Only when every slot is Good does the status from the last
                // handler call survive.
                foreach (ItemValueResult result in values)
                {
                    if (result == null)
                    {
                        statusCode.Code = StatusCode.BadConfigurationError.Code;
                        break;
                    }
                    if (result != null && result.StatusCode != StatusCode.GoodCode)
                    {
                        statusCode = result.StatusCode;
                        break;
                    }
                }
            }

            return statusCode;
        }

        /// <summary>
        /// Read method (sync)
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The values.</param>
        /// <param name="diagnosticInfos">The diagnostic infos.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">itemsToRead;Argument 'itemsToRead' must not be null!</exception>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, ItemValueResult[] values, DiagnosticInfo[] diagnosticInfos)
        {
            // Unlike the address overload, items sharing a handler are grouped wherever they
            // appear, because the grouping is keyed by handler name. Items without a definition
            // are skipped. Their values slots stay null, and the final scan then reports
            // BadConfigurationError.
            Guard.ArgumentNotNull(itemsToRead, "itemsToRead");
            Dictionary<string, ItemCollection> groupedCollections = new Dictionary<string, ItemCollection>();
            StatusCode statusCode = StatusCode.Bad;

            foreach (Item item in itemsToRead)
            {
                ModbusDataItemDefinition modbusDataItemDefinition = null;

                //get the data item definition from configuration
                modbusDataItemDefinition = _Configuration.GetDataItemDefinition(item.Name);

                if (modbusDataItemDefinition != null)
                {
                    //collect the items based on db_name and their data type
                    //sending items with different data types will result in error

                    if (!groupedCollections.ContainsKey(modbusDataItemDefinition.ReadHandler))
                    {
                        //collect the items to read for different DB and data types separate
                        groupedCollections.Add(modbusDataItemDefinition.ReadHandler, new ItemCollection());
                    }

                    groupedCollections[modbusDataItemDefinition.ReadHandler].Add(item);
                }
            }

            try
            {
                /*
                 * This design flow supports only ReadHandlers designed for MuliReadHandler which can handle
                 * collection of items with which has same handler name 
                 * 
                 * For example:
                 * multiReadHandler has three items with handlername ReadHander1, ReadHander2, ReadHandler2
                 * since ReadHandle2 is have multipe items MultiReadHander will be applied as the Identical mapper
                 * 
                 * If we have recived the items from device modbus identical request as follow
                 * Read(ModbusFrame requestFrame)
                 * where requestFrame contains the Request Frame constructed by the Frame builder
                 * 
                 * If there are different logic to group items and iterate different converter definition for those items
                 * new logic can be added here instead of making Identical Mapper Send one item at a time
                 */

                foreach (KeyValuePair<string, ItemCollection> keyValuePair in groupedCollections)
                {
                    ItemValueResultCollection resultValueCollection = null;
                    DiagnosticInfoCollection diagnosticInfoCollection = null;
                    IReadHandler activeReadHandler = null;

                    // A null handler while the map holds entries skips the read for this group,
                    // but its results are not copied. An empty map stops all remaining groups with
                    // Bad.
                    activeReadHandler = GetReadHandler(keyValuePair.Key);
                    if (activeReadHandler != null)
                    {
                        statusCode = activeReadHandler.Read(context, keyValuePair.Value, out resultValueCollection, out diagnosticInfoCollection);
                    }
                    else if (m_ReadHandlerDictionay != null && m_ReadHandlerDictionay.Count == 0)
                    {
                        statusCode = StatusCode.Bad;
                        break;
                    }
                    //attach the result to the corresponding values using index
                    foreach (Item item in keyValuePair.Value)
                    {
                        int currentIndex = itemsToRead.IndexOf(item);
                        // The position in itemsToRead decides the slot. A negative index or a
                        // result missing by name leaves the slot untouched.
                        if (currentIndex >= 0 && values != null && values.Length > currentIndex && resultValueCollection != null && resultValueCollection.Contains(item.Name))
                        {
                            values[currentIndex] = resultValueCollection[item.Name];
                        }
                    }
                }
            }
            catch (ModbusException e)
            {
                log.Error("ModbusException in Read Function", e);
            }
            catch (Exception e)
            {
                log.Error("Exception in Read Function", e);
            }

            //check for bad result
            if (values != null)
            {
                // Same final scan as the address overload: the first null slot or the first
                // non-good result decides the status returned.
                foreach (ItemValueResult result in values)
                {
                    if (result == null)
                    {
                        statusCode.Code = StatusCode.BadConfigurationError.Code;
                        break;
                    }
                    if (result != null && result.StatusCode != StatusCode.GoodCode)
                    {
                        statusCode = result.StatusCode;
                        break;
                    }
                }
            }

            return statusCode;
        }

        /// <summary>
        /// Read methhod (async)
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The values.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns></returns>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values,
            out DiagnosticInfoCollection diagnosticInfo)
        {
            // Every item first gets a Bad result and a Bad diagnostic in input order. The handler
            // results overwrite these by position, so the outputs line up with itemsToRead even
            // when some items never reach a handler.
            Guard.ArgumentNotNull(itemsToRead, "itemsToRead");
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection(itemsToRead.Count);
            Dictionary<string, ItemCollection> groupedCollections = new Dictionary<string, ItemCollection>();
            StatusCode statusCode = StatusCode.Bad;

            foreach (Item item in itemsToRead)
            {
                DiagnosticInfo info = new DiagnosticInfo(StatusCode.BadCode);
                ItemValueResult resultValue = new ItemValueResult(item.Name, StatusCode.BadCode);
                ModbusDataItemDefinition modbusDataItemDefinition = null;

                //get the data item definition from configuration
                try
                {
                    modbusDataItemDefinition = _Configuration.GetDataItemDefinition(item.Name);

                    //collect the items based on db_name and their data type
                    //sending items with different data types will result in error
                    if (!groupedCollections.ContainsKey(modbusDataItemDefinition.ReadHandler))
                    {
                        //collect the items to read for different DB and data types separate
                        groupedCollections.Add(modbusDataItemDefinition.ReadHandler, new ItemCollection());
                    }
                    groupedCollections[modbusDataItemDefinition.ReadHandler].Add(item);
                }
                catch (ConfigurationException e)
                {
                    log.Error(e);
                    info = e.DiagnosticInfo;
                    resultValue.StatusCode = (StatusCode)e.DiagnosticInfo.StatusCode.Code;
                }
                diagnosticInfo.Add(info);
                values.Add(resultValue);
            }

            foreach (KeyValuePair<string, ItemCollection> keyValuePair in groupedCollections)
            {
                ItemValueResultCollection resultValueCollection = null;
                DiagnosticInfoCollection diagnosticInfoCollection = null;
                try
                {
                    // A read failure is only logged, which leaves this group's entries at their
                    // pre-filled Bad values.
                    statusCode = GetReadHandler(keyValuePair.Key).
                        Read(context, keyValuePair.Value, out resultValueCollection, out diagnosticInfoCollection);
                }
                catch (ModbusException e)
                {
                    log.Error(e.Message);
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                }
                //attach the result to the corresponding values using index


                for (int i = 0; i < keyValuePair.Value.Count; i++)
                {
                    // Handler results are matched to items by position i within the group. This
                    // relies on the handler returning its collections in the same order as the
                    // items it received.
                    int currentIndex = itemsToRead.IndexOf(keyValuePair.Value[i]);
                    if (resultValueCollection != null && resultValueCollection.Count > i)
                    {
                        values[currentIndex] = resultValueCollection[i];
                    }
                    if (diagnosticInfoCollection != null && diagnosticInfoCollection.Count > i)
                    {
                        diagnosticInfo[currentIndex] = diagnosticInfoCollection[i];
                    }
                }
            }


            // Returns the status of the last group read; the per-item outcome is in values and
            // diagnosticInfo.
            return statusCode;
        }



        /// <summary>
        /// Write method (sync)
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToWrite">The items to write.</param>
        /// <param name="results">The results.</param>
        /// <param name="diagnosticInfos">The diagnostic infos.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">itemsToWrite;Argument 'itemsToWrite' must not be null!</exception>
        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ItemResult[] results, DiagnosticInfo[] diagnosticInfos, int address)
        {
            // Writes each item one at a time through the item-level Write with the given address.
            // itemsToWrite, results and diagnosticInfos must all be non-null here, because they
            // are used without checks.
            StatusCode statusCode = StatusCode.Bad;

            foreach (ItemValue item in itemsToWrite)
            {
                ItemResult result = null;
                DiagnosticInfo diagnosticInfo = null;

                statusCode = Write(context, item, out result, out diagnosticInfo, address);
                int currentIndex = itemsToWrite.IndexOf(item);
                // Results and diagnostics are stored at the item's position only when that
                // position fits the caller's arrays. Entries beyond the array length are dropped.
                if (currentIndex != -1 && currentIndex < results.Length)
                {
                    results[currentIndex] = result;
                }

                if (currentIndex != -1 && currentIndex < diagnosticInfos.Length)
                {
                    diagnosticInfos[currentIndex] = diagnosticInfo;
                }
            }

            // Any item that produced no result gets a BadResponseWriteFailed result, so the scan
            // below sees a status for every written item.
            foreach (ItemValue item in itemsToWrite)
            {
                int currentIndex = itemsToWrite.IndexOf(item);
                if (currentIndex != -1 && currentIndex < results.Length && results[currentIndex] == null)
                {
                    ItemResult emptyItemResult = new ItemResult(new ItemIdentifier(item.Name));
                    emptyItemResult.StatusCode = StatusCode.BadResponseWriteFailed;
                    results[currentIndex] = emptyItemResult;
                }
            }

            // The first null entry gives BadResponseWriteFailed, and the first non-good result
            // supplies its own status. Example: results Good, BadCommunication return
            // BadCommunication. A null entry can still appear only when results is longer than
            // itemsToWrite.
            foreach (ItemResult result in results)
            {
                if (result == null)
                {
                    statusCode.Code = StatusCode.BadResponseWriteFailedCode;
                    break;
                }
                if (result != null && result.StatusCode != StatusCode.GoodCode)
                {
                    statusCode = result.StatusCode;
                    break;
                }
            }
            return statusCode;

        }

        /// <summary>
        /// Write methhod (async)
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToWrite">The items to write.</param>
        /// <param name="results">The results.</param>
        /// <param name="diagnosticInfos">The diagnostic infos.</param>
        /// <returns></returns>
        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ItemResult[] results, DiagnosticInfo[] diagnosticInfos)
        {
            StatusCode statusCode = StatusCode.Bad;
            try
            {
                // Same three passes as the address overload, using this data source's Address. A
                // null itemsToWrite returns Bad, and any exception is logged with the status
                // reached so far returned.
                if (itemsToWrite != null)
                {
                    foreach (ItemValue item in itemsToWrite)
                    {
                        ItemResult result = null;
                        DiagnosticInfo diagnosticInfo = null;

                        statusCode = Write(context, item, out result, out diagnosticInfo);
                        int currentIndex = itemsToWrite.IndexOf(item);
                        if (currentIndex != -1 && currentIndex < results.Length)
                        {
                            results[currentIndex] = result;
                        }

                        if (currentIndex != -1 && currentIndex < diagnosticInfos.Length)
                        {
                            diagnosticInfos[currentIndex] = diagnosticInfo;
                        }
                    }

                    foreach (ItemValue item in itemsToWrite)
                    {
                        int currentIndex = itemsToWrite.IndexOf(item);
                        if (currentIndex != -1 && currentIndex < results.Length && results[currentIndex] == null)
                        {
                            ItemResult emptyItemResult = new ItemResult(new ItemIdentifier(item.Name));
                            emptyItemResult.StatusCode = StatusCode.BadResponseWriteFailed;
                            results[currentIndex] = emptyItemResult;
                        }
                    }

                    foreach (ItemResult result in results)
                    {
                        if (result == null)
                        {
                            statusCode.Code = StatusCode.BadResponseWriteFailedCode;
                            break;
                        }
                        if (result != null && result.StatusCode != StatusCode.GoodCode)
                        {
                            statusCode = result.StatusCode;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Exception caught in Modbus Write Function", e);

            }
            return statusCode;
        }

        /// <summary>
        /// sets the connection parameters and updates connection and channel properties.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <returns></returns>
        public override void SetConnectionParameters(NamedProperties properties)
        {
            //set the new addresses to the channel properties and reset the modbus generator and settings modbus baudrate timeout
            //to add modulus of devices under a channel, this function will be used to modify channel properties
            if (properties.ContainsKey("ADDRESS") && ConnectionProperties.ContainsKey("ADDRESS") && properties["ADDRESS"] != ConnectionProperties["ADDRESS"])
            {

                // The address changes only when both the new and the current properties hold
                // ADDRESS and the values differ. The Address setter writes the identity, and the
                // ADDRESS entry is then synchronized when it differs.
                Address = Convert.ToInt32(properties["ADDRESS"]);
                if (Identity.ContainsKey("ADDRESS") && Identity["ADDRESS"] != properties["ADDRESS"])
                {
                    Identity["ADDRESS"] = properties["ADDRESS"];
                }
            }
            if (properties.ContainsKey("BAUDRATE") && ConnectionProperties.ContainsKey("BAUDRATE") && properties["BAUDRATE"] != ConnectionProperties["BAUDRATE"]
                && Identity.ContainsKey("BAUDRATE") && Identity["BAUDRATE"] != properties["BAUDRATE"])
            {
                // Baud rate, parity and stop bits are copied into the identity only when present
                // in both property sets, present in the identity, and actually changed.
                Identity["BAUDRATE"] = properties["BAUDRATE"];
            }

            if (properties.ContainsKey("PARITY") && ConnectionProperties.ContainsKey("PARITY") && properties["PARITY"] != ConnectionProperties["PARITY"]
                    && Identity.ContainsKey("PARITY") && Identity["PARITY"] != properties["PARITY"])
            {
                Identity["PARITY"] = properties["PARITY"];
            }

            if (properties.ContainsKey("STOP_BITS") && ConnectionProperties.ContainsKey("STOP_BITS") && properties["STOP_BITS"] != ConnectionProperties["STOP_BITS"]
                    && Identity.ContainsKey("STOP_BITS") && Identity["STOP_BITS"] != properties["STOP_BITS"])
            {
                Identity["STOP_BITS"] = properties["STOP_BITS"];
            }

            // The base implementation runs last, after the identity already reflects the new
            // values.
            base.SetConnectionParameters(properties);
        }

        #endregion

        #region IModbusDataSource
        public ModbusFrame GetModbusReadFrame(ModbusItem item)
        {
            // Casting to short wraps large values; for example, an address of 70000 becomes 4464.
            // The address overloads below apply the same cast to their argument.
            return m_ReadFrameBuilder.BuildFrame((short)Address, item);
        }

        public ModbusFrame GetModbusReadFrame(ModbusItem item, int address)
        {
            return m_ReadFrameBuilder.BuildFrame((short)address, item);
        }

        public ModbusFrame GetModbusWriteFrame(ModbusItemValue item)
        {
            return m_WriteFrameBuilder.BuildFrame((short)Address, item);
        }

        public ModbusFrame GetModbusWriteFrame(ModbusItemValue item, int address)
        {
            return m_WriteFrameBuilder.BuildFrame((short)address, item);
        }

        /// <summary>
        /// Sends the multiple requests at a time to channel and return the valid responses
        /// </summary>
        /// <param name="context"></param>
        /// <param name="requestItems"></param>
        /// <param name="responseItems"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns></returns>
        public StatusCode BulkDataExchange(OperationContext context, ModbusFrame[] requestItems, IOType[] requestTypes, ref ModbusFrame[] responseItems, out DiagnosticInfo diagnosticInfo, int address)
        {

            // Sends all requests in one channel query and parses the replies by position.
            // requestTypes must be as long as requestItems, and responseItems must have room for
            // every request. Status starts Good, so an empty request list still returns the
            // channel's code.
            StatusCode statusCode = StatusCode.Good;
            diagnosticInfo = new DiagnosticInfo();
            var cng = new ChannelQuery();
            ChannelResponse chRsp = null;

            //generate the query for the request frame items
            cng.BulkData = new List<byte[]>();
            try
            {
                for (int iterator = 0; iterator < requestItems.Length; iterator++)
                {
                    // Each request is encoded with the builder that matches its type, so reads and
                    // writes can share one bulk exchange.
                    byte[] message = (requestTypes[iterator] == IOType.Read) ?
                                             m_ReadMessageBuilder.BuildMessage(requestItems[iterator]) :
                                             m_WriteMessageBuilder.BuildMessage(requestItems[iterator]);
                    cng.BulkData.Add(message);
                }

                chRsp = _Channel.ExecuteQuerySync(cng, _CommunicationStatus == (int)ConnectionStatus.Connected ? context.NumberOfRetry : 1,
                        context.Priority);

                statusCode.Code = chRsp.StatusCode;
                diagnosticInfo = chRsp.DiagnosticInfo;

                if ((StatusCode)chRsp.StatusCode == StatusCode.Good && chRsp.BulkData != null)
                {
                    for (int iterator = 0; iterator < requestItems.Length; iterator++)
                    {
                        // Replies are expected in request order in BulkData. A mismatched slave
                        // address or function code stops parsing, and responses after the mismatch
                        // stay unparsed.
                        responseItems[iterator] = m_MessageParser.Parse(chRsp.BulkData[iterator]);
                        if (requestItems[iterator].SlaveAddress != responseItems[iterator].SlaveAddress
                            || requestItems[iterator].FunctionCode != responseItems[iterator].FunctionCode)
                        {
                            log.Error("Failed to get data from device.. Invalied response");
                            statusCode = new StatusCode(StatusCode.BadCode);
                            break;
                        }
                    }
                }

                //This is a work around which we are using till the Bulk Data Exchange is properly working
                //If the below logic is not used then the bulk data exchange call is failing,
                //Currently this fix is fixing the bulk watch issue in linear 7 meter.
                if (statusCode == StatusCode.Bad)
                {
                    // When the first exchange ends exactly Bad, the whole batch is sent again. If
                    // that answer is Good with bulk data, the batch is sent a third time and the
                    // third answer is the one parsed.
                    statusCode = new StatusCode(StatusCode.GoodCode);
                    chRsp = _Channel.ExecuteQuerySync(cng, _CommunicationStatus == (int)ConnectionStatus.Connected ? context.NumberOfRetry : 1,
                            context.Priority);

                    statusCode.Code = chRsp.StatusCode;
                    diagnosticInfo = chRsp.DiagnosticInfo;

                    if ((StatusCode)chRsp.StatusCode == StatusCode.Good && chRsp.BulkData != null)
                    {
                        chRsp = _Channel.ExecuteQuerySync(cng, _CommunicationStatus == (int)ConnectionStatus.Connected ? context.NumberOfRetry : 1,
                                     context.Priority);
                        for (int iterator = 0; iterator < requestItems.Length; iterator++)
                        {
                            responseItems[iterator] = m_MessageParser.Parse(chRsp.BulkData[iterator]);
                            if (requestItems[iterator].SlaveAddress != responseItems[iterator].SlaveAddress
                                || requestItems[iterator].FunctionCode != responseItems[iterator].FunctionCode)
                            {
                                log.Error("Failed to get data from device.. Invalied response");
                                statusCode = new StatusCode(StatusCode.BadCode);
                                break;
                            }
                        }
                    }
                }

                // Only timeout and communication failures mark the device NotConnected. Other bad
                // codes keep the current connection status.
                if (chRsp.StatusCode == StatusCode.BadTimeoutCode || chRsp.StatusCode == StatusCode.BadCommunicationCode)
                {
                    SetCommunicationStatus((int)ConnectionStatus.NotConnected);
                    log.Error("Failed to get data from device.. Error Code " + chRsp.StatusCode);
                }
                if (diagnosticInfo == null)
                {
                    // The channel's diagnostic is kept when present; otherwise one is built from
                    // the final status.
                    diagnosticInfo = new DiagnosticInfo((StatusCode)statusCode.Code);
                }
            }
            catch (Exception e)
            {
                log.Error(e);
                // Any exception returns Bad. This includes BulkData holding fewer replies than
                // requests, and a response array that is too short.
                statusCode = StatusCode.Bad;
            }

            return statusCode;
        }



        public StatusCode BulkDataExchange(OperationContext context, ModbusFrame[] requestItems, IOType[] requestTypes, ref ModbusFrame[] responseItems, out DiagnosticInfo diagnosticInfo)
        {


            // Same single exchange, parsing and connection handling as the overload above, but
            // without the repeated send when the first attempt ends Bad.
            StatusCode statusCode = StatusCode.Good;
            diagnosticInfo = new DiagnosticInfo();
            var cng = new ChannelQuery();
            ChannelResponse chRsp = null;

            //generate the query for the request frame items
            cng.BulkData = new List<byte[]>();
            try
            {
                for (int iterator = 0; iterator < requestItems.Length; iterator++)
                {
                    byte[] message = (requestTypes[iterator] == IOType.Read) ?
                                             m_ReadMessageBuilder.BuildMessage(requestItems[iterator]) :
                                             m_WriteMessageBuilder.BuildMessage(requestItems[iterator]);
                    cng.BulkData.Add(message);
                }

                chRsp = _Channel.ExecuteQuerySync(cng, _CommunicationStatus == (int)ConnectionStatus.Connected ? context.NumberOfRetry : 1,
                        context.Priority);

                statusCode.Code = chRsp.StatusCode;
                diagnosticInfo = chRsp.DiagnosticInfo;

                if ((StatusCode)chRsp.StatusCode == StatusCode.Good && chRsp.BulkData != null)
                {
                    for (int iterator = 0; iterator < requestItems.Length; iterator++)
                    {
                        responseItems[iterator] = m_MessageParser.Parse(chRsp.BulkData[iterator]);
                        if (requestItems[iterator].SlaveAddress != responseItems[iterator].SlaveAddress
                            || requestItems[iterator].FunctionCode != responseItems[iterator].FunctionCode)
                        {
                            log.Error("Failed to get data from device.. Invalied response");
                            statusCode = new StatusCode(StatusCode.BadCode);
                            break;
                        }
                    }
                }

                if (chRsp.StatusCode == StatusCode.BadTimeoutCode || chRsp.StatusCode == StatusCode.BadCommunicationCode)
                {
                    SetCommunicationStatus((int)ConnectionStatus.NotConnected);
                    log.Error("Failed to get data from device.. Error Code " + chRsp.StatusCode);
                }
                if (diagnosticInfo == null)
                {
                    diagnosticInfo = new DiagnosticInfo((StatusCode)statusCode.Code);
                }
            }
            catch (Exception e)
            {
                log.Error(e);
                statusCode = StatusCode.Bad;
            }

            return statusCode;
        }
        #endregion


        #region Called during DynamicDatatype change
        public void SetDatatoCache(string name, object value)
        {
            // Stores or overwrites the value under its name.
            _DataCacheDictinary[name] = value;
        }

        public bool GetDataFromCache(string name, out object value)
        {
            // Returns false and a null value for a name never stored.
            return _DataCacheDictinary.TryGetValue(name, out value);
        }
        #endregion
    }
}
