namespace ProLink.Core
{
    /// <summary>
    /// This interface is implemented by resource providers that that support
    /// changing the culture at runtime.
    /// </summary>
    public interface IResourceProviderCulture
    {
        /// <summary>
        /// This method sets the resource provider culture to the specified name
        /// </summary>
        /// <param name="culture"></param>
        void SetCurrentUICulture(string culture);
    }
}
