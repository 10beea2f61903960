/*
 * Chooses between two gas density at line lines. Code "1" prints only when OutputType is 1 and the
 * NOC phase advisor feature is off, and code "2" prints when OutputType is 2, 4 or 6. An empty
 * printValue leaves canPrint as it was.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class GasDensityAtLinePrintSetting : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();
            int output = Context.Device.ReadValue<int>("OutputType");
            if (!string.IsNullOrEmpty(printValue))
            {
                if (output == 1 && !Context.Device.IsFeatureEnabled(CapabilityKeys.IsNOCPhaseAdvisorFeature) && printValue == "1")
                        canPrint = true;
                else if (printValue == "2" && (output == 2 || output == 4 || output == 6))
                        canPrint = true;
                else
                        canPrint = false;
            }            
            return canPrint;
        }
    }
}
