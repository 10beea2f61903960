/*
 * Shows any number that parses as a float in scientific notation with six decimals. Other values
 * get five-decimal fixed text, or their own text when conversion throws, and a null value yields
 * null.
 */
using System;
using NLog;

namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string.
    /// </summary>
    public class SixPrecisionFloatFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public SixPrecisionFloatFormatter()
        {
        }

        public virtual string Format(object value, string formatString)
        {
            try
            {
                if (value != null)
                {
                    float fv;
                    if (float.TryParse(value.ToString(), out fv))
                    {
                        // Any parsable value is always shown in scientific notation with six
                        // decimals, for example 1234.5 gives 1.234500E+03.
                        return string.Format("{0:0.000000E+00}", fv);
                    }
                    else
                    {
                        return string.Format("{0:0.00000}", Math.Round(Convert.ToDouble(value), 5));
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Error while formatting text", ex);
            }
            if (value != null)
                return value.ToString();

            return null;
        }
    }
}
