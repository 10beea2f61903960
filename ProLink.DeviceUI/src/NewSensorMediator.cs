/*
 * Writes an edit of NVSensorTableIndex or NVCategoryTypeIndex to the device as soon as the user
 * makes it, then synchronously refreshes that same item from the device. Other edits and reads
 * only go through the base mediator.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class NewSensorMediator : WidgetMediatorBase
    {
        public NewSensorMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (eventArgs.Item.Name == "NVSensorTableIndex" || eventArgs.Item.Name == "NVCategoryTypeIndex")
            {
                DeviceWidget widget = _DeviceWidget as DeviceWidget;

                // The collection holds just the edited item, so the write and the refresh touch no
                // other pending values.
                DataItemCollection hotItemCollection = new DataItemCollection();
                hotItemCollection.Add(eventArgs.Item);

                widget.WriteHotItems(hotItemCollection);

                widget.RefreshSync(hotItemCollection);
            }
           
        }
    }
}
