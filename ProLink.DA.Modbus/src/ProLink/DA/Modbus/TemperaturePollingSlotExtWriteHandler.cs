/*
 * Assigns the TempOut variable to one of four polling slots, picked by a value from 0 to 3. It
 * first reads four external-temperature enable flags and returns Bad if that read does not
 * succeed. It then runs ClearSourceSlots for TempOut and writes TempOut into the variable code of
 * the chosen slot. Slots 0 and 1 map to PolledVariableCode1 and PolledVariableCode2, and slots 2
 * and 3 map to the DEN_ prefixed codes. Configuration errors are logged and reported in the result
 * instead of propagating.
 */
using System;
using ProLink.Core;

using NLog;

namespace ProLink.DA.Modbus
{
    public class TemperaturePollingSlotExtWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created with the TempOut type so that it targets the same variable this handler assigns.
        /// </summary>
        private readonly ClearSlots _ClearTemperatureSlots;
        public TemperaturePollingSlotExtWriteHandler(IModbusDataSource dataSource)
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
            // Address-based writes are rejected, so only the name-based overload below is usable.
            throw new NotSupportedException();
        }

        public StatusCode Write(
    OperationContext context,
    ItemValue itemToWrite,
    out ItemResult result,
    out DiagnosticInfo diagnosticInfo
)
        {
            // This holds the status of the flag read, and a good read is returned unchanged. The
            // outcome of the slot write appears only in result.StatusCode.
            StatusCode statusCode = StatusCode.Good;

            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);
            try
            {
                var items = new ItemCollection();
                items.Add(new Item("EnableUseExternalTempForCalcs"));
                items.Add(new Item("EnableExternalTempModulusComp"));
                items.Add(new Item("EnableExternalTemperatureforGasCalc"));
                items.Add(new Item("EnableExternalTempVisc"));

                ItemValueResultCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;
                statusCode = m_DataSource.Read(context, items, out results, out diagnosticInfos);
                // A read that is not good stops before any slot is touched, and result keeps its
                // constructed status.
                if (!StatusCode.IsGood(statusCode))
                    return StatusCode.Bad;

                // This runs before the value is checked, so it happens for every value, including
                // values outside 0 to 3 that assign no slot afterwards.
                _ClearTemperatureSlots.ClearSourceSlots(context, diagnosticInfo);

                // Every branch writes the same TempOut code, and only the target item differs; for
                // example, value 2 writes TempOut into DEN_PolledVariable_Code3.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    ModbusItemResult writeResult = null;
                    ModbusDataItemDefinition defPollVar = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode1");
                    m_DataSource.Write(context, new ModbusItemValue(defPollVar, (int)PollingVariableTypes.TempOut), out writeResult, out diagnosticInfo);
                    // The diagnostics passed to ClearSourceSlots are replaced here by the out
                    // parameter of Write.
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
                // Only ConfigurationException is handled; any other exception propagates to the
                // caller.
                log.Error<ConfigurationException>(ex);
                result.StatusCode = (StatusCode)ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }
            return statusCode;
        }
    }
}
