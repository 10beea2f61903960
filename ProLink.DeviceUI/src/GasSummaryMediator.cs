/*
 * Builds the gas wizard's summary page. It reads the reference conditions and gas choices saved by
 * earlier wizard pages through GasWizardUtility and shows them as one formatted sentence. It also
 * computes a reference density and writes it to GSVDensityForCalculation. OnNext must run first,
 * because it creates gasWizardUtility and caches the device's density, temperature and pressure
 * unit codes that the density math converts with. A language change reruns InitializeSubscription
 * and OnWidgetActivate so the sentence is rebuilt with new strings, and a device change to
 * DensityUnitCode rereads the codes and recomputes the density.
 */
using System;
using System.Windows;
using GALRAVIO.Device;
using ProLink.Controls;
using ProLink.Core.UI;
using NLog;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core;

namespace ProLink.DeviceUI
{
	public class GasSummaryMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
	{
		/// <summary>
		/// Created in OnNext. OnWidgetActivate and GetRefrenceDensity both read screen values
		/// through it, so a call made before OnNext throws and is logged by that method's catch
		/// block.
		/// </summary>
		private GasWizardUtility gasWizardUtility;
		private readonly Logger log = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Device unit codes cached by OnNext and DeviceValueChanged. They stay -1 until then, and
		/// every unit conversion in GetRefrenceDensity uses them.
		/// </summary>
		private int densUnitCode = -1;
		private int tempUnitCode = -1;
		private int pressureUnitCode = -1;
		/// <summary>
		/// Holds the last summary sentence built by OnWidgetActivate.
		/// </summary>
		private string Label = string.Empty;
		public GasSummaryMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
			: base(name, dataConfiguration, widgetDefinition)
		{
		}
		/// <Summary>
		/// on Language change
		/// </Summary>
		void ResourceProvider_LanguageChanged(string culture)
		{
			// Resubscribing first and then rebuilding the summary fetches the resource strings
			// again in the new culture.
			InitializeSubscription();
			OnWidgetActivate();
		}

		public override void OnNext()
		{
			base.OnNext();
			// Order matters: the utility and the unit codes must exist before OnWidgetActivate
			// builds the label and computes the density.
			gasWizardUtility = new GasWizardUtility(Device);
			densUnitCode = this.Device.ReadValue<int>("DensityUnitCode");
			tempUnitCode = this.Device.ReadValue<int>("TemperatureUnitCode");
			pressureUnitCode = this.Device.ReadValue<int>("PressureUnitCode");
			ShowComparedtoWaterNote();
			this.OnWidgetActivate();

		}
		public override void InitializeSubscription()
		{
			base.InitializeSubscription();
			Device.Context.ResourceProvider.LanguageChanged -= new ProLink.Core.LanguageChangedDelegate(ResourceProvider_LanguageChanged);
			Device.Context.ResourceProvider.LanguageChanged += new ProLink.Core.LanguageChangedDelegate(ResourceProvider_LanguageChanged);
		}

		protected override void Dispose(bool disposable)
		{
			// The language handler is released with the mediator, so a closed page no longer
			// answers language changes.
			if (Device != null)
				Device.Context.ResourceProvider.LanguageChanged -= new ProLink.Core.LanguageChangedDelegate(ResourceProvider_LanguageChanged);
			base.Dispose(disposable);
		}

