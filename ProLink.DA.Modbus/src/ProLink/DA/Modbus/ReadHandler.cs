/*
 * Resolves requested items to Modbus items using definitions from the data source's Modbus
 * configuration, reads them through the data source, and copies values, status codes and
 * diagnostics into the caller's result collections. A single item goes through
 * ReadSingleModbusItem. Two or more items are resolved one by one, read in one data source call,
 * and matched back to the request by name. One overload also forwards a device address. Read is
 * virtual, so derived handlers can replace it and still call these overloads for their dependent
 * items.
 */
namespace ProLink.DA.Modbus
{
    using System;


    using NLog;
    using ProLink.Core;
    using ProLink.Core.Configuration;
    using ProLink.Core.Util;

    public class ReadHandler : IReadHandler
    {
        /// <summary>
        /// Supplies both the Modbus configuration used to resolve item names and the read calls; it
        /// is set only by the constructor.
        /// </summary>
        protected IModbusDataSource m_DataSource;

        #region Properties

        public string Name { get; set; }
    
        #endregion

        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        #region Constructors and Destructors

        public ReadHandler(IModbusDataSource dataSource)
        {
            this.m_DataSource = dataSource;
        }

        #endregion

        /// <summary>
        /// Unlike the collection overloads, this does not catch a failed definition lookup, so that
        /// exception reaches the caller. The Bad diagnostic set here is replaced by the one
        /// ReadSingleModbusItem returns, and the result keeps the requested item's client and
        /// server handles.
        /// </summary>
        public virtual StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo)
        {
            result = new ItemValueResult(itemToRead.Name, (uint)StatusCode.Bad);
            diagnosticInfo = new DiagnosticInfo((uint)StatusCode.Bad);
            
            result.ClientHandle = itemToRead.ClientHandle;
            result.ServerHandle = itemToRead.ServerHandle;

            ModbusItem modbusItem = new ModbusItem(m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToRead.Name));
            ModbusItemValueResult modbusItemValueResult = null;
            
            StatusCode retVal = m_DataSource.ReadSingleModbusItem(context, modbusItem, out modbusItemValueResult, out diagnosticInfo);

            // Value and status come from the Modbus result; the timestamp is the local time of
            // this copy.
            result.Timestamp = DateTime.Now;
            result.TimestampSpecified = true;
            result.QualitySpecified = false;
            result.Value = modbusItemValueResult.Value;
            result.StatusCode = modbusItemValueResult.StatusCode;

