/*
 * Formats a value as an integer using an optional .NET numeric format string, and falls back to
 * the value's own text when conversion fails.
 */
namespace ProLink.Core
{
    using System;

    using NLog;

    public class IntFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #region Public API Functions

        public string Format(object value, string formatString)
        {
            try
            {
                if (value != null && !string.IsNullOrEmpty(formatString))
                {
                    // Convert.ToInt32 rounds, so 2.7 with "D3" becomes 3, then "007"-style padding
                    // gives "003".
                    return string.Format("{0:" + formatString.ToString() + "}", Convert.ToInt32(value));
                }
                else
                {
                    // With no format, or a null value, the value is written as is; a null becomes
                    // "".
                    return string.Format("{0}", value);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            // Reached after a failed conversion, such as "abc" or an Int32 overflow; the raw text
            // is returned unchanged.
            if (value == null)
            {
                return null;
            }
            else
            {
                return value.ToString();
            }
        }
        #endregion

    }
}
