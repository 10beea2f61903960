/*
 * Returns one shared channel per connection identity, creating, connecting and registering it on
 * the first request. The identity comes from the connection properties, and TCP connections get
 * their own identity type. Later calls with the same unique key get the registered instance.
 */
using System;
using System.Collections.Generic;
using Ninject;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class ModbusChannelProvider : IChannelProvider
    {
        public IChannel GetOrCreateChannel(OperationContext context, NamedProperties connectionProperties, out DiagnosticInfo diagnosticInfo)
        {
            diagnosticInfo = null;
            ChannelIdentity modbusChannelIdentity = new ModbusChannelIdentity(connectionProperties);
            // The match is case-sensitive: only a CONNECTION_TYPE containing lowercase "tcp"
            // switches the identity type.
            if (connectionProperties.ContainsKey("CONNECTION_TYPE") && ((connectionProperties as Dictionary<string, object>)["CONNECTION_TYPE"] as string).Contains("tcp"))
            {
                modbusChannelIdentity = new ModbusTCPChannelIdentity(connectionProperties);
            }

            IChannel channel = ObjectRegistry.GetComponent(modbusChannelIdentity.UniqueKey, typeof(IChannel)) as IChannel;

            ChannelDefinition channelDefinition = DeviceRegistry.Configuration.GetChannelDefinition(connectionProperties.GetFailSafeString("CONNECTION_TYPE"));

            if (channel == null)
            {
                // A new kernel is built for each new channel so the module can bind this channel
                // definition and these properties. diagnosticInfo is filled only by Connect and
                // stays null when an existing channel is returned.
                var ninjectKernel = new Ninject.StandardKernel(new ChannelModule(channelDefinition, connectionProperties));
                channel = ninjectKernel.Get<IChannel>();
                channel.Name = modbusChannelIdentity.UniqueKey;
                channel.Connect(out diagnosticInfo);
                // Registration happens whatever Connect reported, so later calls return this
                // channel without connecting again.
                ObjectRegistry.RegisterComponentInstance(modbusChannelIdentity.UniqueKey, typeof(IChannel), channel);
            }
            return channel;
        }
    }
}
