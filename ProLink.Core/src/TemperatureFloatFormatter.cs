using System;
using NLog;

namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string.
    /// </summary>
    public class TemperatureFloatFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public TemperatureFloatFormatter()
        {

        }

        /// <summary>
        /// Format the input text
        /// </summary>
        /// <param name="value">value to be formated.</param>
        /// <param name="formatString">format string to be applied.</param>
        /// <returns>Formated text</returns>
        public virtual string Format(object value, string formatString)
        {
            try
            {
                // An empty format string falls back to five decimals, so the later check for a
                // blank format only ever rejects a whitespace-only one.
                if (string.IsNullOrEmpty(formatString))
                {
                    formatString = "0.00000";
                }

                if (value != null)
                {
                    if (!string.IsNullOrWhiteSpace(formatString.ToString()))
                    {
                        string retValue = string.Empty;
                        float fv;
                        if (float.TryParse(value.ToString(), out fv))
                        {
                            // Both branches format the same way: the value is rounded to three
                            // places and then shown with the format string, for example 21.12345
                            // with "0.00000" gives 21.12300.
                            if (fv.ToString().Contains("e") || fv.ToString().Contains("E"))
                            {
                                return string.Format("{0:" + formatString.ToString() + "}", Math.Round((double)fv, 3));
                            }
                            else
                            {
                                retValue = string.Format("{0:" + formatString.ToString() + "}", Math.Round((double)fv, 3));
                            }

                            return retValue;
                        }
                    }
                }
                // A null value or text that is not a number gives null here, not the original
                // text.
                return null;
            }
            catch (Exception ex)
            {
                log.Error("Error while formatting text", ex);
            }

            // If the conversion fails just return the value sent.
            if (value != null)
                return value.ToString();

            return null;
        }
    }
}
