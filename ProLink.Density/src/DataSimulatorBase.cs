/*
 * Base class for simulators that look up their own data item definition. Once DataSource and
 * Definition are set, InitializeDataItem resolves the density data source and the NDDA data item
 * definition named after the simulation definition. Dispose releases all three.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.Core.Configuration;
using ProLink.DA.Simulation;

namespace ProLink.Density
{
    public abstract class DataSimulatorBase : IDisposable
    {
        /// <summary>
        /// Null when DataSource is any other IDataSource type.
        /// </summary>
        protected DensitySimulationDataSource _SimulationDataSource;
        protected NDDADataItemDefinition _DataItemDefinition;

        /// <summary>
        /// Gets or sets the Simulator Definition.
        /// </summary>
        public SimulationDefinition Definition { get; set; }

        /// <summary>
        /// Gets or sets the data source
        /// </summary>
        public IDataSource DataSource { get; set; }

        protected void InitializeDataItem()
        {
            _SimulationDataSource = this.DataSource as DensitySimulationDataSource;
            // Needs DataSource and Definition to be set first, because
            // DataSource.DeviceConfiguration and Definition.Name are read without null checks. If
            // the section is missing, _DataItemDefinition keeps its previous value.
            Section dataItemSection = DataSource.DeviceConfiguration.GetSection("dataItemSection");
            if (dataItemSection != null)
            {
                _DataItemDefinition = dataItemSection.GetElement(Definition.Name) as NDDADataItemDefinition;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(this.Definition!=null)
                {
                    this.Definition.Dispose();
                    this.Definition = null;
                }
                // The shared data source that this simulator was attached to is disposed here, not
                // just detached.
                if(_SimulationDataSource!=null)
                {
                    _SimulationDataSource.Dispose();
                    _SimulationDataSource = null;
                }
                if(_DataItemDefinition!=null)
                {
                    _DataItemDefinition.Dispose();
                    _DataItemDefinition = null;
                }
            }
        }

        #endregion IDisposable Members
    }
}
