/*
 * Copies meter verification run reports from a device's 20-slot history log into the local
 * database on a BackgroundWorker started by Launch. Gen5 and FRP devices first read the most
 * recent slot and its run number, then walk slots forward with wraparound. Other devices read the
 * latest run number at slot 0 and walk slots downward to 0. Each scan saves new reports in
 * run-number order with transmitter details, restores the log index and clears the device's sync
 * flags. The device's IsBackgroundSyncCall, Iteration and MaxCount are shared with the view model,
 * which polls them to show progress and waits while the flag is set.
 */
using Unity;
using System;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Controls;
using System.Threading;
using System.ComponentModel;
using NLog;
using ProLink.DataEntityLibrary;
using System.Collections.Generic;
using System.Linq;

namespace ProLink.DeviceUI
{
    public class MVCustomerInfoUseCaseLauncher : IDeviceUseCaseLauncher
    {
        /// <summary>
        /// Slot indices already visited in the current pass; StopThread empties it after each pass.
        /// </summary>
        List<int> _IndexList = new List<int>();
        private MVDeviceData _MVDeviceInfo;
        private MeterVerificationContext _dbContext;
        private MVHistoryDataLog _Sync;
        /// <summary>
        /// Reports gathered by one pass; cleared at the start of each DoWork so reports from an
        /// earlier pass are not saved twice.
        /// </summary>
        private readonly List<MVReport> _ListReport = new List<MVReport>();
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public BackgroundWorker MVStatus;
        protected string _SensorModel;

        #region IDeviceUseCaseLauncher Members
        public IDeviceUI UseCaseController { get; set; }

        public IUnityContainer Container { get; set; }

        public IDeviceContext Context { get; set; }

        public DeviceDashboardView MainView { get; set; }
        #endregion

        /// <summary>
        /// Cursor into the 20-slot log: the Gen5 scan advances it from the most recent slot, and
        /// the legacy scan counts it down to 0.
        /// </summary>
        private ushort _MostRecentRunCounter { get; set; }
        /// <summary>
        /// Run number at the most recent slot, read by ReadLastUpdatedRunNumber; the Gen5 scan sets
        /// it to 21 once it starts from slot 0, so that start-at-zero case applies only once.
        /// </summary>
        public int _LastRunNumber { get; set; }
        /// <summary>
        /// Slot the Gen5 scan started from, written back to the device when the scan ends.
        /// </summary>
        private ushort _MostRecentRunCounterOriginal { get; set; }
        #region Method

        public void Launch(string name)
        {
            // Without a device nothing starts; the database context and device data are created
            // fresh on each launch.
            if (Context.Device != null)
            {
                _dbContext = new MeterVerificationContext();
                _MVDeviceInfo = new MVDeviceData(Context.Device);
                StartSyncing();
            }
        }

        public void StartSyncing()
        {
            // Cancellation is enabled so StopThread can call CancelAsync, but the scans here stop
            // on the device's IsStopSync flag, not on CancellationPending.
            MVStatus = new BackgroundWorker() { WorkerSupportsCancellation = true };
            MVStatus.DoWork += MVStatus_DoWork;
            MVStatus.RunWorkerCompleted += MVStatus_RunWorkerCompleted;
            MVStatus.RunWorkerAsync();
        }


        private void MVStatus_DoWork(object sender, DoWorkEventArgs e)
        {
            _ListReport.Clear();
            // Syncs only devices that support online history and lack the IsValnelio feature, or
            // that have IsMCValnelioV623.
            if ((_MVDeviceInfo.IsOnlineSupported && !Context.Device.IsFeatureEnabled("IsValnelio")) || Context.Device.IsFeatureEnabled("IsMCValnelioV623"))
            {
                _Sync = new MVHistoryDataLog(Context.Device, ref _dbContext);
                // The view model compares this cached serial number with a fresh read to tell
                // whether this pass belongs to the same sensor.
                Context.Device.SensorSerialNumber = Context.Device.ReadValue<uint>("SensorSerialNumber");
                // Set before either scan starts; the view model waits while it is true, and both
                // scans clear it when they finish.
                Context.Device.IsBackgroundSyncCall = true;
                if (Context.Device.IsGen5Device || Context.Device.IsFRPDevice)
                {
                    // Must run first, because it sets the starting slot and the _LastRunNumber the
                    // Gen5 scan relies on.
                    ReadLastUpdatedRunNumber();
                    SyncGen5HistoryData();
                }
                else
                {
                    SyncHistoryData();
                }
            }
        }

