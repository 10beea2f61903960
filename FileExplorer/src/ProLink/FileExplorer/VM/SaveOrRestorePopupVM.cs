using PLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.FileExplorer.Enumeration;
using ProLink.FileExplorer.Models;
using ProLink.FileExplorer.Views;
using ProLink.MessageBox;
using ProLink.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using static ProLink.Core.DeviceIdentity;

namespace ProLink.FileExplorer.VM
{
    /// <summary>
    /// Save sdcard Curve and load from sdcard
    /// </summary>
    public class SaveOrRestorePopupVM : ProLinkFileExplorerPopupPageVM
    {
        /// <summary>
        /// The device
        /// </summary>
        private ClientNDDADevice _Device;

        /// <summary>
        /// The isRestoreOperation
        /// </summary>
        private bool _IsRestoreOperation;

        /// <summary>
        /// The isSaveOrLoadFromPC
        /// </summary>
        private bool _IsSaveOrLoadFromPC;

        /// <summary>
        /// The deviceWidget
        /// </summary>
        private IDeviceWidget _DeviceWidget;

        /// <summary>
        /// The isfromLaunchCMCurveScreen
        /// </summary>
        private bool _IsfromLaunchCMCurveScreen;

        /// <summary>
        /// The isWidgetClosed
        /// </summary>
        private bool _IsWidgetClosed;

        /// <summary>
        /// The totalUpDownItemsCount
        /// </summary>
        private double _TotalUpDownItemsCount;

        /// <summary>
        /// The fileStreamWriter
        /// </summary>
        private FormattingStreamWriter _FileStreamWriter;

        /// <summary>
        /// The currentUpDownItemsCount
        /// </summary>
        private double _CurrentUpDownItemsCount;

        /// <summary>
        /// Logger property
        /// </summary>
        private readonly ILog _Log = LogManager.GetLogger(typeof(SaveOrRestorePopupVM));

        /// <summary>
        /// The save orrestore
        /// </summary>
        private string _SaveorRestore = string.Empty;

        /// <summary>
        /// Gets or sets the FileTransferOperation
        /// </summary>
        public FileTransferOperation FileTransferOperation { get; set; }

        /// <summary>
        /// Gets or sets the DirectoryContentsList
        /// </summary>
        public FileLists DirectoryContentsList { get; set; } = new FileLists();

        /// <summary>
        /// The driveName
        /// </summary>
        private string _DriveName = "a:";

        /// <summary>
        /// The drivePath
        /// </summary>
        private string DrivePath = "5700\\Config";

        /// <summary>
        /// The dicValues
        /// </summary>
        private Dictionary<string, object> _DicValues = new Dictionary<string, object>();

        /// <summary>
        /// Gets or sets the englishCultureInfo
        /// </summary>
        private CultureInfo _EnglishCultureInfo = new CultureInfo("en-US");

        /// <summary>
        /// The dirPath
        /// </summary>
        private string _DirPath = string.Empty;

        /// <summary>
        /// Gets or sets the extension
        /// </summary>
        private string _Extension = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveOrRestorePopupVM"/> class.
        /// </summary>
        /// <param name="resourceProvider">The resourceProvider<see cref="IResourceProvider"/></param>
        /// <param name="device">The device<see cref="ClientNDDADevice"/></param>
        /// <param name="isRestoreOperation">The isRestoreOperation<see cref="bool"/></param>
        public SaveOrRestorePopupVM(IResourceProvider resourceProvider, ClientNDDADevice device, bool isRestoreOperation, bool isSaveorloadfromPC) : base(resourceProvider, device)
        {
            // The device and both mode flags are stored before Initialize, which reads _Device and
            // _IsSaveOrLoadFromPC to decide whether to preload the card listing.
            _Device = device;
            _IsRestoreOperation = isRestoreOperation;
            _IsSaveOrLoadFromPC = isSaveorloadfromPC;
            // Must stay last: Initialize creates FileTransferOperation, which the dialog checks,
            // the save paths and the property-changed handler all use.
            Initialize();
        }

        /// <inheritdoc/>
        protected override void OnGenralMethod(object obj)
        {
            // Any command whose text is "OK" runs the validation path; obj must not be null, since
            // ToString is called on it.
            if (obj.ToString() == "OK")
            {
                OnOkClicked();
            }
            else
            {
                // Every other command keeps the base popup behaviour.
                base.OnGenralMethod(obj);
            }
        }

