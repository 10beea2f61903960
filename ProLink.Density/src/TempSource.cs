/*
 * Simulates the external-temperature setting as a four-state code and supplies the ClearSlots
 * helper that all three simulators use. Read combines the enable flag, two slot codes and the mA
 * input source into 2 for disabled, 1 for enabled with slot 1 or 2 holding temperature, 3 for
 * enabled with no such slot and an input source of 55, and 0 otherwise. Write sets the flag and,
 * for states 0 and 2, first asks ClearSlots to move temperature off the slots. ClearSlots reads
 * four slot codes and rewrites each one that equals its match value to 251.
 */
using NLog;
using System;
using ProLink.Core;
using ProLink.DA.Simulation;
using GALRAVIO.Device;

namespace ProLink.Density
{
    public class TempSourceSimulator : DataSimulatorBase, IDataSimulator
    {
        /// <summary>
        /// Created in Initialize; states 0 and 2 in Write depend on it.
        /// </summary>
        ClearSlots _ClearTemperatureSlots;
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Starts at 1, so a read that finds the flag missing or null before any other result
        /// reports 1; after that it keeps the last computed state.
        /// </summary>
        private int currentvalue = 1;

        public TempSourceSimulator() : base()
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

                // Seeding goes through Write, so the definition's value is taken as one of the
                // four state codes.
                this.Write(Definition.SimulationData);
            }
            catch (Exception exception)
            {
                log.Error("Exception Captured", exception);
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
                // Result positions follow this order: 0 enable flag, 1 slot 1, 2 slot 2, 3 mA input
                // source.
                itemCollection.Add(new Item("EnableUseExternalTempForCalcs"));
                                itemCollection.Add(new Item("PolledVariableCode1"));
                                itemCollection.Add(new Item("PolledVariableCode2"));
                itemCollection.Add(new Item("MilliampInputSource"));

                status = _SimulationDataSource.Read(new OperationContext(), itemCollection, out resultCollection, out diagnosticInfos);
                // When the flag item is absent or its value is null, nothing is recomputed and the
                // previous state is returned.
                if (resultCollection.Contains("EnableUseExternalTempForCalcs"))
                {
                    // The else below pairs with the inner boolean test, so the slot checks run
                    // only when the flag is true.
                    if (resultCollection[0].Value!=null)
                        if (!Convert.ToBoolean(resultCollection[0].Value))
                            currentvalue = 2;    //Disabled
                    else 
                    {
                        // Only slots 1 and 2 are consulted; codes 3 and 4 are not requested by
                        // this simulator.
                        bool _TemparatureSlot = TemperatureAssignedtoAnySlot(resultCollection);     
                       // With no slot assigned, an mA input source of 55 reports 3.
                       if (!_TemparatureSlot && resultCollection[3].Value != null && Convert.ToInt16(resultCollection[3].Value) == 55)     //Not Assigned
                            currentvalue = 3;  
                        else if (!_TemparatureSlot)                                             //Enabled but Nothing Assigned
                            currentvalue = 0;
                        else
                            currentvalue = 1;                                                   //Enabled - Assgind to one of Slots
                    }
                }
                // Example: flag true with neither slot holding temperature gives 3 when the input
                // source is 55 and 0 when it is 7; flag false gives 2 whatever the slots hold.
                return currentvalue;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            // Any exception returns 0 without updating the stored state.
            return 0;

        }

