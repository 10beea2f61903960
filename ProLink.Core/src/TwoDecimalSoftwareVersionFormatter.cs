/*
 * Shows a software version as the value divided by 10 with one decimal and a trailing literal "x",
 * so 23 gives "2.3x". Null gives empty text; blank text is returned unchanged, and text that is
 * not a number is logged and returned as is.
 */
using System;
using NLog;


namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string.
    /// </summary>
    public class TwoDecimalSoftwareVersionFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public TwoDecimalSoftwareVersionFormatter()
        {

        }
        public string Format(object value, string formatString)
        {
            try
            {
                if ((value != null) && (!string.IsNullOrWhiteSpace(value.ToString())))
                {
                    // The x in the custom format is not a format symbol, so it is copied into the
                    // output.
                    return string.Format("{0:0.0x}", (Convert.ToDouble(value) / 10));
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
