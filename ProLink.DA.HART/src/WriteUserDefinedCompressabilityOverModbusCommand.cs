/*
 * Writes a floating-point value to the device in one _datasource Write of three items, in this
 * order: the data type K_FLOAT, the starting address 4183, and ModbusDataValue carrying
 * itemsToWrite[0].Value. Status, results and diagnostics all come straight from that call.
 * ReadUserDefinedCompressabilityOverModbusCommand reads back the same type and address.
 */
using GalravioDAHartDLLLib;
using System.IO.Ports;
using NLog;
using Ninject;
using ProLink.Core.Configuration;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class WriteUserDefinedCompressabilityOverModbusCommand : HartCommand
    {
        public WriteUserDefinedCompressabilityOverModbusCommand()
            :base()
        { }

        public WriteUserDefinedCompressabilityOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            ItemValueCollection modbusItemsToWrite = new ItemValueCollection();

            ItemValue item = new ItemValue("ModbusOverHartDataType", HartDataType.K_FLOAT);
            modbusItemsToWrite.Add(item);

            item = new ItemValue("ModbusOverHartStartingAddress", 4183);
            modbusItemsToWrite.Add(item);

            // Only the first item is sent, so the caller is expected to pass a collection with a
            // single item.
            item = new ItemValue("ModbusDataValue", itemsToWrite[0].Value);
            modbusItemsToWrite.Add(item);

            results = new ItemResultCollection();

            // The caller's context is passed on unchanged to the data source.
            return _datasource.Write(context, modbusItemsToWrite, out results, out diagnosticInfo);
        }
    }
}
