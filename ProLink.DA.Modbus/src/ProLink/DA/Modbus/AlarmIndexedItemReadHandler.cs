/*
 * Reads alarm values that share device registers by grouping the requested items by their
 * configured Index. For each index it writes the index to a write register and then reads the
 * registers that hold the selected alarm's state. Both bulk Read overloads first add a Bad
 * placeholder result and diagnostic for every item. They then map each item through its DataItem
 * definition to a ReadItem or SeverityItem register, issue one Write and one Read per index block,
 * and decode the raw integer according to the item's Categories. The single-item Read delegates to
 * the overload without an address, and the address overload passes its address only to the data
 * source Read.
 */
namespace ProLink.DA.Modbus
{
    using System.Linq;
    using Core.Configuration;
    using Core;

    /// <summary>
    /// Read handler for alarm-indexed items; it keeps no per-call state in fields, so each Read
    /// builds its own grouping and mapping dictionaries.
    /// </summary>
    public class AlarmIndexedItemReadHandler : IReadHandler
    {
        #region Class Instance Fields

        public string Name { get; set; }

        /// <summary>
        /// Source of every configuration lookup in this class (through ModbusConfiguration) and of
        /// the Write and Read calls made for each index block.
        /// </summary>
        private readonly IModbusDataSource m_DataSource;

        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

#endregion
        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="dataSource">Pass the DataSource object Modbus</param>
        public AlarmIndexedItemReadHandler(IModbusDataSource dataSource)
        {
            this.m_DataSource = dataSource;
        }

        /// <summary>
        /// Same flow as the three-argument Read, except that the given address is passed to the
        /// data source Read; the index Write is issued without it. Returns the status of the last
        /// Write or Read made, or Bad when nothing is processed.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            // Stays Bad when no block is processed, for example when itemsToRead is empty.
            StatusCode overallStatus = StatusCode.Bad;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // Groups the requested items by the Index of their alarm-indexed definition, so items
            // sharing an index cost one Write and one Read; for example, items with indexes 4, 4
            // and 7 give two blocks.
            System.Collections.Generic.Dictionary<int, ItemCollection> dictItems = new System.Collections.Generic.Dictionary<int, ItemCollection>();

            // This loop runs outside the try block, so an exception from a lookup here reaches the
            // caller instead of being logged. For example, a name whose definition is not
            // alarm-indexed casts to null and then throws on Index.
            foreach (Item item in itemsToRead)
            {
                ModbusAlarmIndexedDataItemDefinition dataItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) as ModbusAlarmIndexedDataItemDefinition;

                int index = dataItemDefinition.Index;
                if (!dictItems.ContainsKey(index))
                {
                    dictItems[index] = new ItemCollection();
                }

                dictItems[index].Add(item);

                // Every item gets a Bad result and diagnostic here, in request order. Later steps
                // only overwrite the results of items that are read, so skipped or failed items
                // keep Bad. The diagnostics added here are not changed again in this method.
                values.Add(new ItemValueResult(item.Name, (uint)StatusCode.Bad));
                diagnosticInfoCollection.Add(new DiagnosticInfo(StatusCode.Bad));
            }

