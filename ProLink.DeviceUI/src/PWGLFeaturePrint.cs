using System;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class PWGLFeaturePrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            // initialize the variable
            object fkc = null;

            Context.Device.Read("FeatureKeyCode", out fkc);

            //check for the value not equal to null
            if (fkc != null)
            {
                // Bit 2 (mask 4) of the feature key code marks this feature. If the read gives
                // null, Value keeps its earlier setting.
                Value = (Convert.ToInt32(fkc) & 4) == 4;
            }

            return base.GetPrintableItem();
        }
    }
}
