/*
 * Turns a device value into date text. A DateTime keeps only its date; any other value is read as
 * a count of seconds added to a base date that depends on the device type code, then laid out with
 * the caller's composite format string. A zero count gives "None", an empty format string gives
 * empty text, and an exception is logged before the value's own text is returned.
 */
using NLog;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to date string.
    /// </summary>
    public class DateFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public DateFormatter()
        {

        }

        /// <summary>
        /// Format the input text
        /// </summary>
        /// <param name="value">value to be formated.</param>
        /// <param name="formatString">format string to be applied.</param>
        /// <returns>Formated text</returns>
        public string Format(object value, string formatString)
        {
            try
            {
                string strFinalDate;
                // The default ToString prints the date with a midnight time in the current
                // culture's layout.
                if (value is DateTime)
                {
                    DateTime dt = Convert.ToDateTime(value);
                    DateTime lt = dt.Date;
                    strFinalDate = lt.ToString();
                }
                else
                {
                    // Text that is not a number throws here and ends in the catch block.
                    TimeSpan dtPart = TimeSpan.FromSeconds(Convert.ToDouble(value));
                    int v = 0;
                    int.TryParse(value.ToString(), out v);
                    // v also stays 0 when int.TryParse rejects the text, so a fractional count
                    // such as 12.5 shows "None" too.
                    if (v == 0)
                    {
                        strFinalDate = "None";
                    }
                    else if(Context.Device.Identity.DeviceTypeCode == (int)DEVICE_TYPE.G5_Core_RFT9739 || Context.Device.Identity.DeviceTypeCode == (int)DEVICE_TYPE.Gen8_Core ||
                            Context.Device.Identity.DeviceTypeCode == (int)DEVICE_TYPE.Gen8_MVD8 || Context.Device.Identity.DeviceTypeCode == (int)DEVICE_TYPE.Gen8_MPU7 ||
                            Context.Device.Identity.DeviceTypeCode == (int)DEVICE_TYPE.Gen8_RFC8)
                    {
                        // For these device types, 86400 seconds gives the day after this base
                        // date.
                        DateTime tempDt = new DateTime(1970, 1, 1);
                        DateTime TempDate = tempDt + dtPart;
                        if (string.IsNullOrEmpty(formatString))
                        {
                            strFinalDate = string.Empty;
                        }
                        else
                        {
                            // formatString needs a placeholder such as {0:d}; text without one is
                            // returned unchanged.
                            strFinalDate = string.Format(formatString, TempDate);
                        }
                    }
                    else
                    {
                        // All other device types count from this later base date.
                        DateTime tempDt = new DateTime(1996, 1, 1);
                        DateTime TempDate = tempDt + dtPart;
                        if (string.IsNullOrEmpty(formatString))
                        {
                            strFinalDate = string.Empty;
                        }
                        else
                        {
                            strFinalDate = string.Format(formatString, TempDate);
                        }
                    }
                }
                return strFinalDate;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
                return value.ToString();
            }
        }
    }
}
