/*
 * Builds a summary page for a gas setup wizard: it shows the chosen gas and the reference
 * temperature and pressure with their unit labels, and computes a reference density that it writes
 * back to the widget. OnNext reads the device's density, temperature and pressure unit codes into
 * fields, creates the wizard utility and then calls OnWidgetActivate. OnWidgetActivate reads the
 * earlier wizard screens' answers through that utility and calls APMGetRefrenceDensity. That
 * method converts the answers to psi, Fahrenheit and lb/ft3 with the stored unit codes, so those
 * fields must be set before it runs. Errors during activation are logged and not rethrown.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Infrastructure;
using ProLink.Controls;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using GALRAVIO.Device;

namespace ProLink.DeviceUI
{
    public class APMGasSummaryMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Created in OnNext for the current Device; OnWidgetActivate and APMGetRefrenceDensity
        /// read every wizard answer through it, so it is null until OnNext has run.
        /// </summary>
        private PhaseAdvisorGasWizardUtility APMgasWizardUtility;
        readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The unit codes stay -1 until OnNext reads them from the device. APMGetRefrenceDensity
        /// passes them to the GalravioUtility conversions, and densUnitCode also decides whether
        /// the SG control is shown.
        /// </summary>
        private int densUnitCode = -1;
        private int tempUnitCode = -1 ;
        private int pressureUnitCode = -1 ;
        /// <summary>
        /// Holds the last summary text composed in OnWidgetActivate.
        /// </summary>
        string Label = string.Empty;
        public APMGasSummaryMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void OnNext()
        {
            base.OnNext();
            // Each call to OnNext replaces the utility with a new instance bound to the current
            // Device.
            APMgasWizardUtility = new PhaseAdvisorGasWizardUtility(Device);
            densUnitCode = Device.ReadValue<int>("DensityUnitCode");
            tempUnitCode = Device.ReadValue<int>("TemperatureUnitCode");
            pressureUnitCode = Device.ReadValue<int>("PressureUnitCode");
            // The specific gravity note is shown only when the device density unit is SG; if the
            // control is missing, this step is skipped.
            var control = _DeviceWidget.GetControl("SGUComparedtoWater");
            if (control != null)
            {
                control.Visible = (densUnitCode == (int)DensityUnitCode.DU_SG);
            }
            // Activation runs last, after the unit codes and the utility are set, because both the
            // summary and the density depend on them.
            OnWidgetActivate();
        }
       
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();          
        }          

        public override void OnWidgetActivate()
        {
            base.OnWidgetActivate();
            // If this runs before OnNext has assigned the utility, the first call throws, and the
            // catch only logs the message, leaving the summary text unchanged.
            try
            {
                // The reference temperature and pressure are shown as entered on the reference
                // conditions screen, with no unit conversion.
                string GasTemp = APMgasWizardUtility.GetScreenInfos("APMGasReferenceConditionsWidget", "GasTemperature").ToString();
                string GasPressure = APMgasWizardUtility.GetScreenInfos("APMGasReferenceConditionsWidget", "GasPressureDensity").ToString();
                string TempSelectedOpt = string.Empty;
                string PresSelectedOpt = string.Empty;
                var DensSelectedOpt = string.Empty;
                // Each unit label prefers the widget item's display text. When the item or its
                // value is absent, the label is found by looking up the device's raw unit value in
                // the configuration enumeration and localizing the matching label. If nothing
                // matches, the label stays empty.
                var TempUnitItem = _DeviceWidget.GetItem("TemperatureUnitCode");
                if (TempUnitItem != null && TempUnitItem.Value != null)
                {
                    TempSelectedOpt = TempUnitItem.Text;
                }
                else
                {
                    var TempEn = ((Device)Device).NDDADeviceConfiguration.GetEnumeration("TemperatureUnitCodeEnumeration");
                    string currenttempval = Device.ReadValue<string>("TemperatureUnitCode");
                    foreach (var value in TempEn.Children)
                    {
                        // The match compares strings, so the device value read as a string must
                        // equal the enumeration item's Value text exactly.
                        var defn = value as EnumItemDefinition;
                        if (defn.Value == currenttempval)
                        {
                            TempSelectedOpt = StringProvider.GetString(defn.Label);
                            break;
                        }
                    }
                }

                var PresUnitItem = _DeviceWidget.GetItem("PressureUnitCode");
                if (PresUnitItem != null && PresUnitItem.Value != null)
                {
                    PresSelectedOpt = PresUnitItem.Text;
                }
                else
                {
                    var PresEn = ((Device)Device).NDDADeviceConfiguration.GetEnumeration("PressureUnitCodeEnumeration");
                    string currentpresval = Device.ReadValue<string>("PressureUnitCode");
                    foreach (var value in PresEn.Children)
                    {
                        var defn = value as EnumItemDefinition;
                        if (defn.Value == currentpresval)
                        {
                            PresSelectedOpt = StringProvider.GetString(defn.Label);
                            break;
                        }
                    }
                }

                var DensUnitItem = _DeviceWidget.GetItem("DensityUnitCode");
                if (DensUnitItem != null && DensUnitItem.Value != null)
                {
                    DensSelectedOpt = DensUnitItem.Text;
                }
                else
                {
                    var DensEn = ((Device)Device).NDDADeviceConfiguration.GetEnumeration("DensityUnitCodeEnumeration");
                    string currentdensval = Device.ReadValue<string>("DensityUnitCode");
                    foreach (var value in DensEn.Children)
                    {
                        var defn = value as EnumItemDefinition;
                        if (defn.Value == currentdensval)
                        {
                            StringProvider.GetString(defn.Label);
                            break;
                        }
                    }
                }
                var gastype = APMgasWizardUtility.GetScreenInfos("APMGasPropertiesPropertyGridWidget", "GasProperty");
                object Gas = _DeviceWidget.Context.ResourceProvider.GetString("Custom");
                // GasProperty 0 means a gas picked from the list, so its name replaces the
                // localized Custom text; any other value keeps Custom.
                if (Convert.ToInt32(gastype) == 0)
                {
                    Gas = APMgasWizardUtility.GetFieldValue("APMGasPropertiesPropertyGridWidget", "GasType", "name");
                }
                string RefDensity = APMGetRefrenceDensity();
                // The localized format string receives the gas, temperature, temperature unit,
                // pressure and pressure unit as arguments 0 to 4, so its placeholders must follow
                // that order.
                Label = string.Format(_DeviceWidget.Context.ResourceProvider.GetString("APMGasSummaryInfo"), Gas, GasTemp, TempSelectedOpt, GasPressure, PresSelectedOpt);
                var ctrl = _DeviceWidget.GetControl("APMGasSummaryInfo") as ProLinkStaticTextBlock;
                if (ctrl != null)
                {
                    ctrl.SetLabelText(Label);
                    ctrl.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                }

                // The density string, already in the device density unit, is written to this
                // widget item, and the item's name is then passed to SetHotItem.
                _DeviceWidget.SetValue("GSVDensityForCalculation_APM", RefDensity);
                _DeviceWidget.SetHotItem("GSVDensityForCalculation_APM");
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);

            }
        }

        /// <summary>
        /// Works in psi, degrees Fahrenheit and lb/ft3, adding 459.67 to get Rankine, then converts
        /// back to the device density unit. If no branch applies, the result is "0.00000"; an error
        /// is logged and passed on to the caller.
        /// </summary>
        private string APMGetRefrenceDensity()
        {
            string sRet = string.Empty;
            double dRet = 0;

            try
            {
                double flowinginDensity = 0;
                // The reference pressure and temperature, and the standard temperature too, are
                // converted to psi and degrees Fahrenheit with the device unit codes; every
                // formula below assumes those units.
                double TempPressurein = Convert.ToDouble(APMgasWizardUtility.GetScreenInfos("APMGasReferenceConditionsWidget", "GasPressureDensity"));
                TempPressurein = GalravioUtility.ConvertPressure2Psi(TempPressurein, pressureUnitCode);
                double FluidTemp = Convert.ToDouble(APMgasWizardUtility.GetScreenInfos("APMGasReferenceConditionsWidget", "GasTemperature"));
                FluidTemp = GalravioUtility.ConvertTemp2Fahrenheit(FluidTemp, tempUnitCode);
                double stdTemp = Convert.ToDouble(APMgasWizardUtility.GetStdTemperature());
                stdTemp = GalravioUtility.ConvertTemp2Fahrenheit(stdTemp, tempUnitCode);
                // For a listed gas, its English-unit density is scaled from 14.7 psi and the
                // standard temperature to the reference conditions.
                if (APMgasWizardUtility.GetScreenInfos("APMGasPropertiesPropertyGridWidget", "GasProperty").ToString() == "0")
                {
                    var temp = Convert.ToInt32(APMgasWizardUtility.GetScreenInfos("APMGasPropertiesPropertyGridWidget", "GasType"));
                    float desenglish = (float)Convert.ToDouble(Convert.ToDouble(APMgasWizardUtility.GetFieldValue("APMGasPropertiesPropertyGridWidget", "GasType", "densityEnglish")));
                    if (FluidTemp != -459.6700134277344)
                    {
                        // Example: with densityEnglish 0.0763, a pressure of 29.4 psi, and both
                        // the standard and reference temperatures at 60 F, the result is 0.0763 ×
                        // 29.4 × 519.67 / (14.7 × 519.67) = 0.1526 lb/ft3.
                        flowinginDensity = (desenglish * TempPressurein * (stdTemp + 459.67)) / (14.7 * (FluidTemp + 459.67));
                    }
                }
                else
                {
                    // For a custom gas, OtherGasProperty chooses the input: 0 for molecular
                    // weight, 1 for specific gravity against air, 2 for a density known at another
                    // temperature and pressure. Each branch skips its division when its
                    // temperature is exactly -459.67 F, which leaves the density at 0.
                    if (APMgasWizardUtility.GetScreenInfos("APMGasPropertiesPropertyGridWidget", "OtherGasProperty").ToString() == "0")
                    {
                        double molecularWeight = Convert.ToDouble(APMgasWizardUtility.GetScreenInfos("APMGasPropertiesPropertyGridWidget", "MolecularWeight"));
                        if (FluidTemp != -459.67)
                        {
                            // This is the ideal gas law with R = 10.7316 psi·ft3/(lbmol·°R).
                            // Example: 14.7 psi, weight 28.97 and 60 F give 14.7 × 28.97 /
                            // (10.7316 × 519.67) ≈ 0.0764 lb/ft3.
                            flowinginDensity = (TempPressurein * (molecularWeight)) / (10.7316 * (FluidTemp + 459.67));
                        }
                    }
                    if (APMgasWizardUtility.GetScreenInfos("APMGasPropertiesPropertyGridWidget", "OtherGasProperty").ToString() == "1")
                    {
                        double specificGravity = Convert.ToDouble(APMgasWizardUtility.GetScreenInfos("APMGasPropertiesPropertyGridWidget", "SpecificGravityComparedtoAir"));
                        if (FluidTemp != -459.67)
                        {
                            // Specific gravity times 29 is used as the molecular weight in the
                            // same ideal gas formula; a gravity of 1.5 gives a weight of 43.5.
                            flowinginDensity = TempPressurein * specificGravity * 29 / (10.7316 * (FluidTemp + 459.67));
                        }
                    }
                    if (APMgasWizardUtility.GetScreenInfos("APMGasPropertiesPropertyGridWidget", "OtherGasProperty").ToString() == "2")
                    {
                        double gastemp = Convert.ToDouble(APMgasWizardUtility.GetScreenInfos("APMGasPropertiesPropertyGridWidget", "GasTemperature"));
                        gastemp = GalravioUtility.ConvertTemp2Fahrenheit(gastemp, tempUnitCode);
                        double ptemp = Convert.ToDouble(APMgasWizardUtility.GetScreenInfos("APMGasPropertiesPropertyGridWidget", "GasPressureDensity"));
                        ptemp = GalravioUtility.ConvertPressure2Psi(ptemp, pressureUnitCode);
                       double density = Convert.ToDouble(APMgasWizardUtility.GetScreenInfos("APMGasPropertiesPropertyGridWidget", "GasDensity"));
                       // The converted value comes back through the out argument and overwrites
                       // density with its lb/ft3 value.
                       GalravioUtility.ConvertDensity2LbPerCuFt(density, densUnitCode, out density);
                        if (gastemp != -459.67)
                        {
                            // The known density is scaled by the ratio of the reference pressure
                            // to its own pressure, and by the Rankine ratio of its own temperature
                            // to the reference temperature. Example: 0.1 lb/ft3 at 14.7 psi and 60
                            // F becomes 0.2 at 29.4 psi and 60 F.
                            flowinginDensity = (float)(density * TempPressurein * (gastemp + 459.67)) / (ptemp * (FluidTemp + 459.67));
                        }
                    }
                }
                // The lb/ft3 result is converted back into the device density unit read in OnNext
                // before it is formatted.
                dRet = GalravioUtility.ConvertLbPerCuFt2Density(flowinginDensity, densUnitCode);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                throw;
            }
            // The result always has five decimals: 0.1526 is returned as "0.15260".
            return string.Format("{0:0.00000}", dRet);
        }
    }
}
