/*
 * Simulates which of four polled variable slots carries the temperature code, as a slot index from
 * 0 to 3, or -1 when none does. Read fetches the four slot items from the shared simulation data
 * source, and the helper picks an index, with a tie-break when slots 1 and 2 both hold
 * temperature. Write clears the temperature slots and then writes the temperature code into the
 * slot for the given index, so its values 0 to 3 line up with what Read returns. Initialize must
 * run first, since it creates the clearer that Write uses on every call.
 */
using NLog;
using ProLink.Core;
using ProLink.DA.Simulation;


using System;


namespace ProLink.Density
{
    public class TempPollingSimulatorOrion : DataSimulatorBase, IDataSimulator
    {
        private static readonly  NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Starts at 0 and is only updated when Read finishes without an exception, so a failed
        /// Read returns the previous index.
        /// </summary>
        private int currentvalue;

        #region
        private ClearSlots _ClearTemperatureSlots;
        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        public TempPollingSimulatorOrion()
        {
        }

        public void Initialize()
        {
            try
            {
                InitializeDataItem();

                this._ClearTemperatureSlots = new ClearSlots(this._SimulationDataSource, (int)PolledVariableCodes.PVC_TEMPERATURE);

                if (_DataItemDefinition == null)
                {
                    return;
                }

                // Applies the definition's simulation data as the starting slot index.
                this.Write(Definition.SimulationData);
            }
            catch (Exception ex)
            {
                log.Error("DensitySimulationDataSource.cs :: TempPollingSimulatorOrion : Initialize() - " + ex.Message);
            }
        }

        public object Read()
        {
            try
            {
                StatusCode sc = StatusCode.Bad;
                ItemCollection itemcollectionptrs = new ItemCollection();
                ItemValueResultCollection readitemvalueresults = null;
                DiagnosticInfoCollection diagnosticinfo = null;
                DiagnosticInfoCollection readdiagnosticinfo = new DiagnosticInfoCollection();
                itemcollectionptrs.Add(new Item("PolledVariableCode1"));
                itemcollectionptrs.Add(new Item("PolledVariableCode2"));
                itemcollectionptrs.Add(new Item("DEN_PolledVariable_Code3"));
                itemcollectionptrs.Add(new Item("DEN_PolledVariable_Code4"));              

                // Item order matters here: the helper reads positions 0 to 3 as slots 1 to 4.
                _SimulationDataSource.Read(new OperationContext(), itemcollectionptrs, out readitemvalueresults, out diagnosticinfo);
                currentvalue = TemperatureAssignedtoAnySlot(readitemvalueresults);
            }
            catch (Exception ex)
            {
                log.Error("DensitySimulationDataSource.cs :: TempPollingSimulatorOrion : Read() - " + ex.Message);
            }
            return currentvalue;
        }

        /// <summary>
        /// Returns the index of the first slot that holds the temperature code, checking slots 1,
        /// 2, 3 and 4 in that order, or -1 if none does.
        /// </summary>
        private int TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {

            // When slots 1 and 2 both hold the temperature code, a nonzero slot 3 gives 0.
            // Otherwise a nonzero slot 4 gives 1. Otherwise control falls through to the slot 1
            // check and returns 0. For example, slot 3 = 0 and slot 4 = 5 returns 1.
            // Convert.ToInt16 treats a null slot 3 or 4 as 0.
            if (newResultCollection.Contains("PolledVariableCode1") && (newResultCollection[0].Value != null) && newResultCollection.Contains("PolledVariableCode2") && (newResultCollection[1].Value != null) &&
                 System.Convert.ToInt32(newResultCollection[0].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE && System.Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
            {
                if (System.Convert.ToInt16(newResultCollection[2].Value)!=0)
                {
                    return 0;
                }
                if ((System.Convert.ToInt16(newResultCollection[3].Value)!=0))
                {
                    return 1;
                }

            }

            // Slot 1 takes priority, so a temperature code in both slot 1 and slot 3 still returns
            // 0.
            if (newResultCollection.Contains("PolledVariableCode1") && (newResultCollection[0].Value != null) && System.Convert.ToInt32(newResultCollection[0].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
            {
                return 0;
            }
            if (newResultCollection.Contains("PolledVariableCode2") && (newResultCollection[1].Value != null) && System.Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
            {
                return 1;
            }
            if (newResultCollection.Contains("DEN_PolledVariable_Code3") && (newResultCollection[2].Value != null) && System.Convert.ToInt32(newResultCollection[2].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
            {
                return 2;
            }
            if (newResultCollection.Contains("DEN_PolledVariable_Code4") && (newResultCollection[3].Value != null) && System.Convert.ToInt32(newResultCollection[3].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
            {
                return 3;
            }
            return -1;

        }

        /// <summary>
        /// Clears the temperature slots on every call, then writes the temperature code into slot
        /// 1, 2, 3 or 4 for values 0 to 3. Any other value, such as -1, leaves the slots cleared
        /// and still returns true. A clear or write that throws returns false.
        /// </summary>
        public bool Write(object value)
        {
            try
            {
                DiagnosticInfo diagnosticinfo = new DiagnosticInfo(StatusCode.Good);
                // Runs before the slot write, and throws if Initialize has not created the
                // clearer.
                this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagnosticinfo);
                if (System.Convert.ToInt32(value) == 0)
                {
                    ItemResult writeitemresultptrs = null;
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("PolledVariableCode1", (int)PolledVariableCodes.PVC_TEMPERATURE), out writeitemresultptrs, out diagnosticinfo);
                }
                if (System.Convert.ToInt32(value) == 1)
                {
                    ItemResult writeitemresultptrs = null;
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("PolledVariableCode2", (int)PolledVariableCodes.PVC_TEMPERATURE), out writeitemresultptrs, out diagnosticinfo);
                }
                if (System.Convert.ToInt32(value) == 2)
                {
                    ItemResult writeitemresultptrs = null;
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("DEN_PolledVariable_Code3", (int)PolledVariableCodes.PVC_TEMPERATURE), out writeitemresultptrs, out diagnosticinfo);
                }
                if (System.Convert.ToInt32(value) == 3)
                {
                    ItemResult writeitemresultptrs = null;
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("DEN_PolledVariable_Code4", (int)PolledVariableCodes.PVC_TEMPERATURE), out writeitemresultptrs, out diagnosticinfo);
                }                
                return true;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured",ex);
            }
            return false;
        }

        public void OnDataChanged(string itemName, object value)
        {
        }

        public object GetValue()
        {
            return Read();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }
}
