/*
 * Saves a device's configuration to a computer file, saves it on the device, or restores it,
 * depending on which button operation runs. The two save-to-computer operations check the file
 * name against per-device length limits and let the user choose a path in a Windows Forms save
 * dialog. They then hand the copy to a new SaveOrRestoreWindow and follow its transfer object
 * through PropertyChanged, showing a progress bar and transfer text during the copy and a
 * completion status at the end. The save button is disabled while a save is under way and
 * re-enabled by the handler once IsFileTransferOperationinProgress turns false. The file kind is
 * held both in the numeric ConfigFileType item (1, 3 or 5) and in three boolean items
 * (BackupFiles, ReplicateFiles, ConcMeasMatrix). The two mediators tidy the progress bar on wizard
 * steps and keep ConfigFileType within 1, 3 and 5.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System.Windows.Forms;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Save config in Instrument to config file in PC over HART
    /// </summary>
    class SaveConfigPCHARTButtonOperation: WriteHotItemsOperation, IOperation, IDisposable
    {
        /// <summary>
        /// Holds the window for the most recent accepted save; it is set just before the handler is
        /// attached because the handler reads transfer state through this field.
        /// </summary>
        SaveOrRestoreWindow _ConfigWindow;

        public SaveConfigPCHARTButtonOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Checks the ConfigFileFileName item against the selected ConfigFileType before anything
        /// is written, then runs the base operation and starts the dialog thread. It returns true
        /// as soon as that thread starts, so the save itself finishes later on that thread and in
        /// the progress handler.
        /// </summary>
        public override bool Execute()
        {
            string message = string.Empty;
            DataItem fileType = _DeviceWidget.GetItem("ConfigFileType");
            DataItem configFileFileName = _DeviceWidget.GetItem("ConfigFileFileName");
            // A missing item skips every name check; a present item whose value is null, empty or
            // whitespace stops the operation with a message.
            if (configFileFileName != null && string.IsNullOrWhiteSpace(System.Convert.ToString(configFileFileName.Value)))
            {                
                ProLink.MessageBox.ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("FileNameEmpty"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK);
                return false;
            }

            // code check for 4700
            if (configFileFileName != null)
            {
                // Per-type limits: type 1 rejects names over 19 characters and type 3 names over
                // 20 on any device, while type 5 rejects names over 18 only on device type codes
                // 0x4F, 0x4C and 0x52. For example, a 20-character type 1 name gets the
                // FileLengthExceedsDescription_4700C text.
                if ((Convert.ToString(configFileFileName.Value).Length > 19 && (System.Convert.ToInt16(fileType.Value) == 1)) || //1-Backup Files
                    (Convert.ToString(configFileFileName.Value).Length > 20 && (System.Convert.ToInt16(fileType.Value) == 3)) ||  //3-Transfer files
                    (System.Convert.ToString(configFileFileName.Value).Length > 18 && (System.Convert.ToInt16(fileType.Value) == 5) && (Device.Identity.DeviceTypeCode == 0x4F || Device.Identity.DeviceTypeCode == 0x4C || Device.Identity.DeviceTypeCode == 0x52)))     //5-Matrix files
                {
                    message = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription_4700C");
                }
            }
            // Runs after the per-type check and overwrites its message, so any name over 23
            // characters gets the _1600 text on code 0x4E and the general text elsewhere; a
            // 25-character type 1 name therefore shows the general text, not the 4700C one.
            if (configFileFileName != null && Convert.ToString(configFileFileName.Value).Length > 23)
            {

                if (_DeviceWidget.Context.Device.Identity.DeviceTypeCode == 0x4E)//1600
                {
                    message = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                }
                else
                    message = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription");
            }

            // A non-empty message means one check failed; the error heading and the chosen
            // description are joined by a newline in one box.
            if (!string.IsNullOrEmpty(message))
            {
                ProLink.MessageBox.ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("FileLengthExceedsError") + "\n" + message, DeviceIdentity.stringProvider.GetString("ProLinkIII"),
                                       ProLink.MessageBox.MessageBoxButtons.OK, System.Windows.MessageBoxImage.Exclamation);
                return false;
            }
            // The base operation runs only after every name check has passed, and a false result
            // from it ends the operation before the dialog thread starts.
            if (base.Execute() == false)
            {
                return false;
            }
            // The save dialog needs a single-threaded apartment, so Updatestatus runs on its own
            // STA thread.
            Thread StatusUpdate = new Thread(Updatestatus);
            // The apartment state must be set before Start, because a thread's apartment cannot be
            // changed once it is running.
            StatusUpdate.SetApartmentState(ApartmentState.STA);
            StatusUpdate.Start();
            // True here does not mean the file was saved; later failures are reported through
            // message boxes and status controls, not this return value.
            return true;
        }

        #region PropertyChanges Events
        /// <summary>
        /// Runs on the STA thread that Execute starts. It polls ConfigFileStatus and
        /// ConfigFileProgress when neither register bit is set, then asks for a destination path,
        /// checks the name and extension, and starts the computer-side copy through a new
        /// SaveOrRestoreWindow.
        /// </summary>
        public void Updatestatus()
        {
            // The button is disabled before any device reads or dialogs. It is enabled again when
            // the dialog is cancelled, the file is rejected, or the transfer completes.
            IProLinkControl widgetSaveConfigButton = _DeviceWidget.GetControl("SaveConfigPCHARTButton");
            // A missing control is tolerated; each later re-enable repeats this null check.
            if (widgetSaveConfigButton != null)
            {
                widgetSaveConfigButton.Enabled = false;
            }
            Boolean LReplacingCopySupportFlag;
            Boolean LReplacingInvalidSupportFlag;
            // Both bits are read before the dialog opens, and the status poll below runs only when
            // both are false.
            LReplacingCopySupportFlag = Device.ReadValue<Boolean>("Register5590Bit6");
            LReplacingInvalidSupportFlag = Device.ReadValue<Boolean>("Register5591Bit1");
            if (!LReplacingCopySupportFlag && !LReplacingInvalidSupportFlag)
            {
                int LSaveStatus = 0;
                int LSaveProgress = 0;
                // Loops with no pause until ConfigFileStatus leaves 2 or ConfigFileProgress
                // reaches 100. For example, status 2 with progress 40 keeps polling, while status
                // 2 with progress 100, or any other status, ends the loop. The dialog does not
                // open and the button stays disabled while this loop runs.
                do
                {
                    LSaveStatus = Device.ReadValue<int>("ConfigFileStatus");
                    LSaveProgress = Device.ReadValue<int>("ConfigFileProgress");
                }
                while (LSaveStatus == 2 && LSaveProgress != 100);
            }  
            
            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog1.DefaultExt = "*.*";
            // The proposed name comes from the same item Execute checked, but the user may change
            // it, so the chosen name is checked again after the dialog closes.
            saveFileDialog1.FileName = Convert.ToString(_DeviceWidget.GetItemValue("ConfigFileFileName").Value);
            DataItem fileType = _DeviceWidget.GetItem("ConfigFileType");
            // Falls back to type 1, the backup filter, when the ConfigFileType item is missing. A
            // null value or a value other than 1, 3 or 5 matches no case and leaves Filter unset.
            string selectedFileType = "1";
            if(fileType!=null)
            {
                selectedFileType = Convert.ToString(fileType.Value);
            }
            switch (selectedFileType)   
            {
                case "1"://Backup files
                    saveFileDialog1.Filter =  "Backup files (*.spare)|*.spare|All files (*.*)|*.*" ;
                    break;
                case "3":
                    saveFileDialog1.Filter =  "Transfer files (*.xfer)|*.xfer|All files (*.*)|*.*" ;
                    break;
                case "5":
                    saveFileDialog1.Filter = "CM Matrix files (*.matrix)|*.matrix|All files (*.*)|*.*";
                    break;
            }

            saveFileDialog1.RestoreDirectory = true;
            saveFileDialog1.Title = _DeviceWidget.Context.ResourceProvider.GetString("SaveConfigurationWizard");

            // The helper's result is cast back with as and used without a null check, so the
            // helper must return a SaveFileDialog.
            saveFileDialog1 = ProLinkSettings.CreateOrSaveDialogPath(saveFileDialog1, _DeviceWidget.Name) as System.Windows.Forms.SaveFileDialog;
            // This is assigned after CreateOrSaveDialogPath, so the application startup folder
            // replaces any initial directory that call set.
            saveFileDialog1.InitialDirectory = System.Windows.Forms.Application.StartupPath;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                FileInfo info = new FileInfo(saveFileDialog1.FileName);
                // The chosen path is stored under the widget name before validation, so a name
                // rejected below still updates the remembered location.
                ProLinkSettings.DialogPathUpdate(_DeviceWidget.Name, saveFileDialog1.FileName.ToString());
                // FileInfo.Name includes the extension, so the whole file name is measured; a
                // 19-character stem with .spare is 19 + 6 = 25 characters.
                if (info.Name.Length > 23)//4700C -23 max length
                {
                    string message = string.Empty;
                    // Starts true for every device except codes 0x4C, 0x4F and 0x52, so on other
                    // devices any name over 23 characters is rejected. On those three codes it
                    // becomes true only when the extension-specific limit below is exceeded.
                    bool isDeviceFound = !((Device.Identity.DeviceTypeCode == 0x4C) || (Device.Identity.DeviceTypeCode == 0x4F) || (Device.Identity.DeviceTypeCode == 0x52));
                    switch (_DeviceWidget.Context.Device.Identity.DeviceTypeCode)
                    {
                        case 0x4e:
                            message = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                            break;
                        case 0x4F:
                        case 0x52:
                        case 0x4C://added 4200
                            // Each limit works out to a 19-character stem: 25 - 6 for .spare, 24 -
                            // 5 for .xfer and 26 - 7 for .matrix. A 20-character stem with .xfer
                            // (25 characters) is rejected, while a long name with any other
                            // extension passes here with no message and is refused by the
                            // extension check below.
                            if ((info.Name.Length > 25 && info.Extension == ".spare") ||
                                (info.Name.Length > 24 && info.Extension == ".xfer") ||
                                (info.Name.Length > 26 && info.Extension == ".matrix"))//file extension and its length
                            {
                                message = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription_4700C");
                                isDeviceFound = true;
                            }
                            break;
                        default:
                            message = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription");
                            break;
                    }
                    // On rejection the button is re-enabled and the thread ends without creating a
                    // transfer window.
                    if (isDeviceFound)//4200
                    {
                        ProLink.MessageBox.ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("FileLengthExceedsError") + "\n" + message, DeviceIdentity.stringProvider.GetString("ProLinkIII"),
                                              ProLink.MessageBox.MessageBoxButtons.OK, System.Windows.MessageBoxImage.Exclamation);
                        if (widgetSaveConfigButton != null)
                        {
                            widgetSaveConfigButton.Enabled = true;
                        }
                        return;
                    }
                }
                // The == comparison is ordinal and case-sensitive, so a name ending in .SPARE is
                // treated as an unknown file type.
                if (info.Extension == ".spare" || info.Extension == ".xfer" || info.Extension == ".matrix")
                {
                    // A new window is created for each accepted save. It is stored in the field
                    // before the handler is attached because the handler reads the transfer state
                    // through that field.
                    _ConfigWindow = new SaveOrRestoreWindow(Device, false, false);
                    _ConfigWindow._fileTransferOperation.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_fileTransferOperation_PropertyChanged);
                    // The button stays disabled after this call, and the PropertyChanged handler
                    // re-enables it when the transfer reports it is no longer in progress.
                    _ConfigWindow.SaveConfigurationToComputer(info, _DeviceWidget);
                }
                else
                {
                    ProLink.MessageBox.ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("SaveConfigurationUnknownFile"), DeviceIdentity.stringProvider.GetString("ProLinkIII"),
                                          ProLink.MessageBox.MessageBoxButtons.OK, System.Windows.MessageBoxImage.Exclamation);
                    if (widgetSaveConfigButton != null)
                    {
                        widgetSaveConfigButton.Enabled = true;
                    }
                }
            }
            else if (widgetSaveConfigButton != null)
            {
                // Cancelling the dialog only restores the button.
                widgetSaveConfigButton.Enabled = true;
            }
        }
          
        /// <summary>
        /// Looks up three controls by name on every event. While progress values arrive it shows
        /// the bar and the transfer text and hides the completion grid. When
        /// IsFileTransferOperationinProgress becomes false it hides the bar and the text, shows the
        /// completed status and re-enables the save button. Other property names are ignored.
        /// </summary>
        private void _fileTransferOperation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            IProLinkControl widgetStatus = _DeviceWidget.GetControl("SaveDeviceToPCConfigurationStatus");
            IProLinkControl widgetTransferStatus = _DeviceWidget.GetControl("SaveToComputerTransferStatus");
            IProLinkControl itemTransferprogressBar = _DeviceWidget.GetControl("SaveDeviceConfigurationToPCProgressBar");
            if (e.PropertyName == "ProgressBarValue")
            {
                if (itemTransferprogressBar != null)
                {
                    ProLinkProgressBar progressBar = itemTransferprogressBar as ProLinkProgressBar;
                    if (progressBar != null)
                    {
                        progressBar.Visible = true;
                        progressBar.UpdateProgressBarValue(_ConfigWindow._fileTransferOperation.ProgressBarValue);
                        // The grid is hidden only inside the progress-bar branch, so if that bar
                        // is missing, an earlier completed status stays visible during the
                        // transfer.
                        ProLinkImageStateGrid status = widgetStatus as ProLinkImageStateGrid;
                        if (status != null)
                        {
                            status.Visible = false;
                        }
                    }
                }
                if (widgetTransferStatus != null)
                {
                    ProLinkStaticTextBlock fileTransferStauts = widgetTransferStatus as ProLinkStaticTextBlock;
                    if (fileTransferStauts != null)
                    {
                        fileTransferStauts.Visible = true;
                        // The text is refreshed only when ProgressBarValue changes; this handler
                        // has no separate ItemTransferStatus case.
                        fileTransferStauts.SetLabelText(_ConfigWindow._fileTransferOperation.ItemTransferStatus);
                    }
                }
            }

            if (e.PropertyName == "IsFileTransferOperationinProgress")
            {
                // A true value, which comes while a transfer runs, only hides the status grid; a
                // false value clears the progress display and releases the button.
                if (_ConfigWindow._fileTransferOperation.IsFileTransferOperationinProgress == false)
                {
                    if (itemTransferprogressBar != null)
                    {
                        ProLinkProgressBar progressBar = itemTransferprogressBar as ProLinkProgressBar;
                        if (progressBar != null)
                        {
                            progressBar.Visible = false;
                        }
                    }

                    if (widgetTransferStatus != null)
                    {
                        ProLinkStaticTextBlock fileTransferStauts = widgetTransferStatus as ProLinkStaticTextBlock;
                        if (fileTransferStauts != null)
                        {
                            fileTransferStauts.Visible = false;
                        }
                    }
                    if (widgetStatus != null)
                    {
                        ProLinkImageStateGrid status = widgetStatus as ProLinkImageStateGrid;
                        if (status != null)
                        {
                            status.Visible = true;
                            status.SetStatus("SaveToComputerCompletedStatusInfo");
                        }
                    }
                    // This re-enables the SaveConfigPCHARTButton disabled in Updatestatus.
                    var saveToPCConfigurationBtn = _DeviceWidget.GetControl("SaveConfigPCHARTButton");
                    if (saveToPCConfigurationBtn != null)
                    {
                        saveToPCConfigurationBtn.Enabled = true;
                    }
                }
                else
                {
                    ProLinkImageStateGrid status = widgetStatus as ProLinkImageStateGrid;
                    if (status != null)
                    {
                        status.Visible = false;
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Saves the configuration using the file kind chosen by the three boolean items and shows the
    /// returned status string. It has no file dialog or progress handler, and it always returns
    /// true.
    /// </summary>
    class SaveConfigButtonOperation : OperationBase, IOperation, IDisposable
    {
        public SaveConfigButtonOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            // The previous status is hidden first, so an empty result from SaveConfiguration
            // leaves the grid hidden instead of showing an old status.
            IProLinkControl widgetStatus = _DeviceWidget.GetControl("SaveConfigurationStatus");
            if (widgetStatus != null)
            {
                ProLinkImageStateGrid statusGrid = widgetStatus as ProLinkImageStateGrid;
                if (statusGrid != null)
                {
                    statusGrid.Visible = false;
                }
            }
            SaveOrRestoreWindow _ConfigWindow = new SaveOrRestoreWindow(_DeviceWidget.Context.Device, false,false);

            string configTypeDataItem = "BackupFiles";
            // The first item in the listed order whose value prints as "True" wins, and
            // BackupFiles is used when none does. For example, if ReplicateFiles and
            // ConcMeasMatrix are both true, ReplicateFiles is passed.
            foreach (string item in new string[] { "BackupFiles", "ReplicateFiles", "ConcMeasMatrix" })
            {
                DataItem dataItem = _DeviceWidget.GetItem(item);
                if (dataItem != null && dataItem.Value != null && dataItem.Value.ToString()=="True")
                {
                    configTypeDataItem = item;
                    break;
                }
            }
            // The save runs on the calling thread, and the returned string is passed to SetStatus
            // unchanged when it has visible text.
            string status = _ConfigWindow.SaveConfiguration(configTypeDataItem);
            if (widgetStatus != null)
            {
                var statusLabel = widgetStatus as ProLinkImageStateGrid;
                if (statusLabel != null && !string.IsNullOrWhiteSpace(status))
                {
                    statusLabel.Visible = true;
                    statusLabel.SetStatus(status);
                }
            }

            // The wizard is found by name through the device context, and its buttons are reset
            // with the same arguments the transfer handler uses when a save finishes.
            var saveToPCConfigurationBtn = Device.Context.GetWidget("SaveConfigurationWizard");

            if (saveToPCConfigurationBtn != null)
            {
                var widget = saveToPCConfigurationBtn.Widget as WizardWidget;
                if (widget != null)
                {
                    widget.SetButtonState(true, false, true);
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Saves the configuration to a computer file. It picks the filter from the boolean type items,
    /// checks the chosen name, and has the device write its file first when two features are
    /// enabled. It then runs the computer-side copy on a background thread and reports progress
    /// through its PropertyChanged handler.
    /// </summary>
    class SaveConfigDevicetoPCButtonOperation : OperationBase, IOperation, IDisposable
    {
        /// <summary>
        /// Set for each accepted save before the handler is attached; the handler reads transfer
        /// progress and state through it.
        /// </summary>
        SaveOrRestoreWindow _ConfigWindow;
        public SaveConfigDevicetoPCButtonOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            IProLinkControl widgetStatus = _DeviceWidget.GetControl("SaveDeviceToPCConfigurationStatus");
            if (widgetStatus != null)
            {
                ProLinkImageStateGrid status = widgetStatus as ProLinkImageStateGrid;
                if (status != null)
                {
                    status.Visible = false;
                }
            }

            var saveToPCConfigurationBtn = Device.Context.GetWidget("SaveConfigurationWizard");

            SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog1.DefaultExt = "*.*";
            // This loop has no break, unlike the loops in the other operations, so when several
            // items are true the last one in the list sets the filter. When none is true, Filter
            // stays unset.
            foreach (string item in new string[] { "BackupFiles", "ReplicateFiles", "ConcMeasMatrix" })
            {
                DataItem dataItem = _DeviceWidget.GetItem(item);
                if (dataItem != null && dataItem.Value != null && dataItem.Value.ToString() == "True")
                {
                    switch (item)
                    {
                        case "BackupFiles":
                             saveFileDialog1.Filter =  "Backup files (*.spare)|*.spare|All files (*.*)|*.*" ;
                           break;
                        case "ReplicateFiles":
                             saveFileDialog1.Filter =  "Transfer files (*.xfer)|*.xfer|All files (*.*)|*.*" ;
                            break;
                        case "ConcMeasMatrix":
                             saveFileDialog1.Filter =  "CM Matrix files (*.matrix)|*.matrix|All files (*.*)|*.*" ;
                            break;
                        default:
                            break;
                    }
                }
            }
            saveFileDialog1.RestoreDirectory = true;
            saveFileDialog1.Title = _DeviceWidget.Context.ResourceProvider.GetString("SaveConfigurationWizard");

            // The dialog returned by the helper is used directly, and unlike Updatestatus no
            // initial directory is forced afterwards.
            saveFileDialog1 = ProLinkSettings.CreateOrSaveDialogPath(saveFileDialog1, _DeviceWidget.Name) as System.Windows.Forms.SaveFileDialog;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                ProLinkSettings.DialogPathUpdate(_DeviceWidget.Name, saveFileDialog1.FileName.ToString());
                // The button is disabled only after the user confirms a path, so cancelling the
                // dialog leaves it enabled.
                var _SaveButton = _DeviceWidget.GetControl("SaveConfigDevicetoPCButtonOperation");
                if (_SaveButton != null)
                {
                    _SaveButton.Enabled = false;
                }
                FileInfo info = new FileInfo(saveFileDialog1.FileName);
                // Same rule as in Updatestatus: true for every device except codes 0x4C, 0x4F and
                // 0x52. It is computed before the length check but read only inside it.
                bool isDeviceFound = !((Device.Identity.DeviceTypeCode == 0x4C) || (Device.Identity.DeviceTypeCode == 0x4F) || (Device.Identity.DeviceTypeCode == 0x52));
                // Same limits as Updatestatus: any name over 23 characters is refused, except on
                // codes 0x4C, 0x4F and 0x52, which allow a stem of up to 19 characters before
                // .spare, .xfer or .matrix.
                if (info.Name.Length > 23) //4700C -23 max length
                {
                    string message = string.Empty;
                    switch (_DeviceWidget.Context.Device.Identity.DeviceTypeCode)
                    {
                        case 0x4e:
                            message = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                            break;
                        case 0x4F:
                        case 0x52:
                        case 0x4C:
                            if ((info.Name.Length > 25 && info.Extension == ".spare") ||
                                (info.Name.Length > 24 && info.Extension == ".xfer") ||
                                (info.Name.Length > 26 && info.Extension == ".matrix"))//file extension and its length
                            {
                                message = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription_4700C");
                                isDeviceFound = true;
                            }
                            break;
                        default:
                            message = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription");
                            break;
                    }
                    if (isDeviceFound)
                    {
                        ProLink.MessageBox.ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("FileLengthExceedsError") + "\n" + message, DeviceIdentity.stringProvider.GetString("ProLinkIII"),
                                              ProLink.MessageBox.MessageBoxButtons.OK, System.Windows.MessageBoxImage.Exclamation);
                        if (_SaveButton != null)
                        {
                            _SaveButton.Enabled = true;
                        }
                        // Only an over-long name makes Execute return false; an unknown extension
                        // below still ends with true.
                        return false;
                    }
                }

                if (info.Extension == ".spare" || info.Extension == ".xfer" || info.Extension == ".matrix")
                {
                    // The third argument is true here and false in
                    // SaveConfigPCHARTButtonOperation. The window is stored before the handler is
                    // attached because the handler reads it.
                    _ConfigWindow = new SaveOrRestoreWindow(_DeviceWidget.Device, false,true);
                    _ConfigWindow._fileTransferOperation.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_fileTransferOperation_PropertyChanged);

                    // The device is asked to write its file before the computer-side copy only
                    // when both features are enabled; otherwise the copy starts at once.
                    if (_DeviceWidget.Device.IsFeatureEnabled("IsHart") && _DeviceWidget.Device.IsFeatureEnabled("IsSDCardValid"))
                    {
                        StatusCode status = StatusCode.Bad;
                        // The result of writing the file name is replaced by the result of
                        // WriteConfigurationFile, so only the second result decides whether
                        // SaveConfigFile is written.
                        status = Device.Write("ConfigFileFileName", info.Name);
                        status = _ConfigWindow.WriteConfigurationFile(info.Extension);
                        if (status == StatusCode.Good)
                        {
                            // A good status from writing 1 to SaveConfigFile leads into the poll
                            // below.
                            status = Device.Write("SaveConfigFile", 1);
                            if (StatusCode.IsGood(status))
                            {
                                if (StatusCode.IsGood(status))
                                {
                                    //Check file save status
                                    int saveStatus = 0;
                                    int saveProgress = 0;
                                    // Reads progress and then status with no pause, and stops when
                                    // status is not 2 or progress is 100. The loop runs on the
                                    // thread that called Execute, so Execute does not return until
                                    // it ends.
                                    do
                                    {
                                        saveProgress = Device.ReadValue<int>("ConfigFileProgress");
                                        saveStatus = Device.ReadValue<int>("ConfigFileStatus");
                                    }
                                    while (saveStatus == 2 && saveProgress != 100);
                                }
                            }
                        }                                          
                    }  
                    // The copy runs on a background thread at highest priority. A background
                    // thread does not keep the process alive if the application exits.
                    Thread thread = new Thread(new ParameterizedThreadStart(readThread =>
                    {
                       
                        var SaveComputerResult = _ConfigWindow.SaveConfigurationToComputer(info,_DeviceWidget);
                        // On a false result the failure status is shown, and the button is
                        // re-enabled inside the same status-grid branch. A true result leaves both
                        // to the PropertyChanged handler.
                        if (!SaveComputerResult)
                        {
                            if (widgetStatus != null)
                            {
                                ProLinkImageStateGrid status = widgetStatus as ProLinkImageStateGrid;
                                if (status != null)
                                {
                                    status.Visible = true;
                                    status.SetStatus("FailedtoSaveToComputerCompletedStatusInfo");
                                    if (_SaveButton != null)
                                    {
                                        _SaveButton.Enabled = true;
                                    }
                                }
                            }
                        }
                        return;
                    }));
                    thread.Priority = ThreadPriority.Highest;
                    thread.IsBackground = true;
                    thread.Start();
                    
                }
                else
                {
                    // Shows the unknown-type message, after which Execute returns true.
                    ProLink.MessageBox.ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("SaveConfigurationUnknownFile"), DeviceIdentity.stringProvider.GetString("ProLinkIII"),
                                          ProLink.MessageBox.MessageBoxButtons.OK, System.Windows.MessageBoxImage.Exclamation);
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the same display rules as the handler in SaveConfigPCHARTButtonOperation. It adds
        /// an ItemTransferStatus case that refreshes the text without changing visibility, and on
        /// completion it also resets the save wizard's buttons.
        /// </summary>
        void _fileTransferOperation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            IProLinkControl widgetStatus = _DeviceWidget.GetControl("SaveDeviceToPCConfigurationStatus");
            IProLinkControl widgetTransferStatus = _DeviceWidget.GetControl("SaveToComputerTransferStatus");
            IProLinkControl itemTransferprogressBar = _DeviceWidget.GetControl("SaveDeviceConfigurationToPCProgressBar");
            if (e.PropertyName == "ProgressBarValue")
            {
                if (itemTransferprogressBar != null)
                {
                    ProLinkProgressBar progressBar = itemTransferprogressBar as ProLinkProgressBar;
                    if (progressBar != null)
                    {
                        progressBar.Visible = true;
                        progressBar.UpdateProgressBarValue(_ConfigWindow._fileTransferOperation.ProgressBarValue);
                        ProLinkImageStateGrid status = widgetStatus as ProLinkImageStateGrid;
                        if (status != null)
                        {
                            status.Visible = false;
                        }
                    }
                }
                if (widgetTransferStatus != null)
                {
                    ProLinkStaticTextBlock fileTransferStauts = widgetTransferStatus as ProLinkStaticTextBlock;
                    if (fileTransferStauts != null)
                    {
                        fileTransferStauts.Visible = true;
                        fileTransferStauts.SetLabelText(_ConfigWindow._fileTransferOperation.ItemTransferStatus);
                    }
                }
            }

            // Changes only the label text; visibility is left to the ProgressBarValue and
            // completion branches.
            if (e.PropertyName == "ItemTransferStatus")
            {
                if (widgetTransferStatus != null)
                {
                    ProLinkStaticTextBlock fileTransferStauts = widgetTransferStatus as ProLinkStaticTextBlock;
                    if (fileTransferStauts != null)
                    {
                        fileTransferStauts.SetLabelText(_ConfigWindow._fileTransferOperation.ItemTransferStatus);
                    }
                }
            }
            if (e.PropertyName == "IsFileTransferOperationinProgress")
            {
                if (_ConfigWindow._fileTransferOperation.IsFileTransferOperationinProgress == false)
                {

                    // Re-enables the same control that Execute disabled after the dialog, before
                    // updating the other controls.
                    var _SaveButton = _DeviceWidget.GetControl("SaveConfigDevicetoPCButtonOperation");
                    if (_SaveButton != null)
                    {
                        _SaveButton.Enabled = true;
                    }
                    if (itemTransferprogressBar != null)
                    {
                        ProLinkProgressBar progressBar = itemTransferprogressBar as ProLinkProgressBar;
                        if (progressBar != null)
                        {
                            progressBar.Visible = false;
                        }
                    }

                    if (widgetTransferStatus != null)
                    {
                        ProLinkStaticTextBlock fileTransferStauts = widgetTransferStatus as ProLinkStaticTextBlock;
                        if (fileTransferStauts != null)
                        {
                            fileTransferStauts.Visible = false;
                        }
                    }
                    if (widgetStatus != null)
                    {
                        ProLinkImageStateGrid status = widgetStatus as ProLinkImageStateGrid;
                        if (status != null)
                        {
                            status.Visible = true;
                            status.SetStatus("SaveToComputerCompletedStatusInfo");
                        }
                    }
                    // Same wizard reset that SaveConfigButtonOperation applies after its
                    // synchronous save.
                    var saveToPCConfigurationBtn = Device.Context.GetWidget("SaveConfigurationWizard");
                    if (saveToPCConfigurationBtn != null)
                    {
                        var widget = saveToPCConfigurationBtn.Widget as WizardWidget;
                        if (widget != null)
                        {
                            widget.SetButtonState(true, false, true);
                        }
                    }
                }
                else
                {
                    ProLinkImageStateGrid status = widgetStatus as ProLinkImageStateGrid;
                    if (status != null)
                    {
                        status.Visible = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Wizard mediator that hides the shared save progress bar when the wizard moves on and no
    /// transfer is part-way through.
    /// </summary>
    public class SaveConfigurationStatusWidgetMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public SaveConfigurationStatusWidgetMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        /// <summary>
        /// Runs the base step first, then hides the bar when its value is 0 or 100, so it stays
        /// visible only part-way through a transfer; for example, a value of 45 leaves it shown.
        /// </summary>
        public override void OnNext()
        {
            base.OnNext();
            var itemTransferprogressBar = _DeviceWidget.GetControl("SaveDeviceConfigurationToPCProgressBar");
            if (itemTransferprogressBar != null)
            {
                ProLinkProgressBar progressBar = itemTransferprogressBar as ProLinkProgressBar;
                if (progressBar != null)
                {
                    if (progressBar.Value == 0 || progressBar.Value == 100)
                    {
                        progressBar.Visible = false;
                    }
                }

            }
        }
    }

    /// <summary>
    /// Resets the configuration file type to backup when the device reports an unsupported type
    /// </summary>
    public class SaveConfigurationHARTMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {

        public SaveConfigurationHARTMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        /// <summary>
        /// After each read, a ConfigFileType DeviceValue outside 1, 3 and 5 is written back as 1;
        /// for example, a reported 2 becomes 1. A missing item or a null DeviceValue changes
        /// nothing. These three values are the ones Execute and Updatestatus handle.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            DataItem configFileTypeDataItem = _DeviceWidget.GetItem("ConfigFileType");
            if (configFileTypeDataItem != null 
                && configFileTypeDataItem.DeviceValue != null 
                && Convert.ToInt16(configFileTypeDataItem.DeviceValue)!=1
                && Convert.ToInt16(configFileTypeDataItem.DeviceValue) != 3
                && Convert.ToInt16(configFileTypeDataItem.DeviceValue) !=5)
            {
                Device.Write(configFileTypeDataItem.Name, 1);
            }

        }
    }

    /// <summary>
    /// Restores a configuration the way SaveConfigButtonOperation saves one. It hides the previous
    /// status, takes the first true type item (BackupFiles when none is true), runs
    /// RestoreConfiguration on the calling thread and shows a non-empty result.
    /// </summary>
    class RestoreConfigButtonOperation : OperationBase, IOperation, IDisposable
    {
        public RestoreConfigButtonOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            // Lookups match the exact control name, so this string must stay identical to the name
            // the status control is registered under.
            IProLinkControl widgetStatus = _DeviceWidget.GetControl("RestorefigurationStatus");
            if (widgetStatus != null)
            {
                ProLinkImageStateGrid statusGrid = widgetStatus as ProLinkImageStateGrid;
                if (statusGrid != null)
                {
                    statusGrid.Visible = false;
                }
            }
            // The second argument is true here, while both save operations pass false.
            SaveOrRestoreWindow _ConfigWindow = new SaveOrRestoreWindow(_DeviceWidget.Context.Device, true, false);

            string configTypeDataItem = "BackupFiles";
            foreach (string item in new string[] { "BackupFiles", "ReplicateFiles", "ConcMeasMatrix" })
            {
                DataItem dataItem = _DeviceWidget.GetItem(item);
                if (dataItem != null && dataItem.Value != null && dataItem.Value.ToString()=="True")
                {
                    configTypeDataItem = item;
                    break;
                }
            }
            string status = _ConfigWindow.RestoreConfiguration(configTypeDataItem);
            if (widgetStatus != null)
            {
                var statusLabel = widgetStatus as ProLinkImageStateGrid;
                if (statusLabel != null && !string.IsNullOrWhiteSpace(status))
                {
                    statusLabel.Visible = true;
                    statusLabel.SetStatus(status);
                }
            }

            // The restore wizard's buttons are reset with the same arguments the save paths use.
            var saveToPCConfigurationBtn = Device.Context.GetWidget("RestoreConfigurationWizard");

            if (saveToPCConfigurationBtn != null)
            {
                var widget = saveToPCConfigurationBtn.Widget as WizardWidget;
                if (widget != null)
                {
                    widget.SetButtonState(true, false, true);
                }
            }
            // Always returns true, whatever status string the restore produced.
            return true;
        }
    }

}
