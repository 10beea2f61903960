/*
 * WPF start page for a simulated meter verification run. The constructor resolves localized
 * strings from the Unity container and builds an MVStartPageSimulationViewModel that holds this
 * page as its view and serves as DataContext. It then applies labels, builds the process-variable
 * widget from the device configuration and loads an animated progress image. Each Loaded event
 * resets progress and output-behavior options and subscribes to a run-number value container,
 * which Unloaded detaches again. Methods that may be called off the UI thread marshal onto the
 * dispatcher, and Dispose drops references and releases the image.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using Microsoft.Practices.Composite.Events;
using Unity;
using System.Windows.Automation.Peers;
using ProLink.DataEntityLibrary;
using ProLink.Core.Util;
using ProLink.MessageBox;
using ProLink.Core.Client;
using System.Windows.Threading;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using IDeviceContext = ProLink.Core.UI.IDeviceContext;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for MVSimulationStartPage.xaml
    /// </summary>
    public partial class MVSimulationStartPage : UserControl, IMVStartPage, IProLinkControlEx, IDisposable, IProLinkContainerControl, IMVGraphPage
    {
        #region Private Members

        public bool isDataSynced = false;
        private MVStartPageSimulationViewModel _viewModel;
        private string _configChangedMessage;
        private string _zeroChangedMessage;
        private IResourceProvider _stringProvider;
        /// <summary>
        /// Value container subscribed in Loaded, kept so that Unloaded detaches the handler from
        /// the same instance.
        /// </summary>
        private IValueContainer _RunNumberUpdated;
        public bool Is4200 = false;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// GDI+ bitmap behind the progress animation, held so that Dispose can release it.
        /// </summary>
        private System.Drawing.Image image;
        public bool _isSumulation = true;
        #endregion

        #region Constructor

        public MVSimulationStartPage(IUnityContainer unityContainer, IDeviceContext context, bool isLiteLicense, bool isBasicLicense, MVDeviceData mvDeviceData)
        {
            InitializeComponent();

            Loaded += MVStartPage_Loaded;

            this.Unloaded += MVStartPage_Unloaded;

            
            Container = unityContainer;

            // context.Device must be a Core.Device or this cast throws; 4200 devices later lose
            // the continue-measurement option.
            if (((Core.Device)context.Device).Identity.DeviceTypeCode == DeviceType.DTgeneric4200)
                Is4200 = true;

            // In practice unityContainer must be non-null, because ApplyLabel below reads
            // _stringProvider without a null check.
            if (Container != null)
            {
                _stringProvider = Container.Resolve<IResourceProvider>();

            }

            ControlList = new ProLinkControlCollection();


            // The view model is created before CreateProcessVariables, which passes it to the
            // widget factory, and before DataContext is set, so bindings see the initialized
            // instance.
            _viewModel = new MVStartPageSimulationViewModel(this, context, mvDeviceData);
            _viewModel.StartPage = this;
            _viewModel.IsLiteLicense = isLiteLicense;
            _viewModel.Container = unityContainer;
            _viewModel.InitializeViewModel();
            DataContext = _viewModel;

            // DeviceInfo must be set before ApplyLabel, which picks online or offline texts from
            // it.
            DeviceInfo = mvDeviceData;

            ApplyLabel();

            // Context must be assigned before CreateProcessVariables, which reads the widget
            // definition through Context.Device.
            Context = context;
            
            CreateProcessVariables();

            _viewModel.SetConfigImageChange(AbortStatus.TRUE);
            _viewModel.SetZeroImageChange(AbortStatus.TRUE);

            // Both operands are bools, so the non-short-circuit & gives the same result as &&. The
            // start button is enabled here for a lite license on a device without online support.
            if (!_viewModel.IsOnlineSupported & isLiteLicense)
            {
                btnStart.IsEnabled = true;
            }

            try
            {
                // The relative image path is resolved by ProLinkPath. Any load failure is logged
                // below, and the page stays usable without the animation.
                image = System.Drawing.Image.FromFile(ProLinkPath.GetAbsoultePath(@"Images\Animated_progress.gif"));
                if (image != null)
                {
                    imgProgress.LoadImage((System.Drawing.Bitmap)image);
                    // The animation starts collapsed and is shown by SetVisiblityforAnimatedImage.
                    imgProgress.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            _viewModel.RunCounterValue = 0;
        }

        private void MVStartPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing a new delegate instance works because delegate equality compares target and
            // method. The null check covers a Loaded that found no container.
            if (_RunNumberUpdated != null)
                _RunNumberUpdated.ValueChanged -= new ValueChangedDelegate(RunNumberUpdatedContainer_ValueChanged);
        }

        public void SaveDataToCSV()
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This is to set the label for all the controls.
        /// </summary>
        private void ApplyLabel()
        {
            GrpConfigDetails.Header = _stringProvider.GetString("MeterVerification_ConfigurationDetails");
            GrpSelectOutputBehavior.Header = _stringProvider.GetString("SelectOutputBehavior");
            GrpSensorOperatingConditon.Header = _stringProvider.GetString("SensorOperatingConditon");
            
            // Online-capable devices get the run-counter and note texts. Without online support,
            // or when DeviceInfo is null, the offline counter and note keys are used.
            if (DeviceInfo != null && DeviceInfo.IsOnlineSupported)
            {
                txtMVRunCounter.Text = _stringProvider.GetString("MVRunCounter");
                txtNote.Text = _stringProvider.GetString("MVConfigChangedNote");
            }
            else
            {
                txtMVRunCounter.Text = _stringProvider.GetString("MeterVeriCounter");
                 txtNote.Text = _stringProvider.GetString("MVConfigChangedNoteOffline");
            }
            
           

            message.Text = _stringProvider.GetString("MeterVerification_MVTimeStatus");
            txtConfigUnchanged.Text = _stringProvider.GetString("ConfigurationUnchanged");
            txtZeroChanged.Text = _stringProvider.GetString("IDS_FCFV_ZERO_UN_CHANGED");
            btnConUnchanged.Content = _stringProvider.GetString("MeterVerification_ConUnchanged");
            btnZeroUnchanged.Content = _stringProvider.GetString("MeterVerification_ZeroUnchanged");
            btnBackStartPage.Content = _stringProvider.GetString("Back");
            btnNextStartPage.Content = _stringProvider.GetString("Next");
            btnCanelStartPage.Content = _stringProvider.GetString("PerformLoopTestWizard_btnCancel");
            rbContinueMeasure.Content = _stringProvider.GetString("MeterVerification_ContinueMeasure");
            rbLastValue.Content = _stringProvider.GetString("MeterVerification_HeldatLastValue");
            rbFault.Content = _stringProvider.GetString("MeterVerification_HeldatFault");
        }

        /// <summary>
        /// Implemented the process variable to widget factory and return back the UI element
        /// The returned UI element is displayed into controlcontent.
        /// </summary>
        private void CreateProcessVariables()
        {
            // GetWidgetDefinition must find MVProcessVariableWidget, since its result is
            // dereferenced. The Layout element is cast with as, so an element of another type
            // reaches the factory as null.
            LayoutDefinition pvLayoutConfig = Context.Device.DeviceConfiguration.GetWidgetDefinition("MVProcessVariableWidget").GetElement("Layout") as Core.LayoutDefinition;
            System.Windows.UIElement procVarWigdet = DeviceControlFactory.CreateControl(_viewModel, this, pvLayoutConfig, this);
            // The factory-built widget replaces whatever pvWidget held.
            pvWidget.Content = procVarWigdet;
        }

        public void RemoveSubscription()
        {
            // Guarded because Dispose clears _viewModel; after disposal this call does nothing.
            if (_viewModel != null)
            {
                _viewModel.UnSubscribe();
            }
        }
        #endregion

        #region Event Handlers

        private void MVStartPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Continue-measurement output is offered to online-capable devices other than the
            // 4200. Otherwise held-at-last-value is preselected and the option hidden, where
            // Hidden keeps its layout space, unlike Collapsed.
            if (_viewModel.IsOnlineSupported && !Is4200)
            {
                rbContinueMeasure.IsEnabled = true;
                rbContinueMeasure.Visibility = Visibility.Visible;
            }
            else
            {
                rbLastValue.IsChecked = true;
                rbContinueMeasure.Visibility = Visibility.Hidden;
            }
            // Loaded can fire each time the page re-enters the visual tree, so the run state and
            // progress are reset here rather than in the constructor.
            btnViewPreviousResult.Visibility = Visibility.Hidden;
            _viewModel.IsMVCompleted = false;
            _viewModel.ProgressValue = 0;
            _viewModel._isStartClicked = false;
            _viewModel.EnableStartBtn = true;
            UpdateProgress(0);
            // Online devices track the datalog run number and offline ones the validation counter.
            // Unloaded removes this subscription, so a load-unload cycle leaves no extra handler.
            var key = _viewModel.IsOnlineSupported ? "FCFVDatalog_RunNumber" : "FCFValidationCounter";
            _RunNumberUpdated = Context.Device.GetOrCreateValueContainer(key);
            if (_RunNumberUpdated != null)
                _RunNumberUpdated.ValueChanged += new ValueChangedDelegate(RunNumberUpdatedContainer_ValueChanged);
        }

        private void RunNumberUpdatedContainer_ValueChanged(object sender, EventArgs args)
        {
            // Only sets a flag; the new value is not read here.
            _viewModel.IsRunNumberUpdated = true;
        }


        public void MVCompleted()
        {
        }

        public void SetButtonState(bool status)
        {
        }

        public void SetRunCounter(string runCounter)
        {
        }

        /// <summary>
        /// Sets the start button state
        /// </summary>
        /// <param name="isEnabled"></param>
        public void SetStartButtonState(bool isEnabled)
        {
            btnStart.IsEnabled = isEnabled;
        }

        public void UpdateProgress(int progressValue)
        {

            // Off the UI thread the same method is re-run synchronously through Dispatcher.Invoke,
            // where CheckAccess then succeeds and the bar is set. The calling thread waits until
            // that finishes.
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

        // To reset the output behaivour after performing Abort operation
        public void ResetOutputBehavior(bool value)
        {
            // Same marshaling pattern as UpdateProgress: a call from another thread is
            // re-dispatched synchronously to the UI thread.
            if (Dispatcher.CheckAccess())
            {
                // All three output options are enabled or disabled together, then the message and
                // icon follow whichever option is checked.
                rbContinueMeasure.IsEnabled = rbFault.IsEnabled = rbLastValue.IsEnabled = value;
                // IsChecked is bool?, so == true treats null as unchecked. If no option is
                // checked, the message and image path keep their previous values.
                if (rbContinueMeasure.IsChecked == true)
                {
                    message.Text = Context.ResourceProvider.GetString("IDS_FCFV_CONTINUE_MEASURE_MSG");
                    _viewModel.ChangedImagePath = @"/ConfigFiles;component/Images/TickMark.ico";
                }
                if (rbLastValue.IsChecked == true)
                {
                    // Last-value and fault choices use offline wording when the device lacks
                    // online support. Both show the exclamation icon instead of the tick.
                    string strMsg = _viewModel.IsOnlineSupported ? Context.ResourceProvider.GetString("IDS_FCFV_LAST_VALUE_MSG") : Context.ResourceProvider.GetString("IDS_FCFV_LAST_VALUE_Offline_MSG");
                    message.Text = strMsg;
                    _viewModel.ChangedImagePath = @"/ConfigFiles;component/Images/ExlamatoryMark.ico";
                }
                if (rbFault.IsChecked == true)
                {
                    string strMsg = _viewModel.IsOnlineSupported ? Context.ResourceProvider.GetString("IDS_FCFV_FAULT_VALUE_MSG") : Context.ResourceProvider.GetString("IDS_FCFV_FAULT_VALUE_offline_MSG");
                    message.Text = strMsg;
                    _viewModel.ChangedImagePath = @"/ConfigFiles;component/Images/ExlamatoryMark.ico";
                }
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new ResetOutputBehaviorDelegate(ResetOutputBehavior), value);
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

        private delegate void ResetOutputBehaviorDelegate(bool value);
        private delegate void UpdateProgressDelegate(int estimatedTime);

        #region IMVStartPage Members

        public bool GetHeldatFaultState()
        {
            // IsChecked.Value throws InvalidOperationException when the button is in the null
            // state; the same holds for the two getters below.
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

        public bool IsMVInProgress()
        {
            // Reads through _viewModel, which Dispose sets to null, so this and the other
            // view-model getters must not be called after disposal.
            return _viewModel.IsMVInProgress;
        }

        public void AbortMeterVerification(bool isViewtoCloseAfterAbort)
        {
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // Starting the run is handed entirely to the view model.
            _viewModel.DoMeterVerification();
        }

        public Dictionary<int, DateTime> GetPreviousResult()
        {
            // Returns the view model's own dictionary instance, not a copy; GetPreviousTestResult
            // returns the same object.
            return _viewModel.previousSMVResult;
        }

        public MVTestInfo GetCustomerInformation()
        {
            return _viewModel.GetCustomerInformation();
        }

        public int GetRunCounter()
        {
            return _viewModel.RunCounterValue;
        }

        public Dictionary<int, DateTime> GetPreviousTestResult()
        {
            return _viewModel.previousSMVResult;
        }
         
        // To check changed details for configuration
        private void btnConUnchanged_Click(object sender, EventArgs e)
        {
            // Shows the stored configuration change details in an OK-only information box with a
            // localized title.
            ProlinkMessageBox.Show(_configChangedMessage, _viewModel.ResourceProvider.GetString("IDS_FCFV_CFG_CHANGED_TITLE"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Asterisk);
        }

        // To check changed details for zero
        private void btnZeroUnchanged_Click(object sender, EventArgs e)
        {
            // Same pattern as the configuration button, using the stored zero change details.
            ProlinkMessageBox.Show(_zeroChangedMessage, _viewModel.ResourceProvider.GetString("IDS_FCFV_ZERO_CHANGED_TITLE"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Asterisk);
        }
        #endregion
        #endregion

        #region Public Properties

        public IUnityContainer Container { get; set; }
        public ControlDefinition Definition { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        public IDeviceWidget DeviceWidget { get; set; }
        public IDeviceContext Context { get; set; }
        public string ImagePath { get; set; }
        /// <summary>
        /// Private and set from the constructor's mvDeviceData. ApplyLabel reads it for the
        /// online/offline choice.
        /// </summary>
        private MVDeviceData DeviceInfo { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public bool IsMvWizardClose { get; set; }
        public bool HideorShowVisibility { get; set; }
        #endregion

        #region IProLinkControl Members

        public void Initialize()
        {
        }

        public void Close()
        {
        }

        #endregion

        #region IProLinkContainerControl Members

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

        #endregion
        public void SetVisiblityforAnimatedImage(bool isVisble)
        {
            // Dispatcher.Invoke runs the update synchronously from any thread. The start button's
            // enabled state is always the opposite of the animation's visibility.
            this.Dispatcher.Invoke(new Action(() => 
            {
                imgProgress.Visibility = isVisble ? Visibility.Visible : Visibility.Collapsed;
                btnStart.IsEnabled = !isVisble;
            }));
        }
        #region IProLinkControlEx Members


        public void OnCultureChanged(string culture)
        {
        }

        #endregion

        #region IMVStartPage Members


        public void SaveFactoryConfigurationOperation()
        {
        }

        public void SetMVAbortStatus(string status)
        {
        }


        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Dispose() passes true, so the cleanup branch runs on every direct call.
            Dispose(true);
        }

        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if (DeviceWidget != null)
                {
                    // Most steps only drop references, so the page no longer keeps the view model,
                    // container and context reachable; none of those objects is disposed here.
                    DeviceWidget = null;
                }
                if (Context != null)
                {
                    Context = null;
                }

                if (Definition != null)
                {
                    Definition = null;
                }

                if (Container != null)
                {
                    Container = null;
                }

                if (EventAggregator != null)
                {
                    EventAggregator = null;
                }
                if (_viewModel != null)
                {
                    _viewModel = null;
                }
                if (_configChangedMessage != null)
                {
                    _configChangedMessage = null;
                }
                if (_zeroChangedMessage != null)
                {
                    _zeroChangedMessage = null;
                }
                if (_stringProvider != null)
                {
                    _stringProvider = null;
                }
                if (ImagePath != null)
                {
                    ImagePath = null;
                }
                if (DeviceInfo != null)
                {
                    DeviceInfo = null;
                }
                if (image != null)
                {
                    // The bitmap is the one object actually disposed. This releases its GDI+
                    // handle and the file lock that Image.FromFile holds.
                    image.Dispose();
                    image = null;
                }
            }
        }

        #endregion

        #region IMVStartPage Members

        public void ShowStatus(bool isSyncCompleted, int current, int total)
        {
        }

        public void SetZeroChanged(bool bChanged, string m_strZeroChangeDetails)
        {

        }

        public void SetConfigChanged(bool bChanged, string m_strCfgChangeDetails)
        {
        }

        /// <summary>
        /// The simulation keeps no zero or configuration changes (the two setters above do
        /// nothing), so neither is reported as changed.
        /// </summary>
        public void GetChangedStatus(out bool zeroChanged, out bool configChanged)
        {
            zeroChanged = false;
            configChanged = false;
        }

        #endregion

        #region IMVGraphPage Members

        public void ShowFailedMsg()
        {
        }

        public void ShowPreviousTestResult(bool value)
        {
        }

        #endregion

        private void btnCanelStartPage_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
