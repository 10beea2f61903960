/*
 * Reads the standard or special volume flow rate unit code through the Modbus-over-HART items. It
 * writes data type 2 and starting address 2601, reads ModbusDataValue, and returns that value
 * under the name StdOrSpclVolumeFlowRateUnitCode. Requested item names are used only by the guard
 * checks.
 */
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class ReadGSVUnitsOverModbusCommand : HartCommand
    {
        public ReadGSVUnitsOverModbusCommand()
        {

        }

        public ReadGSVUnitsOverModbusCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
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
            // uint16 names.
            ItemValue itemToWrite = new ItemValue("ModbusOverHartDataType",2);
            itemsToWrite.Add(itemToWrite);
            itemToWrite = new ItemValue("ModbusOverHartStartingAddress",2601);
            itemsToWrite.Add(itemToWrite);            
            
            ItemResultCollection results = new ItemResultCollection();
            // Selecting the register must precede the ModbusDataValue read; if the write fails,
            // its status is returned and no value is read.
            status = ax.Write(context, itemsToWrite, out results, out diagnosticInfo);
            if (status != StatusCode.Good)
            {
                return status;
            }
            
            ItemValueResult itemToRead;
            DiagnosticInfo itemDiagInfo = new DiagnosticInfo();
            // The status this method returns is the write's. The value is copied unconverted into
            // the single result, and the read's diagnostics stay in itemDiagInfo.
            ax.Read(context, new Item("ModbusDataValue"), out itemToRead, out itemDiagInfo);
            ItemValueResult ivResult = new ItemValueResult("StdOrSpclVolumeFlowRateUnitCode");
            ivResult.Value = itemToRead.Value;
            values.Add(ivResult);
            
            return status;
        }
    }
}
