/*
 * Writes the first item's value to the device with one _datasource Write of three items: the data
 * type K_UINT16, the starting address 2601, and ModbusDataValue holding that value. The status and
 * results of that call go back to the caller as they are. ReadGSVUnitBOverModbusCommand reads from
 * the same type and address.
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
    public class WriteGasUnitsOverModbusCommand : HartCommand
    {
        public WriteGasUnitsOverModbusCommand()
            :base()
        { }

        public WriteGasUnitsOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            ItemValueCollection modbusItemsToWrite = new ItemValueCollection();

            ItemValue item = new ItemValue("ModbusOverHartDataType", HartDataType.K_UINT16);
            modbusItemsToWrite.Add(item);

            item = new ItemValue("ModbusOverHartStartingAddress", 2601);
            modbusItemsToWrite.Add(item);

            item = new ItemValue("ModbusDataValue", itemsToWrite[0].Value);
            modbusItemsToWrite.Add(item);

            // This new collection is replaced by the Write's out argument, so the caller sees the
            // results that the data source produced.
            results = new ItemResultCollection();

            return _datasource.Write(context, modbusItemsToWrite, out results, out diagnosticInfo);
        }
    }
}
