/*
 * Runs a field baseline meter verification from a wizard page, and the same object serves as its
 * IMVStartPage view. Execute finds the page's controls, builds an MVStartPageViewModel and, for
 * the checked output radio button, writes the matching value to EnableFCFVerification and MVMode,
 * then switches the page to its running layout. The view methods, such as UpdateProgress,
 * SetAlgorithmState, MVCompleted, ShowFailedMsg and SetMVStateLabel, update that layout as
 * progress, state, completion or failure arrive; the last three restore the idle layout and
 * unsubscribe the view model. DoMeterVerification, AbortMeterVerification and CreateMVReport form
 * a second path that reads AlgorithmState, sets the output state and starts or aborts through the
 * same device write. Execute has to run first, because the view methods use the controls and view
 * model it stores.
 */
namespace ProLink.DeviceUI
{
    using System;
    using System.Windows;
    using NLog;
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using ProLink.DataEntityLibrary;
    using ProLink.MessageBox;
    using System.Windows.Controls;

    /// <summary>
    /// Performs a Meter Verification.
    /// </summary>
    public class RunMVOperationFromFieldBaselineOperation : WriteHotItemsOperation, IOperation, IMVStartPage
    {
        /// <summary>
        /// Logger instance.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared status of the latest device read or write. Every helper below overwrites it, so
        /// it reflects only the most recent call.
        /// </summary>
        private ProLink.Core.StatusCode _StatusCode = ProLink.Core.StatusCode.Good;
        /// <summary>
        /// Starts as Bad and holds the result of the OutputStateDuringFCFV write. Execute
        /// overwrites it only in the HoldLastMeterValue branch.
        /// </summary>
        private ProLink.Core.StatusCode OutputTypeStatus = Core.StatusCode.Bad;
        /// <summary>
        /// Stays -1 until the HoldLastMeterValue branch sets it to 1. That value then goes to both
        /// MVMode and EnableFCFVerification.
        /// </summary>
        int mvValue = -1;

        /// <summary>
        /// The widget goes to WriteHotItemsOperation, which supplies _DeviceWidget, Device and
        /// ResourceProvider to the methods here.
        /// </summary>
        public RunMVOperationFromFieldBaselineOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
            // The operation is its own view, so DoMeterVerification and StartMeterVerification
            // query this object's GetHeldat and GetContinueState methods.
            _View = this;
        }

        /// <summary>
        /// Set by Execute from the MeterVerificationProgressStatus control. UpdateProgress,
        /// MVCompleted, ShowFailedMsg and SetMVStateLabel use it with no null check, so Execute has
        /// to have succeeded before any of them is called.
        /// </summary>
        private ProLinkProgressBar _ProLinkProgressBar = null;
        private IProLinkControl progressBar;
        /// <summary>
        /// Fixed at true, so DoMeterVerification always picks the first of each pair of resource
        /// strings.
        /// </summary>
        private readonly bool IsOnlineSupported = true;
        /// <summary>
        /// Overwritten by every ShowHideControls call, so it holds only the last label toggled.
        /// </summary>
        LabelControl labelcontrol = null;
        /// <summary>
        /// Stays null when the AbortMessage control is missing or is not a LabelControl.
        /// SetAlgorithmState and SetMVStateLabel dereference it directly.
        /// </summary>
        LabelControl abortMessageCntrl = null;
        /// <summary>
        /// The DataSaveControl. It is reset to status "True" in Execute and in
        /// SetVisiblityforAnimatedImage.
        /// </summary>
        ProlinkImageHyperlinkData Resultcontrol;

