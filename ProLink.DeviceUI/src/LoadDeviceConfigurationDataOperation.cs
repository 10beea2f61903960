/*
 * Lets the user pick a configuration file and writes its values into the connected device, while
 * keeping the meter verification wizard's buttons and a progress bar in step. Execute disables the
 * load button and checks either the file name or the file's device identity. It then hands .spare,
 * .xfer and .cfg files to loadDataFromPC, or calls LoadConfiguration directly. LoadConfiguration
 * keeps the file items that the device also lists as transferable and runs a DeviceDataTransfer,
 * whose events update the progress bar, status label, error list and buttons. Execute must run
 * first, because it sets wizardControl, fileSource, fileInfo, the progress bar and the label used
 * later.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GALRAVIO.Device;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.MessageBox;
using StatusCode = ProLink.Core.StatusCode;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Loads a configuration file from the computer into the device
    /// </summary>
    public partial class LoadDeviceConfigurationDataOperation : OperationBase, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Class logger; ValidateDownloadFile, GetXmlFileCollection and AddItem write their caught
        /// exceptions to it.
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Name/value pairs read from the chosen file's dataValueSection. It is cleared at the
        /// start of each LoadConfiguration and then assigned as the device's baseline collection,
        /// so that clear also empties the collection the device holds.
        /// </summary>
        private readonly ItemValueCollection itemCollection = new ItemValueCollection();
        /// <summary>
        /// Names of items the device definition allows to be transferred, taken from its
        /// uploadDownloadSection after IncludeIf filtering; it holds names only, with no values.
        /// </summary>
        private readonly ItemValueCollection _XmlItemCollection = new ItemValueCollection();
        /// <summary>
        /// Names present in both the file and the device definition; this is the list given to the
        /// transfer engine, so only these items are written.
        /// </summary>
        private readonly ItemValueCollection itemResultCollection = new ItemValueCollection();

        /// <summary>
        /// Path chosen in Execute. LoadData reads it on the background thread, and
        /// DataTransferStarted reads it again to reload the file for the feature key.
        /// </summary>
        private string fileSource = string.Empty;
        /// <summary>
        /// Backing field for ErrorItemList; Execute replaces it with a new list on each run, so
        /// errors from an earlier run are not shown again.
        /// </summary>
        private ObservableCollectionEx<ErrorInfo> _ErrorItemList;
        /// <summary>
        /// Parsed view of the file, set only by ValidateDownloadFile; GetSource passes it to
        /// XmlDeviceDataDownload, and its DeviceIdentity drives the mismatch check.
        /// </summary>
        private FileToDeviceUploadHelpers _fileToDeviceUploadHelpers;
        /// <summary>
        /// Transfer engine created by each LoadConfiguration; Dispose stops it and removes the four
        /// event handlers before dropping the reference.
        /// </summary>
        private DeviceDataTransfer _uploadDownloadEngine;
        IProLinkControl _cntrl;
        /// <summary>
        /// Cached by HideShowListBoxControl when the ErrorListBox control exists; LoadConfiguration
        /// clears it and the status handler adds errors to it.
        /// </summary>
        ProLinkListBox lstBox;
        /// <summary>
        /// Load button cached by LoadConfiguration when it disables the button; the completion
        /// handler re-enables it through this field.
        /// </summary>
        ProLinkButton _btn;
        /// <summary>
        /// Radix 16 used by Convert.ToInt32 when parsing the DeviceFeatures value, so a file value
        /// of "1A" becomes 26.
        /// </summary>
        private readonly int hexaBaseValue = 0x10;
        /// <summary>
        /// Assigned in Execute only when the control exists and is a ProLinkProgressBar; otherwise
        /// it keeps its earlier value. LoadConfiguration and the transfer handlers use it without a
        /// null check.
        /// </summary>
        private ProLinkProgressBar _ProLinkProgressBar;
        /// <summary>
        /// Status label resolved in Execute the same way; the status handler shows it and sets its
        /// text, and the completion handler hides it.
        /// </summary>
        private LabelControl _LabelControl;

        private IProLinkControl progressBar;

        /// <summary>
        /// Feature key parsed from the file's deviceInfoSection in DataTransferStarted and written
        /// to the device as FeatureKeyCode.
        /// </summary>
        int featureKeyCodeValue = 0;
        /// <summary>
        /// Set in Execute. loadDataFromPC uses its name, full path and length for the SD-card
        /// write, and the restore handler uses its extension to choose how to restore.
        /// </summary>
        FileInfo fileInfo;

        /// <summary>
        /// Created only on the SD-card branch of loadDataFromPC; progress and completion of its
        /// file transfer arrive through _fileTransferOperation_PropertyChanged.
        /// </summary>
        private SaveOrRestoreWindow _ConfigWindow;

        /// <summary>
        /// To validate widget closed or not
        /// </summary>
        private bool windowClosed = false;
        /// <summary>
        /// Wizard chosen in Execute from OperationDefinition.Value. EnableLoadButtons and both
        /// completion paths use it to restore the back, next and close buttons.
        /// </summary>
        IDeviceWidget wizardControl;

        /// <summary>
        /// Status of the data transfer operation
        /// </summary>
        public OperationStatus _OperationStatus;

        /// <summary>
        /// Initializes the load configuration operation
        /// </summary>
        /// <param name="deviceDataConfiguration">IDeviceDataConfiguration Object</param>
        public LoadDeviceConfigurationDataOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// ErrorItemList
        /// </summary>
        public ObservableCollectionEx<ErrorInfo> ErrorItemList
        {
            get
            {
                return _ErrorItemList;
            }

            set
            {
                _ErrorItemList = value;
                // Raises PropertyChanged so bindings pick up the new list instance that Execute
                // assigns.
                OnPropertyChanged("ErrorItemList");
            }
        }

        /// <summary>
        /// PropertyChanged
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// To allow subscribers to be updated that a property has changed
        /// </summary>
        /// <param name="propertyName">Property Name</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Skips the raise when nothing has subscribed, which avoids invoking a null delegate.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// To execute the operation
        /// </summary>
        /// <returns>True/False</returns>
        public override bool Execute()
        {           
            // Any value other than the field reference point wizard name, including null, selects
            // the baseline wizard; SetButtonState repeats this same choice.
            if (this.OperationDefinition.Value == "MVFieldReferencePointWizard")
            {
                wizardControl = Device.Context.GetWidget("MVFieldReferencePointWizard");
            }
            else
            {
                wizardControl = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            }
            // Sets windowClosed when this widget's window closes. Each call to Execute adds this
            // handler again.
            this._DeviceWidget.Widget.WidgetClosed += Widget_WidgetClosed;

            this.ErrorItemList = new ObservableCollectionEx<ErrorInfo>();
            // The control names here differ from the restore controls that
            // _fileTransferOperation_PropertyChanged looks up on each event.
            progressBar = this._DeviceWidget.GetControl("DownloadConfigurationProgressBar");
            ProLink.Controls.WizardWidget ShellWizard = null;
            if (wizardControl != null)
            {
                ShellWizard = wizardControl.Widget as WizardWidget;               
            }           


            if (progressBar != null)
            {
                _ProLinkProgressBar = progressBar as ProLinkProgressBar;
            }
                   
            IProLinkControl ProgressDownloadStatus = this._DeviceWidget.GetControl("DownloadProgressBarStatus");

            if (ProgressDownloadStatus != null)
            {
                _LabelControl = ProgressDownloadStatus as LabelControl;         
            }           

            IProLinkControl LoadConfig = this._DeviceWidget.GetControl("LoadConfigurationData");

            // Locks out a second load, and the wizard's back and close buttons, while the file is
            // chosen and loaded; each early exit below turns them back on.
            if (LoadConfig != null)
            {                
                LoadConfig.Enabled = false;

                if (ShellWizard != null)
                {
                    ShellWizard.SetBackButtonState(false);
                    ShellWizard.SetCloseButtonState(false);
                }               

            }

            // The dialog returns an empty string when the user cancels.
            string loadPath = this.GetLoadFilePath();
            fileSource = loadPath;

            // Files path is null
            if (string.IsNullOrEmpty(loadPath))
            {
                if (LoadConfig != null)
                {                    
                    LoadConfig.Enabled = true;

                    if (ShellWizard != null)
                    {
                        ShellWizard.SetBackButtonState(true);
                        ShellWizard.SetCloseButtonState(true);
                    }                   

                }

                return true;
            }

            fileInfo = new FileInfo(loadPath);                      

            // Path.GetExtension keeps the original case, so only lowercase extensions take this
            // branch; for example, "unit.CFG" goes through ValidateDownloadFile and
            // LoadConfiguration instead.
            if (Path.GetExtension(loadPath) == ".spare" || Path.GetExtension(loadPath) == ".xfer" || Path.GetExtension(loadPath) == ".cfg")
            {
                // For SPARE /XFER /cfg file validation
                if (fileInfo.Name.Length > 23)
                {
                    string widthInfo = string.Empty;
                    // For every device type except 76, 79 and 82, any name over 23 characters is
                    // too long. Those three types start as not exceeded and use longer limits per
                    // extension in the switch.
                    bool _isFileNameExceed = Device.Identity.DeviceTypeCode != 76 && Device.Identity.DeviceTypeCode != 79 && Device.Identity.DeviceTypeCode != 82;
                    switch (_DeviceWidget.Context.Device.Identity.DeviceTypeCode)
                    {
                        // Type 78 is rejected the same way as the default case; only the
                        // description text shown to the user differs.
                        case 78:
                            widthInfo = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                            break;
                        case 76:
                        case 79:
                        case 82:
                            
                            // Limits by extension for these types: 25 for .spare, 24 for .xfer and
                            // 23 for .cfg. For example, a 24-character .spare name passes here,
                            // but it is rejected for type 78 and for the default types.
                            if ((fileInfo.Name.Length > 25 && Path.GetExtension(loadPath) == ".spare") ||
                                (fileInfo.Name.Length > 24 && Path.GetExtension(loadPath) == ".xfer") ||
                                (fileInfo.Name.Length > 23 && Path.GetExtension(loadPath) == ".cfg"))
                            {
                                widthInfo = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription_4700C");
                                _isFileNameExceed = true;
                            }

                            break;

                        default:
                            widthInfo = _DeviceWidget.ResourceProvider.GetString("FileLengthExceedsDescription");
                            break;
                    }

                    if (_isFileNameExceed)
                    {
                        // Warns and restores the buttons. This is the only path on which Execute
                        // returns false.
                        ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("FileLengthExceedsError") + "\n" + widthInfo, DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Warning);

                        if (LoadConfig != null)
                        {
                            LoadConfig.Enabled = true;

                            if (ShellWizard != null)
                            {
                                ShellWizard.SetBackButtonState(true);
                                ShellWizard.SetCloseButtonState(true);
                            }                       
                        }

                        return false;
                    }
                }

                // These file types skip ValidateDownloadFile, so no identity check is made and
                // _fileToDeviceUploadHelpers is not refreshed for them.
                loadDataFromPC();
            }
            else
            {
                // For PCFG/ Text files other than .cfg file
                if (!ValidateDownloadFile(loadPath))
                {
                    Mouse.OverrideCursor = Cursors.Arrow;

                    if (LoadConfig != null)
                    {
                        LoadConfig.Enabled = true;

                        if (ShellWizard != null)
                        {
                            ShellWizard.SetBackButtonState(true);
                            ShellWizard.SetCloseButtonState(true);
                        }                        
                    }

                    return true;
                }
                Mouse.OverrideCursor = Cursors.Arrow;
                // Unlike the .spare, .xfer and .cfg branch, this load runs on the calling thread,
                // so Execute returns only after the transfer has been set up and started.
                LoadConfiguration(loadPath);
            }                       

            return true;
        }

        /// <summary>
        /// To Update Values in Another Thread
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        void _fileTransferOperation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Handles progress and completion of the SD-card file write started in loadDataFromPC.
            // The restore controls are looked up again on each event, and a missing control is
            // simply skipped.
            string Statusmessage;
            IProLinkControl progressBar = this._DeviceWidget.GetControl("RestoreDeviceConfigurationProgressBar");
            IProLinkControl RestoreProgressStatus = this._DeviceWidget.GetControl("RestoreTypeSelectionStatus");
            IProLinkControl restoreStatus = this._DeviceWidget.GetControl("RestoreConfigurationStatus");

            // Disables the parent wizard's buttons on every event, completion included; the
            // completion branch below turns them back on.
            if (this._DeviceWidget.Definition.ParentWizard != null && this._DeviceWidget.Definition.ParentWizard != string.Empty)
            {
                this.SetWizardButtonState(false, this._DeviceWidget.Definition.ParentWizard);
            }

            if (e.PropertyName == "ProgressBarValue")
            {
                if (progressBar != null)
                {
                    var _ProLinkProgressBar = progressBar as ProLinkProgressBar;

                    if (_ProLinkProgressBar != null)
                    {
                        _ProLinkProgressBar.Visible = true;
                        // Copies the operation's current percentage and item status into the
                        // restore progress controls and makes them visible.
                        _ProLinkProgressBar.UpdateProgressBarValue(_ConfigWindow._fileTransferOperation.ProgressBarValue);
                    }
                }

                if (RestoreProgressStatus != null)
                {
                    var _DisplayStatus = RestoreProgressStatus as ProLinkStaticTextBlock;

                    if (_DisplayStatus != null)
                    {
                        _DisplayStatus.Visible = true;
                        _DisplayStatus.SetLabelText(_ConfigWindow._fileTransferOperation.ItemTransferStatus);
                    }
                }
            }

            // Acts only when the completed flag has changed and is now true, so the restore runs
            // once per completion notice rather than on every progress event.
            if (e.PropertyName == "IsFileTransferOperationcompleted" && _ConfigWindow._fileTransferOperation.IsFileTransferOperationcompleted)
            {
                // Without fileInfo nothing more happens, and the buttons disabled above stay
                // disabled.
                if (fileInfo != null)
                {
                    // Blocks the notifying thread for five seconds before the restore starts.
                    Thread.Sleep(5000);
                    bool _status = true;
                    // The extension is lowercased here, unlike in Execute. Files other than .cfg
                    // are restored from the computer file; a .cfg file instead writes
                    // RestoreFactoryConfiguration and judges success by StatusCode.IsGood.
                    if (fileInfo.Extension.ToLower() != ".cfg")
                    {
                        _status = _ConfigWindow.RestoreConfigurationFromComputer(fileInfo);
                    }
                    else
                    {
                        if (StatusCode.IsGood(this.Device.Write("RestoreFactoryConfiguration",true)))
                        {
                            _status = true;
                        }
                        else { _status = false; }
                    }

                    // Both branches below replace this with a non-empty resource key, so the check
                    // before the message box always passes.
                    Statusmessage = string.Empty;
                    if (!_status)
                    {
                        if (restoreStatus != null)
                        {
                            var _DisplayStatus = restoreStatus as ProLinkImageStateGrid;

                            if (_DisplayStatus != null)
                            {
                                _DisplayStatus.Visible = true;
                                _DisplayStatus.SetStatus("FailedtoRestorefromComputerStatusInfo");
                            }
                        }
                        Statusmessage = "FailedtoRestoreToComputerCompletedStatusInfo";
                    }
                    else
                    {
                        if (restoreStatus != null)
                        {
                            var _DisplayStatus = restoreStatus as ProLinkImageStateGrid;

                            if (_DisplayStatus != null)
                            {
                                _DisplayStatus.Visible = true;
                                _DisplayStatus.SetStatus("RestorefromComputerCompletedStatusInfo");
                            }
                        }
                        Statusmessage = "RestoreToComputerCompletedStatusInfo";
                    }

                    if (progressBar != null)
                    {
                        var _ProLinkProgressBar = progressBar as ProLinkProgressBar;

                        if (_ProLinkProgressBar != null)
                        {
                            // Hides the restore progress bar and status text once the restore has
                            // finished, whether it succeeded or failed.
                            _ProLinkProgressBar.Visible = false;                           
                        }
                    }

                    if (RestoreProgressStatus != null)
                    {
                        var _DisplayStatus = RestoreProgressStatus as ProLinkStaticTextBlock;

                        if (_DisplayStatus != null)
                        {
                            _DisplayStatus.Visible = false;
                        }
                    }

                    IProLinkControl LoadConfig = this._DeviceWidget.GetControl("LoadConfigurationData");

                    if (LoadConfig != null)
                    {
                        LoadConfig.Enabled = true;
                    }

                    // Only the two step widgets show the result box. It is marshalled to the UI
                    // thread through the dispatcher, which blocks until the user closes it.
                    if (this._DeviceWidget.Definition.Name == "Step2EnterOrverifyWidget" || this._DeviceWidget.Definition.Name == "Step2EnterOrverifyReferencePointWidget")
                    {
                        if (Statusmessage != string.Empty)
                        {
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                ProlinkMessageBox.Show(Device.ResourceProvider.GetString(Statusmessage), Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok);
                            }));
                        }
                    }

                    // When a restore wizard exists, its buttons are set to (true, false, true) and
                    // the parent wizard is left as it is; otherwise the parent wizard is handled
                    // below.
                    IDeviceWidget fileTransferWizardControl = Device.Context.GetWidget("RestoreConfigurationWizard");

                    if (fileTransferWizardControl != null)
                    {
                        ProLink.Controls.WizardWidget wizControl = fileTransferWizardControl.Widget as ProLink.Controls.WizardWidget;
                        if (wizControl != null)
                        {
                            wizControl.SetButtonState(true, false, true);
                        }
                    }
                    else if (this._DeviceWidget.Definition.ParentWizard != null && this._DeviceWidget.Definition.ParentWizard != string.Empty)
                    {
                        if (this._DeviceWidget.Definition.Name == "Step2EnterOrverifyWidget" || this._DeviceWidget.Definition.Name == "Step2EnterOrverifyReferencePointWidget")
                        {
                            var sensorTypeItem = _DeviceWidget.GetItem("SensorModelType");
                            if (sensorTypeItem != null && wizardControl != null)
                            {
                                var defWizard = wizardControl.Widget as WizardWidget;
                                if (defWizard != null)
                                {
                                    // Next is enabled when no sensor check is needed. Otherwise it
                                    // stays disabled while SensorModelType reads "LookSensor" or
                                    // the widget has unsaved edits.
                                    if (!IsSensorCheckRequired())
                                    {
                                        defWizard.SetButtonState(true, true, false);
                                    }
                                    else if (sensorTypeItem.Value.ToString() == "LookSensor" || _DeviceWidget.IsDirty)
                                    {
                                        defWizard.SetButtonState(true, false, false);
                                    }
                                    else
                                    {
                                        defWizard.SetButtonState(true, true, false);
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.SetWizardButtonState(true, this._DeviceWidget.Definition.ParentWizard);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true unless the device meets the revision threshold for its DeviceTypeCode.
        /// Thresholds use the transmitter revision, the CP revision or both. For example, type 70
        /// with TransmitterRevision 171 returns false, while revision 170 with CP revision 439
        /// returns true.
        /// </summary>
        private bool IsSensorCheckRequired()
        {
            bool _less2600SensorCheckRequired = true;
            // Only the type 76 case uses the attached core's type code.
            uint _DeviceTypeCodeForAttachedCore = this.Device.ReadValue<uint>("DeviceTypeCodeForAttachedCore");
            int _Version = _DeviceWidget.Device.GetCPRevision();

            switch (_DeviceWidget.Device.Identity.DeviceTypeCode)
            {
                case 70:
                    // For types 70, 72/78, 73 and 74, either source is enough: a transmitter
                    // revision above the type's limit, or a CP revision of at least 440.
                    if (Device.TransmitterRevision > 170 || _Version >= 440)
                    {
                        _less2600SensorCheckRequired = false;
                    }
                    break;
                case 72:
                case 78:
                    if (Device.TransmitterRevision > 120 || _Version >= 440)
                    {
                        _less2600SensorCheckRequired = false;
                    }
                    break;
                case 73:
                    if (Device.TransmitterRevision > 100 || _Version >= 440)
                    {
                        _less2600SensorCheckRequired = false;
                    }
                    break;
                case 50:
                    // Types 50, 52, 54 and 55 compare only the transmitter revision, against
                    // limits of 440, 553, 282 and 203 respectively.
                    if (Device.TransmitterRevision >= 440)
                    {
                        _less2600SensorCheckRequired = false;
                    }
                    break;
                case 52:
                    if (Device.TransmitterRevision >= 553)
                    {
                        _less2600SensorCheckRequired = false;
                    }
                    break;
                case 54:
                    if (Device.TransmitterRevision >= 282)
                    {
                        _less2600SensorCheckRequired = false;
                    }
                    break;
                case 55:
                    if (Device.TransmitterRevision >= 203)
                    {
                        _less2600SensorCheckRequired = false;
                    }
                    break;
                case 75:
                    // Type 75 never needs the check.
                    _less2600SensorCheckRequired = false;
                    break;
                case 74:
                    if (Device.TransmitterRevision >= 15 || _Version >= 440)
                    {
                        _less2600SensorCheckRequired = false;
                    }
                    break;
                case 76:
                    // Type 76 depends on the attached core: core 50 needs CP revision 44 or more,
                    // and core 77 needs 26 or more. Any other core code keeps the check required.
                    if ((_Version >= 44 && _DeviceTypeCodeForAttachedCore == 50) || (_DeviceTypeCodeForAttachedCore == 77 && _Version >= 26))
                    {
                        _less2600SensorCheckRequired = false;
                    }
                    break;
                default:
                    // Any type not listed above needs only a CP revision of 44 or more.
                    if (_Version >= 44)
                    {
                        _less2600SensorCheckRequired = false;
                    }
                    break;
            }

            return _less2600SensorCheckRequired;
        }

        /// <summary>
        /// Loads the configuration data from PC
        /// </summary>
        public void loadDataFromPC()
        {
            // The SD-card route needs the IS5700RS485Rev1_0 feature to be off and both the
            // IsModbus and IsSDCardValid features to be on.
            if ((this.Device.IsFeatureEnabled("IS5700RS485Rev1_0") == false) && (this.Device.IsFeatureEnabled("IsModbus")) && (this.Device.IsFeatureEnabled("IsSDCardValid")))
            {
                this._ConfigWindow = new SaveOrRestoreWindow(Device, true, true);
                // The handler must be attached before WriteFile, so that progress and completion
                // notices from the write reach the restore step.
                this._ConfigWindow._fileTransferOperation.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this._fileTransferOperation_PropertyChanged);
                // Writes the file under "a:\Config" using the local name, path and byte length.
                // The length is cast to uint, so the cast wraps for files over 4 GiB in an
                // unchecked context.
                this._ConfigWindow._fileTransferOperation.WriteFile("a:\\Config", this.fileInfo.Name, this.fileInfo.FullName, (uint)this.fileInfo.Length);
            }
            else
            {
                // Runs LoadConfiguration on a new thread, so Execute returns before loading
                // finishes. The apartment state must be set before Start, because .NET throws if
                // it is changed on a running thread.
                var thread = new System.Threading.Thread(this.LoadData);
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
        }

        /// <summary>
        /// The loading thread of loadDataFromPC: loads the chosen file (fileSource) as LoadConfiguration
        /// loads the other file types.
        /// </summary>
        private void LoadData()
        {
            LoadConfiguration(fileSource);
        }

        /// <summary>
        /// To update the wizard buttons will be disabled when widget is closed
        /// </summary>
        /// <param name="source">source value</param>
        /// <param name="ev">event arguments</param>
        private void Widget_WidgetClosed(object source, EventArgs ev)
        {
            // Only records that the window closed.
            windowClosed = true;
        }

        /// <summary>
        /// To get data type
        /// </summary>
        /// <param name="DataType">Data Type</param>
        /// <returns>Value of data Type</returns>
        private int GetDataTypeValue(string DataType, out string readitemname)
        {
            // Maps a data type name, case-insensitively, to a byte count and a read item name. For
            // example, "Float" gives 4 and "ModbusFloatValue", and an unrecognised name keeps the
            // defaults of 2 and "ModbusUInt16Value". A null DataType throws at ToLower.
            readitemname = "ModbusUInt16Value";
            int bytecount = 2;
            switch (DataType.ToLower())
            {
                case "int16":
                case "uint16":
                    bytecount = 2;
                    readitemname = "ModbusUInt16Value";
                    break;
                case "int32":
                case "uint32":
                case "int24":
                case "uint24":
                    // The 24-bit and 32-bit names all give 3 and an empty read item name.
                    bytecount = 3;
                    readitemname = "";
                    break;
                case "float":
                    bytecount = 4;
                    readitemname = "ModbusFloatValue";
                    break;
                case "bool":
                case "byte":
                    bytecount = 1;
                    readitemname = "ModbusCoilValue";
                    break;
            }
            return bytecount;
        }

        /// <summary>
        /// To Hide Show ListBox Control
        /// </summary>
        /// <param name="status">Status</param>
        private void HideShowListBoxControl(bool status)
        {
            // Looks up the control on every call and caches it in lstBox; when the control is
            // missing, lstBox keeps whatever it held before.
            _cntrl = this._DeviceWidget.GetControl("ErrorListBox");

            if (_cntrl != null)
            {
                lstBox = _cntrl as ProLinkListBox;

                if (lstBox != null)
                {
                    if (status)
                    {
                        this._DeviceWidget.ShowControl(lstBox);
                    }
                    else
                    {
                        this._DeviceWidget.HideControl(lstBox);
                    }
                }
            }
        }

        /// <summary>
        /// To Get Load File Path
        /// </summary>
        /// <returns>string value</returns>
        public string GetLoadFilePath()
        {
            // Returns the chosen path, or an empty string when the dialog is cancelled.
            string openFilePath = string.Empty;
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

            // Gen5 devices and types 76, 79 and 82 also offer .spare, .xfer and .cfg files; all
            // other devices offer only .pcfg and text files.
            if (this._DeviceWidget.Device.IsGen5Device || _DeviceWidget.Device.Identity.DeviceTypeCode == 82 || _DeviceWidget.Device.Identity.DeviceTypeCode == 76 || _DeviceWidget.Device.Identity.DeviceTypeCode == 79)
            {
                dlg.Filter = "Configuration files (*.pcfg, *.spare, *.xfer, *.cfg)|*.pcfg; *.spare; *.xfer; *.cfg|Text files (*.txt)|*.txt|All files (*.*)|*.*";
            }
            else
            {
                dlg.Filter = "Configuration files (*.pcfg)|*.pcfg|Text files (*.txt)|*.txt|All files (*.*)|*.*";
            }

            dlg.DefaultExt = "pcfg";

            // Restores the last folder used for this widget; the cast assumes
            // CreateOrSaveDialogPath returns the same dialog type.
            dlg = ProLinkSettings.CreateOrSaveDialogPath(dlg, this._DeviceWidget.Name) as System.Windows.Forms.OpenFileDialog;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                openFilePath = dlg.FileName.ToString();
                // Remembers the chosen file's location for this widget, so the next dialog opens
                // there.
                ProLinkSettings.DialogPathUpdate(this._DeviceWidget.Name, dlg.FileName.ToString());
            }

            // An OpenFileDialog can change the process's current directory, so it is reset to the
            // application path whether or not a file was chosen.
            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
            dlg.Dispose();
            return openFilePath;
        }

        /// <summary>
        /// To Validate Download File
        /// </summary>
        /// <param name="filePath">File Path</param>
        /// <returns>True if File is Valid</returns>
        public bool ValidateDownloadFile(string filePath)
        {
            // Returns true when the file parses and either matches the connected device or the
            // user accepts a mismatch. A file that fails to parse shows an error and returns
            // false.
            bool _IsValidate = true;

            try
            {
                _fileToDeviceUploadHelpers = new FileToDeviceUploadHelpers(filePath);

                // Records whether the file comes from device type 70, 71, 72, 73 or 78.
                // LoadConfiguration may later reset this to false, but it never sets it to true.
                if (_fileToDeviceUploadHelpers.DeviceIdentity.DeviceTypeCode == 70
                    || _fileToDeviceUploadHelpers.DeviceIdentity.DeviceTypeCode == 71
                    || _fileToDeviceUploadHelpers.DeviceIdentity.DeviceTypeCode == 72
                    || _fileToDeviceUploadHelpers.DeviceIdentity.DeviceTypeCode == 73
                    || _fileToDeviceUploadHelpers.DeviceIdentity.DeviceTypeCode == 78)
                {
                    this.Device.Is5700ConfigurationFile = true;
                }
                else
                {
                    this.Device.Is5700ConfigurationFile = false;
                }

                #region For Coriolis hybrid change to correct device type for Model 2500
                // When the connected device is type 361 and the file names a particular device,
                // the file's type code is rewritten to 361, so the comparison below does not
                // report a type mismatch for it.
                if (this.Device.Identity.DeviceTypeCode == 361)
                {
                    if (_fileToDeviceUploadHelpers.DeviceIdentity.DeviceName == "Model 2500")
                    {
                        _fileToDeviceUploadHelpers.DeviceIdentity.DeviceTypeCode = 361;
                    }
                }
                #endregion

                // Any difference in vendor, device type or software revision counts as a mismatch
                // and asks the user whether to continue.
                if (this.Device.Identity.VendorCode != _fileToDeviceUploadHelpers.DeviceIdentity.VendorCode
                    || this.Device.Identity.DeviceTypeCode != _fileToDeviceUploadHelpers.DeviceIdentity.DeviceTypeCode
                    || this.Device.Identity.SoftwareRevision != _fileToDeviceUploadHelpers.DeviceIdentity.SoftwareRevision)
                {
                    string versionText = _fileToDeviceUploadHelpers.DeviceIdentity.VersionText;
                    string PLVersionText = string.Empty;

                    // The file's SOFTWARE_REVISION entry, when present, takes the place of its
                    // version text in the message.
                    if (_fileToDeviceUploadHelpers.DeviceIdentity.ContainsKey("SOFTWARE_REVISION"))
                    {
                        versionText = _fileToDeviceUploadHelpers.DeviceIdentity["SOFTWARE_REVISION"].ToString();
                    }

                    int trnasPLVrnText = this.Device.TransmitterRevision;

                    // Revisions above 99 are shown as hundredths; for example, 215 becomes 215 /
                    // 100f = 2.15, shown as "2.15". Lower values use the device's own version
                    // text.
                    if (trnasPLVrnText > 99)
                    {
                      PLVersionText = string.Format("{0:0.00}", trnasPLVrnText / 100f);
                    }
                    else
                    {
                        PLVersionText = this.Device.Identity.VersionText;
                    }

                    string errorMessage = string.Format(this.Device.ResourceProvider.GetString("ConfigurationMismatchError"), 
                        _fileToDeviceUploadHelpers.DeviceIdentity.DeviceName, versionText, 
                        this.Device.Identity.DeviceName, PLVersionText);

                    // Starts at Yes, so only an explicit No rejects the file. Invoke blocks until
                    // the box is closed, so the result has been set before it is read.
                    MessageBoxResults messageboxResults = MessageBoxResults.Yes;
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        messageboxResults = ProlinkMessageBox.Show(errorMessage,
                            this.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning);
                    }));

                    if (MessageBoxResults.No == messageboxResults)
                    {
                        _IsValidate = false;
                    }
                }
            }
            catch (Exception ex)
            {
                _IsValidate = false;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    ProlinkMessageBox.Show(this.Device.ResourceProvider.GetString("InvalidConfigurationFile"),
                        this.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Error);
                }));
                // Logged after the box is closed; the exception does not propagate, and false is
                // returned.
                this.log.Error("ValidateDownloadFile ", ex);
            }

            return _IsValidate;
        }

        /// <summary>
        /// To Load Configuration
        /// </summary>
        /// <param name="path">File Path</param>
        public void LoadConfiguration(string path)
        {
            // Each load starts from empty collections. Because the device's baseline collection
            // may be this same instance from the previous load, it is emptied too.
            this.itemCollection.Clear();
            this._XmlItemCollection.Clear();
            this.itemResultCollection.Clear();
            GetLoadedFileCollection(path);
            GetXmlFileCollection();
            // An empty file section, or no transferable items for this device, ends the load with
            // the buttons turned back on and no message.
            if (itemCollection.Count == 0 || _XmlItemCollection.Count == 0)
            {
                EnableLoadButtons();
                return;
            }

            // If the file and the device share no item names, nothing would be written, so the
            // load stops here.
            CheckFeatureConditions();
            if (itemResultCollection.Count == 0)
            {
                EnableLoadButtons();
                return;
            }

            /*
             * We don't know if we have a valid 5700 series configuration file since these files 
             * don't have any sort of file type identifier we can use (unlike pcfg and txt files).
             * 
             * Instead, we have to inspect the input file for certain key items. If the input file
             * has those items, we treat it as a 5700 configuration file. Otherwise, we treat it as
             * an old MVD configuration.
             * 
             * We consider the following items to be key:
             *      MVLPOExportStiffnessBias, MVRPOExportStiffnessBias
             *      
             * These constants are defined in the 5700 configuration files, so we expect to find them.
             */
            if (!(this.itemCollection.Contains("MVLPOExportStiffnessBias") && this.itemCollection.Contains("MVRPOExportStiffnessBias")))
            {
                this.Device.Is5700ConfigurationFile = false;
            }

            // The previous baseline collection is cleared only when it is a different object,
            // since clearing this.itemCollection would drop the values just read. The device then
            // keeps a reference to this collection.
            if (!ReferenceEquals(this.Device.GetMeterVerificationBaselineCollection._BaselineCollection, this.itemCollection))
            {
                this.Device.GetMeterVerificationBaselineCollection._BaselineCollection.Clear();
            }
            this.Device.GetMeterVerificationBaselineCollection._BaselineCollection = this.itemCollection;

            IDeviceDataDownload clientTransferDataFrom = this.GetSource();
            IDeviceDataUpload clientTransferDataTo = this.GetDestination();
            // A missing source or destination shows a warning and stops before any control is
            // changed.
            if (clientTransferDataFrom == null || clientTransferDataTo == null)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    ProlinkMessageBox.Show(this.Device.ResourceProvider.GetString("Upload_DownloadWarning"),
                        this.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Error);
                }));

                EnableLoadButtons();
                return;
            }

            // The existence check comes after the file has already been parsed, so it only catches
            // a file removed in the meantime.
            if (!ValidateFilePath(path))
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    ProlinkMessageBox.Show(this.Device.ResourceProvider.GetString("InvalidFilePath"),
                        this.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Error);
                }));

                EnableLoadButtons();
                return;
            }

            // Hides and empties the error list from the previous run before new errors can arrive.
            HideShowListBoxControl(false);

            if (lstBox != null)
            {
                lstBox.ClearItems();
            }

            // Disables every button of the meter verification wizard while the transfer runs; the
            // completion handler turns back and next on again.
            this.SetButtonState(false);

            this._ProLinkProgressBar.Visible = true;
            this._ProLinkProgressBar.UpdateProgressBarValue(0);
            this._uploadDownloadEngine = new DeviceDataTransfer(clientTransferDataFrom, clientTransferDataTo);
            this._uploadDownloadEngine.ResourceProvider = this.Device.ResourceProvider;
            // Handlers are attached before Start, so the first events from the engine are not
            // missed. Dispose removes these same four handlers.
            this._uploadDownloadEngine.DataTransferStarted += new DataTransferStartedDelegate(this._uploadDownloadEngine_DataTransferStarted);
            this._uploadDownloadEngine.DataTransferStatus += new DataTransferStatusDelegate(this._uploadDownloadEngine_DataTransferStatus);
            this._uploadDownloadEngine.DataTransferError += new DataTransferErrorDelegate(this._uploadDownloadEngine_DataTransferError);
            this._uploadDownloadEngine.DataTransferCompleted += new DataTransferCompletedDelegate(this._uploadDownloadEngine_DataTransferCompleted);
            // Only the item names are passed; XmlDeviceDataDownload supplies the values.
            this._uploadDownloadEngine.SetCollection(this.itemResultCollection);
            this._uploadDownloadEngine.Start();
            IProLinkControl cntrl = null;
            cntrl = this._DeviceWidget.GetControl("LoadConfigurationData");

            if (cntrl != null)
            {
                _btn = cntrl as ProLinkButton;
                if (_btn != null)
                {
                    this._DeviceWidget.DisableControl(_btn);
                }
            }

            ThreadExecutionState.ThreadExecutionStart();
        }

        /// <summary>
        /// The dispose method that is implemented from IDisposable interface
        /// </summary>
        /// <param name="isDisposable">If isDisposable is TRUE dispose managed resource.</param>
        protected override void Dispose(bool isDisposable)
        {
            // Stops the engine before removing its handlers. Newly built delegates with the same
            // target and method compare equal, so the -= lines remove the handlers added in
            // LoadConfiguration.
            if (isDisposable)
            {
                if (this._uploadDownloadEngine != null)
                {
                    this._uploadDownloadEngine.Stop();
                    this._uploadDownloadEngine.DataTransferStarted -= new DataTransferStartedDelegate(this._uploadDownloadEngine_DataTransferStarted);
                    this._uploadDownloadEngine.DataTransferStatus -= new DataTransferStatusDelegate(this._uploadDownloadEngine_DataTransferStatus);
                    this._uploadDownloadEngine.DataTransferError -= new DataTransferErrorDelegate(this._uploadDownloadEngine_DataTransferError);
                    this._uploadDownloadEngine.DataTransferCompleted -= new DataTransferCompletedDelegate(this._uploadDownloadEngine_DataTransferCompleted);
                    this._uploadDownloadEngine = null;
                }

                base.Dispose(isDisposable);
            }
        }     

        /// <summary>
        /// To update the values  when data transfer started
        /// </summary>
        /// <param name="arg">Event arguments</param>
        private void _uploadDownloadEngine_DataTransferStarted(EventArgs arg)
        {
            // The feature key code is not written for these device types

            if (Device.Identity.DeviceTypeCode != 70 &&
                Device.Identity.DeviceTypeCode != 72 &&
                Device.Identity.DeviceTypeCode != 73 &&
                Device.Identity.DeviceTypeCode != 71 &&
                Device.Identity.DeviceTypeCode != 74 &&
                Device.Identity.DeviceTypeCode != 78 &&
                Device.Identity.DeviceTypeCode != 76 &&
                Device.Identity.DeviceTypeCode != 82 &&
                Device.Identity.DeviceTypeCode != 79)
            {
                // For device types outside the listed set, the file is loaded again to read
                // DeviceFeatures from deviceInfoSection. That hex string is parsed and written to
                // the device as FeatureKeyCode; for example, "FF" is written as 255.
                ProLink.Core.Configuration.Configuration fileConfiguration = new ProLink.Core.Configuration.Configuration();
                fileConfiguration.Load(fileSource);
                ProLink.Core.Configuration.Section configElement = (ProLink.Core.Configuration.Section)fileConfiguration.GetSection("deviceInfoSection");

                // A file without deviceInfoSection skips the feature key; the transfer itself goes
                // on.
                if (configElement == null)
                {
                    return;
                }

                foreach (ItemValueDefinition itemValueDefinition in configElement.Children.OfType<ItemValueDefinition>())
                {
                    if (itemValueDefinition.Name == "DeviceFeatures")
                    {
                        this.featureKeyCodeValue = Convert.ToInt32(itemValueDefinition.Value, this.hexaBaseValue);
                        this.Device.Write("FeatureKeyCode", this.featureKeyCodeValue);
                    }
                }
            }
        }      
        
        /// <summary>
        /// To update the values status ,when data transfer is in progress
        /// </summary>
        /// <param name="transferStatus">Transfer Status</param>
        public void _uploadDownloadEngine_DataTransferStatus(TransferEventArgs transferStatus)
        {
            // Builds the line "<label> - <item> : Good/Bad" from resource strings, judging the
            // item's result by its status code.
            string txtStatus = string.Format("{0} - {1} : {2}",
                Device.ResourceProvider.GetString("ItemTransfered"),
                this.Device.ResourceProvider.GetString(transferStatus.ItemName),
                (this.Device.ResourceProvider.GetString(StatusCode.IsGood(transferStatus.StatusCode) ? "Good" : "Bad")) 
                );

            // Remaining time is passed to the RemainingTime format as minutes and seconds.
            string timeRemaining = string.Format(this.Device.ResourceProvider.GetString("RemainingTime"),
                     transferStatus.RemainingTime.Minute, transferStatus.RemainingTime.Second);
            
            // Pauses 5 ms on each item status before updating the controls.
            Thread.Sleep(5);
            _ProLinkProgressBar.UpdateProgressBarValue(transferStatus.PrecentCompleted);
            this._DeviceWidget.ShowControl(_LabelControl);

            // Only the two step widgets also show the remaining time, on a second line.
            if (this._DeviceWidget.Definition.Name == "Step2EnterOrverifyWidget" || this._DeviceWidget.Definition.Name == "Step2EnterOrverifyReferencePointWidget")
            {
                _LabelControl.SetLabelText(txtStatus + "\n" + this.Device.ResourceProvider.GetString("TimeRemaining") + " " + timeRemaining);
            }
            else
            {
                _LabelControl.SetLabelText(txtStatus);
            }

            // A single failed item marks the whole operation CompletedWithErrors, which selects
            // the error message at completion. The item is added to the error list, and the list
            // box is shown.
            if (!StatusCode.IsGood(transferStatus.StatusCode))
            {
                this._OperationStatus = OperationStatus.CompletedWithErrors;
                ErrorInfo errorInfo = new ErrorInfo(transferStatus.ItemName, transferStatus.StatusCode, transferStatus.ItemLabel);
                this.ErrorItemList.Add(errorInfo);

                if (this.ErrorItemList.Count > 0)
                {
                    this.HideShowListBoxControl(true);
                    lstBox.AddItems(this.ErrorItemList);
                }
            }
        }
        
        /// <summary>
        /// To Upload When Data Transfer is On Completed
        /// </summary>
        /// <param name="arg">Event arguments</param>
        public void _uploadDownloadEngine_DataTransferCompleted(EventArgs arg)
        {
            // Only InProgress is promoted to success. CompletedWithErrors, set by the status
            // handler, and TransferStopped keep their state and select the matching message and
            // icon.
            if (_OperationStatus == OperationStatus.InProgress)
            {
                _OperationStatus = OperationStatus.CompletedSuccessfully;
            }

            string msgString = "DataTransferCompleted"; ;
            MessageBoxImage msgIcon = MessageBoxImage.Information;

            if (_OperationStatus == OperationStatus.CompletedWithErrors)
            {
                msgString = "DataTransferCompletedWithError";
                msgIcon = MessageBoxImage.Error;
            }
            else if (_OperationStatus == OperationStatus.TransferStopped)
            {
                msgString = "DataTransferStopped";
                msgIcon = MessageBoxImage.Warning;
            }

            // The box is shown on the UI thread, and Invoke blocks until it is closed; the buttons
            // and progress bar are reset only after that.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                ProlinkMessageBox.Show(this.Device.ResourceProvider.GetString(msgString), this.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, msgIcon);
            }));

            this.SetButtonState(true);

            if (_btn != null)
            {
                this._DeviceWidget.EnableControl(_btn);
            }

            // Resets the progress bar to 0 before hiding it, so the next load starts from an empty
            // bar.
            this._ProLinkProgressBar.UpdateProgressBarValue(0);
            this._ProLinkProgressBar.Visible = false;
            this._DeviceWidget.HideControl(_LabelControl);

            if (this._DeviceWidget.Definition.ParentWizard != null && this._DeviceWidget.Definition.ParentWizard != string.Empty)
            {
                // The step widgets apply the same next-button rule as the restore handler, then
                // enable close. Other widgets re-enable their parent wizard in full.
                if (this._DeviceWidget.Definition.Name == "Step2EnterOrverifyWidget" || this._DeviceWidget.Definition.Name == "Step2EnterOrverifyReferencePointWidget")
                {
                   var sensorTypeItem = _DeviceWidget.GetItem("SensorModelType");

                    if (wizardControl != null)
                    {
                        var defWizard = wizardControl.Widget as WizardWidget;
                        if (defWizard != null)
                        {
                            if (!IsSensorCheckRequired())
                            {
                                defWizard.SetButtonState(true, true, false);
                            }
                            // Micro450/Micro451 sensor check, handled if user loads same configuration which is already loaded (no Up arrow)
                            else if (sensorTypeItem.Value.ToString() == "LookSensor" || _DeviceWidget.IsDirty)
                            {
                                defWizard.SetButtonState(true, false, false);
                            }
                            else
                            {
                                defWizard.SetButtonState(true, true, false);
                            }
                            defWizard.SetCloseButtonState(true);
                        }
                    }
                }
                else
                {
                    this.SetWizardButtonState(true, this._DeviceWidget.Definition.ParentWizard);
                }
            }
        }

        /// <summary>
        /// _uploadDownloadEngine_DataTransferError
        /// </summary>
        /// <param name="exp">Exception Value</param>
        /// <param name="errorMsg">Error Message</param>
        /// <param name="arg">Event arguments</param>
        public void _uploadDownloadEngine_DataTransferError(Exception exp, string errorMsg, EventArgs arg)
        {
        }

        /// <summary>
        /// To Check Feature Conditions
        /// </summary>
        private void CheckFeatureConditions()
        {
            // Keeps the file's order and is case-sensitive only as far as Contains is. For
            // example, file items {A, B, C} and device items {B, C, D} give {B, C}. Each result
            // item carries a name only.
            foreach (ItemValue itemValue in this.itemCollection.Where(x => this._XmlItemCollection.Contains(x.Name)))
            {
                this.itemResultCollection.Add(new ItemValue(itemValue.Name));
            }
        }

        /// <summary>
        /// To Collect All Values From the Load File
        /// </summary>
        /// <param name="path">File Path</param>
        private void GetLoadedFileCollection(string path)
        {
            ProLink.Core.Configuration.Configuration fileConfiguration = new ProLink.Core.Configuration.Configuration();
            fileConfiguration.Load(path);
            // A file without dataValueSection leaves itemCollection empty, which makes
            // LoadConfiguration stop.
            ProLink.Core.Configuration.Section configElement = (ProLink.Core.Configuration.Section)fileConfiguration.GetSection("dataValueSection");

            if (configElement == null)
            {
                return;
            }

            foreach (ItemValueDefinition itemValueDefinition in configElement.Children.OfType<ItemValueDefinition>())
            {
                // When a name appears more than once in the file, the first value is kept.
                if (!this.itemCollection.Contains(itemValueDefinition.Name))
                {
                    this.itemCollection.Add(new ItemValue(itemValueDefinition.Name, itemValueDefinition.Value));
                }
            }
        }

        /// <summary>
        /// To Get Values From XML File
        /// </summary>
        private void GetXmlFileCollection()
        {
            try
            {

                // Reads the connected device's definition; any exception is logged and swallowed,
                // leaving whatever items were already added.
                ProLink.Core.Configuration.Section element = (ProLink.Core.Configuration.Section)((Configuration)this.Device.Context.Device.NDDADeviceConfiguration).GetSection("uploadDownloadSection");

                if (element == null)
                {
                    return;
                }

                foreach (ElementDefinition elementDefinition in element.Children.OfType<ElementDefinition>())
                {
                    // Top-level elements are kept when they have no IncludeIf or their feature
                    // expression matches the device; AddItem then walks their children.
                    if (string.IsNullOrEmpty(elementDefinition.IncludeIf) || this.Device.Context.Device.IsFeatureSetMatch(elementDefinition.IncludeIf))
                    {
                        this.AddItem(elementDefinition);
                    }
                }
            }
            catch (Exception ex)
            {
                this.log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Add Item From XML
        /// </summary>
        /// <param name="elementDefinition">ElementDefinition Object</param>
        public void AddItem(ElementDefinition elementDefinition)
        {
            try
            {
                foreach (ElementDefinition item in elementDefinition.Children.OfType<ElementDefinition>())
                {
                    // Groups are walked recursively. A group whose IncludeIf does not match ends
                    // the loop, so its later siblings under the same parent are not added either.
                    if (item.TypeOf == "UpDownGroup")
                    {
                        if (string.IsNullOrWhiteSpace(item.IncludeIf) || this.Device.IsFeatureSetMatch(item.IncludeIf))
                        {
                            this.AddItem(item);
                        }
                        else if (!string.IsNullOrWhiteSpace(item.IncludeIf))
                        {
                            break;
                        }
                    }

                    // Items are added once each; a name already present from another group is
                    // skipped.
                    if (item.TypeOf == "UpDownItem")
                    {
                        if (string.IsNullOrWhiteSpace(item.IncludeIf) || this.Device.IsFeatureSetMatch(item.IncludeIf))
                        {
                            if (!this._XmlItemCollection.Contains(item.Name))
                            {
                                this._XmlItemCollection.Add(new ItemValue(item.Name));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Get Destination
        /// </summary>
        /// <returns>IDeviceDataUpload Object</returns>
        private IDeviceDataUpload GetDestination()
        {
            // The destination writes to the live device.
            return new LiveDeviceDataUpload(this.Device);
        }

        /// <summary>
        /// Get Source
        /// </summary>
        /// <returns>IDeviceDataDownload Object</returns>
        private IDeviceDataDownload GetSource()
        {
            // The source reads values from the parsed file held in _fileToDeviceUploadHelpers.
            return new XmlDeviceDataDownload(this.Device, this.Device.ResourceProvider, this._fileToDeviceUploadHelpers);
        }

        /// <summary>
        /// To Validate File Path
        /// </summary>
        /// <param name="path">File Path</param>
        /// <returns>True if file path is Vaild</returns>
        private bool ValidateFilePath(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Restores the load button. The wizard's back and close buttons are restored only when
        /// that button exists, matching how Execute disabled them.
        /// </summary>
        private void EnableLoadButtons()
        {
            IProLinkControl LoadConfig = this._DeviceWidget.GetControl("LoadConfigurationData");
            if (LoadConfig != null)
            {
                LoadConfig.Enabled = true;
                WizardWidget ShellWizard = wizardControl != null ? wizardControl.Widget as WizardWidget : null;
                if (ShellWizard != null)
                {
                    ShellWizard.SetBackButtonState(true);
                    ShellWizard.SetCloseButtonState(true);
                }
            }
        }

        /// <summary>
        /// Set Button State
        /// </summary>
        /// <param name="value">Value</param>
        public void SetButtonState(bool value)
        {
           IDeviceWidget MVControl = null;

            // Picks the wizard with the same rule as Execute. true enables back and next, and
            // false disables all three buttons; close is left unchanged in both cases.
            if (this.OperationDefinition.Value != null && this.OperationDefinition.Value == "MVFieldReferencePointWizard")
            {
                MVControl = Device.Context.GetWidget("MVFieldReferencePointWizard");
            }
            else
            {
                MVControl = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            }

            if (MVControl != null)
            {
                var w = MVControl.Widget as ProLink.Controls.WizardWidget;

                if (w != null)
                {
                    if (value)
                    {
                        w.SetButtonState(true, true, false); // back, next, save&close

                    }
                    else
                    {
                        w.SetButtonState(false, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Same button pattern as SetButtonState, but for the wizard named by wizardParent; nothing
        /// happens if no widget has that name.
        /// </summary>
        public void SetWizardButtonState(bool value, string wizardParent)
        {
            IDeviceWidget DefControl = null;        
            DefControl = Device.Context.GetWidget(wizardParent);
            if (DefControl != null)
            {
                var w = DefControl.Widget as ProLink.Controls.WizardWidget;

                if (w != null)
                {
                    if (value)
                    {
                        w.SetButtonState(true, true, false); // back, next, save&close

                    }
                    else
                    {
                        w.SetButtonState(false, false, false);
                    }
                }
            }
        }
    }
}
