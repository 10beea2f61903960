using NLog;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DataEntityLibrary;
using ProLink.Core;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    /// <summary>
    /// Mediator for the self-test widget; it only hides the progress bar and failed-alerts list
    /// when the widget subscribes.
    /// </summary>
    public class SelfTestMediator : WidgetMediatorBase
    {
        public SelfTestMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // Not able to see the result of the Self test in Device UI on selectinf Total Reset Procedure
            IProLinkControl selfTestProgress = _DeviceWidget.GetControl("SelfTestProgressBar");
            // Both controls start hidden so a fresh self-test shows neither progress nor stale
            // failures until the test reports back.
            _DeviceWidget.HideControl(selfTestProgress);
            IProLinkControl failedItemsControl = _DeviceWidget.GetControl("FailedAlerts");
            _DeviceWidget.HideControl(failedItemsControl);
        }
    }
}
