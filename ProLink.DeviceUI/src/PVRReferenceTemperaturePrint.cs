/*
 * Always prints the fixed value 60 for this item, without reading the device.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class PVRReferenceTemperaturePrint : PrintScreenItemBase
    {       
        public override PrintItem GetPrintableItem()
        {
            Value = 60;
            return base.GetPrintableItem();
        }
    }
}
