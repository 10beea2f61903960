/*
 * Shows a modal dialog for saving or loading a device configuration file, then drives the device
 * through a fixed register sequence: file name, ConfigFileType code, a SaveConfigFile or
 * RestoreConfigFile trigger, then polling of ConfigFileStatus and ConfigFileProgress. The click
 * handlers only check the name against the card listing and set a flag before closing.
 * SaveConfiguration and RestoreConfiguration do the device work after ShowDialog returns. Saving
 * to a computer either copies a file the device wrote to its card, or builds a text file locally
 * on a worker thread by walking a configured item group through WriteToFile. FileName and
 * Extention are shared state that every later step reads.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Controls
{
    public partial class SaveOrRestoreWindow : Window
    {
        /// <summary>
        /// Backing flag for IsBtnSave; only BtnSave_Click sets it to true, just before it closes
        /// the window.
        /// </summary>
        bool _IsBtnSave = false;
        /// <summary>
        /// Read by SaveConfiguration after ShowDialog returns, to decide whether any device writes
        /// follow.
        /// </summary>
        public bool IsBtnSave
        {
            get { return _IsBtnSave; }
            set { value = _IsBtnSave; }
        }

        /// <summary>
        /// Backing flag for IsBtnRestore; only BtnRestore_Click sets it to true, after all of its
        /// checks pass.
        /// </summary>
        bool _IsBtnRestore = false;
        /// <summary>
        /// Read by RestoreConfiguration after ShowDialog returns, to decide whether the restore
        /// writes follow.
        /// </summary>
        public bool IsBtnRestore
        {
            get { return _IsBtnRestore; }
            set { value = _IsBtnRestore; }
        }
        /// <summary>
        /// Its type code picks DrivePath and the file length rules, and its named items receive
        /// every write in the save and restore sequences.
        /// </summary>
        private ClientNDDADevice Device { get; set; }
        readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds the extension with its leading dot, such as ".spare", or the combo tag "*.*" when
        /// the typed name has no dot. The click handlers and validateFile compare it
        /// case-sensitively, while WriteConfigurationFile lowers it first.
        /// </summary>
        private string Extention = string.Empty;
        public string FilePath = string.Empty;
        public string FileName = string.Empty;
        /// <summary>
        /// Drive prefix passed with DrivePath to GetDirFileInfo whenever the card directory is
        /// listed.
        /// </summary>
        private string DriveName = "a:";
        /// <summary>
        /// Listing taken in the constructor and shown unfiltered when the type combo is on "*.*".
        /// It stays an empty list when the device is not Modbus or the dialog was opened for PC
        /// transfer.
        /// </summary>
        List<SDCardTreeViewItem> DirectoryContentsList = new List<SDCardTreeViewItem>();
        /// <summary>
        /// Config folder on the card, set once in the constructor from the device type code and
        /// then used for listing and for the root directory lookups.
        /// </summary>
        public string DrivePath;
        /// <summary>
        /// Created in the constructor. Validation and filtering search its DicSDCardTreeView, and
        /// its progress and status properties carry the transfer display for both save paths.
        /// </summary>
        public FileTransferOperation _fileTransferOperation;
        /// <summary>
        /// Set only while the matrix save or restore dialog is open. It makes BtnSave_Click offer
        /// to switch a name without ".matrix" to that extension.
        /// </summary>
        public bool IsfromLaunchCMCurveScreen;
        private IDeviceWidget _DeviceWidget;
        /// <summary>
        /// Set by Widget_WidgetClosed. ParseUpDownGroupitems stops early only when this is true and
        /// communication has also failed.
        /// </summary>
        bool IsWidgetClosed;

        /// <summary>
        /// Opened by Save5700FileFormattoComputer on the calling thread and closed at the end of
        /// StartSave5700NativeData on the worker thread. Every header and item line goes through
        /// it.
        /// </summary>
        private FormattingStreamWriter fileStreamWriter;
        /// <summary>
        /// Progress counters for the local file path. The total is the element count of the chosen
        /// top-level group, and the current count grows by one per top-level child parsed.
        /// </summary>
        private double TotalUpDownItemsCount = 0;
        private double CurrentUpDownItemsCount = 0;
        /// <summary>
        /// Maps an item name to the unit or enum label written for it. A later item whose Unit
        /// property names that item reuses the same unit text.
        /// </summary>
        Dictionary<string, object> DicValues = new Dictionary<string, object>();
        /// <summary>
        /// Fixed culture, so numbers in the text file use '.' as the decimal separator whatever the
        /// PC's regional settings are.
        /// </summary>
        private CultureInfo _EnglishCultureInfo = new CultureInfo("en-US");

        public SaveOrRestoreWindow(ClientNDDADevice device, bool RestoreOperation, bool saveorloadfromPC = false)
        {
            Device = device;
            // The type code picks the card folder: 78 and 79 share one folder, 76 and 82 share
            // another, and every other code falls to the default.
            switch (Device.Identity.DeviceTypeCode)
            {
                case 78:
                case 79:
                    DrivePath = "1600\\Config";
                    break;
                case 76:
                case 82:
                    DrivePath = "4700\\Config";
                    break;
                default:
                    DrivePath = "5700\\Config";
                    break;
            }
            InitializeComponent();
            // Closing the window always restarts device subscriptions, so a pause set by a
            // transfer does not outlast the dialog.
            Closed += SaveOrRestoreWindow_Closed;


            // For restore, the name comes from picking a row in the list, which
            // DestLstExplorer_SelectionChanged copies into the locked name box.
            if (RestoreOperation)
            {
                TbxFileName.IsEnabled = false;
            }
            // The matrix file type is offered only when the device has the "ED" feature.
            if (!Device.IsFeatureEnabled("ED"))
            {
                CmbMatrix.Visibility = Visibility.Collapsed;
            }
            ApplyLabels();
            // Must exist before the listing call below and before the PropertyChanged subscription
            // that follows it.
            _fileTransferOperation = new FileTransferOperation(Device);

            bool IsSucessfull = false;

            // The card listing is fetched only for Modbus devices in card mode. The success flag
            // it returns is not examined afterwards.
            if ((device.IsFeatureEnabled("IsModbus")) && (!saveorloadfromPC))
            {
                DirectoryContentsList = _fileTransferOperation.GetDirFileInfo(DrivePath, DriveName, true, out IsSucessfull, false);
            }
            DestLstExplorer.SelectionChanged += DestLstExplorer_SelectionChanged;
            _fileTransferOperation.PropertyChanged += _fileTransferOperation_PropertyChanged;
        }
        /// <summary>
        /// Pauses all device subscriptions when a transfer starts and restarts them when
        /// IsFileTransferOperationinProgress turns false. Other property changes are ignored.
        /// </summary>
        void _fileTransferOperation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsFileTransferOperationinProgress")
            {
                if (!_fileTransferOperation.IsFileTransferOperationinProgress)
                {
                    Device.StartAllSubscription();
                }
                else
                {
                    Device.PauseAllSubscription();
                }
            }
        }
        void SaveOrRestoreWindow_Closed(object sender, EventArgs e)
        {
            Device.StartAllSubscription();
        }

        /// <summary>
        /// Validates the typed name and, if it passes, sets the save flag and closes the window;
        /// SaveConfiguration then does the device work. An empty name box makes the click do
        /// nothing, and any exception is logged with the window left open.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResults result = MessageBoxResults.No;
            if (!string.IsNullOrEmpty(TbxFileName.Text))
            {
                // Splits the text box into FileName and Extention before any check reads them.
                GetFileName();
                # region Validation
                // "*.*" means the name had no dot while the combo was on the all-types entry, so
                // no file type is known and saving is refused.
                if (Extention == "*.*")
                {
                    ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("SpecifyFileType"), DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                    return;
                }
                try
                {
                    // Name plus extension over 23 characters is too long. Codes other than 76, 79
                    // and 82 always reject it; those three reject only when the name alone exceeds
                    // 19 characters and the extension is .spare, .xfer or .matrix. Example: a
                    // 20-character name with ".spare" (26) is rejected on every device. An
                    // 18-character name with ".matrix" (25) passes on code 76.
                    if ((FileName.Length + Extention.Length) > 23)
                    {
                        string desFilelengthMsg = string.Empty;
                        bool IsFelengthExceedMsgDisplay = Device.Identity.DeviceTypeCode != 76 && Device.Identity.DeviceTypeCode != 79 && Device.Identity.DeviceTypeCode != 82;
                        switch (Device.Identity.DeviceTypeCode)
                        {
                            case 78:
                                desFilelengthMsg = Device.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                                break;
                            case 76:
                            case 79:
                            case 82:
                                if (FileName.Length > 19)
                                {
                                    if (Extention == ".spare" || Extention == ".xfer" || Extention == ".matrix")
                                    {
                                        desFilelengthMsg = Device.ResourceProvider.GetString("FileLengthExceedsDescription_4700C");
                                        IsFelengthExceedMsgDisplay = true;
                                    }
                                }
                                break;

                            default:
                                desFilelengthMsg = Device.ResourceProvider.GetString("FileLengthExceedsDescription");
                                break;

                        }
                        if (IsFelengthExceedMsgDisplay)
                        {
                            ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("FileLengthExceedsError") + "\n" + desFilelengthMsg, DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                            return;
                        }
                    }
                    #endregion

                    // Looks for a file with the same full name in the root config directory
                    // listing. A match asks before overwriting, and No cancels the save with the
                    // dialog still open.
                    string RootpathDirectory = _fileTransferOperation.GetUpdatedRootDirectoryPath(DrivePath, "a:");
                    SDCardTreeViewItem SelectedFile = null;
                    if (_fileTransferOperation.DicSDCardTreeView.ContainsKey(RootpathDirectory))
                    {
                        SelectedFile = _fileTransferOperation.DicSDCardTreeView[RootpathDirectory].Where(dlst => dlst.FileName == FileName + Extention).FirstOrDefault();
                    }
                    if (SelectedFile != null)
                    {
                        result = ProlinkMessageBox.Show((FileName) + " " + DeviceIdentity.stringProvider.GetString("FileExist"), DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
                        if (result == MessageBoxResults.No)
                        {
                            return;
                        }
                    }

                    // From the curve screen, a file not ending in .matrix can be switched to it,
                    // and the first dot-separated piece becomes the name. Example: "curve" with
                    // ".spare" gives "curve.spare", which splits into two pieces, so FileName
                    // becomes "curve" and Extention ".matrix". Answering No keeps the dialog open.
                    if (IsfromLaunchCMCurveScreen && Extention != ".matrix")
                    {
                        result = ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("MatrixConfigurationSaveAsMatrixExtention"),
                                                        DeviceIdentity.stringProvider.GetString("ProLinkIII"),
                                                        MessageBoxButtons.YesNo,
                                                        MessageBoxImage.Information);
                        if (result == MessageBoxResults.Yes)
                        {
                            string[] Extentiontype = (FileName + Extention).Split('.');
                            if (Extentiontype.Count() > 1)
                            {
                                FileName = Extentiontype[0];
                                Extention = ".matrix";
                            }
                            _IsBtnSave = true;
                            Close();
                        }
                        else
                            return;
                    }
                    else
                    {
                        // Any other case, including .matrix from the curve screen, closes with the
                        // save flag set and no further prompt.
                        _IsBtnSave = true;
                        Close();
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// Restore order: the file must exist in the listing with a known extension, then the same
        /// length rule as saving applies. Only after both checks is the restore flag set and the
        /// window closed. An empty name box does nothing.
        /// </summary>
        private void BtnRestore_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(TbxFileName.Text))
            {
                GetFileName();
                #region Validation
                // validateFile also rejects an existing file whose extension is not one of the
                // three configuration types.
                if (!validateFile())
                {
                    ProlinkMessageBox.Show(String.Format(DeviceIdentity.stringProvider.GetString("SelectvalidDeviceConfiguration"), (FileName + Extention)), DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // Same length rule and messages as in BtnSave_Click, keyed on the device type
                // code.
                if ((FileName.Length + Extention.Length) > 23)
                {
                    string desFilelengthMsg = string.Empty;
                    bool IsFelengthExceedMsgDisplay = Device.Identity.DeviceTypeCode != 76 && Device.Identity.DeviceTypeCode != 79 && Device.Identity.DeviceTypeCode != 82;
                    switch (Device.Identity.DeviceTypeCode)
                    {
                        case 78:
                            desFilelengthMsg = Device.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                            break;
                        case 76:
                        case 79:
                        case 82:
                            if (FileName.Length > 19)
                            {
                                if (Extention == ".spare" || Extention == ".xfer" || Extention == ".matrix")
                                {
                                    desFilelengthMsg = Device.ResourceProvider.GetString("FileLengthExceedsDescription_4700C");
                                    IsFelengthExceedMsgDisplay = true;
                                }
                            }
                            break;
                        default:
                            desFilelengthMsg = Device.ResourceProvider.GetString("FileLengthExceedsDescription");
                            break;
                    }
                    if (IsFelengthExceedMsgDisplay)
                    {
                        ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("FileLengthExceedsError") + "\n" + desFilelengthMsg, DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                }



                #endregion
                _IsBtnRestore = true;
                Close();
            }
        }

        /// <summary>
        /// This method gets the selected file information from SDCardDictionary and check for validation.(UI-16)
        /// </summary>
        /// <returns></returns>
        private bool validateFile()
        {
            // Returns true only when the root config directory listing holds a file named FileName
            // plus Extention and that extension is .spare, .matrix or .xfer, compared
            // case-sensitively. A missing directory key, or a name typed without a dot while the
            // combo shows "*.*", gives false.
            string userSelectedDirectoryPath = _fileTransferOperation.GetUpdatedRootDirectoryPath(DrivePath, "a:");
            if (_fileTransferOperation.DicSDCardTreeView.ContainsKey(userSelectedDirectoryPath))
            {
                SDCardTreeViewItem SelectedFile = _fileTransferOperation.DicSDCardTreeView[userSelectedDirectoryPath].Where(lst => lst.FileName == (FileName + Extention)).FirstOrDefault();
                if (SelectedFile != null)
                {
                    if (Extention == ".spare" || Extention == ".matrix" || Extention == ".xfer")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Rebuilds the file list for the chosen type. For "*.*" the constructor's listing is shown
        /// as is. Otherwise every directory in DicSDCardTreeView is scanned, and any file whose
        /// name contains the tag text anywhere is kept, skipping null entries.
        /// </summary>
        private void CmbExtType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string type = ((ComboBoxItem)CmbExtType.SelectedItem).Tag.ToString();
            List<SDCardTreeViewItem> ftidlist = new List<SDCardTreeViewItem>();

            if (type == "*.*")
            {
                ftidlist = DirectoryContentsList;
            }
            else
            {
                foreach (KeyValuePair<string, List<SDCardTreeViewItem>> block in _fileTransferOperation.DicSDCardTreeView)
                {
                    foreach (SDCardTreeViewItem ftidlst in block.Value)
                    {
                        if (ftidlst != null)
                        {
                            if (ftidlst.FileName.Contains(type))
                            {
                                ftidlist.Add(ftidlst);
                            }
                        }
                    }
                }

            }
            // DirectoryContentsList starts as an empty list, so this is false only when the
            // constructor's listing call returned null; the grid and path box are then left
            // unchanged.
            if (DirectoryContentsList != null)
            {
                TbxDirectory.Text = DrivePath + @"\";
                DestLstExplorer.ItemsSource = ftidlist;
            }
        }

        /// <summary>
        /// Copies the selected row's file name into the name box and clears the box when the
        /// selection goes away. A selected item that is not an SDCardTreeViewItem also clears it.
        /// </summary>
        private void DestLstExplorer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            var row = dataGrid as DataGrid;

            if (row != null)
            {
                var rows = row.SelectedItem as SDCardTreeViewItem;

                if (rows != null)
                {
                    TbxFileName.Text = rows.FileName;
                }
                else
                {
                    TbxFileName.Text = string.Empty;
                }
            }
        }

        private void GetFileName()
        {
            // Example: "cfg.spare" gives FileName "cfg" and Extention ".spare". "a.b.spare" gives
            // "a" and ".b", since only the first two pieces are used.
            string[] Extentiontype = TbxFileName.Text.Split('.');
            if (Extentiontype.Count() > 1)
            {
                FileName = Extentiontype[0];
                Extention = "." + Extentiontype[1];
            }
            else
            {
                // With no dot, the whole text is the name and the extension is the selected combo
                // item's tag, which may be "*.*".
                FileName = TbxFileName.Text;
                Extention = ((ComboBoxItem)CmbExtType.SelectedItem).Tag.ToString();
            }
        }

        /// <summary>
        /// Apply Labels 
        /// </summary>
        private void ApplyLabels()
        {
            // Button and label texts come from the shared string provider at construction time.
            TblkDirectory.Text = DeviceIdentity.stringProvider.GetString("BrowsePath");
            TblkFileName.Text = DeviceIdentity.stringProvider.GetString("FileName");
            BtnSave.Content = DeviceIdentity.stringProvider.GetString("SaveButton");
            BtnRestore.Content = DeviceIdentity.stringProvider.GetString("Load");
            BtnCancel.Content = DeviceIdentity.stringProvider.GetString("Cancel");
        }

        public string SaveMatrixConfiguration()
        {
            // Disabling the combo before SaveConfiguration runs skips its type switch, so the
            // matrix title and CmbMatrix selection set here stay in effect.
            CmbExtType.IsEnabled = false;
            Title = string.Format(DeviceIdentity.stringProvider.GetString("SaveMatrixConfigurationGen5"), Device.Identity.DeviceFamily);
            CmbExtType.SelectedIndex = CmbExtType.Items.IndexOf(CmbMatrix);
            // Added for Backup and Load with .matrix.
            // Here we are passing Matrix file as we are launching from CMCURVES screen we need to assume .matrix file to save our matrix config  
            IsfromLaunchCMCurveScreen = true;
            // The flag has to be set before this call, because its ShowDialog runs BtnSave_Click,
            // which reads it. It is cleared once the dialog and device writes are finished.
            string result = SaveConfiguration("ConcMeasMatrix");
            IsfromLaunchCMCurveScreen = false;
            return result;
        }

        /// <summary>
        /// Shows the dialog modally. If a save was confirmed, it writes the name, then the type
        /// code through WriteConfigurationFile, then SaveConfigFile = 1, and waits in
        /// UpdateSaveorRestoreStatus. It returns a string-resource key: empty when cancelled, and
        /// the failure key when the type or trigger write is bad.
        /// </summary>
        public string SaveConfiguration(string Filetype = null)
        {
            BtnSave.Visibility = Visibility.Visible;
            // The type switch runs only while the combo is enabled. Filetype selects one entry and
            // collapses the other two type entries; any other value, including null, selects the
            // all-types entry.
            if (CmbExtType.IsEnabled)
            {
                ComboBoxItem comboitem = null;
                switch (Filetype)
                {
                    case "ConcMeasMatrix":
                        comboitem = CmbMatrix;
                        Backup.Visibility = Visibility.Collapsed;
                        Transfer.Visibility = Visibility.Collapsed;
                        break;
                    case "BackupFiles":
                        comboitem = Backup;
                        CmbMatrix.Visibility = Visibility.Collapsed;
                        Transfer.Visibility = Visibility.Collapsed;
                        break;
                    case "ReplicateFiles":
                        comboitem = Transfer;
                        CmbMatrix.Visibility = Visibility.Collapsed;
                        Backup.Visibility = Visibility.Collapsed;
                        break;
                    default:
                        comboitem = cmbItemAll;
                        break;
                }
                CmbExtType.SelectedIndex = CmbExtType.Items.IndexOf(comboitem);
                Title = DeviceIdentity.stringProvider.GetString("SaveConfigurationWizard");
            }
            BtnSave.Visibility = Visibility.Visible;
            // Blocks until the window closes. By then the click handlers have set FileName,
            // Extention and the save flag.
            ShowDialog();

            if (IsBtnSave)
            {
                // Only the name without its extension goes to the device, since the type is sent
                // separately as ConfigFileType.
                Device.Write("ConfigFileFileName", FileName);
                if (WriteConfigurationFile() == StatusCode.Good)
                {
                    if (StatusCode.IsGood(Device.Write("SaveConfigFile", 1)))
                    {
                        return UpdateSaveorRestoreStatus();
                    }
                }
                return "FailedtoSaveFileinSDcard";
            }
            return string.Empty;
        }

        public string RestoreMatrixConfiguration()
        {
            // As in SaveMatrixConfiguration, the combo is disabled before RestoreConfiguration
            // runs, so its type switch and wizard title are skipped.
            Title = string.Format(DeviceIdentity.stringProvider.GetString("RestoreMatrixConfigurationGen5"), Device.Identity.DeviceFamily);
            CmbExtType.SelectedIndex = CmbExtType.Items.IndexOf(CmbMatrix);
            CmbExtType.IsEnabled = false;
            // Added for Backup and Load with .matrix.
            // Here we are passing Matrix file as we are launching from CMCURVES screen we need to assume .matrix file to load our matrix config
            IsfromLaunchCMCurveScreen = true;
            string Filetype = "ConcMeasMatrix";
            // The flag is held for the whole modal dialog and cleared once the restore writes and
            // polling return.
            string result = RestoreConfiguration(Filetype);
            IsfromLaunchCMCurveScreen = false;
            return result;
        }

        /// <summary>
        /// Same dialog flow as SaveConfiguration, but the three writes are joined with &amp;&amp;.
        /// They stop at the first bad status and return the failure key without polling.
        /// </summary>
        public string RestoreConfiguration(string Filetype = null)
        {
            BtnRestore.Visibility = Visibility.Visible;
            if (CmbExtType.IsEnabled)
            {
                ComboBoxItem comboitem = null;
                switch (Filetype)
                {
                    case "ConcMeasMatrix":
                        comboitem = CmbMatrix;
                        Backup.Visibility = Visibility.Collapsed;
                        Transfer.Visibility = Visibility.Collapsed;
                        break;
                    case "BackupFiles":
                        comboitem = Backup;
                        CmbMatrix.Visibility = Visibility.Collapsed;
                        Transfer.Visibility = Visibility.Collapsed;
                        break;
                    case "ReplicateFiles":
                        comboitem = Transfer;
                        CmbMatrix.Visibility = Visibility.Collapsed;
                        Backup.Visibility = Visibility.Collapsed;
                        break;
                    default:
                        comboitem = cmbItemAll;
                        break;
                }
                CmbExtType.SelectedIndex = CmbExtType.Items.IndexOf(comboitem);
                Title = DeviceIdentity.stringProvider.GetString("RestoreConfigurationWizard");
            }
            BtnRestore.Visibility = Visibility.Visible;
            ShowDialog();
            if (IsBtnRestore)
            {
                if ((StatusCode.IsGood(Device.Write("ConfigFileFileName", FileName))) && (StatusCode.IsGood(WriteConfigurationFile())) && (StatusCode.IsGood(Device.Write("RestoreConfigFile", 1))))
                {
                    return UpdateSaveorRestoreStatus();

                }
                return "FailedtoLoadFilefromSDcard";
            }
            return string.Empty;

        }



        /// <summary>
        /// Maps the current Extention, ignoring case, to a ConfigFileType code: .spare gives 1,
        /// .xfer 3, .matrix 5, and anything else 1. For .matrix, CurveConfigurationIndex is read
        /// from the device and copied into ConfigFileMatrixBeingConfiguredIndex, and that second
        /// write's status is returned.
        /// </summary>
        public StatusCode WriteConfigurationFile()
        {
            StatusCode result = StatusCode.Bad;
            switch (Extention.ToLower())
            {
                case ".spare":
                    result = Device.Write("ConfigFileType", 1);
                    break;
                case ".xfer":
                    result = Device.Write("ConfigFileType", 3);
                    break;
                case ".matrix":
                    result = Device.Write("ConfigFileType", 5);
                    if (StatusCode.IsGood(result))
                    {
                        short data1;
                        data1 = Device.ReadValue<short>("CurveConfigurationIndex");
                        result = Device.Write("ConfigFileMatrixBeingConfiguredIndex", data1);
                    }
                    break;
                default:
                    result = Device.Write("ConfigFileType", 1);
                    break;
            }
            return result;
        }
        //Added for PA & FF Guardband
        public StatusCode WriteConfigurationFile(string extension)
        {
            StatusCode result = StatusCode.Bad;
            switch (extension.ToLower())
            {
                case ".spare":
                    result = Device.Write("ConfigFileType", 1);
                    break;
                case ".xfer":
                    result = Device.Write("ConfigFileType", 3);
                    break;
                case ".matrix":
                    result = Device.Write("ConfigFileType", 5);
                    if (StatusCode.IsGood(result))
                    {
                        short data1;
                        data1 = Device.ReadValue<short>("CurveConfigurationIndex");
                        result = Device.Write("ConfigFileMatrixBeingConfiguredIndex", data1);
                    }
                    break;
                default:
                    result = Device.Write("ConfigFileType", 1);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Example: a FileInfo for "cfg.spare" gives Extention ".spare" and FileName "cfg". Replace
        /// removes every occurrence of the extension text, and a file without an extension leaves
        /// both fields as they were.
        /// </summary>
        public void GetFileNameExtention(FileInfo File)
        {
            if (!string.IsNullOrEmpty(File.Name) && !string.IsNullOrEmpty(File.Extension))
            {
                Extention = File.Extension;
                FileName = File.Name.Replace(File.Extension, string.Empty).Trim();
            }
        }

        /// <summary>
        /// Polls about every 200 ms, reading progress before the delay and status after it, and
        /// continues while the status is 2 and progress is not 100. A final status of 0 gives the
        /// no-error key, and any other value, for example 1, gives the with-error key. The loop has
        /// no other exit.
        /// </summary>
        private string UpdateSaveorRestoreStatus()
        {
            int fileprogresstatus = 0;
            int fileprogresstvalue = 0;
            do
            {
                fileprogresstvalue = Device.ReadValue<int>("ConfigFileProgress");
                System.Threading.Thread.Sleep(200);
                fileprogresstatus = Device.ReadValue<int>("ConfigFileStatus");


            } while (fileprogresstatus == 2 && fileprogresstvalue != 100);
            return (fileprogresstatus == 0 ? "FileSucessfullySavedwithNoError" : "FileSucessfullySavedwithError");
        }

        /// <summary>
        /// Either builds the file locally through Save5700FileFormattoComputer, or has the device
        /// write it to its card and copies it to fileInfo's location. The widget's closed event is
        /// hooked first, so the local path can stop once the widget is gone.
        /// </summary>
        public bool SaveConfigurationToComputer(FileInfo fileInfo, IDeviceWidget DeviceWidget)
        {
            _DeviceWidget = DeviceWidget;
            _DeviceWidget.Widget.WidgetClosed += Widget_WidgetClosed;
            bool result = true;
            GetFileNameExtention(fileInfo);
            StatusCode file = StatusCode.Bad;
            bool Is5551Supports = false;
            bool Is5571Supports = false;
            // The two register bits are read only over Modbus; on other connections both stay
            // false.
            if (Device.IsFeatureEnabled("IsModbus"))
            {
                Is5551Supports = Device.ReadValue<bool>("Register5590Bit6");
                Is5571Supports = Device.ReadValue<bool>("Register5591Bit1");
            }
            // The local path is taken when either register bit is true or the device is simulated,
            // offline or HART; it returns true as soon as the worker has started.
            if (Is5551Supports || Is5571Supports || Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline") || Device.IsFeatureEnabled("IsHart"))
            {
                return Save5700FileFormattoComputer(fileInfo);
            }
            else
            {
                // Card path: the name write, type write and SaveConfigFile trigger must each
                // succeed before the next one runs. Any failure returns false.
                if (!StatusCode.IsGood(Device.Write("ConfigFileFileName", FileName)))
                {
                    result = false;
                }
                else if (StatusCode.IsGood(WriteConfigurationFile()))
                {
                    file = Device.Write("SaveConfigFile", 1);
                    // One-second pause after the trigger, before progress is polled.
                    System.Threading.Thread.Sleep(1000);
                    if (StatusCode.IsGood(file))
                    {
                        int fileprogresstatus = 0;
                        int fileprogresstvalue = 0;
                        // Same stop condition as UpdateSaveorRestoreStatus, but with no delay
                        // between reads.
                        do
                        {
                            fileprogresstvalue = Device.ReadValue<int>("ConfigFileProgress");
                            fileprogresstatus = Device.ReadValue<int>("ConfigFileStatus");
                        } while (fileprogresstatus == 2 && fileprogresstvalue != 100);
                        bool IsSucessfull = true;
                        List<SDCardTreeViewItem> DirectoryContentList = new List<SDCardTreeViewItem>();
                        SDCardTreeViewItem treeviewitem = null;
                        int iterate = 0;
                        Stopwatch watch = new Stopwatch();
                        watch.Start();
                        // Spins for 8 seconds updating the shared progress properties. The bar
                        // shows whole elapsed seconds times 14, so it reads 98 after 7 seconds.
                        do
                        {
                            _fileTransferOperation.ItemTransferStatusVisibility = _fileTransferOperation.ProgressBarVisibility = Visibility.Visible;
                            _fileTransferOperation.ItemTransferStatus = Device.ResourceProvider.GetString("PreparingToFileTransfer");
                            _fileTransferOperation.ProgressBarValue = watch.Elapsed.Seconds * 14;

                        } while (watch.Elapsed <= TimeSpan.FromMilliseconds(8000));
                        watch.Stop();

                        _fileTransferOperation.ItemTransferStatusVisibility = _fileTransferOperation.ProgressBarVisibility = Visibility.Collapsed;
                        // The listing is read on the UI thread through the dispatcher, up to three
                        // times, stopping as soon as a non-empty list comes back. The file is then
                        // looked up by its full name, so a non-empty list without it still leaves
                        // treeviewitem null and the result false.
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            while (DirectoryContentList.Count == 0 && iterate < 3)
                            {
                                DirectoryContentList = _fileTransferOperation.GetDirFileInfo(DrivePath, DriveName, true, out IsSucessfull, false);
                                treeviewitem = DirectoryContentList.Where(lst => lst.FileName == (FileName + Extention)).FirstOrDefault();
                                iterate++;
                            }
                        }));
                        if (treeviewitem == null)
                        {
                            result = false;
                            // The log records the listing size and two device exception registers,
                            // to help trace why the file was not found.
                            log.Info(string.Format("Reading directory failed. DirectoryListCount = {0}, Directory Exception = {1}, FileException = {2}", DirectoryContentList.Count, Device.ReadValue<int>("DirreadException"), Device.ReadValue<int>("FileExceptionRegister")));
                        }
                        else
                        {
                            //For 4700 devices new file transfer method added.need to pass Treeviewitem.This is to avoid extra reading the dictionary to get SDCard file info. 
                            if (Device.IsJFileDevice || Device.Identity.DeviceTypeCode == 82)
                            {
                                // For these devices the list is cut down to the single found file,
                                // and the target's folder, not its full path, is passed as the
                                // destination.
                                DirectoryContentList.Clear();
                                DirectoryContentList.Add(treeviewitem);
                                _fileTransferOperation._DirName = @"a:\Config";
                                _fileTransferOperation.Read4700DeviceFilesToPC(_fileTransferOperation._DirName, System.IO.Path.GetDirectoryName(fileInfo.FullName), DirectoryContentList, false);
                            }
                            else
                            {
                                // Other devices copy the one file by name and byte size straight
                                // to fileInfo.FullName.
                                _fileTransferOperation.ReadFile(@"a:\Config\",
                                                                        treeviewitem.FileName, treeviewitem.FileSizeInBytes, fileInfo.FullName);
                            }
                        }
                    }
                    else
                    {
                        result = false;
                    }

                }
                else
                {
                    result = false;
                }
                return result;
            }
        }

        /// <summary>
        /// Only sets the flag; the parse loop checks it between items.
        /// </summary>
        void Widget_WidgetClosed(object source, EventArgs ev)
        {
            IsWidgetClosed = true;
        }

        /// <summary>
        /// Opens the output file with ISO-8859-1 encoding and en-US formatting, then hands the work
        /// to a new STA thread and returns true at once. The result is reported later through the
        /// widget's status controls, and the worker closes the writer.
        /// </summary>
        bool Save5700FileFormattoComputer(FileInfo fileinfo)
        {
            fileStreamWriter = new FormattingStreamWriter(fileinfo.FullName, false, Encoding.GetEncoding("iso-8859-1"), new CultureInfo("en-US"));

            Thread t = new Thread(delegate()
            {
                StartSave5700NativeData(fileinfo);
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            return true;
        }
        /// <summary>
        /// This method is used to validate each item and write to the file and ant errors will be captured in FormattingStreamWriter.
        /// </summary>
        /// <param name="fileinfo"></param>
        void StartSave5700NativeData(FileInfo fileinfo)
        {
            // Looks up the widget's status, progress and button controls by name. When neither the
            // status text nor the progress bar exists, the curve screen's control names are tried
            // for those two.
            IProLinkControl _SaveDeviceToPCConfigurationStatus = _DeviceWidget.GetControl("SaveToComputerTransferStatus");
            IProLinkControl _SaveDeviceConfigurationToPCProgressBar = _DeviceWidget.GetControl("SaveDeviceConfigurationToPCProgressBar");
            IProLinkControl _SaveDeviceConfigurationToPCStatus = _DeviceWidget.GetControl("SaveDeviceToPCConfigurationStatus");
            IProLinkControl _SaveConfigDevicetoPCButtonOperation = _DeviceWidget.GetControl("SaveConfigDevicetoPCButtonOperation");

            if ((_SaveDeviceToPCConfigurationStatus == null) && (_SaveDeviceConfigurationToPCProgressBar == null))
            {
                _SaveDeviceConfigurationToPCProgressBar = _DeviceWidget.GetControl("SaveNloadCurveToAFile");
                _SaveDeviceToPCConfigurationStatus = _DeviceWidget.GetControl("SaveorLoadMatrixConfigurationStatus");

            }
            // The extension, ignoring case, picks which group of the native file section is
            // walked. Any extension other than .matrix, .spare or .xfer uses the factory group.
            Section nativefileobj = Device.NDDADeviceConfiguration.GetSection("NativeFileSection");
            UpDownGroupDefinition updown = null;
            if (fileinfo.Extension.ToLower() == ".matrix")
            {
                updown = nativefileobj.GetElement("MatrixConfigurationData") as UpDownGroupDefinition;
            }
            else if ((fileinfo.Extension.ToLower() == ".spare"))
            {
                updown = nativefileobj.GetElement("SpareConfigurationData") as UpDownGroupDefinition;
            }
            else if ((fileinfo.Extension.ToLower() == ".xfer"))
            {
                updown = nativefileobj.GetElement("XferConfigurationData") as UpDownGroupDefinition;
            }
            else
            {
                updown = nativefileobj.GetElement("FactoryConfigurationData") as UpDownGroupDefinition;
            }
            // The header is written before the items, and the total is the group's top-level
            // element count used for the percentage.
            TotalUpDownItemsCount = updown.GetElementCount();
            updownFileHeader();
            // ParseUpDownGroupitems returns false only when communication failed and the widget
            // was closed. Either way the button is re-enabled, the progress bar and status text
            // are hidden, and the file is closed.
            if (ParseUpDownGroupitems(updown, false))
            {
                _fileTransferOperation.ProgressBarValue = 100;
                var gridstatus = _SaveDeviceConfigurationToPCStatus as ProLinkImageStateGrid;
                if (gridstatus != null)
                {
                    gridstatus.Visible = true;
                    gridstatus.SetStatus("SaveToComputerCompletedStatusInfo");
                }
                if (_SaveConfigDevicetoPCButtonOperation != null)
                {
                    _SaveConfigDevicetoPCButtonOperation.Enabled = true;
                }
            }
            else
            {
                var gridstatus = _SaveDeviceConfigurationToPCStatus as ProLinkImageStateGrid;
                if (gridstatus != null)
                {
                    gridstatus.Visible = true;
                    gridstatus.SetStatus("FailedtoSaveToComputerCompletedStatusInfo");
                }
                if (_SaveConfigDevicetoPCButtonOperation != null)
                {
                    _SaveConfigDevicetoPCButtonOperation.Enabled = true;
                }
            }
            if (_SaveDeviceConfigurationToPCProgressBar != null)
            {
                var progressbar = _SaveDeviceConfigurationToPCProgressBar as ProLinkProgressBar;
                if (progressbar != null)
                {
                    progressbar.Visible = false;
                }
            }
            if (_SaveDeviceToPCConfigurationStatus != null)
            {
                var grid = _SaveDeviceToPCConfigurationStatus as ProLinkStaticTextBlock;
                if (grid != null)
                {
                    grid.Visible = false;
                }
            }
            var _SaveorLoadButton = _DeviceWidget.GetControl("SaveButton");
            if (_SaveorLoadButton != null)
            {
                // This method runs on the worker thread, so the message box goes through the UI
                // dispatcher, and Invoke waits until it is dismissed.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("DownLoadConfigurationSucess"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                }));

                _SaveorLoadButton.Enabled = true;
            }
            IDeviceWidget deviceWidget = Device.Context.GetWidget("SaveConfigurationWizard");
            if (deviceWidget != null)
            {
                WizardWidget _SaveOrLoadWizard = deviceWidget.Widget as WizardWidget;
                if (_SaveOrLoadWizard != null)
                {
                    // Re-enables the wizard's buttons in the given pattern once the file is done.
                    _SaveOrLoadWizard.SetButtonState(true, false, true);
                }
            }
            // Reached on both the success and failure paths, after all lines have been written.
            fileStreamWriter.Close();
        }

        /// <summary>
        /// Writes the header: tag, UID in uppercase hex, software revision, device date with '-'
        /// turned into '/', device name, DST state and time zone, then a blank line, column titles
        /// and a dashed rule. Example: a DeviceUID of 255 prints as UID:FF. Offline devices use the
        /// PC's current date and time instead of the device date.
        /// </summary>
        void updownFileHeader()
        {
            string tag = Device.ReadValue<string>("Tag_Str8");
            uint deviceID = Device.ReadValue<uint>("DeviceUID");
            string uid = deviceID.ToString("X");
            UInt16 softwareRevision = Device.ReadValue<UInt16>("TransmitterSoftwareRevision");
            string performedondate = Device.ReadValue<string>("TransmitterDate");
            string devicename = GetDevcieName(Device.Identity.DeviceTypeCode);
            if (Device.IsFeatureEnabled("IsOffline"))
            {
                performedondate = Convert.ToString(System.DateTime.Now);
            }
            string date = performedondate.Replace("-", "/");

            bool dst = Device.ReadValue<bool>("DayLightSavingsTime");
            ushort zone = Device.ReadValue<ushort>("TimeZone");
            string Addloc = "Addr";
            string Name = "Name";
            string Value = "Value";
            string enabled = "Enabled";
            string disabled = "Disabled";
            string getzone = string.Empty;
            string DST = dst ? enabled : disabled;

            // Time zone text: an AlternateName without '-' gets a '+' prefix, followed by ') ' and
            // the enum item's own text. One with '-' is used as is. If no item matches the zone
            // value, the exception is logged and the zone prints empty.
            EnumItemDefinition edf = Device.NDDADeviceConfiguration.GetEnumeration("TimeZoneEnumeration").GetItemMatchingValue(zone);
            try
            {

                //there will not be any "-" sign in the enum values.
                getzone = (!edf.AlternateName.Contains('-')) ? "+" + edf.AlternateName + ") " + edf : edf.AlternateName;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            // Placeholder {6} puts the device name on the second line, after the embedded line
            // break.
            fileStreamWriter.WriteLine("TAG:{0} UID:{1} SW:{2} DATE:{3} \nDevice:{6} DST:{4} Zone:(GMT {5}", tag, uid, (int)softwareRevision, date, DST, getzone, devicename);
            fileStreamWriter.WriteLine();
            fileStreamWriter.WriteLine("{0, 1} {1, 8} {2, 22}", Addloc, Name, Value);
            fileStreamWriter.Write("-------------------------------------------------------------------------------------\n");
        }

        /// <summary>
        /// Codes 72 and 78 share a label, and any code not listed gets the same label as 70.
        /// </summary>
        private string GetDevcieName(int deviceTypeCode)
        {
            string devcice = string.Empty;
            switch (deviceTypeCode)
            {
                case 72:
                case 78:
                    devcice = "Ethernet";
                    break;
                case 70:
                    devcice = "Config I/O";
                    break;
                case 76:
                    devcice = "4700C";
                    break;
                case 82:
                    devcice = "4700IS";
                    break;
                case 73:
                    devcice = "FOUNDATION Fieldbus";
                    break;
                case 71:
                    devcice = "Intrinsically Safe";
                    break;
                case 74:
                    devcice = "Profibus PA";
                    break;
                case 79:
                    devcice = "1600C";
                    break;
                default:
                    devcice = "Config I/O";
                    break;
            }
            return devcice;
        }

        /// <summary>
        /// Convert the datatype to corresponding modbus type values. For Ex: if Datatype is Float we need ot pass 4 to read "ModbusFloatValue" item
        /// </summary>
        /// <param name="DataType">Data Type of the Item</param>
        /// <param name="readitemname"></param>
        /// <returns></returns>
        private int GetDataTypeValue(string DataType, out string readitemname)
        {
            // Defaults to code 2 with ModbusUInt16Value, which also covers any data type not
            // listed. Example: "Float" lowers to "float" and gives 4 with ModbusFloatValue. The
            // 24- and 32-bit integer types give 3 with an empty read item name, so callers write
            // the type code but skip the address write and read.
            readitemname = "ModbusUInt16Value";
            int modbusvalue = 2;
            switch (DataType.ToLower())
            {
                case "int16":
                case "uint16":
                    modbusvalue = 2;
                    readitemname = "ModbusUInt16Value";
                    break;
                case "int32":
                case "uint32":
                case "int24":
                case "uint24":
                    modbusvalue = 3;
                    readitemname = "";
                    break;
                case "float":
                    modbusvalue = 4;
                    readitemname = "ModbusFloatValue";
                    break;
                case "bool":
                case "byte":
                    modbusvalue = 1;
                    readitemname = "ModbusCoilValue";
                    break;
            }
            return modbusvalue;
        }
        /// <summary>
        /// This Method is used to parse the up down group elements to read the data from the device and write to the file.
        /// This is recursively calling untill all the items in updown group are parsed.
        /// </summary>
        /// <param name="elementdef"></param>
        /// <returns></returns> 
        private bool ParseUpDownGroupitems(ElementDefinition elementdef, bool IsInternalLoop)
        {
            // Children are handled in order. A nested group writes a marker line and recurses with
            // IsInternalLoop true, so its items do not count toward progress. A plain item is read
            // and written. A write item first writes a value, or a range of values, to the device
            // and then reads and writes its children. Each child has its own try, so a failure is
            // logged and the next child still runs.
            foreach (var basecontrol in elementdef.Children.OfType<ElementDefinition>())
            {
                try
                {
                    // Early exit needs both a failed link and a closed widget; a failed link alone
                    // keeps the loop going.
                    if (Device.DataSource.GetCommunicationStatus() == CommunicationStatus.Failed && IsWidgetClosed == true)
                    {
                        return false;
                    }
                    if (!IsInternalLoop)
                    {
                        CurrentUpDownItemsCount += 1;
                        // Example: 15 of 60 top-level items gives (15 / 60) * 100 = 25. Both
                        // counters are doubles, so the division is not truncated.
                        _fileTransferOperation.ProgressBarValue = (int)((CurrentUpDownItemsCount / TotalUpDownItemsCount) * 100);
                    }
                    if (basecontrol is UpDownGroupDefinition)
                    {
                        UpDownGroupDefinition upitemdef = basecontrol as UpDownGroupDefinition;
                        fileStreamWriter.WriteLine("-----" + upitemdef.DeviceIDName + "------=" + upitemdef.Address);
                        // The recursion's return value is not used, so an early stop inside a
                        // nested group ends only that group.
                        ParseUpDownGroupitems(basecontrol, true);
                    }
                    else if (basecontrol is UpDownItemDefinition)
                    {
                        UpDownItemDefinition _UpDownItemDefinition = basecontrol as UpDownItemDefinition;
                        object value = null;
                        Device.Read(basecontrol.Name, out value);
                        //It may be useless because previously Device.Read(basecontrol.Name, out value); call was working fine and got value but this time that call didnt returned anything means it doesnt work for HART device.
                        //But in second attempt, i.e. after device.write call, it is returning value
                        //So it is possible that write call making some flag which is used by other function so that later read returns value.
                        //In base.Write or ClientNDDADevice.Write or in Modbus read function in 1st attempt call works but not in 2nd call onwards.
                        if (value == null && Device.IsFeatureEnabled("IsHart"))
                        {
                            // Fallback when a HART read gives null: the data type code is written
                            // to ModbusOverHartDataType, and if the type has a read item, the
                            // register address is written and the value is read from that item.
                            // 24- and 32-bit types have no read item, so they stay null.
                            NDDADataItemDefinition _DataItemDefinition = Device.GetDataItemDefinition(_UpDownItemDefinition.Name) as NDDADataItemDefinition;
                            if (_DataItemDefinition != null)
                            {
                                string Readitem = string.Empty;
                                Device.Write("ModbusOverHartDataType", GetDataTypeValue(_DataItemDefinition.DataType, out Readitem));
                                if (!string.IsNullOrWhiteSpace(Readitem))
                                {
                                    Device.Write("ModbusOverHartStartingAddress", _UpDownItemDefinition.Address);
                                    Device.Read(Readitem, out value);
                                }
                            }
                        }
                        // Coils: null becomes 0, and a true or false string becomes 1 or 0, before
                        // a 'C'-prefixed line is written. The status text uses the translated
                        // label when a definition exists and the item name otherwise.
                        if (_UpDownItemDefinition.IsCoil)
                        {
                            if (value == null)
                            {
                                value = 0;
                            }
                            if (value.ToString().ToLower() == "true" || value.ToString().ToLower() == "false")
                            {
                                value = (value.ToString().ToLower() == "true" ? 1 : 0);
                            }
                            // 'C', then the address right-aligned in 4 columns, the device ID name
                            // padded to 22, and the value in brackets.
                            fileStreamWriter.WriteLine("{0, 1}{1, 4} {2,-22}  {3,-10}", "C", _UpDownItemDefinition.Address, _UpDownItemDefinition.DeviceIDName, "[" + (value != null ? value.ToString() : null) + "]");
                            NDDADataItemDefinition _DataItemDefinition = Device.GetDataItemDefinition(_UpDownItemDefinition.Name) as NDDADataItemDefinition;
                            if (_DataItemDefinition != null)
                            {
                                _fileTransferOperation.ItemTransferStatus = String.Format("{0} - {1} : {2}", DeviceIdentity.stringProvider.GetString("ItemTransfered"), DeviceIdentity.stringProvider.GetString(_DataItemDefinition.Label), DeviceIdentity.stringProvider.GetString("Good"));

                            }
                            else
                            {
                                _fileTransferOperation.ItemTransferStatus = String.Format("{0} - {1} : {2}", DeviceIdentity.stringProvider.GetString("ItemTransfered"), _UpDownItemDefinition.Name, DeviceIdentity.stringProvider.GetString("Good"));
                            }
                        }
                        else
                        {
                            WriteToFile(_UpDownItemDefinition, value, -1);

                        }
                    }
                    else if (basecontrol is UpDownWriteItemDefinition)
                    {
                        UpDownWriteItemDefinition _UpDownWriteItemDefinition = basecontrol as UpDownWriteItemDefinition;
                        // A write item with a value writes it to the device unless the value is
                        // "X". Its children are read and written to the file in both cases.
                        if (!string.IsNullOrWhiteSpace(_UpDownWriteItemDefinition.value))
                        {
                            if (_UpDownWriteItemDefinition.value.ToString() != "X")
                            {
                                NDDADataItemDefinition _DataItemDefinition = Device.GetDataItemDefinition(_UpDownWriteItemDefinition.Name) as NDDADataItemDefinition;
                                if (_DataItemDefinition != null)
                                {
                                    // If the normal write fails on a HART device, the type,
                                    // address and value are sent together as one batch through the
                                    // Modbus-over-HART items.
                                    if (!StatusCode.IsGood(Device.Write(basecontrol.Name, _UpDownWriteItemDefinition.value)))//This if loop is added as reading the cmode is returning null (NPL- 772)
                                    {
                                        if (Device.IsFeatureEnabled("IsHart"))
                                        {
                                            DiagnosticInfoCollection diagnosticCollection = new DiagnosticInfoCollection();
                                            ItemValueCollection itemValueCollection = new ItemValueCollection();
                                            string Readitem;
                                            ItemValue value = new ItemValue("ModbusOverHartDataType", GetDataTypeValue(_DataItemDefinition.DataType, out Readitem));
                                            itemValueCollection.Add(value);
                                            value = new ItemValue("ModbusOverHartStartingAddress", _UpDownWriteItemDefinition.Address);
                                            itemValueCollection.Add(value);
                                            value = new ItemValue("ModbusDataValue", _UpDownWriteItemDefinition.value);
                                            itemValueCollection.Add(value);
                                            ItemResultCollection itemResultCollection = new ItemResultCollection();
                                            Device.Write(new OperationContext(), itemValueCollection, out itemResultCollection, out diagnosticCollection);
                                        }
                                    }
                                    // The 50 ms pause applies only to a real device; simulation
                                    // and offline skip it.
                                    if (!Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                                    {
                                        // Adding Millisecond Delay As with restore operation needs to be modified as we are facing issue with few components while do NLoad.
                                        Thread.Sleep(50);
                                    }
                                }
                            }
                            // Children are read after the write, so the file records the values
                            // the device reports in that state, with the same HART fallback as
                            // plain items.
                            foreach (var item in _UpDownWriteItemDefinition.Children.OfType<ElementDefinition>())
                            {
                                object value = null;
                                Device.Read(item.Name, out value);
                                UpDownItemDefinition _UpDownItemDefinition = item as UpDownItemDefinition;
                                if (value == null && Device.IsFeatureEnabled("IsHart"))
                                {
                                    NDDADataItemDefinition _DataItemDefinition = Device.GetDataItemDefinition(_UpDownItemDefinition.Name) as NDDADataItemDefinition;
                                    if (_DataItemDefinition != null)
                                    {
                                        string Readitem = string.Empty;
                                        Device.Write("ModbusOverHartDataType", GetDataTypeValue(_DataItemDefinition.DataType, out Readitem));
                                        if (!string.IsNullOrWhiteSpace(Readitem))
                                        {
                                            Device.Write("ModbusOverHartStartingAddress", _UpDownItemDefinition.Address);
                                            Device.Read(Readitem, out value);
                                        }
                                    }
                                }
                                WriteToFile(_UpDownItemDefinition, value, -1);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(_UpDownWriteItemDefinition.Range))
                        {
                            // A range such as "0-3" drives the item through 0, 1, 2 and 3. For
                            // each value, the children are read and written with that value as
                            // rangevalue, so a DeviceIDName containing {0} is numbered per pass.
                            // Bounds outside the Int16 range, or a range without '-', throw and
                            // are logged by the per-child catch.
                            string[] i = _UpDownWriteItemDefinition.Range.Split('-');
                            int minrange = Convert.ToInt16(i[0]);
                            int maxrange = Convert.ToInt16(i[1]);
                            for (int j = minrange; j <= maxrange; j++)
                            {
                                NDDADataItemDefinition _DataItemDefinition = Device.GetDataItemDefinition(_UpDownWriteItemDefinition.Name) as NDDADataItemDefinition;
                                if (_DataItemDefinition != null)
                                {
                                    // A bad status resends j as a Modbus-over-HART batch of type,
                                    // address and value.
                                    StatusCode statuscode = Device.Write(_UpDownWriteItemDefinition.Name, j);
                                    _fileTransferOperation.ItemTransferStatus = String.Format("{0} - {1} : {2}", DeviceIdentity.stringProvider.GetString("ItemTransfered"), DeviceIdentity.stringProvider.GetString(_DataItemDefinition.Label), DeviceIdentity.stringProvider.GetString("Good"));
                                    if (!StatusCode.IsGood(statuscode))
                                    {
                                        DiagnosticInfoCollection diagnosticCollection = new DiagnosticInfoCollection();
                                        ItemValueCollection itemValueCollection = new ItemValueCollection();
                                        string Readitem;
                                        ItemValue value = new ItemValue("ModbusOverHartDataType", GetDataTypeValue(_DataItemDefinition.DataType, out Readitem));
                                        itemValueCollection.Add(value);
                                        value = new ItemValue("ModbusOverHartStartingAddress", _UpDownWriteItemDefinition.Address);
                                        itemValueCollection.Add(value);
                                        value = new ItemValue("ModbusDataValue", j);
                                        itemValueCollection.Add(value);
                                        ItemResultCollection itemResultCollection = new ItemResultCollection();
                                        Device.Write(new OperationContext(), itemValueCollection, out itemResultCollection, out diagnosticCollection);
                                    }
                                    if (!Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                                    {
                                        // Adding Millisecond Delay As with restore operation needs to be modified as we are facing issue with few components while do NLoad.
                                        Thread.Sleep(50);
                                    }
                                }
                                // Runs once per range value, so each child produces one file line
                                // per step.
                                foreach (var item in _UpDownWriteItemDefinition.Children.OfType<ElementDefinition>())
                                {
                                    object value = null;
                                    Device.Read(item.Name, out value);
                                    UpDownItemDefinition _UpDownItemDefinition = item as UpDownItemDefinition;
                                    if (value == null && Device.IsFeatureEnabled("IsHart"))
                                    {
                                        NDDADataItemDefinition _ItemDefinition = Device.GetDataItemDefinition(_UpDownItemDefinition.Name) as NDDADataItemDefinition;
                                        if (_ItemDefinition != null)
                                        {
                                            string Readitem = string.Empty;
                                            Device.Write("ModbusOverHartDataType", GetDataTypeValue(_ItemDefinition.DataType, out Readitem));
                                            if (!string.IsNullOrWhiteSpace(Readitem))
                                            {
                                                Device.Write("ModbusOverHartStartingAddress", _UpDownItemDefinition.Address);
                                                Device.Read(Readitem, out value);
                                            }
                                        }
                                    }
                                    // Null values become NaN in the range pass, while the other
                                    // branches pass null on to WriteToFile.
                                    if (value == null)
                                    {
                                        value = double.NaN;
                                    }
                                    WriteToFile(_UpDownItemDefinition, value, j);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                }
            }
            return true;
        }
        /// <summary>
        /// Formats one item line: the address right-aligned in 4 columns, DeviceIDName formatted
        /// with rangevalue and padded to 22, then the value in brackets using en-US formatting. The
        /// definition decides the tail: a unit, 'Equals [label]' for an enum or print enum, or
        /// nothing. Exceptions are logged.
        /// </summary>
        void WriteToFile(UpDownItemDefinition _UpDownItemDefinition, object value, int rangevalue)
        {
            try
            {


                // Booleans are stored as 1 or 0 before any conversion or formatting.
                if (value != null)
                {
                    if (value.ToString().ToLower() == "true" || value.ToString().ToLower() == "false")
                    {
                        //false [0]
                        value = (value.ToString().ToLower() == "true" ? 1 : 0);
                    }
                }
                NDDADataItemDefinition _DataItemDefinition;
                string deviceIdName = _UpDownItemDefinition.Name;//For 4700FT OfflineDisplay Pwd,ConstantBatchModePassword,Encrypt32 bit password read from file and write to file.
                // These two names are encrypted with EncryptionDecryption.Encrypt. A value that is
                // not a string becomes null under the cast, the call throws and is logged, and the
                // value is written unchanged.
                if (_UpDownItemDefinition.Name == "OfflineDisplayMenuPassword" || _UpDownItemDefinition.Name == "ConstantBatchModePassword")
                {
                    try
                    {
                        value = EncryptionDecryption.Encrypt((value as string).ToString(), "");
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message);
                    }

                }
                _DataItemDefinition = Device.GetDataItemDefinition(_UpDownItemDefinition.Name) as NDDADataItemDefinition;
                // Without a data item definition, the raw value is written and the status text
                // shows the item name instead of a label.
                if (_DataItemDefinition != null)
                {
                    deviceIdName = DeviceIdentity.stringProvider.GetString(_DataItemDefinition.Label);

                    PropertyDefinition unitdef = _DataItemDefinition.GetElement("Unit") as PropertyDefinition;
                    PropertyDefinition enumdef = _DataItemDefinition.GetElement("Enum") as PropertyDefinition;

                    if (unitdef != null)
                    {
                        // Unit lookup: first the text stored in DicValues under the name held in
                        // the Unit property, which exists only if that item was written earlier;
                        // otherwise Device.GetPrintItemUnit. The unit is then stored under this
                        // item's own name.
                        string unit = DicValues.ContainsKey(unitdef.Value) && DicValues[unitdef.Value] != null ? DicValues[unitdef.Value].ToString() : "";
                        if (string.IsNullOrWhiteSpace(unit))
                        {
                            unit = Device.GetPrintItemUnit(_DataItemDefinition.Name);
                        }
                        object enumvalue;
                        SystemLanguageConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, value, out enumvalue);
                        fileStreamWriter.WriteLine(" {0, 4} {1,-22}  {2} {3}", _UpDownItemDefinition.Address, string.Format(_UpDownItemDefinition.DeviceIDName, rangevalue), "[" + Convert.ToString(enumvalue, _EnglishCultureInfo) + "]", unit);
                        DicValues[_UpDownItemDefinition.Name] = unit;
                    }
                    else if (enumdef != null)
                    {
                        // The Unit property takes priority; an Enum property is used only when
                        // there is no Unit.
                        EnumerationDefinition _enum = Device.NDDADeviceConfiguration.GetEnumeration(enumdef.Value);
                        if (_enum != null)
                        {
                            EnumItemDefinition _enumitemdef = _enum.GetItemMatchingValue(value);
                            string enumconvertvalue = string.Empty;
                            // A value with no matching enum item is written without the 'Equals'
                            // part, and nothing is stored in DicValues for it.
                            if (_enumitemdef != null)
                            {
                                enumconvertvalue = Device.ResourceProvider.GetString(_enumitemdef.Label);
                                object enumvalue;
                                SystemLanguageConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, value, out enumvalue);
                                //H : Integer -m format instead of H :Integer -
                                fileStreamWriter.WriteLine(" {0, 4} {1,-22}  {2,-10} {3}", _UpDownItemDefinition.Address, string.Format(_UpDownItemDefinition.DeviceIDName, rangevalue), "[" + Convert.ToString(enumvalue, _EnglishCultureInfo) + "]", string.Format("Equals [{0}]", enumconvertvalue));
                                DicValues[_UpDownItemDefinition.Name] = enumconvertvalue;
                            }
                            else
                            {
                                object enumvalue;
                                SystemLanguageConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, value, out enumvalue);
                                fileStreamWriter.WriteLine(" {0, 4} {1,-22}  {2}", _UpDownItemDefinition.Address, string.Format(_UpDownItemDefinition.DeviceIDName, rangevalue), "[" + Convert.ToString(enumvalue, _EnglishCultureInfo) + "]");
                            }
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(_DataItemDefinition.PrintEnum))
                    {
                        // Same handling as the Enum property, for definitions that carry only a
                        // PrintEnum name.
                        EnumerationDefinition _enum = Device.NDDADeviceConfiguration.GetEnumeration(_DataItemDefinition.PrintEnum);
                        if (_enum != null)
                        {
                            EnumItemDefinition _enumitemdef = _enum.GetItemMatchingValue(value);
                            string enumconvertvalue = string.Empty;
                            if (_enumitemdef != null)
                            {
                                enumconvertvalue = Device.ResourceProvider.GetString(_enumitemdef.Label);
                                object enumvalue;
                                SystemLanguageConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, value, out enumvalue);
                                //H : Integer -m format instead of H :Integer -
                                fileStreamWriter.WriteLine(" {0, 4} {1,-22}  {2,-10} {3}", _UpDownItemDefinition.Address, string.Format(_UpDownItemDefinition.DeviceIDName, rangevalue), "[" + Convert.ToString(enumvalue, _EnglishCultureInfo) + "]", string.Format("Equals [{0}]", enumconvertvalue));
                                DicValues[_UpDownItemDefinition.Name] = enumconvertvalue;
                            }
                            else
                            {
                                object enumvalue;
                                SystemLanguageConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, value, out enumvalue);
                                fileStreamWriter.WriteLine(" {0, 4} {1,-22}  {2}", _UpDownItemDefinition.Address, string.Format(_UpDownItemDefinition.DeviceIDName, rangevalue), "[" + Convert.ToString(enumvalue, _EnglishCultureInfo) + "]");
                            }
                        }
                    }
                    else
                    {
                        object enumvalue;
                        SystemLanguageConvertor.ConvertValueToNativeType(_DataItemDefinition.DataType, value, out enumvalue);
                        //Passwords Encryption write is dependent on devices because some devices are using string,some are 32 bit encryption.
                        if (_DataItemDefinition.Name == "AdminPwd" || _DataItemDefinition.Name == "OperatorPwd" || _DataItemDefinition.Name == "WiFi_PreSharedKey")
                        {
                            //In simulation or offline the Config I/O AdminPwd up to revision 12 is kept as string.
                            if (_DataItemDefinition.Name == "AdminPwd" && (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline")) && (Device.Identity.DeviceTypeCode == 70 && Device.Identity.SoftwareRevision <= 12))
                            {
                                enumvalue = enumvalue.ToString();
                            }
                            else
                            {
                                enumvalue = EncryptionDecryption.Encrypt5700EPWD(enumvalue.ToString());
                            }

                        }
                        fileStreamWriter.WriteLine(" {0, 4} {1,-22}  {2}", _UpDownItemDefinition.Address, string.Format(_UpDownItemDefinition.DeviceIDName, rangevalue), "[" + Convert.ToString(enumvalue, _EnglishCultureInfo) + "]");
                    }
                }
                else
                {
                    object newvalue = value;
                    if (value != null)
                    {
                        CultureInfo culture = new CultureInfo("en-US");
                        newvalue = value.ToString().ToString(culture);
                    }

                    fileStreamWriter.WriteLine(" {0, 4} {1,-22}  {2}", _UpDownItemDefinition.Address, string.Format(_UpDownItemDefinition.DeviceIDName, rangevalue), "[" + Convert.ToString(newvalue, _EnglishCultureInfo) + "]");
                }
                // The status text names the item by its translated label when a definition exists.
                _fileTransferOperation.ItemTransferStatus = String.Format("{0} - {1} : {2}", DeviceIdentity.stringProvider.GetString("ItemTransfered"), deviceIdName, DeviceIdentity.stringProvider.GetString("Good"));
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }

        }
        /// <summary>
        /// Restores a configuration from the device's memory card. Only the name without its
        /// extension is written to the device, because the file type travels separately as
        /// ConfigFileType. A failed name write sets the result to false, and the type and restore
        /// writes are then skipped. The polling loop stops as soon as ConfigFileStatus is anything but 2,
        /// or once ConfigFileProgress reaches 100.
        /// </summary>
        public bool RestoreConfigurationFromComputer(FileInfo SysFileName)
        {
            bool result = true;
            // FileName and Extention come from the FileInfo here, so WriteConfigurationFile sends
            // the type that matches the file's own extension, not the dialog's selection.
            GetFileNameExtention(SysFileName);
            StatusCode file = StatusCode.Bad;
            if (!StatusCode.IsGood(Device.Write("ConfigFileFileName", FileName)))
            {
                result = false;
            }
            else if (StatusCode.IsGood(WriteConfigurationFile()))
            {
                file = Device.Write("RestoreConfigFile", 1);
                if (StatusCode.IsGood(file))
                {
                    // count holds the last ConfigFileStatus read, and progress the last
                    // ConfigFileProgress. Both are read back to back with no delay.
                    int count = 0;
                    int progress = 0;
                    do
                    {
                        count = Device.ReadValue<int>("ConfigFileStatus");
                        progress = Device.ReadValue<int>("ConfigFileProgress");
                        if (count != 2)
                        {
                            break;
                        }
                    } while (progress != 100);
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
