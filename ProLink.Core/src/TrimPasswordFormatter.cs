using System;
using NLog;

namespace ProLink.Core
{
	/// <summary>
	/// Converts the parameter value to string.
	/// </summary>
    public class TrimPasswordFormatter : FormatterBase, IValueFormatter
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Constructor to initialize the formatter.
		/// </summary>
		public TrimPasswordFormatter () 
		{
            
		}
        public string Format(object value, string formatString)
        {
            try
            {
                if (value != null)
                    return value.ToString().TrimEnd();
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            return string.Empty;
        }
    }
}