            return retVal;
        }

        /// <summary>
        /// Uses the same resolution and mapping as the overload without an address, but passes the
        /// address to the data source read. Every requested item gets its own result entry,
        /// duplicates included.
        /// </summary>
        public virtual StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            #region preconditions asserts
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            #endregion preconditions asserts

            diagnosticInfoCollection = new DiagnosticInfoCollection();
            values = new ItemValueResultCollection();

            ModbusItemCollection modbusitemSet = new ModbusItemCollection();
            ModbusItemValueResultCollection modbusItemValueResultCollection = null;
            DiagnosticInfoCollection modbusDiagnosticinfoCollection = null;
            foreach (Item item in itemsToRead)
            {
                // Each entry starts Bad with a Bad diagnostic. An item whose definition fails to
                // resolve is left out of the Modbus read and keeps this state, or takes the status
                // and diagnostic carried by a ConfigurationException.
                ItemValueResult result = new ItemValueResult(item.Name, (uint)StatusCode.Bad);
                DiagnosticInfo diagnosticInfo = new DiagnosticInfo((uint)StatusCode.Bad);
                result.ClientHandle = item.ClientHandle;
                result.ServerHandle = item.ServerHandle;
                try
                {
                    ModbusItem modbusItem = new ModbusItem(m_DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name));
                    modbusitemSet.Add(modbusItem);
                }
                catch(ConfigurationException e)
                {
                    log.Error(e);
                    result.StatusCode = e.StatusCode;
                    diagnosticInfo = e.DiagnosticInfo;

                }
                catch(Exception e)
                {
                    log.Error(e);
                }
                values.Add(result);
                diagnosticInfoCollection.Add(diagnosticInfo);
            }

            // The address goes only to the data source; which items are read is still decided by
            // modbusitemSet.
            StatusCode retVal = m_DataSource.Read(context, modbusitemSet, out modbusItemValueResultCollection, out modbusDiagnosticinfoCollection, address);

            for( int i =0;i < modbusItemValueResultCollection.Count; i++)
            {
                ModbusItemValueResult result  = modbusItemValueResultCollection[i];

                // IndexOf finds the first requested item with the result's name, and values was
                // filled in request order, so each result lands on its item's entry.
                int index = itemsToRead.IndexOf( result.Tag.Name );

                values[index].Timestamp = DateTime.Now;
                values[index].TimestampSpecified = true;
                values[index].QualitySpecified = false;
                values[index].Value = result.Value;
                values[index].StatusCode = result.StatusCode;
                diagnosticInfoCollection[index] = modbusDiagnosticinfoCollection[i];
            }
            return retVal;
        }

        /// <summary>
        /// Requires a non-empty collection. One item is delegated to the single-item overload and
        /// returned at once, so the mapping loop below runs only for two or more items.
        /// </summary>
        public virtual StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            #region preconditions asserts
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            #endregion preconditions asserts

            diagnosticInfoCollection = new DiagnosticInfoCollection();
            values = new ItemValueResultCollection();

            StatusCode retVal;
            ModbusItemCollection modbusitemSet = new ModbusItemCollection();
            ModbusItemValueResultCollection modbusItemValueResultCollection = null;
            DiagnosticInfoCollection modbusDiagnosticinfoCollection = null;

            // The single-item path lets a failed definition lookup throw, while the multi-item
            // path below logs it and leaves that item Bad.
            if (itemsToRead.Count == 1)
            {
                    ItemValueResult modbusResult = null;
                    DiagnosticInfo modbusDiagnosticinfo = null;
                    retVal = Read(context, itemsToRead[0], out modbusResult, out modbusDiagnosticinfo);
                    values.Add(modbusResult);
                    diagnosticInfoCollection.Add(modbusDiagnosticinfo);
                    return retVal;
            }
            else
            {
                foreach (Item item in itemsToRead)
                {
                    ItemValueResult result = new ItemValueResult(item.Name, (uint)StatusCode.Bad);
                    DiagnosticInfo diagnosticInfo = new DiagnosticInfo((uint)StatusCode.Bad);
                    result.ClientHandle = item.ClientHandle;
                    result.ServerHandle = item.ServerHandle;
                    try
                    {
                        ModbusItem modbusItem = new ModbusItem(m_DataSource.ModbusConfiguration.GetDataItemDefinition(item.Name));
                        modbusitemSet.Add(modbusItem);
                    }
                    catch(ConfigurationException e)
                    {
                        log.Error(e);
                        result.StatusCode = e.StatusCode;
                        diagnosticInfo = e.DiagnosticInfo;
                    }
                    catch(Exception e)
                    {
                        log.Error(e);
                    }
                    values.Add(result);
                    diagnosticInfoCollection.Add(diagnosticInfo);
                }

                // Items with unresolved definitions were not added, so fewer results can come back
                // than were requested. For items A, B, C with B unresolved, the results for A and
                // C go to indexes 0 and 2, and B keeps its Bad entry.
                retVal = m_DataSource.Read(context, modbusitemSet, out modbusItemValueResultCollection, out modbusDiagnosticinfoCollection);
           }
            
            for (int i = 0; i < modbusItemValueResultCollection.Count; i++)
            {
                ModbusItemValueResult result = modbusItemValueResultCollection[i];

                int index = itemsToRead.IndexOf(result.Tag.Name);
                values[index].Timestamp = DateTime.Now;
                values[index].TimestampSpecified = true;
                values[index].QualitySpecified = false;
                values[index].Value = result.Value;
                values[index].StatusCode = result.StatusCode;
                // The diagnostic at position i of the Modbus read replaces the placeholder
                // diagnostic of the matched item.
                diagnosticInfoCollection[index] = modbusDiagnosticinfoCollection[i];
            }

            return retVal;
        }
    }
}
