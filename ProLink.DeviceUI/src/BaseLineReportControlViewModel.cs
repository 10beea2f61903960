/*
 * Builds a meter verification report from one stored verification run, shows it in a ReportViewer,
 * and can also save it as a PDF, a CSV file and a chart image.
 * UpdateGraphImageFromReportCollection first draws a trend chart into a PNG in the application
 * folder. It then calls LoadMeterVerificationReport, which picks a per-device table of bit masks,
 * reads stored items through GetData, fills the row collections and the flat ReportData object,
 * and binds them with report parameters to one of three report layouts. The Test* methods turn
 * stored status registers into localized Pass, Warning or Fail text using those masks and the
 * shared PassOrFail field, so they depend on AssignValues having run first. GetOrCreateFolderPath
 * later writes the rendered report and a template-based CSV from the same ReportData, so it
 * depends on a completed load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Reporting.WinForms;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;
using Antlr.StringTemplate;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Holds the state of one report load. The database context, the device, the row collections,
    /// the masks and the result strings are fields shared by the loading method, the Test* methods
    /// and the export methods, and each load replaces most of them.
    /// </summary>
    class BaseLineReportControlViewModel : INotifyPropertyChanged
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set during each load to the run number of the report being shown. It stays empty until a
        /// load gets past the point where the run counter is recorded.
        /// </summary>
        public string RunNumber = "";
        /// <summary>
        /// Fixed en-US culture, used by GetData only when an item has no data item definition, so
        /// raw stored values convert the same way whatever the user's culture is.
        /// </summary>
        readonly CultureInfo Info = new CultureInfo("en-US");

        #region private variables

        /// <summary>
        /// Selects the report layout and is compared with "NewSmvReport" throughout. The
        /// constructor may set it for measurement-confidence devices, but
        /// LoadMeterVerificationReport reads the setting again on every load, so the MC-specific
        /// branches there also test IsMCSupported.
        /// </summary>
        private string formatReport = ProLinkSettings.ProlinkSmvReportFormat;
        public MeterVerificationContext _dbContext;
        public MVDeviceData _DeviceInfo;
        public ClientNDDADevice _Device;
        /// <summary>
        /// Scratch result shared by every Test* method. Each one resets it to "Pass" before
        /// checking, so its value is only meaningful right after one of them returns.
        /// </summary>
        private string PassOrFail = "Pass";
        /// <summary>
        /// Both default to "Pass" and keep that value when the stored run has no ConfigChanged or
        /// ZeroChanged item. Otherwise the load overwrites them with the localized text it shows in
        /// the test conditions table, and reuses them for the pass/fail and audit rows.
        /// </summary>
        private string configChangedAlarm = "Pass";
        private string zeroChangedAlarm = "Pass";

        #region Datacollections

        /// <summary>
        /// One row collection per report dataset. Each load creates every collection anew before
        /// filling it, so rows from an earlier report never carry over. Each collection is then
        /// handed to a ReportDataSource under a fixed dataset name.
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
        private ObservableCollection<HistoryStatusTable> _MeterHistory;
        private ObservableCollection<DataDictionary> _FlowRange;
        private ObservableCollection<DataDictionary> _FieldReferencePoint;
        private ObservableCollection<DataDictionary> _ConfigZeroChanges;
        private ObservableCollection<DataDictionary> _ProcessEffect;
        private ObservableCollection<DataDictionary> _SMVResultPassOrFail;
        private ObservableCollection<DataDictionary> _NextScheduleField;

        /// <summary>
        /// Flat Key/Value holder for the CSV export. It is filled by direct assignment and, for
        /// configuration items, by reflection on properties named after the item plus "Key" and
        /// "Value". It is then passed whole to the CSV template.
        /// </summary>
        private ReportData _ReportDatas;

        #endregion


        /// <summary>
        /// Test details of the current report, fetched from the context. When this is null, the
        /// owner, company, contact, note, location and application rows and their ReportData fields
        /// are all left out.
        /// </summary>
        private MVTestInfo TestInfo;
        /// <summary>
        /// Assigned only in the constructor: true for Modbus devices with either
        /// measurement-confidence feature. It selects the SMV layout with its extra datasets and
        /// parameters, and it changes several pass/fail rules, such as turning a critical Fail into
        /// a Warning.
        /// </summary>
        private readonly bool IsMCSupported;
        private HistoryMeterStatusViewModel MeterHistoryModel;

        #region Comparison masks

        /// <summary>
        /// Bit masks used by the Test* methods. AssignValues sets them for the device family at the
        /// start of each load. A mask that the chosen table leaves at zero makes its AND test
        /// always false, so that register cannot raise a result. The sensor masks are set inside
        /// TestSensor instead.
        /// </summary>
        private int cmpT420;
        private int cmpT422;
        private int cmpT424;
        private int cmpT433;
        private int cmpT421;
        private int cmpT419;
        private int cmpTcndtnWrd4;
        private int cmpTcndtnWrd5;
        private int cmpTreg5589;
        private int cmpOthr420;
        private int cmpOthr421;
        private int cmpTstatus0;
        private int cmpTstatus3;
        private int cmpTstatus4;
        private int cmpOstatus0;
        private int cmpOstatus1;
        private int cmpOstatus5;
        private int cmpOstatus14;
        private readonly int cmpOtrcndwrd5;
        private int cmpOreg5590;
        private int cmpSenstatus0;
        private int cmpSenstatus2;
        private int cmpSenstatus4;
        private int cmpSenstatus5;
        private int cmpSenstatus1;
        private int cmpSenreg433;
        private int cmpSenreg422;
        private int cmpSenreg420;
        private int cmpSenreg419;
        private int cmpMstatus5;
        private int cmpMstatus15;
        private int cmpMcndwrd5;
        private int cmpMreg421;
        private int cmpMreg422;
        private int cmpMreg5590;

        #endregion

        /// <summary>
        /// Set by UpdateTrendGraph on the Pego path. The stiffness chart window takes its header
        /// and both subheaders from this object after it has been fed the report collection.
        /// </summary>
        public MVGraphSetting _GraphSettings;
        /// <summary>
        /// Chart control created and disposed within a single UpdateTrendGraph call on the
        /// non-confidence-interval path.
        /// </summary>
        private Gigasoft.ProEssentials.Pego mvGraph;
        #endregion private variables

        public event PropertyChangedEventHandler PropertyChanged;

        public IResourceProvider ResourceProvider { get; set; }

        /// <summary>
        /// Records the device data, the device and the database context, and decides IsMCSupported.
        /// When device is null, only _DeviceInfo is kept, so the context and the resource provider
        /// stay null. Example: a device with IsModbus and IsMCValnelioV623 enabled gets
        /// IsMCSupported true. Without IsModbus, the two MC features are ignored.
        /// </summary>
        public BaseLineReportControlViewModel(ClientNDDADevice device, MVDeviceData deviceInfo, MeterVerificationContext dbContext)
        {
            Initialize();
            _DeviceInfo = deviceInfo;
            if (device != null)
            {
                _Device = device;
                _dbContext = dbContext;
                ResourceProvider = device.ResourceProvider;

                if (device.IsFeatureEnabled("IsModbus"))
                {
                    if (device.IsFeatureEnabled("IsMeasurementConfidence") || device.IsFeatureEnabled("IsMCValnelioV623"))
                    {
                        IsMCSupported = true;
                        formatReport = "NewSmvReport";
                    }
                }
            }
        }

        public void Initialize()
        {

        }

        #region Assign comparison masks per device type

        /// <summary>
        /// Mask table for device code 37. Like every AssignValues_ table, it sets only the masks it
        /// lists. Masks it omits keep their current value, which for cmpT433 and cmpT420 is the
        /// default set in AssignValues.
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
            cmpTstatus4 = 190;
            cmpTstatus3 = 148;
            cmpOstatus0 = 160;
            cmpOstatus1 = 4;
            cmpOstatus5 = 33;
            cmpOstatus14 = 4;
            cmpMreg421 = 8192;
            cmpMstatus5 = 8;
        }

        /// <summary>
        /// Mask table shared by codes 39 and 41. It matches the code 37 table except for cmpT424
        /// (set here, absent there), cmpTstatus3 (212 vs 148), cmpOthr420 (12433 vs 12305) and
        /// cmpOstatus14 (132 vs 4).
        /// </summary>
        private void AssignValues_1700()
        {
            cmpT422 = 48640;
            cmpT424 = 32768;
            cmpT433 = 4;
            cmpT421 = 136;
            cmpT420 = 512;
            cmpTstatus0 = 2;
            cmpTstatus4 = 190;
            cmpTstatus3 = 212;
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
        /// Mask table for codes 36, 38, 42 and 361. It is one of three tables, with the series3000
        /// table and the shared 5700 table, that set cmpMstatus15 for TestMaintenance.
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
            cmpTstatus3 = 212;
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
        /// Mask table for code 52. It sets transmitter and other-alarm masks but none of the
        /// maintenance masks.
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
        /// Mask table for code 50. It sets none of the status-byte masks (cmpTstatus*,
        /// cmpOstatus*), so the first check in TestTransmitter and in TestOtherAlrms can only trip
        /// through masks another table set.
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
        /// Mask table for codes 54 and 55. It matches the code 50 table except that it does not set
        /// cmpT420, which therefore keeps the 512 that AssignValues assigns before the switch.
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
        /// Mask table for codes 43 and 44. It is the only one of the smaller tables that sets
        /// cmpT421 and cmpMreg421 together with cmpMreg422.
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
        /// Base table for codes 70, 72 to 76, 78 and 79. It is the only table that sets cmpT419,
        /// cmpTreg5589, cmpTcndtnWrd4, cmpMreg5590 and cmpMcndwrd5, so only these families can warn
        /// through those registers.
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
            cmpTstatus3 = 212;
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
        /// Adds the two masks the shared 5700 table leaves unset. The two tables do not overlap, so
        /// calling this one before or after that table gives the same result.
        /// </summary>
        private void AssignValues_gen5()
        {
            cmpTcndtnWrd5 = 42;
            cmpOreg5590 = 42;
        }

        /// <summary>
        /// Adds only the other-alarm mask that codes 72 and 78 need on top of the shared 5700
        /// table.
        /// </summary>
        private void AssignValues_5700E()
        {
            cmpOreg5590 = 42;
        }

        /// <summary>
        /// Overrides two values from the shared 5700 table, so it must be called after it. cmpT422
        /// becomes 48640 instead of 44032, and cmpOthr420 becomes 12434 instead of 12435.
        /// </summary>
        private void AssignValues_5700F()
        {
            cmpT422 = 48640;
            cmpOthr420 = 12434;
        }

        /// <summary>
        /// Fallback mask table used for code 65 and for any code the switch does not list.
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
            cmpTstatus3 = 148;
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
        /// Chooses the mask table for the device family. The type code stored with the report wins
        /// over the live device's code, so the report is judged with the masks of the device type
        /// it was recorded from. Example: a live code of 37 with a stored "41" selects the code
        /// 39/41 table.
        /// </summary>
        private void AssignValues()
        {
            // Defaults for the two masks that some tables do not set. They are assigned before the
            // switch so that a table can still override them.
            cmpT433 = 4;
            cmpT420 = 512;
            int deviceTypeCode = _Device.Identity.DeviceTypeCode;
            string storedDeviceTypeCode = GetData("DeviceTypeCode");
            if (!string.IsNullOrEmpty(storedDeviceTypeCode))
            {
                // Convert.ToInt32 throws on stored text that is not an integer. The exception
                // leaves the load and is logged by the catch in
                // UpdateGraphImageFromReportCollection.
                deviceTypeCode = Convert.ToInt32(storedDeviceTypeCode);
            }
            switch (deviceTypeCode)
            {
                case 50:
                    AssignValues_800ECP();
                    return;
                case 37:
                    AssignValues_1500();
                    return;
                case 39:
                case 41:
                    AssignValues_1700();
                    return;
                case 36:
                case 38:
                case 42:
                case 361:
                    AssignValues_2700_2500();
                    return;
                case 52:
                    AssignValues_2400A();
                    return;
                case 54:
                case 55:
                    AssignValues_2400_DN_P();
                    return;
                case 43:
                case 44:
                    AssignValues_2700_F_P();
                    return;
                case 70:
                case 75:
                case 76:
                case 79:
                    AssignValues_gen5();
                    AssignSimilarValues5700_E_F();
                    return;
                case 73:
                case 74:
                    AssignSimilarValues5700_E_F();
                    AssignValues_5700F();
                    return;
                case 72:
                case 78:
                    AssignSimilarValues5700_E_F();
                    AssignValues_5700E();
                    return;
                // Code 65 and every unlisted code fall through to the series3000 table.
                case 65:
                default:
                    AssignValues_series3000();
                    return;
            }
        }

        #endregion

        /// <summary>
        /// Entry point for showing a report. It redraws the trend chart only when there are past
        /// results, then always loads the report with the image name "MVReportChart", so the layout
        /// points at MVReportChart.png, or at CI.png on the confidence-interval path. An exception
        /// from either step is logged with its message and inner exception and is not rethrown, so
        /// the viewer may be left partly set up.
        /// </summary>
        public void UpdateGraphImageFromReportCollection(List<MVReport> reportCollection, ReportViewer RptViewer)
        {
            try
            {
                if (reportCollection != null && reportCollection.Count > 0)
                {
                    UpdateTrendGraph(reportCollection);
                }

                LoadMeterVerificationReport("MVReportChart", RptViewer);

            }
            catch (Exception exp)
            {
                log.Error(string.Format("BaseLineReportControlViewModel :: UpdateGraphImageFromReportCollection() : Exception occurred : {0}", exp.Message));
                log.Error(string.Format("BaseLineReportControlViewModel :: UpdateGraphImageFromReportCollection() : Exception occurred : {0}", exp.InnerException));
            }
            
        }

        /// <summary>
        /// Builds one report in RptViewer. It picks the masks, clears the viewer, fills every row
        /// collection and _ReportDatas from stored items, selects the layout, binds the datasets,
        /// sets the parameters and refreshes. The datasets are bound by reference before the
        /// pass/fail, SMV result, process-effect and schedule rows are added. Those rows are read
        /// when RefreshReport runs at the end.
        /// </summary>
        private void LoadMeterVerificationReport(string image, ReportViewer RptViewer)
        {
            AssignValues();
            // The setting is read again on every load, replacing the "NewSmvReport" value the
            // constructor may have set. The MC-specific branches below therefore test
            // IsMCSupported as well.
            formatReport = ProLinkSettings.ProlinkSmvReportFormat;
            string MvResult = string.Empty;
            string scheduleTestDate = string.Empty;
            string suggestedDate = string.Empty;
            // Reset and Clear start from an empty viewer, so no layout or dataset from an earlier
            // load stays attached.
            RptViewer.PageCountMode = PageCountMode.Estimate;
            RptViewer.Reset();
            RptViewer.LocalReport.DataSources.Clear();
            _DeviceInfo.VerifyChangesInRunNumber();
            // Holds the stored hours until the next scheduled run. Whether it is empty decides
            // online mode below, and its numeric value decides the next-test date. Baseline
            // reports force it to "0". That counts as non-empty, so IsOnlineSupported becomes
            // true, but 0 hours selects the "next suggested action" label instead of a date.
            string isOnlineSupported = GetData("FCFVTimer_TimeUntilNextRunHours");
            if (_dbContext.Report.BaselineCount != null) 
            {
                isOnlineSupported = "0";
            }
            _ReportDatas = new ReportData();

            // Without a stored report, nothing else is built and the viewer is left reset and
            // empty.
            if (_dbContext.Report == null) return;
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

            if (TestInfo != null)
            {
                // Previous results are loaded only for MC devices, only for non-baseline reports
                // and only when a history model is present. The report ID and a count of 10 are
                // passed to it.
                if (IsMCSupported && MeterHistoryModel != null)
                {
                    if (_dbContext.Report.BaselineCount == null)
                    {
                        _MeterHistory = MeterHistoryModel.RetrievePreviousMVData(_dbContext.Report.ID, 10);
                    }
                }
                _TestInfoDataSet1.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Owner"), DataValue = TestInfo.InstrumentOwner });
                _TestInfoDataSet1.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Company"), DataValue = TestInfo.Company });
                _TestDefinition.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TestName"), DataValue = TestInfo.TestName });
                _TestDefinition.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Note"), DataValue = TestInfo.Note });

                // ReportData receives the same key/value pairs as the rows, so the CSV template
                // can print them. Keys are localized through ResourceProvider, and values are
                // copied straight from the test info.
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

                // The new and SMV layouts add location, application service and a second copy of
                // the note to the info blocks. The classic layout shows the note only in the test
                // definition set.
                if (formatReport == "NewSmvReport" || IsMCSupported)
                {
                    _TestInfoDataSet1.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("location"), DataValue = TestInfo.Location });
                    _TestInfoDataSet2.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("application_service"), DataValue = TestInfo.AppService });
                    _TestInfoDataSet1.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Note"), DataValue = TestInfo.Note });

                }
            }

            var deviceInfo = _dbContext.GetDeviceInfo(_dbContext.Report);

            _DeviceIdentification = new ObservableCollection<DataDictionary>();
            _SensorIdentification = new ObservableCollection<DataDictionary>();

            if (deviceInfo != null)
            {
                // Online mode depends only on the timer item, or on the baseline override above,
                // and is decided only when device info exists. Otherwise IsOnlineSupported keeps
                // whatever value it had before this load.
                if (!string.IsNullOrWhiteSpace(isOnlineSupported))
                {
                    _DeviceInfo.IsOnlineSupported = true;
                }
                else
                {
                    _DeviceInfo.IsOnlineSupported = false;
                }

                _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TransmitterTag"), DataValue = deviceInfo.Tag });
                _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TransModel"), DataValue = deviceInfo.TransmitterModel });
                _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TranSerialNum"), DataValue = deviceInfo.TransmitterSerialNumber });

                _ReportDatas.TagKey = ResourceProvider.GetString("TransmitterTag");
                _ReportDatas.TagValue = deviceInfo.Tag;

                _ReportDatas.ModelKey = ResourceProvider.GetString("TransModel");
                _ReportDatas.ModelValue = deviceInfo.TransmitterModel;
                _ReportDatas.TransSerialNumberKey = ResourceProvider.GetString("TranSerialNum");
                _ReportDatas.TransSerialNumberValue = deviceInfo.TransmitterSerialNumber;

                _ReportDatas.CPUniqeIDKey = ResourceProvider.GetString("CPUniqueID");
                _ReportDatas.CPUniqeIDValue = _dbContext.Report.CPHartUniqueID;

                // Devices with the Is8XX feature never get a core processor assembly row. For
                // other devices, the row and its ReportData pair are added only when the stored
                // value is present.
                if (!_Device.IsFeatureEnabled("Is8XX"))
                {
                    var CoreProcessorFinalAssemblyNumber = _dbContext.GetMVData(_dbContext.Report, "CoreProcessorFinalAssemblyNumber");
                    if (CoreProcessorFinalAssemblyNumber != null && CoreProcessorFinalAssemblyNumber.Value != null)
                    {
                        _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CPSerialNumber"), DataValue = CoreProcessorFinalAssemblyNumber.Value });
                        _ReportDatas.CPAssemblyNumberKey = ResourceProvider.GetString("CPSerialNumber");
                        _ReportDatas.CPAssemblyNumberValue = CoreProcessorFinalAssemblyNumber.Value;
                    }
                }

                _SensorIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("SensorModel"), DataValue = deviceInfo.SensorModel });
                _SensorIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("SensorSerialNum"), DataValue = _dbContext.Report.SensorSerialNumber });

                _ReportDatas.SensorModelKey = ResourceProvider.GetString("SensorModel");
                _ReportDatas.SensorModelValue = deviceInfo.SensorModel;
                _ReportDatas.SensorSerialNumberKey = ResourceProvider.GetString("SensorSerialNum");
                _ReportDatas.SensorSerialNumberValue = _dbContext.Report.SensorSerialNumber;

                // On the new and SMV layouts, the CP unique ID row goes in the sensor block. On
                // the classic layout, it goes in the transmitter block.
                if (formatReport == "NewSmvReport" || IsMCSupported)
                {
                    _SensorIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CPUniqueID"), DataValue = _dbContext.Report.CPHartUniqueID });
                }
                else
                {
                    _DeviceIdentification.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CPUniqueID"), DataValue = _dbContext.Report.CPHartUniqueID });
                }

                if (formatReport == "NewSmvReport" || IsMCSupported)
                {
                    string TransmitterSoftwareRevision = string.Empty;
                    string CPSoftwareRevision = string.Empty;
                    // The transmitter revision falls back from the version-number item to the
                    // revision item when the first is blank. For codes 52, 54 and 55, the core
                    // processor row reuses TransmitterSoftwareVersionNumber. Other codes read
                    // Model700SoftwareRevision, from which GetData strips every X and x.
                    TransmitterSoftwareRevision = GetData("TransmitterSoftwareVersionNumber");
                    if (string.IsNullOrWhiteSpace(TransmitterSoftwareRevision))
                    {
                        TransmitterSoftwareRevision = GetData("TransmitterSoftwareRevision");
                    }
                    if (_Device.Identity.DeviceTypeCode == 52 || _Device.Identity.DeviceTypeCode == 54 || _Device.Identity.DeviceTypeCode == 55)
                        CPSoftwareRevision = GetData("TransmitterSoftwareVersionNumber");
                    else
                        CPSoftwareRevision = GetData("Model700SoftwareRevision");

                    // The transmitter revision row is added even when both items are blank. The
                    // core processor row is added only when its text is non-blank.
                    _VersionInformations.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("TransmitterRevision"), DataValue = TransmitterSoftwareRevision });

                    if (!string.IsNullOrWhiteSpace(CPSoftwareRevision) && CPSoftwareRevision != null)
                    {
                        _VersionInformations.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CoreProcessorRev"), DataValue = CPSoftwareRevision });
                    }

                    string ProlinkRevision = TestInfo?.ProlinkVersion;
                    if (!string.IsNullOrWhiteSpace(ProlinkRevision))
                    {
                        // Line breaks in the stored version text are removed, so the value prints
                        // as a single line in the version table.
                        ProlinkRevision = ProlinkRevision.Replace(Environment.NewLine, string.Empty);
                        _VersionInformations.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("ProlinkRevision"), DataValue = ProlinkRevision });
                    }
                }
            }

            _SensorConditions = new ObservableCollection<DataDictionary>();

            // Sensor condition items in display order. GSV flow appears only with the Gas feature,
            // and volume flow only with the Liquid feature. An item with no stored value adds no
            // row, because SetReportDatasource returns before adding.
            string[] itemnames = new string[] { "MassFlowRate", "VolumeFlowRate", "GSVRefVolumeFlowRate", "Density", "Temperature", "External_PressureInput" };

            foreach (var item in itemnames)
            {
                if (item == "GSVRefVolumeFlowRate" && !_Device.IsFeatureEnabled("Gas"))
                    continue;
                if (item == "VolumeFlowRate" && !_Device.IsFeatureEnabled("Liquid"))
                    continue;
                SetReportDatasource(item, "", "", ref _SensorConditions);
            }

            _FieldReferencePoint = new ObservableCollection<DataDictionary>();
            string MCValue = "";
            string MicroSecondUnitText = ResourceProvider.GetString("MicroSecondUnit");
            // Current zero is appended to the sensor conditions after the process values, with the
            // localized microsecond unit.
            SetReportDatasource("FlowSignalOffsetAtZeroFlow", "CurrentZero", MicroSecondUnitText, ref _SensorConditions);
            string PercentageText = ResourceProvider.GetString("Percent");
            MCValue = GetData("StiffnessLimitSetpoint");
            if (!string.IsNullOrEmpty(MCValue))
            {
                string limit = (Convert.ToDouble(GetData("StiffnessLimitSetpoint")) * 100).ToString();
                SetReportDatasourceFromValue(limit, "SpecLimit", PercentageText, ref _TestDefinition);
            }
            if (IsMCSupported)
            {
                SetReportDatasource("AIDriveGain", "DriveGain", PercentageText, ref _SensorConditions);
            }
            if (IsMCSupported)
            {
                // FRP devices show as-found and as-left inlet and outlet stiffness factors in the
                // field reference point set, with five decimals. Code 75 takes its as-left factors
                // from the DB_FRF_..._WATER_STIFF items. Other MC devices put the two meter
                // factors among the sensor conditions instead.
                if (_Device.IsFRPDevice || _Device.IsFRPLegacyDevice)
                {
                    SetReportDatasourceFromValue(GetData("SMVLPOMeterFactorAsFound"), "AsFoundInletStiffnessFactor", "", ref _FieldReferencePoint);
                    SetReportDatasourceFromValue(GetData("SMVRPOMeterFactorAsFound"), "AsFoundOutletStiffnessFactor", "", ref _FieldReferencePoint);
                    if (_Device.Identity.DeviceTypeCode == 75)
                    {
                        SetReportDatasourceFromValue(GetData("DB_FRF_LPO_WATER_STIFF"), "AsLeftInletStiffnessFactor", "", ref _FieldReferencePoint);
                        SetReportDatasourceFromValue(GetData("DB_FRF_RPO_WATER_STIFF"), "AsLeftOutletStiffnessFactor", "", ref _FieldReferencePoint);
                    }
                    else
                    {
                        SetReportDatasourceFromValue(GetData("SMVLPOMeterFactor"), "AsLeftInletStiffnessFactor", "", ref _FieldReferencePoint);
                        SetReportDatasourceFromValue(GetData("SMVRPOMeterFactor"), "AsLeftOutletStiffnessFactor", "", ref _FieldReferencePoint);
                    }
                }
                else
                {
                    SetReportDatasource("SMVLPOMeterFactor", string.Empty, string.Empty, ref _SensorConditions);
                    SetReportDatasource("SMVRPOMeterFactor", string.Empty, string.Empty, ref _SensorConditions);
                }
            }

            _TestConditions = new ObservableCollection<DataDictionary>();
            // Stored booleans become localized text: MC devices use "YesChanged"/"NoChange",
            // others use "Yes"/"No". Convert.ToBoolean accepts only "True" or "False" in any
            // letter case, so other stored text throws and ends the load.
            MCValue = GetData("ConfigChanged");
            if (!string.IsNullOrEmpty(MCValue))
            {
                string configChanged = string.Empty;
                if (IsMCSupported)
                {
                    configChanged = Convert.ToBoolean(MCValue) ? ResourceProvider.GetString("YesChanged") : ResourceProvider.GetString("NoChange");
                }
                else
                {
                    configChanged = Convert.ToBoolean(MCValue) ? ResourceProvider.GetString("Yes") : ResourceProvider.GetString("No");
                }
                SetReportDatasourceFromValue(configChanged, "ConfigurationChanged", "", ref _TestConditions);
                // The displayed text is kept for the later pass/fail row on the new layout and the
                // audit row on the SMV layout.
                configChangedAlarm = configChanged;

            }
            MCValue = GetData("ZeroChanged");
            if (!string.IsNullOrEmpty(MCValue))
            {
                string ZeroChanged = string.Empty;
                if (IsMCSupported)
                {
                    ZeroChanged = Convert.ToBoolean(MCValue) ? ResourceProvider.GetString("YesChanged") : ResourceProvider.GetString("NoChange");
                }
                else
                {
                    ZeroChanged = Convert.ToBoolean(MCValue) ? ResourceProvider.GetString("Yes") : ResourceProvider.GetString("No");
                }
                // For baseline reports where the zero calibration was skipped, the zero row shows
                // "NoChange" on MC devices or the not-applicable text on others, instead of the
                // stored flag. In every other case it shows the stored flag's text.
                if (_dbContext.Report.BaselineCount != null)
                {
                    MCValue = GetData("IsZeroCalSkipped");

                    if (!string.IsNullOrEmpty(MCValue) && Convert.ToBoolean(MCValue))
                    {
                        zeroChangedAlarm = IsMCSupported ? ResourceProvider.GetString("NoChange") : ResourceProvider.GetString("NotApplicable_MultiMatrix");
                    }
                    else
                    {
                        zeroChangedAlarm = ZeroChanged;
                    }
                }
                else
                {
                    zeroChangedAlarm = ZeroChanged;
                }
                SetReportDatasourceFromValue(zeroChangedAlarm, "ZeroChanged", "", ref _TestConditions);
            }


            _MVTestResults = new ObservableCollection<DataDictionary>();
            // The overall result and the run counter are recorded differently per layout. The SMV
            // layout puts the counter in the second info block and keeps Pass/Fail only in
            // ReportData and MvResult. The new layout lists only the counter in the results set.
            // The classic layout lists both the result and the counter there.
            MCValue = GetData("MVState");
            if (IsMCSupported)
            {
                if (!string.IsNullOrEmpty(MCValue))
                {
                    if (Convert.ToBoolean(MCValue))
                    {
                        MvResult = ResourceProvider.GetString("Pass");
                    }
                    else
                    {
                        MvResult = ResourceProvider.GetString("Fail");
                    }
                    _ReportDatas.MVResultKey = ResourceProvider.GetString("MeterVerification");
                    _ReportDatas.MVResultValue = MvResult;
                }

                _TestInfoDataSet2.Add(new DataDictionary()
                {
                    DataKey = ResourceProvider.GetString("RunCounter"),
                    DataValue = _dbContext.Report.RunNumber.ToString()
                });

                _ReportDatas.RunCounterKey = ResourceProvider.GetString("RunCounter");
                RunNumber = _dbContext.Report.RunNumber.ToString();
                _ReportDatas.RunCounterValue = _dbContext.Report.RunNumber.ToString();
            }
            else if (formatReport == "NewSmvReport")
            {

                if (!string.IsNullOrEmpty(MCValue))
                {
                    MvResult = Convert.ToBoolean(MCValue) ? ResourceProvider.GetString("Pass") : ResourceProvider.GetString("Fail");
                    _ReportDatas.MVResultKey = ResourceProvider.GetString("MeterVerification");
                    _ReportDatas.MVResultValue = MvResult;
                }

                // Online devices label the counter "MVRunCounter" and others "MeterVeriCounter".
                // The same localized key also goes to ReportData for the CSV.
                if (_DeviceInfo != null && _DeviceInfo.IsOnlineSupported)
                {
                    _MVTestResults.Add(new DataDictionary()
                    {
                        DataKey = ResourceProvider.GetString("MVRunCounter"),
                        DataValue = _dbContext.Report.RunNumber.ToString()
                    });
                    _ReportDatas.RunCounterKey = ResourceProvider.GetString("MVRunCounter");
                }
                else
                {
                    _MVTestResults.Add(new DataDictionary()
                    {
                        DataKey = ResourceProvider.GetString("MeterVeriCounter"),
                        DataValue = _dbContext.Report.RunNumber.ToString()
                    });
                    _ReportDatas.RunCounterKey = ResourceProvider.GetString("MeterVeriCounter");
                }
                RunNumber = _dbContext.Report.RunNumber.ToString();
                _ReportDatas.RunCounterValue = _dbContext.Report.RunNumber.ToString();
            }
            else
            {

                if (!string.IsNullOrEmpty(MCValue))
                {
                    MvResult = Convert.ToBoolean(MCValue) ? ResourceProvider.GetString("Pass") : ResourceProvider.GetString("Fail");
                    _MVTestResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MeterVerification"), DataValue = MvResult });
                    _ReportDatas.MVResultKey = ResourceProvider.GetString("MeterVerification");
                    _ReportDatas.MVResultValue = MvResult;
                }

                if (_DeviceInfo != null && _DeviceInfo.IsOnlineSupported)
                {
                    _MVTestResults.Add(new DataDictionary()
                    {
                        DataKey = ResourceProvider.GetString("MVRunCounter"),
                        DataValue = _dbContext.Report.RunNumber.ToString()
                    });
                    _ReportDatas.RunCounterKey = ResourceProvider.GetString("MVRunCounter");
                }
                else
                {
                    _MVTestResults.Add(new DataDictionary()
                    {
                        DataKey = ResourceProvider.GetString("MeterVeriCounter"),
                        DataValue = _dbContext.Report.RunNumber.ToString()
                    });
                    _ReportDatas.RunCounterKey = ResourceProvider.GetString("MeterVeriCounter");
                }
                RunNumber = _dbContext.Report.RunNumber.ToString();
                _ReportDatas.RunCounterValue = _dbContext.Report.RunNumber.ToString();
            }

            string SecondsText = ResourceProvider.GetString("Sec");



            _FlowConfigurations = new ObservableCollection<DataDictionary>();

            // Here the second argument gives the display label explicitly. It is used both as the
            // resource key and as the name of the ReportData Key/Value property pair.
            SetReportDatasource("FlowRateInternalDamping", "FlowDamping", SecondsText, ref _FlowConfigurations);
            SetReportDatasource("FlowCalFactor_Str10", "FlowCalibrationFactor", "", ref _FlowConfigurations);
            SetReportDatasource("MassRateFactor", "MassFactor", "", ref _FlowConfigurations);
            SetReportDatasource("DensityFactor", "DensityFactor", "", ref _FlowConfigurations);
            SetReportDatasource("VolumeRateFactor", "VolumeFactor", "", ref _FlowConfigurations);
            SetReportDatasource("FactoryFlowSignalOffsetAtZeroFlow", "FactoryZero", MicroSecondUnitText, ref _FlowConfigurations);

            // The temperature coefficients are read directly through GetData and added only when
            // non-blank. Unlike rows built by SetReportDatasource, they carry no unit text.
            if (formatReport == "NewSmvReport" || IsMCSupported)
            {
                string DensityTemperatureCoefficient = GetData("DensityTemperatureCoefficient");
                string FlowTemperatureCoefficient = GetData("AltusCompatibleFlowTempCoeff");

                if (!string.IsNullOrWhiteSpace(DensityTemperatureCoefficient))
                {
                    _FlowConfigurations.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("DensityTemperatureCoefficient"), DataValue = DensityTemperatureCoefficient });
                    _ReportDatas.DensityTemperatureCoefficientKey = ResourceProvider.GetString("DensityTemperatureCoefficient");
                    _ReportDatas.DensityTemperatureCoefficientValue = DensityTemperatureCoefficient;
                }
                if (!string.IsNullOrWhiteSpace(FlowTemperatureCoefficient))
                {
                    _FlowConfigurations.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("AltusCompatibleFlowTempCoeff"), DataValue = FlowTemperatureCoefficient });
                    _ReportDatas.AltusCompatibleFlowTempCoeffKey = ResourceProvider.GetString("AltusCompatibleFlowTempCoeff");
                    _ReportDatas.AltusCompatibleFlowTempCoeffValue = FlowTemperatureCoefficient;
                }
            }

            _DensityConfigurations = new ObservableCollection<DataDictionary>();

            string GramPerCm3UnitText = ResourceProvider.GetString("GramPerCm3Unit");

            SetReportDatasource("DensityInternalDamping", "DensityDamping", SecondsText, ref _DensityConfigurations);
            // K1 and K2 use the microsecond unit, and D1 and D2 use the grams-per-cubic-centimetre
            // unit, all localized through ResourceProvider.
            SetReportDatasource("DensityCalConstant1", "K1", MicroSecondUnitText, ref _DensityConfigurations);
            SetReportDatasource("DensityCalConstant2", "K2", MicroSecondUnitText, ref _DensityConfigurations);
            SetReportDatasource("Density1", "D1", GramPerCm3UnitText, ref _DensityConfigurations);
            SetReportDatasource("Density2", "D2", GramPerCm3UnitText, ref _DensityConfigurations);
            if (formatReport == "NewSmvReport" || IsMCSupported)
            {
                SetReportDatasource("DensityFDCalibration", "DensityFDCalibration", "", ref _DensityConfigurations);
            }
            RptViewer.LocalReport.EnableExternalImages = true;

            // Layout choice: MC devices get SMVReport, the new format gets NewSMVReport, and
            // everything else gets MVReport. The MC test comes first, so it wins over the format
            // setting.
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

            RptViewer.ZoomMode = ZoomMode.PageWidth;
            RptViewer.ShowFindControls = false;

            // Dataset names must match the datasets declared in the layout chosen above. The seven
            // SMV-only sets are bound only when that layout is in use.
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

            // Date and time come from the stored report timestamp and use the current culture's
            // long formats.
            DateTime time = _dbContext.Report.DateTime.Value;
            string date = time.ToLongDateString();
            string time1 = time.ToLongTimeString();

            string header = string.Empty;
            string header2 = string.Empty;

            // Headers: the first line depends on online mode. The second line is "field reference
            // point" when the note contains the localized marker text, "field baseline" for other
            // baseline reports, and "structural integrity method" otherwise.
            if (formatReport == "NewSmvReport" || IsMCSupported)
            {
                header = _DeviceInfo.IsOnlineSupported ? ResourceProvider.GetString("CoriolisSmartMeterVerification") : ResourceProvider.GetString("CoriolisMeterVerification");

                if (_dbContext.Report.BaselineCount != null)
                {
                    if (TestInfo != null && TestInfo.Note != null && TestInfo.Note.Contains(ResourceProvider.GetString("FieldReferencePointMVNote")))
                    {
                        header2 = ResourceProvider.GetString("FieldReferencePointHeader");

                    }
                    else
                    {
                        header2 = ResourceProvider.GetString("FieldBaselineHeader");
                    }
                    // Header2 is not set for MC devices below, so for an MC baseline report the
                    // second line is appended to the main header, separated by a space.
                    if (IsMCSupported)
                    {
                        header = header + " " + header2;
                    }
                }
                else
                {
                    header2 = ResourceProvider.GetString("StructualIntegrityMethod");
                }
            }
            else
            {
                header = _DeviceInfo.IsOnlineSupported ? ResourceProvider.GetString("SmartMeterVerification") : ResourceProvider.GetString("MeterVerification");

                if (_dbContext.Report.BaselineCount != null)
                {
                    header2 = ResourceProvider.GetString("FieldBaselineHeader");
                }
                else
                {
                    header2 = ResourceProvider.GetString("StructualIntegrityMethod");
                }
            }
            RptViewer.LocalReport.SetParameters(new ReportParameter("MainHeader", header));
            RptViewer.LocalReport.SetParameters(new ReportParameter("MvReportDate", date));
            RptViewer.LocalReport.SetParameters(new ReportParameter("MvReportTime", time1));
            if (!IsMCSupported)
                RptViewer.LocalReport.SetParameters(new ReportParameter("Header2", header2));
            // Any language other than zh-CHS passes "true" to the CalibriFont parameter.
            string flag = ProLinkSettings.Language == "zh-CHS" ? "false" : "true";

            RptViewer.LocalReport.SetParameters(new ReportParameter("CalibriFont", flag));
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
            // Non-MC layouts always get the customer signature label. MC layouts get it and the
            // witness label only when the matching setting is on.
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
                    // Non-MC devices on the new layout get eight category rows. Six are computed
                    // by Test* methods, which each reset and return the shared PassOrFail result.
                    // The other two come from the stored config and zero text.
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
                    // The SMV layout shows the overall result in its own set and five category
                    // rows. The config and zero text go to an audit set instead of the pass/fail
                    // rows.
                    _SMVResultPassOrFail.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("ReportParameterSMVResult"), DataValue = MvResult });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("SensorCircuits"), DataValue = TestSensor() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Transmitter_electronics"), DataValue = TestTransmitter() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("UserConfigCriticalAlarms"), DataValue = TestCritical() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MaintenanceAlarms"), DataValue = TestMaintenance() });
                    _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("OtherAlarms"), DataValue = TestOtherAlrms() });

                    // The SD card row applies to Gen5 devices and to codes 76 and 79, but never to
                    // code 78.
                    if (_Device.IsGen5Device || _Device.Identity.DeviceTypeCode == 76 || _Device.Identity.DeviceTypeCode == 79)
                    {
                        if (_Device.Identity.DeviceTypeCode != 78)
                        {
                            _PassOrFailResults.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("SDCardStatus"), DataValue = TestSDCardStatus() });
                        }

                    }
                    // Gen5 and FRP devices get a multiphase row. All of them except code 75 also
                    // get a flow range row, matching the HideFlowRangeTable flag set later.
                    if (_Device.IsGen5Device || _Device.IsFRPDevice)
                    {
                        _ProcessEffect.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("Multiphase_Severity"), DataValue = TestMultiPhase() });
                        if (_Device.Identity.DeviceTypeCode != 75)
                        {
                            _ProcessEffect.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("MCFlowRange"), DataValue = TestFlowRange() });
                        }

                    }
                    _ConfigZeroChanges.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("CalibrationCoefficientsAudit"), DataValue = ResourceProvider.GetString(configChangedAlarm) });
                    _ConfigZeroChanges.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("ZeroAudit"), DataValue = ResourceProvider.GetString(zeroChangedAlarm) });
                }

                // Schedule defaults: white and hidden. Only a positive hour count on an online
                // device shows a blue, visible next-test date.
                string nextscheduleColor = "White";
                string hideScheduleField = "true";
                if (_DeviceInfo.IsOnlineSupported)
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("offlineOronline", "online"));

                    if (isOnlineSupported != null && isOnlineSupported != string.Empty)
                    {
                        double hours = Convert.ToDouble(isOnlineSupported);
                        if (hours > 0)
                        {
                            DateTime suggesteddate = time.AddHours(hours);
                            scheduleTestDate = ResourceProvider.GetString("NextScheduledTest");
                            suggestedDate = suggesteddate.ToString();
                            nextscheduleColor = "Blue";
                            hideScheduleField = "false";
                        }
                        else
                        {
                            scheduleTestDate = ResourceProvider.GetString("NextSuggestedAction");
                            nextscheduleColor = "White";
                            hideScheduleField = "true";
                        }
                    }
                }
                else
                {
                    hideScheduleField = "true";
                    RptViewer.LocalReport.SetParameters(new ReportParameter("offlineOronline", "offline"));
                    scheduleTestDate = ResourceProvider.GetString("NextSuggestedAction");
                    suggestedDate = ResourceProvider.GetString("defaultScheduleText");
                    nextscheduleColor = "White";
                }
                if (IsMCSupported)
                {
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterPassHeader", ResourceProvider.GetString("Pass")));
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterYesChanged", ResourceProvider.GetString("YesChanged")));
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterNoChanged", ResourceProvider.GetString("NoChange")));

                    // The next-test row uses suggestedDate, which stays empty for online devices
                    // whose hour count is not positive.
                    _NextScheduleField.Add(new DataDictionary() { DataKey = ResourceProvider.GetString("NextScheduledTest"), DataValue = suggestedDate });
                }
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterPass", ResourceProvider.GetString("Pass")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterNotApplicable", ResourceProvider.GetString("NotApplicable_MultiMatrix")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterWarning", ResourceProvider.GetString("Warning")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFail", ResourceProvider.GetString("Fail")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterYes", ResourceProvider.GetString("Yes")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterNo", ResourceProvider.GetString("No")));

                if (IsMCSupported)
                {
                    // Baseline reports pass "true", so the layout hides the previous-results
                    // table.
                    string Baseline = "false";
                    if (_dbContext.Report.BaselineCount != null)
                    {
                        Baseline = "true";
                    }
                    RptViewer.LocalReport.SetParameters(new ReportParameter("ParameterHidePrevResults", Baseline));
                }

                RptViewer.LocalReport.SetParameters(new ReportParameter("HideSchedule", hideScheduleField));
                // The offlinepara parameter always receives "offline", whatever the device mode.
                // Online status travels in offlineOronline instead.
                RptViewer.LocalReport.SetParameters(new ReportParameter("offlinepara", "offline"));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ScheduleField", suggestedDate));
                RptViewer.LocalReport.SetParameters(new ReportParameter("scheduleLbl", scheduleTestDate));
                RptViewer.LocalReport.SetParameters(new ReportParameter("fieldColor", nextscheduleColor));
                RptViewer.LocalReport.SetParameters(new ReportParameter("MVStatus", ResourceProvider.GetString(MvResult)));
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

            string UserNote = string.Empty;
            if (IsMCSupported)
            {
                // The three flags use the same device tests as the rows above, so a table is
                // hidden exactly when its rows were not added.
                string HideMultiphase = _Device.IsGen5Device || _Device.IsFRPDevice ? "false" : "true";
                string HideFRP = _Device.IsFRPDevice || _Device.IsFRPLegacyDevice ? "false" : "true";
                string HideFlowRange = (_Device.IsGen5Device || _Device.IsFRPDevice) && _Device.Identity.DeviceTypeCode != 75 ? "false" : "true";
                RptViewer.LocalReport.SetParameters(new ReportParameter("HideFlowRangeTable", HideFlowRange));
                RptViewer.LocalReport.SetParameters(new ReportParameter("HideFlowMultiphaseTable", HideMultiphase));
                RptViewer.LocalReport.SetParameters(new ReportParameter("HideFRPTable", HideFRP));

                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterActionHeader", ResourceProvider.GetString("DescriptionOfResult")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterActionDesc", ResourceProvider.GetString("ReportActionDescription")));

                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterPassText", ResourceProvider.GetString("Pass")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterPassDesc", ResourceProvider.GetString("ReportPassDescription")));

                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFailText", ResourceProvider.GetString("Fail")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFailDesc", ResourceProvider.GetString("ReportFailDescription")));

                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterBackgroudHeader", ResourceProvider.GetString("Notes1Titlenew")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterBackgroudHeaderDesc", ResourceProvider.GetString("ReportBackground1Description")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterBackgroudHeaderDesc2", ResourceProvider.GetString("ReportBackground2Description")));

                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterMethodActionHeader", ResourceProvider.GetString("Notes2Titlenew")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterMethodActionHeaderDesc", ResourceProvider.GetString("ReportMethodDescription")));

                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFlowRange", ResourceProvider.GetString("ReportParameterFlowRange")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFlowRangeDesc", ResourceProvider.GetString("ReportParameterFlowRangeDesc")));

                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterOptimalFlow", ResourceProvider.GetString("ReportParameterOptimalFlow")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterOptimalFlowdes", ResourceProvider.GetString("ReportParameterOptimalFlowdes")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterOptimalFlowAction", ResourceProvider.GetString("Recommendations")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterOptimalFlowActionDesc", ResourceProvider.GetString("None")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterVerifyZero", ResourceProvider.GetString("ReportParameterVerifyZero")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportRecommendedActionHeader", ResourceProvider.GetString("ReportRecommendedActionHeader")));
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
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterSinglePhaseRecomDesc", ResourceProvider.GetString("None")));

                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamModerate", ResourceProvider.GetString("ReportParamModerate")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamModerateDesc", ResourceProvider.GetString("ReportParamModerateDesc")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamModerateRecom", ResourceProvider.GetString("Recommendations")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamModerateRecomDesc", ResourceProvider.GetString("ReportParamModerateRecomDesc")));

                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamSevere", ResourceProvider.GetString("ReportParamSevere")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamSevereDesc", ResourceProvider.GetString("ReportParamSevereDesc")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamSevereRecom", ResourceProvider.GetString("Recommendations")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamSevereRecomDesc", ResourceProvider.GetString("ReportParamSevereRecomDesc")));

                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterConfig", ResourceProvider.GetString("ReportParameterConfig")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterConfigDesc", ResourceProvider.GetString("ReportParameterConfigDesc")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterRecom", ResourceProvider.GetString("Recommendations")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterConfigRecomDesc", ResourceProvider.GetString("ReportParameterConfigRecomDesc")));

                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamZeroText", ResourceProvider.GetString("ReportParamZeroText")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamZeroDesc", ResourceProvider.GetString("ReportParamZeroDesc")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamZeroRecom", ResourceProvider.GetString("Recommendations")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamZeroRecomDesc", ResourceProvider.GetString("ReportParamZeroRecomDesc")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParamZeroRecommendation", ResourceProvider.GetString("ReportParamZeroRecommendation")));

                RptViewer.LocalReport.SetParameters(new ReportParameter("ParameterRunNumber", ResourceProvider.GetString("RunNumber")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ParameterDateTime", ResourceProvider.GetString("AlertDateTime")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ParameterResult", ResourceProvider.GetString("Result")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ParameterReason", ResourceProvider.GetString("Reason")));
            }
            else
            {
                // Non-MC layouts receive the notes text as one multi-line parameter built by
                // GetNoteText.
                UserNote = GetNoteText();
                RptViewer.LocalReport.SetParameters(new ReportParameter("MVUserNote", UserNote));
            }
            var path = ProLinkPath.ApplicationPath;
            string imgPath = null;
            // Image choice: MC devices use the stiffness chart when that setting is on, otherwise
            // CI.png when the confidence-interval setting is on. Non-MC devices always use the
            // stiffness chart. A non-empty image name selects MVReportChart.png, and an empty one
            // selects MVChart.png.
            if (ProLinkSettings.TubeStiffnessGraph && IsMCSupported)
            {
                imgPath = string.IsNullOrEmpty(image) ? "file://" + path + "\\" + "MVChart.png" : "file://" + path + "\\" + "MVReportChart.png";
            }
            else if (IsMCSupported && ProLinkSettings.TubeStiffnessConfidenceIntervals)
            {
                imgPath = "file://" + ProLink.Core.Util.ProLinkPath.ApplicationPath + "\\" + "CI.png";
            }
            else if (!IsMCSupported)
            {
                imgPath = string.IsNullOrEmpty(image) ? "file://" + path + "\\" + "MVChart.png" : "file://" + path + "\\" + "MVReportChart.png";
            }

            // When an MC device has neither chart setting enabled, ImgPath is passed as null.
            RptViewer.LocalReport.SetParameters(new ReportParameter("ImgPath", imgPath));
            RptViewer.RefreshReport();

            // Runs after the report has been refreshed. The IsOnlineSupported value used while
            // building this report is the one set from the timer item earlier in the method.
            _DeviceInfo.SetOnlineSupported(_Device.Identity.DeviceTypeCode, (decimal)_Device.Identity.SoftwareRevision);
        }

        #region check pass or fail of each category and saving values into graph
        /// <summary>
        /// Stored severity "2" gives Warning. Any other value, including an empty one, gives Pass.
        /// </summary>
        public string TestMultiPhase()
        {
            PassOrFail = "Pass";
            if (GetData("PhaseGeniusFlowSeverity") == "2")
            {
                PassOrFail = "Warning";
            }
            return ResourceProvider.GetString(PassOrFail);
        }
        /// <summary>
        /// Any of three bit tests raises a Warning. Example: Register5587 = 256 trips the 0x100
        /// test. Register5590 = 8 gives 8 &amp; 0x06 = 0, which does not trip. Text that does not
        /// parse counts as 0.
        /// </summary>
        public string TestSDCardStatus()
        {
            PassOrFail = "Pass";
            int.TryParse(GetData("Register5587"), out int reg5587);
            int.TryParse(GetData("Register5590"), out int reg5590);
            int.TryParse(GetData("Register5591"), out int reg5591);
            if ((reg5587 & 0x100) > 0 || (reg5590 & 0x06) > 0 || (reg5591 & 0x01) > 0)
            {
                PassOrFail = "Warning";
            }
            return ResourceProvider.GetString(PassOrFail);
        }
        /// <summary>
        /// Stored flow range status "1" gives Warning. Any other value gives Pass.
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
        #endregion

        /// <summary>
        /// Adds a row from a value the caller already has. The key is the localized itemName. When
        /// ReportData has both itemName+"Key" and itemName+"Value" properties, they are set as
        /// well; otherwise only the row is added.
        /// </summary>
        internal void SetReportDatasourceFromValue(string value, string itemName, string staticUnit, ref ObservableCollection<DataDictionary> collection)
        {
            try
            {
                // Empty values add nothing, so optional items simply leave their rows out.
                if (string.IsNullOrEmpty(value)) return;
                string parameterKey = ResourceProvider.GetString(itemName);
                // The unit is appended after a space even when it is empty, so a value "5" with no
                // unit is stored as "5 ".
                collection.Add(new DataDictionary() { DataKey = parameterKey, DataValue = (value + " " + staticUnit) });
                PropertyInfo propertyInfoIsCalibrationDeviceOrSensor = _ReportDatas.GetType().GetProperty(itemName + "Key");
                PropertyInfo propertyInfoIsCalibrationFactorOrSpan = _ReportDatas.GetType().GetProperty(itemName + "Value");
                if (propertyInfoIsCalibrationDeviceOrSensor != null && propertyInfoIsCalibrationFactorOrSpan != null)
                {
                    propertyInfoIsCalibrationDeviceOrSensor.SetValue(_ReportDatas, parameterKey, null);
                    propertyInfoIsCalibrationFactorOrSpan.SetValue(_ReportDatas, (value + " " + staticUnit), null);
                }
            }
            catch (Exception err)
            {
                log.Error("Exception Captured", err);
            }
        }

        /// <summary>
        /// Reads itemName through GetData and adds one row with a localized key and a value with
        /// its unit. It also mirrors the pair into ReportData through reflection. The staticUnit
        /// argument is used unless the stored unit code selects a special unit text.
        /// </summary>
        internal void SetReportDatasource(string itemName, string label, string staticUnit, ref ObservableCollection<DataDictionary> collection)
        {
            try
            {
                string value = GetData(itemName);
                string unitText = staticUnit;
                string parameterValue = "";
                string parameterKey = label;

                NDDADataItemDefinition dataItemDefinitionTag = _Device.NDDADeviceConfiguration.GetDataItemTag(itemName);
                NDDADataItemDefinition unitdefinitionTag = _Device.NDDADeviceConfiguration.GetUnitDefinitionForItem(itemName);
                if (unitdefinitionTag != null)
                {

                    MVData unitData = _dbContext.GetMVData(_dbContext.Report, unitdefinitionTag.Name);
                    if (unitData != null && unitData.Value != null)
                    {
                        // Unit codes are read from the stored unit item. Text that does not parse
                        // gives 0, which is then looked up like any other code.
                        ushort.TryParse(unitData.Value, out ushort unitValue);

                        // Unit code 253 takes the device's special unit string for the three flow
                        // items. If that string is empty, the lookup by code below still runs.
                        if (unitValue == 253)
                        {
                            switch (itemName)
                            {
                                case "MassFlowRate":
                                    unitText = GetData("SpecialMassFlowUnit_Str8"); break;
                                case "VolumeFlowRate":
                                    unitText = GetData("SpecialVolumeFlowUnit_Str8"); break;
                                case "GSVRefVolumeFlowRate":
                                    unitText = GetData("SpecialGSVFlowUnit_Str8"); break;
                            }
                        }
                        // Only when no unit is known yet does it fall back to the configuration's
                        // text for the code. A non-empty staticUnit therefore survives unless code
                        // 253 replaced it.
                        if (string.IsNullOrEmpty(unitText))
                        {
                            unitText = _Device.NDDADeviceConfiguration.GetUnitText(itemName, (int)unitValue);
                        }
                    }
                }

                // The unit lookup above runs first, so items without a value still query the unit
                // item, but they add no row.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                parameterValue = value;
                if (string.IsNullOrEmpty(parameterKey))
                {
                    // Without an explicit label, the key falls back to the data item definition's
                    // label and then to the item name itself. Either one is then looked up as a
                    // resource key.
                    parameterKey = dataItemDefinitionTag != null && !String.IsNullOrEmpty(dataItemDefinitionTag.Label) ? dataItemDefinitionTag.Label : itemName;

                }
                // GSV flow writes into the VolumeFlowRate Key/Value pair of ReportData. Because it
                // follows volume flow in the sensor-condition list, its values replace volume
                // flow's in the CSV when both are present.
                if (itemName == "GSVRefVolumeFlowRate")
                {
                    collection.Add(new DataDictionary() { DataKey = ResourceProvider.GetString(itemName), DataValue = (parameterValue + " " + ResourceProvider.GetString(unitText)) });

                    PropertyInfo propertyInfoIsCalibrationDeviceOrSensor = _ReportDatas.GetType().GetProperty("VolumeFlowRateKey");
                    PropertyInfo propertyInfoIsCalibrationFactorOrSpan = _ReportDatas.GetType().GetProperty("VolumeFlowRateValue");
                    propertyInfoIsCalibrationDeviceOrSensor.SetValue(_ReportDatas, ResourceProvider.GetString(itemName), null);
                    propertyInfoIsCalibrationFactorOrSpan.SetValue(_ReportDatas, (parameterValue + " " + ResourceProvider.GetString(unitText)), null);
                }
                else
                {
                    collection.Add(new DataDictionary() { DataKey = ResourceProvider.GetString(parameterKey), DataValue = (parameterValue + " " + ResourceProvider.GetString(unitText)) });
                    // When ReportData has no property with this name, SetValue is called on null
                    // and throws. The catch logs it, and the row already added above stays in the
                    // collection.
                    PropertyInfo propertyInfoIsCalibrationDeviceOrSensor = _ReportDatas.GetType().GetProperty(parameterKey + "Key");
                    PropertyInfo propertyInfoIsCalibrationFactorOrSpan = _ReportDatas.GetType().GetProperty(parameterKey + "Value");
                    propertyInfoIsCalibrationDeviceOrSensor.SetValue(_ReportDatas, ResourceProvider.GetString(parameterKey), null);
                    propertyInfoIsCalibrationFactorOrSpan.SetValue(_ReportDatas, (parameterValue + " " + ResourceProvider.GetString(unitText)), null);
                }
            }
            catch (Exception err)
            {
                log.Error("Exception Captured", err);
            }
        }

        /// <summary>
        /// Builds the notes block for non-MC layouts in three variants: online with the new format,
        /// online with the classic format, and offline. The offline variant swaps in the "Offline"
        /// paragraphs but shares Notes2Para3.
        /// </summary>
        private string GetNoteText()
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (_DeviceInfo.IsOnlineSupported)
            {
                if (formatReport == "NewSmvReport")
                {
                    stringBuilder.AppendLine(ResourceProvider.GetString("Notes1Titlenew"));
                    stringBuilder.AppendLine("");
                    stringBuilder.AppendLine(ResourceProvider.GetString("Notes1Para1"));
                    stringBuilder.AppendLine(ResourceProvider.GetString("Notes1Para2"));
                    stringBuilder.AppendLine("");
                    stringBuilder.AppendLine(ResourceProvider.GetString("Notes2Titlenew"));
                    stringBuilder.AppendLine("");
                    stringBuilder.AppendLine(ResourceProvider.GetString("Notes2Para1new"));
                    stringBuilder.AppendLine(ResourceProvider.GetString("Notes2Para2new"));
                    stringBuilder.AppendLine(ResourceProvider.GetString("Notes2Para3new"));
                    stringBuilder.AppendLine(ResourceProvider.GetString("Notes2Para4new"));
                    stringBuilder.AppendLine("");
                    stringBuilder.AppendLine(ResourceProvider.GetString("Notes3Titlenew"));
                    stringBuilder.AppendLine("");
                    stringBuilder.AppendLine(ResourceProvider.GetString("Notes3Para1new"));
                    stringBuilder.AppendLine(ResourceProvider.GetString("Notes3Para2new"));
                    stringBuilder.AppendLine(ResourceProvider.GetString("Notes3Para3new"));
                    return stringBuilder.ToString();
                }

                stringBuilder.AppendLine("NOTES");
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine("1." + ResourceProvider.GetString("Notes1Title"));
                stringBuilder.AppendLine("");
                // Each paragraph ends with "\n" before AppendLine adds its own line break, so
                // every paragraph is followed by a blank line.
                stringBuilder.AppendLine(ResourceProvider.GetString("Notes1Para1") + "\n");
                stringBuilder.AppendLine(ResourceProvider.GetString("Notes1Para2") + "\n");
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine("2." + ResourceProvider.GetString("Notes2Title"));
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine(ResourceProvider.GetString("Notes2Para1") + "\n");
                stringBuilder.AppendLine(ResourceProvider.GetString("Notes2Para2") + "\n");
                stringBuilder.AppendLine(ResourceProvider.GetString("Notes2Para3") + "\n");
                stringBuilder.AppendLine(ResourceProvider.GetString("Notes2Para4") + "\n");
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine("3." + ResourceProvider.GetString("Notes3Title"));
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine(ResourceProvider.GetString("Notes3Para1") + "\n");
                stringBuilder.AppendLine(ResourceProvider.GetString("Notes3Para2") + "\n");
                return stringBuilder.ToString();
            }

            stringBuilder.AppendLine("NOTES");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("1." + ResourceProvider.GetString("Notes1Title"));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(ResourceProvider.GetString("Notes1Para1") + "\n");
            stringBuilder.AppendLine(ResourceProvider.GetString("Notes1Para2Offline") + "\n");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("2." + ResourceProvider.GetString("Notes2Title"));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(ResourceProvider.GetString("Notes2Para1Offline") + "\n");
            stringBuilder.AppendLine(ResourceProvider.GetString("Notes2Para2Offline") + "\n");
            stringBuilder.AppendLine(ResourceProvider.GetString("Notes2Para3") + "\n");
            stringBuilder.AppendLine(ResourceProvider.GetString("Notes2Para4Offline") + "\n");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("3." + ResourceProvider.GetString("Notes3Title"));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(ResourceProvider.GetString("Notes3Para1Offline") + "\n");
            stringBuilder.AppendLine(ResourceProvider.GetString("Notes3Para2Offline") + "\n");
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns the stored value of an item for the current report, formatted as the device
        /// would display it. It returns "" when the item was not stored, and every caller treats ""
        /// or blank as "not present".
        /// </summary>
        internal string GetData(string ItemName)
        {
            var mvData = _dbContext.GetMVData(_dbContext.Report, ItemName);
            if (mvData != null)
            {

                var dataItemDefinition = _Device.GetDataItemDefinition(ItemName);
                if (dataItemDefinition != null)
                {
                    object nativeValue;
                    // The stored text is converted to the definition's native type and then passed
                    // through the device formatter named in that definition.
                    LanguageNeutralConvertor.ConvertValueToNativeType(dataItemDefinition.DataType, mvData.Value, out nativeValue);
                    var formatter = dataItemDefinition.Formatter;
                    var valueFormatter = _Device.GetFormatter(formatter);
                    var returnValue = valueFormatter.Format(nativeValue, "");
                    // On FRP devices, the stiffness factor items are formatted with "0.00000", so
                    // they always show five decimals.
                    if (ItemName == "SMVLPOMeterFactorAsFound" || ItemName == "SMVRPOMeterFactorAsFound" || ItemName == "SMVLPOMeterFactor" || ItemName == "SMVRPOMeterFactor" || ItemName == "DB_FRF_LPO_WATER_STIFF" || ItemName == "DB_FRF_RPO_WATER_STIFF")
                    {
                        if (_Device.IsFRPDevice || _Device.IsFRPLegacyDevice)
                        {
                            returnValue = valueFormatter.Format(nativeValue, "0.00000");
                        }
                    }
                    // Every X and x is removed from the revision text: a formatted "2.1x" becomes
                    // "2.1".
                    if (ItemName == "Model700SoftwareRevision")
                    {
                        if (returnValue.Contains("X"))
                        { returnValue = returnValue.Replace("X", string.Empty); }
                        if (returnValue.Contains("x"))
                        { returnValue = returnValue.Replace("x", string.Empty); }

                    }
                    return returnValue;
                }
                // Items without a definition are returned as their raw stored value converted with
                // the fixed en-US culture.
                return Convert.ToString(mvData.Value, Info);
            }

            return "";
        }

        /// <summary>
        /// Returns the folder ApplicationPath\MeterVerification\&lt;tag&gt;-&lt;sensor
        /// serial&gt;-&lt;run&gt;, or "" when the device, device data, context or report is
        /// missing. Example: tag "FT-101 ", serial "12345" and run 7 give "FT-101-12345-7".
        /// </summary>
        public string GetFileName()
        {
            string filepath = string.Empty;
            string fileName = string.Empty;
            string filename = string.Empty;
            if (_Device != null && _DeviceInfo != null && _dbContext != null && _dbContext.Report != null)
            {
                filepath = ProLinkPath.ApplicationPath + "\\MeterVerification\\";
                fileName = _Device.Identity.DeviceTag.Trim() + "-" + _DeviceInfo.SensorSerialNumber + "-" + _dbContext.Report.RunNumber.ToString();
                filename = RemoveInvalidFileNameChars(fileName);
                filepath = filepath + filename.Trim();
            }
            return filepath;
        }

        private string RemoveInvalidFileNameChars(string fileName)
        {
            // Regex.Escape makes the nine characters safe inside a character class, and every
            // occurrence is removed. A tag "A/B" becomes "AB".
            Regex regex = new Regex(string.Format("[{0}]", Regex.Escape(@"<>:""/\|?*")));
            return regex.Replace(fileName, string.Empty);
        }

        /// <summary>
        /// Creates the report folder if needed, writes Report.PDF and then Report.csv, and copies
        /// the device log into the folder. Any exception is logged and not rethrown. A PDF failure
        /// therefore also skips the CSV and the copy.
        /// </summary>
        public void GetOrCreateFolderPath(ReportViewer RptViewer)
        {
            var filepath = GetFileName();
            string CsvLogFileName = filepath + "\\SMVFieldReferencePoint.csv";
            try
            {
                if (!string.IsNullOrWhiteSpace(filepath))
                {
                    if (!Directory.Exists(filepath))
                    {
                        Directory.CreateDirectory(filepath);
                    }
                    SaveReportToPDF(filepath, RptViewer);
                    ExportCSV(filepath);
                    // A log file anywhere other than this folder's SMVFieldReferencePoint.csv is
                    // copied as SMVFieldBaseline.csv. A log that already is that file keeps the
                    // reference-point name, and the equality test below then skips the copy.
                    if (!string.IsNullOrWhiteSpace(_Device.Identity.logPath) && _Device.Identity.logPath != CsvLogFileName)
                    {
                        filepath = filepath + "\\SMVFieldBaseline.csv";
                    }
                    else
                    {
                        filepath = CsvLogFileName;
                    }
                    if (!string.IsNullOrWhiteSpace(_Device.Identity.logPath) && _Device.Identity.logPath != filepath)
                    {
                        // File.Copy without the overwrite flag throws when the target already
                        // exists, for example when the same run is saved twice. The catch above
                        // logs it.
                        File.Copy(_Device.Identity.logPath, filepath);
                    }
                }
            }
            catch (Exception except)
            {
                log.Error("Error while saving meter verification result to PDF, CSV and copying fieldbaseline.csv" + except.Message);
            }
        }

        /// <summary>
        /// Renders the current LocalReport to PDF bytes and writes them to Report.PDF in the given
        /// folder. FileMode.Create replaces an existing file. The report must already be loaded, or
        /// there is nothing meaningful to render.
        /// </summary>
        public void SaveReportToPDF(string filePath, ReportViewer RptViewer)
        {
            // The thread culture is captured before rendering and written back afterwards, so the
            // thread has the same culture when the method returns as when it started.
            var cultureInfo = CultureInfo.CurrentCulture;
            filePath = filePath + "\\Report.PDF";
            Warning[] warning;

            string[] streamids;
            string mimeType, encoding, filenameExtension;
            byte[] bytes = RptViewer.LocalReport.Render(
                "PDF", null, out mimeType, out encoding, out filenameExtension,
                out streamids, out warning);

            if (!string.IsNullOrEmpty(filePath))
            {
                FileStream stream = new FileStream(filePath, FileMode.Create);
                stream.Write(bytes, 0, bytes.Length);
                stream.Dispose();
                stream.Close();
            }
            System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
        }

        /// <summary>
        /// Fills a StringTemplate text file with _ReportDatas and writes the result as Report.csv.
        /// The template matches the format setting. It needs a completed load for the fields to be
        /// filled, and any error is logged and not rethrown.
        /// </summary>
        public void ExportCSV(string filePath)
        {
            try
            {
                filePath = filePath + "\\Report.csv";

                // The output is written as UTF-16 (Encoding.Unicode), with append set to false, so
                // an existing Report.csv is replaced.
                StreamWriter outputFile = new StreamWriter(filePath, false, Encoding.Unicode);
                StreamReader templateFile = null;
                if (formatReport == "NewSmvReport")
                {
                    templateFile = new StreamReader(ProLinkPath.GetAbsoultePath("Repositories\\NewMVReportTemplate.txt"));
                }
                else
                {
                    templateFile = new StreamReader(ProLinkPath.GetAbsoultePath("Repositories\\MVReportTemplate.txt"));
                }
                // The whole ReportData object is exposed to the template under the attribute name
                // "ReportData", so template field references must match its property names.
                StringTemplate stringTemplate = new StringTemplate(templateFile.ReadToEnd());
                stringTemplate.SetAttribute("ReportData", _ReportDatas);
                string reportContent = stringTemplate.ToString();

                outputFile.Write(reportContent);
                outputFile.Dispose();
                outputFile.Close();
            }
            catch (Exception err)
            {
                log.Error("Exception Captured", err);
            }
        }

        /// <summary>
        /// Draws the trend chart in an off-screen window and saves it as a PNG in the application
        /// folder. The file names must match those the load puts in ImgPath: CI.png for the
        /// confidence-interval path and MVReportChart.png otherwise. Errors are logged and not
        /// rethrown.
        /// </summary>
        private void UpdateTrendGraph(List<MVReport> reportCollection)
        {
            try
            {
                if (IsMCSupported && ProLinkSettings.TubeStiffnessConfidenceIntervals)
                {
                    var confidenceIntervalGraph = new ConfidenceIntervalGraph(_dbContext, _Device);
                    confidenceIntervalGraph.RefreshGraph(reportCollection);
                    SetWindowParams(confidenceIntervalGraph);
                    SaveUsingEncoder(ProLink.Core.Util.ProLinkPath.ApplicationPath + "\\CI.png", confidenceIntervalGraph.SciChartArea, new PngBitmapEncoder());
                    confidenceIntervalGraph.Close();
                }
                else
                {
                    // The Pego control gets a fixed 550 by 300 size before MVGraphSetting draws
                    // into it. It is disposed at the end of this branch.
                    mvGraph = new Gigasoft.ProEssentials.Pego();
                    mvGraph.Height = 300;
                    mvGraph.Width = 550;

                    _GraphSettings = new MVGraphSetting(_DeviceInfo, mvGraph, _dbContext, ResourceProvider, _Device, IsMCSupported);
                    // Online devices and offline devices feed the same collection through
                    // different graph routines, which also set the header texts read just below.
                    if (_DeviceInfo.IsOnlineSupported)
                    {
                        _GraphSettings.OnlineSupport(reportCollection);
                    }
                    else
                    {
                        _GraphSettings.OfflineDevice(reportCollection);
                    }
                    var stiffnessIntervalGraph = new StiffnessIntervalGraph(ResourceProvider, _Device);
                    stiffnessIntervalGraph.UpdateGraph();
                    stiffnessIntervalGraph.Header1.Text = _GraphSettings.Header;
                    stiffnessIntervalGraph.SubHeader1.Text = _GraphSettings.SubHeader1;
                    stiffnessIntervalGraph.SubHeader2.Text = _GraphSettings.SubHeader2;

                    // The window has to be shown before saving, because SaveUsingEncoder sizes the
                    // bitmap from the chart area's ActualWidth and ActualHeight, which are only
                    // set after layout.
                    SetWindowParams(stiffnessIntervalGraph);
                    SaveUsingEncoder(ProLink.Core.Util.ProLinkPath.ApplicationPath + "\\MVReportChart.png", stiffnessIntervalGraph.PegoChartArea, new PngBitmapEncoder());
                    stiffnessIntervalGraph.Close();
                    mvGraph.Dispose();
                }
            }
            catch (Exception exp)
            {
                log.Error("Meter Verification Test result page UpdateView fuction error", exp);
            }
        }

        /// <summary>
        /// Opens a window at 665 by 520 that cannot be seen: fully transparent, frameless and left
        /// off the taskbar. This lets a chart lay itself out without appearing to the user.
        /// </summary>
        public void SetWindowParams(Window wnd)
        {
            wnd.Width = 665;
            wnd.Height = 520;
            wnd.ShowInTaskbar = false;
            // WPF requires WindowStyle.None whenever AllowsTransparency is true, so this
            // assignment has to come before the transparency flag.
            wnd.WindowStyle = WindowStyle.None;
            wnd.AllowsTransparency = true;
            wnd.Opacity = 0; //making window visiblity off
            try
            {
                // If Show fails, the error is only logged, and the caller still tries to save and
                // close the window.
                wnd.Show();
            }
            catch (Exception exp)
            {
                log.Error("Exception Occured while generating a Pego Chart report for Old SMV Graph", exp);
            }
        }

        #region Check Pass or Fail of MC Advance matrices

        /// <summary>
        /// Returns Pass when any of the three stiffness items is blank. When all three are present,
        /// Pass needs a non-zero setpoint and both out-of-limit values exactly 0; anything else is
        /// a Warning. Parsing uses the invariant culture. A parse error is logged and leaves the
        /// earlier "Pass".
        /// </summary>
        public string TestStiffness()
        {
            try
            {
                var LPOStiffness = 0.0;
                var RPOStiffness = 0.0;
                PassOrFail = "Pass";
                string StiffnessLimitSetpoint = GetData("StiffnessLimitSetpoint");
                string StiffnessOutOfLimitsLPO = GetData("StiffnessOutOfLimitsLPO");
                string StiffnessOutOfLimitsRPO = GetData("StiffnessOutOfLimitsRPO");

                if (!string.IsNullOrWhiteSpace(StiffnessOutOfLimitsLPO) && !string.IsNullOrWhiteSpace(StiffnessOutOfLimitsRPO) && !string.IsNullOrWhiteSpace(StiffnessLimitSetpoint))
                {
                    double stiffnessLimitSetpoint = double.Parse(StiffnessLimitSetpoint, System.Globalization.CultureInfo.InvariantCulture);
                    LPOStiffness = double.Parse(StiffnessOutOfLimitsLPO, System.Globalization.CultureInfo.InvariantCulture);
                    RPOStiffness = double.Parse(StiffnessOutOfLimitsRPO, System.Globalization.CultureInfo.InvariantCulture);
                    if (stiffnessLimitSetpoint != 0 && LPOStiffness == 0 && RPOStiffness == 0)
                    {
                        PassOrFail = "Pass";
                    }
                    else
                    {
                        PassOrFail = "Warning";
                    }
                }
            }
            catch (Exception err)
            {
                log.Error(err.Message);
            }
            return ResourceProvider.GetString(PassOrFail);
        }

        public string TestSensor()
        {
            PassOrFail = "Pass";
            int reg20 = 0;//byStatus00
            int reg22 = 0;//byStatus02
            int reg24 = 0;//byStatus04
            int reg25 = 0;//byStatus05
            int reg33 = 0;//byStatus01

            // Sensor status masks are chosen here rather than in AssignValues: one set for codes
            // 70, 76 and 79 and another for every other code. They are reassigned on each call.
            if (_Device.Identity.DeviceTypeCode == 70 || _Device.Identity.DeviceTypeCode == 76 || _Device.Identity.DeviceTypeCode == 79)
            {
                cmpSenstatus0 = 0x08;
                cmpSenstatus2 = 0x03;
                cmpSenstatus4 = 0x02;
                cmpSenstatus5 = 0x04;
                cmpSenstatus1 = 0;
            }
            else
            {
                cmpSenstatus0 = 0x42;
                cmpSenstatus2 = 0;
                cmpSenstatus4 = 0;
                cmpSenstatus5 = 0;
                cmpSenstatus1 = 0x20;
            }
            string byStatus00 = GetData("byStatus00");
            string byStatus01 = GetData("byStatus01");
            string byStatus02 = GetData("byStatus02");
            string byStatus04 = GetData("byStatus04");
            string byStatus05 = GetData("byStatus05");

            if (!string.IsNullOrWhiteSpace(byStatus00))
            {
                // Convert.ToInt32 throws on text that is not a plain integer. The exception leaves
                // this method and, during a load, ends it.
                reg20 = Convert.ToInt32(byStatus00);
            }

           if (!string.IsNullOrWhiteSpace(byStatus01))
            {
                reg33 = Convert.ToInt32(byStatus01);
            }

            if (!string.IsNullOrWhiteSpace(byStatus02))
            {
                reg22 = Convert.ToInt32(byStatus02);
            }
            if (!string.IsNullOrWhiteSpace(byStatus04))
            {
                reg24 = Convert.ToInt32(byStatus04);
            }
            if (!string.IsNullOrWhiteSpace(byStatus05))
            {
                reg25 = Convert.ToInt32(byStatus05);
            }


            // The status-byte group can only raise a Warning. Example for the second set:
            // byStatus00 = 2 gives 2 & 0x42 = 2, so the result is Warning.
            if ((reg20 & cmpSenstatus0) > 0 || (reg22 & cmpSenstatus2) > 0 || (reg24 & cmpSenstatus4) > 0 || (reg25 & cmpSenstatus5) > 0 || (reg33 & cmpSenstatus1) > 0)
            {
                PassOrFail = "Warning";
            }

            int reg422 = 0; //Register422
            int reg420 = 0; //Register 420
            int reg433 = 0;
            int reg419 = 0;

            // The register group uses fixed masks for every device and runs after the status
            // check, so its Fail overrides a Warning. Example: Register420 = 32 gives 32 & 0x20 =
            // 32, so the result is Fail.
            cmpSenreg433 = 0x08;
            cmpSenreg422 = 0x0c;
            cmpSenreg420 = 0x20;
            cmpSenreg419 = 0x0;
            string register433 = GetData("Register433");
            string register419 = GetData("Register419");
            string register420 = GetData("Register420");
            string register422 = GetData("Register422");

            if (!string.IsNullOrWhiteSpace(register433))
            {
                reg433 = Convert.ToInt32(register433);
            }
            if (!string.IsNullOrWhiteSpace(register419))
            {
                reg419 = Convert.ToInt32(register419);
            }
            if (!string.IsNullOrWhiteSpace(register422))
            {
                reg422 = Convert.ToInt32(register422);
            }
            if (!string.IsNullOrWhiteSpace(register420))
            {
                reg420 = Convert.ToInt32(register420);
            }

            if ((reg433 & cmpSenreg433) > 0 || (reg422 & cmpSenreg422) > 0 || (reg420 & cmpSenreg420) > 0 || (reg419 & cmpSenreg419) > 0)
            {
                PassOrFail = "Fail";
            }
            return ResourceProvider.GetString(PassOrFail);
        }

        /// <summary>
        /// Checks two groups of transmitter registers against the family masks set by AssignValues.
        /// Both groups can only raise a Warning, so the result is Pass or Warning.
        /// </summary>
        public string TestTransmitter()
        {
            PassOrFail = "Pass";
            int reg20 = 0; //Register20
            int reg24 = 0; //Register24
            int reg23 = 0; //byStatus03
            int reg86 = 0; //Conditionword4
            int reg87 = 0; //Conditionword5

            string byStatus00 = GetData("byStatus00");
            string byStatus04 = GetData("byStatus04");
            string byStatus03 = GetData("byStatus03");
            string Conditionword4 = GetData("Conditionword4");
            string Conditionword5 = GetData("Conditionword5");

            if (!string.IsNullOrWhiteSpace(byStatus00))
            {
                reg20 = Convert.ToInt32(byStatus00);
            }
            if (!string.IsNullOrWhiteSpace(byStatus04))
            {
                reg24 = Convert.ToInt32(byStatus04);
            }
            if (!string.IsNullOrWhiteSpace(byStatus03))
            {
                reg23 = Convert.ToInt32(byStatus03);
            }
            if (!string.IsNullOrWhiteSpace(Conditionword4))
            {
                reg86 = Convert.ToInt32(Conditionword4);
            }
            if (!string.IsNullOrWhiteSpace(Conditionword5))
            {
                reg87 = Convert.ToInt32(Conditionword5);
            }

            // Example with the code 39/41 table: byStatus03 = 4 gives 4 & 212 = 4, so the result
            // is Warning. byStatus00 = 1 gives 1 & 2 = 0, which does not trip.
            if ((reg20 & cmpTstatus0) > 0 || (reg24 & cmpTstatus4) > 0
                || (reg23 & cmpTstatus3) > 0 || (reg86 & cmpTcndtnWrd4) > 0
                || (reg87 & cmpTcndtnWrd5) > 0)
            {
                PassOrFail = "Warning";
            }

            int reg433 = 0; //Register 433
            int reg424 = 0; //Register 424
            int reg422 = 0; //Register 422
            int reg420 = 0; //Register 420
            int reg421 = 0; //Regiser 421
            int reg419 = 0;
            int reg5589 = 0;

            string register433 = GetData("Register433");
            string register424 = GetData("Register424");
            string register420 = GetData("Register420");
            string register422 = GetData("Register422");
            string register421 = GetData("Register421");
            string register419 = GetData("Register419");
            string Register5589 = GetData("Register5589");

            if (!string.IsNullOrWhiteSpace(Register5589))
            {
                reg5589 = Convert.ToInt32(Register5589);
            }

            if (!string.IsNullOrWhiteSpace(register433))
            {
                reg433 = Convert.ToInt32(register433);
            }
            if (!string.IsNullOrWhiteSpace(register424))
            {
                reg424 = Convert.ToInt32(register424);
            }
            if (!string.IsNullOrWhiteSpace(register421))
            {
                reg421 = Convert.ToInt32(register421);
            }
            if (!string.IsNullOrWhiteSpace(register422))
            {
                reg422 = Convert.ToInt32(register422);
            }
            if (!string.IsNullOrWhiteSpace(register420))
            {
                reg420 = Convert.ToInt32(register420);
            }
            if (!string.IsNullOrWhiteSpace(register419))
            {
                reg419 = Convert.ToInt32(register419);
            }

            // Example: Register433 = 4 gives 4 & cmpT433 (4) = 4, so the result is Warning. Masks
            // the family table left at 0, such as cmpT419 outside the 5700 group, never trip.
            if ((reg433 & cmpT433) > 0 || (reg421 & cmpT421) > 0 || (reg422 & cmpT422) > 0
                || (reg420 & cmpT420) > 0 || (reg424 & cmpT424) > 0 || (reg419 & cmpT419) > 0 || (reg5589 & cmpTreg5589) > 0)
            {
                PassOrFail = "Warning";
            }
            return ResourceProvider.GetString(PassOrFail);
        }

        /// <summary>
        /// Compares the whole DeviceFaultStatus value rather than a bit. Gen5 and FRP devices fail
        /// at 6, and all others fail at 1. Example: a non-Gen5 device storing "1" gives Fail, while
        /// a Gen5 device storing "1" passes.
        /// </summary>
        public string TestCritical()
        {
            PassOrFail = "Pass";
            int reg24762 = 0; //Device Fault Status
            string deviceFaultStatus = GetData("DeviceFaultStatus");
            if (!string.IsNullOrWhiteSpace(deviceFaultStatus))
            {
                reg24762 = Convert.ToInt32(deviceFaultStatus);
            }
            if (_Device.IsGen5Device || _Device.IsFRPDevice)
            {
                if (reg24762 == 6)
                    PassOrFail = "Fail";
            }
            else if (reg24762 == 1)
            {
                PassOrFail = "Fail";
            }
            // MC devices report a critical fault as Warning, so on the SMV layout this row never
            // shows Fail.
            if (IsMCSupported && PassOrFail == "Fail")
            {
                PassOrFail = "Warning";
            }
            return ResourceProvider.GetString(PassOrFail);
        }

        /// <summary>
        /// Checks status bytes, a condition word and three registers against the maintenance masks.
        /// Any hit gives Warning. Example with the code 36/38/42/361 table: byStatus15 = 2 gives 2
        /// &amp; 50 = 2, and Register422 = 1 gives 1 &amp; 323 = 1; either one raises Warning.
        /// </summary>
        public string TestMaintenance()
        {
            PassOrFail = "Pass";
            int reg25 = 0; //Register byStatus05
            int reg35 = 0; //Register byStatus15
            int reg87 = 0; //Register Conditionword5
            string byStatus05 = GetData("byStatus05"); //Register byStatus05
            string byStatus15 = GetData("byStatus15"); //Register byStatus15
            string conditionword5 = GetData("Conditionword5");//Register Conditionword5

            if (!string.IsNullOrWhiteSpace(byStatus05))
            {
                reg25 = Convert.ToInt32(byStatus05);
            }
            if (!string.IsNullOrWhiteSpace(byStatus15))
            {
                reg35 = Convert.ToInt32(byStatus15);
            }
            if (!string.IsNullOrWhiteSpace(conditionword5))
            {
                reg87 = Convert.ToInt32(conditionword5);
            }

            if ((reg35 & cmpMstatus15) > 0 || (reg25 & cmpMstatus5) > 0 || (reg87 & cmpMcndwrd5) > 0)
            {
                PassOrFail = "Warning";
            }

            int reg421 = 0; //Register 421
            int reg422 = 0; //Register422
            int reg5590 = 0; //Register 5590

            string register422 = GetData("Register422");  //Register422
            string register421 = GetData("Register421");  //Register 421         
            string register5590 = GetData("Register5590");  //Register 5590

            if (!string.IsNullOrWhiteSpace(register421))
            {
                reg421 = Convert.ToInt32(register421);
            }
            if (!string.IsNullOrWhiteSpace(register422))
            {
                reg422 = Convert.ToInt32(register422);
            }
            // Unlike the other registers, Register5590 is parsed with TryParse, so blank or
            // non-numeric text gives 0 instead of throwing.
            int.TryParse(register5590, out reg5590);

            if ((reg421 & cmpMreg421) > 0 || (reg422 & cmpMreg422) > 0 || (reg5590 & cmpMreg5590) > 0)
            {
                PassOrFail = "Warning";
            }
            return ResourceProvider.GetString(PassOrFail);
        }

        /// <summary>
        /// Checks status bytes, a condition word and three registers against the other-alarm masks,
        /// and any hit gives Warning. Register5589 is tested with cmpOreg5590, which only the gen5
        /// and code 72/78 tables set.
        /// </summary>
        public string TestOtherAlrms()
        {
            PassOrFail = "Pass";
            int reg20 = 0; // Register20
            int reg21 = 0; // Register21
            int reg25 = 0; // Register25 
            int reg38 = 0; //Register 38
            int reg87 = 0; //Register 87

            string byStatus00 = GetData("byStatus00");
            string byStatus01 = GetData("byStatus01");
            string byStatus05 = GetData("byStatus05");
            string byStatus14 = GetData("byStatus14");
            string conditionword5 = GetData("Conditionword5");

            if (!string.IsNullOrWhiteSpace(conditionword5))
            {
                reg87 = Convert.ToInt32(conditionword5);
            }
            if (!string.IsNullOrWhiteSpace(byStatus00))
            {
                reg20 = Convert.ToInt32(byStatus00);
            }
            if (!string.IsNullOrWhiteSpace(byStatus01))
            {
                reg21 = Convert.ToInt32(byStatus01);
            }
            if (!string.IsNullOrWhiteSpace(byStatus05))
            {
                reg25 = Convert.ToInt32(byStatus05);
            }
            if (!string.IsNullOrWhiteSpace(byStatus14))
            {
                reg38 = Convert.ToInt32(byStatus14);
            }

            // Example with the code 37 table: byStatus00 = 32 gives 32 & 160 = 32, so the result
            // is Warning. byStatus01 = 8 gives 8 & 4 = 0, which does not trip.
            if ((reg20 & cmpOstatus0) > 0 || (reg21 & cmpOstatus1) > 0 || (reg25 & cmpOstatus5) > 0
                || (reg38 & cmpOstatus14) > 0 || (reg87 & cmpOtrcndwrd5) > 0)
            {
                PassOrFail = "Warning";
            }

            int reg421 = 0; //Register 421
            int reg420 = 0; //Register 420
            int reg5589 = 0; //Register 5589
            string register421 = GetData("Register421"); //Register 421
            string register420 = GetData("Register420"); //Register 420
            string register5589 = GetData("Register5589"); //Register 5589
            if (!string.IsNullOrWhiteSpace(register5589))
            {
                reg5589 = Convert.ToInt32(register5589);
            }

            if (!string.IsNullOrWhiteSpace(register421))
            {
                reg421 = Convert.ToInt32(register421);
            }

            if (!string.IsNullOrWhiteSpace(register420))
            {
                reg420 = Convert.ToInt32(register420);
            }
            // Example with the code 37 table: Register420 = 1 gives 1 & 12305 = 1, so the result
            // is Warning.
            if ((reg421 & cmpOthr421) > 0 || (reg420 & cmpOthr420) > 0 || (reg5589 & cmpOreg5590) > 0)
            {
                PassOrFail = "Warning";
            }
            return ResourceProvider.GetString(PassOrFail);
        }

        #endregion

        /// <summary>
        /// Renders an element that has already been laid out into a bitmap and saves it with the
        /// given encoder. The actual size is truncated to whole pixels, so 600.7 becomes 600. The
        /// element is measured and arranged at that size before rendering.
        /// </summary>
        private static void SaveUsingEncoder(string fileName, FrameworkElement UIElement, BitmapEncoder encoder)
        {
            int height = (int)UIElement.ActualHeight;
            int width = (int)UIElement.ActualWidth;
            UIElement.Measure(new Size(width, height));
            UIElement.Arrange(new Rect(0, 0, width, height));
            // At 96 dpi one pixel equals one device-independent unit, so the bitmap has the same
            // pixel size as the element's layout size.
            var renderTargetBitmap = new RenderTargetBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            renderTargetBitmap.Render(UIElement);
            SaveUsingBitmapTargetRenderer(fileName, renderTargetBitmap, encoder);
        }

        /// <summary>
        /// Wraps the rendered bitmap as a single frame and saves it. File.Create replaces any
        /// earlier image of the same name, which is how each redraw refreshes the chart the report
        /// points at.
        /// </summary>
        private static void SaveUsingBitmapTargetRenderer(string fileName, RenderTargetBitmap renderTargetBitmap, BitmapEncoder bitmapEncoder)
        {
            var frame = BitmapFrame.Create(renderTargetBitmap);
            bitmapEncoder.Frames.Add(frame);
            using (var stream = File.Create(fileName))
            {
                bitmapEncoder.Save(stream);
            }
        }
    }
}
