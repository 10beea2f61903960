using System;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This is the class that is to printed for Advance Diagnostic Blcok Feature, Static Mixed Density or Adjustable Density
    /// intereplating the logic written in Zenbelio IIISF.
    /// </summary>
    public class AdvancedDiagnosticBlockFeaturePrint : PrintScreenItemBase
    {
        /// <summary>
        /// Method to get printable iteam
        /// </summary>
        /// <returns>Printable Item</returns>
        public override PrintItem GetPrintableItem()
        {

            // Stays false when the read returns null, so a missing feature key prints the item as
            // disabled.
            object objFeatureKeyCode = null;

            base.Context.Device.Read("FeatureKeyCode", out objFeatureKeyCode);
            if (objFeatureKeyCode != null)
            {
                // Only bit 0x200 of the feature key code is tested; e.g. a code of 0x0201 gives
                // true and 0x0001 gives false.
                Value = (Convert.ToInt32(objFeatureKeyCode) & 0x200) == 0x200;
            }
            return base.GetPrintableItem();
        }
    }
}
