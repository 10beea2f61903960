/*
 * Runs a zero-verification check on a flow transmitter on a background worker and shows progress,
 * dialogs and a saved report through a device widget. Execute finds the widget and starts a
 * BackgroundWorker whose DoWork picks one of two paths by device type. One path starts a check in
 * the device firmware and polls its progress and result code. The other writes test settings,
 * samples mass flow rate, computes mean, deviation and uncertainty, then restores the as-found
 * settings. Fields carry the as-found settings and the restore list from RestoreParams to
 * BacktoAsFoundState, and carry the cal factor, unit conversion and unit label into
 * ItemsforReport, so those must be set before the report is built.
 */
using Unity;
using GALRAVIO.Device;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ProLink.MessageBox;
using System.Collections.Generic;
using IValueFormatter = ProLink.Core.IValueFormatter;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// An operation object whose Execute starts the check; it keeps the widget given to the
    /// constructor until Execute swaps in the property grid widget that owns the zero-check
    /// controls.
    /// </summary>
    public class ZeroCheckVerificationOperation : OperationBase, IOperation
    {
        /// <summary>
        /// Two loggers: log takes setup and unexpected exceptions, while logger takes the
        /// step-by-step trace of the run under the fixed name "ZeroVerification".
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly Logger logger = LogManager.GetLogger("ZeroVerification");
        /// <summary>
        /// The progress bar as a concrete control; it is set in Execute and again on the firmware
        /// path, and every progress update and every StopZeroCalibration call goes through it, so
        /// it must be set before either runs.
        /// </summary>
        private ProLinkProgressBar _ProLinkProgressBar;
        /// <summary>
        /// Each Execute call creates a new worker here and the completed handler sets it back to
        /// null; both sampling loops read its CancellationPending flag to stop.
        /// </summary>
        public BackgroundWorker Worker { get; set; }
        /// <summary>
        /// The widget that all control lookups, item reads, SetValue calls and PublishState calls
        /// go through.
        /// </summary>
        private IDeviceWidget DeviceDataConfiguration;
        private IProLinkControl progressBar;
        /// <summary>
        /// This field is reassigned between the progress status control and the main status
        /// control, and StopZeroCalibration enables whichever one was assigned last.
        /// </summary>
        private IProLinkStatusControl _StatusControl;

        /// <summary>
        /// Filled by RestoreParams with the original value of each item that the test changes;
        /// BacktoAsFoundState writes these values back.
        /// </summary>
        private ItemValueCollection RestoreCollection;
        /// <summary>
        /// Set by RestoreParams when at least one item was recorded; BacktoAsFoundState writes
        /// nothing while it is false.
        /// </summary>
        private bool IsRestore;
        /// <summary>
        /// Status of the most recent Read or Write in any method of this class, so a call to
        /// GetBaseMassTimeUnit or ItemsforReport replaces the value a caller just checked.
        /// </summary>
        private StatusCode StCode;

        /// <summary>
        /// The widget is passed to the base class and also kept here, and Execute may replace it
        /// before any work starts.
        /// </summary>
        public ZeroCheckVerificationOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
            // Kept so that control and item lookups work even before Execute finds the property
            // grid widget.
            DeviceDataConfiguration = deviceDataConfiguration;
        }

        /// <summary>
        /// As-found flow damping, read on either path and formatted into the report by
        /// ItemsforReport.
        /// </summary>
        private float FlowRateDamping;
        /// <summary>
        /// Grams-per-second factor for the device mass flow unit; samples are multiplied by it, and
        /// report values and the factory zero are divided by it.
        /// </summary>
        private float UnitConversiontoGramsperSec;
        /// <summary>
        /// Numeric cal factor parsed from the first six characters of Str_FlowCalFactor; samples
        /// are divided by it and report values multiplied by it.
        /// </summary>
        private float FlowCalFactor;
        /// <summary>
        /// As-found mass flow cutoff, read on either path and shown in the report with the mass
        /// flow unit label.
        /// </summary>
        private float massFlowCutOff;
        /// <summary>
        /// Raw cal factor text as read from the device; it is parsed into FlowCalFactor, passed to
        /// RestoreParams and copied into the report unchanged.
        /// </summary>
        private string Str_FlowCalFactor = string.Empty;
        /// <summary>
        /// Display label of the device mass flow unit; for the special unit code 253 it is replaced
        /// by SpecialUnitValue.
        /// </summary>
        private string AsFoundMassFlowUnit = string.Empty;
        /// <summary>
        /// Special mass flow unit label set by ItemsforReport when the unit code is 253; it keeps
        /// its earlier value when the item is not returned.
        /// </summary>
        private string SpecialUnitValue = string.Empty;
        /// <summary>
        /// As-found update rate, assigned only on the sampling path; ItemsforReport looks up its
        /// enum label for the report.
        /// </summary>
        private int DSP_BasicCalupdateRate;

        /// <summary>
        /// CheckActiveAlerts reads each member name as a boolean device item, so the names carry
        /// the meaning and the numbers only set the read order.
        /// </summary>
        public enum ZVRActiveAlertList
        {
            A003_SensorFailure_Active = 3,
            A002_CPRAMFailure_Active = 2,
            A004_TempOutOfRange_Active = 4,
            A005_InputOverrange_Active = 5,
            A006_TransmitterNotCharacterized_Active = 6,
            A008_DensityOutOfRange_Active = 8,
            A009_TransmitterInitializing_Active = 9,
            A014_TransmitterError_Active = 14,
            A016_LineRTDTempOutOfRange_Active = 16,
            A017_MeterRTDTempOutOfRange_Active = 17,
            A018_TransmitterNVMFailure_Active = 18,
            A019_RAMFailure_Active = 19,
            A020_CalFactorUnentered_Active = 20,
            A021_SensrTypeIncorrect_Active = 21,
            A022_CoreEEPROMConfigCorrupt_Active = 22,
            A023_CoreEEPROMTotalsCorrupt_Active = 23,
            A024_CoreEEPROMProgramCorrupt_Active = 24,
            A025_CoreProtectedSectorFault_Active = 25,
            A026_Sensor_XmtrCommFailure_Active = 26,
            A028_CorePrcessWriteFailure_Active = 28,
            A030_Hardware_SoftwareIncompatible_Active = 30,
            A031_LowPower_Active = 31,
            A033_TubeNotFull_Active = 33,
        }

        /// <summary>
        /// Returns true whether or not a run was started; when the property grid widget is not
        /// found, nothing is changed and no worker is created.
        /// </summary>
        public override bool Execute()
        {
            IDeviceWidget currentWidget = null;
            // The zero-check controls live on this widget, so the run needs it before any status
            // or progress can be shown.
            currentWidget = this.Device.Context.GetWidget("ZeroCheckVerificationPropertyGridWidget");
            if (currentWidget != null)
            {
                DeviceDataConfiguration = currentWidget;
                // The progress bar control is cast to the concrete type, and the update on the
                // next line relies on that cast succeeding.
                progressBar = DeviceDataConfiguration.GetControl("ZeroCheckProgressBar");
                _ProLinkProgressBar = progressBar as ProLinkProgressBar;
                // Progress starts from 0 and the status item is set to true to mark a run in
                // progress; StopZeroCalibration and SetStatusControlState set it back to false.
                _ProLinkProgressBar.UpdateProgressBarValue(0);
                DeviceDataConfiguration.SetValue("ZeroCheckVerificationStatus", true);

                try
                {
                    // RunWorkerAsync is called before RunWorkerCompleted is subscribed. The
                    // completed handler is attached afterwards, but it still fires, because
                    // completion is raised through the synchronisation context later.
                    Worker = new BackgroundWorker { WorkerSupportsCancellation = true };
                    // Only DoWork is attached before the worker starts; nothing reports progress
                    // through the worker, because the loops update the bar control directly.
                    Worker.DoWork += _Worker_DoWork;
                    Worker.RunWorkerAsync();
                    Worker.RunWorkerCompleted += _Worker_RunWorkerCompleted;
                }
                catch (Exception ex)
                {
                    // A failure while setting up the worker is only logged, and Execute still
                    // returns true.
                    log.Error("Execute Exception occurred", ex);
                }
            }

            return true;
        }

        /// <summary>
        /// Unhooks DoWork, disposes the worker and clears the field so the next Execute builds a
        /// new one; the event arguments are not read, so cancellation and errors of the run are not
        /// examined here.
        /// </summary>
        private void _Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Worker != null)
            {
                Worker.DoWork -= _Worker_DoWork;
                Worker.Dispose();
                Worker = null;
            }
        }


        /// <summary>
        /// Runs on a worker thread, which is why every dialog below is marshalled to the UI
        /// dispatcher with Invoke, and Invoke blocks the worker until the dialog closes.
        /// </summary>
        private void _Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The stop flag is cleared before work starts, so a stop request left over from a
            // previous run does not cancel this one straight away.
            _DeviceWidget.Device.ZeroVerificationSettings.StopWorkerThread = false;

            //For Gen 5,( Mars-Ethernet, Pluto-EtherNet, Mars-Modbus/HART , Pluto-Modbus/HART)
            if (this.Device.IsGen5Device ||
                (this.Device.Identity.DeviceTypeCode == 75
                || this.Device.Identity.DeviceTypeCode == 76
                || this.Device.Identity.DeviceTypeCode == 79
                || this.Device.Identity.DeviceTypeCode == 82))
            {
                // Gen5 devices and the four listed type codes run the check in device firmware;
                // this path writes no test settings and so needs no restore.
                VerifyZeroAndCalibrateCheckOperationCheck(e);
            }
            else
            {
                // Older transmitters are checked for active alerts before anything is written, so
                // faults abort the check with the device settings still untouched. Simulation
                // skips this check.
                if (CheckActiveAlerts() && !Device.IsFeatureEnabled("IsSimulation"))
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        ProlinkMessageBox.Show(string.Format(this._DeviceWidget.ResourceProvider.GetString("ZeroFaultActive"), new object[] { }), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                                                           MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }));
                    // Returning here skips the sampling path entirely, so no settings were written
                    // and nothing needs restoring.
                    return;
                }

                // All other devices take the host-computed sampling path, which changes device
                // settings and restores them before it ends.
                ZeroVerificationWithNoiseCheckOperation(e);
            }
        }

        /// <summary>
        /// Returns true as soon as one alert item reads true and false when none does; a read that
        /// throws is not caught here and reaches the caller.
        /// </summary>
        public bool CheckActiveAlerts()
        {
            bool DeviceStatus = false;
            // Alert names are read by the enum member names, so each member name must match a
            // device item name. Scanning stops at the first active alert.
            string[] ActiveAlerts = Enum.GetNames(typeof(ZVRActiveAlertList));
            // Enum.GetNames returns names sorted by value, so the reads run from A002 upward, not
            // in declaration order.
            foreach (string activeAlert in ActiveAlerts)
            {
                DeviceStatus = Device.ReadValue<bool>(activeAlert);
                if (DeviceStatus == true)
                    break;
            }
            return DeviceStatus;
        }

        /// <summary>
        /// Host-computed check: reads the as-found settings, writes test settings, lets the meter
        /// settle, reads the stored zero, samples mass flow until the uncertainty is small enough,
        /// judges the mean against a band, offers a re-zero, builds the report and restores the
        /// originals. Every early exit calls BacktoAsFoundState once settings were written, and
        /// most also call StopZeroCalibration to reset the widget.
        /// </summary>
        public void ZeroVerificationWithNoiseCheckOperation(DoWorkEventArgs e)
        {
            // This local collection shadows the RestoreCollection field. RestoreParams assigns the
            // field itself, and BacktoAsFoundState reads only the field.
            ItemValueCollection RestoreCollection = new ItemValueCollection();
            // Reused for two reads: first the as-found settings, then the zero offset and its
            // deviation.
            ItemCollection ParameterCollection = new ItemCollection();
            ItemValueResultCollection ParamResultCollection = null;
            ItemResultCollection writeResultCollection = null;
            DiagnosticInfoCollection pdiCollection = null;
            UInt16 UpdateRate = 0;
            UInt16 DSP_Mode = 0;
            string softwareSecurityProtectionMsg = string.Empty;
            string SensorModel = string.Empty;
            // Replaced below by the tighter of the table value and zs_Spec before sampling starts.
            float maxAcceptableStDev = 0.006f;
            // zs_Spec is the default limit of 0.006; the sampling sums and results start at 0 and
            // keep their raw internal units until the report step scales them.
            float zs_Spec = 0.006f, As_Found_Zero = 0, As_Left_Zero = 0, As_Left_Stdev = 0,
                 transducer_Velocity = 0, stdeviationOfMass = 0, uncertainity = 0, x_Bar = 0, delta_T = 0, x_sum = 0, xx_sum = 0, zs_New = 0,
                 oldAs_Left_Zero = 0, oldAs_Found_Zero = 0;
            // Need2Zero records a failed verification and CalibrateZero a successful re-zero;
            // SetStatusControlState chooses the final status from the pair.
            bool Need2Zero = false, CalibrateZero = false;
            int samples = 0;
            UInt16 flowDirection = 0;
            UInt16 massFlowUnitCode = 0;
            bool SensorDirection = false;
            // Counting starts at 1, so when the loop breaks, counter equals the number of
            // iterations run so far.
            int counter = 1;
            // At least this many iterations must pass before an acceptable uncertainty can end
            // sampling.
            int minSamples = 500;
            // Total progress range; the settle phase takes part of it and the sampling phase
            // shares out the rest.
            int progressCount = 100;
            float usl = 0, lsl = 0;
            // Percent reached by the settle phase, used as the base that sampling progress is
            // added to.
            int progress = 0;
            int progressInc = 0;
            logger.Info("    Zero Verification with Noise Check Operation Starts   ");
            // The progress status control is set first and the main status control second, so
            // _StatusControl ends up pointing at the main one.
            _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckProgressBarStatus") as IProLinkStatusControl;
            _StatusControl.SetStatus("ZeroCheckProgress");
            _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckStatus") as IProLinkStatusControl;
            _StatusControl.SetStatus(Device.IsFeatureEnabled("Is8XX") ? "ZeroCheckInfoProgressState" : "ZeroCheckProgressState");
            // Disables the widget controls and the view-report button for the length of the run.
            DeviceDataConfiguration.PublishState("DisableState");
            DeviceDataConfiguration.PublishState("DisableViewReportState");
            logger.Info("Step 1: Record meter response time parameters (this is the as-found state)");
            // The update rate is read only outside the listed type codes; those same codes read
            // SensorDirection below instead of FlowDirectionCode.
            if (Device.Identity.DeviceTypeCode != 70 && Device.Identity.DeviceTypeCode != 72 && Device.Identity.DeviceTypeCode != 73
                 && Device.Identity.DeviceTypeCode != 71 && Device.Identity.DeviceTypeCode != 74 && Device.Identity.DeviceTypeCode != 76
                 && Device.Identity.DeviceTypeCode != 78 && Device.Identity.DeviceTypeCode != 75)  //Not required for IST I And M sensors
                ParameterCollection.Add(new Item("DSPBasicCalcUpdateRate"));
            // DSP mode is not read for type code 40, and RestoreParams likewise leaves DSP mode
            // alone for that code.
            if (Device.Identity.DeviceTypeCode != 40)  // 40- Cori
                ParameterCollection.Add(new Item("DSPMode"));
            ParameterCollection.Add(new Item("FlowRateInternalDamping"));
            ParameterCollection.Add(new Item("MassFlowCutoffForDigitalOutputs"));
            ParameterCollection.Add(new Item("SensorType_Str16"));
            ParameterCollection.Add(new Item("FlowCalFactor_Str10"));
            ParameterCollection.Add(new Item("StdOrSpclMassFlowRateUnitCode"));
            // The code set here matches the one excluded from the update-rate read, so each device
            // reads exactly one of SensorDirection or FlowDirectionCode.
            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73
                     || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 74 || Device.Identity.DeviceTypeCode == 78
                     || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 75)//All IST I and M sensors
                ParameterCollection.Add(new Item("SensorDirection"));
            else
                ParameterCollection.Add(new Item("FlowDirectionCode"));

            // The first Read captures the as-found settings. Each value is taken only if present
            // in the result, and any value that is missing keeps its default of 0 or empty.
            StCode = Device.Read(new OperationContext(), ParameterCollection, out ParamResultCollection, out pdiCollection);
            // Nothing has been written yet, so a null result only resets the widget and no restore
            // is needed.
            if (ParamResultCollection == null)
            {
                logger.Error("Calibtration Operation::Report parameters collection is null");
                StopZeroCalibration();
                return;
            }
            if (ParamResultCollection.Contains("DSPBasicCalcUpdateRate"))
                UpdateRate = Convert.ToUInt16(ParamResultCollection["DSPBasicCalcUpdateRate"].Value);
            if (ParamResultCollection.Contains("DSPMode"))
                DSP_Mode = Convert.ToUInt16(ParamResultCollection["DSPMode"].Value);
            if (ParamResultCollection.Contains("FlowRateInternalDamping"))
                Single.TryParse(ParamResultCollection["FlowRateInternalDamping"].Value.ToString(), out FlowRateDamping);
            if (ParamResultCollection.Contains("MassFlowCutoffForDigitalOutputs"))
                Single.TryParse(ParamResultCollection["MassFlowCutoffForDigitalOutputs"].Value.ToString(), out massFlowCutOff);
            if (ParamResultCollection.Contains("SensorType_Str16"))
                SensorModel = (Convert.ToString(ParamResultCollection["SensorType_Str16"].Value)).TrimEnd();
            if (ParamResultCollection.Contains("FlowCalFactor_Str10"))
                Str_FlowCalFactor = Convert.ToString(ParamResultCollection["FlowCalFactor_Str10"].Value);
            if (ParamResultCollection.Contains("StdOrSpclMassFlowRateUnitCode"))
                massFlowUnitCode = Convert.ToUInt16(ParamResultCollection["StdOrSpclMassFlowRateUnitCode"].Value);
            if (ParamResultCollection.Contains("FlowDirectionCode"))
                flowDirection = Convert.ToUInt16(ParamResultCollection["FlowDirectionCode"].Value);
            if (ParamResultCollection.Contains("SensorDirection"))
                SensorDirection = Convert.ToBoolean(ParamResultCollection["SensorDirection"].Value);

            // The as-found values are also copied into the shared ZeroCheck settings, so they are
            // kept outside this operation.
            DSP_BasicCalupdateRate = UpdateRate;
            ProLinkSettings.ZeroCheck.DSPBasicCalcUpdateRate = UpdateRate;
            ProLinkSettings.ZeroCheck.DSPMode = DSP_Mode;
            ProLinkSettings.ZeroCheck.FlowRateInternalDamping = FlowRateDamping;
            ProLinkSettings.ZeroCheck.MassFlowCutoffForDigitalOutputs = massFlowCutOff;
            ProLinkSettings.ZeroCheck.FlowDirectionCode = flowDirection;
            ProLinkSettings.ZeroCheck.FlowCalFactor_Str10 = Str_FlowCalFactor;

            logger.Info("Step 2: Set Meter response time parameters for zero verification");
            // RestoreParams returns only the items that differ from the test values. It fills
            // RestoreCollection with the originals and sets IsRestore, so the order here matters
            // before any BacktoAsFoundState call.
            RestoreCollection = RestoreParams(flowDirection, Str_FlowCalFactor, UpdateRate, DSP_Mode, FlowRateDamping, massFlowCutOff, SensorDirection);
            // When every setting already equals its test value, nothing is written and the settle
            // wait is skipped, so progress stays 0 and sampling gets the full 100 range.
            if (RestoreCollection.Count > 0)
            {
                // All test values go to the device in one Write; the originals stay in the
                // RestoreCollection field for the restore calls below.
                StCode = this.Device.Write(new OperationContext(), RestoreCollection, out writeResultCollection, out pdiCollection);
                if (!StatusCode.IsGood(StCode))
                {
                    logger.Error("Unable to write meter response parameters to xmtr");
                    // The custody-transfer switch is read only on the device types accepted by
                    // CheckApplicability. The value 7070 selects the software-security text. A
                    // general write-protection message, when present, replaces it.
                    if (CheckApplicability(this.Device.Identity.DeviceTypeCode))
                    {
                        ushort SoftwareWriteProtect = this.Device.ReadValue<ushort>("CustodyTransferSecuritySwitch");
                        softwareSecurityProtectionMsg = SoftwareWriteProtect != 7070 ? string.Empty : this._DeviceWidget.ResourceProvider.GetString("SoftwareSecurityEnabledMessage");
                    }
                    if (Device.WriteProtectionErrorMessage.IsWriteProtectionEnabled)
                        softwareSecurityProtectionMsg = this._DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage());

                    // The rejection message holds the protection text, if any, and the current
                    // time.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        ProlinkMessageBox.Show(this.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + softwareSecurityProtectionMsg +
                        "\n" + DateTime.Now.ToString() + "\n" + string.Empty, string.Empty,
                                                                       MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }));

                    // Part of the writes may have succeeded, so the as-found values are written
                    // back even on failure.
                    BacktoAsFoundState(writeResultCollection, pdiCollection);
                    StopZeroCalibration();
                    // With write protection on and no earlier completed run, the view-report
                    // button is disabled again after StopZeroCalibration.
                    if (Device.WriteProtectionErrorMessage.IsWriteProtectionEnabled)
                    {
                        if (Device.ZeroVerificationSettings.ZVRLastRunTime == default(DateTime))
                            DeviceDataConfiguration.PublishState("DisableViewReportState");
                    }
                    return;
                }
                logger.Info("Writing meter response time parameters for zero verification is completed successfully!!!");
                //provision for simulation pass/fail scenario
                if (Device.IsFeatureEnabled("IsSimulation"))
                {
                    // In simulation the progress bar is just animated, reaching 100 in steps of 5
                    // over about 10 seconds.
                    for (int i = 0; i <= 100; i += 5)
                    {
                        // In simulation the bar is animated here and the settle loop below only
                        // polls communication, so progress stays 0 afterwards.
                        _ProLinkProgressBar.UpdateProgressBarValue(i);
                        Thread.Sleep(500);
                    }
                }
                // After the new settings are written, the code waits about 15 seconds, with the
                // progress rising by 2 each second up to 30, so the meter can settle before
                // sampling. Communication is polled every second, and status 1 aborts the run.
                for (int i = 0; i < 15; i++)
                {
                    if (!Device.IsFeatureEnabled("IsSimulation"))
                    {
                        // Each second adds 2 to progress outside simulation, so after 15 seconds
                        // progress is 30.
                        _ProLinkProgressBar.UpdateProgressBarValue((progress = progress + 2));
                        Thread.Sleep(1000);
                    }
                    if (Device != null && Device.DataSource != null)
                    {
                        if (Device.DataSource.GetCommunicationStatus() == 1)
                        {
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                            {
                                ProlinkMessageBox.Show(this.ResourceProvider.GetString("ZeroVerificationStoppedCommunicationLoss"), this.ResourceProvider.GetString("ProLinkIII"),
                           MessageBoxButtons.Ok, MessageBoxImage.Information);
                            }));
                            BacktoAsFoundState(writeResultCollection, pdiCollection);
                            StopZeroCalibration();
                            // The last run time is cleared so the view-report button stays
                            // disabled after a communication loss.
                            Device.ZeroVerificationSettings.ZVRLastRunTime = default(DateTime);
                            DeviceDataConfiguration.PublishState("DisableViewReportState");
                            return;
                        }
                    }
                }
            }
            // Clear is called on the results of the first Read. When that Read returned no
            // diagnostics, pdiCollection may be null here.
            ParameterCollection.Clear();
            ParamResultCollection.Clear();
            pdiCollection.Clear();

            // The second read fetches only the stored zero offset and the deviation the device
            // reports for its auto-zero.
            ParameterCollection.Add(new Item("FlowSignalOffsetAtZeroFlow"));
            ParameterCollection.Add(new Item("StdDevOfAutoZero"));

            StCode = Device.Read(new OperationContext(), ParameterCollection, out ParamResultCollection, out pdiCollection);
            // From here on settings may have been written, so every failure restores them before
            // resetting the widget.
            if (!StatusCode.IsGood(StCode))
            {
                logger.Error("CalibrationOperations :: Unable to read R231 or R233 from xmtr");
                BacktoAsFoundState(writeResultCollection, pdiCollection);
                StopZeroCalibration();
                return;
            }
            if (ParamResultCollection.Contains("FlowSignalOffsetAtZeroFlow"))
                Single.TryParse(ParamResultCollection["FlowSignalOffsetAtZeroFlow"].Value.ToString(), out As_Found_Zero);
            if (ParamResultCollection.Contains("StdDevOfAutoZero"))
                Single.TryParse(ParamResultCollection["StdDevOfAutoZero"].Value.ToString(), out stdeviationOfMass);
            logger.Info("As_Found_Zero = {0}", As_Found_Zero);
            logger.Info("As_Found_Stdev = {0}", stdeviationOfMass);
            // The as-left values start as the as-found values, so they are already right for the
            // report when no re-zero takes place.
            As_Left_Zero = As_Found_Zero;
            As_Left_Stdev = stdeviationOfMass;
            // The remaining progress range is what is left after the settle phase. Worked example:
            // 100 − 30 = 70.
            progressCount = progressCount - progress;
            logger.Info("as_Left_Zero = {0}", As_Left_Zero);
            logger.Info("as_Left_Stdev = {0}", As_Left_Stdev);
            // Only the first 6 characters of the cal factor string are parsed, after the decimal
            // point is adapted to the culture. A string shorter than 6 characters throws.
            if (!string.IsNullOrEmpty(Str_FlowCalFactor))
                Single.TryParse(RegionSettings(Str_FlowCalFactor).Substring(0, 6), out FlowCalFactor);
            logger.Info("FlowCalFactor = {0}", FlowCalFactor);

            // Looks up the noise limit for the sensor model in a fixed table.
            zs_New = GetZS_Values(SensorModel);
            // A sensor model not found in the table yields 0, and 0.006 is used in that case.
            if (zs_New == 0)
                zs_New = 0.006f;
            logger.Info("zs_New = {0}", zs_New);
            // The acceptance limit is the tighter of the sensor-model table value and the default
            // 0.006.
            maxAcceptableStDev = zs_New < zs_Spec ? zs_New : zs_Spec;
            // Worked example: a table value of 0.0015 becomes the limit, while an unmatched model
            // gives 0.006 from both sides.
            logger.Info("zs_Spec = {0}", maxAcceptableStDev);
            // Gives 0 for any unit code the table does not list.
            UnitConversiontoGramsperSec = GetUnitConversiontoGramsperSec(massFlowUnitCode);
            logger.Info("Unit Conversion to Grams per Sec = {0}", UnitConversiontoGramsperSec);
            // Only the special unit code is stopped when no factor is available; an unlisted
            // standard code carries on with a factor of 0.
            if (massFlowUnitCode == 253 && UnitConversiontoGramsperSec == 0)
            {
                logger.Error("Calibtration Operation::Special unit conversion is not available");
                BacktoAsFoundState(writeResultCollection, pdiCollection);
                StopZeroCalibration();
                return;
            }
            // The sampling loop runs only when the widget holds the status item.
            DataItem status = DeviceDataConfiguration.GetItem("ZeroCheckVerificationStatus");
            if (status != null)
            {
                logger.Info("Iteration Starts....");
                // The loop ends either by a break once the result is accepted or by a return on
                // cancel, too much noise or a communication loss.
                while (true)
                {
                    // When the user closes the widget or cancels, the settings are restored.
                    // StopZeroCalibration is not called on this path.
                    if (Worker.CancellationPending || this._DeviceWidget.Device.ZeroVerificationSettings.StopWorkerThread)
                    {
                        e.Cancel = true;
                        logger.Info("Stopping the zero verification, since user has interuppted zero verification by closing widget!!!");
                        BacktoAsFoundState(writeResultCollection, pdiCollection);
                        // The stop flag is cleared so that the next run is not cancelled at once.
                        this._DeviceWidget.Device.ZeroVerificationSettings.StopWorkerThread = false;
                        return;
                    }

                    try
                    {
                        // 1500 samples is the hard limit. Beyond that the zero is called too noisy
                        // and the settings are restored.
                        if (counter > 1500)
                        {
                            logger.Info("Calibration Operation:: Error, zero too noisy. Exiting zero verification!!!");
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                                {
                                    ProlinkMessageBox.Show(this.ResourceProvider.GetString("ZeroTooNoisy"), this.ResourceProvider.GetString("ProLinkIII"),
                               MessageBoxButtons.Ok, MessageBoxImage.Information);
                                }));
                            BacktoAsFoundState(writeResultCollection, pdiCollection);
                            StopZeroCalibration();
                            DeviceDataConfiguration.PublishState("DisableViewReportState");
                            return;
                        }
                        // Each iteration reads one live mass flow rate; an exception here skips
                        // the sums but still increments counter below.
                        transducer_Velocity = Device.ReadValue<Single>("MassFlowRate");
                        // Each sample is scaled into grams per second and divided by the flow
                        // calibration factor, which puts it in the same units as the stored zero
                        // offset. A zero factor gives infinity or NaN with no exception raised. A
                        // zero unit conversion, from an unmapped unit code, gives a zero sample
                        // every time.
                        delta_T = ((float)transducer_Velocity * UnitConversiontoGramsperSec / this.FlowCalFactor);
                        // Running sums of the samples and of their squares, so the variance needs
                        // no stored sample list.
                        x_sum = x_sum + delta_T;
                        xx_sum = xx_sum + (float)Math.Pow(delta_T, 2.0);
                        logger.Info("Mass Flow Rate = {0}", (float)transducer_Velocity);
                        logger.Info("Iteration = {0}, delta_T = {1}, x_sum = {2},xx_sum = {3}", counter, delta_T, x_sum, xx_sum);
                        // No deviation is computed below 51 samples.
                        if (counter > 50)//Standard deviation takes at least 50 samples
                        {
                            // This is the single-pass sample variance, (Σx² − (Σx)²/n)/(n−1). The
                            // sums are floats, so precision drops as counter grows. A slightly
                            // negative result makes the square root NaN, which the next line turns
                            // into 0. Worked example: with n=3 and samples 1, 2, 3, Σx=6 and
                            // Σx²=14, so (14−12)/2 = 1 and the deviation is 1.
                            stdeviationOfMass = (float)Math.Sqrt((xx_sum - (float)Math.Pow(x_sum, 2.0) / counter) / (counter - 1));
                            stdeviationOfMass = (float.IsNaN(stdeviationOfMass)) ? 0.0f : stdeviationOfMass;
                            // The uncertainty is about two standard errors of the mean. Worked
                            // example: with a stdev of 0.01 at counter 2500 it would be 0.0004,
                            // but in practice it only falls as counter rises toward 1500.
                            uncertainity = 2 * stdeviationOfMass / (float)Math.Sqrt(counter);
                            logger.Info("stdDeviationOfMass = {0}, uncertainity = {1}", stdeviationOfMass, uncertainity);
                            // The run stops early only when more than minSamples (500) readings
                            // are taken and the uncertainty is within the limit. Otherwise the
                            // loop keeps sampling until counter passes 1500 and reports a
                            // too-noisy zero.
                            if ((uncertainity <= maxAcceptableStDev) && (counter > minSamples))
                            {
                                // The mean offset in internal units, used against the band here
                                // and added to the found zero if the user re-zeros.
                                x_Bar = x_sum / counter;
                                // The acceptance band is symmetric about zero at plus or minus the
                                // limit.
                                usl = maxAcceptableStDev;
                                lsl = -1 * (maxAcceptableStDev);

                                Need2Zero = false;
                                logger.Info("x_Bar = {0}, usl = {1}, lsl = {2}", x_Bar, usl, lsl);

                                //OnCondition 1
                                if ((x_Bar - uncertainity) > usl)
                                {
                                    Need2Zero = true;
                                }
                                //OnCondition 2
                                if ((x_Bar + uncertainity) < lsl)
                                {
                                    Need2Zero = true;
                                }
                                logger.Info("Need to zero = {0}", Need2Zero);
                                logger.Info("CalibrationOperation :: Zero verification returns");
                                // Breaking here skips the increment at the end of the loop, so
                                // counter still equals the number of iterations run.
                                break;
                            }
                        }
                        if (!Device.IsFeatureEnabled("IsSimulation"))
                        {
                            // Progress scales the sample count against the 1500 maximum over the
                            // remaining range. Worked example: counter 750 with a range of 70
                            // gives 35.
                            progressInc = Convert.ToInt32((counter / 1500f) * progressCount);
                            _ProLinkProgressBar.UpdateProgressBarValue(progressInc + progress);
                        }
	                    // Communication is checked after every sample, and a loss restores the
	                    // settings and clears the last run time.
	                    if (Device != null && Device.DataSource != null)
	                    {
	                        if (Device.DataSource.GetCommunicationStatus() == 1)
	                        {
	                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
	                            {
	                                ProlinkMessageBox.Show(ResourceProvider.GetString("ZeroVerificationStoppedCommunicationLoss"), ResourceProvider.GetString("ProLinkIII"),
	                           MessageBoxButtons.Ok, MessageBoxImage.Information);
	                            }));
	                            BacktoAsFoundState(writeResultCollection, pdiCollection);
	                            StopZeroCalibration();
	                            Device.ZeroVerificationSettings.ZVRLastRunTime = default(DateTime);
	                            DeviceDataConfiguration.PublishState("DisableViewReportState");
	                            return;
	                        }
	                    }
                    }
                    catch (Exception commError)
                    {
                        // A failed read is only logged and the loop goes on, so repeated failures
                        // count toward the 1500 limit.
                        logger.Error("Exception occured while reading Mass Flow Rate from device" + commError.Message);
                    }
                    // Runs after every iteration that does not break or return, including those
                    // whose read failed.
                    counter++;
                }
            }
            samples = counter;
            logger.Info("Iteration ends...");
            logger.Info("Number of samples = {0}", samples);

            // The bar is set to 100 once sampling ends, whatever the outcome.
            _ProLinkProgressBar.UpdateProgressBarValue(100);
            // Holds the answer of the last dialog shown; ResultCheck below depends on which dialog
            // that was.
            MessageBoxResults zeroResult = 0;

            bool tempZeroResult = false;
            // Alerts are checked again after sampling. An active fault blocks the pass/fail
            // result, and tempZeroResult suppresses the report.
            if (CheckActiveAlerts() && !Device.IsFeatureEnabled("IsSimulation"))
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    zeroResult = ProlinkMessageBox.Show(string.Format(this._DeviceWidget.ResourceProvider.GetString("ZeroFaultActive"), new object[] { }), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                                   MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    BacktoAsFoundState(writeResultCollection, pdiCollection);
                    DeviceDataConfiguration.PublishState("DisableViewReportState");
                    StopZeroCalibration();
                }));
                // The short pause lets the UI restore step started above settle.
                Thread.Sleep(500);
                tempZeroResult = true;
            }
            else if (Need2Zero && !Device.IsFeatureEnabled("IsSimulation"))
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    zeroResult = ProlinkMessageBox.Show(string.Format(this._DeviceWidget.ResourceProvider.GetString("ZeroVerifyFail"), new object[] { }), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                                   MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
                }));
                // Answering No leaves Need2Zero set and zeroResult at No, so the report below
                // still records the failure.
                if (zeroResult == MessageBoxResults.Yes)
                {
                    // The measured mean offset is added to the existing zero to give the new
                    // offset. Worked example: a found zero of 0.10 and a mean of 0.02 give 0.12.
                    // The result is written only when its magnitude is 0.5 or less.
                    As_Left_Zero = As_Found_Zero + x_Bar;
                    As_Left_Stdev = stdeviationOfMass;
                    logger.Info("as_Left_Zero = {0}", As_Left_Zero);
                    logger.Info("as_Left_Stdev = {0}", As_Left_Stdev);
                    // An adjusted zero whose magnitude is over 0.5 is rejected and the as-found
                    // value is kept.
                    if (Math.Abs(As_Left_Zero) > 0.5)
                    {
                        // The as-found zero is kept as the as-left value, and the OK dialog that
                        // follows replaces the Yes answer.
                        As_Left_Zero = As_Found_Zero;
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                     {
                         zeroResult = ProlinkMessageBox.Show(string.Format(this._DeviceWidget.ResourceProvider.GetString("ZeroVerifyZeroHigh"), new object[] { }), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                                        MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                     }));
                    }
                    else
                    {
                        // Only the new offset is written, as one item, in the same internal units
                        // it was read in.
                        StCode = Device.Write("FlowSignalOffsetAtZeroFlow", As_Left_Zero);
                        if (!StatusCode.IsGood(StCode))
                        {
                            logger.Info("CalibrationOperation :: Unable to write As_left_zero to register 233");
                            // A rejected offset restores the test settings and returns without a
                            // report or a last run time.
                            BacktoAsFoundState(writeResultCollection, pdiCollection);
                            StopZeroCalibration();
                            return;
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                           {
                               zeroResult = ProlinkMessageBox.Show(string.Format(this._DeviceWidget.ResourceProvider.GetString("ZeroCalComplete"), new object[] { }), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                                              MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                           }));
                            // The pair CalibrateZero true and Need2Zero false selects the
                            // calibrated status in SetStatusControlState.
                            Need2Zero = false;
                            CalibrateZero = true;
                        }
                    }
                }
            }
            else
            {
                // The pass message shows when no re-zero was needed, or in simulation whatever the
                // sampling found.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    zeroResult = ProlinkMessageBox.Show(string.Format(this._DeviceWidget.ResourceProvider.GetString("ZeroVerifyPass"), new object[] { }), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                                   MessageBoxButtons.OK, MessageBoxImage.Asterisk);

                }));
            }

            // The last run time is set on every path that reaches this point, including the fault
            // branch that writes no report.
            Device.ZeroVerificationSettings.ZVRLastRunTime = DateTime.Now;
            // When the user accepted the re-zero, zeroResult is overwritten by the later OK box,
            // which does not return Yes. So a report is still written after a successful
            // calibration. It is skipped only if the dialog result stays Yes.
            bool ResultCheck = zeroResult != MessageBoxResults.Yes;

            // The report is built only when no fault was active after sampling and the last dialog
            // answer is not Yes.
            if (!tempZeroResult && ResultCheck)
            {
                // Simulation always reports a pass.
                if (Device.IsFeatureEnabled("IsSimulation"))
                    Need2Zero = false;

                // ZV_Status carries Need2Zero, so true in the report means the zero still needs
                // work.
                ZeroVerifcationResults.ZV_Status = Need2Zero;
                ZeroVerifcationResults.No_Of_Samples = samples.ToString();
                oldAs_Found_Zero = As_Found_Zero;
                oldAs_Left_Zero = As_Left_Zero;
                // These lines convert offsets back from the internal units to the device mass-flow
                // unit, the reverse of the per-sample scaling. Worked example: a factor of 2 and
                // conversion 1000 (kg/s) turn 0.5 into 0.001. The raw values were saved first for
                // the parenthesised internal-unit figures in the report.
                As_Found_Zero = (As_Found_Zero * FlowCalFactor / UnitConversiontoGramsperSec);
                As_Left_Zero = (As_Left_Zero * FlowCalFactor / UnitConversiontoGramsperSec);
                As_Left_Stdev = (stdeviationOfMass * FlowCalFactor) / UnitConversiontoGramsperSec;
                x_Bar = (x_Bar * FlowCalFactor) / UnitConversiontoGramsperSec;
                uncertainity = (uncertainity * FlowCalFactor) / UnitConversiontoGramsperSec;
                logger.Info("as_Found_Zero = {0}", As_Found_Zero);
                logger.Info("as_Left_Zero = {0}", As_Left_Zero);
                logger.Info("as_Left_Stdev = {0}", As_Left_Stdev);
                logger.Info("Average = {0}", x_Bar);
                // The unit label comes from the device configuration for the mass flow unit code.
                AsFoundMassFlowUnit = Device.ResourceProvider.GetString(this.Device.NDDADeviceConfiguration.GetUnitText("MassFlowRate", massFlowUnitCode));
                // Reads the report items and fills most report fields; it also sets
                // SpecialUnitValue, which the next line needs.
                ItemsforReport(massFlowUnitCode);
                // For unit code 253 (special), the label comes from ItemsforReport, which must run
                // first so that SpecialUnitValue is set.
                AsFoundMassFlowUnit = massFlowUnitCode == 253 ? SpecialUnitValue : AsFoundMassFlowUnit;

                // Each value shows five decimals with the mass flow unit, then the raw internal
                // value in parentheses with the offset unit.
                ZeroVerifcationResults.As_Found_Zero = string.Format("{0:0.00000}", As_Found_Zero) + " " + AsFoundMassFlowUnit +
                     " (" + string.Format("{0:0.00000}", oldAs_Found_Zero) + " " + ResourceProvider.GetString("FlowSignalOffsetAtZeroFlowUnit") + ")";
                ZeroVerifcationResults.As_Left_Zero = string.Format("{0:0.00000}", As_Left_Zero).ToString() + " " + AsFoundMassFlowUnit +
                     " (" + string.Format("{0:0.00000}", oldAs_Left_Zero).ToString() + " " + ResourceProvider.GetString("FlowSignalOffsetAtZeroFlowUnit") + ")";
                ZeroVerifcationResults.StDeviation = string.Format("{0:0.00000}", As_Left_Stdev).ToString() + " " + AsFoundMassFlowUnit;
                ZeroVerifcationResults.Average = string.Format("{0:0.00000}", x_Bar).ToString() + " " + AsFoundMassFlowUnit;
                ZeroVerifcationResults.Uncertainity = string.Format("{0:0.00000}", uncertainity).ToString() + " " + AsFoundMassFlowUnit;

                // ContextIdle priority lets pending UI work run before the report is saved, and
                // Invoke waits for the save to finish.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.ContextIdle, new System.Action(() =>
                    {
                        ZeroVerificationReportViewer zeroVerificationReportViewer
                                = new ZeroVerificationReportViewer(this.Device);
                        zeroVerificationReportViewer.SaveReport();
                    }));

                // Sets the final status keys and re-enables the widget controls.
                if (_StatusControl != null)
                    SetStatusControlState(CalibrateZero, Need2Zero);
                // The view-report button is enabled because a report was just saved.
                DeviceDataConfiguration.PublishState("EnableViewReportState");
            }

            logger.Info("Set response time parameters back to the as-found state");
            // The as-found settings are restored on every path that reaches the end, including
            // after a report.
            BacktoAsFoundState(writeResultCollection, pdiCollection);
        }
        #region New ZeroVerificationCondition

        /// <summary>
        /// This method is used to start the verify zero for gen5 devices/EtherNet-Mars,Pluto
        /// gets the device response with the help of data set index and calculate the variables for the zero verification
        /// </summary>
        /// <param name="e"></param>
        public void VerifyZeroAndCalibrateCheckOperationCheck(DoWorkEventArgs e)
        {
            // Firmware-driven check: the device runs the test and reports progress and a result
            // code, so this path only starts it, polls it, offers an auto-zero and builds the
            // report from values read afterwards. No test settings are written, so nothing is
            // restored on any exit.
            ItemCollection ParameterCollection = new ItemCollection();
            ItemValueResultCollection ParamResultCollection = new ItemValueResultCollection();
            DiagnosticInfoCollection pdiCollection = new DiagnosticInfoCollection();
            double progressValue = 0;
            bool Need2Zero = false, CalibrateZero = false, stopReadingLoop = false;
            UInt16 massFlowUnitCode = 0;
            // Fixed sample count used for the uncertainty and shown in the report; the firmware
            // test is not sampled here.
            int samples = 400;
            float As_Found_Zero = 0, factoryZero = 0, As_Left_Zero = 0, As_Left_Stdev = 0,
                  uncertainity = 0, transducer_Velocity = 0, temp_temp = 0;
            // Starts at None so that, when no dialog is shown, ResultCheck below is true.
            MessageBoxResults zeroResult = MessageBoxResults.None;

            try
            {
                logger.Info("---------------------------------------------------------------------");
                logger.Info("    Zero Verification with Noise Check Operation Starts from device firmware.  ");
                logger.Info("---------------------------------------------------------------------");
                // The as-found zero is read before the device starts its own check, because the
                // check and any auto-zero can change it. The raw value is kept in temp_temp for
                // the report.
                As_Found_Zero = Device.ReadValue<float>("FlowSignalOffsetAtZeroFlow");
                temp_temp = As_Found_Zero;
                logger.Info("Zero Value before starting Zero Verification.");
                logger.Info("as_Found_Zero = {0}", As_Found_Zero);
                logger.Info("Start Zero Veriifcation.");
                // Writing 1 starts the firmware check. If the write is refused, only the status
                // flag is cleared.
                StatusCode writeResult = Device.Write("StartZeroVerification", 1);
                // A short pause after the start command before the UI is switched to the running
                // state.
                Thread.Sleep(100);
                if (StatusCode.IsGood(writeResult))
                {
                    // Same status setup as the sampling path; the main status control is assigned
                    // last.
                    _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckProgressBarStatus") as IProLinkStatusControl;
                    _StatusControl.SetStatus("ZeroCheckProgress");
                    _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckStatus") as IProLinkStatusControl;
                    _StatusControl.SetStatus(Device.IsFeatureEnabled("Is8XX") ? "ZeroCheckInfoProgressState" : "ZeroCheckProgressState");
                    DeviceDataConfiguration.PublishState("DisableState");
                    DeviceDataConfiguration.PublishState("DisableViewReportState");
                    // The progress bar is fetched again here because Execute may have cast it from
                    // a different control instance.
                    progressBar = DeviceDataConfiguration.GetControl("ZeroCheckProgressBar");
                    _ProLinkProgressBar = progressBar as ProLinkProgressBar;
                    DataItem status = DeviceDataConfiguration.GetItem("ZeroCheckVerificationStatus");
                    progressValue = 0;
                    // The loop polls the progress reported by the device until it equals exactly
                    // 100. A device that stops short of 100 keeps this loop running until cancel
                    // or loss of communication.
                    while (true)
                    {
                        // The helper resets the widget before returning true, so this path only
                        // needs to return.
                        if (IsDeviceCommunicationLost())
                        {
                            return;
                        }
                        // A cancel leaves the firmware check running; only the widget stop flag is
                        // cleared and StopZeroCalibration is not called.
                        if (Worker.CancellationPending || this._DeviceWidget.Device.ZeroVerificationSettings.StopWorkerThread)
                        {
                            e.Cancel = true;
                            logger.Info("Stopping the zero verification, since user has interuppted zero verification by closing widget!!!");
                            this._DeviceWidget.Device.ZeroVerificationSettings.StopWorkerThread = false;
                            return;
                        }

                        // When the status item is null, nothing advances and only cancel or loss
                        // of communication ends the loop.
                        if (status != null)
                        {
                            //provision for simulation pass/fail scenario
                            if (Device.IsFeatureEnabled("IsSimulation"))
                            {
                                // In simulation progress rises by 5 every half second and reaches
                                // exactly 100 after 20 steps, about 10 seconds.
                                progressValue += 5;
                                System.Threading.Thread.Sleep(500);
                            }
                            else
                            {
                                // The device reports progress as a double and the loop ends only
                                // when it equals 100.
                                progressValue = Device.ReadValue<double>("SmartZeroProgress");
                            }
                            // Floor then convert, so a reading of 99.7 shows as 99 on the bar.
                            _ProLinkProgressBar.UpdateProgressBarValue(Convert.ToInt32(Math.Floor(progressValue)));
                            if (progressValue == 100)
                            {
                                break;
                            }
                        }
                    }

                    // The result codes are handled as 0 pass, 1 needs zero, 2 zero block
                    // ineffective, and 3 fault active. Codes 2 and 3 end without a report. Any
                    // other code falls through with no message shown.
                    ushort zeroVerificationResult = Device.ReadValue<ushort>("ZeroVerificationResult");
                    switch (zeroVerificationResult)
                    {
                        case 0:
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                            {
                                zeroResult = ProlinkMessageBox.Show(string.Format(this._DeviceWidget.ResourceProvider.GetString("ZeroVerifyPass"), new object[] { }), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                               MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                            }));
                            logger.Info("Zero Verification Completed. Existing Zero Ok.");
                            break;
                        case 1:
                            // Need2Zero is set before the dialog, so it stays true when the user
                            // declines or the auto-zero is rejected.
                            Need2Zero = true;
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                            {
                                zeroResult = ProlinkMessageBox.Show(string.Format(this._DeviceWidget.ResourceProvider.GetString("ZeroVerifyFail"), new object[] { }), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                               MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
                            }));
                            if (zeroResult == MessageBoxResults.Yes)
                            {
                                // Writing 1 starts the device auto-zero; the wait loop below runs
                                // only if this write is accepted.
                                StatusCode performAutoFlowZeroResult = this.Device.Write("PerformAutoFlowZero", 1);
                                if (!StatusCode.IsGood(performAutoFlowZeroResult))
                                {
                                    // The rejection dialog replaces the Yes answer, so a report is
                                    // still written with Need2Zero still set.
                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                                    {
                                        zeroResult = ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                                                                                       this._DeviceWidget.ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) +
                                                                                       "\n" + DateTime.Now.ToString() + "\n" + ResourceProvider.GetString("ZeroCalibrationContext"), ResourceProvider.GetString("ZeroCalibration"),
                                       MessageBoxButtons.Ok, MessageBoxImage.Hand);
                                    }));
                                    logger.Info("Unable to perform auto flow zero.");
                                }
                                else //wait for calibration to finish
                                {
                                    bool isCalibrationInProgress = false;
                                    // The loop polls with no delay until the calibration flag
                                    // clears, and it exits if communication drops.
                                    do
                                    {
                                        isCalibrationInProgress = Device.ReadValue<bool>("14_CalibrationInProgress");
                                        if (IsDeviceCommunicationLost())
                                        {
                                            return;
                                        }
                                    } while (isCalibrationInProgress);
                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                                       {
                                           zeroResult = ProlinkMessageBox.Show(string.Format(this._DeviceWidget.ResourceProvider.GetString("ZeroCalComplete"), new object[] { }), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                                                        MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                                       }));
                                    // A finished auto-zero turns the result into a calibrated one
                                    // for the status and the report.
                                    Need2Zero = false;
                                    CalibrateZero = true;
                                    logger.Info("Zero Calibration completed.");
                                }
                            }
                            break;
                        case 2:
                            //Zero Block not effective
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                            {
                                zeroResult = ProlinkMessageBox.Show(string.Format(this._DeviceWidget.ResourceProvider.GetString("ZeroBlockIneffective"), new object[] { }), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                               MessageBoxButtons.Ok, MessageBoxImage.Hand);
                            }));
                            // Codes 2 and 3 set this flag, which skips the report and resets the
                            // widget through StopZeroCalibration below.
                            stopReadingLoop = true;
                            break;
                        case 3:
                            //Fault Active
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                            {
                                zeroResult = ProlinkMessageBox.Show(string.Format(this._DeviceWidget.ResourceProvider.GetString("ZeroFaultActive"), new object[] { }), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                                               MessageBoxButtons.Ok, MessageBoxImage.Hand);
                            }));
                            logger.Info("Fault Active. Zero verification aborted.");
                            stopReadingLoop = true;
                            break;
                    }

                    bool ResultCheck = zeroResult != MessageBoxResults.Yes;
                    // After a successful auto-zero the OK box replaces Yes, so the report is still
                    // written. It is skipped only when the dialog result stays Yes.
                    if (!stopReadingLoop && ResultCheck)
                    {
                        //Write success results into ReportWriter
                        Device.ZeroVerificationSettings.ZVRLastRunTime = DateTime.Now;
                        UInt16 Dsp_mode = Device.ReadValue<UInt16>("DSPMode");
                        // The report items are read after the check and any auto-zero, so they
                        // show the as-left state.
                        ParameterCollection.Add(new Item("FlowRateInternalDamping"));
                        ParameterCollection.Add(new Item("MassFlowCutoffForDigitalOutputs"));
                        ParameterCollection.Add(new Item("SensorType_Str16"));
                        ParameterCollection.Add(new Item("FlowCalFactor_Str10"));
                        ParameterCollection.Add(new Item("StdOrSpclMassFlowRateUnitCode"));
                        ParameterCollection.Add(new Item("FlowSignalOffsetAtZeroFlow"));
                        ParameterCollection.Add(new Item("StdDevOfAutoZero"));
                        ParameterCollection.Add(new Item("SensorDirection"));
                        ParameterCollection.Add(new Item("SNS_Zero_DataSetIndex"));
                        ParameterCollection.Add(new Item("SNS_Zero_StdDev_DeltaT"));
                        UInt16 FlowDirection;

                        StCode = Device.Read(new OperationContext(), ParameterCollection, out ParamResultCollection, out pdiCollection);
                        // A null result resets the widget and returns without a report; the last
                        // run time is already set.
                        if (ParamResultCollection == null)
                        {
                            logger.Error("Calibtration Operation::Report parameters collection is null");
                            StopZeroCalibration();
                            return;
                        }

                        if (ParamResultCollection.Contains("FlowRateInternalDamping"))
                            Single.TryParse(ParamResultCollection["FlowRateInternalDamping"].Value.ToString(), out FlowRateDamping);
                        if (ParamResultCollection.Contains("MassFlowCutoffForDigitalOutputs"))
                            Single.TryParse(ParamResultCollection["MassFlowCutoffForDigitalOutputs"].Value.ToString(), out massFlowCutOff);
                        if (ParamResultCollection.Contains("SensorType_Str16"))
                            (Convert.ToString(ParamResultCollection["SensorType_Str16"].Value)).TrimEnd();
                        if (ParamResultCollection.Contains("FlowCalFactor_Str10"))
                            Str_FlowCalFactor = Convert.ToString(ParamResultCollection["FlowCalFactor_Str10"].Value);
                        if (ParamResultCollection.Contains("StdOrSpclMassFlowRateUnitCode"))
                            massFlowUnitCode = Convert.ToUInt16(ParamResultCollection["StdOrSpclMassFlowRateUnitCode"].Value);
                        if (ParamResultCollection.Contains("FlowDirectionCode"))
                            FlowDirection = Convert.ToUInt16(ParamResultCollection["FlowDirectionCode"].Value);
                        if (ParamResultCollection.Contains("SensorDirection"))
                            Convert.ToBoolean(ParamResultCollection["SensorDirection"].Value);
                        if (ParamResultCollection.Contains("FlowSignalOffsetAtZeroFlow"))
                        {
                            // As_Left_Zero is read in internal units, and factoryZero keeps that
                            // raw value for the parentheses of the as-left row.
                            Single.TryParse(ParamResultCollection["FlowSignalOffsetAtZeroFlow"].Value.ToString(), out As_Left_Zero);
                            factoryZero = As_Left_Zero;
                            logger.Info("as_Left_Zero = {0}", As_Left_Zero);
                        }
                        if (ParamResultCollection.Contains("StdDevOfAutoZero"))
                            Single.TryParse(ParamResultCollection["StdDevOfAutoZero"].Value.ToString(), out As_Left_Stdev);
                        if (!String.IsNullOrEmpty(Str_FlowCalFactor))
                            Single.TryParse(RegionSettings(Str_FlowCalFactor).Substring(0, 6), out FlowCalFactor);

                        // The device deviation for delta-T is used only when data set index 0 is
                        // reported. Otherwise the auto-zero stdev stands in. Uncertainty assumes
                        // the fixed count of 400 samples.
                        if (ParamResultCollection.Contains("SNS_Zero_DataSetIndex") && ParamResultCollection.Contains("SNS_Zero_StdDev_DeltaT")
                            && ParamResultCollection["SNS_Zero_DataSetIndex"].Value.ToString() == "0")//Data for standard smart zero test is available
                            Single.TryParse(ParamResultCollection["SNS_Zero_StdDev_DeltaT"].Value.ToString(), out transducer_Velocity);
                        else
                            transducer_Velocity = As_Left_Stdev;

                        // Must be set before ItemsforReport, which scales the factory zero with
                        // it.
                        UnitConversiontoGramsperSec = GetUnitConversiontoGramsperSec(massFlowUnitCode);
                        // As_Found_Zero still holds the pre-check raw value read at the start.
                        // As_Left_Zero is the value after the check, and after any auto-zero.
                        As_Found_Zero = (As_Found_Zero * FlowCalFactor / UnitConversiontoGramsperSec);
                        As_Left_Zero = (As_Left_Zero * FlowCalFactor / UnitConversiontoGramsperSec);
                        As_Left_Stdev = (As_Left_Stdev * FlowCalFactor / UnitConversiontoGramsperSec);
                        // Worked example: a deviation of 0.01 over 400 samples gives 2 × 0.01 / 20
                        // = 0.001 before unit scaling.
                        uncertainity = 2 * transducer_Velocity / (float)Math.Sqrt(samples);
                        uncertainity = (uncertainity * FlowCalFactor) / UnitConversiontoGramsperSec;
                        // The label is chosen as on the sampling path, with SpecialUnitValue
                        // replacing it for unit code 253 after ItemsforReport runs.
                        AsFoundMassFlowUnit = Device.ResourceProvider.GetString(this.Device.NDDADeviceConfiguration.GetUnitText("MassFlowRate", massFlowUnitCode));
                        ItemsforReport(massFlowUnitCode);
                        AsFoundMassFlowUnit = massFlowUnitCode == 253 ? SpecialUnitValue : AsFoundMassFlowUnit;

                        // Simulation always reports a pass.
                        if (Device.IsFeatureEnabled("IsSimulation"))
                            Need2Zero = false;

                        ZeroVerifcationResults.ZV_Status = Need2Zero;
                        ZeroVerifcationResults.No_Of_Samples = samples.ToString();
                        // The parentheses hold the raw as-found value kept in temp_temp before the
                        // check started.
                        ZeroVerifcationResults.As_Found_Zero = string.Format("{0:0.00000}", As_Found_Zero) + " " + AsFoundMassFlowUnit +
                            " (" + string.Format("{0:0.00000}", temp_temp) + " " + ResourceProvider.GetString("FlowSignalOffsetAtZeroFlowUnit") + ")";
                        ZeroVerifcationResults.As_Left_Zero = string.Format("{0:0.00000}", As_Left_Zero).ToString() + " " + AsFoundMassFlowUnit +
                             " (" + string.Format("{0:0.00000}", factoryZero).ToString() + " " + ResourceProvider.GetString("FlowSignalOffsetAtZeroFlowUnit") + ")";
                        // Unlike the sampling path, no average row is set here.
                        ZeroVerifcationResults.StDeviation = string.Format("{0:0.00000}", As_Left_Stdev).ToString() + " " + AsFoundMassFlowUnit;
                        ZeroVerifcationResults.Uncertainity = string.Format("{0:0.00000}", uncertainity).ToString() + " " + AsFoundMassFlowUnit;
                        logger.Info("as_Found_Zero = {0}", As_Found_Zero);
                        logger.Info("as_Left_Zero = {0}", As_Left_Zero);
                        logger.Info("as_Left_Stdev = {0}", As_Left_Stdev);
                        logger.Info("uncertainity = {0}", uncertainity);
                        // Saved on the UI thread at ContextIdle priority, and the worker waits
                        // until the save finishes.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.ContextIdle, new System.Action(() =>
                            {
                                ZeroVerificationReportViewer zeroVerificationReportViewer
                                        = new ZeroVerificationReportViewer(this.Device);
                                zeroVerificationReportViewer.SaveReport();
                            }));

                        if (_StatusControl != null)
                            SetStatusControlState(CalibrateZero, Need2Zero);
                        DeviceDataConfiguration.PublishState("EnableViewReportState");
                    }
                    else
                    {
                        // Covers a fault or ineffective zero block code and a dialog answer that
                        // stayed Yes, resetting the widget without a report.
                        StopZeroCalibration();
                    }
                }
                else
                {
                    // A refused start command only clears the status item; the controls were never
                    // disabled, so nothing else is reset.
                    DeviceDataConfiguration.SetValue("ZeroCheckVerificationStatus", false);

                }

                // Clears the collections used by the report read before the method returns.
                ParameterCollection.Clear();
                ParamResultCollection.Clear();
                pdiCollection.Clear();

            }
            catch (Exception ex)
            {
                // Any exception on this path is logged and the widget is reset; no device settings
                // need restoring here.
                log.Error(ex);
                StopZeroCalibration();
            }
        }

        #endregion


        /// <summary>
        /// Only the ',' culture case is handled; other separators pass through unchanged.
        /// </summary>
        private string RegionSettings(string str_FCF)
        {
            // The cal factor string is stored with '.' separators, so for cultures using ',' it is
            // converted before Single.TryParse, which follows the current culture.
            if ((CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",") && str_FCF.Contains("."))
                str_FCF = str_FCF.Replace(".", ",");
            // Worked example: "1.2345" in a culture using ',' becomes "1,2345", which
            // Single.TryParse then reads as 1.2345.
            return str_FCF;
        }

        /// <summary>
        /// Returns false when Device or its DataSource is null, so a missing data source is treated
        /// as connected.
        /// </summary>
        public bool IsDeviceCommunicationLost()
        {
            if (Device != null && Device.DataSource != null)
            {
                // Communication status 1 is treated as lost. The UI is reset, but settings are not
                // restored here.
                if (Device.DataSource.GetCommunicationStatus() == 1)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        ProlinkMessageBox.Show(ResourceProvider.GetString("ZeroVerificationStoppedCommunicationLoss"), ResourceProvider.GetString("ProLinkIII"),
                   MessageBoxButtons.Ok, MessageBoxImage.Information);
                    }));
                    // Resets the widget to its ready state; callers return at once after a true
                    // result.
                    StopZeroCalibration();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Final widget update after a report: shows completion and the outcome status, re-enables
        /// the controls and clears both run flags.
        /// </summary>
        public void SetStatusControlState(bool StatusAfterCal, bool needToZero)
        {
            _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckProgressBarStatus") as IProLinkStatusControl;
            // The progress status control is set first; the main status control is then fetched
            // for the outcome key.
            _StatusControl.SetStatus("ZeroCheckCompleted");
            _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckStatus") as IProLinkStatusControl;
            // The status keys are chosen by outcome: calibrated, still needs zero, or pass. Their
            // names do not match the outcome text that is logged.
            if (StatusAfterCal)
            {
                _StatusControl.SetStatus("ZeroCheckSucessAfterCal");
                logger.Info("Verification failed, Zero was calibrated.");
            }
            else if (needToZero)
            {
                _StatusControl.SetStatus("ZeroCheckSucess");
                logger.Info("The Zero Verification procedure failed. Confirm that the sensor is completely blocked in, that flow has stopped, and that the sensor is completely full of process fluid.");
            }
            else
            {
                _StatusControl.SetStatus("ZeroCheckfailure");
                logger.Info("Under these operating conditions, you do not need to zero the flowmeter!");
            }
            // Enables the main status control and the rest of the widget, then marks the run as
            // finished on the device settings and the widget item.
            DeviceDataConfiguration.EnableControl(_StatusControl);
            DeviceDataConfiguration.PublishState("EnableState");
            Device.ZeroVerificationSettings.ZeroVerificationStatus = false;
            DeviceDataConfiguration.SetValue("ZeroCheckVerificationStatus", false);
            logger.Info("     Zero Verification with Noise Check Operation End      ");
        }

        /// <summary>
        /// The factor multiplies a rate in the given unit to give grams per second. Worked example:
        /// code 74 (kg/min) gives 1000/60 ≈ 16.667. Unlisted codes return 0.
        /// </summary>
        public float GetUnitConversiontoGramsperSec(int massFlowUnit)
        {
            // Starts at 0, which is returned for every code the switch does not list.
            float unitConver = 0;
            switch (massFlowUnit)
            {
                // Each case is the grams-per-second size of one unit of that rate, so code 73
                // gives 1000 because 1 kg/s is 1000 g/s.
                case 70: // g/s
                    unitConver = 1.0f;
                    break;
                case 71: // g/min
                    unitConver = 0.0166666679f;
                    break;
                case 72: // g/h
                    unitConver = 0.000277777785f;
                    break;
                case 73: // kg/s
                    unitConver = 1000.0f;
                    break;
                case 74: // kg/min
                    unitConver = 16.6666660f;
                    break;
                case 75: // kg/h
                    unitConver = 0.277777791f;
                    break;
                case 76: // kg/d
                    unitConver = 0.011574074f;
                    break;
                case 77: // t/s
                    unitConver = 16666.666f;
                    break;
                case 78: // t/min
                    unitConver = 277.777771f;
                    break;
                case 79: // t/h
                    unitConver = 11.574074f;
                    break;
                case 80: // lb/s
                    unitConver = 453.591980f;
                    break;
                case 81: // lb/min
                    unitConver = 7.55986643f;
                    break;
                case 82: // lb/h
                    unitConver = 0.125997773f;
                    break;
                case 83: // lb/d
                    unitConver = 0.00524990773f;
                    break;
                case 84: // STon/s
                    unitConver = 15119.75f;
                    break;
                case 85: // STon/min
                    unitConver = 251.995834f;
                    break;
                case 86: // STon/h
                    unitConver = 10.499826f;
                    break;
                case 87: // STon/d
                    unitConver = 282.22223f;
                    break;
                case 88: // LTon/d
                    unitConver = 11.759259f;
                    break;
                // Code 253 (special units) derives the factor from the device's base unit and its
                // special conversion factor.
                case 253:
                    // Special
                    unitConver = GetBaseMassTimeUnit();
                    break;
            }
            return unitConver;
        }

        /// <summary>
        /// Reads the base mass unit, base time unit and special conversion factor, maps the base
        /// pair to a standard unit code and divides that code's factor by the special factor.
        /// Worked example: the pair (61, 51) maps to code 73, so a special factor of 2 gives 1000 /
        /// 2 = 500. A pair not listed returns 0.
        /// </summary>
        public float GetBaseMassTimeUnit()
        {
            ItemCollection ParameterCollection = new ItemCollection();
            ItemValueResultCollection ParamResultCollection = null;
            DiagnosticInfoCollection pdiCollection = null;

            ParameterCollection.Add(new Item("BaseMassUnit"));
            ParameterCollection.Add(new Item("BaseTimeUnitForSpecialMassUnit"));
            ParameterCollection.Add(new Item("SpecialMassUnitConversionFactor"));

            // Any read failure returns 0.
            StCode = Device.Read(new OperationContext(), ParameterCollection, out ParamResultCollection, out pdiCollection);
            if (!StatusCode.IsGood(StCode))
            {
                logger.Error("Calibtration Operation::Unable to read report parameters from the xmtr");
                return 0;
            }
            // A null result also returns 0, which makes the sampling path stop for the special
            // unit.
            if (ParamResultCollection == null)
            {
                logger.Error("Calibtration Operation::Special units collection is null");
                return 0;
            }
            int BaseMassUnit = 0, BaseTime = 0;
            float specialMassConversion_2_Kg = 0, unitConV = 0, conFactor = 0;
            if (ParamResultCollection.Contains("BaseMassUnit"))
                BaseMassUnit = Convert.ToInt16(ParamResultCollection["BaseMassUnit"].Value);
            if (ParamResultCollection.Contains("BaseTimeUnitForSpecialMassUnit"))
                BaseTime = Convert.ToInt16(ParamResultCollection["BaseTimeUnitForSpecialMassUnit"].Value);
            if (ParamResultCollection.Contains("SpecialMassUnitConversionFactor"))
                Single.TryParse(ParamResultCollection["SpecialMassUnitConversionFactor"].Value.ToString(), out specialMassConversion_2_Kg);

            if (BaseMassUnit == 60 && BaseTime == 51)//g/s
            {
                conFactor = GetUnitConversiontoGramsperSec(70);
                // The base-unit factor is divided by the special-unit conversion factor. A factor
                // of 0 gives infinity.
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 60 && BaseTime == 50)//g/min
            {
                conFactor = GetUnitConversiontoGramsperSec(71);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 60 && BaseTime == 52)//g/h
            {
                conFactor = GetUnitConversiontoGramsperSec(72);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 61 && BaseTime == 51)//kg/s
            {
                conFactor = GetUnitConversiontoGramsperSec(73);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 61 && BaseTime == 50)//kg/min
            {
                conFactor = GetUnitConversiontoGramsperSec(74);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 61 && BaseTime == 52)//kg/h
            {
                conFactor = GetUnitConversiontoGramsperSec(75);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 61 && BaseTime == 53)//kg/d
            {
                conFactor = GetUnitConversiontoGramsperSec(76);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 62 && BaseTime == 50)//t/s
            {
                conFactor = GetUnitConversiontoGramsperSec(77);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 62 && BaseTime == 52)//t/min
            {
                conFactor = GetUnitConversiontoGramsperSec(78);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 62 && BaseTime == 53)//t/h
            {
                conFactor = GetUnitConversiontoGramsperSec(79);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 63 && BaseTime == 51)//lb/s
            {
                conFactor = GetUnitConversiontoGramsperSec(80);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 63 && BaseTime == 50)//lb/min
            {
                conFactor = GetUnitConversiontoGramsperSec(81);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 63 && BaseTime == 52)//lb/h
            {
                conFactor = GetUnitConversiontoGramsperSec(82);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 63 && BaseTime == 53)//lb/d
            {
                conFactor = GetUnitConversiontoGramsperSec(83);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 64 && BaseTime == 50)//STon/s
            {
                conFactor = GetUnitConversiontoGramsperSec(84);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 64 && BaseTime == 52)//STon/min
            {
                conFactor = GetUnitConversiontoGramsperSec(85);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 64 && BaseTime == 53)//STon/h
            {
                conFactor = GetUnitConversiontoGramsperSec(86);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 65 && BaseTime == 52)//STon/d
            {
                conFactor = GetUnitConversiontoGramsperSec(87);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 65 && BaseTime == 53)//LTon/d
            {
                conFactor = GetUnitConversiontoGramsperSec(88);
                return unitConV = conFactor / specialMassConversion_2_Kg;
            }
            else if (BaseMassUnit == 60 && BaseTime == 53)//g/d
            {
                return unitConV = 0.000011574074f;
            }
            else if (BaseMassUnit == 62 && BaseTime == 51)//t/s
            {
                return unitConV = 1000000.0f;
            }
            else if (BaseMassUnit == 64 && BaseTime == 51)//Lton/s
            {
                return unitConV = 907185.0f;
            }
            else if (BaseMassUnit == 65 && BaseTime == 51)//Lton/s
            {
                return unitConV = 1016000.0f;
            }
            else if (BaseMassUnit == 65 && BaseTime == 50)//Lton/s
            {
                return unitConV = 16933.333984f;
            }
            // Reached only for a pair not listed above, with unitConV still at its starting 0.
            return unitConV;
        }

        /// <summary>
        /// Builds the item list by device type and feature flags, reads it all in one call and
        /// writes formatted strings into the ZeroVerifcationResults fields. It needs FlowCalFactor,
        /// UnitConversiontoGramsperSec, AsFoundMassFlowUnit, FlowRateDamping, massFlowCutOff and
        /// Str_FlowCalFactor already set. It returns false only when the result is null, and a
        /// failed status is not checked.
        /// </summary>
        public bool ItemsforReport(int massFlowUnit)
        {
            ItemCollection ParameterCollection = new ItemCollection();
            ItemValueResultCollection ParamResultCollection = null;
            DiagnosticInfoCollection pdiCollection = null;
            bool IsProlinkNotHART = false;

            ParameterCollection.Clear();
            int DeviceTypeCode = Device.Identity.DeviceTypeCode;
            // The core processor assembly number is requested only when the Is8XX feature is off.
            if (!Device.IsFeatureEnabled("Is8XX"))
                ParameterCollection.Add(new Item("CoreProcessorFinalAssemblyNumber"));

            // The special unit label is requested only when the unit code is 253.
            if (massFlowUnit == 253)
                ParameterCollection.Add(new Item("SpecialMassFlowUnit_Str8"));
            // Type codes 24 and 40 skip the HART device ID item.
            switch (DeviceTypeCode)
            {
                case 24:
                case 40:
                    break;
                default:
                    ParameterCollection.Add(new Item("700HartDevID_Int32"));
                    break;
            }
            if (Device.Identity.DeviceTypeCode != 40)//Already exists on crimson// Not for CORI
                ParameterCollection.Add(new Item("FactoryFlowSignalOffsetAtZeroFlow"));
            // Without the IsHart feature two extra items are read, and the flag records that for
            // the FT row below.
            if (!Device.IsFeatureEnabled("IsHart"))
            {
                IsProlinkNotHART = true;
                ParameterCollection.Add(new Item("AltusCompatibleFlowTempCoeff"));
                ParameterCollection.Add(new Item("TransmitterSoftwareVersionNumber"));
            }
            ParameterCollection.Add(new Item("MassRateFactor"));
            ParameterCollection.Add(new Item("VolumeRateFactor"));
            ParameterCollection.Add(new Item("DensityFactor"));
            ParameterCollection.Add(new Item("DensityTemperatureCoefficient"));
            ParameterCollection.Add(new Item("SensorType_Str16"));
            ParameterCollection.Add(new Item("SensorSerialNumber"));
            ParameterCollection.Add(new Item("FinalAssemblyNumber"));
            ParameterCollection.Add(new Item("Density"));
            ParameterCollection.Add(new Item("DensityUnitCode"));
            ParameterCollection.Add(new Item("Temperature"));
            ParameterCollection.Add(new Item("TemperatureUnitCode"));
            ParameterCollection.Add(new Item("External_PressureInput"));
            ParameterCollection.Add(new Item("DensityInternalDamping"));
            ParameterCollection.Add(new Item("PressureUnitCode"));
            ParameterCollection.Add(new Item("DensityCalConstant1"));
            ParameterCollection.Add(new Item("DensityCalConstant2"));
            ParameterCollection.Add(new Item("Density1"));
            ParameterCollection.Add(new Item("Density2"));
            ParameterCollection.Add(new Item("DensityFDCalibration"));
            ParameterCollection.Add(new Item("TransmitterSoftwareRevision"));
            ParameterCollection.Add(new Item("DriveGain"));

            //Mars,Pluto,Cori,Atlas
            bool b1 = false;
            // Device types listed here have no Model700SoftwareRevision. For types not listed, b1
            // requests it and later reads the CP revision from it.
            switch (DeviceTypeCode)
            {
                case 50:
                case 52:
                case 22:
                case 57:
                case 54:
                case 55:
                case 58:
                case 40:
                case 24:
                    b1 = false;
                    break;
                default:
                    b1 = true;
                    break;
            }
            if (b1)
            {
                ParameterCollection.Add(new Item("Model700SoftwareRevision"));
            }
            // The status is not checked; rows whose items are missing from the result stay as they
            // were.
            StCode = Device.Read(new OperationContext(), ParameterCollection, out ParamResultCollection, out pdiCollection);
            if (ParamResultCollection == null)
            {
                logger.Error("Calibtration Operation::Report parameters collection is null");
                return false;
            }
            if (ParamResultCollection.Contains("FinalAssemblyNumber"))
                ZeroVerifcationResults.TransmitterSerialNo = ParamResultCollection["FinalAssemblyNumber"].Value.ToString();

            if (!Device.IsFeatureEnabled("Is8XX"))
            {
                if (ParamResultCollection.Contains("CoreProcessorFinalAssemblyNumber"))
                    ZeroVerifcationResults.CPSerialNo = ParamResultCollection["CoreProcessorFinalAssemblyNumber"].Value.ToString();
            }
            if (ParamResultCollection.Contains("SensorType_Str16"))
                ZeroVerifcationResults.SensorModel = ParamResultCollection["SensorType_Str16"].Value.ToString().TrimEnd();
            if (ParamResultCollection.Contains("SensorSerialNumber"))
                ZeroVerifcationResults.SensorSerialNo = ParamResultCollection["SensorSerialNumber"].Value.ToString();
            if (ParamResultCollection.Contains("700HartDevID_Int32"))
                ZeroVerifcationResults.CpUniqueId = ParamResultCollection["700HartDevID_Int32"].Value.ToString();
            // The listed type codes show the label for the fixed value 200, and others show the
            // label for the as-found rate. DSP_BasicCalupdateRate is assigned only on the sampling
            // path.
            if (Device.Identity.DeviceTypeCode != 70 && Device.Identity.DeviceTypeCode != 72 && Device.Identity.DeviceTypeCode != 73
                 && Device.Identity.DeviceTypeCode != 71 && Device.Identity.DeviceTypeCode != 74 && Device.Identity.DeviceTypeCode != 76
                 && Device.Identity.DeviceTypeCode != 78 && Device.Identity.DeviceTypeCode != 75 && Device.Identity.DeviceTypeCode != 79)
                ZeroVerifcationResults.UpdateRate = GetEumData("DSPBasicCalcUpdateRate", DSP_BasicCalupdateRate.ToString());
            else
                ZeroVerifcationResults.UpdateRate = GetEumData("DSPBasicCalcUpdateRate", 200.ToString());
            // Five decimals with the damping unit text, for example 3.2 shows as 3.20000.
            ZeroVerifcationResults.FlowDamping = string.Format("{0:0.00000}", FlowRateDamping).ToString() + " " + ResourceProvider.GetString("FlowRateInternalDampingUnit");

            // For the special unit the cutoff row is written only when the label item came back;
            // otherwise it keeps its earlier text.
            if (massFlowUnit == 253)
            {
                if (ParamResultCollection.Contains("SpecialMassFlowUnit_Str8"))
                {
                    SpecialUnitValue = ParamResultCollection["SpecialMassFlowUnit_Str8"].Value.ToString();
                    ZeroVerifcationResults.MassFlowCutoff = string.Format("{0:0.00000}", this.massFlowCutOff).ToString() + " " + SpecialUnitValue;
                }

            }
            else
            {
                ZeroVerifcationResults.MassFlowCutoff = string.Format("{0:0.00000}", this.massFlowCutOff).ToString() + " " + AsFoundMassFlowUnit;
            }

            // The cal factor text goes into the report exactly as read from the device.
            ZeroVerifcationResults.FlowCalFactor = Str_FlowCalFactor;
            // Factors are formatted to five decimals from the boxed read value, with no unit.
            if (ParamResultCollection.Contains("MassRateFactor"))
                ZeroVerifcationResults.MassFactor = string.Format("{0:0.00000}", ParamResultCollection["MassRateFactor"].Value).ToString();
            if (ParamResultCollection.Contains("VolumeRateFactor"))
                ZeroVerifcationResults.VolumeFactor = string.Format("{0:0.00000}", ParamResultCollection["VolumeRateFactor"].Value).ToString();
            if (ParamResultCollection.Contains("DensityFactor"))
                ZeroVerifcationResults.DensityMeterFactor = string.Format("{0:0.00000}", ParamResultCollection["DensityFactor"].Value).ToString();
            if (ParamResultCollection.Contains("FactoryFlowSignalOffsetAtZeroFlow"))
            {
                Single factoryZero = 0;
                Single.TryParse(ParamResultCollection["FactoryFlowSignalOffsetAtZeroFlow"].Value.ToString(), out factoryZero);
                // The factory zero uses the same internal-to-display scaling as the other offsets,
                // so FlowCalFactor and the conversion must already be set.
                factoryZero = (factoryZero * FlowCalFactor / UnitConversiontoGramsperSec);
                logger.Info("factoryZero = {0}", factoryZero);
                if (massFlowUnit == 253)
                {
                    if (ParamResultCollection.Contains("SpecialMassFlowUnit_Str8"))
                    {
                        SpecialUnitValue = ParamResultCollection["SpecialMassFlowUnit_Str8"].Value.ToString();
                        ZeroVerifcationResults.FactoryZero = string.Format("{0:0.00000}", factoryZero).ToString() + " " + SpecialUnitValue;
                    }
                }
                else
                {
                    ZeroVerifcationResults.FactoryZero = string.Format("{0:0.00000}", factoryZero).ToString() + " " + AsFoundMassFlowUnit;
                }
            }
            if (ParamResultCollection.Contains("DensityTemperatureCoefficient"))
                ZeroVerifcationResults.DTDC = string.Format("{0:0.00000}", ParamResultCollection["DensityTemperatureCoefficient"].Value).ToString();
            // The FT row is filled only without HART or in simulation, matching the items
            // requested above.
            if (IsProlinkNotHART || Device.IsFeatureEnabled("IsSimulation"))
            {
                if (ParamResultCollection.Contains("AltusCompatibleFlowTempCoeff"))
                    ZeroVerifcationResults.FT = string.Format("{0:0.00000}", ParamResultCollection["AltusCompatibleFlowTempCoeff"].Value).ToString();
            }
            // Each process value is written only when both the value and its unit code came back;
            // the unit code is turned into a label.
            if (ParamResultCollection.Contains("Density") && ParamResultCollection.Contains("DensityUnitCode"))
                ZeroVerifcationResults.Density = string.Format("{0:0.00000}", ParamResultCollection["Density"].Value).ToString() + " " +
                    Device.ResourceProvider.GetString(this.Device.NDDADeviceConfiguration.GetUnitText("Density", (Convert.ToInt32((ParamResultCollection["DensityUnitCode"].Value)))));
            if (ParamResultCollection.Contains("Temperature") && ParamResultCollection.Contains("TemperatureUnitCode"))
                ZeroVerifcationResults.Temperature = string.Format("{0:0.00000}", ParamResultCollection["Temperature"].Value).ToString() + " " +
                    Device.ResourceProvider.GetString(this.Device.NDDADeviceConfiguration.GetUnitText("Temperature", (Convert.ToInt32((ParamResultCollection["TemperatureUnitCode"].Value)))));
            if (ParamResultCollection.Contains("External_PressureInput") && ParamResultCollection.Contains("PressureUnitCode"))
                ZeroVerifcationResults.ExternalPressure = string.Format("{0:0.00000}", ParamResultCollection["External_PressureInput"].Value).ToString() + " " +
                    Device.ResourceProvider.GetString(this.Device.NDDADeviceConfiguration.GetUnitText("External_PressureInput", Convert.ToInt32((ParamResultCollection["PressureUnitCode"].Value))));
            if (ParamResultCollection.Contains("DriveGain"))
                ZeroVerifcationResults.DriveGain = string.Format("{0:0.00000}", ParamResultCollection["DriveGain"].Value).ToString() + " " + ResourceProvider.GetString("PERCENTAGE");
            if (ParamResultCollection.Contains("DensityInternalDamping"))
                ZeroVerifcationResults.DensityDamping = string.Format("{0:0.00000}", ParamResultCollection["DensityInternalDamping"].Value).ToString() + " " + ResourceProvider.GetString("Sec");
            if (ParamResultCollection.Contains("DensityCalConstant1"))
                ZeroVerifcationResults.K1 = string.Format("{0:0.00000}", ParamResultCollection["DensityCalConstant1"].Value).ToString() + " " + ResourceProvider.GetString("MicroSecondUnit");
            if (ParamResultCollection.Contains("DensityCalConstant2"))
                ZeroVerifcationResults.K2 = string.Format("{0:0.00000}", ParamResultCollection["DensityCalConstant2"].Value).ToString() + " " + ResourceProvider.GetString("MicroSecondUnit");
            if (ParamResultCollection.Contains("Density1"))
                ZeroVerifcationResults.D1 = string.Format("{0:0.00000}", ParamResultCollection["Density1"].Value).ToString() + " " + ResourceProvider.GetString("GramPerCm3Unit");
            if (ParamResultCollection.Contains("Density2"))
                ZeroVerifcationResults.D2 = string.Format("{0:0.00000}", ParamResultCollection["Density2"].Value).ToString() + " " + ResourceProvider.GetString("GramPerCm3Unit");
            if (ParamResultCollection.Contains("DensityFDCalibration"))
                ZeroVerifcationResults.FD = string.Format("{0:0.00000}", ParamResultCollection["DensityFDCalibration"].Value).ToString();
            // With HART the revision comes from TransmitterSoftwareRevision; otherwise the version
            // number is preferred and the revision is the fallback when its text is blank.
            if (Device.IsFeatureEnabled("IsHart"))
            {
                if (ParamResultCollection.Contains("TransmitterSoftwareRevision"))
                    ZeroVerifcationResults.TransmitterRevision = GetFormatedData("TransmitterSoftwareRevision", (Convert.ToInt32(ParamResultCollection["TransmitterSoftwareRevision"].Value)));
            }
            else
            {
                if (ParamResultCollection.Contains("TransmitterSoftwareVersionNumber"))
                {
                    if (!string.IsNullOrWhiteSpace(ParamResultCollection["TransmitterSoftwareVersionNumber"].Value.ToString()))
                        ZeroVerifcationResults.TransmitterRevision = GetFormatedData("TransmitterSoftwareVersionNumber", Convert.ToInt32(ParamResultCollection["TransmitterSoftwareVersionNumber"].Value));
                    else if (ParamResultCollection.Contains("TransmitterSoftwareRevision"))
                        ZeroVerifcationResults.TransmitterRevision = GetFormatedData("TransmitterSoftwareRevision", (Convert.ToInt32(ParamResultCollection["TransmitterSoftwareRevision"].Value)));
                }
            }

            //Mars,Pluto,Atlas, 5700,5885
            switch (DeviceTypeCode)
            {
                case 52:
                case 54:
                case 55:
                case 58:
                case 24:
                    if (ParamResultCollection.Contains("TransmitterSoftwareVersionNumber"))
                        ZeroVerifcationResults.CPRevision = GetFormatedData("TransmitterSoftwareVersionNumber", Convert.ToInt32(ParamResultCollection["TransmitterSoftwareVersionNumber"].Value));
                    break;
                default:
                    if (b1)
                    {
                        if (ParamResultCollection.Contains("Model700SoftwareRevision"))
                            ZeroVerifcationResults.CPRevision = GetFormatedData("Model700SoftwareRevision", (Convert.ToInt32(ParamResultCollection["Model700SoftwareRevision"].Value)));
                    }
                    else
                        ZeroVerifcationResults.CPRevision = ((Convert.ToDouble(Device.Identity.SoftwareRevision)) / 10.0f).ToString();
                    break;
            }

            // The report records the four-part version of the running application's entry
            // assembly.
            Version getv1 = Assembly.GetEntryAssembly().GetName().Version;
            ZeroVerifcationResults.ProLinkRevision = getv1.Major.ToString() + "." + getv1.Minor.ToString() + "." + getv1.Build.ToString() + "." + getv1.Revision.ToString();
            // Worked example: 10 / 10 formatted as "0.0" gives "1.0".
            ZeroVerifcationResults.ReportRevision = string.Format("{0:0.0}", Convert.ToSingle(10) / 10.0f);
            return true;
        }

        //this method is required for displaying Hex Values for as CP software revision and TransmitterRevision(in Mars, Pluto)
        internal string GetFormatedData(string itemName, int value)
        {
            // Returns an empty string when the item has no definition, is not an element
            // definition or has no formatter.
            DataItemDefinition ditem = this.Device.GetDataItemDefinition(itemName);
            if (ditem == null)
                return string.Empty;
            object valueobject;
            // Converts the integer to the item's own data type so the formatter receives the type
            // it expects.
            LanguageNeutralConvertor.ConvertValueToNativeType(ditem.DataType, value, out valueobject);
            ElementDefinition elementDef = ditem as ElementDefinition;
            if (elementDef != null)
            {
                IValueFormatter formatter = Device.GetFormatter(elementDef.Formatter);
                string res = string.Empty;
                if (formatter != null)
                {
                    res = formatter.Format(valueobject, string.Empty);
                    // For these two items any 'X' or 'x' is removed from the formatted text.
                    if (itemName == "Model700SoftwareRevision" || itemName == "TransmitterSoftwareRevision")
                    {
                        if (res.Contains("X"))
                            res = res.Replace("X", string.Empty);
                        if (res.Contains("x"))
                            res = res.Replace("x", string.Empty);
                    }
                    return res;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// The originals are written back only when RestoreParams recorded differences. The update
        /// rate and DSP mode each get a one-second pause before the next write. Only the last
        /// write's status is checked.
        /// </summary>
        public void BacktoAsFoundState(ItemResultCollection itemResultCollection, DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Writes are made one item at a time in a fixed order, and each entry with a null
            // value is skipped.
            if (IsRestore) //Restore device state if required
            {
                // The update rate goes first and is followed by a one-second pause, before the DSP
                // mode write.
                if (RestoreCollection.Contains("DSPBasicCalcUpdateRate") && RestoreCollection["DSPBasicCalcUpdateRate"].Value != null)
                {
                    StCode = this.Device.Write("DSPBasicCalcUpdateRate", RestoreCollection["DSPBasicCalcUpdateRate"].Value);
                    System.Threading.Thread.Sleep(1000);
                }
                if (RestoreCollection.Contains("DSPMode") && RestoreCollection["DSPMode"].Value != null)
                {
                    StCode = this.Device.Write("DSPMode", RestoreCollection["DSPMode"].Value);
                    System.Threading.Thread.Sleep(1000);
                }
                if (RestoreCollection.Contains("FlowRateInternalDamping") && RestoreCollection["FlowRateInternalDamping"].Value != null)
                    StCode = this.Device.Write("FlowRateInternalDamping", RestoreCollection["FlowRateInternalDamping"].Value);
                if (RestoreCollection.Contains("MassFlowCutoffForDigitalOutputs") && RestoreCollection["MassFlowCutoffForDigitalOutputs"].Value != null)
                    StCode = this.Device.Write("MassFlowCutoffForDigitalOutputs", RestoreCollection["MassFlowCutoffForDigitalOutputs"].Value);
                if (RestoreCollection.Contains("FlowDirectionCode") && RestoreCollection["FlowDirectionCode"].Value != null)
                    StCode = this.Device.Write("FlowDirectionCode", RestoreCollection["FlowDirectionCode"].Value);
                if (RestoreCollection.Contains("FlowCalFactor_Str10") && RestoreCollection["FlowCalFactor_Str10"].Value != null)
                    StCode = this.Device.Write("FlowCalFactor_Str10", RestoreCollection["FlowCalFactor_Str10"].Value);
                if (RestoreCollection.Contains("SensorDirection") && RestoreCollection["SensorDirection"].Value != null)
                    StCode = this.Device.Write("SensorDirection", RestoreCollection["SensorDirection"].Value);

                // StCode here reflects only the last write made, so earlier failures in this
                // method are not logged.
                if (!StatusCode.IsGood(StCode))
                    logger.Error("Unable to write meter response time parameters back to the as-found state");
            }
        }

        /// <summary>
        /// This method returns the test values to write and fills the RestoreCollection field with
        /// the originals. An item is included only when it differs from its test value: update rate
        /// 0, or 0x14 on Modbus; forward flow direction; DSP mode 2; damping 3.2; cutoff 0; and
        /// sensor direction false.
        /// </summary>
        public ItemValueCollection RestoreParams(UInt16 flowDirection, string Str_FlowCalFactor, UInt16 updateRate, UInt16 responseTime, float flowRateDamping, float massFlowCutOff, bool sensorDirection)
        {
            ItemValueCollection ParameterCollection = new ItemValueCollection();
            // A new collection replaces the field on each call, so originals from an earlier run
            // are never written back.
            RestoreCollection = new ItemValueCollection();

            //700 has no DSPBasicCalcUpdateRate, FlowDirectionCode, FlowCalFactor, SensorDirection and Coriolis Initiator Revision has no DSPBasicCalcUpdateRate
            if (this.Device.Identity.DeviceTypeCode != 65 && this.Device.Identity.DeviceTypeCode != 70 && this.Device.Identity.DeviceTypeCode != 72 && this.Device.Identity.DeviceTypeCode != 73
                && this.Device.Identity.DeviceTypeCode != 71 && this.Device.Identity.DeviceTypeCode != 74 && this.Device.Identity.DeviceTypeCode != 78 && this.Device.Identity.DeviceTypeCode != 76
                && this.Device.Identity.DeviceTypeCode != 75)
            {
                if (Device.IsFeatureEnabled("IsModbus"))
                {
                    //3000 / 1500 modbus sensor DSPBasicCalcUpdateRate is different
                    if (updateRate != 0x14) //20ms
                    {
                        ParameterCollection.Add(new ItemValue("DSPBasicCalcUpdateRate", 0x14));
                        RestoreCollection.Add(new ItemValue("DSPBasicCalcUpdateRate", updateRate));
                    }
                }
                else
                {
                    if (updateRate != 0) //6.25ms
                    {
                        ParameterCollection.Add(new ItemValue("DSPBasicCalcUpdateRate", 0));
                        RestoreCollection.Add(new ItemValue("DSPBasicCalcUpdateRate", updateRate));
                    }
                }

                // Flow direction code 0 is the test value; any other code is saved and replaced.
                if (flowDirection != 0)//forward
                {
                    ParameterCollection.Add(new ItemValue("FlowDirectionCode", 0));
                    RestoreCollection.Add(new ItemValue("FlowDirectionCode", flowDirection));
                }
            }

            // Type code 40 never has its DSP mode changed, matching the read that skips DSPMode
            // for it.
            if (responseTime != 2 && this.Device.Identity.DeviceTypeCode != 40)//Normal
            {
                ParameterCollection.Add(new ItemValue("DSPMode", 2));
                RestoreCollection.Add(new ItemValue("DSPMode", responseTime));
            }
            // This is an exact float comparison. A read-back value close to 3.2 but not equal
            // still triggers a write and a restore.
            if (flowRateDamping != 3.2f)
            {
                ParameterCollection.Add(new ItemValue("FlowRateInternalDamping", 3.2f));
                RestoreCollection.Add(new ItemValue("FlowRateInternalDamping", flowRateDamping));
            }
            // Exact comparison with zero, so any nonzero cutoff is set to 0 during the test.
            if (massFlowCutOff != 0)
            {
                ParameterCollection.Add(new ItemValue("MassFlowCutoffForDigitalOutputs", 0.0f));
                RestoreCollection.Add(new ItemValue("MassFlowCutoffForDigitalOutputs", massFlowCutOff));
            }
            // Only a true direction is recorded; the test value written is false.
            if (sensorDirection)
            {
                ParameterCollection.Add(new ItemValue("SensorDirection", !sensorDirection));
                RestoreCollection.Add(new ItemValue("SensorDirection", sensorDirection));
            }
            // Unlike the other items, the cal factor is added whenever its text is non-empty, even
            // if the test value equals the original, so any non-empty cal factor makes IsRestore
            // true.
            if (!string.IsNullOrEmpty(Str_FlowCalFactor))
            {
                string strFlowCalFactor = Str_FlowCalFactor;
                string flowCalFactorStr = string.Empty;
                string decimalPlaces = string.Empty;
                // A three-part cal factor, split on '.', has the last digit of its middle part
                // forced to 0, and all digits of its last part set to 0. Worked example:
                // "1.2345.6789" becomes "1.2340.0000". Any other form is written unchanged. The
                // original is always kept for the restore.
                string[] strarray = strFlowCalFactor
                .ToString(CultureInfo.InvariantCulture)
                .Split(new[] { '.' });
                if (strarray.Length == 3)
                {
                    if (strarray[1].Length > 0)
                        strarray[1] = strarray[1].Substring(strarray[1].Length - 1, 1) == "0" ? strarray[1] : strarray[1].Remove(strarray[1].Length - 1, 1) + "0";
                    else
                        strarray[1] = "0";
                    // Only digits are replaced, so any other characters in the last part are kept
                    // in place.
                    decimalPlaces = Regex.Replace(strarray[2], "[0-9]", "0");
                    flowCalFactorStr = (strarray[0] + "." + strarray[1] + "." + decimalPlaces).Trim();
                }
                else
                    flowCalFactorStr = Str_FlowCalFactor;

                ParameterCollection.Add(new ItemValue("FlowCalFactor_Str10", flowCalFactorStr));
                RestoreCollection.Add(new ItemValue("FlowCalFactor_Str10", Str_FlowCalFactor));

            }
            // Tells BacktoAsFoundState whether there is anything to write back.
            IsRestore = (RestoreCollection.Count > 0);
            return ParameterCollection;
        }

        /// <summary>
        /// Decides whether the custody-transfer switch is read after a rejected write; only the
        /// four listed codes return true.
        /// </summary>
        public bool CheckApplicability(int deviceTypeCode)
        {
            switch (deviceTypeCode)
            {
                case 36://CMF
                case 38://RFT
                case 42://F300S
                case 361://F200
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the widget to its ready state and clears the run flags; it does not restore
        /// device settings, so callers that wrote settings call BacktoAsFoundState first.
        /// </summary>
        public void StopZeroCalibration()
        {
            // Enables whichever status control was assigned last, then resets the bar to 0 and the
            // widget to its enabled state.
            DeviceDataConfiguration.EnableControl(_StatusControl);
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            DeviceDataConfiguration.PublishState("EnableState");
            // The view-report button stays enabled only if an earlier run set a last-run time.
            if (Device.ZeroVerificationSettings.ZVRLastRunTime != default(DateTime))
                DeviceDataConfiguration.PublishState("EnableViewReportState");
            else
                DeviceDataConfiguration.PublishState("DisableViewReportState");
            // Both status controls go back to their ready keys, and the main one is assigned last.
            _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckProgressBarStatus") as IProLinkStatusControl;
            _StatusControl.SetStatus("ZeroCheckReadytoRun");
            _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckStatus") as IProLinkStatusControl;
            _StatusControl.SetStatus("ZeroCheckInfoState");
            Device.ZeroVerificationSettings.ZeroVerificationStatus = false;
            DeviceDataConfiguration.SetValue("ZeroCheckVerificationStatus", false);
        }

        /// <summary>
        /// Builds the table on each call and returns the limit for the first key found inside the
        /// model string.
        /// </summary>
        public float GetZS_Values(string SensorModel)
        {
            Dictionary<string, float> values = new Dictionary<string, float>
        {
            {"CMFS007", 0.0004f},
            {"CMFS010", 0.0005f},
            {"CMFS015", 0.0007f},
            {"CMFS025", 0.0007f},
            {"CMFS040", 0.0005f},
            {"CMFS050", 0.0004f},
            {"CMFS075", 0.0006f},
            {"CMFS100", 0.0005f},
            {"CMFS150", 0.0003f},
            {"CMF010", 0.0014f},
            {"CMF025", 0.0015f},
            {"CMF050", 0.0015f},
            {"CMF100", 0.0028f},
            {"CMF200", 0.0020f},
            {"CMF300", 0.0020f},
            {"CMF350", 0.0016f},
            {"CMF400", 0.0011f},
            {"CMFHC2", 0.0012f},
            {"CMFHC3", 0.0063f},
            {"CMFHC4", 0.0024f}
        };
            // The first entry whose key is contained in the model string wins, in table order. No
            // match returns 0. A null model throws.
            return values.Where(x => SensorModel.Contains(x.Key)).FirstOrDefault().Value;
        }

        /// <summary>
        /// Returns the localised label of the enum element whose value text equals the given
        /// string; a missing definition, enum or match gives an empty string.
        /// </summary>
        public string GetEumData(string itemName, string value)
        {
            string strVlaue = string.Empty;
            // The enum label is found by comparing each element's value text with the given
            // string. No match gives an empty string.
            NDDADataItemDefinition dd = this.Device.Context.Device.NDDADeviceConfiguration.GetDataItemTag(itemName);
            if (dd != null && dd.ContainsElement("Enum"))
            {
                PropertyDefinition dataEnum = dd.GetElement("Enum") as PropertyDefinition;
                // The enum name comes from the Value of the item's Enum property.
                EnumerationDefinition eumDefinition = Device.NDDADeviceConfiguration.GetEnumeration(dataEnum.Value);

                if (eumDefinition != null)
                {
                    foreach (ElementDefinition eum in eumDefinition.Children.OfType<ElementDefinition>())
                    {
                        // Values are compared as text; worked example: the string "200" matches an
                        // element whose value prints as 200.
                        if ((eum.Value.ToString()) == value)
                        {
                            strVlaue = this.Device.ResourceProvider.GetString(eum.Label);
                            break;
                        }
                    }
                }
            }
            return strVlaue;
        }
    }
}
