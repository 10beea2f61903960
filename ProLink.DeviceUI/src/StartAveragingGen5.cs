/*
 * Starts water density averaging and then follows it on a background worker until the device
 * reports completion. Execute writes 1 to StartWaterDensityDetMeas, blocks for one second, and
 * starts the worker. The worker polls DensityOperationComplete while updating status indicators.
 * It then accepts the average by writing AvgWaterDensityatReference, or aborts with
 * AbortWaterDensityDetMeas if the deviation limit was exceeded and the user declines. The
 * statusCode field holds the latest write result, and StopThread tears the worker down once a
 * result is handled.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System.Windows;
using ProLink.MessageBox;
using NLog;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;


namespace ProLink.DeviceUI
{
    public class StartAveragingGen5 : OperationBase
    {
        /// <summary>
        /// Latest write status. It is assigned by Execute, by the worker thread, and inside the
        /// UI-thread callback.
        /// </summary>
        StatusCode statusCode;
        readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created on each successful start and set back to null by StopThread.
        /// </summary>
        BackgroundWorker DDStartStop;
        /// <summary>
        /// Boxed integer 1, used as the trigger value for every command this class writes.
        /// </summary>
        readonly object value = 0x01;
        #region "Constructor"
        public StartAveragingGen5(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion

        public override bool Execute()
        {
            statusCode = this.Device.Write("StartWaterDensityDetMeas", value);
            // The worker is started only when the start command is accepted; otherwise Execute
            // logs and returns false.
            if (StatusCode.IsGood(statusCode))
            {
                // Blocks the caller for 1000 ms before the worker begins polling.
                System.Threading.Thread.Sleep(1000);
                // WorkerSupportsCancellation must be true, or CancelAsync in StopThread would
                // throw InvalidOperationException.
                DDStartStop = new BackgroundWorker { WorkerSupportsCancellation = true };
                DDStartStop.DoWork += new DoWorkEventHandler(DDStartStop_DoWork);
                DDStartStop.RunWorkerAsync();
            }
            else
            {
                log.Error("Fail to Perform - Start Averaging Operation");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unhooks the handler, requests cancellation, disposes the worker and clears the field;
        /// after that, another call does nothing. The polling loop does not read
        /// CancellationPending, so it ends through its completed flag rather than through this
        /// request.
        /// </summary>
        public void StopThread()
        {
            if (DDStartStop != null)
            {
                DDStartStop.DoWork -= new DoWorkEventHandler(DDStartStop_DoWork);
                DDStartStop.CancelAsync();
                DDStartStop.Dispose();
                DDStartStop = null;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread supplied by the BackgroundWorker and hands off to the
        /// polling loop.
        /// </summary>
        public void DDStartStop_DoWork(object sender, DoWorkEventArgs e)
        {
            DDStartorStopThread();
        }

        /// <summary>
        /// Hides the completed and stopped indicators and publishes StartAvg. It then reads
        /// DensityOperationComplete repeatedly, with no wait between reads, showing the running
        /// indicator on each pass. Once complete, it reads DeviationLimitExceeded and
        /// ObservedMaximumDeviation and takes one of two paths.
        /// </summary>
        public void DDStartorStopThread()
        {
            ShoworHideDisplayStatus("DDAveragingCompleted", "DDCompleted", false);
            ShoworHideDisplayStatus("DDAveragingStopped", "DDStopped", false);
            float ObservedMaximumDeviation;
            bool completed = false;
            _DeviceWidget.PublishState("StartAvg");
            while (!completed)
            {
                ShoworHideDisplayStatus("DDAveragingRunning", "DDRunning", true);
                completed = Device.ReadValue<bool>("DensityOperationComplete");
                if (completed)
                {
                    bool deviationLimitExceeded = Device.ReadValue<bool>("DeviationLimitExceeded");
                    ObservedMaximumDeviation = Device.ReadValue<float>("ObservedMaximumDeviation");
                    // The deviation text is built by appending ".0%" to the float's default
                    // string. For example, a deviation of 3 becomes "3.0%".
                    string driveGainValue = string.Format(ObservedMaximumDeviation.ToString() + ".0%");

                    if (deviationLimitExceeded)
                    {
                        // Invoke runs the prompt on the UI thread and blocks the worker until the
                        // user answers. So the StopThread call below runs only after the chosen
                        // write has finished.
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new System.Action(
                            delegate()
                            {

                                MessageBoxResults result = ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("NOC_DriveGainLimitExceeded_Description"), driveGainValue), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
                                // The box is Yes/No; OK is also treated as acceptance.
                                if (result == MessageBoxResults.Yes || result == MessageBoxResults.OK)
                                {
                                    statusCode = this.Device.Write("AvgWaterDensityatReference", value);
                                    ShoworHideDisplayStatus("DDAveragingRunning", "DDRunning", false);
                                    if (StatusCode.IsGood(statusCode))
                                    {
                                        ShoworHideDisplayStatus("DDAveragingCompleted", "DDCompleted", true);
                                    }
                                    else
                                    {
                                        log.Error("Fail to Perform - Average Water Density at Reference Operation");
                                        ShoworHideDisplayStatus("DDAveragingStopped", "DDStopped", true);
                                    }
                                }
                                else
                                {
                                    // Declining aborts the measurement and publishes Stop. The
                                    // abort's status is stored but not checked, and the stopped
                                    // indicator is shown either way.
                                    statusCode = this.Device.Write("AbortWaterDensityDetMeas", value);
                                    _DeviceWidget.PublishState("Stop");
                                    ShoworHideDisplayStatus("DDAveragingRunning", "DDRunning", false);
                                    ShoworHideDisplayStatus("DDAveragingStopped", "DDStopped", true);
                                }
                            }
                            )
                        );
                    }
                    else
                    {
                        // When the limit was not exceeded, the average is accepted without asking
                        // the user.
                        statusCode = this.Device.Write("AvgWaterDensityatReference", value);
                        _DeviceWidget.PublishState("Stop");
                        ShoworHideDisplayStatus("DDAveragingRunning", "DDRunning", false);
                        if (StatusCode.IsGood(statusCode))
                        {
                            ShoworHideDisplayStatus("DDAveragingCompleted", "DDCompleted", true);
                        }
                        else
                        {
                            log.Error("Fail to Perform - Average Water Density at Reference Operation");
                            ShoworHideDisplayStatus("DDAveragingStopped", "DDStopped", true);
                        }
                    }
                    // StopThread runs on the worker itself. Since completed is true, the loop
                    // exits after this pass.
                    StopThread();
                }
            }
        }

        /// <summary>
        /// Looks up a status control by name. A missing control, or one that does not implement
        /// IProLinkStatusControl, is ignored. Showing also sets the displayed status to itemName;
        /// hiding leaves the status unchanged.
        /// </summary>
        private void ShoworHideDisplayStatus(string StatusControl, string itemName, bool isEnable)
        {
            IProLinkStatusControl statusControl = this._DeviceWidget.GetControl(StatusControl) as IProLinkStatusControl;
            if (statusControl != null)
            {
                if (isEnable)
                {
                    statusControl.Visible = isEnable;
                    statusControl.SetStatus(itemName);
                }
                else
                    statusControl.Visible = isEnable;
            }
        }

    }

}