        /// <summary>
        /// Built in Execute. IsMVInProgress, the reset methods and SetAlgorithmState read it.
        /// </summary>
        MVStartPageViewModel _mvViewModel;
        /// <summary>
        /// Last radio button seen by the loop in Execute.
        /// </summary>
        ProLinkRadioButton radiobutton = null;
        /// <summary>
        /// The SetAlgorithmState label. It is shown only while IsMVInProgress reports true.
        /// </summary>
        LabelControl AlgorithmlabelControl = null;
        /// <summary>
        /// Executes the operation.
        /// </summary>
        public override bool Execute()
        {


            // Begin the Modal Transaction.
            try
            {
                // When DeathByStupidity returns false, Execute skips all setup and returns false
                // below.
                if (DeathByStupidity())
                {
                    // The view model gets this view, the shared database context, the device
                    // context and a fresh device-data snapshot.
                    var mvModel = new MVDeviceData(Device);
                    _mvViewModel = new MVStartPageViewModel(this, _dbContext, Device.Context, mvModel);
                    if (_mvViewModel == null)
                    {
                        return false;
                    }
                    // Looked up before the null check two lines down, so ShowControl receives it
                    // even when it is null.
                    progressBar = _DeviceWidget.GetControl("MeterVerificationProgressStatus");

                    // Stores the control in the status field as well as showing it.
                    status = _DeviceWidget.GetControl("SetAlgorithmState");
                    _DeviceWidget.ShowControl(status);
                    _DeviceWidget.ShowControl(progressBar);

                    if (progressBar == null) return false;

                    var labelcntrl = _DeviceWidget.GetControl("SetAlgorithmState");
                    if (labelcntrl != null)
                    {
                        AlgorithmlabelControl = labelcntrl as LabelControl;
                    }
                    var abortcntrl = _DeviceWidget.GetControl("AbortMessage");
                    if (abortcntrl != null)
                    {
                        abortMessageCntrl = abortcntrl as LabelControl;
                    }
                    // Stays null when the control is absent or has another type. Every later use
                    // is guarded.
                    Resultcontrol = _DeviceWidget.GetControl("DataSaveControl") as ProlinkImageHyperlinkData;
                    if (Resultcontrol != null)
                    {
                        Resultcontrol.SetStatus("True");
                    }
                    // Both a missing control and a control of another type end Execute with false
                    // here.
                    _ProLinkProgressBar = progressBar as ProLinkProgressBar;
                    if (_ProLinkProgressBar == null)
                    {
                        return false;
                    }
                    // Each name is looked up in turn. When a control is missing, that option is
                    // skipped. A control of the wrong type aborts Execute with false.
                    foreach (var str in new string[] { "HoldLastMeterValue", "ContinueMeasuring" })
                    {
                        var controls = _DeviceWidget.GetControl(str);
                        if (controls != null)
                        {
                            radiobutton = controls as ProLinkRadioButton;
                            if (radiobutton == null)
                            {
                                return false;
                            }
                            // The switch goes by the definition name, not by the lookup string, so
                            // a control whose definition carries another name matches neither case
                            // and is passed over.
                            switch (radiobutton.Definition.Name)
                            {
                                case "HoldLastMeterValue":
                                    // Here continue moves the foreach to the next name, so an
                                    // unchecked option writes nothing. When neither option is
                                    // checked, the loop ends and Execute returns true with no
                                    // device write.
                                    if (!radiobutton.IsChecked()) continue;
                                    // Hold-last mode first writes output state 0. A Bad result
                                    // stops Execute before the mode changes.
                                    OutputTypeStatus = Device.Write("OutputStateDuringFCFV", 0);
                                    if (OutputTypeStatus == StatusCode.Bad)
                                    {
                                        return false;
                                    }
                                    mvValue = 1;
                                    // MVMode is set to 1 before the EnableFCFVerification write.
                                    // It therefore stays 1 even when the write is rejected below.
                                    Device.MVMode = mvValue;
                                    var status2 = Device.Write("EnableFCFVerification", mvValue);

                                    // On success, the view model is re-initialised as a baseline
                                    // run and the page is switched to its running layout. The Run
                                    // button is hidden, Abort is shown, and the wizard and value
                                    // buttons are disabled.
                                    if (status2 == ProLink.Core.StatusCode.Good)
                                    {
                                        _mvViewModel.BaselineTestNote = Device.ResourceProvider.GetString("BaselineHoldLastValue");
                                        _mvViewModel.IsMVFieldBaseLine = true; 
                                        _mvViewModel.IsMVFieldBaseLineRun = false;
                                        Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
                                        _mvViewModel.InitializeViewModel();
                                        _ProLinkProgressBar.Visible = true;
                                        ShowHideButtons("RunMeterVerification", false);
                                        ShowHideButtons("AbortMeterVerification", true);
                                        ShowHideControls("SavetoDataBaseInProgress", false);
                                        ShowHideControls("BaselineProgressStatus", true);
                                        ShowHideControls("BaselineCompletedStatus", false);
                                        ShowHideControls("AbortMessage", false);

                                        // False disables all three wizard buttons while the run is
                                        // active.
                                        SetButtonState(false);
                                        ShowHideButtonControl("RunMeterVerification", false);
                                        ShowHideButtonControl("ShowCurrentValues", false);
                                        ShowHideButtonControl("HideCurrentValues", false);
                                        // Moves on to the next radio button, so the
                                        // ContinueMeasuring control is still checked after a
                                        // hold-last start.
                                        continue;

                                    }



                                    // Reached only when the enable write did not return Good. The
                                    // error box combines the rejection text, the device's
                                    // write-protection message and the current time.
                                    ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue")
                                                                        + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                                                                          ResourceProvider.GetString("ProLinkIII"),
                                                                          MessageBoxButtons.OK,
                                                                          MessageBoxImage.Error);
                                    return false;


                                case "ContinueMeasuring":
                                    if (!radiobutton.IsChecked()) continue;

                                    // Continue mode writes 6 and leaves OutputStateDuringFCFV
                                    // alone. Unlike the hold-last branch, MVMode changes only
                                    // after the write succeeds.
                                    var status3 = Device.Write("EnableFCFVerification", 6);
                                    if (status3 == ProLink.Core.StatusCode.Good)
                                    {
                                        Device.MVMode = 6;
                                        _mvViewModel.BaselineTestNote = Device.ResourceProvider.GetString("BaselineContinuemeasuring");
                                        _mvViewModel.IsMVFieldBaseLine = true;
                                        _mvViewModel.IsMVFieldBaseLineRun = false;
                                        Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
                                        _mvViewModel.InitializeViewModel();
                                        _ProLinkProgressBar.Visible = true;
                                        ShowHideButtons("RunMeterVerification", false);
                                        ShowHideButtons("AbortMeterVerification", true);
                                        ShowHideControls("SavetoDataBaseInProgress", false);
                                        ShowHideControls("BaselineProgressStatus", true);
                                        ShowHideControls("BaselineCompletedStatus", false);
                                        ShowHideControls("AbortMessage", false);

                                        SetButtonState(false);
                                        ShowHideButtonControl("RunMeterVerification", false);
                                        ShowHideButtonControl("ShowCurrentValues", false);
                                        ShowHideButtonControl("HideCurrentValues", false);
                                        continue;
                                    }
                                    ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue")
                                                                        + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                                                                          ResourceProvider.GetString("ProLinkIII"),
                                                                          MessageBoxButtons.OK,
                                                                          MessageBoxImage.Error);
                                    return false;




                            }
                        }
                    }

                    // Returned once both options have been processed without error, whether or not
                    // a run was started.
                    return true;




                }
                return false;
            }
            catch (Exception e)
            {
                // Any exception is logged and Execute returns false below, so the caller sees the
                // failure.
                log.Error("Failed to run Meter Verification", e);
            }




            // Reached after a caught exception.
            return false;

        }



        /// <summary>
        /// Save Data To CSV.
        /// </summary>
        public void SaveDataToCSV()
        {
        }

        /// <summary>
        /// True restores the wizard buttons with SetButtonState(true, true, false), and false
        /// disables all three. Nothing happens if the MeterVerificationBaselineWizard widget is
        /// absent or is not a WizardWidget.
        /// </summary>
        public void SetButtonState(bool status)
        {
            IDeviceWidget mvWidget = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            if (mvWidget != null)
            {
                var wizardwidget = mvWidget.Widget as WizardWidget;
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
        /// Toggles the Visible property of a ProLinkButton by name. A missing control, or one of
        /// another type, is silently ignored.
        /// </summary>
        private void ShowHideButtons(string name, bool status)
        {
            var control = _DeviceWidget.GetControl(name);
            if (control != null)
            {
                var buttonControl = control as ProLinkButton;
                if (buttonControl != null)
                {
                    if (status)
                    {
                        buttonControl.Visible = true;
                    }
                    else
                    {
                        buttonControl.Visible = false;
                    }
                }
            }
        }
        /// <summary>
        /// Unlike ShowHideButtons, this enables or disables the button through the widget and
        /// leaves its visibility unchanged. It works only for ProLinkButton controls.
        /// </summary>
        public void ShowHideButtonControl(string name, bool status)
        {
            var control = _DeviceWidget.GetControl(name);
            if (control != null)
            {
                var buttonControl = control as ProLinkButton;
                if (buttonControl != null)
                {
                    if (status)
                    {

                        _DeviceWidget.EnableControl(buttonControl);
                    }
                    else
                    {
                        _DeviceWidget.DisableControl(buttonControl);
                    }
                }
            }
        }
        /// <summary>
        /// Shows or hides a label through the widget and records it in labelcontrol. Controls that
        /// are not labels are ignored.
        /// </summary>
        private void ShowHideControls(string name, bool status)
        {
            var control = _DeviceWidget.GetControl(name);
            if (control != null)
            {
                labelcontrol = control as LabelControl;
                if (labelcontrol != null)
                {
                    if (status)
                    {
                        _DeviceWidget.ShowControl(labelcontrol);
                    }
                    else
                    {
                        _DeviceWidget.HideControl(labelcontrol);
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
        /// Passes the value straight to the bar without clamping. The bar has to have been set by
        /// Execute.
        /// </summary>
        public void UpdateProgress(int progressValue)
        {
            _ProLinkProgressBar.UpdateProgressBarValue(progressValue);
        }





        public void SetStartAbortText(string abortText)
        {

        }



        public void ResetOutputBehavior(bool value)
        {

        }

        /// <summary>
        /// The abort message is hidden on every call, so abortMessageCntrl has to exist. The state
        /// text is shown only while a run is in progress and the label was found.
        /// </summary>
        public void SetAlgorithmState(string algorithmState)
        {
            abortMessageCntrl.Visible = false;
            if (AlgorithmlabelControl != null && IsMVInProgress())
            {
                AlgorithmlabelControl.Visible = true;
                AlgorithmlabelControl.SetLabelText(algorithmState);
            }
        }

        /// <summary>
        /// Puts the page back to idle and shows the given text in the abort label. The progress bar
        /// is hidden and zeroed, the wizard, Run and value buttons are restored, the progress and
        /// state labels are hidden, and the view model is unsubscribed.
        /// </summary>
        public void SetMVStateLabel(string abortMessage)
        {
            _ProLinkProgressBar.Visible = false;
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            SetButtonState(true);
            abortMessageCntrl.Visible = true;
            abortMessageCntrl.SetLabelText(abortMessage);
            ShowHideButtonControl("RunMeterVerification", true);
            ShowHideButtonControl("ShowCurrentValues", true);
            ShowHideButtonControl("HideCurrentValues", true);
            ShowHideControls("BaselineProgressStatus", false);
            ShowHideControls("SetAlgorithmState", false);
            ShowHideButtons("RunMeterVerification", true);
            ShowHideButtons("AbortMeterVerification", false);
            _mvViewModel.IsMVFieldBaseLine = false;
            // Set to true, the same value Execute sets, not cleared.
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            if (Resultcontrol != null)
            {
                Resultcontrol.Visible = false;
            }
            // Unsubscribed last, after all the controls have been updated.
            _mvViewModel.UnSubscribe();
        }
        public void SetMVStateImage(AbortStatus abortStatus)
        {

        }

        /// <summary>
        /// Gives no status text.
        /// </summary>
        public string GetMVStatusText()
        {
            return string.Empty;
        }
        /// <summary>
        /// Always reports that neither the zero nor the configuration changed.
        /// </summary>
        public void GetChangedStatus(out bool zeroChanged, out bool configChanged)
        {
            zeroChanged = false;
            configChanged = false;
        }
        /// <summary>
        /// Returns false, and DoMeterVerification reaches this through _View, so it skips the
        /// held-at-fault prompt.
        /// </summary>
        public bool GetHeldatFaultState()
        {
            return false;
        }

        /// <summary>
        /// Returns false, so DoMeterVerification does not take the held-at-last path.
        /// </summary>
        public bool GetHeldatLastState()
        {
            return false;
        }

        /// <summary>
        /// Returns false, so StartMeterVerification() picks mode 1 rather than 6.
        /// </summary>
        public bool GetContinueState()
        {
            return false;
        }


        public void ShowFailedMsg()
        {
            // Invoke is synchronous, so the rest of the reset waits until the failure box has been
            // dismissed on the UI thread. The control updates that follow run on the calling
            // thread.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("IDS_FCFV_FAILED"), ResourceProvider.GetString("MeterVerification"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
            }));

            // From here on the idle layout is restored exactly as in MVCompleted, with no abort
            // text.
            _ProLinkProgressBar.Visible = false;
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            SetButtonState(true);
            ShowHideButtonControl("RunMeterVerification", true);
            ShowHideButtonControl("ShowCurrentValues", true);
            ShowHideButtonControl("HideCurrentValues", true);
            ShowHideControls("BaselineProgressStatus", false);
            ShowHideControls("SetAlgorithmState", false);
            ShowHideButtons("RunMeterVerification", true);
            ShowHideButtons("AbortMeterVerification", false);
            _mvViewModel.IsMVFieldBaseLine = false;
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            if (Resultcontrol != null)
            {
                Resultcontrol.Visible = false;
            }
            _mvViewModel.UnSubscribe();
        }

        public void AbortMeterVerification(bool isViewtoCloseAfterAbort)
        {

        }


        /// <summary>
        /// Hides the algorithm label and sets the result control's visibility to the flag. The
        /// Abort button is disabled while the image is visible and enabled again when it is hidden.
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

            if (isVisble == true)
            {
                ShowHideButtonControl("AbortMeterVerification", false);
            }
            else
            {
                ShowHideButtonControl("AbortMeterVerification", true);
            }
        }





        /// <summary>
        /// Throws if Execute did not create the view model.
        /// </summary>
        public bool IsMVInProgress()
        {
            return _mvViewModel.IsMVInProgress;
        }
        /// <summary>
        /// Same reset as SetMVStateLabel, except that the abort label is left as it is.
        /// </summary>
        public void MVCompleted()
        {
            _ProLinkProgressBar.Visible = false;
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            SetButtonState(true);
            ShowHideButtonControl("RunMeterVerification", true);
            ShowHideButtonControl("ShowCurrentValues", true);
            ShowHideButtonControl("HideCurrentValues", true);
            ShowHideControls("BaselineProgressStatus", false);
            ShowHideControls("SetAlgorithmState", false);
            ShowHideButtons("RunMeterVerification", true);
            ShowHideButtons("AbortMeterVerification", false);
            _mvViewModel.IsMVFieldBaseLine = false;
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            if (Resultcontrol != null)
            {
                Resultcontrol.Visible = false;
            }
            _mvViewModel.UnSubscribe();
        }

        public void SetMVAbortStatus(string status)
        {

        }


        /// <summary>
        /// Set to this in the constructor.
        /// </summary>
        private IMVStartPage _View;

        /// <summary>
        /// One context per operation, passed to the view model that Execute creates.
        /// </summary>
        private readonly MeterVerificationContext _dbContext = new MeterVerificationContext();


        /// <summary>
        /// Both flags are fixed at construction. CreateMVReport reads them to decide whether to
        /// stamp baseline test details.
        /// </summary>
        private readonly bool IsMVFieldBaseLine = true;
        private readonly bool IsMVFieldBaseLineRun = true;
        /// <summary>
        /// The SetAlgorithmState control as looked up in Execute.
        /// </summary>
        private ProLink.Core.UI.IProLinkControl status;

        /// <summary>
        /// A start goes ahead only when AlgorithmState reads 0. Any other value aborts instead. The
        /// held-at-fault and held-at-last answers choose output state 1 or 0, and when both are
        /// true the later one wins, leaving 0. A Cancel in either prompt returns with nothing
        /// written.
        /// </summary>
        public void DoMeterVerification()
        {
            // A failed parse leaves algoState at 0 and marks the status Bad. The start then
            // depends on the Code check below.
            _StatusCode = GetAlgorithmState(out int algoState);
            bool isTranmsitterStateChanged = false;

            if (algoState == 0)
            {
                int outputState = 0;

                if (_View.GetHeldatFaultState())
                {
                    if (ProlinkMessageBox.Show(IsOnlineSupported ? ResourceProvider.GetString("IDS_FCFV_FAULT_CFG_MSG") : ResourceProvider.GetString("IDS_FCFV_FAULT_VALUE_CFG_MSG"), "UPDATE TITTLE", MessageBoxButtons.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResults.Cancel)
                    {
                        return;
                    }

                    outputState = 1;
                    isTranmsitterStateChanged = true;
                }
                if (_View.GetHeldatLastState())
                {
                    if (ProlinkMessageBox.Show(IsOnlineSupported ? ResourceProvider.GetString("IDS_FCFV_LAST_CFG_MSG") : ResourceProvider.GetString("IDS_FCFV_LAST_VALUE_CFG_MSG"), "UPDATE TITTLE", MessageBoxButtons.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResults.Cancel)
                    {
                        return;
                    }
                    outputState = 0;
                    isTranmsitterStateChanged = true;
                }
                // The output state is written only if a prompt was confirmed. Otherwise
                // _StatusCode still holds the AlgorithmState read result.
                if (isTranmsitterStateChanged)
                {
                    _StatusCode = SetFCFVOutPutState(outputState);
                }

                // Starts only when the last read or write returned code 0. The navigation step,
                // the report and the start run in that order.
                if (_StatusCode.Code == 0u)
                {
                    SetNavigationWorkFlow(WorkFlowName.BeforeMVStart);
                    CreateMVReport();

                    StartMeterVerification();
                }
            }
            else
            {
                // This case no bias and density is calculating so Abort meter verification.
                AbortMeterVerification();
            }
        }
        /// <summary>
        /// Codes 70, 71, 72, 73 and 74, the same set CreateMVReport maps to model strings, abort
        /// with 5. Any other type writes 0. For example, type 79 sets MVMode to 0 and writes 0.
        /// </summary>
        internal StatusCode AbortMeterVerification()
        {
            int currentAlertState = 0;
            if (((Device)Device).Identity.DeviceTypeCode == 70
                || ((Device)Device).Identity.DeviceTypeCode == 72
                || ((Device)Device).Identity.DeviceTypeCode == 73
                || ((Device)Device).Identity.DeviceTypeCode == 71
                || ((Device)Device).Identity.DeviceTypeCode == 74)
            {
                currentAlertState = 5;
            }
            Device.MVMode = currentAlertState;


            _StatusCode = Device.Write("EnableFCFVerification", currentAlertState);
            return _StatusCode;

        }

        private void StartMeterVerification()
        {
            // A local variable, separate from the mvValue field. Continue mode gives 6 and hold
            // mode gives 1, the same values Execute writes.
            int mvValue = _View.GetContinueState() ? 6 : 1;

            _StatusCode = StartMeterVerification(mvValue);
            // Any non-zero code shows the same rejection box that Execute uses. Nothing is rolled
            // back.
            if (_StatusCode.Code != 0u)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue")
                                    + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                                      ResourceProvider.GetString("ProLinkIII"),
                                      MessageBoxButtons.OK,
                                      MessageBoxImage.Error);
            }


        }


        /// <summary>
        /// The write happens first and MVMode is set afterwards, whether or not the write
        /// succeeded.
        /// </summary>
        private ProLink.Core.StatusCode StartMeterVerification(int starMVVal)
        {

            _StatusCode = Device.Write("EnableFCFVerification", starMVVal);

            Device.MVMode = starMVVal;

            return _StatusCode;
        }


        /// <summary>
        /// The value read is converted to a string and parsed. For example, a read of "2" gives
        /// algState 2 with the read status. An unparsable value gives 0 and Bad.
        /// </summary>
        private ProLink.Core.StatusCode GetAlgorithmState(out int algState)
        {
            object value = 0;
            _StatusCode = Device.Read("AlgorithmState", out value);
            // TryParse sets algState to 0 on failure, so callers cannot tell a failed parse from a
            // real 0 except by the status.
            if (!Int32.TryParse(Convert.ToString(value), out algState))
            {
                _StatusCode = Core.StatusCode.Bad;
            }
            return _StatusCode;
        }

        private ProLink.Core.StatusCode SetFCFVOutPutState(int outputState)
        {
            // 1 and 0 are the values DoMeterVerification passes, and Execute writes 0 for
            // hold-last.
            _StatusCode = Device.Write("OutputStateDuringFCFV", outputState);
            return _StatusCode;
        }

        private void SetNavigationWorkFlow(WorkFlowName workFlowName)
        {
            switch (workFlowName)
            {
                case WorkFlowName.BeforeMVStart:
                    break;
                case WorkFlowName.AfterMVComplete:
                    break;
                case WorkFlowName.ViewPreviousReport:
                    break;
                case WorkFlowName.ShowGraph:
                    break;

                case WorkFlowName.ShowReport:
                    break;
                case WorkFlowName.AfterAbort:
                    break;
                case WorkFlowName.MVFailedOffline:
                    break;


            }
        }

        /// <summary>
        /// Filled by CreateMVReport and kept only in these fields.
        /// </summary>
        private MVReport _Report;
        private MVDeviceInfo _DeviceInfo;
        private MVTestInfo _TestInfo;
        private MVDeviceData _MVDeviceData;
        /// <summary>
        /// When not null, CreateMVReport copies the test details from here into the new test info.
        /// </summary>
        private MVTestInfo testInfo;
        /// <summary>
        /// Create meter verification report.
        /// </summary>
        private void CreateMVReport()
        {
            // Each report gets a new GUID and the current time, and starts with Result false.
            _Report = new MVReport();
            _MVDeviceData = new MVDeviceData(Device);
            _Report.CPHartUniqueID = _MVDeviceData.CPHartDeviceID;
            _Report.SensorSerialNumber = _MVDeviceData.SensorSerialNumber;
            _Report.Result = false; //false until result checked
            _Report.ID = Guid.NewGuid().ToString();
            _Report.DateTime = DateTime.Now;
            _TestInfo = new MVTestInfo();

            if (testInfo != null)
            {
                _TestInfo.Company = testInfo.Company;
                _TestInfo.InstrumentOwner = testInfo.InstrumentOwner;
                _TestInfo.Note = testInfo.Note;
                _TestInfo.Telephone = testInfo.Telephone;
                _TestInfo.TestedBy = testInfo.TestedBy;
                _TestInfo.TestName = testInfo.TestName;
                _TestInfo.Location = testInfo.Location;
                _TestInfo.AppService = testInfo.AppService;
            }
            // Baseline details replace the copied test name, note and tester only when
            // IsMVFieldBaseLine is true and IsMVFieldBaseLineRun is false.
            if (IsMVFieldBaseLine && IsMVFieldBaseLineRun == false)
            {
                _TestInfo.TestName = _DeviceWidget.Context.ResourceProvider.GetString("SMVFieldBaseline");
                _TestInfo.Note = "BaselineTestNote";
                _TestInfo.TestedBy = Environment.UserName;
            }

            _DeviceInfo = new MVDeviceInfo();

            // Known type codes map to fixed model strings. Any other code falls back to the device
            // name.
            switch (((Device)Device).Identity.DeviceTypeCode)
            {

                case 70:
                    _DeviceInfo.TransmitterModel = "5700 Configurable I/O";
                    break;
                case 72:
                    _DeviceInfo.TransmitterModel = "5700 Ethernet";
                    break;
                case 73:
                    _DeviceInfo.TransmitterModel = "5700 Foundation Fieldbus";
                    break;

                case 71:
                    _DeviceInfo.TransmitterModel = "5700 Intrinsically Safe I/O";
                    break;

                case 74:
                    _DeviceInfo.TransmitterModel = "5700 PROFIBUS-PA";
                    break;
                case 79:
                    _DeviceInfo.TransmitterModel = "1600 Configurable I/O";
                    break;
                default:
                    _DeviceInfo.TransmitterModel = Device.DeviceName;
                    break;

            }

            _DeviceInfo.Tag = ((Device)Device).Identity.DeviceTag;
            // Read outside the try below, so an exception from this read leaves the method.
            // Failures in the lines inside the try are only logged.
            string sensorModel = Device.ReadValue<string>("SensorType_Str16");
            try
            {
                if (!string.IsNullOrEmpty(sensorModel))
                {
                    _DeviceInfo.SensorModel = sensorModel;
                }
                else { _DeviceInfo.SensorModel = ResourceProvider.GetString("NoSensorConnected"); }

                string serialNumber = Device.ReadValue<string>("FinalAssemblyNumber");
                // An empty serial number leaves TransmitterSerialNumber unset.
                if (!string.IsNullOrEmpty(serialNumber))
                {
                    _DeviceInfo.TransmitterSerialNumber = serialNumber;
                } 
            }
            catch(Exception ex)
            {
                // Logged and swallowed, so a partly filled device info remains in _DeviceInfo.
                log.Error("Exception Captured",ex);
            } 


        }


        public void ShowPreviousTestResult(bool value)
        {
        }
        public void SaveFactoryConfigurationOperation()
        {

        }
    }
}
