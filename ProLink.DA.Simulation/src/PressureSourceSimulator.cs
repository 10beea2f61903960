/*
 * Reports and sets where the pressure input comes from, as code 0, 1 or 3. Read batches six items
 * and first checks the pressure compensation enable flag. It then decides between a polled slot
 * with a nonzero control code (1), the milliamp input set to the pressure code (3), or neither
 * (0). Write reads the current polled codes and milliamp source first. For 3 it points the
 * milliamp input at pressure and zeroes the control code of any slot polling pressure; for 0 it
 * removes pressure from both paths and calls ClearSourceSlots. Initialize builds the ClearSlots
 * helper before writing the configured SimulationData through Write.
 */
using System;


using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Simulation
{
    public class PressureSourceSimulator : DataSimulatorBase, IDataSimulator
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private ClearSlots _ClearpressureSlots;

        /// <summary>
        /// Starts at 1 and keeps the last result Read computed.
        /// </summary>
        private int currentvalue = 1;

        public void Initialize()
        {
            try
            {
                InitializeDataItem();
                // Built before Write runs, since Write(0) calls ClearSourceSlots on it.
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
        /// read pressure source mA output
        /// </summary>
        /// <returns></returns>
        public object Read()
        {
            try
            {
                var itemCollection = new ItemCollection();
                ItemValueResultCollection newResultCollection = null;
                DiagnosticInfoCollection diagnosticCollection = null;

                // Results are used by position: 0 is the enable flag, 1 and 2 the polled codes, 3
                // and 4 the control codes, 5 the milliamp source. Changing this order changes
                // which values are compared.
                itemCollection.Add(new Item("EnableCoriolisPressureComp"));
                itemCollection.Add(new Item("PolledVariableCode1"));
                itemCollection.Add(new Item("PolledVariableCode2"));
                itemCollection.Add(new Item("PollingControlCode1"));
                itemCollection.Add(new Item("PollingControlCode2"));
                itemCollection.Add(new Item("MilliampInputSource"));

                var status = _SimulationDataSource.Read(new OperationContext(),
                                                        itemCollection,
                                                        out newResultCollection,
                                                        out diagnosticCollection);

                // If the status is bad or the enable value is absent or null, currentvalue is not
                // updated and the previous result is returned.
                if (StatusCode.IsGood(status) && newResultCollection.Contains("EnableCoriolisPressureComp") && newResultCollection[0].Value != null)
                {
                    // With compensation off the result is 0, whatever the slot or milliamp
                    // settings are.
                    if (Convert.ToBoolean(newResultCollection[0].Value) == false)
                    {
                        currentvalue = 0;
                    }
                    else
                    {
                        bool eqauals = PressureAssignedtoAnySlot(newResultCollection);

                        // A qualifying polled slot wins: 1 is returned whenever
                        // PressureAssignedtoAnySlot is true, even if the milliamp source also
                        // holds the pressure code. The result is 3 only when no slot qualifies and
                        // the milliamp source equals that code.
                        if (!eqauals && newResultCollection[5].Value != null && Convert.ToInt16(newResultCollection[5].Value) == (int)PolledVariableCodes.PVC_PRESSURE)
                        {
                            currentvalue = 3;
                        }
                        else if (!eqauals)
                        {
                            currentvalue = 0;
                        }
                        else
                        {
                            currentvalue = 1;
                        }
                    }
                }

                return currentvalue;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            // An exception returns 0 rather than the cached currentvalue, and leaves currentvalue
            // unchanged.
            return 0;
        }

        /// <summary>
        /// check the whether the External Pressure is assigned to Primary or Secondary variable
        /// </summary>
        /// <param name="newResultCollection"></param>
        /// <returns></returns>
        private bool PressureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            // Both flags start false, so a slot whose items are missing or null counts as not
            // assigned.
            bool eqauals = false, eqauals1 = false;

            // By position, the polled code at index 1 pairs with the control code at index 3, and
            // index 2 pairs with index 4. A slot counts only if it polls pressure and its control
            // code is nonzero. For example, codes (pressure, other) with controls (0, 5) give
            // false, because the pressure slot's control is 0.
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[1].Value != null && newResultCollection.Contains("PollingControlCode2") && newResultCollection[3].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_PRESSURE &&
                    Convert.ToInt32(newResultCollection[3].Value) !=0)
                {
                    eqauals = true;
                }
                else
                {
                    eqauals = false;
                }
            }

            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[2].Value != null && newResultCollection.Contains("PollingControlCode1") && newResultCollection[4].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[2].Value) == (int)PolledVariableCodes.PVC_PRESSURE &&
                    Convert.ToInt32(newResultCollection[4].Value) != 0)
                {
                    eqauals1 = true;
                }
                else
                {
                    eqauals1 = false;
                }
            }

            if (eqauals || eqauals1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Write and Unwrite the Primary and Secondary Variables
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Write(object value)
        {
            try
            {
                try
                {
                    ItemResult itemResult = null;
                    var diagnosticInfo = new DiagnosticInfo(0);

                    // Write reads its own three items, so here indexes 0 and 1 are the polled
                    // codes and 2 is the milliamp source, unlike the positions used in Read.
                    var itemCollectionSource = new ItemCollection();
                    itemCollectionSource.Add(new Item("PolledVariableCode1"));
                    itemCollectionSource.Add(new Item("PolledVariableCode2"));
                    itemCollectionSource.Add(new Item("MilliampInputSource"));

                    ItemValueResultCollection ItemsourceCollection = null;
                    DiagnosticInfoCollection diagnosticSource = null;
                    var status = _SimulationDataSource.Read(new OperationContext(), itemCollectionSource, out ItemsourceCollection,out diagnosticSource);

                    // A bad read status aborts before any write, returning false.
                    if (!StatusCode.IsGood(status))
                    {
                        return false;
                    }

                    // The milliamp write comes first, then control codes are zeroed based on the
                    // polled codes read before it. If the writes succeed, the next Read finds no
                    // qualifying slot and reports 3.
                    if(Convert.ToInt32(value) == 3) //Write Milliamp InputSource
                    {
                       var millamstatus= _SimulationDataSource.Write(new OperationContext(),
                                                        new ItemValue("MilliampInputSource", (int)PolledVariableCodes.PVC_PRESSURE),
                                                        out itemResult,
                                                        out diagnosticInfo);

                        // Only slots whose polled code already equals the pressure code get their
                        // control code set to 0; other slots are left alone.
                        if (Convert.ToInt16(ItemsourceCollection[0].Value) == (int)PolledVariableCodes.PVC_PRESSURE) //Write PollingControlCode1
                        {
                            _SimulationDataSource.Write(new OperationContext(),
                                                            new ItemValue("PollingControlCode1", 0),
                                                            out itemResult, out diagnosticInfo);
                        }
                        if (Convert.ToInt16(ItemsourceCollection[1].Value) == (int)PolledVariableCodes.PVC_PRESSURE) //Write PollingControlCode2
                        {
                            _SimulationDataSource.Write(new OperationContext(),
                                                            new ItemValue("PollingControlCode2", 0),
                                                            out itemResult, out diagnosticInfo);
                        }
                    }
                    // Value 0 undoes both paths. Control codes of pressure slots go to 0, the
                    // milliamp source is set to NOT_USED only if it currently holds pressure, and
                    // ClearSourceSlots runs last. Any value other than 0 or 3, including 1, makes
                    // no writes and still returns true.
                    if (Convert.ToInt32(value) == 0)
                    {
                        if (Convert.ToInt16(ItemsourceCollection[0].Value) == (int)PolledVariableCodes.PVC_PRESSURE) //Write PollingControlCode1
                        {
                            _SimulationDataSource.Write(new OperationContext(),
                                                            new ItemValue("PollingControlCode1", 0),
                                                            out itemResult, out diagnosticInfo);
                        }
                        if (Convert.ToInt16(ItemsourceCollection[1].Value) == (int)PolledVariableCodes.PVC_PRESSURE) //Write PollingControlCode2
                        {
                            _SimulationDataSource.Write(new OperationContext(),
                                                            new ItemValue("PollingControlCode2", 0),
                                                            out itemResult, out diagnosticInfo);
                        }
                        if (Convert.ToInt16(ItemsourceCollection[2].Value) == (int)PolledVariableCodes.PVC_PRESSURE) //Write MillamInputSource
                        {
                            _SimulationDataSource.Write(new OperationContext(),
                                                            new ItemValue("MilliampInputSource", (int)PolledVariableCodes.NOT_USED),
                                                            out itemResult, out diagnosticInfo);
                        }

                        // Receives the diagnosticInfo left by the last write's out parameter, or
                        // the initial one if no write ran.
                        _ClearpressureSlots.ClearSourceSlots(new OperationContext(), diagnosticInfo);

                    }
                }
                catch (Exception ex)
                {
                    // Exceptions in the inner block, such as a non-numeric value failing
                    // Convert.ToInt32, are logged and return false here.
                    log.Error(ex);
                    return false;
                }
                // True means the read succeeded and nothing threw; the individual write results
                // are not examined.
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
        /// Delegates to Read, so it can update currentvalue.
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