        /// <summary>
        /// Set while OnOkClicked runs; because that method awaits message boxes, a second OK press
        /// in the meantime returns at once. Each rejection path clears it so the user can try
        /// again, while the path that reaches HideDialog leaves it set.
        /// </summary>
        private bool _IsOkClicked;
        /// <summary>
        /// The OnOkClicked
        /// </summary>
        private async void OnOkClicked()
        {
            // A repeated OK while an earlier press is still waiting on a message box is ignored.
            if (_IsOkClicked)
            {
                return;
            }
            _IsOkClicked = true;
            // Starts from the file selected in the explorer, which may be null; the lower-case
            // extension from SelectedFileExtension is used in every name check below.
            var fileDetails = FileExplorerViewModel?.SelectedFile;
            _Extension = SelectedFileExtension.ToString().ToLower();
            // For computer files the details are rebuilt from the explorer's current folder when
            // nothing is selected or the typed name differs from the selection; e.g. name "pump"
            // with the Spare type gives CurrentPath\pump.spare. A selected file whose name matches
            // is kept unchanged.
            if (_IsSaveOrLoadFromPC)
            {
                if (fileDetails == null)
                {
                    fileDetails = new FileDetails { FileName = FileNameEntered, Path = Path.Combine(FileExplorerViewModel.CurrentPath, FileNameEntered + "." + SelectedFileExtension.ToString().ToLower()) };
                }
                else if (FileExplorerViewModel.SelectedFile != null && !FileExplorerViewModel.SelectedFile.FileName.Equals(FileNameEntered))
                {
                    fileDetails = new FileDetails { FileName = FileNameEntered, Path = Path.Combine(FileExplorerViewModel.CurrentPath, FileNameEntered + "." + SelectedFileExtension.ToString().ToLower()) };
                }
            }
            else
            {
                // Card entries carry only the name; SaveConfiguration and RestoreConfiguration
                // pass just FileName to the device, so no path is set.
                fileDetails = new FileDetails { FileName = FileNameEntered };
            }
            // A restore needs the file to exist in the cached card listing with a spare, matrix or
            // xfer extension; see ValidateFile.
            if (_IsRestoreOperation)
            {

                if (!ValidateFile())
                {
                    // The error box is queued on the main thread and not awaited, so the flag is
                    // cleared and the method returns while the box is still on screen.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(new Action(() => ProlinkMessageBox.Show(string.Format(stringProvider.GetString("SelectvalidDeviceConfiguration"), (FileNameEntered + "." + _Extension)), stringProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Error, false)));
                    _IsOkClicked = false;
                    return;
                }

                // IsBtnSaveVisible gates the device work after the dialog closes;
                // SaveConfiguration and RestoreConfiguration act only while it is true.
                IsBtnSaveVisible = true;
            }

            // A slash in the name is rejected before any device or file access takes place.
            if (FileNameEntered.Contains("/"))
            {
                await ProlinkMessageBox.Show(stringProvider.GetString("FileNameNotValid"), stringProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Error, false);
                _IsOkClicked = false;
                return;
            }

            // The full name with dot and extension may be at most 30 characters; e.g. a
            // 24-character name plus ".matrix" makes 31 and is rejected, while 23 characters pass.
            if ((FileNameEntered + "." + _Extension).Length > 30)
            {
                await ProlinkMessageBox.Show(stringProvider.GetString("FileLengthExceedsError") + "\n" + stringProvider.GetString("FileLengthExceedsDescription"), stringProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Error, false);
                _IsOkClicked = false;
                return;
            }

            // A blank name goes to the message at the end; otherwise exactly one of three checks
            // runs: matrix-only saves from the curve screen, card saves, or computer and restore
            // dialogs.
            if (!string.IsNullOrWhiteSpace(FileNameEntered))
            {   //saving the matrix curve is allowed with the matrix extension only, not with Spare and Xfer
                // _IsfromLaunchCMCurveScreen is true only while SaveMatrixConfiguration or
                // RestoreMatrixConfiguration is awaiting its dialog.
                if (_IsfromLaunchCMCurveScreen && SelectedFileExtension != ProLinkFileType.Matrix)
                {
                    MessageBoxResults results = await ProlinkMessageBox.Show(stringProvider.GetString("MatrixConfigurationSaveAsMatrixExtention"), stringProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Error, false);
                    // The flag is cleared before the answer is checked, so both answers leave OK
                    // usable again.
                    _IsOkClicked = false;
                    if (results == MessageBoxResults.Yes)
                    {
                        // The extension switches to matrix only when splitting the name joined
                        // with the old extension gives more than one part, which needs a dot in
                        // the typed name itself: "c1.old" with "spare" gives "c1.oldspare", so the
                        // name becomes "c1" and the extension "matrix". A dot-free name leaves
                        // both unchanged and the dialog still closes below.
                        string[] value = (FileNameEntered + _Extension).Split('.');
                        if (value.Count() > 1)
                        {
                            FileNameEntered = value[0];
                            _Extension = ProLinkFileType.Matrix.ToString().ToLower();
                        }
                        IsBtnSaveVisible = true;
                    }
                    else
                    {
                        // Answering No clears the explorer selection and returns without
                        // HideDialog, so the dialog stays open.
                        FileExplorerViewModel.SelectedFile = null;
                        return;
                    }
                }
                else if (!_IsSaveOrLoadFromPC && !_IsRestoreOperation)
                {
                    // Card save: the listing cached in DictreeView under the root key
                    // FileTransferOperation derives from DrivePath and _DriveName is searched for
                    // name.extension. If that folder was never listed, no key exists and no
                    // overwrite prompt appears.
                    string path = FileTransferOperation.GetUpdatedRootDirectoryPath(DrivePath, _DriveName);
                    SDCardFileItem item = null;
                    if (FileTransferOperation.DictreeView.ContainsKey(path))
                    {
                        item = FileTransferOperation.DictreeView[path].Where(dlst => dlst.FileName == FileNameEntered + "." + _Extension).FirstOrDefault();
                    }

                    if (item != null)
                    {
                        // Only No cancels; Yes goes on to HideDialog without removing anything
                        // here.
                        if (await ProlinkMessageBox.Show(FileNameEntered + " " + stringProvider.GetString("FileExist"), stringProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Error, false) == MessageBoxResults.No)
                        {
                            _IsOkClicked = false;
                            return;
                        }
                    }

                    // Set on both the new-file and the confirmed-overwrite path so the device save
                    // runs.
                    IsBtnSaveVisible = true;
                }
                else
                {
                    // Computer or restore dialogs: the explorer list is matched on FileName
                    // against the typed name, without the extension.
                    var dd = FileExplorerViewModel.FileList.FirstOrDefault(arg => arg.Data.FileName == FileNameEntered);

                    // Only save dialogs ask about overwriting; after Yes the existing local file
                    // is deleted at once, before the dialog closes and before any new data is
                    // written.
                    if (IsSaveDialog && dd != null)
                    {
                        MessageBoxResults buttonResponse = await ProlinkMessageBox.Show(FileNameEntered + "." + _Extension + " " + stringProvider.GetString("FileExist"), stringProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Error, false);
                        _IsOkClicked = false;
                        if (buttonResponse == MessageBoxResults.Yes)
                        {
                            // Entries without a Path are left in place.
                            if (dd.Data.Path != null)
                            {
                                File.Delete(dd.Data.Path);
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }
            else
            {
                // The text passed here is used as the lookup key for the message.
                await ProlinkMessageBox.Show(stringProvider.GetString("Please Select file or Enter File name."), stringProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Error, false);
                _IsOkClicked = false;
                return;
            }

            // Closes the dialog with the chosen details; every rejection path above returns before
            // reaching this.
            HideDialog(fileDetails);
        }

        /// <summary>
        /// The Initialize
        /// </summary>
        private void Initialize()
        {
            // Created in every mode; ValidateFile, the card overwrite check and both save paths
            // read its DictreeView and directory listings.
            FileTransferOperation = new FileTransferOperation(_Device);
            var fileLists = new FileLists();
            // Only Modbus devices in card mode preload the card folder; in every other mode
            // DirectoryContentsList stays the empty list from its initializer.
            if (_Device.IsFeatureEnabled("IsModbus") && _IsSaveOrLoadFromPC == false)
            {
                // The third argument and isEmpty are passed through to GetDirFileInfo; isEmpty is
                // not used afterwards.
                var _FolderContent = FileTransferOperation.GetDirFileInfo(DrivePath, _DriveName, true, out bool isEmpty);
                foreach (var item in _FolderContent)
                {
                    // Path holds just the file name because card entries have no local path.
                    FileDetails Details = new FileDetails { FileName = item.FileName, FileSize = item.FileSize, isFolder = false, LastModifieddateTime = item.DateTimeModified, Path = item.FileName };
                    fileLists.Add(Details, false);
                }

                // The preloaded list is handed to the dialog by SaveConfiguration and
                // RestoreConfiguration.
                DirectoryContentsList = fileLists;
            }

            // Subscribed here and removed in Dispose.
            FileTransferOperation.PropertyChanged += FileTransferOperation_PropertyChanged;
        }

        /// <summary>
        /// The FileTransferOperation_PropertyChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/></param>
        /// <param name="e">The e<see cref="PropertyChangedEventArgs"/></param>
        private void FileTransferOperation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes of IsFileTransferOperationinProgress matter; other property changes are
            // ignored.
            if (e.PropertyName == nameof(FileTransferOperation.IsFileTransferOperationinProgress))
            {
                if (!FileTransferOperation.IsFileTransferOperationinProgress)
                {
                    // A finished transfer restarts all device subscriptions.
                    _Device.StartAllSubscription();
                }
                else
                {
                    // A running transfer pauses all device subscriptions until the flag turns
                    // false again.
                    _Device.PauseAllSubscription();
                }
            }
        }

        /// <summary>
        /// Reports whether name.extension appears in the cached card listing of the config folder
        /// with a spare, matrix or xfer extension. As a side effect it stores the looked-up folder
        /// key in _DirPath. A folder never listed in DictreeView gives false.
        /// </summary>
        private bool ValidateFile()
        {
            _DirPath = FileTransferOperation.GetUpdatedRootDirectoryPath(DrivePath, _DriveName);
            if (FileTransferOperation.DictreeView.ContainsKey(_DirPath))
            {
                // Matching is exact on the whole file name, e.g. "pump" with "spare" must match an
                // entry named "pump.spare".
                var item = FileTransferOperation.DictreeView[_DirPath].Where(lst => lst.FileName == FileNameEntered + "." + _Extension).FirstOrDefault();
                if (item != null)
                {
                    // An extension outside these three gives false even when the file is listed.
                    if (_Extension == ProLinkFileType.Spare.ToString().ToLower() || _Extension == ProLinkFileType.Matrix.ToString().ToLower() || _Extension == ProLinkFileType.Xfer.ToString().ToLower())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The Widget_WidgetClosed
        /// </summary>
        /// <param name="source">The source<see cref="object"/></param>
        /// <param name="ev">The ev<see cref="EventArgs"/></param>
        private void Widget_WidgetClosed(object source, EventArgs ev)
        {
            // Read by ParseUpDownGroupitems, which ends the walk once this is set and the device
            // is online.
            _IsWidgetClosed = true;
        }

        /// <summary>
        /// The StartSave5700NativeData
        /// </summary>
        /// <param name="fileinfo">The fileinfo<see cref="FileInfo"/></param>
        private void StartSave5700NativeData(System.IO.FileInfo fileinfo)
        {
            // Controls are looked up by name on the widget passed to SaveConfigurationToComputer;
            // any of them may be null, and each use below checks for that.
            var savedeviceTransferStatus = _DeviceWidget.GetControl("SaveToComputerTransferStatus");
            IProLinkControl ctrl = _DeviceWidget.GetControl("SaveDeviceConfigurationToPCProgressBar");

            var savetoPccompletedstatus = _DeviceWidget.GetControl("SaveDeviceToPCConfigurationStatus") as ProLinkImageStateGrid;
            var btnOperationControl = _DeviceWidget.GetControl("SaveConfigDevicetoPCButtonOperation");

            // When neither of the first two controls exists, the curve-screen progress bar and
            // status text are used instead.
            if (savedeviceTransferStatus == null && ctrl == null)
            {
                ctrl = _DeviceWidget.GetControl("SaveNloadCurveToAFile");
                savedeviceTransferStatus = _DeviceWidget.GetControl("SaveorLoadMatrixConfigurationStatus");
            }

            // The file extension picks which group of NativeFileSection is written; e.g.
            // "pump.SPARE" is lower-cased to ".spare" and selects SpareConfigurationData, while
            // any other extension falls back to FactoryConfigurationData.
            var fileSection = _Device.NDDADeviceConfiguration.GetSection("NativeFileSection");
            UpDownGroupDefinition _UpDownGroupDefinition = null;
            if (fileinfo.Extension.ToLower() == ".matrix")
            {
                _UpDownGroupDefinition = fileSection.GetElement("MatrixConfigurationData") as UpDownGroupDefinition;
            }
            else if (fileinfo.Extension.ToLower() == ".spare")
            {
                _UpDownGroupDefinition = fileSection.GetElement("SpareConfigurationData") as UpDownGroupDefinition;
            }
            else if (fileinfo.Extension.ToLower() == ".xfer")
            {
                _UpDownGroupDefinition = fileSection.GetElement("XferConfigurationData") as UpDownGroupDefinition;
            }
            else
            {
                _UpDownGroupDefinition = fileSection.GetElement("FactoryConfigurationData") as UpDownGroupDefinition;
            }

            // The element count is the denominator for the progress percentage set in
            // ParseUpDownGroupitems.
            _TotalUpDownItemsCount = _UpDownGroupDefinition.GetElementCount();
            // The header must come before the item lines; both go through _FileStreamWriter,
            // opened in Save5700FileFormattoComputer before this thread started.
            UpdownFileHeader();
            // False only when the walk stopped because the widget closed while the device was
            // online; then the failure status is shown.
            if (ParseUpDownGroupitems(_UpDownGroupDefinition, false))
            {
                // Progress is forced to 100 on completion regardless of the last computed
                // percentage.
                FileTransferOperation.ProgressBarValue = 100;

                if (savetoPccompletedstatus != null)
                {
                    savetoPccompletedstatus.Visible = true;
                    // Status keys select the completed or failed state of the image grid.
                    savetoPccompletedstatus.SetStatus("SaveToComputerCompletedStatusInfo");
                    var saveHyperlink = _DeviceWidget.GetControl("SaveHyperlink") as IProLinkStatusControl;
                    if (saveHyperlink != null)
                    {
                        // The hyperlink gets the text "True", and only after a completed walk.
                        saveHyperlink.SetStatus(true.ToString());
                    }
                }
            }
            else if (savetoPccompletedstatus != null)
            {
                savetoPccompletedstatus.Visible = true;
                savetoPccompletedstatus.SetStatus("FailedtoSaveToComputerCompletedStatusInfo");
            }

            // The operation button, progress bar and status text are reset whether or not the walk
            // completed.
            if (btnOperationControl != null)
            {
                btnOperationControl.Enabled = true;
            }

            if (ctrl is ProLinkProgressBar progressBar)
            {
                progressBar.Visible = false;
            }

            if (savedeviceTransferStatus is ProLinkStaticTextBlock statictextBlock)
            {
                statictextBlock.Visible = false;
            }

            var saveButton = _DeviceWidget.GetControl("SaveButton");
            if (saveButton != null)
            {
                // The message box is posted to the main thread because this runs on the worker
                // thread; it appears whenever a SaveButton exists, after both completion and an
                // early stop.
                MainThread.BeginInvokeOnMainThread(new Action(() => ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("DownLoadConfigurationSucess"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Information, false)));
                saveButton.Enabled = true;
            }
            // Wizard buttons are updated only if a SaveConfigurationWizard widget exists in the
            // device context.
            var wizardWidget = _Device.Context.GetWidget("SaveConfigurationWizard")?.Widget as WizardWidget;
            if (wizardWidget != null)
            {
                wizardWidget.SetButtonState(true, false, true);
            }

            // Closing flushes the file; it is the worker's last step, so the file on disk is
            // complete only after this.
            _FileStreamWriter.Close();
        }
        /// <summary>
        /// Writes the header block: tag, UID, software revision, transmitter date, DST state and
        /// time zone, then a blank line, the column captions and a dashed rule. It reads several
        /// device items, so it must run before the item lines and while _FileStreamWriter is open.
        /// </summary>
        private void UpdownFileHeader()
        {
            string tag = _Device.ReadValue<string>("Tag_Str8");
            uint UID = _Device.ReadValue<uint>("DeviceUID");
            // UID is printed as upper-case hex, e.g. 255 becomes "FF".
            string Str = UID.ToString("X");
            ushort SW = _Device.ReadValue<ushort>("TransmitterSoftwareRevision");
            string str8 = _Device.ReadValue<string>("TransmitterDate");
            // Offline devices print the computer's current time instead of the TransmitterDate
            // item.
            if (_Device.IsFeatureEnabled("IsOffline"))
            {
                str8 = DateTime.Now.ToString();
            }

            // Dashes in the date text become slashes.
            string Date = str8.Replace('-', '/');
            bool isenabled = _Device.ReadValue<bool>("DayLightSavingsTime");
            ushort timezone = _Device.ReadValue<ushort>("TimeZone");
            string Addr = "Addr", Name = "Name", Value = "Value";
            string Enabled = "Enabled", Disabled = "Disabled", gmtvalue = string.Empty;
            // DST prints as the literal "Enabled" or "Disabled", not a localized string.
            string DstString = isenabled ? Enabled : Disabled;
            // The TimeZone value is matched in TimeZoneEnumeration; the matched item's
            // AlternateName supplies the GMT offset text.
            EnumItemDefinition _EnumItemDefinition = _Device.NDDADeviceConfiguration.GetEnumeration("TimeZoneEnumeration").GetItemMatchingValue(timezone);
            try
            {
                // Without a '-' in AlternateName, a '+' is prefixed and ") " plus the item's text
                // appended, e.g. AlternateName "X" gives "+X) " followed by the item; with a '-'
                // AlternateName is used alone. Any exception here, such as no matching item, is
                // logged and the zone text stays empty.
                gmtvalue = (!_EnumItemDefinition.AlternateName.Contains('-')) ? ("+" + _EnumItemDefinition.AlternateName + ") " + _EnumItemDefinition) : _EnumItemDefinition.AlternateName;
            }
            catch (Exception ex)
            {
                _Log.Error(ex.Message);
            }

            // The format opens "(GMT " and the zone text carries the closing parenthesis for
            // positive offsets; the embedded \n splits the header into two lines.
            _FileStreamWriter.WriteLine("TAG:{0} UID:{1} SW:{2} DATE:{3} \nDevice:Config I/O DST:{4} Zone:(GMT {5}", new object[] { tag, Str, (int)SW, Date, DstString, gmtvalue });
            _FileStreamWriter.WriteLine();
            // Captions use right-aligned widths 1, 8 and 22 to sit roughly above the address, name
            // and value columns of the item lines.
            _FileStreamWriter.WriteLine(string.Format("{0, 1} {1, 8} {2, 22}", Addr, Name, Value));
            _FileStreamWriter.Write("-------------------------------------------------------------------------------------\n");
        }
        /// <summary>
        /// The Save5700FileFormattoComputer
        /// </summary>
        /// <param name="fileinfo">The fileinfo<see cref="FileInfo"/></param>
        /// <returns>Returns the save<see cref="bool"/></returns>
        private bool Save5700FileFormattoComputer(System.IO.FileInfo fileinfo)
        {
            // Opens the target file for overwrite (append is false) in ISO-8859-1 with en-US
            // formatting; the worker thread writes through it and closes it at the end.
            _FileStreamWriter = new FormattingStreamWriter(fileinfo.FullName, false, Encoding.GetEncoding("iso-8859-1"), new CultureInfo("en-US"));

            // The walk runs on its own STA thread, so this method returns true as soon as the
            // thread starts; the result says nothing about whether writing succeeded.
            Thread thread = new Thread(() =>
            {
                StartSave5700NativeData(fileinfo);
            });

            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return true;
        }

        /// <summary>
        /// The GetDataTypeValue
        /// </summary>
        /// <param name="dataType">The dataType<see cref="string"/></param>
        /// <param name="readItemName">The readItemName<see cref="string"/></param>
        /// <returns>The <see cref="int"/></returns>
        private int GetDataTypeValue(string dataType, out string readItemName)
        {
            // Maps a data type name, case-insensitively, to the value written to
            // ModbusOverHartDataType and to the item that reads the result back. Unknown types
            // keep the defaults 2 and ModbusUInt16Value.
            readItemName = "ModbusUInt16Value";
            int length = 2;
            switch (dataType.ToLower())
            {
                case "int16":
                case "uint16":
                    length = 2;
                    readItemName = "ModbusUInt16Value";
                    break;
                case "int32":
                case "uint32":
                case "int24":
                case "uint24":
                    // 32- and 24-bit types give 3 and no read item, so callers write the data type
                    // but skip the address write and the read.
                    length = 3;
                    readItemName = string.Empty;
                    break;
                case "float":
                    // Floats give 4 and are read through ModbusFloatValue.
                    length = 4;
                    readItemName = "ModbusFloatValue";
                    break;
                case "bool":
                case "byte":
                    // bool and byte give 1 and are read through ModbusCoilValue.
                    length = 1;
                    readItemName = "ModbusCoilValue";
                    break;
            }

            return length;
        }

        /// <summary>
        /// The ParseUpDownGroupitems
        /// </summary>
        /// <param name="elementdef">The elementdef<see cref="ElementDefinition"/></param>
        /// <param name="isInternalLoop">The isInternalLoop<see cref="bool"/></param>
        /// <returns>The <see cref="bool"/></returns>
        private bool ParseUpDownGroupitems(ElementDefinition elementdef, bool isInternalLoop)
        {
            // Walks the children of a group in order; nested groups recurse with isInternalLoop
            // true so only top-level children advance progress. Each child has its own try block,
            // so a failing item is logged and the walk goes on with the next one.
            foreach (IConfigurationElement Child in elementdef.Children)
            {
                var ChildElement = Child as ElementDefinition;

                try
                {
                    // The only early stop: the device is online and the widget has closed. In any
                    // other communication state the walk keeps writing after the widget closes.
                    if (_Device.DataSource.GetCommunicationStatus() == CommunicationState.Online && _IsWidgetClosed)
                    {
                        return false;
                    }

                    if (!isInternalLoop)
                    {
                        _CurrentUpDownItemsCount = _CurrentUpDownItemsCount + 1;
                        // The counters are doubles so the division keeps its fraction; e.g. the
                        // 3rd of 12 items gives 0.25 × 100 = 25.
                        FileTransferOperation.ProgressBarValue = (int)((_CurrentUpDownItemsCount / _TotalUpDownItemsCount) * 100);
                    }

                    UpDownGroupDefinition _UpDownGroupDefinition = ChildElement as UpDownGroupDefinition;
                    if (_UpDownGroupDefinition != null)
                    {
                        // A nested group writes a marker line "-----Name------=Address" before its
                        // items. The nested call's result is ignored, so a stop inside it ends
                        // only that group and the outer loop stops on its next child's check.
                        _FileStreamWriter.WriteLine("-----" + _UpDownGroupDefinition.DeviceIDName + "------=" + _UpDownGroupDefinition.Address);
                        ParseUpDownGroupitems(ChildElement, true);
                    }
                    else
                    {
                        /* i.e UpDown item will be having one child element which is UpDown4160 or UpDownWrite*/
                        UpDownItemDefinition _UpDownItemDefinition = ChildElement as UpDownItemDefinition;
                        if (_UpDownItemDefinition != null)
                        {
                            object value = null;
                            // First read by item name; on HART devices a null result is retried
                            // through Modbus-over-HART: write the data type, write the starting
                            // address, then read the item GetDataTypeValue names. For 32- and
                            // 24-bit types the address and read are skipped, so the value stays
                            // null.
                            _Device.Read(ChildElement.Name, out value);
                            if (value == null && _Device.IsFeatureEnabled("IsHart"))
                            {
                                var itemtoread = _Device.GetDataItemDefinition(_UpDownItemDefinition.Name) as NDDADataItemDefinition;
                                if (itemtoread != null)
                                {
                                    string itemName = string.Empty;
                                    _Device.Write("ModbusOverHartDataType", GetDataTypeValue(itemtoread.DataType, out itemName));
                                    if (!string.IsNullOrWhiteSpace(itemName))
                                    {
                                        _Device.Write("ModbusOverHartStartingAddress", _UpDownItemDefinition.Address);
                                        _Device.Read(itemName, out value);
                                    }
                                }
                            }

                            // Coil items print as "C" plus the address and a bracketed 0 or 1; a
                            // null read becomes 0 and "true"/"false" become 1/0.
                            if (_UpDownItemDefinition.IsCoil)
                            {
                                if (value == null)
                                {
                                    value = 0;
                                }

                                if (value.ToString().ToLower() == "true" || value.ToString().ToLower() == "false")
                                {
                                    value = value.ToString().ToLower() == "true" ? 1 : 0;
                                }

                                // Layout: "C", address right-aligned in 4, name left-aligned in
                                // 22, two spaces, value left-aligned in 10; e.g. address 12 and
                                // true give "C  12 " then the padded name and "[1]".
                                _FileStreamWriter.WriteLine(string.Format("{0, 1}{1, 4} {2,-22}  {3,-10}", "C", _UpDownItemDefinition.Address, _UpDownItemDefinition.DeviceIDName, ("[" + value?.ToString() + "]")));
                                // The status text uses the item's localized label when an NDDA
                                // definition exists, otherwise its raw name.
                                if (_Device.GetDataItemDefinition(_UpDownItemDefinition.Name) is NDDADataItemDefinition dataItem)
                                {
                                    FileTransferOperation.ItemTransferStatus = $"{stringProvider.GetString("ItemTransfered")} - {stringProvider.GetString(dataItem.Label)} : {stringProvider.GetString("Good")}";
                                }
                                else
                                {
                                    FileTransferOperation.ItemTransferStatus = $"{stringProvider.GetString("ItemTransfered")} - {_UpDownItemDefinition.Name} : {stringProvider.GetString("Good")}";
                                }
                            }
                            else
                            {
                                // Non-coil items go through WriteToFile with -1 as range value, so
                                // a {0} in DeviceIDName prints as "-1".
                                WriteToFile(_UpDownItemDefinition, value, -1);
                            }
                        }
                        else
                        {
                            // Write items first write a value, or each value of a range, to a
                            // device item and then read and print their children after each write.
                            UpDownWriteItemDefinition upDownWriteItem = ChildElement as UpDownWriteItemDefinition;
                            if (upDownWriteItem != null)
                            {
                                if (!string.IsNullOrWhiteSpace(upDownWriteItem.value))
                                {
                                    // The value "X" skips the write, but the children below are
                                    // still read and printed.
                                    if (upDownWriteItem.value.ToString() != "X")
                                    {
                                        // The write happens only when the item has an NDDA
                                        // definition, whose DataType is needed for the HART retry.
                                        if (_Device.GetDataItemDefinition(upDownWriteItem.Name) is NDDADataItemDefinition itemtoWrite)
                                        {
                                            // A failed write on a HART device is retried as one
                                            // batch: data type, starting address and the value
                                            // through ModbusDataValue; the batch result is not
                                            // inspected.
                                            var status = _Device.Write(ChildElement.Name, upDownWriteItem.value);
                                            if (!StatusCode.IsGood(status))
                                            {
                                                if (_Device.IsFeatureEnabled("IsHart"))
                                                {
                                                    DiagnosticInfoCollection errors = new DiagnosticInfoCollection();
                                                    ItemValue item;
                                                    ItemValueCollection itemValuesToWrite = new ItemValueCollection();
                                                    string itemName = string.Empty;
                                                    item = new ItemValue("ModbusOverHartDataType", GetDataTypeValue(itemtoWrite.DataType, out itemName));
                                                    itemValuesToWrite.Add(item);
                                                    item = new ItemValue("ModbusOverHartStartingAddress", upDownWriteItem.Address);
                                                    itemValuesToWrite.Add(item);
                                                    item = new ItemValue("ModbusDataValue", upDownWriteItem.value);
                                                    itemValuesToWrite.Add(item);
                                                    ItemResultCollection results = new ItemResultCollection();
                                                    _Device.Write(new OperationContext(), itemValuesToWrite, out results, out errors);
                                                }
                                            }

                                            // A 50 ms pause follows each write before the children
                                            // are read.
                                            Thread.Sleep(50);
                                        }
                                    }

                                    // Children are read with the same Modbus-over-HART retry as
                                    // single items; a null value is passed on to WriteToFile as
                                    // is.
                                    foreach (IConfigurationElement Childitem in upDownWriteItem.Children)
                                    {
                                        var Childelement = Childitem as ElementDefinition;
                                        object value = null;
                                        _Device.Read(Childelement.Name, out value);
                                        var childItem = Childelement as UpDownItemDefinition;
                                        if (value == null && _Device.IsFeatureEnabled("IsHart"))
                                        {
                                            var itemtoread = _Device.GetDataItemDefinition(childItem.Name) as NDDADataItemDefinition;
                                            if (itemtoread != null)
                                            {
                                                string itemName = string.Empty;
                                                _Device.Write("ModbusOverHartDataType", GetDataTypeValue(itemtoread.DataType, out itemName));
                                                if (!string.IsNullOrWhiteSpace(itemName))
                                                {
                                                    _Device.Write("ModbusOverHartStartingAddress", childItem.Address);
                                                    _Device.Read(itemName, out value);
                                                }
                                            }
                                        }

                                        WriteToFile(childItem, value, -1);
                                    }
                                }
                                else
                                {
                                    // Range form "start-end", e.g. "1-3" writes 1, 2 and 3 in turn
                                    // and prints every child after each write, passing the index
                                    // to WriteToFile for the name format. A range that does not
                                    // split into two Int16 numbers throws and is logged by this
                                    // child's catch.
                                    if (!string.IsNullOrWhiteSpace(upDownWriteItem.Range))
                                    {
                                        string[] str = upDownWriteItem.Range.Split('-');
                                        var start = Convert.ToInt16(str[0]);
                                        var end = Convert.ToInt16(str[1]);
                                        for (int i = start; i <= end; i++)
                                        {
                                            if (_Device.GetDataItemDefinition(upDownWriteItem.Name) is NDDADataItemDefinition itemtoWrite)
                                            {
                                                // Each index is written to the item named by the
                                                // write item itself; the HART batch retry below uses
                                                // the same index through ModbusDataValue.
                                                var status = _Device.Write(upDownWriteItem.Name, i);
                                                FileTransferOperation.ItemTransferStatus = $"{stringProvider.GetString("ItemTransfered")} - {stringProvider.GetString(itemtoWrite.Label)} : {stringProvider.GetString("Good")}";
                                                if (!StatusCode.IsGood(status) && _Device.IsFeatureEnabled("IsHart"))
                                                {
                                                    DiagnosticInfoCollection errors = new DiagnosticInfoCollection();
                                                    ItemValue item;
                                                    ItemValueCollection itemValuesToWrite = new ItemValueCollection();
                                                    string itemName = string.Empty;
                                                    item = new ItemValue("ModbusOverHartDataType", GetDataTypeValue(itemtoWrite.DataType, out itemName));
                                                    itemValuesToWrite.Add(item);
                                                    item = new ItemValue("ModbusOverHartStartingAddress", upDownWriteItem.Address);
                                                    itemValuesToWrite.Add(item);
                                                    item = new ItemValue("ModbusDataValue", i);
                                                    itemValuesToWrite.Add(item);
                                                    ItemResultCollection results = new ItemResultCollection();
                                                    _Device.Write(new OperationContext(), itemValuesToWrite, out results, out errors);
                                                }

                                                // 50 ms pause after each index write, before its
                                                // children are read.
                                                Thread.Sleep(50);
                                            }

                                            foreach (IConfigurationElement ChildUpdown in upDownWriteItem.Children)
                                            {
                                                var ChildelementUpdown = ChildUpdown as ElementDefinition;
                                                object value = null;
                                                _Device.Read(ChildelementUpdown.Name, out value);
                                                var childItem = ChildelementUpdown as UpDownItemDefinition;
                                                if (value == null && _Device.IsFeatureEnabled("IsHart"))
                                                {
                                                    var itemtoread = _Device.GetDataItemDefinition(childItem.Name) as NDDADataItemDefinition;
                                                    if (itemtoread != null)
                                                    {
                                                        string itemName = string.Empty;
                                                        _Device.Write("ModbusOverHartDataType", GetDataTypeValue(itemtoread.DataType, out itemName));
                                                        if (!string.IsNullOrWhiteSpace(itemName))
                                                        {
                                                            _Device.Write("ModbusOverHartStartingAddress", childItem.Address);
                                                            _Device.Read(itemName, out value);
                                                        }
                                                    }
                                                }

                                                // In a range, a child that still reads null is
                                                // printed as NaN rather than passed on as null.
                                                if (value == null)
                                                {
                                                    value = double.NaN;
                                                }

                                                // The index fills {0} in DeviceIDName, e.g.
                                                // "Curve{0}" with index 2 prints "Curve2".
                                                WriteToFile(childItem, value, i);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged; the item's line is not written and the walk
                    // continues.
                    _Log.Error(ex.Message);
                }
            }

            // True even when some items failed; only the widget-closed stop returns false.
            return true;
        }

        /// <summary>
        /// The WriteToFile
        /// </summary>
        /// <param name="_UpDownItemDefinition">The _UpDownItemDefinition<see cref="UpDownItemDefinition"/></param>
        /// <param name="value">The value<see cref="object"/></param>
        /// <param name="rangevalue">The rangevalue<see cref="int"/></param>
        private void WriteToFile(UpDownItemDefinition _UpDownItemDefinition, object value, int rangevalue)
        {
            // Writes one item line. Booleans become 1/0, and the label, unit or enum text come
            // from the item's NDDA definition when one exists. Any exception is logged and the
            // line is skipped, and the status text, which comes last in the same try, is skipped
            // too.
            try
            {
                if (value != null)
                {
                    if (value.ToString().ToLower() == "true" || value.ToString().ToLower() == "false")
                    {
                        value = value.ToString().ToLower() == "true" ? 1 : 0;
                    }
                }

                // For OfflineDisplayMenuPassword the first four character codes are shifted by +2,
                // -1, -2 and +1, e.g. "AAAA" becomes "C@?B". A null, non-string or shorter value
                // throws, is logged here, and the value is printed unchanged.
                if (_UpDownItemDefinition.Name == "OfflineDisplayMenuPassword")
                {
                    try
                    {
                        char[] temp = (value as string).ToCharArray();
                        temp[0] = Convert.ToChar(temp[0] + 2);
                        temp[1] = Convert.ToChar(temp[1] - 1);
                        temp[2] = Convert.ToChar(temp[2] - 2);
                        temp[3] = Convert.ToChar(temp[3] + 1);
                        value = new string(temp);
                    }
                    catch (Exception ex)
                    {
                        _Log.Error(ex.Message);
                    }
                }

                // The raw name is the fallback label for the status text.
                string Label = _UpDownItemDefinition.Name;
                var item = _Device.GetDataItemDefinition(_UpDownItemDefinition.Name) as NDDADataItemDefinition;
                if (item != null)
                {
                    Label = stringProvider.GetString(item.Label);
                    // Four cases follow: a Unit property, an Enum property, a PrintEnum name, or a
                    // plain value.
                    var _Context = item.GetElement("Unit") as PropertyDefinition;
                    if (_Context != null)
                    {
                        // The Unit property's value is a key into _DicValues, which holds text
                        // stored for items printed earlier (their unit or enum label), so an item
                        // whose unit comes from another must be printed after it. A missing or
                        // blank entry falls back to GetPrintItemUnit.
                        string returnvalue = _DicValues.ContainsKey(_Context.Value) && _DicValues[_Context.Value] != null ? _DicValues[_Context.Value].ToString() : "";
                        if (string.IsNullOrWhiteSpace(returnvalue))
                        {
                            returnvalue = _Device.GetPrintItemUnit(item.Name);
                        }

                        // The value is converted to the item's native type and printed with en-US
                        // culture, so decimals always use a dot.
                        SystemLanguageConvertor.ConvertValueToNativeType(item.DataType, value, out object outValue);
                        _FileStreamWriter.WriteLine(string.Format(" {0, 4} {1,-22}  {2} {3}", _UpDownItemDefinition.Address, string.Format(_UpDownItemDefinition.DeviceIDName, rangevalue), "[" + Convert.ToString(outValue, _EnglishCultureInfo) + "]", returnvalue));
                        // Stores this item's unit text under its own name, where later Unit
                        // lookups can find it.
                        _DicValues[_UpDownItemDefinition.Name] = returnvalue;
                    }
                    else
                    {
                        var contxt = item.GetElement("Enum") as PropertyDefinition;

                        if (contxt != null)
                        {
                            var _EnumerationDefinition = _Device.NDDADeviceConfiguration.GetEnumeration(contxt.Value);
                            if (_EnumerationDefinition != null)
                            {
                                // The raw value is matched against the enumeration; a match prints
                                // "[value] Equals [label]" and caches the label for Unit lookups,
                                // no match prints only the bracketed value.
                                var itemDefinition = _EnumerationDefinition.GetItemMatchingValue(value);
                                string str = string.Empty;
                                if (itemDefinition != null)
                                {
                                    str = _Device.ResourceProvider.GetString(itemDefinition.Label);
                                    SystemLanguageConvertor.ConvertValueToNativeType(item.DataType, value, out object outValue);
                                    _FileStreamWriter.WriteLine(string.Format(" {0, 4} {1,-22}  {2,-10} {3}", _UpDownItemDefinition.Address, string.Format(_UpDownItemDefinition.DeviceIDName, rangevalue), "[" + Convert.ToString(outValue, _EnglishCultureInfo) + "]", string.Format("Equals [{0}]", str)));
                                    _DicValues[_UpDownItemDefinition.Name] = str;
                                }
                                else
                                {
                                    SystemLanguageConvertor.ConvertValueToNativeType(item.DataType, value, out object outValue);
                                    _FileStreamWriter.WriteLine(string.Format(" {0, 4} {1,-22}  {2}", _UpDownItemDefinition.Address, string.Format(_UpDownItemDefinition.DeviceIDName, rangevalue), "[" + Convert.ToString(outValue, _EnglishCultureInfo) + "]"));
                                }
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(item.PrintEnum))
                        {
                            // Same handling as the Enum case, but the enumeration name comes from
                            // PrintEnum.
                            var _EnumerationDefinition = _Device.NDDADeviceConfiguration.GetEnumeration(item.PrintEnum);
                            if (_EnumerationDefinition != null)
                            {
                                var itemDefinition = _EnumerationDefinition.GetItemMatchingValue(value);
                                string str = string.Empty;
                                if (itemDefinition != null)
                                {
                                    str = _Device.ResourceProvider.GetString(itemDefinition.Label);
                                    SystemLanguageConvertor.ConvertValueToNativeType(item.DataType, value, out object outValue);
                                    _FileStreamWriter.WriteLine(string.Format(" {0, 4} {1,-22}  {2,-10} {3}", _UpDownItemDefinition.Address, string.Format(_UpDownItemDefinition.DeviceIDName, rangevalue), "[" + Convert.ToString(outValue, _EnglishCultureInfo) + "]", string.Format("Equals [{0}]", str)));
                                    _DicValues[_UpDownItemDefinition.Name] = str;
                                }
                                else
                                {
                                    SystemLanguageConvertor.ConvertValueToNativeType(item.DataType, value, out object outValue);
                                    _FileStreamWriter.WriteLine(string.Format(" {0, 4} {1,-22}  {2}", _UpDownItemDefinition.Address, string.Format(_UpDownItemDefinition.DeviceIDName, rangevalue), "[" + Convert.ToString(outValue, _EnglishCultureInfo) + "]"));
                                }
                            }
                        }
                        else
                        {
                            SystemLanguageConvertor.ConvertValueToNativeType(item.DataType, value, out object outValue);
                            // These three items are passed through Encrypt5700EPWD before
                            // printing.
                            if (item.Name == "AdminPwd" || item.Name == "OperatorPwd" || item.Name == "WiFi_PreSharedKey")
                            {
                                outValue = EncryptionDecryption.Encrypt5700EPWD(outValue.ToString());
                            }
                            _FileStreamWriter.WriteLine(string.Format(" {0, 4} {1,-22}  {2}", _UpDownItemDefinition.Address, string.Format(_UpDownItemDefinition.DeviceIDName, rangevalue), "[" + Convert.ToString(outValue, _EnglishCultureInfo) + "]"));
                        }
                    }
                }
                else
                {
                    // Without a definition the value's text is printed as is and the raw name
                    // stays the label.
                    object value1 = value;
                    if (value != null)
                    {
                        CultureInfo _cultures = new CultureInfo("en-US");
                        value1 = value.ToString().ToString(_cultures);
                    }

                    _FileStreamWriter.WriteLine(string.Format(" {0, 4} {1,-22}  {2}", _UpDownItemDefinition.Address, string.Format(_UpDownItemDefinition.DeviceIDName, rangevalue), "[" + Convert.ToString(value1, _EnglishCultureInfo) + "]"));
                }

                // Reached only when nothing above threw.
                FileTransferOperation.ItemTransferStatus = $"{stringProvider.GetString("ItemTransfered")} - {Label} : {stringProvider.GetString("Good")}";
            }
            catch (Exception ex)
            {
                _Log.Error(ex.Message);
            }
        }

        /// <summary>
        /// The UpdateSaveorRestoreStatus
        /// </summary>
        /// <returns>The <see cref="string"/></returns>
        private string UpdateSaveorRestoreStatus()
        {
            // Polls until ConfigFileStatus is no longer 2 or ConfigFileProgress reaches 100,
            // reading the two items back to back, then maps a final status of 0 to
            // FileSucessfullySavedwithNoError and any other value to
            // FileSucessfullySavedwithError. Restores return the same keys.
            int Status = 0;
            int Progress = 0;
            do
            {
                Status = _Device.ReadValue<int>("ConfigFileStatus");
                Progress = _Device.ReadValue<int>("ConfigFileProgress");
            }
            while (Status == 2 && Progress != 100);

            if (Status != 0)
            {
                return "FileSucessfullySavedwithError";
            }
            else
            {
                return "FileSucessfullySavedwithNoError";
            }
        }

        /// <summary>
        /// The SaveConfigurationToComputer
        /// </summary>
        /// <param name="fileInfo">The fileInfo<see cref="FileInfo"/></param>
        /// <param name="deviceWidget">The deviceWidget<see cref="IDeviceWidget"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool SaveConfigurationToComputer(System.IO.FileInfo fileInfo, IDeviceWidget deviceWidget)
        {
            // The widget supplies controls for StartSave5700NativeData, and its closing is tracked
            // so the walk can stop.
            _DeviceWidget = deviceWidget;
            _DeviceWidget.Widget.WidgetClosed += Widget_WidgetClosed;

            bool status = true;
            // GetFileNameExtention splits the name into name and extension; null aborts with false
            // before anything is written.
            var res = FileExplorerViewModel.GetFileNameExtention(fileInfo.Name);
            if (res == null)
            {
                return false;
            }

            String fileName = res.Item1;
            String extension = res.Item2;
            bool enableOperatorMenu = false;
            bool OKCancelPageEnabled = false;
            // Only Modbus devices read the two register bits; all other devices leave both false.
            if (_Device.IsFeatureEnabled("IsModbus"))
            {
                enableOperatorMenu = _Device.ReadValue<bool>("Register5590Bit6");
                OKCancelPageEnabled = _Device.ReadValue<bool>("Register5591Bit1");
            }

            // Any of these conditions writes the file locally from item reads; the result is true
            // once the worker starts.
            if (enableOperatorMenu || OKCancelPageEnabled || _Device.IsFeatureEnabled("IsSimulation") || _Device.IsFeatureEnabled("IsOffline") || _Device.IsFeatureEnabled("IsHart"))
            {
                return Save5700FileFormattoComputer(fileInfo);
            }
            else if (!StatusCode.IsGood(_Device.Write("ConfigFileFileName", fileName)))
            {
                // Device-side save: file name, file type from SelectedFileExtension (not from
                // fileInfo), then the SaveConfigFile trigger; a failed name write ends here with
                // false.
                status = false;
            }
            else if (StatusCode.IsGood(WriteConfigurationFile()))
            {
                // After the trigger, status and progress are polled, the card folder is listed
                // after a 3 s pause, and the matching name.extension is copied to fileInfo's path.
                if (StatusCode.IsGood(_Device.Write("SaveConfigFile", 1)))
                {
                    int Status = 0;
                    int Progress = 0;
                    do
                    {
                        Progress = _Device.ReadValue<int>("ConfigFileProgress");
                        Status = _Device.ReadValue<int>("ConfigFileStatus");
                    }
                    while (Status == 2 && Progress != 100);

                    bool isEmpty = true;
                    Thread.Sleep(3000);
                    // No matching file in the fresh listing gives false.
                    var _DirectoryContentsList = FileTransferOperation.GetDirFileInfo(DrivePath, _DriveName, true, out isEmpty).Where(lst => lst.FileName == fileName + "." + extension).FirstOrDefault();
                    if (_DirectoryContentsList == null)
                    {
                        status = false;
                    }
                    else
                    {
                        // Copies from a:\Config\ into fileInfo.FullName; from here status stays
                        // true.
                        FileTransferOperation.ReadFile(@"a:\Config\", _DirectoryContentsList.FileName, _DirectoryContentsList.FileSizeInBytes, fileInfo.FullName, true);
                    }
                }
                else
                {
                    status = false;
                }
            }
            else
            {
                status = false;
            }

            return status;
        }

        /// <summary>
        /// The WriteConfigurationFile
        /// </summary>
        /// <returns>The <see cref="StatusCode"/></returns>
        public StatusCode WriteConfigurationFile()
        {
            // Tells the device which kind of file to handle, based on SelectedFileExtension: Spare
            // writes 1, Xfer 3, Matrix 5 and any other type 1. For Matrix the current
            // CurveConfigurationIndex is then copied to ConfigFileMatrixBeingConfiguredIndex, so
            // the returned status is that of the last write.
            StatusCode status;

            switch (SelectedFileExtension)
            {
                case ProLinkFileType.Spare:
                    status = _Device.Write("ConfigFileType", 1);
                    break;
                case ProLinkFileType.Xfer:
                    status = _Device.Write("ConfigFileType", 3);
                    break;
                case ProLinkFileType.Matrix:
                    status = _Device.Write("ConfigFileType", 5);
                    if (StatusCode.IsGood(status))
                    {
                        var index = _Device.ReadValue<short>("CurveConfigurationIndex");
                        status = _Device.Write("ConfigFileMatrixBeingConfiguredIndex", index);
                    }

                    break;
                default:
                    status = _Device.Write("ConfigFileType", 1);
                    break;
            }

            return status;
        }

        /// <summary>
        /// The WriteConfigurationFile
        /// </summary>
        /// <returns>The <see cref="StatusCode"/></returns>
        public StatusCode WriteConfigurationFile(ProLinkFileType fileType)
        {
            // Same mapping as the other overload, but for the passed type instead of
            // SelectedFileExtension.
            StatusCode status;

            switch (fileType)
            {
                case ProLinkFileType.Spare:
                    status = _Device.Write("ConfigFileType", 1);
                    break;
                case ProLinkFileType.Xfer:
                    status = _Device.Write("ConfigFileType", 3);
                    break;
                case ProLinkFileType.Matrix:
                    status = _Device.Write("ConfigFileType", 5);
                    if (StatusCode.IsGood(status))
                    {
                        var index = _Device.ReadValue<short>("CurveConfigurationIndex");
                        status = _Device.Write("ConfigFileMatrixBeingConfiguredIndex", index);
                    }

                    break;
                default:
                    status = _Device.Write("ConfigFileType", 1);
                    break;
            }

            return status;
        }

        /// <summary>
        /// The RestoreConfigurationFromComputer
        /// </summary>
        /// <returns>The <see cref="bool"/></returns>
        public bool RestoreConfigurationFromComputer(string SysFileName)
        {
            // Restores a file already on the card by name: name write, type write from
            // SelectedFileExtension, then the RestoreConfigFile trigger. Returns false if the name
            // cannot be split or any of the three writes fails.
            bool status = true;
            var res = FileExplorerViewModel.GetFileNameExtention(SysFileName);
            if (res == null)
            {
                return false;
            }

            String fileName = res.Item1;
            _SaveorRestore = "Restore";
            if (!StatusCode.IsGood(_Device.Write("ConfigFileFileName", fileName)))
            {
                status = false;
            }
            else if (StatusCode.IsGood(WriteConfigurationFile()))
            {
                if (StatusCode.IsGood(_Device.Write("RestoreConfigFile", 1)))
                {
                    int Status = 0;
                    int Progress = 0;
                    do
                    {
                        Status = _Device.ReadValue<int>("ConfigFileStatus");
                        Progress = _Device.ReadValue<int>("ConfigFileProgress");

                        // Polling stops once the status is not 2 or progress reaches 100; the
                        // final status is not used, so a good trigger gives true.
                        if (Status != 2)
                        {
                            break;
                        }
                    }
                    while (Progress != 100);
                }
                else
                {
                    status = false;
                }
            }
            else
            {
                status = false;
            }

            return status;
        }

        /// <summary>
        /// Save Configuration and return error status or not
        /// </summary>
        /// <param name="page">ProLinkFileExplorerPopupPage</param>
        /// <returns>Task</returns>
        public async Task<string> SaveMatrixConfiguration(ProLinkFileExplorerPopupPage page)
        {
            // The matrix type and the curve-screen flag hold for the whole of SaveConfiguration,
            // so OnOkClicked insists on a matrix name; the flag is cleared once the dialog and the
            // device save are done.
            Title = stringProvider.GetString("SaveMatrixConfiguration");
            SelectedFileExtension = ProLinkFileType.Matrix;
            _IsfromLaunchCMCurveScreen = true;
            var result = await SaveConfiguration(SelectedFileExtension, page);
            _IsfromLaunchCMCurveScreen = false;
            return result;
        }

        /// <summary>
        /// The SaveConfiguration
        /// </summary>
        /// <param name="extention">The extention<see cref="ProLinkFileType"/></param>
        /// <param name="page">The page<see cref="ProLinkFileExplorerPopupPage"/></param>
        /// <returns>The <see cref="Task{string}"/></returns>
        public async Task<string> SaveConfiguration(ProLinkFileType extention, ProLinkFileExplorerPopupPage page)
        {
            SelectedFileExtension = extention;
            Title = stringProvider.GetString("SaveConfigurationWizard");
            IsBtnSaveVisible = true;
            // The dialog opens with an empty name and the preloaded card listing; IsBtnSaveVisible
            // is set beforehand, so the save runs only if it is still true afterwards and details
            // came back.
            var fileName = await page.ShowDialog(string.Empty, extention, true, DirectoryContentsList);

            if (IsBtnSaveVisible && fileName != null)
            {
                // The name write's status is not checked; the type write must return exactly Good
                // and the trigger must be good.
                _Device.Write("ConfigFileFileName", fileName.FileName);
                if (WriteConfigurationFile() == StatusCode.Good && StatusCode.IsGood(_Device.Write("SaveConfigFile", 1)))
                {
                    // Blocks until the device reports completion, then returns the status key.
                    return UpdateSaveorRestoreStatus();
                }
                else
                {
                    // Key returned when the type or trigger write fails.
                    return "FailedtoSaveFileinSDcard";
                }
            }

            // An empty string means no file details came back or IsBtnSaveVisible was cleared, and
            // nothing was sent to the device.
            return string.Empty;
        }

        /// <summary>
        /// Method to restore the matrix configuration
        /// </summary>
        /// <param name="page">ProLinkFileExplorerPopupPage</param>
        /// <returns>Task</returns>
        public async Task<string> RestoreMatrixConfiguration(ProLinkFileExplorerPopupPage page)
        {
            // Restore counterpart of SaveMatrixConfiguration; both button flags are set here, and
            // RestoreConfiguration sets IsBtnSaveVisible again.
            Title = stringProvider.GetString("RestoreMatrixConfiguration");
            IsBtnRestoreVisible = true;
            IsBtnSaveVisible = true;
            SelectedFileExtension = ProLinkFileType.Matrix;
            _IsfromLaunchCMCurveScreen = true;
            var result = await RestoreConfiguration(SelectedFileExtension, page);
            _IsfromLaunchCMCurveScreen = false;
            return result;
        }
        /// <summary>
        /// The RestoreConfiguration
        /// </summary>
        /// <param name="loadExtenstion">The loadExtenstion<see cref="ProLinkFileType"/></param>
        /// <param name="page">The page<see cref="ProLinkFileExplorerPopupPage"/></param>
        /// <returns>The <see cref="Task{string}"/></returns>
        public async Task<string> RestoreConfiguration(ProLinkFileType loadExtenstion, ProLinkFileExplorerPopupPage page)
        {
            SelectedFileExtension = loadExtenstion;
            Title = stringProvider.GetString("RestoreConfigurationWizard");
            IsBtnSaveVisible = true;
            var result = await page.ShowDialog(string.Empty, loadExtenstion, false, DirectoryContentsList);
            // No file chosen: empty string, without touching the device.
            if (result == null)
            {
                return string.Empty;
            }

            if (IsBtnSaveVisible && result != null)
            {
                _SaveorRestore = "Restore";
                // Name, type and RestoreConfigFile must all succeed; any failure returns
                // FailedtoLoadFilefromSDcard.
                if (StatusCode.IsGood(_Device.Write("ConfigFileFileName", result.FileName)) && StatusCode.IsGood(WriteConfigurationFile()))
                {
                    if (StatusCode.IsGood(_Device.Write("RestoreConfigFile", 1)))
                    {
                        // Returns the same status keys as a save.
                        return UpdateSaveorRestoreStatus();
                    }
                }

                return "FailedtoLoadFilefromSDcard";
            }

            return string.Empty;
        }

        /// <summary>
        /// The Dispose
        /// </summary>
        public void Dispose()
        {
            // Only the FileTransferOperation handler is removed; until then its transfer flag
            // keeps pausing and resuming the device subscriptions.
            FileTransferOperation.PropertyChanged -= FileTransferOperation_PropertyChanged;
        }
    }
}
