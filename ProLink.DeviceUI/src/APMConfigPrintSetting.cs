/*
 * Decides whether one configuration line is shown on the printout. It matches the item's
 * printValue code against the device's OutputType reading, and for codes 4 and 5 also against the
 * shrinkage factor calculation switch. Each code allows its own set of output types, and any
 * unlisted code hides the line.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class APMConfigPrintSetting : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();
            int output = this.Context.Device.ReadValue<int>("OutputType");
            // Convert.ToBoolean on the int reading gives true for any non-zero value, so only 0
            // counts as off.
            bool isSCFG = System.Convert.ToBoolean(this.Context.Device.ReadValue<int>("ShrinkageFactorCalculation_On"));
            
            // With a null or blank printValue no branch runs, and canPrint is returned as it
            // already stood.
            if (!string.IsNullOrWhiteSpace(printValue))
            {              
                // Code 1 excludes Liquid_IP_1980, Wet_Gas and output type 5, while codes 3, 9, 6
                // and 7 exclude only the first two.
                if(printValue == "1")
                    canPrint = (output != (int)OutputType.Liquid_IP_1980 && output != 5 && output != (int)OutputType.Wet_Gas );
                else if (printValue == "2" || printValue == "8")
                    canPrint = (output == (int)OutputType.Liquid_ASTM_2540 || output == (int)OutputType.Gas_and_CPL_with_Backward_Legacy_API) ;
                else if (printValue == "3" || printValue == "9")
                    canPrint = (output != (int)OutputType.Liquid_IP_1980 && output != (int)OutputType.Wet_Gas);

                else if (printValue == "4" || printValue == "5")
                    canPrint = ((output == (int)OutputType.Liquid_ASTM_2540 || output == (int)OutputType.Gas_and_CPL_with_Backward_Legacy_API || output == (int)OutputType.Wet_Gas) && isSCFG);
                else if (printValue == "6" || printValue == "7")
                    canPrint = (output != (int)OutputType.Liquid_IP_1980 && output != (int)OutputType.Wet_Gas);
                else if (printValue == "10")
                    canPrint = (output != (int)OutputType.Liquid_IP_1980);
                else
                    canPrint = false;
            }          
            return canPrint;
        }
    }
}
