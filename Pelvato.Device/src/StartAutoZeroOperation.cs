/*
 * Starts an auto zero trim on the device and then follows it on a worker thread, updating the
 * widget's status, progress bar and remaining-time text. Execute sends the start request. On
 * success it shows the progress bar and runs StartAutoZeroCalibration on a new thread; on
 * rejection it shows an error dialog and resets the controls. The worker polls AUTO_ZERO_FAILURE
 * until it reaches a result, a stopping status or too many bad responses. SetButtonState locks or
 * unlocks the buttons and sets the long-running flag together.
 */
namespace Pelvato.Device
{
	using ProLink.Core;
	using ProLink.Core.Client;
	using ProLink.Core.UI;
	using ProLink.Controls;
	using ProLink.DeviceUI;
    using System;
    using Unity;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using System.Windows;
    using ProLink.MessageBox;

    public class StartAutoZeroOperation : OperationBase, IOperation, IDisposable
    {
        /// <summary>
        /// Worker thread running StartAutoZeroCalibration; that method's loop tests this thread's
        /// IsAlive while running on it and exits through its return statements.
        /// </summary>
        private Thread thread;
        /// <summary>
        /// Counts polls that reported the trim in progress. A finished result with a count of 0 is
        /// shown as NotStarted rather than Passed, and the count returns to 0 whenever tracking
        /// ends.
        /// </summary>
        int AutoZeroCount = 0;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="StartAutoZeroOperation" /> class.
        /// </summary>
        public StartAutoZeroOperation(IDeviceWidget deviceDataConfiguration)
          : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Starts the auto zero trim on the device.
        /// </summary>
        /// <returns>
        ///   <c>false</c> if the device rejected the auto zero request; otherwise, <c>true</c>.
        /// </returns>
        public override bool Execute()
        {
            try
            {
                object registerValue = null;
                StatusCode status = null;
                // HART devices start the trim through a read of StartAutoZero; other protocols
                // write 1 to Perform_Auto_Zero_Trim. Only the returned status decides between the
                // two branches below.
                if (this.Device.IsFeatureEnabled("IsHart") == true)
                {
                    
                    status = this.Device.Read("StartAutoZero", out registerValue);
                }
                else
                {
                    status = this.Device.Write("Perform_Auto_Zero_Trim", 1);
                }

                if (StatusCode.IsGood(status))
                {
                    // The progress bar is looked up with an as cast. If it is absent, the
                    // dereference throws, the catch logs it, and Execute returns true without
                    // starting the worker.
                    ProLinkProgressBar pr_status = this._DeviceWidget.GetControl("ZeroCheckProgressBar") as ProLinkProgressBar;
                    pr_status.UpdateProgressBarValue(0);
                    pr_status.Visible = true;

                    
                    thread = new System.Threading.Thread(StartAutoZeroCalibration);
                    thread.Name = "StartAutoZeroCalibration";
                    // Execute returns true right after starting the worker, without waiting for
                    // the trim to finish.
                    thread.Start();
                    thread.IsBackground = true;                    
                }
                else
                {
                    // On a Modbus device with HART write protection enabled, the status message is
                    // replaced by WriteProtect, so the dialog shows that resource text instead of
                    // the device's own message.
                    if (Device.IsFeatureEnabled("IsModbus")
                        && Device.Context.Device.ReadValue<bool>("HART_EnableWriteProtection"))
                    {
                        //HART Write Protect is ON. so overridding error code.
                        status.Message = "WriteProtect";
                    }
                    StringBuilder deviceErrorString_resource = new StringBuilder();
                    deviceErrorString_resource.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));

                    deviceErrorString_resource.Append("\r\n");
                    if (!string.IsNullOrEmpty(status.Message))
                    {
                        string prefix = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool isfirst = true;
                        // Each CRLF-separated line of the status message is looked up as a
                        // resource key. Only the first line carries the Device prefix, and later
                        // lines get that many spaces so they align under it. For example, with the
                        // 8-character prefix "Device: ", a two-line message shows its second line
                        // after 8 spaces.
                        foreach (string message in status.Message.Split(new[] { "\r\n" }, StringSplitOptions.None))
                        {
                            deviceErrorString_resource.Append(prefix);
                            deviceErrorString_resource.Append(this._DeviceWidget.ResourceProvider.GetString(message));
                            deviceErrorString_resource.Append("\r\n");
                            if (isfirst)
                            {
                                prefix = new string(' ', prefix.Length);
                                isfirst = false;
                            }
                        }
                    }
                    deviceErrorString_resource.Append(DateTime.Now.ToString());
                    ProlinkMessageBox.Show(deviceErrorString_resource.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                    // After the dialog the widget is re-enabled. When the AutoZeroStatus control
                    // exists, the progress bar is hidden and the status reset to NotStarted; the
                    // false return reports the rejection.
                    _DeviceWidget.PublishState("Enabled");

                    IProLinkStatusControl autoZeroStatus = this._DeviceWidget.GetControl("AutoZeroStatus") as IProLinkStatusControl;
                    IProLinkControl zeroProgressBar = this._DeviceWidget.GetControl("ZeroCheckProgressBar");
                    if (autoZeroStatus != null)
                    {
                        _DeviceWidget.HideControl(zeroProgressBar);
                        autoZeroStatus.SetStatus("NotStarted");
                    }

                    return false;
                }
            }
            catch (Exception exception)
            {
                // Only the exception message is logged, and the method falls through to return
                // true.
                log.Error(exception.Message);
            }
            return true;
        }

