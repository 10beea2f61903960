using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// LaunchWidgetDefinition class represents configuration file section
    /// that contains the Launch Element declarations.
    /// </summary>
    [System.Serializable]
    public class LaunchWidgetDefinition : ElementDefinition
    {
        /// <summary>
        /// These field initialisers are the defaults when the XML leaves an attribute out. Skip,
        /// hide-all, close-label and insert-new start off; enable and visible flags start on.
        /// </summary>
        private bool _visibleSkipButton = false;
        private bool _hideAllButtons = false;
        private bool _cancelButtonToCloseLabel = false;
        private bool _insertNewButton = false;
        private bool _enableFinishButton = true;
        private bool _enableCancelButton = true;
        private bool _visibleSNextButton = true;
        private bool _enableBackButton = true;
        private bool _enableNextButton = true;
        private bool _visibleFinishButton = true;
        private bool _visibleBackButton = true;
        /// <summary>
        /// Zero is the position used when the XML gives no newButtonPosition.
        /// </summary>
        private int _newButtonPosition = 0;
        /// <summary>
        /// Stays null unless the XML sets newButtonLabel.
        /// </summary>
        private String _newButtonLabel;

        public LaunchWidgetDefinition() { }

        #region Attributes
        /// <summary>
        /// Widget name of the target object to lanuch.
        /// </summary>
        [ConfigXMLField("target")]
        public string Target { get; set; }

        /// <summary>
        /// Margin for the launched window
        /// </summary>
        [ConfigXMLField("margin")]
        public string Margin { get; set; }

        /// <summary>
        /// Finish button enable Flag
        /// </summary>
        [ConfigXMLField("enableFinishButton")]
        public bool EnableFinishButton
        {
            get { return _enableFinishButton; }
            set { _enableFinishButton = value; }
        }
        /// <summary>
        /// Cancel Button Enable Flag
        /// </summary>
        [ConfigXMLField("enableCancelButton")]
        public bool EnableCancelButton
        {
            get { return _enableCancelButton; }
            set { _enableCancelButton = value; }
        }
        /// <summary>
        /// Skip Button visible Flag
        /// </summary>
        [ConfigXMLField("visibleSkipButton")]
        public bool VisibleSkipButton
        {
            get { return _visibleSkipButton; }
            set { _visibleSkipButton = value; }
        }
        /// <summary>
        /// Next Button visible Flag
        /// </summary>
        [ConfigXMLField("visibleNextButton")]
        public bool VisibleNextButton
        {
            // Reads and writes _visibleSNextButton, which defaults to true.
            get { return _visibleSNextButton; }
            set { _visibleSNextButton = value; }
        }
        /// <summary>
        /// Hide all buttons at bottom
        /// </summary>
        [ConfigXMLField("hideAllButtons")]
        public bool HideAllButtons
        {
            get { return _hideAllButtons; }
            set { _hideAllButtons = value; }
        }
        /// <summary>
        /// Cancel Button to CloseLabel
        /// </summary>
        [ConfigXMLField("cancelButtonToCloseLabel")]
        public bool CancelButtonToCloseLabel
        {
            get { return _cancelButtonToCloseLabel; }
            set { _cancelButtonToCloseLabel = value; }
        }
        /// <summary>
        /// Back Button Enable Flag
        /// </summary>
        [ConfigXMLField("enableBackButton")]
        public bool EnableBackButton
        {
            get { return _enableBackButton; }
            set { _enableBackButton = value; }
        }
        /// <summary>
        /// Next Button Enable Flag
        /// </summary>
        [ConfigXMLField("enableNextButton")]
        public bool EnableNextButton
        {
            get { return _enableNextButton; }
            set { _enableNextButton = value; }
        }
        /// <summary>
        /// Insert new button positon
        /// </summary>
        [ConfigXMLField("insertNewButton")]
        public bool InsertNewButton
        {
            get { return _insertNewButton; }
            set { _insertNewButton = value; }
        }
        /// <summary>
        /// New button position
        /// </summary>
        [ConfigXMLField("newButtonPosition")]
        public int NewButtonPosition
        {
            get { return _newButtonPosition; }
            set { _newButtonPosition = value; }
        }
        /// <summary>
        /// New button label
        /// </summary>
        [ConfigXMLField("newButtonLabel")]
        public string NewButtonLabel
        {
            get { return _newButtonLabel; }
            set { _newButtonLabel = value; }
        }
        /// <summary>
        /// Finish Button visible Flag
        /// </summary>
        [ConfigXMLField("visibleFinishButton")]
        public bool VisibleFinishButton
        {
            get { return _visibleFinishButton; }
            set { _visibleFinishButton = value; }
        }
        /// <summary>
        /// Back Button visible Flag
        /// </summary>
        [ConfigXMLField("visibleBackButton")]
        public bool VisibleBackButton
        {
            get { return _visibleBackButton; }
            set { _visibleBackButton = value; }
        }
        #endregion
    }

    [System.Serializable]
    public class LaunchTabWidgetDefinition : ElementDefinition
    {
        public LaunchTabWidgetDefinition() {
            // A launch tab targets "Tab" unless the XML gives its own target.
            this.Target = "Tab";
        }

        #region Attributes
        /// <summary>
        /// Widget name of the target object to lanuch.
        /// </summary>
        [ConfigXMLField("target")]
        public string Target { get; set; }
        #endregion
    }
}
