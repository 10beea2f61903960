/*
 * Runs the meter verification start page for a connected device. InitializeViewModel reads licence
 * and feature flags and subscribes to the progress items. DoMeterVerification starts or aborts the
 * algorithm by writing device values. Each subscription update flows from
 * subscription_DeviceSubscriptionEvent into HandleMVProgress, which updates progress, algorithm
 * state and abort status and then calls ReportVerificationStatus, where a finished run is saved
 * through UpdateDataBase as a report with test info, device info and data items. Public and
 * private boolean flags such as isTestStarted, isMVInProgress, isMVDone, isAborted,
 * isSaveDataBase, WaitforDeviceUpdate and _IsReportCreated carry the run's state from one
 * subscription cycle to the next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Unity;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;
using ProLink.Infrastructure;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class MVStartPageViewModel : DeviceWidget, INotifyPropertyChanged, IMVBindableWidget
    {
        #region Private Member Variables

        /// <summary>
        /// NLog logger for this class. Exceptions caught while unsubscribing, building the report,
        /// saving data items and raising property notifications are written here.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// View interface that this model drives directly. It receives progress, button state,
        /// labels, status images, saving to CSV and the completion calls. It is assigned once, in
        /// the constructor.
        /// </summary>
        private readonly IMVStartPage View;

        string title = string.Empty;
        /// <summary>
        /// Holds the mode last written to EnableFCFVerification by StartMeterVerification(int).
        /// Every database save stores it as the MVCalType data item, so a save made before any
        /// start records the initial 1.
        /// </summary>
        int mvStartVal = (int)0x01;
        /// <summary>
        /// Built by SetAbourtStatus from enumeration labels and resource strings. It is then copied
        /// into MVCompletedStatusText and shown on the view.
        /// </summary>
        public string abortMessage = string.Empty;
        /// <summary>
        /// Becomes the test note when CreateMVReport builds a field baseline report. It replaces
        /// any note copied from the customer test info.
        /// </summary>
        public string BaselineTestNote = string.Empty;

        /// <summary>
        /// Backing field for the start/abort button's enabled state. The post-abort wait in
        /// ReportVerificationStatus clears it and sets it again when the wait ends.
        /// </summary>
        bool _EnableDisableStartAbortButton = true;
        private readonly MVDeviceData _MVDeviceData;
        /// <summary>
        /// Reads run data sets from the device by index, and SyncLiveData returns the selected
        /// run's values. It is created in InitializeViewModel, so it is null until then.
        /// </summary>
        private MVHistoryDataLog _SyncLiveData;
        /// <summary>
        /// Database context that holds the current report. AddReport must run before any test info,
        /// device info or data item is added, because each of them takes its ID from
        /// _dbContext.Report.
        /// </summary>
        private MeterVerificationContext _dbContext;
        /// <summary>
        /// Must be assigned before InitializeViewModel whenever the customer-info view model is
        /// resolved, that is for any licence other than field baseline or basic.
        /// </summary>
        public IUnityContainer Container;
        bool _IsOnlineSupported;
        bool _IsMeterVerificationLicensed = false;
        bool _IsMeterVerify;
        bool _IsMeterCoilEnabled;
        /// <summary>
        /// Customer test info fetched by InitializeReport. CreateMVReport copies its fields into
        /// the new _TestInfo only when it is not null.
        /// </summary>
        MVTestInfo testInfo;
        private MVCutomerInfoViewModel _CustomerViewModel;
        /// <summary>
        /// Set by SetConfigurationChangeStatus. It is stored as the ZeroChanged data item with each
        /// report, so the comparison has to run before the save for the stored value to reflect
        /// this run.
        /// </summary>
        bool zeroChanged = false;
        /// <summary>
        /// Set by SetConfigurationChangeStatus when any calibration or config item differs from the
        /// last stored run, and stored as the ConfigChanged data item.
        /// </summary>
        bool configChanged = false;
        /// <summary>
        /// Cache of the last factory zero computed by FactoryZero. It stays empty on HART devices
        /// and when the cal factor does not parse.
        /// </summary>
        string factoryzero = string.Empty;
        /// <summary>
        /// en-US culture used to format stored data item values and the values in change messages,
        /// so the decimal separator does not depend on the PC's locale.
        /// </summary>
        CultureInfo Info = new CultureInfo("en-US");
        /// <summary>
        /// True once a report object exists for the current run. ShowProgress and
        /// DoMeterVerification check or set it, and the data save clears it again.
        /// </summary>
        bool _IsReportCreated = false;
        public bool IsHart;
        /// <summary>
        /// Software revision, read only for at410Device5700 devices with the IsModbus feature.
        /// DoMeterVerification compares it with 181 to decide whether the output-state prompts are
        /// shown.
        /// </summary>
        public ushort SoftRev = 0;

        //Variables

        public bool isTestStarted = false;
        /// <summary>
        /// When false, an Inactive algorithm state with no started test re-enables the start
        /// button. Both abort paths clear it.
        /// </summary>
        public bool isStartSMV = false;
        /// <summary>
        /// True while the algorithm reports any state other than Inactive, or while progress is
        /// between 1 and 100. The completion and abort branches of ReportVerificationStatus wait
        /// until it is false.
        /// </summary>
        public bool isMVInProgress = false;
        /// <summary>
        /// Guards against saving the same run twice. ShowProgress clears it when a run starts, and
        /// the completion and abort paths set it and then clear it around each save.
        /// </summary>
        bool isSaveDataBase = false;
        /// <summary>
        /// Set when the device reports a non-zero abort code. ReportVerificationStatus handles the
        /// abort once and then clears it, together with isManualAborted.
        /// </summary>
        public bool isAborted = false;
        /// <summary>
        /// Set when a completed run fails and when an abort is reported to the user.
        /// </summary>
        public bool isMVAborted = false;
        public bool isManualAborted = false;
        /// <summary>
        /// Set when the abort state reports results (IdleWithResults or ActiveWithResults).
        /// ReportVerificationStatus clears it once the completion has been processed, so the
        /// results are handled once.
        /// </summary>
        public bool isMVDone = false;
        /// <summary>
        /// Pass or fail of the last run with results, taken from the stiffness out-of-limit values.
        /// ReportVerificationStatus uses it to choose between the success and failure handling.
        /// </summary>
        public bool verificationState = false;
        /// <summary>
        /// Last status chosen by SetAbourtStatus. Before any test has started,
        /// ReportVerificationStatus shows the completed status text only when this is TRUE.
        /// </summary>
        AbortStatus abortStatus;
        /// <summary>
        /// Status of the most recent device read or write in the start and abort paths. Both
        /// GetAlgorithmState and the output-state write overwrite it.
        /// </summary>
        StatusCode _StatusCode;
        bool _IsLastValueEnabled = true;
        #endregion
        #region Public Members

        /// <summary>
        /// Chooses the run-number tag: FCFVDatalog_RunNumber when true, FCFValidationCounter
        /// otherwise. It also decides whether results are saved after a run and how the stored
        /// status is decoded. InitializeViewModel copies it from the device data.
        /// </summary>
        public bool IsOnlineSupported
        {
            get
            {
                return _IsOnlineSupported;
            }
            set
            {
                _IsOnlineSupported = value;
            }
        }

        public bool IsMeterVerify
        {
            get
            {
                return _IsMeterVerify;
            }
            set
            {
                _IsMeterVerify = value;
            }
        }

        /// <summary>
        /// Filled by InitializeViewModel from the IsMeterVerificationFeatureLicensed device
        /// feature.
        /// </summary>
        public bool IsMeterVerificationLicensed
        {
            get
            {
                return _IsMeterVerificationLicensed;
            }
            set
            {
                _IsMeterVerificationLicensed = value;
            }
        }

        /// <summary>
        /// Computed only for at410MeterDevice in InitializeViewModel. On other device types it
        /// keeps its default of false.
        /// </summary>
        public bool IsMeterCoilEnabled
        {
            get
            {
                return _IsMeterCoilEnabled;
            }
            set
            {
                _IsMeterCoilEnabled = value;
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

        public bool IsSaveDataBase
        {
            get
            {
                return isSaveDataBase;
            }
            set
            {
                isSaveDataBase = value;
            }
        }

        /// <summary>
        /// For a lite licence, DoMeterVerification does not build the report before starting. The
        /// report is built when progress first appears, or during the save on Gen5 and FRP devices.
        /// </summary>
        public bool IsLiteLicense
        {
            get; set;
        }

        /// <summary>
        /// With a basic licence the customer-info view model is not resolved. Starting a run also
        /// sets IsMVInitiated, so the view shows the previous test result.
        /// </summary>
        public bool IsMVBasicLicense
        {
            get; set;
        }

        /// <summary>
        /// Field baseline mode. It renames the test in CreateMVReport, assigns a baseline count
        /// before saving, adds IsZeroCalSkipped, and skips the wait for the run number and the
        /// failed-run save.
        /// </summary>
        public bool IsMVFieldBaseLine
        {
            get; set;
        }

        /// <summary>
        /// Marks the baseline run itself. It switches the state labels to BaselineAlgorithmStates
        /// and skips the database save, the success message box and the manual-abort wait.
        /// </summary>
        public bool IsMVFieldBaseLineRun
        {
            get; set;
        }

        /// <summary>
        /// Selects the reference-point test name instead of the plain baseline name when a field
        /// baseline report is built.
        /// </summary>
        public bool IsMVFieldReferencePoint
        {
            get; set;
        }

        public bool IsMVCompleted
        {
            get; set;
        }

        

        string _MVActiveStatus;
        /// <summary>
        /// Localized label for the current algorithm state, looked up from an enumeration by
        /// ShowAlgorithmState. It is empty when the state code has no matching item.
        /// </summary>
        public String MVActiveStatus
        {
            get
            {
                return _MVActiveStatus;
            }
            set
            {
                _MVActiveStatus = value;
                OnPropertyChanged("MVActiveStatus");
            }
        }

        private string _StartAbortText;
        /// <summary>
        /// Button caption. ShowAlgorithmState switches it to the start text when the algorithm is
        /// Inactive and to the abort text in any other state.
        /// </summary>
        public string StartAbortText
        {
            get
            {
                return _StartAbortText;
            }
            set
            {
                _StartAbortText = value;
                OnPropertyChanged("StartAbortText");
            }
        }

        public bool EnableDisableStartAbortButton
        {
            get
            {
                return _EnableDisableStartAbortButton;
            }
            set
            {
                _EnableDisableStartAbortButton = value;
                OnPropertyChanged("EnableDisableStartAbortButton");
            }
        }

        private string _MVRunNumber;
        /// <summary>
        /// Run number as a string, from subscription updates or from a direct read after a passing
        /// run. The value "0" means no run has been recorded yet.
        /// </summary>
        public string MVRunNumber
        {
            get
            {
                return _MVRunNumber;
            }
            set
            {
                _MVRunNumber = value;
                OnPropertyChanged("MVRunNumber");
            }
        }

        private string _MVCompletedStatusText;

        /// <summary>
        /// Status text shown after a run or an abort. SetAbourtStatus overwrites it with the built
        /// abort message, and the abort handling passes it to the view and to the error dialog.
        /// </summary>
        public string MVCompletedStatusText
        {
            get
            {
                return _MVCompletedStatusText;
            }
            set
            {
                _MVCompletedStatusText = value;
                OnPropertyChanged("MVCompletedStatusText");
            }
        }

        private string _ImagePath;
        /// <summary>
        /// Pack URI of the status icon (tick, exclamation or error) chosen by SetAbortStateImage.
        /// </summary>
        public string ImagePath
        {
            get
            {
                return _ImagePath;
            }
            set
            {
                _ImagePath = value;
                OnPropertyChanged("ImagePath");
            }
        }         

        /// <summary>
        /// As-found LPO meter factor, read when a report is built. It is stored only for FRP and
        /// legacy FRP devices, and it keeps its earlier value (0 at first) for device types not
        /// listed in CreateMVReport.
        /// </summary>
        private float _AsFoundLPO = 0;
        private float _AsFoundRPO = 0;

        /// <summary>
        /// Shows the save-in-progress text while UpdateDataBase runs. It is cleared only after a
        /// successful save.
        /// </summary>
        private string _DBStatusMessage;
        public string DBStatusMessage
        {
            get
            {
                return _DBStatusMessage;
            }
            set
            {
                _DBStatusMessage = value;
                OnPropertyChanged("DBStatusMessage");
            }
        }

        private UserControl _StartPage;
        /// <summary>
        /// Plain property without change notification, so bindings do not see later assignments.
        /// </summary>
        public UserControl StartPage
        {
            get
            {
                return _StartPage;
            }
            set
            {
                _StartPage = value;
            }
        }        

        bool _IsRunCounterExists = false;
        /// <summary>
        /// True when a run number other than "0" has been seen, or after the completion, abort and
        /// offline-failure workflows. BeforeMVStart clears it.
        /// </summary>
        public bool IsRunCounterExists
        {
            get
            {
                return _IsRunCounterExists;
            }
            set
            {
                _IsRunCounterExists = value;
                OnPropertyChanged("IsRunCounterExists");
            }
        }

        bool _IsInactiveState = false;
        public bool IsInactiveState
        {
            get
            {
                return _IsInactiveState;
            }
            set
            {
                _IsInactiveState = value;
                OnPropertyChanged("IsInactiveState");
            }
        }

        bool _IsMVInitiated = false;
        /// <summary>
        /// Set by DoMeterVerification for a basic licence and passed to the view's
        /// ShowPreviousTestResult, including when the device reports IdleNoResults.
        /// </summary>
        public bool IsMVInitiated
        {
            get
            {
                return _IsMVInitiated;
            }
            set
            {
                _IsMVInitiated = value;
                OnPropertyChanged("IsMVInitiated");
            }
        }

        bool _IsRunNumberUpdated = false;
        /// <summary>
        /// Raises no change notification. For an online run that is not a field baseline, the
        /// completion handling in ReportVerificationStatus returns early each cycle until this is
        /// true.
        /// </summary>
        public bool IsRunNumberUpdated
        {
            get
            {
                return _IsRunNumberUpdated;
            }
            set
            {
                _IsRunNumberUpdated = value;
            }
        }
        
        /// <summary>
        /// Test info saved with the report. CreateMVReport builds it, UpdateDataBase gives it the
        /// report ID, and the version string is added during the data save.
        /// </summary>
        private MVTestInfo _TestInfo;

        /// <summary>
        /// Device info saved with the report: transmitter model, tag, sensor model and serial
        /// number. A fieldbus tag replaces the device tag for some device types.
        /// </summary>
        private MVDeviceInfo _DeviceInfo;

        /// <summary>
        /// Report for the current run, and null until CreateMVReport runs. Result starts false and
        /// is set from the decoded status or stiffness values during the save.
        /// </summary>
        private MVReport _Report;

        /// <summary>
        /// Set every cycle in which the algorithm is not Inactive. After a completed run,
        /// HandleMVProgress spends one cycle waiting and clears it, and the next cycle reports.
        /// </summary>
        bool WaitforDeviceUpdate = false;
        #endregion

        #region Constructor

        /// <summary>
        /// Stores the view, database context, device context and device data. No device reads
        /// happen here. InitializeViewModel must be called next.
        /// </summary>
        public MVStartPageViewModel(IMVStartPage view, MeterVerificationContext dbContext, IDeviceContext context, MVDeviceData deviceData) : base(context)
        {
            View = view;
            _dbContext = dbContext;
            Device = context.Device;
            ResourceProvider = context.ResourceProvider;
            Context = context;
            _MVDeviceData = deviceData;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the online, licence and feature flags, resolves the customer-info view model when
        /// the licence needs it, sets the initial caption and image, and subscribes. Container and
        /// the licence properties must be set before the call, because they decide whether Resolve
        /// runs.
        /// </summary>
        public void InitializeViewModel()
        {
            _SyncLiveData = new MVHistoryDataLog(Device, ref _dbContext);
            _IsOnlineSupported = _MVDeviceData.IsOnlineSupported;
            _IsMeterVerificationLicensed = Device.IsFeatureEnabled("IsMeterVerificationFeatureLicensed");
            _IsMeterVerify = Device.IsFeatureEnabled("MeterVerify");
            // For at410MeterDevice, the coil flag is true when the coil feature, MeterVerify or
            // any one of the listed combined features is enabled. It is false only when none of
            // them are.
            if (Device.Identity.DeviceTypeCode == DeviceType.at410MeterDevice)
            {
                if (Device.IsFeatureEnabled("IsMeterVerificationCoilEnabled"))
                {
                    _IsMeterCoilEnabled = true;
                }
                else if (_IsMeterVerify || Device.IsFeatureEnabled("Is16483TBRAndSMV") || Device.IsFeatureEnabled("Is16483SMV") || Device.IsFeatureEnabled("Is22701PVRAndSMV") || Device.IsFeatureEnabled("Is22706TMRAndSMV") || Device.IsFeatureEnabled("Is25699TBRAndSMV") || Device.IsFeatureEnabled("Is25699NotTBRAndSMV"))
                {
                    _IsMeterCoilEnabled = true;
                }
                else
                {
                    _IsMeterCoilEnabled = false;                    
                }               
            }
            // The customer-info view model exists only for full licenses. InitializeReport relies
            // on it being resolved here under the same condition.
            if (!IsMVFieldBaseLine && !IsMVBasicLicense)
            {
                _CustomerViewModel = Container.Resolve<MVCutomerInfoViewModel>();
            }

            if (Device.IsFeatureEnabled("IsHart"))
            {
                IsHart = true;
            }

            
            // Base-class initialization runs before the captions are set and before the
            // subscription is created.
            Initialize();

            // Assigned to the backing field, so no PropertyChanged is raised for this first status
            // text.
            _MVCompletedStatusText = ResourceProvider.GetString("MVStatus");

            StartAbortText = ResourceProvider.GetString("IDS_FCFV_BTN_START");
            // The status image starts as the tick mark. abortStatus itself keeps its default until
            // SetAbourtStatus runs.
            SetAbortStateImage(AbortStatus.TRUE);
            IsBackEnabled = true;
            SubscribeGroup();

            // The software revision is read only for this device type over Modbus. Elsewhere
            // SoftRev stays 0, so the 181 check in DoMeterVerification never matches.
            if (Context.Device.Identity.DeviceTypeCode == DeviceType.at410Device5700)
            {
                if (Context.Device.IsFeatureEnabled("IsModbus"))
                {
                    SoftRev = Context.Device.ReadValue<ushort>("TransmitterSoftwareVersionNumber");
                } 
            }
        }

        /// <summary>
        /// Copies the customer test info from the customer view into testInfo, which CreateMVReport
        /// reads. It must follow InitializeViewModel, because _CustomerViewModel is resolved there
        /// under the same licence condition.
        /// </summary>
        public void InitializeReport()
        {
            if (!IsMVFieldBaseLine && !IsMVBasicLicense)
            {
                testInfo = _CustomerViewModel.View.GetTestInfo();
            }           
        }

        /// <summary>
        /// Builds the subscription from the MVProgressVars group, keeping only the names that the
        /// device configuration defines, and adds the run-number tag when it exists. A missing
        /// group still leaves the run-number item subscribed.
        /// </summary>
        private void SubscribeGroup()
        {
            ProLink.Core.ItemCollection items = new ProLink.Core.ItemCollection();

            Group group = Device.GetGroup("MVProgressVars");
            if (group != null)
            {
                // Group items that the device configuration does not know are dropped here, so
                // GetDataItemTag below is only called for names that exist.
                IEnumerable<string> deviceGroupItems = from x in @group.ItemList where Device.NDDADeviceConfiguration.IsDataItemExists(x.Name) select x.Name;

                foreach (string itemName in deviceGroupItems)
                {
                    NDDADataItemDefinition dataItem = Device.NDDADeviceConfiguration.GetDataItemTag(itemName);
                    items.Add(new Item(dataItem.Name));
                }
            }

            // _Subscription is inherited. Items are added to it before the handler is attached and
            // the subscription is registered with the device.
            _Subscription.AddItems(items);
            // Online devices track runs by the datalog run number. Other devices use the
            // validation counter.
            string alertItemTag = IsOnlineSupported ? "FCFVDatalog_RunNumber" : "FCFValidationCounter";
            if (Device.NDDADeviceConfiguration.IsDataItemExists(alertItemTag))
            {
                NDDADataItemDefinition dataItem = Device.NDDADeviceConfiguration.GetDataItemTag(alertItemTag);
                _Subscription.AddItem(new Item(dataItem.Name));
            }
            _Subscription.PublishingInterval = 2;
            // The handler is removed before it is added, so re-subscribing never attaches it
            // twice.
            _Subscription.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(subscription_DeviceSubscriptionEvent);
            _Subscription.DeviceSubscriptionEvent += new DeviceSubscriptionEventDelegate(subscription_DeviceSubscriptionEvent);
            Device.AddSubscription(_Subscription);
            _Subscription.Subscribe();
        }

        /// <summary>
        /// Stops updates first, then detaches the handler and removes the subscription from the
        /// device. A failure while detaching is logged, and the removal still happens.
        /// </summary>
        public override void UnSubscribe()
        {
            if (_Subscription != null)
            {
                PauseSubscription();
                try
                {
                    _Subscription.DeviceSubscriptionEvent -= new DeviceSubscriptionEventDelegate(subscription_DeviceSubscriptionEvent);
                }
                catch (Exception e)
                {
                    log.Error("Exception Captured", e);
                }
                Device.RemoveSubscription(_Subscription);
            }
        }

        /// <summary>
        /// Stops delivery only. The handler stays attached and the subscription stays registered
        /// with the device.
        /// </summary>
        public override void PauseSubscription()
        {
            if (_Subscription != null)
            {
                _Subscription.Unsubscribe();
            }
        }

        /// <summary>
        /// Runs for every subscription update. The base class stores the new item values first,
        /// then HandleMVProgress acts on the same collection.
        /// </summary>
        void subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            UpdateItemsValueIfNotChanged(eventArgs.ItemValueResultCollection, eventArgs.DiagnosticInfoColleciton);
            HandleMVProgress(eventArgs.ItemValueResultCollection);
        }

        /// <summary>
        /// Builds a fresh report, test info and device info for a run. The report time is UTC now,
        /// and for online Gen5 and FRP devices UpdateDataBase later replaces it with the device's
        /// initiated time.
        /// </summary>
        private void CreateMVReport()
        {
            _Report = new MVReport();
            _Report.CPHartUniqueID = _MVDeviceData.CPHartDeviceID;
            _Report.SensorSerialNumber = _MVDeviceData.SensorSerialNumber;
            _Report.Result = false;
            _Report.ID = Guid.NewGuid().ToString();
            _Report.DateTime = DateTime.UtcNow;
            _TestInfo = new MVTestInfo();
            if (testInfo != null)
            {
                _TestInfo.Company = testInfo.Company;
                _TestInfo.InstrumentOwner = testInfo.InstrumentOwner;
                _TestInfo.Note = testInfo.Note;
                _TestInfo.Telephone = testInfo.Telephone;
                _TestInfo.TestedBy = testInfo.TestedBy;
                _TestInfo.TestName = testInfo.TestName;
                _TestInfo.Location = testInfo.Location;
                _TestInfo.AppService = testInfo.AppService;
            }

            // As-found meter factors are read by device type. FRP devices read the water stiffness
            // items instead, and unlisted types keep whatever factors were read before.
            switch (Context.Device.Identity.DeviceTypeCode)
            {
                case DeviceType.at410LiveZeroDevice:
                case DeviceType.at410PACoriolisDevice:
                case DeviceType.at410GasUltrasonicDevice:
                case DeviceType.at410LiquidUltrasonicDevice:
                case DeviceType.at410FMDevice:
                case DeviceType.at410MeterDevice:
                case DeviceType.NCMETDevice:
                case DeviceType.at410IgnitrolDevice:
                case DeviceType.e490UltrasonicDevice:
                case DeviceType.CompactProverEmuationDevice:
                case DeviceType.at410Device5700ConfigIO:
                case DeviceType.at410Device5700IS4WIO:
                case DeviceType.at410Device5700Ethernet:
                case DeviceType.at410Device5700DP:
                case DeviceType.at410Device5700PoficubusPA:
                case DeviceType.at410Device4700:
                case DeviceType.at410Device1600Ethernet:
                case DeviceType.at410Device1600ConfigIO:
                    _AsFoundLPO = Device.ReadValue<float>(nameof(Groups.SMVLPOMeterFactor));
                    _AsFoundRPO = Device.ReadValue<float>(nameof(Groups.SMVRPOMeterFactor));
                    break;
                case DeviceType.at410FRPDevice:
                    _AsFoundLPO = Device.ReadValue<float>("DB_FRF_LPO_WATER_STIFF");
                    _AsFoundRPO = Device.ReadValue<float>("DB_FRF_RPO_WATER_STIFF");
                    break;
                default:
                    break;
            }

            // A field baseline report that is not a baseline run overrides the test name and note,
            // and records the Windows user name as the tester.
            if (IsMVFieldBaseLine && !IsMVFieldBaseLineRun)
            {
                if (IsMVFieldReferencePoint)
                {
                    _TestInfo.TestName = Context.ResourceProvider.GetString("SMVFieldBaselineReferencePoint");
                }
                else
                {
                    _TestInfo.TestName = Context.ResourceProvider.GetString("SMVFieldBaseline");
                }
                _TestInfo.Note = BaselineTestNote;
                _TestInfo.TestedBy = Environment.UserName;
            }

            _DeviceInfo = new MVDeviceInfo();
            // The listed device types get a fixed model string. Any other type uses the device
            // name.
            switch (Device.Identity.DeviceTypeCode)
            {
                case DeviceType.at410Device5700ConfigIO:
                    _DeviceInfo.TransmitterModel = "5700 Configurable I/O";
                    break;
                case DeviceType.at410Device5700Ethernet:
                    _DeviceInfo.TransmitterModel = "5700 Ethernet";
                    break;
                case DeviceType.at410Device5700DP:
                    _DeviceInfo.TransmitterModel = "5700 Foundation Fieldbus";
                    break;
                case DeviceType.at410Device5700IS4WIO:
                    _DeviceInfo.TransmitterModel = "5700 Intrinsically Safe I/O";
                    break;
                case DeviceType.at410Device5700PoficubusPA:
                    _DeviceInfo.TransmitterModel = "5700 PROFIBUS-PA";
                    break;
                case DeviceType.at410Device1600Ethernet:
                    _DeviceInfo.TransmitterModel = "1600 Ethernet";
                    break;
                case DeviceType.at410Device4700:
                    _DeviceInfo.TransmitterModel = "4700Device";
                    break;
                case DeviceType.at410Device1600ConfigIO:
                    _DeviceInfo.TransmitterModel = "1600 Configurable I/O";
                    break;
                default:
                    _DeviceInfo.TransmitterModel = Device.DeviceName;
                    break;
            }
            _DeviceInfo.Tag = Device.Identity.DeviceTag;
            // The sensor type is read outside the try block, so a failure in this read is not
            // caught here.
            string sensorModel = Device.ReadValue<string>("SensorType_Str16");
            try
            {
                if (!string.IsNullOrEmpty(sensorModel))
                {
                    _DeviceInfo.SensorModel = sensorModel;
                }
                else
                {
                    _DeviceInfo.SensorModel = ResourceProvider.GetString("NoSensorConnected");
                }

                // The transmitter serial number is set only when the final assembly number is
                // non-empty. Otherwise it is left unset.
                string FinalAssemblyNumber = Device.ReadValue<string>("FinalAssemblyNumber");
                if (!string.IsNullOrEmpty(FinalAssemblyNumber))
                {
                    _DeviceInfo.TransmitterSerialNumber = FinalAssemblyNumber;
                }
            }
            catch (System.Exception e)
            {
                log.Error("Exception Captured", e);
            }
        }

        /// <summary>
        /// Handles one subscription update in a fixed order: run number, progress, algorithm state,
        /// abort status, then reporting. Reporting reads the flags set by the earlier steps in the
        /// same cycle, so moving it ahead of them would act on the previous cycle's state.
        /// </summary>
        public void HandleMVProgress(ItemValueResultCollection resultCollection)
        {
            string sTag = IsOnlineSupported ? "FCFVDatalog_RunNumber" : "FCFValidationCounter";
            if (resultCollection.Contains(sTag) && resultCollection[sTag].Value != null)
            {
                // The value is converted to text, so a numeric run number 12 becomes "12" before
                // it is compared with "0".
                string strRunNumber = Convert.ToString(resultCollection[sTag].Value);
                MVRunNumber = strRunNumber;
                // A run number of "0" means no run has been recorded yet.
                IsRunCounterExists = (MVRunNumber != "0");
                View.SetRunCounter(strRunNumber);
            }

            if (resultCollection.Contains("AlgorithmProgress"))
            {
                ShowProgress(resultCollection["AlgorithmProgress"]);
            }

            if (resultCollection.Contains("AlgorithmState"))
            {
                ShowAlgorithmState(resultCollection["AlgorithmState"]);
            }

            // Abort handling needs both AbortCode and StateAtAbort in the same update. An update
            // that carries only one of them leaves the abort status unchanged.
            if (resultCollection.Contains("AbortCode") && resultCollection.Contains("StateAtAbort"))
            {
                // A stiffness item missing from the update counts as not passed.
                SetAbourtStatus(resultCollection["AbortCode"], resultCollection["StateAtAbort"],
                    resultCollection.Contains("StiffnessOutOfLimitsLPO") ? resultCollection["StiffnessOutOfLimitsLPO"] : null,
                    resultCollection.Contains("StiffnessOutOfLimitsRPO") ? resultCollection["StiffnessOutOfLimitsRPO"] : null);
            }

            // After a completed run, one subscription cycle is spent waiting two seconds so the
            // device can publish its final data before reporting. The next cycle then reports.
            if (isMVDone && !IsMVInProgress && WaitforDeviceUpdate)
            {
                // This blocks the subscription callback thread for two seconds.
                Thread.Sleep(2000);
                WaitforDeviceUpdate = false;
            }
            else
            {
                // Every other cycle reports, including cycles before any test has started.
                ReportVerificationStatus();
            }
        }

        /// <summary>
        /// Treats a progress value from 1 to 100 as a running test. For example, 45 moves the bar
        /// to 45 and marks the run as started and in progress, while 0 or 101 changes nothing.
        /// </summary>
        private void ShowProgress(ItemValueResult dataItem)
        {
            int value;
            // Only values from 1 to 100 count as a running test. A value of 0 or less is ignored,
            // and so is anything that doesn't parse.
            if (int.TryParse(Convert.ToString(dataItem.Value), out value) && value > 0 && value <= 100)
            {
                View.UpdateProgress(value);
                isTestStarted = true;
                isMVInProgress = true;
                // Clearing the save guard at run time lets the coming completion save once.
                isSaveDataBase = false;
                // The report is built once per run, on the first progress value, so its timestamp
                // and as-found factors come from the start of the run.
                if (!_IsReportCreated)
                {
                    CreateMVReport();
                    _IsReportCreated = true;
                }
            }
        }

        /// <summary>
        /// Maps the algorithm state to button text, button state, output behaviour and a status
        /// label. A value that does not parse leaves everything unchanged.
        /// </summary>
        private void ShowAlgorithmState(ItemValueResult dataItem)
        {
            int algState;
            if (int.TryParse(Convert.ToString(dataItem.Value), out algState))
            {
                if (algState == (int)AlgorithmState.Inactive)
                {                    
                    isMVInProgress = false;
                    StartAbortText = ResourceProvider.GetString("IDS_FCFV_BTN_START");

                    // When Inactive follows a started test the view gets SetButtonState(false).
                    // Before any test, and only while isStartSMV is false, it gets true. Otherwise
                    // the button state is left as it is.
                    if (isTestStarted)
                    {
                        View.SetButtonState(false);
                    }
                    else if (!isStartSMV)
                    {
                        View.SetButtonState(true);
                    }
                }
                else
                {
                    isMVInProgress = true;
                    WaitforDeviceUpdate = true;
                    StartAbortText = ResourceProvider.GetString("IDS_FCFV_BTN_ABORT");
                    View.SetButtonState(true);
                }
                // ResetOutputBehavior receives true when the algorithm is Inactive and false while
                // it runs.
                View.ResetOutputBehavior(!isMVInProgress);

                // Baseline runs label states from BaselineAlgorithmStates. All other runs use
                // AlgorithmStates, and the same code can produce a different label in each.
                if (IsMVFieldBaseLineRun)
                {
                    MVActiveStatus = GetMeterVerificationStausString("BaselineAlgorithmStates", algState.ToString());
                }
                else
                {                    
                    MVActiveStatus = GetMeterVerificationStausString("AlgorithmStates", algState.ToString());
                }

                View.SetAlgorithmState(MVActiveStatus);
            }
        }

        /// <summary>
        /// Parses the abort code and abort state and sets the flags, result, message and status
        /// image. If either value fails to parse, nothing changes.
        /// </summary>
        private void SetAbourtStatus(ItemValueResult dataItemAbortCode, ItemValueResult dataItemAbortState, ItemValueResult dataItemLPO, ItemValueResult dataItemRPO)
        {
            int abortCode, abortState;
            if (int.TryParse(Convert.ToString(dataItemAbortCode.Value), out abortCode) &&
                int.TryParse(Convert.ToString(dataItemAbortState.Value), out abortState))
            {
                string strResult = string.Empty;
                // When no abort was requested, the abort state decides whether there are results
                // and whether the run passed.
                if (abortCode == (int)AlgorithmAbortCode.NoAbortRequest)
                {
                    isAborted = false;
                    isMVDone = false;
                    isManualAborted = false;
                    // The state label comes first. For runs with results the pass or fail text is
                    // appended after a space.
                    abortMessage = GetMeterVerificationStausString("AbortState", abortState.ToString());

                    switch (abortState)
                    {
                        // IdleNoResults keeps the tick and lets the view show the previous test
                        // result.
                        case (int)AbortState.IdleNoResults:
                            abortStatus = AbortStatus.TRUE;
                            View.ShowPreviousTestResult(IsMVInitiated);
                            break;
                        case (int)AbortState.ActiveNoResults:
                            abortStatus = AbortStatus.FALSE;
                            break;
                        case (int)AbortState.IdleWithResults:
                        case (int)AbortState.ActiveWithResults:
                            isMVDone = true;
                            verificationState = GetVerificationState(dataItemLPO, dataItemRPO);
                            if (IsMVFieldBaseLineRun)
                            {
                                View.SetVisiblityforAnimatedImage(true);
                            }

                            // Only a pass shows the tick mark. A fail is treated as aborted for
                            // reporting and recorded as VerificationTestFail.
                            abortStatus = verificationState ? AbortStatus.TRUE : AbortStatus.FALSE;
                            strResult = verificationState ? ResourceProvider.GetString("IDS_FCFV_SUCCESS") : ResourceProvider.GetString("IDS_FCFV_FAILED");
                            Context.Device.SMVResult = verificationState ? (int)VerificationResult.VerificationTestPass : (int)VerificationResult.VerificationTestFail;
                            abortMessage = abortMessage + " " + strResult;
                            if (abortStatus != AbortStatus.TRUE)
                            {
                                isMVAborted = true;
                                // SMVResult is already VerificationTestFail at this point, so this
                                // write repeats the same value.
                                Context.Device.SMVResult = (int)VerificationResult.VerificationTestFail;
                            }
                            if (Device.Identity.DeviceTypeCode == DeviceType.at410MeterDevice && isTestStarted)
                            {
                                // On this device type, a finished run resets the datalog index to
                                // 0 so the newest record is read next.
                                Device.Write("FCFVDatalog_Index", 0);
                            }
                            break;
                        default:
                            abortStatus = AbortStatus.ERROR;
                            break;
                    }
                }
                else
                {
                    abortStatus = AbortStatus.FALSE;
                    isAborted = true;
                    isStartSMV = false;
                    // Only a user request counts as a manual abort. Any other non-zero code is an
                    // abort raised by the device.
                    isManualAborted = (abortCode == (int)AlgorithmAbortCode.UserAbortRequest);
                    Context.Device.SMVResult = (int)VerificationResult.VerificationAborted;
                    // The reason comes from the AbortCodeMessage enumeration. An empty result
                    // means the code has no entry, and the generic message with an unknown-code
                    // reason is built.
                    abortMessage = GetMeterVerificationStausString("AbortCodeMessage", abortCode.ToString());
                    if (String.IsNullOrEmpty(abortMessage))
                    {
                        abortMessage = ResourceProvider.GetString("IDS_TEXT_MV_ABORT_MSG");
                        abortMessage = abortMessage + "\n" + ResourceProvider.GetString("MV_Reason") + " : ";
                        abortMessage += ResourceProvider.GetString("IDS_FCFV_ABORT_CODE_UNKNOWN");//"Unknown abort code";
                    }
                    else
                    {
                        string abortcorrectionMessage = GetMeterVerificationStausString("AbortCodeCorrectionMessage", abortCode.ToString());
                        if (String.IsNullOrEmpty(abortMessage))
                        {
                            abortcorrectionMessage = ResourceProvider.GetString("IDS_TEXT_NOT_AVAILABLE");
                        }
                        else
                        {
                            // The shown text is the generic abort line, then a reason line, then a
                            // recommendation line taken from AbortCodeCorrectionMessage.
                            string tempMessage = ResourceProvider.GetString("IDS_TEXT_MV_ABORT_MSG");
                            tempMessage = tempMessage + "\n" + ResourceProvider.GetString("MV_Reason");
                            tempMessage = tempMessage + " " + abortMessage;
                            tempMessage = tempMessage + "\n" + ResourceProvider.GetString("MV_Recommendation");
                            tempMessage = tempMessage + " " + abortcorrectionMessage;
                            abortMessage = tempMessage;

                        }
                    }
                }
                // The status text, label and image are updated on both the no-abort and abort
                // paths.
                MVCompletedStatusText = abortMessage;
                View.SetMVStateLabel(abortMessage);
                SetAbortStateImage(abortStatus);
                View.SetMVStateImage(abortStatus);
            }
        }

        /// <summary>
        /// Maps a status to its icon path. A status other than TRUE, FALSE or ERROR leaves
        /// ImagePath unchanged.
        /// </summary>
        private void SetAbortStateImage(AbortStatus status)
        {
            switch (status)
            {
                case AbortStatus.TRUE:
                    ImagePath = "/ConfigFiles;component/Images/TickMark.ico";
                    break;
                case AbortStatus.FALSE:
                    ImagePath = "/ConfigFiles;component/Images/ExlamatoryMark.ico";
                    break;
                case AbortStatus.ERROR:
                    ImagePath = "/ConfigFiles;component/Images/Error.ico";
                    break;
            }
        }

        string _ConfigChangedImagePath;
        public string ConfigChangedImagePath
        {
            get
            {
                return _ConfigChangedImagePath;
            }
            set
            {
                _ConfigChangedImagePath = value;
                OnPropertyChanged("ConfigChangedImagePath");
            }
        }

        string _ZeroChangedImagePath;
        public string ZeroChangedImagePath
        {
            get
            {
                return _ZeroChangedImagePath;
            }
            set
            {
                _ZeroChangedImagePath = value;
                OnPropertyChanged("ZeroChangedImagePath");
            }
        }

        string _ChangedImagePath;
        public string ChangedImagePath
        {
            get
            {
                return _ChangedImagePath;
            }
            set
            {
                _ChangedImagePath = value;
                OnPropertyChanged("ChangedImagePath");
            }
        }

        /// <summary>
        /// Bound flag that starts true. Nothing in this class reads or changes it.
        /// </summary>
        public bool IsLastValueEnabled
        {
            get
            {
                return _IsLastValueEnabled;
            }
            set
            {
                _IsLastValueEnabled = value;
                OnPropertyChanged("IsLastValueEnabled");
            }
        }

        /// <summary>
        /// Sets the config-change icon. Only TRUE and FALSE change it, and ERROR leaves the
        /// previous icon.
        /// </summary>
        public void SetConfigImageChange(AbortStatus status)
        {
            switch (status)
            {
                case AbortStatus.TRUE:
                    ConfigChangedImagePath = "/ConfigFiles;component/Images/TickMark.ico";
                    break;
                case AbortStatus.FALSE:
                    ConfigChangedImagePath = "/ConfigFiles;component/Images/ExlamatoryMark.ico";
                    break;
            }
        }
        /// <summary>
        /// Sets the zero-change icon with the same mapping as SetConfigImageChange.
        /// </summary>
        public void SetZeroImageChange(AbortStatus status)
        {
            switch (status)
            {
                case AbortStatus.TRUE:
                    ZeroChangedImagePath = "/ConfigFiles;component/Images/TickMark.ico";
                    break;
                case AbortStatus.FALSE:
                    ZeroChangedImagePath = "/ConfigFiles;component/Images/ExlamatoryMark.ico";
                    break;
            }
        }

        /// <summary>
        /// Looks up the enumeration named groupName in the device configuration, finds the item
        /// whose value matches the code string, and returns that item's localized label. A missing
        /// group or item gives an empty string, which callers treat as no message.
        /// </summary>
        public string GetMeterVerificationStausString(string groupName, string code)
        {
            EnumerationDefinition enumerations = Device.NDDADeviceConfiguration.GetEnumeration(groupName);
            if (enumerations != null)
            {
                EnumItemDefinition enumItem = enumerations.GetItemMatchingValue(code);

                if (enumItem != null)
                {
                    return ResourceProvider.GetString(enumItem.Label);
                }

            }
            return string.Empty;
        }

        /// <summary>
        /// A null item on either side, or a value that does not parse, returns false, so missing
        /// stiffness data counts as a failed run.
        /// </summary>
        private bool GetVerificationState(ItemValueResult dataItemLPO, ItemValueResult dataItemRPO)
        {
            int LPO, RPO;
            bool bRes = false;
            if (dataItemLPO != null && dataItemRPO != null && int.TryParse(Convert.ToString(dataItemLPO.Value), out LPO) &&
                int.TryParse(Convert.ToString(dataItemRPO.Value), out RPO))
            {
                // A pass needs both stiffness out-of-limit values to parse and to equal zero. A
                // value that doesn't parse counts as a fail.
                bRes = (LPO == 0) && (RPO == 0);
            }
            return bRes;
        }

        /// <summary>
        /// Called on each reporting cycle. Before a test it only shows the status when it is a
        /// tick. After a test it processes a completed run once, and then an abort once the
        /// algorithm is no longer in progress.
        /// </summary>
        private void ReportVerificationStatus()
        {
            string statusMsg;
            title = ResourceProvider.GetString("MeterVerification");
            if (!isTestStarted)
            {
                if (abortStatus == AbortStatus.TRUE)
                {
                    View.SetMVAbortStatus(MVCompletedStatusText);
                }
            }
            else
            {
                if (isMVDone && !isMVInProgress)
                {
                    // Get last MV Run data from device and store in data base
                    if (!Device.IsGen5Device && !Device.IsFRPDevice)
                    {
                        // Non-Gen5, non-FRP devices select index 0 in both the verification data
                        // set and the datalog. Gen5 and FRP devices select the last run index that
                        // the device reports.
                        _SyncLiveData.SetFCFVerificationDataSetIndex(0);
                        _SyncLiveData.SetDataLogIndex(0);
                        // The one-second pause gives the device time to apply the index before the
                        // data is read.
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        int lastMvIndex = Device.ReadValue<int>(nameof(Groups.LastMVRunIndexNumber));
                        _SyncLiveData.SetDataLogIndex(lastMvIndex);

                        if(Device.IsFeatureEnabled("IsHart"))
                        {
                            _SyncLiveData.SetDataLogIndexModbus(lastMvIndex);
                        }                        
                        Thread.Sleep(1000);
                    }
                    // Online devices wait here until the run number has been updated.
                    // isTestStarted and isMVDone stay set, so a later subscription cycle returns
                    // to this point.
                    if (IsOnlineSupported && !IsRunNumberUpdated && !IsMVFieldBaseLine)//Need to wait for updating Runnumber
                    {
                        return;
                    }


                    // Clearing both flags before the save keeps later cycles from processing the
                    // same completion again.
                    isTestStarted = false;
                    isMVDone = false;

                    statusMsg = verificationState ? ResourceProvider.GetString("IDS_FCFV_SUCCESS") : ResourceProvider.GetString("IDS_FCFV_FAILED");
                    title = ResourceProvider.GetString("MeterVerification");
                    if (verificationState)
                    {
                        // The bar is set to 100 before the save and again after the CSV export.
                        View.UpdateProgress(100);

                        // Saving happens once per completed run. isSaveDataBase guards against a
                        // second save within the same cycle.
                        if (!isSaveDataBase && !IsMVFieldBaseLineRun)
                        {
                            // The factory configuration is saved before the database write, and
                            // only for runs that are not baseline runs.
                            View.SaveFactoryConfigurationOperation();
                            isSaveDataBase = true;
                            if (IsMVFieldBaseLine && !IsMVFieldBaseLineRun)
                            {
                                int baselineCount = 0;
                                if (!Device.IsGen5Device && !Device.IsFRPDevice)
                                {
                                    baselineCount = _dbContext.GetReportBaselineCount(_MVDeviceData.CPHartDeviceID, _MVDeviceData.SensorSerialNumber);
                                    // This run's baseline number is one more than the count
                                    // already stored for this core processor and sensor. For
                                    // example, 2 stored baselines make this one baseline 3.
                                    baselineCount = baselineCount + 1;
                                }
                                else
                                {
                                    baselineCount = _dbContext.GetReportBaselineCount_Gen5(_MVDeviceData.CPHartDeviceID, _MVDeviceData.SensorSerialNumber);
                                    baselineCount = baselineCount + 1;
                                }
                                // _Report is the report built at run start. The baseline count is
                                // set on it before UpdateDataBase adds it to the context.
                                _Report.BaselineCount = baselineCount;
                            }
                            if (!UpdateDataBase())
                            {
                                string strMsg = ResourceProvider.GetString("IDS_TEXT_MV_DATA_SAVE_FAILED");
                                title = ResourceProvider.GetString("MeterVerification");
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    ProlinkMessageBox.Show(strMsg, title, MessageBoxButtons.OK, MessageBoxImage.Warning);
                                }));
                            }
                        }

                        // The CSV export runs on every pass, including baseline runs that skip the
                        // database save.
                        View.SaveDataToCSV();
                        isSaveDataBase = false;
                        View.UpdateProgress(100);
                        
                        string sTag = IsOnlineSupported ? "FCFVDatalog_RunNumber" : "FCFValidationCounter";
                        // The run number is read directly from the device here instead of waiting
                        // for the next subscription update.
                        string strRunNumber = Device.ReadValue<string>(sTag);
                        MVRunNumber = strRunNumber;
                        View.SetRunCounter(strRunNumber);
                        // Baseline runs skip the success dialog but still call MVCompleted on the
                        // view.
                        if (!IsMVFieldBaseLineRun)
                        {
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                            {
                                ProlinkMessageBox.Show(statusMsg, title, MessageBoxButtons.OK, MessageBoxImage.Information);
                            }));
                        }
                        View.MVCompleted();                        
                    }
                    else
                    {
                        // For a failed run that is not a field baseline, online devices save the
                        // result. Offline devices switch to the MVFailedOffline workflow without
                        // saving.
                        if (!IsMVFieldBaseLine)
                        {
                            if (_IsOnlineSupported && !IsMVFieldBaseLineRun)
                            {
                                isSaveDataBase = true;

                                if (!UpdateDataBase())
                                {
                                    string strMsg = ResourceProvider.GetString("IDS_TEXT_MV_DATA_SAVE_FAILED");
                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        ProlinkMessageBox.Show(strMsg, title, MessageBoxButtons.OK, MessageBoxImage.Warning);
                                    }));
                                    View.MVCompleted();
                                }
                            }
                            else
                            {
                                SetNavigationWorkFlow(WorkFlowName.MVFailedOffline);
                            }
                        }

                        // The failure message is shown for every failed run, baseline or not.
                        isSaveDataBase = false;
                        View.UpdateProgress(100);
                        View.ShowFailedMsg();
                    }
                }
                // Meter verification aborted
                if (isAborted && !isMVInProgress)
                {
                    // This branch also runs in the same call as the completion branch above when
                    // isAborted is set and the algorithm is idle.
                    isTestStarted = false;
                    bool IsViewtoCloseAfterAbort = false;
                    isMVAborted = true;
                    string strMsg = ResourceProvider.GetString("IDS_FCFV_ABORT_MSG");
                    title = ResourceProvider.GetString("MeterVerification");
                    // The dialog caption joins the abort message text and the page title.
                    string strTitle = strMsg + title;
                    // Gen5 and FRP devices also save the run after a manual abort when online. All
                    // devices save after a device-raised abort.
                    if (Device.IsGen5Device || Device.IsFRPDevice)
                    {
                        // Example: a manual abort on an online Gen5 device saves through this
                        // branch only, because the next condition needs !isManualAborted. A
                        // device-raised abort online saves through the next branch only, so each
                        // abort saves at most once.
                        if (IsOnlineSupported && isManualAborted && !IsMVFieldBaseLineRun)
                        {
                            IsSaveDataBase = true;
                            CallUpdateDatabase(strTitle);
                        }
                    }

                    if (IsOnlineSupported && !isManualAborted && !IsMVFieldBaseLineRun)
                    {
                        IsSaveDataBase = true;
                        CallUpdateDatabase(strTitle);
                    }
                    // The guard is cleared after any save, so the next run can save again.
                    IsSaveDataBase = false;


                    // The error dialog is skipped for reference-point runs and when the FRP result
                    // is already ManualAbort.
                    if (!Device.MVFieldReferencePoint.IsMVFieldReferencePoint && Device.MVFieldReferencePoint.FRPResult != "ManualAbort")
                    {
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            ProlinkMessageBox.Show(MVCompletedStatusText, strTitle, MessageBoxButtons.OK, MessageBoxImage.Error);
                        }));                        
                    }
                    
                    // isAborted is always set inside this block, so the AfterAbort workflow is
                    // applied and SetMVAbortStatus is used below.
                    if (isManualAborted || isAborted)
                    {
                        SetNavigationWorkFlow(WorkFlowName.AfterAbort);
                        IsViewtoCloseAfterAbort = true;
                    }
                    // Progress is reset to 0 after an abort, unlike the completion paths, which
                    // end at 100.
                    View.UpdateProgress(0);
                    if ((!IsMVFieldBaseLine && !IsMVFieldBaseLineRun) && isManualAborted)
                    {
                        // Start/abort and back are disabled for the whole wait and enabled again
                        // after it.
                        EnableDisableStartAbortButton = false;
                        IsBackEnabled = false;

                        //Wait till Hart startup time(20 Seconds) 
                        int MVEnabledStatus = 0;
                        // After a manual abort, non-HART 5700 Ethernet, Config I/O and IS4WIO
                        // devices and FRP devices are polled until MeterVerificationEnabled reads
                        // 0. All other devices wait a fixed 20 seconds for HART startup. The poll
                        // has no timeout.
                        if (!Device.IsFeatureEnabled("IsHart") && ((Device.Identity.DeviceTypeCode == DeviceType.at410Device5700Ethernet) || (Device.Identity.DeviceTypeCode == DeviceType.at410Device5700ConfigIO) || (Device.Identity.DeviceTypeCode == DeviceType.at410Device5700IS4WIO) || Device.IsFRPDevice))
                        {
                            do
                            {
                                MVEnabledStatus = Device.ReadValue<int>("MeterVerificationEnabled");
                            } while (MVEnabledStatus != 0);                            
                        }                       
                        else
                        {
                            Thread.Sleep(20000);                           
                        }
                    }

                    if (!IsViewtoCloseAfterAbort)
                    {
                        View.SetMVStateLabel(MVCompletedStatusText);
                    }
                    else
                    {
                        View.SetMVAbortStatus(MVCompletedStatusText);
                    }

                    // The flags are reset after the abort has been reported, so a later abort is
                    // handled from scratch.
                    EnableDisableStartAbortButton = true;
                    IsBackEnabled = true;
                    isAborted = false;
                    isManualAborted = false;
                }
            }
        }

        /// <summary>
        /// Saves the run and, if the save reports failure, shows a warning on the UI thread with
        /// the given caption.
        /// </summary>
        public void CallUpdateDatabase( string strTitle)
        {
            if (!UpdateDataBase())
            {
                string strMsg = ResourceProvider.GetString("IDS_TEXT_MV_DATA_SAVE_FAILED");
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    ProlinkMessageBox.Show(strMsg, strTitle, MessageBoxButtons.OK, MessageBoxImage.Warning);
                }));
            }
        }

        /// <summary>
        /// Turns seconds since the Unix epoch into a UTC DateTime. For example, 3600 gives one hour
        /// past the epoch.
        /// </summary>
        internal DateTime FromUnixTime(long unixTime)
        {
            DateTime referenceDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return referenceDate.AddSeconds(unixTime);
        }

        /// <summary>
        /// Shifts a device timestamp back by the device's zone offset and one more hour when
        /// daylight saving is on. For example, 12:00 with TimeZoneUnits 2 and daylight saving on
        /// gives 12 - 2 - 1 = 09:00.
        /// </summary>
        internal DateTime ConvertTimeToUtc(long unixTime)
        {
            DateTime modifedDate = FromUnixTime(unixTime);
            float zoneOffset = Device.ReadValue<float>("TimeZoneUnits");
            int dayLightTimezone = Device.ReadValue<bool>("DayLightSavingsTime") ? 1 : 0;
            //if zoneOffset is +ve, minus zoneOffset from time
            zoneOffset *= -1;
            dayLightTimezone *= -1;
            return modifedDate.AddHours(zoneOffset).AddHours(dayLightTimezone);
        }

        /// <summary>
        /// Saves the current run. It waits for the device, selects the run's data set, stamps the
        /// report with the run number, adds the report, test info and device info, then writes the
        /// data items and saves through the overload. On success it moves to the AfterMVComplete
        /// workflow.
        /// </summary>
        private bool UpdateDataBase()
        {
            DBStatusMessage = ResourceProvider.GetString("IDS_TEXT_SAVE_MV_DATA_INPROGRESS");
            View.SetVisiblityforAnimatedImage(true);
            // This blocks for 5 seconds on HART or 10 seconds otherwise, so the device can update
            // the run number before it is read. Sleeping in 5-second steps can overshoot the timer
            // by up to 5 seconds.
            HiPerfTimer _SyncTimer = new HiPerfTimer();
            if (Device.IsFeatureEnabled("IsHart"))
            {
                _SyncTimer.Start(5 * 1000);
            }
            else
            {
                _SyncTimer.Start(10 * 1000);
            }
            while (!_SyncTimer.IsExpired)
            {
                //Need to wait for updating Runnumber
                Thread.Sleep(5 * 1000);
            }

            string sTag = IsOnlineSupported ? "FCFVDatalog_RunNumber" : "FCFValidationCounter";
            if (IsOnlineSupported)
            {
                if (!Device.IsGen5Device && !Device.IsFRPDevice)
                {
                    _SyncLiveData.SetFCFVerificationDataSetIndex(0);
                    _SyncLiveData.SetDataLogIndex(0);
                    Thread.Sleep(2 * 1000);
                }
                else
                {
                    int lastMvIndex = Device.ReadValue<int>(nameof(Groups.LastMVRunIndexNumber));
                    _SyncLiveData.SetDataLogIndex(lastMvIndex);

                    if (Device.IsFeatureEnabled("IsHart"))
                    {
                        _SyncLiveData.SetDataLogIndexModbus(lastMvIndex);
                    }
                    Thread.Sleep(1000);
                    // For online Gen5 and FRP devices, the report time becomes the device's
                    // initiated time. A report is created here if none exists, which covers a lite
                    // licence whose run showed no progress.
                    uint timeInitialized = Device.ReadValue<uint>("FCFVDatalog_TimeInitiated");
                    if (_Report != null)
                    {
                        _Report.DateTime = ConvertTimeToUtc(timeInitialized);
                    }
                    else
                    {
                        CreateMVReport();
                        _Report.DateTime = ConvertTimeToUtc(timeInitialized);
                    }
                }
            }
            // The run number is read after the wait, so the report gets the value the device
            // assigned to this run.
            int runNumber = Device.ReadValue<int>(sTag);

            // Every report saved from this page is marked with the online data source, whichever
            // tag supplied the run number.
            _Report.SourceType = (int)MVDataSource.DataSourceOnline;
            _Report.RunNumber = runNumber;
            

            // The report is added first because the test info, device info and every data item
            // take their ReportID from _dbContext.Report.
            _dbContext.AddReport(_Report);

            // The test info and device info take the ID and navigation reference from the report
            // that the context now holds, not from _Report directly.
            _TestInfo.ReportID = _dbContext.Report.ID;
            _TestInfo.MVReport = _dbContext.Report;
            
            _DeviceInfo.ReportID = _dbContext.Report.ID;
            _DeviceInfo.MVReport = _dbContext.Report;
            

            _dbContext.AddTestInfo(_TestInfo);
            _dbContext.AddDeviceInfo(_DeviceInfo);
            // A field baseline save that is not a baseline run also records whether the zero
            // calibration was skipped.
            if (IsMVFieldBaseLine && !IsMVFieldBaseLineRun)
            {
                AddDataItem("IsZeroCalSkipped", Device.IsZeroCalSkipped);
            }
            

            // The data items are written and saved through the overload below. It returns true
            // unless it throws, so a failed save shows up as an exception rather than as a false
            // result.
            bool status = UpdateDataBase(configChanged, zeroChanged);
            if (status)
            {
                SetNavigationWorkFlow(WorkFlowName.AfterMVComplete);
                DBStatusMessage = "";
                View.SetVisiblityforAnimatedImage(false);
                // For the listed device types with the measurement-confidence feature, the new run
                // number is pushed to the CurrentMeterStatus widget when that widget exists.
                if (Device.Identity.DeviceTypeCode == DeviceType.at410Device5700ConfigIO || Device.Identity.DeviceTypeCode == DeviceType.at410Device5700Ethernet || Device.Identity.DeviceTypeCode == DeviceType.at410Device5700DP || Device.IsFRPDevice || Device.Identity.DeviceTypeCode == DeviceType.at410Device5700PoficubusPA)
                {
                    if (Device.IsFeatureEnabled("IsMeasurementConfidence"))
                    {
                        if (Device.Context != null)
                        {
                            IDeviceWidget deviceWidget = (Device.Context).GetWidget("CurrentMeterStatus");
                            if (deviceWidget != null)
                            {
                                deviceWidget.SetUserValue("Dummy_RunNumber", runNumber);
                            }
                        }
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Writes the run's data items and saves the context. The zeroChanged parameter shadows the
        /// field of the same name. The caller passes the fields, so the stored change flags are the
        /// ones SetConfigurationChangeStatus set last.
        /// </summary>
        private bool UpdateDataBase(bool conChanged, bool zeroChanged)
        {
            // Gets the last run's data set from the device. Every entry that is not null is stored
            // as a data item.
            ItemValueResultCollection resultCollection = _SyncLiveData.SyncLiveData();           
            try
            {
                if (resultCollection != null)
                {
                    // Each non-null value becomes one data item. Null entries are logged and
                    // skipped, so a partial data set still saves.
                    foreach (ItemValueResult dataItem in resultCollection)
                    {
                        if (dataItem != null && dataItem.Value != null)
                        {
                            long date = 0;
                            // The initiated time is stored as a UTC Unix timestamp, not as the
                            // device's raw local value.
                            if (dataItem.Name == "FCFVDatalog_TimeInitiated" && resultCollection.Contains("FCFVDatalog_TimeInitiated") && long.TryParse(Convert.ToString(resultCollection["FCFVDatalog_TimeInitiated"].Value), out date))
                            {
                                date = ConvertTimeFromUnixToUtc(date);
                                AddDataItem("FCFVDatalog_TimeInitiated", date.ToString());
                            }
                            else
                            {
                                AddDataItem(dataItem.Name, dataItem.Value);
                            }
                        }                        
                        else
                        {
                            log.Error("Meter Verification--Value not added to dataBase because of null value");
                        }
                    }
                }


                // The entry assembly version is stored as Major.Minor.Build.Revision joined with
                // dots.
                Version version = Assembly.GetEntryAssembly().GetName().Version;

                string versionString = version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString() + "." + version.Revision.ToString();
                _TestInfo.ProlinkVersion = versionString;

                // For these device types the saved device tag is replaced by the fieldbus tag.
                if (Device.Identity.DeviceTypeCode == DeviceType.at410Device5700Ethernet || Device.Identity.DeviceTypeCode == DeviceType.at410Device5700DP || Device.Identity.DeviceTypeCode == DeviceType.at410Device5700PoficubusPA || Device.Identity.DeviceTypeCode == DeviceType.at410Device1600Ethernet)
                {
                    string fieldbusTag = Device.ReadValue<string>(nameof(Groups.FieldbusTag));
                    _DeviceInfo.Tag = fieldbusTag;
                }

                // MVMode is stored only when the data set includes EnableFCFVerification.
                if (resultCollection != null && resultCollection.Contains(nameof(Groups.EnableFCFVerification)))
                {
                    AddDataItem("MVMode", Device.MVMode);
                }

                // The sensor type is stored as a numeric code only when its value parses as an
                // integer.
                if (resultCollection != null && resultCollection.Contains(nameof(Groups.SensorType_Str16)))
                {
                    int sensorType = 0;
                    if (int.TryParse(Convert.ToString(resultCollection[nameof(Groups.SensorType_Str16)].Value), out sensorType))
                    {
                        AddDataItem("SensorTypeCode", sensorType.ToString());
                    }
                }
                // Online non-Gen5, non-FRP devices decode the abort code, the abort state and the
                // pass flag from one packed status value. Every other device stores the separate
                // abort and stiffness items.
                if (IsOnlineSupported && !Device.IsGen5Device && !Device.IsFRPDevice)
                {
                    if (resultCollection != null && resultCollection.Contains("FCFVDatalog_Status"))
                    {
                        int status = 0;
                        if (int.TryParse(Convert.ToString(resultCollection["FCFVDatalog_Status"].Value), out status))
                        {
                            // The low four bits of FCFVDatalog_Status hold the abort code. For
                            // example, a status of 0xA3 (163) gives an abort code of 3.
                            AddDataItem("AbortCode", (status & 15).ToString());//15 -00001111
                            // Bits 4 to 6 hold the abort state. For the same 0xA3, shifting right
                            // by four gives 0x0A, and masking with 7 then gives a state of 2.
                            int fcfvAbortState = (status >> 4);
                            AddDataItem("AbortStatus", (fcfvAbortState & 7).ToString());//7 - 00000111
                            // Bit 7 set means the run failed. A status of 0xA3 has bit 7 set, so
                            // it is stored as a fail. A status of 0x23 would be stored as a pass.
                            bool pass = !((status & 128) == 128);//128 - 10000000
                            _Report.Result = pass;
                            AddDataItem("MVState", pass.ToString());//show that meter verification passed or failed

                        }
                    }

                }
                else
                {
                    if (resultCollection != null && resultCollection.Contains("AbortCode"))
                    {
                        int abortCode = 0;
                        if (int.TryParse(Convert.ToString(resultCollection["AbortCode"].Value), out abortCode))
                        {
                            AddDataItem(nameof(NamedTags.AbortCode),
                           abortCode.ToString());
                        }
                    }

                    // The collection is not checked for null from here on. A null collection makes
                    // this throw, the catch below logs it, and the remaining items in the try
                    // block are skipped.
                    if (resultCollection.Contains(nameof(Groups.StateAtAbort)))
                    {
                        int abortstate = 0;
                        if (int.TryParse(Convert.ToString(resultCollection["StateAtAbort"].Value), out abortstate))
                        {
                            AddDataItem("AbortStatus", abortstate.ToString());
                        }
                    }

                    if (resultCollection.Contains("StiffnessOutOfLimitsLPO") && resultCollection.Contains("StiffnessOutOfLimitsRPO"))
                    {
                        int LPO, RPO;
                        if (int.TryParse(Convert.ToString(resultCollection["StiffnessOutOfLimitsLPO"].Value), out LPO) && int.TryParse(Convert.ToString(resultCollection["StiffnessOutOfLimitsRPO"].Value), out RPO))
                        {
                            // Example: LPO 0 and RPO 0 pass on every device. LPO 1 and RPO 0 fail
                            // on every device. LPO 1 and RPO -1 pass only on Gen5 and FRP devices,
                            // because their sum is 0.
                            bool pass = false;
                            if (!Device.IsGen5Device && !Device.IsFRPDevice)
                            {
                                pass = (LPO == 0) && (RPO == 0);
                            }
                            else
                            {
                                // On Gen5 and FRP devices a run passes when the two out-of-limit
                                // values sum to zero or less. Other devices need each value to be
                                // exactly zero.
                                pass = (LPO + RPO) <= 0;
                            }
                            _Report.Result = pass;
                            AddDataItem("MVState", pass.ToString());//show that meter verification passed or failed
                        }

                    }
                }                
            }
            catch (Exception e)
            {
                log.Error("Terminal Image Could not found", e);
            }

            // InitializeFactoryZero calls resultCollection.Contains directly, so it only runs when
            // a collection was returned.
            if (resultCollection != null)
            {
                InitializeFactoryZero(resultCollection);
            }
            // The change flags and the start mode are stored with every save, whatever the data
            // set contained.
            AddDataItem("ConfigChanged", conChanged.ToString());
            AddDataItem("ZeroChanged", zeroChanged.ToString());
            AddDataItem("MVCalType", mvStartVal.ToString());

            // As-found factors are stored only for FRP and legacy FRP devices, although
            // CreateMVReport reads them for many types.
            if (Context.Device.IsFRPDevice || Context.Device.IsFRPLegacyDevice)
            {
                AddDataItem("SMVLPOMeterFactorAsFound", _AsFoundLPO.ToString());
                AddDataItem("SMVRPOMeterFactorAsFound", _AsFoundRPO.ToString());
            }
            // The formatter name tells report readers whether the software revision was shown with
            // three decimals (Modbus) or two.
            string swRevisionFormatter = Device.Identity.ConnectionType.Contains("modbus") ? "ThreeDecimalVersionFormatter" : "TwoDecimalVersionFormatter";
            // Connection types containing "modbus" get the three-decimal formatter. Every other
            // connection type gets the two-decimal formatter.
            AddDataItem("SWRevisionFormatter", swRevisionFormatter);
            _dbContext.Save();
            View.UpdateProgress(100);
            // Clearing this flag lets the next run build a fresh report when progress first shows
            // up.
            _IsReportCreated = false;
            return true;
        }

        /// <summary>
        /// Stores a FactoryZero data item. It prefers the device's stored factory offset when the
        /// data set has one. Otherwise, on non-HART devices, it computes the value from the flow
        /// cal factor. If neither applies, nothing is stored.
        /// </summary>
        private void InitializeFactoryZero(ItemValueResultCollection resultCollection)
        {
            if (resultCollection.Contains(nameof(Groups.FactoryFlowSignalOffsetAtZeroFlow)))
            {
                double value = 0;
                if (Double.TryParse(Convert.ToString(resultCollection[nameof(Groups.FactoryFlowSignalOffsetAtZeroFlow)].Value), out value))
                {
                    AddDataItem("FactoryZero", value.ToString());
                }

            }
            else  if (resultCollection.Contains(nameof(Groups.FlowCalFactor_Str10)))
            {
                if (!Device.IsFeatureEnabled("IsHart"))
                {
                    // Example: a cal factor string "1.23456789" is cut to "1.2345" and parsed as
                    // 1.2345.
                    double massFlowFactor = 0;
                    // Only the first six characters of the cal factor string are parsed. A string
                    // shorter than six characters makes Substring throw.
                    if (Double.TryParse(Convert.ToString(resultCollection[nameof(Groups.FlowCalFactor_Str10)].Value).Substring(0, 6), out massFlowFactor))
                    {
                        AddDataItem("FactoryZero", CalculateFactoryZero(massFlowFactor).ToString());
                    }
                }

            }
        }

        /// <summary>
        /// Computes the current factory zero from the device's cal factor on non-HART devices and
        /// caches it in factoryzero. HART devices get the cached value, which starts empty.
        /// </summary>
        private string FactoryZero()
        {
            if (!Device.IsFeatureEnabled("IsHart"))
            {
                Object factoryValue;
                Device.Read(nameof(Groups.FlowCalFactor_Str10), out factoryValue);
                double FlowCalFactor_Str10 = 0;
                // Only the first six characters are parsed here as well. A null factoryValue or a
                // string shorter than six characters throws.
                if (Double.TryParse(factoryValue.ToString().Substring(0, 6), out FlowCalFactor_Str10))
                {
                    string equation = CalculateFactoryZero(FlowCalFactor_Str10).ToString();
                    factoryzero = equation;
                }
            }
            return factoryzero;
        }

        /// <summary>
        /// Selects the factory fingerprint for mass flow on the device, reads its average and
        /// scales it by the cal factor. Any failed write or read, or an unparsable average, returns
        /// 0.
        /// </summary>
        private double CalculateFactoryZero(double massFlowFactor)
        {
            StatusCode status = StatusCode.Good;
            double meterFingerPrint = 0;
            double equation = 0;

            // The fingerprint type, units and PV index are written before the average is read, so
            // the value read matches this selection. The PV index write still runs when the units
            // write fails, but the read only happens if that last write succeeded.
            status = Device.Write("FingerPrintType", (long)Disposition.Factory);
            if (status.Code == StatusCode.Good.Code)
            {
                status = Device.Write("MeterFingerPrintUnits", (long)UnitCategory.Process);
            }
            // This write runs whether or not the units write succeeded, and its status replaces
            // the earlier one.
            status = Device.Write("MeterFingerPrintPVIndex", (long)IndexSelection.PVMassFlow);
            object fingerPrintVariable = null;
            if (status.Code == StatusCode.Good.Code)
            {
                status = Device.Read(nameof(Groups.FingerPrintVarAverage), out fingerPrintVariable);
            }
            if (status.Code == StatusCode.Good.Code)
            {
                if (Double.TryParse(Convert.ToString(fingerPrintVariable), out meterFingerPrint))
                {
                    if (massFlowFactor != 0)
                    {
                        // The factory zero is the average fingerprint value times 0.2777, divided
                        // by the flow cal factor. For example, an average of 10 with a factor of
                        // 2.5 gives 10 * 0.2777 / 2.5 = 1.1108. A factor of zero is skipped and 0
                        // is returned.
                        equation = meterFingerPrint * 0.2777 / massFlowFactor;
                    }
                }
            }
            return equation;
        }

        /// <summary>
        /// Converts a device Unix timestamp to a UTC Unix timestamp. Gen5 and FRP devices subtract
        /// the device zone offset and daylight hour the same way ConvertTimeToUtc does.
        /// </summary>
        internal long ConvertTimeFromUnixToUtc(long date)
        {
            DateTime dateTimeUtcNow;
            DateTime modifedDate = FromUnixTime(date);
            DateTime dateTimeFromUnix = modifedDate;
            
            
            if (Device.IsGen5Device || Device.IsFRPDevice)
            {
                float zoneOffset = Device.ReadValue<float>("TimeZoneUnits");
                int dayLightTimezone = Device.ReadValue<bool>("DayLightSavingsTime") ? 1 : 0;
                //if zoneOffset is +ve, minus zoneOffset from time
                zoneOffset *= -1;
                dayLightTimezone *= -1;
                // Example: 3600 seconds with TimeZoneUnits 1 and no daylight saving gives 3600 -
                // 3600 = 0 once converted back by ToUnixTime.
                dateTimeUtcNow = modifedDate.AddHours(zoneOffset).AddHours(dayLightTimezone);
            }
            else 
            {
                // Non-Gen5 and non-FRP devices convert using the PC's local time zone rather than
                // the device's zone settings.
                dateTimeUtcNow = TimeZoneInfo.ConvertTimeToUtc(dateTimeFromUnix);
            }
            return ToUnixTime(dateTimeUtcNow);
        }

        internal long ToUnixTime(DateTime date)
        {
            DateTime referenceDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Rounds to whole seconds from the Unix epoch. The date going in must already be UTC
            // for the result to be a UTC timestamp.
            return Convert.ToInt64((date - referenceDate).TotalSeconds);
        }
        
        /// <summary>
        /// Compares the zero and calibration values stored with the last run against the device's
        /// current values. It sets zeroChanged and configChanged and sends the status and message
        /// text to the view. It should run before a save, so the stored flags match this run.
        /// </summary>
        public void SetConfigurationChangeStatus()
        {
            string changedEntries = "";
            string changedEntries1 = "";
            bool status = false;
            bool status1 = false;
            int sequenceCount = 0;
            int sequenceCount1 = 0;
            string strmsg = string.Empty;
            // A last run number of 0 means there is no earlier run, so nothing is compared.
            int lastRunNumber = _MVDeviceData.RunNumber;
            try
            {
                if (lastRunNumber != 0)
                {
                    MVReport report = null;
                    // The final assembly numbers narrow the report lookup to this transmitter and
                    // core processor, in addition to the HART ID, sensor serial and device name.
                    string finalAssemblyNumber = Context.Device.ReadValue<string>(nameof(Groups.FinalAssemblyNumber));
                    string cpfinalAssemblyNumber = Context.Device.ReadValue<string>("CoreProcessorFinalAssemblyNumber");

                    // Reports are searched newest first, so when a run number repeats, the latest
                    // matching report is used.
                    foreach (MVReport r in _dbContext.GetReportCollection(_MVDeviceData.CPHartDeviceID, _MVDeviceData.SensorSerialNumber, Context.Device.DeviceName, finalAssemblyNumber, cpfinalAssemblyNumber, false).OrderByDescending(x => x.DateTime))
                    {
                        if (r.RunNumber == lastRunNumber)
                        {
                            report = r;
                            break;
                        }
                    }
                    // No matching report returns early, before either flag is reset, so both keep
                    // their earlier values.
                    if (report == null)
                    {
                        return;
                    }


                    List<MVData> DataItems = _dbContext.GetMVDataList(report);
                    if (DataItems == null)
                    {
                        return;
                    }
                    // The zero flag is reset only once a matching report and its data list are
                    // found.
                    zeroChanged = false;
                    foreach (MVData data in DataItems)
                    {
                        // Only the zero-related items take part in this first comparison.
                        if (data.Name == "FlowSignalOffsetAtZeroFlow" || data.Name == "FactoryZero")
                        {
                            DataItemDefinition dataItemDefinition = Device.GetDataItemDefinition(data.Name);
                            if (dataItemDefinition != null)
                            {
                                object TargetValue;
                                LanguageNeutralConvertor.ConvertValueToNativeType(dataItemDefinition.DataType, data.Value, out TargetValue);
                                data.Value = TargetValue.ToString();
                            }
                            else
                            {
                                data.Value = (data.Value == null) ? null : Convert.ToString(data.Value);
                            }
                            string value = "0";

                            // A stored FactoryZero is compared with the device's stored factory
                            // offset when the report also recorded that offset. Otherwise it is
                            // compared with a freshly computed factory zero.
                            if (data.Name == "FactoryZero")
                            {
                                if (_dbContext.GetMVData(report, "FactoryFlowSignalOffsetAtZeroFlow") != null)
                                {
                                    value = Device.ReadValue<string>("FactoryFlowSignalOffsetAtZeroFlow");
                                }
                                else
                                {
                                    value = FactoryZero();
                                }
                            }
                            else
                            {
                                value = Device.ReadValue<string>(data.Name);
                            }

                            // Both values are compared as strings after the stored value is
                            // converted to the item's native type. A difference in formatting
                            // alone therefore counts as a change.
                            if (data.Value != value)
                            {
                                sequenceCount = sequenceCount + 1;
                                status = true;
                                zeroChanged = true;
                                //Creating strMessage
                                strmsg = ResourceProvider.GetString("currenttestvalue");
                                // Each entry is formatted from the currenttestvalue resource with
                                // its sequence number, the item label, the current value, the
                                // label again and the stored value. Example: the second changed
                                // item gets sequence number 2.
                                strmsg = string.Format(strmsg, sequenceCount, Context.ResourceProvider.GetString(data.Name), Convert.ToString(value, Info), Context.ResourceProvider.GetString(data.Name), Convert.ToString(data.Value, Info));
                                changedEntries = changedEntries + strmsg;
                            }
                        }
                    }

                    // The view receives the zero-change status and all the zero entries joined
                    // without separators.
                    View.SetZeroChanged(status, changedEntries);

                    configChanged = false;
                    foreach (MVData data in DataItems)
                    {
                        // These calibration and density items form the config comparison, numbered
                        // separately from the zero entries.
                        if (data.Name == "FlowCalFactor_Str10" || data.Name == "FlowRateInternalDamping" || data.Name == "VolumeRateFactor" || data.Name == "DensityFactor" || data.Name == "DensityInternalDamping" || data.Name == "Density1" || data.Name == "Density2" || data.Name == "DensityCalConstant1" || data.Name == "DensityCalConstant2" || data.Name == "MassRateFactor" || data.Name == "DensityTemperatureCoefficient" || data.Name == "PressureCorrectionFactorForFlow" || data.Name == "PressureCorrectionFactorForDensity" || data.Name == "DensityFDCalibration")
                        {
                            DataItemDefinition dataItemDefinition = Device.GetDataItemDefinition(data.Name);
                            if (dataItemDefinition != null)
                            {
                                object TargetValue;
                                LanguageNeutralConvertor.ConvertValueToNativeType(dataItemDefinition.DataType, data.Value, out TargetValue);
                                data.Value = TargetValue.ToString();
                            }
                            else
                            {
                                data.Value = (data.Value == null) ? null : Convert.ToString(data.Value);
                            }
                            var value = Device.ReadValue<string>(data.Name);
                            // ReadValue returning null would throw here. The exception is caught
                            // below, and the config comparison stops partway through.
                            if (data.Value != value.ToString())
                            {
                                sequenceCount1 = sequenceCount1 + 1;
                                status1 = true;
                                configChanged = true;
                                strmsg = ResourceProvider.GetString("currenttestvalue");
                                strmsg = string.Format(strmsg, sequenceCount1, Context.ResourceProvider.GetString(data.Name), value, Context.ResourceProvider.GetString(data.Name), data.Value);
                                // Config entries are separated by new lines, unlike the zero
                                // entries.
                                changedEntries1 = changedEntries1 + strmsg + Environment.NewLine;
                            }

                        }
                    }
                    View.SetConfigChanged(status1,changedEntries1);
                }
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds one data item to the report the context currently holds, so AddReport must already
        /// have run. A null value is stored as null.
        /// </summary>
        private void AddDataItem(string itemName, object value)
        {
            MVData item = new MVData();
            item.Name = itemName;
            // Values are formatted with en-US culture, so stored numbers always use '.' as the
            // decimal separator whatever the PC's locale.
            item.Value = value == null ? null :Convert.ToString(value, Info);
            item.ReportID = _dbContext.Report.ID;
            item.MVReport = _dbContext.Report;
            _dbContext.AddDeviceData(item);
        }

        /// <summary>
        /// Writes the start mode and records it in mvStartVal and Device.MVMode, whether or not the
        /// write succeeded.
        /// </summary>
        private StatusCode StartMeterVerification(int starMVVal)
        {
            mvStartVal = starMVVal;
            // The written mode is kept in mvStartVal and later stored as MVCalType in the report
            // data.
            _StatusCode = Device.Write("EnableFCFVerification", starMVVal);
            Device.MVMode = starMVVal;
            return _StatusCode;
        }

        /// <summary>
        /// Acts as the start/abort toggle. It reads the algorithm state, starts a run when the
        /// state is Inactive, and aborts in any other state. Before starting, it asks about the
        /// held-at-fault and held-at-last output states when the view reports them.
        /// </summary>
        public void DoMeterVerification()
        {
            if (IsMVBasicLicense)
            {
                IsMVInitiated = true;
                View.ShowPreviousTestResult(IsMVInitiated);
            }
            int algorithmState;
            _StatusCode = GetAlgorithmState(out algorithmState);
            bool bDo = false;
            if (algorithmState == (int) AlgorithmState.Inactive)
            {
                int gerStateCode = 0;
                // Answering No to either prompt re-enables the button and returns without writing
                // anything to the device.
                if (View.GetHeldatFaultState())
                {
                    // 5700 Modbus devices with software revision 181 skip both output-state
                    // prompts, and the output state is left unchanged.
                    if (Context.Device.Identity.DeviceTypeCode != DeviceType.at410Device5700 || SoftRev != 181 || !Context.Device.IsFeatureEnabled("IsModbus"))
                    {
                        MessageBoxResults result = ProlinkMessageBox.Show(IsOnlineSupported ? ResourceProvider.GetString("IDS_FCFV_FAULT_CFG_MSG") : ResourceProvider.GetString("IDS_FCFV_FAULT_VALUE_CFG_MSG"), title, MessageBoxButtons.NoYes, MessageBoxImage.Warning);
                        if (result == MessageBoxResults.No)
                        {
                            View.SetButtonState(true);
                            return;
                        }
                        // Code 1 holds outputs at the fault value during the run. Code 0, set in
                        // the branch below, holds them at the last value. If both prompts are
                        // answered Yes, the last-value choice wins.
                        gerStateCode = 1;
                        bDo = true;
                    }
                }
                if (View.GetHeldatLastState())
                {
                    if (Context.Device.Identity.DeviceTypeCode != DeviceType.at410Device5700 || SoftRev != 181 || !Context.Device.IsFeatureEnabled("IsModbus"))
                    {
                        MessageBoxResults result = ProlinkMessageBox.Show(IsOnlineSupported ? ResourceProvider.GetString("IDS_FCFV_LAST_CFG_MSG") : ResourceProvider.GetString("IDS_FCFV_LAST_VALUE_CFG_MSG"), title, MessageBoxButtons.NoYes, MessageBoxImage.Warning);
                        if (result == MessageBoxResults.No)
                        {
                            View.SetButtonState(true);
                            return;
                        }
                        gerStateCode = 0;
                        bDo = true;
                    }
                }

                // The output state is written only when a prompt was accepted. Without a prompt,
                // the start depends on the status from the algorithm-state read.
                if (bDo)
                {

                    _StatusCode = SetFCFVOutPutState(gerStateCode);
                }
                // The test only starts when the algorithm state was read and any output-state
                // write succeeded.
                if (_StatusCode.Code == StatusCode.Good.Code)
                {
                    // BeforeMVStart disables back, next and the run counter for as long as the run
                    // lasts.
                    SetNavigationWorkFlow(WorkFlowName.BeforeMVStart);
                    // Lite licenses start without a report. One is created later, from progress
                    // updates or during the save.
                    if (!IsLiteLicense)//Form Report for fullLicense User
                    {
                        CreateMVReport();
                        _IsReportCreated = true;
                    }
                    StartMeterVerification();
                }
            }
            else
            {
                AbortMeterVerification();
            }
        }

        /// <summary>
        /// Reads the algorithm state. A value that does not parse sets the status to Bad and leaves
        /// algState at 0.
        /// </summary>
        private StatusCode GetAlgorithmState(out int algState)
        {
            Object algorithmState;
            _StatusCode = Device.Read(nameof(Groups.AlgorithmState), out algorithmState);
            if (!Int32.TryParse(Convert.ToString(algorithmState), out algState))
            {
                _StatusCode = StatusCode.Bad;
            }
            return _StatusCode;
        }

        /// <summary>
        /// Writes the held output state for the run: 1 for the fault value, 0 for the last value,
        /// as chosen in DoMeterVerification.
        /// </summary>
        private StatusCode SetFCFVOutPutState(int outputState)
        {
            _StatusCode = Device.Write(nameof(Groups.OutputStateDuringFCFV), outputState);
            return _StatusCode;
        }

        /// <summary>
        /// Starts a new run or continues one, depending on the view. A rejected write shows an
        /// error with the device's write-protection reason and the current local time.
        /// </summary>
        private void StartMeterVerification()
        {
            int mval = View.GetContinueState() ? (int)MeterVerificationMode.ContinueMeterVerification : (int)MeterVerificationMode.StartMeterVerification;
            _StatusCode = StartMeterVerification(mval);
            if (_StatusCode.Code != StatusCode.Good.Code)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Requests an abort and returns the write status. Device.MVMode is updated even if the
        /// write fails.
        /// </summary>
        internal StatusCode AbortMeterVerification()
        {
            isStartSMV = false;
            int mval = 0;
            // Gen5 and FRP devices need an explicit abort mode. Other devices abort when 0 is
            // written.
            if (Device.IsGen5Device || Device.IsFRPDevice)
            {
                mval = (int)MeterVerificationMode.AbortMeterVerification;
            }
            _StatusCode = Device.Write("EnableFCFVerification", mval);
            Device.MVMode = mval;
            return _StatusCode;
        }

        /// <summary>
        /// Delegates to the parameterless abort, and the returned status is discarded.
        /// </summary>
        internal void AbortMeterVerification(bool IsViewtoCloseAfterAbort)
        {
            AbortMeterVerification();
        }
        #endregion

        #region Interface Implementation              
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged synchronously, so the setter blocks until the handlers finish on
        /// the target context. Any exception from a handler is logged and not rethrown.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                try
                {
                    // Property changes are raised synchronously on the current context if there is
                    // one. Otherwise they are marshalled to the UI thread, because subscription
                    // callbacks arrive on other threads.
                    if (SynchronizationContext.Current != null)
                    {
                        SynchronizationContext.Current.Send(state => PropertyChanged(this, new PropertyChangedEventArgs(propertyName)), null);
                    }
                    else if (PropertyChanged != null)
                    {
                        UIThreadContext.UIContext.Send(state => PropertyChanged(this, new PropertyChangedEventArgs(propertyName)), null);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Terminal Image Could not found", e);
                }
            }
        }
        #endregion

        /// <summary>
        /// Back navigation flag. SetNavigationWorkFlow and the abort wait in
        /// ReportVerificationStatus both change it.
        /// </summary>
        public bool IsBackEnabled
        {
            get
            {
                return _IsBackEnabled;
            }
            set
            {
                _IsBackEnabled = value;
                OnPropertyChanged("IsBackEnabled");
            }
        }

        /// <summary>
        /// Next navigation flag. Only SetNavigationWorkFlow changes it in this class.
        /// </summary>
        public bool IsNextEnabled
        {
            get
            {
                return _IsNextEnabled;
            }
            set
            {
                _IsNextEnabled = value;
                OnPropertyChanged("IsNextEnabled");
            }
        }

        bool _IsBackEnabled = false;
        bool _IsNextEnabled = false;

        /// <summary>
        /// Sets which navigation buttons are enabled for each workflow stage. ShowReport leaves
        /// IsRunCounterExists unchanged.
        /// </summary>
        private void SetNavigationWorkFlow(WorkFlowName workFlowName)
        {
            switch (workFlowName)
            {
                case WorkFlowName.BeforeMVStart:
                    IsBackEnabled = false;
                    IsNextEnabled = false;
                    IsRunCounterExists = false;
                    break;
                case WorkFlowName.AfterMVComplete:
                case WorkFlowName.ShowGraph:
                    IsBackEnabled = true;
                    IsNextEnabled = true;
                    IsRunCounterExists = true;
                    break;
                case WorkFlowName.ShowReport:
                    IsBackEnabled = false;
                    IsNextEnabled = false;
                    break;
                case WorkFlowName.AfterAbort:
                case WorkFlowName.MVFailedOffline:
                    IsBackEnabled = true;
                    IsNextEnabled = false;
                    IsRunCounterExists = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Creates the bindable data item.
        /// </summary>
        /// <param name="ItemName">Name of the item.</param>
        /// <returns></returns>
        public DataItem CreateBindableDataItem(string ItemName)
        {
            return GetOrCreateBindableDataItem(ItemName);
        }
    }

}
