/*
 * Starts a field baseline meter verification run from a wizard page and is the IMVStartPage target
 * for the view model it creates. Execute runs a precheck and caches the progress bar and two
 * labels. It writes the selected output hold behaviour, then writes the enable value and, on
 * success, flags the run and switches the page to its running layout. UpdateProgress and
 * SetAlgorithmState update that layout. SetMVStateLabel, ShowFailedMsg and MVCompleted each
 * restore the idle layout and unsubscribe the view model.
 */
using System;
using System.Linq.Expressions;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using ProLink.Controls;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// BaseLine Meter Verification Operation
    /// </summary>
    public class FieldbaselineRunMeterVerificationBaselineOperation : WriteHotItemsOperation, IMVStartPage
    {
        /// <summary>
        /// Each instance creates its own context and passes it to the view model in Execute.
        /// </summary>
        private readonly MeterVerificationContext _dbContext = new MeterVerificationContext();
        /// <summary>
        /// The progress bar and the two labels stay null until Execute finds them. Later callbacks
        /// use them directly, so those callbacks need Execute to have run with the controls
        /// present.
        /// </summary>
        private ProLinkProgressBar _ProLinkProgressBar;
        private MVStartPageViewModel _mvViewModel;
        private LabelControl AlgorithmlabelControl;
        private LabelControl abortMessageCntrl;
        /// <summary>
        /// This starts as Bad, so the run is refused unless a hold-output write happens and
        /// succeeds.
        /// </summary>
        private StatusCode OutputTypeStatus = StatusCode.Bad;
        private int mvValue = -1;
        /// <summary>
        /// Constructor for MV Baseline start page.
        /// </summary>
        /// <param name="DeviceDataConfiguration">Device data configuration</param>
        public FieldbaselineRunMeterVerificationBaselineOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        /// <summary>
        /// Execute Operation.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // If the precheck fails, the method returns before any control is touched or any value
            // is written.
            if(!DeathByStupidity())
            {
                return false;
            }

            IProLinkControl control = _DeviceWidget.GetControl("MVSinglePointBaselineProgress");
            if (control != null)
            {
                // The "as" cast leaves the field null if the control is not a progress bar.
                _ProLinkProgressBar = control as ProLinkProgressBar;
            }

            IProLinkControl controlAlgo = _DeviceWidget.GetControl("SetAlgorithmState");
            if (controlAlgo != null)
            {
                AlgorithmlabelControl = controlAlgo as LabelControl;
            }

            IProLinkControl abortcontrol = _DeviceWidget.GetControl("BaselineAbortMessage");
            if (abortcontrol != null)
            {
                abortMessageCntrl = abortcontrol as LabelControl;
                // The abort label starts hidden; only SetMVStateLabel makes it visible again.
                abortMessageCntrl.Visible = false;
            }

            var mvDevice = new MVDeviceData(Device);
            // The view model receives this instance as its IMVStartPage, along with the shared
            // context and a device wrapper.
            _mvViewModel = new MVStartPageViewModel(this, _dbContext, Device.Context, mvDevice);
            if (_mvViewModel == null)
            {
                return false;
            }
            // Each radio button that exists is checked in turn. A control with one of these names
            // that is not a ProLinkRadioButton ends Execute with false.
            string[] holdOutputNames = { "HeldatLastValue", "HeldatFault" };
            foreach (string holdOutput in holdOutputNames)
            {
                IProLinkControl holdOutputsControl = _DeviceWidget.GetControl(holdOutput);
                if (holdOutputsControl != null)
                {
                    var outputsRadioGroup = holdOutputsControl as ProLinkRadioButton;
                    if (outputsRadioGroup == null)
                        return false;
                    // Inside a case, "continue" moves on to the next radio name, while "break"
                    // only leaves the switch. Example: HeldatLastValue is checked, so 0 is written
                    // and its status is kept. If both were checked, the later HeldatFault write
                    // (value 1) would decide the status.
                    switch (outputsRadioGroup.Definition.Name)
                    {
                        case "HeldatLastValue":
                            {
                                if (!outputsRadioGroup.IsChecked())
                                    continue;
                                OutputTypeStatus = Device.Write("OutputStateDuringFCFV", 0);
                                break;
                            }
                        case "HeldatFault":
                            {
                                if (!outputsRadioGroup.IsChecked())
                                    continue;
                                OutputTypeStatus = Device.Write("OutputStateDuringFCFV", 1);
                                break;
                            }
                    }
                }
            }



            // The status stays Bad if neither radio exists, neither is checked, or the write was
            // rejected. In each case nothing further is written.
            if (OutputTypeStatus == StatusCode.Bad)
                return false;

            mvValue = 7;
            // Device.MVMode and the run flags change only after the device accepts the write.
            if (Device.Write("EnableFCFVerification", mvValue) == StatusCode.Good)
            {
                Device.MVMode = mvValue;
                // Both view model flags and the device flag are set before InitializeViewModel
                // runs.
                _mvViewModel.IsMVFieldBaseLine = true;
                _mvViewModel.IsMVFieldBaseLineRun = true;
                Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
                _mvViewModel.InitializeViewModel();
                // Running layout: the progress bar is reset to 0 and the status item shown. Run is
                // hidden and Abort shown, both factory value buttons are disabled, and the abort
                // message is hidden.
                _ProLinkProgressBar.Visible = true;
                _ProLinkProgressBar.UpdateProgressBarValue(0);
                _DeviceWidget.ShowItem("BaselineProgressStatus");
                ShowHideButtons("RunMeterVerificationBaseline", false);
                ShowHideButtons("AbortMeterVerificationBaseline", true);
                EnableDisableButtonControls("ShowFactoryValues", false);
                EnableDisableButtonControls("HideFactoryValues", false);
                _DeviceWidget.HideItem("BaselineAbortMessage");
                // Passing false turns all three wizard buttons off for the whole run.
                ButtonStatus(false);
            }
            else
            {
                // The rejection message adds the device's write protection text and the time.
                // Nothing in the layout is changed.
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " +
            DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        public void SaveDataToCSV()
        {
        }

        /// <summary>
        /// Set Abort Status of the Single Point Meter Verification Test.
        /// </summary>
        /// <param name="status"></param>
        public void SetMVAbortStatus(string status)
        {

        }
        #region IMVStartPage Implementation

        /// <summary>
        /// This maps true to (true, true, false) and false to all false. SetButtonState maps false
        /// to (true, false, false) instead, so the two must not be swapped.
        /// </summary>
        private void ButtonStatus(bool value)
        {
            var wizardDeviceWidget = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            if (wizardDeviceWidget != null)
            {
                var wizardWidget = wizardDeviceWidget.Widget as ProLink.Controls.WizardWidget;
                if (wizardWidget != null)
                {
                    if (value)
                        wizardWidget.SetButtonState(true, true, false);
                    else
                        wizardWidget.SetButtonState(false, false, false);
                }
            }
        }

        /// <summary>
        /// Show or Hide the buttons.
        /// </summary>
        /// <param name="name"></param>
        private void ShowHideButtons(string name, bool status)
        {
            // Only a control that exists and is a ProLinkButton is affected; any other name is
            // silently ignored.
            var control = _DeviceWidget.GetControl(name);
            if (control != null)
            {
                var objProLinkRunButton = control as ProLinkButton;
                if (objProLinkRunButton != null)
                {
                    if (status)
                        objProLinkRunButton.Visible = true;
                    else
                        objProLinkRunButton.Visible = false;
                }
            }
        }

        /// <summary>
        /// Enable or Disable the button control.
        /// </summary>
        /// <param name="name"></param>
        public void EnableDisableButtonControls(string name, bool status)
        {
            // This works through the widget's enable and disable calls rather than through
            // visibility, so the button stays visible.
            var control = _DeviceWidget.GetControl(name);
            if (control != null)
            {
                var objProLinkRunButton = control as ProLinkButton;
                if (objProLinkRunButton != null)
                {
                    if (status)
                        _DeviceWidget.EnableControl(objProLinkRunButton);
                    else
                        _DeviceWidget.DisableControl(objProLinkRunButton);
                }
            }
        }

        /// <summary>
        /// While selecting the zero controller, the values are cached and displayed during MV result page.
        /// </summary>
        /// <param name="bChanged"></param>
        /// <param name="m_strZeroChangeDetails"></param>
        public void SetZeroChanged(bool bChanged, string m_strZeroChangeDetails)
        {

        }

        /// <summary>
        /// While selecting the apply in zero controller, the values are cached and displayed during MV result page.
        /// </summary>
        /// <param name="bChanged"></param>
        /// <param name="m_strCfgChangeDetails"></param>
        public void SetConfigChanged(bool bChanged, string m_strCfgChangeDetails)
        {

        }

        public void SetRunCounter(string runCounter)
        {

        }

        /// <summary>
        /// The null check makes progress updates a no-op until Execute has found the progress bar.
        /// </summary>
        public void UpdateProgress(int progressValue)
        {
            if (_ProLinkProgressBar != null)
                _ProLinkProgressBar.UpdateProgressBarValue(progressValue);
        }
        public void SetStartAbortText(string abortText)
        {

        }

        public void ResetOutputBehavior(bool value)
        {

        }
        public void SetAlgorithmState(string algorithmState)
        {
            // The abort label is hidden on every call. The algorithm text is shown only while the
            // view model reports a run in progress.
            abortMessageCntrl.Visible = false;

            if (AlgorithmlabelControl != null)
            {
                if (IsMVInProgress())
                {
                    AlgorithmlabelControl.Visible = true;
                    AlgorithmlabelControl.SetLabelText(algorithmState);
                }
            }
        }

         public void SetMVStateLabel(string abortMessage)
        {
            // Restores the idle layout and shows the given text in the abort label. It leaves the
            // wizard buttons as (true, false, false), then unsubscribes the view model as the last
            // step.
            _ProLinkProgressBar.Visible = false;
            _ProLinkProgressBar.UpdateProgressBarValue(0); 
            abortMessageCntrl.Visible = true;
            abortMessageCntrl.SetLabelText(abortMessage);
            _DeviceWidget.HideItem("BaselineProgressStatus");
            ShowHideButtons("AbortMeterVerificationBaseline", false);
            ShowHideButtons("RunMeterVerificationBaseline", true);
            EnableDisableButtonControls("ShowFactoryValues", true);
            EnableDisableButtonControls("HideFactoryValues", true);
            AlgorithmlabelControl.Visible = false;
            _mvViewModel.IsMVFieldBaseLineRun = false;
            _mvViewModel.IsMVFieldBaseLine = false;
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            SetButtonState(false);

            _mvViewModel.UnSubscribe();
        }
        public void SetMVStateImage(AbortStatus abortStatus)
        {

        }

        /// <summary>
        /// To Retrive current MV status text.
        /// </summary>
        /// <returns></returns>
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
            // Dispatcher.Invoke runs the message box on the UI thread and returns only after the
            // user closes it. The layout reset below therefore happens after the message is
            // dismissed.
            System.Windows.Application.Current.Dispatcher.Invoke(
                                System.Windows.Threading.DispatcherPriority.Normal,
                                new Action(() =>
                                {
            ProlinkMessageBox.Show(ResourceProvider.GetString("IDS_FCFV_FAILED"), ResourceProvider.GetString("MeterVerification"),
                                     MessageBoxButtons.Ok, MessageBoxImage.Warning);
                                }
                               ));
            _ProLinkProgressBar.Visible = false;
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            _DeviceWidget.HideItem("BaselineProgressStatus");
            ShowHideButtons("AbortMeterVerificationBaseline", false);
            ShowHideButtons("RunMeterVerificationBaseline", true);
            EnableDisableButtonControls("ShowFactoryValues", true);
            EnableDisableButtonControls("HideFactoryValues", true);
            AlgorithmlabelControl.Visible = false;
            _mvViewModel.IsMVFieldBaseLineRun = false;
            _mvViewModel.IsMVFieldBaseLine = false;
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            // Unlike SetMVStateLabel, this path re-enables the second wizard button.
            SetButtonState(true);
            _mvViewModel.UnSubscribe();
        }


        public bool IsMVInProgress()
        {
            // This reads the view model, which exists only after Execute has created it.
            return _mvViewModel.IsMVInProgress;
        }

        /// <summary>
        /// Aborts the process.
        /// </summary>
        /// <param name="isViewtoCloseAfterAbort">Whether the View to be closed after abort</param>
        public void AbortMeterVerification(bool isViewtoCloseAfterAbort)
        {

        }

        public void SetVisiblityforAnimatedImage(bool isVisble)
        {

        }

        /// <summary>
        /// Same idle reset as ShowFailedMsg, but without a message; the wizard buttons end as
        /// (true, true, false).
        /// </summary>
        public void MVCompleted()
        {
            _ProLinkProgressBar.Visible = false;
            _ProLinkProgressBar.UpdateProgressBarValue(0); 
            _DeviceWidget.HideItem("BaselineProgressStatus");
            ShowHideButtons("AbortMeterVerificationBaseline", false);
            ShowHideButtons("RunMeterVerificationBaseline", true);
            EnableDisableButtonControls("ShowFactoryValues", true);
            EnableDisableButtonControls("HideFactoryValues", true);
            AlgorithmlabelControl.Visible = false;
            _mvViewModel.IsMVFieldBaseLineRun = false;
            _mvViewModel.IsMVFieldBaseLine = false;
            Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            SetButtonState(true);
            _mvViewModel.UnSubscribe();
           
        }

        /// <summary>
        /// Acts only on the baseline wizard, and only when that widget is a WizardWidget.
        /// </summary>
        public void SetButtonState(bool status)
        {
            var wizardDeviceWidget = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            if (wizardDeviceWidget != null)
            {
                var wizardWidget = wizardDeviceWidget.Widget as ProLink.Controls.WizardWidget;
                if (wizardWidget != null)
                {
                    if (status)
                        wizardWidget.SetButtonState(true, true, false);
                    else
                        wizardWidget.SetButtonState(true, false, false);
                }
            }
        }
       public void SaveFactoryConfigurationOperation()
        {

        }

       public void ShowPreviousTestResult(bool value)
       {

       }
        #endregion
    }
}
