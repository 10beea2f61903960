/*
 * Reports which polling slot holds the pressure variable code, and lets a caller move it.
 * Initialize builds a ClearSlots helper for the pressure code on _SimulationDataSource, then
 * writes the configured SimulationData as the starting slot. Read fetches the two polled variable
 * codes and the two polling control codes in one batch. PressureAssignedtoAnySlot maps them to 0,
 * 1 or -1, and the result is cached in currentvalue. Write calls ClearSourceSlots first, then
 * stores the pressure code in the item for the requested slot, 0 to 3.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Simulation
{
    public class PressurePollingSimulator : DataSimulatorBase, IDataSimulator
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Last slot computed by Read; it is returned unchanged when a read throws, so it is 0
        /// until the first successful read.
        /// </summary>
        private int currentvalue = 0;

        private ClearSlots _ClearpressureSlots;

        /// <summary>
        /// Initialize the Pressure Polling Simulator
        /// </summary>
        public void Initialize()
        {
            try
            {
                InitializeDataItem();
                // Must be built before the Write below, since Write calls ClearSourceSlots on this
                // helper.
                _ClearpressureSlots = new ClearSlots(_SimulationDataSource, (int)PolledVariableCodes.PVC_PRESSURE);
                if (_DataItemDefinition != null)
                {
                    Write(Definition.SimulationData);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Read the Slot Assignment for the Transmitter External Pressure
        /// </summary>
        /// <returns>Slot</returns>
        public object Read()
        {
            try
            {
                var itemCollection = new ItemCollection();
                ItemValueResultCollection newItemCollection = null;
                DiagnosticInfoCollection newDiagnosticCollection = null;

                // PressureAssignedtoAnySlot reads results by position: 0 and 1 are the polled
                // codes, 2 and 3 the control codes. These Add calls must keep this order.
                itemCollection.Add(new Item("PolledVariableCode1"));
                itemCollection.Add(new Item("PolledVariableCode2"));
                itemCollection.Add(new Item("PollingControlCode1"));
                itemCollection.Add(new Item("PollingControlCode2"));

                // The returned status is not checked; the results go straight to
                // PressureAssignedtoAnySlot.
                var status = _SimulationDataSource.Read(new OperationContext(),
                                                                itemCollection,
                                                                out newItemCollection,
                                                                out newDiagnosticCollection);

                currentvalue = PressureAssignedtoAnySlot(newItemCollection);

            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return currentvalue;
        }

        /// <summary>
        /// check whether the Pressure Variabe is Assigned to which slot and returns slot
        /// </summary>
        /// <param name="newResultCollection"></param>
        /// <returns>Slot 0,1 or -1</returns>
        private int PressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            //Check if assigned in Primary or secondary External presuure
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null &&
                newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null &&
                Convert.ToInt32(newResultCollection[0].Value) == (int)PolledVariableCodes.PVC_PRESSURE && Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_PRESSURE)
            {
                // When both codes hold pressure, the first nonzero control code picks the slot; a
                // null control value converts to 0. If both control codes are 0, execution falls
                // to the checks below, which return 0 because code 1 holds pressure.
                if (Convert.ToInt16(newResultCollection[2].Value) != 0)
                {
                    return 0;

                }
                if (Convert.ToInt16(newResultCollection[3].Value) != 0)
                {
                    return 1;
                }
            }

            // Single-assignment cases, with code 1 checked first: codes (pressure, other) give 0,
            // (other, pressure) give 1, and neither gives -1.
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null && Convert.ToInt32(newResultCollection[0].Value) == (int)PolledVariableCodes.PVC_PRESSURE)
            {
                return 0;
            }
            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null && Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_PRESSURE)
            {
                return 1;
            }
            return -1;
        }

        /// <summary>
        /// Write the value to write which is slot.
        /// </summary>
        /// <param name="value">value to write</param>
        /// <returns>success or failure</returns>
        public bool Write(object value)
        {
            try
            {
                // Passed to ClearSourceSlots, then overwritten by the out parameter of whichever
                // write runs.
                var diagnosticInfo = new DiagnosticInfo(0);

                // Clearing runs before value is converted. A non-numeric value therefore still
                // clears the slots, then fails in Convert.ToInt32 and returns false from the
                // catch.
                _ClearpressureSlots.ClearSourceSlots(new OperationContext(),diagnosticInfo);

                // Values 0 to 3 each pick one item to receive the pressure code. Any other value,
                // such as -1 from Read, leaves only the clearing done and still returns true.
                if (Convert.ToInt32(value) == 0)
                {
                    ItemResult itemResult = null;
                     _SimulationDataSource.Write(new OperationContext(),
                                                    new ItemValue("PolledVariableCode1", (int)PolledVariableCodes.PVC_PRESSURE),
                                                    out itemResult, out diagnosticInfo);
                }
                if (Convert.ToInt32(value) == 1)
                {
                    ItemResult itemResult = null;
                     _SimulationDataSource.Write(new OperationContext(),
                                                    new ItemValue("PolledVariableCode2", (int)PolledVariableCodes.PVC_PRESSURE),
                                                    out itemResult, out diagnosticInfo);
                }
                // Read does not fetch the items for slots 2 and 3, so an assignment written here
                // is not reported back by Read.
                if (Convert.ToInt32(value) == 2)
                {
                    ItemResult itemResult = null;
                     _SimulationDataSource.Write(new OperationContext(),
                                                    new ItemValue("DEN_PolledVariable_Code3", (int)PolledVariableCodes.PVC_PRESSURE),
                                                    out itemResult, out diagnosticInfo);
                }
                if (Convert.ToInt32(value) == 3)
                {
                    ItemResult itemResult = null;
                     _SimulationDataSource.Write(new OperationContext(),
                                                    new ItemValue("DEN_PolledVariable_Code4", (int)PolledVariableCodes.PVC_PRESSURE),
                                                    out itemResult, out diagnosticInfo);

                }
                // Write statuses are ignored; true only means no exception was thrown.
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return false;
        }

        public void OnDataChanged(string itemName, object value)
        {
        }

        /// <summary>
        /// Same as Read, including its update of currentvalue.
        /// </summary>
        public object GetValue()
        {
            return Read();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
            }
        }
    }
}
