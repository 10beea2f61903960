/*
 * Runs an auto-zero calibration on the transmitter and keeps the widget's controls in step with
 * its progress. Execute sends the start request as a read of "StartAutoZero". If the read
 * succeeds, it starts StartAutoZeroCalibration on a separate thread; if it is rejected, it shows
 * an error box and puts the widget back to Enabled with status NotStarted. The worker polls
 * AUTO_ZERO_FAILURE in a loop and drives the progress bar, the remaining-time label and the status
 * from a 90-second budget, then sets a final status once the device stops reporting progress.
 * SetButtonState ties the Cancel and Apply buttons to the device's long-running-operation flag.
 * AutoZeroCount carries across loop passes and shows whether progress was ever seen.
 */
using NLog;
using ProLink.MessageBox;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Controls;
using System.Threading;


namespace Pelvato.Device
{
    public class AutoZero8712 : OperationBase
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Status codes matched against each poll result; any of these three sends the loop down
        /// its communication-failure branch instead of the progress branch.
        /// </summary>
        private const uint BadCommunicationLost = 2150694912u;
        private const uint BadRetryLimitReached = 2157641728u;
        private const uint BadUnexpectedResponseReceived = 2157772800u;
        /// <summary>
        /// Number of polling passes that reported progress; it is reset to 0 whenever a run
        /// finishes, and a count of 0 at the end means the run is reported NotStarted.
        /// </summary>
        int AutoZeroCount;
        /// <summary>
        /// Worker started by Execute; its IsAlive state is the loop condition in
        /// StartAutoZeroCalibration.
        /// </summary>
        Thread thread;
        public AutoZero8712(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        /// <summary>
        /// Returns false only when the start request is rejected. A started run returns true, and
        /// so does any exception, which is only logged, so the result says nothing about whether
        /// the calibration passed.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                object value = null;
                StatusCode statusCode = null;
                statusCode = base.Device.Read("StartAutoZero", out value);

                // On success the calibration continues in the background, so Execute returns
                // before the run finishes.
                if (StatusCode.IsGood(statusCode))
                {
                    ((_DeviceWidget.GetControl("ZeroCheckProgressBar")) as ProLinkProgressBar).Visible = true;
                    thread = new Thread(StartAutoZeroCalibration);
                    thread.Name = "StartAutoZeroCalibration";
                    thread.Start();
                    thread.IsBackground = true; 
                }
                else
                {
                    StringBuilder builder2 = new StringBuilder();
                    builder2.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    builder2.Append("\r\n");
                    if (!string.IsNullOrEmpty(statusCode.Message))
                    {
                        string str = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool flag = true;
                        // Each line of the device message is looked up as a resource key and gets
                        // its own line. The first line carries the "Device: " label and later
                        // lines are indented by the same number of spaces, so an 8-character label
                        // puts 8 spaces before the second line.
                        string[] strArray = statusCode.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                        foreach (string str2 in strArray)
                        {
                            builder2.Append(str);
                            builder2.Append(_DeviceWidget.ResourceProvider.GetString(str2));
                            builder2.Append("\r\n");
                            if (flag)
                            {
                                str = new string(' ', str.Length);
                                flag = false;
                            }
                        }
                    }
                    builder2.Append(System.DateTime.Now.ToString());
                    ProlinkMessageBox.Show(builder2.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                    // The widget is re-enabled first; hiding the progress bar and resetting the
                    // status to NotStarted happen only when the status control exists.
                    _DeviceWidget.PublishState("Enabled");
                    IProLinkStatusControl autoZero = _DeviceWidget.GetControl("AutoZeroStatus") as IProLinkStatusControl;
                    IProLinkControl autoZer = _DeviceWidget.GetControl("ZeroCheckProgressBar");
                    if (autoZero != null)
                    {
                        _DeviceWidget.HideControl(autoZer);
                        autoZero.SetStatus("NotStarted");
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }
            return true;
        }
        
        /// <summary>
        /// Shows the same rejection box as Execute's failure path and returns nothing; the worker
        /// calls it when the final eeprom_select write fails.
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
        /// Runs on the worker thread. It disables the widget, then polls until a final status is
        /// set or the bad-response limit is reached.
        /// </summary>
        public void StartAutoZeroCalibration()
        {
           
            _DeviceWidget.PublishState("Disabled");
            IProLinkStatusControl autoZero = _DeviceWidget.GetControl("AutoZeroStatus") as IProLinkStatusControl;
            _DeviceWidget.ShowControl((IProLinkControl)autoZero);
            IProLinkControl autoZer = _DeviceWidget.GetControl("ZeroCheckProgressBar");
            // Setting the status to Started and hiding the bar both depend on the status control
            // existing; the bar is shown again right after and reset to 0.
            if (autoZero != null)
            {
                _DeviceWidget.HideControl(autoZer);
                autoZero.SetStatus("Started");
            }

            _DeviceWidget.ShowControl(autoZer);

            ProLinkProgressBar progressBar = (autoZer) as ProLinkProgressBar;

            progressBar.UpdateProgressBarValue(0);
            _DeviceWidget.ShowControl(autoZer);
            IProLinkControl timeproLink = _DeviceWidget.GetControl("TimeRemaininig");
            ProLinkStaticTextBlock textBlock = timeproLink as ProLinkStaticTextBlock;

            int intBadResponseCounter = 0;
            
            DateTime start = DateTime.UtcNow;
            DateTime endTime = start.AddSeconds(30);

            DataItem _CoilMagnitudeDurationItem = _DeviceWidget.GetItem("coil_drive_frequency");
            endTime = endTime.AddMinutes(1);

            // The budget is 30 seconds plus one minute, so goal is 90 seconds, and percent
            // progress below is measured against it.
            double goal = (endTime - start).TotalSeconds;
            Item _AutoZeroIDItem = new Item("AUTO_ZERO_FAILURE");
            bool acknowledgement = false;
            // When this runs on the thread started by Execute, IsAlive stays true, so the loop
            // ends only through one of the returns below.
            while (thread.IsAlive)
            {

                ItemValueResult result = null;
                DiagnosticInfo info = null;
                bool badResponse = false;
                // Each pass reads AUTO_ZERO_FAILURE at high I/O priority; the returned message,
                // not the value, decides whether the run is still in progress.
                StatusCode code = Device.Read(new OperationContext(IOPriority.High), _AutoZeroIDItem, out result, out info);
                TimeSpan timeRemaining = endTime - DateTime.UtcNow;
                double timeRemains = timeRemaining.TotalSeconds;
                _DeviceWidget.ShowControl(timeproLink);
                // Percent of the budget used: 45 s elapsed gives 100*(90-45)/90 = 50, and after
                // the deadline it passes 100, so 9 s late gives 110.
                int timeValue = (int)Math.Round(100 * (goal - timeRemains) / goal);

                // True here means the read did not end with one of the three communication codes;
                // those codes take the else branch further down.
                bool responseContainsBadStatus = true;
                if(code.Code == BadCommunicationLost || 
                    code.Code == BadRetryLimitReached ||
                    code.Code == BadUnexpectedResponseReceived )
                {
                    responseContainsBadStatus = false;
                }
                
                
                
                if (responseContainsBadStatus)
                {
                    // These two messages mean the device is still working. Each such pass counts
                    // toward AutoZeroCount, and SetButtonState(true) locks Cancel and Apply and
                    // raises the long-running flag.
                    if ((code.Message == "AutozeroProgress" || code.Message == "FieldDeviceMalfuntion") | acknowledgement )
                    {
                        _DeviceWidget.PublishState("Disabled");
                        _DeviceWidget.ShowControl(timeproLink);
                        _DeviceWidget.ShowControl(autoZer);
                        AutoZeroCount++;
                        SetButtonState(true);
                        string text = string.Empty;
                        // With more than a minute left the label shows minutes and seconds; with a
                        // minute or less it shows seconds only. The values are TimeSpan
                        // components, so 75 s left gives 1 and 15.
                        if (timeRemaining.TotalSeconds > 60)
                        {
                            autoZero.SetStatus("InProgress");
                            text = string.Format(_DeviceWidget.ResourceProvider.GetString("TimeRequiredinFormat"), timeRemaining.Minutes , timeRemaining.Seconds);
                        }
                        else if (timeRemaining.TotalSeconds <= 60 && timeRemaining.TotalSeconds > 0)
                        {
                            autoZero.SetStatus("InProgress");
                            text = string.Format(_DeviceWidget.ResourceProvider.GetString("TimeRequired"), timeRemaining.Seconds);
                        }
                        else if(timeValue >= 100 && timeValue <= 200)
                        {
                            //the device is still busy. Dont stop just send progress as 99
                            autoZero.SetStatus("InProgress");
                            timeValue = 99;
                        }
                        else
                        {
                            timeValue = 99;
                            autoZero.SetStatus("DeviceStucked");
                            badResponse = true;
                            SetButtonState(false);
                        }
                        progressBar.UpdateProgressBarValue(timeValue);
                        textBlock.SetLabelText(text);
                    }
                    else
                    {
                        // Any other message ends the run if the read returned a value. After a
                        // 3-second wait the failure flag is read again, and true means failed.
                        if (result != null && result.Value != null)
                        {
                            bool triggerSuccessfull = false;

                            System.Threading.Thread.Sleep(3000);
                            triggerSuccessfull = Device.ReadValue<bool>("AUTO_ZERO_FAILURE");
                            log.Info("Auto Zero Result" + triggerSuccessfull.ToString()); 
                            string value = string.Empty;
                            if (triggerSuccessfull) // check is true is failed due to enum.
                            {
                                value = "failed"; 
                            }
                            else if (AutoZeroCount == 0)
                            {
                                value = "NotStarted";
                            }
                            else
                            {
                                // A successful run is reported Passed only after writing 0 to
                                // eeprom_select succeeds; if the write fails, the error box is
                                // shown and the status becomes eepromError.
                                StatusCode code1 = Device.Write("eeprom_select", (object)(0));
                                if (!StatusCode.IsGood(code1))
                                {
                                    errorMessage(code1);
                                    value = "eepromError";
                                }
                                else
                                {
                                    value = "Passed";

                                }
                            }
                            autoZero.SetStatus(value);
                            _DeviceWidget.PublishState("Enabled");
                            progressBar.UpdateProgressBarValue(100);
                            SetButtonState(false);
                            _DeviceWidget.HideControl(autoZer);
                            _DeviceWidget.HideControl(timeproLink);
                            AutoZeroCount = 0;
                            return;

                        }
                        // Without a returned value the run is marked DeviceStucked and counted as
                        // bad, but the loop keeps polling until the limit below is reached.
                        log.Info("Auto Zero trim Device Stucked " + result?.Value?.ToString() + " " + code.Message + " " + code.Code.ToString());
                        autoZero.SetStatus("DeviceStucked");
                        _DeviceWidget.PublishState("Enabled");
                        progressBar.UpdateProgressBarValue(100);
                        SetButtonState(false);
                        _DeviceWidget.HideControl(autoZer);
                        _DeviceWidget.HideControl(timeproLink);
                        AutoZeroCount = 0;
                        badResponse = true;
                    }
                }
                else
                {
                    // On a communication failure the widget is re-enabled, the long-running flag
                    // is cleared and the status is set to AutozeroStopped, or to
                    // DeviceCommunicationLost for that one code. Polling continues and the pass
                    // counts as bad.
                    _DeviceWidget.PublishState("Enabled");
                    _DeviceWidget.HideControl(timeproLink);
                    _DeviceWidget.HideControl(autoZer);
                    autoZero.SetStatus("AutozeroStopped");
                    SetButtonState(false);
                    Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                    if (code.Code == BadCommunicationLost)
                    {
                        autoZero.SetStatus("DeviceCommunicationLost");
                    }
                    _DeviceWidget.PublishState("Enabled");
                    badResponse = true;
                }
                if (badResponse)
                {
                    // The counter is never reset inside the loop, so the fourth bad pass in total
                    // ends the method, even if good passes came in between. This exit also clears
                    // the auto_trim_value_Screen hot item.
                    ++intBadResponseCounter;
                    if (intBadResponseCounter > 3)
                    {
                        log.Info("Auto Zero BadCounter" + badResponse.ToString() + " BadResponse" + intBadResponseCounter.ToString());
                        progressBar.UpdateProgressBarValue(100);
                        _DeviceWidget.HideControl(timeproLink);
                        _DeviceWidget.HideControl(autoZer);
                        _DeviceWidget.PublishState("Enabled");
                        _DeviceWidget.ClearHotItem("auto_trim_value_Screen");
                        return;
                    }
                }
            }
        }
        

        /// <summary>
        /// Passing true disables Cancel and Apply and sets the device's long-running flag; passing
        /// false re-enables them and clears the flag. Missing controls are skipped, but the flag is
        /// always set.
        /// </summary>
        public void SetButtonState(bool value)
        {
            IProLinkControl cancelControl = _DeviceWidget.GetControl("Cancel");
            IProLinkControl applyControl = _DeviceWidget.GetControl("Apply");
            if (cancelControl != null)
            {
                cancelControl.Enabled = !value;
            }
            if (applyControl != null)
            {
                applyControl.Enabled = !value;
            }
            Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = value;
        }

    }
}
