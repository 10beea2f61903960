/*
 * Resets the three historical file status controls to ReadyToTransfer when the widget loads.
 * Initialization adds nothing beyond the base.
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
    public class HistoricalFilesMediator : WidgetMediatorBase, IWidgetMediator
    {
        public HistoricalFilesMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void OnWidgetLoaded()
        {
            // Setting all status control to ReadyToTransfer state
            string[] statusControlNames = new string[] { "SMVFileStatusResult", "SMVLongTermFileStatusResult", "TotalizerHistoryFileStatusResult" };
            foreach (string statusItem in statusControlNames)
            {
                // Controls that are missing or do not implement IProLinkStatusControl are skipped.
                // The status is passed as the name string of the enum member.
                IProLinkStatusControl lControl = _DeviceWidget.GetControl(statusItem) as IProLinkStatusControl;
                if (lControl != null)
                {
                    lControl.SetStatus(StatusEnum.ReadyToTransfer.ToString());
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
