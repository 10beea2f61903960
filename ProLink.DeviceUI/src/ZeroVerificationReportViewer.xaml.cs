/*
 * Builds a zero verification report as HTML from the static ZeroVerifcationResults values and the
 * connected device, shows it in a popup web view, and exports it to a PDF file. The constructor
 * runs SetPassFailHeader and SetZeroVerificationReportINfo to fill the header fields and the
 * key/value lists, then GetUpdateDataToHtml reads an asset template, renders each list through a
 * row template and substitutes the placeholders. When the web view reports that it has loaded,
 * OnWebViewLoaded picks the time used in the file name and starts one delayed export, and
 * WebViewOnPDFSaveEvent handles the result and can retry. The _IsPDFGenerated flag is shared by
 * OnWebViewLoaded and SaveReport, so once one of them has set it the other skips its export.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content.Res;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ProLink.Controls;
using ProLink.Controls.Converter;
using ProLink.Core;
using ProLink.Core.Client;
using PLog;
using ProLink.Core.Util;
using ProLink.MessageBox;


namespace ProLink.DeviceUI
{
    public partial class ZeroVerificationReportViewer : ProLinkPopupPage
    {
        /// <summary>
        /// Supplies the resource strings, identity, feature flags and zero verification settings
        /// that every part of the report reads.
        /// </summary>
        private ClientNDDADevice _Device;
        readonly ILog _Log = LogManager.GetLogger(typeof(ZeroVerificationReportViewer));
        /// <summary>
        /// The filled report HTML, kept after the constructor builds it so that SaveReport can hand
        /// the same markup to the platform PDF printer.
        /// </summary>
        private string m_HtmlString;
        /// <summary>
        /// Starts as the construction time and is replaced in OnWebViewLoaded; it is used only for
        /// the PDF file name, not for the date printed in the report.
        /// </summary>
        private DateTime m_Datetime = DateTime.Now;
        /// <summary>
        /// Header text and background colour chosen by SetPassFailHeader; GetUpdateDataToHtml puts
        /// them into #TITLE# and #TITLEBACKGROUND#.
        /// </summary>
        private string _MVStatus;
        private string _TitleBackColor;
        /// <summary>
        /// Each list below becomes the rows of one report section, in list order, through
        /// GetDataKeyValues.
        /// </summary>
        private List<TableInfoClass> _AsFoundData;
        private List<TableInfoClass> _SamplesData;
        private List<TableInfoClass> _DeviceIdentification;
        private List<TableInfoClass> _SensorIdentification;
        private List<TableInfoClass> _FlowConfigInfo;
        private List<TableInfoClass> _SensorOperatingInfo;
        private List<TableInfoClass> _DensityConfigInfo;
        private List<TableInfoClass> _VersionInfo;
        /// <summary>
        /// Set by whichever of OnWebViewLoaded or SaveReport starts an export first; after that the
        /// other one does nothing.
        /// </summary>
        private bool _IsPDFGenerated = false;

        /// <summary>
        /// The report is built and assigned to the web view inside the constructor, so the device
        /// and ZeroVerifcationResults must already hold the results when the popup is created; the
        /// load handler is attached only after that.
        /// </summary>
        public ZeroVerificationReportViewer(ClientNDDADevice device)
        {
            InitializeComponent();
            _Device = device;
            PopupPadding = new Thickness(1, 1);
            Title = "Zero Verification Report Viewer";
            ZeroVerificationReportData();
            webView.WebViewLoaded += OnWebViewLoaded;
        }
        /// <summary>
        /// Reads the page template, renders the eight row lists, and then replaces every
        /// placeholder token with a logo URL, a localized label, the current date and time, the
        /// header fields or the rendered rows. Because path is empty,
        /// "/Report/zeroverificationreport.html" reaches ReadFile, which trims the leading slash to
        /// give the asset path "Report/zeroverificationreport.html".
        /// </summary>
        private string GetUpdateDataToHtml()
        {
            string path = string.Empty;
            string returnString = "";


            returnString = ReadFile(path + "/Report/zeroverificationreport.html");

            // The converter's string result for each image name is prefixed with the Android asset
            // URL, so the logos load from the app's bundled assets whatever base URL the page has.
            ImageConverter imageCon = new ImageConverter();
            string imgLogoMot = imageCon.Convert("Images/NewVelledex.png", null, null, null).ToString();
            string imgLogoGALRAVIO = imageCon.Convert("Images/zenbelio_gray.png", null, null, null).ToString();

            imgLogoMot = "file:///android_asset/" + imgLogoMot;
            imgLogoGALRAVIO = "file:///android_asset/" + imgLogoGALRAVIO;

            // Each call returns the concatenated row markup for one list, or an empty string for
            // an empty list, which removes that section's placeholder without adding rows.
            string asfounddata = GetDataKeyValues(path, _AsFoundData);
            string samplesdata = GetDataKeyValues(path, _SamplesData);
            string deviceidentification = GetDataKeyValues(path, _DeviceIdentification);
            string sensoridentification = GetDataKeyValues(path, _SensorIdentification);

            string flowconfiginfo = GetDataKeyValues(path, _FlowConfigInfo);
            string sensoroperatinginfo = GetDataKeyValues(path, _SensorOperatingInfo);
            string densityconfiginfo = GetDataKeyValues(path, _DensityConfigInfo);
            string versioninfo = GetDataKeyValues(path, _VersionInfo);

            // The date and time printed in the report are taken at the moment the HTML is built,
            // independent of m_Datetime.
            DateTime reportTime = DateTime.Now;

            // The replacements run in sequence over the whole string, so text inserted by an
            // earlier step is also searched by the later ones. String.Replace changes every
            // occurrence of a token, and a null replacement, such as a missing resource string,
            // removes the token.
            returnString = returnString.Replace("#VELLEDEXLOG#", imgLogoMot)
                                        .Replace("#REPORTTITLE#", _Device.ResourceProvider.GetString("CoriolisZeroVerification"))
                                        .Replace("#MMILOG#", imgLogoGALRAVIO)
                                        .Replace("#DATE#", reportTime.ToLongDateString())
                                        .Replace("#TIME#", reportTime.ToLongTimeString())
                                        .Replace("#TITLE#", _MVStatus)
                                        .Replace("#TITLEBACKGROUND#", _TitleBackColor)
                                        .Replace("#ASFOUNDDATA#", asfounddata)
                                        .Replace("#SamplesData#", samplesdata)
                                        .Replace("#DeviceIdentification#", deviceidentification)
                                        .Replace("#SensorIdentification#", sensoridentification)
                                        .Replace("#TestConditionReport#", _Device.ResourceProvider.GetString("TestConditionReport"))
                                        .Replace("#FlowConfiguration#", _Device.ResourceProvider.GetString("FlowConfigurationScreen"))
                                        .Replace("#SensorOperatingConditions#", _Device.ResourceProvider.GetString("SensorOperatingConditions"))
                                        .Replace("#DensityConfiguration#", _Device.ResourceProvider.GetString("Density_Configuration"))
                                        .Replace("#FLOWCONFIGINFO#", flowconfiginfo)
                                        .Replace("#SENSOROPERATINGINFO#", sensoroperatinginfo)
                                        .Replace("#DENSITYINFO#", densityconfiginfo)
                                        .Replace("#VERSIONINFO#", versioninfo)
                                        .Replace("#Versioninformation#", _Device.ResourceProvider.GetString("Versioninformation"))
                                        .Replace("#CustomerSignature#", _Device.ResourceProvider.GetString("Comments"))
                                        .Replace("#SIGNATURE#", _Device.ResourceProvider.GetString("Signature"))
                                        .Replace("#COMPANY#", _Device.ResourceProvider.GetString("Company"));

            return returnString;
        }
        /// <summary>
        /// Opens the file from the Android asset manager rather than the file system; asset paths
        /// are relative, so leading slashes are trimmed. No exception is caught here, so an error
        /// from assets.Open propagates to the caller and stops the report build.
        /// </summary>
        private string ReadFile(string filename)
        {
            string text = string.Empty;
            AssetManager assets = Android.App.Application.Context.Assets;
            using (StreamReader sr = new StreamReader(assets.Open(filename.TrimStart('/'))))
            {
                text = sr.ReadToEnd();
                return text;
            }
        }
        /// <summary>
        /// SetPassFailHeader and SetZeroVerificationReportINfo must run before GetUpdateDataToHtml,
        /// which reads the fields they set. Source is cleared and the custom HtmlString is stored
        /// before the new source is assigned. An empty BaseUrl is enough because the logo URLs are
        /// absolute.
        /// </summary>
        private void ZeroVerificationReportData()
        {
            SetPassFailHeader();
            SetZeroVerificationReportINfo();
            var source = new HtmlWebViewSource();
            m_HtmlString = GetUpdateDataToHtml();
            source.Html = m_HtmlString;
            source.BaseUrl = string.Empty;
            webView.Source = null;
            webView.HtmlString = m_HtmlString;
            webView.Source = source;
        }
        /// <summary>
        /// A true ZV_Status selects the warning background and the string under "ZeroCbrRecom".
        /// False selects the pass background and "ZeroPass". Both colours are read from the
        /// application resource dictionary by key and converted to strings for the HTML.
        /// </summary>
        private void SetPassFailHeader()
        {
            if (ZeroVerifcationResults.ZV_Status)
            {
                _TitleBackColor = Xamarin.Forms.Application.Current.Resources["WarningTitleBackground"].ToString();
                _MVStatus = _Device.ResourceProvider?.GetString("ZeroCbrRecom");
            }
            else
            {
                _TitleBackColor = Xamarin.Forms.Application.Current.Resources["TitleBackgroundReportPass"].ToString();
                _MVStatus = _Device.ResourceProvider.GetString("ZeroPass");
            }
        }

        /// <summary>
        /// Rebuilds all eight row lists from ZeroVerifcationResults and the device identity. The
        /// as-found, samples, tag and model rows, and the last two version rows, are always added
        /// even when their values are empty. Every other row is added only when its value is
        /// non-empty and, for some rows, only when a device family or feature condition holds. The
        /// order of the Add calls is the order of the rows in the report.
        /// </summary>
        private void SetZeroVerificationReportINfo()
        {
            _AsFoundData = new List<TableInfoClass>()
            {
                new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("AsFoundZero"),
                    DataValue = ZeroVerifcationResults.As_Found_Zero
                },
                new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("AsLeftZero"),
                    DataValue = ZeroVerifcationResults.As_Left_Zero
                },

            };

            _SamplesData = new List<TableInfoClass>()
            {
                new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("NoOfSamples"),
                    DataValue = ZeroVerifcationResults.No_Of_Samples
                },
                new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("Uncertainity"),
                    DataValue = ZeroVerifcationResults.Uncertainity
                },
                new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("StDeviation"),
                    DataValue = ZeroVerifcationResults.StDeviation
                },
            };

            _DeviceIdentification = new List<TableInfoClass>()
            {
                new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("TransmitterTag"),
                    DataValue = _Device.Identity.DeviceTag
                },
                new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("TransModel"),
                    DataValue = _Device.Identity.DeviceName
                }
            };

            // Optional identification rows appear only when the results hold a non-empty value, so
            // the section can have two to four rows.
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.TransmitterSerialNo))
            {
                _DeviceIdentification.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("TranSerialNum"),
                    DataValue = ZeroVerifcationResults.TransmitterSerialNo
                });
            }

            // The CP serial row is left out whenever the device reports the "Is8XX" feature, even
            // if a serial number was read.
            if (!_Device.IsFeatureEnabled("Is8XX") && !string.IsNullOrEmpty(ZeroVerifcationResults.CPSerialNo))
            {
                _DeviceIdentification.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("CPSerialNumber"),
                    DataValue = ZeroVerifcationResults.CPSerialNo
                });
            }

            _SensorIdentification = new List<TableInfoClass>();

            if (!string.IsNullOrEmpty(ZeroVerifcationResults.SensorModel))
            {
                _SensorIdentification.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("SensorModel"),
                    DataValue = ZeroVerifcationResults.SensorModel
                });
            }



            if (!string.IsNullOrEmpty(ZeroVerifcationResults.SensorSerialNo))
            {
                _SensorIdentification.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("SensorSerialNum"),
                    DataValue = ZeroVerifcationResults.SensorSerialNo
                });
            }

            // The CP unique ID row is skipped for the Professional and Standard families; any
            // other type code shows it when a value exists.
            if (_Device.Identity.DeviceTypeCode != (byte)DeviceFamilies.Professional && _Device.Identity.DeviceTypeCode != (byte)DeviceFamilies.Standard && !string.IsNullOrEmpty(ZeroVerifcationResults.CpUniqueId))
            {
                _SensorIdentification.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("CPUniqueID"),
                    DataValue = ZeroVerifcationResults.CpUniqueId
                });
            }

            // The flow configuration section can end up empty, in which case #FLOWCONFIGINFO# is
            // replaced with nothing.
            _FlowConfigInfo = new List<TableInfoClass>();

            if (!string.IsNullOrEmpty(ZeroVerifcationResults.UpdateRate))
            {
                _FlowConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("UpdateRate"),
                    DataValue = ZeroVerifcationResults.UpdateRate
                });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.FlowDamping))
            {
                _FlowConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("FlowRateInternalDamping"), 
                    DataValue = ZeroVerifcationResults.FlowDamping
                });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.MassFlowCutoff))
            {
                _FlowConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("MassFlowCutoffForDigitalOutputs"),
                    DataValue = ZeroVerifcationResults.MassFlowCutoff
                });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.FlowCalFactor))
            {
                _FlowConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("FlowCalibrationFactor"),
                    DataValue = ZeroVerifcationResults.FlowCalFactor
                });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.MassFactor))
            {
                _FlowConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("MassFactor"),
                    DataValue = ZeroVerifcationResults.MassFactor
                });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.DensityMeterFactor))
            {
                _FlowConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("DensityFactor"),
                    DataValue = ZeroVerifcationResults.DensityMeterFactor
                });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.VolumeFactor))
            {
                _FlowConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("VolumeFactor"),
                    DataValue = ZeroVerifcationResults.VolumeFactor
                });
            }
            // Factory zero is listed for every family except Standard.
            if (_Device.Identity.DeviceTypeCode != (byte)DeviceFamilies.Standard && !string.IsNullOrEmpty(ZeroVerifcationResults.FactoryZero))
            {
                _FlowConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("FactoryZero"),
                    DataValue = ZeroVerifcationResults.FactoryZero
                });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.DTDC))
            {
                _FlowConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("DensityTemperatureCoefficient"),
                    DataValue = ZeroVerifcationResults.DTDC
                });
            }
            // The flow temperature coefficient row depends on the "IsModbus" feature as well as on
            // a non-empty value.
            if (_Device.IsFeatureEnabled("IsModbus") && !string.IsNullOrEmpty(ZeroVerifcationResults.FT))
            {
                _FlowConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("AltusCompatibleFlowTempCoeff"),
                    DataValue = ZeroVerifcationResults.FT
                });
            }
            // The density, temperature and external pressure rows are each added only when their
            // value is non-empty, in that order.
            _SensorOperatingInfo = new List<TableInfoClass>();
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.Density))
            {
                _SensorOperatingInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("Density"),
                    DataValue = ZeroVerifcationResults.Density
                });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.Temperature))
            {
                _SensorOperatingInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("Temperature"),
                    DataValue = ZeroVerifcationResults.Temperature
                });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.ExternalPressure))
            {
                _SensorOperatingInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("External_PressureInput"), 
                    DataValue = ZeroVerifcationResults.ExternalPressure
                });
            }
            // The density damping, K1, K2, D1, D2 and FD rows are each added only when their value
            // is non-empty, in that order.
            _DensityConfigInfo = new List<TableInfoClass>();

            if (!string.IsNullOrEmpty(ZeroVerifcationResults.DensityDamping))
            {
                _DensityConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("DensityDamping"),
                    DataValue = ZeroVerifcationResults.DensityDamping
                });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.K1))
            {
                _DensityConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("K1"),
                    DataValue = ZeroVerifcationResults.K1
                });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.K2))
            {
                _DensityConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("K2"),
                    DataValue = ZeroVerifcationResults.K2
                });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.D1))
            {
                _DensityConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("D1"),
                    DataValue = ZeroVerifcationResults.D1
                });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.D2))
            {
                _DensityConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("D2"),
                    DataValue = ZeroVerifcationResults.D2
                });
            }
            if (!string.IsNullOrEmpty(ZeroVerifcationResults.FD))
            {
                _DensityConfigInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("DensityFDCalibration"), 
                    DataValue = ZeroVerifcationResults.FD
                });
            }
            // The version section has at least two rows, because the last two are added
            // unconditionally.
            _VersionInfo = new List<TableInfoClass>();

            if (!string.IsNullOrEmpty(ZeroVerifcationResults.TransmitterRevision))
            {
                _VersionInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("TransmitterRevision"),
                    DataValue = ZeroVerifcationResults.TransmitterRevision
                });
            }
            // The core processor revision is hidden for the D600 and Standard families even when a
            // value is present.
            if (_Device.Identity.DeviceTypeCode != (byte)DeviceFamilies.D600 && _Device.Identity.DeviceTypeCode != (byte)DeviceFamilies.Standard && !string.IsNullOrEmpty(ZeroVerifcationResults.CPRevision))
            {
                _VersionInfo.Add(new TableInfoClass
                {
                    DataKey = _Device.Context.ResourceProvider.GetString("CoreProcessorRev"),
                    DataValue = ZeroVerifcationResults.CPRevision
                });
            }
            // Always appended, so the two revision rows end the section even when their values are
            // empty strings.
            _VersionInfo.Add(new TableInfoClass
            {
                DataKey = _Device.Context.ResourceProvider.GetString("ProlinkRevision"),
                DataValue = ZeroVerifcationResults.ProLinkRevision
            });
            _VersionInfo.Add(new TableInfoClass
            {
                DataKey = _Device.Context.ResourceProvider.GetString("ReportRevision"),
                DataValue = ZeroVerifcationResults.ReportRevision
            });
        }
        /// <summary>
        /// Reads the row template again for each entry and fills #DATAKEY# and #DATAVALUE#. For a
        /// list with two entries, the result is two filled copies of the template joined together;
        /// an empty list returns an empty string. Keys and values are inserted as they are, so any
        /// markup in them becomes part of the page.
        /// </summary>
        private string GetDataKeyValues(string path, List<TableInfoClass> tableInfos)
        {
            string returnString = string.Empty;
            foreach (var data in tableInfos)
            {
                string returnString1 = ReadFile(path + "/Report/datakeyValue.html");
                returnString1 = returnString1.Replace("#DATAKEY#", data.DataKey).Replace("#DATAVALUE#", data.DataValue);
                returnString += returnString1;
            }
            return returnString;
        }
        /// <summary>
        /// Makes sure a "Zero Verification" folder exists under the application storage path and
        /// returns it. For ".pdf" it also appends a file name made from the cleaned device tag and
        /// m_Datetime. For example, a tag " FT:101 " at a run time of 14:05 gives
        /// "ZVR_FT101_&lt;yyyyMMdd&gt;_1405.pdf". Any other fileType returns only the folder.
        /// </summary>
        private string GetOrCreateFolderPath(string fileType)
        {
            string m_FolderPath = ProLinkPath.ApplicationStoragePath;
            m_FolderPath = Path.Combine(m_FolderPath, "Zero Verification");
            if (!Directory.Exists(m_FolderPath))
            {
                Directory.CreateDirectory(m_FolderPath);
            }

            if (fileType == ".pdf")
            {

                string timeFormat = "HHmm";
                var str = _Device.Identity.DeviceTag.Trim();
                string finalString = RemoveInvalidFileNameChars(str);

                string PDFFileName = $"ZVR_{finalString}_{m_Datetime.ToString("yyyyMMdd")}_{m_Datetime.ToString(timeFormat)}" + ".pdf";
                m_FolderPath = Path.Combine(m_FolderPath, PDFFileName);
            }
            return m_FolderPath;
        }
        /// <summary>
        /// Removes each of the nine characters &lt; &gt; : " / \ | ? * wherever they occur;
        /// Regex.Escape makes them literal inside the character class. For example, "A/B:1" becomes
        /// "AB1", and all other characters are kept.
        /// </summary>
        private string RemoveInvalidFileNameChars(string fileName)
        {
            var regexSearch = new Regex(string.Format("[{0}]", Regex.Escape(@"<>:""/\|?*")));
            return regexSearch.Replace(fileName, string.Empty);
        }

        /// <summary>
        /// Sets the target file, deletes any existing file with that name so the export writes a
        /// new one, and then starts generation by setting GeneratePDF. The handler is removed
        /// before it is added, so repeated calls after an error still leave only one subscription.
        /// GeneratePDF is set on the main thread because this method is also reached from a
        /// thread-pool task.
        /// </summary>
        private void SaveReportToPDF()
        {
            webView.PDFFileName = GetOrCreateFolderPath(".pdf");

            if (File.Exists(Path.Combine(ProLinkPath.ApplicationStoragePath, webView.PDFFileName)))
            {
                File.Delete(Path.Combine(ProLinkPath.ApplicationStoragePath, webView.PDFFileName));
            }

            webView.OnPDFSaveEvent -= WebViewOnPDFSaveEvent;
            webView.OnPDFSaveEvent += WebViewOnPDFSaveEvent;

            MainThread.BeginInvokeOnMainThread(() =>
            {
                webView.GeneratePDF = true;
            });
        }
        /// <summary>
        /// This is an async void event handler, so exceptions from the message box are not seen by
        /// the web view. On Success the handler unsubscribes itself. On Error the user chooses Yes
        /// or No, and Yes starts the export again. Any other status is ignored.
        /// </summary>
        private async void WebViewOnPDFSaveEvent(object sender, PDFStatus status)
        {
            switch (status)
            {
                case PDFStatus.Success:
                    webView.OnPDFSaveEvent -= WebViewOnPDFSaveEvent;
                    break;
                case PDFStatus.Error:
                    MessageBoxResults res = await ProlinkMessageBox.Show(_Device.Context.ResourceProvider.GetString("PDFFailedMessage"), _Device.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information, false);
                    if (res == MessageBoxResults.Yes)
                    {
                        // Resetting the flag to false before SaveReportToPDF sets it to true again
                        // makes the retry a real change of value on the web view.
                        webView.GeneratePDF = false;
                        SaveReportToPDF();
                    }
                    break;
            }
        }
        /// <summary>
        /// Runs on each page load. The file name time comes from the last recorded run time, and
        /// falls back to now while that setting still holds default(DateTime). The page is scrolled
        /// to the top each time, but only the first load that finds the flag clear starts an
        /// export.
        /// </summary>
        void OnWebViewLoaded(object sender, EventArgs e)
        {
            m_Datetime = _Device.ZeroVerificationSettings.ZVRLastRunTime != default ? _Device.ZeroVerificationSettings.ZVRLastRunTime : DateTime.Now;
            webView.Eval("window.scrollTo(0, 0)");

            if (!_IsPDFGenerated)
            {
                _IsPDFGenerated = true;
                // The export starts on a thread-pool task after one second; SaveReportToPDF then
                // moves the GeneratePDF change back to the main thread.
                Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    SaveReportToPDF();
                });
            }
        }
        /// <summary>
        /// Public entry point that waits one second and then, only if no export has started yet,
        /// sets the flag and asks the platform IPDFPrinter service, on the main thread, to print
        /// the stored HTML to the web view's current PDFFileName.
        /// </summary>
        public void SaveReport()
        {
            Task.Run(async () =>
            {
                await Task.Delay(1000);
                if (!_IsPDFGenerated)
                {
                    _IsPDFGenerated = true;

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        DependencyService.Get<IPDFPrinter>().PrintPDF(m_HtmlString, webView.PDFFileName);
                    });

                }
            });
        }
        /// <summary>
        /// Closes the popup without any save step of its own; an export that is already running is
        /// not stopped here.
        /// </summary>
        void CancelClicked(object sender, EventArgs e)
        {
            ClosePopUp();
        }
    }

    /// <summary>
    /// Holds a key, a value and a result text as independent settable strings with a parameterless
    /// constructor.
    /// </summary>
    public class DataDictionaryClass
    {
        public string DataKey { get; set; }
        public string DataValue { get; set; }
        public string DataValueResult { get; set; }

        public DataDictionaryClass() { }
    }

    /// <summary>
    /// One report row: DataKey is the localized label and DataValue the displayed text, substituted
    /// into the row template by GetDataKeyValues.
    /// </summary>
    public class TableInfoClass
    {
        public string DataKey { get; set; }
        public string DataValue { get; set; }
        public TableInfoClass() { }
    }
}
