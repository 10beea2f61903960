/*
 * Returns the value's own text, or empty text for null; formatString is ignored, and an exception
 * from the value's ToString is logged before empty text is returned.
 */
using System;
using NLog;

namespace ProLink.Core
{
    public class GenericFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public GenericFormatter()
        {
        }

        public string Format(object value, string formatString)
        {

            try
            {
                if (value != null)
                    return value.ToString();
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            return string.Empty;
        }
    }
}
