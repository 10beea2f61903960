namespace ProLink.DeviceUI
{
    using ProLink.Core;

    public class PVRApplicationStatusPrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            // Prints the application as enabled only when both EnableMVDTBR and EnableNOC are true.
            bool enableMVDTBR = base.Context.Device.ReadValue<bool>("EnableMVDTBR") && base.Context.Device.ReadValue<bool>("EnableNOC");
            base.Value = enableMVDTBR;
            return base.GetPrintableItem();
        }
    }
}
