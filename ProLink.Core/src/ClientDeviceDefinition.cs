using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// Defines a client device connection.
    /// </summary>
    [System.Serializable]
    public class ClientDeviceDefinition : ElementDefinition
    {
        /// <summary>
        /// Registry path for location of the Configurator XML macro (config).
        /// </summary>
        [ConfigXMLField("configurationPath")]
        public string ConfigurationPath { get; set; }
        /// <summary>
        /// Type of configuration client device.
        /// </summary>
        [ConfigXMLField("configurationType")]
        public string ConfigurationType { get; set; }

        /// <summary>
        /// Registry path for location of the Device XML macro (devcfg).
        /// </summary>
        [ConfigXMLField("deviceConfigPath")]
        public string DeviceConfigurationPath { get; set; }

        /// <summary>
        /// Type of device configuration client device.
        /// </summary>
        [ConfigXMLField("deviceConfigurationType")]
        public string DeviceConfigurationType { get; set; }

        /// <summary>
        /// Unique ID type for device configuration client device.
        /// </summary>
        [ConfigXMLField("uniqueIdType")]
        public string UniqueIdType { get; set; }
    }
}
