/*
 * Prints the line only when the OfflineMenuSecurtiy reading is non-zero; printValue is not
 * consulted, so every item of this type follows the same rule.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class OfflineMenuSecurityPrintSetting : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();
            if (Context.Device.ReadValue<int>("OfflineMenuSecurtiy")!=0)
            {
                canPrint = true;
            }
            else
            {
                canPrint = false;
            }
            return canPrint;
        }
    }
}
