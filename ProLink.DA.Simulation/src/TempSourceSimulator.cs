/*
 * Simulates the external temperature source setting as one of four states. The states are 0 for
 * enabled but not configured, 1 for enabled with a wired polling input, 2 for disabled, and 3 for
 * enabled with the milliamp input as transmitter. Read derives the state from the
 * EnableUseExternalTempForCalcs flag, the two polled-variable and polling-control code pairs, and
 * the milliamp input source, all read from the shared SimulationDataSource. Write goes the other
 * way: it sets the flag, points or resets the milliamp input and zeroes control codes. For states
 * 0 and 2 it uses ClearSlots to remove temperature from the polling slots. Initialize creates the
 * helper before applying the definition's simulation data through Write.
 */
using NLog;
using ProLink.Core;
using System;
using System.Linq;
using System.Reflection.Emit;

namespace ProLink.DA.Simulation
{
    public class TempSourceSimulator : DataSimulatorBase, IDataSimulator, IDisposable
    {
        /// <summary>
        /// The log instance dedicated to this class
        /// </summary>
        static readonly Logger log = LogManager.GetCurrentClassLogger();

        private ClearSlots _ClearTemperatureSlots;
        /// <summary>
        /// Cached state returned when the enable flag is missing or null or the read fails; it
        /// starts at 1.
        /// </summary>
        private int currentvalue = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="TempSourceSimulator"/> class.
        /// </summary>
        public TempSourceSimulator()
        { }

