namespace ProLink.DeviceUI
{
    using ProLink.Core;

    public class PVRApplicationStatusPrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            // Prints the raw EnableMVDTBR flag as a boolean.
            bool enableMVDTBR = base.Context.Device.ReadValue<bool>("EnableMVDTBR");
            base.Value = enableMVDTBR;
            return base.GetPrintableItem();
        }
    }
}
