/*
 * Publishes IndividualInventoryEnabled or IndividualInventoryDisabled to a totalizer widget,
 * chosen from the global EnableInventoryTotalsReset setting, before each read and again after a
 * subscription.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
	public class PMTotalizerMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
	{
		public PMTotalizerMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
		{
		}

		public override void BeforeReadItems(ItemCollection itemsToReadCollection)
		{
			base.BeforeReadItems(itemsToReadCollection);
			string stateName = ((!ProLinkSettings.EnableInventoryTotalsReset) ? "IndividualInventoryDisabled" : "IndividualInventoryEnabled");
			this._DeviceWidget.PublishState(stateName);
		}

		/// <summary>
		/// Repeating the choice here sets the state on the subscription path as well as the read
		/// path.
		/// </summary>
		public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
		{
			base.AfterSubscribe(sender, eventArgs);
			string stateName = ((!ProLinkSettings.EnableInventoryTotalsReset) ? "IndividualInventoryDisabled" : "IndividualInventoryEnabled");
			this._DeviceWidget.PublishState(stateName);
		}

		/// <summary>
		/// Only base handling runs after a read; no state is published here.
		/// </summary>
		public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
		{
			base.AfterReadItems(source, eventArgs);
		}
	}
}
