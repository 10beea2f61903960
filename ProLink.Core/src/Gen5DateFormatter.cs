using NLog;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Formats the date with generic unit
    /// </summary>
    public class Gen5DateFormatter : FormatterBase, IValueFormatter
    {
        string formatedValue = string.Empty;

        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructs the Gen5DateFormatter object
        /// </summary>
        public Gen5DateFormatter()
        {
        }
        /// <summary>
        /// Formats the string
        /// </summary>
        /// <param name="value">Value to be formated</param>
        /// <param name="formatString">Specified format string</param>
        /// <returns>Formated text</returns>
        public string Format(object value, string formatString)
        {
            formatedValue = string.Empty;
            if (value != null)
            {
                try
                {
                    // The short date depends on the current culture; numbers throw, and
                    // empty text is returned.
                    formatedValue = Convert.ToDateTime(value).ToShortDateString();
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
