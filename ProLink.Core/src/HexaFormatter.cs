using NLog;
using System;
using System.Text.RegularExpressions;

namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string.
    /// </summary>
    public class HexaFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public HexaFormatter()
        {

        }

        /// <summary>
        /// Format the input text
        /// </summary>
        /// <param name="value">value to be converted to hexadecimal.</param>
        /// <param name="formatString"></param>
        /// <returns>Formated text</returns>
        public string Format(object value, string formatString)
        {
            try
            {
                // This passes when either the value or the format string is present, so a null
                // value can reach the conversion; ToUInt32 returns 0 for null.
                if (value != null || !string.IsNullOrEmpty(formatString))
                {
                    // These device types show the bare hex digits; all others get a "0x" prefix.
                    if (Context.Device.Identity.DeviceTypeCode == (int)DEVICE_TYPE.Gen8_Core ||
                        Context.Device.Identity.DeviceTypeCode == (int)DEVICE_TYPE.Gen8_MPU7 ||
                        Context.Device.Identity.DeviceTypeCode == (int)DEVICE_TYPE.Gen8_MVD8 ||
                        Context.Device.Identity.DeviceTypeCode == (int)DEVICE_TYPE.G5_Core_RFT9739 ||
                        Context.Device.Identity.DeviceTypeCode == (int)DEVICE_TYPE.Gen8_RFC8)
                      {
                        uint i = Convert.ToUInt32(value);
                        return i.ToString("X");
                    }
                    else
                    {
                        uint i = Convert.ToUInt32(value);
                        string H = i.ToString("X");

                        // Only a 7-digit result is padded, so 0x1234567 shows as 0x01234567, while
                        // shorter results keep their length.
                        if (H.Length == 7)
                        {
                            H = "0" + H;
                        }
                        H = "0x" + H;

                        return H;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            // If the conversion fails just return the value sent.
            if (value == null)
                return "";

            return value.ToString();
        }
    }

    public class HexaDecimalFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        //Format HEX String
        public HexaDecimalFormatter()
        {

        }

        /// <summary>
        /// Format the input text
        /// </summary>
        /// <param name="value">value to be converted to hexadecimal.</param>
        /// <param name="formatString"></param>
        /// <returns>Formated text</returns>
        public string Format(object value, string formatString)
        {
            try
            {
                if (value != null)
                {
                    // The X8 format needs an integer value; a string or a float throws
                    // FormatException, and the catch then returns the text unchanged.
                    string temp = string.Format("{0:X8}", value);
                    // Splits the eight digits into byte pairs, for example 1A2B3C4D gives 1A 2B 3C
                    // 4D.
                    temp = Regex.Replace(temp, "([0-9A-F]{2})([0-9A-F]{2})([0-9A-F]{2})([0-9A-F]{2})", "$1 $2 $3 $4");
                    return temp;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            // If the conversion fails just return the value sent.
            if (value != null)
                return value.ToString();

            return string.Empty;
        }
    }
}
