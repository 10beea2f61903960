/*
 * Bindable WPF model that starts device connections and device polls and mirrors their progress,
 * status, remaining time and found devices in properties that raise PropertyChanged.
 * ConnectDevices builds a DeviceConnector and PollDevice builds a DeviceFinder; each attaches this
 * model's progress and completion handlers, then starts the worker with the OPCUAServiceUrl app
 * setting read at that moment. The handlers copy event data into properties, and the completion
 * handlers detach themselves and drop the worker reference. The model holds at most one connector
 * and one finder: starting a new one stops or flags the previous one first.
 */
using log4net;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Unity;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Client.Connection;
using ProLink.Infrastructure;
using ProLink.Infrastructure.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using Medias = System.Windows.Media;
using System.Windows;
using System.Net.Sockets;
using System.Text;
using ProLink.MessageBox;


namespace Connection.ConnectionViews.ConnectionModels
{
    /// <summary>
    /// Derived classes can override SaveSettings and LoadSettings; ConnectDevices calls
    /// SaveSettings before every connection attempt.
    /// </summary>
    public class DeviceConnectionModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Services are resolved once in the constructor and kept in protected fields so derived
        /// models can use them.
        /// </summary>
        protected string _ServerUrl;
        protected IUnityContainer _Container;
        protected IEventAggregator _EventAggregator;
        protected IResourceProvider _ResourceProvider;        
        protected ILicenseService _LicenseService;
        protected IConnectionService _ConnectionService;        


        /// <summary>
        /// Each setter below raises PropertyChanged on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        private string _PollTimeRemaining;
        /// <summary>
        /// Holds the text built by GetFormatedTimeRemaining for the running poll, or an empty
        /// string when no time is left.
        /// </summary>
        public string PollTimeRemaining
        {
            get { return _PollTimeRemaining; }
            set { _PollTimeRemaining = value; OnPropertyChanged("PollTimeRemaining"); }
        }

        private string _ConnectionTimeRemaining;
        public string ConnectionTimeRemaining
        {
            get { return _ConnectionTimeRemaining; }
            set { _ConnectionTimeRemaining = value; OnPropertyChanged("ConnectionTimeRemaining"); }
        }

        private bool _IsConnectionInProgress;
        public bool IsConnectionInProgress
        {
            get
            { return _IsConnectionInProgress; }
            set { _IsConnectionInProgress = value; OnPropertyChanged("IsConnectionInProgress"); }
        }

        private string _CurrentPollDevice;
        public string CurrentPollDevice
        {
            get
            { return _CurrentPollDevice; }
            set { _CurrentPollDevice = value; OnPropertyChanged("CurrentPollDevice"); }
        }

        private bool _IsPollInProgress;
        public bool IsPollInProgress
        {
            get
            { return _IsPollInProgress; }
            set { _IsPollInProgress = value; OnPropertyChanged("IsPollInProgress"); }
        }

        private string _ConnectionStatus;
        public string ConnectionStatus
        {
            get
            { return _ConnectionStatus; }
            set { _ConnectionStatus = value; OnPropertyChanged("ConnectionStatus"); }
        }

        private int _PollProgress;
        public int PollProgress
        {
            get
            { return _PollProgress; }
            set { _PollProgress = value; OnPropertyChanged("PollProgress"); }
        }

        private int _ConnectionProgress;
        public int ConnectionProgress
        {
            get
            { return _ConnectionProgress; }
            set { _ConnectionProgress = value; OnPropertyChanged("ConnectionProgress"); }
        }

        private string _PollingRangeNote;
        public string PollingRangeNote
        {
            get { return _PollingRangeNote; }
            set { _PollingRangeNote = value; OnPropertyChanged("PollingRangeNote"); }
        }

        /// <summary>
        /// Set true when a poll progress event reports at least one device, and false when a poll
        /// ends or is stopped with no devices.
        /// </summary>
        private bool _IsCheckEnabled;
        public bool IsCheckEnabled
        {
            get { return _IsCheckEnabled; }
            set { _IsCheckEnabled = value; OnPropertyChanged("IsCheckEnabled"); }
        }

