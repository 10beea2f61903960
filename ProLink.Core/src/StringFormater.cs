namespace ProLink.Core
{
    using System;

    using NLog;

    /// <summary>
    /// String Formatter class, this will be used to convert the value from the given input to string and formatted with sting format
    /// </summary>
    public class StringFormater : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #region Public API Functions

        /// <summary>
        /// Convert the value from the given input to string and formatted with sting format
        /// </summary>
        /// <param name="value">Value field for converting</param>
        /// <param name="formatString">String format information</param>
        /// <returns>Returns formatted string</returns>
        public string Format(object value, string formatString)
        {
            try
            {
                // formatString is ignored; null formats as an empty string.
                return value != null ? value.ToString().ToString() : "";
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            return string.Empty;
        }
        #endregion
    }
}
