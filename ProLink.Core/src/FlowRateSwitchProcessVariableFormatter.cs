using NLog;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Formats the given value as an off/on text.
    /// </summary>
    /// <returns>Formatted text</returns>
    public class FlowRateSwitchProcessVariableFormatter : FormatterBase, IValueFormatter
    {
        string formatedValue = string.Empty;
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Constructs the object
        /// </summary>
        public FlowRateSwitchProcessVariableFormatter()
        {

        }
        /// <summary>
        /// Gets the off/on text of the given value.
        /// </summary>
        /// <returns>Off/on text</returns>
        public string Format(object value, string formatString)
        {
            formatedValue = string.Empty;
            try
            {
                // A null value converts to 0 and is compared with the Off code like a real zero.
                short val = Convert.ToInt16(value);
                if (val == (int)OFF_ON.OFF)
                {
                    formatedValue = Context.ResourceProvider.GetString("Off");
                }
                else if (val == (int)OFF_ON.ON)
                {
                    formatedValue = Context.ResourceProvider.GetString("On");
                }
                else
                {
                    formatedValue = string.Empty;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            return formatedValue;
        }
    }
}
