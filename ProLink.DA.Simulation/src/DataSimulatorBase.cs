namespace ProLink.DA.Simulation
{
    using System;

    using ProLink.Core;
    using ProLink.Core.Configuration;

    using Section = ProLink.Core.Configuration.Section;

    /// <summary>
    ///     Base class for data simulators.
    /// </summary>
    public abstract class DataSimulatorBase : IDisposable
    {
        #region Fields

        /// <summary>
        ///     Allows access to the simulation data source properties.
        /// </summary>
        protected SimulationDataSource _SimulationDataSource;

        /// <summary>
        ///     Data item definition from device definition.
        /// </summary>
        protected NDDADataItemDefinition _DataItemDefinition;

        #endregion Fields

        #region Properties

        /// <summary>
        ///     Gets or sets the simulation definition for this Data Simulator.
        /// </summary>
        /// <value>The definition.</value>
        public SimulationDefinition Definition { get; set; }

        /// <summary>
        ///     Gets or sets the data source specific to this Data Simulator.
        /// </summary>
        /// <value>The data source.</value>
        public IDataSource DataSource { get; set; }

        #endregion Properties

        #region Initialization

        /// <summary>
        ///     Initializes the data item associated with this simulator.
        /// </summary>
        protected void InitializeDataItem()
        {
            // The cast gives null when the data source is not a SimulationDataSource; simulators
            // that read other items need it to be one.
            _SimulationDataSource = DataSource as SimulationDataSource;
            // DataSource must be set before this call, and Definition must be set whenever the
            // data item section exists.
            Section dataItemSection = DataSource.DeviceConfiguration.GetSection("dataItemSection");
            if (dataItemSection != null)
            {
                // When the section exists but has no element of that name, or the element has a
                // different type, the definition becomes null.
                _DataItemDefinition = dataItemSection.GetElement(Definition.Name) as NDDADataItemDefinition;
            }
        }

        #endregion Initialization

        #region IDisposable Members

        /// <summary>
        ///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Releases the unmanaged resources used by an instance of a <see cref="DataSimulatorBase" /> class and optionally
        ///     releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        ///     <see langword="true" /> to release both managed and unmanaged resources; <see langword="false" />
        ///     to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Disposing releases the definitions and the data source that this simulator holds, so
            // they must not be shared with other users.
            if (disposing)
            {
                if (Definition != null)
                {
                    Definition.Dispose();
                    Definition = null;
                }
                if (_SimulationDataSource != null)
                {
                    _SimulationDataSource.Dispose();
                    _SimulationDataSource = null;
                }
                if (_DataItemDefinition != null)
                {
                    _DataItemDefinition.Dispose();
                    _DataItemDefinition = null;
                }
            }
        }

        #endregion IDisposable Members
    }
}
