/*
 * Recomputes the enabled state of the line-density base density and the API density unit on one
 * widget, each item gated by whether the other holds a pending edit. After a read, both checks run
 * in sequence. On a user edit, only the changed item's partner is updated. Device value changes go
 * to the base class only.
 */
using System.Windows.Controls;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
namespace ProLink.Density
{
    /// <summary>
    /// While the base density is hot, the API density unit is locked, and the reverse also holds,
    /// so only one of the pair can hold an unsent edit.
    /// </summary>
    public class CalculatedLineDensityConfigurationMediator : WidgetMediatorBase
    {

        public CalculatedLineDensityConfigurationMediator(string name, IDeviceWidget dataConfiguration,
            WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// This reapplies the mutual lock after a read so it follows whichever field is still hot.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // A missing item counts as not hot, so the unit is then enabled.
            DataItem densityLinecalItem = _DeviceWidget.GetItem("DEN_BaseDensForLineCalc");
            if (densityLinecalItem != null && densityLinecalItem.IsHot)
            {
                _DeviceWidget.DisableItem("API_DensityUnits");
            }
            else
            {
                _DeviceWidget.EnableItem("API_DensityUnits");
            }
            // The checks are independent, so if both items are hot after a read, both end up
            // disabled and neither can be edited until one edit is dropped.
            DataItem apiDensityItem = _DeviceWidget.GetItem("API_DensityUnits");
            if (apiDensityItem != null && apiDensityItem.IsHot)
            {
                _DeviceWidget.EnableOrDisableItems(false, "DEN_BaseDensForLineCalc");
            }
            else
            {
                _DeviceWidget.EnableOrDisableItems(true, "DEN_BaseDensForLineCalc");
            }
            
        }
        /// <summary>
        /// No lock update happens here; device values alone do not change the enabled states.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
        }
        
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Each branch touches only the partner of the item the user changed, leaving the
            // changed item itself enabled.
            if (eventArgs.Item.Name == "DEN_BaseDensForLineCalc")
            {
                if (eventArgs.Item.IsHot)
                {
                    _DeviceWidget.DisableItem("API_DensityUnits");
                }
                else
                {
                    _DeviceWidget.EnableItem("API_DensityUnits");
                }
            }
            if(eventArgs.Item.Name == "API_DensityUnits")
            {
                if (eventArgs.Item.IsHot)
                {
                    _DeviceWidget.EnableOrDisableItems(false, "DEN_BaseDensForLineCalc");
                }
                else
                {
                    _DeviceWidget.EnableOrDisableItems(true, "DEN_BaseDensForLineCalc");
                }
            }
        }
    }
}
