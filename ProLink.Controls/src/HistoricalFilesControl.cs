/*
 * Runs a historian download for the flow-range and multiphase views in one blocking call. It
 * writes the start date and request parameters, lists the card, triggers the file write, then
 * polls once a second until the device reports done or failed, communication is lost, or the user
 * cancels. Only files that were not on the card before are then transferred. Every failure sets
 * HistoricalFileFailed on the shared FileTransferOperation, and CancelOperation stops the wait
 * through IsOperationCancelled.
 */
namespace ProLink.Controls
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using NLog;
    using ProLink.Controls.UserControls;
    using ProLink.Core;
    using ProLink.Core.Util;
    using ProLink.MessageBox;

    /// <summary>
    /// The "SaveHistoricalFiles" control of the flow-range and multiphase views: it has the device write
    /// its historian files (pass 0: the thirty-day files, pass 1: the one-day files) and transfers the new
    /// ones from the card into the newest folder under FlowMultiphaseLogs. The caller follows the
    /// transfer through _TransferOperation's PropertyChanged (fileTransferStatus, HistoricalFileFailed).
    /// </summary>
    public class HistoricalFilesControl : ProLinkDataControl
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Created on first use and kept. Each HistorianDataCheck resets its cancel flag and sets
        /// CurrentSelectedCheckbox.
        /// </summary>
        public FileTransferOperation _TransferOperation;

        public void HistorianDataCheck(int fileDownloadCount, ProgressBarWindow progressBarWindow)
        {
            if (_TransferOperation == null)
                _TransferOperation = new FileTransferOperation(Context.Device);
            _TransferOperation.IsOperationCancelled = false;
            // A fileDownloadCount of 0 selects the thirty-day request; any other value selects one
            // day.
            bool thirtyDays = fileDownloadCount == 0;
            _TransferOperation.CurrentSelectedCheckbox = thirtyDays ? "HistorianThirtyDays" : "HistorianOneDay";
            try
            {
                ItemValueCollection writeValues = new ItemValueCollection();
                DateTime transDate;
                string s = Context.Device.ReadValue<string>("TransmitterDate");
                // The start date is sent only when the transmitter date parses and is neither
                // empty nor "0". transDate moves back 30 days or 1 day, and its time of day
                // becomes EDCFileStartTimeStamp. Otherwise only the write type and day counts are
                // sent.
                if (!string.IsNullOrEmpty(s) && s != "0" && DateTime.TryParse(s, out transDate))
                {
                    transDate = transDate.AddDays(thirtyDays ? -30 : -1);
                    writeValues.Add(new ItemValue("EDCFileStartDate", Convert.ToString(transDate)));
                    writeValues.Add(new ItemValue("EDCFileStartTimeStamp", transDate.TimeOfDay.ToString()));
                }
                writeValues.Add(new ItemValue("EDCFileWriteType", thirtyDays ? 3 : 2));
                // The days requested are one more than the look-back: 31 for thirty days and 2 for
                // one day.
                writeValues.Add(new ItemValue("DaysRequestedForEDC", thirtyDays ? 31 : 2));
                writeValues.Add(new ItemValue("EstimateEDCFiles", 1));
                ItemResultCollection results;
                DiagnosticInfoCollection diagnostics;
                bool isSDCardfound;
                if (!StatusCode.IsGood(Context.Device.Write(new OperationContext(IOPriority.BelowNormal), writeValues, out results, out diagnostics)))
                {
                    _TransferOperation.HistoricalFileFailed = true;
                    return;
                }
                // The card listing is taken before WriteEDCFiles so the newly written files can be
                // told apart afterwards. A missing card or a failed trigger write ends as failed.
                List<SDCardTreeViewItem> before = _TransferOperation.GetDirFileInfo("a:", "a:", true, out isSDCardfound, true);
                if (!isSDCardfound || !StatusCode.IsGood(Context.Device.Write("WriteEDCFiles", 1)))
                {
                    _TransferOperation.HistoricalFileFailed = true;
                    return;
                }
                // The device reports 1 (failed) or 2 (written) in EDCFilesWriteStatus, and its progress in
                // EDCProgressBar.
                while (!_TransferOperation.IsOperationCancelled)
                {
                    ushort writeStatus = Context.Device.ReadValue<ushort>("EDCFilesWriteStatus");
                    // Checked before the progress read, so a failed write or lost link ends the
                    // wait on the same pass.
                    if (writeStatus == 1 || Context.Device.DataSource.GetCommunicationStatus() == 1)
                    {
                        _TransferOperation.HistoricalFileFailed = true;
                        return;
                    }
                    float progress = Context.Device.ReadValue<float>("EDCProgressBar");
                    if (progressBarWindow != null)
                        progressBarWindow.UpdateProgressBarValue((int)progress, Context.ResourceProvider.GetString("RetrievingData"));
                    // Either a status of 2 or progress of 100 ends the wait. The bar is updated
                    // first, so it shows the last reading.
                    if (writeStatus == 2 || progress >= 100)
                        break;
                    Thread.Sleep(1000);
                }
                // A cancel during the wait returns without setting HistoricalFileFailed.
                if (_TransferOperation.IsOperationCancelled)
                    return;
                // A file counts as new when no earlier entry has the same name and modified time,
                // so a rewritten file with a new time is downloaded again. Folders are excluded.
                List<SDCardTreeViewItem> newFiles = _TransferOperation.GetDirFileInfo("a:", "a:", true, out isSDCardfound, true)
                    .Where(item => item.Type != "File folder" && !before.Any(old => old.FileName == item.FileName && old.DateTimeModified == item.DateTimeModified)).ToList();
                if (newFiles.Count == 0)
                {
                    _TransferOperation.HistoricalFileFailed = true;
                    return;
                }
                // Copies only the new files from a: into the folder that LogFolder returns.
                _TransferOperation.ReadMultipleFile("a:", LogFolder(), newFiles, false);
            }
            catch (Exception ex)
            {
                log.Error("HistoricalFilesControl :: HistorianDataCheck()", ex);
                _TransferOperation.HistoricalFileFailed = true;
            }
        }

        /// <summary>Asks the user; on yes the device's historian write and the transfer are stopped.</summary>
        public bool CancelOperation()
        {
            MessageBoxResults result = ProlinkMessageBox.Show(Context.ResourceProvider.GetString("AbortFileTransfer"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Exclamation);
            if (result != MessageBoxResults.Yes)
                return false;
            // A failed abort write is only logged. The local cancel flag is still set, so the wait
            // loop stops.
            if (!StatusCode.IsGood(Context.Device.Write("AbortHOGFileWriteOperation", 1)))
                log.Debug("HistoricalFilesControl :: CancelOperation() - Failed to write AbortHOGFileWriteOperation");
            if (_TransferOperation != null)
                _TransferOperation.IsOperationCancelled = true;
            return true;
        }

        /// <summary>Stops the file transfer without asking (the widget is closing), as ServiceFilesControl does.</summary>
        public void CancelFileTransfer()
        {
            if (_TransferOperation != null)
            {
                _TransferOperation.CancelFileTransfer();
            }
        }

        /// <summary>The newest folder under FlowMultiphaseLogs (the one this download created).</summary>
        private static string LogFolder()
        {
            string folderPath = Path.Combine(ProLinkPath.ApplicationPath, "FlowMultiphaseLogs");
            Directory.CreateDirectory(folderPath);
            // Picks the most recently written subfolder. If there is none, the base folder,
            // created above if missing, is used.
            DirectoryInfo newest = new DirectoryInfo(folderPath).GetDirectories().OrderByDescending(d => d.LastWriteTime).FirstOrDefault();
            return newest != null ? newest.FullName : folderPath;
        }
    }
}