        public void Initialize()
        {
            try
            {
                base.InitializeDataItem();

                _ClearTemperatureSlots = new ClearSlots(_SimulationDataSource, (int)PolledVariableCodes.PVC_TEMPERATURE);

                if (_DataItemDefinition == null)
                {
                    return;
                }

                Write(Definition.SimulationData);
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }


        #region IDataSimulator Members

        public object Read()
        {
            try
            {
                // Request order fixes the result indexes: 0 is the enable flag, 1 and 2 the
                // polled-variable codes, 3 and 4 the polling-control codes, and 5 the milliamp
                // input source.
                ItemCollection items = new ItemCollection();
                items.Add(new Item("EnableUseExternalTempForCalcs"));
                items.Add(new Item("PolledVariableCode1"));
                items.Add(new Item("PolledVariableCode2"));
                items.Add(new Item("PollingControlCode1"));
                items.Add(new Item("PollingControlCode2"));
                items.Add(new Item("MilliampInputSource"));

                ItemValueResultCollection newResultCollection = null;
                DiagnosticInfoCollection diagnosticInfoCollection;

                OperationContext context = new OperationContext();
                if (StatusCode.IsGood(_SimulationDataSource.Read(context, items, out newResultCollection, out diagnosticInfoCollection)))
                {
                    if (newResultCollection.Contains("EnableUseExternalTempForCalcs") && (newResultCollection[0].Value != null))
                    {
                        // Disabled
                        if (!Convert.ToBoolean(newResultCollection[0].Value))
                        {
                            currentvalue = 2;
                        }
                        else
                        {
                            // Enabled, None of the slots
                            bool assinTempbool = TemperatureAssignedtoAnySlot(newResultCollection);
                            // A polling slot wins over the milliamp input, so state 3 needs no
                            // slot assigned and the milliamp source set to temperature. Example:
                            // flag true, code 1 temperature with control code 0, and milliamp
                            // source temperature give no slot match, so the result is 3.
                            if (!assinTempbool &&
                                        newResultCollection[5].Value != null &&
                                            Convert.ToInt16(newResultCollection[5].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                            {
                                currentvalue = 3; //Transmitter 
                            }
                            else if (!assinTempbool)
                            {
                                // Not configured
                                currentvalue = 0;
                            }
                            else
                            {
                                currentvalue = 1; // Wired Input
                            }
                        }
                    }
                }

                return currentvalue;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            // An exception yields 0 and leaves the cached state as it was.
            return 0;
        }

        /// <summary>
        /// A slot counts only when its polled-variable code is temperature and its control code is
        /// nonzero; a temperature code with control code 0 doesn't count. Only the two base slots
        /// are checked, never the DEN slots.
        /// </summary>
        private bool TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            bool buserPollslot = false, bmetervPollslot = false;

            if (newResultCollection.Contains("PolledVariableCode1") && (newResultCollection[1].Value != null) &&
                newResultCollection.Contains("PollingControlCode1") && (newResultCollection[3].Value != null))
            {
                if ((Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE) &&
                    (Convert.ToInt32(newResultCollection[3].Value) != 0))
                {
                    buserPollslot = true;
                }
                else
                    buserPollslot = false;
            }
            if (newResultCollection.Contains("PolledVariableCode2") && (newResultCollection[2].Value != null) &&
                newResultCollection.Contains("PollingControlCode2") && (newResultCollection[4].Value != null))
            {
                if ((Convert.ToInt32(newResultCollection[2].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE) &&
                    (Convert.ToInt32(newResultCollection[4].Value) != 0))
                {
                    bmetervPollslot = true;
                }
                else
                    bmetervPollslot = false;
            }

            if (buserPollslot || bmetervPollslot)
            {
                return true;
            }
            return false;
        }

        public bool Write(object value)
        {
            try
            {
                // Enabled, Wired Input  = 1 
                // Disabled = 2
                // Enabled, Transmitter = 3
                // Enabled, Not Configured = 0
                ItemResult result = null;
                DiagnosticInfo diagnosticInfo = new DiagnosticInfo();

                // This read happens before any write, so the checks below see the values as they
                // were on entry: indexes 0 and 1 for the two slots and 2 for the milliamp source.
                ItemCollection items = new ItemCollection();
                items.Add(new Item("PolledVariableCode1"));
                items.Add(new Item("PolledVariableCode2"));
                items.Add(new Item("MilliampInputSource"));

                ItemValueResultCollection newResultCollection = null;
                DiagnosticInfoCollection diagnosticInfoCollection;
                // If this read fails, nothing is written and false is returned.
                if (!StatusCode.IsGood(_SimulationDataSource.Read(new OperationContext(), items, out newResultCollection, out diagnosticInfoCollection)))
                {
                    return false;
                }

                // State 1 only sets the flag and assigns no slot, so Read reports 1 only if a slot
                // already holds temperature with a nonzero control code.
                if (Convert.ToInt32(value) == 1)
                {
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableUseExternalTempForCalcs", true), out result, out diagnosticInfo);
                }

                // Zeroing the control code of each slot that held temperature stops Read from
                // matching state 1, so it reaches the milliamp check and reports 3.
                if (Convert.ToInt32(value) == 3)
                {
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableUseExternalTempForCalcs", true), out result, out diagnosticInfo);
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("MilliampInputSource", (int)PolledVariableCodes.PVC_TEMPERATURE), out result, out diagnosticInfo);

                    if (Convert.ToInt16(newResultCollection[0].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                    {
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("PollingControlCode1", 0), out result, out diagnosticInfo);
                    }

                    if (Convert.ToInt16(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                    {
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("PollingControlCode2", 0), out result, out diagnosticInfo);
                    }
                }

                if (Convert.ToInt32(value) == 2)
                {
                    // The control codes below are chosen from the values read on entry, because
                    // ClearSlots has already replaced the slot codes on the device.
                    _ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagnosticInfo);

                    if (Convert.ToInt16(newResultCollection[0].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                    {
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("PollingControlCode1", 0), out result, out diagnosticInfo);
                    }

                    if (Convert.ToInt16(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                    {
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("PollingControlCode2", 0), out result, out diagnosticInfo);
                    }

                    // With the flag false, Read reports 2 whatever the slot and milliamp settings
                    // are.
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableUseExternalTempForCalcs", false), out result, out diagnosticInfo);
                }

                if (Convert.ToInt32(value) == 0)
                {
                    // Same clearing as state 2, but the flag stays true and a milliamp source of
                    // temperature is reset to NOT_USED, so Read finds neither a slot nor the
                    // transmitter and reports 0.
                    _ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagnosticInfo);

                    if (Convert.ToInt16(newResultCollection[0].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                    {
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("PollingControlCode1", 0), out result, out diagnosticInfo);
                    }

                    if (Convert.ToInt16(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                    {
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("PollingControlCode2", 0), out result, out diagnosticInfo);
                    }

                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("EnableUseExternalTempForCalcs", true), out result, out diagnosticInfo);
                    if (Convert.ToInt16(newResultCollection[2].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                    {
                        _SimulationDataSource.Write(new OperationContext(), new ItemValue("MilliampInputSource", (int)PolledVariableCodes.NOT_USED), out result, out diagnosticInfo);
                    }
                }

            }
            catch (Exception ex)
            {
                log.Error(ex);
                return false;
            }

            // Individual write statuses are ignored; values outside 0 to 3 write nothing and still
            // return true.
            return true;
        }
        


        /// <summary>
        /// No change tracking; Read queries the data source on every call.
        /// </summary>
        public void OnDataChanged(string itemName, object value)
        {
        }

        public object GetValue()
        {
            return this.Read();
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Base disposal runs only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {

                base.Dispose(disposing);
            }
        }
        #endregion
    }

}
