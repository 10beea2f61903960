/*
 * Drives the zero check verification screen. A cancel operation clears the verification flag on
 * the widget item and in the device settings. A start operation writes the start command and, on
 * rejection, resets the progress display and re-enables the widget. A timer-driven operation
 * disables the widget, sets the flag and ticks once a second, advancing the bar until the device
 * result is read; a false flag or lost communication stops it and restores the idle display.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System;
using System.Windows;
using ProLink.Controls;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using NLog;
using System.Windows.Controls;

namespace ProLink.DeviceUI
{
    public class ZeroCheckVerificationCancelOperation : OperationBase, IOperation
    {
        private readonly IDeviceWidget DeviceDataConfiguration;

        public ZeroCheckVerificationCancelOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
            DeviceDataConfiguration = deviceDataConfiguration;
        }

        public override bool Execute()
        {
            // This is the same widget item the countdown tick reads every second to decide whether
            // to go on.
            DeviceDataConfiguration.SetValue("ZeroCheckVerificationStatus", false);
            Device.ZeroVerificationSettings.ZeroVerificationStatus = false;
            return true;
        }
    }

    public class Gen5ZeroCheckVerificationOperation : OperationBase, IOperation
    {
        public Gen5ZeroCheckVerificationOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // Replaces the operation's widget with the zero check widget from the device context;
            // if none is found, nothing is written and success is still reported.
            _DeviceWidget = Device.Context.GetWidget("ZeroCheckVerificationPropertyGridWidget");
            if (_DeviceWidget != null)
            {
                // Equality with Good, not IsGood, decides here, so only that exact code counts as
                // started.
                if (Device.Write("StartZeroVerification", 1) == StatusCode.Good)
                {
                    return true;
                }
                else
                {
                    // Reset progress bar, update status styles and re-enable the widget

                    IProLinkStatusControl progressBarStatus = _DeviceWidget.GetControl("ZeroCheckProgressBarStatus") as IProLinkStatusControl;
                    (_DeviceWidget.GetControl("ZeroCheckProgressBar") as ProLinkProgressBar).UpdateProgressBarValue(0);
                    progressBarStatus.SetStatus("ZeroCheckReadytoRun");
                    (_DeviceWidget.GetControl("ZeroCheckStatus") as IProLinkStatusControl).SetStatus("ZeroCheckInfoState");
                    // After the reset the widget is usable again, and false tells the caller the
                    // start failed.
                    _DeviceWidget.PublishState("EnableState");
                    return false;
                }
            }
            return true;
        }
    }
    public class DynamicUpdationZeroCheckVerificationOperation : OperationBase, IOperation
    {
        /// <summary>
        /// A Windows Forms timer raises Tick through the message loop of the thread that started
        /// it.
        /// </summary>
        private readonly System.Windows.Forms.Timer _Timer = new System.Windows.Forms.Timer();
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private ProLinkProgressBar _ProLinkProgressBar;
        private IProLinkControl progressBar;

        public DynamicUpdationZeroCheckVerificationOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Used only as a countdown: it starts 21 seconds past DateTime's minimum and loses one
        /// second per tick.
        /// </summary>
        private DateTime dateTime;
        private int progress;

        public override bool Execute()
        {
            _DeviceWidget = Device.Context.GetWidget("ZeroCheckVerificationPropertyGridWidget");
            if (_DeviceWidget != null)
            {
                // Disables the widget and report viewing for the run; only the tick's finish or
                // abort paths re-enable the widget.
                _DeviceWidget.PublishState("DisableState");
                _DeviceWidget.PublishState("DisableViewReportState");
                progressBar = _DeviceWidget.GetControl("ZeroCheckProgressBar");
                _ProLinkProgressBar = (progressBar as ProLinkProgressBar);
               
                _ProLinkProgressBar.UpdateProgressBarValue(0);
                // Must be set before the timer starts, or the first tick would read false and take
                // the abort path.
                _DeviceWidget.SetValue("ZeroCheckVerificationStatus", true);
               

                progress = 0;

                try
                {
                    dateTime = new DateTime();
                    // new DateTime() is midnight of the minimum date, so Second starts at 21 and
                    // reaches 0 on the 21st tick, about 21 seconds after start.
                    dateTime = dateTime.AddSeconds(21);

                    _Timer.Interval = 1000;
                    // Removing before adding leaves one handler when Execute runs again on the
                    // same instance, so each tick runs the handler once.
                    _Timer.Tick -= _Timer_Tick;
                    _Timer.Tick += _Timer_Tick;
                    _Timer.Start();
                }
                catch (Exception ex)
                {
                    log.Error("Execute Exception occurred while starting zero verification", ex);
                }
            }
            return true;
        }

        protected override void Dispose(bool isDisposable)
        {
            if (_Timer != null)
            {
                // Detaching before disposing stops any further tick from running against this
                // operation.
                _Timer.Tick -= _Timer_Tick;
                _Timer.Dispose();
            }
        }

        void _Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                IProLinkStatusControl progressBarStatus = _DeviceWidget.GetControl("ZeroCheckProgressBarStatus") as IProLinkStatusControl;
                if (Convert.ToBoolean(_DeviceWidget.GetItem("ZeroCheckVerificationStatus").Value) && Device.DataSource.GetCommunicationStatus() == ProLink.Core.Client.CommunicationStatusEnum.Ok)
                {
                    if (progressBarStatus != null)
                    {
                        progressBarStatus.SetStatus("ZeroCheckProgress");
                    }
                    IProLinkStatusControl zeroCheckinfoStatus = _DeviceWidget.GetControl("ZeroCheckStatus") as IProLinkStatusControl;
                    zeroCheckinfoStatus.SetStatus("ZeroCheckProgressStateCP");

                    log.Info("Zero Check Operation Running . . .");
                    TimeSpan tSpan = new TimeSpan(0, 0, 1);
                    dateTime = dateTime.Subtract(tSpan);

                    // Tick n sets progress to 5n, so the bar reaches 100 at tick 20; the value 105
                    // on tick 21 is skipped by the check below, and the finish branch sets 100
                    // anyway.
                    progress += 5;
                    if (_ProLinkProgressBar.Value != 100)
                    {
                        _ProLinkProgressBar.UpdateProgressBarValue(progress);
                    }
                    if (dateTime.Second == 0)
                    {
                        _Timer.Stop();
                        _ProLinkProgressBar.UpdateProgressBarValue(100);
                        UpadateResult();
                        // In secure mode the widget is re-enabled only when the software revision
                        // is above 120; otherwise it stays disabled after the result is shown.
                        if (Device.IsFeatureEnabled("IsSecureModeEnabled"))
                        {
                            if (Device.Identity.SoftwareRevision > 120)
                            {
                                _DeviceWidget.PublishState("EnableState");
                            }
                        }
                        else
                        {
                            _DeviceWidget.PublishState("EnableState");
                        }
                    }
                }
                else
                {
                    try
                    {
                        _Timer.Stop();
                        // Only a Bad status shows the message; Invoke waits until it is dismissed,
                        // then the reset below runs. A cleared flag aborts with no message.
                        if (Device.DataSource.GetCommunicationStatus() == ProLink.Core.Client.CommunicationStatusEnum.Bad)
                        {
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => 
                            ProlinkMessageBox.Show(ResourceProvider.GetString("ZeroVerificationCommunicationLoss"),
                            ResourceProvider.GetString("ProLinkIII")
                            , MessageBoxButtons.Ok, MessageBoxImage.Information)));   
                        }                       
                        
                        IProLinkStatusControl statusControl = _DeviceWidget.GetControl("ZeroCheckStatus") as IProLinkStatusControl;
                        if (statusControl != null)
                        {
                            statusControl.SetStatus("ZeroCheckInfoState");
                        }
                        // Unlike the normal finish, an abort re-enables the widget whatever the
                        // secure mode.
                        _DeviceWidget.PublishState("EnableState");
                        _ProLinkProgressBar.UpdateProgressBarValue(0);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception captured while aborting zero verification", ex);
                    }
                }

            }
            catch (Exception ex)
            {
                log.Error("Exception captured in Timer Tick event", ex);
            }
        }
        /// <summary>
        /// Reads the device result once: codes 1, 2 and 3 show success, and any other value,
        /// including 0, shows failure.
        /// </summary>
        private void UpadateResult()
        {
            IProLinkStatusControl progressBarStatus = _DeviceWidget.GetControl("ZeroCheckProgressBarStatus") as IProLinkStatusControl;
            IProLinkStatusControl zeroCheckinfoStatus = _DeviceWidget.GetControl("ZeroCheckStatus") as IProLinkStatusControl;

            if (progressBarStatus != null)
            {
                progressBarStatus.SetStatus("ZeroCheckCompleted");
            }

            int result = Device.ReadValue<int>("ZeroVerificationResult");

            switch (result)
            {
                case 1:
                case 2:
                case 3:
                    zeroCheckinfoStatus.SetStatus("ZeroCheckSucess");
                    break;
                default:
                    zeroCheckinfoStatus.SetStatus("ZeroCheckfailure");
                    break;
            }

            _DeviceWidget.PublishState("DisableViewReportState");

        }
    }
}
