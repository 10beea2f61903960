/*
 * Starts the "Task5mATrim1Wizard" use case through the widget context's use case controller and
 * reports success without checking whether the launch succeeded.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    internal class Trim1NowOperation : OperationBase
    {
        public Trim1NowOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("Task5mATrim1Wizard");
            return true;
        }
    }
}
