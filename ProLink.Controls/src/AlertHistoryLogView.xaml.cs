/*
 * Shows a device's alert history in a grid and saves the device's alert log file to a file the
 * user picks. Initialize reads the device UID, tag and time zone, sets the column headers, then
 * creates an MCAlertHistoryViewModel whose background worker fills the list and calls
 * UpdatedataSource back, which is moved onto the UI thread. A change of the AlertHistoryEventID_19
 * value reloads the list while the widget is loaded. The save button writes 1 to the AlarmLog
 * item, pauses subscriptions, lists the a:\alertLog directory and starts a FileTransferOperation,
 * whose PropertyChanged events drive the progress bar and the final message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ProLink.Core;
using System.Threading;
using System.ComponentModel;
using System.Windows.Threading;
using System.Xml.Linq;
using ProLink.Core.Util;
using System.Resources;
using System.Xml.XPath;
using System.IO;
using System.Drawing;
using ProLink.MessageBox;
using NLog;

namespace ProLink.Controls
{
    public partial class AlertHistoryLogView : ProLinkWidgetControl
    {
        #region Private Member Variable

        /// <summary>
        /// Created in Initialize and null until then, or for good when the first device read fails,
        /// so the handlers that use it check it first.
        /// </summary>
        MCAlertHistoryViewModel _AlertHistoryViewModel;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Device value container whose ValueChanged event reloads the alert list; subscribed at
        /// the end of Initialize.
        /// </summary>
        private IValueContainer LastAlertID;
        /// <summary>
        /// GMT offset text for the date/time column header; stays empty when the device has no
        /// matching time zone item or no alternate name, giving a header ending in "(GMT )".
        /// </summary>
        private string TimeZoneHeader = string.Empty;
        /// <summary>
        /// True between Loaded and Unloaded; LastAlertID changes reload the list only while it is
        /// set.
        /// </summary>
        private bool _IsWidgetActive;
        /// <summary>
        /// Maps the export name to the device item that is written to request the log; the save
        /// click sets its only key, "AlarmLog", each time.
        /// </summary>
        private Dictionary<string, string> ExportWriteCoilItems = new Dictionary<string, string>();
        /// <summary>
        /// Kept as a field because BeginTransfer reads the chosen FileName after the click handler
        /// has closed the dialog.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();
        /// <summary>
        /// GIF frame source for the loading animation; disposed in Dispose.
        /// </summary>
        private System.Drawing.Image image;        
        /// <summary>
        /// Replaced by a new instance on each save click; only that new instance has the
        /// PropertyChanged handler attached.
        /// </summary>
        private FileTransferOperation TransferOperation;

        #region Progress Status

        /// <summary>
        /// Delegate types matching UpdatedataSource and FileTransferOperation_PropertyChanged, used
        /// to run them again on the UI thread through Dispatcher.Invoke.
        /// </summary>
        private delegate void UpdatedataSourceDelegate();
        private delegate void FileTransferOperationDelegate(object sender, PropertyChangedEventArgs e);

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AlertHistoryLogView"/> class.
        /// </summary>
        public AlertHistoryLogView()
        {
            InitializeComponent();
            // Loaded and Unloaded only switch _IsWidgetActive and stop the worker; the data is
            // loaded in Initialize, not on Loaded.
            this.Loaded += new RoutedEventHandler(MCAlertHistory_Loaded);
            this.Unloaded += new RoutedEventHandler(MCAlertHistory_Unloaded);
        }

        /// <summary>
        /// Alert History Thread Unload
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MCAlertHistory_Unloaded(object sender, RoutedEventArgs e)
        {
            // Cleared first so that a LastAlertID change arriving after unload no longer starts a
            // reload.
            _IsWidgetActive = false;
            if (_AlertHistoryViewModel != null)
            {
                // Cancels and drops any running worker; after a new Loaded, the next reload starts
                // a fresh one through LoadCollection.
                _AlertHistoryViewModel.StopThread();
            }
        }

        /// <summary>
        /// Called when [loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void MCAlertHistory_Loaded(object sender, RoutedEventArgs e)
        {
            _IsWidgetActive = true;
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // All three values come from one device read, and the rest of the setup runs only when
            // that read returns a good status.
            ProLink.Core.ItemCollection items = new ProLink.Core.ItemCollection();
            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diagnostics = null;
            items.Add(new Item("DeviceUID"));
            items.Add(new Item("Tag_Str8"));
            items.Add(new Item("TimeZone"));

            //Read failed
            if (!StatusCode.IsGood(Context.Device.Read(new OperationContext(), items, out values, out diagnostics)))
            {
                // On a failed read the widget gets no view model, no headers, no save setup and no
                // reload subscription.
                return;
            }

            //TimeZone
            int TimeZoneConfVal = values.Contains("TimeZone") && values["TimeZone"].Value != null ? Convert.ToInt16(values["TimeZone"].Value) : 0;
            EnumItemDefinition timeZoneItem = ((Device)Context.Device).NDDADeviceConfiguration.GetEnumeration("TimeZoneEnumeration").GetItemMatchingValue(TimeZoneConfVal);

            //DeviceUID
            uint DeviceUID = values.Contains("DeviceUID") && values["DeviceUID"].Value != null ? Convert.ToUInt32(values["DeviceUID"].Value) : 0;

            //Tag_Str8
            string Tag_Str8 = values.Contains("Tag_Str8") && values["Tag_Str8"].Value != null ? Convert.ToString(values["Tag_Str8"].Value) : string.Empty;
            
            // Shown as hex without a prefix, e.g. a UID of 255 shows "FF"; a missing UID shows
            // "0".
            txtDeviceUID.Text = DeviceUID.ToString("X");
            txtDeviceTag.Text = Tag_Str8;

            if (timeZoneItem != null)
            {
                if (timeZoneItem.AlternateName != null)
                {
                    // An alternate name that contains a minus sign is used as is; any other gets a
                    // "+", e.g. "5:30" becomes "+5:30" while "-3:00" stays unchanged.
                    this.TimeZoneHeader = timeZoneItem.AlternateName.Contains('-') ? timeZoneItem.AlternateName : "+" + timeZoneItem.AlternateName;
                }
            }

            // Must follow the time zone step, since ApplyLabels puts TimeZoneHeader into the
            // date/time column header.
            ApplyLabels();
            InitializeInProgressANimation();

            // This view is passed as the third (old view) argument, so the worker calls
            // UpdatedataSource here; the second view argument stays null.
            _AlertHistoryViewModel = new MCAlertHistoryViewModel(Context.Device, null, this);
            this.DataContext = _AlertHistoryViewModel;
            // The grid binds to the same list instance that the worker fills; UpdatedataSource
            // refreshes it once the worker ends.
            grdAlertHistory.ItemsSource = _AlertHistoryViewModel.lstAlertHistory;
            _AlertHistoryViewModel.IsWidgetActive = true;
            _AlertHistoryViewModel.LoadCollection();
            // This first instance has no PropertyChanged handler; the save click replaces it
            // before any transfer starts.
            TransferOperation = new FileTransferOperation(Context.Device);
            bool isSdCardValid = Context.Device.IsFeatureEnabled("IsSDCardValid");
            // The save button is shown only when the device reports the IsSDCardValid feature.
            SaveAlertHistoryFromMemory.Visibility = (true == isSdCardValid) ? Visibility.Visible : Visibility.Collapsed;

            LastAlertID = Context.Device.GetOrCreateValueContainer("AlertHistoryEventID_19");

            if (LastAlertID != null)
            {
                LastAlertID.ValueChanged += LastAlertID_ValueChanged;
            }
        }

        private void LastAlertID_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // Each change reloads the whole list: LoadCollection cancels any running worker,
            // clears the list and reads all twenty slots again.
            if (_IsWidgetActive)
            {
                if (_AlertHistoryViewModel != null)
                {
                    _AlertHistoryViewModel.LoadCollection();
                }
            }
        }

        #endregion

        #region Controls Apply Label and Image

        /// <summary>
        /// Applies the labels.
        /// </summary>
        private void ApplyLabels()
        {
            this.AlertName.Header = Context.ResourceProvider.GetString("AlertHistoryConditionName");
            this.AlertCategory.Header = Context.ResourceProvider.GetString("AlertCategory");
            this.AlertAction.Header = Context.ResourceProvider.GetString("AlertAction");
            // With, say, a resource text "Date/Time" and TimeZoneHeader "+5:30", the column header
            // reads "Date/Time (GMT +5:30)".
            this.AlertTimeZone.Header = Context.ResourceProvider.GetString("AlertDateTime") + " (GMT " + TimeZoneHeader + ")";
            tbDeviceUID.Text = Context.ResourceProvider.GetString("AlertDeviceUID");
            tbDeviceTag.Text = Context.ResourceProvider.GetString("AlertDeviceTag");
            SaveAlertHistoryFromMemory.Content = Context.ResourceProvider.GetString("SaveHistoryFromSD");
            // TxtStatus and ImgProgress stay visible until the first UpdatedataSource hides them.
            TxtStatus.Text = Context.ResourceProvider.GetString("AlertHistoryLoading");
            AlertHistoryProgressStatus.Text = Context.ResourceProvider.GetString("FileTransferUpdate");
        }

        /// <summary>
        /// Initializes the in progress A nimation.
        /// </summary>
        private void InitializeInProgressANimation()
        {
            try
            {
                // A missing or unreadable file is logged in the catch below and leaves the
                // animation unset, while Initialize carries on.
                image = System.Drawing.Image.FromFile(ProLinkPath.GetAbsoultePath(@"Images\LoadingAlerts.gif"));

                if (image != null)
                {
                    ImgProgress.LoadImage((System.Drawing.Bitmap)image);
                }
            }
            catch (Exception ex)
            {
                this.log.Error("Exception Captured", ex);
            }
        }

        #endregion

        #region Close and Updatedata Source

        /// <summary>
        /// Overriden the Widgets Close Method
        /// </summary>
        public override void Close()
        {
            // base.Close runs only inside this check, so it is skipped when Initialize did not
            // create the view model.
            if (_AlertHistoryViewModel != null)
            {
                _AlertHistoryViewModel.IsWidgetActive = false;
                base.Close();
            }
        }

        /// <summary>
        /// Alert History Data Source
        /// </summary>
        public void UpdatedataSource()
        {
            // Called from the worker thread; the else branch runs this method again,
            // synchronously, on the UI thread through Dispatcher.Invoke.
            if (this.Dispatcher.CheckAccess())
            {
                // Reassigning the source and refreshing makes the grid show the rows that were
                // added after binding, since a List raises no change notifications.
                grdAlertHistory.ItemsSource = _AlertHistoryViewModel.lstAlertHistory;
                grdAlertHistory.Items.Refresh();
                ImgProgress.Visibility = TxtStatus.Visibility = Visibility.Hidden;
                grdAlertHistory.Visibility = Visibility.Visible;
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdatedataSourceDelegate(UpdatedataSource));
            }
        }

        #endregion

        #region File Transfer

        /// <summary>
        /// Save Alert History From Memory
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveAlertHistoryFromMemory_Click(object sender, RoutedEventArgs e)
        {
            if (_AlertHistoryViewModel != null && TransferOperation != null)
            {
                // Set before the dialog opens; the write-failure, no-transfer and
                // finished-transfer paths below clear it.
                _AlertHistoryViewModel.IsAlertFileTransferInProgress = true;

                // The handler moves from the old instance to a new one, so events from an earlier
                // transfer no longer reach this view.
                TransferOperation.PropertyChanged -= new PropertyChangedEventHandler(FileTransferOperation_PropertyChanged);
                TransferOperation = null;
                TransferOperation = new FileTransferOperation(Context.Device);
                TransferOperation.PropertyChanged += new PropertyChangedEventHandler(FileTransferOperation_PropertyChanged);

                ExportWriteCoilItems["AlarmLog"] = "AlarmLog";

                saveDialog.Filter = "Alarm log (*.txt)|*.txt|All files (*.*)|*.*";
                saveDialog.Title = "Save as";
                saveDialog.FileName = "alarm_log";
                saveDialog.AddExtension = true;

                // CreateOrSaveDialogPath applies the folder stored for this widget;
                // DialogPathUpdate stores the chosen path once the user confirms.
                saveDialog = (System.Windows.Forms.SaveFileDialog)ProLink.Core.ProLinkSettings.CreateOrSaveDialogPath(saveDialog, DeviceWidget.Name, null);

                if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ProLink.Core.ProLinkSettings.DialogPathUpdate(DeviceWidget.Name, saveDialog.FileName.ToString());
                    // Disabled while the save runs; it is enabled again on a failed write, when no
                    // transfer starts, or when the transfer ends.
                    SaveAlertHistoryFromMemory.IsEnabled = false;

                    ItemValueCollection ReadWriteItem = new ItemValueCollection();
                    ItemResultCollection results;
                    DiagnosticInfoCollection diagnostics;
                    // Value 1 is written to the item named by ExportWriteCoilItems["AlarmLog"];
                    // the directory listing happens only when every result of that write is good.
                    ItemValue val = new ItemValue(ExportWriteCoilItems["AlarmLog"], 1);

                    ReadWriteItem.Add(val);                    
                    Context.Device.Write(new OperationContext(IOPriority.UserInteractive), ReadWriteItem, out results, out diagnostics);

                    bool FileoperationSuccess = true;

                    // Any non-good result marks the save as failed and restores the flag and the
                    // button; no transfer is tried then.
                    foreach (ItemResult item in results)
                    {
                        if (!(StatusCode.IsGood(item.StatusCode)))
                        {
                            FileoperationSuccess = false;
                            _AlertHistoryViewModel.IsAlertFileTransferInProgress = false;
                            SaveAlertHistoryFromMemory.IsEnabled = true;
                        }
                    }

                    if (FileoperationSuccess)
                    {
                        // Subscriptions are paused before the listing and the transfer. With this
                        // one-second sleep and another in BeginTransfer, the UI thread waits about
                        // two seconds before the listing.
                        Context.Device.PauseAllSubscription();
                        Thread.Sleep(1000);
                        // When no transfer starts, the subscriptions and the save button come back
                        // at once, as a finished transfer brings them back.
                        if (!BeginTransfer())
                        {
                            Context.Device.StartAllSubscription();
                            _AlertHistoryViewModel.IsAlertFileTransferInProgress = false;
                            SaveAlertHistoryFromMemory.IsEnabled = true;
                        }
                    }
                }
            }
        }

        #endregion        

        #region Begin Transfer 
      
        /// <summary>
        /// Begins the transfer.
        /// </summary>
        /// <returns></returns>
        private bool BeginTransfer()
        {
            bool result = false;
            Thread.Sleep(1000);            

            // The listing sets result, and a transfer starts only when result is true and the list
            // is not empty.
            List<SDCardTreeViewItem> LstFiles = TransferOperation.GetDirFileInfo("a:\\alertLog", "a:", true, out result, false);

            // For device type code 72 at software revision 268 or above, except revisions 280 to
            // 282 and 290 to 292, the list is cut down to AlertLog.txt alone, so the multi-file
            // read below receives only that entry.
            if (Context.Device.Identity.DeviceTypeCode == 72 && Context.Device.Identity.SoftwareRevision != 280 && Context.Device.Identity.SoftwareRevision != 281
                && Context.Device.Identity.SoftwareRevision != 282 && Context.Device.Identity.SoftwareRevision != 290 && Context.Device.Identity.SoftwareRevision != 291 && Context.Device.Identity.SoftwareRevision != 292 && Context.Device.Identity.SoftwareRevision >= 268)
            {
                LstFiles.RemoveAll(lst => lst.FileName != "AlertLog.txt");
            }

            if (LstFiles.Count > 0 & result)
            {
                SDCardTreeViewItem file = LstFiles.Where(lst => lst.FileName == "AlertLog.txt").FirstOrDefault();

                // False is returned when AlertLog.txt is not among the files, as no transfer is
                // started then.
                if (file != null)
                {
                    FileInfo Exportfile = new FileInfo(saveDialog.FileName);
                    // IsJFileDevice devices read the listed files through
                    // ReadMultipleFile_FileTransferApp; others read the single AlertLog.txt, using
                    // its size from the listing. Both write to the full path chosen in the dialog.
                    if (Context.Device.IsJFileDevice)
                    {
                        this.TransferOperation.ReadMultipleFile_FileTransferApp("a:\\alertLog", Exportfile.FullName, LstFiles, false, true);
                    }
                    else
                    {
                        this.TransferOperation.ReadFile("a:\\alertLog\\", file.FileName, file.FileSizeInBytes, Exportfile.FullName);
                    }                    
                }

                return file != null;
            }
            else
            {
                return false;
            }            
        }

        #endregion

        #region FileTransferOperation PropertyChanged

        /// <summary>
        /// Files the transfer operation_ property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        void FileTransferOperation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Transfer events may arrive off the UI thread; the else branch runs this handler
            // again on that thread with the same arguments.
            if (this.Dispatcher.CheckAccess())
            {
                FileTransferOperation FileTransferOperationSender = sender as FileTransferOperation;

                // Only ProgressBarValue changes show and move the bar and copy ItemTransferStatus
                // into the status text.
                if (e.PropertyName == "ProgressBarValue")
                {
                    AlertHistoryProgressBar.Visible = true;
                    AlertHistoryProgressBar.UpdateProgressBarValue(FileTransferOperationSender.ProgressBarValue);
                    AlertHistoryProgressStatus.Visibility = Visibility.Visible;
                    AlertHistoryProgressStatus.Text = FileTransferOperationSender.ItemTransferStatus;
                }

                // The end is found on any property change where the completed flag is set and the
                // started flag is cleared. The progress controls are then hidden, the button is
                // enabled again, and success is reported only for FileTransferStatus.Completed;
                // any other status shows the failure message.
                if (FileTransferOperationSender.IsFileTransferOperationcompleted && !FileTransferOperationSender.IsFileTransferOperationStarted)
                {
                    AlertHistoryProgressBar.Visible = false;
                    AlertHistoryProgressStatus.Visibility = Visibility.Hidden;
                    SaveAlertHistoryFromMemory.IsEnabled = true;
                    if (FileTransferOperationSender.fileTransferStatus == FileTransferStatus.Completed)
                    {
                        ProlinkMessageBox.Show(Context.ResourceProvider.GetString("AlertHistorySaveSuccessfulMsg"), "ProLinkIII", MessageBoxButtons.OK, MessageBoxImage.Information);
                        _AlertHistoryViewModel.IsAlertFileTransferInProgress = false;
                    }
                    else
                    {
                        ProlinkMessageBox.Show(Context.ResourceProvider.GetString("AlertHistorySaveFailMsg"), "ProLinkIII", MessageBoxButtons.OK, MessageBoxImage.Information);
                        _AlertHistoryViewModel.IsAlertFileTransferInProgress = false;
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new FileTransferOperationDelegate(FileTransferOperation_PropertyChanged), sender, e);
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="isDisposable"></param>
        protected override void Dispose(bool isDisposable)
        {
            #region If the "isDisposable" flag is true, dispose all managed resources
            // Releases the export map, the transfer handler and the animation image; base.Dispose
            // runs whatever the flag.
            if (isDisposable)
            {
                #region Dictionary ExportWriteCoilItems
                if (ExportWriteCoilItems != null)
                {
                    ExportWriteCoilItems.Clear();
                    ExportWriteCoilItems = null;
                }
                #endregion

                #region File Transfer                
                if (TransferOperation != null)
                {
                    // Detaches from the current instance only; earlier instances were detached
                    // when the save click replaced them.
                    TransferOperation.PropertyChanged -= new PropertyChangedEventHandler(FileTransferOperation_PropertyChanged);
                }
                #endregion

                #region Image                
                if (image != null)
                {
                    // The image holds GDI+ resources, so it is disposed explicitly rather than
                    // just dropped.
                    image.Dispose();
                    image = null;
                }                
                #endregion
            }
            #endregion
            base.Dispose(isDisposable);
        }
        #endregion
    }
}
