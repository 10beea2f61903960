/*
 * Turns a numeric value into text rounded to five decimals, using the caller's format string when
 * it is not blank and "0.00000" otherwise. Values whose default text is in exponent form become
 * nine-decimal exponent text instead, except those from 0.00001 to 0.00009. Unparsable text comes
 * back unchanged, null gives null, and an exception is logged before the raw text is returned.
 */
using System;
using NLog;

namespace ProLink.Core
{
    public class DoubleFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public DoubleFormatter()
        {
        }

        public virtual string Format(object value, string formatString)
        {
            try
            {
                if (value != null)
                {
                    if ((formatString != null) && (!string.IsNullOrWhiteSpace(formatString.ToString())))
                    {
                        string retValue = string.Empty;

                        double fv;
                        if (double.TryParse(value.ToString(), out fv))
                        {
                            // double.ToString uses E form below 0.0001, so 0.00005 prints "5E-05"
                            // and enters this branch.
                            if (fv.ToString().Contains("e") || fv.ToString().Contains("E"))
                            {
                                if (fv >= 0.00001f && fv <= 0.00009f)
                                {
                                    return string.Format("{0:" + formatString.ToString() + "}", Math.Round(fv, 5));
                                }
                                else
                                {
                                    // Other exponent-form values, such as 9.5E-05 or 1E+15, become
                                    // text like "9.500000000e-005".
                                    retValue = fv.ToString("e9");
                                }
                            }
                            else
                            {
                                // Rounding comes first, so 1.234567 with "0.000000" prints
                                // 1.234570.
                                retValue = string.Format("{0:" + formatString.ToString() + "}", Math.Round(fv, 5));
                            }
                            return retValue;
                        }
                    }
                    // Reached with a blank format string or when parsing failed above; the fixed
                    // layout then applies, and a second failed parse returns the raw text.
                    if (value != null)
                    {
                        double fv;
                        if (double.TryParse(value.ToString(), out fv))
                        {
                            if (fv.ToString().Contains("e") || fv.ToString().Contains("E"))
                            {
                                if (fv >= 0.00001f && fv <= 0.00009f)
                                {
                                    return string.Format("{0:0.00000}", Math.Round(fv, 5));
                                }
                                else
                                {
                                    return fv.ToString("e9");
                                }
                            }
                            else
                            {
                                return string.Format("{0:0.00000}", Math.Round(fv, 5));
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
            if (value == null)
                return null;

            return value.ToString();
        }
    }
}
