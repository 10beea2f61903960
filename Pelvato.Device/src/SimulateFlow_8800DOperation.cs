/*
 * Launches the Task3SimulateFlowWizard use case through the widget context's use case controller
 * and always reports success; no device value is read or checked first.
 */
using ProLink.Core;
using ProLink.DeviceUI;
using System;
namespace Pelvato.Device
{
    public class SimulateFlow_8800DOperation : OperationBase, IOperation, IDisposable
    {
        public SimulateFlow_8800DOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
          : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("Task3SimulateFlowWizard");
            return true;
        }
    }
}
