/*
 * Mediator for a historical file save widget whose only added behaviour is on close: it cancels
 * the transfer in the SaveHistoricalFiles control. Loading and initialization add nothing beyond
 * the base.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class HistoricalFileTransferMediator : WidgetMediatorBase, IWidgetMediator
    {
        public HistoricalFileTransferMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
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
            // The as cast yields null when the control is missing or of another type, and closing
            // then proceeds without a cancel.
            HistoricalFilesControl lControl = _DeviceWidget.GetControl("SaveHistoricalFiles") as HistoricalFilesControl;
            if (lControl != null)
            {
                lControl.CancelFileTransfer();
            }
        }
    }
}
