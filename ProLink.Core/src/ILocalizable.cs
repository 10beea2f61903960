namespace ProLink.Core
{
    /// <summary>
    /// This interface is implemented by all objects that need their
    /// language/i18n strings updated when the culture is changed at runtime
    /// </summary>
    public interface ILocalizable
    {
        /// <summary>
        /// This method is called by the system (typically) to tell the object
        /// to refresh when the culture has changed.
        /// </summary>
        /// <param name="culture"></param>
        void OnCultureChanged(string culture);
    }
}
