/*
 * Runs a device poll on a BackgroundWorker and reports its progress and final device list through
 * two events. PollDevices packs the server URL and connection strings into a dictionary for
 * DoWork. DoWork asks the connection service for one finder per string, then waits on each finder
 * in turn, sampling its device list once a second. ReportProgress calls reach ProgressChanged,
 * which raises DevicePollInProgress, and RunWorkerCompleted raises DevicePollCompleted with the
 * last list. Setting IsStopPolling to true ends the wait loops early and stops each remaining
 * finder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Unity;
using ProLink.Core;
using ProLink.Core.Client.Connection;
using NLog;

namespace ProLink.Infrastructure
{
    public class DeviceFinder
    {
        protected IConnectionService _ConnectionService;
        private readonly IUnityContainer _Container;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// A new worker replaces this one on each PollDevices call, and DoWork reports progress
        /// through this field rather than through its sender.
        /// </summary>
        private BackgroundWorker _PollWorker = new BackgroundWorker();

        /// <summary>
        /// The connection service is resolved here, so the container needs an IConnectionService
        /// registration before a DeviceFinder is built.
        /// </summary>
        public DeviceFinder(IUnityContainer container)
        {
            _Container = container;
            _ConnectionService = _Container.Resolve<IConnectionService>();
        }

        public void PollDevice(string serverUrl, string connectionString)
        {
            var connectionStrings = new List<string> { connectionString };
            PollDevices(serverUrl, connectionStrings);
        }

        /// <summary>
        /// The flag is cleared first so that a stop left over from an earlier poll does not end
        /// this one at once; the dictionary keys must match the ones DoWork reads.
        /// </summary>
        public void PollDevices(string serverUrl, List<string> connectionStrings)
        {
            IsStopPolling = false;
            var parameters = new Dictionary<string, object>();
            parameters["ServerUrl"] = serverUrl;
            parameters["PollStrings"] = connectionStrings;

            _PollWorker = new BackgroundWorker();
            _PollWorker.WorkerReportsProgress = true;
            _PollWorker.ProgressChanged += _PollWorker_ProgressChanged;
            _PollWorker.DoWork += _PollWorker_DoWork;
            _PollWorker.RunWorkerCompleted += _PollWorker_RunWorkerCompleted;
            _PollWorker.RunWorkerAsync(parameters);
        }

        /// <summary>
        /// IsStopPolling is set to true once the poll has ended. The list is null when DoWork
        /// returned early, found no finders or caught an exception, since Result is then never set.
        /// </summary>
        void _PollWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                var iPollResult = e.Result as DeviceIdentifierList;
                IsStopPolling = true;
                if (DevicePollCompleted != null)
                {
                    DevicePollCompleted(this, new DevicePollEventArgs
                    {
                        DeviceList = iPollResult,
                        IsInProgress = false,
                        Progress = 100,
                        IsPollStoped=IsStopPolling
                    });
                }

            }
            catch (Exception ex)
            {
                log.Error("Error in Pollworker completed", ex);
            }
        }
        /// <summary>
        /// The worker thread reads this flag in its loops; setting it to true elsewhere asks the
        /// running poll to stop.
        /// </summary>
        public bool IsStopPolling { get; set; }
        /// <summary>
        /// If the argument is not the expected dictionary or has no string list, the method returns
        /// with no Result.
        /// </summary>
        void _PollWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var parameters = e.Argument as Dictionary<string, object>;
                if (parameters == null) return;
                var serverUrl = parameters["ServerUrl"] as string;
                var connectionStrings = parameters["PollStrings"] as List<string>;
                if (connectionStrings == null) return;

                // Only connection strings for which the service hands back a finder take part in
                // the poll.
                var deviceFinders = new List<PollPair>();
                foreach (var connectionString in connectionStrings)
                {
                    IDeviceFinder deviceFinder = null;
                    _ConnectionService.Poll(serverUrl, connectionString, out deviceFinder);
                    if (deviceFinder != null)
                    {
                        deviceFinders.Add(new PollPair
                                              {
                                                  ConnectingString = connectionString,
                                                  DeviceFinder = deviceFinder,
                                                  MaxTime = deviceFinder.GetTimeRemaining()
                                              });
                    }
                }

                // The total is the sum of every finder's remaining time at this point. It falls
                // back to 5 when that sum is zero or less, which keeps the division below from
                // dividing by zero.
                var totalTimeNeeded = 0f;
                foreach (var df in deviceFinders)
                {
                    totalTimeNeeded +=df.DeviceFinder.GetTimeRemaining();
                }
                if(totalTimeNeeded<=0)
                {
                    totalTimeNeeded = 5;
                }

                var progress = 0;
                DeviceIdentifierList iReturnResult = null;
                foreach (var deviceFind in deviceFinders.Select(deviceFindr => deviceFindr.DeviceFinder))
                {
                    if (deviceFind != null)
                    {
                        while (deviceFind.IsInProgress()&&!IsStopPolling)
                        {
                            // The loop samples once a second while the current finder runs and no
                            // stop has been requested.
                            System.Threading.Thread.Sleep(1000);
                            iReturnResult = Serializer<DeviceIdentifierList>.DeserializeObject(Serializer<DeviceIdentifierList>.SerializeObject(deviceFind.GetDeviceList()));
                            int iTimeRemaining = deviceFind.GetTimeRemaining();
                            string currentDev = deviceFind.GetCurrentPollDevice();
                            // Worked example: with a total of 20 and 15 remaining, the value is
                            // (20-15)/20*100 = 25. The remaining time comes from the current
                            // finder only.
                            progress = (int)((Convert.ToSingle(totalTimeNeeded-iTimeRemaining) / Convert.ToSingle(totalTimeNeeded)) * 100d);
                            _PollWorker.ReportProgress(progress, new DevicePollEventArgs
                            {
                                DeviceList = iReturnResult,
                                CurrentPollDevice = currentDev,
                                IsInProgress = true,
                                TimeRemaining = deviceFind.GetTimeRemaining()
                            });


                        }
                        // After Stop the thread spins until the finder reports it is no longer in
                        // progress, so the list read below is the stopped finder's last one.
                        if (IsStopPolling)
                        {
                            deviceFind.Stop();
                            while (deviceFind.IsInProgress()) { }
                        }
                        // Each finder overwrites this variable, so the result is the list of the
                        // last finder in order.
                        iReturnResult = deviceFind.GetDeviceList();
                    }
                }

                // The final report still has IsInProgress set to true; only the completion event
                // carries false.
                progress = 100;
                _PollWorker.ReportProgress(progress, new DevicePollEventArgs
                {
                    DeviceList = iReturnResult,
                    IsInProgress = true
                });
                e.Result = iReturnResult;
            }
            catch(Exception ex)
            {
                // Failures are logged and swallowed, and Result stays unset, so the completion
                // handler gets a null list.
                log.Error("Error in poll dowork",ex);
            }

        }

        /// <summary>
        /// The reported percentage is copied into the event args before DevicePollInProgress is
        /// raised. Reports whose state is not a DevicePollEventArgs are dropped.
        /// </summary>
        void _PollWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                var progressArgs = e.UserState as DevicePollEventArgs;
                if (progressArgs != null)
                {
                    progressArgs.Progress = e.ProgressPercentage;
                    OnDevicePollInProgress(progressArgs);
                }
            }
            catch (Exception ex)
            {
                log.Error("error in poll progress changed",ex);
            }
        }
        /// <summary>
        /// Pairs a finder with the connection string it came from and the time it had remaining
        /// when it was created.
        /// </summary>
        internal class PollPair
        {
            internal IDeviceFinder DeviceFinder { get; set; }
            internal string ConnectingString { get; set; }
            internal int MaxTime { get; set; }
        }
        public event DevicePollDelegate DevicePollInProgress;
        protected void OnDevicePollInProgress(DevicePollEventArgs args)
        {
            if (DevicePollInProgress != null)
            {
                DevicePollInProgress(this, args);
            }
        }
        public event DevicePollDelegate DevicePollCompleted;
    }
}
