/*
 * Shows the device model once subscription starts, passing the device name through StringProvider
 * to get the text that the DeviceModel item displays.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class IFT9701DeviceInfoMediator : WidgetMediatorBase
    {
        public IFT9701DeviceInfoMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            string tempModel = Device.DeviceName.ToString();

            _DeviceWidget.SetValue("DeviceModel", StringProvider.GetString(tempModel));
        }
    }
}
