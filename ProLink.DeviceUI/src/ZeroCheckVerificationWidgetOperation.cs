/*
 * Closes the current device widget, then launches the zero check verification property grid use
 * case, and always reports success.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class ZeroCheckVerificationWidgetOperation : OperationBase, IOperation
    {
        public ZeroCheckVerificationWidgetOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            _DeviceWidget.Widget.OnRequestCloseDeviceWidget();
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("ZeroCheckVerificationPropertyGridWidget");
            return true;
        }
    }
}
