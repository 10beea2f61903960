/*
 * Starts an electronics trim on the device and follows it to a result. Execute sends the start
 * request: a read of TransmitterCalibrate on HART, or a write of 1 to Perform_Electronics_Trim
 * otherwise. Success starts a foreground thread running ElectronicTrimStatus, while a rejection
 * shows a localized error, resets the TrimStatus control to NotStarted and returns false. The
 * polling thread reads DIGITAL_TRIM_FAILURE at low priority, and on Modbus also
 * UPDATE_IN_PROGRESS, updating the progress bar, time-remaining label and status until a pass or
 * fail result arrives or failing polls run out. SetButtonState disables Cancel and Apply and sets
 * the device's long-running-operation flag while the trim runs.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows;
using Unity;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    /// <summary>
    /// INTRODUCTION - This class does the background polling work of electronic trim. Device must trim 
    /// internal analog signals, output channels, sensor interface circuits, and inter-integrated  
    /// circuits (IIC).
    /// </summary>
    public class StartElectronciTrimOperation : OperationBase, IOperation
    {
        /// <summary>
        ///  INTRODUCTION - For logger.
        /// </summary>
        private static readonly NLog.Logger log = LogManager.GetCurrentClassLogger();
        public IUnityContainer Container { get; set; }
        /// <summary>
        /// Set by Execute before Start. The polling loop tests its IsAlive, which stays true
        /// because the loop runs on this same thread, so every exit is a break.
        /// </summary>
        Thread thread;

        /// <summary>
        /// INTRODUCTION - Initializes a new instance of the StartElectronciTrimOperation class.
        /// </summary>
        /// <param name="deviceDataConfiguration">Parameter of Type IDeviceWidget.</param>
        public StartElectronciTrimOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// INTRODUCTION - This method does execute the electronic trim operation.
        /// </summary>
        /// <returns>Bool value.</returns>
        public override bool Execute()
        {
            object responseCode = null;
            StatusCode code = null;
            // The IsHart feature flag picks the start request; only its status code is used, and
            // the value read is ignored.
            if (Device.IsFeatureEnabled("IsHart"))
            {
                code = Device.Read("TransmitterCalibrate", out responseCode);
            }
            else
            {
                code = Device.Write("Perform_Electronics_Trim", 1);
            }
            if (StatusCode.IsGood(code))
            {
                try
                {
                    // This is a foreground thread, so the process stays running until the polling
                    // loop exits; a failure to create or start it is logged, and Execute still
                    // returns true.
                    thread = new Thread(ElectronicTrimStatus);
                    thread.IsBackground = false;
                    thread.Start();
                }
                catch (Exception ex)
                {
                    log.Error("Exception captured at Electronics trim  operation", ex);
                }
                return true;
            }
            //Modbus supports Write protection variable.
            if (Device.IsFeatureEnabled("IsModbus") && Device.Context.Device.ReadValue<bool>
               ("HART_EnableWriteProtection"))
            {
                // On Modbus with write protection enabled, the device's own message is replaced by
                // the WriteProtect key, so the error box shows that text instead.
                code.Message = "WriteProtect";
            }
            StringBuilder Message = new StringBuilder();
            Message.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
            Message.Append("\r\n");

            //Generate error message from status code if available
            if (!string.IsNullOrEmpty(code.Message))
            {
                // Each CRLF-separated line of the message is looked up as a resource key. The
                // first line carries the localized Device label and ': ', and later lines the same
                // number of spaces; a 6-letter label gives an 8-character prefix, then 8 spaces.
                string errorPrefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                bool firstLine = true;
                foreach (string currLine in code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                {
                    Message.Append(errorPrefix);
                    Message.Append(_DeviceWidget.ResourceProvider.GetString(currLine));
                    Message.Append("\r\n");

                    if (firstLine)
                    {
                        errorPrefix = new string(' ', errorPrefix.Length);
                        firstLine = false;
                    }
                }
            }
            Message.Append(DateTime.Now.ToString());
            //Show error message
            ProlinkMessageBox.Show(Message.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Error);
            // The widget is re-enabled here because no polling thread was started to do it.
            _DeviceWidget.PublishState("Enabled");

            IProLinkStatusControl TrimStatus = _DeviceWidget.GetControl("TrimStatus") as IProLinkStatusControl;
            IProLinkControl progressControl = _DeviceWidget.GetControl("ElectronicsTrimProgressBar");
            // The progress bar is hidden and the status reset only when a TrimStatus control
            // exists on this widget.
            if (TrimStatus != null)
            {
                _DeviceWidget.HideControl(progressControl);
                _DeviceWidget.ShowControl(TrimStatus);
                TrimStatus.SetStatus("NotStarted");
            }
            return false;
        }

        /// <summary>
        /// Polls DIGITAL_TRIM_FAILURE until a pass or fail result arrives, or until consecutive
        /// failing polls exceed three. Each pass is wrapped in try, so an exception is logged and
        /// counted as a failing poll.
        /// </summary>
        public void ElectronicTrimStatus()
        {
            // Disables the widget for the duration; exits that restore it publish Enabled
            // explicitly.
            _DeviceWidget.PublishState("Disabled");
            IProLinkStatusControl TrimStatus = _DeviceWidget.GetControl("TrimStatus") as IProLinkStatusControl;
            _DeviceWidget.GetControl("ElectronicsTrimProgressBar");
            IProLinkControl progressControl = _DeviceWidget.GetControl("ElectronicsTrimProgressBar");
            ProLinkProgressBar progressBar = progressControl as ProLinkProgressBar;
            // progressBar is used without a null check, so the ElectronicsTrimProgressBar control
            // must be a ProLinkProgressBar.
            progressBar.UpdateProgressBarValue(0);
            IProLinkControl TimeRemainin = _DeviceWidget.GetControl("TimeRemaininig");
            ProLinkStaticTextBlock TimeRemaininItem = TimeRemainin as ProLinkStaticTextBlock;

            int consecutiveBadPolls = 0;
            DateTime now = DateTime.UtcNow;
            // The deadline is 35 s plus 410 s for device type 0x000C (445 s in all), or plus one
            // minute otherwise (95 s); totalSeconds holds that figure for the percent calculation.
            DateTime end = now.AddSeconds(35);
            if (Device.Identity.DeviceTypeCode == 0x000C)
            {
                end = end.AddSeconds(410);
            }
            else
            {
                end = end.AddMinutes(1);
            }

            double totalSeconds = (end - now).TotalSeconds;
            if (TrimStatus != null)
            {
                _DeviceWidget.HideControl(progressControl);
                _DeviceWidget.ShowControl(TrimStatus);
                TrimStatus.SetStatus("Started");
            }

            // Stays false on non-Modbus devices. On Modbus it is re-read every pass and, when
            // true, counts as trim progress just like the progress messages.
            bool EflashProgress = false;
            ProLink.Core.Item digitalTrimFailure = new ProLink.Core.Item("DIGITAL_TRIM_FAILURE");
            while (thread.IsAlive)
            {
                try
                {
                    // Leaves at once if the device or the widget has gone away.
                    if (Device == null || _DeviceWidget == null)
                    {
                        break;
                    }
                    // Called at the start of each pass, so Cancel and Apply are disabled again and
                    // the long-running flag set even after a failing poll re-enabled them.
                    SetButtonState(true);
                    ItemValueResult anyobject = null;
                    DiagnosticInfo diagInfo = null;
                    bool EndOfTrimFailure = false;
                    StatusCode code = Device.Read(new ProLink.Core.OperationContext(IOPriority.Low),
                          digitalTrimFailure, out anyobject, out diagInfo);
                    if (Device != null && Device.IsFeatureEnabled("IsModbus"))
                    {
                        EflashProgress = Device.ReadValue<bool>("UPDATE_IN_PROGRESS");
                    }
                    TimeSpan remainTime = end - DateTime.UtcNow;
                    //convert Time Remaining to Percent of progress bar.
                    double totalRemainTimeseconds = remainTime.TotalSeconds;
                    // Elapsed share of the window: with 95 s total and 57 s left, round(100*38/95)
                    // = 40. After the deadline it exceeds 100.
                    int percentRemain = (int)Math.Round(100.0 * (totalSeconds - totalRemainTimeseconds) / totalSeconds);
                    bool isGoodPoll = true;

                    // These three codes always make a bad poll, and on Modbus any non-good status
                    // does too; on other protocols, a non-good status outside these codes still
                    // goes down the good-poll path.
                    if (code.Code == 0x80310000 || code.Code == 0x809B0000 || code.Code == 0x809D0000)
                    {
                        isGoodPoll = false;
                    }
                    if (Device != null && Device.IsFeatureEnabled("IsModbus") && !StatusCode.IsGood(code))
                    {
                        isGoodPoll = false;
                    }

                    if (isGoodPoll)
                    {
                        if (code.Message == "AutozeroProgress" || code.Message == "FieldDeviceMalfuntion" || EflashProgress == true)
                        {
                            SetButtonState(true);
                            if (_DeviceWidget != null)
                            {
                                _DeviceWidget.PublishState("Disabled");
                                _DeviceWidget.ShowControl(progressControl);
                                _DeviceWidget.ShowControl(TimeRemainin);
                            }
                            string time = string.Empty;
                            // With over a minute left, the label shows minutes and seconds (95 s
                            // shows as 1 and 35); with a minute or less, it shows seconds only.
                            if (_DeviceWidget != null && remainTime.TotalSeconds > 60)
                            {
                                TrimStatus.SetStatus("InProgress");
                                time = string.Format(_DeviceWidget.ResourceProvider.GetString("TimeRequiredinFormat"), remainTime.Minutes, remainTime.Seconds);
                            }
                            else if (_DeviceWidget != null && remainTime.TotalSeconds <= 60 && remainTime.TotalSeconds > 0)
                            {
                                TrimStatus.SetStatus("InProgress");
                                time = string.Format(_DeviceWidget.ResourceProvider.GetString("TimeRequired"), remainTime.Seconds);
                            }
                            else if (percentRemain >= 100 && percentRemain <= 200)
                            {
                                TrimStatus.SetStatus("InProgress");
                                percentRemain = 99;
                            }
                            else
                            {
                                percentRemain = 99;
                                TrimStatus.SetStatus("DeviceStucked");
                                EndOfTrimFailure = true;

                                SetButtonState(false);
                            }
                            progressBar.UpdateProgressBarValue(percentRemain);
                            // time stays empty past the deadline, which clears the label.
                            TimeRemaininItem.SetLabelText(time);

                        }
                        else if ((anyobject != null) && (anyobject.Value != null))
                        {
                            //Trim Failure
                            bool digitalTrimFail = false;
                            // Non-Modbus devices use the polled value directly; Modbus waits 3 s
                            // and reads DIGITAL_TRIM_FAILURE again by name before using it.
                            if (!Device.IsFeatureEnabled("IsModbus"))
                            {
                                digitalTrimFail = Convert.ToBoolean(anyobject.Value);
                            }
                            else
                            {
                                Thread.Sleep(3000);
                                digitalTrimFail = Device.ReadValue<bool>("DIGITAL_TRIM_FAILURE");
                            }
                            string trimStatus = string.Empty;
                            if (digitalTrimFail)
                            {
                                trimStatus = "failed";
                            }
                            else
                            {
                                // For device type 0x000C, a passing trim also needs eeprom_select
                                // written to 0. A rejected write shows the device error through
                                // ErrorMessage and ends with status eepromError instead of Passed.
                                if (Device.Identity.DeviceTypeCode == 0x000C)
                                {
                                    StatusCode eepromsetCode = Device.Write("eeprom_select", 0);
                                    if (!StatusCode.IsGood(eepromsetCode))
                                    {
                                        ErrorMessage(eepromsetCode);
                                        trimStatus = "eepromError";
                                    }
                                    else
                                    {
                                        trimStatus = "Passed";
                                    }
                                }
                                else
                                {
                                    trimStatus = "Passed";
                                }
                            }

                            // Any result, pass or fail, ends the loop after restoring the buttons,
                            // hiding progress and re-enabling the widget.
                            TrimStatus.SetStatus(trimStatus);
                            progressBar.UpdateProgressBarValue(100);
                            Thread.Sleep(100);
                            SetButtonState(false);
                            _DeviceWidget.HideControl(TimeRemainin);
                            _DeviceWidget.HideControl(progressControl);
                            _DeviceWidget.PublishState("Enabled");
                            break;
                        }
                        else
                        {
                            // A good poll with no value and no sign of progress is treated as
                            // stuck and counted as a failing poll, unlike a progress poll, which
                            // resets the count.
                            if (anyobject != null && code != null)
                            {
                                log.Info("Electronics Trim " + anyobject.Value + code.Message + code.Code);
                            }
                            TrimStatus.SetStatus("DeviceStucked");
                            EndOfTrimFailure = true;
                            SetButtonState(false);
                        }
                    }
                    else
                    {
                        if (_DeviceWidget != null)
                        {
                            _DeviceWidget.PublishState("Enabled");
                            _DeviceWidget.HideControl(TimeRemainin);
                            _DeviceWidget.HideControl(progressControl);
                        }
                        // A bad poll restores the widget and shows ElectronicsTrimStopped,
                        // replaced by DeviceCommunicationLost for code 0x80310000; polling still
                        // continues until the failure count is exceeded.
                        TrimStatus.SetStatus("ElectronicsTrimStopped");
                        Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                        if (code.Code == 0x80310000)
                        {
                            TrimStatus.SetStatus("DeviceCommunicationLost");
                        }
                        EndOfTrimFailure = true;
                        SetButtonState(false);
                    }
                    // The counter resets on a good poll, so the fourth consecutive failing poll
                    // ends the loop. The count is checked only while the widget is not null.
                    if (EndOfTrimFailure == true)
                    {
                        consecutiveBadPolls++;
                        // With a null widget the count is not checked here; the next pass leaves
                        // through the null check at the top of the loop.
                        if (_DeviceWidget != null)
                        {
                            if (consecutiveBadPolls > 3)
                            {
                                log.Info("Electronics Trim Bad Response Counter " + EndOfTrimFailure.ToString() + " " + consecutiveBadPolls.ToString());
                                // This exit fills the bar and re-enables the widget, while the
                                // status set by the failing poll stays shown.
                                progressBar.UpdateProgressBarValue(100);
                                _DeviceWidget.HideControl(TimeRemainin);
                                _DeviceWidget.HideControl(progressControl);
                                _DeviceWidget.PublishState("Enabled");
                                break;
                            }
                        }
                    }
                    else
                    {
                        consecutiveBadPolls = 0;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and counted as a failing poll.
                    log.Error("Exception is captured in Electronic Trim {0}:" + ex.Message);
                    consecutiveBadPolls++;
                    if (consecutiveBadPolls > 3)
                    {
                        // Leaving here does not restore the controls or publish Enabled, unlike
                        // the exit above.
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Shows a status code as an error box: the TransmitterRejectedValue text, then each CRLF
        /// line of the code's message looked up as a resource key with the aligned Device prefix,
        /// then the local time. Called when the eeprom_select write is rejected.
        /// </summary>
        public void ErrorMessage(StatusCode Code)
        {
            StringBuilder Message = new StringBuilder();
            Message.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
            Message.Append("\r\n");

            //Generate error message from status code if available
            if (!string.IsNullOrEmpty(Code.Message))
            {
                string errorPrefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                bool firstLine = true;
                foreach (string currLine in Code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                {
                    Message.Append(errorPrefix);
                    Message.Append(_DeviceWidget.ResourceProvider.GetString(currLine));
                    Message.Append("\r\n");

                    if (firstLine)
                    {
                        errorPrefix = new string(' ', errorPrefix.Length);
                        firstLine = false;
                    }
                }
            }
            Message.Append(DateTime.Now.ToString());
            //Show error message
            ProlinkMessageBox.Show(Message.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Error);
        }
        /// <summary>
        /// Builds and shows the same error box as ErrorMessage for the given status code; an empty
        /// message yields only the rejection text and the timestamp.
        /// </summary>
        public void DisplayResponseCodeMessage(StatusCode ResponseCode)
        {
            StringBuilder Message = new StringBuilder();
            Message.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
            Message.Append("\r\n");

            //Generate error message from status code if available
            if (!string.IsNullOrEmpty(ResponseCode.Message))
            {
                string errorPrefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                bool firstLine = true;
                foreach (string currLine in ResponseCode.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                {
                    Message.Append(errorPrefix);
                    Message.Append(_DeviceWidget.ResourceProvider.GetString(currLine));
                    Message.Append("\r\n");

                    if (firstLine)
                    {
                        errorPrefix = new string(' ', errorPrefix.Length);
                        firstLine = false;
                    }
                }
            }
            Message.Append(DateTime.Now.ToString());
            //Show error message
            ProlinkMessageBox.Show(Message.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Error);

        }
        /// <summary>
        /// To set the button status in progress bar.
        /// </summary>
        /// <param name="value">
        /// Bool value
        /// </param>
        public void SetButtonState(bool value)
        {
            // true disables Cancel and Apply, and false enables them; missing controls are
            // skipped, but the long-running flag is always set to value.
            IProLinkControl Cancel = _DeviceWidget.GetControl("Cancel");
            IProLinkControl Apply = _DeviceWidget.GetControl("Apply");
            if (Cancel != null)
            {
                Cancel.Enabled = !value;
            }
            if (Apply != null)
            {
                Apply.Enabled = !value;
            }
            Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = value;
        }
    }
}
