/*
 * Prints a device report on a printer the user chooses. Process shows a custom print dialog and,
 * on confirmation, collects the printable groups on a background worker behind a progress window
 * that refuses to close. When the worker finishes, Output renders the report to EMF page images in
 * temporary files, sends them page by page to the chosen printer, and Cleanup then closes the
 * streams and deletes the files. close marks a manual stop: Output then does nothing and the
 * completion handler shows no second error message. _Streams, _CurrentPageIndex and _TempFiles are
 * shared, so Export must fill _Streams before Print runs and Cleanup runs last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using NLog;
using ProLink.Core.Util;
using PrintDocument = System.Drawing.Printing.PrintDocument;
using PrintPageEventArgs = System.Drawing.Printing.PrintPageEventArgs;
using PrintPageEventHandler = System.Drawing.Printing.PrintPageEventHandler;
using Application = System.Windows.Application;
using MessageBoxButtons = ProLink.MessageBox.MessageBoxButtons;
using System.Windows.Markup;
using ProLink.MessageBox;

namespace ProLink.Controls
{
    public class DeviceReportPrint : DeviceReportBase, IDeviceReport
    {
        /// <summary>
        /// Index into _Streams of the next page PrintPage draws. It is reset to 0 after each Export
        /// so printing starts at the first page.
        /// </summary>
        private int _CurrentPageIndex;
        /// <summary>
        /// Holds one open stream per rendered page, in render order, added by CreateStream. It is
        /// replaced by Export and set to null by Cleanup.
        /// </summary>
        private IList<Stream> _Streams;
        protected PrintDialog _Dialog;
        protected CustomPrintDialog _customDialog;
        public BackgroundWorker _WorkerThread;
        /// <summary>
        /// Collects the path of every temporary page file created, so Cleanup can delete them after
        /// the streams are closed.
        /// </summary>
        readonly List<string> _TempFiles = new List<string>();
        private OperationInProgressWindow _ProgressWindow;
        protected readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set only by close. Output and OutputSMVFieldReport return early when it is set, and the
        /// completion handler skips its error message.
        /// </summary>
        private bool DeviceDisconnectedmanually = false;

        public DeviceReportPrint()
            : base()
        {

        }

        /// <summary>
        /// Nothing starts unless the dialog returns OK. The handlers are attached and the window is
        /// shown before RunWorkerAsync, so progress and completion always have a listener.
        /// </summary>
        public void Process()
        {
            if (PrepareToOutput())
            {
                _WorkerThread = new BackgroundWorker();
                _WorkerThread.WorkerReportsProgress = true;
                _WorkerThread.WorkerSupportsCancellation = true;
                _WorkerThread.DoWork += new DoWorkEventHandler(DoPrint);
                _WorkerThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

                _ProgressWindow = new OperationInProgressWindow();
                try
                {
                    // A missing icon resource is only logged, and the window still opens without
                    // it.
                    _ProgressWindow.Icon = Application.Current.FindResource("ApplicationIcon") as System.Windows.Media.ImageSource;
                }
                catch (Exception ex) { log.Error("Exception Captured", ex); }
                _ProgressWindow.TitleTxt.Text = Context.ResourceProvider.GetString("PrintinProgress");
                _ProgressWindow.Closing += new System.ComponentModel.CancelEventHandler(progressWindow_Closing);
                _ProgressWindow.Status.Text = Context.ResourceProvider.GetString("PreparingToPrint") + "...";
                _ProgressWindow.AttachWorker(_WorkerThread);

                _ProgressWindow.Show();

                _WorkerThread.RunWorkerAsync();
            }
        }

        /// <summary>
        /// While AutoClose is false, any attempt to close the progress window shows a warning and
        /// is cancelled. Only the window's own automatic close gets through.
        /// </summary>
        void progressWindow_Closing(object sender, CancelEventArgs e)
        {
            if (_ProgressWindow != null && _ProgressWindow.AutoClose == false)
            {
                ProlinkMessageBox.Show(Context.ResourceProvider.GetString("PrintDialogCloseWarning"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
                             System.Windows.MessageBoxImage.Information);
                //Cancel the Close event from the Print dialog.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Always returns true. The flag is set before the message is shown, so a later failed
        /// completion does not show the same message again.
        /// </summary>
        public bool close()
        {
            DeviceDisconnectedmanually = true;
            if (Context != null && Context.ResourceProvider != null)
            {
                ProlinkMessageBox.Show(Context.ResourceProvider.GetString("PrintOperationStopped"), "ProLinkIII", MessageBoxButtons.OK, System.Windows.MessageBoxImage.Error);

            }
            // Notify the worker thread that a cancel has been requested.
            // The cancel will not actually happen until the thread in the 
            // DoWork checks the worker's CancellationPending flag. 
            CanPrintProgress = false;
            // The worker is null if Process never got past the dialog, so there is nothing to
            // cancel.
            if (_WorkerThread != null)
                _WorkerThread.CancelAsync();

            return true;
        }

        /// <summary>
        /// On a worker error it logs, shows the stop message unless the stop was manual, and cleans
        /// up without printing. Otherwise it prints through Output and then cleans up. Any
        /// exception here is logged, not rethrown.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    log.Error("Error while collecting printable groups", e.Error);
                    if (!DeviceDisconnectedmanually)
                    {
                        ProlinkMessageBox.Show(Context.ResourceProvider.GetString("PrintOperationStopped"), "ProLinkIII", MessageBoxButtons.OK, System.Windows.MessageBoxImage.Error);
                    }
                    Cleanup();
                    return;
                }
                Output();
                Cleanup();
            }
            catch (Exception exception)
            {
                log.Error("Error on print completion", exception);
            }
        }

        /// <summary>
        /// Status text travels as the progress user state. A failure to report is only logged, so
        /// progress reporting never stops the report itself.
        /// </summary>
        protected override void ReportStatus(int progress, string status)
        {
            try
            {
                if (_WorkerThread != null)
                {
                    _WorkerThread.ReportProgress(progress, status);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Runs on a pool thread. An exception from GetPrintableGroups reaches
        /// worker_RunWorkerCompleted through e.Error instead of crashing the thread.
        /// </summary>
        private void DoPrint(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker != null) worker.ReportProgress(1);
            PrintableGroups = GetPrintableGroups();
            if (worker != null) worker.ReportProgress(100);
        }

        /// <summary>
        /// Runs the full sequence: GenerateReport, Export to page streams, then Print. Errors are
        /// logged, so a failed print shows no message here.
        /// </summary>
        public void Output()
        {
            try
            {
                if (DeviceDisconnectedmanually)
                {
                    return;
                }

                if (CanPrintProgress == false)
                {
                    ProlinkMessageBox.Show(Context.ResourceProvider.GetString("PrintOperationStopped"), "ProLinkIII", MessageBoxButtons.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }

                GenerateReport(true, false);
                // The culture is captured before Export and restored afterwards, so a culture
                // change made during rendering does not stay on this thread.
                CultureInfo oldCultureInfo = CultureInfo.CurrentCulture;
                this.Export(_Report.LocalReport);
                Thread.CurrentThread.CurrentCulture = oldCultureInfo;
                _CurrentPageIndex = 0;

                Print();

            }
            catch(Exception ex)
            {
                log.Error("Error while generating report", ex);
            }
        }

        /// <summary>
        /// Matches Output except that GenerateReport gets false, true instead of true, false. The
        /// completion handler never calls it.
        /// </summary>
        public void OutputSMVFieldReport()
        {
            try
            {
                if (DeviceDisconnectedmanually)
                {
                    return;
                }

                if (CanPrintProgress == false)
                {
                    ProlinkMessageBox.Show(Context.ResourceProvider.GetString("PrintOperationStopped"), "ProLinkIII", MessageBoxButtons.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }

                GenerateReport(false, true);
                CultureInfo oldCultureInfo = CultureInfo.CurrentCulture;
                this.Export(_Report.LocalReport);
                Thread.CurrentThread.CurrentCulture = oldCultureInfo;
                _CurrentPageIndex = 0;

                Print();

            }
            catch (Exception ex)
            {
                log.Error("Error while generating report", ex);
            }
        }

        /// <summary>
        /// The renderer calls this once per page. Each page gets a new GUID-named file in the Temp
        /// folder, with the extension the renderer supplies, and the path is recorded before the
        /// file is opened.
        /// </summary>
        private Stream CreateStream(string name, string fileNameExtension, Encoding encoding, string mimeType, bool willSeek)
        {
            string reportFolderPath = ProLinkPath.GetAbsoultePath("Temp");
            if (!Directory.Exists(reportFolderPath))
            {
                Directory.CreateDirectory(reportFolderPath);
            }
            reportFolderPath = ProLinkPath.GetAbsoultePath("Temp/" + Guid.NewGuid().ToString() + "." + fileNameExtension);
            _TempFiles.Add(reportFolderPath);    // Keep for file delection
            Stream stream = new FileStream(reportFolderPath, System.IO.FileMode.Create);               
            _Streams.Add(stream);
            return stream;
        }

        /// <summary>
        /// Renders every page as EMF on an 8.5 by 11 inch page with 0.25 inch margins on all sides.
        /// </summary>
        private void Export(LocalReport report)
        {
            string deviceInfo =
              "<DeviceInfo>" +
              "  <OutputFormat>EMF</OutputFormat>" +
              "  <PageWidth>8.5in</PageWidth>" +
              "  <PageHeight>11in</PageHeight>" +
              "  <MarginTop>0.25in</MarginTop>" +
              "  <MarginLeft>0.25in</MarginLeft>" +
              "  <MarginRight>0.25in</MarginRight>" +
              "  <MarginBottom>0.25in</MarginBottom>" +
              "</DeviceInfo>";
            
            _Streams = new List<Stream>();
            Warning[] warnings;
            report.Render("Image", deviceInfo, CreateStream, out warnings);
            // The renderer leaves each stream positioned at its end. Rewinding lets Metafile read
            // each page from the start.
            foreach (Stream stream in _Streams)
            {
                stream.Position = 0;
            }
        }

        // Handler for PrintPageEvents
        private void PrintPage(object sender, PrintPageEventArgs ev)
        {
            // Example with three streams: calls move the index 0→1, 1→2 and 2→3, and HasMorePages
            // is true, true, then false, which ends the job.
            Metafile pageImage = new Metafile(_Streams[_CurrentPageIndex]);
            ev.Graphics.DrawImage(pageImage, ev.PageBounds);
            _CurrentPageIndex++;
            ev.HasMorePages = (_CurrentPageIndex < _Streams.Count);
        }

        /// <summary>
        /// Blocks until the dialog closes, and returns true only when its result is OK.
        /// </summary>
        public bool PrepareToOutput()
        {
            _customDialog = new CustomPrintDialog(Context.Device);
            _customDialog.ShowDialog();
            if (_customDialog._dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void Print()
        {
            String PrinterName = this._customDialog.printerNames.SelectedItem.ToString();
            // checks for null or empty reports
            if (_Streams == null || _Streams.Count == 0)
            {
                return;
            }

            PrintDocument pd = new PrintDocument();
            pd.PrinterSettings.PrinterName = PrinterName;

            // IsValid is false when the name does not match an installed printer. The user gets an
            // error and nothing prints.
            if (!pd.PrinterSettings.IsValid)
            {
                ProlinkMessageBox.Show(String.Format("Can't find printer \"{0}\".", PrinterName), Context.ResourceProvider.GetString("PrintError"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            pd.PrintPage += new PrintPageEventHandler(PrintPage);
            // Print raises PrintPage repeatedly until HasMorePages is false.
            pd.Print();   
        }

        /// <summary>
        /// Streams are closed before the files are deleted, because an open FileStream keeps its
        /// file locked. An exception in any step is logged and skips the steps after it.
        /// </summary>
        public void Cleanup()
        {
            try
            {
                if(_Report != null)
                _Report.LocalReport.ReleaseSandboxAppDomain();
                if (_Streams != null)
                {
                    foreach (Stream stream in _Streams)
                    {
                        stream.Close();
                        stream.Dispose();
                    }
                    _Streams = null;
                }
                foreach (var f in _TempFiles)
                {
                    File.Delete(f);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

    }
}
