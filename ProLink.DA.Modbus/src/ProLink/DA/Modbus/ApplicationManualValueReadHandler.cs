/*
 * Answers read requests with values held in the Modbus configuration instead of reading the
 * device. The single-item overload wraps the item in a one-element collection, calls the
 * collection overload and unwraps the first result and diagnostic. The collection overload looks
 * up each item name's definition and adds one result and one empty diagnostic per item, in input
 * order. The overload that takes an address always throws NotSupportedException.
 */
using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

namespace ProLink.DA.Modbus
{
    public class ApplicationManualValueReadHandler : ReadHandlerBase, IReadHandler
    {
        public ApplicationManualValueReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public StatusCode Read(OperationContext context, ItemCollection itemsToRead,
            out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection,
            int address)
        {
            // Address-based reads are not offered by this handler, so any caller using this
            // overload gets an exception.
            throw new NotSupportedException();
        }

        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            ItemCollection inputItens = new ItemCollection();
            inputItens.Add(itemToRead);
            var status = Read(context, inputItens, out values, out diagnosticInfoCollection);
            // Index 0 always exists here because the collection overload adds exactly one result
            // and one diagnostic for each input item.
            result = values[0];
            diagnosticInfo = diagnosticInfoCollection[0];
            return status;
        }

        public StatusCode Read(OperationContext context, ItemCollection itemsToRead,
                                out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Never changed below, so the call returns Good even when no item is found; a missing
            // definition shows only in that item's own result status.
            var status = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // Values come from the configuration, not the device; each result has status
            // 0x80000000 unless a definition is found, in which case its value is filled in
            // and its status is good.
            foreach (string itemName in (from itemname in itemsToRead select itemname.Name))
            {
                var item = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemName);
                var result = new ItemValueResult(itemName, item != null ? StatusCode.GoodCode : StatusCode.BadCode);
                if (item != null)
                {
                    result.Value = item.Value;
                }

                values.Add(result);
                diagnosticInfoCollection.Add(new DiagnosticInfo());
            }

            return status;
        }
    }
}
