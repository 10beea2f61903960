/*
 * Writes a boolean to the device by sending three items in one _datasource Write: the data type
 * K_BOOL, the starting address 441, and ModbusDataValue holding the first requested item's value.
 * The data source's status is returned directly. ReadSaveDensityOffsetOverModbusCommand reads the
 * same type and address.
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
    public class WriteSaveDensityOffsetOverModbusCommand : HartCommand
    {
        public WriteSaveDensityOffsetOverModbusCommand()
            :base()
        { }

        public WriteSaveDensityOffsetOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            ItemValueCollection modbusItemsToWrite = new ItemValueCollection();

            ItemValue item = new ItemValue("ModbusOverHartDataType", HartDataType.K_BOOL);
            modbusItemsToWrite.Add(item);

            item = new ItemValue("ModbusOverHartStartingAddress", 441);
            modbusItemsToWrite.Add(item);

            // The value is passed on as given, with no conversion to bool here; at least one item
            // must be supplied, and only the first is sent.
            item = new ItemValue("ModbusDataValue", itemsToWrite[0].Value);
            modbusItemsToWrite.Add(item);

            results = new ItemResultCollection();

            return _datasource.Write(context, modbusItemsToWrite, out results, out diagnosticInfo);
        }
    }
}
