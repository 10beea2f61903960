/*
 * Writes one of four polled-variable codes for register 188 after clearing that register's slots.
 * Write first calls ClearSlots, then turns the item value into an integer and, for 0 to 3, writes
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
    /// 188 - Clear DI Slots
    /// </remarks>
    public class DiagnosticInputDensityPollingSlotWriteHandler : WriteHandlerBase, IWriteHandler
    {
        /// <summary>
        /// Created once per handler for register 188 and reused on every Write.
        /// </summary>
        private readonly ClearSlots _ClearDiagnosticInputDensitySlots;

        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public DiagnosticInputDensityPollingSlotWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // Bound to the same data source and register number that the code writes below use.
            this._ClearDiagnosticInputDensitySlots = new ClearSlots(dataSource, 188);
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
            // Outputs start as Good; serviceResult is never reassigned below, so the method
            // returns Good unless the type check path is taken elsewhere.
            StatusCode serviceResult = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (UInt32)StatusCode.Good);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);

            try
            {
                // Clearing runs for every input, including values outside 0 to 3, and always
                // before any code write; it gets the initial diagnosticInfo, which later writes
                // replace.
                _ClearDiagnosticInputDensitySlots.ClearSourceSlots(context, diagnosticInfo);

                //0 - Diagnostic input Density Code 1, 1 - Diagnostic input Density Code 2, 2 - Diagnostic input Density Code 3, 3 - Diagnostic input Density Code 4
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    ModbusItemResult mir = null;
                    // Value 0 selects the definition named PolledVariableCode1, paired with 188
                    // when the item value is built.
                    ModbusDataItemDefinition md = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode1");
                    // The data source's return status is discarded; only mir's status reaches the
                    // result.
                    m_DataSource.Write(context, new ModbusItemValue(md, 188), out mir, out diagnosticInfo);
                    result.StatusCode = (StatusCode)mir.StatusCode;
                }

                // Each check converts the value again; at most one branch matches. Convert.ToInt32
                // turns a null value into 0, so null selects the first code.
                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    ModbusItemResult mir = null;
                    ModbusDataItemDefinition md = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode2");
                    m_DataSource.Write(context, new ModbusItemValue(md, 188), out mir, out diagnosticInfo);
                    result.StatusCode = (StatusCode)mir.StatusCode;
                }
                if (Convert.ToInt32(itemToWrite.Value) == 2)
                {
                    ModbusItemResult mir = null;
                    // Value 2 looks up DEN_PolledVariable_Code3, a different naming pattern from
                    // the first two codes.
                    ModbusDataItemDefinition md = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code3");
                    m_DataSource.Write(context, new ModbusItemValue(md, 188), out mir, out diagnosticInfo);
                    result.StatusCode = (StatusCode)mir.StatusCode;
                }
                if (Convert.ToInt32(itemToWrite.Value) == 3)
                {
                    ModbusItemResult mir = null;
                    // Value 3 looks up DEN_PolledVariable_Code4.
                    ModbusDataItemDefinition md = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code4");
                    m_DataSource.Write(context, new ModbusItemValue(md, 188), out mir, out diagnosticInfo);
                    result.StatusCode = (StatusCode)mir.StatusCode;
                }
            }

            catch (ConfigurationException exception)
            {
                // Only ConfigurationException is caught; other exceptions, such as a non-numeric
                // value failing Convert.ToInt32, leave the method.
                log.Error(exception);
                result.StatusCode = exception.StatusCode;
                diagnosticInfo = exception.DiagnosticInfo;
            }

            return serviceResult;
        }
    }
}
