/*
 * Opens the pulse output mode wizard through the device's use case controller and always reports
 * success.
 */
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    public class PulseOutputModeOperation : OperationBase
    {
        public PulseOutputModeOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // Opens the wizard where the pulse output mode is picked.
            this.LaunchWizard("PulseOutputModeWizard");
            // Returns true whatever happens in the wizard afterwards.
            return true;
        }

        private void LaunchWizard(string WizardName)
        {
            base.Device.Context.UseCaseController.LaunchUseCase(WizardName);
        }
    }
}