            try
            {
                // it includes the ItemIdentifier of the DataItem and the Item used to read
                // Ex. KEY=DataItem VALUE=ReadItem Ex. <var key=".NET.Alarm.Group A.Active" value=".R.Alarm.Group A.Active" />
                System.Collections.Generic.Dictionary<string, string> dictItemsToRead = new System.Collections.Generic.Dictionary<string, string>();
                // Filled from the WriteItem element of the first item that gets this far without
                // an exception. It is then reused for the index Write of every later block,
                // including blocks whose items use other DataItem definitions.
                ModbusDataItemDefinition writeItemDefinition = null;

                foreach (var itemsBlock in dictItems)
                {
                    // clear the dictionary with the item values (read item / data item)
                    dictItemsToRead.Clear();

                    // Prepare the ModbusItemCollection and a dictionary relationating the ReadItems with the DataItems
                    ModbusItemCollection items = new ModbusItemCollection();

                    // Maps each item name in the block to a read register; an exception for one
                    // item is logged by the inner catch and the loop moves on to the next item.
                    foreach (string itemName in from itemName in itemsBlock.Value select itemName.Name)
                    {
                        try
                        {
                            string strReadItemName = string.Empty;
                            ModbusAlarmIndexedDataItemDefinition dataItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemName) as ModbusAlarmIndexedDataItemDefinition;

                            // The alarm-indexed definition points through its DataItem element to
                            // another definition, whose elements name the registers actually
                            // written and read.
                            ElementDefinition eleDataItemDefinition = dataItemDefinition.GetElement("DataItem") as ElementDefinition;
                            ModbusDataItemDefinition definition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(eleDataItemDefinition.Value);

                            // Active and Acknowledge both use the ReadItem register and differ
                            // only in the bit decoded below; Severity uses SeverityItem.
                            if (dataItemDefinition.Categories == "Active" || (dataItemDefinition.Categories == "Acknowledge"))
                            {
                                strReadItemName = "ReadItem";
                            }
                            else if (dataItemDefinition.Categories == "Severity")
                            {
                                strReadItemName = "SeverityItem";
                            }
                            else
                            {
                                // With no recognised category, the name suffix is the fallback,
                                // and it can only choose ReadItem. Such an item is still read, but
                                // the decode below matches no category, so its Value is not set
                                // while its timestamp and status are.
                                log.Error(string.Format("Read Categories is null for item {0}", itemName));

                                if (dataItemDefinition.Name.EndsWith("Active") || dataItemDefinition.Name.EndsWith("Acknowledge"))
                                {
                                    strReadItemName = "ReadItem";
                                }
                                else
                                {
                                    // Skipped items get no entry in dictItemsToRead and keep
                                    // their Bad placeholder.
                                    continue;
                                }
                            }

                            // A missing element leaves the item out of both the read list and the
                            // mapping, so it keeps its Bad placeholder.
                            ElementDefinition eleReadItem = definition.GetElement(strReadItemName) as ElementDefinition;
                            if (eleReadItem == null)
                            {
                                log.Error("eleReadItem is null");
                            }

                            if (eleReadItem != null)
                            {
                                // Several items can share one register, for example the Active and
                                // Acknowledge items of one alarm, so each register name is added
                                // to the block's read list only once.
                                if (items.IndexOf(eleReadItem.Value) == -1)
                                {
                                    ModbusDataItemDefinition rItemdef = m_DataSource.ModbusConfiguration.GetDataItemDefinition(eleReadItem.Value);
                                    items.Add(new ModbusItem(rItemdef));
                                }

                                // Dictionary.Add throws on a duplicate key, so a name requested
                                // twice in one block is mapped once, and the second attempt is
                                // logged by the inner catch.
                                dictItemsToRead.Add(itemName, eleReadItem.Value);
                            }

                            if (writeItemDefinition == null)
                            {
                                ElementDefinition eleWriteItem = definition.GetElement("WriteItem") as ElementDefinition;
                                writeItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(eleWriteItem.Value);
                            }
                        }
                        catch (System.Exception eS)
                        {
                            log.Error("Exception Captured", eS);
                        }
                    }

                    // Read/Write Data...
                    ModbusItemResult result = null;
                    DiagnosticInfo diagnosticInfo;

                    // Writes the block's Index to the write register; the Read below is issued
                    // only if this Write's result is Good. overallStatus is overwritten for every
                    // block, so the returned value reflects the last block.
                    overallStatus = m_DataSource.Write(context, new ModbusItemValue(writeItemDefinition, itemsBlock.Key), out result, out diagnosticInfo);
                    if (StatusCode.IsGood(result.StatusCode))
                    {
                        ModbusItemValueResultCollection itemValues = null;
                        DiagnosticInfoCollection itemDiagnosticInfoCollection = null;
                        // Reads each distinct register collected for this block once, passing the
                        // caller's address.
                        overallStatus = m_DataSource.Read(context, items, out itemValues, out itemDiagnosticInfoCollection, address);

                        if (StatusCode.IsGood(overallStatus))
                        {
                            foreach (string itemName in from itemName in itemsBlock.Value select itemName.Name)
                            {
                                // Items without a read mapping, because they were skipped or
                                // failed above, keep their Bad placeholder.
                                if (!dictItemsToRead.ContainsKey(itemName))
                                {
                                    continue;
                                }
                                // The read result is found by the register name recorded for this
                                // item, so items sharing a register decode from the same raw
                                // value.
                                ModbusItemValueResult itemValueResult = itemValues[itemValues.IndexOf(dictItemsToRead[itemName])];
                                ItemValueResult value = values[itemName];

                                ModbusAlarmIndexedDataItemDefinition dataItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemName) as ModbusAlarmIndexedDataItemDefinition;

                                // Raw register value as an integer; the item's category decides
                                // how it becomes the item's value.
                                int tmpResult = System.Convert.ToInt32(itemValueResult.Value);

                                // Active is true when bit 0 is set, and Acknowledge is true when
                                // bit 1 is clear. For example, raw 3 gives Active true and
                                // Acknowledge false, while raw 1 gives both true. Severity is the
                                // raw integer.
                                if (dataItemDefinition.Categories == "Active")
                                {
                                    value.Value = (tmpResult & 1) == 1;
                                }
                                else if (dataItemDefinition.Categories == "Acknowledge")
                                {
                                    value.Value = (tmpResult & 2) != 2;
                                }
                                else if (dataItemDefinition.Categories == "Severity")
                                {
                                    value.Value = tmpResult;
                                }

                                // The timestamp is the host's local time at decode. The status
                                // comes from the per-register read result, not from overallStatus.
                                value.Timestamp = System.DateTime.Now;
                                value.TimestampSpecified = true;
                                value.QualitySpecified = false;
                                value.StatusCode = (Core.StatusCode)itemValueResult.StatusCode;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An exception escaping the block loop is logged and stops the remaining blocks.
                // The results decoded so far and the placeholders are still returned, with the
                // status last assigned.
                log.Error("Exception in Read", ex);
            }
            return overallStatus;
        }

        #region IReadHandler Implementation

        /// <summary>
        /// Wraps the item in a collection, calls the three-argument overload and returns its first
        /// result and diagnostic. Index 0 exists whenever that call returns, because the
        /// placeholder loop adds one entry per item before any device access.
        /// </summary>
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueResultCollection tmpValues = null;
            DiagnosticInfoCollection tmpColletion = null;
            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(itemToRead);

            StatusCode statusCode = Read(context, itemsToRead, out tmpValues, out tmpColletion);

            result = tmpValues[0];
            diagnosticInfo = tmpColletion[0];

            return statusCode;
        }

