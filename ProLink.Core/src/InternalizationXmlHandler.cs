using System.Xml;
using System.Xml.XPath;
using ProLink.Core.Util;

namespace ProLink.Core
{
    /// <summary>
    /// Helper class that returns the ResourceSetProviderProperties from LanguageSettings.xml
    /// </summary>
    public class InternalizationXmlHandler
    {
        private readonly System.Xml.XmlDocument _XmlDocument = new XmlDocument();

        private XPathNavigator _Navigator;

        private XPathExpression _Expression;

        /// <summary>
        /// The lazy singleton has no lock, so two threads starting together could each load the
        /// file.
        /// </summary>
        private static InternalizationXmlHandler _InternalizationXmlHandler;

        private InternalizationXmlHandler()
        {
        }

        /// <summary>
        /// Singleton instance of this class
        /// </summary>
        public static InternalizationXmlHandler Singleton
        {
            get
            {
                if (_InternalizationXmlHandler == null)
                {
                    _InternalizationXmlHandler = new InternalizationXmlHandler();
                    // A missing or invalid LanguageSettings.xml throws here, and the instance
                    // stays assigned but without a navigator.
                    _InternalizationXmlHandler.Initialize();
                }
                return _InternalizationXmlHandler;
            }
        }

        /// <summary>
        /// Initializes XPathNavigator, XPathExpression from LanguageSettings.xml
        /// </summary>
        public void Initialize()
        {
            string localPath = ProLinkPath.GetAbsoultePath("LanguageSettings.xml");
            _XmlDocument.Load(localPath);
            _Navigator = _XmlDocument.CreateNavigator();
            _Expression = _Navigator.Compile("/SupportedLanguages/Language");
        }

        /// <summary>
        /// Returns the Root node according to the expression
        /// </summary>
        /// <returns>Root node</returns>
        public XPathNodeIterator GetRootIterator()
        {
            return _Navigator.Select(_Expression);
        }

        /// <summary>
        /// Returns Properties for ProEssentials Library attribute values
        /// </summary>
        /// <param name="langCode">Language code for which ProEssentials Library should be selected</param>
        /// <param name="libName">ProEssentials DLL to be used for this langCode</param>
        /// <param name="charSet">CharSet for this langcode</param>
        /// <returns>True when a library is configured for this langCode</returns>
        public bool GetProEssentialsProperties(string langCode, out string libName, out int charSet)
        {
            XPathNodeIterator itr = _Navigator.Select(_Expression);
            libName = "";
            charSet = 0;
            
            if (itr == null)
            {
                return false;
            }
            bool found = false;
            // If no language matches, the loop ends with the iterator past the last node.
            while (itr.MoveNext())
            {
                if (itr.Current.GetAttribute("code", "") == langCode)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                return false;
            }

            // After the loop, Current is the matching language node.
            libName = itr.Current.GetAttribute("ProEssentialsLibrary", "");
            string charSetString = itr.Current.GetAttribute("ProEssentialsCharSet", "");

            // A language with no ProEssentialsLibrary attribute returns false with libName empty.
            if (string.IsNullOrWhiteSpace(libName))
            {
                return false;
            }

            if (!string.IsNullOrWhiteSpace(charSetString))
            {
                // A missing character set leaves charSet at 0; text that is not a number throws
                // FormatException.
                charSet = System.Convert.ToInt32(charSetString);
            }

            return true;
        }    
    }
}
