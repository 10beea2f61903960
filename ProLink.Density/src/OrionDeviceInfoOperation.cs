namespace ProLink.Density
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using ProLink.DataEntityLibrary;
    using ProLink.DeviceUI;

    /// <summary>
    /// Class OrionDeviceInfoOperation.
    /// </summary>
    public class OrionDeviceInfoOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OrionDeviceInfoOperation" /> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public OrionDeviceInfoOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns><c>true</c>.</returns>
        public override bool Execute()
        {
            // The view is launched by its use-case name, so that name must match a registered use
            // case.
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("DeviceInfoWidget");
            // Always true; launch failure is not reported to the caller.
            return true;
        }
    }
}
