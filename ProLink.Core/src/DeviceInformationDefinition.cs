/*
 * A serializable element carrying descriptive device settings: image and icon paths, version, type
 * and vendor codes, category, family and a sensor flag. All are plain auto-properties with no
 * defaults.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class DeviceInformationDefinition : ElementDefinition
    {
        [ConfigXMLField("smallImagePath")]
        public string SmallImagePath { get; set; }
 
        [ConfigXMLField("smallIconPath")]
        public string SmallIconPath { get; set; }
  
        [ConfigXMLField("version")]
        public string Version { get; set; }
    
        [ConfigXMLField("deviceTypeCode")]    
        public string DeviceTypeCode { get; set; }
  
        [ConfigXMLField("vendorCode")]
        public string VendorCode { get; set; }

        [ConfigXMLField("deviceCategory")]
        public string DeviceCategory { get; set; }

        [ConfigXMLField("vendorName")]
        public string VendorName { get; set; }

        /// <summary>
        /// The property is named OptionBoardCode but reads and writes the optionBoardType key.
        /// </summary>
        [ConfigXMLField("optionBoardType")]
        public string OptionBoardCode { get; set; } 
    
        [ConfigXMLField("deviceType")]
        public string DeviceType { get; set; }

        /// <summary>
        /// Unlike the other settings this one is a bool, so it reads false when not configured.
        /// </summary>
        [ConfigXMLField("sensorInfo")]
        public bool SensorInfo { get; set; } 
        
        [ConfigXMLField("deviceFamily")]
        public string DeviceFamily { get; set; }
    }
}
