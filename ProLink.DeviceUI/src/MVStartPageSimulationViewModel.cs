/*
 * View model for the simulated meter verification start page. It subscribes to the device's
 * MVProgressVars group and to a run-number item. Each subscription event runs HandleMVProgress,
 * which refreshes the run counter and moves a locally counted progress percentage forward while a
 * run is started, then pushes state text and images to the IMVStartPage view. Container must be
 * set before InitializeViewModel. DoMeterVerification starts a run by setting _isStartClicked.
 * Reaching 100 marks the run complete and raises RunCounterValue. On the next event,
 * ReportVerificationStatus shows a success box and records the run in previousSMVResult. Back and
 * Next button states are set through SetNavigationWorkFlow.
 */
namespace ProLink.DeviceUI
{
    using Unity;
    using ProLink.Core;
    using ProLink.Core.UI;
    using ProLink.DataEntityLibrary;
    using ProLink.Infrastructure;
    using ProLink.MessageBox;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    /// <summary>
    /// View Model for the simulated meter verification start page
    /// </summary>
    public class MVStartPageSimulationViewModel : DeviceWidget, INotifyPropertyChanged, IMVBindableWidget
    {
        #region Variables

        private readonly IMVStartPage View;
        public IUnityContainer Container = null;
        private MVCutomerInfoSimulationViewModel _CustomerViewModel = null;
        private bool _IsReportCreated = false;
        private bool _IsOnlineSupported = false;
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        private string title = string.Empty;
        public string abortMessage = string.Empty;
        private string _StartAbortText = string.Empty;
        private string _MVCompletedStatusText = string.Empty;
        private string _MVRunNumber = string.Empty;
        private string _ImagePath = string.Empty;
        private string _MVActiveStatus = string.Empty;
        private bool _EnableStartBtn = true;
        public bool isTestStarted = false;
        public bool isMVInProgress = false;
        public bool isAborted = false;
        public bool isMVAborted = false;
        public bool isManualAborted = false, isMVDone = false;
        public bool isStartEnabled = true;
        public string BaselineTestNote = string.Empty;
        public bool verificationState = false;
        public bool isHeld = true;

        /// <summary>
        /// Last status worked out by ShowProgress; it picks the tick or exclamation image for the
        /// view.
        /// </summary>
        private AbortStatus abortStatus;

        private UserControl _StartPage;
        private bool _IsRunCounterExists = false;
        private bool _IsRunNumberUpdated = false;
        /// <summary>
        /// True from DoMeterVerification until simulated progress reaches 100; while it is false,
        /// ShowProgress forces progress and state to 0.
        /// </summary>
        public bool _isStartClicked = false;
        /// <summary>
        /// Simulated percentage, advanced by ShowProgress on each AlgorithmState event rather than
        /// read from the device.
        /// </summary>
        private int _progressValue = 0;
        private int _runCounterValue = 0;
        #endregion
        #region Properties
        public bool IsOnlineSupported
        {
            get { return _IsOnlineSupported; }
            set
            {
                _IsOnlineSupported = value;
            }
        }
        public bool IsMVInProgress
        {
            get
            {
                return isMVInProgress;
            }
            set
            {
                isMVInProgress = value;
            }
        }
        public bool IsLiteLicense { get; set; }
        public bool IsMVCompleted { get; set; }

        public string MVActiveStatus
        {
            get { return _MVActiveStatus; }
            set
            {
                _MVActiveStatus = value;
                OnPropertyChanged("MVActiveStatus");
            }
        }
        public string StartAbortText
        {
            get { return _StartAbortText; }
            set
            {
                _StartAbortText = value;
                OnPropertyChanged("StartAbortText");
            }
        }
        public bool EnableStartBtn
        {
            get { return _EnableStartBtn; }
            set
            {
                _EnableStartBtn = value;
                OnPropertyChanged("EnableStartBtn");
            }
        }
        public string MVRunNumber
        {
            get { return _MVRunNumber; }
            set
            {
                _MVRunNumber = value;
                OnPropertyChanged("MVRunNumber");
            }
        }

