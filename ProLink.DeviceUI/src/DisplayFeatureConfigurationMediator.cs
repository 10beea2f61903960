/*
 * Adjusts which display settings are shown or editable, based on the connected device's type code
 * and the current item values. After each read, two rules apply. For type code 23,
 * BacklightIntensity is shown only while LDObuttontype is 0. For type codes 78 and 79, LOIContrast
 * is disabled while AutomaticDisplayContrastEnable is true. When the device reports a new
 * LDObuttontype value, the backlight rule runs again, so the widget follows the change without
 * another read.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    internal class DisplayFeatureConfigurationMediator : WidgetMediatorBase
    {
        public DisplayFeatureConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void BeforeReadItems(Core.ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The base call runs first so that the widget items hold the freshly read values
            // before they are inspected below.
            base.AfterReadItems(source, eventArgs);

            if (((Device)Device).Identity.DeviceTypeCode == 23)
            {
                DataItem item = this._DeviceWidget.GetItem("LDObuttontype");
                // If the item is missing or has no value yet, BacklightIntensity keeps whatever
                // visibility it already had.
                if (null != item && item.Value != null)
                {
                    // Only 0 shows the item; any other value, such as 1 or 2, hides it.
                    if (Convert.ToInt16(item.Value) == 0)
                    {
                        this._DeviceWidget.ShowItem("BacklightIntensity");
                    }
                    else
                    {
                        this._DeviceWidget.HideItem("BacklightIntensity");
                    }
                }
            }

            if (((Device)Device).Identity.DeviceTypeCode == 78 || ((Device)Device).Identity.DeviceTypeCode == 79)
            {
                DataItem item = this._DeviceWidget.GetItem("AutomaticDisplayContrastEnable");
                if (null != item && item.Value != null)
                {
                    // When automatic contrast is on, the manual contrast item is disabled rather
                    // than hidden, so it stays visible but cannot be edited.
                    if (Convert.ToBoolean(item.Value))
                    {
                        this._DeviceWidget.DisableItem("LOIContrast");
                    }
                    else
                    {
                        this._DeviceWidget.EnableItem("LOIContrast");
                    }
                }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Only a change to LDObuttontype is handled here; the LOIContrast rule from
            // AfterReadItems is not re-run on device value changes.
            if (eventArgs.Item.Name == "LDObuttontype")
            {               
                if (((Device)Device).Identity.DeviceTypeCode == 23)
                {
                    DataItem item = this._DeviceWidget.GetItem("LDObuttontype");
                    if (null != item && item.Value != null)
                    {
                        if (Convert.ToInt16(item.Value) == 0)
                        {
                            this._DeviceWidget.ShowItem("BacklightIntensity");

                        }
                        else
                        {
                            this._DeviceWidget.HideItem("BacklightIntensity");
                        }
                    }
                }
            }
          
        }
    }


}
