/*
 * Runs the device self test. Execute asks for confirmation, hides old fault indicators, starts the
 * test by reading SelfTest and hands off to a background thread. StartSelfTestProgress polls
 * EPROM_CHKSUM_ERR to advance a 43-second progress bar while the read reports the test in
 * progress. It then reads fifteen status items in one batch, retrying while the device is busy,
 * and turns four of them into fault indicators and a Passed or failed status. The selfStatus field
 * carries the status control from Execute to the worker.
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
    using System.Text;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// Class for SelfTest
    /// </summary>
    public class OperationSelfTest : OperationBase, IOperation
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Worker thread; StartSelfTestProgress polls while this reports alive.
        /// </summary>
        private Thread thread;
        /// <summary>
        /// Status control looked up by Execute and used again by the worker. When it is null,
        /// Execute stops before any thread starts.
        /// </summary>
        private IProLinkControl selfStatus;

        /// <summary>Initializes a new instance of the <see cref="OperationSelfTest" /> class.</summary>
        /// <param name="DeviceDataConfiguration">The device data.</param>
        public OperationSelfTest(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>Executes this instance.</summary>
        /// <returns>Returns <see cref="bool" /> true if successful.</returns>
        public override bool Execute()
        {
            try
            {
                // The widget is disabled from the start. The else branch and the rejection branch
                // publish Enabled again, and the worker does so when it finishes.
                base._DeviceWidget.PublishState("Disabled");
                selfStatus = (IProLinkControl)base._DeviceWidget.GetControl("SelfTestStatus");
                if (selfStatus == null)
                {
                    return false;
                }

                IProLinkStatusControl selfTestStatus = selfStatus as IProLinkStatusControl;
                ((IProLinkControl)selfTestStatus).Visible = false;
                // The dialog offers only Ok, so the test normally starts once the warning is
                // dismissed.
                if (ProlinkMessageBox.Show(base._DeviceWidget.ResourceProvider.GetString("SelfLooptestWarningMessage"), base._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Warning) == MessageBoxResults.Ok)
                {
                    ((IProLinkControl)selfTestStatus).Visible = true;
                    selfTestStatus.SetStatus("InProgress");
                    // Clears the fault indicators left over from an earlier run
                    // before the new test starts.
                    SetStatus("ElectronicsFailure", false);
                    SetStatus("PulseFeedbackTest", false);
                    SetStatus("EPROMChecksumError", false);
                    SetStatus("RamChecksumError", false);
                    object value;
                    StatusCode statusCode = null;
                    // Reading SelfTest is what starts the test on the device; only the returned
                    // status is used.
                    statusCode = base.Device.Read("SelfTest", out value);
                    if (!StatusCode.IsGood(statusCode))
                    {
                        // Rejection text: a localized header, the status message lines looked up
                        // as resource keys with an aligned Device prefix on the first, then the
                        // local time.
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
                        base._DeviceWidget.PublishState("Enabled");
                        ((IProLinkControl)selfTestStatus).Visible = false;

                        return false;
                    }

                    // The test is tracked off the calling thread because the worker loops until
                    // the device stops reporting progress and then retries the batch read.
                    this.thread = new Thread(new ThreadStart(this.StartSelfTestProgress));
                    this.thread.IsBackground = true;
                    this.thread.Start();
                }
                else
                {
                    base._DeviceWidget.PublishState("Enabled");
                    return true;
                }
            }
            catch (Exception exception)
            {
                // Logged only; the method then returns true.
                log.Error("Exception Captured", exception);
            }

            return true;
        }

        /// <summary>
        /// Tracks the self test progress and shows its results.
        /// </summary>
        public void StartSelfTestProgress()
        {
            // Without the progress bar the worker ends here, before any polling.
            IProLinkControl SelfTestProgressBarReadWrite = (IProLinkControl)base._DeviceWidget.GetControl("SelfTestProgressBar");
            if (SelfTestProgressBarReadWrite == null)
            {
                return;
            }

            ProLinkProgressBar SelfTestProgressBar = SelfTestProgressBarReadWrite as ProLinkProgressBar;
            SelfTestProgressBar.UpdateProgressBarValue(0);
            DateTime startime = DateTime.UtcNow;
            // Fixed 43-second window. Adding zero minutes leaves it unchanged, so totalTime is 43.
            DateTime finaltime = startime.AddSeconds(43);
            finaltime = finaltime.AddMinutes(0);
            TimeSpan diff = finaltime - startime;
            double totalTime = diff.TotalSeconds;
            base._DeviceWidget.ShowControl(SelfTestProgressBar);
            IProLinkStatusControl selfStatus = this.selfStatus as IProLinkStatusControl;
            string pulseFeedbackFaultStr = string.Empty;
            string autoZeroFailStr = string.Empty;
            object value;
            while (this.thread.IsAlive)
            {
                // Set on every pass, so the flag stays true for as long as the test is reported
                // running.
                base.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = true;
                StatusCode code = base.Device.Read("EPROM_CHKSUM_ERR", out value);
                TimeSpan diff1 = finaltime - DateTime.UtcNow;
                double reverseDiff = diff1.TotalSeconds;
                // Elapsed share of the window. With 13 s left, 100 × 30 / 43 ≈ 69.8, which rounds
                // to 70. It is not clamped and passes 100 once the window is over.
                int completedPct = (int)Math.Round((100 * (totalTime - reverseDiff)) / totalTime);

                // The status message AutozeroProgress means the test is still running. Any other
                // message ends polling, with the bar at 100 and the flag cleared.
                if (code.Message == "AutozeroProgress")
                {
                    selfStatus.SetStatus("InProgress");
                    SelfTestProgressBar.UpdateProgressBarValue(completedPct);
                }
                else
                {
                    SelfTestProgressBar.UpdateProgressBarValue(100);
                    base.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                    break;
                }
            }

            // All fifteen items are read together in one batch, but only PULSE_OUT_FIXED,
            // EPROM_CHKSUM_ERR, RAM_CHKSUM_ERR and ELECTRONICS_FAILURE are evaluated below.
            var listofItems = new string[] { "ELECTRONICS_FAILURE", "COIL_CURRENT_ZERO", "ELEC_TEMP_OUT_OF_RANGE", "SENSOR_OUT_OF_RANGE", "DIGITAL_TRIM_FAILURE", "AUTO_ZERO_FAILURE", "PULSE_OUTPUT_SAT_ERR", "REVERSE_FLOW_DETECTED", "EMPTY_PIPE_DETECTED", "OUTPUT_AT_ALARM_LEVEL", "PULSE_OUT_FIXED", "EPROM_CHKSUM_ERR", "NVRAM_CHKSUM_ERR", "RAM_CHKSUM_ERR", "REVERSE_FLOW" };
            var itemCollection = new ItemCollection();
            ItemValueResultCollection valueResultCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            foreach (var item in listofItems)
            {
                itemCollection.Add(new Item(item));
            }

            // limit counts read attempts. Each pass does one batch read per item (fifteen) plus
            // one increment, so the loop test sees 16, 32, 48, then 64. That allows four passes
            // while the device stays busy.
            int limit = 0;
            StatusCode code1 = null;
            do
            {
                foreach (var item in itemCollection)
                {
                    code1 = base.Device.Read(new OperationContext(), itemCollection, out valueResultCollection, out diagnosticInfoCollection);
                    limit++;
                }

                limit++;
            } while (IsDeviceBusy(code1) && limit < 60);

            // Still busy after the retries. The abort warning is shown on the UI thread through
            // the application dispatcher, because this code runs on the worker, and the flag is
            // cleared. The evaluation below still runs.
            if (IsDeviceBusy(code1))
            {
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    ProlinkMessageBox.Show(base._DeviceWidget.ResourceProvider.GetString("SelfLooptestAbortMessage"), base._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Warning);
                }));
                base.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
            }

            // If the reads failed, the indexer or a null collection throws here. The catch clears
            // the busy flag and shows the test as failed.
            try
            {
                // Each fault that is set shows its indicator in the fault state and adds a
                // localized line. Pulse-output and electronics faults go into one string and
                // checksum faults into the other; if either string is not blank, the result is
                // failed.
                if (Convert.ToBoolean(valueResultCollection["PULSE_OUT_FIXED"].Value))
                {
                    SetStatus("PulseFeedbackTest", true);
                    pulseFeedbackFaultStr = pulseFeedbackFaultStr + base._DeviceWidget.ResourceProvider.GetString("device_specific_PULSE_FEEDBACK_TEST") + "\n";
                }

                if (Convert.ToBoolean(valueResultCollection["EPROM_CHKSUM_ERR"].Value))
                {
                    SetStatus("EPROMChecksumError", true);
                    autoZeroFailStr = autoZeroFailStr + base._DeviceWidget.ResourceProvider.GetString("eprom_chksum_error") + "\n";
                }

                if (Convert.ToBoolean(valueResultCollection["RAM_CHKSUM_ERR"].Value))
                {
                    SetStatus("RamChecksumError", true);
                    autoZeroFailStr = autoZeroFailStr + base._DeviceWidget.ResourceProvider.GetString("ram_chksum_error") + "\n";
                }

                if (Convert.ToBoolean(valueResultCollection["ELECTRONICS_FAILURE"].Value))
                {
                    SetStatus("ElectronicsFailure", true);
                    pulseFeedbackFaultStr = pulseFeedbackFaultStr + base._DeviceWidget.ResourceProvider.GetString("device_specific_status4_0x01") + "\n";
                }

                if (!string.IsNullOrWhiteSpace(pulseFeedbackFaultStr) || !string.IsNullOrWhiteSpace(autoZeroFailStr))
                {
                    selfStatus.SetStatus("failed");
                }
                else
                {
                    selfStatus.SetStatus("Passed");
                }

                base.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
            }
            catch (Exception e)
            {
                base.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                log.Error("Exception occured in the class :: OperationSelfTest" + e.Message);
                selfStatus.SetStatus("failed");
            }

            // Runs after either outcome: the widget is re-enabled and the progress bar hidden.
            base._DeviceWidget.PublishState("Enabled");
            base._DeviceWidget.HideControl(SelfTestProgressBar);
        }

        /// <summary>
        /// Shows or hides the indicator control whose name is the status argument. When shown, its
        /// state is the name plus "State", so RamChecksumError becomes RamChecksumErrorState. A
        /// missing control is ignored.
        /// </summary>
        public void SetStatus(string status, bool visible)
        {
            IProLinkControl control = base._DeviceWidget.GetControl(status);
            if (control != null)
            {
                if (visible)
                {
                    base._DeviceWidget.ShowControl(control);
                    IProLinkStatusControl statusControl = control as IProLinkStatusControl;
                    string s = status + "State";
                    statusControl.SetStatus(s);
                }
                else
                {
                    base._DeviceWidget.HideControl(control);
                }
            }
        }

        /// <summary>
        /// Busy means the status message is exactly AutoZeroProgress. Any other message ends the
        /// retry loop.
        /// </summary>
        private bool IsDeviceBusy(StatusCode code)
        {
            if (code.Message == "AutoZeroProgress")
            {
                return true;
            }

            return false;
        }
    }
}
