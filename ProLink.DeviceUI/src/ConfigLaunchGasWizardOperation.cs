/*
 * Launches the gas wizard use case for the current device by its ID, and reports success once that
 * launch call returns.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    class ConfigLaunchGasWizardOperation : SequenceOperationBase
    {
        public ConfigLaunchGasWizardOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }
        public override bool Execute()
        {
            LaunchUseCase("GasWizardUseCase", Device.DeviceID);
            return true;
        }
    }
}
