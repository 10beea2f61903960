/*
 * Reads a floating-point value from the device. A Write sends the data type K_FLOAT and the
 * starting address 4172 through the inherited _datasource, and then a Read fetches the item named
 * ModbusFloatValue, where the other reads here use ModbusDataValue. The result goes out as one
 * entry named DEN_ViscRangeScale_Hart. The Write and Read statuses are kept in their own
 * variables, and each is returned as soon as it is not Good.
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
    public class ReadVisRangeScaleOverModbusCmd : HartCommand
    {
         public ReadVisRangeScaleOverModbusCmd()
            :base()
        { }

        public ReadVisRangeScaleOverModbusCmd(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            // status is never reassigned, so the final return always yields Good; failures leave
            // through the writeStatus and readStatus returns instead.
            StatusCode status = StatusCode.Good;

            // values is created before either call, so both early returns leave it empty but not
            // null.
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            ItemValueCollection valuesToWrite = new ItemValueCollection();

            ItemValue item = new ItemValue("ModbusOverHartDataType", HartDataType.K_FLOAT);
            valuesToWrite.Add(item);

            item = new ItemValue("ModbusOverHartStartingAddress", 4172);
            valuesToWrite.Add(item);

            ItemResultCollection responses = new ItemResultCollection();

            // The status of this Write is checked before the value is read.
            StatusCode writeStatus = _datasource.Write(context, valuesToWrite, out responses, out diagnosticInfo);
            if (writeStatus != StatusCode.Good)
            {
                return writeStatus;
            }
           
            ItemValueResult result = new ItemValueResult();
            DiagnosticInfo d = new DiagnosticInfo();
            StatusCode readStatus = _datasource.Read(context, new Item("ModbusFloatValue"), out result, out d);
            if (readStatus != StatusCode.Good)
            {
                return readStatus;
            }
              
            ItemValueResult output = new ItemValueResult("DEN_ViscRangeScale_Hart");
            output.Value = result.Value;
            values.Add(output);

            // The method returns Good only when both the Write and the Read succeeded.
            return status;
        }
    }
}
