/*
 * Collects the customer and test identification for a meter verification run and, on live devices,
 * shows progress while device history is synced into the verification database. The constructor
 * picks a simulation or live view model, registers it in the container, applies localized labels
 * and, in live mode, pre-fills the fields from the latest stored report. On Loaded the live sync
 * is started once, the location fields are shown or hidden by report format, and the
 * previous-result and Next buttons may be set. ShowStatus receives sync progress, moves it onto
 * the UI thread, and re-evaluates those buttons when the sync completes. CheckSyncDataAvl is a
 * feature that reports whether verification data is stored in the database or is newer in the
 * device.
 */
using System;
using NLog;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using ProLink.Core.UI;
using System.Collections.Generic;
using Unity;
using ProLink.DataEntityLibrary;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for MVCustomerInfoPage.xaml
    /// </summary>
    public partial class MVCustomerInfoPage : UserControl, IMVCustomerInfoPage
    {
        /// <summary>
        /// Has the same signature as ShowStatus, so ShowStatus can re-invoke itself through the
        /// dispatcher when it is called from a non-UI thread.
        /// </summary>
        private delegate void ShowSyncStatusDelegete(bool isSyncCompleted, int current, int total);

        ClientNDDADevice _Device;        
        /// <summary>
        /// To check whether the DB sync is kicked off the first time when the page is loaded
        /// While navigating back from the MV workflow, the MV start page is loaded which causes the DB sync logic to run again
        /// Checking this variable prevents it
        /// </summary>
        private bool _DBSyncInitiatedFirstTime = false;
        /// <summary>
        /// Used to register the chosen view model and to resolve the resource provider.
        /// </summary>
        private IUnityContainer _container;        
        /// <summary>
        /// Resolved in the constructor before Applylabels and ShowStatus read localized strings
        /// from it.
        /// </summary>
        private IResourceProvider ResourceProvider;
        /// <summary>
        /// Context is used for dialog related infromation
        /// </summary>
        private IDeviceContext _Context;
        /// <summary>
        /// Data access object
        /// </summary>
        MeterVerificationContext _dbContext;
        /// <summary>
        /// Logger
        /// </summary>
        readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Decides which view model is built and whether Next writes the fields to shared settings
        /// or to the device.
        /// </summary>
        public bool IsSimulation;
        private MVDeviceData _DeviceInfo;
        MVCutomerInfoViewModel viewModel;
        MVCutomerInfoSimulationViewModel simulationViewModel;
        /// <summary>
        /// Starts true, so a live page counts as syncing until ShowStatus reports completion or
        /// EnableViewPreviousTestResultOption sees the device's IsStopSync set.
        /// </summary>
        private bool isDBSynching = true;

        public bool IsDBSynching
        {
            get { return isDBSynching; }
            set { isDBSynching = value; }
        }

        //This is defined to disable the next button when the sync table is empty.

        public MVCustomerInfoPage(IUnityContainer unityContainer, ClientNDDADevice device, MVDeviceData deviceData, IDeviceContext context, bool isSimulation)
        {
            _container = unityContainer;
            _Device = device;
            _DeviceInfo = deviceData;
            // The page opens its own database context; the live view model gets the same instance,
            // and ReadcustomerInformation and EnableViewPreviousTestResultOption query through it.
            _dbContext = new MeterVerificationContext();
            _Context = context;
            IsSimulation = isSimulation;
            // Must run before grdpanel and btnNext are used, because the named XAML elements are
            // created here.
            InitializeComponent();
            if (IsSimulation)
            {
                this.isDBSynching = false; // no need to sync when simulation, buttons wont be disabled.
                simulationViewModel = new MVCutomerInfoSimulationViewModel(this, _Device, deviceData, null);
                // Registering the instance lets other code resolve this same simulation view model
                // from the container.
                _container.RegisterInstance<MVCutomerInfoSimulationViewModel>(simulationViewModel);
                this.grdpanel.DataContext = simulationViewModel;
                this.btnNext.IsEnabled = true;
            }
            else
            {
                if (_Device.IsFeatureEnabled("IsValnelio") && !_Device.IsFeatureEnabled("IsMCValnelioV623"))
                {
                    // The IsValnelio variant without IsMCValnelioV623 does not sync, so it must not be
                    // treated as syncing.
                    this.isDBSynching = false;// no need to sync when it not Coriolis, buttons wont be disabled.
                }
                viewModel = new MVCutomerInfoViewModel(this, _Device, _dbContext, deviceData, null);
                _container.RegisterInstance<MVCutomerInfoViewModel>(viewModel);
                // Cleared before the sync that starts on Loaded; StopSyncProcess later sets it to
                // true.
                viewModel.IsStopSync = false;
                this.grdpanel.DataContext = viewModel;
            }
            if (_container != null)
            {
                ResourceProvider = _container.Resolve<IResourceProvider>();
            }
            // Runs after ResourceProvider is resolved, since every label is read from it.
            Applylabels();
            if (!IsSimulation)
                ReadcustomerInformation();

            // The sync waits until Loaded; the handler stays attached and runs on every load,
            // which is why _DBSyncInitiatedFirstTime guards the sync start.
            this.Loaded += MVCustomerInfoPage_Loaded;

        }
        /// <summary>
        /// Event to capture loaded event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MVCustomerInfoPage_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The simulation path never creates viewModel, so it must skip this call.
                if (!_DBSyncInitiatedFirstTime && !IsSimulation)
                {
                    viewModel.StartSyncingDeviceHistoryData();
                   _DBSyncInitiatedFirstTime = true;
                }

                // The "NewSmvReport" format shows the location and application service fields and
                // grows the customer group box from 130 to 180.
                if (ProLinkSettings.ProlinkSmvReportFormat == "NewSmvReport")
                {
                    CustomerIdentification.Height =180;
                    lblAppService.Visibility =Visibility.Visible;
                    txtAppService.Visibility = Visibility.Visible;
                    lblLoc.Visibility = Visibility.Visible;
                    txtLocation.Visibility = Visibility.Visible;
                }
                else
                {
                    CustomerIdentification.Height = 130;
                    lblAppService.Visibility = Visibility.Collapsed;
                    txtAppService.Visibility = Visibility.Collapsed;
                    lblLoc.Visibility = Visibility.Collapsed;
                    txtLocation.Visibility = Visibility.Collapsed;
                }
                // it will check either there is test data or not present in the prover
                if ((_DeviceInfo.IsOnlineSupported == false && !IsSimulation) || (!_Device.IsFeatureEnabled("IsMCValnelioV623") && _Device.IsFeatureEnabled("IsValnelio")))
                {
                    EnableViewPreviousTestResultOption();
                }
            }
            catch (Exception exx)
            {
                // The exception is logged and swallowed, so a failure here leaves the page loaded
                // with its current button states.
                log.Error("Exception Captured", exx);
            }
        }

        /// <summary>
        /// Looks up stored reports by CP HART device ID, sensor serial number, device name and both
        /// assembly numbers, and enables View Previous Result when any are found. Next is then tied
        /// to the device's IsStopSync flag, which ShowStatus sets when the sync completes.
        /// </summary>
        private void EnableViewPreviousTestResultOption()
        {
            var _Fiancialassemable =
                       _Device.ReadValue<String>("FinalAssemblyNumber");
            var _CoreProcassemable =
                       _Device.ReadValue<String>("CoreProcessorFinalAssemblyNumber");
            List<MVReport> reportCollection = null;
            if (_Device.IsGen5Device || _Device.IsFRPDevice)
            {
                var TimeZoneSettings = _Device.ReadValue<float>("TimeZoneUnits");
                var DaylightSettings = _Device.ReadValue<bool>("DayLightSavingsTime");
                // Gen5 and FRP devices use the CPID variant of the report query; other devices use
                // GetReportCollection.
                reportCollection = _dbContext.GetReportCollectionCPID(_DeviceInfo.CPHartDeviceID, _DeviceInfo.SensorSerialNumber, _Device.DeviceName, _Fiancialassemable, _CoreProcassemable, true);
            }
            else
            {
                reportCollection = _dbContext.GetReportCollection(_DeviceInfo.CPHartDeviceID, _DeviceInfo.SensorSerialNumber, _Device.DeviceName, _Fiancialassemable, _CoreProcassemable, true);
            }
            if (reportCollection != null && reportCollection.Count > 0)
            {
                // For device type code 78, finding reports is not enough; the IsFRPSuccess feature
                // decides the button.
                if (_Device.Identity.DeviceTypeCode == 78)
                {
                    btnViewPreviousResult.IsEnabled = _Device.IsFeatureEnabled("IsFRPSuccess");
                }
                else
                {
                    btnViewPreviousResult.IsEnabled = true;

                }
            }
            else
            {
                btnViewPreviousResult.IsEnabled = false;
            }

            // Next stays disabled while the device has not been told the sync stopped, so the user
            // cannot leave mid-sync.
            if (!_Device.IsStopSync)
            {
                btnNext.IsEnabled = false;
                isDBSynching = true;
            }
            else
            {
                btnNext.IsEnabled = true;
                isDBSynching = false;
            }
        }

        /// <summary>
        /// Shifts each report time by currentZone hours plus daylightSettings hours. For example,
        /// 10:00 with zone -5 and daylight 1 becomes 06:00. The same items are changed in place and
        /// returned in a new list; an empty input gives an empty list.
        /// </summary>
        public List<MVReport> ConvertToDeviceTimeZone(List<MVReport> reportCollection, float currentZone, int daylightSettings)
        {
            List<MVReport> result = new List<MVReport>();
            if (reportCollection.Count > 0)
            {
                foreach (var item in reportCollection)
                {
                    var time = Convert.ToDateTime(item.DateTime);
                    var date = time.AddHours(currentZone).AddHours(daylightSettings);
                    item.DateTime = date;
                    result.Add(item);
                }
            }
            return result;

        }

        /// <summary>
        /// Treats each stored time as UTC and converts it to the machine's local zone, changing the
        /// items in place.
        /// </summary>
        public List<MVReport> ConvertToSystemTimeZone(List<MVReport> reportCollection)
        {
            List<MVReport> result = new List<MVReport>();
            if (reportCollection.Count > 0)
            {
                foreach (var item in reportCollection)
                {
                    // The kind is forced to Unspecified because ConvertTimeFromUtc throws for a
                    // DateTime whose Kind is Local.
                    var date = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(Convert.ToDateTime(item.DateTime), DateTimeKind.Unspecified), TimeZoneInfo.Local);
                    item.DateTime = date;
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Takes the latest report for this device and sensor. Its test info is copied only when
        /// BaselineCount is null; otherwise the shared fields are reset. If that report has no test
        /// info, the shared settings keep their earlier values. In every case the text boxes are
        /// then filled from ProLinkSettings.CustomerInformation.
        /// </summary>
        private void ReadcustomerInformation()
        {
            MVReport validTestInfoReport = new MVReport();
            validTestInfoReport = _dbContext.GetLatestReport(_DeviceInfo.CPHartDeviceID, _DeviceInfo.SensorSerialNumber);

            if (validTestInfoReport != null && validTestInfoReport.BaselineCount == null)
            {
                MVTestInfo testInfo = _dbContext.GetTestInfo(validTestInfoReport);
                if (testInfo != null)
                {
                    ProLinkSettings.CustomerInformation.InstrumentOwner = testInfo.InstrumentOwner;
                    ProLinkSettings.CustomerInformation.Company = testInfo.Company;
                    ProLinkSettings.CustomerInformation.Telephone = testInfo.Telephone;
                    ProLinkSettings.CustomerInformation.ContactName = testInfo.TestedBy;
                    ProLinkSettings.CustomerInformation.TestName = testInfo.TestName;
                    ProLinkSettings.CustomerInformation.Note = testInfo.Note;
                    ProLinkSettings.CustomerInformation.Location = testInfo.Location;
                    ProLinkSettings.CustomerInformation.Application_Service = testInfo.AppService;
                }
            }
            else
            {
                // Each field is reset to a single space, not an empty string.
                ProLinkSettings.CustomerInformation.InstrumentOwner = " ";
                ProLinkSettings.CustomerInformation.Company = " ";
                ProLinkSettings.CustomerInformation.Telephone = " ";
                ProLinkSettings.CustomerInformation.ContactName = " ";
                ProLinkSettings.CustomerInformation.TestName = " ";
                ProLinkSettings.CustomerInformation.Note = " ";
                ProLinkSettings.CustomerInformation.Location = " ";
                ProLinkSettings.CustomerInformation.Application_Service = " ";
            }
            this.txtInstrumentOwner.Text = ProLinkSettings.CustomerInformation.InstrumentOwner;
            this.txtCompany.Text = ProLinkSettings.CustomerInformation.Company;
            this.txtTelephone.Text = ProLinkSettings.CustomerInformation.Telephone;
            this.txtTestName.Text = ProLinkSettings.CustomerInformation.TestName;
            this.txtContactName.Text = ProLinkSettings.CustomerInformation.ContactName;
            this.txtNotes.Text = ProLinkSettings.CustomerInformation.Note;
            this.txtLocation.Text = ProLinkSettings.CustomerInformation.Location;
            this.txtAppService.Text = ProLinkSettings.CustomerInformation.Application_Service;

        }

        /// <summary>
        /// Copies the text boxes back into the shared ProLinkSettings.CustomerInformation for the
        /// live workflow.
        /// </summary>
        private void WritecustomerInformation()
        {
            ProLinkSettings.CustomerInformation.InstrumentOwner = this.txtInstrumentOwner.Text;
            ProLinkSettings.CustomerInformation.Company = this.txtCompany.Text;
            ProLinkSettings.CustomerInformation.Telephone = this.txtTelephone.Text;
            ProLinkSettings.CustomerInformation.TestName = this.txtTestName.Text;
            ProLinkSettings.CustomerInformation.ContactName = this.txtContactName.Text;
            ProLinkSettings.CustomerInformation.Note = this.txtNotes.Text;
            ProLinkSettings.CustomerInformation.Location = this.txtLocation.Text;
            ProLinkSettings.CustomerInformation.Application_Service = this.txtAppService.Text;

        }

        /// <summary>
        /// In simulation the same fields are written to the device as named values instead of
        /// shared settings.
        /// </summary>
        private void WriteSimulatedCustomerInformation()
        {
            _Device.Write("InstrumentOwner", this.txtInstrumentOwner.Text);
            _Device.Write("Location", this.txtLocation.Text);
            _Device.Write("Application_Service", this.txtAppService.Text);
            _Device.Write("ContactName", this.txtContactName.Text);
            _Device.Write("Company", this.txtCompany.Text);
            _Device.Write("Telephone", this.txtTelephone.Text);
            _Device.Write("TestName", this.txtTestName.Text);
            _Device.Write("Note",this.txtNotes.Text);
        }

        /// <summary>
        /// To apply Labels
        /// </summary>
        private void Applylabels()
        {
            SensorIdentification.Header = ResourceProvider.GetString("MeterVerification_SensorIdentification");
            txtSensorSerialNumber.Text = ResourceProvider.GetString("MeterVerification_SensorSlNo");
            txtSensorModel.Text = ResourceProvider.GetString("SensorModel");
            CustomerIdentification.Header = ResourceProvider.GetString("CustomerIdentification");
            txtInstrumentOwn.Text = ResourceProvider.GetString("InstrumentOwner");
            txtContactNam.Text = ResourceProvider.GetString("ContactNameOrTestedBy");
            txtCompanyName.Text = ResourceProvider.GetString("MeterVerification_Company");
            txtTele.Text = ResourceProvider.GetString("MeterVerification_Telephone");
            TestDefinition.Header = ResourceProvider.GetString("TestDefinition");
            TestName.Text = ResourceProvider.GetString("TestName");
            Notes.Text = ResourceProvider.GetString("ReportNotes");
            btnBack.Content = ResourceProvider.GetString("Back");
            btnNext.Content = ResourceProvider.GetString("Next");
            btnCancel.Content = ResourceProvider.GetString("PerformLoopTestWizard_btnCancel");
            btnViewPreviousResult.Content = ResourceProvider.GetString("PerformLoopTestWizard_ViewPreviousTestResult");
            lblLoc.Text = ResourceProvider.GetString("location");
            lblAppService.Text = ResourceProvider.GetString("application_service");


        }

        public void SetSensorSerialNumber(string serialNumber)
        {
            lblSensorSlNo.Text = serialNumber;
        }

        /// <summary>
        /// In simulation the model is trimmed and shown. In live mode it is shown only when its
        /// first character is a letter or digit; for example "\0\0" fails this check and leaves the
        /// label unchanged. Null or empty input never changes the label.
        /// </summary>
        public void SetSensorModel(string model)
        {
            if (!String.IsNullOrEmpty(model))
            {
                if (IsSimulation)
                {
                    lblSensorModel.Text = model.Trim();
                }
                else
                {
                    var val = model.FirstOrDefault();
                    if (val != '\0' && Char.IsLetterOrDigit(val))
                    {
                        lblSensorModel.Text = model;
                    }
                }
            }
        }

        public void HideSensorModelControls()
        {
            lblSensorModel.IsEnabled = false;
        }

        /// <summary>
        /// Ignores reports where current exceeds total. On completion it clears the progress text,
        /// marks the sync finished on the page and on the device, and re-evaluates the buttons.
        /// Otherwise it shows a 1-based count, so current 0 with total 5 shows 1 and 5.
        /// </summary>
        public void ShowStatus(bool isSyncCompleted, int current, int total)
        {
            if (current > total)
                return;
            // update status on UI (canvas and according to status).
            if (lblSyncProgress.Dispatcher.CheckAccess())
            {
                if (isSyncCompleted)
                {
                    lblSyncProgress.Text = string.Empty;
                    isDBSynching = false;
                    _Device.IsStopSync = true;
                    this.EnableViewPreviousTestResultOption();
                }
                else
                {
                    if(!_Device.IsBackgroundSyncCall)
                    {
                        // When the sync is not a background call, each progress update pauses the
                        // UI thread for one second before the label changes.
                        System.Threading.Thread.Sleep(1000);
                    }
                    String strPrompt = ResourceProvider.GetString("IDS_FCFV_THREAD_MSG");
                    lblSyncProgress.Text = String.Format(strPrompt, current + 1, total);
                    isDBSynching = true;
                    _Device.IsStopSync = false;
                    // isSyncCompleted is always false in this branch, so View Previous Result is
                    // disabled while the sync runs.
                    btnViewPreviousResult.IsEnabled = isSyncCompleted;

                }
            }
            else
                lblSyncProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new ShowSyncStatusDelegete(this.ShowStatus), isSyncCompleted, current, total);
        }

        /// <summary>
        /// The ContactName box maps to TestedBy, matching how ReadcustomerInformation fills it.
        /// </summary>
        public MVTestInfo GetTestInfo()
        {
            return new MVTestInfo
            {
                InstrumentOwner = this.txtInstrumentOwner.Text,
                Company = this.txtCompany.Text,
                Telephone = this.txtTelephone.Text,
                TestName = this.txtTestName.Text,
                TestedBy = this.txtContactName.Text,
                Note = this.txtNotes.Text,
                Location = this.txtLocation.Text,
                AppService = this.txtAppService.Text
            };
        }

        void MVOwnerInfoControls_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// To cancel the current test
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only writes a log entry; no state is changed here.
            log.Info("MVCustomerInfoPage.xaml.cs:: MVCustomerInfoPage: btnCancel_Click()");
        }

        /// <summary>
        /// Saves the fields only; this handler does no navigation.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            
            if (!IsSimulation)
            {
                WritecustomerInformation();
            }
            else
            {
                WriteSimulatedCustomerInformation();
            }
        }

        private void btnViewPreviousResult_Click(object sender, RoutedEventArgs e)
        {
            if (_Context != null)
            {
                // The launcher is started by name through the context's use case controller; with
                // no context nothing happens.
                _Context.UseCaseController.LaunchLauncher("PreviousTestResultLauncher");
            }
        }

        //This is for stop sync process while user select back option.

        public void StopSyncProcess()
        {
            // Tells the live view model to stop syncing and leaves the page flagged as syncing.
            viewModel.IsStopSync = true;
            this.IsDBSynching = true;
           
        }
    }

    /// <summary>
    /// A device feature that is enabled when verification reports are already stored, or when the
    /// device holds a run number newer than the highest one stored.
    /// </summary>
    public class CheckSyncDataAvl : FeatureBase, IFeature
    {

        /// <summary>
        /// Used as the modulus that wraps the device's last run index into the range 0 to 19.
        /// </summary>
        private readonly int MaxCount = 20;

        private readonly MeterVerificationContext _dbContext;
        private readonly MVDeviceData _deviceInfo;
        private int _maxRunNum;
        /// <summary>
        /// Persists between calls; if writing the datalog index fails, the previously read run
        /// number (initially 0) is compared instead.
        /// </summary>
        private UInt16 _syncRunNumber;


        public Dictionary<string, Object> OldValueDic { get; set; }

        public Dictionary<string, Object> CurrentValueDic { get; set; }

        public bool _isMvDataExist = false;
        public bool isDataPresent = false;
        public bool _isFeatureEnabled = false;

        /// <summary>
        /// The feature is evaluated once during construction and again on each IsFeatureEnabled
        /// query.
        /// </summary>
        public CheckSyncDataAvl(string value, ClientNDDADevice device)
            : base(value, device)
        {
            _dbContext = new MeterVerificationContext();
            _deviceInfo = new MVDeviceData(device);
            Initialize();
        }

        private void Initialize()
        {
            Checksyncdata();
        }

        /// <summary>
        /// Stored reports decide the result first. The device is queried only when nothing is
        /// stored and the device is not the IsValnelio variant without IsMCValnelioV623.
        /// </summary>
        public void Checksyncdata()
        {
            if (_Device.IsGen5Device || _Device.IsFRPDevice)
            {
                isDataPresent = _dbContext.ISMVDataExistGen5(_deviceInfo.CPHartDeviceID, _deviceInfo.SensorSerialNumber);
            }
            else
            {
                isDataPresent = _dbContext.ISMVDataExist(_deviceInfo.CPHartDeviceID, _deviceInfo.SensorSerialNumber);
            }
            _isMvDataExist = false;
            // Starts from the stored-data result, so stored reports enable the feature without
            // querying the device.
            _isFeatureEnabled = isDataPresent;
            if (!isDataPresent)
            {
                // Uses the same exclusion as the page: IsValnelio without IsMCValnelioV623 never
                // queries the device.
                if (!_Device.IsFeatureEnabled("IsValnelio") || _Device.IsFeatureEnabled("IsMCValnelioV623"))
                {
                    _isFeatureEnabled = SyncDataAvailInDevice();
                }
            }
        }

        /// <summary>
        /// The name argument is not used; each call queries the database again and possibly the
        /// device.
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            Checksyncdata();

            return _isFeatureEnabled;
        }

        /// <summary>
        /// Selects a datalog index, writes it to the device, reads that record's run number, and
        /// compares it with the highest run number stored online for this device. Non-Gen5, non-FRP
        /// devices always use index 0.
        /// </summary>
        public bool SyncDataAvailInDevice()
        {
            int FCFVSync_RecordIndexNumber = 0;
            if (_Device.IsGen5Device || _Device.IsFRPDevice)
            {
                var lastIndex = _Device.ReadValue<UInt16>("LastMVRunIndexNumber");
                // The value is taken modulo 20, so a last index of 23 selects 3 and a last index
                // of 5 selects 5.
                FCFVSync_RecordIndexNumber = (MaxCount + lastIndex) % MaxCount;
            }
            if (StatusCode.IsGood(_Device.Write("FCFVDatalog_Index", FCFVSync_RecordIndexNumber)))
            {
                // The run number is read only after the index write reports a good status.
                _syncRunNumber = _Device.ReadValue<UInt16>("FCFVDatalog_RunNumber");
            }

            _maxRunNum = _dbContext.GetOnlineMaxRunNumber(_deviceInfo.CPHartDeviceID,
                _deviceInfo.SensorSerialNumber, _Device.DeviceName);

            // A device run newer than any stored run means there is data to sync; Checksyncdata
            // resets _isMvDataExist to false before this call.
            if (_syncRunNumber > _maxRunNum)
            {
                _isMvDataExist = true;
            }
            return _isMvDataExist;
        }


    }

}
