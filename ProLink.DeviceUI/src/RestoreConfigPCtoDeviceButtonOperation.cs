/*
 * Restores a configuration file from the PC to the device. Execute lets the user pick a file, with
 * the dialog filter chosen by which file-type item is set. It rejects names longer than the device
 * allows or with an unknown extension, then calls loadDataFromPC. On devices with Modbus and a
 * valid SD card and without IS5700RS485Rev1_0, the file is first copied to a:\Config, and the
 * restore runs when _fileTransferOperation_PropertyChanged sees the transfer complete. Other
 * devices restore directly on a separate thread in LoadData. Both paths report the outcome in the
 * RestoreConfigurationStatus grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.MessageBox;
using NLog;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public partial class RestoreConfigPCtoDeviceButtonOperation : OperationBase, IOperation, IDisposable
    {
        #region P R I V A T E   V A R I A B L E S
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly Dictionary<string, string> registerApprovedVariables = new Dictionary<string, string>();
        private bool windowClosed = false;
        /// <summary>
        /// Set by loadDataFromPC or LoadData, and used afterwards by the transfer handler and
        /// Dispose.
        /// </summary>
        private SaveOrRestoreWindow _ConfigWindow;
        /// <summary>
        /// The file chosen in Execute. loadDataFromPC, LoadData and the transfer handler all read
        /// it, so Execute must set it first.
        /// </summary>
        private FileInfo fileInfo;
        /// <summary>
        /// Set only on the direct-restore path; Dispose stops it if present.
        /// </summary>
        private Thread _LoadThread;
        #endregion

        #region P U B L I C   M E T H O D S
        public RestoreConfigPCtoDeviceButtonOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Read ApprovedIDs from NDDA file and prepare a dictionary to map the index-Name and index-Value
        /// </summary>
        private void AddApproved_UpdownDictionary()
        {
            var _SpareConfigUpDownGroup = Device.NDDADeviceConfiguration.GetSection("NativeFileSection");
            if (_SpareConfigUpDownGroup != null)
            {
                var _ConfigAxis = _SpareConfigUpDownGroup.GetElement("SpareConfigurationData") as UpDownGroupDefinition;
                if (_ConfigAxis != null)
                {
                    var _ConfigAxi = _ConfigAxis.GetElement("UICTApproved") as UpDownGroupDefinition;
                    if (_ConfigAxi != null && _ConfigAxi.Children.Count > 200 && _ConfigAxi.Name == "UICTApproved")
                    {
                        foreach (var pair in from pair in _ConfigAxi.Children.OfType<UpDownItemDefinition>()
                                                      where pair != null
                                                      select pair)
                        {
                            registerApprovedVariables.Add(pair.DeviceIDName, pair.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user pick a configuration file and starts restoring it to the device.
        /// </summary>
        public override bool Execute()
        {
            _DeviceWidget.Widget.WidgetClosed += Widget_WidgetClosed;
            // The result grid from an earlier run is hidden before a new file is picked.
            var _statusControl = _DeviceWidget.GetControl("RestoreConfigurationStatus");
            if (_statusControl != null)
            {
                var _defaultimagestateGrid = _statusControl as ProLinkImageStateGrid;
                if (_defaultimagestateGrid != null)
                {
                    _defaultimagestateGrid.Visible = false; ;
                }
            }
            Device.Context.GetWidget("RestoreConfigurationWizard");
            var openFileDialog = new System.Windows.Forms.OpenFileDialog { DefaultExt = "*.*" };
            // Each item whose value text is "True" sets the filter, so if several are set, the
            // last in this order wins. If none is set, no filter is assigned.
            string[] IDs  = {"BackupFiles", "ReplicateFiles", "ConcMeasMatrix", "FactoryFiles"};
            foreach (string file in IDs)
            {
                DataItem item = _DeviceWidget.GetItem(file);
                if (item != null && item.Value != null && item.Value.ToString() == "True")
                {
                    switch (file)
                    {
                        case "BackupFiles":
                            openFileDialog.Filter = "Backup files (*.spare)|*.spare|All files (*.*)|*.*";
                            break;
                        case "ReplicateFiles":
                            openFileDialog.Filter = "Transfer files (*.xfer)|*.xfer|All files (*.*)|*.*";
                            break;
                        case "ConcMeasMatrix":
                            openFileDialog.Filter = "CM Matrix files (*.matrix)|*.matrix|All files (*.*)|*.*";
                            break;
                        case "FactoryFiles":
                            openFileDialog.Filter = "Factory config files (*.cfg)|*.cfg|All files (*.*)|*.*";
                            break;
                    }
                }
            }

            // The dialog's starting path is kept per widget name; DialogPathUpdate below stores
            // the chosen file's path under the same name.
            openFileDialog = ProLinkSettings.CreateOrSaveDialogPath(openFileDialog, _DeviceWidget.Name) as System.Windows.Forms.OpenFileDialog;
            {
                // A cancelled dialog skips everything below and still returns true.
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    fileInfo = new FileInfo(openFileDialog.FileName);
                    ProLinkSettings.DialogPathUpdate(_DeviceWidget.Name, openFileDialog.FileName.ToString());
                    // FileInfo.Name includes the extension, so a 20-character base name with
                    // .spare counts as 26 characters.
                    if (fileInfo.Name.Length > 23)
                    {
                        string Description = string.Empty;
                        // For FCPBS, FCDBS and IFT470xxx the message starts suppressed and is
                        // raised only by their extension limits below. Every other device type
                        // rejects any name over 23 characters.
                        bool canshowMessage = !(Device.Identity.DeviceTypeCode == IDMTDeviceTypes.FCPBS ||
                        Device.Identity.DeviceTypeCode == IDMTDeviceTypes.FCDBS ||
                        Device.Identity.DeviceTypeCode == IDMTDeviceTypes.IFT470xxx);
                        switch (_DeviceWidget.Context.Device.Identity.DeviceTypeCode)
                        {
                            case IDMTDeviceTypes.IFT1600:
                                Description = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                                break;
                            case IDMTDeviceTypes.FCPBS:
                            case IDMTDeviceTypes.FCDBS:
                            case IDMTDeviceTypes.IFT470xxx:
                                // These limits include the extension: over 25 for .spare, over 24
                                // for .xfer and over 26 for .matrix. For example, a 26-character
                                // .spare name is rejected while a 25-character one passes, and a
                                // .cfg name over 23 characters is accepted on these devices.
                                if ((fileInfo.Name.Length > 25 && fileInfo.Extension == ".spare") || (fileInfo.Name.Length > 24 && fileInfo.Extension == ".xfer") || (fileInfo.Name.Length > 26 && fileInfo.Extension == ".matrix"))
                                {
                                    Description = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription_4700C");
                                    canshowMessage = true;
                                }

                                break;
                            default:
                                Description = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription");
                                break;
                        }
                        if (canshowMessage)
                        {
                            ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("FileLengthExceedsError") + "\n" + Description, DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                            return false;
                        }
                    }
                    // Only these four extensions are restored; any other extension is refused even
                    // after passing the length check.
                    if(fileInfo.Extension == ".spare" || fileInfo.Extension == ".xfer" || fileInfo.Extension == ".matrix" || fileInfo.Extension == ".cfg")
                        loadDataFromPC();
                    else
                    {
                        ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("SaveConfigurationUnknownFile"), DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                }
                // True is returned both on cancel and once a restore has been started. The
                // restore's own result is reported through the status grid, not through this
                // value.
                return true;
            }
        }
        /// <summary>
        /// To transfer file to device
        /// </summary>
        public void loadDataFromPC()
        {
            // The copy-then-restore path needs Modbus and a valid SD card and is not used when
            // IS5700RS485Rev1_0 is enabled. Every other device restores directly through LoadData.
            if (Device.IsFeatureEnabled("IS5700RS485Rev1_0") == false && Device.IsFeatureEnabled("IsModbus") && Device.IsFeatureEnabled("IsSDCardValid"))
            {
                _ConfigWindow = new SaveOrRestoreWindow(Device,true,true);
                // The handler is attached before the write starts, so progress and completion
                // events raised during the transfer reach it.
                _ConfigWindow._fileTransferOperation.PropertyChanged += _fileTransferOperation_PropertyChanged;
                
                // J-file and IFT470xxx devices take the file through WriteFileTo4700Device, with a
                // one-element list, on a highest-priority background thread that does not keep the
                // process alive. Other devices call WriteFile on the current thread, passing the
                // file name and its size as a uint.
                if (Device.IsJFileDevice || Device.Identity.DeviceTypeCode == IDMTDeviceTypes.IFT470xxx)
                {
                    List<FileInfo> lsttreeViewItems = new List<FileInfo>();
                    FileInfo f = new FileInfo(fileInfo.FullName);
                    lsttreeViewItems.Add(f);
                    Thread myNewThread = new Thread(new ParameterizedThreadStart(writeThread => _ConfigWindow._fileTransferOperation.WriteFileTo4700Device("a:\\Config", fileInfo.FullName, lsttreeViewItems, false)));
                    myNewThread.IsBackground = true;
                    myNewThread.Priority = ThreadPriority.Highest;
                    myNewThread.Start();
                }
                else
                {
                    _ConfigWindow._fileTransferOperation.WriteFile("a:\\Config", fileInfo.Name, fileInfo.FullName, (uint)fileInfo.Length);
                }
                // The button stays disabled until the completion branch of the transfer handler
                // re-enables it.
                IProLinkControl _buttonControl = _DeviceWidget.GetControl("RestoreConfigPCtoDeviceButtonOperation");
                if (_buttonControl != null)
                    _buttonControl.Enabled = false;
                else
                    log.Error("SaveorRestoreWizardOperation.cs :: loadDataFromPC() - ButtonControl == null");
            }
            else
            {
                _LoadThread = new Thread(LoadData);
                // The apartment state has to be set before Start; it cannot be changed once the
                // thread runs.
                _LoadThread.SetApartmentState(ApartmentState.STA);
                _LoadThread.Start();
            }
        }

        /// <summary>
        /// The loading thread of loadDataFromPC for the devices that take no file copy first: restores the chosen file as
        /// the transfer-completed branch of _fileTransferOperation_PropertyChanged does (a .cfg file through
        /// RestoreFactoryConfiguration, the others through the restore window) and shows the result in the status grid.
        /// </summary>
        private void LoadData()
        {
            _ConfigWindow = new SaveOrRestoreWindow(Device, true, true);
            // The extension test ignores letter case.
            bool status = fileInfo.Extension.ToLower() == ".cfg"
                ? StatusCode.IsGood(Device.Write("RestoreFactoryConfiguration", true))
                : _ConfigWindow.RestoreConfigurationFromComputer(fileInfo);
            var statusGrid = _DeviceWidget.GetControl("RestoreConfigurationStatus") as ProLinkImageStateGrid;
            // Without a grid, or a grid without a definition, the result is not shown.
            if (statusGrid != null && statusGrid.Definition != null)
            {
                statusGrid.Visible = true;
                statusGrid.SetStatus(status ? "RestorefromComputerCompletedStatusInfo" : "FailedtoRestorefromComputerStatusInfo");
            }
        }
       
        private void Widget_WidgetClosed(object source, EventArgs ev)
        {
            windowClosed = true;
        }

        /// <summary>
        /// Gets the size and the read item name for the type of data
        /// </summary>
        /// <param name="DataType">The type of data of index</param>
        /// <param name="readitemname">The read item name for the passed data type.</param>
        private int GetDataTypeValue(string DataType, out string readitemname)
        {
            readitemname = "ModbusUInt16Value";
            int TotalBytes = 2;
            switch (DataType.ToLower())
            {
                case "int16":
                case "uint16":
                    {
                        TotalBytes = 2;
                        readitemname = "ModbusUInt16Value";
                        break;
                    }
                case "int32":
                case "uint32":
                case "int24":
                case "uint24":
                    {
                        TotalBytes = 3;
                        readitemname = "";
                        break;
                    }
                case "float":
                    {
                        TotalBytes = 4;
                        readitemname = "ModbusFloatValue";
                        break;
                    }
                case "bool":
                case "byte":
                    {
                        TotalBytes = 1;
                        readitemname = "ModbusCoilValue";
                        break;
                    }
                default:
                    break;
            }
            return TotalBytes;
        }
        private void _fileTransferOperation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Controls are looked up on every event, and each is checked for null separately, so a
            // widget lacking some still gets the rest updated.
            IProLinkControl progressBar = _DeviceWidget.GetControl("RestoreDeviceConfigurationProgressBar");
            IProLinkControl transferStatus = _DeviceWidget.GetControl("RestoreTypeSelectionStatus");
            IProLinkControl statusControl = _DeviceWidget.GetControl("RestoreConfigurationStatus");
            IProLinkControl _buttonControl = _DeviceWidget.GetControl("RestoreConfigPCtoDeviceButtonOperation");
            // Each progress event makes the bar and the transfer status text visible and copies in
            // the transfer's current values.
            if (e.PropertyName == "ProgressBarValue")
            {
                if (progressBar != null)
                {
                    var progressBarControl = progressBar as ProLinkProgressBar;
                    if (progressBarControl != null)
                    {
                        progressBarControl.Visible = true;
                        progressBarControl.UpdateProgressBarValue(_ConfigWindow._fileTransferOperation.ProgressBarValue);
                    }
                }
                if (transferStatus != null)
                {
                    var _statusControl = transferStatus as ProLinkStaticTextBlock;
                    if (_statusControl != null)
                    {
                        _statusControl.Visible = true;
                        _statusControl.SetLabelText(_ConfigWindow._fileTransferOperation.ItemTransferStatus);
                    }
                }
            }
            // The restore runs only once the completion flag reports true and a file has been
            // chosen. Events where the flag is false are ignored.
            if (e.PropertyName == "IsFileTransferOperationcompleted" && _ConfigWindow._fileTransferOperation.IsFileTransferOperationcompleted && fileInfo != null)
            {
                // Blocks the thread that raised the event for five seconds before the restore
                // begins.
                Thread.Sleep(5000);
                bool status = true;
                if (Device != null)
                {
                    // A .cfg file, in any letter case, is applied by writing true to
                    // RestoreFactoryConfiguration and checking the returned status code. The other
                    // types are restored from the chosen file by the window.
                    if (fileInfo.Extension.ToLower() == ".cfg")
                    {
                        var statusWithError = Device.Write("RestoreFactoryConfiguration", true);
                        if (StatusCode.IsGood(statusWithError))
                            status = true;
                        else
                            status = false;
                    }
                    else
                        status = _ConfigWindow.RestoreConfigurationFromComputer(fileInfo);
                    if (!status)
                    {
                        if (statusControl != null)
                        {
                            var _defaultimagestateGrid = statusControl as ProLinkImageStateGrid;
                            if ((_defaultimagestateGrid != null) && (_defaultimagestateGrid.Definition != null))
                            {
                                _defaultimagestateGrid.Visible = true;
                                _defaultimagestateGrid.SetStatus("FailedtoRestorefromComputerStatusInfo");
                            }
                        }
                    }
                    else
                    {
                        if (statusControl != null)
                        {
                            var _defaultimagestateGrid = statusControl as ProLinkImageStateGrid;
                            if ((_defaultimagestateGrid != null) && (_defaultimagestateGrid.Definition != null))
                            {
                                _defaultimagestateGrid.Visible = true;
                                _defaultimagestateGrid.SetStatus("RestorefromComputerCompletedStatusInfo");
                            }
                        }
                    }
                    // The progress bar and status text are hidden again once the result is shown.
                    if (progressBar != null)
                    {
                        var progressBarControl = progressBar as ProLinkProgressBar;
                        if (progressBarControl != null)
                        {
                            progressBarControl.Visible = false;
                        }
                    }
                    if (transferStatus != null)
                    {
                        var _statusControl = transferStatus as ProLinkStaticTextBlock;
                        if (_statusControl != null)
                        {
                            _statusControl.Visible = false;
                        }
                    }
                    if (Device != null && Device.Context != null)
                    {
                        // The wizard buttons are reset with SetButtonState(true, false, true) when
                        // GetWidget returns a widget whose Widget is a WizardWidget.
                        IDeviceWidget _deviceWidget = Device.Context.GetWidget("RestoreConfigurationWizard");
                        if (_deviceWidget != null)
                        {
                            var _wizardControl = _deviceWidget.Widget as WizardWidget;
                            if (_wizardControl != null)
                            {
                                _wizardControl.SetButtonState(true, false, true);
                            }
                        }
                    }
                    // Re-enables the button disabled in loadDataFromPC, whether the restore
                    // succeeded or failed.
                    if (_buttonControl != null)
                        _buttonControl.Enabled = true;
                }
            }
        }

        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // Stops a direct restore still running on the LoadData thread.
                if (_LoadThread != null)
                {
                    _LoadThread.Abort();
                    _LoadThread = null;
                }
                if (_ConfigWindow != null)
                {
                    // Detaches the handler so later transfer events no longer reach this
                    // operation.
                    _ConfigWindow._fileTransferOperation.PropertyChanged -= _fileTransferOperation_PropertyChanged;
                }
            }
            base.Dispose(isDisposable);
        }
        #endregion
    }
}
