/*
 * Calls the base GetlistPrintableItem, then sets canPrint to true when the numeric printValue
 * equals the EnhancedDensityMode reading. It never sets canPrint to false here, so a mismatch
 * returns whatever canPrint already held.
 */
using ProLink.Core;
using System;

namespace ProLink.DeviceUI
{
    public class CMDecimalsPrintContainterType : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();

            int cmDecimals = base.Context.Device.ReadValue<int>("EnhancedDensityMode");
            if (!string.IsNullOrWhiteSpace(printValue) && Convert.ToUInt16(printValue) == cmDecimals)
            {
                canPrint = true;
            }

                return canPrint;
        }
    }
}
