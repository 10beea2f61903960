/*
 * Without a temperature sensor every code except "5" and "6" prints; with one, every code except
 * "0" prints. A blank printValue leaves canPrint as it was.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class TemperatureHARTPrintSetting : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();

            if (!string.IsNullOrWhiteSpace(printValue))
            {
                // Code "0" therefore prints only without a sensor, and codes "5" and "6" only with
                // one.
                if ((!Context.Device.IsFeatureEnabled(CapabilityKeys.IsWithTemperatureSensor)) && (printValue != "5") && (printValue != "6"))
                    canPrint = true;
                else if ((Context.Device.IsFeatureEnabled(CapabilityKeys.IsWithTemperatureSensor)) && (printValue != "0"))
                    canPrint = true;
                else
                    canPrint = false;
            }
            return canPrint;
        }
    }
}
