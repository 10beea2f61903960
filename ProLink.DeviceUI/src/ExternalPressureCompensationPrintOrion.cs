/*
 * Shows row 1 when PressureSource is 1 or 2, and row 2 when it is 0. The reading is compared in
 * its string form, so integer 1 matches "1". Other rows or sources hide the item, and an empty
 * printValue leaves canPrint unchanged.
 */
using ProLink.Core;
using System;

namespace ProLink.DeviceUI
{
    public class ExternalPressureCompensationPrintOrion : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();
            string strpressure = Convert.ToString(base.Context.Device.ReadValue<int>("PressureSource"));

            if (!string.IsNullOrWhiteSpace(printValue))
            {
                if (Convert.ToUInt16(printValue) == 1 && (strpressure == "1" || strpressure == "2"))
                {
                    canPrint = true;
                }

                else if (Convert.ToUInt16(printValue) == 2 && strpressure == "0")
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
