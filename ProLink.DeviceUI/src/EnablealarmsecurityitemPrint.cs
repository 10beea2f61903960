/*
 * Hides the item only when printValue is 2 and OfflineMenuSecurtiy reads 0. Every other numeric
 * printValue shows it.
 */
using ProLink.Core;
using System;

namespace ProLink.DeviceUI
{
    public class EnablealarmsecurityitemPrint : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();
            int method = base.Context.Device.ReadValue<int>("OfflineMenuSecurtiy");

            // An empty printValue leaves canPrint as it stood after the base call.
            if (!string.IsNullOrWhiteSpace(printValue))
            {
                // Example: a method of 0 with printValue "1" shows the item, and a method of 0
                // with "2" hides it. A method of 1 with "2" falls to the else branch and shows it.
                if (method == 0 && Convert.ToUInt16(printValue) == 1)
                {
                    canPrint = true;
                }
                else if (Convert.ToUInt16(printValue) == 2 && method == 0)
                {
                    canPrint = false;
                }
                else
                {
                    canPrint = true;
                }
            }

            return canPrint;


        }
    }
}
