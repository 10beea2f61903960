/*
 * Runs device discovery on a background worker and reports it through two events. PollDevice and
 * PollDevices pack the server URL and connection strings into a dictionary and start a new
 * BackgroundWorker with it. DoWork asks the connection service to start a poll for each string,
 * then waits on each finder in turn, reporting a copy of the found devices and a percentage about
 * once a second. ProgressChanged adds the percentage and raises DevicePollInProgress, and
 * RunWorkerCompleted raises DevicePollCompleted with the final list. IsStopPolling is shared by
 * callers and the worker thread, and setting it true ends the waiting early.
 */
using System;
using System.Collections.Generic;
using ProLink.Core.Client.Connection;
using Microsoft.Practices.Unity;
using System.ComponentModel;
using ProLink.Core;
using System.Threading;
using System.Windows;
using ProLink.Core.Devices;
using ProLink.Core.DeviceDataObjects;
using log4net;
using ProLink.Core.Utilities.Encryption;

namespace ProLink.Infrastructure
{
    public class DeviceFinder
    {
        #region Member Variables
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(DeviceFinder));

        protected IConnectionService _ConnectionService;

        IUnityContainer _Container = null;

        private BackgroundWorker _PollWorker = new BackgroundWorker();
        #endregion

        #region Constructor

        public DeviceFinder(IUnityContainer container)
        {
            _Container = container;

            _ConnectionService = _Container.Resolve<IConnectionService>();
        }

        #endregion

        #region Public

        public void PollDevice(string serverUrl, string connectionString)
        {

            List<string> pollStrings = new List<string>();
            pollStrings.Add(connectionString);

            PollDevices(serverUrl, pollStrings);

        }

