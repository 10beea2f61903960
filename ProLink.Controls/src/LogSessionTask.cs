/*
 * Runs one data-logging session for a connected device on its own background thread. Start and
 * stop triggers are registered with a scheduler, and when one fires, its handler unregisters that
 * whole set of triggers and calls Start or Stop. Start prepares the log file, opens the writer and
 * launches Run. Run builds the read list and the unit mapping, then loops: it reads the variables,
 * writes one line per cycle and waits out the rest of the interval, and the first written cycle
 * also resolves units and writes a header built from a separate device read. Pause, Resume and
 * Stop reach the loop through the _isPause and _isStopped flags and one shared AutoResetEvent, and
 * status changes are pushed to the attached observers through UpdateStatus.
 */
using IValueFormatter = ProLink.Core.IValueFormatter;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Client;
using System.Linq;
namespace ProLink.Controls
{
    public class LogSessionTask
    {
        /// <summary>
        /// One NLog logger shared by every instance. Errors that the logging loop and the header
        /// code catch are written here instead of being thrown, so this log is where a run that
        /// stops producing lines leaves its trace.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Backs StringProvider and starts null. GetStatusText and GetUnitText localize through it,
        /// while the rest of the class uses the device's resource provider, so whoever creates the
        /// task has to assign it separately for status-bit labels to appear.
        /// </summary>
        IResourceProvider _stringProvider = null;

        /// <summary>
        /// Scheduler that fires the triggers. Adding or removing a start or stop trigger is
        /// mirrored here, and the trigger handlers unregister their triggers from it before they
        /// start or stop the session.
        /// </summary>
        private readonly LogSessionScheduler _scheduler;
        /// <summary>
        /// Stop removes this task from the manager first, before it tears down the triggers and
        /// wakes the loop.
        /// </summary>
        private readonly LogSessionTaskManager _manager;
        /// <summary>
        /// Only instance methods lock on this object, and each constructor assigns it before it
        /// returns, so the field is set by the time any lock statement in this class runs.
        /// </summary>
        private static object _lock = null;
        private string _name;
        /// <summary>
        /// Written by Stop on the caller's thread and read by Run between its steps. Start clears
        /// it before launching the thread. Setting it does not interrupt a device read in progress;
        /// the loop notices it after that read returns.
        /// </summary>
        private bool _isStopped;
        /// <summary>
        /// Set by Pause and cleared by Resume. Run checks it once per cycle, after the interval
        /// wait, together with _isStopped, so a paused loop still finishes the cycle it is in.
        /// </summary>
        private bool _isPause;
        /// <summary>
        /// Cycle length in milliseconds. Start computes it from the sub-session's interval and
        /// unit, and Run subtracts each cycle's measured work time from it to size the following
        /// wait.
        /// </summary>
        private double _timeSpan;
        /// <summary>
        /// Supplies _LogTemplates, the logged variables. Run reads their names, fills their values,
        /// units and address column, and passes the same list to the listener and to the writer for
        /// both the column header and the data lines.
        /// </summary>
        private readonly LogSessionViewModel _LogSessionViewModel;
        /// <summary>
        /// When true, Run also reads the device's StatusVars group each cycle and writes the active
        /// bits into the status column; when false, that column is written empty. Run reads the
        /// flag at the start of every cycle, so a change takes effect on the next line.
        /// </summary>
        public bool LogErrorStatus { get { return _logErrorStatus; } set { _logErrorStatus = value; } }
        private bool _logErrorStatus = false;
        private readonly LogSessionModel _LogSession;
        /// <summary>
        /// The constructor takes the first sub-session, so a session whose LogSubSessions list is
        /// empty fails at construction. Its TimeInterval and TimeUnit set the cycle length, and Run
        /// stamps its StartTime and StopTime around the logging loop.
        /// </summary>
        private readonly LogSubSessionModel _LogSubSession;
        private bool IsSessionStarted = false;
        /// <summary>
        /// The device that every read in this class goes through. It also supplies the identity,
        /// feature flags, configuration and resource strings that the header and unit code branch
        /// on.
        /// </summary>
        private readonly ClientNDDADevice _Device;
        public bool IsAvailable { get { return _isAvailable; } set { _isAvailable = value; } }
        public string Name { get { return _name; } set { _name = value; } }
         public IResourceProvider StringProvider { get { return _stringProvider; } set { _stringProvider = value; } }
        public ClientNDDADevice Device { get { return _Device; } }
        /// <summary>
        /// Run calls LogDeviceDataCallback after each good read and UpdateLogStatus after each
        /// written line, with no null check, so the listener has to be assigned before Start
        /// launches the thread.
        /// </summary>
        public ILogDeviceReadCallbackListner LogCallBackListner { get; set; }
        /// <summary>
        /// Results of the header read, shared by the metadata builders and the calibration row.
        /// DataLogMetaData replaces it before each header build, the device read fills it, and
        /// BuildCalibrationData clears it once the values row is done.
        /// </summary>
        ItemValueResultCollection historyResults = new ItemValueResultCollection();
        /// <summary>
        /// Names requested in the header read. DataLogMetaData or MetaDataForPelvaTo fills it, and
        /// DataLogMetaData clears it at the end of the build, so a later header build starts from
        /// an empty request list.
        /// </summary>
        ItemCollection itemCollection = new ItemCollection();
        DiagnosticInfoCollection dialogResults = new DiagnosticInfoCollection();
        /// <summary>
        /// Pieces of the metadata line. DataLogMetaData resets them to empty, or recomputes them in
        /// the case of version and buildRev, before each build, so values from an earlier device or
        /// an earlier header do not carry into the next one.
        /// </summary>
        string transSerialNum = string.Empty;
        string deviceTag = string.Empty;
        string model = string.Empty;
        string deviceType = string.Empty;
        string sensorSerialNumber = string.Empty;
        string hartDeviceID = string.Empty;
        string deviceUid = string.Empty;
        string hardwareRevision = string.Empty;
        string version = string.Empty;
        string buildRev = string.Empty;
        string metaData = string.Empty;
        /// <summary>
        /// Holds the whole header text. DataLogMetaData clears and refills it and returns this same
        /// instance to the writer, and BuildCalibrationData appends the names row and the values
        /// row to it.
        /// </summary>
        readonly StringBuilder fileHeader = new StringBuilder();
        /// <summary>
        /// Values row of the calibration block, one tab-terminated cell per item.
        /// BuildCalibrationData swaps in a new builder on each call, and AppendCalibrationData and
        /// DeviceWiseCasesForCalibrationData add the cells.
        /// </summary>
        private StringBuilder stringCalibrationData = new StringBuilder();
        /// <summary>
        /// The 35 device items behind the calibration columns, in column order. Each of them also
        /// has to appear in the header read list in DataLogMetaData, or be added there, because a
        /// name missing from the results is written as "0" or as not-applicable text instead of a
        /// read value.
        /// </summary>
        private readonly string[] stringArrayForCalibrationData = new string[]
                { "CoreProcessorFinalAssemblyNumber_Int32", "SensorSerialNumber_UINT32", "FinalAssemblyNumber", "Density1", "Density2",
                    "DensityCalConstant1", "DensityCalConstant2", "DensityFDCalibration", "FlowCalFactor_Str10", "TSeriesDTG", "TSeriesDFQ1",
                    "TSeriesDFQ2", "TSeriesFFQ", "TSeriesFTG", "AltusCompatibleFlowTempCoeff", "DensityTemperatureCoefficient", "FlowSignalOffsetAtZeroFlow",
                    "MassRateFactor", "VolumeRateFactor", "DensityFactor", "StdOrSpclMassFlowRateUnitCode", "StdOrSpclVolumeFlowRateUnitCode", "DensityUnitCode", "TemperatureUnitCode",
                    "MassFlowCutoffForDigitalOutputs", "VolumeFlowCutoffForDigitalOutputs", "PrimaryVariableAt20mA", "PrimaryVariableAt4mA", "SecondaryVariableAt20mA",
                    "SecondaryVariableAt4mA", "FrequencyOutputMode", "FrequencyOutputScalingMethod", "FrequencyOutputPulsesPerUnit",
                    "FrequencyOutputUnitsPerPulse", "ModbusSlaveAddress"
                };

        /// <summary>
        /// Observers that receive status codes. Attach and Detach change the list under _lock, and
        /// UpdateStatus notifies them in the order they were attached.
        /// </summary>
        private readonly List<ILogSessionObserver> _ObserverList = new List<ILogSessionObserver>();
        /// <summary>
        /// Public field holding the latest session state. It is assigned just before each
        /// UpdateStatus call that carries a new state, and a newly attached observer or a language
        /// change re-sends whatever value it holds.
        /// </summary>
        public LogSessionStatusCode _Status = LogSessionStatusCode.SESSION_STATUS_NONE;
        /// <summary>
        /// Starts unsignaled. Run waits on it with a timeout for the interval and, when paused,
        /// without one. Stop and Resume call Set, and an AutoResetEvent releases one waiter and
        /// then resets itself.
        /// </summary>
        private readonly EventWaitHandle waitHandler = new AutoResetEvent(false);

