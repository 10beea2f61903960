/*
 * Starts the "Task5mATrim3Wizard" use case through the widget context's use case controller and
 * reports success without checking whether the launch succeeded.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    internal class Trim3NowOperation : OperationBase
    {
        public Trim3NowOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("Task5mATrim3Wizard");
            return true;
        }
    }
}
