/*
 * Shows the item only when DSPBasicCalcUpdateRate equals the HighRes_100HZ or LowRes_2HZ value.
 * Any other rate hides it, overwriting the state left by the base call.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class UpdateRatePrintContainterType : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();

            int updaterate = base.Context.Device.ReadValue<int>("DSPBasicCalcUpdateRate");
            if ((updaterate == (int)BasicCaclUpdateRate.HighRes_100HZ) || (updaterate == (int)BasicCaclUpdateRate.LowRes_2HZ))
                canPrint = true;
            else
                canPrint = false;

            return canPrint;
        }

    }
}
