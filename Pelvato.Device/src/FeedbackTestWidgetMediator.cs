/*
 * Hides the feedback test progress bar and the time-remaining control once base subscription setup
 * has run.
 */
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System.Timers;
using ProLink.Controls;

namespace Pelvato.Device
{
    public class FeedbackTestWidgetMediator : WidgetMediatorBase
    {
        public FeedbackTestWidgetMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // The progress bar goes to HideControl without a null check. The time-remaining
            // control, looked up as TimeRemaininig, is hidden through Visible only when it is
            // found.
            var progressBarControl = _DeviceWidget.GetControl("FeedbacktestProgressBar");
            _DeviceWidget.HideControl(progressBarControl);
            var timeRemainingControl = _DeviceWidget.GetControl("TimeRemaininig");
            if (timeRemainingControl != null) timeRemainingControl.Visible = false;
        }

    }
}
