/*
 * Writes the compressibility-calculation enable setting through the Modbus-over-HART items. It
 * sends data type 1, starting address 442 and the value in one ax.Write call, which is the type
 * and address ReadEnableCompressabilityOverModbusCommand reads back.
 */
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;


namespace ProLink.DA.HART
{
    public class WriteEnableCompressabilityOverModbusCommand : HartCommand
    {
        public WriteEnableCompressabilityOverModbusCommand()
        {

        }

        public WriteEnableCompressabilityOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {

        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            ItemValueCollection writeItems = new ItemValueCollection();
            ItemValue item = new ItemValue("ModbusOverHartDataType", 1);
            writeItems.Add(item);
            item = new ItemValue("ModbusOverHartStartingAddress", 442);
            writeItems.Add(item);

            // Only the first item's Value is used, so itemsToWrite must hold at least one entry.
            // Its name is ignored and any further items are dropped.
            item = new ItemValue("ModbusDataValue", itemsToWrite[0].Value);
            writeItems.Add(item);

            results = new ItemResultCollection();
            // The type and address precede the value in the collection. The status, results and
            // diagnostics all come straight from this call.
            return ax.Write(context, writeItems, out results, out diagnosticInfo);
        }
    }
}
