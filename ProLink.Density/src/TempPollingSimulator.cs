/*
 * Simulates which polled-variable slot carries the temperature code. Read fetches four slot codes
 * from the shared simulation data source and turns them into a slot index from 0 to 3, or -1 when
 * no slot holds temperature. Write first asks a ClearSlots helper to rewrite every slot that holds
 * temperature, then puts the temperature code into the chosen slot. Initialize must run first,
 * since it builds that helper and seeds the slots from the definition's simulation data. Results
 * are found by position, so the order of the request fixes each slot's index.
 */
using NLog;
using System;
using ProLink.Core;
using ProLink.DA.Simulation;
using GALRAVIO.Device;

namespace ProLink.Density
{
    public class TempPollingSimulator : DataSimulatorBase, IDataSimulator
    {
        /// <summary>
        /// Built in Initialize with the temperature code as its match value; Write dereferences it,
        /// so a Write before Initialize throws, is logged and returns false.
        /// </summary>
        ClearSlots _ClearTemperatureSlots;
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds the last slot index computed by Read and is kept when a later read throws, so
        /// GetValue then repeats the previous answer, which is 0 before any successful read.
        /// </summary>
        private int currentvalue;

        public TempPollingSimulator() : base()
        {

        }
        

        #region Public Methods
        public void Initialize()
        {
            try
            {
                InitializeDataItem();
                // Created before the definition check, so the helper exists even when no seeding
                // happens.
                _ClearTemperatureSlots = new ClearSlots(_SimulationDataSource, (int)PolledVariableCodes.PVC_TEMPERATURE);

                // certain data items do not have sim data
                if (this._DataItemDefinition == null)
                    return;

                this.Write(Definition.SimulationData);
            }
            catch (Exception exception)
            {

                log.Error("DensitySimulationDataSource.cs :: TempPollingSimulator : Initialize() - " + exception.Message);
            }
        }

        public object Read()
        {
            try
            {
                var status = StatusCode.Bad;
                ItemCollection itemCollection = new ItemCollection();
                ItemValueResultCollection resultCollection = null;
                DiagnosticInfoCollection diagnosticInfos = new DiagnosticInfoCollection();


                // Positions 0 to 3 of the result match these four names, and the slot lookup
                // indexes by position, so this order must stay.
                itemCollection.Add(new Item("PolledVariableCode1"));
                itemCollection.Add(new Item("PolledVariableCode2"));
                itemCollection.Add(new Item("DEN_PolledVariable_Code3"));
                itemCollection.Add(new Item("DEN_PolledVariable_Code4"));



                status = _SimulationDataSource.Read(new OperationContext(), itemCollection, out resultCollection, out diagnosticInfos);
                currentvalue = TemperatureAssignedtoAnySlot(resultCollection);

            }
            catch (Exception exception)
            {
                log.Error("DensitySimulationDataSource.cs :: TempPollingSimulator : Read() - " + exception.Message);

            }

            return currentvalue;
        }

        /// <summary>
        /// Returns the first slot, checked 0, 1, 2, 3, whose code equals the temperature code. When
        /// slots 0 and 1 both hold it, the first block picks 0 if code3 is non-zero, else 1 if
        /// code4 is non-zero; if both are zero it falls through and the slot-0 check returns 0.
        /// Example, with T for the temperature code and X for any other code: [T, T, 0, 9] gives 1,
        /// [X, X, T, X] gives 2, and all X gives -1.
        /// </summary>
        private int TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            //For Old Variables
            if (newResultCollection.Contains("PolledVariableCode1"))
                if (newResultCollection[0].Value != null)
                {
                    if (newResultCollection.Contains("PolledVariableCode2"))
                        if (newResultCollection[1].Value != null)
                        {
                            if (Convert.ToInt32(newResultCollection[0].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE && Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                            {
                                // Convert.ToInt16 turns a null value into 0, so a missing code3
                                // counts as zero and the test moves on to code4.
                                if (Convert.ToInt16(newResultCollection[2].Value) != 0)
                                {
                                    return 0;
                                }
                                else if (Convert.ToInt16(newResultCollection[3].Value) != 0)
                                {
                                    return 1;
                                }
                            }
                        }
                }
            //For New Variable
            if (newResultCollection.Contains("PolledVariableCode1"))
                if (newResultCollection[0].Value != null)
                    if (Convert.ToInt32(newResultCollection[0].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                        return 0;

            //For New variable
            if (newResultCollection.Contains("PolledVariableCode2"))
                if (newResultCollection[1].Value != null)
                    if (Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                        return 1;

            //For New Variable
            if (newResultCollection.Contains("DEN_PolledVariable_Code3"))
                if (newResultCollection[2].Value != null)
                    if (Convert.ToInt32(newResultCollection[2].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                        return 2;
            //For New Variable
            if (newResultCollection.Contains("DEN_PolledVariable_Code4"))
                if (newResultCollection[3].Value != null)
                    if (Convert.ToInt32(newResultCollection[3].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                        return 3;

            // Also reached when the result lacks all four names or every value is null.
            return -1;
        }

        /// <summary>
        /// Expects a slot index from 0 to 3, and Convert.ToInt32 maps null to 0, so null selects
        /// slot 0. Any other number leaves the temperature slots cleared and still returns true. A
        /// non-numeric value throws after the clear has already run, so the slots end up cleared
        /// and false is returned.
        /// </summary>
        public bool Write(object value)
        {
            try
            {
                var status = StatusCode.Good;

                DiagnosticInfo diagnosticInfo = new DiagnosticInfo(0);
                                // Clearing first moves temperature off any slot that holds it, so
                                // after the write below Read finds the new slot rather than an
                                // older, lower-numbered one.
                                _ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagnosticInfo);

                if (Convert.ToInt32(value) == 0)
                {
                    ItemResult itemResult = null;
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("PolledVariableCode1", (int)PolledVariableCodes.PVC_TEMPERATURE), out itemResult, out diagnosticInfo);
                }

                if (Convert.ToInt32(value) == 1)
                {
                    ItemResult itemResult = null;
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("PolledVariableCode2", (int)PolledVariableCodes.PVC_TEMPERATURE), out itemResult, out diagnosticInfo);
                }

                if (Convert.ToInt32(value) == 2)
                {
                    ItemResult itemResult = null;
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("DEN_PolledVariable_Code3", (int)PolledVariableCodes.PVC_TEMPERATURE), out itemResult, out diagnosticInfo);
                }

                if (Convert.ToInt32(value) == 3)
                {
                    ItemResult itemResult = null;
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("DEN_PolledVariable_Code4", (int)PolledVariableCodes.PVC_TEMPERATURE), out itemResult, out diagnosticInfo);
                }
                // True only means no exception was raised; the statuses of the clear and of the
                // write are not checked.
                return true;
            }
            catch (Exception exception)
            {

                log.Error("DensitySimulationDataSource.cs :: TempPollingSimulator : Write() - " + exception.Message);
            }
            return false;
        }

        public void OnDataChanged(string itemName, object value)
        {

        }
        /// <summary>
        /// Each call queries the data source again through Read.
        /// </summary>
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
}
