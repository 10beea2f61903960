/*
 * Runs the analog output feedback test and tracks it until the device reports a result. Execute
 * reads StartAnalogFeedback; an access-restricted or non-good status shows an error and returns
 * false, otherwise it starts a foreground thread running Analog4_20ma and returns true. That
 * thread polls CONT_METER_VERIF_ERR at low priority, drives the progress bar, time-remaining label
 * and FeedbackTestStatusResult status, and reads ao_fb_result once the device stops reporting
 * progress. SetButtonState toggles Cancel and the device's long-running-operation flag. The widget
 * is published Disabled while polling and Enabled again when a known result code or a failing poll
 * ends the test.
 */
using System;
using System.Text;
using System.Threading;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using ProLink.MessageBox;
using System.Windows;
using ProLink.DeviceUI;
using NLog;

namespace Pelvato.Device
{
    /// <summary>
    /// INTRODUCTION - This class does the background polling work of the analog output feedback test.
    /// </summary>
    public class FeedbackTestOperation : OperationBase, IOperation
    {
        /// <summary>
        /// INTRODUCTION - For logger.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Polling thread started by Execute. Analog4_20ma loops on its IsAlive, which stays true
        /// because the loop runs on this same thread, so the loop ends only through a break.
        /// </summary>
        Thread thread;

