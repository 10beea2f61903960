using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using NLog;
using ProLink.Core;
using ProLink.Core.Client.Connection;
using Unity;

namespace ProLink.Infrastructure
{
    /// <summary>
    /// Connects the devices of the connection views: on a background worker each connection string gets its
    /// connector from IConnectionService.ConnectDevice, which then connects and reports its progress through
    /// ConnectionInProgress. When the worker ends, each connected data source is handed to
    /// IConnectionService.SetupDevice on the thread that started the connection (the UI thread), which builds,
    /// lists and announces the device, and ConnectionCompleted reports the result once.
    /// </summary>
    public class DeviceConnector
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly IConnectionService _ConnectionService;
        private BackgroundWorker _ConnectWorker;
        private IDataSourceConnector _CurrentConnector;
        private volatile bool _IsStopped;

        public DeviceConnector(IUnityContainer container)
        {
            _ConnectionService = container.Resolve<IConnectionService>();
        }

        public event DeviceConnectionDelegate ConnectionInProgress;
        public event DeviceConnectionDelegate ConnectionCompleted;

        /// <summary>
        /// Starts connecting and returns at once. serverUrl is handed on to the connection service. Every
        /// caller passes false for the last argument and nothing tells what true would mean, so it changes
        /// nothing here.
        /// </summary>
        public void ConnectDevice(string serverUrl, List<string> connectionStrings, bool option)
        {
            _IsStopped = false;
            _ConnectWorker = new BackgroundWorker { WorkerReportsProgress = true };
            _ConnectWorker.ProgressChanged += ConnectWorker_ProgressChanged;
            _ConnectWorker.DoWork += ConnectWorker_DoWork;
            _ConnectWorker.RunWorkerCompleted += ConnectWorker_RunWorkerCompleted;
            _ConnectWorker.RunWorkerAsync(new KeyValuePair<string, List<string>>(serverUrl, connectionStrings));
        }

        /// <summary>
        /// Stops the connector at work; the connection then completes as cancelled.
        /// </summary>
        public void StopDeviceConnection()
        {
            _IsStopped = true;
            IDataSourceConnector connector = _CurrentConnector;
            if (connector != null)
            {
                connector.Stop();
            }
        }

        private void ConnectWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var parameters = (KeyValuePair<string, List<string>>)e.Argument;
            var connected = new List<IDataSourceConnector>();
            foreach (string connectionString in parameters.Value)
            {
                if (_IsStopped)
                {
                    break;
                }

                IDataSourceConnector connector;
                _ConnectionService.ConnectDevice(parameters.Key, connectionString, out connector);
                if (connector == null)
                {
                    continue;
                }

                _CurrentConnector = connector;
                // The connectors report their progress through this worker and divide it by the count.
                connector.ConnectionBackgroundWorker = _ConnectWorker;
                connector.deviceCount = parameters.Value.Count;
                try
                {
                    connector.Connect();
                    while (connector.IsInProgress() && !_IsStopped)
                    {
                        Thread.Sleep(50);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error while connecting " + connectionString, ex);
                }
                connected.Add(connector);
            }
            _CurrentConnector = null;
            e.Result = connected;
        }

        private void ConnectWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var args = e.UserState as DeviceConnectionEventArgs;
            if (args != null)
            {
                args.Progress = e.ProgressPercentage;
                ConnectionInProgress?.Invoke(this, args);
            }
        }

        private void ConnectWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var result = new DeviceConnectionEventArgs { Progress = 100, IsConnectionCancelled = _IsStopped };
            if (e.Error != null)
            {
                log.Error("Error in connect worker", e.Error);
            }
            else
            {
                foreach (IDataSourceConnector connector in (List<IDataSourceConnector>)e.Result)
                {
                    result.IsConnectionCancelled |= connector.CancelOperation;
                    if (!connector.IsDeviceSupported)
                    {
                        result.IsDeviceSupported = false;
                        result.VendorCodeNotSupported = connector.VendorCodeNotSupported;
                    }
                    if (connector.IsConnected && connector.DataSource != null)
                    {
                        // A device connected after the stop is let go instead of set up.
                        if (_IsStopped)
                        {
                            connector.DataSource.Disconnect();
                            continue;
                        }
                        IDevice device = _ConnectionService.SetupDevice(connector.DataSource);
                        if (device != null)
                        {
                            result.Device = device;
                            result.IsDeviceConnected = true;
                        }
                    }
                }
            }
            ConnectionCompleted?.Invoke(this, result);
        }
    }
}
