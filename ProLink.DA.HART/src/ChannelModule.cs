/*
 * Supplies the Ninject bindings for one communication channel. The concrete IChannel class is
 * resolved by name from the channel definition, and the connection properties are handed to it as
 * a single shared instance.
 */
namespace ProLink.DA.HART
{
    using ProLink.Core;
    using ProLink.Core.Util;
    using System;
    using Ninject;
    using Ninject.Modules;

    internal class ChannelModule : NinjectModule
    {
        private readonly ChannelDefinition _ChannelDefinition;
        private readonly NamedProperties _ConnectionProperties;

        /// <summary>
        /// Both arguments are checked by the guard before being stored, so Load can use them
        /// without null checks.
        /// </summary>
        public ChannelModule(ChannelDefinition channelDefinition, NamedProperties connectionProperties)
        {
            Guard.ArgumentNotNull(channelDefinition, "channelDefinition");
            Guard.CollectionNotNullOrEmpty(connectionProperties, "connectionProperties");

            this._ChannelDefinition = channelDefinition;
            this._ConnectionProperties = connectionProperties;
        }

        public override void Load()
        {
            // The type name in the definition is resolved at load time, so a name that cannot be
            // resolved surfaces when the kernel loads this module.
            var channelType = TypeLoader.LoadType(this._ChannelDefinition.Type);
            // Every IChannel request is served by the loaded type, and the NamedProperties
            // constant bound below is available to it through the kernel.
            this.Bind<IChannel>().To(channelType);
            this.Bind<NamedProperties>().ToConstant(this._ConnectionProperties);
        }
    }
}
