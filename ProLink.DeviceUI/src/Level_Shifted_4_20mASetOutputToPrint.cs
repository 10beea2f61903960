/*
 * Reads PrimaryMaOutputFaultSetting, converts it with Convert_To_4_20 and prints the result as
 * text with six decimals. Example: a converted result of 4 prints as "4.000000".
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class Level_Shifted_4_20mASetOutputToPrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            ConvertValue4_12_20 convertvalue = new ConvertValue4_12_20();
            double num = base.Context.Device.ReadValue<double>("PrimaryMaOutputFaultSetting");
            string str = string.Format("{0:0.000000}", convertvalue.Convert_To_4_20(num));
            base.Value = str;
            return base.GetPrintableItem();
        }
    }
}
