namespace ProLink.StringProvider
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;

    using ProLink.Core;
    using ProLink.Core.Util;

    using NLog;

    /// <summary>
    /// Loads and returns global string resources
    /// This class wraps the XML file based resource strings created by the Resource Editor
    /// This class also has addtional features to track text changes and upldate the resource file relative to the document if any changes are made
    /// </summary>
    public class ResourceProvider : IResourceProvider, IDisposable, IResourceProviderCulture, IResourceEditor
    {
        // Field
        #region Fields

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Setting LanguageChange raises LanguageChanged with the saved setting, not with the value
        /// assigned.
        /// </summary>
        private string _LanguageChange = string.Empty;

        public Dictionary<string, string> _stringList;

        protected Dictionary<string, string> _stringMap = new Dictionary<string, string>();
        protected string _currentCulture;
        protected string _resourceFile;
        private readonly XmlDocument document = new XmlDocument();

        /// <summary>
        /// Map of tags to be/not to be replaced/ignored
        /// </summary>
        private static Dictionary<string, string> _ReplaceMap;

        /// <summary>
        /// Constant for space.
        /// Used for display of lists
        /// </summary>
        private const string SPACE = "  ";

        #endregion

        // Property
        #region Properties

        public string LanguageChange
        {
            get => _LanguageChange;
            set
            {
                _LanguageChange = value;
                // Raising the event reloads the string table through the handler wired in the
                // constructor.
                OnLanguageChanged(ProLinkSettings.Language);
            }
        }

        #endregion

        // Event
        #region Events

        public event LanguageChangedDelegate LanguageChanged;

        #endregion

        // Event / Publish Methods

        #region Event/Publish Methods

        public void OnLanguageChanged(string culture)
        {
            if (LanguageChanged != null)
            {
                // Event will always be null if there are no subscribers                
                LanguageChanged(culture);    // Call any registered handlers
            }
        }

        #endregion

        // Constructor

        #region Constructor

        public ResourceProvider()
        {
            // The provider subscribes to its own event, so any raise of LanguageChanged also
            // clears and reloads its strings.
            LanguageChanged += ResourceProvider_LanguageChanged;
        }

        #endregion

        // Event Handler functions

        #region Event Handlers

        private void ResourceProvider_LanguageChanged(string culture)
        {
            // The map is cleared first because Load skips keys already present; without this the
            // old language's text would stay.
            _stringMap.Clear();            
            SetCurrentUICulture(culture);
        }

        #endregion

        // Public Method

        #region Public Methods

        public void Close()
        {
            try
            {
                if (LanguageChanged != null)
                {
                    LanguageChanged -= ResourceProvider_LanguageChanged;
                }
            }
            catch (Exception ex)
            {
                log.Error(" ResourceProvider :: Close()" + ex);
            }
        }

        /// <summary>
        /// Returns the value of the indexed text element
        /// </summary>
        /// <param name="lookupString">GUID</param>
        /// <returns></returns>
        /// <seealso cref="Return the the text from object"/>
        public virtual string GetString(string lookupString)
        {
            // Blank or null keys give an empty string rather than the key itself.
            if (string.IsNullOrWhiteSpace(lookupString))
            {
                return "";
            }

            if (_stringMap != null)
            {
                if (_stringMap.ContainsKey(lookupString))
                {
                    return _stringMap[lookupString];
                }

                log.Error("Localized string not found for label : " + lookupString);
            }

            // A missing key returns the key itself so the UI still shows something; after Dispose
            // the map is null and every key comes back unchanged.
            return lookupString;
        }

        public void SetCurrentUICulture(string culture)
        {
            LoadResourceFile(culture);
        }

        #endregion

        // Private / Helper Method

        #region Private/Helper Method

        /// <summary>
        /// Loads the resource strings from the Xml file
        /// </summary>
        /// <param name="culture"></param>
        protected virtual void LoadResourceFile(string culture)
        {
            // A null or empty culture leaves the current strings and file untouched.
            if (!string.IsNullOrEmpty(culture))
            {
                _currentCulture = culture;
                _resourceFile = ProLinkPath.GetAbsoultePath("Languages/" + culture + "/Application.lang");

                // If the culture's file is missing, en-US is loaded in its place and becomes the
                // current culture.
                if (!Load(_resourceFile))
                {
                    // Fall back to english
                    _currentCulture = "en-US";
                    _resourceFile = ProLinkPath.GetAbsoultePath("Languages/" + _currentCulture + "/Application.lang");
                    Load(_resourceFile);
                }
            }
        }

        /// <summary>
        /// Tag map used by ToFormattedText: paragraph and list tags are dropped, and list items
        /// become a bullet plus two spaces.
        /// </summary>
        static ResourceProvider()
        {
            // Init the tag map
            _ReplaceMap = new Dictionary<string, string>();
            _ReplaceMap["<P>"] = string.Empty;
            _ReplaceMap["<p>"] = string.Empty;
            _ReplaceMap["</P>"] = string.Empty;
            _ReplaceMap["</p>"] = string.Empty;

            _ReplaceMap["<ul>"] = string.Empty;
            _ReplaceMap["<UL>"] = string.Empty;
            _ReplaceMap["</ul>"] = string.Empty;
            _ReplaceMap["</UL>"] = string.Empty;

            _ReplaceMap["<ol>"] = string.Empty;
            _ReplaceMap["<OL>"] = string.Empty;
            _ReplaceMap["</ol>"] = string.Empty;
            _ReplaceMap["</OL>"] = string.Empty;

            _ReplaceMap["<li>"] = "•  ";
            _ReplaceMap["<LI>"] = "•  ";
            _ReplaceMap["</li>"] = string.Empty;
            _ReplaceMap["</LI>"] = string.Empty;
        }

        /// <summary>
        /// Cleans up the HTML tags and unintended white space
        /// </summary>
        /// <param name="text">Text</param>
        /// <returns>Text cleaned up</returns>
        private string HtmlTidy(string text)
        {
            // Convert to lowercase for processing tags
            text = text.Replace("<UL>", "<ul>");
            // Closing and ordered-list tags are also turned into "<ul>", so every list tag becomes
            // an opening ul before the line breaks are added.
            text = text.Replace("</UL>", "<ul>");
            text = text.Replace("<OL>", "<ul>");
            text = text.Replace("</OL>", "<ul>");
            text = text.Replace("<LI>", "<li>");
            text = text.Replace("</LI>", "</li>");

            // Putting list tags on their own lines lets the blank-line pass below drop the empty
            // lines the markup leaves.
            text = text.Replace("<ul>", "\r\n<ul>");
            text = text.Replace("</ul>", "</ul>\r\n");
            text = text.Replace("<li>", "\r\n<li>");
            text = text.Replace("</li>", "</li>\r\n");

            var lines = new List<string>();
            // Every line is trimmed and whitespace-only lines are dropped, so "a\r\n\r\n  b"
            // becomes "a\r\nb".
            if (!string.IsNullOrWhiteSpace(text))
            {
                var sr = new StringReader(text);
                string line = null;
                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (!string.IsNullOrWhiteSpace(line))
                    {
                        lines.Add(line);
                    }
                }
            }

            text = string.Join("\r\n", lines);
            // Explicit br tags are turned into breaks only after the blank-line pass, so the
            // breaks they make are kept.
            text = text.Replace("<br/>", "\r\n");
            text = text.Replace("<BR/>", "\r\n");
            text = text.Replace("<br />", "\r\n");
            text = text.Replace("<BR />", "\r\n");

            return text;
        }

        /// <summary>
        /// Formats the xml text
        /// </summary>
        /// <param name="text">Text which needs Formatting.</param>
        /// <returns>Formatted string</returns>
        private string ToFormattedText(string text)
        {
            // Trim() - removes spaces on both side of a string
            text = text.Trim();

            // Text Cleanup
            text = HtmlTidy(text);

            // if cleanly formatted text then remove the newline {rn} from the string
            StringReader sr = new StringReader(text);

            string line = null;
            string formattedString = string.Empty;

            StringBuilder stringBuilder = new StringBuilder();

            while ((line = sr.ReadLine()) != null)
            {
                // The line break is added only before lines after the first, so the result has no
                // leading or trailing break.
                if (formattedString != "")
                {
                    stringBuilder.Append("\r\n");
                }

                stringBuilder.Append(line.Trim());
                formattedString = stringBuilder.ToString();
            }

            text = formattedString;

            // Only the tags present in the text are replaced; for example "<li>Zero" becomes "•
            // Zero".
            var replaceMap = _ReplaceMap.Where(pairKey => text.Contains(pairKey.Key));
            foreach (var item in replaceMap)
            {
                text = text.Replace(item.Key, item.Value);
            }

            // Remove any trailing spaces
            text = text.Trim();

            return text;
        }

        #endregion

        // Public/Helper Method
        #region Public/Helper Method

        /// <summary>
        /// Load the resource file from file
        /// The file is parsed for string resources
        /// </summary>
        /// <param name="resourceFile">Application.lang</param>
        /// <returns>If Resource loaded</returns>
        public bool Load(string resourceFile)
        {
            //check if file exits
            if (!File.Exists(resourceFile))
            {
                log.Error("Resource file {0} Not found. Check file path and try again", resourceFile);
                return false;
            }

            try
            {
                // A null resolver stops the document from fetching external DTDs or entities while
                // loading.
                document.XmlResolver = null;
                document.Load(resourceFile);

                var navigator = document.CreateNavigator();

                // Extract the text section items
                var expr = navigator.Compile("/configuration/textSection/Text");
                var stringSection = navigator.Select(expr);
                while (stringSection.MoveNext())
                {
                    // Gets the following String Attributes and the Value of the node.
                    string lookupString = stringSection.Current.GetAttribute("ID", "");

                    // If the given key already exist in the stringmap object, writes a warning message.
                    if (!_stringMap.ContainsKey(lookupString))
                    {
                        // The first entry for an ID wins; later duplicates are only logged.
                        _stringMap.Add(lookupString, ToFormattedText(stringSection.Current.Value));
                    }
                    else
                    {
                        log.Warn(lookupString + " - Key already exists");
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse errors are logged and the method still returns true, so the English
                // fallback runs only when the file is missing.
                log.Error("Failed to load the file : " + resourceFile, ex);
            }

            return true;
        }

        /// <summary>
        /// This method would set the value of a String Locale and push the values to History and Application.lang file.
        /// </summary>
        /// <param name="key">Resource String Key</param>
        /// <param name="text">String Text</param>
        public void SetString(string key, string text)
        {
            // Due to the implementation of SetString, the Load() invokes in this function must be performed AFTER the XMLdata is being updated
            // and the Application.lang is being saved. If they are performed before, the History will not be properly updated.
            try
            {
                string previoustext = string.Empty;

                // The key is placed directly into the XPath, so a key containing an apostrophe
                // breaks the query.
                XmlNode xNode = document.SelectSingleNode("/configuration/textSection/Text[@ID='" + key + "']");
                if (xNode == null)
                {
                    // An unknown key changes nothing and writes no history.
                    return;
                }

                // Retieve the previousText by the Key
                previoustext = xNode.InnerText;

                // Update the text into the Application.lang
                xNode.InnerText = text;

                // Save the Application.lang
                Save();

                // Use XMLDoc to save the Key, Modified text, and new text
                xNode.InnerText = string.Empty;

                // Add the component to contain the ID and the previousText
                XmlElement compPreText = document.CreateElement("previousText");
                compPreText.InnerText = previoustext;
                xNode.AppendChild(compPreText);

                // Add the component to contain the updated text
                XmlElement compChangedText = document.CreateElement("changedText");
                compChangedText.InnerText = text;
                xNode.AppendChild(compChangedText);

                CreateResourceEditorHistory(xNode);
            }
            catch (Exception ex)
            {
                log.Error(ex.InnerException);
            }
        }

        /// <summary>
        /// Save the Xml Resource file
        /// </summary>
        public void Save()
        {
            // Saving reloads the file and raises LanguageChanged, so the UI picks up the edited
            // text.
            document.Save(_resourceFile);
            Load(_resourceFile);

            // to relaod the labels on the GUI when language got changed
            if (LanguageChanged != null)
            {
                LanguageChanged(_currentCulture);
            }
        }

        /// <summary>
        /// This helper funtion would save the ID, text and changedText into ResourceEditorHistory.xml, in the bin folder.
        /// </summary>
        /// <param name="node">XmlNode containing string keys and text</param>
        private void CreateResourceEditorHistory(XmlNode node)
        {
            // The history file is opened by relative name, so it resolves against the process
            // working directory.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;

                // History file name
                string filename = "ResourceEditorHistory.xml";

                // If the History file presents in the "floder" - bin folder in this case,
                // load the ResourceEditorHistory.xml
                if (File.Exists(filename))
                {
                    doc.Load(filename);
                }
                else
                {
                    // When no history exists yet, it starts as an empty locstrings root.
                    doc.LoadXml("<locstrings> </locstrings>");
                }

                // Append the node from Application.lang file to the ResourceEditorHistory.xml
                XmlNode resource = doc.SelectSingleNode("/locstrings");

                // Appending new xml resource to the Resource Editor history
                resource.AppendChild(doc.ImportNode(node, true));

                // Save the ResourceEditorHistory.xml
                doc.Save(filename);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        #endregion
        #region Dispose
       
        public void Dispose()
        {
            Dispose(true);            
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                LanguageChanged -= ResourceProvider_LanguageChanged;
                if (_stringList != null)
                {
                    _stringList.Clear();
                    _stringList = null;
                }

                if (_stringMap != null)
                {
                    _stringMap.Clear();
                    _stringMap = null;
                }

                // The replace map is static and shared by every ResourceProvider, so it is left in
                // place.
            }
        }
        #endregion
    }
}
