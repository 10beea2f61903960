using System;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core;
using System.Threading;
using ProLink.Controls;
using ProLink.MessageBox;
using System.Windows;
using ProLink.Core.UI;
using System.Windows.Threading;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Description: Widget Mediator class for the installation checker procedure step.
    /// </summary>


    public class DisplayProcedureTextMediator : WidgetMediatorBase
    {
        #region Constructor

        /// <summary>
        /// Mediator for the installation checker procedure step. It picks the flow or no-flow
        /// instructions and follows a running check.
        /// </summary>
        public DisplayProcedureTextMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }
        #endregion

        #region Member variables
        /// <summary>
        /// Polling continues while this is true; BeforeCloseWidget clears it so the thread stops
        /// when the wizard closes.
        /// </summary>
        bool CanLoop;
        #endregion
        /// <summary>
        /// called after the page is changed to the next
        /// </summary>
        /// <remarks>Invoked after the next page is shown.</remarks>
        public override void OnNext()
        {
            base.OnNext();
            Widget widget = _DeviceWidget.Widget as Widget;
            IDeviceWidget InstallationCheckerwidget = Device.Context.GetWidget("MCInstallationChecker");
            //when flowpresent == trrue show zero stable / install stable if flow present fail show No flow present
            if (InstallationCheckerwidget != null && widget != null)
            {
                IProLinkControl flowPresentProcedure = _DeviceWidget.GetControl("FlowPresentProcedure");
                IProLinkControl noFlowPresentProcedure = _DeviceWidget.GetControl("NoFlowPresentProcedure");
                if (flowPresentProcedure != null && noFlowPresentProcedure != null)
                {
                    DataItem flowPresent = InstallationCheckerwidget.GetItem("FlowPresent");
                    // A null item or null value counts as flow present, so only an explicit false
                    // shows the no-flow procedure.
                    if (flowPresent != null && flowPresent.Value != null && !Convert.ToBoolean(flowPresent.Value))
                    {
                        flowPresentProcedure.Visible = false;
                        noFlowPresentProcedure.Visible = true;
                        widget.SetHeaderLabel("InstallationCheckerStep2NoFlow");
                    }
                    else
                    {
                        flowPresentProcedure.Visible = true;
                        noFlowPresentProcedure.Visible = false;
                        widget.SetHeaderLabel("InstallationCheckerStep2Flow");
                    }
                }
            }

            // Polling starts only if the device reports that a flow or no-flow check is active.
            if (Device.ReadValue<bool>("FlowInstallationChecker") || Device.ReadValue<bool>("NoFlowInstallationChecker"))
            {
                Thread InstallStatus = new Thread(new ThreadStart(StartInstallChecking));
                InstallStatus.IsBackground = true;
                InstallStatus.Start();
            }
        }

        /// <summary>
        /// Stops the polling loop before the widget closes.
        /// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            this.CanLoop = false;
        }
        /// <summary>
        /// Same polling sequence as InstallCheckingOperation, but progress values are rounded
        /// instead of truncated.
        /// </summary>
        private void StartInstallChecking()
        {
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
                IProLinkControl InstallationNoteControl = _DeviceWidget.GetControl("InstallationNote");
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
                            // Closing, Start and the navigation buttons are locked for the
                            // duration of the check.
                            widget.EnableCloseWidget = false;
                            widget.SetStartButtonState(false, "Start");
                            ImageStateGridControlRunningStatus.Visible = false;
                            widget.SetButtonState(false, false, false);
                            ZeroStack.Visible = false;
                            InstallStack.Visible = false;
                            StplProgress.Visible = true;
                            InstallationStatusControl.Visible = true;
                            progressBarControl.Visible = true;
                            var dispatcher = Application.Current.Dispatcher;
                            dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                            {
                                //When FlowSim is enabled the correct message should be displayed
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

                            CanLoop = true;
                            // The counter lets a zero first read end the loop when no check is
                            // running.
                            int counter = 0;

                            //Install check start then click the next button, mode register wrong.
                            //Somehow reading a parameter that is not configured by the meter crashes
                            //Transmitter. To avoid this problems, we disable the NEXT button during install check. 
                            while (CanLoop )
                            {
                                double ProgressBarValue = 1;
                                ProgressBarValue = _DeviceWidget.Device.ReadValue<float>("VerifyInstallationStatus");

                                if (ProgressBarValue == 0 && counter == 0)
                                {
                                    CanLoop=false;
                                }
                                counter++;

                                // At 100 the running state decides the outcome; an unlisted state
                                // keeps the loop polling.
                                if (ProgressBarValue == 100)
                                {
                                    //Process is already finished 
                                    InstallationStatusControl.Visible = false;
                                    progressBarControl.UpdateProgressBarDoubleValue(ProgressBarValue);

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
                                    //change for evt1, the DDs returning the value increasing by 1 instead of percent
                                    //Must use INT now
                                    int  result = Convert.ToInt32(ProgressBarValue);
                                    if (result < 1)
                                    {
                                        result = 1;
                                    }

                                    progressBarControl.UpdateProgressBarValue(result);
                                }
                                

                                // On exit, the progress bar is hidden, the note is cleared and the
                                // wizard buttons are restored.
                                if (!CanLoop)
                                {
                                    //Operation when the Wizard is finished
                                    progressBarControl.Visible = false;
                                    dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                                    {
                                        //When FlowSim is enabled the correct message should be displayed
                                        verifyNote.Text = string.Empty;
                                    }));
                                    widget.SetButtonState(true, false, true);
                                    widget.SetStartButtonState(true, "Start");
                                    break;
                                }
                            }
                        }
                        // This runs even when the control checks above failed, as long as the
                        // wizard widget exists.
                        if (widget != null)
                        {
                            widget.EnableCloseWidget = true;
                        }
                    }
                }
            }//controls cannot be null
        }

        /// <summary>
        /// called after the back button is pressed
        /// </summary>
        /// <remarks>Invoked after the new screen is shown</remarks>
        public override void OnBack()
        {
            // The progress bar stays hidden when going back, so it does not show a stale check.
            base.OnBack();
            IProLinkControl StplProgress = _DeviceWidget.GetControl("StplProgressBar");
            if (StplProgress != null)
            {
                StplProgress.Visible = false;
            }
        }

        /// <summary>
        /// Invoked with the tag value is changed
        /// </summary>
        /// <param name="eventArgs">event</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
        }


    }
}
