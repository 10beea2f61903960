using System;
using ProLink.Core;
using NLog;
#pragma warning disable

namespace ProLink.DA.Simulation
{
    /// <summary>
    /// Calculates Volume Flow Value from Mass Flowrate CurrentValue and Density value 
    /// </summary>
    public class VolumeFlowValueSimulator : DataSimulatorBase, IDataSimulator
    {
        private float _CurrentValue;

        /// <summary>
        /// Constructor
        /// </summary>
        public VolumeFlowValueSimulator()
        {
            
        }

        /// <summary>
        /// Read calculated volume flow rate
        /// </summary>
        /// <returns></returns>
        public object Read()
        {
            try
            {
                // Assumes the data source implements ISimulationDataAccess. Otherwise the cast
                // throws, and the catch returns 0.
                ISimulationDataAccess simulationDataSource = (ISimulationDataAccess)DataSource;
                float currentMassFlowRateValue = Convert.ToSingle(simulationDataSource.GetValue("MassFlowRate"));
                float currentDensityValue = Convert.ToSingle(simulationDataSource.GetValue("Density"));

                // calculate the volume flow from current mass flow rate and density
                _CurrentValue = currentMassFlowRateValue/currentDensityValue;
            }
            catch (Exception e)
            {
                // Any failure in the cast, lookup or conversion makes this read report 0 instead
                // of the previous value.
                _CurrentValue = 0.0f;
                log.Error("Exception Captured", e);
            }
            return _CurrentValue;
        }

        public bool Write(object value)
        {
             return false;
        }
        public void OnDataChanged(string itemName, object value)
        {
            throw new System.NotImplementedException();
        }
        /// <summary>
        /// Perform simulation startup operations.
        /// </summary>
        public void Initialize()
        {
            InitializeDataItem();
        }

        public object GetValue()
        {
            return _CurrentValue;
        }

        private static readonly Logger log = LogManager.GetCurrentClassLogger();
    }
}
