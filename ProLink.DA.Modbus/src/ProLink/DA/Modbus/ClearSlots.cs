/*
 * Clears one given polled-variable code out of the device's polling slots. ClearSourceSlots reads
 * slot codes 1 and 2 in a single Read call, and also slots 3 and 4 on MPFM devices. It then passes
 * each non-null slot value to WritePolledVariableCode, which writes a reset code only when that
 * value equals the code fixed at construction. The first failed read or write ends the sweep with
 * Bad. The write handlers below each build one instance for their code and call ClearSourceSlots
 * either before assigning a slot or as their whole action.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class ClearSlots : WriteHandlerBase
    {
        /// <summary>
        /// The code to remove from the slots. It is fixed per instance and compared against every
        /// slot value that was read.
        /// </summary>
        private readonly int SourceValue;

        public ClearSlots(IModbusDataSource dataSource, int sourcevalue)
            : base(dataSource)
        {
            SourceValue = sourcevalue;
        }

        /// <summary>
        /// Returns Bad if the read fails or if any matching slot's write fails. Otherwise it
        /// returns the status of the last write, or the read status when no slot held the code.
        /// Example with code 178 on a non-MPFM device: slot 1 reads 178 and slot 2 reads 5, so only
        /// slot 1 gets a reset write.
        /// </summary>
        public StatusCode ClearSourceSlots(OperationContext context, DiagnosticInfo diagnosticInfo)
        {
            var ReadPollingslotValue = new ItemCollection();
            ReadPollingslotValue.Add(new Item("PolledVariableCode1"));
            ReadPollingslotValue.Add(new Item("PolledVariableCode2"));

            // Slots 3 and 4 are requested only on MPFM devices. On other device types their
            // Contains checks below fail, so results[2] and results[3] are never indexed.
            if (m_DataSource.Identity.DeviceTypeCode == DeviceTypeCode.MPFM)
            {
                ReadPollingslotValue.Add(new Item("DEN_PolledVariable_Code3"));
                ReadPollingslotValue.Add(new Item("DEN_PolledVariable_Code4"));
            }

            ItemValueResultCollection results;
            DiagnosticInfoCollection diagnostics;

            //Read the polling slot values
            var status = m_DataSource.Read(context, ReadPollingslotValue, out results, out diagnostics);

            if (!StatusCode.IsGood(status))
                return StatusCode.Bad;

            // The positional index relies on results following the order the items were added: 0
            // and 1 for slots 1 and 2, then 2 and 3 for slots 3 and 4.
            if (results.Contains("PolledVariableCode1") && results[0].Value != null)
            {

                // A failed write returns Bad at once, so any later slots are left unchecked and
                // unchanged.
                status = WritePolledVariableCode("PolledVariableCode1", Convert.ToInt32(results[0].Value), context, diagnosticInfo);
                if (!StatusCode.IsGood(status))
                    return StatusCode.Bad;
            }

            if (results.Contains("PolledVariableCode2") && results[1].Value != null)
            {
                status = WritePolledVariableCode("PolledVariableCode2", Convert.ToInt32(results[1].Value), context, diagnosticInfo);
                if (!StatusCode.IsGood(status))
                    return StatusCode.Bad;
            }

            if (results.Contains("DEN_PolledVariable_Code3") && results[2].Value != null)
            {
                status = WritePolledVariableCode("DEN_PolledVariable_Code3", Convert.ToInt32(results[2].Value), context, diagnosticInfo);
                if (!StatusCode.IsGood(status))
                    return StatusCode.Bad;
            }

            if (results.Contains("DEN_PolledVariable_Code4") && results[3].Value != null)
            {
                status = WritePolledVariableCode("DEN_PolledVariable_Code4", Convert.ToInt32(results[3].Value), context, diagnosticInfo);
                if (!StatusCode.IsGood(status))
                    return StatusCode.Bad;
            }
            return status;
        }

        /// <summary>
        /// When value differs from SourceValue, nothing is written and Good is returned. Otherwise
        /// the named slot gets a reset code, and the result is that write's status.
        /// </summary>
        public StatusCode WritePolledVariableCode(string name, int value, OperationContext context, DiagnosticInfo diagnosticInfo)
        {
            if (value == SourceValue)
            {
                ModbusItemResult result = null;
                ModbusDataItemDefinition itemDef = m_DataSource.ModbusConfiguration.GetDataItemDefinition(name);

                #region If Polled Variable has this source, send the reset code to clear
                // CMFF and HTG devices get NOT_ASSIGNED, and every other device type gets
                // NOT_USED.
                if (m_DataSource.Identity.DeviceTypeCode == DeviceTypeCodes.CMFF)
                {
                    return m_DataSource.Write(context, new ModbusItemValue(itemDef, (int)PolledVariableCodes.NOT_ASSIGNED), out result, out diagnosticInfo);
                }
                #endregion
                else
                {
                    return m_DataSource.Write(context, new ModbusItemValue(itemDef, m_DataSource.Identity.DeviceTypeCode == DeviceTypeCodes.HTG ? (int)PolledVariableCodes.NOT_ASSIGNED : (int)PolledVariableCodes.NOT_USED), out result, out diagnosticInfo);
                }
            }
            return StatusCode.Good;
        }
    }
}
