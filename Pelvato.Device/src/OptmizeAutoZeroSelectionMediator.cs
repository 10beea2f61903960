/*
 * Hides the zero-check progress bar, the ProgressBarStatus item and the TimeRemaininig control at
 * subscription. After every read, it sets the OptimizeSignalProcessingWizard buttons for the
 * OptmizeAutoZeroSelection page.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    public class OptmizeAutoZeroSelectionMediator : WidgetMediatorBase
    {
        public OptmizeAutoZeroSelectionMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            ProLinkProgressBar trimProgressStatus = _DeviceWidget.GetControl("ZeroCheckProgressBar") as ProLinkProgressBar;
            trimProgressStatus.Visible = false;
            _DeviceWidget.HideItem("ProgressBarStatus");
            _DeviceWidget.GetControl("TimeRemaininig").Visible = false;
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Always passes false, so after every read the pattern is (true, false, true) whenever
            // this page is active.
            SetButtonState(false);
        }
        public void SetButtonState(bool value)
        {
            IDeviceWidget wizardWidget = Device.Context.GetWidget("OptimizeSignalProcessingWizard");

            if (wizardWidget != null)
            {
                WizardWidget mywidget = wizardWidget.Widget as WizardWidget;
                // The call does nothing in three cases: the wizard is not registered, it is not a
                // WizardWidget, or it is showing a page other than OptmizeAutoZeroSelection. On
                // that page, true passes (false, true, false).
                if (mywidget != null && mywidget.GetActiveWidegt() == "OptmizeAutoZeroSelection")
                {
                    if (value)
                    {
                        mywidget.SetButtonState(false, true, false);
                    }
                    else
                    {
                        mywidget.SetButtonState(true, false, true);
                    }
                }
            }
        }


    }
}
