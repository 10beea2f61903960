/*
 * Runs a meter verification reference-point (baseline) test from a wizard page and keeps the
 * page's controls in step with the test's state. Execute looks up the page controls and caches
 * them in fields. It writes the output behaviour picked by the radio buttons, enables verification
 * on the device and starts the view model. The view model is built with this instance, and the
 * IMVStartPage members with bodies (UpdateProgress, SetAlgorithmState, SetMVStateLabel,
 * MVCompleted, SetMVAbortStatus, ShowFailedMsg) update the page during and after a run. Those
 * members dereference the cached fields and the view model, so they depend on Execute having run
 * first. Each ending swaps the Abort button back to Run, re-enables the factory-value buttons and
 * unsubscribes the view model.
 */
using System;
using System.Text;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ProLink.MessageBox;
using ProLink.Core.UI;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// Acts both as the write operation that starts the test and as the page the view model talks
    /// to. Several interface members are empty or return fixed defaults, so only the members with
    /// bodies change the page.
    /// </summary>
    public class RunMeterVerificationReferencePointOperation : WriteHotItemsOperation, IOperation, IMVStartPage
    {
        #region == Member Variables ==
        /// <summary>
        /// Created once per operation instance and handed to the view model in Execute.
        /// </summary>
        private readonly MeterVerificationContext _dbContext = new MeterVerificationContext();
        /// <summary>
        /// Filled in Execute by looking the control up by name. Later callbacks use this field and
        /// the other cached control fields directly, without re-reading them.
        /// </summary>
        private ProLinkProgressBar _ProLinkProgressBar;
        private MVStartPageViewModel _mvViewModel;
        private LabelControl AlgorithmlabelControl;
        private LabelControl abortMessageCntrl;
        private ProlinkImageHyperlinkData Resultcontrol;
        private IProLinkControl _control;
        /// <summary>
        /// Holds -1 until Execute sets it. The value set there is stored in Device.MVMode and also
        /// written to EnableFCFVerification.
        /// </summary>
        private int mvValue = -1;
        /// <summary>
        /// Starts as Bad. If neither radio button is found or checked, no write happens and Execute
        /// stops before verification is enabled.
        /// </summary>
        StatusCode OutputTypeStatus = StatusCode.Bad;
        /// <summary>
        /// Only used by MVCompleted, which puts a green checkmark in this group box's header when
        /// it was found.
        /// </summary>
        private ProLinkGroupBoxLayout groupBoxUpdateHeader;
        #endregion
        #region == Constructors ==

        /// <summary>
        /// Only passes the widget to the base class; all control lookups wait until Execute.
        /// </summary>
        public RunMeterVerificationReferencePointOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        #endregion

        #region == WriteHotItemsOperation ==

        /// <summary>
        /// Returns true only when both the output-behaviour write and the EnableFCFVerification
        /// write report Good. Both false paths call RestoreStartControls so the page can be used
        /// again.
        /// </summary>
        public override bool Execute()
        {    
            // Closing is blocked from the start. It is re-enabled by the abort and completion
            // paths, and when the test cannot be started.
            SetCloseButtonState(false);
            //Hide Warning message
            _control = _DeviceWidget.GetControl("OutOfRangeMessage");
            if (_control != null)
            {
                _DeviceWidget.HideControl(_control);
            }
            var d = new MVDeviceData(Device);
            // The view model gets this operation, the shared context, the device context and a
            // device-data wrapper, and is kept for the later callbacks.
            _mvViewModel = new MVStartPageViewModel(this, _dbContext, Device.Context, d);
            if (_mvViewModel == null)
                return false;

            // Each control is fetched by name and cast with as, so a missing control, or one of
            // another type, leaves its field null.
            IProLinkControl baselinProgesscontrol = _DeviceWidget.GetControl("MVSinglePointBaselineProgress");
            if (baselinProgesscontrol != null)
                _ProLinkProgressBar = baselinProgesscontrol as ProLinkProgressBar;

            IProLinkControl groupBoxBaseLine = _DeviceWidget.GetControl("Step4FillSensorWidgetGrid");
            if (groupBoxBaseLine != null)
                groupBoxUpdateHeader = groupBoxBaseLine as ProLinkGroupBoxLayout;

            IProLinkControl alalgbaseState = _DeviceWidget.GetControl("SetAlgorithmState");
            if (alalgbaseState != null)
                AlgorithmlabelControl = alalgbaseState as LabelControl;

            IProLinkControl abortMessage = _DeviceWidget.GetControl("BaselineAbortMessage");
            if (abortMessage != null)
            {
                abortMessageCntrl = abortMessage as LabelControl;
                // Clears any abort message left over from an earlier run.
                abortMessageCntrl.Visible = false;
            }

            Resultcontrol = _DeviceWidget.GetControl("DataSaveControl") as ProlinkImageHyperlinkData;
            // Hides the result image that an earlier completed run may have shown.
            Resultcontrol.Visible = false;

            // Both radio buttons are disabled for the run, and the checked one sets
            // OutputStateDuringFCFV: HeldatLastValue writes 0, HeldatFault writes 1. The writes
            // follow array order, so HeldatFault's write would come last if both were checked.
            string[] radioButtons = { "HeldatLastValue", "HeldatFault" };

            foreach (var rBtnName in radioButtons)
            {
                IProLinkControl iprolinkRadiobtn = _DeviceWidget.GetControl(rBtnName);
                if (iprolinkRadiobtn != null)
                {
                    ProLinkRadioButton radiobtn = iprolinkRadiobtn as ProLinkRadioButton;
                    radiobtn.Enabled = false;
                    switch (radiobtn.Definition.Name)
                    {
                        case "HeldatLastValue":
                            if (radiobtn.IsChecked())
                            {
                                OutputTypeStatus = Device.Write("OutputStateDuringFCFV", 0);
                            }
                            break;
                        case "HeldatFault":
                            if (radiobtn.IsChecked())
                            {
                                OutputTypeStatus = Device.Write("OutputStateDuringFCFV", 1);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            
            // Bad here means the device rejected the write or no button was checked. Either way
            // the radio buttons and the close button are enabled again and the test does not
            // start.
            if ( OutputTypeStatus == Core.StatusCode.Bad)
            {
                RestoreStartControls();
                return false;
            }

            mvValue = 3;
            Device.MVMode = mvValue;
            // Only a Good status starts the run. Any other status goes to the rejection message
            // below.
            var result = Device.Write("EnableFCFVerification", mvValue);
            if (result == StatusCode.Good)
            {
                _mvViewModel.IsMVFieldBaseLine = true;
                _mvViewModel.IsMVFieldBaseLineRun = true;
                // The run flags are set on both the view model and the device object before the
                // page switches to its running layout.
                Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
                //set the image process bar to visible
                _ProLinkProgressBar.Visible = true;
                AlgorithmlabelControl.Visible = true;

                // Example: device type 75 with software revision 15 or higher shows CaptureData.
                // Type 75 with revision 14, or any other device type, shows
                // InitializingNotchFilters.
                string message = (Device.Identity.DeviceTypeCode == 75 &&
                         Device.Identity.SoftwareRevision >= 15)? "CaptureData":"InitializingNotchFilters"; 

                AlgorithmlabelControl.SetLabel(_DeviceWidget.ResourceProvider.GetString(message));//InitializingNotchFilters (Or)                    
                                                                                     //CaptureData
                _ProLinkProgressBar.UpdateProgressBarValue(5);
                _mvViewModel.isTestStarted = true;
                _DeviceWidget.ShowItem("BaselineProgressStatus");
                // Run is hidden and disabled while Abort takes its place. Abort, failure and
                // completion swap them back.
                ShowHideButtons("RunMeterVerificationBaseline", false);
                EnableDisableButtonControls("RunMeterVerificationBaseline", false);
                ShowHideButtons("AbortMeterVerificationBaseline", true);
        
                //Enable Disable  ShowFactoryValues  and HideFactoryValues
                EnableDisableButtonControls("ShowFactoryValues", false);
                EnableDisableButtonControls("HideFactoryValues", false);

                _DeviceWidget.HideItem("BaselineAbortMessage");
                // Blocks the calling thread for two seconds after the layout changes, so the view
                // model is initialized only after that pause.
                Thread.Sleep(2000);
                _mvViewModel.InitializeViewModel();
                // Passing false disables all three wizard buttons and the close button while the
                // test runs.
                ButtonStatus(false);
            }
            else
            {
                // The rejection message combines the write-protection reason with the local time.
                // The close button and the radio buttons, disabled at the start, are enabled
                // again so the user can close or retry.
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now, ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.OK, MessageBoxImage.Error);
                RestoreStartControls();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing; no data is written here.
        /// </summary>
        public void SaveDataToCSV()
        {
        }

        /// <summary>
        /// Puts the page back to its pre-run layout after an abort. The label first shows the
        /// status argument, but near the end it is set to the FieldReferencePointAborted_label
        /// text, so that text is what remains.
        /// </summary>
        public void SetMVAbortStatus(string status)
        {
            abortMessageCntrl.Visible = true;
            int mvEnableStatus = 0;
            string variableName = String.Empty;
            _DeviceWidget.HideItem("BaselineProgressStatus");
            //Enable Disable  ShowFactoryValues  and HideFactoryValues
            EnableDisableButtonControls("ShowFactoryValues", true);
            EnableDisableButtonControls("HideFactoryValues", true);
            AlgorithmlabelControl.Visible = true;
            _mvViewModel.IsMVFieldBaseLineRun = false;
            _mvViewModel.IsMVFieldBaseLine = false;
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            _ProLinkProgressBar.Visible = false;
            ShowHideButtons("AbortMeterVerificationBaseline", false);
            ShowHideButtons("RunMeterVerificationBaseline", true);

            // The Run button is looked up so it can be disabled during the wait below and enabled
            // again afterwards.
            IProLinkControl control = _DeviceWidget.GetControl("RunMeterVerificationBaseline");
            abortMessageCntrl.SetLabelText(status);

            Resultcontrol.Visible = false;

            // After a manual abort, Run stays disabled until the transmitter reports that
            // verification is off.
            if (_mvViewModel.isManualAborted)
            {
                _DeviceWidget.DisableControl(control);
                //Need to wait for MV to be deactivated by the transmitter
                if (!Device.IsFeatureEnabled("IsHart"))
                {
                    variableName = "MeterVerificationEnabled";
                    //overriding the Mouse cursor to spinning circle
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                    }));

                    // Reads MeterVerificationEnabled again and again. The loop ends only once a
                    // read returns 0.
                    do
                    {
                        mvEnableStatus = Device.ReadValue<int>(variableName);
                    } while (mvEnableStatus != 0); //Wait until it is disable in Transmitter.

                    //overriding the Mouse cursor to default
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        Mouse.OverrideCursor = Cursors.Arrow;
                    }));
                }

                _DeviceWidget.EnableControl(control);
            }

            // Runs whether or not the manual-abort branch ran, so the Run button ends up enabled
            // in both cases.
            _DeviceWidget.EnableControl(control);


            // Re-enables the radio buttons that Execute disabled. A control of another type is
            // skipped.
            string[] radioButtons = { "HeldatLastValue", "HeldatFault" };
            foreach (var rBtnName in radioButtons)
            {
                IProLinkControl iprolinkRadiobtn = _DeviceWidget.GetControl(rBtnName);
                if (iprolinkRadiobtn != null)
                {
                    ProLinkRadioButton radiobtn = iprolinkRadiobtn as ProLinkRadioButton;
                    if (radiobtn != null)
                        radiobtn.Enabled = true;
                }
            }


            // Unsubscribes the view model. The failure and completion paths also call this.
            _mvViewModel.UnSubscribe();
            abortMessageCntrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("FieldReferencePointAborted_label"));
            // The wizard navigation buttons stay disabled while the close button is enabled.
            SetButtonState(false);
            SetCloseButtonState(true);
        }

        /// <summary>
        /// True enables only the middle button of the three and the close button. False disables
        /// all three buttons and the close button. Nothing happens if the
        /// MVFieldReferencePointWizard widget is missing or is not a WizardWidget.
        /// </summary>
        void ButtonStatus(bool value)
        {
            IDeviceWidget widget = Device.Context.GetWidget("MVFieldReferencePointWizard");
            if (widget != null)
            {
                var wizardwiget = widget.Widget as WizardWidget;
                if (wizardwiget != null)
                {
                    if (value)
                        wizardwiget.SetButtonState(false, true, false);
                    else
                        wizardwiget.SetButtonState(false, false, false);

                    wizardwiget.SetCloseButtonState(value);
                }
            }
        }

        /// <summary>
        /// Uses the same wizard lookup as ButtonStatus but changes only the close button.
        /// </summary>
        public void SetCloseButtonState(bool value)
        {
            IDeviceWidget widget = Device.Context.GetWidget("MVFieldReferencePointWizard");
            if (widget != null)
            {
                var wizardwiget = widget.Widget as WizardWidget;
                if (wizardwiget != null)
                {
                    wizardwiget.SetCloseButtonState(value);
                }
            }
        }

        /// <summary>
        /// Undoes what Execute disabled at the start. Both early-return paths of Execute call it.
        /// </summary>
        private void RestoreStartControls()
        {
            foreach (var rBtnName in new[] { "HeldatLastValue", "HeldatFault" })
            {
                ProLinkRadioButton radiobtn = _DeviceWidget.GetControl(rBtnName) as ProLinkRadioButton;
                if (radiobtn != null)
                    radiobtn.Enabled = true;
            }
            SetCloseButtonState(true);
        }

        /// <summary>
        /// Changes visibility only for a control that is a ProLinkButton. Unknown names are
        /// ignored.
        /// </summary>
        void ShowHideButtons(string name , bool status)
        {
            IProLinkControl control = _DeviceWidget.GetControl(name);
            if (control != null)
            {
                ProLinkButton button = control as ProLinkButton;
                if (button != null)
                {
                    if (status)
                    {
                        button.Visible = true;
                    }
                    else
                    {
                        button.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Enables or disables the button through the widget rather than through a property on the
        /// button. Names that are missing or not buttons are ignored.
        /// </summary>
        public void EnableDisableButtonControls(string name , bool status)
        {
            IProLinkControl control = _DeviceWidget.GetControl(name);
            if (control != null)
            {
                ProLinkButton button = control as ProLinkButton;
                if (button != null)
                {
                    if (status)
                    {
                        _DeviceWidget.EnableControl(button);
                    }
                    else
                    {
                        _DeviceWidget.DisableControl(button);
                    }
                }
            }
        }

        public void SetZeroChanged(bool bChanged, string m_strZeroChangeDetails)
        {
        }

        public void SetConfigChanged(bool bChanged, string m_strCfgChangeDetails)
        {
        }

        public void SetRunCounter(string runCounter)
        {
        }

        /// <summary>
        /// Passes the value to the bar unchanged. It does nothing if no progress bar was found.
        /// </summary>
        public void UpdateProgress(int progressValue)
        {
            if (_ProLinkProgressBar != null)
            {
                _ProLinkProgressBar.UpdateProgressBarValue(progressValue);
            }
        }

        public void SetStartAbortText(string abortText)
        {
        }

        public void ResetOutputBehavior(bool value)
        {
        }

        public void ShowPreviousTestResult(bool value)
        {
        }

        /// <summary>
        /// Shows the label and replaces its text. It is ignored if Execute found no label.
        /// </summary>
        public void SetAlgorithmState(string algorithmState)
        {
            if (AlgorithmlabelControl != null)
            {
                AlgorithmlabelControl.Visible = true;
                AlgorithmlabelControl.SetLabelText(algorithmState);
            }
        }

        /// <summary>
        /// Puts back the running layout: the status panel is shown, Abort replaces Run and the
        /// wizard buttons and close button are disabled. Unlike Execute, it enables the
        /// factory-value buttons.
        /// </summary>
        public void SetMVStateLabel(string abortMessage)
        {
            _DeviceWidget.ShowItem("BaselineProgressStatus");
            //Enable Disable  ShowFactoryValues  and HideFactoryValues
            EnableDisableButtonControls("ShowFactoryValues", true);
            EnableDisableButtonControls("HideFactoryValues", true);

            AlgorithmlabelControl.Visible = true;
            _ProLinkProgressBar.Visible = true;
            ShowHideButtons("AbortMeterVerificationBaseline", true);
            ShowHideButtons("RunMeterVerificationBaseline", false);
            ButtonStatus(false);
        }

        public void SetMVStateImage(AbortStatus abortStatus)
        {
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string GetMVStatusText()
        {
            return string.Empty;
        }

        /// <summary>
        /// Both flags are always reported as unchanged.
        /// </summary>
        public void GetChangedStatus(out bool zeroChanged, out bool configChanged)
        {
            zeroChanged = false;
            configChanged = false;
        }
        
        /// <summary>
        /// Both held-at getters return false whatever the radio buttons show. Execute reads the
        /// chosen behaviour straight from the controls instead.
        /// </summary>
        public bool GetHeldatFaultState()
        {
            return false;
        }

        public bool GetHeldatLastState()
        {
            return false;
        }

        public bool GetContinueState()
        {
            return false;
        }

        /// <summary>
        /// Dispatcher.Invoke waits for the modal message box to close, so the resets below run only
        /// after the user dismisses it. This ending calls SetButtonState(true), which enables the
        /// middle wizard button and the radio buttons, and it does not change the close button.
        /// </summary>
        public void ShowFailedMsg()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
          {
              //show reject message with hold at last value
              ProlinkMessageBox.Show(ResourceProvider.GetString("IDS_FCFV_FAILED"), ResourceProvider.GetString("MeterVerification"), MessageBoxButtons.OK, MessageBoxImage.Warning);
          }));
            _ProLinkProgressBar.Visible = false;
            //Finish the Progress bar
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            _DeviceWidget.HideItem("BaselineProgressStatus");
            ShowHideButtons("AbortMeterVerificationBaseline", false);
            ShowHideButtons("RunMeterVerificationBaseline", true);

            //Enable Disable  ShowFactoryValues  and HideFactoryValues
            EnableDisableButtonControls("ShowFactoryValues", true);
            EnableDisableButtonControls("HideFactoryValues", true);

            AlgorithmlabelControl.Visible = false;
            _mvViewModel.IsMVFieldBaseLineRun = false;
            _mvViewModel.IsMVFieldBaseLine = false;
            // The device's run flag is set to true here, the same value Execute set.
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            SetButtonState(true);
            _mvViewModel.UnSubscribe();
        }

        /// <summary>
        /// Reads the view model, so it needs Execute to have created it.
        /// </summary>
        public bool IsMVInProgress()
        {
            return _mvViewModel.IsMVInProgress;  
        }

        public void AbortMeterVerification(bool isViewtoCloseAfterAbort)
        {

        }

        /// <summary>
        /// Hides the algorithm label. The result image gets the status "True" whether it is shown
        /// or hidden.
        /// </summary>
        public void SetVisiblityforAnimatedImage(bool isVisble)
        {
            if (AlgorithmlabelControl != null)
            {
                AlgorithmlabelControl.Visible = false;
            }
            if (Resultcontrol != null)
            {
                Resultcontrol.SetStatus("True");
                Resultcontrol.Visible = isVisble;
            }
        }

        /// <summary>
        /// Success ending: the label shows SuccessReferencePoint, the group box header gets a
        /// checkmark, the advanced-settings expanders are shown, the close button is enabled, and
        /// IsFieldBaseLineCompleted is stored as 1 in the widget's user values.
        /// </summary>
        public void MVCompleted()
        {
            _ProLinkProgressBar.Visible = false;

            AlgorithmlabelControl.Visible = true;
            AlgorithmlabelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("SuccessReferencePoint"));

            IProLinkControl control = _DeviceWidget.GetControl("AdvancedSettingsShowFactoryValues");
            _DeviceWidget.ShowControl(control);

            //Finish the Progress bar
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            _DeviceWidget.HideItem("BaselineProgressStatus");
            ShowHideButtons("AbortMeterVerificationBaseline", false);
            ShowHideButtons("RunMeterVerificationBaseline", true);
            //Enable Disable  ShowFactoryValues  and HideFactoryValues
            EnableDisableButtonControls("ShowFactoryValues", true);
            EnableDisableButtonControls("HideFactoryValues", true);

            _mvViewModel.IsMVFieldBaseLineRun = false;
            //Disable the Image
            Resultcontrol.Visible = false;

            _mvViewModel.IsMVFieldBaseLine = false;
            // Only this ending also clears IsMVFieldReferencePoint. The abort and failure paths
            // leave it as it is.
            _mvViewModel.IsMVFieldReferencePoint = false;
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            if(groupBoxUpdateHeader!=null)
            {
                groupBoxUpdateHeader.AttachImageWithHeader("Images/Green_Checkmark.png");
            }

            _mvViewModel.UnSubscribe();
            //Display Advance Expander Information
            IProLinkControl expanderFactoryValues = _DeviceWidget.GetControl("AdvancedSettingsShowFactoryValues");
            if (expanderFactoryValues != null)
            {
                ProLinkGroupExpander expInfo = expanderFactoryValues as ProLinkGroupExpander;
                if (expInfo != null)
                {
                    expInfo.Visible = true;
                }
            }

            // The outer advanced-settings layout is made visible too, but only if it is an
            // ExpanderLayout.
            IProLinkControl controlExpander = _DeviceWidget.GetControl("AdvancedSettings_Exp");
            if (controlExpander != null)
            {
                ExpanderLayout expLayout = controlExpander as ExpanderLayout;
                if (expLayout != null)
                {
                    expLayout.Visible = true;
                }
            }
            SetCloseButtonState(true);
            // Set last, after the page has been updated and the close button enabled.
            _DeviceWidget.SetUserValue("IsFieldBaseLineCompleted", 1);
        }

        /// <summary>
        /// True enables the middle wizard button and both radio buttons. False disables all three
        /// buttons and leaves the radio buttons alone. The close button is not changed, and the
        /// radio buttons are changed only if the wizard widget is found.
        /// </summary>
        public void SetButtonState(bool status)
        {
            IDeviceWidget widget = Device.Context.GetWidget("MVFieldReferencePointWizard");
            if (widget != null)
            {
                var wizardwiget = widget.Widget as WizardWidget;
                if (wizardwiget != null)
                {
                    if (status)
                    {
                        wizardwiget.SetButtonState(false, true, false);
                        string[] radioButtons = { "HeldatLastValue", "HeldatFault" };
                        foreach (var rBtnName in radioButtons)
                        {
                            IProLinkControl iprolinkRadiobtn = _DeviceWidget.GetControl(rBtnName);
                            if (iprolinkRadiobtn != null)
                            {
                                ProLinkRadioButton radiobtn = iprolinkRadiobtn as ProLinkRadioButton;
                                radiobtn.Enabled = true;
                            }
                        }
                    }
                    else
                        wizardwiget.SetButtonState(false, false, false);
                }
            }
        }

        /// <summary>
        /// Does nothing for this operation.
        /// </summary>
        public void SaveFactoryConfigurationOperation()
        {
        }

        #endregion
    }
}
