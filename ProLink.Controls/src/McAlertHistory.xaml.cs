/*
 * This control shows a device's alert history in a grid and can copy the alert log file from the
 * device's SD card into a local text file. InitialDeclaration reads the device UID, tag and time
 * zone, then builds the view model that fills the grid. It also subscribes to a device value
 * container so that each change reloads the list. UpdatedataSource rebinds the grid and swaps the
 * loading animation for the grid, moving itself onto the UI thread when needed. Saving writes the
 * AlarmLog item, pauses subscriptions, lists the device directory and starts a
 * FileTransferOperation, whose PropertyChanged events drive a progress bar and restore the
 * controls when it finishes.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media;
using ProLink.Core.Util;

namespace ProLink.Controls
{
    public partial class MCAlertHistory : ProLinkWidgetControl
    {
        /// <summary>
        /// Used only to record a failure to load the loading animation.
        /// </summary>
        private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created anew by each InitialDeclaration and null before Initialize has run, which is why
        /// every handler checks it first.
        /// </summary>
        MCAlertHistoryViewModel _AlertHistoryViewModel;
        /// <summary>
        /// Kept so that Unloaded can detach the reload handler from the same container it was
        /// attached to.
        /// </summary>
        IValueContainer LastAlertID;
        /// <summary>
        /// Text placed after "GMT" in the date-time column header; it stays empty when no time zone
        /// enumeration item matches, giving "(GMT)".
        /// </summary>
        private String TimeZoneHeader = string.Empty;
        /// <summary>
        /// True between Loaded and Unloaded; while it is false, changes to the last alert ID do not
        /// reload the list.
        /// </summary>
        bool _IsWidgetActive = false;
        /// <summary>
        /// Set by Unloaded and cleared by InitialDeclaration, so Loaded rebuilds the control only
        /// when it comes back after an unload, not on the first load after Initialize.
        /// </summary>
        bool ClosedWidget = false;
        /// <summary>
        /// Held in a field so that Dispose can release the GDI+ image.
        /// </summary>
        System.Drawing.Image image = null;
        public MCAlertHistory()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MCAlertHistory_Loaded);
            this.Unloaded += new RoutedEventHandler(MCAlertHistory_Unloaded);
        }
        /// <summary>
        /// Unloaded tears down everything InitialDeclaration set up, so that a later Loaded can
        /// rebuild it cleanly.
        /// </summary>
        private void MCAlertHistory_Unloaded(object sender, RoutedEventArgs e)
        {
            _IsWidgetActive = false;
            ClosedWidget = true;
            if (_AlertHistoryViewModel != null)
            {
                // Stops the view model's background work so it does not keep loading alerts for a
                // control that is no longer shown.
                _AlertHistoryViewModel.StopThread();

            }
            if (LastAlertID != null)
            {
                // An attached handler keeps a reference to this control; detaching it also keeps
                // an old container from reloading after the control is gone.
                LastAlertID.ValueChanged -= new ValueChangedDelegate(LastAlertID_ValueChanged);
                LastAlertID = null;
            }
            if (ExportWriteCoilItems != null)
            {
                // Refilled by the next save click.
                ExportWriteCoilItems.Clear();
            }
            if (TransferOperation != null)
            {
                // Only the handler is detached; the operation object stays and is replaced on the
                // next save click.
                TransferOperation.PropertyChanged -= FileTransferOperation_PropertyChanged;
            }
        }
        private void MCAlertHistory_Loaded(object sender, RoutedEventArgs e)
        {
            _IsWidgetActive = true;
            if (_AlertHistoryViewModel != null && ClosedWidget)
            {
                InitialDeclaration();
                // The save button is re-enabled only when the device reports no file transfer
                // running; otherwise it keeps its current state.
                if(DeviceWidget.Device.IsFileTransferOperation.FileTransferOperationStatus==false)
                    SaveAlertHistoryFromMemory.IsEnabled = true;
            }
        }
        public override void Initialize()
        {
            base.Initialize();
            InitialDeclaration();
        }
        /// <summary>
        /// TimeZoneHeader must be set before ApplyLabels, because the date-time column header is
        /// built from it. If the device read fails, the method returns before the view model is
        /// created, so the grid stays empty and the reload subscription is never made.
        /// </summary>
        private void InitialDeclaration()
        {
            txtShowNote.Visibility = Visibility.Collapsed;
            ClosedWidget = false;
            ProLink.Core.ItemCollection coll = new ProLink.Core.ItemCollection();
            coll.Add(new Item("DeviceUID"));
            coll.Add(new Item("Tag_Str8"));
            coll.Add(new Item("TimeZone"));
            ItemValueResultCollection results = null;
            DiagnosticInfoCollection diagnostics = null;
            StatusCode code = Context.Device.Read(new OperationContext(), coll, out results, out diagnostics);
            if (!StatusCode.IsGood(code)) return;
            // A missing or null time zone becomes 0, and that value is still looked up in the
            // enumeration.
            int TimeZone = results.Contains("TimeZone") && results["TimeZone"].Value != null ? Convert.ToInt16(results["TimeZone"].Value) : 0;
            EnumItemDefinition enumTimeZone = ((Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("TimeZoneEnumeration").GetItemMatchingValue(TimeZone);
            UInt32 DeviceUID = results.Contains("DeviceUID") && results["DeviceUID"].Value != null ? (UInt32)Convert.ToUInt32(results["DeviceUID"].Value) : (UInt32)0;
            string Tag = results.Contains("Tag_Str8") && results["Tag_Str8"].Value != null ? Convert.ToString(results["Tag_Str8"].Value) : string.Empty; 
            // The UID is shown in hexadecimal, so 1234 is displayed as "4D2".
            txtDeviceUID.Text = DeviceUID.ToString("X");
            txtDeviceTag.Text = Tag;

            if (enumTimeZone != null && enumTimeZone.AlternateName != null)
            {
                // A value without a minus sign gets a plus, so "5:30" becomes "+5:30" and "-3"
                // stays "-3".
                TimeZoneHeader = enumTimeZone.AlternateName.Contains('-') ? enumTimeZone.AlternateName : "+" + enumTimeZone.AlternateName;
            }
            ApplyLabels();
            InitializeInProgressANimation();
            _AlertHistoryViewModel = new MCAlertHistoryViewModel(Context.Device, this, null);

            this.DataContext = _AlertHistoryViewModel;
            // The grid is bound straight to the view model's list; UpdatedataSource rebinds it
            // when the list has been reloaded.
            grdAlertHistory.ItemsSource = _AlertHistoryViewModel.lstAlertHistory;
            grdAlertHistory.Items.Refresh();
            // The flag is set before LoadCollection runs.
            _AlertHistoryViewModel.IsWidgetActive = true;
            _AlertHistoryViewModel.LoadCollection();
            // No PropertyChanged handler is attached here. This instance only makes sure
            // TransferOperation is not null when the click handler detaches from it and replaces
            // it with a subscribed one.
            TransferOperation = new FileTransferOperation(Context.Device);
            bool IsValidSD = Context.Device.IsFeatureEnabled("IsSDCardValid");
            // The save button and its note are shown only when the device reports the
            // "IsSDCardValid" feature as enabled.
            txtsaveHistory.Visibility = SaveAlertHistoryFromMemory.Visibility = IsValidSD ? Visibility.Visible : Visibility.Collapsed;
            LastAlertID = Context.Device.GetOrCreateValueContainer("AlertHistoryEventID_19");
            if (LastAlertID != null)
            {
                LastAlertID.ValueChanged += new ValueChangedDelegate(LastAlertID_ValueChanged);
            }
        }
        /// <summary>
        /// Runs on whatever thread raises the change; it reloads only while the control is loaded.
        /// </summary>
        private void LastAlertID_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (_IsWidgetActive && _AlertHistoryViewModel != null)
                _AlertHistoryViewModel.LoadCollection();
        }

        private void ApplyLabels()
        {
            AlertName.Header = Context.ResourceProvider.GetString("AlertHistoryConditionName");
            AlertCategory.Header = Context.ResourceProvider.GetString("AlertCategory");
            AlertAction.Header = Context.ResourceProvider.GetString("AlertAction");
            // With a header of "+5:30", the column reads as the AlertDateTime text followed by "
            // (GMT+5:30)".
            AlertTimeZone.Header = Context.ResourceProvider.GetString("AlertDateTime") + " (GMT" + TimeZoneHeader + ")";
            tbDeviceUID.Text = Context.ResourceProvider.GetString("AlertDeviceUID");
            tbDeviceTag.Text = Context.ResourceProvider.GetString("AlertDeviceTag");
            SaveAlertHistoryFromMemory.Content = Context.ResourceProvider.GetString("SaveHistoryFromSD");
            TxtStatus.Text = Context.ResourceProvider.GetString("AlertHistoryLoading");
            AlertHistoryProgressStatus.Text = Context.ResourceProvider.GetString("FileTransferUpdate");
            txtShowNote.Text = Context.ResourceProvider.GetString("ShowAlertsNote");
            txtsaveHistory.Text = Context.ResourceProvider.GetString("SaveHistoryNote");
        }
        /// <summary>
        /// If the file cannot be loaded, the exception is logged and ImgProgress keeps its existing
        /// visibility.
        /// </summary>
        private void InitializeInProgressANimation()
        {
            try
            {
                image = System.Drawing.Image.FromFile(ProLinkPath.GetAbsoultePath("Images\\LoadingAlerts.gif"));
                if (image != null)
                {
                    ImgProgress.Visibility = Visibility.Visible;
                    ImgProgress.LoadImage((Bitmap)image);
                }
            }
            catch (System.Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
        /// <summary>
        /// Only the view model's flag is cleared here; _IsWidgetActive stays set until Unloaded
        /// runs.
        /// </summary>
        public override void Close()
        {
            if (_AlertHistoryViewModel != null)
                _AlertHistoryViewModel.IsWidgetActive = false;
            base.Close();

        }
        /// <summary>
        /// Public and callable from any thread. Off the UI thread it re-invokes itself through
        /// Dispatcher.Invoke, which blocks the caller until the grid has been updated.
        /// </summary>
        public void UpdatedataSource()
        {
            if (this.Dispatcher.CheckAccess())
            {
                // Setting ItemsSource to null first makes the grid rebind even when the list
                // instance is the same one.
                grdAlertHistory.ItemsSource = null;
                grdAlertHistory.ItemsSource = _AlertHistoryViewModel.lstAlertHistory;
                grdAlertHistory.Items.Refresh();
                // Hides the loading animation and status text and shows the grid, which completes
                // the loading state set up by InitialDeclaration.
                ImgProgress.Visibility = TxtStatus.Visibility = Visibility.Collapsed;
                txtShowNote.Visibility = grdAlertHistory.Visibility = Visibility.Visible;
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new UpdatedataSourceDelegate(UpdatedataSource));
            }
        }
        private delegate void UpdatedataSourceDelegate();

        #region Save history from device memory
        /// <summary>
        /// Reused across clicks and replaced by the dialog returned from CreateOrSaveDialogPath;
        /// BeginTransfer reads the chosen path from it.
        /// </summary>
        SaveFileDialog saveDialog = new SaveFileDialog();
        /// <summary>
        /// Maps a key to the device item name that is written before a transfer; only "AlarmLog" is
        /// used.
        /// </summary>
        private Dictionary<string, string> ExportWriteCoilItems = new Dictionary<string, string>();
        private FileTransferOperation TransferOperation;

        /// <summary>
        /// The sequence is to mark the transfer as in progress, ask for a path, write AlarmLog = 1,
        /// pause subscriptions, lock the controls and start the transfer. The in-progress flag is
        /// cleared on cancel, on a failed write, when no transfer starts, or when the transfer
        /// completes.
        /// </summary>
        private void SaveAlertHistoryFromMemory_Click(object sender, RoutedEventArgs e)
        {
            if (_AlertHistoryViewModel != null)
            {
                _AlertHistoryViewModel.IsAlertFileTransferInProgress = true;
                // The old operation is detached before it is replaced, so only the new instance
                // reports progress to this control.
                TransferOperation.PropertyChanged -= FileTransferOperation_PropertyChanged;
                TransferOperation = null;
                TransferOperation = new FileTransferOperation(Context.Device);
                TransferOperation.PropertyChanged += new PropertyChangedEventHandler(FileTransferOperation_PropertyChanged);
                ExportWriteCoilItems["AlarmLog"] = "AlarmLog";
                saveDialog.Filter = "Alarm log (*.txt)|*.txt|All files (*.*)|*.*";
                saveDialog.Title = "Save as";
                saveDialog.FileName = "alarm_log";
                saveDialog.AddExtension = true;
                saveDialog = (SaveFileDialog)ProLinkSettings.CreateOrSaveDialogPath(saveDialog, this.DeviceWidget.Name, null);
                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    // The chosen path is remembered under this widget's name.
                    ProLinkSettings.DialogPathUpdate(this.DeviceWidget.Name, saveDialog.FileName.ToString());
                    ItemValueCollection itemValues = new ItemValueCollection();
                    ItemResultCollection itemResults = new ItemResultCollection();
                    DiagnosticInfoCollection diagnosticInfos = new DiagnosticInfoCollection();
                    ItemValue ItemValArchive = new ItemValue(ExportWriteCoilItems["AlarmLog"], 1);
                    itemValues.Add(ItemValArchive);

                    // The write runs at high priority before the file listing is requested.
                    Context.Device.Write(new OperationContext(IOPriority.High), itemValues, out itemResults, out diagnosticInfos);
                    bool valueWrittenToAllDevice = true;
                    // Any item that is not Good clears the flag and skips the transfer. The
                    // controls are left alone because they have not been disabled yet; an empty
                    // result collection counts as success.
                    foreach (ItemResult result in itemResults)
                    {
                        if (!StatusCode.IsGood(result.StatusCode))
                        {
                            valueWrittenToAllDevice = false;
                            _AlertHistoryViewModel.IsAlertFileTransferInProgress = false;
                        }
                    }
                    if (valueWrittenToAllDevice)
                    {
                        // Subscriptions stay paused for the whole transfer. The sleep blocks the
                        // UI thread for one second before the controls are locked and the listing
                        // is read.
                        Context.Device.PauseAllSubscription();
                        System.Threading.Thread.Sleep(1000);
                        EnableDisableControls(false);
                        // BeginTransfer returns false when the listing is empty or the device is
                        // not a J-file device. In that case the subscriptions are started and the
                        // controls unlocked again right away.
                        if (!BeginTransfer())
                        {
                            Context.Device.StartAllSubscription();
                            EnableDisableControls(true);
                            _AlertHistoryViewModel.IsAlertFileTransferInProgress = false;
                        }
                    }
                }
                else
                {
                    // Cancelling the dialog ends the operation without touching the device.
                    _AlertHistoryViewModel.IsAlertFileTransferInProgress = false;
                }
            }

        }
        /// <summary>
        /// Locks or unlocks the AlertTab control of the MCAlerts widget, when that widget and
        /// control exist, together with this control's save button.
        /// </summary>
        private void EnableDisableControls(bool enable)
        {
            if (DeviceWidget != null)
            {
                if (DeviceWidget.Context != null && DeviceWidget.Context.WidgetCollection != null && DeviceWidget.Context.WidgetCollection.Contains("MCAlerts"))
                {
                    IDeviceWidget widget;
                    widget = DeviceWidget.Context.WidgetCollection["MCAlerts"];
                    if (widget != null)
                    {
                        IProLinkControl control = widget.GetControl("AlertTab");
                        if (control != null)
                        {
                            control.Enabled = enable;
                        }
                    }
                }
            }

            SaveAlertHistoryFromMemory.IsEnabled = enable;
        }

        /// <summary>
        /// Returns true only when a transfer has started; its outcome is reported later through
        /// FileTransferOperation_PropertyChanged. For device type code 72, a revision of 270 has
        /// its listing trimmed to AlertLog.txt alone, while 280 or 260 keeps the full listing.
        /// </summary>
        private bool BeginTransfer()
        {
            bool IsJFileDevice = false;
            List<SDCardTreeViewItem> dirContents = TransferOperation.GetDirFileInfo(@"a:\alertLog", "a:", true, out IsJFileDevice, false);
            if (((Device)Context.Device).Identity.DeviceTypeCode == 72) // Remove the rest of files as and when Sd-Card Version is updated
            {
                if (!(((Device)Context.Device).Identity.SoftwareRevision == 280 || ((Device)Context.Device).Identity.SoftwareRevision == 281 || ((Device)Context.Device).Identity.SoftwareRevision == 282 ||
                    ((Device)Context.Device).Identity.SoftwareRevision == 290 || ((Device)Context.Device).Identity.SoftwareRevision == 291 || ((Device)Context.Device).Identity.SoftwareRevision == 292)
                    && ((Device)Context.Device).Identity.SoftwareRevision >= 268)
                    dirContents.RemoveAll(lst => lst.FileName != "AlertLog.txt");
            }

            // Both conditions come from the listing call: the list must be non-empty and the out
            // flag must report a J-file device.
            if (dirContents.Count > 0 && IsJFileDevice)
            {
                SDCardTreeViewItem selItem = dirContents.Where(lst => lst.FileName == "AlertLog.txt").FirstOrDefault();
                if (selItem != null)
                {
                    FileInfo fi = new FileInfo(saveDialog.FileName);
                    // Chooses the transfer mode from the device's own property, separate from the
                    // out flag above. A J-file device copies the whole listing, and any other
                    // device reads AlertLog.txt alone using its reported size.
                    if (Context.Device.IsJFileDevice)
                    {
                        TransferOperation.ReadMultipleFile_FileTransferApp(@"a:\alertLog", fi.FullName, dirContents, false, true);
                    }
                    else
                    {
                        TransferOperation.ReadFile(@"a:\alertLog\", selItem.FileName, selItem.FileSizeInBytes, fi.FullName);
                    }
                    return true;
                }
            }
            return false;
        }
        private delegate void FileTransferOperationDelegate(object sender, PropertyChangedEventArgs e);
        /// <summary>
        /// Every event is moved onto the UI thread. Progress updates come only from
        /// ProgressBarValue changes, but the completion check runs on every event, so completion is
        /// handled on whichever property change first shows completed and not started.
        /// </summary>
        private void FileTransferOperation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                FileTransferOperation fileTransfer = sender as FileTransferOperation;
                if (e.PropertyName == "ProgressBarValue")
                {
                    AlertHistoryProgressBar.Visible = true;
                    AlertHistoryProgressBar.UpdateProgressBarValue(fileTransfer.ProgressBarValue);
                    AlertHistoryProgressStatus.Visibility = Visibility.Visible;
                    AlertHistoryProgressStatus.Text = fileTransfer.ItemTransferStatus;
                }
                // On completion the progress UI is hidden, the save button is re-enabled, the
                // result is shown and the in-progress flag is cleared.
                if (fileTransfer.IsFileTransferOperationcompleted == true && fileTransfer.IsFileTransferOperationStarted == false)
                {
                    AlertHistoryProgressBar.Visible = false;
                    AlertHistoryProgressStatus.Visibility = Visibility.Collapsed;
                    SaveAlertHistoryFromMemory.IsEnabled = true;
                    // Any status other than Completed is reported with the failure message.
                    if (fileTransfer.fileTransferStatus == FileTransferStatus.Completed)
                    {
                        ProLink.MessageBox.ProlinkMessageBox.Show(Context.ResourceProvider.GetString("AlertHistorySaveSuccessfulMsg"), "ProLinkIII", ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Information);
                        _AlertHistoryViewModel.IsAlertFileTransferInProgress = false;
                    }
                    else
                    {
                        ProLink.MessageBox.ProlinkMessageBox.Show(Context.ResourceProvider.GetString("AlertHistorySaveFailMsg"), "ProLinkIII", ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Information);
                        _AlertHistoryViewModel.IsAlertFileTransferInProgress = false;
                    }
                    if (DeviceWidget != null)
                    {
                        if (DeviceWidget.Context != null && DeviceWidget.Context.WidgetCollection != null && DeviceWidget.Context.WidgetCollection.Contains("MCAlerts"))
                        {
                            IDeviceWidget widget;
                            widget = DeviceWidget.Context.WidgetCollection["MCAlerts"];
                            if (widget != null)
                            {
                                IProLinkControl control = widget.GetControl("AlertTab");
                                if (control != null)
                                {
                                    // Unlocks the AlertTab that EnableDisableControls(false)
                                    // locked before the transfer.
                                    control.Enabled = true;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The same sender and arguments are passed back in, so the UI-thread call repeats
                // the checks above.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new FileTransferOperationDelegate(FileTransferOperation_PropertyChanged), sender, e);
            }
        }

        /// <summary>
        /// ExportWriteCoilItems is set to null here, and the null checks in Unloaded and the event
        /// detach allow for that. The loading image is released only on disposal, not on unload.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (ExportWriteCoilItems != null)
                {
                    ExportWriteCoilItems.Clear();
                    ExportWriteCoilItems = null;
                }
                if (this.TransferOperation != null)
                {
                    this.TransferOperation.PropertyChanged -= FileTransferOperation_PropertyChanged;
                }
                if (this.image != null)
                {
                    image.Dispose();
                    image = null;
                }
            }
            base.Dispose(isDisposable);
        }
        #endregion
    }
}
