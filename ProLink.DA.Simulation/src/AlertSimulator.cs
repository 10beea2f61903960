/*
 * Simulates device alerts over one table that gives 22 alert names the bit positions 0 to 21.
 * AlertSimulator handles all alerts as one integer. Its Read checks each alert's condition items
 * and ignore items in the simulation data source and ORs the active ones into a bitmask. Its Write
 * splits an integer back into one boolean item per alert name. AlertBitSimulator handles a single
 * alert: Read tests that alert's bit in the AlertCurrentStatus item, and Write pushes a value into
 * its condition items. Both classes seed themselves in Initialize by writing the configured
 * SimulationData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using NLog.Config;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Simulation 
{
    public class AlertSimulator : DataSimulatorBase, IDataSimulator
	{
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Read resets this to false at the start of each key, so one alert's result never carries
        /// into the next.
        /// </summary>
        private bool _CurrentValue = false;
        /// <summary>
        /// The last packed bitmask; Read rebuilds it from zero only when at least one alert
        /// produced a list entry, and otherwise returns the previous value unchanged.
        /// </summary>
        private int _ReturnValue;

        /// <summary>
        /// The keys must match the data item definitions in dataItemSection and the boolean item
        /// names that Write targets.
        /// </summary>
        private Dictionary<string, int> _DicAlert = new Dictionary<string, int>(); 

        /// <summary>
        /// Bit n of the packed word belongs to the key with value n, so ElectronicsFailed is bit 0
        /// and ElectronicsWarning is bit 21, the highest bit used.
        /// </summary>
        public AlertSimulator()
        {
            //Device alerts
            _DicAlert["ElectronicsFailed"] = 0;
            _DicAlert["SensorFailed"] = 1;
            _DicAlert["ConfigurationError"] = 2;
            _DicAlert["CoreLowPower"] = 3;
            _DicAlert["SecurityBreach"] = 4;
            _DicAlert["SensorTransmitterCommunicationError"] = 5;
            _DicAlert["TubeNotFull"] = 6;
            _DicAlert["ExtremePrimaryPurposVariable"] = 7;
            _DicAlert["ConcentrationMeasurementError"] = 8;
            _DicAlert["FlowmeterInitializing"] = 9;
            _DicAlert["FunctionalCheckInProgress"] = 10;
            _DicAlert["SensorBeingSimulated"] = 11;
            _DicAlert["OutputFixed"] = 12;
            _DicAlert["DriveOverRange"] = 13;
            _DicAlert["ProcessAberration"] = 14;
            _DicAlert["DiscreteEventXActive"] = 15;
            _DicAlert["OutputSaturated"] = 16;
            _DicAlert["FunctionCheckFailed"] = 17;
            _DicAlert["DataLossPossible"] = 18;
            _DicAlert["DisplayCommError"] = 19;
            _DicAlert["DisplayReadbackFail"] = 20;
            _DicAlert["ElectronicsWarning"] = 21;
        }

        /// <summary>
        /// Evaluates every alert and returns the packed bitmask as a boxed int; if only
        /// ElectronicsFailed (bit 0) and TubeNotFull (bit 6) are active, the result is 1 + 64 = 65.
        /// </summary>
        public object Read()
        {
            List<AlertListItem> alertlist = new List<AlertListItem>();
            NDDADataItemDefinition alertDefinition = null;
            _SimulationDataSource = DataSource as SimulationDataSource;

            Section dataItemSection = DataSource.DeviceConfiguration.GetSection("dataItemSection");
            foreach (string key in _DicAlert.Keys)
            {
                try
                {
                    //Get definition from the configuration file
                    alertDefinition = dataItemSection.GetElement(key) as NDDADataItemDefinition;
                    bool ignore = false;
                    _CurrentValue = false;
                    // An alert with no definition in the configuration gets no list entry, so its
                    // bit stays 0.
                    if (alertDefinition == null)
                        continue;

                    //Check to see if there is any ignore item
                    if (!string.IsNullOrWhiteSpace(alertDefinition.Ignoreitem))
                    {
                        ItemValueResult value = null;
                        DiagnosticInfo result = null;
                        // Any exception while evaluating this key goes to the catch below, which
                        // logs it and leaves only this alert out of the list.
                        _SimulationDataSource.Read(new OperationContext(), new Item(alertDefinition.Ignoreitem), out value, out result);
                        // An ignore item reading 1 suppresses this alert, and its bit stays
                        // false.
                        if (Convert.ToInt16(value.Value) == 1)
                        {
                            ignore = true;
                        }
                    }
                    if (!ignore)
                    {
                        AlertConditionsDefinition condition = alertDefinition.GetElement("AlertConditions") as AlertConditionsDefinition;
                        if (condition != null)
                        {
                            ItemCollection ItemCollection = new ItemCollection();
                            // A condition item is polled when it has no ignore item, or when its
                            // ignore item reads 0; any other ignore value excludes it.
                            foreach (
                                AlertConditionDefinition definition in
                                    condition.Children.OfType<AlertConditionDefinition>())
                            {
                                ItemValueResult value = null;
                                DiagnosticInfo result = null;
                                if (!string.IsNullOrWhiteSpace(definition.IgnoreItem))
                                {
                                    _SimulationDataSource.Read(new OperationContext(), new Item(definition.IgnoreItem), out value, out result);
                                    if (Convert.ToInt16(value.Value) == 0)
                                    {
                                        ItemCollection.Add(new Item(definition.Name));
                                    }
                                }
                                else
                                {
                                    ItemCollection.Add(new Item(definition.Name));
                                }
                            }

                            // With every condition excluded, or none defined, the alert is
                            // inactive.
                            if (ItemCollection.Count == 0)
                                _CurrentValue = false;
                            else
                            {
                                ItemValueResultCollection resultFromSim;
                                DiagnosticInfoCollection diagnos;
                                // All included conditions are read in one batch, and the alert is
                                // active if any of them reads "1" or "true" in any letter case, so
                                // the conditions combine as a logical OR.
                                _SimulationDataSource.Read(new OperationContext(), ItemCollection, out resultFromSim, out diagnos);

                                if (resultFromSim.Where(itemvalue => itemvalue?.Value?.ToString() == "1" || itemvalue?.Value?.ToString().ToLower() == "true").ToList().Count <= 0)
                                    _CurrentValue = false;
                                else
                                {
                                    //If current alert is false
                                    if (alertDefinition.Value != null && !(Convert.ToBoolean(alertDefinition.Value)))
                                    {
                                        //Aknowledge alert by writing its value to true
                                        ItemResult retValue;
                                        DiagnosticInfo result;
                                        // The acknowledge write happens only on a false-to-true
                                        // change: the definition's Value holds the previous
                                        // result, so an alert that stays active is not
                                        // acknowledged again, and a null Value skips it.
                                        _SimulationDataSource.Write(new OperationContext(), new ItemValue(alertDefinition.AcknowledgeItem, true), out retValue, out result);
                                    }
                                    _CurrentValue = true;
                                }
                            }
                        }
                    }

                    // Stores "True" or "False" on the definition, which is what the change check
                    // above compares against on the next Read.
                    alertDefinition.Value = _CurrentValue.ToString();

                    alertlist.Add(new AlertListItem(key, _CurrentValue, _DicAlert[key]));
                }
                catch (Exception ex)
                {
                    // An exception aborts only the current key; the remaining alerts are still
                    // evaluated.
                    log.Error("exception captured in AlertSimulator: Write():: " + ex.Message);
                }
            }

            if (alertlist.Count > 0)
            {
                _ReturnValue = 0;
                alertlist = alertlist.OrderBy(i => i.bitposition).ToList();
                foreach (AlertListItem item in alertlist)
                {
                    int value = Convert.ToBoolean(item.value) ? 1 : 0;
                    // Each 0 or 1 is shifted to its position and ORed in; positions stop at 21, so
                    // the int cannot overflow.
                    value <<= (int)item.bitposition;
                    _ReturnValue |= value;
                }
            }

            return _ReturnValue;
        }

        /// <summary>
        /// Splits an integer bitmask into one boolean write per alert name. Writing 5 sets
        /// ElectronicsFailed (mask 1) and ConfigurationError (mask 4) true, because 5 &amp; 1 = 1
        /// and 5 &amp; 4 = 4, and writes false to the other 20 names.
        /// </summary>
        public bool Write(object value)
        {
            try
            {
                //To test, convert value as int and use bitwise operators to extract individual alert values
                foreach (string key in _DicAlert.Keys)
                {
                    int bitposition = _DicAlert[key];
                    int mask = 1 << bitposition;
                    // Convert.ToInt32 runs before the first write, so a value that cannot be
                    // converted throws on the first key and nothing is written.
                    bool alertValue = (Convert.ToInt32(value) & mask) == mask;
                    ItemResult retValue;
                    DiagnosticInfo result;
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue(key, alertValue), out retValue, out result);
                }
            }
            catch (Exception ex)
            {
                log.Error("exception captured in AlertSimulator: Read():: " + ex.Message);
            }
            return true;
        }

        public void OnDataChanged(string itemName, object value)
        {
            throw new NotImplementedException();
        }

        public void Initialize()
        {
            InitializeDataItem();
            if (_DataItemDefinition == null) return;
            // Seeds the alert items from SimulationData, which Write treats as the packed integer.
            Write((Definition).SimulationData);
        }

        public object GetValue()
        {
            return Read();
        }

        /// <summary>
        /// After disposal _DicAlert is null, so Read and Write can no longer run their loops.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_DicAlert != null)
                {
                    _DicAlert.Clear();
                    _DicAlert = null;
                }

                if (_DataItemDefinition != null)
                {
                    _DataItemDefinition.Dispose();
                    _DataItemDefinition = null;
                }
            }
            base.Dispose(disposing);
        }
    }


    public class AlertBitSimulator : DataSimulatorBase, IDataSimulator
    {
        private bool _CurrentValue = false;

        /// <summary>
        /// Read requires Definition.Name to be one of these keys, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, int> _DicAlert = new Dictionary<string, int>();

        public AlertBitSimulator()
        {
            //Device alerts
            _DicAlert["ElectronicsFailed"] = 0;
            _DicAlert["SensorFailed"] = 1;
            _DicAlert["ConfigurationError"] = 2;
            _DicAlert["CoreLowPower"] = 3;
            _DicAlert["SecurityBreach"] = 4;
            _DicAlert["SensorTransmitterCommunicationError"] = 5;
            _DicAlert["TubeNotFull"] = 6;
            _DicAlert["ExtremePrimaryPurposVariable"] = 7;
            _DicAlert["ConcentrationMeasurementError"] = 8;
            _DicAlert["FlowmeterInitializing"] = 9;
            _DicAlert["FunctionalCheckInProgress"] = 10;
            _DicAlert["SensorBeingSimulated"] = 11;
            _DicAlert["OutputFixed"] = 12;
            _DicAlert["DriveOverRange"] = 13;
            _DicAlert["ProcessAberration"] = 14;
            _DicAlert["DiscreteEventXActive"] = 15;
            _DicAlert["OutputSaturated"] = 16;
            _DicAlert["FunctionCheckFailed"] = 17;               
            _DicAlert["DataLossPossible"] = 18;     
            _DicAlert["DisplayCommError"] = 19;    
            _DicAlert["DisplayReadbackFail"] = 20;    
            _DicAlert["ElectronicsWarning"] = 21;    
        }

        public object Read()
        {
            ItemValueResult value = null;
            DiagnosticInfo result = null;
            // Tests this alert's bit in the packed word; for CoreLowPower (bit 3), a word of 12
            // gives 12 & 8 = 8 and reads true, and a word of 4 gives 0 and reads false. When the
            // word has no value, the previous state is returned.
            _SimulationDataSource.Read(new OperationContext(), new Item("AlertCurrentStatus"), out value, out result);
            if (value.Value != null)
            {
                int bitposition = _DicAlert[Definition.Name];
                int mask = 1 << bitposition;
                _CurrentValue = (Convert.ToInt32(value.Value) & mask) == mask;
            }
            return _CurrentValue;
        }

        /// <summary>
        /// Unless suppressed, writes the value to each condition item and derives the alert state
        /// from the value itself rather than by reading the conditions back; it returns true in
        /// every case.
        /// </summary>
        public bool Write(object value)
        {

            bool ignore = false;

            if (!string.IsNullOrWhiteSpace(_DataItemDefinition.Ignoreitem))
            {
                ItemValueResult ivalue = null;
                DiagnosticInfo iresult = null;
                _SimulationDataSource.Read(new OperationContext(), new Item(_DataItemDefinition.Ignoreitem), out ivalue, out iresult);
                // An ignore item reading 1 forces the alert off and skips all condition writes.
                if (Convert.ToInt16(ivalue.Value) == 1)
                {
                    ignore = true;
                }
            }
            if (!ignore)
            {
                AlertConditionsDefinition condition = _DataItemDefinition.GetElement("AlertConditions") as AlertConditionsDefinition;
                if (condition != null)
                {
                    ItemValueCollection ItemValueCollection = new ItemValueCollection();
                    if (condition.Children.Count == 0)
                    {
                        if (Convert.ToInt16(value) == 0)
                        {
                            _CurrentValue = false;
                        }
                        else
                        {
                            _CurrentValue = true;
                        }
                    }
                    // A condition whose own ignore item reads 0 gets the value, while one whose
                    // ignore item reads anything else is written 0, so a suppressed condition is
                    // cleared rather than left as it was.
                    foreach (AlertConditionDefinition definition in condition.Children.OfType<AlertConditionDefinition>())
                    {
                        ItemValueResult ivalue = null;
                        DiagnosticInfo iresult = null;
                        if (!string.IsNullOrWhiteSpace(definition.IgnoreItem))
                        {
                            _SimulationDataSource.Read(new OperationContext(), new Item(definition.IgnoreItem), out ivalue, out iresult);
                            if (Convert.ToInt16(ivalue.Value) == 0)
                            {
                                ItemValueCollection.Add(new ItemValue(definition.Name, value));
                            }
                            else
                            {
                                ItemValueCollection.Add(new ItemValue(definition.Name, 0));
                            }
                        }
                        else
                        {
                            ItemValueCollection.Add(new ItemValue(definition.Name, value));
                        }
                    }

                    if (ItemValueCollection.Count == 0)
                        _CurrentValue = false;
                    else
                    {
                        ItemResultCollection retValue;
                        DiagnosticInfoCollection result;
                        _SimulationDataSource.Write(new OperationContext(), ItemValueCollection, out retValue, out result);

                        // "1" and "0" are parsed as integers; anything else goes through
                        // Convert.ToBoolean, where a string such as "2" throws FormatException but
                        // a non-string number is true when non-zero.
                        if (value.ToString() == "1" || value.ToString() == "0")
                            _CurrentValue = Convert.ToInt16(value) == 1;
                        else
                            _CurrentValue = Convert.ToBoolean(value);
                    }
                }
                else
                {
                    // Without an AlertConditions element, the state comes straight from the value:
                    // 0 is off and any other Int16 value is on.
                    if (Convert.ToInt16(value) == 0)
                    {
                        _CurrentValue = false;
                    }
                    else
                    {
                        _CurrentValue = true;
                    }
                }
            }
            else
            {
                _CurrentValue = false;
            }
            return true;

        }

        public void OnDataChanged(string itemName, object value)
        {
            throw new NotImplementedException();
        }

        public void Initialize()
        {
            InitializeDataItem();
            if (_DataItemDefinition == null) return;
            // Seeds this alert from SimulationData through the same condition-writing path.
            Write((Definition).SimulationData);
        }

        public object GetValue()
        {
            return Read();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_DicAlert != null)
                {
                    _DicAlert.Clear();
                    _DicAlert = null;
                }

                if (_DataItemDefinition != null)
                {
                    _DataItemDefinition.Dispose();
                    _DataItemDefinition = null;
                }
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Carries one evaluated alert from the Read loop to the bit-packing step.
    /// </summary>
    public class AlertListItem
    {
        public string name;
        public bool value;
        public int bitposition;

        public AlertListItem(string Name, bool Value, int Bitposition)
        {
            name = Name;
            value = Value;
            bitposition = Bitposition;
        }
    }
}
