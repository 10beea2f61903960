/*
 * Divides a parsed number by 32000 and shows it with two decimals, so 64000 gives "2.00" and 48000
 * gives "1.50". Null gives empty text; text that float.TryParse rejects is logged and also gives
 * empty text.
 */
using NLog;

namespace ProLink.Core
{
    /// <summary>
    /// Formats the 1/32 msec values
    /// </summary>
    public class ScalingFactor000032Formater : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructs the ScalingFactor000032Formater object
        /// </summary>
        public ScalingFactor000032Formater()
        {
        }

        public string Format(object value, string formatString)
        {
            string displayText = string.Empty;

            if (value != null)
            {
                float t;
                if (!float.TryParse(value.ToString(), out t))
                {
                    log.Error(value.ToString() + " Couldn't convert value to 1/32msec");
                    return displayText;
                }

                // time in 1/32 msec
                t = t / 32000.0f;

                // Positive counts under 160 fall below 0.005 and show as "0.00".
                displayText = t.ToString("0.00");
            }
            return displayText;
        }
    }
}
