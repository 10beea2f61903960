/*
 * Derives one status code from a fixed set of twelve alert items. Read polls them in one batch.
 * For each item reading 1 or true, it looks up the alert's definition, reads its SeverityItem and
 * sorts the alert into a collection by severity code. The collections are then checked in a fixed
 * precedence to pick the returned code. Write is rejected, so the value is read-only.
 */
using NLog;
using NLog.Config;
using ProLink.Core;
using ProLink.Core.Configuration;
using System;
using System.Linq;

namespace ProLink.DA.Simulation 
{
     public class DeviceFaultStatusSimulator : DataSimulatorBase, IDataSimulator
    {
        private object _CurrentValue = (object)0;
        /// <summary>
        /// The twelve alert item names polled on every Read; built once in the constructor.
        /// </summary>
        private readonly ItemCollection colection = new ItemCollection();

        public DeviceFaultStatusSimulator()
        {
            foreach (var alert in new string[]{"ConfigurationError",               
            "TubeNotFull",                        
            "FunctionalCheckInProgress",          
            "SensorBeingSimulated",               
            "OutputFixed",                        
            "DriveOverRange",                     
            "ProcessAberration",                  
            "DiscreteEventXActive",               
            "OutputSaturated",                    
            "FunctionCheckFailed",
            "DataLossPossible",
            "ElectronicsWarning"})
            {
                colection.Add(new Item(alert));
            }
        }

        public object Read()
        {
            ItemCollection fault = new ItemCollection();
            ItemCollection warning = new ItemCollection();
            ItemCollection aberration = new ItemCollection();
            ItemCollection status = new ItemCollection();
            ItemValueResultCollection resultFromSim = null;
            DiagnosticInfoCollection diagnos = null;
            _SimulationDataSource.Read(new OperationContext(), colection, out resultFromSim, out diagnos);
            // Only alerts whose value is "1" or "true" in any letter case reach the severity
            // lookup.
            foreach (var itemName in resultFromSim.Where(itemvalue => itemvalue?.Value?.ToString() == "1" || itemvalue?.Value?.ToString().ToLower() == "true").ToList().Select(itemName => itemName.Name))
            {
                ItemValueResult severityResult = null;
                DiagnosticInfo diagcInfo = null;
                _SimulationDataSource = DataSource as SimulationDataSource;
                Section dataItemSection = DataSource.DeviceConfiguration.GetSection("dataItemSection");
                if (dataItemSection != null)
                {
                    NDDADataItemDefinition alertDefinition = dataItemSection.GetElement(itemName) as NDDADataItemDefinition;
                    if (alertDefinition != null)
                    {
                        // An alert with no definition, no SeverityItem or a severity without a
                        // value joins no collection; severityResult is declared inside the loop,
                        // so it starts null for each alert.
                        if (!string.IsNullOrWhiteSpace(alertDefinition.SeverityItem))
                        {
                            _SimulationDataSource.Read(new OperationContext(), new Item(alertDefinition.SeverityItem), out severityResult, out diagcInfo);
                        }
                        if (severityResult != null && severityResult.Value != null)
                        {
                            // Severity codes other than 1, 3, 4 and 5 are ignored.
                            switch (severityResult.Value.ToString())
                            {
                                case "1":
                                    status.Add(new Item(itemName));
                                    break;
                                case "3":
                                    fault.Add(new Item(itemName));
                                    break;
                                case "4":
                                    //Warning
                                    warning.Add(new Item(itemName));
                                    break;
                                case "5":
                                    aberration.Add(new Item(itemName));
                                    break;
                            }
                        }
                    }
                }
            }

            // Only the counts matter. Severity 3 gives 6, then severity 5 gives 5, severity 4
            // gives 4, severity 1 gives 7, and nothing gives 0; TubeNotFull at severity 4 plus
            // OutputFixed at severity 1 returns 4, and adding any active alert at severity 3
            // returns 6.
            if (fault.Count > 0)
            {
                _CurrentValue = 6;
            }
            else if (aberration.Count > 0)
            {
                _CurrentValue = 5;
            }
            else if (warning.Count > 0)
            {
                _CurrentValue = 4;
            }
            else if (status.Count > 0)
            {
                _CurrentValue = 7;
            }
            else
            {
                _CurrentValue = 0;
            }
            return _CurrentValue;
        }

        /// <summary>
        /// Always rejects writes; the status is computed only from the alert items.
        /// </summary>
        public bool Write(object value)
        {
            return false;
        }

        public void OnDataChanged(string itemName, object value)
        {
            throw new NotImplementedException();
        }

        public void Initialize()
        {
            InitializeDataItem();
        }

        public object GetValue()
        {
            return Read();
        }
    }
}
