using System;
using NLog;

namespace ProLink.Core
{
    /// <summary>
    /// Formats the time with unit
    /// </summary>
    public class SensorFailureTimeoutFormatter : FormatterBase, IValueFormatter
    {
        /// <summary>
        /// This field holds the result of the current call, so input that cannot be parsed
        /// returns empty text.
        /// </summary>
        string formatedValue = string.Empty;

        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructs the SensorFailureTimeoutFormatter object
        /// </summary>
        public SensorFailureTimeoutFormatter()
        {
        }
        /// <summary>
        /// Formats the string
        /// </summary>
        /// <param name="value">Value to be formated</param>
        /// <param name="formatString"></param>
        /// <returns>Formated text</returns>
        public string Format(object value, string formatString)
        {
            formatedValue = string.Empty;
            try
            {
                double val;
                if (value != null && double.TryParse(value.ToString(), out val))
                {
                    // Each count is a sixteenth of a second and the result is shown as whole
                    // seconds, for example 40 gives 3 (2.5 rounds to even).
                    val *= 0.0625; //value in 1/16 s
                    formatedValue = string.Format("{0:0}", val);
                }
            }
            catch (System.Exception ex)
            {
                log.Error("Failed to format the value in SensorFailureTimeoutFormatter", ex);
                if (value != null) formatedValue = value.ToString();
            }

            return formatedValue;
        }
    }
}
