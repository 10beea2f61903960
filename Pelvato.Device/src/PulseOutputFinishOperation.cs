/*
 * Closes the PulseOutputModeWizard by raising its close request, but only when the device context
 * holds that widget as a WizardWidget; otherwise nothing happens. Execute always returns true.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using System;
namespace Pelvato.Device
{
    public class PulseOutputFinishOperation : OperationBase, IOperation, IDisposable
    {
        public PulseOutputFinishOperation(IDeviceWidget deviceDataConfiguration)
          : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            IDeviceWidget widget = this.Device.Context.GetWidget("PulseOutputModeWizard");
            if (widget != null && widget.Widget is WizardWidget)
            {
                (widget.Widget as WizardWidget).OnRequestCloseDeviceWidget();
            }
            return true;
        }
    }
}
