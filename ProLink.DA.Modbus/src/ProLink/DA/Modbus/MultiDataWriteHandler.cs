/*
 * Writes a value into one slot of an indexed device table using two writes. The requested item's
 * definition names, through its "DataItem" element, a second definition. That definition's
 * "WriteIndexItem" receives the slot Index, and its "WriteItem" receives the value. The value is
 * written only if the index write returns a good status.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{

    public class MultiDataWriteHandler : WriteHandlerBase, IWriteHandler
    {
        public MultiDataWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {            
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// result and diagnosticInfo start as null and stay null if the index write fails, so
        /// callers must handle a null result.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode retVal = StatusCode.Bad;
            result = null;
            diagnosticInfo = null;

            try
            {
                ModbusMultiDataItemDefinition modbusItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name as string) as ModbusMultiDataItemDefinition;

                ElementDefinition info = modbusItemDefinition.GetElement("DataItem") as ElementDefinition;
                ModbusDataItemDefinition itemWriteDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(info.Value);

                ElementDefinition elementDefinition = itemWriteDefinition.GetElement("WriteItem") as ElementDefinition;
                ElementDefinition elementDefinition2 = itemWriteDefinition.GetElement("WriteIndexItem") as ElementDefinition;

                ModbusDataItemDefinition itemDefinition1 =m_DataSource.ModbusConfiguration.GetDataItemDefinition(elementDefinition.Value);
                
                ModbusItemValue valueToWrite = new ModbusItemValue(m_DataSource.ModbusConfiguration.GetDataItemDefinition(elementDefinition2.Value), modbusItemDefinition.Index);
                ModbusItemResult writeResult = null;

                // The index write comes first and gates the value write below.
                retVal = m_DataSource.Write(context, valueToWrite, out writeResult, out diagnosticInfo);
                // The value item is built before the status check but is sent only when the index
                // write succeeded.
                valueToWrite = new ModbusItemValue(itemDefinition1, itemToWrite.Value);

                if (StatusCode.IsGood(retVal))
                {
                    // The value write's status becomes both the return value and
                    // result.StatusCode.
                    retVal = m_DataSource.Write(context, valueToWrite, out writeResult, out diagnosticInfo);
                    result = new ItemResult();
                    result.Name = itemToWrite.Name;
                    result.StatusCode = writeResult.StatusCode;
                }
            }
            catch (ConfigurationException e)
            {
                // result may still be null here. The exception's status is stored only when a
                // result exists, but diagnosticInfo is always replaced. No log entry is written.
                if(result != null)
                    result.StatusCode = e.StatusCode;
                diagnosticInfo = e.DiagnosticInfo;
            }

            return retVal;
        }

    }
}
