/*
 * Builds a printable known density verification report and the trend chart image it embeds.
 * CreateReport fills the ReportViewer's local report with label/value row collections and
 * localized string parameters, formatting device values through GetData and turning temperature
 * unit codes into labels through GetUnitData and GetKDVDeviceDataValue. UpdateGraph plots the
 * stored test history up to the given test on a trend control, sizes its two vertical axes, adds a
 * subtitle and saves the control as CDM_KDVReportChart.png in the application path. The report's
 * ImgPath parameter points at that same file, so the report shows whichever chart UpdateGraph last
 * saved. UpdateGraph also needs itemValueResultCollection to be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Resources;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;
using ProLink.Controls;

using Microsoft.Reporting.WinForms;
using IDeviceContext = ProLink.Core.UI.IDeviceContext;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Holds one test record, a name/value dictionary of device data and the UI objects needed to
    /// turn them into a report and a chart.
    /// </summary>
    public class CDM_KDVReportItems
    {
        /// <summary>
        /// These row collections are rebuilt each time CreateReport runs and are then handed to the
        /// report as data sources.
        /// </summary>
        public ObservableCollection<DataDictionary> _TestIdentification;
        public ObservableCollection<DataDictionary> _TestIdentification1;
        public ObservableCollection<DataDictionary> _MeterIdentification;
        public ObservableCollection<DataDictionary> _DensityFactoryCalibrationCoefficient;
        public ObservableCollection<DataDictionary> _PressureFactoryCalibrationCoefficient;
        public ObservableCollection<DataDictionary> _VelcoityFactoryCalibrationCoefficient;
        public ObservableCollection<DataDictionary> _KnownDensityVerificationTestResult;
        public ObservableCollection<DataDictionary> _KnownDensityVerificationTestData;
        public ObservableCollection<DataDictionary> _KDVUserNoteInfo;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The test record whose values fill the report and whose model, date and serial number
        /// drive UpdateGraph.
        /// </summary>
        readonly Kdvdata _KDVdata;
        /// <summary>
        /// Device values keyed by data item name. The constructor replaces this initial empty
        /// dictionary with the caller's, so a null argument makes later lookups throw.
        /// </summary>
        readonly Dictionary<string, string> _KDVDeviceDataDic = new Dictionary<string, string>();

        /// <summary>
        /// Format provider passed to Convert.ToString in GetData's fallback path.
        /// </summary>
        readonly CultureInfo Info = new CultureInfo("en-US");

        /// <summary>
        /// The viewer that receives every data source and parameter, and that is refreshed at the
        /// end of CreateReport.
        /// </summary>
        readonly ReportViewer rptViewer;

        /// <summary>
        /// Context.
        /// </summary>
        private IDeviceContext Context { get; set; }

        /// <summary>
        /// DeviceWidget
        /// </summary>
        private IDeviceWidget DeviceWidget { get; set; }

        /// <summary>
        /// Supplies the stored test history that UpdateGraph plots.
        /// </summary>
        private KDVDataContext _KDVDataContext { get; set; }

        /// <summary>
        /// ItemValueResultCollection
        /// </summary>
        public ItemValueResultCollection itemValueResultCollection { get; set; }


        /// <summary>
        /// Constructor.
        /// </summary>
        public CDM_KDVReportItems(Kdvdata KnownDensityVerificationData, Dictionary<string, string> KDVDeviceData, IDeviceContext _Context, IDeviceWidget _DeviceWidget, ReportViewer reportViewer, KDVDataContext _DataContext)
        {
            // Only stores references. No report or chart work happens until CreateReport or
            // UpdateGraph is called.
            _KDVdata = KnownDensityVerificationData;
            _KDVDeviceDataDic = KDVDeviceData;
            Context = _Context;
            DeviceWidget = _DeviceWidget;
            rptViewer = reportViewer;
            _KDVDataContext = _DataContext;
        }

        /// <summary>
        /// CreateReport.
        /// </summary>
        public void CreateReport()
        {
            try
            {
                CultureInfo culture = new CultureInfo("en-US");

                #region Report setting
                // Both an embedded resource name and a file path for the report definition are set
                // before any data is bound.
                rptViewer.LocalReport.ReportEmbeddedResource = "ProLink.DeviceUI.KDVReport.rdlc";
                rptViewer.LocalReport.ReportPath = "KDV\\KDVReport.rdlc";
                #endregion Report setting

                #region TestIdentification
                _TestIdentification = new ObservableCollection<DataDictionary>();

                // Each row pairs a localized label with the record's raw string, formatted by
                // GetData under the device data item named in the first argument.
                _TestIdentification.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("InstrumentOwner"), DataValue = GetData("InstrumentOwner", _KDVdata.InstrumentOwner) });
                _TestIdentification.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("Company"), DataValue = GetData("Company", _KDVdata.Company) });
                _TestIdentification.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TestName"), DataValue = GetData("TestName", _KDVdata.TestName) });
                // The date skips GetData and uses DateTime.ToString with the current culture.
                _TestIdentification.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("DateTime"), DataValue = _KDVdata.DateTime.ToString() });

                // A ReportDataSource is matched to a dataset in the report definition by its name,
                // so these strings must stay in step with the .rdlc file.
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestIdentification", _TestIdentification));
                // Any exception from here to RefreshReport goes to the catch below, so the
                // parameters and data sources after the failing step are never set.
                rptViewer.LocalReport.SetParameters(new ReportParameter("TestIdentification", DeviceWidget.ResourceProvider.GetString("TestIdentification")));
                #endregion

                #region TestIdentification1
                _TestIdentification1 = new ObservableCollection<DataDictionary>();
                _TestIdentification1.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("ContactName"), DataValue = GetData("ContactName", _KDVdata.ContactName) });
                _TestIdentification1.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("Telephone"), DataValue = GetData("Telephone", _KDVdata.Telephone) });
                _TestIdentification1.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("Note"), DataValue = GetData("Note", _KDVdata.Note) });
                
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestIdentification1", _TestIdentification1));
                #endregion

                #region MeasurementIdentification
                _MeterIdentification = new ObservableCollection<DataDictionary>();

                // The stored model is itself used as a resource key, and the localized text is
                // what gets formatted.
                _MeterIdentification.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("Model"), DataValue = GetData("Model", DeviceWidget.ResourceProvider.GetString(_KDVdata.DeviceModel)) });
                // The label key is ModelCode, but the value is formatted with the OrionProductCode
                // data item definition.
                _MeterIdentification.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("ModelCode"), DataValue = GetData("OrionProductCode", _KDVdata.ModelCode) });
                _MeterIdentification.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("SerialNumber"), DataValue = GetData("SerialNumber", _KDVdata.SensorSerialNumber) });
                    
                rptViewer.LocalReport.SetParameters(new ReportParameter("MeterIdentification", DeviceWidget.ResourceProvider.GetString("MeterIdentification")));
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("MeterIdentification", _MeterIdentification));
                #endregion

                #region FactoryCalibrationCoefficient

                _DensityFactoryCalibrationCoefficient = new ObservableCollection<DataDictionary>();
                // Coefficients A1 to A6 are formatted with the DEN_A1 to DEN_A6 definitions. Their
                // values come from the record's density, temperature and pressure fields, as
                // listed.
                _DensityFactoryCalibrationCoefficient.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("A1"), DataValue = GetData("DEN_A1", _KDVdata.DensityA1) });
                _DensityFactoryCalibrationCoefficient.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("A2"), DataValue = GetData("DEN_A2", _KDVdata.DensityA2) });
                _DensityFactoryCalibrationCoefficient.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("A3"), DataValue = GetData("DEN_A3", _KDVdata.TemperatureA3) });
                _DensityFactoryCalibrationCoefficient.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("A4"), DataValue = GetData("DEN_A4", _KDVdata.TemperatureA4) });
                _DensityFactoryCalibrationCoefficient.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("A5"), DataValue = GetData("DEN_A5", _KDVdata.PressureA5) });
                _DensityFactoryCalibrationCoefficient.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("A6"), DataValue = GetData("DEN_A6", _KDVdata.TemperatureA6) });
                rptViewer.LocalReport.SetParameters(new ReportParameter("FactoryCalibrationCoefficients", DeviceWidget.ResourceProvider.GetString("FactoryCalibrationCoefficients")));
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("DensityFactoryCalibrationCoefficients", _DensityFactoryCalibrationCoefficient));
                #endregion FactoryCalibrationCoefficient

                #region Test Data

                _KnownDensityVerificationTestData = new ObservableCollection<DataDictionary>();
                // A localized microsecond suffix is appended after a space to the formatted value.
                _KnownDensityVerificationTestData.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodFactory"), DataValue = GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", _KDVdata.FactoryAverageTimePeriodFactoryCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond") });
                _KnownDensityVerificationTestData.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodTest"), DataValue = GetData("DEN_FactoryAverageTimePeriod_UserCalibration", _KDVdata.FactoryAverageTimePeriodUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond") });
                _KnownDensityVerificationTestData.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"), DataValue = GetData("DEN_TimePeriodStability_UserCalibration", _KDVdata.TimePeriodStabilityUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond") });

                // The unit code comes from the device data dictionary and GetUnitData turns it
                // into an enumeration label. If either step finds nothing, the value ends with a
                // trailing space and no unit.
                _KnownDensityVerificationTestData.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureTest"), DataValue = GetData("DEN_TemperatureAverage", _KDVdata.TemperatureAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")) });

                _KnownDensityVerificationTestData.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"), DataValue = GetData("DEN_TemperatureCheckAverage", _KDVdata.TemperatureCheckAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")) });
                _KnownDensityVerificationTestData.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("CaseTemperatureTest"), DataValue = GetData("CaseTemperatureAverage", _KDVdata.CaseTemperatureAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")) });

                _KnownDensityVerificationTestData.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("DriveGainTest"), DataValue = GetData("DEN_DriveGainAverage", _KDVdata.DriveGainAverage) + " " + DeviceWidget.ResourceProvider.GetString("Percent") });

                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestData", _KnownDensityVerificationTestData));
                #endregion

                #region Test Result
                _KnownDensityVerificationTestResult = new ObservableCollection<DataDictionary>();

                _KnownDensityVerificationTestResult.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodDifference"), DataValue = (Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", _KDVdata.FactoryAverageTimePeriodFactoryCalibration)) - Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_UserCalibration", _KDVdata.FactoryAverageTimePeriodUserCalibration))).ToString("0.00000") + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond"), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.CorrectedTimePeriodAverageFailurebit0) });
                // Each result row shows the value used by that subtest and the localized pass/fail
                // text taken from the matching failure-bit field of the record.
                _KnownDensityVerificationTestResult.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"), DataValue = GetData("DEN_TimePeriodStability_UserCalibration", _KDVdata.TimePeriodStabilityUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond"), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.TimePeriodAverageFailurebit1) });

                _KnownDensityVerificationTestResult.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"), DataValue = GetData("DEN_TemperatureCheckAverage", _KDVdata.TemperatureCheckAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.TemperatureStabilityAverageFailurebit2) });
                _KnownDensityVerificationTestResult.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("CaseTemperatureStabilityTest"), DataValue = GetData("CaseTemperatureStability", _KDVdata.CaseTemperatureStability) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.CaseTempStabilityAverageFailurebit4) });

                _KnownDensityVerificationTestResult.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("DriveGainTest"), DataValue = GetData("DEN_DriveGainAverage", _KDVdata.DriveGainAverage) + " " + DeviceWidget.ResourceProvider.GetString("Percent"), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.DriveGainStabilityAverageFailurebit3) });

                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestResult", _KnownDensityVerificationTestResult));
                #endregion

                #region Blank Para
                // Fixed note titles and paragraphs come straight from resources and do not depend
                // on the test data.
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVUserNote", DeviceWidget.ResourceProvider.GetString("NOTES")));

                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes1Title", DeviceWidget.ResourceProvider.GetString("KDVNotes1Title")));
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes1Para1", DeviceWidget.ResourceProvider.GetString("KDVNotes1Para1")));
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes2Title", DeviceWidget.ResourceProvider.GetString("KDVNotes2Title")));
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes2Para1", DeviceWidget.ResourceProvider.GetString("KDVNotes2Para1")));
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes2Para2", DeviceWidget.ResourceProvider.GetString("KDVNotes2Para2")));
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes3Title", DeviceWidget.ResourceProvider.GetString("KDVNotes3Title")));
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes3Para1", DeviceWidget.ResourceProvider.GetString("KDVNotes3Para1")));
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes3Para2", DeviceWidget.ResourceProvider.GetString("KDVNotes3Para2")));

                rptViewer.LocalReport.SetParameters(new ReportParameter("FailedSubTest", DeviceWidget.ResourceProvider.GetString("FailedSubtest")));
                rptViewer.LocalReport.SetParameters(new ReportParameter("Correction", DeviceWidget.ResourceProvider.GetString("Correction")));


                // Maps each subtest label to the localized correction text shown in the report's
                // notes table.
                _KDVUserNoteInfo = new ObservableCollection<DataDictionary>();
                _KDVUserNoteInfo.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodDifference"), DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection")});
                _KDVUserNoteInfo.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"), DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection") });
                _KDVUserNoteInfo.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"), DataValue = DeviceWidget.ResourceProvider.GetString("TemperatureCorrection") });
                _KDVUserNoteInfo.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("CaseTemperatureStabilityTest"), DataValue = DeviceWidget.ResourceProvider.GetString("TemperatureCorrection") });
                _KDVUserNoteInfo.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("DriveGain"), DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection") });

                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVUserNoteInformation", _KDVUserNoteInfo));
                #endregion

                #region UserNote
                // Bound empty, so the report's header dataset exists but has no rows.
                ObservableCollection<DataDictionary> _KDVHeader = new ObservableCollection<DataDictionary>();
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVUserNoteHeaderInformation", _KDVHeader));
                #endregion

                #region MainHeader
                rptViewer.LocalReport.SetParameters(new ReportParameter("MainHeader", DeviceWidget.ResourceProvider.GetString("KnowDensityVerificationPropertyGridWidget")));
                #endregion

                #region ReportDate and Time
                // Long date and time strings follow the current culture.
                string strReportDate = _KDVdata.DateTime.ToLongDateString();
                string strReportTime = _KDVdata.DateTime.ToLongTimeString();
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVReportDate", strReportDate));
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVReportTime", strReportTime));
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTest", DeviceWidget.ResourceProvider.GetString("KnownDensityVerificationTest")));
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTestData", DeviceWidget.ResourceProvider.GetString("TestData")));
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTestResult", DeviceWidget.ResourceProvider.GetString("TestResult")));
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestResult", _KnownDensityVerificationTestResult));
                rptViewer.LocalReport.SetParameters(new ReportParameter("CustomerSignature", DeviceWidget.ResourceProvider.GetString("CustomerSignature")));

                // A file URI pointing at the image that SaveAsBMP writes, so the report shows the
                // chart from the most recent UpdateGraph call.
                string strImgPath = "file://" + ProLinkPath.ApplicationPath + "\\" + @"CDM_KDVReportChart.png";
                rptViewer.LocalReport.SetParameters(new ReportParameter("ImgPath", strImgPath));
                #endregion

                // Processes the local report with everything bound above.
                rptViewer.RefreshReport();
            }
            catch (Exception ex)
            {
                // The report is left with whatever sections were bound before the failure.
                log.Error("failed to CreateReport report", ex);
            }
        }

        /// <summary>
        /// If the device defines ItemName, the string is converted to that item's native type and
        /// passed to its formatter with an empty format string. Otherwise Value is returned
        /// unchanged, because Convert.ToString on a string returns that same string.
        /// </summary>
        internal string GetData(string ItemName, string Value)
        {

            DataItemDefinition itemDesc = Context.Device.GetDataItemDefinition(ItemName);
            if (itemDesc != null)
            {
                Object val;
                LanguageNeutralConvertor.ConvertValueToNativeType(itemDesc.DataType, Value, out val);
                return Context.Device.GetFormatter(itemDesc.Formatter).Format(val, "");
            }

            return Convert.ToString(Value, Info);
        }

        /// <summary>
        /// Turns a raw enumeration value into its localized label. It follows the data item, its
        /// Enum property, the device configuration's enumeration and the matching item, and returns
        /// an empty string if any link is missing. It assumes Context.Device is a Device, because
        /// the cast result is dereferenced without a check.
        /// </summary>
        private string GetUnitData(string NDDAName, string Value)
        {
            if (string.IsNullOrWhiteSpace(NDDAName))
                return string.Empty;

            DataItemDefinition itemDesc = Context.Device.GetDataItemDefinition(NDDAName);
            if (itemDesc != null)
            {
                PropertyDefinition propRec = itemDesc.GetElement("Enum") as PropertyDefinition;
                if (propRec != null && propRec.Value != null)
                {
                    EnumerationDefinition enumRec = (Context.Device as Device).NDDADeviceConfiguration.GetEnumeration(propRec.Value);
                    if (enumRec != null)
                    {
                        var enumItem = enumRec.GetItemMatchingValue(Value);
                        if (enumItem != null)
                        {
                            // The label is translated with the context's resource provider, not
                            // DeviceWidget's.
                            return Context.ResourceProvider.GetString(enumItem.Label);
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns an empty string for an absent name, so callers such as GetUnitData then yield no
        /// unit text.
        /// </summary>
        private string GetKDVDeviceDataValue(string Name)
        {
            if (_KDVDeviceDataDic.ContainsKey(Name))
                return _KDVDeviceDataDic[Name];
            
            return string.Empty;
        }




        /// <summary>
        /// Registers two series, loads the history matching the device model, HART device ID,
        /// sensor serial number and final assembly number, and plots it. It throws inside the try,
        /// so it only logs and saves no image, if itemValueResultCollection is null or lacks those
        /// keys, or if the dictionary has no FinalAssemblyNumber_Int32.
        /// </summary>
        public void UpdateGraph(Kdvdata _KDVData, TrendGraphControl _TrendGraphControl)
        {
            try
            {

                _TrendGraphControl.KDVAddItem("TimePeriodDifference");
                _TrendGraphControl.KDVAddItem("DEN_TimePeriodStability_UserCalibration");

                // These two series names are the same keys later passed in each ItemValueResult,
                // which is how the values are linked to the series.
                List<Kdvdata> collection = _KDVDataContext.GetCollection(_KDVData.DeviceModel, itemValueResultCollection["700HartDevID_700"].Value.ToString(),
                    itemValueResultCollection["SensorSerialNumber"].Value.ToString(), _KDVDeviceDataDic["FinalAssemblyNumber_Int32"]);
                int PointCount = 0;
                List<double> PressureDeviation = new List<double>();
                List<double> TimePeriodDifferenceDeviation = new List<double>();
                // The loop stops at the first record dated after the given test. Only records
                // listed before that point are plotted, which matches "history up to this test"
                // when the collection is in ascending date order.
                foreach (Kdvdata _KDVdataFromFile in collection)
                {
                    if (_KDVdataFromFile.DateTime > _KDVData.DateTime)
                        break;
                    PointCount += 1;

                    // The point count is raised to the running total before each KDVUpdate, so the
                    // graph's buffer grows one point at a time.
                    _TrendGraphControl.proTrendControl.PeData.Points = PointCount;
                    double ChangedData = Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_UserCalibration", _KDVdataFromFile.FactoryAverageTimePeriodUserCalibration));
                    // Despite its name, PressureData holds the user time period stability value.
                    double PressureData = Convert.ToDouble(GetData("DEN_TimePeriodStability_UserCalibration", _KDVdataFromFile.TimePeriodStabilityUserCalibration));
                    ItemValueResultCollection itemResultColl = new ItemValueResultCollection();
                    // Values are multiplied by 1000, so the report's microsecond figures are
                    // charted in nanoseconds. Example: a stability of 0.00012 becomes 0.12.
                    itemResultColl.Add(new ItemValueResult(new ItemValue("DEN_TimePeriodStability_UserCalibration", PressureData * 1000)));
                    PressureDeviation.Add(PressureData * 1000);

                    // Same factory-minus-user difference as the report's first result row, also
                    // scaled by 1000.
                    double ChangedData2 = Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", _KDVdataFromFile.FactoryAverageTimePeriodFactoryCalibration)) - ChangedData;
                    TimePeriodDifferenceDeviation.Add(ChangedData2 * 1000);

                    itemResultColl.Add(new ItemValueResult(new ItemValue("TimePeriodDifference", ChangedData2 * 1000)));

                    _TrendGraphControl.KDVUpdate(itemResultColl, _KDVdataFromFile.DateTime);
                }

                // Max and Min throw on an empty list, so when no record precedes the test the
                // method ends in the catch without setting scales or saving an image.
                double PressureMax = PressureDeviation.Max();
                double PressureMin = PressureDeviation.Min();
                double ChangedData2Max = TimePeriodDifferenceDeviation.Max();
                double ChangedData2Min = TimePeriodDifferenceDeviation.Min();
                // thresholdmax and thresholdmin become the lower and upper limits of the Y axis,
                // which defaults to −300 to 300. The "1" pair sets the RY axis, which defaults to
                // −100 to 100.
                double thresholdmax = -300;
                double thresholdmin = 300;
                double thresholdmax1 = -100;
                double thresholdmin1 = 100;
                // A bound is replaced by twice the data extreme only when data pass it. Example: a
                // stability maximum of 150 sets the RY upper limit to 300, while a minimum of −50
                // leaves the lower limit at −100.
                if (PressureMax > thresholdmin1)
                {
                    thresholdmin1 = PressureMax * 2;
                }
                if (PressureMin < thresholdmax1)
                {
                    thresholdmax1 = PressureMin * 2;
                }
                // The same rule applies to the time period difference on the Y axis. Example: a
                // minimum of −400 sets the lower limit to −800.
                if (ChangedData2Max > thresholdmin)
                {
                    thresholdmin = ChangedData2Max * 2;
                }
                if (ChangedData2Min < thresholdmax)
                {
                    thresholdmax = ChangedData2Min * 2;
                }

                _TrendGraphControl.proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = 1;
                // The view starts from the last points, so the newest tests are visible.
                _TrendGraphControl.proTrendControl.PeUserInterface.Scrollbar.PointsToGraphInit = Gigasoft.ProEssentials.Enums.PointsToGraphInit.Last;

                // Min/max manual scaling is applied so the computed limits override automatic
                // scaling.
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualScaleControlY = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinMax;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMinY = thresholdmax;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMaxY = thresholdmin;

                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualScaleControlRY = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinMax;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMinRY = thresholdmax1;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMaxRY = thresholdmin1;
                // The control is sized and fully redrawn here because SaveAsBMP captures its
                // current appearance.
                _TrendGraphControl.proTrendControl.Height = 483;
                _TrendGraphControl.proTrendControl.Width = 674;
                _TrendGraphControl.proTrendControl.PeFunction.ReinitializeResetImage();
                _TrendGraphControl.proTrendControl.Invalidate();
                _TrendGraphControl.proTrendControl.Update();

                // The subtitle reads model, transmitter serial number (the final assembly number),
                // sensor model and sensor serial number. A value is left blank when it is missing.
                String SubTitle = DeviceWidget.ResourceProvider.GetString("TransModel") + ": ";
                SubTitle += DeviceWidget.ResourceProvider.GetString(_KDVdata.DeviceModel).Trim();
                SubTitle += ", " + DeviceWidget.ResourceProvider.GetString("TranSerialNum") + ": ";

                String SensorCalibrationNumber = string.Empty;
                // The cached device data is used first. The device is read only when the key is
                // absent.
                if (_KDVDeviceDataDic.Count > 0 && _KDVDeviceDataDic.ContainsKey("FinalAssemblyNumber"))
                {
                    SensorCalibrationNumber = _KDVDeviceDataDic["FinalAssemblyNumber"];
                }
                else
                {
                    Object SensorCalibrationNumberObject = null;
                    Context.Device.Read("FinalAssemblyNumber", out SensorCalibrationNumberObject);
                    if (SensorCalibrationNumberObject != null)
                    {
                        SensorCalibrationNumber = SensorCalibrationNumberObject.ToString();
                    }
                }

                SubTitle += SensorCalibrationNumber.Trim();

                String SensorType = string.Empty;
                if (_KDVDeviceDataDic.Count > 0 && _KDVDeviceDataDic.ContainsKey("SensorType_Str16"))
                {
                    SensorType = _KDVDeviceDataDic["SensorType_Str16"];
                }
                else
                {
                    // Falls back to a low-priority device read for the sensor type.
                    SensorType = Context.Device.ReadValue<string>("SensorType_Str16", new OperationContext(IOPriority.Low));
                }
                SubTitle += ", " + DeviceWidget.ResourceProvider.GetString("SensorModel") + ": ";
                if (!String.IsNullOrEmpty(SensorType))
                {
                    SubTitle += SensorType.ToString().Trim();
                }

                SubTitle += ", " + DeviceWidget.ResourceProvider.GetString("SensorSerialNum") + ": ";
                if (!String.IsNullOrEmpty(_KDVData.SensorSerialNumber))
                {
                    SubTitle += _KDVData.SensorSerialNumber.Trim();
                }

                _TrendGraphControl.proTrendControl.PeString.SubTitle = SubTitle;
                // Writes the image that the report's ImgPath parameter points at.
                SaveAsBMP(_TrendGraphControl.proTrendControl);
            }
            catch (Exception ex)
            {
                log.Error("Failed to update graph in UpdateGraph method", ex);
            }
        }

        /// <summary>
        /// Renders the control into a 675×480 bitmap, copies it and writes it to the application
        /// path, overwriting any earlier chart. Save is given no format, and a bitmap created in
        /// memory has no matching file encoder, so GDI+ writes PNG data despite this method's name.
        /// </summary>
        private void SaveAsBMP(Control control)
        {
            Bitmap TempBitmap = new Bitmap(675, 480);
            control.DrawToBitmap(TempBitmap, new Rectangle(0, 0, 675, 480));
            Bitmap OriPic = new Bitmap(TempBitmap, TempBitmap.Width, TempBitmap.Height);
            OriPic.Save(ProLinkPath.ApplicationPath + "\\" + "CDM_KDVReportChart.png");
        }
    }
}
