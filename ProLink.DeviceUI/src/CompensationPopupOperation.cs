using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation that opens the compensation information use case.
    /// </summary>
    public class CompensationPopupOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CompensationPopupOperation"/> class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">The device data configuration.</param>
        public CompensationPopupOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }
        #endregion
        #region Public Methods
        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // Always returns true; the launch outcome is not checked.
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("MCCompensationInformation");

            return true;
        }

        #endregion

    }
}
