/*
 * Turns a power-on counter into text. When the device reports the "IsEnhancedCoreConnected" or
 * "Is8XX" feature, the value is seconds split into days, hours, minutes and seconds; otherwise it
 * is doubled and followed by the localized "Hours" text. Null gives empty text, as does
 * non-integer text in the second case, and any exception returns the raw text.
 */
using System;
using NLog;

namespace ProLink.Core
{
    /// <summary>
    /// Formats the time with unit
    /// </summary>
    public class PowerOnTimeFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public PowerOnTimeFormatter()
        {

        }
        public string Format(object value, string formatString)
        {
            string frmttedText = string.Empty;

            try
            {
                if (value != null)
                {
                    if (Context.Device.IsFeatureEnabled("IsEnhancedCoreConnected") || Context.Device.IsFeatureEnabled("Is8XX"))
                    {
                        Int64 seconds = Convert.ToInt64(value);
                        // Example: 90061 seconds gives 1 day, 1 hour, 1 minute and 1 second, shown
                        // as 01d:01h:01m:01s.
                        Int32 sec = Convert.ToInt32(seconds % 60);
                        Int32 min = Convert.ToInt32(seconds / 60);
                        Int32 hrs = (min / 60);
                        min = min % 60;
                        Int32 days = (hrs / 24);
                        hrs = hrs % 24;
                        frmttedText = String.Format("{0:00}{1}{2:00}{3}{4:00}{5}{6:00}{7}", days, "d:", hrs, "h:", min, "m:", sec, "s");
                    }
                    else
                    {
                        int timeInHours;
                        if (int.TryParse(value.ToString(), out timeInHours))
                        {
                            // A count of 5 shows as 10, followed by a space and the Hours text.
                            timeInHours *= 2;
                            frmttedText = string.Format("{0:0}{1}{2}", timeInHours, " ", Context.ResourceProvider.GetString("Hours"));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                log.Error("Failed to format the value in PowerOnTimeFormatter", ex);
                if (value != null) frmttedText = value.ToString();
            }

            return frmttedText;
        }
    }
}
