/*
 * Runs the transmitter self test and shows its outcome. Execute disables the widget, asks for
 * confirmation, hides the five fault indicators and starts the test by reading "SelfTest". Online,
 * a background thread then runs StartSelfTestProgress: it polls the device to drive the progress
 * bar, reads the hardware-alert and configuration-error items, and sets the status control to
 * "Passed" or "failed". The selfStatus and thread fields carry the status control and the worker
 * from Execute to that thread, so Execute must run first.
 */
namespace Pelvato.Device
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using NLog;
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;

    /// <summary>
    ///  Implements self test operation for 8732E PCC 
    /// </summary>
    public class SelfTestOperation8712E : OperationBase, IOperation
    {
        /// <summary>
        ///  Creates an instance of the class SelfTestOperation8712E
        /// </summary>
        /// <param name="DeviceDataConfiguration">Device data configuration context</param>
        public SelfTestOperation8712E(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// log NLog Instance
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Worker that runs StartSelfTestProgress; its own IsAlive is the polling loop's condition.
        /// </summary>
        private Thread thread;
        /// <summary>
        /// Status control fetched in Execute and used by the worker thread to show progress and the
        /// final result.
        /// </summary>
        private IProLinkControl selfStatus;
        
        /// <summary>
        /// Implments the root level 8732E "self test" operation.
        /// Starts self test and handle its processes.
        /// </summary>        
        /// <returns>true if self test operation was sucessful else false.</returns>
        public override bool Execute()
        {
            // Any exception is logged, the widget is re-enabled and false is returned.
            try
            {
                // The widget stays disabled until the test ends or is abandoned, so other
                // operations cannot start meanwhile.
                this._DeviceWidget.PublishState("Disabled");
                this.selfStatus = this._DeviceWidget.GetControl("SelfTestStatus");
                IProLinkStatusControl statusControl = this.selfStatus as IProLinkStatusControl;
                // The status stays hidden until the user confirms, so a cancelled test leaves no
                // stale status on screen.
                statusControl.Visible = false;

                if ((ProlinkMessageBox.Show(this._DeviceWidget.ResourceProvider.GetString("SelfLooptestWarningMessage"), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning)) == MessageBoxResults.Yes)
                {
                    statusControl.Visible = true;
                    statusControl.SetStatus("InProgress");
                    // Fault indicators from an earlier run are hidden so only faults found by this
                    // run are shown.
                    SetStatus("EPROMChecksumError", false);
                    SetStatus("NVRAMError", false);
                    SetStatus("RamChecksumError", false);
                    SetStatus("ElectronicsFailure", false);
                    SetStatus("ElectronicsTempOutofRange", false);
                    object value;
                    StatusCode result = null;
                    // The test is started by a Read of the command item; only the status code is
                    // checked.
                    result = this.Device.Read("SelfTest", out value);
                    if (!StatusCode.IsGood(result))
                    {
                        StringBuilder error = new StringBuilder();
                        error.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                        error.Append("\r\n");
                        if (!string.IsNullOrEmpty(result.Message))
                        {
                            string indent = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                            Boolean first = true;
                            // Each message line is a resource key; the first is labelled "Device:
                            // " and later ones are indented to the same width.
                            foreach (string line in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                            {
                                error.Append(indent);
                                error.Append(this._DeviceWidget.ResourceProvider.GetString(line));
                                error.Append("\r\n");

                                if (first)
                                {
                                    indent = new string(' ', indent.Length);
                                    first = false;
                                }
                            }
                        }

                        error.Append(System.DateTime.Now.ToString());

                        ProlinkMessageBox.Show(error.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        this._DeviceWidget.PublishState("Enabled");
                        return false;
                    }

                    // In simulation no progress thread is started, so the status stays InProgress
                    // and the widget is re-enabled here.
                    if (!this.Device.IsFeatureEnabled("IsSimulation"))
                    {
                        // A background thread does not keep the process alive on exit; the worker
                        // re-enables the widget itself when it finishes.
                        thread = new Thread(this.StartSelfTestProgress);
                        thread.IsBackground = true;
                        thread.Start();
                    }
                    else
                    {
                        this._DeviceWidget.PublishState("Enabled");
                    }
                }
                else
                {
                    this._DeviceWidget.PublishState("Enabled");
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
                this._DeviceWidget.PublishState("Enabled");
                return false;
            }

            // Online, true means the test was started; the pass or fail result arrives later
            // through the status control.
            return true;
        }

        /// <summary>
        /// Start Self Test Progress
        /// </summary>
        public void StartSelfTestProgress()
        {
            bool flag = true;
            // The bar starts at 0 and is shown during polling; it is hidden again at the end of
            // the method.
            ProLinkProgressBar progressBarControl = this._DeviceWidget.GetControl("SelfTestProgressBar") as ProLinkProgressBar;
            progressBarControl.UpdateProgressBarValue(0);
            DateTime start = DateTime.UtcNow;
            // The progress scale assumes a 25 second test, so duration is 25.
            DateTime end = start.AddSeconds(25);
            end = end.AddMinutes(0);
            double duration = (end - start).TotalSeconds;
            this._DeviceWidget.ShowControl(progressBarControl);
            var statusControl = this.selfStatus as IProLinkStatusControl;
            this._DeviceWidget.GetControl("FailedAlerts");
            string failedAlerts = string.Empty;
            string parameterErrors = string.Empty;
            object value;
            // The thread checks its own IsAlive, so the loop ends through the break below, once
            // the device stops reporting "AutozeroProgress".
            while (thread.IsAlive)
            {
                // The long-running flag is raised on each poll and cleared once polling stops.
                this.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = true;
                StatusCode result = this.Device.Read("EPROM_CHKSUM_ERR", out value);

                if (result.Message == "AutozeroProgress" || flag == false)
                {
                    statusControl.SetStatus("InProgress");

                    TimeSpan diff = end - DateTime.UtcNow;
                    double secProgress = diff.TotalSeconds;
                    // Example: 10 seconds after start, diff is 15 s, so 100 × (25 − 15) / 25 gives
                    // 40 percent.
                    int percentProgress = (int)Math.Round(100 * (duration - secProgress) / duration);
                    progressBarControl.UpdateProgressBarValue(percentProgress);
                }
                else
                {
                    // Once progress is no longer reported, the bar is set to 100 regardless of the
                    // elapsed time.
                    progressBarControl.UpdateProgressBarValue(100);
                    this.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                    break;
                }
            }

            // Hardware alerts are read in one batch; only ELECTRONICS_FAILURE and
            // ELEC_TEMP_OUT_OF_RANGE are checked below.
            string[] hwAlerts = new string[]
            {
                "ELECTRONICS_FAILURE", "COIL_CURRENT_ZERO", "ELEC_TEMP_OUT_OF_RANGE", "SENSOR_OUT_OF_RANGE", "GND_WIRE_FAULT", "HIGH_PROCESS_NOISE",
                "DIGITAL_TRIM_FAILURE", "AUTO_ZERO_FAILURE", "UNIV_TRIM_BAD", "DAC_OUT_OF_RANGE", "PULSE_OUTPUT_RNGDN_ERR", "REVERSE_FLOW_DETECTED", "EMPTY_PIPE_DETECTED", "PULSE_OUT_FIXED", "FLOW_LIMIT_ALERT_1", "FLOW_LIMIT_ALERT_2", "TOTALIZER_LIMIT_ALERT1"
            };

            // Configuration errors are read in a second batch; the three checksum items are
            // checked below.
            string[] configurationErrors = new string[]
            {
                "EPROM_CHKSUM_ERR", "NOVRAM_CHKSUM_ERR", "RAM_CHKSUM_ERR", "FACTORY_EEPROM_ERR", "PZR_OUTPUT_ACTIVE", "COIL_CURRENT_ZERO", "REVERSE_FLOW"
            };

            ItemCollection items = new ItemCollection();
            ItemCollection Confitems = new ItemCollection();
            ItemValueResultCollection resultCollection = null;
            ItemValueResultCollection resultCollections = null;
            DiagnosticInfoCollection debug = null;
            DiagnosticInfoCollection debugs = null;

            foreach (string alert in hwAlerts)
            {
                items.Add(new Item(alert));
            }

            foreach (string err in configurationErrors)
            {
                Confitems.Add(new Item(err));
            }

            int i = 0;
            // Each batch is read at least once and repeated while IsDeviceBusy reports busy, up to
            // five reads in total.
            do
            {
                this.Device.Read(new OperationContext(), items, out resultCollection, out debug);
                i++;
            }
            while (this.IsDeviceBusy() && i < 5);
            i = 0;
            do
            {
                this.Device.Read(new OperationContext(), Confitems, out resultCollections, out debugs);
                i++;
            }
            while (this.IsDeviceBusy() && i < 5);

            // If the device is still busy after the retries, the user is told the test was
            // aborted. The box goes through the application dispatcher because this code runs on
            // the worker thread, and the results are still evaluated afterwards.
            if (this.IsDeviceBusy())
            {
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
                {
                    ProlinkMessageBox.Show(this._DeviceWidget.ResourceProvider.GetString("SelfLooptestAbortMessage"), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                }));
                this.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
            }

            try
            {
                // The checks form one else-if chain in a fixed order (EPROM, NOVRAM, RAM,
                // electronics failure, temperature), so at most one fault is shown and added to
                // the text even when several are set.
                if (Convert.ToBoolean(resultCollections["EPROM_CHKSUM_ERR"].Value))
                {
                    SetStatus("EPROMChecksumError", true);
                    parameterErrors += this._DeviceWidget.ResourceProvider.GetString("eprom_chksum_error") + "\n";
                }
                else if (Convert.ToBoolean(resultCollections["NOVRAM_CHKSUM_ERR"].Value))
                {
                    SetStatus("NVRAMError", true);
                    parameterErrors += this._DeviceWidget.ResourceProvider.GetString("novram_chksum_error") + "\n";
                }
                else if (Convert.ToBoolean(resultCollections["RAM_CHKSUM_ERR"].Value))
                {
                    SetStatus("RamChecksumError", true);
                    parameterErrors += this._DeviceWidget.ResourceProvider.GetString("ram_chksum_error") + "\n";
                }
                else if (Convert.ToBoolean(resultCollection["ELECTRONICS_FAILURE"].Value))
                {
                    SetStatus("ElectronicsFailure", true);
                    failedAlerts += this._DeviceWidget.ResourceProvider.GetString("device_specific_status4_0x01") + "\n";
                }
                else if (Convert.ToBoolean(resultCollection["ELEC_TEMP_OUT_OF_RANGE"].Value))
                {
                    SetStatus("ElectronicsTempOutofRange", true);
                    failedAlerts += this._DeviceWidget.ResourceProvider.GetString("device_specific_status2_0x80") + "\n";
                }

                // The status is "Passed" only when no fault was set above.
                if (string.IsNullOrWhiteSpace(failedAlerts) && string.IsNullOrWhiteSpace(parameterErrors))
                {
                    statusControl.SetStatus("Passed");
                }
                else
                {
                    statusControl.SetStatus("failed");
                }

                this.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
            }
            catch (Exception ex)
            {
                // A missing result item or a failed conversion lands here: the flag is cleared and
                // the test is shown as failed.
                this.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                statusControl.SetStatus("failed");
                log.Error("Exception occured in the class :: SelfTestOperation8712E" + ex.Message);
            }

            // Re-enabling the widget and hiding the bar happen after both the normal path and the
            // exception path.
            this._DeviceWidget.PublishState("Enabled");
            this._DeviceWidget.HideControl(progressBarControl);
        }

        /// <summary>
        /// Method to Hide and UnHide the status based on the message Received.
        /// </summary>
        /// <param name="status">status of the test</param>
        /// <param name="visible">visibility</param>
        public void SetStatus(string status, bool visible)
        {
            // The status name is both the control name and, with "State" appended, the state
            // passed to it; for example, "NVRAMError" shows the state "NVRAMErrorState".
            IProLinkControl proLinkControl = this._DeviceWidget.GetControl(status);
            if (visible)
            {
                this._DeviceWidget.ShowControl(proLinkControl);
                IProLinkStatusControl proLinkStatusControl = proLinkControl as IProLinkStatusControl;
                string st = status + "State";
                proLinkStatusControl.SetStatus(st);
            }
            else
            {
                // Hiding needs no state, so false only hides the control.
                this._DeviceWidget.HideControl(proLinkControl);
            }
        }

        /// <summary>
        /// This method returns the true if device is busy.
        /// </summary>
        /// <returns>return boolean</returns>
        private bool IsDeviceBusy()
        {
            return false;
        }
    }
}
