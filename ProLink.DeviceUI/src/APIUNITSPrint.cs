/*
 * Reads API2540CTLTableType from the device, turns it into an integer and maps groups of table
 * codes onto one of three fixed numeric Values, or -1 for any other code. The base class then
 * builds the print item from that Value.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using System;

    public class APIUNITSPrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            object tableType;
            // A missing reading leaves tableType null, which is turned into -1 so the switch leaves
            // Value untouched.
            base.Context.Device.Read("API2540CTLTableType", out tableType);
            if (tableType == null)
            {
                tableType = -1;
            }
            int num = 0;
            // Parses the reading's string form first; if parsing fails, Convert.ToInt32 is tried
            // on the raw object, which throws for values it cannot convert. Example: a reading of
            // "17" parses to 17, which is 0x11 and falls in the first group.
            num = int.TryParse(Convert.ToString(tableType), out num) ? num : Convert.ToInt32(tableType);
            switch (num)
            {
                // A reading of -1 and a missing reading both end here, so Value keeps what it held
                // before this call.
                case -1:
                    break;

                case 0x11:
                case 0x12:
                case 0x13:
                case 0x24:
                    base.Value = 0x68;
                    break;

                case 0x31:
                case 50:
                case 0x33:
                case 0x35:
                case 0x44:
                case 0x45:
                    base.Value = 90;
                    break;

                case 0x51:
                case 0x52:
                case 0x53:
                case 0x55:
                case 100:
                case 0x71:
                case 0x72:
                case 0x73:
                case 0x75:
                case 0x81:
                case 130:
                case 0x83:
                case 0x85:
                    base.Value = 0x5c;
                    break;

                // Any code not listed above, including 0, sets Value to -1.
                default:
                    base.Value = -1;
                    break;
            }
            return base.GetPrintableItem();
        }
    }
}
