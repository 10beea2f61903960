/*
 * Handles a write to the water cut source setting for code 74. An item value of 0 clears 74 from
 * every polling slot ClearSlots checks and reports that status in result. Any other value changes
 * nothing and reports Good. The returned status is Good in every path.
 */
#region Using Directives

using System;
using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class WaterCutSourceWriteHandlerForGen5 : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Uses 74, the code WaterCutPollingSlotWriteHandlerForGen5 writes into slots.
        /// </summary>
        private readonly ClearSlots _ClearWaterCutSlots;

        public WaterCutSourceWriteHandlerForGen5(IModbusDataSource dataSource)
            : base(dataSource)
        {
            _ClearWaterCutSlots = new ClearSlots(dataSource, 74);
        }

        /// <summary>
        /// Not supported; only the four-argument overload performs writes.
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
                if (Convert.ToInt32(itemToWrite.Value) == 0)
                {
                    // If no slot holds 74, the result carries the slot read's status. A null value
                    // converts to 0 and clears as well.
                    result.StatusCode = _ClearWaterCutSlots.ClearSourceSlots(context, diagnosticInfo).Code;
                }
                else
                {
                    result.StatusCode = status.Code;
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
