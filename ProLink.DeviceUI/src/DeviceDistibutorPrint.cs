/*
 * Sets the value to a fixed localized resource string and does not read the device.
 */
using System.Text;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class DeviceDistibutorPrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            base.Value = base.Context.ResourceProvider.GetString("ZenbelioInc");

            return base.GetPrintableItem();
        }
    }
}
