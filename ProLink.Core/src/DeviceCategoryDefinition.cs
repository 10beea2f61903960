using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// Defines a device category
    /// </summary>
    [System.Serializable]
    public class DeviceCategoryDefinition : ElementDefinition
    {
        /// <summary>
        /// Device Image_Path 
        /// </summary>
        [ConfigXMLField("imagePath")]
        public string ImagePath { get; set; }
        /// <summary>
        /// Device configuration layout for Available category models.
        /// </summary>
        [ConfigXMLField("defaultModel")]
        public string DefaultModel { get; set; }
        /// <summary>
        /// Device Building category models
        /// </summary>
        [ConfigXMLField("deviceModel")]
        public string DeviceModel { get; set; }

        /// <summary>
        /// Image reference for the Common Model picture insertion
        /// </summary>
        [ConfigXMLField("imageReference")]
        public string ImageReference { get; set; }
    }
}
