/*
 * A serializable control definition holding a hyperlink's command name, shortcut key, launcher and
 * action strings, plus a Visible flag stored in a backing field.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class HyperlinkDefinition : ControlDefinition
    {
        /// <summary>
        /// The flag starts false, so Visible reads false unless the visible key supplies a value.
        /// </summary>
        private bool _Visible = false;

        [ConfigXMLField("commandName")]
        public string CommandName { get; set; }

        [ConfigXMLField("shortCutKey")]
        public string ShortCutKey { get; set; }

        [ConfigXMLField("launcher")]
        public string Launcher { get; set; }

        [ConfigXMLField("action")]
        public string Action { get; set; }

        [ConfigXMLField("visible")]
        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;
            }
        }
    }
}
