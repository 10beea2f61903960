/*
 * Reads one value from the device in two steps on the inherited _datasource. A Write first sends
 * the data type K_FLOAT and the starting address 4517, and then the item named ModbusDataValue is
 * read. The value read is returned as a single entry named FactoryAvgDriveGain.
 * WriteFactoryAverageDriveGainOverModbusCommand sends the same type and address, so changing the
 * address in one of these files means checking the other.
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
    public class ReadFactoryAverageDriveGainOverModbusCommand : HartCommand
    {
         public ReadFactoryAverageDriveGainOverModbusCommand()
            :base()
        { }

        /// <summary>
        /// The four-argument constructor hands the data source, definition, configuration and
        /// channel to HartCommand; Read then works through the inherited _datasource.
        /// </summary>
        public ReadFactoryAverageDriveGainOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;

            // values is created before the Write, so an early return after a failed Write still
            // gives back an empty collection that is not null.
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            ItemValueCollection valuesToWrite = new ItemValueCollection();

            ItemValue item = new ItemValue("ModbusOverHartDataType", HartDataType.K_FLOAT);
            valuesToWrite.Add(item);

            item = new ItemValue("ModbusOverHartStartingAddress", 4517);
            valuesToWrite.Add(item);

            ItemResultCollection responses = new ItemResultCollection();

            // A failed Write ends the read with its status, and the following read does not run.
            status = _datasource.Write(context, valuesToWrite, out responses, out diagnosticInfo);
            if (status != StatusCode.Good)
            {
                return status;
            }
           
            ItemValueResult result = new ItemValueResult();
            DiagnosticInfo d = new DiagnosticInfo();
            _datasource.Read(context, new Item("ModbusDataValue"), out result, out d);
              
            ItemValueResult output = new ItemValueResult("FactoryAvgDriveGain");
            output.Value = result.Value;
            values.Add(output);

            // Good here, because only a failed Write changes status.
            return status;
        }
    }
}
