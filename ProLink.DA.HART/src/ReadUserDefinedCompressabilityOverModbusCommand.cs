/*
 * Reads a floating-point value from the device in two data-source calls. A Write sends the data
 * type K_FLOAT and the starting address 4183, and then the ModbusDataValue item is read. The
 * status of each call is checked, and the first one that is not Good is returned at once with
 * values still empty. On success the value goes out as one entry named UserDefinedCompressibility.
 * WriteUserDefinedCompressabilityOverModbusCommand writes to the same type and address.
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
    public class ReadUserDefinedCompressabilityOverModbusCommand : HartCommand
    {
         public ReadUserDefinedCompressabilityOverModbusCommand()
            :base()
        { }

        public ReadUserDefinedCompressabilityOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;

            // values is created first, so both early returns hand back a collection that is empty
            // but not null.
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            ItemValueCollection valuesToWrite = new ItemValueCollection();

            ItemValue item = new ItemValue("ModbusOverHartDataType", HartDataType.K_FLOAT);
            valuesToWrite.Add(item);

            item = new ItemValue("ModbusOverHartStartingAddress", 4183);
            valuesToWrite.Add(item);

            ItemResultCollection responses = new ItemResultCollection();

            // The value is read only if this Write succeeds.
            status = _datasource.Write(context, valuesToWrite, out responses, out diagnosticInfo);
            if (status != StatusCode.Good)
            {
                return status;
            }
           
            ItemValueResult result = new ItemValueResult();
            DiagnosticInfo d = new DiagnosticInfo();
            status = _datasource.Read(context, new Item("ModbusDataValue"), out result, out d);
            if (status != StatusCode.Good)
            {
                return status;
            }
              
            // The class name is spelled Compressability but the output is named Compressibility,
            // so code that matches this result must use this exact string.
            ItemValueResult output = new ItemValueResult("UserDefinedCompressibility");
            output.Value = result.Value;
            values.Add(output);

            // The method returns Good only when both data-source calls succeed.
            return status;
        }
    }
}
