/*
 * Fills a ReportViewer local report for a known density verification test and draws a trend chart
 * image that the report shows. CreateReport turns one Kdvdata record into collections of labelled
 * key/value rows and registers each as a report data source, along with localized text parameters.
 * Values are formatted through the device's data item definitions by GetData, and temperatures get
 * a unit label from GetUnitData. UpdateGraph loads stored records for the same meter, plots two
 * derived series on a ProEssentials trend control, sets the axis limits and a subtitle, and writes
 * the control to a PNG in the application folder. CreateReport points the report's ImgPath
 * parameter at that same file, so UpdateGraph has to run first for the report to show the current
 * chart.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using ProLink.Core.Util;

using ProLink.DataEntityLibrary;
using System.Windows;

using NLog;
using Microsoft.Reporting.WinForms;
using Gigasoft.ProEssentials.Enums;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Both public methods read the test record, device data dictionary, device context and viewer
    /// passed to the constructor. UpdateGraph also needs itemValueResultCollection to be set by the
    /// caller beforehand.
    /// </summary>
    internal class FDM_KDVReportItems
    {
        private IDeviceContext Context { get; set; }
        /// <summary>
        /// The test record whose values fill every report row. UpdateGraph also takes the device
        /// model for the chart subtitle from this record, even when a different record is passed to
        /// it.
        /// </summary>
        private readonly Kdvdata _KDVdata;
        /// <summary>
        /// Each public collection holds the rows built by the most recent CreateReport call and
        /// stays null until that call.
        /// </summary>
        public ObservableCollection<DataDictionary> _TestIdentification;
        public ObservableCollection<DataDictionary> _TestIdentification1;
        public ObservableCollection<DataDictionary> _MeterIdentification;
        public ObservableCollection<DataDictionary> _DensityFactoryCalibrationCoefficient;
        public ObservableCollection<DataDictionary> _TemperatureFactoryCalibrationCoefficient;
        public ObservableCollection<DataDictionary> _KnownDensityVerificationTestResult;
        public ObservableCollection<DataDictionary> _KnownDensityVerificationTestData;
        public ObservableCollection<DataDictionary> _KDVUserNoteInfo;

        //NLog logger object
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Supplies the resource provider for the row labels and header texts, while GetUnitData
        /// resolves unit labels through Context's provider instead.
        /// </summary>
        private ProLink.Core.Client.IDeviceWidget DeviceWidget { get; set; }

        /// <summary>
        /// The constructor replaces this initializer with the caller's dictionary, so lookups see
        /// the caller's instance, including any later changes the caller makes to it.
        /// </summary>
        private readonly Dictionary<string, string> _KDVDeviceDataDic = new Dictionary<string, string>();

        //Culture Information
        private readonly CultureInfo Info = new CultureInfo("en-US");

        private KDVDataContext _KDVDataContext { get; set; }

        /// <summary>
        /// The viewer whose LocalReport receives every data source and parameter; the class never
        /// creates a viewer of its own.
        /// </summary>
        private readonly Microsoft.Reporting.WinForms.ReportViewer rptViewer;

        /// <summary>
        /// Must be filled by the caller before UpdateGraph, which reads its "700HartDevID_700" and
        /// "SensorSerialNumber" entries. If it is null, that read throws, and the failure is only
        /// logged.
        /// </summary>
        public ItemValueResultCollection itemValueResultCollection { get; set; }

        /// <summary>
        /// Only stores references; no report or graph work happens until CreateReport or
        /// UpdateGraph is called.
        /// </summary>
        public FDM_KDVReportItems(Kdvdata KnownDensityVerificationData, Dictionary<string, string> KDVDeviceData, IDeviceContext _Context, IDeviceWidget _DeviceWidget, Microsoft.Reporting.WinForms.ReportViewer reportViewer, KDVDataContext _DataContext)
        {
            _KDVdata = KnownDensityVerificationData;
            _KDVDeviceDataDic = KDVDeviceData;
            Context = _Context;
            DeviceWidget = _DeviceWidget;
            rptViewer = reportViewer;
            _KDVDataContext = _DataContext;
        }

        /// <summary>
        /// Builds each report section in turn. Each section is a collection of DataDictionary rows,
        /// with a localized label in DataKey and a formatted value in DataValue, registered under a
        /// dataset name, plus localized header texts passed as report parameters.
        /// </summary>
        public void CreateReport()
        {
            // The report definition is named both as an embedded resource of this assembly and as
            // a relative file path.
            rptViewer.LocalReport.ReportEmbeddedResource = "ProLink.DeviceUI.FDMKDVReport.rdlc";
            rptViewer.LocalReport.ReportPath = "KDV\\FDMKDVReport.rdlc";

            //*************************
            //Test Identification Data
            //*************************
            _TestIdentification = new ObservableCollection<DataDictionary>();
            // Labels come from the widget's resource provider. Values go through GetData with the
            // device item name, so they are displayed in that item's configured format.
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

            // The timestamp skips GetData and uses the default DateTime.ToString, which follows
            // the current culture.
            _TestIdentification.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("DateTime"),
                DataValue = _KDVdata.DateTime.ToString()
            });
            
            // The data source name is the dataset name the report definition binds to. The
            // matching header text is passed separately as a parameter with the same name.
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestIdentification", _TestIdentification));
            rptViewer.LocalReport.SetParameters(new ReportParameter("TestIdentification", DeviceWidget.ResourceProvider.GetString("TestIdentification")));

            //*************************
            //Test Identification Data
            //*************************
            _TestIdentification1 = new ObservableCollection<DataDictionary>();

            // A second collection for the identification section, bound to its own dataset
            // "TestIdentification1". No header parameter is set for it.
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
            
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TestIdentification1", _TestIdentification1));

            //*************************
            //Meter Identification Data
            //*************************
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

            rptViewer.LocalReport.SetParameters(new ReportParameter("MeterIdentification", DeviceWidget.ResourceProvider.GetString("MeterIdentification")));
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("MeterIdentification", _MeterIdentification));

            //*************************************
            //Density Factory Calibration Data
            //*************************************
            _DensityFactoryCalibrationCoefficient = new ObservableCollection<DataDictionary>();
            // The coefficients are formatted with the DEN_K item definitions, so their precision
            // follows each item's Formatter. If no definition exists, the stored string is shown
            // as it is.
            _DensityFactoryCalibrationCoefficient.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("DensityK0"),
                DataValue = GetData("DEN_K0", _KDVdata.DensityK0)
            });

            _DensityFactoryCalibrationCoefficient.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("K1"),
                DataValue = GetData("DEN_K1", _KDVdata.DensityK1)
            });
            
            _DensityFactoryCalibrationCoefficient.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("K2"),
                DataValue = GetData("DEN_K2", _KDVdata.DensityK2)
            });
            
            rptViewer.LocalReport.SetParameters(new ReportParameter("FactoryCalibrationCoefficients", DeviceWidget.ResourceProvider.GetString("FactoryCalibrationCoefficients")));
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("DensityFactoryCalibrationCoefficients", _DensityFactoryCalibrationCoefficient));

            //*************************************
            //Temperature Factory Calibration Data
            //*************************************
            _TemperatureFactoryCalibrationCoefficient = new ObservableCollection<DataDictionary>();
            // Both temperature coefficients are formatted through DEN_K item names, and the second
            // row's label also comes from the "DEN_K19" resource key.
            _TemperatureFactoryCalibrationCoefficient.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("TemperatureK18"),
                DataValue = GetData("DEN_K18", _KDVdata.TemperatureK18)
            });

            _TemperatureFactoryCalibrationCoefficient.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("DEN_K19"),
                DataValue =GetData("DEN_K19",_KDVdata.TemperatureK19)
            });
            
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("TemperatureFactoryCalibrationCoefficients", _TemperatureFactoryCalibrationCoefficient));

            //*************************
            //  Test Data
            //*************************
            _KnownDensityVerificationTestData = new ObservableCollection<DataDictionary>();
            // Each time period value is followed by a space and the localized MicroSecond label.
            // The unit is appended after formatting, so it never affects the number.
            _KnownDensityVerificationTestData.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodFactory"),
                DataValue = GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", _KDVdata.FactoryAverageTimePeriodFactoryCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond")
            });

            _KnownDensityVerificationTestData.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodTest"),
                DataValue = GetData("DEN_FactoryAverageTimePeriod_UserCalibration", _KDVdata.FactoryAverageTimePeriodUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond")
            });

            _KnownDensityVerificationTestData.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodStabilityTest"),
                DataValue = GetData("DEN_TimePeriodStability_UserCalibration", _KDVdata.TimePeriodStabilityUserCalibration) + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond")
            });

            // The unit text is worked out at run time: GetUnitData matches the raw
            // TemperatureUnitCode from the device data dictionary against that item's enumeration.
            // If the code is missing from the dictionary or matches no enum item, the unit is
            // empty and the value ends with a trailing space.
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

            // Drive gain is shown with the localized Percent label rather than a device unit.
            _KnownDensityVerificationTestData.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("DriveGainTest"),
                DataValue = GetData("DEN_DriveGainAverage", _KDVdata.DriveGainAverage) + " " + DeviceWidget.ResourceProvider.GetString("Percent")
            });
            
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestData", _KnownDensityVerificationTestData));

            //*************************
            //   Test Results
            //*************************

            _KnownDensityVerificationTestResult = new ObservableCollection<DataDictionary>();

            // The result section repeats several of the test data values and adds a result text
            // per row in DataValueResult.
            _KnownDensityVerificationTestResult.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("TimePeriodDifference"),
                DataValue = (Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", _KDVdata.FactoryAverageTimePeriodFactoryCalibration)) - Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_UserCalibration", _KDVdata.FactoryAverageTimePeriodUserCalibration))).ToString("0.00000") + " " + DeviceWidget.ResourceProvider.GetString("MicroSecond"),
                DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.CorrectedTimePeriodAverageFailurebit0)
            });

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

            _KnownDensityVerificationTestResult.Add(new DataDictionary()
            {
                DataKey = DeviceWidget.ResourceProvider.GetString("DriveGainTest"),
                DataValue = GetData("DEN_DriveGainAverage", _KDVdata.DriveGainAverage) + " " + DeviceWidget.ResourceProvider.GetString("Percent"),
                DataValueResult = DeviceWidget.ResourceProvider.GetString(_KDVdata.DriveGainStabilityAverageFailurebit3)
            });
            
            // Registered under "KDVTestResult", the same name as the test result header parameter
            // set further down.
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestResult", _KnownDensityVerificationTestResult));

            //*********************
            //  User Note
            //*********************
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVUserNote", DeviceWidget.ResourceProvider.GetString("NOTES")));
            // The note titles and paragraphs are fixed localized texts; none of them depends on
            // the test record.
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes1Title", DeviceWidget.ResourceProvider.GetString("KDVNotes1Title")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes1Para1", DeviceWidget.ResourceProvider.GetString("KDVNotes1Para1")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes2Title", DeviceWidget.ResourceProvider.GetString("KDVNotes2Title")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes2Para1", DeviceWidget.ResourceProvider.GetString("KDVNotes2Para1")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes2Para2", DeviceWidget.ResourceProvider.GetString("KDVNotes2Para2")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes3Title", DeviceWidget.ResourceProvider.GetString("KDVNotes3Title")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes3Para1", DeviceWidget.ResourceProvider.GetString("KDVNotes3Para1")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVNotes3Para2", DeviceWidget.ResourceProvider.GetString("KDVNotes3Para2")));

            //*********************
            //User Note Information
            //*********************

            rptViewer.LocalReport.SetParameters(new ReportParameter("FailedSubTest", DeviceWidget.ResourceProvider.GetString("FailedSubtest")));
            // Header for the correction column of the table built next.
            rptViewer.LocalReport.SetParameters(new ReportParameter("Correction", DeviceWidget.ResourceProvider.GetString("Correction")));

            // These rows are static, unlike the test result rows: each sub-test label maps to a
            // fixed correction text whether or not that sub-test passed.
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

            //*********************
            //User Note Information Header
            //*********************

            ObservableCollection<DataDictionary> _KDVUserNoteHeader = new ObservableCollection<DataDictionary>();

            // The header dataset is registered with no rows, so the report finds a data source by
            // that name but has nothing to list from it.
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVUserNoteHeaderInformation", _KDVUserNoteHeader));

            //*********************
            //Set Main Headine
            //*********************

            rptViewer.LocalReport.SetParameters(new ReportParameter("MainHeader", DeviceWidget.ResourceProvider.GetString("KnowDensityVerificationPropertyGridWidget")));

            // The long date and time strings follow the current culture, not the en-US Info
            // culture.
            string _Date = _KDVdata.DateTime.ToLongDateString();
            string _Time = _KDVdata.DateTime.ToLongTimeString();

            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVReportDate", _Date));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVReportTime", _Time));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTest", DeviceWidget.ResourceProvider.GetString("KnownDensityVerificationTest")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTestData", DeviceWidget.ResourceProvider.GetString("TestData")));
            rptViewer.LocalReport.SetParameters(new ReportParameter("KDVTestResult", DeviceWidget.ResourceProvider.GetString("TestResult")));
            rptViewer.LocalReport.DataSources.Add(new ReportDataSource("KDVTestResult", _KnownDensityVerificationTestResult));
            rptViewer.LocalReport.SetParameters(new ReportParameter("CustomerSignature", DeviceWidget.ResourceProvider.GetString("CustomerSignature")));
            // Points at the PNG that SaveAsBMP writes during UpdateGraph. The report shows
            // whatever image is at that location when it renders.
            string curPath = "file://" + ProLinkPath.ApplicationPath + "\\FDM_KDVReportChart.png";
            rptViewer.LocalReport.SetParameters(new ReportParameter("ImgPath", curPath));
            // Renders the report with every source and parameter registered above. Data sources
            // added by an earlier call on the same viewer remain, because this method only adds to
            // the collection.
            rptViewer.RefreshReport();
        }

        /// <summary>
        /// Format Values
        /// </summary>
        /// <param name="ItemName">ItemName</param>
        /// <param name="Value">Value</param>
        /// <returns></returns>
        internal string GetData(string ItemName, string Value)
        {
            // Looks up the device's definition for the item name. Value must be the raw stored
            // string for that item, because it is converted from text to the item's native data
            // type before formatting.
            DataItemDefinition Item = Context.Device.GetDataItemDefinition(ItemName);

            if (Item != null)
            {
                object _Result;

                //Make the value as Native Type
                LanguageNeutralConvertor.ConvertValueToNativeType(Item.DataType, Value, out _Result);

                //Get the format this item displayed on software using
                var Format = Item.Formatter;

                //Format with the Specified unit
                return Context.Device.GetFormatter(Format).Format(_Result, "");
            }
            else
            {
                // Without a definition the stored string is returned unchanged; the en-US culture
                // has no effect on a string argument, and a null Value stays null.
                return Convert.ToString(Value, Info);
            }
        }

        /// <summary>
        /// Turns a raw enumeration value into its localized label through a chain: the item
        /// definition, its "Enum" property, the configuration's enumeration, and the matching enum
        /// item. Any missing link, including an empty or blank item name, yields an empty string
        /// instead of an exception.
        /// </summary>
        private string GetUnitData(string NDDAName, string Value)
        {
            if (string.IsNullOrWhiteSpace(NDDAName))
            {
                return string.Empty;
            }

            DataItemDefinition Item = Context.Device.GetDataItemDefinition(NDDAName);

            if (Item != null)
            {
                PropertyDefinition Enum = Item.GetElement("Enum") as PropertyDefinition;

                if (Enum != null && Enum.Value != null)
                {
                    // The cast to Device is needed to reach NDDADeviceConfiguration; a device of
                    // another type throws InvalidCastException here.
                    EnumerationDefinition enumeration = ((Device)Context.Device).NDDADeviceConfiguration.GetEnumeration(Enum.Value);

                    if (enumeration != null)
                    {
                        EnumItemDefinition enumItem = enumeration.GetItemMatchingValue(Value);

                        if (enumItem != null)
                        {
                            // The label is resolved through Context.ResourceProvider, not the
                            // widget's provider used for the row labels.
                            return Context.ResourceProvider.GetString(enumItem.Label);
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns an empty string for absent keys, so CreateReport can pass the result straight to
        /// GetUnitData without a KeyNotFoundException.
        /// </summary>
        private string GetKDVDeviceDataValue(string Name)
        {
            if (_KDVDeviceDataDic.ContainsKey(Name))
            {
                return _KDVDeviceDataDic[Name];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Plots each stored record for this meter, up to the given test's timestamp, as two
        /// series: the factory-minus-user time period difference and the time period stability,
        /// both scaled by 1000. It then fixes both Y axes, adds a subtitle naming the transmitter
        /// and sensor, and saves the control as the PNG the report uses. Any exception, including
        /// one from an empty history, is logged, and the image is not written.
        /// </summary>
        public void UpdateGraph(Kdvdata _KDVData, TrendGraphControl _TrendGraphControl)
        {
            try
            {
                // Registers the two series names; the ItemValue entries passed to KDVUpdate below
                // use the same names.
                _TrendGraphControl.KDVAddItem("TimePeriodDifference");
                _TrendGraphControl.KDVAddItem("DEN_TimePeriodStability_UserCalibration");

                // History is selected by device model, the device id and sensor serial from
                // itemValueResultCollection, and the "FinalAssemblyNumber_Int32" entry of the
                // device data. That entry is indexed directly, so if it is absent the lookup
                // throws and the whole update ends in the catch.
                List<Kdvdata> _ListOfKDVData = _KDVDataContext.GetCollection(_KDVData.DeviceModel, itemValueResultCollection["700HartDevID_700"].Value.ToString(), itemValueResultCollection["SensorSerialNumber"].Value.ToString(), _KDVDeviceDataDic["FinalAssemblyNumber_Int32"]);

                int _RecordCount = 0;

                List<double> _TimePeriodStabilityUserCalibration = new List<double>();
                List<double> _TimePeriodDifference = new List<double>();

                foreach (Kdvdata data in _ListOfKDVData)
                {
                    // The loop stops at the first record newer than the test being reported. With
                    // a time-ordered list, only that test and earlier ones are plotted; records
                    // after the first newer one are not examined.
                    if (data.DateTime > _KDVData.DateTime)
                    {
                        break;
                    }
                    _RecordCount++;

                    // The point count grows with each accepted record, giving the control one slot
                    // per plotted record.
                    _TrendGraphControl.proTrendControl.PeData.Points = _RecordCount;

                    // Values are parsed from GetData's formatted output, as CreateReport does, so
                    // the plotted numbers carry the precision of each item's formatter.
                    double _FactoryAverageTimePeriodUserCalibration = Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_UserCalibration", data.FactoryAverageTimePeriodUserCalibration));
                    double _TimePeriodStabilityUserCalibrationValue = Convert.ToDouble(GetData("DEN_TimePeriodStability_UserCalibration", data.TimePeriodStabilityUserCalibration));

                    ItemValueResultCollection _TrendGraphItemValueResultCollection = new ItemValueResultCollection();

                    // Each value is scaled by 1000 before plotting and also kept in a list; the
                    // axis limits computed after the loop work on these scaled values.
                    _TrendGraphItemValueResultCollection.Add(new ItemValueResult(new ItemValue("DEN_TimePeriodStability_UserCalibration", _TimePeriodStabilityUserCalibrationValue * 1000)));
                    _TimePeriodStabilityUserCalibration.Add(_TimePeriodStabilityUserCalibrationValue * 1000);

                    // For example, a factory period of 61.23456 and a user period of 61.23400 give
                    // 0.00056, which is plotted as 0.56.
                    double _TimePeriodDifferenceValue = Convert.ToDouble(GetData("DEN_FactoryAverageTimePeriod_FactoryCalibration", data.FactoryAverageTimePeriodFactoryCalibration)) - _FactoryAverageTimePeriodUserCalibration;
                    _TimePeriodDifference.Add(_TimePeriodDifferenceValue * 1000);
                    _TrendGraphItemValueResultCollection.Add(new ItemValueResult(new ItemValue("TimePeriodDifference", _TimePeriodDifferenceValue * 1000)));

                    // Adds one point to both series at the record's own timestamp.
                    _TrendGraphControl.KDVUpdate(_TrendGraphItemValueResultCollection, data.DateTime);
                }

                // Max and Min throw on an empty list, which happens when no stored record is at or
                // before the test time; the catch below then logs the failure.
                double _TrendGraphYRAxisMaxValue = _TimePeriodStabilityUserCalibration.Max();
                double _TrendGraphYRAxisMinValue = _TimePeriodStabilityUserCalibration.Min();
                double _TrendGraphYAxisMaxValue = _TimePeriodDifference.Max();
                double _TrendGraphYAxisMinValue = _TimePeriodDifference.Min();
                // Each axis starts from a fixed symmetric range: ±350 for the difference and ±200
                // for stability. In these locals, the "Max" name holds the lower bound and the
                // "Min" name the upper bound, as the ManualMinY and ManualMaxY assignments below
                // show.
                double _TrendGraphInitialYAxisMaxValue = -350;
                double _TrendGraphInitialYAxisMinValue = 350;
                double _TrendGraphInitialYRAxisMaxValue = -200;
                double _TrendGraphInitialYRAxisMinValue = 200;

                // A range is only ever widened. If the largest stability value exceeds 200, the
                // upper bound becomes twice that value; for example, a peak of 250 gives an upper
                // bound of 500.
                if (_TrendGraphYRAxisMaxValue > _TrendGraphInitialYRAxisMinValue)
                {
                    _TrendGraphInitialYRAxisMinValue = _TrendGraphYRAxisMaxValue * 2;
                }

                // Likewise, a smallest value below -200 makes the lower bound twice that value, so
                // -300 gives -600. Values between the fixed bounds leave them unchanged.
                if (_TrendGraphYRAxisMinValue < _TrendGraphInitialYRAxisMaxValue)
                {
                    _TrendGraphInitialYRAxisMaxValue = _TrendGraphYRAxisMinValue * 2;
                }

                // The difference axis follows the same rule with 350 as the fixed bound, so a
                // largest difference of 400 sets the upper bound to 800.
                if (_TrendGraphYAxisMaxValue > _TrendGraphInitialYAxisMinValue)
                {
                    _TrendGraphInitialYAxisMinValue = _TrendGraphYAxisMaxValue * 2;
                }

                if (_TrendGraphYAxisMinValue < _TrendGraphInitialYAxisMaxValue)
                {
                    _TrendGraphInitialYAxisMaxValue = _TrendGraphYAxisMinValue * 2;
                }

                // Starts the horizontal view on the most recent points.
                _TrendGraphControl.proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = 1;
                _TrendGraphControl.proTrendControl.PeUserInterface.Scrollbar.PointsToGraphInit = PointsToGraphInit.LastPoints;

                // MinMax manual scaling makes the control use the bounds computed above instead of
                // autoscaling, on both the left Y axis and the right RY axis.
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualScaleControlY = ManualScaleControl.MinMax;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMinY = _TrendGraphInitialYAxisMaxValue;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMaxY = _TrendGraphInitialYAxisMinValue;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualScaleControlRY = ManualScaleControl.MinMax;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMinRY = _TrendGraphInitialYRAxisMaxValue;
                _TrendGraphControl.proTrendControl.PeGrid.Configure.ManualMaxRY = _TrendGraphInitialYRAxisMinValue;

                // The control is resized before the capture; SaveAsBMP then draws it into a fixed
                // 675 by 480 bitmap.
                _TrendGraphControl.proTrendControl.Height = 483;
                _TrendGraphControl.proTrendControl.Width = 674;

                // Reinitializes the chart with the new data and settings, then forces an immediate
                // repaint so the control shows them before it is captured.
                _TrendGraphControl.proTrendControl.PeFunction.ReinitializeResetImage();
                _TrendGraphControl.proTrendControl.Invalidate();
                _TrendGraphControl.proTrendControl.Update();

                // The subtitle lists model, transmitter serial, sensor model and sensor serial,
                // each behind a localized label. The model comes from the record given to the
                // constructor, while the sensor serial comes from the record passed to this
                // method.
                string TransInfo = DeviceWidget.ResourceProvider.GetString("TransModel") + ": ";
                TransInfo += DeviceWidget.ResourceProvider.GetString(_KDVdata.DeviceModel).Trim();

                TransInfo += ", " + DeviceWidget.ResourceProvider.GetString("TranSerialNum") + ": ";
                string _FinalAssemblyNumber = string.Empty;
                // The final assembly number comes from the device data when present and otherwise
                // from a live device read. If that read leaves its output null, the field stays
                // empty.
                if (_KDVDeviceDataDic.Count > 0 && _KDVDeviceDataDic.ContainsKey("FinalAssemblyNumber"))
                {
                    _FinalAssemblyNumber = _KDVDeviceDataDic["FinalAssemblyNumber"];
                }
                else
                {
                    // Try *reading* it from the device
                    object _FinalAssemblyNumberObject = null;
                    Context.Device.Read("FinalAssemblyNumber", out _FinalAssemblyNumberObject);

                    if (_FinalAssemblyNumberObject != null)
                    {
                        _FinalAssemblyNumber = _FinalAssemblyNumberObject.ToString();
                    }
                }
                TransInfo += _FinalAssemblyNumber.Trim();

                string _SensorModel = string.Empty;
                if (_KDVDeviceDataDic.Count > 0 && _KDVDeviceDataDic.ContainsKey("SensorType_Str16"))
                {
                    _SensorModel = _KDVDeviceDataDic["SensorType_Str16"];
                }
                else
                {
                    // Read at user-initiated priority when the device data lacks the sensor type;
                    // a null or empty result leaves the sensor model part blank.
                    _SensorModel = Context.Device.ReadValue<string>("SensorType_Str16", new OperationContext(IOPriority.UserInitiated));
                }

                TransInfo += ", " + DeviceWidget.ResourceProvider.GetString("SensorModel") + ": ";
                if (!string.IsNullOrEmpty(_SensorModel))
                {
                    TransInfo += _SensorModel.ToString().Trim();
                }

                TransInfo += ", " + DeviceWidget.ResourceProvider.GetString("SensorSerialNum") + ": ";

                if (!string.IsNullOrEmpty(_KDVData.SensorSerialNumber))
                {
                    TransInfo += _KDVData.SensorSerialNumber.Trim();
                }

                _TrendGraphControl.proTrendControl.PeString.SubTitle = TransInfo;
                SaveAsBMP(_TrendGraphControl.proTrendControl);
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so callers get no sign that the image was not
                // written, and the report may show an image left from an earlier run.
                log.Error<Exception>("Failed to update graph in UpdateGraph method", ex);
            }
        }
        /// <summary>
        /// Captures the control's current appearance into a 675 by 480 bitmap, copies it into a
        /// second bitmap of the same size, and saves that under the fixed file name, replacing any
        /// earlier image.
        /// </summary>
        private void SaveAsBMP(System.Windows.Forms.Control control)
        {
            var bmp = new System.Drawing.Bitmap(675, 480);
            control.DrawToBitmap(bmp, new System.Drawing.Rectangle(0, 0, 675, 480));
            System.Drawing.Bitmap _BitMapImage = new System.Drawing.Bitmap(bmp, bmp.Width, bmp.Height);
            // The image is saved in the application folder. The report
            // reads the image from the path built in ImgPath in CreateReport.
            _BitMapImage.Save(ProLinkPath.ApplicationPath + "\\FDM_KDVReportChart.png");
        }
    }
}
