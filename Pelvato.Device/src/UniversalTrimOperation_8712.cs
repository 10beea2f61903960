/*
 * Writes a flow trim value to the transmitter and then watches the trim on a background thread.
 * Execute checks the screen entry, writes it as "auto_trim_value" and, if the device accepts it,
 * starts StartUniversalTrim. That loop reads "UNIV_TRIM_BAD" again and again, updating the status
 * control, progress bar and time text until the trim passes, fails or runs out of bad-response
 * allowance. The volatile threadingRunning flag is shared by both threads so that only one poller
 * runs at a time. SetButtonState locks Cancel and sets the device's long-running flag while the
 * trim runs, and errorMessage shows device rejections.
 */
using System;
using System.Linq;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using ProLink.Controls;
using System.Windows;
using NLog;
using System.Threading;

namespace Pelvato.Device
{
    /// <summary>
    /// Sends a flow trim value and polls the device on a background thread until the trim passes,
    /// fails or stalls.
    /// </summary>
    public class UniversalTrimOperation_8712 : OperationBase
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// These link-loss codes are not read as a device answer; a poll returning any of them ends
        /// up in the stopped branch and counts as a bad response.
        /// </summary>
        private const uint BadCommunicationLost = 2150694912u;
        private const uint BadRetryLimitReached = 2157641728u;
        private const uint BadUnexpectedResponseReceived = 2157772800u;
        /// <summary>
        /// Holds the poller started in Execute; StartUniversalTrim tests this field in its loop
        /// condition, so it must be assigned before Start is called.
        /// </summary>
        Thread thread;
        /// <summary>
        /// Holds the status of the last trim-value write; it starts as Bad.
        /// </summary>
        StatusCode Code = StatusCode.Bad;
        /// <summary>
        /// Volatile because it is set by the UI thread and cleared by the polling thread; while it
        /// is true no second thread is started.
        /// </summary>
        public volatile bool threadingRunning;

