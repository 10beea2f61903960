/*
 * Sets the trim progress bar and the time-remaining control invisible as part of the widget's
 * subscription setup.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// Hides the electronics-trim progress bar and time remaining when the step opens, where those
    /// controls exist.
    /// </summary>
    public class ElectronicsTrimStatusMediator : WidgetMediatorBase
    {
        public ElectronicsTrimStatusMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }
        /// <summary>
        /// The base subscription runs first; then each control is looked up by name and hidden only
        /// if the widget defines it, so a missing one is skipped instead of throwing.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            IProLinkControl trimProgressStatus = _DeviceWidget.GetControl("ElectronicsTrimProgressBar");
            if (trimProgressStatus != null)
            {
                trimProgressStatus.Visible = false;
            }

            // The name is spelled TimeRemaininig and must match the widget's control name exactly,
            // or the lookup returns null and nothing is hidden.
            IProLinkControl control = _DeviceWidget.GetControl("TimeRemaininig");
            if (control != null)
            {
                control.Visible = false;
            }
        }
    }

}
