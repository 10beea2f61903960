namespace ProLink.Core
{
    using System;
    using System.Text.RegularExpressions;

    using NLog;

    /// <summary>
    /// AlphaNumericFormatter used to remove the special characters for the source data.
    /// </summary>
    public class AlphaNumericFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #region Public API Functions

        /// <summary>
        /// Remove the special charactersin the formatter
        /// </summary>
        /// <param name="value">Source Data.</param>
        /// <param name="formatString">Ununsed</param>
        /// <returns></returns>
        public string Format(object value, string formatString)
        {
            try
            {
                // Removes everything except letters, digits and spaces, and also removes an "s"
                // that follows a quote; "it's" becomes "it".
                Regex rgx = new Regex("(?:[^a-z0-9 ]|(?<=['\"])s)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
                return rgx.Replace(value.ToString(), string.Empty);
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            // Reached only when formatting threw, for example with a null value.
            return string.Format("{0:0.00000}", Convert.ToDouble(value));
        }
        #endregion
    }
}