        public UniversalTrimOperation_8712(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        /// <summary>
        /// Returns false for a blank entry, an entry that does not parse, or a rejected write.
        /// Returns true after an accepted write, whether or not a new poller was started, and also
        /// when starting the thread throws.
        /// </summary>
        public override bool Execute()
        {
            DataItem StartAutoTrim= _DeviceWidget.GetItem("auto_trim_value_Screen");
            IProLinkControl autoTrimProgressControl = _DeviceWidget.GetControl("UniversalTrimProgressBar");
            // The "as" cast leaves universalTrim null if the control is missing or of another
            // type.
            IProLinkStatusControl universalTrim = _DeviceWidget.GetControl("TrimStatus") as IProLinkStatusControl;

            float _tempValue;

            // The input must parse as a float; a blank entry is reported separately, with its own
            // prompt.
            bool flagStatusAutoTrimValue = float.TryParse(Convert.ToString(StartAutoTrim.Value), out _tempValue);

            // This is tested before the parse result so that blank or whitespace input, which also
            // fails TryParse, gets the flow-rate prompt and has its pending edit cleared.
            if (string.IsNullOrWhiteSpace(Convert.ToString(StartAutoTrim.Value)))
            {
                _DeviceWidget.PublishState("Enabled");
                _DeviceWidget.ClearHotItem("auto_trim_value_Screen");
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("EnterStdStateFlowRate"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                return false;
            }
            else if (!flagStatusAutoTrimValue)
            {
                // Only the generic rejection text is shown here, and the entered value stays
                // pending so the user can correct it.
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                 return false;
            }
            else
            {
                // Convert.ToSingle runs on the raw value, which already passed TryParse with the
                // same current culture.
                Code = Device.Write("auto_trim_value", Convert.ToSingle((StartAutoTrim.Value)));
                // On rejection the device's message is shown first, then the widget is re-enabled
                // and the bar hidden, so nothing is left locked.
                if (!StatusCode.IsGood(Code))
                {
                    errorMessage(Code);
                    _DeviceWidget.PublishState("Enabled");
                    _DeviceWidget.HideControl(autoTrimProgressControl);
                    // This runs without the null check used for universalTrim in the success path.
                    universalTrim.SetStatus("NotStarted");
                    return false;
                }
                else
                {
                    // The entry is accepted at this point, so it is no longer kept as a pending
                    // edit.
                    _DeviceWidget.ClearHotItem("auto_trim_value_Screen");
                    // The widget stays disabled until the poller publishes "Enabled" on one of its
                    // exit or link-loss paths.
                    _DeviceWidget.PublishState("Disabled");
                    if (universalTrim != null)
                    {
                        universalTrim.SetStatus("Started");
                        _DeviceWidget.HideControl(autoTrimProgressControl);
                    }

                    try
                    {
                        // Another Execute call during a run writes the trim value again but starts
                        // no second poller.
                        if (!threadingRunning)
                        {
                            thread = new Thread(StartUniversalTrim);
                            // The flag is raised before Start so the poller cannot clear it first;
                            // setting it after Start could overwrite a quick clear and block later
                            // runs.
                            threadingRunning = true;
                            thread.Start();
                        }
                    }
                    catch(Exception ex)
                    {
                        // Only thread creation or start can throw here; the error is logged and
                        // Execute still returns true.
                        log.Error("Exception captured at StartUniversalTrim   operation", ex);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Runs on the poller thread. A poll passes through one of four paths: a link-loss code, a
        /// progress message, an answer carrying a value (the final result), or an answer without a
        /// value (stuck). Only the final result and the fourth bad response return; the loop
        /// condition does not end it.
        /// </summary>
        public void StartUniversalTrim()
        {
            IProLinkControl autoTrimProgressControl = _DeviceWidget.GetControl("UniversalTrimProgressBar");
            ProLinkProgressBar progressBar = (autoTrimProgressControl) as ProLinkProgressBar;
            IProLinkStatusControl universalTrim = _DeviceWidget.GetControl("TrimStatus") as IProLinkStatusControl;
            IProLinkControl timeproLink = _DeviceWidget.GetControl("TimeRemaininig");
            ProLinkStaticTextBlock textBlock = timeproLink as ProLinkStaticTextBlock;
            int intBadResponseCounter = 0;
            DateTime start = DateTime.UtcNow;
            bool acknowledgement = false;
            // The time budget is 5 s plus 1 min, so goal is 65 s; at 32.5 s elapsed progress is
            // 50.
            DateTime endTime = start.AddSeconds(5);
            
            endTime = endTime.AddMinutes(1);

            double goal = (endTime - start).TotalSeconds;
            if (universalTrim != null)
            {
                _DeviceWidget.HideControl(autoTrimProgressControl);
                universalTrim.SetStatus("Started");
            }
            // Each pass reads this item at high I/O priority. There is no wait between reads, so
            // polling is paced by how long each Read takes.
            Item UNIV_TRIM_BAD = new Item("UNIV_TRIM_BAD");
            while (thread.IsAlive)
            {
                ItemValueResult result = null;
                DiagnosticInfo info = null;
                bool badResponse = false;
                StatusCode code = Device.Read(new OperationContext(IOPriority.High), UNIV_TRIM_BAD, out result, out info);
                TimeSpan timeRemaining = endTime - DateTime.UtcNow;
                double timeRemains = timeRemaining.TotalSeconds;
                // Example: 10 s after start, 55 s remain, giving round(100*10/65) = 15. At the
                // deadline the value is 100.
                int timeValue = (int)Math.Round(100 * (goal - timeRemains) / goal);

                // Although the name says otherwise, true here means the status is not a link-loss
                // code, so the answer is examined below.
                bool responseContainsBadStatus = true;
                if (code.Code == BadCommunicationLost ||
                    code.Code == BadRetryLimitReached ||
                    code.Code == BadUnexpectedResponseReceived)
                {
                    responseContainsBadStatus = false;
                }
                
                if (responseContainsBadStatus)
                {
                    // The same progress messages as the auto zero loop mean the trim is still
                    // running.
                    if ((code.Message == "AutozeroProgress" || code.Message == "FieldDeviceMalfuntion") | acknowledgement)
                    {
                        _DeviceWidget.PublishState("Disabled");
                        _DeviceWidget.ShowControl(autoTrimProgressControl);
                        _DeviceWidget.ShowControl(timeproLink);
                        SetButtonState(true);
                        string text = string.Empty;
                        // More than 60 s remain only during the first 5 s. For example, 62.4 s
                        // remaining shows 1 minute and 2 seconds.
                        if (timeRemaining.TotalSeconds > 60)
                        {
                            universalTrim.SetStatus("InProgress");
                            text = string.Format(_DeviceWidget.ResourceProvider.GetString("TimeRequiredinFormat"), timeRemaining.Minutes, timeRemaining.Seconds);
                   
                        }
                        else if (timeRemaining.TotalSeconds <= 60 && timeRemaining.TotalSeconds > 0)
                        {
                            universalTrim.SetStatus("InProgress");
                            text = string.Format(_DeviceWidget.ResourceProvider.GetString("TimeRequired"), timeRemaining.Seconds);
                        }
                        else if (timeValue >= 100 && timeValue <= 200)
                        {
                            //the device is still busy. Dont stop just send progress as 99
                            universalTrim.SetStatus("InProgress");
                            timeValue = 99;
                        }
                        else
                        {
                            timeValue = 99;
                            universalTrim.SetStatus("DeviceStucked");
                            badResponse = true;
                            SetButtonState(false);
                        }
                        // In the two branches that pin the bar at 99, text stays empty, so the
                        // remaining-time label is cleared.
                        progressBar.UpdateProgressBarValue(timeValue);
                        textBlock.SetLabelText(text);
                    }

                    else
                    {
                        // Here the polled value itself is the result; true means the trim failed.
                        if (result != null && result.Value != null)
                        {
                            // Unlike the auto zero flow, the value from this poll decides the
                            // outcome directly, with no second read.
                            bool triggerSuccessfull = Convert.ToBoolean(result.Value);
                            string value = string.Empty;
                            if (triggerSuccessfull) // check is true is failed due to enum.
                            {
                                value = "failed";
                                threadingRunning = false;
                            }
                            else
                            {
                                // A good trim is followed by writing "eeprom_select" as 0; if that
                                // is rejected the status shows "eepromError".
                                StatusCode code1 = Device.Write("eeprom_select", (object)(0));
                                if (!StatusCode.IsGood(code1))
                                {
                                    errorMessage(code1);
                                    value = "eepromError";
                                    threadingRunning = false;
                                }
                                else
                                {
                                    value = "Passed";
                                    threadingRunning = false;
                                }
                            }
                            // The bar is filled before the pause so the final status and a full
                            // bar are seen together.
                            universalTrim.SetStatus(value);
                            progressBar.UpdateProgressBarValue(100);
                            // Keeps the final status and full bar in view for 0.7 s before the
                            // controls are hidden.
                            Thread.Sleep(700);
                            _DeviceWidget.HideControl(timeproLink);
                            _DeviceWidget.HideControl(autoTrimProgressControl);
                            SetButtonState(false);
                            _DeviceWidget.PublishState("Enabled");
                            _DeviceWidget.ClearHotItem("auto_trim_value_Screen");
                            return;

                        }
                        // This branch is reached when the result or its value is null, so the log
                        // is written only when a result object exists.
                        if (result != null && code != null)
                        {
                            log.Info("Universal Trim Device Stucked " + result.Value?.ToString() + " " + code.Message + " " + code.Code.ToString());

                        }
                        // Unlike auto zero, a stuck answer leaves the controls visible and polling
                        // goes on until the bad-response limit.
                        universalTrim.SetStatus("DeviceStucked");
                        // Polling continues after this; any three more bad responses in the same
                        // run end it.
                        badResponse = true;
                        SetButtonState(false);
                    }
                }
                else
                {
                    // Each link-loss poll hides the controls and re-enables the widget, but the
                    // loop keeps reading until the bad-response limit is reached.
                    _DeviceWidget.PublishState("Enabled");
                    _DeviceWidget.HideControl(timeproLink);
                    _DeviceWidget.HideControl(autoTrimProgressControl);
                    universalTrim.SetStatus("UniversalTrimStopped");
                    SetButtonState(false);
                    Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                    if (code.Code == BadCommunicationLost)
                    {
                        // This overwrites "UniversalTrimStopped", so only BadCommunicationLost
                        // shows "DeviceCommunicationLost".
                        universalTrim.SetStatus("DeviceCommunicationLost");

                    }
                    badResponse = true;

                }
                if (badResponse)
                {
                    // The counter is never reset during a run, so bad responses need not be
                    // consecutive. For example, two stuck answers followed by two link-loss codes
                    // also end the run.
                    ++intBadResponseCounter;
                    // The fourth bad response ends the run and clears threadingRunning so a new
                    // trim can start.
                    if (intBadResponseCounter > 3)
                    {
                        log.Info("Universal Trim Bad Response Counter " + badResponse.ToString() + " " + intBadResponseCounter.ToString());
                        // The bar is set to 100 just before it is hidden, and the status keeps
                        // whatever the last pass set.
                        progressBar.UpdateProgressBarValue(100);
                        _DeviceWidget.HideControl(timeproLink);
                        _DeviceWidget.HideControl(autoTrimProgressControl);
                        _DeviceWidget.PublishState("Enabled");
                        _DeviceWidget.ClearHotItem("auto_trim_value_Screen");
                        threadingRunning = false;
                        return;
                        
                    }
                    
                }
            }

        }
       

        
        /// <summary>
        /// Builds a rejection dialog. The first line is the rejection text. Each line of the device
        /// message is then looked up as a resource key, prefixed with "Device: " on the first line
        /// and the same number of spaces on later lines. The local time comes last. For example, a
        /// two-line message gives four lines in total.
        /// </summary>
        public void errorMessage(StatusCode Code)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
            builder.Append("\r\n");
            if (!string.IsNullOrEmpty(Code.Message))
            {
                string str = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                bool flag = true;
                string[] strArray = Code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                foreach (string str2 in strArray)
                {
                    builder.Append(str);
                    builder.Append(_DeviceWidget.ResourceProvider.GetString(str2));
                    builder.Append("\r\n");
                    if (flag)
                    {
                        str = new string(' ', str.Length);
                        flag = false;
                    }
                }
            }
            builder.Append(System.DateTime.Now.ToString());
            ProlinkMessageBox.Show(builder.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);

        }
        
        
        /// <summary>
        /// Only Cancel is toggled here, and the device's long-running flag is set to match.
        /// </summary>
        public void SetButtonState(bool value)
        {
            IProLinkControl cancelControl = _DeviceWidget.GetControl("Cancel");
            if (cancelControl != null)
            {
                cancelControl.Enabled = !value;
            }
            // The long-running flag is set even when no Cancel control exists.
            Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = value;
        }

    }
}
