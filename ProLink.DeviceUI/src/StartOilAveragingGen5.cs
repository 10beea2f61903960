/*
 * Starts an oil density averaging measurement on the device and watches it on a BackgroundWorker
 * until the device reports completion. Execute writes the start command, sleeps one second on the
 * calling thread and launches the worker. The worker polls the completion flag and updates the
 * named status controls. On completion it either accepts the result or, when the deviation limit
 * was exceeded, asks the user and writes the abort command if they decline. The worker then calls
 * StopThread on itself.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// StartOilAveragingGen5
    /// </summary>
    public class StartOilAveragingGen5 : OperationBase, IOperation
    {
        #region Private Member
        private StatusCode statusCode;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created by each successful Execute and set to null by StopThread.
        /// </summary>
        private BackgroundWorker DDStartStop;
        private readonly object value = 1;

        #endregion
        public StartOilAveragingGen5(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        #region Public Method
        /// <summary>
        /// Execute a start operation.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            statusCode = Device.Write("StartOilDensityDetMeas", value);

            if (StatusCode.IsGood(statusCode))
            {
                System.Threading.Thread.Sleep(1000);

                DDStartStop = new BackgroundWorker()
                {
                    WorkerSupportsCancellation = true
                };

                DDStartStop.DoWork += new DoWorkEventHandler(DDStartStop_DoWork);
                // Execute returns true as soon as the worker starts, not when averaging ends. The
                // outcome appears only through the status controls and published states.
                DDStartStop.RunWorkerAsync();

            }
            else
            {
                log.Error("StartOilAveragingGen5 :: Execute() : Fail to Perform - Start Averaging Operation");
                return false;
            }

            return true;
        }

        public void StopThread()
        {
            if (DDStartStop != null)
            {
                DDStartStop.DoWork -= new DoWorkEventHandler(DDStartStop_DoWork);
                // CancelAsync only raises a request flag. The polling loop does not read
                // CancellationPending, so it ends only when the device reports completion.
                DDStartStop.CancelAsync();
                DDStartStop.Dispose();
                DDStartStop = null;
            }
        } 
        
        public void DDStartStop_DoWork(object sender, DoWorkEventArgs e)
        {
            DDStartorStopThread();
        }

        public void DDStartorStopThread()
        {

            double maximumDeviationValue;
            bool isCompleted = false;
            

            // Hides the completed and stopped indicators left by an earlier run before publishing
            // "StartOil".
            ShoworHideDisplayStatus("DDAveragingCompleted", "DDCompleted", false);
            ShoworHideDisplayStatus("DDAveragingStopped", "DDStopped", false);
            _DeviceWidget.PublishState("StartOil");

            // Each pass shows the running status again and reads the completion flag straight
            // away, with no pause between reads.
            while (!isCompleted)
            {
                ShoworHideDisplayStatus("DDAveragingRunning", "DDRunning", true);

                isCompleted = Device.ReadValue<bool>("DensityOperationComplete");

                if (isCompleted)
                {

                    bool isThresholdExceedStatus = Device.ReadValue<bool>("DeviationLimitExceeded");

                    maximumDeviationValue = Convert.ToDouble(Device.ReadValue<float>("ObservedMaximumDeviation"));

                    // The text ".0%" is appended to the number's default text, so a deviation of 3
                    // becomes "3.0%".
                    string driveGainValue = string.Format(maximumDeviationValue.ToString() + ".0%");

                    if (isThresholdExceedStatus)
                    {
                        // The dialog runs on the UI thread through the application dispatcher.
                        // Invoke blocks this worker until the user answers.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                        {
                            MessageBoxResults result = ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("NOC_DriveGainLimitExceeded_Description"), driveGainValue), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning);
                            if (result == MessageBoxResults.Yes || result == MessageBoxResults.OK)
                            {
                                ShoworHideDisplayStatus("DDAveragingRunning", "DDRunning", false);
                                ShoworHideDisplayStatus("DDAveragingCompleted", "DDCompleted", true);
                            }
                            else
                            {
                                statusCode = Device.Write("AbortOilDensityDetMeas", value);
                                _DeviceWidget.PublishState("StopOil");

                                ShoworHideDisplayStatus("DDAveragingRunning", "DDRunning", false);
                                ShoworHideDisplayStatus("DDAveragingStopped", "DDStopped", true);
                            }
                        });
                    }
                    else
                    {
                        // Within the limit, the result is accepted without asking.
                        _DeviceWidget.PublishState("StopOil");

                        ShoworHideDisplayStatus("DDAveragingRunning", "DDRunning", false);
                        ShoworHideDisplayStatus("DDAveragingCompleted", "DDCompleted", true);
                    }
                    // Runs inside the worker's own DoWork. It unhooks and disposes the worker
                    // while this handler is still running, and the loop then exits because
                    // isCompleted is true.
                    StopThread();
                }
            }
        }

        /// <summary>
        /// Looks up a status control on the widget by name and skips it silently when it is missing
        /// or is not an IProLinkStatusControl. Enabling shows the control and sets its status item;
        /// disabling only hides it.
        /// </summary>
        private void ShoworHideDisplayStatus(string StatusControl, string itemName, bool isEnable)
        {
            IProLinkStatusControl ddStatusrunOil;

            if ((ddStatusrunOil = _DeviceWidget.GetControl(StatusControl) as IProLinkStatusControl) != null)
            {

                if (isEnable)
                {
                    ddStatusrunOil.Visible = true;
                    ddStatusrunOil.SetStatus(itemName);
                }
                else
                {
                    ddStatusrunOil.Visible = false;
                }

            }
        }
        #endregion
    }
}
