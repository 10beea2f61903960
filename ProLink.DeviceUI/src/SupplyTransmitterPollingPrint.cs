/*
 * Row 1 is always shown. Row 2 is shown only when PollingSlot reads 0, and any other row number
 * hides the item. An empty printValue leaves canPrint as the base call left it.
 */
using ProLink.Core;
using System;

namespace ProLink.DeviceUI
{
    public class SupplyTransmitterPollingPrint : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();
            bool pollingsupply = Convert.ToBoolean(base.Context.Device.ReadValue<int>("PollingSlot"));
            if (!string.IsNullOrWhiteSpace(printValue))
            {
                if (Convert.ToUInt16(printValue) == 1)
                {
                    canPrint = true;
                }
                else if (Convert.ToUInt16(printValue) == 2 && pollingsupply == false)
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
