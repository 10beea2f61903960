/*
 * Builds the meter-verification report for a flow meter inside a WinForms ReportViewer.
 * CreateReport reads the stored test and device records from the verification database context and
 * fills ten label/value collections plus a ReportData object. It then binds each collection to a
 * named report data source and sets the header, section-title and note parameters. Each stored
 * data item goes through SetReportDatasource, which gets the text from GetData, resolves a unit
 * and skips items that are undefined or have no stored value. LoadGraph then points the report at
 * a saved chart image and refreshes the viewer.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Reporting.WinForms;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Core.Utility;
using MVData = ProLink.DataEntityLibrary.MVData;
using DeviceTypeCode = ProLink.Controls.DeviceTypeCode;

namespace ProLink.DeviceUI
{
    internal class RFReportItems
    {
        #region Fields

        /// <summary>
        /// A flat key/value mirror of the datasets. SetReportDatasource also fills it by
        /// reflection, matching property names that end in Key and Value.
        /// </summary>
        private ReportData _ReportDatas;
        /// <summary>
        /// Source of every stored value. Its Report member identifies the verification run that
        /// each lookup is keyed on.
        /// </summary>
        private readonly RFMeterVerificationContext _dbContext;
        /// <summary>
        /// Test header record loaded at the start of CreateReport. It may be null, in which case
        /// the test-info rows are omitted.
        /// </summary>
        private MVTestInfo TestInfo;
        private readonly ReportViewer RptViewer;
        /// <summary>
        /// Each of these collections backs one named ReportDataSource that is bound near the end of
        /// CreateReport. All of them are recreated on every CreateReport call.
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
        public string RunNumber = "";
        /// <summary>
        /// Culture passed to the fallback text conversion at the end of GetData.
        /// </summary>
        private readonly CultureInfo Info = new CultureInfo("en-US");
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #endregion

        #region Props
        
        /// <summary>
        /// Device context that supplies the live device identity, its configuration and the
        /// resource strings used for most labels.
        /// </summary>
        private IDeviceContext Context { get; set; }
        private IDeviceWidget DeviceWidget { get; set; }
        /// <summary>
        /// Set by the caller, not by the constructor. SetReportDatasource uses this provider, not
        /// Context.ResourceProvider, when it writes ReportData properties.
        /// </summary>
        public IResourceProvider ResourceProvider { get; set; }

        #endregion
        
        #region Ctor

        /// <summary>
        /// Stores the collaborators only. No data is read until CreateReport runs.
        /// </summary>
        public RFReportItems(MVData RFMVData, IDeviceContext _Context,
            IDeviceWidget _DeviceWidget, ReportViewer reportViewer, RFMeterVerificationContext _DataContext)
        {
            Context = _Context;
            DeviceWidget = _DeviceWidget;
            RptViewer = reportViewer;
            _dbContext = _DataContext;
        }

        #endregion
        
        #region Method

        /// <summary>
        /// this method created the RF report
        /// </summary>
        public void CreateReport()
        {
            // Clearing first means a repeated call starts from an empty data source list instead
            // of adding to the previous one.
            RptViewer.LocalReport.DataSources.Clear();
            _ReportDatas = new ReportData();
            // Test info comes from the stored report run, not from the connected device.
            TestInfo = _dbContext.GetTestInfo(_dbContext.Report);

            _TestInfoDataSet1 = new ObservableCollection<DataDictionary>();
            _TestInfoDataSet2 = new ObservableCollection<DataDictionary>();
            _TestDefinition = new ObservableCollection<DataDictionary>();

            // A null record leaves both test-info sets empty and the ReportData owner, company,
            // contact, telephone, test-name and note fields unset.
            if (TestInfo != null)
            {
                _TestInfoDataSet1.Add(new DataDictionary {DataKey = Context.ResourceProvider.GetString("Owner"), DataValue = TestInfo.InstrumentOwner});
                _TestInfoDataSet1.Add(new DataDictionary {DataKey = Context.ResourceProvider.GetString("Company"), DataValue = TestInfo.Company});
                _TestDefinition.Add(new DataDictionary {DataKey = Context.ResourceProvider.GetString("TestName"), DataValue = TestInfo.TestName});
                _TestInfoDataSet1.Add(new DataDictionary {DataKey = Context.ResourceProvider.GetString("Note"), DataValue = TestInfo.Note});
                // added to reportdatasource items
                _ReportDatas.OwnerKey = Context.ResourceProvider.GetString("Owner");
                // The same test values are also copied into ReportData as separate key and value
                // properties.
                _ReportDatas.OwnerValue = TestInfo.InstrumentOwner;
                _ReportDatas.CompanyKey = Context.ResourceProvider.GetString("Company");
                _ReportDatas.CompanyValue = TestInfo.Company;
                _ReportDatas.ContactKey = Context.ResourceProvider.GetString("MeterVerification_ContactName");
                _ReportDatas.ContactValue = TestInfo.TestedBy;
                _ReportDatas.TelephoneKey = Context.ResourceProvider.GetString("MeterVerification_Telephone");
                _ReportDatas.TelephoneValue = TestInfo.Telephone;
                _ReportDatas.TestNameKey = Context.ResourceProvider.GetString("TestName");
                _ReportDatas.TestNameValue = TestInfo.TestName;
                _ReportDatas.NoteKey = Context.ResourceProvider.GetString("Note");
                _ReportDatas.NoteValue = TestInfo.Note;
                // build dataset for report header details 
                _TestInfoDataSet2.Add(new DataDictionary
                {
                    DataKey = Context.ResourceProvider.GetString("MeterVerification_ContactName"),
                    DataValue = TestInfo.TestedBy
                });
                _TestInfoDataSet2.Add(new DataDictionary
                {
                    DataKey = Context.ResourceProvider.GetString("MeterVerification_Telephone"),
                    DataValue = TestInfo.Telephone
                });
            }

            // Device info comes from the stored report, while the model choice below also checks
            // the live device's type code.
            var deviceInfo = _dbContext.GetDeviceInfo(_dbContext.Report);
            _DeviceIdentification = new ObservableCollection<DataDictionary>();
            _SensorIdentification = new ObservableCollection<DataDictionary>();

            // With no device info, no identification rows are built and the sensor identification
            // set stays empty.
            if (deviceInfo != null)
            {
                _DeviceIdentification.Add(new DataDictionary
                    {DataKey = Context.ResourceProvider.GetString("TransmitterTag"), DataValue = deviceInfo.Tag});
                // For the Ma04 RF and WiFi low-power types, the model row shows the live device
                // name instead of the stored transmitter model. ReportData still receives the
                // stored model below.
                if (Context.Device.Identity.DeviceTypeCode == (int) DeviceTypeCode.Ma04RfLowPowerTransmitter ||
                    Context.Device.Identity.DeviceTypeCode == (int) DeviceTypeCode.Ma04WifiLowPowerTransmitter)
                {
                    _DeviceIdentification.Add(new DataDictionary
                    {DataKey = Context.ResourceProvider.GetString("TransModel"), DataValue = Context.Device.Identity.DeviceName});
                    
                }
                else
                {
                    _DeviceIdentification.Add(new DataDictionary
                    {DataKey = Context.ResourceProvider.GetString("TransModel"), DataValue = deviceInfo.TransmitterModel});
                }

                _DeviceIdentification.Add(new DataDictionary
                {
                    DataKey = Context.ResourceProvider.GetString("TranSerialNum"),
                    DataValue = deviceInfo.TransmitterSerialNumber
                });
                // add to report data source
                _ReportDatas.TagKey = Context.ResourceProvider.GetString("TransmitterTag");
                _ReportDatas.TagValue = deviceInfo.Tag;
                _ReportDatas.ModelKey = Context.ResourceProvider.GetString("TransModel");
                _ReportDatas.ModelValue = deviceInfo.TransmitterModel;
                _ReportDatas.TransSerialNumberKey = Context.ResourceProvider.GetString("TranSerialNum");
                _ReportDatas.TransSerialNumberValue = deviceInfo.TransmitterSerialNumber;
                _ReportDatas.CPUniqeIDKey = Context.ResourceProvider.GetString("CPUniqueID");
                _ReportDatas.CPUniqeIDValue = _dbContext.Report.CPHartUniqueID;
                // The device ID and descriptor rows go through SetReportDatasource, so each is
                // appended only when the configuration defines the item and a value was stored.
                SetReportDatasource("700HartDevID_700", "DeviceID", "", ref _DeviceIdentification);
                SetReportDatasource("Descriptor", "Descriptor", "", ref _DeviceIdentification);
                // The sensor serial number row is left out for the RF and WiFi low-power types.
                // ReportData still records the value below.
                if ((Context.Device.Identity.DeviceTypeCode != (int) DeviceTypeCode.Ma04RfLowPowerTransmitter) && (Context.Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.Ma04WifiLowPowerTransmitter))
                {
                    _SensorIdentification.Add(new DataDictionary
                    {
                        DataKey = Context.ResourceProvider.GetString("SensorSerialNum"),
                        DataValue = _dbContext.Report.SensorSerialNumber
                    });
                }
                //add to report data source
                _ReportDatas.SensorModelKey = Context.ResourceProvider.GetString("SensorModel");
                _ReportDatas.SensorModelValue = deviceInfo.SensorModel;
                _ReportDatas.SensorSerialNumberKey = Context.ResourceProvider.GetString("SensorSerialNum");
                _ReportDatas.SensorSerialNumberValue = _dbContext.Report.SensorSerialNumber;
            }

            var secUnitText = Context.ResourceProvider.GetString("Sec");

            // Flow configuration rows come in this order: calibration number, upper and lower
            // range values, line size, then damping. A missing item simply drops its row, and the
            // others keep their order.
            _FlowConfigurations = new ObservableCollection<DataDictionary>();

            SetReportDatasource("flow_tube_calibration_number", "CalibrationNumber_label", "", ref _FlowConfigurations);
            SetReportDatasource("PrimaryVariableAt20mA", "UpperRangeValue", "",
                ref _FlowConfigurations);
            SetReportDatasource("PrimaryVariableAt4mA", "LowerRangeValue", "",
                ref _FlowConfigurations);
            // Modbus devices and the Ma04 low-power types read line size from a different stored
            // item. For the RF type, an empty Modbus value falls back to flow_tube_size inside
            // SetReportDatasource.
            if (Context.Device.IsFeatureEnabled("IsModbus") || Context.Device.Identity.DeviceTypeCode == (int) DeviceTypeCode.Ma04ModbusLowPowerTransmitter ||
                Context.Device.Identity.DeviceTypeCode == (int) DeviceTypeCode.Ma04RfLowPowerTransmitter || Context.Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.Ma04WifiLowPowerTransmitter)
            {
                SetReportDatasource("flow_tube_size_Modbus", "LineSize_label", "Inches", ref _FlowConfigurations);
            }
            else
            {
                SetReportDatasource("flow_tube_size", "LineSize_label", "Inches",
                    ref _FlowConfigurations);
            }

            // The Sec resource key becomes the unit unless the item's Unit property points to a
            // fixed unit that overrides it.
            SetReportDatasource("Damping", "Damping_label", "Sec", ref _FlowConfigurations);

            _DensityConfigurations = new ObservableCollection<DataDictionary>();
            Context.ResourceProvider.GetString("GramPerCm3Unit");
            // This set holds the test condition and the no-flow, flowing and empty-pipe limits.
            // PERCENTAGE is passed as the unit resource key for the three limits.
            SetReportDatasource("meter_verif_test_cond_in", "TestCondition", "",
                ref _DensityConfigurations);
            SetReportDatasource("meter_verif_no_flow_lim", "NoFlowLimit_label", "PERCENTAGE",
                ref _DensityConfigurations
            );
            SetReportDatasource("meter_verif_flowing_lim", "FlowingLimit_label", "PERCENTAGE",
                ref _DensityConfigurations
            );
            SetReportDatasource("meter_verif_ep_lim", "EmptyPipeLimit_label", "PERCENTAGE",
                ref _DensityConfigurations
            );

            // The set is created again here and holds the coil and electrode resistance baselines,
            // the measured values and the test results.
            _TestDefinition = new ObservableCollection<DataDictionary>();

            SetReportDatasource("coil_resist_fingerprint", "CoilResistanceBaseline", "", ref _TestDefinition);
            SetReportDatasource("coil_resist_value", "MeasuredCoilResistance_label", "",
                ref _TestDefinition);
            SetReportDatasource("coil_resist_result", "CoilCircuitTest_label", "",
                ref _TestDefinition);
            SetReportDatasource("elect_resist_fingerprint", "ElectrodeResistanceBaseline", "",
                ref _TestDefinition);
            SetReportDatasource("elect_resist_value", "MeasuredElectrodeResistance_label",
                "", ref _TestDefinition);
            SetReportDatasource("elect_resist_result", "ElectrodeTestResult", "",
                ref _TestDefinition);

            // Coil inductance baseline, measured value, deviation and calibration result, in that
            // order.
            _SensorConditions = new ObservableCollection<DataDictionary>();

            SetReportDatasource("coil_induct_fingerprint", "CoilInductanceBaseline", "", ref _SensorConditions);
            SetReportDatasource("coil_induct_value", "MeasCoilInductance", "", ref _SensorConditions);
            SetReportDatasource("coil_induct_deviation", "SensorDeviation_label", "", ref _SensorConditions);
            SetReportDatasource("coil_induct_result", "SensorCalibrationTestResult", "", ref _SensorConditions);

            // Simulated and actual velocity use feet_second as the unit key, followed by their
            // deviation and the result.
            _TestConditions = new ObservableCollection<DataDictionary>();

            SetReportDatasource("int_sim_ref_value", "SimulatedVelocity_label", "feet_second", ref _TestConditions);
            SetReportDatasource("int_sim_value", "ActualVelocity_label", "feet_second", ref _TestConditions);
            SetReportDatasource("int_flow_sim_dev_value", "int_flow_sim_dev_value_label", "", ref _TestConditions);
            SetReportDatasource("int_sim_result", "CalibrationTestResult", "", ref _TestConditions);

            _MVTestResults = new ObservableCollection<DataDictionary>();

            // A single overall result row, localized through the result-code mapping in GetData.
            SetReportDatasource("meter_verif_result", "Result", "", ref _MVTestResults);

            RptViewer.LocalReport.EnableExternalImages = true;
            RptViewer.LocalReport.ReportEmbeddedResource = "ProLink.Controls.RFMVReport.rdlc";
            RptViewer.LocalReport.ReportPath = @"MeterVerification\RFMVReport.rdlc";
            RptViewer.ZoomMode = ZoomMode.PageWidth;
            RptViewer.ShowFindControls = false;

            // These names must match the dataset names in the report definition, including the
            // spelling DeviceIndentification. SensorModel is fed from the sensor identification
            // set.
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
            // set parameters data value

            var theReportDate = Convert.ToDateTime(_dbContext.Report?.DateTime);
            // If Report was null, the conversion above gives DateTime.MinValue, and that is the
            // date printed.
            var mVReportDate = theReportDate.ToLongDateString(); // report date will be displayed in local date format
            var mVReportTime = theReportDate.ToLongTimeString(); // report time will be displayed in local time format

            // Only the Ma04 Modbus low-power type gets the smart-verification heading. The results
            // title further down uses the same test.
            RptViewer.LocalReport.SetParameters(new ReportParameter("MainHeader", Context.Device.Identity.DeviceTypeCode == (int) DeviceTypeCode.Ma04ModbusLowPowerTransmitter? Context.ResourceProvider.GetString("SmartMeterVerification_label"): Context.ResourceProvider.GetString("MeterVerification")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("MvReportDate", mVReportDate));
            RptViewer.LocalReport.SetParameters(new ReportParameter("MvReportTime", mVReportTime));
            RptViewer.LocalReport.SetParameters(new ReportParameter("Header2", Context.ResourceProvider.GetString("MagneticFlowMeter")));
            // The parameter is the text false for the zh-CHS language setting and true for any
            // other setting.
            var calibrifont = ProLinkSettings.Language == "zh-CHS" ? "false" : "true";
            RptViewer.LocalReport.SetParameters(new ReportParameter("CalibriFont", calibrifont));
            // Several section titles map to resources with different names. For example,
            // FlowConfiguration shows TransmitterConfiguration and DensityConfiguration shows
            // TestConditionVerificationLimit.
            RptViewer.LocalReport.SetParameters(new ReportParameter("TransmitterIdentification",
                Context.ResourceProvider.GetString("TransmitterIdentification")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("SensorIdentification",
                Context.ResourceProvider.GetString("SensorIdentification")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("FlowConfiguration",
                Context.ResourceProvider.GetString("TransmitterConfiguration")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("DensityConfiguration",
                Context.ResourceProvider.GetString("TestConditionVerificationLimit")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("TestDefinition",
                Context.ResourceProvider.GetString("SensorVerificationHealthResult")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("SensorOperatingConditions",
                Context.ResourceProvider.GetString("SensorCalVerificationResult")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("TestCondition",
                Context.ResourceProvider.GetString("TransmitterCalibrationVerificationResult")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("MeterVerificationTestResults",
                Context.Device.Identity.DeviceTypeCode == (int) DeviceTypeCode.Ma04ModbusLowPowerTransmitter?Context.ResourceProvider.GetString("SmartMeterVerificationTestResults"):
                Context.ResourceProvider.GetString("MeterVerificationTestResults")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("CustomerSignature",
                Context.ResourceProvider.GetString("CustomerSignature")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("WitnessSignature",
                Context.ResourceProvider.GetString("WitnessSignature")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("TestedBySignature",
                Context.ResourceProvider.GetString("TestedBySignature")));
            //notes
            var sbNoteText = GetNoteText();
            // The note block is passed as one multi-line string.
            RptViewer.LocalReport.SetParameters(new ReportParameter("MVUserNote", sbNoteText));
        }

        /// <summary>
        /// this method is called to Load the RFMCReport chart
        /// </summary>
        public void LoadGraph()
        {
            var path = ProLinkPath.ApplicationPath; // get save path for image
            // The image must already exist as RFMVReportChart.png in the application folder. This
            // method only points the report at it and does not create it.
            var uriPath = "file://" + ProLinkPath.ApplicationPath + "\\RFMVReportChart.png"; // set the file path for saved image
            // Setting a parameter needs the report definition that CreateReport selects, so this
            // must run after CreateReport.
            RptViewer.LocalReport.SetParameters(new ReportParameter("ImgPath", uriPath));
            // Rendering happens only here. CreateReport sets data and parameters but does not
            // refresh the viewer.
            RptViewer.RefreshReport();
        }

        /// <summary>
        /// this method is called to set data source with appropriate lable and unit
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="label"></param>
        /// <param name="staticUnit"></param>
        /// <param name="collection"></param>
        internal void SetReportDatasource(string itemName, string label, string staticUnit, ref ObservableCollection<DataDictionary> collection)
        {
            
            // Any exception while resolving or formatting an item is logged and that item is
            // skipped, so one bad item does not stop the rest of CreateReport.
            try
            {
               var data = GetData(itemName);
               var unit = staticUnit;
               var dataValue = "";
               var dataLabel = label;
                // Unit order: the staticUnit argument first, replaced by a FixedUnitDataItem that
                // the item's Unit property names. Only if the unit is still empty is a stored unit
                // code from the item's unit definition used.
                var item = Context.Device.NDDADeviceConfiguration.GetDataItemTag(itemName);
                var unitItem = Context.Device.NDDADeviceConfiguration.GetUnitDefinitionForItem(itemName);
               
                // Items the device configuration does not define produce no row and leave
                // ReportData untouched.
                if (item == null)
                {
                    return;
                }

                // The Unit element holds the name of another data item, which is looked up below.
                var unitDef = item.GetElement("Unit") as PropertyDefinition;

                if (unitDef != null && unitDef.Value != null)
                {
                    var unitItem1 = Context.Device.GetDataItemDefinition(unitDef.Value);
                    // Only a fixed unit with a value overrides the staticUnit argument. Other unit
                    // item types leave it as it was.
                    if (unitItem1.TypeOf == "FixedUnitDataItem" && unitItem1.Value != null)
                    {
                        unit = Context.ResourceProvider.GetString(unitItem1.Value);

                    }
                    
                }
                // Special Unit
                if (unitItem != null)
                {
                    // The stored unit code is looked up by the unit item's name in the same report
                    // run.
                    var mvData = _dbContext.GetMVData(_dbContext.Report, unitItem.Name);
                    if (mvData != null && String.IsNullOrEmpty(unit))
                    {
                        // Code 253 goes to GetSpecialUnitText instead of the configuration's unit
                        // table.
                        if (mvData.Value.ToString() == "253")
                        {
                            unit = GetSpecialUnitText("SpecialFlowUnit");
                        }
                        else
                        {
                        // Convert.ToInt32 throws on non-numeric stored text. The outer handler
                        // catches that, and the item is then skipped.
                        unit = Context.Device.NDDADeviceConfiguration.GetUnitText(
                               itemName, Convert.ToInt32(mvData.Value));
                        }
                    }
                }
                

                // An empty or whitespace value adds no row and sets no ReportData field.
                if (string.IsNullOrWhiteSpace(data))
                {
                    // For the RF low-power type, a missing Modbus line size retries once with
                    // flow_tube_size. The retry always goes into the flow configuration set,
                    // whatever collection was passed in.
                    if (itemName == "flow_tube_size_Modbus" && Context.Device.Identity.DeviceTypeCode == (int) DeviceTypeCode.Ma04RfLowPowerTransmitter)
                    {
                        SetReportDatasource("flow_tube_size", "LineSize_label", "Inches",
                            ref _FlowConfigurations);
                    }
                    return;
                }

                dataValue = data;

                // An empty label falls back to the item's own label, then to the raw item name.
                // The result also serves as the resource key below.
                if (string.IsNullOrEmpty(dataLabel))
                {
                    dataLabel = item != null && !String.IsNullOrEmpty(item.Label) ? item.Label : itemName;
                }
                
                // The row value is the formatted data, a space, then the localized unit. For
                // example, 2.000 with unit key Inches becomes 2.000 followed by the localized
                // Inches text.
                collection.Add(new DataDictionary {DataKey = Context.ResourceProvider.GetString(dataLabel), DataValue = dataValue +" "+ Context.ResourceProvider.GetString(unit) });

                // set reportdata source name and unit
                
                var p = _ReportDatas.GetType().GetProperty(dataLabel + "Key");
                // Properties are matched by name. For example, label Damping_label fills
                // Damping_labelKey and Damping_labelValue only when both exist on ReportData;
                // otherwise only the dataset row is added.
                var value = _ReportDatas.GetType().GetProperty(dataLabel + "Value");
                if (value != null && p != null)
                {
                    p.SetValue(_ReportDatas, ResourceProvider.GetString(dataLabel), null);
                    value.SetValue(_ReportDatas, dataValue + " " + ResourceProvider.GetString(unit), null);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller receives no signal that the
                // row was skipped.
                log.Error("Exception Captured", ex);
            }
            
            
        }

        /// <summary>
        /// Returns the stored value of the named item in the current report as unit text. When the
        /// report has no such item, it returns the localized special string.
        /// </summary>
        public string GetSpecialUnitText(string SpecialUnit)
        {
            var specialFlowUnit = Context.ResourceProvider.GetString("special");
            var meterVerifSpecialFlowUnit = _dbContext.GetMVData(_dbContext.Report, SpecialUnit);
            if (meterVerifSpecialFlowUnit != null)
            {
                specialFlowUnit = meterVerifSpecialFlowUnit.Value.ToString();
                
            }
            return specialFlowUnit;
        }

        /// <summary>
        /// this method is called to fetch note text
        /// </summary>
        /// <returns></returns>
        private string GetNoteText()
        {
            // Three numbered notes, each a localized title and paragraph separated by blank lines.
            // The NOTES heading itself is not localized.
            var sbNoteText = new StringBuilder();

            sbNoteText.AppendLine("NOTES");
            sbNoteText.AppendLine("");
            sbNoteText.AppendLine("1." + Context.ResourceProvider.GetString("Notes1Title"));
            sbNoteText.AppendLine("");
            sbNoteText.AppendLine(Context.ResourceProvider.GetString("RFNotePara1") + "\n");
            sbNoteText.AppendLine("");
            sbNoteText.AppendLine("2." + Context.ResourceProvider.GetString("Notes2Title"));
            sbNoteText.AppendLine("");
            sbNoteText.AppendLine(Context.ResourceProvider.GetString("RFNotePara2") + "\n");
            sbNoteText.AppendLine("");
            sbNoteText.AppendLine("3." + Context.ResourceProvider.GetString("Notes3Title"));
            sbNoteText.AppendLine("");
            sbNoteText.AppendLine(Context.ResourceProvider.GetString("RFNotePara3") + "\n");
            // Each paragraph ends in an extra newline before AppendLine adds its own, which leaves
            // a double break after it.
            return sbNoteText.ToString();
        }

       /// <summary>
       /// this method is called to fetch data from database on basis of itemname and format it according to the unit attached.
       /// </summary>
       /// <param name="ItemName"></param>
       /// <returns></returns>
        internal string GetData(string ItemName)
        {
            // Returns an empty string when the report has no stored value for the item, which
            // SetReportDatasource treats as skip this row.
            var item = _dbContext.GetMVData(_dbContext.Report, ItemName);
            if (item != null)
            {
                // A missing definition skips both branches below and falls back to the raw stored
                // value.
                var dataItemDef = Context.Device.GetDataItemDefinition(ItemName);
                
                // Enumerated items show the localized label of the matching enumeration entry.
                // They bypass the formatter and the code overrides below.
                if (dataItemDef != null && dataItemDef.TypeOf == "EnumDataItem")
                {
                    var enumDef = dataItemDef.GetElement("Enum") as PropertyDefinition;
                        // An enum item without an Enum element falls through to the formatter
                        // path.
                        if (enumDef != null)
                        {
                            var enumItem = Context.Device.NDDADeviceConfiguration.GetEnumeration(enumDef.Value).GetItemMatchingValue(item.Value);
                            return Context.Device.ResourceProvider.GetString(enumItem.Label);
                        }
                }


                if (dataItemDef != null)
                {
                    // The stored value is converted to the item's declared data type before the
                    // item's configured formatter renders it.
                    LanguageNeutralConvertor.ConvertValueToNativeType(dataItemDef.DataType, item.Value, out var value);
                    var format = dataItemDef.Formatter;
                    string strValue = Context.Device.GetFormatter(format).Format(value, "");
                    // check for various labels. Labels are from enum and wont get translated. 
                    strValue = m_meter_verification_test_condition_conditionalString(ItemName, strValue, item.Value);
                    // The two overrides check disjoint item names, so at most one of them changes
                    // the text. Any other item comes back unchanged.
                    strValue = m_meter_verification_sensor_status_conditionalString(ItemName, strValue, item.Value);
                    return strValue;
                }
                // With no definition, the stored value is returned as text without formatting.
                return Convert.ToString(item.Value, Info);
            }
       
            return string.Empty;
        }

        #endregion

        #region conditional value localized

        /// <summary>
        /// Replaces the formatted text with a localized condition label for the test-condition item
        /// only.
        /// </summary>
        private string m_meter_verification_test_condition_conditionalString(string ItemName, string strValue, string data)
        {
            // Codes 1, 2 and 3 become the no-flow full-pipe, flowing full-pipe and empty-pipe
            // labels. Any other code keeps the formatted text.
            if (ItemName == "meter_verif_test_cond_in")
            {
                switch (data)
                {
                    case "1":
                        strValue = Context.ResourceProvider.GetString("NoFlowFullPipe_label");
                        break;
                    case "2":
                        strValue = Context.ResourceProvider.GetString("FlowFullPipe_label");
                        break;
                    case "3":
                        strValue = Context.ResourceProvider.GetString("emptypipe_label");
                        break;
                }
            }
            return strValue;
        }

        /// <summary>
        /// Replaces the formatted text with a localized result label for the five test-result
        /// items.
        /// </summary>
        private string m_meter_verification_sensor_status_conditionalString(string ItemName, string strValue, string data)
        {
            if (ItemName == "coil_resist_result" || ItemName == "elect_resist_result" ||
                ItemName == "coil_induct_result" || ItemName == "int_sim_result" || ItemName == "meter_verif_result")
            {
                // Codes 0 to 3 become Not Run, Pass, Fail and Not Licensed. For example,
                // meter_verif_result stored as 2 shows the Fail label. Other codes keep the
                // formatted text.
                switch (data)
                {
                    case "0":
                        strValue = Context.ResourceProvider.GetString("NotRun_label");
                        break;
                    case "1":
                        strValue = Context.ResourceProvider.GetString("Pass_label");
                        break;
                    case "2":
                        strValue = Context.ResourceProvider.GetString("Fail_label");
                        break;
                    case "3":
                        strValue = Context.ResourceProvider.GetString("NotLicensed_label");
                        break;
                }
            }
            return strValue;
        }

        #endregion
    }
}
