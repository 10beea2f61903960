/*
 * Formats a flow rate switch value as the text of a float, ignoring formatString. Null input gives
 * an empty string.
 */
namespace ProLink.Core
{
    using System;

    using NLog;

    /// <summary>
    /// FlowRateSwitchHysteresisFormatter will be used with the "FlowRateSwitch" DataItemDefinition element formatter="" attribute  for the FMVariables device folder.
    /// </summary>
    internal class FlowRateSwitchHysteresisFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #region Public API Functions

        public string Format(object value, string formatString)
        {
            try
            {
                if (value != null)
                {
                    float rateData = 0;
                    // A failed parse leaves rateData at 0, so text such as "abc" formats as "0"
                    // rather than failing.
                    float.TryParse(value.ToString(), out rateData);

                    // Uses the current culture, so 1.5 may show as "1,5".
                    return rateData.ToString();
                }

                return "";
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
