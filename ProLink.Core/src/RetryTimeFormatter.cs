using NLog;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Formats the time with unit
    /// </summary>
    public class RetryTimeFormatter : FormatterBase, IValueFormatter
    {
        string formatedValue = string.Empty;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructs the RetryTimeFormatter object
        /// </summary>
        public RetryTimeFormatter()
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
                // Each count is 0.00003125, which is 1/32000, so 32000 gives 1; negative input
                // throws and gives empty text.
                double val1 = (double)Convert.ToUInt32(value) * 0.00003125;
                formatedValue = val1.ToString();
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            
            return formatedValue;
        }
    }
}
