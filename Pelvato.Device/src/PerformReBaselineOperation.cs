/*
 * Starts a sensor re-baseline on the device and tracks it on a background thread. Execute writes
 * the fingerprint selection for whichever option items are set and shows a localized message if
 * the write is rejected. Otherwise it disables the three options and starts
 * PerformReBaselineCalibration on a new thread. That method polls AUTO_ZERO_FAILURE, drives the
 * status control, progress bar and remaining-time text, and re-enables the options when the run
 * passes, stops or looks stuck. SetButtonState locks Cancel and Apply and raises the long-running
 * flag during the run, and Dispose sets IsDisposed so the polling loop exits.
 */
using ProLink.Core;
using NLog;
using ProLink.MessageBox;
using System;
using System.Text;
using System.Threading;
using System.Windows;

namespace Pelvato.Device
{
    public class PerformReBaselineOperation : ProLink.DeviceUI.OperationBase
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds the status of the last write made in Execute. It keeps its initial Bad value when
        /// no option item is set.
        /// </summary>
        private StatusCode Code = ProLink.Core.StatusCode.Bad;
        /// <summary>
        /// The thread running PerformReBaselineCalibration; the polling loop tests its IsAlive.
        /// </summary>
        private Thread thread;
        /// <summary>
        /// Counts progress passes; once it exceeds 30, progress polls stop resetting count, so
        /// errors and stuck passes can reach the stop limit.
        /// </summary>
        private int ReBaselineCount = 0;
        /// <summary>
        /// Set by Dispose and checked by the polling loop so that it stops touching the widget
        /// after disposal.
        /// </summary>
        private bool IsDisposed;
        public PerformReBaselineOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }
        #region IOperation Members

        /// <summary>
        /// Entry point for Package and standalone execution of the Operation.
        /// </summary>
        public Boolean Execute()
        {
            var controls = new string[]{"CoilsandElectrodes","Coilsonly","Electrodesonly"};
            // Each set option overwrites Code, so only the status of the last write decides the
            // outcome below. If several are set, fingerprint_select ends with the value of the
            // last one in this order.
            foreach (string control in controls)
            {
                ProLink.Core.Client.DataItem performReBaseline = base._DeviceWidget.GetItem(control);
                if (performReBaseline != null && Convert.ToBoolean(performReBaseline.Value))
                {
                    switch (control)
                    {
                        case "CoilsandElectrodes":
                            Code = base.Device.Write("fingerprint_select", 0);
                            break;
                        case "Coilsonly":
                            Code = base.Device.Write("fingerprint_select", 1);
                            break;
                        case "Electrodesonly":
                            Code = base.Device.Write("fingerprint_select", 2);
                            break;
                    }

                    // On Modbus devices the start command is a separate write, and its status
                    // replaces the fingerprint write's status in Code.
                    if (base.Device.IsFeatureEnabled("IsModbus"))
                    {
                        Code = base.Device.Write("Perform_Sensor_Signature", 1);
                    }
                }
            }
            if (!StatusCode.IsGood(Code))
            {
                // AccessRestricted shows a fixed multi-line explanation built from resource
                // strings instead of the device's own message.
                if (Code.Message == "AccessRestricted")
                {
                    System.Text.StringBuilder message = new System.Text.StringBuilder();
                    message.Append(_DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg"));
                    message.Append("\r\n");
                    message.Append(_DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg_MV"));
                    message.Append("\r\n");

                    //Sig Gen I.S. excluded Model
                    if ((base.Device.Identity.DeviceTypeCode != 0x57 || //87
                        base.Device.Identity.VendorCode != 0x26))
                    {//38    
                        // The 4-20 mA line is left out only when both the device type code and the
                        // vendor code equal the values tested above.
                        message.Append(_DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg_4_20mA"));
                        message.Append("\r\n");
                    }
                    message.Append(_DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg_Sensor_base"));
                    message.Append("\r\n");
                    message.Append(_DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg_delay"));

                    ProlinkMessageBox.Show(message.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                              MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;
                }
                else
                {

                    if (base.Device.IsFeatureEnabled("IsModbus"))
                    {
                        // On Modbus, enabled HART write protection replaces whatever message the
                        // device returned with the WriteProtect key.
                        if (Device.Context.Device.ReadValue<Boolean>("HART_EnableWriteProtection"))
                            Code.Message = "WriteProtect";
                    }

                    StringBuilder message = new StringBuilder();
                    message.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    message.Append("\r\n");

                    if (!String.IsNullOrEmpty(Code.Message))
                    {
                        string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;

                        // Each line of the device message is used as a resource key. The first
                        // line is prefixed with the localized Device label and ": ", and later
                        // lines get the same number of spaces so they line up; an 8-character
                        // prefix gives 8 spaces.
                        foreach (string msg in Code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            message.Append(prefix);
                            message.Append(_DeviceWidget.ResourceProvider.GetString(msg));
                            message.Append("\r\n");

                            if (first)
                            {
                                prefix = new string(' ', prefix.Length);
                                first = false;
                            }
                        }
                    }

                    message.Append(System.DateTime.Now.ToString());

                    ProlinkMessageBox.Show(message.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                  MessageBoxButtons.OK, MessageBoxImage.Error);
                    // The status control is shown as NotStarted so the widget reflects that no run
                    // began.
                    var status = (_DeviceWidget.GetControl("ReBaselineSensorStatus") as ProLink.Core.UI.IProLinkStatusControl);
                    _DeviceWidget.ShowControl(status);
                    status.SetStatus("NotStarted");
                    return false;
                }
            }

            //Disable all widget controls when previous operation finished
            _DeviceWidget.GetControl("CoilsandElectrodes").Enabled=false;
            _DeviceWidget.GetControl("Coilsonly").Enabled=false;
            _DeviceWidget.GetControl("Electrodesonly").Enabled=false;
            // PublishState("Disabled") locks the rest of the widget; the polling thread publishes
            // Enabled again when it ends the run.
            _DeviceWidget.PublishState("Disabled");

            try
            {               
                ProLink.Core.UI.IProLinkControl statusControl = _DeviceWidget.GetControl("ZeroCheckProgressBar");
                // The run continues on its own thread, so Execute returns true at once. A failure
                // to start the thread is only logged and still returns true.
                thread = new Thread(PerformReBaselineCalibration);
                thread.Start();
            }
            catch (Exception exception)
            {
                log.Error(exception.Message);
            }
            return true;
        }
        #endregion
        protected override void Dispose(bool isDisposable)
        {
             // Setting IsDisposed makes the polling loop return at its next check instead of
             // updating the widget further.
             base.Dispose(isDisposable);
             IsDisposed = true;
        }

        public void PerformReBaselineCalibration()
        {
            var status = (_DeviceWidget.GetControl("ReBaselineSensorStatus") as ProLink.Core.UI.IProLinkStatusControl);
            _DeviceWidget.ShowControl(status);

            var statusControl = _DeviceWidget.GetControl("ZeroCheckProgressBar");
            // The progress bar stays hidden until the first in-progress poll shows it.
            if (status != null)
            {
                _DeviceWidget.HideControl(statusControl);
                status.SetStatus("Started");
            }

            var progressBar = statusControl as ProLink.Controls.ProLinkProgressBar;
            progressBar.UpdateProgressBarValue(0);
            ProLink.Core.UI.IProLinkControl textBlock = _DeviceWidget.GetControl("TimeRemaininig");
            var statusTimeRemaininingBlock = textBlock as ProLink.Controls.ProLinkStaticTextBlock;
            int count = 0;

            DateTime start = DateTime.UtcNow;
            DateTime complete = start.AddSeconds(40);
            complete = complete.AddMinutes(4);
            // totalTimeInMinutes holds 280, the expected run length in seconds (40 s plus 4 min).
            double totalTimeInMinutes = (complete - start).TotalSeconds;
            Item item = new Item("AUTO_ZERO_FAILURE");
            //Added for Mod Bus
            bool updateInProgress = false;
            this._DeviceWidget.PublishState("Disabled");
            // When started from Execute, this method runs on thread itself, so IsAlive stays true
            // and the loop ends only through IsDisposed, a break or a return.
            while ((thread.IsAlive) && !IsDisposed)
            {
                if (base.Device == null)
                {
                    return;
                }
                ItemValueResult value = null;
                DiagnosticInfo diagInfo = null;
                bool updateProgressBar = false;
                // Each pass reads AUTO_ZERO_FAILURE at low priority. The returned message says
                // whether the run is still going, and a non-null value without a progress signal
                // means it has finished.
                var ret = base.Device.Read(new OperationContext(IOPriority.Low), item, out value, out diagInfo);

                if (base.Device.IsFeatureEnabled("IsModbus"))
                {
                    updateInProgress = Device.ReadValue<bool>("UPDATE_IN_PROGRESS");
                }

                var diff = complete - DateTime.UtcNow;
                double diffInSec = diff.TotalSeconds;
                // This is the percentage of the 280 s elapsed. After 70 s, diff is 210 s and
                // currentValue is round(100*70/280) = 25; it reaches 100 at 280 s and 200 at 560
                // s.
                int currentValue = (int)Math.Round(100 * (totalTimeInMinutes - diffInSec) / totalTimeInMinutes);

                //Don't Hang up Screen in Broken communication
                bool continueFlag = true;
                // These three status codes end normal polling and send the loop to the stopped
                // branch, which releases the screen. Polling then ends.
                if (ret.Code == 0x80310000 || ret.Code == 0x809B0000 ||
                    ret.Code == 0x809D0000)
                    continueFlag = false;

                if (!continueFlag)
                {
                    this._DeviceWidget.PublishState("Enabled");
                }

                if (continueFlag)
                {
                    // Any of these three signals counts as the run still in progress; on Modbus
                    // the UPDATE_IN_PROGRESS flag alone is enough.
                    if (ret.Message == "AutozeroProgress" || ret.Message == "FieldDeviceMalfuntion" || updateInProgress)
                    {
                        //Disable Internal Change Occur Trigger
                        base._DeviceWidget.GetControl("CoilsandElectrodes").Enabled = false;
                        // This check sits between control updates so that a dispose during this
                        // pass stops further widget access.
                        if (IsDisposed)
                        {
                            return;
                        }

                        base._DeviceWidget.GetControl("Coilsonly").Enabled = false;
                        base._DeviceWidget.GetControl("Electrodesonly").Enabled = false;

                        ReBaselineCount = ReBaselineCount + 1;
                        SetButtonState(true);
                        _DeviceWidget.ShowControl(statusControl);
                        _DeviceWidget.ShowControl(textBlock);
                        string remainingTime = string.Empty;
                        // More than a minute left shows minutes and seconds from diff's
                        // components, so 210 s gives 3 and 30. The last minute shows seconds only.
                        if (diff.TotalSeconds > 60)
                        {
                            status.SetStatus("InProgress");
                            if (_DeviceWidget != null && _DeviceWidget.ResourceProvider != null)
                                remainingTime = string.Format(_DeviceWidget.ResourceProvider.GetString("TimeRequiredinFormat"), diff.Minutes, diff.Seconds);
                            else { return; }
                        }
                        else if (diff.TotalSeconds <= 60 && diff.TotalSeconds > 0)
                        {
                            status.SetStatus("InProgress");
                            if (_DeviceWidget != null && _DeviceWidget.ResourceProvider != null)//_DeviceWidget shouldn't be null from above as well.
                                remainingTime = string.Format(_DeviceWidget.ResourceProvider.GetString("TimeRequired"), diff.Seconds);
                            else { return; }
                        }
                        else if (currentValue >= 100 && currentValue <= 200)
                        {

                            // Past the expected time but within double it (280 to 560 s elapsed),
                            // the bar holds at 99 and the status stays InProgress with empty time
                            // text.
                            status.SetStatus("InProgress");
                            currentValue = 99;
                        }
                        else
                        {
                            // Beyond 560 s the run is reported stuck, and the pass counts toward
                            // the stop limit below.
                            currentValue = 99;
                            status.SetStatus("DeviceStucked");
                            updateProgressBar = true;
                            SetButtonState(false);
                        }
                        progressBar.UpdateProgressBarValue(currentValue);
                        statusTimeRemaininingBlock.SetLabelText(remainingTime);
                    }
                    else
                    {
                        // With no progress signal and a value read back, the run has passed; the
                        // loop ends with the widget and options re-enabled.
                        if (value != null && value.Value != null)
                        {
                            status.SetStatus("Passed");
                            progressBar.UpdateProgressBarValue(100);
                            _DeviceWidget.HideControl(statusControl);
                            _DeviceWidget.HideControl(textBlock);
                            SetButtonState(false);
                            ReBaselineCount = 0;
                            _DeviceWidget.PublishState("Enabled");
                            _DeviceWidget.GetControl("CoilsandElectrodes").Enabled = true;
                            _DeviceWidget.GetControl("Coilsonly").Enabled = true;
                            _DeviceWidget.GetControl("Electrodesonly").Enabled = true;
                            break;
                        }
                        else
                        {
                            // With no progress signal and no value, the pass is treated as stuck.
                            status.SetStatus("DeviceStucked");
                            updateProgressBar = true;
                            SetButtonState(false);
                        }
                    }

                    // An error status with no message lowers ReBaselineCount and adds to count, so
                    // silent errors and stuck passes together approach the stop limit.
                    if (ret.Code != 0 && ret.Message == string.Empty)
                    {
                        --ReBaselineCount;
                        ++count;
                    }

                    // While progress is reported and no more than 30 progress passes are counted,
                    // count resets, clearing earlier errors and stuck passes.
                    if (ret.Message == "AutozeroProgress" && ReBaselineCount <= 30)
                    {
                        count = 0;
                    }
                }
                else
                {
                    status.SetStatus("ReBaselineSensorStopped");
                    // The long-running flag is cleared here directly because SetButtonState only
                    // touches it for one widget name.
                    base.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                    // Of the three stop codes, only this one replaces ReBaselineSensorStopped with
                    // DeviceCommunicationLost.
                    if (ret.Code == 0x80310000)
                        status.SetStatus("DeviceCommunicationLost");
                    _DeviceWidget.PublishState("Enabled");
                    _DeviceWidget.HideControl(textBlock);
                    _DeviceWidget.HideControl(statusControl);
                    _DeviceWidget.GetControl("CoilsandElectrodes").Enabled = true;
                    _DeviceWidget.GetControl("Coilsonly").Enabled = true;
                    _DeviceWidget.GetControl("Electrodesonly").Enabled = true;
                    SetButtonState(false);
                    break;
                }

                if (updateProgressBar)
                {
                    ++count;
                    // A count of four ends the run: the bar fills to 100 and the widget and
                    // options are re-enabled, while the status keeps its stuck text.
                    if (count > 3)
                    {
                        progressBar.UpdateProgressBarValue(100);
                        _DeviceWidget.HideControl(textBlock);
                        _DeviceWidget.HideControl(statusControl);
                        _DeviceWidget.PublishState("Enabled");
                        _DeviceWidget.GetControl("CoilsandElectrodes").Enabled = true;
                        _DeviceWidget.GetControl("Coilsonly").Enabled = true;
                        _DeviceWidget.GetControl("Electrodesonly").Enabled = true;

                        break;
                    }
                }
            }
        }


        public void SetButtonState(Boolean value)
        {
            // Only the widget with this name has its Cancel and Apply buttons managed here; for
            // any other widget the call does nothing.
            if (base._DeviceWidget.Name == "MeterVerificationWidget1")
            {
                var cancelButton = _DeviceWidget.GetControl("Cancel");
                var applyButton = _DeviceWidget.GetControl("Apply");

                if (value)
                {
                    if (cancelButton != null)
                        cancelButton.Enabled = false;
                    if (applyButton != null)
                        applyButton.Enabled = false;
                    // Passing true locks both buttons and marks the device as busy with a
                    // long-running operation; passing false reverses both.
                    base.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = true;
                }
                else
                {
                    if (cancelButton != null)
                        cancelButton.Enabled = true;
                    if (applyButton != null)
                        applyButton.Enabled = true;
                    base.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                }
            }
        }
    }
}
