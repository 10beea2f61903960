/*
 * Decides which PVR action lines print from the transmitter software version, the TBR enable flag
 * and the shrinkage factor calculation flag. Versions up to 395 allow only code 1. Above 395, code
 * 2 always prints and codes 3 to 5 are hidden when TBR is off. With TBR on, code 3 prints when
 * shrinkage is off, and codes 3 to 5 print when it is on.
 */
using System;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This class is to handle the APMPrint_PVRActionPrint value to be printed.
    /// </summary>
    public class PVRActionPrintSetting : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();
            var mmValue = Context.Device.ReadValue<int>("TransmitterSoftwareVersionNumber");
            bool tbr = Context.Device.ReadValue<bool>("EnableMVDTBR");
            bool scf = Context.Device.ReadValue<bool>("ShrinkageFactorCalculation_On");
            ushort printVal = 0;
            if (!string.IsNullOrWhiteSpace(printValue))
            {
                if (!UInt16.TryParse(printValue, out printVal))
                {
                    log.Error("PVRActionPrintSetting :: DynamicPrint() : Failed to TryParse the Print Value");
                    return false;
                }

                // These checks run in sequence rather than as one chain, so a code none of them
                // touches keeps its earlier canPrint. For example, code 1 above version 395, or
                // code 4 with TBR on and shrinkage off.
                if (mmValue > 395)
                {
                    if (printVal == 2)
                        canPrint = true;
                    if (tbr == false)
                    {
                        if (printVal == 3 || printVal == 4 || printVal == 5)
                            canPrint = false;
                    }
                    if (tbr == true && scf == false && printVal == 3)
                        canPrint = true;
                    else if (tbr == true && scf == true && (printVal == 3 || printVal == 4 || printVal == 5))
                        canPrint = true;
                }
                else if (mmValue <= 395)
                {
                    if (printVal == 1)
                        canPrint = true;
                }
                else
                    canPrint = false;

            }
            return canPrint;
        }
    }
}
