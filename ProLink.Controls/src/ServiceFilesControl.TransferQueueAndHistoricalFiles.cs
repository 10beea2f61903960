/*
 * Exports a queue of service files from a connected device, one item per call, on the UI thread.
 * BeginTransfer takes the next checkbox from ExportLogQueue and maps it to a device command and a
 * file name. It writes and polls that command, then starts a timer that continues the read.
 * Historian items go instead to the one-day or thirty-day routine. That routine has the device
 * write EDC files to its SD card, polls progress on a BackgroundWorker and transfers the files
 * that appeared since a baseline listing. Failure paths call BeginTransfer again to move to the
 * next item. An empty queue ends the run through ResumeSubscription, which restarts subscriptions,
 * re-enables the controls and reports the result. HistorianConvertor.isHistorianTransfered is
 * shared state that defers historian conversion to the following BeginTransfer call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Unity;
using ProLink.Core;
using ProLink.Infrastructure;
using ProLink.Controls;
using System.Windows.Controls.Primitives;
using ProLink.MessageBox;
using ProLink.Core.Util;
using Microsoft.Win32;


namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ServiceFilesControl.xaml
    /// </summary>
    public partial class ServiceFilesControl : ProLinkDataControl
    {
        /// <summary>
        /// Handles one queued item per call and depends on completion or failure paths to call it
        /// again. With an empty queue it finishes the run. It reads and writes controls, so a call
        /// from another thread is re-run on the UI thread through the Dispatcher.
        /// </summary>
        public void BeginTransfer()
        {

            // Marks the device as busy with a file transfer; ResumeSubscription clears the same
            // flag. When the flag holder is null, nothing is marked.
            if (Context.Device.IsFileTransferOperation != null)
            {
                Context.Device.IsFileTransferOperation.FileTransferOperationStatus = true;
            }            
            // Pauses before each item: 1 ms when BaudRateEnch4700 returns true, otherwise 1 s.
            // This sleep comes before the thread check, so a call from a background thread sleeps
            // here and again when the Dispatcher re-runs the method.
            if(TransferOperation.BaudRateEnch4700())
                {
                    Thread.Sleep(1);
                }
            else
               { Thread.Sleep(1000);}
            string strControlName = string.Empty;
            if (Dispatcher.CheckAccess())
            {
                if (ExportLogQueue.Count > 0)
                {
                    //There are files to transfer, so start up the next one.
                    var checkbox = ExportLogQueue.Dequeue() as CheckBox;

                    if (checkbox != null)
                    {
                        // The checkbox name is published to TransferOperation. It also selects the
                        // historian branches and the file-name resource further down.
                        strControlName = checkbox.Name;

                        TransferOperation.CurrentSelectedCheckbox = strControlName;
                    }

                    //If it's a CheckBox, we can get the executecommand from the command paramater 
                    //for the assoicated command.
                    string executecommand = string.Empty;
                    // ExportWriteCoilItems maps each queueable checkbox to the device command it
                    // triggers. The same command string is matched later against ExportFilename in
                    // LstServiceFileTarnsfer. A checkbox missing from the map makes the indexer
                    // throw KeyNotFoundException.
                    executecommand = ExportWriteCoilItems[checkbox];

                    //Set the filetype ...
                    switch (checkbox.Name)
                    {
                        // Three checkboxes take an alternate resource string when the device type
                        // code is 78. Every other checkbox uses its own name as the resource key
                        // for _FileName.
                        case "EthernetEDSFile":
                            //[MMR] EDS file names are incorrect in the 1600e
                            _FileName = ((Device)Context.Device).Identity.DeviceTypeCode == 78 ? Context.ResourceProvider.GetString("EthernetEDSFile_1600E") : Context.ResourceProvider.GetString("EthernetEDSFile");
                            break;
                        case "EthernetGSDFile":
                            //[MMR] GSD file names are incorrect in the 1600e
                            _FileName = ((Device)Context.Device).Identity.DeviceTypeCode == 78 ? Context.ResourceProvider.GetString("EthernetGSDFile_1600E") : Context.ResourceProvider.GetString("EthernetGSDFile");
                            break;
                        case "GenerateSSLCertificate":
                            _FileName = ((Device)Context.Device).Identity.DeviceTypeCode == 78 ? Context.ResourceProvider.GetString("GenerateSSLCertificate_1600E") : Context.ResourceProvider.GetString("GenerateSSLCertificate");
                            break;
                        default:
                            _FileName = Context.ResourceProvider.GetString(checkbox.Name);
                            break;
                    }

                    //If it's the configuration, then we need to set the file and type and check for status
                    if (executecommand == "SaveConfigFile")
                    {
                        // For a configuration save, the file name and type are written before the
                        // SaveConfigFile command is set below.
                        Context.Device.Write("ConfigFileFileName", "service");
                        Context.Device.Write("ConfigFileType", 7);
                    }

                    //If we have information from a CSV (from a device that doesn't have the log)
                    //we'll write that out now.
                    if (HistorianConvertor.isHistorianTransfered)
                    {
                        // Runs a conversion deferred from the previous historian item before this
                        // item starts. The returned value replaces the flag, so the flag stays set
                        // only while ConvertHistorian returns true.
                        HistorianConvertor.isHistorianTransfered = HistorianConvertor.ConvertHistorian(folderDialog.SelectedPath, _DeviceInfo, ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode);
                    }

                    //Special case 30 days...
                    if (strControlName == "HistorianThirtyDays")
                    {
                        // When the operation is cancelled, nothing is started for this item in
                        // this call.
                        if (!TransferOperation.IsOperationCancelled)
                        {
                            HistorianThirtyDaysProgressTxt.Text = Context.ResourceProvider.GetString("PreparingToFileTransfer");
                            // Blocks on device writes and polls, then either starts a worker or
                            // calls BeginTransfer itself; its return value is ignored here.
                            HistoricalThirtyDaysControl();
                            //4200SN Change the timezone information
                            if (_DeviceTypeCode == 75 || _DeviceTypeCode == 76 || _DeviceTypeCode == 79)
                            {

                                // For device type codes 75, 76 and 79, the time zone is read and
                                // the conversion flag is raised. ConvertHistorian then runs at the
                                // start of the next BeginTransfer call, whether that call
                                // processes another item or finds the queue empty.
                                Read4200SNTimeZoneInformation();
                                HistorianConvertor.isHistorianTransfered = true;
                            }

                        }
                    }
                    else if (strControlName == "HistorianOneDay")
                    {
                        if (!TransferOperation.IsOperationCancelled)
                        {
                            HistorianOneDaysProgressTxt.Text = Context.ResourceProvider.GetString("PreparingToFileTransfer");
                            // Same flow as the thirty-day branch, using the one-day routine and
                            // its progress text.
                            HistoricalOneDaysControl();
                            //4200SN Change the timezone information
                            if (_DeviceTypeCode == 75 || _DeviceTypeCode == 76 || _DeviceTypeCode == 79)
                            {
                               
                                Read4200SNTimeZoneInformation();
                                HistorianConvertor.isHistorianTransfered = true;
                            }

                        }
                    }
                    else
                    {
                        //Write out the action that instructs the IPC to get the file data...
                        int statusCounter = 0;
                        // These six commands skip both the command write and the read-back polling
                        // and go straight to the transfer lookup.
                        if (executecommand != "SupportContact" && executecommand != "GenerateSSLCertificate" && executecommand != "SaveFactoryDefaultCfg" && executecommand != "SMVTwentyFourBuffer" && executecommand != "EthernetEDSFile" && executecommand != "EthernetGSDFile")
                        {
                            // Allows up to four writes. After the first write the counter is 1,
                            // and a failed write loops while the counter is at most 3. After the
                            // fourth attempt the counter is 4, and the loop ends whatever the
                            // result. The last status stays in code.
                            do
                            {
                                //Creating delay before writing the coild address on 2400S product
                                if(TransferOperation.BaudRateEnch4700())
                                {
                                    // Both branches come to the same delay: 1 ms when
                                    // BaudRateEnch4700 is true, 2 s otherwise.
                                    Thread.Sleep(TransferOperation.BaudRateEnch4700() ? 1 : 2000);
                                }
                                else
                                    Thread.Sleep(2000);
                                code = Context.Device.Write(executecommand, 1);

                                statusCounter++;
                            } while (!StatusCode.IsGood(code) && statusCounter <= 3);
                        }

                        //If we're going to save configuration, it can take a while.
                        //so instead of using the readvalue to get the file data, we'll
                        //check it's operation status...
                        if (executecommand == "SaveConfigFile") //Configuration
                        {
                            //We need to make sure we're not already writing the configuration and are actually ready to do so...
                            int iFileStatus = 0, iFileProgress = 0;

                            // Polls status and progress back to back with no delay. The loop
                            // leaves as soon as status reads anything other than 2, or when
                            // progress reaches 100 while status is 2.
                            do
                            {
                                iFileStatus = Context.Device.ReadValue<int>("ConfigFileStatus");
                                iFileProgress = Context.Device.ReadValue<int>("ConfigFileProgress");
                                if (iFileStatus != 2)
                                {
                                    break;
                                }
                            } while (iFileProgress != 100);//success
                        }
                        else if (executecommand != "SupportContact" && executecommand != "GenerateSSLCertificate" && executecommand != "SaveFactoryDefaultCfg" && executecommand != "SMVTwentyFourBuffer" && executecommand != "EthernetEDSFile" && executecommand != "EthernetGSDFile")
                        {
                            // Seeding value with 1 makes the loop body run at least once. The loop
                            // repeats while the read-back command value is 1 or a true boolean;
                            // Convert.ToString(true) gives "True", hence the ToLower. It ends when
                            // the device returns anything else, such as 0, or when a read fails or
                            // returns null.
                            object value = 1;
                            //Loop at write/assert coil until the instruction to transfer the log file has been done
                            //If value == 0, we're done, so we want to exit this loop...

                            while (Convert.ToString(value) == "1" || Convert.ToString(value).ToLower() == "true")
                            {
                                if(TransferOperation.BaudRateEnch4700())
                                {
                                    Thread.Sleep(TransferOperation.BaudRateEnch4700() ? 1 : 1000);
                                }
                                else
                                    Thread.Sleep(1000);

                                // Each read follows a 1 ms or 1 s pause, chosen the same way as
                                // the write delay above.
                                if (StatusCode.IsGood(Context.Device.Read(executecommand, out value)) == false || value == null)
                                {
                                    //failed to read back what we wrote out, so time to break out of the loop and attempt again.
                                    break;
                                }
                            }
                        }

                        // Finds the transfer record whose ExportFilename equals this item's
                        // command. FirstOrDefault yields null when there is none, and then no
                        // timer is started for this item.
                        ServiceFiletransfer = LstServiceFileTarnsfer.Where(lst => lst.ExportFilename == ExportWriteCoilItems[checkbox]).FirstOrDefault();

                        if (ServiceFiletransfer != null && !TransferOperation.IsOperationCancelled)
                        {
                            ServiceFiletransfer.StatusmessageControlname.Text = Context.ResourceProvider.GetString("PreparingToFileTransfer");
                            // For totalizer history on device type codes 70, 72, 74 and 78, the
                            // output file name is rebuilt from the device tag. If the tag read
                            // returns null, the existing name is kept.
                            if (ServiceFiletransfer.ExportFilename == "TotalizerHistory") //Totalizer Log
                            {
                                //Get Tag String from device for renaming required.
                                if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 72 ||
                                    ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 70
                                    || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 74
                                    || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 78)
                                {
                                    var valueTagString = Context.Device.ReadValue<string>("Tag_Str8");
                                    if (valueTagString != null)
                                    {
                                        // Each character outside ASCII letters and digits becomes
                                        // 'x'. For example, the tag "FT-101 A" gives
                                        // "FTx101xA_TotHist.csv".
                                        ServiceFiletransfer.Filename = Regex.Replace(valueTagString, "[^a-zA-Z0-9]", "x") + "_TotHist.csv";
                                    }
                                }
                            }

                            // The file read continues in _Timer_Elapsed after 1 s or 5 s,
                            // depending on BaudRateEnch4700. System.Timers.Timer raises Elapsed on
                            // a thread-pool thread and repeats by default, so the handler runs off
                            // the UI thread.
                            System.Timers.Timer newWriteTimer;
                            if (TransferOperation.BaudRateEnch4700())
                            {
                                newWriteTimer = new System.Timers.Timer(1000);
                            }
                            else
                                newWriteTimer = new System.Timers.Timer(5000);
                            newWriteTimer.Elapsed += new System.Timers.ElapsedEventHandler(_Timer_Elapsed);
                            newWriteTimer.Start();
                        }
                    }
                }
                else
                {
                    // The queue is empty. A cancelled run shows the aborted status and both
                    // follow-up messages; this path does not call ResumeSubscription.
                    if (TransferOperation.IsOperationCancelled)
                    {
                        FileTransferAbortedStatus();
                        ShowUnableTransferMessage();
                        ShowInvalidFormatMessage();
                    }
                    else
                    {


                        //If the 30 day test is still running and we're supposed to
                        if (HistorianConvertor.isHistorianTransfered)
                        {
                            // Runs the conversion deferred by the last historian item before
                            // subscriptions resume.
                            HistorianConvertor.isHistorianTransfered = HistorianConvertor.ConvertHistorian(folderDialog.SelectedPath, _DeviceInfo, ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode);
                        }

                        //finally allow the subscriptions to take-over again.
                        ResumeSubscription();
                    }
                }
            }
            else
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ServiceBeginTransferDelegate(BeginTransfer));
        }

       
        /// <summary>
        /// Ends the transfer session in three steps: it closes the transfer through
        /// TransferOperation, restarts device subscriptions and clears the busy flag set in
        /// BeginTransfer. These steps run even when ConditionArchive is true; that case skips all
        /// UI restoration.
        /// </summary>
        public void ResumeSubscription()
        {

            TransferOperation.ExcuteCloseCommand();
            Context.Device.StartAllSubscription();
            if (Context.Device.IsFileTransferOperation != null)
            {
                Context.Device.IsFileTransferOperation.FileTransferOperationStatus = false;
            }
            if (!ConditionArchive)
            {
                // Re-enables every export checkbox along with the save and download-all controls
                // for the next run.
                SaveLogOperation.IsEnabled = true;
                AllServicceFiles.IsEnabled = true;
                AuditLog.IsEnabled = true;
                Alarmlog.IsEnabled = true;
                SMVLongTerm.IsEnabled = true;
                SmartVerificationlog.IsEnabled = true;
                SaveFactoryDefaultConfiguration.IsEnabled = true;
                AssertLog.IsEnabled = true;
                ServiceDump.IsEnabled = true;
                SecurityLog.IsEnabled = true;
                HistorianThirtyDays.IsEnabled = true;
                HistorianOneDay.IsEnabled = true;
                TotalizerLog.IsEnabled = true;
                TotalizerHistory.IsEnabled = true;

                SupportContact.IsEnabled = true;
                EthernetEDSFile.IsEnabled = true;
                EthernetGSDFile.IsEnabled = true;
                GenerateSSLCertificate.IsEnabled = true;
                SMVTwentyFourBuffer.IsEnabled = true;

                // Switches the buttons back to the idle layout: download-all enabled, single
                // button shown, cancel hidden.
                ButtonDownloadAllFiles = true;
                OneButtonVisibility = Visibility.Visible;
                CancelButtonVisibility = Visibility.Collapsed;

                // Stores the elapsed minutes of the run; for example, a run from 10:00:00 to
                // 10:07:30 gives 7.5. The process-viz checkboxes are re-enabled only when the
                // _ProcessVizPath file exists.
                if (_ProcessVizPath != null && File.Exists(_ProcessVizPath))
                {
                    _EndTime = DateTime.Now;
                    _TimeDiff = _EndTime.Subtract(_StartTime).TotalMinutes;

					DownloadAllFilesProcessVizCheckBox.IsEnabled = AdditionalOptionsProcessVizCheckBox.IsEnabled = true;
				}
                
                // In the download-all layout, a stopped run shows the stop status with progress 0
                // and hides the error list. Otherwise progress is set to 100 with the success
                // text, and device type codes 76 and 79 also clear TextStatus.
                if (DownloadAllFilesVisiblity == Visibility.Visible)
                {

                    if (_IsStopped)
                    {
                        TextStatus.Text = string.Empty;
                        CompleteStatus.Value = 0;
                        CurrentFileTransfer.Text = Context.ResourceProvider.GetString("DeviceStatus") + ": " + Context.ResourceProvider.GetString("FileTransferStop");
                        lstErrorList.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 76 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 79)
                        {
                            TextStatus.Text = string.Empty;
                        }
                        CompleteStatus.Value = 100;
                        CurrentFileTransfer.Text = Context.ResourceProvider.GetString("DeviceStatus") + ": " + Context.ResourceProvider.GetString("FileTransferSucessfully");
                    }
                }

                // Each follow-up message is skipped once its flag is set.
                if (!_IsValue)
                {
                    ShowUnableTransferMessage();
                }
                if (!_InvalidMessage)
                {
                    ShowInvalidFormatMessage();
                }

                CancelLogOperation.IsEnabled = false;
            }
        }
        /// <summary>
        /// Decides after a run whether to launch the process visualizer. The branch for the visible
        /// layout copies its process-viz checkbox state to the other layout's box. A launch needs
        /// _IsValue and _InvalidMessage both false and at least one successful item among the
        /// HistorianThirtyDay, HistorianOneDay, TotalizerHistory and SMV24hourBuffer resource
        /// names. Otherwise a warning is shown and _InvalidMessage is set, so later calls in the
        /// same state skip it.
        /// </summary>
        private void ShowInvalidFormatMessage()
        {
            if (DownloadAllFilesVisiblity == Visibility.Visible)
            {
                if (DownloadAllFilesProcessVizCheckBox.IsChecked == true)
                {
                    AdditionalOptionsProcessVizCheckBox.IsChecked = true;
                    if (!_IsValue && !_InvalidMessage)
                    {
                        if (_SuccessfullTransferCollection.Contains(Context.ResourceProvider.GetString("HistorianThirtyDay")) || _SuccessfullTransferCollection.Contains(Context.ResourceProvider.GetString("HistorianOneDay"))
                          || _SuccessfullTransferCollection.Contains(Context.ResourceProvider.GetString("TotalizerHistory")) || _SuccessfullTransferCollection.Contains(Context.ResourceProvider.GetString("SMV24hourBuffer")))
                        {
                            LaunchProcessViz();

                        }
                        else
                        {
                            _InvalidMessage = true;
                            ProlinkMessageBox.Show(Context.ResourceProvider.GetString("FileFormatInvalid"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                        }
                    }
                }
                else
                {
                    // Clearing the download-all process-viz box also clears the additional-options
                    // box.
                    AdditionalOptionsProcessVizCheckBox.IsChecked = false;
                }
            }

            // Same decision for the other layout, with the roles of the two checkboxes swapped.
            if (OldImplementation == Visibility.Visible)
            {
                if (AdditionalOptionsProcessVizCheckBox.IsChecked == true)
                {
                    DownloadAllFilesProcessVizCheckBox.IsChecked = true;
                    if (!_IsValue && !_InvalidMessage)
                    {
                        if (_SuccessfullTransferCollection.Contains(Context.ResourceProvider.GetString("HistorianThirtyDay")) || _SuccessfullTransferCollection.Contains(Context.ResourceProvider.GetString("HistorianOneDay"))
                         || _SuccessfullTransferCollection.Contains(Context.ResourceProvider.GetString("TotalizerHistory")) || _SuccessfullTransferCollection.Contains(Context.ResourceProvider.GetString("SMV24hourBuffer")))
                        {
                        LaunchProcessViz();
                        }
                        else
                        {
                            _InvalidMessage = true;
                            ProlinkMessageBox.Show(Context.ResourceProvider.GetString("FileFormatInvalid"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                        }
                    }
                    else
                    {
                        // When the flags block the launch, the download-all box is cleared while
                        // the additional-options box stays checked.
                        DownloadAllFilesProcessVizCheckBox.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Has the device write one day of historian files onto its SD card and then polls the
        /// result on a BackgroundWorker. It returns false only when cancellation is seen after the
        /// write trigger. Every other path returns true, including the failure paths, which call
        /// BeginTransfer or FileTransferAbortedStatus.
        /// </summary>
        private bool HistoricalOneDaysControl()
        {
            bool isSDCardfound = false;
            // False marks the one-day range; HistoricalThirtyDaysControl sets the same field to
            // true.
            _IsThirtyDaysFiles = false;
            int i = 0;
            // Resets the baseline listing that the completion handler compares against.
            lstSDCarditems = new List<SDCardTreeViewItem>();

            ItemValueCollection writeValues = new ItemValueCollection();
            ItemResultCollection results = new ItemResultCollection();
            DiagnosticInfoCollection diagnostics = new DiagnosticInfoCollection();
            ItemValue itemValue = null;
            // If TransmitterDate is empty, "0" or unparseable, no start date or time is written.
            // In that case the device receives only the write type, requested span and estimate
            // values.
            string s = Context.Device.ReadValue<string>("TransmitterDate");
            DateTime transDate;
            if (!string.IsNullOrEmpty(s) && s != "0")
            {
                if (DateTime.TryParse(s, out transDate))
                {
                    // Moves the start back by one day and keeps the time of day. A time of
                    // 14:30:00 is written as "14:30:00" through TimeOfDay; the date uses
                    // Convert.ToString, which formats with the current culture.
                    transDate = transDate.AddDays(-1);

                    itemValue = new ItemValue("EDCFileStartDate", Convert.ToString(transDate));
                    writeValues.Add(itemValue);

                    itemValue = new ItemValue("EDCFileStartTimeStamp", transDate.TimeOfDay.ToString());
                    writeValues.Add(itemValue);
                }
            }
            itemValue = new ItemValue("EDCFileWriteType", 2);
            writeValues.Add(itemValue);


            // The requested span is sent as a raw value: 24 for device type code 75, 2 for any
            // other.
            if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 75)
            {
                //4200 - 24 Hours write
                itemValue = new ItemValue("DaysRequestedForEDC", 24);
            }
            else
            {
                //1600 - 2 days write
                itemValue = new ItemValue("DaysRequestedForEDC", 2);
            }

            writeValues.Add(itemValue);

            itemValue = new ItemValue("EstimateEDCFiles", 1);
            writeValues.Add(itemValue);

            // Writes the whole batch in one call at below-normal IO priority. Retries count as in
            // BeginTransfer, with up to four attempts and a 1 ms or 2 s delay before each.
            do
            {
                //Creating delay before writing the coild address on 2400S product
                Thread.Sleep(TransferOperation.BaudRateEnch4700() ? 1 : 2000);
                code = Context.Device.Write(new OperationContext(IOPriority.BelowNormal), writeValues, out results, out diagnostics);
                i++;
            } while (!StatusCode.IsGood(code) && (i <= 3));



            if (StatusCode.IsGood(code))
            {
                // Takes the baseline listing of "a:" after the setup write but before the
                // WriteEDCFiles trigger. The completion handler treats any file missing from this
                // snapshot as new. An empty listing is retried once after 2 s.
                lstSDCarditems = TransferOperation.GetDirFileInfo("a:", "a:", true, out isSDCardfound, true);

                if (lstSDCarditems.Count == 0)
                {
                    // delay for 2 sec for HGC to create new files after write
                    Thread.Sleep(2000);
                    lstSDCarditems = TransferOperation.GetDirFileInfo("a:", "a:", true, out isSDCardfound, true);
                }
                // Both operands are evaluated, and the trigger needs a non-empty listing and a
                // found card.
                if (lstSDCarditems.Count > 0 & isSDCardfound)
                {

                    // If this trigger write fails, no worker is started and the queue moves on
                    // to the next file.
                    if (StatusCode.IsGood(Context.Device.Write("WriteEDCFiles", 1)))
                    {
                        // After the trigger, waits 1 ms or 3 s. It then polls WriteEDCFiles once
                        // per second on the calling thread, and the loop ends only when the value
                        // reads 0.
                        Thread.Sleep(TransferOperation.BaudRateEnch4700() ? 1 : 3000);
                        while (true)
                        {
                            if (Context.Device.ReadValue<short>("WriteEDCFiles") == 0)
                            {
                                break;
                            }
                            Thread.Sleep(1000);
                        }

                        // Cancellation is checked only after the trigger clears. This path returns
                        // without calling BeginTransfer.
                        if (TransferOperation.IsOperationCancelled)
                        {
                            FileTransferAbortedStatus();
                            return false;
                        }
                        
                        // Start the time-consuming operation in a background thread.
                        BackgroundWorker OneDayWorker = new BackgroundWorker()
                        {
                            //Specify that the background worker supports progress reporting.
                            WorkerReportsProgress = true,
                            //Indicate that the background worker supports cancellation.
                            WorkerSupportsCancellation = true
                        };
                        OneDayWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_Worker_OneDayRunWorkerCompleted);
                        OneDayWorker.DoWork += new DoWorkEventHandler(_OneDayWorker_DoWork);

                        OneDayWorker.RunWorkerAsync();
                    }
                    else
                    {
                        if (!TransferOperation.IsOperationCancelled)
                        {
                            HistorianOneDaysProgressTxt.Text = Context.ResourceProvider.GetString("HistorianFIlesNotTransferredMessage");
                            ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("HistorianFIlesNotTransferredMessage") + " " + Context.ResourceProvider.GetString("FileName") + ": " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                        }
                        // Moves on to the next queued item. This call nests inside the
                        // BeginTransfer call that started this item.
                        BeginTransfer();
                    }

                }
                else
                {
                    // The listing failed or no card was found: the aborted status is shown and the
                    // queue is not advanced.
                    log.Error("ServiceFileControl.cs :: HistoricalOneDaysControl() : Failed to get the Directory File Information");
                    FileTransferAbortedStatus();
                }
            }
            else
            {
                // The setup write failed after four attempts. An error row is added unless the run
                // is cancelled, and the queue moves on in both cases.
                if (!TransferOperation.IsOperationCancelled)
                {

                    HistorianOneDaysProgressTxt.Text = Context.ResourceProvider.GetString("HistorianFIlesNotTransferredMessage");
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("HistorianFIlesNotTransferredMessage") + " " + Context.ResourceProvider.GetString("FileName") + ": " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }
                BeginTransfer();
            }
            return true;
        }

        /// <summary>
        /// Polls the device's EDC write status in the background and reports a boolean through
        /// e.Result to _Worker_OneDayRunWorkerCompleted. Device type codes 76 and 79 skip polling
        /// and report success. Progress goes to HogServicesettings properties rather than to
        /// controls.
        /// </summary>
        private void _OneDayWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool isSucess = false;
            if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 76 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 79)
            {
                isSucess = true;
            }
            else
            {
                do
                {
                    ushort lastWriteStatus = Context.Device.ReadValue<ushort>("EDCFilesWriteStatus");
                    // Status 1 and 3 end the loop with failure and status 2 with success. Status 0
                    // and any unlisted value fall through to the unconditional block below.
                    if (lastWriteStatus == 0)
                    {
                        HogServicesettings.HistorianOneDaysProgressTxt = Context.ResourceProvider.GetString("RetrievingData");
                    }
                    else if (lastWriteStatus == 1)
                    {
                        HogServicesettings.HistorianOneDaysProgressTxt = Context.ResourceProvider.GetString("RetrievingDataFailed");
                        isSucess = false;
                        break;
                    }
                    else if (lastWriteStatus == 3)
                    {
                        //Device is ready for immediate write                  
                        HogServicesettings.HistorianOneDaysProgressTxt = Context.ResourceProvider.GetString("ReadyToTransfer");
                        isSucess = false;
                        break;
                    }
                    else if (lastWriteStatus == 2)
                    {
                        HogServicesettings.HistorianOneDaysProgressTxt = Context.ResourceProvider.GetString("RetrievingDataSuccessfull");
                        isSucess = true;
                        break;
                    }
                    {
                        // Runs on every pass that did not break. A communication status of 1 ends
                        // the loop with failure. Otherwise it waits 1 s and reads EDCProgressBar:
                        // exactly 100 ends with success, and any other value such as 42.5 is
                        // published as progress. The next pass re-reads the write status first.
                        HogServicesettings.HistorianDataProgressVisibility = Visibility.Visible;
                      
                            if (((ProLink.Core.Device)Context.Device).DataSource.GetCommunicationStatus() == 1)
                            {
                                HogServicesettings.HistorianOneDaysProgressTxt = Context.ResourceProvider.GetString("CommunicationerrorOccured");
                            break;
                        }
                        
                        Thread.Sleep(1000);
                        float resultCode = Context.Device.ReadValue<float>("EDCProgressBar");
                        if (resultCode == 100)
                        {
                            isSucess = true;
                            break;
                        }
                        else
                        {
                            HogServicesettings.ProgressBarvalue = resultCode;
                        }
                    }

                } while (true);
            }
            e.Result = isSucess;
        }

        /// <summary>
        /// Touches controls, so it re-runs itself on the UI thread when raised elsewhere. A failed
        /// or cancelled poll goes straight to the next queued item without adding an error row.
        /// </summary>
        private void _Worker_OneDayRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                if (Convert.ToBoolean(e.Result) && !TransferOperation.IsOperationCancelled)
                {
                    bool isSucess = false;
                    //One day history files data will be transferred to the PC in this method based on the SDcard file information
                    TansferOneDayLstSDcarditems = new List<SDCardTreeViewItem>();

                    // Lists the card again and keeps the new files. A file is new when it is not a
                    // folder and no baseline item has the same name and modified time, so a file
                    // whose time changed counts as new. Because && binds tighter than ||, device
                    // type codes 76 and 79 always include raw_his_data.bin. isSucess is reused
                    // here only as the card-found output.
                    foreach (SDCardTreeViewItem item in TransferOperation.GetDirFileInfo("a:", "a:", true, out isSucess, true))
                    {
                        if (lstSDCarditems.Where(l => l.FileName == item.FileName && l.DateTimeModified == item.DateTimeModified).FirstOrDefault() == null && item.Type != "File folder" || ((((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 76 || 
                            ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 79) && item.FileName == "raw_his_data.bin"))
                        {
                            TansferOneDayLstSDcarditems.Add(item);
                        }
                    }

                    if (TansferOneDayLstSDcarditems.Count > 0 && !TransferOperation.IsOperationCancelled)
                    {
                        // Copies the selected files from "a:" using the one-day progress bar and
                        // text; BeginTransfer is not called on this path.
                        StartMultipleFileTransfer("a:", TansferOneDayLstSDcarditems, HistorianOneDaysProgress, HistorianOneDaysProgressTxt);

                    }
                    else
                    {
                        // No new files: hides the progress bar, adds an error row, records the
                        // current status text as failed (null when there is no status block) and
                        // moves on to the next item.
                        HistorianOneDaysProgress.Visibility = Visibility.Collapsed;
                        HistorianOneDaysProgressTxt.Text = Context.ResourceProvider.GetString("HistorianFIlesNotTransferredMessage");
                        ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("HistorianFIlesNotTransferredMessage") + " " + Context.ResourceProvider.GetString("FileName") + ": " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                        _FailedTransferCollection.Add(TransferOperation.StatusMessageControlBlock?.Text);
                        BeginTransfer();
                    }
                }
                else
                {
                    BeginTransfer();
                }
            }
            else
                Dispatcher.Invoke(DispatcherPriority.Normal,
                                           new _Worker_OneDayRunWorkerCompletedDelegate(_Worker_OneDayRunWorkerCompleted), sender, e);
        }

        /// <summary>
        /// Thirty-day counterpart of HistoricalOneDaysControl. It differs in a few ways: the start
        /// goes back 30 days, the write type is 3, and the span is 720 for device type code 75 or
        /// 31 otherwise. It sets _IsThirtyDaysFiles to true and shortens the trigger poll to 1 ms
        /// when BaudRateEnch4700 is true. Results go to the thirty-day progress text and to
        /// _Worker_DoWork and _Worker_RunWorkerCompleted. It returns false only on cancellation
        /// after the trigger.
        /// </summary>
        private bool HistoricalThirtyDaysControl()
        {
            bool isSDCardfound = false;
            _IsThirtyDaysFiles = true;
            int i = 0;
            lstSDCarditems = new List<SDCardTreeViewItem>();

            ItemValueCollection writeValues = new ItemValueCollection();
            ItemResultCollection results = new ItemResultCollection();
            DiagnosticInfoCollection diagnostics = new DiagnosticInfoCollection();
            ItemValue itemValue = null;
            string s = Context.Device.ReadValue<string>("TransmitterDate");
            DateTime transDate;
            if (!string.IsNullOrEmpty(s) && s != "0")
            {
                if (DateTime.TryParse(s, out transDate))
                {
                    // Keeps the time of day and moves the date back 30 days.
                    transDate = transDate.AddDays(-30);

                    itemValue = new ItemValue("EDCFileStartDate", Convert.ToString(transDate));
                    writeValues.Add(itemValue);

                    itemValue = new ItemValue("EDCFileStartTimeStamp", transDate.TimeOfDay.ToString());
                    writeValues.Add(itemValue);
                }
            }
            itemValue = new ItemValue("EDCFileWriteType", 3);
            writeValues.Add(itemValue);


            if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 75)
            {
                //4200 - write 720 hours(30 day)
                itemValue = new ItemValue("DaysRequestedForEDC", 720);
            }
            else
            {
                //1600 - write 31 days
                itemValue = new ItemValue("DaysRequestedForEDC", 31);
            }

            writeValues.Add(itemValue);

            itemValue = new ItemValue("EstimateEDCFiles", 1);
            writeValues.Add(itemValue);

            do
            {
                //Creating delay before writing the coild address on 2400S product
                Thread.Sleep(TransferOperation.BaudRateEnch4700() ? 1 : 2000);
                // Up to four attempts, counted as in the one-day routine.
                code = Context.Device.Write(new OperationContext(IOPriority.BelowNormal), writeValues, out results, out diagnostics);
                i++;
            } while (!StatusCode.IsGood(code) && (i <= 3));

            if (StatusCode.IsGood(code))
            {
                // Baseline listing taken before the trigger, with one retry after 2 s if it is
                // empty.
                lstSDCarditems = TransferOperation.GetDirFileInfo("a:", "a:", true, out isSDCardfound, true);

                if (lstSDCarditems.Count == 0)
                {
                    // delay for 2 sec for HGC to create new files after write
                    Thread.Sleep(2000);
                    lstSDCarditems = TransferOperation.GetDirFileInfo("a:", "a:", true, out isSDCardfound, true);
                }
                if (lstSDCarditems.Count > 0 & isSDCardfound)
                {

                    if (StatusCode.IsGood(Context.Device.Write("WriteEDCFiles", 1)))
                    {

                        Thread.Sleep(TransferOperation.BaudRateEnch4700() ? 1 : 3000);
                        while (true)
                        {
                            if (Context.Device.ReadValue<short>("WriteEDCFiles") == 0)
                            {
                                break;
                            }
                            // Unlike the one-day routine, the poll interval here also drops to 1
                            // ms when BaudRateEnch4700 is true.
                            Thread.Sleep(TransferOperation.BaudRateEnch4700() ? 1 : 1000);
                        }

                        // Cancellation after the trigger returns false without advancing the
                        // queue.
                        if (TransferOperation.IsOperationCancelled)
                        {
                            FileTransferAbortedStatus();
                            return false;
                        }

                        // Start the time-consuming operation in a background thread.
                        BackgroundWorker worker = new BackgroundWorker()
                        {
                            //Specify that the background worker supports progress reporting.
                            WorkerReportsProgress = true,
                            //Indicate that the background worker supports cancellation.
                            WorkerSupportsCancellation = true
                        };
                        // The polling result is passed as e.Result from _Worker_DoWork to
                        // _Worker_RunWorkerCompleted.
                        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_Worker_RunWorkerCompleted);
                        worker.DoWork += new DoWorkEventHandler(_Worker_DoWork);

                        worker.RunWorkerAsync();
                    }
                    else
                    {
                        if (!TransferOperation.IsOperationCancelled)
                        {
                            HistorianThirtyDaysProgressTxt.Text = Context.ResourceProvider.GetString("HistorianFIlesNotTransferredMessage");
                            ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("HistorianFIlesNotTransferredMessage") + " " + Context.ResourceProvider.GetString("FileName") + ": " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                        }
                        BeginTransfer();
                    }

                }
                else
                {
                    // A failed listing or missing card shows the aborted status without advancing
                    // the queue.
                    log.Error("ServiceFileControl.cs :: HistoricalThirtyDaysControl() : Failed to get the Directory File Information");
                    FileTransferAbortedStatus();
                }
            }
            else
            {
                if (!TransferOperation.IsOperationCancelled)
                {

                    HistorianThirtyDaysProgressTxt.Text = Context.ResourceProvider.GetString("HistorianFIlesNotTransferredMessage");
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("HistorianFIlesNotTransferredMessage") + " " + Context.ResourceProvider.GetString("FileName") + ": " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }

                // The setup write failed after four attempts; the queue moves on, with an error
                // row unless the run is cancelled.
                BeginTransfer();
            }
            return true;
        }

        /// <summary>
        /// Same status and progress polling as _OneDayWorker_DoWork, but it writes the thirty-day
        /// progress text. On a communication status of 1 it also hides the historian progress bar
        /// before ending with failure. Device type codes 76 and 79 skip polling and report success.
        /// </summary>
        private void _Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool isSucess = false;

            if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 76 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 79)
            {
                isSucess = true;
            }
            else
            {
                do
                {
                    ushort lastWriteStatus = Context.Device.ReadValue<ushort>("EDCFilesWriteStatus");
                    // Status 1 and 3 fail and status 2 succeeds. Status 0 and unlisted values fall
                    // through to the progress block.
                    if (lastWriteStatus == 0)
                    {
                        HogServicesettings.HistorianThirtyDaysProgressTxt = Context.ResourceProvider.GetString("RetrievingData");
                    }
                    else if (lastWriteStatus == 1)
                    {
                        HogServicesettings.HistorianThirtyDaysProgressTxt = Context.ResourceProvider.GetString("RetrievingDataFailed");
                        isSucess = false;
                        break;
                    }
                    else if (lastWriteStatus == 3)
                    {
                        //Device is ready for immediate write                  
                        HogServicesettings.HistorianThirtyDaysProgressTxt = Context.ResourceProvider.GetString("ReadyToTransfer");
                        isSucess = false;
                        break;
                    }
                    else if (lastWriteStatus == 2)
                    {
                        HogServicesettings.HistorianThirtyDaysProgressTxt = Context.ResourceProvider.GetString("RetrievingDataSuccessfull");
                        isSucess = true;
                        break;
                    }
                    {
                        HogServicesettings.HistorianDataProgressVisibility = Visibility.Visible;
                        if (((ProLink.Core.Device)Context.Device).DataSource.GetCommunicationStatus() == 1)
                        {
                            HogServicesettings.HistorianDataProgressVisibility = Visibility.Collapsed;
                            HogServicesettings.HistorianThirtyDaysProgressTxt = Context.ResourceProvider.GetString("CommunicationerrorOccured");
                            break;
                        }
                        Thread.Sleep(1000);
                        float resultCode = Context.Device.ReadValue<float>("EDCProgressBar");
                        // Only an exact 100 ends the poll with success; any other value is
                        // published as progress, and the loop checks status again after the next
                        // read.
                        if (resultCode == 100)
                        {
                            isSucess = true;
                            break;
                        }
                        else
                        {
                            HogServicesettings.ProgressBarvalue = resultCode;
                        }
                    }

                } while (true);
            }
            e.Result = isSucess;
        }
    }
}
