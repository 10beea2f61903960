/*
 * Applies a temperature-source selection by writing the "EnableUseExternalTempForCalcs" flag.
 * Value 1 sets the flag true. Value 2 first clears the temperature polling slots and then sets the
 * flag false. Value 0 clears the slots and sets the flag true. Any other value writes nothing and
 * reports Good. Slot clearing goes through a ClearSlots helper built for
 * PollingVariableTypes.TempOut with the same data source.
 */
using System;
using NLog;
using NLog.Config;
using NLog.Targets;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    public class TemperatureSourceWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The helper is created once per handler and shares the handler's data source.
        /// </summary>
        private readonly ClearSlots _ClearTemperatureSlots;

        public TemperatureSourceWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            _ClearTemperatureSlots = new ClearSlots(dataSource, (int)PollingVariableTypes.TempOut);
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // retVal is never reassigned, so the method always returns Good; failures appear only
            // in result.StatusCode and diagnosticInfo.
            StatusCode retVal = StatusCode.Good;
            // result starts Good, so a value other than 0, 1 or 2 is reported as success.
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (uint)StatusCode.Good);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);

            try
            {
                ModbusItemResult writeResult = null;
                ModbusDataItemDefinition UseExternalSourceItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition("EnableUseExternalTempForCalcs");
                // The value is converted again for each check; a value Convert.ToInt32 cannot
                // parse throws an exception that the catch below does not handle.
                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    m_DataSource.Write(context, new ModbusItemValue(UseExternalSourceItemDefinition, true), out writeResult, out diagnosticInfo);
                    result.StatusCode = writeResult.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 2)
                {
                    // Slots are cleared before the flag write. The current diagnosticInfo is
                    // passed in, and the following Write replaces it.
                    _ClearTemperatureSlots.ClearSourceSlots(context, diagnosticInfo);
                    m_DataSource.Write(context, new ModbusItemValue(UseExternalSourceItemDefinition, false), out writeResult, out diagnosticInfo);
                    result.StatusCode = writeResult.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    _ClearTemperatureSlots.ClearSourceSlots(context, diagnosticInfo);
                    m_DataSource.Write(context, new ModbusItemValue(UseExternalSourceItemDefinition, true), out writeResult, out diagnosticInfo);
                    result.StatusCode = writeResult.StatusCode;
                }
            }
            catch (ConfigurationException e)
            {
                log.Error(e);
                // The exception's status and diagnostics replace the Good defaults, but the return
                // value stays Good.
                result.StatusCode = e.StatusCode;
                diagnosticInfo = e.DiagnosticInfo;
            }

            return retVal;
        }

    }
}