        /// <summary>
        /// True when either slot code equals the temperature code. Positions 1 and 2 are used
        /// because position 0 of this result holds the enable flag.
        /// </summary>
        private bool TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            bool Slot1 = false, Slot2 = false;
            if (newResultCollection.Contains("PolledVariableCode1"))
                if (newResultCollection[1].Value != null)
                {
                    if (Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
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
                {
                    if (Convert.ToInt32(newResultCollection[2].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                    {
                        Slot2 = true;
                    }
                    else
                    {
                      Slot2 = false;
                    }
                }
            // Both flags are already computed, so the non-short-circuit OR gives the same result
            // as ||.
            if (Slot1 | Slot2)
            {

                return true; 
            }
            return false;
        }

        /// <summary>
        /// Maps a state code to data-source writes: 1 and 3 only set the flag true, 2 clears the
        /// temperature slots and then sets it false, 0 clears them and then sets it true, and other
        /// values write nothing. Returns false when the preliminary read is not good or when an
        /// exception occurs; the statuses of the individual writes are not checked.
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
                    itemCollection.Add(new Item("PolledVariableCode1"));
                    itemCollection.Add(new Item("PolledVariableCode2"));

                    ItemValueResultCollection resultCollection = null;
                    DiagnosticInfoCollection diagnosticInfos = null;

                    // This read of the two slot codes acts as a gate: a bad status returns false
                    // before anything is written.
                    status = _SimulationDataSource.Read(new OperationContext() , itemCollection, out resultCollection, out diagnosticInfos);                                
                    if (StatusCode.IsGood(status) == false)
                    {
                        return false;
                    }
                    
                    if (Convert.ToInt32(value) == 1)                        //Enabled
                    {
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableUseExternalTempForCalcs", true), out itemResult, out diagnosticInfo);
                    }

                    // Writing 3 leaves the slots as they are, so a later Read reports 3 only if
                    // neither slot holds temperature and the input source is 55; otherwise it
                    // reports 1 or 0.
                    if (Convert.ToInt32(value) == 3)                        //Enabled and Not Assigned
                    {
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableUseExternalTempForCalcs", true), out itemResult, out diagnosticInfo);
                    }
             else  if (Convert.ToInt32(value) == 2)                        //Disabled
                    {
                        // The flag is written whatever status the clear returns.
                        _ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagnosticInfo);
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableUseExternalTempForCalcs", false), out itemResult, out diagnosticInfo);
                    }

                   else if (Convert.ToInt32(value) == 0)                        //Enabled and unAssigned
                    {
                        // Same clear as state 2, but the flag ends up true.
                        _ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagnosticInfo);
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableUseExternalTempForCalcs", true), out itemResult, out diagnosticInfo);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    return false;
                }
                return true;
            }
            catch (Exception exception)
            {
                log.Error("DensitySimulationDataSource.cs :: TempSourceSimulator : Write() - " + exception.Message);
            }
            return false;
        }

        public void OnDataChanged(string itemName, object value)
        {

        }
        public object GetValue()
        {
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

    /// <summary>
    /// Moves a given polled-variable code off every slot that holds it. The match value comes from
    /// the constructor, so the 55 initializer is always replaced; each simulator here passes the
    /// temperature code.
    /// </summary>
    public class ClearSlots
    {
        #region Private Members
        private readonly DensitySimulationDataSource m_DataSource;
        private readonly int SourceValue = 55;
        #endregion

        #region Constructor
        public ClearSlots(DensitySimulationDataSource dataSource, int sourcevalue)
        {
            this.m_DataSource = dataSource;
            this.SourceValue = sourcevalue;
        }
        #endregion
        #region Public Method

        /// <summary>
        /// Reads codes 1 to 4 and, for each name present with a non-null value, calls
        /// WritePolledVariableCode in order. The first status that is not good stops the pass and
        /// returns Bad, leaving later slots untouched, and a bad read returns Bad with no writes.
        /// Example with match value T: codes [T, X, T, null] rewrite slots 1 and 3 to 251, and slot
        /// 4 is skipped because its value is null.
        /// </summary>
        public StatusCode ClearSourceSlots(OperationContext context, DiagnosticInfo diagnosticInfo)
        {
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("PolledVariableCode1"));
            itemCollection.Add(new Item("PolledVariableCode2"));
            itemCollection.Add(new Item("DEN_PolledVariable_Code3"));
            itemCollection.Add(new Item("DEN_PolledVariable_Code4"));
                 
            ItemValueResultCollection resultCollection = null;
            DiagnosticInfoCollection diagnosticInfos = null;

            // Results are indexed by position 0 to 3 below, matching the order in which the names
            // were added.
            StatusCode status = m_DataSource.Read(context, itemCollection, out resultCollection, out diagnosticInfos);

            if (StatusCode.IsGood(status) == false)
            {
                return StatusCode.Bad;
            }

            if (resultCollection.Contains("PolledVariableCode1"))
                if (resultCollection[0].Value != null)
                {
                 

                    status = WritePolledVariableCode("PolledVariableCode1", Convert.ToInt32(resultCollection[0].Value), context, diagnosticInfo);
                    if (StatusCode.IsGood(status) == false)
                    {
                        return StatusCode.Bad;
                    }
                }
            if (resultCollection.Contains("PolledVariableCode2"))
                if (resultCollection[1].Value != null)
                {
                    status = WritePolledVariableCode("PolledVariableCode2", Convert.ToInt32(resultCollection[1].Value), context, diagnosticInfo);
                    if (StatusCode.IsGood(status) == false)
                    {
                        return StatusCode.Bad;
                    }
                }
            if (resultCollection.Contains("DEN_PolledVariable_Code3"))
                if (resultCollection[2].Value != null)
                {
                    status = WritePolledVariableCode("DEN_PolledVariable_Code3", Convert.ToInt32(resultCollection[2].Value), context, diagnosticInfo);
                    if (StatusCode.IsGood(status) == false)
                    {
                        return StatusCode.Bad;
                    }
                }
            if (resultCollection.Contains("DEN_PolledVariable_Code4"))
                if (resultCollection[3].Value != null)
                {
                    status = WritePolledVariableCode("DEN_PolledVariable_Code4", Convert.ToInt32(resultCollection[3].Value), context, diagnosticInfo);
                    if (StatusCode.IsGood(status) == false)
                    {
                        return StatusCode.Bad;
                    }
                }
            // When no slot is rewritten, this is the good status of the read or of the last
            // non-matching check.
            return status;                    
        }

        /// <summary>
        /// Writes 251 to the named item only when its current code equals the match value; any
        /// other code returns Good with no write. The out write reassigns only this method's
        /// diagnosticInfo parameter, so the caller's variable keeps its own object.
        /// </summary>
        public StatusCode WritePolledVariableCode(string name, int value, OperationContext context, DiagnosticInfo diagnosticInfo)
        {
            if (value == SourceValue)
            {
                ItemResult itemResult = null;
                return m_DataSource.Write(context , new ItemValue(name, 251), out itemResult, out diagnosticInfo);
            }
            else
                return StatusCode.Good;

        }
        #endregion


    }

}
