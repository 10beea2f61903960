/*
 * Turns a numeric value into text: it is parsed as a float, rounded to five decimals and laid out
 * with the caller's format string, or with "0.00000" when that is null or blank. Values whose
 * default float text is in exponent form get three-decimal exponent text instead, except those
 * from 0.00001 to 0.00009. Unparsable text comes back unchanged, null gives null, and an exception
 * is logged before the raw text is returned.
 */
using NLog;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string.
    /// </summary>
    public class ThreeDecimalExponentialFloatFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public ThreeDecimalExponentialFloatFormatter()
        {

        }

        /// <summary>
        /// Format the input text
        /// </summary>
        /// <param name="value">value to be formated.</param>
        /// <param name="formatString"></param>
        /// <returns>Formated text</returns>
        public virtual string Format(object value, string formatString)
        {
            try
            {
                if (value != null)
                {
                    // If a non-blank format string is given but parsing fails, control falls
                    // through to the fixed-layout block below, which returns the raw text.
                    if (formatString != null && !string.IsNullOrWhiteSpace(formatString.ToString()))
                    {
                        string retValue = string.Empty;
                        float fv;
                        if (float.TryParse(value.ToString(), out fv))
                        {
                            // float.ToString uses E form under 0.0001, so 0.00005 prints "5E-05"
                            // and enters this branch.
                            if (fv.ToString().Contains("e") || fv.ToString().Contains("E"))
                            {
                                if (fv >= 0.00001f && fv <= 0.00009f)
                                {
                                    return string.Format("{0:" + formatString.ToString() + "}", Math.Round(Convert.ToDouble(fv), 5));
                                }
                                else
                                {
                                    // For example, 0.0000015 becomes "1.500e-006".
                                    retValue = fv.ToString("e3");
                                }
                            }
                            else
                            {
                                // 2.345678 with "0.00" is rounded to 2.34568 first and prints
                                // "2.35".
                                retValue = string.Format("{0:" + formatString.ToString() + "}", Math.Round(Convert.ToDouble(fv), 5));
                            }

                            return retValue;
                        }
                    }
                    if (value != null)
                    {
                        float fv;
                        if (float.TryParse(value.ToString(), out fv))
                        {
                            if (fv.ToString().Contains("e") || fv.ToString().Contains("E"))
                            {
                                if (fv >= 0.00001f && fv <= 0.00009f)
                                {
                                    return string.Format("{0:0.00000}", Math.Round(Convert.ToDouble(fv), 5));
                                }
                                else
                                {
                                    return fv.ToString("e3");
                                }
                            }
                            else
                            {
                                // This branch rounds the original value converted to double rather
                                // than the parsed float, so a string keeps digits a float would
                                // lose.
                                return string.Format("{0:0.00000}", Math.Round(Convert.ToDouble(value), 5));
                            }
                        }
                        else
                        {
                            return value.ToString();
                        }
                    }
                }
                // Reached only for a null value.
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
