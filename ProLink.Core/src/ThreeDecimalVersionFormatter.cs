/*
 * Shows a revision number as text with two decimals. The value is divided by 100 for a live device
 * and by 10 when the device reports the "IsSimulation" or "IsOffline" feature. Null gives empty
 * text; blank text and text that is not a number come back unchanged.
 */
using System;
using NLog;

namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string.
    /// </summary>
    public class ThreeDecimalVersionFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public ThreeDecimalVersionFormatter()
        {

        }
        public string Format(object value, string formatString)
        {
            try
            {
                if (value != null && !string.IsNullOrWhiteSpace(value.ToString()))
                {
                    //Comes in as a 3 digit value, eg: value = 200; value/100 = 2.00 
                    if (Context.Device.IsFeatureEnabled("IsSimulation") || Context.Device.IsFeatureEnabled("IsOffline"))
                    {
                        // In simulation or offline, 20 gives "2.00", while a live device reading
                        // 200 also gives "2.00".
                        return string.Format("{0:0.00}", (Convert.ToDouble(value) / 10));
                    }
                    else
                    {
                        return string.Format("{0:0.00}", (Convert.ToDouble(value) / 100));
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
