using System;
using NLog;


namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string.
    /// </summary>
    public class D4Formatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public D4Formatter()
        {

        }
        public string Format(object value, string formatString)
        {
            try
            {
                if (value != null)
                {
                    //display value as a four digit fixed point number with leading zero's.
                    //eg: if value = 103, it should be displayed as 0103
                    short hciValue = Convert.ToInt16(value);
                    // Negative numbers keep their sign, so -5 gives -0005; values outside the
                    // Int16 range throw and are returned unchanged.
                    return string.Format("{0:D4}", hciValue);

                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            if (value != null)
                return value.ToString();

            return string.Empty;
        }
    }
}
