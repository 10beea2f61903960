/*
 * Prints whether the API feature is on, read from the HART-specific tag on HART devices and from
 * UserEnableAPI otherwise.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class PrintFeatureAPI : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            base.GetlistPrintableItem();

            // The HART capability only picks which boolean tag holds the setting; either way Value
            // holds a bool.
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsHart))
            {
                var API_Config = Context.Device.ReadValue<bool>("PetroleumMeasurementFeature_Hart");
                Value = API_Config;
            }
            else
            {
                var API_Config = Context.Device.ReadValue<bool>("UserEnableAPI");
                Value = API_Config;
            }
            return base.GetPrintableItem();
        }
    }
}
