using System;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class MIDFeaturePrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            // initialize the variable
            object fkc = null;

            Context.Device.Read("FeatureKeyCode", out fkc);

            //check for the value not equal to null
            if (fkc != null)
            {
                // Bit 0 (mask 1) of the feature key code marks this feature. If the read gives
                // null, Value keeps its earlier setting.
                Value = (Convert.ToInt32(fkc) & 1) == 1;
            }

            return base.GetPrintableItem();
        }
    }
}
