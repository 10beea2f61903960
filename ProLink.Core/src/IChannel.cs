using System;

namespace ProLink.Core
{
    /// <summary>
    /// The IChannel is the Core library interface for representing a Channel.
    /// This interface defines the contract and behviors for connecting and
    /// communicating with a remote channel. Implementations of this interface will
    /// typically only expose public members required to connect to remote channels.
    /// Instances of this class are typically obtained by making request through a IChannelProvider.
    /// 
    /// </summary>
    /// <d4p1:description>
    /// Implements handling of communication with channels where a reference counting mechanism
    /// is used to keep track of its conectivity. Channels will automatically be destroyed once
    /// reference count reaches 0.
    /// </d4p1:description>  
    public interface IChannel
    {
        /// <summary>
        /// Excutes the connection to the channel
        /// </summary>
        /// <param name="diagnosticInfo">Contains error information</param>
        /// <returns></returns>
        StatusCode Connect(out DiagnosticInfo diagnosticInfo);


        /// <summary>
        /// Executes an already composed channel query
        /// </summary>
        /// <param name="query"></param>
        /// <param name="maxRetry"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        IAsyncResult ExecuteQuery(ChannelQuery query, int maxRetry, IOPriority priority);


        /// <summary>
        /// Executes a query and returns the response
        /// </summary>
        /// <param name="query"></param>
        /// <param name="maxRetry"></param>
        /// <param name="priority"></param>
        /// <returns></returns>
        ChannelResponse ExecuteQuerySync(ChannelQuery query, int maxRetry, IOPriority priority);

        /// <summary>
        /// Closes the channel
        /// </summary>
        void Shutdown();
        
        /// <summary>
        /// The settings this channel was initiated with (from app.cfg)
        /// </summary>
        NamedProperties Settings
        {
            // Read only; the settings are fixed for the life of the channel.
            get;
        }

        /// <summary>
        /// Unlike Settings, the name can be reassigned after the channel is created.
        /// </summary>
        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// This method will be used by the DateSource or device to register when they communicating with a channel, this emplying a referece counting mechanism in order
        /// to know when to destroy the channel.
        /// </summary>
        /// <param name="dataSource"></param>
        void RequestChannel(IDataSource dataSource);

        /// <summary>
        /// This method will be used by the DateSource or device to unregister themselves when they finish communicating with a channel, this emplying a referece counting mechanism in order
        /// to know when to destroy the channel.
        /// </summary>
        /// <param name="dataSource"></param>
        void ReleaseChannel(IDataSource dataSource);
    }
}
