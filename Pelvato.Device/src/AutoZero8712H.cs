/*
 * Runs an auto zero trim on the device. Execute sends the start request and, if the device accepts
 * it, starts a worker thread that polls AUTO_ZERO_FAILURE until the trim finishes, stalls or the
 * read fails. The worker drives the widget's status control, progress bar and time-remaining label
 * from a fixed 57-second estimate. SetButtonState ties the Cancel and Apply buttons to the
 * device's long-running-operation flag. AutoZeroCount counts the polls that saw the trim still
 * running, and that count decides whether a finished trim is reported as NotStarted or goes on to
 * the eeprom_select write.
 */
namespace Pelvato.Device
{
    using NLog;
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;
    using System;
    using System.Linq;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// Class for Auto Zero Trim
    /// </summary>
    public class AutoZero8712H : OperationBase, IOperation
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Counts the polls in the current run that reported the trim in progress. If it is zero
        /// when a result arrives, the status is NotStarted. The completion path and the stuck path
        /// set it back to 0.
        /// </summary>
        private int AutoZeroCount;
        /// <summary>
        /// Worker thread created by Execute. It is assigned before Start, and
        /// StartAutoZeroCalibration loops while it reports alive.
        /// </summary>
        private Thread thread;

        /// <summary>Initializes a new instance of the <see cref="AutoZero8712H" /> class.</summary>
        /// <param name="deviceDataConfiguration">The device data.</param>
        public AutoZero8712H(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>Executes this instance.</summary>
        /// <returns>Returns <see cref="bool" /> object true if successful.</returns>
        public override bool Execute()
        {
            try
            {
                object obj;
                StatusCode statusCode = null;
                // Reading StartAutoZero is what asks the device to begin the trim. The value read
                // is ignored, and only the status decides whether the worker starts.
                statusCode = base.Device.Read("StartAutoZero", out obj);
                if (StatusCode.IsGood(statusCode))
                {
                    IProLinkControl control = (IProLinkControl)base._DeviceWidget.GetControl("ZeroCheckProgressBar");
                    // Without the progress bar there is nothing to show progress on, so no worker
                    // is started and false is returned.
                    if (control == null)
                    {
                        return false;
                    }

                    (control as ProLinkProgressBar).Visible = true;
                    // Polling runs off the calling thread because the run can last about a minute
                    // and includes a 3-second sleep when the result is checked.
                    this.thread = new Thread(new ThreadStart(this.StartAutoZeroCalibration));
                    this.thread.Name = nameof(StartAutoZeroCalibration);
                    this.thread.Start();
                    this.thread.IsBackground = true;
                }
                else
                {
                    // Builds the rejection text: a localized header, then each CRLF-separated line
                    // of the status message looked up as a resource key, then the current local
                    // time. The first line gets the localized Device label plus ": ". Later lines
                    // get the same number of spaces, so they align; with an 8-character prefix,
                    // "A\r\nB" gives "Device: <A>" and "        <B>".
                    var sb = new System.Text.StringBuilder();
                    sb.Append(base._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    sb.Append("\r\n");
                    if (!string.IsNullOrEmpty(statusCode.Message))
                    {
                        var indent = base._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        var isFirstLine = true;
                        foreach (var line in statusCode.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            sb.Append(indent);
                            sb.Append(base._DeviceWidget.ResourceProvider.GetString(line));
                            sb.Append("\r\n");
                            if (isFirstLine)
                            {
                                indent = new string(' ', indent.Length);
                                isFirstLine = false;
                            }
                        }
                    }
                    sb.Append(DateTime.Now.ToString());
                    ProlinkMessageBox.Show(sb.ToString(), base._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    // Re-enables the widget and resets the status to NotStarted so the user can
                    // start again. The progress bar is hidden only when the status control exists.
                    base._DeviceWidget.PublishState("Enabled");
                    IProLinkStatusControl AutoZeroStatus = base._DeviceWidget.GetControl("AutoZeroStatus") as IProLinkStatusControl;
                    IProLinkControl ZeroCheckProgressBar = (IProLinkControl)base._DeviceWidget.GetControl("ZeroCheckProgressBar");
                    if (AutoZeroStatus != null)
                    {
                        base._DeviceWidget.HideControl(ZeroCheckProgressBar);
                        AutoZeroStatus.SetStatus("NotStarted");
                    }
                    return false;
                }
            }
            catch (Exception exception)
            {
                // The exception is only logged, and the method then returns true, the same result
                // as a started trim.
                log.Error(exception.Message);
            }

            return true;
        }

        /// <summary>
        /// Shows the same rejection dialog as Execute's failure branch for any status code. The
        /// worker calls it when the eeprom_select write is refused. It changes no widget state.
        /// </summary>
        public void errorMessage(StatusCode Code)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(base._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
            sb.Append("\r\n");
            if (!string.IsNullOrEmpty(Code.Message))
            {
                var indent = base._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                var isFirstLine = true;
                foreach (var line in Code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                {
                    sb.Append(indent);
                    sb.Append(base._DeviceWidget.ResourceProvider.GetString(line));
                    sb.Append("\r\n");
                    if (isFirstLine)
                    {
                        indent = new string(' ', indent.Length);
                        isFirstLine = false;
                    }
                }
            }
            sb.Append(DateTime.Now.ToString());
            ProlinkMessageBox.Show(sb.ToString(), base._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Executes the background thread.
        /// </summary>
        public void StartAutoZeroCalibration()
        {
            // Carried across polls. The past-deadline branch does not reformat it, so the label
            // keeps the last countdown text.
            string TimeRemaining = string.Empty;

            // Disables the widget while the trim runs. The completion and give-up paths publish
            // Enabled again.
            base._DeviceWidget.PublishState("Disabled");
            IProLinkStatusControl AutoZeroStatus = base._DeviceWidget.GetControl("AutoZeroStatus") as IProLinkStatusControl;
            base._DeviceWidget.ShowControl((IProLinkControl)AutoZeroStatus);
            IProLinkControl ZeroCheckProgressBar = base._DeviceWidget.GetControl("ZeroCheckProgressBar");

            if (AutoZeroStatus != null)
            {
                base._DeviceWidget.HideControl(ZeroCheckProgressBar);
                AutoZeroStatus.SetStatus("Started");
            }

            base._DeviceWidget.ShowControl(ZeroCheckProgressBar);
            ProLinkProgressBar zeroCheckProgress = ZeroCheckProgressBar as ProLinkProgressBar;
            // The bar starts at 0. Its later values come from elapsed time, not from data sent by
            // the device.
            zeroCheckProgress.UpdateProgressBarValue(0);
            base._DeviceWidget.ShowControl(ZeroCheckProgressBar);

            //// time remaining displaying

            IProLinkControl timeRemainingControl = base._DeviceWidget.GetControl("TimeRemaininig");
            // Without the time-remaining label the worker returns here, before any polling.
            if (timeRemainingControl == null)
            {
                return;
            }

            ProLinkStaticTextBlock labelTimeRemaining = timeRemainingControl as ProLinkStaticTextBlock;
            int numberofBadResponse = 0;
            // The run is timed against a fixed 57-second window in UTC, so totalTime is 57 and the
            // percentage below is elapsed time divided by 57.
            DateTime startime = DateTime.UtcNow;
            DateTime finaltime = startime.AddSeconds(57);
            double totalTime = (finaltime - startime).TotalSeconds;

            // AUTO_ZERO_FAILURE is the polled item. The read status tells whether the trim is
            // still running, and a returned value marks that the run has finished.
            Item autoZeroFailureItem = new Item("AUTO_ZERO_FAILURE");
            bool autoZeroFailure = false;

            while (this.thread.IsAlive)
            {
                ItemValueResult autoZeroFailureValue = null;
                DiagnosticInfo diagnosticInfo = null;

                bool isBadResponse = false;
                // A read at critical priority. Its status message picks the branch below; the
                // value is only looked at once the trim is no longer reported running.
                StatusCode code = ((Device)(this.Device)).Read(new OperationContext(IOPriority.Critical), autoZeroFailureItem, out autoZeroFailureValue, out diagnosticInfo);

                TimeSpan diff = finaltime - DateTime.UtcNow;

                double reverseDiff = diff.TotalSeconds;
                base._DeviceWidget.ShowControl(timeRemainingControl);
                // Rounded share of the 57 s window already used. With 20 s left, 100 × 37 / 57 ≈
                // 64.9 gives 65. It is not clamped: 10 s past the deadline gives 100 × 67 / 57 ≈
                // 117.5, which rounds to 118.
                int remainedPercentage = (int)Math.Round((100 * (totalTime - reverseDiff)) / totalTime);

                bool isResponseValid = true;

                // These three status codes mark the read as unusable and send control to the stop
                // branch. The first of them also switches the status to DeviceCommunicationLost.
                if (code.Code == 2150694912 || code.Code == 2157641728 || code.Code == 2157772800)
                {
                    isResponseValid = false;
                }
                else
                {
                    isResponseValid = true;
                }

                if (isResponseValid)
                {
                    // The trim counts as still running when the read status message is
                    // AutozeroProgress or FieldDeviceMalfuntion.
                    if ((code.Message == "AutozeroProgress" || code.Message == "FieldDeviceMalfuntion") || autoZeroFailure == true)
                    {
                        base._DeviceWidget.PublishState("Disabled");

                        base._DeviceWidget.ShowControl(timeRemainingControl);
                        base._DeviceWidget.ShowControl(ZeroCheckProgressBar);

                        // A poll that saw the trim running. This count later lets the completion
                        // branch go on to eeprom_select instead of reporting NotStarted.
                        AutoZeroCount++;

                        // Disables Cancel and Apply and sets the long-running flag while the trim
                        // is reported running.
                        this.SetButtonState(true);

                        // More than 30 s left shows minutes and seconds; 1 to 30 s left shows
                        // seconds only. With 45 s left, the first format gets 0 and 45.
                        if (diff.TotalSeconds > 30)
                        {
                            AutoZeroStatus.SetStatus("InProgress");
                            TimeRemaining = string.Format(base._DeviceWidget.ResourceProvider.GetString("TimeRequiredinFormat"), diff.Minutes, diff.Seconds);
                        }
                        else if (diff.TotalSeconds <= 30 && diff.TotalSeconds > 0)
                        {
                            AutoZeroStatus.SetStatus("InProgress");
                            TimeRemaining = string.Format(base._DeviceWidget.ResourceProvider.GetString("TimeRequired"), diff.Seconds);
                        }
                        else
                        {
                            // Past the deadline, while the percentage is 100 to 200 (up to 57 s
                            // late), the bar is held at 99 and the trim still shows InProgress.
                            // Beyond that the status becomes DeviceStucked, the buttons are
                            // released and the poll counts as bad.
                            if (remainedPercentage >= 100 && remainedPercentage <= 200)
                            {
                                AutoZeroStatus.SetStatus("InProgress");
                                remainedPercentage = 99;
                            }
                            else
                            {
                                remainedPercentage = 99;
                                AutoZeroStatus.SetStatus("DeviceStucked");
                                isBadResponse = true;
                                this.SetButtonState(false);
                            }
                        }

                        // The bar shows the time-based percentage, capped at 99 past the deadline,
                        // not progress reported by the device.
                        zeroCheckProgress.UpdateProgressBarValue(remainedPercentage);
                        labelTimeRemaining.SetLabelText(TimeRemaining);
                    }
                    else
                    {
                        // The trim is no longer reported running. If the failure item returned a
                        // value, the run has finished and its outcome is decided here; otherwise
                        // the device is treated as stuck.
                        if (autoZeroFailureValue != null && autoZeroFailureValue.Value != null)
                        {
                            bool autozeroresult = false;
                            // Waits 3 s and reads AUTO_ZERO_FAILURE again through ReadValue. The
                            // outcome uses this new value, not the one from the poll.
                            Thread.Sleep(3000);
                            autozeroresult = this.Device.ReadValue<bool>("AUTO_ZERO_FAILURE");
                            log.Info("Auto Zero Result" + autozeroresult);
                            var autoZeroTrimStatus = string.Empty;
                            // True means failed. False with no running poll seen gives NotStarted.
                            // False after running polls writes 0 to eeprom_select, and only a good
                            // write status gives Passed; a refused write shows the dialog and
                            // gives eepromError.
                            if (autozeroresult)
                            {
                                autoZeroTrimStatus = "failed";
                            }
                            else if (AutoZeroCount == 0)
                            {
                                autoZeroTrimStatus = "NotStarted";
                            }
                            else
                            {
                                StatusCode Code = Device.Write("eeprom_select", 0);
                                if (!StatusCode.IsGood(Code))
                                {
                                    errorMessage(Code);
                                    autoZeroTrimStatus = "eepromError";
                                }
                                else
                                {
                                    autoZeroTrimStatus = "Passed";
                                }
                            }

                            // Finishing steps: full bar, widget enabled, final status shown,
                            // buttons and long-running flag released, controls hidden, and the
                            // counter reset for the next run before the worker ends.
                            zeroCheckProgress.UpdateProgressBarValue(100);
                            TimeRemaining = string.Format(base._DeviceWidget.ResourceProvider.GetString("TimeRequired"), diff.Seconds);
                            base._DeviceWidget.PublishState("Enabled");
                            AutoZeroStatus.SetStatus(autoZeroTrimStatus);
                            this.SetButtonState(false);
                            base._DeviceWidget.HideControl(ZeroCheckProgressBar);
                            base._DeviceWidget.HideControl(timeRemainingControl);
                            AutoZeroCount = 0;
                            return;
                        }
                        else
                        {
                            // The status was usable but no value came back for the failure item.
                            // The status becomes DeviceStucked and the poll counts as bad, but the
                            // loop goes on.
                            log.Info("Auto Zero trim Device Stucked " + autoZeroFailureValue?.Value?.ToString() + " " + code.Message + " " + code.Code.ToString());
                            AutoZeroStatus.SetStatus("DeviceStucked");
                        }

                        // These steps run on every poll that is neither running nor finished. Each
                        // stuck poll re-enables the widget, hides the controls and resets the
                        // counter again.
                        base._DeviceWidget.PublishState("Enabled");
                        this.SetButtonState(false);
                        zeroCheckProgress.UpdateProgressBarValue(100);
                        base._DeviceWidget.HideControl(ZeroCheckProgressBar);
                        base._DeviceWidget.HideControl(timeRemainingControl);
                        AutoZeroCount = 0;
                        isBadResponse = true;
                    }
                }
                else
                {
                    // One of the three listed codes: the run is shown as stopped and the
                    // long-running flag is cleared. Polling goes on until the bad-response limit
                    // is passed.
                    base._DeviceWidget.PublishState("Enabled");
                    base._DeviceWidget.HideControl(timeRemainingControl);
                    base._DeviceWidget.HideControl(ZeroCheckProgressBar);
                    AutoZeroStatus.SetStatus("AutozeroStopped");
                    Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;

                    if (code.Code == 2150694912)
                    {
                        AutoZeroStatus.SetStatus("DeviceCommunicationLost");
                    }

                    base._DeviceWidget.PublishState("Enabled");
                    isBadResponse = true;
                    this.SetButtonState(false);
                }

                // Bad responses add up over the whole run and are not reset by good polls, so the
                // fourth bad poll ends the worker.
                if (isBadResponse)
                {
                    numberofBadResponse++;
                    if (numberofBadResponse > 3)
                    {
                        log.Info("Auto Zero BadCounter" + isBadResponse + " BadResponse" + numberofBadResponse);
                        zeroCheckProgress.UpdateProgressBarValue(100);
                        base._DeviceWidget.HideControl(timeRemainingControl);
                        base._DeviceWidget.HideControl(ZeroCheckProgressBar);
                        base._DeviceWidget.PublishState("Enabled");
                        // This give-up path also drops the auto_trim_value_Screen hot item before
                        // the worker ends.
                        base._DeviceWidget.ClearHotItem("auto_trim_value_Screen");
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Changes the enable state of the Cancel and Apply buttons
        /// </summary>
        /// <param name="value">if set to <c>true</c> the buttons are disabled.</param>
        public void SetButtonState(bool value)
        {
            var control = base._DeviceWidget.GetControl("Cancel");
            var control1 = base._DeviceWidget.GetControl("Apply");

            if (control != null)
            {
                control.Enabled = !value;
            }

            if (control1 != null)
            {
                control1.Enabled = !value;
            }

            // The same call that disables the buttons sets the device's long-running flag to true,
            // and re-enabling them clears it.
            Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = value;
        }
    }
}
