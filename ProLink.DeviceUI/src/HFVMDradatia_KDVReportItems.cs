/*
 * Fills a local report with Known Density Verification results and draws the matching trend chart.
 * The constructor stores a verification record, the device context, the widget, the report viewer
 * and a data context. CreateReport turns the record into rows of localized label/value pairs and
 * binds each row set to a named report data source. It also sets localized text parameters and
 * refreshes the viewer. GetData formats each raw string through the device's data-item definition
 * where one exists. UpdateGraph plots stored history up to the record's time, scales both axes and
 * saves the chart as a PNG in the application folder, and the report shows that PNG through its
 * ImgPath parameter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Shapes;
using log4net;
using ProLink.Controls;
using ProLink.DataEntityLibrary;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using Microsoft.Reporting.WinForms;
using Color = System.Windows.Media.Color;
using Rectangle = System.Drawing.Rectangle;

namespace ProLink.DeviceUI
{
  /// <summary>
  /// Holds one verification record and renders it two ways: as report rows and parameters in
  /// CreateReport, and as a trend chart image in UpdateGraph.
  /// </summary>
  class HFVMDradatia_KDVReportItems
  {
    private static readonly ILog log = LogManager.GetLogger(typeof (HFVMDradatia_KDVReportItems));

    /// <summary>
    /// Row sets built by CreateReport and bound by name to report data sources; each is replaced
    /// with a new collection every time CreateReport runs.
    /// </summary>
    public ObservableCollection<DataDictionary> _TestIdentification;
    public ObservableCollection<DataDictionary> _TestIdentification1;
    public ObservableCollection<DataDictionary> _MeterIdentification;
    public ObservableCollection<DataDictionary> _ViscosityFactoryCalibrationCoefficient;
    public ObservableCollection<DataDictionary> _ViscosityHeaderFactoryCalibrationCoefficient;
    public ObservableCollection<DataDictionary> _KnownDensityVerificationTestResult;
    public ObservableCollection<DataDictionary> _KnownDensityVerificationTestData;
    public ObservableCollection<DataDictionary> _KDVUserNoteInfo;
    /// <summary>
    /// The record that CreateReport reads, and whose DeviceModel UpdateGraph uses for the chart
    /// subtitle.
    /// </summary>
    private Kdvdata _KDVdata;
    private IDeviceContext Context { get; set; }
    private IDeviceWidget DeviceWidget { get; set; }
    /// <summary>
    /// Source of the stored verification history that UpdateGraph plots.
    /// </summary>
    private KDVDataContext _KDVDataContext { get; set; }
    /// <summary>
    /// Must be set by the caller before UpdateGraph, which reads the device ID and sensor serial
    /// entries from it to select the history.
    /// </summary>
    public ItemValueResultCollection itemValueResultCollection { get; set; }
    /// <summary>
    /// Fixed en-US culture, so numeric strings such as "0.12345" parse with a dot as the decimal
    /// separator whatever the user's regional settings are.
    /// </summary>
    private readonly System.Globalization.CultureInfo Info = new System.Globalization.CultureInfo("en-US");
    /// <summary>
    /// The viewer whose LocalReport receives every data source and parameter set in CreateReport.
    /// </summary>
    private ReportViewer rptViewer;

    /// <summary>
    /// Only stores the arguments; nothing is read from the device or the record until CreateReport
    /// or UpdateGraph is called.
    /// </summary>
    public HFVMDradatia_KDVReportItems(Kdvdata KnownDensityVerificationData, IDeviceContext _Context, IDeviceWidget _DeviceWidget, ReportViewer reportViewer, KDVDataContext _DataContext)
    {
      _KDVdata = KnownDensityVerificationData;
      Context = _Context;
      DeviceWidget = _DeviceWidget;
      rptViewer = reportViewer;
      _KDVDataContext = _DataContext;
    }

    /// <summary>
    /// Builds each section as label/value rows, binds it under the data source name the report
    /// definition expects, sets the matching heading parameters, and ends with RefreshReport so the
    /// viewer renders with everything in place.
    /// </summary>
    public void CreateReport()
    {
      // Selects the report definition before any parameters are set, since SetParameters applies
      // to the loaded definition.
      rptViewer.LocalReport.ReportEmbeddedResource = "ProLink.DeviceUI.HFVMDradatiaKDVReport.rdlc";
      rptViewer.LocalReport.ReportPath = "KDV\\HFVMDradatiaKDVReport.rdlc";

      // Each row's DataKey is a localized label and its DataValue is the record's string passed
      // through GetData with a device item name, so the device's formatter is applied when that
      // item is defined.
      _TestIdentification = new ObservableCollection<DataDictionary>();
      _TestIdentification.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("InstrumentOwner"),
        DataValue = GetData("InstrumentOwner", _KDVdata.InstrumentOwner)
      });
      _TestIdentification.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("Company"),
        DataValue = GetData("Company", _KDVdata.Company)
      });
      _TestIdentification.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("TestName"),
        DataValue = GetData("TestName", _KDVdata.TestName)
      });
      _TestIdentification.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("DateTime"),
        DataValue = _KDVdata.DateTime.ToLocalTime().ToString()
      });
      //Label Test ID
      rptViewer.LocalReport.DataSources.Add(new
        ReportDataSource("TestIdentification", _TestIdentification));
      // Heading text for the section is passed as a parameter, not as a row.
      rptViewer.LocalReport.SetParameters(new ReportParameter("TestIdentification",
                                                              DeviceWidget.ResourceProvider.GetString(
                                                                "TestIdentification")));
      // A second identification row set, shown in its own report table.
      _TestIdentification1 = new ObservableCollection<DataDictionary>();
      _TestIdentification1.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("ContactName"),
        DataValue = GetData("ContactName", _KDVdata.ContactName)
      });
      _TestIdentification1.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("Telephone"),
        DataValue = GetData("Telephone", _KDVdata.Telephone)
      });
      _TestIdentification1.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("Note"),
        DataValue = GetData("Note", _KDVdata.Note)
      });
      rptViewer.LocalReport.DataSources.Add(new
        ReportDataSource("TestIdentification1", _TestIdentification1));

      //Lable Meter ID
      _MeterIdentification = new ObservableCollection<DataDictionary>();
      _MeterIdentification.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("Model"),
        DataValue = GetData("Model", DeviceWidget.ResourceProvider.GetString(_KDVdata.DeviceModel))
      });
      _MeterIdentification.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("ModelCode"),
        DataValue = GetData("OrionProductCode", _KDVdata.ModelCode)
      });
      _MeterIdentification.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("SerialNumber"),
        DataValue = GetData("SerialNumber", _KDVdata.SensorSerialNumber)
      });
      //Lable Meter ID
      rptViewer.LocalReport.SetParameters(new ReportParameter("MeterIdentification",
                                                              DeviceWidget.ResourceProvider.GetString(
                                                                "MeterIdentification")));
      rptViewer.LocalReport.DataSources.Add(new
        ReportDataSource("MeterIdentification", _MeterIdentification));

      //Factory Calibration Coefficients
      _ViscosityFactoryCalibrationCoefficient = new ObservableCollection<DataDictionary>();
      // One row per coefficient: DataValue holds the ultra-low column and DataValueResult the low
      // column, matching the header row built below.
      _ViscosityFactoryCalibrationCoefficient.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("V0"),
        DataValue = GetData("Vicosity0Index0", _KDVdata.ViscosityV0uLtraLow),
        DataValueResult = GetData("Vicosity0Index1", _KDVdata.ViscosityV0lOw),
      });
      _ViscosityFactoryCalibrationCoefficient.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("V1"),
        DataValue = GetData("Vicosity1Index0", _KDVdata.ViscosityV1uLtraLow),
        DataValueResult = GetData("Vicosity1Index1", _KDVdata.ViscosityV1lOw),
      });
      _ViscosityFactoryCalibrationCoefficient.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("V2"),
        DataValue = GetData("Vicosity2Index0", _KDVdata.ViscosityV2uLtraLow),
        DataValueResult = GetData("Vicosity2Index1", _KDVdata.ViscosityV2lOw),
      });
      //Lable Factory Calibration Coefficients
      rptViewer.LocalReport.SetParameters(new ReportParameter("FactoryCalibrationCoefficients",
                                                              DeviceWidget.ResourceProvider.GetString(
                                                                "FactoryCalibrationCoefficients")));
      rptViewer.LocalReport.DataSources.Add(new
        ReportDataSource("ViscosityFactoryCalibrationCoefficients", _ViscosityFactoryCalibrationCoefficient));

      //Viscosity Factory Calibration Coefficients Header
      _ViscosityHeaderFactoryCalibrationCoefficient = new ObservableCollection<DataDictionary>();
      // A single row that gives the column titles for the coefficient table: the label, then
      // "UltraLow" and "Low" in the same two value fields.
      _ViscosityHeaderFactoryCalibrationCoefficient.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("Viscosity"),
        DataValue = DeviceWidget.ResourceProvider.GetString("UltraLow"),
        DataValueResult = DeviceWidget.ResourceProvider.GetString("Low"),
      });

      rptViewer.LocalReport.DataSources.Add(new
        ReportDataSource("ViscosityHeaderFactoryCalibrationCoefficients", _ViscosityHeaderFactoryCalibrationCoefficient));
      
      //Known Density Verification Test Data

      _KnownDensityVerificationTestData = new ObservableCollection<DataDictionary>();
      // Test data rows; the item names given to GetData select the device formatter for each
      // averaged value.
      _KnownDensityVerificationTestData.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodFactory"),
        DataValue = GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", _KDVdata.FactoryAverageTimePeriodFactoryCalibration)
      });
      _KnownDensityVerificationTestData.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodTest"),
        DataValue = GetData("DEN_FactoryAverageTimePeriod_UserCalibration", _KDVdata.FactoryAverageTimePeriodUserCalibration)
      });
      _KnownDensityVerificationTestData.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"),
        DataValue = GetData("DEN_TimePeriodStability_UserCalibration", _KDVdata.TimePeriodStabilityUserCalibration)
      });
      _KnownDensityVerificationTestData.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureTest"),
        DataValue = GetData("DEN_TemperatureAverage", _KDVdata.TemperatureAverage)
      });
      _KnownDensityVerificationTestData.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"),
        DataValue = GetData("DEN_TemperatureCheckAverage", _KDVdata.TemperatureCheckAverage)
      });
      _KnownDensityVerificationTestData.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("DriveGainTest"),
        DataValue = GetData("DEN_DriveGainAverage", _KDVdata.DriveGainAverage)
      });
      rptViewer.LocalReport.DataSources.Add(new
        ReportDataSource("KDVTestData", _KnownDensityVerificationTestData));
      //Known Density Verification Test Result
      _KnownDensityVerificationTestResult = new ObservableCollection<DataDictionary>();
      // Result rows pair a measured value in DataValue with a localized pass/fail text in
      // DataValueResult, looked up using the record's failure-bit string as the resource key.
      _KnownDensityVerificationTestResult.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodDifference"),
        DataValue = (Convert.ToDouble(_KDVdata.FactoryAverageTimePeriodFactoryCalibration, Info) - Convert.ToDouble(_KDVdata.FactoryAverageTimePeriodUserCalibration, Info)).ToString("0.00000"),
        DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.CorrectedTimePeriodAverageFailurebit0)
      });
      _KnownDensityVerificationTestResult.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"),
        DataValue = GetData("DEN_TimePeriodStability_UserCalibration", _KDVdata.TimePeriodStabilityUserCalibration),
        DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.TimePeriodAverageFailurebit1)
      });
      _KnownDensityVerificationTestResult.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"),
        DataValue = GetData("DEN_TemperatureCheckAverage", _KDVdata.TemperatureCheckAverage),
        DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.TemperatureStabilityAverageFailurebit2)
      });
      _KnownDensityVerificationTestResult.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("DriveGainTest"),
        DataValue = GetData("DEN_DriveGainAverage", _KDVdata.DriveGainAverage),
        DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.DriveGainStabilityAverageFailurebit3)
      });
      rptViewer.LocalReport.DataSources.Add(new
        ReportDataSource("KDVTestResult", _KnownDensityVerificationTestResult));

      //KDV Notes
      //KDV User Notes

      rptViewer.LocalReport.SetParameters(new ReportParameter("KDVUserNote",
                                                              DeviceWidget.ResourceProvider.GetString("NOTES")));
      rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes1Title",
                                                              DeviceWidget.ResourceProvider.GetString("KDVNotes1Title")));
      rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes1Para1",
                                                              DeviceWidget.ResourceProvider.GetString("KDVNotes1Para1")));

      rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes2Title",
                                                              DeviceWidget.ResourceProvider.GetString("KDVNotes2Title")));
      rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes2Para1",
                                                              DeviceWidget.ResourceProvider.GetString("KDVNotes2Para1")));
      rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes2Para2",
                                                              DeviceWidget.ResourceProvider.GetString("KDVNotes2Para2")));

      rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes3Title",
                                                              DeviceWidget.ResourceProvider.GetString("KDVNotes3Title")));
      rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes3Para1",
                                                              DeviceWidget.ResourceProvider.GetString("KDVNotes3Para1")));
      rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes3Para2",
                                                              DeviceWidget.ResourceProvider.GetString("KDVNotes3Para2")));

      rptViewer.LocalReport.SetParameters(new ReportParameter("FailedSubTest",
                                                              DeviceWidget.ResourceProvider.GetString("FailedSubtest")));
      rptViewer.LocalReport.SetParameters(new ReportParameter("Correction",
                                                              DeviceWidget.ResourceProvider.GetString("Correction")));
      // Fixed note rows pairing each sub-test label with the localized correction text the report
      // shows when that sub-test fails.
      _KDVUserNoteInfo = new ObservableCollection<DataDictionary>();
      _KDVUserNoteInfo.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodDifference"),
        DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection"),
      });
      _KDVUserNoteInfo.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"),
        DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection"),
      });
      _KDVUserNoteInfo.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("LineTemperatureStabilityTest"),
        DataValue = DeviceWidget.ResourceProvider.GetString("TemperatureCorrection"),
      });
      _KDVUserNoteInfo.Add(new DataDictionary()
      {
        DataKey = DeviceWidget.ResourceProvider.GetString("DriveGain"),
        DataValue = DeviceWidget.ResourceProvider.GetString("TimePeriodSignalDriveGainCorrection"),
      });
      rptViewer.LocalReport.DataSources.Add(new
        ReportDataSource("KDVUserNoteInformation", _KDVUserNoteInfo));

      // Registered with no rows, so the report still finds a data source by this name.
      ObservableCollection<DataDictionary> _KDVUserNoteHeaderInformation = new ObservableCollection<DataDictionary>();
      rptViewer.LocalReport.DataSources.Add(new
        ReportDataSource("KDVUserNoteHeaderInformation", _KDVUserNoteHeaderInformation));

      
      rptViewer.LocalReport.SetParameters(new ReportParameter("MainHeader",
                                                              DeviceWidget.ResourceProvider.GetString("KnowDensityVerificationPropertyGridWidget")));
      // Date and time are split into separate parameters, each in the current culture's long
      // format after conversion to local time.
      string ReportDate = _KDVdata.DateTime.ToLocalTime().ToLongDateString();
      string ReportTime = _KDVdata.DateTime.ToLocalTime().ToLongTimeString();
      rptViewer.LocalReport.SetParameters(new ReportParameter("KDVReportDate", ReportDate));
      rptViewer.LocalReport.SetParameters(new ReportParameter("KDVReportTime", ReportTime));
      rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTest",
                                                              DeviceWidget.ResourceProvider.GetString(
                                                                "KnownDensityVerificationTest")));

      rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTestData",
                                                              DeviceWidget.ResourceProvider.GetString("TestData")));
      rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTestResult",
                                                              DeviceWidget.ResourceProvider.GetString("TestResult")));
      rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestResult", _KnownDensityVerificationTestResult));

      rptViewer.LocalReport.SetParameters(new ReportParameter("CustomerSignature",
                                                              DeviceWidget.ResourceProvider.GetString(
                                                                "CustomerSignature")));
      // Points the report at the PNG that SaveAsBMP writes; the image reflects whatever
      // UpdateGraph last saved, so UpdateGraph must run first for the chart to match this record.
      string imagePath = "file://" + ProLinkPath.ApplicationPath +
                         "\\HFVMDradatia_KDVReportChart.png";
      rptViewer.LocalReport.SetParameters(new ReportParameter("ImgPath", imagePath));
      // Renders the report with all data sources and parameters set above.
      rptViewer.RefreshReport();
    }

    /// <summary>
    /// Returns a display string for a raw stored value. When the device defines ItemName, the
    /// string is converted to that item's native type and formatted with the item's formatter and
    /// an empty format string; otherwise the raw string is returned unchanged.
    /// </summary>
    internal string GetData(string ItemName, string Value)
    {
      // A null result means the device has no such item, and the value is shown as stored.
      DataItemDefinition elementDefinition = Context.Device.GetDataItemDefinition(ItemName);

      if (elementDefinition != null)
      {
        object convertedValue;
        // Conversion is done with language-neutral rules, so stored strings parse the same way
        // under any user culture.
        LanguageNeutralConvertor.ConvertValueToNativeType(elementDefinition.DataType,
                                                          Value, out convertedValue);
        var formatter = Context.Device.GetFormatter(elementDefinition.Formatter);
        return formatter.Format(convertedValue, "");
      }
      // For a string argument, Convert.ToString returns it as is, including null.
      return Convert.ToString(Value, Info);
    }

    /// <summary>
    /// Update the KDV Trend Graph
    /// </summary>
    public void UpdateGraph(Kdvdata _KDVData, TrendGraphControl _TrendGraphControl)
    {
      // Any failure, including device reads, history lookup or chart calls, is logged and
      // swallowed; in that case no PNG is written and the report keeps any earlier image.
      try
      {
        // Registers the two series that each point below supplies by the same names.
        _TrendGraphControl.KDVAddItem("TimePeriodDifference");
        _TrendGraphControl.KDVAddItem("DEN_TimePeriodStability_UserCalibration");

        // History is selected by device model plus the device ID and sensor serial taken from
        // itemValueResultCollection; a missing key there throws and ends up in the catch.
        List<Kdvdata> _KDV_DataCollection = _KDVDataContext.GetCollection(_KDVData.DeviceModel, itemValueResultCollection["700HartDevID_700"].Value.ToString(), itemValueResultCollection["SensorSerialNumber"].Value.ToString());
        int count = 0;
        List<double> iD = new List<double>();
        List<double> tD = new List<double>();

        foreach (Kdvdata kdvdata in _KDV_DataCollection)
        {
          // Stops at the first record later than the one being reported, so only records up to and
          // including its time are plotted.
          if (kdvdata.DateTime > _KDVData.DateTime)
          {
            break;
          }
          count++;
          // The point count grows with each record, so the chart holds exactly the points added so
          // far.
          _TrendGraphControl.proTrendControl.PeData.Points = count;
          // Both series are scaled by 1000; for example, a stability value of "0.25" is plotted as
          // 250.
          ItemValueResultCollection results = new ItemValueResultCollection
                                                {
                                                  new ItemValueResult(new ItemValue(
                                                                        "DEN_TimePeriodStability_UserCalibration",
                                                                        Convert.ToDouble(
                                                                          kdvdata.
                                                                            TimePeriodStabilityUserCalibration, Info)*1000.0))
                                                };
          // The scaled values are kept in lists as well, to size the axes after the loop.
          iD.Add(Convert.ToDouble(kdvdata.TimePeriodStabilityUserCalibration, Info)*1000.0);
          // Same factory-minus-test difference as the report's result row, here plotted per
          // record.
          double TimePeriod = (Convert.ToDouble(kdvdata.FactoryAverageTimePeriodFactoryCalibration, Info) - Convert.ToDouble(kdvdata.FactoryAverageTimePeriodUserCalibration, Info));
          tD.Add(TimePeriod * 1000.0);
          results.Add(new ItemValueResult(
                        new ItemValue("TimePeriodDifference", TimePeriod * 1000.0)));
          _TrendGraphControl.KDVUpdate(results, kdvdata.DateTime);
        }

        // If no record qualified, Max and Min throw InvalidOperationException on the empty lists
        // and the method goes straight to the catch.
        double max1 = iD.Max();
        double min1 = iD.Min();
        double max3 = tD.Max();
        double min3 = tD.Min();

        // Default axis ranges: ±350 for the time period difference (left Y) and ±200 for stability
        // (right Y).
        double min0 = -350.0;
        double max0 = 350.0;
        double min2 = -200.0;
        double max2 = 200;

        // An axis is widened only when data passes its default, and then with a margin of 50 past
        // the extreme; for example, a stability maximum of 260 gives a right-axis maximum of 310,
        // while 150 leaves it at 200.
        if (max1 > max2)
        {
          max2 = max1 + 50;
        }
        if (min1 < min2)
        {
          min2 = min1 - 50;
        }

        if (max3 > max0)
        {
          max0 = max3 + 50;
        }
        if (min3 < min0)
        {
          min0 = min3 - 50;
        }

        // Opens the scrollable view on the last points, so the newest records are visible.
        _TrendGraphControl.proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = 1;
        _TrendGraphControl.proTrendControl.PeUserInterface.Scrollbar.PointsToGraphInit = Gigasoft.ProEssentials.Enums.PointsToGraphInit.Last;
        // Left Y uses the fixed min/max computed from the time period differences.
        _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualScaleControlY = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinMax;
        _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMinY = min0;
        _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMaxY = max0;
        // Right Y uses the range computed from the stability values.
        _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualScaleControlRY = Gigasoft.ProEssentials.Enums.ManualScaleControl.MinMax;
        _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMinRY = min2;
        _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMaxRY = max2;
        // Fixed chart size, close to the bitmap size SaveAsBMP draws into.
        _TrendGraphControl.proTrendControl.Height = 483;
        _TrendGraphControl.proTrendControl.Width = 674;
        // Reinitializes the chart so the new scales and points take effect before it is drawn to
        // the bitmap.
        _TrendGraphControl.proTrendControl.PeFunction.ReinitializeResetImage();
        _TrendGraphControl.proTrendControl.Invalidate();
        _TrendGraphControl.proTrendControl.Update();

        // Subtitle lists the model, the transmitter serial, the sensor model and the sensor
        // serial, each after a localized label; a value that cannot be read leaves its label with
        // nothing after it.
        string Sub = DeviceWidget.ResourceProvider.GetString("TransModel") + ": ";
        Sub += DeviceWidget.ResourceProvider.GetString(_KDVdata.DeviceModel).Trim();
        Sub += ", " + DeviceWidget.ResourceProvider.GetString("TranSerialNum") + ": ";
        object tempData = null;
        // Read from the device at this point rather than taken from the stored record; a null
        // result adds no value.
        Context.Device.Read("FinalAssemblyNumber", out tempData);
        if (tempData != null)
        {
          Sub += tempData.ToString().Trim();
        }
        // Also read from the device at this point, with low I/O priority.
        string Data = Context.Device.ReadValue<string>("SensorType_Str16",
                                                       new OperationContext(IOPriority.Low));
        Sub += ", " + DeviceWidget.ResourceProvider.GetString("SensorModel") + ": ";
        if (!String.IsNullOrEmpty(Data))
        {
          Sub += Data.ToString().Trim();
        }
        Sub += ", " + DeviceWidget.ResourceProvider.GetString("SensorSerialNum") + ": ";
        // Taken from the record passed in, not from the device.
        if (!String.IsNullOrEmpty(_KDVData.SensorSerialNumber))
        {
          Sub += _KDVData.SensorSerialNumber.Trim();
        }
        _TrendGraphControl.proTrendControl.PeString.SubTitle = Sub;
        // Writes the chart image that the report loads through ImgPath.
        SaveAsBMP(_TrendGraphControl.proTrendControl);
      }
      catch (Exception Ex)
      {
        // Logged without rethrowing, so callers get no signal that the chart failed.
        log.Error("Failed to update graph in UpdateGraph method", Ex);
      }
    }

    /// <summary>
    /// Draws the given control into a 675 by 480 bitmap and writes it to the application folder,
    /// overwriting any earlier file of the same name.
    /// </summary>
    private void SaveAsBMP(System.Windows.Forms.Control control)
    {

      // The chart is drawn at a fixed size into a bitmap, copied, and saved as PNG. The file is
      // written under the application path, where the report loads it from.
      System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(675, 480);
      control.DrawToBitmap(bitmap, new Rectangle(0, 0, 675, 480));

      // Saves a copy of the drawn bitmap, with the same size, rather than the drawing target.
      System.Drawing.Bitmap oBMP = new
        System.Drawing.Bitmap(bitmap, bitmap.Width, bitmap.Height);
      oBMP.Save(ProLinkPath.ApplicationPath + "\\HFVMDradatia_KDVReportChart.png");
    }
  }
}
