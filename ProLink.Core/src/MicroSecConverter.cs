using NLog;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string in Micro seconds
    /// </summary>
    public class MicroSecConverter : FloatFormatter, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public MicroSecConverter()
        {

        }

        /// <summary>
        /// Format the input text
        /// </summary>
        /// <param name="value">value to be formated.</param>
        /// <param name="formatString"></param>
        /// <returns>Formated text</returns>
        public override string Format(object value, string formatString)
        {
            string tempValue = string.Empty;
            try
            {
                if (value != null)
                    tempValue = value.ToString();

                float val;
                if (value != null && float.TryParse(value.ToString(), out val))
                {
                    // Seconds become microseconds before the base float formatting, so 0.000025 is
                    // shown as 25.00000.
                    val = val * 1000000;
                    
                    tempValue = base.Format(val, formatString);
                        return tempValue;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            // If the value cannot be parsed, its own text is returned; a null value gives an empty
            // string.
            return tempValue;
        }
    }
}
