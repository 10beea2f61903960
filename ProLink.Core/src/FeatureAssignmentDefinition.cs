using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// Definition Class for Feature Control
    /// </summary>
    [Serializable]
    public class FeatureAssignmentDefinition : ControlDefinition
    {
        /// <summary>
        /// Gets or sets Control Type
        /// </summary>
        [ConfigXMLField("controltype")]
        public string ControlType { get; set; }
    }
}
