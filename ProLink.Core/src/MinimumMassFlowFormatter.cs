using NLog;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string.
    /// </summary>
    public class MinimumMassFlowFormatter : FloatFormatter
    {
        string formatedValue = string.Empty;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public MinimumMassFlowFormatter()
        {

        }

        /// <summary>
        /// Format the input text
        /// </summary>
        /// <param name="value">value to be formated.</param>
        /// <param name="formatString"></param>
        /// <returns>Formated text</returns>
        public override string Format(object value, string formatString)
        {
            formatedValue = string.Empty;
            if (value != null)
            {
                try
                {
                    // The raw value is divided by 4 and then always formatted with five decimals,
                    // whatever format string was passed, so 10 gives 2.50000.
                    formatedValue = base.Format(Convert.ToDouble(value) / 4.0, "0.00000");
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }

            // A null value or a failed conversion returns empty text.
            return formatedValue;
        }
    }
}