        private void MVStatus_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On failure the flag is cleared here too, otherwise the view model would keep waiting
            // on it.
            if (e.Error != null)
            {
                log.Error("Exception Captured", e.Error);
                if (Context != null && Context.Device != null)
                {
                    Context.Device.IsBackgroundSyncCall = false;
                }
            }
            // Runs whether or not the pass failed, so the worker is released and the index list is
            // emptied before the next launch.
            StopThread();
        }

        private void SyncGen5HistoryData()
        {
            // Saved before the wrap adjustment below so that the device's log index can be put
            // back afterwards.
            _MostRecentRunCounterOriginal = _MostRecentRunCounter;
            _SensorModel = Context.Device.ReadValue<string>("SensorType_Str16");

            int i = 0;
            int indexValue = 0;
            int runCount = 0;
            int j = 0;
            var finalAssyNumber = "0";
            #region Circular_History_Logic

            var tempRunNumber = _LastRunNumber;
            // When the online maximum is below the last run number, the start slot moves forward
            // by 20 minus the difference, modulo 20. Example: last run 25, online maximum 22,
            // counter 5 gives difference 3, start 17, counter 22, then 2.
            if (_Sync.OnlineMaxRunNumber != 0 && _Sync.OnlineMaxRunNumber < _LastRunNumber)
            {
                int subtractValue = _LastRunNumber - _Sync.OnlineMaxRunNumber;
                int startOfLoop = 20 - subtractValue;

                _MostRecentRunCounter = (ushort)(startOfLoop + _MostRecentRunCounter);

                if (_MostRecentRunCounter > 20)
                    _MostRecentRunCounter -= 20;
            }
            #endregion

            try
            {
                // finalAssyNumber stays "0" when this read throws or returns null or empty.
                var finalAsmNum = Context.Device.ReadValue<string>("FinalAssemblyNumber");
                if (!string.IsNullOrEmpty(finalAsmNum))
                    finalAssyNumber = finalAsmNum;
            }
            catch (Exception exp)
            {
                log.Error("Exception Captured", exp);
            }

            // Progress total read by the view model: the last run number when it is 18 or less,
            // otherwise 20. For example, 5 gives 5, and 19 or more gives 20.
            Context.Device.MaxCount = _LastRunNumber >= 19 ? 20 : _LastRunNumber;
            // i counts only accepted reads. A read that repeats the previous run number moves on
            // to the next slot without counting it.
            while (i <= 19)
            {
                // Set by StopThread or by the view model, it ends the scan before the next slot.
                if (Context.Device.IsStopSync)
                {
                    break;
                }
                Context.Device.Iteration = i;
                j = _MostRecentRunCounter + 1;

                _MostRecentRunCounter++;

                // Slot 20 wraps to slot 0. The second test starts at slot 0 when no online maximum
                // exists and at most 20 runs were logged; setting _LastRunNumber to 21 makes that
                // test fail from then on. Example: cursor 19 gives j 20, so slot 0 is read and the
                // cursor restarts at 0.
                if (j > 19 || (_LastRunNumber <= 20 && _Sync.OnlineMaxRunNumber == 0))
                {
                    var MostRecentRunCounter = (ushort)(0);
                    _MostRecentRunCounter = MostRecentRunCounter;
                    j = MostRecentRunCounter;
                    _LastRunNumber = 21;                    
                }
                // Records each slot index once. A repeated index is not read; it means every slot
                // has been visited, so the scan ends.
                if (!_IndexList.Contains(j))
                {
                    _IndexList.Add(j);
                }
                else
                {
                    break;
                }
                if (_MostRecentRunCounter == ushort.MaxValue)
                    _MostRecentRunCounter = 19;
                // SetDataLogIndexGen5 waits after selecting the slot, before SyncGen5Data reads
                // it.
                SetDataLogIndexGen5(j);
                var syncMVReport = _Sync.SyncGen5Data();
                //If Report is not New, read the entry again
                if (tempRunNumber == syncMVReport.RunNumber)
                {
                    SetDataLogIndexGen5(j);
                    syncMVReport = _Sync.SyncGen5Data();
                }

                if (syncMVReport != null)
                {
                    // The first read seeds the run number that later reads are compared with to
                    // spot repeats.
                    if (i == 0)
                    {
                        indexValue = _Sync.RunNumber;
                        runCount = _Sync.RunNumber;
                        int onlineMaxRun = _Sync.OnlineMaxRunNumber;
                    }
                    // The scan ends at the first report the log flags as already existing, or at a
                    // run number of 0.
                    if (_Sync.IsReportExists)
                    {
                        break;
                    }
                    int tempRun = Convert.ToInt32(syncMVReport.RunNumber);

                    if (tempRun == 0)
                    {
                        break;
                    }
                    else if (indexValue == tempRun && i != 0)
                    {
                        continue;
                    }
                    else
                    {
                        indexValue = tempRun;
                        // Reports missing the HART unique id or the sensor serial number are not
                        // kept, but they still count toward i.
                        if (syncMVReport.CPHartUniqueID != null && syncMVReport.SensorSerialNumber != null)
                        {
                            _ListReport.Add(syncMVReport);
                        }
                    }
                }
                i++;
            }

            if (_ListReport.Count > 0)
            {
                // Saved oldest run first; each report gets its own MVDeviceInfo row and its own
                // Save call.
                foreach (MVReport Run in _ListReport.OrderBy((Run) => { return Convert.ToInt32(Run.RunNumber); }).ToList())
                {
                    _dbContext.AddReport(Run);
                    MVDeviceInfo newDevice = new MVDeviceInfo();
                    newDevice.TransmitterModel = Context.Device.DeviceName;
                    newDevice.Tag = Context.Device.Identity.DeviceTag;
                    newDevice.TransmitterSerialNumber = finalAssyNumber;
                    newDevice.SensorModel = _SensorModel;
                    newDevice.ReportID = Run.ID;
                    newDevice.MVReport = Run;

                    _dbContext.AddDeviceInfo(newDevice);
                    _dbContext.Save();

                    log.Info("MVViewModel Run number" + Run.RunNumber);
                }
            }
            // Puts the log index back on the slot the scan started from; HART devices also get the
            // Modbus index restored.
            _Sync.SetDataLogIndex(_MostRecentRunCounterOriginal);
            if (Context.Device.IsFeatureEnabled("IsHart"))
            {
                _Sync.SetDataLogIndexModbus(_MostRecentRunCounterOriginal);
            }
            // Resets the shared flags and progress so the view model stops waiting and shows no
            // stale count.
            Context.Device.IsStopSync = true;
            Context.Device.IsBackgroundSyncCall = false;
            Context.Device.Iteration = 0;
            Context.Device.MaxCount = 0;
        }

