/*
 * Prints 1 when MarineBunkering is enabled, WorldAreaCode reads 1, and either
 * DIAStartStopAllTotalization is 0x62 with discrete input 1 active or 0x63 with input 2 active.
 * Every other case prints 0. All four readings are taken before the feature check.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;

    public class ValveswitchPrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            int num = 0;
            int num2 = 1;
            int num3 = 1;
            int num4 = 0x62;
            int num5 = 0x63;
            int num6 = base.Context.Device.ReadValue<int>("WorldAreaCode");
            int num7 = base.Context.Device.ReadValue<int>("DIAStartStopAllTotalization");
            bool userInput1Pin5 = base.Context.Device.ReadValue<bool>("0_DiscreteInput1Status");
            bool userInput2Pin7 = base.Context.Device.ReadValue<bool>("1_DiscreteInput2Status");
            if (base.Context.Device.IsFeatureEnabled("MarineBunkering") && (num6 == num3))
            {
                // Each setting is paired with one input. Example: a setting of 0x63 with input 1
                // active and input 2 inactive prints 0.
                if ((((num7 == num4) && (userInput1Pin5 == true)) || ((num7 == num5) && (userInput2Pin7 == true))))
                {
                    base.Value = num2;
                }
                else
                {
                    base.Value = num;
                }
            }
            else
            {
                base.Value = num;
            }
            return base.GetPrintableItem();
        }
    }
}
