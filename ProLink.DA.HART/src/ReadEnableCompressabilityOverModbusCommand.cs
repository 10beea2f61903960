/*
 * Reads the compressibility-calculation enable setting through the Modbus-over-HART items. It
 * writes data type 1 and starting address 442, reads ModbusDataValue, and returns that value as
 * one EnableCompressibilityCalculation result. WriteEnableCompressabilityOverModbusCommand writes
 * through the same type and address.
 */
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;


namespace ProLink.DA.HART
{
    public class ReadEnableCompressabilityOverModbusCommand : HartCommand
    {
        public ReadEnableCompressabilityOverModbusCommand()
        {

        }

        public ReadEnableCompressabilityOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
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

            // Type 1 is the code GetDataTypeValue in SimpleTransactionReadCommand gives the bool
            // name.
            ItemValue itemToWrite = new ItemValue("ModbusOverHartDataType",1);
            itemsToWrite.Add(itemToWrite);
            
            itemToWrite = new ItemValue("ModbusOverHartStartingAddress",442);
            itemsToWrite.Add(itemToWrite);

            ItemResultCollection results = new ItemResultCollection();
            // The type and address must be set before ModbusDataValue is read; if the write fails,
            // its status is returned and no value is read.
            status = ax.Write(context, itemsToWrite, out results, out diagnosticInfo);
            if (status != StatusCode.Good)
            {
                return status;
            }

            ItemValueResult itemToRead;
            DiagnosticInfo itemDiagInfo = new DiagnosticInfo();
            // The status this method returns is the write's. The value is copied as itemToRead
            // brings it, with no conversion, and the read's diagnostics stay in itemDiagInfo.
            ax.Read(context, new Item("ModbusDataValue"), out itemToRead, out itemDiagInfo);
            ItemValueResult ivResult = new ItemValueResult("EnableCompressibilityCalculation");
            ivResult.Value = itemToRead.Value;
            values.Add(ivResult);

            return status;
        }
    }
}
