/*
 * Sets the printed value to true on every call, without reading the device.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;

    public class MarineBunkerMassTotal : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            base.Value = true;
            return base.GetPrintableItem();
        }
    }
}
