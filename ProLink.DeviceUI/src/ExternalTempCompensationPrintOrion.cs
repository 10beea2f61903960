/*
 * Shows row 1 if either LineTemparatureSource or TemparatureSource_BaseDen reads 0, and row 2 if
 * either reads 1. Other combinations hide the item. Example: a line source of 0 and a base density
 * source of 1 show both rows.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class ExternalTempCompensationPrintOrion : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();
            int tempLine = base.Context.Device.ReadValue<int>("LineTemparatureSource");
            int temparature = base.Context.Device.ReadValue<int>("TemparatureSource_BaseDen");
            if (!string.IsNullOrWhiteSpace(printValue))
            {
                if ((tempLine == 0 || temparature == 0) && System.Convert.ToUInt16(printValue) == 1)
                {
                    canPrint = true;
                }

                else if (System.Convert.ToUInt16(printValue) == 2 && (tempLine == 1 || temparature == 1))
                {
                    canPrint = true;
                }
                else
                {
                    canPrint = false;
                }
            }
            return canPrint;
        }
    }
}
