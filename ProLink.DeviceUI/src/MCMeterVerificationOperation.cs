using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class MCMeterVerificationOperation : OperationBase, IOperation
    {
        /// <summary>
        /// Constructor MCMeterVerificationOperation class
        /// </summary>
        /// <param name="DeviceDataConfiguration">IDeviceWidget</param>
        public MCMeterVerificationOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration) { }

        /// <summary>
        /// Method to Launch the Meter Verification Use Case
        /// </summary>
        /// <returns>bool</returns>
        public override bool Execute()
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("MeterVerificationLauncher");
            // Always returns true, even if the launch fails.
            return true;
        }
    }
}
