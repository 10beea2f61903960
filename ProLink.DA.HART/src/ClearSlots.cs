/*
 * Clears a chosen polling source out of a HART device's four polled-variable slots.
 * ClearSourceSlots reads the four slot codes in one request, then passes each non-null code to a
 * per-slot writer. That writer writes only when the code equals SourceValue; otherwise it reports
 * Good without touching the device. Callers set SourceValue before each call, so one instance
 * serves different sources. For device type CMFD or 71, the first two slots are cleared by writing
 * 0 to their polling control items. The first failed read or write ends the sequence with Bad, and
 * the later slots are left unchanged.
 */
using ProLink.Core;
using ProLink.Core.Util;
using System;
using System.Linq;
using GalravioDAHartDLLLib;

namespace ProLink.DA.HART
{
    public class ClearSlots : SimpleWriteHartCommand
    {
        /// <summary>
        /// Code of the source to clear. The constructor always replaces this default, and callers
        /// reassign it before each ClearSourceSlots call.
        /// </summary>
        public int SourceValue = (int)PolledVariableCodes.PVC_TEMPERATURE;

        /// <summary>
        /// Keeps the data source in the inherited _hartDataSource field, which every read and write
        /// below goes through.
        /// </summary>
        public ClearSlots(int sourcevalue, HartDataSource hartDataSource)
        {
            SourceValue = sourcevalue;
            _hartDataSource = hartDataSource;
        }

        #region Execute Command

        public StatusCode ClearSourceSlots(OperationContext context, DiagnosticInfo diagnosticInfo)
        {

            // Request order matters: the results are tested by name but read by position, so
            // indexes 0 to 3 must stay matched to these four tags in this order.
            ItemCollection itemTags = new ItemCollection();
            itemTags.Add(new Item("PolledVariableCode1"));
            itemTags.Add(new Item("PolledVariableCode2"));
            itemTags.Add(new Item("DEN_PolledVariable_Code3"));
            itemTags.Add(new Item("DEN_PolledVariable_Code4"));

            ItemValueResultCollection polledVariableCodes;
            DiagnosticInfoCollection diagnosticInfoCollection;

            StatusCode statusCode = _hartDataSource.Read(context, itemTags, out polledVariableCodes, out diagnosticInfoCollection);

            // A failed read returns Bad before any write, so no slot is changed.
            if (!StatusCode.IsGood(statusCode))
            {
                return StatusCode.Bad;
            }

            // A slot missing from the reply or holding null is skipped. Convert.ToInt32 throws if
            // the value is not convertible to a number.
            if (polledVariableCodes.Contains("PolledVariableCode1") && (polledVariableCodes[0].Value != null))
            {
                // For these device types, slots 1 and 2 are cleared by writing 0 to their polling
                // control item, and the polled variable code itself is left as read.
                if ((_hartDataSource.Identity.DeviceTypeCode == DeviceTypeCodes.CMFD) || ((_hartDataSource.Identity.DeviceTypeCode == 71)))
                {
                    statusCode = this.WriteDoNotPolltoSlot("PollingControlCode1", Convert.ToInt32(polledVariableCodes[0].Value), context, diagnosticInfo);
                    if (!StatusCode.IsGood(statusCode))
                    {
                        return StatusCode.Bad;
                    }
                }
                else
                {
                    statusCode = this.WritePolledVariableCode("PolledVariableCode1", Convert.ToInt32(polledVariableCodes[0].Value), context, diagnosticInfo);
                    if (!StatusCode.IsGood(statusCode))
                    {
                        return StatusCode.Bad;
                    }
                }
            }

            if (polledVariableCodes.Contains("PolledVariableCode2") && (polledVariableCodes[1].Value != null))
            {
                if ((_hartDataSource.Identity.DeviceTypeCode == DeviceTypeCodes.CMFD) || ((_hartDataSource.Identity.DeviceTypeCode == 71)))
                {
                    statusCode = this.WriteDoNotPolltoSlot("PollingControlCode2", Convert.ToInt32(polledVariableCodes[1].Value), context, diagnosticInfo);
                    if (!StatusCode.IsGood(statusCode))
                    {
                        return StatusCode.Bad;
                    }
                }
                else
                {
                    statusCode = this.WritePolledVariableCode("PolledVariableCode2", Convert.ToInt32(polledVariableCodes[1].Value), context, diagnosticInfo);
                    if (!StatusCode.IsGood(statusCode))
                    {
                        return StatusCode.Bad;
                    }
                }
            }

            // Slots 3 and 4 use the plain code write for every device type.
            if (polledVariableCodes.Contains("DEN_PolledVariable_Code3") && (polledVariableCodes[2].Value != null))
            {
                statusCode = this.WritePolledVariableCode("DEN_PolledVariable_Code3", Convert.ToInt32(polledVariableCodes[2].Value), context, diagnosticInfo);
                if (!StatusCode.IsGood(statusCode))
                {
                    return StatusCode.Bad;
                }
            }

            if (polledVariableCodes.Contains("DEN_PolledVariable_Code4") && (polledVariableCodes[3].Value != null))
            {
                statusCode = this.WritePolledVariableCode("DEN_PolledVariable_Code4", Convert.ToInt32(polledVariableCodes[3].Value), context, diagnosticInfo);
                if (!StatusCode.IsGood(statusCode))
                {
                    return StatusCode.Bad;
                }
            }

            // Reaching here means every attempted write succeeded. The value is the read status if
            // no slot was present; otherwise it is the last per-slot status, which is Good for a
            // slot whose code did not match.
            return statusCode;
        }      

        /// <summary>
        /// Example: with SourceValue set to PVC_PRESSURE, a slot reading PVC_PRESSURE is rewritten
        /// to NOT_USED. A slot reading any other code is left alone, and Good is returned.
        /// </summary>
        public StatusCode WritePolledVariableCode(string name, int value, OperationContext context, DiagnosticInfo diagnosticInfo)
        {
            if (value == SourceValue)
            {
                ItemResult result = null;

                return _hartDataSource.Write(context, new ItemValue(name, (int)PolledVariableCodes.NOT_USED), out result, out diagnosticInfo);
            }
            return StatusCode.Good;
        }

        /// <summary>
        /// Uses the same match rule as WritePolledVariableCode, but clears by writing 0 to the
        /// named polling control item.
        /// </summary>
        public StatusCode WriteDoNotPolltoSlot(string name, int value, OperationContext context, DiagnosticInfo diagnosticInfo)
        {
            if (value == SourceValue)
            {
                ItemResult result = null;
                return _hartDataSource.Write(context, new ItemValue(name, 0), out result, out diagnosticInfo);
            }
            return StatusCode.Good;
        }
        #endregion

    }
}
