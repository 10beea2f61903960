namespace ProLink.Core
{
    using System;
    using System.Collections.Generic;

    using ProLink.Core.Util;

    /// <summary>
    /// The ChannelFactory is intended to abstractly  create  device data sources based on the "CONNECTION_TYPE" property
    /// found in the connection properties (NamedProperties) used to aqcuire data from a device.
    /// </summary>
    public abstract class ChannelFactory
    {
        /// <summary>
        /// Providers are cached per connection-type name for the life of the process, and each type
        /// has one shared instance.
        /// </summary>
        private static readonly Dictionary<string, IChannelProvider> ChannelProviderMap =
            new Dictionary<string, IChannelProvider>();

        public static IChannelProvider GetChannelProvider(string name)
        {
            // A name that cannot be resolved is not cached, so later calls look it up again.
            if (!ChannelProviderMap.ContainsKey(name))
            {
                var definition = DeviceRegistry.Configuration.GetChannelDefinition(name);
                if (definition != null)
                {
                    var providerType = TypeLoader.LoadType(definition.ProviderType);
                    if (providerType != null)
                    {
                        // The provider type needs a public parameterless constructor; a type that
                        // is not an IChannelProvider gives null.
                        var provider = Activator.CreateInstance(providerType) as IChannelProvider;
                        if (provider != null)
                        {
                            ChannelProviderMap[name] = provider;
                        }
                    }
                }
            }

            if (ChannelProviderMap.ContainsKey(name))
            {
                return ChannelProviderMap[name];
            }

            return null;
        }

        /// <summary>
        /// The GetChannel provides the capability to create channels based on the connection type found in the connection properties
        /// used to acquire data from a device.
        /// </summary>
        /// <param name="connectionProperties"></param>
        /// <returns></returns>
        public static IChannel GetChannel(OperationContext context, NamedProperties connectionProperties, out DiagnosticInfo diagnosticInfo)
        {
            // The out value is null whenever no channel is produced here.
            diagnosticInfo = null;

            if (connectionProperties.ContainsKey("CONNECTION_TYPE"))
            {
                // The CONNECTION_TYPE property corresponds to the key that is defined to look up the channel provider for this
                // connection. For example, the PWIP channel provider is defined at startup to have the key defined in the cfg file:
                //        <Channels>
                //        <Channel TypeKey="PWIP" ProviderType="_4201.Net.IpChannelProvider with 4201.Net" />
                //        </Channels- >
                // So the CONNECTION_TYPE property must have the value of "PWIP" to make the factory look up the PWIP channel provider information
                // to call the channel providers CreateChannel method and return the newly created PWIP channel.
                var provider = GetChannelProvider(connectionProperties["CONNECTION_TYPE"] as string);
                // An unknown or absent connection type returns null instead of throwing.
                if (provider != null)
                {
                    return provider.GetOrCreateChannel(context, connectionProperties, out diagnosticInfo);
                }
            }

            return null;
        }

        /// <summary>
        /// GetDeviceFinder mimics the  GetChannel functionality. The DeviceFinder performs tasks aquiring communication and gathering
        /// information. Based on the CONNECTIOM_TYPE property, the finder is created and instantiated to run.
        /// </summary>
        public static IDeviceFinder GetDeviceFinder(NamedProperties connectionProperties)
        {
            IDeviceFinder finder = null;
            // The properties must be non-empty before the connection type is read.
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionString");

            string connectionTypePropertyValue = connectionProperties.GetValueAsString("CONNECTION_TYPE");

            ChannelDefinition definition = DeviceRegistry.Configuration.GetChannelDefinition(connectionTypePropertyValue);

            if (definition != null)
            {
                // LoadType returning null, or a type that is not an IDeviceFinder, leaves the
                // finder null.
                var finderType = TypeLoader.LoadType(definition.DeviceFinderType);
                if (finderType != null && Activator.CreateInstance(finderType) is IDeviceFinder tempFinder)
                {
                    finder = tempFinder;
                }
            }

            return finder;
        }

        /// <summary>
        /// GetDeviceConnector works the same way as the GetDeviceFinder and GetChannelProvider functions work. It aquires the type of connection being
        /// established with the device (e.g.: IP or Modbus), and returns a IDeviceConnector assigned to connect with the connection protocol
        /// chosen.
        /// </summary>
        public static IDataSourceConnector GetDeviceConnector(NamedProperties connectionProperties)
        {
            IDataSourceConnector connector = null;
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionProperties");

            string connectionTypePropertyValue = connectionProperties.GetValueAsString("CONNECTION_TYPE");

            ChannelDefinition definition = DeviceRegistry.Configuration.GetChannelDefinition(connectionTypePropertyValue);
            if (definition != null)
            {
                // A null from the "as" cast gives null when the type is not an
                // IDataSourceConnector.
                var connectorType = TypeLoader.LoadType(definition.DeviceConnectorType);
                connector =
                connectorType == null ? null : Activator.CreateInstance(connectorType) as IDataSourceConnector;

                return connector;
            }

            return connector;
        }
    }
}
