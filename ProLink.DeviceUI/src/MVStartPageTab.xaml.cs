using System;
using System.ComponentModel;
using Xamarin.Forms;
using ProLink.Core.UI;
using ProLink.Core;
using ProLink.DataEntityLibrary;
using ProLink.DeviceUI.Common.MeterVerification.Common;
using ProLink.Core.DataEntityLibrary;
using ProLink.Controls;
using System.Diagnostics;
using ProLink.Controls.Converter;
using System.ComponentModel.Design;
using ProLink.Infrastructure.Environment;
using ProLink.Core.Configuration;
using ProLink.DA.Modbus;
using PLog;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public partial class MVStartPageTab : MVStartPage
    {
        #region PRIVATE_MEMBERS
        private double _WizardHeight;
        #endregion

        #region PUBLIC_MEMBERS
        public double WizardHeight
        {
            get { return _WizardHeight; }
            set { _WizardHeight = value; }
        }

        #endregion
        /// <summary>
        /// The logger is keyed to the base page type, so entries appear under MVStartPage.
        /// </summary>
        private readonly ILog _Log = LogManager.GetLogger(typeof(MVStartPage));


        #region PUBLIC_METHODS   

        /// <summary>
        /// Parameterless constructor for the XAML designer and loader only; it leaves the context,
        /// view model and buttons unset.
        /// </summary>
        public MVStartPageTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Intialize the view and view model.
        /// </summary>
        public MVStartPageTab(IProLinkContainer unityContainer, IDeviceContext context,bool isLiteLicense,bool isBasicLicense, MVDeviceData mvDeviceData)
        {
            InitializeComponent();
            this.BtnNext = this.btnNextStartPage as Button;
            this.BtnBack = this.btnBackStartPage as Button;
            this.BtnCancel = this.btnCanelStartPage as Button;
            this.Context = context;
            this.Container = unityContainer;
            this.DeviceInfo = mvDeviceData;
            DbContext = unityContainer.Resolve<MeterVerificationContext>();
            // Device type 75 marks the 4200 variant. OnAppearing uses it to hide the
            // continue-measuring option.
            if (context.Device.Identity.DeviceTypeCode == 75)
            {
                Is4200 = true;
            }
            if (Container != null)
            {
                this.StringProvider = Container.Resolve<IResourceProvider>();
            }
            ControlList = new ProLinkControlCollection();
            ViewModel = new MVStartPageViewModel(this, DbContext, context, mvDeviceData);
            CustomerInfoViewModel = new MVCutomerInfoViewModel(null, context.Device, DbContext, mvDeviceData, this);
            ViewModel.IsLiteLicense = isLiteLicense;
            ViewModel.IsMVBasicLicense = isBasicLicense;
            ViewModel.Container = unityContainer;
            ViewModel.InitializeViewModel();
            this.BindingContext = ViewModel;
            this.DeviceInfo = mvDeviceData;
            ViewModel.ApplyLabel();
            this.Context = context;
            // This must run after the view model is created and bound, because the widget is built
            // against this.ViewModel.
            View pvWidget = CreateProcessVariables(); ;
            this.pvWidget.Content = pvWidget;
            // Both change indicators start in the TRUE (unchanged) state before the actual change
            // status is read. This is the same status ConfigChanged and ZeroChanged use when
            // nothing changed.
            ViewModel.SetConfigImageChange(AbortStatus.TRUE);
            ViewModel.SetZeroImageChange(AbortStatus.TRUE);
            ViewModel.SetConfigurationChangeStatus();
            ApplyLabel();
            if (context.Device.IsFeatureEnabled("IsHart"))
            {
                this.IsHart = true;
            }
            // Both Basic and Lite licenses sync device history as soon as the page is built, and
            // Start stays disabled until ShowStatus reports completion.
            if ((isBasicLicense|| isLiteLicense) )
            {
                SyncIfBasic();
            }
            // The non-short-circuit & evaluates both sides; for a Lite license without online
            // support, Start is re-enabled even though the sync just disabled it.
            if (!ViewModel.IsOnlineSupported & isLiteLicense)
            {
                this.btnStart.IsEnabled = true;
            }
            // For custody-transfer devices the last-value option is gated by the security-breach
            // register. Otherwise IsLastValueEnabled is left as the view model set it.
            if (context.Device.IsFeatureSetMatch("IsCustodyTransferFeatureLicensed") || context.Device.IsFeatureSetMatch("CustodyTransfer"))
            {
                ViewModel.IsLastValueEnabled = context.Device.ReadValue<bool>("6_SecurityBreach");
            }
            TitleLbl = Device.Context.ResourceProvider.GetString("SmartMVStart");
        
    }
    #endregion

    #region PRIVATE_METHODS

        /// <summary>
        /// Start sync if device is basic license.
        /// </summary>
        public void SyncIfBasic()
        {
            try
            {
                // The sync needs both view models. If either is missing, nothing happens, and any
                // failure is only logged.
                if (CustomerInfoViewModel != null && ViewModel != null)
                {
                    // For a Basic license the view-previous-results button also stays hidden, and
                    // the page is marked as synced.
                    if (ViewModel.IsMVBasicLicense)
                    {
                        CustomerInfoViewModel.StartSyncingDeviceHistoryData();
                        btnStart.IsEnabled = false;
                        btnViewPreviousResult.IsVisible = false;
                        isDataSynced = true;
                    }
                    else
                    {
                        CustomerInfoViewModel.StartSyncingDeviceHistoryData();
                        btnStart.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Error(ex.Message);
            }
        }

        #region EVENT_HANDLERS

    /// <summary>
    /// Event handler for Zero Unchanged button.
    /// </summary>
    /// <param name="sender">Sender object.</param>
    /// <param name="e">Event arguments.</param>
    public void ZeroUnchanged_Click(object sender, EventArgs e)
    {
        this.ShowZeroChangedMsg();
    }

    /// <summary>
    /// Create process variablescontrol.
    /// </summary>
    /// <returns>Process variables control.</returns>
    public View CreateProcessVariables()
    {
        var widgetDefinition = Context.Device.DeviceConfiguration.GetWidgetDefinition("MVProcessVariableWidget");
        LayoutDefinition layoutDefinition = ((ConfigurationElement)widgetDefinition).GetElement("Layout") as LayoutDefinition;
        View pvWidget = DeviceControlFactory.CreateControl(this.ViewModel, (IProLinkContainerControl)this, (ControlDefinition)layoutDefinition, this);
        return pvWidget;
        }

        /// <summary>
        /// Called on disappearing so the view model stops receiving live process-variable updates
        /// while the page is hidden.
        /// </summary>
        public void RemoveSubscription()
        {
            if (ViewModel != null)
            {
                ViewModel.UnSubscribe();
            }
        }

    #endregion

    #region  EVENT_HANDLERS

    /// <summary>
    /// Method is defined to Show information for current sync status.
    /// Event handler for sync thread of sync database with device data.
    /// </summary>
    /// <param name="isSyncCompleted">identiffier for sync databse completed otr not.</param>
    /// <param name="current">current number of device in sync database.</param>
    /// <param name="total">total number of device to be synced.</param>
    public override void ShowStatus(bool isSyncCompleted, int current, int total)
    {
            // Sync progress arrives from the sync thread, so every control update is marshalled to
            // the UI thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                if (ViewModel != null)
                {
                    // A counter past the total means there is nothing left to report, so the
                    // message is cleared and the button states are left unchanged.
                    if (current > total)
                    {
                        this.txtmsg.Text = string.Empty;
                        return;
                    }
                    string progressStatus = this.ViewModel.ResourceProvider.GetString("IDS_FCFV_THREAD_MSG");
                    // The counter is zero-based and the message is one-based, e.g. current 0 of
                    // total 5 shows as item 1 of 5.
                    this.txtmsg.Text = String.Format(progressStatus, current + 1, total);
                    this.syncOvr = isSyncCompleted;
                    // IsStopSync is reset to false on every report and set to true only when the
                    // sync has completed.
                    this.Context.Device.IsStopSync = false;
                    if (isSyncCompleted)
                    {
                            this.btnStart.IsEnabled = true;
                            this.txtmsg.IsVisible = false;
                            this.Context.Device.IsStopSync = true;
                    }
                    // This delay waits a second inside the main-thread callback without blocking
                    // the UI on each progress report.
                    await System.Threading.Tasks.Task.Delay(1000);
                    // Next is shown only for a Lite license after a completed sync with one of the
                    // verification features present; every other path hides it.
                    if (ViewModel.IsLiteLicense & isSyncCompleted)
                    {
                        if (ViewModel.IsMeterVerificationLicensed || ViewModel.IsMeterVerify || ViewModel.IsMeterCoilEnabled)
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
    /// Method is defined for Sycn status, updating current % sync completed for device with database to the 
    /// sync progress bar for UI.
    /// </summary>
    /// <param name="progressValue"> Current progress value(i.e. percenatage of sync for individual devices).</param>
    public override void UpdateProgress(int progressValue)
    {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                this.pbProgress.UpdateProgressBarValue(progressValue);
            });

    }

    /// <summary>
    /// Method is called wne Start page is in dissapearing mode.
    /// </summary>
    public override void OnDisappearing()
    {
        RemoveSubscription();
    }

    /// <summary>
    /// Method is invoked at time when start page is in appearing mode.
    /// </summary>
    public override void OnAppearing()
    {
        ViewModel.InitializeReport();

        // Continuous measurement is offered only when online verification is supported and the
        // device is not a 4200. Otherwise hold-at-last-value is preselected so that an output mode
        // is always chosen.
        if (ViewModel.IsOnlineSupported && !base.Is4200)
        {
            this.rbContinueMeasure.IsEnabled = true;
            this.rbContinueMeasure.IsVisible = true;
        }
        else
        {
            this.rbLastValue.IsChecked = true;
            this.rbContinueMeasure.IsVisible = false;
        }
        // The Basic license turns Cancel into Finish and enables the previous-results lookup. Any
        // other license hides that button.
        if (ViewModel.IsMVBasicLicense)
        {
            btnCanelStartPage.Text = ViewModel.ResourceProvider.GetString("Finish");
            btnViewPreviousResult.Text = ViewModel.ResourceProvider.GetString("ViewPreviuosResult");
            // These device type codes use the Gen5 lookup for earlier run data. All others use the
            // older lookup keyed by the same HART ID and sensor serial.
            if (this.Context.Device.Identity.DeviceTypeCode == 70 || this.Context.Device.Identity.DeviceTypeCode == 72 || this.Context.Device.Identity.DeviceTypeCode == 73 || this.Context.Device.Identity.DeviceTypeCode == 71 || this.Context.Device.Identity.DeviceTypeCode == 75)
            {
                ViewModel.IsRunCounterExists = (DbContext.ISMVDataExistGen5(DeviceInfo.CPHartDeviceID, DeviceInfo.SensorSerialNumber));
            }
            else
                ViewModel.IsRunCounterExists = (DbContext.ISMVDataExist(base.DeviceInfo.CPHartDeviceID, base.DeviceInfo.SensorSerialNumber));
        }
        else
            btnViewPreviousResult.IsVisible = false;
    }

    public override void ShowPreviousTestResult(bool value)
    {
        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
        {
            if (ViewModel.IsMVBasicLicense) 
            {
                // Previous results are offered only when the test is not running (value is false),
                // earlier runs exist and Start is enabled, which means the sync has finished.
                this.btnViewPreviousResult.IsVisible = !value && ViewModel.IsRunCounterExists && btnStart.IsEnabled;
            }
        });
    }

    /// <summary>
    /// Sets zero changed status.
    /// </summary>
    /// <param name="bChanged">  Changed status to true/false.</param>
    /// <param name="mstrZeroChangeDetails">   Changed status Text.</param>
    public override void SetZeroChanged(bool bChanged, string mstrZeroChangeDetails)
    {
        this.ZeroChanged(bChanged, mstrZeroChangeDetails);
    }

    /// <summary>
    /// Sets Config changed status.
    /// </summary>
    /// <param name="bChanged"> Changed status to true / false.</param>
    /// <param name="mstrCfgChangeDetails">  Changed status Text.</param>
    public override void SetConfigChanged(bool bChanged, string mstrCfgChangeDetails)
    {
        this.ConfigChanged(bChanged, mstrCfgChangeDetails);
    }

    /// <summary>
    /// Used to determine the Network Registers changed state.
    /// </summary>
    /// <param name="zeroChanged">  zero Changed status to return.</param>
    /// <param name="configChanged"> config Changed status to return.</param>
    public override void GetChangedStatus(out bool zeroChanged, out bool configChanged)
    {
        // Both flags are overwritten on the next two lines; the false defaults only satisfy the
        // out-parameter rule. zeroChanged takes the zero button's enabled state and
        // configChanged takes the config button's.
        zeroChanged = false;
        configChanged = false;
        zeroChanged = btnZeroUnchanged.IsEnabled;
        configChanged = btnConUnchanged.IsEnabled;
    }

    /// <summary>
    /// Used to determine the Misc Registers changed state.
    /// </summary>
    /// <returns> Hold at fault state.</returns>
    public override bool GetHeldatFaultState()
    {
        // IsChecked is nullable; .Value throws if it is null.
        return this.rbFault.IsChecked.Value;
    }

    /// <summary>
    /// Events fore Hold at Last state.
    /// </summary>
    /// <returns>holad atlast state</returns>
    public override bool GetHeldatLastState()
    {
        return this.rbLastValue.IsChecked.Value;
    }

    /// <summary>
    /// Events for continue verification state.
    /// </summary>
    /// <returns>Continue measure state</returns>
    public override bool GetContinueState()
    {
        return this.rbContinueMeasure.IsChecked.Value;
    }

    /// <summary>
    /// Used to Reset the Output Behavior.
    /// </summary>
    /// <param name="value"> If value is selected TRUE else ,FALSE.</param>

    public override void ResetOutputBehavior(bool value)
    {
        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
        {
            try
            {
                // Continue and fault are always toggled together. Last value follows them only
                // when IsLastValueEnabled is set, so it can stay disabled while the others are
                // enabled.
                this.rbContinueMeasure.IsEnabled = this.rbFault.IsEnabled = value;
                // The enable states above are applied even when there is no view model; only the
                // message and image update are skipped.
                if (ViewModel == null)
                {
                    return;
                }
                if (this.ViewModel.IsLastValueEnabled)
                {
                    this.rbLastValue.IsEnabled = value;

                }

                string path = string.Empty;
                var imageConverter = new ImageConverter();

                // The radio buttons are checked in order and the last checked one decides the
                // message and icon. If none is checked, the image path becomes the empty string.
                if (rbContinueMeasure.IsChecked == true)
                {
                    ViewModel.MessageText = Context.ResourceProvider.GetString("IDS_FCFV_CONTINUE_MEASURE_MSG");
                    path = imageConverter.Convert("Images/TickMark.png", null, null, null).ToString();
                }
                if (rbLastValue.IsChecked == true)
                {
                    // Last-value and fault messages have separate wording for offline-only
                    // devices.
                    string operatingNote = ViewModel.IsOnlineSupported ? Context.ResourceProvider.GetString("IDS_FCFV_LAST_VALUE_MSG") : Context.ResourceProvider.GetString("IDS_FCFV_LAST_VALUE_Offline_MSG");
                    ViewModel.MessageText = operatingNote;
                    path = imageConverter.Convert("Images/ExlamatoryMark.png", null, null, null).ToString();
                }
                if (rbFault.IsChecked == true)
                {
                    string operatingNotes = ViewModel.IsOnlineSupported ? Context.ResourceProvider.GetString("IDS_FCFV_FAULT_VALUE_MSG") : Context.ResourceProvider.GetString("IDS_FCFV_FAULT_VALUE_offline_MSG");
                    ViewModel.MessageText = operatingNotes;
                    path = imageConverter.Convert("Images/ExlamatoryMark.png", null, null, null).ToString();
                }
                ViewModel.ChangedImagePath = path;
            }
            catch (Exception ex)
            {
                _Log.Error("Exception Occurred: ", ex);
            }
        });
    }

        private void ViewPreviousResult_Click(object sender, EventArgs e)
        {
            ViewPreviousResultOperation();
        }


        /// <summary>
        /// To update Config Changed.
        /// </summary>
        /// <param name="changed">Configuration changed state.</param>
        /// <param name="cfgChangeDetails">Configuration changed details.</param>
        private void ConfigChanged(bool changed, string cfgChangeDetails)
        {
            // AbortStatus.FALSE marks the changed state and TRUE the unchanged state. The Details
            // button is enabled only when something changed.
            AbortStatus status = AbortStatus.TRUE;
            string cfgText = ViewModel.ResourceProvider.GetString("IDS_FCFV_CFG_UN_CHANGED");
            if (changed)
            {
                status = AbortStatus.FALSE;
                cfgText = ViewModel.ResourceProvider.GetString("IDS_FCFV_CFG_CHANGED");
            }
            // The details text is kept for ShowConfigChangedMsg when the technician asks for it.
            this._configChangedMessage = cfgChangeDetails;
            this.btnConUnchanged.IsEnabled = changed;
            ViewModel.ConfigUnchangedText = cfgText;
            ViewModel.SetConfigImageChange(status);
        }

        /// <summary>
        /// To update Zero Changed.
        /// </summary>
        /// <param name="changed">Zero changed state.</param>
        /// <param name="zeroChangeDetails">Zero changed details.</param>
        private void ZeroChanged(bool changed, string zeroChangeDetails)
        {
            // This mirrors ConfigChanged, except the zero text goes straight to the label instead
            // of through the view model.
            AbortStatus status = AbortStatus.TRUE;
            string zeroText = ViewModel.ResourceProvider.GetString("IDS_FCFV_ZERO_UN_CHANGED");
            if (changed)
            {
                status = AbortStatus.FALSE;
                zeroText = ViewModel.ResourceProvider.GetString("IDS_FCFV_ZERO_CHANGED");
            }
            this._zeroChangedMessage = zeroChangeDetails;
            this.btnZeroUnchanged.IsEnabled = changed;
            this.txtZeroChanged.Text = zeroText;
            ViewModel.SetZeroImageChange(status);
        }

        /// <summary>
        /// Event Handler for Configuration Changed Unchanged Button.
        /// </summary>
        /// <param name="sender">Control object</param>
        /// <param name="e">Event parameter</param>
        private void BtnConUnchanged_Click(object sender, EventArgs e)
        {
            ShowConfigChangedMsg();
        }

        /// <summary>
        /// Event Handler for StartButton.
        /// </summary>
        /// <param name="sender">Control object</param>
        /// <param name="e">Event parameter</param>
        private void ButtonStart_Click(object sender, EventArgs e)
        {
            this.StartOperation();
        }

        /// <summary>
        /// To Apply Display Text
        /// </summary>
        private void ApplyLabel()
        {
            this.btnNextStartPage.Text = Context.ResourceProvider.GetString("Next");
            this.btnBackStartPage.Text = Context.ResourceProvider.GetString("Back");
            this.btnCanelStartPage.Text = Context.ResourceProvider.GetString("Cancel");
        }
        #endregion
        #endregion
    }
}
