/*
 * Builds an RDLC local report of a device's zero verification results, shows it in the window, and
 * can save it as a PDF file. The constructor stores the device, and the window's Loaded event runs
 * LoadReportViewer, which fills report parameters and named data sources from localized resource
 * strings, device identity and feature flags, and the static ZeroVerifcationResults values, then
 * refreshes the viewer. SaveReport rebuilds the report itself, makes sure the output folder exists
 * and calls Export, which renders the report and writes the file; Export also stores the PDF path
 * on the device, and the hyperlink handler later reads it to open Explorer. The rendering-complete
 * handler hides every export format except PDF, and Dispose detaches the Loaded handler and
 * empties the row collections.
 */
using Microsoft.Reporting.WinForms;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using ProLink.DeviceUI;
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ZeroVerificationReportViewer.xaml
    /// </summary>
    public partial class ZeroVerificationReportViewer : Window, IDisposable
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Source of resource strings, feature flags and identity, and the place where Export
        /// records the saved path. Dispose sets it to null, so LoadReportViewer, Export and the
        /// hyperlink handler must not run after Dispose.
        /// </summary>
        private ClientNDDADevice _Device;
        /// <summary>
        /// Timestamp printed in the report and used in the PDF file name. LoadReportViewer
        /// overwrites it, so the file name matches the printed date whenever the report has been
        /// built first, as SaveReport does.
        /// </summary>
        private DateTime _Datetime = DateTime.Now;
        /// <summary>
        /// Each collection holds the key/value rows for one named report dataset. All of them are
        /// recreated on every LoadReportViewer call and only emptied in Dispose.
        /// </summary>
        private ObservableCollection<DataDictionary> _AsFoundData;
        private ObservableCollection<DataDictionary> _SamplesData;
        private ObservableCollection<DataDictionary> _DeviceIdentification;
        private ObservableCollection<DataDictionary> _SensorIdentification;
        private ObservableCollection<DataDictionary> _SensorConditions;
        private ObservableCollection<DataDictionary> _DensityConfigurations;
        private ObservableCollection<DataDictionary> _VersionInformations;
        private ObservableCollection<DataDictionary> _FlowConfigurations;

        /// <summary>
        /// The report is not built here but when the window loads, or directly by SaveReport.
        /// </summary>
        public ZeroVerificationReportViewer(ClientNDDADevice device)
        {
            InitializeComponent();
            _Device = device;
            Loaded += ZeroVerificationReportViewer_Loaded;
        }

        private void ZeroVerificationReportViewer_Loaded(object sender, RoutedEventArgs e)
        {
            LoadReportViewer();
        }

        /// <summary>
        /// Every parameter name passed to SetParameters and every data source name must match a
        /// parameter or dataset defined in the rdlc file. Each data source is added even when its
        /// collection is empty, so the report always gets all the datasets it declares.
        /// </summary>
        private void LoadReportViewer()
        {
            // A default DateTime means no run time was recorded; in that case the current time is
            // printed instead.
            if (_Device.ZeroVerificationSettings.ZVRLastRunTime != default(DateTime))
            {
                _Datetime = _Device.ZeroVerificationSettings.ZVRLastRunTime;
            }
            else
            {
                _Datetime = DateTime.Now;
            }
            // Uses the device's ResourceProvider here, while the report texts below come from
            // _Device.Context.ResourceProvider.
            Title = _Device.ResourceProvider.GetString("ZeroVerifyRptVwr");
            DisplayFilePath();
            RptViewer.PageCountMode = PageCountMode.Estimate;
            // Reset and Clear let this method run more than once on the same window, as happens
            // when it is loaded and then saved, without old data sources piling up under the same
            // names.
            RptViewer.Reset();
            RptViewer.LocalReport.DataSources.Clear();
           
            RptViewer.LocalReport.EnableExternalImages = true;
            RptViewer.ZoomMode = ZoomMode.PageWidth;
            RptViewer.ShowFindControls = false;
            // The path is relative, so the rdlc file is looked up from the process's working
            // directory.
            RptViewer.LocalReport.ReportPath = "ZeroVerification\\ZeroVerificationReport.rdlc";
            // The parameter hides the sample banner, so the value is inverted: a simulated device
            // gives "false" (banner shown) and a real device gives "true" (banner hidden).
            var hideSampleReport = _Device.IsFeatureEnabled("IsSimulation") ? "false" : "true";
            RptViewer.LocalReport.SetParameters(new ReportParameter("ReportHeader", _Device.Context.ResourceProvider.GetString("CoriolisZeroVerification")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("HideSampleReport", hideSampleReport));
            RptViewer.LocalReport.SetParameters(new ReportParameter("SampleReport", _Device.Context.ResourceProvider.GetString("SampleReport")));
            // Date and time are formatted with the current thread culture, so the printed text
            // follows the user's regional settings.
            RptViewer.LocalReport.SetParameters(new ReportParameter("ZVReportDate", _Datetime.ToLongDateString()));
            RptViewer.LocalReport.SetParameters(new ReportParameter("ZVReportTime", _Datetime.ToLongTimeString()));
            // Also inverted: only the language "zh-CHS" yields "false"; every other language
            // yields "true".
            var isMSFont = ProLinkSettings.Language == "zh-CHS" ? "false" : "true";
            RptViewer.LocalReport.SetParameters(new ReportParameter("CalibriFont", isMSFont));
            // When ZV_Status is true, the status and the Fail parameter get the "ZeroCbrRecom"
            // text; otherwise they come from "ZeroPass" and go to the status and the Pass
            // parameter. The parameter not chosen always gets the fixed literal, so both Pass and
            // Fail always have a value.
            if (ZeroVerifcationResults.ZV_Status)
            {
                RptViewer.LocalReport.SetParameters(new ReportParameter("ZVStatus", _Device.Context.ResourceProvider.GetString("ZeroCbrRecom")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFail", _Device.Context.ResourceProvider.GetString("ZeroCbrRecom")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterPass", "somedummyvalue"));
            }
            else
            {
                RptViewer.LocalReport.SetParameters(new ReportParameter("ZVStatus", _Device.Context.ResourceProvider.GetString("ZeroPass")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterPass", _Device.Context.ResourceProvider.GetString("ZeroPass")));
                RptViewer.LocalReport.SetParameters(new ReportParameter("ReportParameterFail", "somedummyvalue"));
            }

            // These parameters only carry the localized section headings.
            RptViewer.LocalReport.SetParameters(new ReportParameter("ZeroVerifyTestRsts", _Device.Context.ResourceProvider.GetString("ZeroVerifyTestRsts")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("RptPrmtrMeterInfo", _Device.Context.ResourceProvider.GetString("MeterInformation")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("TestCondition", _Device.Context.ResourceProvider.GetString("TestConditionReport")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("FlowConfiguration", _Device.Context.ResourceProvider.GetString("FlowConfigurationScreen")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("SensorOperatingConditions", _Device.Context.ResourceProvider.GetString("SensorOperatingConditions")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("DensityConfiguration", _Device.Context.ResourceProvider.GetString("Density_Configuration")));
            RptViewer.LocalReport.SetParameters(new ReportParameter("VersionInfo", _Device.Context.ResourceProvider.GetString("Versioninformation")));

            // Each row pairs a localized label (DataKey) with a result value (DataValue). These
            // first two sections always get their rows, even when the result values are empty.
            _AsFoundData = new ObservableCollection<DataDictionary>();
            _AsFoundData.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("AsFoundZero"), DataValue = ZeroVerifcationResults.As_Found_Zero });
            _AsFoundData.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("AsLeftZero"), DataValue = ZeroVerifcationResults.As_Left_Zero });
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("AsFoundData", _AsFoundData));

            _SamplesData = new ObservableCollection<DataDictionary>();
            _SamplesData.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("NoOfSamples"), DataValue = ZeroVerifcationResults.No_Of_Samples });
            _SamplesData.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("Uncertainity"), DataValue = ZeroVerifcationResults.Uncertainity });
            _SamplesData.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("StDeviation"), DataValue = ZeroVerifcationResults.StDeviation });
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("SamplesData", _SamplesData));

            // Tag and model are always listed; the transmitter serial number is listed only when
            // it is non-empty.
            _DeviceIdentification = new ObservableCollection<DataDictionary>();
            _DeviceIdentification.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("TransmitterTag"), DataValue = _Device.Identity.DeviceTag });
            _DeviceIdentification.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("TransModel"), DataValue = _Device.Identity.DeviceName });

            if (!string.IsNullOrEmpty(ZeroVerifcationResults.TransmitterSerialNo))
            {
                _DeviceIdentification.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("TranSerialNum"), DataValue = ZeroVerifcationResults.TransmitterSerialNo });
            }

            // The CP serial number is added only when the "Is8XX" feature is off and the value is
            // non-empty.
            if (!_Device.IsFeatureEnabled("Is8XX") && !string.IsNullOrEmpty(ZeroVerifcationResults.CPSerialNo))
            {
                _DeviceIdentification.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("CPSerialNumber"), DataValue = ZeroVerifcationResults.CPSerialNo });
            }
            // The dataset name is spelled as the rdlc file expects it; changing it here alone
            // would leave that dataset without data.
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("DeviceIndentification", _DeviceIdentification));

            _SensorIdentification = new ObservableCollection<DataDictionary>();
            // The sensor model row appears only when a model value exists. In simulation it then
            // shows the localized simulation text instead of the stored model.
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.SensorModel))
            {
                if (_Device.IsFeatureEnabled("IsSimulation"))
                {
                    _SensorIdentification.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("SensorModel"), DataValue = _Device.Context.ResourceProvider.GetString("Simulation_Connection") });
                }
                else
                {
                    _SensorIdentification.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("SensorModel"), DataValue = ZeroVerifcationResults.SensorModel });
                }
            }

            if (!string.IsNullOrEmpty(ZeroVerifcationResults.SensorSerialNo))
            {
                _SensorIdentification.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("SensorSerialNum"), DataValue = ZeroVerifcationResults.SensorSerialNo });
            }

            // The CP unique ID row is left out for device type codes 24 and 40, and also when the
            // value is empty.
            if (_Device.Identity.DeviceTypeCode != 24 && _Device.Identity.DeviceTypeCode != 40 && !string.IsNullOrEmpty(ZeroVerifcationResults.CpUniqueId))
            {
                _SensorIdentification.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("CPUniqueID"), DataValue = ZeroVerifcationResults.CpUniqueId });
            }
            
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("SensorModel", _SensorIdentification));
            // Each flow configuration row is added only when its value is non-empty, so this
            // section can end up with no rows.
            _FlowConfigurations = new ObservableCollection<DataDictionary>();
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.UpdateRate))
            {
                _FlowConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("UpdateRate"), DataValue = ZeroVerifcationResults.UpdateRate });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.FlowDamping))
            {
                _FlowConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("FlowRateInternalDamping"), DataValue = ZeroVerifcationResults.FlowDamping });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.MassFlowCutoff))
            {
                _FlowConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("MassFlowCutoffForDigitalOutputs"), DataValue = ZeroVerifcationResults.MassFlowCutoff });
            }

            if (!string.IsNullOrEmpty(ZeroVerifcationResults.FlowCalFactor))
            {
                _FlowConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("FlowCalibrationFactor"), DataValue = ZeroVerifcationResults.FlowCalFactor });
            }

            if (!string.IsNullOrEmpty(ZeroVerifcationResults.MassFactor))
            {
                _FlowConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("MassFactor"), DataValue = ZeroVerifcationResults.MassFactor });
            }

            if (!string.IsNullOrEmpty(ZeroVerifcationResults.DensityMeterFactor))
            {
                _FlowConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("DensityFactor"), DataValue = ZeroVerifcationResults.DensityMeterFactor });
            }

            if (!string.IsNullOrEmpty(ZeroVerifcationResults.VolumeFactor))
            {
                _FlowConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("VolumeFactor"), DataValue = ZeroVerifcationResults.VolumeFactor });
            }

            // The factory zero row is skipped for device type code 40 even when a value exists.
            if (_Device.Identity.DeviceTypeCode != 40 && !string.IsNullOrEmpty(ZeroVerifcationResults.FactoryZero))
            {
                _FlowConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("FactoryZero"), DataValue = ZeroVerifcationResults.FactoryZero });
            }

            if (!string.IsNullOrEmpty(ZeroVerifcationResults.DTDC))
            {
                _FlowConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("DensityTemperatureCoefficient"), DataValue = ZeroVerifcationResults.DTDC });
            }

            // This row is shown only for Modbus or simulated connections, and only when FT is
            // non-empty.
            if (_Device.IsFeatureEnabled("IsModbus") || _Device.IsFeatureEnabled("IsSimulation"))
            {
                if (!string.IsNullOrEmpty(ZeroVerifcationResults.FT))
                {
                    _FlowConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("AltusCompatibleFlowTempCoeff"), DataValue = ZeroVerifcationResults.FT });
                }
            }
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("FlowConfig", _FlowConfigurations));

            // The sensor operating conditions follow the same rule: each row is added only when
            // its value is non-empty.
            _SensorConditions = new ObservableCollection<DataDictionary>();
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.Density))
            {
                _SensorConditions.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("Density"), DataValue = ZeroVerifcationResults.Density });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.Temperature))
            {
                _SensorConditions.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("Temperature"), DataValue = ZeroVerifcationResults.Temperature });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.ExternalPressure))
            {
                _SensorConditions.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("External_PressureInput"), DataValue = ZeroVerifcationResults.ExternalPressure });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.DriveGain))
            {
                _SensorConditions.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("DriveGain"), DataValue = ZeroVerifcationResults.DriveGain });
            }
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("SensorCondition", _SensorConditions));

            // The density configuration rows are likewise each added only when non-empty.
            _DensityConfigurations = new ObservableCollection<DataDictionary>();
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.DensityDamping))
            {
                _DensityConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("DensityDamping"), DataValue = ZeroVerifcationResults.DensityDamping });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.K1))
            {
                _DensityConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("K1"), DataValue = ZeroVerifcationResults.K1 });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.K2))
            {
                _DensityConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("K2"), DataValue = ZeroVerifcationResults.K2 });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.D1))
            {
                _DensityConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("D1"), DataValue = ZeroVerifcationResults.D1 });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.D2))
            {
                _DensityConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("D2"), DataValue = ZeroVerifcationResults.D2 });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.FD))
            {
                _DensityConfigurations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("DensityFDCalibration"), DataValue = ZeroVerifcationResults.FD });
            }
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("DensityConfig", _DensityConfigurations));

            // The transmitter revision is optional, but the ProLink and report revision rows below
            // are always added, even when their values are empty.
            _VersionInformations = new ObservableCollection<DataDictionary>();
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.TransmitterRevision))
            {
                _VersionInformations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("TransmitterRevision"), DataValue = ZeroVerifcationResults.TransmitterRevision });
            }

            // CGM 50 and meter 40 device does not have a CP Type so we need to hide its version from the Zero Verification report.
            if (_Device.Identity.DeviceTypeCode != 50 && _Device.Identity.DeviceTypeCode != 40 && !string.IsNullOrEmpty(ZeroVerifcationResults.CPRevision))
            {
                _VersionInformations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("CoreProcessorRev"), DataValue = ZeroVerifcationResults.CPRevision });
            }

            _VersionInformations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("ProlinkRevision"), DataValue = ZeroVerifcationResults.ProLinkRevision });
            _VersionInformations.Add(new DataDictionary() { DataKey = _Device.Context.ResourceProvider.GetString("ReportRevision"), DataValue = ZeroVerifcationResults.ReportRevision });
            RptViewer.LocalReport.DataSources.Add(new ReportDataSource("VersionInformation", _VersionInformations));
            // A colon is appended to each label, so the report shows, for example, "Comments:"
            // ahead of the space left for writing.
            RptViewer.LocalReport.SetParameters(new ReportParameter("Comment", _Device.Context.ResourceProvider.GetString("Comments") + ":"));
            RptViewer.LocalReport.SetParameters(new ReportParameter("Signature", _Device.Context.ResourceProvider.GetString("Signature") + ":"));
            RptViewer.LocalReport.SetParameters(new ReportParameter("Company", _Device.Context.ResourceProvider.GetString("Company") + ":"));

            // Renders the report with the parameters and data sources set above; until this call
            // the viewer does not show them.
            RptViewer.RefreshReport();
        }

        /// <summary>
        /// Returns the folder with a trailing backslash, which matters because Export appends the
        /// file name with no separator, giving "&lt;application
        /// path&gt;\ZeroVerification\ZVR_...pdf". CreateDirectory failures (for example, missing
        /// permission) propagate to SaveReport's catch.
        /// </summary>
        private string GetOrCreateFolderPath()
        {
            string path = ProLinkPath.ApplicationPath + "\\ZeroVerification\\";
            // Create folder if it doesn't exist
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// Shows the folder path (without a trailing backslash) under a message built from two
        /// resource strings joined by a space, then a newline and the path. Trim only removes
        /// whitespace at the ends of the whole message.
        /// </summary>
        private void DisplayFilePath()
        {
            string path = ProLinkPath.ApplicationPath + "\\ZeroVerification";
            if (!string.IsNullOrEmpty(path))
            {
                string strMsg;
                strMsg = _Device.ResourceProvider.GetString("ZVReportAutoSaveMessage") + " " + _Device.ResourceProvider.GetString("ZVReportFilePath") + "\n" + path;
                NoteInfo.Text = strMsg.Trim();
                txtFilePath.Text = _Device.ResourceProvider.GetString("ClickZVFilePath");
            }
        }

        /// <summary>
        /// Removes each of the nine characters &lt; &gt; : " / \ | ? * from the name; Regex.Escape
        /// makes them literal inside the character class. For example, the tag "FT:101/A" becomes
        /// "FT101A". Other characters, including spaces, are kept.
        /// </summary>
        private string RemoveInvalidFileNameChars(string fileName)
        {
            Regex regex = new Regex(string.Format("[{0}]", Regex.Escape(@"<>:""/\|?*")));
            return regex.Replace(fileName, String.Empty);
        }

        /// <summary>
        /// Renders the report in the given format and writes it under folderPath. For "Excel" the
        /// fixed name "\ZeroVerificationReport.csv" is appended. Any other format gets the
        /// timestamped ZVR name and updates ZVRootFilePath. The last step restores the thread
        /// culture passed in by the caller.
        /// </summary>
        private void Export(string format, string folderPath, System.Globalization.CultureInfo cultureinfo)
        {
            bool deviceType = _Device.IsFeatureEnabled("IsSimulation");
            Warning[] warnings;
            string[] streamids;
            string mimeType, encoding, extension;
            byte[] bytes;

            if (format == "Excel")
            {
                folderPath = folderPath + "\\ZeroVerificationReport.csv";
            }
            else
            {
                string strTimeFormat = "HHmm";

                //Get the Current Culture and Read the Date and Time Formats from it
                System.Globalization.DateTimeFormatInfo dateInfo = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;

                // Trim runs before character removal, so tag whitespace at the ends is dropped but
                // inner spaces stay in the file name.
                string strDevTag = _Device.Identity.DeviceTag.Trim();
                string stringFromConverter = RemoveInvalidFileNameChars(strDevTag); // apply devicetag naming convention here

                // If the culture's long time pattern contains "HH:mm" or "H:mm", a 24-hour "HHmm"
                // is used; otherwise "hhmm". With "HH:mm:ss", 14:05 gives "1405"; with "h:mm:ss
                // tt" the check is case-sensitive and fails, so 14:05 gives "0205".
                strTimeFormat = dateInfo.LongTimePattern.ToString().Contains("HH:mm") || dateInfo.LongTimePattern.ToString().Contains("H:mm") ? "HHmm" : "hhmm";

                if (deviceType)
                {
                    // With tag "FT:101" and time 14:05 under a 24-hour culture, the name is
                    // "ZVR_FT101_<yyyyMMdd>_1405_Simulation.pdf"; the real-device branch below
                    // just drops "_Simulation".
                    folderPath = folderPath + "ZVR_" + Convert.ToString(stringFromConverter) + "_" + _Datetime.ToString("yyyyMMdd") + "_" + _Datetime.ToString(strTimeFormat) + "_Simulation.pdf";
                }
                else
                {
                    folderPath = folderPath + "ZVR_" + Convert.ToString(stringFromConverter) + "_" + _Datetime.ToString("yyyyMMdd") + "_" + _Datetime.ToString(strTimeFormat) + ".pdf";
                }

                // Stores the full file path on the device so the hyperlink handler can select this
                // file in Explorer.
                _Device.ZVRootFilePath = folderPath;
            }

            // No device info is passed, so the renderer uses its defaults; only the returned bytes
            // are used, and the other outputs are ignored.
            bytes = RptViewer.LocalReport.Render(format, null, out mimeType, out encoding, out extension, out streamids, out warnings);

            if (!string.IsNullOrEmpty(folderPath))
            {
                // FileMode.Create replaces any existing file, so two saves for the same tag within
                // the same minute write to the same name and the later one wins.
                using (FileStream fs = new FileStream(folderPath, FileMode.Create))
                {
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Dispose();
                    fs.Close();
                }
            }
            // Restored only on success; when rendering or writing throws, SaveReport's catch
            // restores the culture instead.
            Thread.CurrentThread.CurrentCulture = cultureinfo;
        }

        /// <summary>
        /// Rebuilds the report before exporting, so saving does not depend on the window ever
        /// having loaded. Folder, render and write errors are logged and not rethrown, and the
        /// window is closed in every case.
        /// </summary>
        public void SaveReport()
        {
            LoadReportViewer();
            // Captured before export so the original thread culture can be put back on both the
            // success and the failure paths.
            System.Globalization.CultureInfo currentculture = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                string path = GetOrCreateFolderPath();
                Export("PDF", path, currentculture);
            }
            catch (Exception ex)
            {
                log.Error("ZeroVerificationReportViewer :: Failed to save KDV Report in Installation Path", ex);
                Thread.CurrentThread.CurrentCulture = currentculture;
            }
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Detaches the Loaded handler, drops the device reference, and clears and nulls every row
        /// collection; it does not close the window.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                Loaded -= ZeroVerificationReportViewer_Loaded;
                _Device = null;
                if (_AsFoundData != null)
                {
                    _AsFoundData.Clear();
                    _AsFoundData = null;
                }
                if (_SamplesData != null)
                {
                    _SamplesData.Clear();
                    _SamplesData = null;
                }
                if (_DeviceIdentification != null)
                {
                    _DeviceIdentification.Clear();
                    _DeviceIdentification = null;
                }
                if (_SensorIdentification != null)
                {
                    _SensorIdentification.Clear();
                    _SensorIdentification = null;
                }
                if (_SensorConditions != null)
                {
                    _SensorConditions.Clear();
                    _SensorConditions = null;
                }
                if (_DensityConfigurations != null)
                {
                    _DensityConfigurations.Clear();
                    _DensityConfigurations = null;
                }
                if (_VersionInformations != null)
                {
                    _VersionInformations.Clear();
                    _VersionInformations = null;
                }
                if (_FlowConfigurations != null)
                {
                    _FlowConfigurations.Clear();
                    _FlowConfigurations = null;
                }
            }
        }

        /// <summary>
        /// Uses reflection to set the private field "m_isVisible" to false on every rendering
        /// extension except "PDF", which removes those formats from the viewer's export list. This
        /// depends on that field name: if GetField finds nothing, it returns null and SetValue
        /// throws.
        /// </summary>
        public void DisableUnwantedExportFormat()
        {
            foreach (RenderingExtension ext in RptViewer.LocalReport.ListRenderingExtensions())
            {
                if (ext.Name != "PDF")
                {
                    ext.GetType().GetField("m_isVisible", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ext, false);
                }
            }
        }

        /// <summary>
        /// Reapplies the export filter each time a rendering completes, so the list stays limited
        /// to PDF after every refresh.
        /// </summary>
        private void reportViewer_RenderingComplete(object sender, RenderingCompleteEventArgs e)
        {
            DisableUnwantedExportFormat();
        }

        /// <summary>
        /// Opens Explorer with "/select," so the folder opens with the saved file highlighted; the
        /// quotes keep paths that contain spaces intact. The path is the last one Export stored for
        /// a PDF save. Failures are logged with their message only and not rethrown.
        /// </summary>
        private void hyperlinkFilePath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string filePath = string.Format("/select,\"{0}\"", this._Device.ZVRootFilePath);
                // The using block only releases the Process handle; it does not wait for or close
                // Explorer.
                using (Process prc = Process.Start("explorer.exe", filePath))
                {
                    log.Debug("ZVReportPage :: hyperlinkFilePath_Click : Process executed and disposed");
                }
            }
            catch (Exception ex)
            {
                log.Error(String.Format("ZVReportPage :: hyperlinkFilePath_Click : Exception occurred : {0}", ex.Message));
            }
        }
    }

}
