/*
 * Runs the chain of service-file transfers from the connected device and reports their progress
 * and failures in the control's UI. When a background worker completes, the device's "a:" listing
 * is compared with the stored lstSDCarditems, and new or changed files go to a multi-file read
 * through the shared TransferOperation object. The timer handler and ProceedFileTransfer start
 * each queued transfer, which is a ProLog buffer worker, an alarm archive copy or a plain file
 * copy with retries. Each method that touches controls moves itself onto the dispatcher thread
 * first, either through CheckAccess and a synchronous Invoke or through
 * Application.Current.Dispatcher. Failure and "nothing to do" paths end by calling BeginTransfer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using Gigasoft.ProEssentials;
using Gigasoft.ProEssentials.Enums;
using System.Windows.Threading;
using CustomWPFColorPicker;
using ServiceDevice = ProLink.ServiceTool.Device;

namespace ProLink.Controls
{
    public partial class ServiceFilesControl : ProLinkDataControl
    {
        #region Private Methods
        /// <summary>
        /// Handles the RunWorkerCompleted event of the Work control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        void _Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Called off the UI thread, the method re-invokes itself synchronously on the
            // dispatcher (see the else branch), so the body below always runs on the UI thread.
            if (this.Dispatcher.CheckAccess())
            {
                // Convert.ToBoolean turns a null result into false, so a worker that set no result
                // skips the comparison and goes straight to BeginTransfer.
                if (Convert.ToBoolean(e.Result))
                {
                    if (!TransferOperation.IsOperationCancelled)
                    {

                        bool IsDatetimefile = false;
                        // A new list is built on each completion, so items picked in an earlier
                        // run are not carried over.
                        TansferThirtyDayLstSDcarditems = new List<SDCardTreeViewItem>();
                        foreach (SDCardTreeViewItem item in TransferOperation.GetDirFileInfo("a:", "a:", true, out IsDatetimefile, true))
                        {
                            // An item is picked when no stored entry has the same name and the
                            // same modification time and it is not a "File folder"; e.g.
                            // "log1.txt" stored at T1 but now reported at T2 has no match and is
                            // added, while one still at T1 is skipped. For Eclipse or Sigma device
                            // types, "raw_his_data.bin" is picked whatever the comparison gives.
                            if ((lstSDCarditems.Where(l =>
                            {
                                if (l.FileName == item.FileName)
                                {
                                    return l.DateTimeModified == item.DateTimeModified;
                                }
                                else
                                {
                                    return false;
                                }
                            }).FirstOrDefault() == null
                            && item.Type != "File folder")
                            || ((
                            ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == (int)ServiceDevice.SupportedDevice.Eclipse
                            || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == (int)ServiceDevice.SupportedDevice.Sigma
                            ) && (
                            item.FileName == "raw_his_data.bin"
                            )))

                            {
                                TansferThirtyDayLstSDcarditems.Add(item);
                            }
                        }
                        // Cancellation is checked again because it may have been requested while
                        // the listing was read; only a non-empty list reaches the thirty-day
                        // progress controls.
                        if (TansferThirtyDayLstSDcarditems.Count > 0 && !TransferOperation.IsOperationCancelled)
                        {
                            StartMultipleFileTransfer("a:", TansferThirtyDayLstSDcarditems, HistorianThirtyDaysProgress, HistorianThirtyDaysProgressTxt);
                        }
                        else
                        {
                            // Nothing to transfer: the progress bar is hidden, the not-transferred
                            // message is shown and also logged as an error entry labelled with
                            // _FileName, not with any listed file.
                            HistorianThirtyDaysProgress.Visibility = Visibility.Hidden;
                            HistorianThirtyDaysProgressTxt.Text = Context.ResourceProvider.GetString("HistorianFIlesNotTransferredMessage");
                            ErrorItemList.Add(new ErrorBinding
                            {
                                ErrorLabel = Context.ResourceProvider.GetString("HistorianFIlesNotTransferredMessage") + " " + Context.ResourceProvider.GetString("FileName") + ": " + _FileName,
                                ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico")
                            });
                            // Only this branch calls BeginTransfer; the branch that starts the
                            // multi-file read does not call it here.
                            BeginTransfer();
                        }
                    }
                    else
                    {
                        BeginTransfer();
                    }
                }
                else
                {
                    BeginTransfer();
                }
            }
            else
            {
                // Invoke blocks the worker's completion thread until the UI-thread call returns.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new _Worker_RunWorkerCompletedDelegate(_Worker_RunWorkerCompleted), sender, e);
            }
        }
        /// <summary>
        /// Starts the multiple file transfer.
        /// </summary>
        /// <param name="FilePath">The file path.</param>
        /// <param name="lstSDcarditems">The LST sdcarditems.</param>
        /// <param name="ProgressbarControlname">The progressbar controlname.</param>
        /// <param name="StatusControlName">Name of the status control.</param>
        /// <returns></returns>
        bool StartMultipleFileTransfer(string FilePath, List<SDCardTreeViewItem> lstSDcarditems, ProLinkProgressBar ProgressbarControlname, TextBlock StatusControlName)
        {
            // The return value is true in every case, including when the work is marshalled
            // through Invoke.
            if (this.Dispatcher.CheckAccess())
            {
                // The progress bar, status block and file-name flag are stored on the shared
                // TransferOperation before the read starts, so the read reports into the controls
                // passed by the caller.
                TransferOperation.Progressbarcontrol = ProgressbarControlname;
                TransferOperation.StatusMessageControlBlock = StatusControlName;
                TransferOperation.DisplayFileName = true;
                bool BufferReadSupported = true;
                // Buffered reads are turned off whenever the device has the "IsWiFi" feature
                // enabled.
                if (Context.Device.IsFeatureEnabled("IsWiFi"))
                {
                    BufferReadSupported = false;
                }

                // FileTranferApp picks which read routine is used; both write into the folder
                // chosen in folderDialog.
                if (TransferOperation.FileTranferApp)
                {
                    TransferOperation.ReadMultipleFile_FileTransferApp(FilePath, folderDialog.SelectedPath, lstSDcarditems, BufferReadSupported, false);
                }
                else
                {
                    TransferOperation.ReadMultipleFile(FilePath, folderDialog.SelectedPath, lstSDcarditems, BufferReadSupported);
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new StartMultipleFileTransferDelegate(StartMultipleFileTransfer), FilePath, lstSDcarditems, ProgressbarControlname, StatusControlName);
            }
            return true;
        }
        /// <summary>
        /// Handles the Elapsed event of the _Timer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Timers.ElapsedEventArgs"/> instance containing the event data.</param>
        void _Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            (sender as System.Timers.Timer).Stop();
            // With no pending transfer, or after cancellation, control goes back to BeginTransfer
            // without starting anything.
            if (ServiceFiletransfer != null && !TransferOperation.IsOperationCancelled)
            {
                // This runs on the timer's thread; ProceedFileTransfer moves itself onto the
                // dispatcher.
                ProceedFileTransfer(ServiceFiletransfer);
            }
            else
            {
                BeginTransfer();
            }

        }

        /// <summary>
        /// This method is used to proceed with transfer of logs
        /// </summary>
        /// <param name="ServiceFiletransfer">Service file Navigation</param>
        public bool ProceedFileTransfer(ServiceLogFileTransferCollection ServiceFiletransfer)
        {
            bool isSuccess = false;
            if (this.Dispatcher.CheckAccess())
            {
                // Only the exact path "a:\\ProLog" starts the buffer worker; this branch returns
                // true at the end of the method without waiting for the worker.
                if (ServiceFiletransfer.Filepath != null && ServiceFiletransfer.Filepath == "a:\\ProLog")
                {
                    _SMVBufferThread = new BackgroundWorker();
                    _SMVBufferThread.WorkerSupportsCancellation = true;
                    // The cancel flag is cleared before the worker starts;
                    // Abort24HourBufferTransfer sets it again.
                    _IsOperationCancelled = false;
                    _SMVBufferThread.DoWork += new DoWorkEventHandler(_SMVBufferThread_DoWork);
                    _SMVBufferThread.RunWorkerAsync();
                }
                else if (ConditionArchive)
                {
                    // Alarm archive copies get two attempts with one pause between them.
                    isSuccess = StartAlarmFileTransfer(ServiceFiletransfer.Filepath, ServiceFiletransfer.Filename, ServiceFiletransfer.DestinationFilepath);
                    if (!isSuccess)
                    {
                        // The pause is 2000 ms when BaudRateEnch4700 returns true, otherwise 5000
                        // ms, and it sleeps the dispatcher thread.
                        Thread.Sleep(TransferOperation.BaudRateEnch4700() ? 2000 : 5000);
                        isSuccess = StartAlarmFileTransfer(ServiceFiletransfer.Filepath, ServiceFiletransfer.Filename, ServiceFiletransfer.DestinationFilepath);
                    }
                    if (!isSuccess)
                    {
                        // BeginTransfer is called here only after the final failed attempt.
                        BeginTransfer();
                    }
                    return isSuccess;
                }
                else
                {
                    // Plain copies get up to three attempts, so a full failure waits twice: 4 s or
                    // 10 s in total.
                    isSuccess = StartFileTransfer(ServiceFiletransfer.Filepath, ServiceFiletransfer.Filename, ServiceFiletransfer.ProgressbarControlName, ServiceFiletransfer.StatusmessageControlname);
                    if (!isSuccess)
                    {
                        Thread.Sleep(TransferOperation.BaudRateEnch4700() ? 2000 : 5000);
                        isSuccess = StartFileTransfer(ServiceFiletransfer.Filepath, ServiceFiletransfer.Filename, ServiceFiletransfer.ProgressbarControlName, ServiceFiletransfer.StatusmessageControlname);
                    }
                    if (!isSuccess)
                    {
                        Thread.Sleep(TransferOperation.BaudRateEnch4700() ? 2000 : 5000);
                        isSuccess = StartFileTransfer(ServiceFiletransfer.Filepath, ServiceFiletransfer.Filename, ServiceFiletransfer.ProgressbarControlName, ServiceFiletransfer.StatusmessageControlname);
                    }
                    if (!isSuccess)
                    {
                        // Failures are reported only when the caller supplied a status control;
                        // BeginTransfer runs either way.
                        if (ServiceFiletransfer.StatusmessageControlname != null)
                        {
                            // "FactoryConfig.cfg" gets the "no file available" text; every other
                            // file gets "file not found".
                            string errorMessage = ServiceFiletransfer.Filename == "FactoryConfig.cfg" ? Context.ResourceProvider.GetString("NoFileAvailable_label") : Context.ResourceProvider.GetString("FileNotFound");
                            // The two checks below are independent; when both hold, the same error
                            // entry and message are added twice.
                            if (OldImplementation == Visibility.Visible)
                            {
                                ServiceFiletransfer.StatusmessageControlname.Text = errorMessage;
                                lstErrorList.Visibility = Visibility.Visible;
                                ErrorItemList.Add(new ErrorBinding
                                {
                                    ErrorLabel = errorMessage + " " + Context.ResourceProvider.GetString("FileName") + ": " + _FileName,
                                    ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico")
                                });
                                _FailedTransferCollection.Add(errorMessage);
                            }
                            // This check applies only when _FileName is among _AvailableFiles and
                            // the download-all view is visible.
                            if (_AvailableFiles.Contains(_FileName) && DownloadAllFilesVisiblity == Visibility.Visible)
                            {
                                ServiceFiletransfer.StatusmessageControlname.Text = errorMessage;
                                lstErrorList.Visibility = Visibility.Visible;
                                ErrorItemList.Add(new ErrorBinding
                                {
                                    ErrorLabel = errorMessage + " " + Context.ResourceProvider.GetString("FileName") + ": " + _FileName,
                                    ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico")
                                });
                                _FailedTransferCollection.Add(errorMessage);
                            }
                        }
                        BeginTransfer();
                    }
                    return isSuccess;
                }
            }
            else
            {
                // The marshalled call's result is dropped; the caller gets true from the line
                // below.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ServiceFilesControl.UpdatestatusTextrDelegate(ProceedFileTransfer), ServiceFiletransfer);
            }
            return true;
        }

        #region "3.1 version change for XFER implementation"
        /// <summary>
        /// Aborts the 24 hour buffer transfer.
        /// </summary>
        private void Abort24HourBufferTransfer()
        {
            // The parsed buffer is cleared and released before the UI is reset.
            if (_ParsedData != null)
            {
                _ParsedData.Clear();
                _ParsedData = null;
            }

            // UI changes go through the application dispatcher, so abort can be called from the
            // worker thread.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                UpdateProgressBarValue(0);
                SMVTwentyFourProgress.Visibility = System.Windows.Visibility.Hidden;
                SMVTwentyFourProgressTxt.Visibility = System.Windows.Visibility.Visible;
            }));

            if (_SMVBufferThread != null)
            {
                // CancelAsync only requests a stop; the running DoWork sees it only if it checks
                // for cancellation. The handler is then detached and the field nulled, so the next
                // ProLog transfer builds a new worker.
                _SMVBufferThread.CancelAsync();
                _SMVBufferThread.Dispose();
                _SMVBufferThread.DoWork -= new DoWorkEventHandler(_SMVBufferThread_DoWork);
                _SMVBufferThread = null;
            }

            _CurrentNameOfFile = string.Empty;
            // BeginTransfer runs before _IsOperationCancelled is set, so code reached from
            // BeginTransfer still sees the earlier value of the flag.
            BeginTransfer();
            _IsOperationCancelled = true;
        }

        /// <summary>
        /// Updates the progress bar value.
        /// </summary>
        /// <param name="value">The value.</param>
        private void UpdateProgressBarValue(int value)
        {
            // The update is marshalled synchronously onto the application dispatcher, so it can be
            // called from any thread.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                SMVTwentyFourProgress.UpdateProgressBarValue(value);
            }));
        }
        #endregion
        #endregion
    }
}
