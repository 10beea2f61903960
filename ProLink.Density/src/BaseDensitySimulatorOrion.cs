/*
 * Simulates a four-state choice of external temperature source for the gas calculation as a code
 * from 0 to 3, using items in the shared simulation data source. Read combines an enable flag, two
 * polled variable slots and the mA input source into that code. Write turns a code back into slot
 * clears and a flag write. Initialize must run first: it prepares the data item, builds the slot
 * clearer that Write needs for codes 0 and 2, and applies the definition's simulation data as the
 * starting code. GetValue forwards to Read, and currentvalue keeps the last code computed.
 */
using NLog;
using ProLink.Core;
using ProLink.DA.Simulation;

using System;

namespace ProLink.Density
{
    public class BaseDensitySimulatorOrion : DataSimulatorBase, IDataSimulator
    {
        private static readonly  NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #region
        /// <summary>
        /// Created in Initialize with the temperature polled variable code. Write uses it for codes
        /// 0 and 2, so calling Write before Initialize makes those codes fail and return false.
        /// </summary>
        private ClearSlots _ClearTemperatureSlots;       
        #endregion

        #region
        /// <summary>
        /// Holds the last code that Read computed and starts at 1. A Read whose flag item is
        /// missing or null returns this cached value instead of a fresh code.
        /// </summary>
        private int currentvalue = 1;
        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        public BaseDensitySimulatorOrion()
        {
        }

        public void Initialize()
        {
            try
            {
                InitializeDataItem();

                // Built before the definition check and before the Write below, because Write
                // dereferences it for codes 0 and 2.
                this._ClearTemperatureSlots = new ClearSlots(this._SimulationDataSource, (int)PolledVariableCodes.PVC_TEMPERATURE);

                if (_DataItemDefinition == null)
                {
                    return;
                }

                // Applies the configured simulation data as the starting code through Write.
                this.Write(Definition.SimulationData);
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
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
                // The enable flag must stay at index 0, followed by slot 1 and slot 2 at indexes 1
                // and 2 and the mA input source at index 3; Read and TemperatureAssignedtoAnySlot
                // depend on these indexes.
                itemcollectionptrs.Add(new Item("EnableExternalTemperatureforGasCalc"));
                itemcollectionptrs.Add(new Item("PolledVariableCode1"));
                itemcollectionptrs.Add(new Item("PolledVariableCode2"));
                itemcollectionptrs.Add(new Item("MilliampInputSource"));
                _SimulationDataSource.Read(new OperationContext(), itemcollectionptrs, out readitemvalueresults, out diagnosticinfo);

                if (readitemvalueresults.Contains("EnableExternalTemperatureforGasCalc") && (readitemvalueresults[0].Value != null))
                {
                    if (Convert.ToBoolean(readitemvalueresults[0].Value) == false)
                    {
                        // With the flag off the code is 2, whatever the slots hold, which matches
                        // Write(2).
                        currentvalue = 2;
                        return currentvalue;
                    }

                    // The flag is on here, so the result depends on whether slot 1 or slot 2 holds
                    // 55, and with neither, on whether the mA input source is 55.
                    bool temperatureAssigned = TemperatureAssignedtoAnySlot(readitemvalueresults);

                    // The flag is on and neither slot holds the temperature code, so an mA input
                    // source of 55 gives 3. A null source skips this test. A value outside the
                    // short range throws, and Read then returns 0.
                    if ((temperatureAssigned == false) && (readitemvalueresults[3].Value != null) && (Convert.ToInt16(readitemvalueresults[3].Value) == 55))
                    {
                        currentvalue = 3;
                        return currentvalue;
                    }
                    if ((temperatureAssigned == false))
                    {
                        currentvalue = 0;
                        return currentvalue;
                    }
                    // The flag is on and at least one slot holds the temperature code, so the code
                    // is 1.
                    currentvalue = 1;                    
                }
               

                return currentvalue;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured",ex);
            }
            return 0;
        }

        /// <summary>
        /// Returns true when result 1 or result 2 equals the temperature code. A missing or null
        /// slot counts as false. It reads fixed positions, so it relies on the item order in Read.
        /// </summary>
        private bool TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            bool slot1HasTemperature = false;
            bool slot2HasTemperature = false;
            if (newResultCollection.Contains("PolledVariableCode1") && (newResultCollection[1].Value != null))
            {
                if (Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                {
                    slot1HasTemperature = true;
                }
                else
                {
                    slot1HasTemperature = false;
                }
            }


            if (newResultCollection.Contains("PolledVariableCode2") && (newResultCollection[2].Value != null))
            {
                if (Convert.ToInt32(newResultCollection[2].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                {
                    slot2HasTemperature = true;
                }
                else
                {
                    slot2HasTemperature = false;
                }
            }
            if (slot1HasTemperature || slot2HasTemperature)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Codes 1 and 3 only set the flag true. Code 2 clears the temperature slots and sets the
        /// flag false, and code 0 clears them and sets it true. Any other number writes nothing but
        /// still returns true. A value that cannot be converted throws into the inner catch and
        /// returns false.
        /// </summary>
        public bool Write(object value)
        {
            try
            {
                StatusCode sc = StatusCode.Good;
                try
                {
                    ItemResult writeitemresultptrs = null;
                    DiagnosticInfo diagnosticinfo = new DiagnosticInfo(StatusCode.Good);
                    ItemCollection itemcollectionptrs1 = new ItemCollection();
                    itemcollectionptrs1.Add(new Item("PolledVariableCode1"));
                    itemcollectionptrs1.Add(new Item("PolledVariableCode2"));
                    ItemValueResultCollection readitemvalueresults = null;
                    DiagnosticInfoCollection readdiagnosticinfopts = null;
                    // If this read does not return a good status, Write ends with false before
                    // anything is written.
                    if (!StatusCode.IsGood(_SimulationDataSource.Read(new OperationContext(), itemcollectionptrs1, out readitemvalueresults, out readdiagnosticinfopts)))
                    {
                        return false;
                    }
                    if (Convert.ToInt32(value) == 1)
                    {
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableExternalTemperatureforGasCalc", true), out writeitemresultptrs, out diagnosticinfo);
                    }

                    if (Convert.ToInt32(value) == 3)
                    {
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableExternalTemperatureforGasCalc", true), out writeitemresultptrs, out diagnosticinfo);

                    }
                    if (Convert.ToInt32(value) == 2)
                    {
                        this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagnosticinfo);
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableExternalTemperatureforGasCalc", false), out writeitemresultptrs, out diagnosticinfo);
                    }
                    if (Convert.ToInt32(value) == 0)
                    {
                        this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagnosticinfo);
                        // Read gives 0 for a set flag only when neither slot holds the temperature
                        // code and the mA source is not 55, so this path clears the slots before
                        // it enables the flag.
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableExternalTemperatureforGasCalc", true), out writeitemresultptrs, out diagnosticinfo);
                    }


                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    return false;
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
