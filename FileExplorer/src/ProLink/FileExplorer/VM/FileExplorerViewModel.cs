/*
 * Drives a Xamarin.Forms file browser over the app storage folder. It keeps a breadcrumb trail
 * (FilePathList), whose first entry is the storage root and whose bold last entry is the folder on
 * screen, and a FileList holding that folder's contents. GetFileDetails reads a folder on a
 * background task, filters its files by the chosen ProLinkFileType, appends any asset files
 * registered under the last breadcrumb's FileName, and then replaces FileList. Taps, breadcrumb
 * taps and back presses push or trim breadcrumbs and reload through GetFileDetails, while asset
 * folders are shown from their in-memory Files. A multi-select mode keeps an "N Selected" count
 * for sharing, and picked files go out through FileSelected and, when IsViewFile is set, to
 * viewers.
 */
using AlertPopup;
using ProLink.Controls;
using ProLink.Controls.Enum;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using ProLink.FileExplorer.Enumeration;
using ProLink.FileExplorer.Models;
using ProLink.FileExplorer.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ProLink.FileExplorer.VM
{
    /// <summary>
    /// View Model to display list of files and folders from passed path
    /// </summary>
    public class FileExplorerViewModel : BaseViewModel
    {
        #region Private Members

        private string title;
        /// <summary>
        /// Used to hold if device is currently connected or not
        /// </summary>
        private bool isDeviceConnected;
        /// <summary>
        /// Used to hold selected connected device
        /// </summary>
        private ClientNDDADevice clientNDDADevice;
        /// <summary>
        /// Filter for listed files; All, the default, lets every file through. ShowFilePath sets
        /// it, and both GetFileDetails and IsValidatFileForSelectedExtension read it.
        /// </summary>
        private ProLinkFileType _ProLinkFileType = ProLinkFileType.All;

        //storing the asset files according to the folder name
        private Dictionary<string, FileLists> _AssetFileList = new Dictionary<string, FileLists>();

        /// <summary>
        /// Starts true, so the loading state shows until the first GetFileDetails task sets it back
        /// to false.
        /// </summary>
        private bool _IsFilesLoading = true;

        /// <summary>
        /// Cleared for as long as ItemTappedCommandMethod runs and restored at its end.
        /// TappedCommand's can-execute predicate reads it, so a tap is refused while another is
        /// being handled.
        /// </summary>
        private bool _IsTappedAllowed = true;
        private bool _ShowGrid;
        private bool _ShowList;
        private bool _isMultiple;
        private bool _IsViewFile = true;
        private bool _IsNOFils;
        /// <summary>
        /// Set only by GetFileDetails, and only once the folder is found to exist;
        /// ImportCommandMethod copies picked files into this folder.
        /// </summary>
        private string _CurrentPath;
        private FileLists _FileList;
        /// <summary>
        /// Breadcrumb trail: index 0 is the storage root and the last item is the folder being
        /// shown. Several methods call Add or RemoveAt on it directly and raise PropertyChanged by
        /// hand, because only assignment runs the setter.
        /// </summary>
        private FileLists _FilePathList;
        private string _FileCount;
        private bool _Ishyperlink;
        private FileLists _SelectedFiles;
        private FileDetails _SelectedFile;
        private bool _IsHomeIconVisible;
        private string _SelectButton;
        private string _ImportButton;
        private bool _IsSingleFileSelected;
        private string _OpenWithTxtBtn;
        private string _CancelBtnTxt;

        #endregion

        #region Public Properties
        /// <summary>
        /// Event to get the selected file && will be called when user tapped files
        /// </summary>
        public event EventHandler<ProLink.Controls.EventArgs<FileDetails>> FileSelected;

        /// <summary>
        /// To hold the status whether Popup is opened
        /// </summary>
        public static bool IsPopupOpened { get; set; }
        /// <summary>
        /// GetFileDetails sets this from inside Task.Run, so PropertyChanged for it can be raised
        /// off the UI thread.
        /// </summary>
        public bool IsFilesLoading
        {
            get => _IsFilesLoading;
            set
            {
                _IsFilesLoading = value;
                OnPropertyChanged(nameof(IsFilesLoading));
            }
        }
        /// <summary>
        /// set true if we should view the selected file
        /// </summary>
        public bool IsViewFile
        {
            get => _IsViewFile;
            set
            {
                _IsViewFile = value;
                OnPropertyChanged(nameof(IsViewFile));
            }
        }

        /// <summary>
        /// grid view based on the screen size
        /// </summary>
        public bool ShowGrid
        {
            get => _ShowGrid;
            set
            {
                _ShowGrid = value;
                OnPropertyChanged(nameof(ShowGrid));
            }
        }
        /// <summary>
        /// list view based on the screen size
        /// </summary>
        public bool ShowList
        {
            get => _ShowList; set
            {
                _ShowList = value;
                OnPropertyChanged(nameof(ShowList));
            }
        }
        /// <summary>
        /// Data of the last breadcrumb, or null when the trail is null. GetFileDetails uses its
        /// FileName as the key into _AssetFileList. On an empty trail, Last() throws.
        /// </summary>
        public FileDetails LastFilePath { get => _FilePathList?.Last()?.Data; }
        public bool IsMultiple
        {
            get => _isMultiple; set
            {
                _isMultiple = value;
                OnPropertyChanged(nameof(IsMultiple));
                // Also raises ShowGrid, so views bound to ShowGrid are re-evaluated whenever
                // selection mode turns on or off.
                OnPropertyChanged(nameof(ShowGrid));
            }
        }
        public bool IsNOFils
        {
            get { return _IsNOFils; }
            set
            {
                _IsNOFils = value;
                OnPropertyChanged(nameof(IsNOFils));
            }
        }
        public string CurrentPath
        {
            get { return _CurrentPath; }
            set
            {
                _CurrentPath = value;
                OnPropertyChanged(nameof(CurrentPath));
            }
        }
        public FileLists FileList
        {
            get { return _FileList; }
            set
            {
                _FileList = value;
                // An empty list (Count 0) switches on the no-files state. A null value would throw
                // at the Count read.
                IsNOFils = _FileList.Count <= 0;
                OnPropertyChanged(nameof(FileList));
            }
        }
        public FileLists FilePathList
        {
            get { return _FilePathList; }
            set
            {
                _FilePathList = value;
                // Bolds the new last entry, but it does not unbold earlier ones. Callers clear the
                // previous last entry's IsBold before they push a new breadcrumb.
                if (_FilePathList != null && _FilePathList.Count > 0)
                {
                    _FilePathList.Last().Data.IsBold = true;
                }
                // With [root] the icon is hidden (false). With [root, A] or with a null trail it
                // is shown (true), unless the IsHomeIconVisible setter forces false because
                // Ishyperlink is set.
                IsHomeIconVisible = _FilePathList != null && _FilePathList.Count == 1 ? false : true;
                OnPropertyChanged(nameof(FilePathList));
            }
        }
        public string FileCount
        {
            get { return _FileCount; }
            set
            {
                _FileCount = value;
                OnPropertyChanged(nameof(FileCount));
            }
        }
        public bool Ishyperlink
        {
            get { return _Ishyperlink; }
            set
            {
                _Ishyperlink = value;
                OnPropertyChanged(nameof(Ishyperlink));
            }
        }
        public FileLists SelectedFiles
        {
            get { return _SelectedFiles; }
            set
            {
                _SelectedFiles = value;
                // For example, three items give "3 Selected", while null or an empty list give an
                // empty string.
                FileCount = SelectedFiles?.Count > 0 ? SelectedFiles?.Count.ToString() + " Selected" : string.Empty;
                OnPropertyChanged(nameof(SelectedFiles));
            }
        }
        public FileDetails SelectedFile
        {
            get { return _SelectedFile; }
            set
            {
                // A null value is ignored and the previous selection stays. For a folder, the old
                // selection is unbolded and the new folder is bolded; selecting a file leaves bold
                // states alone.
                if (value != null)
                {
                    if (SelectedFile != null && value.isFolder)
                        SelectedFile.IsBold = false;

                    if (value.isFolder)
                        value.IsBold = true;

                    _SelectedFile = value;
                    OnPropertyChanged(nameof(SelectedFile));
                }
            }
        }
        public bool IsHomeIconVisible
        {
            get { return _IsHomeIconVisible; }
            set
            {
                // Ishyperlink overrides every value passed in. ShowFilePath sets Ishyperlink
                // before it assigns FilePathList, so the override is already in force when the
                // trail's setter computes visibility.
                if (Ishyperlink)
                {
                    _IsHomeIconVisible = false;
                }
                else
                {
                    _IsHomeIconVisible = value;
                }
                OnPropertyChanged(nameof(IsHomeIconVisible));
            }
        }
        public string SelectButton
        {
            get => _SelectButton; set
            {
                _SelectButton = value;
                OnPropertyChanged(nameof(SelectButton));
            }
        }
        public string ImportButton
        {
            get => _ImportButton; set
            {
                _ImportButton = value;
                OnPropertyChanged(nameof(ImportButton));
            }
        }
        public bool IsSingleFileSelected
        {
            get => _IsSingleFileSelected; set
            {
                _IsSingleFileSelected = value;
                OnPropertyChanged(nameof(IsSingleFileSelected));
            }
        }
        public string OpenWithTxtBtn
        {
            get => _OpenWithTxtBtn; set
            {
                _OpenWithTxtBtn = value;
                OnPropertyChanged(nameof(OpenWithTxtBtn));
            }
        }
        public string CancelBtnTxt
        {
            get => _CancelBtnTxt; set
            {
                _CancelBtnTxt = value;
                OnPropertyChanged(nameof(CancelBtnTxt));
            }
        }
        public string TitleText
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                OnPropertyChanged(nameof(TitleText));
            }
        }
        public IResourceProvider ResourceProvider
        {
            get;
            set;
        }
        public ILicenseService LicenseService { get; set; }

        /// <summary>
        /// Each read builds a fresh Command whose can-execute predicate reads _IsTappedAllowed at
        /// the time it is evaluated.
        /// </summary>
        public ICommand TappedCommand { get => new Command(ItemTappedCommandMethod, obj => _IsTappedAllowed); }
        public ICommand HoldCommand { get => new Command(ItemHoldCommandMethod); }
        public ICommand SelectCommand { get => new Command(SelectCommandMethod); }
        public ICommand ShareCommand { get => new Command(ShareCommandMethod); }
        public ICommand CancelCommend { get => new Command(CancelCommandMethod); }
        public ICommand ImportCommend { get => new Command(ImportCommandMethod); }
        public ICommand PathTapCommand { get => new Command(PathTaped); }
        public ICommand HomeClickCommand { get => new Command(HomeIconClicked); }
        /// <summary>
        /// OnBackPressed returns true when it popped a breadcrumb or left multi-select mode. Only
        /// when it returns false (at the root, with no selection) is the page itself left through
        /// HomeIconClicked.
        /// </summary>
        public ICommand BackButtonCommand { get => new Command(() => { if (!OnBackPressed()) HomeIconClicked(); }); }
        public ICommand OpenFileCommand { get => new Command(OpenFileClicked); }

        #endregion
        #region Constructors 
        public FileExplorerViewModel(IResourceProvider resourceProvider, ClientNDDADevice device, bool isDeviceConnected, bool isViewFile, bool loadRootPath)
        {
            // Phones get the grid layout and every other idiom gets the list. Exactly one of the
            // two flags is true.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                ShowGrid = true;
                ShowList = false;
            }
            else
            {
                ShowList = true;
                ShowGrid = false;
            }
            IsViewFile = isViewFile;
            clientNDDADevice = device;
            this.isDeviceConnected = isDeviceConnected;
            ResourceProvider = resourceProvider;
            ResourceProvider.LanguageChanged += OnResourceProviderLanguageChanged;
            // Starts the background load of the root folder before the breadcrumb trail exists.
            // The trail is assigned just below, while the task may still be running.
            if (loadRootPath)
            {
                GetFileDetails(ProLinkPath.ApplicationStoragePath);
            }

            if (ResourceProvider != null)
            {
                TitleText = ResourceProvider.GetString("FileExplorer");
            }

            // A trail holding only the root makes the FilePathList setter bold the root and hide
            // the home icon.
            FileLists fileLists = new FileLists();
            fileLists.Add(new FileDetails { Path = ProLinkPath.ApplicationStoragePath, isFolder = true }, false);
            FilePathList = fileLists;
            // Fills the title and every button text right away, with the same code that runs on
            // later language changes.
            OnResourceProviderLanguageChanged(string.Empty);

        }
        public FileExplorerViewModel(IResourceProvider resourceProvider, ClientNDDADevice device, string filepath, bool isDeviceConnected, bool isViewFile)
        {
            IsViewFile = isViewFile;
            clientNDDADevice = device;
            this.isDeviceConnected = isDeviceConnected;
            // An empty list first, so that FileList is non-null and the no-files state is set
            // before any load finishes.
            FileList = new FileLists();
            ResourceProvider = resourceProvider;
            ResourceProvider.LanguageChanged += OnResourceProviderLanguageChanged;
            if (ResourceProvider != null)
            {
                TitleText = ResourceProvider.GetString("FileExplorer");
            }
            // Splits a path relative to the storage root on "/". Each segment is combined into the
            // running path, but segments that contain a dot are treated as file names and get no
            // breadcrumb. For example, "Logs/Unit/report.txt" gives root, root/Logs and
            // root/Logs/Unit.
            string[] splitedvalue = filepath.Split("/");
            FileLists fileLists = new FileLists();
            var path = ProLinkPath.ApplicationStoragePath;
            fileLists.Add(new FileDetails { Path = ProLinkPath.ApplicationStoragePath, isFolder = true, IsBold = false }, false);
            foreach (var item in splitedvalue)
            {
                path = Path.Combine(path, item);
                var splitvalue = item.Split(".");
                if (splitvalue != null && splitvalue.Count() != 1) continue;
                fileLists.Add(new FileDetails { Path = path, isFolder = true, IsBold = false }, false);
            }
            FilePathList = fileLists;

            // Marks the deepest breadcrumb as current and lists its folder; the else branch falls
            // back to listing the root.
            FileDetails lastDetails = FilePathList?.LastOrDefault()?.Data;
            if (lastDetails != null)
            {
                lastDetails.IsBold = true;
                GetFileDetails(lastDetails.Path);
            }
            else
            {
                GetFileDetails(ProLinkPath.ApplicationStoragePath);
            }
            OnResourceProviderLanguageChanged(string.Empty);
        }
        #endregion
        #region Resource Language

        /// <summary>
        /// To change the lanaguage
        /// </summary>
        /// <param name="culture">Culture based on selected Language</param>
        private void OnResourceProviderLanguageChanged(string culture)
        {
            TitleText = ResourceProvider.GetString("FileExplorer");
            SelectButton = ResourceProvider.GetString("SelectBtn");
            ImportButton = ResourceProvider.GetString("btnSave");
            OpenWithTxtBtn = ResourceProvider.GetString(nameof(ResourceId.OpenWithBtn));
            CancelBtnTxt = ResourceProvider.GetString(nameof(ResourceId.Cancel));
        }

        #endregion

        #region methods

        /// <summary>
        /// To open the inner folder and files
        /// To enable the import and Share buttons based files count
        /// To Open selected file
        /// To Clear the Selected files
        /// </summary>
        /// <param name="obj"></param>
        private void ItemTappedCommandMethod(object obj)
        {
            _IsTappedAllowed = false;
            // Expects a SelectableItem<FileDetails>, and the setter ignores a null Data. Later
            // checks read SelectedFile, so with a null Data they act on the previously selected
            // item.
            SelectedFile = (obj as SelectableItem<FileDetails>).Data;
            if (SelectedFile != null)
            {
                if (!IsMultiple)
                {
                    // Asset items are not on disk. An asset folder shows its in-memory Files
                    // directly, and an asset file is only reported through FileSelected; it is
                    // never passed to ViewFile.
                    if (SelectedFile.IsFileFromAsset)
                    {
                        if (SelectedFile.isFolder)
                        {
                            FileList = SelectedFile.Files;
                            // A null trail is replaced by a new empty one, with no unbolding
                            // needed. The new folder then becomes its only entry.
                            if (FilePathList == null)
                                FilePathList = new FileLists();
                            else
                                FilePathList.Last().Data.IsBold = false;
                            FilePathList.Add(SelectedFile, false);
                            // Add bypasses the FilePathList setter, so listeners are notified
                            // here. The home icon is recomputed at the end of this method.
                            OnPropertyChanged(nameof(FilePathList));
                        }
                        else
                        {
                            FileSelected?.Invoke(this, new ProLink.Controls.EventArgs<FileDetails>(SelectedFile));
                        }
                    }
                    else
                    {
                        if (SelectedFile.isFolder)
                        {
                            // Unbolds the folder being left, pushes the tapped folder as the new
                            // bold last breadcrumb, and reloads from disk.
                            FilePathList.Last().Data.IsBold = false;
                            FilePathList.Add(SelectedFile, false);
                            OnPropertyChanged(nameof(FilePathList));
                            GetFileDetails(SelectedFile.Path);
                        }
                        else
                        {
                            // The event fires for every tapped disk file, whether or not
                            // IsViewFile is set. Built-in viewing happens only when IsViewFile is
                            // set.
                            FileSelected?.Invoke(this, new ProLink.Controls.EventArgs<FileDetails>(SelectedFile));

                            if (IsViewFile)
                                ViewFile(SelectedFile);
                        }
                    }

                }
                else
                {
                    // In selection mode only files toggle. Both counts are recomputed from
                    // FileList: with two files already selected, tapping a third gives "3
                    // Selected" and IsSingleFileSelected false.
                    if (!SelectedFile.isFolder)
                    {
                        (obj as SelectableItem<FileDetails>).IsSelected = !(obj as SelectableItem<FileDetails>).IsSelected;
                        FileCount = FileList.Any(arg => arg.IsSelected) ? FileList.Count(arg => arg.IsSelected).ToString() + " Selected" : string.Empty;
                        IsSingleFileSelected = FileList.Count(arg => arg.IsSelected) == 1 ? true : false;
                    }
                    else
                    {
                        // Folders cannot be selected; a long toast says so and nothing changes.
                        DependencyService.Get<IToast>().ShowMessage(ResourceProvider.GetString("SelectionApplicableMsg"), ToastLength.Long);
                    }
                }
            }

            // Recomputed here because the branches above may have changed the trail through Add,
            // which does not run the FilePathList setter.
            IsHomeIconVisible = _FilePathList != null && _FilePathList.Count == 1 ? false : true;
            _IsTappedAllowed = true;
        }
        /// <summary>
        /// To Select single file only && show the count 
        /// </summary>
        /// <param name="obj"></param>
        private void ItemHoldCommandMethod(object obj)
        {
            // A long press works only when viewing is enabled. It marks the pressed file selected
            // and enters multi-select mode; folders and non-matching objects are ignored.
            if (IsViewFile)
            {
                var current = obj as SelectableItem<FileDetails>;
                if (current != null && !current.Data.isFolder)
                {
                    current.IsSelected = true;
                    FileCount = FileList.Any(arg => arg.IsSelected) ? FileList.Count(arg => arg.IsSelected).ToString() + " Selected" : string.Empty;
                    IsMultiple = true;
                }
            }
        }
        /// <summary>
        /// To Select Multiple Files && get the Details using share method 
        /// </summary>
        /// <param name="obj"></param>
        private void SelectCommandMethod(object obj)
        {
            // The "|=" only ever switches selection mode on, and only when the current folder
            // lists at least one item; it never switches it off.
            IsMultiple |= !IsNOFils;
        }
        /// <summary>
        /// To reset selected Value
        /// </summary>
        /// <param name="obj"></param>
        private void CancelCommandMethod(object obj)
        {
            // Clears IsSelected on every item and assigns a new FileLists built from them. The
            // assignment runs the FileList setter, so bindings refresh and IsNOFils is recomputed
            // before selection mode ends.
            if (FileList != null)
            {
                var tempList = FileList?.Select(item =>
                {
                    item.IsSelected = false;
                    return item;
                }).ToList();
                FileList = new FileLists(tempList);
                IsMultiple = false;
                FileCount = string.Empty;
            }
        }
        private void HomeIconClicked()
        {
            // With a device connected, the current page is popped from the main navigation stack
            // and the device subscriptions are started again. Otherwise the pop goes through the
            // first modal page's navigation, which needs at least one modal page open.
            if (isDeviceConnected)
            {
                Application.Current.MainPage.Navigation.PopAsync();
                clientNDDADevice?.StartAllSubscription();
            }
            else
            {
                Application.Current.MainPage.Navigation.ModalStack[0].Navigation.PopAsync();
            }
        }
        /// <summary>
        /// To Share the selected files using platform specific
        /// </summary>
        /// <param name="obj"></param>
        private void ShareCommandMethod(object obj)
        {
            // Shares only the selected items, using the title "ProLink Files" and an empty
            // message. When nothing is selected, an empty list is passed.
            if ((FileList?.Count > 0) & CrossShare.Current != null)
            {
                List<FileDetails> files = new List<FileDetails>();
                foreach (var item in FileList)
                {
                    if (item.IsSelected)
                    {
                        files.Add(item.Data);
                    }
                }
                CrossShare.Current.Show("ProLink Files", "", files);
            }
        }
        /// <summary>
        /// Used to open the device file structure using platform specific code && import the user selected file into selected folder path
        /// </summary>
        /// <param name="obj"></param>
        private async void ImportCommandMethod(object obj)
        {
            if (CrossShare.Current != null)
            {
                try
                {
                    // The sheet returns null when dismissed. Cancel is matched against the
                    // localized text, and the chosen label ("PDF", "Text", "XML" or "Other") goes
                    // to PickFile as the filter.
                    var selected = await Application.Current.MainPage.DisplayActionSheet(ResourceProvider.GetString("ImprotingFileType"), null, ResourceProvider.GetString("Cancel"), "PDF", "Text", "XML", "Other");
                    if (selected == null || selected == ResourceProvider.GetString("Cancel"))
                        return;
                    var filter = await CrossShare.Current.PickFile(selected);
                    if (filter != null)
                    {
                        // Copies the picked file into the folder on screen under its own name,
                        // overwriting any file with that name, and then reloads that folder. Any
                        // failure, including a null CurrentPath, ends in the catch and is only
                        // logged.
                        var DestinationPath = Path.Combine(CurrentPath, Path.GetFileName(filter.Path));
                        File.Copy(filter.Path, DestinationPath, true);
                        GetFileDetails(CurrentPath);
                    }
                }
                catch (Exception ex)
                {

                    Prolink.Core.PLog.Log.Error("Exception Captured in Import Files", ex);
                }
            }
        }
        /// <summary>
        /// To get the Details of files based on tapped path
        /// </summary>
        /// <param name="obj"></param>
        private void PathTaped(object obj)
        {
            var itemtapped = obj as SelectableItem<FileDetails>;
            if (itemtapped != null)
            {
                // Appends the tapped breadcrumb's asset Files to the visible list at once.
                // GetFileDetails then replaces FileList when its task finishes.
                if (itemtapped.Data.Files != null)
                {
                    foreach (var file in itemtapped.Data.Files)
                    {
                        FileList.Add(file);
                    }
                }
                // Keeps the trail up to the tapped entry. For [root, A, B, C], tapping A (index 1)
                // removes indexes 3 and 2, leaving [root, A]. Tapping the last entry removes
                // nothing but still reloads it.
                var index = FilePathList.IndexOf(itemtapped);
                if (index >= 0 && index < FilePathList.Count - 1)
                {
                    for (int i = FilePathList.Count - 1; i > index; i--)
                        FilePathList.RemoveAt(i);
                    OnPropertyChanged(nameof(FilePathList));
                }
                GetFileDetails(itemtapped.Data.Path);
                if (FilePathList != null && FilePathList.Count > 0)
                {
                    // Bolds the entry that is now last, since RemoveAt bypassed the FilePathList
                    // setter that normally does this.
                    FilePathList.Last().Data.IsBold = true;
                }
            }

            IsHomeIconVisible = _FilePathList != null && _FilePathList.Count == 1 ? false : true;
        }
        /// <summary>
        /// On Click of open view to open with Other Apps in the Device
        /// </summary>
        private void OpenFileClicked()
        {
            // Opens whatever SelectedFile holds in an external app. It expects a file to have been
            // selected by an earlier tap.
            string path = SelectedFile.Path;
            CrossShare.Current.ViewFileAsync(path);
        }

        /// <summary>
        /// Split Base on directory seprator
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public Tuple<string, string> GetFileNameExtention(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                // Splits only on "/" and returns the part before the last dot and the part after it.
                // For example, "x/a.b.c" gives ("a.b", "c"). It returns null when the last segment has no dot or
                // the input is null or empty.
                var splitpath = filePath.Split("/");
                if (splitpath?.Length > 0)
                {
                    var fileSplit = splitpath[splitpath.Length - 1].Split(".");
                    if (fileSplit?.Length > 1)
                    {
                        return new Tuple<string, string>(string.Join(".", fileSplit, 0, fileSplit.Length - 1), fileSplit[fileSplit.Length - 1]);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// To Show the Files based on First Loading Time
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="proLinkFileType">Files Type</param>
        public void ShowFilePath(string filePath, ProLinkFileType proLinkFileType, bool ishyperlink, FileLists assetFileList = null)
        {
            // Set first, so the home-icon override applies when FilePathList is assigned below.
            Ishyperlink = ishyperlink;
            IsFilesLoading = true;
            if (ResourceProvider != null)
            {
                TitleText = ResourceProvider.GetString("FileExplorer");
            }
            _ProLinkFileType = proLinkFileType;
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                // Builds the breadcrumb trail the same way the path constructor does, and also
                // stores each folder segment's name in FileName, which is the key used for asset
                // lookup.
                string[] splitedvalue = filePath.Split("/");
                FileLists fileLists = new FileLists();
                var path = ProLinkPath.ApplicationStoragePath;
                fileLists.Add(new FileDetails { Path = ProLinkPath.ApplicationStoragePath, isFolder = true, IsBold = false }, false);
                foreach (var item in splitedvalue)
                {
                    path = Path.Combine(path, item);
                    var splitvalue = item.Split(".");
                    if (splitvalue != null && splitvalue.Count() != 1) continue;
                    fileLists.Add(new FileDetails { FileName = item, Path = path, isFolder = true, IsBold = false }, false);
                }
                FilePathList = fileLists;

                FileDetails lastDetails = FilePathList?.LastOrDefault()?.Data;
                // The deepest breadcrumb keeps the asset list as its Files, which PathTaped shows
                // when that breadcrumb is tapped.
                lastDetails.Files = assetFileList;

                if (lastDetails != null)
                {
                    lastDetails.IsBold = true;
                    if (assetFileList != null)
                    {
                        if (lastDetails.FileName != null)
                        {
                            // Registers the assets under the folder's name so that GetFileDetails
                            // appends them whenever that folder is the last breadcrumb.
                            // Dictionary.Add throws if that name is already registered, for
                            // example on a second call for the same folder.
                            _AssetFileList.Add(lastDetails.FileName, assetFileList);
                        }
                    }
                    GetFileDetails(lastDetails.Path);
                }
                else
                {
                    if (assetFileList != null)
                    {
                        var tempdata = GetFileNameExtention(lastDetails.Path);
                        _AssetFileList.Add(tempdata.Item1, assetFileList);
                    }
                    GetFileDetails(ProLinkPath.ApplicationStoragePath);
                }
            }
            else
            {
                // With no path, the trail is cleared, which shows the home icon unless Ishyperlink
                // is set. Asset folders and matching asset files are appended to the current
                // FileList, and nothing is read from disk.
                if (assetFileList != null)
                {
                    FilePathList = null;
                    foreach (var item in assetFileList)
                    {
                        if (item.Data.isFolder || IsValidatFileForSelectedExtension(item.Data))
                        {
                            FileList?.Add(item);
                        }
                    }
                }

            }
        }

        private bool IsValidatFileForSelectedExtension(FileDetails fileDetails)
        {
            // Typed filters match by extension. Every other type, including All, accepts any file
            // with an extension, while folders are kept by the callers.
            bool isAvailable = false;
            var GetFilename = GetFileNameExtention(fileDetails.FileName);
            if (GetFilename != null)
            {
                switch (_ProLinkFileType)
                {
                    case ProLinkFileType.Matrix:
                        // For example, "report.MATRIX" splits into ("report", "MATRIX") and
                        // lower-casing makes it match. The file name "report" has no dot, so
                        // GetFileNameExtention returns null and the file is rejected under every
                        // filter.
                        isAvailable = GetFilename.Item2.ToLower() == "matrix";
                        break;

                    case ProLinkFileType.Xml:
                        isAvailable = GetFilename.Item2.ToLower() == "xml";
                        break;
                    case ProLinkFileType.Spare:
                        isAvailable = GetFilename.Item2.ToLower() == "spare";
                        break;
                    case ProLinkFileType.Xfer:
                        isAvailable = GetFilename.Item2.ToLower() == "xfer";
                        break;
                    case ProLinkFileType.Cfg:
                        isAvailable = GetFilename.Item2.ToLower() == "cfg";
                        break;
                    case ProLinkFileType.Txt:
                        isAvailable = GetFilename.Item2.ToLower() == "txt";
                        break;
                    case ProLinkFileType.Csv:
                        isAvailable = GetFilename.Item2.ToLower() == "csv";
                        break;
                    case ProLinkFileType.Pcfg:
                        isAvailable = GetFilename.Item2.ToLower() == "pcfg";
                        break;
                    default:
                        isAvailable = true;
                        break;

                }
            }

            return isAvailable;
        }

        /// <summary>
        /// To Show the Files with Current Extension
        /// </summary>
        /// <param name="path"></param>
        public void GetFileDetails(string path)
        {
            // The folder is read on a thread-pool task, so every property set inside it, including
            // FileList and CurrentPath, raises PropertyChanged off the UI thread.
            IsFilesLoading = true;
            Task.Run(() =>
            {
                if (path != null)
                {
                    if (Directory.Exists(path))
                    {
                        CurrentPath = path;
                        FileLists fileLists = new FileLists();

                        // Folders come first, then files, each ordered oldest-first by last write
                        // time.
                        var directories = new DirectoryInfo(path).EnumerateDirectories().OrderBy(d => d.LastWriteTime);
                        var files = new DirectoryInfo(path).GetFiles().OrderBy(p => p.LastWriteTime).ToArray();
                        string extension = string.Empty;
                        // Maps the filter to the exact FileInfo.Extension text. That comparison is
                        // case-sensitive, so under Xml a file named "a.XML" is not listed. "all"
                        // is a marker value for no filtering.
                        switch (_ProLinkFileType)
                        {
                            case ProLinkFileType.Matrix:
                                extension = ".matrix";
                                break;
                            case ProLinkFileType.Spare:
                                extension = ".spare";
                                break;
                            case ProLinkFileType.Xfer:
                                extension = ".xfer";
                                break;
                            case ProLinkFileType.Xml:
                                extension = ".xml";
                                break;
                            case ProLinkFileType.Txt:
                                extension = ".txt";
                                break;
                            case ProLinkFileType.Csv:
                                extension = ".csv";
                                break;
                            case ProLinkFileType.Pcfg:
                                extension = ".pcfg";
                                break;
                            case ProLinkFileType.Cfg:
                                extension = ".cfg";
                                break;
                            default:
                                extension = "all";
                                break;
                        }


                        foreach (DirectoryInfo dir in directories)
                        {
                            var file = new FileDetails
                            {
                                FileName = dir.Name,
                                isFolder = true,
                                Path = dir.FullName
                            };
                            // Counts only the folder's direct children, so 2 files and 1 subfolder
                            // give "3 Items".
                            int itemCount = dir.GetFiles().Length + dir.GetDirectories().Length;
                            file.FileSize = itemCount.ToString() + " Items";
                            file.DateNTime = dir.CreationTime.ToLongDateString();
                            file.LastModifieddateTime = dir.LastWriteTime;
                            fileLists.Add(file, false);
                        }
                        foreach (FileInfo file in files)
                        {
                            // Size uses integer division by 1000: 1500 bytes gives "1 Kbs" and 999
                            // bytes gives "0 Kbs". The display name drops the last extension, so
                            // "a.b.csv" shows as "a.b".
                            if (file.Extension == extension || extension.Equals("all"))
                            {
                                var GetFilename = GetFileNameExtention(file.FullName);
                                var detail = new FileDetails
                                {
                                    isFolder = false,
                                    Path = file.FullName,
                                    FileSize = (file.Length / 1000).ToString() + " Kbs",
                                    DateNTime = file.CreationTime.ToLongDateString(),
                                    LastModifieddateTime = file.LastWriteTime,
                                    FileName = GetFilename?.Item1 ?? file.Name
                                };
                                fileLists.Add(detail, false);
                            }
                        }
                        // to add asset files

                        if (LastFilePath != null && !string.IsNullOrWhiteSpace(LastFilePath.FileName) && _AssetFileList.ContainsKey(LastFilePath.FileName))
                        {
                            // Asset items come after the disk items and pass through the same
                            // filter as ShowFilePath uses, with folders always kept.
                            foreach (var asset in _AssetFileList[LastFilePath.FileName])
                            {
                                if (asset.Data.isFolder || IsValidatFileForSelectedExtension(asset.Data))
                                {
                                    fileLists.Add(asset);
                                }
                            }
                        }
                        FileList = fileLists;
                    }
                    else
                    {
                        // A missing folder shows a toast and then falls back to loading the
                        // storage root in a new task.
                        DependencyService.Get<IToast>().ShowMessage(ResourceProvider.GetString("PathNotAvailable"), ToastLength.Long);
                        GetFileDetails(ProLinkPath.ApplicationStoragePath);
                    }
                }
                // Runs even when path is null, so the spinner stops although FileList is left
                // unchanged.
                IsFilesLoading = false;

            });


        }
        /// <summary>
        /// to view the selected file
        /// </summary>
        /// <param name="file"></param>
        public async void ViewFile(FileDetails file)
        {
            // IsPopupOpened is static, so one popup at a time is allowed across all instances.
            // This method clears it again only in the external-viewer branch.
            if (file != null && !IsPopupOpened)
            {
                IsPopupOpened = true;
                // Extensions are compared case-insensitively. CSV files open in a table popup and
                // the listed text-like types open in the text viewer. Any other type goes to the
                // platform viewer.
                if (Path.GetExtension(file.Path).ToLower().Equals(".csv"))
                {
                    await AlertPopup.Extensions.NavigationExtension.PushPopupAsync(new CsvFileToDataTable(file.Path), true);
                }
                else if (Path.GetExtension(file.Path).ToLower().Equals(".txt") || Path.GetExtension(file.Path).ToLower().Equals(".cfg")
                    || Path.GetExtension(file.Path).ToLower().Equals(".dump") || Path.GetExtension(file.Path).ToLower().Equals(".xml") || Path.GetExtension(file.Path).ToLower().Equals(".pcfg") || Path.GetExtension(file.Path).ToLower().Equals(".pdf")
                    || Path.GetExtension(file.Path).ToLower().Equals(".spare") || Path.GetExtension(file.Path).ToLower().Equals(".xfer") || Path.GetExtension(file.Path).ToLower().Equals(".matrix"))
                {
                    await AlertPopup.Extensions.NavigationExtension.PushPopupAsync(new DefaultViewerForTextFiles(file.Path), true);
                }
                else
                {
                    CrossShare.Current.ViewFileAsync(file.Path);
                    IsPopupOpened = false;
                }
            }
        }

        /// <summary>
        /// To enable Back button Functionality
        /// </summary>
        public bool OnBackPressed()
        {
            // Outside selection mode, this pops one breadcrumb while more than the root remains:
            // [root, A, B] becomes [root, A], and A is bolded and reloaded. In selection mode it
            // only cancels the selection. A false result means nothing was handled.
            if (!IsMultiple)
            {
                if (FilePathList != null && FilePathList.Count > 1)
                {
                    _FilePathList.Remove(FilePathList.Last());
                    // Reassigns the trail so its setter recomputes the home icon and bolds the new
                    // last entry.
                    FilePathList = _FilePathList;
                    FileDetails filepath = FilePathList.Last()?.Data;
                    filepath.IsBold = true;
                    GetFileDetails(filepath.Path);
                    return true;
                }
            }
            else
            {
                CancelCommandMethod(null);
                return true;
            }
            return false;
        }
        #endregion
    }
}
