/*
 * Loads a stored known density verification record for the connected device and passes it to one
 * device-family report builder, which fills the embedded ReportViewer and the trend graph. Finish
 * renders that report as Excel and then PDF into a folder named from the device tag and sensor
 * serial number, then closes the window. Initialize must run after Context and DeviceWidget are
 * set and before Finish, because it reads the device, picks the record and fills
 * itemValueResultCollection, which the folder naming reads later. Loaded sets the title and icon
 * from resources; Unloaded closes the trend graph and releases the report's sandbox domain.
 */
namespace ProLink.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms.Integration;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Infrastructure;
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Util;
    using ProLink.DataEntityLibrary;
    using ProLink.DeviceUI;
    using Microsoft.Reporting.WinForms;
    using NLog;
    using ProLink.Core.UI;
    using System.Windows.Media.Animation;
    using System.Data;

    /// <summary>
    /// Interaction logic for KnownDensityVerificationReportViewer.xaml
    /// </summary>
    public partial class KnownDensityVerificationReportViewer : Window, IProLinkControl, IDisposable
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Local-time key used to look up a stored report; only the two-argument constructor sets
        /// it, and it is read only when LatestReport is not "LatestReport".
        /// </summary>
        private System.DateTime dateTime;
        public KDVDataContext _KDVDataContext { get; set; }
        /// <summary>
        /// Created in Initialize and closed in the Unloaded handler; it stays null if Initialize
        /// never ran.
        /// </summary>
        private TrendGraphControl _TrendGraphControl;

        /// <summary>
        /// Holds the device's "700HartDevID_700" and "SensorSerialNumber" values; Initialize fills
        /// it and the report builders and GetOrCreateFolderPath read it.
        /// </summary>
        private ItemValueResultCollection itemValueResultCollection;
        /// <summary>
        /// Selects the lookup mode: the default "LatestReport" loads the newest stored report for
        /// the device, and any other value loads the report stored at dateTime.
        /// </summary>
        private string LatestReport = "LatestReport";
        private Kdvdata _KDVdata;
        /// <summary>
        /// Path of the chart image for the chosen device family; it stays empty if Initialize
        /// matches no family branch.
        /// </summary>
        public string ImagePath = string.Empty;


        /// <summary>
        /// Name value collection
        /// </summary>
        private Dictionary<string, string> _lstKDVDeviceData = new Dictionary<string, string>();
        /// <summary>
        /// Initializes a new instance of the <see cref="KnownDensityVerificationReportViewer" /> class.
        /// </summary>
        public KnownDensityVerificationReportViewer()
        {
            InitializeComponent();

            this.Loaded += this.KDVReportViewer_Loaded;
            this.Unloaded += this.KnownDensityVerificationReportViewer_Unloaded;
        }

        /// <summary>
        /// Gets or sets the HideorShowVisibility 
        /// </summary>
        public bool HideorShowVisibility { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="KnownDensityVerificationReportViewer" /> class.
        /// </summary>
        public KnownDensityVerificationReportViewer(string latestReport, DateTime DateTime)
        {
            InitializeComponent();
            // The two-argument form assigns an owner window; the parameterless form does not.
            this.Owner = ProlinkWindowOwner.WindowOwner;
            this.Loaded += this.KDVReportViewer_Loaded;
            this.Unloaded += this.KnownDensityVerificationReportViewer_Unloaded;
            // The argument is treated as UTC, so dtUtc actually holds local time; for example
            // 10:00 UTC becomes 11:00 on a UTC+1 machine, and that local value is what GetReport
            // receives.
            DateTime dtUtc = TimeZoneInfo.ConvertTimeFromUtc(DateTime, TimeZoneInfo.Local);
            this.dateTime = dtUtc;
            this.LatestReport = latestReport;
        }

        private void KnownDensityVerificationReportViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            // Null when Initialize was never called, so the check prevents closing a graph that
            // does not exist.
            if (this._TrendGraphControl != null)
                this._TrendGraphControl.Close();

            WindowsFormsHost host = this.ReportHost as WindowsFormsHost;
            ReportViewer Viewer = host.Child as ReportViewer;

            if (Viewer != null)
            {
                // Releases the separate application domain that the local report uses for
                // rendering once the window is unloaded.
                Viewer.LocalReport.ReleaseSandboxAppDomain();
            }
        }

        private void KDVReportViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // Context must already be set before the window loads; the title and icon are applied
            // here instead of in the constructors.
            this.Title = this.Context.ResourceProvider.GetString("KDVReportViwer");
            this.Icon = System.Windows.Application.Current.FindResource("ApplicationIcon") as ImageSource;
        }

        #region IProLinkControl Members

        /// <summary>
        /// Gets or sets the definition.
        /// </summary>
        /// <value>The definition.</value>
        public ControlDefinition Definition { get; set; }

        /// <summary>
        /// Gets or sets the device widget.
        /// </summary>
        /// <value>The device widget.</value>
        public ProLink.Core.Client.IDeviceWidget DeviceWidget { get; set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public IDeviceContext Context { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if this control is enabled.
        /// <remarks>If not enabled then the control should not gather data..</remarks>
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the view is visible.
        /// </summary> 
        public bool Visible { get; set; }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            this._KDVDataContext = new KDVDataContext();
            ProLink.Core.ItemCollection items = new ProLink.Core.ItemCollection();
            
            DiagnosticInfoCollection diagnostics = null;

            // The device is cast to ClientNDDADevice, so this control works only with devices of
            // that client type.
            this._TrendGraphControl = new TrendGraphControl((ProLink.Core.Client.ClientNDDADevice)this.Context.Device, this.Context.ResourceProvider);

            items.Add(new Item("700HartDevID_700"));
            items.Add(new Item("SensorSerialNumber"));
            // Reads both identity items in a single device call; the results are indexed by item
            // name below.
            this.DeviceWidget.Device.Read(new OperationContext(), items, out this.itemValueResultCollection, out diagnostics);

            if (this.LatestReport == "LatestReport")
            {
                // Looks up the newest record by device model, HART device ID and sensor serial
                // number, all three taken from the live device read.
                this._KDVdata = this._KDVDataContext.GetLatestReport(((Device)this.Context.Device).Identity.DeviceModel, this.itemValueResultCollection["700HartDevID_700"].Value.ToString(), this.itemValueResultCollection["SensorSerialNumber"].Value.ToString());
                this._lstKDVDeviceData = this._KDVDataContext.GetDeviceDataCollection(this._KDVdata.ID);
            }
            else
            {
                this._KDVdata = this._KDVDataContext.GetReport(this.dateTime, ((Device)this.Context.Device).Identity.DeviceModel);
                // In date mode the live values are overwritten with the stored record's values, so
                // the builders and the export folder name describe the device that produced the
                // report rather than the one currently connected.
                this.itemValueResultCollection["700HartDevID_700"].Value = this._KDVdata.CphArtUniqueID;
                this.itemValueResultCollection["SensorSerialNumber"].Value = this._KDVdata.SensorSerialNumber;
                this._lstKDVDeviceData = this._KDVDataContext.GetDeviceDataCollection(this._KDVdata.ID);
            }

            #region Report

            // Clears data sources left from an earlier build so the builder below supplies the
            // only ones.
            this.RptViewer.LocalReport.DataSources.Clear();
            // Permits image references that point outside the report definition; each family
            // branch records a chart image path in ImagePath.
            this.RptViewer.LocalReport.EnableExternalImages = true;
            this.RptViewer.ZoomMode = ZoomMode.PageWidth;
            this.RptViewer.ShowFindControls = true;

            this.NoteInfo.Text = this.Context.ResourceProvider.GetString("MVReportNoteMessage");
            this.Finish.Content = this.Context.ResourceProvider.GetString("Finish");
            this.Cancel.Content = this.Context.ResourceProvider.GetString("Cancel");

            // Branches are tested in order and only the first match builds a report. An OrionCDM
            // device whose stored data has InterfaceType "0" gets the TPS variant; any other
            // OrionCDM device falls through to the general CDM branch.
            if (this.Context.Device.IsFeatureEnabled("OrionCDM") && this._lstKDVDeviceData.ContainsKey("InterfaceType") && this._lstKDVDeviceData["InterfaceType"] == "0")
            {
                CDM_TPS_KDVReportItems CDM_KDV = new CDM_TPS_KDVReportItems(this._KDVdata, this._lstKDVDeviceData, this.Context, this.DeviceWidget, this.RptViewer, this._KDVDataContext);
                // Each builder gets the identity values before UpdateGraph and CreateReport run,
                // so both can use them.
                CDM_KDV.itemValueResultCollection = this.itemValueResultCollection;
                CDM_KDV.UpdateGraph(this._KDVdata, this._TrendGraphControl);
                CDM_KDV.CreateReport();
                ImagePath = ProLinkPath.ApplicationPath + "\\CDM_TPS_KDVReportChart.png";
            }
            else if (this.Context.Device.IsFeatureEnabled("OrionCDM") ||
            (((Device)Context.Device).Identity.DeviceTypeCode == 0x2b && Context.Device.IsFeatureEnabled("IsOrionCDMRemote")))
            {
                CDM_KDVReportItems CDM_KDV = new CDM_KDVReportItems(this._KDVdata, this._lstKDVDeviceData, this.Context, this.DeviceWidget, this.RptViewer, this._KDVDataContext);
                CDM_KDV.itemValueResultCollection = this.itemValueResultCollection;
                CDM_KDV.UpdateGraph(this._KDVdata, this._TrendGraphControl);
                CDM_KDV.CreateReport();
                ImagePath = ProLinkPath.ApplicationPath + "\\CDM_KDVReportChart.png";
            }
            else if (this.Context.Device.IsFeatureEnabled("IsOrionForkDensity") ||
                (((Device)Context.Device).Identity.DeviceTypeCode == 0x2b && Context.Device.IsFeatureEnabled("IsOrionForkDensityRemote")))
            {
                FDM_KDVReportItems Fork_KDV = new FDM_KDVReportItems(this._KDVdata, this._lstKDVDeviceData, this.Context, this.DeviceWidget, this.RptViewer, this._KDVDataContext);
                Fork_KDV.itemValueResultCollection = this.itemValueResultCollection;
                Fork_KDV.UpdateGraph(this._KDVdata, this._TrendGraphControl);
                Fork_KDV.CreateReport();
                ImagePath = ProLinkPath.ApplicationPath + "\\FDM_KDVReportChart.png";
            }
            else if (this.Context.Device.IsFeatureEnabled("IsOrionVisconic") ||
                (((Device)Context.Device).Identity.DeviceTypeCode == 0x2b && Context.Device.IsFeatureEnabled("IsOrionVisconicRemote")))
            {
                FVM_KDVReportItems flow_KDV = new FVM_KDVReportItems(this._KDVdata, this._lstKDVDeviceData, this.Context, this.DeviceWidget, this.RptViewer, this._KDVDataContext);
                flow_KDV.itemValueResultCollection = this.itemValueResultCollection;
                flow_KDV.UpdateGraph(this._KDVdata, this._TrendGraphControl);
                flow_KDV.CreateReport();
                ImagePath = ProLinkPath.ApplicationPath + "\\FVM_KDVReportChart.png";
            }
            else if (this.Context.Device.IsFeatureEnabled("IsOrionGasDensity"))
            {
                GDM_KDVReportItems GDM_KDV = new GDM_KDVReportItems(this._KDVdata, this._lstKDVDeviceData, this.Context, this.DeviceWidget, this.RptViewer, this._KDVDataContext);
                GDM_KDV.itemValueResultCollection = this.itemValueResultCollection;
                GDM_KDV.UpdateGraph(this._KDVdata, this._TrendGraphControl);
                GDM_KDV.CreateReport();
                ImagePath = ProLinkPath.ApplicationPath + "\\GDM_KDVReportChart.png";
            }
            else if (this.Context.Device.IsFeatureEnabled("IsOrionViscomasterDynamic") ||
              this.Context.Device.IsFeatureEnabled("IsOrionViscomaster"))
            {
                // This builder receives no device-data dictionary, unlike the builders in the
                // other branches.
                HFVMDradatia_KDVReportItems HFVM_KDV = new HFVMDradatia_KDVReportItems(this._KDVdata, this.Context, this.DeviceWidget, this.RptViewer, this._KDVDataContext);
                HFVM_KDV.itemValueResultCollection = this.itemValueResultCollection;
                HFVM_KDV.UpdateGraph(this._KDVdata, this._TrendGraphControl);
                HFVM_KDV.CreateReport();
                ImagePath = ProLinkPath.ApplicationPath + "\\HFVMDradatia_KDVReportChart.png";
            }
            else if (this.Context.Device.IsFeatureEnabled("OrionSGM"))
            {
                SGM_KDVReportItems SGM_KDV = new SGM_KDVReportItems(this._KDVdata, this._lstKDVDeviceData, this.Context, this.DeviceWidget, this.RptViewer, this._KDVDataContext);
                SGM_KDV.itemValueResultCollection = this.itemValueResultCollection;
                SGM_KDV.UpdateGraph(this._KDVdata, this._TrendGraphControl);
                SGM_KDV.CreateReport();
                ImagePath = ProLinkPath.ApplicationPath + "\\SGM_KDVReportChart.png";
            }
            #endregion
        }
        /// <summary>
        /// Get Or Create Folder
        /// </summary>
        /// <returns>Folder Path</returns>
        private string GetOrCreateFolderPath()
        {
            // DeviceTag must not be null, because Regex.Replace throws on a null input.
            string strFolder = this.RemoveInvalidFileNameChars(((Device)this.Context.Device).Identity.DeviceTag);
            string strSerialNumber = string.Empty;
            if (this.itemValueResultCollection["SensorSerialNumber"].Value != null)
            {
                strSerialNumber = this.RemoveInvalidFileNameChars(this.itemValueResultCollection["SensorSerialNumber"].Value.ToString());
            }

            // Builds the path as "<app>\KDV\<tag>-<serial>"; for example tag "Tank:1" and serial
            // "AB/12" give "<app>\KDV\Tank1-AB12", and a null serial gives "<app>\KDV\Tank1-".
            string exportPath = ProLinkPath.ApplicationPath + "\\KDV\\" + strFolder.Trim() + "-" + strSerialNumber.Trim();

            if (!System.IO.Directory.Exists(exportPath))
            {
                // CreateDirectory also creates any missing parent folders, including KDV itself on
                // first use.
                System.IO.Directory.CreateDirectory(exportPath);
            }

            return exportPath;
        }

        /// <summary>
        ///  To remove invalid file name 
        /// </summary>
        /// <param name="fileName">file Name</param>
        /// <returns>File name</returns>
        private string RemoveInvalidFileNameChars(string fileName)
        {
            // Regex.Escape makes the backslash, "|", "?" and "*" literal inside the character
            // class, so the pattern removes exactly these nine characters; for example "a<b>c"
            // becomes "abc".
            Regex regex = new Regex(string.Format("[{0}]", Regex.Escape("<>:\"/\\|?*")));
            return regex.Replace(fileName, string.Empty);
        }

        /// <summary>
        /// Handles the on click event of ok button
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">An object that contains the event data.</param>
        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            // Captured before exporting so the thread culture can be put back on both the success
            // path and the failure path.
            CultureInfo defaultCulture = CultureInfo.CurrentCulture;
            try
            {
                string exportPath = this.GetOrCreateFolderPath();
                // Excel is rendered first; if it throws, the PDF is not attempted. The exception
                // is logged and the window still closes without reporting an error to the user.
                this.Export("Excel", exportPath, defaultCulture);
                this.Export("PDF", exportPath, defaultCulture);
            }
            catch (System.Exception se)
            {
                log.Error("Failed to save KDV Report in Installation Path", se);
                Thread.CurrentThread.CurrentCulture = defaultCulture;
            }
            Close();
        }
        /// <summary>
        /// Exports report as in excel and pdf format
        /// </summary>
        /// <param name="format">format name</param>
        /// <param name="folderPath">folder path</param>
        private void Export(string format, string folderPath, CultureInfo cultureinfo)
        {
            // Any format other than "Excel" gets a .pdf name; format is also passed unchanged to
            // Render as the render format name.
            if (format == "Excel")
            {
                folderPath = folderPath + "\\KDVReport.xls";
            }
            else
            {
                folderPath = folderPath + "\\KDVReport.pdf";
            }

            Warning[] warning;
            string[] streams;
            string mimeType;
            string encoding;
            string filenameExtension;

            FileStream fs;

            // Renders with no device info, and the output details are discarded; only the byte
            // array is written.
            byte[] bytes = this.RptViewer.LocalReport.Render(format, null, out mimeType, out encoding, out filenameExtension, out streams, out warning);
            if (!string.IsNullOrEmpty(folderPath))
            {
                // FileMode.Create replaces an existing KDVReport file in the same folder, so
                // exporting the same device again overwrites the earlier files.
                fs = new FileStream(folderPath, FileMode.Create);
                fs.Write(bytes, 0, bytes.Length);
                fs.Dispose();
                fs.Close();
            }

            // Puts back the culture captured by Finish_Click after rendering, so the thread keeps
            // the culture it had when Finish was clicked.
            Thread.CurrentThread.CurrentCulture = cultureinfo;
        }

        /// <summary>
        /// Handles the on click event of Cancel button.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">An object that contains the event data.</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Dispose 
        /// </summary>
        public void Dispose()
        {
            // Only the managing path exists here; Dispose(false) does nothing.
            Dispose(true);
        }

        /// <summary>
        /// Disposes class
        /// </summary>
        /// <param name="isDisposable">the isDisposable</param>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // Drops references and unhooks the load handlers but does not close the window or
                // the trend graph; closing happens through Unloaded.
                this.DeviceWidget = null;
                this.Context = null;
                this.Definition = null;
                this._KDVDataContext = null;
               
                this.Loaded -= this.KDVReportViewer_Loaded;
                this.Unloaded -= this.KnownDensityVerificationReportViewer_Unloaded;
            }
        }
        #endregion

        /// <summary>
        /// Explicit interface implementation that forwards IProLinkControl.Close to Window.Close,
        /// which raises the window's normal close and unload handling.
        /// </summary>
        void IProLinkControl.Close()
        {
            this.Close();
        }

    }
}
