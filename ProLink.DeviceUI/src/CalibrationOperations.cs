/*
 * Runs the meter-verification field-baseline step of a wizard and a separate stiffness-bias write.
 * RunMeterVerificationBaselineOperation.Execute looks up the widget's controls by name and caches
 * them in fields. It writes the chosen output-hold mode and the verification-enable value to the
 * device, then starts an MVStartPageViewModel that is given this page. The IMVStartPage members
 * move the page between running, aborted, failed and completed layouts, and they use the controls
 * cached by Execute, so Execute must run first. On completion, VerifyLPO_RPO checks stiffness,
 * damping and mass readings against limits and marks the values that fall outside them.
 * UpdateMVBiasOperation writes two bias values taken from the widget.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ExcelDataReader;
using ExcelDataReader.Exceptions;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Wizard page operation that starts a field-baseline verification run and serves as the
    /// IMVStartPage for its view model. Most IMVStartPage members are empty here or return fixed
    /// values.
    /// </summary>
    public class RunMeterVerificationBaselineOperation : WriteHotItemsOperation, IOperation, IMVStartPage
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private ProLinkProgressBar _ProLinkProgressBar;
        /// <summary>
        /// Database context handed to the view model in Execute; this class does not read it
        /// itself.
        /// </summary>
        private readonly MeterVerificationContext _dbContext = new MeterVerificationContext();
        private MVStartPageViewModel _mvViewModel;
        private ProLink.Controls.LabelControl AlgorithmlabelControl;
        private ProLink.Controls.LabelControl abortMessageCntrl;
        private ProlinkImageHyperlinkData Resultcontrol;
        /// <summary>
        /// Starts as Bad and changes only when a checked hold-mode radio button is written in
        /// Execute, so it stays Bad when neither is checked.
        /// </summary>
        StatusCode OutputTypeStatus = StatusCode.Bad;
        /// <summary>
        /// Holds -1 until Execute sets it to the value written to EnableFCFVerification.
        /// </summary>
        int mvValue = -1;
        /// <summary>
        /// Out-of-range message control, found and hidden in Execute; VerifyLPO_RPO later writes
        /// its text.
        /// </summary>
        private IProLinkControl _control;
        private ProLinkGroupBoxLayout groupBoxUpdateHeader;
        public RunMeterVerificationBaselineOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
        }
        #region IOperation

        /// <summary>
        /// Returns true once the device accepts the enable write. The close button is disabled on
        /// entry, and each false return re-enables it before leaving.
        /// </summary>
        public override bool Execute()
        {
            SetCloseButtonState(false);
            // Hides any out-of-range message left from an earlier run.
            _control = _DeviceWidget.GetControl("OutOfRangeMessage");

            if (_control != null)
            {
                _DeviceWidget.HideControl(_control);
            }

            MVDeviceData data = new MVDeviceData(Device);
            _mvViewModel = new MVStartPageViewModel(this, _dbContext, Device.Context, data);
            if (_mvViewModel == null) { return false; };
            var ProgressBar = _DeviceWidget.GetControl("MVSinglePointBaselineProgress");
            if (ProgressBar != null)
            {
                _ProLinkProgressBar = ProgressBar as ProLinkProgressBar;
            }
            var fillSensorGroupBox = _DeviceWidget.GetControl("Step4FillSensorWidgetGrid");
            if (fillSensorGroupBox != null)
            {
                groupBoxUpdateHeader = fillSensorGroupBox as ProLinkGroupBoxLayout;
            }
            var algorithmCntrl = _DeviceWidget.GetControl("SetAlgorithmState");
            if (algorithmCntrl != null)
            {
                AlgorithmlabelControl = algorithmCntrl as ProLink.Controls.LabelControl;
            }
            var abortMessageControl = _DeviceWidget.GetControl("BaselineAbortMessage");
            if (abortMessageControl != null)
            {
                abortMessageCntrl = abortMessageControl as ProLink.Controls.LabelControl;
                abortMessageCntrl.Visible = false;
            }

            Resultcontrol = _DeviceWidget.GetControl("DataSaveControl") as ProlinkImageHyperlinkData;
            Resultcontrol.Visible = false;

            // The hold-mode radio buttons are locked for the run. The checked one selects the
            // value for OutputStateDuringFCFV: 0 for HeldatLastValue, 1 for HeldatFault.
            foreach (string lItemName in new string[] { "HeldatLastValue", "HeldatFault" })
            {
                IProLinkControl lControl = _DeviceWidget.GetControl(lItemName);
                if (lControl != null)
                {
                    var radioControl = lControl as Controls.ProLinkRadioButton;
                    radioControl.Enabled = false;
                    switch (radioControl.Definition.Name)
                    {
                        case "HeldatLastValue":
                            if (radioControl.IsChecked() == true)
                                OutputTypeStatus = Device.Write("OutputStateDuringFCFV", 0);
                            break;

                        case "HeldatFault":
                            if (radioControl.IsChecked() == true)
                                OutputTypeStatus = Device.Write("OutputStateDuringFCFV", 1);
                            break;

                        default:
                            break;
                    }
                }
            }

            // Stops here when no hold mode was written successfully, unless the IsETO45361_4200
            // feature is enabled, in which case the run goes on without one.
            if (OutputTypeStatus == StatusCode.Bad && !Device.IsFeatureEnabled("IsETO45361_4200"))
            {
                SetCloseButtonState(true);
                return false;
            }

            // The same value goes to Device.MVMode and to the EnableFCFVerification write below.
            mvValue = 7;
            Device.MVMode = this.mvValue;

            if (Device.Write("EnableFCFVerification", mvValue) == StatusCode.Good)
            {
                _mvViewModel.IsMVFieldBaseLine = true;

                _mvViewModel.IsMVFieldBaseLineRun = true;
                Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
                _ProLinkProgressBar.Visible = true;
                AlgorithmlabelControl.Visible = true;
                // Picks the first status label by device: type code 75 with software revision 15
                // or later shows CaptureData. Type 75 at revision 14, or any other type code,
                // shows InitializingNotchFilters.
                string radioButtonlabel = (this.Device.Identity.DeviceTypeCode == 75 && this.Device.Identity.SoftwareRevision >= 15) ? "CaptureData" : "InitializingNotchFilters";
                AlgorithmlabelControl.SetLabel(_DeviceWidget.ResourceProvider.GetString(radioButtonlabel));
                // Puts the bar at 5 so the page shows the run has started before the view model
                // reports progress.
                _ProLinkProgressBar.UpdateProgressBarValue(5);
                _mvViewModel.isTestStarted = true;
                _DeviceWidget.ShowItem("BaselineProgressStatus");
                // Swaps Run for Abort and locks the factory-value buttons while the run is active.
                ShowHideButtons("RunMeterVerificationBaseline", false);
                EnableDisableButtonControls("RunMeterVerificationBaseline", false);
                ShowHideButtons("AbortMeterVerificationBaseline", true);
                EnableDisableButtonControls("ShowFactoryValues", false);
                EnableDisableButtonControls("HideFactoryValues", false);
                _DeviceWidget.HideItem("BaselineAbortMessage");
                // Blocks the calling thread for two seconds before the view model is initialized.
                System.Threading.Thread.Sleep(2000);
                _mvViewModel.InitializeViewModel();
                // Disables every wizard navigation button and the close button for the length of
                // the run.
                ButtonStatus(false);
            }
            else
            {
                // The rejection message joins the rejected-value text, the device's
                // write-protection message and the current local time.
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                SetCloseButtonState(true);
                return false; 
            }
            return (true);
        }

        #endregion IOperation

        public void SaveDataToCSV()
        {
            
        }

        /// <summary>
        /// Puts the page back into its pre-run layout after an abort and shows the abort message.
        /// After a manual abort, the Run button stays disabled until the device is ready again.
        /// Non-HART devices with type codes 70, 71 or 72, and FRP devices, are polled until they
        /// report it. All other devices get a fixed 20-second wait.
        /// </summary>
        public void SetMVAbortStatus(string status)
        {
            abortMessageCntrl.Visible = true;
            int state = 0;
            string item = string.Empty;
            _DeviceWidget.HideItem("BaselineProgressStatus");
            EnableDisableButtonControls("ShowFactoryValues", true);
            EnableDisableButtonControls("HideFactoryValues", true);
            AlgorithmlabelControl.Visible = true;
            _mvViewModel.IsMVFieldBaseLineRun = false;
            _mvViewModel.IsMVFieldBaseLine = false;
            this.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            _ProLinkProgressBar.Visible = false;
            ShowHideButtons("AbortMeterVerificationBaseline", false);
            ShowHideButtons("RunMeterVerificationBaseline", true);
            IProLinkControl EnableDisableControls = _DeviceWidget.GetControl("RunMeterVerificationBaseline");
            // This status text is replaced at the end of the method by the generic
            // FieldBaseLineAborted_label text.
            this.abortMessageCntrl.SetLabelText(status);
            this.Resultcontrol.Visible = false;
            if (_mvViewModel.isManualAborted)
            {
                _DeviceWidget.DisableControl(EnableDisableControls);
                if ((!Device.IsFeatureEnabled("IsHart")) && ((Device.Identity.DeviceTypeCode == 72) || (Device.Identity.DeviceTypeCode == 71) || (Device.Identity.DeviceTypeCode == 70) || (Device.IsFRPDevice)))
                {
                    item = "MeterVerificationEnabled";

                    // Cursor changes go through the application dispatcher so they run on the UI
                    // thread whichever thread calls this method.
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    }));
                    // Reads MeterVerificationEnabled over and over, with no delay and no limit,
                    // and leaves the loop only once the device returns 0.
                    do
                    {
                        state = this.Device.ReadValue<int>(item);
                    }
                    while (state != 0);

                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    }));
                    // Blocks the calling thread for 20 seconds while the wait cursor is shown.
                    System.Threading.Thread.Sleep(20000);
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                    }));
                }

                _DeviceWidget.EnableControl(EnableDisableControls);
            }
            _DeviceWidget.EnableControl(EnableDisableControls);
            // Unlocks the hold-mode radio buttons that Execute locked, skipping any that are
            // missing or are not radio buttons.
            foreach (string lItemName in new string[] { "HeldatLastValue", "HeldatFault" })
            {
                IProLinkControl lControl = _DeviceWidget.GetControl(lItemName);
                if (lControl != null)
                {
                    var radioControl = lControl as Controls.ProLinkRadioButton;
                    if (radioControl != null)
                    {
                        radioControl.Enabled = true;
                    }
                }
            }
            // Detaches the view model once the run is over; ShowFailedMsg and MVCompleted do the
            // same.
            _mvViewModel.UnSubscribe();

            this.abortMessageCntrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("FieldBaseLineAborted_label"));
            // SetButtonState(false) disables the wizard navigation buttons, while the close button
            // is enabled again.
            SetButtonState(false);
            SetCloseButtonState(true);
        }

        /// <summary>
        /// Sets the wizard buttons for run state. With true only the middle flag of SetButtonState
        /// is enabled and the close button is enabled; with false all three flags and the close
        /// button are disabled. Does nothing if the wizard widget is missing or is not a
        /// WizardWidget.
        /// </summary>
        void ButtonStatus(bool value)
        {
            IDeviceWidget lwidget = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            if (lwidget != null)
            {
                WizardWidget mvbaselinewidget = lwidget.Widget as WizardWidget;

                if (mvbaselinewidget != null)
                {
                    if (value)
                        mvbaselinewidget.SetButtonState(false, true, false);
                    else
                        mvbaselinewidget.SetButtonState(false, false, false);
                    mvbaselinewidget.SetCloseButtonState(value);
                }
            }
        }

        /// <summary>
        /// Does nothing when the MeterVerificationBaselineWizard widget is missing or is not a
        /// WizardWidget, so callers need no checks.
        /// </summary>
        public void SetCloseButtonState(bool value)
        {
            IDeviceWidget lwidget = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            if (lwidget != null)
            {
                WizardWidget mvbaselinewidget = lwidget.Widget as WizardWidget;

                if (mvbaselinewidget != null)
                {
                    mvbaselinewidget.SetCloseButtonState(value);
                }
            }
        }

        /// <summary>
        /// Sets a button's visibility by control name; a missing name, or a control that is not a
        /// ProLinkButton, is ignored without error.
        /// </summary>
        void ShowHideButtons(string name, bool status)
        {
            IProLinkControl lControl = _DeviceWidget.GetControl(name);
            if (lControl != null)
            {
                var baselineButton = lControl as ProLinkButton;
                if (baselineButton != null)
                {
                    if (status)
                    {
                        baselineButton.Visible = true;
                    }
                    else
                    {
                        baselineButton.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Enables or disables a button through the widget by control name; a missing name, or a
        /// control that is not a ProLinkButton, is ignored.
        /// </summary>
        public void EnableDisableButtonControls(string name, bool status)
        {
            IProLinkControl lControl = _DeviceWidget.GetControl(name);
            if (lControl != null)
            {
                var baselineButton = lControl as ProLinkButton;
                if (baselineButton != null)
                {
                    if (status)
                    {
                        _DeviceWidget.EnableControl(baselineButton);
                    }
                    else
                    {
                        _DeviceWidget.DisableControl(baselineButton);
                    }
                }
            }
        }

        /// <summary>
        /// Members from here through SetRunCounter satisfy IMVStartPage and do nothing on this
        /// page.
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
        /// Ignored if Execute found no progress bar control.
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
        /// Shows the given algorithm state text; ignored if the label control was not found.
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
        /// Restores the running layout: Abort visible, Run hidden, navigation locked. The
        /// abortMessage argument is not used.
        /// </summary>
        public void SetMVStateLabel(string abortMessage)
        {
            _DeviceWidget.ShowItem("BaselineProgressStatus");
            EnableDisableButtonControls("ShowFactoryValues", true);
            EnableDisableButtonControls("HideFactoryValues", true);
            AlgorithmlabelControl.Visible = true;
            _ProLinkProgressBar.Visible = true;
            ShowHideButtons("AbortMeterVerificationBaseline", true);
            ShowHideButtons("RunMeterVerificationBaseline", false);
            ButtonStatus(false);
        }

        /// <summary>
        /// The members from here to GetContinueState do nothing or return fixed values: an empty
        /// string and false.
        /// </summary>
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

        /// <summary>
        /// Handles a failed run. The warning is shown on the UI thread, then the page returns to
        /// its pre-run layout.
        /// </summary>
        public void ShowFailedMsg()
        {
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("IDS_FCFV_FAILED"), ResourceProvider.GetString("MeterVerification"), MessageBoxButtons.OK, MessageBoxImage.Warning);
            }));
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
            this.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            // Execute sets isTestStarted to true, so this call re-enables the navigation buttons
            // and radio buttons only if that flag has since been cleared. Otherwise it disables
            // all navigation.
            SetButtonState(true);
            _mvViewModel.UnSubscribe();
        }

        /// <summary>
        /// Reads the view model's flag, so it needs Execute to have created the view model.
        /// </summary>
        public Boolean IsMVInProgress()
        {
            return _mvViewModel.IsMVInProgress;
        }

        public void AbortMeterVerification(bool isViewtoCloseAfterAbort)
        {

        }

        /// <summary>
        /// Hides the algorithm label, marks the result control with status "True", and shows or
        /// hides it as asked.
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
        /// Handles a successful run. It shows the success label, reveals the advanced-settings
        /// controls and puts a check mark on the fill-sensor group header. It runs the range check,
        /// re-enables closing, and records IsFieldBaseLineCompleted as 1 in the widget's user
        /// values.
        /// </summary>
        public void MVCompleted()
        {
            _ProLinkProgressBar.Visible = false;
            AlgorithmlabelControl.Visible = true;
            AlgorithmlabelControl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("SuccessMV"));
            var AdvancedSettingsGrp = _DeviceWidget.GetControl("AdvancedSettingsShowFactoryValues");
            _DeviceWidget.ShowControl(AdvancedSettingsGrp);
            _ProLinkProgressBar.UpdateProgressBarValue(0);
            _DeviceWidget.HideItem("BaselineProgressStatus");
            ShowHideButtons("AbortMeterVerificationBaseline", false);
            ShowHideButtons("RunMeterVerificationBaseline", true);
            EnableDisableButtonControls("ShowFactoryValues", true);
            EnableDisableButtonControls("HideFactoryValues", true);
            _mvViewModel.IsMVFieldBaseLineRun = false;
            this.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            Resultcontrol.Visible = false;
            _mvViewModel.IsMVFieldBaseLine = false;
            if (groupBoxUpdateHeader != null)
            {
               groupBoxUpdateHeader.AttachImageWithHeader("Images/Green_Checkmark.png");
            }
            _mvViewModel.UnSubscribe();
            // Runs after the view model is detached, so the range check reads the device values as
            // they were at completion.
            VerifyLPO_RPO();
            var mvRadioControl = _DeviceWidget.GetControl("AdvancedSettingsShowFactoryValues");
            if (mvRadioControl != null)
            {
                var data = mvRadioControl as ProLinkGroupExpander;
                if (data != null)
                {
                    data.Visible = true;
                }
            }

            var mvAdvRadioControl = _DeviceWidget.GetControl("AdvancedSettings_Exp");
            if (mvAdvRadioControl != null)
            {
                var data = mvAdvRadioControl as ExpanderLayout;
                if (data != null)
                {
                    data.Visible = true;
                }
            }
            SetCloseButtonState(true);
            _DeviceWidget.SetUserValue("IsFieldBaseLineCompleted", 1);
        }
        /// <summary>
        /// Flags each baseline value as out of range. Damping, MassLPO and MassRPO are flagged when
        /// they read exactly 0. The stiffness readings are flagged when they fall outside limits
        /// from the workbook row for the sensor model. If the workbook is missing, the model is not
        /// found or the limits are blank, the stiffness flags stay false. Any exception inside the
        /// workbook step is logged, and labels are still set from whatever flags were reached.
        /// </summary>
        void VerifyLPO_RPO()
        {
            byte rowindex = 0;
            // The sensor model comes from the SensorModelType item of the Step2EnterOrverifyWidget
            // widget; it becomes an empty string when the item or its value is null.
            var deviceTypeString = Device.Context.GetWidget("Step2EnterOrverifyWidget").GetItem("SensorModelType");
            string deviceType = (deviceTypeString != null && deviceTypeString.Value != null) ? deviceTypeString.Value.ToString() : string.Empty;
            bool limit_stiffnessLPO_AIR = false, limit_stiffnessRPO_AIR = false;
            bool limit_damping = false, limit_massLPO = false, limit_massRPO = false;
           
            // The comparison is exact, so a tiny nonzero reading such as 0.0001 is not flagged.
            if (Device.ReadValue<float>("Damping") == 0)
            {
                limit_damping = true;
            }
            if (Device.ReadValue<float>("MassLPO") == 0)
            {
                limit_massLPO = true;
            }
            if (Device.ReadValue<float>("MassRPO") == 0)
            {
                limit_massRPO = true;
            }
            try
            {
                // The limits workbook is looked for only in the application folder; without it, no
                // stiffness check runs.
                if (File.Exists(ProLinkPath.ApplicationPath + "\\ER-20018334_BJ.xlsx"))
                {
                    // A blank EngineeringDoc_Key setting is filled from the value written here
                    // before it is decrypted into the workbook password.
                    if (string.IsNullOrWhiteSpace(ProLinkSettings.EngineeringDoc_Key.Enc_Key))
                        ProLinkSettings.SetValue("EngineeringDoc_Key", "Enc_Key", "ENCRYPTED_DOCUMENT_KEY_PLACEHOLDER");
                    var readerconfig = new ExcelReaderConfiguration() { Password = Controls.EncryptionDecryption.Decrypt(ProLinkSettings.EngineeringDoc_Key.Enc_Key, string.Empty) };
                    // FileShare.ReadWrite lets the file open even while another process has it
                    // open for writing.
                    var stream = File.Open(ProLinkPath.ApplicationPath + "\\ER-20018334_BJ.xlsx", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    if (stream != null)
                    {
                        var excelreader = ExcelReaderFactory.CreateOpenXmlReader(stream, readerconfig);
                        if (excelreader != null)
                        {
                            // DataTableCollection returns null for an unknown sheet name, so a
                            // workbook without "Old SSCParams" fails on the next line and ends up
                            // in the catch below.
                            DataTable dataTable = excelreader.AsDataSet().Tables["Old SSCParams"];
                            byte counter = 15;
                            // counter starts at 15 and Skip(15) makes the first row tested
                            // DataTable index 15, so rowindex ends up as the matched row's index.
                            // The limits below are read from that row. counter is a
                            // byte, so it wraps after 255 rows.
                            foreach (DataRow row in dataTable.Rows.Cast<DataRow>().Skip(15))
                            {
                                // Matches column 0 of the row against the sensor model by exact,
                                // case-sensitive text.
                                if (row[0].ToString() == deviceType)
                                {
                                    rowindex = counter;
                                    break;
                                }
                                counter++;
                            }
                            // rowindex stays 0 when no row matched, and then the stiffness checks
                            // are skipped.
                            if (rowindex > 0)
                            {
                                double lpoStiffnessValue = Device.ReadValue<double>("StiffnessLPO");
                                double rpoStiffnessValue = Device.ReadValue<double>("StiffnessRPO");
                                var reginfo = new UserDataInfo();
                                // Limits come from zero-based columns 35 (minimum) and 36
                                // (maximum). Empty cells hold DBNull, whose ToString gives an
                                // empty string, so the IsNullOrEmpty test catches them.
                                reginfo.RegisterNameMin = (dataTable.Rows[rowindex][35] == null) ? "" : dataTable.Rows[rowindex][35].ToString();
                                reginfo.RegisterNameMax = dataTable.Rows[rowindex][36] == null ? "" : dataTable.Rows[rowindex][36].ToString();
                                if ((!string.IsNullOrEmpty(reginfo.RegisterNameMin)) && (!string.IsNullOrEmpty(reginfo.RegisterNameMax)))
                                {
                                    if (!(Convert.ToDouble(reginfo.RegisterNameMin) < lpoStiffnessValue && lpoStiffnessValue < Convert.ToDouble(reginfo.RegisterNameMax)))
                                        limit_stiffnessLPO_AIR = true;
                                    if (!(Convert.ToDouble(reginfo.RegisterNameMin) < rpoStiffnessValue && rpoStiffnessValue < Convert.ToDouble(reginfo.RegisterNameMax)))
                                        limit_stiffnessRPO_AIR = true;
                                }
                            }
                        }
                        excelreader.Close();
                    }
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("CalibrationOperations.cs :: RunMeterVerificationBaselineOperation : VerifyLPO_RPO() " + ex);
            }
            // Gen5 and FRP devices keep their air and water references in the DB_FRF_* items;
            // other devices use the items with the _2 and _3 suffixes.
            if (Device.IsGen5Device || Device.IsFRPDevice)
            {
                SetOutofRangeLabels("StiffnessLPO", "DB_FRF_LPO_AIR_STIFF", "DB_FRF_LPO_WATER_STIFF", limit_stiffnessLPO_AIR);
                SetOutofRangeLabels("StiffnessRPO", "DB_FRF_RPO_AIR_STIFF", "DB_FRF_RPO_WATER_STIFF", limit_stiffnessRPO_AIR);
                SetOutofRangeLabels("Damping", "DB_FRF_AIR_DAMPING", "DB_FRF_WATER_DAMPING", limit_damping);
                SetOutofRangeLabels("MassLPO", "DB_FRF_LPO_AIR_MASS", "DB_FRF_LPO_WATER_MASS", limit_massLPO);
                SetOutofRangeLabels("MassRPO", "DB_FRF_RPO_AIR_MASS", "DB_FRF_RPO_WATER_MASS", limit_massRPO);
            }
            else
            {
                SetOutofRangeLabels("StiffnessLPO", "StiffnessLPO_2", "StiffnessLPO_3", limit_stiffnessLPO_AIR);
                SetOutofRangeLabels("StiffnessRPO", "StiffnessRPO_2", "StiffnessRPO_3", limit_stiffnessRPO_AIR);
                SetOutofRangeLabels("Damping", "Damping_2", "Damping_3", limit_damping);
                SetOutofRangeLabels("MassLPO", "MassLPO_2", "MassLPO_3", limit_massLPO);
                SetOutofRangeLabels("MassRPO", "MassRPO_2", "MassRPO_3", limit_massRPO);
            }
            // If any value was flagged, the general out-of-range message text is set on the
            // control found in Execute.
            if (limit_stiffnessLPO_AIR || limit_stiffnessRPO_AIR || limit_damping || limit_massLPO || limit_massRPO)
            {
                if (_control != null)
                {
                    var outofRangeCntrl = _control as Controls.ProLinkStaticTextBlock;
                    if (outofRangeCntrl != null)
                   outofRangeCntrl.SetLabelText(_DeviceWidget.ResourceProvider.GetString("OutOfrangeMsg"));
                }
            }
        }
        /// <summary>
        /// Acts only when value is true. It appends the OutofRange text to the named text block's
        /// resource label, and sets the air and water reference items to IOStatus.Normal. Missing
        /// controls or items are skipped.
        /// </summary>
        void SetOutofRangeLabels(string _controlName, string _AirDataName, string _WaterDataName, bool value)
        {
            if (value == true)
            {
                var textBlockControl = _DeviceWidget.GetControl(_controlName);
                if (textBlockControl != null)
                {
                    var outofRangeCntrl = textBlockControl as Controls.ProLinkStaticTextBlock;
                    if (outofRangeCntrl != null)
                        outofRangeCntrl.SetLabelText(Device.Context.ResourceProvider.GetString(outofRangeCntrl.Definition.Label) + " " + Device.Context.ResourceProvider.GetString("OutofRange"));

                }
                DataItem airItem = _DeviceWidget.GetItem(_AirDataName);
                if (airItem != null)
                {
                    airItem.Status = IOStatus.Normal;

                }
                DataItem waterItem = _DeviceWidget.GetItem(_WaterDataName);
                if (waterItem != null)
                {
                    waterItem.Status = IOStatus.Normal;
                }
            }
        }
        /// <summary>
        /// With true, and only while isTestStarted is not true, it enables the middle wizard button
        /// and unlocks the hold-mode radio buttons. In every other case all three wizard buttons
        /// are disabled. Needs Execute to have created the view model.
        /// </summary>
        public void SetButtonState(bool status)
        {
            IDeviceWidget lwidget = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            if (lwidget != null)
            {
                WizardWidget mvbaselinewidget = lwidget.Widget as WizardWidget;

                if (mvbaselinewidget != null)
                {
                    if (status == true && _mvViewModel.isTestStarted != true)
                    {
                        mvbaselinewidget.SetButtonState(false, true, false);
                        foreach (string lItemName in new string[] { "HeldatLastValue", "HeldatFault" })
                        {
                            IProLinkControl lControl = _DeviceWidget.GetControl(lItemName);
                            if (lControl != null)
                            {
                                var radioControl = lControl as Controls.ProLinkRadioButton;
                                radioControl.Enabled = true;
                            }
                        }
                    }
                    else
                    {
                        mvbaselinewidget.SetButtonState(false, false, false);
                    }
                }
            }

        }

        public void SaveFactoryConfigurationOperation()
        {

        }

    }
    /// <summary>
    /// Writes the new LPO and RPO stiffness bias values entered on the widget to the device.
    /// </summary>
    public class UpdateMVBiasOperation : WriteHotItemsOperation, IOperation
    {
        public UpdateMVBiasOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
        }
        #region IOperation

        /// <summary>
        /// Returns false when the DeathByStupidity check fails or either device write fails. Both
        /// writes are attempted even if the first one fails. When either widget value is missing,
        /// nothing is written, no message is shown, and it returns true. The success message also
        /// includes the device's write-protection text and the local time.
        /// </summary>
        public override bool Execute()
        {
            if (DeathByStupidity() == false)
            {
                return false;
            }
            var lpoStiffness = _DeviceWidget.GetItem("LPOExpNewValue");
            var rpoStiffness = _DeviceWidget.GetItem("RPOExpNewValue");
            if (lpoStiffness != null && lpoStiffness.Value != null && rpoStiffness != null && rpoStiffness.Value != null)
            {
                StatusCode statusLPO = Device.Write("MVLPOImportStiffnessBias", lpoStiffness.Value);
                StatusCode statusRPO = Device.Write("MVRPOImportStiffnessBias", rpoStiffness.Value);
                if (!StatusCode.IsGood(statusLPO) || !StatusCode.IsGood(statusRPO))
                {
                    ProlinkMessageBox.Show(Device.ResourceProvider.GetString("FailedToUpdateMVBias") + "\n\n" + Device.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;
                }
                ProlinkMessageBox.Show(Device.ResourceProvider.GetString("MVBiasUpdatedSuccessfully") + "\n\n" + Device.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                return true;
            }
            return true;
        }
        #endregion IOperation

    }


}
