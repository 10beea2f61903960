/*
 * Shows row 1 when TemparatureSourceExt reads 0 and row 2 when it reads 1, and hides every other
 * combination. With an empty printValue, canPrint is left as it was after the base call.
 */
using ProLink.Core;
using System;

namespace ProLink.DeviceUI
{
    public class ExternalTempCompensationPrintHFVMOrion : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();
            int temparature = base.Context.Device.ReadValue<int>("TemparatureSourceExt");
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
