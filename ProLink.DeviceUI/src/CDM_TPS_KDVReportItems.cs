/*
 * Fills a local report with the results of a known density verification test, and draws a trend
 * chart that the report shows as an image loaded by file path. CreateReport builds one
 * DataDictionary collection per report table, each row a localized label and a value. Values are
 * formatted through the device's data item definitions (GetData), unit labels come from device
 * enumerations (GetUnitData), and some raw values come from the device-data dictionary
 * (GetKDVDeviceDataValue). UpdateGraph plots the stored test history for the same device up to the
 * current test, scales both axes, sets a subtitle and saves the chart as a PNG in the application
 * folder. CreateReport only links to that file, so the report shows whatever UpdateGraph last
 * saved there. UpdateGraph needs itemValueResultCollection set first, and both public methods log
 * and swallow any exception.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Gigasoft.ProEssentials;
using Gigasoft.ProEssentials.Enums;
using Microsoft.Reporting.WinForms;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using NLog;
using Kdvdata = ProLink.DataEntityLibrary.Kdvdata;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Turns one Kdvdata record plus a dictionary of device values into report tables, parameters
    /// and a chart image, all for the ReportViewer given to the constructor.
    /// </summary>
    public class CDM_TPS_KDVReportItems
    {
        #region Global Variable

        /// <summary>
        /// Device access used for data item definitions, formatters, enumerations and direct reads
        /// of values missing from the device-data dictionary.
        /// </summary>
        IDeviceContext Context { get; set; }

        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Device values keyed by data item name, such as the pressure coefficients and
        /// TemperatureUnitCode. The constructor replaces this empty instance with the caller's
        /// dictionary, so a null argument makes every lookup throw.
        /// </summary>
        private readonly Dictionary<string, string> _KDVDeviceDataDic = new Dictionary<string, string>();

        /// <summary>
        /// The test record the report describes; UpdateGraph also reads DeviceModel from it for the
        /// subtitle.
        /// </summary>
        private readonly Kdvdata _KDVdata;
        private readonly ReportViewer rptViewer;

        /// <summary>
        /// Source of localized text: labels, units and the pass or fail text shown in the result
        /// table.
        /// </summary>
        IDeviceWidget DeviceWidget { get; set; }

        /// <summary>
        /// Each collection is rebuilt on every CreateReport call and handed to the viewer as a data
        /// source, so callers only see rows after that call.
        /// </summary>
        public ObservableCollection<DataDictionary> _TestIdentification;
        public ObservableCollection<DataDictionary> _TestIdentification1;
        public ObservableCollection<DataDictionary> _MeterIdentification;
        public ObservableCollection<DataDictionary> _DensityFactoryCalibrationCoefficient;
        public ObservableCollection<DataDictionary> _TemperatureFactoryCalibrationCoefficient;
        public ObservableCollection<DataDictionary> _PressureFactoryCalibrationCoefficient;
        public ObservableCollection<DataDictionary> _KnownDensityVerificationTestResult;
        public ObservableCollection<DataDictionary> _KnownDensityVerificationTestData;
        public ObservableCollection<DataDictionary> _KDVUserNoteInfo;


        /// <summary>
        /// Used only by GetData when an item has no definition, and there Convert.ToString returns
        /// the string as it is.
        /// </summary>
        private readonly System.Globalization.CultureInfo Info = new System.Globalization.CultureInfo("en-US");
        #endregion

        #region Constructor

        /// <summary>
        /// Gives UpdateGraph the stored history of tests for a device.
        /// </summary>
        private KDVDataContext _KDVDataContext { get; set; }
        /// <summary>
        /// UpdateGraph reads "700HartDevID_700" and "SensorSerialNumber" from this collection, so
        /// it must be set and hold both entries before that call, or the lookup throws and the
        /// graph is skipped.
        /// </summary>
        public ItemValueResultCollection itemValueResultCollection { get; set; }
        
        /// <summary>
        /// Only stores references to the arguments; the report, tables and chart are built later by
        /// CreateReport and UpdateGraph.
        /// </summary>
        public CDM_TPS_KDVReportItems(Kdvdata KnownDensityVerificationData, Dictionary<string, string> KDVDeviceData,IDeviceContext _Context, IDeviceWidget _DeviceWidget,ReportViewer reportViewer, KDVDataContext _DataContext)
        {
            _KDVdata = KnownDensityVerificationData;
            _KDVDeviceDataDic = KDVDeviceData;
            this.Context = _Context;
            this.DeviceWidget = _DeviceWidget;
            this.rptViewer = reportViewer;
            this._KDVDataContext = _DataContext;
        }

        #endregion
      
        #region Methods
        /// <summary>
        /// Fills every data source and parameter the report definition expects, then renders it. An
        /// exception at any step skips the rest, including RefreshReport, and is only logged.
        /// </summary>
        public void CreateReport()
        {
            try
            {
                rptViewer.LocalReport.ReportEmbeddedResource = "ProLink.DeviceUI.CDM_TPS_KDVReport.rdlc";
                rptViewer.LocalReport.ReportPath = @"KDV\CDM_TPS_KDVReport.rdlc";

               

                //--------------------  Test Identification Property Grid-------------------

                this._TestIdentification = new ObservableCollection<DataDictionary>();
                // GetData takes the data item name and the raw string from the record, so the
                // shown value follows the device's formatter for that item rather than the stored
                // text.
                this._TestIdentification.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("InstrumentOwner"), DataValue = GetData("InstrumentOwner", _KDVdata.InstrumentOwner) });
                this._TestIdentification.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("Company"), DataValue = GetData("Company", _KDVdata.Company) });
                this._TestIdentification.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TestName"), DataValue = GetData("TestName", _KDVdata.TestName) });
                // The test time is shown with the current culture's default DateTime format, not
                // through a device formatter.
                this._TestIdentification.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("DateTime"), DataValue = _KDVdata.DateTime.ToString() });
                // The name passed to ReportDataSource must match a dataset name in the report
                // definition, or the table gets no rows.
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestIdentification", _TestIdentification));
                // Heading text comes in as a report parameter; the table rows come in as data
                // sources.
                rptViewer.LocalReport.SetParameters(new ReportParameter("TestIdentification", DeviceWidget.ResourceProvider.GetString("TestIdentification")));

                //------------------------------------------------------------------------


                this._TestIdentification1 = new ObservableCollection<DataDictionary>();
                // Second block of identification rows, bound to its own dataset; its heading is
                // the TestIdentification parameter set above.
                this._TestIdentification1.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("ContactName"), DataValue = GetData("ContactName", _KDVdata.ContactName) });
                this._TestIdentification1.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("Telephone"), DataValue = GetData("Telephone", _KDVdata.Telephone) });
                this._TestIdentification1.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("Note"), DataValue = GetData("Note", _KDVdata.Note) });
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestIdentification1", _TestIdentification1));

                // ------------------------- Meter Identification Property Grid---------------------

                this._MeterIdentification = new ObservableCollection<DataDictionary>();
                // The stored model string is first used as a resource key to get display text, and
                // only then formatted under the "Model" item.
                this._MeterIdentification.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("Model"), DataValue = GetData("Model", DeviceWidget.ResourceProvider.GetString(_KDVdata.DeviceModel)) });
                this._MeterIdentification.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("ModelCode"), DataValue = GetData("OrionProductCode", _KDVdata.ModelCode) });
                this._MeterIdentification.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("SerialNumber"), DataValue = GetData("SerialNumber", _KDVdata.SensorSerialNumber) });
                rptViewer.LocalReport.SetParameters(new ReportParameter("MeterIdentification", DeviceWidget.ResourceProvider.GetString("MeterIdentification")));
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("MeterIdentification", _MeterIdentification));

                // -------------------------Fctory Calibration Coefficients K- Values  Property Grid ---------------------

                this._DensityFactoryCalibrationCoefficient = new ObservableCollection<DataDictionary>();
                // Factory density coefficients come from the record's Set1 fields and are
                // formatted under the CDM_K0Set1 to CDM_K2Set1 item definitions.
                this._DensityFactoryCalibrationCoefficient.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("DensityK0"), DataValue = GetData("CDM_K0Set1", _KDVdata.DensityK0sEt1) });
                this._DensityFactoryCalibrationCoefficient.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("K1"), DataValue = GetData("CDM_K1Set1", _KDVdata.DensityK1sEt1) });
                this._DensityFactoryCalibrationCoefficient.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("K2"), DataValue = GetData("CDM_K2Set1", _KDVdata.DensityK2sEt1) });
                rptViewer.LocalReport.SetParameters(new ReportParameter("FactoryCalibrationCoefficients", DeviceWidget.ResourceProvider.GetString("FactoryCalibrationCoefficients")));
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("DensityCalibrationCoefficients", _DensityFactoryCalibrationCoefficient));


                this._TemperatureFactoryCalibrationCoefficient = new ObservableCollection<DataDictionary>();
                this._TemperatureFactoryCalibrationCoefficient.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TemperatureK18"), DataValue = GetData("CDM_K18", _KDVdata.TemperatureK18) });
                this._TemperatureFactoryCalibrationCoefficient.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("DEN_K19"), DataValue = GetData("CDM_K19", _KDVdata.TemperatureK19) });              
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TemperatureCalibrationCoefficients", _TemperatureFactoryCalibrationCoefficient));

                this._PressureFactoryCalibrationCoefficient = new ObservableCollection<DataDictionary>();
                // Pressure coefficients come from the device-data dictionary, not the record. A
                // missing key gives an empty string, which GetData still passes to the converter
                // and formatter.
                this._PressureFactoryCalibrationCoefficient.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("PressureK20A"), DataValue = GetData("K20A_Set1", GetKDVDeviceDataValue("K20A_Set1")) });
                this._PressureFactoryCalibrationCoefficient.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("K20B"), DataValue = GetData("K20B_Set1", GetKDVDeviceDataValue("K20B_Set1")) });
                this._PressureFactoryCalibrationCoefficient.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("K21A"), DataValue = GetData("K21A_Set1", GetKDVDeviceDataValue("K21A_Set1")) });
                this._PressureFactoryCalibrationCoefficient.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("K21B"), DataValue = GetData("K21B_Set1", GetKDVDeviceDataValue("K21B_Set1")) });
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("PressureCalibrationCoefficients", _PressureFactoryCalibrationCoefficient));

                // ----------------------- Test Data Property Grid ---------------------

                this._KnownDensityVerificationTestData = new ObservableCollection<DataDictionary>();
                // Each test-data row appends a unit. Time periods and drive gain use fixed
                // resource strings; temperatures use the label of the device's
                // TemperatureUnitCode.
                this._KnownDensityVerificationTestData.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodFactory"), DataValue = GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", _KDVdata.FactoryAverageTimePeriodFactoryCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond") });
                this._KnownDensityVerificationTestData.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodTest"), DataValue = GetData("DEN_FactoryAverageTimePeriod_UserCalibration", _KDVdata.FactoryAverageTimePeriodUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond") });
                this._KnownDensityVerificationTestData.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"), DataValue = GetData("DEN_TimePeriodStability_UserCalibration", _KDVdata.TimePeriodStabilityUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond") });
                // When the temperature unit can't be resolved, GetUnitData returns an empty string
                // and the value ends in a single space.
                this._KnownDensityVerificationTestData.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureTest"), DataValue = GetData("DEN_TemperatureAverage", _KDVdata.TemperatureAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")) });
                this._KnownDensityVerificationTestData.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"), DataValue = GetData("DEN_TemperatureCheckAverage", _KDVdata.TemperatureCheckAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")) });
                this._KnownDensityVerificationTestData.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("CaseTemperatureTest"), DataValue = GetData("CaseTemperatureAverage", _KDVdata.CaseTemperatureAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")) });
                this._KnownDensityVerificationTestData.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("DriveGainTest"), DataValue = GetData("DEN_DriveGainAverage", _KDVdata.DriveGainAverage) + " " + DeviceWidget.ResourceProvider.GetString("Percent") });
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestData", _KnownDensityVerificationTestData));

                // ------------------ Test Result Property Grid-------------------------

                this._KnownDensityVerificationTestResult = new ObservableCollection<DataDictionary>();
                // The difference is factory-calibration time period minus user-calibration time
                // period, each formatted by GetData and parsed back to double. For example
                // 1234.56789 minus 1234.55000 gives "0.01789" plus the microsecond label. The
                // result column uses the record's failure-bit text as a resource key, so it shows
                // localized text.
                this._KnownDensityVerificationTestResult.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodDifference"), DataValue = (Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", _KDVdata.FactoryAverageTimePeriodFactoryCalibration))-Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_UserCalibration", _KDVdata.FactoryAverageTimePeriodUserCalibration))).ToString("0.00000")+ " " + DeviceWidget.ResourceProvider.GetString("MicroSecond"), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.CorrectedTimePeriodAverageFailurebit0) });
                // This row and those below reuse the test-data values but add a result column,
                // each taken from a different failure bit in the record.
                this._KnownDensityVerificationTestResult.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"), DataValue = GetData("DEN_TimePeriodStability_UserCalibration", _KDVdata.TimePeriodStabilityUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond"), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.TimePeriodAverageFailurebit1) });
                this._KnownDensityVerificationTestResult.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"), DataValue = GetData("DEN_TemperatureCheckAverage", _KDVdata.TemperatureCheckAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.TemperatureStabilityAverageFailurebit2) });
                this._KnownDensityVerificationTestResult.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("CaseTemperatureStabilityTest"), DataValue = GetData("CaseTemperatureStability", _KDVdata.CaseTemperatureStability) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.CaseTempStabilityAverageFailurebit4) });
                this._KnownDensityVerificationTestResult.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("DriveGainTest"), DataValue = GetData("DEN_DriveGainAverage", _KDVdata.DriveGainAverage) + " " + DeviceWidget.ResourceProvider.GetString("Percent"), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.DriveGainStabilityAverageFailurebit3) });
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestResult", _KnownDensityVerificationTestResult));


                // The notes section is fixed localized text passed in as parameters; none of it
                // depends on the test record.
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

                // -------------------KDVUserNoteInformation Property Grid---------------------

                this._KDVUserNoteInfo = new ObservableCollection<DataDictionary>();
                // Pairs each sub-test with the kind of correction that applies to it; the text is
                // static, whatever the test outcome.
                this._KDVUserNoteInfo.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodDifference"), DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection") });
                this._KDVUserNoteInfo.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"), DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection") });
                this._KDVUserNoteInfo.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"), DataValue = DeviceWidget.ResourceProvider.GetString("TemperatureCorrection") });
                this._KDVUserNoteInfo.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("CaseTemperatureStabilityTest"), DataValue = DeviceWidget.ResourceProvider.GetString("TemperatureCorrection") });
                this._KDVUserNoteInfo.Add(new DataDictionary { DataKey = DeviceWidget.ResourceProvider.GetString("DriveGain"), DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection") });
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVUserNoteInformation", _KDVUserNoteInfo));

                //------------------------All Report Parameter Set--------------------------

                ObservableCollection<DataDictionary> _KDVUserNoteHeaderInfo = new ObservableCollection<DataDictionary>();
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVUserNoteHeaderInformation", _KDVUserNoteHeaderInfo));
                rptViewer.LocalReport.SetParameters(new ReportParameter("MainHeader", DeviceWidget.ResourceProvider.GetString("KnowDensityVerificationPropertyGridWidget")));
                // Long date and time strings use the current culture, unlike the en-US fallback in
                // GetData.
                string ReportDate = _KDVdata.DateTime.ToLongDateString();
                string ReportTime = _KDVdata.DateTime.ToLongTimeString();
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVReportDate", ReportDate));
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVReportTime", ReportTime));
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTest", DeviceWidget.ResourceProvider.GetString("KnownDensityVerificationTest")));
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTestData", DeviceWidget.ResourceProvider.GetString("TestData")));
                rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTestResult", DeviceWidget.ResourceProvider.GetString("TestResult")));
                rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestResult", _KnownDensityVerificationTestResult));
                rptViewer.LocalReport.SetParameters(new ReportParameter("CustomerSignature", DeviceWidget.ResourceProvider.GetString("CustomerSignature")));

                string ReportChartPath = "";
                // Builds a file URI to the chart PNG that SaveAsBMP writes under the application
                // path. If UpdateGraph has not run, the link points at an older file or at none.
                ReportChartPath = "file://" + ProLinkPath.ApplicationPath + @"\" + "CDM_TPS_KDVReportChart.png";
                rptViewer.LocalReport.SetParameters(new ReportParameter("ImgPath", ReportChartPath));

                // Renders the report with every data source and parameter set above.
                rptViewer.RefreshReport();
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so the caller gets no sign the report is incomplete.
                log.Error("failed to CreateReport report", ex);
            }
        }

        /// <summary>
        /// Turns a raw string into display text. With a definition, the string is converted to the
        /// item's native type and formatted by the item's formatter with an empty format string.
        /// Without one, the string comes back as it is.
        /// </summary>
        internal string GetData(string ItemName, string Value)
        {
            // The item name picks both the conversion type and the formatter, so the wrong name
            // formats a value under another item's rules.
            DataItemDefinition itemDef = Context.Device.GetDataItemDefinition(ItemName);

            if (itemDef != null)
            {
                object ConvertValue;
                // The converted value goes into ConvertValue through the out parameter; the return
                // value of the conversion is not checked.
                LanguageNeutralConvertor.ConvertValueToNativeType(itemDef.DataType, Value, out ConvertValue);
                return Context.Device.GetFormatter(itemDef.Formatter).Format(ConvertValue, "");
            }
            else
                return Convert.ToString(Value, Info);
        }



        /// <summary>
        /// Maps a raw unit code to its localized label. Each link in the chain (definition, its
        /// Enum element, the enumeration, the matching item) may be missing, and a missing link
        /// returns an empty string.
        /// </summary>
        private string GetUnitData(string NDDAName, string Value)
        {
            // A blank item name returns early, before any device lookup.
            if (string.IsNullOrWhiteSpace(NDDAName)) return string.Empty;
            DataItemDefinition itemDef = Context.Device.GetDataItemDefinition(NDDAName);

            if (itemDef != null)
            {
                PropertyDefinition enumDef = itemDef.GetElement("Enum") as PropertyDefinition;
                if (enumDef != null && enumDef.Value != null)
                {
                    // Enumerations are reached through the concrete Device type, so a context
                    // whose device is another IDevice type throws here.
                    EnumerationDefinition e = ((Device)Context.Device).NDDADeviceConfiguration.GetEnumeration(enumDef.Value);
                    if (e != null)
                    {
                        // The raw value must match an enumeration item value; the label found is
                        // then localized through Context's resource provider, not DeviceWidget's.
                        EnumItemDefinition item = e.GetItemMatchingValue(Value);
                        if (item != null)
                            return Context.ResourceProvider.GetString(item.Label);
                    }
                }
            }
            return string.Empty;
        }


        /// <summary>
        /// Safe lookup in the device-data dictionary that gives an empty string for an absent key
        /// instead of throwing.
        /// </summary>
        private string GetKDVDeviceDataValue(string Name)
        {
            if (_KDVDeviceDataDic.ContainsKey(Name))
                return _KDVDeviceDataDic[Name];

            return string.Empty;
        }

        /// <summary>
        /// Plots the history of tests for the record's device on the trend control, sizes the axes
        /// to fit, sets the subtitle and saves the chart for the report. It must run before
        /// CreateReport for the report to show a current chart.
        /// </summary>
        public void UpdateGraph(Kdvdata _KDVData, TrendGraphControl _TrendGraphControl)
        {
            try
            {
                //Kdv Graph
                _TrendGraphControl.KDVAddItem("TimePeriodDifference");
                // Registers the two series before any points are added; the names match the
                // ItemValue names given to KDVUpdate in the loop.
                _TrendGraphControl.KDVAddItem("DEN_TimePeriodStability_UserCalibration");
                // The history is chosen by model, HART device id, sensor serial number and final
                // assembly number. This indexer, unlike later lookups, throws when
                // "FinalAssemblyNumber_Int32" is absent, and the catch then skips the whole graph.
                List<Kdvdata> AllKDVRepords = _KDVDataContext.GetCollection(_KDVData.DeviceModel, itemValueResultCollection["700HartDevID_700"].Value.ToString(), itemValueResultCollection["SensorSerialNumber"].Value.ToString(), _KDVDeviceDataDic["FinalAssemblyNumber_Int32"]);
                int index = 0;
                List<double> TimePeriodStabilityList = new List<double>();
                List<double> TimePeriodDifferenceList = new List<double>();

                foreach (Kdvdata item in AllKDVRepords)
                {
                    // Stops at the first record dated after the current test, so only records up
                    // to that point, in the order GetCollection returns them, are plotted.
                    if (item.DateTime > _KDVData.DateTime)
                        break;

                    index++;
                    // The point count grows by one before each update, so the graph holds exactly
                    // the records added so far.
                    _TrendGraphControl.proTrendControl.PeData.Points = index;

                    double UserTimePeriod = Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_UserCalibration", item.FactoryAverageTimePeriodUserCalibration));
                    double StabilityTimePeriod = Convert.ToDouble(GetData("DEN_TimePeriodStability_UserCalibration", item.TimePeriodStabilityUserCalibration));

                    ItemValueResultCollection results = new ItemValueResultCollection();
                    // Values are scaled by 1000 before plotting, and the axis limits below use the
                    // same scale; for example a stability of 0.042 is plotted as 42.
                    results.Add(new ItemValueResult(new ItemValue("DEN_TimePeriodStability_UserCalibration", StabilityTimePeriod * 1000)));
                    TimePeriodStabilityList.Add(StabilityTimePeriod * 1000);

                    // Same difference as the report's first result row, factory minus user
                    // calibration time period, taken per history record.
                    double TimeDifference = Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", item.FactoryAverageTimePeriodFactoryCalibration)) - UserTimePeriod;
                    TimePeriodDifferenceList.Add(TimeDifference * 1000);

                    results.Add(new ItemValueResult(new ItemValue("TimePeriodDifference", TimeDifference * 1000)));

                    _TrendGraphControl.KDVUpdate(results, item.DateTime);
                }


                // With no record on or before the test date the lists are empty and Max throws.
                // The catch then logs it, leaving the axes unscaled and no new image saved.
                double MaxValue1 = TimePeriodStabilityList.Max();
                double MinValue1 = TimePeriodStabilityList.Min();
                double MaxValue2 = TimePeriodDifferenceList.Max();
                double MinValue2 = TimePeriodDifferenceList.Min();

                // Default limits are ±300 on the left axis and ±100 on the right. Stability
                // extremes can widen the right axis and difference extremes the left.
                double LeftAxisMillValueMin = -300;
                double LeftAxisMillValueMax = 300;
                double RightAxisMillValueMin = -100;
                double RightAxisMillValueMax = 100;

                // A limit moves only when data goes beyond it, and then to twice the extreme. For
                // example a stability maximum of 150 sets the right maximum to 300, while a
                // minimum of -40 leaves -100 in place.
                if (MaxValue1 > RightAxisMillValueMax)
                    RightAxisMillValueMax = MaxValue1 * 2;

                if (MinValue1 < RightAxisMillValueMin)
                    RightAxisMillValueMin = MinValue1 * 2;

                if (MaxValue2 > LeftAxisMillValueMax)
                    LeftAxisMillValueMax = MaxValue2 * 2;

                if (MinValue2 < LeftAxisMillValueMin)
                    LeftAxisMillValueMin = MinValue2 * 2;

                _TrendGraphControl.proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = 1;
                // Starts the scrollbar at its first position with the last points in view, so the
                // newest tests are visible in the captured image.
                _TrendGraphControl.proTrendControl.PeUserInterface.Scrollbar.PointsToGraphInit = PointsToGraphInit.LastPoints;

                // MinMax manual scaling fixes both ends of each axis to the limits computed above
                // instead of automatic scaling.
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualScaleControlY = ManualScaleControl.MinMax;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMinY = LeftAxisMillValueMin;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMaxY = LeftAxisMillValueMax;

                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualScaleControlRY = ManualScaleControl.MinMax;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMinRY = RightAxisMillValueMin;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMaxRY = RightAxisMillValueMax;

                _TrendGraphControl.proTrendControl.Height = 483;
                _TrendGraphControl.proTrendControl.Width = 674;

                // Reinitializing and forcing a repaint applies the new scale and size before
                // SaveAsBMP captures the control; without it the image could show the old state.
                _TrendGraphControl.proTrendControl.PeFunction.ReinitializeResetImage();
                _TrendGraphControl.proTrendControl.Invalidate();
                _TrendGraphControl.proTrendControl.Update();

                string SubTitle = DeviceWidget.ResourceProvider.GetString("TransModel") + ": ";
                // The model comes from the record held by this instance, while the sensor serial
                // below comes from the record passed in.
                SubTitle += DeviceWidget.ResourceProvider.GetString(_KDVdata.DeviceModel).Trim();

                SubTitle += ", " + DeviceWidget.ResourceProvider.GetString("TranSerialNum") + ": ";
                string FinalAssemblyNumberValue = string.Empty;

                // Prefers the dictionary value and reads the device only when the key is missing;
                // a null read leaves the field empty in the subtitle.
                if (_KDVDeviceDataDic.Count > 0 && _KDVDeviceDataDic.ContainsKey("FinalAssemblyNumber") == true)
                    FinalAssemblyNumberValue = _KDVDeviceDataDic["FinalAssemblyNumber"];
                else
                {
                    object propertyValue = null;
                    Context.Device.Read("FinalAssemblyNumber", out propertyValue);
                    if (propertyValue != null)
                        FinalAssemblyNumberValue = propertyValue.ToString();
                }

                SubTitle += FinalAssemblyNumberValue.Trim();

                string SensorType = string.Empty;
                // Same fallback order as for the final assembly number, but read through ReadValue
                // with a host-priority operation context.
                if (_KDVDeviceDataDic.Count > 0 && _KDVDeviceDataDic.ContainsKey("SensorType_Str16") == true)
                    SensorType = _KDVDeviceDataDic["SensorType_Str16"];
                else
                    SensorType = Context.Device.ReadValue<string>("SensorType_Str16", new OperationContext(IOPriority.Host));
                
                SubTitle += ", " + DeviceWidget.ResourceProvider.GetString("SensorModel") + ": ";
  
                // An empty sensor type or serial leaves its label followed by nothing.
                if (!string.IsNullOrEmpty(SensorType))
                    SubTitle += SensorType.ToString().Trim();

                SubTitle += ", " + DeviceWidget.ResourceProvider.GetString("SensorSerialNum") + ": ";
                if (!string.IsNullOrEmpty(_KDVData.SensorSerialNumber))
                    SubTitle += _KDVData.SensorSerialNumber.Trim();

                _TrendGraphControl.proTrendControl.PeString.SubTitle = SubTitle;

                // Saved last so the image holds the finished scale, size and subtitle.
                SaveAsBMP(_TrendGraphControl.proTrendControl);
            }
            catch (Exception ex)
            {
                log.Error("Failed to update graph in UpdateGraph method", ex);
            }
        }

        /// <summary>
        /// Captures the top-left 675 by 480 pixels of the control and writes a copy of that image
        /// to the file CreateReport links to, overwriting any earlier chart.
        /// </summary>
        private void SaveAsBMP(System.Windows.Forms.Control control)
        {
            //Prepare Chart for show
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(675, 480);
            // DrawToBitmap paints the control into the bitmap at that fixed size, whatever size
            // the control itself has.
            control.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, 675, 480));

            System.Drawing.Bitmap bitmap1 = new System.Drawing.Bitmap(bitmap, bitmap.Width, bitmap.Height);
            // The file is written under ProLinkPath.ApplicationPath, the same folder that
            // CreateReport builds its link from.
            bitmap1.Save(ProLinkPath.ApplicationPath + @"\" + "CDM_TPS_KDVReportChart.png");
        }
        #endregion
    }
}
