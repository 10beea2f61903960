/*
 * Runs a sensor re-baseline on the device. Execute reads which of three baseline options is
 * checked and writes the matching selector value to the device. On success it locks the option
 * controls and starts a background thread running PerformReBaselineCalibration. That method polls
 * the AUTO_ZERO_FAILURE item in a loop and drives a status control, a progress bar and a
 * time-remaining label from the read status and a fixed 280-second expected duration.
 * SetButtonState locks or unlocks the Cancel and Apply buttons and copies the same flag into the
 * device's long-running-operation status. Polling ends when a read yields a value, when the
 * connection is judged lost, or after repeated hard stops; on each of these exits the option
 * controls are re-enabled.
 */
using System;
using System.Text;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using NLog;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Pelvato.Device
{
    public class PerformReBaseline : OperationBase
    {
        #region Private Variables
        // This is the logging instance for NLog
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Net count of polls that reported progress. It rises on each in-progress poll, falls when
        /// a read fails with an empty message, and is reset to 0 on a pass. Once it exceeds 30,
        /// AutozeroProgress polls stop resetting unknownCounter.
        /// </summary>
        int ReBaselineCount = 0;
        /// <summary>
        /// Holds the result of the last selector write. It starts Bad and is replaced only when an
        /// option is selected, so an Execute call with no option checked sees the previous call's
        /// result.
        /// </summary>
        StatusCode Code = StatusCode.Bad;
        /// <summary>
        /// Worker thread started by Execute; PerformReBaselineCalibration keeps polling while it is
        /// alive.
        /// </summary>
        Thread thread = null;

        #endregion

        #region Public Methods

        public PerformReBaseline(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Writes the chosen baseline option and, on success, hands the rest of the operation to a
        /// background thread, returning true without waiting for it. Returns false after showing an
        /// error box when the write is rejected.
        /// </summary>
        public override bool Execute()
        {
            //Find which baseline option is selected
            string SensorBaseline = string.Empty;
            // The options are checked in this order, and a later checked option overrides an
            // earlier one. If both All and Electrodesonly read true, Electrodesonly wins.
            string[] SensorBaselineArray = new string[] { "All", "Coilsonly", "Electrodesonly" };
            foreach (string item in SensorBaselineArray)
            {
                var indivValue = _DeviceWidget.GetItem(item);
                if (indivValue != null && Convert.ToBoolean(indivValue.Value))
                {
                    SensorBaseline = item;
                }
            }

            // Each option maps to a selector value: All is 0, Coilsonly is 1 and Electrodesonly is
            // 2. With no option checked, nothing is written.
            switch (SensorBaseline)
            {
                case "All":
                    // Manifest a write to the device
                    Code = Device.Write("fingerprint_select", 0);
                    break;
                case "Coilsonly":
                    // Manifest a write to the device
                    Code = Device.Write("fingerprint_select", 1);
                    break;
                case "Electrodesonly":
                    // Manifest a write to the device
                    Code = Device.Write("fingerprint_select", 2);
                    break;
            }

            //If there's an error, notify the user
            if (!StatusCode.IsGood(Code))
            {
                // An AccessRestricted rejection gets its own four-line explanation built from
                // resources instead of the generic error text.
                if (Code.Message == "AccessRestricted")
                {
                    StringBuilder AccessRestrict = new StringBuilder();
                    AccessRestrict.Append(_DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg"));
                    AccessRestrict.Append("\r\n");
                    AccessRestrict.Append(_DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg_MV"));
                    AccessRestrict.Append("\r\n");
                    AccessRestrict.Append(_DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg_Sensor_base"));
                    AccessRestrict.Append("\r\n");
                    AccessRestrict.Append(_DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg_delay"));

                    ProlinkMessageBox.Show(AccessRestrict.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                        MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                    return false;
                }

                StringBuilder error = new StringBuilder();
                error.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                error.Append("\r\n");

                if (!string.IsNullOrEmpty(Code.Message))
                {
                    string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool first = true;

                    // Each CRLF-separated part of the device message is looked up as a resource
                    // key. Only the first line carries the "Device: " prefix; later lines are
                    // indented with the same number of spaces so they line up under it.
                    foreach (string errorMessage in Code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                    {
                        error.Append(prefix);
                        error.Append(_DeviceWidget.ResourceProvider.GetString(errorMessage));
                        error.Append("\r\n");

                        if (first)
                        {
                            prefix = new string(' ', prefix.Length);
                            first = false;
                        }
                    }
                }
                // The local timestamp ends the message.
                error.Append(DateTime.Now);

                ProlinkMessageBox.Show(error.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                       MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                return false;
            }
            else
            {
                // The options stay disabled and the widget stays in the Disabled state until the
                // polling thread re-enables them.
                _DeviceWidget.GetControl("All").Enabled = false;
                _DeviceWidget.GetControl("Coilsonly").Enabled = false;
                _DeviceWidget.GetControl("Electrodesonly").Enabled = false;
                _DeviceWidget.PublishState("Disabled");
                try
                {
                    var SensorStatus = _DeviceWidget.GetControl("ZeroCheckProgressBar");
                    thread = new Thread(PerformReBaselineCalibration);
                    thread.Start();
                }
                catch (Exception e)
                {
                    // A failure to start the thread is only logged, and Execute still returns
                    // true.
                    log.Error(e.Message);

                }
            }
            return true;
        }

        /// <summary>
        /// Runs on the worker thread. Each pass reads AUTO_ZERO_FAILURE and treats the result as a
        /// lost connection, in progress, passed or stuck, then updates the controls to match.
        /// </summary>
        public void PerformReBaselineCalibration()
        {
            IProLinkStatusControl SensorStatusMessage = _DeviceWidget.GetControl("ReBaselineSensorStatus") as IProLinkStatusControl;
            _DeviceWidget.ShowControl(SensorStatusMessage);
            IProLinkControl progressBarControl = _DeviceWidget.GetControl("ZeroCheckProgressBar");
            // The progress bar stays hidden until the first in-progress poll shows it.
            if (SensorStatusMessage != null)
            {
                _DeviceWidget.HideControl(progressBarControl);
                SensorStatusMessage.SetStatus("Started");
            }

            ProLinkProgressBar progressBar = progressBarControl as ProLinkProgressBar;
            progressBar.UpdateProgressBarValue(0);
            IProLinkControl TimeRemaininigControl = _DeviceWidget.GetControl("TimeRemaininig");
            ProLinkStaticTextBlock TimeRemaininigText = TimeRemaininigControl as ProLinkStaticTextBlock;

            int unknownCounter = 0;

            DateTime expectedComplete = DateTime.UtcNow;
            // The expected duration is 40 seconds plus 4 minutes, so allSeconds is 280.
            DateTime expectedCompleteMilliSecAlived = expectedComplete.AddSeconds(40);
            DateTime expectedCompleteMilliSec = expectedCompleteMilliSecAlived.AddMinutes(4);
            double allSeconds = (expectedCompleteMilliSec - expectedComplete).TotalSeconds;
            Item item = new Item("AUTO_ZERO_FAILURE");
            bool reBaseLine = false;
            while (thread.IsAlive)
            {
                ItemValueResult Value = null;
                DiagnosticInfo Diagnostics = null;
                bool hardStop = false;
                var status = Device.Read(new OperationContext(IOPriority.DataAcqLongRunningTask), item, out Value, out Diagnostics);
                TimeSpan TimeRemaining = expectedCompleteMilliSec - DateTime.UtcNow;
                Double elapasedSec = TimeRemaining.TotalSeconds;
                // The percentage is the elapsed share of 280 s. With 140 s left, 100*(280-140)/280
                // = 50. After the deadline TimeRemaining is negative, so the value passes 100 and
                // reaches 200 at 280 s past the deadline.
                int PercentageValue = (int)Math.Round((100 * (allSeconds - elapasedSec) / allSeconds));
                bool deviceConnectionStatus = true;
                // Any of these three status codes is treated as a lost connection; 0x80310000 also
                // gets its own status text below.
                if (status.Code == 0x80310000 || status.Code == 0x809B0000 || status.Code == 0x809D0000)
                {
                    deviceConnectionStatus = false;
                }
                if (deviceConnectionStatus)
                {
                    // Progress and FieldDeviceMalfuntion messages both count as still running.
                    // Each such poll locks Cancel and Apply, sets the long-running flag and keeps
                    // the options disabled.
                    if (status.Message == "AutozeroProgress" || status.Message == "FieldDeviceMalfuntion" || reBaseLine)
                    {
                        SetButtonState(true);
                        _DeviceWidget.GetControl("All").Enabled = false;
                        _DeviceWidget.GetControl("Coilsonly").Enabled = false;
                        _DeviceWidget.GetControl("Electrodesonly").Enabled = false;
                        _DeviceWidget.PublishState("Disabled");
                        ReBaselineCount = ReBaselineCount + 1;
                        _DeviceWidget.ShowControl(progressBarControl);
                        _DeviceWidget.ShowControl(TimeRemaininigControl);
                        String TimeMessage = String.Empty;
                        // With more than a minute left, the label shows minutes and seconds, so
                        // 200 s shows as 3 and 20. With one minute or less left, it shows seconds
                        // only.
                        if (TimeRemaining.TotalSeconds > 60)
                        {
                            SensorStatusMessage.SetStatus("InProgress");
                            TimeMessage = String.Format(_DeviceWidget.ResourceProvider.GetString("TimeRequiredinFormat"),
                            TimeRemaining.Minutes, TimeRemaining.Seconds);
                        }
                        else if (TimeRemaining.TotalSeconds <= 60 && TimeRemaining.TotalSeconds > 0)
                        {
                            SensorStatusMessage.SetStatus("InProgress");
                            TimeMessage = String.Format(_DeviceWidget.ResourceProvider.GetString("TimeRequired"),
                                TimeRemaining.Seconds);
                        }
                        else
                        {
                            // Past the deadline the bar is held at 99. Up to 200 percent, which is
                            // 560 s after the start, the status stays InProgress; beyond that the
                            // operation is reported as stuck and counts as a hard stop.
                            if (PercentageValue >= 100 && PercentageValue <= 200)
                            {
                                SensorStatusMessage.SetStatus("InProgress");
                                PercentageValue = 99;
                            }
                            else
                            {
                                PercentageValue = 99;
                                SensorStatusMessage.SetStatus("DeviceStucked");
                                hardStop = true;
                                SetButtonState(false);
                            }
                        }
                        progressBar.UpdateProgressBarValue(PercentageValue);
                        // In the overdue case TimeMessage is still empty, so the label is cleared.
                        TimeRemaininigText.SetLabelText(TimeMessage);
                    }
                    else
                    {
                        // Any other message that comes with a returned value is taken as
                        // completion. The bar jumps to 100, the buttons and options are unlocked
                        // and the thread returns.
                        if (Value != null && Value.Value != null)
                        {
                            SensorStatusMessage.SetStatus("Passed");
                            progressBar.UpdateProgressBarValue(100);
                            _DeviceWidget.HideControl(progressBarControl);
                            _DeviceWidget.HideControl(TimeRemaininigControl);
                            SetButtonState(false);
                            ReBaselineCount = 0;
                            _DeviceWidget.PublishState("Enabled");
                            _DeviceWidget.GetControl("All").Enabled = true;
                            _DeviceWidget.GetControl("Coilsonly").Enabled = true;
                            _DeviceWidget.GetControl("Electrodesonly").Enabled = true;
                            return;
                        }
                        // No value and no progress message counts as stuck.
                        SensorStatusMessage.SetStatus("DeviceStucked");
                        hardStop = true;
                        SetButtonState(false);


                    }
                    // A non-zero code with an empty message lowers the progress count and raises
                    // the stop counter.
                    if (status.Code != 0x0 && status.Message == string.Empty)
                    {
                        ReBaselineCount = ReBaselineCount - 1;
                        unknownCounter = unknownCounter + 1;
                    }
                    // A progress message resets the stop counter as long as the progress count is
                    // 30 or less.
                    if (status.Message == "AutozeroProgress" && ReBaselineCount <= 30)
                    {
                        unknownCounter = 0;
                    }
                }
                else  //Device Not connected
                {
                    // On disconnect the controls are re-enabled and polling ends.
                    SensorStatusMessage.SetStatus("ReBaselineSensorStopped");
                    // The long-running flag is cleared here directly; SetButtonState(false) below
                    // clears it again and also unlocks Cancel and Apply.
                    Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                    if (status.Code == 0x80310000)
                    {
                        // This code replaces the stopped status with a communication-lost status.
                        SensorStatusMessage.SetStatus("DeviceCommunicationLost");
                    }
                    _DeviceWidget.PublishState("Enabled");
                    _DeviceWidget.HideControl(TimeRemaininigControl);
                    _DeviceWidget.HideControl(progressBarControl);
                    _DeviceWidget.GetControl("All").Enabled = true;
                    _DeviceWidget.GetControl("Coilsonly").Enabled = true;
                    _DeviceWidget.GetControl("Electrodesonly").Enabled = true;
                    SetButtonState(false);
                    return;
                }
                // Each hard stop adds to unknownCounter, which empty-message failures also raise.
                // Once it exceeds 3, the bar is set to 100, the controls are hidden and the
                // options re-enabled before returning; otherwise polling continues.
                if (hardStop)
                {
                    unknownCounter++;
                    if (unknownCounter > 3)
                    {
                        progressBar.UpdateProgressBarValue(100);
                        _DeviceWidget.HideControl(TimeRemaininigControl);
                        _DeviceWidget.HideControl(progressBarControl);
                        _DeviceWidget.PublishState("Enabled");
                        _DeviceWidget.GetControl("All").Enabled = true;
                        _DeviceWidget.GetControl("Coilsonly").Enabled = true;
                        _DeviceWidget.GetControl("Electrodesonly").Enabled = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// True marks the operation as running: Cancel and Apply are disabled and the long-running
        /// flag is set. False reverses both. Missing buttons are skipped, but the flag is always
        /// written.
        /// </summary>
        public void SetButtonState(bool value)
        {
            IProLinkControl CancelbuttonControl = _DeviceWidget.GetControl("Cancel");
            IProLinkControl AppliedbuttonControl = _DeviceWidget.GetControl("Apply");
            if (CancelbuttonControl != null)
            {
                CancelbuttonControl.Enabled = !value;
            }

            if (AppliedbuttonControl != null)
            {
                AppliedbuttonControl.Enabled = !value;
            }
            Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = value;
        }

        #endregion
    }
}
