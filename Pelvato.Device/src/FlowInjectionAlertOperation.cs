/*
 * Execute asks the device context for the widget named Task3SimulateFlowWizard, discards the
 * returned value and always reports success.
 */
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    public class FlowInjectionAlertOperation : OperationBase, IOperation
    {
        public FlowInjectionAlertOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            Device.Context.GetWidget("Task3SimulateFlowWizard");
            return true;
        }
    }
}