        private void SyncHistoryData()
        {
            int i = 0;
            int indexValue = 0;
            int k = 0;
            _MostRecentRunCounter = (ushort)(0);
            // Selects slot 0 and waits so that the run number read next belongs to the most recent
            // run.
            _Sync.SetDataLogIndex(0);

            if (Context.Device.IsFeatureEnabled("IsHart"))
            {
                Thread.Sleep(1000);
            }
            else
            {
                Thread.Sleep(500);
            }

            indexValue = Context.Device.ReadValue<ushort>("FCFVDatalog_RunNumber");
            var tempRunNumber = indexValue;
            #region Circular_History_Logic
            // The cursor becomes the number of slots to read: the run number capped at 20, or,
            // when an online maximum exists, the run number minus that maximum, kept between 0 and
            // 20. Example: run 27 with online maximum 20 gives 7, so slots 6 down to 0 are read.
            if (_Sync.OnlineMaxRunNumber == 0)
            {
                if (indexValue < 20)
                {
                    _MostRecentRunCounter = (ushort)(indexValue);
                }
                else
                {
                    _MostRecentRunCounter = (ushort)(20);
                }
            }
            if (_Sync.OnlineMaxRunNumber != 0)
            {
                _MostRecentRunCounter = (ushort)Math.Min(20, Math.Max(0, indexValue - _Sync.OnlineMaxRunNumber));
            }
            #endregion

            var finalAssyNumber = "0";
            try
            {
                var finalAsmNum = Context.Device.ReadValue<string>("FinalAssemblyNumber");
                if (!string.IsNullOrEmpty(finalAsmNum))
                    finalAssyNumber = finalAsmNum;
            }
            catch (Exception exp)
            {
                log.Error("Exception Captured", exp);
            }

            Context.Device.MaxCount = indexValue >= 19 ? 20 : indexValue;
            int runCount = 0;

            while (i <= 19)
            {
                if (Context.Device.IsStopSync)
                {
                    break;
                }

                // A cursor of 0 means slot 0 has already been read, so the downward walk is over.
                if (_MostRecentRunCounter == 0)
                {
                    break;
                }
                Context.Device.Iteration = i;
                // Reads the slot one below the cursor and moves the cursor down with it.
                k = _MostRecentRunCounter - 1;
                
                _MostRecentRunCounter--;
                _Sync.SetDataLogIndex(k);
                if (Context.Device.IsFeatureEnabled("IsHart"))
                {
                    Thread.Sleep(1000);
                }
                Thread.Sleep(2000);

                // A slot already in the list is not read; i and the cursor are moved back before
                // the loop continues.
                if (!_IndexList.Contains(k))
                {
                    _IndexList.Add(k);
                }
                else
                {
                    i--;
                    _MostRecentRunCounter++;
                    continue;
                }


                // The index is selected a second time just before the entry is read.
                _Sync.SetDataLogIndex(k);

                var syncMVReport = _Sync.SyncData();

                //If Report is not New, read the entry again
                if (tempRunNumber == syncMVReport.RunNumber)
                {
                    SetDataLogIndexLegacy(k);
                    syncMVReport = _Sync.SyncData();
                }

                    if (syncMVReport != null)
                {
                    if (i == 0)
                    {
                        // runCount starts at the run number of the first slot read and then
                        // follows each accepted report; a repeat skips the i++ while the cursor
                        // has already moved on.
                        runCount = _Sync.RunNumber;
                        int latestRun = _Sync.RunNumber;
                        int onlineMaxRun = _Sync.OnlineMaxRunNumber;
                    }
                    if (_Sync.IsReportExists)
                    {
                        break;
                    }
                    int tempRun = Convert.ToInt32(syncMVReport.RunNumber);

                    if (tempRun == 0)
                    {
                        break;
                    }
                    else if (runCount == tempRun && i != 0)
                    {
                        continue;
                    }
                    else
                    {
                        runCount = tempRun;
                        if (syncMVReport.CPHartUniqueID != null && syncMVReport.SensorSerialNumber != null)
                        {
                            _ListReport.Add(syncMVReport);
                        }
                    }
                }
                i++;
            }

            if (_ListReport.Count > 0)
            {
                foreach (MVReport Run in _ListReport.OrderBy((Run) => { return Convert.ToInt32(Run.RunNumber); }).ToList())
                {
                    _dbContext.AddReport(Run);
                    MVDeviceInfo newDevice = new MVDeviceInfo();
                    newDevice.TransmitterModel = Context.Device.DeviceName;
                    newDevice.Tag = Context.Device.Identity.DeviceTag;
                    newDevice.TransmitterSerialNumber = finalAssyNumber;
                    // _SensorModel is read from the device only in the Gen5 scan, so here it holds
                    // what an earlier Gen5 pass of this instance left there, or null.
                    newDevice.SensorModel = _SensorModel;
                    newDevice.ReportID = Run.ID;
                    newDevice.MVReport = Run;

                    _dbContext.AddDeviceInfo(newDevice);
                    _dbContext.Save();

                    log.Info("Saved to database from Usecase launcher" + Run.RunNumber);
                }
            }
            // Leaves the log pointing at slot 0 again.
            _Sync.SetDataLogIndex(0);
            Context.Device.IsStopSync = true;
            Context.Device.IsBackgroundSyncCall = false;
            Context.Device.Iteration = 0;
            Context.Device.MaxCount = 0;
        }

