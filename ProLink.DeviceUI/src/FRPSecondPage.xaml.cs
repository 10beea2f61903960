/*
 * Runs a field reference point procedure on a connected device. The page shows preconditions and
 * loads the device's current LPO and RPO values into the view model's as-found and as-left fields,
 * then lets the user pick how outputs behave during the run. On Start it saves those values into
 * two recovery fields, optionally resets the factors first, writes the output-behavior and enable
 * registers, and marks the run active on the shared device object. The IMVStartPage members then
 * report back to the page. Completion reads the as-left values and closes every open FRPWizard
 * window; failure and abort write the saved recovery values back to the device. UI changes
 * requested from other threads are marshalled through each control's dispatcher.
 */
using Unity;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Media.Animation;
namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for FRPSecondPage.xaml
    /// </summary>
    public partial class FRPSecondPage : UserControl, IMVStartPage, IDisposable
    {
        #region: Local Variables :
        /// <summary>
        /// Built in the constructor with this page as its StartPage, and cleared by Dispose.
        /// </summary>
        MVFRPPageViewModel _viewModel = null;
        /// <summary>
        /// Resolved from the Unity container in the constructor and stays null when no container is
        /// passed in.
        /// </summary>
        IResourceProvider _stringProvider = null;
        /// <summary>
        /// Holds the status of the most recent device write in btnStart_Click; the following steps
        /// check it to decide whether to go on.
        /// </summary>
        StatusCode _statusCode = StatusCode.Good;
        /// <summary>
        /// Captured in btnStart_Click before the run changes anything, and written back by
        /// RecoveredValues on failure or abort. Both hold the float default 0 until a Start has
        /// run.
        /// </summary>
        private float _RecoveredLPO;
        private float _RecoveredRPO;
        #endregion

        /// <summary>
        /// These delegates let each UI-update method re-invoke itself on the owning dispatcher with
        /// the same argument when it is called off the UI thread.
        /// </summary>
        private delegate void EnableOrDisableStatusDelegate(Visibility isVisible);
        private delegate void EnableOrDisableTextBlockDelegate(Visibility isVisible);
        private delegate void EnableOrDisableTextDelegate(Visibility isVisible);
        private delegate void ResetOutputBehaviorDelegate(bool value);
        private delegate void UpdateProgressDelegate(int estimatedTime);

        #region :Constructor:
        /// <summary>
        /// The order matters: Container is set before the string provider is resolved, and Context
        /// is assigned before ApplyLabel, which reads Context.Device. The Start/Abort button begins
        /// disabled, and only the alert poll started on Loaded turns it on.
        /// </summary>
        public FRPSecondPage(IUnityContainer unityContainer, IDeviceContext context)
        {
            InitializeComponent();
            this.Container = unityContainer;
            if (this.Container != null)
            {
                _stringProvider = Container.Resolve<IResourceProvider>();
            }
            _viewModel = new MVFRPPageViewModel(this, context);
            this._viewModel.StartPage = this;
            this._viewModel.Container = unityContainer;
            // Clears the result string on the shared device object before the view model
            // initializes, so the page starts with no result.
            _viewModel.Device.MVFieldReferencePoint.FRPResult = string.Empty;
            _viewModel.InitializeViewModel();
            _viewModel.EnableDisableStartAbortButton = false;
            this.DataContext = _viewModel;
            Context = context;
            ApplyLabel();

            // The alert poll and the output-option visibility run on Loaded, after the
            // constructor's ApplyLabel, so settings made here win over the ones ApplyLabel made.
            Loaded += new RoutedEventHandler(FRPSecondPage_Loaded);
        }

        void FRPSecondPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The poll runs on a thread-pool task that is not awaited, so loading goes on at once.
            // With ConfigureAwait(false) its later steps also stay off the UI thread, so it sets
            // the view model flag from a background thread.
            Task.Run(async () =>
            {
                await ValidateAlerts().ConfigureAwait(false);
            });

            // SWVersion stays 0 unless the device is type 75 with the Modbus feature, so the next
            // test can only match after the register has really been read.
            ushort SWVersion = 0;
            if (Context.Device.Identity.DeviceTypeCode == 75 && Context.Device.IsFeatureEnabled("IsModbus"))
            {
                SWVersion = Context.Device.ReadValue<ushort>("TransmitterSoftwareVersionNumber");
            }

            // In this case both explanatory texts, the first bullet and both held-output options
            // are hidden. rbContinueMeasure is not touched, so whatever ApplyLabel set for it
            // stays.
            if (Context.Device.Identity.DeviceTypeCode == 75 && SWVersion == 181 && Context.Device.IsFeatureEnabled("IsModbus"))
            {
                txtSecond.Visibility = Visibility.Collapsed;
                txtFirst.Visibility = Visibility.Collapsed;
                FirstBullet.Visibility = Visibility.Collapsed;
                rbLastValue.Visibility = Visibility.Collapsed;
                rbFault.Visibility = Visibility.Collapsed;
            }
            else
            {
                txtSecond.Visibility = Visibility.Visible;
                txtFirst.Visibility = Visibility.Visible;
                FirstBullet.Visibility = Visibility.Visible;
                // With this feature on, continue-measure is shown but disabled, so it is displayed
                // as the fixed choice and the two held options are hidden. Unlike ApplyLabel, this
                // also applies to devices that are not type 75.
                if (Context.Device.IsFeatureEnabled("IsETO45361_4200"))
                {
                    rbContinueMeasure.Visibility = Visibility.Visible;
                    rbContinueMeasure.IsEnabled = false;
                    rbLastValue.Visibility = rbFault.Visibility = Visibility.Collapsed;
                }
                else
                {
                    rbContinueMeasure.Visibility = Visibility.Collapsed;
                    rbLastValue.Visibility = rbFault.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Polls device alarms until the Start/Abort button may be enabled. The two OR'd branches
        /// together reduce to "A131 reads false", whatever A035 reads. If A131 is true on the first
        /// read, the method waits 4 s, clears the button flag and reads again; once A131 reads
        /// false, it enables the button and exits.
        /// </summary>
        async Task ValidateAlerts()
        {
            while (true)
            {
                if ((Context.Device.ReadValue<bool>("A035_MeterVerificationAborted_Severity") && !Context.Device.ReadValue<bool>("A131_MeterVerificationInfoAlarm_Active"))
                    || (!Context.Device.ReadValue<bool>("A035_MeterVerificationAborted_Severity") && !Context.Device.ReadValue<bool>("A131_MeterVerificationInfoAlarm_Active")))
                {
                    _viewModel.EnableDisableStartAbortButton = true;
                    break;
                }
                await Task.Delay(4000);
                _viewModel.EnableDisableStartAbortButton = false;
            }
        }
        /// <summary>
        /// Method Name  : ApplyLabel
        /// Parameters   : void
        /// Effect       : To apply label
        /// </summary>
        private void ApplyLabel()
        {
            
            // Type 75 uses the 4200 text keys and the DB_FRF stiffness registers. Other types use
            // the 1600E keys and the SMV meter factors. Both branches collapse column1 and
            // column2.
            if (Context.Device.Identity.DeviceTypeCode == 75)
            {
                column2.Width = new GridLength(0);
                column1.Width = new GridLength(0);
                if (Context.Device.IsFeatureEnabled("IsETO45361_4200"))
                {
                    rbContinueMeasure.Visibility = Visibility.Visible;
                    rbContinueMeasure.IsEnabled = false;
                    rbFault.Visibility = rbLastValue.Visibility = Visibility.Collapsed;
                }
                else
                {
                    rbContinueMeasure.Visibility = Visibility.Collapsed;
                    // Held-at-last-value starts checked, so btnStart_Click writes output state 0
                    // unless the user picks fault.
                    rbLastValue.IsChecked = true;
                }
                ThirdNote.Visibility = Visibility.Collapsed;
                ThirdBullet.Visibility = Visibility.Collapsed;
                this.txtRequirement.Text = _stringProvider.GetString("4200Preconditions");
                this.txtSecond.Text = _stringProvider.GetString("4200Preconditions1");
                this.txtthird.Text = _stringProvider.GetString("4200Preconditions2");
                // As-found and as-left start equal. Only MVCompleted later overwrites the as-left
                // pair.
                _viewModel.AsfoundLPO = _viewModel.AsLeftLPO = Context.Device.ReadValue<float>("DB_FRF_LPO_WATER_STIFF");
                _viewModel.AsfoundRPO = _viewModel.AsLeftRPO = Context.Device.ReadValue<float>("DB_FRF_RPO_WATER_STIFF");
            }
            else
            {
                column2.Width = new GridLength(0);
                column1.Width = new GridLength(0);
                rbContinueMeasure.Visibility = Visibility.Collapsed;
                rbLastValue.IsChecked = true;
                this.txtRequirement.Text = _stringProvider.GetString("Preconditions");
                this.txtSecond.Text = _stringProvider.GetString("1600EPreconditions1");
                this.txtthird.Text = _stringProvider.GetString("1600EPreconditions2");
                ThirdNote.Text = _stringProvider.GetString("1600EPreconditions3");

                _viewModel.AsfoundLPO = _viewModel.AsLeftLPO = Context.Device.ReadValue<float>("SMVLPOMeterFactor");
                _viewModel.AsfoundRPO = _viewModel.AsLeftRPO = Context.Device.ReadValue<float>("SMVRPOMeterFactor");
            }
            // The same IsFRPSuccess flag makes btnStart_Click reset the factors first, so here it
            // switches every header and the button to reset wording.
            if (Context.Device.IsFeatureEnabled("IsFRPSuccess"))
            {
                GrpRunFRP.Header = _stringProvider.GetString("ResetFieldReferencePoint");
                this.txtRequirement2.Text = Context.Device.Identity.DeviceTypeCode == 75 ? _stringProvider.GetString("Reset4200SinglePhaseProcessFluid") : _stringProvider.GetString("Reset1600ESinglePhaseProcessFluid");
                this.btnStart.Content = _stringProvider.GetString("ResetFieldReferencePoint");
                GrpFRPCal.Header = _stringProvider.GetString("ResetStep4FieldReferencePointCalculation");

            }
            else
            {
                GrpRunFRP.Header = _stringProvider.GetString("RunReferencePoint");
                this.txtRequirement2.Text = Context.Device.Identity.DeviceTypeCode == 75 ? _stringProvider.GetString("4200SinglePhaseProcessFluid") : _stringProvider.GetString("1600ESinglePhaseProcessFluid");
                this.btnStart.Content = _stringProvider.GetString("SetRunReferencePoint");
                GrpFRPCal.Header = _stringProvider.GetString("Step4FieldReferencePointCalculation");
            }
            GrpFRPData.Header = _stringProvider.GetString("FieldReferencePointData");

            this.txtAsfound.Text = _stringProvider.GetString("AsFound");
            this.txtAsLeft.Text = _stringProvider.GetString("AsLeft");
            this.txtInlet.Text = _stringProvider.GetString("SMVLPOMeterFactor");
            this.txtOutlet.Text = _stringProvider.GetString("SMVRPOMeterFactor");

            // The first instruction line explains the fixed continue-measure behavior when that
            // feature is on, and otherwise asks the user to choose an output behavior.
            this.txtFirst.Text = Context.Device.IsFeatureEnabled("IsETO45361_4200") ?
                _stringProvider.GetString("ETO45361_MVStopswhileBaselineRunning") : _stringProvider.GetString("SelectTransmitterOutputBehaviour");
            this.txtFRP.Text = _stringProvider.GetString("FieldReferencePointVerificationMessage");
            this.btnBackStartPage.Content = _stringProvider.GetString("Back");
            this.btnCanelStartPage.Content = _stringProvider.GetString("Close");
            rbContinueMeasure.Content = _stringProvider.GetString("MeterVerification_ContinueMeasure");
            rbLastValue.Content = _stringProvider.GetString("MeterVerification_HeldatLastValue");
            rbFault.Content = _stringProvider.GetString("MeterVerification_HeldatFault");

        }
        /// <summary>
        /// Does nothing once _viewModel is null, for example after Dispose.
        /// </summary>
        public void RemoveSubscription()
        {
            if (_viewModel != null)
            {
                _viewModel.UnSubscribe();
            }
        }
        /// <summary>
        /// Only for legacy FRP devices: re-reads both SMV factors at high I/O priority until both
        /// differ from 1, the value btnStart_Click waits for after its reset write. The sleeps
        /// shrink with the counter (8000, 7200 … 800, 0 ms), so the worst case is 11 reads and 44 s
        /// blocking the calling thread.
        /// </summary>
        public void RefreshLPORPO()
        {
            if (Context.Device.IsFRPLegacyDevice)
            {
                for (int count = 10; count >= 0; count--)
                {
                    float LPO = Context.Device.ReadValue<float>("SMVLPOMeterFactor", new OperationContext(IOPriority.High));
                    float RPO = Context.Device.ReadValue<float>("SMVRPOMeterFactor", new OperationContext(IOPriority.High));
                    // Both factors must have moved off 1; if only one has, polling continues.
                    if (LPO != 1 && RPO != 1)
                        break;
                    Thread.Sleep(count * 800);
                }
            }
        }
        #endregion
        /// <summary>
        /// Method Name  : MVCompleted
        /// Parameters   : 
        /// Effect       : Completes the field reference point run and closes the wizard
        /// </summary>
        public void MVCompleted()
        {
            // The legacy refresh runs first so the as-left values read below are not taken while
            // the factors still read 1.
            RefreshLPORPO();
            EnableOrDisableTextBlock(Visibility.Hidden);
            _viewModel.EnableDisableStartAbortButton = false;
            _viewModel.IsBackEnabled = false;
            _viewModel.IsMVFieldReferencePoint = false;
            _viewModel.UnSubscribe();
            Context.Device.MVFieldReferencePoint.FRPResult = "Pass";
            // IsMVFieldReferencePointSuccess is set true by the reset path of btnStart_Click,
            // which selects the reset success message.
            _viewModel.MVActiveStatus = Context.Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess ?
                Context.ResourceProvider.GetString("ResetSuccessReferencePoint") : Context.ResourceProvider.GetString("SuccessReferencePoint");
            // Only the as-left pair is refreshed, so the page shows the starting as-found values
            // next to the new device values.
            if (Context.Device.Identity.DeviceTypeCode == 75)
            {
                _viewModel.AsLeftLPO = Context.Device.ReadValue<float>("DB_FRF_LPO_WATER_STIFF");
                _viewModel.AsLeftRPO = Context.Device.ReadValue<float>("DB_FRF_RPO_WATER_STIFF");
            }
            else
            {
                _viewModel.AsLeftLPO = Context.Device.ReadValue<float>("SMVLPOMeterFactor");
                _viewModel.AsLeftRPO = Context.Device.ReadValue<float>("SMVRPOMeterFactor");
            }
            Close();
        }
        /// <summary>
        /// Method Name  : SetButtonState
        /// Parameters   : bool status
        /// Effect       : Not used on this page
        /// </summary>
        public void SetButtonState(bool status)
        {
        }
        /// <summary>
        /// Method Name  : UpdateProgress
        /// Parameters   : int progressValue	
        /// Effect       :  Updates the progress bar when meter verification is in progress
        /// </summary>
        public void UpdateProgress(int progressValue)
        {
            // Dispatcher.Invoke is synchronous: a background caller waits until the progress bar
            // has been updated on the UI thread.
            if (pbProgress.Dispatcher.CheckAccess())
            {
                pbProgress.Value = progressValue;
            }
            else
            {
                this.pbProgress.Dispatcher.Invoke(
                  System.Windows.Threading.DispatcherPriority.Normal, new UpdateProgressDelegate(UpdateProgress), progressValue);
            }
        }
        /// <summary>
        /// Method Name  : EnableOrDisableTexBlock
        /// Parameters   : Visibility isVisible
        /// Effect       : Enable Or Disable the Hightlight of text block for AbortedStatus and  running information message
        /// </summary>  
        public void EnableOrDisableTextBlock(Visibility isVisible)
        {
            // Same marshalling pattern as UpdateProgress, applied to the run-result text block.
            if (txtFRPResult.Dispatcher.CheckAccess())
            {
                this.txtFRPResult.Visibility = isVisible;
            }
            else
            {
                this.txtFRPResult.Dispatcher.Invoke(
                   System.Windows.Threading.DispatcherPriority.Normal, new EnableOrDisableTextBlockDelegate(EnableOrDisableTextBlock), isVisible);
            }
        }
        /// <summary>
        /// Method Name  : EnableOrDisableText
        /// Parameters   : Visibility isVisible
        /// Effect       : Enable Or Disable the Hightlight of text block for AbortedStatus and  running information message
        /// </summary>  
        public void EnableOrDisableText(Visibility isVisible)
        {
            // Same pattern for the instruction text, which btnStart_Click collapses once a run
            // starts.
            if (txtFRP.Dispatcher.CheckAccess())
            {
                this.txtFRP.Visibility = isVisible;
            }
            else
            {
                this.txtFRP.Dispatcher.Invoke(
                   System.Windows.Threading.DispatcherPriority.Normal, new EnableOrDisableTextDelegate(EnableOrDisableText), isVisible);
            }
        }
        /// <summary>
        /// Method Name  : EnableOrDisableStatusText
        /// Parameters   : Visibility isVisible
        /// Effect       : Enable Or Disable the Hightlight of text block for AbortedStatus and  running information message
        /// </summary> 
        public void EnableOrDisableStatusText(Visibility isVisible)
        {
            // Same pattern for the status text, which btnStart_Click makes visible once a run
            // starts.
            if (txtStatus.Dispatcher.CheckAccess())
            {
                this.txtStatus.Visibility = isVisible;
            }
            else
            {
                this.txtStatus.Dispatcher.Invoke(
               System.Windows.Threading.DispatcherPriority.Normal, new EnableOrDisableStatusDelegate(EnableOrDisableStatusText), isVisible);
            }
        }

        public void SetStartAbortText(string abortText)
        {
        }

        /// <summary>
        /// Method Name  : SetAlgorithmState
        /// Parameters   : string algorithmState
        /// Effect       : Not used on this page
        /// </summary>
        public void SetAlgorithmState(string algorithmState)
        {

        }

        #region :SetMVStateLabel:
        /// <summary>
        /// Method Name  : SetMVStateLabel
        /// Parameters   : string abortMessage
        /// Effect       : Str FRP Abort
        /// </summary>	
        public void SetMVStateLabel(string abortMessage)
        {
            // Acts only while a run is marked active. abortMessage is not used. The second test
            // also matches when FRPResult was already "ManualAbort" before this call, and then
            // restores the saved values and unsubscribes.
            if (Context.Device.MVFieldReferencePoint.IsMVFieldReferencePoint)
            {
                if (_viewModel.isManualAborted)
                {
                    Context.Device.MVFieldReferencePoint.FRPResult = "ManualAbort";
                }
                if (Context.Device.MVFieldReferencePoint.FRPResult == "ManualAbort")
                {
                    RecoveredValues();
                    _viewModel.UnSubscribe();
                }
            }
        }

        /// <summary>
        /// Writes the saved values to the same registers btnStart_Click read them from, chosen by
        /// device type. The write status is not checked.
        /// </summary>
        private void RecoveredValues()
        {
            if (Context.Device.Identity.DeviceTypeCode == 75)
            {
                Context.Device.Write("DB_FRF_LPO_WATER_STIFF", _RecoveredLPO);
                Context.Device.Write("DB_FRF_RPO_WATER_STIFF", _RecoveredRPO);
            }
            else
            {
                Context.Device.Write("SMVLPOMeterFactor", _RecoveredLPO);
                Context.Device.Write("SMVRPOMeterFactor", _RecoveredRPO);
            }
        }

        #endregion

        #region :SetMVStateImage:
        /// <summary>
        /// Method Name  : SetMVStateImage
        /// Parameters   : AbortStatus abortStatus
        /// Effect       : Not used on this page
        /// </summary>	
        public void SetMVStateImage(AbortStatus abortStatus)
        {

        }
        #endregion

        #region :GetMVStatusText:

        /// <summary>
        /// Method Name  : GetMVStatusText
        /// Parameters   : 
        /// Effect       : Returns no status text
        /// </summary>	
        public string GetMVStatusText()
        {
            // This page supplies no status text, so callers get null.
            return null;
        }
        #endregion

        /// <summary>
        /// These three getters read the nullable IsChecked through Value, so they expect each radio
        /// button to hold true or false, not null.
        /// </summary>
        public bool GetHeldatFaultState()
        {
            return rbFault.IsChecked.Value;
        }

        public bool GetHeldatLastState()
        {
            return rbLastValue.IsChecked.Value;
        }
        public bool GetContinueState()
        {
            return rbContinueMeasure.IsChecked.Value;
        }

        #region :IMVStartPage :
        /// <summary>
        /// Gets or sets the container.
        /// </summary>
        /// <value>The container.</value>
        /// 
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Method Name  : IsMVInProgress
        /// Parameters   : void
        /// Effect       : To know whether Meter verification is in progress
        /// </summary>
        public bool IsMVInProgress()
        {
            // Reports the view model's flag, which btnStart_Click sets to true before writing to
            // the device.
            return _viewModel.IsMVInProgress;
        }

        /// <summary>
        /// Method Name  : AbortMeterVerification
        /// Parameters   : bool isViewtoCloseAfterAbort
        /// Effect       : Not used on this page
        /// </summary>
        public void AbortMeterVerification(bool isViewtoCloseAfterAbort)
        {
        }
        /// <summary>
        /// Handles the Click event of the btnCanelStartPage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnCanelStartPage_Click(object sender, RoutedEventArgs e)
        {
        }


        #region :ShowFailedMsg:
        /// <summary>
        /// Method Name  : ShowFailedMsg
        /// Parameters   : 
        /// Effect       : To ShowFailedMsg as message and test is completed
        /// </summary>
        /// 
        public void ShowFailedMsg()
        {
           
            EnableOrDisableTextBlock(Visibility.Hidden);
            UpdateProgress(0);
            _viewModel.EnableDisableStartAbortButton = true;
            _viewModel.IsBackEnabled = true;
            _viewModel.UnSubscribe();
           
            Context.Device.MVFieldReferencePoint.FRPResult = "Fail";
            RecoveredValues();
            Close();
        }
        #endregion
        /// <summary>
        /// Gets or sets the definition.
        /// </summary>
        /// <value>The definition.</value>
        public ControlDefinition Definition { get; set; }

        /// <summary>
        /// Gets or sets the device widget.
        /// </summary>
        /// <value>The device widget.</value>
        public IDeviceWidget DeviceWidget { get; set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public IDeviceContext Context { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="FRPSecondPage"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="FRPSecondPage"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible { get; set; }

        /// <summary>
        /// Gets or sets the control list.
        /// </summary>
        /// <value>The control list.</value>
        public ProLinkControlCollection ControlList { get; set; }

        /// <summary>
        /// Gets the closing handler.
        /// </summary>
        public CancelEventHandler Closing { get; }

        /// <summary>
        /// Method Name  : Initialize
        /// Parameter    : 
        /// Effect       : Not used on this page
        /// </summary>
        /// 
        public void Initialize()
        {
        }

        /// <summary>
        /// Method Name  : Close
        /// Parameter    : 
        /// Effect       : Closes the open FRP wizard windows
        /// </summary>
        public void Close()
        {
            // The dispatcher call runs synchronously. It closes every open FRPWizard window in the
            // application, not only the one hosting this page.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
             delegate
             {
                 if (Application.Current.Windows != null)
                 {
                     foreach (Window window in Application.Current.Windows)
                     {
                         if (window is FRPWizard)
                         {
                             window.Close();
                         }
                     }
                 }
             }));          
        }

        /// <summary>
        /// Method Name  : OnCultureChanged
        /// Parameters   : string culture
        /// Effect       : Not used on this page
        /// </summary>
        public void OnCultureChanged(string culture)
        {
        }

        /// <summary>
        /// Method Name  : SaveFactoryConfigurationOperation
        /// Parameters   : 
        /// Effect       : Not used on this page
        /// </summary>
        public void SaveFactoryConfigurationOperation()
        {
        }

        /// <summary>
        /// Restores the recovered meter factors and finishes an aborted field reference point run.
        /// </summary>
        /// <param name="status">The abort status.</param>
        public void SetMVAbortStatus(string status)
        {
            // Acts only while a run is marked active. The saved values are written back before the
            // abort kind is checked, so both manual and device aborts restore them.
            if (Context.Device.MVFieldReferencePoint.IsMVFieldReferencePoint)
            {
                int value = 0;
                EnableOrDisableTextBlock(Visibility.Hidden);
                RecoveredValues();
                if (_viewModel.isManualAborted)
                {
                    Context.Device.MVFieldReferencePoint.FRPResult = "ManualAbort";
                    _viewModel.EnableDisableStartAbortButton = false;
                    // For devices without the HART feature, a manual abort shows a wait cursor
                    // until the device reports MeterVerificationEnabled as 0.
                    if (!Context.Device.IsFeatureEnabled("IsHart"))
                    {
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                             new Action(
                             delegate
                             {
                                 Mouse.OverrideCursor = Cursors.Wait;
                             }));
                        // This loop has no delay and no timeout; it reads continuously until the
                        // device returns 0.
                        do
                        {
                            value = Context.Device.ReadValue<int>("MeterVerificationEnabled");
                        } while (value != 0);
                        Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new Action(
                            delegate
                            {
                                Mouse.OverrideCursor = Cursors.Arrow;
                            }));
                    }
                }
                // The button is re-enabled and the view model unsubscribed for every abort kind.
                _viewModel.EnableDisableStartAbortButton = true;
                _viewModel.UnSubscribe();
                // This method sets only "ManualAbort", so the page closes here only when another
                // caller has already set "DeviceAbort".
                if (Context.Device.MVFieldReferencePoint.FRPResult == "DeviceAbort")
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Releases the resources
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) only clears the page's references to context, definition, container
            // and view model.
            Dispose(true);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// Dispose() calls Dispose(true).
        /// </summary>
        /// <param name="isDisposable">If true, managed resources should be
        /// disposed; otherwise, only unmanaged resources should be disposed.</param>
        /// <returns>Nothing</returns>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // dispose managed resources
                if (Context != null)
                {
                    Context = null;
                }
                if (Definition != null)
                {
                    Definition = null;
                }

                if (this.Container != null)
                {
                    Container = null;
                }

                if (_viewModel != null)
                {
                    _viewModel = null;

                }
            }
        }

        #region "Save Reports"
        /// <summary>
        /// Function that set Zero changed w-It is not implemented
        /// </summary>
        /// <param name="bChanged"></param>
        /// <param name="m_strZeroChangeDetails"></param>
        public void SetZeroChanged(bool bChanged, string m_strZeroChangeDetails)
        {

        }

        /// <summary>
        /// Function that set config changed w- It is not implemented
        /// </summary>
        /// <param name="bChanged"></param>
        /// <param name="m_strCfgChangeDetails"></param>
        public void SetConfigChanged(bool bChanged, string m_strCfgChangeDetails)
        {

        }

        /// <summary>
        /// Function that set run counter w- It is not implemented
        /// </summary>
        /// <param name="runCounter"></param>
        public void SetRunCounter(string runCounter)
        {

        }


        /// <summary>
        /// Acts only while a run is marked active. An off-thread call re-invokes itself on the UI
        /// thread and returns, so the body runs once, on the UI thread.
        /// </summary>
        public void ResetOutputBehavior(bool value)
        {
            if (Context.Device.MVFieldReferencePoint.IsMVFieldReferencePoint)
            {
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal, new ResetOutputBehaviorDelegate(ResetOutputBehavior), value);
                    return;
                }

                // With this feature on, continue-measure stays disabled whatever value says.
                // Otherwise continue-measure and fault follow value together.
                if (Context.Device.IsFeatureEnabled("IsETO45361_4200"))
                {
                    rbContinueMeasure.IsEnabled = false;
                }
                else
                {
                    rbContinueMeasure.IsEnabled = rbFault.IsEnabled = value;
                }

                // Last-value follows value only when the view model allows it, and otherwise keeps
                // its current enabled state.
                if (_viewModel.IsLastValueEnabled)
                    rbLastValue.IsEnabled = value;
            }
        }

        /// <summary>
        /// It returns the Changed config status
        /// </summary>
        /// <param name="zeroChanged"></param>
        /// <param name="configChanged"></param>
        public void GetChangedStatus(out bool zeroChanged, out bool configChanged)
        {
            // This page never reports zero or configuration changes.
            zeroChanged = false;
            configChanged = false;
        }

        public void SetVisiblityforAnimatedImage(bool isVisble)
        {

        }

        public void ShowPreviousTestResult(bool value)
        {

        }

        #endregion
        #endregion
        #region
        /// <summary>
        /// Method Name  : btnStart_Click
        /// Parameters   : 
        /// Effect       : Starts or resets the field reference point run
        /// </summary>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // Starts a run. With IsFRPSuccess set, it first captures the values for recovery and,
            // on types other than 75, resets the SMV factors. Without it, it only captures them.
            // It then writes the output behavior and enable registers and, if the enable write is
            // Good, switches the page into its running state.
            bool isFRP = false;
            Context.Device.MVFieldReferencePoint.FRPResult = string.Empty;
            if (Context.Device.IsFeatureEnabled("IsFRPSuccess"))
            {
                UpdateProgress(0);
                isFRP = true;
                // Abort the Meter Verification Test
                _viewModel.EnableDisableStartAbortButton = false;
                // Non-75 reset path: the recovery values are read before the reset write, so a
                // later failure or abort restores the factors from before the reset.
                if (Context.Device.Identity.DeviceTypeCode != 75)
                {
                    _RecoveredLPO = Context.Device.ReadValue<float>("SMVLPOMeterFactor");
                    _RecoveredRPO = Context.Device.ReadValue<float>("SMVRPOMeterFactor");
                    _statusCode = Context.Device.Write("ResetSMVMeterFactor", 1);

                    Stopwatch wait = Stopwatch.StartNew();
                    TimeSpan duration = TimeSpan.FromMinutes(1);
                    // Gen5 devices skip this wait and rely only on the fixed 3 s sleep below.
                    // Inside this branch the device-type test always holds.
                    while (Context.Device.IsGen5Device == false && Context.Device.Identity.DeviceTypeCode != 75)
                    {
                        Thread.Sleep(50);
                        // Checked every 50 ms. The loop ends when either factor reads 1, the reset
                        // write was not Good, or one minute has passed. For example, a Good write
                        // whose factors reach 1 after about 200 ms ends the loop after about four
                        // checks.
                        if (Context.Device.ReadValue<float>("SMVLPOMeterFactor") == 1 || Context.Device.ReadValue<float>("SMVRPOMeterFactor") == 1 || !StatusCode.IsGood(_statusCode) || wait.Elapsed >= duration)
                            break;
                    }
                    // Only a Bad status stops the method here; other non-Good statuses continue to
                    // the rest of the run.
                    if (_statusCode == StatusCode.Bad)
                        return;

                    Thread.Sleep(3000);
                    // After the reset, both as-found and as-left show the device's new factor
                    // values.
                    _viewModel.AsfoundLPO = _viewModel.AsLeftLPO = Context.Device.ReadValue<float>("SMVLPOMeterFactor");
                    _viewModel.AsfoundRPO = _viewModel.AsLeftRPO = Context.Device.ReadValue<float>("SMVRPOMeterFactor");
                }
                else
                {
                    _RecoveredLPO = Context.Device.ReadValue<float>("DB_FRF_LPO_WATER_STIFF");
                    _RecoveredRPO = Context.Device.ReadValue<float>("DB_FRF_RPO_WATER_STIFF");
                }
                // MVCompleted reads this flag to choose the reset success message.
                Context.Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess = true;
            }
            else
            {
                // A normal run saves the current values so that RecoveredValues can restore them.
                _RecoveredLPO = Context.Device.ReadValue<float>(Context.Device.Identity.DeviceTypeCode == 75 ? "DB_FRF_LPO_WATER_STIFF" : "SMVLPOMeterFactor");
                _RecoveredRPO = Context.Device.ReadValue<float>(Context.Device.Identity.DeviceTypeCode == 75 ? "DB_FRF_RPO_WATER_STIFF" : "SMVRPOMeterFactor");
            }
            
                // This flag is set before any write below, so it stays set even if a later write
                // returns early.
                _viewModel.isMVInProgress = true;
                // When neither held option is checked, no output-state write happens and
                // _statusCode keeps the status of the previous write.
                if (rbLastValue.IsChecked == true)
                    _statusCode = Context.Device.Write("OutputStateDuringFCFV", 0);
                else if (rbFault.IsChecked == true)
                    _statusCode = Context.Device.Write("OutputStateDuringFCFV", 1);

                if (_statusCode == StatusCode.Bad)
                    return;
                // The enable value written depends on the device type: 75 or any other type.
                _statusCode = Context.Device.Identity.DeviceTypeCode == 75 ? Context.Device.Write("EnableFCFVerification", 3) : Context.Device.Write("EnableFCFVerification", 8);

                // This 3 s sleep runs inside the click handler and blocks the UI thread. The
                // running-state changes below happen only when the enable write returned Good.
                Thread.Sleep(3000);
                if (_statusCode == StatusCode.Good)
                {
                    EnableOrDisableText(Visibility.Collapsed);
                    EnableOrDisableStatusText(Visibility.Visible);

                    // Abort the Meter Verification Test
                    _viewModel.EnableDisableStartAbortButton = false;
                    // This must be set before ResetOutputBehavior(false), which does nothing
                    // unless a run is marked active. It also gates SetMVStateLabel and
                    // SetMVAbortStatus.
                    Context.Device.MVFieldReferencePoint.IsMVFieldReferencePoint = true;
                    ResetOutputBehavior(false);
                    UpdateProgress(1);
                    _viewModel.isTestStarted = true;
                // isFRP selects the reset progress wording when the run began with a factor reset.
                _viewModel.FRPProgressText = isFRP ? _stringProvider.GetString("ResetReferencePointProgressStatus") : _stringProvider.GetString("ReferencePointProgressStatus");
                EnableOrDisableTextBlock(Visibility.Visible);
                _viewModel.IsBackEnabled = false;
                }
            
        }

        #endregion
        #region :: UnUsed methods ::

        /// <summary>
        /// The control-collection members and the CSV save do nothing on this page.
        /// </summary>
        public void AddControl(ControlDefinition controlDefinition)
        {
        }

        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
        }

        public void RemoveControl(string name)
        {
        }

        public void SaveDataToCSV()
        {
        }

        #endregion
    }
}
