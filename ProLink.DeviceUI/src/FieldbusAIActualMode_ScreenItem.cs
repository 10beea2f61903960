using System;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This class is to handle FieldbusAIActualMode1 value to be printed.
    /// </summary>
    public class FieldbusAIActualMode_ScreenItem : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            var value = Context.Device.ReadValue<ushort>("FieldbusAIActualMode1");
            // Convert.ToInt16 with base 16 reads the string as hex, so "08" becomes 8, and hex
            // letters such as "0a" become 10.
            int revisedValue = Convert.ToInt16(ConvertValue(value), 16);
            Value = revisedValue;  
            return base.GetPrintableItem();
        }

        /// <summary>
        /// Returns the high byte of a 16-bit value as hex digits. For example, 0x0801 gives "801",
        /// is padded to "0801", and returns "08". Only one zero is added, so values below 0x100
        /// come out wrong.
        /// </summary>
        public string ConvertValue(int name)
        {
            string value = name.ToString("x");
            if (value.Length != 4)
            {
                value = "0" + value;
            }
            return value.Substring(0, 2);
        }
    }
}
