/*
 * Starts the "Task5mATrim2Wizard" use case through the widget context's use case controller and
 * reports success without checking whether the launch succeeded.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    internal class Trim2NowOperation : OperationBase
    {
        public Trim2NowOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("Task5mATrim2Wizard");
            return true;
        }
    }
}
