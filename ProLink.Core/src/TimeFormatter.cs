using NLog;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Formats the time of day
    /// </summary>
    public class TimeFormatter : FormatterBase, IValueFormatter
    {
        string formatedValue = string.Empty;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructs the TimeFormatter object
        /// </summary>
        public TimeFormatter()
        {
        }
        /// <summary>
        /// Formats the string
        /// </summary>
        /// <param name="value">Value to be formated</param>
        /// <param name="formatString">format string</param>
        /// <returns>Formated text</returns>
        public string Format(object value, string formatString)
        {
            formatedValue = string.Empty;
            if (value != null)
            {
                try
                {
                    // Strings and DateTime values convert; numbers throw, and empty text is
                    // returned.
                    formatedValue = Convert.ToDateTime(value).ToLongTimeString();
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }

            return formatedValue;
        }
    }
}
