/*
 * Shows a line according to device licences and capabilities, keyed by printValue. Codes "1" and
 * "2" print when their licence is present or the device is not HART. Code "3" needs a temperature
 * sensor, and code "4" needs that sensor plus steam process fluid compensation.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class LicenseBasedPrintSetting : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();

            // A null or unknown code falls to default and hides the line, rather than keeping the
            // earlier canPrint.
            switch (printValue)
            {
                case "1"://PC,RRC
                    canPrint = this.Context.Device.IsFeatureEnabled(CapabilityKeys.IsPressureCompensationLicensed) || !Context.Device.IsFeatureEnabled(CapabilityKeys.IsHart) ;
                    break;
                case "2"://ETM,ETL
                    canPrint = this.Context.Device.IsFeatureEnabled(CapabilityKeys.IsElapsedTimeMeterFeatureLicensed) || !Context.Device.IsFeatureEnabled(CapabilityKeys.IsHart);
                    break;
                case "3"://RTC
                    canPrint = this.Context.Device.IsFeatureEnabled(CapabilityKeys.IsWithTemperatureSensor);
                    break;
                case "4"://Process fluid compensation
                    canPrint = this.Context.Device.IsFeatureEnabled(CapabilityKeys.IsWithTemperatureSensor) && this.Context.Device.IsFeatureEnabled(CapabilityKeys.IsProcessFluidCompSteam);
                    break;
                default:
                    canPrint = false;
                    break;
            }
            return canPrint;
        }
    }
}
