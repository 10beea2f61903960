/*
 * Turns a line-temperature source selection of 0, 1 or 2 into a write of the
 * EnableExternalTempModulusComp flag. For 0 and 2 it runs ClearSourceSlots first. Only the
 * name-based overload works, and configuration errors are logged and returned in the result.
 */
using System;
using ProLink.Core;
using NLog;

namespace ProLink.DA.Modbus
{
    public class LineTemperatureSourceWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Built once with the TempOut variable type and shared by the 0 and 2 branches.
        /// </summary>
        private readonly ClearSlots _ClearTemperatureSlots;
        public LineTemperatureSourceWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            _ClearTemperatureSlots = new ClearSlots(dataSource, (int)PollingVariableTypes.TempOut);
        }

        public StatusCode Write(
          OperationContext context,
          ItemValue itemToWrite,
          out ItemResult result,
          out DiagnosticInfo diagnosticInfo,
          int address)
        {
            // Address-based writes are rejected, so callers must use the overload that takes no
            // address.
            throw new NotSupportedException();
        }

        public StatusCode Write(
    OperationContext context,
    ItemValue itemToWrite,
    out ItemResult result,
    out DiagnosticInfo diagnosticInfo
)
        {
            // This status never changes from Good, so the outcome of the device write is reported
            // only through result.StatusCode.
            var statusCode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
            try
            {
                ModbusItemResult writeResult = null;
                ModbusDataItemDefinition defInput = m_DataSource.ModbusConfiguration.GetDataItemDefinition("EnableExternalTempModulusComp");

                // Value 1 enables the flag without clearing anything. Value 0 enables it after
                // clearing, and value 2 disables it after clearing. Any other value writes nothing
                // and leaves result as constructed.
                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    m_DataSource.Write(context, new ModbusItemValue(defInput, true), out writeResult, out diagnosticInfo);
                    result.StatusCode = (StatusCode)writeResult.StatusCode;
                }
                if (Convert.ToInt32(itemToWrite.Value) == 2)
                {
                    // The diagnosticInfo passed to the clear is replaced by the out parameter of
                    // the following Write.
                    _ClearTemperatureSlots.ClearSourceSlots(context, diagnosticInfo);
                    m_DataSource.Write(context, new ModbusItemValue(defInput, false), out writeResult, out diagnosticInfo);
                    result.StatusCode = (StatusCode)writeResult.StatusCode;
                }
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    _ClearTemperatureSlots.ClearSourceSlots(context, diagnosticInfo);
                    m_DataSource.Write(context, new ModbusItemValue(defInput, true), out writeResult, out diagnosticInfo);
                    result.StatusCode = (StatusCode)writeResult.StatusCode;
                }
            }
            catch (ConfigurationException ex)
            {
                // Only configuration errors are caught here, and their status and diagnostics
                // replace those of any earlier write.
                log.Error<ConfigurationException>(ex);
                result.StatusCode = (StatusCode)ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }
            return statusCode;
        }
    }
}
