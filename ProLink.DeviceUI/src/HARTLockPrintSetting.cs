using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This class is to handle the APMPrint_HartLockPrintSetting value to be printed.
    /// </summary>
    public class HARTLockPrintSetting : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            var value = Context.Device.ReadValue<int>("Lock_UnlockDevice");            
            // Any nonzero lock state collapses to 3, so every locked variant prints the same way.
            if (value != 0)
                Value = 3;   
            else
                Value = value;
            return base.GetPrintableItem();
        }
    }
}