        public void PollDevices(string serverUrl, List<string> connectionStrings)
        {
            // The flag must be cleared first, because a stop request or the previous completion
            // leaves it true, and the new worker's wait loops would then end at once.
            IsStopPolling = false;
            Dictionary<string, object> pollerDictionary = new Dictionary<string, object>();
            pollerDictionary["ServerUrl"] = serverUrl;
            pollerDictionary["PollStrings"] = connectionStrings;

            // Each call builds a fresh worker and attaches the three handlers to it, so a new poll
            // does not reuse the previous worker instance.
            _PollWorker = new BackgroundWorker();
            _PollWorker.WorkerReportsProgress = true;
            _PollWorker.ProgressChanged += new ProgressChangedEventHandler(_PollWorker_ProgressChanged);
            _PollWorker.DoWork += new DoWorkEventHandler(_PollWorker_DoWork);
            _PollWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_PollWorker_RunWorkerCompleted);
            _PollWorker.RunWorkerAsync(pollerDictionary);

        }

        void _PollWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Result is null when DoWork returned early or caught an exception, so listeners
                // can receive a null list.
                DeviceIdentifierList polledList = e.Result as DeviceIdentifierList;
                // Because the flag is set here, the completed event always reports IsPollStoped as
                // true, whether or not a stop was requested.
                IsStopPolling = true;
                if (DevicePollCompleted != null)
                {
                    DevicePollCompleted(this, new DevicePollEventArgs() { DeviceList = polledList, IsInProgress = false, Progress = 100, IsPollStoped = IsStopPolling });
                }
                

            }
            catch (Exception ex)
            {
                log.Error("Error in Pollworker completed", ex);
            }
        }

        /// <summary>
        /// This is written by callers to request a stop and read by the worker thread between its
        /// one-second checks.
        /// </summary>
        public bool IsStopPolling { get; set; }
        /// <summary>
        /// This pairs a finder returned by the connection service with the connection string that
        /// produced it.
        /// </summary>
        internal class PollPair
        {
            internal IDeviceFinder DeviceFinder { get; set; }
            internal string ConnectingString { get; set; }
            internal int MaxTime { get; set; }
        }

        void _PollWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Dictionary<string, object> pollerDict = e.Argument as Dictionary<string, object>;

                if (null == pollerDict)
                    return;

                string serverUrl = pollerDict["ServerUrl"] as string;
                List<string> connectionStrings = pollerDict["PollStrings"] as List<string>;

                if (null == connectionStrings)
                    return;

                List<PollPair> devicefinderList = new List<PollPair>();

                foreach (string item in connectionStrings)
                {
                    IDeviceFinder deviceFinder = null;
                    // The service hands the finder back through the out parameter, and strings for
                    // which it gives null are skipped.
                    _ConnectionService.Poll(serverUrl, item, out deviceFinder);
                    if (deviceFinder != null)
                    {
                        devicefinderList.Add(new PollPair() { ConnectingString = item, DeviceFinder = deviceFinder, MaxTime = deviceFinder.GetTimeRemaining() });
                    
                    }
                }


                // The total is the sum of every finder's remaining time, taken once before any
                // waiting starts, and it is the base for all progress percentages.
                float totalNumberofSeconds = 0;

                foreach (PollPair item in devicefinderList)
                {
                    totalNumberofSeconds += item.DeviceFinder.GetTimeRemaining();
                }
                //To avoid divide by zero
                
                if (totalNumberofSeconds <= 0)
                    totalNumberofSeconds = 5;

                int progress = 0;
                DeviceIdentifierList polledList = null;

                foreach (PollPair item in devicefinderList)
                {

                    IDeviceFinder DeviceFinder = item.DeviceFinder;

                    if (DeviceFinder != null)
                    {
                        int maxtime = DeviceFinder.GetTimeRemaining();
                        while (DeviceFinder.IsInProgress() && !IsStopPolling)
                        {
                            Thread.Sleep(1000); //so that the UI won't go dead
                            // The serialize and deserialize round trip builds a separate object
                            // graph, so the list sent with the progress event is not the finder's
                            // own list.
                            string polledListString = Serializer<DeviceIdentifierList>.SerializeObject(DeviceFinder.GetDeviceList());
                            polledList = Serializer<DeviceIdentifierList>.DeserializeObject(polledListString);
                            int remainingTime = DeviceFinder.GetTimeRemaining();
                            string currentDeviceNAme = DeviceFinder.GetCurrentPollDevice();
                            // For example, with two finders that have 30 and 20 seconds remaining,
                            // the total is 50, and when the first finder has 10 seconds left the
                            // progress is (50 - 10) / 50 * 100 = 80.
                            progress = (int)(Convert.ToSingle(totalNumberofSeconds - remainingTime) / Convert.ToSingle(totalNumberofSeconds) * 100d);
                            _PollWorker.ReportProgress(progress, new DevicePollEventArgs() { DeviceList = polledList, CurrentPollDevice = currentDeviceNAme, IsInProgress = true, TimeRemaining = DeviceFinder.GetTimeRemaining() });
                        }

                        // After a stop, every later finder in the list also skips its wait loop
                        // and reaches this branch, so each of them is stopped in turn.
                        if (IsStopPolling)
                        {
                            DeviceFinder.Stop();
                            // This waits for the finder to leave its in-progress state before its
                            // final list is read.
                            while (DeviceFinder.IsInProgress()) { }
                        }

                        // Each finder overwrites polledList, so the result is the list of the last
                        // finder that was processed.
                        polledList = DeviceFinder.GetDeviceList();
                        
                    }
                }

                progress = 100;
                // This final report still says IsInProgress true, and the completed event that
                // follows carries IsInProgress false.
                _PollWorker.ReportProgress(progress, new DevicePollEventArgs() { DeviceList = polledList, IsInProgress = true });
                e.Result = polledList;
            }
            catch (Exception ex)
            {
                log.Error("Error in poll dowork", ex);
            }
        }

        void _PollWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

            try
            {
                DevicePollEventArgs args = e.UserState as DevicePollEventArgs;
                if (null != args)
                {
                    // DoWork never sets Progress on the args, so the percentage passed to
                    // ReportProgress is copied in here before listeners see it.
                    args.Progress = e.ProgressPercentage;
                    OnDevicePollInProgress(args);
                }
            }
            catch (Exception ex)
            {
                log.Error("error in poll progress changed", ex);
            }
        }


        protected void OnDevicePollInProgress(DevicePollEventArgs args)
        {
            if (DevicePollInProgress != null)
                DevicePollInProgress(this, args);
        }

        #endregion

        #region Events
        public event DevicePollDelegate DevicePollInProgress;
        public event DevicePollDelegate DevicePollCompleted;
        #endregion

    }
}
