using System;
using NLog;

namespace ProLink.Core
{
    /// <summary>
    /// Formats the time with unit
    /// </summary>
    public class BurstTriggerUpdateRateFormatter : FormatterBase, IValueFormatter
    {
        /// <summary>
        /// This field holds the result of the current call, so input that cannot be parsed
        /// returns empty text.
        /// </summary>
        string formatedValue = string.Empty;

        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructs the BurstTriggerUpdateRateFormatter object
        /// </summary>
        public BurstTriggerUpdateRateFormatter()
        {
        }
        /// <summary>
        /// Formats the string
        /// </summary>
        /// <param name="value">Value to be formated</param>
        /// <param name="formatString"></param>
        /// <returns>Formated text</returns>
        public string Format(object value, string formatString)
        {
            formatedValue = string.Empty;
            try
            {
                float val;
                if (value != null && float.TryParse(value.ToString(), out val))
                {
                    // Each count is 1/32 ms, shown in seconds, for example 3200 gives 0.10000.
                    val = (val / 32.0f) * 1.0f / 1000.0f;
                    formatedValue = string.Format("{0:0.00000}", val);
                }
            }
            catch (System.Exception ex)
            {
                log.Error("Failed to format the value in SensorFailureTimeoutFormatter", ex);
                if (value != null) formatedValue = value.ToString();
            }

            return formatedValue;
        }
    }
}
