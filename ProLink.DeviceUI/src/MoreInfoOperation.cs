using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Command that opens the zero validation graph view; it writes nothing to the device.
    /// </summary>
    public class MoreInfoOperation : OperationBase
    {
        #region Constructors

        /// <summary>
        /// Initializes the local variables.
        /// </summary>
        /// <param name="deviceDataConfiguration">device widget object</param>
        public MoreInfoOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
       
        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Launches the zero validation graph view.
        /// </summary>
        /// <returns>Always true.</returns>
        public override bool Execute()
        {
            // The use case name must match the one the controller has registered.
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("ZeroValidationGraphView");
            return true;
        }

        #endregion Public Methods
    }
}
