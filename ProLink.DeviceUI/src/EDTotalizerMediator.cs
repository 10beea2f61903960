/*
 * Publishes the inventory-reset state to a totalizer widget around each read and, for one device
 * type, disables an input item. The state name comes from the global EnableInventoryTotalsReset
 * setting, so the widget follows that setting on every read cycle.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
	public class EDTotalizerMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
	{
		public EDTotalizerMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
		{
		}

		public override void BeforeReadItems(ItemCollection itemsToReadCollection)
		{
			base.BeforeReadItems(itemsToReadCollection);
			string stateName = ((!ProLinkSettings.EnableInventoryTotalsReset) ? "IndividualInventoryDisabled" : "IndividualInventoryEnabled");
			this._DeviceWidget.PublishState(stateName);
		}

		public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
		{
			base.AfterReadItems(source, eventArgs);
			string stateName = ((!ProLinkSettings.EnableInventoryTotalsReset) ? "IndividualInventoryDisabled" : "IndividualInventoryEnabled");
			this._DeviceWidget.PublishState(stateName);
			if (base.Device.Identity.DeviceTypeCode == 44)
			{
				bool value = base.Device.ReadValue<bool>("EnableUseExternalTempForCalcs");
				int value2 = base.Device.ReadValue<int>("CompensationSelect");
				// The item is disabled only when the flag is true and CompensationSelect is 0;
				// this code never re-enables it.
				if (value && value2 == 0)
				{
					this._DeviceWidget.DisableItem("ExternalTemperatureInput");
				}
			}
		}
	}
}
