/*
 * Handles a write to the source setting that pairs with code 193. An item value of 0 clears 193
 * from every polling slot the ClearSlots helper checks, and result.StatusCode takes that outcome.
 * Any other value leaves the slots alone and reports Good. The returned status itself is always
 * Good.
 */
#region Using Directives

using System;
using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class GasDensitySourceWriteHandlerForGen5 : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Uses 193, matching the code that GasDensityPollingSlotWriteHandlerForGen5 places into
        /// slots.
        /// </summary>
        private readonly ClearSlots _ClearGasDensitySlots;

        public GasDensitySourceWriteHandlerForGen5(IModbusDataSource dataSource)
            : base(dataSource)
        {
            _ClearGasDensitySlots = new ClearSlots(dataSource, 193);
        }

        /// <summary>
        /// Not supported; only the four-argument Write is implemented.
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
                    // Only 0, or a null value, which Convert.ToInt32 turns into 0, triggers the
                    // clear. Exceptions other than ConfigurationException, such as FormatException
                    // for text, propagate to the caller.
                    result.StatusCode = _ClearGasDensitySlots.ClearSourceSlots(context, diagnosticInfo).Code;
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
