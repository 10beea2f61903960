using ProLink.Core.Configuration;
using System;
using System.Xml.Serialization;

namespace ProLink.Core
{
    /// <summary>
    /// STatus Alert Identification
    /// </summary>
    [Serializable]
    public class StatusAlertDefinition : ElementDefinition
    {
        /// <summary>
        /// Starts empty, so a missing resolution reads as "" rather than null.
        /// </summary>
        private string _resolution = "";
        /// <summary>
        /// Gets or sets the resolution.
        /// </summary>
        /// <value>The resolution.</value>
        [ConfigXMLField("resolution")]
        public string Resolution
        {
            get { return _resolution; }
            set { _resolution = value; }
        }

    }
}
