/*
 * Shows a software revision as the value divided by 100 with two decimals, so 305 gives "3.05".
 * Null gives empty text; blank or non-numeric text is returned unchanged, the latter after the
 * conversion error is logged.
 */
using System;
using NLog;

namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string.
    /// </summary>
    public class TwoDecimalSoftwareRevisionFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public TwoDecimalSoftwareRevisionFormatter()
        {

        }
        public string Format(object value, string formatString)
        {
            try
            {
                if ((value != null) && (!string.IsNullOrWhiteSpace(value.ToString())))
                {
                    // The format rounds to two places, so 1234 gives "12.34" and 5 gives "0.05".
                    return string.Format("{0:0.00}", (Convert.ToDouble(value) / 100));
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
