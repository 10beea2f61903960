/*
 * Shows the result of an earlier run in a navigation window. It opens on the test result page, or
 * on the meter history page for devices with either measurement-confidence feature, and can move
 * on to the report page. Initialize must run after Context and Container are set. It builds the
 * three pages around one shared MVDeviceData, marks the result page as opened from previous
 * results, disables Back on both possible first pages and wires the other buttons to the handlers
 * here. Forward moves store the prior title in _Oldtitle for btnBack_Click. Closing checks the
 * export flag, the pages' sync state and the device's stop-sync flag before the result page is
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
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
using ProLink.MessageBox;
using System.Windows.Controls.Primitives;
using Microsoft.Practices.Composite;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for PreviousTestResultWizard.xaml
    /// </summary>
    public partial class PreviousTestResultWizard : NavigationWindow, IProLinkControl, IDisposable, IProLinkControlEx, ILocalizable, IWidget, INotifyPropertyChanged
    {
        #region --private data members
        private MVTestResult _TestResultPage;
        private MCMeterHistory _MvMeterHistory;
        private MVReportPage _MvReport;
        private string _Oldtitle;
        /// <summary>
        /// Static, so one value is shared by every instance and can be read by other classes. The
        /// Closing handler resets it to false.
        /// </summary>
        public static bool synchLabel = false;
        
        /// <summary>
        /// Passed to the result and report pages. Its IsOnlineSupported flag picks the "SmartMV" or
        /// plain "MV" title keys.
        /// </summary>
        private MVDeviceData _MVDeviceInfo;
        #endregion

        #region --public properties
        public event WidgetClosedDelegate WidgetClosed;
        public bool HideorShowVisibility { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// An exception thrown by a subscriber is logged and swallowed, so it never reaches the
        /// caller.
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
            catch (Exception ex)
            {
                log.Error("PreviousTestResultWizard.xaml.cs :: PreviousTestResultWizard : OnPropertyChanged() " + ex);
            }
        }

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
        /// DeviceWidget is assigned only from outside this class, so this stays false until a host
        /// sets it.
        /// </summary>
        public bool IsWidgetSubscriptionActive
        {
            get
            {
                return this.DeviceWidget != null && this.DeviceWidget.WidgetSubscription.IsActive;
            }
        }

        public List<string> IncludeIfCollection { get; set; }

        /// <summary>
        /// IsDirty returns true on every read, and Save reports success without saving.
        /// </summary>
        public bool IsDirty
        {
            get { return true; }
        }
        public bool Save()
        {

            return true;
        }
        public void CancelChanges()
        {
        }

        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Starts true, which skips the export message in btnCancel_Click and lets the Closing
        /// handler close the result page.
        /// </summary>
        private bool _IsSMVExported = true;

        #endregion

        #region --constructor
        /// <summary>
        /// Unlike MVWizard, the window icon is loaded in the Loaded handler rather than here.
        /// </summary>
        public PreviousTestResultWizard(IUnityContainer unityContainer)
        {
            InitializeComponent();
            Container = unityContainer;
            IncludeIfCollection = new List<string>();
        }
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

        public void Initialize()
        {
            _MVDeviceInfo = new MVDeviceData(Context.Device);

            // The true argument and IsLauchedFromPreviousTestResult put the result page into this
            // flow. The flag is set before SetNavigationWorkFlow, and the Next button's Tag is
            // read only after both have run.
            _TestResultPage = new MVTestResult(Container, Context.Device, _MVDeviceInfo, true);
            _MvMeterHistory = new MCMeterHistory(Container, Context.Device, true, false);
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            log.Error(string.Format("PreviousTestResultWizard :: Initialize : Culture Info : {0}", culture.Name));
            _TestResultPage.IsLauchedFromPreviousTestResult = true;
            _TestResultPage.SetNavigationWorkFlow();
            _MvReport = new MVReportPage(Container, Context.Device, _MVDeviceInfo, culture);
            // Back is disabled on the result and history pages because either one can be the first
            // page shown, so there is nothing to go back to.
            _TestResultPage.btnBackTestPage.IsEnabled = false;
            _TestResultPage.btnNextTestPage.Click += new RoutedEventHandler(btnNextTestPage_Click);
            _TestResultPage.btnCancelTestPage.Click += new RoutedEventHandler(btnCancel_Click);

            _MvMeterHistory.btnBackTestPage.IsEnabled = false;
            // The history page copies the result page's Finish or Next choice, so both pages end
            // the flow the same way. btnNextTestPage_Click still decides from the result page's
            // Tag.
            if (Convert.ToString(_TestResultPage.btnNextTestPage.Tag) == "Finish")
            {
                _MvMeterHistory.btnNextTestPage.Content = "Finish";
                _MvMeterHistory.btnNextTestPage.Tag = "Finish";
            }
            else
            {
                _MvMeterHistory.btnNextTestPage.Content = Context.ResourceProvider.GetString("Next");
                _MvMeterHistory.btnNextTestPage.Tag = "Next";
            }

            _MvMeterHistory.btnNextTestPage.Click += new RoutedEventHandler(btnNextTestPage_Click);
            _MvMeterHistory.btnCancelTestPage.Click += new RoutedEventHandler(btnCancel_Click);
            _MvReport.BtnFinish.Click += new RoutedEventHandler(btnFinish_Click);
            _MvReport.BtnBackReportPage.Click += new RoutedEventHandler(btnBack_Click);
            this.Loaded += new RoutedEventHandler(PreviousTestResultWizard_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(PreviousTestResultWizard_Closing);
            // Hooked to the page itself, so the guidance text and title are reset each time the
            // result page is shown again.
            _TestResultPage.Loaded += new RoutedEventHandler(_TestResultPage_Loaded);
            _MvReport.BtnCancelReportPage.Click += new RoutedEventHandler(btnCancel_Click);
        }

        /// <summary>
        /// Replaces the result page's guidance text and sets the result-stage title. The title key
        /// depends on IsOnlineSupported.
        /// </summary>
        private void _TestResultPage_Loaded(object sender, RoutedEventArgs e)
        {
            _TestResultPage.txtrun.Text = Context.ResourceProvider.GetString("MVReportGuidenceMessage");
            if (_MVDeviceInfo.IsOnlineSupported)
            {
                this.Title = Context.ResourceProvider.GetString("SmartMVResult");
            }
            else
            {
                this.Title = Context.ResourceProvider.GetString("MVResult");
            }
        }
        #endregion

        #region --Event Handlers

        /// <summary>
        /// Handles the Loaded event of the PreviousTestResultWizard control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void PreviousTestResultWizard_Loaded(object sender, RoutedEventArgs e)
        {
            // FindResource throws if ApplicationIcon is missing. The error is logged and the
            // window keeps its default icon.
            try
            {
                this.Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            // With no device, the feature check is skipped and the result page is shown.
            if (Context.Device != null)
            {
                if (Context.Device.IsFeatureEnabled("IsMeasurementConfidence") || Context.Device.IsFeatureEnabled("IsMCValnelioV623"))
                    Navigate(_MvMeterHistory);
                else
                    Navigate(_TestResultPage);
            }
            else
            {
                Navigate(_TestResultPage);
            }

            // Set on every window load, whichever page was chosen. The result page's own Loaded
            // handler sets its title when that page appears.
            this.Title = Context.ResourceProvider.GetString("MVTestDefination");
        }

        /// <summary>
        /// Wired only to the report page's Back button. _Oldtitle was stored by
        /// btnNextTestPage_Click.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            this.Title = _Oldtitle;
            GoBack();
        }

        private void PreviousTestResultWizard_Closing(object sender, CancelEventArgs e)
        {
            // With the run flagged as exported, this returns without cancelling. MVWizard's
            // handler cancels in the same state.
            if (Context.Device.MVFieldBaseLineRun.ISMVExported)
            {
                return;
            }
            // The close is cancelled while the result page reports its sync is not over, or while
            // the device has not stopped syncing.
            if (!_TestResultPage.syncOvr || !Context.Device.IsStopSync)
            {
                ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("IDS_SYNCRONIZING_MSG"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                e.Cancel = true;
                return;
            }

            // Invoke is synchronous, so the message box and e.Cancel both complete before this
            // handler returns.
            if (!_IsSMVExported)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("ExportToCSVProgressMessage"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
MessageBoxImage.Information);
                    e.Cancel = true;
                    return;
                }));
            }
            else
            {
                // The result page is closed only when no export is pending.
                _TestResultPage.Close();
            }
            // Reached whether or not the export branch above cancelled the close.
            synchLabel = false;
        }

        /// <summary>
        /// Sets the process-wide current directory to the application path unconditionally. Errors
        /// are logged by message only.
        /// </summary>
        private void SetApplicationPathIfModified()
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

        private void btnFinishPage_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Wired to both the result page and the history page. The titles change before the Tag
        /// decides between finishing and the report page.
        /// </summary>
        private void btnNextTestPage_Click(object sender, RoutedEventArgs e)
        {
            SetApplicationPathIfModified();
            if (_MVDeviceInfo.IsOnlineSupported)
            {
                this.Title = Context.ResourceProvider.GetString("SmartMVReport");
                _Oldtitle = Context.ResourceProvider.GetString("SmartMVResult");
            }
            else
            {
                this.Title = Context.ResourceProvider.GetString("MVReport");
                _Oldtitle = Context.ResourceProvider.GetString("MVResult");
            }
            if (Convert.ToString(_TestResultPage.btnNextTestPage.Tag) == "Finish")
            {
                // Finishing also requires both pages to report their sync is over. Otherwise the
                // user is told and the window stays where it is.
                if (!_TestResultPage.syncOvr || !_MvMeterHistory.syncOvr)
                {
                    ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("IDS_SYNCRONIZING_MSG"), Context.Device.ResourceProvider.GetString("ProLinkIII"),MessageBoxButtons.OK, MessageBoxImage.Information);
                    return;
                }
                _TestResultPage.Close();
                this.Close();
            }
            else
            {
                Navigate(_MvReport);
            }
        }

        /// <summary>
        /// Builds a character class from the escaped characters &lt; &gt; : " / \ | ? * and deletes
        /// every match. For example, "a:b/c?.csv" becomes "abc.csv". Only these nine characters are
        /// removed.
        /// </summary>
        private string RemoveInvalidFileNameChars(string fileName)
        {
            System.Text.RegularExpressions.Regex regexSearch = new System.Text.RegularExpressions.Regex(string.Format("[{0}]", System.Text.RegularExpressions.Regex.Escape("<>:\"/\\|?*")));
            return regexSearch.Replace(fileName, string.Empty);
        }

        /// <summary>
        /// Does nothing while the run is flagged as exported. Otherwise Close runs the Closing
        /// handler's checks.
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
            // An exported run makes cancel do nothing.
            if (Context.Device.MVFieldBaseLineRun.ISMVExported)
            {
                return;
            }

            // Cancel waits until both the result and history pages report their sync is over.
            if (!_TestResultPage.syncOvr || !_MvMeterHistory.syncOvr)
            {
                ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("IDS_SYNCRONIZING_MSG"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                return;
            }

            // Shows the ExportToCSVCloseWarning text, then still calls Close. The Closing handler
            // then cancels the close while the export flag is false.
            if (!_IsSMVExported)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ProlinkMessageBox.Show(Context.Device.ResourceProvider.GetString("ExportToCSVCloseWarning"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
MessageBoxImage.Information);
                }));
            }


            this.Close();
        }

        #endregion

        #region Implementation of IProLinkControl


        public IUnityContainer Container { get; set; }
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
        /// Prepares to close.
        /// </summary>
        public bool PrepareToClose()
        {
            // Returns true on every call. This window's checks live in its Closing and button
            // handlers.
            return true;
        }

        /// <summary>
        /// Checks if it is safe to close this instance.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        public bool IsItSafeToClose(ref string status)
        {
            // Reports safe and leaves status unchanged.
            return true;
        }

        /// <summary>
        /// Both interface Close methods call Window.Close, so PreviousTestResultWizard_Closing
        /// still runs.
        /// </summary>
        void IProLinkControl.Close()
        {
            this.Close();
        }

        void IWidget.Close()
        {
            this.Close();
        }

        public void HideWidget()
        {
        }

        public void ShowWidget()
        {
        }

        #endregion

        /// <summary>
        /// Gets the event aggregator. Created and initialized before the Initialize function is called.
        /// </summary>
        public IEventAggregator EventAggregator { get; set; }

        public void OnCultureChanged(string culture)
        {
        }

        /// <summary>
        /// Releases nothing; the result page is closed in the Closing handler.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
