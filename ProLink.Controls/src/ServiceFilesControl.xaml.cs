/*
 * Lets the user pick service files on a connected device and download them to a folder on the PC,
 * then shows per-file and overall progress. The checkbox handlers keep the tri-state "All" box and
 * the download button in step with the individual file boxes. Some of those boxes are gated by
 * device feature-set expressions, by the device type code, or by whether their row is visible.
 * SaveLogOperation_Click resets the shared collections and flags, asks for a destination folder,
 * and starts Execute on a new STA thread. Transfer progress comes back through PropertyChanged
 * events from the shared TransferOperation and from the historian settings, and each handler
 * re-invokes itself on the UI thread before touching controls. When a transfer reports completion,
 * SetStatus records the outcome and starts BeginTransfer on another STA thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;
using System.Text;
using System.ComponentModel;
using ProLink.Core.Util;
using ProLink.Core;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ServiceFilesControl.xaml
    /// </summary>
    public partial class ServiceFilesControl : ProLinkDataControl
    {
        /// <summary>
        /// updation of Service files UI upon the statistics of the file transfer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HogServicesettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The new value is read back from the sender rather than from the event args, because
            // PropertyChangedEventArgs carries only the property name.
            HistoricalServiceFileSettings Hogsetting = sender as HistoricalServiceFileSettings;
            // CheckAccess is true only on the thread that owns this control. From any other
            // thread, the else branch re-enters this same method through Dispatcher.Invoke, so
            // every control write happens on the UI thread. Invoke is synchronous, so the raising
            // thread blocks until the UI thread has run the handler.
            if (Dispatcher.CheckAccess())
            {
                // _IsThirtyDaysFiles decides which historian row gets the update: true goes to the
                // thirty-day bar and text, false to the one-day ones. Both rows react to the same
                // visibility and progress property names, so the flag must already be correct when
                // a historian transfer starts raising events.
                if (_IsThirtyDaysFiles)
                {
                    // Property names are matched as literal strings, so renaming a property in
                    // HistoricalServiceFileSettings stops this row from updating without any
                    // compile error.
                    if (e.PropertyName == "HistorianDataProgressVisibility")
                    {
                        HistorianThirtyDaysProgress.Visibility = Hogsetting.HistorianDataProgressVisibility;
                    }
                    // The text property name differs per row (HistorianThirtyDaysProgressTxt here,
                    // HistorianOneDaysProgressTxt in the else branch), while visibility and
                    // progress share one name.
                    if (e.PropertyName == "HistorianThirtyDaysProgressTxt")
                    {
                        HistorianThirtyDaysProgressTxt.Text = Hogsetting.HistorianThirtyDaysProgressTxt;
                    }
                    if (e.PropertyName == "ProgressBarvalue")
                    {
                        // A value of exactly 100 is never pushed to the bar, so the bar keeps the
                        // last value below 100 it received. The int cast truncates toward zero, so
                        // a fractional value such as 42.7 would arrive as 42.
                        if (Hogsetting.ProgressBarvalue != 100)
                        {
                            HistorianThirtyDaysProgress.UpdateProgressBarValue((int)Hogsetting.ProgressBarvalue);
                        }
                    }
                }
                else
                {
                    // One-day counterpart of the branch above. The visibility and progress rules
                    // are identical; only the target controls and the text property name change.
                    if (e.PropertyName == "HistorianDataProgressVisibility")
                    {
                        HistorianOneDaysProgress.Visibility = Hogsetting.HistorianDataProgressVisibility;
                    }
                    if (e.PropertyName == "HistorianOneDaysProgressTxt")
                    {
                        HistorianOneDaysProgressTxt.Text = Hogsetting.HistorianOneDaysProgressTxt;
                    }
                    if (e.PropertyName == "ProgressBarvalue")
                    {
                        if (Hogsetting.ProgressBarvalue != 100)
                        {
                            HistorianOneDaysProgress.UpdateProgressBarValue((int)Hogsetting.ProgressBarvalue);
                        }
                    }
                }
            }
            else
            {
                // The delegate must match the (object, PropertyChangedEventArgs) signature. Once
                // dispatched, CheckAccess returns true and the first branch runs with the same
                // sender and e.
                Dispatcher.Invoke(DispatcherPriority.Normal, new Hogsettings_PropertyChangedDelegate(HogServicesettings_PropertyChanged), sender, e);

            }
        }

        /// <summary>
        /// Apply labels for each controller which are in service file for indivisual transfer & download all file operation
        /// </summary>
        void ApplyLabels()
        {
            // Every caption and status text is looked up by resource key from
            // Context.ResourceProvider, so the displayed language follows the loaded resource set.
            // Every per-file progress text starts at the "ReadyToTransfer" string, so calling this
            // again returns all rows to the ready state.
            SMVTwentyFourProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            SMVTwentyFourBufferTxt.Text = Context.ResourceProvider.GetString("SMV24hourBuffer");
            AllServiceFilesTxt.Text = Context.ResourceProvider.GetString("All");
            CheckBoxtext.Text = Context.ResourceProvider.GetString("CheckBoxName");
            CheckBoxtext1.Text = Context.ResourceProvider.GetString("CheckBoxName");
            AuditlogTxt.Text = Context.ResourceProvider.GetString("AuditLog");
            AlarmlogTxt.Text = Context.ResourceProvider.GetString("AlarmLog");
            SmartVerificationlogTxt.Text = Context.ResourceProvider.GetString("SMV20Runs");
            FactoryConfigFileTxt.Text = Context.ResourceProvider.GetString("FactoryConfigFile");
            AssertLogTxt.Text = Context.ResourceProvider.GetString("AssertLog");
            SecurityLogTxt.Text = Context.ResourceProvider.GetString("SecurityLog");
            ServiceDumpTxt.Text = Context.ResourceProvider.GetString("ServiceDump");
            AuditLogProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            AlarmlogProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            SmartVerificationlogProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            FactoryConfigFileProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            AssertLogProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            SecurityLogProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            ServiceDumpProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            SaveLogOperation.Content = Context.ResourceProvider.GetString("Download");
            DownloadAllFiles.Content = Context.ResourceProvider.GetString("DownAllFiles");
            CancelLogOperation.Content = Context.ResourceProvider.GetString("Cancel");
            HistorianOneDaysTxt.Text = Context.ResourceProvider.GetString("HistorianOneDay_label");
            HistorianThirtyDaysTxt.Text = Context.ResourceProvider.GetString("HistorianThirtyDay_label");
            TotalizerLogTxt.Text = Context.ResourceProvider.GetString("TotalizerLog");
            TotalizerLogProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            TotalizerHistoryTxt.Text = Context.ResourceProvider.GetString("TotalizerHistory");
            TotalizerHistoryProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            HistorianOneDaysProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            HistorianThirtyDaysProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            SuportContactTxt.Text = Context.ResourceProvider.GetString("SupportContact_Label");
            SuportContactProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            // When Identity.DeviceTypeCode equals 78, the EDS, GSD and SSL certificate captions
            // use alternative resource keys; any other code gets the default keys. The cast
            // requires Context.Device to be a Device instance, otherwise it throws
            // InvalidCastException.
            EthernetEDSFileTxt.Text = ((Device)Context.Device).Identity.DeviceTypeCode == 78 ? Context.ResourceProvider.GetString("EthernetEDSFile_1600E") : Context.ResourceProvider.GetString("EthernetEDSFile_Label");
            EthernetEDSFileProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            EthernetGSDFileTxt.Text = ((Device)Context.Device).Identity.DeviceTypeCode == 78 ? Context.ResourceProvider.GetString("EthernetGSDFile_1600E") : Context.ResourceProvider.GetString("EthernetGSDFile_Label");
            EthernetGSDFileProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            SSL_Certificate_Tb.Text = ((Device)Context.Device).Identity.DeviceTypeCode == 78 ? Context.ResourceProvider.GetString("1600_Web_SSL_Certificate") : Context.ResourceProvider.GetString("5700_Web_SSL_Certificate");
            SSL_Certificate_Progress_Txt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            // Builds the status line as "<DeviceStatus>: <ReadyToTransfer>".
            // SaveLogOperation_Click and SetStatus later rewrite it with the same prefix.
            CurrentFileTransfer.Text = Context.ResourceProvider.GetString("DeviceStatus") + ": " + Context.ResourceProvider.GetString("ReadyToTransfer");

            SMVLifeTimeTxt.Text = Context.ResourceProvider.GetString("SMVLongTerm");
            SMVLifeTimeProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
        }
        /// <summary>
        /// Method used to uncheck all the checkbox when user hit the Download all buttotn
        /// </summary>
        private void UnCheckAll()
        {
            // A single false value is written to every box. Boxes whose row may be hidden or
            // unsupported are guarded, mostly with the same conditions as
            // AllServicceFiles_Checked; the exception is SMVTwentyFourBuffer, which that method
            // sets without checking visibility.
            bool Uncheck = false;
            // A box in a collapsed row keeps whatever state it had.
            if (SMVTwentyFourBufferGrid.Visibility == Visibility.Visible)
            {
                SMVTwentyFourBuffer.IsChecked = Uncheck;
            }
            AuditLog.IsChecked = Uncheck;
            Alarmlog.IsChecked = Uncheck;
            // IsFeatureSetMatch receives an expression string that joins two feature names with
            // "And". Both verification boxes change only when it matches.
            if (Context.Device.IsFeatureSetMatch("IsMeterVerificationFeatureLicensed And IsECPConnected"))
            {
                SmartVerificationlog.IsChecked = Uncheck;
                SMVLongTerm.IsChecked = Uncheck;
            }

            SaveFactoryDefaultConfiguration.IsChecked = Uncheck;
            AssertLog.IsChecked = Uncheck;
            SecurityLog.IsChecked = Uncheck;
            ServiceDump.IsChecked = Uncheck;
            // Disabling SaveLogOperation means no download can start until AuditLog_Checked or the
            // All box enables it again.
            SaveLogOperation.IsEnabled = Uncheck;
            SupportContact.IsChecked = Uncheck;
            TotalizerLog.IsChecked = Uncheck;

            if (TotalizerHistoryGrid.Visibility == Visibility.Visible)
            {
                TotalizerHistory.IsChecked = Uncheck;
            }
            if (Context.Device.IsFeatureSetMatch("IsEthernetIPConnectionFeature"))
            {
                // EDS and GSD boxes change only when the feature expression matches and the device
                // type code is 72 or 78; for any other code they keep their state.
                if (((Device)Context.Device).Identity.DeviceTypeCode == 72 || ((Device)Context.Device).Identity.DeviceTypeCode == 78)
                {
                    EthernetEDSFile.IsChecked = Uncheck;
                }
            }

            if(Context.Device.IsFeatureSetMatch("IsProfinetConnectionFeature"))
            {
                if (((Device)Context.Device).Identity.DeviceTypeCode == 72 || ((Device)Context.Device).Identity.DeviceTypeCode == 78)
                {
                    EthernetGSDFile.IsChecked = Uncheck;
                }
            }
            if (HistorianThirtyDaysGrid.Visibility == Visibility.Visible)
            {
                HistorianThirtyDays.IsChecked = Uncheck;
            }
            if (HistorianOneDayGrid.Visibility == Visibility.Visible)
            {
                HistorianOneDay.IsChecked = Uncheck;
            }

            if (SSLCertificateGrid.Visibility == Visibility.Visible)
            {
                GenerateSSLCertificate.IsChecked = Uncheck;
            }
            // With IsThreeState off, a user click on the All box only toggles between true and
            // false. Code can still set IsChecked to null, which AuditLog_Checked does.
            AllServicceFiles.IsThreeState = false;
        }
        /// <summary>
        /// When user checks all the file, this method is to check all the individual file download check boxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllServicceFiles_Checked(object sender, RoutedEventArgs e)
        {
            bool CheckAll;
            // IsChecked is a nullable bool, so both false and null (indeterminate) map to false.
            // The handler therefore checks every reachable box when All is true and clears them
            // otherwise.
            CheckAll = AllServicceFiles.IsChecked == true ? true : false;
            // Unlike UnCheckAll, this box is set whether or not SMVTwentyFourBufferGrid is
            // visible.
            SMVTwentyFourBuffer.IsChecked = CheckAll;
            AuditLog.IsChecked = CheckAll;
            Alarmlog.IsChecked = CheckAll;

            if (Context.Device.IsFeatureSetMatch("IsMeterVerificationFeatureLicensed And IsECPConnected"))
            {
                SmartVerificationlog.IsChecked = CheckAll;
                SMVLongTerm.IsChecked = CheckAll;
            }
            SaveFactoryDefaultConfiguration.IsChecked = CheckAll;
            AssertLog.IsChecked = CheckAll;
            SecurityLog.IsChecked = CheckAll;
            ServiceDump.IsChecked = CheckAll;
            // The download button is enabled exactly when the All box is true, which matches the
            // value given to the file boxes.
            SaveLogOperation.IsEnabled = CheckAll;
            SupportContact.IsChecked = CheckAll;
            TotalizerLog.IsChecked = CheckAll;
            if (TotalizerHistoryGrid.Visibility == Visibility.Visible)
            {
                TotalizerHistory.IsChecked = CheckAll;
            }

            // Same feature and device-type-code gating (72 or 78) as in UnCheckAll, so EDS and GSD
            // boxes on other devices are left alone.
            if (Context.Device.IsFeatureSetMatch("IsEthernetIPConnectionFeature"))
            {
                if (((Device)Context.Device).Identity.DeviceTypeCode == 72 || ((Device)Context.Device).Identity.DeviceTypeCode == 78)
                {
                    EthernetEDSFile.IsChecked = CheckAll;
                }
            }
            if (Context.Device.IsFeatureSetMatch("IsProfinetConnectionFeature"))
            {
                if (((Device)Context.Device).Identity.DeviceTypeCode == 72 || ((Device)Context.Device).Identity.DeviceTypeCode == 78)
                {
                    EthernetGSDFile.IsChecked = CheckAll;
                }
            }

            // Historian and certificate boxes follow their row's visibility; a hidden row's box
            // keeps its previous state.
            if (HistorianThirtyDaysGrid.Visibility == Visibility.Visible)
            {
                HistorianThirtyDays.IsChecked = CheckAll;
            }
            if (HistorianOneDayGrid.Visibility == Visibility.Visible)
            {
                HistorianOneDay.IsChecked = CheckAll;
            }

            if (SSLCertificateGrid.Visibility == Visibility.Visible)
            {
                GenerateSSLCertificate.IsChecked = CheckAll;
            }

            AllServicceFiles.IsThreeState = false;
        }
        /// <summary>
        /// this method is used to check whether all check box is checked or not
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AuditLog_Checked(object sender, RoutedEventArgs e)
        {
            // The list is rebuilt on every call, so it reflects the boxes' visibility at this
            // moment, not at some earlier call.
            _curtlstCheckBox.Clear();
            // This fixed array holds 17 file checkboxes. A new file box has to be added here as
            // well, or it will not affect the All state or the download button. Unlike the other
            // handlers, this test uses each checkbox's own Visibility rather than its row grid's.
            foreach (Control chilOBJ in new Control[]{AuditLog,Alarmlog,HistorianOneDay,HistorianThirtyDays,TotalizerLog,TotalizerHistory,SMVLongTerm,
                SmartVerificationlog,SaveFactoryDefaultConfiguration,AssertLog,SupportContact,SecurityLog,ServiceDump,EthernetEDSFile,EthernetGSDFile,
                GenerateSSLCertificate,SMVTwentyFourBuffer})
            {
                CheckBox cb = chilOBJ as CheckBox;
                // Only visible boxes count toward the All state, so hidden, unsupported files
                // cannot keep All indeterminate.
                if (cb.Visibility == Visibility.Visible)
                {
                    _curtlstCheckBox.Add(cb);
                }
            }

            // cnt counts boxes that are explicitly false; a box in the null state counts as
            // checked. For example, with 10 visible boxes: 0 unchecked gives All true; 3 unchecked
            // gives cnt 3, which is below 10, so All is null; 10 unchecked gives All false. If no
            // box is visible, CheckAll stays true, so All is checked and the button is enabled.
            bool CheckAll = true;
            int cnt = 0;
            foreach (CheckBox cb in _curtlstCheckBox)
            {
                if(cb.IsChecked == false)
                {
                    CheckAll = false;
                    cnt++;
                }
            }
            if(CheckAll==true)
            {
                AllServicceFiles.IsChecked = true;
                SaveLogOperation.IsEnabled = true;
            }
            else if(cnt < _curtlstCheckBox.Count)
            {
                // Setting null shows the indeterminate mark. This is allowed even though
                // IsThreeState is false, because that flag only limits user clicks.
                AllServicceFiles.IsChecked = null;
                SaveLogOperation.IsEnabled = true;
            }
            else
            {
                // Only when every visible box is unchecked is the button disabled.
                AllServicceFiles.IsChecked = false;
                SaveLogOperation.IsEnabled = false;
            }
        }
        
        /// <summary>
        /// Starts a download run from the UI thread. It clears the per-run state, asks for a
        /// destination folder, updates the buttons and progress display, and hands the actual
        /// transfer to Execute on a separate STA thread.
        /// </summary>
        private void SaveLogOperation_Click(object sender, RoutedEventArgs e)
        {
            // Flags and collections are reset before the dialog opens, so even a run the user
            // cancels at the folder prompt leaves them cleared.
            _IsStopped = false;
            _InvalidMessage = false;
            _IsValue = false; 
            _SuccessfullTransferCollection.Clear();

            _NoofCheckBoxChecked.Clear();
           
            ExportLogQueue.Clear();

            // Both queues are emptied, so a new run never carries items left over from an earlier
            // one.
            HogFileTransferqueue.Clear();
 
            // folderDialog keeps its SelectedPath after it closes. StartFileTransfer later reads
            // that path as the destination for every file in this run.
            folderDialog.Description = Context.Device.ResourceProvider.GetString("FolderBrowserDescription");
            System.Windows.Forms.DialogResult result = folderDialog.ShowDialog();
            // Any result other than OK ends the click without starting a thread, and
            // SaveLogOperation stays enabled.
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // _StartTime is taken only after a folder has been chosen, so time spent in the dialog
            // is not counted.
            _StartTime = DateTime.Now;
            // In the OldImplementation layout, results from the previous run are cleared only when
            // some exist. The error list stays visible so this run's entries can be added to it.
            if (OldImplementation == Visibility.Visible)
            {
                if (ErrorItemList.Count > 0)
                {
                    _FailedTransferCollection.Clear();
                    lstErrorList.Visibility = Visibility.Visible;
                    ErrorItemList.Clear();
                }
            }

            // If a file already exists at _ProcessVizPath, both ProcessViz option boxes are
            // disabled; the chained assignment sets both to false.
            if (File.Exists(_ProcessVizPath))
            {
                DownloadAllFilesProcessVizCheckBox.IsEnabled = AdditionalOptionsProcessVizCheckBox.IsEnabled = false;
            }
    
            // In download-all mode, the overall bar restarts at 0 and the error list is hidden
            // until SetStatus adds an entry. The status line shows the preparing message and the
            // cancel button replaces the one-button view.
            if (DownloadAllFilesVisiblity == Visibility.Visible)
            {
                ErrorItemList.Clear();
                lstErrorList.Visibility = Visibility.Collapsed;
                _TotalPercentCompleted = 0;
                CompleteStatus.Value = 0;
                CurrentFileTransfer.Text = Context.ResourceProvider.GetString("DeviceStatus") + ": " + Context.ResourceProvider.GetString("PreparingToTransferOneMin");
                CancelButtonVisibility = Visibility.Visible;
                ButtonDownloadAllFiles = false;
                OneButtonVisibility = Visibility.Collapsed;
            }
            // Save is disabled and Cancel enabled before the worker starts, so a second click
            // cannot launch another worker while this one runs.
            SaveLogOperation.IsEnabled = false;
            CancelLogOperation.IsEnabled = true;
            
            // The shared TransferOperation flags are reset so SetStatus does not read the previous
            // run's cancellation or in-flight state.
            TransferOperation.IsOperationCancelled = false;
            TransferOperation.ProcessExists = false;
            // Execute runs off the UI thread; its UI work comes back through Dispatcher.Invoke in
            // StartFileTransfer and SetStatus. The apartment state must be set before Start,
            // because it cannot change afterwards. The thread is a foreground thread by default.
            Thread startTransfer = new Thread(Execute);
            startTransfer.SetApartmentState(ApartmentState.STA);
            startTransfer.Start();
        }
           /// <summary>
        /// This method is used to transfer a File from Device to PC for indivial items
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="Filename"></param>
        /// <param name="ProgressbarControlname"></param>
        /// <param name="StatusControlName"></param>
        /// <returns></returns>
        private bool StartFileTransfer(string FilePath, string Filename, ProLinkProgressBar ProgressbarControlname, TextBlock StatusControlName)
        {
            // On the UI thread the transfer is set up directly. From any other thread the call is
            // marshalled through Invoke; the marshalled call's result is not used, so a
            // worker-thread caller gets true.
            if (Dispatcher.CheckAccess())
            {
                bool StatusResult = false;
                // Lists the entries under FilePath. StatusResult reports whether the listing
                // succeeded. An empty list and a failed status both return false without touching
                // any control.
                List<SDCardTreeViewItem> dsd = TransferOperation.GetDirFileInfo(FilePath, "a:", true, out StatusResult, false);
                if (dsd.Count > 0 && StatusResult)
                {
                    // Names are compared exactly and case-sensitively, and the first matching
                    // entry is used. If there is no match, the method returns false.
                    SDCardTreeViewItem sdtv = dsd.Where(lst => lst.FileName == Filename).FirstOrDefault();
                    if (sdtv != null)
                    {
                        // The row's bar and status block are stored on the shared
                        // TransferOperation. SetStatus later finds which row to update through the
                        // event sender, so these must be assigned before the read raises any
                        // event.
                        TransferOperation.Progressbarcontrol = ProgressbarControlname;
                        TransferOperation.StatusMessageControlBlock = StatusControlName; TransferOperation.DisplayFileName = false;
                        // On the FileTranferApp path, the listing is cut down to just the matching
                        // entry so the multi-file read copies only that file. Otherwise ReadFile
                        // receives the directory with a trailing backslash, the name, the size,
                        // and a destination built from SelectedPath. For example, a folder Out and
                        // a file a.log give Out\a.log.
                        if (TransferOperation.FileTranferApp)
                        {
                            dsd.Clear();
                            dsd.Add(sdtv);
                            TransferOperation.ReadMultipleFile_FileTransferApp(FilePath, folderDialog.SelectedPath, dsd, false, false);
                        }
                        else
                        {
                            TransferOperation.ReadFile(FilePath + "\\", sdtv.FileName, sdtv.FileSizeInBytes, folderDialog.SelectedPath + "\\" + Filename);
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
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ServiceStartFileTransferDelegate(StartFileTransfer), FilePath, Filename, ProgressbarControlname, StatusControlName);
            }
            // true only means the file was found and a read was issued. The read's outcome is
            // reported through TransferOperation's fileTransferStatus, which SetStatus examines.
            return true;
        }

        /// <summary>
        /// If any change happens in "ItemTransferStatus", "ProgressBarValue" in FileTransferOperation this event will handle those changes and update the contorl accordingly.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FileTransferOperation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // All transfer events go through SetStatus, which also handles switching to the UI
            // thread.
            SetStatus(sender, e);
        }

        /// <summary>
        /// Handles two property changes from a FileTransferOperation. ProgressBarValue updates
        /// either the row's bar or the overall download-all display. The completion flag records
        /// success or failure in the error list and collections, then starts BeginTransfer.
        /// </summary>
        private void SetStatus(object sender, PropertyChangedEventArgs e)
        {
            // This follows the same CheckAccess and Invoke pattern as
            // HogServicesettings_PropertyChanged, so every control here is touched only on the UI
            // thread.
            if (Dispatcher.CheckAccess())
            {
                FileTransferOperation TransferOperationObj = sender as FileTransferOperation;
                // Events are ignored until a status text block has been assigned, as
                // StartFileTransfer does. A transfer without one updates nothing here.
                if (TransferOperationObj.StatusMessageControlBlock != null)
                {
                    if (TransferOperationObj.StatusMessageControlBlock.Text != null)
                    {
                        if (TransferOperationObj != null)
                        {
                            if (e.PropertyName == "ProgressBarValue")
                            {
                                if (TransferOperationObj.Progressbarcontrol != null)
                                {
                                    ProLinkProgressBar barObj = TransferOperationObj.Progressbarcontrol as ProLinkProgressBar;
                                    if (barObj != null)
                                    {
                                        // In download-all mode, the row's own bar is hidden and
                                        // the shared CompleteStatus bar and TextStatus show
                                        // progress instead. The file name is
                                        // CurrentFileTransferName with the literal prefix "Current
                                        // transferring file name: " removed. For example, "Current
                                        // transferring file name: a.log" becomes "a.log".
                                        if (DownloadAllFilesVisiblity == Visibility.Visible)
                                        {
                                            barObj.Visible = false;
                                            CompleteStatus.Visibility = Visibility.Visible;

                                            TextStatus.Text = TransferOperationObj.AllFilesItemTransferStatus;

                                            _CurrentNameOfFile = TransferOperationObj.CurrentFileTransferName.ToString().Replace("Current transferring file name: ", "");
                                            CurrentFileTransfer.Visibility = Visibility.Visible;
                                            CurrentFileTransfer.Text = Context.ResourceProvider.GetString("DeviceStatus") + ": " + Context.ResourceProvider.GetString("CurrentTransferringFileName") + " " + _CurrentNameOfFile;

                                        }
                                        else
                                        {
                                            // Outside download-all mode, the row's own bar is
                                            // shown and set to ProgressBarValue.
                                            barObj.Visible = true;
                                            barObj.UpdateProgressBarValue(TransferOperationObj.ProgressBarValue);
                                        }

                                        // ProcessExists is set on every progress event and cleared
                                        // again in the completion branch. In between, it marks a
                                        // transfer in flight.
                                        TransferOperationObj.ProcessExists = true;
                                        TransferOperationObj.StatusMessageControlBlock.Text = TransferOperationObj.ItemTransferStatus;

                                        // Reaching 100 clears IsOperationCancelled. Because the
                                        // completion branches test that flag, a finished transfer
                                        // is then reported as completed and added to
                                        // _SuccessfullTransferCollection instead of being skipped.
                                        if (TransferOperationObj.ProgressBarValue == 100)
                                        {
                                            TransferOperationObj.IsOperationCancelled = false;
                                        }
                                    }
                                }
                            }

                            // Completion is handled only when completed is true and started is
                            // false. On4700FileTransferCancelled sets the same pair of values.
                            if ((e.PropertyName == "IsFileTransferOperationcompleted") && (TransferOperationObj.IsFileTransferOperationcompleted == true && TransferOperationObj.IsFileTransferOperationStarted == false))
                            {

                                if (TransferOperationObj.Progressbarcontrol != null)
                                {
                                    ProLinkProgressBar barObj = TransferOperationObj.Progressbarcontrol as ProLinkProgressBar;
                                    if (barObj != null)
                                    {
                                        barObj.Visible = false;
                                    }
                                }
                                if (TransferOperationObj.StatusMessageControlBlock != null)
                                {
                                    TransferOperationObj.ProcessExists = false;
                                    // Each status branch follows one pattern. Cancelled transfers
                                    // are skipped, except in the final branch. The
                                    // OldImplementation layout writes the message and adds an
                                    // error entry. Download-all mode does the same only if
                                    // _FileName is in _AvailableFiles, and also advances the
                                    // overall bar by _IndividualPercent. _FileName must already
                                    // name the file that just finished.
                                    if (TransferOperationObj.fileTransferStatus == FileTransferStatus.FileTransferFailtoWriteorReadCompletely)
                                    {
                                        if (!TransferOperationObj.IsOperationCancelled)
                                        {
                                            if (OldImplementation == Visibility.Visible)
                                            {
                                                TransferOperationObj.StatusMessageControlBlock.Text = Context.ResourceProvider.GetString("CommunicationerrorOccured");
                                                lstErrorList.Visibility = Visibility.Visible;
                                                ErrorItemList.Add(new ErrorBinding { ErrorLabel = Context.ResourceProvider.GetString("ComErrorOccuredWhileDown") + " " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                                                _FailedTransferCollection.Add(TransferOperationObj.StatusMessageControlBlock.Text);
                                            }

                                            if (DownloadAllFilesVisiblity == Visibility.Visible)
                                            {
                                                if (_AvailableFiles.Contains(_FileName))
                                                {
                                                    TransferOperationObj.StatusMessageControlBlock.Text = Context.ResourceProvider.GetString("CommunicationerrorOccured");
                                                    // The overall bar counts failed files as well as
                                                    // successful ones, so it still reaches its total
                                                    // when files fail. For example, if
                                                    // _IndividualPercent is 25, three finished files
                                                    // bring it to 75.
                                                    _TotalPercentCompleted = _TotalPercentCompleted + _IndividualPercent;
                                                    CompleteStatus.Value = _TotalPercentCompleted;
                                                    lstErrorList.Visibility = Visibility.Visible;
                                                    // Failures are recorded in _FailedTransferCollection
                                                    // as their message text, not as the file name.
                                                    _FailedTransferCollection.Add(TransferOperationObj.StatusMessageControlBlock.Text);
                                                    ErrorItemList.Add(new ErrorBinding { ErrorLabel = Context.ResourceProvider.GetString("ComErrorOccuredWhileDown") + " " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                                                }
                                            }
                                        }
                                    }
                                    else if (TransferOperationObj.fileTransferStatus == FileTransferStatus.FileTransferFailTooOpenFile)
                                    {
                                        if (!TransferOperationObj.IsOperationCancelled)
                                        {
                                            if (OldImplementation == Visibility.Visible)
                                            {
                                                TransferOperationObj.StatusMessageControlBlock.Text = Context.ResourceProvider.GetString("FileCouldnotabletoOpen");
                                                lstErrorList.Visibility = Visibility.Visible;
                                                ErrorItemList.Add(new ErrorBinding { ErrorLabel = Context.ResourceProvider.GetString("FileCouldnotabletoOpen") + " " + Context.ResourceProvider.GetString("FileName") + ": " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                                                _FailedTransferCollection.Add(TransferOperationObj.StatusMessageControlBlock.Text);
                                            }

                                            if (DownloadAllFilesVisiblity == Visibility.Visible)
                                            {
                                                if (_AvailableFiles.Contains(_FileName))
                                                {
                                                    TransferOperationObj.StatusMessageControlBlock.Text = Context.ResourceProvider.GetString("FileCouldnotabletoOpen");
                                                    _TotalPercentCompleted = _TotalPercentCompleted + _IndividualPercent;
                                                    CompleteStatus.Value = _TotalPercentCompleted;
                                                    lstErrorList.Visibility = Visibility.Visible;
                                                    _FailedTransferCollection.Add(TransferOperationObj.StatusMessageControlBlock.Text);
                                                    ErrorItemList.Add(new ErrorBinding { ErrorLabel = Context.ResourceProvider.GetString("FileCouldnotabletoOpen") + " " + Context.ResourceProvider.GetString("FileName") + ": " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                                                }
                                            }

                                        }
                                    }
                                    else if (TransferOperationObj.fileTransferStatus == FileTransferStatus.FileTransferWriteFailToPC || TransferOperationObj.fileTransferStatus == FileTransferStatus.FileTransferReadFailFromMeter)
                                    {
                                        if (!TransferOperationObj.IsOperationCancelled)
                                        {
                                            if (OldImplementation == Visibility.Visible)
                                            {
                                                TransferOperationObj.StatusMessageControlBlock.Text = Context.ResourceProvider.GetString("ReadWriteFailureOccured");
                                                lstErrorList.Visibility = Visibility.Visible;
                                                ErrorItemList.Add(new ErrorBinding { ErrorLabel = Context.ResourceProvider.GetString("ReadWriteErrorWhileDown") + " " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                                                _FailedTransferCollection.Add(TransferOperationObj.StatusMessageControlBlock.Text);
                                            }

                                            if (DownloadAllFilesVisiblity == Visibility.Visible)
                                            {
                                                if (_AvailableFiles.Contains(_FileName))
                                                {
                                                    TransferOperationObj.StatusMessageControlBlock.Text = Context.ResourceProvider.GetString("ReadWriteFailureOccured");
                                                    _TotalPercentCompleted = _TotalPercentCompleted + _IndividualPercent;
                                                    CompleteStatus.Value = _TotalPercentCompleted;
                                                    lstErrorList.Visibility = Visibility.Visible;
                                                    _FailedTransferCollection.Add(TransferOperationObj.StatusMessageControlBlock.Text);
                                                    ErrorItemList.Add(new ErrorBinding { ErrorLabel = Context.ResourceProvider.GetString("ReadWriteErrorWhileDown") + " " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                                                }
                                            }
                                        }
                                    }
                                    else if (TransferOperationObj.fileTransferStatus == FileTransferStatus.FileTransferCompleted)
                                    {
                                        if (!TransferOperationObj.IsOperationCancelled)
                                        {
                                            if (OldImplementation == Visibility.Visible)
                                            {
                                                TransferOperationObj.StatusMessageControlBlock.Text = Context.ResourceProvider.GetString("TransferCompleted");
                                                lstErrorList.Visibility = Visibility.Visible;
                                                ErrorItemList.Add(new ErrorBinding { ErrorLabel = Context.ResourceProvider.GetString("FileTransferCompletedFor") + " " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/ticks.png") });
                                            }

                                            // With DownloadAllFiles enabled in download-all mode,
                                            // the bar jumps to 100. The running total just below
                                            // replaces that value when _FileName is in
                                            // _AvailableFiles, so 100 remains only otherwise.
                                            if (DownloadAllFiles.IsEnabled)
                                            {
                                                if (DownloadAllFilesVisiblity == Visibility.Visible)
                                                {
                                                    CompleteStatus.Value = 100;
                                                }
                                            }

                                            if (DownloadAllFilesVisiblity == Visibility.Visible)
                                            {
                                                if (_AvailableFiles.Contains(_FileName))
                                                {
                                                    TransferOperationObj.StatusMessageControlBlock.Text = Context.ResourceProvider.GetString("TransferCompleted");
                                                    _TotalPercentCompleted = _TotalPercentCompleted + _IndividualPercent;
                                                    CompleteStatus.Value = _TotalPercentCompleted;
                                                    lstErrorList.Visibility = Visibility.Visible;
                                                    ErrorItemList.Add(new ErrorBinding { ErrorLabel = Context.ResourceProvider.GetString("FileTransferCompletedFor") + " " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/ticks.png") });
                                                }
                                            }
                                            // Successful files are added by name whichever layout
                                            // is active, including files not in _AvailableFiles.
                                            _SuccessfullTransferCollection.Add(_FileName);
                                        }
                                    }
                                    else
                                    {
                                        // This branch covers any status not matched above. It is
                                        // the only one that reports a cancelled transfer:
                                        // uncancelled transfers get the unknown-error text, and
                                        // cancelled ones get the partially-completed text.
                                        if (!TransferOperationObj.IsOperationCancelled)
                                        {
                                            if (OldImplementation == Visibility.Visible)
                                            {
                                                TransferOperationObj.StatusMessageControlBlock.Text = Context.ResourceProvider.GetString("UnknownError");
                                                lstErrorList.Visibility = Visibility.Visible;
                                                ErrorItemList.Add(new ErrorBinding { ErrorLabel = Context.ResourceProvider.GetString("UnKnownErrorWhileDown") + " " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                                                _FailedTransferCollection.Add(TransferOperationObj.StatusMessageControlBlock.Text);
                                            }

                                            if (DownloadAllFilesVisiblity == Visibility.Visible)
                                            {
                                                if (_AvailableFiles.Contains(_FileName))
                                                {
                                                    TransferOperationObj.StatusMessageControlBlock.Text = Context.ResourceProvider.GetString("UnknownError");
                                                    _TotalPercentCompleted = _TotalPercentCompleted + _IndividualPercent;
                                                    CompleteStatus.Value = _TotalPercentCompleted;
                                                    lstErrorList.Visibility = Visibility.Visible; 
                                                    ErrorItemList.Add(new ErrorBinding { ErrorLabel = Context.ResourceProvider.GetString("UnKnownErrorWhileDown") + " " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                                                    _FailedTransferCollection.Add(TransferOperationObj.StatusMessageControlBlock.Text);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (OldImplementation == Visibility.Visible)
                                            {
                                                TransferOperationObj.StatusMessageControlBlock.Text = Context.ResourceProvider.GetString("Transferpartiallycompleted");
                                                lstErrorList.Visibility = Visibility.Visible;
                                                ErrorItemList.Add(new ErrorBinding { ErrorLabel = Context.ResourceProvider.GetString("FileTransPartiallyCompFor") + " " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                                                _FailedTransferCollection.Add(TransferOperationObj.StatusMessageControlBlock.Text);
                                            }

                                            if (DownloadAllFilesVisiblity == Visibility.Visible)
                                            {
                                                if (_AvailableFiles.Contains(_FileName))
                                                {
                                                    TransferOperationObj.StatusMessageControlBlock.Text = Context.ResourceProvider.GetString("Transferpartiallycompleted");
                                                    _TotalPercentCompleted = _TotalPercentCompleted + _IndividualPercent;
                                                    CompleteStatus.Value = _TotalPercentCompleted;
                                                    lstErrorList.Visibility = Visibility.Visible;
                                                    _FailedTransferCollection.Add(TransferOperationObj.StatusMessageControlBlock.Text);
                                                    ErrorItemList.Add(new ErrorBinding { ErrorLabel = Context.ResourceProvider.GetString("FileTransPartiallyCompFor") + " " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                                                }
                                            }
                                        }
                                    }
                                    // BeginTransfer is started after every completion, whatever
                                    // the status and whether or not the transfer was cancelled. It
                                    // runs on its own STA thread rather than on the UI thread that
                                    // handles this event.
                                    Thread HogFileTransfer = new Thread(BeginTransfer);
                                    HogFileTransfer.SetApartmentState(ApartmentState.STA);
                                    HogFileTransfer.Start();
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The handler re-enters itself on the UI thread with the same arguments; Invoke
                // blocks the raising thread until it returns.
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetStatusFileTransferOperationDelegate(SetStatus), sender, e);
            }
        }
        /// <summary>
        /// Will be invoke when on4700 file transfer cancelled
        /// </summary>
        private void On4700FileTransferCancelled()
        {
            // Hides the transfer visuals and sets started to false and completed to true, the same
            // pair SetStatus tests to recognise a finished transfer. The aborted status and the
            // two messages are then applied in that order.
            TransferOperation.ItemTransferStatusVisibility = Visibility.Collapsed;
            TransferOperation.ProgressBarVisibility = Visibility.Collapsed;
            TransferOperation.IsFileTransferOperationinProgress = false;
            TransferOperation.IsFileTransferOperationStarted = false;
            TransferOperation.IsFileTransferOperationcompleted = true;
            FileTransferAbortedStatus();
            ShowUnableTransferMessage();
            ShowInvalidFormatMessage();
        }
    }
}
