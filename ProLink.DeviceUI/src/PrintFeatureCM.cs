/*
 * Prints whether concentration measurement is on, read from the HART-specific tag on HART devices
 * and from UserEnableCM otherwise.
 */
using ProLink.Core;


namespace ProLink.DeviceUI
{
    public class PrintFeatureCM : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            base.GetlistPrintableItem();

            // The HART capability only picks which boolean tag holds the setting; either way Value
            // holds a bool.
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsHart))
            {
                var CM_Config = Context.Device.ReadValue<bool>("ConcentrationMeasurementFeature_Hart");
                Value = CM_Config;
            }
            else
            {
                var CM_Config = Context.Device.ReadValue<bool>("UserEnableCM");
                Value = CM_Config;
            }
            return base.GetPrintableItem();
        }
    }
}
