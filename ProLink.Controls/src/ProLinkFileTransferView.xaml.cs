/*
 * Drives a two-pane view for moving files between the PC's file system and a connected device's
 * storage, with a device-side list that can be navigated and filtered. Initialize creates a
 * FileTransferOperation, makes it the DataContext and loads the root listing. That object holds
 * the per-folder cache DicSDCardTreeView, keyed by drive-rooted paths; navigation, filtering,
 * overwrite prompts and delete rules all read it. Upload and download handlers check the
 * selection, device type, free space and name length, disable the buttons and then hand the files
 * to the operation object. When its ProgressBarVisibility becomes Collapsed, the buttons are
 * re-enabled and the side that changed is refreshed. Device deletes run on a worker thread that
 * passes each step back to the dispatcher, and every close path goes through CancelOperation to
 * stop a running transfer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.UI;
using System.Windows.Threading;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using System.Windows.Documents.DocumentStructures;
using System.Windows.Input;
using Device = ProLink.Core.Device;
using Image = System.Windows.Controls.Image;
using NLog;
using System.Windows.Data;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ProLinkFileTransferView.xaml
    /// </summary>
    public partial class ProLinkFileTransferView : ProLinkWidgetControl
    {
        /// <summary>
        /// NLog logger for this class. Every catch block here logs only ex.Message and swallows the
        /// exception, so a failing handler shows up in the log and not as a crash.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #region Private Fields
        /// <summary>
        /// Created in Initialize and used as the DataContext. Almost every handler dereferences it,
        /// so a handler that fires before Initialize has run meets a null reference. It owns the
        /// DicSDCardTreeView cache, whose keys are drive-rooted paths such as "a:" and
        /// "a:\\config".
        /// </summary>
        private FileTransferOperation _fileTransferOperation;
        /// <summary>
        /// Filter check states set by the checkbox handlers and read by FilterOperation. They are
        /// static, so one set of values is shared by every instance of this view and outlives any
        /// single instance.
        /// </summary>
        private static bool IsAHChecked = false, IsIQChecked = false, IsRZChecked = false, Is09Checked = false, IsFFType = false, IsTextType = false, IsOfficeType = false, Is100KB = false, Is1000KB = false, IsUnspecified = false, IsDatecheck = false;
        /// <summary>
        /// Scratch value that FilterOperation overwrites with each row's modified date while
        /// comparing it with selecteddate; nothing reads it between calls.
        /// </summary>
        private static DateTime Dateselected;
        /// <summary>
        /// Root label shown in the breadcrumb in place of DriveName. Initialize and the Loaded
        /// handler replace the "5700" default with the device family whenever that value is not
        /// blank.
        /// </summary>
        private string DrivePath = "5700";
        /// <summary>
        /// Drive-rooted prefix used by the cache keys and the device calls. Text shown to the user
        /// swaps it for DrivePath through string.Replace, and the reverse swap turns typed or
        /// displayed paths back into keys.
        /// </summary>
        private string DriveName = "a:";
        /// <summary>
        /// Back-navigation history of drive-rooted folders. Each push adds one entry and increments
        /// NavigationNotifierIndex, and Back removes one and decrements it. The index therefore
        /// stays equal to Count - 1, and NavigationNotifier[NavigationNotifierIndex] is the folder
        /// on screen.
        /// </summary>
        private List<string> NavigationNotifier = new List<string>();
        /// <summary>
        /// Starts at -1 for the empty history. Initialize raises it to 0 when it adds DriveName as
        /// the first entry, so later handlers can always index the current folder.
        /// </summary>
        private int NavigationNotifierIndex = -1;
        /// <summary>
        /// Stack of folders that Back removed from the history. Forward consumes it from the end,
        /// and it is cleared when ForwardNavigationCount falls back to zero.
        /// </summary>
        private List<string> FrwdList = new List<string>();
        /// <summary>
        /// Number of Forward steps still available. Back adds one, Forward removes one, and opening
        /// a folder directly resets it to zero.
        /// </summary>
        private int ForwardNavigationCount = 0;
        /// <summary>
        /// Delegate types that let SetButtonState, AddStatus and Refresh re-run themselves through
        /// Dispatcher.Invoke when they are called from a thread that does not own the controls.
        /// </summary>
        private delegate void SetButtonStateDelegate();
        private delegate void AddStatusDelegate(List<string> Listcollection);
        private delegate void RefreshDelegate();
        private bool ResetBackNavigationCount;
        /// <summary>
        /// True from the delete confirmation until the worker thread's final dispatcher callback.
        /// While it is set, both selection handlers and both context menus leave the buttons and
        /// menus as they are.
        /// </summary>
        public bool IsbtndeleteoperationinProgress = false;

        /// <summary>
        /// When set, PrepareToClose cancels any transfer without asking the user and always allows
        /// the close.
        /// </summary>
        public bool IsCalledFromMainWindowClose;
        #endregion

        #region Properties
        public ObservableCollection<string> RecentFiles { get; set; }

        public ClientNDDADevice Device { get; set; }

        public IEnumerable RecentLocations
        {
            get { return (IEnumerable)GetValue(RecentLocationsProperty); }
            set { SetValue(RecentLocationsProperty, value); }
        }

        /// <summary>
        /// Set on load to the process's current working directory.
        /// </summary>
        public string CurrentFolder
        {
            get { return (string)GetValue(CurrentFolderProperty); }
            set { SetValue(CurrentFolderProperty, value); }
        }

        /// <summary>
        /// Static and written by the one-argument constructor. CreateFolderInSDCardItems_Click
        /// reads it after the create-folder popup closes, as the name of the folder to create, so
        /// any construction of this view with a string changes what that handler sees.
        /// </summary>
        public static string _TextBoxValue { get; set; }
        #endregion

        #region Dependency Properties
        public static readonly DependencyProperty RecentLocationsProperty =
              DependencyProperty.Register("RecentLocations", typeof(IEnumerable),
                      typeof(ComboBox), new PropertyMetadata(null));

        public static readonly DependencyProperty CurrentFolderProperty =
            DependencyProperty.Register("CurrentFolder", typeof(string),
                typeof(ComboBox), new PropertyMetadata(""));
        #endregion

        #region Ctor
        /// <summary>
        /// Does not call InitializeComponent. It only stores text in the static _TextBoxValue, so
        /// the instance it builds has no initialized XAML controls.
        /// </summary>
        public ProLinkFileTransferView(string text)
        {
            _TextBoxValue = text;
        }

        /// <summary>
        /// Builds the XAML tree first, because the subscriptions below reach into WindowsExplor's
        /// child controls. ProLinkFileTransferView_WidgetClosed removes these same four
        /// subscriptions.
        /// </summary>
        public ProLinkFileTransferView()
        {
            RecentFiles = new ObservableCollection<string>();
            InitializeComponent();

            // Subscribe to events
            WindowsExplor.lstFiles.SelectionChanged += lstFiles_SelectionChanged;
            WindowsExplor.UploadPCItem.Click += BtnTransferSystem_Click;
            WindowsExplor.DeletePCItem.Click += DeletePCItem_Click;
            WindowsExplor.PCListContextMenu.Opened += PCListContextMenu_Opened;
        }

        /// <summary>
        /// Event handler to handle right click context menu opened event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PCListContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hidden first, so the menu appears only when the branch below shows it
                // explicitly. With nothing selected, or while a transfer or device delete is
                // running, it stays hidden.
                WindowsExplor.PCListContextMenu.Visibility = Visibility.Hidden;
                if (WindowsExplor.lstFiles.SelectedItem == null)
                {
                    WindowsExplor.PCListContextMenu.IsOpen = false;
                }
                else
                {
                    // Offers the PC-side menu only when neither a transfer nor a device delete is
                    // in progress, so the upload and delete items can't start a second operation.
                    if (!_fileTransferOperation.IsFileTransferOperationinProgress && !IsbtndeleteoperationinProgress)
                    {
                        WindowsExplor.PCListContextMenu.Visibility = Visibility.Visible;
                        WindowsExplor.PCListContextMenu.IsOpen = true;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception captured in ProLinkFileTransferView: PCListContextMenu_Opened(): " + ex.Message);
            }
        }

        /// <summary>
        /// Selection Changed event handler to enable/disable System file transfer button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void lstFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While a transfer or delete runs, selection changes must not re-enable the upload
            // button that EnableDisableButton(false) turned off.
            if (_fileTransferOperation.IsFileTransferOperationinProgress || IsbtndeleteoperationinProgress) return;
            // Upload to the device follows secure mode only. With the IsSecureModeEnabled feature
            // off, every PC-side selection change enables the button; with it on, every change
            // disables it.
            if ((!Context.Device.IsFeatureEnabled("IsSecureModeEnabled")))
                BtnTransferSystem.IsEnabled = true;
            else if ((Context.Device.IsFeatureEnabled("IsSecureModeEnabled")))
                BtnTransferSystem.IsEnabled = false;
        }
        #endregion

        #region Function
        /// <summary>
        /// Method to Set Button Accesibility
        /// </summary>
        void SetButtonState()
        {
            // Sets the three transfer and delete buttons from the progress bar and the current
            // selections in both lists.
            try
            {
                // Runs directly on the UI thread. On any other thread it re-invokes itself
                // synchronously through the dispatcher, because WPF controls may only be touched
                // from the thread that owns them.
                if (this.Dispatcher.CheckAccess())
                {
                    // A hidden progress bar is taken to mean that no transfer is running, so the
                    // buttons follow the selections. Any other progress bar state disables all
                    // three.
                    if (ProLinkProgressBar.Visibility == Visibility.Hidden)
                    {
                        if (WindowsExplor.lstFiles.SelectedItems.Count > 0)
                        {
                            BtnTransferSystem.IsEnabled = true;
                        }
                        else
                        {
                            BtnTransferSystem.IsEnabled = false;
                        }

                        // Delete follows the device list selection together with the download
                        // button.
                        if (SDCardLstExplorer.SelectedItems.Count > 0)
                        {
                            BtnTransferSDCard.IsEnabled = true;
                            BtnDelete.IsEnabled = true;
                        }
                        else
                        {
                            BtnTransferSDCard.IsEnabled = false;
                            BtnDelete.IsEnabled = false;
                        }
                    }
                    else
                    {
                        BtnTransferSystem.IsEnabled = false;
                        BtnTransferSDCard.IsEnabled = false;
                        BtnDelete.IsEnabled = false;
                    }
                }
                else
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, new SetButtonStateDelegate(SetButtonState));
                }
            }
            catch(Exception ex)
            {
                log.Error("Exception captured in ProLinkFileTransferView: SetButtonState(): " + ex.Message);
            }
        }

        /// <summary>
        /// Bind status message to List Box
        /// </summary>
        /// <param name="Listcollection"></param>
        public void AddStatus(List<string> Listcollection)
        {
            try
            {
                // Same thread switch as SetButtonState: the list is rebound on the UI thread, and
                // calls from other threads wait until that has happened.
                if (this.Dispatcher.CheckAccess())
                {
                    // Items.Refresh regenerates the rows even when the same list instance comes
                    // back with new content. Assigning an unchanged reference to ItemsSource alone
                    // would not redraw them.
                    LbxSdCarStatus.ItemsSource = Listcollection;
                    LbxSdCarStatus.Items.Refresh();
                }
                else
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, new AddStatusDelegate(AddStatus), Listcollection);
                }
            }
            catch(Exception ex)
            {
                log.Error("Exception captured in ProLinkFileTransferView: AddStatus(): " + ex.Message);
            }
        }

        /// <summary>
        /// Refreshing the view after file transfer complete
        /// </summary>
        public void Refresh()
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    // Called after a device write finishes, through the PropertyChanged handler,
                    // and from the Refresh menu item.
                    bool IsReadSuccessful = false;

                    // Blocks the calling UI thread for one second before the device directory is
                    // read back.
                    Thread.Sleep(1000);
                    
                    // Re-reads the folder the operation last worked on, _DirName. The read-success
                    // flag is not checked here, only whether the result is null.
                    List<SDCardTreeViewItem> listSdCardTreeView = _fileTransferOperation.GetDirFileInfo(_fileTransferOperation._DirName, DriveName, true, out IsReadSuccessful, false);
                    string path = _fileTransferOperation.GetUpdatedRootDirectoryPath(SDCardBreadCrumbBar.Text, DriveName);
                    // Replaces the list only if the user is still viewing that folder, meaning the
                    // breadcrumb in drive-rooted form equals _DirName. If the user went to another
                    // folder during the transfer, the view they are in is left as it is.
                    if ((listSdCardTreeView != null) && (path == _fileTransferOperation._DirName))
                    {
                        SDCardLstExplorer.ItemsSource = listSdCardTreeView;
                    }
                }
                else
                {
                    // Dispatcher.Invoke blocks the caller until the UI thread has run Refresh.
                    Dispatcher.Invoke(DispatcherPriority.Normal, new RefreshDelegate(Refresh));
                }
            }
            catch(Exception ex)
            {
                log.Error("Exception captured in ProLinkFileTransferView: Refresh(): " + ex.Message);
            }
        }
        #endregion

        #region Event Handler

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CurrentFolder = Directory.GetCurrentDirectory();
            var currentDrives = DriveInfo.GetDrives().Where(dr => dr.IsReady).ToList();
            string path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // All transfer buttons start disabled, and the selection-changed handlers enable them
            // once something is selected.
            BtnTransferSystem.IsEnabled = false;
            BtnTransferSDCard.IsEnabled = false;
            BtnDelete.IsEnabled = false;
            // Same DrivePath fallback as Initialize: the breadcrumb prefix is the device family,
            // or "5700" when that is blank.
            DrivePath = !string.IsNullOrWhiteSpace(Context.Device.Identity.DeviceFamily) ? Context.Device.Identity.DeviceFamily : "5700";
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears the device-level transfer flag before asking the host to close this widget.
            Context.Device.IsFileTransferOperation.FileTransferOperationStatus = false;
            OnRequestCloseDeviceWidget();
        }

        /// <summary>
        /// Handle Right SD card Items Double click to open next level of folder
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SDItemsDoubleClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opening a folder starts a new branch of history, so Forward is switched off and
                // Back becomes available.
                BtnSDCardForward.IsEnabled = false;
                BtnSdCardBack.IsEnabled = true;
                SDCardTreeViewItem treeViewItem = SDCardLstExplorer.SelectedItem as SDCardTreeViewItem;
                if (treeViewItem != null)
                {
                    // Folder rows are recognized by comparing Type with the localized "Filefolder"
                    // resource string. Double-clicking a file row changes nothing except the two
                    // navigation buttons above.
                    string Folder = Context.Device.ResourceProvider.GetString("Filefolder");
                    if (treeViewItem.Type == Folder)
                    {
                        // Example: breadcrumb "5700" and folder "logs" give "5700\\logs", which is
                        // then turned into its drive-rooted cache key. The later
                        // Replace(DriveName, DrivePath) turns "a:" back into "5700", so the
                        // breadcrumb reads "5700\\logs".
                        string currDir = SDCardBreadCrumbBar.Text + "\\" + treeViewItem.FileName;
                        // the root directory should be a: so replace 5700 with a:
                        currDir = _fileTransferOperation.GetUpdatedRootDirectoryPath(currDir, DriveName);
                        List<SDCardTreeViewItem> sdCardList = null;
                        // Uses the cached listing when there is one and otherwise reads the folder
                        // from the device. The read-success flag is not checked, so whatever
                        // GetDirFileInfo returns is shown.
                        if (_fileTransferOperation.DicSDCardTreeView.ContainsKey(currDir))
                        {
                                sdCardList = _fileTransferOperation.DicSDCardTreeView[currDir];
                            
                        }
                        else
                        {
                            bool isreadsucessful = false;
                            sdCardList = _fileTransferOperation.GetDirFileInfo(currDir, DriveName, true, out isreadsucessful,false);
                        }
                        // The push keeps NavigationNotifierIndex on the last history entry.
                        // ForwardNavigationCount returns to zero because forward steps no longer
                        // apply once a new folder has been opened.
                        NavigationNotifierIndex++;
                        NavigationNotifier.Add(currDir);
                        ForwardNavigationCount = 0;
                        SDCardLstExplorer.ItemsSource = sdCardList;
                        SDCardBreadCrumbBar.Text = currDir.Replace(DriveName, DrivePath);
                    }
                }
            }
            catch(Exception ex)
            {
                log.Error("Exception captured in ProLinkFileTransferView: SDItemsDoubleClick(): " + ex.Message);
            }
        }

        /// <summary>
        /// Method to handle back button and load previously visited folder in the SDCard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSdCardBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moves the current folder onto FrwdList and shows the new last history entry.
                // Example: history [a:, a:\\x, a:\\x\\y] at index 2 becomes [a:, a:\\x] at index
                // 1, FrwdList becomes [a:\\x\\y], and a:\\x is shown.
                BtnSDCardForward.IsEnabled = true;
                ForwardNavigationCount++;
                NavigationNotifierIndex--;
                var frwd = NavigationNotifier[NavigationNotifier.Count - 1];
                FrwdList.Add(frwd);
                NavigationNotifier.RemoveAt(NavigationNotifier.Count - 1);
                string currentFolder = NavigationNotifier[NavigationNotifierIndex];
                // Uses the indexer, so a folder that is not in the cache throws
                // KeyNotFoundException. The catch below logs it after the history has already been
                // changed.
                List<SDCardTreeViewItem> sdCardTreeView = _fileTransferOperation.DicSDCardTreeView[currentFolder];
                SDCardLstExplorer.ItemsSource = sdCardTreeView;
                SDCardBreadCrumbBar.Text = currentFolder.Replace(DriveName, DrivePath);
                // Reaching the root leaves no earlier entry, so Back is disabled and the
                // ResetBackNavigationCount flag is cleared along with it.
                if (currentFolder == "a:")
                {
                    BtnSdCardBack.IsEnabled = ResetBackNavigationCount = false;
                }
            }
            catch(Exception ex)
            {
                log.Error("Exception captured in ProLinkFileTransferView: BtnSdCardBack_Click(): " + ex.Message);
            }
        }

        /// <summary>
        /// Method to handle forward navigation button in the SDCard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSDCardForward_Click(object sender, RoutedEventArgs e)
        {
            // Reverses one Back step: it pops the most recent FrwdList entry and pushes it onto
            // the history. Continuing the Back example, a:\\x\\y is popped, the history becomes
            // [a:, a:\\x, a:\\x\\y] at index 2, and ForwardNavigationCount falls from 1 to 0.
            BtnSdCardBack.IsEnabled = true;
            ResetBackNavigationCount = true;
            NavigationNotifierIndex++;
            ForwardNavigationCount--;
            var currentFolder = FrwdList[FrwdList.Count - 1];
            FrwdList.RemoveAt(FrwdList.Count - 1);
            NavigationNotifier.Add(currentFolder);
            // Falls back to reading from the device when the folder is not cached, so Forward
            // still shows folders that the cache does not hold.
            if (_fileTransferOperation.DicSDCardTreeView.ContainsKey(currentFolder))
            {
                List<SDCardTreeViewItem> sdCardTreeView = _fileTransferOperation.DicSDCardTreeView[currentFolder];
                SDCardLstExplorer.ItemsSource = sdCardTreeView;
            }
            else
            {
                bool isreadsucessful = false;
                SDCardLstExplorer.ItemsSource = _fileTransferOperation.GetDirFileInfo(currentFolder, DriveName, true, out isreadsucessful, false);
            }
            SDCardBreadCrumbBar.Text = currentFolder.Replace(DriveName, DrivePath);
            // At zero there are no more steps to redo, so the button is disabled and any entries
            // left in FrwdList are dropped.
            if (ForwardNavigationCount == 0)
            {
                BtnSDCardForward.IsEnabled = false;
                FrwdList.Clear();
            }
        }

        /// <summary>
        /// Method to Send File from PC to the Transmitter
        /// </summary>
        private void SystemFileTransfer()
        {
            // Upload handler for the FileTranferApp route. Checks run in order, and nothing is
            // sent until every selected file passes: an empty selection, then lost communication
            // (status 1), then the per-file checks in the loop.
            if (!(WindowsExplor.lstFiles.SelectedItems.Count > 0))
            {
                ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("SelectFileToTransferFromPC"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (Context.Device.DataSource.GetCommunicationStatus() == 1)
            {
                ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("FileTransferNotallowedCommunicationLost"));
                return;
            }
            long FreeMemSize_4700 = 0;
            ulong FreeMemSize = 0;
            // Free space comes from two sources. Device types 76 and 79 use Get4700FreeSpace as a
            // signed long, and all other types read SDCardFreeSpace as an unsigned long. The space
            // check below compares against whichever one was filled.
            if ((Context.Device.Identity.DeviceTypeCode == 76) || (Context.Device.Identity.DeviceTypeCode == 79))
                FreeMemSize_4700 = _fileTransferOperation.Get4700FreeSpace();
            else
                FreeMemSize = Context.Device.ReadValue<ulong>("SDCardFreeSpace");

            StringBuilder tooLongFileNames = new StringBuilder();
            List<FileInfo> filenames = new List<FileInfo>();
            long totalFileLength = 0;
            long FileLength = 0;
            string destFilePath = string.Empty;
            foreach (FSItemVM item in WindowsExplor.lstFiles.SelectedItems)
            {

                // Folders cannot be uploaded: one folder anywhere in the selection cancels the
                // whole upload. The test compares against the literal English "File folder".
                if (item.FileInfoType == "File folder")
                {
                    ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("DirectoryNotAllowed"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                    return;
                }
                // Restrictions are checked against the device folder currently shown. The first
                // restricted item stops the upload, after IsFileOrFolderRestiricted has shown its
                // message.
                string Updateddirectorypath = _fileTransferOperation.GetUpdatedRootDirectoryPath(SDCardBreadCrumbBar.Text, DriveName);
                if(IsFileOrFolderRestiricted(Updateddirectorypath,item.DisplayName,item.Type.ToString(),true))
                {
                    return;
                }
                              

                // Names longer than 24 characters are refused for every device type except 76 and
                // 79, which are checked later by IsFileNamePathAccepted. Type 78 gets its own
                // description text, and the message is also stored in LstSdCarStatus.
                if (item.DisplayName.Count() > 24 && Context.Device.Identity.DeviceTypeCode != 76 && Context.Device.Identity.DeviceTypeCode != 79)
                {
                    string FileExceedsDescription = string.Empty;
                    if (Context.Device.Identity.DeviceTypeCode == 78)
                    {
                        FileExceedsDescription = Context.Device.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                    }
                    else
                    {
                        FileExceedsDescription = Context.Device.ResourceProvider.GetString("FileLengthExceedsDescription");
                    }
                    string FileLengthExceeds = item.DisplayName + " - " + Context.Device.ResourceProvider.GetString("FileLengthExceedsError") + "\n" + FileExceedsDescription;
                    _fileTransferOperation.LstSdCarStatus = FileLengthExceeds;
                    ProlinkMessageBox.Show(FileLengthExceeds);
                    return;
                }
                // The PC explorer's breadcrumb text is kept as destFilePath and passed to the
                // multi-file write below.
                destFilePath = WindowsExplor.DesBCBar.Text;
                try
                {
                    // Opening each file for reading both measures its length and shows that it can
                    // be read. Any failure to open it is logged, reported to the user and ends the
                    // whole upload.
                    FileStream FStream = new FileStream(item.FullPath, FileMode.Open, FileAccess.Read);
                    FileLength = FStream.Length;
                    FStream.Close();
                }
                catch (Exception ex)
                {
                    log.Error("Exception captured in ProLinkFileTransferView: SystemFileTransfer(): " + ex.Message);
                    ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("FileOpenException"));
                    return;
                }
                FileInfo file = new FileInfo(item.FullPath);
                filenames.Add(file);
                // Running total across the selection, checked after each file. Example: with 1,000
                // bytes free and files of 600 and 500 bytes, the total is 600 after the first file
                // and passes; after the second it is 1,100, and the upload stops with the
                // out-of-space message.
                totalFileLength = totalFileLength + FileLength;
                // The first half applies only to types 76 and 79 and compares against
                // FreeMemSize_4700. The second half applies only to other types and compares
                // against FreeMemSize, so each device is measured against the value read for it.
                if ((totalFileLength > FreeMemSize_4700 && ((Context.Device.Identity.DeviceTypeCode == 76) || (Context.Device.Identity.DeviceTypeCode == 79))) || (Convert.ToUInt64(totalFileLength) > FreeMemSize && Context.Device.Identity.DeviceTypeCode != 76 && Context.Device.Identity.DeviceTypeCode != 79))
                {
                    ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("TransmitterOutofSpace"), "ProLinkIII");
                    return;
                }
            }
           
            // DisplayFileName is switched on only when several files are uploaded.
            if (WindowsExplor.lstFiles.SelectedItems.Count == 1)
            {
                _fileTransferOperation.DisplayFileName = false;
            }
            else
            {
                _fileTransferOperation.DisplayFileName = true;
            }
          
            // The overwrite prompt checks only SelectedItem, which is the first item of the
            // selection, against the cached listing of the target folder. No cancels the upload,
            // and Yes continues with the whole selection.
            FSItemVM fsitem = WindowsExplor.lstFiles.SelectedItem as FSItemVM;

            string Updateddirpath = _fileTransferOperation.GetUpdatedRootDirectoryPath(SDCardBreadCrumbBar.Text, DriveName);

            if (_fileTransferOperation.DicSDCardTreeView.ContainsKey(Updateddirpath))
            {
                foreach (var sdFileInfo in _fileTransferOperation.DicSDCardTreeView[Updateddirpath])
                {
                    if (sdFileInfo.FileName == fsitem.DisplayName)
                    {
                        if (ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("FileAlreadyExistWarning"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo) == MessageBoxResults.Yes)
                        {
                            break;
                        }
                        return;
                    }
                }
            }

            string textBoxContent = SDCardBreadCrumbBar.Text;
            // Buttons are disabled before the transfer starts. The PropertyChanged handler
            // re-enables them when the progress bar collapses.
            EnableDisableButton(false);
            
            // 4700 devices validate the file name and path length of all files before copying
            textBoxContent = _fileTransferOperation.GetUpdatedRootDirectoryPath(textBoxContent, DriveName);
            if ((Context.Device.Identity.DeviceTypeCode == 76) || (Context.Device.Identity.DeviceTypeCode == 79))
            {
                if(!_fileTransferOperation.IsFileNamePathAccepted(textBoxContent, filenames))
                {
                    return;
                }
                
            }  
            // Files are sent in ascending order of full path length. OrderBy is a stable sort, so
            // files whose paths have the same length keep their selection order.
            filenames = filenames.OrderBy(filename => filename.FullName.Length).ToList();
            _fileTransferOperation.WriteMultipleFile_FileTransferApp(textBoxContent, destFilePath, filenames, false, false, false, false);
        }

        /// <summary>
        /// Method to validate folder and file restictions prior to copying with different transmitters
        /// </summary>
        /// <param name="updatedDirPath"></param>
        /// <param name="fileFolderName"></param>
        /// <param name="fileType"></param>
        /// <param name="isUpload"></param>
        /// <returns></returns>
        public bool IsFileOrFolderRestiricted(string updatedDirPath, string fileFolderName, string fileType,bool isUpload)
        {
            // Returns true after showing a warning when the item must not be touched, and false
            // otherwise; callers stop or skip the item on true. Path and name are lower-cased
            // first, so every comparison below behaves case-insensitively.
            updatedDirPath = updatedDirPath.ToLower();
            fileFolderName = fileFolderName.ToLower();
            // Types 78 and 72 get rules based on folder locations. Every other type gets the WiFi
            // boot rule and, for types 76 and 79, one protected file name.
            if (Context.Device.Identity.DeviceTypeCode == 78 || Context.Device.Identity.DeviceTypeCode == 72)
            {
                // The rules apply to any item outside a:\\config, and to non-folder items in the
                // root. Example: an item named "hog" inside a:\\config fails both halves of this
                // test, so it is not blocked here.
                if((fileFolderName != null && !updatedDirPath.Equals("a:\\config", StringComparison.InvariantCultureIgnoreCase))|| (updatedDirPath != null && updatedDirPath == "a:" && fileType.ToLower() != "file folder"))
                {
                    // Boot and web items, whether matched by name or by location, are blocked only
                    // when the device's ConnectionType equals the literal connection string below.
                    // On other connections these paths go on to the next checks.
                    if ((fileFolderName == "boot" || updatedDirPath.StartsWith("a:\\boot")) ||
                  (fileFolderName == "web" || updatedDirPath.StartsWith("a:\\web")))
                    {
                        if (Context.Device.Identity.ConnectionType == "galravio.modbus.serial.tcp")
                        {
                            ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("AuthorityRestrictedModbusTCPOnly"),
                                Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                            return true;
                        }
                    }
                    // The six log folders are protected both as the selected name and as any path
                    // below them. Example: uploading f.txt while a:\\totlog\\old is shown matches
                    // StartsWith("a:\\totlog"), so it is refused.
                    if (fileFolderName == "hog" || fileFolderName=="assertlog" || fileFolderName == "auditlog" || fileFolderName == "totlog" || fileFolderName == "alertlog" || fileFolderName == "smvlog" || updatedDirPath.StartsWith("a:\\hog")|| updatedDirPath.StartsWith("a:\\assertlog")|| updatedDirPath.StartsWith("a:\\auditlog")|| updatedDirPath.StartsWith("a:\\totlog")|| updatedDirPath.StartsWith("a:\\alertlog")|| updatedDirPath.StartsWith("a:\\smvlog"))
                    {
                        ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("AuthorityRestricted"),
                              Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                        return true;

                    }

                    // Files may not be put in or taken from the root itself; folders at the root
                    // are allowed.
                    if (updatedDirPath == "a:" && fileType.ToLower()!="file folder")
                    {
                        ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("RootAuthorityRestricted"),
                              Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                        return true;

                    }
                }
            }
            else
            {
                // On devices with the IsWiFi feature set, any path containing \\boot is blocked.
                // That includes a:\\boot\\x and also any folder whose name begins with boot.
                if (Context.Device.IsFeatureSetMatch("IsWiFi"))
                {
                    if (updatedDirPath.Contains("\\boot"))
                    {
                        ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("FileCannotMoveMsg"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                        return true;
                    }
                }
                if(updatedDirPath != null)
                {
                    if((Context.Device.Identity.DeviceTypeCode == 76) || (Context.Device.Identity.DeviceTypeCode == 79))
                    {
                        
                        // For types 76 and 79, only the file named confgauditlog.txt is protected,
                        // whichever folder it is in.
                        if(fileFolderName == "confgauditlog.txt")
                        {
                            ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("ConfigAuditRestrict4700"),
                              Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Start copying the selected system files to the device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnTransferSystem_Click(object sender, RoutedEventArgs e)
        {
            // Devices on the FileTranferApp route go to SystemFileTransfer. The rest of this
            // handler is the other upload route: its checks mirror SystemFileTransfer, but the
            // 24-character limit applies to every device type and single-file writes are handled
            // apart from multi-file writes.
            if (_fileTransferOperation.FileTranferApp)
            {
                SystemFileTransfer();
                return;
            }

            if (!(WindowsExplor.lstFiles.SelectedItems.Count > 0))
            {
                ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("SelectFileToTransferFromPC"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                return;
            }
            else if (Context.Device.DataSource.GetCommunicationStatus() == 1)
            {
                ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("FileTransferNotallowedCommunicationLost"));
                return;
            }
            long FreeMemSize_4700 =0;
            ulong FreeMemSize = 0;
            if ((Context.Device.Identity.DeviceTypeCode == 76) || (Context.Device.Identity.DeviceTypeCode == 79))
                FreeMemSize_4700 = _fileTransferOperation.Get4700FreeSpace();
            else
                FreeMemSize = Context.Device.ReadValue<ulong>("SDCardFreeSpace");

            StringBuilder tooLongFileNames = new StringBuilder();
            List<FileInfo> filenames = new List<FileInfo>();
            long totalFileLength = 0;
            uint FileLength = 0;
            string destFilePath = string.Empty;
            foreach (FSItemVM item in WindowsExplor.lstFiles.SelectedItems)
            {

                if (item.FileInfoType == "File folder")
                {
                    ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("DirectoryNotAllowed"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                    return;
                }
                // Every device type has the 24-character limit on this route. The switch only
                // picks the description text: one for 78, one for 76 and 79, and a generic one for
                // the rest.
                if (item.DisplayName.Count() > 24)
                {
                    string FileExceedsDescription=string.Empty;
                    switch(Context.Device.Identity.DeviceTypeCode)
                    {
                        case 78:
                            {
                                FileExceedsDescription = Context.Device.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                            }
                            break;
                        case 76:
                        case 79:
                            {
                                FileExceedsDescription = Context.Device.ResourceProvider.GetString("FileLengthExceedsDescription_4700");
                            }
                            break;
                        default:
                            {
                                FileExceedsDescription = Context.Device.ResourceProvider.GetString("FileLengthExceedsDescription");
                            }
                            break;
                    }
                    string FileLengthExceeds= item.DisplayName + " - " + Context.Device.ResourceProvider.GetString("FileLengthExceedsError") +"\n" + FileExceedsDescription;
                    _fileTransferOperation.LstSdCarStatus = FileLengthExceeds;
                    ProlinkMessageBox.Show(FileLengthExceeds);
                    return;
                }
                destFilePath = WindowsExplor.DesBCBar.Text;
                try
                {
                    FileStream FStream = new FileStream(item.FullPath, FileMode.Open, FileAccess.Read);
                    FileLength = (uint)FStream.Length;
                    FStream.Close();
                }
                catch (Exception ex)
                {
                    log.Error("Exception captured in ProLinkFileTransferView: BtnTransferSystem_Click(): " + ex.Message);
                    ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("FileOpenException"));
                    return;
                }
                FileInfo file = new FileInfo(item.FullPath);
                filenames.Add(file);
                totalFileLength = totalFileLength + FileLength;
                if ((totalFileLength > FreeMemSize_4700 && ((Context.Device.Identity.DeviceTypeCode == 76) || (Context.Device.Identity.DeviceTypeCode == 79))) || (Convert.ToUInt64(totalFileLength) > FreeMemSize && Context.Device.Identity.DeviceTypeCode != 76 && Context.Device.Identity.DeviceTypeCode != 79))
                {
                    ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("TransmitterOutofSpace"), "ProLinkIII");
                    return;
                }
            }
            // A single file replaces destFilePath with the PC file's own full path, and WriteFile
            // receives the device folder, the file name and the byte count. Several files go to
            // WriteMultipleFile together with the PC explorer's breadcrumb path.
            if (WindowsExplor.lstFiles.SelectedItems.Count == 1)
            {
                FSItemVM fsitem = WindowsExplor.lstFiles.SelectedItem as FSItemVM;
                destFilePath = fsitem.FullPath;
                string dirpath = _fileTransferOperation.GetUpdatedRootDirectoryPath(SDCardBreadCrumbBar.Text, DriveName);

                // Same overwrite prompt as SystemFileTransfer: a matching name in the cached
                // listing asks Yes/No, and No cancels.
                if (_fileTransferOperation.DicSDCardTreeView.ContainsKey(dirpath))
                {
                    foreach (var sdFileInfo in _fileTransferOperation.DicSDCardTreeView[dirpath])
                    {
                        if (sdFileInfo.FileName == fsitem.DisplayName)
                        {
                            if (ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("FileAlreadyExistWarning"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo) == MessageBoxResults.Yes)
                            {
                                break;
                            }
                            return;
                        }
                    }
                }

                string textBoxContent = SDCardBreadCrumbBar.Text;
                textBoxContent = _fileTransferOperation.GetUpdatedRootDirectoryPath(textBoxContent, DriveName);
                EnableDisableButton(false);
                _fileTransferOperation.WriteFile(textBoxContent, fsitem.DisplayName, destFilePath, (uint)totalFileLength);
            }
            else
            {
                FSItemVM fsitem = WindowsExplor.lstFiles.SelectedItem as FSItemVM;
                string dirpath = _fileTransferOperation.GetUpdatedRootDirectoryPath(SDCardBreadCrumbBar.Text, DriveName);
                if (_fileTransferOperation.DicSDCardTreeView.ContainsKey(dirpath))
                {
                    foreach (var sdFileInfo in _fileTransferOperation.DicSDCardTreeView[dirpath])
                    {
                        if (sdFileInfo.FileName == fsitem.DisplayName)
                        {
                            if (ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("FileAlreadyExistWarning"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo) == MessageBoxResults.Yes)
                            {
                                break;
                            }
                            return;
                        }
                    }
                }

                string textBoxContent = SDCardBreadCrumbBar.Text;
                EnableDisableButton(false);
                
                textBoxContent = _fileTransferOperation.GetUpdatedRootDirectoryPath(textBoxContent, DriveName);
                _fileTransferOperation.WriteMultipleFile(textBoxContent, destFilePath, filenames, false);
            } 
        }

        /// <summary>
        /// Start copying the selected SD card files to the PC location
        /// </summary>
        private void SDCardFileTransfer()
        {
            // Download handler for the FileTranferApp route. Unlike BtnTransferSDCard_Click, a
            // name that is too long skips only that item; the loop goes on, and the other items
            // still download.
            string FileExistPath = string.Empty;

            if (Context.Device.DataSource.GetCommunicationStatus() == 1)
            {
                ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("FileTransferNotallowedCommunicationLost"));
                return;

            }
            
            if (SDCardLstExplorer.SelectedItems.Count > 0)
            {
                List<SDCardTreeViewItem> lsttreeViewItems = new List<SDCardTreeViewItem>();
                bool IsbreakLoop = false;
                foreach (SDCardTreeViewItem treeViewItem in SDCardLstExplorer.SelectedItems)
                {
                    FileExistPath = WindowsExplor.DesBCBar.Text + "\\" + treeViewItem.FileName;
                    // The overwrite prompt appears at most once per download. IsbreakLoop is set
                    // at the first file that already exists on the PC, so answering Yes also
                    // covers any later name clashes.
                    if (System.IO.File.Exists(FileExistPath) && !IsbreakLoop)
                    {
                        IsbreakLoop = true;
                        if (ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("FileAlreadyExistWarning"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo) != MessageBoxResults.Yes)
                        {
                            return;
                        }
                    }    
                    // Names over 24 characters are skipped with a message, except on types 76 and
                    // 79.
                    if (treeViewItem.FileName.Count() > 24 && Context.Device.Identity.DeviceTypeCode != 76 && Context.Device.Identity.DeviceTypeCode != 79)
                    {
                        string FileExceedsDescription = string.Empty;
                        if (Context.Device.Identity.DeviceTypeCode == 78)
                        {
                            FileExceedsDescription = Context.Device.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                        }
                        else
                        {
                            FileExceedsDescription = Context.Device.ResourceProvider.GetString("FileLengthExceedsDescription");
                        }
                        string FileLengthExceeds= treeViewItem.FileName + " - " + Context.Device.ResourceProvider.GetString("FileLengthExceedsError")+"\n"+FileExceedsDescription;
                        _fileTransferOperation.LstSdCarStatus = FileLengthExceeds;
                        ProlinkMessageBox.Show(FileLengthExceeds);
                    }
                    else
                       lsttreeViewItems.Add(treeViewItem);
                }
                // If every item was skipped, nothing is sent and the buttons are left as they
                // were.
                if (lsttreeViewItems.Count <= 0)
                    return;
                // Devices flagged IsJFileDevice cannot download folders, so any folder among the
                // remaining items cancels the whole download.
                if (Context.Device.IsJFileDevice && lsttreeViewItems.Count > 0 &&
                    (from item in lsttreeViewItems
                     where item.Type == Context.Device.ResourceProvider.GetString("Filefolder")
                     select item).Any())
                {
                    ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("SelectFileNotFolder"),
                          Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                    return;
                }
                // DisplayFileName is false only for a single non-folder item; a folder or several
                // items switch it on. Both branches disable the buttons before the read starts.
                if (lsttreeViewItems.Count == 1)
                {
                    SDCardTreeViewItem item = SDCardLstExplorer.SelectedItem as SDCardTreeViewItem;
                    if (item != null)
                    {
                        EnableDisableButton(false);
                        string Folder = Context.Device.ResourceProvider.GetString("Filefolder");
                        if (item.Type != Folder)
                        {
                            _fileTransferOperation.DisplayFileName = false;
                        }
                        else
                        {
                            _fileTransferOperation.DisplayFileName = true;
                        }
                    }
                }
                else
                {
                    EnableDisableButton(false);
                    _fileTransferOperation.DisplayFileName = true;
                }
                string currentTextBoxContent = SDCardBreadCrumbBar.Text;
                // The PC destination is the PC explorer's current folder followed by a backslash.
                FileExistPath = WindowsExplor.DesBCBar.Text + "\\";
                currentTextBoxContent = _fileTransferOperation.GetUpdatedRootDirectoryPath(currentTextBoxContent, DriveName);
                _fileTransferOperation.ReadMultipleFile_FileTransferApp(currentTextBoxContent, FileExistPath, lsttreeViewItems, false, false);
            }
            else
            {
                ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("SelectFileToTransferFromSDCard"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Event handler to Start Copying SD Card Files 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnTransferSDCard_Click(object sender, RoutedEventArgs e)
        {
            // The FileTranferApp route hands off to SDCardFileTransfer. The rest of this handler
            // is the other download route, where one over-long name on any item aborts the whole
            // download.
            if (_fileTransferOperation.FileTranferApp)
            {
                SDCardFileTransfer();
                return;
            }
            string FileExistPath = string.Empty;
            if (Context.Device.DataSource.GetCommunicationStatus() == 1)
            {
                ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("FileTransferNotallowedCommunicationLost"));
                return;

            }
            if (SDCardLstExplorer.SelectedItems.Count > 0)
            {
                List<SDCardTreeViewItem> lsttreeViewItems=new List<SDCardTreeViewItem>();
                bool IsbreakLoop = false;
                foreach (SDCardTreeViewItem treeViewItem in SDCardLstExplorer.SelectedItems)
                {
                    FileExistPath = WindowsExplor.DesBCBar.Text + "\\" + treeViewItem.FileName;
                    if(System.IO.File.Exists(FileExistPath) && !IsbreakLoop)
                    {
                        IsbreakLoop = true;
                        if (ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("FileAlreadyExistWarning"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo) != MessageBoxResults.Yes)
                        {
                            return;
                        }
                    }
                    // Any name over 24 characters stops the download on this route for every
                    // device type. The switch only selects which description to append.
                    if (treeViewItem.FileName.Count() > 24)
                    {
                        string FileExceedsDescription = string.Empty;
                        switch (Context.Device.Identity.DeviceTypeCode)
                        {
                            case 78:
                                {
                                    FileExceedsDescription = Context.Device.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                                }
                                break;
                            case 76:
                            case 79:
                                {
                                    FileExceedsDescription = Context.Device.ResourceProvider.GetString("FileLengthExceedsDescription_4700");
                                }
                                break;
                            default:
                                {
                                    FileExceedsDescription = Context.Device.ResourceProvider.GetString("FileLengthExceedsDescription");
                                }
                                break;
                        }
                        string FileLengthExceeds = treeViewItem.FileName + " - " + Context.Device.ResourceProvider.GetString("FileLengthExceedsError") + "\n" + FileExceedsDescription;
                        _fileTransferOperation.LstSdCarStatus = FileLengthExceeds;
                        ProlinkMessageBox.Show(FileLengthExceeds);
                        return;
                    }
                    else
                        lsttreeViewItems.Add(treeViewItem);
                }
                if (lsttreeViewItems.Count <= 0)
                    return;
                // A single non-folder item uses ReadFile with its trimmed name, its cached size in
                // bytes and its full PC target path. A single folder, or several items, go to
                // ReadMultipleFile with the PC folder path.
                if (lsttreeViewItems.Count == 1)
                {
                    SDCardTreeViewItem item = SDCardLstExplorer.SelectedItem as SDCardTreeViewItem;
                    if (item != null)
                    {
                        EnableDisableButton(false);
                        string Folder = Context.Device.ResourceProvider.GetString("Filefolder");
                        string currentTextBoxContent;
                        if (item.Type != Folder)
                        {
                            currentTextBoxContent = SDCardBreadCrumbBar.Text;
                            FileExistPath = WindowsExplor.DesBCBar.Text + "\\" + item.FileName;
                            currentTextBoxContent = _fileTransferOperation.GetUpdatedRootDirectoryPath(currentTextBoxContent, DriveName);
                            // The device folder is passed with a trailing backslash here, while
                            // ReadMultipleFile receives it without one.
                            _fileTransferOperation.ReadFile(currentTextBoxContent+"\\", item.FileName.Trim(), item.FileSizeInBytes,FileExistPath);
                        }
                        else
                        {
                            currentTextBoxContent = SDCardBreadCrumbBar.Text;
                            FileExistPath = WindowsExplor.DesBCBar.Text + "\\";
                            currentTextBoxContent = _fileTransferOperation.GetUpdatedRootDirectoryPath(currentTextBoxContent, DriveName);
                            _fileTransferOperation.ReadMultipleFile(currentTextBoxContent, FileExistPath, lsttreeViewItems, false);
                        }
                    }
                }
                else
                {
                    string currentTextBoxContent = SDCardBreadCrumbBar.Text;
                    FileExistPath = WindowsExplor.DesBCBar.Text + "\\";
                    currentTextBoxContent = _fileTransferOperation.GetUpdatedRootDirectoryPath(currentTextBoxContent, DriveName);
                    _fileTransferOperation.ReadMultipleFile(currentTextBoxContent, FileExistPath, lsttreeViewItems, false);
                }
            }
            else
            {
                ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("SelectFileToTransferFromSDCard"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Method to enable/disable Buttons while File transfer is in progress
        /// </summary>
        /// <param name="enable"></param>
        private void EnableDisableButton(bool enable)
        {
            // BtnDelete is not changed here; its state is left to the selection handlers.
            BtnTransferSDCard.IsEnabled = enable;
            BtnTransferSystem.IsEnabled = enable;
        }

        /// <summary>
        /// Event handler to handle Selection changed event in SD card files
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SDCardLstExplorer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
          try
          {
            // Ignored while a transfer or delete runs, so buttons that were disabled for it stay
            // disabled.
            if (_fileTransferOperation.IsFileTransferOperationinProgress || IsbtndeleteoperationinProgress) return;
            if (SDCardLstExplorer.SelectedItems.Count > 0)
            {
                    // Download is enabled for any selection. The delete button and delete menu
                    // item depend on secure mode: while it is on, the button is disabled and the
                    // menu item collapsed.
                    BtnTransferSDCard.IsEnabled = true;
                    if ((!Context.Device.IsFeatureEnabled("IsSecureModeEnabled")))
                    {
                        BtnDelete.IsEnabled = true;
                        DeleteSDCardItem.Visibility = Visibility.Visible;
                    }
                    else if ((Context.Device.IsFeatureEnabled("IsSecureModeEnabled")))
                    {
                        BtnDelete.IsEnabled = false;
                        DeleteSDCardItem.Visibility = Visibility.Collapsed;
                    }                
            }
            else
            {
                BtnTransferSDCard.IsEnabled = false;
            }
          }
        catch (Exception ex)
          {
                log.Error("Exception captured in ProLinkFileTransferView: SDCardLstExplorer_SelectionChanged(): " + ex.Message);
          }
        }

        /// <summary>
        /// Event handler to handle delete button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Builds the list of items that may be deleted, asks once for confirmation with the
            // count, then runs Deletefiles on a separate STA thread. Items that hit a restriction
            // are skipped with a message and do not stop the rest.
            if (SDCardLstExplorer.SelectedItems.Count > 0)
            {
                List<SDCardTreeViewItem> lsttreeViewItems = new List<SDCardTreeViewItem>();
                foreach (SDCardTreeViewItem treeViewItem in SDCardLstExplorer.SelectedItems)
                {

                    /***
                     * On 1600 devices the config folder and the securitylog.txt, hartid.txt files
                     * inside it cannot be deleted; an authority restriction message is displayed instead
                    */
                    if (Context.Device.Identity.DeviceTypeCode == 78 || Context.Device.Identity.DeviceTypeCode == 72)
                    {
                        // For types 78 and 72 the protection rules look at the cached a:\\config
                        // listing, not at the folder on screen. They take effect only once
                        // a:\\config is in the cache.
                        string Updateddirectorypath = _fileTransferOperation.GetUpdatedRootDirectoryPath(SDCardBreadCrumbBar.Text, DriveName);

                        if (_fileTransferOperation.DicSDCardTreeView != null)
                        {
                            // FirstOrDefault on a dictionary yields a default KeyValuePair, with
                            // null Key and Value, when no key matches. The null checks below
                            // detect that case.
                            var list = _fileTransferOperation.DicSDCardTreeView.Where(i => i.Key.Equals("a:\\config", StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                            if (list.Key != null && list.Value != null)
                            {
                                if (!list.Equals(default(KeyValuePair<string, List<SDCardTreeViewItem>>)))
                                {
                                    // Matches securitylog.txt and hartid.txt case-insensitively.
                                    // The selected row is refused when List.Contains finds it
                                    // among these cache entries.
                                    var ListOfSecurityFiles = list.Value.Where(item => item.FileName.Equals("securitylog.txt", StringComparison.InvariantCultureIgnoreCase) || item.FileName.Equals("hartid.txt", StringComparison.InvariantCultureIgnoreCase)).ToList();
                                    if (ListOfSecurityFiles.Count != 0)
                                    {
                                        if ((ListOfSecurityFiles.Contains(treeViewItem)))
                                        {
                                            ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("AuthorityRestricted"),
                                           Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                                            continue;

                                        }

                                        // The config folder itself is refused by name,
                                        // case-insensitively. This check sits inside the previous
                                        // one, so it runs only when the cached config listing
                                        // contains one of the two protected files.
                                        if ((treeViewItem.Type.ToLower() == "file folder") && (treeViewItem.FileName.Equals("config",StringComparison.InvariantCultureIgnoreCase)))
                                        {
                                            ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("ConfigFolderAuthorityRestricted"),
                                            Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                                            continue;

                                        }


                                    }

                                }
                            }
                        }
              
                        // Also applies the general rules from IsFileOrFolderRestiricted with the
                        // breadcrumb folder, passing isUpload as false.
                        if (IsFileOrFolderRestiricted(Updateddirectorypath, treeViewItem.FileName, treeViewItem.Type, false))
                        {
                            continue;

                        }
                        

                    }
                    lsttreeViewItems.Add(treeViewItem);
                    
                }
                // If nothing is left after the restrictions, there is no prompt and no thread.
                if(lsttreeViewItems.Count <= 0)
                {
                    return;
                }

                // The localized delete message is formatted with the item count as argument 0.
                // Anything other than Yes cancels the whole delete.
                if (ProlinkMessageBox.Show(string.Format(Context.Device.ResourceProvider.GetString("DeviceFileDeleteMsg"), lsttreeViewItems.Count), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) != MessageBoxResults.Yes)
                {
                    return;
                }

                EnableDisableButton(false);
                // Set before the thread starts, so the selection handlers and context menus leave
                // the controls alone until Deletefiles clears it.
                IsbtndeleteoperationinProgress = true;
                Thread deletedeviceFile = new Thread(() => Deletefiles(lsttreeViewItems));
                // The apartment state must be set before Start, so it is set here on the new
                // thread object.
                deletedeviceFile.SetApartmentState(ApartmentState.STA);
                deletedeviceFile.Start();
            }
        }

        /// <summary>
        /// Method to Delete the multiple files / folder from SD card
        /// </summary>
        /// <param name="lsttreeViewItems">List of files to delete</param>
        private void Deletefiles(List<SDCardTreeViewItem> lsttreeViewItems)
        {
            // Runs on the worker thread started by BtnDelete_Click. Items are ordered by name
            // length, and the last one after sorting is remembered. Every UI or device step goes
            // through Application.Current.Dispatcher.Invoke, which blocks this thread until the
            // step has run, so deletes happen one at a time in sorted order.
            lsttreeViewItems = lsttreeViewItems.OrderBy(filename => filename.FileName.Length).ToList();
            SDCardTreeViewItem LasttreeViewItems = lsttreeViewItems.Last();
            foreach (SDCardTreeViewItem treeViewItems in lsttreeViewItems)
            {
                // Pauses 50 ms before each item, then shows a status line naming the file being
                // removed.
                Thread.Sleep(50);
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                              new Action(() =>
                                                              {
                                                                  _fileTransferOperation.ItemTransferStatusVisibility = Visibility.Visible;
                                                                  _fileTransferOperation.ItemTransferStatus = "Deleting file:" + treeViewItems.FileName;
                                                              }));

                // Communication status 1 ends the loop after a warning. Items already deleted stay
                // deleted, and the final refresh below still runs.
                if (Context.Device.DataSource.GetCommunicationStatus() == 1)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                             new Action(() =>
                                                             {
                                                                 ProlinkMessageBox.Show(string.Format(Context.Device.ResourceProvider.GetString("DeleteOperationComLostMsg"),  Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning));
                                                             }));

                    break;

                }
                if (treeViewItems != null)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        // Both paths are built from the breadcrumb at the moment this step runs.
                        // filename is the item's full path and textBoxContent is its folder, and
                        // both are converted to the drive-rooted form.
                        string filename = SDCardBreadCrumbBar.Text + "\\" + treeViewItems.FileName;
                        filename = _fileTransferOperation.GetUpdatedRootDirectoryPath(filename, DriveName);
                        string textBoxContent = _fileTransferOperation.GetUpdatedRootDirectoryPath(SDCardBreadCrumbBar.Text, DriveName);
                        string Folder = Context.Device.ResourceProvider.GetString("Filefolder");
                        if (treeViewItems.Type == Folder)
                        {
                            // Folders named boot or license, in any case, need a second
                            // confirmation. No skips only that folder, and the loop continues with
                            // the next item.
                            bool continuedeleting = true;
                            // ask confirmation if the Bootloader folder is going to be deleted when 'boot' and 'license' folders are at level 1.
                            if (treeViewItems.FileName.ToLower() == "boot" || treeViewItems.FileName.ToLower() == "license")
                            {
                                if (ProlinkMessageBox.Show(string.Format(Context.Device.ResourceProvider.GetString("DeviceFolderDeleteMsg"), treeViewItems.FileName), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) != MessageBoxResults.Yes)
                                {
                                    continuedeleting = false;
                                }
                            }
                            if (continuedeleting)
                            {
								// Only the last item in sorted order passes true as the third
								// argument to DeleteDirectory; every other folder passes false.
								if(LasttreeViewItems == treeViewItems)
									_fileTransferOperation.DeleteDirectory(filename, DriveName, true, false);
								else
									_fileTransferOperation.DeleteDirectory(filename, DriveName, false, false);
                            }
                        }
                        else
                        {
                            bool continuedeleting = true;

                            // A false result from ValidateDeleteFiles asks for a second
                            // confirmation using the folder-delete message. The nested Invoke
                            // already runs on the dispatcher thread and completes before
                            // continuedeleting is read, so a No here stops DeleteFile.
                            if (ValidateDeleteFiles(textBoxContent + "\\" +
                                  treeViewItems.FileName) == false)
                            {

                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                              new Action(() =>
                                                              {
                                                                  if (ProlinkMessageBox.Show(string.Format(Context.Device.ResourceProvider.GetString("DeviceFolderDeleteMsg"), treeViewItems.FileName), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) != MessageBoxResults.Yes)
                                                                  {
                                                                      continuedeleting = false;
                                                                  }
                                                              }));
                            }

                            if (continuedeleting)
                            {
                                _fileTransferOperation.DeleteFile(textBoxContent + "\\", treeViewItems.FileName);
                            }
                        }
                    }));
                }
            }
            // Final step on the UI thread: it clears the delete flag, re-enables the transfer
            // buttons and re-reads the breadcrumb folder.
            bool IsReadSucessful = false;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                              new Action(() =>
                                                              {
                                                                  IsbtndeleteoperationinProgress = false;
                                                                  EnableDisableButton(true);
                                                                  List<SDCardTreeViewItem> listSdCardTreeView = _fileTransferOperation.GetDirFileInfo(SDCardBreadCrumbBar.Text, DriveName, true, out IsReadSucessful, false);
                                                                  // The list is replaced and the status line collapsed
                                                                  // only when the read succeeded; otherwise the last
                                                                  // "Deleting file" text stays visible.
                                                                  if (listSdCardTreeView != null && IsReadSucessful)
                                                                  {
                                                                      _fileTransferOperation.ItemTransferStatusVisibility = Visibility.Collapsed;
                                                                      SDCardLstExplorer.ItemsSource = listSdCardTreeView;
                                                                  }
                                                              }));


        }

        /// <summary>
        /// Method to Validate the restricting of deleting the files within the specified folder
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private bool ValidateDeleteFiles(string filename)
        {
            // Lower-cases the path and tests it against boot and license segments prefixed with
            // 5700, 1600 and 4700. The three groups are joined with ||, so true is returned as
            // soon as any group finds neither of its two segments. False needs a boot or license
            // segment for every one of the three prefixes at once.
            if ((!filename.ToLower().Contains("5700\\boot") && !filename.ToLower().Contains("5700\\license")) || ((!filename.ToLower().Contains("1600\\boot") && !filename.ToLower().Contains("1600\\license")) || (!filename.ToLower().Contains("4700\\boot") && !filename.ToLower().Contains("4700\\license"))))
            {
                return true;          
            }
            return false;
        }

        /// <summary>
        /// Event handler to Handle checked event in Filter name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SDAHFilterName_Check(object sender, RoutedEventArgs e)
        {
            // Each Check and Uncheck handler sets one static flag and then rebuilds the whole
            // filtered view. The result therefore depends only on which boxes are ticked, not on
            // the order they were ticked in.
            IsAHChecked = true;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle Uncheck event in Filter name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SDAHFilterName_Uncheck(object sender, RoutedEventArgs e)
        {
            IsAHChecked = false;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle checked event in Filter name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SDIQFilterName_Check(object sender, RoutedEventArgs e)
        {
            IsIQChecked = true;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle Uncheck event in Filter name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SDIQFilterName_Uncheck(object sender, RoutedEventArgs e)
        {
            IsIQChecked = false;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle checked event in Filter name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SDRZFilterName_Check(object sender, RoutedEventArgs e)
        {
            // R to Z name filter; the character ranges are applied in FilterOperation.
            IsRZChecked = true;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle Uncheck event in Filter name
        /// </summary>

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SDRZFilterName_Uncheck(object sender, RoutedEventArgs e)
        {
            IsRZChecked = false;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle checked event in Filter name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SD09FilterName_Check(object sender, RoutedEventArgs e)
        {
            // Filter for names that begin with a digit.
            Is09Checked = true;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle Uncheck event in Filter name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SD09FilterName_Uncheck(object sender, RoutedEventArgs e)
        {
            Is09Checked = false;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle checked event in Filter Type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FFType_Check(object sender, RoutedEventArgs e)
        {
            // Type filter for rows whose Type is the literal "File folder".
            IsFFType = true;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle Uncheck event in Filter Type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FFType_Uncheck(object sender, RoutedEventArgs e)
        {
            IsFFType = false;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle checked event in Filter Type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextType_Check(object sender, RoutedEventArgs e)
        {
            // Type filter for rows whose Type is the literal "Text Document".
            IsTextType = true;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle Uncheck event in Filter Type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextType_Uncheck(object sender, RoutedEventArgs e)
        {
            IsTextType = false;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle checked event in Filter Type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OfficeType_Check(object sender, RoutedEventArgs e)
        {
            // Type filter for rows whose Type is the literal "Microsoft Excel Document".
            IsOfficeType = true;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle Uncheck event in Filter Type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OfficeType_Uncheck(object sender, RoutedEventArgs e)
        {
            IsOfficeType = false;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle checked event in Filter Size
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tiny_Check(object sender, RoutedEventArgs e)
        {
            // The Tiny box sets Is100KB: sizes from 1 to 102,400 bytes in FilterOperation.
            Is100KB = true;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle Uncheck event in Filter Size
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tiny_Uncheck(object sender, RoutedEventArgs e)
        {
            Is100KB = false;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle checked event in Filter Size
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Small_Check(object sender, RoutedEventArgs e)
        {
            // The Small box sets Is1000KB: sizes from 102,401 to 1,024,000 bytes.
            Is1000KB = true;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle Uncheck event in Filter Size
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Small_Uncheck(object sender, RoutedEventArgs e)
        {
            Is1000KB = false;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle checked event in Filter Size
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Unspecified_Check(object sender, RoutedEventArgs e)
        {
            // The Unspecified box selects rows whose size is 0.
            IsUnspecified = true;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle Uncheck event in Filter Size
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Unspecified_Uncheck(object sender, RoutedEventArgs e)
        {
            IsUnspecified = false;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle checked event in Filter date
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Date_check(object sender, RoutedEventArgs e)
        {
            // The date filter compares each row's date with selecteddate. Until that property is
            // set, it holds DateTime's default value.
            IsDatecheck = true;
            FilterOperation();
        }

        /// <summary>
        /// Event handler to Handle Uncheck event in Filter date
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Date_Uncheck(object sender, RoutedEventArgs e)
        {
            IsDatecheck = false;
            FilterOperation();
        }

        /// <summary>
        /// Day to match when the date filter is on. It is compared for equality with the date part
        /// of each row's DateTimeModified, so it only matches when its own time of day is zero.
        /// </summary>
        public DateTime selecteddate { get; set; }

        /// <summary>
        /// Method to Filter SDCard files
        /// </summary>
        public void FilterOperation()
        {           
           try
           {
               // Filters work in four stages over the cached listing of the current folder: name
               // initial, type, size, then date. Each stage reads the output of the latest earlier
               // stage that produced any rows, or the full listing if none did. A folder missing
               // from the cache throws at this indexer, and the catch leaves the shown list
               // unchanged.
               string Updateddirectorypath = _fileTransferOperation.GetUpdatedRootDirectoryPath(SDCardBreadCrumbBar.Text, DriveName);
               List<SDCardTreeViewItem> listSDCardTreeView = _fileTransferOperation.DicSDCardTreeView[Updateddirectorypath];
               List<SDCardTreeViewItem> listSDFilter1 = new List<SDCardTreeViewItem>() { };
               List<SDCardTreeViewItem> listSDFilter2 = new List<SDCardTreeViewItem>() { };
               List<SDCardTreeViewItem> listSDFilter3 = new List<SDCardTreeViewItem>() { };
               List<SDCardTreeViewItem> listSDFilter4 = new List<SDCardTreeViewItem>() { };
               uint value = 0;



               // Ticked name ranges are added together into listSDFilter1; the ranges don't
               // overlap, so no row is added twice. The first character's code is tested: "Boot"
               // starts with 66, which lies in 65–72 (A–H), and lower case uses 97–104. An empty
               // name throws here and is logged by the catch.
               if (IsAHChecked)
               {

                   for (int i = 0; i < listSDCardTreeView.Count; i++)
                   {
                       int AssciResult = (int)listSDCardTreeView[i].FileName[0];
                       if ((AssciResult >= 65 && AssciResult <= 72) || (AssciResult >= 97 && AssciResult <= 104))
                       {
                           listSDFilter1.Add(listSDCardTreeView[i]);
                       }
                   }

               }
               if (IsIQChecked)
               {
                   for (int i = 0; i < listSDCardTreeView.Count; i++)
                   {
                       int AssciResult = (int)listSDCardTreeView[i].FileName[0];
                       if ((AssciResult >= 73 && AssciResult <= 81) || (AssciResult >= 105 && AssciResult <= 113))
                       {
                           listSDFilter1.Add(listSDCardTreeView[i]);
                       }
                   }
               }
               // R to Z covers codes 82–90 and 114–122.
               if (IsRZChecked)
               {
                   for (int i = 0; i < listSDCardTreeView.Count; i++)
                   {
                       int AssciResult = (int)listSDCardTreeView[i].FileName[0];
                       if ((AssciResult >= 82 && AssciResult <= 90) || (AssciResult >= 114 && AssciResult <= 122))
                       {
                           listSDFilter1.Add(listSDCardTreeView[i]);
                       }
                   }
               }
               // Digits 0 to 9 cover codes 48–57. A name that starts with any other character
               // passes none of the name filters.
               if (Is09Checked)
               {
                   for (int i = 0; i < listSDCardTreeView.Count; i++)
                   {
                       int AssciResult = (int)listSDCardTreeView[i].FileName[0];
                       if (AssciResult >= 48 && AssciResult <= 57)
                       {
                           listSDFilter1.Add(listSDCardTreeView[i]);

                       }
                   }
               }
               // Type filters read listSDFilter1 when it has rows and the full listing otherwise.
               // An empty stage counts as unticked: if A–H is ticked but nothing starts with A–H,
               // the folder filter scans every row. Several ticked types add to listSDFilter2
               // together.
               if (IsFFType)
               {
                   if (listSDFilter1.Count == 0)
                   {
                       for (int i = 0; i < listSDCardTreeView.Count; i++)
                       {
                           if (listSDCardTreeView[i].Type == "File folder")
                           {
                               listSDFilter2.Add(listSDCardTreeView[i]);
                           }
                       }
                   }
                   if (listSDFilter1.Count != 0)
                   {
                       for (int i = 0; i < listSDFilter1.Count; i++)
                       {
                           if (listSDFilter1[i].Type == "File folder")
                           {
                               listSDFilter2.Add(listSDFilter1[i]);
                           }
                       }
                   }

               }
               if (IsTextType)
               {
                   if (listSDFilter1.Count == 0)
                   {
                       for (int i = 0; i < listSDCardTreeView.Count; i++)
                       {
                           if (listSDCardTreeView[i].Type == "Text Document")
                           {
                               listSDFilter2.Add(listSDCardTreeView[i]);
                           }
                       }
                   }
                   if (listSDFilter1.Count != 0)
                   {
                       for (int i = 0; i < listSDFilter1.Count; i++)
                       {
                           if (listSDFilter1[i].Type == "Text Document")
                           {
                               listSDFilter2.Add(listSDFilter1[i]);
                           }
                       }
                   }
               }
               if (IsOfficeType)
               {
                   if (listSDFilter1.Count == 0)
                   {
                       for (int i = 0; i < listSDCardTreeView.Count; i++)
                       {
                           if (listSDCardTreeView[i].Type == "Microsoft Excel Document")
                           {
                               listSDFilter2.Add(listSDCardTreeView[i]);
                           }
                       }
                   }
                   if (listSDFilter1.Count != 0)
                   {
                       for (int i = 0; i < listSDFilter1.Count; i++)
                       {
                           if (listSDFilter1[i].Type == "Microsoft Excel Document")
                           {
                               listSDFilter2.Add(listSDFilter1[i]);
                           }
                       }
                   }
               }
               // Size filters read listSDFilter2 if it has rows, else listSDFilter1, else the full
               // listing. Tiny means 1 to 102,400 bytes (100 × 1024): a 102,400-byte file is tiny
               // and a 102,401-byte file is not. Size 0 is left to Unspecified.
               if (Is100KB)
               {
                   if ((listSDFilter1.Count == 0) && (listSDFilter2.Count == 0))
                   {
                       for (int i = 0; i < listSDCardTreeView.Count; i++)
                       {
                           value = listSDCardTreeView[i].FileSizeInBytes;                          
                           if ((value > 0) && (value <= 102400))
                           {
                               listSDFilter3.Add(listSDCardTreeView[i]);
                           }
                       }
                   }
                   if (listSDFilter1.Count != 0 && listSDFilter2.Count == 0)
                   {
                       for (int i = 0; i < listSDFilter1.Count; i++)
                       {

                           value = listSDFilter1[i].FileSizeInBytes;
                           if ((value > 0) && (value <= 102400))
                           {
                               listSDFilter3.Add(listSDFilter1[i]);
                           }
                       }
                   }
                   if (listSDFilter1.Count == 0 && listSDFilter2.Count != 0)
                   {
                       for (int i = 0; i < listSDFilter2.Count; i++)
                       {

                           value = listSDFilter2[i].FileSizeInBytes;
                           if ((value > 0) && (value <= 102400))
                           {
                               listSDFilter3.Add(listSDFilter2[i]);
                           }
                       }
                   }
                   if (listSDFilter1.Count != 0 && listSDFilter2.Count != 0)
                   {
                       for (int i = 0; i < listSDFilter2.Count; i++)
                       {

                           value = listSDFilter2[i].FileSizeInBytes;
                           if ((value > 0) && (value <= 102400))
                           {
                               listSDFilter3.Add(listSDFilter2[i]);
                           }
                       }
                   }
               }
               // Small covers 102,401 to 1,024,000 bytes (1000 × 1024). A 2,000,000-byte file
               // matches no size filter at all.
               if (Is1000KB)
               {
                   if ((listSDFilter1.Count == 0) && (listSDFilter2.Count == 0))
                   {
                       for (int i = 0; i < listSDCardTreeView.Count; i++)
                       {                           
                           value = listSDCardTreeView[i].FileSizeInBytes;
                           if (value >= 102401 && value <= 1024000)
                           {
                               listSDFilter3.Add(listSDCardTreeView[i]);
                           }
                       }

                   }
                   if (listSDFilter1.Count != 0 && listSDFilter2.Count == 0)
                   {
                       for (int i = 0; i < listSDFilter1.Count; i++)
                       {
                           value = listSDFilter1[i].FileSizeInBytes;
                           if (value >= 102401 && value <= 1024000)
                           {
                               listSDFilter3.Add(listSDFilter1[i]);
                           }
                       }
                   }
                   if (listSDFilter1.Count == 0 && listSDFilter2.Count != 0)
                   {
                       for (int i = 0; i < listSDFilter2.Count; i++)
                       {

                           value = listSDFilter2[i].FileSizeInBytes;
                           if (value >= 102401 && value <= 1024000)
                           {
                               listSDFilter3.Add(listSDFilter2[i]);
                           }
                       }

                   }
                   if (listSDFilter1.Count != 0 && listSDFilter2.Count != 0)
                   {
                       for (int i = 0; i < listSDFilter2.Count; i++)
                       {
                           value = listSDFilter2[i].FileSizeInBytes;
                           if (value >= 102401 && value <= 1024000)
                           {
                               listSDFilter3.Add(listSDFilter2[i]);
                           }
                       }

                   }
               }
               // Unspecified keeps rows whose FileSizeInBytes is 0, from the same source list as
               // the other size filters.
               if (IsUnspecified)
               {
                   if (listSDFilter1.Count == 0 && listSDFilter2.Count == 0)
                   {
                       for (int i = 0; i < listSDCardTreeView.Count; i++)
                       {                           
                           value = listSDCardTreeView[i].FileSizeInBytes;
                           if (value == 0)
                           {
                               listSDFilter3.Add(listSDCardTreeView[i]);
                           }
                       }
                   }
                   if (listSDFilter1.Count != 0 && listSDFilter2.Count == 0)
                   {
                       for (int i = 0; i < listSDFilter1.Count; i++)
                       {                           
                           value = listSDFilter1[i].FileSizeInBytes;
                           if (value == 0)
                           {
                               listSDFilter3.Add(listSDFilter1[i]);
                           }

                       }
                   }
                   if (listSDFilter1.Count == 0 && listSDFilter2.Count != 0)
                   {
                       for (int i = 0; i < listSDFilter2.Count; i++)
                       {

                           value = listSDFilter2[i].FileSizeInBytes;
                           if (value == 0)
                           {
                               listSDFilter3.Add(listSDFilter2[i]);
                           }
                       }
                   }
                   if (listSDFilter1.Count != 0 && listSDFilter2.Count != 0)
                   {
                       for (int i = 0; i < listSDFilter2.Count; i++)
                       {
                           value = listSDFilter2[i].FileSizeInBytes;
                           if (value == 0)
                           {
                               listSDFilter3.Add(listSDFilter2[i]);
                           }
                       }
                   }
               }
               // The date stage reads the latest non-empty list among listSDFilter3, listSDFilter2
               // and listSDFilter1, or the full listing. The eight blocks below cover every empty
               // or non-empty combination of the three. DateTimeModified is cast to DateTime, so a
               // null value throws and is logged.
               if (IsDatecheck)
               {
                   DateTime dt;
                   dt = new DateTime();

                   if ((listSDFilter1.Count == 0) && listSDFilter2.Count == 0 && listSDFilter3.Count == 0)
                   {
                       for (int i = 0; i < listSDCardTreeView.Count; i++)
                       {
                           dt = (DateTime)listSDCardTreeView[i].DateTimeModified;
                           Dateselected = dt.Date;
                           if (selecteddate == Dateselected)
                           {
                               listSDFilter4.Add(listSDCardTreeView[i]);
                           }

                       }

                   }
                   if ((listSDFilter1.Count == 0) && listSDFilter2.Count == 0 && listSDFilter3.Count != 0)
                   {
                       for (int i = 0; i < listSDFilter3.Count; i++)
                       {
                           dt = (DateTime)listSDFilter3[i].DateTimeModified;
                           Dateselected = dt.Date;
                           if (selecteddate == Dateselected)
                           {
                               listSDFilter4.Add(listSDFilter3[i]);
                           }

                       }

                   }

                   if ((listSDFilter1.Count == 0) && listSDFilter2.Count != 0 && listSDFilter3.Count == 0)
                   {
                       for (int i = 0; i < listSDFilter2.Count; i++)
                       {
                           dt = (DateTime)listSDFilter2[i].DateTimeModified;
                           Dateselected = dt.Date;
                           if (selecteddate == Dateselected)
                           {
                               listSDFilter4.Add(listSDFilter2[i]);
                           }
                       }
                   }
                   if ((listSDFilter1.Count == 0) && listSDFilter2.Count != 0 && listSDFilter3.Count != 0)
                   {
                       for (int i = 0; i < listSDFilter3.Count; i++)
                       {
                           dt = (DateTime)listSDFilter3[i].DateTimeModified;
                           Dateselected = dt.Date;
                           if (selecteddate == Dateselected)
                           {
                               listSDFilter4.Add(listSDFilter3[i]);
                           }
                       }

                   }
                   if ((listSDFilter1.Count != 0) && listSDFilter2.Count == 0 && listSDFilter3.Count == 0)
                   {
                       for (int i = 0; i < listSDFilter1.Count; i++)
                       {
                           dt = (DateTime)listSDFilter1[i].DateTimeModified;
                           Dateselected = dt.Date;
                           if (selecteddate == Dateselected)
                           {
                               listSDFilter4.Add(listSDFilter1[i]);
                           }

                       }
                   }
                   if ((listSDFilter1.Count != 0) && listSDFilter2.Count == 0 && listSDFilter3.Count != 0)
                   {
                       for (int i = 0; i < listSDFilter3.Count; i++)
                       {
                           dt = (DateTime)listSDFilter3[i].DateTimeModified;
                           Dateselected = dt.Date;
                           if (selecteddate == Dateselected)
                           {
                               listSDFilter4.Add(listSDFilter3[i]);
                           }

                       }
                   }
                   if ((listSDFilter1.Count != 0) && listSDFilter2.Count != 0 && listSDFilter3.Count == 0)
                   {
                       for (int i = 0; i < listSDFilter2.Count; i++)
                       {
                           dt = (DateTime)listSDFilter2[i].DateTimeModified;
                           Dateselected = dt.Date;
                           if (selecteddate == Dateselected)
                           {
                               listSDFilter4.Add(listSDFilter2[i]);
                           }
                       }
                   }
                   if ((listSDFilter1.Count != 0) && listSDFilter2.Count != 0 && listSDFilter3.Count != 0)
                   {
                       for (int i = 0; i < listSDFilter3.Count; i++)
                       {
                           dt = (DateTime)listSDFilter3[i].DateTimeModified;
                           Dateselected = dt.Date;
                           if (selecteddate == Dateselected)
                           {
                               listSDFilter4.Add(listSDFilter3[i]);
                           }
                       }
                   }




               }
               // The view shows the output of the highest stage whose filters are ticked, even
               // when that output is empty. Ticking Text with no text files shows an empty list
               // rather than falling back to the previous stage. Later assignments override
               // earlier ones: date over size, size over type, type over name.
               if (listSDCardTreeView != null)
               {
                   SDCardLstExplorer.ItemsSource = listSDFilter1;
                   if (IsFFType || IsOfficeType || IsTextType)
                   {
                       SDCardLstExplorer.ItemsSource = listSDFilter2;
                   }
                   if (Is100KB || Is1000KB || IsUnspecified)
                   {
                       SDCardLstExplorer.ItemsSource = listSDFilter3;
                   }
                   if (IsDatecheck)
                   {
                       SDCardLstExplorer.ItemsSource = listSDFilter4;
                   }
               }
               // With every flag off, the full cached listing is shown again.
               if (!IsAHChecked && !IsIQChecked && !IsRZChecked && !Is09Checked && !IsFFType && !IsOfficeType && !IsTextType && !Is100KB && !Is1000KB && !IsUnspecified && !IsDatecheck)
               {
                   if (listSDCardTreeView != null)
                       SDCardLstExplorer.ItemsSource = listSDCardTreeView;
               }

           }
            catch(Exception ex)
           {
               log.Error("Exception captured in ProLinkFileTransferView: FilterOperation(): " + ex.Message);
           }

        }

        /// <summary>
        /// Event handler to handle cancel button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Same cancel path that the close logic uses, including the Yes/No prompt while a
            // transfer is running.
            CancelOperation();
        }

        #endregion

        #region Context Menu handlers

        private void folderView1_OnFileOpen(object sender, BreadcrumbBar.FileOpenEventArgs e)
        {

        }

        /// <summary>
        /// Event handler to handle Delete option click event in system files context menu to delete a file or a directory
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DeletePCItem_Click(object sender, RoutedEventArgs e)
        {
            // Deletes on the PC side only. A single item gets a prompt that names it; several
            // items get one prompt with the count and are then deleted without further questions.
            // Folders are removed recursively with Directory.Delete(path, true).
            if (WindowsExplor.lstFiles.SelectedItems.Count <= 0)
            {
                return;
            }

            if (WindowsExplor.lstFiles.SelectedItems.Count == 1)
            {
                FSItemVM currentFile = WindowsExplor.lstFiles.SelectedItem as FSItemVM;
                if (!string.IsNullOrEmpty(currentFile.FullPath))
                {
                    if (currentFile.FileInfoType == "File folder")
                    {
                        if (ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("DirectoryDeleteWarningMessage") + "\n" + currentFile.DisplayName, Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes)
                        {
                            try
                            {
                                Directory.Delete(currentFile.FullPath, true);
                            }
                            catch (Exception ex)
                            {
                                // A failure shows the path and the exception message. With several
                                // items, the loop goes on to the rest.
                                ProlinkMessageBox.Show(currentFile.FullPath + ": " + ex.Message.ToString());
                            }
                        }

                    }
                    else
                    {
                        if (ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("FileDeleteWarningMessage") + "\n" + currentFile.DisplayName, Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes)
                        {
                            try
                            {
                                File.Delete(currentFile.FullPath);
                            }
                            catch (Exception ex)
                            {
                                ProlinkMessageBox.Show(currentFile.FullPath + ": " + ex.Message.ToString());
                            }
                        }
                    }
                }
            }
            else
            {
                if (ProlinkMessageBox.Show(string.Format(Context.Device.ResourceProvider.GetString("DirectoryMultipleDeleteWarningMessage"), WindowsExplor.lstFiles.SelectedItems.Count), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes)
                {
                    foreach (FSItemVM currentFile in WindowsExplor.lstFiles.SelectedItems)
                    {
                        if (!string.IsNullOrEmpty(currentFile.FullPath))
                        {
                            if (currentFile.FileInfoType == "File folder")
                            {

                                try
                                {

                                    Directory.Delete(currentFile.FullPath, true);
                                }
                                catch (Exception ex)
                                {
                                    ProlinkMessageBox.Show(currentFile.FullPath + ": " + ex.Message.ToString());
                                }

                            }
                            else
                            {
                                try
                                {
                                    File.Delete(currentFile.FullPath);
                                }
                                catch (Exception ex)
                                {
                                    ProlinkMessageBox.Show(currentFile.FullPath + ": " + ex.Message.ToString());
                                }
                            }
                        }
                    }
                }
            }
            // The PC explorer is refreshed whether or not anything was deleted, including after a
            // No.
            WindowsExplor.RefreshView();
        }
        #endregion

        #region Public Method and Property

        ///<summary>
        /// Intialize the Widget
        /// </summary> 
        public override void Initialize()
        {
            // Order matters: the device subscriptions are paused before the operation object is
            // built and the root listing is loaded, and restarted at the end. The history is
            // seeded with DriveName at index 0, so Back, Refresh and Create Folder always have a
            // current entry.
            base.Initialize();
            WindowsExplor.ResourseProvider = Context.Device.ResourceProvider;
            this.WidgetClosed += ProLinkFileTransferView_WidgetClosed;
            WindowsExplor.Loaded += WindowsExplor_Loaded;
            Context.Device.PauseAllSubscription();
            _fileTransferOperation = new FileTransferOperation(Context.Device, this);
            // Devices with the IS5700RS485Rev1_0 feature get neither the upload button nor the
            // upload menu item. WindowsExplor_Loaded keeps the menu item hidden for them as well.
            if (Context.Device.IsFeatureEnabled("IS5700RS485Rev1_0"))
            {
                BtnTransferSystem.Visibility = Visibility.Collapsed;
                WindowsExplor.UploadPCItem.Visibility = Visibility.Collapsed;
            }
            // The operation object becomes the DataContext for the bindings in the XAML.
            this.DataContext = _fileTransferOperation;
            DriveName = "a:";
            DrivePath = !string.IsNullOrWhiteSpace(Context.Device.Identity.DeviceFamily) ? Context.Device.Identity.DeviceFamily : "5700";
            BtnSdCardBack.IsEnabled = false;
            BtnSDCardForward.IsEnabled = false;
            // LoadCompleteDirFileInfo runs for the root before the cache lookup. If the cache has
            // no root entry, the list is left unset instead of failing.
            _fileTransferOperation.LoadCompleteDirFileInfo(DriveName);
            List<SDCardTreeViewItem> sdCardTreeView = _fileTransferOperation.DicSDCardTreeView.ContainsKey(DriveName) ? _fileTransferOperation.DicSDCardTreeView[DriveName] : null;
            if (sdCardTreeView != null)
            {
                SDCardLstExplorer.ItemsSource = sdCardTreeView;
            }
            NavigationNotifierIndex++;
            NavigationNotifier.Add(DriveName);
            // The breadcrumb shows DrivePath rather than "a:", which is "5700" when the device
            // family is blank.
            SDCardBreadCrumbBar.Text = DrivePath;
            ApplyLabels();
            // Subscribed after the initial listing is in place and just before the subscriptions
            // restart.
            _fileTransferOperation.PropertyChanged += _fileTransferOperation_PropertyChanged;
            Context.Device.StartAllSubscription();
        }

       ///<summary>
        /// Apply Labels to the text matching the selected Language
        /// </summary> 
        private void ApplyLabels()
        {
            // Each label is looked up by key from the device's ResourceProvider, so the texts
            // follow the selected language.
            BtnTransferSystem.Content = Context.Device.ResourceProvider.GetString("TransferfileToDevice");
            BtnTransferSDCard.Content = Context.Device.ResourceProvider.GetString("TransferfileToPC");
            BtnCancel.Content = Context.Device.ResourceProvider.GetString("Cancel");
            GrpFiletransferLog.Header = Context.Device.ResourceProvider.GetString("FileTransferLog");           
            // Chained assignments give this pane and WindowsExplor the same localized column
            // headers and shared menu texts.
            SDDateModified.Header = WindowsExplor.DstDateModified.Header = Context.Device.ResourceProvider.GetString("FileInfoDatemodified");
            SDType.Header = WindowsExplor.DstType.Header = Context.Device.ResourceProvider.GetString("FileInfoType");
            SDSize.Header = WindowsExplor.DstSize.Header = Context.Device.ResourceProvider.GetString("Size");
            DownloadSDCardItem.Header = Context.Device.ResourceProvider.GetString("FileInfoDownload");
            WindowsExplor.UploadPCItem.Header = Context.Device.ResourceProvider.GetString("FileInfoUpload");
            DeleteSDCardItem.Header = WindowsExplor.DeletePCItem.Header = Context.Device.ResourceProvider.GetString("FileInfoDelete");
            RefreshSDCardItems.Header = WindowsExplor.RefreshPCItem.Header = Context.Device.ResourceProvider.GetString("FileInfoRefresh");
            CreateFolderInSDCardItems.Header = Context.Device.ResourceProvider.GetString("ContextMenuCreateFolder");
        }

       ///<summary>
        /// Occurs when property on underlying FileTransferOperation has changed
        /// </summary>
        /// <param name="sender">FileTransferOperation instance</param>
        /// <param name="e">event data</param>
        void _fileTransferOperation_PropertyChanged(object sender, PropertyChangedEventArgs e)         
        {
            // A collapsing progress bar is taken as the end of a transfer. The buttons are
            // re-enabled on the UI thread, then the side that received data is refreshed: the
            // device list after a write, the PC view after a read.
            if ((e.PropertyName == "ProgressBarVisibility") && (_fileTransferOperation.ProgressBarVisibility == Visibility.Collapsed))
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                              new Action(() =>
                                                              {
                                                                  EnableDisableButton(true);

                                                              }));
                if (!_fileTransferOperation.IsReadOperation)
                {
                    // Refresh moves itself onto the UI thread when this event arrives from another
                    // thread.
                    Refresh();
                   
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                              new Action(() =>
                                                              {
                                                                  WindowsExplor.RefreshView();

                                                              }));
                        
                }
            }
        }

        /// <summary>
        /// Event hander for Widget closed event to restart all subscription and unsbscribe for events
        /// </summary>
        /// <param name="source"></param>
        /// <param name="ev"></param>
        private void ProLinkFileTransferView_WidgetClosed(object source, EventArgs ev)
        {
            // Restarts the device subscriptions and removes the four handlers the constructor
            // attached, together with the PropertyChanged handler from Initialize.
            Context.Device.StartAllSubscription();
            WindowsExplor.lstFiles.SelectionChanged -= lstFiles_SelectionChanged;
            WindowsExplor.UploadPCItem.Click -= BtnTransferSystem_Click;
            WindowsExplor.DeletePCItem.Click -= DeletePCItem_Click;
            WindowsExplor.PCListContextMenu.Opened -= PCListContextMenu_Opened;
            _fileTransferOperation.PropertyChanged -= _fileTransferOperation_PropertyChanged;
        }

        /// <summary>
        /// Validates whether the widget can be closed
        /// </summary>
        /// <param name="status"></param>
        /// <returns>returns false while a file transfer is in progress</returns>
        public override bool IsItSafeToClose(ref string status)
        {
            // A running transfer blocks the close and fills status with the device display name
            // and the localized progress text; otherwise the base class decides.
            if (_fileTransferOperation.IsFileTransferOperationinProgress)
            {
                status = GetDeviceDisplyNameAsLikeTabControl() + " , " + Context.ResourceProvider.GetString("FileTransferProgressMsg");
                return false;
            }
            else
            {
                return base.IsItSafeToClose(ref status);
            }

        }

        /// <summary>
        /// Method to make sure that your device name is in DeviceSelect control style
        /// </summary>
        /// <returns></returns>
        protected string GetDeviceDisplyNameAsLikeTabControl()
        {
            // Builds "Tag[IPADDRESS:PORT] - Name" when the identity has both keys, and
            // "Tag[Address] - Name" otherwise, where Name is the localized DeviceName.
            string deviceDisplayName;
            deviceDisplayName = Context.Device.Identity.DeviceTag;
            if (Context.Device.Identity.ContainsKey("IPADDRESS") && Context.Device.Identity.ContainsKey("PORT"))
            {
                deviceDisplayName += "[" + Context.Device.Identity["IPADDRESS"].ToString() + ":" + Context.Device.Identity["PORT"].ToString() + "] - " + Context.ResourceProvider.GetString(Context.Device.DeviceName);
            }
            else
            {
                deviceDisplayName += "[" + Context.Device.Identity.Address.ToString() + "] - " + Context.ResourceProvider.GetString(Context.Device.DeviceName);
            }
            return deviceDisplayName;
        }

        public override bool PrepareToClose()
        {
            
            // Closing from the main window skips the prompt: the transfer is cancelled through the
            // operation object, and the close is allowed.
            if (IsCalledFromMainWindowClose)
            {
                _fileTransferOperation.CancelFileTransfer();
                return true;
            }
            // When a tab is closed during a transfer, the user is asked first; declining keeps the
            // widget open.
            if(_fileTransferOperation.IsFileTransferOperationinProgress)
            {
                // Before closing tab in this case cancel File transfer operation
                if (!CancelOperation())
                {
                    return false;
                }
            }
            return base.PrepareToClose();
        }

        public override void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Method to cancel SDCard/ System File transfer operation
        /// </summary>
        /// <returns></returns>
        private bool CancelOperation()
        {
            // Only a running transfer brings up the Yes/No prompt, and No returns false. In every
            // other case, including when no transfer is running, the cancel steps below run and
            // the method returns true.
            if (_fileTransferOperation.IsFileTransferOperationinProgress && ProlinkMessageBox.Show(string.Format(Context.Device.ResourceProvider.GetString("FileTransProgressMsg")), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo) != MessageBoxResults.Yes)
            {
                return false;
            }
            else
            {
                StatusCode result = (StatusCode)0u;
                // Only the non-FileTranferApp route writes the two cancel values, and result takes
                // the status of the second write. On the FileTranferApp route nothing is written,
                // and result keeps its initial value 0 for the IsGood test.
                if (!_fileTransferOperation.FileTranferApp)
                {
                    Context.Device.Write("CancelFileTransferOperation", true);
                    result = Context.Device.Write("CancelMultipleFileTransferOperation", true);
                }
                if (StatusCode.IsGood(result))
                {
                    // A running process whose ID equals FileTransferProcessID is killed and waited
                    // for. An error while doing so is only logged.
                    if(System.Diagnostics.Process.GetProcesses().Any(x => x.Id == _fileTransferOperation.FileTransferProcessID))
                    {
                        Process fileTransferAppProcess = Process.GetProcessById(_fileTransferOperation.FileTransferProcessID);
                        fileTransferAppProcess.Refresh();
                        try
                        {
                            if ((fileTransferAppProcess != null) || (!fileTransferAppProcess.HasExited))
                            {
                                fileTransferAppProcess.Kill();
                                fileTransferAppProcess.WaitForExit();
                            }
                        }
                        catch (Exception)
                        {
                            log.Error("Process not found....");
                        }
                    }
                    

                    // Local state is reset before the device is contacted again, so anything
                    // reading IsFileTransferOperationinProgress sees the transfer as finished.
                    _fileTransferOperation.IsOperationCancelled = true;
                    _fileTransferOperation.CancelFileTransfer();
                    _fileTransferOperation.ProgressBarVisibility = Visibility.Collapsed;
                    _fileTransferOperation.ItemTransferStatusVisibility = Visibility.Collapsed;
                    _fileTransferOperation.IsFileTransferOperationinProgress = false;
                    // After a 500 ms pause, BlindUnitCommand 0x8002 is written until the device
                    // returns Good, with 500 ms between tries. The write is still attempted on the
                    // try where retry has reached 10, so there are at most 11 writes, and the loop
                    // then moves on whatever the result.
                    Thread.Sleep(500);
                    int retry = 0;
                    while (true)
                    {
                        if (Context.Device.Write("BlindUnitCommand", 0x8002) == StatusCode.Good || retry >= 10)
                        {
                            retry = 0;
                            int FileExceptionRegisterVal = 0x0;
                            // FileExceptionRegister is then polled, with retry reset to 0. Values
                            // 21 and 24 wait 200 ms and don't count as a retry. A value of 0 ends
                            // the polling, and any other value adds one retry until five have been
                            // counted.
                            while (true)
                            {
                                FileExceptionRegisterVal = Context.Device.ReadValue<int>("FileExceptionRegister");
                                if (FileExceptionRegisterVal == 21 || FileExceptionRegisterVal == 24)
                                {
                                    Thread.Sleep(200);
                                }
                                else if (FileExceptionRegisterVal == 0  || retry >= 5)
                                {
                                    break;
                                }
                                else
                                {
                                    retry++;
                                }
                            }
                            break;
                        }
                        retry++;
                        Thread.Sleep(500);
                    }
                }
            }
            return true;
        }
        #endregion Public Method and Property

        private void SDCardBreadcrumbBar_DropDownOpened(object sender, EventArgs e)
        {
        }

        private void SDCardBreadcrumbBar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking a breadcrumb entry opens Path\\FileName from the cache, and the history push
            // matches the double-click handler. A folder that isn't cached sets ItemsSource to
            // null and shows an empty list; nothing is read from the device.
            SDCardTreeViewItem treeViewItem = SDCardBreadCrumbBar.SelectedItem as SDCardTreeViewItem;
            if (treeViewItem != null)
            {
                string currDir = treeViewItem.Path + "\\" + treeViewItem.FileName;
                if(ResetBackNavigationCount) ResetBackNavigationCount = false;
                List<SDCardTreeViewItem> sdCardList = null;
                if (_fileTransferOperation.DicSDCardTreeView.ContainsKey(currDir))
                {
                    sdCardList = _fileTransferOperation.DicSDCardTreeView[currDir];
                }
                NavigationNotifierIndex++;
                NavigationNotifier.Add(currDir);
                ForwardNavigationCount = 0;
                SDCardLstExplorer.ItemsSource = sdCardList;
                BtnSDCardForward.IsEnabled = false;
                BtnSdCardBack.IsEnabled = true;
            }
        }

        /// <summary>
        /// Event handler to handle right click context menu opened event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SDCardListContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starts hidden and becomes visible only in the branches that open it.
                SDCardListContextMenu.Visibility = Visibility.Hidden;
                if (SDCardLstExplorer.SelectedItem == null)
                {
                    // With no row selected, a menu is offered only to type 78 on connections other
                    // than the literal connection string, and to types 76 and 79. It then contains
                    // Refresh and, unless secure mode is on, Create Folder.
                    if ((Context.Device.Identity.DeviceTypeCode == 78 && Context.Device.Identity.ConnectionType != "galravio.modbus.serial.tcp") || (Context.Device.Identity.DeviceTypeCode == 76 || Context.Device.Identity.DeviceTypeCode == 79))
                    {
                        SDCardListContextMenu.Visibility = Visibility.Visible;
                        SDCardListContextMenu.IsOpen = true;
                        DownloadSDCardItem.Visibility = Visibility.Hidden;
                        DeleteSDCardItem.Visibility = Visibility.Hidden;
                        RefreshSDCardItems.Visibility = Visibility.Visible;
                        CreateFolderInSDCardItems.Visibility = (((Context.Device.Identity.DeviceTypeCode == 76) || (Context.Device.Identity.DeviceTypeCode == 78) || (Context.Device.Identity.DeviceTypeCode == 79)) && (Context.Device.IsFeatureEnabled("IsSecureModeEnabled")))? Visibility.Collapsed : Visibility.Visible;
                    }
                    else
                    {
                        SDCardListContextMenu.IsOpen = false;
                    }
                }
                else
                {
                    // With a row selected, secure mode allows only Download and Refresh, even
                    // during a transfer. Outside secure mode the menu opens only when no transfer
                    // or delete is running.
                    if (Context.Device.IsFeatureEnabled("IsSecureModeEnabled"))
                    {
                        SDCardListContextMenu.Visibility = Visibility.Visible;
                        SDCardListContextMenu.IsOpen = true;
                        DownloadSDCardItem.Visibility = Visibility.Visible;                        
                        DeleteSDCardItem.Visibility = Visibility.Hidden;
                        RefreshSDCardItems.Visibility = Visibility.Visible;
                        CreateFolderInSDCardItems.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        if (!_fileTransferOperation.IsFileTransferOperationinProgress && !IsbtndeleteoperationinProgress)
                        {
                            SDCardListContextMenu.Visibility = Visibility.Visible;
                            SDCardListContextMenu.IsOpen = true;
                            DownloadSDCardItem.Visibility = Visibility.Visible;
                            DeleteSDCardItem.Visibility = Visibility.Visible;
                            RefreshSDCardItems.Visibility = Visibility.Visible;
                            CreateFolderInSDCardItems.Visibility = Visibility.Hidden;
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                log.Error("exception captured in ProLinkFileTransferView:: SDCardListContextMenu_Opened: " + ex.Message);
            }
        }

        private void SDCardLstExplorer_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
        }

        private void SDCardBreadCrumbBar_DropDownClosed(object sender, EventArgs e)
        {
            // Once the drop-down closes, the breadcrumb text is set to the chosen folder in
            // DrivePath form. The list itself was already switched by the selection-changed
            // handler.
            SDCardTreeViewItem treeViewItem = SDCardBreadCrumbBar.SelectedItem as SDCardTreeViewItem;
            if (treeViewItem != null)
            {
                string currDir = treeViewItem.Path + "\\" + treeViewItem.FileName;
                SDCardBreadCrumbBar.Text = currDir.Replace(DriveName, DrivePath);
            }
        }
        private void SDAH_SourceUpdated(object sender, DataTransferEventArgs e)
        {
           
        }

        private void WindowsExplor_Loaded(object sender, RoutedEventArgs e)
        {
            // The upload item in the PC list is hidden in secure mode and for the
            // IS5700RS485Rev1_0 feature, and shown otherwise.
            if(Context.Device.IsFeatureEnabled("IsSecureModeEnabled") || Context.Device.IsFeatureEnabled("IS5700RS485Rev1_0"))
            {
                WindowsExplor.UploadPCItem.Visibility = Visibility.Collapsed;
            }
            else
            {
                WindowsExplor.UploadPCItem.Visibility = Visibility.Visible; 
            }               
        }

        /// <summary>
        /// Event Handler to handle Refresh option click event in SDCard context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshSDCardItems_Click(object sender, RoutedEventArgs e)
        {
            // Clearing ItemsSource first makes the control rebind even when the same list instance
            // is assigned afterwards, because setting a property to its current value raises no
            // change.
            SDCardLstExplorer.ItemsSource = null;
            string currentFolder = NavigationNotifier[NavigationNotifierIndex];           
            List<SDCardTreeViewItem> sdCardTreeView = _fileTransferOperation.DicSDCardTreeView[currentFolder];
            Refresh();
            SDCardLstExplorer.ItemsSource = sdCardTreeView;
        }
        protected override void Dispose(bool isDisposable)
        {
            
            base.Dispose(isDisposable);
        }

        private void SDCardBreadCrumbBar_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The typed path has the device family replaced with "a:" to form a cache key.
                // Only cached folders can be opened by typing; anything else shows the
                // ProperFilePath message and leaves the history unchanged.
                string currFilePath = SDCardBreadCrumbBar.Text.Replace(Context.Device.Identity.DeviceFamily, "a:");
                if(ResetBackNavigationCount) ResetBackNavigationCount = false;
                List<SDCardTreeViewItem> sdCardList = new List<SDCardTreeViewItem>();
                if (_fileTransferOperation.DicSDCardTreeView.ContainsKey(currFilePath))
                {
                    sdCardList = _fileTransferOperation.DicSDCardTreeView[currFilePath];
                }
                else
                {
                    if ((Context.Device.Identity.DeviceTypeCode == 76) || (Context.Device.Identity.DeviceTypeCode == 79))
                    {
                        if (_fileTransferOperation.DicSDCardTreeView.ContainsKey(currFilePath))
                        {
                            sdCardList = _fileTransferOperation.Read4700DirectoryContents(currFilePath, sdCardList);
                        }
                    }
                    if (!_fileTransferOperation.DicSDCardTreeView.ContainsKey(currFilePath))
                    {
                        ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("ProperFilePath"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }
                // The push follows the same history rule as the other navigation handlers, and the
                // typed text stays in the breadcrumb as it was entered.
                NavigationNotifierIndex++;
                NavigationNotifier.Add(currFilePath);
                ForwardNavigationCount = 0;
                SDCardLstExplorer.ItemsSource = sdCardList;

                BtnSDCardForward.IsEnabled = false;
                BtnSdCardBack.IsEnabled = true;
            }
        }

        /// <summary>
        /// Event Handler to handle Create Folder option click event in SDCard context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreateFolderInSDCardItems_Click(object sender, RoutedEventArgs e)
        {
            // Works on the current history entry. A folder that isn't cached shows the
            // DirPathLengthwarning message with a device label of "1600E" for type 78 and "4700"
            // for any other type.
            string currentFolder = NavigationNotifier[NavigationNotifierIndex];
            if (_fileTransferOperation.DicSDCardTreeView.ContainsKey(currentFolder))
            {
                List<SDCardTreeViewItem> sdCardTreeView = _fileTransferOperation.DicSDCardTreeView[currentFolder];
                string DirPath = SDCardBreadCrumbBar.Text.Replace(DrivePath, DriveName);
                // On type 78, creating folders under the log paths is refused.
                // IsCreateFolderAllowed returns true when the path is restricted, and true stops
                // here.
                if ((Context.Device.Identity.DeviceTypeCode == 78) && (IsCreateFolderAllowed(DirPath)))
                {
                    return;
                }
                // ShowDialog blocks until the popup closes. Afterwards the static _TextBoxValue,
                // if it is not empty, is used as the new folder's name.
                ProLinkCreateFolderPopupWindow win = new ProLinkCreateFolderPopupWindow(Context.Device, sdCardTreeView, DirPath,_fileTransferOperation);
                win.ShowDialog();

                if (!string.IsNullOrEmpty(_TextBoxValue))
                {
                    bool isFolderCreated = _fileTransferOperation.CreatedFolderInDevice(_TextBoxValue,false);
                    if(isFolderCreated)
                    {
                        // The refreshed listing is queued with BeginInvoke instead of running
                        // inline. It replaces the list only when the read succeeded and returned
                        // at least one row.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            bool IsReadSucessful;
                            List<SDCardTreeViewItem> listSdCardTreeView = _fileTransferOperation.GetDirFileInfo(SDCardBreadCrumbBar.Text, DriveName, true, out IsReadSucessful,false);

                            if ((listSdCardTreeView != null && listSdCardTreeView.Count > 0) && IsReadSucessful)
                            {
                                SDCardLstExplorer.ItemsSource = listSdCardTreeView;
                            }
                        }));
                    }
                    win.Close();
                }
            }
            else
            {
                string deviceType = Context.Device.Identity.DeviceTypeCode == 78 ? "1600E" : "4700";
                ProlinkMessageBox.Show(string.Format(Context.Device.ResourceProvider.GetString("DirPathLengthwarning"), deviceType), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
            }
        }
        /// <summary>
        /// Method to validate if the folder creation is allowed for the specified dir path
        /// </summary>
        /// <param name="dirPath"></param>
        /// <returns></returns>
        public bool IsCreateFolderAllowed(string dirPath)
        {
            // Returns true, after showing AuthorityRestricted, when the lower-cased path starts
            // with one of the six log-folder roots, such as a:\\smvlog\\x. False means the folder
            // may be created.
            dirPath = dirPath.ToLower();

            if (dirPath.StartsWith("a:\\hog") || dirPath.StartsWith("a:\\smvlog") || dirPath.StartsWith("a:\\assertlog") || dirPath.StartsWith("a:\\auditlog") || dirPath.StartsWith("a:\\totlog") || dirPath.StartsWith("a:\\alertlog"))
            {
                ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("AuthorityRestricted"),
                    Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                return true;
            }
            return false;
        }

        private void SDCardLstExplorer_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // From the first time the pointer leaves the device list, mouseClick handles
            // left-button presses anywhere on this control.
            PreviewMouseLeftButtonDown += mouseClick;
        }
        private void mouseClick(object sender, MouseEventArgs e)
        {
            // A press over the device list clears the selections in both lists and closes the PC
            // menu; a press over the PC explorer clears only the device list selection. This runs
            // in the preview (tunnelling) phase, so the clearing happens before the list itself
            // handles the click.
            if(SDCardLstExplorer.IsMouseOver)
            {
                SDCardLstExplorer.SelectedIndex = -1;
                WindowsExplor.PCListContextMenu.Visibility = Visibility.Hidden;
                WindowsExplor.PCListContextMenu.IsOpen = false;
                WindowsExplor.lstFiles.SelectedIndex = -1;
            }
            if(WindowsExplor.IsMouseOver)
            {
                SDCardLstExplorer.SelectedIndex = -1;
            }                   
        }

    }
}