        /// <summary>
        /// Stores the collaborators and names the task after the session id. Triggers, the writer,
        /// the file path and the callback listener are supplied later through their members, and no
        /// logging happens until Start is called directly or by a start trigger.
        /// </summary>
        public LogSessionTask(ClientNDDADevice device, LogSessionScheduler scheduler, LogSessionModel LogSession, LogSessionViewModel logSessionViewModel, LogSessionTaskManager manager)
        {
            log.Debug("LogSessionTask Constructor");
            _Device = device;
            _scheduler = scheduler;
            _LogSession = LogSession;
            _LogSubSession = LogSession.LogSubSessions[0];
            // The same id string later names the logging thread in Start, so a thread seen in a
            // debugger or a log can be matched to its task.
            Name = _LogSession.Id.ToString();

            // The lock object is a static field that each new instance replaces. Instances created
            // at different times may therefore lock on different objects, and one created later
            // changes the lock for all of them.
            _lock = new object();
            _manager = manager;
            _LogSessionViewModel = logSessionViewModel;

            // A language change re-sends the current status, so observers can redraw localized
            // text.
            _Device.Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
        }
        private void ResourceProvider_LanguageChanged(string culture)
        {
            UpdateStatus();
        }
        /// <summary>
        /// A newly attached observer is sent the current status at once.
        /// </summary>
        public void Attach(ILogSessionObserver observer)
        {
            log.Debug("LogSessionTask Attching observer");
            lock (_lock)
            {
                // The list accepts the same observer twice, and an observer attached twice then
                // receives each status update twice.
                _ObserverList.Add(observer);
            }
            // UpdateStatus runs after the lock is released and notifies every attached observer,
            // not just the new one, so the observers already attached receive a repeat of the
            // current status.
            UpdateStatus();
        }
        public void Detach(ILogSessionObserver observer)
        {
            log.Debug("LogSessionTask Detaching observer");
            lock (_lock)
            {
                // Removing an observer that is not attached does nothing. If it was attached
                // twice, one entry is removed and the observer keeps receiving updates.
                _ObserverList.Remove(observer);
            }
        }
        /// <summary>
        /// Runs when any start trigger fires. Every start trigger is unregistered first, so a
        /// second trigger cannot start the session twice.
        /// </summary>
        private void StartTask_Handler(Trigger trigger)
        {
            log.Debug("LogSessionTask StartTaskHandler");
            lock (_lock)
            {
                foreach(Trigger _trigger in _StartTriggerCollection)
                {
                    _scheduler.RemoveTrigger(_trigger);
                }

               // The collection is emptied by index rather than by Clear. It must not be changed
               // inside the foreach above, because that would throw.
               while(_StartTriggerCollection.Count > 0)
               {
                    _StartTriggerCollection.RemoveAt(0);
               }
                // Start runs while _lock is still held, so Attach, Detach, AddLogNote and the
                // trigger-add methods on other threads wait until the file is prepared and the
                // logging thread is launched.
                Start();
            }
        }
        /// <summary>
        /// Stop-side counterpart of StartTask_Handler: under _lock, every stop trigger is
        /// unregistered from the scheduler and the collection is emptied, and Stop then runs with
        /// the lock still held.
        /// </summary>
        private void StopTask_Handler(Trigger trigger)
        {
            log.Debug("LogSessionTask StopTaskHandler");
            lock (_lock)
            {
                foreach (Trigger _trigger in _StopTriggerCollection)
                {
                    _scheduler.RemoveTrigger(_trigger);
                }

                while (_StopTriggerCollection.Count > 0)
                {
                    _StopTriggerCollection.RemoveAt(0);
                }
                // Stop calls RemoveAllStopTriggers again, which now finds the collection empty, so
                // the stop triggers are not removed twice.
                Stop();
            }

        }
        /// <summary>
        /// Subscribing happens even when a trigger with that name is already held, so a repeated
        /// add calls the handler once per subscription.
        /// </summary>
        public void AddStartTrigger(Trigger trigger)
        {
            log.Debug("LogSessionTask AddStartTrigger");
            lock (_lock)
            {
                trigger.Signaled += StartTask_Handler;
                // Duplicates are checked by name for start triggers. Stop triggers have no such
                // check.
                if (!_StartTriggerCollection.Contains(trigger.Name))
                {
                    _StartTriggerCollection.Add(trigger);
                }
                // The scheduler receives the trigger even when the name check kept it out of the
                // collection, while StartTask_Handler unregisters from the scheduler only the
                // triggers held in the collection.
                _scheduler.AddTrigger(trigger);
                // Each add moves the status to waiting and notifies observers, whatever state the
                // session was in before, including a session that is already logging.
                _Status = LogSessionStatusCode.SESSION_WAITING;
                UpdateStatus();
            }
        }
        /// <summary>
        /// This removes without taking the lock and does not unsubscribe the handler, so the
        /// trigger object can still call into this task if it fires.
        /// </summary>
        public void RemoveStartTrigger(Trigger trigger)
        {
            log.Debug("LogSessionTask RemoveStartTrigger");
            if (_StartTriggerCollection.Contains(trigger))
            {
                // Removal here is by the trigger object; the string overload below finds that
                // object by name and calls this method.
                _StartTriggerCollection.Remove(trigger);
                _scheduler.RemoveTrigger(trigger);
                // The status drops to none even when other start triggers are still registered and
                // the session is still waiting on them.
                _Status = LogSessionStatusCode.SESSION_STATUS_NONE;
                UpdateStatus();
            }

        }
        /// <summary>
        /// Finds the held trigger with this name and removes it through the object overload. A name
        /// that is not held leaves the collection, the scheduler and the status unchanged.
        /// </summary>
        public void RemoveStartTrigger(string name)
        {
            log.Debug("LogSessionTask RemoveStartTrigger");
            if (_StartTriggerCollection.Contains(name))
            {
                RemoveStartTrigger(_StartTriggerCollection[name]);
            }
        }
        /// <summary>
        /// Works like RemoveStartTrigger(Trigger) but on the stop collection, including the reset
        /// of the status to none and the notification after each removal.
        /// </summary>
        public void RemoveStopTrigger(Trigger trigger)
        {
            log.Debug("LogSessionTask RemoveStopTrigger");
            if (_StopTriggerCollection.Contains(trigger))
            {
                _StopTriggerCollection.Remove(trigger);
                _scheduler.RemoveTrigger(trigger);
                _Status = LogSessionStatusCode.SESSION_STATUS_NONE;
                UpdateStatus();
            }

        }
        /// <summary>
        /// Name-based stop-trigger removal. An unknown name leaves the collection, the scheduler
        /// and the status unchanged.
        /// </summary>
        public void RemoveStopTrigger(string name)
        {
            log.Debug("LogSessionTask RemoveStopTrigger");
            if (_StopTriggerCollection.Contains(name))
            {
                RemoveStopTrigger(_StopTriggerCollection[name]);
            }
        }
        /// <summary>
        /// Every call adds the trigger to the collection, so the same trigger added twice is held
        /// twice and subscribed twice, and StopTask_Handler then runs once per subscription when it
        /// fires.
        /// </summary>
        public void AddStopTrigger(Trigger trigger)
        {
            log.Debug("LogSessionTask AddStopTrigger");
            lock (_lock)
            {
                trigger.Signaled += StopTask_Handler;
                _StopTriggerCollection.Add(trigger);
                _scheduler.AddTrigger(trigger);
                _Status = LogSessionStatusCode.SESSION_WAITING;
                UpdateStatus();
            }
        }
        /// <summary>
        /// Triggers this task has registered with the scheduler. TriggerCollection is looked up
        /// both by object and by name here, and the handlers empty the matching collection when one
        /// of its triggers fires.
        /// </summary>
        TriggerCollection _StartTriggerCollection = new TriggerCollection();
        TriggerCollection _StopTriggerCollection = new TriggerCollection();
        /// <summary>
        /// The collection is copied first, because RemoveStartTrigger changes the collection being
        /// walked.
        /// </summary>
        public void RemoveAllStartTriggers()
        {
            log.Debug("LogSessionTask RemoveAllStartTriggers");
            TriggerCollection _tempTrigger = new TriggerCollection();

            foreach (Trigger _trigger in _StartTriggerCollection)
            {
                _tempTrigger.Add(_trigger);
            }

            while (_tempTrigger.Count > 0)
            {
                // Each removal also resets the status to none and notifies observers, so observers
                // receive one update per removed trigger rather than a single update at the end.
                RemoveStartTrigger(_tempTrigger[0]);
                _tempTrigger.Remove(_tempTrigger[0]);
            }
        }
        /// <summary>
        /// Stop-side counterpart of RemoveAllStartTriggers, copying the collection first for the
        /// same reason. Stop calls both methods, stop triggers first.
        /// </summary>
        public void RemoveAllStopTriggers()
        {
            log.Debug("LogSessionTask RemoveAllStopTriggers");
            TriggerCollection _tempTrigger = new TriggerCollection();

            foreach (Trigger _trigger in _StopTriggerCollection)
            {
                _tempTrigger.Add(_trigger);
            }

            while (_tempTrigger.Count > 0)
            {
                RemoveStopTrigger(_tempTrigger[0]);
                _tempTrigger.Remove(_tempTrigger[0]);
            }
        }
        /// <summary>
        /// Makes sure the folder and file exist, opens the writer, and starts a background logging
        /// thread. A bad path or a failed open returns without starting the thread, after reporting
        /// the status. A null writer returns without any status.
        /// </summary>
        public void Start()
        {
            log.Debug("LogSessionTask Start Function");
            try
            {
                // FilePath has to be set first; a null path makes the FileInfo constructor throw,
                // and the catch below then reports it as an invalid file path.
                FileInfo Logfile = new FileInfo(this.FilePath);
                if (!Directory.Exists(Logfile.DirectoryName))
                {
                    // CreateDirectory builds every missing folder along the path, not just the
                    // last one, so a deep path that does not exist yet is created in one call.
                    Directory.CreateDirectory(Logfile.DirectoryName);
                }
                if (!File.Exists(Logfile.FullName))
                {
                    // A missing file is created empty and its stream is closed straight away, so
                    // no handle from this step is still open when the writer opens the file.
                    FileStream stream = File.Create(Logfile.FullName);
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Exception occurred while checking folder path", e);
                _Status = LogSessionStatusCode.ERROR_INVALID_FILEPATH;
                UpdateStatus();
                return;
            }

            // When this check returns, the file and its folder may already have been created, so a
            // missing writer leaves an empty file behind and the status unchanged.
            if (TextFileWriter == null)
            {
                log.Error("TextFileWriter is null returning...");
                return;
            }

            // The writer's Open result decides whether logging starts. A false result resets the
            // status to none rather than to an error code, so observers see the session simply not
            // running.
            IsSessionStarted = TextFileWriter.Open();
            if (!IsSessionStarted)
            {
                log.Error("Session is not started returning...");
                _Status = LogSessionStatusCode.SESSION_STATUS_NONE;
                UpdateStatus();
                return;
            }

            // StartTime is set after a successful Open, so the writer's time reflects when logging
            // actually began.
            TextFileWriter.StartTime = DateTime.Now;

            // Interval count from the sub-session. Example: 5 with unit SECONDS becomes 5000 ms in
            // GetTimeSpan.
            int _interval = _LogSubSession.TimeInterval;
            // Clearing the flag before the thread launches means a value left true by an earlier
            // Stop cannot end the new loop before its first cycle.
            _isStopped = false;
            // Enum.Parse throws on an unknown unit name. No catch surrounds this, so the exception
            // reaches the caller and no thread starts.
            TimeUnitTypeInfo _timeUnit = (TimeUnitTypeInfo)Enum.Parse(typeof(TimeUnitTypeInfo), _LogSubSession.TimeUnit);
            _timeSpan = GetTimeSpan(_interval, _timeUnit);

            // Background status lets the process exit without waiting for an unfinished logging
            // loop.
            Thread thread = new Thread(Run)
            {
                IsBackground = true
            };

            // Naming the thread after the session id makes it match the task's Name.
            thread.Name = _LogSession.Id.ToString();
            thread.Start();
        }
        /// <summary>
        /// Notes go through the writer under the lock, while the logging thread writes data without
        /// it.
        /// </summary>
        public void AddLogNote(string logNote)
        {
            lock (_lock)
            {
                // Notes carry the wall-clock time from DateTime.Now, while data lines carry
                // seconds since the sub-session start, so the two kinds of line use different time
                // bases. TextFileWriter has to be set before a note is added.
                TextFileWriter.WriteLogNotes(DateTime.Now, logNote);
            }
        }
        /// <summary>
        /// Writer for the log file. It has to be assigned before Start, which checks it for null
        /// only after preparing the file, and AddLogNote, Run and Stop then call it.
        /// </summary>
        public ILogWriter TextFileWriter { get; set; }
        /// <summary>
        /// Full path of the log file. Start creates the missing folders and an empty file at this
        /// path before opening the writer.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Without a device identity no header is written, but data lines are still logged.
        /// </summary>
        private void WriteLogFileHeadder()
        {
            if (Device == null || Device.Identity == null)
            {
                return;
            }
            // The metadata is written first and the variable column header second, both through
            // the writer.
            TextFileWriter.WriteMetaDataForDataLog(DataLogMetaData());
            // The column header comes from the same templates as the data lines. Run calls this
            // method after its first-cycle unit pass, so the templates passed here already carry
            // their resolved units.
            TextFileWriter.WriteLogHeader(_LogSessionViewModel._LogTemplates);
        }

        /// <summary>
        /// A value that is missing or null is written as "0", so a zero column can mean either an
        /// actual zero or a read that returned nothing.
        /// </summary>
        private void AppendCalibrationData(int count)
        {
            // Each call adds exactly one tab-terminated cell, so the values row stays in step with
            // the names row whichever branch of the device switch made the call.
            stringCalibrationData.Append((historyResults.Contains(stringArrayForCalibrationData[count].ToString()) && historyResults[stringArrayForCalibrationData[count]].Value != null ? historyResults[stringArrayForCalibrationData[count]].Value.ToString() : "0") + "\t");
        }

        /// <summary>
        /// Writes a row of calibration names into fileHeader and a matching row of values into
        /// stringCalibrationData, one tab-separated column per entry. The two name arrays are
        /// matched by index, so they must keep the same length and order.
        /// </summary>
        private void BuildCalibrationData()
        {
            // Resource keys for the column names, looked up through the device's resource
            // provider. The entry at index i labels the item at the same index in
            // stringArrayForCalibrationData.
            string[] stringArrayForFileHeader =
            {
                "CPSerialNumber", "MeterVerification_SensorSlNo", "TranSerialNum", "DfcDOneDataLog", "DfcDTwoDataLog",
                "DcfKOneDataLog", "DcfKTwoDataLog", "DcfFdv", "FlowCalFactorDataLog", "TseriesDtgDataLog",
                "TseriesDfqOneDataLog", "TseriesDfqTwoDataLog", "TseriesFfqDataLog", "TseriesFtgDataLog", "FcfFtDataLog",
                "DcfDtDataLog", "ZeroValueDataLog", "MassMfDataLog", "VolumeMfDataLog", "DensityMfDataLog", "MassFlowUnitsDataLog",
                "VolumeFlowUnitsDataLog", "DensityUnitsDataLog", "TempUnitsDataLog", "MassFlowCutoffDataLog", "VolumeFlowCutoffDataLog", "PrimMaHighValueDataLog",
                "PrimMaLowValueDataLog", "SecMaHighValueDataLog", "SecMaLowValueDataLog", "FreqModeDataLog", "ScalingMethodDataLog", "FreqPulsesUnitDataLog",
                "FrequencyOutputUnitsPerPulse", "ModbusAddressDataLog"
            };
            // With no results, only the empty values row is appended, and no names are written.
            stringCalibrationData = new StringBuilder();
            if (historyResults != null && historyResults.Count > 0)
            {
                // The leading tab leaves an empty first cell, because the names row starts after
                // the metadata cell and its trailing tab. With it, each value sits under its name.
                // Example: names row "meta\tA\tB\t", values row "\t1\t2\t".
                stringCalibrationData.Append("\t");
                // The loop visits all 35 indexes, adding one name cell and one value cell for
                // each.
                for (int i = 0; i <= stringArrayForCalibrationData.Count() - 1; i++)
                {
                    // Column names come from the resource provider, so the header language follows
                    // the current culture.
                    fileHeader.Append((Device.ResourceProvider.GetString(stringArrayForFileHeader[i])).ToString().Trim() + "\t");
                    // This order should not be changed these are global cases
                    if (stringArrayForCalibrationData[i].ToString() == "CoreProcessorFinalAssemblyNumber_Int32")
                    {
                        // For HART connections, and for simulated devices of the listed types, the
                        // core-processor item switches to the name without the _Int32 suffix
                        // before the value is looked up.
                        if (Device.Identity.ConnectionType.Contains("hart") || (Device.Identity.ConnectionType.Contains("simulation") && (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.HydraPO_T
                                            || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice39 || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice2400
                                            || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.HydraPO_A || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Dragon
                                            || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice72 || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice
                                            || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice38 || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.BeatriceFog
                                            || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice34 || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Hydra290
                                            || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Alto || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.HydraPO_M
                                            || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.HydraPO_S)))
                        {
                            // The rewrites below change the shared array permanently, so an item
                            // name chosen for one device type stays in later calls. The branches
                            // in DeviceWiseCasesForCalibrationData therefore compare against both
                            // spellings of each name.
                            stringArrayForCalibrationData[i] = stringArrayForCalibrationData[i] == "CoreProcessorFinalAssemblyNumber_Int32" ? "CoreProcessorFinalAssemblyNumber" : (stringArrayForCalibrationData[i]);
                        }
                        // BeatricePlus and Apollo switch to the same core-processor name, whatever
                        // their connection type.
                        if (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.BeatricePlus || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Apollo)
                        {
                            stringArrayForCalibrationData[i] = stringArrayForCalibrationData[i] == "CoreProcessorFinalAssemblyNumber_Int32" ? "CoreProcessorFinalAssemblyNumber" : (stringArrayForCalibrationData[i]);
                        }
                    }
                    // The listed device types read the final assembly number through its _Int32
                    // item instead of the plain one.
                    if (stringArrayForCalibrationData[i].ToString() == "FinalAssemblyNumber")
                    {
                        if (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Blk75Application || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Hydra70Series
                            || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Menta || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Blk25Application
                            || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Hydra280Text || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.RFT9739
                            || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Hydra70Series || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Tuner)
                        {
                            stringArrayForCalibrationData[i] = stringArrayForCalibrationData[i] == "FinalAssemblyNumber" ? "FinalAssemblyNumber_Int32" : (stringArrayForCalibrationData[i]);
                        }
                    }
                    // Sensor serial number uses the plain item except on the listed device types,
                    // which keep the UINT32 item. This matches the choice made in
                    // MetaDataForGALRAVIODevices.
                    if (stringArrayForCalibrationData[i].ToString() == "SensorSerialNumber_UINT32" && Device.Identity.DeviceTypeCode != (uint)DeviceTypeCode.Alicanto
                        && Device.Identity.DeviceTypeCode != (uint)DeviceTypeCode.Blk75Application && Device.Identity.DeviceTypeCode != (uint)DeviceTypeCode.Synergy
                        && Device.Identity.DeviceTypeCode != (uint)DeviceTypeCode.Hydra70Series && Device.Identity.DeviceTypeCode != (uint)DeviceTypeCode.Menta
                        && Device.Identity.DeviceTypeCode != (uint)DeviceTypeCode.Steam15W && Device.Identity.DeviceTypeCode != (uint)DeviceTypeCode.Blk25Application
                        && Device.Identity.DeviceTypeCode != (uint)DeviceTypeCode.RFT9739 && Device.Identity.DeviceTypeCode != (uint)DeviceTypeCode.Tuner)
                    {
                        stringArrayForCalibrationData[i] = stringArrayForCalibrationData[i] == "SensorSerialNumber_UINT32" ? "SensorSerialNumber" : (stringArrayForCalibrationData[i]);
                    }
                    // The per-device choice runs after the renames above, so it compares against
                    // the item name as it now stands for this device.
                    DeviceWiseCasesForCalibrationData(i);
                }
            }
            // The values row goes on its own line, under the names row.
            fileHeader.Append("\n" + stringCalibrationData?.ToString());
            if (historyResults != null)
            {
                // Results are cleared so the next header build cannot reuse old values.
                historyResults.Clear();
            }
        }

        /// <summary>
        /// For the known device types, each column is filled with either the read value or the
        /// localized not-applicable text, depending on whether that device supports the item.
        /// Unknown types fill every column from the results.
        /// </summary>
        private void DeviceWiseCasesForCalibrationData(int count)
        {
           switch((uint)Device.Identity.DeviceTypeCode)
            {
                // Trinity: every column except the core-processor serial is filled from the
                // results.
                case (uint)DeviceTypeCode.Trinity:
                    if (stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber_Int32" && stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber")
                    {
                        AppendCalibrationData(count);
                    }
                    else
                        stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                    break;
                // BlackHills: the column set depends on the device's features, checked in the
                // order OrionCDM, then OrionSGM, then neither. Each branch lists the columns that
                // are filled and writes not-applicable text for the rest.
                case (uint)DeviceTypeCode.BlackHills:
                    if (Device.IsFeatureEnabled("OrionCDM"))
                    {
                        // With OrionCDM, the serial numbers, flow calibration factor, zero offset,
                        // volume factor, volume cutoff, the four unit codes, both analog ranges
                        // and the Modbus address are filled.
                        if (stringArrayForCalibrationData[count].ToString() == "FlowSignalOffsetAtZeroFlow" || stringArrayForCalibrationData[count].ToString() == "FlowCalFactor_Str10" ||
                            stringArrayForCalibrationData[count].ToString() == "SensorSerialNumber_UINT32" || stringArrayForCalibrationData[count].ToString() == "SensorSerialNumber" ||
                            stringArrayForCalibrationData[count].ToString() == "FinalAssemblyNumber" || stringArrayForCalibrationData[count].ToString() == "FinalAssemblyNumber_Int32" ||
                            stringArrayForCalibrationData[count].ToString() == "VolumeRateFactor" || stringArrayForCalibrationData[count].ToString() == "StdOrSpclMassFlowRateUnitCode" ||
                            stringArrayForCalibrationData[count].ToString() == "StdOrSpclVolumeFlowRateUnitCode" || stringArrayForCalibrationData[count].ToString() == "DensityUnitCode" || stringArrayForCalibrationData[count].ToString() == "TemperatureUnitCode" ||
                            stringArrayForCalibrationData[count].ToString() == "VolumeFlowCutoffForDigitalOutputs" || stringArrayForCalibrationData[count].ToString() == "PrimaryVariableAt20mA" ||
                            stringArrayForCalibrationData[count].ToString() == "PrimaryVariableAt4mA" || stringArrayForCalibrationData[count].ToString() == "SecondaryVariableAt20mA" || stringArrayForCalibrationData[count].ToString() == "SecondaryVariableAt4mA" ||
                            stringArrayForCalibrationData[count].ToString() == "ModbusSlaveAddress")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                    }
                    else if (Device.IsFeatureEnabled("OrionSGM"))
                    {
                        // OrionSGM drops the flow calibration factor, zero offset and volume
                        // cutoff from the OrionCDM list but keeps VolumeRateFactor.
                        if (stringArrayForCalibrationData[count].ToString() == "SensorSerialNumber_UINT32" || stringArrayForCalibrationData[count].ToString() == "SensorSerialNumber" ||
                            stringArrayForCalibrationData[count].ToString() == "FinalAssemblyNumber" || stringArrayForCalibrationData[count].ToString() == "FinalAssemblyNumber_Int32" ||
                            stringArrayForCalibrationData[count].ToString() == "StdOrSpclMassFlowRateUnitCode" || stringArrayForCalibrationData[count].ToString() == "StdOrSpclVolumeFlowRateUnitCode" ||
                            stringArrayForCalibrationData[count].ToString() == "DensityUnitCode" || stringArrayForCalibrationData[count].ToString() == "TemperatureUnitCode" || stringArrayForCalibrationData[count].ToString() == "PrimaryVariableAt20mA" ||
                            stringArrayForCalibrationData[count].ToString() == "PrimaryVariableAt4mA" || stringArrayForCalibrationData[count].ToString() == "SecondaryVariableAt20mA" || stringArrayForCalibrationData[count].ToString() == "SecondaryVariableAt4mA" ||
                            stringArrayForCalibrationData[count].ToString() == "ModbusSlaveAddress" || stringArrayForCalibrationData[count].ToString() == "VolumeRateFactor")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                    }
                    else
                    {
                        // Without either feature, VolumeRateFactor is dropped as well, leaving the
                        // serial numbers, the four unit codes, both analog ranges and the Modbus
                        // address.
                        if (stringArrayForCalibrationData[count].ToString() == "SensorSerialNumber_UINT32" || stringArrayForCalibrationData[count].ToString() == "SensorSerialNumber" ||
                            stringArrayForCalibrationData[count].ToString() == "FinalAssemblyNumber" || stringArrayForCalibrationData[count].ToString() == "FinalAssemblyNumber_Int32" ||
                            stringArrayForCalibrationData[count].ToString() == "StdOrSpclMassFlowRateUnitCode" || stringArrayForCalibrationData[count].ToString() == "StdOrSpclVolumeFlowRateUnitCode" ||
                            stringArrayForCalibrationData[count].ToString() == "DensityUnitCode" || stringArrayForCalibrationData[count].ToString() == "TemperatureUnitCode" ||
                            stringArrayForCalibrationData[count].ToString() == "PrimaryVariableAt20mA" || stringArrayForCalibrationData[count].ToString() == "PrimaryVariableAt4mA" ||
                            stringArrayForCalibrationData[count].ToString() == "SecondaryVariableAt20mA" || stringArrayForCalibrationData[count].ToString() == "SecondaryVariableAt4mA" || stringArrayForCalibrationData[count].ToString() == "ModbusSlaveAddress")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                    }
                    break;
                case (uint)DeviceTypeCode.RFT9739:
                    {
                        // RFT9739 fills only the listed columns. The mass flow unit, the
                        // densities, the secondary range, the frequency output and the Modbus
                        // address columns show not-applicable text.
                        if (stringArrayForCalibrationData[count].ToString() == "SensorSerialNumber_UINT32" || stringArrayForCalibrationData[count].ToString() == "SensorSerialNumber" || stringArrayForCalibrationData[count].ToString() == "FinalAssemblyNumber" ||
                            stringArrayForCalibrationData[count].ToString() == "FinalAssemblyNumber_Int32" || stringArrayForCalibrationData[count].ToString() == "FlowCalFactor_Str10" || stringArrayForCalibrationData[count].ToString() == "StdOrSpclVolumeFlowRateUnitCode" ||
                            stringArrayForCalibrationData[count].ToString() == "DensityUnitCode" || stringArrayForCalibrationData[count].ToString() == "TemperatureUnitCode" || stringArrayForCalibrationData[count].ToString() == "VolumeFlowCutoffForDigitalOutputs" || stringArrayForCalibrationData[count].ToString() == "PrimaryVariableAt20mA" || stringArrayForCalibrationData[count].ToString() == "PrimaryVariableAt4mA")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.Blk75Application:
                    {
                        // Blk75Application shows not-applicable text for the core-processor serial
                        // and both primary range ends and fills the rest.
                        if (stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber_Int32" && stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber" && stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt20mA" && stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt4mA")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.Beatrice72:
                    {
                        // Beatrice72 excludes both primary range ends and the Modbus address.
                        if (stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt20mA" && stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt4mA" && stringArrayForCalibrationData[count].ToString() != "ModbusSlaveAddress")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.Beatrice2400:
                    {
                        // Beatrice2400 marks only the Modbus address column as not applicable.
                        if (stringArrayForCalibrationData[count].ToString() != "ModbusSlaveAddress")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.Dragon:
                    {
                        // Dragon excludes both secondary range ends. BeatriceFog and Hydra290
                        // below use the same rule.
                        if (stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt20mA" && stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt4mA")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.BeatriceFog:
                case (uint)DeviceTypeCode.Hydra290:
                    {
                        if (stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt20mA" && stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt4mA")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.Hydra280Text:
                    {
                        // Hydra280Text fills only flow calibration, zero offset, the volume,
                        // density and temperature units, the volume cutoff and the primary range
                        // ends. Its serial-number columns therefore show not-applicable text.
                        if (stringArrayForCalibrationData[count].ToString() == "FlowCalFactor_Str10" || stringArrayForCalibrationData[count].ToString() == "FlowSignalOffsetAtZeroFlow" ||
                            stringArrayForCalibrationData[count].ToString() == "StdOrSpclVolumeFlowRateUnitCode" || stringArrayForCalibrationData[count].ToString() == "DensityUnitCode" ||
                            stringArrayForCalibrationData[count].ToString() == "TemperatureUnitCode" || stringArrayForCalibrationData[count].ToString() == "VolumeFlowCutoffForDigitalOutputs" ||
                            stringArrayForCalibrationData[count].ToString() == "PrimaryVariableAt20mA" || stringArrayForCalibrationData[count].ToString() == "PrimaryVariableAt4mA")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.Comet:
                    {
                        // Comet excludes the core-processor serial and the frequency output mode.
                        // Menta, Blk25Application, Tauro and Steam15W below use the same
                        // exclusions.
                        if (stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber_Int32" && stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputMode")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.Beatrice35:
                    {
                        // Beatrice35 excludes the core-processor serial, both secondary range ends
                        // and the four frequency output columns.
                        if (stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber_Int32" && stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputScalingMethod" &&
                            stringArrayForCalibrationData[count].ToString() != "FrequencyOutputPulsesPerUnit" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputUnitsPerPulse" && stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt20mA" &&
                            stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt4mA" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputMode")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.Hydra70Series:
                case (uint)DeviceTypeCode.Tuner:
                    {
                        // Hydra70Series and Tuner exclude the core-processor serial, both analog
                        // ranges and the four frequency output columns.
                        if (stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber_Int32" && stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber" && stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt20mA" &&
                            stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt4mA" && stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt20mA" && stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt4mA" &&
                            stringArrayForCalibrationData[count].ToString() != "FrequencyOutputMode" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputScalingMethod" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputPulsesPerUnit" &&
                            stringArrayForCalibrationData[count].ToString() != "FrequencyOutputUnitsPerPulse")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.ZenbeLio:
                    {
                        // ZenbeLio with IsOrionConnected picks one of two fill lists depending on
                        // IsOrionCDMRemote. Without it, the device uses the same exclusion list as
                        // Synergy.
                        if (Device.IsFeatureEnabled("IsOrionConnected"))
                        {
                            if (Device.IsFeatureEnabled("IsOrionCDMRemote"))
                            {
                                // The remote variant fills the serial numbers, flow calibration
                                // factor, zero offset, volume factor, the volume, density and
                                // temperature units and the volume cutoff.
                                if (stringArrayForCalibrationData[count].ToString() == "SensorSerialNumber_UINT32" || stringArrayForCalibrationData[count].ToString() == "SensorSerialNumber" ||
                                    stringArrayForCalibrationData[count].ToString() == "FinalAssemblyNumber" || stringArrayForCalibrationData[count].ToString() == "FinalAssemblyNumber_Int32" ||
                                    stringArrayForCalibrationData[count].ToString() == "FlowCalFactor_Str10" || stringArrayForCalibrationData[count].ToString() == "FlowSignalOffsetAtZeroFlow" ||
                                    stringArrayForCalibrationData[count].ToString() == "VolumeRateFactor" || stringArrayForCalibrationData[count].ToString() == "StdOrSpclVolumeFlowRateUnitCode" || stringArrayForCalibrationData[count].ToString() == "DensityUnitCode" ||
                                    stringArrayForCalibrationData[count].ToString() == "TemperatureUnitCode" || stringArrayForCalibrationData[count].ToString() == "VolumeFlowCutoffForDigitalOutputs")
                                {
                                    AppendCalibrationData(count);
                                }
                                else
                                    stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                            }
                            else
                            {
                                // Without the remote feature, only the serial numbers and the
                                // density and temperature units are filled.
                                if (stringArrayForCalibrationData[count].ToString() == "SensorSerialNumber_UINT32" || stringArrayForCalibrationData[count].ToString() == "SensorSerialNumber" ||
                                    stringArrayForCalibrationData[count].ToString() == "FinalAssemblyNumber" || stringArrayForCalibrationData[count].ToString() == "FinalAssemblyNumber_Int32" ||
                                    stringArrayForCalibrationData[count].ToString() == "DensityUnitCode" || stringArrayForCalibrationData[count].ToString() == "TemperatureUnitCode")
                                {
                                    AppendCalibrationData(count);
                                }
                                else
                                    stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                            }
                        }
                        else
                        {
                            if (stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber_Int32" && stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber" && stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt20mA" && stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt4mA" && stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt20mA" &&
                            stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt4mA" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputMode" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputScalingMethod" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputPulsesPerUnit" &&
                                stringArrayForCalibrationData[count].ToString() != "FrequencyOutputUnitsPerPulse" && stringArrayForCalibrationData[count].ToString() != "ModbusSlaveAddress")
                            {
                                AppendCalibrationData(count);
                            }
                            else
                                stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        }
                        break;
                    }
                case (uint)DeviceTypeCode.Synergy:
                    {
                        // Synergy excludes the core-processor serial, both analog ranges, the four
                        // frequency output columns and the Modbus address.
                        if (stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber_Int32" && stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber" && stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt20mA" &&
                            stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt4mA" && stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt20mA" && stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt4mA" &&
                            stringArrayForCalibrationData[count].ToString() != "FrequencyOutputMode" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputScalingMethod" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputPulsesPerUnit" &&
                            stringArrayForCalibrationData[count].ToString() != "FrequencyOutputUnitsPerPulse" && stringArrayForCalibrationData[count].ToString() != "ModbusSlaveAddress")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.Alicanto:
                    {
                        // Alicanto uses Synergy's exclusions but keeps the Modbus address column.
                        if (stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber_Int32" && stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber" && stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt20mA" &&
                            stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt4mA" && stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt20mA" && stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt4mA" &&
                            stringArrayForCalibrationData[count].ToString() != "FrequencyOutputMode" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputScalingMethod" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputPulsesPerUnit" &&
                            stringArrayForCalibrationData[count].ToString() != "FrequencyOutputUnitsPerPulse")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.Menta:
                case (uint)DeviceTypeCode.Blk25Application:
                    {
                        if (stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber_Int32" && stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputMode")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.Pikachu:
                    {
                        // Pikachu uses the same exclusions as Alicanto.
                        if (stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber_Int32" && stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber" && stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt20mA" && stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt4mA" &&
                            stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt20mA" && stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt4mA" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputMode" &&
                            stringArrayForCalibrationData[count].ToString() != "FrequencyOutputScalingMethod" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputPulsesPerUnit" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputUnitsPerPulse")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.Tauro:
                    {
                        if (stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber_Int32" && stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputMode")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.Donner70Series:
                    {
                        // Donner70Series excludes the five TSeries columns on top of the
                        // core-processor serial, both analog ranges and the four frequency output
                        // columns.
                        if (stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber_Int32" && stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber" && stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt20mA" &&
                            stringArrayForCalibrationData[count].ToString() != "PrimaryVariableAt4mA" && stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt20mA" && stringArrayForCalibrationData[count].ToString() != "SecondaryVariableAt4mA" &&
                            stringArrayForCalibrationData[count].ToString() != "FrequencyOutputMode" && stringArrayForCalibrationData[count].ToString() != "TSeriesDTG" && stringArrayForCalibrationData[count].ToString() != "TSeriesDFQ1" && stringArrayForCalibrationData[count].ToString() != "TSeriesDFQ2" && 
                            stringArrayForCalibrationData[count].ToString() != "TSeriesFFQ" && stringArrayForCalibrationData[count].ToString() != "TSeriesFTG" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputScalingMethod" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputPulsesPerUnit" &&
                            stringArrayForCalibrationData[count].ToString() != "FrequencyOutputUnitsPerPulse")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                case (uint)DeviceTypeCode.Steam15W:
                    {
                        if (stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber_Int32" && stringArrayForCalibrationData[count].ToString() != "CoreProcessorFinalAssemblyNumber" && stringArrayForCalibrationData[count].ToString() != "FrequencyOutputMode")
                        {
                            AppendCalibrationData(count);
                        }
                        else
                            stringCalibrationData.Append(Device.ResourceProvider.GetString("NotApplicableInSMV") + "\t");
                        break;
                    }
                default:
                    // Types without a case of their own, such as BeatricePlus and Apollo, fill
                    // every column from the results.
                    AppendCalibrationData(count);
                    break;
            }
        }

        /// <summary>
        /// Builds the metadata line for PelvaTo devices. Note that this method does its own read
        /// and does not use the calibration columns.
        /// </summary>
        private void MetaDataForPelvaTo()
        {
            string protocolVersion = string.Empty;
            string protocolRevision = string.Empty,fieldDeviceRevision = string.Empty, driverVersion = string.Empty;
            // Twelve candidate items, several of them alternative spellings of the same value. The
            // model checks below decide which item each field takes.
            string[] itemsArray = new string[12] { "Tag_Str8", "700HartDevID_700", "700HartDevID", "SensorSerialNumber_UINT32", "FinalAssemblyNumber", "FinalAssembly_Number",
                "FinalAssemblyNumber_Int32", "CurrentHardwareRevision", "HardwareRevision", "SoftwareRevision", "UniversalRevision", "FieldDeviceRevision"};
            itemCollection.AddItems(itemsArray);
            // Device read at below-normal priority. It replaces historyResults with this read's
            // results, which the field assignments below draw from.
            Device.Read(new OperationContext(IOPriority.BelowNormal), itemCollection, out historyResults, out dialogResults);
            deviceTag = historyResults.Contains("Tag_Str8") && historyResults["Tag_Str8"].Value != null ? historyResults["Tag_Str8"].Value.ToString() : "0";
            // Model 8712H takes its UID from 700HartDevID and other models from 700HartDevID_700.
            // hartDeviceID further down follows the same split, apart from its not-applicable
            // case.
            if (Device.Identity.DeviceModel == "8712H")
            {
                deviceUid = historyResults.Contains("700HartDevID") && historyResults["700HartDevID"].Value != null ? historyResults["700HartDevID"].Value.ToString() : "0";
            }
            else
            {
                deviceUid = historyResults.Contains("700HartDevID_700") && historyResults["700HartDevID_700"].Value != null ? historyResults["700HartDevID_700"].Value.ToString() : "0";
            }
            // Modbus 8712EM/8732EM devices, and identities whose Count is 24, get not-applicable
            // text for hardware revision, HART device ID and protocol revisions.
            if ((Device.Identity.ConnectionType.Contains("modbus") && Device.Identity.DeviceModel == "8712EM/8732EM") || Device.Identity.Count == 24)
            {
                hardwareRevision = Device.ResourceProvider.GetString("NotApplicableInSMV");
            }
            else
            {
                string hwId = historyResults.Contains("HardwareRevision") && historyResults["HardwareRevision"].Value != null ? historyResults["HardwareRevision"].Value.ToString() : "0";
                // The raw hardware revision is passed through the device's named formatter, with
                // an empty second argument, before it is shown.
                IValueFormatter formatter = Device.GetFormatter("RF_HardwareRevisionFormatter");
                hardwareRevision = formatter.Format(hwId, "");
            }
            // These three models show not-applicable text for the sensor serial number.
            if (Device.Identity.DeviceModel == "8800D" || Device.Identity.DeviceModel == "8800D HR7" || Device.Identity.DeviceModel == "8600D")
            {
                sensorSerialNumber = Device.ResourceProvider.GetString("NotApplicableInSMV");
            }
            else
            {
                sensorSerialNumber = historyResults.Contains("SensorSerialNumber_UINT32") && historyResults["SensorSerialNumber_UINT32"].Value != null ? historyResults["SensorSerialNumber_UINT32"].Value.ToString() : "0";
            }
            // 8712E and 8712H read the transmitter serial from FinalAssemblyNumber; every other
            // model reads it from FinalAssemblyNumber_Int32.
            if (Device.Identity.DeviceModel == "8712E" || Device.Identity.DeviceModel == "8712H")
            {
                transSerialNum = historyResults.Contains("FinalAssemblyNumber") && historyResults["FinalAssemblyNumber"].Value != null ? historyResults["FinalAssemblyNumber"].Value.ToString() : "0";
            }
            else
            {
                transSerialNum = historyResults.Contains("FinalAssemblyNumber_Int32") && historyResults["FinalAssemblyNumber_Int32"].Value != null ? historyResults["FinalAssemblyNumber_Int32"].Value.ToString() : "0";
            }
            if (Device.Identity.DeviceModel == "8712H")
            {
                hartDeviceID = historyResults.Contains("700HartDevID") && historyResults["700HartDevID"].Value != null ? historyResults["700HartDevID"].Value.ToString() : "0";

            }
            else if ((Device.Identity.ConnectionType.Contains("modbus") && Device.Identity.DeviceModel == "8712EM/8732EM") || Device.Identity.Count == 24)
            {
                hartDeviceID = Device.ResourceProvider.GetString("NotApplicableInSMV");
            }
            else
            {
                hartDeviceID = historyResults.Contains("700HartDevID_700") && historyResults["700HartDevID_700"].Value != null ? historyResults["700HartDevID_700"].Value.ToString() : "0";
            }
            if ((Device.Identity.ConnectionType.Contains("modbus") && Device.Identity.DeviceModel == "8712EM/8732EM") || Device.Identity.Count == 24)
            {
                // Both revision parts become the not-applicable text, which is what switches the
                // SW field below to the divided software revision.
                protocolRevision = driverVersion = Device.ResourceProvider.GetString("NotApplicableInSMV");
            }
            else
            {
                protocolRevision = historyResults.Contains("UniversalRevision") && historyResults["UniversalRevision"].Value != null ? historyResults["UniversalRevision"].Value.ToString() : "0";
                driverVersion = historyResults.Contains("FieldDeviceRevision") && historyResults["FieldDeviceRevision"].Value != null ? historyResults["FieldDeviceRevision"].Value.ToString() : "0";
            }
            fieldDeviceRevision = historyResults.Contains("SoftwareRevision") && historyResults["SoftwareRevision"].Value != null ? historyResults["SoftwareRevision"].Value.ToString() : "0";
            // When the revisions are not applicable, the software revision is shown divided by 10.
            // Example: "52" gives "5.2". Otherwise it is universal.field.software, for example
            // "7.4.52".
            if (protocolRevision == Device.ResourceProvider.GetString("NotApplicableInSMV") || driverVersion == Device.ResourceProvider.GetString("NotApplicableInSMV"))
            {
                float fvalue;
                if (float.TryParse(fieldDeviceRevision, out fvalue))
                {
                    fvalue = fvalue / 10;
                    // A software revision that does not parse as a number leaves protocolVersion
                    // empty, so the SW field is written blank.
                    protocolVersion = fvalue.ToString().TrimEnd();
                }
            }
            else
            {
                protocolVersion = protocolRevision + "." + driverVersion + "." + fieldDeviceRevision.Trim();
            }
            // deviceType here is the full decimal type code set by DataLogMetaData, because this
            // path does not shorten it, and the sensor model field is the fixed text N/A.
            metaData = "TAG:" + deviceTag.Trim() + " UID:" + deviceUid.Trim() + " SW:" + protocolVersion + " DeviceType:" + deviceType.Trim() + " Model:" + ModelForPelvaTo() + " SM:N/A" + " SSN:"
                + sensorSerialNumber.Trim() + " TSN:" + transSerialNum.Trim() + " HR:" + hardwareRevision.Trim() + " HARTDeviceID:" + hartDeviceID.Trim() + " ProLinkIIIVersion:" + version.Trim() + " Build:" + buildRev.Trim();
        }
        /// <summary>
        /// This maps the device model to the displayed model name. Models not listed give an empty
        /// string.
        /// </summary>
        private string ModelForPelvaTo()
        {
            string model = string.Empty;
            switch (Device.Identity.DeviceModel)
            {
                case "8712EM/8732EM":
                    model = Device.ResourceProvider.GetString("8712E_8732E");
                    break;
                case "8732E":
                case "8732ES":
                    model = Device.ResourceProvider.GetString("8732E");
                    break;
                case "8712E":
                    model = Device.ResourceProvider.GetString("8712E");
                    break;
                case "8712H":
                    model = Device.ResourceProvider.GetString("MagHS");
                    break;
                // The two HART 7 models share one resource key and so show the same model name.
                case "8732E HR7":
                    model = Device.ResourceProvider.GetString("8712E_8732E_H7");
                    break;
                case "8712EM/8732EM HART 7":
                    model = Device.ResourceProvider.GetString("8712E_8732E_H7");
                    break;
                // These three models are written as the raw model string, with no resource lookup.
                case "8782":
                case "8600D":
                case "8800D":
                    model = Device.Identity.DeviceModel;
                    break;
                case "8800D HR7":
                    model = Device.ResourceProvider.GetString("8800DHR7");
                    break;
            }
            return model;
        }
        /// <summary>
        /// Fills the metadata fields for non-PelvaTo devices from the shared results of one read.
        /// Each field falls back to "0" when its item is missing or null.
        /// </summary>
        private void MetaDataForGALRAVIODevices()
        {
            // Tag_Str8 is the default tag. The listed types then replace it with FieldbusTag, and
            // Hydra280Text with Tag_Str8_9701.
            deviceTag = historyResults.Contains("Tag_Str8") && historyResults["Tag_Str8"].Value != null ? historyResults["Tag_Str8"].Value.ToString() : "0";
            if (Device.Identity.DeviceTypeCode == (uint) DeviceTypeCode.Beatrice39 || Device.Identity.DeviceTypeCode == (uint) DeviceTypeCode.Beatrice2400 || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice72 || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Alto)
            {
                deviceTag = historyResults.Contains("FieldbusTag") && historyResults["FieldbusTag"].Value != null ? historyResults["FieldbusTag"].Value.ToString() : "0";
            }
            else if (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Hydra280Text)
            {
                deviceTag = historyResults.Contains("Tag_Str8_9701") && historyResults["Tag_Str8_9701"].Value != null ? historyResults["Tag_Str8_9701"].Value.ToString() : "0";
            }
            // The model is the device's own name, not a resource lookup as on the PelvaTo path.
            model = Device.Identity.DeviceName.ToString();
            // This drops the last digit of the numeric type code when the code has more than two
            // digits. Example: 1234 becomes "123". Shorter codes keep the full code set earlier.
            if (Device.Identity.DeviceTypeCode.ToString().Length > 2)
            {
                deviceType = Device.Identity.DeviceTypeCode.ToString().Remove(Device.Identity.DeviceTypeCode.ToString().Length - 1, 1);
            }
            // Hydra280Text shows not-applicable text, the listed types read the UINT32 item, and
            // the remaining types read the plain SensorSerialNumber item.
            if (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Hydra280Text)
            {
                sensorSerialNumber = Device.ResourceProvider.GetString("NotApplicableInSMV");
            }
            else if (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Alicanto || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Blk75Application ||
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Synergy || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Hydra70Series || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Menta ||
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Steam15W || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Blk25Application || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.RFT9739 ||
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Sierra || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Tuner)
            {
                sensorSerialNumber = historyResults.Contains("SensorSerialNumber_UINT32") && historyResults["SensorSerialNumber_UINT32"].Value != null ? historyResults["SensorSerialNumber_UINT32"].Value.ToString() : "0";
            }
            else{
                sensorSerialNumber = historyResults.Contains("SensorSerialNumber") && historyResults["SensorSerialNumber"].Value != null ? historyResults["SensorSerialNumber"].Value.ToString() : "0";
            }
            // The listed types, and Synergy below software revision 3, show not-applicable text
            // for the HART device id. The next group reads the _Int32 variant, and the remaining
            // types read 700HartDevID_700.
            if (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Pikachu || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Alicanto || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Blk75Application ||
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.ZenbeLio || (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Synergy && Device.Identity.SoftwareRevision < 3))
            {
                hartDeviceID = Device.ResourceProvider.GetString("NotApplicableInSMV");
            }
            else if (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Donner70Series || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Hydra70Series || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Tuner ||
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Menta || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Blk25Application || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Hydra280Text ||
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.RFT9739)
            {
                hartDeviceID = historyResults.Contains("700HartDevID_700_Int32") && historyResults["700HartDevID_700_Int32"].Value != null ? historyResults["700HartDevID_700_Int32"].Value.ToString() : "0";
            }
            else
            {
                hartDeviceID = historyResults.Contains("700HartDevID_700") && historyResults["700HartDevID_700"].Value != null ? historyResults["700HartDevID_700"].Value.ToString() : "0";
            }
            // The listed types take the transmitter serial from the _Int32 item; the other types
            // take it from FinalAssemblyNumber.
            if (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Blk75Application || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Hydra70Series || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Menta || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Blk25Application || 
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Hydra280Text || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.RFT9739 || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Tuner || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Sierra)
            {
                transSerialNum = historyResults.Contains("FinalAssemblyNumber_Int32") && historyResults["FinalAssemblyNumber_Int32"].Value != null ? historyResults["FinalAssemblyNumber_Int32"].Value.ToString() : "0";
            }
            else
            {
                transSerialNum = historyResults.Contains("FinalAssemblyNumber") && historyResults["FinalAssemblyNumber"].Value != null ? historyResults["FinalAssemblyNumber"].Value.ToString() : "0";
            }
            // The decimal UID is shown in hexadecimal without padding. Example: 255 gives "FF". A
            // missing UID gives "0".
            uint dectoHex = (historyResults.Contains("DeviceUID") && historyResults["DeviceUID"].Value != null) ? Convert.ToUInt32(historyResults["DeviceUID"].Value) : 0;
            deviceUid = dectoHex.ToString("X");

            string model700sr = string.Empty;
            // The listed types show not-applicable text in the 800 field, Apollo depends on
            // simulation, and the remaining types read the 700 revision with its prefix.
            if (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Comet || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Trinity 
                || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice35 || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.BlackHills || 
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Donner70Series || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Steam15W || 
                 Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.RFT9739 || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Menta || 
                 Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Blk25Application || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Sierra || 
                 Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Hydra70Series || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Hydra280Text)
            {
                model700sr = Device.ResourceProvider.GetString("NotApplicableInSMV");

            }
            else if (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Apollo)
            {
                // A simulated Apollo shows a fixed literal, and a connected one shows the
                // not-applicable text.
                model700sr = Device.Identity.ConnectionType.Contains("simulation") ? "00000011" : Device.ResourceProvider.GetString("NotApplicableInSMV");
            }
            else
            {
                // The revision is padded by a literal "000000" prefix, not to a fixed width. A
                // missing value shows as "00000000".
                model700sr = historyResults.Contains("Model700SoftwareRevision") && historyResults["Model700SoftwareRevision"].Value != null ? "000000" + historyResults["Model700SoftwareRevision"].Value.ToString() : "00000000";
            }
            // For these types, this overwrites the value chosen just above with the transmitter
            // software version.
            if(Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Tauro || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Alicanto || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Pikachu || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Tuner)
            {
                model700sr = historyResults.Contains("TransmitterSoftwareVersionNumber") && historyResults["TransmitterSoftwareVersionNumber"].Value != null ? "000000" + historyResults["TransmitterSoftwareVersionNumber"].Value.ToString() : "00000000";
            }
            string sensorTypeText = historyResults.Contains("SensorType_Str16") && historyResults["SensorType_Str16"].Value != null ? historyResults["SensorType_Str16"].Value.ToString() : "0";
            // Simulated and offline devices show not-applicable text for the sensor model. A
            // connected device shows the read text trimmed, or "0" when the item is missing.
            sensorTypeText = !Device.Identity.ConnectionType.Contains("simulation") && !Device.Identity.ConnectionType.Contains("offline") ? sensorTypeText.Trim() : Device.ResourceProvider.GetString("NotApplicableInSMV");
            string model800sr = string.Empty;
            // The SW field takes the first value that is present, in this order: version number,
            // then transmitter revision, then 700 revision.
            if (historyResults.Contains("TransmitterSoftwareVersionNumber") && historyResults["TransmitterSoftwareVersionNumber"].Value != null)
            {
                model800sr = historyResults["TransmitterSoftwareVersionNumber"].Value.ToString();
            }
            else if (historyResults.Contains("TransmitterSoftwareRevision") && historyResults["TransmitterSoftwareRevision"].Value != null)
            {
                model800sr = historyResults["TransmitterSoftwareRevision"].Value.ToString();
            }
            else if (historyResults.Contains("Model700SoftwareRevision") && historyResults["Model700SoftwareRevision"].Value != null)
            {
                // When none of the three items is present, model800sr stays empty and the SW field
                // is written as just "000000".
                model800sr = historyResults["Model700SoftwareRevision"].Value.ToString();
            }
            // CP unique id: the first group reads 700HartDevID_Int32, the second reads
            // 700HartDevID_700_Int32, and the remaining types show not-applicable text.
            string deviceUniqCpId = string.Empty;
            if (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Dragon || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Hydra290 ||
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.BeatriceFog || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.BeatricePlus ||
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice34 || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice ||
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.ZenbeLio || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice38 ||
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.BeatriceA || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice39 ||
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.HydraPO_A || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.HydraPO_T ||
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Apollo || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice2400 ||
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice72 || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Alto ||
                Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.HydraPO_M || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.HydraPO_S)
            {
                deviceUniqCpId = historyResults.Contains("700HartDevID_Int32") && historyResults["700HartDevID_Int32"].Value != null ? historyResults["700HartDevID_Int32"].Value.ToString() : "0";
            }
            else if (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Blk75Application || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Synergy || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Sierra || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Hydra280Text)
            {
                deviceUniqCpId = historyResults.Contains("700HartDevID_700_Int32") && historyResults["700HartDevID_700_Int32"].Value != null ? historyResults["700HartDevID_700_Int32"].Value.ToString() : "0";
            }
            else
            {
                deviceUniqCpId = Device.ResourceProvider.GetString("NotApplicableInSMV");
            }
            // These types get the fullest line: the hexadecimal UID (not applicable when
            // simulated), the daylight and time-zone field and the CP unique id. The other two
            // layouts write a literal N/A for the UID.
            if (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.HydraPO_T || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice39
                || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice2400 || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.HydraPO_A
                || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice72 || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Apollo || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Alto
                || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.HydraPO_M || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.HydraPO_S)
            {
                // The time-zone code is converted to Int16 and shown as its localized enum label.
                // An unknown code leaves the label empty.
                int _timeZone = (historyResults.Contains("TimeZone") && historyResults["TimeZone"].Value != null) ? Convert.ToInt16(historyResults["TimeZone"].Value) : 0;
                string _timeZoneConfig = string.Empty;
                // A device configuration without TimeZoneEnumeration also leaves the time-zone
                // label empty.
                EnumerationDefinition enumerationDef = Device.NDDADeviceConfiguration.GetEnumeration("TimeZoneEnumeration");
                if (enumerationDef != null)
                {
                    EnumItemDefinition item = enumerationDef.GetItemMatchingValue(_timeZone);
                    if (item != null)
                    {
                       _timeZoneConfig = Device.ResourceProvider.GetString(item.Label);
                    }
                }
                string _daylight = string.Empty;
                // Daylight saving is read straight from the device here, not from the batch read
                // above.
                _daylight = !Device.ReadValue<bool>("DayLightSavingsTime") ? Device.ResourceProvider.GetString("DSTOFF") : Device.ResourceProvider.GetString("DSTON");
                if (Device.Identity.ConnectionType.Contains("simulation"))
                {
                    deviceUid = Device.ResourceProvider.GetString("NotApplicableInSMV");
                }
                // The daylight text, a colon and the time-zone label form one field, and "000000"
                // is prefixed to the software revision in the SW field.
                metaData = "TAG:" + deviceTag.Trim() + " UID:" + deviceUid.Trim() + " SW:" + "000000" + model800sr.Trim() + " 800:" + model700sr.Trim() + " DeviceType:" + deviceType.Trim() + " Model:" + model +
                " " + _daylight.Trim() + ":" + _timeZoneConfig.Trim() + " SM:" + sensorTypeText.Trim() + " SSN:" + sensorSerialNumber.Trim() + " TSN:" + transSerialNum.Trim() + " CPUniqueID:" + deviceUniqCpId.Trim() + " HARTDeviceID:" + hartDeviceID.Trim() +
                    " ProLinkIIIVersion:" + version.Trim() + " Build:" + buildRev.Trim();
            }
            else if (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.BlackHills || (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.ZenbeLio && Device.IsFeatureEnabled("IsOrionConnected")))
            {
                // BlackHills, and ZenbeLio with IsOrionConnected, write N/A for UID, SM and SSN
                // and put the sensor type and serial number in the MM and MSN fields instead.
                metaData = "TAG:" + deviceTag.Trim() + " UID:" + "N/A" + " SW:" + "000000" + model800sr.Trim() + " 800:" + model700sr.Trim() + " DeviceType:" + deviceType.Trim() + " Model:" + model + " SM:" + "N/A" +
                " SSN:" + "N/A" + " TSN:" + transSerialNum.Trim() + " MM:" + sensorTypeText.Trim() + " MSN:" + sensorSerialNumber.Trim() + " CPUniqueID:" + deviceUniqCpId.Trim() + " HARTDeviceID:" + hartDeviceID.Trim() +
                    " ProLinkIIIVersion:" + version.Trim() + " Build:" + buildRev.Trim();
            }
            else
            {
                // The remaining types write N/A for the UID and have no daylight, time-zone, MM or
                // MSN fields.
                metaData = "TAG:" + deviceTag.Trim() + " UID:" + "N/A" + " SW:" + "000000" + model800sr.Trim() + " 800:" + model700sr.Trim() + " DeviceType:" + deviceType.Trim() + " Model:" + model + " SM:" + sensorTypeText.Trim()+ " SSN:" +
                sensorSerialNumber.Trim() + " TSN:" + transSerialNum.Trim() + " CPUniqueID:" + deviceUniqCpId.Trim() + " HARTDeviceID:" + hartDeviceID.Trim() + " ProLinkIIIVersion:" + version.Trim() + " Build:" + buildRev.Trim();
            }
        }
        /// <summary>
        /// Rebuilds the whole header on every call: the export line, then the device metadata line,
        /// then, for vendors other than PelvaTo, the calibration names row and the values row. The
        /// returned builder is the shared fileHeader field.
        /// </summary>
        private StringBuilder DataLogMetaData()
        {
            // Fresh collections for every build, so results and requests from an earlier header
            // read cannot feed this one.
            historyResults = new ItemValueResultCollection();
            dialogResults = new DiagnosticInfoCollection();
            itemCollection = new ItemCollection();
            fileHeader.Clear();
            // First header line: the export label plus the local date and time, formatted by the
            // current culture.
            fileHeader.Append("DataLog Export " + DateTime.Now.ToString() + "\n");
            transSerialNum = deviceTag = model = deviceType = sensorSerialNumber = hartDeviceID = deviceUid = hardwareRevision = string.Empty;
            // Version of the entry assembly. Major and Minor give version, and Build and Revision
            // give buildRev. Example: build 12 and revision 3 give "12Rev3".
            Version _version = Assembly.GetEntryAssembly().GetName().Version;
            version = _version.Major.ToString() + "." + _version.Minor.ToString();
            buildRev = _version.Build.ToString() + "Rev" + _version.Revision.ToString();
            metaData = string.Empty;
            deviceType = Device.Identity.DeviceTypeCode.ToString();
            // PelvaTo devices take the separate path, which reads its own items and adds no
            // calibration block. Every other vendor gets one combined read for the metadata and
            // the calibration columns.
            if (Device.Identity.VendorCode ==  (uint) VendorCode.PelvaTo)
            {
                MetaDataForPelvaTo();
            }
            else
            {
                // The declared size 50 has to equal the number of names in the initializer, so
                // adding a name here also means raising the size.
                string[] stringArrayForMetaData = new string[50] {"Tag_Str8_9701", "FinalAssemblyNumber_Int32", "SensorSerialNumber", "FieldbusTag", "700HartDevID_700", "LongTag_Str32", "Tag_Str8", "TimeZone", "Model700SoftwareRevision",
                "DeviceTypeCode", "SensorType_Str16", "700HartDevID_Int32", "700HartDevID_700_Int32", "FinalAssemblyNumber", "FlowSignalOffsetAtZeroFlow", "FrequencyOutputMode", "FrequencyOutputScalingMethod", "FrequencyOutputUnitsPerPulse",
                "SensorSerialNumber_UINT32", "Density1", "Density2", "DensityCalConstant1", "DensityCalConstant2", "DensityFDCalibration", "FlowCalFactor_Str10",
                 "TSeriesDTG", "TSeriesDFQ1", "TSeriesDFQ2", "TSeriesFFQ", "TSeriesFTG", "DensityTemperatureCoefficient", "MassRateFactor", "VolumeRateFactor", "DensityFactor", "StdOrSpclMassFlowRateUnitCode", "StdOrSpclVolumeFlowRateUnitCode", "DensityUnitCode", "TemperatureUnitCode", "MassFlowCutoffForDigitalOutputs",
                "VolumeFlowCutoffForDigitalOutputs", "PrimaryVariableAt20mA", "SecondaryVariableAt20mA", "SecondaryVariableAt4mA", "TransmitterSoftwareRevision", "TransmitterSoftwareVersionNumber", "DeviceUID", "AltusCompatibleFlowTempCoeff", "FrequencyOutputPulsesPerUnit", "CoreProcessorFinalAssemblyNumber_Int32", "CoreProcessorFinalAssemblyNumber" };
                itemCollection.AddItems(stringArrayForMetaData);
                // The two extra calibration items are requested for every type except
                // Beatrice2400. For Beatrice2400 they are absent from the results, so their
                // columns take "0" or not-applicable text.
                if (Device.Identity.DeviceTypeCode != (uint) DeviceTypeCode.Beatrice2400)
                {
                    itemCollection.Add(new Item("PrimaryVariableAt4mA"));
                    itemCollection.Add(new Item("ModbusSlaveAddress"));
                }
                // One read at below-normal priority serves both the metadata fields and the
                // calibration columns built from historyResults.
                Device.Read(new OperationContext(IOPriority.BelowNormal), itemCollection, out historyResults, out dialogResults);
                MetaDataForGALRAVIODevices();
            }          
            // A tab follows the metadata so the calibration names appended next stay on the same
            // line.
            fileHeader.Append(metaData + "\t");
            if(Device.Identity.VendorCode != (uint)VendorCode.PelvaTo)
            {
                BuildCalibrationData();
            }           
            // Clearing the request list leaves it empty for the next header build, which fills it
            // again.
            itemCollection.Clear();
            return fileHeader;
        }

        /// <summary>
        /// Stop can be called from a stop trigger, from the UI or by the manager. It marks the loop
        /// to end, signals the wait so the loop wakes at once, and then closes the writer. The loop
        /// itself sets SESSION_STOPPED on its way out.
        /// </summary>
        public void Stop()
        {
            log.Debug("LogSessionTask Stop Function");
            _isStopped = true;
            // The task leaves the manager before its triggers are removed, so the manager no
            // longer tracks it even if a trigger removal below throws.
            _manager.RemoveTask(this);
            try
            {
                // Each removal is wrapped on its own, so a failure while removing stop triggers
                // does not leave the start triggers registered.
                RemoveAllStopTriggers();
            }
            catch (Exception ex)
            {
                log.Error("Error while removing trigger", ex);
            }
            try
            {
                RemoveAllStartTriggers();
            }
            catch (Exception ex)
            {
                log.Error("Error while removing trigger", ex);
            }
            // The signal must come after _isStopped is set, so a wait that wakes up sees the flag.
            // It also releases a paused session, which would otherwise block forever.
            waitHandler.Set();
            // The writer is closed here on the calling thread while the logging thread may still
            // be in a write. A write after Close lands in the catch and is logged.
            if (TextFileWriter != null)
            {
                TextFileWriter.Close();
            }
        }

        /// <summary>
        /// Pause only sets a flag. The loop blocks after the current cycle's wait, so one more line
        /// can still be written after Pause returns.
        /// </summary>
        public void Pause()
        {
            log.Debug("LogSessionTask Pause Function");
            _isPause = true;
            _Status = LogSessionStatusCode.SESSION_PAUSED;
            UpdateStatus();
        }
        /// <summary>
        /// Resume sets no status. The loop sets SESSION_IN_INPROGRESS again on its next good read.
        /// </summary>
        public void Resume()
        {
            log.Debug("LogSessionTask Resume Function");
            _isPause = false;
            // If the loop has not yet reached its pause wait, this Set ends the current interval
            // wait early instead.
            waitHandler.Set();
        }

        // Event handler helpers
        internal void UpdateStatus()
        {
            log.Debug("LogSessionTask Updating Status");
            foreach (ILogSessionObserver _observer in _ObserverList)
            {
                _observer.UpdateStatus(_Status);
            }
        }
        /// <summary>
        /// Finds the device's serial Modbus data source, RTU or ASCII, and loads its configuration
        /// file into _ModbusConfiguration. Without a device identity nothing is loaded and the
        /// field stays as it was.
        /// </summary>
        private void LoadModbusConfiguration()
        {
            try
            {             
                string strSource = null;
                if (_Device.Identity != null)
                {
                    DeviceDefinition _devdef = DeviceRegistry.Configuration.GetDeviceDefinition(_Device.Identity);
                    // First throws when neither serial RTU nor ASCII source exists. The catch
                    // below logs it and leaves the configuration null.
                    strSource = ((_devdef.DataSources as ConfigurationElement).Children.Where(item => item.Name == "galravio.modbus.serial.rtu" || item.Name == "galravio.modbus.serial.ascii")).Select(item => item.Name).First();
                    if (strSource != null)
                    {
                        _ModbusConfiguration = new Core.Configuration.Configuration();
                        DataSourceDefinition dataSrcDef = _devdef.GetDataSource(strSource);
                        if (_ModbusConfiguration != null && dataSrcDef != null)
                        {
                            _ModbusConfiguration.Load(dataSrcDef.ConfigurationPath);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
        }
        /// <summary>
        /// Modbus map used by GetModbusAddress. It is null until the first successful load and is
        /// then reused for later variables.
        /// </summary>
        public Core.Configuration.Configuration _ModbusConfiguration = null;
        /// <summary>
        /// Returns the text for a variable's address column: the register address from the Modbus
        /// map, padded and prefixed by register kind.
        /// </summary>
        private string GetModbusAddress(string ItemName)
        {
            // The Modbus map is loaded once and kept for later calls. A failed load leaves it
            // null, so it is retried on every call and any variable without an address gets an
            // empty string.
            if(_ModbusConfiguration == null)
            {
                LoadModbusConfiguration();
            }
            string actualModbusAddr = string.Empty;
            string modbusAddr = string.Empty;
            Section dataItemSection = null;

            if (_ModbusConfiguration != null && (_ModbusConfiguration as ConfigurationElement).ContainsElement("dataItemSection"))
            {
                dataItemSection = _ModbusConfiguration.GetSection("dataItemSection");
            }
            if (dataItemSection != null)
            {
                // A name missing from the map gives an empty address and no prefix. Index and
                // multi-index items are followed to the data item they point at, and then to its
                // write item, or its read item if there is no write item.
                DA.Modbus.ModbusDataItemDefinition modbusDataItem = (dataItemSection as ConfigurationElement).GetElement(ItemName) as DA.Modbus.ModbusDataItemDefinition;
                if (modbusDataItem == null)
                {
                    return modbusAddr;
                }
                if (modbusDataItem.TypeOf == "ModbusIndexDataItem")
                {
                    DA.Modbus.ModbusIndexDataItemDefinition indexItem = (dataItemSection as ConfigurationElement).GetElement(ItemName) as DA.Modbus.ModbusIndexDataItemDefinition;
                    if ((indexItem as ConfigurationElement).ContainsElement("DataItem"))
                    {
                        PropertyDefinition propDef = (indexItem as ConfigurationElement).GetElement("DataItem") as PropertyDefinition;
                        modbusDataItem = (dataItemSection as ConfigurationElement).GetElement(propDef.Value) as DA.Modbus.ModbusDataItemDefinition;
                        if (modbusDataItem.TypeOf == "ModbusDataItem" && (modbusDataItem as ConfigurationElement).ContainsElement("WriteItem"))
                        {
                            PropertyDefinition propDef1 = (modbusDataItem as ConfigurationElement).GetElement("WriteItem") as PropertyDefinition;
                            modbusDataItem = (dataItemSection as ConfigurationElement).GetElement(propDef1.Value) as DA.Modbus.ModbusDataItemDefinition;
                        }
                        else if (modbusDataItem.TypeOf == "ModbusDataItem" && (modbusDataItem as ConfigurationElement).ContainsElement("ReadItem"))
                        {
                            PropertyDefinition propDef1 = (modbusDataItem as ConfigurationElement).GetElement("ReadItem") as PropertyDefinition;
                            modbusDataItem = (dataItemSection as ConfigurationElement).GetElement(propDef1.Value) as DA.Modbus.ModbusDataItemDefinition;
                        }
                    }
                }
                else if (modbusDataItem.TypeOf == "ModbusBitIndexDataItem")
                {
                    DA.Modbus.ModbusBitIndexDataItemDefinition indexItem = (dataItemSection as ConfigurationElement).GetElement(ItemName) as DA.Modbus.ModbusBitIndexDataItemDefinition;
                    if ((indexItem as ConfigurationElement).ContainsElement("WriteItem"))
                    {
                        PropertyDefinition propDef = (indexItem as ConfigurationElement).GetElement("WriteItem") as PropertyDefinition;
                        modbusDataItem = (dataItemSection as ConfigurationElement).GetElement(propDef.Value) as DA.Modbus.ModbusDataItemDefinition;
                    }
                    else if ((indexItem as ConfigurationElement).ContainsElement("ReadItem"))
                    {
                        PropertyDefinition propDef = (indexItem as ConfigurationElement).GetElement("ReadItem") as PropertyDefinition;
                        modbusDataItem = (dataItemSection as ConfigurationElement).GetElement(propDef.Value) as DA.Modbus.ModbusDataItemDefinition;
                    }
                }
                else if (modbusDataItem.TypeOf == "ModbusMultiIndexDataItem")
                {
                    // After the DataItem step, a multi-index item also accepts a WriteColumnItem,
                    // which is checked after WriteItem and WriteRowItem and before ReadItem.
                    DA.Modbus.ModbusMultiIndexDataItemDefinition columnIndexItem = (dataItemSection as ConfigurationElement).GetElement(ItemName) as DA.Modbus.ModbusMultiIndexDataItemDefinition;
                    if ((columnIndexItem as ConfigurationElement).ContainsElement("DataItem"))
                    {
                        PropertyDefinition propDef1 = (columnIndexItem as ConfigurationElement).GetElement("DataItem") as PropertyDefinition;
                        modbusDataItem = (dataItemSection as ConfigurationElement).GetElement(propDef1.Value) as DA.Modbus.ModbusDataItemDefinition;
                        if (modbusDataItem.TypeOf == "ModbusDataItem")
                        {
                            if ((modbusDataItem as ConfigurationElement).ContainsElement("WriteItem") || (modbusDataItem as ConfigurationElement).ContainsElement("WriteRowItem"))
                            {
                                // This branch is also entered when only WriteRowItem exists, and
                                // then it looks up WriteRowItem.
                                PropertyDefinition propDef = (modbusDataItem as ConfigurationElement).GetElement((modbusDataItem as ConfigurationElement).ContainsElement("WriteItem") ? "WriteItem" : "WriteRowItem") as PropertyDefinition;
                                modbusDataItem = (dataItemSection as ConfigurationElement).GetElement(propDef.Value) as DA.Modbus.ModbusDataItemDefinition;
                            }
                            else if ((modbusDataItem as ConfigurationElement).ContainsElement("WriteColumnItem"))
                            {
                                PropertyDefinition propDef = (modbusDataItem as ConfigurationElement).GetElement("WriteColumnItem") as PropertyDefinition;
                                modbusDataItem = (dataItemSection as ConfigurationElement).GetElement(propDef.Value) as DA.Modbus.ModbusDataItemDefinition;
                            }
                            else if ((modbusDataItem as ConfigurationElement).ContainsElement("ReadItem"))
                            {
                                PropertyDefinition propDef2 = (modbusDataItem as ConfigurationElement).GetElement("ReadItem") as PropertyDefinition;
                                modbusDataItem = (dataItemSection as ConfigurationElement).GetElement(propDef2.Value) as DA.Modbus.ModbusDataItemDefinition;
                            }
                        }
                    }
                }
                else
                {
                    // A plain data item prefers WriteItem or WriteRowItem, then WriteColumnItem,
                    // then ReadItem. With none of them, it keeps its own address.
                    if (modbusDataItem.TypeOf == "ModbusDataItem" && ((modbusDataItem as ConfigurationElement).ContainsElement("WriteItem") || (modbusDataItem as ConfigurationElement).ContainsElement("WriteRowItem")))
                    {
                        PropertyDefinition propDef = (modbusDataItem as ConfigurationElement).GetElement((modbusDataItem as ConfigurationElement).ContainsElement("WriteItem") ? "WriteItem" : "WriteRowItem") as PropertyDefinition;
                        modbusDataItem = (dataItemSection as ConfigurationElement).GetElement(propDef.Value) as DA.Modbus.ModbusDataItemDefinition;
                    }
                    else if (modbusDataItem.TypeOf == "ModbusDataItem" && (modbusDataItem as ConfigurationElement).ContainsElement("WriteColumnItem"))
                    {
                        PropertyDefinition propDef = (modbusDataItem as ConfigurationElement).GetElement("WriteColumnItem") as PropertyDefinition;
                        modbusDataItem = (dataItemSection as ConfigurationElement).GetElement(propDef.Value) as DA.Modbus.ModbusDataItemDefinition;
                    }
                    else if (modbusDataItem.TypeOf == "ModbusDataItem" && (modbusDataItem as ConfigurationElement).ContainsElement("ReadItem"))
                    {
                        PropertyDefinition propDef1 = (modbusDataItem as ConfigurationElement).GetElement("ReadItem") as PropertyDefinition;
                        modbusDataItem = (dataItemSection as ConfigurationElement).GetElement(propDef1.Value) as DA.Modbus.ModbusDataItemDefinition;
                    }
                }

                // If the lookup chain produced no definition, this throws a
                // NullReferenceException. Run does not catch it, so the logging thread ends.
                actualModbusAddr = modbusDataItem.Address.ToString();
                // Addresses are padded to 4 digits and prefixed by kind. Example: holding register
                // 47 gives "R0047" and coil 5 gives "C0005". Other location types get no prefix.
                actualModbusAddr = actualModbusAddr.PadLeft(4, '0');


                // Location types are compared by their ToString names, so the kind prefix depends
                // on those exact names.
                if (modbusDataItem.LocationType.ToString() == "HoldingRegister" || modbusDataItem.LocationType.ToString() == "InputRegister")
                {
                    actualModbusAddr = "R"+ actualModbusAddr;
                }
                else if (modbusDataItem.LocationType.ToString() == "Coil" || modbusDataItem.LocationType.ToString() == "InputBit")
                {
                    actualModbusAddr = "C" + actualModbusAddr;
                }
            }
            return actualModbusAddr;
        }

        /// <summary>
        /// Builds the HART address text for a variable from the device's HART data source. A data
        /// source that is not HART, a missing command section or an item with no read command gives
        /// an empty string.
        /// </summary>
        private string GetHartAddress(string ItemName)
        {
            string hartCmdParamNo = string.Empty;
            string cmdHartAddress = string.Empty;
            Section commandSection = null;

            DA.HART.HartDataSource da = _Device.DataSource as DA.HART.HartDataSource;
            if (da != null && (da._configuration as ConfigurationElement).ContainsElement("commandSection"))
            {
                commandSection = da._configuration.GetSection("commandSection");
            }
            if (commandSection != null)
            {
                // Finds the read command that carries this item. A null result means the item has
                // no read command, and the address stays empty.
                DA.HART.HartParamInfo paramInfo = da._configuration.GetReadCommandNameForItem(ItemName);
                if (paramInfo != null)
                {
                    DA.HART.HartDataItemDefinition dataItemDef1 = (commandSection as ConfigurationElement).GetElement(paramInfo.CommandName) as DA.HART.HartDataItemDefinition;
                    if (dataItemDef1.Number != null)
                    {
                        DA.HART.HartCommandDefinition proc = (commandSection as ConfigurationElement).GetElement(paramInfo.CommandName) as DA.HART.HartCommandDefinition;
                        // The parameter number stays "0" when the item is not found in the reply
                        // or extended reply.
                        string paramNumber = "0";
                        // When the command-section element is not a command definition, proc is
                        // null, the command number stays empty and the address comes out as
                        // "Cmd000Parm00".
                        if (proc != null)
                        {
                            DA.HART.HartParameterTag replyTag1 = proc.Reply.Find(ItemName);
                            if (replyTag1 != null)
                            {
                                hartCmdParamNo = proc.Number;
                                // The parameter number is the item's index in the command reply.
                                // An item in the extended reply uses the index of its group in the
                                // main reply.
                                paramNumber = proc.Reply.IndexOf(replyTag1).ToString();
                            }
                            else
                            {
                                DA.HART.HartParameterTag extTag1 = proc.ExtendedReply.Find(ItemName);
                                if(extTag1 != null)
                                {
                                    hartCmdParamNo = proc.Number;
                                    // An extended-reply item that belongs to a group takes the
                                    // index of that group in the main reply. A group missing from
                                    // the main reply leaves the parameter number at "0".
                                    if(extTag1.Group != null)
                                    {
                                        DA.HART.HartParameterTag replyTag2 = proc.Reply.Find(extTag1.Group);
                                        if(replyTag2 != null)
                                        {
                                            paramNumber =  proc.Reply.IndexOf(replyTag2).ToString();
                                        }
                                    }
                                    // Extended reply is only for 33, There's no group so cannot find ParamNumber
                                    else if(hartCmdParamNo == "33")
                                    {
                                        paramNumber = "1";
                                    }
                                }
                            }
                        }
                        // The HART address has the form CmdNNNParmPP, with command and parameter
                        // numbers zero-padded. Example: command 3 with reply index 2 gives
                        // "Cmd003Parm02".
                        hartCmdParamNo = hartCmdParamNo.PadLeft(3, '0');
                        paramNumber = paramNumber.PadLeft(2, '0');
                        cmdHartAddress = "Cmd" + hartCmdParamNo + "Parm" + paramNumber;
                    }
                    else
                    {
                      // Items with no command number use the definition's name instead of a
                      // CmdNNNParmPP address.
                      cmdHartAddress =  dataItemDef1.Name;
                    }
                }
            }

            return cmdHartAddress;
        }
         
        /// <summary>
        /// Body of the logging thread. Setup builds the read list, the address column and the unit
        /// mapping for each variable. Each cycle then reads the status bits and the values,
        /// resolves units and writes the header on the first written line, updates the variables,
        /// writes one line and waits out the rest of the interval.
        /// </summary>
        internal void Run()
        {
            // Start time of this run. Each line's timestamp is measured from it, so the first line
            // shows the setup time plus the first read's duration.
            _LogSubSession.StartTime = DateTime.Now;
            // Observers see SESSION_STARTED during setup and SESSION_IN_INPROGRESS once the read
            // list and units are ready.
            _Status = LogSessionStatusCode.SESSION_STARTED;
            UpdateStatus();
            uint csvLineCounter = 1;
            // With no variables there is nothing to read, so the thread ends with an error status
            // and never reaches SESSION_STOPPED. The file opened by Start stays open.
            if (_LogSessionViewModel._LogTemplates.Count == 0)
            {
                log.Error("There is no variable configured for data logging...");
                _Status = LogSessionStatusCode.ERROR_IN_READING;
                UpdateStatus();
                return;
            }
            // Duplicates are checked by name, so a variable listed twice in the templates is read
            // once.
            ItemCollection readItems = new ItemCollection();
            // Maps a variable name to the name of its unit item whose text is known only after a
            // read. It is used and then emptied on the first written cycle.
            Dictionary<string, string> enumItems = new Dictionary<string, string>();
            foreach (LogVariable _variable in _LogSessionViewModel._LogTemplates)
            {
                if (!readItems.Contains(_variable.Name))
                {
                    readItems.Add(new Item(_variable.Name));
                }
                // Choosing the address column: HART-only devices use a Modbus address only for
                // Elite3051S over Modbus, and otherwise a HART command address when HART is
                // enabled. All other devices use a Modbus address.
                if(_Device.IsFeatureEnabled("IsHartOnly"))
                {
                    if(_Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Elite3051S && _Device.IsFeatureEnabled("IsModbus"))
                    {
                        _variable.Modbus = GetModbusAddress(_variable.Name);
                    }
                    else if(_Device.IsFeatureEnabled("IsHart"))
                    {
                        _variable.Modbus = GetHartAddress(_variable.Name);
                    }
                }
                else
                {
                    _variable.Modbus = GetModbusAddress(_variable.Name);
                }
                // Unit resolution before the loop: fixed units take their resource label,
                // totalizer units take their formatted text, and other unit items are added to the
                // read list and mapped for the first cycle.
                if (_variable.DataItemDef != null && _variable.DataItemDef.Unit != null)
                {
                    DataItemDefinition dataDefinition = Device.GetDataItemDefinition(_variable.DataItemDef.Unit);
                    if (dataDefinition is FixedUnitDataItemDefinition)
                    {
                        _variable.Unit = _Device.Context.ResourceProvider.GetString(dataDefinition.Label);
                    }
                    else if (dataDefinition is TotalizerUnitDataItemDefinition)
                    {
                        // The batcher-total unit path applies only to HydraPO_T at software
                        // revision 380 or later (38 or later when simulated or offline),
                        // Beatrice39 over Modbus at 284 or later (30 or later simulated or
                        // offline), and HydraPO_S and Alto at any revision.
                        if ((_Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.HydraPO_T && (_Device.Identity.SoftwareRevision >= 380 ||
                                                                (_Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && _Device.Identity.SoftwareRevision >= 38))) ||
                                                                (_Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Beatrice39 && (((_Device.IsFeatureEnabled("IsModbus") &&  
                                                                _Device.Identity.SoftwareRevision >= 284)||(_Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && _Device.Identity.SoftwareRevision >= 30)))
                          || (_Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.HydraPO_S || _Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Alto)))
                        {
                            switch (_variable.DataItemDef.Name)
                            {
                                case "ConfigTotalizer1":
                                    {
                                        _variable.Unit = SetBatcherTotal("Totalizer1SourceConfig");
                                        break;
                                    }
                                case "ConfigTotalizer2":
                                    {
                                        _variable.Unit = SetBatcherTotal("Totalizer2SourceConfig");
                                        break;
                                    }
                                case "ConfigTotalizer3":
                                    {
                                        _variable.Unit = SetBatcherTotal("Totalizer3SourceConfig");
                                        break;
                                    }
                                case "ConfigTotalizer4":
                                    {
                                        _variable.Unit = SetBatcherTotal("Totalizer4SourceConfig");
                                        break;
                                    }
                                case "ConfigTotalizer5":
                                    {
                                        _variable.Unit = SetBatcherTotal("Totalizer5SourceConfig");
                                        break;
                                    }
                                case "ConfigTotalizer6":
                                    {
                                        _variable.Unit = SetBatcherTotal("Totalizer6SourceConfig");
                                        break;
                                    }
                                case "ConfigTotalizer7":
                                    {
                                        _variable.Unit = SetBatcherTotal("Totalizer7SourceConfig");
                                        break;
                                    }
                                case "ConfigInventry1":
                                    {
                                        _variable.Unit = SetBatcherTotal("Totalizer8InvSourceConfig");
                                        break;
                                    }
                                case "ConfigInventry2":
                                    {
                                        _variable.Unit = SetBatcherTotal("Totalizer9InvSourceConfig");
                                        break;
                                    }
                                case "ConfigInventry3":
                                    {
                                        _variable.Unit = SetBatcherTotal("Totalizer10InvSourceConfig");
                                        break;
                                    }
                                case "ConfigInventry4":
                                    {
                                        _variable.Unit = SetBatcherTotal("Totalizer11InvSourceConfig");
                                        break;
                                    }
                                case "ConfigInventry5":
                                    {
                                        _variable.Unit = SetBatcherTotal("Totalizer12InvSourceConfig");
                                        break;
                                    }
                                case "ConfigInventry6":
                                    {
                                        _variable.Unit = SetBatcherTotal("Totalizer13InvSourceConfig");
                                        break;
                                    }
                                case "ConfigInventry7":
                                    {
                                        _variable.Unit = SetBatcherTotal("Totalizer14InvSourceConfig");
                                        break;
                                    }
                            }
                            // This falls back to the totalizer's own formatted unit when the
                            // batcher source gives no text. That happens when the case did not
                            // match or the source is not the configured value.
                            if (string.IsNullOrEmpty(_variable.Unit))
                            {
                                TotalizerUnitDataItem dataItem = Device.GetorCreateBindableDataItem(_variable.DataItemDef.Unit) as TotalizerUnitDataItem;
                                _variable.Unit = dataItem.GetFormatedText();
                            }
                        }
                        else
                        {
                            // Other device types and revisions take the totalizer unit's formatted
                            // text directly, without the batcher source lookup.
                            TotalizerUnitDataItem dataItem = Device.GetorCreateBindableDataItem(_variable.DataItemDef.Unit) as TotalizerUnitDataItem;
                            _variable.Unit = dataItem.GetFormatedText();
                        }
                    }
                    else
                    {
                        // An enumerated unit item is read along with the variables, so its text
                        // follows the device's current value when the first line is written.
                        EnumDataItem dataItem = Device.GetorCreateBindableDataItem(_variable.DataItemDef.Unit) as EnumDataItem;
                        if (dataItem != null)
                        {
                            if (!readItems.Contains(dataItem.Name))
                            {
                                readItems.Add(new Item(dataItem.Name));
                            }
                            // Dictionary.Add throws if the same variable name appears twice in the
                            // templates. The exception escapes Run, and the logging thread ends.
                            enumItems.Add(_variable.Name, dataItem.Name);
                        }
                        else
                        {
                            DataItem dataItem1 = Device.GetorCreateBindableDataItem(_variable.DataItemDef.Unit);
                            if (dataItem1 != null)
                            {
                                // Unit items that are not device items are mapped but never read,
                                // so the first-cycle pass takes their unit from the cached item
                                // text.
                                if(!readItems.Contains(dataItem1.Name) && dataItem1.IsDeviceItem)
                                {
                                     readItems.Add(new Item(dataItem1.Name));
                                }
                                enumItems.Add(_variable.Name, dataItem1.Name);                            
                            }
                        }
                    }
                }
            }
            // Status-bit items, empty when the device has no StatusVars group, in which case no
            // status read happens for the whole run.
            ItemCollection itemCollectionOnError = new ItemCollection();
            // The StatusVars group gives the items whose true values are joined into the status
            // column when error logging is on.
            GroupDefinition groupDefinition = Device.DeviceConfiguration.GetGroupDefinition("StatusVars");
            if (groupDefinition != null)
            {
                foreach (GroupItemDefinition item in groupDefinition.Children.OfType<GroupItemDefinition>())
                {
                    itemCollectionOnError.Add(new Item(item.Name));
                }
            }
            _Status = LogSessionStatusCode.SESSION_IN_INPROGRESS;
            UpdateStatus();
            // Measures the read and write time of each cycle, which is taken off the wait that
            // follows.
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            while (!_isStopped)
            {
                //To skip log during file tranfer operation
                while (_Device.IsFileTransferOperation.FileTransferOperationStatus) // If Operation is Going On don't do Log
                {
                    // Do Nothing
                }
                ItemValueResultCollection itemValues = null;
                DiagnosticInfoCollection diagnosticCollection = null;
                string deviceStatusString = string.Empty;
                // Only the first device of the sub-session is looked at. The sub-session is
                // assumed to hold at least one device.
                LogDeviceModel _DeviceModel = _LogSubSession.LogDevices[0];
                try
                {
                    // Status bits are read only when error logging is on and the device defines a
                    // StatusVars group. Otherwise the status column stays empty.
                    if (_logErrorStatus && itemCollectionOnError.Count > 0)
                    {
                        ItemValueResultCollection statusResults = null;
                        DiagnosticInfoCollection dialogResults1 = null;
                        // The status read's own result code is not checked; GetStatusText skips
                        // the items whose individual status is not good.
                        StatusCode result1 = _Device.Read(new OperationContext(IOPriority.BelowNormal), itemCollectionOnError, out statusResults, out dialogResults1);
                        deviceStatusString = GetStatusText(statusResults, _Device);
                    }
                    itemValues = null;
                    diagnosticCollection = null;
                    // Main read of the logged variables, which on the first cycle also includes
                    // the mapped unit items.
                    StatusCode result = _Device.Read(new OperationContext(IOPriority.BelowNormal), readItems, out itemValues, out diagnosticCollection);
                    if (itemValues != null)
                    {
                        // Only the first successful read resolves each variable's unit from the
                        // device's enum value and writes the file header. After that the unit
                        // items are dropped from the read list, so later cycles read only the
                        // logged variables.
                        if (csvLineCounter == 1)
                        {
                            foreach (LogVariable _variable in _LogSessionViewModel._LogTemplates)
                            {
                                // Only variables with a mapped unit item are handled here, because
                                // fixed and totalizer units were set before the loop.
                                if (enumItems.ContainsKey(_variable.Name))
                                {
                                    if (itemValues.Contains(enumItems[_variable.Name]))
                                    {
                                        ItemValueResult result2 = itemValues[enumItems[_variable.Name]];
                                        if (result2 != null)
                                        {
                                            if (result2.Value != null)
                                            {
                                                EnumDataItem dataItem = Device.GetorCreateBindableDataItem(enumItems[_variable.Name]) as EnumDataItem;
                                                if (dataItem != null)
                                                {
                                                    dataItem.SetValue(result2.Value);
                                                    _variable.Unit = dataItem.Text;
                                                    string deviceEnumConst = result2.Value.ToString();
                                                    if (Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.BlackHills || Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.BlackHillsPlus ||
                                                        Device.Identity.DeviceTypeCode == (uint)DeviceTypeCode.Elite3051S)
                                                    {
                                                        // For these three device types, raw enum values 253
                                                        // and 249 mean the unit text must be read from the
                                                        // item's special-unit item. For all other device
                                                        // types, values 252, 253 and 255 mean the same.
                                                        if (deviceEnumConst == "253" || deviceEnumConst == "249")
                                                        {
                                                            _variable.Unit = GetSpecialUnit(Device, enumItems[_variable.Name]);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (deviceEnumConst == "252" || deviceEnumConst == "253" || deviceEnumConst == "255")
                                                        {
                                                            _variable.Unit = GetSpecialUnit(Device, enumItems[_variable.Name]);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // A unit item that is not enumerated takes its own
                                                    // Text after the read value is set on it.
                                                    DataItem dataItem1 = Device.GetorCreateBindableDataItem(enumItems[_variable.Name]);
                                                    if(dataItem1 != null)
                                                    {
                                                        dataItem1.SetValue(result2.Value);
                                                        _variable.Unit = dataItem1.Text;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // When the unit item is missing from this read, its
                                            // cached text is used. A failure here is logged and
                                            // the unit is left as it was.
                                            EnumDataItem dataItem = Device.GetorCreateBindableDataItem(enumItems[_variable.Name]) as EnumDataItem;
                                            if (dataItem != null)
                                            {
                                                _variable.Unit = dataItem.Text;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            log.Error("Failed to set unit while DataLogging", ex);
                                        }
                                    }
                                    // The unit item is removed even if it is also a logged
                                    // variable's own name. In that case that variable stops being
                                    // read after the first cycle.
                                    readItems.Remove(enumItems[_variable.Name]);
                                }
                            }
                            // Written after the unit pass, so the column header receives templates
                            // that already carry the resolved units.
                            WriteLogFileHeadder();
                            // Clearing the map keeps this block from running again if the counter
                            // is ever still 1 on a later cycle. The unit items have already been
                            // removed from readItems.
                            enumItems.Clear();
                        }
                        // Only good, non-null results update variables. A result with a bad status
                        // leaves its variable holding whatever it had from an earlier cycle.
                        foreach (ItemValueResult item2 in itemValues)
                        {
                            if (StatusCode.IsGood(item2.StatusCode) && item2.Value != null)
                            {
                                // Results for unit items that are not themselves logged variables
                                // are skipped here.
                                if (_LogSessionViewModel._LogTemplates.Contains(item2.Name))
                                {
                                    LogVariable _variable = _LogSessionViewModel._LogTemplates[item2.Name];
                                    // Items that are not marked dynamic take a typed value tagged
                                    // with the line number. Items with no definition, or marked
                                    // dynamic, go through SetSlotValue instead.
                                    if (_variable != null && _variable.DataItemDef != null && !_variable.DataItemDef.SetDynamicDatatype)
                                    {
                                        _variable.SetValue(item2.Value, csvLineCounter);
                                    }
                                    else
                                    {
                                        _variable.SetSlotValue(item2.Value);
                                    }
                                    // After the first cycle, units are refreshed from the device's
                                    // bindable items rather than from this read, because the unit
                                    // items are no longer in readItems.
                                    if (_variable.DataItemDef != null)
                                    {
                                        if (_variable.DataItemDef.Unit != null)
                                        {
                                            DataItemDefinition dataIDefinition = Device.GetDataItemDefinition(_variable.DataItemDef.Unit);
                                            if (dataIDefinition != null)
                                            {
                                                if (dataIDefinition is FixedUnitDataItemDefinition)
                                                {
                                                    _variable.Unit = _Device.Context.ResourceProvider.GetString(dataIDefinition.Label);
                                                }
                                                else if (dataIDefinition is TotalizerUnitDataItemDefinition)
                                                {
                                                    TotalizerUnitDataItem dataItem = Device.GetorCreateBindableDataItem(_variable.DataItemDef.Unit) as TotalizerUnitDataItem;
                                                    _variable.Unit = dataItem.GetFormatedText();
                                                }
                                                else if (dataIDefinition.Name == "fillTargetUnit" && _variable.Name == "DiscreteBatchCurrentTotal")
                                                {
                                                    _variable.Unit = Device.GetDiscreteBatchCurrentUnit();
                                                }
                                                else
                                                {
                                                    EnumDataItem dataItem = Device.GetorCreateBindableDataItem(_variable.DataItemDef.Unit) as EnumDataItem;
                                                    if (dataItem != null && dataItem.Value != null)
                                                    {
                                                        string deviceEnumConstants = (dataItem.CurrentEnumDataValue.Value).ToString();
                                                        // Values 249, 252, 253 and 255 take the item's
                                                        // formatted Text, which keeps any special-unit
                                                        // label. Every other value takes the plain
                                                        // enumeration text.
                                                        if (deviceEnumConstants == "249" || deviceEnumConstants == "253" || deviceEnumConstants == "252" || deviceEnumConstants == "255")
                                                        {
                                                            if (dataItem.Text != null)
                                                            {
                                                                _variable.Unit = dataItem.Text;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            _variable.Unit = dataItem.CurrentEnumDataValue.Text;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A unit item that is neither fixed, totalizer nor
                                                        // enumerated shows its current value as text when it
                                                        // has one, and keeps the earlier unit otherwise.
                                                        DataItem dataItem1 = Device.GetorCreateBindableDataItem(_variable.DataItemDef.Unit);
                                                        if (dataItem1 != null)
                                                        {
                                                            if (dataItem1.Value != null)
                                                            {
                                                                _variable.Unit = dataItem1.Value.ToString();
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // This check runs after the read, so a Stop during a slow read ends the loop
                    // without writing one more line or firing callbacks. The timestamp then goes
                    // to StopTime below.
                    if (_isStopped) break;

                    if (!StatusCode.IsGood(result.Code))
                    {
                        _Status = LogSessionStatusCode.ERROR_IN_READING;
                        UpdateStatus();
                        // On a failed read, continue skips the file write and the wait, and the
                        // stopwatch is never stopped or restarted. The next read therefore starts
                        // immediately instead of after the interval.
                        continue;
                    }
                    // Observers hear about in-progress again only when the status changes, such as
                    // recovery after a read error, so steady logging sends no repeat updates.
                    if (_Status != LogSessionStatusCode.SESSION_IN_INPROGRESS)
                    {
                        _Status = LogSessionStatusCode.SESSION_IN_INPROGRESS;
                        UpdateStatus();
                    }
                    // The listener gets the templates after their values are updated and before
                    // the line is written to the file.
                    LogCallBackListner.LogDeviceDataCallback(_LogSessionViewModel._LogTemplates);
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                }
                try
                {
                    DateTime currentTime = DateTime.Now;
                    // If the read threw before itemValues was assigned, this dereference throws
                    // too. The catch below swallows it, so no line is written for that cycle and
                    // the counter does not advance.
                    if (itemValues.Count == 0)
                    {
                        _Status = LogSessionStatusCode.ERROR_IN_READING;
                        UpdateStatus();
                    }
                    // The timestamp is seconds since the sub-session start as a double. Example:
                    // 12.5 seconds after StartTime it is written as "12.5", using the current
                    // culture's number format.
                    string timeInSec = currentTime.Subtract(_LogSubSession.StartTime).TotalSeconds.ToString();
                    // deviceStatusString is empty when error logging is off, when the device has
                    // no status items, or when no bit is active.
                    TextFileWriter.WriteLogData(_LogSessionViewModel._LogTemplates, deviceStatusString, timeInSec);
                    // The line number reported is the counter value before it advances, so the
                    // first written line is reported as 1.
                    LogCallBackListner.UpdateLogStatus(Convert.ToString(csvLineCounter),timeInSec);
                    // The counter starts at 1, and the value 1 gates the one-time unit resolution
                    // and header write. It advances only after a successful file write, so the
                    // header is retried until a line is written.
                    csvLineCounter++;
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                }

                // Stopping the watch before reading Elapsed freezes the measured cycle time for
                // the delay calculation.
                stopWatch.Stop();
                double elapsedTime = stopWatch.Elapsed.TotalMilliseconds;
                // Remaining wait is the interval minus the time this cycle spent reading and
                // writing, rounded up to whole milliseconds. Example: a 1000 ms interval with
                // 230.4 ms used gives Ceiling(769.6) = 770 ms. A cycle that overruns the interval
                // gives a negative delay, which is clamped to 0 so the next read starts at once.
                double timeDelay = Math.Ceiling(_timeSpan - elapsedTime);
                Int32 waitingTime = (timeDelay > 0) ? Convert.ToInt32(timeDelay) : 0;
                // Waiting on the AutoResetEvent rather than sleeping lets Stop or Resume cut the
                // interval short, because both call Set. A Set that arrives while no one is
                // waiting stays latched and ends the next wait immediately.
                waitHandler.WaitOne(waitingTime);
                // Restart runs after the wait, so the next measurement covers only read and write
                // work and not the wait itself.
                stopWatch.Restart();
                // A pause takes effect only at the end of a cycle. The thread then blocks with no
                // timeout until Resume or Stop signals the event.
                if (_isPause && !_isStopped)
                {
                    waitHandler.WaitOne();
                }
            }
            // Reached once the loop sees _isStopped. StopTime and the stopped status mark the end
            // of the run for the sub-session and the observers.
            _LogSubSession.StopTime = DateTime.Now;
            _Status = LogSessionStatusCode.SESSION_STOPPED;
            UpdateStatus();
        }

        //To display for batcher info
        public string SetBatcherTotal(string totalizerSource)
        {
            // The totalizer source value 231 is the only case that maps a batch flow source to a
            // total-unit item. Any other source returns an empty string, which makes the caller
            // fall back to the totalizer's own unit.
            ushort valueForConfig = _Device.ReadValue<ushort>(totalizerSource);
            ushort valueForFlow = _Device.ReadValue<ushort>("DiscreteBatchFlowSource");
            string totalUnitConfig = string.Empty;
            string custom = string.Empty;
            string totalConfig = string.Empty;
            if(!string.IsNullOrEmpty(valueForConfig.ToString()) && valueForConfig.ToString() == "231" && !string.IsNullOrEmpty(valueForFlow.ToString()))
            {
                // The batch flow source picks which total or inventory unit item and enumeration
                // are used: sources 0 and 26 pick the mass pair, 5, 16, 23 and 29 the volume pair,
                // and 62 and 91 each pick their own pair.
                switch (valueForFlow.ToString())
                {
                    case "0":
                    case "26":
                        {
                            totalUnitConfig = "StdOrSpclMassTotalOrInventUnitCode";
                            totalConfig = "StdOrSpclMassTotalOrInventUnitCodeEnumeration";
                            break;
                        }
                    case "5":
                    case "16":
                    case "23":
                    case "29":
                        {
                            totalUnitConfig = "StdOrSpclVolumeTotalOrInventUnitCode";
                            totalConfig = "StdOrSpclVolumeTotalOrInventUnitCodeEnumeration";
                            break;
                        }
                    case "62":
                        {
                            totalUnitConfig = "GSVTotalOrInventUnitCode";
                            totalConfig = "GSVTotalOrInventUnitCodeEnumeration";
                            break;
                        }
                    case "91":
                        {
                            totalUnitConfig = "FrequencyInputTotalorInventoryUnitCode";
                            totalConfig = "FrequencyInputTotalorInventoryUnitCodeEnumeration";
                            break;
                        }
                }
                // An unmatched flow source leaves totalUnitConfig empty, so this reads an item
                // with an empty name and looks up an enumeration with an empty name.
                ushort totalType = _Device.ReadValue<ushort>(totalUnitConfig);
                EnumerationDefinition enumerationDef = _Device.NDDADeviceConfiguration.GetEnumeration(totalConfig);
                if (enumerationDef != null)
                {
                    // The unit code is matched against the enumeration. An unmatched code returns
                    // an empty string, and the caller then falls back to the totalizer's own unit.
                    EnumItemDefinition definition = enumerationDef.GetItemMatchingValue(totalType);
                    if (definition != null)
                    {
                        // Unit code 253 takes its text from the device's special-unit item rather
                        // than the enumeration label.
                        if(totalType == 253)
                        {
                            // The special-unit item name comes from the unit item's own tag in the
                            // device configuration and is read from the device as a string.
                            NDDADataItemDefinition contentDescriptor = _Device.NDDADeviceConfiguration.GetDataItemTag(totalUnitConfig);
                            custom = _Device.ReadValue<string>(contentDescriptor.SpecialUnit);
                        }
                        else
                        {
                            custom = _Device.ResourceProvider.GetString(definition.Label);
                        }
                    }
                }
            }
            return custom;
        }
        /// <summary>
        /// Returns the localized text of the enumeration entry whose value, as text, equals the
        /// trimmed value. No match, or any exception such as an unset StringProvider or a null
        /// value, gives an empty string.
        /// </summary>
        public string GetUnitText(EnumDataItem dataItem, string value)
        {
            try
            {
                foreach (EnumItem enumItem in dataItem.Enumeration)
                {
                    if (enumItem.Value.ToString().Equals(value.Trim()))
                    {
                        return StringProvider.GetString(enumItem.Text);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
            return string.Empty;
        }
        /// <summary>
        /// Reads the special-unit item named by the definition of Name. A missing definition, a
        /// failed read or a null value gives an empty string.
        /// </summary>
        private string GetSpecialUnit(ClientNDDADevice device, string Name)
        {
            object value = null;
            DataItemDefinition dataDefinion = device.GetDataItemDefinition(Name);
            if (dataDefinion == null)
            {
                return string.Empty;
            }
            StatusCode result = device.Read(dataDefinion.SpecialUnit, out value);
            if (StatusCode.IsGood(result) && value != null)
            {
                return value.ToString();
            }
            return string.Empty;
        }

        private string GetStatusText(ItemValueResultCollection values,ClientNDDADevice _device)
        {
            string statusText = "";
            // Every good, truthy status bit adds its localized label followed by " -- ". The
            // trailing separator is removed at the end. Example: two active bits give "A -- B".
            for (int i = 0; i < values.Count; i++)
            {
                try
                {
                    // Convert.ToBoolean treats a nonzero number as true. A value it cannot convert
                    // throws, and the catch then skips that item.
                    if (values[i].Value != null && StatusCode.IsGood(values[i].StatusCode) && Convert.ToBoolean(values[i].Value))
                    {
                        NDDADataItemDefinition dataIDefinition = _device.NDDADeviceConfiguration.GetDataItemTag(values[i].Name);
                        // This uses the StringProvider property, not the device's resource
                        // provider. If that property is unset, the exception is caught per item
                        // and logged, and that bit is left out.
                        statusText += _stringProvider.GetString(dataIDefinition.Label);
                        statusText += " -- ";
                    }
                }
                catch (Exception e)
                {
                    log.Error("Status ", e);
                }
            }
            if (statusText.EndsWith(" -- "))
            {
                statusText = statusText.Remove(statusText.LastIndexOf(" -- "));
            }

            return statusText;
        }

        /// <summary>
        /// Converts the interval to milliseconds as an int. Example: 5 MINUTES gives 5 × 1000 × 60
        /// = 300000. Intervals of about 597 hours or more overflow int without an error, because
        /// the code is unchecked. Unknown units are taken as milliseconds.
        /// </summary>
        private int GetTimeSpan(int interval, TimeUnitTypeInfo unit)
        {

            switch (unit)
            {
                case TimeUnitTypeInfo.MILLISECONDS:
                    return interval;
                case TimeUnitTypeInfo.SECONDS:
                    return (interval * 1000);
                case TimeUnitTypeInfo.MINUTES:
                    return interval * 1000 * 60;
                case TimeUnitTypeInfo.HOURS:
                    // Example: 2 HOURS gives 2 × 1000 × 60 × 60 = 7200000 ms.
                    return interval * 1000 * 60 * 60;
                default:
                    return interval;
            }
        }
        private bool _isAvailable = true;
    }
}