		/// <Summary>
		/// get String values 
		/// </Summary>
		public override void OnWidgetActivate()
		{
			base.OnWidgetActivate();

			try
			{
				// Reference temperature and pressure are taken as entered on the reference
				// conditions page and go into the sentence unconverted.
				string refGasTempString = this.gasWizardUtility.GetScreenInfos("GasReferenceConditionsWidget", "GasTemperature").ToString();
				var refGasPressureString = this.gasWizardUtility.GetScreenInfos("GasReferenceConditionsWidget", "GasPressure").ToString();
				var tempUnit = string.Empty;
				var pressureUnit = string.Empty;

				string densityunit = string.Empty;

				// Each unit label prefers the text of the widget's own data item. When that item
				// is missing or has no value, the label comes from the enumeration item whose
				// value matches the device's raw unit code.
				DataItem dataItem = _DeviceWidget.GetItem("TemperatureUnitCode");

				if (dataItem != null && dataItem.Value != null)
				{
					tempUnit = dataItem.Text;
				}
				else
				{
					EnumerationDefinition enumDef = Device.NDDADeviceConfiguration.GetEnumeration("TemperatureUnitCodeEnumeration");
					string row = Device.ReadValue<string>("TemperatureUnitCode");

					foreach (IConfigurationElement element in enumDef.Children)
					{
						EnumItemDefinition item = element as EnumItemDefinition;
						if (item.Value == row)
						{
							tempUnit = StringProvider.GetString(item.Label);
							break;
						}
					}

				}

				DataItem _dataItem = _DeviceWidget.GetItem("PressureUnitCode");

				if (_dataItem != null && _dataItem.Value != null)
				{
					// Pressure code "6" is shown with the "PSIA" string instead of the item's own
					// text, both here and in the enumeration fallback below.
					if (_dataItem.Value.ToString() == "6")
					{
						pressureUnit = StringProvider.GetString("PSIA");
					}
					else
					{
						pressureUnit = _dataItem.Text;
					}

				}
				else
				{
					EnumerationDefinition enumDef = Device.NDDADeviceConfiguration.GetEnumeration("PressureUnitCodeEnumeration");
					string row = Device.ReadValue<string>("PressureUnitCode");

					foreach (IConfigurationElement element in enumDef.Children)
					{
						EnumItemDefinition item = element as EnumItemDefinition;
						if (item.Value == row)
						{
							if (row == "6")
							{
								pressureUnit = StringProvider.GetString("PSIA");
							}
							else
							{
								pressureUnit = StringProvider.GetString(item.Label);
							}
							break;
						}
					}
				}

				var _densitydataItem = _DeviceWidget.GetItem("DensityUnitCode");

				if (_densitydataItem != null && _densitydataItem.Value != null)
				{
					densityunit = _densitydataItem.Text;
				}
				else
				{
					EnumerationDefinition EnumDef = this.Device.NDDADeviceConfiguration.GetEnumeration("DensityUnitCodeEnumeration");
					string row = Device.ReadValue<string>("DensityUnitCode");

					foreach (IConfigurationElement element in EnumDef.Children)
					{
						EnumItemDefinition item = element as EnumItemDefinition;
						if (item.Value == row)
						{
							densityunit = StringProvider.GetString(item.Label);
							break;
						}
					}
				}
				// GasProperty 0 is the GasType choice on the gas properties page, so the chosen
				// gas's name field is shown. Any other value keeps the "Custom" string.
				var gasprop = this.gasWizardUtility.GetScreenInfos("GasPropertiesPropertyGridWidget", "GasProperty");

				object gasPropName = _DeviceWidget.Context.ResourceProvider.GetString("Custom");

				if (Convert.ToInt32(gasprop) == 0)
				{
					gasPropName = gasWizardUtility.GetFieldValue("GasPropertiesPropertyGridWidget", "GasType", "name");

				}

				var refrenceDensity = this.GetRefrenceDensity();

				 // The resource format string receives, as arguments 0 to 4, the gas name,
				 // reference temperature, temperature unit, reference pressure and pressure unit.
				 Label = string.Format(_DeviceWidget.Context.ResourceProvider.GetString("Referenceconditionsinfo"),
					 gasPropName, refGasTempString, tempUnit, refGasPressureString, pressureUnit);

                var control = _DeviceWidget.GetControl("GasSummaryInfo") as ProLinkStaticTextBlock;
				// The label is set only when GasSummaryInfo exists and is a
				// ProLinkStaticTextBlock.
				if (control != null)
				{
					control.SetLabelText(Label);
					control.HorizontalAlignment = HorizontalAlignment.Left;
				}

				// A null density means the computation failed, so the previous value stays and no
				// hot flag is set.
				if (refrenceDensity != null)
				{
					_DeviceWidget.SetValue("GSVDensityForCalculation", refrenceDensity);
					_DeviceWidget.SetHotItem("GSVDensityForCalculation");
				}
			}
			catch (Exception e)
			{
				log.Error(e.Message);
			}

		}
		///<Summary>
		///show compare to water note
		///</Summary>
		private void ShowComparedtoWaterNote()
		{
			// The note is visible only when the device's DensityUnitCode reads 90, and hidden for
			// any other code.
			int densityunitvalue = Device.ReadValue<int>("DensityUnitCode");
			bool isDensityunitvalue = densityunitvalue == 90 ? true : false;
			var sgComparedtoWater = _DeviceWidget.GetControl("SGUComparedtoWater") as IProLinkControl;
			if (sgComparedtoWater != null)
			{
				sgComparedtoWater.Visible = isDensityunitvalue;
			}
		}


