using NLog;
using System;
namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string in milli units
    /// </summary>
    public class MilliConverter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public MilliConverter()
        {

        }

        /// <summary>
        /// Format the input text
        /// </summary>
        /// <param name="value">value to be formated.</param>
        /// <param name="formatString"></param>
        /// <returns>Formated text</returns>
        public string Format(object value, string formatString)
        {
            try
            {

                float val;
                // A null value throws here; the catch then skips the fallback, which needs a
                // non-null value, and null is returned.
                if (float.TryParse(value.ToString(), out val))
                {
                    // Units become milli-units, for example 0.0125 gives 12.5 before formatting.
                    val *= 1000;
                    return string.Format("{0:" + formatString + "}", val);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            double fallback;
            if (value != null && !string.IsNullOrWhiteSpace( value.ToString()) && double.TryParse(value.ToString(), out fallback))
            {
                // The fallback uses five decimals but does not apply the factor of 1000.
                return string.Format("{0:0.00000}", fallback);
            }
        
            return null;
        }
    }
}
