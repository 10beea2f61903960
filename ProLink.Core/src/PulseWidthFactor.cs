using System;

namespace ProLink.Core
{
    /// <summary>
    /// Formats the value scaled by 10
    /// </summary>
    public class PulseWidthFactor : FormatterBase, IValueFormatter
    {
        /// <summary>
        /// Constructs the PulseWidthFactor object
        /// </summary>
        public PulseWidthFactor()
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
            // This call has no catch, so input that is not a number throws to the caller; 1.5
            // gives 15.00.
            return ((Convert.ToSingle(value)) * 10).ToString("0.00");
        }
    }
}
