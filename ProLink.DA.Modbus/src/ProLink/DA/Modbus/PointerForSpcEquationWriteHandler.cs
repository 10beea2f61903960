/*
 * Writes the item's value, unconverted, to the DEN_PointeraForSpcEquation data item. The result
 * starts as BadCode with a Bad diagnostic, so it turns good only when a non-null value is written
 * and the device write reports success. Write itself always returns Good, so callers must inspect
 * result.
 */
#region Using Directives

using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class PointerForSpcEquationWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public PointerForSpcEquationWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new System.NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            var status = StatusCode.Good;
            // Presetting Bad means a null value, which skips the write, is reported as a failure
            // rather than a success.
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), StatusCode.BadCode);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Bad);

            try
            {
                ModbusItemResult result2 = null;
                // The definition lookup runs before the null check, so it happens even when
                // nothing will be written. A ConfigurationException from it is caught below.
                ModbusDataItemDefinition itemDef2 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PointeraForSpcEquation");

                if (itemToWrite.Value != null)
                {
                    // The value is passed through as is. Any range or type checks are left to
                    // ModbusItemValue and the data source.
                    m_DataSource.Write(context, new ModbusItemValue(itemDef2, itemToWrite.Value), out result2, out diagnosticInfo);
                    result.StatusCode = result2.StatusCode;
                }
            }
            catch (ConfigurationException ex)
            {
                log.Error(ex);
                result.StatusCode = (StatusCode)ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }
            return status;
        }
    }
}
