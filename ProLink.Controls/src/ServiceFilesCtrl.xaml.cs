/*
 * Provides a WPF control for choosing service and log files on a connected device and transferring
 * them. Initialize reads the device's type code, software revision and feature flags. It maps each
 * file checkbox to a device value name and builds an ordered list of transfer entries. Each entry
 * pairs that name with a local file name, a device folder under "a:\" and a progress bar and text
 * pair. It then shows or collapses each file's row. Property setters raise OnPropertyChanged so
 * XAML bound through DataContext = this stays current. ShowAdditionalOptions and
 * HideAdditionalOptions switch between a single download-all view and the per-file view by
 * toggling the "ServiceFiles" and "Status" widgets.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using ProLink.Core.UI;
using ProLink.Core;
using NLog;
using System.IO;
using ProLink.MessageBox;
using System.Text.RegularExpressions;
using System.Windows.Resources;
using Microsoft.Win32;

namespace ProLink.Controls
{
    public partial class ServiceFilesControl : ProLinkDataControl
    {
        List<SDCardTreeViewItem> TansferOneDayLstSDcarditems;
        List<SDCardTreeViewItem> TansferThirtyDayLstSDcarditems;
        /// <summary>
        /// Set to true only by the device-and-context constructor; the default constructor leaves
        /// it false.
        /// </summary>
        public bool ConditionArchive;
        /// <summary>
        /// Scratch variable in Initialize: each transfer entry is constructed into it and then
        /// added to LstServiceFileTarnsfer.
        /// </summary>
        private ServiceLogFileTransferCollection _ServiceFileTransferCollection;
        /// <summary>
        /// Cached from the device identity in Initialize and used there for several row-visibility
        /// decisions.
        /// </summary>
        int _DeviceTypeCode;
        int _NumberofFiles;
        int _IndividualPercent;
        int _TotalPercentCompleted;
        DateTime _StartTime;
        DateTime _DateTime;
        bool _IsOperationCancelled;
        BackgroundWorker _SMVBufferThread;
        StringBuilder _ParsedData;
        DateTime _EndTime;
        double _TimeDiff;
        bool _IsValue;
        bool _IsStopped;
        bool _InvalidMessage;
        string _CurrentNameOfFile;
        bool _IsThirtyDaysFiles;
        bool _ButtonDownloadAllFiles;
        /// <summary>
        /// Left at the enum default, Visibility.Visible, so the download-all panel shows until
        /// ShowAdditionalOptions collapses it.
        /// </summary>
        Visibility _DownloadAllFilesVisiblity;
        /// <summary>
        /// Starts collapsed, so the per-file view stays hidden until ShowAdditionalOptions sets it
        /// to Visible.
        /// </summary>
        Visibility _OldImplementation = Visibility.Collapsed;
        Visibility _OneButtonVisibility;
        Visibility _CancelButtonVisibility;
      
        public ObservableCollection<ErrorBinding> ErrorItemList { get; set; }
        public FileTransferOperation TransferOperation;
        readonly Logger log = LogManager.GetCurrentClassLogger();
        HistoricalServiceFileSettings HogServicesettings = new HistoricalServiceFileSettings();
        /// <summary>
        /// Fixed at ten slots when the control is created.
        /// </summary>
        string[] _DeviceInfo = new string[10];
        string _FileName = "";
        private List<int> FlowItems = new List<int>();
        private List<int> MultiItems = new List<int>();
        private ObservableCollection<string> _AvailableFiles = new ObservableCollection<string>();
      
        private System.Collections.Generic.List<SDCardTreeViewItem> lstSDCarditems = new System.Collections.Generic.List<SDCardTreeViewItem>();
        #region Form Operation related

        /// <summary>
        /// Checked with File.Exists in Initialize; both ProcessViz checkboxes are enabled only when
        /// a file is at this path.
        /// </summary>
        private string _ProcessVizPath = ProLink.Core.Util.ProLinkPath.ProcessVizPath;
        private ObservableCollection<string> _FailedTransferCollection = new ObservableCollection<string>();
        private ObservableCollection<string> _SuccessfullTransferCollection = new ObservableCollection<string>();
        private ObservableCollection<string> _NoofCheckBoxChecked = new ObservableCollection<string>();
        /// <summary>
        /// Created in Initialize and null before it runs. Entries keep the order in which
        /// Initialize adds them.
        /// </summary>
        private List<ServiceLogFileTransferCollection> LstServiceFileTarnsfer;
        private ServiceLogFileTransferCollection ServiceFiletransfer;
        private List<CheckBox> _curtlstCheckBox = new List<CheckBox>();


        /// <summary>
        /// Non-generic queues, so items come out as object and must be cast by whoever dequeues
        /// them.
        /// </summary>
        Queue ExportLogQueue = new Queue();
        Queue HogFileTransferqueue = new Queue();

        /// <summary>
        /// Maps each file checkbox to the device value name of its file. Both historian checkboxes
        /// map to "WriteEDCFiles", so only the checkbox key tells them apart.
        /// </summary>
        Dictionary<CheckBox, string> ExportWriteCoilItems = new Dictionary<CheckBox, string>();
        /// <summary>
        /// A Windows Forms folder picker, created once with the control and reused.
        /// </summary>
        System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
        #endregion

        StatusCode code = StatusCode.Good;

        /// <summary>
        /// Save and cancel stay disabled until something enables them. ErrorItemList is created
        /// before DataContext is set, so a binding to it never sees null when the context is
        /// attached.
        /// </summary>
        public ServiceFilesControl()
        {
            InitializeComponent();
            this.SaveLogOperation.IsEnabled = false;
            this.CancelLogOperation.IsEnabled = false;
            this.CancelButtonVisibility = Visibility.Collapsed;
            this.ErrorItemList = new ObservableCollection<ErrorBinding>();
            this.DataContext = this;
        }
        public Visibility OneButtonVisibility
        {
            get { return _OneButtonVisibility; }
            set
            {
                _OneButtonVisibility = value;
                // Raising the change notification is what makes bound XAML elements pick up the
                // new visibility.
                OnPropertyChanged("OneButtonVisibility");
            }
        }

        public Visibility CancelButtonVisibility
        {
            get { return _CancelButtonVisibility; }
            set
            {
                _CancelButtonVisibility = value;
                OnPropertyChanged("CancelButtonVisibility");
            }
        }
        /// <summary>
        /// The setter also enables or disables the "ShowAdditionalOptions" and
        /// "HideAdditionalOptions" widgets, so both view toggles always follow this one flag.
        /// </summary>
        public bool ButtonDownloadAllFiles
        {
            get { return _ButtonDownloadAllFiles; }
            set
            {
                // Both widgets are looked up in DeviceWidget on every set, before the value is
                // stored.
                var show = DeviceWidget.GetControl("ShowAdditionalOptions");
                var hide = DeviceWidget.GetControl("HideAdditionalOptions");
                _ButtonDownloadAllFiles = value;
                show.Enabled = value;
                hide.Enabled = value;
                OnPropertyChanged("ButtonDownloadAllFiles");
            }
        }

        public Visibility DownloadAllFilesVisiblity
        {
            get { return _DownloadAllFilesVisiblity; }
            set
            {
                _DownloadAllFilesVisiblity = value;
                OnPropertyChanged("DownloadAllFilesVisiblity");
            }
        }

        public Visibility OldImplementation
        {
            get { return _OldImplementation; }
            set
            {
                _OldImplementation = value;
                OnPropertyChanged("OldImplementation");
            }
        }
        /// <summary>
        /// Stores the device on the context; Initialize later reaches the device only through
        /// Context.Device.
        /// </summary>
        public ServiceFilesControl(ProLink.Core.Client.ClientNDDADevice device, IDeviceContext context)
        {
            this.Context = context;
            this.Context.Device = device;
            this.ConditionArchive = true;
        }
        /// <summary>
        /// Shows the advance options button when clicked in DownloadAllFilesCtrl
        /// </summary>
        public void ShowAdditionalOptions()
        {
            IProLinkControl servicePage = DeviceWidget.GetControl("ServiceFiles");
            IProLinkControl StatusControl = DeviceWidget.GetControl("Status");
            DownloadAllFilesVisiblity = Visibility.Collapsed;
            servicePage.Visible = true;
            StatusControl.Visible = true;
            OldImplementation = Visibility.Visible;
            // Clears every checkbox so the per-file view opens with nothing selected.
            UnCheckAll();
        }
        /// <summary>
        /// Hides the advance options button when clicked in DownloadAllFilesCtrl
        /// </summary>
        public void HideAdditionalOptions()
        {
            IProLinkControl servicePage = DeviceWidget.GetControl("ServiceFiles");
            IProLinkControl StatusControl = DeviceWidget.GetControl("Status");
            // Reverses ShowAdditionalOptions: the per-file widgets are hidden and the download-all
            // panel is shown again. No selection is cleared on this path.
            servicePage.Visible = false;
            StatusControl.Visible = false;
            OldImplementation = Visibility.Collapsed;
            DownloadAllFilesVisiblity = Visibility.Visible;
        }
        /// <summary>
        /// Show or Hide SSL certificate option.
        /// </summary>
        public void ShowHideSSLCertificate()
        {

            // Three device values decide the certificate row: TLS on port A, TLS on port B and
            // "EthernetPortMode".
            bool EnableTLS = Context.Device.ReadValue<bool>("WebServerSSL/TLS");
            bool EnableTLSportB = Context.Device.ReadValue<bool>("WebServerSSL/TLSPortB");
            bool switchconfigtype = Context.Device.ReadValue<bool>("EthernetPortMode");

            // Hidden when both TLS flags are off, or when port A TLS is off and EthernetPortMode
            // is false. Example: TLS false, TLSPortB true and EthernetPortMode false hides the
            // row; the same with EthernetPortMode true shows it. TLS true on port A always shows
            // it.
            if ((!EnableTLS && !EnableTLSportB) || (!EnableTLS && !switchconfigtype))
            {
                SSLCertificateGrid.Visibility = Visibility.Collapsed;
            }
            else {
                SSLCertificateGrid.Visibility = Visibility.Visible;
            }


        }
        public override void Initialize()
        {
            base.Initialize();


            // Chained assignment: both ProcessViz checkboxes get the same result of a single
            // File.Exists check.
            AdditionalOptionsProcessVizCheckBox.IsEnabled = this.DownloadAllFilesProcessVizCheckBox.IsEnabled = File.Exists(this._ProcessVizPath);

            // Device is cast to ProLink.Core.Device to reach Identity. The same cast is repeated
            // for each later type code and revision check in this method.
            this._DeviceTypeCode = ((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode;

            if (_DeviceTypeCode == 76 || _DeviceTypeCode == 79)
            {
                SupportCtcGrid.Visibility = Visibility.Collapsed;
            }

            // Indexer assignment replaces an existing key instead of throwing, so running
            // Initialize again overwrites these mappings.
            this.ExportWriteCoilItems[SMVTwentyFourBuffer] = "SMVTwentyFourBuffer";
            this.ExportWriteCoilItems[AssertLog] = "AssertLogValue";
            this.ExportWriteCoilItems[AuditLog] = "AuditLogValue";
            this.ExportWriteCoilItems[SmartVerificationlog] = "SmartVerificationlog";
            this.ExportWriteCoilItems[SecurityLog] = "SecurityLog";
            this.ExportWriteCoilItems[Alarmlog] = "AlarmLog";
            this.ExportWriteCoilItems[SaveFactoryDefaultConfiguration] = "SaveFactoryDefaultCfg";
            this.ExportWriteCoilItems[ServiceDump] = "SaveConfigFile";
            this.ExportWriteCoilItems[HistorianThirtyDays] = "WriteEDCFiles";
            this.ExportWriteCoilItems[HistorianOneDay] = "WriteEDCFiles";
            this.ExportWriteCoilItems[TotalizerLog] = "TotalizerLog";
            this.ExportWriteCoilItems[TotalizerHistory] = "TotalizerHistory";
            this.ExportWriteCoilItems[SMVLongTerm] = "SMVLongTerm";
            if ((((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode != 76) && (((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode != 79))
            {
                this.ExportWriteCoilItems[SupportContact] = "SupportContact";
            }

            this.ExportWriteCoilItems[EthernetEDSFile] = "EthernetEDSFile";
            this.ExportWriteCoilItems[EthernetGSDFile] = "EthernetGSDFile";
            this.ExportWriteCoilItems[GenerateSSLCertificate] = "GenerateSSLCertificate";
            // The transfer operation is bound to this device, and its property changes are routed
            // to FileTransferOperation_PropertyChanged.
            TransferOperation = new FileTransferOperation(this.Context.Device);
            TransferOperation.PropertyChanged += new PropertyChangedEventHandler(FileTransferOperation_PropertyChanged);
            // The list is rebuilt on each Initialize. Each entry holds a value name, a local file
            // name, a device folder and the progress bar and text it updates.
            this.LstServiceFileTarnsfer = new List<ServiceLogFileTransferCollection>();
            _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("AssertLogValue", "AssertLog.txt", @"a:\AssertLog", this.AssertLogProgress, this.AssertLogProgressTxt);
            this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);
            // The audit log folder name is cased "AuditLog" for type codes 76 and 79 and
            // "auditLog" for all other types.
            string filePath = ((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode == 76 || ((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode == 79 ? @"a:\AuditLog" : @"a:\auditLog";
            _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("AuditLogValue", "ConfgAuditLog.txt", filePath, this.AuditLogProgress, this.AuditLogProgressTxt);
            this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);
            _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("TotalizerLog", "TotLog.txt", @"a:\TotLog", this.TotalizerLogProgress, this.TotalizerLogProgressTxt);
            this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);
            // Only type codes 70, 72, 74 and 78 build the totalizer history entry, named from the
            // device's Tag_Str8 value.
            if (((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode == 70 || ((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode == 72 || ((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode == 74 || ((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode == 78)
            {

                string text = this.Context.Device.ReadValue<string>("Tag_Str8");
                if (text != null)
                {
                    // Every character outside a–z, A–Z and 0–9 becomes "x". Example: tag "FT-101
                    // A" gives "FTx101xA_TotHist.csv".
                    text = Regex.Replace(text, "[^a-zA-Z0-9]", "x") + "_TotHist.csv";
                    _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("TotalizerHistory", text, @"a:\TotLog", this.TotalizerHistoryProgress, this.TotalizerHistoryProgressTxt);
                }
            }
            this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);
            _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("SMVTwentyFourBuffer", @"ProlinkIIILogFile.csv", @"a:\ProLog", this.SMVTwentyFourProgress, this.SMVTwentyFourProgressTxt);
            this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);
            _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("SmartVerificationlog", @"SmvLast20Data.csv", @"a:\SmvLog", this.SmartVerificationlogProgress, this.SmartVerificationlogProgressTxt);
            this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);
            _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("SecurityLog", "SecurityLog.txt", @"a:\config", this.SecurityLogProgress, this.SecurityLogProgressTxt);
            this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);
            _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("AlarmLog", "AlertLog.txt", @"a:\alertLog", this.AlarmlogProgress, this.AlarmlogProgressTxt);
            this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);
            if ((((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode != 76) && (((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode != 79))
            {
                _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("SupportContact", "SupportContact.pdf", @"a:\boot", this.SuportContactProgress, this.SuportContactProgressTxt);
                this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);
            }

            // The factory configuration and the service dump both come from the device's
            // "a:\config" folder, like the security log.
            _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("SaveFactoryDefaultCfg", "FactoryConfig.cfg", @"a:\config", this.FactoryConfigFileProgress, this.FactoryConfigFileProgressTxt);
            this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);

            _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("SaveConfigFile", "service.dump", @"a:\config", this.ServiceDumpProgress, this.ServiceDumpProgressTxt);
            this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);

            // Both Ethernet description archives are read from "a:\boot".
            _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("EthernetEDSFile", "ZenbeLioEDS.zip", @"a:\boot", this.EthernetEDSFileProgress, this.EthernetEDSFileProgressTxt);
            this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);

            _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("EthernetGSDFile", "ZenbeLioGSD.zip", @"a:\boot", this.EthernetGSDFileProgress, this.EthernetGSDFileProgressTxt);
            this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);
          
            // On type 72 with software revision 285 or later, the certificate entry is added only
            // when a TLS setting is on. Port A's TLS wins, and "galravio-ecc-cert2.cer" is used only
            // when TLS is off on port A and on for port B. When both are off, no certificate entry
            // is added.
            if (((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode == 72 && ((ProLink.Core.Device)this.Context.Device).Identity.SoftwareRevision >= 285)
            {

                bool EnableTLS = Context.Device.ReadValue<bool>("WebServerSSL/TLS");
                bool EnableTLSportB = Context.Device.ReadValue<bool>("WebServerSSL/TLSPortB");

                //Download Certifiate of sensor only if security feature is enabled
                if (EnableTLS) {
             
                    _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("GenerateSSLCertificate", "galravio-ecc-cert.cer", @"a:\web", this.SSL_Certificate_Progress, this.SSL_Certificate_Progress_Txt);
                    this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);

                }
                else if (EnableTLSportB)
                {
                    
                    _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("GenerateSSLCertificate", "galravio-ecc-cert2.cer", @"a:\web", this.SSL_Certificate_Progress, this.SSL_Certificate_Progress_Txt);
                    this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);
                }
            }
            else if (((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode == 78)
            {
                bool EnableTLS = Context.Device.ReadValue<bool>("WebServerSSL/TLS");

                if (EnableTLS)
                {
                    _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("GenerateSSLCertificate", "galravio-ecc-cert.cer", @"a:\web", this.SSL_Certificate_Progress, this.SSL_Certificate_Progress_Txt);
                    this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);
                    SSLCertificateGrid.Visibility = Visibility.Visible;
                }
                else {
                    SSLCertificateGrid.Visibility = Visibility.Collapsed;
                }
              
            }
            else {
                _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("GenerateSSLCertificate", "galravio-ecc-cert.cer", @"a:\web", this.SSL_Certificate_Progress, this.SSL_Certificate_Progress_Txt);
                this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);
            }
            // Added last, so this is always the final entry in the list.
            _ServiceFileTransferCollection = new ServiceLogFileTransferCollection("SMVLongTerm", "SmvLongTermData.csv", @"a:\SmvLog", this.SMVLifeTimeProgress, this.SMVLifeTimeProgressTxt);
            this.LstServiceFileTarnsfer.Add(_ServiceFileTransferCollection);
            // Applied after the transfer list is built and before the rows are shown or hidden
            // below.
            this.ApplyLabels();
            // The expression joins two features with And. Both verification rows, recent and
            // long-term, are hidden unless both features match.
            if (!this.Context.Device.IsFeatureSetMatch("IsMeterVerificationFeatureLicensed And IsECPConnected"))
            {
                this.SmartVerificationlog.Visibility = Visibility.Collapsed;
                this.SmartVerificationlogProgressTxt.Visibility = Visibility.Collapsed;
                this.SmartVerificationlogGrid.Visibility = Visibility.Collapsed;
                this.SMVLongTerm.Visibility = Visibility.Collapsed;
                this.SMVLifeTimeProgressTxt.Visibility = Visibility.Collapsed;
                this.SMVLifeTimeGrid.Visibility = Visibility.Collapsed;
            }
            // Either historian license, permanent or temporary, is enough to show both historian
            // rows.
            if (this.Context.Device.IsFeatureSetMatch("IsHistorianDownloadPermanentlyLicensed Or IsHistorianDownloadTemporarlyLicensed"))
            {
                this.HistorianThirtyDaysGrid.Visibility = Visibility.Visible;
                this.HistorianOneDayGrid.Visibility = Visibility.Visible;
            }
            else
            {
                this.HistorianThirtyDaysGrid.Visibility = Visibility.Collapsed;
                this.HistorianOneDayGrid.Visibility = Visibility.Collapsed;
            }

            // && binds tighter than ||, so the row is hidden when the feature is absent, or when
            // the type is neither 72 nor 78. Example: type 70 with the feature present is still
            // hidden.
            if (!this.Context.Device.IsFeatureSetMatch("IsEthernetIPConnectionFeature") || ((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode != 72 && ((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode != 78)
            {
                this.EthernetEDSFile.Visibility = Visibility.Collapsed;
                this.EthernetEDSFileProgressTxt.Visibility = Visibility.Collapsed;
                this.EthernetEDSFileGrid.Visibility = Visibility.Collapsed;
            }

            // Same grouping as the EDS check above, keyed on the Profinet feature instead.
            if (!this.Context.Device.IsFeatureSetMatch("IsProfinetConnectionFeature") || ((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode != 72 && ((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode != 78)
            {
                this.EthernetGSDFile.Visibility = Visibility.Collapsed;
                this.EthernetGSDFileProgressTxt.Visibility = Visibility.Collapsed;
                this.EthernetGSDFileGrid.Visibility = Visibility.Collapsed;
            }

            if (((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode == 72 && ((ProLink.Core.Device)this.Context.Device).Identity.SoftwareRevision >= 172)
            {
                this.GenerateSSLCertificate.Visibility = Visibility.Visible;
                this.SSL_Certificate_Progress_Txt.Visibility = Visibility.Visible;
                this.SSLCertificateGrid.Visibility = Visibility.Visible;
            }
            // Totalizer history shows for type 70 from revision 182, and for types 74 and 78 at
            // any revision. Type 72 uses its own revision threshold below.
            if (((this._DeviceTypeCode == 70) && (((ProLink.Core.Device)this.Context.Device).Identity.SoftwareRevision >= 182)) || ((this._DeviceTypeCode == 74) || (this._DeviceTypeCode == 78)))
            {
                this.TotalizerHistoryGrid.Visibility = Visibility.Visible;
                this.TotalizerHistory.Visibility = Visibility.Visible;
            }
            else if (this._DeviceTypeCode == 72)
            {
                int deviceswVer = ((ProLink.Core.Device)this.Context.Device).Identity.SoftwareRevision;
                // Example: a type 72 device at revision 150 shows totalizer history, while its
                // certificate grid is not made visible here.
                if (deviceswVer >= 115)
                {
                    this.TotalizerHistoryGrid.Visibility = Visibility.Visible;
                    this.TotalizerHistory.Visibility = Visibility.Visible;
                }
                if (deviceswVer >= 172)
                {
                    this.SSLCertificateGrid.Visibility = Visibility.Visible;
                }

            }
            else
            {
                this.TotalizerHistoryGrid.Visibility = Visibility.Collapsed;
                this.TotalizerHistory.Visibility = Visibility.Collapsed;
            }
            // Runs after the branches above, so for type 75 it overrides the totalizer history
            // visibility set earlier.
            if (this._DeviceTypeCode == 75)
            {
                this.FactoryConfigGrid.Visibility = Visibility.Collapsed;
                this.SupportCtcGrid.Visibility = Visibility.Collapsed;
                this.SecurityGrid.Visibility = Visibility.Collapsed;
                this.TotalizerHistoryGrid.Visibility = Visibility.Collapsed;
            }
            // This check uses IsFeatureEnabled, not a feature-set expression. The 24-hour buffer
            // rows are hidden when that feature is off, or for type 75.
            if (!this.Context.Device.IsFeatureEnabled("IsMeasurementConfidence") || (((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode == 75))
            {
                this.SMVTwentyFourBuffer.Visibility = Visibility.Collapsed;
                this.SMVTwentyFourBufferGrid.Visibility = Visibility.Collapsed;
                this.SMVTwentyFourBufferTxt.Visibility = Visibility.Collapsed;
                this.stkSMVTwentyFourProgressPanel.Visibility = Visibility.Collapsed;
            }
            // The error list starts hidden.
            this.lstErrorList.Visibility = Visibility.Collapsed;

            if (((ProLink.Core.Device)this.Context.Device).Identity.DeviceTypeCode == 72 && ((ProLink.Core.Device)this.Context.Device).Identity.SoftwareRevision >= 285)
            {
                ShowHideSSLCertificate();
            }

            // Hides the per-file widgets so the control opens in the download-all view, matching
            // the state HideAdditionalOptions leaves.
            var show = DeviceWidget.GetControl("ServiceFiles");
            var legacyWidget = DeviceWidget.GetControl("Status");
            show.Visible = false;
            legacyWidget.Visible = false;
            // Historical file settings changes are routed to HogServicesettings_PropertyChanged.
            HogServicesettings.PropertyChanged+=new PropertyChangedEventHandler(HogServicesettings_PropertyChanged);

           
            // On4700FileTransferCancelled is subscribed last, once TransferOperation and the
            // transfer list already exist.
            TransferOperation.Cancel4700FileTransfer+=new OnCancellationComplete(On4700FileTransferCancelled);
        }
    }   
}
