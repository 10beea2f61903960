/*
 * Launches the SetupCompressibility use case through the widget context's use-case controller and
 * returns true.
 */
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
    public class SetupCompressibilityOperation : OperationBase
    {
        public SetupCompressibilityOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase(@"SetupCompressibility");
            return true;
        }
    }
}
