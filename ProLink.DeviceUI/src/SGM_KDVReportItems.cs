/*
 * Builds a Known Density Verification report for a ReportViewer and renders a trend chart image
 * that the report shows. The caller passes in one stored test record, a dictionary of device
 * values saved with it, the device context, the widget and the viewer. CreateReport turns these
 * into labelled rows and localized parameters and binds them to a local report definition. Every
 * row value goes through GetData, which formats it with the device's own formatter when the item
 * is defined. UpdateGraph plots the test history on a trend control and saves it as a PNG in the
 * application folder. The report's image parameter points at that PNG, so UpdateGraph has to run
 * before the report renders for the chart to be current.
 */
using Microsoft.Reporting.WinForms;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DataEntityLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Holds the inputs for one verification report and fills a ReportViewer and a trend control
    /// from them. The only state shared between calls is the injected data, the row collections
    /// that CreateReport builds and the chart file on disk.
    /// </summary>
    internal class SGM_KDVReportItems
    {
        /// <summary>
        /// Supplies the device used to look up item definitions, formatters, enumerations and live
        /// reads when the dictionary lacks a value.
        /// </summary>
        private IDeviceContext Context { get; set; }

        /// <summary>
        /// Its resource provider localizes every row label, parameter text and unit suffix in the
        /// report.
        /// </summary>
        private IDeviceWidget DeviceWidget { get; set; }

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used only by UpdateGraph to load the earlier verification records for the same meter.
        /// </summary>
        private KDVDataContext _KDVDataContext { get; set; }

        /// <summary>
        /// The public row collections below stay null until CreateReport assigns them, and each
        /// call replaces them with new instances.
        /// </summary>
        public ObservableCollection<DataDictionary> _TestIdentification;

        public ObservableCollection<DataDictionary> _TestIdentification1;

        public ObservableCollection<DataDictionary> _MeterIdentification;

        public ObservableCollection<ViscosityDataDictionary> _DensityFactoryCalibrationCoefficient;

        public ObservableCollection<ViscosityDataDictionary> _GasCalibrationCoefficient;

        public ObservableCollection<ViscosityDataDictionary> _TimePeriodCalibrationCoefficient;

        public ObservableCollection<DataDictionary> _ActiveCalibrationData;

        public ObservableCollection<DataDictionary> _KnownDensityVerificationTestResult;

        public ObservableCollection<DataDictionary> _KnownDensityVerificationTestData;

        public ObservableCollection<DataDictionary> _KDVUserNoteInfo;

        /// <summary>
        /// The constructor replaces this initial empty dictionary with the caller's instance, so
        /// later changes the caller makes are visible here. An empty dictionary makes CreateReport
        /// leave the calibration tables empty and their headers blank.
        /// </summary>
        private readonly Dictionary<string, string> _KDVDeviceDataDic = new Dictionary<string, string>();

        /// <summary>
        /// Must be assigned before UpdateGraph is called, because that method indexes it for the
        /// device ID and sensor serial number. If it is null or lacks those items, the exception is
        /// caught and logged and no chart is drawn.
        /// </summary>
        public ItemValueResultCollection itemValueResultCollection { get; set; }

        /// <summary>
        /// Culture passed only to the fallback conversion in GetData, which returns the string
        /// unchanged.
        /// </summary>
        private readonly System.Globalization.CultureInfo Info = new System.Globalization.CultureInfo("en-US");

        /// <summary>
        /// The single stored verification record that the report describes.
        /// </summary>
        private readonly Kdvdata _KDVdata;

        private readonly ReportViewer rptViewer;

        /// <summary>
        /// Only stores references and does no work. The report is built by CreateReport and the
        /// chart by UpdateGraph.
        /// </summary>
        public SGM_KDVReportItems(Kdvdata KnownDensityVerificationData, Dictionary<string, string> KDVDeviceData, IDeviceContext _Context, IDeviceWidget _DeviceWidget, ReportViewer reportViewer, KDVDataContext _DataContext)
        {
            _KDVdata = KnownDensityVerificationData;
            _KDVDeviceDataDic = KDVDeviceData;
            Context = _Context;
            DeviceWidget = _DeviceWidget;
            rptViewer = reportViewer;
            _KDVDataContext = _DataContext;
        }

        /// <summary>
        /// Fills the local report one section at a time by building a collection of label and value
        /// rows, adding it as a named data source and setting localized text parameters. The data
        /// source and parameter names must match those declared in the report definition. Values
        /// from the record go through GetData, and values from the device dictionary go through
        /// GetKDVDeviceDataValue first. The method ends with RefreshReport so that the viewer
        /// renders with every source and parameter in place.
        /// </summary>
        public void CreateReport()
        {
            rptViewer.LocalReport.ReportEmbeddedResource = "ProLink.DeviceUI.SGMKDVReport.rdlc";
            rptViewer.LocalReport.ReportPath = @"KDV\SGMKDVReport.rdlc";
            _TestIdentification = new ObservableCollection<DataDictionary>();
            // Row labels are localized with the same key that GetData uses to look up the item
            // definition, so a defined item is shown with the device's formatting.
            _TestIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("InstrumentOwner"), DataValue = GetData("InstrumentOwner", _KDVdata.InstrumentOwner) });
            _TestIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Company"), DataValue = GetData("Company", _KDVdata.Company) });
            _TestIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TestName"), DataValue = GetData("TestName", _KDVdata.TestName) });
            // The test timestamp is not passed through GetData, so it is formatted with the
            // current culture's default date and time pattern.
            _TestIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("DateTime"), DataValue = _KDVdata.DateTime.ToString() });
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestIdentification", _TestIdentification));

            rptViewer.LocalReport.SetParameters(new ReportParameter("TestIdentification", DeviceWidget.ResourceProvider.GetString("TestIdentification")));

            _TestIdentification1 = new ObservableCollection<DataDictionary>();
            _TestIdentification1.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("ContactName"), DataValue = GetData("ContactName", _KDVdata.ContactName) });
            _TestIdentification1.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Telephone"), DataValue = GetData("Telephone", _KDVdata.Telephone) });
            _TestIdentification1.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Note"), DataValue = GetData("Note", _KDVdata.Note) });
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestIdentification1", _TestIdentification1));

            _MeterIdentification = new ObservableCollection<DataDictionary>();
            // The device model code is first used as a resource key to get a display name, and
            // that name is then passed to GetData.
            _MeterIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Model"), DataValue = GetData("Model", DeviceWidget.ResourceProvider.GetString(_KDVdata.DeviceModel)) });
            // The label key differs from the definition key here, so the format comes from the
            // OrionProductCode item definition.
            _MeterIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("ModelCode"), DataValue = GetData("OrionProductCode", _KDVdata.ModelCode) });
            _MeterIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("SerialNumber"), DataValue = GetData("SerialNumber", _KDVdata.SensorSerialNumber) });

            rptViewer.LocalReport.SetParameters(new ReportParameter("MeterIdentification", DeviceWidget.ResourceProvider.GetString("MeterIdentification")));
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("MeterIdentification", _MeterIdentification));

            _ActiveCalibrationData = new ObservableCollection<DataDictionary>();
            // When the dictionary is empty, the collection stays empty but is still added as a
            // data source, so the report always finds the dataset.
            if (_KDVDeviceDataDic.Count > 0)
            {
                // GetKDVDeviceDataValue adds one to the stored value, so a stored "0" appears as
                // "1".
                _ActiveCalibrationData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("ActiveCalibrationSet"), DataValue = GetData("ActiveCalibration", GetKDVDeviceDataValue("ActiveCalibration")) });
            }
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("ActiveCalibrationData", _ActiveCalibrationData));

            _GasCalibrationCoefficient = new ObservableCollection<ViscosityDataDictionary>();
            if (_KDVDeviceDataDic.Count > 0)
            {
                // Each row fills four columns from Set1 to Set4 of one limit, stored in the
                // UltraLow, Low, Medium and High fields in that order. These columns line up with
                // the Set1 to Set4 headings set further down.
                _GasCalibrationCoefficient.Add(new ViscosityDataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Low"), UltraLow = GetData("GasLowLimitSet1", GetKDVDeviceDataValue("GasLowLimitSet1")), Low = GetData("GasLowLimitSet2", GetKDVDeviceDataValue("GasLowLimitSet2")), Medium = GetData("GasLowLimitSet3", GetKDVDeviceDataValue("GasLowLimitSet3")), High = GetData("GasLowLimitSet4", GetKDVDeviceDataValue("GasLowLimitSet4")) });
                _GasCalibrationCoefficient.Add(new ViscosityDataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Medium"), UltraLow = GetData("GasMediumLimitSet1", GetKDVDeviceDataValue("GasMediumLimitSet1")), Low = GetData("GasMediumLimitSet2", GetKDVDeviceDataValue("GasMediumLimitSet2")), Medium = GetData("GasMediumLimitSet3", GetKDVDeviceDataValue("GasMediumLimitSet3")), High = GetData("GasMediumLimitSet4", GetKDVDeviceDataValue("GasMediumLimitSet4")) });
                _GasCalibrationCoefficient.Add(new ViscosityDataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("High"), UltraLow = GetData("GasHighLimitSet1", GetKDVDeviceDataValue("GasHighLimitSet1")), Low = GetData("GasHighLimitSet2", GetKDVDeviceDataValue("GasHighLimitSet2")), Medium = GetData("GasHighLimitSet3", GetKDVDeviceDataValue("GasHighLimitSet3")), High = GetData("GasHighLimitSet4", GetKDVDeviceDataValue("GasHighLimitSet4")) });
            }
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("GasDataCalibrationCoefficients", _GasCalibrationCoefficient));

            _TimePeriodCalibrationCoefficient = new ObservableCollection<ViscosityDataDictionary>();
            if (_KDVDeviceDataDic.Count > 0)
            {
                // Same column layout as the gas table, with the K0, K1 and K2 items of sets 1 to 4
                // giving the three rows.
                _TimePeriodCalibrationCoefficient.Add(new ViscosityDataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Low"), UltraLow = GetData("TimePeriodGasK0CalibrationSet1", GetKDVDeviceDataValue("TimePeriodGasK0CalibrationSet1")), Low = GetData("TimePeriodGasK0CalibrationSet2", GetKDVDeviceDataValue("TimePeriodGasK0CalibrationSet2")), Medium = GetData("TimePeriodGasK0CalibrationSet3", GetKDVDeviceDataValue("TimePeriodGasK0CalibrationSet3")), High = GetData("TimePeriodGasK0CalibrationSet4", GetKDVDeviceDataValue("TimePeriodGasK0CalibrationSet4")) });
                _TimePeriodCalibrationCoefficient.Add(new ViscosityDataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Medium"), UltraLow = GetData("TimePeriodGasK1CalibrationSet1", GetKDVDeviceDataValue("TimePeriodGasK1CalibrationSet1")), Low = GetData("TimePeriodGasK1CalibrationSet2", GetKDVDeviceDataValue("TimePeriodGasK1CalibrationSet2")), Medium = GetData("TimePeriodGasK1CalibrationSet3", GetKDVDeviceDataValue("TimePeriodGasK1CalibrationSet3")), High = GetData("TimePeriodGasK1CalibrationSet4", GetKDVDeviceDataValue("TimePeriodGasK1CalibrationSet4")) });
                _TimePeriodCalibrationCoefficient.Add(new ViscosityDataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("High"), UltraLow = GetData("TimePeriodGasK2CalibrationSet1", GetKDVDeviceDataValue("TimePeriodGasK2CalibrationSet1")), Low = GetData("TimePeriodGasK2CalibrationSet2", GetKDVDeviceDataValue("TimePeriodGasK2CalibrationSet2")), Medium = GetData("TimePeriodGasK2CalibrationSet3", GetKDVDeviceDataValue("TimePeriodGasK2CalibrationSet3")), High = GetData("TimePeriodGasK2CalibrationSet4", GetKDVDeviceDataValue("TimePeriodGasK2CalibrationSet4")) });
            }
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TimePeriodCalibrationCoefficients", _TimePeriodCalibrationCoefficient));

            // A stored measurement type of "4" adds a unit suffix to the gas header. When the
            // dictionary is empty this lookup returns an empty string, so control falls through to
            // the else branch and the header becomes a single space.
            if (GetKDVDeviceDataValue("GasMeasurementType") == "4")
            {
                rptViewer.LocalReport.SetParameters(new ReportParameter("GasDataHeader", DeviceWidget.ResourceProvider.GetString("GasData") + " ( " + DeviceWidget.ResourceProvider.GetString("gPermol") + " )"));
            }
            else
            {
                if (_KDVDeviceDataDic.Count > 0)
                {
                    rptViewer.LocalReport.SetParameters(new ReportParameter("GasDataHeader", DeviceWidget.ResourceProvider.GetString("GasData")));
                }
                else
                {
                    // A single space is used instead of an empty string, so the header parameter
                    // always has a value while the empty tables show nothing.
                    rptViewer.LocalReport.SetParameters(new ReportParameter("GasDataHeader", " "));
                }
            }

            // The time-period header follows the same rule: localized text when device data
            // exists, otherwise a single space.
            if (_KDVDeviceDataDic.Count > 0)
            {
                rptViewer.LocalReport.SetParameters(new ReportParameter("TimePeriodDataHeader", DeviceWidget.ResourceProvider.GetString("TimePeriodData")));
            }
            else
            {
                rptViewer.LocalReport.SetParameters(new ReportParameter("TimePeriodDataHeader", " "));
            }
            _DensityFactoryCalibrationCoefficient = new ObservableCollection<ViscosityDataDictionary>();
            // Column headings for all three coefficient tables are set once here. The table
            // headers themselves depend on the dictionary, but these headings do not.
            rptViewer.LocalReport.SetParameters(new ReportParameter("DensityCoefficients", DeviceWidget.ResourceProvider.GetString("SpecificGravity")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("Set1", DeviceWidget.ResourceProvider.GetString("Set1")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("Set2", DeviceWidget.ResourceProvider.GetString("Set2")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("Set3", DeviceWidget.ResourceProvider.GetString("Set3")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("Set4", DeviceWidget.ResourceProvider.GetString("Set4")));
            // Density coefficients come from the stored record and not from the device dictionary,
            // so this table is filled even when the dictionary is empty.
            _DensityFactoryCalibrationCoefficient.Add(new ViscosityDataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("K0"), UltraLow = GetData("Gas_K0Set1", _KDVdata.DensityK0sEt1), Low = GetData("Gas_K0Set2", _KDVdata.DensityK0sEt2), Medium = GetData("Gas_K0Set3", _KDVdata.DensityK0sEt3), High = GetData("Gas_K0Set4", _KDVdata.DensityK0sEt4) });
            _DensityFactoryCalibrationCoefficient.Add(new ViscosityDataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("K1"), UltraLow = GetData("Gas_K1Set1", _KDVdata.DensityK1sEt1), Low = GetData("Gas_K1Set2", _KDVdata.DensityK1sEt2), Medium = GetData("Gas_K1Set3", _KDVdata.DensityK1sEt3), High = GetData("Gas_K1Set4", _KDVdata.DensityK1sEt4) });
            _DensityFactoryCalibrationCoefficient.Add(new ViscosityDataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("K2"), UltraLow = GetData("Gas_K2Set1", _KDVdata.DensityK2sEt1), Low = GetData("Gas_K2Set2", _KDVdata.DensityK2sEt2), Medium = GetData("Gas_K2Set3", _KDVdata.DensityK2sEt3), High = GetData("Gas_K2Set4", _KDVdata.DensityK2sEt4) });

            rptViewer.LocalReport.SetParameters(new ReportParameter("FactoryCalibrationCoefficients", DeviceWidget.ResourceProvider.GetString("FactoryCalibrationCoefficients")));
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("DensityFactoryCalibrationCoefficients", _DensityFactoryCalibrationCoefficient));

            _KnownDensityVerificationTestData = new ObservableCollection<DataDictionary>();
            // Each test data value is the formatted reading followed by a space and a localized
            // unit string.
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodFactory"), DataValue = GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", _KDVdata.FactoryAverageTimePeriodFactoryCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond") });
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodTest"), DataValue = GetData("DEN_FactoryAverageTimePeriod_UserCalibration", _KDVdata.FactoryAverageTimePeriodUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond") });
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"), DataValue = GetData("DEN_TimePeriodStability_UserCalibration", _KDVdata.TimePeriodStabilityUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond") });
            // The temperature unit label is resolved from the device's TemperatureUnitCode
            // enumeration. If the code or its enumeration is missing, GetUnitData returns an empty
            // string and the value ends with a bare space.
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureTest"), DataValue = GetData("DEN_TemperatureAverage", _KDVdata.TemperatureAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")) });
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"), DataValue = GetData("DEN_TemperatureCheckAverage", _KDVdata.TemperatureCheckAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")) });
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("DriveGainTest"), DataValue = GetData("DEN_DriveGainAverage", _KDVdata.DriveGainAverage) + " " + DeviceWidget.ResourceProvider.GetString("Percent") });

            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestData", _KnownDensityVerificationTestData));

            _KnownDensityVerificationTestResult = new ObservableCollection<DataDictionary>();
            // The difference is computed from the formatted strings, which are parsed back with
            // the current culture. For example, 1000.12345 minus 1000.12000 gives "0.00345". The
            // record's failure field is used as a resource key, so the result column shows the
            // localized text for that field's value.
            _KnownDensityVerificationTestResult.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodDifference"), DataValue = ((Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", _KDVdata.FactoryAverageTimePeriodFactoryCalibration))) - Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_UserCalibration", _KDVdata.FactoryAverageTimePeriodUserCalibration))).ToString("0.00000") + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond"), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.CorrectedTimePeriodAverageFailurebit0) });
            // The later result rows show the same readings as the test data rows, and each adds
            // its own failure field as a localized result text.
            _KnownDensityVerificationTestResult.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"), DataValue = GetData("DEN_TimePeriodStability_UserCalibration", _KDVdata.TimePeriodStabilityUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond"), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.TimePeriodAverageFailurebit1) });
            _KnownDensityVerificationTestResult.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"), DataValue = GetData("DEN_TemperatureCheckAverage", _KDVdata.TemperatureCheckAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.TemperatureStabilityAverageFailurebit2) });
            _KnownDensityVerificationTestResult.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("DriveGainTest"), DataValue = GetData("DEN_DriveGainAverage", _KDVdata.DriveGainAverage) + " " + DeviceWidget.ResourceProvider.GetString("Percent"), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.DriveGainStabilityAverageFailurebit3) });

            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestResult", _KnownDensityVerificationTestResult));

            // The notes section is fixed localized text. Only its parameters are set here, and no
            // record values are used.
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

            // Pairs each sub-test label with the localized correction text shown under the notes.
            // Three of the four rows share the same correction key.
            _KDVUserNoteInfo = new ObservableCollection<DataDictionary>();
            _KDVUserNoteInfo.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodDifference"), DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection") });
            _KDVUserNoteInfo.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"), DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection") });
            _KDVUserNoteInfo.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"), DataValue = DeviceWidget.ResourceProvider.GetString("TemperatureCorrection") });
            _KDVUserNoteInfo.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("DriveGain"), DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection") });
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVUserNoteInformation", _KDVUserNoteInfo));

            // An empty collection is bound so that the header dataset named in the report
            // definition always has a source.
            ObservableCollection<DataDictionary> _KDVUserNoteHeaderInfo = new ObservableCollection<DataDictionary>();

            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVUserNoteHeaderInformation", _KDVUserNoteHeaderInfo));

            rptViewer.LocalReport.SetParameters(new ReportParameter("MainHeader", DeviceWidget.ResourceProvider.GetString("KnowDensityVerificationPropertyGridWidget")));

            // The local variable shadows the DateTime type name in this method. Long date and time
            // strings follow the current culture.
            String DateTime = _KDVdata.DateTime.ToLongDateString();
            String Time = _KDVdata.DateTime.ToLongTimeString();
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVReportDate", DateTime));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVReportTime", Time));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTest", DeviceWidget.ResourceProvider.GetString("KnownDensityVerificationTest")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTestData", DeviceWidget.ResourceProvider.GetString("TestData")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTestResult", DeviceWidget.ResourceProvider.GetString("TestResult")));

            // KDVTestResult is added a second time with the same collection, so both entries show
            // the same rows.
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestResult", _KnownDensityVerificationTestResult));

            rptViewer.LocalReport.SetParameters(new ReportParameter("CustomerSignature", DeviceWidget.ResourceProvider.GetString("CustomerSignature")));
            // A file URL to the PNG that SaveAsBMP writes into the application folder. The report
            // shows whatever chart UpdateGraph saved most recently.
            String Path = "file://" + ProLink.Core.Util.ProLinkPath.ApplicationPath + "\\" + "SGM_KDVReportChart.png";
            rptViewer.LocalReport.SetParameters(new ReportParameter("ImgPath", Path));

            // Renders the report with every data source and parameter set above.
            rptViewer.RefreshReport();
        }

        /// <summary>
        /// Converts a raw string to the item's native type and formats it with the formatter the
        /// device assigns to that item. If the device has no definition for ItemName, the value
        /// comes back unchanged. The conversion's success flag is not checked, so the formatter
        /// receives whatever the converter sets in newValue.
        /// </summary>
        internal string GetData(string ItemName, string Value)
        {
            DataItemDefinition item = Context.Device.GetDataItemDefinition(ItemName);
            if (item != null)
            {           
                object newValue;

                LanguageNeutralConvertor.ConvertValueToNativeType(item.DataType, Value, out newValue);
                // The empty second argument passes no format override to the device formatter.
                return Context.Device.GetFormatter(item.Formatter).Format(newValue, "");
            }
            else
                return Convert.ToString(Value, Info);
        }

        /// <summary>
        /// Maps a stored code to the localized label of the matching enumeration entry. The item
        /// definition's "Enum" property names an enumeration in the device configuration, and that
        /// enumeration is searched for Value. Any missing link in this chain returns an empty
        /// string. Context.Device must be the concrete Device type, because the cast throws
        /// otherwise.
        /// </summary>
        private string GetUnitData(string NDDAName, string Value)
        {
            if(string.IsNullOrWhiteSpace(NDDAName))
            {
                return string.Empty;
            }
            DataItemDefinition item = Context.Device.GetDataItemDefinition(NDDAName);
            if (item != null)
            {
                PropertyDefinition Item = item.GetElement("Enum") as PropertyDefinition;
                if (Item != null && Item.Value != null)
                {
                    EnumerationDefinition EnumCollection = ((Device)Context.Device).NDDADeviceConfiguration.GetEnumeration(Item.Value);
                    if (EnumCollection != null)
                    {
                        var EntitleCentity = EnumCollection.GetItemMatchingValue(Value);
                        if(EntitleCentity != null)
                        {
                            // Uses the context's resource provider, not the widget's, to localize
                            // the entry label.
                            return Context.ResourceProvider.GetString(EntitleCentity.Label);
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the dictionary value for Name, or an empty string if the key is absent.
        /// ActiveCalibration is the one special case: a non-blank value is parsed as a 16-bit
        /// integer and increased by one, so "2" becomes "3". If parsing fails, the error is logged
        /// and the raw stored string is returned. A blank value is also returned unchanged.
        /// </summary>
        private string GetKDVDeviceDataValue(String Name)
        {
            if (_KDVDeviceDataDic.ContainsKey(Name))
            {
                if (Name == "ActiveCalibration")
                {
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(_KDVDeviceDataDic[Name]))
                        {
                            int num = Convert.ToInt16(_KDVDeviceDataDic[Name]) + 1;
                            return num.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Active Calibration error while converting data from DB", ex);
                    }
                }
                return _KDVDeviceDataDic[Name];
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Draws the history of time-period stability against time-period difference on the given
        /// trend control, then saves the control as the PNG that the report links. Any exception
        /// along the way is caught and logged, and no image is written then. This includes a
        /// missing dictionary key, an unset itemValueResultCollection or an empty history.
        /// </summary>
        public void UpdateGraph(Kdvdata _KDVData, TrendGraphControl _TrendGraphControl)
        {
            try
            {
                // Registers the two series names that each plotted record uses in its ItemValue
                // entries below.
                _TrendGraphControl.KDVAddItem("TimePeriodDifference");
                _TrendGraphControl.KDVAddItem("DEN_TimePeriodStability_UserCalibration");

                // Loads the records for the same model, device ID, sensor serial number and final
                // assembly number. The dictionary must contain FinalAssemblyNumber_Int32, because
                // indexing an absent key throws.
                List<Kdvdata> _KDVDatetime = _KDVDataContext.GetCollection(_KDVData.DeviceModel, itemValueResultCollection["700HartDevID_700"].Value.ToString(), itemValueResultCollection["SensorSerialNumber"].Value.ToString(), _KDVDeviceDataDic["FinalAssemblyNumber_Int32"]);
                int i = 0;
                List<double> XAxisList = new List<double>();
                List<double> YAxisList = new List<double>();
                // Stops at the first record dated after the current test, so only records that
                // come before it in the returned order are plotted.
                foreach (Kdvdata item in _KDVDatetime)
                {
                    if (item.DateTime > _KDVData.DateTime)
                    {
                        break;
                    }
                    i++;
                    // Grows the control's point count by one for each plotted record before that
                    // record's values are pushed.
                    _TrendGraphControl.proTrendControl.PeData.Points = i;
                    double factory = Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_UserCalibration", item.FactoryAverageTimePeriodUserCalibration));
                    double timeperiod = Convert.ToDouble(GetData("DEN_TimePeriodStability_UserCalibration", item.TimePeriodStabilityUserCalibration));
                    // This local collection hides the property of the same name. It is new for
                    // each record and holds only that record's two plotted values.
                    ItemValueResultCollection itemValueResultCollection = new ItemValueResultCollection();
                    // Both values are scaled by 1000 before plotting. For example, a stability of
                    // 0.004 is plotted as 4.
                    itemValueResultCollection.Add(new ItemValueResult(new ItemValue("DEN_TimePeriodStability_UserCalibration", (timeperiod * 1000))));
                    XAxisList.Add(timeperiod * 1000);
                    // The difference is the factory-calibration average minus the user-calibration
                    // average, parsed from the GetData output with the current culture.
                    double DifferenceTimePeriod = Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", item.FactoryAverageTimePeriodFactoryCalibration)) - factory;
                    YAxisList.Add(DifferenceTimePeriod * 1000);
                    itemValueResultCollection.Add(new ItemValueResult(new ItemValue("TimePeriodDifference", (DifferenceTimePeriod * 1000))));

                    _TrendGraphControl.KDVUpdate(itemValueResultCollection, item.DateTime);
                }

                // Max and Min throw on empty lists, so a history with no records up to the test
                // date ends in the catch block.
                double MaxXAxis = XAxisList.Max();
                double MinXAxis = XAxisList.Min();

                double MaxYAxis = YAxisList.Max();
                double MinYAxis = YAxisList.Min();

                // The left Y axis shows the difference and starts at plus or minus 20. The right Y
                // axis shows stability and starts at plus or minus 10.
                double LeftMinRange = -20;
                double LeftMaxRange = 20;

                double RightMinRange = -10;
                double RightMaxRange = 10;
                // An extreme beyond a default bound moves that bound to twice the extreme, leaving
                // headroom. For example, a stability maximum of 15 sets the right maximum to 30,
                // and a difference minimum of -25 sets the left minimum to -50. Values inside the
                // defaults leave them unchanged.
                if (MaxXAxis > RightMaxRange)
                {
                    RightMaxRange = MaxXAxis * 2;
                }
                if (MinXAxis < RightMinRange)
                {
                    RightMinRange = MinXAxis * 2;
                }
                if (MaxYAxis > LeftMaxRange)
                {
                    LeftMaxRange = MaxYAxis * 2;
                }
                if (MinYAxis < LeftMinRange)
                {
                    LeftMinRange = MinYAxis * 2;
                }

                // Starts the view at the last points and fixes both Y scales at the ranges
                // computed above, so the control does not choose its own scale.
                _TrendGraphControl.proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = 1;
                _TrendGraphControl.proTrendControl.PeUserInterface.Scrollbar.PointsToGraphInit = Gigasoft.ProEssentials.Enums.PointsToGraphInit.Last;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualScaleControlY = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinAndMax;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMinY = LeftMinRange;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMaxY = LeftMaxRange;

                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualScaleControlRY = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinAndMax;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMinRY = RightMinRange;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMaxRY = RightMaxRange;

                // The control is sized before reinitializing and repainting so that the image
                // captured in SaveAsBMP is drawn at this layout.
                _TrendGraphControl.proTrendControl.Height = 483;
                _TrendGraphControl.proTrendControl.Width = 674;
                _TrendGraphControl.proTrendControl.PeFunction.ReinitializeResetImage();
                _TrendGraphControl.proTrendControl.Invalidate();
                _TrendGraphControl.proTrendControl.Update();

                // The subtitle lists transmitter model, transmitter serial number, sensor model
                // and sensor serial number. Each value is trimmed, and a missing value leaves its
                // label with nothing after it.
                String SubTitle = DeviceWidget.ResourceProvider.GetString("TransModel") + ": ";
                // The model comes from the record given to the constructor, while the sensor
                // serial number further down comes from the record passed to this method.
                SubTitle += DeviceWidget.ResourceProvider.GetString(_KDVdata.DeviceModel).Trim();
                SubTitle += ", " + DeviceWidget.ResourceProvider.GetString("TranSerialNum") + ": ";

                string FinalAssemblyNumberString = string.Empty;
                // The final assembly number is taken from the stored dictionary when present,
                // otherwise it is read live from the device. It stays empty if the read returns
                // null.
                if (_KDVDeviceDataDic.Count > 0 && _KDVDeviceDataDic.ContainsKey("FinalAssemblyNumber"))
                {
                    FinalAssemblyNumberString = _KDVDeviceDataDic["FinalAssemblyNumber"];
                }
                else
                {
                    object FinalAssemblyNo = null;
                    Context.Device.Read("FinalAssemblyNumber", out FinalAssemblyNo);

                    if (FinalAssemblyNo != null)

                        FinalAssemblyNumberString = FinalAssemblyNo.ToString();
                }
                SubTitle += FinalAssemblyNumberString.Trim();

                string SensorType = string.Empty;
                if (_KDVDeviceDataDic.Count > 0 && _KDVDeviceDataDic.ContainsKey("SensorType_Str16"))
                {
                    SensorType = _KDVDeviceDataDic["SensorType_Str16"];
                }
                else
                {
                    // When the stored data has no sensor type, it is read from the device at high
                    // I/O priority.
                    SensorType = Context.Device.ReadValue<String>("SensorType_Str16", new OperationContext(IOPriority.High));
                }

                SubTitle += ", " + DeviceWidget.ResourceProvider.GetString("SensorModel") + ": ";
                if (!string.IsNullOrEmpty(SensorType))
                {
                    SubTitle += SensorType.ToString().Trim();
                }
                SubTitle += ", " + DeviceWidget.ResourceProvider.GetString("SensorSerialNum") + ": ";
                if (!string.IsNullOrEmpty(_KDVData.SensorSerialNumber))
                {
                    SubTitle += _KDVData.SensorSerialNumber.Trim();
                }

                _TrendGraphControl.proTrendControl.PeString.SubTitle = SubTitle;
                // Saved last, so the image includes the subtitle and the final axis settings.
                SaveAsBMP(_TrendGraphControl.proTrendControl);
            }
            catch (Exception ex)
            {
                log.Error("Failed to update graph in UpdateGraph method", ex);
            }
        }

        /// <summary>
        /// Draws the control into a fixed 675 by 480 bitmap and writes a copy of the same size to
        /// the file named in the report's image parameter, replacing the previous chart.
        /// </summary>
        private void SaveAsBMP(System.Windows.Forms.Control control)
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(675, 480);
            control.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, 675, 480));

            // The copy keeps the full width and height of the captured bitmap.
            System.Drawing.Bitmap croppedBitmap = new System.Drawing.Bitmap(bitmap, bitmap.Width, bitmap.Height);
            // Saved in the application folder, where the report links the image from.
            croppedBitmap.Save(ProLink.Core.Util.ProLinkPath.ApplicationPath + "\\" + "SGM_KDVReportChart.png");
        }
    }
}
