/*
 * Fills the "DeviceModel" value from the device identity's DeviceName once, at subscription. After
 * each read it runs the base handling, then looks up the "license_state_0" item.
 */
using ProLink.Core.Client;
using ProLink.DeviceUI;
using NLog;
using ProLink.Controls;
using NetworkData = ProLink.Core.Client.DataItem;

namespace Pelvato.Device
{
    public class RFDeviceInformationMediator : WidgetMediatorBase
    {
        public RFDeviceInformationMediator(string name, IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Taken from the device identity instead of from a read, so it is set before any items
            // are read.
            base._DeviceWidget.SetValue("DeviceModel", base.Device.Identity.DeviceName);
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            var level = base._DeviceWidget.GetItem("license_state_0");
        }
    }
}