        /// <summary>
        /// Disables the widget, shows the status, progress bar and remaining-time text, then polls
        /// the device until a result, a stopping status or repeated bad responses end the loop.
        /// Every return re-enables the widget.
        /// </summary>
        public void StartAutoZeroCalibration()
        {            
            _DeviceWidget.PublishState("Disabled");

            IProLinkStatusControl autoZeroStatus = this._DeviceWidget.GetControl("AutoZeroStatus") as IProLinkStatusControl;
            _DeviceWidget.ShowControl(autoZeroStatus);

            IProLinkControl zeroProgressBar = this._DeviceWidget.GetControl("ZeroCheckProgressBar");



            if (autoZeroStatus != null)
            {
                _DeviceWidget.HideControl(zeroProgressBar);
                autoZeroStatus.SetStatus("Started");
            }
            
            ProLinkProgressBar _ProlinkProgressBar = zeroProgressBar as ProLinkProgressBar;
            _ProlinkProgressBar.UpdateProgressBarValue(0);
            _DeviceWidget.ShowControl(zeroProgressBar);

            IProLinkControl pr_time = _DeviceWidget.GetControl("TimeRemaininig");
            ProLinkStaticTextBlock Pr_TB = pr_time as ProLinkStaticTextBlock;
            _DeviceWidget.ShowControl(pr_time);

            int badResponse1c = 0;

            // The time budget is 30 seconds plus 1 minute, 90 seconds in all. totalMilliseconds is
            // filled from TotalSeconds, so it holds 90 and is the denominator of the percentage.
            DateTime CurUTCTime = DateTime.UtcNow;
            DateTime endDateTime = CurUTCTime.AddSeconds(30);
            endDateTime = endDateTime.AddMinutes(1);
            double totalMilliseconds = (endDateTime - CurUTCTime).TotalSeconds;

            ProLink.Core.Item autoTrimFailureItem = new ProLink.Core.Item("AUTO_ZERO_FAILURE");
            bool isUpdateInprogress_1C = false;
            while (thread.IsAlive)
            {
                ItemValueResult transmitterItemValueResult = null;
                DiagnosticInfo transmitterDiagnosticInfo = null;
                bool isBadResponseValue = false;                
                StatusCode autoZeroTrimStatus = this.Device.Read(new OperationContext(IOPriority.Utility), autoTrimFailureItem, out transmitterItemValueResult, out transmitterDiagnosticInfo);
                

                if (this.Device.IsFeatureEnabled("IsModbus"))
                {
                    // On Modbus, the UPDATE_IN_PROGRESS register also counts as the trim still
                    // running, whatever the status message says.
                    isUpdateInprogress_1C = this.Device.ReadValue<bool>("UPDATE_IN_PROGRESS");
                }
                TimeSpan remainingTime = endDateTime - DateTime.UtcNow;
                double secondsRemaining = remainingTime.TotalSeconds;
                // Share of the 90-second budget used: with 45 seconds left, 100 × (90 − 45) / 90 =
                // 50. The value passes 100 after the deadline; 45 seconds late gives 150.
                int currentPercentage = (int)Math.Round(100 * (totalMilliseconds - secondsRemaining) / totalMilliseconds);

                bool retryConditionMet = true;

                // These three status codes always lead to the error branch below, on any protocol.
                if ((autoZeroTrimStatus.Code == 2150694912) || (autoZeroTrimStatus.Code == 2157641728) || (autoZeroTrimStatus.Code == 2157772800))
                {
                    retryConditionMet = false;
                }

                //for HART - the retry condition is not okay. That is the reason for retry condition for Modbus
                if (this.Device.IsFeatureEnabled("IsModbus") == true)
                {
                    // On Modbus, any status that is not good also takes the error branch; on HART,
                    // other non-good statuses still reach the checks below.
                    if (!StatusCode.IsGood(autoZeroTrimStatus))
                    {
                        retryConditionMet = false;
                    }
                }

                if (retryConditionMet)
                {
                    // The trim counts as running when the read's message is AutozeroProgress or
                    // FieldDeviceMalfuntion, or when the Modbus update flag is set; the buttons
                    // are locked and the poll is counted.
                    if ((autoZeroTrimStatus.Message == "AutozeroProgress") || (autoZeroTrimStatus.Message == "FieldDeviceMalfuntion") || isUpdateInprogress_1C)
                    {
                        SetButtonState(true);
                        _DeviceWidget.PublishState("Disabled");
                        _DeviceWidget.ShowControl(pr_time);
                        _DeviceWidget.ShowControl(zeroProgressBar);
                        AutoZeroCount = AutoZeroCount + 1;

                        SetButtonState(true);

                        //Time left in progressbar
                        string durationStringE = string.Empty;
                        // With more than 60 seconds left the text uses the minutes-and-seconds
                        // format, and from 60 seconds down to just above 0 it shows only seconds.
                        // After the deadline and up to 200 percent (90 more seconds), the status
                        // stays InProgress at 99 percent with an empty time text. Beyond that the
                        // device is marked stuck, a bad response is recorded and the buttons are
                        // unlocked.
                        if (remainingTime.TotalSeconds > 60)
                        {
                            autoZeroStatus.SetStatus("InProgress");
                            durationStringE = string.Format(_DeviceWidget.ResourceProvider.GetString("TimeRequiredinFormat"), remainingTime.Minutes, remainingTime.Seconds);
                        }
                        else if (remainingTime.TotalSeconds <= 60 && remainingTime.TotalSeconds > 0)
                        {
                            autoZeroStatus.SetStatus("InProgress");
                            durationStringE = string.Format(_DeviceWidget.ResourceProvider.GetString("TimeRequired"), remainingTime.Seconds);
                        }
                        //100 - 200 wait for extra seconds for reset
                        else if (currentPercentage >= 100 && currentPercentage <= 200)
                        {
                            autoZeroStatus.SetStatus("InProgress");
                            currentPercentage = 99;
                        }
                        else
                        {
                            currentPercentage = 99;
                            autoZeroStatus.SetStatus("DeviceStucked");
                            isBadResponseValue = true;
                            SetButtonState(false);
                        }

                        _ProlinkProgressBar.UpdateProgressBarValue(currentPercentage);
                        Pr_TB.SetLabelText(durationStringE);
                    }
                    else
                    {
                        // A non-null value means the trim has finished. HART takes the result from
                        // this read's value, while Modbus waits 3 seconds and then reads
                        // AUTO_ZERO_FAILURE_Alert instead.
                        if (transmitterItemValueResult != null
                            && transmitterItemValueResult.Value != null)
                        {
                            bool isAutoTrimFailed = false;
                            if (!this.Device.IsFeatureEnabled("IsModbus"))
                                isAutoTrimFailed = Convert.ToBoolean(transmitterItemValueResult.Value);
                            else
                            {
                                System.Threading.Thread.Sleep(3000);//wait for 3 seconds for update in progress register to be modified after completing auto zero                      
                                isAutoTrimFailed = this.Device.ReadValue<bool>("AUTO_ZERO_FAILURE_Alert");                                
                            }

                            log.Info("Auto Zero Result" + isAutoTrimFailed.ToString());

                            string autoZeroResult = string.Empty;
                            // A failure flag takes precedence; otherwise Passed is shown only if
                            // at least one in-progress poll was seen, and NotStarted if none was.
                            if (isAutoTrimFailed)
                            {
                                autoZeroResult = "failed"; // Failed
                            }
                            else if (AutoZeroCount == 0)
                            {
                                autoZeroResult = "NotStarted"; // Initial
                            }
                            else
                            {
                                autoZeroResult = "Passed"; // Passed
                            }
                            autoZeroStatus.SetStatus(autoZeroResult);
                            _DeviceWidget.PublishState("Enabled");
                            _ProlinkProgressBar.UpdateProgressBarValue(100);

                            SetButtonState(false);
                            _DeviceWidget.HideControl(zeroProgressBar);
                            _DeviceWidget.HideControl(pr_time);
                            AutoZeroCount = 0;
                            return;
                        }
                        else
                        {
                            // A null value with a usable status is treated as stuck. The controls
                            // are reset as for a result, but the loop keeps polling and the bad
                            // response is counted.
                            log.Info("Auto Zero trim Device Stucked " + transmitterItemValueResult?.Value?.ToString() + " " + autoZeroTrimStatus.Message + " " + autoZeroTrimStatus.Code.ToString());
                            autoZeroStatus.SetStatus("DeviceStucked");//if something wrong, we assume that auto trim is failed                        
                            _DeviceWidget.PublishState("Enabled");
                            _ProlinkProgressBar.UpdateProgressBarValue(100);

                            SetButtonState(false);
                            _DeviceWidget.HideControl(zeroProgressBar);
                            _DeviceWidget.HideControl(pr_time);
                            AutoZeroCount = 0;
                            isBadResponseValue = true;
                        }

                    }
                }
                else//error check , read too early or too late, unknown error?
                {
                    // Error path: the UI is reset, the long-running flag cleared and tracking
                    // ends.
                    _DeviceWidget.PublishState("Enabled");
                    _DeviceWidget.HideControl(pr_time);
                    _DeviceWidget.HideControl(zeroProgressBar);
                    this.SetButtonState(false);
                    autoZeroStatus.SetStatus("AutozeroStopped");
                    Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;

                    // The status is first set to AutozeroStopped; the first of the three listed
                    // codes overrides it with DeviceCommunicationLost.
                    if (autoZeroTrimStatus.Code == 2150694912)
                    {
                        autoZeroStatus.SetStatus("DeviceCommunicationLost");
                    }
                    _DeviceWidget.PublishState("Enabled");
                    return;
                }

                // The counter is logged before it is incremented. On the fourth bad response
                // (count above 3), the worker resets the controls, clears the
                // auto_trim_value_Screen hot item and returns.
                if (isBadResponseValue)
                {
                    log.Info("Auto Zero BadCounter" + isBadResponseValue.ToString() + " BadResponse" + badResponse1c.ToString());
                    badResponse1c++;
                    if (badResponse1c > 3)
                    {
                        _ProlinkProgressBar.UpdateProgressBarValue(100);
                        _DeviceWidget.HideControl(pr_time);
                        _DeviceWidget.HideControl(zeroProgressBar);
                        this._DeviceWidget.PublishState("Enabled");
                        this._DeviceWidget.ClearHotItem("auto_trim_value_Screen");
                        return;
                    }
                }

            }
        }

