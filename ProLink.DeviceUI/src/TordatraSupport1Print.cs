/*
 * Prints the MarineBunkering setting stored under TordatraSupport1, defaulting to "0", as a 16-bit
 * integer. A non-numeric setting makes Convert.ToInt16 throw.
 */
using ProLink.Core;
using System;

namespace ProLink.DeviceUI
{
    public class TordatraSupport1Print : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            string value = ProLinkSettings.GetValue("MarineBunkering", "TordatraSupport1", "0");

            base.Value = Convert.ToInt16(value);

            return base.GetPrintableItem();
        }
    }
}
