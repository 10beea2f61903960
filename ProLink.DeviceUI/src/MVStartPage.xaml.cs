/*
 * Code-behind for a meter verification start page. The constructor builds a start-page view model
 * and a customer-info view model over one shared MeterVerificationContext, applies localized
 * labels, and places a process-variable widget. It also starts a history sync when the Basic
 * license is on. Callers, often on worker threads, report zero/config changes, progress, sync
 * status and failures through the public interface methods. Most of these hop onto the page's
 * Dispatcher with a blocking Invoke before touching controls. The Loaded handler picks which
 * output-behaviour and sensor-condition groups to show, and it watches a run-number value
 * container until Unloaded. Several layout choices depend on the combination of Is4200, SoftRev
 * equal to 181 and the "IsModbus" feature, and every place that tests it must agree.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Data;
using System.Windows.Media;
using System.Data.SqlTypes;
using DbLinq.Data.Linq;
using NLog;
using ProLink.Controls.UserControls;
using ProLink.DataEntityLibrary;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Util;
using Unity;
using ProLink.Core.Client;
using ProLink.Controls;
using Microsoft.Practices.Composite.Events;
using ProLink.MessageBox;
using ProLink.Core.Configuration;
using IDeviceContext = ProLink.Core.UI.IDeviceContext;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for MVStartPage.xaml
    /// </summary>
    public partial class MVStartPage : UserControl, IMVStartPage, IProLinkControlEx, IDisposable, IProLinkContainerControl, IMVGraphPage
    {
        #region Constructor
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Text of the last stored result (an "Abort", "Pass" or "Fail" resource string) shown by
        /// btnViewPreviousResult_Click; it starts empty and keeps its value between clicks.
        /// </summary>
        private string _previousMvResult = string.Empty;
        /// <summary>
        /// The order of steps matters. DeviceInfo must be set before ApplyLabel, which reads its
        /// IsOnlineSupported flag. Context and SoftRev must be set before CreateProcessVariables,
        /// which tests the Is4200/SoftRev/Modbus combination to choose its host.
        /// </summary>
        public MVStartPage(IUnityContainer unityContainer, IDeviceContext context, bool isLiteLicense, bool isBasicLicense, MVDeviceData mvDeviceData)
        {
            InitializeComponent();

            // A device type code of 75 marks the page as Is4200; this flag drives the layout
            // branches in Loaded, ResetOutputBehavior and CreateProcessVariables.
            if (((Core.Device)context.Device).Identity.DeviceTypeCode == 75)
            {
                Is4200 = true;
            }

            // Loaded subscribes to the run-number container and Unloaded unsubscribes, so the page
            // can be loaded and unloaded repeatedly without stacking handlers.
            this.Loaded += MVStartPage_Loaded;
            this.Unloaded += MVStartPage_Unloaded;
            Container = unityContainer;

            // When no container is given, _stringProvider stays null, and ApplyLabel and the ETO
            // header in Loaded read strings through it.
            if (Container != null)
                _stringProvider = Container.Resolve<IResourceProvider>();

            ControlList = new ProLinkControlCollection();
            // The same context instance is handed to both view models and is also queried directly
            // by btnViewPreviousResult_Click and Loaded.
            _dbContex = new MeterVerificationContext();
            _viewModel = new MVStartPageViewModel(this, _dbContex, context, mvDeviceData);
            CustomerInfoViewModel = new MVCutomerInfoViewModel(null, context.Device, _dbContex, mvDeviceData, this);
            _viewModel.StartPage = this;
            _viewModel.IsLiteLicense = isLiteLicense;
            _viewModel.IsMVBasicLicense = isBasicLicense;
            _viewModel.Container = unityContainer;
            // InitializeViewModel runs only after the license flags, StartPage and Container have
            // been assigned, so it sees the final values.
            _viewModel.InitializeViewModel();
            DataContext = _viewModel;
           
            DeviceInfo = mvDeviceData;
            ApplyLabel();
            Context = context;
            // SoftRev is only read from the transmitter for type-75 Modbus devices; otherwise it
            // keeps its default of 0, so the 181 checks elsewhere fail.
            if (((Core.Device)Context.Device).Identity.DeviceTypeCode == 75 && Context.Device.IsFeatureEnabled("IsModbus"))
            {
                SoftRev = Context.Device.ReadValue<ushort>("TransmitterSoftwareVersionNumber");
            }
            CreateProcessVariables();
            // Both indicator images start as AbortStatus.TRUE (unchanged) until ConfigChanged or
            // ZeroChanged report otherwise.
            _viewModel.SetConfigImageChange(AbortStatus.TRUE);
            _viewModel.SetZeroImageChange(AbortStatus.TRUE);
            _viewModel.SetConfigurationChangeStatus();
            if (context.Device.IsFeatureEnabled("IsHart"))
            {
                IsHart = true;
            }
            // For the Basic license, SyncIfBasic disables Start and shows the sync panel;
            // ShowStatus re-enables Start once the sync reports completion.
            if (isBasicLicense)
            {
                // disable Start button till sync completes
                // the Start Button should be enabled after sync 
                SyncIfBasic();
            }
            // A lite license on a device without online support has Start enabled here, regardless
            // of sync.
            if (!_viewModel.IsOnlineSupported & isLiteLicense)
            {
                btnStart.IsEnabled = true;
            }

            // If the animated progress GIF cannot be loaded, the exception is logged and
            // construction continues, leaving imgProgress without an image.
            try
            {
                image = System.Drawing.Image.FromFile(ProLinkPath.GetAbsoultePath("Images\\Animated_progress.gif"));
                if (image != null)
                {
                    imgProgress.LoadImage((Bitmap)image);
                    imgProgress.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            // Holding the output at its last value is only offered when a custody-transfer feature
            // is on, and then it follows the device's "6_SecurityBreach" flag; ResetOutputBehavior
            // consults IsLastValueEnabled before enabling rbLastValue.
            if (context.Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") || context.Device.IsFeatureEnabled("CustodyTransfer"))
                _viewModel.IsLastValueEnabled = context.Device.ReadValue<bool>("6_SecurityBreach");
        }

        /// <summary>
        /// Starts the device-history sync on the customer-info view model and blocks Start until
        /// ShowStatus reports completion. Only the Basic-license branch hides the previous-result
        /// button and sets isDataSynced, which btnViewPreviousResult_Click requires before it reads
        /// any report. Any exception is logged by message and swallowed.
        /// </summary>
        public void SyncIfBasic()
        {
            try
            {
                if (CustomerInfoViewModel != null && _viewModel != null)
                {
                    if(_viewModel.IsMVBasicLicense)
                    {
                        CustomerInfoViewModel.StartSyncingDeviceHistoryData();
                        btnStart.IsEnabled = false;
                        syncStackpanel.Visibility = Visibility.Visible;
                        btnViewPreviousResult.Visibility = Visibility.Collapsed;
                        isDataSynced = true;
                    }
                    else
                    {
                        CustomerInfoViewModel.StartSyncingDeviceHistoryData();
                        btnStart.IsEnabled = false;
                        syncStackpanel.Visibility = Visibility.Visible;
                    }
                }
            }
            catch(Exception e)
            {
                log.Error(e.Message);
            }
        }

        /// <summary>
        /// Detaches the handler attached in Loaded; if Loaded never ran, _RunNumberUpdated is null
        /// and nothing happens.
        /// </summary>
        private void MVStartPage_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_RunNumberUpdated != null)
            {
                _RunNumberUpdated.ValueChanged -= RunNumberUpdatedContainer_ValueChanged;
            }
        }

        #endregion

        #region functions

        public void SaveDataToCSV()
        {
        }
        #endregion

        #region Properties

        public IEventAggregator EventAggregator { get; set; }

        public string ImagePath { get; set; }

        private MVDeviceData DeviceInfo { get; set; }

        public bool IsMvWizardClose { get; set; }

        public bool HideorShowVisibility { get; set; }

        /// <summary>
        /// Set only by SyncIfBasic under the Basic license; while false,
        /// btnViewPreviousResult_Click skips the database and shows the "no report data" message.
        /// </summary>
        public bool isDataSynced;

        #endregion

        #region Private Members

        /// <summary>
        /// Shared database context, also passed to both view models; Dispose drops the reference
        /// without disposing it.
        /// </summary>
        MeterVerificationContext _dbContex;
        MVStartPageViewModel _viewModel;
        MVCutomerInfoViewModel CustomerInfoViewModel;
        private string _configChangedMessage;
        private string _zeroChangedMessage;

        private IResourceProvider _stringProvider;
		private DateTime _previousMvDateTime;
		public bool IsHart = false;
        /// <summary>
        /// The device value container watched for run-number changes; its name depends on online
        /// support, as chosen in Loaded.
        /// </summary>
        private IValueContainer _RunNumberUpdated;
        public bool Is4200 = false;
        /// <summary>
        /// Transmitter software version, read for type-75 Modbus devices. The value 181 together
        /// with Is4200 and "IsModbus" selects the alternate 4200 layout.
        /// </summary>
        public ushort SoftRev;
		/// <summary>
		/// Animated progress image loaded in the constructor and disposed in Dispose.
		/// </summary>
		System.Drawing.Image image;

        #endregion

        #region Interface Implementation
        public void SetZeroChanged(bool bChanged, string m_strZeroChangeDetails)
        {
            ZeroChanged(bChanged, m_strZeroChangeDetails);
        }

        public void SetConfigChanged(bool bChanged, string m_strCfgChangeDetails)
        {
            ConfigChanged(bChanged, m_strCfgChangeDetails);
        }

        public void MVCompleted()
        {

        }

        /// <summary>
        /// False while a history sync is running (set by ShowStatus), and true before any sync and
        /// after completion. While false, SetButtonState leaves btnStart untouched and
        /// SyncContinued asks before finishing.
        /// </summary>
        bool syncOvr = true;
        /// <summary>
        /// Runs synchronously on the UI thread and changes btnStart only when no sync is in
        /// progress and the state actually differs.
        /// </summary>
        public void SetButtonState(bool status)
        {
            this.Dispatcher.Invoke(() => {
                if (syncOvr && btnStart.IsEnabled != status)
                {
                    btnStart.IsEnabled = status;
                }
            });
        }

        /// <summary>
        /// Reflects the config-changed state in three places: the status text, the details button
        /// (enabled only when changed) and the view model's image. GetChangedStatus later reads the
        /// button's IsEnabled as the changed flag. The details string is kept for
        /// btnConUnchanged_Click.
        /// </summary>
        private void ConfigChanged(bool changed, string cfgChangeDetails)
        {
            AbortStatus abortStatus = AbortStatus.TRUE;
            string configChangedString = _viewModel.ResourceProvider.GetString("IDS_FCFV_CFG_UN_CHANGED");
            if (changed)
            {
                abortStatus = AbortStatus.FALSE;
                configChangedString = _viewModel.ResourceProvider.GetString("IDS_FCFV_CFG_CHANGED");
            }

            // The details are stored even when unchanged, so the message box always shows the
            // latest text passed in.
            _configChangedMessage = cfgChangeDetails;
            btnConUnchanged.IsEnabled = changed;
            txtConfigUnchanged.Text = configChangedString;
            _viewModel.SetConfigImageChange(abortStatus);
        }

        /// <summary>
        /// Mirrors ConfigChanged for the zero: btnZeroUnchanged's IsEnabled becomes the stored
        /// zero-changed flag, and the details feed btnZeroUnchanged_Click.
        /// </summary>
        private void ZeroChanged(bool changed, string zeroChangeDetails)
        {
            AbortStatus abortStatus = AbortStatus.TRUE;
            string zeroChangedString = _viewModel.ResourceProvider.GetString("IDS_FCFV_ZERO_UN_CHANGED");
            if (changed)
            {
                abortStatus = AbortStatus.FALSE;
                zeroChangedString = _viewModel.ResourceProvider.GetString("IDS_FCFV_ZERO_CHANGED");
            }

            _zeroChangedMessage = zeroChangeDetails;
            btnZeroUnchanged.IsEnabled = changed;
            txtZeroChanged.Text = zeroChangedString;
            _viewModel.SetZeroImageChange(abortStatus);
        }

        public void SetRunCounter(string runCounter)
        {
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it re-invokes itself synchronously
        /// through the dispatcher, so the caller blocks until the progress bar is updated.
        /// </summary>
        public void UpdateProgress(int progressValue)
        {
            if (pbProgress.Dispatcher.CheckAccess())
            {
                pbProgress.Value = progressValue;

            }
            else
            {
                pbProgress.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateProgressDelegate(UpdateProgress), progressValue);
            }
        }
        public void SetStartAbortText(string abortText)
        {
        }

        /// <summary>
        /// Enables or disables the output-behaviour radio buttons and refreshes the message and
        /// icon for the checked choice. Off the UI thread it re-invokes itself synchronously.
        /// </summary>
        public void ResetOutputBehavior(bool value)
        {
            if (this.Dispatcher.CheckAccess())
            {
                // With the "IsETO45361_4200" feature, Continue Measure stays disabled and
                // rbFault's enabled state is left as it was.
                if (Context.Device.IsFeatureEnabled("IsETO45361_4200"))
                {
                    rbContinueMeasure.IsEnabled = false;
                }
                else
                {
                    rbContinueMeasure.IsEnabled = rbFault.IsEnabled = value;
                }
                // rbLastValue is only toggled when last-value holding is permitted; otherwise it
                // keeps its current state.
                if (_viewModel.IsLastValueEnabled)
                    rbLastValue.IsEnabled = value;
                // Continue Measure gets a tick icon; Last Value and Fault get an exclamation icon
                // and text chosen by online support.
                if (rbContinueMeasure.IsChecked == true)
                {
                    message.Text = Context.ResourceProvider.GetString("IDS_FCFV_CONTINUE_MEASURE_MSG");
                    _viewModel.ChangedImagePath = "/ConfigFiles;component/Images/TickMark.ico";
                }
                else if (rbLastValue.IsChecked == true)
                {
                    // The same Is4200/181/Modbus combination that hides these radio buttons in
                    // Loaded also skips the message update here, so the existing text and icon
                    // stay.
                    if (!Is4200 || SoftRev != 181 || !Context.Device.IsFeatureEnabled("IsModbus"))
                    {
                        message.Text = _viewModel.IsOnlineSupported == true ? Context.ResourceProvider.GetString("IDS_FCFV_LAST_VALUE_MSG") : Context.ResourceProvider.GetString("IDS_FCFV_LAST_VALUE_Offline_MSG");
                        _viewModel.ChangedImagePath = "/ConfigFiles;component/Images/ExlamatoryMark.ico";
                    }
                }
                else if (rbFault.IsChecked == true)
                {
                    if (!Is4200 || SoftRev != 181 || !Context.Device.IsFeatureEnabled("IsModbus"))
                    {
                        message.Text = _viewModel.IsOnlineSupported == true ? Context.ResourceProvider.GetString("IDS_FCFV_FAULT_VALUE_MSG") : Context.ResourceProvider.GetString("IDS_FCFV_FAULT_VALUE_offline_MSG");
                        _viewModel.ChangedImagePath = "/ConfigFiles;component/Images/ExlamatoryMark.ico";
                    }
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ResetOutputBehaviorDelegate(ResetOutputBehavior), value);
            }
        }

        /// <summary>
        /// Only the Basic license uses the previous-result button. It is shown when value is false,
        /// a stored run exists and Start is enabled; otherwise it is collapsed. Off the UI thread
        /// the call is marshalled synchronously.
        /// </summary>
        public void ShowPreviousTestResult(bool value)
        {
            if (this.Dispatcher.CheckAccess())
            {
                if(_viewModel.IsMVBasicLicense)
                {
                    btnViewPreviousResult.Visibility =(!value && _viewModel.IsRunCounterExists && btnStart.IsEnabled)
                    ? Visibility.Visible:Visibility.Collapsed;
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ShowPreviousTestResultDelegate(ShowPreviousTestResult), value);
            }
        }

        public void SetAlgorithmState(string algorithmState)
        {
        }
        public void SetMVStateLabel(string abortMessage)
        {
        }

        public void SetMVStateImage(AbortStatus abortStatus)
        {
        }

        public string GetMVStatusText()
        {
            return null;
        }

        /// <summary>
        /// Returns the changed flags as stored in the enabled state of the two detail buttons. From
        /// a worker thread it copies them inside a blocking dispatcher call before assigning the
        /// out parameters.
        /// </summary>
        public void GetChangedStatus(out bool zeroChanged, out bool configChanged)
        {
            zeroChanged = false;
            configChanged = false;
            if (this.Dispatcher.CheckAccess())
            {
                zeroChanged = btnZeroUnchanged.IsEnabled;
                configChanged = btnConUnchanged.IsEnabled;
            }
            else
            {
                bool zero = false, config = false;
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)(() => { zero = btnZeroUnchanged.IsEnabled; config = btnConUnchanged.IsEnabled; }));
                zeroChanged = zero;
                configChanged = config;
            }
        }

        /// <summary>
        /// IsChecked is a nullable bool, so the cast throws InvalidOperationException if the radio
        /// button is in the indeterminate (null) state; the two methods below behave the same.
        /// </summary>
        public bool GetHeldatFaultState()
        {
            return (bool)rbFault.IsChecked;
        }

        public bool GetHeldatLastState()
        {
            return (bool)rbLastValue.IsChecked;
        }

        public bool GetContinueState()
        {
            return (bool)rbContinueMeasure.IsChecked;
        }

        public bool IsMVInProgress()
        {
            return _viewModel.IsMVInProgress;
        }

        public void AbortMeterVerification(bool isViewtoCloseAfterAbort)
        {
        }

        #endregion

        #region GUiEvents

        /// <summary>
        /// Shows the last stored meter verification result for this device and sensor serial
        /// number. flag selects the dialog: 0 Fail, 1 Pass, 2 Abort, and the initial 3 shows a "no
        /// report data" message instead. flag stays 3 when data has not been synced, no report is
        /// found, or the report has no AbortCode entry.
        /// </summary>
        private void btnViewPreviousResult_Click(object sender, RoutedEventArgs e)
        {
            int flag = 3;
            int intRunNumber = 0;
            int? runNum = 0;
            if(isDataSynced)
            {
                // A run number that does not parse leaves intRunNumber at 0, which is then passed
                // to GetReport.
                int.TryParse(_viewModel.MVRunNumber, out intRunNumber);
                MVReport mvReportEntity = _dbContex.GetReport(DeviceInfo.CPHartDeviceID, DeviceInfo.SensorSerialNumber, intRunNumber);
                if (mvReportEntity != null)
                {
                    MVData mvAbortCode = _dbContex.GetMVData(mvReportEntity, "AbortCode");
                    if (mvAbortCode != null)
                    {
                        // Any AbortCode other than "0" counts as an aborted run, and the
                        // abort-code message is looked up through the view model.
                        if (mvAbortCode.Value != "0")
                        {
                            _previousMvResult = Context.ResourceProvider.GetString("Abort");
                            _viewModel.GetMeterVerificationStausString("AbortCodeMessage", mvAbortCode.Value);
                            _previousMvDateTime = SciChart.Core.Extensions.IComparableExtensions.ToDateTime((IComparable)mvReportEntity.DateTime);
                            flag = 2;
                            runNum = mvReportEntity.RunNumber;
                        }
                        else
                        {
                            this._previousMvResult = mvReportEntity.Result == true ? Context.ResourceProvider.GetString("Pass") : Context.ResourceProvider.GetString("Fail");
                            _previousMvDateTime = SciChart.Core.Extensions.IComparableExtensions.ToDateTime((IComparable)mvReportEntity.DateTime);
                            // A Result of true maps to 1 (Pass); false or null maps to 0 (Fail).
                            flag = mvReportEntity.Result == true ? 1 : 0;
                            runNum = mvReportEntity.RunNumber;
                        }
                    }
                    // On Gen5 and FRP devices the displayed time replaces the one set above. It is
                    // rebuilt from the report's stored date, or from the
                    // "FCFVDatalog_TimeInitiated" seconds when present, then shifted by the
                    // device's time-zone hours plus one hour when daylight saving is on.
                    if ((Context.Device.IsGen5Device || Context.Device.IsFRPDevice))
                    {
                       
                        float timeZoneUnits = Context.Device.ReadValue<float>("TimeZoneUnits");
                        int dst = Context.Device.ReadValue<bool>("DayLightSavingsTime") == true ? 1 : 0;
                        // This takes the first matching entry's value, or null when the report has
                        // no such entry.
                        string strTimeinLong = mvReportEntity.MVData.Where(x => x.Name == "FCFVDatalog_TimeInitiated").Select(x => x.Value).FirstOrDefault();
                        long timeinLong;
                        DateTime mvTime = Convert.ToDateTime(mvReportEntity.DateTime);
                        // If the value does not parse, timeinLong is 0 and the time becomes the
                        // epoch itself.
                        if (!string.IsNullOrEmpty(strTimeinLong))
                        {
                            long.TryParse(strTimeinLong, out timeinLong);
                            mvTime = FromUnixTime(timeinLong);
                        }
                        // Example: a stored value of 3600 gives 1970-01-01 01:00 UTC, and with
                        // TimeZoneUnits -5 and daylight saving on (+1) the shown time is
                        // 1969-12-31 21:00. AddHours takes the float TimeZoneUnits directly as
                        // fractional hours.
                        var time = mvTime.AddHours(timeZoneUnits).AddHours(dst);
                        _previousMvDateTime = time;
                    }
                    else
                    {
                        // Other devices show the report's date as is, with its kind set to
                        // Unspecified.
                        var time = DateTime.SpecifyKind(Convert.ToDateTime(mvReportEntity.DateTime), DateTimeKind.Unspecified);
                        _previousMvDateTime = time;
                    }
                }
            }
            ProlinkMsgCheckbox previousDataResPage = null;
            // The three dialogs differ only in their icon; each shows the result text, date/time
            // and run number.
            switch (flag)
            {
                case 0:
                    previousDataResPage = new ProlinkMsgCheckbox(Context.ResourceProvider.GetString("LastSMVResult"), _previousMvResult, Context.ResourceProvider.GetString("DateAndTime"), _previousMvDateTime, "Images/NE107_ErrorStatusIcon.ico",Context.ResourceProvider.GetString("RunNumberSMV"),runNum.ToString());
                    break;
                case 1:
                    previousDataResPage = new ProlinkMsgCheckbox(Context.ResourceProvider.GetString("LastSMVResult"), _previousMvResult, Context.ResourceProvider.GetString("DateAndTime"), _previousMvDateTime, "Images/ticks.png", Context.ResourceProvider.GetString("RunNumberSMV"), runNum.ToString());
                    break;
                case 2:
                    previousDataResPage = new ProlinkMsgCheckbox(Context.ResourceProvider.GetString("LastSMVResult"), _previousMvResult, Context.ResourceProvider.GetString("DateAndTime"), _previousMvDateTime, "Images/warning.png", Context.ResourceProvider.GetString("RunNumberSMV"), runNum.ToString());
                    break;
                default:
                    ProlinkMessageBox.Show(Context.ResourceProvider.GetString("NoReportDataAvailable"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                    break;
            }
            if (previousDataResPage != null)
            {
                previousDataResPage.ShowDialog();
            }
        }

        /// <summary>
        /// Converts seconds since 1970-01-01 UTC to a UTC DateTime; negative values give earlier
        /// dates.
        /// </summary>
        private DateTime FromUnixTime(long unixTime)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(unixTime);
        }
        /// <summary>
        /// Configures the page once it is in the visual tree. It initializes the report, then
        /// chooses which output-behaviour options and sensor-condition group to show, sets up the
        /// Basic-license buttons and previous-run check, and subscribes to run-number changes.
        /// </summary>
        private void MVStartPage_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.InitializeReport();
            // Continue Measure is offered only when online is supported and the device is not
            // Is4200 unless the ETO feature is on. Otherwise Last Value is preselected and
            // Continue Measure is hidden.
            if (_viewModel.IsOnlineSupported && (!Is4200 || Context.Device.IsFeatureEnabled("IsETO45361_4200")))
            {
                rbContinueMeasure.IsEnabled = (Context.Device.IsFeatureEnabled("IsETO45361_4200") ? false : true);
                rbContinueMeasure.Visibility = Visibility.Visible;
            }
            else
            {
                // SoftRev is read again here for Modbus devices, so the check below uses a current
                // value even if the constructor skipped the read.
                rbLastValue.IsChecked = true;
                rbContinueMeasure.Visibility = Visibility.Collapsed;

                if (Context.Device.IsFeatureEnabled("IsModbus"))
                {
                    SoftRev = Context.Device.ReadValue<ushort>("TransmitterSoftwareVersionNumber");
                }
            }
            // Is4200 with SoftRev 181 on Modbus hides the whole output-behaviour group and swaps
            // in the 4200 sensor-condition group. This matches where CreateProcessVariables placed
            // the widget.
            if (Is4200 && SoftRev == 181 && Context.Device.IsFeatureEnabled("IsModbus"))
            {
                GrpSelectOutputBehavior.Visibility = rbLastValue.Visibility = rbFault.Visibility = Visibility.Collapsed;
                GrpSensorOperatingConditon.Visibility = Visibility.Collapsed;
                GrpSensorOperatingConditonFor4200.Visibility = Visibility.Visible;

            }
            else
            {               
                // With the ETO feature, only a disabled Continue Measure option is shown, under a
                // different group header.
                if (Context.Device.IsFeatureEnabled("IsETO45361_4200"))
                {
                    GrpSelectOutputBehavior.Header = _stringProvider.GetString("SelectOutputBehavior_4200ETO");
                    rbLastValue.Visibility = rbFault.Visibility = Visibility.Collapsed;
                    GrpSelectOutputBehavior.Visibility = rbContinueMeasure.Visibility = Visibility.Visible;
                    rbContinueMeasure.IsEnabled = false;
                }
                else
                {
                    GrpSelectOutputBehavior.Visibility = rbLastValue.Visibility = rbFault.Visibility = Visibility.Visible;
                }
                GrpSensorOperatingConditon.Visibility = Visibility.Visible;
                GrpSensorOperatingConditonFor4200.Visibility = Visibility.Collapsed;
            }
           
            // Basic license: the cancel button reads "Finish", and IsRunCounterExists is set from
            // the stored data, using the Gen5/FRP-specific query for those devices.
            // ShowPreviousTestResult uses it to decide whether to show the previous-result button.
            if (_viewModel.IsMVBasicLicense)
            {
                btnCanelStartPage.Content = _viewModel.ResourceProvider.GetString("Finish");
                btnViewPreviousResult.Content = _viewModel.ResourceProvider.GetString("ViewPreviuosResult");
				if (Context.Device.IsGen5Device || Context.Device.IsFRPDevice)
					_viewModel.IsRunCounterExists = _dbContex.ISMVDataExistGen5(DeviceInfo.CPHartDeviceID, DeviceInfo.SensorSerialNumber);
				else
					_viewModel.IsRunCounterExists = _dbContex.ISMVDataExist(DeviceInfo.CPHartDeviceID, DeviceInfo.SensorSerialNumber);
			}
            else
            {
                btnViewPreviousResult.Visibility = Visibility.Collapsed;
            }
            // Online devices watch "FCFVDatalog_RunNumber" and others watch
            // "FCFValidationCounter"; any change sets the view model's IsRunNumberUpdated flag.
            var valueContainerName = _viewModel.IsOnlineSupported == true ? "FCFVDatalog_RunNumber" : "FCFValidationCounter";
            _RunNumberUpdated = Context.Device.GetOrCreateValueContainer(valueContainerName);
            if (_RunNumberUpdated != null)
            {
                _RunNumberUpdated.ValueChanged += RunNumberUpdatedContainer_ValueChanged;
            }
        }

        private void RunNumberUpdatedContainer_ValueChanged(object sender, EventArgs args)
        {
            _viewModel.IsRunNumberUpdated = true;
        }

        /// <summary>
        /// Disables Start (only if no sync is in progress, see SetButtonState) and then runs meter
        /// verification through the view model.
        /// </summary>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {

            SetButtonState(false);

            Button btnObj = sender as Button;
            // isStartSMV is true only when the button's content text is exactly "Start"; any other
            // caption, including a localized one, gives false.
            if (btnObj.Content.ToString() == "Start")
                _viewModel.isStartSMV = true;
            else
                _viewModel.isStartSMV = false;
            _viewModel.DoMeterVerification();
            if (Context.Device != null)
            {
                // After verification has been started, the device is flagged as having run a field
                // baseline.
                Context.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            }
        }
        public Unity.IUnityContainer Container { get; set; }


        /// <summary>
        /// Shows the details last passed to ConfigChanged; the button is enabled only when the
        /// configuration was reported as changed.
        /// </summary>
        private void btnConUnchanged_Click(object sender, EventArgs e)
        {
            ProlinkMessageBox.Show(_configChangedMessage, _viewModel.ResourceProvider.GetString("IDS_FCFV_CFG_CHANGED_TITLE"), MessageBoxButtons.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Shows the details last passed to ZeroChanged; the button is enabled only when the zero
        /// was reported as changed.
        /// </summary>
        private void btnZeroUnchanged_Click(object sender, EventArgs e)
        {
            ProlinkMessageBox.Show(_zeroChangedMessage, _viewModel.ResourceProvider.GetString("IDS_FCFV_ZERO_CHANGED_TITLE"), MessageBoxButtons.OK, MessageBoxImage.Information);
        }

        private void btnCanelStartPage_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region Thread Delegate
        /// <summary>
        /// Delegate types used for synchronous Dispatcher.Invoke re-entry of the matching methods
        /// from worker threads.
        /// </summary>
        private delegate void GetChangedStatusDelegate(out bool zeroChanged, out bool configChanged);
        private delegate void ResetOutputBehaviorDelegate(bool value);
        private delegate void UpdateProgressDelegate(int estimatedTime);
        private delegate void ShowPreviousTestResultDelegate(bool value);
        private delegate void ShowSyncStatusDelegete(bool isSyncCompleted, int current, int total);
        #endregion

        #region ShowStatus
        /// <summary>
        /// Sync progress callback that can be called from any thread. Off the UI thread it
        /// re-invokes itself synchronously through txtmsg's dispatcher.
        /// </summary>
        public void ShowStatus(bool isSyncCompleted, int current, int total)
        {
            if (txtmsg.Dispatcher.CheckAccess())
            {
                if (_viewModel != null)
                {
                    // Once current passes total, the text is cleared and nothing else changes, so
                    // syncOvr, Start and the device stop flag keep their previous state.
                    if(current > total)
                    {
                        txtmsg.Text = "";
                        return;
                    }
                    string Message = _viewModel.ResourceProvider.GetString("IDS_FCFV_THREAD_MSG");
                    // current is zero-based. For example, current 0 of total 5 passes 1 and 5 to
                    // the format string.
                    txtmsg.Text = String.Format(Message, current + 1, total);
                    // Recording completion in syncOvr lets SetButtonState act again once the sync
                    // is done, and makes SyncContinued stop asking.
                    this.syncOvr = isSyncCompleted;
                    Context.Device.IsStopSync = false;
                    if (isSyncCompleted)
                    {
                        btnStart.IsEnabled = true;
                        syncStackpanel.Visibility = Visibility.Collapsed;
                        Context.Device.IsStopSync = true;
                    }
                    // The one-second sleep runs on the UI thread, because this branch only
                    // executes after CheckAccess succeeded.
                    Thread.Sleep(1000);
                    // Next appears only after a completed sync under a lite license when one of
                    // the three verification flags is set; in every other case it is collapsed.
                    if (_viewModel.IsLiteLicense & isSyncCompleted)
                    {
                        if (_viewModel.IsMeterVerificationLicensed || _viewModel.IsMeterVerify || _viewModel.IsMeterCoilEnabled)
                        {
                            btnNextStartPage.Visibility = Visibility.Visible;
                            return;
                        }
                    }
                    btnNextStartPage.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                txtmsg.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ShowSyncStatusDelegete(ShowStatus), isSyncCompleted, current, total);
            }
        }
        #endregion
        #region DevicePage Methods
        /// <summary>
        /// Fills group headers, texts, buttons and radio-button captions from _stringProvider. The
        /// run-counter label and note depend on DeviceInfo's online support, and a null DeviceInfo
        /// takes the offline strings.
        /// </summary>
        private void ApplyLabel()
        {
            GrpConfigDetails.Header = (_stringProvider.GetString("MeterVerification_ConfigurationDetails"));
            GrpSelectOutputBehavior.Header = (_stringProvider.GetString("SelectOutputBehavior"));
            GrpSensorOperatingConditon.Header = GrpSensorOperatingConditonFor4200.Header = (_stringProvider.GetString("SensorOperatingConditon"));

            if (DeviceInfo != null && DeviceInfo.IsOnlineSupported)
            {
                txtMVRunCounter.Text = (_stringProvider.GetString("MVRunCounter"));
                txtNote.Text = (_stringProvider.GetString("MVConfigChangedNote"));
            }
            else
            {
                txtMVRunCounter.Text = (_stringProvider.GetString("MeterVeriCounter"));
                txtNote.Text = (_stringProvider.GetString("MVConfigChangedNoteOffline"));
            }
            message.Text = (_stringProvider.GetString("MeterVerification_MVTimeStatus"));
            txtConfigUnchanged.Text = (_stringProvider.GetString("ConfigurationUnchanged"));
            txtZeroChanged.Text = (_stringProvider.GetString("IDS_FCFV_ZERO_UN_CHANGED"));
            btnConUnchanged.Content = (_stringProvider.GetString("MeterVerification_ConUnchanged"));
            btnZeroUnchanged.Content = (_stringProvider.GetString("MeterVerification_ZeroUnchanged"));
            btnBackStartPage.Content = (_stringProvider.GetString("Back"));
            btnNextStartPage.Content = (_stringProvider.GetString("Next"));
            btnCanelStartPage.Content = (_stringProvider.GetString("PerformLoopTestWizard_btnCancel"));
            rbContinueMeasure.Content = (_stringProvider.GetString("MeterVerification_ContinueMeasure"));
            rbLastValue.Content = (_stringProvider.GetString("MeterVerification_HeldatLastValue"));
            rbFault.Content = (_stringProvider.GetString("MeterVerification_HeldatFault"));
        }

        /// <summary>
        /// Builds the process-variable control from the "MVProcessVariableWidget" layout, with the
        /// view model as widget and this page as container. It hosts the control in the 4200 slot
        /// only for Is4200 with SoftRev 181 on Modbus, matching the group chosen in Loaded.
        /// </summary>
        private void CreateProcessVariables()
        {
            LayoutDefinition mVProcessVariable = ((ConfigurationElement)this.Context.Device.DeviceConfiguration.GetWidgetDefinition("MVProcessVariableWidget")).GetElement("Layout") as LayoutDefinition;
            UIElement mvPVControl = DeviceControlFactory.CreateControl((IDeviceWidget)_viewModel, (IProLinkContainerControl)this, (ControlDefinition)mVProcessVariable, (DependencyObject)this);
            if (Is4200 && SoftRev == 181 && Context.Device.IsFeatureEnabled("IsModbus"))
            {
                pvWidgetFor4200.Content = mvPVControl;
            }
            else
            {
                pvWidget.Content = mvPVControl;
            }
        }
        #endregion

        /// <summary>
        /// Unsubscribes the view model; does nothing once Dispose has cleared _viewModel.
        /// </summary>
        public void RemoveSubscription()
        {
            if (_viewModel != null)
            {
                _viewModel.UnSubscribe();
            }
        }


        /// <summary>
        /// Returns true only when a sync is running and the user answers Yes to finishing.
        /// Answering No asks the customer-info view model to stop syncing and returns false, and
        /// when no sync is running it returns false without asking.
        /// </summary>
        public bool SyncContinued()
        {
            if (syncOvr == false)
            {
                MessageBoxResults optionSelected = ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("DoYouWantToFinish"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Question);
                if (optionSelected == MessageBoxResults.No)
                {
                    CustomerInfoViewModel.IsStopSync = true;
                    return false;
                }
                if (optionSelected == MessageBoxResults.Yes)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Asks whether to rerun after a failure and, on Yes, starts verification again. Off the UI
        /// thread it re-invokes itself synchronously.
        /// </summary>
        public void ShowFailedMsg()
        {
            if (this.Dispatcher.CheckAccess())
            {
                if (ProlinkMessageBox.Show(_viewModel.ResourceProvider.GetString("IDS_FCFV_FAILED") + _viewModel.ResourceProvider.GetString("Doyouwanttorerun"), "Meter Verification", MessageBoxButtons.YesNo, MessageBoxImage.Exclamation) == MessageBoxResults.Yes)
                {
                    _viewModel.DoMeterVerification();
                }
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ShowFailedMsgDelegate(ShowFailedMsg));
            }
        }
        private delegate void ShowFailedMsgDelegate();


        #region IProLinkControlEx Implementation

        public ControlDefinition Definition { get; set; }

        public IDeviceWidget DeviceWidget { get; set; }

        public IDeviceContext Context { get; set; }

        public bool Enabled { get; set; }

        public bool Visible { get; set; }

        public void Initialize()
        {
        }

        public void Close()
        {
        }

        #endregion

        #region IProLinkContainerControl Implementation
        public ProLinkControlCollection ControlList { get; set; }

        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
        }

        public void AddControl(ControlDefinition controlDefinition)
        {
        }

        public void RemoveControl(string name)
        {
        }

        /// <summary>
        /// Shows the progress animation and disables Start together, or the reverse; it always goes
        /// through a blocking dispatcher call, from any thread.
        /// </summary>
        public void SetVisiblityforAnimatedImage(bool isVisble)
        {
            this.Dispatcher.Invoke(
            new System.Action(() => {
                this.imgProgress.Visibility = isVisble ? Visibility.Visible : Visibility.Collapsed;
                btnStart.IsEnabled = !isVisble;
            }));
        }
        #endregion


        /// <summary>
        /// Returns true and sets IsMvWizardClose when no verification is running. While one runs it
        /// asks the user on the application dispatcher, aborts on Yes, and still returns false
        /// either way.
        /// </summary>
        public bool VerifyAndAbortMVIfRunning()
        {
            MessageBoxResults msgResult;
            if (_viewModel.IsMVInProgress)
            {
                msgResult = MessageBoxResults.No;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)(() =>
                {
                    msgResult = ProlinkMessageBox.Show(Context.ResourceProvider.GetString("MeterVerificationRunningWarning"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning);
                }));
                if (msgResult == MessageBoxResults.Yes)
                {
                    _viewModel.AbortMeterVerification();
                }
                return IsMvWizardClose = false;
            }
            else
            {
                return IsMvWizardClose = true;
            }
        }
        /// <summary>
        /// While the view model is saving to the database it warns the user and returns false;
        /// otherwise it returns true. Either way the result is also stored in IsMvWizardClose.
        /// </summary>
        public bool InformUserWhileSavingToDB()
        {
            if (_viewModel.IsSaveDataBase)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Action)(() =>
                { ProlinkMessageBox.Show(Context.ResourceProvider.GetString("IDS_TEXT_SAVE_MV_DATA_INPROGRESS"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation); }));
                return IsMvWizardClose = false;
            }
            else
            {
                return IsMvWizardClose = true;
            }
        }

        public void OnCultureChanged(string culture)
        {
        }

        public void SaveFactoryConfigurationOperation()
        {
        }

        public void SetMVAbortStatus(string status)
        {
        }
		#region dispose

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Drops references to the context, view models, strings and settings so they are no longer
		/// held by this page. Only the image is actually disposed, and only when called with true.
		/// </summary>
		protected virtual void Dispose(bool isDisposable)
		{
			if (isDisposable)
			{
				if (DeviceWidget != null)
					DeviceWidget = null;

				if (Context != null)
					Context = null;

				if (Definition != null)
					Definition = null;

				if (Container != null)
					Container = null;

				if (EventAggregator != null)
					EventAggregator = null;

				if (_dbContex != null)
					_dbContex = null;

				if (_viewModel != null)
					_viewModel = null;

				if (_configChangedMessage != null)
					_configChangedMessage = null;

				if (_zeroChangedMessage != null)
					_zeroChangedMessage = null;

				if (_stringProvider != null)
					_stringProvider = null;

				if (ImagePath != null)
					ImagePath = null;

				if (DeviceInfo != null)
					DeviceInfo = null;

				// The progress image is the one member disposed here as well as dereferenced.
				if (image != null)
				{
					image.Dispose();
					image = null;
				}
			}

		}
		#endregion
		
	}
}
