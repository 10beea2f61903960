using NLog;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Formats the given byte into PhaseGenius Flow severity element.
    /// </summary>
    /// <returns>Formatted text</returns>
    public class PhaseGeniusFlowSeverityFormatter : FormatterBase, IValueFormatter
    {
        string formatedValue = string.Empty;

        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructs the object
        /// </summary>
        public PhaseGeniusFlowSeverityFormatter()
        {

        }
        /// <summary>
        /// Gets the PhaseGenius Flow severity element enumeration of the given byte.
        /// </summary>
        /// <returns>PhaseGenius Flow severity element enumeration</returns>
        public string Format(object value, string formatString)
        {
            formatedValue = string.Empty;
            try
            {
                short val = Convert.ToInt16(value);
                // Any code other than 0, 1, 2 or 255 gives an empty string; a failed conversion
                // gives empty text too.
                if (val == 0)
                {
                    formatedValue = Context.ResourceProvider.GetString("Single");
                }
                else if (val == 1)
                {
                    formatedValue = Context.ResourceProvider.GetString("Moderate");
                }
                else if (val == 2)
                {
                    formatedValue = Context.ResourceProvider.GetString("Severe");
                }
                else if (val == 255)
                {
                    formatedValue = Context.ResourceProvider.GetString("Disabled");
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
