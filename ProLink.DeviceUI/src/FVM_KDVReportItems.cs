/*
 * Builds a printable known density verification report for one stored test record, and the trend
 * chart shown in it, using a local RDLC report in a WinForms ReportViewer. The constructor takes
 * the test record, a string dictionary of extra device values, the device context and widget, the
 * viewer, and a data context holding earlier records. CreateReport fills named row collections
 * with localized labels and with values formatted by GetData, GetUnitData and
 * GetKDVDeviceDataValue, adds each collection as a report data source, sets the text parameters
 * and refreshes the viewer. UpdateGraph plots the saved history on a trend control, scales its
 * axes and writes the chart to a PNG under the application path. CreateReport points the report's
 * ImgPath parameter at that PNG, so the report shows whatever image the file held when it was
 * rendered. itemValueResultCollection has to be set before UpdateGraph runs, because UpdateGraph
 * reads values from it to select the history.
 */
using Microsoft.Reporting.WinForms;
using NLog;
using ProLink.Controls;
using ProLink.DataEntityLibrary;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using IDeviceContext = ProLink.Core.UI.IDeviceContext;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Holds the inputs given at construction and the row collections built by CreateReport. Each
    /// CreateReport call replaces every collection with a new instance, so a reference taken
    /// earlier keeps the old rows.
    /// </summary>
    internal class FVM_KDVReportItems
    {
        /// <summary>
        /// The test record that every report row and the chart subtitle's model are read from.
        /// UpdateGraph also takes a record as an argument, and that argument drives the history
        /// query and the sensor serial number instead.
        /// </summary>
        private readonly Kdvdata _KDVdata;

        //Meter identification column1
        public ObservableCollection<DataDictionary> _TestIdentification;

        //Meter identification column2
        public ObservableCollection<DataDictionary> _TestIdentification1;

        //Meter identification column3
        public ObservableCollection<DataDictionary> _MeterIdentification;        

        /// <summary>
        /// Holds the viscosity coefficient rows V0 to V2, each with four range columns. The column
        /// captions are kept apart, in the single header row of
        /// _ViscosityHeaderFactoryCalibrationCoefficient.
        /// </summary>
        public ObservableCollection<ViscosityDataDictionary> _ViscosityFactoryCalibrationCoefficient;

        /// <summary>
        /// Holds one row whose columns carry the localized range names rather than numbers, so the
        /// report can print them above the coefficient rows.
        /// </summary>
        public ObservableCollection<ViscosityDataDictionary> _ViscosityHeaderFactoryCalibrationCoefficient;

        public ObservableCollection<DataDictionary> _DensityFactoryCalibrationCoefficient;

        /// <summary>
        /// Holds the KV4 to KV6 rows with medium and high columns, filled from the device data
        /// dictionary rather than the test record. The collection stays empty when that dictionary
        /// has no entries.
        /// </summary>
        public ObservableCollection<ViscosityCompDensityDataDictionary> _ViscosityCompDensityCoefficient;

        /// <summary>
        /// Holds the caption row for the KV table, built under the same non-empty dictionary
        /// condition as the rows.
        /// </summary>
        public ObservableCollection<ViscosityCompDensityDataDictionary> _ViscosityCompforDensityHeaderCoefficient;

        public ObservableCollection<DataDictionary> _TemperatureFactoryCalibrationCoefficient;

        /// <summary>
        /// Each row pairs a measured value with DataValueResult, the localized text looked up from
        /// the stored failure bit of that sub test.
        /// </summary>
        public ObservableCollection<DataDictionary> _KnownDensityVerificationTestResult;
        /// <summary>
        /// Holds the measured averages of the test, each followed by a space and its unit text.
        /// </summary>
        public ObservableCollection<DataDictionary> _KnownDensityVerificationTestData;
        /// <summary>
        /// Maps each sub test caption to the localized correction text printed in the notes
        /// section.
        /// </summary>
        public ObservableCollection<DataDictionary> _KDVUserNoteInfo;

        /// <summary>
        /// Holds string values read from the device, keyed by names such as KV4Index0,
        /// TemperatureUnitCode and FinalAssemblyNumber_Int32. The constructor replaces this empty
        /// initializer with the dictionary it is given.
        /// </summary>
        private readonly Dictionary<string, string> _KDVDeviceDataDic = new Dictionary<string, string>();

        //Report View
        readonly ReportViewer  rptViewer;

        // logger
        private readonly Logger          log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gives access to the device for data item definitions, formatters and enumerations, and
        /// for reading values the dictionary lacks.
        /// </summary>
        private IDeviceContext Context
        {
            get;
            set;
        }

        /// <summary>
        /// Its ResourceProvider supplies almost every localized label and caption. GetUnitData is
        /// the one place that uses Context's provider instead.
        /// </summary>
        private IDeviceWidget DeviceWidget
        {
            get;
            set;
        }

        /// <summary>
        /// Supplies the stored history of test records that UpdateGraph plots.
        /// </summary>
        private KDVDataContext _KDVDataContext
        {
            get;
            set;
        }

        /// <summary>
        /// The caller must set this before UpdateGraph runs. UpdateGraph indexes it by
        /// 700HartDevID_700 and SensorSerialNumber to select the history.
        /// </summary>
        public ItemValueResultCollection itemValueResultCollection
        {
            get;
            set;
        }

        /// <summary>
        /// Only stores references. Nothing is read, formatted or rendered until CreateReport or
        /// UpdateGraph runs.
        /// </summary>
        public FVM_KDVReportItems(Kdvdata KnownDensityVerificationData, Dictionary<string, string> KDVDeviceData, IDeviceContext _Context, IDeviceWidget _DeviceWidget, ReportViewer reportViewer, KDVDataContext _DataContext)
        {
            _KDVdata = KnownDensityVerificationData;
            _KDVDeviceDataDic = KDVDeviceData;
            Context = _Context;
            DeviceWidget = _DeviceWidget;
            rptViewer = reportViewer;
            _KDVDataContext = _DataContext;
        }

        private readonly CultureInfo Info = new CultureInfo("en-US");

        /// <summary>
        /// Rebuilds every row collection and appends each to the viewer's data sources under the
        /// dataset name the report definition binds to, then sets the text parameters and refreshes
        /// the viewer. Nothing here clears the viewer's existing data sources first. Exceptions
        /// from the formatting and parsing steps are not caught in this method.
        /// </summary>
        public void CreateReport()
        {
            // The report definition is named twice: once as an embedded resource and once as a
            // file path relative to the working directory.
            rptViewer.LocalReport.ReportEmbeddedResource = "ProLink.DeviceUI.FVMKDVReport.rdlc";
            rptViewer.LocalReport.ReportPath = @"KDV\FVMKDVReport.rdlc";

            //Meter or transmitter Identification column1
            _TestIdentification = new ObservableCollection<DataDictionary>();
            // Each row takes its label from the resource provider and its value through GetData.
            // GetData formats the raw string with the device's definition for the named item, or
            // returns it as is when the device has no such definition.
            _TestIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("InstrumentOwner"), DataValue = GetData("InstrumentOwner", _KDVdata.InstrumentOwner) });
            _TestIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Company"), DataValue = GetData("Company", _KDVdata.Company) });
            _TestIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TestName"), DataValue = GetData("TestName", _KDVdata.TestName) });
            // The date is not passed through GetData. DateTime.ToString uses the current culture's
            // short date and long time pattern.
            _TestIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("DateTime"), DataValue = _KDVdata.DateTime.ToString() });
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestIdentification", _TestIdentification));
            // The section title is passed as a report parameter, separate from the data rows.
            rptViewer.LocalReport.SetParameters(new ReportParameter("TestIdentification", DeviceWidget.ResourceProvider.GetString("TestIdentification")));

            //Meter or transmitter Identification column2
            _TestIdentification1 = new ObservableCollection<DataDictionary>();
            _TestIdentification1.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("ContactName"), DataValue = GetData("ContactName", _KDVdata.ContactName) });
            _TestIdentification1.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Telephone"), DataValue = GetData("Telephone", _KDVdata.Telephone) });
            _TestIdentification1.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Note"), DataValue = GetData("Note", _KDVdata.Note) });
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestIdentification1", _TestIdentification1));

            //Meter or transmitter identification column3
            _MeterIdentification = new ObservableCollection<DataDictionary>();
            // DeviceModel is itself used as a resource key, so GetData formats the localized model
            // name, not the stored code.
            _MeterIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Model"), DataValue = GetData("Model", DeviceWidget.ResourceProvider.GetString(_KDVdata.DeviceModel)) });
            // The formatting definition is looked up under OrionProductCode, while the label uses
            // the ModelCode resource.
            _MeterIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("ModelCode"), DataValue = GetData("OrionProductCode", _KDVdata.ModelCode) });
            _MeterIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("SerialNumber"), DataValue = GetData("SerialNumber", _KDVdata.SensorSerialNumber) });
            
            rptViewer.LocalReport.SetParameters(new ReportParameter("MeterIdentification", DeviceWidget.ResourceProvider.GetString("MeterIdentification")));
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("MeterIdentification", _MeterIdentification));

            //Factory calibration coefficients
            _DensityFactoryCalibrationCoefficient = new ObservableCollection<DataDictionary>();
            _DensityFactoryCalibrationCoefficient.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("DensityK0"), DataValue = GetData("DEN_K0", _KDVdata.DensityK0) });
            _DensityFactoryCalibrationCoefficient.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("K1"), DataValue = GetData("DEN_K1", _KDVdata.DensityK1) });
            _DensityFactoryCalibrationCoefficient.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("K2"), DataValue = GetData("DEN_K2", _KDVdata.DensityK2) });
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("DensityFactoryCalibrationCoefficients", _DensityFactoryCalibrationCoefficient));

            //Density viscosity compensation Header(Medium, High)
            _ViscosityCompforDensityHeaderCoefficient = new ObservableCollection<ViscosityCompDensityDataDictionary>();
            // Without device data the caption row is left out, but the data source is still added
            // below with no rows, so the dataset name is bound in both cases.
            if (_KDVDeviceDataDic.Count > 0)
            {
                _ViscosityCompforDensityHeaderCoefficient.Add(new ViscosityCompDensityDataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("ViscosityCompensationforDensity"), Medium = DeviceWidget.ResourceProvider.GetString("Medium"), High = DeviceWidget.ResourceProvider.GetString("High") });
            }
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("ViscosityCompforDensityHeader", _ViscosityCompforDensityHeaderCoefficient));

            //Density compensation for viscosity (medium, High)
            _ViscosityCompDensityCoefficient = new ObservableCollection<ViscosityCompDensityDataDictionary>();
            if (_KDVDeviceDataDic.Count > 0)
            {
                // For each coefficient, index 0 fills the medium column and index 1 fills the high
                // column. A key missing from the dictionary passes an empty string to GetData.
                _ViscosityCompDensityCoefficient.Add(new ViscosityCompDensityDataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("KV4CalibrationFactor"), Medium = GetData("KV4Index0", GetKDVDeviceDataValue("KV4Index0")), High = GetData("KV4Index1", GetKDVDeviceDataValue("KV4Index1")) });
                _ViscosityCompDensityCoefficient.Add(new ViscosityCompDensityDataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("KV5CalibrationFactor"), Medium = GetData("KV5Index0", GetKDVDeviceDataValue("KV5Index0")), High = GetData("KV5Index1", GetKDVDeviceDataValue("KV5Index1")) });
                _ViscosityCompDensityCoefficient.Add(new ViscosityCompDensityDataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("KV6CalibrationFactor"), Medium = GetData("KV6Index0", GetKDVDeviceDataValue("KV6Index0")), High = GetData("KV6Index1", GetKDVDeviceDataValue("KV6Index1")) });
            }
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("ViscosityCompforDensity", _ViscosityCompDensityCoefficient));

            //Viscosity Factory calibration coefficient(ultralow, low medium, high)
            _ViscosityFactoryCalibrationCoefficient = new ObservableCollection<ViscosityDataDictionary>();
            // Index 0 to 3 of each item name fill the ultra low, low, medium and high columns, in
            // the same order as the caption row built below.
            _ViscosityFactoryCalibrationCoefficient.Add(new ViscosityDataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("V0"),
                UltraLow = GetData("Vicosity0Index0", _KDVdata.ViscosityV0uLtraLow),
                Low = GetData("Vicosity0Index1", _KDVdata.ViscosityV0lOw),
                Medium = GetData("Vicosity0Index2", _KDVdata.ViscosityV0mEdium),
                High = GetData("Vicosity0Index3", _KDVdata.ViscosityV0hIgh)
            });
            _ViscosityFactoryCalibrationCoefficient.Add(new ViscosityDataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("V1"),
                UltraLow = GetData("Vicosity1Index0", _KDVdata.ViscosityV1uLtraLow),
                Low = GetData("Vicosity1Index1", _KDVdata.ViscosityV1lOw),
                Medium = GetData("Vicosity1Index2", _KDVdata.ViscosityV1mEdium),
                High = GetData("Vicosity1Index3", _KDVdata.ViscosityV1hIgh)
            });
            _ViscosityFactoryCalibrationCoefficient.Add(new ViscosityDataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("V2"),
                UltraLow = GetData("Vicosity2Index0", _KDVdata.ViscosityV2uLtraLow),
                Low = GetData("Vicosity2Index1", _KDVdata.ViscosityV2lOw),
                Medium = GetData("Vicosity2Index2", _KDVdata.ViscosityV2mEdium),
                High = GetData("Vicosity2Index3", _KDVdata.ViscosityV2hIgh)
            });
            rptViewer.LocalReport.SetParameters(new ReportParameter("FactoryCalibrationCoefficients", DeviceWidget.ResourceProvider.GetString("FactoryCalibrationCoefficients")));
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("ViscosityFactoryCalibrationCoefficients", _ViscosityFactoryCalibrationCoefficient));

            _ViscosityHeaderFactoryCalibrationCoefficient = new ObservableCollection<ViscosityDataDictionary>();
            // A single row of labels: DataKey names the block, and each range column holds its
            // localized range name.
            _ViscosityHeaderFactoryCalibrationCoefficient.Add(new ViscosityDataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("Viscosity"),
                UltraLow = DeviceWidget.ResourceProvider.GetString("UltraLow"),
                Low = DeviceWidget.ResourceProvider.GetString("Low"),
                Medium = DeviceWidget.ResourceProvider.GetString("Medium"),
                High = DeviceWidget.ResourceProvider.GetString("High")
            });
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("ViscosityHeaderFactoryCalibrationCoefficients", _ViscosityHeaderFactoryCalibrationCoefficient));

            //Factory calibration coefficients (K18, K19)
            _TemperatureFactoryCalibrationCoefficient = new ObservableCollection<DataDictionary>();
            // For K18 the label key differs from the format key; for K19 the same name DEN_K19
            // serves as both.
            _TemperatureFactoryCalibrationCoefficient.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TemperatureK18"), DataValue = GetData("DEN_K18", _KDVdata.TemperatureK18) });
            _TemperatureFactoryCalibrationCoefficient.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("DEN_K19"), DataValue = GetData("DEN_K19", _KDVdata.TemperatureK19) });
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TemperatureFactoryCalibrationCoefficients", _TemperatureFactoryCalibrationCoefficient));

            //Known Density Verification Test Data
            _KnownDensityVerificationTestData = new ObservableCollection<DataDictionary>();
            // The unit is appended to the formatted text after a space, so the value column holds
            // text rather than a number.
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodFactory"), DataValue = GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", _KDVdata.FactoryAverageTimePeriodFactoryCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond") });
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodTest"), DataValue = GetData("DEN_FactoryAverageTimePeriod_UserCalibration", _KDVdata.FactoryAverageTimePeriodUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond") });
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"), DataValue = GetData("DEN_TimePeriodStability_UserCalibration", _KDVdata.TimePeriodStabilityUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond") });
            // The temperature unit comes from the device's TemperatureUnitCode through
            // GetUnitData. When the code or its enumeration entry is missing, the unit is empty
            // and the value ends in a trailing space.
            _KnownDensityVerificationTestData.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureTest"),
                DataValue = GetData("DEN_TemperatureAverage", _KDVdata.TemperatureAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode"))
            });
            _KnownDensityVerificationTestData.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"),
                DataValue = GetData("DEN_TemperatureCheckAverage", _KDVdata.TemperatureCheckAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode"))
            });
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("DriveGainTest"), DataValue = GetData("DEN_DriveGainAverage", _KDVdata.DriveGainAverage) + " " + DeviceWidget.ResourceProvider.GetString("Percent") });
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestData", _KnownDensityVerificationTestData));

            //Known Density Verification Test Result
            _KnownDensityVerificationTestResult = new ObservableCollection<DataDictionary>();
            _KnownDensityVerificationTestResult.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodDifference"),
                DataValue = (Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", _KDVdata.FactoryAverageTimePeriodFactoryCalibration)) - Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_UserCalibration", _KDVdata.FactoryAverageTimePeriodUserCalibration))).ToString("0.00000") + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond"),
                DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.CorrectedTimePeriodAverageFailurebit0)
            });
            // The remaining rows repeat values from the test data table and attach, in turn, the
            // failure bit text for time period stability, temperature stability and drive gain.
            _KnownDensityVerificationTestResult.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"),
                DataValue = GetData("DEN_TimePeriodStability_UserCalibration", _KDVdata.TimePeriodStabilityUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond"),
                DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.TimePeriodAverageFailurebit1)
            });
            _KnownDensityVerificationTestResult.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"),
                DataValue = GetData("DEN_TemperatureCheckAverage", _KDVdata.TemperatureCheckAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")),
                DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.TemperatureStabilityAverageFailurebit2)
            });
            _KnownDensityVerificationTestResult.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("DriveGainTest"), DataValue = GetData("DEN_DriveGainAverage", _KDVdata.DriveGainAverage) + " " + DeviceWidget.ResourceProvider.GetString("Percent"), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.DriveGainStabilityAverageFailurebit3) });
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestResult", _KnownDensityVerificationTestResult));

            //User Notes
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVUserNote", DeviceWidget.ResourceProvider.GetString("NOTES")));

            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes1Title", DeviceWidget.ResourceProvider.GetString("KDVNotes1Title")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes1Para1", DeviceWidget.ResourceProvider.GetString("KDVNotes1Para1")));

            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes2Title", DeviceWidget.ResourceProvider.GetString("KDVNotes2Title")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes2Para1", DeviceWidget.ResourceProvider.GetString("KDVNotes2Para1")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes2Para2", DeviceWidget.ResourceProvider.GetString("KDVNotes2Para2")));

            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes3Title", DeviceWidget.ResourceProvider.GetString("KDVNotes3Title")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes3Para1", DeviceWidget.ResourceProvider.GetString("KDVNotes3Para1")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes3Para2", DeviceWidget.ResourceProvider.GetString("KDVNotes3Para2")));

            // These are the column captions for the notes table built below.
            rptViewer.LocalReport.SetParameters(new ReportParameter("FailedSubTest", DeviceWidget.ResourceProvider.GetString("FailedSubtest")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("Correction", DeviceWidget.ResourceProvider.GetString("Correction")));

            // Three of the four rows share the same correction text; only line temperature
            // stability points to TemperatureCorrection. The drive gain row uses the DriveGain
            // label, while the results table uses DriveGainTest.
            _KDVUserNoteInfo = new ObservableCollection<DataDictionary>();
            _KDVUserNoteInfo.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodDifference"),
                DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection")
            });
            _KDVUserNoteInfo.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"),
                DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection")
            });
            _KDVUserNoteInfo.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"),
                DataValue = DeviceWidget.ResourceProvider.GetString("TemperatureCorrection")
            });
            _KDVUserNoteInfo.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("DriveGain"),
                DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection")
            });
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVUserNoteInformation", _KDVUserNoteInfo));

            // An empty collection is bound so the report's header dataset exists with no rows.
            ObservableCollection<DataDictionary> _KDVUserNoteHeaderInfo = new ObservableCollection<DataDictionary>();
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVUserNoteHeaderInformation", _KDVUserNoteHeaderInfo));
            rptViewer.LocalReport.SetParameters(new ReportParameter("MainHeader", DeviceWidget.ResourceProvider.GetString("KnowDensityVerificationPropertyGridWidget")));

            // The long date and time text follow the current culture.
            string kdvReportDate = _KDVdata.DateTime.ToLongDateString();
            string kdvReportTime = _KDVdata.DateTime.ToLongTimeString();
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVReportDate", kdvReportDate));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVReportTime", kdvReportTime));

            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTest", DeviceWidget.ResourceProvider.GetString("KnownDensityVerificationTest")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTestData", DeviceWidget.ResourceProvider.GetString("TestData")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTestResult", DeviceWidget.ResourceProvider.GetString("TestResult")));

            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestResult", _KnownDensityVerificationTestResult));
            rptViewer.LocalReport.SetParameters(new ReportParameter("CustomerSignature", DeviceWidget.ResourceProvider.GetString("CustomerSignature")));

            // Points the report at the file SaveAsBMP writes. The parameter is set whether or not
            // UpdateGraph has written a current chart.
            string Path = "file://" + ProLinkPath.ApplicationPath + "\\FVM_KDVReportChart.png";
            rptViewer.LocalReport.SetParameters(new ReportParameter("ImgPath", Path));

            // Renders the report with every data source and parameter set above.
            rptViewer.RefreshReport();
        }

        /// <summary>
        /// Returns display text for a raw value string. With a device definition for ItemName, the
        /// value is converted to that item's data type and formatted by the item's formatter with
        /// an empty format string; otherwise the value comes back unchanged. CreateReport and
        /// UpdateGraph parse some of these results back to double, so for those items the
        /// formatter's output has to stay parseable as a number.
        /// </summary>
        internal string GetData(string ItemName, string Value)
        {
            DataItemDefinition itemDefinition = Context.Device.GetDataItemDefinition(ItemName);

            if (itemDefinition != null)
            {
                object nativeValue;
                LanguageNeutralConvertor.ConvertValueToNativeType(itemDefinition.DataType, Value, out nativeValue);
                return Context.Device.GetFormatter(itemDefinition.Formatter).Format(nativeValue, "");
            }
            else
            {
                // Convert.ToString on a string returns it as is, so the en-US provider does not
                // change the text.
                return Convert.ToString(Value, Info);
            }
        }

        /// <summary>
        /// Maps a device enum code to its localized label. It walks from the item definition to its
        /// Enum property, then to the enumeration that property names, then to the entry matching
        /// Value. Any missing link, or a blank item name, yields an empty string rather than an
        /// error.
        /// </summary>
        string GetUnitData(string NDDAName, string Value)
        {
            if (string.IsNullOrWhiteSpace(NDDAName))
            {
                return string.Empty;
            }
            DataItemDefinition itemDefinition = Context.Device.GetDataItemDefinition(NDDAName);

            if (itemDefinition != null)
            {
                PropertyDefinition propDef = itemDefinition.GetElement("Enum") as PropertyDefinition;

                if ((propDef != null) && (propDef.Value != null))
                {
                    EnumerationDefinition enumeration = Context.Device.NDDADeviceConfiguration.GetEnumeration(propDef.Value);

                    if (enumeration != null)
                    {
                        EnumItemDefinition enumItem = enumeration.GetItemMatchingValue(Value);

                        if (enumItem != null)
                        {
                            return Context.ResourceProvider.GetString(enumItem.Label);
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// A missing key gives an empty string, so callers never get KeyNotFoundException from this
        /// lookup. A null Name would still throw from ContainsKey.
        /// </summary>
        string GetKDVDeviceDataValue(string Name)
        {
            if (_KDVDeviceDataDic.ContainsKey(Name))
            {
                return _KDVDeviceDataDic[Name];
            }
            return string.Empty;
        }

        #region Update Graph
        /// <summary>
        /// Update Graph in KDVDeviceData.
        /// </summary>
        /// <param name="_KDVData"></param>
        /// <param name="_TrendGraphControl"></param>
        public void UpdateGraph(Kdvdata _KDVData, TrendGraphControl _TrendGraphControl)
        {
            // Every failure inside is logged and swallowed, so the caller gets no sign of it and
            // any earlier chart file stays in place. Failures include a missing dictionary key, an
            // unset itemValueResultCollection and no plottable records.
            try
            {
                // Both series are registered by name before any points are added. The names match
                // the ItemValue names used in the loop.
                _TrendGraphControl.KDVAddItem("TimePeriodDifference");
                _TrendGraphControl.KDVAddItem("DEN_TimePeriodStability_UserCalibration");

                // History is selected by the record's model, the 700HartDevID_700 and
                // SensorSerialNumber values, and the FinalAssemblyNumber_Int32 dictionary entry.
                // The indexers throw if any of these is absent.
                List<Kdvdata> _collection = _KDVDataContext.GetCollection(_KDVData.DeviceModel, itemValueResultCollection["700HartDevID_700"].Value.ToString(), itemValueResultCollection["SensorSerialNumber"].Value.ToString(), _KDVDeviceDataDic["FinalAssemblyNumber_Int32"]);
                int iPoint = 0;
                List<double> _TimePeriodStabilityUserCalibration = new List<double>();
                List<double> _CorrectedTimePeriodAverageFactory = new List<double>();
                foreach (Kdvdata data1 in _collection)
                {
                    // Stops at the first record newer than the record being reported. For a list
                    // in date order the chart therefore ends at this test, and nothing after that
                    // first newer record is plotted.
                    if (data1.DateTime > _KDVData.DateTime)
                    {
                        break;
                    }
                    iPoint++;
                    // The point count grows with each record, so the new point has a slot before
                    // KDVUpdate fills it.
                    _TrendGraphControl.proTrendControl.PeData.Points = iPoint;
                    // Values go through GetData, are parsed back to double, and are scaled by 1000
                    // before plotting; a difference of 0.00345 is drawn as 3.45.
                    double TmpTimePeriodAverage = Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_UserCalibration", data1.FactoryAverageTimePeriodUserCalibration));
                    double TmpTimePeriodStabilityUserCalibration = Convert.ToDouble(GetData("DEN_TimePeriodStability_UserCalibration", data1.TimePeriodStabilityUserCalibration));
                    ItemValueResultCollection _lst = new ItemValueResultCollection();
                    _lst.Add(new ItemValueResult(new ItemValue("DEN_TimePeriodStability_UserCalibration", TmpTimePeriodStabilityUserCalibration * 1000)));
                    _TimePeriodStabilityUserCalibration.Add(TmpTimePeriodStabilityUserCalibration * 1000);
                    // The plotted difference is the factory period minus the test period, the same
                    // subtraction CreateReport prints.
                    double CorrectedTimePeriodAverage = (Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", data1.FactoryAverageTimePeriodFactoryCalibration)) - TmpTimePeriodAverage);
                    _CorrectedTimePeriodAverageFactory.Add(CorrectedTimePeriodAverage * 1000);
                    _lst.Add(new ItemValueResult(new ItemValue("TimePeriodDifference", CorrectedTimePeriodAverage * 1000)));
                    _TrendGraphControl.KDVUpdate(_lst, data1.DateTime);
                }

                // Max and Min throw InvalidOperationException when no record was plotted, and the
                // catch below logs it.
                double _max_TimePeriodStabilityUserCalibration = _TimePeriodStabilityUserCalibration.Max();
                double _min_TimePeriodStabilityUserCalibration = _TimePeriodStabilityUserCalibration.Min();
                double _max_CorrectedTimePeriodAverageFactory = _CorrectedTimePeriodAverageFactory.Max();
                double _min_CorrectedTimePeriodAverageFactory = _CorrectedTimePeriodAverageFactory.Min();
                // The defaults are ±350 on the left axis, which carries the difference, and ±200
                // on the right axis, which carries stability. Only a side the data goes beyond is
                // changed, and it becomes twice the extreme value. For example, a stability
                // maximum of 250 sets the right maximum to 500 and leaves the right minimum at
                // -200.
                double _manualMinY = -350;
                double _manualMaxY = 350;
                double _manualMinRY = -200;
                double _manualMaxRY = 200;

                if (_max_TimePeriodStabilityUserCalibration > _manualMaxRY)
                {
                    _manualMaxRY = _max_TimePeriodStabilityUserCalibration * 2;
                }
                if (_min_TimePeriodStabilityUserCalibration < _manualMinRY)
                {
                    _manualMinRY = _min_TimePeriodStabilityUserCalibration * 2;
                }
                if (_max_CorrectedTimePeriodAverageFactory > _manualMaxY)
                {
                    _manualMaxY = _max_CorrectedTimePeriodAverageFactory * 2;
                }
                if (_min_CorrectedTimePeriodAverageFactory < _manualMinY)
                {
                    _manualMinY = _min_CorrectedTimePeriodAverageFactory * 2;
                }

                // The scroll settings open the view on the last points, and the MinMax modes make
                // both axes use the ranges computed above.
                _TrendGraphControl.proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = 1;
                _TrendGraphControl.proTrendControl.PeUserInterface.Scrollbar.PointsToGraphInit = Gigasoft.ProEssentials.Enums.PointsToGraphInit.Last;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualScaleControlY = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinMax;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMinY = _manualMinY;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMaxY = _manualMaxY;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualScaleControlRY = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinMax;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMinRY = _manualMinRY;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMaxRY = _manualMaxRY;
                // The control is sized and then redrawn synchronously by Invalidate and Update, so
                // SaveAsBMP captures the updated chart.
                _TrendGraphControl.proTrendControl.Height = 483;
                _TrendGraphControl.proTrendControl.Width = 674;
                _TrendGraphControl.proTrendControl.PeFunction.ReinitializeResetImage();
                _TrendGraphControl.proTrendControl.Invalidate();
                _TrendGraphControl.proTrendControl.Update();

                //Transmiter model                
                string _title = DeviceWidget.ResourceProvider.GetString("TransModel") + ": ";
                // The subtitle's model comes from the record given to the constructor. The history
                // query above and the sensor serial number below use the record passed to this
                // method.
                _title += DeviceWidget.ResourceProvider.GetString(_KDVdata.DeviceModel).Trim();
                //Transmiter Serial Number
                _title += ", " + DeviceWidget.ResourceProvider.GetString("TranSerialNum") + ": ";
                string str_subtitle = string.Empty;
                // The assembly number comes from the device data dictionary when present;
                // otherwise it is read from the device, and a null read leaves that part empty.
                if (_KDVDeviceDataDic.Count > 0 && _KDVDeviceDataDic.ContainsKey("FinalAssemblyNumber"))
                {
                    str_subtitle = _KDVDeviceDataDic["FinalAssemblyNumber"];

                }
                else
                {
                    object _val_FinalAssemblyNumber = null;
                    Context.Device.Read("FinalAssemblyNumber", out _val_FinalAssemblyNumber);
                    if (_val_FinalAssemblyNumber != null)
                        str_subtitle = _val_FinalAssemblyNumber.ToString();
                }
                _title += str_subtitle.Trim();

                //Sensor Type
                string _device_SensorType = string.Empty;
                // When the dictionary lacks the sensor type, it is read from the device at low IO
                // priority. An empty or null result leaves only the label in the subtitle.
                if (_KDVDeviceDataDic.Count > 0 && _KDVDeviceDataDic.ContainsKey("SensorType_Str16"))
                {
                    _device_SensorType = _KDVDeviceDataDic["SensorType_Str16"];

                }
                else
                {
                    _device_SensorType = Context.Device.ReadValue<string>("SensorType_Str16", new OperationContext(IOPriority.Low));
                }
                _title += ", " + DeviceWidget.ResourceProvider.GetString("SensorModel") + ": ";
                if (!string.IsNullOrEmpty(_device_SensorType))
                {
                    _title += _device_SensorType.ToString().Trim();
                }
                //Sensor serial number
                _title += ", " + DeviceWidget.ResourceProvider.GetString("SensorSerialNum") + ": ";
                // An empty serial number likewise leaves just the label.
                if (!string.IsNullOrEmpty(_KDVData.SensorSerialNumber))
                {
                    _title += _KDVData.SensorSerialNumber.Trim();
                }
                _TrendGraphControl.proTrendControl.PeString.SubTitle = _title;
                SaveAsBMP(_TrendGraphControl.proTrendControl);
            }
            catch (Exception ex)
            {
                log.Error<Exception>("Failed to update graph in UpdateGraph method", ex);
            }
        }

        private void SaveAsBMP(Control control)
        {
            // The chart is rendered off-screen with DrawToBitmap into a fixed 675 by 480 bitmap
            // and then copied before saving as PNG. The file is written under the application
            // path, where the report loads it from.
            Bitmap bmp = new Bitmap(675, 480);
            control.DrawToBitmap(bmp, new Rectangle(0, 0, 675, 480));
            Bitmap _savebmp = new Bitmap(bmp, bmp.Width, bmp.Height);
            // Save replaces any earlier file of the same name, so the report shows the chart from
            // the latest UpdateGraph that reached this point.
            _savebmp.Save(ProLinkPath.ApplicationPath + "\\FVM_KDVReportChart.png");
        }
        #endregion
    }
}
