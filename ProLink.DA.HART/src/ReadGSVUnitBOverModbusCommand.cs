/*
 * Reads one unsigned 16-bit value from the device in two steps on the inherited _datasource. A
 * Write sends the data type K_UINT16 and the starting address 2601, and then the ModbusDataValue
 * item is read. The value is returned as one entry named StdOrSpclVolumeFlowRateUnitCode_B.
 * WriteGasUnitsOverModbusCommand writes to the same type and address, so changing the address in
 * one file means checking the other.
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
    public class ReadGSVUnitBOverModbusCommand : HartCommand
    {
         public ReadGSVUnitBOverModbusCommand()
            :base()
        { }

        public ReadGSVUnitBOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;

            values = new ItemValueResultCollection();
            // An out parameter must be set on every path, so diagnosticInfo is assigned here; the
            // Write call then replaces it with the data source's diagnostics.
            diagnosticInfo = null;

            ItemValueCollection valuesToWrite = new ItemValueCollection();

            ItemValue item = new ItemValue("ModbusOverHartDataType", HartDataType.K_UINT16);
            valuesToWrite.Add(item);

            item = new ItemValue("ModbusOverHartStartingAddress", 2601);
            valuesToWrite.Add(item);

            ItemResultCollection responses = new ItemResultCollection();

            // A failed Write ends the read with its status, and the read below does not run.
            status = _datasource.Write(context, valuesToWrite, out responses, out diagnosticInfo);
            if (status != StatusCode.Good)
            {
                return status;
            }
           
            ItemValueResult result = new ItemValueResult();
            DiagnosticInfo d = new DiagnosticInfo();
            _datasource.Read(context, new Item("ModbusDataValue"), out result, out d);
              
            // Exactly one entry is added under this fixed name, however many items were requested.
            ItemValueResult output = new ItemValueResult("StdOrSpclVolumeFlowRateUnitCode_B");
            output.Value = result.Value;
            values.Add(output);

            // status is Good here, whatever the Read call reported.
            return status;
        }
    }
}
