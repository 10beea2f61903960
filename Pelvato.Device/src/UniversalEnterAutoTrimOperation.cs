/*
 * Runs a universal automatic trim in two stages. Execute checks the entered trim value and writes
 * it, and on Modbus it also writes the start command. If the device rejects a write, it shows the
 * device's message lines; otherwise it locks the screen and starts a background thread.
 * StartUniversalTrim then polls the UNIV_TRIM_BAD item, driving the progress bar, the
 * remaining-time label and TrimStatus. Polling ends on a pass or fail result, on stopped
 * communication, on too many stalled polls, on an exception, or on disposal. threadingRunning and
 * IsDisposed are shared between the calling thread and the polling thread.
 */
using NLog;
using ProLink.Core;
using ProLink.MessageBox;
using System;
using System.Text;
using System.Threading;
using System.Windows;

namespace Pelvato.Device
{
    /// <summary>
    /// Writes the trim value, starts an automatic trim, then polls for pass, fail, stall or lost
    /// communication while locking the screen.
    /// </summary>
    public class UniversalEnterAutoTrimOperation : ProLink.DeviceUI.OperationBase
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Result of the last device write. It starts as Bad, so the code assumes failure until a
        /// write reports good.
        /// </summary>
        private ProLink.Core.StatusCode Code = StatusCode.Bad;
        private Thread thread;
        /// <summary>
        /// Set just before the polling thread starts and cleared by that thread. It is volatile
        /// because the UI caller and the polling thread both read and write it.
        /// </summary>
        public volatile bool threadingRunning;
        /// <summary>
        /// Set by Dispose. The polling loop tests it on every pass and stops once it is true.
        /// </summary>
        private Boolean IsDisposed = false;
        public UniversalEnterAutoTrimOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }
        #region IOperation Members
        /// <summary>
        /// Entry point for Package and standalone execution of the Operation.
        /// </summary>
        public Boolean Execute()
        {

            // status is null when the TrimStatus control does not implement IProLinkStatusControl,
            // because it is obtained with an 'as' cast.
            ProLink.Core.Client.DataItem trimValue = base._DeviceWidget.GetItem("auto_trim_value_Screen");
            var statusControl = _DeviceWidget.GetControl("UniversalTrimProgressBar");
            var status = (_DeviceWidget.GetControl("TrimStatus") as ProLink.Core.UI.IProLinkStatusControl);

            int autoTrim;
            // The value must parse as an integer, but the write at 483 sends it as a Single.
            bool validValue = Int32.TryParse(Convert.ToString(trimValue.Value), out autoTrim);

            // A blank entry is checked before the parse result so it gets its own prompt rather
            // than the rejection text.
            if (string.IsNullOrWhiteSpace(Convert.ToString(trimValue.Value)) == true)
            {
                // An empty entry re-enables the screen and clears the pending edit before the
                // prompt, so the user can type again.
                _DeviceWidget.PublishState("Enabled");
                _DeviceWidget.ClearHotItem("auto_trim_value_Screen");
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("EnterStdStateFlowRate"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                              MessageBoxButtons.OK, MessageBoxImage.Warning);
                return false;
            }
            else if (!validValue)
            {
                // A non-integer entry such as 12.5 or abc fails TryParse and is rejected here,
                // before any device write.
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                              MessageBoxButtons.OK, MessageBoxImage.Warning);
                return false;
            }
            else
            {
                // The value is written as a Single, so an entry of 42 is sent as 42.0. On other
                // protocols this is the only write Execute makes.
                Code = base.Device.Write("auto_trim_value", Convert.ToSingle(trimValue.Value));
                if (base.Device.IsFeatureEnabled("IsModbus"))
                {
                    // On Modbus the trim is started only if the value write succeeded. The hot
                    // item is cleared whether or not the start write succeeded.
                    if (ProLink.Core.StatusCode.IsGood(Code))
                    {
                        Code = base.Device.Write("Perform_Universal_Trim", true);
                    }
                    _DeviceWidget.ClearHotItem("auto_trim_value_Screen");
                }

                // Either failed write, the value write or the Modbus start, ends here with an
                // error box and the screen re-enabled.
                if (!StatusCode.IsGood(Code))
                {

                    if (base.Device.IsFeatureEnabled("IsModbus"))
                    {
                        // On Modbus with write protection on, the device message is shown as
                        // WriteProtect.
                        if (Device.Context.Device.ReadValue<Boolean>("HART_EnableWriteProtection"))
                            Code.Message = "WriteProtect";
                    }

                    // Builds the error text from the rejection line, then each device message line
                    // looked up through the resource provider, then the current time.
                    StringBuilder message = new StringBuilder();
                    message.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    message.Append("\r\n");

                    if (!String.IsNullOrEmpty(Code.Message))
                    {
                        // If the label reads Device, the first message line gets "Device: " (8
                        // characters) and later lines get 8 spaces, so they line up under the
                        // first message.
                        string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;

                        // Message lines are resource keys. Continuation lines are indented to the
                        // width of the Device label prefix.
                        foreach (string msg in Code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            message.Append(prefix);
                            message.Append(_DeviceWidget.ResourceProvider.GetString(msg));
                            message.Append("\r\n");

                            if (first)
                            {
                                // Only the first line carries the label. After it, the prefix
                                // becomes blanks of the same length.
                                prefix = new string(' ', prefix.Length);
                                first = false;
                            }
                        }
                    }
                    // The timestamp ends the message with no trailing line break.
                    message.Append(System.DateTime.Now.ToString());
                    ProlinkMessageBox.Show(message.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                  MessageBoxButtons.OK, MessageBoxImage.Error);

                    // No trim is running, so the screen is unlocked and the status is reset to
                    // NotStarted.
                    _DeviceWidget.PublishState("Enabled");
                    _DeviceWidget.HideControl(statusControl);
                    status.SetStatus("NotStarted");

                    return false;
                }
                // Clears the pending edit on the success path. On Modbus it was already cleared
                // above.
                _DeviceWidget.ClearHotItem("auto_trim_value_Screen");

                // Locks the screen for the length of the trim. The polling thread unlocks it when
                // it finishes.
                _DeviceWidget.PublishState("Disabled");
                if (status != null)
                {
                    status.SetStatus("Started");
                    _DeviceWidget.HideControl(statusControl);
                }
                try
                {
                    // threadingRunning blocks a second polling thread. It is cleared when the loop
                    // ends by pass, fail or the stall limit.
                    if (!threadingRunning)
                    {
                        // StartUniversalTrim tests this thread field in its loop, so the field is
                        // assigned before Start. threadingRunning is also set first, so the thread
                        // cannot clear it before it has been set.
                        thread = new Thread(StartUniversalTrim);
                        threadingRunning = true;
                        thread.Start();
                    }
                }
                catch (Exception exception)
                {
                    // A failure to create or start the thread is only logged, and Execute still
                    // returns true.
                    log.Error("Exception captured at StartUniversalTrim   operation", exception);
                }
            }
            // True means the value was accepted and polling was requested, not that the trim
            // passed.
            return true;
        }

        #endregion 
        /// <summary>
        /// Marks the operation disposed after the base cleanup, so a running poll loop exits on its
        /// next check.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            base.Dispose(isDisposable);
            IsDisposed = true;
        }

        /// <summary>
        /// Runs on the background thread that Execute starts. Each pass reads UNIV_TRIM_BAD and
        /// takes one of four paths: in progress (update the bar and time), result available (show
        /// pass or fail and finish), no result (count a stall), or communication stopped (count a
        /// stopped poll).
        /// </summary>
        public void StartUniversalTrim()
        {
            var statusControl = _DeviceWidget.GetControl("UniversalTrimProgressBar");
            var progressBar = statusControl as ProLink.Controls.ProLinkProgressBar;
            ProLink.Core.UI.IProLinkStatusControl status = (_DeviceWidget.GetControl("TrimStatus") as ProLink.Core.UI.IProLinkStatusControl);
            // textBlock is shown and hidden through the widget. statusTimeRemaininingBlock is the
            // same control cast so its text can be set.
            ProLink.Core.UI.IProLinkControl textBlock = _DeviceWidget.GetControl("TimeRemaininig");
            var statusTimeRemaininingBlock = textBlock as ProLink.Controls.ProLinkStaticTextBlock;
            // Counts stalled and stopped polls. It is never reset, so the counted polls need not
            // be consecutive.
            int count = 0;

            DateTime start = DateTime.UtcNow;
            Boolean updateInProgress = false;
            // The expected duration is 65 s. For example, at 13 s elapsed, diff = 52 and progress
            // is round(100*13/65) = 20.
            DateTime complete = start.AddSeconds(5);
            // complete is start plus 65 seconds. totalTimeInMinutes therefore holds 65, measured
            // in seconds.
            complete = complete.AddMinutes(1);
            double totalTimeInMinutes = (complete - start).TotalSeconds;

            if (status != null)
            {
                _DeviceWidget.HideControl(statusControl);
                status.SetStatus("Started");

            }

            _DeviceWidget.PublishState("Disabled");

            // The same item is read on every pass. Once the trim is done, its value is the failure
            // flag.
            Item item = new Item("UNIV_TRIM_BAD");
            // When this runs on the thread Execute started, thread.IsAlive stays true, so the loop
            // ends through a break or when Dispose sets IsDisposed.
            while ((thread.IsAlive && IsDisposed == false))
            {
                try
                {
                    // Leaves the loop without touching the UI when the device or the widget is
                    // gone.
                    if (base.Device == null || base._DeviceWidget == null)
                    {
                        break;
                    }

                    ItemValueResult value = null;
                    DiagnosticInfo diagInfo = null;
                    Boolean updateProgressBar = false;
                    // Reads at low priority. ret carries both a status code and a message, and the
                    // message is used below to detect a running trim.
                    StatusCode ret = base.Device.Read(new OperationContext(IOPriority.Low), item, out value, out diagInfo);
                    var diff = complete - DateTime.UtcNow;
                    double diffInSec = diff.TotalSeconds;
                    // Progress is elapsed time over expected time. At 70 s elapsed, diff is -5 s
                    // and currentValue is round(100*70/65) = 108.
                    int currentValue = (int)Math.Round(100 * (totalTimeInMinutes - diffInSec) / totalTimeInMinutes);

                    //Don't Hang up Screen in Broken communication
                    bool continueFlag = true;
                    // Any of these three status codes means polling cannot go on, so the stop
                    // branch below runs.
                    if (ret.Code == 0x80310000 ||
                    ret.Code == 0x809B0000 ||
                    ret.Code == 0x809D0000)
                        continueFlag = false;
                    // updateInProgress is declared outside the loop. On other protocols it stays
                    // false, and on Modbus it is refreshed on every pass.
                    if (base.Device != null && base.Device.IsFeatureEnabled("IsModbus"))
                    {
                        //Added for Mod Bus
                        updateInProgress = Device.ReadValue<Boolean>("UPDATE_IN_PROGRESS");
                    }
                    // On Modbus any bad read stops polling, because UPDATE_IN_PROGRESS may not yet
                    // be set when the trim starts.
                    if (base.Device != null && base.Device.IsFeatureEnabled("IsModbus"))
                    {
                        //This special case is needed to wait UPDATE_IN_PROGRESS updated to the true in initial state of starting auto trim.
                        //Because TRIM_TEMPERATURE has this parameter as diagnostic.                
                        if (StatusCode.IsGood(ret) == false) { continueFlag = false; }

                    }

                    // Unlocks the screen as soon as polling is to stop. The stop branch below
                    // repeats this along with the rest of its cleanup.
                    if (continueFlag == false)
                    {
                        _DeviceWidget.PublishState("Enabled");
                    }

                    // The in-progress, result and stall paths run only while polling may continue.
                    if (_DeviceWidget != null & continueFlag)
                    {
                        // The trim counts as running while the read returns either of these
                        // messages or UPDATE_IN_PROGRESS is set. Otherwise the read value is taken
                        // as the result.
                        if ((ret.Message == "AutozeroProgress" || ret.Message == "FieldDeviceMalfuntion") || updateInProgress)
                        {
                            if (_DeviceWidget != null)
                            {
                                _DeviceWidget.ShowControl(statusControl);
                                _DeviceWidget.ShowControl(textBlock);
                            }
                            // Locks Cancel and sets the long-running flag while the trim runs.
                            SetButtonState(true);
                            string remainingTime = string.Empty;

                            // The label format depends on the time left. Above 60 s it shows
                            // minutes and seconds (65 s shows 1 and 5); up to 60 s it shows
                            // seconds only.
                            if (_DeviceWidget != null && diff.TotalSeconds > 60)
                            {
                                status.SetStatus("InProgress");
                                remainingTime = string.Format(_DeviceWidget.ResourceProvider.GetString("TimeRequiredinFormat"), diff.Minutes, diff.Seconds);
                            }
                            else if (_DeviceWidget != null && diff.TotalSeconds <= 60 && diff.TotalSeconds > 0)
                            {
                                status.SetStatus("InProgress");
                                remainingTime = string.Format(_DeviceWidget.ResourceProvider.GetString("TimeRequired"), diff.Seconds);
                            }
                            else if (currentValue >= 100 && currentValue <= 200)
                            {

                                status.SetStatus("InProgress");
                                currentValue = 99;
                            }
                            else
                            {
                                // Beyond about 130 s elapsed (progress above 200), the trim is
                                // shown as stuck. Cancel is unlocked and the pass counts toward
                                // the stall limit.
                                currentValue = 99;
                                status.SetStatus("DeviceStucked");
                                updateProgressBar = true;
                                SetButtonState(false);
                            }

                            // remainingTime is still empty when no time is left, which clears the
                            // label.
                            progressBar.UpdateProgressBarValue(currentValue);
                            statusTimeRemaininingBlock.SetLabelText(remainingTime);
                        }
                        else
                        {
                            // A result is accepted only when the read returned a value. A null
                            // value is handled as a stall.
                            if (_DeviceWidget != null && value != null && value.Value != null)
                            {
                                // The result is a failure flag: true means the trim failed, false
                                // means it passed.
                                Boolean autoTrimFailuer = Convert.ToBoolean(value.Value);
                                String StatusString = string.Empty;
                                if (autoTrimFailuer)
                                {
                                    StatusString = "failed";
                                    threadingRunning = false;
                                }
                                else
                                {
                                    StatusString = "Passed";
                                    threadingRunning = false;
                                }
                                // Final cleanup: unlock Cancel, show the result and a full bar,
                                // pause, then hide the progress controls, unlock the screen and
                                // clear the pending edit before leaving the loop.
                                SetButtonState(false);
                                status.SetStatus(StatusString);
                                progressBar.UpdateProgressBarValue(100);
                                // Leaves the full bar and result visible for 700 ms before the
                                // progress controls are hidden.
                                Thread.Sleep(700);
                                _DeviceWidget.HideControl(textBlock);
                                _DeviceWidget.HideControl(statusControl);
                                _DeviceWidget.PublishState("Enabled");
                                _DeviceWidget.ClearHotItem("auto_trim_value_Screen");
                                break;
                            }
                            else
                            {
                                // The read is neither in progress nor a result, so its value,
                                // message and code are logged and the pass counts toward the stall
                                // limit.
                                log.Info("Universal Trim Device Stucked " + (value != null ? value.Value : null) + " " + ret.Message + " " + ret.Code);
                                status.SetStatus("DeviceStucked");
                                updateProgressBar = true;
                                SetButtonState(false);
                            }
                        }

                    }
                    else if (_DeviceWidget != null)
                    {
                        // Stop path for the three listed codes or any bad Modbus read. It unlocks
                        // the screen and Cancel, clears the long-running flag and shows
                        // UniversalTrimStopped, which is replaced by DeviceCommunicationLost for
                        // the first listed code.
                        _DeviceWidget.PublishState("Enabled");
                        _DeviceWidget.HideControl(textBlock);
                        _DeviceWidget.HideControl(statusControl);
                        status.SetStatus("UniversalTrimStopped");
                        SetButtonState(false);
                        base.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                        if (ret.Code == 0x80310000)
                            status.SetStatus("DeviceCommunicationLost");
                        // A stopped poll also counts toward the limit, so the fourth one ends the
                        // loop.
                        updateProgressBar = true;
                    }
                    // Shared by the stuck, no-result and stopped paths.
                    if (_DeviceWidget != null & updateProgressBar)
                    {
                        ++count;
                        // More than 3 stalled or stopped polls end the loop and re-enable the
                        // screen.
                        if (count > 3)
                        {

                            // On the fourth counted poll, the bar is filled and the screen is
                            // reset as for a result, but no pass or fail is shown.
                            log.Info("Universal Trim Bad Response Counter " + updateProgressBar + " " + count);
                            progressBar.UpdateProgressBarValue(100);
                            _DeviceWidget.HideControl(textBlock);
                            _DeviceWidget.HideControl(statusControl);
                            _DeviceWidget.PublishState("Enabled");
                            _DeviceWidget.ClearHotItem("auto_trim_value_Screen");
                            threadingRunning = false;
                            break;
                        }

                    }
                }
                catch (Exception exception)
                {
                    // Any exception ends polling.
                    log.Error("Null Expception is captured - Universal Trim: " + exception.Message);
                    // The flag is cleared first, so Execute can start a new poll even if
                    // re-enabling the screen throws.
                    threadingRunning = false;
                    try
                    {
                        if (_DeviceWidget != null)
                        {
                            _DeviceWidget.PublishState("Enabled");
                        }
                    }
                    catch (Exception enableException)
                    {
                        log.Error("Universal Trim: " + enableException.Message);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Acts only on EnterAutoTrimValueWidget. It locks or unlocks Cancel and sets the device's
        /// long-running flag to match.
        /// </summary>
        public void SetButtonState(Boolean value)
        {

            if (base._DeviceWidget.Name == "EnterAutoTrimValueWidget")
            {
                var cancelButton = _DeviceWidget.GetControl("Cancel");
                if (value)
                {
                    if (cancelButton != null)
                        cancelButton.Enabled = false;
                    // The long-running flag follows the Cancel lock: true while Cancel is
                    // disabled, false once it is enabled. A missing Cancel control still sets the
                    // flag.
                    base.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = true;
                }
                else
                {
                    if (cancelButton != null)
                        cancelButton.Enabled = true;
                    base.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                }
            }
        }
    }
}
