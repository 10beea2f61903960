using System;
using NLog;

namespace ProLink.Core
{
    /// <summary>
    /// Formats the reciprocal of the value
    /// </summary>
    public class TubePeriodFormatter : FormatterBase, IValueFormatter
    {
        /// <summary>
        /// This field holds the result of the current call, so input that cannot be parsed
        /// returns empty text.
        /// </summary>
        string formatedValue = string.Empty;

        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructs the TubePeriodFormatter object
        /// </summary>
        public TubePeriodFormatter()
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
                float val;
                if (value != null && float.TryParse(value.ToString(), out val))
                {
                    // Shows the reciprocal; zero gives Infinity, not an exception.
                    val = (1.0f / val);
                    formatedValue = string.Format("{0:g}", val);
                }
            }
            catch (System.Exception ex)
            {
                log.Error("Failed to format the value in TubePeriodFormatter", ex);
                if (value != null) formatedValue = value.ToString();
            }

            return formatedValue;
        }
    }
}
