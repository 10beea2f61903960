/*
 * Keeps the guided connection screen's state as bindable properties and runs two background jobs:
 * a device poll through a DeviceFinder and a device connection through a DeviceConnector.
 * PollDevice and ConnectDevice each build a new worker from the container, attach progress and
 * completion handlers, and store the worker in a field. Progress events copy progress, status and
 * remaining time into properties. The completion handler then clears the in-progress flag, shows a
 * not-found message when needed, detaches its handlers and drops the worker. StopPoll only flags
 * the finder, so cleanup still waits for its completion event, while StopConnection detaches and
 * drops the connector at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Text;
using System.Windows;
using Connection.ConnectionViews.ConnectionModels;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Unity;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Client.Connection;
using ProLink.Infrastructure;
using ProLink.Infrastructure.Events;
using ProLink.MessageBox;

namespace Connection
{
    /// <summary>
    /// Holds the connection and polling state for binding. Each setter raises PropertyChanged under
    /// the exact property name, so a rename must update that string too.
    /// </summary>
    public class GuidedConnectionModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The logger is keyed to DeviceConnectionModel, not to this class.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(DeviceConnectionModel));

        /// <summary>
        /// Filled from the OPCUAServiceUrl app setting in the constructor. ConnectDevice and
        /// PollDevice each read that setting again into a local of the same name, which hides this
        /// field inside those two methods.
        /// </summary>
        protected string _ServerUrl;
        /// <summary>
        /// Kept after construction because a new DeviceConnector or DeviceFinder is built from it
        /// on every connect or poll call.
        /// </summary>
        protected IUnityContainer _Container;
        protected IEventAggregator _EventAggregator;
        /// <summary>
        /// Supplies the localized not-found message and the time-unit words used by the completion
        /// handlers and by GetFormatedTimeRemaining.
        /// </summary>
        protected IResourceProvider _ResourceProvider;
        protected ILicenseService _LicenseService;
        protected IConnectionService _ConnectionService;

        /// <summary>
        /// Read only in connection_ConnectionCompleted, and only after a device has connected; it
        /// may stay null.
        /// </summary>
        public Connection.View.IGuidedConnection MainView
        {
            get;
            set;
        }

        private bool _IsConverterConnected;
        /// <summary>
        /// This setter does not re-evaluate NextEnabled; only the IsPortConnected setter does. If
        /// the converter flag is set after the port flag, Next keeps its old state until
        /// IsPortConnected is assigned again.
        /// </summary>
        public bool IsConverterConnected
        {
            get { return _IsConverterConnected; }
            set
            {
                // The setters do not compare the old and new values, so assigning the same value
                // still raises PropertyChanged.
                this._IsConverterConnected = value;
                OnPropertyChanged("IsConverterConnected");

                OnConverterConnected(_IsConverterConnected);
            }
        }

        private bool _backEnabled;
        public bool BackEnabled
        {
            get { return _backEnabled; }
            set
            {
                this._backEnabled = value;
                OnPropertyChanged("BackEnabled");
            }
        }

        private bool _nextEnabled;
        /// <summary>
        /// OnPortConnected also writes NextEnabled, so a value set from outside is overwritten the
        /// next time IsPortConnected is assigned.
        /// </summary>
        public bool NextEnabled
        {
            get { return _nextEnabled; }
            set
            {
                this._nextEnabled = value;
                OnPropertyChanged("NextEnabled");
            }
        }

        private bool _IsInNextpage = false;
        public bool IsInNextpage
        {
            get { return _IsInNextpage; }
            set
            {
                this._IsInNextpage = value;
                OnPropertyChanged("IsInNextpage");
            }
        }

        /// <summary>
        /// Starts at index 2 of the protocol selection.
        /// </summary>
        private int _ProtocolSelectedIndex = 2;
        public int ProtocolSelectedIndex
        {
            get { return _ProtocolSelectedIndex; }
            set
            {
                this._ProtocolSelectedIndex = value;
                OnPropertyChanged("ProtocolSelectedIndex");
            }
        }

        private bool _IsPortConnected;
        public bool IsPortConnected
        {
            get { return _IsPortConnected; }
            set
            {
                this._IsPortConnected = value;
                OnPropertyChanged("IsPortConnected");
                // Runs after the new value is stored, so the check reads this value. Example: with
                // the converter connected, setting the port to true enables Next, and setting it
                // to false disables Next again.
                OnPortConnected(_IsPortConnected);
            }
        }

        private void OnConverterConnected(bool _isConverterConnected)
        {
        }

        /// <summary>
        /// Next is enabled only while both the converter and the port report connected. The
        /// argument is ignored; the current property values are read instead.
        /// </summary>
        private void OnPortConnected(bool _isPortConnected)
        {
            if (this.IsConverterConnected && this.IsPortConnected)
            {
                this.NextEnabled = true;
            }
            else
            {
                this.NextEnabled = false;
            }
        }

        private string _TransmitterClass = string.Empty;
        public string TransmitterClass
        {
            get { return _TransmitterClass; }
            set
            {
                this._TransmitterClass = value;
                OnPropertyChanged("TransmitterClass");
            }
        }

        private string _Converter = string.Empty;
        public string Converter
        {
            get { return _Converter; }
            set
            {
                this._Converter = value;
                OnPropertyChanged("Converter");
            }
        }

        private string _Port = string.Empty;
        public string Port
        {
            get { return _Port; }
            set
            {
                this._Port = value;
                OnPropertyChanged("Port");
            }
        }

        private string _ConverterCategory = string.Empty;
        public string ConverterCategory
        {
            get { return _ConverterCategory; }
            set
            {
                this._ConverterCategory = value;
                OnPropertyChanged("ConverterCategory");
            }
        }

        /// <summary>
        /// Set only when a poll progress event carries a time. Neither PollDevice nor PollCompleted
        /// resets it, so the last text stays after a poll ends.
        /// </summary>
        private string _PollTimeRemaining;
        public string PollTimeRemaining
        {
            get { return _PollTimeRemaining; }
            set
            {
                this._PollTimeRemaining = value;
                OnPropertyChanged("PollTimeRemaining");
            }
        }

        private string _ConnectionTimeRemaining;
        public string ConnectionTimeRemaining
        {
            get { return _ConnectionTimeRemaining; }
            set
            {
                this._ConnectionTimeRemaining = value;
                OnPropertyChanged("ConnectionTimeRemaining");
            }
        }
        

        private string _AvailableConverter = string.Empty;
        public string AvailableConverter
        {
            get { return _AvailableConverter; }
            set
            {
                this._AvailableConverter = value;
                OnPropertyChanged("AvailableConverter");
            }
        }

        private string _CurrentSelectedConverter = string.Empty;
        public string CurrentSelectedConverter
        {
            get { return _CurrentSelectedConverter; }
            set
            {
                this._CurrentSelectedConverter = value;
                OnPropertyChanged("CurrentSelectedConverter");
            }
        }

        private bool _IsConnectionInProgress;
        public bool IsConnectionInProgress
        {
            get
            {
                return _IsConnectionInProgress;
            }
            set
            {
                this._IsConnectionInProgress = value;
                OnPropertyChanged("IsConnectionInProgress");
            }
        }

        /// <summary>
        /// Cleared to an empty string when a poll starts and when it completes. In between, each
        /// progress event overwrites it with the event's current device.
        /// </summary>
        private string _CurrentPollDevice;
        public string CurrentPollDevice
        {
            get
            {
                return _CurrentPollDevice;
            }
            set
            {
                this._CurrentPollDevice = value;
                OnPropertyChanged("CurrentPollDevice");
            }
        }

        private bool _IsPollInProgress;
        public bool IsPollInProgress
        {
            get
            {
                return _IsPollInProgress;
            }
            set
            {
                this._IsPollInProgress = value;
                OnPropertyChanged("IsPollInProgress");
            }
        }

        private string _ConnectionStatus;
        public string ConnectionStatus
        {
            get
            {
                return _ConnectionStatus;
            }
            set
            {
                this._ConnectionStatus = value;
                OnPropertyChanged("ConnectionStatus");
            }
        }

        /// <summary>
        /// Copied unchanged from each progress event's Progress value, with no range check here.
        /// PollDevice resets it to 0, and it keeps its last value after completion.
        /// </summary>
        private int _PollProgress;
        public int PollProgress
        {
            get
            {
                return _PollProgress;
            }
            set
            {
                this._PollProgress = value;
                OnPropertyChanged("PollProgress");
            }
        }

        private int _ConnectionProgress;
        public int ConnectionProgress
        {
            get
            {
                return _ConnectionProgress;
            }
            set
            {
                this._ConnectionProgress = value;
                OnPropertyChanged("ConnectionProgress");
            }
        }

        private string _PollingRangeNote;
        public string PollingRangeNote
        {
            get
            {
                return _PollingRangeNote;
            }
            set
            {
                this._PollingRangeNote = value;
                OnPropertyChanged("PollingRangeNote");
            }
        }

        private bool _IsCheckEnabled;
        /// <summary>
        /// Turned on only by a progress event that carries a non-empty device list. It is turned
        /// off by StopPoll, or by completion, when no devices are known.
        /// </summary>
        public bool IsCheckEnabled
        {
            get
            {
                return _IsCheckEnabled;
            }
            set
            {
                this._IsCheckEnabled = value;
                OnPropertyChanged("IsCheckEnabled");
            }
        }

        private bool _DeviceConnected;
        /// <summary>
        /// Set to true only in connection_ConnectionCompleted; nothing in this class sets it back
        /// to false, so a later failed attempt leaves it true.
        /// </summary>
        public bool DeviceConnected
        {
            get { return _DeviceConnected; }
            set
            {
                this._DeviceConnected = value;
                OnPropertyChanged("DeviceConnected");
                OnDeviceConnected(_DeviceConnected);
            }
        }

        private void OnDeviceConnected(bool _DeviceConnected)
        {

        }

        /// <summary>
        /// The setter is protected and this class never assigns the property, so it stays null
        /// unless a derived class sets it.
        /// </summary>
        public SelectionModelCollection ConnectionTypeCollection
        {
            get;
            protected set;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region properties

        private string _filePath = string.Empty;
        /// <summary>
        /// Holds a connector only between ConnectDevice and either its completion event or
        /// StopConnection. Both of those detach the handlers and set the field back to null.
        /// </summary>
        private DeviceConnector _DeviceConnector;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Resolves its services from the container, so IEventAggregator, IResourceProvider,
        /// ILicenseService and IConnectionService must already be registered.
        /// </summary>
        public GuidedConnectionModel(IUnityContainer unityContainer)
        {
            this._Container = unityContainer;
            this._EventAggregator = _Container.Resolve<IEventAggregator>();
            this._ResourceProvider = _Container.Resolve<IResourceProvider>();
            this._LicenseService = _Container.Resolve<ILicenseService>();
            this._ConnectionService = _Container.Resolve<IConnectionService>();
            // AppSettings returns null for a missing key, and that null would be the URL passed on
            // to the connector and finder.
            this._ServerUrl = System.Configuration.ConfigurationSettings.AppSettings["OPCUAServiceUrl"];

            // Subscribe for device disconnected event
            DeviceDisconnectedEvent lost = this._EventAggregator.GetEvent<DeviceDisconnectedEvent>();
            if (lost != null)
            {
                // Handled on the UI thread. The final true keeps a strong reference, so this model
                // stays subscribed until it unsubscribes itself.
                lost.Subscribe(OnDeviceDisconnected, ThreadOption.UIThread, true);
            }

            // Both flags go through their setters, but nothing can be subscribed while the
            // constructor is still running, so no listener sees these two events.
            IsPollInProgress = false;
            IsConnectionInProgress = false;
        }

        public void OnDeviceDisconnected(ClientNDDADevice device)
        {

        }

        /// <summary>
        /// Called by ConnectDevice before the connector is created. An override therefore runs each
        /// time a connection starts, not when it succeeds.
        /// </summary>
        public virtual void SaveSettings()
        {

        }

        public virtual void LoadSettings()
        {

        }

        /// <summary>
        /// Asks the running connector to stop, detaches its handlers and drops it.
        /// </summary>
        public void StopConnection()
        {
            if (this._DeviceConnector != null)
            {
                this._DeviceConnector.StopDeviceConnection();
                this._DeviceConnector.ConnectionInProgress -= new DeviceConnectionDelegate(connection_ConnectionInProgress);
                this._DeviceConnector.ConnectionCompleted -= new DeviceConnectionDelegate(connection_ConnectionCompleted);
                // Cleared here as well because the handlers have just been detached. No completion
                // event from this connector can reach this model afterwards to clear the flag.
                this.IsConnectionInProgress = false;
                this._DeviceConnector = null;
            }
        }

        /// <summary>
        /// A null or empty list returns at once, leaving progress and state untouched. Settings are
        /// saved before the connector starts.
        /// </summary>
        public void ConnectDevice(List<string> connectionString)
        {
            if (connectionString == null)
            {
                return;
            }
            if (connectionString.Count == 0)
            {
                return;
            }

            this.ConnectionProgress = 0;
            this.SaveSettings();
            this.IsConnectionInProgress = true;
           string _ServerUrl = System.Configuration.ConfigurationSettings.AppSettings["OPCUAServiceUrl"];
            // The field is overwritten without stopping or detaching any earlier connector. Call
            // StopConnection before starting another connection so that only one connector reports
            // into this model.
            this._DeviceConnector = new DeviceConnector(_Container);
            this._DeviceConnector.ConnectionInProgress += new DeviceConnectionDelegate(connection_ConnectionInProgress);
            this._DeviceConnector.ConnectionCompleted += new DeviceConnectionDelegate(connection_ConnectionCompleted);
            this._DeviceConnector.ConnectDevice(_ServerUrl, connectionString, false);
        }
        /// <summary>
        /// Holds the finder for the running poll. StopPoll only flags it, so the field stays set
        /// until that finder's completion handler detaches and clears it.
        /// </summary>
        private DeviceFinder _DeviceFinder;
        /// <summary>
        /// Resets progress and the current device before starting, so the UI does not show numbers
        /// left over from the last poll.
        /// </summary>
        public void PollDevice(string connectionString)
        {
            // PolledDevices is not cleared here. Devices from an earlier poll stay listed until a
            // progress or completion event brings a new list.
            this.PollProgress = 0;
            this.IsPollInProgress = true;
            this.CurrentPollDevice = "";
            string _ServerUrl = System.Configuration.ConfigurationSettings.AppSettings["OPCUAServiceUrl"];
            // A previous finder is stopped and its handlers detached before a new finder replaces it.
            if (this._DeviceFinder != null)
            {
                // The old finder is only flagged to stop. Its handlers are detached next, so its
                // late completion event cannot clear the new finder or end the new poll's progress
                // state.
                this._DeviceFinder.IsStopPolling = true;
                this._DeviceFinder.DevicePollInProgress -= new DevicePollDelegate(_ConnectionService_PollInProgress);
                this._DeviceFinder.DevicePollCompleted -= new DevicePollDelegate(_ConnectionService_PollCompleted);
            }
            this._DeviceFinder = new DeviceFinder(_Container);
            this._DeviceFinder.DevicePollInProgress += new DevicePollDelegate(_ConnectionService_PollInProgress);
            this._DeviceFinder.DevicePollCompleted += new DevicePollDelegate(_ConnectionService_PollCompleted);
            this._DeviceFinder.PollDevice(_ServerUrl,connectionString);
        }

        /// <summary>
        /// Only sets a stop flag; the finder still raises PollCompleted, which does the cleanup. If
        /// nothing has been found yet, the select-all check is turned off.
        /// </summary>
        public void StopPoll()
        {
            if (this._DeviceFinder != null)
            {
                _DeviceFinder.IsStopPolling = true;
            }
            // If no list has ever been received, PolledDevices is null and IsCheckEnabled keeps
            // its current value.
            if (PolledDevices != null)
            {
                if (PolledDevices.Count == 0)
                {
                    IsCheckEnabled = false;
                }
            }
        }

        /// <summary>
        /// A completion with no device list keeps the previous PolledDevices; if no list was ever
        /// set, no device is reported as found.
        /// </summary>
        private void _ConnectionService_PollCompleted(object sender, DevicePollEventArgs args)
        {
            // Only the in-progress flag and the current device are reset; PollProgress and
            // PollTimeRemaining keep their last values.
            this.IsPollInProgress = false;
            this.CurrentPollDevice = "";

            if (args != null && args.DeviceList != null)
            {
                this.PolledDevices = args.DeviceList;
            }
            if (this.PolledDevices == null || this.PolledDevices.Count == 0)
            {
                IsCheckEnabled = false;
                // Both a poll that was stopped early and a poll that ran to the end with nothing
                // found reach this message.
                ProlinkMessageBox.Show(_ResourceProvider.GetString("DeviceNotFound_Message"), "", MessageBoxButtons.Ok,
                            System.Windows.MessageBoxImage.Asterisk);
            }
            // Handlers are detached and the finder is dropped, so a later poll starts with a new
            // finder and one set of handlers.
            if (this._DeviceFinder != null)
            {
                this._DeviceFinder.DevicePollCompleted -= new DevicePollDelegate(_ConnectionService_PollCompleted);
                this._DeviceFinder.DevicePollInProgress -= new DevicePollDelegate(_ConnectionService_PollInProgress);
                this._DeviceFinder = null;
            }

        }

        /// <summary>
        /// DeviceList.Count is read only when DeviceList is set.
        /// IsPollInProgress is set true again on every progress event.
        /// </summary>
        private void _ConnectionService_PollInProgress(object sender, DevicePollEventArgs args)
        {
            if (args != null)
            {
                // Each event overwrites both values, so an event with a null CurrentPollDevice
                // clears the device shown.
                this.PollProgress = args.Progress;
                this.CurrentPollDevice = args.CurrentPollDevice;
                if (args.DeviceList != null)
                {
                    this.PolledDevices = args.DeviceList;
                }
                // An empty list still replaces PolledDevices but does not turn IsCheckEnabled off;
                // only StopPoll and PollCompleted do that.
                if (args.DeviceList != null && args.DeviceList.Count > 0)
                {
                    IsCheckEnabled = true;
                }
                // TimeRemaining is nullable. When it is null, the previously formatted text stays
                // on screen.
                if (args.TimeRemaining != null)
                {
                    this.PollTimeRemaining = GetFormatedTimeRemaining(args.TimeRemaining.Value);
                }
            }
            this.IsPollInProgress = true;
        }

        private DeviceIdentifierList _PolledDevices;
        /// <summary>
        /// Each list from the finder replaces the whole value rather than being merged into it. The
        /// change event lets bindings reread the list.
        /// </summary>
        public DeviceIdentifierList PolledDevices
        {
            get { return _PolledDevices; }
            set
            {
                _PolledDevices = value;
                OnPropertyChanged("PolledDevices");
            }
        }

        /// <summary>
        /// Example: 125000 ms gives Minutes 2 and Seconds 5, passed to the "RemainingTime" format.
        /// 120000 ms gives "2 minutes", 45000 ms gives "45 seconds", and under 1000 ms gives an
        /// empty string. Whole hours are dropped, so 3660000 ms shows as "1 minutes".
        /// </summary>
        public string GetFormatedTimeRemaining(int milliSeconds)
        {
            // Only the Minutes and Seconds components are used, so fractions drop off: 59999 ms
            // shows as 59 seconds. A negative value such as -5000 ms gives Seconds -5, which falls
            // through to the empty string.
            TimeSpan t = TimeSpan.FromMilliseconds(milliSeconds);
            string strTime = string.Empty;

            if (t.Minutes > 0)
            {
                if (t.Seconds > 0)
                {
                    // The resource is a format string that takes minutes as argument 0 and seconds
                    // as argument 1. A placeholder index above 1 would make String.Format throw a
                    // FormatException.
                    string toconvert = _ResourceProvider.GetString("RemainingTime");
                    strTime = String.Format(toconvert, t.Minutes, t.Seconds);
                }
                else
                {
                    strTime = t.Minutes + " " + _ResourceProvider.GetString("minutes");
                }
            }
            else if (t.Seconds > 0)
            {
                // No singular form is chosen, so 1500 ms shows as "1" followed by the "seconds"
                // resource.
                strTime = t.Seconds + " " + _ResourceProvider.GetString("seconds");
            }
            else
            {
                strTime = "";
            }
            return strTime;
        }

        void connection_ConnectionInProgress(object sender, DeviceConnectionEventArgs args)
        {
            // Set before args is checked, so even an event with null args marks the connection as
            // running.
            IsConnectionInProgress = true;
            if (args != null)
            {
                ConnectionProgress = args.Progress;
                ConnectionStatus = args.Status;
                // When an event carries no time, ConnectionTimeRemaining keeps its last text, and
                // nothing resets it when the connection finishes.
                if (args.TimeRemaining != null)
                {
                    ConnectionTimeRemaining = GetFormatedTimeRemaining(args.TimeRemaining.Value);
                }
            }
        }

        /// <summary>
        /// The not-found message appears only when the attempt was neither cancelled nor connected.
        /// </summary>
        void connection_ConnectionCompleted(object sender, DeviceConnectionEventArgs args)
        {
            // Cleared first on every completion, whether the device connected, the attempt failed
            // or it was cancelled.
            this.IsConnectionInProgress = false;

            if (args != null && args.IsConnectionCancelled == false && args.IsDeviceConnected == false)
            {
                ProlinkMessageBox.Show(_ResourceProvider.GetString("DeviceNotFound_Message"), "", MessageBoxButtons.Ok,
                            System.Windows.MessageBoxImage.Asterisk);
            }
            // After this, StopConnection does nothing because the field is null. A later
            // ConnectDevice starts with a fresh connector and one set of handlers.
            if (this._DeviceConnector != null)
            {
                this._DeviceConnector.ConnectionInProgress -= new DeviceConnectionDelegate(connection_ConnectionInProgress);
                this._DeviceConnector.ConnectionCompleted -= new DeviceConnectionDelegate(connection_ConnectionCompleted);
                this._DeviceConnector = null;
            }

            // args is read without a null check here, unlike the check above.
            if (args.IsDeviceConnected)
            {
                // Success is recorded before the view is told, so NotifyConnectionEstablished
                // always receives true here.
                this.DeviceConnected = true;
                // The view is told only on success, and only if a MainView has been set.
                if (this.MainView != null)
                {
                    this.MainView.NotifyConnectionEstablished(DeviceConnected);
                }
            }
        }
    }
}
