using System;
using System.Linq;

using ProLink.Core.Configuration;
using System.Xml.Serialization;

namespace ProLink.Core
{
    /// <summary>
    /// MenuItemDefinition Element 
    /// </summary>
    [Serializable]
    public class MenuItemDefinition : ElementDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MenuItemDefinition"/> class.
        /// </summary>
        public MenuItemDefinition()
        {
            // Starts false, so an item is not first in its group unless the attribute says so.
            IsFirstInGroup = false;
        }

        /// <summary>
        /// Gets or sets the small icon path.
        /// </summary>
        /// <value>The small icon path.</value>
        [ConfigXMLField("smallIconPath")]
        public string SmallIconPath { get; set; }

        /// <summary>
        /// Gets or sets the name of the command.
        /// </summary>
        /// <value>The name of the command.</value>
        [ConfigXMLField("commandName")]
        public string CommandName { get; set; }

        /// <summary>
        /// Gets or sets the short cut key.
        /// </summary>
        /// <value>The short cut key.</value>
        [ConfigXMLField("shortCutKey")]
        public string ShortCutKey { get; set; }

        /// <summary>
        /// True/False.
        /// </summary>
        [ConfigXMLField("isFirstInGroup")]
        public bool IsFirstInGroup { get; set; }

        /// <summary>
        /// Gets or Sets the Action name from the view
        /// </summary>
        protected string _action = string.Empty;

        /// <summary>
        /// Gets or sets the launcher.
        /// </summary>
        /// <value>The launcher.</value>
        [ConfigXMLField("launcher")]
        public string Launcher { get; set; }

        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>The action.</value>
        [ConfigXMLField("action")]
        public string Action
        {
            get
            {
                // Null or empty falls back to Name, so assigning an empty action restores the
                // default. Example: an item named "Save" with no action attribute returns "Save".
                if (!string.IsNullOrEmpty(_action))
                {
                    return _action;
                }
                return this.Name;
            }
            set
            {
                _action = value;
            }
        }
        private string _actionType = "";

        [ConfigXMLField("actionType")]
        public string ActionType
        {
            get { return _actionType; }
            set { _actionType = value; }
        }

        /// <summary>
        /// Defaults true, so an item without the enable attribute stays enabled.
        /// </summary>
        private bool _enable=true;
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="MenuItemDefinition"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        [ConfigXMLField("enable")]
        public bool Enable
        {
            get
            {
                return _enable;
            }
            set
            {
                _enable = value;
            }
        }

        /// <summary>
        /// Defaults false; any assignment marks visibility as given, so an explicit false can be
        /// told apart from an absent attribute.
        /// </summary>
        private bool _Visible = false;
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="MenuItemDefinition"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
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
                IsVisibleMentioned = true;
            }

        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible mentioned
        /// for checking the attribute is defined or not in xml file
        /// and when only it is defined then apply the property for the control ,else ignore
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is visible mentioned; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisibleMentioned { get; set; }

        /// <summary>
        /// Gets or sets the name of the print section.
        /// </summary>
        /// <value>The name of the print section.</value>
        [ConfigXMLField("printSectionName")]
        public string PrintSectionName { get; set; }

         [ConfigXMLField("canPrint")]
        public string CanPrint { get; set; }
    }
}
