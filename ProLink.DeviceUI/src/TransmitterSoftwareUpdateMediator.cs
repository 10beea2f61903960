/*
 * Drives a transmitter software update widget and a set of one-shot device commands built on
 * OperationBase. The mediator reacts to widget events: after subscription, a ShowControl flag
 * switches a wait message, the update transfer button and a loading animation together, and a
 * non-blank SelectFolder value enables the transfer button. Each operation's Execute writes one
 * command item to the device through Device.Write. The EDC estimate then reads a file count and
 * total size into two labels, and the EDC write reads a progress value into a progress bar. The
 * reset operations share one sequence: confirm with a Yes/No dialog, write true to a reset item,
 * and show a rejection message when the status is not good; each Execute returns false when a
 * Device.Write or Device.Read status is not good, and the reset operations also return false when
 * declined.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using NLog;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Unit 2.7 : Transmitter Software Update  Mediator 
    /// </summary>
    public class TransmitterSoftwareUpdateMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        public TransmitterSoftwareUpdateMediator(string name, IDeviceWidget dataConfiguration,
            WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        /// <summary>
        /// AfterSubscribe override method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // Receives the parsed ShowControl flag; true means the wait text is shown, the
            // transfer button is disabled and the loading animation runs, and false means the
            // reverse.
            bool hideControl;

            // The base subscription handling runs before any control is changed, so the visibility
            // and enabled states set below are applied on top of whatever the base handler left.
            base.AfterSubscribe(sender, eventArgs);

            // Controls are looked up by their widget names; the null checks below treat a null
            // result as a control that is not present in this widget.
            IProLinkControl pleaseWaitControl = _DeviceWidget.GetControl("PleaseWait");
            IProLinkControl updateTransferControl = _DeviceWidget.GetControl("UpdateTransfer");
            IProLinkControl lodingControl = _DeviceWidget.GetControl("LoadingSymbol");

            // Both the wait text and the transfer button must exist, or the method changes nothing
            // at all, including the loading animation, which is optional on its own.
            if (pleaseWaitControl != null && updateTransferControl != null)
            {
                // The as casts yield null when a control has a different type, so a control of the
                // wrong kind is handled the same as a missing one.
                ProLinkStaticTextBlock motPleaseWait = pleaseWaitControl as ProLinkStaticTextBlock;
                ProLinkButton btnUpdate = updateTransferControl as ProLinkButton;

                if (motPleaseWait != null && btnUpdate != null)
                {
                    // ShowControl is read through ToString, so a stored bool and a string such as
                    // "True" both work; bool.TryParse ignores case and surrounding whitespace, so
                    // " TRUE " gives true while "1" or "yes" gives false.
                    object showControl = _DeviceWidget.GetObject("ShowControl");
                    if (showControl != null)
                    {
                        // The TryParse return value is not checked; on a failed parse the out
                        // value is false, so an unreadable flag hides the wait text and enables
                        // the button.
                        bool.TryParse(showControl.ToString(), out hideControl);
                        // The wait text and the button are driven from the same flag in opposite
                        // directions, so the button is never enabled while the wait text is
                        // visible from this path.
                        motPleaseWait.Visible = hideControl;
                        btnUpdate.Enabled = !hideControl;

                        if (lodingControl != null)
                        {
                            // The animation change is queued on the application dispatcher and
                            // runs later on the UI thread; BeginInvoke returns at once, so the
                            // label and button above may update before the animation does.
                            Application.Current.Dispatcher.BeginInvoke(
                      System.Windows.Threading.DispatcherPriority.Normal,
                      ((Action)(() =>
                      {
                          // The cast happens inside the queued action; a loading control that is
                          // not an AnimatedImage is skipped silently.
                          AnimatedImage loding = lodingControl as AnimatedImage;
                          if (loding != null)
                          {
                              // Collapsed removes the image from layout entirely, so the space it
                              // used is freed when no wait is in progress.
                              loding.Visibility = hideControl ? Visibility.Visible : Visibility.Collapsed;

                              if (hideControl)
                              {
                                  // StartAnimate and StopAnimate follow the same flag as
                                  // Visibility, so a visible image is animating and a collapsed
                                  // one is stopped.
                                  loding.StartAnimate();
                              }
                              else
                              {
                                  loding.StopAnimate();
                              }
                          }
                      })));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// User Value Changed override method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handler sees every user value change first; only a SelectFolder change gets
            // the extra handling below.
            base.UserValueChanged(sender, eventArgs);
            // Any other item name falls through with no effect beyond the base call.
            if (eventArgs.Item.Name == "SelectFolder")
                if (!_DeviceWidget.GetControl("UpdateTransfer").Enabled && !string.IsNullOrWhiteSpace(Convert.ToString(eventArgs.Item.Value)))
                {
                    // The transfer button is only ever enabled here; clearing the folder later
                    // leaves it enabled. Convert.ToString turns a null value into an empty string,
                    // so null, "" and "   " all keep it disabled, while a path such as
                    // "C:\\Updates" enables it.
                    _DeviceWidget.GetControl("UpdateTransfer").Enabled = true;
                }
        }
    }

    /// <summary>
    /// Unit 5.5.3.5 : Estimate EDCFiles operation
    /// </summary>
	public class EstimateEDCFilesOperation : OperationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public EstimateEDCFilesOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// On clicking Estimate EDCFiles Button,
        /// ‘EDC Files Created’ static text should display in the format: ( 'EDC Files Created' read: n ) 
        /// where n is the number of files created, 
        /// ‘EDC Files Size’ static text should display in the format:(  'EDC Files Size (MB)' read: x ) 
        /// where x is the total file size in MB
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // Both labels may be null if missing or not static text blocks; the estimate and the
            // read still run in that case, but the results are not displayed.
            var EDCFilesCreated = _DeviceWidget.GetControl("EDCFilesCreated") as ProLinkStaticTextBlock;
            var EDCFilesSize = _DeviceWidget.GetControl("EDCFilesSize") as ProLinkStaticTextBlock;
            // These texts start empty and are only filled when both labels exist.
            var txtEDCFilesCreated = string.Empty;
            var txtEDCFilesSize = string.Empty;

            // Writing the single item EstimateEDCFiles with value 1 is the command that starts the
            // estimate.
            var EDCName = new ItemValueCollection();
            EDCName.Add(new ItemValue()
            {
                Name = "EstimateEDCFiles",
                Value = 1,
            });

            // The per-item results and diagnostics are not inspected; only the overall status of
            // the write decides whether to continue.
            ItemResultCollection results = null;
            DiagnosticInfoCollection diagnosticsInfo = null;

            // Writing 1 to EstimateEDCFiles triggers the estimate on the device. If the write
            // fails, nothing is read, the method returns false and the labels are not updated.
            if (!StatusCode.IsGood(Device.Write(new OperationContext(), EDCName,
                    out results, out diagnosticsInfo)))
            {
                return false;
            }

            // The read item names differ from the control names: the size is read from
            // EDCTotalFileSize but shown in the EDCFilesSize label.
            var UIItemCollection = new ItemCollection();
            ItemValueResultCollection itemValuesResult = null;
            DiagnosticInfoCollection diagnostics = null;

            UIItemCollection.Add(new Item("EDCFilesCreated"));
            UIItemCollection.Add(new Item("EDCTotalFileSize"));

            // Both counters are read after the estimate command is written, so the values shown
            // are the ones of this estimate. If the read fails, the labels stay as they were.
            if (!StatusCode.IsGood(Device.Read(new OperationContext(), UIItemCollection,
                    out itemValuesResult, out diagnostics)))
            {
                return false;
            }

            // A missing item or a null value falls back to 0. Convert.ToInt16 accepts any
            // convertible value, so 12 or "12" both give 12, but a count above 32767 throws
            // OverflowException, which this method does not catch.
            var EDCCreatedValue = itemValuesResult.Contains("EDCFilesCreated") && itemValuesResult["EDCFilesCreated"].Value != null ? Convert.ToInt16(itemValuesResult["EDCFilesCreated"].Value) : 0;
            // Same fallback to 0 for the size; Convert.ToUInt32 turns 2048 into 2048, and a
            // negative value throws OverflowException rather than wrapping.
            var EDCFileSizeValue = itemValuesResult.Contains("EDCTotalFileSize") && itemValuesResult["EDCTotalFileSize"].Value != null ? Convert.ToUInt32(itemValuesResult["EDCTotalFileSize"].Value) : 0;

            // The labels are only updated as a pair; if either is missing, neither is touched.
            if (EDCFilesCreated != null && EDCFilesSize != null)
            {
                // The labels are made visible here, so they appear only after an estimate has been
                // written and read successfully.
                EDCFilesCreated.Visible = true;
                EDCFilesSize.Visible = true;

                // Each resource string serves as the format and the read value fills its
                // placeholder, so the wording and layout of both lines come from the resources and
                // not from this code.
                txtEDCFilesCreated = string.Format(Device.ResourceProvider.GetString("EDCFilesCreated"), EDCCreatedValue);
                txtEDCFilesSize = string.Format(Device.ResourceProvider.GetString("EDCFilesSize"), EDCFileSizeValue);

                EDCFilesCreated.SetLabelText(txtEDCFilesCreated);
                EDCFilesSize.SetLabelText(txtEDCFilesSize);
            }

            // True is returned once both device calls succeed, whether or not the labels were
            // present to show the values.
            return true;
        }
    }

    /// <summary>
    /// Unit 5.5.3.6 : Write EDCFiles operation
    /// </summary>
	public class WriteEDCFilesOperation : OperationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public WriteEDCFilesOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// This command is used to create a comma delimited file for linearizing purposes called in the transmitter.
        /// Called Via 5.5.3.6 – Write
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // The progress bar is optional; a null result only skips the progress display.
            var EDCProgressBar = _DeviceWidget.GetControl("EDCProgressBar") as ProLinkProgressBar;
            // The write button is disabled before the command is sent, and nothing in this method
            // enables it again, on success or on failure.
            var WirteEDCFiles = _DeviceWidget.GetControl("WriteEDCFiles");
            var EDCFilesWriteStatus = _DeviceWidget.GetControl("EDCFilesWriteStatus") as ProLinkImageDataStausControl;
            WirteEDCFiles.Enabled = false;

            // Writing WriteEDCFiles with value 1 is the command that starts writing the EDC files.
            var UIItemCollection = new ItemValueCollection();
            UIItemCollection.Add(new ItemValue()
            {
                Name = "WriteEDCFiles",
                Value = 1,
            });

            ItemResultCollection itemValuesResult = null;
            DiagnosticInfoCollection diagnostics = null;
            // On a failed write the method returns before the progress bar and the write status
            // image are shown.
            if (!StatusCode.IsGood(Device.Write(new OperationContext(), UIItemCollection,
           out itemValuesResult, out diagnostics)))
            {
                return false;
            }

            // The progress is read once, right after the command is accepted, so the bar shows a
            // single snapshot and does not follow the write as it continues.
            var progressBarValue = Device.ReadValue<float>("EDCProgressBar");
            if(EDCProgressBar !=null)
            {
                EDCProgressBar.Visible = true;
                // Convert.ToInt32 on a float rounds to the nearest integer with ties to even, so
                // 42.6 shows as 43 and 42.5 shows as 42.
                EDCProgressBar.UpdateProgressBarValue(Convert.ToInt32(progressBarValue));
            }

            // The write status image is shown after any accepted write, whatever progress value
            // was read.
            EDCFilesWriteStatus.Visible = true;
            return true;
        }
         
    }

    /// <summary>
    /// Unit 4.3.2 : Reset differential mass inventory operation
    /// </summary>
	public class ResetDifferentialMassInventoryOperation : OperationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public ResetDifferentialMassInventoryOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Resets the Differential Mass Inventory to zero.
        /// Enable DMI_ClearInventory (from 4.3.1) to reset.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // The resource provider comes from the widget context and supplies every dialog text
            // and title in this method.
            var resource = _DeviceWidget.Context.ResourceProvider;

            // The ResetTotalOperation text is formatted with the localized name of the total being
            // reset, so one confirmation wording serves all the reset operations below.
            var result = ProLink.MessageBox.ProlinkMessageBox.Show(string.Format(resource.GetString("ResetTotalOperation"), resource.GetString("DifferentialMassInventory")),
                resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Warning);

            // Only No and Cancel abort; any other dialog result, including Yes, goes on to the
            // write.
            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
                return false;

            var UIItemCollection = new ItemValueCollection();
            // Reset commands are written as the boolean true, while the EDC commands above use the
            // number 1.
            UIItemCollection.Add(new ItemValue()
            {
                Name = "ResetDifferentialMassInventory",
                Value = true,
            });

            ItemResultCollection itemValuesResult = null;
            DiagnosticInfoCollection diagnostics = null;
            // The status is kept in a variable so it can drive both the error branch and the
            // returned value.
            StatusCode status = Device.Write(new OperationContext(), UIItemCollection,
            out itemValuesResult, out diagnostics);
            if (!StatusCode.IsGood(status))
            {
                // The error text joins the rejection message, a blank line, the localized write
                // protection reason and the current local time, formatted by DateTime.ToString in
                // the current culture.
                ProLink.MessageBox.ProlinkMessageBox.Show(resource.GetString("TransmitterRejectedValue") + "\n\n" +
                           resource.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                           resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }

            // The error branch has already returned on a bad status, so this line is only reached
            // with a good status and returns true.
            return StatusCode.IsGood(status);
        }
    }
    /// <summary>
    /// Unit 4.5.2 : Reset Differential Mass Total
    /// </summary>
    public class ResetDifferentialMassTotalOperation : OperationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public ResetDifferentialMassTotalOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Resets the Differential Mass Total to zero.
        /// Enable DMT_ClearTotal(from 4.5.2) to reset.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            var resource = _DeviceWidget.Context.ResourceProvider;

            // Same confirm, write and report sequence as the inventory reset; only the label key
            // DifferentialMassTotal and the written item ResetDifferentialMassTotal differ.
            var result = ProLink.MessageBox.ProlinkMessageBox.Show(string.Format(resource.GetString("ResetTotalOperation"), resource.GetString("DifferentialMassTotal")),
                resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Warning);

            // Declining returns false without any device access, so the total is untouched.
            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
                return false;

            var UIItemCollection = new ItemValueCollection();
            UIItemCollection.Add(new ItemValue()
            {
                Name = "ResetDifferentialMassTotal",
                Value = true,
            });

            ItemResultCollection itemValuesResult = null;
            DiagnosticInfoCollection diagnostics = null;
            // The device decides whether the reset is allowed; a rejected write leaves the total
            // as it was and is reported below.
            StatusCode status = Device.Write(new OperationContext(), UIItemCollection,
            out itemValuesResult, out diagnostics);

            if (!StatusCode.IsGood(status))
            {
                // The write protection reason is resolved as a resource key, so the text shown
                // depends on the device's write protection state at the time of the failure.
                ProLink.MessageBox.ProlinkMessageBox.Show(resource.GetString("TransmitterRejectedValue") + "\n\n" +
                          resource.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                          resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }

            return StatusCode.IsGood(status);
        }
    }

    /// <summary>
    /// Unit 6.6.2.3 : Reset PVR Net Oil Volume Total Operation
    /// </summary>
    public class ResetPVRNetOilVolumeTotalOperation : OperationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public ResetPVRNetOilVolumeTotalOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Reset Net Oil Total
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            var resource = _DeviceWidget.Context.ResourceProvider;

            // The dialog names the net oil volume total through the PVR_NetOilVolumeTotal
            // resource, inserted into the shared confirmation text.
            var result = ProLink.MessageBox.ProlinkMessageBox.Show(string.Format(resource.GetString("ResetTotalOperation"), resource.GetString("PVR_NetOilVolumeTotal")),
                resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Warning);

            // No and Cancel return false before any write; every other result proceeds.
            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
                return false;

            var UIItemCollection = new ItemValueCollection();
            UIItemCollection.Add(new ItemValue()
            {
                Name = "ResetPVRNetOilVolumeTotal",
                Value = true,
            });

            ItemResultCollection itemValuesResult = null;
            DiagnosticInfoCollection diagnostics = null;
            // Only the ResetPVRNetOilVolumeTotal item is written; other PVR totals have their own
            // operations and are not reset here.
            StatusCode status = Device.Write(new OperationContext(), UIItemCollection,
            out itemValuesResult, out diagnostics);

            if (!StatusCode.IsGood(status))
            {
                // A status that is not good shows the error dialog and returns false; the OK
                // dialog blocks until dismissed.
                ProLink.MessageBox.ProlinkMessageBox.Show(resource.GetString("TransmitterRejectedValue") + "\n\n" +
                           resource.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                           resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }

            return StatusCode.IsGood(status);
        }
    }

    /// <summary>
    ///  Unit 6.6.2.6 : Reset PVR Net Water Volume Total Operation
    /// </summary>
    public class ResetPVRNetWaterVolumeTotalOperation : OperationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public ResetPVRNetWaterVolumeTotalOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Reset NET Water Volume Total
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            var resource = _DeviceWidget.Context.ResourceProvider;

            // The dialog names the net water volume total through PVR_NetWaterVolumeTotal.
            var result = ProLink.MessageBox.ProlinkMessageBox.Show(string.Format(resource.GetString("ResetTotalOperation"), resource.GetString("PVR_NetWaterVolumeTotal")),
                resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Warning);

            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
                return false;

            var UIItemCollection = new ItemValueCollection();
            UIItemCollection.Add(new ItemValue()
            {
                Name = "ResetPVRNetWaterVolumeTotal",
                Value = true,
            });

            ItemResultCollection itemValuesResult = null;
            DiagnosticInfoCollection diagnostics = null;
            // Writing true to ResetPVRNetWaterVolumeTotal requests the reset; the outcome is
            // judged only by the returned status.
            StatusCode status = Device.Write(new OperationContext(), UIItemCollection,
            out itemValuesResult, out diagnostics);
            if (!StatusCode.IsGood(status))
            {
                // The rejection dialog uses the same layout as the other resets, ending with the
                // local time of the failure.
                ProLink.MessageBox.ProlinkMessageBox.Show(resource.GetString("TransmitterRejectedValue") + "\n\n" +
                           resource.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                           resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }

            return StatusCode.IsGood(status);
        }
    }

    /// <summary>
    /// Unit 6.6.2.3 : Reset PVR Uncorrected Oil Volume Total Operation
    /// </summary>
    public class ResetPVRUncorrectedOilVolumeTotalOperation : OperationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public ResetPVRUncorrectedOilVolumeTotalOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Reset Uncorrected Oil Volume
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            var resource = _DeviceWidget.Context.ResourceProvider;

            // The dialog names the uncorrected oil volume total through
            // PVR_UncorrectedOilVolumeTotal.
            var result = ProLink.MessageBox.ProlinkMessageBox.Show(string.Format(resource.GetString("ResetTotalOperation"), resource.GetString("PVR_UncorrectedOilVolumeTotal")),
                resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Warning);

            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
                return false;

            var UIItemCollection = new ItemValueCollection();
            UIItemCollection.Add(new ItemValue()
            {
                Name = "ResetPVRUncorrectedOilVolumeTotal",
                Value = true,
            });

            ItemResultCollection itemValuesResult = null;
            DiagnosticInfoCollection diagnostics = null;
            // The written item ResetPVRUncorrectedOilVolumeTotal is the only thing that
            // distinguishes this operation from the net oil reset on the device side.
            StatusCode status = Device.Write(new OperationContext(), UIItemCollection,
            out itemValuesResult, out diagnostics);
            if (!StatusCode.IsGood(status))
            {
                // On rejection the dialog is shown before false is returned, so the caller sees
                // false only after the user has closed it.
                ProLink.MessageBox.ProlinkMessageBox.Show(resource.GetString("TransmitterRejectedValue") + "\n\n" +
                           resource.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                           resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }

            return StatusCode.IsGood(status);
        }
    }

    /// <summary>
    ///  Unit 6.6.2.8 : Reset PVR Uncorrected Water Volume Total Operation
    /// </summary>
    public class ResetPVRUncorrectedWaterVolumeTotalOperation : OperationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public ResetPVRUncorrectedWaterVolumeTotalOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Reset uncorrected water volume
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            var resource = _DeviceWidget.Context.ResourceProvider;

            // The dialog names the uncorrected water volume total through
            // PVR_UncorrectedWaterVolumeTotal.
            var result = ProLink.MessageBox.ProlinkMessageBox.Show(string.Format(resource.GetString("ResetTotalOperation"), resource.GetString("PVR_UncorrectedWaterVolumeTotal")),
                resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Warning);

            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
                return false;

            var UIItemCollection = new ItemValueCollection();
            UIItemCollection.Add(new ItemValue()
            {
                Name = "ResetPVRUncorrectedWaterVolumeTotal",
                Value = true,
            });

            ItemResultCollection itemValuesResult = null;
            DiagnosticInfoCollection diagnostics = null;
            // Writing true to ResetPVRUncorrectedWaterVolumeTotal requests the reset; the per-item
            // results and diagnostics are not read.
            StatusCode status = Device.Write(new OperationContext(), UIItemCollection,
             out itemValuesResult, out diagnostics);

            if (!StatusCode.IsGood(status))
            {
                // The rejection message is built the same way as in the other resets.
                ProLink.MessageBox.ProlinkMessageBox.Show(resource.GetString("TransmitterRejectedValue") + "\n\n" +
                           resource.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                           resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }

            return StatusCode.IsGood(status);
        }
    }

    /// <summary>
    /// 6.6.2.10 : Reset PVR VolumeTotal Line Operation
    /// </summary>
    public class ResetPVRVolumeTotalLineOperation : OperationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public ResetPVRVolumeTotalLineOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Reset PVR Volume Total
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            var resource = _DeviceWidget.Context.ResourceProvider;

            // The dialog names the volume total at line through PVR_VolumeTotalLine.
            var result = ProLink.MessageBox.ProlinkMessageBox.Show(string.Format(resource.GetString("ResetTotalOperation"), resource.GetString("PVR_VolumeTotalLine")),
                resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Warning);

            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
                return false;

            var UIItemCollection = new ItemValueCollection();
            UIItemCollection.Add(new ItemValue()
            {
                Name = "ResetPVRVolumeTotalLine",
                Value = true,
            });

            ItemResultCollection itemValuesResult = null;
            DiagnosticInfoCollection diagnostics = null;
            // Writing true to ResetPVRVolumeTotalLine requests the reset; the status alone decides
            // success.
            StatusCode status = Device.Write(new OperationContext(), UIItemCollection,
            out itemValuesResult, out diagnostics);

            if (!StatusCode.IsGood(status))
            {
                // On rejection the error dialog is shown and false is returned.
                ProLink.MessageBox.ProlinkMessageBox.Show(resource.GetString("TransmitterRejectedValue") + "\n\n" +
                           resource.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                     resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }

            return StatusCode.IsGood(status);
        }
    }

    /// <summary>
    /// Unit 7.2.2.3
    /// </summary>
    public class ResetShrinkageFactorCorrectedNetOilTotalOperation : OperationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public ResetShrinkageFactorCorrectedNetOilTotalOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Reset Shrinkage Factor corrected net oil total at line
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            var resource = _DeviceWidget.Context.ResourceProvider;

            // The dialog names this total through the SFNetTotalOilAtLine_label resource, while
            // the write targets ResetShrinkageFactorCorrectedNetOilTotal; changing one name does
            // not change the other.
            var result = ProLink.MessageBox.ProlinkMessageBox.Show(string.Format(resource.GetString("ResetTotalOperation"), resource.GetString("SFNetTotalOilAtLine_label")),
                resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Warning);

            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
                return false;

            var UIItemCollection = new ItemValueCollection();
            UIItemCollection.Add(new ItemValue()
            {
                Name = "ResetShrinkageFactorCorrectedNetOilTotal",
                Value = true,
            });

            ItemResultCollection itemValuesResult = null;
            DiagnosticInfoCollection diagnostics = null;
            // The device decides whether the reset is accepted; a status that is not good leads to
            // the error dialog below.
            StatusCode status = Device.Write(new OperationContext(), UIItemCollection,
            out itemValuesResult, out diagnostics);
            if (!StatusCode.IsGood(status))
            {
                // The rejection dialog ends with DateTime.Now, so repeated failures can be told
                // apart by their time.
                ProLink.MessageBox.ProlinkMessageBox.Show(resource.GetString("TransmitterRejectedValue") + "\n\n" +
                           resource.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                           resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }

            return StatusCode.IsGood(status);
        }
    }

    /// <summary>
    /// Unit 7.2.2.2
    /// </summary>
    public class ResetShrinkageFactorCorrectedNetOilTotal60FOperation : OperationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public ResetShrinkageFactorCorrectedNetOilTotal60FOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Reset Shrinkage Factor corrected net oil total at 60F
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            var resource = _DeviceWidget.Context.ResourceProvider;

            // The dialog names this total through SFNetTotalOilAt60F_label, and the matching write
            // item is ResetShrinkageFactorCorrectedNetOilTotal60F.
            var result = ProLink.MessageBox.ProlinkMessageBox.Show(string.Format(resource.GetString("ResetTotalOperation"), resource.GetString("SFNetTotalOilAt60F_label")),
                resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Warning);

            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
                return false;

            var UIItemCollection = new ItemValueCollection();
            UIItemCollection.Add(new ItemValue()
            {
                Name = "ResetShrinkageFactorCorrectedNetOilTotal60F",
                Value = true,
            });

            ItemResultCollection itemValuesResult = null;
            DiagnosticInfoCollection diagnostics = null;
            // Only the 60F total is reset here; the at-line total has its own operation above.
            StatusCode status = Device.Write(new OperationContext(), UIItemCollection,
            out itemValuesResult, out diagnostics);
            if (!StatusCode.IsGood(status))
            {
                // Same rejection report as the other resets, followed by returning false.
                ProLink.MessageBox.ProlinkMessageBox.Show(resource.GetString("TransmitterRejectedValue") + "\n\n" +
                           resource.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                           resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }

            return StatusCode.IsGood(status);
        }
    }

    /// <summary>
    /// Unit 7.1.2.3 : Reset Shrinkage Factor Corrected Volume Total At 60F Operation
    /// </summary>
    public class ResetShrinkageFactorCorrectedVolumeTotalAt60FOperation : OperationBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public ResetShrinkageFactorCorrectedVolumeTotalAt60FOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Reset Volume Total
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            var resource = _DeviceWidget.Context.ResourceProvider;

            // The dialog names this total through SFNetTotalWaterAt60F_label, while the write goes
            // to ResetShrinkageFactorCorrectedVolumeTotalAt60F; the two names are independent.
            var result = ProLink.MessageBox.ProlinkMessageBox.Show(string.Format(resource.GetString("ResetTotalOperation"), resource.GetString("SFNetTotalWaterAt60F_label")),
                resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Warning);

            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
                return false;

            var UIItemCollection = new ItemValueCollection();
            UIItemCollection.Add(new ItemValue()
            {
                Name = "ResetShrinkageFactorCorrectedVolumeTotalAt60F",
                Value = true,
            });

            ItemResultCollection itemValuesResult = null;
            DiagnosticInfoCollection diagnostics = null;
            // Writing true to ResetShrinkageFactorCorrectedVolumeTotalAt60F requests the reset;
            // the status alone decides the result.
            StatusCode status = Device.Write(new OperationContext(), UIItemCollection,
            out itemValuesResult, out diagnostics);
            if (!StatusCode.IsGood(status))
            {
                // On rejection the error dialog is shown before false is returned.
                ProLink.MessageBox.ProlinkMessageBox.Show(resource.GetString("TransmitterRejectedValue") + "\n\n" +
                           resource.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                           resource.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }

            // Reached only with a good status, so this returns true.
            return StatusCode.IsGood(status);
        }
    }
}
