namespace ProLink.DeviceUI.MeterVerification
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Navigation;
    using Microsoft.Practices.Composite.Events;
    using Unity;
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using ProLink.DataEntityLibrary;
    using ProLink.UI;

    /// <summary>
    /// Class contains Smart Meter Verification wizard
    /// has all the pages.
    /// </summary>
    public partial class FieldBaseLineWizard : NavigationWindow, ProLink.Core.UI.IProLinkControl, IDisposable, IProLinkControlEx, ILocalizable, IWidget, INotifyPropertyChanged
    {
        private FieldBaseLineStep_1 _FieldBaseLineStep_1;
        private FieldBaseLineStep2 _FieldBaseLineStep_2;
        private FieldBaseLineStep3 _FieldBaseLineStep_3;
        private FieldBaselineZeroCalibration _FieldBaselineZeroCalibration;
        private FieldBaselineRunMeterBaseline _FieldBaselineRunMeterBaseline;
        private FieldBaselineRunMeterVerification _FieldBaselineRunMeterVerification;
        private FieldBaselineReportPage _FieldBaselineReportPage;
        private MVDeviceData _MVDeviceInfo;
        /// <summary>
        /// Counts Next clicks on the first page. It only changes in NextStep1_Click and is never
        /// reset, so reopening the first page does not repeat the intro steps.
        /// </summary>
        private byte _NumberClicks = 0;
        /// <summary>
        /// Only the container constructor creates this list. With the parameterless constructor it
        /// stays null.
        /// </summary>
        public List<string> IncludeIfCollection { get; set; }

        /// <summary>
        /// Initializes a new instance of the FieldBaseLineWizard class.
        /// </summary>
        public FieldBaseLineWizard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the FieldBaseLineWizard class.
        /// </summary>
        /// <param name="unityContainer">unityContainer</param>
        public FieldBaseLineWizard(IUnityContainer unityContainer)
        {
            // Pages are not built here. The caller sets Context and Definition, then calls
            // Initialize before showing the window.
            InitializeComponent();
            Container = unityContainer;
            IncludeIfCollection = new List<string>();
        }

        #region Implementation of IProLinkControl

        /// <summary>
        /// Gets or sets the definition.
        /// </summary>
        public ControlDefinition Definition { get; set; }

        /// <summary>
        /// Gets or sets the device widget.
        /// </summary>
        public IDeviceWidget DeviceWidget { get; set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        public IDeviceContext Context { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is enabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is visible.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether hide or show.
        /// </summary>
        public bool HideorShowVisibility { get; set; }

        #endregion

        /// <summary>
        /// Initialize the window.
        /// </summary>
        public void Initialize()
        {
            // Context must already be set. Its Device goes to the widget and to every page built
            // below.
            DeviceWidget = new DeviceWidget(this.Context);
            DeviceWidget.Definition = Definition as WidgetDefinition;
            DeviceWidget.Device = this.Context.Device;
            DeviceWidget.Widget = this;

            // The container passed here must be non-null. These step constructors label their text
            // through a resolved provider right away.
            _FieldBaseLineStep_1 = new FieldBaseLineStep_1(this.Container, this.Context.Device, _MVDeviceInfo, this.Context);
            _FieldBaseLineStep_2 = new FieldBaseLineStep2(this.Container, this.Context.Device, _MVDeviceInfo, this.Context);
            _FieldBaseLineStep_3 = new FieldBaseLineStep3(this.Container, this.Context.Device, _MVDeviceInfo, this.Context);
            _FieldBaselineZeroCalibration = new FieldBaselineZeroCalibration();
            _FieldBaselineRunMeterVerification = new FieldBaselineRunMeterVerification();
            _FieldBaselineRunMeterBaseline = new FieldBaselineRunMeterBaseline();
            _FieldBaselineReportPage = new FieldBaselineReportPage();
           
            // Every page gets its own Cancel hook to the same close handler. Next chains the pages
            // in a fixed order: step 1, 2, 3, zero calibration, baseline run, verification run,
            // report.
            _FieldBaseLineStep_1.btnNext.Click += new RoutedEventHandler(NextStep1_Click);
            _FieldBaseLineStep_1.btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
            _FieldBaseLineStep_2.btnNext.Click += new RoutedEventHandler(NextStep2_Click);
            _FieldBaseLineStep_2.btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
            _FieldBaseLineStep_3.btnNext.Click += new RoutedEventHandler(NextStep3_Click);
            _FieldBaseLineStep_3.btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
            _FieldBaselineZeroCalibration.btnNext.Click += new RoutedEventHandler(NextFrom_ZeroCalibration);
            _FieldBaselineRunMeterBaseline.btnNext.Click += new RoutedEventHandler(NextFrom_RunMeterBaseline);
            _FieldBaselineRunMeterVerification.btnNext.Click += new RoutedEventHandler(NextFrom_RunMeterVerification);
            _FieldBaselineZeroCalibration.btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
            _FieldBaselineRunMeterVerification.btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
            _FieldBaselineRunMeterBaseline.btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
            _FieldBaselineReportPage.btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
          
            // The first page is shown only from Loaded. If Initialize runs after the window has
            // loaded, the frame stays empty.
            this.Loaded += new RoutedEventHandler(MVWizard_Loaded);
            this.Closing += new CancelEventHandler(MVWizard_Closing);
        }

        /// <summary>
        /// Gets or sets the event aggregator.
        /// </summary>
        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Gets or sets the container.
        /// </summary>
        public IUnityContainer Container { get; set; }


        public void OnCultureChanged(string culture)
        {
        }

        #region IWidget implementation
        /// <summary>
        /// Event request close to the widget
        /// </summary>
        public event RequestCloseWidgetDelegate RequestCloseWidget;

        /// <summary>
        /// Event widget closed
        /// </summary>
        public event WidgetClosedDelegate WidgetClosed;

        /// <summary>
        /// Gets or sets a value indicating whether enable close widget
        /// </summary>
        public bool EnableCloseWidget { get; set; }

        /// <summary>
        /// Call when close widget is requested
        /// </summary>
        public void OnRequestCloseDeviceWidget()
        {
        }

        /// <summary>
        /// Cancel changes
        /// </summary>
        public void CancelChanges()
        {

        }

        /// <summary>
        /// Gets a value indicating whether it is okay to close the widget.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                  return true;
            }
        }

        /// <summary>
        /// Save changes.
        /// </summary>
        /// <returns>true if changes were saved..</returns>
        public bool Save()
        {
            return true;
        }

        /// <summary>
        /// Prepare to close the widget.
        /// </summary>
        /// <returns>true if ready to close.</returns>
        public bool PrepareToClose()
        {
            return true;
        }

        /// <summary>
        /// Determine whether it is safe to close the widget.
        /// </summary>
        /// <param name="status">ref status indicator.</param>
        /// <returns>true if safe to close.</returns>
        public bool IsItSafeToClose(ref string status)
        {
            return true;
        }

        /// <summary>
        /// Call when widget is activated.
        /// </summary>
        public virtual void ActivateWidget()
        {
        }

        /// <summary>
        /// Call when widget is deactivated.
        /// </summary>
        public virtual void DeactivateWidget()
        {
        }

        /// <summary>
        /// Hides the widget.
        /// </summary>
        public void HideWidget()
        {
        }

        /// <summary>
        /// Shows the widget.
        /// </summary>
        public void ShowWidget()
        {
        }

        /// <summary>
        /// Get the widget header.
        /// </summary>
        /// <returns>The widget header.</returns>
        public virtual object GetWidgetHeader()
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets a value indicating whether subscription is active to the widget.
        /// </summary>
        public bool IsWidgetSubscriptionActive
        {
            get
            {
                // This is false before Initialize creates the widget and after Dispose clears it.
                return (DeviceWidget != null && DeviceWidget.WidgetSubscription.IsActive);
            }
        }

        /// <summary>
        /// PropertyChanged event implementation.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Handles the next click of the first step.
        /// </summary>
        private void NextStep1_Click(object sender, RoutedEventArgs e)
        {
            // The title is set again on every click because Context's resource provider gives the
            // localized text.
            this.Title = Context.ResourceProvider.GetString("SMVBaseline");
            // The first Next only collapses the requirements text and stays on the page. A later
            // click with the counter at 1 moves on to step 2.
            if (_NumberClicks == 0)
            {
                _FieldBaseLineStep_1.requirements.Visibility = Visibility.Collapsed;
                _NumberClicks++;
                return;
            }

            if (_NumberClicks == 2)
            {
                _FieldBaseLineStep_1.requirements.Visibility = Visibility.Visible;
                _FieldBaseLineStep_1.orientation.Visibility = Visibility.Collapsed;
                _NumberClicks++;
                return;
            }

            // This line is reached once the counter is neither 0 nor 2.
            Navigate(_FieldBaseLineStep_2);
        }

        /// <summary>
        /// Closes the wizard.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void NextStep2_Click(object sender, RoutedEventArgs e)
        {
            Navigate(_FieldBaseLineStep_3);
        }

        private void NextStep3_Click(object sender, RoutedEventArgs e)
        {
            Navigate(_FieldBaselineZeroCalibration);
        }

        private void NextFrom_ZeroCalibration(object sender, RoutedEventArgs e)
        {
            Navigate(_FieldBaselineRunMeterBaseline);
        }

        private void NextFrom_RunMeterBaseline(object sender, RoutedEventArgs e)
        {
            Navigate(_FieldBaselineRunMeterVerification);
        }

        private void NextFrom_RunMeterVerification(object sender, RoutedEventArgs e)
        {
            Navigate(_FieldBaselineReportPage);
        }

        /// <summary>
        /// Shows the first step when the wizard is loaded.
        /// </summary>
        private void MVWizard_Loaded(object sender, RoutedEventArgs e)
        {
            // Navigate runs before the title is set, so the title is set after the first page is
            // requested.
            Navigate(_FieldBaseLineStep_1);
            this.Title = Context.ResourceProvider.GetString("SMVBaseline");
        }

        private void MVWizard_Closing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Releases the references held by the wizard.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the references held by the wizard.
        /// </summary>
        /// <param name="isDisposable">When set to true references are released</param>
        protected virtual void Dispose(bool isDisposable)
        {
            // Only references are dropped. Handlers attached in Initialize stay attached to the
            // page buttons.
            if (isDisposable)
            {
                DeviceWidget = null;
                Context = null;
                Definition = null;
            }
        }

        /// <summary>
        /// Both interfaces declare Close, so each needs an explicit implementation. Both simply
        /// close the window.
        /// </summary>
        void ProLink.Core.UI.IProLinkControl.Close()
        {
            this.Close();
        }

        void IWidget.Close()
        {
            this.Close();
        }
    }
}
