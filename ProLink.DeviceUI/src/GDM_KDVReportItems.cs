/*
 * Builds a localized known density verification report in a WinForms ReportViewer and renders the
 * trend chart image that the report shows. CreateReport fills key/value row collections from one
 * test record and from the device-data dictionary. It formats each raw string through GetData,
 * using the connected device's data item definitions, and passes the rows and localized labels to
 * the local report as named data sources and parameters. UpdateGraph loads the stored tests for
 * the same meter, plots two series up to the current test, sets axis ranges and a subtitle, then
 * writes the control to an image file in the application folder. CreateReport only points the
 * report at that file's path, so the chart shown is whatever image exists when RefreshReport runs.
 * Both methods depend on the constructor's arguments, and UpdateGraph also needs
 * itemValueResultCollection to be assigned first.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;
using NLog;
using System.Collections.ObjectModel;
using Microsoft.Reporting.WinForms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Linq;
using ProLink.Core.Client;
using ProLink.Controls;
using System.Collections.Generic;
using System.Globalization;
using IDeviceContext = ProLink.Core.UI.IDeviceContext;
namespace ProLink.DeviceUI
{
    /// <summary>
    /// Holds one test record, the device-data dictionary and the viewer passed to the constructor.
    /// It has no other setup, so CreateReport and UpdateGraph can be called on it directly. Each
    /// CreateReport call rebuilds every row collection and adds data sources to the viewer's local
    /// report.
    /// </summary>
    class GDM_KDVReportItems
    {
        #region Declarations

        /// <summary>
        /// Used only to record failures that are caught and swallowed: a bad active calibration
        /// value, and any exception thrown while drawing the graph.
        /// </summary>
        Logger log = LogManager.GetCurrentClassLogger();
        
        //Define instances of DataitemDatas - start
        public ObservableCollection<DataDictionary> _TestIdentification;
        /// <summary>
        /// Each of these public collections is replaced with a new instance inside CreateReport.
        /// Until that method runs, they are null.
        /// </summary>
        public ObservableCollection<DataDictionary> _TestIdentification1;
        public ObservableCollection<DataDictionary> _MeterIdentification;
        public ObservableCollection<DataDictionary> _DensityFactoryCalibrationCoefficient;    
        public ObservableCollection<DataDictionary> _TemperatureFactoryCalibrationCoefficient;
        public ObservableCollection<DataDictionary> _TemperatureCalibrationCoefficientPart2;
        public ObservableCollection<DataDictionary> _TemperatureCalibrationCoefficientPart2Header;
        public ObservableCollection<DataDictionary> _VelcoityFactoryCalibrationCoefficient;
        public ObservableCollection<DataDictionary> _KnownDensityVerificationTestResult;
        public ObservableCollection<DataDictionary> _KnownDensityVerificationTestData;
        public ObservableCollection<DataDictionary> _KDVUserNoteInfo;
        public ObservableCollection<DataDictionary> _ActiveTemperatureCompensationSetData;
        /// <summary>
        /// The constructor overwrites this initial empty dictionary with the caller's instance.
        /// Lookups therefore see the caller's dictionary, and any changes the caller makes later
        /// are seen too.
        /// </summary>
        internal Dictionary<string, string> _KDVDeviceDataDic = new Dictionary<string, string>();
        // Define instances of DataitemDatas - end

        private IDeviceContext Context { get; set; }
        private IDeviceWidget DeviceWidget { get; set; }
        /// <summary>
        /// The test being reported. CreateReport reads every displayed field from it, and
        /// UpdateGraph takes the transmitter model for the subtitle from it.
        /// </summary>
        private Kdvdata _KDVdata;
        private KDVDataContext _KDVDataContext { get; set; }
        private ReportViewer rptViewer;
        /// <summary>
        /// A fixed en-US culture, passed only to the fallback branch of GetData.
        /// </summary>
        private CultureInfo Info = new CultureInfo("en-US");
        /// <summary>
        /// Must be assigned before UpdateGraph runs. It is read there for the "700HartDevID_700"
        /// and "SensorSerialNumber" values that select the stored tests.
        /// </summary>
        public ItemValueResultCollection itemValueResultCollection { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Only stores the references; nothing is validated. A null argument shows up later as an
        /// exception inside CreateReport, or inside UpdateGraph, where it is caught and logged.
        /// </summary>
        public GDM_KDVReportItems(Kdvdata KnownDensityVerificationData, Dictionary<string, string> KDVDeviceData, IDeviceContext _Context, IDeviceWidget _DeviceWidget, ReportViewer reportViewer, KDVDataContext _DataContext)
        {
            _KDVdata = KnownDensityVerificationData;
            _KDVDeviceDataDic = KDVDeviceData;
            Context = _Context;
            DeviceWidget = _DeviceWidget;
            rptViewer = reportViewer;
            _KDVDataContext = _DataContext;
        }
        #endregion

        #region Public Methode

        /// <summary>
        /// Fills the report in sections. Each section builds DataDictionary rows whose DataKey is a
        /// localized label and whose DataValue is a device-formatted value. The rows are then
        /// registered under the dataset name the report layout uses. Parameters supply localized
        /// headers and note text. Last, RefreshReport renders the report with the chart image path
        /// set near the end.
        /// </summary>
        public void CreateReport()
        {
            // Both an embedded resource name and a file path are assigned to the same local
            // report. The report definition must be in place before the parameters below are set.
            rptViewer.LocalReport.ReportEmbeddedResource = "ProLink.DeviceUI.GDMKDVReport.rdlc";
            rptViewer.LocalReport.ReportPath = "KDV\\GDMKDVReport.rdlc";

            #region To Populate the Test Identification table - Subreport

            // Rows pair a localized label with a value from GetData. GetData applies the device's
            // formatter when the item name has a definition, and otherwise returns the raw string.
            _TestIdentification = new ObservableCollection<DataDictionary>();

            _TestIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("InstrumentOwner"), DataValue = GetData("InstrumentOwner", _KDVdata.InstrumentOwner) });
            _TestIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Company"), DataValue = GetData("Company", _KDVdata.Company) });
            _TestIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TestName"), DataValue = GetData("TestName", _KDVdata.TestName) });
            // The test time skips GetData and uses DateTime.ToString, so it follows the current
            // culture, not the device formatter.
            _TestIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("DateTime"), DataValue = _KDVdata.DateTime.ToString() });

            // To display table header
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestIdentification", _TestIdentification));
            rptViewer.LocalReport.SetParameters(new ReportParameter("TestIdentification", DeviceWidget.ResourceProvider.GetString("TestIdentification")));

            #endregion

            #region To Populate the Test Identification table - Subreport 1

            _TestIdentification1 = new ObservableCollection<DataDictionary>();

            _TestIdentification1.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("ContactName"), DataValue = GetData("ContactName", _KDVdata.ContactName) });
            _TestIdentification1.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Telephone"), DataValue = GetData("Telephone", _KDVdata.Telephone) });
            _TestIdentification1.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Note"), DataValue = GetData("Note", _KDVdata.Note) });

            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestIdentification1", _TestIdentification1));

            #endregion

            #region To Populate the Meter Identification table - Subreport 2

            _MeterIdentification = new ObservableCollection<DataDictionary>();
            // The stored device model string is itself used as a resource key. Its localized text
            // is then passed through GetData under the "Model" item.
            _MeterIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Model"), DataValue = GetData("Model", DeviceWidget.ResourceProvider.GetString(_KDVdata.DeviceModel)) });
            _MeterIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("ModelCode"), DataValue = GetData("OrionProductCode", _KDVdata.ModelCode) });

            _MeterIdentification.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("SerialNumber"), DataValue = GetData("SerialNumber", _KDVdata.SensorSerialNumber) });

            //To disply table header
            rptViewer.LocalReport.SetParameters(new ReportParameter("MeterIdentification", DeviceWidget.ResourceProvider.GetString("MeterIdentification")));
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("MeterIdentification", _MeterIdentification));

            #endregion

            #region To Populate the Active Calibration Data Set table - Subreport 3

            _ActiveTemperatureCompensationSetData = new ObservableCollection<DataDictionary>();
            // With an empty device-data dictionary, the ActiveCalibrationData source is still
            // registered but has no rows. GetKDVDeviceDataValue returns the stored zero-based
            // value plus one.
            if (_KDVDeviceDataDic.Count > 0)
            {
                _ActiveTemperatureCompensationSetData.Add(new DataDictionary()
                {
                    DataKey = DeviceWidget.ResourceProvider.GetString("ActiveCalibration_GDM"),
                    DataValue = GetData("ActiveCalibration", GetKDVDeviceDataValue("ActiveCalibration"))
                    
                });
            }
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("ActiveCalibrationData", _ActiveTemperatureCompensationSetData));
            ReportParameter[] rptPara = new ReportParameter[1];
            // Casts the context's device to Device to read its software revision. Revision 17 or
            // higher shows the active calibration table; anything lower hides it through the
            // IsActiveCalVisible parameter. The cast throws if the device is another
            // implementation.
            if (((Device)Context.Device).Identity.SoftwareRevision >= 17)
            {
                rptPara[0] = new ReportParameter("IsActiveCalVisible", "True");
            }
            else
            {
                rptPara[0] = new ReportParameter("IsActiveCalVisible", "False");
            }

            rptViewer.LocalReport.SetParameters(rptPara);

            #endregion

            #region To Populate the Density - Factory Calibration Coefficients table - Subreport 4

             // The three density coefficients come from set 1 of the record. Each is formatted by
             // its "Gas_K*Set1" item definition.
             _DensityFactoryCalibrationCoefficient = new ObservableCollection<DataDictionary>();
             rptViewer.LocalReport.SetParameters(new ReportParameter("DensityCoefficients", DeviceWidget.ResourceProvider.GetString("Density")));
             _DensityFactoryCalibrationCoefficient.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("DensityK0"), DataValue = GetData("Gas_K0Set1", _KDVdata.DensityK0sEt1) });
             _DensityFactoryCalibrationCoefficient.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("K1"), DataValue = GetData("Gas_K1Set1", _KDVdata.DensityK1sEt1) });
             _DensityFactoryCalibrationCoefficient.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("K2"), DataValue = GetData("Gas_K2Set1", _KDVdata.DensityK2sEt1) });

            // To display table header
             rptViewer.LocalReport.SetParameters(new ReportParameter("FactoryCalibrationCoefficients", DeviceWidget.ResourceProvider.GetString("FactoryCalibrationCoefficients")));
             rptViewer.LocalReport.DataSources.Add(new ReportDataSource("DensityCalibrationCoefficients", _DensityFactoryCalibrationCoefficient));

            #endregion

            #region To Populate the Temperature - Factory Calibration Coefficients table - Subreport 5
      
             _TemperatureFactoryCalibrationCoefficient = new ObservableCollection<DataDictionary>();
             _TemperatureCalibrationCoefficientPart2 = new ObservableCollection<DataDictionary>();
             _TemperatureCalibrationCoefficientPart2Header = new ObservableCollection<DataDictionary>();

           

            // Set 2 temperature coefficients decide the layout. If both K18 and K19 for set 2 are
            // null, empty or whitespace, a single-column table of set 1 is filled. Otherwise the
            // single table stays empty, its header becomes a blank, and a two-column table plus a
            // header row labelled Set1/Set2 is filled. For example, K18 set 2 = "0.5" with K19 set
            // 2 empty selects the two-column table.
            if (string.IsNullOrWhiteSpace(_KDVdata.TemperatureK19sEt2) && string.IsNullOrWhiteSpace(_KDVdata.TemperatureK18sEt2))
            {
                 _TemperatureFactoryCalibrationCoefficient.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TemperatureK18"), DataValue = GetData("GDM_K18Set1", _KDVdata.TemperatureK18sEt1) });
                 _TemperatureFactoryCalibrationCoefficient.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("K19"), DataValue = GetData("GDM_K19Set1", _KDVdata.TemperatureK19sEt1) });
                 rptViewer.LocalReport.SetParameters(new ReportParameter("TemperatureCoefficient", DeviceWidget.ResourceProvider.GetString("Temperature")));
            }
            else
            {
                // A single space, not an empty string, is passed as the header text whenever the
                // two-column layout is used.
                rptViewer.LocalReport.SetParameters(new ReportParameter("TemperatureCoefficient", " "));
                _TemperatureCalibrationCoefficientPart2Header.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("Temperature"), DataValue = DeviceWidget.ResourceProvider.GetString("Set1"), DataValueResult = DeviceWidget.ResourceProvider.GetString("Set2")});
                _TemperatureCalibrationCoefficientPart2.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("K18"), DataValue = GetData("GDM_K18Set1", _KDVdata.TemperatureK18sEt1), DataValueResult = GetData("GDM_K18Set2", _KDVdata.TemperatureK18sEt2) });
                _TemperatureCalibrationCoefficientPart2.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("K19"), DataValue = GetData("GDM_K19Set1", _KDVdata.TemperatureK19sEt1), DataValueResult = GetData("GDM_K19Set2", _KDVdata.TemperatureK19sEt2) });
            }
            // All three temperature data sources are registered in both branches, so the layout
            // always finds them. The table for the branch not taken simply has no rows.
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TemperatureCalibrationCoefficients", _TemperatureFactoryCalibrationCoefficient));
            // To display New temperature coefficient 
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TemperatureCalibrationCoefficientsPart2", _TemperatureCalibrationCoefficientPart2));
            // To display header with Set1 and Set2
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TemperatureCalibrationCoefficientsPart2Header", _TemperatureCalibrationCoefficientPart2Header));
            #endregion

            #region To Populate the Velocity - Factory Calibration Coefficients - Subreport 6

            _VelcoityFactoryCalibrationCoefficient = new ObservableCollection<DataDictionary>();

            _VelcoityFactoryCalibrationCoefficient.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("VelocityK3"), DataValue = GetData("K3VelocitySoundFactor", _KDVdata.VelocityK3) });
            _VelcoityFactoryCalibrationCoefficient.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("K4"), DataValue = GetData("K4VelocitySoundFactor", _KDVdata.VelocityK4) });

            // Toplay table header
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("VelocityFactoryCalibrationCoefficients", _VelcoityFactoryCalibrationCoefficient));

            #endregion

            #region To Populate the KnownDensityVerification - Test Data - Subreport 7

            _KnownDensityVerificationTestData = new ObservableCollection<DataDictionary>();

            // Each value is formatted through its item definition, then a space and a localized
            // unit label are appended.
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodFactory"), DataValue = GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", _KDVdata.FactoryAverageTimePeriodFactoryCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond") });
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodTest"), DataValue = GetData("DEN_FactoryAverageTimePeriod_UserCalibration", _KDVdata.FactoryAverageTimePeriodUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond") });
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"), DataValue = GetData("DEN_TimePeriodStability_UserCalibration", _KDVdata.TimePeriodStabilityUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond") });
            // The temperature unit comes from the stored "TemperatureUnitCode" entry, resolved to
            // a localized enum label by GetUnitData. If the unit can't be resolved, the value ends
            // with a trailing space and no unit.
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureTest"), DataValue = GetData("DEN_TemperatureAverage", _KDVdata.TemperatureAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")) });
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"), DataValue = GetData("DEN_TemperatureCheckAverage", _KDVdata.TemperatureCheckAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")) });
            _KnownDensityVerificationTestData.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("DriveGainTest"), DataValue = GetData("DEN_DriveGainAverage", _KDVdata.DriveGainAverage) + " " + DeviceWidget.ResourceProvider.GetString("Percent") });

            // To Display table header
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestData", _KnownDensityVerificationTestData));

            #endregion

            #region To Populate the KnownDensityVerification - Test Result - Subreport 8

            _KnownDensityVerificationTestResult = new ObservableCollection<DataDictionary>();

            _KnownDensityVerificationTestResult.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodDifference"), DataValue = (Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", _KDVdata.FactoryAverageTimePeriodFactoryCalibration)) - Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_UserCalibration", _KDVdata.FactoryAverageTimePeriodUserCalibration))).ToString("0.00000") + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond"), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.CorrectedTimePeriodAverageFailurebit0) });
            // Unlike the difference row, these rows show the formatted stored value directly. Each
            // is paired with the localized text of its own failure-bit field: bit1, bit2 and bit3
            // in order.
            _KnownDensityVerificationTestResult.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"), DataValue = GetData("DEN_TimePeriodStability_UserCalibration", _KDVdata.TimePeriodStabilityUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond"), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.TimePeriodAverageFailurebit1) });
            _KnownDensityVerificationTestResult.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"), DataValue = GetData("DEN_TemperatureCheckAverage", _KDVdata.TemperatureCheckAverage) + " " + GetUnitData("TemperatureUnitCode", GetKDVDeviceDataValue("TemperatureUnitCode")), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.TemperatureStabilityAverageFailurebit2) });
            _KnownDensityVerificationTestResult.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("DriveGainTest"), DataValue = GetData("DEN_DriveGainAverage", _KDVdata.DriveGainAverage) + " " + DeviceWidget.ResourceProvider.GetString("Percent"), DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.DriveGainStabilityAverageFailurebit3) });
            // To Display table header
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestResult", _KnownDensityVerificationTestResult));

            #endregion

            #region To Populate the KnownDensityVerification - UserNote Information - Subreport 9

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
            
            // Fixed guidance rows. Each subtest label is mapped to the localized correction text
            // shown in the notes section. Nothing here depends on the test data.
            _KDVUserNoteInfo = new ObservableCollection<DataDictionary>();
            _KDVUserNoteInfo.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodDifference"), DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection") });
            _KDVUserNoteInfo.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"), DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection") });
            _KDVUserNoteInfo.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"), DataValue = DeviceWidget.ResourceProvider.GetString("TemperatureCorrection") });
            _KDVUserNoteInfo.Add(new DataDictionary() { DataKey = DeviceWidget.ResourceProvider.GetString("DriveGain"), DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection") });
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVUserNoteInformation", _KDVUserNoteInfo));

            // A data source with no rows is registered under the note header dataset name.
            ObservableCollection<DataDictionary> A_HeaderInfo = new ObservableCollection<DataDictionary>();
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVUserNoteHeaderInformation", A_HeaderInfo));
            #endregion

            #region To display MainHeader, Date , Time, KDVTest

            rptViewer.LocalReport.SetParameters(new ReportParameter("MainHeader", DeviceWidget.ResourceProvider.GetString("KnowDensityVerificationPropertyGridWidget")));


            //To Add Main Header
            DateTime DateTest = _KDVdata.DateTime;
            // Long date and time strings follow the current culture. They are taken from the same
            // test timestamp used in the test identification table.
            string testDate = DateTest.ToLongDateString();
            string testTime = DateTest.ToLongTimeString();
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVReportDate", testDate));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVReportTime", testTime));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTest", DeviceWidget.ResourceProvider.GetString("KnownDensityVerificationTest")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTestData", DeviceWidget.ResourceProvider.GetString("TestData")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTestResult", DeviceWidget.ResourceProvider.GetString("TestResult")));
            //Add KDVTestResult datasource - sub Report 
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestResult", _KnownDensityVerificationTestResult));
            rptViewer.LocalReport.SetParameters(new ReportParameter("CustomerSignature", DeviceWidget.ResourceProvider.GetString("CustomerSignature")));
            //Get application path 

            string imgPath = "file://" + ProLinkPath.ApplicationPath + "\\GDM_KDVReportChart.png";
            // Points the report at the image that SaveAsBMP writes to the application folder. If
            // UpdateGraph has not run, or failed before saving, the report shows an older file or
            // no chart.
            rptViewer.LocalReport.SetParameters(new ReportParameter("ImgPath", imgPath));
            // Renders the report only after every data source and parameter above has been set.
            rptViewer.RefreshReport();
            
            #endregion
        }
        #endregion

        #region Internal Method

        internal string GetData(string ItemName, string Value)
        {
            DataItemDefinition dataItemDefinition = Context.Device.GetDataItemDefinition(ItemName);

            if (dataItemDefinition != null)
            {
                object valueToDisplay = null;
                // The converted value is returned through the out parameter and stays null if
                // nothing is produced. The formatter then receives that null.
                LanguageNeutralConvertor.ConvertValueToNativeType(dataItemDefinition.DataType, Value, out valueToDisplay);
                return Context.Device.GetFormatter(dataItemDefinition.Formatter).Format(valueToDisplay, "");
            }
            else
            {
                return Convert.ToString(Value, Info);
            }
        }
        /// <summary>
        /// Resolves a raw unit code to its localized enum label. The chain runs from the data
        /// item's "Enum" property, to the device configuration's enumeration, to the item matching
        /// the value. Any missing link, or a blank item name, gives an empty string rather than an
        /// exception.
        /// </summary>
        private string GetUnitData(string NDDAName, string Value)
        {
            if (string.IsNullOrWhiteSpace(NDDAName))
                return string.Empty;

            DataItemDefinition dataItemDefinition = Context.Device.GetDataItemDefinition(NDDAName);
            
            if (dataItemDefinition != null)
            {
                PropertyDefinition enumProperty = dataItemDefinition.GetElement("Enum") as PropertyDefinition;

                if ((enumProperty != null) && (enumProperty.Value != null))
                {
                    // Casts the context's device to Device to reach its device configuration,
                    // where enumerations are looked up by the name held in the Enum property.
                    EnumerationDefinition enumeration = ((Device)Context.Device).NDDADeviceConfiguration.GetEnumeration(enumProperty.Value);

                    if (enumeration != null)
                    {
                        EnumItemDefinition enumItem = enumeration.GetItemMatchingValue(Value);

                        if (enumItem != null)
                        {
                            // Uses the context's resource provider here, while the rest of the
                            // report uses the widget's provider.
                            return Context.ResourceProvider.GetString(enumItem.Label);
                        }
                    }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns the stored string for a device-data key, or an empty string if the key is
        /// absent. "ActiveCalibration" is treated specially: it is stored zero-based and returned
        /// one-based, so "0" becomes "1".
        /// </summary>
        private string GetKDVDeviceDataValue(string Name)
        {
            if (_KDVDeviceDataDic.ContainsKey(Name))
            {
                if (Name == "ActiveCalibration")
                {
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(_KDVDeviceDataDic[Name]))
                        {
                            // Convert.ToInt16 accepts only integers from −32768 to 32767. Text
                            // outside that range, or non-numeric text, throws into the catch
                            // below.
                            int ActiveCalibration = Convert.ToInt16(_KDVDeviceDataDic[Name]) + 1;
                            return ActiveCalibration.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        // After logging, control falls through and the raw stored value is
                        // returned unchanged. A blank stored value also reaches the return below
                        // unchanged.
                        log.Error("Active Calibration error while converting data from DB", ex);
                    }
                }
               
                    return _KDVDeviceDataDic[Name];
            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Plots the history that leads up to one test. It registers two series, feeds one point
        /// per stored test, fixes both Y axes, adds a subtitle identifying the meter, and saves the
        /// control as the report image. Every exception, including missing keys, is caught and
        /// logged, and in that case no image is written.
        /// </summary>
        public void UpdateGraph(Kdvdata _KDVData, TrendGraphControl _TrendGraphControl)
        {
            try
            {
                _TrendGraphControl.KDVAddItem("TimePeriodDifference");
                _TrendGraphControl.KDVAddItem("DEN_TimePeriodStability_UserCalibration");

                // Selects the stored tests by device model, HART device id, sensor serial number
                // and final assembly number. The dictionary indexer throws KeyNotFoundException if
                // "FinalAssemblyNumber_Int32" is absent, which ends the method through the catch.
                List<Kdvdata> KDV_data = _KDVDataContext.GetCollection(_KDVData.DeviceModel,
                                                                  itemValueResultCollection["700HartDevID_700"].Value.ToString(),
                                                                  itemValueResultCollection["SensorSerialNumber"].Value.ToString(),
                                                                  _KDVDeviceDataDic["FinalAssemblyNumber_Int32"]);
                int index = 0;
                List<double> TimePeriodStabilityUserCalibration = new List<double>();
                List<double> TimePeriodDifference = new List<double>();

                // Walks the stored tests in the order the data context returns them, stopping at
                // the first test newer than the one being reported. Tests after that point are not
                // plotted even if they are older.
                foreach (Kdvdata kdv in KDV_data)
                {
                    if (kdv.DateTime > _KDVData.DateTime)
                    {
                        break;
                    }

                    index = index + 1;
                    // The point count grows by one before each update. After the third plotted
                    // test, the control holds exactly three points.
                    _TrendGraphControl.proTrendControl.PeData.Points = index;


                    double FactoryAverageTimePeriodUserCalibration = Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_UserCalibration", kdv.FactoryAverageTimePeriodUserCalibration));
                    double doTimePeriodStabilityUserCalibration = Convert.ToDouble(GetData("DEN_TimePeriodStability_UserCalibration", kdv.TimePeriodStabilityUserCalibration));

                    ItemValueResultCollection KDVItemValues = new ItemValueResultCollection();
                    // Both series are scaled by 1000 before plotting, so a stability of 0.012 is
                    // plotted as 12. The same scaled values feed the axis range calculation below.
                    KDVItemValues.Add(new ItemValueResult(new ItemValue("DEN_TimePeriodStability_UserCalibration", doTimePeriodStabilityUserCalibration * 1000)));
                    TimePeriodStabilityUserCalibration.Add(doTimePeriodStabilityUserCalibration * 1000);

                    // The same factory-minus-user difference as the report's result table,
                    // computed from GetData output per stored test. For example, 1000.12345 −
                    // 1000.10000 = 0.02345, plotted as 23.45.
                    double difference = Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", kdv.FactoryAverageTimePeriodFactoryCalibration)) - FactoryAverageTimePeriodUserCalibration;
                    TimePeriodDifference.Add(difference * 1000);
                    KDVItemValues.Add(new ItemValueResult(new ItemValue("TimePeriodDifference", difference * 1000)));
                    _TrendGraphControl.KDVUpdate(KDVItemValues, kdv.DateTime);
                }

                // Max and Min throw InvalidOperationException on an empty list. That happens when
                // no stored test is at or before the reported one, and the catch then skips the
                // rest, including the image save.
                double TP_Max = TimePeriodStabilityUserCalibration.Max();
                double TP_Min = TimePeriodStabilityUserCalibration.Min();

                double TPD_Max = TimePeriodDifference.Max();
                double TPD_Min = TimePeriodDifference.Min();
                // Axis defaults are −20..20 for the difference axis (Y) and −10..10 for the
                // stability axis (RY); the variable names cross between the two axes. A limit
                // moves only when the data goes past it, and then to twice the extreme value.
                double Default_Tp_Min = -20;

                double Default_Rt_Max = 20;
                double Default_RM_Min = -10;
                double Default_Tp_Max = 10;

                // For example, a stability maximum of 14 exceeds 10, so the right axis maximum
                // becomes 28. A difference minimum of −25 is below −20, so the left axis minimum
                // becomes −50.
                if (TP_Max > Default_Tp_Max)
                {
                    Default_Tp_Max = (TP_Max * 2);
                }
                if (TP_Min < Default_RM_Min)
                {
                    Default_RM_Min = (TP_Min * 2);
                }
                if (TPD_Max > Default_Rt_Max)
                {
                    Default_Rt_Max = (TPD_Max * 2);
                }
                if (TPD_Min < Default_Tp_Min)
                {
                    Default_Tp_Min = (TPD_Min * 2);
                }

                // Starts the horizontal view at the last point, so the newest test, the one being
                // reported, is visible in the captured image.
                _TrendGraphControl.proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = 1;
                _TrendGraphControl.proTrendControl.PeUserInterface.Scrollbar.PointsToGraphInit = Gigasoft.ProEssentials.Enums.PointsToGraphInit.LastPoint;


                // Manual min/max scaling stops the control from rescaling itself. The limits
                // computed above are used as given.
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualScaleControlY = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinMax;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMinY = Default_Tp_Min;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMaxY = Default_Rt_Max;

                // The right-hand axis gets the stability limits.
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualScaleControlRY = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinMax;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMinRY = Default_RM_Min;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMaxRY = Default_Tp_Max;

                _TrendGraphControl.proTrendControl.Height = 483;
                _TrendGraphControl.proTrendControl.Width = 674;

                // Rebuilds the chart image and forces an immediate repaint. The new data, scale
                // and size are then drawn before SaveAsBMP captures the control.
                _TrendGraphControl.proTrendControl.PeFunction.ReinitializeResetImage();
                _TrendGraphControl.proTrendControl.Invalidate();
                _TrendGraphControl.proTrendControl.Update();

                //Write SensorModel,Serial No,Transmitter model and serial no - start
                string strTransmitterConfig = DeviceWidget.ResourceProvider.GetString("TransModel") + ": ";
                strTransmitterConfig = strTransmitterConfig + DeviceWidget.ResourceProvider.GetString(_KDVdata.DeviceModel).Trim();
                strTransmitterConfig = strTransmitterConfig + ", " + DeviceWidget.ResourceProvider.GetString("TranSerialNum") + ": ";
                String FinalAssemblyNum = string.Empty;
                // The transmitter serial number comes from the stored "FinalAssemblyNumber" entry
                // when present. This is a different key from the "_Int32" one used in the query.
                // Otherwise it is read from the device, and a null read leaves the number blank.
                if (_KDVDeviceDataDic.Count > 0 && _KDVDeviceDataDic.ContainsKey("FinalAssemblyNumber"))
                {
                    FinalAssemblyNum = _KDVDeviceDataDic["FinalAssemblyNumber"];
                }
                else
                {
                    object FinalAssemblyNumberValue = null;
                    Context.Device.Read("FinalAssemblyNumber", out FinalAssemblyNumberValue);

                    if (FinalAssemblyNumberValue != null)
                        FinalAssemblyNum = FinalAssemblyNumberValue.ToString();
                }
                strTransmitterConfig = strTransmitterConfig + FinalAssemblyNum.Trim();
                String strSensorModel = string.Empty;

                // The sensor model likewise prefers the stored entry and otherwise reads the
                // device at real-time priority. A null or empty result adds only the label.
                if (_KDVDeviceDataDic.Count > 0 && _KDVDeviceDataDic.ContainsKey("SensorType_Str16"))
                {
                    strSensorModel = _KDVDeviceDataDic["SensorType_Str16"];
                }
                else
                {
                    strSensorModel = Context.Device.ReadValue<String>("SensorType_Str16", new OperationContext(IOPriority.RealTimeData));
                }

                strTransmitterConfig = strTransmitterConfig + ", " + DeviceWidget.ResourceProvider.GetString("SensorModel") + ": ";
                if (!String.IsNullOrEmpty(strSensorModel))
                {
                    strTransmitterConfig = strTransmitterConfig + strSensorModel.ToString().Trim();
                }

                strTransmitterConfig = strTransmitterConfig + ", " + DeviceWidget.ResourceProvider.GetString("SensorSerialNum") + ": ";
                
                // The sensor serial number comes from the test passed in, while the transmitter
                // model above comes from the record given to the constructor.
                if (!String.IsNullOrEmpty(_KDVData.SensorSerialNumber))
                {
                    strTransmitterConfig = strTransmitterConfig + _KDVData.SensorSerialNumber.Trim();
                }
                
                // The assembled line looks like "Model: X, Serial: Y, Sensor: Z, Sensor serial:
                // W", each label localized. It becomes the chart subtitle before the capture.
                _TrendGraphControl.proTrendControl.PeString.SubTitle = strTransmitterConfig;
                //Write SensorModel,Serial No,Transmitter model and serial no - end

                SaveAsBMP(_TrendGraphControl.proTrendControl);
            }
            catch (Exception Error)
            {
                // Any failure, from a missing key to an empty history or a device read, ends here.
                // The report then uses whatever image file already exists.
                log.Error("Failed to update graph in UpdateGraph method", Error);
            }
        }
        //Save Graphical data as .png image
        private void SaveAsBMP(Control control)
        {
            // The capture is fixed at 675×480 pixels from the control's top-left corner, whatever
            // size the control currently has.
            Bitmap bmp = new Bitmap(675, 480);

            control.DrawToBitmap(bmp, new Rectangle(0, 0, 675, 480));

            // A second bitmap of the same size is created from the first and written to the path
            // that CreateReport sets as ImgPath, overwriting any earlier chart.
            Bitmap bmpSmall = new
            Bitmap(bmp, bmp.Width, bmp.Height);

            // Saved in ProLinkPath.ApplicationPath, the folder the report reads the image from.
            bmpSmall.Save(ProLinkPath.ApplicationPath + "\\GDM_KDVReportChart.png");
        }
    }
}
