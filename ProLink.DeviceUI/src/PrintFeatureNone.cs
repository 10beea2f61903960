/*
 * Prints true only when neither the API nor the concentration measurement feature is on. HART
 * devices are read through their HART-specific tags, and other devices through the UserEnable
 * tags.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class PrintFeatureNone : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            base.GetlistPrintableItem();

            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsHart))
            {
                var API_Config = Context.Device.ReadValue<bool>("PetroleumMeasurementFeature_Hart");
                var CM_Config = Context.Device.ReadValue<bool>("ConcentrationMeasurementFeature_Hart");

                // For example, API off with CM on gives false, and both off gives true.
                Value = !API_Config && !CM_Config;
            }
            else
            {
                var API_Config = Context.Device.ReadValue<bool>("UserEnableAPI");
                var CM_Config = Context.Device.ReadValue<bool>("UserEnableCM");

                Value = !API_Config && !CM_Config;
            }
            return base.GetPrintableItem();
        }
    }
}
