/*
 * Shows the meter verification reports stored for the connected device. When the control loads, it
 * fetches the device's report collection from the database context, converts the report times,
 * fills the previous-reports grid and passes the chosen run of reports to the view model, which
 * draws the graph into RptViewer. Initialize must run first, because it creates the device data,
 * database context and view model that every handler uses, and it wires the Loaded, Unloaded,
 * selection and column-drag handlers. The load path and the grid selection handler share
 * _AllReports and _dbContext.Report; selecting a report in the grid redraws the graph starting
 * from that report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Reporting.WinForms;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for BaseLineReportControl.xaml
    /// </summary>
    public partial class BaseLineReportControl : ProLinkWidgetControl
    {
        private readonly Logger log = NLog.LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Gets/Sets the resource provider instance.
        /// </summary>
        public IResourceProvider ResourceProvider { get; set; }

        /// <summary>
        /// Set in Initialize from the widget context, and every handler reads the device through
        /// this field, so none of them can run before Initialize.
        /// </summary>
        private ClientNDDADevice _Device;
        private MeterVerificationContext _dbContext;
        private MVDeviceData _DeviceInfo;



        private BaseLineReportControlViewModel dataModel;
        /// <summary>
        /// Filled on load with every report for this device after time conversion. The selection
        /// handler walks it again and does nothing while it is still null.
        /// </summary>
        private List<MVReport> _AllReports;

        public BaseLineReportControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on Loaded. The export flag is raised for the whole load and cleared again at the
        /// end, the field baseline run flag is cleared, and a wait cursor shows while the database
        /// work runs.
        /// </summary>
        public void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //Set the flag for memverification baseline status 
            _Device.MVFieldBaseLineRun.ISMVExported = true;
            _Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = false;
            // Invoke blocks until the UI thread has set the cursor, so the wait cursor is showing
            // before the reads start.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                 new Action(
                     () =>
                     {
                         Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                     }));
            string finalAssyNumber = _Device.ReadValue<string>("FinalAssemblyNumber");
            string coreProcessorFinalAssyNumber = _Device.ReadValue<string>("CoreProcessorFinalAssemblyNumber");
           
            // Both database queries below receive these two assembly numbers and the confidence
            // flag, together with the device IDs, to select this device's reports.
            bool isMeasurementConfidence = _Device.IsFeatureEnabled("IsMeasurementConfidence");
            //The Report data is stored in current system zone for gen4 and FRP(gen 5).
            //Hence this data is to be changed to device zone before it is shown on UI
            if (_Device.Identity.DeviceTypeCode == 70 || _Device.Identity.DeviceTypeCode == 72 || _Device.Identity.DeviceTypeCode == 73
                ||  _Device.IsFRPDevice  || _Device.Identity.DeviceTypeCode == 74)
            {
                // ConvertToDeviceTimeZone adds this offset in hours, and daylight saving as 0 or
                // 1, to each report time.
                float timeZoneUnits = _Device.ReadValue<float>("TimeZoneUnits");
                int dayLightSavingsTime = _Device.ReadValue<bool>(("DayLightSavingsTime")) ? 1 : 0;

                _AllReports = _dbContext.GetReportCollectionCPID(_DeviceInfo.CPHartDeviceID, _DeviceInfo.SensorSerialNumber, _Device.DeviceName, finalAssyNumber, coreProcessorFinalAssyNumber,isMeasurementConfidence);
                //Convert Report Collection Time zone
                _AllReports = ConvertToDeviceTimeZone(_AllReports, timeZoneUnits, dayLightSavingsTime);
            }
            else
            {
                _AllReports = _dbContext.GetReportCollection(_DeviceInfo.CPHartDeviceID, _DeviceInfo.SensorSerialNumber, _Device.DeviceName, finalAssyNumber, coreProcessorFinalAssyNumber, isMeasurementConfidence);
                // For other devices only the DateTimeKind of each stored time is reset; the clock
                // value stays the same.
                _AllReports = ConvertToSystemTimeZone(_AllReports);
            }
            if (_AllReports != null && _AllReports.Count > 0)
            {
                _DeviceInfo.VerifyChangesInRunNumber();
                // Max over a nullable int skips nulls, so it is null only when no report has a
                // baseline count, and in that case the whole collection is used without a ROWID
                // floor.
                int? maxBaseLineCount = _AllReports.Max(y => y.BaselineCount);
                List<MVReport> Kvalues = new List<MVReport>();
                List<MVReport> tmpReportCollection = new List<MVReport>();
                if(maxBaseLineCount!=null)
                {
                    // These are all reports with the highest count. Because the maximum came from
                    // this same list, at least one report matches, and the first one in stored
                    // order sets the ROWID floor.
                    Kvalues = _AllReports.Where(r => r.BaselineCount == maxBaseLineCount).ToList();
                    tmpReportCollection = ReportCollectionWithbaselineCnt(_AllReports, Kvalues);
                }
                else
                {
                    tmpReportCollection = ReportCollwithOutBaseLinCnt(_AllReports);
                }                
                // Both builders return reports newest first, so reversing the list gives the
                // oldest-first order that the graph receives.
                tmpReportCollection.Reverse();
                this.dataModel.UpdateGraphImageFromReportCollection(tmpReportCollection, this.RptViewer);
                string filename = string.Empty;
                // A non-empty file name from the view model is shown under the finished-baseline
                // text.
                filename = this.dataModel.GetFileName();
                if (!String.IsNullOrEmpty(filename))
                {
                    TxtInfo.Text = ResourceProvider.GetString("AfterBaselineFinish") + "\n" + filename;
                }
                dataModel.GetOrCreateFolderPath(RptViewer);
                
            }

            // Back on the UI thread, the cursor is restored and the export message is toggled on
            // the open wizard. The baseline wizard is checked before the field reference point
            // wizard.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                    () =>
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                        WizardWidget wizardWidget = null;
                        IDeviceWidget Baseline = _Device.Context.GetWidget("MeterVerificationBaselineWizard");
                        IDeviceWidget FieldPoint = _Device.Context.GetWidget("MVFieldReferencePointWizard");
                        if (Baseline != null)
                        {
                            wizardWidget = Baseline.Widget as WizardWidget;
                        }
                        else if (FieldPoint != null)
                        {
                            wizardWidget = FieldPoint.Widget as WizardWidget;
                        }                        
                        if (wizardWidget != null)
{
                        wizardWidget.ShowHideExportMesage(); }
                      
                    }));
            //Export Done Reset the flag
            _Device.MVFieldBaseLineRun.ISMVExported = false;
        }

        /// <summary>
        /// Walks the reports newest first. A report enters the grid only if its source type is not
        /// MV, its AbortCode value is "0" and its ROWID is at least that of the first report in
        /// _Baselinereport. The newest such report becomes _dbContext.Report. From that report on,
        /// every report of any source whose ROWID passes the floor is returned for the graph.
        /// </summary>
        public List<MVReport>ReportCollectionWithbaselineCnt(List<MVReport> _AllReports, List<MVReport> _Baselinereport)
        {
            List<ReportDataSets> dataSource = new List<ReportDataSets>();
            MVReport reportToshow = null;
            List<MVReport> ReportCollection = new List<MVReport>();
            foreach (MVReport report in _AllReports.OrderByDescending(x => x.DateTime))
            {
                if (report.SourceType != (int)MVReportSourceType.MV ) //Do not show the report if the run for the series did not start
                {
                    // A report with no AbortCode entry, or with any value other than "0", stays
                    // out of the grid and cannot become the shown report.
                    MVData mvData = _dbContext.GetMVData(report, "AbortCode");
                    if (mvData != null && mvData.Value == "0")
                    {
                        ReportDataSets tmpDataSet = new ReportDataSets { Report = report, TestInfo = _dbContext.GetTestInfo(report) };
                        if (!dataSource.Contains(tmpDataSet))
                        {
                            if (report.ROWID >= _Baselinereport[0].ROWID)
                                dataSource.Add(tmpDataSet);
                        }

                        // Only the first match is kept, and because of the descending order it is
                        // the newest one.
                        if (reportToshow == null)
                            reportToshow = report;
                    }
                }
                // Once a shown report has been found, each older report in the walk is collected,
                // including those the grid skipped.
                if (reportToshow != null)
                {
                    if (report.ROWID >= _Baselinereport[0].ROWID)
                        ReportCollection.Add(report);
                }
            }

            // Each call replaces the grid's items rather than adding to them.
            GrdPreviousReports.ItemsSource = dataSource;
            _dbContext.Report = reportToshow;
            return ReportCollection;
        }
        /// <summary>
        /// Follows the same walk as ReportCollectionWithbaselineCnt but without the ROWID floor; it
        /// is used when no report carries a baseline count.
        /// </summary>
        public List<MVReport>ReportCollwithOutBaseLinCnt(List<MVReport> _AllRepots)
        {
            List<ReportDataSets> dataSource = new List<ReportDataSets>();
            MVReport reportToshow = null;
            List<MVReport> ReportCollection = new List<MVReport>();
            foreach (MVReport report in _AllReports.OrderByDescending(x => x.DateTime))
            {
                if (report.SourceType != (int)MVReportSourceType.MV ) //Do not show the report if the run for the series did not start
                {
                    MVData mvData = _dbContext.GetMVData(report, "AbortCode");
                    if (mvData != null && mvData.Value == "0")
                    {
                        ReportDataSets tmpDataSet = new ReportDataSets {Report = report, TestInfo = _dbContext.GetTestInfo(report)};
                        if (!dataSource.Contains(tmpDataSet))
                        {
                            dataSource.Add(tmpDataSet);
                        }

                        if (reportToshow == null)
                            reportToshow = report;
                    }
                }
                if (reportToshow != null)
                {
                    ReportCollection.Add(report);
                }
            }

            GrdPreviousReports.ItemsSource = dataSource;
            _dbContext.Report = reportToshow;
            return ReportCollection;
        }

        /// <summary>
        /// Rebuilds the graph from the picked report back to the oldest. Walking newest first,
        /// collection starts at the report whose ID matches and takes every older one. For example,
        /// with R3, R2, R1 and R2 picked, the graph receives R1, R2.
        /// </summary>
        private void grdPreviousReports_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ReportDataSets dataSet = GrdPreviousReports.SelectedItem as ReportDataSets;
            if (dataSet != null && _AllReports != null)
            {
                _dbContext.Report = dataSet.Report;
                List<MVReport> tmpReportCollection = new List<MVReport>();
                bool isSelected = false;
                foreach (MVReport report in _AllReports.OrderByDescending(x => x.DateTime))
                {
                    if (report.ID == dataSet.Report.ID)
                        isSelected = true;
                    if (isSelected)
                        tmpReportCollection.Add(report);
                }
                tmpReportCollection.Reverse();
                dataModel.UpdateGraphImageFromReportCollection(tmpReportCollection, this.RptViewer);
                // Closes the report list popup once a report has been chosen.
                ViewReportPopUP.IsOpen = false;

            }
        }

        /// <summary>
        /// Runs when the control unloads and writes only an info log entry.
        /// </summary>
        private void MVReportPage_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    log.Info("Saving the meter verification result to PDF, CSV and copying fieldbaseline.csv");
                }
                catch (Exception ex)
                {
                    log.Error("Error while saving meter verification result to PDF, CSV and copying fieldbaseline.csv"+ ex.Message) ;
                }
            }
                catch (Exception) 
            {

            }
        }

        /// <summary>
        /// Must run before the control loads. It builds the device data, database context and view
        /// model that MainWindow_Loaded and the grid handlers depend on, then sets the localized
        /// button text and column headers.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            _Device = Context.Device;
            _DeviceInfo = new MVDeviceData(_Device);
            _dbContext = new MeterVerificationContext();
            this.Unloaded += MVReportPage_Unloaded;
            dataModel = new BaseLineReportControlViewModel(_Device, _DeviceInfo, _dbContext);
            this.DataContext = dataModel;
            ResourceProvider = this.Context.ResourceProvider;
            this.BtnSavePrint1.Text = ResourceProvider.GetString("PrintReport_baseline");
            DateTimeColumn.Header = ResourceProvider.GetString("DateTime");
            TestNameColumn.Header = ResourceProvider.GetString("TestName");
            ResultColumn.Header = ResourceProvider.GetString("Result");
            MvRunNumberColumn.Header = ResourceProvider.GetString("RunNumber");

            // Loaded is wired only after the fields above are set, so the load handler finds them
            // ready.
            this.Loaded += MainWindow_Loaded;

            GrdPreviousReports.SelectionChanged += grdPreviousReports_SelectionChanged;
            // The converters are page resources, and they receive the resource provider here so
            // the result and test name columns can look up their text.
            ResultConverter resultConverter = this.FindResource("ResultConverter") as ResultConverter;
            if (resultConverter != null)
                resultConverter.ResourceProvider = ResourceProvider;
            TestNameConverter testNameConverter = this.FindResource("TestNameConverter") as TestNameConverter;
            if (testNameConverter != null)
                testNameConverter.ResourceProvider = ResourceProvider;
            // Registered with handledEventsToo set, so the width limit still applies when the
            // header thumb has already handled the drag.
            GrdPreviousReports.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(GrdPreviousReports_DragDelta), true);
        }

        private void reportHost_GotFocus(object sender, RoutedEventArgs e)
        {
            ViewReportPopUP.IsOpen = false;
        }
        /// <summary>
        /// Keeps a dragged column between 120 and 180 device-independent units. Dragging to 100
        /// snaps back to 120, and dragging to 200 snaps to 180.
        /// </summary>
        void GrdPreviousReports_DragDelta(object sender, DragDeltaEventArgs e)
        {
            GridViewColumnHeader columnHeader = ((e.OriginalSource as Thumb).TemplatedParent as GridViewColumnHeader);
            if (columnHeader != null)
            {
                if (columnHeader.Column.ActualWidth < 120)
                {
                    columnHeader.Column.Width = 120;
                }
                if (columnHeader.Column.ActualWidth > 180)
                {
                    columnHeader.Column.Width = 180;
                }
            }
        }

        private void BtnSavePrint_Click(object sender, RoutedEventArgs e)
        {

            this.RptViewer.PrintDialog();

        }

        /// <summary>
        /// Copies into the tooltip the text of the TextBlock named after the button plus "1". For a
        /// button named BtnSavePrint that is BtnSavePrint1, the label set in Initialize.
        /// </summary>
        private void BtnReportPage_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Button btn = sender as Button;
            string ctrlName = btn.Name + "1";
            TextBlock txt = (TextBlock)this.FindName(ctrlName);
            btn.ToolTip = txt.Text;

        }

        /// <summary>
        /// Converts the report collection to device time zone. 
        /// This function is used to convert the data from system time zone to device time zone,as they are displayed in clilent time zone
        /// </summary>
        /// <param name="reportCollection">Client Time zone report collection</param>
        /// <param name="currentZone">Current Devices  Time zone offset</param>
        /// <param name="daylightSettings">Day Light Settings</param>
        public List<ProLink.DataEntityLibrary.MVReport> ConvertToDeviceTimeZone(List<ProLink.DataEntityLibrary.MVReport> reportCollection, float currentZone, int daylightSettings)
        {
            List<ProLink.DataEntityLibrary.MVReport> UpdatedReportCollection = new List<ProLink.DataEntityLibrary.MVReport>();
            if (reportCollection.Count > 0)
            {
                foreach (ProLink.DataEntityLibrary.MVReport dataApi in reportCollection)
                {
                    DateTime dt = DateTime.Now;
                    //the following code is added for Gen5 and FRP.In Gen4 either report time or report Initiated is not used.
                    if (_Device.IsGen5Device || _Device.IsFRPDevice)
                    {
                        // Gen5 and FRP reports use the initiation time stored as Unix seconds
                        // under FCFVDatalog_TimeInitiated; when that value is missing, the stored
                        // report time is used instead.
                        string reportInitatedTime = dataApi.MVData.Where(x => x.Name == "FCFVDatalog_TimeInitiated").Select(x => x.Value).FirstOrDefault();
                        DateTime reportTime = Convert.ToDateTime(dataApi.DateTime);
                        if (!string.IsNullOrEmpty(reportInitatedTime))
                        {
                            long t;
                            // If the text does not parse, t stays 0 and the time becomes the Unix
                            // epoch itself.
                            long.TryParse(reportInitatedTime, out t);
                            reportTime = FromUnixTime(t);
                        }
                        // The zone offset and the daylight hour are added on top. For example,
                        // 10:00 with a zone of -5.5 and daylight 1 becomes 05:30.
                        dt = reportTime.AddHours(currentZone).AddHours(daylightSettings);
                    }
                    // The report objects are changed in place, and those same objects are added to
                    // the new list.
                    dataApi.DateTime = dt;
                    UpdatedReportCollection.Add(dataApi);
                }
            }
            return UpdatedReportCollection;
        }

        /// <summary>
        /// Converts Unix seconds to a UTC DateTime; for example, 3600 gives the epoch plus one
        /// hour.
        /// </summary>
        private DateTime FromUnixTime(long unixTime)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// Converts the report collection to system time zone.
        /// This is used to convert FRP data from device time zone to system time zone.
        /// </summary>
        /// <param name="reportCollection">Client Time zone report collection</param>
        /// <returns></returns>
        public List<ProLink.DataEntityLibrary.MVReport> ConvertToSystemTimeZone(List<ProLink.DataEntityLibrary.MVReport> reportCollection)
        {
            List<ProLink.DataEntityLibrary.MVReport> UpdatedReportCollection = new List<ProLink.DataEntityLibrary.MVReport>();
            if (reportCollection.Count > 0)
            {
                foreach (ProLink.DataEntityLibrary.MVReport dataApi in reportCollection)
                {
                    // SpecifyKind changes only the kind flag and not the clock value, so times
                    // display as they were stored.
                    DateTime dt = DateTime.SpecifyKind(Convert.ToDateTime(dataApi.DateTime), DateTimeKind.Unspecified);
                    dataApi.DateTime = dt;
                    UpdatedReportCollection.Add(dataApi);
                }
            }
            return UpdatedReportCollection;
        }
    }
}
