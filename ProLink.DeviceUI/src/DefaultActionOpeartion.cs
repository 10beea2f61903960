/*
 * Launches the MCAssistanceToolWidget use case through the widget context's use-case controller
 * and always returns true to its caller.
 */
using Unity;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class DefaultActionOpeartion : OperationBase, IOperation
    {
       
        public DefaultActionOpeartion(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration) { }
        public override bool Execute()
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("MCAssistanceToolWidget");
            return true;
        }
     
    }
}
