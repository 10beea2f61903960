using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// Only opens the special units wizard and always reports success, without checking whether the
    /// launch worked.
    /// </summary>
    public class SpecialUnitsOperation : OperationBase
    {

        /// <summary>
        /// constructor of SpecialUnitsOperation
        /// </summary>
        public SpecialUnitsOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }
        /// <summary>
        /// Execute
        /// </summary>
        /// <returns>True</returns>
        /// <returns>False</returns>
        public override bool Execute()
        {
            LaunchWizard("SpecialUnitsWizard");
            return (true);
        }
        /// <summary>
        /// this function is used to launch the wizard
        /// </summary>
        private void LaunchWizard(string WizardName)
        {
            Device.Context.UseCaseController.LaunchUseCase(WizardName);
        }

    }
}
