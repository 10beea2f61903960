using System;
using Ninject.Modules;
using ProLink.Core;
using ProLink.Core.Util;


namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Ninject module that handles dependency injection for all of the ModbusAgent components.
    /// </summary>
    internal class ChannelModule : NinjectModule
    {
        #region Fields
        /// <summary>
        /// The channel definition.
        /// </summary>
        private readonly ChannelDefinition _ChannelDefinition;
        
        /// <summary>
        /// The connected properties.
        /// </summary>
        private readonly NamedProperties _ConnectionProperties;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelModule"/> class.
        /// </summary>
        /// <param name="channelDefinition">The channel definition.</param>
        /// <param name="connectionProperties">The connected properties.</param>
        public ChannelModule(ChannelDefinition channelDefinition, NamedProperties connectionProperties)
        {
            // The same properties instance is later bound as a constant, so every object this
            // module resolves shares it.
            _ChannelDefinition = channelDefinition;
            _ConnectionProperties = connectionProperties;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Loads this modules dependency injection bindings.
        /// </summary>
        public override void Load()
        {
            // The channel class is named in configuration and loaded by type name, so an unknown
            // name fails here, when the module loads, not later when the channel is resolved.
            Type channelType = TypeLoader.LoadType(_ChannelDefinition.Type);
            Bind<IChannel>().To(channelType);
            // ToConstant hands out this one instance to every consumer, so a change made by one
            // consumer is seen by all.
            Bind<NamedProperties>().ToConstant(_ConnectionProperties);
        }
        #endregion
    }
}
