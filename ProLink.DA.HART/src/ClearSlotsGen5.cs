/*
 * Clears a chosen polling source out of a HART device's polled-variable slots: it reads the slot
 * codes once, then rewrites each slot whose code equals SourceValue. Only the first two slots are
 * requested unless the device type code is 61, in which case slots 3 and 4 are read and cleared
 * too. ClearSourceSlots clears every slot by rewriting its code. The cleared value is NOT_ASSIGNED
 * for device types HTG and CMFF and NOT_USED otherwise. The first failed read or write ends the
 * sequence with Bad.
 */
using ProLink.Core;
using ProLink.Core.Util;
using System;
using System.Linq;
using GalravioDAHartDLLLib;

namespace ProLink.DA.HART
{
    public class ClearSlotsGen5 : SimpleWriteHartCommand
    {

        /// <summary>
        /// Source code to clear. The constructor replaces it, and callers reassign it before each
        /// ClearSourceSlots call.
        /// </summary>
        public int SourceValue = (int)PolledVariableCodes.PVC_TEMPERATURE;

        public ClearSlotsGen5(int sourcevalue, HartDataSource hartDataSource)
        {
            SourceValue = sourcevalue;
            _hartDataSource = hartDataSource;
        }

        #region Execute Command

        public StatusCode ClearSourceSlots(OperationContext context, DiagnosticInfo diagnosticInfo)
        {

            ItemCollection itemTags = new ItemCollection();
            itemTags.Add(new Item("PolledVariableCode1"));
            itemTags.Add(new Item("PolledVariableCode2"));
            // For other device types only two tags are requested, so the reply lacks the last two
            // names. Their checks below then fail before positions 2 and 3 are indexed.
            if (_hartDataSource.Identity.DeviceTypeCode == 61)
            {
                itemTags.Add(new Item("DEN_PolledVariable_Code3"));
                itemTags.Add(new Item("DEN_PolledVariable_Code4"));
            }

            ItemValueResultCollection polledVariableCodes;
            DiagnosticInfoCollection diagnosticInfoCollection;

            StatusCode statusCode = _hartDataSource.Read(context, itemTags, out polledVariableCodes, out diagnosticInfoCollection);

            // A failed read returns Bad before any slot is written.
            if (!StatusCode.IsGood(statusCode))
            {
                return StatusCode.Bad;
            }

            // Results are checked by name but read by position, which relies on the reply
            // following the request order.
            if (polledVariableCodes.Contains("PolledVariableCode1") && (polledVariableCodes[0].Value != null))
            {
                // Unlike ClearSlots, the first two slots are cleared through the code write for
                // every device type.
                statusCode = this.WritePolledVariableCode("PolledVariableCode1", Convert.ToInt32(polledVariableCodes[0].Value), context, diagnosticInfo);
                if (!StatusCode.IsGood(statusCode))
                {
                    return StatusCode.Bad;
                }
            }

            if (polledVariableCodes.Contains("PolledVariableCode2") && (polledVariableCodes[1].Value != null))
            {
                statusCode = this.WritePolledVariableCode("PolledVariableCode2", Convert.ToInt32(polledVariableCodes[1].Value), context, diagnosticInfo);
                if (!StatusCode.IsGood(statusCode))
                {
                    return StatusCode.Bad;
                }
            }

            // The Contains test runs first, so position 2 is read only when this tag was
            // requested.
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

            // This is Good from the read when no slot was present. Otherwise it is the last
            // per-slot status, which is Good for a non-matching slot.
            return statusCode;
        }      

        public StatusCode WritePolledVariableCode(string name, int value, OperationContext context, DiagnosticInfo diagnosticInfo)
        {
            if (value == SourceValue)
            {
                ItemResult result = null;
                // Example: on an HTG device whose slot code equals SourceValue, the slot is
                // written NOT_ASSIGNED. On a device type other than HTG or CMFF it gets NOT_USED.
                return _hartDataSource.Write(context, new ItemValue(name, (_hartDataSource.Identity.DeviceTypeCode == DeviceTypeCodes.HTG || _hartDataSource.Identity.DeviceTypeCode == DeviceTypeCodes.CMFF) ? (int)PolledVariableCodes.NOT_ASSIGNED : (int)PolledVariableCodes.NOT_USED), out result, out diagnosticInfo);    
            }
            return StatusCode.Good;
        }

        /// <summary>
        /// Uses the same match rule as WritePolledVariableCode, but clears by writing 0 to the
        /// named polling control item instead.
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
