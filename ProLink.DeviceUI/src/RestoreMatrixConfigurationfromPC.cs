/*
 * Restores a matrix configuration from a .matrix file the user picks on the computer. Execute
 * shows the file dialog. For one device type with the right features, it first copies the file to
 * the device through the restore window's file transfer, then restores when that transfer's
 * PropertyChanged reports completion. Every other device restores on a separate STA thread in
 * LoadData. Progress and status controls are shown during the transfer and hidden when it ends.
 * The outcome appears in a message box on the application's UI thread, and Dispose removes the
 * transfer handler.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using ExcelDataReader;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

using System.Windows.Threading;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Restore Configuration from Computer Operation
    /// </summary>
    public partial class RestoreMatrixConfigurationfromPC : OperationBase, IOperation
    {
        /// <summary>
        /// Created in Execute's transfer branch or in LoadData; the PropertyChanged handler and
        /// Dispose read it.
        /// </summary>
        private SaveOrRestoreWindow _ConfigWindow;
        /// <summary>
        /// The chosen file, set before the transfer or the loading thread starts. The completion
        /// handler acts only when it is non-null.
        /// </summary>
        FileInfo fileInfo;
        /// <summary>
        /// Set by the widget's WidgetClosed event, which Execute subscribes to.
        /// </summary>
        bool windowClosed = false;

        public RestoreMatrixConfigurationfromPC(ProLink.Core.Client.IDeviceWidget DeviceDataConfiguration): base(DeviceDataConfiguration)
        {

        }

        private void Widget_WidgetClosed(object source, EventArgs ev)
        {
            windowClosed = true;
        }

        /// <summary>
        /// Executes the operation for Configuration files
        /// </summary>
        /// <remarks>
        /// Immplemention of system.Windows.FOrms.OpenFileDialog
        /// </remarks>
        public override bool Execute()
        {
            // The handler is added on every Execute call.
            _DeviceWidget.Widget.WidgetClosed += Widget_WidgetClosed;
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.DefaultExt = "*.*";
            openFileDialog.Filter = "CM Matrix files (*.matrix)|*.matrix|All files (*.*)|*.*";

            // Passes the dialog through the settings helper, keyed by the widget name. After OK,
            // DialogPathUpdate stores the chosen path under the same name.
            openFileDialog = ProLinkSettings.CreateOrSaveDialogPath(openFileDialog, _DeviceWidget.Name, null) as System.Windows.Forms.OpenFileDialog;

            Nullable<System.Windows.Forms.DialogResult> result = openFileDialog.ShowDialog();
            

            // Cancel or closing the dialog skips everything, and Execute still returns true.
            if (result == System.Windows.Forms.DialogResult.OK) // Test result.
            {
                fileInfo = new FileInfo(openFileDialog.FileName);
                ProLinkSettings.DialogPathUpdate(_DeviceWidget.Name, openFileDialog.FileName.ToString());
               

                // The extension comparison is exact and case-sensitive, so FILE.MATRIX gets the
                // unknown-file warning and Execute returns false.
                if (fileInfo.Extension == ".matrix")
                {
                    // Only type code 70 without IS5700RS485Rev1_0, but with IsModbus and
                    // IsSDCardValid, takes the copy-first route.
                    if ((Device.Identity.DeviceTypeCode == 70 && (!Device.IsFeatureEnabled("IS5700RS485Rev1_0"))&& (Device.IsFeatureEnabled("IsModbus"))&& (Device.IsFeatureEnabled("IsSDCardValid"))))                     
                    {
                        _ConfigWindow = new SaveOrRestoreWindow(Device, true, true);
                        // Subscribing before WriteFile means no progress or completion change
                        // raised during the copy is missed.
                        _ConfigWindow._fileTransferOperation.PropertyChanged +=_fileTransferOperation_PropertyChanged;
                        // Copies the local file, by name and byte length, into the device's
                        // a:\Config folder. The restore itself happens in the handler once the
                        // copy completes.
                        _ConfigWindow._fileTransferOperation.WriteFile("a:\\Config",fileInfo.Name,fileInfo.FullName, (uint)fileInfo.Length);
                    }
                    else
                    {
                        var matrixConfigurationtoPC = new Thread(LoadData);
                        // STA is required because LoadData creates a SaveOrRestoreWindow, and WPF
                        // windows can only be created on STA threads.
                        matrixConfigurationtoPC.SetApartmentState(ApartmentState.STA);
                        matrixConfigurationtoPC.Start();
                    }

                }
                else
                {
                    ProlinkMessageBox.Show(DeviceIdentity.stringProvider.GetString("SaveConfigurationUnknownFile"), DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Maps a data type name, ignoring case, to a length and a Modbus read item name. For
        /// example, Float gives 4 and ModbusFloatValue. The 32- and 24-bit types give 3 with an
        /// empty name, and unknown names keep the defaults 2 and ModbusUInt16Value. A null type
        /// throws on ToLower.
        /// </summary>
        private int GetDataTypeValue(string DataType,out string readitemname)
        {
            readitemname = "ModbusUInt16Value";
            int lengthValue = 2;
            switch (DataType.ToLower())
            {
                case "int16":
                case "uint16":
                    {
                        lengthValue = 2;
                        readitemname = "ModbusUInt16Value";
                        break;
                    }
                case "int32":
                case "uint32":
                case "int24":
                case "uint24":
                    {
                        lengthValue = 3;
                        readitemname = "";
                        break;
                    }

                case "float":
                    {
                        lengthValue = 4;
                        readitemname = "ModbusFloatValue";
                        break;
                    }

                case "bool":
                case "byte":
                    {
                        lengthValue = 1;
                        readitemname = "ModbusCoilValue";
                        break;
                    }
                default:
                    break;
            }
            return lengthValue;

        }

        /// <summary>
        /// Progress changes drive the bar and the status text; the completion flag hides them and
        /// then triggers the restore.
        /// </summary>
        private void _fileTransferOperation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var deviceControl = _DeviceWidget.GetControl("SaveNloadCurveToAFile");

            var statusString = _DeviceWidget.GetControl("SaveorLoadMatrixConfigurationStatus");
            if (e.PropertyName == "ProgressBarValue")
            {
                if (deviceControl != null)
                {
                    ProLinkProgressBar tp = deviceControl as ProLinkProgressBar;
                    if (tp != null)
                    {
                        tp.Visible = true;
                        // Each progress change publishes MatrixBtnDisabled again, keeping the
                        // matrix buttons off throughout the transfer.
                        _DeviceWidget.PublishState("MatrixBtnDisabled");

                        tp.UpdateProgressBarValue(_ConfigWindow._fileTransferOperation.ProgressBarValue);
                    }
                }
                if (statusString != null)
                {
                    ProLinkStaticTextBlock tpblock = statusString as ProLinkStaticTextBlock;
                    if (tpblock != null)
                    {
                        tpblock.Visible = true;
                        tpblock.SetLabelText(_ConfigWindow._fileTransferOperation.ItemTransferStatus);
                    }
                }
            }

            // Acts only when the flag has turned true and a file has been chosen.
            if (e.PropertyName == "IsFileTransferOperationcompleted" && _ConfigWindow._fileTransferOperation.IsFileTransferOperationcompleted && fileInfo !=null)
            {
                // Waits five seconds on the thread that raised the event before hiding the
                // controls and restoring.
                System.Threading.Thread.Sleep(5000);
                if (deviceControl != null) 
                {
                    ProLinkProgressBar tp = deviceControl as ProLinkProgressBar;
                    if (tp != null)
                    {
                        tp.Visible = false;
                        if (_DeviceWidget != null)
                        {
                            _DeviceWidget.PublishState("MatrixBtnEnabled");
                        }
                    }
                }

                if(statusString != null)
                {
                    ProLinkStaticTextBlock tpblock = statusString as ProLinkStaticTextBlock;
                    if (tpblock != null)
                    {
                        tpblock.Visible = false;
                    }


                }
                if(_ConfigWindow != null  && _DeviceWidget != null)
                {
                    // Restores from the local copy of the file. Message boxes go through the
                    // application Dispatcher so they run on its UI thread, and Invoke waits until
                    // the user closes them.
                    if(!_ConfigWindow.RestoreConfigurationFromComputer(fileInfo))
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("CMCurveFailedtoRestoreToComputerCompleted"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error); }));
                    }
                    else
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("CMMatrixRestoreToComputerCompletedStatusInfo"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk); }));
                    }
                    

                }

                
              
            }
        }


        /// <summary>
        /// When disposing, detaches the transfer handler if a window was created, then lets the
        /// base class dispose.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
             if(isDisposable)
            {
                if (_ConfigWindow != null)
                {
                    _ConfigWindow._fileTransferOperation.PropertyChanged -= _fileTransferOperation_PropertyChanged;
                }                
            }
            base.Dispose(isDisposable);
        }

        /// <summary>
        /// The loading thread of Execute for the devices that take no file copy first: restores the chosen .matrix file
        /// from the computer through the restore window, and reports the result as the transfer-completed branch does.
        /// </summary>
        private void LoadData()
        {
            // A new window replaces any earlier one held in _ConfigWindow.
            _ConfigWindow = new SaveOrRestoreWindow(Device, true, true);
            if (!_ConfigWindow.RestoreConfigurationFromComputer(fileInfo))
            {
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("CMCurveFailedtoRestoreToComputerCompleted"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error); }));
            }
            else
            {
                // hr shows the success message on the UI thread; Invoke blocks this thread until
                // the message is closed.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(hr));
            }
        }

        private void hr()
        {
            ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("CMMatrixRestoreToComputerCompletedStatusInfo"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Shows the same success message as hr.
        /// </summary>
        private void hs()
        {
            ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("CMMatrixRestoreToComputerCompletedStatusInfo"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
        }

    }


}
