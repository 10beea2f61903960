/*
 * A serializable element holding a data source's configuration path, configuration type and
 * unique-id type as strings, each null when not configured; OfflineDataSourceDefinition extends
 * it.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class DataSourceDefinition : ElementDefinition
    {
      
        [ConfigXMLField("configurationPath")]
        public string ConfigurationPath { get; set; }

        [ConfigXMLField("configurationType")]
        public string ConfigurationType { get; set; }

        [ConfigXMLField("uniqueIdType")]
        public string UniqueIdType { get; set; }
    }
}
