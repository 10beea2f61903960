/*
 * Keeps the density offset (DEN_DensityOffset) and the density unit code (DensityUnitCode)
 * mutually locked. While one of them is marked hot, the other is disabled. After a read, both
 * items' hot states are applied in turn. On a user edit, only the edited item's state is applied.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Infrastructure;

namespace ProLink.DeviceUI
{
    public class DensityConfigurationMediator : WidgetMediatorBase
    {

        #region Constructor

        public DensityConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // A missing or non-hot offset item re-enables the unit code. If both items are hot,
            // the second block also disables the offset, leaving both locked.
            DataItem dataItem = this._DeviceWidget.GetItem("DEN_DensityOffset");
            if (dataItem != null && dataItem.IsHot)
            {
                this._DeviceWidget.DisableItem("DensityUnitCode");
            }
            else
            {
                this._DeviceWidget.EnableItem("DensityUnitCode");
            }

            DataItem dataItemDensity = this._DeviceWidget.GetItem("DensityUnitCode");
            if (dataItemDensity != null && dataItemDensity.IsHot)
            {
                this._DeviceWidget.EnableOrDisableItems(false, "DEN_DensityOffset");
            }
            else
            {
                this._DeviceWidget.EnableOrDisableItems(true, "DEN_DensityOffset");
            }
        }
		
		public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Only the edited item's own hot state is used. The two ifs are independent, so an
            // item with another name passes both untouched.
            if (eventArgs.Item.Name == "DEN_DensityOffset")
            {
                if (eventArgs.Item.IsHot)
                {
                    this._DeviceWidget.DisableItem("DensityUnitCode");
                }
                else
                {
                    this._DeviceWidget.EnableItem("DensityUnitCode");
                }
            }
            if (eventArgs.Item.Name == "DensityUnitCode")
            {
                if (eventArgs.Item.IsHot)
                {
                    this._DeviceWidget.EnableOrDisableItems(false, "DEN_DensityOffset");
                }
                else
                {
                    this._DeviceWidget.EnableOrDisableItems(true, "DEN_DensityOffset");
                }
            }
        }
    }
}