        /// <summary>
        /// Same flow as the address overload, except that the data source Read is called without an
        /// address.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection )
        {
            StatusCode overallStatus = StatusCode.Bad;
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // Keys are alarm indexes; each value holds the requested items that share that index.
            System.Collections.Generic.Dictionary<int, ItemCollection> dictItems = new System.Collections.Generic.Dictionary<int, ItemCollection>();

            foreach (Item item in itemsToRead)
            {
                ModbusAlarmIndexedDataItemDefinition dataItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name) as ModbusAlarmIndexedDataItemDefinition;

                int index = dataItemDefinition.Index;
                if (!dictItems.ContainsKey(index))
                {
                    dictItems[index] = new ItemCollection();
                }

                dictItems[index].Add(item);

                values.Add(new ItemValueResult(item.Name, (uint)StatusCode.Bad));
                diagnosticInfoCollection.Add(new DiagnosticInfo(StatusCode.Bad));
            }
            try
            {
                // it includes the ItemIdentifier of the DataItem and the Item used to read
                // Ex. KEY=DataItem VALUE=ReadItem Ex. <var key=".NET.Alarm.Group A.Active" value=".R.Alarm.Group A.Active" />
                System.Collections.Generic.Dictionary<string, string> dictItemsToRead = new System.Collections.Generic.Dictionary<string, string>();

                ModbusDataItemDefinition writeItemDefinition = null;

                // Each index block gets its own Write and Read; a failed Write or Read in one
                // block does not stop the next, but it leaves that block's items Bad.
                foreach (var itemsBlock in dictItems)
                {
                    // clear the dictionary with the item values (read item / data item)
                    dictItemsToRead.Clear();

                    // Prepare the ModbusItemCollection and a dictionary relationating the ReadItems with the DataItems
                    ModbusItemCollection items = new ModbusItemCollection();

                    foreach (string itemName in from itemName in itemsBlock.Value select itemName.Name)
                    {
                        try
                        {
                            string strReadItemName = string.Empty;
                            ModbusAlarmIndexedDataItemDefinition dataItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemName) as ModbusAlarmIndexedDataItemDefinition;

                            ElementDefinition eleDataItemDefinition = dataItemDefinition.GetElement("DataItem") as ElementDefinition;
                            ModbusDataItemDefinition definition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(eleDataItemDefinition.Value);

                            // The category chosen here must match the decode branches below, or
                            // the read value is not applied to the item.
                            if (dataItemDefinition.Categories == "Active" || (dataItemDefinition.Categories == "Acknowledge"))
                            {
                                strReadItemName = "ReadItem";
                            }
                            else if (dataItemDefinition.Categories == "Severity")
                            {
                                strReadItemName = "SeverityItem";
                            }
                            else
                            {
                                log.Error(string.Format("Read Categories is null for item {0}", itemName));

                                if (dataItemDefinition.Name.EndsWith("Active") || dataItemDefinition.Name.EndsWith("Acknowledge"))
                                {
                                    strReadItemName = "ReadItem";
                                }
                                else
                                {
                                    // Skipped items have no read mapping and keep their Bad
                                    // placeholder.
                                    continue;
                                }
                            }

                            ElementDefinition eleReadItem = definition.GetElement(strReadItemName) as ElementDefinition;
                            if (eleReadItem == null)
                            {
                                log.Error("eleReadItem is null");
                            }

                            if (eleReadItem != null)
                            {
                                if (items.IndexOf(eleReadItem.Value) == -1)
                                {
                                    ModbusDataItemDefinition rItemdef = m_DataSource.ModbusConfiguration.GetDataItemDefinition(eleReadItem.Value);
                                    items.Add(new ModbusItem(rItemdef));
                                }

                                dictItemsToRead.Add(itemName, eleReadItem.Value);
                            }

                            // Only the first resolved WriteItem is kept; later items do not
                            // replace it.
                            if (writeItemDefinition == null)
                            {
                                ElementDefinition eleWriteItem = definition.GetElement("WriteItem") as ElementDefinition;
                                writeItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(eleWriteItem.Value);
                            }
                        }
                        catch (System.Exception eS)
                        {
                            log.Error("Exception Captured", eS);
                        }
                    }

                    // Read/Write Data...
                    ModbusItemResult result = null;
                    DiagnosticInfo diagnosticInfo;

                    // The Read below depends on this Write of the block's Index returning a Good
                    // result.
                    overallStatus = m_DataSource.Write(context, new ModbusItemValue(writeItemDefinition, itemsBlock.Key), out result, out diagnosticInfo);
                    if (StatusCode.IsGood(result.StatusCode))
                    {
                        ModbusItemValueResultCollection itemValues = null;
                        DiagnosticInfoCollection itemDiagnosticInfoCollection = null;
                        overallStatus = m_DataSource.Read(context, items, out itemValues, out itemDiagnosticInfoCollection);

                        // When this Read is not Good, the block's items keep their Bad
                        // placeholders.
                        if (StatusCode.IsGood(overallStatus))
                        {
                            foreach (string itemName in from itemName in itemsBlock.Value select itemName.Name)
                            {
                                if (!dictItemsToRead.ContainsKey(itemName))
                                {
                                    continue;
                                }
                                ModbusItemValueResult itemValueResult = itemValues[itemValues.IndexOf(dictItemsToRead[itemName])];
                                ItemValueResult value = values[itemName];

                                ModbusAlarmIndexedDataItemDefinition dataItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemName) as ModbusAlarmIndexedDataItemDefinition;

                                int tmpResult = System.Convert.ToInt32(itemValueResult.Value);

                                // Same bit rules: bit 0 set means Active, bit 1 clear means
                                // Acknowledge, and Severity is the raw value.
                                if (dataItemDefinition.Categories == "Active")
                                {
                                    value.Value = (tmpResult & 1) == 1;
                                }
                                else if (dataItemDefinition.Categories == "Acknowledge")
                                {
                                    value.Value = (tmpResult & 2) != 2;
                                }
                                else if (dataItemDefinition.Categories == "Severity")
                                {
                                    value.Value = tmpResult;
                                }

                                value.Timestamp = System.DateTime.Now;
                                value.TimestampSpecified = true;
                                value.QualitySpecified = false;
                                value.StatusCode = (Core.StatusCode)itemValueResult.StatusCode;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The error is logged and not rethrown; callers see it only through Bad results
                // and the returned status.
                log.Error("Exception in Read", ex);
            }
            return overallStatus;
        }
        #endregion
    }
}
