/*
 * Writes one of four polled-variable codes for register 183 after clearing that register's slots.
 * Write calls ClearSlots first, then turns the item value into an integer and, for 0 to 3, writes
 * the matching configured definition through the data source. It copies the device's item status
 * into the result. Any other value clears the slots, writes nothing and still reports Good. A
 * ConfigurationException is logged and reported through result and diagnosticInfo.
 */
using System;
using ProLink.Core;
using NLog;

namespace ProLink.DA.Modbus
{
    /// <remarks>
    /// This class is associated with the Modbus registers:
    /// 183 - Clear PCO Slots
    /// </remarks>
    public class PercentCOPollingSlotWriteHandler : WriteHandlerBase, IWriteHandler
    {
        /// <summary>
        /// Created once per handler for register 183 and reused on every Write.
        /// </summary>
        private readonly ClearSlots _ClearCOSlots;

        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public PercentCOPollingSlotWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // Bound to the same data source and register number that the code writes below use.
            this._ClearCOSlots = new ClearSlots(dataSource, 183); //183 - Clear COslots
        }

        /// <summary>
        /// The overload with an explicit address is not supported; callers use the four-argument
        /// Write.
        /// </summary>
        public StatusCode Write(OperationContext context,
            ItemValue itemToWrite,
            out ItemResult result,
            out DiagnosticInfo diagnosticInfo,
            int address)
        {
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context,
            ItemValue itemToWrite,
            out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            // serviceResult is never reassigned below, so this method always returns Good;
            // failures show only in result and diagnosticInfo.
            StatusCode serviceResult = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (UInt32)StatusCode.Good);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);

            try
            {
                // Clearing runs before any code is written and for every input, even values
                // outside 0 to 3.
                _ClearCOSlots.ClearSourceSlots(context, diagnosticInfo);

                //0 - Polled Variable Code 1, 1 - Polled Variable Code 2, 2 - Polled Variable Code 3, 3 - Polled Variable Code 4
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    ModbusItemResult mir = null;
                    // Value 0 selects PolledVariableCode1, paired with 183 when the item value is
                    // built.
                    ModbusDataItemDefinition md = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode1");
                    // The data source's return status is discarded; only mir's status reaches the
                    // result.
                    m_DataSource.Write(context, new ModbusItemValue(md, 183), out mir, out diagnosticInfo);
                    result.StatusCode = (StatusCode)mir.StatusCode;
                }

                // Each check converts the value again, so at most one branch matches; a null value
                // converts to 0 and selects the first code.
                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    ModbusItemResult mir = null;
                    ModbusDataItemDefinition md = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode2");
                    m_DataSource.Write(context, new ModbusItemValue(md, 183), out mir, out diagnosticInfo);
                    result.StatusCode = (StatusCode)mir.StatusCode;
                }
                if (Convert.ToInt32(itemToWrite.Value) == 2)
                {
                    ModbusItemResult mir = null;
                    // Values 2 and 3 look up the DEN_PolledVariable_Code3 and
                    // DEN_PolledVariable_Code4 definitions.
                    ModbusDataItemDefinition md = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code3");
                    m_DataSource.Write(context, new ModbusItemValue(md, 183), out mir, out diagnosticInfo);
                    result.StatusCode = (StatusCode)mir.StatusCode;
                }
                if (Convert.ToInt32(itemToWrite.Value) == 3)
                {
                    ModbusItemResult mir = null;
                    ModbusDataItemDefinition md = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code4");
                    m_DataSource.Write(context, new ModbusItemValue(md, 183), out mir, out diagnosticInfo);
                    result.StatusCode = (StatusCode)mir.StatusCode;
                }
            }

            catch (ConfigurationException exception)
            {
                // Only ConfigurationException is caught; a non-numeric value makes Convert.ToInt32
                // throw a different exception, which leaves the method.
                log.Error(exception);
                result.StatusCode = exception.StatusCode;
                diagnosticInfo = exception.DiagnosticInfo;
            }

            return serviceResult;
        }
    }
}
