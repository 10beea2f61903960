namespace ProLink.Core
{
    /// <summary>
    /// The IChannelProvider is a class that provides instances of IChannel's. The creation and
    /// resolution of a channle is very comples as channles can be shared across multiple passes (scans). To accomodate this, the provider
    /// will take in context under which the channel is needed. This is primarily needed for task
    /// scheduling.
    /// 
    /// The decision as to whether an existing channel can be reused or a new instance needs
    /// to be created is based on "connection properties". Connection properties essentically are
    /// a list of name-value pairs that describe how to establish a connection to a remote
    /// address. So as an example for a Modbus serial port connection, the connection
    /// properties may include "COM1", "19,200", "Odd Parity", "8 Data bits", "Flow Control On".
    /// 
    /// Channels need to be Initialized when there are created. This is done by calling the
    /// Connect method of a channel.
    /// 
    /// </summary>
    public interface IChannelProvider
    {
        
        /// <summary>
        /// This method returns an instance of a IChannel. 
        /// <param name="context"></param>
        /// <returns></returns>
        IChannel GetOrCreateChannel(OperationContext context, NamedProperties connectionProperties, out DiagnosticInfo diagnosticInfo);
    }
}
