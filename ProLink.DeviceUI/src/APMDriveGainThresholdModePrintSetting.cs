/*
 * Shows one of two drive-gain threshold lines: code "1" when the DriveGainThreshold reading is 0,
 * and code "2" when it is 1. Either is shown only for output types 1 through 5 or when wet gas
 * measurement is enabled.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class APMDriveGainThresholdModePrintSetting : PrintScreenItemBase
    {      
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();
            int gainthreshold = Context.Device.ReadValue<int>("DriveGainThreshold");
            int outputType = Context.Device.ReadValue<int>("OutputType");
            // Outside these output types the line is hidden even when printValue is empty; inside
            // them an empty printValue leaves canPrint unchanged.
            if (((outputType == 1) || (outputType == 2) || (outputType == 3) || (outputType == 4) || (outputType == 5) || (Context.Device.IsFeatureEnabled(CapabilityKeys.IsWetGasMeasurement))))
            {
                if (!string.IsNullOrEmpty(printValue))
                {
                    if (gainthreshold == 1 && printValue == "2")
                        canPrint = true;
                    else if (gainthreshold == 0 && printValue == "1")
                        canPrint = true;
                    else
                        canPrint = false;
                }
            }
            else
            {
                canPrint = false;
            }

            return canPrint;
        }
    }
}
