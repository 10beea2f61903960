/*
 * Places the code 193 into polling slot 1 or slot 2. Write first uses the ClearSlots helper to
 * reset every checked slot that already holds 193. It then writes 193 into slot 1 for item value
 * 0, or into slot 2 for value 1. The method's return value stays Good; the device write outcome is
 * reported through result.StatusCode and diagnosticInfo.
 */
#region Using Directives

using System;
using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class GasDensityPollingSlotWriteHandlerForGen5 : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Configured with 193, the same code this handler writes, so the clear removes any earlier
        /// placement of it.
        /// </summary>
        private readonly ClearSlots _ClearGasDensitySlots;

        public GasDensityPollingSlotWriteHandlerForGen5(IModbusDataSource dataSource)
            : base(dataSource)
        {
            _ClearGasDensitySlots = new ClearSlots(dataSource, 193);
        }

        /// <summary>
        /// This overload only throws NotSupportedException. Writes must go through the overload
        /// without an address.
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
                // Runs before the slot write. Example: value 0 while 193 sits in slot 2 resets
                // slot 2, then writes 193 to slot 1. This method ignores the clear's own status.
                _ClearGasDensitySlots.ClearSourceSlots(context, diagnosticInfo);

                // Convert.ToInt32 turns a null value into 0, which selects slot 1. Values other
                // than 0 and 1 perform only the clear.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    //Write gas density code to Slot1
                    ModbusItemResult result1 = null;
                    ModbusDataItemDefinition itemDef1 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode1");
                    m_DataSource.Write(context, new ModbusItemValue(itemDef1, 193), out result1, out diagnosticInfo);
                    result.StatusCode = result1.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    //Write gas density code to slot2
                    ModbusItemResult result2 = null;
                    ModbusDataItemDefinition itemDef2 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode2");
                    m_DataSource.Write(context, new ModbusItemValue(itemDef2, 193), out result2, out diagnosticInfo);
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
