/*
 * Reads a boolean value from the device through the inherited _datasource. A Write sends the data
 * type K_BOOL and the starting address 441, and the ModbusDataValue item is read only if that
 * Write succeeds. The single value read is then set on one output entry for each requested item.
 * WriteSaveDensityOffsetOverModbusCommand writes to the same type and address.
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
    public class ReadSaveDensityOffsetOverModbusCommand : HartCommand
    {
         public ReadSaveDensityOffsetOverModbusCommand()
            :base()
        { }

        public ReadSaveDensityOffsetOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            // itemsToRead must hold at least one item, because the outputs below are built from
            // it; this check runs before anything is sent to the device.
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            ItemValueCollection valuesToWrite = new ItemValueCollection();

            ItemValue item = new ItemValue("ModbusOverHartDataType", HartDataType.K_BOOL);
            valuesToWrite.Add(item);

            item = new ItemValue("ModbusOverHartStartingAddress", 441);
            valuesToWrite.Add(item);

            ItemResultCollection responses = new ItemResultCollection();

            // A failed Write ends the read with its status, before the value is read.
            status = _datasource.Write(context, valuesToWrite, out responses, out diagnosticInfo);
            if (status != StatusCode.Good)
            {
                return status;
            }
           
            ItemValueResult result = new ItemValueResult();
            DiagnosticInfo d = new DiagnosticInfo();
            _datasource.Read(context, new Item("ModbusDataValue"), out result, out d);
              
            // Each output carries the name of the item that was requested.
            foreach (Item requested in itemsToRead)
            {
                ItemValueResult output = new ItemValueResult(requested.Name);
                output.Value = result.Value;
                values.Add(output);
            }

            // Good here, because only a failed Write changes status.
            return status;
        }
    }
}
