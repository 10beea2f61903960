/*
 * Shows row 1 when LineTemparatureSource is 0 and row 2 when it is 1, and hides the item for other
 * combinations. An empty printValue leaves canPrint as set after the base call.
 */
using ProLink.Core;
using System;

namespace ProLink.DeviceUI
{
    public class RefViscosityTempSourcePrintOrion : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();
            int temparature = base.Context.Device.ReadValue<int>("LineTemparatureSource");
            if (!string.IsNullOrWhiteSpace(printValue))
            {
                if (temparature == 0 && Convert.ToUInt16(printValue) == 1)
                {
                    canPrint = true;
                }

                else if (Convert.ToUInt16(printValue) == 2 && temparature == 1)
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
