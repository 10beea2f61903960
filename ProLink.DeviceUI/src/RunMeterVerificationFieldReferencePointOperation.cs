/*
 * Runs the field reference point step of meter verification from a device widget and serves as the
 * IMVStartPage given to the view model that Execute creates. Execute saves the current LPO and RPO
 * meter factors and, when the IsFRPSuccess feature is on, resets them first. It then writes the
 * output hold state chosen by the radio buttons, enables FCF verification and starts the view
 * model. The fail and abort members write the saved factors back, and MVCompleted copies the
 * current factors into the as-left items and records a Pass result. The shared fields are all set
 * in Execute, so the other members rely on Execute having run first.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ProLink.Core.UI;
using DeviceWidget = ProLink.Core.Client.IDeviceWidget;
using System.Text;
using System.Timers;
using System.Threading;
namespace ProLink.DeviceUI
{
    /// <summary>
    /// Wizard page operation that starts the reference point run and updates the widget's controls,
    /// the wizard buttons and the device's FRPResult as the run ends.
    /// </summary>
    public class RunMeterVerificationFieldReferencePointOperation : WriteHotItemsOperation, IMVStartPage
    {
        /// <summary>
        /// Created on each Execute call with this object as its page; the progress, abort and
        /// completion members read and unsubscribe it.
        /// </summary>
        private MVStartPageViewModel _mvViewModel;
        private readonly MeterVerificationContext _dbContext = new MeterVerificationContext();
        /// <summary>
        /// Progress bar found by name in Execute; stays null if the widget has no
        /// MVSinglePointBaselineProgress control.
        /// </summary>
        private ProLinkProgressBar _ProLinkProgressBar;
        /// <summary>
        /// Status of the last setup write in Execute. It starts Good, so a checked
        /// ContinueMeasuring button, which writes nothing, leaves the run able to continue.
        /// </summary>
        private StatusCode OutputTypeStatus = StatusCode.Good;
        /// <summary>
        /// Stays -1 until Execute sets it to FieldReferencePoint; the same value becomes
        /// Device.MVMode and is written to EnableFCFVerification.
        /// </summary>
        int mvValue = -1;
        /// <summary>
        /// Label that shows the algorithm state and the final message; it is found by name in
        /// Execute.
        /// </summary>
        LabelControl AlgorithmlabelControl;
        /// <summary>
        /// Meter factors read at the start of Execute, before any reset, and written back to the
        /// device on fail and abort.
        /// </summary>
        float _RecoveredLPO;
        float _RecoveredRPO;
        public RunMeterVerificationFieldReferencePointOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            MVDeviceData deviceData = new MVDeviceData(Device);
            _mvViewModel = new MVStartPageViewModel(this, _dbContext, Device.Context, deviceData);
            if(_mvViewModel == null)
            {
                return false;
            }    
            var progressBar = _DeviceWidget.GetControl("MVSinglePointBaselineProgress");
            if (progressBar != null)
            {
                _ProLinkProgressBar = progressBar as ProLinkProgressBar;
            }
            var alLabelControl = _DeviceWidget.GetControl("SetAlgorithmState");
            if (alLabelControl != null)
            {
                AlgorithmlabelControl = alLabelControl as LabelControl;
            }

            IProLinkControl frpMsgControl = _DeviceWidget.GetControl("FieldReferencePointVerificationMessage");
            if (frpMsgControl != null)
            {
                (frpMsgControl as ProLinkStaticTextBlock).Visible = false;
            }

            // Selects the field reference point mode, used both for MVMode and for the enable
            // write further down.
            mvValue = (int)MVStatus.FieldReferencePoint;

            // The current LPO/RPO meter factors are captured first so every abort and fail path
            // can write them back; after a previous successful run the reset below clears them.
            _RecoveredLPO = Device.ReadValue<float>("SMVLPOMeterFactor");
            _RecoveredRPO = Device.ReadValue<float>("SMVRPOMeterFactor");
            // After an earlier successful run, the device factors are reset, a 4 second wait
            // follows, and then the as-found items are filled. SetAsLeftValue always reads
            // SMVLPOMeterFactor and SMVRPOMeterFactor from the device, so the AsFound items
            // receive the values read after the reset.
            if (Device.IsFeatureEnabled("IsFRPSuccess"))
            {
                OutputTypeStatus = Device.Write("ResetSMVMeterFactor", 1);
                if (OutputTypeStatus == StatusCode.Bad)
                {
                    return false;
                }
                // Marks this run as a reset run; the progress status text below and the
                // MVCompleted message both choose their "Reset" resource keys from this flag.
                Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess = true;
                System.Threading.Thread.Sleep(4000);

                SetAsLeftValue("SMVLPOMeterFactorAsFound", "SMVRPOMeterFactorAsFound");
            }

            // Every listed radio button is disabled for the run. Only the two hold options write
            // OutputStateDuringFCFV; ContinueMeasuring has no case and writes nothing. If both
            // hold options were checked, the one later in this array would be written last.
            string[] rbNames = new string[] { "HeldatLastValue", "HeldatFault", "ContinueMeasuring" };
            foreach (var rbName in rbNames)
            {
                IProLinkControl rbControl = _DeviceWidget.GetControl(rbName);
                if (rbControl != null)
                {
                    ProLinkRadioButton radioButton = rbControl as ProLinkRadioButton;
                    bool isRbChecked = radioButton.IsChecked();
                    radioButton.Enabled = false;
                    switch (radioButton.Definition.Name)
                    {
                        case "HeldatLastValue":
                            if (isRbChecked)
                                OutputTypeStatus = Device.Write("OutputStateDuringFCFV", (int)OutputFCFType.Heldat_LastValue);
                            break;
                        case "HeldatFault":
                            if (isRbChecked)
                                OutputTypeStatus = Device.Write("OutputStateDuringFCFV", (int)OutputFCFType.Heldat_Fault);
                            break;
                    }

                }
            }

            // Stops before enabling verification if the reset or the hold state write returned
            // Bad.
            if (OutputTypeStatus == StatusCode.Bad)
            {
                return false;
            }

            // MVMode is set before the enable write, so it keeps this value even when the device
            // rejects that write.
            Device.MVMode = mvValue;

            // The device's answer to the enable write decides the path: Good starts the run and
            // the UI, anything else shows the rejection message and returns false.
            if (Device.Write("EnableFCFVerification", mvValue) == StatusCode.Good)
            {
                EnableDisableButtonControls("RunMeterVerificationBaseline", true);
                _mvViewModel.IsMVFieldBaseLine = true;
                _mvViewModel.IsMVFieldBaseLineRun = true;
                Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
                Device.MVFieldReferencePoint.IsMVFieldReferencePoint = true;
                AlgorithmlabelControl.Visible = true;

                // Chooses the resource key for the first algorithm label. Device type code 75 at
                // software revision 15 gets CaptureData; revision 14, or any other type code, gets
                // InitializingNotchFilters.
                string sdControl = Device.Identity.DeviceTypeCode == 75 && Device.Identity.SoftwareRevision >= 15 ? "CaptureData" : "InitializingNotchFilters";

                AlgorithmlabelControl.SetLabel(_DeviceWidget.ResourceProvider.GetString(sdControl));
                // Sets the progress bar to 1 so the run shows as started before the first progress
                // report arrives.
                _ProLinkProgressBar.UpdateProgressBarValue(1);
                _mvViewModel.isTestStarted = true;
                var portraitProgressStatusControl = _DeviceWidget.GetControl("BaselineProgressStatus");
                if (portraitProgressStatusControl != null)
                {
                    var labelControl = portraitProgressStatusControl as LabelControl;
                    if (labelControl != null)
                    {
                        if (Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess)
                        {
                            labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("ResetReferencePointProgressStatus"));
                        }
                        else
                        {
                            labelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("ReferencePointProgressStatus"));
                        }

                    }
                }
                _DeviceWidget.ShowItem("BaselineProgressStatus");
                // Clears the previous result; the end paths later set it to Pass, Fail,
                // DeviceAbort or ManualAbort.
                _DeviceWidget.Device.MVFieldReferencePoint.FRPResult = string.Empty;
                // Blocks the calling thread for 2 seconds before the view model is initialized.
                System.Threading.Thread.Sleep(2000);
                _mvViewModel.InitializeViewModel();
                // Disables all three wizard buttons while the run is in progress.
                ButtonStatus(false);
            }
            else
            {
                // The message combines the rejection text, the device's write protection message
                // and the current local time.
                var message = ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " " + "\n " + DateTime.Now.ToString();
                ProlinkMessageBox.Show(message, ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
                             System.Windows.MessageBoxImage.Error);
                return false;
            }
            return true;
        }


        public void SaveDataToCSV()
        {

        }
        /// <summary>
        /// Ends an aborted run. It hides the progress status, restores the saved factors, and sets
        /// FRPResult to ManualAbort when the view model reports a manual abort and to DeviceAbort
        /// otherwise.
        /// </summary>
        public void SetMVAbortStatus(string status)
        {
            int data = 0;
            _DeviceWidget.HideItem("BaselineProgressStatus");
            AlgorithmlabelControl.Visible = true;
            _mvViewModel.IsMVFieldBaseLineRun = false;
            _mvViewModel.IsMVFieldBaseLine = false;
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            //Start abort button
            var StartAbortButton = _DeviceWidget.GetControl("RunMeterVerificationBaseline");
            _DeviceWidget.Device.MVFieldReferencePoint.FRPResult = "DeviceAbort";
            // The factors read before the run started are written back.
            Device.Write("SMVLPOMeterFactor", _RecoveredLPO);
            Device.Write("SMVRPOMeterFactor", _RecoveredRPO);
            // A manual abort disables the start/abort button while the device is still leaving
            // verification.
            if (_mvViewModel.isManualAborted)
            {
                _DeviceWidget.Device.MVFieldReferencePoint.FRPResult = "ManualAbort";
                _DeviceWidget.DisableControl(StartAbortButton);
                // On devices without the IsHart feature, a wait cursor is shown and
                // MeterVerificationEnabled is polled. Each pass reads the device again, and the
                // loop exits once the read returns 0. Cursor changes go through the application
                // dispatcher so they apply on the UI thread.
                if (!Device.IsFeatureEnabled("IsHart"))
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => { System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait; }), System.Windows.Threading.DispatcherPriority.Normal);
                    do
                    {
                        data = Device.ReadValue<int>("MeterVerificationEnabled");
                    } while (data != 0);
                    System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => { System.Windows.Input.Mouse.OverrideCursor = Cursors.Arrow; }), System.Windows.Threading.DispatcherPriority.Normal);
                }
            }
            // Re-enables the button on every abort path, including the one disabled just above.
            _DeviceWidget.EnableControl(StartAbortButton);
            // Re-enables the two hold radio buttons that Execute disabled.
            string[] rbNames = new string[] { "HeldatLastValue", "HeldatFault" };
            foreach (var rbName in rbNames)
            {
                IProLinkControl rbControl = _DeviceWidget.GetControl(rbName);
                if (rbControl != null)
                {
                    ProLinkRadioButton radioButton = rbControl as ProLinkRadioButton;
                    if (radioButton != null)
                    {
                        radioButton.Enabled = true;
                    }
                }
            }
            // Unsubscribe is called before the wizard buttons change, for both kinds of abort.
            _mvViewModel.UnSubscribe();
            SetButtonState(false);
            SetCloseButtonState(true);
            // Only a device abort closes the widget; after a manual abort the widget stays open.
            if (_DeviceWidget.Device.MVFieldReferencePoint.FRPResult != "ManualAbort")
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => { _DeviceWidget.Widget.OnRequestCloseDeviceWidget(); }), System.Windows.Threading.DispatcherPriority.Normal);
            }
        }
        /// <summary>
        /// Sets the three flags of the MVFieldReferencePointWizard: true passes (false, true,
        /// false) and false clears all three. Nothing happens if that widget is missing or is not a
        /// WizardWidget.
        /// </summary>
        private void ButtonStatus(bool value)
        {
            IDeviceWidget wizardWidgetDevice = Device.Context.GetWidget("MVFieldReferencePointWizard");
            if (wizardWidgetDevice != null)
            {
                WizardWidget wizardWidget = wizardWidgetDevice.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    if (value)
                    {
                        wizardWidget.SetButtonState(false, true, false);
                    }
                    else
                        wizardWidget.SetButtonState(false, false, false);
                }
            }

        }
        /// <summary>
        /// SetCloseButtonState
        /// </summary>
        /// <param name="value"></param>
        public void SetCloseButtonState(bool value)
        {
            // Looks up the wizard widget on every call; does nothing if it cannot be found or
            // cast.
            IDeviceWidget wizardWidgetDevice = Device.Context.GetWidget("MVFieldReferencePointWizard");
            if (wizardWidgetDevice != null)
            {
                WizardWidget wizardWidget = wizardWidgetDevice.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    wizardWidget.SetCloseButtonState(value);
                }
            }
        }
        /// <summary>
        /// Shows or hides a named control only when it is a ProLinkButton; other control types and
        /// missing names are ignored.
        /// </summary>
        private void ShowHideButtons(string name, bool status)
        {
            var Control = _DeviceWidget.GetControl(name);
            if (Control != null)
            {
                ProLinkButton button = Control as ProLinkButton;
                if (button != null)
                {
                    if (status)
                    {
                        button.Visible = true;

                    }
                    else
                        button.Visible = false;

                }
            }
        }
        /// <summary>
        /// Enables or disables a named button through the widget rather than by setting the
        /// button's own property. Names that are missing, or that are not buttons, are ignored.
        /// </summary>
        public void EnableDisableButtonControls(string name, bool status)
        {
            var Control = _DeviceWidget.GetControl(name);
            if (Control != null)
            {
                ProLinkButton button = Control as ProLinkButton;
                if (button != null)
                {
                    if (status)
                    {
                        _DeviceWidget.EnableControl(button);
                    }
                    else
                        _DeviceWidget.DisableControl(button);

                }
            }
        }

        /// <summary>
        /// These IMVStartPage members are empty on this page.
        /// </summary>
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
        /// Besides moving the progress bar, each call reads both meter factors from the device and
        /// shows them in the as-left items.
        /// </summary>
        public void UpdateProgress(int progressValue)
        {
            if (_ProLinkProgressBar != null)
            {
                _ProLinkProgressBar.UpdateProgressBarValue(progressValue);
            }
            SetAsLeftValue("SMVLPOMeterFactor", "SMVRPOMeterFactor");
        }

        /// <summary>
        /// Interface implementation, check IMVStartPage.cs
        /// </summary>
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
        /// Guarded because the label is only set when Execute found a SetAlgorithmState control.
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
        /// Shows the progress status again and disables the start button. When SetMVAbortStatus has
        /// already recorded ManualAbort, the saved factors are written back once more and the view
        /// model is unsubscribed.
        /// </summary>
        public void SetMVStateLabel(string abortMessage)
        {
            _DeviceWidget.ShowItem("BaselineProgressStatus");
            AlgorithmlabelControl.Visible = true;
            EnableDisableButtonControls("RunMeterVerificationBaseline", false);
            if (_DeviceWidget.Device.MVFieldReferencePoint.FRPResult == "ManualAbort")
            {
                Device.Write("SMVLPOMeterFactor", _RecoveredLPO);
                Device.Write("SMVRPOMeterFactor", _RecoveredRPO);
                _mvViewModel.UnSubscribe();
            }
            ButtonStatus(false);
        }
        public void SetMVStateImage(AbortStatus abortStatus)
        {

        }
        /// <summary>
        /// These members return fixed defaults: an empty status text and false for each change and
        /// hold state.
        /// </summary>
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
        /// <summary>
        /// Handles a failed run. The progress bar goes back to 0, the start button is shown, the
        /// wizard buttons and hold radio buttons are re-enabled, the result becomes Fail, the saved
        /// factors are restored, and the widget is asked to close on the UI thread.
        /// </summary>
        public void ShowFailedMsg()
        {
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            _DeviceWidget.HideItem("BaselineProgressStatus");
            ShowHideButtons("RunMeterVerificationBaseline", true);
            AlgorithmlabelControl.Visible = false;
            _mvViewModel.IsMVFieldBaseLineRun = false;
            _mvViewModel.IsMVFieldBaseLine = false;
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            SetButtonState(true);
            _mvViewModel.UnSubscribe();
            _DeviceWidget.Device.MVFieldReferencePoint.FRPResult = "Fail";
            Device.Write("SMVLPOMeterFactor", _RecoveredLPO);
            Device.Write("SMVRPOMeterFactor", _RecoveredRPO);
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => { _DeviceWidget.Widget.OnRequestCloseDeviceWidget(); }), System.Windows.Threading.DispatcherPriority.Normal);
        }
        /// <summary>
        /// Delegates to the view model; before Execute has created it, _mvViewModel is null.
        /// </summary>
        public bool IsMVInProgress()
        {
            return _mvViewModel.IsMVInProgress;
        }
        public void AbortMeterVerification(bool isViewtoCloseAfterAbort)
        {

        }
        /// <summary>
        /// Hides the algorithm label when Execute found one.
        /// </summary>
        public void SetVisiblityforAnimatedImage(bool isVisble)
        {
            if (AlgorithmlabelControl != null)
            {
                AlgorithmlabelControl.Visible = false;
            }
        }
        /// <summary>
        /// Handles a successful run. The final message uses the Reset key when Execute reset the
        /// factors first. The current device factors are copied into the as-left items,
        /// IsFieldBaseLineCompleted is set to 1 and FRPResult to Pass, and the widget is asked to
        /// close.
        /// </summary>
        public void MVCompleted()
        {
            AlgorithmlabelControl.Visible = true;
            if (Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess)
            {
                AlgorithmlabelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("ResetSuccessReferencePoint"));
            }
            else
            {
                AlgorithmlabelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("SuccessReferencePoint"));
            }
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            _DeviceWidget.HideItem("BaselineProgressStatus");
            ShowHideButtons("RunMeterVerificationBaseline", true);
            _mvViewModel.IsMVFieldBaseLineRun = false;
            _mvViewModel.IsMVFieldBaseLine = false;
            _mvViewModel.IsMVFieldReferencePoint = false;
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            SetAsLeftValue("SMVLPOMeterFactor", "SMVRPOMeterFactor");
            _mvViewModel.UnSubscribe();
            SetCloseButtonState(true);
            _DeviceWidget.SetUserValue("IsFieldBaseLineCompleted", 1);
            _DeviceWidget.Device.MVFieldReferencePoint.FRPResult = "Pass";
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => { _DeviceWidget.Widget.OnRequestCloseDeviceWidget(); }), System.Windows.Threading.DispatcherPriority.Normal);

        }
        /// <summary>
        /// True passes (true, false, false) to the wizard and re-enables the two hold radio
        /// buttons; false clears all three wizard flags and leaves the radio buttons as they are.
        /// </summary>
        public void SetButtonState(bool status)
        {
            IDeviceWidget wizardWidgetDevice = Device.Context.GetWidget("MVFieldReferencePointWizard");
            if (wizardWidgetDevice != null)
            {
                WizardWidget wizardWidget = wizardWidgetDevice.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    if (status)
                    {
                        wizardWidget.SetButtonState(true, false, false);
                        string[] rbNames = new string[] { "HeldatLastValue", "HeldatFault" };
                        foreach (var rbName in rbNames)
                        {
                            IProLinkControl rbControl = _DeviceWidget.GetControl(rbName);
                            if (rbControl != null)
                            {
                                ((ProLinkRadioButton)rbControl).Enabled = true;
                            }
                        }
                    }
                    else
                        wizardWidget.SetButtonState(false, false, false);
                }
            }
        }
        public void SaveFactoryConfigurationOperation()
        {

        }
        /// <summary>
        /// The two names only choose which data items are filled. The values always come from
        /// device reads of SMVLPOMeterFactor and SMVRPOMeterFactor, and a read is skipped when its
        /// item is not found.
        /// </summary>
        public void SetAsLeftValue(string lpoSMVMeterFactor, string rpoSMVMeterFactor)
        {
            DataItem lpoSMVMeter = _DeviceWidget.GetItem(lpoSMVMeterFactor);
            if (lpoSMVMeter != null)
            {
                float SMVLPOFactorValue = Device.ReadValue<float>("SMVLPOMeterFactor");
                lpoSMVMeter.SetValue(SMVLPOFactorValue);

            }
            DataItem RpoSmvMeter = _DeviceWidget.GetItem(rpoSMVMeterFactor);
            if (RpoSmvMeter != null)
            {
                float SMVRonewFactorValue = Device.ReadValue<float>("SMVRPOMeterFactor");
                RpoSmvMeter.SetValue(SMVRonewFactorValue);
            }
        }
    }

}
