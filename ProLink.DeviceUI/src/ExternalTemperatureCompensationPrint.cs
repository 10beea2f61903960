/*
 * Shows row 1 when TemparatureSource is 0 and row 2 when it is 1, comparing the reading in its
 * string form. Other rows or sources hide the item. An empty printValue leaves canPrint as the
 * base call left it.
 */
using ProLink.Core;
using System;

namespace ProLink.DeviceUI
{
    public class ExternalTemperatureCompensationPrint : PrintScreenItemBase
    {
        #region Methods
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();

            string strtemparature = Convert.ToString(base.Context.Device.ReadValue<int>("TemparatureSource"));
            if (!string.IsNullOrWhiteSpace(printValue))
            {
                if (strtemparature == "0" && Convert.ToUInt16(printValue) == 1)
                {
                    canPrint = true;
                }

                else if (Convert.ToUInt16(printValue) == 2 && strtemparature == "1")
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
        #endregion
    }
}
