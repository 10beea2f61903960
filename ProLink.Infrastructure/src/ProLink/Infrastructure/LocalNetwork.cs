/*
 * Turns a connection string into a channel object. NamedProperties splits the string,
 * ChannelFactory picks a connector or finder from the parts, and that object is initialized with
 * them. Poll runs Find on a new thread.
 */
using System;
using System.Threading;
using ProLink.Core;
using ProLink.Core.Client.Connection;
using ProLink.Core.Util;
using ProLink.Core.Client;

namespace ProLink.Infrastructure
{
    public class LocalNetwork : INetworkChannel
    {
        #region INetworkChannel Members

        public void Open(string connectionString)
        {
            // Only Poll and Connect are supported; Open and Close both throw.
            throw new NotSupportedException();
        }

        public void Close()
        {
            throw new NotSupportedException();
        }

        public StatusCode Poll(string connectionString, out IDeviceFinder deviceFinder)
        {

            deviceFinder = ChannelFactory.GetDeviceFinder(NamedProperties.Split(connectionString));
            deviceFinder.Initialize(NamedProperties.Split(connectionString));
            Thread pollThread = new Thread(RunPoll);
            // The thread is neither kept nor joined. Poll returns Good once it has started.
            pollThread.Start(deviceFinder);

            return StatusCode.Good;
        }

        public StatusCode Connect(string connectionString, out IDataSourceConnector deviceConnection)
        {
            // Exceptions from the factory or Initialize propagate; ConnectionService.ConnectDevice
            // catches them.
            deviceConnection = ChannelFactory.GetDeviceConnector(NamedProperties.Split(connectionString));
            deviceConnection.Initialize(NamedProperties.Split(connectionString));
            return StatusCode.Good;
        }

        public StatusCode GetPortStatus(out PortStatusList portStatusList)
        {
            portStatusList = null;
            return null;
        }

        private void RunPoll(Object obj)
        {
            // Any argument that is not a finder is ignored, and the thread ends without work.
            IDeviceFinder finder = obj as IDeviceFinder;
            if (finder != null)
            {
                finder.Find();
            }
        }



        #endregion
    }
}
