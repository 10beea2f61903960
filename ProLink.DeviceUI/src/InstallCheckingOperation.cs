using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using System.Windows;
using ProLink.MessageBox;
using System.Threading;
using System.Windows.Threading;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation that starts the installation check on the device and follows its progress on a
    /// background thread.
    /// </summary>
    public class InstallCheckingOperation : OperationBase
    {
        /// <summary>
        /// The polling loop runs while this is true; Dispose clears it so the background thread
        /// ends at the next check.
        /// </summary>
        bool CanLoop = true;

        public InstallCheckingOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }
        /// <summary>
        /// Returns false only when the user declines the mode 8 warning; a failed start write still
        /// returns true.
        /// </summary>
        public override bool Execute()
        {
            string parameterName;
            IDeviceWidget InstallationCheckerwidget = Device.Context.GetWidget("MCInstallationChecker");
            if (InstallationCheckerwidget != null)
            {
                DataItem flowPresent = InstallationCheckerwidget.GetItem("FlowPresent");
                // Only an explicit false FlowPresent selects the no-flow check; a null value is
                // treated as flow present.
                if (flowPresent.Value != null && !Convert.ToBoolean(flowPresent.Value))
                {
                    parameterName = "NoFlowInstallationChecker";
                }
                else
                {
                    if (IsMode8())
                    {
                        var result = ProlinkMessageBox.Show(_DeviceWidget.Device.ResourceProvider.GetString("WarningMode8Msg"), _DeviceWidget.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning);
                        // Closing the warning box without an answer is handled the same as No.
                        if (result == MessageBoxResults.No || result == MessageBoxResults.Unspecified)
                            return false;
                    }

                    parameterName = "FlowInstallationChecker";
                }

                // Polling starts only if the device accepted the start command.
                if (StatusCode.IsGood(_DeviceWidget.Device.Write(parameterName, true)))
                {
                    Thread InstallStatus = new Thread(new ThreadStart(StartInstallChecking));
                    // As a background thread it does not keep the process alive on exit.
                    InstallStatus.IsBackground = true;
                    InstallStatus.Start();
                }
            }
            return true;
        }

        private bool IsMode8()
        {
            bool isMode8 = false;
            float lpoMeterFactor = 0, rpoMeterFactor = 0;

            lpoMeterFactor = _DeviceWidget.Device.ReadValue<float>("SMVLPOMeterFactor");
            rpoMeterFactor = _DeviceWidget.Device.ReadValue<float>("SMVRPOMeterFactor");

            // Both meter factors exactly 1 are what identify mode 8 here.
            if (lpoMeterFactor == 1 && rpoMeterFactor == 1)
                isMode8 = true;

            return isMode8;
        }



        protected override void Dispose(bool isDisposable)
        {
            // Clearing the flag first lets a running poll loop exit at its next check.
            this.CanLoop = false;
            base.Dispose(isDisposable);
        }
        /// <summary>
        /// Runs off the UI thread. Every needed control must exist or nothing is done, and the
        /// wizard stays locked until the loop ends.
        /// </summary>
        private void StartInstallChecking()
        {
            IProLinkControl InstallationNoteControl = _DeviceWidget.GetControl("InstallationNote");
            IProLinkControl RunningStatusControl = _DeviceWidget.GetControl("RunningStatus");
            IProLinkControl ProgressBarControl = _DeviceWidget.GetControl("CheckProgressBar");
            IProLinkControl InstallationStatus = _DeviceWidget.GetControl("InstallationStatus");
            IProLinkControl StplProgress = _DeviceWidget.GetControl("StplProgressBar");
            IProLinkControl scheduledMsg = _DeviceWidget.GetControl("ScheduledMsg");

            IProLinkControl ZeroStack = _DeviceWidget.GetControl("ZeroUnstableStack");
            IProLinkControl InstallStack = _DeviceWidget.GetControl("InstallationUnstableStack");

            if (ProgressBarControl != null && InstallationStatus != null)
            {
                ProLinkProgressBar progressBarControl = ProgressBarControl as ProLinkProgressBar;
                ProLinkStaticTextBlock InstallationStatusControl = InstallationStatus as ProLinkStaticTextBlock;
                ProLinkImageStateGrid ImageStateGridControlRunningStatus = null;
                ProLinkStaticTextBlock verifyNote = InstallationNoteControl as ProLinkStaticTextBlock;

                //clicking Zero button during installation verification causes Pro-Link error, requires restart
                //Clicking a widget quickly (any widget) will control a use case exception and stop all UI flow
                //To avoid this we a neew extra status controlsica we always know what is the exact state 
                if (RunningStatusControl != null)
                {
                    ImageStateGridControlRunningStatus = RunningStatusControl as ProLinkImageStateGrid;
                }                

                if (StplProgress != null && ZeroStack != null && ImageStateGridControlRunningStatus != null && progressBarControl != null && InstallationStatusControl != null && InstallStack!=null)
                {
                    IDeviceWidget InstallationVerifyWizardScreenWidget = Device.Context.GetWidget("InstallationVerifyWizardScreen");
                    if (InstallationVerifyWizardScreenWidget != null)
                    {
                        WizardWidget widget = InstallationVerifyWizardScreenWidget.Widget as WizardWidget;
                        if (widget != null)
                        {
                            // Closing, Start and the navigation buttons are disabled so the user
                            // cannot interrupt the check.
                            widget.EnableCloseWidget = false;
                            widget.SetStartButtonState(false, "Start");
                            ImageStateGridControlRunningStatus.Visible = false;
                            widget.SetButtonState(false, false, false);
                            ZeroStack.Visible = false;
                            InstallStack.Visible = false;
                            StplProgress.Visible = true;
                            InstallationStatusControl.Visible = true;
                            progressBarControl.Visible = true;
                            //When FlowSim is enabled the correct message should be displayed
                            var dispatcher = Application.Current.Dispatcher;
                            dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                            {
                                verifyNote.Text = _DeviceWidget.ResourceProvider.GetString("WithFlowDescription");
                            }));
                            
                            if (scheduledMsg != null)
                            {
                                scheduledMsg.Visible = false;
                            }
                            //Display the status bar with intial value
                            progressBarControl.UpdateProgressBarValue(1);

                            //Note: to change to register read to have quick code execution but for now two second response time
                            //to avoid miss reads

                            //Note: for the evt1 we will keep the two seconds delay, I discovered that
                            //the reads are faster but we don't have time to make accurate flow on the UI
                            //plus the hart command is not designed for multiple reads of different parameters
                            Thread.Sleep(2000);

                            // The counter lets a zero progress value stop the loop only on the
                            // first read, when no check was actually running.
                            int counter = 0;

                            //***** Variable declared above
                            CanLoop = true;

                            //Install check start then click the next button, mode register wrong.
                            //Somehow reading a parameter that is not configured by the meter crashes
                            //Transmitter. To avoid this problems, we disable the NEXT button during install check. 

                            while (CanLoop )
                            {
                                double ProgressBarValue = 1;
                                // The value is a 0 to 100 progress figure from the device; 100
                                // means finished.
                                ProgressBarValue = _DeviceWidget.Device.ReadValue<float>("VerifyInstallationStatus");

                                if (ProgressBarValue == 0 && counter == 0)
                                {
                                    CanLoop=false;
                                }
                                counter++;

                                if (ProgressBarValue == 100)
                                {
                                    //Process is already finished 
                                    InstallationStatusControl.Visible = false;
                                    progressBarControl.UpdateProgressBarDoubleValue(ProgressBarValue);

                                    // Any running state other than these four leaves CanLoop set,
                                    // so after 100 the loop keeps polling.
                                    switch (_DeviceWidget.Device.ReadValue<ushort>("RunningState"))
                                    {
                                        case (ushort)EnumGUI.EnumRunningState.SUCCESS:
                                            ImageStateGridControlRunningStatus.Visible = true;
                                            //Invoke on the UI thread, this is not safe ... but the configuration is
                                            //using an asyn version, losing all buffer and thus generating many "waiting" 
                                            dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                                            {
                                                ImageStateGridControlRunningStatus.SetStatus("InstallationPass");
                                                //Enable Scheduled messagebox
                                                MessageBoxResults result = ProlinkMessageBox.Show(_DeviceWidget.Device.ResourceProvider.GetString("EnablescheduleMessage"), _DeviceWidget.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);
                                                if (result == MessageBoxResults.Yes)
                                                {
                                                    //Write default value for Scheduled Interval
                                                    if (StatusCode.IsGood(_DeviceWidget.Device.Write("FCFVTimer_TimeBetweenEachRun", 720)))
                                                    {
                                                        if (scheduledMsg != null)
                                                        {
                                                            scheduledMsg.Visible = true;
                                                        }
                                                    }
                                                }
                                            }));
                                            //Force stop the loop
                                            CanLoop = false;
                                            break;
                                        case (ushort)EnumGUI.EnumRunningState.RUNNING_ERROR:
                                            ImageStateGridControlRunningStatus.Visible = true;
                                            ImageStateGridControlRunningStatus.SetStatus("InstallationFail");
                                            //Force stop the loop
                                            CanLoop = false;
                                            break;
                                        case (ushort)EnumGUI.EnumRunningState.FAILEDINSTALLATIONPERMINENT:
                                            InstallStack.Visible = true;
                                            //Force stop the loop
                                            CanLoop = false;
                                            break;
                                        case (ushort)EnumGUI.EnumRunningState.FAILEDUNSTABLEZERO:
                                            ZeroStack.Visible = true;
                                            //Force stop the loop
                                            CanLoop = false;
                                            break;
                                    }
                                }
                                else
                                {
                                    // Fractions are truncated and values below 1 shown as 1, so
                                    // 0.6 shows 1 and 42.9 shows 42.
                                    double result = Math.Truncate(ProgressBarValue);
                                    if (result < 1)
                                    {
                                        result = 1;
                                    }

                                    //change for evt1, the DDs returning the value increasing by 1 instead of percent
                                    progressBarControl.UpdateProgressBarDoubleValue(result);
                                }


                                // Any exit path restores the wizard buttons and clears the note
                                // before leaving.
                                if (!CanLoop)
                                {
                                    //Operation when the Wizard is finished
                                    progressBarControl.Visible = false;
                                    widget.SetButtonState(true, false, true);
                                    widget.SetStartButtonState(true, "Start");
                                    dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                                    {
                                        //When FlowSim is enabled the correct message should be displayed
                                        verifyNote.Text = string.Empty;
                                    }));                                    
                                    break;
                                }
                            }
                            // Closing is enabled again however the loop ended.
                            if (widget != null)
                            {
                                widget.EnableCloseWidget = true;
                            }
                        }
                    }
                }
            }//controls cannot be null
        }
    }
}
