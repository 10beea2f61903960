/*
 * Saves a device's matrix configuration to a .matrix file the user picks, and shows the progress
 * in the widget. Execute asks for a path and, on a HART device with a valid SD card, first has the
 * device write its configuration file and polls until that finishes. It then subscribes to the
 * transfer's PropertyChanged event and runs the save to the computer. The handler drives the
 * progress bar, status text and button states from those events and shows a completion message
 * guarded by msgPop. Dispose removes the handler.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using DialogResult = System.Windows.Forms.DialogResult;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace ProLink.DeviceUI
{
    using MessageBox = ProLink.MessageBox.ProlinkMessageBox;
    using MessageBoxButtons = ProLink.MessageBox.MessageBoxButtons;

    class SaveMatrixConfigurationtoPC : OperationBase
    {
        #region privates
        /// <summary>
        /// Set only when the chosen file ends in .matrix, so it stays null after a cancel or
        /// another extension, and Dispose checks for that.
        /// </summary>
        SaveOrRestoreWindow _ConfigWindow;
        #endregion
        #region Integers
        /// <summary>
        /// Completion-message guard shared by Execute and the event handler: the message is shown
        /// only while this is 0, and the delegate that shows it increments the value.
        /// </summary>
        int msgPop;
        #endregion
        /// <summary>
        /// Entry level method to save the configurations from st800 device to pc
        /// </summary>
        /// <param name="DeviceDataConfiguration"></param>
        public SaveMatrixConfigurationtoPC(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        /// <summary>
        /// call to SaveConfigurationToComputer method
        /// </summary>
        public override bool Execute()
        {
            // Returns true when the user cancels or picks an unsupported extension, and false only
            // when the save to the computer fails.
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = "*.*";
            dlg.Filter = "CM Matrix files (*.matrix)|*.matrix|All files (*.*)|*.*";
            dlg.RestoreDirectory = true;
            dlg.Title = _DeviceWidget.Context.ResourceProvider.GetString("SaveConfigurationWizard");
            // The path returned by the settings helper is used, but InitialDirectory is then
            // overwritten with the application's startup folder.
            dlg = (SaveFileDialog)ProLinkSettings.CreateOrSaveDialogPath(dlg, _DeviceWidget.Name, null);
            dlg.InitialDirectory = System.Windows.Forms.Application.StartupPath;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                var configFile = new FileInfo(dlg.FileName);
                // The chosen path is stored under the widget name.
                ProLinkSettings.DialogPathUpdate(_DeviceWidget.Name, dlg.FileName.ToString());
                // FileInfo.Extension keeps the dot and the comparison is case sensitive, so
                // "data.MATRIX" takes the unknown-file branch.
                if (configFile.Extension == ".matrix")
                {
                    // The same window object carries both the device-side write and the save to
                    // the computer.
                    _ConfigWindow = new SaveOrRestoreWindow(Device, false, true);
                    if (_DeviceWidget.Device.IsFeatureEnabled("IsHart") && _DeviceWidget.Device.IsFeatureEnabled("IsSDCardValid")) 
                    {
                        StatusCode status = StatusCode.Bad;
                        // The file name is written first, so the device knows what to call the
                        // file before it is asked to write it.
                        status = Device.Write("ConfigFileFileName", configFile.Name);
                        status = _ConfigWindow.WriteConfigurationFile(configFile.Extension);
                        if (status == StatusCode.Good) {
                            // Writing 1 to SaveConfigFile starts the save on the device, which
                            // reports its progress through the two values polled below.
                            status = Device.Write("SaveConfigFile", 1);
                            if (StatusCode.IsGood(status) && StatusCode.IsGood(status))
                            {
                                int status1 = 0;
                                int pCStatus = 0;
                                // Loops while the status reads as Write and the progress is below
                                // 100. For example, progress 100 ends the loop even if the status
                                // is still Write.
                                do
                                {
                                    pCStatus = Device.ReadValue<int>("ConfigFileProgress");
                                    status1 = Device.ReadValue<int>("ConfigFileStatus");
                                } while (status1 == (int)HartConfigFileStatus.Write && pCStatus != 100);

                            }
                        }                      
                    }
                    // Subscribing before the save lets the handler see every progress and
                    // in-progress change that the save raises.
                    _ConfigWindow._fileTransferOperation.PropertyChanged += _fileTransferOperation_PropertyChanged;
                    if (!_ConfigWindow.SaveConfigurationToComputer(configFile, _DeviceWidget))
                    {
                        // Dispatcher.Invoke runs the message box on the application's UI
                        // dispatcher and waits for it to close before the method returns false.
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate() { MessageBox.Show(_DeviceWidget.ResourceProvider.GetString("CMCurveFailedtoSaveToComputerCompleted"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand); }));
                        return false ;
                    }
                }
                else
                {
                    MessageBox.Show(DeviceIdentity.stringProvider.GetString("SaveConfigurationUnknownFile"), DeviceIdentity.stringProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                }              
            }
            // Resetting the guard here lets the next Execute show the completion message again.
            msgPop = 0;
            return true;
        }

        /// <summary>
        /// Each notification looks up the controls and reads EnableLockedEDCurves from the device
        /// again, so the button state follows the current lock setting.
        /// </summary>
        void _fileTransferOperation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            IProLinkControl _ctrl = _DeviceWidget.GetControl("SaveNloadCurveToAFile");
            IProLinkControl _progressStatus = _DeviceWidget.GetControl("SaveorLoadMatrixConfigurationStatus");
            // When this value is true, finishing a transfer publishes SaveEnabled. Otherwise it
            // publishes MatrixBtnEnabled.
            bool isEDCurveLocked = Device.ReadValue<bool>("EnableLockedEDCurves");
            
            if (e.PropertyName == "ProgressBarValue")
            {
                if (_ctrl != null)
                {
                    ProLinkProgressBar progressBar = _ctrl as ProLinkProgressBar;
                    if (progressBar != null)
                    {
                        progressBar.Visible = true;
                        // Matrix buttons are disabled while progress values are arriving.
                        _DeviceWidget.PublishState("MatrixBtnDisabled");
                        progressBar.UpdateProgressBarValue(_ConfigWindow._fileTransferOperation.ProgressBarValue);
                        ProLinkStaticTextBlock _progressStatusText = _progressStatus as ProLinkStaticTextBlock;
                        if (_progressStatusText != null)
                        {
                            // The status text is hidden here, but the block below makes it visible
                            // again with the current item text during the same event.
                            _progressStatusText.Visible = false;
                        }
                        if (_ConfigWindow._fileTransferOperation.ProgressBarValue == 100)
                        {
                            // Buttons are enabled again and the completion message is shown at 100
                            // percent only in simulation, offline or HART mode. In other modes
                            // this is left to the in-progress notification below.
                            if ((Device.IsFeatureEnabled("IsSimulation")) || (Device.IsFeatureEnabled("IsOffline")) || (Device.IsFeatureEnabled("IsHart")))
                            {
                                if (isEDCurveLocked)
                                {
                                    _DeviceWidget.PublishState("SaveEnabled");
                                }
                                else {
                                    _DeviceWidget.PublishState("MatrixBtnEnabled");
                                }

                                if (msgPop == 0)
                                {
                                    // msgPop is incremented inside the delegate, after the box is
                                    // closed.
                                    System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate() { MessageBox.Show(_DeviceWidget.ResourceProvider.GetString("CMMatrixSaveToComputerCompletedStatusInfo"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information); msgPop++; }));
                                }

                            }
                        }

                    }

                }
                if (_progressStatus != null)
                {
                    ProLinkStaticTextBlock _progressStatusText = _progressStatus as ProLinkStaticTextBlock;
                    if (_progressStatusText != null)
                    {
                        _progressStatusText.Visible = true;
                        // Shows the name of the item being transferred, taken from the transfer
                        // operation.
                        _progressStatusText.SetLabelText(_ConfigWindow._fileTransferOperation.ItemTransferStatus);
                    }

                }

            }
            if (e.PropertyName == "IsFileTransferOperationinProgress")
            {
                // When the transfer ends, the progress bar and status text are hidden and the
                // buttons are enabled again, whatever the final progress.
                if (!_ConfigWindow._fileTransferOperation.IsFileTransferOperationinProgress)
                {
                    if (_ctrl != null)
                    {
                        ProLinkProgressBar progressBar = _ctrl as ProLinkProgressBar;
                        if (progressBar != null)
                        {
                            progressBar.Visible = false;
                            if (isEDCurveLocked)
                            {
                                _DeviceWidget.PublishState("SaveEnabled");
                            }
                            else
                            {
                                _DeviceWidget.PublishState("MatrixBtnEnabled");
                            }
                        }

                    }
                    if (_progressStatus != null)
                    {
                        ProLinkStaticTextBlock _progressStatusText = _progressStatus as ProLinkStaticTextBlock;
                        if (_progressStatusText != null)
                        {
                            _progressStatusText.Visible = false;
                        }

                    }

                    // A completion message is shown when the transfer stops at 100 percent, using
                    // the same msgPop guard as above so it is shown only once.
                    if (msgPop == 0 && _ConfigWindow._fileTransferOperation.ProgressBarValue == 100)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate() { MessageBox.Show(_DeviceWidget.ResourceProvider.GetString("CMMatrixSaveToComputerCompletedStatusInfo"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information); msgPop++; }));
                    }
                    return;
                }
                else
                {
                    // When a transfer starts, only the status text is hidden. The next progress
                    // update shows it again.
                    ProLinkStaticTextBlock _progressStatusText = _progressStatus as ProLinkStaticTextBlock;
                    if (_progressStatusText != null)
                    {
                        _progressStatusText.Visible = false;
                    }
                }
            }

        }
        
        protected override void Dispose(bool isDisposable)
        {
            // _ConfigWindow is null if Execute never reached a .matrix file, and in that case
            // there is no handler to remove.
            if (isDisposable && _ConfigWindow != null)
            {
                _ConfigWindow._fileTransferOperation.PropertyChanged -= _fileTransferOperation_PropertyChanged; 
            }
            base.Dispose(isDisposable);
        }  
    }


}
