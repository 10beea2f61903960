using System;
using ProLink.Core;
using ProLink.Core.Configuration;
#pragma warning disable

namespace ProLink.DA.Simulation
{
    /// <summary>
    /// Interface for data simulator to generate or record live data.
    /// </summary>
    public interface IDataSimulator : IDisposable
    {

        /// <summary>
        /// Get/Set the data simulation definition.
        /// </summary>
        SimulationDefinition Definition { get; set; }
        /// <summary>
        /// Get/Set the data source.
        /// </summary>
        IDataSource DataSource { get; set; }

        /// <summary>
        /// Perform initial startup.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Read data item from simulation source.
        /// </summary>
        /// <returns></returns>
        object Read();

        /// <summary>
        /// Write data item to simulation source.
        /// </summary>
        /// <param name="value"></param>
        bool Write(object value);

        /// <summary>
        /// Returns the value the simulator currently holds, without advancing or recomputing it.
        /// </summary>
        object GetValue();
        /// <summary>
        /// Only the totalizer uses this; the other simulators shown throw NotImplementedException.
        /// </summary>
        void OnDataChanged(string itemName,object value);

    }

    public interface ISimulationDataAccess
    {
        /// <summary>
        /// Looks up another item's current simulated value by item name, as the volume-flow
        /// simulator does with MassFlowRate and Density.
        /// </summary>
        object GetValue(string itemName);
    }
}
