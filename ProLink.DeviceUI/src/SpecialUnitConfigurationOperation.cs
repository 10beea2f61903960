using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Command that opens the special unit configuration grid; it writes nothing to the device.
    /// </summary>
    public class SpecialUnitConfigurationOperation : OperationBase
    {
        #region Constructors

        /// <summary>
        /// Initializes the local variables.
        /// </summary>
        /// <param name="deviceDataConfiguration">device widget object</param>
        public SpecialUnitConfigurationOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Launches the special unit configuration property grid.
        /// </summary>
        /// <returns>Always true.</returns>
        public override bool Execute()
        {
            // The use case name must match the one the controller has registered.
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("SpecialUnitConfigurationPropertyGridWidget");
            return true;
        }

        #endregion Public Methods
    }
}
