/*
 * Places the pressure output code into one of four polling slots. Write first clears that code
 * from every slot ClearSlots checks. It then writes the code into slot 1, 2, 3 or 4 for item
 * values 0 to 3; any other value only clears. The return value stays Good, and the write outcome
 * is carried in result.StatusCode and diagnosticInfo.
 */
#region Using Directives

using System;
using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class PressurePollingSlotWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Clearing and writing use the same PollingVariableTypes.PressOut code, so the clear
        /// removes any earlier placement of the code about to be written.
        /// </summary>
        private readonly ClearSlots _ClearPressureSlots;

        public PressurePollingSlotWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            _ClearPressureSlots = new ClearSlots(dataSource, (int)PollingVariableTypes.PressOut);
        }

        /// <summary>
        /// Address-based writes are not supported by this handler.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new System.NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            var status = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);

            try
            {
                // ClearSlots inspects slots 3 and 4 only on MPFM devices. On other device types, a
                // pressure code already in those slots stays there, while the branches below can
                // still target them. The clear's returned status is not checked.
                _ClearPressureSlots.ClearSourceSlots(context, diagnosticInfo);

                // Each branch converts the value again. Because Convert.ToInt32 turns null into 0,
                // a null value writes slot 1.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    //Write pressure code to Slot1
                    ModbusItemResult result1 = null;
                    ModbusDataItemDefinition itemDef1 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode1");
                    m_DataSource.Write(context, new ModbusItemValue(itemDef1, (int)PollingVariableTypes.PressOut), out result1, out diagnosticInfo);
                    result.StatusCode = result1.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    //Write pressure code to slot2
                    ModbusItemResult result2 = null;
                    ModbusDataItemDefinition itemDef2 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode2");
                    m_DataSource.Write(context, new ModbusItemValue(itemDef2, (int)PollingVariableTypes.PressOut), out result2, out diagnosticInfo);
                    result.StatusCode = result2.StatusCode;
                }

                // Example: value 2 on an MPFM device with the code in slot 1 resets slot 1 during
                // the clear, then writes the code into DEN_PolledVariable_Code3.
                if (Convert.ToInt32(itemToWrite.Value) == 2)
                {
                    //Write pressure code to slot3
                    ModbusItemResult result3 = null;
                    ModbusDataItemDefinition itemDef3 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code3");
                    m_DataSource.Write(context, new ModbusItemValue(itemDef3, (int)PollingVariableTypes.PressOut), out result3, out diagnosticInfo);
                    result.StatusCode = result3.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 3)
                {
                    //Write pressure code to slot4
                    ModbusItemResult result4 = null;
                    ModbusDataItemDefinition itemDef4 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("DEN_PolledVariable_Code4");
                    m_DataSource.Write(context, new ModbusItemValue(itemDef4, (int)PollingVariableTypes.PressOut), out result4, out diagnosticInfo);
                    result.StatusCode = result4.StatusCode;
                }

            }
            catch (ConfigurationException ex)
            {
                // Only configuration errors are caught. They replace result's status and the
                // diagnostic with those carried by the exception.
                log.Error(ex);
                result.StatusCode = (StatusCode)ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }
            return status;
        }
    }
}
