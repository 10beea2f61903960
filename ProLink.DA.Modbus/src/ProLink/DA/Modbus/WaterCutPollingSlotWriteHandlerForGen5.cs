/*
 * Places the code 74 into polling slot 1 or slot 2. Write first has the ClearSlots helper reset
 * any checked slot already holding 74. It then writes 74 into slot 1 for item value 0, or into
 * slot 2 for value 1. Write always returns Good, and result.StatusCode and diagnosticInfo carry
 * the device write's outcome.
 */
#region Using Directives

using System;
using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class WaterCutPollingSlotWriteHandlerForGen5 : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Built with 74, the same code written below, so a placement replaces rather than
        /// duplicates it among the checked slots.
        /// </summary>
        private readonly ClearSlots _ClearWaterCutSlots;

        public WaterCutPollingSlotWriteHandlerForGen5(IModbusDataSource dataSource)
            : base(dataSource)
        {
            _ClearWaterCutSlots = new ClearSlots(dataSource, 74);
        }

        /// <summary>
        /// Address-based writes are not handled; use the overload without an address.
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
                // Example: value 1 with 74 in slot 1 resets slot 1 here, then writes 74 to slot 2.
                // This handler does not check the clear's status.
                _ClearWaterCutSlots.ClearSourceSlots(context, diagnosticInfo);

                // A null value converts to 0 and selects slot 1. Values other than 0 and 1 perform
                // only the clear.
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    //Write water cut code to Slot1
                    ModbusItemResult result1 = null;
                    ModbusDataItemDefinition itemDef1 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode1");
                    m_DataSource.Write(context, new ModbusItemValue(itemDef1, 74), out result1, out diagnosticInfo);
                    result.StatusCode = result1.StatusCode;
                }

                if (Convert.ToInt32(itemToWrite.Value) == 1)
                {
                    //Write water cut code to slot2
                    ModbusItemResult result2 = null;
                    ModbusDataItemDefinition itemDef2 = m_DataSource.ModbusConfiguration.GetDataItemDefinition("PolledVariableCode2");
                    m_DataSource.Write(context, new ModbusItemValue(itemDef2, 74), out result2, out diagnosticInfo);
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
