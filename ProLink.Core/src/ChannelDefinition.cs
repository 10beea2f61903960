/*
 * A serializable element holding string settings for a channel's provider, device finder, finder
 * data source and device connector, plus the configuration path of the finder's data source. None
 * of these has a default, so an unset value stays null.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class ChannelDefinition : ElementDefinition
    {
        [ConfigXMLField("providerType")]
        public string ProviderType { get; set; }

        [ConfigXMLField("deviceFinderType")]
        public string DeviceFinderType { get; set; }

        [ConfigXMLField("deviceFinderDataSourceConfigurationPath")]
        public string DeviceFinderDataSourceConfigurationPath { get; set; }

        [ConfigXMLField("deviceFinderDataSourceType")]
        public string DeviceFinderDataSourceType { get; set; }

        [ConfigXMLField("deviceConnectorType")]
        public string DeviceConnectorType { get; set; }
    }
}
