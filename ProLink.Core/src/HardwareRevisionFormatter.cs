/*
 * Holds two revision formatters. One shows a zero revision as the localized "NotAvailable" text
 * and any other value as it stands; the other pulls a five-bit field out of a 16-bit word. Both
 * return empty text for null and, after logging an exception, the value's own text.
 */
using System;
using NLog;

namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string.
    /// </summary>
    public class HardwareRevisionFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public HardwareRevisionFormatter()
        {
        }

        public string Format(object value, string formatString)
        {
            try
            {
                    if (value != null)
                    {
                        // The test compares text, so only a value whose text is exactly "0"
                        // counts; "00" or " 0" is shown as is.
                        if (value.ToString() == "0")
                        {
                            return Context.ResourceProvider.GetString("NotAvailable");
                        }
                        else
                        {
                            return value.ToString();
                        }
                    }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            if (value != null)
                return value.ToString();

            return string.Empty;
        }
    }

    public class RF_HardwareRevisionFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public RF_HardwareRevisionFormatter()
        {

        }
        public string Format(object value, string formatString)
        {
            try
            {
                if (value != null)
                {
                    // Shifting right by 3 and masking with 0x1F keeps bits 3 to 7; for example 168
                    // (binary 10101000) gives 21. Values outside the Int16 range throw, so the raw
                    // text is returned.
                    UInt32 temp = ((uint)(Convert.ToInt16(value) >> 3) & 0x001F);
                    return temp.ToString();
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            if (value != null)
                return value.ToString();

            return string.Empty;
        }
    }
}
