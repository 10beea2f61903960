/*
 * A serializable control definition adding one string setting, ControlType, read from the
 * controltype key and null when absent.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// Definition Class for FeatureAssignmentImages
    /// </summary>
    [Serializable]
    public class FeatureAssignmentImagesDefinition : ControlDefinition
    {
        [ConfigXMLField("controltype")]
        public string ControlType { get; set; }
    }
}