        /// <summary>
        /// Selects a Gen5 slot, and on HART devices the Modbus index too, then waits 2 s (4 s on
        /// HART) before the caller reads it.
        /// </summary>
        private void SetDataLogIndexGen5(int indexValue)
        {
            _Sync.SetDataLogIndex(indexValue);
            if (Context.Device.IsFeatureEnabled("IsHart"))
            {
                _Sync.SetDataLogIndexModbus(indexValue);
                Thread.Sleep(2000);
            }
            Thread.Sleep(2000);

            log.Info("Index value in Usecase launcher" + indexValue);
        }

        /// <summary>
        /// Selects a legacy slot, waits 2 s (3 s on HART), then selects it again before logging;
        /// used when an entry is read a second time.
        /// </summary>
        private void SetDataLogIndexLegacy(int indexValue)
        {
            _Sync.SetDataLogIndex(indexValue);
            if (Context.Device.IsFeatureEnabled("IsHart"))
            {
                Thread.Sleep(1000);
                
            }
            Thread.Sleep(2000);
            _Sync.SetDataLogIndex(indexValue);
            log.Info("Index value in Usecase launcher" + indexValue);
        }

        /// <summary>
        /// Reads the most recent slot index into the cursor and selects that slot, through the
        /// Modbus index with a 2 s wait on HART devices. Only on a good status is that slot's run
        /// number read into _LastRunNumber; otherwise it keeps its earlier value.
        /// </summary>
        public void ReadLastUpdatedRunNumber()
        {
            StatusCode status = StatusCode.Bad;
            _MostRecentRunCounter = Context.Device.ReadValue<ushort>("LastMVRunIndexNumber");
            if (Context.Device.IsFeatureEnabled("IsHart"))
            {
                status = _Sync.SetDataLogIndexModbus(_MostRecentRunCounter);
                Thread.Sleep(2000);
            }
            else
                status = _Sync.SetDataLogIndex(_MostRecentRunCounter);

            if (StatusCode.IsGood(status))
            {
                _LastRunNumber = Context.Device.ReadValue<ushort>("FCFVDatalog_RunNumber");
            }
        }
                
        /// <summary>
        /// Cancels and drops the worker, raises IsStopSync so any running scan leaves its loop, and
        /// empties the index list for the next pass.
        /// </summary>
        public void StopThread()
        {
            if (MVStatus != null)
            {
                MVStatus.CancelAsync();
                MVStatus.Dispose();
                MVStatus = null;
            }
            if (Context != null)
            {
                Context.Device.IsStopSync = true;
            }
            if (_IndexList != null)
            {
                _IndexList.Clear();
            }
        }
        #endregion

        public void LaunchTabWidget(LaunchTabWidgetDefinition launchWidgetDefinition)
        {
       
        }
    }
}
