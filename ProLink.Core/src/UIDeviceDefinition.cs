/*
 * A serializable element with string settings for configuration path, configuration type and
 * unique-id type, matching those in DataSourceDefinition and ServerDeviceDefinition. All are null
 * unless configured.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class UIDeviceDefinition : ElementDefinition
    {
       
        [ConfigXMLField("configurationPath")]
        public string ConfigurationPath { get; set; }

        [ConfigXMLField("configurationType")]
        public string ConfigurationType { get; set; }

        [ConfigXMLField("uniqueIdType")]
        public string UniqueIdType { get; set; }
    }
}
