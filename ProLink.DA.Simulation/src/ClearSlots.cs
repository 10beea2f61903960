/*
 * Removes one polled-variable code from a device's polling slots. ClearSourceSlots reads the slot
 * codes from the shared SimulationDataSource: two slots, or four on a CMFD device. It passes each
 * non-null value to WritePolledVariableCode, which overwrites only the slots that hold the
 * configured source code. Both temperature simulators call it before they change where temperature
 * is assigned.
 */
using NLog;
using ProLink.Core;
using System;
using System.Linq;

namespace ProLink.DA.Simulation
{
    public class ClearSlots
    {
        private readonly SimulationDataSource m_DataSource;
        /// <summary>
        /// The code to remove from the slots; the only constructor always replaces this default
        /// with its argument.
        /// </summary>
        private readonly int SourceValue = (int)PolledVariableCodes.PVC_TEMPERATURE;

        public ClearSlots(SimulationDataSource dataSource, int sourcevalue)
        {
            m_DataSource = dataSource;
            SourceValue = sourcevalue;
        }

        /// <summary>
        /// Returns Bad as soon as the read or any slot write fails; otherwise returns the last
        /// status, which is the read status when no slot held the source code. Example on a CMFD
        /// whose slots read [temperature, 5, temperature, 7] with temperature as source: slots 1
        /// and 3 are written NOT_USED, and slots 2 and 4 are left as read.
        /// </summary>
        public StatusCode ClearSourceSlots(OperationContext context, DiagnosticInfo diagnosticInfo)
        {
           
            ItemCollection items = new ItemCollection();
            items.Add(new Item("PolledVariableCode1"));
            items.Add(new Item("PolledVariableCode2"));

            // Only CMFD devices get the two DEN slots, so the results hold two or four entries.
            if (m_DataSource.Identity.DeviceTypeCode == (uint)DeviceTypeCodes.CMFD)
            {
                items.Add(new Item("DEN_PolledVariable_Code3"));
                items.Add(new Item("DEN_PolledVariable_Code4"));
            }

            ItemValueResultCollection newResultCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection;
            StatusCode status = m_DataSource.Read(context, items, out newResultCollection, out diagnosticInfoCollection);
            if (!StatusCode.IsGood(status))
            {
                return StatusCode.Bad;
            }

            // Results are indexed by request order: 0 and 1 are the base slots, 2 and 3 the DEN
            // slots; a null value skips that slot.
            if (newResultCollection.Contains("PolledVariableCode1") && (newResultCollection[0].Value != null))
            {
                status = WritePolledVariableCode("PolledVariableCode1", Convert.ToInt32(newResultCollection[0].Value), context, diagnosticInfo);
                if (!StatusCode.IsGood(status))
                {
                    return StatusCode.Bad;
                }
            }

            if (newResultCollection.Contains("PolledVariableCode2") && (newResultCollection[1].Value != null))
            {
                status = WritePolledVariableCode("PolledVariableCode2", Convert.ToInt32(newResultCollection[1].Value), context, diagnosticInfo);
                if (!StatusCode.IsGood(status))
                {
                    return StatusCode.Bad;
                }
            }

            if (newResultCollection.Contains("DEN_PolledVariable_Code3") && (newResultCollection[2].Value != null))
            {
                status = WritePolledVariableCode("DEN_PolledVariable_Code3", Convert.ToInt32(newResultCollection[2].Value), context, diagnosticInfo);
                if (!StatusCode.IsGood(status))
                {
                    return StatusCode.Bad;
                }
            }

            if (newResultCollection.Contains("DEN_PolledVariable_Code4") && (newResultCollection[3].Value != null))
            {
                status = WritePolledVariableCode("DEN_PolledVariable_Code4", Convert.ToInt32(newResultCollection[3].Value), context, diagnosticInfo);
                if (!StatusCode.IsGood(status))
                {
                    return StatusCode.Bad;
                }
            }

            return status;
        }

        /// <summary>
        /// Writes only when value equals SourceValue and returns Good without touching the device
        /// otherwise. HTG and CMFF devices get NOT_ASSIGNED as the replacement code, and every
        /// other device type gets NOT_USED; the write status is returned as is.
        /// </summary>
        public StatusCode WritePolledVariableCode(string name, int value, OperationContext context, DiagnosticInfo diagnosticInfo)
        {
            if (value == SourceValue)
            {
                ItemResult results = null;

                return m_DataSource.Write(
                    context,
                    new ItemValue(name, (m_DataSource.Identity.DeviceTypeCode == (uint)(DeviceTypeCodes.HTG) || m_DataSource.Identity.DeviceTypeCode == (uint)(DeviceTypeCodes.CMFF)) ? (int)PolledVariableCodes.NOT_ASSIGNED : (int)PolledVariableCodes.NOT_USED),
                    out results,
                    out diagnosticInfo);
            }
            return StatusCode.Good;
        }
    }
}
