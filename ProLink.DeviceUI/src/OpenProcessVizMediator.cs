/*
 * Keeps the ProcessViz button enabled only while the ProcessViz executable exists on disk. It
 * rechecks when the subscription is set up and again after each subscribe event, each time after
 * the base class has run.
 */
using System.IO;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.Controls;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class OpenProcessVizMediator : WidgetMediatorBase
    {
        public OpenProcessVizMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition) { }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // Controls other than a ProLinkButton, including a missing control, are left
            // unchanged.
            IProLinkControl uiControl = _DeviceWidget.GetControl("ProcessViz");

            if (uiControl is ProLinkButton)
            {
                ((ProLinkButton)uiControl).Enabled = File.Exists(ProLinkPath.ProcessVizPath);
            }
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            IProLinkControl uiControl = _DeviceWidget.GetControl("ProcessViz");

            if (uiControl is ProLinkButton)
            {
                ((ProLinkButton)uiControl).Enabled = File.Exists(ProLinkPath.ProcessVizPath);
            }
        }
    }
}
