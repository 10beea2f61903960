/*
 * Supplies localized strings from a Pelvato language file, falling back to a global resource
 * provider for keys it lacks. It follows the global provider's language changes by clearing its
 * map and loading the file for the new culture.
 */
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.StringProvider;

namespace Pelvato.Device
{
    /// <summary>
    /// Resource provider for the devices.
    /// </summary>
    public class RMResourceProvider : ResourceProvider
    {
        private readonly IResourceProvider GlobalResourceProvider;

        public RMResourceProvider(IResourceProvider resourceProvider)
        {
            GlobalResourceProvider = resourceProvider;
            // Subscribing here ties reloading to the global provider's LanguageChanged event.
            GlobalResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged_Handler;
        }

        public void SetCurrentUICulture(string culture)
        {
            LoadResourceFile(culture);
        }

        protected override void LoadResourceFile(string culture)
        {
            if (!string.IsNullOrEmpty(culture))
            {
                _currentCulture = culture;
                // Example: culture "de-DE" loads Languages/Pelvato/de-DE/Application.lang; if Load
                // reports failure, en-US is loaded instead. A null or empty culture leaves the
                // culture and file unchanged.
                _resourceFile = ProLinkPath.GetAbsoultePath("Languages/Pelvato/" + culture + "/Application.lang");
                if (!Load(_resourceFile))
                {
                    _currentCulture = "en-US";
                    _resourceFile = ProLinkPath.GetAbsoultePath("Languages/Pelvato/" + _currentCulture + "/Application.lang");
                    Load(_resourceFile);
                }
            }
        }

        private void ResourceProvider_LanguageChanged_Handler(string culture)
        {
            // Cleared first so that keys from the previous language do not survive when the new
            // file lacks them.
            _stringMap.Clear();
            SetCurrentUICulture(culture);
        }

        /// <summary>
        /// Returns the corresponding localized string based on the different lookupString
        /// </summary>
        /// <param name="lookupString">localized string</param>
        /// <returns></returns>
        public override string GetString(string lookupString)
        {
            // Blank or whitespace keys return an empty string without consulting either provider.
            if (string.IsNullOrWhiteSpace(lookupString))
            {
                return "";
            }

            if (_stringMap.ContainsKey(lookupString))
            {
                return _stringMap[lookupString];
            }

            return GlobalResourceProvider.GetString(lookupString);
        }
    }
}
