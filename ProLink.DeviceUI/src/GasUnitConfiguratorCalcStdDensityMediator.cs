/*
 * Prepares the calculate-standard-density page of the gas unit configurator. It fills the locked
 * StandardDensityOfAir value and sets the unit labels to match the English or SI choice read from
 * the start page widget. It also zeroes the reference inputs each time subscriptions are
 * initialized.
 */
using System;
using System.Windows;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using NLog;

namespace ProLink.DeviceUI
{
	public class GasUnitConfiguratorCalcStdDensityMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
	{
		private readonly Logger log = LogManager.GetCurrentClassLogger();
		public GasUnitConfiguratorCalcStdDensityMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

		public override void OnNext()
		{
			base.OnNext();
			SetStandardDensityOfAir();
		}

		public override void InitializeSubscription()
		{
			base.InitializeSubscription();
			// StandardDensityOfAir is shown but cannot be edited, and the three reference inputs
			// are reset to 0 on every initialization.
			_DeviceWidget.DisableItem("StandardDensityOfAir");
			SetStandardDensityOfAir();
			_DeviceWidget.SetValue("RefTemperature", 0);
			_DeviceWidget.SetValue("RefPressure", 0);
			_DeviceWidget.SetValue("GasUnitSpecificGravity", 0);
		}

		public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
		{
			base.AfterSubscribe(sender, eventArgs);
		}

		public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.UserValueChanged(sender, eventArgs);

		}
		/// <summary>
		/// Set StandardDensityOfAir value based on selected Unit system
		/// </summary>

		public void SetStandardDensityOfAir()
		{
			try
			{
				// English units are the default when the start page widget cannot be found.
				bool isEnglishUnits = true;
				var isCfgWidget = Device.Context.GetWidget("GasUnitCfgStartPropertyGridWidget");
				if (isCfgWidget != null)
				{
					isEnglishUnits = Convert.ToBoolean(isCfgWidget.GetItem("EnglishUnits").Value);
				}
				if (isEnglishUnits)
				{
					// Each air density value pairs with the unit label UpdateDynamicUnits sets:
					// 0.07652 with lb_ft3 and 1.29 with kg_m3.
					_DeviceWidget.SetValue("StandardDensityOfAir", 0.07652);
				}
				else
				{
					_DeviceWidget.SetValue("StandardDensityOfAir", 1.29);
				}
				//Update widget Dynamic units based on selected Unit system
				UpdateDynamicUnits(isEnglishUnits);
			}
			catch (Exception ex)
			{
				log.Error("Exception Captured", ex);
			}
		}

		private void UpdateDynamicUnits(bool isEnglishUnits)
		{
			if (!isEnglishUnits)
			{
				UpdateUnit("StandardDensityOfAir", StringProvider.GetString("kg_m3"));
				UpdateUnit("RefTemperature", StringProvider.GetString("DegreeC"));
				UpdateUnit("RefPressure", StringProvider.GetString("barUnit"));

			}
			else
			{
				UpdateUnit("StandardDensityOfAir", StringProvider.GetString("lb_ft3"));
				UpdateUnit("RefTemperature", StringProvider.GetString("DegreeF"));
				UpdateUnit("RefPressure", StringProvider.GetString("PSI"));
			}
		}


		private void UpdateUnit(string name, string Unit)
		{
			// An absent control is skipped. A present one is cast to ProLinkDataControl so its
			// unit text can be set.
			IProLinkControl control = _DeviceWidget.GetControl(name);
			if (control != null)
			{
				TextControl tb = control as TextControl;
				((ProLinkDataControl)tb).SetUnitText(Unit);
			}
		}

	}
}
