/*
 * Shows a version number divided by 10 with one decimal, adding a literal "x" after it when the
 * device reports the "IsHart" feature. Null gives empty text; blank text is returned unchanged,
 * and text that is not a number is logged and returned as is.
 */
using System;
using NLog;

namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string.
    /// </summary>
    public class TwoDecimalVersionFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public TwoDecimalVersionFormatter()
        {

        }
        public string Format(object value, string formatString)
        {
            try
            {
                if (value != null && !string.IsNullOrWhiteSpace(value.ToString()))
                {
                    //Comes in as a 2 digit value, eg: value = 20; value/10 = 2.0
                    if (Context.Device.IsFeatureEnabled("IsHart"))
                    {
                        // With IsHart, a value of 20 shows as "2.0x" and 25 as "2.5x"; without it
                        // they show as "2.0" and "2.5".
                        return string.Format("{0:0.0x}", (Convert.ToDouble(value) / 10));
                    }
                    else
                    {
                        return string.Format("{0:0.0}", (Convert.ToDouble(value) / 10));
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
}