        public string MVCompletedStatusText
        {
            get { return _MVCompletedStatusText; }
            set
            {
                _MVCompletedStatusText = value;
                OnPropertyChanged("MVCompletedStatusText");
            }
        }
        public string ImagePath
        {
            get { return _ImagePath; }
            set
            {
                _ImagePath = value;
                OnPropertyChanged("ImagePath");
            }
        }
        public UserControl StartPage
        {
            get { return _StartPage; }
            set { _StartPage = value; }
        }
        public bool IsRunCounterExists
        {
            get { return _IsRunCounterExists; }
            set
            {
                _IsRunCounterExists = value;
                OnPropertyChanged("IsRunCounterExists");
            }
        }

        public bool IsRunNumberUpdated
        {
            get { return _IsRunNumberUpdated; }
            set
            {
                _IsRunNumberUpdated = value;
            }
        }
        public int ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
            }
        }
        public int RunCounterValue
        {
            get { return _runCounterValue; }
            set
            {
                _runCounterValue = value;
            }
        }
        /// <summary>
        /// Completion times keyed by run counter, added by ReportVerificationStatus after each
        /// finished run.
        /// </summary>
        public Dictionary<int, DateTime> previousSMVResult { get; set; }
        #endregion

        private string _ConfigChangedImagePath = string.Empty;
        private string _ZeroChangedImagePath = string.Empty;
        private string _ChangedImagePath = string.Empty;
        /// <summary>
        /// Only stores the view and context; subscription and button text wait for
        /// InitializeViewModel.
        /// </summary>
        public MVStartPageSimulationViewModel(IMVStartPage view, IDeviceContext context, MVDeviceData deviceData)
            : base(context)
        {
            View = view;
            this.Device = context.Device;
            this.ResourceProvider = context.ResourceProvider;
            this.Context = context;
            previousSMVResult = new Dictionary<int, DateTime>();
        }

        /// <summary>
        /// Initialize View Model
        /// </summary>
        public void InitializeViewModel()
        {
            _IsOnlineSupported = true;
            _CustomerViewModel = Container.Resolve<MVCutomerInfoSimulationViewModel>();

            #region Added new logic

            Initialize();
            // Set through the field, so no change notice is raised for the initial status text.
            _MVCompletedStatusText = ResourceProvider.GetString("MVStatus");
            StartAbortText = ResourceProvider.GetString("IDS_FCFV_BTN_START");
            // Starts with the tick image, the same image used when no run is active.
            SetAbortStateImage(AbortStatus.TRUE);
            IsBackEnabled = true;

            SubscribeGroup();
            ProgressValue = 0;
            #endregion
        }

        /// <summary>
        /// Depends on InitializeViewModel having resolved the customer view model.
        /// </summary>
        public MVTestInfo GetCustomerInformation()
        {
            return this._CustomerViewModel.View.GetTestInfo();
        }

        #region Subscription

        /// <summary>
        /// Subscribes only to MVProgressVars items that the device configuration defines, plus the
        /// run-number item when it exists. The handler is removed before it is added, so calling
        /// this twice does not register it twice. Registration with the device comes before
        /// Subscribe.
        /// </summary>
        private void SubscribeGroup()
        {
            var itemCollection = new ProLink.Core.ItemCollection();

            var deviceItemsGroup = this.Device.GetGroup("MVProgressVars");
            if (deviceItemsGroup != null)
            {
                IEnumerable<string> deviceItemsList = from x in deviceItemsGroup.ItemList where Device.NDDADeviceConfiguration.IsDataItemExists(x.Name) select x.Name;
                foreach (string itemName in deviceItemsList)
                {
                    NDDADataItemDefinition fir = this.Device.NDDADeviceConfiguration.GetDataItemTag(itemName);
                    itemCollection.Add(new Item(fir.Name));
                }
            }
            _Subscription.AddItems(itemCollection);
            string item = "FCFVDatalog_RunNumber";
            if (Device.NDDADeviceConfiguration.IsDataItemExists(item))
            {
                NDDADataItemDefinition def = this.Device.NDDADeviceConfiguration.GetDataItemTag(item);
                _Subscription.AddItem(new Item(def.Name));
            }
            _Subscription.PublishingInterval = 2;
            _Subscription.DeviceSubscriptionEvent -= new Core.Client.DeviceSubscriptionEventDelegate(subscription_DeviceSubscriptionEvent);
            _Subscription.DeviceSubscriptionEvent += new Core.Client.DeviceSubscriptionEventDelegate(subscription_DeviceSubscriptionEvent);
            this.Device.AddSubscription(_Subscription);
            _Subscription.Subscribe();
        }
        /// <summary>
        /// Stops delivery, detaches the handler and removes the subscription from the device. A
        /// failure while detaching is logged and does not stop the removal.
        /// </summary>
        public override void UnSubscribe()
        {
            if (this._Subscription != null)
            {
                PauseSubscription();

                try
                {
                    _Subscription.DeviceSubscriptionEvent -= new Core.Client.DeviceSubscriptionEventDelegate(subscription_DeviceSubscriptionEvent);
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
                Device.RemoveSubscription(_Subscription);
            }
        }

        /// <summary>
        /// Stops delivery only; the handler and the device registration stay in place, unlike
        /// UnSubscribe.
        /// </summary>
        public override void PauseSubscription()
        {
            if (this._Subscription != null)
            {
                _Subscription.Unsubscribe();
            }
        }

        /// <summary>
        /// The base class updates bound item values first; progress handling then runs on the same
        /// event.
        /// </summary>
        private void subscription_DeviceSubscriptionEvent(object sender, Core.Client.SubscriptionEvent eventArgs)
        {
            base.UpdateItemsValueIfNotChanged(eventArgs.ItemValueResultCollection, eventArgs.DiagnosticInfoColleciton);
            HandleMVProgress(eventArgs.ItemValueResultCollection);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs on every subscription event. Progress and state only change when the event carries
        /// AlgorithmState. ReportVerificationStatus is checked every time.
        /// </summary>
        public void HandleMVProgress(ItemValueResultCollection resultCollection)
        {
            // IsOnlineSupported is set true in InitializeViewModel, so after initialisation the
            // run number item is FCFVDatalog_RunNumber.
            string itemRunCounter = IsOnlineSupported ? "FCFVDatalog_RunNumber" : "FCFValidationCounter";
            // The first event after Start lifts progress from 0 to 1, which makes the progress
            // range check in ShowProgress pass.
            ProgressValue = (_isStartClicked && ProgressValue <= 0) ? 1 : ProgressValue;
            if (resultCollection.Contains(itemRunCounter) && resultCollection[itemRunCounter].Value != null)
            {
                // The shown number comes from RunCounterValue; the item's presence with a non-null
                // value only triggers the refresh.
                MVRunNumber = RunCounterValue.ToString();
                // A counter of 0 counts as having no run number.
                IsRunCounterExists = MVRunNumber != "0";
                View.SetRunCounter(RunCounterValue.ToString());
            }
            if (resultCollection.Contains("AlgorithmState"))
            {
                ShowProgress(ProgressValue, resultCollection["AlgorithmState"]);
            }
            ReportVerificationStatus();
        }
        private void ShowProgress(int value, ProLink.Core.ItemValueResult dataItem)
        {
            int progress = 0, tmp = 0, bState=0;
            // The button text is reset to Start on every AlgorithmState event, before the parse
            // check.
            StartAbortText = ResourceProvider.GetString("IDS_FCFV_BTN_START");

            // value is an int, so only the second parse can fail. A null or non-numeric
            // AlgorithmState value skips every update below.
            if (Int32.TryParse(Convert.ToString(value), out progress) && Int32.TryParse(Convert.ToString(dataItem.Value), out tmp))
            {
                progress = !_isStartClicked ? 0 : progress;
                // No run started means state 0. In the last stretch (ProgressValue 95 or more),
                // the state code is forced to 15 on device type code 75 and to 16 otherwise.
                // Otherwise the device's reported state is used.
                tmp = !_isStartClicked ? 0 : (ProgressValue >= 95) ? Device.Identity.DeviceTypeCode == 75 ? 15 : 16 : tmp;
                // AbortState code: 0 when Start is enabled and no run has finished, 15 or 16 (by
                // device type) when Start is enabled after a finished run, and 1 while Start is
                // disabled during a run.
                bState = (EnableStartBtn && !IsMVCompleted) ? 0 : (EnableStartBtn && IsMVCompleted) ? Device.Identity.DeviceTypeCode == 75 ? 15 : 16 : 1;
                // State 0 marks the run as not in progress. This is how the event after completion
                // clears isMVInProgress so that the completion report can fire.
                if (tmp == 0)
                {
                    isMVInProgress = false;
                    abortStatus = AbortStatus.TRUE;
                }
                if (progress > 0 && progress <= 100)
                {
                    isMVInProgress = isTestStarted = true;
                    abortStatus = AbortStatus.FALSE;
                    View.UpdateProgress(progress);
                    if (!_IsReportCreated) 
                    {
                        _IsReportCreated = true;
                    }
                    // Reaching exactly 100 ends the started run; any lower value keeps it
                    // counting.
                    _isStartClicked = (progress !=100);
                    if (progress == 100)
                    {
                        IsMVCompleted = isMVDone = true;
                        // The run counter is raised locally on completion, not read back from the
                        // device.
                        RunCounterValue = RunCounterValue+1;
                        MVRunNumber = RunCounterValue.ToString();
                        View.SetRunCounter(RunCounterValue.ToString());
                        abortStatus = AbortStatus.TRUE;
                        Context.Device.SMVResult = 0;
                    }
                    // Steps by 5 until the next step would pass 100, then by 1. Trace: 1, 6, 11,
                    // up to 96; then 101 would pass 100, so 97, 98, 99 and 100; at 100 the value
                    // returns to 0.
                    ProgressValue = _isStartClicked ? (ProgressValue + 5 > 100 ? ProgressValue + 1 : progress + 5) : 0;
                }
                // A completed run always uses AbortState code 16 plus the success text. Otherwise
                // the label comes from bState.
                abortMessage = (IsMVCompleted) ? GetMeterVerificationStausString("AbortState", "16") + " " + ResourceProvider.GetString("IDS_FCFV_SUCCESS") : GetMeterVerificationStausString("AbortState", bState.ToString());
                MVCompletedStatusText = abortMessage;
                // Output behaviour is reset whenever no run is in progress.
                View.ResetOutputBehavior(!isMVInProgress);
                MVActiveStatus = GetMeterVerificationStausString("AlgorithmStates", tmp.ToString());
                View.SetAlgorithmState(MVActiveStatus);
                View.SetMVStateLabel(abortMessage);
                SetAbortStateImage(abortStatus);
                View.SetMVStateImage(abortStatus);
            }
        }
        /// <summary>
        /// Maps a status to an image path. Any other value leaves ImagePath unchanged.
        /// </summary>
        private void SetAbortStateImage(AbortStatus status)
        {
            switch (status)
            {
                case AbortStatus.TRUE:
                    ImagePath = @"/ConfigFiles;component/Images/TickMark.ico";
                    break;
                case AbortStatus.FALSE:
                    ImagePath = @"/ConfigFiles;component/Images/ExlamatoryMark.ico";
                    break;
                case AbortStatus.ERROR:
                    ImagePath = @"/ConfigFiles;component/Images/Error.ico";
                    break;
            }
        }

        public string ZeroChangedImagePath
        {
            get { return _ZeroChangedImagePath; }
            set
            {
                _ZeroChangedImagePath = value;
                OnPropertyChanged("ZeroChangedImagePath");
            }
        }
        public string ChangedImagePath
        {
            get { return _ChangedImagePath; }
            set
            {
                _ChangedImagePath = value;
                OnPropertyChanged("ChangedImagePath");
            }
        }

        public string ConfigChangedImagePath
        {
            get { return _ConfigChangedImagePath; }
            set
            {
                _ConfigChangedImagePath = value;
                OnPropertyChanged("ConfigChangedImagePath");
            }
        }

        /// <summary>
        /// Only TRUE and FALSE are mapped; other statuses leave the config image unchanged.
        /// </summary>
        public void SetConfigImageChange(AbortStatus status)
        {
            switch (status)
            {
                case AbortStatus.TRUE:
                    ConfigChangedImagePath = @"/ConfigFiles;component/Images/TickMark.ico";
                    break;
                case AbortStatus.FALSE:
                    ConfigChangedImagePath = @"/ConfigFiles;component/Images/ExlamatoryMark.ico";
                    break;
            }
        }
        /// <summary>
        /// Same mapping as SetConfigImageChange, applied to the zero image path.
        /// </summary>
        public void SetZeroImageChange(AbortStatus status)
        {
            switch (status)
            {
                case AbortStatus.TRUE:
                    ZeroChangedImagePath = @"/ConfigFiles;component/Images/TickMark.ico";
                    break;
                case AbortStatus.FALSE:
                    ZeroChangedImagePath = @"/ConfigFiles;component/Images/ExlamatoryMark.ico";
                    break;
            }
        }

        /// <summary>
        /// Looks up the enumeration group by name, finds the item whose value matches code, and
        /// returns its localized label. Returns an empty string when the group or the item is
        /// missing.
        /// </summary>
        public string GetMeterVerificationStausString(string groupName,string code)
        {
            EnumerationDefinition masterDefinition = Device.NDDADeviceConfiguration.GetEnumeration(groupName);
            if (masterDefinition != null)
            {
                var enumItem = masterDefinition.GetItemMatchingValue(code);
                if (enumItem != null)
                    return ResourceProvider.GetString(enumItem.Label);
                
            }
            return string.Empty;
        }
        /// <summary>
        /// Fires on the first event where a finished run is no longer in progress. That is one
        /// event after progress reaches 100, because state 0 is only seen once _isStartClicked is
        /// false.
        /// </summary>
        private void ReportVerificationStatus()
        {
            if (isMVDone && !isMVInProgress)
            {
                isTestStarted = false;
                isMVDone = false;
                // Dispatcher.Invoke runs the dialog on the UI thread and waits for it, so the run
                // is recorded only after the box closes.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    //Show dialog box after completion
                    MessageBoxResults res = ProlinkMessageBox.Show(ResourceProvider.GetString("IDS_FCFV_SUCCESS"), ResourceProvider.GetString("MeterVerification"), MessageBoxButtons.Ok, MessageBoxImage.Information);
                    // Ok and None both count as acknowledged and enable Back and Next.
                    if (res == MessageBoxResults.Ok || res == MessageBoxResults.None)
                    {
                        SetNavigationWorkFlow(WorkFlowName.AfterMVComplete);
                    }
                }));
                // Dictionary.Add throws if this run counter is already a key; the counter rises on
                // each completion, so each finished run gets a new key.
                previousSMVResult.Add(RunCounterValue, DateTime.Now);
                EnableStartBtn = true;
                IsBackEnabled = true;
                isAborted = false;
                isManualAborted = false;
            }
        }

        /// <summary>
        /// When the view reports the held-at-fault or held-at-last state, the user is asked to
        /// confirm. Cancel at either prompt clears isHeld, applies the abort navigation and returns
        /// without starting. Otherwise Start and Next are disabled and the run begins counting on
        /// the next subscription event.
        /// </summary>
        public void DoMeterVerification()
        {
            title = ResourceProvider.GetString("MeterVerification");
            if (View.GetHeldatFaultState())
            {
                if (ProlinkMessageBox.Show(ResourceProvider.GetString("IDS_FCFV_FAULT_CFG_MSG"), title, MessageBoxButtons.OkCancel, MessageBoxImage.Warning) == MessageBoxResults.Cancel)
                {
                    isHeld = false;
                    SetNavigationWorkFlow(WorkFlowName.AfterAbort);
                    return;
                }
                else
                {
                    _isStartClicked = true;
                }
            }
            if (View.GetHeldatLastState())
            {
                if (ProlinkMessageBox.Show(ResourceProvider.GetString("IDS_FCFV_LAST_CFG_MSG"), title, MessageBoxButtons.OkCancel, MessageBoxImage.Warning) == MessageBoxResults.Cancel)
                {
                    isHeld = false;
                    _isStartClicked = false;
                    SetNavigationWorkFlow(WorkFlowName.AfterAbort);
                    return;
                }
                else
                {
                    _isStartClicked = true;
                }
            }
            EnableStartBtn = false;
            IsNextEnabled = false;
            IsMVCompleted = false;
            _isStartClicked = true;
            SetNavigationWorkFlow(WorkFlowName.BeforeMVStart);
        }

        #endregion

        #region IPropertyChange Implementation

        public event PropertyChangedEventHandler PropertyChanged;
         /// <summary>
         /// Empty or null property names raise no notice.
         /// </summary>
         public virtual void OnPropertyChanged(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName)) return;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private bool _IsBackEnabled = false;
        public bool IsBackEnabled
        {
            get { return _IsBackEnabled; }
            set
            {
                _IsBackEnabled = value;
                OnPropertyChanged("IsBackEnabled");
            }
        }
        private bool _IsNextEnabled = false;
        public bool IsNextEnabled
        {
            get { return _IsNextEnabled; }
            set
            {
                _IsNextEnabled = value;
                OnPropertyChanged("IsNextEnabled");
            }
        }
        
        /// <summary>
        /// AfterAbort and MVFailedOffline set the same states. ViewPreviousReport changes nothing.
        /// ShowReport leaves IsRunCounterExists as it is.
        /// </summary>
        private void SetNavigationWorkFlow(WorkFlowName workFlowName)
        {
            switch (workFlowName)
            {
                case WorkFlowName.BeforeMVStart:
                    {
                        IsBackEnabled = false;
                        IsNextEnabled = false;
                        IsRunCounterExists = false;
                        break;
                    }
                case WorkFlowName.AfterMVComplete:
                    {
                        IsBackEnabled = true;
                        IsNextEnabled = true;
                        IsRunCounterExists = true;
                        break;
                    }
                case WorkFlowName.AfterAbort:
                    {
                        IsBackEnabled = true;
                        IsNextEnabled = false;
                        IsRunCounterExists = true;
                        break;
                    }
                case WorkFlowName.MVFailedOffline:
                    {
                        IsBackEnabled = true;
                        IsNextEnabled = false;
                        IsRunCounterExists = true;
                        break;
                    }
                case WorkFlowName.ViewPreviousReport:
                    {
                        break;
                    }
                case WorkFlowName.ShowGraph:
                    {
                        IsBackEnabled = true;
                        IsNextEnabled = true;
                        IsRunCounterExists = true;
                        break;
                    }
                case WorkFlowName.ShowReport:
                    {
                        IsBackEnabled = false;
                        IsNextEnabled = false;
                        break;
                    }
            }
        }

        #region IMVBindableWidget implementation

        /// <summary>
        /// Passes the call to the base class, which returns an existing bindable item or creates
        /// one.
        /// </summary>
        public ProLink.Core.Client.DataItem CreateBindableDataItem(string ItemName)
        {
            return base.GetOrCreateBindableDataItem(ItemName);
        }

        #endregion
    }
}
