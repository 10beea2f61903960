/*
 * Shows a blank or whitespace-only value as the localized "EmptyID" text and any other non-null
 * value as its own text, while null gives empty text. An exception, for example from the resource
 * lookup, is logged, and the value's own text is returned instead.
 */
using System;
using NLog;

namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string.
    /// </summary>
    public class OrionProductCodeFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public OrionProductCodeFormatter()
        {

        }
        public string Format(object value, string formatString)
        {
            try
            {
                if (value != null && string.IsNullOrWhiteSpace(value.ToString()))
                {
                    return Context.ResourceProvider.GetString("EmptyID");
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
