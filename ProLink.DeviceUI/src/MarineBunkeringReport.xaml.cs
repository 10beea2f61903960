namespace ProLink.DeviceUI
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using log4net;

    using Microsoft.Reporting.WinForms;

    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Util;
    using System.Windows.Forms;
   
    /// <summary>
    /// Interaction logic for MarineBunkeringReport.xaml
    /// </summary>
    public partial class MarineBunkeringReport : ProLinkWindow
    {
        #region Properties
        private ILog log = LogManager.GetLogger(typeof(MarineBunkeringReport));

        /// <summary>
        /// Gets or sets MarineBunkeringReport.
        /// </summary>
        MarineBunkeringReportInfo _MarineBunkeringReportInfo;

        /// <summary>
        /// Gets or sets _StringProvider.
        /// </summary>
        IResourceProvider _StringProvider;

        /// <summary>
        /// Gets or sets _Device.
        /// </summary>
        ProLink.Core.Client.ClientNDDADevice _Device;

        /// <summary>
        /// Gets or sets _TransferCode.
        /// </summary>
        string _TransferCode;
        #endregion

        #region Constructors and methods

        /// <summary>
        /// Initializes a new instance of the MarineBunkeringReport class.
        /// </summary>
        /// <param name="marineBunkeringReportInfo">Marine BunkerReportInfo parameter.</param>
        /// <param name="visible">Visibile parameter.</param>
        /// <param name="device">Device parameter.</param>
        /// <param name="stringProvider">String provider parameter.</param>
        /// <param name="transferCode">Transfer code parameter.</param>
        public MarineBunkeringReport(MarineBunkeringReportInfo marineBunkeringReportInfo, Visibility visible, ProLink.Core.Client.ClientNDDADevice device, IResourceProvider stringProvider, string transferCode)
        {            
            // The panel holding the Print and Export to CSV buttons is always shown here, whatever
            // visibility the caller passes in.
            InitializeComponent();
            _MarineBunkeringReportInfo = marineBunkeringReportInfo;
            Print_ExportToCSV.Visibility = Visibility.Visible;
            _StringProvider = stringProvider;
            _Device = device;
            _TransferCode = transferCode;
            // The report is built in the constructor, so by the time the window is shown its
            // parameters, data source and image are already set.
            this.GenerateReportViewer();
        }

        /// <summary>
        /// Loades the report.
        /// </summary>
        /// <param name="sender">Sender parameter.</param>
        /// <param name="e">Routed event parameter.</param>
        private void MarineBunkeringReport_Loaded(object sender, RoutedEventArgs e)
        {
            // This calls GenerateReportViewer a second time. Each call adds another "DataSet1"
            // data source to the local report, so this handler has to be wired up before a second
            // call can happen.
            this.GenerateReportViewer();
        }

        /// <summary>
        /// Generates the report viewer.
        /// </summary>
        public void GenerateReportViewer()
        {
            try
            {
                //Indicates whether images from external URLs are permitted in the report.
                this.rptViewer.LocalReport.EnableExternalImages = true;
                // ReportPath is set after ReportEmbeddedResource, so the .rdlc file found under
                // the application path is what gets rendered.
                this.rptViewer.LocalReport.ReportEmbeddedResource = "ProLink.Controls.Report1.rdlc";
                this.rptViewer.LocalReport.ReportPath = ProLinkPath.GetAbsoultePath("Marine Bunkering\\Reports\\Report1.rdlc");

                this.rptViewer.ZoomMode = ZoomMode.PageWidth;

                // SetParameters throws if the .rdlc does not declare a parameter with this name.
                // The catch block below then shows the error message and skips RefreshReport.
                this.rptViewer.LocalReport.SetParameters(new ReportParameter("Note1", Convert.ToString("To convert mass to mass in air, multiply by approx. 0.998925", CultureInfo.CurrentCulture)));

                this.rptViewer.LocalReport.SetParameters(new ReportParameter("FooterNote", "Footer Note 1"));

                // The report's data set must be named "DataSet1" for its fields to bind to these
                // ItemValue rows.
                this.rptViewer.LocalReport.DataSources.Add(new ReportDataSource("DataSet1", this._MarineBunkeringReportInfo.HistoricalInfos));

                string reportParameterValue;

                // Every key in ReportParameters must match a parameter declared in the .rdlc.
                // "FooterNote" comes through here again, so the value from the device replaces the
                // placeholder set above.
                foreach (KeyValuePair<string, string> kvp in _MarineBunkeringReportInfo.ReportParameters)
                {
                    // Device strings can be padded with NUL characters. Those are removed first,
                    // and then whitespace is trimmed, because a plain Trim() leaves '\0' in place.
                    reportParameterValue = kvp.Value.Trim(new char[] { '\0' });
                    reportParameterValue = reportParameterValue.Trim();

                    this.rptViewer.LocalReport.SetParameters(new ReportParameter(kvp.Key, Convert.ToString(reportParameterValue, CultureInfo.CurrentCulture)));
                }

                string appPath = ProLinkPath.ApplicationPath;                        

                //Assign bunker graph Image
                string imgPath = "file:\\" + appPath + "\\MarineBunkerGraph.jpg";                

                string TrendMessage = "Monitoring data for this transfer are not present in the computer database so trend graphics cannot be shown.";

                // When the graph is visible, ImgVisibility is "false" and TxtVisibility is "true";
                // the reverse holds otherwise. These look like "hidden" flags in the .rdlc, so
                // keep each pair opposite.
                if (this._MarineBunkeringReportInfo.GraphVisibility == Visibility.Visible)
                {
                    this.rptViewer.LocalReport.SetParameters(new ReportParameter("ImgVisibility", Convert.ToString("false", CultureInfo.CurrentCulture)));
                    this.rptViewer.LocalReport.SetParameters(new ReportParameter("TxtVisibility", Convert.ToString("true", CultureInfo.CurrentCulture)));

                    // ImgPath is only set when the jpg exists on disk, so the report falls back to
                    // its own default image value when it is missing.
                    if (File.Exists(Path.Combine(appPath, "MarineBunkerGraph.jpg")))
                    {
                        this.rptViewer.LocalReport.SetParameters(new ReportParameter("ImgPath", Convert.ToString(imgPath, CultureInfo.CurrentCulture)));
                    }
                }
                else
                {
                    this.rptViewer.LocalReport.SetParameters(new ReportParameter("WarnMessage", TrendMessage));
                    this.rptViewer.LocalReport.SetParameters(new ReportParameter("ImgVisibility", Convert.ToString("true", CultureInfo.CurrentCulture)));
                    this.rptViewer.LocalReport.SetParameters(new ReportParameter("TxtVisibility", Convert.ToString("false", CultureInfo.CurrentCulture)));
                }

                this.rptViewer.RefreshReport();
            }
            catch (Exception exp)
            {
                // A failure is logged and shown to the user. The window still opens, but the
                // viewer is left unrefreshed.
                this.log.Error("MarineBunkering Report Loading", exp);

                ProLink.MessageBox.ProlinkMessageBox.Show(exp.Message);
            }
        }

        /// <summary>
        /// Print button click Handler
        /// </summary>
        /// <param name="sender">object Sender parameter.</param>
        /// <param name="e">Routed event parameter.</param>
        private void Print_Click(object sender, RoutedEventArgs e)
        {
            this.Print();
        }

        /// <summary>
        /// Prints this instance.
        /// </summary>
        public void Print()
        {
            try
            {
                // This opens the viewer's print dialog. Any error is shown in a message box and
                // not logged.
                this.rptViewer.PrintDialog();
            }
            catch (Exception exp)
            {
                ProLink.MessageBox.ProlinkMessageBox.Show(exp.Message);
            }
        }

        /// <summary>
        /// ExporttoCSV button click Handler
        /// </summary>
        /// <param name="sender">object Sender parameter.</param>
        /// <param name="e">Routed event parameter.</param>
        private void ExporttoCSV_Click(object sender, RoutedEventArgs e)
        {
            this.OnExportTransferLogDataToCSVFile();
        }

        /// <summary>
        /// Asks for the name of the CSV file to export the bunker data to.
        /// </summary>
        public void OnExportTransferLogDataToCSVFile()
        {
            string filename = string.Empty;

            // This uses the Windows Forms dialog because of the System.Windows.Forms using, and it
            // returns DialogResult.OK on confirm.
            SaveFileDialog save = new SaveFileDialog();
            save.FileName = "BunkerData";
            save.Filter = "csv files (*.csv)|*.csv";
            save.DefaultExt = ".txt";
            save.RestoreDirectory = true;

            if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The chosen file name is kept only in this local variable, and no file is written
                // in this method.
                filename = save.FileName;
            }

            // The current directory is reset to the application path whether or not the user
            // confirmed the dialog.
            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
        }
        #endregion
    }

    /// <summary>
    /// Data dict class
    /// </summary>
    public class DataDict
    {
        /// <summary>
        /// Gets or sets Item name.
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// Gets or sets Item value.
        /// </summary>
        public string ItemValue { get; set; }

        /// <summary>
        /// Gets or sets Item unit.
        /// </summary>
        public string ItemUnit { get; set; }
    }
}
