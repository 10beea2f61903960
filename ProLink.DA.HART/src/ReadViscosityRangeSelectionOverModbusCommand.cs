/*
 * Reads an unsigned 16-bit value from the device through the inherited _datasource in two steps. A
 * Write sends the data type K_UINT16 and the starting address 4165, and then the ModbusDataValue
 * item is read. status is overwritten by both calls and checked after each one, so the first
 * status that is not Good is the one returned. The value goes out as one entry named
 * MBUS_ViscRangeSelIndex_Hart.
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
    public class ReadViscosityRangeSelectionOverModbusCommand : HartCommand
    {
         public ReadViscosityRangeSelectionOverModbusCommand()
            :base()
        { }

        public ReadViscosityRangeSelectionOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;

            values = new ItemValueResultCollection();
            // An out parameter must be set on every path, so diagnosticInfo is assigned before the
            // Write; the Write then replaces it with the data source's diagnostics.
            diagnosticInfo = null;

            ItemValueCollection valuesToWrite = new ItemValueCollection();

            ItemValue item = new ItemValue("ModbusOverHartDataType", HartDataType.K_UINT16);
            valuesToWrite.Add(item);

            item = new ItemValue("ModbusOverHartStartingAddress", 4165);
            valuesToWrite.Add(item);

            ItemResultCollection responses = new ItemResultCollection();

            // The status of this Write is checked before the read.
            status = _datasource.Write(context, valuesToWrite, out responses, out diagnosticInfo);
            if (status != StatusCode.Good)
                return status;
           
            ItemValueResult result = new ItemValueResult();
            DiagnosticInfo d = new DiagnosticInfo();
            status = _datasource.Read(context, new Item("ModbusDataValue"), out result, out d);
            if (status != StatusCode.Good)
                return status;
              
            // Exactly one entry is added once both calls have succeeded; if either call fails,
            // values is returned empty.
            ItemValueResult output = new ItemValueResult("MBUS_ViscRangeSelIndex_Hart");
            output.Value = result.Value;
            values.Add(output);

            // The method returns Good when both the write and the read succeed.
            return status;
        }
    }
}
