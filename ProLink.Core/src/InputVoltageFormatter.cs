using NLog;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string.
    /// </summary>
    public class InputVoltageFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public InputVoltageFormatter()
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
            // The raw value is in tenths of a volt, so 125 is shown as 12.5.
            try
            {
                double des = Convert.ToDouble(value) / 10;
                return des.ToString();
            }
            catch (Exception e)
            {
                // A value that cannot be read as a number falls through and is returned as its own
                // text.
                log.Error("Exception Captured", e);
            }

            // If the conversion fails just return the value sent.
            return value.ToString();
        }
    }
}
