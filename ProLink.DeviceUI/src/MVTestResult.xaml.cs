/*
 * Shows the latest meter verification result for one device and sensor, draws a stiffness chart
 * from the stored reports, and exports the stored run history to a tab-separated file. Each
 * constructor resolves or creates a MeterVerificationContext, builds a view model and hooks
 * Loaded. Loaded picks the latest report, sets the Next or Finish workflow and starts a one-second
 * timer whose tick calls LoadGraph on the UI thread; in some previous-result cases the graph is
 * instead drawn by ShowStatus when the device history sync reports completion. LoadGraph fills the
 * chart, sets the pass, fail or abort banner and saves the chart image. Export runs CreateHeader
 * and then WriteData, which share the _CSVData buffer, the culture date patterns and the column
 * count CSVHeader_Length.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Gigasoft.ProEssentials;
using Gigasoft.ProEssentials.Enums;
using Unity;
using System.ComponentModel;
using NLog;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Threading;
using System.Data.Linq;
using ViewModel = ProLink.DeviceUI.MVCutomerInfoViewModel;
using DbLinq.Data.Linq;
using IValueFormatter = ProLink.Core.IValueFormatter;



namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for MVTestResult.xaml
    /// </summary>
    public partial class MVTestResult : UserControl, INotifyPropertyChanged, IMVGraphPage
    {
        /// <summary>
        /// Only reports whose SourceType equals this value are checked for a zero abort code when
        /// SetNavigationWorkFlow looks through the whole report collection.
        /// </summary>
        const int ProLink_Initiated = 1;
        IResourceProvider ResourceProvider;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private ClientNDDADevice _Device;
        private IUnityContainer _container;                
        /// <summary>
        /// Store of verification reports and their data entries. WriteData replaces it with a new
        /// MeterVerificationContext before exporting, and later calls use that new instance.
        /// </summary>
        private MeterVerificationContext _dbContext = null;
        public MVDeviceData _MvDeviceInfo;
        /// <summary>
        /// Newest report for the device's CPHartDeviceID and sensor serial number, or null when
        /// there is none. It is fetched again on Loaded, on sync completion and at export, and
        /// SetNavigationWorkFlow and SetMeterVerificationResult read it.
        /// </summary>
        MVReport _LatestReport;
        /// <summary>
        /// Set only by the simulation constructor. It makes LoadGraph draw the simulated chart,
        /// skips the report-based navigation on Loaded, forces the pass banner and skips StopSync
        /// on unload, because that constructor creates no MVCutomerInfoViewModel.
        /// </summary>
        public bool isSimulation = false;

        /// <summary>
        /// Resource keys of the 31 export columns, in the same order in which WriteData appends
        /// values for each report. Each key is looked up in ResourceProvider to build the header
        /// row, and GetHeaders assigns the same list again.
        /// </summary>
        private string[] header = { "RunNumber", "AlertDateTime", "CorrectedLPO", "CorrectedRPO",
                                   "LPOMF", "RPOMF", "SMVResult", "Symmetry",
                                   "DeadBandLimit", "SymmetryLimit", "DriveGainPercent",
                                   "LiveZeroCustomer", "TemperatureCustomer", "DensityCustomer",
                                   "LPOCI", "RPOCI", "SymCI", "LPOMass", "RPOMass",
                                   "LPOFiltered", "RPOFiltered", "LPORawStiffness", "RPORawStiffness", "Damping", 
                                   "AbortCode", "SensorSerialNumberSN", "SensorType", "ProLinkVersion","ECPSWVersion", "TransmitterSWVersion","SmartMeterVerificationMode"};

        

        /// <summary>
        /// Shared export buffer. CreateHeader and GetDeviceInfo write the preamble and the header
        /// row, WriteData appends one row per report and writes the buffer to disk. ExportToCSV
        /// clears it first, so text left from an export that returned early never reaches the next
        /// file.
        /// </summary>
        StringBuilder _CSVData = new StringBuilder();
         string _ImagePath = "";
        /// <summary>
        /// Bound by the result panel. Setting it raises PropertyChanged so the icon updates once
        /// the panel's DataContext is this control.
        /// </summary>
        public string ImagePath
        {
            get { return _ImagePath; }
            set { _ImagePath = value; this.OnPropertyChanged("ImagePath"); }
        }
        /// <summary>
        /// Culture patterns captured by CreateHeader and used by WriteData to format each run's
        /// date and time. They stay empty until an export has built its header.
        /// </summary>
        string LongTimePattern = string.Empty;
        string ShortDatePattern = string.Empty;
        /// <summary>
        /// Run numbers to export instead of the full history when IsMeterStatusExportData is set.
        /// WriteData clears that flag after one use, so every selective export must set it again.
        /// </summary>
        public List<int> RunNumberToFetch { get; set; }
        public List<DateTime> InitiatedTimeToFetch { get; set; }
        public bool IsMeterStatusExportData { get; set; }
        /// <summary>
        /// Scratch values for GetSymmetryNormalizedData. Each call resets all three to zero.
        /// </summary>
        private double _LPONormalizedData, _RPONormalizedData, _SymmetryNormalizedData;
        /// <summary>
        /// Mirrors whether Next should be enabled, so btnExportToCSV_Click can restore Next after
        /// the export has disabled the buttons.
        /// </summary>
        public bool isNextButtonEnabled = true;
        /// <summary>
        /// Cells per CSV row. AppendToStringBuilder ends a row when its counter reaches this value.
        /// It is set from header.Length (31) in the first constructor and again on Loaded.
        /// </summary>
        int CSVHeader_Length;
        public bool _isPreviousResult;
        /// <summary>
        /// Set after LoadGraph succeeds. Timer_Elapsed reads it only in the previous-result path
        /// where it does not load the graph itself.
        /// </summary>
        public bool isDataLoaded = false;
        /// <summary>
        /// When true, SetNavigationWorkFlow scans the whole report collection for a passing run
        /// instead of checking only the latest report.
        /// </summary>
        bool isLauchedFromPreviousTestResult = false;
        public bool IsLauchedFromPreviousTestResult
        {
            set { isLauchedFromPreviousTestResult = value; }
            get { return isLauchedFromPreviousTestResult; }
        }

        /// <summary>
        /// Banner text bound in the result panel. The setter raises PropertyChanged.
        /// </summary>
        string _StatusText = "";
        public string StatusText
        {
            get { return _StatusText; }
            set { _StatusText = value; this.OnPropertyChanged("StatusText"); }
        }
        /// <summary>
        /// Last completion flag passed to ShowStatus. It starts true and becomes false while a
        /// history sync is reporting progress.
        /// </summary>
        public bool syncOvr = true;
        public string FileFormatDelimiter = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        MVCutomerInfoViewModel viewModel;
        MVCutomerInfoSimulationViewModel simulationViewModel;
        MVSimulationStartPage simulationStartPage;
        /// <summary>
        /// True when the device has either measurement-confidence feature flag. It chooses
        /// GetSMVResult over GetMVResult for the result column, goes into the report queries,
        /// blocks history sync in the first constructor and makes SetPageButtonsState do nothing.
        /// </summary>
        bool IsMCSupported = false;
        /// <summary>
        /// Main constructor. It resolves the database context and the resources from the container
        /// before InitializeComponent, then registers the new view model as the container's
        /// instance, so later resolutions of MVCutomerInfoViewModel return this one.
        /// </summary>
        public MVTestResult(IUnityContainer unityContainer, ClientNDDADevice _Device, MVDeviceData deviceData, bool isPreviousResult)
        {
            this._Device = _Device;
            this._container = unityContainer;
            this._MvDeviceInfo = deviceData;
            this._isPreviousResult = isPreviousResult;
            this._dbContext = _container.Resolve<MeterVerificationContext>();
            this.ResourceProvider = this._container.Resolve<IResourceProvider>();

            InitializeComponent();
            viewModel = new MVCutomerInfoViewModel(null, _Device, _dbContext, deviceData, this);
            _container.RegisterInstance<MVCutomerInfoViewModel>(viewModel);
            // The WinForms chart is hosted as the child of MVGraphHost. Close later detaches it
            // and disposes it.
            this.MVGraphHost.Child = this.mvGraph;
            this.Loaded += new RoutedEventHandler(MVTestResult_Loaded);

            btnExportToCSV.Content = this.ResourceProvider.GetString("ExportDatatoCSVFile");
            btnBackTestPage.Content = ResourceProvider.GetString("Back");
            btnNextTestPage.Content = ResourceProvider.GetString("Next");
            btnCancelTestPage.Content = ResourceProvider.GetString("PerformLoopTestWizard_btnCancel");
            if (_Device != null)
            {
                // Either feature flag marks the device as measurement-confidence capable. A null
                // device leaves the flag false.
                if (_Device.IsFeatureEnabled("IsMeasurementConfidence") || _Device.IsFeatureEnabled("IsMCValnelioV623") )
	            {
                    IsMCSupported = true;
	            }
            }
            // History sync starts only when the wizard's static synchLabel is set and the device
            // lacks measurement confidence.
            if (PreviousTestResultWizard.synchLabel && !IsMCSupported)
            {
                viewModel.StartSyncingDeviceHistoryData(); 
            }
            grbLastMeterVerificationResult.Header = ResourceProvider.GetString("MeterVerification_LastMeterVerificationResult");
            txtrun.Text = ResourceProvider.GetString("MVPage3GuidenceMessage");
            this.Unloaded += MVTestResult_Unloaded;
            // The header list and column count are set here as well as on Loaded, so an export
            // that runs before Loaded still ends rows at the right cell.
            GetHeaders();
            CSVHeader_Length = header.Length;
        }
        private delegate void ShowSyncStatusDelegete(bool isSyncCompleted, int current, int total);        

        /// <summary>
        /// Reports sync progress and may be called from any thread. On the UI thread, a current
        /// value above total clears the message and returns with the buttons untouched. Any other
        /// call disables export and Next. A call with isSyncCompleted true then reloads the latest
        /// report, draws the graph, recomputes navigation and enables the buttons again.
        /// </summary>
        public void ShowStatus(bool isSyncCompleted, int current, int total)
        {
            if (txtmsg.Dispatcher.CheckAccess())
            {
                if (current > total)
                {
                    txtmsg.Text = "";
                    return;
                }
                // The message shows a one-based position: current 0 with total 5 is formatted as
                // item 1 of 5. When current equals total, the text stays as it was.
                if (total >= current + 1)
                {
                    String msg = ResourceProvider.GetString("IDS_FCFV_THREAD_MSG");
                    txtmsg.Text = string.Format(msg, (current + 1), total);
                }
                syncOvr = isSyncCompleted;
                btnExportToCSV.IsEnabled = false;
                btnNextTestPage.IsEnabled = false;
                isNextButtonEnabled = false;
                // IsStopSync stays false while syncing and is set back to true only at the end of
                // the completed branch.
                _Device.IsStopSync = false;
                Thread.Sleep(1000);
                if (isSyncCompleted)
                {
                    //Enable Navigation buttons
                    _MvDeviceInfo.VerifyChangesInRunNumber();
                    // The latest report is fetched again after the sync and stored in the
                    // context's Report before LoadGraph and SetNavigationWorkFlow read it.
                    _LatestReport = _dbContext.GetLatestReport(_MvDeviceInfo.CPHartDeviceID, _MvDeviceInfo.SensorSerialNumber);
                    _dbContext.Report = _LatestReport;
                    LoadGraph();
                    this.SetNavigationWorkFlow();
                    btnNextTestPage.IsEnabled = true;
                    isNextButtonEnabled = true;
                    btnExportToCSV.IsEnabled = true;
                    txtmsg.Text = "";
                    _Device.IsStopSync = true;
                }
            }
            else
            {
                // Dispatcher.Invoke blocks the calling thread until the same call has run on the
                // UI thread.
                txtmsg.Dispatcher.Invoke(DispatcherPriority.Normal, new ShowSyncStatusDelegete(ShowStatus), isSyncCompleted, current, total);
            }
        }

        /// <summary>
        /// Simulation constructor. It uses MVCutomerInfoSimulationViewModel with the start page as
        /// the data source, leaves viewModel null, never starts history sync and keeps export
        /// disabled. CSVHeader_Length is only set later, on Loaded.
        /// </summary>
        public MVTestResult(IUnityContainer unityContainer, ClientNDDADevice _Device, MVDeviceData deviceData, MVSimulationStartPage startPage)
        {
            this._Device = _Device;
            this._container = unityContainer;
             this._MvDeviceInfo = deviceData;
            this._dbContext = _container.Resolve<MeterVerificationContext>();
            this.ResourceProvider = this._container.Resolve<IResourceProvider>();
            isSimulation = true;
            this.simulationStartPage = startPage;
            InitializeComponent();
            // The simulation view model gets the device and the device data but no database
            // context.
            simulationViewModel = new MVCutomerInfoSimulationViewModel(null, _Device, deviceData, this);
            _container.RegisterInstance<MVCutomerInfoSimulationViewModel>(simulationViewModel);
            this.MVGraphHost.Child = this.mvGraph;
            this.Loaded += new RoutedEventHandler(MVTestResult_Loaded);

            btnExportToCSV.Content = this.ResourceProvider.GetString("ExportDatatoCSVFile");
            btnBackTestPage.Content = ResourceProvider.GetString("Back");
            btnNextTestPage.Content = ResourceProvider.GetString("Next");
            btnCancelTestPage.Content = ResourceProvider.GetString("PerformLoopTestWizard_btnCancel");
            // Forced false, so SetPageButtonsState still acts and the simulated chart is built
            // without measurement confidence.
            IsMCSupported = false;
            
            grbLastMeterVerificationResult.Header = ResourceProvider.GetString("MeterVerification_LastMeterVerificationResult");
            txtrun.Text = ResourceProvider.GetString("MVPage3GuidenceMessage");
            this.Unloaded += MVTestResult_Unloaded;
            //Disabling Export to csv button in simulation
            btnExportToCSV.IsEnabled = false;

        }

        /// <summary>
        /// Constructor without a container. It creates its own MeterVerificationContext, takes the
        /// resources from the device and does not register the view model. IsMCSupported is still
        /// false at this point, so history sync depends only on synchLabel. CSVHeader_Length is set
        /// on Loaded.
        /// </summary>
        public MVTestResult(ClientNDDADevice _Device, MVDeviceData deviceData)
        {
            this._Device = _Device;
            this._MvDeviceInfo = deviceData;                        
            _dbContext = new MeterVerificationContext();
            // _Device must not be null here, because the resource provider is taken from it.
            this.ResourceProvider = this._Device.ResourceProvider;

            InitializeComponent();            
            viewModel = new MVCutomerInfoViewModel(null, _Device, _dbContext, deviceData, this);
            this.MVGraphHost.Child = this.mvGraph;
            this.Loaded += new RoutedEventHandler(MVTestResult_Loaded);

            btnExportToCSV.Content = this.ResourceProvider.GetString("ExportDatatoCSVFile");
            btnBackTestPage.Content = ResourceProvider.GetString("Back");
            btnNextTestPage.Content = ResourceProvider.GetString("Next");
            btnCancelTestPage.Content = ResourceProvider.GetString("PerformLoopTestWizard_btnCancel");

            if(PreviousTestResultWizard.synchLabel)
            {
                viewModel.StartSyncingDeviceHistoryData();
            }

            grbLastMeterVerificationResult.Header = ResourceProvider.GetString("MeterVerification_LastMeterVerificationResult");
            txtrun.Text = ResourceProvider.GetString("MVPage3GuidenceMessage");
            this.Unloaded += MVTestResult_Unloaded;
        }

        /// <summary>
        /// Assigns header again with the same 31 keys in export order. Callers then copy its length
        /// into CSVHeader_Length, which must match the number of cells WriteData appends per
        /// report.
        /// </summary>
        void GetHeaders()
        {
            header = new string[] {  
                "RunNumber","AlertDateTime", "CorrectedLPO", "CorrectedRPO", "LPOMF", "RPOMF", "SMVResult", "Symmetry", "DeadBandLimit", "SymmetryLimit", "DriveGainPercent", "LiveZeroCustomer", 
                "TemperatureCustomer", "DensityCustomer", "LPOCI", "RPOCI", "SymCI", "LPOMass", "RPOMass", "LPOFiltered", "RPOFiltered", "LPORawStiffness", "RPORawStiffness", "Damping",
                "AbortCode", "SensorSerialNumberSN", "SensorType", "ProLinkVersion","ECPSWVersion", "TransmitterSWVersion","SmartMeterVerificationMode" 
                                    };
        }

        /// <summary>
        /// Chooses whether Next leads on (Tag "Next") or ends the wizard (Tag "Finish"), and sets
        /// the guidance text to match. On the previous-results path it needs any report with
        /// SourceType ProLink_Initiated and AbortCode "0". Otherwise it needs the latest report to
        /// have device info and abort code "0". No reports on either path gives Finish.
        /// </summary>
        public void SetNavigationWorkFlow()
        {
            // Check whether atleast one run had a pass result before showing last result page to user.
            if (IsLauchedFromPreviousTestResult)
            {
                List<MVReport> mvreportCollection = null;
                // Both assembly numbers are read from the device and passed to the report query
                // together with the IDs.
                string snfinalAssemblyNumber = _Device.ReadValue<string>("FinalAssemblyNumber");
                string cpfinalAssemblyNumber = _Device.ReadValue<string>("CoreProcessorFinalAssemblyNumber");
                // Non-Gen5 devices whose type code is not 0x4E, 0x4C or 0x4F use
                // GetReportCollection, and the rest use GetReportCollectionCPID. LoadGraph and
                // GetMVStatus use the same test.
                if (!_Device.IsGen5Device && _Device.Identity.DeviceTypeCode != 0x4E && _Device.Identity.DeviceTypeCode != 0x4C && _Device.Identity.DeviceTypeCode != 0x4F)
                {
                    mvreportCollection = _dbContext.GetReportCollection(_MvDeviceInfo.CPHartDeviceID, _MvDeviceInfo.SensorSerialNumber, _Device.DeviceName, snfinalAssemblyNumber, cpfinalAssemblyNumber, IsMCSupported);
                }
                else
                {
                    mvreportCollection = _dbContext.GetReportCollectionCPID(_MvDeviceInfo.CPHartDeviceID, _MvDeviceInfo.SensorSerialNumber, _Device.DeviceName, snfinalAssemblyNumber, cpfinalAssemblyNumber, IsMCSupported);
                }
                if (mvreportCollection != null && mvreportCollection.Count > 0)
                {
                    //check whether atleast one run had a pass result.
                    bool atleastOnePass = false;
                    foreach (MVReport report in mvreportCollection)
                    {
                        // Only reports with this SourceType count. The loop stops at the first one
                        // whose AbortCode entry is "0".
                        if (report.SourceType == ProLink_Initiated)
                        {
                            MVData mvdata = _dbContext.GetMVData(report, "AbortCode");

                            if (mvdata != null && mvdata.Value == "0")
                            {
                                atleastOnePass = true;
                                break;
                            }
                        }
                    }

                    if (atleastOnePass)
                    {
                        btnNextTestPage.Content = ResourceProvider.GetString("Next");
                        btnNextTestPage.Tag = "Next";
                        txtRun1.Text = ResourceProvider.GetString("MVPage3GuidenceMessageNext");
                    }
                    else
                    {
                        btnNextTestPage.Content = "Finish";
                        btnNextTestPage.Tag = "Finish";
                        txtRun1.Text = ResourceProvider.GetString("NoReportDataAvailable");

                    }
                }
                else
                {
                    //No previous tests.
                    btnNextTestPage.Content = "Finish";
                    btnNextTestPage.Tag = "Finish";
                    txtRun1.Text = ResourceProvider.GetString("NoReportDataAvailable");
                }
            }
            else
            {
                if (_LatestReport != null)
                {
                    StatusCode statuscode;
                    // GetDataItemValue returns an empty string when the report has no AbortCode
                    // entry, which leads to Finish below.
                    string abortCode = GetDataItemValue(_LatestReport, "AbortCode", out statuscode);

                    if (_dbContext.GetDeviceInfo(_LatestReport) != null && abortCode == "0")
                    {
                        btnNextTestPage.Content = ResourceProvider.GetString("Next");
                        btnNextTestPage.Tag = "Next";
                        txtRun1.Text = ResourceProvider.GetString("MVPage3GuidenceMessageNext");
                    }
                    else
                    {
                        btnNextTestPage.Content = "Finish";
                        btnNextTestPage.Tag = "Finish";
                        txtRun1.Text = ResourceProvider.GetString("NoReportDataAvailable");
                    }
                }
                else
                {
                    //No previous tests.
                    btnNextTestPage.Content = "Finish";
                    btnNextTestPage.Tag = "Finish";
                    txtRun1.Text = ResourceProvider.GetString("NoReportDataAvailable");
                }
            }
            
        }
        /// <summary>
        /// Runs on every Loaded event. It refreshes the latest report, sets Next or Finish (always
        /// Next in simulation), localises the legend labels, disables Next and starts a one-second
        /// timer; the graph appears after the timer fires.
        /// </summary>
        public void MVTestResult_Loaded(object sender, RoutedEventArgs e)
        {
            //LatestReport not able to sync due to task not completed so added here again
            _MvDeviceInfo.VerifyChangesInRunNumber();
            _LatestReport = _dbContext.GetLatestReport(_MvDeviceInfo.CPHartDeviceID, _MvDeviceInfo.SensorSerialNumber);
            _dbContext.Report = _LatestReport;

            if (!isSimulation)
            {
                this.SetNavigationWorkFlow();
            }
            else
            {
                btnNextTestPage.Content = ResourceProvider.GetString("Next");
                btnNextTestPage.Tag = "Next";
                txtRun1.Text = ResourceProvider.GetString("MVPage3GuidenceMessageNext");

            }

            // Update Status text that appears in the union of the result and graph when in or viewing a previous test results
            RPODevice.Text = ResourceProvider.GetString("ProLinkInitiatedOutletStiffness");
            RPOProLink.Text = ResourceProvider.GetString("DeviceInitiatedOutletStiffness");
            LPODevice.Text = ResourceProvider.GetString("ProLinkInitiatedInletStiffness");
            LPOProLink.Text = ResourceProvider.GetString("DeviceInitiatedInletStiffness");
            TxtStatus.Text = ResourceProvider.GetString("PrviousResultLoading");
            DPAbort.Text = ResourceProvider.GetString("Abort");

            // Add timer for display while data is downloaded
            GetHeaders();
            CSVHeader_Length = header.Length;
            btnNextTestPage.IsEnabled = false;
            isNextButtonEnabled = false;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so Timer_Elapsed
            // marshals back to the UI thread. Every Loaded event creates a new timer.
            System.Timers.Timer timer = new System.Timers.Timer(1000);
            timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
            timer.Start();
        }

        /// <summary>
        /// Fires once, because the timer stops and disposes itself on the first tick. On the UI
        /// thread, previous-result mode with an online device loads the graph here only for
        /// Valnelio devices without the V623 measurement-confidence flag. For other devices in that
        /// mode, Next is enabled only if isDataLoaded is already set. Every other case loads the
        /// graph.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stop and cleanup timer
            System.Timers.Timer timer = sender as System.Timers.Timer;
            timer.Stop();
            timer.Dispose();

            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {

                // Load Graph after Timeout
                if (_isPreviousResult && _MvDeviceInfo.IsOnlineSupported)
                {
                    if (_Device.IsFeatureEnabled("IsValnelio") && !_Device.IsFeatureEnabled("IsMCValnelioV623"))
                    {
                        LoadGraph();
                    }
                    else
                    {
                        if (isDataLoaded)
                        {
                            btnNextTestPage.IsEnabled = true;
                            isNextButtonEnabled = true;
                        }
                    }
                }
                else
                {
                    LoadGraph();
                }
            });

        }

        /// <summary>
        /// Fetches the report collection for the device and sorts it by ascending ROWID. It then
        /// draws the real or simulated chart, reveals the result panels, sets the banner, saves the
        /// chart image and enables Next. Any exception, including a null collection from the query,
        /// is logged and leaves the panels and Next as they were.
        /// </summary>
        private void LoadGraph()
        {
            try
            {
                List<MVReport> reportCollection = null;
                string snfinalAssemblyNumber = _Device.ReadValue<string>("FinalAssemblyNumber");
                string cpfinalAssemblyNumber = _Device.ReadValue<string>("CoreProcessorFinalAssemblyNumber");

                if (!_Device.IsGen5Device && _Device.Identity.DeviceTypeCode != 0x4E && _Device.Identity.DeviceTypeCode != 0x4C && _Device.Identity.DeviceTypeCode != 0x4F)
                {
                    reportCollection = _dbContext.GetReportCollection(_MvDeviceInfo.CPHartDeviceID, _MvDeviceInfo.SensorSerialNumber, _Device.DeviceName, snfinalAssemblyNumber, cpfinalAssemblyNumber, IsMCSupported);
                }
                else
                {
                    reportCollection = _dbContext.GetReportCollectionCPID(_MvDeviceInfo.CPHartDeviceID, _MvDeviceInfo.SensorSerialNumber, _Device.DeviceName, snfinalAssemblyNumber, cpfinalAssemblyNumber, IsMCSupported);
                }

                // The sort is skipped for zero or one report. A null collection throws here and is
                // caught below.
                if (reportCollection.Count > 1)
                {
                    // Descending and then reversed gives ascending ROWID order: ROWIDs 5, 2, 9
                    // become 9, 5, 2 and then 2, 5, 9. UpdateView relies on this order to find the
                    // first report of the last baseline.
                    reportCollection = reportCollection.OrderByDescending(x => x.ROWID).Reverse().ToList();
                }

                if (isSimulation)
                {
                    UpdateSimulatedView();
                }
                else
                {
                    UpdateView(reportCollection);
                }
                this.mvGraph.Refresh();
                TxtStatus.Visibility = Visibility.Hidden;
                MVGraphHost.Visibility = Visibility.Visible;
                grbLastMeterVerificationResult.Visibility = Visibility.Visible;
                grpStiffnessResult.Visibility = Visibility.Visible;
                SetMeterVerificationResult();
                // The chart is written as "MVChart.png" in ProLinkPath.ApplicationPath, where the
                // report page reads it.
                SaveAsBMP(this.mvGraph);
                //Enable Navigation buttons
                btnNextTestPage.IsEnabled = true;
                isNextButtonEnabled = true;
                // Set only when every step above succeeded. Timer_Elapsed reads it.
                isDataLoaded = true;
            

            }
            catch (Exception ex)
            {
                log.Error("MVTestResult.xaml.cs :: MVTestResult : LoadGraph() " + ex);
            }
        }

        /// <summary>
        /// Sets ImagePath and StatusText for the banner from the latest report. Abort code "0" with
        /// Result true and GetMVStatus true gives the tick and pass text. Abort code "0" in any
        /// other case gives the error icon and fail text. Any other abort code, including a missing
        /// one, gives the exclamation mark and abort text.
        /// </summary>
        private void SetMeterVerificationResult()
        {
            try
            {
                if (_LatestReport != null)
                {
                    StatusCode statusCode = StatusCode.Good;
                    bool? Result = (bool?)_LatestReport.Result;
                    List<MVData> mvDataList = _dbContext.GetMVDataList(_LatestReport);
                    bool Status = GetMVStatus(mvDataList);

                    // The abort code is converted as UInt16 from the loaded data list. An empty
                    // result does not equal "0" and falls to the abort branch.
                    if (GetDataValueAsLocaleFormat(mvDataList, "AbortCode", "UInt16", out statusCode) == "0")
                    {
                        if (Result == true && Status)
                        {
                            ImagePath = "/ConfigFiles;component/Images/TickMark.ico";
                            StatusText = ResourceProvider.GetString("MeterVerificationPassMessage");
                            // Pointing the panel's DataContext at this control makes its bindings
                            // read ImagePath and StatusText.
                            this.stkpanel.DataContext = this;
                        }
                        else
                        {
                            ImagePath = "/ConfigFiles;component/Images/Error.ico";
                            StatusText = ResourceProvider.GetString("MeterVerificationFailMessage");
                            this.stkpanel.DataContext = this;
                        }
                    }
                    else
                    {
                        ImagePath = "/ConfigFiles;component/Images/ExlamatoryMark.ico";
                        StatusText = ResourceProvider.GetString("IDS_TEXT_MV_ABORT_MSG");
                        this.stkpanel.DataContext = this;
                    }
                }
                // Simulation always shows the pass banner. It is set after the report check, so it
                // overrides any report result.
                if (isSimulation)
                {
                    ImagePath = "/ConfigFiles;component/Images/TickMark.ico";
                    StatusText = ResourceProvider.GetString("MeterVerificationPassMessage");
                    this.stkpanel.DataContext = this;
                }
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
        }

        /// <summary>
        /// Returns the local start time of a run. For Gen5 and FRP devices it takes the report's
        /// DateTime, or the FCFVDatalog_TimeInitiated seconds value when present, then adds
        /// currentZone hours and daylightSettings hours. For example, a stored 3600 with zone 5.5
        /// and daylight 1 lands 7.5 hours after the Unix epoch. Other devices get report.DateTime
        /// unchanged, with Kind Unspecified. A report.DateTime that Convert.ToDateTime cannot read
        /// throws to the caller.
        /// </summary>
        public DateTime ConvertToDeviceTimeZone(List<MVData> mvData, MVReport report,float currentZone, int daylightSettings)        
        {
            DateTime runTime = DateTime.Now;
            
            if (_Device.IsGen5Device || _Device.IsFRPDevice)
            {
                string runTimeStartData = mvData.Where(x => x.Name == "FCFVDatalog_TimeInitiated")
                                                .Select(x => x.Value)
                                                .FirstOrDefault();

                DateTime gmtTime = Convert.ToDateTime(report.DateTime);

                if (!string.IsNullOrEmpty(runTimeStartData))
                {
                    long ticksvalue;
                    // A value that fails to parse leaves ticksvalue at 0, which gives the epoch
                    // itself rather than the report's DateTime.
                    long.TryParse(runTimeStartData,out ticksvalue);
                    gmtTime = FromUnixTime(ticksvalue);
                }

                // The float zone becomes a fractional hour count, so half-hour zones such as 5.5
                // shift by 5 hours 30 minutes.
                runTime = gmtTime.AddHours(currentZone).AddHours(daylightSettings);
            }
            else
            {
                runTime = DateTime.SpecifyKind(Convert.ToDateTime(report.DateTime), DateTimeKind.Unspecified);
            }

            return runTime;
        }

        /// <summary>
        /// Reads unixTime as whole seconds after the Unix epoch, in UTC.
        /// </summary>
        private DateTime FromUnixTime(long unixTime)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// Builds the chart through MVGraphSetting. Online devices see only the reports from the
        /// first report of the highest BaselineCount onward, while offline devices get the full
        /// list. Example: ascending ROWIDs 1 to 5 with baseline counts 1, 1, 2, 2, 2 give maximum
        /// 2, first match ROWID 3, and charted reports 3, 4, 5. The three header texts are copied
        /// from the setting object afterwards.
        /// </summary>
        private void UpdateView(List<MVReport> reportCollection)
        {
            try
            {
                MVGraphSetting graph = new MVGraphSetting(this._MvDeviceInfo, this.mvGraph, this._dbContext, this.ResourceProvider, this._Device, false);

                int? maxBaseLineCount = reportCollection.Max(y => y.BaselineCount);
                // lastBaseLine[0] is the lowest ROWID of that baseline only because LoadGraph
                // sorted the list ascending. With an empty list the loop below never runs, so the
                // index is never read.
                List<MVReport> lastBaseLine = reportCollection.Where(r => r.BaselineCount == maxBaseLineCount).ToList();
                List<MVReport> limitedReportCollection = new List<MVReport>();

                foreach (MVReport report in reportCollection.OrderByDescending(x => x.ROWID))
                {
                    if (report.ROWID >= lastBaseLine[0].ROWID)
                    {
                        limitedReportCollection.Add(report);
                    }
                }
                // The reports were collected newest first, so reversing restores ascending ROWID
                // order for the chart.
                limitedReportCollection.Reverse();

                if (_MvDeviceInfo.IsOnlineSupported) // device should be online
                {
                    graph.OnlineSupport(limitedReportCollection);
                }
                else
                {
                    graph.OfflineDevice(reportCollection);
                }
                this.Header1.Text = graph.Header;
                this.SubHeader1.Text = graph.SubHeader1;
                this.SubHeader2.Text = graph.SubHeader2;
            }
            catch (Exception ex)
            {
                log.Error("Meter Verification Test result page UpdateView fuction error", ex);
            }
        }

        /// <summary>
        /// Simulation counterpart of UpdateView. MVSimulationGraphSetting draws from the simulation
        /// start page instead of stored reports, and the same three header texts are copied
        /// afterwards.
        /// </summary>
        private void UpdateSimulatedView()
        {
            
            try
            {
                MVSimulationGraphSetting graph = new MVSimulationGraphSetting(
                    this.simulationStartPage, 
                    this.mvGraph, 
                    this.ResourceProvider,
                    this._Device,
                    IsMCSupported);
                
                    graph.OnlineSupport();
                
                this.Header1.Text = graph.Header;
                this.SubHeader1.Text = graph.SubHeader1;
                this.SubHeader2.Text = graph.SubHeader2;
            }
            catch (Exception ex)
            {
                log.Error("Meter Verification Test result page UpdateView fuction error", ex);
            }
        }
        /// <summary>
        /// Maps a unit code to its localised label through the named device enumeration. It returns
        /// empty when the enumeration or a matching item is missing, and the header cell then ends
        /// with a bare space after the label.
        /// </summary>
        private string GetUnitText(string unitValue, string unitEnumeration)
        {
            string result = string.Empty;

            EnumerationDefinition enumeration = _Device.NDDADeviceConfiguration.GetEnumeration(unitEnumeration);
            if (enumeration != null)
            {
                EnumItemDefinition item = enumeration.GetItemMatchingValue(unitValue);
                if (item != null)
                {
                    result = _Device.ResourceProvider.GetString(item.Label);
                }
            }
            return result;
        }
        /// <summary>
        /// Reads one named value of a report from the database. With a device data item definition,
        /// the stored text is converted to the defined native type and that object's ToString is
        /// returned. Without a definition, the stored text is returned. With no entry, the result
        /// is empty. statusCode is always Good.
        /// </summary>
        public string GetDataItemValue(MVReport report, string itemName, out StatusCode statusCode)
        {
            statusCode = StatusCode.Good;
            MVData mvData = _dbContext.GetMVData(report, itemName);
            if (mvData != null)
            {
                DataItemDefinition itemDefinition = _Device.GetDataItemDefinition(itemName);
                if (itemDefinition != null)
                {
                    object o;
                    LanguageNeutralConvertor.ConvertValueToNativeType(itemDefinition.DataType, mvData.Value, out o);

                    return o.ToString();
                }
                else
                {
                    return mvData.Value;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Works over an already loaded MVData list, with the data type given by the caller, so no
        /// device definition is needed. It takes the first entry with the name. A missing or empty
        /// value returns empty, and an empty dataType returns the stored text. Otherwise it returns
        /// the converted object's ToString, which for numbers follows the current culture.
        /// WriteData relies on the empty result to write -999.
        /// </summary>
        public string GetDataValueAsLocaleFormat(List<MVData> mvData, string itemName, string dataType, out StatusCode statusCode)
        {
            statusCode = StatusCode.Good;
            string mvDataValue = mvData.Where(x => x.Name == itemName)
                    .Select(s => s.Value).FirstOrDefault();

            if (mvDataValue != null && !String.IsNullOrEmpty(mvDataValue))
            {
                if (!string.IsNullOrEmpty(dataType))
                {
                    object o;
                    LanguageNeutralConvertor.ConvertValueToNativeType(dataType, mvDataValue, out o);
                    return o.ToString();
                }

                return mvDataValue;
            } else 
            {
                return string.Empty;
            }

        }
        /// <summary>
        /// Database-backed like GetDataItemValue, but a stored empty value also returns empty
        /// instead of being passed to the converter.
        /// </summary>
        public string GetDataItemValueAsLocaleFormat(MVReport report, string itemName, out StatusCode statusCode)
        {
            statusCode = StatusCode.Good;
            MVData mvData = _dbContext.GetMVData(report, itemName);
            if (mvData != null && !String.IsNullOrEmpty(mvData.Value))
            {

                DataItemDefinition itemDefinition = _Device.GetDataItemDefinition(itemName);
                if (itemDefinition != null)
                {
                    object o;
                    LanguageNeutralConvertor.ConvertValueToNativeType(itemDefinition.DataType, mvData.Value, out o);
                    return o.ToString();
                }
                else
                {
                    return mvData.Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Looks up the item and the list's SWRevisionFormatter entry, then formats the item
        /// through FormatRevision. A missing or empty item gives empty, whatever the formatter
        /// entry holds.
        /// </summary>
        public string GetSWRevisionValueAsLocaleFormat(List<MVData> mvData, string itemName, out StatusCode statusCode)
        {
            statusCode = StatusCode.Good;
            string mvDataValue = mvData.Where(x => x.Name == itemName)
                .Select(s => s.Value).FirstOrDefault();

            string mvformatterValue = mvData.Where(x => x.Name == "SWRevisionFormatter")
                .Select(s => s.Value).FirstOrDefault();

            if (mvDataValue != null && !String.IsNullOrEmpty(mvDataValue))
            {
                return FormatRevision(itemName, mvDataValue, mvformatterValue);
            }
            else
            {
                return string.Empty;
            }
        }

        // get Prolinkversion

        private string GetTestInfo(MVReport report, List<MVData> mvList, out StatusCode statuscode)
        {
            statuscode = StatusCode.Good;

            // The ProLink version comes from the test info record when that record has one.
            // Otherwise it comes from the ProlinkVersion entry of the data list, returned as
            // stored because the data type is empty.
            MVTestInfo testinfo = _dbContext.GetTestInfo(report);

            if (testinfo != null && !string.IsNullOrEmpty(testinfo.ProlinkVersion))
            {
                return testinfo.ProlinkVersion;
            }

            return GetDataValueAsLocaleFormat(mvList, "ProlinkVersion", "", out statuscode);
        }

        /// <summary>
        /// Renders the WinForms chart control into a bitmap and writes it into the application
        /// folder under a fixed name, replacing the previous image. A zero width or height is first
        /// set to 550 or 330 on the control itself, so the chart is never drawn at zero size. The
        /// second Bitmap is a same-size copy of the first.
        /// </summary>
        private void SaveAsBMP(System.Windows.Forms.Control control)
        {
            control.Width = control.Width == 0 ? 550 : control.Width;
            control.Height = control.Height == 0 ? 330 : control.Height;

            if (control.Width != 0 && control.Height != 0)
            {
                //Creates a Bitmap of the control and saves it as an image file
                Bitmap bmp = new Bitmap(control.Width, control.Height);
                control.DrawToBitmap(bmp, new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height));
                Bitmap bmpResized = new Bitmap(bmp, bmp.Width, bmp.Height);
                bmpResized.Save(ProLinkPath.ApplicationPath + "\\" + "MVChart.png");
            }
        }

        /// <summary>
        /// Builds the default export file name from the current time: SMVExport_, the date as year,
        /// full month name in the current culture and day, then hour and minute. The hour uses
        /// 24-hour format when the culture's long time pattern contains H:mm or HH:mm, and 12-hour
        /// format otherwise. With a pattern such as h:mm:ss tt, 2:05 in the afternoon becomes 0205.
        /// </summary>
        public string CreateFilePath()
        {
            DateTime currentDateTime = DateTime.Now;
            string timePatten = "HHmm";
            DateTimeFormatInfo dateTimeForamtInfo = CultureInfo.CurrentCulture.DateTimeFormat;
            if (dateTimeForamtInfo.LongTimePattern != null)
            {
                if (dateTimeForamtInfo.LongTimePattern.ToString().Contains("HH:mm") ||
                    dateTimeForamtInfo.LongTimePattern.ToString().Contains("H:mm"))
                    timePatten = "HHmm";
                else
                    timePatten = "hhmm";
            }
            return string.Format("SMVExport_{0}_{1}", currentDateTime.ToString("yyyy_MMMM_dd"), currentDateTime.ToString(timePatten));
        }

        /// <summary>
        /// Entry point for export. The order matters because WriteData formats dates with the
        /// patterns CreateHeader stores, and appends rows after the header already in the buffer.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        public void ExportToCSV(string path)
        {
            try
            {
                _CSVData.Clear();
                CreateHeader();
                WriteData(path);
            }
            catch (Exception e)
            {
                log.Error("Error while Exporting Meter Verification data to CSV", e);
            }

        }

        /// <summary>
        /// create csv file head
        /// </summary>
        private void CreateHeader()
        {
            // WriteData reads these fields for every row's date and time.
            LongTimePattern = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
            ShortDatePattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            Dictionary<string, string> headerValue = new Dictionary<string, string>();            
            DiagnosticInfoCollection diagCollection = new DiagnosticInfoCollection();
            ProLink.Core.ItemCollection itemCollection = new ProLink.Core.ItemCollection();
            ItemValueResultCollection results = new ItemValueResultCollection();
            // Unit codes for the three customer-unit columns, plus the custom mass flow unit text
            // used when the mass flow code is 253.
            string[] strs = new string[] { "StdOrSpclMassFlowRateUnitCode", "TemperatureUnitCode", "DensityUnitCode", "SpecialMassFlowUnit_Str8" };

            itemCollection.AddItems(strs);
            string StdOrSpclMassFlowRateUnitCode = String.Empty;

            // One device read covers all four items. Items missing from the results fall back to
            // "0" below.
            _Device.Read(new OperationContext(IOPriority.Medium), itemCollection, out results, out diagCollection);

            // GetDeviceInfo writes its five preamble lines first, followed by a blank line and
            // then the header row.
            GetDeviceInfo();

            _CSVData.AppendLine();
            #region StringBuilder
            // Each header cell is quoted and followed by a tab, the last one included, and one
            // line break then ends the row.
            foreach (string headerString in header)
            {
                headerValue[headerString] = ResourceProvider.GetString(headerString);
                string UnitText = string.Empty;
                string massFlowUnit = string.Empty;
                //Modifying Mass Flow Unit
                switch (headerString)
                {
                    case "LiveZeroCustomer":
                        massFlowUnit = results.Contains("StdOrSpclMassFlowRateUnitCode") && results["StdOrSpclMassFlowRateUnitCode"].Value != null ? results["StdOrSpclMassFlowRateUnitCode"].Value.ToString() : "0";
                        // With code 253 the unit text is the device's custom string rather than an
                        // enumeration label. A missing custom string gives "0".
                        if (massFlowUnit == "253")//special mass flow unit
                        {
                            string massFlowUnitStr8 = results.Contains("SpecialMassFlowUnit_Str8") && results["SpecialMassFlowUnit_Str8"].Value != null ? results["SpecialMassFlowUnit_Str8"].Value.ToString() : "0";
                            _CSVData.Append("\"" + headerValue[headerString] + " " + massFlowUnitStr8 + "\"").Append("\t"); // MASS Units changes (Mass flow units are having the special characters and on saving in the CSV file it dosent show the unit <>)
                        }
                        else
                        {
                            UnitText = GetUnitText(massFlowUnit, "StdOrSpclMassFlowRateUnitCodeEnumeration");
                            _CSVData.Append("\"" + headerValue[headerString] + " " + UnitText + "\"").Append("\t"); // MASS Units changes (Mass flow units are having the special characters and on saving in the CSV file it dosent show the unit <>)
                        }
                        break;

                    case "TemperatureCustomer":
                        massFlowUnit = results.Contains("TemperatureUnitCode") && results["TemperatureUnitCode"].Value != null ? results["TemperatureUnitCode"].Value.ToString() : "0";
                        UnitText = GetUnitText(massFlowUnit, "TemperatureUnitCodeEnumeration");
                        _CSVData.Append("\"" + headerValue[headerString] + " " + UnitText + "\"").Append("\t");
                        break;

                    case "DensityCustomer":
                        massFlowUnit = results.Contains("DensityUnitCode") && results["DensityUnitCode"].Value != null ? results["DensityUnitCode"].Value.ToString() : "0";
                        UnitText = GetUnitText(massFlowUnit, "DensityUnitCodeEnumeration");
                        _CSVData.Append("\"" + headerValue[headerString] + " " + UnitText + "\"").Append("\t");
                        break;

                    default:
                        _CSVData.Append("\"" + headerValue[headerString] + "\"").Append("\t");
                        break;
                }
            }
            #endregion
            _CSVData.AppendLine();

        }
        /// <summary>
        /// Writes five quoted label-and-value lines into the buffer: sensor type, sensor serial
        /// number, device UID, tag and time zone. Values missing from the device read fall back to
        /// "0". The UID and time zone show real values only on Gen5 or FRP devices, and the
        /// not-applicable text otherwise.
        /// </summary>
        private void GetDeviceInfo()
        {
            DiagnosticInfoCollection diagCollection = new DiagnosticInfoCollection();
            ProLink.Core.ItemCollection itemCollection = new ProLink.Core.ItemCollection();
            ItemValueResultCollection results = new ItemValueResultCollection();
            bool isModbusConnection = _Device.Identity.ConnectionType.Contains("modbus");

            string[] strs = new string[] { "SensorType_Str16","SensorSerialNumber", "DeviceUID", "Tag_Str8","TimeZone","FieldbusTag" };
            itemCollection.AddItems(strs);
            string StdOrSpclMassFlowRateUnitCode = String.Empty;

            _Device.Read(new OperationContext(IOPriority.Medium), itemCollection, out results, out diagCollection);

            //SensorType
            string sensorType = results.Contains("SensorType_Str16") && results["SensorType_Str16"].Value != null ? results["SensorType_Str16"].Value.ToString() : "0";
            sensorType = ResourceProvider.GetString("SensorTypeColon") + " " + sensorType.Trim();
            _CSVData.Append("\"" + sensorType + "\"\t").AppendLine();

            //SensorSerialNumberSN
            string sensorSerialNumberSN = results.Contains("SensorSerialNumber") && results["SensorSerialNumber"].Value != null ? results["SensorSerialNumber"].Value.ToString() : "0";
            sensorSerialNumberSN = ResourceProvider.GetString("SensorSerialNumberColon") + " " + sensorSerialNumberSN.Trim();
            _CSVData.Append("\"" + sensorSerialNumberSN + "\"\t").AppendLine();
                        
            //Device UID
            uint deviceUID = (uint)(results.Contains("DeviceUID") && results["DeviceUID"].Value != null ? Convert.ToUInt32(results["DeviceUID"].Value) : 0);
                                    // The UID is written in uppercase hexadecimal without padding,
                                    // so 255 becomes FF.
                                    string requestedUID = _Device.IsGen5Device || _Device.IsFRPDevice ? deviceUID.ToString("X") : ResourceProvider.GetString("NotApplicableInSMV");
            requestedUID = ResourceProvider.GetString("AlertDeviceUID") + " " + requestedUID.Trim();
            _CSVData.Append("\"" + requestedUID + "\"\t").AppendLine();
            
            
            //Tag and Field Tag
            string deviceTag = results.Contains("Tag_Str8") && results["Tag_Str8"].Value != null ? results["Tag_Str8"].Value.ToString() : "0";
            // For these four device type codes the fieldbus tag replaces Tag_Str8. A missing
            // fieldbus tag gives "0" even when Tag_Str8 was present.
            if(_Device.Identity.DeviceTypeCode == 72 || _Device.Identity.DeviceTypeCode == 73 || _Device.Identity.DeviceTypeCode == 74 || _Device.Identity.DeviceTypeCode == 78)
            {
                deviceTag = results.Contains("FieldbusTag") && results["FieldbusTag"].Value != null ? results["FieldbusTag"].Value.ToString() : "0";
            }
            deviceTag = ResourceProvider.GetString("AlertDeviceTag") + " " + deviceTag.Trim();
            _CSVData.Append("\"" + deviceTag + "\"\t").AppendLine();

            //TimeZone
            string TimeZoneString = string.Empty;

            if (_Device.IsGen5Device || _Device.IsFRPDevice)
            {
                // The time zone code is mapped to its label through TimeZoneEnumeration. If the
                // enumeration or the item is missing, the value part stays empty after the label.
                int TimeZopneValue = results.Contains("TimeZone") && results["TimeZone"].Value != null ? Convert.ToInt16(results["TimeZone"].Value) : 0;
                EnumerationDefinition enumeration = _Device.NDDADeviceConfiguration.GetEnumeration("TimeZoneEnumeration");
                if (enumeration != null)
                {
                    EnumItemDefinition item = enumeration.GetItemMatchingValue(TimeZopneValue);
                    if (item != null)
                    {
                        TimeZoneString = ResourceProvider.GetString(item.Label);
                    }
                }
            }
            else
            {
                TimeZoneString = ResourceProvider.GetString("NotApplicableInSMV");
            }
            TimeZoneString = ResourceProvider.GetString("TimeZone") + ": " + TimeZoneString.Trim();
            _CSVData.Append("\"" + TimeZoneString + "\"\t").AppendLine();
        }
        /// <summary>
        /// Formats a software revision text. Without a device definition for the item, the text is
        /// returned unchanged. Otherwise the formatter named by the definition is used, except that
        /// the two transmitter software items use the stored SWRevisionFormatter name when one was
        /// recorded. With a formatter the result is its output, with X and x removed for
        /// Model700SoftwareRevision. Without a formatter it is the converted value's ToString.
        /// </summary>
        private string FormatRevision(string itemName, string revision, string formatter)
        {
            string formattedData = string.Empty;
            DataItemDefinition def = _Device.GetDataItemDefinition(itemName);
            if (def != null)
            {
                // Get the object using the LanguageNeutralConvertor
                object itemValue;
                LanguageNeutralConvertor.ConvertValueToNativeType(def.DataType, revision, out itemValue);

                // Format the object using the correct IValueFormatter
                ElementDefinition dataDefinition = def;
                IValueFormatter formatter1 = _Device.GetFormatter(dataDefinition.Formatter);

                if ((itemName == "TransmitterSoftwareVersionNumber") || (itemName == "TransmitterSoftwareRevision"))
                {
                    formatter1 = (formatter != null && !String.IsNullOrEmpty(formatter)) ? _Device.GetFormatter(formatter) : formatter1;
                }


                if (formatter1 != null)
                {
                    formattedData = formatter1.Format(revision, string.Empty);

                    if (itemName == "Model700SoftwareRevision")
                    {
                        if (formattedData.Contains('X'))
                        {
                            formattedData = formattedData.Replace("X", string.Empty);
                        }
                        if (formattedData.Contains('x'))
                        {
                            formattedData = formattedData.Replace("x", string.Empty);
                        }
                    }

                    return formattedData;
                }
                return itemValue.ToString();
            }
            return revision;
        }
        /// <summary>
        /// Appends one row per report to the buffer and writes the buffer to path. It loads the
        /// history for the device and sensor, or only the requested run numbers when
        /// IsMeterStatusExportData is set. It then writes 31 cells per report in header order,
        /// highest ROWID first. Nothing is written when the collection is null or empty, and in the
        /// null case the method returns before building any row.
        /// </summary>
        private void WriteData(string path)
        {
            List<MVReport> collection = null;
            float currentZone = 0;
            int daylightSettings = 0;
            bool isSM8XX = false;
            StatusCode statuscode = StatusCode.Good;
            bool isGen5orFRP = false;

            // A new context is used for the export and kept in _dbContext for later calls. The
            // latest report is fetched from it again.
            _dbContext = new MeterVerificationContext();
            _LatestReport = this._dbContext.GetLatestReport(_MvDeviceInfo.CPHartDeviceID, _MvDeviceInfo.SensorSerialNumber);

            // Type code 0x169 is treated as 0x24 for the type checks below. Other codes pass
            // through unchanged.
            int devType = _Device.Identity.DeviceTypeCode == 0x169 ? 0x24 : _Device.Identity.DeviceTypeCode;
            // The zone offset and daylight flag are read only for Gen5 or FRP devices. For other
            // devices they stay 0, and ConvertToDeviceTimeZone does not use them for those
            // devices.
            if (_Device.IsGen5Device || _Device.IsFRPDevice)
            {
                isGen5orFRP = true;
                currentZone = _Device.ReadValue<float>("TimeZoneUnits");
                daylightSettings = _Device.ReadValue<bool>("DayLightSavingsTime") ? 1 : 0;

                collection = this._dbContext.GetCollection(_MvDeviceInfo.CPHartDeviceID, _MvDeviceInfo.SensorSerialNumber, _Device.DeviceName, false);
            }
            else
            {
                collection = this._dbContext.GetCollection(_MvDeviceInfo.CPHartDeviceID, _MvDeviceInfo.SensorSerialNumber, _Device.DeviceName, false);
            }

            // Selective export: the full history is emptied and refilled with the report for each
            // requested run number, and numbers with no report are skipped. The flag is then
            // cleared, so the next export covers the full history unless the flag is set again. A
            // null collection stays null, and the method returns below.
            if (IsMeterStatusExportData)
            {
                if (collection != null)
                {
                    collection.Clear();
                }
                
                foreach (int runnum in this.RunNumberToFetch)
                {
                    var report = this._dbContext.GetReport(_MvDeviceInfo.CPHartDeviceID, _MvDeviceInfo.SensorSerialNumber, runnum);
                    if (report != null && collection != null)
                    {
                        collection.Add(report);
                    }
                }
                IsMeterStatusExportData = false;
            }

            if (collection == null)
            {
                return;
            }

            string lst = string.Empty;
            // The device's current sensor type is the last fallback for the sensor type column,
            // but only when a latest report exists. Otherwise the fallback is empty and the cell
            // becomes -999.
            string lstype = _Device.ReadValue<string>("SensorType_Str16");
            if (_LatestReport != null)
            {
                lst = lstype;
            }

            // True when the Is8XX feature is not enabled. It decides the source of the ECP
            // software column below.
            isSM8XX = !_Device.IsFeatureEnabled("Is8XX");
            Dictionary<string, string> smvMode = new Dictionary<string, string>();
            Dictionary<string, string> smvAbortResource = new Dictionary<string, string>();
            // Abort code text keyed by the code as decimal text, with a separate table for device
            // type 75. Codes outside 0 to 15 are written as the raw number.
            if (devType == 75)
            {
                smvAbortResource.Add("0", ResourceProvider.GetString("NoAbort"));
                smvAbortResource.Add("1", ResourceProvider.GetString("ManualAbort"));
                smvAbortResource.Add("2", ResourceProvider.GetString("SMVTimeout"));
                smvAbortResource.Add("3", ResourceProvider.GetString("PickoffVoltageLow"));
                smvAbortResource.Add("4", ResourceProvider.GetString("TemperatureUnstable"));
                smvAbortResource.Add("5", ResourceProvider.GetString("CalStateInProgress"));
                smvAbortResource.Add("6", ResourceProvider.GetString("Unused"));
                smvAbortResource.Add("7", ResourceProvider.GetString("DriveLoopAGCReported"));
                smvAbortResource.Add("8", ResourceProvider.GetString("HighFlowStandardDeviation"));
                smvAbortResource.Add("9", ResourceProvider.GetString("HighFlowMeanValue"));
                smvAbortResource.Add("10", ResourceProvider.GetString("StateinProgress"));
                smvAbortResource.Add("11", ResourceProvider.GetString("VerificationComplete"));
                smvAbortResource.Add("12", ResourceProvider.GetString("TransmitterInFault"));
                smvAbortResource.Add("13", ResourceProvider.GetString("NoFactoryAirVerification"));
                smvAbortResource.Add("14", ResourceProvider.GetString("NoFieldReferencePointVerification"));
                smvAbortResource.Add("15", ResourceProvider.GetString("DriveFrequencyDrift"));
            }
            else
            {
                smvAbortResource.Add("0", ResourceProvider.GetString("NoAbort"));
                smvAbortResource.Add("1", ResourceProvider.GetString("ManualAbort"));
                smvAbortResource.Add("2", ResourceProvider.GetString("WatchdogTimeout"));
                smvAbortResource.Add("3", ResourceProvider.GetString("DriveFrequencyDrift"));
                smvAbortResource.Add("4", ResourceProvider.GetString("HighPeakDriveVoltage"));
                smvAbortResource.Add("5", ResourceProvider.GetString("HighDriveCurrentMean"));
                smvAbortResource.Add("6", ResourceProvider.GetString("HighDriveCurrentStandardDeviation"));
                smvAbortResource.Add("7", ResourceProvider.GetString("DriveLoopAGCReported"));
                smvAbortResource.Add("8", ResourceProvider.GetString("HighFlowStandardDeviation"));
                smvAbortResource.Add("9", ResourceProvider.GetString("HighFlowMeanValue"));
                smvAbortResource.Add("10", ResourceProvider.GetString("StateinProgress"));
                smvAbortResource.Add("11", ResourceProvider.GetString("VerificationComplete"));
                smvAbortResource.Add("12", ResourceProvider.GetString("WrongVerificationEnable"));
                smvAbortResource.Add("13", ResourceProvider.GetString("NoFactoryAirVerification"));
                smvAbortResource.Add("14", ResourceProvider.GetString("NoFactorywaterVerification"));
                smvAbortResource.Add("15", ResourceProvider.GetString("VerificationParameterRegistersNotSet"));
            }
            // Mode text for the last column. Unknown modes are written as the raw number, and
            // trailing periods are trimmed from the resource text when it is written.
            smvMode.Add("0", ResourceProvider.GetString("Disabled"));
            smvMode.Add("1", ResourceProvider.GetString("FullMeterVerification"));
            smvMode.Add("2", ResourceProvider.GetString("FactoryAirVerification"));
            smvMode.Add("3", ResourceProvider.GetString("FactoryWaterVerification"));
            smvMode.Add("4", ResourceProvider.GetString("SpecialDebugMode"));
            smvMode.Add("5", ResourceProvider.GetString("Abort"));
            smvMode.Add("6", ResourceProvider.GetString("BackgroundMeterVerification"));
            smvMode.Add("7", ResourceProvider.GetString("SinglePointBaseline "));
            smvMode.Add("8", ResourceProvider.GetString("SMVMeterFactorCalculation"));			

            // Rows are built highest ROWID first. position counts the cells so
            // AppendToStringBuilder can end the row at the 31st cell.
            foreach (var report in collection.OrderByDescending(x => x.ROWID))
            {                
                // Each report's data entries are loaded once, and every cell below searches this
                // list.
                List<MVData> mvList = _dbContext.GetMVDataList(report);
                int position = 0;
                string lpond = string.Empty, rpond = string.Empty;

                string value = string.Empty;
                string timeformat = string.Empty;
                string enddate = string.Empty;

                AppendToStringBuilder(report.RunNumber.ToString(), ref position);
                // The converted start time text is kept as the fallback cell for when the date
                // conversion throws.
                value = GetDataValueAsLocaleFormat(mvList, "FCFVDatalog_TimeInitiated", "UInt32", out statuscode);

                #region start datetime
                try
                {
                    // The culture patterns captured by CreateHeader give the date and the long
                    // time. If ConvertToDeviceTimeZone throws, the catch appends the fallback
                    // value instead, so the row still has exactly one date cell.
                    DateTime runTime = ConvertToDeviceTimeZone(mvList, report, currentZone, daylightSettings);                    

                    string date1 = runTime.ToString(ShortDatePattern);
                    timeformat = runTime.ToString(LongTimePattern);
                    enddate = date1 + " " + timeformat;
                    AppendToStringBuilder(enddate, ref position);
                }
                catch (Exception ex)
                {
                    log.Error("Exception captured in MVTestResult::  WriteData(): " + ex.Message);
                    AppendToStringBuilder(value, ref position);
                }
                #endregion

                // The normalized LPO and RPO texts are kept to compute the symmetry cell after the
                // result column.
                lpond = value = GetDataValueAsLocaleFormat(mvList, "FCFVDatalog_LPONormalizedData", "Float", out statuscode);
                AppendToStringBuilder(value, ref position);

                rpond = value = GetDataValueAsLocaleFormat(mvList, "FCFVDatalog_RPONormalizedData", "Float", out statuscode);
                AppendToStringBuilder(value, ref position);


                value = GetDataValueAsLocaleFormat(mvList, "SMVLPOMeterFactor", "Float", out statuscode);
                AppendToStringBuilder(value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "SMVRPOMeterFactor", "Float", out statuscode);
                AppendToStringBuilder(value, ref position);

                // Measurement-confidence devices get the pass, fail-reason or aborted text from
                // GetSMVResult. Other devices get Pass, Fail or Aborted from GetMVResult.
                if (IsMCSupported)
                {

                    value = GetSMVResult(report, mvList);
                }
                else
                {
                    value = GetMVResult(report, mvList, statuscode);
                }
                AppendToStringBuilder(value, ref position);

                // Symmetry is RPO minus LPO as parsed in the current culture; for example, 0.25
                // and 0.75 give 0.5. Inputs that cannot be parsed give 0, so this cell never
                // becomes -999.
                value = GetSymmetryNormalizedData(lpond, rpond);
                AppendToStringBuilder(value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "FRF_DeadBand_Base", "Float", out statuscode);
                AppendToStringBuilder(value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "FRF_DeadBand_Sym", "Float", out statuscode);
                AppendToStringBuilder(value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "AIDriveGain", "Float", out statuscode);
                AppendToStringBuilder(value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "LiveZero", "Float", out statuscode);
                AppendToStringBuilder(value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "Temperature", "Float", out statuscode);
                AppendToStringBuilder(value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "Density", "Float", out statuscode);
                AppendToStringBuilder(value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "FRF_Std_Pooled_Stiff", "Float", out statuscode);
                AppendToStringBuilder(value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "FRF_Uncertainty", "Float", out statuscode);
                AppendToStringBuilder(value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "FRF_LPO_RPO_Norm", "Float", out statuscode);
                AppendToStringBuilder(value, ref position);

                // The abort code is read once to decide the next seven cells. Any value other than
                // "0", an empty one included, writes -999 for mass, amplitude, stiffness and
                // damping.
                value = GetDataValueAsLocaleFormat(mvList, "AbortCode", "UInt16", out statuscode);
                var abortCodeValue = value;
                value = GetDataValueAsLocaleFormat(mvList, "MassLPO", "Float", out statuscode);
                AppendToStringBuilder(abortCodeValue != "0" ? "-999" : value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "MassRPO", "Float", out statuscode);
                AppendToStringBuilder(abortCodeValue != "0" ? "-999" : value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "LPOAmplitude", "Float", out statuscode);
                AppendToStringBuilder(abortCodeValue != "0" ? "-999" : value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "RPOAmplitude", "Float", out statuscode);
                AppendToStringBuilder(abortCodeValue != "0" ? "-999" : value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "StiffnessLPO", "Float", out statuscode);
                AppendToStringBuilder(abortCodeValue != "0" ? "-999" : value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "StiffnessRPO", "Float", out statuscode);
                AppendToStringBuilder(abortCodeValue != "0" ? "-999" : value, ref position);


                value = GetDataValueAsLocaleFormat(mvList, "Damping", "Float", out statuscode);
                AppendToStringBuilder(abortCodeValue != "0" ? "-999" : value, ref position);

                // Abort code cell: the mapped text without trailing periods, or the raw code when
                // it is unmapped. An empty code is not a key and becomes -999.
                value = GetDataValueAsLocaleFormat(mvList, "AbortCode", "UInt16", out statuscode);
                string temp = string.Empty;
                if (smvAbortResource.ContainsKey(value))
                {
                    temp = (smvAbortResource[value]).Trim(new char[] { '.' });
                    AppendToStringBuilder(temp, ref position);
                }
                else
                {
                    AppendToStringBuilder(value, ref position);
                }

                value = GetDataValueAsLocaleFormat(mvList, "SensorSerialNumber", "string", out statuscode);
                // Falls back to the report's own sensor serial number when the data list has none.
                value = string.IsNullOrEmpty(value) ? report.SensorSerialNumber : value;
                AppendToStringBuilder(value, ref position);

                // Sensor type search order: SensorType_Str16; then SensorType for Gen5 or FRP, or
                // FCFVDatalog_SensorType as stored for other devices; then the device's current
                // sensor type.
                value = GetDataValueAsLocaleFormat(mvList, "SensorType_Str16", "String", out statuscode);
                if (string.IsNullOrEmpty(value))
                {
                    if(isGen5orFRP)
                    {
                        value = GetDataValueAsLocaleFormat(mvList, "SensorType", "String", out statuscode);
                    }
                    else
                    {
                        value = GetDataValueAsLocaleFormat(mvList, "FCFVDatalog_SensorType", "", out statuscode);
                    }
                }
                AppendToStringBuilder(string.IsNullOrEmpty(value) ? lst : value, ref position);

                
                // ProLink version column, taken from the test info record or the data list as
                // described in GetTestInfo.
                value = GetTestInfo(report, mvList,out statuscode);
                AppendToStringBuilder(value, ref position);

                // Evaluated as (not isSM8XX and type not 75) or type 50. With the Is8XX feature on
                // and a type other than 75, or with type 50, the ECP column uses
                // TransmitterSoftwareVersionNumber; otherwise it uses Model700SoftwareRevision.
                if (!isSM8XX && devType != 75 || devType == 50)
                {
                    value = GetSWRevisionValueAsLocaleFormat(mvList, "TransmitterSoftwareVersionNumber", out statuscode);
                }
                else
                {
                    value = GetSWRevisionValueAsLocaleFormat(mvList, "Model700SoftwareRevision", out statuscode);
                }

                AppendToStringBuilder(value, ref position);

                // The transmitter software column prefers TransmitterSoftwareVersionNumber and
                // falls back to TransmitterSoftwareRevision when that is blank.
                value = GetSWRevisionValueAsLocaleFormat(mvList, "TransmitterSoftwareVersionNumber", out statuscode);

                if (string.IsNullOrWhiteSpace(value))
                    value = GetSWRevisionValueAsLocaleFormat(mvList, "TransmitterSoftwareRevision", out statuscode);
                                
                AppendToStringBuilder(value, ref position);

                value = GetDataValueAsLocaleFormat(mvList, "MVMode", "UInt16", out statuscode);

                temp = string.Empty;
                if (smvMode.ContainsKey(value))
                {
                    temp = (smvMode[value]).Trim(new char[] { '.' });
                    AppendToStringBuilder(temp, ref position);
                }
                else
                {
                    AppendToStringBuilder(value, ref position);
                }
            }
            // The file is written only for a nonempty collection. It overwrites any existing file,
            // is written as UTF-16 little-endian text, and the buffer is cleared afterwards.
            if (collection != null && collection.Count > 0)
            {
                using (StreamWriter sw = new StreamWriter(path, false, System.Text.Encoding.Unicode))
                {
                    sw.Write(_CSVData);
                    sw.Close();
                    _CSVData.Clear();
                }
            }
        }

        /// <summary>
        /// Appends one quoted cell and advances column. Null or empty values become -999. The cell
        /// is followed by a tab, or by a line break when column reaches CSVHeader_Length, so every
        /// row must supply exactly that many cells; a short row would run on into the next report's
        /// cells.
        /// </summary>
        private void AppendToStringBuilder(string value, ref int column)
        {
            column++;
            
            
            if (IsMCSupported)
            {
                if (column == this.CSVHeader_Length)//Last Column
                {
                    _CSVData.Append("\"" + (String.IsNullOrEmpty(value) ? "-999" : value) + "\"").AppendLine();
                }
                else
                {
                    _CSVData.Append("\"" + (String.IsNullOrEmpty(value) ? "-999" : value) + "\"").Append("\t");
                }
            }
            else
            {
                if (column == this.CSVHeader_Length)//Last Column
                {
                    _CSVData.Append("\"" + (String.IsNullOrEmpty(value) ? "-999" : value) + "\"").AppendLine();
                }
                else
                {
                    _CSVData.Append("\"" + (String.IsNullOrEmpty(value) ? "-999" : value) + "\"").Append("\t");
                }
            }
        }
        /// <summary>
        /// Parses both normalized strings in the current culture and returns RPO minus LPO as text.
        /// If either parse fails, the error is logged and "0" is returned. The LPO check
        /// short-circuits, so when LPO is bad, RPO is never parsed and stays 0.
        /// </summary>
        private string GetSymmetryNormalizedData(string LPONormalizedData, string RPONormalizedData)
        {
            _LPONormalizedData = _RPONormalizedData = _SymmetryNormalizedData = 0;

            if (!double.TryParse(LPONormalizedData, out _LPONormalizedData) || !double.TryParse(RPONormalizedData, out _RPONormalizedData))
            {
                log.Error(string.Format("MVTestResult :: WriteData() :: Failed to Try Parse the LPO or RPO value. LPO ND : {0} , RPO ND: {1}", _LPONormalizedData, _RPONormalizedData));
            }
            else
            {
                _SymmetryNormalizedData = _RPONormalizedData - _LPONormalizedData;
            }
            return _SymmetryNormalizedData.ToString();
        }

        /// <summary>
        /// Classifies a run as pass, fail or abort and returns the localised text, with a fail
        /// described by CheckReason from FRF_MV_Output_State. For devices that are neither Gen5 nor
        /// FRP, the packed FCFVDatalog_Status decides. For Gen5 and FRP devices, the AbortCode and
        /// StateAtAbort entries decide.
        /// </summary>
        private string GetSMVResult(MVReport report, List<MVData> mvList)
        {
            StatusCode statuscode = StatusCode.Good;
            int SMVresult;
            string value = string.Empty;
            bool MVStatus = false;
            int AbortCode = -1;
            int StateatAbort = -1;
            int status = -1;
            string getResult = string.Empty;

            value = GetDataValueAsLocaleFormat(mvList, "MVState", "", out statuscode);
            // MVStatus only records whether an MVState entry exists, not its value.
            MVStatus = !string.IsNullOrEmpty(value);

            value = GetDataValueAsLocaleFormat(mvList, "AbortCode", "UInt16", out statuscode);
            // A missing abort code counts as 0. A missing StateAtAbort stays -1, which never meets
            // the completion test below.
            AbortCode = !string.IsNullOrEmpty(value) ? Convert.ToInt32(value) : 0;

            value = GetDataValueAsLocaleFormat(mvList, "StateAtAbort", "UInt16", out statuscode);
            if (!string.IsNullOrEmpty(value))
            {
                StateatAbort = Convert.ToInt32(value);
            }

            string outputState = GetDataValueAsLocaleFormat(mvList, "FRF_MV_Output_State", "UInt16", out statuscode);
            ushort ouputStateValue = 0;
            // An unparsable or missing output state stays 0, which CheckReason reports as Unknown.
            ushort.TryParse(outputState, out ouputStateValue);

            if (!_Device.IsGen5Device && !_Device.IsFRPDevice)
            {
                // Packed status: the low four bits are the abort code, bits 4 to 6 the state at
                // abort, and bit 7 the fail flag. Example: 0x85 gives abort code 5 and state 0,
                // and bit 7 is set, so the run is Fail. A missing status stays -1 with all bits
                // set, which gives state 7 and Abort.
                value = GetDataValueAsLocaleFormat(mvList, "FCFVDatalog_Status", "UInt16", out statuscode);
                status = !string.IsNullOrEmpty(value) ? Convert.ToInt32(value) : status;
                AbortCode = (status & 0xF);
                StateatAbort = (status >> 4) & 0x7;
                if (StateatAbort != 0)
                {
                    SMVresult = Convert.ToUInt16(SMVResult.Abort);
                }
                else
                {
                    SMVresult = ((status & 0x80) == 0x80) ? Convert.ToUInt16(SMVResult.Fail) : Convert.ToUInt16(SMVResult.Pass);
                }

            }
            else
            {
                // A run counts as completed when the abort code is 0 and the state at abort is 16,
                // or 15 for device type 75. Completed runs use report.Result when it has a value,
                // and otherwise whether MVState was present. Anything else is Abort.
                bool isOverrideValue = ((_Device.Identity.DeviceTypeCode == 75) && (AbortCode == 0) && (StateatAbort == 15));
                if ((AbortCode == 0 && StateatAbort == 16) || isOverrideValue)
                {
                    if (report.Result.HasValue)
                    {
                        SMVresult = (Convert.ToBoolean(report.Result) ? Convert.ToUInt16(SMVResult.Pass) : Convert.ToUInt16(SMVResult.Fail));
                    }
                    else
                    {
                        SMVresult = (Convert.ToBoolean(MVStatus) ? Convert.ToUInt16(SMVResult.Pass) : Convert.ToUInt16(SMVResult.Fail));
                    }
                }
                else
                {
                    SMVresult = Convert.ToUInt16(SMVResult.Abort);
                }
            }

            switch (SMVresult)
            {
                case (int)SMVResult.Pass:
                    getResult = ResourceProvider.GetString("SMVPassResult");
                    break;
                case (int)SMVResult.Fail:
                    getResult = CheckReason(ouputStateValue);
                    break;
                case (int)SMVResult.Abort:
                    getResult = ResourceProvider.GetString("Aborted");
                    break;
                default:
                    break;

            }

            return getResult;
        }

        /// <summary>
        /// Keeps bits 6 to 14 of the output state and maps a single set bit to its failure text,
        /// with bits 13 and 14 sharing one text. More than one set bit, or none, gives Unknown. For
        /// example, 0x0203 masks to 0x200 and reads as bit 9, while 0x0140 masks to 0x140 and reads
        /// as Unknown.
        /// </summary>
        private string CheckReason(int outputState)
        {
            string getFailreason = string.Empty;
            switch (Convert.ToUInt16(outputState) & 0x7FC0)
            {
                case 0x40:      // Bit 6 set
                    getFailreason = ResourceProvider.GetString("FaileBit6");
                    break;
                case 0x80:      // Bit 7 set
                    getFailreason = ResourceProvider.GetString("FaileBit7");
                    break;
                case 0x100:      // Bit 8 set
                    getFailreason = ResourceProvider.GetString("FaileBit8");
                    break;
                case 0x200:      // Bit 9 set                
                    getFailreason = ResourceProvider.GetString("FaileBit9");
                    break;
                case 0x400:      // Bit 10 set                
                    getFailreason = ResourceProvider.GetString("FaileBit10");
                    break;
                case 0x800:      // Bit 11 set               
                    getFailreason = ResourceProvider.GetString("FaileBit11");
                    break;
                case 0x1000:      // Bit 12 set               
                    getFailreason = ResourceProvider.GetString("FaileBit12");
                    break;
                case 0x2000:        // Bit 13 set
                case 0x4000:        // Bit 14 set
                case 0x8000:        // Bit 15 set                
                    getFailreason = ResourceProvider.GetString("FaileBit13");
                    break;              
                default:
                    getFailreason = ResourceProvider.GetString("Unknown");
                    break;
            }

            return getFailreason;
        }

        /// <summary>
        /// Pass needs abort code "0", report.Result true and GetMVStatus true. Abort code "0" in
        /// any other case is Fail. Any other abort code, a missing one included, is Aborted. The
        /// code parameter serves only as the out target.
        /// </summary>
        private string GetMVResult(MVReport report, List<MVData> mvList, StatusCode code)
        {
            bool MVStatus = GetMVStatus(mvList);
            bool? Result = (bool?)report.Result;

            if (GetDataValueAsLocaleFormat(mvList, "AbortCode", "UInt16", out code) == "0")
            {
                if (Result == true && MVStatus)
                {
                    return ResourceProvider.GetString("Pass");
                }
                else
                {
                    return ResourceProvider.GetString("Fail");
                }
            }
            else
            {
                return ResourceProvider.GetString("Aborted");
            }

        }

        /// <summary>
        /// Returns the status flag that is combined with report.Result. For non-Gen5 devices whose
        /// type code is not one of the three, MVState parsed as a boolean wins when present
        /// (unparsable text gives false); otherwise a FCFVDatalog_Status with bit 7 clear gives
        /// true; otherwise the result is false. For all other devices the result is true only when
        /// the LPO and RPO out-of-limit values sum to 0.
        /// </summary>
        private bool GetMVStatus(List<MVData> mvData)
        {
            bool result = false;
            StatusCode statuscode = StatusCode.Good;
            if (!_Device.IsGen5Device && _Device.Identity.DeviceTypeCode != 0x4E && _Device.Identity.DeviceTypeCode != 0x4C && _Device.Identity.DeviceTypeCode != 0x4F)
            {
                string StiffnessStatus = GetDataValueAsLocaleFormat(mvData, "MVState", " ", out statuscode);
                string CalStatus = GetDataValueAsLocaleFormat(mvData, "FCFVDatalog_Status", "UInt16", out statuscode);

                if (!string.IsNullOrEmpty(StiffnessStatus))
                {
                    bool.TryParse(StiffnessStatus, out result);
                }
                else if (!string.IsNullOrEmpty(CalStatus))
                {
                    int calStatus = 0;
                    int.TryParse(CalStatus, out calStatus);
                    result = !((calStatus & 0x80) == 0x80);
                }
            }
            else
            {
                ushort LPOLimit = 0;
                // A missing or unparsable value counts as 0, so a run with neither entry gives
                // true.
                ushort.TryParse(GetDataValueAsLocaleFormat(mvData, "StiffnessOutOfLimitsLPO", "UInt16", out statuscode), out LPOLimit);

                ushort RPOLimit = 0;
                ushort.TryParse(GetDataValueAsLocaleFormat(mvData, "StiffnessOutOfLimitsRPO", "UInt16", out statuscode), out RPOLimit);

                // Example: LPO 0 and RPO 1 sum to 1, so the result is false.
                result = LPOLimit + RPOLimit > 0 ? false : true;
            }
            return result;
        }

        /// <summary>
        /// Disables the page buttons with a progress message and asks for a file name, seeded by
        /// CreateFilePath and by the dialog path stored under MVTestResult. If the user confirms,
        /// it exports on the UI thread. Whatever the outcome, the working directory is reset, the
        /// dialog is disposed and the buttons are restored, with Next set back to
        /// isNextButtonEnabled.
        /// </summary>
        public void btnExportToCSV_Click(object sender, RoutedEventArgs e)
        {
            SetPageButtonsState(false, false, "ExportToCSVProgressMessage");
            System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();
            saveDialog.DefaultExt = "Csv";
            saveDialog.Filter = "Csv file (*.csv)|*.csv";
            saveDialog.AddExtension = true;
            saveDialog.RestoreDirectory = true;
            saveDialog.Title = ResourceProvider.GetString(ResourceProvider.GetString("SaveAs"));
            string filename = CreateFilePath();
            saveDialog.FileName = filename;
            saveDialog = (System.Windows.Forms.SaveFileDialog)ProLinkSettings.CreateOrSaveDialogPath(saveDialog,"MVTestResult");
            if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The chosen path is stored under the same key that CreateOrSaveDialogPath reads.
                ProLinkSettings.DialogPathUpdate("MVTestResult", saveDialog.FileName.ToString());
                // The current directory is reset to the application path because relative paths
                // depend on it.
                Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
                ExportToCSV(saveDialog.FileName);
            }
            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
            saveDialog.Dispose();
            SetPageButtonsState(true, isNextButtonEnabled, string.Empty);
        }

        /// <summary>
        /// Sets export and Next, and Back unless previous results are shown, then shows the
        /// localised message. It does nothing for measurement-confidence devices, so their buttons
        /// keep the state set elsewhere.
        /// </summary>
        public void SetPageButtonsState(bool value, bool isNextEnabled, string message)
        {
            if (!IsMCSupported)
            {
                btnExportToCSV.IsEnabled = value;
                if (!_isPreviousResult)
                {
                    btnBackTestPage.IsEnabled = value;
                }
                btnNextTestPage.IsEnabled = isNextEnabled;

                ExportMVStatus.Text = ResourceProvider.GetString(message);
            }
        }

        private void btnCancelTestPage_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Detaches the chart host from the logical tree, clears its child and disposes the chart,
        /// so mvGraph must not be drawn or saved after this call. Failures are logged.
        /// </summary>
        public void Close()
        {
            try
            {
                this.RemoveLogicalChild(MVGraphHost);
                MVGraphHost.Child = null;
                mvGraph.Dispose();

            }
            catch (Exception ex)
            {
                log.Error("Exception occured while closing Meter verification test result page", ex);
            }
        }



        #region Property change Interface
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised by the ImagePath and StatusText setters for the result panel's bindings.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Asks the customer info view model to stop syncing device history. viewModel exists only
        /// outside simulation, so Unloaded skips this call in simulation mode.
        /// </summary>
        public void StopSync()
        {
            viewModel.IsStopSync = true;

        }

        /// <summary>
        /// Stops history sync when the page is unloaded, except in simulation, where there is no
        /// sync view model.
        /// </summary>
        private void MVTestResult_Unloaded(object sender, RoutedEventArgs e)
        {
                if(!isSimulation)
                {
                this.StopSync();
                }
            
        }
    }
}
