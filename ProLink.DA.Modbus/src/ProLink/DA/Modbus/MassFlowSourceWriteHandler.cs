/*
 * Handles a write to the mass flow source setting for code 185. An item value of 0 has ClearSlots
 * reset every polling slot currently holding 185, and that result's code becomes
 * result.StatusCode. Any nonzero value writes nothing and reports Good. The caller always gets
 * Good back from Write and must read result for the real outcome.
 */
#region Using Directives

using System;
using NLog;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class MassFlowSourceWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Configured with 185. Only slots whose value equals 185 are reset.
        /// </summary>
        private readonly ClearSlots _ClearMassFlowSlots;

        public MassFlowSourceWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            _ClearMassFlowSlots = new ClearSlots(dataSource, 185);
        }

        /// <summary>
        /// Address-based writes are rejected with NotSupportedException.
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
                    // Example: slots read 185 and 12, so only slot 1 is reset, and the write's
                    // status becomes result.StatusCode. A null value also converts to 0 and
                    // clears.
                    result.StatusCode = _ClearMassFlowSlots.ClearSourceSlots(context, diagnosticInfo).Code;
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
