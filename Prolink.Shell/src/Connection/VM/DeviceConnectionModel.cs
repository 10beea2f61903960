/*
 * Holds the UI state for connecting to devices and polling for them, through bindable properties
 * that raise PropertyChanged on every set. ConnectDevices creates a DeviceConnector, subscribes to
 * its progress and completion events and starts it. The handlers copy progress, status and
 * remaining time into properties, and on a failed, uncancelled attempt they show a message chosen
 * by the connector's login status before unsubscribing. PollDevice follows the same pattern with a
 * DeviceFinder, whose completion handler stores the found devices, unsubscribes and drops the
 * finder. StopConnection and StopPoll end running work, and GetFormatedTimeRemaining turns
 * milliseconds into localized text for both flows.
 */
using PLog;
using Prolink.Shell.Connection.Model;
using ProLink;
using ProLink.Controls.Flyout;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Client.Connection;
using ProLink.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel;

using ProLink.MessageBox;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prolink.Shell.Connection.VM
{
    public class DeviceConnectionModel : INotifyPropertyChanged
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DeviceConnectionModel));
        protected string _ServerUrl;
        protected Prism.Events.IEventAggregator _EventAggregator;
        /// <summary>
        /// Container from the constructor, used to resolve the resource provider and passed to
        /// every DeviceConnector and DeviceFinder created here.
        /// </summary>
        IProLinkContainer _Container;

        protected IResourceProvider ResourceProvider;
        protected ILicenseService _LicenseService;
        protected IConnectionService _ConnectionService;
        /// <summary>
        /// Connector of the most recent ConnectDevices call. It stays set after completion, so
        /// StopConnection and the completion handler can still reach it.
        /// </summary>
        DeviceConnector _DeviceConnector;
        /// <summary>
        /// Finder of the running poll. The poll completion handler sets it back to null after
        /// unsubscribing, so StopPoll after completion leaves it alone.
        /// </summary>
        DeviceFinder _DeviceFinder;
        DeviceIdentifierList _PolledDevices;
        private string _ConnectButtonText;
        private string _CancelButtonText;
        private string _PollTimeRemaining;
        private string _ConnectionTimeRemaining;
        private bool _IsConnectionInProgress;
        public bool IsConnectButtonEnable
        {
            get
            {
                return _IsConnectButtonEnable;
            }
            set
            {
                _IsConnectButtonEnable = value;
                OnPropertyChanged("IsConnectButtonEnable");
            }
        }

        public string ConnectButtonText
        {
            get { return _ConnectButtonText; }
            set
            {
                _ConnectButtonText = value;
                OnPropertyChanged("ConnectButtonText");
            }
        }

        public string CancelButtonText
        {
            get { return _CancelButtonText; }
            set
            {
                _CancelButtonText = value;
                OnPropertyChanged("CancelButtonText");
            }
        }

        public string PollTimeRemaining
        {
            get { return _PollTimeRemaining; }
            set
            {
                _PollTimeRemaining = value;
                OnPropertyChanged("PollTimeRemaining");
            }
        }

        public string ConnectionTimeRemaining
        {
            get { return _ConnectionTimeRemaining; }
            set
            {
                _ConnectionTimeRemaining = value;
                OnPropertyChanged("ConnectionTimeRemaining");
            }
        }

        public bool IsConnectionInProgress
        {
            get { return _IsConnectionInProgress; }
            set
            {
                _IsConnectionInProgress = value;
                OnPropertyChanged("IsConnectionInProgress");
            }
        }
        /// <summary>
        /// Unlike the other state properties this raises no PropertyChanged; ConnectClicked sets it
        /// false and CancelClicked sets it true.
        /// </summary>
        public bool IsConnectionCanceled { get; set; }


        public SelectionModelCollection ConnectionTypeCollection { get; protected set; }

        bool _IsNavigationBarVisible;
        public bool IsNavigationBarVisible
        {
            get { return _IsNavigationBarVisible; }
            set { _IsNavigationBarVisible = value; OnPropertyChanged("IsNavigationBarVisible");}
        }

        public DeviceIdentifierList PolledDevices
        {
            get
            {
                return _PolledDevices;
            }
            set
            {
                _PolledDevices = value;
                OnPropertyChanged("PolledDevices");
            }
        }

        string _CurrentPollDevice;
        public string CurrentPollDevice
        {
            get { return _CurrentPollDevice; }
            set { _CurrentPollDevice = value; OnPropertyChanged("CurrentPollDevice"); }
        }
        bool _IsPollInProgress;
        public bool IsPollInProgress
        {
            get { return _IsPollInProgress; }
            set { _IsPollInProgress = value; OnPropertyChanged("IsPollInProgress"); }
        }
        string _ConnectionStatus;
        public string ConnectionStatus
        {
            get { return _ConnectionStatus; }
            set { _ConnectionStatus = value; OnPropertyChanged("ConnectionStatus"); }
        }
        int _PollProgress;
        public int PollProgress
        {
            get { return _PollProgress; }
            set { _PollProgress = value; OnPropertyChanged("PollProgress"); }
        }
        double _ConnectionProgress;
        public double ConnectionProgress
        {
            get
            {
                return _ConnectionProgress;
            }
            set
            {
                _ConnectionProgress = value; OnPropertyChanged("ConnectionProgress");
            }
        }
        string _PollingRangeNote;
        public string PollingRangeNote
        {
            get { return _PollingRangeNote; }
            set { _PollingRangeNote = value; OnPropertyChanged("PollingRangeNote"); }
        }

        bool _IsCheckEnabled;
        public bool IsCheckEnabled
        {
            get { return _IsCheckEnabled; }
            set { _IsCheckEnabled = value; OnPropertyChanged("IsCheckEnabled"); }
        }

        /// <summary>
        /// The resource provider is resolved at once because every message box text and
        /// remaining-time string is looked up through it.
        /// </summary>
        public DeviceConnectionModel(IProLinkContainer unityContainer)
        {
            _Container = unityContainer;
            ResourceProvider = _Container.Resolve<IResourceProvider>();
            IsPollInProgress = false;
            IsConnectionInProgress = false;
        }

        void maincontainerView(IDevice device)
        {
        }

        /// <summary>
        /// Runs when the finder finishes: it clears the in-progress state and keeps the previous
        /// device list when the event carries none.
        /// </summary>
        void _ConnectionService_PollCompleted
            (object sender, DevicePollEventArgs args)
        {
            IsPollInProgress = false;
            CurrentPollDevice = string.Empty;
            if (args != null)
            {
                if (args.DeviceList != null)
                    PolledDevices = (DeviceIdentifierList)args.DeviceList;
            }
            // A null list leaves IsCheckEnabled unchanged; only an existing empty list turns it
            // off.
            if (PolledDevices != null && PolledDevices.Count == 0)
                IsCheckEnabled = false;
            // Unsubscribing and clearing the field detaches this instance from the finished
            // finder, so a later StopPoll has no finder to flag.
            if (_DeviceFinder != null)
            {
                _DeviceFinder.DevicePollCompleted -= _ConnectionService_PollCompleted;
                _DeviceFinder.DevicePollInProgress -= _ConnectionService_PollInProgress;
                _DeviceFinder = null;
            }
        }

        /// <summary>
        /// IsPollInProgress is set to true even when args is null, so every report marks the poll
        /// as running.
        /// </summary>
        void _ConnectionService_PollInProgress(object sender, DevicePollEventArgs args)
        {
            if (args != null)
            {
                PollProgress = args.Progress;
                CurrentPollDevice = args.CurrentPollDevice;
                if (args.DeviceList != null)
                    PolledDevices = (DeviceIdentifierList)args.DeviceList;
                // Check is enabled once any device has been found; only completion or StopPoll
                // with an empty list disables it again.
                if (args.DeviceList != null && args.DeviceList.Count > 0)
                    IsCheckEnabled = true;
                // Remaining time is updated only when the report carries one; otherwise the
                // previous text stays.
                if (args.TimeRemaining.HasValue)
                    PollTimeRemaining = GetFormatedTimeRemaining(args.TimeRemaining.Value);
            }
            IsPollInProgress = true;
        }

        /// <summary>
        /// Each report sets IsConnectionInProgress back to true before copying progress, status and
        /// remaining time.
        /// </summary>
        void Connection_ConnectionInProgress(object sender, DeviceConnectionEventArgs args)
        {
            IsConnectionInProgress = true;
            if (args != null)
            {
                ConnectionProgress = args.Progress;
                ConnectionStatus = args.Status;
                if (args.TimeRemaining.HasValue)
                    ConnectionTimeRemaining = GetFormatedTimeRemaining(args.TimeRemaining.Value);


                // Don't let the progress go to 100 until we validate the
                // connection was a success.
                if (ConnectionProgress >= 95)
                {
                    // Example: a report of 100 is first stored and announced as 100, then clamped
                    // to 95 with a second notification.
                    ConnectionProgress = 95;
                    bool deviceConnected = args.IsDeviceConnected;
                }
            }

        }

        /// <summary>
        /// Only a connection that failed without being cancelled shows a message; success or
        /// cancellation just unsubscribes.
        /// </summary>
        void Connection_ConnectionCompleted(object sender, DeviceConnectionEventArgs args)
        {
            if (args != null)
            {
                if (!args.IsConnectionCancelled)
                {
                    if (!args.IsDeviceConnected)
                    {
                        // The connector's login status picks the localized message key; any status
                        // not listed falls to the generic NotConnected warning.
                        switch (_DeviceConnector.LoginStatusValue)
                        {
                            case LoginStatus.Waiting:
                                ProlinkMessageBox.Show(ResourceProvider.GetString("Waiting"), "",
                                    MessageBoxButtons.OK, MessageBoxImage.Warning);
                                break;
                            case LoginStatus.LockedOut:
                                ProlinkMessageBox.Show(ResourceProvider.GetString("LockedOut"), "",
                                    MessageBoxButtons.OK, MessageBoxImage.Stop);
                                break;
                            case LoginStatus.InvalidCredential:
                                ProlinkMessageBox.Show(ResourceProvider.GetString("InvalidCredential"), "",
                                    MessageBoxButtons.OK, MessageBoxImage.Stop);
                                break;
                            case LoginStatus.SessionInUse:
                                ProlinkMessageBox.Show(ResourceProvider.GetString("NoSessionAvailble"), "",
                                    MessageBoxButtons.OK, MessageBoxImage.Stop);
                                break;
                            default:
                                ProlinkMessageBox.Show(ResourceProvider.GetString("NotConnected"), "",
                                  MessageBoxButtons.OK, MessageBoxImage.Warning);
                                break;
                        }
                        // Only this failure path clears the in-progress flag in the completion
                        // handler.
                        IsConnectionInProgress = false;
                    }
                }
            }
            // Unsubscribing stops this instance from handling further events from the finished
            // connector, which stays referenced in the field.
            if (_DeviceConnector != null)
            {
                _DeviceConnector.ConnectionInProgress -= Connection_ConnectionInProgress;
                _DeviceConnector.ConnectionCompleted -= Connection_ConnectionCompleted;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every bindable setter calls this, even when the new value equals the old one.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Overridable hook; the base only clears the cancel flag before a new attempt.
        /// </summary>
        public virtual void ConnectClicked()
        {
            IsConnectionCanceled = false;
        }
        
        /// <summary>
        /// A new Command bound to CancelClicked is created on each read.
        /// </summary>
        public ICommand CancelClickedCommand
        {
            get
            {
                return new Command(CancelClicked);
            }
        }
        /// <summary>
        /// The cancel flag is set before StopConnection runs.
        /// </summary>
        public virtual void CancelClicked()
        {
            IsConnectionCanceled = true;
            StopConnection();
        }

        bool _IsConnectButtonEnable = true;

        public void OnDeviceDisconnected(ClientNDDADevice device)
        {
        }

        /// <summary>
        /// Sets the in-progress flag first, then connects using the string form of the properties
        /// through the single-string overload.
        /// </summary>
        public void ConnectDevice(NamedProperties connectionProperties)
        {
            IsConnectionInProgress = true;
            ConnectDevice(connectionProperties.ToString());
        }

        /// <summary>
        /// Wraps one connection string in a one-item list so that every connection goes through
        /// ConnectDevices.
        /// </summary>
        public void ConnectDevice(string connectionString)
        {
            List<string> list = new List<string>();
            list.Add(connectionString);
            ConnectDevices(list);
        }

        /// <summary>
        /// Empty hooks for derived classes; SaveSettings is called at the start of each connection
        /// and each poll.
        /// </summary>
        public virtual void SaveSettings()
        {

        }

        public virtual void LoadSettings()
        {

        }

        /// <summary>
        /// Does nothing before any connection has started; otherwise it asks the connector to stop
        /// and clears the in-progress flag itself instead of waiting for an event.
        /// </summary>
        public void StopConnection()
        {
            if (_DeviceConnector != null)
            {
                _DeviceConnector.StopDeviceConnection();
                IsConnectionInProgress = false;
            }
        }
        /// <summary>
        /// Null or empty input clears the in-progress flag and returns without creating a
        /// connector, undoing the flag the NamedProperties overload set.
        /// </summary>
        public void ConnectDevices(List<string> connectionStrings)
        {
            if (connectionStrings == null)
            {
                IsConnectionInProgress = false;
                return;
            }

            if (connectionStrings.Count == 0)
            {
                IsConnectionInProgress = false;
                return;
            }
            // Progress resets to 0 and settings are saved before the connector starts.
            ConnectionProgress = 0;
            SaveSettings();
            IsConnectionInProgress = true;
            // Each call makes a new connector, and the handlers are attached before ConnectDevice
            // so that events raised during the call are received.
            _DeviceConnector = new DeviceConnector(_Container);
            _DeviceConnector.ConnectionInProgress += Connection_ConnectionInProgress;
            _DeviceConnector.ConnectionCompleted += Connection_ConnectionCompleted;
            _DeviceConnector.ConnectDevice("", connectionStrings, false);
        }

        /// <summary>
        /// Resets poll state, attaches the handlers and then starts the finder with an empty
        /// polling range and the given connection string.
        /// </summary>
        public void PollDevice(string connectionString)
        {
            PollProgress = 0;
            IsPollInProgress = true;
            CurrentPollDevice = string.Empty;
            SaveSettings();
            string pollingRange = string.Empty;
            _DeviceFinder = new DeviceFinder(_Container);
            _DeviceFinder.DevicePollInProgress += _ConnectionService_PollInProgress;
            _DeviceFinder.DevicePollCompleted += _ConnectionService_PollCompleted;
            _DeviceFinder.PollDevice(pollingRange, connectionString);
        }

        /// <summary>
        /// Only sets the finder's stop flag; poll state is cleared when the finder reports
        /// completion.
        /// </summary>
        public void StopPoll()
        {
            if (_DeviceFinder != null)
                _DeviceFinder.IsStopPolling = true;
            if (PolledDevices != null && PolledDevices.Count == 0)
                IsCheckEnabled = false;
        }

        /// <summary>
        /// Only the Minutes and Seconds parts of the span are used, so hours and milliseconds are
        /// dropped. Example: 90000 ms gives 1 and 30 through the RemainingTime format; 120000 gives
        /// "2" plus the "minutes" text; 45000 gives "45" plus "seconds"; under 1000 ms, or an exact
        /// whole hour, gives an empty string.
        /// </summary>
        public string GetFormatedTimeRemaining(int milliSeconds)
        {
            TimeSpan span = TimeSpan.FromMilliseconds(milliSeconds);
            if (span.Minutes > 0)
            {
                if (span.Seconds > 0)
                {
                    return String.Format(ResourceProvider.GetString("RemainingTime"), span.Minutes, span.Seconds);
                }
                return span.Minutes.ToString() + " " + ResourceProvider.GetString("minutes");
            }
            if (span.Seconds > 0)
            {
                return span.Seconds.ToString() + " " + ResourceProvider.GetString("seconds");
            }
            return String.Empty;
        }
    }
}
