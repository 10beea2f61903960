/*
 * Turns a numeric value into text rounded to five decimals, laid out with the caller's format
 * string or with "0.00000" when that is null or blank. The value is parsed as a float to choose
 * the layout, but the printed number is the original value converted to double. MicroSecConverter
 * passes in a value multiplied by 1000000, and MinimumMassFlowFormatter passes one divided by 4
 * with "0.00000". Unparsable text comes back unchanged, null gives null, and an exception is
 * logged before the raw text is returned.
 */
using NLog;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string.
    /// </summary>
    public class FloatFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public FloatFormatter()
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
                    float fv;
                    if (float.TryParse(value.ToString(), out fv))
                    {
                        if (formatString != null && !string.IsNullOrWhiteSpace(formatString.ToString()))
                        {
                            string retValue = string.Empty;
                            // float.ToString uses E form for values under 0.0001, so 0.00005
                            // prints "5E-05"; values from 0.00001 to 0.00009 still get the fixed
                            // layout.
                            if (fv.ToString().Contains("e") || fv.ToString().Contains("E"))
                            {
                                if (fv >= 0.00001f && fv <= 0.00009f)
                                {
                                    return string.Format("{0:" + formatString.ToString() + "}", Math.Round(Convert.ToDouble(value), 5));
                                }
                                else
                                {
                                    // Other exponent-form values, such as 0.0000015 or -0.00005,
                                    // get nine-decimal exponent text.
                                    retValue = fv.ToString("e9");
                                }
                            }
                            else
                            {
                                retValue = string.Format("{0:" + formatString.ToString() + "}", Math.Round(Convert.ToDouble(value), 5));
                            }

                            return retValue;
                        }
                        else
                        {
                            if(fv.ToString().Contains("e") || fv.ToString().Contains("E"))
                            {
                                // On this vendor and device type, blank-format exponent values
                                // below 0.00001, negatives included, print in the fixed layout, so
                                // 0.000001 gives "0.00000" instead of exponent text.
                                if (fv < 0.00001f && Context.Device.Identity.VendorCode == (int)VENDOR.VELLEDEX && Context.Device.Identity.DeviceTypeCode == (int)DEVICE_TYPE.G5_ProLink_III_RFT9739)
                                {
                                    return string.Format("{0:0.00000}", Math.Round(Convert.ToDouble(value), 5));
                                }

                                if (fv >= 0.00001f && fv <= 0.00009f)
                                {
                                    return string.Format("{0:0.00000}", Math.Round(Convert.ToDouble(value), 5));
                                }
                                return fv.ToString("e9");
                            }

                            return string.Format("{0:0.00000}", Math.Round(Convert.ToDouble(value), 5));
                        }
                    }
                    // Text that float.TryParse rejects is returned unchanged.
                    return value.ToString();
                }

                return null;
            }
            catch (Exception ex)
            {
                log.Error("Error while formatting text", ex);
            }

            // If the conversion fails just return the value sent.
            if (value == null)
                return null;

            return value.ToString();
        }
    }
}
