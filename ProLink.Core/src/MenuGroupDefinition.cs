using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// MenuGroup Definition  Element 
    /// </summary>
    [Serializable]
    public class MenuGroupDefinition : ElementDefinition
    {
        /// <summary>
        /// Defaults true, so a group without isDeviceMenu counts as a device menu; ActionType
        /// starts empty, not null.
        /// </summary>
        private bool isDeviceMenu = true;
        private string _actionType = "";

        /// <summary>
        /// Gets or sets the small icon path.
        /// </summary>
        /// <value>The small icon path.</value>
        [ConfigXMLField("smallIconPath")]
        public string SmallIconPath { get; set; }

        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>The action.</value>
        [ConfigXMLField("action")]
        public string Action { get; set; }

         [ConfigXMLField("isDeviceMenu")]
        public bool IsDeviceMenu
        {
            get { return isDeviceMenu; }
            set { isDeviceMenu = value; }
        }

        [ConfigXMLField("actionType")]
        public string ActionType
        {
            get { return _actionType; }
            set { _actionType = value; }
        }

    }
}
