namespace ProLink.DA.Simulation
{
    using System;
    using System.Linq;

    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.Core.Util;
    using NLog;

    /// <summary>
    ///     Simulater to set and update the Device condition values
    /// </summary>
    public class RF_DeviceFaultStatusSimulator : DataSimulatorBase, IDataSimulator, IDisposable
    {
        #region Fields

        /// <summary>
        /// Each item name carries its status byte and bit in a suffix; the category an item belongs
        /// to comes only from which array lists it.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger(); 
        private int _CurrentValue;
        /// <summary>
        ///     Names of the NameplateData that will be on Maintenance category item names of the NameplateData 
        /// </summary>
        private readonly string[] _MaintenanceItems =
        {
            "ElectronicsTempOutOfLimits_byStatus01_4",
            "ElectronicsTempAboveSensLimits_byStatus03_3",
            "ElectronicsTempBelowSensLimits_byStatus03_2",
            "FixedProcessTempActive_byStatus03_1",
            "LFCutoffOverrange_byStatus01_5",
            "LowLoopVoltage_byStatus02_3",
            "LPFilterOverrange_byStatus01_6",
            "InvalidConfiguration_byStatus01_3",
            "TriggerOverrange_byStatus01_7"
        };

        /// <summary>
        ///     Names of the NameplateData that will be on Advisory category
        ///     item names of the NameplateData 
        /// </summary>
        private readonly string[] _AdvisoryItems =
        {
            "FlowSimulationMode_byStatus02_5",
            "FlowSignalInjection_byStatus02_4",
            "ProcessTempAboveSatSteamLimits_byStatus03_5",
            "ProcessTempBelowSatSteamLimits_byStatus03_4",
            "ProcessTempOutOfRange_byStatus03_6"
        };

        /// <summary>
        ///     Names of the NameplateData that will be on Critical category,
        ///     item names of the NameplateData to be in critical category
        /// </summary>
        private readonly string[] _CriticalItems =
        {
            "ElectronicsTempSenFailure_byStatus01_0",
            "CoprocCoeffErr_byStatus00_3",
            "OutputBoardElectronicsFailure_byStatus00_5",
            "DigitalFilterErr_byStatus00_4",
            "ElectronicsFailure_byStatus00_7",
            "FactoryNonVolatileMemErr_byStatus02_0",
            "NVMemoryErr_byStatus00_1",
            "ProcTempElectFailure_byStatus03_7",
            "RAMTestError_byStatus00_2",
            "ROMChecksumErr_byStatus00_0",
            "InternalCommFault_byStatus02_2",
            "InternalSignalFault_byStatus02_1",
            "SWDetectedError_byStatus00_6",
            "TempConvErr_byStatus01_2",
            "ThermocoupleFailure_byStatus01_1"
        };
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RF_DeviceFaultStatusSimulator" /> class.
        /// </summary>
        public RF_DeviceFaultStatusSimulator()
        {

        }

        #endregion Constructors

        #region Properties
        #endregion Properties
        #region Communication
        /// <summary>
        ///     Reads the status items from the simulation data source and returns the resulting device condition.
        /// </summary>
        /// <returns>
        ///     1 for a device fault, 2 for maintenance, 3 for advisory, 0 for no condition.
        /// </returns>
        public object Read()
        {
            try
            {


                ItemValueResultCollection results;
                DiagnosticInfoCollection diagInfo;
                ItemCollection itms = new ItemCollection();

                foreach (string mName in _MaintenanceItems)
                {
                    Item I_Maint = new Item(mName);
                    itms.Add(I_Maint);
                }
                foreach(string aName in _AdvisoryItems)
                {
                    Item I_Advisory = new Item(aName);
                    itms.Add(I_Advisory);
                }
                foreach (string cName in _CriticalItems)
                {
                    Item I_Critical = new Item(cName);
                    itms.Add(I_Critical);
                }

                bool isInCritical = false;
                bool isInMaintenance = false;
                bool isInAdvisory = false;

                // A single read fetches every maintenance, advisory and critical flag together, so
                // one round trip decides the condition.
                _SimulationDataSource.Read(new OperationContext(), itms, out results, out diagInfo);

                // Results are checked in whatever order the data source returns them, not in the
                // order the arrays list the names.
                foreach (ItemValueResult result in results)
                {
                    // The first critical flag that is set ends the loop, because critical wins
                    // over every other condition and nothing else needs checking.
                    if (_CriticalItems.Contains( result.Name) && Convert.ToBoolean(result.Value))
                    {
                        isInCritical = true;
                        break;
                    }
                    // Maintenance and advisory only set flags here and do not stop the loop,
                    // because a critical flag may still follow later in the results.
                    if (_MaintenanceItems.Contains(result.Name) && Convert.ToBoolean(result.Value))
                    {
                        isInMaintenance = true;
                    }
                    if (_AdvisoryItems.Contains(result.Name) && Convert.ToBoolean(result.Value))
                    {
                        isInAdvisory = true;
                    }
                }

                // Priority is critical, then maintenance, then advisory. For example, with one
                // maintenance flag and two advisory flags set, the result is 2.
                if(isInCritical)
                {
                    _CurrentValue = 1; // Device fault condition
                }
                else
                {
                    if(isInMaintenance)
                    {
                        _CurrentValue = 2; // Maintenance condition
                    }
                    else
                    {
                        if(isInAdvisory)
                        {
                            _CurrentValue = 3; // Advisory Condition
                        }
                        else
                        {
                            _CurrentValue = 0; // No condition
                        }

                    }
                }   
              }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            // If the read throws, the value from the last successful read is returned, which is 0
            // before any read has succeeded.
            return _CurrentValue;
        }
        #endregion

        /// <summary>
        /// Accepts a value without storing it.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Always <see langword="true" />.</returns>
        public bool Write(object value)
        {
            // Writes are accepted and ignored, because the status is always derived from the flag
            // items.
            return true;
        }

        #region IDataSimulator Members

        /// <summary>
        /// Called when [data changed].
        /// </summary>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="value">The value.</param>
        public void OnDataChanged(string itemName, object value)
        {
            throw new NotImplementedException();
        }

        #endregion
        #region Initialize

        /// <summary>
        ///  Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            InitializeDataItem();
        }

        /// <summary>
        /// Gets the current value.
        /// </summary>
        public object GetValue()
        {
            return _CurrentValue;
        }

        #endregion
    }
}
