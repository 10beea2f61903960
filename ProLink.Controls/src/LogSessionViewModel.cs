/*
 * Backs a log session screen. It builds a checkable tree of loggable device variables, creates a
 * CSV or text file writer for the checked columns, and drives a LogSessionTask that lives in a
 * task manager and scheduler shared by every instance. Each control call looks the task up by
 * LogSession.Id, so Initialize must run first to create the session, and AddSessionToTaskManger
 * must run before the task exists. The task reports back through UpdateStatus, which tracks
 * whether logging is in progress, and through LogDeviceDataCallback, which forwards read data to
 * the control. While logging is in progress, zero verification and file transfer events from the
 * device are turned into log notes; Close removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Client.Connection;
using ProLink.Core.UI;
using ProLink.Infrastructure;
using NLog;
using System.Windows;
using Unity;

namespace ProLink.Controls
{
    public partial class LogSessionViewModel : ILogSessionObserver, ILogDeviceReadCallbackListner, INotifyPropertyChanged
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
       
        /// <summary>
        /// Static, so every instance shares one scheduler and one task manager, both created once
        /// by the static constructor; tasks in the manager are keyed by the session Id string.
        /// </summary>
        private static LogSessionScheduler _scheduler; 
        private static LogSessionTaskManager _manager;

        /// <summary>
        /// Static, so the most recent constructor whose container has IConnectionService registered
        /// sets it for all instances.
        /// </summary>
        private static IConnectionService _conService;
        /// <summary>
        /// Maps each TimeUnitTypeInfo value to the resource string looked up under the enum
        /// member's name; the constructor fills it.
        /// </summary>
        private Dictionary<TimeUnitTypeInfo, string> _TimeUnitType;
        /// <summary>
        /// Built by CreateFileWriter, handed to the task on each AddSessionToTaskManger call, and
        /// closed and cleared by CloseWriter.
        /// </summary>
        private ILogWriter _TextFileWriter;
        /// <summary>
        /// Set true by Save, and false by Initialize and when the status becomes SESSION_STOPPED.
        /// </summary>
        private bool _isSessionSaved;
        /// <summary>
        /// True only between a SESSION_STARTED status and a later stop or pause; the device event
        /// handlers add log notes only while it is true.
        /// </summary>
        private bool _isInProgress;
        private readonly bool _isAvailable;
        private bool _isDefaultItemChecked;
        public Boolean IsAppend
        {
            get;
            set;
        }
        public Boolean IsSessionSaved
        {
            get { return _isSessionSaved; }
            set { _isSessionSaved = value; }
        }
        public LogSessionStatusCode _Status;

        private readonly IUnityContainer _container;
        private readonly IResourceProvider _StringProvider;
        private readonly ClientNDDADevice _Device;
        public bool IsDefaultItemChecked
        {
            get { return _isDefaultItemChecked; }
            set { _isDefaultItemChecked = value; }
        }

        private string _FilePath;
        public string FilePath
        {
            get { return _FilePath; }
            set { _FilePath = value; }
        }

        private string _RecordCount;
        public string RecordCount
        { 
            get { return _RecordCount; }
            set 
            { 
                _RecordCount = value;
                OnPropertyChanged("RecordCount");
            }
        }

        private bool _isNeptuneServicePort;

        /// <summary>
        /// Once the device type code is 0x18 and the IsServicePort feature is enabled, or the
        /// simulation or offline feature set matches, the getter stores true and keeps returning
        /// it. The setter can store false, but the next get re-evaluates and may set it back to
        /// true. Because &amp;&amp; binds tighter than ||, a simulation or offline match is enough
        /// on its own, whatever the type code.
        /// </summary>
        public bool isNeptuneServicePort
        {
            get
            {
                if ((_Device.Identity.DeviceTypeCode) == 0x18 && (_Device.IsFeatureEnabled("IsServicePort")) || _Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                {
                    _isNeptuneServicePort = true;
                }
                return _isNeptuneServicePort;
            }
            set
            {
                _isNeptuneServicePort = value;
                OnPropertyChanged("isNeptuneServicePort");
            }
        }

        private Visibility _isNeptune;
        /// <summary>
        /// The getter forces Visible for type code 0x18 and otherwise returns the stored value. The
        /// field starts at Visibility.Visible, the enum's zero value, so the result differs only
        /// after the setter stores another value on a device of a different type.
        /// </summary>
        public Visibility isNeptune
        {
            get
            {
                if ((_Device.Identity.DeviceTypeCode) == 0x18)
                {
                    _isNeptune = Visibility.Visible;                     
                }
                return _isNeptune;
            }
            set
            {
                _isNeptune = value;
                OnPropertyChanged("isNeptune");
            }
        }

        private List<string> lstSensorIndexModels; 
        public List<string> LstSensorIndexModels
        {
            get { return lstSensorIndexModels; }
            set { lstSensorIndexModels = value; }
        }

        /// <summary>
        /// Fills the list with two labelled model strings: first Sensor1, then Sensor2. On the
        /// service-port path it switches SensorIndexSP to the other index, reads that sensor's
        /// model, then writes the original index back. For example, with index "1" the first read
        /// is sensor 2's model; the method writes "0", reads sensor 1's model, and restores "1".
        /// Otherwise only the current sensor's entry is labelled, and the other entry stays an
        /// empty string. The list is not cleared, so each call appends two more entries.
        /// </summary>
        public void SensorIndexModels()
        {
            string sensor0Model = string.Empty;
            string sensor1Model = string.Empty;
            string sensor2Model = string.Empty;

            // This read is taken under whatever sensor index the device currently holds; the
            // branches below treat it as the model for Identity.sensorIndex.
            sensor0Model = _Device.ReadValue<string>("SensorType_Str16"); //read initial values

            if (isNeptuneServicePort)
            {
                if(_Device.Identity.sensorIndex == "0")
                {
                    sensor1Model = sensor0Model; //Move the initial values to sensor1 i.e Sensor index 0
                    _Device.Write("SensorIndexSP", "1"); //write the Sensor index 1                    
                    sensor2Model = _Device.ReadValue<string>("SensorType_Str16"); // read the value of Sensor index 1
                }
                else if (_Device.Identity.sensorIndex == "1")
                {
                    sensor2Model = sensor0Model; //Move the initial values to sensor2 i.e Sensor index 1
                    _Device.Write("SensorIndexSP", "0"); //write the Sensor index 0                    
                    sensor1Model = _Device.ReadValue<string>("SensorType_Str16"); // read the value of Sensor index 0
                }
                //Resetting back to initial values
                
                _Device.Write("SensorIndexSP", _Device.Identity.sensorIndex);
                // Trim removes padding from the raw model strings before the localized sensor
                // label is prefixed.
                sensor1Model = _Device.Context.ResourceProvider.GetString("Sensor1") + "-" + sensor1Model.Trim();                               
                sensor2Model = _Device.Context.ResourceProvider.GetString("Sensor2") + "-" + sensor2Model.Trim();
                
            }
            else if(_Device.Identity.sensorIndex == "0")
            {
                sensor1Model = _Device.Context.ResourceProvider.GetString("Sensor1") + "-" + sensor0Model.Trim();                
            }
            else if (_Device.Identity.sensorIndex == "1")
            {
                sensor2Model = _Device.Context.ResourceProvider.GetString("Sensor2") + "-" + sensor0Model.Trim();                
            }

            // Both entries are always added, even when one is an empty string, so the list keeps
            // its Sensor1, Sensor2 order.
            lstSensorIndexModels.Add(sensor1Model);
            lstSensorIndexModels.Add(sensor2Model);
           
        }
        

        private string _EllapsedTime;
        public string EllapsedTime
        {
            get
            {
                return _EllapsedTime;
            }
            set
            {
                _EllapsedTime = value;
                OnPropertyChanged("EllapsedTime");
            }

        }

        private string _FileSize;
        public string FileSize
        {
            get
            {
                return _FileSize;
            }
            set
            {
                _FileSize = value;
                OnPropertyChanged("FileSize");
            }
        }

        public string FileFormatDelimiter{
            get;set;
        }

        public enum FileType
        {
            FileTypeCSV,
            FileTypeTXT,

        }
        /// <summary>
        /// Chooses which writer CreateFileWriter builds; it defaults to FileTypeCSV, the enum's
        /// first value.
        /// </summary>
        public FileType LogFileType;

        /// <summary>
        /// Prefixes for trigger names. Each trigger gets a new GUID appended, so names never
        /// repeat; stop names use "-" and start names use "_" as the separator.
        /// </summary>
        private const string STOP_TRIGGER = "LogSessionStopTimeTrigger";
        private const string START_TRIGGER = "LogSessionStartTimeTrigger";

        /// <summary>
        /// Runs once, before the first instance is created, so the shared scheduler is already
        /// started when any task is handed to it.
        /// </summary>
        static LogSessionViewModel()
        {
            _scheduler = new LogSessionScheduler();
            _manager = new LogSessionTaskManager();
            _scheduler.Start();
        }

        /// <summary>
        /// The view model of the log session screen: the device and resource provider come from the
        /// screen's context, the tree lists the device's loggable groups.
        /// </summary>
        public LogSessionViewModel(ILogSesionControl userControl, IUnityContainer container)
        {
            _UserControl = userControl;
            _container = container;
            // The control must also implement IProLinkControl, because the device and the resource
            // provider come from its Context; otherwise the cast throws.
            IProLinkControl control = (IProLinkControl)userControl;
            _Device = control.Context.Device;
            _StringProvider = control.Context.ResourceProvider;
            // A null container or a missing registration leaves the shared _conService as an
            // earlier instance set it.
            if (container != null && container.IsRegistered<IConnectionService>())
                _conService = container.Resolve<IConnectionService>();
            _LogTemplates = new LogVariableCollection();
            lstSensorIndexModels = new List<string>();
            _TimeUnitType = new Dictionary<TimeUnitTypeInfo, string>();
            foreach (TimeUnitTypeInfo unit in Enum.GetValues(typeof(TimeUnitTypeInfo)))
                _TimeUnitType[unit] = _StringProvider.GetString(unit.ToString());
            // The collection must exist before InitializeTreeView, which clears it and then fills
            // it.
            _GroupCollection = new ObservableCollection<LogVariableViewModel>();
            InitializeTreeView();
        }

        /// <summary>
        /// Registers the session's task with the task manager (once), hands it the file writer and the
        /// file, and sets its scheduled start and stop.
        /// </summary>
        internal void AddSessionToTaskManger()
        {
            // LogSession is null until Initialize runs, so calling this earlier throws.
            LogSessionTask task = _manager.GetTask(LogSession.Id.ToString());
            // The first call for a session Id creates and registers the task and attaches this
            // view model as its observer and read-callback listener; later calls reuse that task.
            if (task == null)
            {
                task = new LogSessionTask(_Device, _scheduler, LogSession, this, _manager);
                task.StringProvider = _StringProvider;
                task.LogCallBackListner = this;
                task.Attach(this);
                _manager.AddTask(task);
            }
            // Writer and path are pushed again on every call, so a writer made by a later
            // CreateFileWriter, or a null left by CloseWriter, replaces what the task holds.
            task.TextFileWriter = _TextFileWriter;
            task.FilePath = _FilePath;
            // Scheduled times are applied only when set. SetStartTime and SetStopTime also ignore
            // times that are not in the future.
            if (LogSubSession.ScheduledStartTime.HasValue)
                SetStartTime(LogSubSession.ScheduledStartTime.Value);
            if (LogSubSession.ScheduledStopTime.HasValue)
                SetStopTime(LogSubSession.ScheduledStopTime.Value);
        }

        /// <summary>Starts logging now (the session is registered first).</summary>
        public void Start()
        {
            // Registering first ensures that the lookup below finds a task.
            AddSessionToTaskManger();
            LogSessionTask task = _manager.GetTask(LogSession.Id.ToString());
            if (task != null)
                _manager.StartTask(task);
        }

        public Dictionary<TimeUnitTypeInfo, string> TimeUnitType
        {
            get { return _TimeUnitType; }
            set { _TimeUnitType = value; }
        }

        #region Private Memebers
        public LogVariableCollection _LogTemplates;
        #endregion
        #region Properties
        private readonly ILogSesionControl _UserControl;

        private LogSessionModel _LogSession;
        public LogSessionModel LogSession
        {
            get { return _LogSession; }
            private set { _LogSession = value; }
        }
        
        private LogSubSessionModel _LogSubSession;
        public LogSubSessionModel LogSubSession
        {
            get { return _LogSubSession; }
            set { _LogSubSession = value; }
        }

        #endregion
        /// <summary>
        /// Creates a fresh session with a single sub-session sampling every 1 SECONDS. Each call
        /// subscribes the device handlers again, so handlers run once per call; Close removes one
        /// subscription of each.
        /// </summary>
        public void Initialize()
        {
            _LogSession = new LogSessionModel();
            _LogSubSession = new LogSubSessionModel();
            _LogSubSession.TimeInterval = 1;
            _LogSubSession.TimeUnit = TimeUnitTypeInfo.SECONDS.ToString();
            if (!_LogSession.LogSubSessions.Contains(_LogSubSession))
            {
                _LogSession.LogSubSessions.Add(_LogSubSession);
            }
            
            // A new session starts as unsaved until Save runs.
            _isSessionSaved = false;
            _Device.ZeroVerificationSettings.PropertyChanged += ZeroVerificationSettings_PropertyChanged;
            _Device.IsFileTransferOperation.PropertyChanged += IsFileTransferOperation_PropertyChanged;
        }

        /// <summary>
        /// Adds a note only for FileTransferOperationStatus changes while a session is in progress.
        /// The note text is fixed, not taken from the resource provider.
        /// </summary>
        void IsFileTransferOperation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            FileTransferOperationSettings IsFileActive = sender as FileTransferOperationSettings;
            if (e.PropertyName == "FileTransferOperationStatus" && _isInProgress == true)
            {
                if (IsFileActive.FileTransferOperationStatus == true)
                {
                    AddLogNote("File Transfer Operation is in Progress");
                }
                else
                {
                    AddLogNote("File Transfer Operation is completed");
                }
            }
        }
        
        /// <summary>
        /// Same pattern as the file transfer handler, for ZeroVerificationStatus changes.
        /// </summary>
        void ZeroVerificationSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ZeroVerificationSettings ZeroVerificationData = sender as ZeroVerificationSettings;
            if (e.PropertyName == "ZeroVerificationStatus" && _isInProgress == true)
            {
                if (ZeroVerificationData.ZeroVerificationStatus == true)
                {
                    AddLogNote("Zero Verification is Started");
                }
                else
                {
                    AddLogNote("Zero Verification is completed");
                }
            }
        }
        private ObservableCollection<LogVariableViewModel> _GroupCollection;

        public ObservableCollection<LogVariableViewModel> GroupCollection
        {
            get
            {
                return _GroupCollection;
            }
            set
            {
                _GroupCollection = value;
              OnPropertyChanged("GroupCollection");
            }
        }
        
        
        /// <summary>
        /// Rebuilds the top level of the tree from a fixed list of device groups in this order. A
        /// group appears only if at least one of its items has a data item tag. Initialize then
        /// links each child to its group node so check states can propagate upward.
        /// </summary>
        public void InitializeTreeView()
        {
            _GroupCollection.Clear();
            string[] groupNames = {"ProcessVars", "OutputVars", "Diagnostics", "AllVars", "APMvariables", "WetGasvariables"};
            foreach (string groupName in groupNames)
            {
                Group group = _Device.GetGroup(groupName);
                LogVariableViewModel groupNode = new LogVariableViewModel(group.Name) { 
                    Key = group.Name,
                    Tag = group,
                    Label = _StringProvider.GetString(group.Name), 
                    Children = GetLogVariableItem(group) };
                if (groupNode.Children.Count > 0)
                {
                    groupNode.Initialize();
                    _GroupCollection.Add(groupNode); 
                }
                
            }
        }

        /// <summary>
        /// Skips items for which the device configuration has no data item tag, and returns the
        /// rest sorted by label. Items marked as checked by default are checked here and set
        /// _isDefaultItemChecked; nothing here resets that flag to false. Parent is still null at
        /// this point, so checking a child does not change the group node's state.
        /// </summary>
        private List<LogVariableViewModel> GetLogVariableItem(Group group)
        {
            List<LogVariableViewModel> itemList = new List<LogVariableViewModel>();
            foreach (GroupItemName item in group.ItemList)
            {
                LogVariableViewModel logVariableItem = new LogVariableViewModel(item.Name);
                if (_Device.NDDADeviceConfiguration.GetDataItemTag(item.Name) != null)
                {
                    // LiveCorrectionFactorRate gets its label from a resource string instead of
                    // the item's own label.
                    logVariableItem.Label = item.Name == "LiveCorrectionFactorRate"? _Device.ResourceProvider.GetString("PWLLiveCorrectionFactor") :item.Label;
                    logVariableItem.Key = item.Name;
                    logVariableItem.Tag = item;
                    if (item.IsDefaultChecked)
                    {
                        logVariableItem.IsChecked = true;
                        _isDefaultItemChecked = true;
                    }
                    itemList.Add(logVariableItem);
                }
            }
            return itemList.OrderBy(ic =>ic.Label).ToList();
        }

        /// <summary>
        /// A null delimiter becomes a tab. A writer is built only when a file path is set and the
        /// sub-session has at least one log device; otherwise any existing writer is kept. IsAppend
        /// is passed to the writer. Column variables come from the first log device only.
        /// </summary>
        public void CreateFileWriter(string Delimiter)
        {
            if (Delimiter == null)
            {
                Delimiter = "\t";
            }
            if ((_FilePath != null) && (LogSubSession.LogDevices.Count > 0))
            {
                if (LogFileType == FileType.FileTypeCSV)
                {
                    _TextFileWriter = new CSVFileWriter(_FilePath,Delimiter, IsAppend); 

                }
                else if (LogFileType == FileType.FileTypeTXT)
                {
                    _TextFileWriter = new TXTFileWriter(_FilePath,Delimiter, IsAppend); 
                }

                _TextFileWriter.SetVariables(LogSubSession.LogDevices[0].LogVariables);
            }
        }
        
        /// <summary>
        /// Clears pending stop triggers, then stops the task; start triggers are left in place.
        /// Does nothing if no task is registered for the session.
        /// </summary>
        public void Stop()
        {
            log.Debug("Stoping the Log");
            var task = _manager.GetTask(LogSession.Id.ToString());
            if (task != null)
            {
                task.RemoveAllStopTriggers();
                task.Stop();
            }
        }

        public void Pause()
        {
            log.Debug("LogSession Pause");
            if (_manager != null)
            {
                var task = _manager.GetTask(LogSession.Id.ToString());
                if (task != null)
                {
                    task.Pause();
                }
            }
        }

        /// <summary>
        /// Save runs first, which marks the session saved and pushes the current writer, path and
        /// schedule to the task before it resumes.
        /// </summary>
        public void Resume()
        {
            log.Debug("LogSession Resume");
            Save();
            if (_manager != null)
            {
                var task = _manager.GetTask(LogSession.Id.ToString());
                if (task != null)
                {
                    task.Resume();
                }
            }
        }

        internal void Save()
        {
            
            _isSessionSaved = true;
            
            AddSessionToTaskManger();
        }

   
        /// <summary>
        /// A time at or before now is ignored, and existing start triggers stay. A future time
        /// replaces all start triggers with a single new one. For example, asking for 10:00 at
        /// 10:05 changes nothing.
        /// </summary>
        private void SetStartTime(DateTime startTime)
        {
            var task = _manager.GetTask(LogSession.Id.ToString());
            if (task != null)
            {
                
                    if (startTime > DateTime.Now)
                    {
                        task.RemoveAllStartTriggers();
                        LogSessionTimeTrigger t = new LogSessionTimeTrigger(START_TRIGGER + "_" + Guid.NewGuid().ToString(), startTime);
                        task.AddStartTrigger(t);
                    }
                
            }
        }

        /// <summary>
        /// Same rule as SetStartTime, applied to stop triggers.
        /// </summary>
        private void SetStopTime(DateTime stopTime)
        {                                
            var task = _manager.GetTask(LogSession.Id.ToString());
            if (task != null)
            {
                if (stopTime > DateTime.Now)
                {                   
                    task.RemoveAllStopTriggers();
                    LogSessionTimeTrigger t = new LogSessionTimeTrigger(STOP_TRIGGER + "-" + Guid.NewGuid().ToString(), stopTime);
                    task.AddStopTrigger(t);
                }
            }
        }

        /// <summary>
        /// Clears both kinds of trigger, but the task stays registered in the manager.
        /// </summary>
        internal void RemoveTask()
        {
            var task = _manager.GetTask(LogSession.Id.ToString());
            if (task != null)
            {
                task.RemoveAllStopTriggers();
                task.RemoveAllStartTriggers();
            }
        }
        internal void SetStartTrigger(DateTime startTime)
        {
          SetStartTime(startTime);

        }
        
        internal void SetStopTrigger(DateTime endTime)
        {                        
          SetStopTime(endTime);


        }

        /// <summary>
        /// Copies the control's current error status onto the task, if one is registered.
        /// </summary>
        internal void SetLogErrorStatus()
        {
            var task = _manager.GetTask(LogSession.Id.ToString());
            if (task != null)
            {
                task.LogErrorStatus = _UserControl.GetLogErrorStatus();
            }
            
        }

        internal void RemoveStopTrigger()
        {
            var task = _manager.GetTask(LogSession.Id.ToString());
            if (task != null)
            {
                task.RemoveAllStopTriggers();
            }
        }

        internal void RemoveStartTrigger()
        {
            var task = _manager.GetTask(LogSession.Id.ToString());
            if (task != null)
            {
                task.RemoveAllStartTriggers();
            }
        }
    
        /// <summary>
        /// If no task is registered for the session, the note is silently dropped.
        /// </summary>
        public void AddLogNote(string logNote)
        {
            var task = _manager.GetTask(LogSession.Id.ToString());
            if (task != null)
            {
                task.AddLogNote(logNote);
            }
        }

        /// <summary>
        /// Clearing the field makes a second call do nothing. Until CreateFileWriter runs again,
        /// the next AddSessionToTaskManger hands the task a null writer.
        /// </summary>
        public void CloseWriter()
        {
            if (_TextFileWriter != null)
            {
                _TextFileWriter.Close();
                _TextFileWriter = null;
            }
        }

        /// <summary>
        /// The control is updated before the flags. If it throws, the exception is logged and not
        /// rethrown, and the flags for that status are not changed. Status codes other than the
        /// three handled leave both flags as they were.
        /// </summary>
        public void UpdateStatus(LogSessionStatusCode status)
        {
            try
            {
                    _UserControl.UpdateSessionStatus(status);
                if (status == LogSessionStatusCode.SESSION_STOPPED)
                {
                    _isInProgress = false;
                    // A stopped session counts as unsaved again, so Save or Resume must run before
                    // the next use.
                    _isSessionSaved = false;
                   
                }
                else if (status == LogSessionStatusCode.SESSION_STARTED)
                {
                    _isInProgress = true;
                }
                else if (status == LogSessionStatusCode.SESSION_PAUSED)
                {
                    _isInProgress = false;
                }
            }
            catch (Exception ex)
            {
                log.Error("LogSessionViewModel :: UpdateStatus : Exception caught", ex);
            }
        }
        /// <summary>
        /// Counts the non-empty data callbacks. Its value is passed to the control before the
        /// increment, so the first batch is numbered 0. It is never reset.
        /// </summary>
        private int noOfUpdate;

        /// <summary>
        /// Undoes the subscriptions made by Initialize.
        /// </summary>
        public void Close()
        {
            _Device.ZeroVerificationSettings.PropertyChanged -= ZeroVerificationSettings_PropertyChanged;
            _Device.IsFileTransferOperation.PropertyChanged -= IsFileTransferOperation_PropertyChanged;
        }
     
        /// <summary>
        /// An empty collection is neither forwarded nor counted.
        /// </summary>
        public void LogDeviceDataCallback(LogVariableCollection logVariableCollection)
        {
            if (logVariableCollection.Count > 0)
            {
              _UserControl.UpdateReadData(logVariableCollection, noOfUpdate);
              noOfUpdate++;
            }
        }
        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// If the calling thread has a synchronization context, the event is raised through it;
        /// otherwise it is marshalled through UIThreadContext.UIContext. Send blocks until the
        /// handlers finish. Exceptions from handlers are logged and swallowed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                try
                {
                    if (System.Threading.SynchronizationContext.Current != null)
                    {
                        System.Threading.SynchronizationContext.Current.Send(state => PropertyChanged(this, new PropertyChangedEventArgs(propertyName)), null);
                    }
                    else if (PropertyChanged != null)
                    {
                        UIThreadContext.UIContext.Send(state => PropertyChanged(this, new PropertyChangedEventArgs(propertyName)), null);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }
        }

        #endregion
        /// <summary>
        /// Record count and elapsed time are set before the file is touched. A null path or a
        /// missing file makes FileInfo or Length throw; that is logged, and the size is left
        /// unchanged. The size is shown in kilobytes with two decimals: 1536 bytes / 1024 = 1.5,
        /// shown as "1.50".
        /// </summary>
        public void UpdateLogStatus(string recordCount,string ellapseTime )
        {
            try
            {
                RecordCount = recordCount;
                EllapsedTime = ellapseTime;
                FileInfo fi = new FileInfo(_FilePath);
                double value = (double)(fi.Length / 1024f);
                FileSize = value.ToString("0.00");
            }
            catch (Exception ex)
            {
                log.Error("Error while updating the log status", ex);
            }
        }
    }

    /// <summary>
    /// A tree node with a three-state check box. Checking a node pushes the value down to all its
    /// children and recomputes every ancestor's state.
    /// </summary>
    public class LogVariableViewModel : INotifyPropertyChanged
    {
        public List<LogVariableViewModel> Children { get; set; }

        /// <summary>
        /// null means the children are mixed: some checked, some not.
        /// </summary>
        bool? _isChecked = false;
        bool? _isEnabled = true;

        public bool? IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        string _Label =string.Empty;
        public bool IsInitiallySelected
        {
            get; private set;
        }

        public string Key
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        public string Label
        {
            get
            {
                return _Label;
            }
            set
            {
                _Label = value;
                OnPropertyChanged("Label");
            }
        }
        public LogVariableViewModel Parent
        {
            get;
            set;
        }
        public object Tag
        {
            get;
            set;
        }

        public LogVariableViewModel(string name)
        {
            Name = name;
            Children = new List<LogVariableViewModel>();
        }

        /// <summary>
        /// Sets Parent on every descendant, recursively. Upward propagation works only after this
        /// has run on a complete Children list.
        /// </summary>
        public void Initialize()
        {
            foreach (LogVariableViewModel child in Children)
            {
                child.Parent = this;
                child.Initialize();

            }
        }

        #region IsChecked
        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                SetIsChecked(value, true, true);
            }
        }

        /// <summary>
        /// An unchanged value returns at once, which also ends the recursion in both directions. A
        /// null value is never pushed down. Children are updated with updateParent false, so each
        /// child does not recompute this node; this node's parent is asked once, after all children
        /// are set. For example, checking a group whose children A and B are unchecked sets A and B
        /// to true, then verifies the group's parent.
        /// </summary>
        void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == _isChecked)
                return;

            _isChecked = value;

            if (updateChildren && _isChecked.HasValue)
            {
                Children.ForEach(c => c.SetIsChecked(_isChecked, true, false));
            }

            if (updateParent && Parent != null)
            {
                Parent.VerifyCheckState();
            }

            this.OnPropertyChanged("IsChecked");

        }

        /// <summary>
        /// Takes the common value of all children, or null as soon as two differ. For example, A
        /// true and B false gives null. A node with no children gets null. The result is set
        /// without touching children, and the check continues upward.
        /// </summary>
        void VerifyCheckState()
        {
            bool? state = null;
            for (int i = 0; i < Children.Count; ++i)
            {
                bool? current = Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            SetIsChecked(state, false, true);
        }

        #endregion

        void OnPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
