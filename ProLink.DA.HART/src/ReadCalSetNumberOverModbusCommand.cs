/*
 * Reads the calibration set number through the Modbus-over-HART items. It first writes a data type
 * and a starting address, then reads ModbusDataValue and returns that value as a single
 * CalSetNumber result. The requested names are only guarded, never matched, so CalSetNumber is the
 * only result this method can return.
 */
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class ReadCalSetNumberOverModbusCommand : HartCommand
    {
        public  ReadCalSetNumberOverModbusCommand()
        {

        }

        public ReadCalSetNumberOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
          
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good; 
            values = new ItemValueResultCollection();
            diagnosticInfo = null; 

            ItemValueCollection itemsToWrite = new ItemValueCollection();
            // Type 2 is the code GetDataTypeValue in SimpleTransactionReadCommand gives int16 and
            // uint16 names. WriteCalSetNumberOverModbusCommand sends this same type and address
            // 4659.
            ItemValue itemToWrite = new ItemValue("ModbusOverHartDataType", 2);
            itemsToWrite.Add(itemToWrite);             
            itemToWrite = new ItemValue("ModbusOverHartStartingAddress",4659);
            itemsToWrite.Add(itemToWrite);             
            
            ItemResultCollection results = new ItemResultCollection();
            // Both tunnel settings must be written before the ModbusDataValue read, which returns
            // the register they select. A failed write ends the read with its status.
            status = ax.Write(context, itemsToWrite, out results, out diagnosticInfo);
            if (status != StatusCode.Good)
            {
                return status;
            }
            
            ItemValueResult itemToRead;
            DiagnosticInfo itemDiagInfo = new DiagnosticInfo();
            // diagnosticInfo keeps what the write produced. The read's own diagnostics go to
            // itemDiagInfo and are not passed back to the caller.
            status = ax.Read(context, new Item("ModbusDataValue"), out itemToRead, out itemDiagInfo);
            if (status != StatusCode.Good)
            {
                return status;
            }
            // On either failure values comes back empty. On success it holds just this item, with
            // the value copied unconverted from the read.
            ItemValueResult ivResult = new ItemValueResult("CalSetNumber");
            ivResult.Value = itemToRead.Value;
            values.Add(ivResult);
            
            // Returns Good only when both the tunnel write and the read succeeded.
            return status;
        }
    }
}
