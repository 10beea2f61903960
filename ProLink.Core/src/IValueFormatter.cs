using System;
using ProLink.Core.UI;

namespace ProLink.Core
{
    /// <summary>
    /// ValueFormatter is responsible for converting a non-formated value (value) to a formatted
    /// value (presentation value). Formatter extension is uniquely identified by its Id, extension type.
    /// 
    /// The Formatter implements the "IValueFormatter extension point".
    /// </summary>
    public interface IValueFormatter : IDisposable
    {
        /// <summary>
        /// Turns a raw value into display text using formatString.
        /// </summary>
        string Format(object value, string formatString);
        IDeviceContext Context
        {
            get;
            set;
        }
        /// <summary>
        /// Context and Definition are set before this is called.
        /// </summary>
        void Initialize();

        FormatterDefinition Definition
        {
            get;
            set;
        }
    }
}
