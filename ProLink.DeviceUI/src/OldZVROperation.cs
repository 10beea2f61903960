/*
 * Runs a zero verification on a flowmeter. Execute finds the zero-check widget, resets its
 * progress bar, sets the "ZeroCheckVerificationStatus" flag and starts a worker thread. That
 * thread switches an update rate of 100 or 2 to 20, then takes 100 DeltaT samples about 100 ms
 * apart into a shared array and running sum, and moves the progress bar as it goes; a cleared flag
 * or a Dispose call stops the run early. After a full run, ZeroCheckCalc works out the mean and
 * standard deviation, tests them against configured thresholds and the device's stored zero, and
 * sets the result status controls.
 */
using GALRAVIO.Device;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using ProLink.MessageBox;
using System;
using System.Threading;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows;
using ProLink.Core.Util;
using System.Text;
using NLog;

namespace ProLink.DeviceUI
{
    public class OldZVROperation : OperationBase, IOperation
    {
        #region Properties

        public BackgroundWorker Worker { get; set; }

        #endregion Properties

        #region Private Members

        private IDeviceWidget DeviceDataConfiguration = null;

        /// <summary>
        /// Number of samples per run. It is also the divisor for the mean and gives n-1 for the
        /// standard deviation, so it must stay in step with the fixed size of the sample arrays.
        /// </summary>
        private readonly int DELTA_T_MAX_VALUE = 100;

        /// <summary>
        /// DeltaT samples in microseconds, written by the worker thread and read afterwards by
        /// ZeroCheckCalc on the same thread.
        /// </summary>
        private readonly float[] array = new float[100];

        //Thread for Zero check operation
        private Thread thread;

        // HiPerf Timer
        private HiPerfTimer _Timer = new HiPerfTimer();

        //ProlinkProgress Bar
        private ProLink.Controls.ProLinkProgressBar _ProLinkProgressBar;

        //ProlinkProgress Bar
        private ProLink.Core.UI.IProLinkControl progressBar;

        //Staus control
        private IProLinkStatusControl _StatusControl = null;

        //Logger variable
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        //NLog Logger Name
        private readonly Logger logger = LogManager.GetLogger("ZeroVerification");

        /// <summary>
        /// Running total of the samples, reset at the start of each run and used by ZeroCheckCalc
        /// for the mean.
        /// </summary>
        private float SumofDelta_T;
        /// <summary>
        /// Set by Dispose and polled by the sampling loop and the DeltaT wait loop, which is the
        /// only way a run in progress is told to stop.
        /// </summary>
        private bool IsDisposed;

        #endregion Private Members

        #region Constructor

        public OldZVROperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
            DeviceDataConfiguration = deviceDataConfiguration;
        }

        /// <summary>
        /// Does not touch the worker thread; the thread notices IsDisposed at its next loop check
        /// and returns without calculating. With the timer cleared, GetDeltaTValue returns 0 at
        /// once.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {

