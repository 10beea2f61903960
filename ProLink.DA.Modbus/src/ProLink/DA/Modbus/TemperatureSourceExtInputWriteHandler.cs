/*
 * Handles the external-input temperature source option by switching four external-temperature
 * flags together: EnableUseExternalTempForCalcs, EnableExternalTempVisc,
 * EnableExternalTempModulusComp and EnableExternalTemperatureforGasCalc. All four definitions are
 * looked up before any write, so a failing lookup stops the method with nothing written. Options 0
 * and 2 both run the ClearSlots helper built with TempOut first, then write true or false to every
 * flag. Any other value, including 1, changes nothing.
 */
using System;
using ProLink.Core;
using NLog;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Switches all four external-temperature flags at once for the external-input choice.
    /// </summary>
    public class TemperatureSourceExtInputWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Helper constructed with TempOut and used by options 0 and 2.
        /// </summary>
        private readonly ClearSlots _ClearTemperatureSlots;
        public TemperatureSourceExtInputWriteHandler(IModbusDataSource dataSource)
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
            // Address-based writes always throw NotSupportedException.
            throw new NotSupportedException();
        }

        public StatusCode Write(
    OperationContext context,
    ItemValue itemToWrite,
    out ItemResult result,
    out DiagnosticInfo diagnosticInfo
)
        {
            StatusCode statusCode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
            try
            {
                ModbusItemResult writeResult = null;
                // Each item name is resolved through ModbusConfiguration; the same flags are
                // written one at a time by the single-flag handlers.
                ModbusDataItemDefinition defUseExtTempCalc = m_DataSource.ModbusConfiguration.GetDataItemDefinition("EnableUseExternalTempForCalcs");
                ModbusDataItemDefinition defExtTempVisc = m_DataSource.ModbusConfiguration.GetDataItemDefinition("EnableExternalTempVisc");
                ModbusDataItemDefinition defExtTempModulusComp = m_DataSource.ModbusConfiguration.GetDataItemDefinition("EnableExternalTempModulusComp");
                ModbusDataItemDefinition defExtTempDensityComp = m_DataSource.ModbusConfiguration.GetDataItemDefinition("EnableExternalTemperatureforGasCalc");
                // Option 2 clears code-55 slots and turns every external-temperature flag off; the
                // reported status is that of the last of the four writes.
                if (Convert.ToInt32(itemToWrite.Value) == 2)
                {
                    // Clearing runs before the flags change, and its status is not kept.
                    _ClearTemperatureSlots.ClearSourceSlots(context, diagnosticInfo);
                    // The writes run in a fixed order and a failed write does not stop the later
                    // ones; writeResult and diagnosticInfo hold only the latest.
                    m_DataSource.Write(context, new ModbusItemValue(defUseExtTempCalc, false), out writeResult, out diagnosticInfo);
                    m_DataSource.Write(context, new ModbusItemValue(defExtTempVisc, false), out writeResult, out diagnosticInfo);
                    m_DataSource.Write(context, new ModbusItemValue(defExtTempModulusComp, false), out writeResult, out diagnosticInfo);
                    m_DataSource.Write(context, new ModbusItemValue(defExtTempDensityComp, false), out writeResult, out diagnosticInfo);
                    result.StatusCode = (StatusCode)writeResult.StatusCode;
                }

                // Option 0 clears the slots and turns every external-temperature flag on; the
                // reported status is that of the last of the four writes.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    _ClearTemperatureSlots.ClearSourceSlots(context, diagnosticInfo);
                    // The same four flags are written in the same order as option 2, with true
                    // instead of false.
                    m_DataSource.Write(context, new ModbusItemValue(defUseExtTempCalc, true), out writeResult, out diagnosticInfo);
                    m_DataSource.Write(context, new ModbusItemValue(defExtTempVisc, true), out writeResult, out diagnosticInfo);
                    m_DataSource.Write(context, new ModbusItemValue(defExtTempModulusComp, true), out writeResult, out diagnosticInfo);
                    m_DataSource.Write(context, new ModbusItemValue(defExtTempDensityComp, true), out writeResult, out diagnosticInfo);
                    result.StatusCode = (StatusCode)writeResult.StatusCode;
                }
            }
            catch (ConfigurationException ex)
            {
                // The failure is logged, and its status and diagnostic info replace the defaults,
                // while the method still returns Good.
                log.Error<ConfigurationException>(ex);
                result.StatusCode = (StatusCode)ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }
            // Always returns Good; other option values write nothing.
            return statusCode;
        }
    }
}
