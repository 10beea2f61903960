/*
 * Launches the gas unit configurator wizard use case for the current device's ID, then always
 * reports success.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class LaunchGasUnitConfigurationOperation : SequenceOperationBase, IOperation
    {
        public LaunchGasUnitConfigurationOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            LaunchUseCase("GasUnitConfiguratorWizardUseCase", Device.DeviceID);

            return true;
        }
    }
}