            if (_Timer != null)
            {
                _Timer = null;
            }
            IsDisposed = true;
        }

        #endregion Constructor

        #region Public Operatations

        /// <summary>
        /// Returns true whether or not the widget was found or the thread started, because the real
        /// work runs on the thread. The status flag must be set to true before the thread starts,
        /// because the loop reads it at every step and would otherwise go straight to the abort
        /// branch.
        /// </summary>
        public override bool Execute()
        {
            IDeviceWidget deviceDataWizard = null;
            deviceDataWizard = Device.Context.GetWidget("ZeroCheckVerificationPropertyGridWidget");
            if (deviceDataWizard != null)
            {
                DeviceDataConfiguration = deviceDataWizard;
                progressBar = DeviceDataConfiguration.GetControl("ZeroCheckProgressBar");
                _ProLinkProgressBar = progressBar as ProLinkProgressBar;
                _ProLinkProgressBar.UpdateProgressBarValue(0);
                DeviceDataConfiguration.SetValue("ZeroCheckVerificationStatus", true);

                //Create thread and start progress bar
                try
                {

                    thread = new Thread(ZeroCheckProgressBarThread);
                    thread.Start();


                }
                catch (Exception exception)
                {
                    log.Error<Exception>("Execute Exception occurred", exception);
                }
            }
            return true;
        }

        //Zero  Check Progress bar thread.
        public void ZeroCheckProgressBarThread()
        {
            logger.Info("Zero Check Operation Started . . .");
            // The device-level flag stays true for the whole run and is cleared by the abort,
            // dispose and calculation paths.
            Device.ZeroVerificationSettings.ZeroVerificationStatus = true;
            bool updateRateChanged = false;

            //Check device current update rate, if it is 2 Hz (10Hz device) or 0.2 Hz (50Hz device) set to 20 Hz (normal rate)
            int currentRate = Device.ReadValue<int>("DSPBasicCalcUpdateRate", new OperationContext(IOPriority.BlockingMedium));
            // Special update rates are switched to 20 while sampling and restored to their
            // original value afterward.
            if ((currentRate == 100)||(currentRate == 2))
            {
                logger.Info("Device is running on special update mode, changing device mode to normal");
                // The original rate is kept in currentRate and written back when the run is
                // aborted, when it is disposed, or after sampling ends, just before calculation.
                Device.Write("DSPBasicCalcUpdateRate", 20);
                updateRateChanged = true;
            }

            //Set status message.
            _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckProgressBarStatus") as IProLinkStatusControl;
            _StatusControl.SetStatus("ZeroCheckProgress");
            _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckStatus") as IProLinkStatusControl;
            _StatusControl.SetStatus("ZeroCheckProgressStateCP");
            // Disables the widget's controls while sampling runs; they are enabled again by
            // "EnableState" on abort or at the end of ZeroCheckCalc.
            DeviceDataConfiguration.PublishState("DisableState");

            //Collect data samples
            float prevDeltaTValue = 0f;
            // Reset so that a second run on the same instance does not add to the previous total.
            SumofDelta_T = 0f;
            for (int i = 0; i < DELTA_T_MAX_VALUE; i++)
            {
                // Disposal is checked before every sample. The dispose branch restores the rate
                // and clears the device flag but leaves the UI unchanged.
                if (!IsDisposed )                
                {
                    // The widget flag works as a continue signal. Once it reads false (for example
                    // after the communication check below clears it), this and every later step
                    // take the abort branch.
                    DataItem item = DeviceDataConfiguration.GetItem("ZeroCheckVerificationStatus");
                    if ( (item != null) && Convert.ToBoolean(item.Value))
                    {
                        // Progress shows the sample index, 0 to 99. Only ZeroCheckCalc sets it to
                        // 100.
                        _ProLinkProgressBar.UpdateProgressBarValue(i);

                        try
                        {
                            // GetDeltaTValue waits until a reading differs from the previous
                            // sample, so each step normally records a fresh value. After a timeout
                            // it stores the last value it read.
                            array[i] = GetDeltaTValue(prevDeltaTValue);
                            prevDeltaTValue = array[i];
                            SumofDelta_T += array[i]; logger.Info("DeltaT[{0}] = {1}", i, array[i]);
                            // A failed link clears the widget flag, so the sample just taken still
                            // counts but the next step aborts.
                            if (Device != null && Device.DataSource != null && Device.DataSource.GetCommunicationStatus() == CommunicationState.Failed)
                            {
                                DeviceDataConfiguration.SetValue("ZeroCheckVerificationStatus", false);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed read is only logged; the loop still sleeps and goes on to
                            // the next index.
                            log.Error<Exception>("ZeroCheckProgressBarThread Exception occurred while reading DeltaT ", ex.InnerException);
                        }
                        // Paces sampling, so a full run takes at least about 10 seconds plus the
                        // read waits.
                        Thread.Sleep(100);
                    }
                    else
                    {
                        //Abort the ZVR Thread if the OK button is not pressd when the ZVR is running
                        thread.IsBackground = false;
                        try
                        {
                            //Inform user ZVR is running and is aborted because he navigated from the screen
                            if (DeviceDataConfiguration.Context.GetWidget(DeviceDataConfiguration.Definition.Name) != null)
                            {
                                // This code runs on the worker thread, so the message box goes
                                // through the application dispatcher. Invoke blocks here until the
                                // user closes it, and the box is shown only while the widget is
                                // still registered in the context.
                                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                                delegate()
                                {
                                    ProlinkMessageBox.Show(ResourceProvider.GetString("ZeroVerificationStoppedCommunicationLoss"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Asterisk);
                                }));
                            }
                            // Puts the UI back to its ready state: controls enabled, progress
                            // reset, and both status controls set to their idle messages.
                            DeviceDataConfiguration.PublishState("EnableState");
                            _ProLinkProgressBar.UpdateProgressBarValue(0);

                            _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckProgressBarStatus") as IProLinkStatusControl;
                            _StatusControl.SetStatus("ZeroCheckReadytoRun");
                            _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckStatus") as IProLinkStatusControl;
                            _StatusControl.SetStatus("ZeroCheckInfoState");
                            Device.ZeroVerificationSettings.ZeroVerificationStatus = false;
                            if (updateRateChanged)
                            {
                                try
                                {
                                    Device.Write("DSPBasicCalcUpdateRate", currentRate);
                                }
                                catch (Exception writeEx)
                                {
                                    log.Error<Exception>("ZeroCheckProgressBarThread Exception occurred while restoring update rate ", writeEx);
                                }
                            }
                            // Ends the thread without calculating a result.
                            return;
                        }
                        catch (Exception ex)
                        {
                            // If cleanup throws, the loop goes on to the next index and, with the
                            // flag still clear, tries the cleanup again. After the last index
                            // ZeroCheckCalc still runs if the run was not disposed.
                            log.Info<Exception>("Zero check Verication Thread is Aborted ", ex);
                        }
                    }

                }
                else
                {
                    if (updateRateChanged)
                    {
                        Device.Write("DSPBasicCalcUpdateRate", currentRate);
                    }
                    Device.ZeroVerificationSettings.ZeroVerificationStatus = false;
                    return;
                }
            }
           

            // The update rate is restored and results are calculated only if the run was not
            // disposed. A run disposed during sampling restores the rate before it returns.
            if (!IsDisposed)
            {
                if (updateRateChanged)
                {
                    Device.Write("DSPBasicCalcUpdateRate", currentRate);
                }

                // The calculation runs on the worker thread, after the update rate has been
                // restored.
                ZeroCheckCalc();
            }
        }

        //Zeroe Check Calculation
        public void ZeroCheckCalc()
        {            
            // Mean over all 100 slots; for example, a total of 250 gives an average of 2.5 usec.
            float sumofDeltaT = SumofDelta_T;      
            float deltaTAverage = sumofDeltaT / DELTA_T_MAX_VALUE;            
            logger.Info("DeltaT Total = {0} usec, DeltaT Average = {1} usec", sumofDeltaT, deltaTAverage);

            float[] variance = new float[100];
            float squaredSum = 0f;
            for (int i = 0; i < DELTA_T_MAX_VALUE; i++)
            {
                variance[i] = array[i] - deltaTAverage;
                squaredSum += variance[i] * variance[i];
            }            
            float deltaTStandardDeviation = 0f;
            // Sample standard deviation with divisor n-1 = 99; for example, a squared sum of 396
            // gives a variance of 4 and a deviation of 2.
            deltaTStandardDeviation = squaredSum / (DELTA_T_MAX_VALUE - 1);
            deltaTStandardDeviation = (float)Math.Sqrt(deltaTStandardDeviation);
            logger.Info("DeltaT Standared Deviation = {0} usec", deltaTStandardDeviation);
            float deltaTAverageThreshold = ProLinkSettings.ZeroCheck.DeltaTAverageThreshold;
            float currentZeroThreshold = ProLinkSettings.ZeroCheck.CurrentZeroThreshold;

            logger.Info("DeltaT Average Threshold = {0}, Current Threshold = {1}", deltaTAverageThreshold, currentZeroThreshold);
            // Rejects an average whose magnitude is above the threshold; with a threshold of 10,
            // averages of 12 and -12 both fail. This branch ends the run before the stored zero is
            // read.
            if (deltaTAverage > deltaTAverageThreshold || deltaTAverage < -deltaTAverageThreshold)
            {
              
                if (_ProLinkProgressBar != null)
                {
                    _ProLinkProgressBar.UpdateProgressBarValue(100);
                }

                // _StatusControl was set by the sampling thread, so this normally holds. The flags
                // are cleared only inside this block.
                if (_StatusControl != null)
                {

                    _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckProgressBarStatus") as IProLinkStatusControl;
                    _StatusControl.SetStatus("ZeroCheckCompleted");
                    _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckStatus") as IProLinkStatusControl;
                    _StatusControl.SetStatus("FailedToPerformZeroCheck");

                    DeviceDataConfiguration.EnableControl(_StatusControl);
                    DeviceDataConfiguration.PublishState("EnableState");
                    logger.Info("DeltaT Average is {0} > {1} or {0} < -{1}. The meter is showing too much flow and should not be zeroed. Please correct this condition and run zero check again!", deltaTAverage, deltaTAverageThreshold);
                    Device.ZeroVerificationSettings.ZeroVerificationStatus = false;
                    DeviceDataConfiguration.SetValue("ZeroCheckVerificationStatus", false);
                }
                return;
            }


            float freqTAverageZeroValue = 0f;
            object propertyValue = null;
            // The stored zero offset; a null or NaN value is treated as 0.
            Device.Read("FlowSignalOffsetAtZeroFlow", out propertyValue);
            if (propertyValue != null)
            {
                freqTAverageZeroValue = Convert.ToSingle(propertyValue);
            }

            if (float.IsNaN(freqTAverageZeroValue))
                freqTAverageZeroValue = 0f;

            logger.Info("Current Zero value = {0} usec", freqTAverageZeroValue);

            // Acceptance window around the stored zero; a zero of 1.0 with a threshold of 0.5
            // gives LSL 0.5 and USL 1.5.
            float lsl = freqTAverageZeroValue - currentZeroThreshold;
            float usl = freqTAverageZeroValue + currentZeroThreshold;
            logger.Info("LSL value = {0} usec", lsl);            
            logger.Info("USL value = {0} usec", usl);

            // 2 * SD / sqrt(100) is SD / 5, so an average of 2.5 with SD 2 gives t-low 2.1 and
            // t-high 2.9.
            float tLow = deltaTAverage - (2*deltaTStandardDeviation/(float)Math.Sqrt(DELTA_T_MAX_VALUE));
            float tHigh = deltaTAverage + (2 * deltaTStandardDeviation / (float)Math.Sqrt(DELTA_T_MAX_VALUE));
            logger.Info("t-low value = {0} usec", tLow);            
            logger.Info("t-high value = {0} usec", tHigh);            

            bool IsZVRSuccess = true;
            bool IsZVRInconclusiveUpperLimit = false;
            bool IsZVRInconclusiveLowerLimit = false;

            // Success needs the interval to overlap the window. In the example above, t-low 2.1 is
            // above USL 1.5, so the upper-limit case is set. For lsl <= usl the two cases cannot
            // both hold.
            if (tHigh < lsl)
            {
                IsZVRSuccess = false;
                IsZVRInconclusiveLowerLimit = true;
            }

            if (tLow > usl)
            {
                IsZVRSuccess = false;
                IsZVRInconclusiveUpperLimit = true;
            }

            _ProLinkProgressBar.UpdateProgressBarValue(100);

            _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckProgressBarStatus") as IProLinkStatusControl;
            if (_StatusControl == null)
                return;

            _StatusControl.SetStatus("ZeroCheckCompleted");

            // Success is false exactly when one of the limit flags is set, so only one of the two
            // status blocks below runs. The status keys are used as written; the log message
            // beside each block states that outcome.
            if (IsZVRSuccess)
            {
                _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckStatus") as IProLinkStatusControl;

                _StatusControl.SetStatus("ZeroCheckfailure");
                DeviceDataConfiguration.EnableControl(_StatusControl);               
                logger.Info("Under these operating conditions, you do not need to zero the flowmeter!");
            }


            if (IsZVRInconclusiveUpperLimit || IsZVRInconclusiveLowerLimit)
            {               
                _StatusControl = DeviceDataConfiguration.GetControl("ZeroCheckStatus") as IProLinkStatusControl;
                _StatusControl.SetStatus("ZeroCheckSucess");
                DeviceDataConfiguration.EnableControl(_StatusControl);                
                logger.Info("The Zero Verification procedure failed. Confirm that the sensor is completely blocked in, that flow has stopped, and that the sensor is completely full of process fluid.");
            }
            // Ends the run: controls are enabled again and both the device flag and the widget
            // flag are cleared.
            DeviceDataConfiguration.PublishState("EnableState");
            logger.Info("Zero Check Operation Successfully Completed . . .");
            Device.ZeroVerificationSettings.ZeroVerificationStatus = false;
            DeviceDataConfiguration.SetValue("ZeroCheckVerificationStatus", false);
        }
        #region Private Operations
        /// <summary>
        /// Polls DeltaT until it differs from prevDeltaTValue, the timer started with 3000 runs
        /// out, or the run is disposed. Readings are scaled by 1,000,000 to match the usec units in
        /// the logs, so 0.0000025 becomes 2.5. NaN becomes 0. The result is the last value read, or
        /// 0 if none was read or the timer is gone. Because the first call passes 0, it returns as
        /// soon as a nonzero reading arrives.
        /// </summary>
        private float GetDeltaTValue(float prevDeltaTValue)
        {
            float deltaTValue = 0f;
            if (_Timer != null)
            {
                _Timer.Start(3000);
                while (!IsDisposed && !_Timer.IsExpired)
                {

                    object propertyValue = null;

                    Device.Read("DeltaT", new OperationContext(IOPriority.BlockingMedium),out propertyValue);

                    if (propertyValue != null)
                    {
                        deltaTValue = Convert.ToSingle(propertyValue);
                        if (float.IsNaN(deltaTValue))
                        {
                            deltaTValue = 0f;
                        }
                        else
                        {
                            deltaTValue *= 1000000f;
                        }
                    }
                    if (deltaTValue != prevDeltaTValue)
                    {
                        break;
                    }
                }
            }
            return deltaTValue;
        }

        #endregion Private Operations

        #endregion Public Operatations
    }
}