        public SelectionModelCollection ConnectionTypeCollection { get; protected set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public DeviceConnectionModel(IUnityContainer unityContainer)
        {
            this._Container = unityContainer;
            // Unity resolves every service here, so all of them must be registered before the
            // model is constructed.
            this._EventAggregator = _Container.Resolve<IEventAggregator>();
            _ResourceProvider = _Container.Resolve<IResourceProvider>();
            _LicenseService = _Container.Resolve<ILicenseService>();
            _ConnectionService = _Container.Resolve<IConnectionService>();
           _ServerUrl = System.Configuration.ConfigurationSettings.AppSettings["OPCUAServiceUrl"];
            
            var deviceDisconnectedEvent = _EventAggregator.GetEvent<DeviceDisconnectedEvent>();
            if (deviceDisconnectedEvent != null)
                deviceDisconnectedEvent.Subscribe(OnDeviceDisconnected, ThreadOption.UIThread, true);
            this.IsPollInProgress = false;
            this.IsConnectionInProgress = false;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the notification is simply skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void OnDeviceDisconnected(ClientNDDADevice device)
        {
        }



        public void ConnectDevice(NamedProperties connectionProperties)
        {
            // The property set is turned into a connection string through its ToString result.
            ConnectDevice(connectionProperties.ToString());
        }

        public void ConnectDevice(string connectionString)
        {
            // A single device goes through the same list path as several devices.
            ConnectDevices(new List<string> { connectionString });
        }

        public virtual void SaveSettings()
        {
        }

        public virtual void LoadSettings()
        {
        }

        /// <summary>
        /// Does nothing when no connector is running; otherwise detaches both handlers so a stopped
        /// connector can no longer update this model.
        /// </summary>
        public void StopConnection()
        {
            if(this._DeviceConnector != null)
            {
                this._DeviceConnector.StopDeviceConnection();
                this._DeviceConnector.ConnectionInProgress -= this.connection_ConnectionInProgress;
                this._DeviceConnector.ConnectionCompleted -= this.connection_ConnectionCompleted;
                this.IsConnectionInProgress = false;
                this._DeviceConnector = null;
            }
        }
        private static readonly ILog log = LogManager.GetLogger(typeof(DeviceConnectionModel));
        public void ConnectDevices(List<string> connectionStrings)
        {
            // A null or empty list returns before any state changes, so progress and the
            // in-progress flag keep their previous values.
            if (connectionStrings == null)
                return;

            if (connectionStrings.Count == 0)
                return;

            this.ConnectionProgress = 0;
            this.SaveSettings();
            this.IsConnectionInProgress = true;

            string serverUrl = System.Configuration.ConfigurationSettings.AppSettings["OPCUAServiceUrl"];
            // The previous connector is stopped and detached so only one connector reports into
            // the progress properties.
            if (this._DeviceConnector != null)
                this.StopConnection();

            this._DeviceConnector = new DeviceConnector(this._Container);
            // These handlers are detached again in connection_ConnectionCompleted or StopConnection.
            this._DeviceConnector.ConnectionInProgress += connection_ConnectionInProgress;
            this._DeviceConnector.ConnectionCompleted += connection_ConnectionCompleted;
            this._DeviceConnector.ConnectDevice(serverUrl, connectionStrings, false);
        }
        /// <summary>
        /// To find any device using device finder
        /// </summary>
        public void PollDevice(string connectionString)
        {
            this.PollProgress = 0;
            this.IsPollInProgress = true;
            this.CurrentPollDevice = "";

            string serverUrl = System.Configuration.ConfigurationSettings.AppSettings["OPCUAServiceUrl"];
            // A previous finder is stopped and its handlers detached before a new finder replaces it.
            if (this._DeviceFinder != null)
            {
                // The old finder is only flagged to stop and not waited for; detaching its
                // handlers keeps its late events away from the new poll's state.
                this._DeviceFinder.IsStopPolling = true;
                this._DeviceFinder.DevicePollInProgress -= _ConnectionService_PollInProgress;
                this._DeviceFinder.DevicePollCompleted -= _ConnectionService_PollCompleted;
            }
            this._DeviceFinder = new DeviceFinder(this._Container);

            this._DeviceFinder.DevicePollInProgress += _ConnectionService_PollInProgress;
            this._DeviceFinder.DevicePollCompleted += _ConnectionService_PollCompleted;
            this._DeviceFinder.PollDevice(serverUrl, connectionString);
        }
        /// <summary>
        /// To Stop FindDevice Polling      
        /// </summary>

        public void StopPoll()
        {
            // Only the stop flag is set here; the handlers stay attached, so a completion event
            // the finder raises still clears the poll state and detaches them.
            if (this._DeviceFinder != null)
                this._DeviceFinder.IsStopPolling = true;

            if (this.PolledDevices == null || this.PolledDevices.Count == 0)
                this.IsCheckEnabled = false;
        }

        private DeviceConnector _DeviceConnector = null;
        private DeviceFinder _DeviceFinder = null;
        private DeviceIdentifierList _PolledDevices = null;
        /// <summary>
        /// Runs when the current finder finishes: it clears the poll flags, keeps the device list,
        /// reports when nothing was found, and releases the finder.
        /// </summary>
        private void _ConnectionService_PollCompleted(object sender, DevicePollEventArgs args)
        {            
            this.IsPollInProgress = false;
            this.CurrentPollDevice = "";

            // When the event carries no list, PolledDevices keeps the last list delivered by a
            // progress event.
            if (args != null && args.DeviceList != null)
                this.PolledDevices = args.DeviceList;

            // An empty result disables the check option and shows the not-found message box.
            if (this.PolledDevices == null || this.PolledDevices.Count == 0)
            {
                this.IsCheckEnabled = false;
                ProlinkMessageBox.Show(_ResourceProvider.GetString("DeviceNotFound_Message"), "", ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Asterisk);                
            }

            if (this._DeviceFinder != null)
            {
                this._DeviceFinder.DevicePollCompleted -= this._ConnectionService_PollCompleted;
                this._DeviceFinder.DevicePollInProgress -= this._ConnectionService_PollInProgress;
                this._DeviceFinder = null;
            }
        }

        private void _ConnectionService_PollInProgress(object sender, DevicePollEventArgs args)
        {
            if (args != null)
            {
                // Every progress event with a list replaces PolledDevices, so the list grows as
                // the finder reports devices.
                this.PollProgress = args.Progress;
                this.CurrentPollDevice = args.CurrentPollDevice;
                if (args.DeviceList != null)
                    this.PolledDevices = args.DeviceList;

                // The check option is only ever enabled here; a later empty list does not disable
                // it until the poll completes or stops.
                if (args.DeviceList != null && args.DeviceList.Count > 0)
                    this.IsCheckEnabled = true;

                if (args.TimeRemaining != null)
                    this.PollTimeRemaining = this.GetFormatedTimeRemaining((int)args.TimeRemaining);
            }

            // The flag is set even when args is null, so any progress event marks the poll as
            // running.
            this.IsPollInProgress = true;
        }

        public DeviceIdentifierList PolledDevices
        {
            get
            {
                return this._PolledDevices;
            }
            set
            {
                this._PolledDevices = value;
                OnPropertyChanged("PolledDevices");
            }
        }

        /// <summary>
        /// Only the Minutes and Seconds parts of the span are used, so whole hours are dropped;
        /// 3,660,000 ms (1 h 1 min) gives Minutes 1 and Seconds 0, and so the minutes-only text.
        /// </summary>
        public string GetFormatedTimeRemaining(int milliSeconds)
        {
            TimeSpan timeRemaining = TimeSpan.FromMilliseconds(milliSeconds);
            // Example: 125,000 ms gives 2 min 5 s and the RemainingTime pattern; 120,000 ms gives
            // "2" plus the minutes word; 45,000 ms gives "45" plus the seconds word; under 1,000
            // ms gives an empty string.
            if (timeRemaining.Minutes > 0)
            {
                if (timeRemaining.Seconds > 0)
                {
                    string formatedTimeRemaining = this._ResourceProvider.GetString("RemainingTime");
                    // The RemainingTime resource is formatted with minutes as its first argument
                    // and seconds as its second.
                    formatedTimeRemaining = string.Format(formatedTimeRemaining, timeRemaining.Minutes, timeRemaining.Seconds);
                    return formatedTimeRemaining;
                }
                else
                {
                    return timeRemaining.Minutes.ToString() + " " + this._ResourceProvider.GetString("minutes");
                }
            }
            else if (timeRemaining.Seconds > 0)
            {
                return timeRemaining.Seconds.ToString() + " " + this._ResourceProvider.GetString("seconds");
            }
            else
            {
                // Negative inputs also end here, because both Minutes and Seconds are then
                // negative.
                return "";
            }
        }

        private void connection_ConnectionInProgress(object sender, DeviceConnectionEventArgs args)
        {
            // The flag is set before args is checked, so even an empty event marks the connection
            // as running.
            this.IsConnectionInProgress = true;

            if (args != null)
            {
                this.ConnectionProgress = args.Progress;
                this.ConnectionStatus = args.Status;

                if (args.TimeRemaining != null)
                    this.ConnectionTimeRemaining = this.GetFormatedTimeRemaining((int)args.TimeRemaining);
            }
        }

        private void connection_ConnectionCompleted(object sender, DeviceConnectionEventArgs args)
        {
            this.IsConnectionInProgress = false;

            // The not-found message appears only when the attempt was neither cancelled nor
            // successful; a null args shows nothing.
            if ((args != null) && (!args.IsConnectionCancelled && !args.IsDeviceConnected))
            {
                ProlinkMessageBox.Show(_ResourceProvider.GetString("DeviceNotFound_Message"), "", ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Asterisk);
            }

            // Detaching both handlers and dropping the connector lets the next ConnectDevices call
            // start without stopping an old one.
            if (this._DeviceConnector != null)
            {
                this._DeviceConnector.ConnectionInProgress -= this.connection_ConnectionInProgress;
                this._DeviceConnector.ConnectionCompleted -= this.connection_ConnectionCompleted;
                this._DeviceConnector = null;
            }
        }
    }
}
