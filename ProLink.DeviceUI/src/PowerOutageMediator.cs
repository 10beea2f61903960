/*
 * Writes the power outage log index to the device as soon as the user changes it. Hot items are
 * cleared once the write reports a good status.
 */
namespace ProLink.DeviceUI 
{
    using ProLink.Core.Client;
    using ProLink.Core;

    public class PowerOutageMediator : WidgetMediatorBase 
    {
        public PowerOutageMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }


        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Other items get only base handling. A missing or non-enum item stops without
            // writing, and a failed write leaves hot items in place.
            if (eventArgs.Item.Name == "PowerOutageLogIndex")
            {
                var dataItem = _DeviceWidget.GetItem(eventArgs.Item.Name) as EnumDataItem;
                if (dataItem == null) return;

                if (StatusCode.IsGood(Device.Write("PowerOutageLogIndex",dataItem.Value)))
                {
                    _DeviceWidget.ClearAllHotItems();
                }
            }

        }
     

    }
}
