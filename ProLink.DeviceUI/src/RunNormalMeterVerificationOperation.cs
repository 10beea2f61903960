/*
 * Starts a field baseline meter verification and then acts as the IMVStartPage that Execute hands
 * to a new MVStartPageViewModel. Execute looks up the progress bar and the optional labels. For
 * each checked output-behaviour radio button it writes a mode to the device and switches the page
 * into its running layout. The other members are the page-side callbacks: UpdateProgress,
 * SetAlgorithmState and SetVisiblityforAnimatedImage update the display, and SetMVStateLabel,
 * ShowFailedMsg and MVCompleted each restore the idle layout and call UnSubscribe on the view
 * model. The callbacks use fields set by Execute, so Execute must run first.
 */
namespace ProLink.DeviceUI
{
    using System;
    using System.Windows;
    using System.Windows.Threading;
    using ProLink.Core;
    using ProLink.Core.Configuration;
    using ProLink.Core.Client;
    using ProLink.Controls;
    using ProLink.MessageBox;
    using NLog;

    /// <summary>
    /// Runs the normal meter verification.
    /// </summary>
    public class RunNormalMeterVerificationOperation : WriteHotItemsOperation, IMVStartPage
    {
        /// <summary>
        /// Typed view of progressBar. Execute returns false when the control is not a
        /// ProLinkProgressBar, so callbacks that touch this field assume Execute got past that
        /// check.
        /// </summary>
        private ProLinkProgressBar _ProLinkProgressBar;
        private ProLink.Core.UI.IProLinkControl progressBar;
        /// <summary>
        /// Scratch field that ShowHideControls reuses for each label it looks up; it holds
        /// whichever label was handled last.
        /// </summary>
        private ProLink.Controls.LabelControl labelcontrol;
        private ProLink.Controls.LabelControl abortMessageCntrl;
        private MVStartPageViewModel _mvViewModel;
        /// <summary>
        /// Reused across the radio-button loop in Execute; after the loop it holds the last button
        /// found.
        /// </summary>
        private ProLink.Controls.ProLinkRadioButton radiobutton;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Result of the OutputStateDuringFCFV write. It stays Bad unless HoldLastMeterValue is
        /// checked.
        /// </summary>
        private StatusCode OutputTypeStatus = StatusCode.Bad;
        private LabelControl AlgorithmlabelControl;
        private ProlinkImageHyperlinkData Resultcontrol;
        /// <summary>
        /// Mode written in the hold-last-value branch; it is -1 until that branch runs.
        /// </summary>
        private int mvValue = -1;
        /// <summary>
        /// Created once per operation instance and passed to every view model that Execute builds.
        /// </summary>
        private readonly MeterVerificationContext _dbContext = new MeterVerificationContext();
        /// <summary>
        /// Initializes a new instance of the RunNormalMeterVerificationOperation class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">WriteHotItems</param>
        public RunNormalMeterVerificationOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        /// <summary>
        /// Performs the operation.
        /// </summary>
        /// <returns>True if no error</returns>
        public override bool Execute()
        {
           
            // Any exception is logged and Execute then returns false, so the caller sees the
            // failure.
            try
            {
                // The view model receives this page as its IMVStartPage, together with the device
                // data wrapper and the device context.
                MVDeviceData writedata = new MVDeviceData(this.Device);
                _mvViewModel = new MVStartPageViewModel(this, _dbContext, this.Device.Context, writedata);
                if (_mvViewModel == null)
                {
                    return false;
                }

                // Without the progress status control, nothing is written to the device and
                // Execute returns false.
                this.progressBar = this._DeviceWidget.GetControl("MeterVerificationProgressStatus");
                if (this.progressBar == null)
                {
                    return false;
                }


                // The algorithm-state and abort-message labels are optional here.
                // The callbacks check abortMessageCntrl for null before use.
                ProLink.Core.UI.IProLinkControl LiveControl = this._DeviceWidget.GetControl("SetAlgorithmState");
                if (LiveControl != null)
                {
                    this.AlgorithmlabelControl = LiveControl as ProLink.Controls.LabelControl;
                }

                ProLink.Core.UI.IProLinkControl Result = this._DeviceWidget.GetControl("AbortMessage");
                if (Result != null)
                {
                    this.abortMessageCntrl = Result as ProLink.Controls.LabelControl;
                }
             
                // The as-cast yields null for a missing or differently typed control, and every
                // later use checks for that.
                this.Resultcontrol = this._DeviceWidget.GetControl("DataSaveControl") as ProlinkImageHyperlinkData;
                if (this.Resultcontrol != null)
                {
                    this.Resultcontrol.SetStatus("True");
                }

                // This check comes after the label lookups and the DataSaveControl status change,
                // so those UI changes have already happened if it fails.
                this._ProLinkProgressBar = this.progressBar as ProLinkProgressBar;
                if (this._ProLinkProgressBar == null)
                {
                    return false;
                }
               
                // Buttons are handled in this order. A missing control is skipped, but a control
                // of another type ends Execute with false. If neither button is checked, nothing
                // is written and Execute still returns true.
                String[] radiobut = { "HoldLastMeterValue", "ContinueMeasuring" };
                foreach (string editT in radiobut)
                {
                    ProLink.Core.UI.IProLinkControl radiobuttoncontrol = this._DeviceWidget.GetControl(editT);
                    if (radiobuttoncontrol != null)
                    {
                        this.radiobutton = radiobuttoncontrol as ProLink.Controls.ProLinkRadioButton;
                        if (this.radiobutton == null)
                        {
                            return false;
                        }
                        // The switch uses the definition name, not the lookup key, so a control
                        // whose definition has another name falls to default and is skipped.
                        switch (this.radiobutton.Definition.Name)
                        {
                            case "HoldLastMeterValue":
                                if (this.radiobutton.IsChecked())
                                {
                                    // Only this branch writes OutputStateDuringFCFV; the
                                    // ContinueMeasuring branch leaves it unchanged.
                                    OutputTypeStatus = Device.Write("OutputStateDuringFCFV", 0);
                                    if (OutputTypeStatus == StatusCode.Bad)
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    continue;
                                }

                                // MVMode is set to 1 before the EnableFCFVerification write, so it
                                // stays 1 even when the device rejects the write.
                                mvValue = 1;
                                Device.MVMode = mvValue;
                                 if (this.Device.Write("EnableFCFVerification", mvValue) == StatusCode.Good)
                                 {
                                        // Sets the running layout: the view model's baseline flags
                                        // are set before InitializeViewModel. The progress bar is
                                        // shown, Run is hidden and disabled, Abort is shown, the
                                        // baseline progress label is shown, the other status
                                        // labels are hidden and the wizard buttons are disabled.
                                        this._mvViewModel.BaselineTestNote = this.Device.ResourceProvider.GetString("BaselineHoldLastValue");
                                        _mvViewModel.IsMVFieldBaseLine = true;
                                        _mvViewModel.IsMVFieldBaseLineRun = false;
                                        Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
                                        this._mvViewModel.InitializeViewModel();
                                        this._ProLinkProgressBar.Visible = true;
                                        this.ShowHideButtons("RunMeterVerification", false);
                                        this.ShowHideButtons("AbortMeterVerification", true);
                                        this.ShowHideControls("SavetoDataBaseInProgress", false);
                                        this.ShowHideControls("BaselineProgressStatus", true);
                                        this.ShowHideControls("BaselineCompletedStatus", false);
                                        this.ShowHideControls("AbortMessage", false);
                                        this.SetButtonState(false);
                                        this.ShowHideButtonControl("RunMeterVerification", false);
                                        this.ShowHideButtonControl("ShowCurrentValues", false);
                                        this.ShowHideButtonControl("HideCurrentValues", false);
                                        // continue moves on to the next radio button, so if
                                        // ContinueMeasuring is also checked it is processed after
                                        // this one.
                                        continue;
                                }
                                else
                                {
                                        // The message joins the rejection text, two line breaks,
                                        // the write-protection message looked up by key and the
                                        // current time. Execute then returns false without
                                        // changing the layout.
                                        ProlinkMessageBox.Show(
                                       this.ResourceProvider.GetString("TransmitterRejectedValue") + "\n" + "\n" +
                                        this.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                                        this.ResourceProvider.GetString("ProLinkIII"),
                                        MessageBoxButtons.OK,
                                        MessageBoxImage.Error);
                                    return false;
                                 }
                            case "ContinueMeasuring":
                                if (this.radiobutton.IsChecked())
                                {
                                    // In this branch the write happens first, and MVMode is set to
                                    // 6 only after the device accepts it.
                                    if (!(this.Device.Write("EnableFCFVerification", 6) == StatusCode.Good))
                                    {
                                        ProlinkMessageBox.Show(
                                        this.ResourceProvider.GetString("TransmitterRejectedValue") + "\n" + "\n" +
                                        this.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                                        this.ResourceProvider.GetString("ProLinkIII"),
                                        MessageBoxButtons.OK,
                                        MessageBoxImage.Error);
                                        return false;
                                    }
                                    else
                                    {
                                        Device.MVMode = 6;
                                        this._mvViewModel.BaselineTestNote = this.Device.ResourceProvider.GetString("BaselineContinuemeasuring");
                                        _mvViewModel.IsMVFieldBaseLine = true;
                                        _mvViewModel.IsMVFieldBaseLineRun = false;
                                        Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
                                        this._mvViewModel.InitializeViewModel();
                                        this._ProLinkProgressBar.Visible = true;
                                        this.ShowHideButtons("RunMeterVerification", false);
                                        this.ShowHideButtons("AbortMeterVerification", true);
                                        this.ShowHideControls("SavetoDataBaseInProgress", false);
                                        this.ShowHideControls("BaselineProgressStatus", true);
                                        this.ShowHideControls("BaselineCompletedStatus", false);
                                        this.ShowHideControls("AbortMessage", false);
                                        this.SetButtonState(false);
                                        this.ShowHideButtonControl("RunMeterVerification", false);
                                        this.ShowHideButtonControl("ShowCurrentValues", false);
                                        this.ShowHideButtonControl("HideCurrentValues", false);
                                        continue;
                                    }
                                }
                                else
                                {
                                    continue;
                                }

                            default:
                                continue;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                this.log.Error<Exception>("Failed to run Meter Verification", ex);
            }

            return false;
        }

        /// <summary>
        /// On this page, SaveDataToCSV and the other empty-bodied IMVStartPage members below do
        /// nothing, and the getters return fixed values (empty text or false).
        /// </summary>
        public void SaveDataToCSV()
        {
        }

        public void SetMVAbortStatus(string status)
        {
        }

        public void SaveFactoryConfigurationOperation()
        {
        }

        public void ShowPreviousTestResult(bool value)
        {
        }

        /// <summary>
        /// Always targets MeterVerificationBaselineWizard, whichever wizard is open. true enables
        /// the first two wizard buttons and false disables them; the third argument is false in
        /// both cases.
        /// </summary>
        public void SetButtonState(bool status)
        {
            IDeviceWidget widgetcontrol = this.Device.Context.GetWidget("MeterVerificationBaselineWizard");
            if (widgetcontrol != null)
            {
                WizardWidget wizardwidget = widgetcontrol.Widget as WizardWidget;
                if (wizardwidget != null)
                {
                    if (status)
                    {
                        wizardwidget.SetButtonState(true, true, false);
                    }
                    else
                    {
                        wizardwidget.SetButtonState(false, false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles Visible on a ProLinkButton. ShowHideButtonControl instead enables or disables
        /// the button through the widget, so a button can be visible but disabled.
        /// </summary>
        private void ShowHideButtons(string name, bool status)
        {
            ProLink.Core.UI.IProLinkControl control = this._DeviceWidget.GetControl(name);
            if (control != null)
            {
                ProLink.Controls.ProLinkButton radiobuttoncontrol = control as ProLink.Controls.ProLinkButton;
                if (radiobuttoncontrol != null)
                {
                    if (status)
                    {
                        radiobuttoncontrol.Visible = true;
                    }
                    else
                    {
                        radiobuttoncontrol.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Names that resolve to no control, or to a non-button control, are ignored.
        /// </summary>
        public void ShowHideButtonControl(string name, bool status)
        {
            ProLink.Core.UI.IProLinkControl control = this._DeviceWidget.GetControl(name);
            if (control != null)
            {
                ProLink.Controls.ProLinkButton radiobutton = control as ProLink.Controls.ProLinkButton;
                if (radiobutton != null)
                {
                    if (status)
                    {
                        this._DeviceWidget.EnableControl(radiobutton);
                    }
                    else
                    {
                        this._DeviceWidget.DisableControl(radiobutton);
                    }
                }
            }
        }

        /// <summary>
        /// Only LabelControls are shown or hidden through the widget; any other control type is
        /// left unchanged.
        /// </summary>
        private void ShowHideControls(string name, bool status)
        {
            ProLink.Core.UI.IProLinkControl control = this._DeviceWidget.GetControl(name);
            if (control != null)
            {
                this.labelcontrol = control as ProLink.Controls.LabelControl;
                if (this.labelcontrol != null)
                {
                    if (status)
                    {
                        this._DeviceWidget.ShowControl(this.labelcontrol);
                    }
                    else
                    {
                        this._DeviceWidget.HideControl(this.labelcontrol);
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
        /// Depends on Execute having set _ProLinkProgressBar. If it is called before that, the
        /// field is null and the call throws NullReferenceException.
        /// </summary>
        public void UpdateProgress(int progressValue)
        {
            this._ProLinkProgressBar.UpdateProgressBarValue(progressValue);
        }

        public void SetStartAbortText(string abortText)
        {
        }

        public void ResetOutputBehavior(bool value)
        {
        }

        /// <summary>
        /// Any abort message is hidden first. The algorithm state text is shown only while the view
        /// model reports verification in progress, so an update that arrives after the run has
        /// ended does not show the label again.
        /// </summary>
        public void SetAlgorithmState(string algorithmState)
        {
            if (this.abortMessageCntrl != null)
            {
                this.abortMessageCntrl.Visible = false;
            }
            if ((this.AlgorithmlabelControl != null) && this.IsMVInProgress())
            {
                this.AlgorithmlabelControl.Visible = true;
                this.AlgorithmlabelControl.SetLabelText(algorithmState);
            }
        }

        /// <summary>
        /// Restores the idle layout after an abort and shows the given message. The progress bar is
        /// reset to 0 and hidden, the wizard buttons are re-enabled, Run is shown and enabled, and
        /// Abort is hidden. UnSubscribe runs last, after all UI changes.
        /// </summary>
        public void SetMVStateLabel(string abortMessage)
        {
            this._ProLinkProgressBar.Visible = false;
            this._ProLinkProgressBar.UpdateProgressBarValue(0);
            this.SetButtonState(true);
            if (this.abortMessageCntrl != null)
            {
                this.abortMessageCntrl.Visible = true;
                this.abortMessageCntrl.SetLabelText(abortMessage);
            }
            this.ShowHideButtonControl("RunMeterVerification", true);
            this.ShowHideButtonControl("ShowCurrentValues", true);
            this.ShowHideButtonControl("HideCurrentValues", true);
            this.ShowHideControls("BaselineProgressStatus", false);
            this.ShowHideControls("SetAlgorithmState", false);
            this.ShowHideButtons("RunMeterVerification", true);
            this.ShowHideButtons("AbortMeterVerification", false);          
            // Only the view model's IsMVFieldBaseLine flag is cleared; ISMVFieldBaseLineRun is set
            // to true here, the same value Execute sets.
            _mvViewModel.IsMVFieldBaseLine = false;
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            if (this.Resultcontrol != null)
            {
                this.Resultcontrol.Visible = false;
            }
            this._mvViewModel.UnSubscribe();
        }

        public void SetMVStateImage(AbortStatus abortStatus)
        {
        }

        public string GetMVStatusText()
        {
            return string.Empty;
        }

        public void GetChangedStatus(out bool zeroChanged, out bool configChanged)
        {
            zeroChanged = false;
            configChanged = false;
        }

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

        public void ShowFailedMsg()
        {
            // Invoke blocks until the user closes the box, and only then does the UI reset below
            // run. Because the box and the reset are marshalled to the UI thread, this callback
            // can be raised from another thread.
            Application.Current.Dispatcher.Invoke(
            DispatcherPriority.Normal,
            new Action(() =>
            {
                ProlinkMessageBox.Show(
                this.ResourceProvider.GetString("IDS_FCFV_FAILED"),
                this.ResourceProvider.GetString("MeterVerification"),
                MessageBoxButtons.OK,
                MessageBoxImage.Exclamation);
            // From here the reset matches SetMVStateLabel, except that no abort message label is
            // shown.
            this._ProLinkProgressBar.Visible = false;
            this._ProLinkProgressBar.UpdateProgressBarValue(0);
            this.SetButtonState(true);
            this.ShowHideButtonControl("RunMeterVerification", true);
            this.ShowHideButtonControl("ShowCurrentValues", true);
            this.ShowHideButtonControl("HideCurrentValues", true);
            this.ShowHideControls("BaselineProgressStatus", false);
            this.ShowHideControls("SetAlgorithmState", false);
            this.ShowHideButtons("RunMeterVerification", true);
            this.ShowHideButtons("AbortMeterVerification", false);
            _mvViewModel.IsMVFieldBaseLine = false;
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            if (this.Resultcontrol != null)
            {
                this.Resultcontrol.Visible = false;
            }
            this._mvViewModel.UnSubscribe();
            }));
        }

        public void AbortMeterVerification(bool isViewtoCloseAfterAbort)
        {
        }

        /// <summary>
        /// Hides the algorithm label and shows or hides the save-result control, resetting its
        /// status to True each time. Abort is disabled while the result control is shown and
        /// enabled again when isVisble is false.
        /// </summary>
        public void SetVisiblityforAnimatedImage(bool isVisble)
        {
            if (this.AlgorithmlabelControl != null)
            {
                this.AlgorithmlabelControl.Visible = false;
            }

            if (this.Resultcontrol != null)
            {
                Resultcontrol.SetStatus("True");
                this.Resultcontrol.Visible = isVisble;
            }

            if (isVisble)
            {
                this.ShowHideButtonControl("AbortMeterVerification", false);
            }
            else
            {
                this.ShowHideButtonControl("AbortMeterVerification", true);
            }
        }

        /// <summary>
        /// Reads the view model that Execute builds, so it needs Execute to have run.
        /// </summary>
        public bool IsMVInProgress()
        {
            return this._mvViewModel.IsMVInProgress;
        }

        /// <summary>
        /// Reset for a run that completes normally. It matches SetMVStateLabel except that no
        /// message is shown, and RunMeterVerification is made visible without a call to
        /// EnableControl, so its enabled state is left as it was.
        /// </summary>
        public void MVCompleted()
        {
            this._ProLinkProgressBar.Visible = false;
            this._ProLinkProgressBar.UpdateProgressBarValue(0);
            this.SetButtonState(true);
            this.ShowHideButtonControl("ShowCurrentValues", true);
            this.ShowHideButtonControl("HideCurrentValues", true);
            this.ShowHideControls("BaselineProgressStatus", false);
            this.ShowHideControls("SetAlgorithmState", false);
            this.ShowHideButtons("RunMeterVerification", true);
            this.ShowHideButtons("AbortMeterVerification", false);
            _mvViewModel.IsMVFieldBaseLine = false;
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            if (this.Resultcontrol != null)
            {
                this.Resultcontrol.Visible = false;
            }
            this._mvViewModel.UnSubscribe();
        }
    }
}
