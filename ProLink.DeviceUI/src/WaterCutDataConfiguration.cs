/*
 * Shows the WaterCutDataGroup only when OutputType is one of the three inverted signal selections
 * (Inverted, Invert_Reverse, Invert_WC), and hides it otherwise. The check runs after each read
 * and on every device value change, whichever item changed.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Infrastructure;
using System;

namespace ProLink.DeviceUI
{
    class WaterCutDataConfiguration : WidgetMediatorBase
    {
        #region Constructor

        public WaterCutDataConfiguration(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            HideShowWaterCutDataGroup();
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            HideShowWaterCutDataGroup();
        }
        private void HideShowWaterCutDataGroup()
        {
            DataItem outputTypeItem = this._DeviceWidget.GetItem("OutputType");
            // The null-conditional sends a missing item or a null value to the hide branch, so the
            // group starts hidden until a matching value arrives.
            if (outputTypeItem?.Value != null && (Convert.ToInt16(outputTypeItem.Value) == (int)WaterCutSignalSelect.Inverted || 
                Convert.ToInt16(outputTypeItem.Value) == (int)WaterCutSignalSelect.Invert_Reverse || 
                Convert.ToInt16(outputTypeItem.Value) == (int)WaterCutSignalSelect.Invert_WC))
            {
                this._DeviceWidget.ShowGroup("WaterCutDataGroup");
            }
            else
            {
                this._DeviceWidget.HideGroup("WaterCutDataGroup");
            }
        }
    }
}
