using System;
using NLog;

namespace ProLink.Core
{
    /// <summary>
    /// Formats the value scaled by 0.01
    /// </summary>
    public class ScalingFactor001Formater : FormatterBase, IValueFormatter
    {
        string formatedValue = string.Empty;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructs the ScalingFactor001Formater object
        /// </summary>
        public ScalingFactor001Formater()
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
                // A null value converts to 0 and shows 0.00; 1234 gives 12.34. A failure returns
                // empty text.
                float val = Convert.ToSingle(value) * 0.01f;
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
