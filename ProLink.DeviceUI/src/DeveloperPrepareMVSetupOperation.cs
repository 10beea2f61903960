/*
 * Runs a fixed developer setup sequence for meter verification on its own thread. It clears
 * non-volatile memory, forces a master reset, writes a set of calibration and tone parameters and
 * saves them as the factory default configuration. It then starts an air calibration and a water
 * calibration in turn, polling until the device reports each one finished. Progress goes to the
 * widget's "Progress" bar and step text to "MeterVerificationSteps", and on success a message box
 * is shown and both controls are hidden. Execute returns true as soon as the thread starts, so
 * failures only reach the log.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.MessageBox;
using System;
using System.Threading;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation Class to prepare developer Meter Verification setup
    /// </summary>
    public class DeveloperPrepareMVSetupOperation : OperationBase, IOperation, IDisposable
    {
        #region Constructor and Declarations
        /// <summary>
        /// logger for DeveloperPrepareMVSetupOperation
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Constructor DeveloperPrepareMVSetupOperation 
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public DeveloperPrepareMVSetupOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }
        #endregion

        /// <summary>
        /// Runs on the thread created by Execute, so every control update and the message box below
        /// are called from that thread.
        /// </summary>
        private void Run()
        {
            try
            {
                ProLinkStaticTextBlock steps = null;
                IProLinkControl control = _DeviceWidget.GetControl("MeterVerificationSteps");
                if (null != control)
                {
                    steps = control as ProLinkStaticTextBlock;
                    steps.Visible = true;
                }
                // The progress bar is required: if the control is missing or of another type, pbar
                // is null and the first UpdateProgressBarValue throws into the catch block, after
                // the ClearNVM write has already been sent.
                ProLinkProgressBar pbar = _DeviceWidget.GetControl("Progress") as ProLinkProgressBar;
                if (null != steps)
                {
                    steps.SetLabelText(_DeviceWidget.ResourceProvider.GetString("MVInitializingParameters"));
                }
                // The ClearNVM status is kept, then the thread waits five seconds before the reset
                // and parameter writes.
                StatusCode status = _DeviceWidget.Device.Write("ClearNVM", "True");
                pbar.UpdateProgressBarValue(10);
                Thread.Sleep(5000);
                bool connected = StatusCode.IsGood(status);
                // From here on the statuses of the writes are not checked, so a failed write does
                // not stop the sequence.
                _DeviceWidget.Device.Write("Force700MasterReset", "True");
                HiPerfTimer timer = new HiPerfTimer();
                timer.Start(60000);
                _DeviceWidget.Device.Write("FeatureKeyCode", "2048");
                _DeviceWidget.Device.Write("FlowCalFactor_Str10", "5.00005.13");
                _DeviceWidget.Device.Write("DensityCalConstant1", 6385);
                _DeviceWidget.Device.Write("DensityCalConstant2", 7566);
                _DeviceWidget.Device.Write("DensityFDCalibration", 450);
                // The progress values 10, 40, 50, 60, 65, 75, 85 and 100 are fixed milestones, not
                // measured fractions of the work.
                pbar.UpdateProgressBarValue(40);
                _DeviceWidget.Device.Write("FrfToneLevel", "20");
                _DeviceWidget.Device.Write("ToneRampTime", "15");
                float blCoefValue = 7.25f;
                _DeviceWidget.Device.Write("BLCoef", blCoefValue);
                pbar.UpdateProgressBarValue(50);
                float dCoeff = 0.85f;
                _DeviceWidget.Device.Write("FRFDriveTarget", dCoeff);
                _DeviceWidget.Device.Write("FRFDrivePCoefficient", "50");
                float fvalue = 0.5f;
                _DeviceWidget.Device.Write("FCFVToneSpacingMultiplier", fvalue);
                pbar.UpdateProgressBarValue(60);
                float drlimit = 0.085f;
                _DeviceWidget.Device.Write("FCFVFrequencyDriftLimit", drlimit);
                _DeviceWidget.Device.Write("FCFVMaxSensorCurrent", "30");
                // After the factory default save, the thread waits one second before starting the
                // calibration stages.
                _DeviceWidget.Device.Write("SaveFactoryDefaultCfg", "true");
                Thread.Sleep(1000);
                pbar.UpdateProgressBarValue(65);
                if (null != steps)
                {
                    steps.SetLabelText(_DeviceWidget.ResourceProvider.GetString("PerformingAirCalibration"));
                }
                // Writing "2" starts the air calibration stage shown in the step text, and the
                // loop below treats a read-back of "0" as completion.
                _DeviceWidget.Device.Write("EnableFCFVerification", "2");
                pbar.UpdateProgressBarValue(75);
                timer = new HiPerfTimer();
                // Each stage gets a fresh timer with a limit of 300000, so the air and water
                // stages are timed separately.
                timer.Start(300000);
                // This loop polls with no delay between reads. On timeout it stops the setup with an
                // error.
                bool completed = false;
                while (!timer.IsExpired)
                {
                    if (_DeviceWidget.Device.ReadValue<string>("EnableFCFVerification") == "0")
                    {
                        completed = true;
                        break;
                    }
                }
                if (!completed)
                {
                    // The TimeoutException is caught below and only logged, so the water stage
                    // never starts and the controls stay visible.
                    throw new TimeoutException("Air calibration did not complete within the allowed time.");
                }
                pbar.UpdateProgressBarValue(85);
                if (null != steps)
                {
                    steps.SetLabelText(_DeviceWidget.ResourceProvider.GetString("PerformingWaterCalibration"));
                }
                // The water stage follows the same pattern: write "3", then poll for "0" under a
                // new timer with the same limit.
                _DeviceWidget.Device.Write("EnableFCFVerification", "3");
                timer = new HiPerfTimer();
                timer.Start(300000);
                completed = false;
                while (!timer.IsExpired)
                {
                    if (_DeviceWidget.Device.ReadValue<string>("EnableFCFVerification") == "0")
                    {
                        completed = true;
                        break;
                    }
                }
                if (!completed)
                {
                    throw new TimeoutException("Water calibration did not complete within the allowed time.");
                }
                pbar.UpdateProgressBarValue(100);
                // The success message is reached only when both stages read back "0" before their
                // timers expire.
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("MVInitializedSucussfully"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                pbar.Visible = false;
                steps.Visible = false;
            }
            catch (Exception exception)
            {
                // Every failure ends here, including timeouts and a missing progress bar; the user
                // is not told, and Execute has already returned true.
                log.Error("Exception Captured", exception);

            }

        }
        /// <summary>
        /// Execute Operation
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // Run finishes.
            Thread instance = new Thread(new ThreadStart(Run));
            instance.Start();
            return true;
        }
    }
}
