/*
 * Fills the gas unit configurator's summary page from values entered on earlier pages, read
 * through GasWizardUtility. OnNext runs ApplyValues, which creates the utility and picks the
 * standard density. That density is either the user's entry or computed from reference pressure,
 * temperature, specific gravity and air density. ApplyValues writes it to StandardDensity and
 * MassFlowConvFactor and composes the mass, time, total and flow unit texts. The EnglishUnits flag
 * from the start page decides between English and SI throughout.
 */
using System;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Configuration;

namespace ProLink.DeviceUI
{
	public class GasUnitConfiguratorSummaryMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
	{		
		/// <summary>
		/// Assigned in ApplyValues; the density helpers and IsPSI read through it, so they must not
		/// run before that assignment.
		/// </summary>
		private GasWizardUtility _gasWizardUtility;
		private readonly Logger log = LogManager.GetCurrentClassLogger();

		public GasUnitConfiguratorSummaryMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

		public override void OnNext()
		{
			base.OnNext();
			ApplyValues();
		}
		
		public override void OnWidgetActivate()
		{
			base.OnWidgetActivate();
		}

		private bool IsPSI()
		{
			return System.Convert.ToBoolean(_gasWizardUtility.GetScreenInfos("GasUnitCfgStartPropertyGridWidget", "EnglishUnits"));
		}

		private double GetStdDensity()
		{
			if (IsPSI())
				return GetEnglishStdDensity();
			return GetSIStdDensity();
		}

		private double GetEnglishStdDensity()
		{
			double refPress = System.Convert.ToDouble(_gasWizardUtility.GetScreenInfos("GasUnitCfgCalcStdDensityPropertyGridWidget", "RefPressure"));
			double refTemp = System.Convert.ToDouble(_gasWizardUtility.GetScreenInfos("GasUnitCfgCalcStdDensityPropertyGridWidget", "RefTemperature"));
			if (!IsPSI())
			{
				//SI to English conversion
				refPress = refPress / 0.0689476; //bar
				refTemp = 32 + (refTemp * 1.8); //c
			}
			double unitSepcificGravity = System.Convert.ToDouble(_gasWizardUtility.GetScreenInfos("GasUnitCfgCalcStdDensityPropertyGridWidget", "GasUnitSpecificGravity"));
			var valueStdDensity = System.Convert.ToDouble(_gasWizardUtility.GetScreenInfos("GasUnitCfgCalcStdDensityPropertyGridWidget", "StandardDensityOfAir"));
			// Scales air density by specific gravity, by the pressure ratio against 14.73 and by
			// the absolute temperature ratio 519.7 / (459.7 + T). For example, air 0.07652,
			// gravity 0.6, 14.73 psi and 60 °F give 0.07652 × 0.6 × 1 × 1 = 0.045912.
			return System.Convert.ToDouble(valueStdDensity * unitSepcificGravity * (refPress / 14.73) * (519.7 / (459.7 + refTemp)));
		}

		private double GetSIStdDensity()
		{
			double refPress = System.Convert.ToDouble(_gasWizardUtility.GetScreenInfos("GasUnitCfgCalcStdDensityPropertyGridWidget", "RefPressure"));
			double refTemp = System.Convert.ToDouble(_gasWizardUtility.GetScreenInfos("GasUnitCfgCalcStdDensityPropertyGridWidget", "RefTemperature"));
			if (IsPSI())
			{
				//English to SI conversion
				refPress = refPress * 0.0689476; //PSI
				refTemp = 0.55555555555555555555555555555556 * (refTemp - 32); //F
			}
			double unitSepcificGravity = System.Convert.ToDouble(_gasWizardUtility.GetScreenInfos("GasUnitCfgCalcStdDensityPropertyGridWidget", "GasUnitSpecificGravity"));
			var valueStdDensity = System.Convert.ToDouble(_gasWizardUtility.GetScreenInfos("GasUnitCfgCalcStdDensityPropertyGridWidget", "StandardDensityOfAir"));
			// SI counterpart with 1.013 as the pressure base and 273.16 as the absolute offset.
			// For example, air 1.29, gravity 0.6, 1.013 bar and 0 °C give 0.774.
			return System.Convert.ToDouble(valueStdDensity * unitSepcificGravity * (refPress / 1.013) * (273.16 / (273.16 + refTemp)));
		}

		private void ApplyValues()
		{
			try
			{
				_gasWizardUtility = new GasWizardUtility(Device);
				var isEnterStdDensityByUser = _gasWizardUtility.GetScreenInfos("GasUnitCfgStdDensityGridWidget", "UserEnteredStandardDensity");
				object stdDensity = null;

				var _control = _DeviceWidget.GetControl("StandardDensity") as TextControl;
				if (IsPSI())
				{
					((ProLinkDataControl)_control).SetUnitText(_DeviceWidget.Context.ResourceProvider.GetString("lb_ft3"));
				}
				else
				{
					((ProLinkDataControl)_control).SetUnitText(_DeviceWidget.Context.ResourceProvider.GetString("kg_m3"));
				}
				// A density entered by the user is used as is. Otherwise GetStdDensity computes
				// one in the current unit system.
				if (Convert.ToBoolean(isEnterStdDensityByUser))
					stdDensity = _gasWizardUtility.GetScreenInfos("GasUnitCfgStdDensityGridWidget", "StandardDensity");
				else
					//calculate the std density from the value user entered in calc std density page
					stdDensity = GetStdDensity();

				_DeviceWidget.SetValue("StandardDensity", stdDensity);
				// The mass flow conversion factor takes the same value as the standard density.
				_DeviceWidget.SetValue("MassFlowConvFactor", stdDensity);
				
				var baseTimeUnits = string.Empty;
				var baseunitValue = _gasWizardUtility.GetScreenInfos("GasUnitCfgStartPropertyGridWidget", "BaseTimeUnitForSpecialMassUnit");

				EnumerationDefinition baseUnitEnum = Device.NDDADeviceConfiguration.GetEnumeration("SpecialTimeUnitEnumeration");
				// Without the special time unit enumeration the time label stays empty, so the
				// flow text ends in a bare slash.
				if (baseUnitEnum != null)
				{
					EnumItemDefinition item = baseUnitEnum.GetItemMatchingValue(baseunitValue);
					baseTimeUnits = StringProvider.GetString(item.Label);
				}
				_DeviceWidget.SetValue("BaseTimeUnits", baseTimeUnits);

				var massunit = IsPSI() ? "lb" : "kg";
				_DeviceWidget.SetValue("BaseMassUnits", StringProvider.GetString(massunit));

				var baseTotalUnit = StringProvider.GetString("Nm3");
				var englishTotalUnit = StringProvider.GetString("SCF");
				_DeviceWidget.SetValue("TotalText_Str16", IsPSI() ? englishTotalUnit : baseTotalUnit);

				// The flow text reads TotalText_Str16 back from the widget, so that value must be
				// written first. With English units it is the "SCF" string, a slash and the time
				// label.
				var flowUnitValue = _DeviceWidget.GetValue<string>("TotalText_Str16") + "/" + baseTimeUnits;
				_DeviceWidget.SetValue("FlowText_Str16", flowUnitValue );
			
			}
			catch (Exception ex)
			{
				log.Error("Exception Captured", ex);
			}
		}
	}
}
