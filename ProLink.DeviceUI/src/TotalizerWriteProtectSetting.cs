using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This class is to handle Totalizer_Reset_WriteProtect value to be printed.
    /// </summary>
    public class TotalizerWriteProtectSetting : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            // The bool is handed to the base class unchanged, which formats it.
            var value = Context.Device.ReadValue<bool>("Totalizer_Reset_WriteProtect");
            Value = value;
            return base.GetPrintableItem();
        }
    }
}
