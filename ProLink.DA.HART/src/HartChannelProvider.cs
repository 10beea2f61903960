/*
 * Returns one shared channel per connection identity, using the key derived from the connection
 * properties to look it up in the object registry. Only when nothing is registered under that key
 * is a new channel built. It comes from a Ninject kernel loaded with the channel definition for
 * the CONNECTION_TYPE property, and is then named, connected and registered under the key.
 */
using ProLink.Core;
using CompactContainer.Attributes;
using Ninject;

namespace ProLink.DA.HART
{
    [ObjectRole("ProLink.DA.HART.ChannelProvider")]
    public class HartChannelProvider : IChannelProvider
    {
        public IChannel GetOrCreateChannel(OperationContext context, NamedProperties connectionProperties,
            out DiagnosticInfo diagnosticInfo)
        {
            diagnosticInfo = null;

            var unique = new HartChannelIdentity(connectionProperties);
            var ch = ObjectRegistry.GetComponent(unique.UniqueKey, typeof (IChannel)) as IChannel;
            var channelDef = DeviceRegistry.Configuration.GetChannelDefinition(connectionProperties.GetFailSafeString("CONNECTION_TYPE"));

            if (ch == null)
            {
                var kernel = new StandardKernel(new ChannelModule(channelDef,connectionProperties));
                ch = kernel.Get<IChannel>();
                ch.Name = unique.UniqueKey;
                ch.Connect(out diagnosticInfo);

                ObjectRegistry.RegisterComponentInstance(unique.UniqueKey, typeof (IChannel), ch);
            }

            return ch;
        }
    }
}
