/*
 * Part of a WPF control that lets the user pick device service files with checkboxes, starts their
 * transfer and cleans up when a transfer is stopped. Execute runs on the UI thread, using the
 * Dispatcher when called from elsewhere. It resets every status text, queues each checked box in
 * ExportLogQueue and records its name in _NoofCheckBoxChecked, disables the selection controls,
 * then hands off through PreparetoTransfer to BeginTransfer. FileTransferAbortedStatus does the
 * reverse after a stop. It marks every unfinished checked item as stopped, adds one entry per item
 * to _FailedTransferCollection and ErrorItemList, and removes partial historian files locally and,
 * on a worker thread, on the device. It then re-enables and unchecks the boxes and restarts device
 * subscriptions. ShowUnableTransferMessage compares the two shared counts to decide whether every
 * selected item failed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ProLink.DA.Modbus;
using Microsoft.Practices.Composite.Events;
using Unity;
using System.Threading; 
using System.Windows.Threading;
using System.Linq;
using System.Text;
using NLog;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.MessageBox;
using System.IO;

namespace ProLink.Controls
{
    /// <summary>
    /// Follow steps 1a or 1b and 2 to use this custom control in a XAML file.
    ///
    /// Step 1a) Using this custom control in a XAML file that exists in the current project.
    /// Add this XmlNamespace attribute to the root element of the markup file where it is 
    /// to be used:
    ///
    ///     xmlns:MyNamespace="clr-namespace:ProLink.Controls;assembly=ProLink.Controls"
    ///
    ///
    /// Step 1b) Using this custom control in a XAML file that exists in a different project.
    /// Add this XmlNamespace attribute to the root element of the markup file where it is 
    /// to be used:
    ///
    ///     xmlns:MyNamespace="clr-namespace:ProLink.Controls;assembly=ProLink.Controls"
    ///
    /// You will also need to add a project reference from the project where the XAML file lives
    /// to this project and Rebuild to avoid compilation errors:
    ///
    ///     Right click on the target project in the Solution Explorer and
    ///     "Add Reference"->"Projects"->[Browse to and select this project]
    ///
    ///
    /// Step 2)
    /// Go ahead and use your control in the XAML file.
    ///
    ///     <MyNamespace:ServiceFilesControl/>
    ///
    /// </summary>
    public partial class ServiceFilesControl : ProLinkDataControl, IComponentConnector
    {
        #region Private Methods

        /// <summary>
        /// This method is used to update transfer stop status
        /// </summary>
        private void FileTransferAbortedStatus()
        {            
            // Writes the current call stack to the console each time this handler runs, so the
            // output shows which caller reached it.
            Console.WriteLine("FileTransferAbortedStatus   " + System.Environment.StackTrace);

            // IsChecked is a nullable bool, so comparing with true treats an indeterminate box as
            // unchecked. Each block below follows the same rule. An item whose status text is
            // still anything other than the localized "completed" or "partially completed" text is
            // marked stopped, listed as aborted in ErrorItemList and counted once in
            // _FailedTransferCollection. Items that already finished keep their text and add
            // nothing.
            if (AuditLog.IsChecked == true)
            {
                if (AuditLogProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && AuditLogProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    AuditLogProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;
                    // Every entry added here raises the count that ShowUnableTransferMessage
                    // compares with the number of checked boxes.
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("AuditLog"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }
            }
            if (Alarmlog.IsChecked == true)
            {
                if (AlarmlogProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && AlarmlogProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    AlarmlogProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;                                        
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("AlarmLog"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }
             }

            // Only the two historian items react to a partial transfer. The first test matches the
            // partial text and the second excludes it, so for any one status text at most one of
            // the two branches runs.
            if (HistorianThirtyDays.IsChecked == true)
            {
                if (HistorianThirtyDaysProgressTxt.Text == Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    // Local copies in the chosen folder are deleted first, on this thread. The
                    // device-side deletion then runs on a new thread, because
                    // DeleteThirtyDayResidualFiles can sleep for ten seconds and would otherwise
                    // block the UI thread.
                    DeleteThirtyDayLocalFiles();
                    Thread deletethread = new Thread(new ThreadStart(DeleteThirtyDayResidualFiles));
                    deletethread.Start();
                }
                if (HistorianThirtyDaysProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && HistorianThirtyDaysProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    HistorianThirtyDaysProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;                                        
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("HistorianThirtyDays"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                    // The progress bar is refreshed only in the historian branches, and only when
                    // the item is marked stopped.
                    ShowHideProgressBar();
                }
            }

            // Same handling as the thirty-day historian block, using the one-day file list and its
            // own status text.
            if (HistorianOneDay.IsChecked == true)
            {
                if (HistorianOneDaysProgressTxt.Text == Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    // Deletes the local one-day files synchronously, then leaves the device-side
                    // cleanup, with its ten-second wait, to a background thread.
                    DeleteOneDayLocalFiles();
                    Thread deletethread = new Thread(new ThreadStart(DeleteOneDayResidualFiles));
                    deletethread.Start();
                }
                if (HistorianOneDaysProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && HistorianOneDaysProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    HistorianOneDaysProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;                                        
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("HistorianOneDay"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                    ShowHideProgressBar(); 
                }

            }
            
               
            // This and the remaining blocks have no partial-transfer cleanup. They only mark an
            // unfinished checked item as stopped and record it as aborted under its own localized
            // label.
            if (TotalizerLog.IsChecked == true)
            {
                if (TotalizerLogProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && TotalizerLogProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    TotalizerLogProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;                                        
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("TotalizerLog"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });                   
                }
            }

            if (TotalizerHistory.IsChecked == true)
            {
                if (TotalizerHistoryProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && TotalizerHistoryProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    TotalizerHistoryProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;                                        
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("TotalizerHistory"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }

            }

            if (SmartVerificationlog.IsChecked == true)
            {
                if (SmartVerificationlogProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && SmartVerificationlogProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    SmartVerificationlogProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;                                        
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("SMV20Runs"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }
            }

            // The factory default configuration item reports through FactoryConfigFileProgressTxt,
            // whose name differs from the checkbox's.
            if (SaveFactoryDefaultConfiguration.IsChecked == true)
            {
                if (FactoryConfigFileProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && FactoryConfigFileProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    FactoryConfigFileProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;                                        
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("FactoryConfigFile"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }
            }

            if (AssertLog.IsChecked == true)
            {
                if (AssertLogProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && AssertLogProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    AssertLogProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;                                        
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("AssertLog"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }
            }

            if (SupportContact.IsChecked == true)
            {
                if (SuportContactProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && SuportContactProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    SuportContactProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("SupportContact_Label"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }
            }

            if (SecurityLog.IsChecked == true)
            {
                if (SecurityLogProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && SecurityLogProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    SecurityLogProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;                                        
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("SecurityLog"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }
            }

            if (ServiceDump.IsChecked == true)
            {
                if (ServiceDumpProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && ServiceDumpProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    ServiceDumpProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;                                        
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("ServiceDump"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }
            }
            if (EthernetEDSFile.IsChecked == true)
            {
                if (EthernetEDSFileProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && EthernetEDSFileProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    EthernetEDSFileProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;                                        
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("EthernetEDSFile_Label"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }
            }
            if (EthernetGSDFile.IsChecked == true)
            {
                if (EthernetGSDFileProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && EthernetGSDFileProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    EthernetGSDFileProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;                                        
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("EthernetGSDFile_Label"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }
            }
            // The SSL certificate item uses SSL_Certificate_Progress_Txt, and its aborted entry
            // takes the "5700_Web_SSL_Certificate" resource as its label.
            if (GenerateSSLCertificate.IsChecked == true)
            {
                if (SSL_Certificate_Progress_Txt.Text != Context.ResourceProvider.GetString("TransferCompleted") && SSL_Certificate_Progress_Txt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    SSL_Certificate_Progress_Txt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("5700_Web_SSL_Certificate"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }
            }
            if (SMVTwentyFourBuffer.IsChecked == true)
            {
                if (SMVTwentyFourProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && SMVTwentyFourProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    SMVTwentyFourProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("SMVTwentyFourBuffer"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }
            }
            // The SMVLongTerm checkbox reports through SMVLifeTimeProgressTxt.
            if (SMVLongTerm.IsChecked == true)
            {
                if (SMVLifeTimeProgressTxt.Text != Context.ResourceProvider.GetString("TransferCompleted") && SMVLifeTimeProgressTxt.Text != Context.ResourceProvider.GetString("Transferpartiallycompleted"))
                {
                    SMVLifeTimeProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
                    lstErrorList.Visibility = Visibility.Visible;
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("FileTransferStop"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferAborted") + " " + Context.ResourceProvider.GetString("SMVLongTerm"), ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }
            }

            // A chained assignment that sets IsEnabled to true on the save button, the all-files
            // box and the same seventeen item checkboxes that Execute disables when a transfer
            // starts. This lets the user make a new selection.
            SaveLogOperation.IsEnabled = AllServicceFiles.IsEnabled = AuditLog.IsEnabled = Alarmlog.IsEnabled = SMVLongTerm.IsEnabled = SmartVerificationlog.IsEnabled = SaveFactoryDefaultConfiguration.IsEnabled = AssertLog.IsEnabled = ServiceDump.IsEnabled = SecurityLog.IsEnabled = HistorianThirtyDays.IsEnabled = HistorianOneDay.IsEnabled = TotalizerLog.IsEnabled = TotalizerHistory.IsEnabled = SupportContact.IsEnabled = EthernetEDSFile.IsEnabled = EthernetGSDFile.IsEnabled = GenerateSSLCertificate.IsEnabled = SMVTwentyFourBuffer.IsEnabled = true;

            // Only in the download-all-files view: flags the control as stopped, writes a stopped
            // device status, zeroes the overall progress and clears its text. It also collapses
            // the error list that the blocks above may just have made visible, shows the single
            // download button and hides the cancel button.
            if (DownloadAllFilesVisiblity == Visibility.Visible)
            {
                _IsStopped = true;
                CurrentFileTransfer.Text = Context.ResourceProvider.GetString("DeviceStatus") + ": " + Context.ResourceProvider.GetString("FileTransferStop");
                CompleteStatus.Value = 0;
                TextStatus.Text = string.Empty;
                lstErrorList.Visibility = Visibility.Collapsed;
                ButtonDownloadAllFiles = true;
                OneButtonVisibility = Visibility.Visible;
                CancelButtonVisibility = Visibility.Collapsed;
            }
            // Clears the process and cancellation flags on TransferOperation, so the next transfer
            // does not start already cancelled, and disables the cancel button.
            TransferOperation.ProcessExists = false;
            CancelLogOperation.IsEnabled = false;
            // The device's file transfer operation object can be null, so its status flag is
            // cleared only when the object exists.
            if (Context.Device.IsFileTransferOperation != null)
            {
                Context.Device.IsFileTransferOperation.FileTransferOperationStatus = false;
            }
            TransferOperation.IsOperationCancelled = false;
            // Unchecks all seventeen item checkboxes. Convert.ToBoolean returns false for a null
            // (indeterminate) IsChecked, so only boxes that are truly checked are changed. Each
            // entry is cast with as, so every control in this array has to be a CheckBox.
            foreach (Control control in new Control[]{
                AuditLog, Alarmlog, HistorianThirtyDays, HistorianOneDay, 
                TotalizerLog, TotalizerHistory, SMVLongTerm, 
                SmartVerificationlog, SaveFactoryDefaultConfiguration, 
                AssertLog, SupportContact, SecurityLog, ServiceDump,
                EthernetEDSFile, EthernetGSDFile, GenerateSSLCertificate, SMVTwentyFourBuffer })
            {
                CheckBox checkbox = (control as CheckBox);
                if (Convert.ToBoolean(checkbox.IsChecked))
                    checkbox.IsChecked = false;
            }
            
            // Both ProcessViz checkboxes are re-enabled only if a file exists at _ProcessVizPath.
            // Otherwise they keep their current enabled state.
            if (File.Exists(_ProcessVizPath))
            {
                AdditionalOptionsProcessVizCheckBox.IsEnabled = DownloadAllFilesProcessVizCheckBox.IsEnabled = true;
            }

            // StartAllSubscription after Cancelled Transfer Operation
            Context.Device.StartAllSubscription();
        }


        /// <summary>
        /// This method is used to delete one day local file already exists 
        /// </summary>
        private void DeleteOneDayLocalFiles()
        {
            // Deletes, from the folder selected in folderDialog, each local file named in the
            // one-day transfer list. A null or empty list leaves the folder untouched. For
            // example, a selected path "C:\Logs" and a file name "day1.csv" combine to
            // "C:\Logs\day1.csv", which is deleted only if it exists.
            if (TansferOneDayLstSDcarditems != null)
            {
                if (TansferOneDayLstSDcarditems.Count > 0)
                {
                    foreach (SDCardTreeViewItem file in TansferOneDayLstSDcarditems)
                    {
                        if (System.IO.File.Exists(Path.Combine(folderDialog.SelectedPath, Convert.ToString(file.FileName))))
                        {
                            System.IO.File.Delete(Path.Combine(folderDialog.SelectedPath, Convert.ToString(file.FileName)));
                        }
                    }
                }
            }
        }

       /// <summary>
        /// This method is used to delete thirty day log local file already exists 
        /// </summary>
        private void DeleteThirtyDayLocalFiles()
        {
            // Same as the one-day version, but driven by the thirty-day transfer list. It relies
            // on folderDialog.SelectedPath still holding the folder the transfer wrote into.
            if (TansferThirtyDayLstSDcarditems != null)
            {
                if (TansferThirtyDayLstSDcarditems.Count > 0)
                {
                    foreach (SDCardTreeViewItem file in TansferThirtyDayLstSDcarditems)
                    {
                        if (System.IO.File.Exists(Path.Combine(folderDialog.SelectedPath, Convert.ToString(file.FileName))))
                        {
                            System.IO.File.Delete(Path.Combine(folderDialog.SelectedPath, Convert.ToString(file.FileName)));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method is used to delete one day log residual data
        /// </summary>
        private void DeleteOneDayResidualFiles()
        {
            // Runs on the worker thread started from FileTransferAbortedStatus. It does nothing
            // when the list is null or empty, when the device reports the "IsWiFi" feature, or
            // when the device type code is not one of the four listed values. Context.Device is
            // cast to Device, so a device object of another type throws here.
            if (TansferOneDayLstSDcarditems != null)
            {
                if (!Context.Device.IsFeatureEnabled("IsWiFi"))
                {
                    if (TansferOneDayLstSDcarditems.Count > 0)
                    {
                        if (((Device)(Context.Device)).Identity.DeviceTypeCode == 70 || ((Device)(Context.Device)).Identity.DeviceTypeCode == 78 || ((Device)(Context.Device)).Identity.DeviceTypeCode == 76 || ((Device)(Context.Device)).Identity.DeviceTypeCode == 79)
                        {
                            // Waits ten seconds before sending any delete requests. It then calls
                            // TransferOperation.DeleteFile with the "a:\" path and each file name
                            // in the one-day list.
                            Thread.Sleep(10000);
                            foreach (SDCardTreeViewItem file in TansferOneDayLstSDcarditems)
                            {
                                TransferOperation.DeleteFile("a:\\", file.FileName);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// This method is used to delete thirty log residual data
        /// </summary>
        private void DeleteThirtyDayResidualFiles()
        {
            // Thirty-day counterpart of DeleteOneDayResidualFiles, with the same Wi-Fi, empty-list
            // and device-type-code checks.
            if (TansferThirtyDayLstSDcarditems != null)
            {
                if (!Context.Device.IsFeatureEnabled("IsWiFi"))
                {
                    if (TansferThirtyDayLstSDcarditems.Count > 0)
                    {
                        if (((Device)(Context.Device)).Identity.DeviceTypeCode == 70 || ((Device)(Context.Device)).Identity.DeviceTypeCode == 78 || ((Device)(Context.Device)).Identity.DeviceTypeCode == 76 || ((Device)(Context.Device)).Identity.DeviceTypeCode == 79)
                        {
                            // The same ten-second pause runs on the background thread, so the UI
                            // stays responsive. After it, each thirty-day file name is deleted
                            // through TransferOperation.
                            Thread.Sleep(10000);
                            foreach (SDCardTreeViewItem file in TansferThirtyDayLstSDcarditems)
                            {
                                TransferOperation.DeleteFile("a:\\", file.FileName);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// This method is used to show message when unable to transfer
        /// </summary>
        private void ShowUnableTransferMessage()
        {
            // Compares counts, not identities. If three boxes were checked and three failure
            // entries exist, every selection is treated as failed. Because
            // FileTransferAbortedStatus adds one entry per unfinished item, this holds when none
            // of the checked items completed.
            if (_NoofCheckBoxChecked.Count == _FailedTransferCollection.Count)
            {
                // The message is shown only when either ProcessViz checkbox is checked. After the
                // message both checkboxes are set to checked, and _IsValue is set to true before
                // the box appears.
                if (AdditionalOptionsProcessVizCheckBox.IsChecked == true || DownloadAllFilesProcessVizCheckBox.IsChecked == true)
                {
                    _IsValue = true;
                    ProlinkMessageBox.Show(Context.ResourceProvider.GetString("ProcessVizErrorMessage"),
                                           Context.ResourceProvider.GetString("ProLinkIII"),
                                           MessageBoxButtons.OK,
                                           MessageBoxImage.Hand);
                    AdditionalOptionsProcessVizCheckBox.IsChecked = DownloadAllFilesProcessVizCheckBox.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// This method is used to first thread to send file to file transfer
        /// </summary>
        private void Execute()
        {
            // When called from a thread other than the UI thread, Dispatcher.Invoke re-runs
            // Execute on the UI thread and blocks the caller until it returns. This is needed
            // because every step below reads or writes WPF controls.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new ServiceExecuteDelegate(Execute));
            }
            else
            {
                // Collects the checked boxes so the code can tell whether anything was selected
                // and pass the selection on to PreparetoTransfer.
                List<CheckBox> list = new List<CheckBox>();

                // Resets all seventeen status texts to the localized "ready" text.
                // FileTransferAbortedStatus later tests these texts against the completed and
                // partial texts, so a stale "completed" from an earlier run would otherwise hide a
                // stop.
                foreach (TextBlock text in new TextBlock[] { AuditLogProgressTxt, 
                    AlarmlogProgressTxt, HistorianThirtyDaysProgressTxt, 
                    HistorianOneDaysProgressTxt, TotalizerLogProgressTxt, 
                    TotalizerHistoryProgressTxt, SMVLifeTimeProgressTxt, 
                    SmartVerificationlogProgressTxt, AssertLogProgressTxt, 
                    SuportContactProgressTxt, FactoryConfigFileProgressTxt, SecurityLogProgressTxt,
                    ServiceDumpProgressTxt,EthernetEDSFileProgressTxt,EthernetGSDFileProgressTxt,
                    SSL_Certificate_Progress_Txt,SMVTwentyFourProgressTxt })
                {
                    text.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
                }
                // The array order sets the order in which checked items enter ExportLogQueue. For
                // example, checking Alarmlog and AuditLog queues AuditLog first.
                foreach (Control control in new Control[]{
                AuditLog,
                Alarmlog, 
                HistorianThirtyDays,
                HistorianOneDay,
                TotalizerLog, 
                TotalizerHistory, 
                SMVLongTerm, 
                SmartVerificationlog, 
                SaveFactoryDefaultConfiguration,
                AssertLog, 
                SupportContact, 
                SecurityLog, 
                ServiceDump,
                EthernetEDSFile, EthernetGSDFile, GenerateSSLCertificate, 
                SMVTwentyFourBuffer})
                {
                    CheckBox checkbox = (control as CheckBox);
                    // As in the abort handler, Convert.ToBoolean turns a null IsChecked into
                    // false, so indeterminate boxes are not queued.
                    if (Convert.ToBoolean(checkbox.IsChecked))
                    {
                        // The name count recorded here is what ShowUnableTransferMessage compares
                        // against the failure count.
                        _NoofCheckBoxChecked.Add(control.Name);
                        ExportLogQueue.Enqueue(control);
                        list.Add(checkbox);

                    }

                }

                // The controls are locked only when at least one box is checked. The chained
                // assignment disables the same set that FileTransferAbortedStatus re-enables, and
                // the single download button is hidden.
                if (list.Count > 0)
                {

                    SaveLogOperation.IsEnabled = AllServicceFiles.IsEnabled = AuditLog.IsEnabled = Alarmlog.IsEnabled = SMVLongTerm.IsEnabled = SmartVerificationlog.IsEnabled = SaveFactoryDefaultConfiguration.IsEnabled = AssertLog.IsEnabled = ServiceDump.IsEnabled = SecurityLog.IsEnabled = HistorianOneDay.IsEnabled = TotalizerLog.IsEnabled = TotalizerHistory.IsEnabled = HistorianThirtyDays.IsEnabled = SupportContact.IsEnabled = EthernetEDSFile.IsEnabled = EthernetGSDFile.IsEnabled = GenerateSSLCertificate.IsEnabled = SMVTwentyFourBuffer.IsEnabled = false;
                    
                    ButtonDownloadAllFiles = false;
                    OneButtonVisibility = Visibility.Collapsed;
                }
                // Called even when nothing was checked, so BeginTransfer runs with an empty
                // ExportLogQueue contribution from this call.
                PreparetoTransfer(list);
            }
        }

        /// <summary>
        /// This method Prepare to Transfer second to third thread
        /// </summary>
        /// <param name="LstPrepareTansfer">List of checkbox value</param>
        private void PreparetoTransfer(List<CheckBox> LstPrepareTansfer)
        {
            // Same Dispatcher pattern as Execute. Off the UI thread it re-invokes itself
            // synchronously with the same list, and on the UI thread it calls BeginTransfer.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new ServicePreparetoTransferDelegate(PreparetoTransfer), LstPrepareTansfer);
            }
            else
            {
                BeginTransfer();
            }
        }

        #endregion
    }
}
