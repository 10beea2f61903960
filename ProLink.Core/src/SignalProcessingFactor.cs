using NLog;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Formats the value scaled by 0.1
    /// </summary>
    public class SignalProcessingFactor : FormatterBase, IValueFormatter
    {
        string formatedValue = string.Empty;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructs the SignalProcessingFactor object
        /// </summary>
        public SignalProcessingFactor()
        {
        }
        /// <summary>
        /// Formats the string
        /// </summary>
        /// <param name="value">Value to be formated</param>
        /// <param name="formatString">Specified format string</param>
        /// <returns>Formated text</returns>
        public string Format(object value, string formatString)
        {
            formatedValue = string.Empty;
            try
            {
                // A null value converts to 0 and shows 0.00; 125 gives 12.50.
                float val = Convert.ToSingle(value) * 0.1f;
                formatedValue = val.ToString("0.00");
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            return formatedValue;
        }
    }
}
