/*
 * Builds a meter verification report for one stored or simulated run, shows it in a report viewer
 * with a trend-graph image, and saves it as PDF plus CSV or Excel in a per-run folder. On Loaded,
 * MainWindow_Loaded takes one of two paths. Either it builds a simulated report from live device
 * values, or it reads the device's stored reports, splits them into a grid and a graph list, draws
 * the graph to a PNG in the application folder and then fills the report from the chosen run.
 * _dbContext.Report and mVDatas hold that current run, and GetData, the Test* checks and both
 * report loaders read it; the cmp* mask fields connect AssignValues to the checks. A background
 * thread writes the export files into the run folder, and SetPageButtonsState marshals button and
 * message updates onto the UI thread so that loaders, the timer and the export thread can all call
 * it.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Linq;
using NLog;
using ProLink.DataEntityLibrary;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using Microsoft.Reporting.WinForms;
using System.Reflection;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using Unity;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Timers;
using System.Globalization;
using Gigasoft.ProEssentials;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Text;
using System.Text.RegularExpressions;
using ProLink.Core.Util;
using System.Windows.Forms.Integration;
using IValueFormatter = ProLink.Core.IValueFormatter;
using Antlr.StringTemplate;
#endregion
namespace ProLink.DeviceUI
{
    public partial class MVReportPage : UserControl
    {
        #region Private Fields
        /// <summary>
        /// Exceptions from the timer, graph drawing, export and the reflection helpers are written
        /// here instead of being shown; most catch blocks in this class end in nothing but a log
        /// call.
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The connected device. Its identity and feature flags choose mask sets, table rows and
        /// templates, and its ReadValue supplies live values for simulated and history reports.
        /// </summary>
        private ClientNDDADevice _Device;
        private IUnityContainer _container;
        /// <summary>
        /// Holds the current run in Report. Whichever method sets Report must also reload mVDatas
        /// from it, because GetData reads values through mVDatas while other lookups use Report
        /// directly.
        /// </summary>
        private MeterVerificationContext _dbContext ;
        /// <summary>
        /// Device-level data shared with the graph settings. Its IsOnlineSupported flag is switched
        /// by the report loaders and decides online or offline headers, counter labels, note text
        /// and graph layout.
        /// </summary>
        private MVDeviceData _DeviceInfo;
        /// <summary>
        /// A fixed en-US culture, used when raw values with no item definition are turned into text
        /// and when the schedule hours are converted to text.
        /// </summary>
        private CultureInfo Info = new CultureInfo("en-US");
        /// <summary>
        /// True when the MC layout is in use. It selects the SMVReport template, the extra MC
        /// tables and parameters and Excel instead of CSV export, and it turns a critical Fail into
        /// Warning.
        /// </summary>
        private bool IsMCSupported;
        /// <summary>
        /// Created only by the standard constructor; it supplies the previous-results table for MC
        /// reports of stored runs.
        /// </summary>
        private HistoryMeterStatusViewModel MeterHistoryModel;
        /// <summary>
        /// Created only by the meter-history constructor; it supplies the run counter and the
        /// previous results for simulated reports.
        /// </summary>
        private HistoryMeterStatusSimulationViewModel SimulationHistoryModel;
        /// <summary>
        /// Chooses between the two non-MC layouts. The value "NewSmvReport" selects
        /// NewSMVReport.rdlc and the new CSV template; any other value selects the older ones.
        /// </summary>
        private string formatReport = ProLinkSettings.ProlinkSmvReportFormat;
        /// <summary>
        /// The culture handed in by the caller; SaveReportToPDF puts it back on the thread after
        /// rendering.
        /// </summary>
        private CultureInfo _CurrentCultureInfo;
        /// <summary>
        /// Non-null only when built by the meter-history constructor. It makes GetData and
        /// SetReportDatasource read live device values, makes TestCritical return Pass at once,
        /// replaces the load timer with direct building, and its simulation flag selects the
        /// simulated report path.
        /// </summary>
        private MCMeterHistory meterHistory;
        /// <summary>
        /// The start page taken from the meter history; the simulation graph settings draw their
        /// data from it.
        /// </summary>
        private MVSimulationStartPage startPage;
        /// <summary>
        /// The saved-folder message built by DisplayFilePath. The CSV export button writes it back
        /// into TxtInfo when it finishes.
        /// </summary>
        private string reportPageMessage = string.Empty;
        /// <summary>
        /// The run number, as text, of the report last built. The report loaders set it, and
        /// GetReportSavedPath uses it as the last part of the export folder name.
        /// </summary>
        public string RunNumber = "";
        /// <summary>
        /// The run number of the last successful export. The load paths compare it with the current
        /// run, so a reload of the same run writes no new files.
        /// </summary>
        public string duplicateRunNumber = "";
        /// <summary>
        /// A test-result page built on each load. The export thread asks it for the detailed CSV
        /// file name and has it write that file.
        /// </summary>
        private MVTestResult _TestResultPage;
        /// <summary>
        /// Export-loop flag. StartExportingMVData raises it, and SMVExportThread and CloseWizard
        /// clear it.
        /// </summary>
        public bool _IsSMVExported;

        /// <summary>
        /// Shared scratch value for the Test* checks. Each check first sets it to "Pass", may
        /// change it to "Warning" or "Fail", and returns its localized text, so it holds a resource
        /// key and not display text.
        /// </summary>
        private string PassOrFail = "Pass";
        /// <summary>
        /// Result text for the configuration-change rows of the pass/fail and audit tables. It
        /// starts as the key "Pass" and is set only when the current run carries a ConfigChanged
        /// value.
        /// </summary>
        private string configChangedAlarm = "Pass";
        /// <summary>
        /// Result text for the zero-change rows. It starts as "Pass" and is set only when the run
        /// carries a ZeroChanged value, with a separate rule for baseline runs that skipped zero
        /// calibration.
        /// </summary>
        private string zeroChangedAlarm = "Pass";

        #region Status Conditions

        /// <summary>
        /// Register masks for TestTransmitter. Each one is ANDed with the matching stored register,
        /// and any non-zero result gives Warning. AssignValues loads them per device type; a helper
        /// that does not name a mask leaves it at its current value, which is 0 on the first load.
        /// </summary>
        private int cmpT420 = 0;
        private int cmpT422 = 0;
        private int cmpT424 = 0;
        private int cmpT433 = 0;
        private int cmpT421 = 0;
        private int cmpT419 = 0;

        /// <summary>
        /// Condition-word and extra-register masks. cmpTcndtnWrd4, cmpTcndtnWrd5 and cmpTreg5589
        /// belong to TestTransmitter, and cmpOthr420, cmpOthr421 and cmpOthr5590 to TestOtherAlrms.
        /// Only the 5700-family, gen5 and Ethernet helpers set the condition-word and 5589/5590
        /// masks.
        /// </summary>
        private int cmpTcndtnWrd4 = 0;
        private int cmpTcndtnWrd5 = 0;
        private int cmpTreg5589 = 0;
        private int cmpOthr420 = 0;
        private int cmpOthr421 = 0;
        private int cmpOthr5590 = 0;

        /// <summary>
        /// Status-byte masks: cmpTstatus* feed TestTransmitter and cmpOstatus* feed TestOtherAlrms.
        /// The 800, 2400N/P and 2700F/P helpers set none of them.
        /// </summary>
        private int cmpTstatus0 = 0;
        private int cmpTstatus3 = 0;
        private int cmpTstatus4 = 0;
        private int cmpOstatus0 = 0;
        private int cmpOstatus1 = 0;
        private int cmpOstatus5 = 0;
        private int cmpOstatus14 = 0;
        private int cmpOtrcndwrd5 = 0;
        /// <summary>
        /// Sensor masks. TestSensor assigns all of these itself on each call and picks the set by
        /// device type, so AssignValues does not affect them.
        /// </summary>
        private int cmpSenstatus0 = 0;
        private int cmpSenstatus2 = 0;
        private int cmpSenstatus4 = 0;
        private int cmpSenstatus5 = 0;
        private int cmpSenstatus1 = 0;
        private int cmpSenreg433 = 0;
        private int cmpSenreg422 = 0;
        private int cmpSenreg420 = 0;
        private int cmpSenreg419 = 0;
        /// <summary>
        /// Masks for TestMaintenance: status bytes 5 and 15, condition word 5, and registers 421,
        /// 422 and 5590.
        /// </summary>
        private int cmpMstatus5 = 0;
        private int cmpMstatus15 = 0;
        private int cmpMcndwrd5 = 0;
        private int cmpMreg421 = 0;
        private int cmpMreg422 = 0;
        private int cmpMreg5590 = 0;
        #endregion

        #region Properties

        /// <summary>
        /// Resolved from the container in both constructors and also handed to the grid converters.
        /// Captions, labels, units and result texts in this class go through its GetString.
        /// </summary>
        public IResourceProvider ResourceProvider { get; set; }

        /// <summary>
        /// Row collections bound to the report as data sources, each row a DataDictionary key/value
        /// pair. Both report loaders create them anew on every build, so rows from a previous run
        /// are not carried over.
        /// </summary>
        private ObservableCollection<DataDictionary> _TestInfoDataSet1;
        private ObservableCollection<DataDictionary> _TestDefinition;
        private ObservableCollection<DataDictionary> _TestInfoDataSet2;
        private ObservableCollection<DataDictionary> _DeviceIdentification;
        private ObservableCollection<DataDictionary> _SensorIdentification;
        private ObservableCollection<DataDictionary> _SensorConditions;
        private ObservableCollection<DataDictionary> _FlowConfigurations;
        private ObservableCollection<DataDictionary> _DensityConfigurations;
        private ObservableCollection<DataDictionary> _TestConditions;
        private ObservableCollection<DataDictionary> _MVTestResults;
        private ObservableCollection<DataDictionary> _PassOrFailResults;
        private ObservableCollection<DataDictionary> _VersionInformations;
        /// <summary>
        /// Previous-results rows for the MC template's MVDataSet source. It stays empty unless a
        /// history model returns data.
        /// </summary>
        private ObservableCollection<HistoryStatusTable> _MeterHistory;
        private ObservableCollection<DataDictionary> _FlowRange;
        private ObservableCollection<DataDictionary> _FieldReferencePoint;
        private ObservableCollection<DataDictionary> _ConfigZeroChanges;
        private ObservableCollection<DataDictionary> _ProcessEffect;
        private ObservableCollection<DataDictionary> _SMVResultPassOrFail;
        private ObservableCollection<DataDictionary> _NextScheduleField;
        /// <summary>
        /// Flat key/value container for the CSV template. The loaders set its properties directly,
        /// and the SetReportDatasource helpers set them by reflection through names such as
        /// "DensityFactorKey" and "DensityFactorValue".
        /// </summary>
        private ReportData _ReportDatas;
        /// <summary>
        /// Test info stored with the current run; null when the run has none.
        /// </summary>
        private MVTestInfo TestInfo;
        /// <summary>
        /// All values stored with the current run. GetData finds items in it by name, so it must be
        /// loaded from _dbContext.Report before any lookup.
        /// </summary>
        private List<MVData> mVDatas;
        /// <summary>
        /// Device time-zone offset in hours. It is read only for Gen5 and FRP devices and stays 0
        /// otherwise. It is added to report times and later subtracted from a requested report
        /// time.
        /// </summary>
        private float TimeZone = 0;
        /// <summary>
        /// 1 when the device reports daylight saving, else 0. It is added as whole hours next to
        /// TimeZone.
        /// </summary>
        private int DaylightSavings = 0;
        /// <summary>
        /// The caller sets this before the page loads to open the report for RunCounterToFetch at
        /// ReportDateTime instead of the device's normal history.
        /// </summary>
        public bool IsMeterStatusReport { get; set; }
        public int RunCounterToFetch { get; set; }
        public DateTime ReportDateTime { get; set; }
        /// <summary>
        /// Reports for this device as returned from the database and adjusted by the time-zone
        /// helpers. The grid, the graph, the baseline filter and the previous-results lookup all
        /// work from it.
        /// </summary>
        private List<MVReport> _AllReports;

        /// <summary>
        /// Graph settings from the last stiffness graph, kept so that Unloaded can close them.
        /// </summary>
        private MVGraphSetting _GraphSettings;
        private MVSimulationGraphSetting _SimulationGraphSettings;
        /// <summary>
        /// Chart control created for each stiffness graph and disposed after the image is saved.
        /// </summary>
        private Pego mvGraph;
         /// <summary>
         /// Gives read and write access to the report list; the setter replaces it without any
         /// filtering or time conversion.
         /// </summary>
         public List<MVReport> AllReports
        {
            get { return _AllReports; }
            set { _AllReports = value; }
        }

        #endregion

        #endregion

        #region Constructor
        /// <summary>
        /// This is the standard entry point. MC layout is enabled only when the device has one of
        /// the measurement-confidence features.
        /// </summary>
        public MVReportPage(IUnityContainer unityContainer, ClientNDDADevice _Device, MVDeviceData deviceData, System.Globalization.CultureInfo cultureInfo)
        {
            // Kept so that SaveReportToPDF can restore this culture on the thread after rendering.
            _CurrentCultureInfo = cultureInfo;
            this._Device = _Device;
            _container = unityContainer;
            _DeviceInfo = deviceData;
            // This resolves the database context for grid selection. MainWindow_Loaded later
            // replaces it with a new instance.
            _dbContext = _container.Resolve<MeterVerificationContext>();
            // InitializeComponent must come before ApplyLables and the grid handlers, because they
            // use named elements that it creates.
            InitializeComponent();
            // All loading happens in the Loaded handler, so nothing is read from the database or
            // the device until the page is shown.
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);

            

            // ResourceProvider has to be set before ApplyLables and the converter setup below,
            // since both call into it.
            if (_container != null)
            {
                ResourceProvider = _container.Resolve<IResourceProvider>();
            }

            if (_Device != null)
            {
                // Either feature flag switches this page to the MC layout. A device with neither
                // flag keeps the report format from the settings.
                if ((_Device.IsFeatureEnabled("IsMeasurementConfidence") || _Device.IsFeatureEnabled("IsMCValnelioV623")))
                {
                    IsMCSupported = true;
                    formatReport = "NewSmvReport";
                }
            }
            ApplyLables();

            // Converters declared in the XAML resources get the same provider, so the grid's
            // result and test-name columns show localized text. The as-cast leaves a resource of
            // another type untouched.
            ResultConverter convertResult = FindResource("ResultConverter") as ResultConverter;
            if (convertResult != null) convertResult.ResourceProvider = ResourceProvider;
            TestNameConverter convertTestName = FindResource("TestNameConverter") as TestNameConverter;
            if (convertTestName != null) convertTestName.ResourceProvider = ResourceProvider;

            // Header drags on the previous-reports grid are routed to
            // GrdPreviousReports_DragDelta, which clamps the column widths.
            GrdPreviousReports.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(GrdPreviousReports_DragDelta), true);
            // The history view model is built here without history data.
            // LoadMeterVerificationReport uses it only to fetch previous results for the current
            // report ID.
            MeterHistoryModel = new HistoryMeterStatusViewModel(_Device, null, null);
        }

        /// <summary>
        /// This entry point is used with meter history. It always uses the MC layout and keeps
        /// export, print and history disabled until loading finishes.
        /// </summary>
        public MVReportPage(IUnityContainer unityContainer, ClientNDDADevice _Device, MVDeviceData deviceData, MCMeterHistory meterHistory, System.Globalization.CultureInfo cultureInfo)
        {
            _CurrentCultureInfo = cultureInfo;
            this._Device = _Device;
            _container = unityContainer;
            // Kept for the life of the page. GetData, SetReportDatasource, TestCritical,
            // SetPageButtonsState, GetReportSavedPath and the export thread all branch on whether
            // it is set.
            this.meterHistory = meterHistory;
            // meterHistory must not be null here, since StartPage is read from it right away.
            this.startPage = meterHistory.StartPage;
            _DeviceInfo = deviceData;
            _dbContext = _container.Resolve<MeterVerificationContext>();
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);


            if (_container != null)
            {
                ResourceProvider = _container.Resolve<IResourceProvider>();
            }
           
            IsMCSupported = true;
            formatReport = "NewSmvReport";           
            ApplyLables();

            ResultConverter convertResult = FindResource("ResultConverter") as ResultConverter;
            if (convertResult != null) convertResult.ResourceProvider = ResourceProvider;
            TestNameConverter convertTestName = FindResource("TestNameConverter") as TestNameConverter;
            if (convertTestName != null) convertTestName.ResourceProvider = ResourceProvider;

            GrdPreviousReports.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(GrdPreviousReports_DragDelta), true);
            // The simulation model also supplies the previous-results rows for simulated MC
            // reports, through RetrievePreviousMVData with the "MeterStatus" key.
            SimulationHistoryModel = new HistoryMeterStatusSimulationViewModel(_Device, meterHistory);
            // MainWindow_Loaded enables these again at the end of loading through
            // SetPageButtonsState.
            btnExportToCSV.IsEnabled = false;
            BtnSavePrint.IsEnabled = false;
            BtnViewPreviousReport.IsEnabled = false;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Mask set for the 1500 model. It does not touch cmpT424, cmpT419, cmpTreg5589, the two
        /// transmitter condition words, cmpOthr5590, cmpMreg422, cmpMstatus15, cmpMcndwrd5 or
        /// cmpMreg5590.
        /// </summary>
        private void AssignValues_1500()
        {
            cmpT422 = 48640;
            cmpT421 = 136;
            cmpT420 = 512;
            cmpT433 = 4;
            cmpOthr420 = 12305;
            cmpOthr421 = 33024;
            cmpTstatus0 = 2;
            cmpTstatus4 = 191;
            cmpTstatus3 = 156;
            cmpOstatus0 = 160;
            cmpOstatus1 = 4;
            cmpOstatus5 = 33;
            cmpOstatus14 = 4;
            cmpMreg421 = 8192;
            cmpMstatus5 = 8;
        }

        /// <summary>
        /// Mask set for the 1700 and 1500FRP types. It matches the 1500 set except that it adds
        /// cmpT424 and uses its own cmpOthr420 and cmpOstatus14 values.
        /// </summary>
        private void AssignValues_1700()
        {
            cmpT422 = 48640;
            cmpT424 = 32768;
            cmpT433 = 4;
            cmpT421 = 136;
            cmpT420 = 512;
            cmpTstatus0 = 2;
            cmpTstatus4 = 191;
            cmpTstatus3 = 156;
            cmpOthr420 = 12433;
            cmpOthr421 = 33024;
            cmpOstatus0 = 160;
            cmpOstatus1 = 4;
            cmpOstatus5 = 33;
            cmpOstatus14 = 132;
            cmpMreg421 = 8192;
            cmpMstatus5 = 8;
        }

        /// <summary>
        /// Mask set for the 2500, 2700, 2500FRP and LF2XO types. It equals the series 3000 fallback
        /// in every mask except cmpTstatus3, which is 220 here and 156 there.
        /// </summary>
        private void AssignValues_2700_2500()
        {
            cmpT420 = 512;
            cmpT422 = 48640;
            cmpT424 = 32832;
            cmpT421 = 136;
            cmpT433 = 4;
            cmpTstatus0 = 2;
            cmpTstatus4 = 191;
            cmpTstatus3 = 220;
            cmpOthr420 = 12435;
            cmpOthr421 = 33024;
            cmpOstatus0 = 160;
            cmpOstatus1 = 4;
            cmpOstatus5 = 33;
            cmpOstatus14 = 164;
            cmpMreg421 = 8192;
            cmpMreg422 = 323;
            cmpMstatus5 = 9;
            cmpMstatus15 = 50;
        }

        /// <summary>
        /// Mask set for the 2400A. Its transmitter status-byte values differ from the 1500 and 1700
        /// sets, and it assigns no maintenance masks.
        /// </summary>
        private void AssignValues_2400A()
        {
            cmpT420 = 512;
            cmpT422 = 4608;
            cmpT424 = 32768;
            cmpT433 = 4;
            cmpTstatus0 = 2;
            cmpTstatus4 = 17;
            cmpTstatus3 = 192;
            cmpOthr420 = 12433;
            cmpOthr421 = 33024;
            cmpOstatus0 = 160;
            cmpOstatus1 = 4;
            cmpOstatus5 = 33;
            cmpOstatus14 = 132;
        }

        /// <summary>
        /// Mask set for the 800 model. It assigns register masks and the 422 maintenance mask, but
        /// no status-byte masks.
        /// </summary>
        private void AssignValues_800ECP()
        {
            cmpT420 = 512;
            cmpT422 = 4608;
            cmpT424 = 32768;
            cmpT433 = 4;
            cmpOthr420 = 4112;
            cmpOthr421 = 33024;
            cmpMreg422 = 323;
        }

        /// <summary>
        /// Mask set for the 2400N and 2400P. It does not set cmpT420, so that mask keeps the shared
        /// default of 512 from AssignValues.
        /// </summary>
        private void AssignValues_2400_DN_P()
        {
            cmpT422 = 4608;
            cmpT424 = 32768;
            cmpT433 = 4;
            cmpOthr420 = 4112;
            cmpOthr421 = 33024;
            cmpMreg422 = 323;
        }

        /// <summary>
        /// Mask set for the 2700F and 2700P. It assigns register masks, including both maintenance
        /// registers, and no status-byte masks.
        /// </summary>
        private void AssignValues_2700_F_P()
        {
            cmpT420 = 512;
            cmpT422 = 48640;
            cmpT421 = 136;
            cmpT433 = 4;
            cmpOthr420 = 4112;
            cmpOthr421 = 33024;
            cmpMreg421 = 8192;
            cmpMreg422 = 323;
        }

        /// <summary>
        /// Shared set for the 5700 family and the Gen5-type devices. It is the only set that loads
        /// cmpT419, cmpTreg5589, cmpTcndtnWrd4, cmpMcndwrd5 and cmpMreg5590, and AssignValues
        /// combines it with a per-type helper.
        /// </summary>
        private void AssignSimilarValues5700_E_F()
        {
            cmpT420 = 512;
            cmpT422 = 44032;
            cmpT424 = 32832;
            cmpT419 = 4096;
            cmpT421 = 132;
            cmpT433 = 4;
            cmpTreg5589 = 2048;
            cmpTstatus3 = 220;
            cmpTstatus4 = 191;
            cmpTstatus0 = 2;
            cmpTcndtnWrd4 = 10240;

            cmpOthr420 = 12435;
            cmpOthr421 = 33024;
            cmpOstatus0 = 16;
            cmpOstatus5 = 33;
            cmpOstatus14 = 132;
            cmpOstatus1 = 4;

            cmpMreg422 = 323;
            cmpMstatus5 = 1;
            cmpMstatus15 = 50;
            cmpMreg5590 = 128;
            cmpMcndwrd5 = 128;

        }

        /// <summary>
        /// Extra masks for the Gen5-type devices: the transmitter's condition word 5 and the
        /// other-alarms register 5590.
        /// </summary>
        private void AssignValues_gen5()
        {
            cmpTcndtnWrd5 = 42;
            cmpOthr5590 = 42;
        }

        /// <summary>
        /// Used after the shared 5700 set for the two Ethernet types. Unlike the Gen5 extras, it
        /// leaves cmpTcndtnWrd5 untouched.
        /// </summary>
        private void AssignValues_5700E()
        {
            cmpOthr5590 = 42;
        }

        /// <summary>
        /// Overrides for 5700 Fieldbus and Profibus. Its cmpT422 value 48640 replaces the shared
        /// 44032, and its cmpOthr420 value 12434 replaces 12435.
        /// </summary>
        private void AssignValues_5700F()
        {
            cmpT422 = 48640;
            cmpOthr420 = 12434;

        }

        /// <summary>
        /// Fallback set. Its values equal the 2500/2700 set apart from cmpTstatus3.
        /// </summary>
        private void AssignValues_series3000()
        {
            cmpT424 = 32832;
            cmpT420 = 512;
            cmpT422 = 48640;
            cmpT433 = 4;
            cmpT421 = 136;
            cmpTstatus0 = 2;
            cmpTstatus4 = 191;
            cmpTstatus3 = 156;
            cmpOthr420 = 12435;
            cmpOthr421 = 33024;
            cmpOstatus0 = 160;
            cmpOstatus1 = 4;
            cmpOstatus5 = 33;
            cmpOstatus14 = 164;
            cmpMreg421 = 8192;
            cmpMreg422 = 323;
            cmpMstatus5 = 9;
            cmpMstatus15 = 50;
        }

        /// <summary>
        /// Loads the cmp* masks that the transmitter, other-alarm and maintenance checks compare
        /// against. The set is chosen from the device type of the stored run.
        /// </summary>
        private void AssignValues()
        {
            // cmpT433 and cmpT420 are set first as shared defaults. The per-model helpers below
            // may set them again.
            cmpT433 = 4;
            cmpT420 = 512;
            // The live device type is only a fallback. A DeviceTypeCode stored with the run takes
            // its place, so the masks match the device that produced the data.
            int deviceType = _Device.Identity.DeviceTypeCode;

            string val = GetData("DeviceTypeCode");
            if (!String.IsNullOrEmpty(val))
            {
                // Convert.ToInt32 throws on text that is not a whole number.
                // LoadMeterVerificationReport does not catch it, so the exception reaches its
                // caller's log and the report is not rebuilt.
                deviceType = Convert.ToInt32(val);
            }

            // Each case loads the bit masks used by the Test* methods. A mask left at 0 turns off
            // its check, since x & 0 is always 0.
            switch (deviceType)
            {                
                // DeviceType members are compared as int codes, so a stored code must equal one of
                // these constants to get a specific set.
                case DeviceType.ModelELTMA800:
                    AssignValues_800ECP();
                    break;
                case DeviceType.ModelELTMA1500:
                    AssignValues_1500();
                    break;
                case DeviceType.ModelELTMA1700:
                case DeviceType.ModelELTMA1500FRP:
                    AssignValues_1700();
                    break;                
                case DeviceType.ModelELTMA2500:
                case DeviceType.ModelELTMA2700:
                case DeviceType.ModelELTMA2500FRP:
                case DeviceType.LF2XO:
                    AssignValues_2700_2500();
                    break;
                case DeviceType.ModelELTMA2400A:
                    AssignValues_2400A();
                    break;
                case DeviceType.ModelELTMA2400N:
                case DeviceType.ModelELTMA2400P:
                    AssignValues_2400_DN_P();
                    break;               
                case DeviceType.ModelELTMA2700F:
                case DeviceType.ModelELTMA2700P:
                    AssignValues_2700_F_P();
                    break;
                case DeviceType.Model5700IS:
                case DeviceType.ModelGen5FIP:
                case DeviceType.ModelELTMA2500FRPLEGACY:
                case DeviceType.ModelGen5FRP:
                case DeviceType.ModeEcoMassELTM00800:
                    // AssignValues_gen5 sets only cmpTcndtnWrd5 and cmpOthr5590, and
                    // AssignSimilarValues5700_E_F does not touch either, so both values survive
                    // the second call.
                    AssignValues_gen5();
                    AssignSimilarValues5700_E_F();
                    break;
                case DeviceType.Model5700Fieldbus:
                case DeviceType.Model5700Profibus:
                    // The order matters here: the shared 5700 values are loaded first, then
                    // AssignValues_5700F overwrites cmpT422 and cmpOthr420 with its own values.
                    AssignSimilarValues5700_E_F();
                    AssignValues_5700F();
                    break;

                case DeviceType.Model5700Ethernet:
                case DeviceType.ModelELTMA1600Ethernet:
                    // The shared 5700 values are loaded first; AssignValues_5700E then adds
                    // cmpOthr5590, which the shared set leaves at 0.
                    AssignSimilarValues5700_E_F();
                    AssignValues_5700E();
                    break;

                // Any device type not listed above gets the series 3000 mask set.
                default:
                    AssignValues_series3000();
                    break;
            }
        }

        /// <summary>
        /// Sets the button captions, the grid column headers and the previous-report button text
        /// from resources. ResourceProvider must already be set when this runs.
        /// </summary>
        public void ApplyLables()
        {
            BtnBackReportPage1.Text = ResourceProvider.GetString("Back");
            BtnFinish1.Text = ResourceProvider.GetString("MVNavigationView_btnFinish");
            BtnCancelReportPage1.Text = ResourceProvider.GetString("Cancel");
            
            // Unloaded and SelectionChanged are hooked here, so each constructor registers them
            // once when it applies the labels.
            this.Unloaded += new RoutedEventHandler(MVReportPage_Unloaded);
            GrdPreviousReports.SelectionChanged += new SelectionChangedEventHandler(grdPreviousReports_SelectionChanged);
            btnExportToCSV1.Text = ResourceProvider.GetString("ExportDatatoCSVFile");
            BtnSavePrint1.Text = ResourceProvider.GetString("SavePrintReport");
            DateTimeColumn.Header = ResourceProvider.GetString("DateTime");
            TestNameColumn.Header = ResourceProvider.GetString("TestName");
            ResultColumn.Header = ResourceProvider.GetString("Result");
            MvRunNumberColumn.Header = ResourceProvider.GetString("RunNumber");
            BtnViewPreviousReport.Content = ResourceProvider.GetString("ViewPreviousTestReport");
        }

        /// <summary>
        ///If the report data objects are changed in the report page, the data will be loaded again.
        /// </summary>
        /// 
        private void grdPreviousReports_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Grid rows are ReportDataSets built by the collection helpers. A cleared selection,
            // or an item of another type, does nothing.
            ReportDataSets reportData = GrdPreviousReports.SelectedItem as ReportDataSets;
            if(reportData != null)
            {
                // With no report list loaded, the selection is ignored.
                if(_AllReports != null)
                {
                // The newest baseline group is the one with the highest BaselineCount. Max over
                // int? ignores nulls and returns null only when no report carries a baseline
                // count, so when it has a value at least one report matches and _Baselinereport[0]
                // exists.
                int? baselineCount = _AllReports.Max(y => y.BaselineCount);

                // All reports of the newest baseline group. The loop below uses the first of them,
                // in list order, as the ROWID cut-off.
                List<MVReport> _Baselinereport = _AllReports.Where(r => r.BaselineCount == baselineCount).ToList();

                // The selected report becomes the context's current report before its MV data is
                // loaded, because GetData and the report builder both read from mVDatas and
                // _dbContext.Report.
                _dbContext.Report = reportData.Report;
                mVDatas = _dbContext.GetMVDataList(_dbContext.Report);

                List<MVReport> reportCollection = new List<MVReport>();
                bool isSelectedReport = false;

                // Reports are walked newest first by ROWID. Once the selected report is met, it
                // and every older report are kept, so the graph shows the trend up to the picked
                // run and nothing after it.
                foreach (MVReport mvreport in _AllReports.OrderByDescending(x=>x.ROWID))
                {
                    // Reports are matched by ID, not by reference.
                    if (mvreport.ID == reportData.Report.ID)
                    {
                        isSelectedReport = true;
                    }
                    if (isSelectedReport)
                    {
                        if (baselineCount.HasValue)
                        {
                            // With a baseline present, only runs at or after the first report in
                            // the newest baseline group are charted. Runs from before that
                            // baseline are left out.
                            if (mvreport.ROWID >= _Baselinereport[0].ROWID)
                            {
                                reportCollection.Add(mvreport);
                            }
                        }
                        else
                        {
                            reportCollection.Add(mvreport);
                        }
                    }
                   
                }
               
                    // The list was built newest first; reversing it hands the graph the runs in
                    // time order, oldest on the left.
                    reportCollection.Reverse();
                    // The graph list goes through the same draw-then-build path as the first load,
                    // so the PNG and the report both reflect the picked run. Selecting a row does
                    // not start an export.
                    UpdateGraphImageFromReportCollection(reportCollection);
                    // LoadMeterVerificationReport has just set RunNumber from the selected report,
                    // so the folder message now names that run's folder.
                    DisplayFilePath();
                    // The popup holding the grid closes once the new report is built.
                    ViewReportPopUP.IsOpen = false;
                }
            }
        }

        #region Pop up report
        /// <summary>
        /// Cleans up when the page leaves the visual tree. It closes the graph settings and frees
        /// the report renderer.
        /// </summary>
        private void MVReportPage_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // _GraphSettings is set only by the stiffness-graph branch of UpdateTrendGraph, so
                // it is null when only confidence-interval or simulated graphs were drawn.
                if (_GraphSettings != null)
                {
                    _GraphSettings.Close();
                }
                // The report viewer sits in a WinForms host. The cast gives null if the host holds
                // anything else, and cleanup is then skipped.
                Microsoft.Reporting.WinForms.ReportViewer viewer = this.ReportHost.Child as Microsoft.Reporting.WinForms.ReportViewer;
                if (viewer != null)
                {
                    // Releasing the sandbox AppDomain frees the report renderer's resources when
                    // the page goes away. Errors during cleanup are ignored.
                    viewer.LocalReport.ReleaseSandboxAppDomain();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        /// <summary>
        /// Loaded handler that drives the page. It disables the buttons, picks the simulated or
        /// stored path, loads the reports, builds the graph and report, starts the export and
        /// enables the buttons again.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Dispatcher.Invoke runs synchronously on the UI thread, so the buttons are disabled
            // and the progress message is shown before any loading starts.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
           new Action(
             () =>
             {
                 SetPageButtonsState(false, string.Empty, string.Empty, "ExportToCSVProgressMessage");
             }));
            // The export flags are raised before any loading. The simulation path and
            // Timer_Elapsed clear ISMVExported after their export has been started; the other
            // paths clear it once loading ends.
            _Device.MVFieldBaseLineRun.ISMVExported = true;
            _Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = false;
            // The context resolved in the constructor is replaced by a fresh one here, so report
            // state from an earlier visit to the page is not reused.
            _dbContext = new MeterVerificationContext();
            // Clearing the viewer here means a failed load leaves an empty viewer rather than a
            // report from an earlier visit.
            RptViewer.Reset();
            RptViewer.LocalReport.DataSources.Clear();
            // Recreated on each load so that the export thread writes its detailed CSV from the
            // current device data.
            _TestResultPage = new MVTestResult(_container, _Device, _DeviceInfo, false);
            // Both assembly numbers are passed to the report queries below, together with the HART
            // ID, the sensor serial and the device name.
            string finalAssemblyNumber = _Device.ReadValue<string>("FinalAssemblyNumber");
            string coreprocessorAssemblyNumber = _Device.ReadValue<string>("CoreProcessorFinalAssemblyNumber");
            // Simulated runs are not read from the database. The graph and report are built from
            // live device values, and the run counter comes from the start page.
            if (meterHistory != null && meterHistory._isSimulation)
            {
                // The simulated graph is drawn first, so its PNG exists before the report that
                // refers to it is rendered.
                UpdateTrendGraphforSimulation();
                // The loader only checks whether this string is empty. Any non-empty value selects
                // MVReportChart.png when the stiffness graph is in use.
                LoadSimulatedMeterVerificationReport("MVReportChart");
                // This skips a second export when this run number was already exported by an
                // earlier load of the page.
                if (!duplicateRunNumber.Equals(RunNumber))
                {
                    StartExportingMVData();
                }                
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(
                  () =>
                  {
                      // The buttons are enabled, except those SetPageButtonsState keeps off for
                      // simulation, and the file-path line gets the ClickFilePath text.
                      this.SetPageButtonsState(true, string.Empty, "ClickFilePath", string.Empty);
                  }));
                // For a simulated run the folder name carries the "-Simulation" suffix from
                // GetReportSavedPath.
                DisplayFilePath();
                // The export thread started above may still be running. It clears this flag again
                // when it finishes its pass.
                _Device.MVFieldBaseLineRun.ISMVExported = false;

            }
            else
            {
                // Gen5 and FRP runs are shifted into the device's own time zone using its
                // TimeZoneUnits and daylight-saving flag. Other devices keep the stored time with
                // its kind cleared.
                if (_Device.IsGen5Device || _Device.IsFRPDevice)
                {
                    // TimeZoneUnits is read as a float, so fractional zones such as 5.5 keep their
                    // half hour.
                    TimeZone = _Device.ReadValue<float>("TimeZoneUnits");
                    DaylightSavings = _Device.ReadValue<bool>("DayLightSavingsTime") ? 1 : 0;
                    // The CPID query is used for Gen5 and FRP devices; the other branch calls
                    // GetReportCollection with the same arguments.
                    _AllReports = _dbContext.GetReportCollectionCPID(_DeviceInfo.CPHartDeviceID, _DeviceInfo.SensorSerialNumber, _Device.DeviceName, finalAssemblyNumber, coreprocessorAssemblyNumber, IsMCSupported);
                    // After this call each report holds the device's local clock time, taken from
                    // its datalog start when present.
                    _AllReports = ConvertToDeviceTimeZone(_AllReports, TimeZone, DaylightSavings);
                }
                else
                {
                    _AllReports = _dbContext.GetReportCollection(_DeviceInfo.CPHartDeviceID, _DeviceInfo.SensorSerialNumber, _Device.DeviceName, finalAssemblyNumber, coreprocessorAssemblyNumber, IsMCSupported);
                    // For other devices the stored clock value is kept as it is, only marked
                    // Unspecified.
                    _AllReports = ConvertToSystemTimeZone(_AllReports);
                }
                // A report opened from meter status replaces the whole collection with the reports
                // for the requested run counter. The flag is cleared so that the next load goes
                // back to the normal device history.
                if (IsMeterStatusReport)
                {
                    // The list from the normal query is emptied first; the null check covers a
                    // query that returned nothing.
                    if (_AllReports != null)
                    {
                        _AllReports.Clear();
                    }
                    // The requested time is shifted back by the same offset
                    // ConvertToDeviceTimeZone added, so it can be compared with stored times. For
                    // non-Gen5/FRP devices both offsets stay 0 and the time is unchanged.
                    ReportDateTime = ConvertTimeToUtc(ReportDateTime, TimeZone, DaylightSavings);
                    _dbContext.GetSelectedReport(_DeviceInfo.CPHartDeviceID, _DeviceInfo.SensorSerialNumber, RunCounterToFetch, ReportDateTime);
                    // The page's report list becomes whatever GetReportsFromRunNumber returns for
                    // the requested counter, sensor serial and HART ID.
                    _AllReports = _dbContext.GetReportsFromRunNumber(RunCounterToFetch, _DeviceInfo.SensorSerialNumber, _DeviceInfo.CPHartDeviceID);
                    IsMeterStatusReport = false;
                }
                // A report is built only from a non-empty list. Otherwise the page stays without
                // one, the buttons come back on and the previous-report button stays off.
                if (_AllReports != null && _AllReports.Count > 0)
                {
                    BtnViewPreviousReport.IsEnabled = true;

                    _DeviceInfo.VerifyChangesInRunNumber();

                    // With no meter history, loading waits for the timer; with meter history, the
                    // collection is built at once and no export is started from here.
                    if (meterHistory == null)
                    {
                        // This is a one-shot delay of 2000 ms before the collection is built and
                        // exported. Elapsed runs on a thread-pool thread, so all UI and report
                        // work is sent back to the dispatcher.
                        System.Timers.Timer aTimer = new System.Timers.Timer(2000);
                        aTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.Timer_Elapsed);
                        aTimer.Start();

                    }
                    else
                    {
                        // With meter history attached, GetReportCollection builds the graph and
                        // report at once on the UI thread.
                        GetReportCollection();
                        _Device.MVFieldBaseLineRun.ISMVExported = false;
                        this.SetPageButtonsState(true, string.Empty, string.Empty, string.Empty);
                    }
                }
                else
                {
                    // With no reports there is nothing to export, so the flag is lowered here and
                    // the page is enabled empty.
                    _Device.MVFieldBaseLineRun.ISMVExported = false;
                    this.SetPageButtonsState(true, string.Empty, string.Empty, string.Empty);
                    BtnViewPreviousReport.IsEnabled = false;
                }
            }
        }

 

        /// <summary>
        /// Timer tick handler. It runs once per timer and hands graph building, report building and
        /// export to the UI thread.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The sender is the System.Timers.Timer created in MainWindow_Loaded; this class
                // attaches the handler nowhere else.
                System.Timers.Timer theTimer = sender as System.Timers.Timer;
                // The timer is stopped and disposed on its first tick, so the export below runs
                // once per page load.
                theTimer.Stop();
                theTimer.Dispose();

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                 new Action(
                   () =>
                   {
                       GetReportCollection();
                       // duplicateRunNumber is set by the export thread after a successful export.
                       // When the run number matches it, the PDF and CSV files for this run are
                       // not written again.
                       if (_dbContext.Report != null && !duplicateRunNumber.Equals(_dbContext.Report.RunNumber.ToString()))
                       {
                           StartExportingMVData();
                       }
                       _Device.MVFieldBaseLineRun.ISMVExported = false;
                       this.SetPageButtonsState(true, string.Empty, "ClickFilePath", string.Empty);
                       DisplayFilePath();
                   }));
            }
            catch (Exception ex)
            {
                // An exception thrown inside the dispatcher callback comes back through Invoke and
                // is logged here. If it happens before SetPageButtonsState, the buttons stay
                // disabled.
                log.Error(string.Format("MVReportPage :: Timer_Elapsed : Exception occurred : {0}", ex.Message));
            }
        }
        /// <summary>
        /// Splits the loaded reports into grid rows and a graph list, sets the current report, then
        /// draws the graph and builds the report. The helper used depends on whether any report
        /// carries a baseline count.
        /// </summary>
        public void GetReportCollection()
        {
            // _AllReports must not be null, because Max is called on it directly.
            // MainWindow_Loaded only reaches this path when the list is non-empty.
            int? baselineCount = _AllReports.Max(y => y.BaselineCount);
            List<MVReport> _Baselinereport = new List<MVReport>();
            List<MVReport> reportCollection = new List<MVReport>();
            // HasValue is true when at least one report carries a baseline count, so the group
            // list below has at least one entry.
            if (baselineCount.HasValue)
            {
                _Baselinereport = _AllReports.Where(r => r.BaselineCount == baselineCount).ToList();
                reportCollection = ReportCollectionWithbaselineCnt(_AllReports, _Baselinereport);
            }                             
            else
            {
                reportCollection = ReportCollwithOutBaseLinCnt(_AllReports);
            }
            // Both helpers return newest first; after the reverse, the graph receives the reports
            // in time order.
            reportCollection.Reverse();
            UpdateGraphImageFromReportCollection(reportCollection);
        }

        /// <summary>
        /// Fills the previous-reports grid and picks the current run when a baseline exists. Grid
        /// rows and graph entries are both limited to runs whose ROWID is at or after the first
        /// report of the newest baseline group. It returns the graph list, newest first.
        /// </summary>
        public List<MVReport> ReportCollectionWithbaselineCnt(List<MVReport> _AllReports, List<MVReport> _Baselinereport)
        {
            List<ReportDataSets> sets = new List<ReportDataSets>();
            MVReport latestReport = null;           
            List<MVReport> reportCollection = new List<MVReport>();
            // Newest first: the first report that passes the source-type and abort-code filter
            // becomes latestReport. Every later (older) report is then added to the graph list
            // whatever its source type, provided it is at or after the baseline start.
            foreach (MVReport report in _AllReports.OrderByDescending(x=>x.ROWID))
            {
                /* 
                 *  For grid data
                 *  Source type value 2 is for online MC diagnostics , Abort code = 0 is for meter verification
                */
                MVData dataAbortCode = _dbContext.GetMVData(report, "AbortCode");

                // Based on new requirenment we need to show only offline SMV reports.

                if (report.SourceType != 2 && dataAbortCode != null && dataAbortCode.Value == "0")
                {
                    /* To display in grid */
                    ReportDataSets s = new ReportDataSets();
                    s.Report = report;
                    // The abort-code lookup runs for every report, and the test-info lookup for
                    // each qualifying one.
                    s.TestInfo = _dbContext.GetTestInfo(report);
                    if (!sets.Contains(s))
                    {
                        // The grid gets the same baseline cut-off as the graph, so runs from
                        // before the newest baseline cannot be picked from the grid.
                        if (report.ROWID >= _Baselinereport[0].ROWID)
                        {
                            sets.Add(s);
                        }
                    }

                    /* Get latest report to set mvdata values and test state image and this also holds good for integrity method */
                    if (latestReport == null) latestReport = report;
                }
                // Reports newer than the first qualifying run are skipped for the graph, so the
                // chart never ends on a run that cannot be shown in the report.
                if(latestReport != null)
                {
                    if(report.ROWID >= _Baselinereport[0].ROWID)
                    {
                        reportCollection.Add(report);
                    }
                }
            }

            // Grid rows are newest first, in the order they were found.
            GrdPreviousReports.ItemsSource = sets;
            // If no run qualifies, latestReport stays null and the context report becomes null.
            // LoadMeterVerificationReport then stops right after creating an empty ReportData.
            _dbContext.Report = latestReport;
            /* getting all data that saved along with report.id */
            mVDatas = _dbContext.GetMVDataList(_dbContext.Report);
            // The caller reverses this list before drawing.
            return reportCollection;

        }
        /// <summary>
        /// Used when no report has a baseline count. It sets the grid, the current report and
        /// mVDatas in the same way as its baseline counterpart and returns the graph list newest
        /// first.
        /// </summary>
        public List<MVReport> ReportCollwithOutBaseLinCnt(List<MVReport> _AllRepots)
        {
            List<ReportDataSets> sets = new List<ReportDataSets>();
            MVReport latestReport = null;
            List<MVReport> reportCollection = new List<MVReport>();

            // This does the same as ReportCollectionWithbaselineCnt but applies no ROWID cut-off,
            // so every qualifying run from latestReport backwards is kept.
            foreach (MVReport report in _AllRepots.OrderByDescending(x=>x.ROWID))
            {
                /* 
                 *  For grid data
                 *  Source type value 2 is for online MC diagnostics , Abort code = 0 is for meter verification
                */
                MVData dataAbortCode = _dbContext.GetMVData(report, "AbortCode");
                if (report.SourceType != 2 && dataAbortCode != null && dataAbortCode.Value == "0" )
                {
                    /* To display in grid */
                    ReportDataSets s = new ReportDataSets();
                    s.Report = report;
                    s.TestInfo = _dbContext.GetTestInfo(report);
                    if (!sets.Contains(s))
                    {
                        // Every qualifying report becomes a grid row, however old.
                        sets.Add(s);
                    }

                    /* Get latest report to set mvdata values and test state image and this also holds good for integrity method */
                    if (latestReport == null) latestReport = report;
                }
                if (latestReport != null)
                {
                    // Once a qualifying run is found, every older report joins the graph list,
                    // qualifying or not.
                    reportCollection.Add(report);                    
                }
            }

            GrdPreviousReports.ItemsSource = sets;
            _dbContext.Report = latestReport;
            /* getting all data that saved along with report.id */
            mVDatas = _dbContext.GetMVDataList(_dbContext.Report);
            return reportCollection;
        }


        /// <summary>
        /// Replaces each report's time with the device's local time. It uses the stored datalog
        /// start in Unix seconds when present, otherwise the stored database time, and then adds
        /// the zone offset and the daylight hour.
        /// </summary>
        public List<MVReport> ConvertToDeviceTimeZone(List<MVReport> reportCollection, float currentZone, int daylightSettings)
        {
            List<MVReport> list = new List<MVReport>();

            // An empty input returns an empty list; a null input throws on Count.
            if (reportCollection.Count > 0)
            {
                foreach (MVReport report in reportCollection)
                {
                    // For devices that are neither Gen5 nor FRP, item keeps DateTime.Now. This
                    // method is only called for Gen5/FRP devices.
                    DateTime item = DateTime.Now;
                    if (_Device.IsGen5Device || _Device.IsFRPDevice)
                    {
                        /* By default the db report date is referred here */
                        string epochTime = report.MVData.Where(x => x.Name == "FCFVDatalog_TimeInitiated").Select(x => x.Value).FirstOrDefault();

                        long Seconds;
                        // A missing stored time becomes DateTime.MinValue here, because
                        // Convert.ToDateTime returns that for null.
                        DateTime itemTime = Convert.ToDateTime(report.DateTime);
                        /* Epoch time is not null it will support for new run number */
                        if (!string.IsNullOrEmpty(epochTime))
                        {
                            // If parsing fails, Seconds stays 0 and the time becomes the Unix
                            // epoch, 1970-01-01 00:00 UTC.
                            long.TryParse(epochTime, out Seconds);
                            /* Date time by datalog value */
                            itemTime = FromUnixTime(Seconds);                                                      
                        }
                        // Example: 3600 seconds gives 01:00 UTC; with zone 5.5 and daylight saving
                        // 1, the shown time is 07:30. The Kind stays Utc even though the value is
                        // now local to the device.
                        item = itemTime.AddHours((double)currentZone).AddHours((double)daylightSettings);
                    }
                    // Each report object is changed in place. The returned list is new, but it
                    // holds the same MVReport instances as the input.
                    report.DateTime = item;
                    // The output keeps the input order.
                    list.Add(report);
                }
            }
            return list;
        }

        /// <summary>
        /// Turns Unix seconds into a UTC DateTime. Example: 86400 seconds gives midnight UTC one
        /// day after the epoch. Negative values give times before the epoch.
        /// </summary>
        private DateTime FromUnixTime(long unixTime)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// Keeps each stored clock time and marks it Unspecified. It is used for devices that are
        /// neither Gen5 nor FRP.
        /// </summary>
        public List<MVReport> ConvertToSystemTimeZone(List<MVReport> reportCollection)
        {
            List<MVReport> list = new List<MVReport>();
            // An empty input gives an empty list, and a null input throws on Count.
            if (reportCollection.Count > 0)
            {
                foreach (MVReport report in reportCollection)
                {
                    // Marking the time Unspecified keeps later formatting from applying any local
                    // or UTC conversion to the stored clock value.
                    DateTime item = DateTime.SpecifyKind(Convert.ToDateTime(report.DateTime), DateTimeKind.Unspecified);
                    // As in the device-zone helper, the report objects themselves are changed, so
                    // _AllReports and the returned list share them.
                    report.DateTime = item;
                    list.Add(report);
                }
            }
            return list;
        }

        /// <summary>
        /// This reverses the device offset. Example: 12:00 with zone 5.5 and daylight saving 1
        /// gives 12:00 − 5.5 h − 1 h = 05:30.
        /// </summary>
        internal DateTime ConvertTimeToUtc(DateTime reportTime, float timeZone, int daylightSettings)
        {
            // Both offsets are negated and then added, which undoes the addition made by
            // ConvertToDeviceTimeZone.
            timeZone = timeZone * -1;
            daylightSettings = daylightSettings * -1;
            return reportTime.AddHours(timeZone).AddHours(daylightSettings);
        }
        #region TestPageRelatedMethods

        /// <summary>
        /// Draws the trend graph for the given reports, then builds the stored-run report. A
        /// failure in either is logged, and the viewer keeps whatever it holds at that point.
        /// </summary>
        private void UpdateGraphImageFromReportCollection(List<MVReport> reportCollection)
        {
            try
            {
                // With an empty or null list no new image is drawn, but the report is still built
                // and refers to the image file by name.
                if (reportCollection != null && reportCollection.Count > 0)
                {
                    UpdateTrendGraph(reportCollection);
                }
                /* Load report page after graph image is saved on local */
                LoadMeterVerificationReport("MVReportChart");
            }
            catch (Exception exp)
            {
                log.Error(string.Format("MVReportPage :: UpdateGraphImageFromReportCollection : Exception occurred : {0}", exp.Message));
                log.Error(string.Format("MVReportPage :: UpdateGraphImageFromReportCollection : Exception occurred : {0}", exp.InnerException));
            }
        }

        /// <summary>
        /// Stiffness row for the non-MC NewSmvReport layout. It needs all three stored values; if
        /// any of them is blank, the result stays Pass.
        /// </summary>
        public string TestStiffness()
        {
            try
            {
                double lpo = 0;
                double rpo = 0;
                PassOrFail = "Pass";

                string meterFactor = GetData("StiffnessLimitSetpoint");
                string leftPickOff = GetData("StiffnessOutOfLimitsLPO");
                string rightPickOff = GetData("StiffnessOutOfLimitsRPO");
                if (!string.IsNullOrWhiteSpace(leftPickOff) && !string.IsNullOrWhiteSpace(rightPickOff) && !string.IsNullOrWhiteSpace(meterFactor))
                {
                    // InvariantCulture expects a dot as the decimal separator. Text that fails to
                    // parse throws, the catch logs it, and the method returns Pass, set at its
                    // start.
                    double specLimit = double.Parse(meterFactor, System.Globalization.CultureInfo.InvariantCulture);
                    lpo = double.Parse(leftPickOff, System.Globalization.CultureInfo.InvariantCulture);
                    rpo = double.Parse(rightPickOff, System.Globalization.CultureInfo.InvariantCulture);

                    // Pass needs a non-zero limit and both out-of-limit counts at exactly 0.
                    // Example: limit 0.04 with LPO 0 and RPO 1 gives Warning.
                    if (specLimit != 0 && lpo == 0 && rpo == 0)
                    {
                        PassOrFail = "Pass";
                    }                                
                    else
                    {
                        PassOrFail = "Warning";
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error(exc.Message);
            }
            return ResourceProvider.GetString(PassOrFail);
        }

        /// <summary>
        /// Multiphase row of the MC process-effect table, which is built for Gen5 and FRP devices.
        /// </summary>
        public string TestMultiPhase()
        {
            PassOrFail = "Pass";
            // Only severity "2" raises a warning; any other value or a missing value passes.
            if (GetData("PhaseGeniusFlowSeverity") == "2")
            {
                PassOrFail = "Warning";
            }
            return ResourceProvider.GetString(PassOrFail);
        }

        /// <summary>
        /// SD-card row for the MC pass/fail table. It reads three registers and masks each with a
        /// fixed value instead of a cmp* field.
        /// </summary>
        public string TestSDCardStatus()
        {
            PassOrFail = "Pass";
            int val0;
            // TryParse leaves 0 when the register is missing or not numeric, so a missing register
            // never raises a warning.
            int.TryParse(GetData("Register5587"), out val0);

            int val1;
            int.TryParse(GetData("Register5590"), out val1);

            int val2;
            int.TryParse(GetData("Register5591"), out val2);

            // Example: Register5587 = 260 gives 260 & 256 = 256, so Warning. Values that fail to
            // parse count as 0.
            if ((val0 & 256) > 0 || (val1 & 6) > 0 || (val2 & 1) > 0)
            {
                PassOrFail = "Warning";
            }
            return ResourceProvider.GetString(PassOrFail);
        }

        /// <summary>
        /// Flow-range row of the MC process-effect table. Only the stored status "1" gives Warning.
        /// </summary>
        public string TestFlowRange()
        {
            PassOrFail = "Pass";
            if (GetData("MC_FlowRange_Status") == "1")
            {
                PassOrFail = "Warning";
            }
            return ResourceProvider.GetString(PassOrFail);
        }

        /// <summary>
        /// Sensor check. It loads its own status-byte masks, then tests five status bytes and four
        /// registers, and any set bit under a mask gives Warning. Unlike AssignValues, it chooses
        /// by the live device type, not the stored one. Example: byStatus00 = 64 gives 64 &amp; 66
        /// = 64, Warning, on most devices, but 64 &amp; 8 = 0 on the Gen5 group.
        /// </summary>
        public string TestSensor()
        {
            PassOrFail = "Pass";

            int byStatus00 = 0;
            int byStatus02 = 0;
            int byStatus04 = 0;
            int byStatus05 = 0;
            int byStatus01 = 0;

            // Gen5-family types use a different set of status-byte masks from all other devices. A
            // mask of 0 (cmpSenstatus1 here) turns that byte's check off.
            if (_Device.Identity.DeviceTypeCode == DeviceType.Model5700IS || _Device.Identity.DeviceTypeCode == DeviceType.ModelGen5FIP || _Device.Identity.DeviceTypeCode == DeviceType.ModelELTMA2500FRPLEGACY || _Device.Identity.DeviceTypeCode == DeviceType.ModelGen5FRP || _Device.Identity.DeviceTypeCode == DeviceType.ModeEcoMassELTM00800)
            {
                cmpSenstatus0 = 8;
                cmpSenstatus2 = 3;
                cmpSenstatus4 = 2;
                cmpSenstatus5 = 4;
                cmpSenstatus1 = 0;
            }
            else
            {
                cmpSenstatus0 = 66;
                cmpSenstatus2 = 0;
                cmpSenstatus4 = 0;
                cmpSenstatus5 = 0;
                cmpSenstatus1 = 32;
            }

            string val1 = GetData("byStatus00");
            string val2 = GetData("byStatus01");
            string val3 = GetData("byStatus02");
            string val4 = GetData("byStatus04");
            string val5 = GetData("byStatus05");

            if (!string.IsNullOrWhiteSpace(val1))
            {
                // Convert.ToInt32 throws on non-numeric text, and this method does not catch it.
                byStatus00 = Convert.ToInt32(val1);
            }
            if (!string.IsNullOrWhiteSpace(val2))
            {
                byStatus01 = Convert.ToInt32(val2);
            }
            if (!string.IsNullOrWhiteSpace(val3))
            {
                byStatus02 = Convert.ToInt32(val3);
            }
            if (!string.IsNullOrWhiteSpace(val4))
            {
                byStatus04 = Convert.ToInt32(val4);
            }
            if (!string.IsNullOrWhiteSpace(val5))
            {
                byStatus05 = Convert.ToInt32(val5);
            }

            if ((byStatus00 & cmpSenstatus0) > 0
                || (byStatus02 & cmpSenstatus2) > 0
                || (byStatus04 & cmpSenstatus4) > 0
                || (byStatus05 & cmpSenstatus5) > 0
                || (byStatus01 & cmpSenstatus1) > 0
                )
            {
                PassOrFail = "Warning";
            }

            int reg433 = 0;
            int reg422 = 0;
            int reg420 = 0;
            int reg419 = 0;

            // These register masks are the same for all devices. Example: Register422 = 4 gives 4
            // & 12 = 4, so Warning.
            cmpSenreg433 = 8;
            cmpSenreg422 = 12;
            cmpSenreg420 = 32;
            // With this mask at 0, Register419 can never raise a sensor warning.
            cmpSenreg419 = 0;

            string val7 = GetData("Register433");
            string val8 = GetData("Register419");
            string val12 = GetData("Register420");
            string val9 = GetData("Register422");

            if (!string.IsNullOrWhiteSpace(val7))
            {
                reg433 = Convert.ToInt32(val7);
            }
            if (!string.IsNullOrWhiteSpace(val8))
            {
                reg419 = Convert.ToInt32(val8);
            }
            if (!string.IsNullOrWhiteSpace(val9))
            {
                reg422 = Convert.ToInt32(val9);
            }
            if (!string.IsNullOrWhiteSpace(val12))
            {
                reg420 = Convert.ToInt32(val12);
            }



            if (
                (reg433 & cmpSenreg433) > 0

                || (reg422 & cmpSenreg422) > 0

                || (reg420 & cmpSenreg420) > 0

                || (reg419 & cmpSenreg419) > 0
                )
            {
                PassOrFail = "Warning";
            }

            return ResourceProvider.GetString(PassOrFail);
        }

        /// <summary>
        /// Transmitter-electronics check. It tests five status values against the cmpTstatus and
        /// condition-word masks, then seven registers against the cmpT register masks; AssignValues
        /// loads all of them.
        /// </summary>
        public string TestTransmitter()
        {
            PassOrFail = "Pass";
            int byStatus00 = 0;
            int byStatus04 = 0;
            int byStatus03 = 0;
            int cndtnWrd4 = 0;
            int cndtnWrd5 = 0;

            string val1 = GetData("byStatus00");
            string val2 = GetData("byStatus04");
            string val3 = GetData("byStatus03");
            string val4 = GetData("Conditionword4");
            string val5 = GetData("Conditionword5");

            if (!string.IsNullOrWhiteSpace(val1))
            {
                byStatus00 = Convert.ToInt32(val1);
            }
            if (!string.IsNullOrWhiteSpace(val2))
            {
                byStatus04 = Convert.ToInt32(val2);
            }
            if (!string.IsNullOrWhiteSpace(val3))
            {
                byStatus03 = Convert.ToInt32(val3);
            }
            if (!string.IsNullOrWhiteSpace(val4))
            {
                cndtnWrd4 = Convert.ToInt32(val4);
            }
            if (!string.IsNullOrWhiteSpace(val5))
            {
                cndtnWrd5 = Convert.ToInt32(val5);
            }

            // Example: byStatus04 = 1 gives 1 & 191 = 1, Warning. With the 2400A mask 17 it also
            // gives 1.
            if ((byStatus00 & cmpTstatus0) > 0
                || (byStatus04 & cmpTstatus4) > 0
                || (byStatus03 & cmpTstatus3) > 0
                || (cndtnWrd4 & cmpTcndtnWrd4) > 0
                || (cndtnWrd5 & cmpTcndtnWrd5) > 0)
            {
                PassOrFail = "Warning";
            }

            int reg433 = 0;
            int reg422 = 0;
            int reg421 = 0;
            int reg420 = 0;
            int reg424 = 0;
            int reg419 = 0;
            int Reg5589 = 0;

            string val7 = GetData("Register433");
            string val8 = GetData("Register424");
            string val9 = GetData("Register420");
            string val10 = GetData("Register422");
            string val13 = GetData("Register421");
            string val15 = GetData("Register419");
            string val16 = GetData("Register5589");

            if (!string.IsNullOrWhiteSpace(val16))
            {
                Reg5589 = Convert.ToInt32(val16);
            }
            if (!string.IsNullOrWhiteSpace(val7))
            {
                reg433 = Convert.ToInt32(val7);
            }
            if (!string.IsNullOrWhiteSpace(val8))
            {
                reg424 = Convert.ToInt32(val8);
            }
            if (!string.IsNullOrWhiteSpace(val15))
            {
                reg419 = Convert.ToInt32(val15);
            }


            if (!string.IsNullOrWhiteSpace(val13))
            {
                reg421 = Convert.ToInt32(val13);
            }
            if (!string.IsNullOrWhiteSpace(val10))
            {
                reg422 = Convert.ToInt32(val10);
            }
            if (!string.IsNullOrWhiteSpace(val9))
            {
                reg420 = Convert.ToInt32(val9);
            }

            // Any set bit under its mask gives Warning. Example: Register422 = 512 with mask 48640
            // gives 512, so Warning; with mask 4608 it gives 512 too.
            if (
                (reg433 & cmpT433) > 0
                || (reg421 & cmpT421) > 0
                || (reg422 & cmpT422) > 0
                || (reg420 & cmpT420) > 0
                || (reg424 & cmpT424) > 0
                || (reg419 & cmpT419) > 0
                || (Reg5589 & cmpTreg5589) > 0

                )
            {
                PassOrFail = "Warning";
            }

            return ResourceProvider.GetString(PassOrFail);
        }

        /// <summary>
        /// Critical-alarm check. It compares the stored device fault status with the one value that
        /// marks a failure for the device family, and uses no mask.
        /// </summary>
        public string TestCritical()
        {
            PassOrFail = "Pass";

            string val1 = string.Empty;
            int deviceFaultStatus = 0;

            // For meter history and simulation the critical check always passes, with no fault
            // status read.
            if (meterHistory != null)
            {
                PassOrFail = "Pass";
                return ResourceProvider.GetString(PassOrFail);
            }
            else
            {
                val1 = GetData("DeviceFaultStatus");
            }


            if (!string.IsNullOrWhiteSpace(val1))
            {
                // Convert.ToInt32 throws on non-numeric text here too. The exception leaves this
                // method and stops the report build in the caller.
                deviceFaultStatus = Convert.ToInt32(val1);
            }
            // Gen5 and FRP devices mark a failure with fault status 6; all others with 1.
            if (_Device.IsGen5Device || _Device.IsFRPDevice)
            {
                if (deviceFaultStatus == 6)
                {
                    PassOrFail = "Fail";
                }
            }
            else
            {
                if (deviceFaultStatus == 1)
                {
                    PassOrFail = "Fail";
                }
            }

            // The MC layout never shows Fail for critical alarms; it shows Warning instead.
            if (IsMCSupported && PassOrFail == "Fail")
                PassOrFail = "Warning";
            return ResourceProvider.GetString(PassOrFail);
        }

        /// <summary>
        /// Maintenance check. It tests status bytes 5 and 15 and condition word 5, then registers
        /// 421, 422 and 5590, against the cmpM masks. Example: byStatus05 = 8 gives 8 &amp; 9 = 8
        /// on the 2500/2700 set, Warning, but 8 &amp; 1 = 0 on the 5700 set.
        /// </summary>
        public string TestMaintenance()
        {
            PassOrFail = "Pass";
            int byStatus05 = 0;
            int byStatus15 = 0;
            int cndtnWrd5 = 0;

            string val1 = GetData("byStatus05");
            string val2 = GetData("byStatus15");
            string val3 = GetData("Conditionword5");
            if (!string.IsNullOrWhiteSpace(val1))
            {
                byStatus05 = Convert.ToInt32(val1);
            }
            if (!string.IsNullOrWhiteSpace(val2))
            {
                byStatus15 = Convert.ToInt32(val2);
            }
            if (!string.IsNullOrWhiteSpace(val3))
            {
                cndtnWrd5 = Convert.ToInt32(val3);
            }
            if ((byStatus15 & cmpMstatus15) > 0
                || (byStatus05 & cmpMstatus5) > 0
                || (cndtnWrd5 & cmpMcndwrd5) > 0)

            {
                PassOrFail = "Warning";
            }

            int reg421 = 0;
            int reg422 = 0;
            int reg5590 = 0;

            string val4 = GetData("Register422");
            string val7 = GetData("Register421");
            string lookment5590 = GetData("Register5590");

            if (!string.IsNullOrWhiteSpace(val7))
            {
                reg421 = Convert.ToInt32(val7);
            }
            if (!string.IsNullOrWhiteSpace(val4))
            {
                reg422 = Convert.ToInt32(val4);
            }
            // Register5590 is parsed with TryParse, so bad text counts as 0 here instead of
            // throwing.
            int.TryParse(lookment5590, out reg5590);

            if ((reg421 & cmpMreg421) > 0
                 || (reg422 & cmpMreg422) > 0
                 || ((reg5590 & cmpMreg5590) > 0)
                )

            {
                PassOrFail = "Warning";
            }

            return ResourceProvider.GetString(PassOrFail);
        }

        /// <summary>
        /// Other-alarms check. It tests status bytes 0, 1, 5 and 14 and condition word 5, then
        /// registers 420, 421 and 5589, against the cmpO and cmpOthr masks.
        /// </summary>
        public string TestOtherAlrms()
        {
            PassOrFail = "Pass";
            int byStatus00 = 0;
            int byStatus01 = 0;
            int byStatus05 = 0;
            int byStatus14 = 0;
            int otrcndwrd5 = 0;

            string val1 = GetData("byStatus00");
            string val2 = GetData("byStatus01");
            string val3 = GetData("byStatus05");
            string val4 = GetData("byStatus14");
            string val5 = GetData("Conditionword5");
            if (!string.IsNullOrWhiteSpace(val5))
            {
                otrcndwrd5 = Convert.ToInt32(val5);
            }
            if (!string.IsNullOrWhiteSpace(val1))
            {
                byStatus00 = Convert.ToInt32(val1);
            }
            if (!string.IsNullOrWhiteSpace(val2))
            {
                byStatus01 = Convert.ToInt32(val2);
            }
            if (!string.IsNullOrWhiteSpace(val3))
            {
                byStatus05 = Convert.ToInt32(val3);
            }
            if (!string.IsNullOrWhiteSpace(val4))
            {
                byStatus14 = Convert.ToInt32(val4);
            }
            // Example: byStatus14 = 128 gives 128 & 164 = 128 on the 2500/2700 set, Warning, but
            // 128 & 4 = 0 on the 1500 set.
            if ((byStatus00 & cmpOstatus0) > 0
                || (byStatus01 & cmpOstatus1) > 0
                || (byStatus05 & cmpOstatus5) > 0
                || (byStatus14 & cmpOstatus14) > 0
                || (otrcndwrd5 & cmpOtrcndwrd5) > 0)
            {
                PassOrFail = "Warning";
            }

            int reg421 = 0;
            int reg420 = 0;
            int Reg5589 = 0;

            string val8 = GetData("Register420");
            string val9 = GetData("Register421");
            string val10 = GetData("Register5589");
            if (!string.IsNullOrWhiteSpace(val10))
            {
                Reg5589 = Convert.ToInt32(val10);
            }

            if (!string.IsNullOrWhiteSpace(val9))
            {
                reg421 = Convert.ToInt32(val9);
            }
            if (!string.IsNullOrWhiteSpace(val8))
            {
                reg420 = Convert.ToInt32(val8);
            }

            // Example: Register420 = 16 with mask 4112 gives 16, so Warning. Register5589 is
            // checked against the cmpOthr5590 mask.
            if ((reg421 & cmpOthr421) > 0
                 || (reg420 & cmpOthr420) > 0
                 || ((Reg5589 & cmpOthr5590) > 0))
            {
                PassOrFail = "Warning";
            }
            return ResourceProvider.GetString(PassOrFail);
        }

        #endregion

        #region Method to load the meter verification report page

        /// <summary>
        /// Builds the stored-run report into RptViewer from _dbContext.Report and mVDatas. It loads
        /// the masks, fills the table collections and ReportData, picks the template, binds the
        /// data sources, sets the parameters and calls RefreshReport. It must run after the current
        /// report and its MV data are set, which the collection helpers and the grid handler do.
        /// Exceptions from here reach UpdateGraphImageFromReportCollection, which logs them.
        /// </summary>
        private void LoadMeterVerificationReport(string image)
        {
            // The masks must be assigned before TestSensor, TestTransmitter, TestMaintenance and
            // TestOtherAlrms run further down in this method.
            AssignValues();
            this.Unloaded += new RoutedEventHandler(MVReportPage_Unloaded);
            // This resets formatReport from the settings, which replaces the "NewSmvReport" value
            // set in the constructor. The MC layout is still chosen through IsMCSupported.
            formatReport = ProLinkSettings.ProlinkSmvReportFormat;
            string MeterVeriCounter = string.Empty;
            string MvActualTest = string.Empty;
            string hoursLeft = string.Empty;
            // Actual page-count mode makes the viewer count all pages instead of estimating them.
            RptViewer.PageCountMode = Microsoft.Reporting.WinForms.PageCountMode.Actual;
            RptViewer.Reset();
            RptViewer.LocalReport.DataSources.Clear();
            _DeviceInfo.VerifyChangesInRunNumber();
           
            // Hours until the next scheduled run, as text. It is empty when the run stored no such
            // value.
            string scheduleDateTime = Convert.ToString(GetData("FCFVTimer_TimeUntilNextRunHours"), Info);

            // Baseline runs force the schedule to "0". The online branch below then shows the
            // suggested-action text and no next scheduled time.
            if (_dbContext.Report != null && _dbContext.Report.BaselineCount.HasValue)
            {
                scheduleDateTime = "0";
            }
            // ReportData is recreated before the null check, so the CSV template sees a fresh
            // object, empty when there is no current report.
            _ReportDatas = new ReportData();

            // With no current report (for example, no qualifying run), nothing is added to the
            // viewer and the previous Reset leaves it empty.
            if (_dbContext.Report == null)
            {
                return;
            }

            TestInfo = _dbContext.GetTestInfo(_dbContext.Report);
            _TestInfoDataSet1 = new ObservableCollection<DataDictionary>();
            _TestInfoDataSet2 = new ObservableCollection<DataDictionary>();
            _TestDefinition = new ObservableCollection<DataDictionary>();
            _PassOrFailResults = new ObservableCollection<DataDictionary>();
            _VersionInformations = new ObservableCollection<DataDictionary>();
            _MeterHistory = new ObservableCollection<HistoryStatusTable>();
            _FlowRange = new ObservableCollection<DataDictionary>();
            _ConfigZeroChanges = new ObservableCollection<DataDictionary>();
            _ProcessEffect = new ObservableCollection<DataDictionary>();
            _SMVResultPassOrFail = new ObservableCollection<DataDictionary>();
            _NextScheduleField = new ObservableCollection<DataDictionary>();

            // A run with no stored test info gets no owner, company, contact, note or
            // previous-results rows.
            if (TestInfo != null)
            {
                if (IsMCSupported)
                {
                    // Previous-result history (up to 10 entries) is loaded only for non-baseline
                    // MC reports. Baseline reports also hide that table through
                    // ParameterHidePrevResults.
                    if (MeterHistoryModel != null && !_dbContext.Report.BaselineCount.HasValue)
                    {
                        _MeterHistory = MeterHistoryModel.RetrievePreviousMVData(_dbContext.Report.ID, 10, _AllReports);
                    }
                }
                _TestInfoDataSet1.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Owner"), DataValue = TestInfo.InstrumentOwner });
                _TestInfoDataSet1.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Company"), DataValue = TestInfo.Company });

                _TestDefinition.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TestName"), DataValue = TestInfo.TestName });
                _TestDefinition.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Note"), DataValue = TestInfo.Note });

                _ReportDatas.OwnerKey = ResourceProvider.GetString("Owner");
                _ReportDatas.OwnerValue = TestInfo.InstrumentOwner;
                _ReportDatas.CompanyKey = ResourceProvider.GetString("Company");
                _ReportDatas.CompanyValue = TestInfo.Company;

                _ReportDatas.ContactKey = ResourceProvider.GetString("MeterVerification_ContactName");
                _ReportDatas.ContactValue = TestInfo.TestedBy;
                _ReportDatas.TelephoneKey = ResourceProvider.GetString("MeterVerification_Telephone");
                _ReportDatas.TelephoneValue = TestInfo.Telephone;

                _ReportDatas.TestNameKey = ResourceProvider.GetString("TestName");
                _ReportDatas.TestNameValue = TestInfo.TestName;
                _ReportDatas.NoteKey = ResourceProvider.GetString("Note");
                _ReportDatas.NoteValue = TestInfo.Note;

                _ReportDatas.LocationKey = ResourceProvider.GetString("location");
                _ReportDatas.LocationValue = TestInfo.Location;
                _ReportDatas.AppServiceKey = ResourceProvider.GetString("application_service");
                _ReportDatas.AppServiceValue = TestInfo.AppService;


                _TestInfoDataSet2.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MeterVerification_ContactName"), DataValue = TestInfo.TestedBy });
                _TestInfoDataSet2.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MeterVerification_Telephone"), DataValue = TestInfo.Telephone });

                // The MC and new layouts add location, application and note rows to the test-info
                // blocks. The old layout shows only owner, company, contact and telephone there.
                if (formatReport == "NewSmvReport" || IsMCSupported)
                {
                    _TestInfoDataSet1.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("location"), DataValue = TestInfo.Location });
                    _TestInfoDataSet2.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("application_service"), DataValue = TestInfo.AppService });
                    _TestInfoDataSet1.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Note"), DataValue = TestInfo.Note });
                }
            }

            // With no stored device info, the identification tables stay empty, no version rows
            // are added and IsOnlineSupported keeps its previous value.
            MVDeviceInfo DeviceInfo = _dbContext.GetDeviceInfo(_dbContext.Report);
            _DeviceIdentification = new ObservableCollection<DataDictionary>();
            _SensorIdentification = new ObservableCollection<DataDictionary>();
            if (DeviceInfo != null)
            {
                // The online flag is derived here from whether a schedule value exists. It drives
                // the headers, note text and counter label below, and SetOnlineSupported at the
                // end sets it again from the device identity.
                if (!string.IsNullOrWhiteSpace(scheduleDateTime))
                {
                    _DeviceInfo.IsOnlineSupported = true;
                }
                else
                {
                    _DeviceInfo.IsOnlineSupported = false;
                }
                _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TransmitterTag"), DataValue = DeviceInfo.Tag });
                _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TransModel"), DataValue = DeviceInfo.TransmitterModel });
                _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TranSerialNum"), DataValue = DeviceInfo.TransmitterSerialNumber });

                _ReportDatas.TagKey = ResourceProvider.GetString("TransmitterTag");
                _ReportDatas.TagValue = DeviceInfo.Tag;
                _ReportDatas.ModelKey = ResourceProvider.GetString("TransModel");
                _ReportDatas.ModelValue = DeviceInfo.TransmitterModel;
                _ReportDatas.TransSerialNumberKey = ResourceProvider.GetString("TranSerialNum");
                _ReportDatas.TransSerialNumberValue = DeviceInfo.TransmitterSerialNumber;
                _ReportDatas.CPUniqeIDKey = ResourceProvider.GetString("CPUniqueID");
                // The core-processor unique ID comes from the report row itself, not from the
                // stored device info.
                _ReportDatas.CPUniqeIDValue = _dbContext.Report.CPHartUniqueID;

                // Devices with the Is8XX feature never show a core-processor serial number line.
                if (!_Device.IsFeatureEnabled("Is8XX"))
                {
                    MVData CPSerialNo = _dbContext.GetMVData(mVDatas, "CoreProcessorFinalAssemblyNumber");
                    if (CPSerialNo != null && CPSerialNo.Value != null)
                    {
                        _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CPSerialNumber"), DataValue = CPSerialNo.Value });
                        _ReportDatas.CPAssemblyNumberKey = ResourceProvider.GetString("CPSerialNumber");
                        _ReportDatas.CPAssemblyNumberValue = CPSerialNo.Value;
                    }
                }

                _SensorIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("SensorModel"), DataValue = DeviceInfo.SensorModel });
                _SensorIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("SensorSerialNum"), DataValue = _dbContext.Report.SensorSerialNumber });

                _ReportDatas.SensorModelKey = ResourceProvider.GetString("SensorModel");
                _ReportDatas.SensorModelValue = DeviceInfo.SensorModel;
                _ReportDatas.SensorSerialNumberKey = ResourceProvider.GetString("SensorSerialNum");
                _ReportDatas.SensorSerialNumberValue = _dbContext.Report.SensorSerialNumber;

                // The MC and new layouts list the core-processor unique ID under the sensor; the
                // old layout lists it under the transmitter.
                if (formatReport == "NewSmvReport" || IsMCSupported)
                {
                    _SensorIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CPUniqueID"), DataValue = _dbContext.Report.CPHartUniqueID });
                }
                else
                {
                    _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CPUniqueID"), DataValue = _dbContext.Report.CPHartUniqueID });
                }

                // Version rows exist only in the MC and new layouts.
                if (formatReport == "NewSmvReport" || IsMCSupported)
                {
                    string TransmitterRevision = string.Empty;
                    string coreprocessorRevision = string.Empty;
                    TransmitterRevision = GetData("TransmitterSoftwareVersionNumber");
                    /* Conditional statement is required to cross check sw version */
                    if (string.IsNullOrWhiteSpace(TransmitterRevision))
                    {
                        TransmitterRevision = GetData("TransmitterSoftwareRevision");
                    }
                    /*
                        The `TransmitterSoftwareVersionNumber` register is used by the following devices:

                        - ModelELTMA2400A
                        - ModelELTMA2400N
                        - ModelELTMA2400P
                        All other devices read the core processor revision from Model700SoftwareRevision.
                     */
                    if (((Device)_Device).Identity.DeviceTypeCode == DeviceType.ModelELTMA2400A
                        || ((Device)_Device).Identity.DeviceTypeCode == DeviceType.ModelELTMA2400N
                        || ((Device)_Device).Identity.DeviceTypeCode == DeviceType.ModelELTMA2400P)
                    {
                        coreprocessorRevision = GetData("TransmitterSoftwareVersionNumber");
                    }
                    else
                    {
                        coreprocessorRevision = GetData("Model700SoftwareRevision");
                    }

                    // The transmitter revision row is added even when both registers are blank,
                    // while the core-processor row needs a value.
                    _VersionInformations.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TransmitterRevision"), DataValue = TransmitterRevision });
                    if (!string.IsNullOrWhiteSpace(coreprocessorRevision) && coreprocessorRevision != null)
                    {
                        _VersionInformations.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CoreProcessorRev"), DataValue = coreprocessorRevision });
                    }
                    string proLinkVersion = TestInfo?.ProlinkVersion;
                    if (!string.IsNullOrWhiteSpace(proLinkVersion))
                    {

                        // Line breaks in the stored version text are removed before it becomes a
                        // row.
                        proLinkVersion = proLinkVersion.Replace(Environment.NewLine, string.Empty);
                        _VersionInformations.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("ProlinkRevision"), DataValue = proLinkVersion });
                    }
                }
            }

            _SensorConditions = new ObservableCollection<DataDictionary>();

            // Rows appear in this array's order, and items with no stored value add no row.
            string[] Items = new string[] { "MassFlowRate", "VolumeFlowRate", "GSVRefVolumeFlowRate", "Density", "Temperature", "External_PressureInput" };

            foreach (string itemName in Items)
            {
                // The gas reference flow row appears only on devices with the Gas feature, and
                // volume flow only on devices with the Liquid feature.
                if (itemName == "GSVRefVolumeFlowRate" && !_Device.IsFeatureEnabled("Gas"))
                {
                    continue;
                }

                if (itemName == "VolumeFlowRate" && !_Device.IsFeatureEnabled("Liquid"))
                {
                    continue;
                }
                SetReportDatasource(itemName, "", "", ref _SensorConditions);
            }

            _FieldReferencePoint = new ObservableCollection<DataDictionary>();

            string staticLabel = string.Empty;
            // The microsecond text is the unit for both zero rows and for K1 and K2.
            string reportLabel = ResourceProvider.GetString("MicroSecondUnit");
            string percentLabel = ResourceProvider.GetString("Percent");

            // The label argument also names the ReportData properties, here CurrentZeroKey and
            // CurrentZeroValue, which SetReportDatasource sets by reflection.
            SetReportDatasource("FlowSignalOffsetAtZeroFlow", "CurrentZero", reportLabel, ref _SensorConditions);
            if (IsMCSupported)
            {
                // The stored item AIDriveGain appears under the DriveGain label, with the percent
                // unit.
                SetReportDatasource("AIDriveGain", "DriveGain", percentLabel, ref _SensorConditions);
            }

            if (IsMCSupported)
            {
                // FRP devices put their as-found and as-left stiffness factors in the field
                // reference table. Other MC devices list the LPO/RPO factors under sensor
                // conditions.
                if (_Device.IsFRPDevice || _Device.IsFRPLegacyDevice)
                    {
                    string AsFoundLPO, AsLeftLPO;
                    string AsFoundRPO, AsLeftRPO;
                    AsFoundLPO = GetData("SMVLPOMeterFactorAsFound");
                    // SetReportDatasourceFromValue skips empty values, so a run that stored no
                    // as-found factor gets no row for it.
                    SetReportDatasourceFromValue(AsFoundLPO, "AsFoundInletStiffnessFactor", "", ref _FieldReferencePoint);
                    AsFoundRPO = GetData("SMVRPOMeterFactorAsFound");
                    SetReportDatasourceFromValue(AsFoundRPO, "AsFoundOutletStiffnessFactor", "", ref _FieldReferencePoint);

                    // The FRP legacy model reads its as-left values from the DB_FRF registers, not
                    // the SMV meter-factor registers.
                    if (((Device)_Device).Identity.DeviceTypeCode == DeviceType.ModelELTMA2500FRPLEGACY)
                    {
                        AsLeftLPO = GetData("DB_FRF_LPO_WATER_STIFF");
                        SetReportDatasourceFromValue(AsLeftLPO, "AsLeftInletStiffnessFactor", "", ref _FieldReferencePoint);

                        AsLeftRPO = GetData("DB_FRF_RPO_WATER_STIFF");
                        SetReportDatasourceFromValue(AsLeftRPO, "AsLeftOutletStiffnessFactor", "", ref _FieldReferencePoint);
                    }
                    else
                    {
                        AsLeftLPO = GetData("SMVLPOMeterFactor");
                        SetReportDatasourceFromValue(AsLeftLPO, "AsLeftInletStiffnessFactor", "", ref _FieldReferencePoint);

                        AsLeftRPO = GetData("SMVRPOMeterFactor");
                        SetReportDatasourceFromValue(AsLeftRPO, "AsLeftOutletStiffnessFactor", "", ref _FieldReferencePoint);
                    }

                }
                else
                {
                    // These are looked up by item name with no label, so the row label comes from
                    // the item definition or the item name.
                    SetReportDatasource("SMVLPOMeterFactor", string.Empty, string.Empty, ref _SensorConditions);
                    SetReportDatasource("SMVRPOMeterFactor", string.Empty, string.Empty, ref _SensorConditions);
                }
            }
            staticLabel = GetData("StiffnessLimitSetpoint");
            if (!String.IsNullOrEmpty(staticLabel))
            {
                string dat = (Convert.ToDouble(GetData("StiffnessLimitSetpoint")) * 100).ToString();
                SetReportDatasourceFromValue(dat, "SpecLimit", percentLabel, ref _TestDefinition);
            }

            _TestConditions = new ObservableCollection<DataDictionary>();
            // Convert.ToBoolean accepts only "True" or "False" text, in any letter case. Anything
            // else throws, and the report build stops in the caller's catch.
            staticLabel = GetData("ConfigChanged");
            if (!String.IsNullOrEmpty(staticLabel))
            {
                string value = string.Empty;
                if (IsMCSupported)
                    value = Convert.ToBoolean(staticLabel) ? ResourceProvider.GetString("YesChanged") : ResourceProvider.GetString("NoChange");
                else
                    value = Convert.ToBoolean(staticLabel) ? ResourceProvider.GetString("Yes") : ResourceProvider.GetString("No");
                SetReportDatasourceFromValue(value, "ConfigurationChanged", "", ref _TestConditions);
                // The localized text is kept and later passed to GetString again for the pass/fail
                // table, so that second lookup runs on a translated string.
                configChangedAlarm = value;
            }

            staticLabel = GetData("ZeroChanged");
            if (!String.IsNullOrEmpty(staticLabel))
            {
                string value = string.Empty;
                if (IsMCSupported)
                    value = Convert.ToBoolean(staticLabel) ? ResourceProvider.GetString("YesChanged") : ResourceProvider.GetString("NoChange");
                else
                    value = Convert.ToBoolean(staticLabel) ? ResourceProvider.GetString("Yes") : ResourceProvider.GetString("No");
                // For a baseline run where the zero calibration was skipped, the zero result shows
                // "no change" on MC reports and "not applicable" on others, whatever ZeroChanged
                // says.
                if (_dbContext.Report.BaselineCount.HasValue)
                {
                    staticLabel = GetData("IsZeroCalSkipped");
                    if (!string.IsNullOrEmpty(staticLabel) && Convert.ToBoolean(staticLabel))
                    {
                        zeroChangedAlarm = IsMCSupported ? ResourceProvider.GetString("NoChange") : ResourceProvider.GetString("NotApplicable_MultiMatrix");
                    }
                    else
                    {
                        zeroChangedAlarm = value;
                    }
                }
                else
                {
                    zeroChangedAlarm = value;
                }
                // The chosen text becomes the test-condition row here and, later, the zero rows in
                // the pass/fail or audit table.
                SetReportDatasourceFromValue(zeroChangedAlarm, "ZeroChanged", "", ref _TestConditions);
            }




            _MVTestResults = new ObservableCollection<DataDictionary>();

            // MVState holds the verification outcome as boolean text; blank means that no outcome
            // was stored.
            staticLabel = GetData("MVState");


            // On MC reports, a blank MVState leaves MvActualTest empty and sets no MV result. The
            // run counter is always added to the second test-info block.
            if (IsMCSupported)
            {
                if (!String.IsNullOrEmpty(staticLabel))
                {
                    if (Convert.ToBoolean(staticLabel))
                    {
                        MvActualTest = ResourceProvider.GetString("Pass");
                    }
                    else
                    {
                        MvActualTest = ResourceProvider.GetString("Fail");
                    }

                    _ReportDatas.MVResultKey = ResourceProvider.GetString("MeterVerification");
                    _ReportDatas.MVResultValue = MvActualTest;
                }

                _TestInfoDataSet2.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("RunCounter"), DataValue = _dbContext.Report.RunNumber.ToString() });
                _ReportDatas.RunCounterKey = ResourceProvider.GetString("RunCounter");
                // RunNumber names the export folder (GetReportSavedPath). It must be set here
                // before the export thread or DisplayFilePath reads it.
                RunNumber = _dbContext.Report.RunNumber.ToString();
                _ReportDatas.RunCounterValue = _dbContext.Report.RunNumber.ToString();

            }

            else if (formatReport == "NewSmvReport")
            {
                // The new non-MC layout keeps the MV result only in ReportData. The older layout
                // below also adds it as a row of _MVTestResults.
                if (!String.IsNullOrEmpty(staticLabel))
                {
                    MvActualTest = Convert.ToBoolean(staticLabel) ? ResourceProvider.GetString("Pass") : ResourceProvider.GetString("Fail");
                    _ReportDatas.MVResultKey = ResourceProvider.GetString("MeterVerification");
                    _ReportDatas.MVResultValue = MvActualTest;
                }
                // Online devices label the counter as the MV run counter; offline devices use the
                // meter-verification counter label. Both show the same stored run number.
                if (_DeviceInfo != null && _DeviceInfo.IsOnlineSupported)
                {
                    _MVTestResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MVRunCounter"), DataValue = _dbContext.Report.RunNumber.ToString() });
                    _ReportDatas.RunCounterKey = ResourceProvider.GetString("MVRunCounter");
                }
                else
                {
                    _MVTestResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MeterVeriCounter"), DataValue = _dbContext.Report.RunNumber.ToString() });
                    _ReportDatas.RunCounterKey = ResourceProvider.GetString("MeterVeriCounter");
                }

                RunNumber = _dbContext.Report.RunNumber.ToString();
                _ReportDatas.RunCounterValue = _dbContext.Report.RunNumber.ToString();
            }
            else
            {
                if (!String.IsNullOrEmpty(staticLabel))
                {
                    MvActualTest = Convert.ToBoolean(staticLabel) ? ResourceProvider.GetString("Pass") : ResourceProvider.GetString("Fail");
                    _MVTestResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MeterVerification"), DataValue = MvActualTest });
                    _ReportDatas.MVResultKey = ResourceProvider.GetString("MeterVerification");
                    _ReportDatas.MVResultValue = MvActualTest;
                }
                if (_DeviceInfo != null && _DeviceInfo.IsOnlineSupported)
                {
                    _MVTestResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MVRunCounter"), DataValue = _dbContext.Report.RunNumber.ToString() });
                    _ReportDatas.RunCounterKey = ResourceProvider.GetString("MVRunCounter");
                }
                else
                {
                    _MVTestResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MeterVeriCounter"), DataValue = _dbContext.Report.RunNumber.ToString() });
                    _ReportDatas.RunCounterKey = ResourceProvider.GetString("MeterVeriCounter");
                }

                RunNumber = _dbContext.Report.RunNumber.ToString();
                _ReportDatas.RunCounterValue = _dbContext.Report.RunNumber.ToString();
            }

            // From here on, staticLabel holds the seconds text used as the unit for both damping
            // rows.
            staticLabel = ResourceProvider.GetString("Sec");

            _FlowConfigurations = new ObservableCollection<DataDictionary>();
            SetReportDatasource("FlowRateInternalDamping", "FlowDamping", staticLabel, ref _FlowConfigurations);
            SetReportDatasource("FlowCalFactor_Str10", "FlowCalibrationFactor", "", ref _FlowConfigurations);
            SetReportDatasource("MassRateFactor", "MassFactor", "", ref _FlowConfigurations);
            SetReportDatasource("DensityFactor", "DensityFactor", "", ref _FlowConfigurations);
            SetReportDatasource("VolumeRateFactor", "VolumeFactor", "", ref _FlowConfigurations);
            SetReportDatasource("FactoryFlowSignalOffsetAtZeroFlow", "FactoryZero", reportLabel, ref _FlowConfigurations);
            if (formatReport == "NewSmvReport" || IsMCSupported)
            {
                // The two temperature coefficients are added only when the run stored a non-blank
                // value for them.
                string DensityTempCoeff = GetData("DensityTemperatureCoefficient");
                string FlowTempCoeff = GetData("AltusCompatibleFlowTempCoeff");
                if (!string.IsNullOrWhiteSpace(DensityTempCoeff))
                {
                    _FlowConfigurations.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("DensityTemperatureCoefficient"), DataValue = DensityTempCoeff });
                    _ReportDatas.DensityTemperatureCoefficientKey = ResourceProvider.GetString("DensityTemperatureCoefficient");
                    _ReportDatas.DensityTemperatureCoefficientValue = DensityTempCoeff;
                }

                if (!string.IsNullOrWhiteSpace(FlowTempCoeff))
                {
                    _FlowConfigurations.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("AltusCompatibleFlowTempCoeff"), DataValue = FlowTempCoeff });
                    _ReportDatas.AltusCompatibleFlowTempCoeffKey = ResourceProvider.GetString("AltusCompatibleFlowTempCoeff");
                    _ReportDatas.AltusCompatibleFlowTempCoeffValue = FlowTempCoeff;
                }
            }

            _DensityConfigurations = new ObservableCollection<DataDictionary>();
            string density_labelUnits = ResourceProvider.GetString("GramPerCm3Unit");
            // K1 and K2 use the microsecond text as their unit, and D1 and D2 use the
            // GramPerCm3Unit text.
            SetReportDatasource("DensityInternalDamping", "DensityDamping", staticLabel, ref _DensityConfigurations);
            SetReportDatasource("DensityCalConstant1", "K1", reportLabel, ref _DensityConfigurations);
            SetReportDatasource("DensityCalConstant2", "K2", reportLabel, ref _DensityConfigurations);
            SetReportDatasource("Density1", "D1", density_labelUnits, ref _DensityConfigurations);
            SetReportDatasource("Density2", "D2", density_labelUnits, ref _DensityConfigurations);
            if (formatReport == "NewSmvReport" || IsMCSupported)
            {
                SetReportDatasource("DensityFDCalibration", "DensityFDCalibration", "", ref _DensityConfigurations);
            }

            RptViewer.LocalReport.EnableExternalImages = true;

            // The template is picked by IsMCSupported first, then by formatReport. Every data
            // source and parameter name set below has to exist in the chosen .rdlc.
            if (IsMCSupported)
            {
                RptViewer.LocalReport.ReportEmbeddedResource = "ProLink.Controls.SMVReport.rdlc";
                RptViewer.LocalReport.ReportPath = "MeterVerification\\SMVReport.rdlc";
            }
            else if (formatReport == "NewSmvReport")
            {
                RptViewer.LocalReport.ReportEmbeddedResource = "ProLink.Controls.NewSMVReport.rdlc";
                RptViewer.LocalReport.ReportPath = "MeterVerification\\NewSMVReport.rdlc";
            }
            else
            {
                RptViewer.LocalReport.ReportEmbeddedResource = "ProLink.Controls.MVReport.rdlc";
                RptViewer.LocalReport.ReportPath = "MeterVerification\\MVReport.rdlc";
            }
            RptViewer.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.PageWidth;
            RptViewer.ShowFindControls = false;

            // The MC template takes seven extra data sources, and they are added only when that
            // template is chosen.
            if (IsMCSupported)
            {
                RptViewer.LocalReport.DataSources.Add(new ReportDataSource("MVDataSet", _MeterHistory));
                RptViewer.LocalReport.DataSources.Add(new ReportDataSource("FlowRange", _FlowRange));
                RptViewer.LocalReport.DataSources.Add(new ReportDataSource("FieldReferencePoint", _FieldReferencePoint));
                RptViewer.LocalReport.DataSources.Add(new ReportDataSource("ConfigZeroChanges", _ConfigZeroChanges));
                RptViewer.LocalReport.DataSources.Add(new ReportDataSource("ProcessEffect", _ProcessEffect));
                RptViewer.LocalReport.DataSources.Add(new ReportDataSource("SMVResultPassOrFail", _SMVResultPassOrFail));
                RptViewer.LocalReport.DataSources.Add(new ReportDataSource("NextScheduleField", _NextScheduleField));
            }
            // The pass/fail, config-zero, process-effect and SMV result collections are bound
            // while still empty. They are filled further down, which works because the data source
            // keeps the collection reference and rendering happens at RefreshReport.
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("PassOrFailResults", _PassOrFailResults));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestInfo1", _TestInfoDataSet1));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestInfo2", _TestInfoDataSet2));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("DeviceIndentification", _DeviceIdentification));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestDefinition", _TestDefinition));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("SensorModel", _SensorIdentification));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("SensorCondition", _SensorConditions));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestCondition", _TestConditions));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("MVTestResults", _MVTestResults));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("FlowConfig", _FlowConfigurations));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("DensityConfig", _DensityConfigurations));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("VersionInformation", _VersionInformations));

            // The report's stored time, already adjusted by the time-zone helpers, is both the
            // printed date and the base for the next scheduled test.
            DateTime dateTime = _dbContext.Report.DateTime.Value;

            // The long date and time strings follow the current thread culture.
            string reportDate = dateTime.ToLongDateString();
            string reportTime = dateTime.ToLongTimeString();
            string mainHeader = string.Empty;
            string reportHeader2 = string.Empty;
            if (formatReport == "NewSmvReport" || IsMCSupported)
            {
                // The main header depends on the online flag derived above from the schedule
                // value.
                mainHeader = _DeviceInfo.IsOnlineSupported ? ResourceProvider.GetString("CoriolisSmartMeterVerification") : ResourceProvider.GetString("CoriolisMeterVerification");
                if (_dbContext.Report.BaselineCount.HasValue)
                {
                    // The baseline header is picked by whether the note contains the
                    // field-reference-point marker text.
                    if (TestInfo != null && TestInfo.Note != null && TestInfo.Note.Contains(ResourceProvider.GetString("FieldReferencePointMVNote")))
                    {
                        reportHeader2 = ResourceProvider.GetString("FieldReferencePointHeader");
                    }
                    else
                    {
                        reportHeader2 = ResourceProvider.GetString("FieldBaselineHeader");
                    }

                    // Only the MC layout appends the baseline header to the main header; the
                    // non-MC layouts pass it as Header2 below.
                    if (IsMCSupported)
                        mainHeader = mainHeader + " " + reportHeader2;
                }
                else
                {
                    reportHeader2 = ResourceProvider.GetString("StructualIntegrityMethod");
                }

            }
            else
            {
                mainHeader = _DeviceInfo.IsOnlineSupported ? ResourceProvider.GetString("SmartMeterVerification") : ResourceProvider.GetString("MeterVerification");
                if (_dbContext.Report.BaselineCount.HasValue)
                {
                    reportHeader2 = ResourceProvider.GetString("FieldBaselineHeader");
                }
                else
                {
                    reportHeader2 = ResourceProvider.GetString("StructualIntegrityMethod");
                }
            }


            /* Updated for basline header text */
            RptViewer.LocalReport.SetParameters(new ReportParameter("MainHeader", mainHeader));



            RptViewer.LocalReport.SetParameters(new ReportParameter("MvReportDate", reportDate));
            RptViewer.LocalReport.SetParameters(new ReportParameter("MvReportTime", reportTime));
            // MC reports get no Header2 parameter, and their header text is carried in MainHeader.
            if (!IsMCSupported)
            {
                RptViewer.LocalReport.SetParameters(new ReportParameter("Header2", reportHeader2));
            }

            // The Calibri font flag is turned off only for the zh-CHS language setting.
            string hasCalibriFont = ProLink.Core.ProLinkSettings.Language == "zh-CHS" ? "false" : "true";
            RptViewer.LocalReport.SetParameters(new ReportParameter("CalibriFont", hasCalibriFont));
            RptViewer.LocalReport.SetParameters(new ReportParameter("Note1", ResourceProvider.GetString("Convertmasstoair")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("FooterNote", ResourceProvider.GetString("FooterNote1")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("TransmitterIdentification", ResourceProvider.GetString("TransmitterIdentification")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("SensorIdentification", ResourceProvider.GetString("SensorIdentification")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("FlowConfiguration", ResourceProvider.GetString("FlowConfigurationScreen")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("DensityConfiguration", ResourceProvider.GetString("Density_Configuration")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("TestDefinition", ResourceProvider.GetString("TestDefinition")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("SensorOperatingConditions", ResourceProvider.GetString("SensorOperatingConditions")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("TestCondition", ResourceProvider.GetString("TestCondition")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("MeterVerificationTestResults", ResourceProvider.GetString("MeterVerificationTestResults")));

            // The customer signature line always appears on non-MC reports. On MC reports it
            // depends on the setting, as does the witness signature.
            if (ProLinkSettings.CustomerSignature && IsMCSupported)
            {
                RptViewer.LocalReport.SetParameters(new ReportParameter("CustomerSignature", ResourceProvider.GetString("CustomerSignature")));
            }
            else if (!IsMCSupported)
            {
                RptViewer.LocalReport.SetParameters(new ReportParameter("CustomerSignature", ResourceProvider.GetString("CustomerSignature")));
            }
            if (ProLinkSettings.WitnessSignature && IsMCSupported)
            {
                RptViewer.LocalReport.SetParameters(new ReportParameter("WitnessSignature", ResourceProvider.GetString("WitnessSignature")));

            }

            // These captions exist only for the MC template's signature, reference-point, result,
            // alert and customer sections.
            if (IsMCSupported)
            {
                RptViewer.LocalReport.SetParameters(new ReportParameter("TestedBySignature", ResourceProvider.GetString("TestedBySignature")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("FieldReferencePoint", ResourceProvider.GetString("FieldReferencePointInformation")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterSMVResult", ResourceProvider.GetString("ReportParameterSMVResult")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterAlertStatus", ResourceProvider.GetString("RptAlertStatus")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterAlertMsg", ResourceProvider.GetString("RptAlertMsg")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterCustomerIdentification", ResourceProvider.GetString("RptCustomerIdentification")));

            }


            // The old non-MC layout gets none of the pass/fail rows or schedule parameters in this
            // block. Its MV results table holds only the result and counter rows.
            if (formatReport == "NewSmvReport" || IsMCSupported)
            {

                // Non-MC reports list eight checks, including tube stiffness. MC reports drop
                // stiffness and move the config and zero audit into their own table.
                if (!IsMCSupported)
                {
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Tube_stiffness"), DataValue = TestStiffness() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Transmitter_electronics"), DataValue = TestTransmitter() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Sensor"), DataValue = TestSensor() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CriticalAlarms"), DataValue = TestCritical() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MaintenanceAlarms"), DataValue = TestMaintenance() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("OtherAlarms"), DataValue = TestOtherAlrms() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("ConfigurationChanged"), DataValue = ResourceProvider.GetString(configChangedAlarm) });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("ZeroChanged"), DataValue = ResourceProvider.GetString(zeroChangedAlarm) });
                }
                else
                {
                    // On MC reports with no stored MVState, this row's value is empty.
                    _SMVResultPassOrFail.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("ReportParameterSMVResult"), DataValue = MvActualTest });
                    // The check rows appear in this order in the MC pass/fail table.
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("SensorCircuits"), DataValue = TestSensor() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Transmitter_electronics"), DataValue = TestTransmitter() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("UserConfigCriticalAlarms"), DataValue = TestCritical() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MaintenanceAlarms"), DataValue = TestMaintenance() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("OtherAlarms"), DataValue = TestOtherAlrms() });
                    // The SD-card row appears for Gen5, Gen5 FRP and the ELTM00800 type, but never
                    // for ELTMA1600 Ethernet.
                    if (_Device.IsGen5Device || _Device.Identity.DeviceTypeCode == DeviceType.ModelGen5FRP || _Device.Identity.DeviceTypeCode == DeviceType.ModeEcoMassELTM00800)
                    {
                        if (_Device.Identity.DeviceTypeCode != DeviceType.ModelELTMA1600Ethernet) _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("SDCardStatus"), DataValue = TestSDCardStatus() });
                    }
                    if (_Device.IsGen5Device || _Device.IsFRPDevice)
                    {
                        _ProcessEffect.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Multiphase_Severity"), DataValue = TestMultiPhase() });
                        // The FRP legacy model gets the multiphase row but not the flow-range row,
                        // in line with HideFlowRangeTable in GetRecommendationAction.
                        if (_Device.Identity.DeviceTypeCode != DeviceType.ModelELTMA2500FRPLEGACY) _ProcessEffect.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MCFlowRange"), DataValue = TestFlowRange() });
                    }

                    _ConfigZeroChanges.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CalibrationCoefficientsAudit"), DataValue = ResourceProvider.GetString(configChangedAlarm) });
                    _ConfigZeroChanges.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("ZeroAudit"), DataValue = ResourceProvider.GetString(zeroChangedAlarm) });
                }

                // These defaults stay in place when the device is online but has no schedule
                // value: no label, hidden schedule and a white field.
                string actiondisplaytext = string.Empty;
                string isVisibleTransmitterNext = "White";
                string HideSchedule = "true";

                if (_DeviceInfo.IsOnlineSupported)
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("offlineOronline", "online"));
                    if (scheduleDateTime != null && scheduleDateTime != string.Empty)
                    {
                        // Example: 24 stored hours and a report time of 10:00 give a next
                        // scheduled test at 10:00 on the following day. A value of 0 or less shows
                        // the suggested-action label instead.
                        double scheduleDisplay = Convert.ToDouble(scheduleDateTime);
                        if (scheduleDisplay > 0)
                        {
                            DateTime scheduledTime = dateTime.AddHours(scheduleDisplay);
                            actiondisplaytext = ResourceProvider.GetString("NextScheduledTest");
                            // The scheduled time is formatted by DateTime.ToString in the current
                            // culture.
                            hoursLeft = scheduledTime.ToString();
                            isVisibleTransmitterNext = "Blue";
                            HideSchedule = "false";
                        }
                        else
                        {
                            actiondisplaytext = ResourceProvider.GetString("NextSuggestedAction");
                            isVisibleTransmitterNext = "White";
                            HideSchedule = "true";
                        }
                    }
                }
                else
                {
                    HideSchedule = "true";
                    RptViewer.LocalReport.SetParameters(new ReportParameter("offlineOronline", "offline"));
                    actiondisplaytext = ResourceProvider.GetString("NextSuggestedAction");
                    // Offline devices show the defaultScheduleText in place of a time.
                    hoursLeft = ResourceProvider.GetString("defaultScheduleText");
                    isVisibleTransmitterNext = "White";
                }
                if (IsMCSupported)
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterPassHeader", ResourceProvider.GetString("Pass")));
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterYesChanged", ResourceProvider.GetString("YesChanged")));
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterNoChanged", ResourceProvider.GetString("NoChange")));
                    // The MC template also gets the schedule as a one-row table, in addition to
                    // the ScheduleField parameter.
                    _NextScheduleField.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("NextScheduledTest"), DataValue = hoursLeft });
                }
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterPass", ResourceProvider.GetString("Pass")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterNotApplicable", ResourceProvider.GetString("NotApplicable_MultiMatrix")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterWarning", ResourceProvider.GetString("Warning")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFail", ResourceProvider.GetString("Fail")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterYes", ResourceProvider.GetString("Yes")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterNo", ResourceProvider.GetString("No")));

                if (IsMCSupported)
                {
                    string ParameterHidePrevResults = "false";
                    // Baseline runs hide the previous-results table.
                    if (_dbContext.Report.BaselineCount.HasValue)
                    {
                        ParameterHidePrevResults = "true";
                    }
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ParameterHidePrevResults", ParameterHidePrevResults));
                }

                // The template reads these visibility and colour settings as text.
                RptViewer.LocalReport.SetParameters(new ReportParameter("HideSchedule", HideSchedule));
                // offlinepara is set to "offline" whatever the online flag; offlineOronline above
                // carries the actual state.
                RptViewer.LocalReport.SetParameters(new ReportParameter("offlinepara", "offline"));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ScheduleField", hoursLeft));
                RptViewer.LocalReport.SetParameters(new ReportParameter("scheduleLbl", actiondisplaytext));
                RptViewer.LocalReport.SetParameters(new ReportParameter("fieldColor", isVisibleTransmitterNext));
                RptViewer.LocalReport.SetParameters(new ReportParameter("MVStatus", ResourceProvider.GetString(MvActualTest)));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ParameterPass", ResourceProvider.GetString("Pass")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("RptPrmtrMeterInfo", ResourceProvider.GetString("MeterInformation")));
                if (IsMCSupported)
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("NoteMsg", ResourceProvider.GetString("MCNotemsg")));
                }
                else
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("NoteMsg", ResourceProvider.GetString("Notemsg")));
                }
                if (IsMCSupported)
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("PreviousResultStringParameter", ResourceProvider.GetString("PreviousResult")));
                    RptViewer.LocalReport.SetParameters(new ReportParameter("TestResults", ResourceProvider.GetString("AlertsChanges")));
                }
                else
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("FailMsg", ResourceProvider.GetString("FailMsg")));
                    RptViewer.LocalReport.SetParameters(new ReportParameter("TestResults", ResourceProvider.GetString("KDVNotes3Title")));
                }

                RptViewer.LocalReport.SetParameters(new ReportParameter("TestCon", ResourceProvider.GetString("TestConditionReport")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("statusLbl", ResourceProvider.GetString("Status")));
                if (IsMCSupported)
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("MVlbl", ResourceProvider.GetString("CurrentAlerts")));
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterConfigZeroChanges", ResourceProvider.GetString("ReportConfigZeroChanges")));
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterProcessEffect", ResourceProvider.GetString("MCProcessStatus")));
                }
                else
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("MVlbl", ResourceProvider.GetString("MeterVerification")));
                }
                RptViewer.LocalReport.SetParameters(new ReportParameter("VersionInfo", ResourceProvider.GetString("Versioninformation")));
            }

            staticLabel = string.Empty;
            // MC reports get the recommendation texts and table-visibility flags. Non-MC reports
            // get the notes as one text parameter.
            if (IsMCSupported)
            {
                GetRecommendationAction();
            }
            else
            {
                staticLabel = GetNoteText();
                RptViewer.LocalReport.SetParameters(new ReportParameter("MVUserNote", staticLabel));
            }
            // If Image is null then set the Image Path as it is(pre 6.2 version)
            string applicationPath = ProLink.Core.Util.ProLinkPath.ApplicationPath;
            string imgPath = null;
            // The image name must match the file UpdateTrendGraph wrote: MVReportChart.png for the
            // stiffness graph, CI.png for confidence intervals. An MC device with neither setting
            // enabled passes a null path.
            if (ProLinkSettings.TubeStiffnessGraph && IsMCSupported)
            {
                imgPath = string.IsNullOrEmpty(image) ? @"file://" + applicationPath + @"\MVChart.png" : @"file://" + applicationPath + @"\MVReportChart.png";
            }
            else if (IsMCSupported && ProLinkSettings.TubeStiffnessConfidenceIntervals)
            {
                imgPath = @"file://" + ProLink.Core.Util.ProLinkPath.ApplicationPath + @"\CI.png";
            }
            else if (!IsMCSupported)
            {
                imgPath = string.IsNullOrEmpty(image) ? @"file://" + applicationPath + @"\MVChart.png" : @"file://" + applicationPath + @"\MVReportChart.png";
            }
            RptViewer.LocalReport.SetParameters(new ReportParameter("ImgPath", imgPath));
            // RefreshReport renders with the data sources and parameters set above.
            RptViewer.RefreshReport();
            // SetOnlineSupported runs after the report is built, so the online flag returns to the
            // device-based value for later callers such as the graph.
            _DeviceInfo.SetOnlineSupported(_Device.Identity.DeviceTypeCode, (decimal)_Device.Identity.SoftwareRevision);
        }

        /// <summary>
        /// Builds the run's export folder path from the current report's run number and creates the
        /// folder when missing. Unlike GetReportSavedPath, it reads _dbContext.Report and adds no
        /// simulation suffix.
        /// </summary>
        public string GetFilePath()
        {
            string reportPath = ProLink.Core.Util.ProLinkPath.ApplicationPath + "\\MeterVerification\\";
            // Example folder: tag "FT-1 ", serial "123", run 7 gives
            // "...\MeterVerification\FT-1-123-7". The tag is trimmed, and characters invalid in
            // file names are removed.
            string csvFile = _Device.Identity.DeviceTag.Trim() + "-" + _DeviceInfo.SensorSerialNumber + "-" + _dbContext.Report.RunNumber;
            string sanitisedFileName = RemoveInvalidFileNameChars(csvFile);
            reportPath += sanitisedFileName.Trim();
            if (!Directory.Exists(reportPath))
                Directory.CreateDirectory(reportPath);
            return reportPath;
        }
        private string RemoveInvalidFileNameChars(string fileName)
        {
            // Only the nine characters < > : " / \ | ? * are stripped; control characters and
            // other characters that Windows rejects stay in the name.
            Regex reg = new Regex(string.Format("[{0}]", Regex.Escape("<>:\"/\\|?*")));
            // Example: "A/B:1" becomes "AB1".
            return reg.Replace(fileName, string.Empty);
        }

        /// <summary>
        /// Adds one row from a value already read, labelled with the localized itemName. It also
        /// copies the row into the ReportData pair named after itemName when such a pair exists.
        /// </summary>
        internal void SetReportDatasourceFromValue(string value, string itemName, string staticUnit, ref ObservableCollection<DataDictionary> collection)
        {
            try
            {
                // A null or empty value adds no row.
                if (string.IsNullOrEmpty(value)) return;
                string Key = ResourceProvider.GetString(itemName);
                // The unit is joined with a space. Example: value 4 and unit text U give "4 U",
                // and with no unit the result is "4 " with a trailing space.
                collection.Add(new DataDictionary() { DataKey = Key, DataValue = value + " " + staticUnit });
                // The ReportData property is found by naming convention, itemName + "Key" and
                // itemName + "Value". When no such property exists, the value goes only to the
                // report table and not to the CSV template data.
                PropertyInfo Report_FieldKey = this._ReportDatas.GetType().GetProperty(itemName + "Key");
                PropertyInfo Report_FieldValue = this._ReportDatas.GetType().GetProperty(itemName + "Value");
                if (Report_FieldKey != null && Report_FieldValue != null)
                {
                    Report_FieldKey.SetValue(_ReportDatas, Key, null);
                    Report_FieldValue.SetValue(_ReportDatas, value + " " + staticUnit, null);
                }
            }
            catch (Exception exception)
            {
                log.Error("Exception Captured", exception);
            }
        }

        /// <summary>
        /// Reads itemName from the current run, resolves its unit, and adds one row to collection
        /// while copying it into ReportData by property name. An empty label falls back to the item
        /// definition's label, then to the item name.
        /// </summary>
        internal void SetReportDatasource(string itemName, string label, string staticUnit, ref ObservableCollection<DataDictionary> collection)
        {
            try
            {
                string _Value = GetData(itemName);
                string _Unit = staticUnit;
                string _DataKey = "";
                string _Label = label;
                string _Units = string.Empty;

                // Item definition from the device configuration. Only its Label is used, as the
                // fallback row label.
                NDDADataItemDefinition item = _Device.NDDADeviceConfiguration.GetDataItemTag(itemName);
                // Items with no unit definition skip the unit lookup and keep staticUnit.
                NDDADataItemDefinition unitDefinition = _Device.NDDADeviceConfiguration.GetUnitDefinitionForItem(itemName);

                if (unitDefinition != null)
                {
                    // For simulated or live history, the unit code is read from the device.
                    // Otherwise it comes from the unit stored with the run.
                    if (meterHistory != null)
                    {
                        _Units = _Device.ReadValue<string>(unitDefinition.Name);
                    }
                    // The stored unit is looked up even on history pages, but there only the live
                    // unit code is parsed.
                    MVData unit = _dbContext.GetMVData(mVDatas, unitDefinition.Name);
                    if ((unit != null && unit.Value != null) || meterHistory != null)
                    {
                        ushort unitCode;
                        if (unit != null && unit.Value != null && meterHistory == null)
                            ushort.TryParse(unit.Value, out unitCode);
                        else
                            ushort.TryParse(_Units, out unitCode);

                        // Virtual Unit Code, use special units strings instead
                        if (unitCode == (ushort)253)
                        {
                            switch (itemName)
                            {
                                case "MassFlowRate":
                                    _Unit = GetData("SpecialMassFlowUnit_Str8");
                                    break;
                                case "VolumeFlowRate":
                                    _Unit = GetData("SpecialVolumeFlowUnit_Str8");
                                    break;
                                case "GSVRefVolumeFlowRate":
                                    _Unit = GetData("SpecialGSVFlowUnit_Str8");
                                    break;
                                default:
                                    break;
                            }
                        }

                        // A unit passed in by the caller, such as the seconds or microsecond text,
                        // is kept; only an empty unit is filled from the unit code.
                        if (string.IsNullOrEmpty(_Unit))
                        {
                            _Unit = _Device.NDDADeviceConfiguration.GetUnitText(itemName, (int)unitCode);
                        }
                    }
                }

                // Items with no value add no row, even when a unit was found.
                if (string.IsNullOrWhiteSpace(_Value)) return;
                _DataKey = _Value;
                if (string.IsNullOrEmpty(_Label))
                {
                    _Label = item != null && !string.IsNullOrEmpty(item.Label) ? item.Label : itemName;
                }

                // The gas reference flow is written into the VolumeFlowRate properties of
                // ReportData, so on devices with both features it takes the place of the volume
                // flow entry in the CSV data.
                if (itemName == "GSVRefVolumeFlowRate")
                {
                    // Both the row label and the unit go through GetString before display.
                    collection.Add(new DataDictionary() { DataKey = ResourceProvider.GetString(itemName), DataValue = _DataKey + " " + ResourceProvider.GetString(_Unit) });
                    PropertyInfo Report_FieldKey = this._ReportDatas.GetType().GetProperty("VolumeFlowRateKey");
                    PropertyInfo Report_FieldValue = this._ReportDatas.GetType().GetProperty("VolumeFlowRateValue");
                    Report_FieldKey.SetValue(_ReportDatas, ResourceProvider.GetString(itemName), null);
                    Report_FieldValue.SetValue(_ReportDatas, _DataKey + " " + ResourceProvider.GetString(_Unit), null);
                }
                else
                {
                    collection.Add(new DataDictionary() { DataKey = ResourceProvider.GetString(_Label), DataValue = _DataKey + " " + ResourceProvider.GetString(_Unit) });
                    // If ReportData has no property named after the label, GetProperty returns
                    // null and SetValue throws. The row is already in the collection by then, and
                    // the exception is logged.
                    PropertyInfo Report_FieldKey = this._ReportDatas.GetType().GetProperty(_Label + "Key");
                    PropertyInfo Report_FieldValue = this._ReportDatas.GetType().GetProperty(_Label + "Value");
                    Report_FieldKey.SetValue(_ReportDatas, ResourceProvider.GetString(_Label), null);
                    Report_FieldValue.SetValue(_ReportDatas, _DataKey + " " + ResourceProvider.GetString(_Unit), null);
                }
            }
            catch (Exception exception)
            {
                log.Error("Exception Captured", exception);
            }
        }

        /// <summary>
        /// Builds the notes text for the non-MC templates. Online devices in the new format get the
        /// unnumbered "new" paragraphs, other online reports get a numbered NOTES block, and
        /// offline devices get the Offline variants.
        /// </summary>
        private string GetNoteText()
        {
            StringBuilder sb = new StringBuilder();
            if (_DeviceInfo.IsOnlineSupported)
            {
                if (formatReport == "NewSmvReport")
                {
                    sb.AppendLine(ResourceProvider.GetString("Notes1Titlenew"));
                    sb.AppendLine("");
                    sb.AppendLine(ResourceProvider.GetString("Notes1Para1"));
                    sb.AppendLine(ResourceProvider.GetString("Notes1Para2"));
                    sb.AppendLine("");
                    sb.AppendLine(ResourceProvider.GetString("Notes2Titlenew"));
                    sb.AppendLine("");
                    sb.AppendLine(ResourceProvider.GetString("Notes2Para1new"));
                    sb.AppendLine(ResourceProvider.GetString("Notes2Para2new"));
                    sb.AppendLine(ResourceProvider.GetString("Notes2Para3new"));
                    sb.AppendLine(ResourceProvider.GetString("Notes2Para4new"));
                    sb.AppendLine("");
                    sb.AppendLine(ResourceProvider.GetString("Notes3Titlenew"));
                    sb.AppendLine("");
                    sb.AppendLine(ResourceProvider.GetString("Notes3Para1new"));
                    sb.AppendLine(ResourceProvider.GetString("Notes3Para2new"));
                    sb.AppendLine(ResourceProvider.GetString("Notes3Para3new"));
                    return sb.ToString();
                }

                // Each paragraph carries an extra "\n" on top of AppendLine's own line break, so a
                // blank line follows it.
                sb.AppendLine("NOTES");
                sb.AppendLine("");
                sb.AppendLine("1." + ResourceProvider.GetString("Notes1Title"));
                sb.AppendLine("");

                sb.AppendLine(ResourceProvider.GetString("Notes1Para1") + "\n");

                sb.AppendLine(ResourceProvider.GetString("Notes1Para2") + "\n");
                sb.AppendLine("");
                sb.AppendLine("2." + ResourceProvider.GetString("Notes2Title"));
                sb.AppendLine("");

                sb.AppendLine(ResourceProvider.GetString("Notes2Para1") + "\n");
                sb.AppendLine(ResourceProvider.GetString("Notes2Para2") + "\n");
                sb.AppendLine(ResourceProvider.GetString("Notes2Para3") + "\n");

                sb.AppendLine(ResourceProvider.GetString("Notes2Para4") + "\n");
                sb.AppendLine("");
                sb.AppendLine("3." + ResourceProvider.GetString("Notes3Title"));
                sb.AppendLine("");

                sb.AppendLine(ResourceProvider.GetString("Notes3Para1") + "\n");
                sb.AppendLine(ResourceProvider.GetString("Notes3Para2") + "\n");

                return sb.ToString();
            }
            else
            {
                // The offline block shares its titles, Notes1Para1 and Notes2Para3 with the online
                // block; its other paragraphs use the Offline resources.
                sb.AppendLine("NOTES");
                sb.AppendLine("");

                sb.AppendLine("1." + ResourceProvider.GetString("Notes1Title"));
                sb.AppendLine("");
                sb.AppendLine(ResourceProvider.GetString("Notes1Para1") + "\n");

                sb.AppendLine(ResourceProvider.GetString("Notes1Para2Offline") + "\n");
                sb.AppendLine("");
                sb.AppendLine("2." + ResourceProvider.GetString("Notes2Title"));
                sb.AppendLine("");
                sb.AppendLine(ResourceProvider.GetString("Notes2Para1Offline") + "\n");

                sb.AppendLine(ResourceProvider.GetString("Notes2Para2Offline") + "\n");
                sb.AppendLine(ResourceProvider.GetString("Notes2Para3") + "\n");

                sb.AppendLine(ResourceProvider.GetString("Notes2Para4Offline") + "\n");
                sb.AppendLine("");
                sb.AppendLine("3." + ResourceProvider.GetString("Notes3Title"));
                sb.AppendLine("");

                sb.AppendLine(ResourceProvider.GetString("Notes3Para1Offline") + "\n");
                sb.AppendLine(ResourceProvider.GetString("Notes3Para2Offline") + "\n");

                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns one item of the current run as display text. The value is converted to the
        /// item's native type and passed through the item's formatter, or it is returned raw when
        /// the device has no definition for the item.
        /// </summary>
        internal string GetData(string ItemName)
        {
            string DeviceValue = String.Empty;
            // When meter history is attached, a live device value comes first and stored run data
            // is used only if the device returns nothing.
            if (meterHistory != null)
            {
                DeviceValue = _Device.ReadValue<string>(ItemName);
            }
            MVData data = _dbContext.GetMVData(mVDatas, ItemName);

            // Returns "" when neither a stored nor a live value exists. The callers treat "" as
            // "not present".
            if (data != null || !string.IsNullOrEmpty(DeviceValue))
            {
                // The definition comes from the connected device, so a stored value is formatted
                // with the current device's formatter even for an older run.
                DataItemDefinition itemDefinition = _Device.GetDataItemDefinition(ItemName);
                if (itemDefinition != null)
                {
                    object numericValue;
                    if (!string.IsNullOrEmpty(DeviceValue))
                        LanguageNeutralConvertor.ConvertValueToNativeType(itemDefinition.DataType, DeviceValue, out numericValue);
                    else
                        LanguageNeutralConvertor.ConvertValueToNativeType(itemDefinition.DataType, data.Value, out numericValue);
                    
                    ElementDefinition element = itemDefinition;
                    IValueFormatter formatter = _Device.GetFormatter(element.Formatter);
                    if (formatter != null)
                    {
                        // The empty format string asks the formatter for its default format.
                        string formatValue = formatter.Format(numericValue, "");
                        // On FRP and FRP legacy devices, stiffness factors are always shown with
                        // five decimals, for example 1.2 → "1.20000".
                        if (ItemName == "SMVLPOMeterFactorAsFound" || ItemName == "SMVRPOMeterFactorAsFound"
                            || ItemName == "SMVLPOMeterFactor" || ItemName == "SMVRPOMeterFactor"
                            || ItemName == "DB_FRF_LPO_WATER_STIFF" || ItemName == "DB_FRF_RPO_WATER_STIFF")
                        {
                            if(_Device.IsFRPDevice || _Device.IsFRPLegacyDevice)
                            formatValue = formatter.Format(numericValue, "0.00000");
                        }

                        // Both upper- and lower-case X are removed from the core-processor
                        // revision text.
                        if (ItemName == "Model700SoftwareRevision")
                        {
                            if (formatValue.Contains("X"))
                            {
                                formatValue = formatValue.Replace("X", String.Empty);
                            }
                            if (formatValue.Contains("x"))
                            {
                                formatValue = formatValue.Replace("x", String.Empty);
                            }
                        }

                        // When the definition has no formatter, nothing is returned inside this
                        // block and the method falls through to "".
                        return formatValue;
                    }
                }
                else
                {
                    // Items with no definition are returned raw, formatted with en-US culture.
                    if (data != null)
                        return Convert.ToString(data.Value, Info);
                    else
                        return Convert.ToString(DeviceValue, Info);
                }
            }
            return "";
        }

        /// <summary>
        /// Renders the current report as PDF and writes it as Report.PDF in the given folder.
        /// Errors are logged, and no file is written in that case.
        /// </summary>
        public void SaveReportToPDF(string filePath)
        {
            try
            {
                // The culture from before rendering is logged and kept as the fallback for
                // restoring.
                CultureInfo currentCulture = CultureInfo.CurrentCulture;
                log.Info(string.Format("MVReportPage:: SaveReportToPDF : Before Print :: CultureInfo : {0}", currentCulture.Name));
                filePath += @"\Report.PDF";
                Warning[] warnings;
                string[] streamIds;
                string mimeType, encoding, extension;
                // Rendering happens before the path is checked. The path is never empty here
                // because "\Report.PDF" was just appended.
                byte[] bytes = RptViewer.LocalReport.Render("PDF", null, out mimeType, out encoding, out extension, out streamIds, out warnings);
                if (!string.IsNullOrEmpty(filePath))
                {
                    // FileMode.Create overwrites an existing Report.PDF.
                    FileStream fs = new FileStream(filePath, FileMode.Create);
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Dispose();
                    fs.Close();
                }
                // The thread culture is set after rendering, to the page's culture or else the
                // culture from before the render, so later number formatting on this thread is not
                // left in the renderer's culture.
                Thread.CurrentThread.CurrentCulture = _CurrentCultureInfo != null ? _CurrentCultureInfo : currentCulture;
                CultureInfo _currentCulture = CultureInfo.CurrentCulture;
                log.Info(string.Format("MVReportPage:: SaveReportToPDF : After Print :: CultureInfo : {0}", _currentCulture.Name));
            }
            catch (Exception ex)
            {
                log.Error("MVReportPage.xaml.cs :: MVReportPage : SaveReportToPDF() " + ex.ToString());
            }
        }

        /// <summary>
        /// Writes the export file into the given folder. Errors are logged. For MC reports any old
        /// Report.xls is deleted before rendering, so a failed render leaves no file.
        /// </summary>
        public void ExportCSV(string filePath)
        {
            try
            {
                // MC reports export the rendered report as Excel (Report.xls), with any old file
                // deleted first. Other reports fill a StringTemplate text template with
                // _ReportDatas and write UTF-16 CSV.
                if (IsMCSupported)
                {
                    CultureInfo currentCulture = CultureInfo.CurrentCulture;
                    filePath += @"\Report.xls";
                    FileInfo fi = new FileInfo(filePath);
                    if (fi.Exists)
                    {
                        fi.Delete();
                    }
                    Warning[] warnings;
                    string[] streamids;
                    string mimetype, encoding, extension;

                    // "Excel" selects the viewer's Excel rendering format; the bytes are written
                    // unchanged.
                    byte[] bytes = this.RptViewer.LocalReport.Render("Excel", null,
                                            out mimetype, out encoding, out extension,
                                            out streamids, out warnings);
                    FileStream stream = File.Create(filePath);
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Close();
                }
                else
                {
                    filePath += @"\Report.csv";
                    // The CSV file is created, or emptied if it exists, before the template is
                    // read.
                    StreamWriter writer = new StreamWriter(filePath, false, Encoding.Unicode);
                    StreamReader reader = null;
                    if (formatReport == "NewSmvReport")
                    {
                        // The template files are read from the Repositories folder, one per non-MC
                        // layout.
                        reader = new StreamReader(ProLinkPath.GetAbsoultePath(@"Repositories\NewMVReportTemplate.txt"));
                    }
                    else
                    {
                        reader = new StreamReader(ProLinkPath.GetAbsoultePath(@"Repositories\MVReportTemplate.txt"));
                    }
                    StringTemplate template = new StringTemplate(reader.ReadToEnd());
                    // The template reads the ReportData properties filled by the loaders and the
                    // reflection helpers. A property left unset renders empty.
                    template.SetAttribute("ReportData", _ReportDatas);
                    string s = template.ToString();
                    writer.Write(s);
                    writer.Dispose();
                    writer.Close();
                }
            }
            catch (Exception exc)
            {
                log.Error("Exception Captured", exc);
            }
        }

        #endregion

        #region Pop up report

        /// <summary>
        /// Only writes a log line; CloseWizard calls it after an export error.
        /// </summary>
        public void Close()
        {
            log.Info("MVReportPage.xaml.cs:: MVReportPage : Close()");
        }

        /// <summary>
        /// Opens the popup that holds the previous-reports grid.
        /// </summary>
        private void btnViewPreviousReport_Click(object sender, RoutedEventArgs e)
        {
            ViewReportPopUP.IsOpen = true;
        }

        /// <summary>
        /// Focus moving into the report host closes that popup.
        /// </summary>
        private void reportHost_GotFocus(object sender, RoutedEventArgs e)
        {
            ViewReportPopUP.IsOpen = false;
        }

        #endregion

        #region ConfidenceInterval
        /// <summary>
        /// Draws the trend graph for the given reports and saves it as a PNG in the application
        /// folder. MC devices with confidence intervals enabled get CI.png from a
        /// confidence-interval window; all other cases get MVReportChart.png from the stiffness
        /// chart.
        /// </summary>
        private void UpdateTrendGraph(List<MVReport> reportCollection)
        {
            try
            {
                if (IsMCSupported && ProLinkSettings.TubeStiffnessConfidenceIntervals)
                {
                    ConfidenceIntervalGraph ConfidenceIntervalGraph = new ConfidenceIntervalGraph(_dbContext, _Device);
                    ConfidenceIntervalGraph.RefreshGraph(reportCollection);
                    // The window must be shown (invisible, at opacity 0) so the chart is laid out
                    // and gets a non-zero ActualWidth/ActualHeight before it is captured.
                    SetWindowParams(ConfidenceIntervalGraph);
                    // Only the window's chart area, not the whole window, is captured into CI.png.
                    SaveUsingEncoder(ProLink.Core.Util.ProLinkPath.ApplicationPath + @"\CI.png", ConfidenceIntervalGraph.SciChartArea, new PngBitmapEncoder());
                    // The window is closed right after capture.
                    ConfidenceIntervalGraph.Close();
                }
                else
                {
                    mvGraph = new Pego();
                    mvGraph.Height = 330;
                    mvGraph.Width = 550;
                    // MVGraphSetting fills the chart from the report list and supplies the header
                    // texts used below.
                    _GraphSettings = new MVGraphSetting(_DeviceInfo, mvGraph, _dbContext, ResourceProvider, _Device, IsMCSupported);
                    // Online devices and offline devices get different graph layouts from
                    // MVGraphSetting, over the same report list.
                    if (_DeviceInfo.IsOnlineSupported)
                    {
                        _GraphSettings.OnlineSupport(reportCollection);
                    }
                    else
                    {
                        _GraphSettings.OfflineDevice(reportCollection);
                    }

                    // The stiffness window takes its header texts from the graph settings before
                    // it is shown and captured.
                    StiffnessIntervalGraph stiffnessDiag = new StiffnessIntervalGraph(ResourceProvider, _Device);
                    stiffnessDiag.UpdateGraph();

                    stiffnessDiag.Header1.Text = _GraphSettings.Header;
                    stiffnessDiag.SubHeader1.Text = _GraphSettings.SubHeader1;
                    stiffnessDiag.SubHeader2.Text = _GraphSettings.SubHeader2;
                    SetWindowParams(stiffnessDiag);
                    // This overwrites the single shared MVReportChart.png in the application
                    // folder on every load. The report reads it back through ImgPath.
                    SaveUsingEncoder(ProLink.Core.Util.ProLinkPath.ApplicationPath + @"\MVReportChart.png", stiffnessDiag.PegoChartArea, new PngBitmapEncoder());
                    stiffnessDiag.Close();
                    // The chart control is disposed once its image is saved, and the next call
                    // creates a new one.
                    mvGraph.Dispose();
                }
            }
            catch (Exception exc)
            {
                log.Error("Meter Verification Test result page UpdateView fuction error", exc);
            }
        }

        /// <summary>
        /// Sizes a window and shows it invisibly so that its content is laid out for capture. A
        /// failure to show it is logged and the caller carries on.
        /// </summary>
        public void SetWindowParams(Window wnd)
        {
            // Every captured graph window gets this 665 by 520 size.
            wnd.Width = 665;
            wnd.Height = 520;
            wnd.ShowInTaskbar = false;
            wnd.WindowStyle = WindowStyle.None;
            // WPF allows AllowsTransparency only with WindowStyle.None and only before the window
            // is first shown, so these are set before Show.
            wnd.AllowsTransparency = true;
            wnd.Opacity = 0;
            try
            {
                wnd.Show();
            }
            catch (Exception exc)
            {
                log.Error("Exception Occured while generating a Pego Chart report for Old SMV Graph", exc);
            }
        }

        /// <summary>
        /// Renders a laid-out element to a 96-DPI bitmap of its actual size and saves it through
        /// the given encoder.
        /// </summary>
        private static void SaveUsingEncoder(string fileName, FrameworkElement UIElement, BitmapEncoder encoder)
        {
            // The capture uses the laid-out size. A zero width or height would make
            // RenderTargetBitmap throw, and UpdateTrendGraph logs that.
            int height = (int)UIElement.ActualHeight;
            int width = (int)UIElement.ActualWidth;
            // Measure and Arrange at the current size place the element at the origin before it is
            // rendered.
            UIElement.Measure(new Size(width, height));
            UIElement.Arrange(new Rect(0, 0, width, height));
            // At 96 DPI, bitmap pixels equal WPF device-independent units.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(UIElement);
            SaveUsingBitmapTargetRenderer(fileName, bitmap, encoder);
        }
        /// <summary>
        /// Wraps the bitmap in one frame and writes it to the file, replacing any file already
        /// there. Each caller passes a new encoder, since every call adds a frame.
        /// </summary>
        private static void SaveUsingBitmapTargetRenderer(string fileName, RenderTargetBitmap renderTargetBitmap, BitmapEncoder bitmapEncoder)
        {
            BitmapFrame frame = BitmapFrame.Create(renderTargetBitmap);
            bitmapEncoder.Frames.Add(frame);
            using (System.IO.FileStream stream = System.IO.File.Create(fileName))
            {
                bitmapEncoder.Save(stream);
            }
        }
        #endregion
        private void GrdPreviousReports_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // DragDelta comes from a Thumb; its templated parent is a column header only for
            // header grips.
            GridViewColumnHeader header = (e.OriginalSource as Thumb).TemplatedParent as GridViewColumnHeader;
            if (header != null)
            {
                // Column width is held between 120 and 180 while the header is dragged. The
                // handler is registered with handledEventsToo, so it runs even after the thumb
                // marks the drag as handled.
                if (header.Column.ActualWidth < 120)
                    header.Column.Width = 120;

                if (header.Column.ActualWidth > 180)
                    header.Column.Width = 180;
            }
        }



        /// <summary>
        /// Hands the export to a fresh test-result page while the buttons are disabled, then
        /// restores them with the saved-folder message.
        /// </summary>
        private void btnExportToCSV_Click(object sender, RoutedEventArgs e)
        {
            MVTestResult page = new MVTestResult(_container, _Device, _DeviceInfo, false);
            SetPageButtonsState(false, string.Empty, string.Empty, "ExportToCSVProgressMessage");
            // The export is handed to a new MVTestResult page, and the button state and message
            // are restored once it returns.
            page.btnExportToCSV_Click(sender, e);
            // reportPageMessage is the text DisplayFilePath built for the current run.
            SetPageButtonsState(true, reportPageMessage, "ClickFilePath", string.Empty);
        }

        /// <summary>
        /// Opens the report viewer's print dialog for the report shown.
        /// </summary>
        private void BtnSavePrint_Click(object sender, RoutedEventArgs e)
        {
            RptViewer.PrintDialog();
        }

        /// <summary>
        /// Shows a button's caption as its tooltip when the pointer enters it.
        /// </summary>
        private void BtnReportPage_MouseEnter(object sender, MouseEventArgs e)
        {
            Button tempButton = sender as Button;
            // This relies on the naming convention that each button's caption TextBlock is named
            // after the button with "1" appended. The caption text becomes the tooltip, so text
            // trimmed with an ellipsis can still be read in full.
            string tempbtnName = tempButton.Name + "1";
            var inkNav = this.FindName(tempbtnName) as TextBlock;            
            tempButton.ToolTip = inkNav.Text;
        }

        #region Simulation 
        /// <summary>
        /// Builds the report for a simulated run. It follows the steps of
        /// LoadMeterVerificationReport, but reads test info and identity directly from the device,
        /// uses the current time as the report date, takes the run counter from the start page and
        /// reports the MV result as Pass.
        /// </summary>
        private void LoadSimulatedMeterVerificationReport(string image)
        {          
            RptViewer.Reset();
            RptViewer.LocalReport.DataSources.Clear();
            // Simulation shows the current time as the report date, and the run counter comes from
            // the start page, not the database.
            this.Unloaded += new RoutedEventHandler(MVReportPage_Unloaded);
            formatReport = ProLinkSettings.ProlinkSmvReportFormat;
            string MeterVeriCounter = string.Empty;
            string MvActualTest = string.Empty;
            string hoursLeft = string.Empty;
            RptViewer.PageCountMode = Microsoft.Reporting.WinForms.PageCountMode.Actual;
            _DeviceInfo.VerifyChangesInRunNumber();

            // On history pages GetData prefers the live device value, so the schedule hours come
            // from the device here.
            string scheduleDateTime = Convert.ToString(GetData("FCFVTimer_TimeUntilNextRunHours"), Info);
            _ReportDatas = new ReportData();
            _TestInfoDataSet1 = new ObservableCollection<DataDictionary>();
            _TestInfoDataSet2 = new ObservableCollection<DataDictionary>();
            _TestDefinition = new ObservableCollection<DataDictionary>();
            _PassOrFailResults = new ObservableCollection<DataDictionary>();
            _VersionInformations = new ObservableCollection<DataDictionary>();
            _MeterHistory = new ObservableCollection<HistoryStatusTable>();
            _FlowRange = new ObservableCollection<DataDictionary>();
            _ConfigZeroChanges = new ObservableCollection<DataDictionary>();
            _ProcessEffect = new ObservableCollection<DataDictionary>();
            _SMVResultPassOrFail = new ObservableCollection<DataDictionary>();
            _NextScheduleField = new ObservableCollection<DataDictionary>();

            // Previous results come from the simulation model under the "MeterStatus" key; the
            // stored-run history model is not used here.
            if (IsMCSupported)
            {
                if (SimulationHistoryModel != null)
                    _MeterHistory = SimulationHistoryModel.RetrievePreviousMVData("MeterStatus", 10);
            }
            // Simulated test info is read directly from the device, not from a stored run.
            _TestInfoDataSet1.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Owner"), DataValue = _Device.ReadValue<string>("InstrumentOwner") });
            _TestInfoDataSet1.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Company"), DataValue = _Device.ReadValue<string>("Company") });

            _TestDefinition.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TestName"), DataValue = _Device.ReadValue<string>("TestName") });
            _TestDefinition.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Note"), DataValue = _Device.ReadValue<string>("Note") });

            _ReportDatas.OwnerKey = ResourceProvider.GetString("Owner");
            _ReportDatas.OwnerValue = _Device.ReadValue<string>("InstrumentOwner");
            _ReportDatas.CompanyKey = ResourceProvider.GetString("Company");
            _ReportDatas.CompanyValue = _Device.ReadValue<string>("Company");

            _ReportDatas.ContactKey = ResourceProvider.GetString("MeterVerification_ContactName");
            _ReportDatas.ContactValue = _Device.ReadValue<string>("ContactName");
            _ReportDatas.TelephoneKey = ResourceProvider.GetString("MeterVerification_Telephone");
            _ReportDatas.TelephoneValue = _Device.ReadValue<string>("Telephone");

            _ReportDatas.TestNameKey = ResourceProvider.GetString("TestName");
            _ReportDatas.TestNameValue = _Device.ReadValue<string>("TestName");
            _ReportDatas.NoteKey = ResourceProvider.GetString("Note");
            _ReportDatas.NoteValue = _Device.ReadValue<string>("Note");

            _ReportDatas.LocationKey = ResourceProvider.GetString("location");
            _ReportDatas.LocationValue = _Device.ReadValue<string>("Location");
            _ReportDatas.AppServiceKey = ResourceProvider.GetString("application_service");
            _ReportDatas.AppServiceValue = _Device.ReadValue<string>("Application_service");


            _TestInfoDataSet2.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MeterVerification_ContactName"), DataValue = _Device.ReadValue<string>("ContactName") });
            _TestInfoDataSet2.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MeterVerification_Telephone"), DataValue = _Device.ReadValue<string>("Telephone") });

            if (formatReport == "NewSmvReport" || IsMCSupported)
            {
                _TestInfoDataSet1.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("location"), DataValue = _Device.ReadValue<string>("Location") });
                _TestInfoDataSet2.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("application_service"), DataValue = _Device.ReadValue<string>("Application_Service") });
                _TestInfoDataSet1.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Note"), DataValue = _Device.ReadValue<string>("Note") });
            }

            _DeviceIdentification = new ObservableCollection<DataDictionary>();
            _SensorIdentification = new ObservableCollection<DataDictionary>();
            string _Model = string.Empty;
            // The listed type codes get their model text from a resource; any other type shows the
            // trimmed device name.
            switch (_Device.Identity.DeviceTypeCode)
            {
                case DeviceType.Model5700IS:
                    _Model += ResourceProvider.GetString("Gen5Meter");
                    break;
                case DeviceType.Model5700Ethernet:
                    _Model += ResourceProvider.GetString("5700Ethernet");
                    break;
                case DeviceType.Model5700Fieldbus:
                    _Model += ResourceProvider.GetString("5700Fieldbus");
                    break;
                case DeviceType.ModelGen5FIP:
                    _Model += ResourceProvider.GetString("5700IS");
                    break;
                case DeviceType.Model5700Profibus:
                    _Model += ResourceProvider.GetString("5700Profibus");
                    break;
                case DeviceType.ModelELTMA1600Ethernet:
                    _Model += ResourceProvider.GetString("1600Ethernet");
                    break;
                case DeviceType.ModelGen5FRP:
                    _Model += ResourceProvider.GetString("4700Device");
                    break;
                case DeviceType.ModeEcoMassELTM00800:
                    _Model += ResourceProvider.GetString("1600CDevice");
                    break;
                default:
                    _Model += _Device.DeviceName.Trim();
                    break;

            }
            // The two fieldbus types and the two Ethernet types show FieldbusTag as the
            // transmitter tag, and the others show Tag_Str8.
            if (_Device.Identity.DeviceTypeCode == DeviceType.Model5700Profibus
                || _Device.Identity.DeviceTypeCode == DeviceType.Model5700Fieldbus
                || _Device.Identity.DeviceTypeCode == DeviceType.Model5700Ethernet
                || _Device.Identity.DeviceTypeCode == DeviceType.ModelELTMA1600Ethernet)
            {
                _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TransmitterTag"), DataValue = _Device.ReadValue<string>("FieldbusTag") });
            }
            else
            {
                _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TransmitterTag"), DataValue = _Device.ReadValue<string>("Tag_Str8") });
            }
            _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TransModel"), DataValue = _Model });
            // The 800 model keeps its serial numbers in separate integer items.
            if (_Device.Identity.DeviceTypeCode == DeviceType.ModelELTMA800)
            {
                _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TranSerialNum"), DataValue = _Device.ReadValue<string>("FinalAssemblyNumber_Int32") });
            }
            else
            {
                _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TranSerialNum"), DataValue = _Device.ReadValue<string>("FinalAssemblyNumber") });
            }

            _ReportDatas.TagKey = ResourceProvider.GetString("TransmitterTag");
            if (_Device.Identity.DeviceTypeCode == DeviceType.Model5700Profibus
                || _Device.Identity.DeviceTypeCode == DeviceType.Model5700Fieldbus)
            {
                _ReportDatas.TagValue = _Device.ReadValue<string>("FieldbusTag");
            }
            else
            {
                _ReportDatas.TagValue = _Device.ReadValue<string>("Tag_Str8");
            }
            _ReportDatas.ModelKey = ResourceProvider.GetString("TransModel");
            _ReportDatas.ModelValue = _Model;
            _ReportDatas.TransSerialNumberKey = ResourceProvider.GetString("TranSerialNum");
            _ReportDatas.TransSerialNumberValue = _Device.Identity.DeviceTypeCode == DeviceType.ModelELTMA800 ? _Device.ReadValue<string>("FinalAssemblyNumber_Int32") : _Device.ReadValue<string>("FinalAssemblyNumber");
            _ReportDatas.CPUniqeIDKey = ResourceProvider.GetString("CPUniqueID");
            _ReportDatas.CPUniqeIDValue = _Device.ReadValue<string>("700HartDevID_Int32");

            if (!_Device.IsFeatureEnabled("Is8XX"))
            {
                _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CPSerialNumber"), DataValue = _Device.ReadValue<string>("CoreProcessorFinalAssemblyNumber") });
                _ReportDatas.CPAssemblyNumberKey = ResourceProvider.GetString("CPSerialNumber");
                _ReportDatas.CPAssemblyNumberValue = _Device.ReadValue<string>("CoreProcessorFinalAssemblyNumber");
            }

            // The sensor model row shows the simulation connection text instead of a sensor model.
            _SensorIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("SensorModel"), DataValue = ResourceProvider.GetString("Simulation_Connection") });
            if(_Device.Identity.DeviceTypeCode == DeviceType.ModelELTMA800)
            {
                _SensorIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("SensorSerialNum"), DataValue = _Device.ReadValue<string>("SensorSerialNumber_UINT32") });
            }
            else
            {
                _SensorIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("SensorSerialNum"), DataValue = _Device.ReadValue<string>("SensorSerialNumber") });
            }
            _ReportDatas.SensorModelKey = ResourceProvider.GetString("SensorModel");
            _ReportDatas.SensorModelValue = ResourceProvider.GetString("Simulation_Connection");
            _ReportDatas.SensorSerialNumberKey = ResourceProvider.GetString("SensorSerialNum");
            _ReportDatas.SensorSerialNumberValue = _Device.Identity.DeviceTypeCode == DeviceType.ModelELTMA800 ? _Device.ReadValue<string>("SensorSerialNumber_UINT32") : _Device.ReadValue<string>("SensorSerialNumber");
            if (formatReport == "NewSmvReport" || IsMCSupported)
            {
                _SensorIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CPUniqueID"), DataValue = _Device.ReadValue<string>("700HartDevID_Int32") });
            }
            else
            {
                _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CPUniqueID"), DataValue = _Device.ReadValue<string>("700HartDevID_Int32") });
            }

            if (formatReport == "NewSmvReport" || IsMCSupported)
            {
                string TransmitterRevision = string.Empty;
                TransmitterRevision = GetTransmitterRevision();
                string coreprocessorRevision = string.Empty;
                coreprocessorRevision = GetCPRevision();
                _VersionInformations.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TransmitterRevision"), DataValue = TransmitterRevision });
                // The 800 model gets no core-processor revision row in simulated reports.
                if (!string.IsNullOrWhiteSpace(coreprocessorRevision) && coreprocessorRevision != null && _Device.Identity.DeviceTypeCode != DeviceType.ModelELTMA800)
                {
                    _VersionInformations.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CoreProcessorRev"), DataValue = coreprocessorRevision });
                }

                // A simulated run has no stored program version, so the running program's
                // entry-assembly version in four parts is shown.
                string proLinkVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString(4);
                if (!string.IsNullOrWhiteSpace(proLinkVersion))
                {
                    proLinkVersion = proLinkVersion.Replace(Environment.NewLine, string.Empty);
                    _VersionInformations.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("ProlinkRevision"), DataValue = proLinkVersion });
                }
            }

            _SensorConditions = new ObservableCollection<DataDictionary>();

            string[] Items = new string[] { "MassFlowRate", "VolumeFlowRate", "GSVRefVolumeFlowRate", "Density", "Temperature", "External_PressureInput" };

            foreach (string itemName in Items)
            {
                if (itemName == "GSVRefVolumeFlowRate" && !_Device.IsFeatureEnabled("Gas"))
                {
                    continue;
                }

                if (itemName == "VolumeFlowRate" && !_Device.IsFeatureEnabled("Liquid"))
                {
                    continue;
                }
                SetReportDatasource(itemName, "", "", ref _SensorConditions);
            }

            _FieldReferencePoint = new ObservableCollection<DataDictionary>();

            string staticLabel = string.Empty;
            string reportLabel = ResourceProvider.GetString("MicroSecondUnit");
            string percentLabel = ResourceProvider.GetString("Percent");

            SetReportDatasource("FlowSignalOffsetAtZeroFlow", "CurrentZero", reportLabel, ref _SensorConditions);
            if (IsMCSupported)
            {
                // The simulated path reads the DriveGain item, while the stored path reads
                // AIDriveGain.
                SetReportDatasource("DriveGain", "DriveGain", percentLabel, ref _SensorConditions);
            }

            if (IsMCSupported)
            {
                if (_Device.IsFRPDevice || _Device.IsFRPLegacyDevice)
                {
                    string AsFoundLPO, AsLeftLPO;
                    string AsFoundRPO, AsLeftRPO;
                    AsFoundLPO = GetData("SMVLPOMeterFactorAsFound");
                    SetReportDatasourceFromValue(AsFoundLPO, "AsFoundInletStiffnessFactor", "", ref _FieldReferencePoint);
                    AsFoundRPO = GetData("SMVRPOMeterFactorAsFound");
                    SetReportDatasourceFromValue(AsFoundRPO, "AsFoundOutletStiffnessFactor", "", ref _FieldReferencePoint);

                    if (((Device)_Device).Identity.DeviceTypeCode == DeviceType.ModelELTMA2500FRPLEGACY)
                    {
                        AsLeftLPO = GetData("DB_FRF_LPO_WATER_STIFF");
                        SetReportDatasourceFromValue(AsLeftLPO, "AsLeftInletStiffnessFactor", "", ref _FieldReferencePoint);

                        AsLeftRPO = GetData("DB_FRF_RPO_WATER_STIFF");
                        SetReportDatasourceFromValue(AsLeftRPO, "AsLeftOutletStiffnessFactor", "", ref _FieldReferencePoint);
                    }
                    else
                    {
                        AsLeftLPO = GetData("SMVLPOMeterFactor");
                        SetReportDatasourceFromValue(AsLeftLPO, "AsLeftInletStiffnessFactor", "", ref _FieldReferencePoint);

                        AsLeftRPO = GetData("SMVRPOMeterFactor");
                        SetReportDatasourceFromValue(AsLeftRPO, "AsLeftOutletStiffnessFactor", "", ref _FieldReferencePoint);
                    }

                }
                else
                {
                    SetReportDatasource("SMVLPOMeterFactor", string.Empty, string.Empty, ref _SensorConditions);
                    SetReportDatasource("SMVRPOMeterFactor", string.Empty, string.Empty, ref _SensorConditions);
                }
            }
            // The spec limit is read live, without GetData's formatting.
            staticLabel = _Device.ReadValue<string>("StiffnessLimitSetpoint");
            if (!String.IsNullOrEmpty(staticLabel))
            {
                string dat = (Convert.ToDouble(_Device.ReadValue<string>("StiffnessLimitSetpoint")) * 100).ToString();
                SetReportDatasourceFromValue(dat, "SpecLimit", percentLabel, ref _TestDefinition);
            }

            _TestConditions = new ObservableCollection<DataDictionary>();
            // ConfigChanged and ZeroChanged still go through GetData, which on history pages
            // prefers the live value.
            staticLabel = GetData("ConfigChanged");
            if (!String.IsNullOrEmpty(staticLabel))
            {
                string value = string.Empty;
                // Simulated values are compared with "0" instead of being parsed as booleans, so
                // any non-zero text counts as changed.
                if (IsMCSupported)
                    value = staticLabel != "0" ? ResourceProvider.GetString("YesChanged") : ResourceProvider.GetString("NoChange");
                else
                    value = staticLabel != "0" ? ResourceProvider.GetString("Yes") : ResourceProvider.GetString("No");
                SetReportDatasourceFromValue(value, "ConfigurationChanged", "", ref _TestConditions);
                configChangedAlarm = value;
            }

            staticLabel = GetData("ZeroChanged");
            if (!String.IsNullOrEmpty(staticLabel))
            {
                string value = string.Empty;
                if (IsMCSupported)
                    value = staticLabel != "0" ? ResourceProvider.GetString("YesChanged") : ResourceProvider.GetString("NoChange");
                else
                    value = staticLabel != "0" ? ResourceProvider.GetString("Yes") : ResourceProvider.GetString("No");
                SetReportDatasourceFromValue(value, "ZeroChanged", "", ref _TestConditions);
                zeroChangedAlarm = value;
            }




            _MVTestResults = new ObservableCollection<DataDictionary>();

            // SimulationHistoryModel is created only by the meter-history constructor, so this
            // path needs that constructor.
            int RunCounter = SimulationHistoryModel.History.StartPage.GetRunCounter();

            if (IsMCSupported)
            {

                // Simulated runs report the MV result as Pass in every layout.
                MvActualTest = ResourceProvider.GetString("Pass");
                _ReportDatas.MVResultKey = ResourceProvider.GetString("MeterVerification");
                _ReportDatas.MVResultValue = MvActualTest;

                _TestInfoDataSet2.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("RunCounter"), DataValue = RunCounter.ToString() });
            }

            else if (formatReport == "NewSmvReport")
            {
                MvActualTest = ResourceProvider.GetString("Pass");
                _ReportDatas.MVResultKey = ResourceProvider.GetString("MeterVerification");
                _ReportDatas.MVResultValue = MvActualTest;
                _MVTestResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MVRunCounter"), DataValue = RunCounter.ToString() });
            }
            else
            {
                MvActualTest = ResourceProvider.GetString("Pass");
                _MVTestResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MeterVerification"), DataValue = MvActualTest });
                _ReportDatas.MVResultKey = ResourceProvider.GetString("MeterVerification");
                _ReportDatas.MVResultValue = MvActualTest;
                _MVTestResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MVRunCounter"), DataValue = RunCounter.ToString() });
            }

            // The CSV counter key is RunCounter here, whatever the layout.
            _ReportDatas.RunCounterKey = ResourceProvider.GetString("RunCounter");
            RunNumber = RunCounter.ToString();
            _ReportDatas.RunCounterValue = RunCounter.ToString();

            staticLabel = ResourceProvider.GetString("Sec");

            _FlowConfigurations = new ObservableCollection<DataDictionary>();
            SetReportDatasource("FlowRateInternalDamping", "FlowDamping", staticLabel, ref _FlowConfigurations);
            SetReportDatasource("FlowCalFactor_Str10", "FlowCalibrationFactor", "", ref _FlowConfigurations);
            SetReportDatasource("MassRateFactor", "MassFactor", "", ref _FlowConfigurations);
            SetReportDatasource("DensityFactor", "DensityFactor", "", ref _FlowConfigurations);
            SetReportDatasource("VolumeRateFactor", "VolumeFactor", "", ref _FlowConfigurations);
            SetReportDatasource("FactoryFlowSignalOffsetAtZeroFlow", "FactoryZero", reportLabel, ref _FlowConfigurations);
            if (formatReport == "NewSmvReport" || IsMCSupported)
            {
                string DensityTempCoeff = _Device.ReadValue<string>("DensityTemperatureCoefficient");
                string FlowTempCoeff = _Device.ReadValue<string>("AltusCompatibleFlowTempCoeff");
                if (!string.IsNullOrWhiteSpace(DensityTempCoeff))
                {
                    _FlowConfigurations.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("DensityTemperatureCoefficient"), DataValue = DensityTempCoeff });
                    _ReportDatas.DensityTemperatureCoefficientKey = ResourceProvider.GetString("DensityTemperatureCoefficient");
                    _ReportDatas.DensityTemperatureCoefficientValue = DensityTempCoeff;
                }

                if (!string.IsNullOrWhiteSpace(FlowTempCoeff))
                {
                    _FlowConfigurations.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("AltusCompatibleFlowTempCoeff"), DataValue = FlowTempCoeff });
                    _ReportDatas.AltusCompatibleFlowTempCoeffKey = ResourceProvider.GetString("AltusCompatibleFlowTempCoeff");
                    _ReportDatas.AltusCompatibleFlowTempCoeffValue = FlowTempCoeff;
                }
            }

            _DensityConfigurations = new ObservableCollection<DataDictionary>();
            string density_labelUnits = ResourceProvider.GetString("GramPerCm3Unit");
            SetReportDatasource("DensityInternalDamping", "DensityDamping", staticLabel, ref _DensityConfigurations);
            SetReportDatasource("DensityCalConstant1", "K1", reportLabel, ref _DensityConfigurations);
            SetReportDatasource("DensityCalConstant2", "K2", reportLabel, ref _DensityConfigurations);
            SetReportDatasource("Density1", "D1", density_labelUnits, ref _DensityConfigurations);
            SetReportDatasource("Density2", "D2", density_labelUnits, ref _DensityConfigurations);
            if (formatReport == "NewSmvReport" || IsMCSupported)
            {
                SetReportDatasource("DensityFDCalibration", "DensityFDCalibration", "", ref _DensityConfigurations);
            }

            RptViewer.LocalReport.EnableExternalImages = true;

            if (IsMCSupported)
            {
                RptViewer.LocalReport.ReportEmbeddedResource = "ProLink.Controls.SMVReport.rdlc";
                RptViewer.LocalReport.ReportPath = "MeterVerification\\SMVReport.rdlc";
            }
            else if (formatReport == "NewSmvReport")
            {
                RptViewer.LocalReport.ReportEmbeddedResource = "ProLink.Controls.NewSMVReport.rdlc";
                RptViewer.LocalReport.ReportPath = "MeterVerification\\NewSMVReport.rdlc";
            }
            else
            {
                RptViewer.LocalReport.ReportEmbeddedResource = "ProLink.Controls.MVReport.rdlc";
                RptViewer.LocalReport.ReportPath = "MeterVerification\\MVReport.rdlc";
            }
            RptViewer.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.PageWidth;
            RptViewer.ShowFindControls = false;

            if (IsMCSupported)
            {
                RptViewer.LocalReport.DataSources.Add(new ReportDataSource("MVDataSet", _MeterHistory));
                RptViewer.LocalReport.DataSources.Add(new ReportDataSource("FlowRange", _FlowRange));
                RptViewer.LocalReport.DataSources.Add(new ReportDataSource("FieldReferencePoint", _FieldReferencePoint));
                RptViewer.LocalReport.DataSources.Add(new ReportDataSource("ConfigZeroChanges", _ConfigZeroChanges));
                RptViewer.LocalReport.DataSources.Add(new ReportDataSource("ProcessEffect", _ProcessEffect));
                RptViewer.LocalReport.DataSources.Add(new ReportDataSource("SMVResultPassOrFail", _SMVResultPassOrFail));
                RptViewer.LocalReport.DataSources.Add(new ReportDataSource("NextScheduleField", _NextScheduleField));
            }
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("PassOrFailResults", _PassOrFailResults));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestInfo1", _TestInfoDataSet1));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestInfo2", _TestInfoDataSet2));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("DeviceIndentification", _DeviceIdentification));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestDefinition", _TestDefinition));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("SensorModel", _SensorIdentification));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("SensorCondition", _SensorConditions));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestCondition", _TestConditions));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("MVTestResults", _MVTestResults));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("FlowConfig", _FlowConfigurations));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("DensityConfig", _DensityConfigurations));
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("VersionInformation", _VersionInformations));

            // The report date is the time at which the report is built.
            DateTime dateTime = DateTime.Now;
            string reportDate = dateTime.ToLongDateString();
            string reportTime = dateTime.ToLongTimeString();
            string mainHeader = string.Empty;
            string reportHeader2 = string.Empty;

            // Simulated reports use the smart-verification header for their layout and the
            // structural-integrity subheader, with no baseline variant.
            if (formatReport == "NewSmvReport" || IsMCSupported)
            {
               mainHeader = ResourceProvider.GetString("CoriolisSmartMeterVerification");
               reportHeader2 = ResourceProvider.GetString("StructualIntegrityMethod");
            }
            else
            {
               mainHeader = ResourceProvider.GetString("SmartMeterVerification");
               reportHeader2 = ResourceProvider.GetString("StructualIntegrityMethod");
            }
            RptViewer.LocalReport.SetParameters(new ReportParameter("MainHeader", mainHeader));

            RptViewer.LocalReport.SetParameters(new ReportParameter("MvReportDate", reportDate));
            RptViewer.LocalReport.SetParameters(new ReportParameter("MvReportTime", reportTime));
            if (!IsMCSupported)
            {
                RptViewer.LocalReport.SetParameters(new ReportParameter("Header2", reportHeader2));
            }


            string hasCalibriFont = ProLink.Core.ProLinkSettings.Language == "zh-CHS" ? "false" : "true";
            RptViewer.LocalReport.SetParameters(new ReportParameter("CalibriFont", hasCalibriFont));
            RptViewer.LocalReport.SetParameters(new ReportParameter("Note1", ResourceProvider.GetString("Convertmasstoair")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("FooterNote", ResourceProvider.GetString("FooterNote1")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("TransmitterIdentification", ResourceProvider.GetString("TransmitterIdentification")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("SensorIdentification", ResourceProvider.GetString("SensorIdentification")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("FlowConfiguration", ResourceProvider.GetString("FlowConfigurationScreen")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("DensityConfiguration", ResourceProvider.GetString("Density_Configuration")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("TestDefinition", ResourceProvider.GetString("TestDefinition")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("SensorOperatingConditions", ResourceProvider.GetString("SensorOperatingConditions")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("TestCondition", ResourceProvider.GetString("TestCondition")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("MeterVerificationTestResults", ResourceProvider.GetString("MeterVerificationTestResults")));

            if (ProLinkSettings.CustomerSignature && IsMCSupported)
            {
                RptViewer.LocalReport.SetParameters(new ReportParameter("CustomerSignature", ResourceProvider.GetString("CustomerSignature")));
            }
            else if (!IsMCSupported)
            {
                RptViewer.LocalReport.SetParameters(new ReportParameter("CustomerSignature", ResourceProvider.GetString("CustomerSignature")));
            }
            if (ProLinkSettings.WitnessSignature && IsMCSupported)
            {
                RptViewer.LocalReport.SetParameters(new ReportParameter("WitnessSignature", ResourceProvider.GetString("WitnessSignature")));

            }

            if (IsMCSupported)
            {
                RptViewer.LocalReport.SetParameters(new ReportParameter("TestedBySignature", ResourceProvider.GetString("TestedBySignature")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("FieldReferencePoint", ResourceProvider.GetString("FieldReferencePointInformation")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterSMVResult", ResourceProvider.GetString("ReportParameterSMVResult")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterAlertStatus", ResourceProvider.GetString("RptAlertStatus")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterAlertMsg", ResourceProvider.GetString("RptAlertMsg")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterCustomerIdentification", ResourceProvider.GetString("RptCustomerIdentification")));

            }


            if (formatReport == "NewSmvReport" || IsMCSupported)
            {
                if (!IsMCSupported)
                {
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Tube_stiffness"), DataValue = TestStiffness() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Transmitter_electronics"), DataValue = TestTransmitter() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Sensor"), DataValue = TestSensor() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CriticalAlarms"), DataValue = TestCritical() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MaintenanceAlarms"), DataValue = TestMaintenance() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("OtherAlarms"), DataValue = TestOtherAlrms() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("ConfigurationChanged"), DataValue = ResourceProvider.GetString(configChangedAlarm) });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("ZeroChanged"), DataValue = ResourceProvider.GetString(zeroChangedAlarm) });
                }
                else
                {
                    _SMVResultPassOrFail.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("ReportParameterSMVResult"), DataValue = MvActualTest });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("SensorCircuits"), DataValue = TestSensor() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Transmitter_electronics"), DataValue = TestTransmitter() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("UserConfigCriticalAlarms"), DataValue = TestCritical() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MaintenanceAlarms"), DataValue = TestMaintenance() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("OtherAlarms"), DataValue = TestOtherAlrms() });
                    if (_Device.IsGen5Device || _Device.Identity.DeviceTypeCode == DeviceType.ModelGen5FRP || _Device.Identity.DeviceTypeCode == DeviceType.ModeEcoMassELTM00800)
                    {
                        if (_Device.Identity.DeviceTypeCode != DeviceType.ModelELTMA1600Ethernet) _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("SDCardStatus"), DataValue = TestSDCardStatus() });
                    }
                    if (_Device.IsGen5Device || _Device.IsFRPDevice)
                    {
                        _ProcessEffect.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Multiphase_Severity"), DataValue = TestMultiPhase() });
                        if (_Device.Identity.DeviceTypeCode != DeviceType.ModelELTMA2500FRPLEGACY) _ProcessEffect.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MCFlowRange"), DataValue = TestFlowRange() });
                    }
                    _ConfigZeroChanges.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CalibrationCoefficientsAudit"), DataValue = ResourceProvider.GetString(configChangedAlarm) });
                    _ConfigZeroChanges.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("ZeroAudit"), DataValue = ResourceProvider.GetString(zeroChangedAlarm) });
                }

                string actiondisplaytext = string.Empty;
                string isVisibleTransmitterNext = "White";
                string HideSchedule = "true";

                if (_DeviceInfo.IsOnlineSupported)
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("offlineOronline", "online"));
                    if (scheduleDateTime != null && scheduleDateTime != string.Empty)
                    {
                        double scheduleDisplay = Convert.ToDouble(scheduleDateTime);
                        if (scheduleDisplay > 0)
                        {
                            DateTime scheduledTime = dateTime.AddHours(scheduleDisplay);
                            actiondisplaytext = ResourceProvider.GetString("NextScheduledTest");
                            hoursLeft = scheduledTime.ToString();
                            isVisibleTransmitterNext = "Blue";
                            HideSchedule = "false";
                        }
                        else
                        {
                            actiondisplaytext = ResourceProvider.GetString("NextSuggestedAction");
                            isVisibleTransmitterNext = "White";
                            HideSchedule = "true";
                        }
                    }
                }
                else
                {
                    HideSchedule = "true";
                    RptViewer.LocalReport.SetParameters(new ReportParameter("offlineOronline", "offline"));
                    actiondisplaytext = ResourceProvider.GetString("NextSuggestedAction");
                    hoursLeft = ResourceProvider.GetString("defaultScheduleText");
                    isVisibleTransmitterNext = "White";
                }
                if (IsMCSupported)
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterPassHeader", ResourceProvider.GetString("Pass")));
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterYesChanged", ResourceProvider.GetString("YesChanged")));
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterNoChanged", ResourceProvider.GetString("NoChange")));
                    _NextScheduleField.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("NextScheduledTest"), DataValue = hoursLeft });
                }
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterPass", ResourceProvider.GetString("Pass")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterNotApplicable", ResourceProvider.GetString("NotApplicable_MultiMatrix")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterWarning", ResourceProvider.GetString("Warning")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFail", ResourceProvider.GetString("Fail")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterYes", ResourceProvider.GetString("Yes")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterNo", ResourceProvider.GetString("No")));
                string ParameterHidePrevResults;
                if (IsMCSupported)
                {
                    ParameterHidePrevResults = "false";
                    // Simulated MC reports always show the previous-results table.
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ParameterHidePrevResults", ParameterHidePrevResults));
                }

                RptViewer.LocalReport.SetParameters(new ReportParameter("HideSchedule", HideSchedule));
                RptViewer.LocalReport.SetParameters(new ReportParameter("offlinepara", "offline"));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ScheduleField", hoursLeft));
                RptViewer.LocalReport.SetParameters(new ReportParameter("scheduleLbl", actiondisplaytext));
                RptViewer.LocalReport.SetParameters(new ReportParameter("fieldColor", isVisibleTransmitterNext));
                RptViewer.LocalReport.SetParameters(new ReportParameter("MVStatus", ResourceProvider.GetString(MvActualTest)));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ParameterPass", ResourceProvider.GetString("Pass")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("RptPrmtrMeterInfo", ResourceProvider.GetString("MeterInformation")));
                if (IsMCSupported)
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("NoteMsg", ResourceProvider.GetString("MCNotemsg")));
                }
                else
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("NoteMsg", ResourceProvider.GetString("Notemsg")));
                }
                if (IsMCSupported)
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("PreviousResultStringParameter", ResourceProvider.GetString("PreviousResult")));
                    RptViewer.LocalReport.SetParameters(new ReportParameter("TestResults", ResourceProvider.GetString("AlertsChanges")));
                }
                else
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("FailMsg", ResourceProvider.GetString("FailMsg")));
                    RptViewer.LocalReport.SetParameters(new ReportParameter("TestResults", ResourceProvider.GetString("KDVNotes3Title")));
                }

                RptViewer.LocalReport.SetParameters(new ReportParameter("TestCon", ResourceProvider.GetString("TestConditionReport")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("statusLbl", ResourceProvider.GetString("Status")));
                if (IsMCSupported)
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("MVlbl", ResourceProvider.GetString("CurrentAlerts")));
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterConfigZeroChanges", ResourceProvider.GetString("ReportConfigZeroChanges")));
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterProcessEffect", ResourceProvider.GetString("MCProcessStatus")));
                }
                else
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("MVlbl", ResourceProvider.GetString("MeterVerification")));
                }
                RptViewer.LocalReport.SetParameters(new ReportParameter("VersionInfo", ResourceProvider.GetString("Versioninformation")));
            }

            staticLabel = string.Empty;
            if (IsMCSupported)
            {
                GetRecommendationAction();
            }
            else
            {
                staticLabel = GetNoteText();
                RptViewer.LocalReport.SetParameters(new ReportParameter("MVUserNote", staticLabel));
            }
            // If Image is null then set the Image Path as it is(pre 6.2 version)
            string applicationPath = ProLink.Core.Util.ProLinkPath.ApplicationPath;
            string imgPath = null;
            if (ProLinkSettings.TubeStiffnessGraph && IsMCSupported)
            {
                imgPath = string.IsNullOrEmpty(image) ? @"file://" + applicationPath + @"\MVChart.png" : @"file://" + applicationPath + @"\MVReportChart.png";
            }
            else if (IsMCSupported && ProLinkSettings.TubeStiffnessConfidenceIntervals)
            {
                imgPath = @"file://" + ProLink.Core.Util.ProLinkPath.ApplicationPath + @"\CI.png";
            }
            else if (!IsMCSupported)
            {
                imgPath = string.IsNullOrEmpty(image) ? @"file://" + applicationPath + @"\MVChart.png" : @"file://" + applicationPath + @"\MVReportChart.png";
            }
            RptViewer.LocalReport.SetParameters(new ReportParameter("ImgPath", imgPath));
            RptViewer.RefreshReport();
            _DeviceInfo.SetOnlineSupported(_Device.Identity.DeviceTypeCode, (decimal)_Device.Identity.SoftwareRevision);
        }


        /// <summary>
        /// Reads the core-processor revision live from the device and formats it; the item and
        /// formatter depend on the device family.
        /// </summary>
        private string GetCPRevision()
        {
            string cpRevision = string.Empty;
            string tagName = String.Empty;
            IValueFormatter cpformatter;

            // 800 and 2400 family devices read their core-processor revision from the transmitter
            // version register with a three-decimal formatter. Gen5/FRP and the rest use
            // Model700SoftwareRevision with two-decimal formatters.
            if (_Device.Identity.DeviceTypeCode == DeviceType.ModelELTMA800 || _Device.Identity.DeviceTypeCode == DeviceType.ModelELTMA2400A || _Device.Identity.DeviceTypeCode == DeviceType.ModelELTMA2400Standardui || _Device.Identity.DeviceTypeCode == DeviceType.ModelELTMA2400N || _Device.Identity.DeviceTypeCode == DeviceType.ModelELTMA2400P)
            {
                tagName = "TransmitterSoftwareVersionNumber";
                cpformatter = _Device.GetFormatter("ThreeDecimalVersionFormatter");
            }
            else if (_Device.IsGen5Device || _Device.IsFRPDevice)
            {
                tagName = "Model700SoftwareRevision";
                cpformatter = _Device.GetFormatter("TwoDecimalSoftwareRevisionFormatter");
            }
            else
            {
                tagName = "Model700SoftwareRevision";
                cpformatter = _Device.GetFormatter("TwoDecimalSoftwareVersionFormatter");
            }

            ItemValueResult result = new ItemValueResult();
            DiagnosticInfo info;
            Item item = new Item(tagName);
            // A direct device Read is used instead of ReadValue, so the status code can decide
            // whether the value is used.
            StatusCode status = _Device.Read(new OperationContext(), item, out result, out info);
            // A failed read or a null result returns an empty string, and the caller then leaves
            // out the core-processor row.
            if (StatusCode.IsGood(status))
            {
                if (result != null)
                {
                    cpRevision = cpformatter.Format(((ItemValue)result).Value, "");
                }
            }
            return cpRevision;
        }

        /// <summary>
        /// Formats the transmitter revision from the device's TransmitterRevision value, falling
        /// back to the identity's software revision.
        /// </summary>
        private string GetTransmitterRevision()
        {
            int revision = _Device.TransmitterRevision;
            string transmitterRevision = string.Empty;
            // Example: 123 gives "1.23", 45 gives "4.50". When the transmitter revision is 0 or
            // less, the identity revision divided by 10 is used (12 gives "1.2").
            if (revision > 0)
            {
                if (revision > 99)
                {
                    transmitterRevision = string.Format("{0:0.00}", revision / 100f);
                }
                else
                {
                    transmitterRevision = string.Format("{0:0.00}", revision / 10f);
                }
            }
            else
            {
                transmitterRevision = (_Device.Identity.SoftwareRevision / 10d).ToString();
            }
            return transmitterRevision;
        }

        /// <summary>
        /// Simulated counterpart of UpdateTrendGraph. It draws from the meter history and start
        /// page instead of a report list and writes the same file names.
        /// </summary>
        private void UpdateTrendGraphforSimulation()
        {
            try
            {
                if (IsMCSupported && ProLinkSettings.TubeStiffnessConfidenceIntervals)
                {
                    ConfidenceIntervalGraph ConfidenceIntervalGraph = new ConfidenceIntervalGraph(_dbContext, _Device);
                    // The confidence-interval window draws from the meter history instead of a
                    // report list.
                    ConfidenceIntervalGraph.RefreshSimulationGraph(meterHistory);
                    SetWindowParams(ConfidenceIntervalGraph);
                    SaveUsingEncoder(ProLink.Core.Util.ProLinkPath.ApplicationPath + @"\CI.png", ConfidenceIntervalGraph.SciChartArea, new PngBitmapEncoder());
                    ConfidenceIntervalGraph.Close();
                }
                else
                {
                    mvGraph = new Pego();
                    mvGraph.Height = 330;
                    mvGraph.Width = 550;
                    // The simulation graph settings draw from the start page and take no database
                    // context.
                    _SimulationGraphSettings = new MVSimulationGraphSetting(startPage, mvGraph, ResourceProvider, _Device, IsMCSupported);
                    // The simulated stiffness graph uses the online layout whatever the device's
                    // online flag.
                    _SimulationGraphSettings.OnlineSupport();
                    StiffnessIntervalGraph stiffnessDiag = new StiffnessIntervalGraph(ResourceProvider, _Device);
                    stiffnessDiag.UpdateGraph();
                    stiffnessDiag.Header1.Text = _SimulationGraphSettings.Header;
                    stiffnessDiag.SubHeader1.Text = _SimulationGraphSettings.SubHeader1;
                    stiffnessDiag.SubHeader2.Text = _SimulationGraphSettings.SubHeader2;
                    SetWindowParams(stiffnessDiag);
                    SaveUsingEncoder(ProLink.Core.Util.ProLinkPath.ApplicationPath + @"\MVReportChart.png", stiffnessDiag.PegoChartArea, new PngBitmapEncoder());
                    stiffnessDiag.Close();
                    mvGraph.Dispose();
                }
            }
            catch (Exception exc)
            {
                log.Error("Meter Verification Test result page UpdateView fuction error", exc);
            }
        }
        #endregion

        #region Button State
        /// <summary>
        /// Enables or disables the finish, print, back, export and previous-report buttons together
        /// and sets the three message lines. Loading calls it with false and the progress key, and
        /// calls it again with true at the end.
        /// </summary>
        public void SetPageButtonsState(bool value, string message1, string message2, string message3)
        {
            // Invoke runs the update on the UI thread, so this can be called from the export or
            // timer threads.
            this.Dispatcher.Invoke((Action)(() =>
            {
                // During simulation, export and previous-report buttons stay disabled whatever
                // value is passed. message2 and message3 are resource keys, while message1 is
                // shown as given.
                btnExportToCSV.IsEnabled = (meterHistory != null) ? (meterHistory._isSimulation == true ? false : value) : value;
                // Finish, print and back follow value directly, also during simulation.
                BtnFinish.IsEnabled = value;
                BtnSavePrint.IsEnabled = value;
                BtnBackReportPage.IsEnabled = value;
                BtnViewPreviousReport.IsEnabled = (meterHistory != null) ? (meterHistory._isSimulation == true ? false : value) : value;
                TxtInfo.Text = message1.Trim();
                txtFilePath.Text = ResourceProvider.GetString(message2);
                SMVExportStatus.Text = ResourceProvider.GetString(message3);
            }));
        }
        /// <summary>
        /// Opens the current run's export folder in the shell.
        /// </summary>
        private void hyperlinkFilePath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string reportPath = ProLink.Core.Util.ProLinkPath.ApplicationPath + "\\MeterVerification\\";
                string reportSavedPath = GetReportSavedPath();
                // If the run's folder does not exist yet, the root MeterVerification folder opens
                // instead.
                string filePath = (System.IO.Directory.Exists(reportSavedPath)) ? reportSavedPath : reportPath;
                // Process.Start on a folder path opens that folder. The using block disposes the
                // returned process object, and a null result is allowed.
                using (Process p = Process.Start(filePath))
                {
                    log.Debug("MVReportPage :: hyperlinkFilePath_Click : Process executed and disposed");
                }
            }
            catch (Exception exe)
            {
                log.Error(string.Format("MVReportPage :: hyperlinkFilePath_Click : Exception occurred : {0}", exe.Message));
            }
        }
        #endregion

        #region Export MV data to report

        /// <summary>
        /// Starts the export on a separate thread so that rendering and file writing do not block
        /// the caller.
        /// </summary>
        private void StartExportingMVData()
        {
            Thread expartingThread = new Thread(SMVExportThread);
            // A background thread does not keep the application alive, so an export still running
            // at exit is stopped.
            expartingThread.IsBackground = true;
            // The flag is raised before the thread starts. The export loop runs only while it is
            // true and clears it after a single pass.
            _IsSMVExported = true;
            if (!expartingThread.IsAlive)
                expartingThread.Start();
        }

        /// <summary>
        /// Export worker. It writes the report files into the run folder, adds the detailed CSV for
        /// stored runs, lowers the export flags and records the run number.
        /// </summary>
        private void SMVExportThread()
        {
            try
            {
                // Every branch ends in break, so one pass writes Report.xls or Report.csv plus
                // Report.PDF into the run folder.
                while (_IsSMVExported)
                {
                    // The folder name comes from RunNumber, which the report loader set before
                    // this thread started.
                    string SMVFolderPath = GetOrCreateFolderPath();
                    ExportCSV(SMVFolderPath);
                    SaveReportToPDF(SMVFolderPath);
                    
                    if (meterHistory == null)
                    {
                        // The detailed CSV name comes from the test-result page. Example: folder F
                        // and name N give "F\N.csv".
                        string MVReportFileName = _TestResultPage.CreateFilePath();
                        string CSVFileName = string.Format("{0}\\" + MVReportFileName + ".csv", SMVFolderPath);
                        // Before the new detailed CSV is written, any file in the folder whose
                        // name contains "SMVExport" is deleted, so only one such file is kept per
                        // run folder.
                        string existingCSVFile = System.IO.Directory.GetFiles(SMVFolderPath).FirstOrDefault(x => x.Contains("SMVExport"));
                        if (existingCSVFile != null)
                            System.IO.File.Delete(existingCSVFile);
                        // The detailed data file is written next to the report files in the same
                        // run folder.
                        _TestResultPage.ExportToCSV(CSVFileName);
                    }
                    _IsSMVExported = false;
                    _Device.MVFieldBaseLineRun.ISMVExported = false;
                    if (meterHistory == null)
                    {
                        // Recording the exported run number lets later loads of the same run skip
                        // exporting it again.
                        duplicateRunNumber = _dbContext.Report.RunNumber.ToString();
                        break;
                    }
                    else
                    {
                        if (meterHistory._isSimulation)
                        {
                            // Simulated runs record RunNumber, which holds the counter from the
                            // start page.
                            duplicateRunNumber = RunNumber;
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error("Error while saving meter verification result to PDF and Csv", exc);
                _IsSMVExported = false;
                // On any export error the flag is cleared and Close is called on the UI thread,
                // where Close only writes a log line.
                CloseWizard();
            }
        }
        /// <summary>
        /// Marshals the error cleanup onto the UI thread, clearing the export flag there as well.
        /// </summary>
        private void CloseWizard()
        {
            Application.Current.Dispatcher.Invoke(
                new Action(() =>
                {
                    _IsSMVExported = false;
                    Close();
                }));

        }
        /// <summary>
        /// Returns the run folder, creating it when it is missing. If creation throws, the error is
        /// logged and the path is still returned.
        /// </summary>
        private string GetOrCreateFolderPath()
        {
            string reportFolderPath = string.Empty;
            try
            {
                reportFolderPath = GetReportSavedPath();
                if (!Directory.Exists(reportFolderPath))
                {
                    Directory.CreateDirectory(reportFolderPath);
                }

            }
            catch (Exception ex)
            {
                log.Error("Error while saving meter verification result to PDF, CSV and copying fieldbaseline.csv" + ex.Message);
            }
            return reportFolderPath;
        }
        /// <summary>
        /// Shows where the run's files are saved and keeps the message for the CSV button. The path
        /// is shown even when the folder does not exist yet.
        /// </summary>
        private void DisplayFilePath()
        {
            string reportSavedPath = string.Empty;
            reportSavedPath = GetReportSavedPath();

            if (!string.IsNullOrEmpty(reportSavedPath))
            {
                // The message is the auto-save text, a space, the file-path text, a line break and
                // the folder path.
                reportPageMessage = ResourceProvider.GetString("MVReportAutoSaveMessage") + ' ' + ResourceProvider.GetString("MVReportFilePath") + '\n' + reportSavedPath;
                TxtInfo.Text = reportPageMessage.Trim();
            }
        }
        /// <summary>
        /// Example: tag "FT-1", serial "123" and RunNumber "7" give
        /// "...\MeterVerification\FT-1-123-7", or "FT-1-123-7-Simulation" for a simulated run.
        /// </summary>
        private string GetReportSavedPath()
        {
            string reportPath = ProLink.Core.Util.ProLinkPath.ApplicationPath + "\\MeterVerification\\";
            string csvFile = string.Empty;
            // Simulated runs get a "-Simulation" suffix, so they never share a folder with a
            // stored run of the same number. RunNumber must already be set by the report loader.
            if (meterHistory != null && meterHistory._isSimulation)
            {
                csvFile = _Device.Identity.DeviceTag.Trim() + "-" + _DeviceInfo.SensorSerialNumber + "-" + RunNumber + "-Simulation";
            }
            else
            {
                csvFile = _Device.Identity.DeviceTag.Trim() + "-" + _DeviceInfo.SensorSerialNumber + "-" + RunNumber;
            }
            string sanitisedFileName = RemoveInvalidFileNameChars(csvFile);
            reportPath += sanitisedFileName.Trim();
            return reportPath;
        }
        #endregion

        /// <summary>
        /// Sets the MC template's table-visibility flags and all its explanation and recommendation
        /// texts. It is called only for MC reports, from both loaders.
        /// </summary>
        private void GetRecommendationAction()
        {
            // These report parameters take the text "false" to show a table. The multiphase table
            // shows for Gen5/FRP; the FRP table for FRP and FRP legacy; the flow-range table for
            // Gen5/FRP except FRP legacy.
            string hideSingle = _Device.IsGen5Device || _Device.IsFRPDevice ? "false" : "true";
            string hideFRP = _Device.IsFRPDevice || _Device.IsFRPLegacyDevice ? "false" : "true";
            string hideFlowRange = (_Device.IsGen5Device || _Device.IsFRPDevice) && _Device.Identity.DeviceTypeCode != DeviceType.ModelELTMA2500FRPLEGACY ? "false" : "true";

            RptViewer.LocalReport.SetParameters(new ReportParameter("HideFlowRangeTable", hideFlowRange));
            RptViewer.LocalReport.SetParameters(new ReportParameter("HideFlowMultiphaseTable", hideSingle));
            RptViewer.LocalReport.SetParameters(new ReportParameter("HideFRPTable", hideFRP));
            // Result explanation section: heading, action description, and the Pass and Fail texts
            // with their descriptions.
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterActionHeader", ResourceProvider.GetString("DescriptionOfResult")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterActionDesc", ResourceProvider.GetString("ReportActionDescription")));   
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterPassText", ResourceProvider.GetString("Pass")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterPassDesc", ResourceProvider.GetString("ReportPassDescription")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFailText", ResourceProvider.GetString("Fail")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFailDesc", ResourceProvider.GetString("ReportFailDescription")));
            // The background and method sections reuse the Notes1Titlenew and Notes2Titlenew
            // headings from the non-MC notes.
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterBackgroudHeader", ResourceProvider.GetString("Notes1Titlenew")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterBackgroudHeaderDesc", ResourceProvider.GetString("ReportBackground1Description")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterBackgroudHeaderDesc2", ResourceProvider.GetString("ReportBackground2Description")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterMethodActionHeader", ResourceProvider.GetString("Notes2Titlenew")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterMethodActionHeaderDesc", ResourceProvider.GetString("ReportMethodDescription")));


            // Each recommendation entry follows one pattern: a title, its description, the shared
            // Recommendations heading and the recommended text.
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportRecommendedActionHeader", ResourceProvider.GetString("ReportRecommendedActionHeader")));   
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFlowRange", ResourceProvider.GetString("ReportParameterFlowRange")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFlowRangeDesc", ResourceProvider.GetString("ReportParameterFlowRangeDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterOptimalFlow", ResourceProvider.GetString("ReportParameterOptimalFlow")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterOptimalFlowdes", ResourceProvider.GetString("ReportParameterOptimalFlowdes")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterOptimalFlowAction", ResourceProvider.GetString("Recommendations")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterOptimalFlowActionDesc", ResourceProvider.GetString("ReportParamNoDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterVerifyZero", ResourceProvider.GetString("ReportParameterVerifyZero")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterVerifyZeroDesc", ResourceProvider.GetString("ReportParameterVerifyZeroDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterVerifyZeroAction", ResourceProvider.GetString("Recommendations")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterVerifyZeroRecommendedDesc", ResourceProvider.GetString("ReportParameterVerifyZeroRecommendedDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFlowRate", ResourceProvider.GetString("ReportParameterFlowRate")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFlowRateDesc", ResourceProvider.GetString("ReportParameterFlowRateDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFlowRateRecom", ResourceProvider.GetString("Recommendations")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFlowRateRecomDesc", ResourceProvider.GetString("ReportParameterFlowRateRecomDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterMultiPhase", ResourceProvider.GetString("ReportParameterMultiPhase")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterMultiPhaseDesc", ResourceProvider.GetString("ReportParameterMultiPhaseDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterSinglePhase", ResourceProvider.GetString("ReportParameterSinglePhase")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterSinglePhaseDesc", ResourceProvider.GetString("ReportParameterSinglePhaseDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterSinglePhaseRecom", ResourceProvider.GetString("Recommendations")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterSinglePhaseRecomDesc", ResourceProvider.GetString("ReportParamNoDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamModerate", ResourceProvider.GetString("ReportParamModerate")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamModerateDesc", ResourceProvider.GetString("ReportParamModerateDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamModerateRecom", ResourceProvider.GetString("Recommendations")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamModerateRecomDesc", ResourceProvider.GetString("ReportParamModerateRecomDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamSevere", ResourceProvider.GetString("ReportParamSevere")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamSevereDesc", ResourceProvider.GetString("ReportParamSevereDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamSevereRecom", ResourceProvider.GetString("Recommendations")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamSevereRecomDesc", ResourceProvider.GetString("ReportParamSevereRecomDesc")));

            // The configuration and zero recommendations follow the same pattern.
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterConfig", ResourceProvider.GetString("ReportParameterConfig")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterConfigDesc", ResourceProvider.GetString("ReportParameterConfigDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterRecom", ResourceProvider.GetString("Recommendations")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterConfigRecomDesc", ResourceProvider.GetString("ReportParameterConfigRecomDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamZeroText", ResourceProvider.GetString("ReportParamZeroText")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamZeroDesc", ResourceProvider.GetString("ReportParamZeroDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamZeroRecom", ResourceProvider.GetString("Recommendations"))); 
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamZeroRecomDesc", ResourceProvider.GetString("ReportParamZeroRecomDesc")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamZeroRecommendation", ResourceProvider.GetString("ReportParamZeroRecommendation")));
            // Caption texts for run number, date-time, result and reason.
            RptViewer.LocalReport.SetParameters(new ReportParameter("ParameterRunNumber", ResourceProvider.GetString("RunNumber")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ParameterDateTime", ResourceProvider.GetString("AlertDateTime")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ParameterResult", ResourceProvider.GetString("Result")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ParameterReason", ResourceProvider.GetString("Reason")));
        }
        #endregion
    }
}
