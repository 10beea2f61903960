namespace ProLink.Core
{
    /// <summary>
    /// Converts the parameter value to string.
    /// </summary>
    public class FloatByteFormatter : FormatterBase, IValueFormatter
    {
        /// <summary>
        /// Constructor to initialize the formatter.
        /// </summary>
        public FloatByteFormatter () {}

        /// <summary>
        /// Format the input text
        /// </summary>
        /// <param name="value">value to be formated.</param>
        /// <param name="formatString"></param>
        /// <returns>Formated text</returns>
        public string Format(object value, string formatString)
        {
            // Always shows an empty string, whatever the value.
            return string.Empty;
        }        
    }
}
