/*
 * Saves a device's configuration to a file the user picks. Execute builds a flat list of item
 * names from the device's upload/download configuration section; AddItem and the curve helpers add
 * sensor-index or curve markers to some of these names. It then asks for a path. For .spare and
 * .xfer files it passes the work to SaveOrRestoreWindow and follows its progress through a
 * PropertyChanged handler. For other files it starts a background thread that reads each item with
 * ReadCollection and appends it to an XML file with WriteCollectiontofile, which first resolves
 * the item's Modbus or HART address. Execute must set the item list, sensor index and addresses
 * before that thread runs. Dispose sets a flag that stops both the handler and the thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System.Windows.Threading;
using System.Windows;
using ProLink.DA.Modbus;
using ProLink.Core.Configuration;
using System.IO;
using ProLink.DA.HART;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// One instance serves one save. The fields hold state from Execute that the background thread
    /// and the property-change handler read later.
    /// </summary>
    public class SaveConfigurationOperation : OperationBase, IOperation, IDisposable
    {
        /// <summary>
        /// Logs the errors that the catch blocks in this class swallow. Those methods then carry on
        /// with partial results or fall back to defaults.
        /// </summary>
        readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        private ItemCollection _ItemCollection;
        /// <summary>
        /// Holds the full name of the item being saved, marker included. The background loop sets
        /// it before it strips the marker, so WriteCollectiontofile can still recover the curve
        /// index.
        /// </summary>
        private Item _CurvedItem;
        /// <summary>
        /// Staging buffer for element definitions. SortedCollection reorders it and
        /// UpdateItemCollection moves its contents into _ItemCollection, then clears it.
        /// </summary>
        private readonly List<ElementDefinition> itemSortedCollection = new List<ElementDefinition>();
        private string filePath = string.Empty;
        /// <summary>
        /// Curve marker most recently picked by GetMatrixDataNumber. GetCMCurvesSelectedItem
        /// appends it to every item inside the current matrix group.
        /// </summary>
        private string _curveNumber = string.Empty;
        /// <summary>
        /// Stays -1 unless Execute read "SensorIndexSP". Only then does ReadCollection switch the
        /// device's sensor index before each marked item.
        /// </summary>
        private int sensIndex = -1;
        /// <summary>
        /// Slave address chosen for sensor-specific reads. Because it is a field, it keeps the last
        /// address picked across items.
        /// </summary>
        private int refAddress = -1;
        private SaveOrRestoreWindow _ConfigWindow;
        private FileInfo fileInfo = null;
        /// <summary>
        /// Both addresses are read only on the non-service-port branch for type code 0x18. When
        /// either is zero, ReadCollection uses the device's default read.
        /// </summary>
        private int currentAddress = 0;
        private int otherSensorAddress = 0;

        /// <summary>
        /// Set by Dispose. The handler and the background thread check it so they stop touching the
        /// widget once the operation is torn down.
        /// </summary>
        private bool IsDisposed = false;
        /// <summary>
        /// Loaded lazily by GetModbusAddress on first use. If loading fails it stays null and a new
        /// load is tried on the next call.
        /// </summary>
        public ProLink.Core.Configuration.Configuration _ModbusConfiguration = null;

        public SaveConfigurationOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Execute method to request the device and write the response to device configuration file
        /// </summary>
        public override bool Execute()
        {
            // Sensor settings for the Gen5 branch are captured before any item is read, because
            // ReadCollection depends on sensIndex and the two slave addresses.
            if (this.Device.Identity.DeviceTypeCode == 0x18)//Gen5 Device
            {
                // In service-port, simulation or offline mode the sensor is chosen by writing an
                // index, so only that index is read here. Otherwise each sensor is reached through
                // its own slave address.
                if (Device.IsFeatureSetMatch("IsServicePort Or IsSimulation Or IsOffline"))
                    sensIndex = Device.ReadValue<int>("SensorIndexSP");
                else
                {
                    currentAddress = Device.ReadValue<int>("ModbusSlaveAddress");
                    otherSensorAddress = Device.ReadValue<UInt16>("OthrSensorModbusSlaveAddress");
                }
            }
            // When the configuration yields no items, nothing is saved and Execute returns true
            // without asking for a path.
            GetItemCollection();
            if (_ItemCollection.Count > 0)
            {
                // The save button stays disabled while the save runs. Each exit path enables it
                // again, or leaves that to the thread or the handler that finishes the work.
                IProLinkControl button = _DeviceWidget.GetControl("SaveButton");
                if (button != null)
                {
                    button.Enabled = false;
                }
                // An empty path means the dialog was cancelled. In that case the button is enabled
                // again and Execute returns true.
                filePath = this.GetSaveFilePath();
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    fileInfo = new FileInfo(filePath);

                    // Backup and transfer files go through SaveOrRestoreWindow. Every other
                    // extension is written as XML by StartDownLoadConfiguration.
                    if (System.IO.Path.GetExtension(filePath) == ".spare" || (System.IO.Path.GetExtension(filePath) == ".xfer"))
                    {
                        // Backup and transfer file names longer than 23 characters are refused
                        // here, including the extension. For three device codes the limit is 25
                        // characters for .spare or 24 for .xfer instead.
                        if (fileInfo.Name.Length > 23)
                        {
                            var CustommessageBoxText = string.Empty;
                            // Starts true for every type code except the three with their own
                            // limits. Those three are refused only if the switch below finds them
                            // over 25 characters for .spare or 24 for .xfer.
                            bool exceedStatus = (this.Device.Identity.DeviceTypeCode != 0x4c && this.Device.Identity.DeviceTypeCode != 0x52 && this.Device.Identity.DeviceTypeCode != 0x4f);
                            switch (this.Device.Identity.DeviceTypeCode)
                            {
                                // Device code 0x4e has its own message text, but the same
                                // 23-character limit applies to it.
                                case 0x4e:
                                    CustommessageBoxText = Device.ResourceProvider.GetString("FileLengthExceedsDescription_1600");
                                    break;
                                case 0x4c:
                                case 0x4f:
                                case 0x52:
                                    if ((fileInfo.Name.Length > 25 && System.IO.Path.GetExtension(filePath) == ".spare") || (fileInfo.Name.Length > 24 && System.IO.Path.GetExtension(filePath) == ".xfer"))
                                    {
                                        CustommessageBoxText = Device.ResourceProvider.GetString("FileLengthExceedsDescription_4700C");
                                        exceedStatus = true;
                                    }
                                    break;
                                default:
                                    CustommessageBoxText = Device.ResourceProvider.GetString("FileLengthExceedsDescription");
                                    break;
                            }
                            if (exceedStatus)
                            {
                                // The message joins a generic error line with the device-specific
                                // text chosen above. Execute then enables the button again and
                                // returns false, so nothing is written.
                                ProlinkMessageBox.Show(ProLink.Core.DeviceIdentity.stringProvider.GetString("FileLengthExceedsError") + "\n" + CustommessageBoxText, ProLink.Core.DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                                if (button != null)
                                {
                                    button.Enabled = true;
                                }
                                return false;
                            }
                        }

                        // The handler is attached before SaveConfigurationToComputer runs so that
                        // it catches the progress and completion notices raised during the save.
                        _ConfigWindow = new SaveOrRestoreWindow(this.Device, false, true);
                        _ConfigWindow._fileTransferOperation.PropertyChanged += new PropertyChangedEventHandler(_fileTransferOperation_PropertyChanged);
                        // A false return is reported on the UI dispatcher. The button is enabled
                        // again here, because the completion handler will not do it on this path.
                        if (!_ConfigWindow.SaveConfigurationToComputer(fileInfo, _DeviceWidget))
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                               () =>
                                               {
                                                   ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("FailedtoSaveToComputerCompletedStatusInfo"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                                               }
                                               ));

                            if (button != null)
                            {
                                button.Enabled = true;
                            }
                            return false;
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(filePath))
                    {
                        // The item-by-item read and write runs on a background thread, so Execute
                        // returns true at once. The thread itself enables the button again when it
                        // finishes.
                        Thread backGroundThread = new Thread(new ThreadStart(StartDownLoadConfiguration));
                        backGroundThread.IsBackground = true;
                        backGroundThread.Start();
                    }


                }
                else
                {
                    if (button != null)
                    {
                        button.Enabled = true;
                    }
                    return true;

                }

            }
            return true;
        }



        /// <summary>
        /// Reflects SaveOrRestoreWindow's transfer progress in the widget. While the transfer runs,
        /// it shows the progress bar and status text. When IsFileTransferOperationinProgress turns
        /// false, it hides them, shows the success message and enables the save button.
        /// </summary>
        void _fileTransferOperation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notices that arrive after Dispose are ignored, so the handler never touches a widget
            // that has been torn down.
            if (IsDisposed)
                return;
            var SaveDeviceConfigurationToPCProgressBar = _DeviceWidget.GetControl("SaveDeviceConfigurationToPCProgressBar");
            var _AddFileDetailsToList = _DeviceWidget.GetControl("SaveToComputerTransferStatus");
            if (e.PropertyName == "ProgressBarValue")
            {
                if (SaveDeviceConfigurationToPCProgressBar != null)
                {
                    var _downLoadConfigurationProgressBar = SaveDeviceConfigurationToPCProgressBar as ProLinkProgressBar;
                    if (_downLoadConfigurationProgressBar != null)
                    {
                        _downLoadConfigurationProgressBar.Visible = true;
                        // The value and status text are read back from the transfer operation
                        // rather than from the event arguments, which carry only the property
                        // name.
                        _downLoadConfigurationProgressBar.UpdateProgressBarValue(_ConfigWindow._fileTransferOperation.ProgressBarValue);
                    }
                }
                if (_AddFileDetailsToList != null)
                {
                    var _transferStatus = _AddFileDetailsToList as ProLinkStaticTextBlock;
                    if (_transferStatus != null)
                    {
                        _transferStatus.Visible = true;
                        _transferStatus.SetLabelText(_ConfigWindow._fileTransferOperation.ItemTransferStatus);
                    }
                }
            }
            if (e.PropertyName == "IsFileTransferOperationinProgress")
            {
                if (!_ConfigWindow._fileTransferOperation.IsFileTransferOperationinProgress)
                {
                    if (SaveDeviceConfigurationToPCProgressBar != null)
                    {
                        var _downLoadConfigurationProgressBar = SaveDeviceConfigurationToPCProgressBar as ProLinkProgressBar;
                        if (_downLoadConfigurationProgressBar != null)
                        {
                            _downLoadConfigurationProgressBar.Visible = false;
                        }
                    }
                    if (_AddFileDetailsToList != null)
                    {
                        var _transferStatus = _AddFileDetailsToList as ProLinkStaticTextBlock;
                        if (_transferStatus != null)
                        {
                            _transferStatus.Visible = false;
                        }
                    }

                    var saveButton = _DeviceWidget.GetControl("SaveButton");
                    if (saveButton != null)
                    {
                        // The message box is shown through the UI dispatcher because the transfer
                        // may raise this notice from another thread.
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                           () =>
                                           {
                                               ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("DownLoadConfigurationSucess"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                                           }
                                           ));

                        saveButton.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sets IsDisposed first, so a background loop still running sees it on its next check, and
        /// then detaches the handler from the transfer window.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                IsDisposed = true;
                if (_ConfigWindow != null)
                {
                    _ConfigWindow._fileTransferOperation.PropertyChanged -= _fileTransferOperation_PropertyChanged;
                    _ConfigWindow = null;
                }
                base.Dispose(isDisposable);
            }
        }

        private void StartDownLoadConfiguration()
        {
            int itemCount = 1;
            UInt16 index = 0x00;
            // The code assumes both controls exist. Later lines use them without a null check.
            var downLoadConfigurationProgressBar = _DeviceWidget.GetControl("DownloadConfigurationProgressBar") as ProLinkProgressBar;
            downLoadConfigurationProgressBar.UpdateProgressBarValue(0);
            var lbl = _DeviceWidget.GetControl("ProgressBarStatus") as LabelControl;
            XmlDeviceDataUpload _XmlDeviceDataUpload = new XmlDeviceDataUpload(Device, _DeviceWidget.ResourceProvider, filePath);

            // For the two MVBaseline operations, the wizard's buttons are locked during the save
            // and released at the end through SetButtonState.
            if (OperationDefinition.Value == "MVBaseline" || OperationDefinition.Value == "MVBaselineStep10")
            {
                SetButtonState(false);
            }
            if (_DeviceWidget.Device.IsFeatureEnabled("IsEDFeatureEnabled") || _DeviceWidget.Device.IsFeatureEnabled("ED"))
            {
                UInt16 value = 0;
                value = _DeviceWidget.Device.ReadValue<UInt16>("CurveConfigurationIndex");
                if (value != index)
                {
                    index = value;
                }
            }
            foreach (Item item in _ItemCollection)
            {
                if (IsDisposed)
                    return;
                UploadDownloadResultItemCollection result = null;
                // _CurvedItem takes the name before the marker is stripped. This order matters,
                // because WriteCollectiontofile needs the marker to set CurveIndex on each written
                // item.
                this._CurvedItem = new Item();
                this._CurvedItem.Name = item.Name;
                if (item.Name.Contains("//*CurveNumber"))
                {
                    string[] tempItem = item.Name.Split(new string[] { "//*CurveNumber" }, StringSplitOptions.RemoveEmptyEntries);
                    UInt16 writeIndex = Convert.ToUInt16(tempItem[1]);
                    if (Device.ReadValue<UInt16>("CurveConfigurationIndex") != writeIndex)
                    {
                        Device.Write("CurveConfigurationIndex", writeIndex);
                    }
                    // The stripped name is stored back into the shared Item, so later steps see
                    // only the plain data item name.
                    item.Name = tempItem[0];
                }
                this.ReadCollection(item, out result);

                this.WriteCollectiontofile(result, _XmlDeviceDataUpload, filePath);
                downLoadConfigurationProgressBar.Visible = true;
                // Progress is the share of items finished. For example, item 3 of 12 gives 3 / 12
                // × 100 = 25.
                var currentValue = (((double)(itemCount)) / (((double)_ItemCollection.Count))) * 100;

                downLoadConfigurationProgressBar.UpdateProgressBarValue((int)currentValue);

                // Checked again after the slow read and write, so the loop does not update labels
                // on a widget that was disposed in the meantime.
                if (IsDisposed)
                    return;
                this._DeviceWidget.ShowItem("ProgressBarStatus");
                lbl.SetLabelText("  " + string.Format(this._DeviceWidget.ResourceProvider.GetString("ProgressBarStatus"), itemCount, this._ItemCollection.Count));
                itemCount++;
            }
            if (!IsDisposed)
            {
                _DeviceWidget.Device.Write("CurveConfigurationIndex", index);
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                   () =>
                                   {
                                       ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("DownLoadConfigurationSucess"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                                   }
                                   ));

                if (OperationDefinition.Value == "MVBaseline" || OperationDefinition.Value == "MVBaselineStep10")
                {
                    SetButtonState(true);
                }
                downLoadConfigurationProgressBar.Visible = false;
                this._DeviceWidget.HideItem("ProgressBarStatus");
                var button = _DeviceWidget.GetControl("SaveButton");
                if (button != null)
                {
                    button.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Enables or disables the buttons of the MeterVerificationBaselineWizard widget, if it is
        /// open. On release, the flags passed depend on whether IsNewDevice is enabled and whether
        /// the operation is something other than MVBaselineStep10.
        /// </summary>
        public void SetButtonState(bool value)
        {
            IDeviceWidget widget = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            if (widget != null)
            {
                var meterVerificationBaselineWizard = widget.Widget as WizardWidget;
                if (meterVerificationBaselineWizard != null)
                {
                    if (value)
                    {
                        if (Device.IsFeatureEnabled("IsNewDevice") && OperationDefinition.Value != "MVBaselineStep10")
                        {
                            meterVerificationBaselineWizard.SetButtonState(true, true, false);
                        }
                        else
                        {
                            meterVerificationBaselineWizard.SetButtonState(true, false, true);
                        }
                    }
                    else
                    {
                        meterVerificationBaselineWizard.SetButtonState(false, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the configuration result to file using XMLDeviceDataUpload 
        /// </summary>
        /// <returns>
        /// Returns status of write operation as good, bad or uncertain.
        /// </returns>
        public StatusCode WriteCollectiontofile(UploadDownloadResultItemCollection itemResultCollection, XmlDeviceDataUpload _XmlDeviceDataUpload, string filePath)
        {
            // Converts one item's read results into upload items and writes them to the XML file.
            // Only results with a good status are kept. Each kept result gets its indexing
            // details, its sensor or curve index and a Modbus or HART address. Returns Bad if the
            // operation was disposed or nothing was kept.
            if (IsDisposed)
                return StatusCode.Bad;
            UploadDownloadResultItemCollection result = null;
            DiagnosticInfoCollection diagInfo = null;

            UploadDownloadItemCollection itemcollection = new UploadDownloadItemCollection();
            foreach (UploadDownloadResultItem item in itemResultCollection)
            {
                if (StatusCode.IsGood(item.Statuscode))
                {
                    // Values of the two password items are passed through
                    // EncryptionDecryption.Encrypt before they are stored. If that throws, the
                    // error is logged and the value is kept as it was.
                    if (item.ItemName.Contains("OfflineDisplayMenuPassword") || item.ItemName.Contains("ConstantBatchModePassword"))
                    {
                        try
                        {
                            if (item.Value != null)
                            {
                                item.Value = EncryptionDecryption.Encrypt(item.Value.ToString(), "");
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("Exception caught ProvingSettingMediator::WriteCollectionToFile:: " + ex.Message);
                        }
                    }
                    UploadDownloadItem tempItem = new UploadDownloadItem(item.ItemName, item.Value);
                    tempItem.IndexType = item.IndexType;
                    tempItem.IsIndexed = item.IsIndexed;
                    tempItem.IndexItemList = item.IndexItemList;
                    tempItem.IndexItemName = item.IndexItemName;
                    if (_CurvedItem != null && _CurvedItem.Name != null && _CurvedItem.Name.Contains("//*CurveNumber"))
                    {
                        string[] tempItem1 = _CurvedItem.Name.Split(new string[] { "//*CurveNumber" }, StringSplitOptions.RemoveEmptyEntries);
                        UInt16 index = Convert.ToUInt16(tempItem1[1]);
                        tempItem.ItemName = tempItem1[0];
                        tempItem.CurveIndex = tempItem1[1];
                    }
                    if (item.SensorIndex != null)
                    {
                        tempItem.SensorIndex = item.SensorIndex;
                    }
                    // IsHartOnly is a static flag on UploadDownloadItem and is set again for each
                    // item. The address style follows the device. Type code 60 with Modbus uses
                    // Modbus addresses, and other HART devices use command addresses. A device
                    // that has IsHartOnly but matches neither case gets no address.
                    if (this._DeviceWidget.Context.Device.IsFeatureEnabled("IsHartOnly"))
                    {
                        if ((this._DeviceWidget.Context.Device.Identity.DeviceTypeCode == 60) && (this._DeviceWidget.Context.Device.IsFeatureEnabled("IsModbus"))) // HART & Modbus case
                        {
                            UploadDownloadItem.IsHartOnly = false;
                            tempItem.Modbus = GetModbusAddress(tempItem.ItemName);
                        }
                        else if (this._DeviceWidget.Context.Device.IsFeatureEnabled("IsHart")) // Hart Only case
                        {
                            UploadDownloadItem.IsHartOnly = true;
                            tempItem.Modbus = GetHartAddress(tempItem.ItemName);
                        }
                    }
                    else //Regular case-Modbus only for most of the devices
                    {
                        UploadDownloadItem.IsHartOnly = false;
                        tempItem.Modbus = GetModbusAddress(tempItem.ItemName);
                    }
                    itemcollection.Add(tempItem);
                }
            }

            StatusCode status = StatusCode.Good;
            try
            {
                // An empty collection is reported as Bad without calling Write. If Write throws,
                // the exception is logged and the Good set before the call is returned.
                if (itemcollection.Count > 0)
                {
                    status = _XmlDeviceDataUpload.Write(itemcollection, out result, out diagInfo);
                }
                else
                    status = StatusCode.Bad;
            }
            catch (Exception ex)
            {
                log.Error("Exception Occured", ex);
            }


            return status;
        }
        /// <summary>
        /// Builds a HART address of the form "Cmd" + a three-digit command number + "Parm" + a
        /// two-digit position in the reply. For example, command "48" with the tag at reply index 3
        /// gives "Cmd048Parm03". It returns an empty string when there is no HART data source, no
        /// command section or no read command for the item.
        /// </summary>
        private string GetHartAddress(string ItemName)
        {
            string _ModbusAddress = string.Empty;
            string _commandValue = string.Empty;
            Section sectionElem = null;
            HartDataSource Source = ((ProLink.Core.Device)_DeviceWidget.Context.Device).DataSource as HartDataSource;
            if ((Source != null) && (Source._configuration.ContainsElement("commandSection")))
            {
                sectionElem = Source._configuration.GetSection("commandSection");
            }
            if (sectionElem != null)
            {
                // The item's read command comes from the HART configuration. Its element in the
                // command section is read both as a data item, for Number and Name, and as a
                // command definition, for the reply layout.
                HartParamInfo paramInfo = Source._configuration.GetReadCommandNameForItem(ItemName);
                if (paramInfo != null)
                {
                    HartDataItemDefinition item = sectionElem.GetElement(paramInfo.CommandName) as HartDataItemDefinition;
                    if (item.Number != null)
                    {
                        HartCommandDefinition commandDef = sectionElem.GetElement(paramInfo.CommandName) as HartCommandDefinition;
                        string parmValue = "0";
                        if (commandDef != null)
                        {
                            // The position is the tag's index in the normal reply. A tag found
                            // only in the extended reply takes the index of its group's parent
                            // tag. With no group, command "33" uses position 2, and any other
                            // command uses 0.
                            HartParameterTag tag = commandDef.Reply.Find(ItemName);
                            if (tag != null)
                            {
                                _commandValue = commandDef.Number;
                                parmValue = commandDef.Reply.IndexOf(tag).ToString();
                            }
                            else
                            {
                                HartParameterTag Exttag = commandDef.ExtendedReply.Find(ItemName);
                                if (Exttag != null)
                                {
                                    _commandValue = commandDef.Number;
                                    if (Exttag.Group != null)
                                    {
                                        HartParameterTag ExtParent = commandDef.Reply.Find(Exttag.Group);
                                        if (ExtParent != null)
                                            parmValue = commandDef.Reply.IndexOf(ExtParent).ToString();
                                    }
                                    else
                                        if (_commandValue == "33")
                                            parmValue = "2";
                                }
                            }

                        }
                        // A tag found in neither reply still produces an address. The command
                        // stays empty and becomes "000", so the result is "Cmd000Parm00".
                        _commandValue = _commandValue.PadLeft(3, '0');
                        parmValue = parmValue.PadLeft(2, '0');
                        _ModbusAddress = "Cmd" + _commandValue + "Parm" + parmValue;
                    }
                    else
                        _ModbusAddress = item.Name;
                }
            }
            return _ModbusAddress;
        }

        /// <summary>
        /// Maps a data item name to the Modbus address it is written to, for example "R0041" for
        /// holding register 41 or "C0007" for coil 7. An item of another location type gets the
        /// bare padded number, and an item not found in the dataItemSection gets an empty string.
        /// </summary>
        private string GetModbusAddress(string ItemName)
        {

            if (_ModbusConfiguration == null)
                LoadModbusConfiguration();
            string _ModbusAddress = string.Empty;
            Section sectionElem = null;
            if (_ModbusConfiguration != null && (_ModbusConfiguration.ContainsElement("dataItemSection")))
            {
                sectionElem = _ModbusConfiguration.GetSection("dataItemSection");
            }
            if (sectionElem != null)
            {

                ModbusDataItemDefinition item = sectionElem.GetElement(ItemName) as ModbusDataItemDefinition;

                if (item != null)
                {
                    #region ModbusDataItem
                    // Each indexed or wrapper item type is first followed through its "DataItem"
                    // property to the underlying ModbusDataItem. That item's write target
                    // (WriteItem, WriteRowItem, WriteColumnItem or, for alarms, SeverityItem) then
                    // supplies the address that is stored.
                    if (item.TypeOf == "ModbusIndexDataItem")
                    {
                        ModbusIndexDataItemDefinition _ModbusIndexDataItemDefinition = sectionElem.GetElement(ItemName) as ModbusIndexDataItemDefinition;
                        if (_ModbusIndexDataItemDefinition.ContainsElement("DataItem"))
                        {
                            ElementDefinition item1 = _ModbusIndexDataItemDefinition.GetElement("DataItem") as PropertyDefinition;
                            item = sectionElem.GetElement(item1.Value) as ModbusDataItemDefinition;
                            if (item.TypeOf == "ModbusDataItem" && item.ContainsElement("WriteItem"))
                            {

                                PropertyDefinition Command = item.GetElement("WriteItem") as PropertyDefinition;
                                item = sectionElem.GetElement(Command.Value) as ModbusDataItemDefinition;
                            }
                        }
                    }
                    #endregion

                    #region ModbusBitIndex
                    else if (item.TypeOf == "ModbusBitIndexDataItem")
                    {
                        ModbusBitIndexDataItemDefinition _ModbusBitIndexDataItem = sectionElem.GetElement(ItemName) as ModbusBitIndexDataItemDefinition;
                        if (_ModbusBitIndexDataItem.ContainsElement("WriteItem"))
                        {
                            PropertyDefinition Command = _ModbusBitIndexDataItem.GetElement("WriteItem") as PropertyDefinition;
                            item = sectionElem.GetElement(Command.Value) as ModbusDataItemDefinition;
                        }
                    }
                    #endregion

                    #region ModbusMultiIndexDataItem
                    else if (item.TypeOf == "ModbusMultiIndexDataItem")
                    {
                        ModbusMultiIndexDataItemDefinition _ModbusMultiIndexDataItem = sectionElem.GetElement(ItemName) as ModbusMultiIndexDataItemDefinition;
                        if (_ModbusMultiIndexDataItem.ContainsElement("DataItem"))
                        {
                            PropertyDefinition Command = _ModbusMultiIndexDataItem.GetElement("DataItem") as PropertyDefinition;
                            item = sectionElem.GetElement(Command.Value) as ModbusDataItemDefinition;
                            if (item.TypeOf == "ModbusDataItem" && item.ContainsElement("WriteItem"))
                            {
                                PropertyDefinition cmd3 = item.GetElement("WriteItem") as PropertyDefinition;
                                item = sectionElem.GetElement(cmd3.Value) as ModbusDataItemDefinition;
                            }
                            else if (item.TypeOf == "ModbusDataItem" && item.ContainsElement("WriteRowItem"))
                            {
                                PropertyDefinition cmd4 = item.GetElement("WriteRowItem") as PropertyDefinition;
                                item = sectionElem.GetElement(cmd4.Value) as ModbusDataItemDefinition;
                            }
                            else if (item.TypeOf == "ModbusDataItem" && item.ContainsElement("WriteColumnItem"))
                            {
                                PropertyDefinition cmd5 = item.GetElement("WriteColumnItem") as PropertyDefinition;
                                item = sectionElem.GetElement(cmd5.Value) as ModbusDataItemDefinition;
                            }
                        }
                    }
                    #endregion

                    #region ModbusAlarmIndexedDataItem
                    else if (item.TypeOf == "ModbusAlarmIndexedDataItem")
                    {
                        ModbusAlarmIndexedDataItemDefinition _ModbusMultiIndexDataItem = sectionElem.GetElement(ItemName) as ModbusAlarmIndexedDataItemDefinition;
                        if (_ModbusMultiIndexDataItem.ContainsElement("DataItem"))
                        {
                            PropertyDefinition Command = _ModbusMultiIndexDataItem.GetElement("DataItem") as PropertyDefinition;
                            item = sectionElem.GetElement(Command.Value) as ModbusDataItemDefinition;
                            if (item.TypeOf == "ModbusDataItem" && item.ContainsElement("SeverityItem"))
                            {
                                PropertyDefinition cmd3 = item.GetElement("SeverityItem") as PropertyDefinition;
                                item = sectionElem.GetElement(cmd3.Value) as ModbusDataItemDefinition;
                            }
                        }
                    }
                    #endregion

                    #region ModbusMultiDataItem
                    else if (item.TypeOf == "ModbusMultiDataItem")
                    {
                        ModbusMultiDataItemDefinition _ModbusMultiDataItemDefinition = sectionElem.GetElement(ItemName) as ModbusMultiDataItemDefinition;
                        if (_ModbusMultiDataItemDefinition.ContainsElement("DataItem"))
                        {
                            PropertyDefinition item1 = _ModbusMultiDataItemDefinition.GetElement("DataItem") as PropertyDefinition;
                            item = sectionElem.GetElement(item1.Value) as ModbusDataItemDefinition;
                            if (item.TypeOf == "ModbusDataItem" && item.ContainsElement("WriteItem"))
                            {
                                PropertyDefinition Command = item.GetElement("WriteItem") as PropertyDefinition;
                                item = sectionElem.GetElement(Command.Value) as ModbusDataItemDefinition;
                            }
                        }
                    }
                    #endregion

                    #region ModbusDataItem
                    else if (item.TypeOf == "ModbusDataItem")
                    {
                        // A plain ModbusDataItem uses the first write target present, checked in
                        // the order WriteItem, WriteRowItem, WriteColumnItem. With none of them,
                        // its own address is used.
                        if (item.ContainsElement("WriteItem"))
                        {
                            PropertyDefinition Command = item.GetElement("WriteItem") as PropertyDefinition;
                            item = sectionElem.GetElement(Command.Value) as ModbusDataItemDefinition;
                        }
                        else if (item.ContainsElement("WriteRowItem"))
                        {
                            PropertyDefinition Command = item.GetElement("WriteRowItem") as PropertyDefinition;
                            item = sectionElem.GetElement(Command.Value) as ModbusDataItemDefinition;
                        }
                        else if (item.ContainsElement("WriteColumnItem"))
                        {
                            PropertyDefinition Command = item.GetElement("WriteColumnItem") as PropertyDefinition;
                            item = sectionElem.GetElement(Command.Value) as ModbusDataItemDefinition;
                        }
                    }
                    #endregion

                    if (item != null)
                    {
                        _ModbusAddress = item.Address.ToString();
                        // Addresses are padded to four digits before the type letter is added. For
                        // example, 41 becomes "0041", and then "R0041" for a holding register.
                        _ModbusAddress = _ModbusAddress.PadLeft(4, '0');
                        if (item.LocationType.ToString() == "HoldingRegister")
                        {
                            _ModbusAddress = "R" + _ModbusAddress;
                        }
                        else if (item.LocationType.ToString() == "Coil")
                        {
                            _ModbusAddress = "C" + _ModbusAddress;
                        }
                    }
                }
            }
            return _ModbusAddress;
        }

        /// <summary>
        /// Loads the Modbus configuration of the device's first serial RTU or ASCII data source. If
        /// no such source exists, First throws. That exception is logged and swallowed, and
        /// _ModbusConfiguration stays null.
        /// </summary>
        private void LoadModbusConfiguration()
        {
            try
            {
                string mbSourceFileName = null;
                if (_DeviceWidget.Context.Device.Identity != null)
                {
                    DeviceDefinition deviceDef = DeviceRegistry.Configuration.GetDeviceDefinition(_DeviceWidget.Context.Device.Identity);
                    mbSourceFileName = (from IConfigurationElement item in deviceDef.DataSources.Children
                                        where item.Name == "galravio.modbus.serial.rtu" || item.Name == "galravio.modbus.serial.ascii"
                                        select new { Name = item.Name }).First().Name;

                    if (mbSourceFileName != null)
                    {
                        _ModbusConfiguration = new ProLink.Core.Configuration.Configuration();
                        DataSourceDefinition dataSourceDefinition = deviceDef.GetDataSource(mbSourceFileName);
                        _ModbusConfiguration.Load(dataSourceDefinition.ConfigurationPath);
                    }

                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Reads the value of the given item from the device.
        /// </summary>
        /// <param name="item">Item whose value is to be read from device</param>
        /// <param name="result">Collection receiving the item value results</param>
        /// <returns>
        /// Returns status of the read operation.
        /// </returns>
        public StatusCode ReadCollection(Item item, out UploadDownloadResultItemCollection result)
        {
            string SensorIndex = string.Empty;
            ItemCollection thisItemCollection = new ItemCollection();
            result = new UploadDownloadResultItemCollection();

            if (item.Name.Contains("SensorIndexNumber"))
            {
                // Example: "FlowSensorIndexNumber1" splits into "Flow" and "1". The name becomes
                // "Flow", and sensor 1 is selected before the read.
                string[] tempItem = item.Name.Split(new string[] { "SensorIndexNumber" }, StringSplitOptions.RemoveEmptyEntries);
                if (tempItem.Length > 1)
                {
                    item.Name = tempItem[0];
                    if (sensIndex != -1)
                    {
                        // The device's sensor index is written only when it differs from the last
                        // one set. sensIndex is then updated, so a run of items for the same
                        // sensor needs one write.
                        if (sensIndex.ToString() != tempItem[1])
                        {
                            Device.Write("SensorIndexSP", tempItem[1]);
                            int.TryParse(tempItem[1], out sensIndex);
                        }
                    }
                    SensorIndex = tempItem[1];
                }
            }

            DataItemDefinition dataItem = this.Device.GetDataItemDefinition(item.Name);

            if (dataItem == null)
            {
                return StatusCode.Bad;
            }

            // Linear and Matrix indexed items put their per-index values in result before the
            // item's own read. Any other index type adds nothing here.
            if (dataItem.IsIndexed)
            {
                if (dataItem.IndexType == "Linear")
                {
                    LinearIndexRead(dataItem, ref result);
                }
                else if (dataItem.IndexType == "Matrix")
                {
                    MatrixIndexRead(dataItem, ref result);
                }
            }


            Item thisItem = new Item(item.Name);
            thisItemCollection.Add(thisItem);

            ItemValueResultCollection itemValueResultCollection = new ItemValueResultCollection();

            DiagnosticInfoCollection diagInfo = null;
            StatusCode status = StatusCode.Bad;
            // Picks the slave address. Sensor "0" or "1" maps to the current address when the
            // device's own sensor index is the same, and to the other sensor's address when it is
            // not. With any other sensor index, the earlier refAddress is kept. While refAddress
            // is still -1, no read is made, status stays Bad and result gets no value from the
            // read.
            if (currentAddress != 0 && otherSensorAddress != 0)
            {
                if (SensorIndex == "0")
                {
                    if (this.Device.Identity.sensorIndex == "0")
                        refAddress = currentAddress;
                    else
                        refAddress = otherSensorAddress;
                }
                if (SensorIndex == "1")
                {
                    if (this.Device.Identity.sensorIndex == "1")
                        refAddress = currentAddress;
                    else
                        refAddress = otherSensorAddress;
                }
                if (refAddress != -1)
                    status = Device.Read(new OperationContext(), thisItemCollection, out  itemValueResultCollection, out diagInfo, refAddress);
            }
            else
                status = Device.Read(new OperationContext(), thisItemCollection, out  itemValueResultCollection, out diagInfo);

            foreach (ItemValueResult valueResult in itemValueResultCollection)
            {
                var item1 = new UploadDownloadResultItem(valueResult.Name, valueResult.Value, valueResult.StatusCode);
                item1.SensorIndex = SensorIndex;
                result.Add(item1);
            }

            return status;
        }

        /// <summary>
        /// Reads values in MatrixIndex and adds them to the result collection
        /// </summary>
        /// <param name="dataItem">Indexed data item definition</param>
        /// <param name="result">Collection receiving the read values</param>
        private void MatrixIndexRead(DataItemDefinition dataItem, ref UploadDownloadResultItemCollection result)
        {
            // For each row and then each column, the index variables are set before the value is
            // read. Both bounds exclude the maximum, so rows 0 to 3 give rows 0, 1 and 2. Each
            // result is named after the item with the row and column numbers appended, for example
            // "Item12" for row 1, column 2.
            for (int i = dataItem.RowMinIndex; i < dataItem.RowMaxIndex; i++)
            {

                Device.Write(dataItem.RowIndexVariable, i);
                for (int j = dataItem.ColMinIndex; j < dataItem.ColMaxIndex; j++)
                {
                    Device.Write(dataItem.ColIndexVariable, j);
                    object readValue = null;
                    Device.Read(dataItem.Name, out readValue);
                    var writedItem = new UploadDownloadResultItem(dataItem.Name + i.ToString() + j.ToString(), readValue);
                    writedItem.IndexItemList.Add(new IndexedItem(dataItem.RowIndexVariable, i));
                    writedItem.IndexItemList.Add(new IndexedItem(dataItem.ColIndexVariable, j));
                    writedItem.IndexType = IndexType.Matrix;
                    writedItem.IndexItemName = dataItem.Name;
                    writedItem.IsIndexed = true;
                    result.Add(writedItem);
                }
            }
        }

        /// <summary>
        /// Reads values in LinearIndex and adds them to the result collection
        /// </summary>
        /// <param name="dataItem">Indexed data item definition</param>
        /// <param name="itemCollection">Collection receiving the read values</param>
        private void LinearIndexRead(DataItemDefinition dataItem, ref UploadDownloadResultItemCollection itemCollection)
        {
            // Sets the row index variable to each value from RowMinIndex up to, but not including,
            // RowMaxIndex, and reads the item at each step. The results are named, for example,
            // "Item0", "Item1" and so on.
            for (int i = dataItem.RowMinIndex; i < dataItem.RowMaxIndex; i++)
            {
                Device.Write(dataItem.RowIndexVariable, i);
                object readValue = null;
                Device.Read(dataItem.Name, out readValue);

                var writedItem = new UploadDownloadResultItem(dataItem.Name + i.ToString(), readValue);
                writedItem.IndexItemList.Add(new IndexedItem(dataItem.RowIndexVariable, i));
                writedItem.IndexType = IndexType.Linear;
                writedItem.IndexItemName = dataItem.Name;
                writedItem.IsIndexed = true;
                itemCollection.Add(writedItem);//Set the value 
            }
        }


        /// <summary>
        /// Rebuilds _ItemCollection from the top-level elements of uploadDownloadSection. If the
        /// section is missing, the list stays empty and Execute saves nothing.
        /// </summary>
        private void GetItemCollection()
        {
            _ItemCollection = new ItemCollection();
            try
            {
                Section sectionElem = ((ProLink.Core.Device)this.Device.Context.Device).NDDADeviceConfiguration.GetSection("uploadDownloadSection");
                if (sectionElem == null)
                    return;
                foreach (ElementDefinition elementDefinition in ((ConfigurationElement)sectionElem).Children.OfType<ElementDefinition>())
                {
                    // Taken together, the two tests work like this. Gen5 devices and type codes
                    // 0x4c and 0x52 need IncludeIf to be empty, or both to match the feature set
                    // and have its protocol feature enabled. Other devices need IncludeIf to be
                    // empty or to match the feature set.
                    if (Device.IsGen5Device || this.Device.Identity.DeviceTypeCode == 0x4c || this.Device.Identity.DeviceTypeCode == 0x52 ||
                        string.IsNullOrEmpty(elementDefinition.IncludeIf) ||
                        Device.Context.Device.IsFeatureSetMatch(elementDefinition.IncludeIf))
                    {
                        if ((!Device.IsGen5Device && this.Device.Identity.DeviceTypeCode != 0x4c && this.Device.Identity.DeviceTypeCode != 0x52) ||
                            ((string.IsNullOrEmpty(elementDefinition.IncludeIf) ||
                            (Device.Context.Device.IsFeatureSetMatch(elementDefinition.IncludeIf)) &&
                            (Device.IsProtocolFeatureEnabled(elementDefinition.IncludeIf)))))
                        {
                            this.AddItem(elementDefinition);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
        /// <summary>
        /// Walks one configuration element. UpDownItem children that pass the filters are staged in
        /// itemSortedCollection, which is re-sorted after each child and moved into _ItemCollection
        /// at the end. UpDownGroup children are handled recursively, and matrix groups go through
        /// GetCMCurvesSelectedItem with a curve marker.
        /// </summary>
        public void AddItem(ElementDefinition elementDefinition)
        {
            try
            {
                foreach (ElementDefinition child in elementDefinition.Children.OfType<ElementDefinition>())
                {
                    if (child.TypeOf == "UpDownGroup")
                    {
                        // Other devices skip a group when its IncludeIf is not blank and does not
                        // match the feature set, or when its protocol feature is disabled. Gen5
                        // devices and type code 0x4c check only the protocol feature.
                        if (!Device.IsGen5Device && this.Device.Identity.DeviceTypeCode != 0x4c)
                        {
                            if (((string.IsNullOrWhiteSpace(child.IncludeIf) ||
                                !Device.IsFeatureSetMatch(child.IncludeIf)) && !string.IsNullOrWhiteSpace(child.IncludeIf)) ||
                                !Device.IsProtocolFeatureEnabled(child.IncludeIf))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (!Device.IsProtocolFeatureEnabled(child.IncludeIf))
                                continue;
                        }

                        if (child.Name == "MatrixData_1" || child.Name == "UpperMatrix" || child.Name == "CMLowerMatrix" || child.Name == "MatrixData_2" || child.Name == "MatrixData_3" || child.Name == "MatrixData_4"
                          || child.Name == "MatrixData_5" || child.Name == "MatrixData_6")
                        {
                            _curveNumber = GetMatrixDataNumber(child.Name);
                            foreach (ElementDefinition child1 in child.Children.OfType<ElementDefinition>())
                            {
                                if (Device.IsGen5Device || this.Device.Identity.DeviceTypeCode == 0x4c)
                                {
                                    GetCMCurvesSelectedItem(this._ItemCollection, child1);
                                }
                                else if ((string.IsNullOrEmpty(child1.IncludeIf) || _DeviceWidget.Context.Device.IsFeatureSetMatch(child1.IncludeIf)))
                                {
                                    if (this._DeviceWidget.Context.Device.IsProtocolFeatureEnabled(child1.IncludeIf))
                                    {
                                        GetCMCurvesSelectedItem(this._ItemCollection, child1);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Items staged so far are moved to _ItemCollection before recursion,
                            // so that the group's items come after them in the list.
                            UpdateItemCollection(itemSortedCollection);
                            this.AddItem(child);
                        }
                    }
                    if (child.TypeOf == "UpDownItem")
                    {
                        if (!Device.IsGen5Device && this.Device.Identity.DeviceTypeCode != 0x4c && this.Device.Identity.DeviceTypeCode != 0x52)
                        {
                            // The sensor marker is added to the definition's name itself, and the
                            // duplicate check below uses the marked name. ReadCollection later
                            // splits it off again.
                            if (child.SensorIndex != null)
                                child.Name = child.Name + "SensorIndexNumber" + child.SensorIndex;
                            // The same as skipping when IncludeIf is not blank and does not match
                            // the feature set. A blank IncludeIf always passes.
                            if ((string.IsNullOrWhiteSpace(child.IncludeIf) ||
                                !Device.IsFeatureSetMatch(child.IncludeIf)) && !string.IsNullOrWhiteSpace(child.IncludeIf))
                            {
                                continue;
                            }
                            // The duplicate check looks only at names already moved into
                            // _ItemCollection, not at those still waiting in itemSortedCollection.
                            if (!_ItemCollection.Contains(child.Name))
                            {
                                if (!string.IsNullOrEmpty(child.Label))
                                {
                                    child.Label = _DeviceWidget.Context.ResourceProvider.GetString(child.Label);
                                }
                                itemSortedCollection.Add(child);
                            }
                        }
                        else
                        {
                            if (!Device.IsProtocolFeatureEnabled(child.IncludeIf))
                                continue;
                            if (!_ItemCollection.Contains(child.Name))
                            {
                                if (!string.IsNullOrEmpty(child.Label))
                                {
                                    child.Label = _DeviceWidget.Context.ResourceProvider.GetString(child.Label);
                                }
                                itemSortedCollection.Add(child);
                            }
                        }
                    }
                    SortedCollection(itemSortedCollection);
                }
                UpdateItemCollection(itemSortedCollection);
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }



        /// <summary>
        /// Adds the current curve marker to the name of each UpDownItem in a matrix group,
        /// recursing into nested groups, and stages the item unless that marked name is already
        /// listed. The marker is written back into the definition's Name.
        /// </summary>
        private void GetCMCurvesSelectedItem(ItemCollection _ItemCollection, ElementDefinition uploadDownloadItemInfo)
        {
            if (uploadDownloadItemInfo.TypeOf == "UpDownItem")
            {
                ItemValue item2 = new ItemValue();
                item2.Name = uploadDownloadItemInfo.Name + _curveNumber;
                if (!_ItemCollection.Contains(item2.Name))
                {
                    uploadDownloadItemInfo.Name = item2.Name;
                    if (!string.IsNullOrEmpty(uploadDownloadItemInfo.Label))
                    {
                        uploadDownloadItemInfo.Label = _DeviceWidget.Context.ResourceProvider.GetString(uploadDownloadItemInfo.Label);
                    }
                    itemSortedCollection.Add(uploadDownloadItemInfo);
                    SortedCollection(itemSortedCollection);
                }
            }
            else if (uploadDownloadItemInfo.TypeOf == "UpDownGroup")
            {
                // The buffer is flushed before and after a nested group, so the group's items stay
                // together in _ItemCollection.
                UpdateItemCollection(itemSortedCollection);
                foreach (ElementDefinition childDef in uploadDownloadItemInfo.Children.OfType<ElementDefinition>())
                {
                    GetCMCurvesSelectedItem(this._ItemCollection, childDef);
                }
                UpdateItemCollection(itemSortedCollection);
            }
        }
        /// <summary>
        /// Moves every staged definition into _ItemCollection as a new Item, keeping order, then
        /// clears the buffer for the next batch.
        /// </summary>
        private void UpdateItemCollection(List<ElementDefinition> itemSortedCollection)
        {
            foreach (ElementDefinition elem in itemSortedCollection)
            {
                _ItemCollection.Add(new Item(elem.Name));
            }
            itemSortedCollection.Clear();
        }
        /// <summary>
        /// Moves the staged items whose data item definition has IsUploadSort to the end of the
        /// list, in Label order, while the rest keep their order at the front. Example: [A (sort,
        /// label "b"), B (no sort), C (sort, label "a")] becomes [B, C, A]. OrderBy takes its
        /// snapshot on first enumeration, so the list can be edited inside the loop.
        /// </summary>
        private void SortedCollection(List<ElementDefinition> itemSortedCollection)
        {
            try
            {
                foreach (ElementDefinition n in itemSortedCollection.OrderBy(n => n.Label).Where(n => ((_DeviceWidget.Context.Device.GetDataItemDefinition(n.Name)) != null) && (_DeviceWidget.Context.Device.GetDataItemDefinition(n.Name).IsUploadSort)))
                {
                    if (itemSortedCollection.Contains(n))
                    {
                        itemSortedCollection.Remove(n);
                        itemSortedCollection.Add(n);
                    }
                }
            }
            catch (System.Exception ex)
            {
                log.Error("Failed to sort the collection---UpLoad/DownLoad", ex);
            }
        }


        /// <summary>
        /// Maps MatrixData_1 through MatrixData_6 to curve markers 0 through 5. For any other name,
        /// such as UpperMatrix or CMLowerMatrix, _curveNumber keeps its previous value, which is
        /// empty before the first match.
        /// </summary>
        private string GetMatrixDataNumber(string _itemName)
        {
            switch (_itemName)
            {
                case "MatrixData_1":
                    _curveNumber = "//*CurveNumber0";
                    break;
                case "MatrixData_2":
                    _curveNumber = "//*CurveNumber1";
                    break;
                case "MatrixData_3":
                    _curveNumber = "//*CurveNumber2";
                    break;
                case "MatrixData_4":
                    _curveNumber = "//*CurveNumber3";
                    break;
                case "MatrixData_5":
                    _curveNumber = "//*CurveNumber4";
                    break;
                case "MatrixData_6":
                    _curveNumber = "//*CurveNumber5";
                    break;
            }
            return _curveNumber;
        }

        /// <summary>
        /// Shows the dialog for selecting configuration file.
        /// </summary>
        /// <returns>Returns file path selected</returns>
        private string GetSaveFilePath()
        {
            string filePath = string.Empty;
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.DefaultExt = "pcfg";
            // Only Gen5 devices and type codes 0x4c and 0x52 offer the backup (.spare) and
            // transfer (.xfer) formats that Execute routes to SaveOrRestoreWindow.
            if (this.Device.IsGen5Device || this.Device.Identity.DeviceTypeCode == 0x4c || this.Device.Identity.DeviceTypeCode == 0x52)
            {
                saveFileDialog.Filter = "Configuration files (*.pcfg)|*.pcfg|Backup files (*.spare)|*.spare|Transfer files(*.xfer)|*.xfer|Text files (*.txt)|*.txt|All files (*.*)|*.*";
            }
            else
            {
                saveFileDialog.Filter = "Configuration files (*.pcfg)|*.pcfg|Text files (*.txt)|*.txt|All files (*.*)|*.*";
            }
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Title = "Save As";
            // The default file name is the localized device name with each run of characters
            // outside letters, digits and spaces replaced by "_". For example, "Model-X (2)"
            // becomes "Model_X _2_".
            saveFileDialog.FileName = System.Text.RegularExpressions.Regex.Replace(_DeviceWidget.ResourceProvider.GetString(this.Device.DeviceName), "[^a-zA-Z0-9 ]+", "_"); //Replacing Invalid filename with the specific character; _
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                filePath = saveFileDialog.FileName.ToString();
                if (System.IO.Path.GetExtension(filePath) == ".pcfg")
                {
                    // For the three known extensions, the path is passed through
                    // AppendFileExtension with its matching extension. Other extensions are
                    // returned as chosen.
                    ProLink.Core.Util.FileHelper.AppendFileExtension(".pcfg", ref filePath);
                }
                else if (System.IO.Path.GetExtension(filePath) == ".spare")
                {
                    ProLink.Core.Util.FileHelper.AppendFileExtension(".spare", ref filePath);
                }
                else if (System.IO.Path.GetExtension(filePath) == ".xfer")
                {
                    ProLink.Core.Util.FileHelper.AppendFileExtension(".xfer", ref filePath);
                }
            }
            else
            {
                return string.Empty;
            }
            // After a confirmed choice, the current directory is set back to the application path,
            // because the dialog can change it and other code may rely on relative paths.
            System.IO.Directory.SetCurrentDirectory(ProLink.Core.Util.ProLinkPath.ApplicationPath);

            saveFileDialog.Dispose();
            return filePath;
        }

    }
}
