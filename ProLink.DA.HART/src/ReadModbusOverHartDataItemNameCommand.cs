/*
 * Returns one value, "ModbusDataItemName", whatever items were requested, and always with
 * StatusCode(0). The name stored in that configuration definition, set by
 * ReadModbusOverHartCommand, is looked up in the device's "dataItemSection". A found element
 * yields its label, or the stored name when the label is blank, passed through the string
 * provider. A missing element yields the provider's string for "NotAvailable".
 */
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.DA.Modbus;

namespace ProLink.DA.HART
{
    public class ReadModbusOverHartDataItemNameCommand : HartCommand
    {
        public ReadModbusOverHartDataItemNameCommand()
        {
        }

        public ReadModbusOverHartDataItemNameCommand(IDataSource dataSource
            , HartCommandDefinition tag
            , HartConfiguration config
            , IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode result = new StatusCode(0);

            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            DataItemDefinition dataItemName = Configuration.GetDataItemDefinition("ModbusDataItemName");
            // The cast gives null when the element is not a DataItemDefinition, and that case
            // takes the "NotAvailable" branch.
            DataItemDefinition modbusItemDef = DataSource.DeviceConfiguration.GetSection("dataItemSection").GetElement(dataItemName.Value) as DataItemDefinition;

            ItemValueResult result2 = new ItemValueResult();
            result2.Name = "ModbusDataItemName";
            if (modbusItemDef != null)
            {
                // A blank or whitespace label falls back to the stored name, so the result is
                // never empty text from a blank label.
                if (!string.IsNullOrWhiteSpace(modbusItemDef.Label))
                {
                    result2.Value = DeviceIdentity.stringProvider.GetString(modbusItemDef.Label);
                }
                else
                {
                    result2.Value = DeviceIdentity.stringProvider.GetString(dataItemName.Value.ToString());
                }
            }
            else
            {
                result2.Value = DeviceIdentity.stringProvider.GetString("NotAvailable");
            }

            values.Add(result2);

            return result;
        }
    }
}
