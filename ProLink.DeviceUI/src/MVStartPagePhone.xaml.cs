namespace ProLink.DeviceUI
{
    using System;
    using System.Threading;
    using System.Linq;
    using PLog;
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using ProLink.Controls.Converter;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Represents the Meter Verification Start Page Phone.
    /// </summary>
    /// <seealso cref="ProLink.DeviceUI.MVStartPage" />
    public partial class MVStartPagePhone : MVStartPage
    {
        /// <summary>
        /// Field Wizard Height.
        /// </summary>
        private double _WizardHeight;

        /// <summary>
        /// Gets or sets Wizard Height.
        /// </summary>
        public double WizardHeight
        {
            get
            {
                return this._WizardHeight;
            }

            set
            {
                this._WizardHeight = value;
            }
        }

        /// <summary>
        /// The Logger.
        /// </summary>
        private readonly ILog _Log = LogManager.GetLogger(typeof(MVStartPage));

        /// <summary>
        /// Initializes a new instance of the <see cref="MVStartPagePhone"/> class.
        /// </summary>
        public MVStartPagePhone()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MVStartPagePhone" /> class.
        /// </summary>
        /// <param name="unityContainer">The unity container.</param>
        /// <param name="context">The context.</param>
        /// <param name="isLiteLicense">if set to <c>true</c> [is lite license].</param>
        /// <param name="isBasicLicense">if set to <c>true</c> [is basic license].</param>
        /// <param name="mvDeviceData">The mv device data.</param>
        public MVStartPagePhone(IProLinkContainer unityContainer, IDeviceContext context, bool isLiteLicense, bool isBasicLicense, MVDeviceData mvDeviceData)
        {
            this.InitializeComponent();

            this.BtnNext = this.btnNextStartPage;
            this.BtnBack = this.btnBackStartPage;
            this.BtnCancel = this.btnCanelStartPage;

            this.Context = context;
            this.Container = unityContainer;
            this.DeviceInfo = mvDeviceData;

            // The database context must be resolved before the view models are created, because
            // both take it as a constructor argument.
            this.DbContext = unityContainer.Resolve<DataEntityLibrary.MeterVerificationContext>();
            var device = (ProLink.Core.Device)context.Device;
            // Is4200 is set only for this type code and later hides the continue-measurement
            // choice in OnAppearing.
            if (device.Identity.DeviceTypeCode == 75)
            {
                Is4200 = true;
            }

            if (this.Container != null)
            {
                this.StringProvider = this.Container.Resolve<IResourceProvider>();
            }

            this.ControlList = new ProLinkControlCollection();
            // The view model must exist before CreateProcessVariables runs, because the widget
            // factory binds the created controls to it.
            this.ViewModel = new MVStartPageViewModel(this, this.DbContext, context, mvDeviceData);

            this.CustomerInfoViewModel = new MVCutomerInfoViewModel(null, context.Device, this.DbContext, mvDeviceData, this);

            this.ViewModel.IsLiteLicense = isLiteLicense;
            this.ViewModel.IsMVBasicLicense = isBasicLicense;
            this.ViewModel.Container = unityContainer;
            // License flags and the container are assigned first so that InitializeViewModel can
            // already see them.
            this.ViewModel.InitializeViewModel();
            this.BindingContext = this.ViewModel;
            this.DeviceInfo = mvDeviceData;

            this.ViewModel.ApplyLabel();
            this.Context = context;
            var createStackWidget = this.CreateProcessVariables();
            this.pvWidget.Content = createStackWidget;
            // Both indicators start in the TRUE state until SetConfigChanged or SetZeroChanged
            // report the real device status.
            this.ViewModel.SetConfigImageChange(AbortStatus.TRUE);
            this.ViewModel.SetZeroImageChange(AbortStatus.TRUE);
            this.ViewModel.SetConfigurationChangeStatus();
            this.ApplyLabel();
            if (context.Device.IsFeatureEnabled("IsHart"))
            {
                this.IsHart = true;
            }

            // Syncing runs for either license level and disables the start button until ShowStatus
            // reports the sync as complete.
            if (isBasicLicense | isLiteLicense)
            {
                this.SyncIfBasic();
            }

            // Without online support a lite license has nothing to wait for, so start is
            // re-enabled even if the sync above disabled it.
            if (!this.ViewModel.IsOnlineSupported && isLiteLicense)
            {
                this.btnStart.IsEnabled = true;
            }

            // Either custody transfer feature set enables the last-value option, and only when the
            // security breach value reads true.
            if (context.Device.IsFeatureSetMatch("IsCustodyTransferFeatureLicensed") ||
                   context.Device.IsFeatureSetMatch("CustodyTransfer"))
            {
                this.ViewModel.IsLastValueEnabled = context.Device.ReadValue<bool>("6_SecurityBreach");
            }

           // The title comes from the device-level resource provider rather than from the page
           // context.
           this.TitleLbl = Device.Context.ResourceProvider.GetString("SmartMVStart");
        }
        /// <summary>
        /// Updating the progress bar value
        /// </summary>
        /// <param name="progressValue">The progress value.</param>
        public override void UpdateProgress(int progressValue)
        {
            // Progress may be reported from a background worker, so the bar is updated on the UI
            // thread.
            MainThread.BeginInvokeOnMainThread(() => { this.pbProgress.UpdateProgressBarValue(progressValue); });
        }

        /// <summary>
        /// Called when [disappearing].
        /// </summary>
        public override void OnDisappearing()
        {
            // Unsubscribing here keeps the view model from receiving device events while the page
            // is not shown.
            this.RemoveSubscription();
        }

        /// <summary>
        /// Called when [appearing].
        /// </summary>
        public override void OnAppearing()
        {
            this.ViewModel.InitializeReport();
            // Continue measurement is offered only when online is supported and the device is not
            // a 4200. Otherwise last value is preselected, so an output behavior is always chosen.
            if (this.ViewModel.IsOnlineSupported && !Is4200)
            {
                this.rbContinueMeasure.IsEnabled = true;
                this.rbContinueMeasure.IsVisible = true;
            }
            else
            {
                this.rbLastValue.IsChecked = true;
                this.rbContinueMeasure.IsVisible = false;
            }

            if (this.ViewModel.IsMVBasicLicense)
            {
                this.btnCanelStartPage.Text = ViewModel.ResourceProvider.GetString("Finish");
                this.btnViewPreviousResult.Text = this.ViewModel.ResourceProvider.GetString("ViewPreviuosResult");              
                
                var device = (ProLink.Core.Device)Context.Device;
                // These type codes use the Gen5 history lookup. All others use the standard
                // lookup, and both key on the HART device ID and the sensor serial number.
                if ((device.Identity.DeviceTypeCode == 70) || 
                        (device.Identity.DeviceTypeCode == 72) || 
                        (device.Identity.DeviceTypeCode == 73) || 
                        (device.Identity.DeviceTypeCode == 71) ||
                        (device.Identity.DeviceTypeCode == 75))
                {
                    this.ViewModel.IsRunCounterExists = this.DbContext.ISMVDataExistGen5(this.DeviceInfo.CPHartDeviceID, this.DeviceInfo.SensorSerialNumber);
                }
                else
                {
                    this.ViewModel.IsRunCounterExists = this.DbContext.ISMVDataExist(this.DeviceInfo.CPHartDeviceID, this.DeviceInfo.SensorSerialNumber);
                }
            }
            else
            {
                // Without a basic license there are no stored results to view.
                this.btnViewPreviousResult.IsVisible = false;
            }
        }

        /// <summary>
        /// Show the Device Previous Test Result.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public override void ShowPreviousTestResult(bool value)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (this.ViewModel.IsMVBasicLicense)
                {
                    // The previous-result button shows only when value is false, a run record
                    // exists and start is enabled, so it stays hidden during a sync or a test.
                    this.btnViewPreviousResult.IsVisible = !value && this.ViewModel.IsRunCounterExists && this.btnStart.IsEnabled ? true : false;
            }
            });
        }

        /// <summary>
        /// To show the sync details
        /// </summary>
        /// <param name="isSyncCompleted">if set to <c>true</c> [is sync completed].</param>
        /// <param name="current">current thread count</param>
        /// <param name="total">total thread count</param>
        public override void ShowStatus(bool isSyncCompleted, int current, int total)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (this.ViewModel != null)
                {
                    // A current index past the total means there is nothing left to report, so the
                    // message is cleared and the buttons are left unchanged.
                    if (current > total)
                    {
                        this.txtmsg.Text = string.Empty;
                        return;
                    }

                    var message = this.ViewModel.ResourceProvider.GetString("IDS_FCFV_THREAD_MSG");
                    // The index is zero-based, so current 0 of total 3 is shown as 1 of 3.
                    this.txtmsg.Text = string.Format(message, current + 1, total);
                    this.syncOvr = isSyncCompleted;
                    // IsStopSync is false while a sync is in progress and becomes true only once
                    // the sync completes.
                    Context.Device.IsStopSync = false;
                    if (isSyncCompleted)
                    {
                        this.btnStart.IsEnabled = true;
                        this.txtmsg.IsVisible = false;
                        Context.Device.IsStopSync = true;
                    }

                    await System.Threading.Tasks.Task.Delay(1000);
                    // Next is shown only for a lite license after the sync has completed and one
                    // of the verification features is available. In every other case it is hidden.
                    if (this.ViewModel.IsLiteLicense & isSyncCompleted)
                    {
                        if (this.ViewModel.IsMeterVerificationLicensed || this.ViewModel.IsMeterVerify || this.ViewModel.IsMeterCoilEnabled)
                        {
                            this.btnNextStartPage.IsVisible = true;
                            return;
                        }
                    }

                    this.btnNextStartPage.IsVisible = false;
                }
            });
        }

        /// <summary>
        /// Set the values of Zero and Config Change status
        /// </summary>
        /// <param name="zeroChanged">bool variable for Zero Change</param>
        /// <param name="configChanged">bool variable for Config change</param>
        public override void GetChangedStatus(out bool zeroChanged, out bool configChanged)
        {
            zeroChanged = false;
            configChanged = false;
            zeroChanged = this.btnZeroUnchanged.IsEnabled;
            configChanged = this.btnConUnchanged.IsEnabled;
        }

        /// <summary>
        /// Set ZeroChange Status
        /// </summary>
        /// <param name="bChanged">if set to <c>true</c> [b changed].</param>
        /// <param name="mstrZeroChangeDetails">The MSTR zero change details.</param>
        public override void SetZeroChanged(bool bChanged, string mstrZeroChangeDetails)
        {
            this.ZeroChanged(bChanged, mstrZeroChangeDetails);
        }

        /// <summary>
        /// Set ConfigChange Status
        /// </summary>
        /// <param name="bChanged">if set to <c>true</c> [b changed].</param>
        /// <param name="mstrCfgChangeDetails">The MSTR CFG change details.</param>
        public override void SetConfigChanged(bool bChanged, string mstrCfgChangeDetails)
        {
            this.ConfigChanged(bChanged, mstrCfgChangeDetails);
        }

        /// <summary>
        /// Get Heldat fault state
        /// </summary>
        /// <returns>true if [is checked] [the specified r b fault]; otherwise, false.</returns>
        public override bool GetHeldatFaultState()
        {
            return this.rbFault.IsChecked.Value;
        }

        /// <summary>
        /// Get Heldat Last state
        /// </summary>
        /// <returns>true if [is checked] [the specified r b last value];  otherwise, false.</returns>
        public override bool GetHeldatLastState()
        {
            return this.rbLastValue.IsChecked.Value;
        }

        /// <summary>
        /// Get Continue State
        /// </summary>
        /// <returns>true if [is checked] [the specified r b continue measure];  otherwise, false.</returns>
        public override bool GetContinueState()
        {
            return this.rbContinueMeasure.IsChecked.Value;
        }

        /// <summary>
        /// To reset Output Behavior IsEnable State
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public override void ResetOutputBehavior(bool value)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Continue and fault are always toggled together. Last value follows them only
                    // when the security breach check enabled it.
                    this.rbContinueMeasure.IsEnabled = this.rbFault.IsEnabled = value;

                if (this.ViewModel == null)
                {
                    return;
                }

                if (this.ViewModel.IsLastValueEnabled)
                {
                    this.rbLastValue.IsEnabled = value;
                }

                // If no option is checked, the image path stays empty and the previous message
                // text is kept.
                var imagePath = string.Empty;
                var img = new ImageConverter();

                // The checks run in order, so if more than one option is checked, the fault
                // message and image win.
                if (this.rbContinueMeasure.IsChecked == true)
                {
                    this.ViewModel.MessageText = this.Context.ResourceProvider.GetString("IDS_FCFV_CONTINUE_MEASURE_MSG");
                    imagePath = img.Convert("Images/TickMark.png", null, null, null).ToString();
                }

                if (this.rbLastValue.IsChecked == true)
                {
                    // The wording depends on online support because the outputs are handled
                    // differently when the test runs offline.
                    var message = this.ViewModel.IsOnlineSupported ? this.Context.ResourceProvider.GetString("IDS_FCFV_LAST_VALUE_MSG") : this.Context.ResourceProvider.GetString("IDS_FCFV_LAST_VALUE_Offline_MSG");
                    this.ViewModel.MessageText = message;
                    imagePath = img.Convert("Images/ExlamatoryMark.png", null, null, null).ToString();
                }

                if (this.rbFault.IsChecked == true)
                {
                    var message = this.ViewModel.IsOnlineSupported ? this.Context.ResourceProvider.GetString("IDS_FCFV_FAULT_VALUE_MSG") : this.Context.ResourceProvider.GetString("IDS_FCFV_FAULT_VALUE_offline_MSG");
                    this.ViewModel.MessageText = message;
                    imagePath = img.Convert("Images/ExlamatoryMark.png", null, null, null).ToString();
                }

                this.ViewModel.ChangedImagePath = imagePath;
                }
                catch (Exception ex)
                {
                    // Errors are logged rather than rethrown, because this runs inside a
                    // main-thread callback where nothing would catch them.
                    this._Log.Error("Exception Occurred: ", ex);
                }
            });
        }

        #region PhoneSync

        /// <summary>
        /// Called when [view previous result click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void ViewPreviousResult_Click(object sender, EventArgs e)
        {
            this.ViewPreviousResultOperation();
        }
        #endregion

        /// <summary>
        /// Get config details of the device.
        /// </summary>
        /// <param name="changed">The boolean value to process.</param>
        /// <param name="cfgChangeDetails">The configure change details.</param>
        private void ConfigChanged(bool changed, string cfgChangeDetails)
        {
            //we will negate bChanged as IsChanged is TRUE when ConfigChanged is not TRUE
            var configStatus = AbortStatus.TRUE;
            var configUnchangedText = ViewModel.ResourceProvider.GetString("IDS_FCFV_CFG_UN_CHANGED");
            // A change maps to AbortStatus.FALSE and no change maps to TRUE, so the image reflects
            // whether the device is unchanged.
            if (changed)
            {
                configStatus = AbortStatus.FALSE;
                configUnchangedText = ViewModel.ResourceProvider.GetString("IDS_FCFV_CFG_CHANGED");
            }

            // The details are kept for ShowConfigChangedMsg, and the button that shows them is
            // enabled only when something changed.
            this._configChangedMessage = cfgChangeDetails;
            this.btnConUnchanged.IsEnabled = changed;
            this.ViewModel.ConfigUnchangedText = configUnchangedText;
            this.ViewModel.SetConfigImageChange(configStatus);
        }

        /// <summary>
        /// Get Zero Details.
        /// </summary>
        /// <param name="changed">The boolean value to process.</param>
        /// <param name="zeroChangeDetails">The zero change details.</param>
        private void ZeroChanged(bool changed, string zeroChangeDetails)
        {
            //we will negate bChanged as IsChanged is TRUE when ZeroChanged is not TRUE
            var zeroStatus = AbortStatus.TRUE;
            var zeroUnchangedText = ViewModel.ResourceProvider.GetString("IDS_FCFV_ZERO_UN_CHANGED");
            // This uses the same inverted mapping as the configuration status. Here the text goes
            // straight to the label instead of through the view model.
            if (changed)
            {
                zeroStatus = AbortStatus.FALSE;
                zeroUnchangedText = ViewModel.ResourceProvider.GetString("IDS_FCFV_ZERO_CHANGED");
            }

            this._zeroChangedMessage = zeroChangeDetails;
            // The zero details button is enabled only when a change exists to describe.
            this.btnZeroUnchanged.IsEnabled = changed;
            this.txtZeroChanged.Text = zeroUnchangedText;
            this.ViewModel.SetZeroImageChange(zeroStatus);
        }

        /// <summary>
        /// Fire Btn Config on Click Event
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void BtnConUnchanged_Click(object sender, EventArgs e)
        {
            this.ShowConfigChangedMsg();
        }

        /// <summary>
        /// Fire Zero Button on Click Event
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void ZeroUnchanged_Click(object sender, EventArgs e)
        {
            this.ShowZeroChangedMsg();
        }

        /// <summary>
        /// Start Button on Click Event
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void ButtonStart_Click(object sender, EventArgs e)
        {
            this.StartOperation();
        }
  
        /// <summary>
        /// To show the indicator
        /// </summary>
        private void AcitivityIndicator()
        {
            try
            {
                // Showing the indicator is wrapped so that a failure is logged and does not
                // interrupt the caller.
                loadIndicator.IsVisible = true;
            }
            catch (Exception ex)
            {
                this._Log.Error("Exception", ex);
            }
        }

        /// <summary>
        /// Set Labels
        /// </summary>
        private void ApplyLabel()
        {
            this.btnNextStartPage.Text = this.Context.ResourceProvider.GetString("Next");
            this.btnBackStartPage.Text = this.Context.ResourceProvider.GetString("Back");
            this.btnCanelStartPage.Text = this.Context.ResourceProvider.GetString("Cancel");
        }

        /// <summary>
        /// Call stack widget
        /// </summary>
        /// <returns>The process variable view.</returns>
        public View CreateProcessVariables()
        {
            WidgetDefinition stackWidgetDefinition =
                 Context.Device.DeviceConfiguration.GetWidgetDefinition("MVProcessVariableWidget");
            
            // The cast uses as, so a definition with no Layout element produces a null layout for
            // the factory.
            LayoutDefinition layoutDef = stackWidgetDefinition.GetElement("Layout") as LayoutDefinition;

            // The view model is passed as the binding source, and the page is passed as owner and
            // parent of the created controls.
            var newStackLayout = DeviceControlFactory.CreateControl(this.ViewModel, this, layoutDef, this);

            return newStackLayout;
        }

        /// <summary>
        /// Unsubscribes the view model from the device events.
        /// </summary>
        public void RemoveSubscription()
        {
            // ViewModel is checked for null because this can run before the constructor finishes
            // or on a page built with the parameterless constructor.
            if (this.ViewModel != null)
            {
                this.ViewModel.UnSubscribe();
            }
        }

        /// <summary>
        /// Starts syncing the device history data and disables the start button until the sync is done.
        /// </summary>
        public void SyncIfBasic()
        {
            try
            {
                // Both view models are needed because the sync runs through the customer info view
                // model and the result flags live on the start page view model.
                if (this.CustomerInfoViewModel != null && this.ViewModel != null)
                {
                    // A basic license also hides the previous-result button and marks the data as
                    // synced. A lite license only starts the sync and disables start.
                    if (this.ViewModel.IsMVBasicLicense)
                    {
                        this.CustomerInfoViewModel.StartSyncingDeviceHistoryData();
                        this.btnStart.IsEnabled = false;
                        this.btnViewPreviousResult.IsVisible = false;
                        this.isDataSynced = true;
                    }
                    else
                    {
                        this.CustomerInfoViewModel.StartSyncingDeviceHistoryData();
                        this.btnStart.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // A sync that fails to start is only logged, so the start button keeps whatever
                // state it had before the failure.
                this._Log.Error(ex.Message);
            }
        }
    }
}
