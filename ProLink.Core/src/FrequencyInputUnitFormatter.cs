namespace ProLink.Core
{
    using System;

    using NLog;

    public class FrequencyInputUnitFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #region Public API Functions

        public string Format(object value, string formatString)
        {
            try
            {
                // formatString is ignored, and null input throws here and falls back to an empty
                // string.
                return value.ToString();
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            return value == null ? string.Empty : value.ToString();
        }
        #endregion
    }
}
