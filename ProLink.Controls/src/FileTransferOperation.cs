/*
 * Lists, reads, writes and deletes files on a transmitter's SD card through the device's item
 * reads and writes, and publishes status and progress through property-change notifications and an
 * optional view. Devices that are not JFile devices are driven through BlindUnitCommand writes
 * plus exception registers, while JFile devices exchange command dictionaries through
 * JFileRequestHandler and poll JFileCoilResponse and JFile_StatusRequest. Bulk transfers run
 * either in-process or in an external process that gets its job through FileTransferSettings and
 * reports over named pipes to a monitor thread. Listings are cached per path in DicSDCardTreeView,
 * and multi-file reads need that cache to expand folders.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.DA.Modbus;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ProLink.Controls
{
    /// <summary>
    /// This class have been written to Read/Write the files from Device.
    /// </summary>
    public class FileTransferOperation : INotifyPropertyChanged
    {
        #region Private variable declarations
        private readonly NLog.Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Cache keyed by extension (the text after the first dot, with a leading dot, or ".txt"
        /// when the name has no dot) holding the icon and type text. CreateSDCardTreeViewItem fills
        /// it the first time it meets an extension, so the shell icon lookup runs once per
        /// extension for the life of this instance.
        /// </summary>
        private readonly Dictionary<string, FileTypeWithImage> _DicFileDescriptionAndImage = new Dictionary<string, FileTypeWithImage>();
        /// <summary>
        /// Device-side directory of the current transfer. The read and write entry points set it,
        /// ReadMultipleFile_FileTransferApp rewrites it per nested file, and Read4700Files builds
        /// its JFile request paths from it, so it must hold the entry's directory before that
        /// method runs.
        /// </summary>
        public string _DirName = string.Empty;
        /// <summary>
        /// Name returned by the previous header read in ReadDireContentsInfo; reading the same name
        /// again is counted as the device not having moved to the next entry. Only
        /// ReadDireContentsInfo writes it, so its value carries over from one listing to the next.
        /// </summary>
        private string LastRetriveFileName = string.Empty;
        private string Write_FileSize = string.Empty;
        public StringBuilder stringbuilder = new StringBuilder();
        /// <summary>
        /// Shared output of the progress-item reads made by the monitor loops and by the cancel
        /// path of Read4700Files; each of those reads replaces the whole collection.
        /// </summary>
        public ItemValueResultCollection resultcollection = new ItemValueResultCollection();
        /// <summary>
        /// Local folder of the current transfer. WriteMultipleFile_FileTransferApp uses its length
        /// to cut the software-update root off each file's directory when mapping web files onto
        /// the device.
        /// </summary>
        private string Systempath = string.Empty;
        /// <summary>
        /// Snapshot of the root listing taken by Read4700DirectoryContents while a transfer is
        /// running on a fast link; later root requests during that transfer get a copy of it
        /// instead of a new walk of the device.
        /// </summary>
        public List<SDCardTreeViewItem> UpdatedDirectoryContentList = new List<SDCardTreeViewItem>();
        /// <summary>
        /// Listing cache keyed by device directory path. ReadRootDirectoryInfo and
        /// ReadCompleteDirectoryInfo store the path without a trailing backslash (for example "a:"
        /// or "a:\web"), and collectionmultiplefiles, DeleteDirectory and
        /// IsFileOrFolderDownloadAllowed look child paths up by that same form, so keys written in
        /// another form are not found.
        /// </summary>
        public Dictionary<string, List<SDCardTreeViewItem>> DicSDCardTreeView = new Dictionary<string, List<SDCardTreeViewItem>>();
        #endregion Private variable declarations

        #region Properties

        /// <summary>
        /// Optional view given to the second constructor; when present it receives every status
        /// line through AddStatus and a refresh after an in-process JFile write.
        /// </summary>
        private readonly ProLinkFileTransferView TransferView;
        /// <summary>
        /// Whether to display file name in status messages or not
        /// </summary>
        public bool DisplayFileName;
        /// <summary>
        /// This property holds status of Historical Read Operation
        /// </summary>
        private bool _HistoricalFileFailed;
        private bool _IsOperationCancelled;
        private bool _IsFileTransferOperationinProgress;
        private bool _IsFileTransferOperationcompleted;
        private bool _IsFileTransferOperationStarted;
        /// <summary>
        /// Control to track the read or Write transfer is running in FileTransferApp.exe
        /// </summary>
        public bool FileTranferApp;
        /// <summary>
        /// Size of the single file handled by ReadFile or WriteFile. ReadBytes uses it as the
        /// denominator of the percentage and for the remaining-time estimate, so it has to be set
        /// before that monitor starts.
        /// </summary>
        private uint FileSizeInBytes;
        /// <summary>
        /// Process id of the file transfer process
        /// </summary>
        public int FileTransferProcessID;
        public bool ProcessExists;
        /// <summary>
        /// Last value stored by GetException. CreatedFolderInDevice and DeleteFile test it straight
        /// after calling GetException, so nothing that calls GetException may run between that call
        /// and the test.
        /// </summary>
        private FileException fileException;
        private bool _DateTimeModifiedVisibility;
        private int _ProgressBarValue;
        private bool _IsPleaseWaitVisibile;
        /// <summary>
        /// Six items read together on every step of ReadDireContentsInfo; GetFilePropertiesHeader
        /// builds them once in the constructor.
        /// </summary>
        private ProLink.Core.ItemCollection _filePropertiesHeaders;
        /// <summary>
        /// Total size of the files of the current transfer.
        /// </summary>
        private uint TotalFileSize;

        /// <summary>
        /// Polynomial used for the file transfer CRC.
        /// </summary>
        private const uint CRC32_POLY = 0x04C11DB7;

        /// <summary>
        /// Polled by the JFile read and write loops on every step and by
        /// ReadMultipleBytes_FileTransferApp on every pass; setting it true stops the current loop
        /// at its next check. Read4700Files, WriteFileTo4700Device and
        /// ReadMultipleBytes_FileTransferApp clear it when they start, so a cancel only counts once
        /// the transfer is running.
        /// </summary>
        public bool IsOperationCancelled
        {
            get { return _IsOperationCancelled; }
            set { _IsOperationCancelled = value; }
        }

        /// <summary>
        /// File transfer stream to read and write files.
        /// </summary>
        public FileStream fileStreamRead4700;

        /// <summary>
        /// Local source stream of the file being sent by WriteFileTo4700Device; it is replaced for
        /// each file of the batch and disposed by that method's using block.
        /// </summary>
        public FileStream fileStreamWrite4700;

        /// <summary>
        /// Invoked when the cancel button has been pressed and canceled the file transfer process.
        /// </summary>
        public OnCancellationComplete Cancel4700FileTransfer;

        public IProLinkControl Progressbarcontrol
        {
            get;
            set;
        }

        public IProLinkStatusControl StatusMessageControl
        {
            get;
            set;
        }

        public TextBlock StatusMessageControlBlock
        {
            get;
            set;
        }

        /// <summary>
        /// Background monitor thread. ReadFile and the multi-file read and write entry points store
        /// their monitor here; WriteFile stores its monitor in WriteThread instead, and the JFile
        /// routes start threads they do not keep.
        /// </summary>
        public Thread ReadThread;

        public Thread WriteThread;
        /// <summary>
        /// Both pipes are created by StartFileTranfserApp with the settings section in their names.
        /// The receiver collects comma-separated progress lines from the external process for
        /// ReadMultipleBytes_FileTransferApp; the sender carries the "quit" message from
        /// CancelFileTransfer.
        /// </summary>
        public NamedPipeServer NamedPipeServer_Receiver;
        public NamedPipeServer NamedPipeServer_Sender;

        /// <summary>
        /// Clearing the flag also resets fileTransferStatus to None, so code that checks the status
        /// afterwards does not see the earlier failure.
        /// </summary>
        public bool HistoricalFileFailed
        {
            get { return _HistoricalFileFailed; }
            set
            {
                _HistoricalFileFailed = value;
                if(!value)
                    fileTransferStatus = FileTransferStatus.None;
                OnPropertyChanged("HistoricalFileFailed");
            }
        }
        /// <summary>
        /// Status of the running transfer: the in-process JFile loops set InProgress, Completed or
        /// Cancelled themselves, while the monitor loops copy it from the FileTransferStatus item
        /// each pass.
        /// </summary>
        public FileTransferStatus fileTransferStatus;

        private string _AllFilesItemTransferStatus = string.Empty;
        /// <summary>
        /// All-files progress line. The external-process monitor fills it with the
        /// NewUIStatusUpdate format, which carries no remaining time, while the JFile loops copy
        /// the per-item line into it.
        /// </summary>
        public string AllFilesItemTransferStatus
        {
            get { return _AllFilesItemTransferStatus; }
            set
            {
                _AllFilesItemTransferStatus = value;
                OnPropertyChanged("AllFilesItemTransferStatus");
            }
        }

        private Visibility _ProgressBarVisibility = Visibility.Collapsed;
        public Visibility ProgressBarVisibility
        {
            get { return _ProgressBarVisibility; }
            set
            {
                _ProgressBarVisibility = value;
                OnPropertyChanged("ProgressBarVisibility");
            }
        }

        /// <summary>
        /// Mirrors the value into the device's FileTransferOperationStatus and then starts or
        /// pauses all subscriptions, so background polling stops while a transfer owns the link and
        /// resumes when it is set false. Device must be non-null whenever this is set, because the
        /// subscription calls are made on it unconditionally.
        /// </summary>
        public bool IsFileTransferOperationinProgress
        {
            get { return _IsFileTransferOperationinProgress; }
            set
            {
                _IsFileTransferOperationinProgress = value;

                if (Device != null)
                {
                    Device.IsFileTransferOperation.FileTransferOperationStatus = _IsFileTransferOperationinProgress;
                }

                if (!_IsFileTransferOperationinProgress)
                {
                    Device.StartAllSubscription();
                }
                else
                {
                    Device.PauseAllSubscription();
                }

                OnPropertyChanged("IsFileTransferOperationinProgress");
            }
        }
        public bool IsFileTransferOperationcompleted
        {
            get { return _IsFileTransferOperationcompleted; }
            set
            {
                _IsFileTransferOperationcompleted = value;
                OnPropertyChanged("IsFileTransferOperationcompleted");
            }
        }

        public bool IsFileTransferOperationStarted
        {
            get { return _IsFileTransferOperationStarted; }
            set
            {
                _IsFileTransferOperationStarted = value;
                OnPropertyChanged("IsFileTransferOperationStarted");
            }
        }

        private Visibility _ItemTransferStatusVisibility = Visibility.Collapsed;
        public Visibility ItemTransferStatusVisibility
        {
            get { return _ItemTransferStatusVisibility; }
            set
            {
                _ItemTransferStatusVisibility = value;
                OnPropertyChanged("ItemTransferStatusVisibility");
            }
        }


        /// <summary>
        /// Computed on every get: false only for the two MVD direct-connect device types, which
        /// also get their own date handling in CreateSDCardTreeViewItem.
        /// </summary>
        public bool DateTimeModifiedVisibility
        {
            get
            {
                _DateTimeModifiedVisibility = Device.Identity.DeviceTypeCode != TransmitterType.MVD_DIRECT_CONNECT &&
                    Device.Identity.DeviceTypeCode != TransmitterType.MVD_DC_ATEX;
                return _DateTimeModifiedVisibility;
            }
        }

        /// <summary>
        /// Percentage set by the transfer loops; the JFile loops and the external-process monitor
        /// also compare it with the last value they used, to decide when to refresh the
        /// remaining-time estimate.
        /// </summary>
        public int ProgressBarValue
        {
            get { return _ProgressBarValue; }
            set
            {
                _ProgressBarValue = value;
                OnPropertyChanged("ProgressBarValue");
            }
        }


        private string _CurrentFileTransferName = string.Empty;
        public string CurrentFileTransferName
        {
            get { return _CurrentFileTransferName; }
            set
            {
                _CurrentFileTransferName = value;
                OnPropertyChanged("CurrentFileTransferName");
            }
        }

        private string _ItemTransferStatus = string.Empty;
        public string ItemTransferStatus
        {
            get { return _ItemTransferStatus; }
            set
            {
                _ItemTransferStatus = value;
                OnPropertyChanged("ItemTransferStatus");
            }
        }

        private string _LstSdCarStatus = string.Empty;
        /// <summary>
        /// Setting this appends the line to ListtSdCardStatus and hands the whole list to the view,
        /// so the property works as an append-only status log while reading it returns only the
        /// latest line. No change notification is raised; the view is updated only through
        /// AddStatus.
        /// </summary>
        public string LstSdCarStatus
        {
            get { return _LstSdCarStatus; }
            set
            {
                _LstSdCarStatus = value;
                List<string> lstStatus = new List<string>();
                lstStatus = this.ListtSdCardStatus;
                try 
                {
                    lstStatus.Add(_LstSdCarStatus);
                }
                catch (Exception ex)
                {
                    log.Error("Exception captured in FileTransferOperation: LstSdCarStatus: "+ex.Message);
                }
                
                this.ListtSdCardStatus = lstStatus;
                if (TransferView != null)
                {
                    TransferView.AddStatus(ListtSdCardStatus);
                }
            }
        }

        private List<string> _ListtSdCardStatus = new List<string>();
        /// <summary>
        /// Every line ever set through LstSdCarStatus, in order; nothing in this class removes
        /// lines from it.
        /// </summary>
        public List<string> ListtSdCardStatus
        {
            get { return _ListtSdCardStatus; }
            set
            {
                _ListtSdCardStatus = value;
            }
        }

        private ObservableCollection<TreeViewItem> _SDcardTreeViewitemCollection = new ObservableCollection<TreeViewItem>();
        /// <summary>
        /// Directory nodes gathered by AddDeviceDirStructureToDeviceAddressComboBox; files are left
        /// out. CreateOrDeleteDirectory4700Device replaces it with an empty collection after a
        /// delete, and no notification is raised for that.
        /// </summary>
        public ObservableCollection<TreeViewItem> SDcardTreeViewitemCollection
        {
            get { return _SDcardTreeViewitemCollection; }
            set
            {
                _SDcardTreeViewitemCollection = value;
            }
        }

        /// <summary>
        /// Connection every operation reads from and writes to; the constructors and most setters
        /// use it without a null check, so it must be set from construction on.
        /// </summary>
        public ClientNDDADevice Device { get; set; }

        private TreeView _TreeViewCollection = new TreeView();
        public TreeView TreeViewCollection
        {
            get { return _TreeViewCollection; }
            set
            {
                _TreeViewCollection = value;
                OnPropertyChanged("TreeViewCollection");
            }
        }
        public bool IsPleaseWaitVisibile
        {
            get { return _IsPleaseWaitVisibile; }
            set
            {
                _IsPleaseWaitVisibile = value;
                OnPropertyChanged("IsPleaseWaitVisibile");
            }
        }

        private string _CurrentSelectedCheckbox = string.Empty;
        /// <summary>
        /// Name of the entry selected in the view. While it starts with "Historian",
        /// SearchDirectoryContent does not descend into subfolders during a transfer;
        /// Read4700DirectoryContents clears such a value after taking a root snapshot.
        /// </summary>
        public string CurrentSelectedCheckbox
        {
            get { return _CurrentSelectedCheckbox; }
            set
            {
                _CurrentSelectedCheckbox = value;
                OnPropertyChanged("CurrentSelectedCheckbox");
            }
        }
        /// <summary>
        /// Five progress items (name, speed, bytes done, status, total) that the monitor loops and
        /// the cancel path of Read4700Files read together; GetFileTransferHeaders builds them once.
        /// </summary>
        private ProLink.Core.ItemCollection _fileTransferHeaders;
        
        /// <summary>
        /// Used to check for the operation is read operation or not
        /// </summary>
        public bool IsReadOperation = true;

        /// <summary>
        /// List of web folder items which allowed in TCP/TLS connection.
        /// </summary>
        readonly List<string> WebFolderTransferItems = new List<string> { "galravio-ecc-cert.cer", "galravio-ecc-key.cer", 
            "galravio-ecc-cert2.cer", "galravio-ecc-key2.cer" };

        /// <summary>
        /// List of Boot folder items which allowed in TCP/TLS connection.
        /// </summary>
        readonly List<string> BootFolderTransferItems = new List<string> { "zenbeliogsd.zip", "zenbelioeds.zip", "supportcontact.pdf" };

        /// <summary>
        /// Result of the last recursive DeleteDirectory call on a subfolder; a false value makes
        /// the parent delete return false at once.
        /// </summary>
        private bool DeleteMainDir = true;
        #endregion Properties

        /// <summary>
        /// Chooses the run mode and builds both item lists before any operation, so
        /// ReadDireContentsInfo and the monitor loops find their lists ready. Device must be
        /// non-null, because SetFileTransferRunMode reads its identity.
        /// </summary>
        public FileTransferOperation(ClientNDDADevice clientDevice)
        {
            this.Device = clientDevice;
            SetFileTransferRunMode();
            GetFilePropertiesHeader();
            GetFileTransferHeaders();
        }

        /// <summary>
        /// Same setup as the one-argument constructor, plus the view that receives status lines and
        /// refreshes.
        /// </summary>
        public FileTransferOperation(ClientNDDADevice clientDevice, ProLinkFileTransferView FileTransferView) 
            : this(clientDevice)
        {
            TransferView = FileTransferView;
        }

        /// <summary>
        /// Builds the six items read per directory entry. ReadDireContentsInfo,
        /// CreateSDCardTreeViewItem and GetFileModifiedDate look results up by these exact names,
        /// so renaming one breaks those lookups.
        /// </summary>
        private void GetFilePropertiesHeader()
        {
            // Built once per instance; later calls leave the existing list alone.
            if (_filePropertiesHeaders == null)
            {
                _filePropertiesHeaders = new ProLink.Core.ItemCollection();
                foreach (var headername in new string[] { "DirreadException", "FileAttribute", "FileCreatedTime", "FileCreatedDate", "FileSize", "FileName" })
                {
                    _filePropertiesHeaders.Add(new Item(headername));
                }
            }
        }

        /// <summary>
        /// This function is used to set the app / legacy mode to device read / write operartion
        /// </summary>
        public void SetFileTransferRunMode()
        {
            // Only RFT9742 devices at software revision 120 or lower get false, e.g. revision 120
            // gives false and 121 gives true. CancelFileTransfer does nothing while the flag is
            // false.
            if (Device.Identity.DeviceTypeCode == TransmitterType.RFT9742 && Device.Identity.SoftwareRevision <= 120)
            {
                FileTranferApp = false;
            }
            else
            {
                FileTranferApp = true;
            }
        }

        /// <summary>
        /// This function will load the complete SDcard directory info to device address dropdown.
        /// </summary>
        /// <param name="Dirpath">Device device name.</param>
        public void LoadCompleteDirFileInfo(string Dirpath)
        {
            // The task is created with LongRunning but started with RunSynchronously, so the
            // directory read runs on the calling thread and this method returns only after it
            // ends; the wrapper supplies the Status checked below.
            Task LoadCompleteDirFileInfo = new Task(() => ReadRootDirectoryInfo(Dirpath), CancellationToken.None, TaskCreationOptions.LongRunning);
            LoadCompleteDirFileInfo.RunSynchronously();
            // RanToCompletion is also reached when ReadRootDirectoryInfo returns null or an empty
            // list, so this branch means the read did not throw, not that entries were found.
            if (LoadCompleteDirFileInfo.Status == TaskStatus.RanToCompletion)
            {
                this.LstSdCarStatus = Device.ResourceProvider.GetString("SDCardReadContentComplted");
            }
            else
            {
                // A Faulted status here means ReadRootDirectoryInfo threw; the exception stays
                // inside the task and only the status name is logged.
                this.log.Error("Error in Reading Device's Root Directory. Reading Task Status: " + LoadCompleteDirFileInfo.Status.ToString());
            }
        }

        /// <summary>
        /// This function will get the list files and folder from root directory.
        /// </summary>
        /// <param name="DirPath"> Directory path. ex : a:\ </param>
        /// <returns> list of files and folder from the root directory. </returns>
        private List<SDCardTreeViewItem> ReadRootDirectoryInfo(string DirPath)
        {
            // Result list; for JFile devices it is filled by Read4700DirectoryContents and
            // returned at once, so none of the BlindUnitCommand steps below run for them.
            List<SDCardTreeViewItem> DirectoryContentsList = new List<SDCardTreeViewItem>();

            if(Device.IsJFileDevice)
            {
                DirectoryContentsList = Read4700DirectoryContents(DirPath, DirectoryContentsList);
                // For JFile devices this adds only the root's directories;
                // AddDeviceDirStructureToDeviceAddressComboBox descends further only for other
                // devices.
                AddDeviceDirStructureToDeviceAddressComboBox(DirPath, DirectoryContentsList);
                return DirectoryContentsList;
            }
            ItemValueCollection ivcparm = new ItemValueCollection();
            // One write item whose value is a dictionary, so the device layer receives the
            // directory pattern and BlindUnitCommand in a single write.
            var ivIntValue = new ItemValue("WriteFileBytesHeader");

            #region Implementation for Receive All Commands            

            ItemResult WriteResult;
            DiagnosticInfo info;

            var stream = new Dictionary<string, object>();
            // The request pattern is the directory followed by \*.*, e.g. "a:" becomes "a:\*.*",
            // which is 7 characters.
            stream["DirName"] = DirPath + "\\*.*";

            //Fix if PL request Path will exceed the 24 Character limit in AW1600 device
            bool Ispath24Limit = ValidateFilePath(DirPath + "\\*.*");
            // Requests longer than 24 characters are refused before anything is sent, e.g.
            // "a:\folder1\folder2\*.*" (22) passes. The method then returns null rather than an
            // empty list, so callers must check for null.
            if (!Ispath24Limit)
            {
                this.LstSdCarStatus = Device.ResourceProvider.GetString("FaildToReadDirLengthLimitException") + " " + DirPath + "\\*.*";
                return null;
            }
            // Value 1 opens the listing whose entries ReadDireContentsInfo then reads one per
            // header read.
            stream["BlindUnitCommand"] = 1;
            ivIntValue.Value = stream;

            // When the combined open fails, the failure is reported, the directory name is written
            // on its own, 32770 is written and DirreadException is polled, and then the combined
            // open is sent once more. The listing read below runs whatever that second write
            // returns.
            if (!StatusCode.IsGood(Device.Write(new OperationContext(), ivIntValue, out WriteResult, out info)))
            {
                this.LstSdCarStatus = Device.ResourceProvider.GetString("FaildToReadSdCardDirectory");                                
                Device.Write("DirName", DirPath + "\\*.*");
                // 32770 is the value this class writes after each BlindUnitCommand sequence
                // (listing, delete, folder creation); here it comes before the second open.
                if (StatusCode.IsGood(Device.Write("BlindUnitCommand", 32770)))
                {
                    //loop untill to reads valid messages
                    int value = Device.ReadValue<int>("DirreadException");
                    // Polls at most five more times, 500 ms apart, while the register shows
                    // neither ERR_NoError nor ERR_OperationInProgress; the last value read, good
                    // or bad, goes into the status line. Example: three error readings then
                    // ERR_NoError cost three sleeps, 1.5 s.
                    int attempts = 0;
                    if (value != (int)FileException.ERR_NoError && value != (int)FileException.ERR_OperationInProgress) {
                    do {
                        Thread.Sleep(500);
                        value = Device.ReadValue<int>("DirreadException");
                        attempts++;
                    } while (value != (int)FileException.ERR_NoError && value
                       != (int)FileException.ERR_OperationInProgress && attempts < 5);
                   }

                    this.LstSdCarStatus = Device.ResourceProvider.GetString("SDCardDirectoryException") + ((FileException)value).ToString();
                }                
                Device.Write(new OperationContext(), ivIntValue, out WriteResult, out info);
            }

            #endregion

            // After a successful listing, 32770 is written and DirreadException is read both
            // directly and through GetException; the status line uses the direct reading, taken
            // before GetException waited.
            if (ReadDireContentsInfo(out DirectoryContentsList))
            {
                if (StatusCode.IsGood(Device.Write("BlindUnitCommand", 32770)))
                {
                    int value = Device.ReadValue<int>("DirreadException");
                    GetException("DirreadException");
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("SDCardDirectoryException") + ((FileException)value).ToString();

                }
                // Cached under DirPath exactly as passed, without a trailing backslash;
                // collectionmultiplefiles builds child keys as this key plus a backslash plus the
                // folder name, so the forms must match.
                DicSDCardTreeView[DirPath] = DirectoryContentsList;

                // For devices that are not JFile devices this walks every directory entry
                // recursively, adding nested listings to DicSDCardTreeView before the final close
                // below.
                AddDeviceDirStructureToDeviceAddressComboBox(DirPath, DirectoryContentsList);
                // The listing is closed again after the recursive reads, which opened and closed
                // listings of their own on the same device.
                Device.Write("BlindUnitCommand", 32770);
                GetException("DirreadException");
            }
            // When ReadDireContentsInfo fails, this still returns the entries it gathered before
            // failing, but nothing is cached and no close sequence runs.
            return DirectoryContentsList;           
        }

        /// <summary>
        /// This function will get the content of the directory for 47C device.
        /// </summary>
        /// <param name="DirPath"> Directory path. ex : a:\ </param>
        /// <param name="DirectoryContentsList"> Empty directory content list. e.g Empty directory contents list.</param>
        /// <returns> list of files and folder from the given directory path.</returns>
        public List<SDCardTreeViewItem> Read4700DirectoryContents(string DirPath, List<SDCardTreeViewItem> DirectoryContentsList)
        {
            // Appends a trailing backslash, so "a:" becomes "a:\"; the root tests below compare
            // against that form.
            DirPath = DirPath + "\\";

            // At 38400 baud or more on a JFile device, the root listing taken during a transfer is
            // kept in UpdatedDirectoryContentList; on slower links every call walks the device.
            if (BaudRateEnch4700() == true)
            {
                // Any path other than the root, or the root while no transfer is running, is
                // listed fresh and no snapshot is taken.
                if (DirPath != "a:\\" || !Device.IsFileTransferOperation.FileTransferOperationStatus)
                {
                    // On RFT9739 devices an empty result is walked again up to 20 more times, 350
                    // ms apart (at most 7 s of sleeps); other device types get one walk.
                    var retryCount = 20;
                    SearchDirectoryContent(DirPath, true, DirectoryContentsList);
                    while (DirectoryContentsList.Count() == 0 && retryCount != 0 && Device.Identity.DeviceTypeCode == TransmitterType.RFT9739)
                    {
                        Thread.Sleep(350);
                        SearchDirectoryContent(DirPath, true, DirectoryContentsList);
                        retryCount--;
                    }
                }
                else if (UpdatedDirectoryContentList.Count == 0 && DirPath == "a:\\" && Device.IsFileTransferOperation.FileTransferOperationStatus)
                {
                    // Root during a transfer with no snapshot yet: the root is walked with the
                    // same RFT9739 retries, and a copy is kept so later calls in this transfer
                    // reuse it.
                    SearchDirectoryContent(DirPath, true, DirectoryContentsList);
                    var retryCount = 20;
                    while (DirectoryContentsList.Count() == 0 && retryCount != 0
                        && Device.Identity.DeviceTypeCode == TransmitterType.RFT9739)
                    {
                        Thread.Sleep(350);
                        SearchDirectoryContent(DirPath, true, DirectoryContentsList);
                        retryCount--;
                    }

                    if (Device.IsFileTransferOperation.FileTransferOperationStatus == true)
                    {
                        // Clearing a Historian selection lets later SearchDirectoryContent calls
                        // descend into subfolders again, since they skip descent only while the
                        // selection starts with "Historian".
                        if (CurrentSelectedCheckbox.StartsWith("Historian") == true)
                        {
                            CurrentSelectedCheckbox = string.Empty;
                        }
                    }
                    // A copy rather than the same list, so later changes to the caller's list do
                    // not alter the snapshot.
                    UpdatedDirectoryContentList = new List<SDCardTreeViewItem>(DirectoryContentsList);
                }
                else
                {
                    // Root during a transfer with a snapshot present: the caller's list is emptied
                    // and a new copy of the snapshot is returned, so callers must use the return
                    // value, because the list they passed ends up empty.
                    DirectoryContentsList.Clear();
                    DirectoryContentsList = new List<SDCardTreeViewItem>(UpdatedDirectoryContentList);
                }
            }
            else
            {
                // Slower links get a single walk with no retries and no snapshot.
                SearchDirectoryContent(DirPath, true, DirectoryContentsList);
            }

            return DirectoryContentsList;
        }

        /// <summary>
        /// This function will recursively upload the devices directory content and store in the List.
        /// </summary>
        /// <param name="DirPath">Directory path. </param>
        /// <param name="first"> First Directory. </param>
        /// <param name="DirectoryContentsList"> Empty directory content list. e.g Empty directory contents list.</param>
        private void SearchDirectoryContent(string DirPath, bool first, List<SDCardTreeViewItem> DirectoryContentsList)
        {
            // Walks one directory with a JFile first/next sequence: a call with first true sends
            // command 7 with the search pattern, and each recursive call with first false sends
            // command 8 for the next entry, until the reply no longer describes an entry. Every
            // entry costs one recursion level, so stack depth grows with the number of entries.
            log.Info("Searching the directory contents, " + "DirPath = " + DirPath.ToString());

            StatusCode status = StatusCode.Bad;
            string SearchPath = string.Empty;
            Thread.Sleep(1);

            var ivIntValue = new Dictionary<string, object>();
            ItemResult WriteResult;
            DiagnosticInfo info;

            ItemValue ivHandle = new ItemValue("JFileRequestHandler");
            ItemValueResultCollection resultCollection = new ItemValueResultCollection();

            // Up to five write attempts, made only while the data source reports communication
            // status 0; if the status is not 0 from the start nothing is sent and the method only
            // logs.
            int attempts_no = 5;
            while ((!StatusCode.IsGood(status)) && attempts_no > 0 
                && Device.DataSource.GetCommunicationStatus() == 0)
            {
                // Command 7 carries the directory plus *.*, e.g. "a:\web\" gives "a:\web\*.*".
                if (first)
                {
                    log.Info("First = " + first.ToString());
                    SearchPath = DirPath + "*.*";
                    log.Info("First Directory path = " + SearchPath.ToString());
                    ivIntValue["Command"] = 7;
                    ivIntValue["Argument_1"] = 0;
                    ivIntValue["Argument_2"] = 0;
                    ivIntValue["Data"] = SearchPath;
                    ivHandle.Value = ivIntValue;
                    ivHandle.ItemPath = "JFileDirFirst";
                }
                else
                {
                    // Command 8 with empty data asks for the next entry of the search already
                    // open; SearchPath is empty in this branch, so this log line shows an empty
                    // path.
                    log.Info("Next Directory path = " + SearchPath.ToString());
                    ivIntValue["Command"] = 8;
                    ivIntValue["Argument_1"] = 0;
                    ivIntValue["Argument_2"] = 0;
                    ivIntValue["Data"] = string.Empty;
                    ivHandle.Value = ivIntValue;
                    ivHandle.ItemPath = "JFileDirNext";
                }

                status = Device.Write(new OperationContext(), ivHandle, out WriteResult, out info);
                log.Info("R8002 response to read directory content. Status code = " + status.ToString());
            }

            if (StatusCode.IsGood(status))
            {
                // When the coil is not ready, or no coil read succeeded within WaitForRespRdy's
                // tries, the walk ends without touching the list or the cache.
                if (WaitForRespRdy() == true)
                {
                    System.Threading.Thread.Sleep(1);

                    //status message 
                    object resmess;
                    // Reply layout used below: byte 0 must be 7 or 8, matching the two commands
                    // sent; byte 2 must be 49 or 51 for an entry; the name is in bytes 10 to 73,
                    // the attribute at 141, time at 142, date at 144 and size at 146.
                    if (StatusCode.IsGood(Device.Read("JFile_StatusRequest", out resmess)))
                    {
                        byte[] statMsg = resmess as byte[];
                        log.Info("statMsg[0] = " + statMsg[0].ToString());
                        log.Info("statMsg[2] = " + statMsg[2].ToString());
                        if (statMsg != null && statMsg.Length != 0
                            && (statMsg[0] == 7 || statMsg[0] == 8) 
                            && (statMsg[2] == 49 || statMsg[2] == 51))
                        {
                            var fileName = string.Empty;

                            // RFT9739 at revision 268 or later, except 280, 281, 282, 290, 291 and
                            // 292, keeps only the text before the first NUL; other devices drop
                            // every NUL and trailing spaces. Example: "LOG.TXT\0junk" gives
                            // "LOG.TXT" in the first case and "LOG.TXTjunk" in the second.
                            if (Device.Identity.DeviceTypeCode == TransmitterType.RFT9739 && Device.Identity.SoftwareRevision != 280 && Device.Identity.SoftwareRevision != 281
                                && Device.Identity.SoftwareRevision != 282 && Device.Identity.SoftwareRevision != 290 && Device.Identity.SoftwareRevision != 291
                                && Device.Identity.SoftwareRevision != 292 && Device.Identity.SoftwareRevision >= 268)
                            {
                                fileName = Encoding.ASCII.GetString(statMsg, 10, 64).Split('\0')[0];
                            }
                            else
                            {
                                fileName = Encoding.ASCII.GetString(statMsg, 10, 64).Replace("\0", string.Empty).TrimEnd();
                            }
                            
                            log.Info("File name in device = " + fileName);

                            // A name that is empty after decoding ends the walk; nothing is added,
                            // no further entry is requested and nothing is cached.
                            if (!string.IsNullOrEmpty(fileName) && fileName.Length > 0)
                            {
                                //collecting file name
                                string str = fileName;

                                //collecting file attribute
                                int fileAttribute = statMsg[141];
                                log.Info("File attribute = " + fileAttribute.ToString());

                                int orgFileAttribute = fileAttribute;

                                // Files on devices other than RFT9739 get a second request,
                                // command 18 through GetFileInformation, for their details.
                                // Directories, and every entry on RFT9739, are built from this
                                // reply, with size and dates filled in only for RFT9739.
                                if (fileAttribute != (int)FileAttributes.Directory
                                    && Device.Identity.DeviceTypeCode != TransmitterType.RFT9739)
                                {
                                    resultCollection = GetFileInformation(DirPath + fileName, 18);
                                }
                                else
                                {
                                    var filenames = new ItemValueResult("FileName");
                                    filenames.Value = fileName;
                                    resultCollection.Add(filenames);

                                    var fileAttributeResult = new ItemValueResult("FileAttribute");
                                    fileAttributeResult.Value = fileAttribute;
                                    resultCollection.Add(fileAttributeResult);

                                    var fileSize = new ItemValueResult("FileSize");
                                    fileSize.Value = 0;

                                    if (Device.Identity.DeviceTypeCode == TransmitterType.RFT9739)
                                    {
                                        // Size, time and date come from the same offsets
                                        // GetFileInformation uses, read with BitConverter.
                                        fileSize.Value = BitConverter.ToInt32(statMsg, 146);

                                        var fileCreatedTime = new ItemValueResult("FileCreatedTime");
                                        fileCreatedTime.Value = BitConverter.ToUInt16(statMsg, 142);
                                        resultCollection.Add(fileCreatedTime);

                                        var fileCreatedDate = new ItemValueResult("FileCreatedDate");
                                        fileCreatedDate.Value = BitConverter.ToUInt16(statMsg, 144);
                                        resultCollection.Add(fileCreatedDate);
                                    }
                                    resultCollection.Add(fileSize);
                                }

                                log.Info("JFileProperty name = " + ((ItemValue)((KeyedCollection<string, ItemValueResult>)resultCollection)["FileName"]).Value.ToString());
                                // The "." and ".." entries are dropped from the list, but the walk
                                // still goes on to the entry after them.
                                if (((ItemValue)((KeyedCollection<string, ItemValueResult>)resultCollection)["FileName"]).Value.ToString().Trim() != "."
                                    && ((ItemValue)((KeyedCollection<string, ItemValueResult>)resultCollection)["FileName"]).Value.ToString().Trim() != "..")
                                {
                                    SDCardTreeViewItem _tempSDCardTreetViewItem = CreateSDCardTreeViewItem(resultCollection);

                                    // AddTreeViewitem skips names already present, so repeated
                                    // walks into the same list do not add duplicates.
                                    AddTreeViewitem(_tempSDCardTreetViewItem, ref DirectoryContentsList);
                                
                                }                                                                
                                // The next entry is fetched before any descent, so the whole
                                // directory is listed first and subfolders are walked as the
                                // recursion unwinds, last entry first.
                                SearchDirectoryContent(DirPath, false, DirectoryContentsList);

                                // Descent happens only during a transfer and while the selection
                                // does not start with "Historian". The subfolder is walked into a
                                // new list, so its entries reach the caller only through
                                // DicSDCardTreeView, not through the list the caller holds.
                                if (Device.IsFileTransferOperation.FileTransferOperationStatus == true && CurrentSelectedCheckbox.StartsWith("Historian") == false 
                                    && orgFileAttribute == (int)FileAttributes.Directory 
                                    && str != "." && str != "..")
                                {
                                    //this function reads the files inside the folder and copies to the system path selected.
                                    var NewPath = DirPath + str + "\\";
                                    log.Info("New File path = " + NewPath);
                                    DirectoryContentsList = new List<SDCardTreeViewItem>();
                                    SearchDirectoryContent(NewPath, true, DirectoryContentsList);
                                }
                            }
                        }
                        else
                        {
                            // Any other reply, such as a result code other than 49 or 51, ends the
                            // walk and stores the list gathered so far under the path without its
                            // trailing backslash, e.g. "a:\web\" is stored as "a:\web".
                            string tempDirPath = DirPath.Remove(DirPath.Length - 1, 1);
                            DicSDCardTreeView[tempDirPath] = DirectoryContentsList;
                            log.Info("Traversing through device directory failed.");
                        }
                    }
                }
            }

            log.Info("End of Directory path = " + DirPath);
        }

        /// <summary>
        /// Method to retrieve the file information.
        /// </summary>
        /// <param name="filePath"> Given file path. </param>
        /// <param name="CmdCode"> Command code. </param>
        /// <returns> List of file information. </returns>
        public ItemValueResultCollection GetFileInformation(string filePath, int CmdCode)
        {           
            // Sends one JFile request with the given command and path, then decodes the status
            // reply through a table of name and "offset,length,type" entries, so the result uses
            // the same item names as the listing headers. A failed write or status read gives an
            // empty collection.
            ItemResult WriteResult;
            DiagnosticInfo info;
            var ivIntValue = new Dictionary<string, object>();

            ItemValue ivHandle = new ItemValue("JFileRequestHandler");
            ivIntValue["Command"] = CmdCode;
            ivIntValue["Argument_1"] = 0;
            ivIntValue["Argument_2"] = 0;
            ivIntValue["Data"] = filePath;
            ivHandle.Value = ivIntValue;
            ItemValueResultCollection resultCollection = new ItemValueResultCollection();
            if (StatusCode.IsGood(Device.Write(new OperationContext(), ivHandle, out WriteResult, out info)))
            {
                // The coil is read once and its value is not checked; the status reply is read
                // straight after.
                object val;
                //read coil to know that the response is ready
                Device.Read("JFileCoilResponse", out val);

                object resmess;
                if (StatusCode.IsGood(Device.Read("JFile_StatusRequest", out resmess)))
                {
                    if (resmess != null)
                    {
                        byte[] statMsg = resmess as byte[];

                        Dictionary<string, string> respItemsList = new Dictionary<string, string>();

                        // Offsets into the reply: name at 10 for 64 bytes, attribute at 141 as a
                        // 4-byte int, time at 142 and date at 144 as 16-bit values, size at 146 as
                        // a 4-byte int.
                        respItemsList.Add("FileName", "10,64,string");
                        respItemsList.Add("FileAttribute", "141,4,int");
                        respItemsList.Add("FileCreatedTime", "142,2,uint16");
                        respItemsList.Add("FileCreatedDate", "144,2,uint16");
                        respItemsList.Add("FileSize", "146,4,int");
                        // A null spec adds the item with no value, so DirreadException is still
                        // present when CreateSDCardTreeViewItem and others look items up by name.
                        respItemsList.Add("DirreadException", null);

                        foreach (KeyValuePair<string, string> respItem in respItemsList)
                        {
                            ItemValueResult ivaluerespitem = new ItemValueResult(respItem.Key);
                            if (respItem.Value == null)
                            {
                                resultCollection.Add(ivaluerespitem);
                            }
                            else
                            {
                                string[] respItemAttributes = respItem.Value.Split(',');
                                // Specs with fewer than three parts add the item with no value,
                                // and a type name other than the three handled leaves the value
                                // null.
                                if (respItemAttributes.Length > 2)
                                {
                                    object item = null;

                                    int byteNo;
                                    int.TryParse(respItemAttributes[0], out byteNo);
                                    int noOfBytes;
                                    int.TryParse(respItemAttributes[1], out noOfBytes);

                                    switch (respItemAttributes[2])
                                    {
                                        case "string":
                                            // Same NUL removal and end trim as the non-RFT9739
                                            // path in SearchDirectoryContent.
                                            item = Encoding.ASCII.GetString(statMsg, byteNo, noOfBytes).Replace("\0", string.Empty).TrimEnd();
                                            break;
                                        case "int":
                                            item = BitConverter.ToInt32(statMsg, byteNo);
                                            break;
                                        case "uint16":
                                            item = BitConverter.ToUInt16(statMsg, byteNo);
                                            break;
                                    }
                                    ivaluerespitem.Value = item;
                                }
                                resultCollection.Add(ivaluerespitem);
                            } 
                        }
                    }
                }
                return resultCollection;
            }
            return resultCollection;
        }

        /// <summary>
        /// This function will get the available free space in the A:Drive.
        /// </summary>
        /// <returns> The available freespace in bytes. </returns>
        public long Get4700FreeSpace()
        {
            // Stays 0 when the write, the coil read or the reply fails, so a caller cannot tell a
            // failure from a full card.
            long freeSpaceInBytes = 0;
            ItemResult WriteResult;
            DiagnosticInfo info;

            Dictionary<string, object> ivIntValue = new Dictionary<string, object>();
            ItemValue ivHandle = new ItemValue("JFileRequestHandler");
            // Command 11 carries no data; the answer comes back as a signed 32-bit value at offset
            // 14 of the status reply and is widened to long.
            ivIntValue["Command"] = 11;
            ivIntValue["Argument_1"] = 0;
            ivIntValue["Argument_2"] = 0;
            ivIntValue["Data"] = null;
            ivHandle.Value = ivIntValue;

            if (StatusCode.IsGood(Device.Write(new OperationContext(), ivHandle, out WriteResult, out info)))
            {
                System.Threading.Thread.Sleep(1);
                // Unlike GetFileInformation, the coil read must succeed before the reply is read
                // here.
                object val = null;
                //read coil to know that the response is ready
                if (StatusCode.IsGood(Device.Read("JFileCoilResponse", out val)))
                {
                    object resmess;
                    Device.Read("JFile_StatusRequest", out resmess);
                    byte[] statMsg = resmess as byte[];
                    if (statMsg.Length != 0)
                    {
                        freeSpaceInBytes = Convert.ToInt64(BitConverter.ToInt32(statMsg, 14));
                        return freeSpaceInBytes;
                    }
                }
            }
            return freeSpaceInBytes;
        }

        /// <summary>
        /// This function will add the device's SD Card Directory structure.
        /// </summary>
        /// <param name="DirPath"> Directory path. ex : a:\ </param>
        /// <param name="DirectoryContentsList"> Read Directory contents list. e.g Read Directory contents list.</param>
        private void AddDeviceDirStructureToDeviceAddressComboBox(string DirPath, List<SDCardTreeViewItem> DirectoryContentsList)
        {
            // Sets each entry's Path to DirPath; directories also get their name as Header and
            // join SDcardTreeViewitemCollection, while files only get their Path. For devices that
            // are not JFile devices, each directory is expanded through ReadCompleteDirectoryInfo
            // before it is added.
            try
            {
                foreach (SDCardTreeViewItem _tempSDCardTreetViewItem in DirectoryContentsList)
                {
                    _tempSDCardTreetViewItem.Path = DirPath;
                    if (_tempSDCardTreetViewItem.Attribute == FileAttributes.Directory)
                    {
                        _tempSDCardTreetViewItem.Header = _tempSDCardTreetViewItem.FileName;
                        // The child path is parent, backslash and name, e.g. "a:" and "web" give
                        // "a:\web".
                        string newDirpath = DirPath + "\\" + _tempSDCardTreetViewItem.FileName;

                        if (Device.IsJFileDevice == false)
                        {
                            ReadCompleteDirectoryInfo(newDirpath, _tempSDCardTreetViewItem);
                        }

                        this._SDcardTreeViewitemCollection.Add(_tempSDCardTreetViewItem);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, so directories after the failing one are neither
                // expanded nor added.
                log.Error("Exception captured in FileTransferOperation: ReadCompleteDirInfo(): " + ex.Message);
            }
        }

        /// <summary>
        /// This function will read the complete directory tree below the given path.
        /// </summary>
        /// <param name="FormatDirPath"> Format directory path. </param>
        /// <param name="di"> Tree view item of the directory. </param>
        private TreeViewItem ReadCompleteDirectoryInfo(string FormatDirPath, TreeViewItem di)
        {
            // Runs the same open, read and close sequence as ReadRootDirectoryInfo for one folder,
            // then recurses into each subfolder, attaching directory nodes as children of di so
            // the tree mirrors the device.
            List<SDCardTreeViewItem> DirectoryContentsList = new List<SDCardTreeViewItem>();

            ItemValueCollection ivcparm = new ItemValueCollection();
            var ivIntValue = new ItemValue("WriteFileBytesHeader");

            #region Implementation for Receive All Commands

            ItemResult WriteResult;
            DiagnosticInfo info;

            //Directory content Command
            var stream = new Dictionary<string, object>();
            stream["DirName"] = FormatDirPath + "\\*.*";
            stream["BlindUnitCommand"] = 1;

            //Fix if PL request Path will exceed the 24 Character limit in AW1600 device
            bool Ispath24Limit = ValidateFilePath(FormatDirPath + "\\*.*");
            // A request over 24 characters, e.g. a deep path plus "\*.*", stops the descent at
            // this folder: di comes back with no new children and the status line names the
            // request.
            if (!Ispath24Limit)
            {
                this.LstSdCarStatus = Device.ResourceProvider.GetString("FaildToReadDirLengthLimitException") + " " +
                    FormatDirPath + "\\*.*";
                return di;
            }
            ivIntValue.Value = stream;
            
            // A failed open is only reported; the listing read below still runs.
            if (!StatusCode.IsGood(Device.Write(new OperationContext(), ivIntValue, out WriteResult, out info)))
            {
                this.LstSdCarStatus = Device.ResourceProvider.GetString("FaildToReadSdCardDirectory");
                                
            }
            #endregion

            // On a failed read, di is returned without children and nothing is cached for this
            // path.
            if (ReadDireContentsInfo(out DirectoryContentsList))
            {
                if (StatusCode.IsGood(Device.Write("BlindUnitCommand", 32770)))
                {
                    GetException("DirreadException");
                }
                // Stored under the path without trailing backslash, the same key form
                // ReadRootDirectoryInfo uses.
                DicSDCardTreeView[FormatDirPath] = DirectoryContentsList;
                try
                {

                    foreach (SDCardTreeViewItem _tempSDCardTreetViewItem in DirectoryContentsList)
                    {
                        _tempSDCardTreetViewItem.Path = FormatDirPath;
                        if (_tempSDCardTreetViewItem.Attribute == FileAttributes.Directory)
                        {
                            _tempSDCardTreetViewItem.Header = _tempSDCardTreetViewItem.FileName;
                            di.Items.Add(_tempSDCardTreetViewItem);
                            string newDirpath = FormatDirPath + "\\" + _tempSDCardTreetViewItem.FileName;
                            // The recursion starts after this folder's listing has been closed
                            // above, so each level opens and closes its own listing in turn.
                            ReadCompleteDirectoryInfo(newDirpath, _tempSDCardTreetViewItem);
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception captured in FileTransferOperation: ReadCompleteDirectoryInfo(): " + ex.Message);
                }
            }
            return di;
        }

        /// <summary>
        /// This function will read the files info from the SD card.
        /// </summary>
        /// <param name="DirPath"> Directory Path. ex : a:\ </param>
        /// <param name="RootName"> Root name of the directory. ex : a:\ </param>
        /// <param name="needtoexecuteclosecommand"> execute close command or not. </param>
        /// <param name="IsReadSucessful"> Is Read Operation was successful or not. </param>
        /// <param name="isHistorianData"> Is History file or not. </param>
        /// <returns></returns>
        public List<SDCardTreeViewItem> GetDirFileInfo(string DirPath, string RootName, bool needtoexecuteclosecommand, out bool IsReadSucessful, bool isHistorianData)
        {
            // Stays true unless the open write fails or ReadDireContentsInfo reports failure; a
            // path-length refusal and the JFile route both return with it still true.
            IsReadSucessful = true;
            List<SDCardTreeViewItem> DirectoryContentsList = new List<SDCardTreeViewItem>();
            string TempDirPath = DirPath;
            // Replaces the first path segment with RootName, e.g. "c:\logs" with root "a:" becomes
            // "a:\logs".
            TempDirPath = GetUpdatedRootDirectoryPath(TempDirPath, RootName);
            // The 24-character limit is not applied to the two MVD direct-connect types.
            if (Device.Identity.DeviceTypeCode != TransmitterType.MVD_DIRECT_CONNECT && Device.Identity.DeviceTypeCode != TransmitterType.MVD_DC_ATEX)
            {
                if (!ValidateFilePath(TempDirPath + "\\*.*"))
                {
                    log.Error("FileTransferOperation.cs :: GetDirFileInfo() : Invalid File Path. Dir Path :" + TempDirPath);
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("FaildToReadDirLengthLimitException") + " " +
                        TempDirPath + "\\*.*";
                    return DirectoryContentsList;
                }
            }
            

            // The MVD direct-connect types, and RFT9739 at revision 268 or later except 280, 281,
            // 282, 290, 291 and 292 when the request is not for historian data, are listed through
            // the JFile walk instead of BlindUnitCommand.
            if ((Device.Identity.DeviceTypeCode == TransmitterType.MVD_DIRECT_CONNECT 
                || Device.Identity.DeviceTypeCode == TransmitterType.MVD_DC_ATEX ) ||
                (Device.Identity.DeviceTypeCode == TransmitterType.RFT9739 && Device.Identity.SoftwareRevision != 280 
                && Device.Identity.SoftwareRevision != 281 && Device.Identity.SoftwareRevision != 282 && 
                    Device.Identity.SoftwareRevision != 290 && Device.Identity.SoftwareRevision != 291 && 
                    Device.Identity.SoftwareRevision != 292 && Device.Identity.SoftwareRevision >= 268 && !isHistorianData))
            {
                return Read4700DirectoryContents(TempDirPath, DirectoryContentsList);
            }

            ItemValue ivIntValue = new ItemValue("WriteFileBytesHeader");

            ItemResult WriteResult;
            DiagnosticInfo info;

            var stream = new Dictionary<string, object>();
            stream["DirName"] = TempDirPath + "\\*.*";
            stream["BlindUnitCommand"] = 1;
            ivIntValue.Value = stream;
                       
            if (!StatusCode.IsGood(Device.Write(new OperationContext(), ivIntValue, out WriteResult, out info)))
            {
                log.Error("FileTransferOperation.cs :: GetDirFileInfo() : Write is Failed for DirName or BlindUnitCommand parameters");
                this.LstSdCarStatus = Device.ResourceProvider.GetString("FaildToReadSdCardDirectory");
                IsReadSucessful = false;
                return DirectoryContentsList;
            }
            if (ReadDireContentsInfo(out DirectoryContentsList))
            {
                // Cached only when the read succeeded.
                DicSDCardTreeView[TempDirPath] = DirectoryContentsList;
            }
            else {
                IsReadSucessful = false;
            }
            // This completion line is added whether or not the read succeeded.
            this.LstSdCarStatus = Device.ResourceProvider.GetString("SDCardReadContentComplted");
            // The close sequence (wait on the register, write 32770, wait again) runs only when
            // asked; ExcuteCloseCommand runs the same sequence on its own.
            if (needtoexecuteclosecommand)
            {
                GetException("DirreadException");
                Device.Write("BlindUnitCommand", 32770);
                GetException("DirreadException");
            }
            return DirectoryContentsList;
        }

        /// <summary>
        /// This function will executes the close command.
        /// </summary>
        public void ExcuteCloseCommand()
        {
            // Same close sequence GetDirFileInfo runs when needtoexecuteclosecommand is true.
            GetException("DirreadException");
            Device.Write("BlindUnitCommand", 32770);
            GetException("DirreadException");
        }

        /// <summary>
        /// This function will get the Updated RootDirectory Path
        /// </summary>
        /// <param name="DirPath"> Directory Path. ex : a:\ </param>
        /// <param name="RootName"> Root Name of the directory. ex : a:\ </param>
        /// <returns> Directory path </returns>
        public string GetUpdatedRootDirectoryPath(string DirPath, string RootName)
        {
            // Splits on backslashes, swaps the first token for RootName and rejoins the non-blank
            // tokens. Examples: "c:\web" with root "a:" gives "a:\web"; "a:\web\" keeps its
            // trailing backslash because only the blank last token is skipped; "a:\\web" collapses
            // to "a:\web".
            string[] DirPathToken = DirPath.Split('\\');
            DirPathToken[0] = RootName;
            string UpdatedDirRath = string.Empty;

            int token_Count = 0;
            foreach (string token in DirPathToken)
            {
                if (!string.IsNullOrWhiteSpace(token))
                {
                    if (token_Count != DirPathToken.Length - 1)
                    {
                        UpdatedDirRath = UpdatedDirRath + token + "\\";
                    }
                    else
                    {
                        UpdatedDirRath = UpdatedDirRath + token;
                    }
                }
                token_Count = token_Count + 1;
            }

            return UpdatedDirRath;
        }

        /// <summary>
        /// This function will read the directory content information
        /// </summary>
        /// <param name="DirectoryContentsList"> empty directory content list. </param>
        /// <returns> Directory content list. </returns>
        public bool ReadDireContentsInfo(out List<SDCardTreeViewItem> DirectoryContentsList)
        {
            // Reads the entries of a listing opened with BlindUnitCommand 1, one entry per header
            // read, until the device reports an error, path not found or a cancel. Returns false
            // only when a read fails or throws, or DirreadException comes back null. Every other end returns
            // true with the entries gathered so far.
            DirectoryContentsList = new List<SDCardTreeViewItem>();
            // Counts reads in a row that returned the same name as the previous read; a new name
            // resets it to 0.
            int attempt_count = 0;

            while (true)
            {
                var resultCollection = new ItemValueResultCollection();
                var diagnostic = new DiagnosticInfoCollection();

                try
                {
                    var opContext = new OperationContext(IOPriority.Normal);

                    // A failed read, or a reply whose DirreadException item has no value, aborts
                    // the listing; when the device reports communication status 1, the
                    // communication-lost line is added before the generic failure line.
                    if (!StatusCode.IsGood(Device.Read(opContext, _filePropertiesHeaders, out resultCollection, out diagnostic))
                        || (resultCollection.Count > 0 && ((ItemValue)((KeyedCollection<string, ItemValueResult>)resultCollection)["DirreadException"]).Value == null)
                        )
                    {
                        if (Device.DeviceCommunicationStatus == 1)
                        {
                            this.LstSdCarStatus = Device.ResourceProvider.GetString("DeviceCommunicationLost");                            
                        }

                        this.LstSdCarStatus = Device.ResourceProvider.GetString("DirectoryContentsFailedToLoad");
                        log.Error("FileTransferOperation.cs :: ReadDireContentsInfo() : Read is Failed");
                        return false;
                    }

                    // Compared with the class-level LastRetriveFileName, which keeps the name from
                    // the previous read, including one from an earlier listing.
                    string futurefilename = ((ItemValue)((KeyedCollection<string, ItemValueResult>)resultCollection)["FileName"]).Value.ToString();
                    if (LastRetriveFileName != futurefilename)
                    {
                        LastRetriveFileName = futurefilename;
                        attempt_count = 0;
                    }
                    else
                    {
                        // Same name while the device is still processing: wait on the register and
                        // read again without counting this attempt.
                        if (Convert.ToInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultCollection)["DirreadException"]).Value) == (int)FileException.ERR_BlindUIProcessingCmd)
                        {
                            GetException("DirreadException");
                            continue;
                        }
                        // At the fourth repeat (attempt_count 3), or on a repeat carrying an
                        // error, a repeat without error re-sends BlindUnitCommand 1; if that write
                        // fails, the transfer is cancelled and the listing ends with true.
                        // Otherwise FileExceptionRegister is waited on.
                        if (attempt_count == 3 || Convert.ToInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultCollection)["DirreadException"]).Value) != (int)FileException.ERR_NoError)
                        {
                            if (Convert.ToInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultCollection)["DirreadException"]).Value) == (int)FileException.ERR_NoError)
                            {
                                if (!StatusCode.IsGood(Device.Write("BlindUnitCommand", 1)))
                                {
                                    Device.Write("CancelFileTransferOperation", true);
                                     break;
                                }
                            }
                           GetException("FileExceptionRegister");

                        }
                        attempt_count = attempt_count + 1;
                        // Five repeats in a row cancel the operation and end the listing with
                        // true. Example: six reads of "A": the first resets the count, the next
                        // five raise it to 5. Repeats that do not end the listing fall through
                        // below and are ignored by the duplicate check.
                        if (attempt_count == 5)
                        {
                            Device.Write("CancelFileTransferOperation", true);
                            break;
                        }

                    }


                    // Dot entries are skipped without being added, and the next header is read.
                    if (futurefilename.TrimEnd() == "." || futurefilename.TrimEnd() == "..")
                    {
                        //Ignore the contents from now.
                        continue;
                    }

                    // Built before the error check, so CreateSDCardTreeViewItem (icon lookup,
                    // device time-zone reads) also runs for replies that are then discarded.
                    SDCardTreeViewItem _tempSDCardTreetViewItem = CreateSDCardTreeViewItem(resultCollection);
                    FileException _ExceptionValue = (FileException)Convert.ToInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultCollection)["DirreadException"]).Value);
                    // Only ERR_NoError entries join the list. ERR_PathNotFound ends the listing
                    // normally, resend or processing codes wait on the register and read again,
                    // and any other code adds a status line and ends the listing, still with true.
                    if (_ExceptionValue == FileException.ERR_NoError)
                    {
                        AddTreeViewitem(_tempSDCardTreetViewItem, ref DirectoryContentsList);
                    }
                    else
                    {
                        if (_ExceptionValue == FileException.ERR_PathNotFound)
                        {
                            break;
                        }
                        else if (_ExceptionValue == FileException.ERR_ResendRequest || _ExceptionValue == FileException.ERR_BlindUIProcessingCmd)
                        {
                            GetException("DirreadException");
                        }
                        else
                        {
                            this.LstSdCarStatus = Device.ResourceProvider.GetString("FileException") + _ExceptionValue.ToString();
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the listing as a failed read.
                    log.Error("Exception captured in FileTransferOperation: ReadDireContentsInfo(): " + ex.Message);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This function will create the SDCard TreeView item.
        /// </summary>
        /// <param name="fileProperties"> file properties. </param>
        /// <returns></returns>
        private SDCardTreeViewItem CreateSDCardTreeViewItem(ItemValueResultCollection fileProperties)
        {
            // Builds a tree item from one directory entry: trimmed name, size, attribute, icon and
            // type text, formatted sizes and a modified date handled per device family. An entry
            // whose name is blank keeps only FileName, Attribute and Type "File".
            SDCardTreeViewItem _tempSDCardTreetViewItem = new SDCardTreeViewItem();
            _tempSDCardTreetViewItem.FileName = ((ItemValue)((KeyedCollection<string, ItemValueResult>)fileProperties)["FileName"]).Value.ToString().TrimEnd();
            _tempSDCardTreetViewItem.Type = "File";
            // Converted from the value's text, so a negative or non-numeric size throws before
            // anything after this line is set.
            Int64 Filesize = Convert.ToUInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)fileProperties)["FileSize"]).Value.ToString());
            // The attribute is compared for equality with FileAttributes.Directory below, so an
            // entry with Directory plus any other bit is handled as a file.
            _tempSDCardTreetViewItem.Attribute = (FileAttributes)Convert.ToInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)fileProperties)["FileAttribute"]).Value);

            if (!string.IsNullOrEmpty(_tempSDCardTreetViewItem.FileName.Trim()))
            {
                if (_tempSDCardTreetViewItem.Attribute != FileAttributes.Directory)
                {
                    // The extension is the text after the first dot, so "data.log.bak" maps to
                    // ".log"; a name without a dot uses ".txt" for the icon lookup.
                    string[] FileNameToken = _tempSDCardTreetViewItem.FileName.Split('.');
                    string ext = ".txt";
                    if (FileNameToken.Count() > 1)
                    {
                        ext = "." + FileNameToken[1];
                    }
                    // Known extensions reuse the stored icon and type text; others ask the shell
                    // through IconReader and store the result for the next file with that
                    // extension.
                    if (!string.IsNullOrEmpty(ext) && _DicFileDescriptionAndImage.ContainsKey(ext))
                    {
                        _tempSDCardTreetViewItem.SystemIcons = _DicFileDescriptionAndImage[ext].FileImageSource;
                        _tempSDCardTreetViewItem.Type = _DicFileDescriptionAndImage[ext].FileDescribtion;
                    }
                    else
                    {
                        string type;
                        System.Drawing.Icon tmpIcon = IconReader.GetFileIcon(_tempSDCardTreetViewItem.FileName, IconReader.IconSize.Small, false, out type);
                        _tempSDCardTreetViewItem.SystemIcons = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(tmpIcon.Handle, new Int32Rect(), BitmapSizeOptions.FromEmptyOptions());
                        _tempSDCardTreetViewItem.Type = type;
                        if (!string.IsNullOrEmpty(_tempSDCardTreetViewItem.FileName.Trim()))
                        {
                            _DicFileDescriptionAndImage[ext] = new FileTypeWithImage(_tempSDCardTreetViewItem.SystemIcons, type);
                        }
                    }
                    // FileSize shows two decimals and FileSizeLabel a whole number rounded up,
                    // e.g. 1536 bytes give "1.50 KB" and "2 KB".
                    _tempSDCardTreetViewItem.FileSize = FormatFileSize(Filesize, false);
                    _tempSDCardTreetViewItem.FileSizeLabel = FormatFileSize(Filesize, true);
                    _tempSDCardTreetViewItem.FileSizeInBytes = Convert.ToUInt32(Filesize);
                }
                else
                {
                    // Folders get the closed-folder shell icon and the localized folder type text,
                    // which collectionmultiplefiles later compares against to recognize folders.
                    if (_tempSDCardTreetViewItem.SystemIcons == null)
                    {
                        System.Drawing.Icon tmpIcon = IconReader.GetFolderIcon(_tempSDCardTreetViewItem.FileName, IconReader.IconSize.Small, IconReader.FolderType.Closed);
                        _tempSDCardTreetViewItem.SystemIcons = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(tmpIcon.Handle, new Int32Rect(), BitmapSizeOptions.FromEmptyOptions());
                    }
                    _tempSDCardTreetViewItem.Type = Device.ResourceProvider.GetString("Filefolder");
                }
                // BindableType is the type text on the MVD direct-connect types and the attribute
                // name, such as "Directory" or "Archive", on all others.
                _tempSDCardTreetViewItem.BindableType = Device.Identity.DeviceTypeCode == TransmitterType.MVD_DIRECT_CONNECT
                    || Device.Identity.DeviceTypeCode == TransmitterType.MVD_DC_ATEX ?
                    _tempSDCardTreetViewItem.Type : _tempSDCardTreetViewItem.Attribute.ToString();

                try
                {
                    // Gen5 and MVD_CORIOLIS devices shift the decoded time by the device's
                    // TimeZoneUnits hours, plus one hour when daylight saving is on; e.g. 10:00
                    // with zone -5.0 and daylight saving on gives 06:00. These are two device
                    // reads per entry.
                    if (Device.IsGen5Device || Device.Identity.DeviceTypeCode == TransmitterType.MVD_CORIOLIS)
                    {
                        float timezone = Device.ReadValue<float>("TimeZoneUnits");
                        int isDayLightEnabled = Device.ReadValue<bool>("DayLightSavingsTime") ? 1 : 0;
                        DateTime filemodifieddate = GetFileModifiedDate(fileProperties);
                        _tempSDCardTreetViewItem.DateTimeModified = filemodifieddate.AddHours(timezone).AddHours(isDayLightEnabled);
                    }
                    else if (Device.Identity.DeviceTypeCode == TransmitterType.MVD_DIRECT_CONNECT || Device.Identity.DeviceTypeCode == TransmitterType.MVD_DC_ATEX)
                    {
                        // Folders are recognized here by the literal text "File folder"; when it
                        // matches, no date is set.
                        if (_tempSDCardTreetViewItem.Type == "File folder")
                        {
                            _tempSDCardTreetViewItem.DateTimeModified = null;
                        }
                        else
                        {
                            _tempSDCardTreetViewItem.DateTimeModified = TimeZoneInfo.ConvertTime(GetFileModifiedDate(fileProperties), TimeZoneInfo.Local);
                        }
                    }
                    else
                    {
                        _tempSDCardTreetViewItem.DateTimeModified = GetFileModifiedDate(fileProperties);
                    }
                }
                catch (Exception ex)
                {
                    // A date the DateTime constructor rejects, such as a month field of 0, is
                    // logged and leaves DateTimeModified unset; a status line is added except on
                    // the MVD direct-connect types.
                    log.Error<Exception>("Failed to get date time in dirInfo operation file name: " + _tempSDCardTreetViewItem.FileName, ex);
                    if (Device.Identity.DeviceTypeCode != TransmitterType.MVD_DIRECT_CONNECT &&
                        Device.Identity.DeviceTypeCode != TransmitterType.MVD_DC_ATEX)
                    {
                        this.LstSdCarStatus = Device.ResourceProvider.GetString("SDCardFileDateTimeInformationError") + " " + _tempSDCardTreetViewItem.FileName;
                    }
                }

            }
            return _tempSDCardTreetViewItem;
        }

        /// <summary>
        /// This function will get the file modifiled date.
        /// </summary> 
        /// <param name="fileProperties"> Gets the file properties.</param>
        /// <returns></returns>
        private static DateTime GetFileModifiedDate(ItemValueResultCollection fileProperties)
        {
            // The date word holds years since 1980 in bits 9 to 15, the month in bits 5 to 8 and
            // the day in bits 0 to 4, so years run from 1980 to 2107; a month or day field of 0
            // makes the constructor below throw.
            int tempday = (Convert.ToInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)fileProperties)["FileCreatedDate"]).Value) & 0b_0000_0001_1110_0000) >> 5;
            int tempdate = (Convert.ToInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)fileProperties)["FileCreatedDate"]).Value) & 0b_0000_0000_0001_1111);
            int tempyear = ((Convert.ToInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)fileProperties)["FileCreatedDate"]).Value) & 0b_1111_1110_0000_0000) >> 9) + 1980;
            // The time word holds hours in bits 11 to 15, minutes in bits 5 to 10 and seconds in
            // two-second units in bits 0 to 4. Example: 0x6A4F gives 13, 18 and 15 × 2 = 30, so
            // 13:18:30; a seconds field of 30 or 31 gives 60 or 62, which the constructor rejects.
            int temphours = (Convert.ToInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)fileProperties)["FileCreatedTime"]).Value) & 0b_1111_1000_0000_0000) >> 11;
            int tempmins = (Convert.ToInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)fileProperties)["FileCreatedTime"]).Value) & 0b_0000_0111_1110_0000) >> 5;
            int tempsec = (Convert.ToInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)fileProperties)["FileCreatedTime"]).Value) & 0b_0000_0000_0001_1111) << 1;
            return new DateTime(tempyear, tempday, tempdate, temphours, tempmins, tempsec);
        }

        /// <summary>
        /// This function will get the exceptions.
        /// </summary>
        /// <param name="Exceptioname"></param>
        public void GetException(string Exceptioname)
        {
            // Polls the named exception register until it reads ERR_NoError. Resend and
            // in-progress values are retried every 500 ms without counting, so this waits for as
            // long as the device keeps reporting them. Any other error value gives up after six
            // reads. The last value read is stored in fileException.
            int value = 0;
            int attempts = 0;
            while (true)
            {
                // Error values other than the retried ones are read again with no delay, so the
                // six reads in that case follow one another directly.
                value = Device.ReadValue<int>(Exceptioname);
                if (value == (int)FileException.ERR_ResendRequest || value == (int)FileException.ERR_OperationInProgress)
                {
                    Thread.Sleep(500);
                    continue;
                }
                else if (value == (int)FileException.ERR_NoError || attempts == 5)
                {
                    break;
                }
                attempts++;
            }
            fileException = (FileException)value;
        }

        /// <summary>
        /// This method will validates the file path.
        /// </summary>
        /// <param name="FileCompletePath"> Given file path. </param>
        /// <returns> Boolean value(True / False) </returns>
        private bool ValidateFilePath(string FileCompletePath)
        {
            // The whole string is limited to 24 characters, e.g. "a:\config\*.*" (13) passes and
            // any 25-character path fails; only the length is checked.
            if (FileCompletePath.Length > 24)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method will validates the file path.
        /// </summary>
        /// <param name="DirPath"> Directory path </param>
        /// <param name="FileName"> File path </param>
        /// <returns> Boolean value(True / False) </returns>
        private bool ValidateFilePath(string DirPath, string FileName)
        {
            // Each part is checked against 24 on its own, so a 20-character directory and a
            // 20-character name pass even though together they are 40.
            if (DirPath.Length > 24 || FileName.Length > 24)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This function will Add the Treeview item in Directory Content list if it doesn't exist.
        /// </summary>
        /// <param name="_TreeViewItem"> Treeview item to add. </param>
        /// <param name="DirectoryContentsList"> Directory contents list. </param>
        private void AddTreeViewitem(SDCardTreeViewItem _TreeViewItem, ref List<SDCardTreeViewItem> DirectoryContentsList)
        {
            // Matching is by exact, case-sensitive FileName, so "LOG.TXT" and "log.txt" are both
            // kept.
            var mytreeview = DirectoryContentsList.Where(DC => DC.FileName == _TreeViewItem.FileName).FirstOrDefault();
            if (mytreeview == null)
            {
                DirectoryContentsList.Add(_TreeViewItem);
            }
        }

        /// <summary>
        /// This function will format and return the file size.
        /// </summary>
        /// <param name="size"> File size in string. </param>
        /// <param name="IsCeiling"> if true return as the file size with K character; if false return as 2 bytes file size. </param>
        /// <returns> returns the formatted file size. </returns>
        public string FormatFileSize(double size, bool IsCeiling)
        {
            // Uses "B" as the unit and "N2" as the number format.
            return FormatFileSize(size, null, null, IsCeiling);
        }

        /// <summary>
        /// format and return the file size.
        /// </summary>
        /// <param name="size">file size in long</param>
        /// <param name="byteName"> null. </param>
        /// <param name="numberFormat"> number format. </param>
        /// <param name="isceiling"> if true return as the file size with K character; if false return as 2 bytes file size.</param>
        /// <param name="formatProvider"> </param>
        /// <returns> returns the formatted file size. </returns>
        public string FormatFileSize(double size, string byteName, string numberFormat, bool isceiling, IFormatProvider formatProvider = null)
        {
            // Negative sizes give "0 B"; zero goes through the normal path and gives "0.00 B", or
            // "0 B" when rounding up.
            if (size < 0)
            {
                return "0 B";//No Data.
            }

            if (byteName == null)
            {
                byteName = "B";
            }

            if (string.IsNullOrEmpty(numberFormat))
            {
                numberFormat = "N2";
            }

            double value = size;
            string large = null;

            // Only one scaling step: values of 1024 or more are shown in K, so 5 MiB appears as
            // "5120.00 KB".
            if (value >= (1024))
            {
                value /= (1024);
                large = "K";
            }

            if (large != null)
            {
                large = " " + large;
            }
            if (isceiling)
            {
                // Math.Ceiling rounds up, so 1025 bytes show as "2 KB" and a speed of 0.4 B/s as
                // "1 B".
                return string.Format(formatProvider, "{0}" + large + byteName, Math.Ceiling(value));
            }
            else
            {
                return string.Format(formatProvider, "{0:" + numberFormat + "}" + large + byteName, value);
            }
        }

        /// <summary>
        /// Format the file size into Bytes
        /// </summary>
        /// <param name="Size">As_appeared_in_the_dir_dialog</param>
        /// <returns>As_a_byte</returns>
        public string FormatFileSizetoBytes(string Size)
        {
            // Reverses the label form: "1.50 KB" loses its B, splits into "1.50" and "K" and
            // becomes 1.5 × 1024 = "1536"; "512 B" becomes "512". Any unit other than K leaves the
            // number unscaled.
            try
            {
                Size = Size.Replace('B', ' ').Trim();
                string[] sizearray = Size.Split(' ');
                double value = Convert.ToDouble(sizearray[0]);
                if (value < 0)
                {

                    throw new ArgumentException(null, "size");
                }
                var finalSize = value;
                if (sizearray.Count() < 2)
                {
                    Math.Ceiling(finalSize).ToString();
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(sizearray[1]))
                    {
                        return Math.Ceiling(finalSize).ToString();
                    }

                    if (sizearray[1].ToUpper() == "K")
                    {
                        finalSize = value * (1024);
                    }
                }

                return Math.Ceiling(finalSize).ToString();
            }
            catch (Exception ex)
            {
                log.Error("Exception captured in FileTransferOperation: FormatFileSizetoBytes(): " + ex.Message);
            }
            // Reached only after an exception; it returns the input with B replaced and trimmed,
            // not the original text.
            return Size;
        }

        /// <summary>
        /// This function will Create a new folder in Device.
        /// </summary>
        /// <param name="DirName"> directory name. </param>
        /// <param name="isSoftwareUpgrade"> is software upgrade or not. </param>
        /// <returns> Boolean value(True / False) </returns>
        public bool CreatedFolderInDevice(string DirName, bool isSoftwareUpgrade)
        {
            // Folder creation on devices that are not JFile devices: wait on
            // FileExceptionRegister, write BlindUnitCommand 7 with the path, wait on the register
            // again, then close with 32770. The MVD direct-connect types use JFile command 17
            // instead.
            try
            {
                ItemValue ivIntValue = new ItemValue();
                ItemResult WriteResult;
                DiagnosticInfo info;
                var valArray = new Dictionary<string, object>();
                if (Device.Identity.DeviceTypeCode == TransmitterType.MVD_DIRECT_CONNECT
                    || Device.Identity.DeviceTypeCode == TransmitterType.MVD_DC_ATEX)
                {
                    return CreateOrDeleteDirectory4700Device(DirName, 17);
                }

                // Pending dispatcher work is processed here only for RFT9732 during a software
                // update.
                if (Device.Identity.DeviceTypeCode == TransmitterType.RFT9732 & isSoftwareUpgrade)
                {
                    DispatcherHelper.DoEvents();
                }

                GetException("FileExceptionRegister");

                ivIntValue = new ItemValue("WriteFileBytesHeader");
                valArray["DirName"] = DirName;
                valArray["BlindUnitCommand"] = 7;
                ivIntValue.Value = valArray;
                if (!StatusCode.IsGood(Device.Write(new OperationContext(), ivIntValue, out WriteResult, out info)))
                {
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("FolderCreateEror"); // "Creating folder failed.";
                    return false;
                }

                GetException("FileExceptionRegister");

                // fileException holds the value GetException just stored, so this test depends on
                // the call directly above it.
                if (fileException == FileException.ERR_NoError)
                {
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("FolderCreatedSuccessfully");// "Folder created successfully.";
                }
                else
                {
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("FolderCreateEror");// "Creating folder failed.";
                    Device.Write("BlindUnitCommand", 32770);
                    GetException("FileExceptionRegister");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // After an exception the method falls through to the close sequence and returns
                // true.
                log.Error<Exception>("Failed to perform file Create operation", ex);
            }
            Device.Write("BlindUnitCommand", 32770);
            GetException("FileExceptionRegister");
            return true;
        }


        /// <summary>
        /// This method will create / delete the directory.
        /// </summary>
        /// <param name="DirName"> Directory name. </param>
        /// <param name="cmdCode"> Command code. </param>
        /// <returns> Boolean value. </returns>
        public bool CreateOrDeleteDirectory4700Device(string DirName, int cmdCode)
        {
            // Command 17 creates a directory and any other code is sent as given; DeleteDirectory
            // passes 10. The result is false only when the write fails; a good write returns true
            // even when the coil or reply is not good.
            List<SDCardTreeViewItem> DirectoryContentsList = new List<SDCardTreeViewItem>();

            ItemValue ivHandle = new ItemValue("JFileRequestHandler");

            ItemResult WriteResult;
            DiagnosticInfo info;

            Dictionary<string, object> ivIntValue = new Dictionary<string, object>();
            ivIntValue["Command"] = cmdCode;
            ivIntValue["Argument_1"] = 0;
            ivIntValue["Argument_2"] = 0;
            ivIntValue["Data"] = DirName;
            ivHandle.Value = ivIntValue;

            Thread.Sleep(1);

            if (StatusCode.IsGood(Device.Write(new OperationContext(), ivHandle, out WriteResult, out info)))
            {

                object resmess;
                if (this.WaitForRespRdy() && StatusCode.IsGood(Device.Read("JFile_StatusRequest", out resmess)))
                {
                    if (resmess != null)
                    {
                        // Creation stores an empty listing for the new path, so later lookups find
                        // it without a device read.
                        if (cmdCode == 17)
                        {
                            this.LstSdCarStatus = Device.ResourceProvider.GetString("FolderCreatedSuccessfully");// "Folder created successfully.";
                            DicSDCardTreeView[DirName] = new List<SDCardTreeViewItem>();
                        }
                        else
                        {
                            ProlinkMessageBox.Show(String.Format(Device.ResourceProvider.GetString("DirectoryDeletedSuccessfully")+" \n " +
                                DateTime.Now.ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk));
                            this.LstSdCarStatus = Device.ResourceProvider.GetString("DeleteDerectoryComplted");
                            // The parent comes from Path.GetDirectoryName, e.g. "a:\logs\old"
                            // gives "a:\logs", and that parent is walked again after the tree
                            // collection has been replaced with an empty one.
                            string pdir = (new DirectoryInfo(Path.GetDirectoryName(DirName))).FullName;

                            _SDcardTreeViewitemCollection = new ObservableCollection<TreeViewItem>();
                            SearchDirectoryContent(pdir + "\\", true, DirectoryContentsList);
                        }

                        return true;
                    }
                }
            }
            else
            {
                if (cmdCode == 17)
                {
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("FolderCreateEror");// "Creating folder failed.";
                }
                else
                {
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("DeleteDerectoryWithError");
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// This function will delete a file in Device.
        /// </summary>
        /// <param name="DirName"> Directory name. </param>
        /// <param name="FileName"> File name. </param>
        /// <returns> Boolean value(True / False) </returns>
        public bool DeleteFile(string DirName, string FileName)
        {
            // Delete on devices that are not JFile devices: BlindUnitCommand 4 with directory and
            // name, then a wait on the register and the 32770 close. JFile devices go to
            // Delete4700DeviceFiles, and the 24-character checks apply to each part except on the
            // MVD direct-connect types.
            try
            {
                this.LstSdCarStatus = Device.ResourceProvider.GetString("StartDeleteFile") + FileName;

                GetException("FileExceptionRegister");

                ItemValue ivIntValue = new ItemValue("WriteFileBytesHeader");
                if (Device.Identity.DeviceTypeCode != TransmitterType.MVD_DIRECT_CONNECT
                    && Device.Identity.DeviceTypeCode != TransmitterType.MVD_DC_ATEX)
                {
                    // A length refusal returns false without a status line and without the close
                    // sequence.
                    if (!ValidateFilePath(DirName, FileName))
                    {
                        return false;
                    }
                }

                if (Device.IsJFileDevice)
                {
                    return Delete4700DeviceFiles(DirName, FileName);
                }               

                ItemResult WriteResult;
                DiagnosticInfo info;
                var valArray = new Dictionary<string, object>();
                valArray["FileName"] = FileName;
                valArray["DirName"] = DirName;
                valArray["BlindUnitCommand"] = 4;
                ivIntValue.Value = valArray;
                if (!StatusCode.IsGood(Device.Write(new OperationContext(), ivIntValue, out WriteResult, out info)))
                {
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("FileDeleteEror");// "File not deleted due to some error.";
                    return false;
                }

                GetException("FileExceptionRegister");

                if (fileException == FileException.ERR_NoError)
                {
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("FileDeletedSuccessfully");// "File deleted successfully.";
                }
                else
                {
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("FileNotDeletedSuccessfully");// "File not deleted.";
                    Device.Write("BlindUnitCommand", 32770);
                    GetException("FileExceptionRegister");
                    return false;
                }
            }
            catch (Exception ex)
            {
                // After an exception the method falls through to the close sequence and returns
                // true.
                log.Error<Exception>("Failed to perform file delete operation", ex);
            }
            Device.Write("BlindUnitCommand", 32770);
            GetException("FileExceptionRegister");
            return true;
        }

        /// <summary>
        /// Delete the files or folder
        /// </summary>
        /// <param name="DirName"></param>
        /// <param name="FileName"></param>
        /// <returns></returns>
        private bool Delete4700DeviceFiles(string DirName, string FileName)
        {

            // Command 9 carries DirName and FileName joined without a separator, so DirName must
            // end with a backslash; the callers here pass forms such as "a:\boot\".
            ItemValue ivHandle = new ItemValue("JFileRequestHandler");

            Dictionary<string, object> ivIntValue = new Dictionary<string, object>();
            ivIntValue["Command"] = 9;
            ivIntValue["Argument_1"] = 0;
            ivIntValue["Argument_2"] = 0;
            ivIntValue["Data"] = DirName + FileName;
            ivHandle.Value = ivIntValue;

            ItemResult WriteResult;
            DiagnosticInfo info;

            if (StatusCode.IsGood(Device.Write(new OperationContext(), ivHandle, out WriteResult, out info)))
            {
                Thread.Sleep(1);
                object val;
                Device.Read("JFileCoilResponse", out val);

                object resmess;
                if (StatusCode.IsGood(Device.Read("JFile_StatusRequest", out resmess)))
                {
                    if (resmess != null)
                    {
                        byte[] statMsg = resmess as byte[];
                        // Result code 40 at byte 2 counts as deleted; any other code, or a failed
                        // write or read, reports the file as not deleted.
                        if (statMsg[2] == 40)
                        {
                            this.LstSdCarStatus = Device.ResourceProvider.GetString("FileDeletedSuccessfully");// "File deleted successfully.";
                            return true;
                        }
                        else
                        {
                            this.LstSdCarStatus = Device.ResourceProvider.GetString("FileNotDeletedSuccessfully");// "File not deleted.";
                            return false;
                        }

                    }
                }
            }

            this.LstSdCarStatus = Device.ResourceProvider.GetString("FileNotDeletedSuccessfully");// "File not deleted.";
            return false;
        }

        /// <summary>
        /// This function will collection of multiple file details.
        /// </summary>
        /// <param name="SDCardPath"></param>
        /// <param name="lstSDcardtreeviewitems"></param>
        /// <param name="DicLstSDCardsItems"></param>
        /// <param name="createfolder"></param>
        /// <returns></returns>
        private uint collectionmultiplefiles(string SDCardPath, List<SDCardTreeViewItem> lstSDcardtreeviewitems,
                                              Dictionary<string, Dictionary<string, uint>> DicLstSDCardsItems, bool createfolder)
        {
            // Flattens a selection into DicLstSDCardsItems and returns the byte total. Folders are
            // expanded only through DicSDCardTreeView, so a folder never listed adds nothing.
            // Files inside folders are keyed by full device path, top-level files by name alone,
            // each mapping to a one-entry name and size map.
            uint Totalfilesize = 0;

            foreach (SDCardTreeViewItem sdTreeView in lstSDcardtreeviewitems)
            {
                string fileFolder = (Device.ResourceProvider.GetString("Filefolder"));
                // On RFT9732 and RFT9739 over the Modbus TCP connection type, files under a:\boot
                // and a:\web outside the allowed names are skipped; on the serial connection types
                // only the a:\web rule applies.
                if ((Device.Identity.DeviceTypeCode == TransmitterType.RFT9732 || Device.Identity.DeviceTypeCode == TransmitterType.RFT9739) &&
                    Device.Identity.ConnectionType == "galravio.modbus.serial.tcp")
                {
                    if (sdTreeView.FileName != null)
                    {
                        if (SDCardPath.ToLower().StartsWith("a:\\boot") && sdTreeView.FileName.ToLower() != "zenbelioeds.zip"
                            && sdTreeView.FileName.ToLower() != "zenbeliogsd.zip" && sdTreeView.FileName.ToLower() != "supportcontact.pdf")
                        {
                            continue;
                        }
                        if (SDCardPath.ToLower().StartsWith("a:\\web") && sdTreeView.FileName.ToLower() != "galravio-ecc-key.cer"
                            && sdTreeView.FileName.ToLower() != "galravio-ecc-cert.cer"
                            && sdTreeView.FileName.ToLower() != "galravio-ecc-key2.cer" && sdTreeView.FileName.ToLower() != "galravio-ecc-cert2.cer")
                        {
                            continue;
                        }
                    }
                }
                else if ((Device.Identity.DeviceTypeCode == TransmitterType.RFT9739 || Device.Identity.DeviceTypeCode == TransmitterType.RFT9732) &&
                  (Device.Identity.ConnectionType == "galravio.hart.serial.rs485"
                  || Device.Identity.ConnectionType == "galravio.modbus.serial.ascii"
                  || Device.Identity.ConnectionType == "galravio.modbus.serial.rtu"))
                {
                    if (sdTreeView.FileName != null)
                    {
                        if (SDCardPath.ToLower().StartsWith("a:\\web") && sdTreeView.FileName.ToLower() != "galravio-ecc-cert.cer"
                            && sdTreeView.FileName.ToLower() != "galravio-ecc-cert2.cer"
                            && sdTreeView.FileName.ToLower() != "galravio-ecc-key.cer" && sdTreeView.FileName.ToLower() != "galravio-ecc-key2.cer")
                        {
                            continue;
                        }
                    }
                }

                // Folders are recognized by comparing Type with the localized folder text
                // CreateSDCardTreeViewItem sets.
                if (sdTreeView.Type == fileFolder)
                {
                    string newSDCardPath = SDCardPath + "\\" + sdTreeView.FileName;
                    // The child key is parent, backslash and name, matching the keys
                    // ReadRootDirectoryInfo and ReadCompleteDirectoryInfo write; a selection path
                    // ending in a backslash would not match them.
                    if (DicSDCardTreeView.ContainsKey(newSDCardPath))
                    {
                        List<SDCardTreeViewItem> dicLstSDCardTreeViewItems = DicSDCardTreeView[newSDCardPath];
                        Totalfilesize += collectionmultiplefiles(newSDCardPath, dicLstSDCardTreeViewItems, DicLstSDCardsItems, true);
                    }
                }
                else
                {
                    Dictionary<string, uint> dicLstSDCardsItemsTemp = new Dictionary<string, uint>();
                    dicLstSDCardsItemsTemp[sdTreeView.FileName] = sdTreeView.FileSizeInBytes;
                    // For HEX files on the MVD direct-connect types, the size added to the total
                    // is scaled by 3 × 1.125 = 3.375, e.g. 1000 bytes count as 3375; the stored
                    // per-file size stays the raw value.
                    Totalfilesize += (Device.Identity.DeviceTypeCode == TransmitterType.MVD_DIRECT_CONNECT ||
                        Device.Identity.DeviceTypeCode == TransmitterType.MVD_DC_ATEX) && sdTreeView.Type == "HEX File"
                                          ? (uint)((sdTreeView.FileSizeInBytes * 3) * 1.125) : sdTreeView.FileSizeInBytes;

                    // When a key equal to the directory path itself already exists, the file joins
                    // that key's map; otherwise it gets its own key.
                    if (DicLstSDCardsItems.ContainsKey(SDCardPath))
                    {
                        Dictionary<string, uint> tempDicLstSDCardsItems = DicLstSDCardsItems[SDCardPath];
                        if (createfolder)
                        {
                            tempDicLstSDCardsItems[SDCardPath + "\\" + sdTreeView.FileName] = sdTreeView.FileSizeInBytes;
                        }
                        else
                        {
                            tempDicLstSDCardsItems[sdTreeView.FileName] = sdTreeView.FileSizeInBytes;
                        }
                    }
                    else
                    {
                        if (createfolder)
                        {
                            DicLstSDCardsItems[SDCardPath + "\\" + sdTreeView.FileName] = dicLstSDCardsItemsTemp;
                        }
                        else
                        {
                            DicLstSDCardsItems[sdTreeView.FileName] = dicLstSDCardsItemsTemp;
                        }
                    }
                }
            }
            return Totalfilesize;
        }

        /// <summary>
        /// Method to collect the details of multiple files.
        /// </summary>
        /// <param name="SCCardFilePath"> Selected SDCard file device path.</param>
        /// <param name="SystemFilePath"> Given System file path.</param>
        /// <param name="lstSDcardtreeviewitems"> List of treeView items.</param>
        /// <param name="DeleteAfterTransfer"> Whether to delete the Files after Transfer</param>
        public void ReadMultipleFile(string SCCardFilePath, string SystemFilePath, 
            List<SDCardTreeViewItem> lstSDcardtreeviewitems, bool DeleteAfterTransfer)
        {
            #region Commands Description
            //    SystemFilePath :          File path of the device. ex : a:\ 
            //    scCardFilePath :          SDCard File path of the device. ex : a:\ 
            //    DicLstSDCardsItems :      Destionary reference object of the device files in the selected SDCard File path.
            //    BlindUnitCommand :       Blind UI Command 
            //    TotalFileSize :          Total File Size for File Transfer Operation. 
            #endregion Commands Description

            try
            {
                // Read without the external process: resets per-transfer state, refuses a
                // directory path over 24 characters, flattens the selection, sends one
                // ReadMultipleFileFromDevice write carrying the whole plan, then starts
                // ReadMultipleBytes to follow the device's progress items.
                IsReadOperation = true;
                _DirName = SCCardFilePath;
                this.Systempath = SystemFilePath;
                resultcollection = new ItemValueResultCollection();
                stringbuilder.Clear();
                fileException = FileException.ERR_NoError;

                var WriteFileBytesHeader = new ItemValue("ReadMultipleFileFromDevice");
                if (!ValidateFilePath(SCCardFilePath))
                {
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("FilePathLengthLimitException") + " " + SCCardFilePath;
                    return;
                }
                this.LstSdCarStatus = Device.ResourceProvider.GetString("StartReadSDCardContent") + " " + SCCardFilePath;

                ItemResult WriteResult;
                DiagnosticInfo info;
                var valArray = new Dictionary<string, object>();
                Dictionary<string, Dictionary<string, uint>> DicLstSDCardsItems = new Dictionary<string, Dictionary<string, uint>>();
                // Computed before the write, because the same total is sent with the request.
                TotalFileSize = collectionmultiplefiles(SCCardFilePath, lstSDcardtreeviewitems, DicLstSDCardsItems, false);
                valArray["SystemFilePath"] = SystemFilePath;
                valArray["SCCardFilePath"] = SCCardFilePath;
                valArray["DicLstSDCardsItems"] = DicLstSDCardsItems;
                valArray["BlindUnitCommand"] = 2;
                valArray["TotalFileSize"] = TotalFileSize;
                valArray["DeleteAfterTransfer"] = DeleteAfterTransfer;

                WriteFileBytesHeader.Value = valArray;

                if (!StatusCode.IsGood(Device.Write(new OperationContext(), WriteFileBytesHeader, out WriteResult, out info)))
                {
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("FileTransferEror");// "File transfer error.";
                    return;
                }
                // The monitor is a highest-priority background thread, so it does not keep the
                // process alive at exit.
                ReadThread = new Thread(new ThreadStart(this.ReadMultipleBytes));
                ReadThread.Priority = ThreadPriority.Highest;
                ReadThread.IsBackground = true;
                ReadThread.Start();
            }
            catch (Exception ex)
            {
                log.Error<Exception>("Failed to perform File read operation", ex);
            }
        }

       
        /// <summary>
        /// Method to collect the details of multiple files.
        /// </summary>
        /// <param name="SCCardFilePath"> Selected SDCard file device path.</param>
        /// <param name="SystemFilePath"> Given System file path.</param>
        /// <param name="lstSDcardtreeviewitems"> List of treeView items.</param>
        /// <param name="DeleteAfterTransfer"> Whether to delete the Files after Transfer</param>
        /// <param name="isMCAlertHistory"> Whether the system path is the complete target file path.</param>
        public void ReadMultipleFile_FileTransferApp(string SCCardFilePath, string SystemFilePath,
            List<SDCardTreeViewItem> lstSDcardtreeviewitems, bool DeleteAfterTransfer, bool isMCAlertHistory = false)
        {
            #region Commands Description
            //    SystemFilePath :          File path of the device. ex : a:\ 
            //    scCardFilePath :          SDCard File path of the device. ex : a:\ 
            //    DicLstSDCardsItems :      Destionary reference object of the device files in the selected SDCard File path.
            //    BlindUnitCommand :       Blind UI Command 
            //    TotalFileSize :          Total File Size for File Transfer Operation. 
            #endregion Commands Description

            try
            {
                // Builds the external process's job: each file becomes a numbered group of keys
                // (File1_SystemDir, File1_FileName, File1_FileSize, File1_SDCardDir and so on) in
                // Mode 2, then the process is started and ReadMultipleBytes_FileTransferApp
                // follows it. JFile devices skip the job and read in-process through
                // Read4700DeviceFilesToPC.
                IsReadOperation = true;
                _DirName = SCCardFilePath;
                this.Systempath = SystemFilePath;
                resultcollection = new ItemValueResultCollection();
                stringbuilder.Clear();
                fileException = FileException.ERR_NoError;

                this.LstSdCarStatus = Device.ResourceProvider.GetString("StartReadSDCardContent") + " " + SCCardFilePath;

                // The total is rebuilt from zero as the files are collected below.
                TotalFileSize = 0;
                FileTransferSettings.Initialize();
                FileTransferSettings.Mode = "2";
                FileTransferSettings.DeleteAfterTransfer = DeleteAfterTransfer ? "1" : "0";

                int value = 1;
                uint _TotalFileSize = 0;

                // IsFileOrFolderDownloadAllowed returns true after showing a refusal message, so
                // true ends the read here.
                if (Device.Identity.DeviceTypeCode != TransmitterType.MVD_DIRECT_CONNECT
                    && Device.Identity.DeviceTypeCode != TransmitterType.MVD_DC_ATEX
                    && IsFileOrFolderDownloadAllowed(SCCardFilePath, lstSDcardtreeviewitems))
                {                    
                   return;                    
                }

                if (Device.IsJFileDevice)
                {
                    try
                    {
                        Read4700DeviceFilesToPC(SCCardFilePath, SystemFilePath, lstSDcardtreeviewitems,isMCAlertHistory);
                    }
                    catch(Exception ex)
                    {
                        log.Error("Error while reading the file from 4700 device." + ex.Message);
                    }
                    return;
                }

                foreach (SDCardTreeViewItem sdTreeView in lstSDcardtreeviewitems)
                {
                    // Each selected item is flattened on its own, so its Path can be cut off the
                    // source keys below.
                    Dictionary<string, Dictionary<string, uint>> DicLstSDCardsItems = new Dictionary<string, Dictionary<string, uint>>();
                    List<SDCardTreeViewItem> tmplstSDcardtreeviewitems = new List<SDCardTreeViewItem>();
                    tmplstSDcardtreeviewitems.Add(sdTreeView);
                    TotalFileSize += collectionmultiplefiles(SCCardFilePath, tmplstSDcardtreeviewitems, DicLstSDCardsItems, false);

                    if (DicLstSDCardsItems != null && DicLstSDCardsItems.Count >= 1)
                    {
                        foreach (string SourcePath in DicLstSDCardsItems.Keys)
                        {
                            Dictionary<string, uint> FilenameWithSize = DicLstSDCardsItems[SourcePath];
                            foreach (string FileName in FilenameWithSize.Keys)
                            {
                                if (!string.IsNullOrWhiteSpace(FileName))
                                {
                                    _TotalFileSize = FilenameWithSize[FileName];
                                    string _SystemFilePath = SystemFilePath;
                                    string tempFilePath = SourcePath;
                                    // Removes the selected item's parent path plus one separator,
                                    // e.g. source "a:\logs\day1\f.csv" with item path "a:\logs"
                                    // leaves "day1\f.csv".
                                    if (sdTreeView.Path != null && SourcePath.Contains(sdTreeView.Path))
                                    {
                                        tempFilePath = SourcePath.Remove(0, sdTreeView.Path.Length + 1);
                                    }

                                    string[] tokenFilePath = tempFilePath.Split('\\');
                                    // Only nested files, whose remaining path has more than one
                                    // part, get a local folder rebuilt; top-level files keep the
                                    // chosen system folder and the current _DirName.
                                    if (tokenFilePath.Count() != 1 && tokenFilePath.Count() > 0)
                                    {
                                        // _DirName becomes the source path with the file name
                                        // taken out, e.g. "a:\logs\day1\f.csv" gives
                                        // "a:\logs\day1\".
                                        _DirName = SourcePath.Replace(FileName, "");

                                        //Fix if PL request Path will exceed the 24 Character limit in AW1600 device
                                        string FilePath = _DirName + FileName;
                                        bool IsPathLengthExceeds = false;
                                        if (!ValidateFilePath(_DirName))
                                        {
                                            IsPathLengthExceeds = true;
                                            this.LstSdCarStatus = Device.ResourceProvider.GetString("FilePathLengthLimitException") + " "
                                                + FilePath;
                                        }

                                        if (!ValidateFilePath(FileName))
                                        {
                                            IsPathLengthExceeds = true;
                                            this.LstSdCarStatus = Device.ResourceProvider.GetString(
                                                "FileNameLengthLimitException") + " " + FilePath;
                                        }

                                        // An over-long directory or name shows a message naming
                                        // the device family's limit, takes the file's size back
                                        // off the total and skips the file.
                                        if (IsPathLengthExceeds)
                                        {
                                            string TransmitterModelDescription = string.Empty;
                                            switch (Device.Identity.DeviceTypeCode)
                                            {
                                                case TransmitterType.RFT9732:
                                                    TransmitterModelDescription = Device.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                                                    break;
                                                case TransmitterType.MVD_DIRECT_CONNECT:
                                                case TransmitterType.MVD_DC_ATEX:
                                                    TransmitterModelDescription = Device.ResourceProvider.GetString("FileLengthExceedsDescription_4700");
                                                    break;
                                                default:
                                                    TransmitterModelDescription = Device.ResourceProvider.GetString("FileLengthExceedsDescription");
                                                    break;
                                            }
                                            ProlinkMessageBox.Show(Device.ResourceProvider.GetString("FileLengthExceedsError") + " " + FilePath + "\n"
                                                + TransmitterModelDescription);
                                            TotalFileSize -= _TotalFileSize;
                                            continue;
                                        }

                                        // Rebuilds the relative folders under the chosen folder
                                        // one level at a time: the "a:" token is skipped and the
                                        // walk stops at the file name. Example: tokens "day1" and
                                        // "f.csv" under "C:\out" create "C:\out\day1".
                                        foreach (string tokenFilePathTemp in tokenFilePath)
                                        {
                                            if (tokenFilePathTemp == "a:")
                                            {
                                                continue;
                                            }
                                            else if (tokenFilePathTemp == FileName)
                                            {
                                                break;
                                            }
                                            if (!_SystemFilePath.EndsWith("\\"))
                                            {
                                                _SystemFilePath = _SystemFilePath + "\\";
                                            }
                                            _SystemFilePath = _SystemFilePath + tokenFilePathTemp;
                                            // A level that resolves outside SystemFilePath, such
                                            // as one made from a ".." token, ends the walk before
                                            // any folder is created for it.
                                            if (!IsPathUnderFolder(SystemFilePath, _SystemFilePath))
                                            {
                                                break;
                                            }
                                            if (!System.IO.Directory.Exists(_SystemFilePath))
                                            {
                                                try
                                                {
                                                    System.IO.Directory.CreateDirectory(_SystemFilePath);
                                                }
                                                catch (Exception ex)
                                                {
                                                    log.Error("Exception captured in FileTransferOperation: ReadMultipleFile_FileTransferApp(): " + ex.Message);
                                                }
                                            }
                                        }
                                    }
                                    if (!_DirName.EndsWith("\\"))
                                    {
                                        _DirName = _DirName + "\\";
                                    }
                                    if (!_SystemFilePath.EndsWith("\\"))
                                    {
                                        _SystemFilePath = _SystemFilePath + "\\";
                                    }

                                    // The final local target must also resolve inside the chosen
                                    // folder; otherwise the file is left out of the job and its
                                    // size removed from the total.
                                    if (!IsPathUnderFolder(SystemFilePath, _SystemFilePath + FileName))
                                    {
                                        log.Error("File path reported by the device does not resolve inside the selected folder: " + SourcePath);
                                        TotalFileSize -= _TotalFileSize;
                                        continue;
                                    }

                                    //FileTransferSettings Input Item
                                    string Item = string.Format("File{0}_", value++);
                                    // Numbering starts at 1 and rises only for files that get this
                                    // far, so skipped files leave no gaps in the File{n}_ keys.
                                    FileTransferSettings.SetValue(FileTransferSettings.Section, Item + "SystemDir", _SystemFilePath);
                                    FileTransferSettings.SetValue(FileTransferSettings.Section, Item + "FileName", FileName);
                                    FileTransferSettings.SetValue(FileTransferSettings.Section, Item + "FileSize", _TotalFileSize.ToString());
                                    FileTransferSettings.SetValue(FileTransferSettings.Section, Item + "SDCardDir", _DirName);

                                    // When the operation is already flagged as cancelled, each
                                    // file is marked with DeleteFiles set to "1" in the job.
                                    if (IsOperationCancelled == true)
                                    {
                                        FileTransferSettings.SetValue(FileTransferSettings.Section, Item + "DeleteFiles", "1");
                                    }
                                }

                            }
                        }
                    }
                }

                // The total written to the job is the sum after skipped files were subtracted.
                FileTransferSettings.TotalSize = TotalFileSize.ToString();

                Thread.Sleep(100);

                // StartFileTranfserApp releases the device link and creates the pipes; the monitor
                // thread started next reads the receiver pipe, so it must start after this call.
                StartFileTranfserApp();
              
                ReadThread = new Thread(new ThreadStart(this.ReadMultipleBytes_FileTransferApp));
                ReadThread.Priority = ThreadPriority.Highest;
                ReadThread.IsBackground = true;
                ReadThread.Start();
            }
            catch (Exception ex)
            {
                log.Error<Exception>("Failed to perform File read operation", ex);
            }
        }

        /// <summary>
        /// Checks whether the given local path resolves inside the given folder.
        /// </summary>
        private static bool IsPathUnderFolder(string baseFolder, string path)
        {
            try
            {
                // Both paths are made absolute, the base gets exactly one trailing separator, and
                // the test is a case-insensitive prefix match; the added separator stops
                // "C:\outside" from matching base "C:\out". An empty base means the current
                // directory, and any exception counts as outside.
                string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Check is transferring the file or folder is allow or not.
        /// </summary>
        /// <param name="SCCardFilePath"> SD Card file path</param>
        /// <param name="lstSdCardTreeViewItem"> SD Card tree view item. </param>
        /// <returns> True if the transfer is restricted. </returns>
        public bool IsFileOrFolderDownloadAllowed(string SCCardFilePath, List<SDCardTreeViewItem> lstSdCardTreeViewItem)
        {
            List<SDCardTreeViewItem> DirectoryContentsList = new List<SDCardTreeViewItem>();

            // Only RFT9732 and RFT9739 are checked; every other device returns false at once.
            if (Device.Identity.DeviceTypeCode == TransmitterType.RFT9732
                || Device.Identity.DeviceTypeCode == TransmitterType.RFT9739)
            {
                foreach (SDCardTreeViewItem treeviewItem in lstSdCardTreeViewItem.Cast<SDCardTreeViewItem>()
                .Where(treeviewItem => !string.IsNullOrEmpty(treeviewItem.FileName)))
                {
                    // Each selected name is treated as the root-level folder "a:\name". When it is
                    // not cached, RFT9739 at revision 268 or later, except 280 to 282 and 290 to
                    // 292, walks it through the JFile walk into a local list.
                    string newDirName = "a:\\" + treeviewItem.FileName;

                    if (!DicSDCardTreeView.ContainsKey(newDirName) && Device.Identity.DeviceTypeCode == TransmitterType.RFT9739 &&
                        Device.Identity.SoftwareRevision != 280 && Device.Identity.SoftwareRevision != 281 && Device.Identity.SoftwareRevision != 282 && 
                        Device.Identity.SoftwareRevision != 290 && Device.Identity.SoftwareRevision != 291 && 
                        Device.Identity.SoftwareRevision != 292 && Device.Identity.SoftwareRevision >= 268)
                    {
                        Read4700DirectoryContents(newDirName, DirectoryContentsList);
                    }

                    // Under a:\boot over the Modbus TCP connection type, any name outside
                    // BootFolderTransferItems refuses the whole selection.
                    if (Device.Identity.ConnectionType == "galravio.modbus.serial.tcp"
                        && SCCardFilePath.ToLower().StartsWith("a:\\boot") 
                        && BootFolderTransferItems.Contains(treeviewItem.FileName.ToLower()) != true)
                    {
                        ProlinkMessageBox.Show(Device.ResourceProvider.GetString("AuthorityRestrictedModbusTCPOnly"), Device.ResourceProvider.GetString("ProLinkIII"),
                            MessageBoxButtons.Ok, MessageBoxImage.Warning);
                        return true;
                    }

                    // Under a:\web, on any connection, a name outside WebFolderTransferItems
                    // refuses the selection; the lists are lower-case and the name is lowered
                    // before lookup.
                    if (SCCardFilePath.ToLower().StartsWith("a:\\web") && WebFolderTransferItems.Contains(treeviewItem.FileName.ToLower()) != true)
                    {
                        ProlinkMessageBox.Show(Device.ResourceProvider.GetString("AuthorityRestricted"), Device.ResourceProvider.GetString("ProLinkIII"),
                            MessageBoxButtons.Ok, MessageBoxImage.Warning);
                        return true;
                    }

                    // At the root, selected boot and web folders only produce a notice and are not
                    // refused. Enumerable.Last throws when no cache key matches "a:\name" ignoring
                    // case, so these folders must have been listed before this check.
                    if (SCCardFilePath == "a:" && treeviewItem.Type.ToLower() == "file folder")
                    {
                        var listViewItemByName = DicSDCardTreeView.Last(i => i.Key.Equals(string.Format("a:\\{0}", treeviewItem.FileName), StringComparison.InvariantCultureIgnoreCase));

                        if (treeviewItem.FileName.ToLower() == "boot")
                        {
                            if (listViewItemByName.Value.Select(x => x.FileName.ToLower()).Intersect(BootFolderTransferItems).Any()
                                && Device.Identity.ConnectionType == "galravio.modbus.serial.tcp")
                            {
                                ProlinkMessageBox.Show(Device.ResourceProvider.GetString("BootTCPAuthorityRestricted"), Device.ResourceProvider.GetString("ProLinkIII"),
                               MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                                continue;
                            }
                        }


                        if (treeviewItem.FileName.ToLower() == "web")
                        {
                            if (listViewItemByName.Value.Select(x => x.FileName.ToLower()).Intersect(WebFolderTransferItems).Any())
                            {
                                ProlinkMessageBox.Show(Device.ResourceProvider.GetString("WebAuthorityRestricted"), Device.ResourceProvider.GetString("ProLinkIII"),
                                MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Method to create thread to read the device files
        /// </summary>
        /// <param name="SCCardFilePath"></param>
        /// <param name="SystemFilePath"></param>
        /// <param name="lstSDcardtreeviewitems"></param>
        /// <param name="isMCAlertHistory"></param>
        public void Read4700DeviceFilesToPC(string SCCardFilePath, string SystemFilePath,
           List<SDCardTreeViewItem> lstSDcardtreeviewitems,bool isMCAlertHistory)
        {
            // Runs Read4700Files on a highest-priority background thread and returns at once; the
            // thread is not kept, so stopping it goes through IsOperationCancelled.
            Thread thread4700 = new Thread(delegate (object readThread)
            {
                Read4700Files(SCCardFilePath, SystemFilePath, lstSDcardtreeviewitems, isMCAlertHistory);
            })
            {
                Priority = ThreadPriority.Highest,
                IsBackground = true
            };
            thread4700.Start();
            
        }

        /// <summary>
        /// Method to read files from device.
        /// </summary>
        /// <param name="SCCardFilePath"></param>
        /// <param name="SystemFilePath"></param>
        /// <param name="lstSDcardtreeviewitems"></param>
        /// <param name="isMCAlertHistory"></param>
        public void Read4700Files(string SCCardFilePath, string SystemFilePath,
            List<SDCardTreeViewItem> lstSDcardtreeviewitems,bool isMCAlertHistory)
        {
            // In-process JFile read: for each selected entry a local file is created and a state
            // machine runs READY, SET_DIRECTORY, WAIT_R0623, CHECK_RESPONSE, and then WAIT_R0609
            // or CHECK_ACCESS. Each failure decrements errorTimeout, which starts at 1400 per
            // file, and the loop ends at zero, at end of data or on cancel.
            int BytesReceived = 0;
            uint nextSegment = 0;
            bool firstStatus = true;
            double totalBytesRead = 0;
            IsOperationCancelled = false;
            IsFileTransferOperationinProgress = true;
            IsFileTransferOperationStarted = true;
            IsFileTransferOperationcompleted = false;
            ProgressBarVisibility = Visibility.Visible;
            ItemTransferStatusVisibility = Visibility.Visible;
            fileTransferStatus = FileTransferStatus.None;

            StatusCode status = StatusCode.Bad;
            int offset = 0;
            double avgSpeed = 0;
            string remainingTime = string.Empty;
            int fileTransferedPrevious = 0;
            ItemTransferStatus = string.Empty;
            AllFilesItemTransferStatus = String.Empty;

            ItemValue ivHandle = new ItemValue("JFileRequestHandler");
            Dictionary<string, object> ivIntValue = new Dictionary<string, object>();
            string str = string.Empty;
            Stopwatch stopWatch = new Stopwatch();
            Dictionary<string, Dictionary<string, uint>> DicLstSDCardsItems = new Dictionary<string, Dictionary<string, uint>>();

            // The protocol writes in this method go through this JFileRequestWriteHandler over the
            // data source rather than Device.Write; reads still use Device.Read.
            JFileRequestWriteHandler obj4700 = new JFileRequestWriteHandler(Device.DataSource as ModbusDataSource);
            
            if (SCCardFilePath.Contains("Config") && lstSDcardtreeviewitems.Count == 1)
            {
                this.ProgressBarValue = 0;
            }
            
            foreach (SDCardTreeViewItem sdTreeView in lstSDcardtreeviewitems)
            {
                // Fixed 236-byte window: each data reply carries up to 236 bytes from offset 10,
                // and a block shorter than that ends the file.
                byte[] fivehundredbytes = new byte[236];
                byte[] readBytes;
                uint BlockNumber = 0u;
                uint savedBlock = 0u;

                ivHandle = new ItemValue("JFileRequestHandler");
                ivIntValue.Clear();

                ItemResult writeResult;
                DiagnosticInfo info;
                object val;
                JFILE_STATE state = JFILE_STATE.READY;
                int status_msg = 0;
                int ackBlockNumber = 0;
                int comple_msg = 0;
                int bufferLength = 0;
                // The CRC starts from UInt32.MaxValue for each file and is carried from block to
                // block.
                uint FileTransferedBytes = UInt32.MaxValue;
                string FileName = string.Empty;
                int errorTimeout = 1400;
                bool EndOfTransaction = false;

                FileName = sdTreeView.FileName;
                // For alert-history reads SystemFilePath is the whole target file, so no backslash
                // is added and the device name is not appended below.
                if (!isMCAlertHistory)
                {
                    SystemFilePath = !SystemFilePath.EndsWith("\\") ? SystemFilePath + "\\" : SystemFilePath;
                }

                // For every file except raw_his_data.bin the total comes from the selection: with
                // one item the flattened size is added to the running total, with several the
                // total is replaced by the full selection's size on each pass.
                if (FileName != "raw_his_data.bin")
                {
                    if (lstSDcardtreeviewitems.Count == 1)
                    {
                        TotalFileSize = TotalFileSize + collectionmultiplefiles(SCCardFilePath, lstSDcardtreeviewitems, DicLstSDCardsItems, false);
                    }
                    else
                    {
                        TotalFileSize = collectionmultiplefiles(SCCardFilePath, lstSDcardtreeviewitems, DicLstSDCardsItems, false);
                    }
                }
                else
                {
                    Thread.Sleep(BaudRateEnch4700() ? 1 : 1000);
                    // The raw history file takes its total from EDCTotalFileSize, kept to 30
                    // percent in whole hundreds, e.g. 12345 gives 123 × 30 = 3690; the sleep
                    // before the read is 1 ms on fast links and 1 s otherwise.
                    TotalFileSize = Device.ReadValue<uint>("EDCTotalFileSize");
                    TotalFileSize = TotalFileSize / 100 * 30;
                }
                str = isMCAlertHistory ? SystemFilePath : SystemFilePath + FileName;
                // A device name that resolves outside the chosen folder is skipped with a log
                // line; alert-history reads skip this test because their target is given whole.
                if (!isMCAlertHistory && !IsPathUnderFolder(SystemFilePath, str))
                {
                    log.Error("File name reported by the device does not resolve inside the selected folder: " + FileName);
                    continue;
                }
                log.Info("File Read = " + str);
                CurrentFileTransferName = string.Format(Device.ResourceProvider.GetString("CurrentFileTransfer"), FileName);
               
                try
                {
                    // FileMode.Create truncates an existing file of the same name, and
                    // FileShare.None keeps other handles off it until the using block ends.
                    using (fileStreamRead4700 = new FileStream(str, FileMode.Create, FileAccess.Write,FileShare.None))
                    {
                        //timestamp to calculate transfer speed
                        stopWatch.Start();
                        fileTransferStatus = FileTransferStatus.InProgress;
                        while (!IsOperationCancelled && (errorTimeout > 0 && !EndOfTransaction))
                        {

                            log.Info("JFILE_STATE = " + state.ToString());
                            switch (state)
                            {
                                case JFILE_STATE.READY:   //Application is Ready to do the operation => Read Request

                                    state = JFILE_STATE.SET_DIRECTORY;                                    
                                    break;
                                case JFILE_STATE.SET_DIRECTORY:

                                    // Command 1 with argument 114 carries the file's device path,
                                    // built as _DirName, a backslash and the name, so _DirName
                                    // must be the entry's directory without a trailing backslash.
                                    ivIntValue["Command"] = 1;
                                    ivIntValue["Argument_1"] = 114;
                                    ivIntValue["Argument_2"] = 0;
                                    ivIntValue["Data"] = _DirName + @"\" + FileName;
                                    ivHandle.Value = ivIntValue;
                                    status = obj4700.Write(
                                       new OperationContext(), ivHandle, out writeResult, out info);
                                    if (StatusCode.IsGood(status))
                                    {
                                        state = JFILE_STATE.WAIT_R0623;
                                    }
                                    else
                                    {
                                        log.Error("Write failed, errorTimeout = " + errorTimeout.ToString());
                                        errorTimeout--;
                                    }
                                    break;
                                case JFILE_STATE.WAIT_R0623:

                                    if (this.WaitForRespRdy())
                                    {
                                        state = JFILE_STATE.CHECK_RESPONSE;
                                    }
                                    else
                                    {
                                        log.Error("Waiting for Coil response 609 : Failed");
                                        errorTimeout--;
                                    }
                                    break;

                                case JFILE_STATE.CHECK_RESPONSE:

                                    // While a later block number is pending (nextSegment ahead of
                                    // savedBlock) the status item is read, otherwise the data
                                    // item; both replies are parsed the same way below.
                                    if (nextSegment > savedBlock)
                                    {
                                        status = Device.Read("JFile_StatusRequest", out val); //read file status
                                    }
                                    else
                                    {
                                        status = Device.Read("JFile_ReadRequest", out val);
                                    }
                                    readBytes = val as byte[];

                                    if (StatusCode.IsGood(status))
                                    {
                                        status_msg = readBytes[0];
                                        // Reply type 3 is a data block: bytes 2 to 5 hold the
                                        // block number, byte 6 the byte count and the data starts
                                        // at offset 10. Type 16 with code 59 at byte 2 leads to
                                        // CHECK_ACCESS, code 60 just waits, and type 5 moves to
                                        // ERROR_SIGNAL, which no case here handles.
                                        if (status_msg == 3)
                                        {
                                            BlockNumber = BitConverter.ToUInt32(readBytes, 2);
                                            // A block is taken only when its number is one past
                                            // the last saved block, e.g. savedBlock 4 takes block
                                            // 5. Any other number is recorded in nextSegment and
                                            // sends the loop to WAIT_R0609 to ask for block
                                            // savedBlock + 1.
                                            if (savedBlock == (BlockNumber - 1))
                                            {
                                                BytesReceived = readBytes[6];
                                                offset = offset + BytesReceived;
                                                if(BytesReceived != 0)
                                                {
                                                    // Speed is this block's bytes over the time since
                                                    // the previous counted block, because the stopwatch
                                                    // restarts after each one.
                                                    stopWatch.Stop();
                                                    //Interval between each transfer
                                                    avgSpeed = BytesReceived / stopWatch.Elapsed.TotalSeconds;
                                                    if ((ProgressBarValue != 100))
                                                    {
                                                        if ((firstStatus || ProgressBarValue > fileTransferedPrevious))
                                                        {
                                                            // Remaining time is recomputed only on the first
                                                            // block or when the whole percentage has grown, e.g.
                                                            // 2048 bytes left at 512 B/s gives 4 s, shown as "0
                                                            // Minute(s), 4 Seconds ".
                                                            remainingTime = FormatDurationSeconds(Convert.ToInt32((long)(TotalFileSize - offset) / (long)avgSpeed));
                                                            firstStatus = false;
                                                            fileTransferedPrevious = ProgressBarValue;
                                                        }
                                                    }
                                                    AllFilesItemTransferStatus = ItemTransferStatus = CurrentFileTransferName + ", " + string.Format(
                                                   Device.ResourceProvider.GetString("FileTransferUpdate"), FormatFileSize((double)offset, true), FormatFileSize((double)TotalFileSize,
                                                   true), FormatFileSize(avgSpeed, false), remainingTime);
                                                    stopWatch.Restart();
                                                }                                               


                                                //write to file
                                                fileTransferStatus = FileTransferStatus.InProgress;
                                                
                                                try
                                                {
                                                    // The received bytes are written before the length
                                                    // test, so the final short block is saved too.
                                                    fileStreamRead4700.Write(readBytes, 10, BytesReceived);
                                                    #region Validate Empty Bytes
                                                    // Buffer.ByteLength of the 236-byte array is always
                                                    // 236, so the test compares BytesReceived with 236:
                                                    // a full block continues, a shorter one ends the
                                                    // transaction.
                                                    Buffer.BlockCopy(readBytes, 10, fivehundredbytes, 0, 236);

                                                    bufferLength = Buffer.ByteLength(fivehundredbytes);

                                                    if (bufferLength != BytesReceived)
                                                    {
                                                        log.Info("End of transaction.");
                                                        EndOfTransaction = true;
                                                    }
                                                    #endregion Validate Empty Bytes
                                                    else
                                                    {
                                                        savedBlock++;
                                                        totalBytesRead = totalBytesRead + bufferLength;
                                                        //calculate CRC
                                                        char[] chars = Encoding.ASCII.GetString(fivehundredbytes).ToCharArray();

                                                        // The running CRC of each full window is kept in
                                                        // FileTransferedBytes; this method does not send or
                                                        // compare it.
                                                        FileTransferedBytes = CRC32(chars, (uint)chars.Length, FileTransferedBytes);

                                                        // Progress counts full 236-byte windows against
                                                        // TotalFileSize, e.g. 10 windows (2360 bytes) of a
                                                        // 4720-byte total give 50.
                                                        double progressBarValue = (totalBytesRead / TotalFileSize);
                                                        ProgressBarValue = (int)(progressBarValue * 100);

                                                        // After a saved block the next step reads data
                                                        // again, unless a later block number was seen
                                                        // before, in which case the acknowledge step runs
                                                        // first.
                                                        if (nextSegment > savedBlock)
                                                            state = JFILE_STATE.WAIT_R0609;
                                                        else
                                                        {
                                                            state = JFILE_STATE.CHECK_RESPONSE;
                                                            log.Info("Read data from R7879.");
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    log.Error(string.Format("Exception occurred while writing the file = {0}, Excpetion Message = {1}",
                                                        SystemFilePath, ex.Message));
                                                    errorTimeout--;
                                                }
                                            }
                                            else
                                            {
                                                nextSegment = BlockNumber;
                                                log.Info(string.Format("Saved Block != blocknum. Saved Block = {0}, Block Num = {1}", savedBlock, BlockNumber));
                                                state = JFILE_STATE.WAIT_R0609;
                                                errorTimeout--;
                                            }
                        
                                        }
                                        else if (status_msg == 16)
                                        {
                                            comple_msg = readBytes[2];
                                            if (comple_msg == 59)
                                            {
                                                log.Info("File got closed");
                                                state = JFILE_STATE.CHECK_ACCESS;
                                            }
                                            else if (comple_msg == 60)
                                            {
                                                Thread.Sleep(1);
                                            }
                                        }
                                        else if (status_msg == 5)
                                        {
                                            log.Info("Error occurred.");
                                            state = JFILE_STATE.ERROR_SIGNAL;
                                        }
                                    }
                                    else
                                    {
                                        log.Info("Failed to write F7879");
                                        errorTimeout--;
                                    }
                                    break;
                                case JFILE_STATE.WAIT_R0609:

                                    // Command 19 asks for block savedBlock + 1 of the same path,
                                    // e.g. after 7 saved blocks it asks for 8, and the loop then
                                    // waits on the coil again.
                                    ackBlockNumber = (int)savedBlock + 1;
                                    ivIntValue["Command"] = 19;
                                    ivIntValue["Argument_1"] = ackBlockNumber;
                                    ivIntValue["Argument_2"] = 0;
                                    ivIntValue["Data"] = _DirName + @"\" + FileName;
                                    ivHandle.Value = ivIntValue;
                               
                                    status = obj4700.Write(
                                       new OperationContext(), ivHandle, out writeResult, out info);

                                    if (StatusCode.IsGood(status))
                                    {
                                        state = JFILE_STATE.WAIT_R0623;
                                    }
                                    else
                                    {
                                        log.Error("Write failed, errorTimeout = " + errorTimeout.ToString());
                                        errorTimeout--;
                                    }
                                    break;
                                case JFILE_STATE.CHECK_ACCESS:
                                    object statusValue;
                                    // A good status read ends the file at 100 percent; Close also
                                    // runs again at the end of the using block, and FileStream
                                    // allows closing twice.
                                    if (StatusCode.IsGood(Device.Read("JFile_StatusRequest", out statusValue)))
                                    {
                                        ProgressBarValue = 100;
                                        fileStreamRead4700.Close();
                                        EndOfTransaction = true;
                                    }
                                    else
                                    {
                                        log.Info("JF_READ_STATUS failed");
                                        errorTimeout--;
                                    }
                                    break;
                            }
                        }
                    }

                    if(IsOperationCancelled)
                    {
                        // On cancel, the last progress values go into the data source's cache and
                        // are read back into resultcollection, the status becomes Cancelled, the
                        // optional Cancel4700FileTransfer callback runs and the file loop stops.
                        // The in-progress flags stay set on this path.
                        ModbusDataSource ds = Device.DataSource as ModbusDataSource;
                        DiagnosticInfoCollection diag = new DiagnosticInfoCollection();
                        ds.SetDatatoCache("CurrentFileTransferName", FileName);
                        ds.SetDatatoCache("FileTransferedBytes", offset);
                        ds.SetDatatoCache("TotalFileSize", TotalFileSize);
                        ds.SetDatatoCache("FileTransferSpeed", avgSpeed);
                        ds.SetDatatoCache("FileTransferStatus", ItemTransferStatus);
                        Device.Read(new OperationContext(IOPriority.Normal), _fileTransferHeaders, out resultcollection, out diag);
                        fileTransferStatus = FileTransferStatus.Cancelled;
                        this.fileStreamRead4700.Close();
                        if (Cancel4700FileTransfer != null)
                        {
                            try
                            {
                                Cancel4700FileTransfer.Invoke();
                            }
                            catch(Exception ex)
                            {
                                log.Error<Exception>("Exception occurred in Read4700DeviceFileToPC().", ex);
                            }                                
                        }
                        break;
                    }                        
                }
                catch (Exception ex)
                {
                    // An exception on one file, for example when creating the local file, is
                    // logged and the loop moves on to the next file.
                    log.Error<Exception>("Exception occurred in Read4700DeviceFileToPC().", ex);
                }
            }
            // Completion is reported once after all files, only when not cancelled; the status is
            // Completed even when a file ended because errorTimeout reached zero.
            if (!IsOperationCancelled)
            {
                fileStreamRead4700?.Close();
                ProgressBarValue = 100;
                fileTransferStatus = FileTransferStatus.Completed;
                ItemTransferStatusVisibility = Visibility.Collapsed;
                ProgressBarVisibility = Visibility.Collapsed;
                IsFileTransferOperationinProgress = false;
                IsFileTransferOperationStarted = false;
                IsFileTransferOperationcompleted = true;
            }
        }

        /// <summary>
        /// This method writes the given files to the device.
        /// </summary>
        /// <param name="SCCardFilePath">Path of SD Card in device</param>
        /// <param name="SystemFilePath">Path of the file in computer</param>
        /// <param name="lstFileInfoitems">Files to be transferred</param>
        /// <param name="is5700ESoftwareUpdate">Whether the transfer is a software update</param>
        public void WriteFileTo4700Device(string SCCardFilePath, string SystemFilePath, List<FileInfo> lstFileInfoitems, bool is5700ESoftwareUpdate)
        {            

            // In-process JFile write: per file, SET_DIRECTORY sends command 2 with argument 119
            // and the device path, WAIT_R0623 waits on the coil, LOOP sends 236-byte blocks with
            // command 15, SEND_CRC sends command 16 once the file is exhausted, an empty block
            // follows, and WAIT_R0635 and CHECK_ACCESS read the result. Progress covers the whole
            // batch.
            int totalBytesCount = 0;
            int totalBytesRead = 0;
            bool firstStatus = true;
            IsOperationCancelled = false;
            IsFileTransferOperationinProgress = true;
            IsFileTransferOperationStarted = true;
            IsFileTransferOperationcompleted = false;
            ProgressBarVisibility = Visibility.Visible;
            ItemTransferStatusVisibility = Visibility.Visible;
            fileTransferStatus = FileTransferStatus.None;
            ItemResult WriteResult;
            DiagnosticInfo info;
            ItemValue ivHandle;
            int totalFileSize = 0;
            var BeforeSDCardFilePath = SCCardFilePath;
            CurrentFileTransferName = string.Empty;
            ItemTransferStatus = string.Empty;
            
            Stopwatch stopWatch = new Stopwatch();
            double avgSpeed = 0;
            string remainingTime = string.Empty;
            int fileTransferedPrevious = 0;
            float progressBarValue = 0;

            Dictionary<string, object> ivIntValue = new Dictionary<string, object>();
            Dictionary<string, object> ivWrValue = new Dictionary<string, object>();

            ////Calculate TotalFileSize of all selected Files to transfer
            foreach (FileInfo sdFileInfo in lstFileInfoitems)
            {
                // Sum of all selected files, the denominator for progress and remaining time
                // across the batch.
                totalFileSize = totalFileSize + (int)sdFileInfo.Length;
            }

            ////Read One File at a time
            try
            {
                stopWatch.Start();
                foreach (FileInfo sdFileInfo in lstFileInfoitems)
                {
                    if (IsOperationCancelled)
                    {
                        fileTransferStatus = FileTransferStatus.Cancelled;
                        break;
                    }
                    byte[] fivehundredbytes = new byte[236];
                    int bytesSent = 44;
                    int BlockNumber = 1;
                    ivIntValue.Clear();
                    ivWrValue.Clear();
                    uint FileTransferedBytes = UInt32.MaxValue;

                    bool success = true;
                    bool isSet9803 = false;
                    int errorTimeout = 1400;
                    bool s9803Empty = false;
                    JFILE_STATE state = JFILE_STATE.READY;

                    SystemFilePath = sdFileInfo.FullName;

                    //Matching system path with device path
                    List<string> pathSegment;
                    // For RFT9739 software updates, files from a folder containing "web" keep
                    // their path from the "web" segment on, e.g. "C:\pkg\web\lang\US\x.js" maps to
                    // "a:\web\lang\US\x.js"; all other files go straight into the given device
                    // folder.
                    if (sdFileInfo.DirectoryName.Contains("web") == true && Device.Identity.DeviceTypeCode == TransmitterType.RFT9739 
                        && is5700ESoftwareUpdate == true)
                    {
                        pathSegment = sdFileInfo.DirectoryName.Split('\\').ToList();
                        SCCardFilePath = "a:\\" + String.Join("\\", pathSegment.Skip(pathSegment.IndexOf("web")).Take((pathSegment.Count - pathSegment.IndexOf("web"))).ToList()) + "\\" + Path.GetFileName(SystemFilePath);
                    }
                    else
                    {
                        SCCardFilePath = BeforeSDCardFilePath + "\\" + Path.GetFileName(SystemFilePath);
                    }

                    // FileMode.Open needs the local file to exist; a missing file throws to the
                    // outer catch, which ends the whole batch as Failure.
                    using (fileStreamWrite4700 = new FileStream(SystemFilePath, FileMode.Open, FileAccess.Read))
                    {
                        while (!IsOperationCancelled && (errorTimeout > 0 && !s9803Empty))
                        {
                            log.Info("JFILE_STATE = " + state.ToString());
                            Thread.Sleep(1);
                            log.Info(string.Format("Bytes Read = {0}, Error Timeout = {1}, End Transaction = {2}", bytesSent, errorTimeout, s9803Empty));
                            
                            switch (state)
                            {
                                case JFILE_STATE.READY: //Application is Ready to do the operation => Write Request
                                    state = JFILE_STATE.SET_DIRECTORY;
                                    break;
                                case JFILE_STATE.SET_DIRECTORY:
                                    
                                    ivHandle = new ItemValue("JFileRequestHandler");
                                    ivIntValue["Command"] = 2;
                                    ivIntValue["Argument_1"] = 119;
                                    ivIntValue["Argument_2"] = 0;

                                    ivIntValue["Data"] = SCCardFilePath; 

                                    ivHandle.Value = ivIntValue;
                                    if (StatusCode.IsGood(Device.Write(
                                       new OperationContext(), ivHandle, out WriteResult, out info)))
                                    {
                                        state = JFILE_STATE.WAIT_R0623; 
                                    }
                                    else
                                    {
                                        log.Error("Write failed, errorTimeout = " + errorTimeout.ToString());
                                        errorTimeout--;
                                    }
                                    break;
                                case JFILE_STATE.WAIT_R0623:
                                    if (this.WaitForRespRdy())
                                    {
                                        state = JFILE_STATE.LOOP;
                                    }
                                    else
                                    {
                                        log.Error("Waiting for Coil response 609 : Failed");
                                        errorTimeout--;
                                    }
                                    break;
                                case JFILE_STATE.WAIT_R0635:
                                    if (this.WaitForRespRdy())
                                    {
                                        state = JFILE_STATE.CHECK_ACCESS;
                                    }
                                    else
                                    {
                                        log.Error("Waiting for Coil response 609 : Failed");
                                        errorTimeout--;
                                    }
                                    break;
                                case JFILE_STATE.SEND_CRC:
                                    
                                    // The CRC goes through JFileStatusHandler as command 16 with
                                    // argument 55; isSet9803 then records that it was sent, so the
                                    // next empty read is sent as a final block instead of another
                                    // CRC.
                                    ivHandle = new ItemValue("JFileStatusHandler");
                                    ivIntValue["Command"] = 16;
                                    ivIntValue["Argument_1"] = 55;
                                    ivIntValue["Argument_2"] = 0;
                                    ivIntValue["Data"] = FileTransferedBytes;
                                    ivHandle.Value = ivIntValue;

                                    if (StatusCode.IsGood(Device.Write(
                                       new OperationContext(), ivHandle, out WriteResult, out info)))
                                    {
                                        state = JFILE_STATE.LOOP;
                                        isSet9803 = true;
                                    }
                                    else
                                    {
                                        log.Error("Failed to send CRC value to R8125. CRC Value = " + FileTransferedBytes.ToString());
                                        errorTimeout--;
                                    }
                                    break;
                                case JFILE_STATE.LOOP:
                                    ivHandle = new ItemValue("JFileWriteFileHandler");
                                    ivWrValue["Command"] = 15;

                                    // A new block is read from the file only after a good send;
                                    // after a failed send the same buffer and block number go out
                                    // again.
                                    if(success)
                                    {
                                        bytesSent = fileStreamWrite4700.Read(fivehundredbytes, 0, fivehundredbytes.Length);
                                        ivWrValue["Argument_1"] = BlockNumber;
                                        ivWrValue["Argument_2"] = bytesSent;

                                        // The CRC runs over the buffer decoded as ASCII with NUL
                                        // characters removed, continuing from the previous value.
                                        string strUdat = Encoding.ASCII.GetString(fivehundredbytes).Replace("\0", string.Empty);
                                        log.Info(strUdat);
                                        char[] chars = strUdat.ToCharArray();
                                        FileTransferedBytes = CRC32(chars, (uint)chars.Length, FileTransferedBytes);
                                    }

                                    // End of file is reached when Read returns 0: the CRC is sent
                                    // first, and the pass after it sends the empty block.
                                    if (bytesSent == 0 && isSet9803 == false)
                                    {
                                        log.Error("Write CRC");
                                        state = JFILE_STATE.SEND_CRC;
                                        break;
                                    }

                                    ivWrValue["WriteData"] = fivehundredbytes;                              
                                    ivHandle.Value = ivWrValue;

                                    if (StatusCode.IsGood(Device.Write(
                                       new OperationContext(), ivHandle, out WriteResult, out info)))
                                    {
                                        stopWatch.Stop();
                                        success = true;
                                        totalBytesRead = totalBytesRead + bytesSent;
                                        //Reset errorTimeOut only when packet is successfully received
                                        errorTimeout = 1000;
                                   
                                        BlockNumber++;
                                        totalBytesCount = totalBytesCount + bytesSent;

                                        // Progress is bytes sent over the batch total, e.g. 1180
                                        // of 4720 bytes gives 25.
                                        progressBarValue = (float)totalBytesRead / (float)totalFileSize;
                                        this.ProgressBarValue = (int)(progressBarValue * 100d);

                                        // A good empty block ends this file's data, and the loop
                                        // waits for the final reply.
                                        if (bytesSent == 0)
                                        {
                                            state = JFILE_STATE.WAIT_R0635;
                                        }                                        
                                        else
                                        {                                            
                                            CurrentFileTransferName = string.Format(Device.ResourceProvider.GetString("CurrentFileTransfer"), sdFileInfo.Name);
                                            //Interval between each transfer 
                                            avgSpeed = bytesSent / stopWatch.Elapsed.TotalSeconds;
                                            // Remaining time is bytes still to send across the
                                            // batch divided by this block's speed, refreshed on
                                            // the first block or when the percentage grows.
                                            if ((firstStatus || ProgressBarValue > fileTransferedPrevious))
                                            {
                                                remainingTime = FormatDurationSeconds(Convert.ToInt32(((totalFileSize - totalBytesCount) / (long)avgSpeed)));
                                                firstStatus = false;
                                                fileTransferedPrevious = ProgressBarValue;
                                            }
                                            AllFilesItemTransferStatus = ItemTransferStatus = CurrentFileTransferName + ".\r\n" + string.Format(
                                                Device.ResourceProvider.GetString("FileTransferUpdate"), FormatFileSize((double)(totalBytesCount),
                                                true), FormatFileSize((double)totalFileSize, true), FormatFileSize(avgSpeed, false), remainingTime);

                                            fileTransferStatus = FileTransferStatus.InProgress;
                                            stopWatch.Restart();
                                            state = JFILE_STATE.LOOP;                                            
                                        }                                                
                                    }
                                    else
                                    {
                                        success = false;
                                        Thread.Sleep(1);
                                        // Once errorTimeout has fallen to 200 (800 failures after
                                        // a good send, 1200 before the first), each failure checks
                                        // the coil, and a ready coil jumps to CHECK_ACCESS to read
                                        // the device's answer.
                                        if(errorTimeout <= 200)
                                        {
                                            log.Info("errorTimeoutCHECK = " + errorTimeout.ToString());
                                            if (this.WaitForRespRdy())
                                            {
                                                state = JFILE_STATE.CHECK_ACCESS;
                                            }
                                        }
                                        errorTimeout--;
                                    }
                                    break;
                                case JFILE_STATE.CHECK_ACCESS:
                                    object val;
                                    if (StatusCode.IsGood(Device.Read("JFile_StatusRequest", out val)))
                                    {
                                        
                                        byte[] readvalues = val as byte[];
                                        // Code 39 at byte 2 reports the file as not written; any
                                        // readable status ends this file's loop either way.
                                        if (readvalues[2] == 39)
                                        {
                                            this.LstSdCarStatus = ItemTransferStatus = Device.ResourceProvider.GetString("FileNotWritten");
                                        }

                                        s9803Empty = true;  //End of transaction.
                                    }
                                    else
                                    {
                                        log.Info("JF_READ_STATUS failed");
                                        errorTimeout--;
                                    }
                                    break;
                            }
                        }
                    }
                }
                if(IsOperationCancelled)
                {
                    fileTransferStatus = FileTransferStatus.Cancelled;
                }
                else
                {
                    fileTransferStatus = FileTransferStatus.Completed;
                }                
                // At this point the field refers to the last file's stream, which its using block
                // has already closed.
                fileStreamWrite4700.Close();                                
                ItemTransferStatusVisibility = Visibility.Collapsed;
                ProgressBarVisibility = Visibility.Collapsed;
                IsFileTransferOperationinProgress = false;                
                IsFileTransferOperationStarted = false;
                IsFileTransferOperationcompleted = true;
                // The view is refreshed, when one was given, only on the normal path.
                if(TransferView != null)
                {
                    TransferView.Refresh();
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole batch as Failure and clears the in-progress flags;
                // files after the failing one are not sent.
                log.Error<Exception>("Failed to write file to device.", ex);
                fileTransferStatus = FileTransferStatus.Failure;
                ItemTransferStatusVisibility = Visibility.Collapsed;
                ProgressBarVisibility = Visibility.Collapsed;
                IsFileTransferOperationinProgress = false;
                IsFileTransferOperationStarted = false;
                IsFileTransferOperationcompleted = true;
            }
        }

        /// <summary>
        /// This function will check whether the given file path and files are valid or not.
        /// </summary>
        /// <param name="dirPath"> given directory path. </param>
        /// <param name="deviceFilesInfoList"> list of files details from device. </param>
        /// <returns></returns>
        public bool IsFileNamePathAccepted(string dirPath, List<FileInfo> deviceFilesInfoList)
        {
            foreach (FileInfo file in deviceFilesInfoList)
            {
                // Names over 63 characters are refused, e.g. a 64-character name shows the message
                // and returns false. The message goes through the application dispatcher, so this
                // can be called from a worker thread.
                if (file.Name.Length > 63)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        ProlinkMessageBox.Show(Device.ResourceProvider.GetString("FileLengthExceedsDescription_4700"),
                         Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                    }));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This method will check whether the given directory path and directory name is valid or not.
        /// </summary>
        /// <param name="dirPath">Given directory path.</param>
        /// <param name="dirName">Given directory name.</param>
        /// <returns> Boolean value(True / False) </returns>
        public bool IsDirectoryCheckSuccess(string dirPath, string dirName)
        {
            // Depth is the number of backslash-separated parts: "a:\one\two\three" has 4 and
            // passes, "a:\one\two\three\four" has 5 and is refused. Names over 14 characters are
            // refused as well.
            if (dirPath.Split(new String[] { "\\" }, StringSplitOptions.None).Length > 4)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    ProlinkMessageBox.Show(Device.ResourceProvider.GetString("DirDepthExceedsDescription_4700"),
                        Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                }));
                return false;
            }
            if (dirName.Length > 14)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    ProlinkMessageBox.Show(Device.ResourceProvider.GetString("DirName_Exceed_4700"),
                        Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                }));
                return false;
            }
            return true;
        }

        public bool WaitForRespRdy()
        {
            object val = false;
            StatusCode status = StatusCode.Bad;
            // Retries the coil read up to 150 times with no delay until one read succeeds, then
            // returns the value from the last read unboxed as bool; callers treat false as not
            // ready.
            int i = 150;
            while (!StatusCode.IsGood(status) && i > 0)
            {
                status = Device.Read("JFileCoilResponse", out val);
                if (i > 0)
                {
                    i--;
                }
            }
            return (bool)val;
        }

        /// <summary>
        /// This method will calculate the new CRC
        /// </summary>
        /// <param name="message"> message </param>
        /// <param name="length"> length count  </param>
        /// <param name="crc"> new crc value  </param>
        /// <returns></returns>
        public uint CRC32(char[] message, uint length, uint crc)
        {
            // Each char is shifted into the top byte of the register, then eight steps shift left
            // and XOR the polynomial whenever the top bit was set; (int)crc >> 31 turns the top
            // bit into an all-ones or all-zero mask. There is no final inversion, and the caller
            // passes the running value, so blocks chain.
            for (uint digit = 0; digit < length; digit++)
            {
                crc ^= ((uint)message[digit] << 24);
                for (uint j = 0; j < 8; j++)
                {
                    uint mask = (uint)((int)crc >> 31);
                    crc <<= 1;
                    crc ^= mask & CRC32_POLY;
                }
            }
            log.Info("Final CRC Value = " + crc.ToString());
            return crc;
        }

        #region Multiple Files Write

        /// <summary>
        /// This method will write the Files to the selected directory path by the file transfer application.
        /// </summary>
        /// <param name="SCCardFilePath"> Selected sdCard directory path. </param>
        /// <param name="SystemFilePath"> Selected Local directory path. </param>
        /// <param name="lstFileInfoitems"> list of files in the Local directory Path. </param>
        /// <param name="isSoftWareUpdate"> Whether the transfer is a software update. </param>
        /// <param name="isBootFolderExists"> Whether the boot folder is part of the update. </param>
        /// <param name="isWebFolderExists"> Whether the web folder is part of the update. </param>
        /// <param name="IsWebFolderContentDelete"> Whether the web folder content has to be deleted. </param>
        public void WriteMultipleFile_FileTransferApp(string SCCardFilePath, string SystemFilePath, List<FileInfo> lstFileInfoitems, bool isSoftWareUpdate,
            bool isBootFolderExists, bool isWebFolderExists, bool IsWebFolderContentDelete)
        {
            #region Commands Description
            //    SystemFilePath :          File path of the device. ex : a:\ 
            //    scCardFilePath :          SDCard File path of the device. ex : a:\ 
            //    lstFileInfoitems :        list of device files in the selected SDCard File path.            
            //    TotalFileSize :          Total File Size for File Transfer Operation.
            //    Mode :                   Either Read or Write Operation  
            #endregion Commands Description

            if (lstFileInfoitems == null || lstFileInfoitems.Count < 1)
            {
                // An empty or null selection hides the wait indicator, restarts subscriptions and
                // returns without a transfer.
                this.IsPleaseWaitVisibile = false;
                Device.StartAllSubscription();
                return;
            }
            try
            {
                IsReadOperation = false;
                _DirName = SCCardFilePath;
                this.Systempath = SystemFilePath;
                resultcollection = new ItemValueResultCollection();
                stringbuilder.Clear();
                fileException = FileException.ERR_NoError;
                this.LstSdCarStatus = Device.ResourceProvider.GetString("StartReadSDCardContent") + " " + SCCardFilePath;

                uint totalFileSize = 0;
                if (Device.IsJFileDevice)
                {
                    // JFile devices write in-process on a background thread; the software-update
                    // flag is passed as false, so WriteFileTo4700Device's web path mapping does
                    // not apply on this route.
                    Thread writeThread = new Thread(delegate (object writeThreadState)
                    {
                        WriteFileTo4700Device(SCCardFilePath, SystemFilePath, lstFileInfoitems, false);
                    })
                    { Priority = ThreadPriority.Highest, IsBackground = true };
                    writeThread.Start();
                }
                else
                {
                    // The device folder gets a trailing backslash here, and the 24-character limit
                    // counts it.
                    SCCardFilePath = SCCardFilePath + "\\";
                    if (!ValidateFilePath(SCCardFilePath))
                    {
                        this.LstSdCarStatus = Device.ResourceProvider.GetString("FilePathLengthLimitException") + " " + SCCardFilePath;
                        this.IsPleaseWaitVisibile = false;
                        Device.StartAllSubscription();
                        return;
                    }

                    // RFT9732 software updates first delete and recreate the boot folder, and the
                    // web tree when asked, based on the root listing, then pause one second before
                    // the job is written.
                    if (Device.Identity.DeviceTypeCode == TransmitterType.RFT9732 & isSoftWareUpdate)
                    {
                        bool IsReadSucessful = false;
                        bool isDeleted = false;
                        DispatcherHelper.DoEvents();
                        // Root listing with the close sequence run; IsReadSucessful is not
                        // consulted, so a failed read just gives fewer entries to act on.
                        foreach (SDCardTreeViewItem sdItem in GetDirFileInfo("a:", "a:", true, out IsReadSucessful, false))
                        {
                            if (sdItem.FileName == "boot" && (isBootFolderExists || SystemFilePath.Contains("boot")))
                            {
                                isDeleted = DeleteDirectory("a:\\" + sdItem.FileName, "a:", false, isSoftWareUpdate);
                                if (isDeleted)
                                {
                                    CreatedFolderInDevice("a:\\\\boot", isSoftWareUpdate);
                                }
                                continue;
                            }
                            if (sdItem.FileName == "web" & IsWebFolderContentDelete)
                            {
                                if (isWebFolderExists || SystemFilePath.Contains("web"))
                                {
                                    isDeleted = DeleteDirectory("a:\\" + sdItem.FileName, "a:", false, isSoftWareUpdate);
                                    // Subfolders recreated after the web folder was deleted;
                                    // "a:\web\lang\BR" appears twice, so its creation is attempted
                                    // twice.
                                    List<string> webFolders = new List<string> { "a:\\web", "a:\\web\\images", "a:\\web\\lang", "a:\\web\\lang\\BR",
                                        "a:\\web\\lang\\CH", "a:\\web\\lang\\DE", "a:\\web\\lang\\BR", "a:\\web\\lang\\ES", "a:\\web\\lang\\FR",
                                        "a:\\web\\lang\\JP", "a:\\web\\lang\\RU", "a:\\web\\lang\\US", "a:\\web\\STATIC" };
                                    foreach (string webFolder in webFolders)
                                    {
                                        if (isDeleted)
                                        {
                                            CreatedFolderInDevice(webFolder, isSoftWareUpdate);
                                        }
                                    }
                                }
                            }
                        }
                        Thread.Sleep(1000);
                    }

                    foreach (FileInfo sdFileInfo in lstFileInfoitems)
                    {
                        // Sum of local lengths as uint; Mode 3 and this total go into the job
                        // before the per-file groups.
                        totalFileSize = totalFileSize + (uint)sdFileInfo.Length;
                    }
                    FileTransferSettings.Initialize();
                    FileTransferSettings.Mode = "3";
                    FileTransferSettings.TotalSize = totalFileSize.ToString();

                    int value = 1;
                    foreach (FileInfo sdFileInfo in lstFileInfoitems)
                    {
                        // The folder check repeats per file because software updates rewrite
                        // SCCardFilePath below; a refusal here returns without restarting
                        // subscriptions.
                        if (!ValidateFilePath(SCCardFilePath))
                        {
                            this.LstSdCarStatus = Device.ResourceProvider.GetString("FilePathLengthLimitException") + " " + SCCardFilePath;
                            this.IsPleaseWaitVisibile = false;
                            return;
                        }
                        if (isSoftWareUpdate)
                        {
                            // Web files map their folder relative to Systempath onto "c:\", e.g.
                            // root "D:\pkg" and folder "D:\pkg\web\lang" give "c:\web\lang\";
                            // every other update file goes to "c:\boot\".
                            if (sdFileInfo.DirectoryName.Contains("web"))
                            {
                                SystemFilePath = sdFileInfo.DirectoryName;
                                int rootPathLength = Systempath.Length;
                                string relativePath = SystemFilePath.Substring(rootPathLength + 1, SystemFilePath.Length - rootPathLength - 1);
                                string devicePath = Path.Combine("c:\\", relativePath);
                                SCCardFilePath = devicePath + "\\";
                            }
                            else
                            {
                                SCCardFilePath = "c:\\boot\\";
                            }
                        }

                        //FileTransferSettings Input Item
                        string Item = string.Format("File{0}_", value++);
                        FileTransferSettings.SetValue(FileTransferSettings.Section, Item + "SystemDir", sdFileInfo.DirectoryName);
                        FileTransferSettings.SetValue(FileTransferSettings.Section, Item + "FileName", sdFileInfo.Name);
                        FileTransferSettings.SetValue(FileTransferSettings.Section, Item + "FileSize", sdFileInfo.Length.ToString());
                        FileTransferSettings.SetValue(FileTransferSettings.Section, Item + "SDCardDir", SCCardFilePath);
                    }

                    // Same start order as the read job: release the link and open the pipes, then
                    // start the monitor that reads them.
                    StartFileTranfserApp();
                    this.ReadThread = new Thread(new ThreadStart(this.ReadMultipleBytes_FileTransferApp));
                    this.ReadThread.Priority = ThreadPriority.Highest;
                    this.ReadThread.IsBackground = true;
                    this.ReadThread.Start();
                }
            }
            catch (Exception ex)
            {
                log.Error<Exception>("Failed to perform File read operation", ex);
            }
        }

        /// <summary>
        /// This method will write the Files to the selected directory path.
        /// </summary>
        /// <param name="SCCardFilePath"> Selected sdCard directory path. </param>
        /// <param name="SystemFilePath"> Selected Local directory path. </param>
        /// <param name="lstFileInfoitems"> list of files in the Local directory Path. </param>
        /// <param name="IsUpdateFirmware"> Whether the transfer is a firmware update. </param>
        public void WriteMultipleFile(string SCCardFilePath, string SystemFilePath, List<FileInfo> lstFileInfoitems, bool IsUpdateFirmware)
        {
            try
            {
                // Write without the external process: one ReadMultipleFileFromDevice write with
                // BlindUnitCommand 3 carrying the file list and total, then ReadMultipleBytes
                // follows the progress items.
                IsReadOperation = false;
                _DirName = SCCardFilePath;
                this.Systempath = SystemFilePath;
                resultcollection = new ItemValueResultCollection();
                stringbuilder.Clear();
                fileException = FileException.ERR_NoError;

                ItemValue ivIntValue = new ItemValue("ReadMultipleFileFromDevice");
                if (!ValidateFilePath(SCCardFilePath))
                {
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("FilePathLengthLimitException") + " " + SCCardFilePath;
                    return;
                }
                // For RFT9732 on a connection other than Modbus TCP during a firmware update,
                // a:\boot is created when the root listing lacks it; a null or empty listing skips
                // the check.
                if ((Device.Identity.DeviceTypeCode == TransmitterType.RFT9732 &&
                    Device.Identity.ConnectionType != "galravio.modbus.serial.tcp") 
                    & IsUpdateFirmware)
                {
                    List<SDCardTreeViewItem> _tempSDCardTreetViewItemCollection = ReadRootDirectoryInfo("a:");

                    if (_tempSDCardTreetViewItemCollection != null && _tempSDCardTreetViewItemCollection.Count > 0)
                    {
                        var bootFolder = _tempSDCardTreetViewItemCollection.Where(sdItem => sdItem.FileName.ToLower() == "boot");
                        if (!bootFolder.Any())
                        {
                            CreatedFolderInDevice("a:\\boot", false);
                        }
                    }
                }
                ItemResult WriteResult;
                DiagnosticInfo info;
                var valArray = new Dictionary<string, object>();
                this.LstSdCarStatus = Device.ResourceProvider.GetString("StartReadSDCardContent") + " " + SCCardFilePath;

                valArray["SystemFilePath"] = SystemFilePath;
                valArray["SCCardFilePath"] = SCCardFilePath;
                valArray["BlindUnitCommand"] = 3;
                valArray["FileListToTransfer"] = lstFileInfoitems;
                //Calculate TotalFileSize of all selected Files to transfer
                uint filesize = 0;
                foreach (FileInfo sdFileInfo in lstFileInfoitems)
                {
                    filesize = filesize + (uint)sdFileInfo.Length;
                }
                if((Device.Identity.DeviceTypeCode == TransmitterType.RFT9739) || (Device.Identity.DeviceTypeCode == TransmitterType.RFT9732))
                {
                   // On RFT9739 and RFT9732, the sizes of files under a "web" subfolder of
                   // SystemFilePath are added to the total sent with the request.
                   string webLocation = Path.Combine(SystemFilePath, "web");
                    if (Directory.Exists(webLocation)){
                       filesize = filesize + GetWebFolderLength(webLocation);
                    }
                }
                
                valArray["TotalFileSize"] = filesize;
                ivIntValue.Value = valArray;
                if (!StatusCode.IsGood(Device.Write(new OperationContext(), ivIntValue, out WriteResult, out info)))
                {
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("FileTransferEror");// "File transfer error.";
                    return;
                }
                
                this.ReadThread = new Thread(new ThreadStart(this.ReadMultipleBytes));
                this.ReadThread.Priority = ThreadPriority.Highest;
                this.ReadThread.IsBackground = true;
                this.ReadThread.Start();
            }
            catch (Exception ex)
            {
                log.Error<Exception>("Failed to perform File read operation", ex);
            }
        }

        private uint GetWebFolderLength(string SystemFilePath)
        {
            // Sums file sizes of leaf folders only: a folder with subfolders adds just what its
            // subfolders hold, so files beside subfolders are not counted; e.g. web\a.js and
            // web\lang\x.js count only x.js. GetDirectories returns full paths, which Path.Combine
            // passes through unchanged.
            uint webFolderlength = 0;
            string[] subfolds = Directory.GetDirectories(SystemFilePath);
            if(subfolds.Count() > 1)
            {
                for (int i = 0; i < subfolds.Count(); i++)
                {
                    string fld = Path.Combine(SystemFilePath, subfolds.GetValue(i).ToString());
                    webFolderlength = webFolderlength + GetWebFolderLength(fld);
                }
            }
            else if(subfolds.Count() == 1)
            {
                string fld = Path.Combine(SystemFilePath, subfolds.GetValue(0).ToString());
                webFolderlength = webFolderlength + GetWebFolderLength(fld);
            }
            else
            {
                string[] webFilesInfo = Directory.GetFiles(SystemFilePath);
                List<FileInfo> FileInfoitems = new List<FileInfo>();
                foreach (String tmpfilename in webFilesInfo)
                {
                    FileInfo tmpfile = new FileInfo(tmpfilename);
                    FileInfoitems.Add(tmpfile);
                }
                foreach (FileInfo sdFileInfo in FileInfoitems)
                {
                    webFolderlength = webFolderlength + (uint)sdFileInfo.Length;
                }
            }
            return webFolderlength;
        }

        /// <summary>
        /// This method will start reading the file from SDCard.
        /// </summary>
        /// <param name="DirName"> Selected sdCard directory path. </param>
        /// <param name="FileName"> Selected sdCard file. </param>
        /// <param name="Filesize"> Selected sdCard file size. </param>
        /// <param name="SystemFilePath"> Selected Local directory path. </param>
        public void ReadFile(string DirName, string FileName, uint Filesize, string SystemFilePath)
        {
            #region Commands Description
            //    SystemFilePath :        File path of the device. ex : a:\ 
            //    scCardFilePath :        SDCard File path of the device. ex : a:\ 
            //    FileAttribute :         File Attribute 
            //    Filename :              File to be transferred 
            //    BlindUnitCommand :      Blind UI Command 
            //    FileTransferedBytes :   Number of Bytes Transfered ( 2 ) 
            //    FileTransferStatus :    current File Transfer Status    
            //    FileTransferSpeed :     File Transfer Speed 
            #endregion Commands Description

            try
            {
                // Single-file read through the device layer: ReadFileFromDevice with
                // BlindUnitCommand 2, then ReadBytes follows it using the FileSizeInBytes set
                // here.
                IsReadOperation = true;
                _DirName = DirName;
                this.Systempath = SystemFilePath;
                resultcollection = new ItemValueResultCollection();
                stringbuilder.Clear();
                fileException = FileException.ERR_NoError;
                FileSizeInBytes = Filesize;
                
                ItemValue ivIntValue = new ItemValue("ReadFileFromDevice");
                // Either part over 24 characters refuses the read, with a model-specific
                // description added to the status line.
                if (!ValidateFilePath(DirName, FileName))
                {
                    string TransmitterModelDescription = string.Empty;
                    switch (Device.Identity.DeviceTypeCode)
                    {
                        case TransmitterType.RFT9732:
                            TransmitterModelDescription = Device.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                            break;
                        case TransmitterType.MVD_DIRECT_CONNECT:
                        case TransmitterType.MVD_DC_ATEX:
                            TransmitterModelDescription = Device.ResourceProvider.GetString("FileLengthExceedsDescription_4700");
                            break;
                        default:
                            TransmitterModelDescription = Device.ResourceProvider.GetString("FileLengthExceedsDescription");
                            break;
                    }
                    this.LstSdCarStatus = FileName + "- " + Device.ResourceProvider.GetString("FileLengthExceedsError") + "\n" + TransmitterModelDescription;
                    return;
                }
                this.LstSdCarStatus = Device.ResourceProvider.GetString("StartReadSDCardContent") + " " + FileName;

                ItemResult WriteResult;
                DiagnosticInfo info;
                var valArray = new Dictionary<string, object>();
                valArray["FileSize"] = Filesize;
                valArray["FileName"] = FileName;
                valArray["DirName"] = DirName;
                valArray["BlindUnitCommand"] = 2;
                valArray["LocalFilePath"] = SystemFilePath;
                ivIntValue.Value = valArray;
                if (!StatusCode.IsGood(Device.Write(new OperationContext(), ivIntValue, out WriteResult, out info)))
                {
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("FileTransferEror");// "File transfer error.";
                    return;
                }
                ReadThread = new Thread(new ThreadStart(this.ReadBytes));
                ReadThread.Priority = ThreadPriority.Highest;
                ReadThread.IsBackground = true;
                ReadThread.Start();
            }
            catch (Exception ex)
            {
                log.Error<Exception>("Failed to perform File read operation", ex);
            }
        }

        /// <summary>
        /// This Method will start the writing the file in to Device.
        /// </summary>
        /// <param name="DirName"> Selected sdCard directory path. </param>
        /// <param name="FileName"> Selected sdCard file. </param>
        /// <param name="localFile"> given local file. </param>
        /// <param name="writeFilesize"> selected file size in bytes. </param>
        public void WriteFile(string DirName, string FileName, string localFile, uint writeFilesize)
        {
            #region Commands Description
            //    SystemFilePath :        File path of the device. ex : a:\ 
            //    scCardFilePath :        SDCard File path of the device. ex : a:\ 
            //    FileAttribute :         File Attribute 
            //    Filename :              File to be transferred 
            //    BlindUnitCommand :      Blind UI Command 
            //    FileTransferedBytes :   Number of Bytes Transfered ( 2 ) 
            //    FileTransferStatus :    current File Transfer Status    
            //    FileTransferSpeed :     File Transfer Speed 
            #endregion Commands Description

            try
            {
                // Single-file write: WriteFileHeader with BlindUnitCommand 3 and the directory
                // plus a backslash. A failed write sends 32770 and reads the register once;
                // otherwise ReadBytes, kept in WriteThread, follows the transfer.
                IsReadOperation = false;
                _DirName = DirName;
                fileException = FileException.ERR_NoError;
                this.Write_FileSize = writeFilesize.ToString();
                ItemValue ivIntValue = new ItemValue("WriteFileHeader");
                if (!ValidateFilePath(DirName, FileName))
                {
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("FilePathLengthLimitException") + " " + FileName;
                    return;
                }
                ItemResult WriteResult;
                DiagnosticInfo info;
                var valArray = new Dictionary<string, object>();
                valArray["FileSize"] = writeFilesize;
                valArray["FileName"] = FileName;
                valArray["DirName"] = DirName + "\\";
                valArray["BlindUnitCommand"] = 3;
                valArray["LocalFilePath"] = localFile;
                ivIntValue.Value = valArray;
                StatusCode write_status = Device.Write(new OperationContext(), ivIntValue, out WriteResult, out info);
                // Set before the monitor starts, because ReadBytes reads it as the total.
                FileSizeInBytes = writeFilesize;
                if (!StatusCode.IsGood(write_status))
                {
                    this.LstSdCarStatus = Device.ResourceProvider.GetString("FileTransferEror");// "File transfer error.";
                    Device.Write("BlindUnitCommand", 32770);
                    Device.ReadValue<int>("FileExceptionRegister");
                    return;
                }
                WriteThread = new Thread(new ThreadStart(this.ReadBytes));
                WriteThread.Priority = ThreadPriority.Highest;
                WriteThread.IsBackground = true;
                WriteThread.Start();
            }
            catch (Exception ex)
            {
                log.Error<Exception>("Failed to perform File delete operation", ex);
            }
        }

        /// <summary>
        /// This method will reads the Bytes from the given message signal.
        /// </summary>
        private void ReadMultipleBytes()
        {
            // Polls the five progress items every 50 ms until a final status. Initialization and
            // ReadWriteFailure are counted instead of ending the loop, and an exception also ends
            // it.
            ProgressBarValue = 0;
            IsFileTransferOperationinProgress = true;
            IsFileTransferOperationStarted = true;
            IsFileTransferOperationcompleted = false;
            ProgressBarVisibility = Visibility.Visible;
            ItemTransferStatusVisibility = Visibility.Visible;
            UInt32 FileTransferedBytes = 0;
            GetFileTransferHeaders();
            DiagnosticInfoCollection info = new DiagnosticInfoCollection();
            ItemValueResultCollection resultCollection = new ItemValueResultCollection();
            fileTransferStatus = FileTransferStatus.None;
            int diagCount = 0;
            bool status = true;
            double tempR7029 = 0;
            double tempFileTransferSpeed = 0;
            double totalfileSize = 0;
            while (status)
            {
                try
                {
                    Thread.Sleep(50);

                    info.Clear();
                    resultCollection.Clear();
                    // Reads into the class-level resultcollection, replacing it on every pass.
                    Device.Read(new OperationContext(IOPriority.Normal), _fileTransferHeaders, out resultcollection, out info);
                    FileTransferedBytes = Convert.ToUInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultcollection)["FileTransferedBytes"]).Value);
                    totalfileSize = Convert.ToUInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultcollection)["TotalFileSize"]).Value);
                    tempFileTransferSpeed = Convert.ToDouble(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultcollection)["FileTransferSpeed"]).Value);
                    // Zero speed becomes 1 so the remaining-time division has a non-zero divisor;
                    // zero bytes become 1 for the percentage.
                    if (tempFileTransferSpeed == 0)
                    {
                        tempFileTransferSpeed = 1;
                    }
                    tempR7029 = FileTransferedBytes;
                    if (tempR7029 == 0)
                    {
                        tempR7029 = 1;
                    }

                    // Until the name item appears, the pass is skipped before the status is
                    // examined, and polling continues.
                    if (((KeyedCollection<string, ItemValueResult>)resultcollection).Contains("CurrentFileTransferName") == true)
                    {
                        CurrentFileTransferName = string.Format(Device.ResourceProvider.GetString("CurrentFileTransfer"), Convert.ToString(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultcollection)["CurrentFileTransferName"]).Value));
                    }
                    else
                    {
                        continue;
                    }

                    fileTransferStatus = (FileTransferStatus)Convert.ToUInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultcollection)["FileTransferStatus"]).Value);

                    // e.g. 3000 of 12000 bytes gives 25.
                    ProgressBarValue = (int)((tempR7029 / totalfileSize) * 100);
                    if (ItemTransferStatusVisibility == Visibility.Collapsed)
                    {
                        ItemTransferStatusVisibility = Visibility.Visible;
                    }
                    var RemainBytestoRead = totalfileSize - FileTransferedBytes;


                    // Remaining bytes over speed, e.g. 9000 bytes at 300 B/s gives 30 s.
                    string remainingTime = FormatDurationSeconds(Convert.ToInt32(RemainBytestoRead / (long)tempFileTransferSpeed));
                    ItemTransferStatus = CurrentFileTransferName + ", " + string.Format(Device.ResourceProvider.GetString("FileTransferUpdate"),
                        FormatFileSize((double)FileTransferedBytes, true), FormatFileSize((double)totalfileSize, true), FormatFileSize(tempFileTransferSpeed, false), remainingTime);
                    switch (fileTransferStatus)
                    {
                        
                        case FileTransferStatus.Completed:
                        case FileTransferStatus.Failure:
                        case FileTransferStatus.Cancelled:
                        case FileTransferStatus.UnknownError:
                            status = false;
                            break;
                        case FileTransferStatus.CommunicationError:
                            this.ItemTransferStatus = this.LstSdCarStatus = Device.ResourceProvider.GetString("CommunicationerrorOccured");
                            status = false;
                            break;
                        case FileTransferStatus.FileOpenError:
                            this.ItemTransferStatus = this.LstSdCarStatus = Device.ResourceProvider.GetString("FileCouldnotabletoOpen");
                            status = false;
                            break;
                        case FileTransferStatus.Initialization:
                        case FileTransferStatus.ReadWriteFailure:
                            diagCount++;
                            break;
                    }
                    // Ten Initialization or ReadWriteFailure readings in total, not necessarily in
                    // a row, end the loop with a failure line.
                    if (diagCount >= 10)
                    {
                        ItemTransferStatus = this.LstSdCarStatus = Device.ResourceProvider.GetString("ReadWriteFailureOccured");
                        status = false;
                    }
                }
                catch (Exception ex)
                {
                    status = false;
                    log.Error(ex.Message);
                }
            }
            ItemTransferStatusVisibility = Visibility.Collapsed;
            ProgressBarVisibility = Visibility.Collapsed;
            IsFileTransferOperationinProgress = false;
            IsFileTransferOperationStarted = false;
            IsFileTransferOperationcompleted = true;
        }

        private void GetFileTransferHeaders()
        {
            // Built once; the constructor and ReadMultipleBytes both call this, and the second
            // call leaves the list as is.
            if (_fileTransferHeaders == null)
            {
                _fileTransferHeaders = new ProLink.Core.ItemCollection();
                foreach (var headername in new string[]{"CurrentFileTransferName", "FileTransferSpeed", "FileTransferedBytes", "FileTransferStatus",
                        "TotalFileSize" })
                {
                    _fileTransferHeaders.Add(new Item(headername));
                }
            }
        }

        /// <summary>
        /// CancelFiletransfer when device emits wrong data
        /// </summary>
        public void CancelFileTransfer()
        {
            // Does nothing unless the external process mode is set; otherwise "quit" goes to the
            // connected client on the sender pipe.
            if (!FileTranferApp)
            {
                return;
            }

            if (NamedPipeServer_Sender != null)
            {
                NamedPipeServer_Sender.SendMessage("quit", NamedPipeServer_Sender.clientse);
            }
        }

        /// <summary>
        /// This method will monitor the file transfer done by the file transfer application.
        /// </summary>
        private void ReadMultipleBytes_FileTransferApp()
        {
            // Follows the external process: each pipe message is copied into the data source's
            // cache, then the five progress items are read through Device.Read, so progress flows
            // through the same items as the device-layer transfers.
            ProgressBarValue = 0;
            IsOperationCancelled = false;
            IsFileTransferOperationinProgress = true;
            IsFileTransferOperationStarted = true;
            IsFileTransferOperationcompleted = false;
            ProgressBarVisibility = Visibility.Visible;
            ItemTransferStatusVisibility = Visibility.Visible;
            UInt32 FileTransferedBytes = 0;
            bool first = true;
            int fileTransferedPrevious = 0;
            string remainingTime = string.Empty;
            DiagnosticInfoCollection info = new DiagnosticInfoCollection();
            ItemValueResultCollection resultCollection = new ItemValueResultCollection();
            fileTransferStatus = FileTransferStatus.None;
            bool status = true;
            double tempR7029 = 0;
            double tempFileTransferSpeed = 0;
            double totalfileSize = 0;
            Stopwatch myStopWatch = new Stopwatch();
            while (status)
            {
                try
                {
                    Thread.Sleep(5);
                    info.Clear();
                    resultCollection.Clear();

                    if (string.IsNullOrEmpty(NamedPipeServer_Receiver.message) == false)
                    {
                        // NULs are trimmed and the line split on commas into name, bytes, total,
                        // speed and status, e.g. "f.csv,2048,8192,512,1".
                        string[] SubStringValues = NamedPipeServer_Receiver.message.Trim('\0').Split(',');
                        ModbusDataSource ds = Device.DataSource as ModbusDataSource;
                        if (SubStringValues.Count() > 3)
                        {
                            ds.SetDatatoCache("CurrentFileTransferName", SubStringValues[0]);
                            ds.SetDatatoCache("FileTransferedBytes", SubStringValues[1]);
                            ds.SetDatatoCache("TotalFileSize", SubStringValues[2]);
                            ds.SetDatatoCache("FileTransferSpeed", SubStringValues[3]);
                            ds.SetDatatoCache("FileTransferStatus", SubStringValues[4].TrimEnd('\0'));
                        }
                        NamedPipeServer_Receiver.message = string.Empty;
                        myStopWatch.Stop();
                    }
                    else
                    {
                        // With no message the loop spins every 5 ms while the process id is alive.
                        // Once it is gone a stopwatch starts, and after 20 s with no message
                        // UnknownError is placed in the cache, which ends the loop below.
                        var processExists = Process.GetProcesses().Any(x => x.Id == FileTransferProcessID);
                        if (processExists == true)
                        {
                            continue;
                        }
                        if (!myStopWatch.IsRunning)
                        {
                            myStopWatch.Restart();
                        }
                        if (processExists == false)
                        {
                            if (myStopWatch.Elapsed.TotalSeconds >= 20)
                            {
                                (Device.DataSource as ModbusDataSource).SetDatatoCache("FileTransferStatus", FileTransferStatus.UnknownError);
                            }
                        }
                    }                    
                    // Reached only after a message or once the process has exited; while it runs
                    // silently, the continue above skips this read.
                    Device.Read(new OperationContext(IOPriority.Normal), _fileTransferHeaders, out resultcollection, out info);
                    fileTransferStatus = (FileTransferStatus)Convert.ToUInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultcollection)["FileTransferStatus"]).Value);
                    // Progress text is refreshed only while the status is InProgress.
                    if (fileTransferStatus == FileTransferStatus.InProgress)
                    {
                        FileTransferedBytes = Convert.ToUInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultcollection)["FileTransferedBytes"]).Value);
                        totalfileSize = Convert.ToUInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultcollection)["TotalFileSize"]).Value);
                        tempFileTransferSpeed = Convert.ToDouble(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultcollection)["FileTransferSpeed"]).Value);
                        if (tempFileTransferSpeed == 0)
                        {
                            tempFileTransferSpeed = 1;
                        }
                        tempR7029 = FileTransferedBytes;
                        if (tempR7029 == 0)
                        {
                            tempR7029 = 1;
                        }
                        CurrentFileTransferName = string.Format(Device.ResourceProvider.GetString("CurrentFileTransfer"), Convert.ToString(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultcollection)["CurrentFileTransferName"]).Value));
                        ProgressBarValue = (int)((tempR7029 / totalfileSize) * 100);
                        if (ItemTransferStatusVisibility == Visibility.Collapsed)
                        {
                            ItemTransferStatusVisibility = Visibility.Visible;
                        }
                        var RemainBytestoRead = totalfileSize - FileTransferedBytes;
                        // Remaining time is refreshed on the first update and whenever the whole
                        // percentage rises.
                        if (first || ProgressBarValue > fileTransferedPrevious)
                        {
                            remainingTime = FormatDurationSeconds(Convert.ToInt32(RemainBytestoRead / (long)tempFileTransferSpeed));
                            first = false;
                            fileTransferedPrevious = ProgressBarValue;
                        }

                        var msg = string.Format(Device.ResourceProvider.GetString("FileTransferUpdate"), FormatFileSize((double)FileTransferedBytes, true), FormatFileSize((double)totalfileSize, true), FormatFileSize(tempFileTransferSpeed, false), remainingTime);
                        var allmsg = string.Format(Device.ResourceProvider.GetString("NewUIStatusUpdate"), FormatFileSize((double)FileTransferedBytes, true), FormatFileSize((double)totalfileSize, true), FormatFileSize(tempFileTransferSpeed, false));
                        if (DisplayFileName == true)
                        {
                            msg = CurrentFileTransferName + ", " + msg;
                            allmsg = CurrentFileTransferName + ", " + allmsg;
                        }

                        ItemTransferStatus = msg;
                        AllFilesItemTransferStatus = allmsg;
                    }
                    // A cancel flag overrides the status just read, ending the loop as Cancelled.
                    if (IsOperationCancelled)
                        fileTransferStatus = FileTransferStatus.Cancelled;
                    switch (fileTransferStatus)
                    {
                        case FileTransferStatus.Completed:
                        case FileTransferStatus.Failure:
                        case FileTransferStatus.Cancelled:
                            status = false;
                            break;
                        case FileTransferStatus.UnknownError:
                            this.ItemTransferStatus = this.LstSdCarStatus = Device.ResourceProvider.GetString("UnknownError");
                            status = false;
                            break;                                               
                        case FileTransferStatus.Initialization:
                        case FileTransferStatus.ReadWriteFailure:
                            this.ItemTransferStatus = this.LstSdCarStatus = Device.ResourceProvider.GetString("ReadWriteFailureOccured");
                            status = false;
                            break;
                        case FileTransferStatus.CommunicationError:
                            // A communication error clears the data source's transfer flag and
                            // sets communication status 1, then the shared exit path below
                            // restores the channel.
                            ModbusDataSource ds = Device.DataSource as ModbusDataSource;
                            ds._IsFileTransferInProgress = false;
                            ds.SetCommunicationStatus(1);
                            this.ItemTransferStatus = this.LstSdCarStatus = Device.ResourceProvider.GetString("CommunicationerrorOccured");
                            status = false;
                            break;
                        case FileTransferStatus.FileOpenError:

                            this.ItemTransferStatus = this.LstSdCarStatus = Device.ResourceProvider.GetString("FileCouldnotabletoOpen");
                            status = false;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and the loop goes on; it ends only through the status
                    // switch.
                    log.Error(ex.Message);
                }
            }
            // Stops the pipes and restores the channel before clearing the flags, so subscriptions
            // restart on the restored link.
            ExitFileTranfserApp();
            ItemTransferStatusVisibility = Visibility.Collapsed;
            ProgressBarVisibility = Visibility.Collapsed;
            IsFileTransferOperationinProgress = false;
            IsFileTransferOperationStarted = false;
            IsFileTransferOperationcompleted = true;
            try
            {
                // A process still running with the recorded id is killed; an exception during the
                // search or the kill is logged.
                Process[] processes = Process.GetProcesses();
                foreach (Process process in processes)
                {
                    if (process.Id == FileTransferProcessID)
                    {
                        log.Error("File Transfer: Killing the process");
                        process.Kill();
                    }
                }
            }
            catch
            {
                log.Error("File Transfer: process Not Found");
            }
        }

        /// <summary>
        /// This function will wait untill complets the all transaction in background thread.
        /// </summary>
        private void ReadBytes()
        {
            // Single-file monitor: reads speed, bytes and status every 1 ms against
            // FileSizeInBytes. Unlike ReadMultipleBytes it ends on the first Initialization or
            // ReadWriteFailure, and it keeps looping after an exception.
            ProgressBarValue = 0;
            IsFileTransferOperationinProgress = true;
            IsFileTransferOperationStarted = true;
            IsFileTransferOperationcompleted = false;
            ProgressBarVisibility = Visibility.Visible;
            ItemTransferStatusVisibility = Visibility.Visible;
            UInt32 FileTransferedBytes = 0;
            double TotalSize = FileSizeInBytes;

            //Get Headers to read
            ProLink.Core.ItemCollection _FileTransferHeaders = new ProLink.Core.ItemCollection();
            foreach (var headername in new string[] { "FileTransferSpeed", "FileTransferedBytes", "FileTransferStatus" })
            {
                _FileTransferHeaders.Add(new Item(headername));
            }
            DiagnosticInfoCollection info = new DiagnosticInfoCollection();
            ItemValueResultCollection resultCollection = new ItemValueResultCollection();
            fileTransferStatus = FileTransferStatus.None;
            bool status = true;

            double tempR7029 = 0;
            double tempFileTransferSpeed = 0;
            while (status)
            {
                try
                {
                    Thread.Sleep(1);
                    info.Clear();
                    resultCollection.Clear();
                    Device.Read(new OperationContext(IOPriority.Normal), _FileTransferHeaders, out resultcollection, out info);
                    FileTransferedBytes = Convert.ToUInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultcollection)["FileTransferedBytes"]).Value);
                    tempFileTransferSpeed = Convert.ToDouble(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultcollection)["FileTransferSpeed"]).Value);
                    if (tempFileTransferSpeed == 0)
                    {
                        tempFileTransferSpeed = 1;
                    }
                    tempR7029 = FileTransferedBytes;
                    if (tempR7029 == 0)
                    {
                        tempR7029 = 1;
                    }
                    fileTransferStatus = (FileTransferStatus)Convert.ToUInt32(((ItemValue)((KeyedCollection<string, ItemValueResult>)resultcollection)["FileTransferStatus"]).Value);
                  
                    ProgressBarValue = (int)((tempR7029 / TotalSize) * 100);
                    if (ItemTransferStatusVisibility == Visibility.Collapsed)
                    {
                        ItemTransferStatusVisibility = Visibility.Visible;
                    }
                    // The text line is refreshed only when the byte count is a multiple of 2420,
                    // e.g. 4840 refreshes it and 4841 does not.
                    if (tempR7029 % 2420 == 0)
                    {
                        try
                        {
                            var RemainBytestoRead = FileSizeInBytes - FileTransferedBytes;
                            string Durationremain = FormatDurationSeconds(Convert.ToInt32(RemainBytestoRead / (long)tempFileTransferSpeed));
                            ItemTransferStatus = string.Format(Device.ResourceProvider.GetString("FileTransferUpdate"), FormatFileSize((double)FileTransferedBytes, true), FormatFileSize((double)FileSizeInBytes, true), FormatFileSize(tempFileTransferSpeed, false), Durationremain);
                        }
                        catch(Exception ex) { log.Error("Exception captured in FileTransferOperation: ReadBytes(): " + ex.Message); }
                    }
                    switch (fileTransferStatus)
                    {
                        case FileTransferStatus.Completed:
                        case FileTransferStatus.Failure:
                        case FileTransferStatus.Cancelled:
                        case FileTransferStatus.UnknownError:
                            status = false;
                            break;
                        case FileTransferStatus.CommunicationError:
                            this.ItemTransferStatus = this.LstSdCarStatus = Device.ResourceProvider.GetString("CommunicationerrorOccured");
                            status = false;
                            break;
                        case FileTransferStatus.FileOpenError:
                            this.ItemTransferStatus = this.LstSdCarStatus = Device.ResourceProvider.GetString("FileCouldnotabletoOpen");
                            status = false;
                            break;
                        case FileTransferStatus.Initialization:
                        case FileTransferStatus.ReadWriteFailure:
                            this.ItemTransferStatus = this.LstSdCarStatus = Device.ResourceProvider.GetString("ReadWriteFailureOccured");
                            status = false;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                }
            }
            ItemTransferStatusVisibility = Visibility.Collapsed;
            ProgressBarVisibility = Visibility.Collapsed;
            IsFileTransferOperationinProgress = false;
            IsFileTransferOperationStarted = false;
            IsFileTransferOperationcompleted = true;
        }

        /// <summary>
        /// Releases the device connection and starts the file transfer application.
        /// </summary>
        private void StartFileTranfserApp()
        {
            // Writes the connection settings for the external process into FileTransferSettings
            // and releases the channel: a serial port is closed, a TCP master stopped and shut
            // down. Then both pipes are started and the hidden process is launched with the
            // settings section as its argument, its id kept in FileTransferProcessID.
            if (Device != null)
            {
                ModbusDataSource mds = Device.DataSource as ModbusDataSource;

                // Marks the data source as handed over before the channel is released.
                mds._IsFileTransferInProgress = true;

                if (mds.Channel is ModbusSerialChannelMaster)
                {
                    ModbusSerialChannelMaster smc = mds.Channel as ModbusSerialChannelMaster;
                    FileTransferSettings.Port = (string)smc.Settings["PORT"];
                    FileTransferSettings.BaudRate = (string)smc.Settings["BAUDRATE"];
                    FileTransferSettings.Parity = (string)smc.Settings["PARITY"];
                    FileTransferSettings.StopBits = (string)smc.Settings["STOP_BITS"];
                    FileTransferSettings.Address = (string)smc.Settings["ADDRESS"];
                    FileTransferSettings.ModemType = (string)smc.Settings["ModemType"];
                    FileTransferSettings.Protocol = "0";
                    smc.CloseSerialPort();                   
                }

                if (mds.Channel is ModbusTcpChannelMaster)
                {
                    ModbusTcpChannelMaster tcp = mds.Channel as ModbusTcpChannelMaster;
                    // Wi-Fi connections use an address fixed in the code and the unit address from
                    // the data source's connection properties; other TCP links take both from the
                    // channel settings.
                    if (Device.IsFeatureEnabled("IsWiFi"))
                    {
                        FileTransferSettings.IPaddress = "192.168.0.2";
                        FileTransferSettings.Protocol = "1";
                        FileTransferSettings.Address = (string)mds.ConnectionProperties["ADDRESS"];
                        tcp.StopMaster = true;
                        tcp.Shutdown();
                    }
                    else
                    {
                        FileTransferSettings.IPaddress = (string)tcp.Settings["IPADDRESS"];
                        FileTransferSettings.Protocol = "1";
                        FileTransferSettings.Address = (string)tcp.Settings["ADDRESS"];
                        tcp.StopMaster = true;
                        tcp.Shutdown();
                    }
                }
  
                // Receiver role 0 and sender role 1; both names end with the settings section, the
                // same value passed to the process.
                NamedPipeServer_Receiver = new NamedPipeServer("\\\\.\\pipe\\PL3FileTransferPipe" + FileTransferSettings.Section, 0);
                NamedPipeServer_Sender = new NamedPipeServer("\\\\.\\pipe\\PL3FileTransferPipe1" + FileTransferSettings.Section, 1);
                NamedPipeServer_Receiver.Start();
                NamedPipeServer_Sender.Start();

                ProcessStartInfo process = new ProcessStartInfo(ProLinkPath.GetAbsoultePath("FileTransfer.exe"));
                process.WindowStyle = ProcessWindowStyle.Hidden;
                process.Arguments = FileTransferSettings.Section;

                var transferProcess = Process.Start(process);
                FileTransferProcessID = transferProcess.Id;
            }
        }

        /// <summary>
        /// Stops the pipes and restores the device connection.
        /// </summary>
        private void ExitFileTranfserApp()
        {
            // Stops both pipes, writes null key and value for the job section, and brings the
            // channel back: a serial port is reopened, a TCP master restarted; the data source's
            // transfer flag is cleared last.
            if (NamedPipeServer_Receiver != null)
            {
                NamedPipeServer_Receiver.StopServer();
            }

            if (NamedPipeServer_Sender != null)
            {
                NamedPipeServer_Sender.StopServer();
            }

            FileTransferSettings.INIFile.WriteValue(FileTransferSettings.Section, null, null);

            ModbusDataSource mds = Device.DataSource as ModbusDataSource;
            if (mds.Channel is ModbusSerialChannelMaster)
            {
                ModbusSerialChannelMaster smc = mds.Channel as ModbusSerialChannelMaster;
                smc.TryToReopenPort();             
            }
            else if (mds.Channel is ModbusTcpChannelMaster)
            {           
                ModbusTcpChannelMaster tcp = mds.Channel as ModbusTcpChannelMaster;
                tcp.StopMaster = false;
                tcp.Startup();
                Thread.Sleep(2);
            }
            mds._IsFileTransferInProgress = false;
        }

        /// <summary>
        /// This method will format the file trasferred time label 
        /// </summary>
        public static string FormatDurationSeconds(int seconds)
        {
            // Hours appear only when there is at least one; %m and %s give minutes within the hour
            // and seconds within the minute. Example: 3725 s gives "1 Hours, 2 Minute(s), 5
            // Seconds " with a trailing space.
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            string readablehrs = "";
            if (time.TotalHours >= 1)
            {
                readablehrs = readablehrs + ((int)time.TotalHours).ToString() + " Hours, ";
            }
            readablehrs = readablehrs + string.Format("{0:%m} Minute(s), {0:%s} Seconds ", time);
            return readablehrs;
        }

        /// <summary>
        /// This method will delete the given directory in the sdCard memory
        /// </summary>
        /// <param name="DirName">DirName with the format like "a:\folder"</param>
        public bool DeleteDirectory(string DirName, string RootName, bool IsRootPath, bool isSoftwareUpdate)
        {
            // On devices other than the MVD direct-connect types the delete works bottom-up:
            // subfolders recursively, files through DeleteFile, then BlindUnitCommand 5 for the
            // folder, a new parent listing to confirm, and the 32770 close. The MVD direct-connect
            // types only remove an empty folder through JFile command 10.
            bool isDeleted = true;
            try
            {
                this.LstSdCarStatus = Device.ResourceProvider.GetString("StartDeleteFile");
                bool IsReadSucessful = false;
                List<SDCardTreeViewItem> lstSDcardtreeviewitems = new List<SDCardTreeViewItem>();
                string TmpDirpath = GetUpdatedRootDirectoryPath(DirName, RootName);
                if (Device.Identity.DeviceTypeCode == TransmitterType.MVD_DIRECT_CONNECT
                    || Device.Identity.DeviceTypeCode == TransmitterType.MVD_DC_ATEX)
                {
                    // When DirName is not cached the JFile walk runs; the indexer below then needs
                    // an entry under DirName, which SearchDirectoryContent stores without the
                    // trailing backslash when its walk ends on a non-entry reply.
                    if (!DicSDCardTreeView.ContainsKey(DirName ))
                    {                        
                        Read4700DirectoryContents(DirName, lstSDcardtreeviewitems);
                    }
                    lstSDcardtreeviewitems = DicSDCardTreeView[DirName];
                    // A folder that still has entries is refused with a message asking to empty it
                    // first.
                    if (lstSDcardtreeviewitems.Count() > 0)
                    {
                        this.LstSdCarStatus = Device.ResourceProvider.GetString("DeleteDirFailed");
                        ProlinkMessageBox.Show(Device.ResourceProvider.GetString(
                            "EmptyTheDirectory4700"), Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                        return false;
                    }
                    isDeleted = CreateOrDeleteDirectory4700Device(DirName, 10);
                }
                else
                {
                    // Other devices look up DirName plus a trailing backslash in the cache,
                    // otherwise they list it through GetDirFileInfo with the close sequence.
                    if(DicSDCardTreeView.ContainsKey(DirName + "\\"))
                    {
                        lstSDcardtreeviewitems = DicSDCardTreeView[DirName + "\\"];
                    }
                    else
                    {
                        lstSDcardtreeviewitems = GetDirFileInfo(TmpDirpath + "\\", RootName, true, out IsReadSucessful, false);
                    }
                    
                    foreach (SDCardTreeViewItem Item in lstSDcardtreeviewitems)
                    {
                        if (Device.Identity.DeviceTypeCode == TransmitterType.RFT9732 & isSoftwareUpdate)
                        {
                            DispatcherHelper.DoEvents();
                        }
                        // Subfolders, recognized by the literal "File folder" type, are deleted
                        // first; a failed subfolder makes the whole delete return false.
                        if (Item.Type == "File folder")
                        {
                            DeleteMainDir = DeleteDirectory(DirName + "\\" + Item.FileName, RootName, false, isSoftwareUpdate);
                            if (DeleteMainDir == false)
                            {
                                return false;
                            }
                            continue;
                        }
                        // The file-delete result is not checked, so a file that fails does not
                        // stop the folder delete; the device's answer to the folder command
                        // decides.
                        DeleteFile(TmpDirpath + "\\", Item.FileName);
                    }
                    ItemValue ivIntValue = new ItemValue();
                    var valArray = new Dictionary<string, object>();
                    #region Fix if PL request Path will exceed the 24 Character limit in AW1600 device
                    // The 24-character check on the folder path is made only here, after its
                    // contents were handled.
                    if (!ValidateFilePath(TmpDirpath))
                    {
                        LstSdCarStatus = Device.ResourceProvider.GetString("DirectoryPathLengthLimitException") + DirName;
                        return false;
                    }
                    #endregion

                    isDeleted = true;
                    ivIntValue = new ItemValue("WriteFileBytesHeader");
                    valArray["DirName"] = TmpDirpath;
                    valArray["BlindUnitCommand"] = 5;
                    ivIntValue.Value = valArray;
                    ItemResult WriteResult;
                    DiagnosticInfo info;
                    if (StatusCode.IsGood(Device.Write(new OperationContext(), ivIntValue, out WriteResult, out info)))
                    {
                        if (Device.Identity.DeviceTypeCode == TransmitterType.RFT9732 & isSoftwareUpdate)
                        {
                            DispatcherHelper.DoEvents();
                        }
                        // The raw register value is taken before GetException waits, and that
                        // first value decides success below.
                        FileException tempfileException = (FileException)Device.ReadValue<int>("FileExceptionRegister");
                        GetException("FileExceptionRegister");
                        // e.g. "a:\logs\old" splits into parent "a:\logs" and name "old".
                        string parentDirPath = TmpDirpath.Substring(0, TmpDirpath.LastIndexOf('\\'));
                        string deletedDirName = TmpDirpath.Substring(TmpDirpath.LastIndexOf('\\') + 1);
                        // The parent is listed again; when the first value was an error but the
                        // folder no longer appears there, the delete still counts as done.
                        lstSDcardtreeviewitems = GetDirFileInfo(parentDirPath, RootName, true, out IsReadSucessful, false);
                        if (tempfileException == FileException.ERR_NoError)
                        {
                            if (IsRootPath == true)
                            {
                                ProlinkMessageBox.Show(String.Format(Device.ResourceProvider.GetString("DirectoryDeletedSuccessfully") + " \n " + DateTime.Now.ToString(),
                               MessageBoxButton.OK, MessageBoxImage.Asterisk));
                            }
                        }
                        else if (lstSDcardtreeviewitems.Where(i => i.FileName == deletedDirName).FirstOrDefault() != null)
                        {
                            LstSdCarStatus = Device.ResourceProvider.GetString("DeleteDerectoryWithError") + " " + tempfileException.ToString();
                            isDeleted = false;
                        }
                        else if (IsRootPath == true)
                        {
                            ProlinkMessageBox.Show(String.Format(Device.ResourceProvider.GetString("DirectoryDeletedSuccessfully") + " \n " +
                                DateTime.Now.ToString(), MessageBoxButton.OK, MessageBoxImage.Asterisk));
                        }

                        this.LstSdCarStatus = Device.ResourceProvider.GetString("DeleteDerectoryComplted");
                        if (StatusCode.IsGood(Device.Write("BlindUnitCommand", 32770)))
                        {
                            GetException("FileExceptionRegister");
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                log.Error<Exception>("Failed to perform File delete operation", ex);
            }
            return isDeleted;
        }

        /// <summary>
        /// This method will call the register to Formatting the SD Card If it is plugged in
        /// </summary>
        public void FormatSDCard()
        {
            try
            {
                // Writes BlindUnitCommand 5 alone, the value DeleteDirectory sends together with a
                // DirName, waits 50 ms, reads FileExceptionRegister once, shows a message reusing
                // the file-delete texts, then closes with 32770.
                ItemValueCollection ivcparm = new ItemValueCollection();
                ItemResultCollection diagResults = null;
                DiagnosticInfoCollection diagInfo = null;

                ItemValue item = new ItemValue(); 
                item = new ItemValue { Name = "BlindUnitCommand", Value = 5 };
                ivcparm.Add(item);
                if (!StatusCode.IsGood(Device.Write(new OperationContext(), ivcparm, out diagResults, out diagInfo)))
                {
                    return;
                }

                Thread.Sleep(50);
                FileException tempfileException = (FileException)Convert.ToInt32(Device.ReadValue<int>("FileExceptionRegister"));
                if (tempfileException == FileException.ERR_NoError)
                {
                    ProlinkMessageBox.Show(Device.ResourceProvider.GetString("FileDeletedSuccessfully"));
                }
                else
                {
                    ProlinkMessageBox.Show(Device.ResourceProvider.GetString("DeleteFileWithError") + " " + tempfileException.ToString());
                }
                if (StatusCode.IsGood(Device.Write("BlindUnitCommand", 32770)))
                {
                    Device.ReadValue<int>("FileExceptionRegister");
                }
            }
            catch (Exception ex)
            {
                log.Error<Exception>("Failed to perform file delete operation", ex);
            }
        }
        #endregion 

        #region non-G5 transmitter sw update
        
        /// <summary>
        /// Update the Device Firmware
        /// </summary>
        /// <param name="firmwarePath"> select the firmware path </param>
        /// <param name="fileInfo"> firmware files </param>
        public void Update4700DeviceFirmware(string firmwarePath, List<FileInfo> fileInfo)
        {
            try
            {
                // Prepares the card and starts the write: creates a:\boot (and a:\web on RFT9739),
                // deletes the files listed in them, compares free space with the total size of the
                // new files, and when there is room writes them on a background thread as a
                // software update.
                List<SDCardTreeViewItem> lstSDcardtreeviewbootitems = new List<SDCardTreeViewItem>();
                // The web folder is created only for RFT9739, and || stops at a failed boot
                // creation, so the web folder is then not attempted.
                if (!(CreateOrDeleteDirectory4700Device("a:\\boot", 17)) || (Device.Identity.DeviceTypeCode == TransmitterType.RFT9739
                    && !(CreateOrDeleteDirectory4700Device("a:\\web", 17))))
                {
                    ProlinkMessageBox.Show(Device.ResourceProvider.GetString("Gen5_TransmitterSoftwareUpdateFailed_Description"),
                        Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                    return;
                }
                // Read4700DirectoryContents appends its own backslash, so the walk uses
                // "a:\boot\".
                lstSDcardtreeviewbootitems = Read4700DirectoryContents("a:\\boot", lstSDcardtreeviewbootitems);

                foreach (var bootItem in lstSDcardtreeviewbootitems)
                {
                    if (Delete4700DeviceFiles("a:\\boot\\", bootItem.FileName))
                    {
                        log.Info("item deleted successfully" + bootItem.FileName);
                    }
                }

                if (Device.Identity.DeviceTypeCode == TransmitterType.RFT9739)
                {
                    // check for web folder in the directory                                
                    List<SDCardTreeViewItem> lstSDcardtreewebitems = Read4700DirectoryContents("a:\\web", lstSDcardtreeviewbootitems);
                    foreach (var webItem in lstSDcardtreewebitems)
                    {
                        if (Delete4700DeviceFiles("a:\\web\\", webItem.FileName))
                        {
                            log.Info("web item deleted successfully" + webItem.FileName);
                        }
                    }
                }                
                    

                long sdCardFreeSpace = 0;
                // Free space comes from JFile command 11 on the MVD direct-connect types and from
                // the SDCardFreeSpace item on the others; a failed JFile query gives 0, which ends
                // the update as out of space.
                if(Device.Identity.DeviceTypeCode == TransmitterType.MVD_DIRECT_CONNECT ||
                Device.Identity.DeviceTypeCode == TransmitterType.MVD_DC_ATEX)
                {
                    sdCardFreeSpace = Get4700FreeSpace();
                }
                else
                {
               sdCardFreeSpace = Device.ReadValue<long>("SDCardFreeSpace");
                }
                
                long fileSize = 0;
                foreach (FileInfo sdFileInfo in fileInfo)
                {
                    fileSize = fileSize + sdFileInfo.Length;
                }

                // The test is strictly greater, so free space equal to the total size counts as
                // not enough.
                if (sdCardFreeSpace > fileSize)
                {
                    Thread writeThread = new Thread(delegate (Object writeThreadState)
                    {
                        // The software-update flag is true here, which enables the web path
                        // mapping for RFT9739 files from a web folder; all other files go to
                        // a:\boot. The "c:\boot" argument is replaced per file by each file's full
                        // name.
                        WriteFileTo4700Device("a:\\boot", "c:\\boot", fileInfo, true);
                    })
                    { Priority = ThreadPriority.Highest, IsBackground = true };
                    writeThread.Start();
                }
                else
                {
                    ProlinkMessageBox.Show(Device.ResourceProvider.GetString("TransmitterOutofSpace"), Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Asterisk);
                    // Subscriptions are restarted only on this out-of-space path; on the write
                    // path the in-progress flag handles them.
                    Device.StartAllSubscription();
                }
            }
            catch (Exception ex)
            {
                log.Info("Failed to update transmitter software update for 4700C device: Update4700DeviceFirmware()." + ex.Message);
            }
        }
        #endregion non-G5 transmitter sw update        
                
        /// <summary>
        /// property changed event handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This method will invoke the Event handler "PropertyChanged".
        /// </summary>
        /// <param name="propertyName"> Given name of the property. </param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool BaudRateEnch4700()
        {
            // True only for JFile devices on a link configured at 38400 baud or more; the rate
            // comes from the global connection settings text, so a non-numeric value throws.
            return (Convert.ToInt32(ProLinkSettings.Connection.BaudRate) >= 38400
                && Device.IsJFileDevice == true) ? true : false;
        }
    }
}
