using ProLink.Core.Configuration;
using System;
using System.Xml.Serialization;

namespace ProLink.Core
{
    /// <summary>
    /// State Definition
    /// </summary>
    [Serializable]
    public class StateDefinition : ElementDefinition
    {

        private bool _Enabled=false;

        /// <summary>
        /// Initializes a new instance of the <see cref="StateDefinition"/> class.
        /// </summary>
        public StateDefinition()
        {
            // Cleared after the field initializers run, so a fresh state reports neither attribute
            // as given.
            IsVisibleMentioned = false;
            IsEnableMentioned = false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="StateDefinition"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        [ConfigXMLField("enabled")]
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                // Any assignment, even false, marks the attribute as given, which lets readers
                // tell an explicit false from an absent one.
                IsEnableMentioned = true;
                _Enabled = value;
            }

        }

        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is enable mentioned
        /// for checking the attribute is defined or not in xml file
        /// and when only it is defined then apply the property for the control ,else ignore
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is enable mentioned; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnableMentioned { get; set; }

        private bool _Visible = false;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="StateDefinition"/> is visible.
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
                // Same rule as Enabled: any assignment marks visibility as given.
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
        /// Gets or sets the type of the control.
        /// </summary>
        /// <value>The type of the control.</value>
        [ConfigXMLField("controlType")]
        public string ControlType { get; set; }

        /// <summary>
        /// Empty, not null, when the attribute is absent; VisibleIf follows the same rule.
        /// </summary>
        private string _enableIf = string.Empty;

        /// <summary>
        /// Gets or sets the enable if.
        /// </summary>
        /// <value>The enable if.</value>
        [ConfigXMLField("enableIf")]
        public string EnableIf
        {
            get { return _enableIf; }
            set { _enableIf = value; }
        }

        private string _visibleIf = string.Empty;

        /// <summary>
        /// Gets or sets the visible if.
        /// </summary>
        /// <value>The visible if.</value>
        [ConfigXMLField("visibleIf")]
        public string VisibleIf
        {
            get { return _visibleIf; }
            set { _visibleIf = value; }
        }

    }
}
