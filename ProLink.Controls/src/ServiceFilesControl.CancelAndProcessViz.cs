/*
 * Cancels device file transfers, runs the historian and single-file transfers, selects every
 * service file for a bulk download, and opens ProcessViz on the downloaded folder. On cancel, the
 * user first confirms. An abort is written to the device when a historian option is checked, and
 * the UI and transfer flags are reset. CancelOperationProgress then either runs the legacy device
 * sequence in CancelOperationOld or stops the transfer process or stream and deletes the partial
 * file. TransferOperation, folderDialog.SelectedPath and the _-prefixed flags and collections are
 * shared with the other parts of this partial class. After a download, LaunchProcessViz decides
 * whether to prompt, then starts a new ProcessViz or hands the folder path to a running one
 * through a pipe.
 */
using MahApps.Metro.Controls;
using System;
using System.IO;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using ProLink.Core;
using System.ComponentModel;
using Gigasoft.ProEssentials.Enums;
using NLog;
using System.Threading;
using ProLink;
using System.Windows.Threading;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using System.Diagnostics;
using ProLink.Core.Util;
using ProLink.Core.Client;
using System.Windows.Controls.DataVisualization.Charting;
using System.Linq;
using System.Text;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ServiceFilesControl.xaml
    /// </summary>    
    public partial class ServiceFilesControl : ProLinkDataControl
    {
        /// <summary>
        /// To Append the latest column values to the parsed values.
        /// </summary>
        private void AppendLatestValues()        
        {
            try
            {
                //Appending the latest column values to the parsed values.
                var latestData = FlowItems.Count;
                // The insert point sits just after the first (header) line plus its newline. For
                // example, a 30-character header gives index 31. Every row is inserted at this
                // same index, so each new row lands above the one inserted before it.
                var length = Convert.ToString(_ParsedData).Split('\n').FirstOrDefault().Length + 1;
                // MultiItems is indexed by the count of FlowItems, so it must hold at least as
                // many entries; a shorter list throws and ends in the catch below.
                for (int val = 0; val < latestData; val++)
                {
                    // The timestamp goes first, then each raw code followed by its localized
                    // label, separated by tabs. With _DateTime = T and three items, the rows end
                    // up in the order T-20s, T-10s, T below the header, because later inserts push
                    // earlier ones down.
                    _ParsedData.Insert(length, String.Format(_DateTime.ToString("MM/dd/yyyy HH:mm:ss") + "\t" + FlowItems[val] + "\t" + FlowRangeValueString(FlowItems[val]) + "\t" + MultiItems[val] + "\t" + MultiphaseValueString(MultiItems[val]) + "\n"));
                    // This changes the shared _DateTime itself, so after n rows it is left n×10
                    // seconds earlier than on entry.
                    _DateTime = _DateTime.AddSeconds(-10);
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("HistoricalFilesControl :: AppendLatestValues() : Error : {0}", ex.Message));
            }
        }

        /// <summary>
        /// Maps a flow-range code to its localized label: 0, 1 and 2 each have a label, and any
        /// other value returns an empty string.
        /// </summary>
        private string FlowRangeValueString(int value)
        {
            string FlowRange = string.Empty;
            switch (value)
            {
                case 0:
                    FlowRange = (Context.ResourceProvider.GetString("Optimum_label"));
                    break;
                case 1:
                    FlowRange = (Context.ResourceProvider.GetString("VerifyZero_label"));
                    break;
                case 2:
                    FlowRange = (Context.ResourceProvider.GetString("FlowToolow_label"));
                    break;
            }
            return FlowRange;
           
        }

        /// <summary>
        /// Maps a multiphase code to its localized label in the same way: 0, 1 and 2 each have a
        /// label, and anything else gives an empty string.
        /// </summary>
        private string MultiphaseValueString(int value)
        {
            string Multiphase = string.Empty;
            switch (value)
            {
                case 0:
                    Multiphase = Context.ResourceProvider.GetString("SinglePhase_label");
                    break;
                case 1:
                    Multiphase = Context.ResourceProvider.GetString("ModeratePhase_label");
                    break;
                case 2:
                    Multiphase = Context.ResourceProvider.GetString("SeverePhase_label");
                    break;
            }
            return Multiphase;
        }

        private void ProceedHistoricalTransfer()
        {
            // Calls from other threads are re-run synchronously on the dispatcher, so the
            // directory listing and device writes below always happen on the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ProceedHistoricalTransferDelegate(ProceedHistoricalTransfer));
                return;
            }
            else
            {
                bool ErrorstatusCode = false; //Checking the SD Card sdsk does not exists.
                lstSDCarditems = new List<SDCardTreeViewItem>();
                // The out flag must come back true, and the listing of drive a: must be non-empty,
                // before anything is written to the device.
                lstSDCarditems = TransferOperation.GetDirFileInfo("a:", "a:", true, out ErrorstatusCode, true);
                if (lstSDCarditems.Count > 0 && ErrorstatusCode)
                {
                    // Setting WriteEDCFiles to 1 starts the switch. The device is then polled
                    // until it clears the value back to 0, and the background transfer starts only
                    // after that.
                    if (StatusCode.IsGood(Context.Device.Write("WriteEDCFiles", 1)))
                    {
                                // Switching the Sd Card to PC Access
                        System.Threading.Thread.Sleep(3000);

                        // There is no limit on the number of polls. The loop ends only when the
                        // register reads 0, and until then it blocks the dispatcher thread that
                        // the code above marshalled to.
                        while(!(Context.Device.ReadValue<short>("WriteEDCFiles") == 0))
                        {
                            System.Threading.Thread.Sleep(1000);
                        }

                        BackgroundWorker bw = new BackgroundWorker()                        
                        {
                            WorkerReportsProgress = true,
                            WorkerSupportsCancellation = true
                        };
                        // The same work and completion as the thirty-day or one-day transfer started last.
                        bw.DoWork += _IsThirtyDaysFiles ? new DoWorkEventHandler(_Worker_DoWork) : new DoWorkEventHandler(_OneDayWorker_DoWork);
                        // _IsThirtyDaysFiles picks both handlers together, so the work method and
                        // its completion handler always belong to the same transfer kind.
                        bw.RunWorkerCompleted += _IsThirtyDaysFiles ? new RunWorkerCompletedEventHandler(_Worker_RunWorkerCompleted) : new RunWorkerCompletedEventHandler(_Worker_OneDayRunWorkerCompleted);
                        bw.RunWorkerAsync(); //calling worker thread   
                    }
                }
            }
        }

        /// <summary>
        /// Method to Cancel the File Transfer operation.
        /// </summary>
        public void CancelFileTransfer()
        {
            // Does nothing when no transfer object has been created yet.
            if (TransferOperation != null)
            {
                TransferOperation.CancelFileTransfer();
            }
        }

        /// <summary>
        /// Raised when Cancel icon pressed.
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event Arguments</param>
        private void CancelLogOperation_Click(object sender, RoutedEventArgs e)
        {
            CancelOperation();            
        }

        /// <summary>
        /// Calls method to cancel file transfer operation.
        /// </summary>
        /// <returns></returns>
        private bool CancelOperation()
        {
            // Yes goes on with the cancel and the method returns true. No, or a dismissed box
            // (None), returns false and changes nothing.
            MessageBoxResults result = ProlinkMessageBox.Show(Context.ResourceProvider.GetString("AbortFileTransfer"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
            switch (result)
            {
                case MessageBoxResults.Yes:
                    // The abort is written only when a historian option is checked. A failed write
                    // is only logged, and the cancel still goes ahead.
                    if (HistorianThirtyDays.IsChecked == true || HistorianOneDay.IsChecked == true)
                    {
                        if (!StatusCode.IsGood(Context.Device.Write("AbortHOGFileWriteOperation", 1)))
                        {
                            log.Debug("ServiceFilesControl :: CancelLogOperation_Click() - Failed to write coil 527");
                        }
                    }
                    CancelLogOperation.IsEnabled = false;
                    // _IsStopped and IsOperationCancelled are set before the transfer is torn down
                    // below, so any transfer code that checks them sees the cancel.
                    _IsStopped = true;
                    ButtonDownloadAllFiles = true;
                    OneButtonVisibility = Visibility.Visible;
                    CancelButtonVisibility = Visibility.Collapsed;
                    TransferOperation.IsOperationCancelled = true;
                    CancelLogOperation.IsEnabled = false;
                    // Clearing the queue drops the log exports that were still waiting, so none of
                    // them start after the cancel.
                    ExportLogQueue.Clear();
                    // The 24-hour buffer is recognised by comparing the current file name with its
                    // localized resource string, so both must come from the same resource set.
                    if (_CurrentNameOfFile == Context.ResourceProvider.GetString("SMV24hourBuffer"))
                    {
                        Abort24HourBufferTransfer();
                    }
                    CancelOperationProgress();

                    break;

                case MessageBoxResults.None:
                case MessageBoxResults.No:
                    return false;
            }

            return true;
        }
        
        /// <summary>
        /// Despite its name, this only hides: both historian progress bars are collapsed, and
        /// nothing here shows them again.
        /// </summary>
        public void ShowHideProgressBar()
        {
            HistorianOneDaysProgress.Visibility = Visibility.Collapsed;
            HistorianThirtyDaysProgress.Visibility = Visibility.Collapsed;
        }

        public void CancelOperationProgress()
        {
            // Devices with type code 70 and software revision 120 or lower use the legacy cancel
            // sequence. Every other device takes the process or stream path below.
            if (Context.Device.Identity.DeviceTypeCode == 70 && Context.Device.Identity.SoftwareRevision <= 120)
                {
                    CancelOperationOld();
                }
                else
                {
                    if (TransferOperation != null)
                    {
                        if (TransferOperation.ProcessExists)
                        {
                            // J-file devices read through a file stream, and closing that stream
                            // stops the read. Other devices run a separate process whose ID is
                            // stored on the transfer object.
                            if (Context.Device.IsJFileDevice)
                            {
                                TransferOperation.fileStreamRead4700.Close();
                            }
                            else
                            {
                                try
                                {
                                    // GetProcessById throws when no process has that ID, for
                                    // example when the transfer has already ended. The catch below
                                    // then logs the error and the cancel goes on.
                                    Process p = Process.GetProcessById(TransferOperation.FileTransferProcessID);
                                    p.Refresh();                                   
                                    if (p != null)
                                    {
                                        if (!p.HasExited)
                                        {
                                            p.Kill();
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    log.Error(@"Process ID does not exists for current File transfer");
                                }
                            }

                            // The one-second pause lets the stopped transfer release the output
                            // file before the partial file named in the result collection is
                            // deleted from the selected folder.
                            System.Threading.Thread.Sleep(1000);
                            if ((TransferOperation.resultcollection != null) && (TransferOperation.resultcollection.Contains("CurrentFileTransferName")))
                            {
                                if ((TransferOperation.resultcollection["CurrentFileTransferName"].Value != null) && File.Exists(Path.Combine(folderDialog.SelectedPath, Convert.ToString(TransferOperation.resultcollection["CurrentFileTransferName"].Value))))
                                {
                                    File.Delete(Path.Combine(folderDialog.SelectedPath, Convert.ToString(TransferOperation.resultcollection["CurrentFileTransferName"].Value)));
                                }
                            }

                        }

                        // Cleared even when no process was running, so a later cancel does not try
                        // to stop the same transfer again.
                        TransferOperation.ProcessExists = false;

                    }
                }           
        }

        /// <summary>
        /// Old device implementation
        /// </summary>
        /// <returns></returns>
        public bool CancelOperationOld()
        {
            // When FileTranferApp is true nothing is written, and this initial value alone decides
            // the IsGood check below.
            StatusCode statusCode = (StatusCode)0u;
            

            if (!TransferOperation.FileTranferApp)
            {
                // The result of this first write is ignored. Only the second write's status
                // decides whether the kill and device reset below run.
                Context.Device.Write("CancelFileTransferOperation", true);
                statusCode = Context.Device.Write("CancelMultipleFileTransferOperation", true);
            }

            if (StatusCode.IsGood(statusCode))
            {
                // Looking the ID up in the process list first avoids the exception GetProcessById
                // would throw for a missing ID. The process can still exit in between, and the
                // catch covers that.
                if (Process.GetProcesses().Any(x => x.Id == TransferOperation.FileTransferProcessID))
                {
                    System.Diagnostics.Process processobj = System.Diagnostics.Process.GetProcessById(TransferOperation.FileTransferProcessID);
                    processobj.Refresh();
                    try
                    {
                        if (processobj != null)
                        {
                            if (!processobj.HasExited)
                            {
                                processobj.Kill();
                                // Waits until the killed process has fully exited, so the flags
                                // and device commands below are not sent while it still runs.
                                processobj.WaitForExit();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        log.Error("Process not found....");
                    }
                }
                TransferOperation.IsOperationCancelled = true;
                TransferOperation.CancelFileTransfer();
                TransferOperation.ProgressBarVisibility = Visibility.Collapsed;
                TransferOperation.ItemTransferStatusVisibility = Visibility.Collapsed;
                TransferOperation.IsFileTransferOperationinProgress = false;
               
                // Writes BlindUnitCommand 0x8002 until it returns Good, waiting 500 ms after each
                // failure. After 10 failures i reaches 10, and the 11th attempt goes to the else
                // branch whatever its status.
                System.Threading.Thread.Sleep(500);
                int i = 0;
                while (true)
                {
                    if (!(Context.Device.Write(@"BlindUnitCommand", 0x8002) == StatusCode.Good) && i < 10)
                    {
                        i++;
                        System.Threading.Thread.Sleep(500);
                    }
                    else
                    {
                        i = 0;
                        while (true)
                        {
                            // Reads of 0x15 or 24 wait 200 ms and read again without advancing i,
                            // so polling continues for as long as the register keeps returning one
                            // of them. A read of 0 ends the loop. Any other value is counted, so
                            // six such reads in a row end it when i has reached 5.
                            int fileException = Context.Device.ReadValue<int>(@"FileExceptionRegister");
                            if (fileException == 0x15 || fileException == 24)
                            {
                                System.Threading.Thread.Sleep(200);
                                
                                continue;
                            }
                            if (fileException == 0 || i >= 5)
                                break;
                            i++;
                        }
                        break;
                    }
                }
            }

            // This runs whatever the device status above was. After a one-second pause, the newest
            // file in the selected folder (by last write time) is deleted as the partial download.
            System.Threading.Thread.Sleep(1000);           
            var info = new DirectoryInfo(folderDialog.SelectedPath);
            var fileInfo = info.GetFiles().OrderByDescending(f => f.LastWriteTime).FirstOrDefault();

            if (fileInfo != null) 
            {
                File.Delete(Path.Combine(folderDialog.SelectedPath, Convert.ToString(fileInfo)));
            }

            // Always returns true, so the result does not show whether the device accepted the
            // cancel.
            return true;
        }
        

        /// <summary>
        /// This method is called from file management  to transfer single file from device.
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="Filename"></param>
        /// <param name="DestinationPath"></param>
        /// <returns></returns>
        public bool StartAlarmFileTransfer(string FilePath, string Filename, string DestinationPath)
        {
            // Invoke blocks until the dispatcher has run the method and then returns its bool, so
            // callers on any thread get the real result.
            if (!this.Dispatcher.CheckAccess())
            {
                return (bool)this.Dispatcher.Invoke(DispatcherPriority.Normal, new ServiceStartAlarmFileTransferDelegate(StartAlarmFileTransfer), FilePath, Filename, DestinationPath);
            }
            else
            {
                bool ErrorstatusCode = false;
                // A new transfer object replaces the shared TransferOperation, which the cancel
                // methods above then act on.
                TransferOperation = new FileTransferOperation(Context.Device);
                List<SDCardTreeViewItem> lstSDcarditems = TransferOperation.GetDirFileInfo(FilePath, "a:", true, out ErrorstatusCode, false);
                if (lstSDcarditems.Count > 0 && ErrorstatusCode)
                {
                    // The file must match by exact, case-sensitive name. When it is missing,
                    // nothing is transferred and the method returns false.
                    SDCardTreeViewItem tempItem = lstSDcarditems.Where(lst => lst.FileName == Filename).FirstOrDefault();

                    if (tempItem != null)
                    {
                        TransferOperation.DisplayFileName = false;

                        // The file-transfer-app path reuses the listing, reduced to just this one
                        // item. The other path reads the file directly into
                        // folderDialog.SelectedPath under the same name.
                        if (TransferOperation.FileTranferApp)
                        {
                            lstSDcarditems.Clear();
                            lstSDcarditems.Add(tempItem);
                            TransferOperation.ReadMultipleFile_FileTransferApp(FilePath, DestinationPath, lstSDcarditems, false, false);
                            
                        }
                        else
                        {
                            TransferOperation.ReadFile(FilePath + "\\", tempItem.FileName, tempItem.FileSizeInBytes, folderDialog.SelectedPath + "\\" + Filename);
                        }

                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            // True only means that the file was found and the read was started. The outcome of the
            // transfer itself is not checked here.
            return true;
        }


        /// <summary>
        /// This method is used to read the Sensor Serial Number.
        /// </summary>
        private void Read4200SNTimeZoneInformation()
        {
            // _DeviceInfo caches the serial number in slot 0 and the time-zone label in slot 1.
            // The device is read only while either slot is still empty, and the array must not be
            // null, which Close sets it to.
            if (_DeviceInfo[0] != null && _DeviceInfo[1] != null)
                return;

            ProLink.Core.ItemCollection itemsToRead = new ProLink.Core.ItemCollection();
            ItemValueResultCollection resultCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;


            itemsToRead.Add(new Item("SensorSerialNumber"));
            itemsToRead.Add(new Item("TimeZone"));


            // Both items are read in one request. When that request fails, nothing is cached and
            // the method returns early.
            if (!StatusCode.IsGood(Context.Device.Read(new OperationContext(), itemsToRead, out resultCollection, out diagnosticInfoCollection)))
            {
                log.Error("ServiceFileControl :: Read4200SNTimeZoneInformation : Failed to read the Sensor Serial Number and Time Zone.");
                return;
            }

            // A missing or null value falls back to "0" for the serial number and 0 for the time
            // zone.
            string _serialnumber = (resultCollection.Contains("SensorSerialNumber") && resultCollection["SensorSerialNumber"].Value != null) ? resultCollection["SensorSerialNumber"].Value.ToString() : "0";
            int _numbertimezone = (resultCollection.Contains("TimeZone") && resultCollection["TimeZone"].Value != null) ? Convert.ToInt16(resultCollection["TimeZone"].Value) : 0;
            // The numeric time zone is mapped to its label through the device's
            // FileTransferTimeZoneEnumeration, and the label is then localized with the device's
            // resource provider.
            EnumItemDefinition polledenumeration = Context.Device.NDDADeviceConfiguration.GetEnumeration("FileTransferTimeZoneEnumeration").GetItemMatchingValue(_numbertimezone);
            string readtimezonestring = Context.Device.ResourceProvider.GetString(polledenumeration.Label);

            _DeviceInfo[0] = _serialnumber;
            _DeviceInfo[1] = readtimezonestring;
            
        }

        public override void Close()
        {
            base.Close();
            // The cache is dropped after the base class has closed.
            _DeviceInfo = null;
        }

        #region Button Event Handlers
        /// <summary>
        /// Handler to download all files from current device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DownloadAllFiles_Checked(object sender, RoutedEventArgs e)
        {          
            // Clears every result and selection list from a previous run before the new selection
            // is counted.
            TransferOperation.UpdatedDirectoryContentList.Clear();
            _InvalidMessage = false;
            _IsValue = false;
            _SuccessfullTransferCollection.Clear();
            _NoofCheckBoxChecked.Clear();
            _FailedTransferCollection.Clear();
            _AvailableFiles.Clear(); 
            _IsStopped = false;
            OldImplementation = Visibility.Collapsed;
            //Setting the bool value = true to check all the options            
            bool IsCheckBoxChecked = true;

            // Each option is checked only when its grid is visible. No box is ever unchecked here,
            // so a box left checked from earlier is still counted below even if its grid is
            // hidden.
            if (SMVTwentyFourBufferGrid.Visibility == Visibility.Visible)
                SMVTwentyFourBuffer.IsChecked = IsCheckBoxChecked;
            if (AuditLogGrid.Visibility == Visibility.Visible)
                AuditLog.IsChecked = IsCheckBoxChecked;
            if (AlarmlogGrid.Visibility == Visibility.Visible)
                Alarmlog.IsChecked = IsCheckBoxChecked;
            // The two Smart Meter Verification boxes depend on the feature-set expression, not on
            // a grid's visibility.
            if (Context.Device.IsFeatureSetMatch("IsMeterVerificationFeatureLicensed And IsECPConnected"))
            {
                SmartVerificationlog.IsChecked = IsCheckBoxChecked;
                SMVLongTerm.IsChecked = IsCheckBoxChecked;
            }            
            if (FactoryConfigGrid.Visibility == Visibility.Visible)
                SaveFactoryDefaultConfiguration.IsChecked = IsCheckBoxChecked;
            if (AssertLogGrid.Visibility == Visibility.Visible)
                AssertLog.IsChecked = IsCheckBoxChecked;            
            if (SecurityGrid.Visibility == Visibility.Visible)
                SecurityLog.IsChecked = IsCheckBoxChecked;
            if (ServiceDumpGrid.Visibility == Visibility.Visible)
                ServiceDump.IsChecked = IsCheckBoxChecked;
            SaveLogOperation.IsEnabled = IsCheckBoxChecked;
            if (SupportCtcGrid.Visibility == Visibility.Visible)
                SupportContact.IsChecked = IsCheckBoxChecked;           

            //TotalizerLog - Not depending on visiblity
            TotalizerLog.IsChecked = IsCheckBoxChecked;

            if (TotalizerHistoryGrid.Visibility == Visibility.Visible)
                TotalizerHistory.IsChecked = IsCheckBoxChecked;
            // The EDS and GSD boxes need both the matching connection feature and device type code
            // 72 or 78.
            if (Context.Device.IsFeatureSetMatch("IsEthernetIPConnectionFeature"))
            {
                if (Context.Device.Identity.DeviceTypeCode == 72 || Context.Device.Identity.DeviceTypeCode == 78)
                    EthernetEDSFile.IsChecked = IsCheckBoxChecked;
            }            
            if (Context.Device.IsFeatureSetMatch("IsProfinetConnectionFeature"))
            {
                if (Context.Device.Identity.DeviceTypeCode == 72 || Context.Device.Identity.DeviceTypeCode == 78)
                    EthernetGSDFile.IsChecked = IsCheckBoxChecked;
            }
            if (HistorianThirtyDaysGrid.Visibility == Visibility.Visible)
                HistorianThirtyDays.IsChecked = IsCheckBoxChecked;
            if (HistorianOneDayGrid.Visibility == Visibility.Visible)
                HistorianOneDay.IsChecked = IsCheckBoxChecked;
            if (SSLCertificateGrid.Visibility == Visibility.Visible)
                GenerateSSLCertificate.IsChecked = IsCheckBoxChecked;

            AllServicceFiles.IsThreeState = false;


            /*Process to calculate total number file to be downloaded*/
            _NumberofFiles = 0;
            // Every checked box among these 17 adds one to the file count and its name to
            // _NoofCheckBoxChecked. Its display name goes to _AvailableFiles.
            foreach (var control in new Control[] { AuditLog, Alarmlog, HistorianThirtyDays, HistorianOneDay, TotalizerLog, TotalizerHistory, SMVLongTerm, SmartVerificationlog, SaveFactoryDefaultConfiguration, AssertLog, SupportContact, SecurityLog, ServiceDump, EthernetEDSFile, EthernetGSDFile, GenerateSSLCertificate, SMVTwentyFourBuffer })
            {
                //Lets find the corresponding checkbox
                CheckBox chkbx = control as CheckBox;

                if (Convert.ToBoolean(chkbx.IsChecked))
                {
                    _NumberofFiles += 1;
                    _NoofCheckBoxChecked.Add(control.Name);

                    // For the EDS, GSD and SSL options, device type 78 uses the _1600E resource
                    // keys, while other types use the keys written in each case. Every other box
                    // uses its own control name as the resource key.
                    switch (control.Name)
                    {
                        case "EthernetEDSFile":
                            if (Context.Device.Identity.DeviceTypeCode != 78)
                                _AvailableFiles.Add(Context.ResourceProvider.GetString("EthernetEDSFile"));
                            else
                                _AvailableFiles.Add(Context.ResourceProvider.GetString("EthernetEDSFile_1600E"));
                            break;
                        case "EthernetGSDFile":
                            if (Context.Device.Identity.DeviceTypeCode != 78)
                                _AvailableFiles.Add(Context.ResourceProvider.GetString("EthernetEDSFile"));
                            else
                                _AvailableFiles.Add(Context.ResourceProvider.GetString("EthernetGSDFile_1600E"));
                            break;
                        case "GenerateSSLCertificate":
                            if (Context.Device.Identity.DeviceTypeCode != 78)
                                _AvailableFiles.Add(Context.ResourceProvider.GetString("GenerateSSLCertificate"));
                            else
                                _AvailableFiles.Add(Context.ResourceProvider.GetString("GenerateSSLCertificate_1600E"));
                            break;
                        default:
                            _AvailableFiles.Add(Context.ResourceProvider.GetString(chkbx.Name.ToString()));
                            break;
                    }
                }
            }

            _IndividualPercent = 0;
            // Integer division gives each file's share of the progress. For example, 17 files give
            // 5 and 3 files give 33. The count is at least 1, because TotalizerLog is checked
            // above and is in the list.
            _IndividualPercent = 100 / _NumberofFiles;

            //Call export log & export axis sequentially
            SaveLogOperation_Click(sender, e);
        }
        /// <summary>
        /// Does the same as CancelLogOperation_Click, and the result of the prompt is ignored.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            CancelOperation();
        }
        #endregion

        #region Private methods
        #region Launch ProcessVizInstance     
        /// <summary>
        /// To Launch Process Viz instance
        /// </summary>
        private void LaunchProcessViz()
        {
            // Any failed transfer leads to an error prompt before opening. With no failures, a
            // _TimeDiff greater than 2 leads to an information prompt, and otherwise ProcessViz
            // opens with no prompt.
            if (_FailedTransferCollection.Count > 0)
            {
                if (ProlinkMessageBox.Show(Context.ResourceProvider.GetString("FileTransferErrorMessage"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Error) == MessageBoxResults.Yes)
                {
                    OpenProcessVizInstance(); 
                }
            }
            else if (_TimeDiff > 2)
            {
                if (ProlinkMessageBox.Show(Context.ResourceProvider.GetString("OpenProcessVizPopupmessage"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information) == MessageBoxResults.Yes)
                {
                    OpenProcessVizInstance();
                }
            }
            else
            {
                OpenProcessVizInstance();
            }
        }

        private void OpenProcessVizInstance()
        {
            //To Launch visualization application instance           
            string visualizationPath = Core.Util.ProLinkPath.ProcessVizPath;

            // When the executable is missing, both ProcessViz checkboxes are unchecked and
            // disabled, so the user cannot ask for a launch again in this control.
            if (!File.Exists(visualizationPath))
            {
                ProlinkMessageBox.Show(Context.ResourceProvider.GetString("ProcessVizUnavailable"), "ProLinkIII", MessageBoxButtons.OK, MessageBoxImage.Information);

                this.AdditionalOptionsProcessVizCheckBox.IsEnabled = false;
                this.AdditionalOptionsProcessVizCheckBox.IsChecked = false;
                this.DownloadAllFilesProcessVizCheckBox.IsEnabled = false;
                this.DownloadAllFilesProcessVizCheckBox.IsChecked = false;
                return;
            }
           //Blocking Launch of Processviz with warning

           MessageBoxResults result = MessageBoxResults.None;  
           long obtainSpace = ProcessVizRestrictions.GetStorageInformation();

           // Below 500 the user must confirm with OK, and above 500 it goes ahead without asking.
           // A value of exactly 500 shows no prompt and launches nothing, because neither test
           // holds.
           if (obtainSpace < 500)
           {
               result = ProlinkMessageBox.Show(string.Format(Context.ResourceProvider.GetString("MemoryLimitExceed"),obtainSpace), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Error);
           }
           if (result == MessageBoxResults.OK || obtainSpace > 500)
           {
               if (!(string.IsNullOrEmpty(Core.Util.ProLinkPath.ProcessVizPath)))
               {
                   // With no ProcessViz running, a new instance is started. Otherwise the folder
                   // path is offered to the running instances through the pipe.
                   Process[] prs = Process.GetProcessesByName("ProcessViz");
                   string strPID = string.Empty;
                   bool flag = true;

               //If no ProcessViz has not been launched, launch an instance.
                  if (prs.Length == 0)
                  {
                      using (Process proc = new Process())
                      {
                          // The new instance gets two seconds to start. The selected folder path
                          // is then sent over the pipe named LaunchDataVizFromProLinkPipe.
                          // Disposing proc only releases the Process object, and the started
                          // application keeps running.
                          proc.StartInfo.FileName = visualizationPath;
                          proc.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                          proc.Start();
                          Thread.Sleep(2000);
                          PipeClient.Send(Context.ResourceProvider, folderDialog.SelectedPath, "LaunchDataVizFromProLinkPipe", 6000, out strPID, out flag, false);

                      }
                  }
                  else
                  {
                   //If any ProcessViz already launched, including any hidden ProcessViz instances.                  
                      for (int i = prs.Length; i > 0; i--)
                      {
                         // The loop runs at most once for each running ProcessViz, but each pass
                         // uses the same pipe rather than a particular process. A false flag stops
                         // it, and a returned PID brings that process to the front and ends it.
                         PipeClient.Send(Context.ResourceProvider, folderDialog.SelectedPath, "LaunchDataVizFromProLinkPipe", 6000, out strPID, out flag,false);
                       
                      if (!flag)
                          break;

                      if (!string.IsNullOrEmpty(strPID))
                      {
                          int pid = 0;
                          // When strPID does not parse, pid stays 0 and that value is passed on.
                          int.TryParse(strPID, out pid);
                          ForegroundSettings.BringApplicationFront("ProcessViz", pid);
                          break;
                      }
                    }
                }
               }
           }
        }

        public bool IsInstanceWithData(string processVizPath)
        {
            int pid = 0;
            // The settings file is expected next to the executable, under the name Settings.ini.
            string settingsPath = processVizPath.Replace("ProcessViz.exe","Settings.ini");
            List<string> instancesWithData = new List<string>();

            string[] Instances = ApplicationSettings.ReadValue("Instances", settingsPath);
            // Each entry's first comma field is used as a key into the same section. The second
            // comma field of the value found there is read as a process ID, for example "key,1234"
            // gives 1234. Only entries whose process is still running are kept.
            foreach (string instance in Instances)
            {
                if (!string.IsNullOrEmpty(instance))
                {
                    string GUID = instance.Split(',')[0];
                    string instanceValue = ApplicationSettings.ReadValue("Instances", GUID, settingsPath);
                    if (!string.IsNullOrEmpty(instanceValue))
                    {
                        // A value without a comma throws here, because index 1 does not exist.
                        int.TryParse(instanceValue.Split(',')[1], out pid);
                        if (ForegroundSettings.ProcessExists(pid))
                            instancesWithData.Add(instanceValue);
                    }  
                }
            }
            if (instancesWithData.Count > 0)
            {
                // Entries that contain "*" are skipped. The last remaining entry is chosen, and
                // Any above guarantees there is one, so LastOrDefault does not return null.
                if (instancesWithData.Select(x => x).ToList().Any(x => !x.Contains("*")))
                {
                    pid = 0;
                    var instance = instancesWithData.Select(first => first).ToList().Where(first => !first.Contains("*")).LastOrDefault().ToString();
                    if (!string.IsNullOrEmpty(instance))
                    {
                        int.TryParse(instance.Split(',')[1], out pid);
                        // Brings the chosen process to the front and returns true. The method
                        // returns false when no running entry without "*" is found.
                        ForegroundSettings.BringApplicationFront("ProcessViz", pid);
                        return true;
                    }
                }
            }
            return false;
        } 
        #endregion       
        #endregion
    }
}
