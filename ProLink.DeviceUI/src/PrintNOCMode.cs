/*
 * Prints true when NOCModeState is 2, 3, 6, 7 or 8, and false for every other state, including 0,
 * 1, 4 and 5.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;

    public class PrintNOCMode : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int num = base.Context.Device.ReadValue<int>("NOCModeState");
            if (((num == 8) || ((num == 6) || ((num == 7) || ((num == 2) || (num == 3))))))
            {
                base.Value = true;
            }
            else
            {
                base.Value = false;
            }
            return base.GetPrintableItem();
        }
    }
}
