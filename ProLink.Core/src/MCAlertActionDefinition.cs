/*
 * Declares configuration elements for alert actions. MCAlertActionsDefinition adds no members.
 * MCAlertActionDefinition binds action, buttonType and visible from XML attributes, and carries
 * Text, ActionText and Visibility as plain properties without a ConfigXMLField binding.
 */
using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Configuration definition for Alert widget on meter status screen.
    /// Alerts on devcie like Void/ Slug/ ZeroCut
    /// </summary>
    [Serializable]
    public class MCAlertActionsDefinition : ElementDefinition
    {
    }

    [Serializable]
    public class MCAlertActionDefinition : ElementDefinition
    {
        [ConfigXMLField("action")]
        public string Action { get; set; }

        private string _buttonType;
        [ConfigXMLField("buttonType")]
        public string ButtonType {
            get { return this._buttonType; }
            set { this._buttonType = value; }
        }

        /// <summary>
        /// Starts true, so an action counts as visible unless another value is assigned.
        /// </summary>
        private bool _Visible = true;
        [ConfigXMLField("visible")]
        public bool Visible {
            get { return this._Visible; }
            set { this._Visible = value; }
        }

        private string _text;
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        private string _actionText;
        public string ActionText {
            get { return _actionText; }
            set { _actionText = value; }
        }

        /// <summary>
        /// A string, separate from the boolean Visible above; nothing here links the two.
        /// </summary>
        private string _visibility;
        public string Visibility
        {
            get { return _visibility; }
            set { _visibility = value; }
        }
    }
}