        /// <summary>
        /// Passing true locks the controls for a running trim, and false unlocks them. For
        /// SignalProcessingWidget and AutoZeroSelectionWidget, Cancel and Apply (when present) are
        /// enabled as the opposite of value. For any other widget, the
        /// OptimizeSignalProcessingWizard buttons get false, false, false while running and true,
        /// false, true afterwards, and its close button follows. The long-running flag is set to
        /// value, but in the wizard case only when that wizard is found.
        /// </summary>
        public void SetButtonState(bool value)
        {
            if ((_DeviceWidget.Name == "SignalProcessingWidget") || (_DeviceWidget.Name == "AutoZeroSelectionWidget"))
            {
                IProLinkControl cancel = this._DeviceWidget.GetControl("Cancel");
                IProLinkControl apply = this._DeviceWidget.GetControl("Apply");
                if (cancel != null)
                {
                    cancel.Enabled = !value;
                }
                if(apply != null)
                {
                    apply.Enabled = !value;
                }
                this.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = value;

            }
            else
            {
                IDeviceWidget wizardOptimizeWidget = this.Device.Context.GetWidget("OptimizeSignalProcessingWizard");
                if (wizardOptimizeWidget != null)
                {
                    WizardWidget wizardWidet = wizardOptimizeWidget.Widget as WizardWidget;
                    if (value)
                    {
                        wizardWidet.SetButtonState(false, false, false);
                        wizardWidet.SetCloseButtonState(false);
                    }
                    else
                    {
                        wizardWidet.SetButtonState(true, false, true);
                        wizardWidet.SetCloseButtonState(true);

                    }
                    this.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = value;
                }
            }
           
        }

        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
    }
}
