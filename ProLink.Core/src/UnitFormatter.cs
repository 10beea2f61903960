namespace ProLink.Core
{
    using System;

    using NLog;

    /// <summary>
    /// UnitFormatter class, this will be used to convert source data to unit relative to it
    /// </summary>
    public class UnitFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #region Public API Functions

        /// <summary>
        /// Function will be called from the widget for number formatting. This class used to format the source data to unit relative to it.
        /// </summary>
        /// <param name="value">Source data, that needs to be formatted</param>
        /// <param name="formatString">Unused</param>
        /// <returns>Returns formatted source data</returns>
        public string Format(object value, string formatString)
        {
            try
            {
                if (value != null)
                {
                    string slashValue = value.ToString();
                    if (!string.IsNullOrWhiteSpace(slashValue))
                    {
                        // Only the part before the first slash is kept, and empty parts are
                        // skipped; "kg/s" gives "kg" and "/min" gives "min".
                        string[] valueSplit = slashValue.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        if (!string.IsNullOrWhiteSpace(valueSplit[0]))
                        {
                            return valueSplit[0];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Terminal Image Could not found", ex);
            }

            return string.Empty;
        }
        #endregion
    }
}
