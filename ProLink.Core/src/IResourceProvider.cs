using System;
using ProLink.Core.UI;

namespace ProLink.Core
{
    /// <summary>
    /// Receives the new culture name.
    /// </summary>
    public delegate void LanguageChangedDelegate(string culture);
    /// <summary>
    /// An IResourceProvider assists in seperation of code from language strings. An IResourceProvider implementation is
    /// responsible in loading a specially formatted string resource file (which is language specific) and supporting
    /// language lookups.
    /// </summary>
    public interface IResourceProvider : IDisposable
    {
        /// <summary>
        /// Raised when the language changes, carrying the same culture string.
        /// </summary>
        event LanguageChangedDelegate LanguageChanged;
        /// <summary>
        /// Returns a language string value for the specified lookup string.
        /// </summary>
        /// <param name="lookupString">Lookup string for language resource.</param>
        string GetString(string lookupString);

        /// <summary>
        /// The culture name currently applied.
        /// </summary>
        string LanguageChange { get; set;}
        /// <summary>
        /// Like Dispose, this releases the loaded resource file.
        /// </summary>
        void Close();

        /// <summary>
        /// Load this resource provider with language string resources from the specified "resourceFile"
        /// </summary>
        /// <param name="resourceFile"></param>
        /// <returns></returns>
        bool Load(string resourceFile);        
    }
}
