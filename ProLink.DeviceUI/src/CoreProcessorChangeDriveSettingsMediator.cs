/*
 * Disables every item of a widget before it is read unless the licence service lists the Batch
 * option. With that option present, the items keep whatever enabled state they already had.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class CoreProcessorChangeDriveSettingsMediator : WidgetMediatorBase   
    { 
        public CoreProcessorChangeDriveSettingsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
                        : base(name, dataConfiguration, widgetDefinition)     
        { 
        } 
        
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            if (!_DeviceWidget.Context.LicenseService.Options.Contains(LicenseOptions.Batch))
            {
                EnableDisableAllItems(itemsToReadCollection, false);
            }
        }
        /// <summary>
        /// Applies one enabled state to each item, looked up by name, and does nothing for a null
        /// collection. BeforeReadItems only ever passes false.
        /// </summary>
        public void EnableDisableAllItems(ItemCollection itemsToReadCollection, bool IsEnable)
        {
            if (itemsToReadCollection != null)
            {
                foreach (var item in (itemsToReadCollection))
                {
                    _DeviceWidget.EnableOrDisableItems(IsEnable, item.Name);
                }
            }
        }
    } 
}
