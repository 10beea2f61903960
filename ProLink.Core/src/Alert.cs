/*
 * Hold alert settings read from configuration, with each property tied to a named XML attribute by
 * ConfigXMLField. AlertDefinition carries the item names, code, image and display flags of one
 * alert, and AlertConditionDefinition inherits all of them and adds an ignore item. The two plural
 * classes and AlertActionsDefinition add no members, so they carry only what ElementDefinition
 * gives them. AlertActionDefinition describes one action button with its action text, button type
 * and visibility.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
	[System.Serializable]
	public class AlertDefinition : ElementDefinition
	{
		#region Attributes 

        /// <summary>
        /// Defaults to false, so no hyperlink is wanted unless the needHyperlink attribute turns it
        /// on.
        /// </summary>
        private bool _NeedHyperlink;
        /// <summary>
        /// The string fields start as empty strings, so an alert with none of these attributes
        /// reads "" rather than null from Resolution, AcknowledgeItemName, ActiveItemName,
        /// SeverityItemName, Code and AlertImage.
        /// </summary>
        private string _resolution = string.Empty;
        /// <summary>
        /// Starts true, so the acknowledge checkbox shows unless configuration sets
        /// ackCheckboxVisibility to false.
        /// </summary>
        private bool _AckCheckboxVisibility = true;
        private string _acknowledgeItemName = string.Empty;
        private string _activeItemName = string.Empty;
        private string _severityItemName = string.Empty;
        private string _code = string.Empty;
        private string _AlertImage = string.Empty;
        /// <summary>
        /// Unlike the other strings this has no initializer, so Option1Widget returns null when the
        /// option1Widget attribute is absent and callers must check for null.
        /// </summary>
        private string _option1Widget;



		/// <summary>
		/// checkbox visibility for alert/status page display of setpoint alerts.
		/// </summary>
		[ConfigXMLField("ackCheckboxVisibility")]
		public bool AckCheckboxVisibility
		{
			get { return _AckCheckboxVisibility; }
			set { _AckCheckboxVisibility = value; }
		}


        [ConfigXMLField("resolution")]
	           public string Resolution
        {
            get { return _resolution; }
            set { _resolution = value; }
        }

	    [ConfigXMLField("acknowledgeItem")]
        public string AcknowledgeItemName
        {
            get { return _acknowledgeItemName; }
            set { _acknowledgeItemName = value; }
        }

        [ConfigXMLField("activeItem")]
        public string ActiveItemName
        {
            get { return _activeItemName; }
            set { _activeItemName = value; }
        }

        [ConfigXMLField("severityItem")]
        public string SeverityItemName
        {
            get { return _severityItemName; }
            set { _severityItemName = value; }
        }
        /// <summary>
        /// Alert Code
        /// </summary>
        [ConfigXMLField("code")]
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        /// <summary>
        /// Alert Image
        /// </summary>
        [ConfigXMLField("alertImage")]
        public string AlertImage
        {
            get { return _AlertImage; }
            set { _AlertImage = value; }
        }

        /// <summary>
        /// NeedHyperlink
        /// </summary>
        [ConfigXMLField("needHyperlink")]
        public bool NeedHyperlink
        {
            get { return _NeedHyperlink; }
            set { _NeedHyperlink = value; }
        }

        /// <summary>
        /// Option1Widget
        /// </summary>
        [ConfigXMLField("option1Widget")]
        public string Option1Widget
        {
            get { return _option1Widget;}
            set { _option1Widget = value;}
        }
		#endregion
	}

	/// <summary>
	/// Declares no members of its own.
	/// </summary>
	[System.Serializable]
	public class AlertConditionsDefinition : ElementDefinition {}

	/// <summary>
	/// Inherits every alert attribute and default from AlertDefinition and adds only the ignoreItem
	/// name.
	/// </summary>
	[System.Serializable]
	public class AlertConditionDefinition : AlertDefinition
	{
		#region Attributes

        /// <summary>
        /// Null until ignoreItem is set.
        /// </summary>
        private string _IgnoreItem;

        [ConfigXMLField("ignoreItem")]
        public string IgnoreItem
        {
            get { return _IgnoreItem; }
            set { _IgnoreItem = value; }
        }

		#endregion
    }



	[System.Serializable]
	public class AlertActionsDefinition : ElementDefinition {}

	[System.Serializable]
	public class AlertActionDefinition : ElementDefinition
	{
        #region Attributes

        private string _buttonType;
        /// <summary>
        /// Starts true, so an action is visible unless the visible attribute says otherwise.
        /// </summary>
        private bool _Visible=true;
        string _text;
        string _actionText;
        string _visibility;

        /// <summary>
        /// Action attribute represents the action of alert action.
        /// </summary>
        [ConfigXMLField("action")]
        public string Action { get; set; }

        /// <summary>
        /// ButtonType attribute represents the button type of alert action.
        /// </summary>
        [ConfigXMLField("buttonType")]
        public string ButtonType
        {
            get { return _buttonType; }
            set { _buttonType = value; }
        }

        /// <summary>
        /// Visibile attribute represents the visibility of alert action.
        /// </summary>
        [ConfigXMLField("visible")]
        public bool Visible
        {
            get { return _Visible; }
            set { _Visible = value; }
        }

        /// <summary>
        /// Text, ActionText and Visibility have no ConfigXMLField attribute, so no XML attribute
        /// name is tied to them. Visibility is a string kept apart from the bool Visible, and
        /// setting one does not change the other.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public string ActionText
        {
            get { return _actionText; }
            set { _actionText = value; }
        }

        public string Visibility
        {
            get { return _visibility; }
            set { _visibility = value; }
        }
        #endregion
    }
}
