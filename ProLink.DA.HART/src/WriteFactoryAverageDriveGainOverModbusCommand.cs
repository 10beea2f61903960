/*
 * Writes the first item's value to the device in one call to the inherited _datasource. That call
 * sends three items in order: the data type K_FLOAT, the starting address 4517, and
 * ModbusDataValue carrying the value. The data source's status and results are returned unchanged.
 * ReadFactoryAverageDriveGainOverModbusCommand reads back the same type and address.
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
    public class WriteFactoryAverageDriveGainOverModbusCommand : HartCommand
    {
        public WriteFactoryAverageDriveGainOverModbusCommand()
            :base()
        { }

        public WriteFactoryAverageDriveGainOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            ItemValueCollection modbusItemsToWrite = new ItemValueCollection();

            ItemValue item = new ItemValue("ModbusOverHartDataType", HartDataType.K_FLOAT);
            modbusItemsToWrite.Add(item);

            item = new ItemValue("ModbusOverHartStartingAddress", 4517);
            modbusItemsToWrite.Add(item);

            // The caller must pass at least one item; only the value of the first is sent, and any
            // further items are ignored.
            item = new ItemValue("ModbusDataValue", itemsToWrite[0].Value);
            modbusItemsToWrite.Add(item);

            results = new ItemResultCollection();

            return _datasource.Write(context, modbusItemsToWrite, out results, out diagnosticInfo);
        }
    }
}
