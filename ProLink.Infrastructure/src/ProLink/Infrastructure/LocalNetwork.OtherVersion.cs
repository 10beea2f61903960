/*
 * Implements a local network channel in which Open and Close do nothing. Poll and Connect split
 * the connection string into named properties, ask ChannelFactory for a device finder or a data
 * source connector, and initialize it with the same properties. Poll then starts the finder's Find
 * on its own thread and returns straight away, so the caller follows the poll through the finder
 * it gets back.
 */
using System;
using ProLink.Core.Client.Connection;
using ProLink.Core.Model;
using ProLink.Core.Channel;
using System.Threading;
using ProLink.Core;
using ProLink.Core.Devices;

namespace ProLink.Infrastructure
{
    public class LocalNetwork : INetworkChannel
    {
        #region Public
        public void Open(String connectionString)
        {

        }

        public void Close()
        {

              
        }

        public StatusCode Poll(string connectionString, out IDeviceFinder deviceFinder)
        {
            deviceFinder = null;

            deviceFinder = ChannelFactory.GetDeviceFinder(NamedProperties.Split(connectionString));
            deviceFinder.Initialize(NamedProperties.Split(connectionString));

            if (deviceFinder != null)
            {
                // Find runs on a separate thread so that Poll returns at once, while the caller
                // checks IsInProgress and GetTimeRemaining on the returned finder.
                Thread thread = new Thread(RunPoll);
                thread.Start(deviceFinder);
                
            }


            return StatusCode.Good;
        }

        public StatusCode Connect(string connectionString, out IDataSourceConnector deviceConnector)
        {
            deviceConnector = null;

            deviceConnector = ChannelFactory.GetDeviceConnector(NamedProperties.Split(connectionString));
            deviceConnector.Initialize(NamedProperties.Split(connectionString));

            return StatusCode.Good;
        }

        public StatusCode GetPortStatus(out PortStatusList portStatusList)
        {
            portStatusList = null;

            return null;
        }

       

        private void RunPoll(object obj)
        {
            IDeviceFinder df = obj as IDeviceFinder;

            if (null != df)
            {
                df.Find(); 
                
            }
        }

        #endregion
    }
}
