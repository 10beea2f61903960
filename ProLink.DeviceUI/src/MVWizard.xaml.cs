/*
 * Hosts a navigation window that takes the user from a customer-info page to a start page, then to
 * a result or history page, and on to a report page. The start page and the history wiring depend
 * on whether the device connection is a simulation. Initialize must run after Context, Definition
 * and Container are set and before the window loads. It builds the pages around one shared
 * MVDeviceData and hooks each page's Back, Next, Cancel and Finish buttons to the handlers here.
 * Each forward handler sets Title and stores the previous stage's title in oldtitle for
 * btnBack_Click, and every close passes through MVWizard_Closing and PrepareToClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using Unity;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Client;
using ProLink.Core.Util;
using ProLink.Controls;
using ProLink.UI;
using System.Windows.Threading;
using System.IO;
using System.ComponentModel;
using System.Windows.Automation.Peers;
using GALRAVIO.Device;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for MVWizard.xaml
    /// </summary>
    public partial class MVWizard : NavigationWindow, IProLinkControl, IDisposable, IProLinkControlEx, ILocalizable, IWidget, INotifyPropertyChanged
    {
        #region --private data members
        /// <summary>
        /// Title of the stage one step back. Each forward handler sets it together with Title, and
        /// btnBack_Click restores it, so it holds only one level of history.
        /// </summary>
        private string oldtitle;

        /// <summary>
        /// The first page shown on load. While its IsDBSynching is true and online support is on,
        /// Next asks for confirmation and PrepareToClose refuses to close.
        /// </summary>
        private MVCustomerInfoPage _CustomerInfoPage;

        /// <summary>
        /// Built only for real devices. btnCancel_Click and MVWizard_Closing read whether its Next
        /// button is enabled, and PrepareToClose uses its VerifyAndAbortMVIfRunning and
        /// InformUserWhileSavingToDB checks.
        /// </summary>
        private MVStartPage _StartPage;
        /// <summary>
        /// Built only in simulation mode. MVWizard_Closing uses whether it is null to decide which
        /// start page to unsubscribe.
        /// </summary>
        private MVSimulationStartPage simulationStartPage;
        /// <summary>
        /// The Tag on this page's Next button decides what btnNextTestPage_Click does. "Finish"
        /// closes the window, and any other value moves to the report page.
        /// </summary>
        private MVTestResult _TestResultPage;
        /// <summary>
        /// The last page. Its Finish button closes the window unless the run is flagged as
        /// exported.
        /// </summary>
        private MVReportPage _MvReport;
        /// <summary>
        /// Shown after the start page instead of the result page when the device has either
        /// measurement-confidence feature or is simulated. It shares btnNextTestPage_Click with the
        /// result page.
        /// </summary>
        private MCMeterHistory _MvHistory;
        /// <summary>
        /// Set in Initialize when the connection type is "galravio.simulation". When true,
        /// simulationStartPage is built and _StartPage stays null, so any use of _StartPage must
        /// sit behind a check of this flag.
        /// </summary>
        public bool IsSimulation = false;
        /// <summary>
        /// Device data passed to every page. Its IsOnlineSupported flag chooses between the
        /// "SmartMV" and plain "MV" title resource keys in each handler.
        /// </summary>
        private MVDeviceData _MVDeviceInfo;
        #endregion

        #region --public properties
        public bool HideorShowVisibility { get; set; }
        public event WidgetClosedDelegate WidgetClosed;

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
        /// Gets or sets the UI context.
        /// </summary>
        /// <value>The context.</value>
        public IDeviceContext Context { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the control is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the control is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Raises PropertyChanged for the given name. An exception thrown by a subscriber is logged
        /// and swallowed, so it never reaches the caller.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            try
            {
                if (this.PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch(Exception ex)
            {
                log.Error("MVWizard.xaml.cs :: MVWizard : OnPropertyChanged() " + ex);
            }
        }

        /// <summary>
        /// Virtual hooks with empty defaults: no header and no activation behaviour unless a
        /// subclass overrides them.
        /// </summary>
        public virtual object GetWidgetHeader()
        {
            return string.Empty;
        }

        public virtual void ActivateWidget()
        {
        }

        public virtual void DeactivateWidget()
        {
        }

        /// <summary>
        /// False until DeviceWidget exists, which happens only in Initialize. After that it mirrors
        /// the widget subscription's IsActive.
        /// </summary>
        public bool IsWidgetSubscriptionActive
        {
            get
            {
                return this.DeviceWidget != null && this.DeviceWidget.WidgetSubscription.IsActive;
            }
        }
        public List<string> IncludeIfCollection { get; set; }

        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Starts true, which lets PrepareToClose pass its export check and skips the export
        /// message in btnCancel_Click.
        /// </summary>
        private bool _IsSMVExported = true;



        #region --constructor
        /// <summary>
        /// Builds the XAML content only. Container stays null and the window icon is not loaded on
        /// this path.
        /// </summary>
        public MVWizard()
        {
            InitializeComponent();
            IncludeIfCollection = new List<string>();
        }

        public string UseCaseName { get; set; }

        /// <summary>
        /// Stores the container that Initialize later hands to every page. If the ApplicationIcon
        /// resource is missing, FindResource throws; the error is logged and the window keeps its
        /// default icon.
        /// </summary>
        public MVWizard(IUnityContainer unityContainer)
        {
            InitializeComponent();
            Container = unityContainer;
            try
            {
                this.Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource;
            }
            catch(Exception ex)
            {
                log.Error("Meter verification wizard initialization error", ex);
            }
            IncludeIfCollection = new List<string>();
        }
        #endregion

        #region --Events
        /// <summary>
        /// Does nothing while the run is flagged as exported. This matches MVWizard_Closing, which
        /// cancels any close in that state.
        /// </summary>
        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            if (!Context.Device.MVFieldBaseLineRun.ISMVExported)
            {
                this.Close();
            }
        }


        /// <summary>
        /// Handles the Click event of the btnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // An exported run keeps the window open, so cancel is ignored.
            if (Context.Device.MVFieldBaseLineRun.ISMVExported)
            {
                return;
            }
            // On a real device with online support, cancel is refused while IsStopSync is false. A
            // device with the IsSimulation feature skips this check.
            if (!Context.Device.IsStopSync && _MVDeviceInfo.IsOnlineSupported && !Context.Device.IsFeatureEnabled("IsSimulation"))
            {
                ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("IDS_SYNCRONIZING_MSG"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                return;
            }
            // Skipped in simulation mode because _StartPage is null there.
            if (!IsSimulation)
            {
                // With the start page's Next enabled, cancel closes directly only on a
                // report-stage title or when no baseline run is active. Otherwise the user is told
                // to export first and the window stays open.
                if (_StartPage.btnNextStartPage.IsEnabled == true)
                {
                    if ((this.Title == Context.ResourceProvider.GetString("SmartMVReport")) || (this.Title == Context.ResourceProvider.GetString("MVReport")) || !(Context.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun))
                    {
                        // Close still raises Closing, so MVWizard_Closing and PrepareToClose apply
                        // their own checks to this close as well.
                        this.Close();
                    }
                    else
                    {
                        ProlinkMessageBox.Show(Context.ResourceProvider.GetString("MVCancelClickBeforeExport"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
    MessageBoxImage.Information);
                        return;
                    }
                }
            }

            // This only shows the message and does not stop the Close below. PrepareToClose,
            // called from the Closing handler, is what refuses the close while _IsSMVExported is
            // false.
            if (!_IsSMVExported)
            {
               // Dispatcher.Invoke runs synchronously, so the Close below waits until the message
               // box is dismissed.
               Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("ExportToCSVProgressMessage"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
    MessageBoxImage.Information);
                }));
            }
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the btnNextStartPage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnNextStartPage_Click(object sender, RoutedEventArgs e)
        {
            // Devices with either measurement-confidence feature go to the history page, as do
            // simulated devices. All other devices go to the test result page.
            if (Context.Device != null && (Context.Device.IsFeatureEnabled("IsMeasurementConfidence") || Context.Device.IsFeatureEnabled("IsMCValnelioV623")))
            {
                Navigate(_MvHistory);
            }
            else
            {
                if (IsSimulation)
                {
                    Navigate(_MvHistory);
                }
                else
                {
                    Navigate(_TestResultPage);
                }
            }
            // Moves the title to the result stage and records the start-stage title for Back.
            if (_MVDeviceInfo.IsOnlineSupported)
            {
                this.Title = Context.ResourceProvider.GetString("SmartMVResult");
                oldtitle = Context.ResourceProvider.GetString("SmartMVStart");
            }
            else
            {
                this.Title = Context.ResourceProvider.GetString("MVResult");
                oldtitle = Context.ResourceProvider.GetString("MVStart");
            }
        }

        /// <summary>
        /// Handles the Click event of the btnNextTestPage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnNextTestPage_Click(object sender, RoutedEventArgs e)
        {
            // Puts the process working directory back to the application path before the report
            // stage, so later relative paths resolve from there. Failures are only logged.
            ResetApplicationPath();
            if (_MVDeviceInfo.IsOnlineSupported)
            {
                this.Title = Context.ResourceProvider.GetString("SmartMVReport");
                oldtitle = Context.ResourceProvider.GetString("SmartMVResult");
            }
            else
            {
                this.Title = Context.ResourceProvider.GetString("MVReport");
                oldtitle = Context.ResourceProvider.GetString("MVResult");
            }
            // This handler is also wired to the history page's Next button, but it always reads
            // the result page's Tag to choose between finishing and moving to the report.
            if (Convert.ToString(_TestResultPage.btnNextTestPage.Tag) == "Finish")
            {
                _TestResultPage.Close();
                this.Close();
            }
            else
            {
                Navigate(_MvReport);
            }
        }

        /// <summary>
        /// Runs for every close, including those started by the button handlers and the interface
        /// Close methods.
        /// </summary>
        private void MVWizard_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With no device, the export and baseline checks are skipped and PrepareToClose
            // decides alone.
            if (Context.Device != null)
            {
                // While the run is flagged as exported, every close with a device present is
                // cancelled.
                if (Context.Device.MVFieldBaseLineRun.ISMVExported)
                {
                    e.Cancel = true;
                    return;
                }
                else
                {
                    if (!IsSimulation)
                    {
                        // The same rule as in btnCancel_Click, seen from the other side. If the
                        // start page's Next is enabled, the title is not a report title and a
                        // baseline run is active, the user is warned and the close is cancelled.
                        if ((_StartPage.btnNextStartPage.IsEnabled == true) && (!(this.Title == Context.ResourceProvider.GetString("SmartMVReport"))) && (!(this.Title == Context.ResourceProvider.GetString("MVReport"))) && (Context.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun))
                        {
                            ProlinkMessageBox.Show(Context.ResourceProvider.GetString("MVCancelClickBeforeExport"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }
            // Pages are closed and subscriptions removed only after PrepareToClose agrees. A
            // refused close leaves every page as it was.
            if (PrepareToClose())
            {
                if (_TestResultPage != null)
                    _TestResultPage.Close();

                if (_MvReport != null)
                    _MvReport.Close();

                // simulationStartPage is set only in simulation mode, so this picks the start page
                // that Initialize built. The customer page's sync is stopped only on the
                // real-device branch.
                if (simulationStartPage != null)
                {
                    simulationStartPage.RemoveSubscription();
                }
                else
                {
                    _StartPage.RemoveSubscription();
                    _CustomerInfoPage.StopSyncProcess();
                }
                // The baseline-run flag lives on the device, not on the window, so it is cleared
                // here once the close is accepted.
                if (Context.Device != null)
                    Context.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = false;
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Directory.SetCurrentDirectory changes the directory for the whole process. Errors are
        /// logged by message only and are not rethrown.
        /// </summary>
        private void ResetApplicationPath()
        {
            try
            {
                System.IO.Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnBack control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // oldtitle is not changed here, so it still holds whatever the last forward handler
            // stored.
            ResetApplicationPath();
            this.Title = oldtitle;
            GoBack();
        }

        /// <summary>
        /// While the customer page is still synchronising with online support, the user must
        /// confirm. Yes, or a Yes caused by the timer, moves to the start page and stops the sync;
        /// No stays on the current page.
        /// </summary>
        private void Next_Click(object sender, RoutedEventArgs e)
        {
            if (_CustomerInfoPage.IsDBSynching && _MVDeviceInfo.IsOnlineSupported)
            {
                MessageBoxResults messageBoxResults = ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("DoYouWantToFinish"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Question);
                if (messageBoxResults == MessageBoxResults.Yes || messageBoxResults == MessageBoxResults.Yes_CausedByTimer)
                {
                    // The cast to object lets the conditional choose between two different page
                    // types.
                    Navigate(IsSimulation ? (object)simulationStartPage : _StartPage);
                    _CustomerInfoPage.StopSyncProcess();
                }
            }
            else if (IsSimulation)
            {
                Navigate(simulationStartPage);
            }
            else
            {
                Navigate(_StartPage);
            }

            // Runs after each branch above. It sets the start-stage title and stores the
            // customer-page title for Back.
            if (_MVDeviceInfo.IsOnlineSupported)
            {
                this.Title = Context.ResourceProvider.GetString("SmartMVStart");
                oldtitle = Context.ResourceProvider.GetString("SmartMVTestDefination");
            }
            else
            {
                this.Title = Context.ResourceProvider.GetString("MVStart");
                oldtitle = Context.ResourceProvider.GetString("MVTestDefination");
            }
        }
        #endregion

        /// <summary>
        /// Navigation starts only when the window is loaded, beginning with the customer-info page.
        /// Initialize must already have built that page and _MVDeviceInfo.
        /// </summary>
        private void MVWizard_Loaded(object sender, RoutedEventArgs e)
        {
            Navigate(_CustomerInfoPage);
            if (_MVDeviceInfo.IsOnlineSupported)
            {
                this.Title = Context.ResourceProvider.GetString("SmartMVTestDefination");
            }
            else
            {
                this.Title = Context.ResourceProvider.GetString("MVTestDefination");
            }
        }

        /// <summary>
        /// Wraps this window in a new DeviceWidget, decides simulation mode from the device
        /// identity, then creates the page set for that mode.
        /// </summary>
        public void Initialize()
        {
            DeviceWidget = new ProLink.Core.UI.DeviceWidget(Context);
            DeviceWidget.Definition = Definition as WidgetDefinition;
            DeviceWidget.Device = Context.Device;
            DeviceWidget.Widget = this;
            // The cast throws InvalidCastException if the device is not a ProLink.Core.Device.
            // Only the exact string "galravio.simulation" turns simulation mode on.
            if (((ProLink.Core.Device)Context.Device).Identity.ConnectionType == "galravio.simulation")
            {
                IsSimulation = true;
            }
            // One MVDeviceData instance is passed to each page, so all pages share the same
            // object.
            _MVDeviceInfo = new MVDeviceData(Context.Device);
            // The current culture is captured once and handed to the report page.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            _CustomerInfoPage = new MVCustomerInfoPage(Container, Context.Device, _MVDeviceInfo, Context, IsSimulation);
            if (IsSimulation)
            {
                // In simulation mode, the history, report and result pages are linked to the
                // simulation start page or the history page, instead of the flag arguments used
                // for real devices.
                simulationStartPage = new MVSimulationStartPage(Container, Context, false, false, _MVDeviceInfo);
                _MvHistory = new MCMeterHistory(Container, simulationStartPage, Context.Device, true, false, IsSimulation);
                _MvReport = new MVReportPage(Container, Context.Device, _MVDeviceInfo, _MvHistory, culture);
                _TestResultPage = new MVTestResult(Container, Context.Device, _MVDeviceInfo, simulationStartPage);
                simulationStartPage.btnBackStartPage.Click += new RoutedEventHandler(btnBack_Click);
                simulationStartPage.btnNextStartPage.Click += new RoutedEventHandler(btnNextStartPage_Click);
                simulationStartPage.btnCanelStartPage.Click += new RoutedEventHandler(btnCancel_Click);
            }
            else
            {
                _StartPage = new MVStartPage(Container, Context, false, false, _MVDeviceInfo);
                _MvHistory = new MCMeterHistory(Container, Context.Device, false, true);
                _MvReport = new MVReportPage(Container, Context.Device, _MVDeviceInfo, culture);
                _TestResultPage = new MVTestResult(Container, Context.Device, _MVDeviceInfo, false);
                _StartPage.btnBackStartPage.Click += new RoutedEventHandler(btnBack_Click);
                _StartPage.btnNextStartPage.Click += new RoutedEventHandler(btnNextStartPage_Click);
                _StartPage.btnCanelStartPage.Click += new RoutedEventHandler(btnCancel_Click);
            }
            // btnBack_Click and btnCancel_Click each serve several pages. They work from window
            // state and ignore the sender.
            _CustomerInfoPage.btnNext.Click += new RoutedEventHandler(Next_Click);
            _CustomerInfoPage.btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
            _TestResultPage.btnBackTestPage.Click += new RoutedEventHandler(btnBack_Click);
            _TestResultPage.btnNextTestPage.Click += new RoutedEventHandler(btnNextTestPage_Click);
            _TestResultPage.btnCancelTestPage.Click += new RoutedEventHandler(btnCancel_Click);
            _MvHistory.btnBackTestPage.Click += new RoutedEventHandler(btnBack_Click);
            _MvHistory.btnNextTestPage.Click += new RoutedEventHandler(btnNextTestPage_Click);
            _MvHistory.btnCancelTestPage.Click += new RoutedEventHandler(btnCancel_Click);
            _MvReport.BtnFinish.Click += new RoutedEventHandler(btnFinish_Click);
            _MvReport.BtnBackReportPage.Click += new RoutedEventHandler(btnBack_Click);
            _MvReport.BtnCancelReportPage.Click += new RoutedEventHandler(btnCancel_Click);
            // Loaded and Closing are hooked here rather than in a constructor, so a window that
            // was never initialised runs neither handler.
            this.Loaded += new RoutedEventHandler(MVWizard_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(MVWizard_Closing);
        }

        #region Implementation of IProLinkControl

        /// <summary>
        /// Happens when the control receives a request to close.
        /// </summary>
        public event RequestCloseWidgetDelegate RequestCloseWidget;

        /// <summary>
        /// Gets whether the widget can be closed.
        /// </summary>
        /// <value><c>true</c> if this instance can be closed otherwise, <c>false</c>.</value>
        public bool EnableCloseWidget { get; set; }

        /// <summary>
        /// Called from host when close widget is clicked.
        /// </summary>
        public void OnRequestCloseDeviceWidget()
        {
        }

        /// <summary>
        /// Prepares the control to be closed.
        /// </summary>
        /// <returns>True if it is able to prepare to close; Otherwise, False.</returns>
        public bool PrepareToClose()
        {
            // Refuses the close while the customer page is synchronising online, and tells the
            // user why.
            if (_CustomerInfoPage.IsDBSynching && _MVDeviceInfo.IsOnlineSupported)
            {
                ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("IDS_SYNCRONIZING_MSG"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                return false;
            }
            // Simulation mode stops here because the remaining checks use _StartPage, which is
            // null in that mode.
            if (IsSimulation)
                return true;
            // Each start-page check can refuse: first for a running MV, then for saving to the
            // database. Either returning false keeps the window open.
            if (!_StartPage.VerifyAndAbortMVIfRunning())
                return false;
            
            
            if (!_StartPage.InformUserWhileSavingToDB())
                return false;

            // A pending export shows its message and keeps the window open.
            if (!_IsSMVExported)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("ExportToCSVProgressMessage"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
MessageBoxImage.Information);
                }));
                return false;
            }

            


            return true;
        }

        /// <summary>
        /// Checks if it is safe to close this instance.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        public bool IsItSafeToClose(ref string status)
        {
            // Reports safe and leaves status unchanged; PrepareToClose holds the real checks.
            return true;
        }

        public void HideWidget()
        {
        }

        public void ShowWidget()
        {
        }
        #endregion


        public IUnityContainer Container { get; set; }

        public void OnCultureChanged(string culture)
        {
        }

        /// <summary>
        /// Both interface Close methods call Window.Close, so they also pass through
        /// MVWizard_Closing.
        /// </summary>
        void IProLinkControl.Close()
        {
            this.Close();
        }

        void IWidget.Close()
        {
            this.Close();
        }
        public void CancelChanges()
        {

        }

        /// <summary>
        /// Save reports success without saving anything, and IsDirty returns true on every read.
        /// </summary>
        public bool Save()
        {

            return true;
        }
        public bool IsDirty
        {
            get { return true; }
        }


        /// <summary>
        /// Releases nothing. Page cleanup happens in MVWizard_Closing.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
