/*
 * Simulates the choice of temperature source for the reference viscosity calculation as a code
 * from 0 to 3, using the same decision rules as the density simulator but driven by the
 * EnableExternalTempVisc flag. Read fetches the flag, two polled variable slots and the mA input
 * source from the shared simulation data source and reduces them to a code. Write translates a
 * code back into slot clears and a flag write. Initialize has to run before Write because it
 * creates the slot clearer, and it ends by writing the definition's simulation data as the
 * starting code.
 */
using NLog;
using ProLink.Core;
using ProLink.DA.Simulation;

using System;

namespace ProLink.Density
{
    public class RefViscositySimulatorOrion : DataSimulatorBase, IDataSimulator
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #region
        /// <summary>
        /// Slot clearer bound to the temperature polled variable code. It stays null until
        /// Initialize runs.
        /// </summary>
        private ClearSlots _ClearTemperatureSlots;
        #endregion

        #region
        /// <summary>
        /// Holds the code from the most recent decision. Read returns it unchanged when the flag
        /// item is absent or null.
        /// </summary>
        private int currentvalue = 1;
        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        public RefViscositySimulatorOrion()
        {
        }

        public void Initialize()
        {
            try
            {
                InitializeDataItem();
                // Must exist before the Write just below, which clears slots for codes 0 and 2.
                this._ClearTemperatureSlots = new ClearSlots(this._SimulationDataSource, (int)PolledVariableCodes.PVC_TEMPERATURE);
                if (_DataItemDefinition == null)
                {
                    return;
                }
                // If the definition's data cannot be converted to an int, Write logs the error and
                // returns false, and Initialize ignores that result.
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
                // The flag must stay at index 0, with slot 1 and slot 2 at indexes 1 and 2 and the
                // mA input source at index 3, to match the index lookups below.
                itemcollectionptrs.Add(new Item("EnableExternalTempVisc"));
                itemcollectionptrs.Add(new Item("PolledVariableCode1"));
                itemcollectionptrs.Add(new Item("PolledVariableCode2"));
                itemcollectionptrs.Add(new Item("MilliampInputSource"));
                // Any exception from here on, including a null results collection, ends in the
                // catch and makes Read return 0.
                _SimulationDataSource.Read(new OperationContext(), itemcollectionptrs, out readitemvalueresults, out diagnosticinfo);

                if (readitemvalueresults.Contains("EnableExternalTempVisc") && (readitemvalueresults[0].Value != null))
                {
                    if (Convert.ToBoolean(readitemvalueresults[0].Value) == false)
                    {
                        // With the flag off, the flag alone decides the code: 2.
                        currentvalue = 2;
                        return currentvalue;
                    }
                    // Only reached with the flag on. The helper checks whether either polled slot
                    // holds the temperature code.
                    bool temperatureAssigned = TemperatureAssignedtoAnySlot(readitemvalueresults);

                    // Worked case: the flag is true, slot 1 and slot 2 hold other codes, and the
                    // mA input source is 55, so currentvalue becomes 3. With a source of 54, the
                    // next test gives 0 instead.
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
                    // The flag is on and a slot holds the temperature code, so the code is 1.
                    currentvalue = 1;                    
                }                
                return currentvalue;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            return 0;
        }

        /// <summary>
        /// Each slot check is independent. A slot flag stays false when its item is missing or null
        /// or holds any other code.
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
        /// Write(1) and Write(3) both only enable the flag, so they do not themselves assign a slot
        /// or set the mA source to 55. Codes 0 and 2 clear the temperature slots before the flag
        /// write.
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
                    // If this slot read does not return a good status, the write path is skipped
                    // and Write returns false.
                    if (!StatusCode.IsGood(_SimulationDataSource.Read(new OperationContext(), itemcollectionptrs1, out readitemvalueresults, out readdiagnosticinfopts)))
                    {
                        return false;
                    }
                    
                    {
                        if (Convert.ToInt32(value) == 1)
                        {                            
                            _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableExternalTempVisc", true), out writeitemresultptrs, out diagnosticinfo);
                        }

                        if (Convert.ToInt32(value) == 3)
                        {                            
                            _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableExternalTempVisc", true), out writeitemresultptrs, out diagnosticinfo);
                        }
                        if (Convert.ToInt32(value) == 2)
                        {
                            // Clears the slots before the flag is turned off.
                            this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagnosticinfo);
                            _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableExternalTempVisc", false), out writeitemresultptrs, out diagnosticinfo);
                        }
                        if (Convert.ToInt32(value) == 0)
                        {
                            this._ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagnosticinfo);
                            _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableExternalTempVisc", true), out writeitemresultptrs, out diagnosticinfo);
                        }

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
                // Outer handler, reached only for errors thrown outside the inner try.
                log.Error("DensitySimulationDataSource.cs :: RefViscositySimulatorOrion : Write() - "+ ex.Message);
            }
            return false;
        }

        public void OnDataChanged(string itemName, object value)
        {
        }

        public object GetValue()
        {
            // Each call reads the data source again through Read and may update currentvalue.
            return Read();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
