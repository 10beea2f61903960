/*
 * Runs the transmitter self-test. Execute confirms with the user, clears five result indicators,
 * starts the test on the device and hands off to a background thread. On that thread,
 * StartSelfTestProgress tracks progress, reads diagnostic flags and shows the result. Execute
 * stores the new Thread in the thread field, which the worker checks to drive its polling loop.
 * The menu is disabled at the start and re-enabled by Execute on failure, cancel, simulation or
 * exception, and by the worker when it finishes. The device's PelvatoLongRunningOperationStatus
 * flag is set true while the worker polls, and the worker clears it again once polling or the
 * result reads are done.
 */
using System;
using System.Data;
using System.Threading;
using System.Windows;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using Logger = NLog.Logger;
using LogManager = NLog.LogManager;
using System.Text;

namespace Pelvato.Device
{
    internal class SelfTestOperation_8732E : OperationBase, ProLink.Core.IOperation
    {
        /// <summary>
        /// One NLog logger shared by all instances; Execute's catch and the worker's result-reading
        /// catch both write to it.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set by Execute just before the worker starts. The worker's loop condition checks this
        /// same thread, so while StartSelfTestProgress runs on it, IsAlive is true and the loop
        /// ends only through a break.
        /// </summary>
        private Thread thread;

        public SelfTestOperation_8732E(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Returns false when the start request is rejected or an exception is caught, and true on
        /// cancel, in simulation, or after a successful start. A true return after a start means
        /// only that the worker was launched, not that the test passed.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                // The menu stays disabled from here until PublishState("Enabled") runs, which
                // happens on the failure path, on cancel, in simulation, or at the end of StartSelfTestProgress.
                _DeviceWidget.PublishState("Disabled");

                //Reset the UI display error messags in all scenario
                this.SetStatus("EPROMChecksumError", false);
                this.SetStatus("NVRAMCHKSUMError", false);
                this.SetStatus("RAMCHKSUMError", false);
                this.SetStatus("ElectronicsFailure", false);
                this.SetStatus("ElectronicsTempOutofRange", false);
               
                object Code;
                // Code1 stays null in simulation; it is only tested inside the non-simulation
                // branch, where one of the two requests assigns it.
                StatusCode Code1 = null;

                if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("SelfLooptestWarningMessage"),
                _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning)
                == MessageBoxResults.Yes)
                {
                    //Only Read/Write when "IsSimulation" is false
                    if (!Device.IsFeatureEnabled("IsSimulation"))
                    {
                        // Modbus starts the test by writing 1 to Self_Test; other protocols read
                        // SelfTest, and only the returned status is used.
                        if (Device.IsFeatureEnabled("IsModbus"))
                        {
                            Code1 = Device.Write("Self_Test", 1);

                        }
                        else
                        {
                            Code1 = Device.Read("SelfTest", out Code);
                        }

                        // The polling thread only starts when the start request succeeded; in
                        // simulation neither branch runs, and the menu is re-enabled below.
                        if (StatusCode.IsGood(Code1))
                        {
                            // IsBackground lets the process exit without waiting for the worker.
                            // Execute returns right after Start, so the result indicators and
                            // status control are updated later from this thread.
                            thread = new Thread(StartSelfTestProgress);
                            thread.IsBackground = true;
                            thread.Start();

                        }
                        else if (!StatusCode.IsGood(Code1))
                        {
                            // On Modbus with HART_EnableWriteProtection set, the device's message
                            // is replaced by the single key WriteProtect before formatting.
                            if (Device.IsFeatureEnabled("IsModbus"))
                            {
                                if (Device.Context.Device.ReadValue<bool>("HART_EnableWriteProtection"))
                                {
                                    Code1.Message = "WriteProtect";
                                }
                            }

                            StringBuilder messageBuilder = new StringBuilder();
                            messageBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                            messageBuilder.Append("\r\n");

                            if (!string.IsNullOrEmpty(Code1.Message))
                            {
                                // Each CRLF-separated key in Message becomes one localized line.
                                // The first carries the "<Device label>: " prefix and later lines
                                // an equal run of spaces, so the text lines up.
                                string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                                bool isFrist = true;
                                foreach (string error in Code1.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                                {
                                    messageBuilder.Append(prefix);
                                    messageBuilder.Append(_DeviceWidget.ResourceProvider.GetString(error));
                                    messageBuilder.Append("\r\n");

                                    if (isFrist)
                                    {
                                        prefix = new string(' ', prefix.Length);
                                        isFrist = false;
                                    }
                                }
                            }

                            
                            messageBuilder.Append(DateTime.Now.ToString());

                            ProlinkMessageBox.Show(messageBuilder.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                            MessageBoxButtons.OK, MessageBoxImage.Error);

                            //Enabled the Menu tolaunch the new operation, Since slef test is done
                            _DeviceWidget.PublishState("Enabled");
                            return false;
                        }
                    }
                    else
                    {
                        // Simulation sends nothing and starts no worker, so the menu is re-enabled
                        // here and the method falls through to return true.
                        _DeviceWidget.PublishState("Enabled");
                    }

                }
                else
                {
                    //Enabled the Menu tolaunch the new operation, Since slef test is cancled (Selected the NO in Warning message)
                    _DeviceWidget.PublishState("Enabled");
                    return true;
                }
            }
            catch (Exception ex)
            {
                // An exception here is logged, the menu is re-enabled and the method returns false.
                log.Error("Exception Captured", ex);
                _DeviceWidget.PublishState("Enabled");
                return false;
            }
           
