/*
 * Prints each point linearization correction as a percentage with its sign flipped. The item name,
 * ErrorPercOne to ErrorPercTen, picks the matching PointLinearizationCorrection tag. PrintItem
 * reads that tag as a float and stores the scaled result in Value, and the base GetPrintableItem
 * then runs. Any other name prints 0.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This handler is to handle PointLinearizationCorrection value to be printed.
    /// </summary>
    public class ErrorPercentSetting : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            switch (Name)
            {
                case "ErrorPercOne":
                    {
                        PrintItem("PointLinearizationCorrectionOne");
                    }
                    break;
                case "ErrorPercTwo":
                    {
                        PrintItem("PointLinearizationCorrectionTwo");
                    }
                    break;
                case "ErrorPercThree":
                    {
                        PrintItem("PointLinearizationCorrectionThree");
                    }
                    break;
                case "ErrorPercFour":
                    {
                        PrintItem("PointLinearizationCorrectionFour");
                    }
                    break;
                case "ErrorPercFive":
                    {
                        PrintItem("PointLinearizationCorrectionFive");
                    }
                    break;
                case "ErrorPercSix":
                    {
                        PrintItem("PointLinearizationCorrectionSix");
                    }
                    break;
                case "ErrorPercSeven":
                    {
                        PrintItem("PointLinearizationCorrectionSeven");
                    }
                    break;
                case "ErrorPercEight":
                    {
                        PrintItem("PointLinearizationCorrectionEight");
                    }
                    break;
                case "ErrorPercNine":
                    {
                        PrintItem("PointLinearizationCorrectionNine");
                    }
                    break;
                case "ErrorPercTen":
                    {
                        PrintItem("PointLinearizationCorrectionTen");
                    }
                    break;
                default:
                    {
                        // An unrecognised name sets Value to 0 without reading the device.
                        Value = 0;
                    }
                    break;
            }

            return base.GetPrintableItem();
        }

        /// <summary>
        /// Reads the float correction tag and writes Value, returning nothing; a caller needs the
        /// base GetPrintableItem afterwards to get the entry.
        /// </summary>
        public void PrintItem(string itemName)
        {
            var value = Context.Device.ReadValue<float>(itemName);
            // Multiplying by -100 turns a fraction into a percent and reverses its sign: a reading
            // of 0.0125 becomes -1.25, and -0.002 becomes 0.2.
            this.Value = value * -100;
        }

    }
}
