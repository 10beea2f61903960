/*
 * Reads configuration slot register items. Each item's definition is resolved from the data
 * source's Modbus configuration, the resolved set is read in one data source call with a final
 * argument of true, and each returned value and diagnostic is copied back to its item's position
 * in the request. The single-item read wraps the item in a collection and takes the same path. The
 * overload taking an address is not supported.
 */
namespace ProLink.DA.Modbus
{
    using System;
    using System.Linq;

    using NLog;
    using ProLink.Core;
    using ProLink.Core.Configuration;
    using ProLink.Core.Util;

    public class ConfigSlotRegisterReadHandler : IReadHandler
    {
        protected IModbusDataSource m_DataSource;

        #region Properties

        public string Name { get; set; }

        #endregion

        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        #region Constructors and Destructors

        public ConfigSlotRegisterReadHandler(IModbusDataSource dataSource)
        {
            this.m_DataSource = dataSource;
        }

        #endregion

        /// <summary>
        /// Takes the first entry of each output collection; both exist because the collection read
        /// adds an entry for the one requested item.
        /// </summary>
        public virtual StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueResultCollection itemValueResultCollection = null;
            DiagnosticInfoCollection diagnosticInfoCol = null;
            ItemCollection itemCol = new ItemCollection();
            itemCol.Add(itemToRead);
            StatusCode retVal = Read(context, itemCol, out itemValueResultCollection, out diagnosticInfoCol);
            result = itemValueResultCollection[0];
            diagnosticInfo = diagnosticInfoCol[0];
            return retVal;

        }

        /// <summary>
        /// Always throws NotSupportedException; callers must use the overloads without an address.
        /// </summary>
        public virtual StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            throw new NotSupportedException();
        }

        public virtual StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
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
                // Each item starts Bad, so one whose definition cannot be resolved stays Bad. A
                // ConfigurationException also supplies its own status code and diagnostic, while
                // any other exception is only logged.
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
                
                // A name already present gets no second result entry, while a diagnostic is still
                // added for every item.
                if(!values.Contains(item.Name))
                {
                    values.Add(result);
                }
                diagnosticInfoCollection.Add(diagnosticInfo);
            }

            // Only items whose definitions resolved are in modbusitemSet, so fewer results come
            // back than items requested when a lookup failed. The true argument is passed through
            // to the data source as is.
            StatusCode retVal = m_DataSource.Read(context, modbusitemSet, out modbusItemValueResultCollection, out modbusDiagnosticinfoCollection, true);
            for (int i = 0; i < modbusItemValueResultCollection.Count; i++)
            {
                ModbusItemValueResult result = modbusItemValueResultCollection[i];
                
                // Results are matched back by name rather than position. For example, requesting
                // A, B, C where B fails to resolve sends only A and C; their results land at
                // indexes 0 and 2, and B keeps its Bad entry at 1.
                int index = itemsToRead.IndexOf(result.Tag.Name);
                
                // The timestamp is the local time at which the result is copied, not a time
                // reported by the device.
                values[index].Timestamp = DateTime.Now;
                values[index].TimestampSpecified = true;
                values[index].QualitySpecified = false;
                values[index].Value = result.Value;
                values[index].StatusCode = result.StatusCode;
                diagnosticInfoCollection[index] = modbusDiagnosticinfoCollection[i];
            }
            return retVal;
        }
    }
}
