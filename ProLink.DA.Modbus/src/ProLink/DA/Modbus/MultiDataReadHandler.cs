/*
 * Reads values that sit behind an index register. For each requested item it resolves the
 * multi-data definition and follows its DataItem reference to a definition that names a
 * WriteIndexItem and a ReadItem. It writes the item's Index to the first and, only if that write
 * is good, reads the second. One result and one diagnostic are appended per item in request order.
 * The returned status is the last one assigned during the loop, or Bad when no items are given.
 */
using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Configuration;
using NLog;

namespace ProLink.DA.Modbus
{
    public class MultiDataReadHandler : IReadHandler
    {
        #region Fields

        private readonly IModbusDataSource m_DataSource;
        public string Name { get; set; }

        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        #endregion


        #region Constructor

        public MultiDataReadHandler(IModbusDataSource dataSource)
        {
            m_DataSource = dataSource;
        }

        #endregion


        #region Public

        /// <summary>
        /// This handler does not support the address overload; it throws every time.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Wraps the single item in a collection and returns the first result and diagnostic, which
        /// the collection read adds for every item, even a failed one.
        /// </summary>
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueResultCollection valueCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;

            ItemCollection valueToRead = new ItemCollection();
            valueToRead.Add(itemToRead);

            StatusCode code = Read(context, valueToRead, out valueCollection, out diagnosticInfoCollection);
            result = valueCollection[0];
            diagnosticInfo = diagnosticInfoCollection[0];

            return code;
        }

        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Starts as Bad so that an empty request returns Bad; each write or read overwrites
            // it, so the returned code reflects the last operation, not all items.
            StatusCode StatuCode = StatusCode.Bad;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            foreach (Item itemToRead in itemsToRead)
            {
                // Each item starts as Bad with the caller's client and server handles copied, so a
                // failure before the read still yields an entry the caller can match.
                DiagnosticInfo diagnosticInfo = new DiagnosticInfo(StatusCode.Bad);
                ItemValueResult itemValueRetturned = new ItemValueResult(new ItemIdentifier(itemToRead.Name), (uint)StatusCode.Bad);
                itemValueRetturned.ClientHandle = itemToRead.ClientHandle;
                itemValueRetturned.ServerHandle = itemToRead.ServerHandle;

                try
                {
                    //Get ModbusItem
                    var itemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToRead.Name) as ModbusMultiDataItemDefinition;
                    //Get References To Definition Of Item And Of Index
                    var itemReference = itemDefinition.GetElement(@"DataItem") as ElementDefinition;
                    var itemModbusDefinition = this.m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemReference.Value);

                    var readReference = itemModbusDefinition.GetElement(@"ReadItem") as ElementDefinition;
                    var writeIndexReference = itemModbusDefinition.GetElement(@"WriteIndexItem") as ElementDefinition;

                    var readItem = this.m_DataSource.ModbusConfiguration.GetDataItemDefinition(readReference.Value);
                    var writeIndex = this.m_DataSource.ModbusConfiguration.GetDataItemDefinition(writeIndexReference.Value);
                    // The index value comes from the requested item's own definition, while the
                    // register it is written to comes from the referenced definition.
                    var modbusItemValue = new ModbusItemValue(writeIndex, itemDefinition.Index);

                    ModbusItemResult result = null;
                    StatuCode = m_DataSource.Write(context, modbusItemValue, out result, out diagnosticInfo);

                    ModbusItemValueResult readValueResult = null;
                    // If the index write is not good, the item keeps its Bad status, carries the
                    // write's diagnostics and gets no timestamp.
                    if (StatusCode.IsGood(StatuCode))
                    { 
                        StatuCode = m_DataSource.Read(context, new ModbusItem(readItem), out readValueResult, out diagnosticInfo);

                        itemValueRetturned.Timestamp = DateTime.Now;
                        itemValueRetturned.TimestampSpecified = true;
                        itemValueRetturned.QualitySpecified = false;

                        // The item status comes from the read result itself, so a failed read is
                        // reported here even though a timestamp has been set.
                        itemValueRetturned.StatusCode = (uint)readValueResult.StatusCode;
                        itemValueRetturned.Value = readValueResult.Value;
                    }
                }
                catch (ConfigurationException ex)
                {
                    log.Error(ex);
                    itemValueRetturned.StatusCode = (uint)ex.StatusCode;
                    diagnosticInfo = ex.DiagnosticInfo;
                }

                values.Add(itemValueRetturned);
                diagnosticInfoCollection.Add(diagnosticInfo);
            }

            return StatuCode;
        }
        #endregion
    }
}