		/// <summary>
		/// get reference density
		/// </summary>
		/// <returns></returns>
		private string GetRefrenceDensity()
		{
			// Temperatures are converted to Fahrenheit and pressures to psi with the cached unit
			// codes, and the final result goes back through ConvertLbPerCuFt2Density with
			// densUnitCode. If no branch matches, stdGas stays 0 and the method returns "0.00000".
			double refsd = 0.0;
			try
			{
				double stdGas = 0.0;
				double refGasPressure = Convert.ToDouble(gasWizardUtility.GetScreenInfos("GasReferenceConditionsWidget", "GasPressure"));
				refGasPressure = GalravioUtility.ConvertPressure2Psi(refGasPressure, pressureUnitCode);

				double refGasTemp = Convert.ToDouble(gasWizardUtility.GetScreenInfos("GasReferenceConditionsWidget", "GasTemperature"));
				refGasTemp = GalravioUtility.ConvertTemp2Fahrenheit(refGasTemp, tempUnitCode);
				double stdGasTemp = Convert.ToDouble(gasWizardUtility.GetStdTemperature());
				stdGasTemp = GalravioUtility.ConvertTemp2Fahrenheit(stdGasTemp, tempUnitCode);

				var gasProperty = gasWizardUtility.GetScreenInfos("GasPropertiesPropertyGridWidget", "GasProperty");
				// Listed gas: its densityEnglish field is scaled by the pressure ratio refP / 14.7
				// and by the absolute temperature ratio (std + 459.67) / (ref + 459.67). For
				// example, 0.05 at 29.4 psi with equal temperatures gives 0.1.
				if (gasProperty.ToString() == "0")
				{
					Convert.ToInt32(gasWizardUtility.GetScreenInfos("GasPropertiesPropertyGridWidget", "GasType"));
					float gasDensitymeasured = (float)Convert.ToDouble(Convert.ToDouble(gasWizardUtility.GetFieldValue("GasPropertiesPropertyGridWidget", "GasType", "densityEnglish")));
					if (refGasTemp != -459.6700134277344)
						stdGas = gasDensitymeasured * refGasPressure * (stdGasTemp + 459.67) / (14.7 * (refGasTemp + 459.67));
				}
				else if (gasWizardUtility.GetScreenInfos("GasPropertiesPropertyGridWidget", "OtherGasProperty").ToString() == "0")
				{
					// OtherGasProperty 0 uses molecular weight in the ideal-gas form P·M /
					// (10.7316·T_abs). For example, 14.7 psi, M = 16 and 60 °F give 235.2 /
					// (10.7316 × 519.67) ≈ 0.04217 before the final unit conversion.
					double molecularWeight = Convert.ToDouble(gasWizardUtility.GetScreenInfos("GasPropertiesPropertyGridWidget", "MolecularWeight"));
					// The division is skipped when the reference temperature is exactly -459.67,
					// which would make the denominator zero.
					if (refGasTemp != -459.67)
					{
						stdGas = refGasPressure * molecularWeight / (10.7316 * (refGasTemp + 459.67));
					}

				}
				else if (gasWizardUtility.GetScreenInfos("GasPropertiesPropertyGridWidget", "OtherGasProperty").ToString() == "1")
				{
					// OtherGasProperty 1 multiplies the specific gravity against air by 29 where
					// the branch above uses molecular weight; the rest of the formula is the same.
					double molecularWeight = Convert.ToDouble(gasWizardUtility.GetScreenInfos("GasPropertiesPropertyGridWidget", "SpecificGravityComparedtoAir"));
					if (refGasTemp != -459.67)
					{
						stdGas = (refGasPressure * molecularWeight * 29d) / (10.7316 * (refGasTemp + 459.67));
					}
				}
				else if (gasWizardUtility.GetScreenInfos("GasPropertiesPropertyGridWidget", "OtherGasProperty").ToString() == "2")
				{
					// OtherGasProperty 2 scales a density measured at a known temperature and
					// pressure to the reference state: ρ × (P_ref / P_meas) × (T_meas_abs /
					// T_ref_abs), cast to float.
					var gasTemp = Convert.ToDouble(gasWizardUtility.GetScreenInfos("GasPropertiesPropertyGridWidget", "GasTemperature"));
					gasTemp = GalravioUtility.ConvertTemp2Fahrenheit(gasTemp, tempUnitCode);

					var gasPressure = Convert.ToDouble(gasWizardUtility.GetScreenInfos("GasPropertiesPropertyGridWidget", "GasPressureDensity"));
					gasPressure = GalravioUtility.ConvertPressure2Psi(gasPressure, pressureUnitCode);

					var dInputUnits = Convert.ToDouble(gasWizardUtility.GetScreenInfos("GasPropertiesPropertyGridWidget", "GasDensity"));
					// The converted density comes back through the out parameter, overwriting
					// dInputUnits.
					GalravioUtility.ConvertDensity2LbPerCuFt(dInputUnits, densUnitCode, out dInputUnits);

					if (gasTemp != -459.67)
					{
						stdGas = (float)(dInputUnits * refGasPressure * (gasTemp + 459.67)) / (gasPressure * (refGasTemp + 459.67));

					}
				}
				refsd = GalravioUtility.ConvertLbPerCuFt2Density(stdGas, densUnitCode);
			}
			catch (Exception e)
			{
				log.Error(e.Message);
				// Returning null lets both callers skip writing GSVDensityForCalculation.
				return null;
			}

			// Returned as text with five decimals; if an error occurs the result is null.
			return String.Format("{0:0.00000}", refsd);
		}

		public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.DeviceValueChanged(sender, eventArgs);
			// Only a DensityUnitCode change triggers recomputation. All three codes are reread
			// because GetRefrenceDensity converts with each of them.
			if (eventArgs.Item.Name == "DensityUnitCode")
			{				
				densUnitCode = this.Device.ReadValue<int>("DensityUnitCode");
				tempUnitCode = this.Device.ReadValue<int>("TemperatureUnitCode");
				pressureUnitCode = this.Device.ReadValue<int>("PressureUnitCode");
				var refreancedensity = GetRefrenceDensity();
				if (refreancedensity != null)
					_DeviceWidget.SetValue("GSVDensityForCalculation", refreancedensity);
			}
		}
	}
}