            return true;
        }



        /// <summary>
        /// Returns false in every case, so each do-while in StartSelfTestProgress reads its batch
        /// once and the busy-abort branch is not entered.
        /// </summary>
        private bool IsDeviceBusy()
        {
            return false;
        }


        /// <summary>
        /// Runs on the worker thread. It polls the device until the test no longer reports
        /// progress, moving the progress bar across a 25-second scale. It then reads two batches of
        /// status items, shows an indicator for each set checksum or electronics flag, and sets the
        /// SelfTestStatus control to Passed or failed.
        /// </summary>
        public void StartSelfTestProgress()
        {
            
            bool Code = false;
            var Msg = _DeviceWidget.GetControl("SelfTestProgressBar") as ProLinkProgressBar;
            Msg.UpdateProgressBarValue(0);
            // The progress scale spans 25 seconds from now; AddMinutes(0) leaves end unchanged, so
            // length is 25.0.
            DateTime now = DateTime.UtcNow;
            DateTime end = now.AddSeconds(25);
            end = end.AddMinutes(0);
            double length = (end - now).TotalSeconds;

            _DeviceWidget.ShowControl(Msg);
            // The as-casts yield null if the fetched controls are not of the expected types;
            // Status is used through this reference for every later state change.
            IProLinkStatusControl Status = _DeviceWidget.GetControl("SelfTestStatus") as IProLinkStatusControl;
            IProLinkControl Control1 = _DeviceWidget.GetControl("FailedAlerts");
            string DiagnosticFailure = string.Empty;
            string ElectronicsFailure = string.Empty;

            // On Modbus this keeps its initial value for the whole loop, and on other protocols
            // Code stays false, so each protocol's own read drives the loop test.
            StatusCode AutoZeroCode = StatusCode.Bad;
            // Reads run back to back, with no delay between iterations.
            while (thread.IsAlive)
            {
                // Set on every pass to mark a long-running operation on the device while polling;
                // the exit branch below clears it.
                Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = true;

                if (Device == null)
                {
                    log.Error("Device is null:: StartSelfTestProgress method");

                    break;
                }

                // Modbus reports progress through the UPDATE_IN_PROGRESS flag. Other protocols
                // read EPROM_CHKSUM_ERR, and the loop looks only at the returned status message,
                // not at the value read into the local.
                if (Device.IsFeatureEnabled("IsModbus"))
                {
                    Code = Device.ReadValue<bool>("UPDATE_IN_PROGRESS");
                }
                else
                {
                    object EPROM_Chksum_Err_State = "0";
                    AutoZeroCode = Device.Read("EPROM_CHKSUM_ERR", out EPROM_Chksum_Err_State);
                }

                // Progress is the elapsed share of the 25 s window. At 10 s in, valuel is 15 and
                // progress is round(100 × 10 / 25) = 40. Past the end time, the formula gives
                // values above 100.
                double valuel = (end - DateTime.UtcNow).TotalSeconds;
                int progress = (int)Math.Round(100.0 * (length - valuel) / length);


                // Polling continues while the non-Modbus status message is AutozeroProgress or the
                // Modbus flag is true. Anything else fills the bar, clears the long-running flag
                // and leaves the loop.
                if ((AutoZeroCode.Message == "AutozeroProgress" || Code))
                {
                    Status.SetStatus("InProgress");
                    Msg.UpdateProgressBarValue(progress);
                }
                else
                {
                    Msg.UpdateProgressBarValue(100);
                    Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                    break;
                }
            }

            // First batch of status item names, read in one call; of these, only
            // ELECTRONICS_FAILURE and ELEC_TEMP_OUT_OF_RANGE are examined below.
            string[] line = { "ELECTRONICS_FAILURE", "ELEC_TEMP_OUT_OF_RANGE", "SENSOR_OUT_OF_RANGE", "GND_WIRE_FAULT", "HIGH_PROCESS_NOISE", "DIGITAL_TRIM_FAILURE", "AUTO_ZERO_FAILURE", "UNIV_TRIM_BAD",
            "ELECTRODE_RESIST_ERR", "COIL_RESIST_ERR", "COIL_INDUCT_ERR", "AO_FB_ERR", "INT_FLOW_SIM_TEST_FAILED", "ELECTRODE_COAT_LIM_2",
            "COIL_POWER_LIMIT", "AO_COMM_ERROR", "COIL_OVER_CURRENT", "AO_SATURATED", "AO_OUT_OF_RANGE", "PULSE_OUTPUT_SAT_ERR", "ELECTRODE_SATURATED",
            "PULSE_OUT_FIXED", "FLOW_LIM_1", "FLOW_LIM_2", "TOTAL_LIM_1", "ELECTRODE_COAT_LIM_1", "REVERSE_FLOW_DETECTED", "EMPTY_PIPE_DETECTED",
            "DIAG_ANALOG_ALERT_ACTIVE", "OUTPUT_AT_ALARM_LEVEL", "DIAG_STATUS_ALERT_ACTIVE", "DIG_IO_ACTIVE_1", "DIG_IO_ACTIVE_2", "PV_ANALOG_OUTPUT_FIXED",
            "CONFIG_CHANGED" };

            // Second batch of item names; only the EPROM, NVRAM and RAM checksum items are
            // examined below.
            string[] chk_Sum_error = { "EPROM_CHKSUM_ERR", "NVRAM_CHKSUM_ERR", "RAM_CHKSUM_ERR", "FACTORY_NVRAM_ERR",
            "CONT_METER_VERIF_ERR", "PZR_OUTPUT_ACTIVE", "REVERSE_FLOW" };
            ItemCollection itemCollecton = new ItemCollection();
            ItemCollection itemCollecton1 = new ItemCollection();

            foreach (var item in line)
            {
                itemCollecton.Add(new Item(item));
            }
            foreach (var item in chk_Sum_error)
            {
                itemCollecton1.Add(new Item(item));
            }
           
            ItemValueResultCollection values = null;
            ItemValueResultCollection value1 = null;
            DiagnosticInfoCollection diags = null;
            DiagnosticInfoCollection diags1 = null;
            int count = 0;
           
            // Because IsDeviceBusy returns false, each loop performs a single batch read; the
            // count test caps the tries at five.
            do
            {
                this.Device.Read(new OperationContext(), itemCollecton, out values, out diags);
                count++;
            }
            while (IsDeviceBusy() && count < 5);

            count = 0;
            do
            {
                this.Device.Read(new OperationContext(), itemCollecton1, out value1, out diags1);
                count++;
            }
            while (IsDeviceBusy() && count < 5);

            //Stop progress bar and try issue again
            if (IsDeviceBusy())
            {
                // This branch would run on the worker thread, so the dialog is marshalled to the
                // UI dispatcher; the user's Yes/No answer is not used.
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("SelfLooptestAbortMessage"),
                        _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning);
                    }));

                Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;

            }
            else

            {
                
                // Any exception from looking up an item in the result collections or converting
                // its value lands in the catch, which clears the long-running flag and marks the
                // test failed.
                try
                {


                    // Each true flag shows its indicator and appends a localized line. Checksum
                    // errors go to DiagnosticFailure and electronics errors to ElectronicsFailure.
                    // These strings only feed the pass/fail choice below.
                    if (Convert.ToBoolean(value1["EPROM_CHKSUM_ERR"].Value))
                    {
                        SetStatus("EPROMChecksumError", true);
                        DiagnosticFailure = DiagnosticFailure + _DeviceWidget.ResourceProvider.GetString("EPROM_CHKSUM_ERR") + "\n";
                    }
                    if (Convert.ToBoolean(value1["NVRAM_CHKSUM_ERR"].Value))
                    {
                        SetStatus("NVRAMCHKSUMError", true);
                        DiagnosticFailure = DiagnosticFailure + _DeviceWidget.ResourceProvider.GetString("NVRAM_CHKSUM_ERR") + "\n";
                    }
                    if (Convert.ToBoolean(value1["RAM_CHKSUM_ERR"].Value))
                    {
                        SetStatus("RAMCHKSUMError", true);
                        DiagnosticFailure = DiagnosticFailure + _DeviceWidget.ResourceProvider.GetString("RAM_CHKSUM_ERR") + "\n";
                    }
                    if (Convert.ToBoolean(values["ELECTRONICS_FAILURE"].Value))
                    {
                        SetStatus("ElectronicsFailure", true);
                        ElectronicsFailure = ElectronicsFailure + _DeviceWidget.ResourceProvider.GetString("device_specific_status4_0x01") + "\n";
                    }
                    if (Convert.ToBoolean(values["ELEC_TEMP_OUT_OF_RANGE"].Value))
                    {
                        SetStatus("ElectronicsTempOutofRange", true);
                        ElectronicsFailure = ElectronicsFailure + _DeviceWidget.ResourceProvider.GetString("device_specific_status2_0x80") + "\n";
                    }

                    // Any flagged line in either string marks the test failed; with no flags set,
                    // Passed is shown.
                    if (!string.IsNullOrWhiteSpace(ElectronicsFailure) || !string.IsNullOrWhiteSpace(DiagnosticFailure))
                    {
                        Status.SetStatus("failed");
                    }
                    else
                    {
                        Status.SetStatus("Passed");
                    }

                    Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                }
                catch (Exception ex)
                {
                    Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                    Status.SetStatus("failed");
                    log.Error("Exception occured in the class :: SelfTestOperation_8732E" + ex.Message);
                }
            }

            //Enabled the Menu tolaunch the new operation, Since slef test is done
            _DeviceWidget.PublishState("Enabled");
            // The progress bar is hidden only after the result is set and the menu is re-enabled.
            _DeviceWidget.HideControl(Msg);

        }


        /// <summary>
        /// Shows or hides the control named by status. When showing, the control must be an
        /// IProLinkStatusControl, and its state is set to the name plus "State", so RAMCHKSUMError
        /// gets RAMCHKSUMErrorState. Hiding needs no cast.
        /// </summary>
        public void SetStatus(string status, bool visible)
        {

            ProLink.Core.UI.IProLinkControl control = _DeviceWidget.GetControl(status);
            if (visible)
            {
                _DeviceWidget.ShowControl(control);
                var statusControl = control as ProLink.Core.UI.IProLinkStatusControl;
                string caseState = status + "State";
                statusControl.SetStatus(caseState);
            }
            else
            {
                _DeviceWidget.HideControl(control);
            }
        }
    }
}
