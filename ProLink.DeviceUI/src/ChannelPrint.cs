/*
 * Sets the value to the string "0" on every call, without reading the device.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class ChannelPrint : PrintScreenItemBase 
    {
        public override PrintItem GetPrintableItem()
        {
            base.Value = "0";
            return base.GetPrintableItem();
        }
    }
}
