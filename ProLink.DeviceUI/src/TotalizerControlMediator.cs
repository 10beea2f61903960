/*
 * Mirrors the application-wide ProLinkSettings.EnableInventoryTotalsReset value into the widget's
 * EnableInventoryTotalsReset item, both before and after each read, and writes user edits of that
 * item back to the setting. The setting, not the device, decides this item's value. Setting it
 * again after the base read handler keeps read results from replacing it.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class TotalizerControlMediator : WidgetMediatorBase, IWidgetMediator
    {
      
        #region Constructors

        public TotalizerControlMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {            
        }

        #endregion
        #region Protected MLT methods

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);            
            this._DeviceWidget.SetValue("EnableInventoryTotalsReset", ProLinkSettings.EnableInventoryTotalsReset); 
      
        }       

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);            
            this._DeviceWidget.SetValue("EnableInventoryTotalsReset", ProLinkSettings.EnableInventoryTotalsReset);      
   
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Only edits to this item reach the setting; other items go through the base handler
            // alone. The cast expects the value to be a boxed bool.
            if (eventArgs.Item.Name == "EnableInventoryTotalsReset")
            {
                ProLinkSettings.EnableInventoryTotalsReset = (bool)eventArgs.Item.Value;
            }    
            
        }       
    }
    #endregion
}
