/*
 * Simulates the EnableExternalTempModulusComp setting as the same four-state code, using four slot
 * codes. Read combines that flag, the slot pairs 1/3 and 2/4 and the mA input source into 2 for
 * disabled, 1 when a pair counts as assigned, 3 when none does and the input source is 55, and 0
 * otherwise. Write reads the four slot codes once. Depending on the state, it then clears the
 * temperature slots through ClearSlots, zeroes codes 1 and 2 where that snapshot showed
 * temperature, and sets the flag. Initialize must run first to create the ClearSlots helper.
 */
using NLog;
using System;
using ProLink.Core;
using ProLink.DA.Simulation;
using GALRAVIO.Device;

namespace ProLink.Density
{
    public class TempSourceSimulatorOrion : DataSimulatorBase, IDataSimulator
    {
        /// <summary>
        /// Built in Initialize with the temperature code; states 0 and 2 in Write use it.
        /// </summary>
        ClearSlots _ClearTemperatureSlots;
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Starts at 1 and keeps the last computed state when the flag is absent or null.
        /// </summary>
        private int currentvalue = 1;

        public TempSourceSimulatorOrion() : base()
        {

        }

        #region Public Methods
        public void Initialize()
        {
            try
            {
                InitializeDataItem();
                _ClearTemperatureSlots = new ClearSlots(_SimulationDataSource, (int)PolledVariableCodes.PVC_TEMPERATURE);

                // certain data items do not have sim data
                if (this._DataItemDefinition == null)
                    return;

                // Seeds the simulated items by running the definition's value through Write as a
                // state code.
                this.Write(Definition.SimulationData);
            }
            catch (Exception exception)
            {

                log.Error("DensitySimulationDataSource.cs :: TempSourceSimulatorOrion : Initialize() - " + exception.Message);
            }
        }

        public object Read()
        {
            try
            {
                var status = StatusCode.Bad;
                ItemCollection itemCollection = new ItemCollection();
                ItemValueResultCollection resultCollection = null;
                DiagnosticInfoCollection diagnosticInfos = null;
                // Result positions follow this order: 0 flag, 1 slot 1, 2 slot 2, 3 slot 3, 4 slot
                // 4, 5 mA input source.
                itemCollection.Add(new Item("EnableExternalTempModulusComp"));
                itemCollection.Add(new Item("PolledVariableCode1"));
                itemCollection.Add(new Item("PolledVariableCode2"));
                itemCollection.Add(new Item("DEN_PolledVariable_Code3"));
                itemCollection.Add(new Item("DEN_PolledVariable_Code4"));
                itemCollection.Add(new Item("MilliampInputSource"));

                status = _SimulationDataSource.Read(new OperationContext(), itemCollection, out resultCollection, out diagnosticInfos);
                // Results are read by position 0 to 5 in request order; moving an item shifts
                // every index used here and in the slot check.
                if (resultCollection.Contains("EnableExternalTempModulusComp"))
                {
                    // The else pairs with the inner boolean test, so the slot check runs only when
                    // the flag is true; a null flag leaves the stored state.
                    if (resultCollection[0].Value!=null)
                        if (!Convert.ToBoolean(resultCollection[0].Value))
                            currentvalue = 2;    //Disabled
                    else 
                    {
                       bool _TemparatureSlot = TemperatureAssignedtoAnySlot(resultCollection);     
                       // With no pair assigned, an mA input source of 55 reports 3.
                       if (!_TemparatureSlot && resultCollection[5].Value != null && Convert.ToInt16(resultCollection[5].Value) == 55)     //Not Assigned
                            currentvalue = 3;  
                        else if (!_TemparatureSlot)                                             //Enabled but Nothing Assigned
                            currentvalue = 0;
                        else
                            currentvalue = 1;                                                   //Enabled - Assgind to one of Slots
                    }
                
                }
                // Example: flag true, code1 temperature with code3 at 0, code2 some other code and
                // input source 55, so no pair counts and 3 is returned.
                return currentvalue;
            }
            catch (Exception exception)
            {

                log.Error("DensitySimulationDataSource.cs :: TempSourceSimulatorOrion : Read() - " + exception.Message);
            }

            // An exception returns 0 and leaves the stored state unchanged.
            return 0;

        }

        /// <summary>
        /// A pair counts only when its first code equals the temperature code and its partner code
        /// is non-zero: code1 with code3 at positions 1 and 3, and code2 with code4 at positions 2
        /// and 4. Example: code1 temperature with code3 at 4 counts, while code1 temperature with
        /// code3 at 0 does not. A missing or null member leaves that pair false.
        /// </summary>
        private bool TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            bool Slot1 = false, Slot2 = false;
            if (newResultCollection.Contains("PolledVariableCode1"))
                if (newResultCollection[1].Value != null)
                    if (newResultCollection.Contains("DEN_PolledVariable_Code3"))
                        if (newResultCollection[3].Value != null)
                        {
                            if (Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE && Convert.ToInt32(newResultCollection[3].Value) != 0)
                            {

                                Slot1 = true;
                            }
                            else
                            {
                               Slot1 = false;
                            }
                        }
            
