/*
 * Launches the MCCompensation use case through the widget's use-case controller; Execute ignores
 * any outcome of the launch and returns true to its caller.
 */
using Unity;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class MCCompensationOpeartion : OperationBase, IOperation
    {
        public MCCompensationOpeartion(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration) { }
        public override bool Execute()
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("MCCompensation");
                                                 
            return true;
        }
    }
}
