/*
 * Checks a folder of transmitter software update files against the connected device, then gives
 * the resulting file list to a FileTransferOperation and shows its progress in the widget's
 * controls. Execute pauses device subscriptions and calls ValidateFilePath. That method reads the
 * top-level boot .ini, checks file name lengths and matches a four-character code from the
 * firmware file against the device type. GetDirectoryFileInfo then builds the file list, and for
 * Ethernet transmitters it probes and creates SD card folders and collects web files. The flag
 * fields set by these two steps are passed into the transfer call, so validation has to run before
 * listing. Progress returns through PropertyChanged; when the transfer ends, the handler resets
 * the controls, restarts subscriptions and offers a hard reboot.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using ProLink.MessageBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.IO;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// One instance can run Execute more than once. Each run creates a new transfer object but
    /// reuses the same flag fields.
    /// </summary>
    public class UpdateTransferOperation : OperationBase, IOperation, IDisposable
    {
        /// <summary>
        /// Set in Execute only after validation passes, and written by the PropertyChanged handler.
        /// They have to be set before the handler is subscribed, or the first progress event would
        /// find them null.
        /// </summary>
        private ProLinkStaticTextBlock CurrentFilename;
        private ProLinkProgressBar ProgressBar;
        private ProLinkStaticTextBlock TransferingSpeed;
        /// <summary>
        /// Replaced at the start of every Execute. GetDirectoryFileInfo also uses it to create
        /// folders on the device, so it must exist before listing starts.
        /// </summary>
        private FileTransferOperation TransferOperation;
        /// <summary>
        /// Set to true by GetDirectoryFileInfo when web files are to be sent, and passed to the
        /// multi-file write. Execute does not reset it, so once true it stays true for this
        /// instance.
        /// </summary>
        private bool IsWebFolderExist = false;
        /// <summary>
        /// Set to true when a boot subfolder is found for the 1600 Ethernet. Like the web flag,
        /// Execute does not reset it.
        /// </summary>
        private bool IsBootFolderExist = false;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Recomputed on every run from the device type. ValidateFilePath can then clear it, and
        /// GetDirectoryFileInfo collects web files only while it is true.
        /// </summary>
        private bool isWebPagesAllowed = true;
        /// <summary>
        /// Starts each run as true and is passed to the multi-file write. It is cleared when
        /// several web folders are accepted, or when the SD card web tree has just been created.
        /// </summary>
        private bool IsWebFolderContentDelete = true;
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateTransferOperation"/> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public UpdateTransferOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // Subscriptions are paused for the whole update. Every exit path has to restart them:
            // the validation failure path, and the end of the transfer.
            _DeviceWidget.Device.PauseAllSubscription();
            // A new transfer object for each run. Its PropertyChanged is wired below, and only
            // when there are files to send.
            TransferOperation = new FileTransferOperation(Device);
            var selectfolder = _DeviceWidget.GetItem("SelectFolder");
            // Only the 5700 Ethernet and the 1600 Ethernet start with web pages allowed. This has
            // to be set before ValidateFilePath, which may clear it for the 1600 Ethernet.
            isWebPagesAllowed = Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_5700_Ethernet || Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_1600_Ethernet;
            IsWebFolderContentDelete = true;
            // With no selected folder item, or no value in it, the method skips the transfer and
            // returns true.
            if(selectfolder != null && selectfolder.Value!=null)
            {
                // On failure, only the 1600 Ethernet restores the UI at this point. Subscriptions
                // restart for every device type.
                if (!ValidateFilePath(selectfolder.Value.ToString()))
                {
                    if (Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_1600_Ethernet)
                    {
                        HideOrShowControls(); //hiding the loading machine
                        _DeviceWidget.GetControl("UpdateTransfer").Enabled = true;//Enabling the apply button
                    }
                    _DeviceWidget.Device.StartAllSubscription();
                    return false;
                }                
                // Control lookups go by exact name, including the spelling "TrandferringSpeed". A
                // missing control gives null, and the handler then calls methods on it.
                CurrentFilename = _DeviceWidget.GetControl("CurrentItemNameTransferinProgress") as ProLinkStaticTextBlock;
                ProgressBar = _DeviceWidget.GetControl("FileTransferProgressBar") as ProLinkProgressBar;
                TransferingSpeed = _DeviceWidget.GetControl("TrandferringSpeed") as ProLinkStaticTextBlock;

                // Listing can create folders on the device and show messages. An empty result
                // means nothing is transferred and no handler is attached.
                var lstFileInfo = GetDirectoryFileInfo(selectfolder.Value.ToString());
                    if (lstFileInfo.Count > 0)
                    {
                        lstFileInfo = lstFileInfo.OrderBy(filename => filename.FullName.Length).ToList();
                    // Subscribed before the transfer starts, so progress raised during the calls
                    // below reaches the controls.
                    TransferOperation.PropertyChanged += TransferOperation_PropertyChanged;
                    // Devices with IsJFileDevice get the 4700 update path with the raw folder. All
                    // other devices write into "c:\boot" using the flags set during validation and
                    // listing.
                    if (Device.IsJFileDevice)
                        {
                            TransferOperation.Update4700DeviceFirmware(selectfolder.Value.ToString(), lstFileInfo);
                        }
                        else
                        {
                            TransferOperation.WriteMultipleFile_FileTransferApp(@"c:\boot", selectfolder.Value.ToString(), lstFileInfo, true, IsBootFolderExist, IsWebFolderExist, IsWebFolderContentDelete);
                        }
                    }
                }
            // True only means validation passed or there was no folder. The transfer's outcome
            // arrives later through TransferOperation_PropertyChanged.
            return true;
        }

        /// <summary>
        /// Hides the wait text at once. Stopping the loading animation is queued on the UI
        /// dispatcher with BeginInvoke, so it may run after this method returns.
        /// </summary>
        private void HideOrShowControls()
        {//this will hide the loading gif and LoadingText
            _DeviceWidget.GetControl("PleaseWait").Visible = false;
            _DeviceWidget.SetObject("ShowControl", false);

            Application.Current.Dispatcher.BeginInvoke((DispatcherPriority.Normal), new Action(() =>
            {
                var loadingImage = _DeviceWidget.GetControl("LoadingSymbol");
                if (loadingImage != null)
                {
                    // The as-cast with a null check leaves a LoadingSymbol control that is not an
                    // AnimatedImage untouched.
                    AnimatedImage img = loadingImage as AnimatedImage;
                    if (img != null)
                    {
                        img.StopAnimate();
                        img.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }));
        }

        /// <summary>
        /// Asks the device to open a named directory, then reads the "DirreadException" status. A
        /// status of 19 right after the open is the only value that makes the result false. After
        /// that, the close command is always sent and the status is polled until it settles.
        /// </summary>
        private bool SDCardDirectoryExists(string SCCardFilePath)
        {
            bool SDCardDirectoryExists = true;
            var SDCardWindowTreeview = new List<SDCardTreeViewItem>();
            var SDFullDirectoryPath = System.IO.Path.GetFullPath(SCCardFilePath);
            var data = new ItemValueCollection();
            var SDCardData = new ItemValue("WriteFileBytesHeader");
            ItemResult itemResult;
            DiagnosticInfo diagnostics;
            var dynamicData = new Dictionary<string,object>();
            dynamicData["DirName"] = SCCardFilePath;
            dynamicData["BlindUnitCommand"] = 1; //file transfer command for opening the directory start
            SDCardData.Value = dynamicData;
            // The write's itemResult and diagnostics are not checked. Only the status read that
            // follows decides the result.
            Device.Write(new OperationContext(), SDCardData, out itemResult, out diagnostics);
            int ReadDirException = Device.ReadValue<int>("DirreadException");

            if (ReadDirException == 19)
            {
                SDCardDirectoryExists = false;
            }

            // Sent whatever the open status was, so the directory is closed both when it was found
            // and when it was not.
            Device.Write("BlindUnitCommand", 0x8002); //1.1 file transfer command for opening the directory end
            int count = 0;
            while (true)
            {
                // Statuses 21 and 24 wait 500 ms and retry without advancing the counter. Any
                // other non-zero status counts. With count starting at 0, the loop breaks on the
                // sixth such read, when count has reached 5.
                ReadDirException = Device.ReadValue<int>("DirreadException"); //3.3 Read SD directory Status
                if (ReadDirException == 21 || ReadDirException == 24)
                {
                    Thread.Sleep(500);
                }
                else
                {
                    if (ReadDirException == 0 || count == 5)
                    {
                        break;
                    }
                    count++;
                }
            }
            // A final 500 ms pause after the close sequence, before the next device command.
            Thread.Sleep(500);
            return SDCardDirectoryExists;           
        }

        private List<FileInfo> GetDirectoryFileInfo(string DirectoryPath)
        {
            var filepath = DirectoryPath;
            if(Device.Identity.DeviceTypeCode ==Enums.DeviceType.Transmitter_1600_Ethernet)
            {
                // The "*boot" pattern matches any name ending in boot, such as "newboot". Only the
                // first match returned is used.
                var boot = Directory.GetDirectories(DirectoryPath, "*boot", SearchOption.TopDirectoryOnly).ToList(); 
                if(boot.Count > 0)
                {                    
                    filepath = boot[0];
                    IsBootFolderExist = true;
                }
            }
            else
            {
                filepath = DirectoryPath;
            }
            string[] files = Directory.GetFiles(filepath);
            List<FileInfo> filelist = new List<FileInfo>();
            bool IsSDCardWebfoldersExist = false;
            // SD card checks and web file collection run only for the two Ethernet transmitter
            // types.
            if (Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_5700_Ethernet || Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_1600_Ethernet)
            {
                if (Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_1600_Ethernet)
                {
                    // The SD card boot check is skipped when the connection type equals this exact
                    // string.
                    if (Device.Identity.ConnectionType != "galravio.modbus.serial.tcp")
                    {
                        // If "c:\boot" is not reported, "a:\boot" is created. If that fails, a
                        // message is shown and the still-empty list is returned, so Execute sends
                        // nothing.
                        if (!SDCardDirectoryExists("c:\\boot")) //check SD card is inserted
                        {
                            if (!TransferOperation.CreatedFolderInDevice("a:\\boot", true))
                            {
                                ProlinkMessageBox.Show(string.Format(_DeviceWidget.ResourceProvider.GetString("Gen5_SoftwareUpdateFailed_Description"), Device.DeviceShortName), "ProLinkIII", MessageBoxButtons.OK, MessageBoxImage.Hand);
                                return filelist;
                            }
                        }
                    }                        

                }
                // The web folder is looked for directly under the selected folder, not under the
                // boot subfolder.
                string webpath = Path.Combine(DirectoryPath, "web");
                if (Directory.Exists(webpath))
                {
                    // This probe runs whenever a local web folder exists, even when web pages are
                    // not allowed.
                    IsSDCardWebfoldersExist = SDCardDirectoryExists("c:\\web\\images");
                    if (isWebPagesAllowed)
                    {
                        if (Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_1600_Ethernet)
                        {
                            if (Device.Identity.ConnectionType != "galravio.modbus.serial.tcp")
                            {
                                if (!IsSDCardWebfoldersExist)
                                {
                                    // Each listed folder that is missing is created in order.
                                    // Creation results are not checked. Afterwards the tree counts
                                    // as present, and content deletion is turned off because the
                                    // folders were just made.
                                    var lstfolderpath = new List<string> { @"a:\web", @"a:\web\images", @"a:\web\lang", @"a:\web\lang\BR", @"a:\web\lang\CH", 
                                                            @"a:\web\lang\DE", @"a:\web\lang\BR", @"a:\web\lang\ES", @"a:\web\lang\FR", @"a:\web\lang\JP", 
                                                            @"a:\web\lang\RU", @"a:\web\lang\US", @"a:\web\STATIC" };//we need to create this structure for SD Card  
                                    foreach (var v in lstfolderpath)
                                    {
                                        if (!SDCardDirectoryExists(v))
                                        {
                                            TransferOperation.CreatedFolderInDevice(v, true);
                                        }
                                    }
                                    IsSDCardWebfoldersExist = true;
                                    IsWebFolderExist = true;
                                    IsWebFolderContentDelete = false;
                                }
                            }                                                        
                         }

                        // Web files are gathered into filelist before the top-level files are
                        // appended, so the length check below sees only web paths.
                        if (IsSDCardWebfoldersExist)
                        {
                            IsWebFolderExist = true;
                            GetWebFiles(webpath, filelist);
                            foreach (var fileinfo in filelist)
                            {
                                var webfilename = fileinfo.FullName.LastIndexOf("web");
                                var leftpart = fileinfo.FullName.Substring(webfilename, fileinfo.FullName.Length - webfilename);
                                // Any web path over 34 characters drops every web file collected.
                                // The loop stops at once, so the list being enumerated is not used
                                // again. Top-level files below are still added.
                                if (leftpart.Length > 34)
                                {
                                    filelist = new List<FileInfo>();
                                    _DeviceWidget.GetControl("TargetLengthExceeded").Visible = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // A missing SD card web tree only shows a notice. Top-level files are
                            // still listed and sent.
                            _DeviceWidget.GetControl("DestinationFolderNotExists").Visible = true;
                        }
                    }
                }
            }
            // Top-level files come from the chosen source folder, not its subfolders. Execute
            // re-sorts the combined list afterwards.
            foreach (string file in files)
            {
                FileInfo f1 = new FileInfo(file);
                filelist.Add(f1);
            }
            return filelist;            
        }

        /// <summary>
        /// Walks the tree depth first and appends each folder's files after those of all its
        /// subfolders. The one-subfolder and many-subfolder branches do the same thing.
        /// </summary>
        private void GetWebFiles(string DirectoryPath, List<FileInfo> lstFileInfo)
        {
            string[] dirs = Directory.GetDirectories(DirectoryPath);
            if (dirs.Count() > 1)
            {
                for (int i = 0; i < dirs.Count(); i++)
                {
                    // GetDirectories returns entries that already begin with DirectoryPath. When
                    // that path is rooted, Path.Combine returns the entry unchanged.
                    var path = Path.Combine(DirectoryPath, dirs.GetValue(i).ToString());
                    GetWebFiles(path, lstFileInfo);
                }
            }
            else if (dirs.Count() == 1)
            {
                var path = Path.Combine(DirectoryPath, dirs.GetValue(0).ToString());
                GetWebFiles(path, lstFileInfo);
            }

            string[] files = Directory.GetFiles(DirectoryPath);
            if (files.Count() > 0)
            {
                foreach(var file in files)
                {
                    FileInfo f1 = new FileInfo(file);
                    lstFileInfo.Add(f1);
                }
            }
        }

        /// <summary>
        /// Mirrors transfer properties into the widget. Only the completion branch is marshalled to
        /// the UI thread; label and progress updates call the controls directly on the thread that
        /// raised the event.
        /// </summary>
        private void TransferOperation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var TransferOper = sender as FileTransferOperation;
            // Any change to this property hides ShowControl, whatever its new value.
            if (e.PropertyName == "IsPleaseWaitVisibile")
            {
                _DeviceWidget.SetObject("ShowControl", false);
            }
            if (e.PropertyName == "CurrentFileTransferName")
            {
                CurrentFilename.SetLabelText(TransferOper.CurrentFileTransferName);
            }
            if(e.PropertyName=="ProgressBarValue")
            {
                ProgressBar.UpdateProgressBarValue(TransferOper.ProgressBarValue);
            }
            if(e.PropertyName=="ItemTransferStatus")
            {
                TransferingSpeed.SetLabelText(TransferOper.ItemTransferStatus);
            }
            if (e.PropertyName == "IsFileTransferOperationinProgress")
            {
                // A change to false means the transfer has finished. A change to true means it has
                // started or is still running.
                if (!TransferOper.IsFileTransferOperationinProgress)
                {
                    Application.Current.Dispatcher.Invoke((DispatcherPriority.Normal), new Action(() =>
                    {
                        // A file read failure reports an error, resets the controls and restarts
                        // subscriptions.
                        if (TransferOper.fileTransferStatus == FileTransferStatus.FILE_COULD_NOT_READ)
                        {
                            // Both outcomes call EnableDisableControls(false) first, which enables
                            // Apply and hides the progress controls.
                            EnableDisableControls(false);
                            ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("FirmwareUpdateFailure"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);                            
                            Device.StartAllSubscription();
                        }
                        else
                        {
                            EnableDisableControls(false);
                            // On success, hot items are cleared before the reboot prompt.
                            // Subscriptions restart before the optional reboot write, so the write
                            // is made with subscriptions running.
                            _DeviceWidget.ClearAllHotItems();
                            var ErrorCode = ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransferConfirmMsg"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Asterisk);
                            Device.StartAllSubscription();
                            // Only Yes writes 1 to "Force700HardReboot". No leaves the device as
                            // it is.
                            if (ErrorCode == MessageBoxResults.Yes)
                            {
                                Device.Write("Force700HardReboot", 1);
                            }
                        }
                    }));
                }
                else
                {
                    //when transfer is in progress disble the controls unless transfer is completed
                    EnableDisableControls(true);
                }
            }
        }

        /// <summary>
        /// True means a transfer is running: Apply is disabled and the progress bar and speed text
        /// are shown. False reverses this. The current item name is hidden in both cases. On the
        /// 1600 Ethernet, every call also hides the wait indicator, including at the start of a
        /// transfer.
        /// </summary>
        private void EnableDisableControls(bool value)
        {
            _DeviceWidget.GetControl("UpdateTransfer").Enabled = !value;
            _DeviceWidget.GetControl("FileTransferProgressBar").Visible = value;
            _DeviceWidget.GetControl("CurrentItemNameTransferinProgress").Visible = false;
            _DeviceWidget.GetControl("TrandferringSpeed").Visible = value;
            if (_DeviceWidget.Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_1600_Ethernet)
            {
                HideOrShowControls(); //hiding the loading machine
            }
        }

        /// <summary>
        /// Turns the four-character code read from a firmware file into a display name from
        /// resources. An unknown code returns null, and ValidateFilePath treats that as unusable.
        /// </summary>
        private string FirmwareDeviceType(string specifiedDevice)
        {
            switch (specifiedDevice)
            {
                case "3141":
                    return Device.ResourceProvider.GetString("Gen5Meter");
                case "3142":
                    return Device.ResourceProvider.GetString("5700IS");
                case "3143":
                    return Device.ResourceProvider.GetString("5700Ethernet");
                case "3144":
                    return Device.ResourceProvider.GetString("5700Fieldbus");
                case "3231":
                    return Device.ResourceProvider.GetString("5700Profibus");
                case "3232":
                    return Device.ResourceProvider.GetString("4700Device");
                case "3233":
                    return Device.ResourceProvider.GetString("1600Ethernet");
                case "3234":
                    return Device.ResourceProvider.GetString("1600CDevice");
            }
            return null;
        }

        /// <summary>
        /// Shows the mismatch note naming the device expected for the numeric device type, then
        /// returns false so callers can return its result directly. A type outside these cases
        /// shows nothing and still returns false.
        /// </summary>
        private bool MultipleDevicePopUp(int connectedDeviceforPopup)
        {
            switch (connectedDeviceforPopup)
            {
                case 70:
                    ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForMultipleDevice"), Device.ResourceProvider.GetString("Gen5Meter")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    break;

                case 72:
                    ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForMultipleDevice"), Device.ResourceProvider.GetString("5700Ethernet")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    break;

                case 71:
                    ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForMultipleDevice"), Device.ResourceProvider.GetString("5700IS")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    break;

                case 73:
                    ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForMultipleDevice"), Device.ResourceProvider.GetString("5700Fieldbus")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    break;

                case 74:
                    ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForMultipleDevice"), Device.ResourceProvider.GetString("5700Profibus")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    break;

                case 76:
                    ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForMultipleDevice"), Device.ResourceProvider.GetString("4700Device")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    break;

                case 78:
                    ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForMultipleDevice"), Device.ResourceProvider.GetString("1600Ethernet")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    break;

                case 79:
                    ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForMultipleDevice"), Device.ResourceProvider.GetString("1600CDevice")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    break;
            }
            return false;
        }

        /// <summary>
        /// Validates the selected folder in this order: folder exists, optional warning about a
        /// non-zero CEQNumber, web folder count and boot folder choice for the 1600 Ethernet, boot
        /// .ini and name lengths, then a check that a firmware file's device code matches the
        /// device. It returns true only on a code match. Each failure shows its own message. Any
        /// exception is logged and gives false.
        /// </summary>
        private bool ValidateFilePath(string FolderPath)
        {
            try
            {
                var lstManufacutreAppFiles = new List<string>();
                if (Directory.Exists(FolderPath))//checking whether this directory exists
                {
                    // A non-zero value matters only for the five 5700 types, where Cancel on the
                    // warning stops validation.
                    int CEPNumber = Device.ReadValue<ushort>("CEQNumber"); //read the ceq number
                    if (CEPNumber > 0)
                    {
                        if (Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_5700 ||
                           Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_5700_Ethernet ||
                           Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_5700_Fieldbus ||
                           Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_5700_Profibus ||
                           Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_5700_IS
                           )
                        {
                            if (ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("ETOFirmwareUpdateWarning"), CEPNumber.ToString()), Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Warning) == MessageBoxResults.Cancel)
                            {
                                return false;
                            }
                        }
                    }
                    // The numeric device type drives both switches below. Each case pairs with one
                    // code, for example 72 with "3143".
                    var DeivceType = Convert.ToInt32(Device.Identity.DeviceTypeCode);
                    if (Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_1600_Ethernet)
                    {

                        // Counts folders ending in "web" at any depth. With more than one, web
                        // pages are disabled and, if the user accepts, web content deletion is
                        // turned off as well.
                        if (Directory.GetDirectories(FolderPath, "*web", SearchOption.AllDirectories).Count() > 1)
                        {
                            isWebPagesAllowed = false;
                            if (ProlinkMessageBox.Show(Device.ResourceProvider.GetString("MultipleWebFolders"), Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResults.Cancel)
                            {
                                return false;
                            }
                            IsWebFolderContentDelete = false;//when multiple web folders are available the transmitter will format SD card that might create
                            //problems later. So make this flag to false to restrict transmitter from formatting SD card
                        }
                        // With more than one top-level folder, validation continues in the first
                        // one whose lower-cased full path contains "boot". A "boot" in a parent
                        // folder name therefore matches the first subfolder. If none match, the
                        // path becomes null, the GetFiles below throws, and the catch returns
                        // false.
                        var dirs = Directory.GetDirectories(FolderPath, "*", SearchOption.TopDirectoryOnly);
                        if (dirs.Count() > 1)
                        {
                            FolderPath = dirs.Where(i => i.ToLower().Contains("boot")).FirstOrDefault();
                        }
                    }
                    // Only top-level .ini files are read. ValidateBootAndFileLenght requires the
                    // first one to be a boot.ini.
                    var filePath = Directory.GetFiles(FolderPath, "*.ini", SearchOption.TopDirectoryOnly);
                    if (ValidateBootAndFileLenght(filePath))
                    {
                        string[] files = null;
                        string SpecifiedFileDevice = string.Empty;
                        if (filePath.Length > 0 && filePath[0].Contains("ini"))
                        {
                            if (File.Exists(filePath[0]))//check for if file exists.
                            {
                                var AutoOperate = ApplicationSettings.ReadValue("Manufacture", "AutoOperate", filePath[0]);
                                // An AutoOperate value in [Manufacture] other than empty or "0"
                                // selects the multi-device list. Otherwise the single AppFile
                                // entry under [Application] is used.
                                if (!string.IsNullOrEmpty(AutoOperate) && AutoOperate != "0")
                                {
                                    // Each value under [Device_Firmware] is lower-cased and split
                                    // on spaces and semicolons, and only the first piece is kept.
                                    // "TBAPPLM.ini;TCAPPLM.ini" gives "tbapplm.ini". A value with
                                    // a leading space splits to an empty first piece, so that key
                                    // is skipped.
                                    var firmwareKeys = ApplicationSettings.ReadValue("Device_Firmware", filePath[0]);
                                    char[] spliters = { ' ', ';' }; // " A3_TAPPLM.ini;TBAPPLM.ini ; TCAPPLM.ini; TDAPPLM.ini" to get individual file split
                                    foreach (var keys in firmwareKeys)
                                    {
                                        var FileKeyName = ApplicationSettings.ReadValue("Device_Firmware", keys, filePath[0]).ToLower();
                                        if (FileKeyName != null)
                                        {
                                            var SplitFileName = FileKeyName.Split(spliters);
                                            if (!string.IsNullOrEmpty(SplitFileName[0]))
                                            {
                                                lstManufacutreAppFiles.Add(SplitFileName[0]);
                                            }
                                        }
                                    }

                                    foreach (var FileName in lstManufacutreAppFiles)
                                    {
                                        if (!string.IsNullOrEmpty(FileName))
                                        {
                                            // Listed files are searched for recursively, and the
                                            // first hit is read. Zero-based characters 8 to 11 of
                                            // its first line are taken as the device code.
                                            files = Directory.GetFiles(FolderPath, FileName, SearchOption.AllDirectories);
                                            if (files != null)
                                            {
                                                using (File.OpenText(files[0]))
                                                {
                                                    SpecifiedFileDevice = File.ReadLines(files[0]).First().Substring(8, 4);
                                                    // The first listed file whose code matches the
                                                    // device type returns true. Non-matching files fall
                                                    // through to the next entry. If none match, the
                                                    // multi-device popup runs and the result is false.
                                                    switch (DeivceType)
                                                    {
                                                        case 70:
                                                            if (SpecifiedFileDevice == "3141")
                                                            {
                                                                return true;
                                                            }
                                                            break;
                                                        case 71:
                                                            if (SpecifiedFileDevice == "3142")
                                                            {
                                                                return true;
                                                            }
                                                            break;
                                                        case 72:
                                                            if (SpecifiedFileDevice == "3143")
                                                            {
                                                                return true;
                                                            }
                                                            break;
                                                        case 73:
                                                            if (SpecifiedFileDevice == "3144")
                                                            {
                                                                return true;
                                                            }
                                                            break;
                                                        case 74:
                                                            if (SpecifiedFileDevice == "3231")
                                                            {
                                                                return true;
                                                            }
                                                            break;
                                                        case 76:
                                                            if (SpecifiedFileDevice == "3232")
                                                            {
                                                                return true;
                                                            }
                                                            break;
                                                        case 78:
                                                            if (SpecifiedFileDevice == "3233")
                                                            {
                                                                return true;
                                                            }
                                                            break;
                                                        case 79:
                                                            if (SpecifiedFileDevice == "3234")
                                                            {
                                                                return true;
                                                            }
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    return MultipleDevicePopUp(DeivceType);
                                }
                                else
                                {
                                    // Single-file path: the lower-cased AppFile name is searched
                                    // for recursively, and its first line supplies the code, as in
                                    // the multi-device path.
                                    var FirmwareFilename = ApplicationSettings.ReadValue("Application", "AppFile", filePath[0]).ToLower();
                                    if (!string.IsNullOrEmpty(FirmwareFilename))
                                    {
                                        files = Directory.GetFiles(FolderPath, FirmwareFilename, SearchOption.AllDirectories);
                                        if (files != null)
                                        {
                                            using (File.OpenText(files[0]))
                                            {
                                                SpecifiedFileDevice = File.ReadLines(files[0]).First().Substring(8, 4);
                                                var FirmwareDevice = FirmwareDeviceType(SpecifiedFileDevice);
                                                // An unknown code or an empty code skips the switch
                                                // and reaches the final multi-device popup. A known
                                                // but wrong code shows a note naming both devices
                                                // and returns false.
                                                if (!string.IsNullOrEmpty(SpecifiedFileDevice) && !string.IsNullOrEmpty(FirmwareDevice))
                                                {
                                                    switch (DeivceType)
                                                    {
                                                        case 70:
                                                            if (SpecifiedFileDevice == "3141")
                                                            {
                                                                return true;
                                                            }
                                                            else
                                                            {
                                                                ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForSingleDevice"), FirmwareDevice, Device.ResourceProvider.GetString("Gen5Meter")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                                                                return false;
                                                            }
                                                        case 71:
                                                            if (SpecifiedFileDevice == "3142")
                                                            {
                                                                return true;
                                                            }
                                                            else
                                                            {
                                                                ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForSingleDevice"), FirmwareDevice, Device.ResourceProvider.GetString("5700IS")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                                                                return false;
                                                            }
                                                        case 72:
                                                            if (SpecifiedFileDevice == "3143")
                                                            {
                                                                return true;
                                                            }
                                                            else
                                                            {
                                                                ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForSingleDevice"), FirmwareDevice, Device.ResourceProvider.GetString("5700Ethernet")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                                                                return false;
                                                            }
                                                        case 73:
                                                            if (SpecifiedFileDevice == "3144")
                                                            {
                                                                return true;
                                                            }
                                                            else
                                                            {
                                                                ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForSingleDevice"), FirmwareDevice, Device.ResourceProvider.GetString("5700Fieldbus")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                                                                return false;
                                                            }
                                                        case 74:
                                                            if (SpecifiedFileDevice == "3231")
                                                            {
                                                                return true;
                                                            }
                                                            else
                                                            {
                                                                ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForSingleDevice"), FirmwareDevice, Device.ResourceProvider.GetString("5700Profibus")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                                                                return false;
                                                            }
                                                        case 76:
                                                            if (SpecifiedFileDevice == "3232")
                                                            {
                                                                return true;
                                                            }
                                                            else
                                                            {
                                                                ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForSingleDevice"), FirmwareDevice, Device.ResourceProvider.GetString("4700Device")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                                                                return false;
                                                            }
                                                        case 78:
                                                            if (SpecifiedFileDevice == "3233")
                                                            {
                                                                return true;
                                                            }
                                                            else
                                                            {
                                                                ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForSingleDevice"), FirmwareDevice, Device.ResourceProvider.GetString("1600Ethernet")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                                                                return false;
                                                            }
                                                        case 79:
                                                            if (SpecifiedFileDevice == "3234")
                                                            {
                                                                return true;
                                                            }
                                                            else
                                                            {
                                                                ProlinkMessageBox.Show(string.Format(Device.ResourceProvider.GetString("PopupNoteForSingleDevice"), FirmwareDevice, Device.ResourceProvider.GetString("1600CDevice")), Device.ResourceProvider.GetString("FirmwareTypeMismatchPopupTitle"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                                                                return false;
                                                            }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Reached when no listed firmware matched, or when the single-file path
                        // did not return. Always false, with a mismatch note for known device
                        // types.
                        return MultipleDevicePopUp(DeivceType);
                    }
                    else
                    {
                        // The boot and name length check failed and has already shown its message.
                        return false;
                    }
                }
                else
                {
                    // A blank path also disables Apply. A non-blank path that does not exist
                    // leaves Apply as it is. Both show the firmware path message.
                    if (string.IsNullOrWhiteSpace(FolderPath) && _DeviceWidget.GetControl("UpdateTransfer").Enabled)
                    {
                        _DeviceWidget.GetControl("UpdateTransfer").Enabled = false;
                    }
                    ProlinkMessageBox.Show(string.Format(_DeviceWidget.ResourceProvider.GetString("DesiredFirmwarePath"), Device.DeviceShortName), "ProLinkIII", MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Over-long Windows paths are detected only by this text in the exception message.
                // Every exception is logged, and the method falls through to false.
                if (ex.Message.Contains("260 characters"))
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("WindowsPathExceedingFilePath"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                }
                log.Error("File name or path calidation failed for Transmitter software update", ex);
            }
            return false;
        }

        /// <summary>
        /// The first top-level .ini must have "boot.ini" in its lower-cased name, so "myboot.ini"
        /// also passes. File names in that folder are then checked. Over 24 characters fails except
        /// on the 1600 C and 4700; those two fail only over 63. A 30-character name fails on a 5700
        /// and passes on a 4700.
        /// </summary>
        private bool ValidateBootAndFileLenght(string[] filePath)
        {
            if (filePath.Length == 0 || !filePath[0].ToLower().Contains("boot.ini"))
            {
                ProlinkMessageBox.Show(string.Format(_DeviceWidget.ResourceProvider.GetString("DesiredFirmwarePath"), Device.DeviceShortName), "ProLinkIII", MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                return false;
            }
            else if (filePath.Length > 0 && File.Exists(filePath[0]))
            {
                var files = Directory.GetFiles(System.IO.Path.GetDirectoryName(filePath[0]));
                if (files.Where(file => System.IO.Path.GetFileName(file).Length > 24).Any() && Device.Identity.DeviceTypeCode != Enums.DeviceType.Transmitter_1600_CDevice && Device.Identity.DeviceTypeCode != Enums.DeviceType.Transmitter_4700_Device)
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("FileNameExceed"), Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                    return false;
                }
                else if (files.Where(file => System.IO.Path.GetFileName(file).Length > 63).Any())
                {
                    if (Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_1600_CDevice || Device.Identity.DeviceTypeCode == Enums.DeviceType.Transmitter_4700_Device)
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("FileNameExceed4700"), Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                        return false;
                    }
                }
            }
            // Also reached when the first .ini no longer exists on disk, which skips the name
            // length checks.
            return true;
        }
    }
}