            if (newResultCollection.Contains("PolledVariableCode2"))
                if (newResultCollection[2].Value != null)
                    if (newResultCollection.Contains("DEN_PolledVariable_Code4"))
                        if (newResultCollection[4].Value != null)
                        {
                            if (Convert.ToInt32(newResultCollection[2].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE && Convert.ToInt32(newResultCollection[4].Value) != 0)
                            {

                                Slot2 = true;
                            }
                            else
                            {
                              Slot2 = false;
                            }
                        }
            if (Slot1 | Slot2)
            {

                return true; 
            }
            return false;
        }

        /// <summary>
        /// Like the two-slot simulator, except that states 3, 2 and 0 also set codes 1 and 2 to 0
        /// where the snapshot showed temperature, and state 1 only sets the flag. The if tests are
        /// independent, but each value matches at most one. Returns false on a bad snapshot read or
        /// an exception; the statuses of individual writes are not checked.
        /// </summary>
        public bool Write(object value)
        {
            try
            {
                StatusCode status = StatusCode.Good;
            
                try
                {
                    ItemResult itemResult = null;
                    DiagnosticInfo diagnosticInfo = new DiagnosticInfo(0);

                    ItemCollection itemCollection = new ItemCollection();
                  

                    // This snapshot is indexed 0 to 3 in this order, unlike Read, whose positions
                    // are shifted by the flag.
                    itemCollection.Add(new Item("PolledVariableCode1"));
                    itemCollection.Add(new Item("PolledVariableCode2"));
                    itemCollection.Add(new Item("DEN_PolledVariable_Code3"));
                    itemCollection.Add(new Item("DEN_PolledVariable_Code4"));

                    ItemValueResultCollection resultCollection = null;
                    DiagnosticInfoCollection diagnosticInfos = null;

                    // The snapshot is taken before any clear, so the checks below see the codes as
                    // they were on entry.
                    status = _SimulationDataSource.Read(new OperationContext() , itemCollection, out resultCollection, out diagnosticInfos);
                    if (StatusCode.IsGood(status) == false)
                    {
                        return false;
                    }

                    if (Convert.ToInt32(value) == 1)                        //Enabled
                    {
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableExternalTempModulusComp", true), out itemResult, out diagnosticInfo);
                    }

                    if (Convert.ToInt32(value) == 3)                        //Enabled and Not Assigned
                    {
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableExternalTempModulusComp", true), out itemResult, out diagnosticInfo);

                        // Only codes 1 and 2 are zeroed here, and no clear runs in state 3, so
                        // codes 3 and 4 keep their values.
                        if (Convert.ToInt16(resultCollection[0].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                        {
                            _SimulationDataSource.Write(new OperationContext(), new ItemValue("PolledVariableCode1", 0), out itemResult, out diagnosticInfo);
                        }

                        if (Convert.ToInt16(resultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                        {
                            _SimulationDataSource.Write(new OperationContext(), new ItemValue("PolledVariableCode2", 0), out itemResult, out diagnosticInfo);
                        }
                        

                    }

                    if (Convert.ToInt32(value) == 2)                        //Disabled
                    {
                        // Order matters: the clear rewrites temperature slots to 251, then the
                        // writes below reset codes 1 and 2 to 0 based on the earlier snapshot.
                        // Example with T for temperature and codes [T, T, T, X]: codes 1 and 2 end
                        // at 0, code 3 ends at 251, and code 4 is untouched.
                        _ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagnosticInfo);
                        if (Convert.ToInt16(resultCollection[0].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                        {
                            _SimulationDataSource.Write(new OperationContext(), new ItemValue("PolledVariableCode1", 0), out itemResult, out diagnosticInfo);
                        }
                        if (Convert.ToInt16(resultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                        {
                            _SimulationDataSource.Write(new OperationContext(), new ItemValue("PolledVariableCode2", 0), out itemResult, out diagnosticInfo);
                        }
                      

                        // Disabling comes after the slot writes, and their statuses do not stop
                        // it.
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableExternalTempModulusComp", false), out itemResult, out diagnosticInfo);

                    }

                    if (Convert.ToInt32(value) == 0)                        //Enabled and unAssigned
                    {
                        // Same slot handling as state 2; only the final flag value differs.
                        _ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagnosticInfo);
                        if (Convert.ToInt16(resultCollection[0].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                        {
                            _SimulationDataSource.Write(new OperationContext(), new ItemValue("PolledVariableCode1", 0), out itemResult, out diagnosticInfo);
                        }

                        if (Convert.ToInt16(resultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                        {

                            _SimulationDataSource.Write(new OperationContext(), new ItemValue("PolledVariableCode2", 0), out itemResult, out diagnosticInfo);
                        }
                             

                        // If the writes above succeed, codes 1 and 2 no longer hold temperature,
                        // so no pair counts and Read reports 0, or 3 when the input source is 55.
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableExternalTempModulusComp", true), out itemResult, out diagnosticInfo);


                    }

                }
                catch (Exception exception)
                {
                    log.Error(exception);
                    return false;
                }
                return true;
            }
            catch (Exception exception)
            {
                log.Error("DensitySimulationDataSource.cs :: TempSourceSimulatorOrion : Write() - " + exception.Message);
            }
            return false;
        }

        public void OnDataChanged(string itemName, object value)
        {

        }
        public object GetValue()
        {
            // Each GetValue triggers a fresh read of all six items.
            return this.Read();
        }

        #region IDisposable Implementation
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion IDisposable Implementation

        #endregion
    }
}