        /// <summary>
        /// INTRODUCTION - Initializes a new instance of the FeedbackTestOperation class.
        /// </summary>
        /// <param name="deviceDataConfiguration">Parameter of Type IDeviceWidget.</param>
        public FeedbackTestOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// INTRODUCTION - This method does execute action of scheduled task feedback test.
        /// </summary>
        /// <returns>Bool value.</returns>
        public override bool Execute()
        {
            object anyobject;
            // The status of this read decides the path: an AccessRestricted message, any other
            // non-good status, or success, which starts polling.
            StatusCode code = Device.Read("StartAnalogFeedback", out anyobject);
            if (code.Message == "AccessRestricted")
            {
                StringBuilder FeedbackTestProbitHoldvalue = new StringBuilder();
                FeedbackTestProbitHoldvalue.Append(_DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg"));
                FeedbackTestProbitHoldvalue.Append("\r\n");
                FeedbackTestProbitHoldvalue.Append(_DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg_MV"));
                FeedbackTestProbitHoldvalue.Append("\r\n");
                // The 4-20 mA line is left out only for device type 0x57 from vendor 0x26.
                if (!((Device.Identity.DeviceTypeCode == 0x57) && (Device.Identity.VendorCode == 0x26)))
                {
                    FeedbackTestProbitHoldvalue.Append(_DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg_4_20mA"));
                    FeedbackTestProbitHoldvalue.Append("\r\n");
                }
                FeedbackTestProbitHoldvalue.Append(_DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg_Sensor_base"));
                FeedbackTestProbitHoldvalue.Append("\r\n");
                FeedbackTestProbitHoldvalue.Append(_DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg_delay"));

                ProlinkMessageBox.Show(FeedbackTestProbitHoldvalue.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Error);
                // Returns false without starting the polling thread or changing the status
                // control.
                return false;
            }
            if (!StatusCode.IsGood(code))
            {
                StringBuilder Message = new StringBuilder();
                Message.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                Message.Append("\r\n");

                //Generate error message from status code if available
                if (!string.IsNullOrEmpty(code.Message))
                {
                    // Each CRLF-separated line of the status message is looked up as a resource
                    // key. The first line gets the localized Device label plus ': ', and later
                    // lines get the same number of spaces so they align; for example, an
                    // 8-character prefix 'Device: ' becomes 8 spaces.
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

                // After the error, the status control is shown reset to NotStarted and the widget
                // is re-enabled so the test can be started again.
                IProLinkStatusControl TrimStatus = _DeviceWidget.GetControl("FeedbackTestStatusResult") as IProLinkStatusControl;
              
                _DeviceWidget.ShowControl(TrimStatus);
                TrimStatus.SetStatus("NotStarted");
                _DeviceWidget.PublishState("Enabled");

                return false;
            }
            try
            {
                // IsBackground false makes this a foreground thread, which keeps the process
                // running until the polling loop exits.
                thread = new Thread(Analog4_20ma);
                thread.IsBackground = false;
                thread.Start();
            }
            catch (Exception ex)
            {
                // A failure to create or start the thread is only logged; Execute still returns
                // true.
                log.Error("Exception captured at Analog4_20ma trim  operation", ex);
            }
            return true;
        }

        public void Analog4_20ma()
        {
            // Disables the widget for the test; the exits below that restore it call
            // PublishState("Enabled") explicitly.
            _DeviceWidget.PublishState("Disabled");
            IProLinkStatusControl TrimStatus = _DeviceWidget.GetControl("FeedbackTestStatusResult") as IProLinkStatusControl;
            
			IProLinkControl progressControl = _DeviceWidget.GetControl("FeedbacktestProgressBar");
            ProLinkProgressBar progressBar = progressControl as ProLinkProgressBar;
            // Progress starts at 0, and the bar is hidden below until the device reports progress.
            progressBar.UpdateProgressBarValue(0);
            IProLinkControl TimeRemainin = _DeviceWidget.GetControl("TimeRemaininig");
            ProLinkStaticTextBlock TimeRemaininItem = TimeRemainin as ProLinkStaticTextBlock;
            int consecutiveBadPolls = 0;
            // The test gets a 40-second window, so totalSeconds is 40 and serves as the base for
            // the percent figure.
            DateTime now = DateTime.UtcNow;
            DateTime end = now.AddSeconds(40);
            end = end.AddMinutes(0);
            double totalSeconds = (end - now).TotalSeconds;
            if (TrimStatus != null)
            {
                _DeviceWidget.HideControl(progressControl);
                TrimStatus.SetStatus("Started");
            }
            ProLink.Core.Item digitalTrimFailure = new ProLink.Core.Item("CONT_METER_VERIF_ERR");
            while (thread.IsAlive)
            {
                ItemValueResult anyobject = null;
                DiagnosticInfo diagInfo = null;
                bool FeedbackTestEndbyfail = false;
                StatusCode code = Device.Read(new ProLink.Core.OperationContext(IOPriority.Low), digitalTrimFailure, out anyobject, out diagInfo);
                TimeSpan remainTime = end - DateTime.UtcNow;
                //convert Time Remaining to Percent of progress bar.
                double totalRemainTimeseconds = remainTime.TotalSeconds;
                // Elapsed share of the window: with 30 s left of 40, round(100*10/40) = 25. After
                // the deadline it passes 100; being 6 s late gives round(100*46/40) = 115.
                int percentRemain = (int)Math.Round(100.0 * (totalSeconds - totalRemainTimeseconds) / totalSeconds);
                bool isGoodPoll = true;

                // These three status codes mark the poll as bad and send it to the stop branch;
                // any other code, good or not, is treated as a good poll.
                if (code.Code == 0x80310000 || code.Code == 0x809B0000 || code.Code == 0x809D0000)
                {
                    isGoodPoll = false;
                }

                if (isGoodPoll)
                {
                    // Either message means the test is still running on the device, so progress
                    // and remaining time are shown instead of a result.
                    if (code.Message == "AutozeroProgress" || code.Message == "FieldDeviceMalfuntion")
                    {
                        SetButtonState(true);
                        _DeviceWidget.ShowControl(progressControl);
                        _DeviceWidget.ShowControl(TimeRemainin);
                        string time = string.Empty;
                        // With the 40-second window, remaining time never exceeds 60 s, so the
                        // seconds-only branch is the one reached; for example, 25 s left shows 25.
                        if (remainTime.TotalSeconds > 60)
                        {
                            TrimStatus.SetStatus("InProgress");
                            time = string.Format(_DeviceWidget.ResourceProvider.GetString("TimeRequiredinFormat"), remainTime.Minutes, remainTime.Seconds);
                        }
                        else if (remainTime.TotalSeconds <= 60 && remainTime.TotalSeconds > 0)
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
                            FeedbackTestEndbyfail = true;
                            SetButtonState(false);
                        }
                        progressBar.UpdateProgressBarValue(percentRemain);
                        // time is still empty once the deadline has passed, which blanks the
                        // label.
                        TimeRemaininItem.SetLabelText(time);

                    }
                    else if ((anyobject != null) && (anyobject.Value != null))
                    {
                        int AnalogFeedbackResult = Device.ReadValue<int>("ao_fb_result");
                        log.Info("Feedback Test Result" + AnalogFeedbackResult.ToString());
                        // Codes 0 to 3 set NotRun, Passed, Failed or NotLicensed, fill the bar,
                        // hide progress and re-enable the widget. Any other value sets no status
                        // and leaves the widget disabled, though the loop still ends.
                        switch (AnalogFeedbackResult)
                        {
                            case 0:
                                TrimStatus.SetStatus("NotRun");
                                progressBar.UpdateProgressBarValue(100);
                                Thread.Sleep(100);
                                _DeviceWidget.HideControl(progressControl);
                                _DeviceWidget.HideControl(TimeRemainin);
                                _DeviceWidget.PublishState("Enabled");
                                break;
                            case 1:
                                TrimStatus.SetStatus("Passed");
                                progressBar.UpdateProgressBarValue(100);
                                Thread.Sleep(100);
                                _DeviceWidget.HideControl(progressControl);
                                _DeviceWidget.HideControl(TimeRemainin);
                                _DeviceWidget.PublishState("Enabled");
                                break;
                            case 2:
                                TrimStatus.SetStatus("Failed");
                                progressBar.UpdateProgressBarValue(100);
                                Thread.Sleep(100);
                                _DeviceWidget.HideControl(TimeRemainin);
                                _DeviceWidget.HideControl(progressControl);
                                _DeviceWidget.PublishState("Enabled");
                                break;
                            case 3:
                                TrimStatus.SetStatus("NotLicensed");
                                progressBar.UpdateProgressBarValue(100);
                                _DeviceWidget.HideControl(TimeRemainin);
                                _DeviceWidget.HideControl(progressControl);
                                _DeviceWidget.PublishState("Enabled");
                                break;
                            default:
                                break;
                        }
                        // Every result ends polling, re-enables Cancel and clears the long-running
                        // flag.
                        SetButtonState(false);
                        break;
                    }
                }
                else
                {
                    // A bad poll shows FeedbackTestStopped, replaced by DeviceCommunicationLost
                    // for code 0x80310000, and restores the widget, but polling continues until
                    // the failure count is exceeded.
                    log.Info("Feedback Test " + (anyobject != null ? anyobject.Value : null) + code.Message + code.Code);
                    _DeviceWidget.PublishState("Enabled");
                    _DeviceWidget.HideControl(TimeRemainin);
                    _DeviceWidget.HideControl(progressControl);
                    TrimStatus.SetStatus("FeedbackTestStopped");
                    Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                    if (code.Code == 0x80310000)
                    {
                        TrimStatus.SetStatus("DeviceCommunicationLost");

                    }
                    SetButtonState(false);
                    FeedbackTestEndbyfail = true;
                }
                // The failure count is never reset in this method, so the fourth failing poll in
                // total, not only in a row, ends the loop. Until then, the item is simply read
                // again.
                if (FeedbackTestEndbyfail == true)
                {
                    consecutiveBadPolls++;
                    if (consecutiveBadPolls > 3)
                    {

                        progressBar.UpdateProgressBarValue(100);
                        _DeviceWidget.HideControl(TimeRemainin);
                        _DeviceWidget.HideControl(progressControl);
                        _DeviceWidget.PublishState("Enabled");
                        // Only this exit clears the auto_trim_value_Screen hot item.
                        _DeviceWidget.ClearHotItem("auto_trim_value_Screen");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// To set the button status in progress bar.
        /// </summary>
        /// <param name="value">
        /// Bool value
        /// </param>
        public void SetButtonState(bool value)
        {
            // Acts only when the widget is named FeedbackTestProgressWidget and has a Cancel
            // control; otherwise neither the button nor the long-running flag changes.
            if (_DeviceWidget.Name == "FeedbackTestProgressWidget")
            {
                IProLinkControl Cancel = _DeviceWidget.GetControl("Cancel");
                // true disables Cancel and marks a long-running operation; false re-enables Cancel
                // and clears the mark.
                if (value)
                {
                    if (Cancel != null)
                    {
                        Cancel.Enabled = false;
                        Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = true;
                    }

                }
                else
                {
                    if (Cancel != null)
                    {
                        Cancel.Enabled = true;
                        Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                    }
                }
            }
        }
    }
}
