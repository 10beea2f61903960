/*
 * Keeps the base density for line calculation (DEN_BaseDensForLineCalc) and the API density units
 * from both being editable at once. When either item is marked hot, the other is disabled. After a
 * read, the lock is worked out from both items' current hot state. On a user edit, only the edited
 * item decides.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Infrastructure;

namespace ProLink.DeviceUI
{
    public class CalculatedLineDensityConfigurationMediator : WidgetMediatorBase
    {

        #region Constructor

        public CalculatedLineDensityConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {

        }

        #endregion

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The base-density check runs first, then the units check. If both items are hot, the
            // units get disabled and then the base density is disabled too, so both end up locked.
            // If neither is hot, both are enabled.
            DataItem dataItem = this._DeviceWidget.GetItem("DEN_BaseDensForLineCalc");
            // A missing item counts as not hot, so the other item stays enabled.
            if (dataItem != null && dataItem.IsHot)
            {
                this._DeviceWidget.DisableItem("API_DensityUnits");
            }
            else
            {
                this._DeviceWidget.EnableItem("API_DensityUnits");
            }

            DataItem dataItemDensity = this._DeviceWidget.GetItem("API_DensityUnits");
            if (dataItemDensity != null && dataItemDensity.IsHot)
            {
                this._DeviceWidget.EnableOrDisableItems(false, "DEN_BaseDensForLineCalc");
            }
            else
            {
                this._DeviceWidget.EnableOrDisableItems(true, "DEN_BaseDensForLineCalc");
            }
        }
		public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Only the item just edited is examined; the other item's hot state is not re-checked
            // here. Edits to any other item change nothing.
            if (eventArgs.Item.Name == "DEN_BaseDensForLineCalc")
            {
                if (eventArgs.Item.IsHot)
                {
                    this._DeviceWidget.DisableItem("API_DensityUnits");
                }
                else
                {
                    this._DeviceWidget.EnableItem("API_DensityUnits");
                }
            }
            if (eventArgs.Item.Name == "API_DensityUnits")
            {
                if (eventArgs.Item.IsHot)
                {
                    this._DeviceWidget.EnableOrDisableItems(false, "DEN_BaseDensForLineCalc");
                }
                else
                {
                    this._DeviceWidget.EnableOrDisableItems(true, "DEN_BaseDensForLineCalc");
                }
            }
        }
    }
}
