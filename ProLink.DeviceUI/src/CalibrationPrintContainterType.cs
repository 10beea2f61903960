/*
 * Shows the item whenever ViscosityCalibratedRange1 is 5, 9, 10, 11 or 13. Otherwise it treats
 * printValue as a bit mask and sets canPrint to true when the mask shares a set bit with the
 * reading.
 */
using ProLink.Core;
using System;

namespace ProLink.DeviceUI
{
    public class CalibrationPrintContainterType : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();

            int ViscosityCalibratedRange1 = base.Context.Device.ReadValue<int>("ViscosityCalibratedRange1");
            switch (ViscosityCalibratedRange1)
            {
                case 5:
                case 9:
                case 10:
                case 11:
                case 13:
                    {
                        return true;
                    }

            }

            // For print value having single value
            if (!string.IsNullOrWhiteSpace(printValue) && ((ViscosityCalibratedRange1 & Convert.ToUInt16(printValue)) > 0))
            {
                // Example: a reading of 6 with printValue "4" gives 6 & 4 = 4, so canPrint becomes
                // true. With printValue "8" the result is 0 and canPrint is left unchanged.
                canPrint = true;
            }

            return canPrint;
        }

    }
}
