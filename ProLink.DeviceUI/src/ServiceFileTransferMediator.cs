/*
 * On widget close, cancels the file transfer in the SaveServiceFiles control; load and
 * initialization add nothing beyond the base.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows.Threading;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class ServiceFileTransferMediator : WidgetMediatorBase, IWidgetMediator
    {
        public ServiceFileTransferMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void OnWidgetLoaded()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void BeforeCloseWidget()
        {
            // Skipped when the control is absent or is not a ServiceFilesControl.
            ServiceFilesControl lControl = _DeviceWidget.GetControl("SaveServiceFiles") as ServiceFilesControl;
            if (lControl != null)
            {
                lControl.CancelFileTransfer();
            }
        }
    }
}
