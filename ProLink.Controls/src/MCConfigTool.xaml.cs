/*
 * Shows a device's configuration audit log in a grid that can be sorted and filtered. Initialize
 * pauses device subscriptions and starts a 500 ms timer that calls LoadConfigLogFromSDCard. That
 * method either parses a cached copy in a per-device folder or fetches the file from the device's
 * card through FileTransferOperation. Transfer progress arrives as PropertyChanged events, which
 * SetStatus moves onto the UI thread. On completion the view model parses the file; on failure a
 * not-found message appears, and both paths call DoFileTransferCompleteWork to release the
 * transfer and resume subscriptions. Sorting splits rows into sections headed by merged rows and
 * sorts within each section.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using NLog;
using ProLink.Core;
using ProLink.Core.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for MCConfigTool.xaml
    /// </summary>
    public partial class MCConfigTool : ProLinkWidgetControl
    {
        /// <summary>
        /// The transfer in progress, or null before the first fetch. PrepareToClose checks it
        /// before allowing a close, and DoFileTransferCompleteWork only tears down and resumes
        /// subscriptions when it is set.
        /// </summary>
        FileTransferOperation TransferOperation;
        /// <summary>
        /// Local path of the cached audit log file. LoadConfigLogFromSDCard sets it, and
        /// LoadConfigFileCompleted reads it once a transfer finishes.
        /// </summary>
        string _Filepath = string.Empty;
        private MCConfigToolViewModel _MCConfigToolViewModel;
        private DispatcherTimer popupTimer;
        readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared by ConfigurationChanged, which counts up to five start attempts, and SetStatus,
        /// which counts failure notifications and gives up on the 51st. ConfigurationChanged resets
        /// it to 0 after a successful start, so the two counts do not add up.
        /// </summary>
        int retryCount;
        bool result;
        /// <summary>
        /// Flips on each header click so the view model's IsSort alternates between true and false.
        /// </summary>
        bool CheckSort = true;
        public delegate void FiletransferCompleted(bool callback);

        /// <summary>
        /// Direction for the next OrderDataBy call. grdConfigLog_Sorting flips it on every click,
        /// and UpdateDataSource resets it to false, so the first click after loading sorts
        /// ascending.
        /// </summary>
        public bool IsAscending;
        /// <summary>
        /// Rows split into sections, each one starting at a merged row; SectionSplit rebuilds it on
        /// every sort.
        /// </summary>
        List<List<AuditLogTable>> Mainlst = new List<List<AuditLogTable>>();
        /// <summary>
        /// The sorted rows last put into the grid. While IsSorted is true, txtFilter_TextChanged
        /// filters this list instead of the collection view.
        /// </summary>
        List<AuditLogTable> finaltbl = new List<AuditLogTable>();
        IEnumerable<AuditLogTable> ordered;
        /// <summary>
        /// Becomes true on the first header click and is never reset here. After that, filtering
        /// runs over finaltbl rather than through UserFilter.
        /// </summary>
        bool IsSorted;
        public MCConfigTool()
        {
            InitializeComponent();
        }

        public override void Initialize()
        {
            base.Initialize();

            ApplyLabels();
            ConfigLogProgress.Visible = true;
            // Makes the progress area visible while the log is located and loaded.
            ProgressStatusView.Visibility = System.Windows.Visibility.Visible;
            // Subscriptions are resumed in DoFileTransferCompleteWork when a TransferOperation
            // exists, or once the cached log is shown.
            Context.Device.PauseAllSubscription();
            // The view model gets both the device and this control; it reads device values and
            // exposes the rows and the device UID, tag and time zone shown by ShowConfigTags.
            this.DataContext = _MCConfigToolViewModel = new MCConfigToolViewModel(Context.Device,this);
            popupTimer = new DispatcherTimer();
            // The difference between two near-simultaneous DateTime.Now readings gives a TimeSpan
            // of about 500 ms. This delays loading until after the control is shown.
            popupTimer.Interval = DateTime.Now.AddMilliseconds(500) - DateTime.Now;
            // The Tick handler is attached right after, and the first tick only comes once the
            // interval has passed, so it is not missed.
            popupTimer.IsEnabled = true;
            popupTimer.Tick += new EventHandler(StartAfterLoad);
        }

        /// <summary>
        /// Releases all file transfer related resources and closes the Widget.
        /// </summary>
        public override bool PrepareToClose()
        {
            // Closing is refused while a transfer is running, which leaves the widget open; Close
            // checks the returned false.
            if (TransferOperation != null && TransferOperation.IsFileTransferOperationinProgress)
            {
                return false;
            }
            // Stops any finished or failed transfer and resumes device subscriptions before the
            // widget closes.
            DoFileTransferCompleteWork();
            return true;
        }
     
        /// <summary>
        /// Starts the process of Loading Configlog 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartAfterLoad(object sender, EventArgs e)
        {
            // Stopping first makes the load run once instead of every 500 ms.
            popupTimer.Stop();
            LoadConfigLogFromSDCard();
        }

        /// <summary>
        /// Loads the labels from the Dictionary
        /// </summary>
        /// <remarks>
        /// Ok once we show the labels in text view we have to apply label for the same otherwise alwasy it want show English labels.
        /// </remarks>
        private void ApplyLabels()
        {
            //From wpf xaml we can't call dictionaly method directly using {} way like binding otherwise showing an error message
            ConfigAddress.Header = Context.ResourceProvider.GetString("Addr");
            ConfigName.Header = Context.ResourceProvider.GetString("Name");
            ConfigOldVal.Header = Context.ResourceProvider.GetString("OldVal");
            ConfigNewVal.Header = Context.ResourceProvider.GetString("NewVal");
            ConfigUnit.Header = Context.ResourceProvider.GetString("Unit");
            ConfigDateTime.Header = Context.ResourceProvider.GetString("DateTime");
            Host.Header = Context.ResourceProvider.GetString("Host");
            ProgressBarStatusText.Text = Context.ResourceProvider.GetString("MCConfigLoading");
            FailedToFetch.Text = Context.ResourceProvider.GetString("FileNotFound");
        }

        /// <summary>
        /// Loads the configlog streamdata.
        /// </summary>
        private void LoadConfigLogFromSDCard()
        {
            if (Context.Device != null)
            {
                uint deviceUID = Context.Device.ReadValue<uint>("DeviceUID");
                // One folder per device UID, so logs from different devices do not overwrite each
                // other; for UID 1234 the folder is AuditTrailData\1234 under the application
                // path.
                string folderpath = ProLinkPath.ApplicationPath + @"\AuditTrailData" + string.Format("\\{0}", deviceUID);
                if (!Directory.Exists(folderpath))
                {
                    Directory.CreateDirectory(folderpath);
                }
                // With one argument, Path.Combine returns the joined string unchanged. The file
                // name matches the one StartFileTransfer looks for on the device.
                _Filepath = System.IO.Path.Combine(folderpath + "\\ConfgAuditLog.txt");
                // If the device reports a configuration change, the cached copy is out of date and
                // is fetched again even when it exists.
                if (Context.Device.ReadValue<bool>("TransmitterConfigurationChanged"))
                {
                    ConfigurationChanged(folderpath);
                }
                else if (File.Exists(_Filepath))
                {
                    _MCConfigToolViewModel.ParseAuditLogData(_Filepath);
                    txtFilter.IsEnabled = true;
                    ProgressStatusView.Visibility = System.Windows.Visibility.Hidden;
                    ShowConfigTags();
                    // The cached path never creates a TransferOperation, so subscriptions are
                    // resumed here instead of in DoFileTransferCompleteWork.
                    Context.Device.StartAllSubscription();
                }
                else
                {
                    ConfigurationChanged(folderpath);
                }
            }
        }

        /// <summary>
        /// Fetches the audit log file from the device, retrying on failure.
        /// </summary>
        /// <param name="FolderName"></param>
        private void ConfigurationChanged(string FolderName)
        {
            // Each pass only starts a transfer; true means the file was found and reading began,
            // not that the copy finished. Completion is reported later through SetStatus.
            retryCount = 0;
            while (retryCount < 5)
            {
                result = StartFileTransfer("a:\\auditLog", "ConfgAuditLog.txt", FolderName);
                if (result)
                {
                    retryCount = 0;
                    break;
                }
                else
                {
                    // Thread.Sleep blocks the calling thread. Called from the timer tick this is
                    // the UI thread, so five failures freeze the window for about 1.2 s in total.
                    Thread.Sleep(300);
                    retryCount++;
                }
            }
            // After five failed starts, the not-found message is shown and the transfer is
            // released.
            if (!result)
            { 
                FailedToRead();
            }
        }

        /// <summary>
        /// callback method from file continuous read method.
        /// </summary>
        private async void LoadConfigFileCompleted()
        {
            //if file read is completed even after progres bar never completes later then callback will not complete with proper status, 
            //so creating wait here not more than 3 sec can create to show user 100%, then the dock completed.
            // The wait does not hold the UI thread, so the progress bar repaints during it.
            await System.Threading.Tasks.Task.Delay(3000);
            // Releases the transfer first, so the progress bar is hidden and subscriptions are
            // back before parsing begins.
            DoFileTransferCompleteWork();
            // If the file is not at the expected path, nothing is parsed and the progress view
            // stays as it is.
            if (File.Exists(_Filepath))
            {
                // Marks the widget active before parsing; what the view model does with this flag
                // is handled there.
                _MCConfigToolViewModel.IsWidgetActive = true;
                _MCConfigToolViewModel.ParseAuditLogData(_Filepath);
                ProgressStatusView.Visibility = System.Windows.Visibility.Hidden;
                txtFilter.IsEnabled = true;
                grdConfigLog.Visibility = System.Windows.Visibility.Visible;
                ShowConfigTags();
            }
        }

        /// <summary>
        /// Devicetag, Deviceid, Timezone will load from viewmodel to particular device config.
        /// </summary>
        private void ShowConfigTags()
        {
            DeviceTag.Visibility = System.Windows.Visibility.Visible;
            DeviceID.Visibility = System.Windows.Visibility.Visible;
            TimeZone.Visibility = System.Windows.Visibility.Visible;
            DeviceID.Text = _MCConfigToolViewModel.CurrentDeviceUID;
            DeviceTag.Text = _MCConfigToolViewModel.CurrentDeviceTag;
            TimeZone.Text = _MCConfigToolViewModel.CurrentTimeZone;
        }

        /// <summary>
        /// Disposing the objects after file read is completed
        /// </summary>
        private void DoFileTransferCompleteWork()
        {
            // No transfer means nothing to stop. This also makes repeated calls from
            // PrepareToClose, FailedToRead and LoadConfigFileCompleted harmless after a null
            // start.
            if (TransferOperation != null)
            {
                ConfigLogProgress.Visible = false;
                ProgressBarStatusText.Visibility = System.Windows.Visibility.Hidden;
                // Closes the transfer's view, then cancels the transfer itself, in that order.
                TransferOperation.ExcuteCloseCommand();
                TransferOperation.CancelFileTransfer();  //dispose the thread
                Context.Device.StartAllSubscription();
            }
        }

        /// <summary>
        /// Starting file read process
        /// </summary>
        /// <param name="FilePath">Source file path</param>
        /// <param name="destinationPath">Localy created folder path</param>
        /// <returns></returns>
        private bool StartFileTransfer(string FilePath, string Filename, string destinationPath)
        {
            // GetDirFileInfo and the WPF controls touched below must run on the dispatcher thread;
            // other callers are sent there through Invoke.
            if (this.Dispatcher.CheckAccess())
            {
                bool flag = false;
                // A new operation is created on every attempt, so each retry in
                // ConfigurationChanged replaces the previous TransferOperation and adds its own
                // PropertyChanged handler.
                TransferOperation = new FileTransferOperation(Context.Device);
                ProgressStatusView.Visibility = System.Windows.Visibility.Visible;
                FailedToFetch.Visibility = System.Windows.Visibility.Hidden;
                TransferOperation.Progressbarcontrol = ConfigLogProgress;
                TransferOperation.PropertyChanged += FileTransferOperation_PropertyChanged;
                // Lists the entries under the source folder on drive a:; flag reports whether the
                // listing succeeded.
                List<SDCardTreeViewItem> lstTreeItems = TransferOperation.GetDirFileInfo(FilePath, "a:", true, out flag, false);
                // Both conditions must hold: the listing succeeded and returned at least one
                // entry. Otherwise the attempt counts as failed.
                if (lstTreeItems.Count > 0 & flag)
                {
                    // Check whether the audit log file is present.
                    SDCardTreeViewItem _SelectedTreeViewItem = lstTreeItems.Where(lst => lst.FileName == Filename).FirstOrDefault();
                    if (_SelectedTreeViewItem != null)
                    {
                        TransferOperation.DisplayFileName = false;
                        // Two read paths: the file-transfer app path takes a list, so it gets a
                        // one-item list with the audit file; the other path reads the file by name
                        // and size.
                        if (TransferOperation.FileTranferApp)
                        {
                            lstTreeItems.Clear();
                            lstTreeItems.Add(_SelectedTreeViewItem);
                            TransferOperation.ReadMultipleFile_FileTransferApp(FilePath, destinationPath, lstTreeItems, false, false);
                        }
                        else
                        {
                            // The source folder gets a trailing backslash because ReadFile
                            // receives folder and file name separately.
                            TransferOperation.ReadFile(FilePath +@"\", _SelectedTreeViewItem.FileName, _SelectedTreeViewItem.FileSizeInBytes, destinationPath);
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
                // The marshalled call's own result is not passed back; this branch always falls
                // through to return true.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ProceedConfigFileTransferDelegate(StartFileTransfer), FilePath, new object[] { Filename, destinationPath });
            }
            return true;
        }

        private delegate bool ProceedConfigFileTransferDelegate(string FilePath, string Filename, string destinationPath);

        private void FileTransferOperation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetStatus(sender, e);
        }

        private delegate void SetStatusConfigFileTransferOperationDelegate(object sender, PropertyChangedEventArgs e);

        /// <summary>
        /// Checking callback status from file continuous read method.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetStatus(object sender, PropertyChangedEventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                FileTransferOperation file = sender as FileTransferOperation;
                if (file != null)
                {
                    log.Debug(string.Format("Printing_Progress_bar_value  {0}\t status:- {1}", file.ProgressBarValue, file.fileTransferStatus));
                    // Near the end of a transfer the bar is held at 90% of the reported value (100
                    // shows as 90). The last step is left for LoadConfigFileCompleted, which waits
                    // 3 s before hiding the bar.
                    if (e.PropertyName == "ProgressBarValue" && file.fileTransferStatus.Equals(FileTransferStatus.RecentlyComplete))
                    {
                        (TransferOperation.Progressbarcontrol as ProLinkProgressBar).UpdateProgressBarValue(Convert.ToInt32((TransferOperation.ProgressBarValue) * 0.9));
                    }
                    if (file.fileTransferStatus.Equals(FileTransferStatus.FileTransfercompleted))
                    {
                        // Unsubscribing before LoadConfigFileCompleted stops later events from
                        // this operation from starting the completion work a second time.
                        file.PropertyChanged -= FileTransferOperation_PropertyChanged;
                        // Async void, so it returns at its first await and the rest runs 3 s later
                        // on the UI thread.
                        LoadConfigFileCompleted();
                    }
                    else if (file.fileTransferStatus.Equals(FileTransferStatus.FileTransferfailed) ||  //device not connected 
                        file.fileTransferStatus.Equals(FileTransferStatus.ScanFaileaDuetoEmptyFolder) ||  //Empty folder
                        file.fileTransferStatus.Equals(FileTransferStatus.FileScanComplete) ||      //file not present 
                        file.fileTransferStatus.Equals(FileTransferStatus.FileTransferFailedDuetoSDCard))
                    {
                        // Post-increment compares the old value, so the transfer is abandoned on
                        // the 51st failure notification (the one where retryCount was 50). Earlier
                        // failures are ignored and the operation keeps going.
                        if (retryCount++ == 50)
                        {
                            file.PropertyChanged -= FileTransferOperation_PropertyChanged;
                            FailedToRead();
                        }
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetStatusConfigFileTransferOperationDelegate(SetStatus), sender, new object[] { e });
            }
        }

        private void FailedToRead()
        {
            // Hides the grid and reuses the progress area to show the FileNotFound text instead of
            // the bar.
            grdConfigLog.Visibility = System.Windows.Visibility.Hidden;
            ConfigLogProgress.Visible = false;
            ProgressBarStatusText.Visibility = System.Windows.Visibility.Hidden;
            ProgressStatusView.Visibility = System.Windows.Visibility.Visible;
            FailedToFetch.Visibility = System.Windows.Visibility.Visible;
            DoFileTransferCompleteWork();
        }

        /// <summary>
        /// Assigning viewmodel data
        /// </summary>
        internal void UpdateDataSource()
        {
            // Binds straight to the view model's list, so the default collection view used below
            // belongs to that list.
            grdConfigLog.ItemsSource = _MCConfigToolViewModel.lstConfigLog;
            // Resets the sort direction, so the next header click sorts ascending.
            IsAscending = false;
            ICollectionView view = CollectionViewSource.GetDefaultView(grdConfigLog.ItemsSource);
            // Typing in txtFilter refreshes this view, which runs UserFilter on every row.
            view.Filter = UserFilter;
            grdConfigLog.Items.Refresh();
            grdConfigLog.Visibility = System.Windows.Visibility.Visible;
        }

        private bool UserFilter(object item)
        {
            // An empty filter shows every row, including rows that have no Host.
            if (String.IsNullOrEmpty(txtFilter.Text))
            {
                return true;
            }
            var tblitem = item as AuditLogTable;
            // Once text is entered, rows without a Host, such as merged section headers, are
            // always hidden.
            if (tblitem != null && tblitem.Host != null)
            {
                // A case-insensitive substring match on any of seven fields. The date is formatted
                // as MMM/dd/yyyy HH:mm:ss, so typing "mar/05" matches a row dated Mar/05/2021
                // 10:00:00.
                return ((tblitem.DateTime.ToString("MMM/dd/yyyy HH:mm:ss").IndexOf(txtFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0) || tblitem.Address.IndexOf(txtFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0 || tblitem.Name.IndexOf(txtFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0 || tblitem.NewValue.IndexOf(txtFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0 || tblitem.Unit.IndexOf(txtFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0 || tblitem.Host.IndexOf(txtFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0 || (tblitem.OldValue.IndexOf(txtFilter.Text, StringComparison.OrdinalIgnoreCase) >= 0));
            }
            return false;
        }


        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            //if data is sorted
            if (IsSorted)
            {
                // The new list is replaced at once; lstFilter just refers to finaltbl.
                List<AuditLogTable> lstFilter = new List<AuditLogTable>();
                lstFilter = finaltbl;
                string searchtxt = txtFilter.Text.ToString();
                if (lstFilter != null)
                {
                    if (!string.IsNullOrEmpty(searchtxt))
                    {
                        // Same case-insensitive match as UserFilter, except that empty fields are
                        // skipped rather than rows without a Host being hidden. Merged header rows
                        // therefore stay visible if their Address, Name or other fields match.
                        var filteredItems = lstFilter.FindAll(p => (!string.IsNullOrWhiteSpace(p.Address) && p.Address.ToLower().Contains(searchtxt.ToLower()))
                              || (!string.IsNullOrWhiteSpace(p.Name) && p.Name.ToLower().Contains(searchtxt.ToLower()))
                              || (!string.IsNullOrWhiteSpace(p.Host) && p.Host.ToLower().Contains(searchtxt.ToLower())) || (!string.IsNullOrWhiteSpace(p.DateTime.ToString("MMM/dd/yyyy HH:mm:ss")) && p.DateTime.ToString("MMM/dd/yyyy HH:mm:ss").ToLower().Contains(searchtxt.ToLower()))
                              || (!string.IsNullOrWhiteSpace(p.NewValue) && p.NewValue.ToLower().Contains(searchtxt.ToLower())) || (!string.IsNullOrWhiteSpace(p.Unit) && p.Unit.ToLower().Contains(searchtxt.ToLower()))
                              || (!string.IsNullOrWhiteSpace(p.OldValue) && p.OldValue.ToLower().Contains(searchtxt.ToLower())));
                        // Clearing ItemsSource first forces the grid to rebind even when the same
                        // list instance comes back.
                        grdConfigLog.ItemsSource = null;
                        grdConfigLog.ItemsSource = filteredItems;
                    }
                    else
                    {
                        // Empty text shows the whole sorted list again.
                        grdConfigLog.ItemsSource = finaltbl;
                    }
                }
            }
            else
            {
                // Before any sort, ItemsSource is still the view model list whose default view has
                // UserFilter, so a refresh is enough to apply the new text.
                ICollectionView view = CollectionViewSource.GetDefaultView(grdConfigLog.ItemsSource);
                view.Refresh();
            }
        }


        /// <summary>
        /// sorting the datagrid based on headers
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grdConfigLog_Sorting(object sender, DataGridSortingEventArgs e)
        {
            try
            {
                // From now on filtering goes through finaltbl instead of the collection view.
                IsSorted = true;
                // The header text is the localized string from ApplyLabels; OrderDataBy compares
                // it with fixed column names.
                string header = e.Column.Header.ToString();
                //Split the lists based on events to avoid AuditlogData from one event to other event.
                Mainlst = SectionSplit();
                finaltbl = new List<AuditLogTable>();
                // The direction alternates on each click. When moving to ascending, the section
                // order is reversed as well as the rows within each section.
                if (IsAscending)
                {
                    IsAscending = false;
                }
                else
                {
                    Mainlst.Reverse();
                    IsAscending = true;
                }
                //Sort the lists for given column.
                foreach (List<AuditLogTable> tbl in Mainlst)
                {
                    List<AuditLogTable> tbl1 = OrderDataBy(tbl, header);
                    finaltbl.AddRange(tbl1);
                }
                // The grid now shows a plain list instead of the filtered view, so the filter text
                // no longer applies until txtFilter_TextChanged runs.
                grdConfigLog.ItemsSource = finaltbl;
                // Stops the DataGrid's built-in sort from re-sorting the rows and breaking up the
                // sections.
                e.Handled = true;
               
                //showing sort arrow based on SortDirection for that column.
                if (CheckSort)
                {
                    _MCConfigToolViewModel.IsSort = CheckSort;
                    CheckSort = false;
                }
                else
                {
                    _MCConfigToolViewModel.IsSort = CheckSort;
                    CheckSort = true;
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Checking for the new value events.
        /// Create list based on ADD CONFIG EVENTS
        /// </summary>
        /// <returns></returns>
        private List<List<AuditLogTable>> SectionSplit()
        {
            // Rows before the first merged row form the first section. If the log starts with a
            // merged row, that first section is empty; [M1, a, b, M2, c] gives [[], [M1, a, b],
            // [M2, c]].
            List<AuditLogTable> lst = new List<AuditLogTable>();
            // Also resets the field, so the returned list and Mainlst are the same object.
            Mainlst = new List<List<AuditLogTable>>();
            int count = 0;
            foreach (var list in _MCConfigToolViewModel.lstConfigLog)
            {
                if (list.IsMerged == false)
                {
                    count++;
                    lst.Add(list);
                }
                else
                {
                    Mainlst.Add(lst);                
                    lst = new List<AuditLogTable>();
                    lst.Add(list);
                    count++;
                }      
            }
            // The last section is added after the loop, so the result always has at least one
            // list, even for an empty log.
            Mainlst.Add(lst);
            return Mainlst;
        }

        /// <summary>
        /// Sorting the AuditLog for each event.
        /// </summary>
        /// <param name="AuditLogTableList"></param>
        /// <param name="header"></param>
        /// <returns></returns>
        private List<AuditLogTable> OrderDataBy(List<AuditLogTable> AuditLogTableList, string header)
        {          
            // Takes the section's first merged row as its header, then removes all merged rows
            // from the list passed in, which is a list in Mainlst.
            AuditLogTable addList = AuditLogTableList.FirstOrDefault(_ => _.IsMerged);
            AuditLogTableList.RemoveAll(r => r.IsMerged);
            // A section with no merged row, such as the empty first section from SectionSplit,
            // gets a new header row built from the device ID, tag and time zone shown on screen.
            if (addList == null)
            {
                addList = new AuditLogTable();
                string address = string.Format("New Value(s) appear below: {0}, {1} and {2}", DeviceID.Text, DeviceTag.Text, TimeZone.Text);
                addList.IsMerged = true;
                addList.Details = address;
            }
           
            // Matches the column header text; any header not listed, including Host, falls to the
            // default branch and sorts by Host.
            switch (header)
            {
                case "Name":
                    AuditLogTableList = IsAscending ? AuditLogTableList.OrderBy(o => o.Name).ToList() : AuditLogTableList.OrderByDescending(o => o.Name).ToList();
                    break;
                case "Addr":
                    AuditLogTableList = IsAscending ? AuditLogTableList.OrderBy(o => o.Address).ToList() : AuditLogTableList.OrderByDescending(o => o.Address).ToList();
                    break;
                case "Old Value":
                    AuditLogTableList = IsAscending ? AuditLogTableList.OrderBy(o => o.OldValue).ToList() : AuditLogTableList.OrderByDescending(o => o.OldValue).ToList();
                    break;
                case "New Value":
                    AuditLogTableList = IsAscending ? AuditLogTableList.OrderBy(o => o.NewValue).ToList() : AuditLogTableList.OrderByDescending(o => o.NewValue).ToList();
                    break;
                case "Unit":
                    AuditLogTableList = IsAscending ? AuditLogTableList.OrderBy(o => o.Unit).ToList() : AuditLogTableList.OrderByDescending(o => o.Unit).ToList();
                    break;
                case "Date Time":
                    AuditLogTableList = IsAscending ? AuditLogTableList.OrderBy(o => o.DateTime).ToList() : AuditLogTableList.OrderByDescending(o => o.DateTime).ToList();
                    break;
                default:
                    List<AuditLogTable> acs;
                    if (!IsAscending)
                    {
                        acs = AuditLogTableList.OrderByDescending(o => o.Host).ToList();
                    }
                    else
                    {
                        acs = AuditLogTableList.OrderBy(o => o.Host).ToList();
                        AuditLogTableList = acs;
                    }
                    AuditLogTableList = acs;
                    break;
            }
            // The header row is put back at index 0, so it stays above its section whatever the
            // sort direction.
            AuditLogTableList.Insert(0, addList);

            ordered = from s in AuditLogTableList
                      select s;
            // Returns a new list copied from the sorted one.
            return ordered.ToList();
        }

        /// <summary>
        /// Closes and releases all objects associated with the widget.
        /// </summary>
        public override void Close()
        {
            // While a transfer is running the close is ignored and the widget stays open.
            if (!PrepareToClose())
            {
                return;
            }
            base.Close();
        }
    }
}
