/*
 * Opens the MCConfigToolWidget use case through the widget context's use-case controller and
 * returns true without checking the launch result.
 */
using Unity;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class MCConfigToolOperation : OperationBase, IOperation
    {
        public MCConfigToolOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration) { }
        public override bool Execute()
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("MCConfigToolWidget");
            return true;
        }
    }
}
