/*
 * Drives the enter-standard-density page. The StandardDensity field is enabled only while
 * UserEnteredStandardDensity is set, and its unit label follows the English or SI flag on the
 * configurator's start page. The label is reapplied on page entry, on subscription setup, after
 * reads and on device changes, so it keeps tracking that flag as the page refreshes.
 */
using System;
using System.Windows;
using GALRAVIO.Device;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
	public class GasUnitConfiguratorEnterStdDensityMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
	{
		public GasUnitConfiguratorEnterStdDensityMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
			: base(name, dataConfiguration, widgetDefinition)
		{
		}

		public override void OnNext()
		{
			base.OnNext();
			ApplyUnitforStandardDensity();
		}

		public override void InitializeSubscription()
		{
			base.InitializeSubscription();
			// The entered density starts at 0 each time subscriptions are initialized.
			_DeviceWidget.SetValue("StandardDensity", 0);
			ApplyUnitforStandardDensity();
		}

		public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
		{
			base.AfterReadItems(source, eventArgs);
			ApplyUnitforStandardDensity();
		}

		public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.DeviceValueChanged(sender, eventArgs);
			ApplyUnitforStandardDensity();
		}

		/// <Summary>
		/// get Unit System is English or SI and apply standard density unit for English or SI
		/// </Summary>
		private void ApplyUnitforStandardDensity()
		{
			//get the widget of GasUnitCfgStart to get current unit system
			IDeviceWidget isCfgWidget = Device.Context.GetWidget("GasUnitCfgStartPropertyGridWidget");
			// Nothing changes when the start page widget or the StandardDensity control is
			// missing.
			if (isCfgWidget == null)
				return;

			IProLinkControl control = _DeviceWidget.GetControl("StandardDensity");
			if (control == null)
				return;

			var tb = control as TextControl;

			if (Convert.ToBoolean(isCfgWidget.GetItem("EnglishUnits").Value))
				((ProLinkDataControl)tb).SetUnitText(_DeviceWidget.Context.ResourceProvider.GetString("lb_ft3")); //Lb/Ft3
			else
				((ProLinkDataControl)tb).SetUnitText(_DeviceWidget.Context.ResourceProvider.GetString("kg_m3")); //kg/m3

		}

		public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.UserValueChanged(sender, eventArgs);
			// Setting the option enables StandardDensity for typing. Clearing it disables the
			// field again and leaves its value as it is.
			if (eventArgs.Item.Name == "UserEnteredStandardDensity")
			{
				if (Convert.ToBoolean(eventArgs.Item.Value))
					_DeviceWidget.EnableItem("StandardDensity");
				else
					_DeviceWidget.DisableItem("StandardDensity");
			}
		}
	}
}
