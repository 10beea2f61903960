/*
 * Provides standard-condition reference values for the phase-advisor gas wizard on the
 * APMGasPropertiesPropertyGridWidget screen, expressed in the device's units. The constructor
 * reads the temperature and pressure unit codes once for later conversions. When that screen's
 * GasProperty reads "0", the standard temperature comes from the selected gas's row in
 * GasTypeEnumeration, found through GetScreenInfos and GetFieldValue. Otherwise it stays at the 68
 * default. Pressure always starts from 14.696 psi.
 */
using System.Globalization;
using ProLink.Core;
using ProLink.Core.Client;
using GALRAVIO.Device;
using System;

namespace ProLink.DeviceUI
{
    public class PhaseAdvisorGasWizardUtility
    {
        private readonly ClientNDDADevice _device;
        private readonly CultureInfo Info = new CultureInfo("en-US");
        /// <summary>
        /// Always overwritten by the constructor. A null read becomes 0, because
        /// Convert.ToInt32(null) returns 0.
        /// </summary>
        private readonly int _tempUnitCode = -1;
        private readonly int _pressureUnitCode = -1;

        public PhaseAdvisorGasWizardUtility(ClientNDDADevice device)
        {
            _device = device;
            object densityUnitCode = null;
            object temperatureUnitCode = null;
            object pressureUnitCode = null;
            _device.Read("DensityUnitCode", out densityUnitCode);
            _device.Read("TemperatureUnitCode", out temperatureUnitCode);
            _device.Read("PressureUnitCode", out pressureUnitCode);
            _tempUnitCode = Convert.ToInt32(temperatureUnitCode);
            _pressureUnitCode = Convert.ToInt32(pressureUnitCode);
        }
        public string GetStdTemperature()
        {
            double standardTemperature = 68;
            if (GetScreenInfos("APMGasPropertiesPropertyGridWidget", "GasProperty").ToString() == "0")
            {
                standardTemperature = Convert.ToDouble(GetFieldValue("APMGasPropertiesPropertyGridWidget", "GasType", "temperature"));
            }
            double val = GalravioUtility.ConvertFahrenheit2Temp(standardTemperature, _tempUnitCode);
            // The "#" digit drops a leading zero, so 0.25 formats as ".25000", while
            // GetStdPressure's "0.00000" gives "0.25000".
            return string.Format("{0:#.00000}", val);

        }

        public string GetStdPressure()
        {
            double stdPressure = 14.696;
            // The value is converted in place through ref from psi into the unit named by
            // _pressureUnitCode.
            GalravioUtility.ConvertPsi2Pressure(ref stdPressure, _pressureUnitCode);
            return string.Format("{0:0.00000}", stdPressure);
        }

        public object GetFieldValue(string widgetname, string attribute, string propertyname)
        {
            object val = null;
            EnumDataItem Widget = _device.Context.GetWidget(widgetname).GetItem(attribute) as ProLink.Core.Client.EnumDataItem;
            ProLink.Core.EnumerationDefinition GasItems = _device.NDDADeviceConfiguration.GetEnumeration("GasTypeEnumeration");
            switch (propertyname)
            {
                case "densitySI":
                    val = GasItems.GetItemValue(Widget.UserValue.ToString(), "DensitySI");
                    break;
                case "densityEnglish":
                    val = GasItems.GetItemValue(Widget.UserValue.ToString(), "DensityEnglish");
                    break;

                case "temperature":
                    val = string.Format("{0:0.00000}", GasItems.GetItemValue(Widget.UserValue.ToString(), "Temperature"));
                    break;

                case "name":
                    val = Widget.CurrentEnumDataValue.Text;
                    return val;

            }

            // Non-name results are written as text with the en-US culture, parsed as a float and
            // returned as text. An unrecognised propertyname leaves val null, which becomes an
            // empty string and makes ToSingle throw.
            return System.Convert.ToSingle(System.Convert.ToString(val, Info), Info).ToString();
        }
        public object GetScreenInfos(string workItemID, string dataItem)
        {
            return _device.Context.GetWidget(workItemID).GetValue(dataItem);

        }
    }
}
