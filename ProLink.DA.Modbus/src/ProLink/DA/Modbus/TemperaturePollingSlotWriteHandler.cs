/*
 * Handles a write of the temperature polling slot option. The shared ClearSlots helper built with
 * TempOut runs first for every value, and then the value picks which polling variable item
 * receives TempOut. Values 0 to 3 map to PolledVariableCode1, PolledVariableCode2,
 * DEN_PolledVariable_Code3 and DEN_PolledVariable_Code4, and result reports that single write. Any
 * other value leaves result at its initial status. No device read precedes the clearing.
 */
using System;
using ProLink.Core;

using NLog;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Places temperature code 55 into the polling slot chosen by the option value: 0 and 1 select
    /// the two standard slots, 2 and 3 the density slots.
    /// </summary>
    public class TemperaturePollingSlotWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Helper built with TempOut; it is called on every write before the slot is chosen.
        /// </summary>
        private readonly ClearSlots _ClearTemperatureSlots;
        public TemperaturePollingSlotWriteHandler(IModbusDataSource dataSource)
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
            // Only the overload without an address is supported.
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
            // diagnosticInfo starts Good and is passed into ClearSourceSlots before any write
            // replaces it.
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
            try
            {

                // Clearing first ensures code 55 ends up in only the newly chosen slot; this runs
                // for every value, so an out-of-range value just clears.
                _ClearTemperatureSlots.ClearSourceSlots(context, diagnosticInfo);

                // Each check converts the value again; a value that cannot be converted throws an
                // exception other than ConfigurationException, which the catch below does not
                // handle.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    ModbusItemResult writeResult = null;
                    // The definition is looked up only inside the matching branch, so a lookup
                    // failure affects only the option that needs that item.
                    ModbusDataItemDefinition defPollVar = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode1");
                    // Writing code 55 into the slot assigns temperature polling to it.
                    m_DataSource.Write(context, new ModbusItemValue(defPollVar, (int)PollingVariableTypes.TempOut), out writeResult, out diagnosticInfo);
                    // result reports only the slot write; the status of the earlier clearing is
                    // not included.
                    result.StatusCode = (StatusCode)writeResult.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    ModbusItemResult writeResult = null;
                    ModbusDataItemDefinition defPollVar = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode2");
                    m_DataSource.Write(context, new ModbusItemValue(defPollVar, (int)PollingVariableTypes.TempOut), out writeResult, out diagnosticInfo);
                    result.StatusCode = (StatusCode)writeResult.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 2)
                {
                    ModbusItemResult writeResult = null;
                    // Values 2 and 3 target the DEN_ polling items and use the same write as
                    // values 0 and 1.
                    ModbusDataItemDefinition defPollVar = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code3");
                    m_DataSource.Write(context, new ModbusItemValue(defPollVar, (int)PollingVariableTypes.TempOut), out writeResult, out diagnosticInfo);
                    result.StatusCode = (StatusCode)writeResult.StatusCode;
                }
                if (Convert.ToInt32(itemToWrite.Value) == 3)
                {
                    ModbusItemResult writeResult = null;
                    ModbusDataItemDefinition defPollVar = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code4");
                    m_DataSource.Write(context, new ModbusItemValue(defPollVar, (int)PollingVariableTypes.TempOut), out writeResult, out diagnosticInfo);
                    result.StatusCode = (StatusCode)writeResult.StatusCode;
                }
            }

            catch (ConfigurationException ex)
            {
                // Logged, and then the exception's status and diagnostic info replace the
                // defaults.
                log.Error<ConfigurationException>(ex);
                result.StatusCode = (StatusCode)ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            // Always returns Good; the slot write status is reported through result.
            return statusCode;
        }
    }
}
