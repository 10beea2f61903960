/*
 * Handles a write to the pressure source setting for the pressure output code. An item value of 0
 * has ClearSlots reset every checked slot holding that code and copies the outcome into
 * result.StatusCode. Any other value leaves the device untouched and reports Good. Write returns
 * Good either way.
 */
#region Using Directives

using System;
using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class PressureSourceWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Uses the same PollingVariableTypes.PressOut code that PressurePollingSlotWriteHandler
        /// writes into slots.
        /// </summary>
        private readonly ClearSlots _ClearPressureSlots;

        public PressureSourceWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            _ClearPressureSlots = new ClearSlots(dataSource, (int)PollingVariableTypes.PressOut);
        }

        /// <summary>
        /// Not supported; callers must use the four-argument overload.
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
                    // A null value converts to 0 and also clears. Text that cannot be converted
                    // throws FormatException, which is not caught here.
                    result.StatusCode = _ClearPressureSlots.ClearSourceSlots(context, diagnosticInfo).Code;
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
