/*
 * Drives a multi-page MV wizard in a navigation window. It goes from customer info, to the start
 * page, then to either the meter history page or the test result page depending on device
 * features, and finally to the report page. `Initialize` builds every page around one shared
 * `MVDeviceData` and wires each page's buttons to handlers here. Those handlers navigate and set
 * `Title` plus `oldtitle`, the title the shared Back handler restores. Closing is gated twice: an
 * exported result or an unfinished baseline run cancels it outright, then `PrepareToClose` asks
 * the start page. Only after both gates pass are the pages closed and subscriptions and sync
 * stopped.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Unity;
using ProLink.Core.UI;
using ProLink.Core.Client;
using ProLink.Controls;
using System.Windows;
using ProLink.UI;
using Microsoft.Practices.Composite.Events;
using System.ComponentModel;
using System.Windows.Navigation;
using ProLink.Core.Util;
using ProLink.Core;
using System.Windows.Controls.Primitives;
using ProLink.MessageBox;
using System.IO;
using NLog;
using System.Windows.Media;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for MVLiteWizard.xaml
    /// </summary>
    public partial class MVLiteWizard : System.Windows.Navigation.NavigationWindow, IProLinkControl, IDisposable, IProLinkControlEx, ILocalizable, IWidget, INotifyPropertyChanged
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private MVStartPage _StartPage;
        private MVTestResult _TestResultPage;
        private MVReportPage _MvReport;
        private MCMeterHistory _MvMeterHistory;
        private MVCustomerInfoPage _CustomerInfoPage;
        /// <summary>
        /// Holds the single title of the page before the current one; each forward step overwrites
        /// it, and `btnBack_Click` copies it back into `Title`.
        /// </summary>
        private string oldtitle;
        private MVDeviceData _MVDeviceInfo;

        /// <summary>
        /// Raises `PropertyChanged`; exceptions from handlers are logged with their full text and
        /// not rethrown.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            try
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this,
                    new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception e)
            {
                this.log.Error("MVLiteWizard.xaml.cs :: MVLiteWizard.xaml.cs : OnPropertyChanged() " + e);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void ActivateWidget()
        {
        }

        public bool HideorShowVisibility
        {
            get;
            set;
        }

        public virtual void DeactivateWidget()
        {
        }

        public virtual object GetWidgetHeader()
        {
            return string.Empty;
        }

        #region IProLink Widget members

        public event WidgetClosedDelegate WidgetClosed;

        public bool IsWidgetSubscriptionActive
        {
            get
            {
                // False when no `DeviceWidget` is attached, so no null dereference occurs.
                return (this.DeviceWidget != null) && this.DeviceWidget.WidgetSubscription.IsActive;
            }
        }

        public List<string> IncludeIfCollection
        {
            get;
            set;
        }

        public bool IsDirty
        {
            get
            {
                return true;
            }
        }

        public bool Save()
        {
            // Nothing to save!
            return true;
        }

        public void CancelChanges()
        {
        }

        #endregion

        /// <summary>
        /// Only the container is stored; `Context` must be assigned by the host before
        /// `Initialize`, which builds every page.
        /// </summary>
        public MVLiteWizard(IUnityContainer unityContainer)
        {
            InitializeComponent();
            try
            {
                // A failed icon lookup is logged and the window still constructs.
                this.Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource;
            }
            catch (Exception e)
            {
                this.log.Error("Exception Captured", e);
            }
            this.Container = unityContainer;
            IncludeIfCollection = new List<string>();
        }

        public global::ProLink.Core.ControlDefinition Definition
        {
            get;
            set;
        }

        public global::ProLink.Core.Client.IDeviceWidget DeviceWidget
        {
            get;
            set;
        }

        public global::ProLink.Core.UI.IDeviceContext Context
        {
            get;
            set;
        }

        public bool Enabled
        {
            get;
            set;
        }

        public bool Visible
        {
            get;
            set;
        }

        /// <summary>
        /// `MVDeviceData` is created first because every page receives that same instance. The
        /// pages are built in the order they are later shown. Handlers are attached on each call,
        /// so `Initialize` must run exactly once.
        /// </summary>
        public void Initialize()
        {
            _MVDeviceInfo = new MVDeviceData(this.Context.Device);

            _CustomerInfoPage = new MVCustomerInfoPage(this.Container, this.Context.Device, _MVDeviceInfo,this.Context,false);
            // The customer page's "view previous result" button is hidden unless the device
            // reports the "IsMeasurementConfidence" feature.
            if (!Context.Device.IsFeatureEnabled("IsMeasurementConfidence"))
            {
                _CustomerInfoPage.btnViewPreviousResult.Visibility = Visibility.Collapsed;
            }
            _StartPage = new MVStartPage(this.Container, this.Context, true, false, _MVDeviceInfo);
            _TestResultPage = new MVTestResult(this.Container, this.Context.Device, _MVDeviceInfo, false);
            _MvMeterHistory = new MCMeterHistory(this.Container, Context.Device, false, false);
            // The current culture is read once here and handed to the report page.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            _MvReport = new MVReportPage(this.Container, this.Context.Device, this._MVDeviceInfo, culture);

            // The history page's Next button is given the localised "Next" text and the tag
            // "Next". Its Cancel is wired to `btnFinishPage_Click`, which closes the window with
            // no further checks of its own.
            _MvMeterHistory.btnNextTestPage.Content = Context.ResourceProvider.GetString("Next");
            _MvMeterHistory.btnNextTestPage.Tag = "Next";

            _MvMeterHistory.btnBackTestPage.Click += this.btnBack_Click;
            _MvMeterHistory.btnNextTestPage.Click += this.btnNextTestPage_Click;
            _MvMeterHistory.btnCancelTestPage.Click += this.btnFinishPage_Click;

            // The Back buttons of every page share `btnBack_Click`, so correct titles depend on
            // each forward handler having set `oldtitle`.
            _CustomerInfoPage.btnNext.Click += this.Next_Click;
            _CustomerInfoPage.btnCancel.Click += this.btnCancel_Click;
            _StartPage.btnBackStartPage.Click += this.btnBack_Click;
            _StartPage.btnCanelStartPage.Click += this.WindowClose;
            _StartPage.btnNextStartPage.Click += this.btnNextStartPage_Click;
            _TestResultPage.btnBackTestPage.Click += this.btnBack_Click;
            _TestResultPage.btnNextTestPage.Click += this.btnNextTestPage_Click;
            _TestResultPage.btnCancelTestPage.Click += this.btnCancel_Click;
            _MvReport.BtnFinish.Click += this.btnFinish_Click;
            _MvReport.BtnBackReportPage.Click += this.btnBack_Click;
            _MvReport.BtnCancelReportPage.Click += this.btnCancel_Click;
            this.Loaded += MVLiteWizard_Loaded;
            this.Closing += MVLiteWizard_Closing;
        }

        private void MVLiteWizard_Loaded(object sender, RoutedEventArgs e)
        {
            // The wizard always opens on the customer info page, titled by `IsOnlineSupported`.
            this.Navigate(_CustomerInfoPage);
            if (_MVDeviceInfo.IsOnlineSupported)
            {
                this.Title = Context.ResourceProvider.GetString("SmartMVTestDefination"); 
            }
            else
            {
                this.Title = Context.ResourceProvider.GetString("MVTestDefination");
            }
            
        }

        private void btnFinishPage_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// If either feature flag is on, the history page is shown. For example, a device with only
        /// "IsMCValnelioV623" enabled still goes to `_MvMeterHistory`, and one with neither goes to
        /// `_TestResultPage`. If `Context.Device` is null, the test result page is chosen.
        /// </summary>
        private void btnNextStartPage_Click(object sender, RoutedEventArgs e)
        {
            if (Context.Device != null && (Context.Device.IsFeatureEnabled("IsMeasurementConfidence") || Context.Device.IsFeatureEnabled("IsMCValnelioV623")))
            {
                this.Navigate(_MvMeterHistory);
            }
            else
            {
                this.Navigate(_TestResultPage);
            }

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
        /// Shared by the test result and history Next buttons. The "Finish" test always reads the
        /// test result page's tag, whichever page raised the click. When that tag is "Finish", the
        /// result page is closed and the window closes through `MVLiteWizard_Closing`. Otherwise
        /// the report page is shown. The titles are updated first in either case.
        /// </summary>
        private void btnNextTestPage_Click(object sender, RoutedEventArgs e)
        {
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
            if (Convert.ToString(_TestResultPage.btnNextTestPage.Tag) == ("Finish"))
            {
                _TestResultPage.Close();
                this.Close();
            }
            else
            {
                this.Navigate(_MvReport);
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // The working directory is restored before navigating back, as on the forward step to
            // the report.
            ResetApplicationPath();
            this.Title = oldtitle;
            this.GoBack();
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            // When the result has been exported, the Finish click does nothing and the window
            // stays open.
            if (!this.Context.Device.MVFieldBaseLineRun.ISMVExported)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Applies the same gates as `MVLiteWizard_Closing` but returns early instead of
        /// cancelling. An exported result is ignored. While the start page's Next is enabled, a
        /// baseline run outside the report titles gets the "MVCancelClickBeforeExport" message.
        /// Otherwise the window is closed. Then an online-supported device still synchronising gets
        /// the sync message before the final close.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // if csv file is generated on the 8th page then don't close the meter verification wizard
            if (this.Context.Device.MVFieldBaseLineRun.ISMVExported)
            {
                return;
            }

            // if on startpage or on end page then close the meter verification wizard
            if (this._StartPage != null && this._StartPage.btnNextStartPage.IsEnabled)
            {
                // if the meter verification is not complete
                if (!(this.Title == Context.ResourceProvider.GetString("SmartMVReport")) && !(this.Title == Context.ResourceProvider.GetString("MVReport")) && Context.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun == true)
                {
                    ProlinkMessageBox.Show(Context.ResourceProvider.GetString("MVCancelClickBeforeExport"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                    return;
                }
                else
                {
                    this.Close();
                }
            }

            // if sync is not complete 
            if (!this.Context.Device.IsStopSync && _MVDeviceInfo.IsOnlineSupported)
            {
               ProlinkMessageBox.Show(this.Context.Device.ResourceProvider.GetString("IDS_SYNCRONIZING_MSG"), this.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
               return;
            }

            this.Close();
        }

        /// <summary>
        /// Sets the process working directory back to `ProLinkPath.ApplicationPath`. A failure is
        /// logged and ignored, so navigation continues either way.
        /// </summary>
        private void ResetApplicationPath()
        {
            try
            {
                Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath); 
            }
            catch (Exception ex)
            {
                this.log.Error(ex.Message); 
            }
        }

        #region Event Handlers
        /// <summary>
        /// Every close path reaches this handler, including the title-bar button and `Close()`
        /// calls from page handlers. When `Context.Device` is null, the exported and baseline-run
        /// checks are skipped and only `PrepareToClose` decides.
        /// </summary>
        private void MVLiteWizard_Closing(object sender, CancelEventArgs e)
        {
            if (this.Context.Device != null)
            {
                // if csv file is generated on the 8th page then don't close the meter verification wizard
                if (this.Context.Device.MVFieldBaseLineRun.ISMVExported)
                {
                    e.Cancel = true;
                    return;
                }

                // if on startpage or on end page then close the meter verification wizard
                if (this._StartPage != null && this._StartPage.btnNextStartPage.IsEnabled)
                {
                    // if the meter verification is not complete
                    if (!(this.Title == Context.ResourceProvider.GetString("SmartMVReport")) && !(this.Title == Context.ResourceProvider.GetString("MVReport")) && Context.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun == true)
                    {
                        ProlinkMessageBox.Show(Context.ResourceProvider.GetString("MVCancelClickBeforeExport"), Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                        e.Cancel = true;
                        return;

                    }
                }
            }


            if (this.PrepareToClose())
            {

                // (don't remove this line for TRAC 2240)
                if (this._TestResultPage != null)
                {
                    // The result and report pages are closed before the baseline flag is cleared
                    // and the start page's subscription and the customer page's sync are stopped.
                    this._TestResultPage.Close();
                }

                if (this._MvReport != null)
                {
                    this._MvReport.Close();
                }

                // if MV fails to start, ISMVFieldBaseLineRun was true so to enable 
                // sensor/reset PV amp/temp it is being set to false
                if (this.Context.Device != null)
                {
                    this.Context.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = false;
                }

                _StartPage.RemoveSubscription();
                _CustomerInfoPage.StopSyncProcess();
            }
            else
            {
                // Cancelling here leaves every page and subscription untouched, so the user can
                // keep working.
                e.Cancel = true;
            }

        }

        private void WindowClose(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region IProLinkControl Members

        public IUnityContainer Container
        {
            get;
            set;
        }

        public IEventAggregator EventAggregator
        {
            get;
            set;
        }

        void IProLinkControl.Close()
        {
            this.Close();
        }

        public void OnCultureChanged(string culture)
        {

        }

        #endregion

        #region IWidget

        void IWidget.Close()
        {
            this.Close();
        }

        #endregion

        #region IProLinkControlEx Members

        public event RequestCloseWidgetDelegate RequestCloseWidget;

        public bool EnableCloseWidget
        {
            get;
            set;
        }

        public void OnRequestCloseDeviceWidget()
        {
        }

        #endregion

        /// <summary>
        /// Checks run in order and the first refusal returns false. First, a database sync still
        /// running on the customer page refuses, but only when the device is online-supported. Then
        /// the start page decides via `VerifyAndAbortMVIfRunning` and `InformUserWhileSavingToDB`.
        /// `_CustomerInfoPage` and `_StartPage` are used unchecked, so `Initialize` must have run.
        /// </summary>
        public bool PrepareToClose()
        {
            if (_CustomerInfoPage.IsDBSynching && _MVDeviceInfo.IsOnlineSupported)
            {
                MessageBoxResults result = ProlinkMessageBox.Show(this.Context.Device.ResourceProvider.GetString("IDS_SYNCRONIZING_MSG"), this.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);

                return false;
            }

            //if stop button is not clicked and if MV is running then throw a message and abort
            if (!_StartPage.VerifyAndAbortMVIfRunning())
            {
                return false;
            }

            // if MV test is in progress then on cancel click inform user to finish/abort test
            if (!this._StartPage.InformUserWhileSavingToDB())
            {
                return false;
            }

            return true;
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            // While the customer page is syncing on an online-supported device, the user is asked
            // whether to finish. Either `Yes` or `Affirmative` moves to the start page and stops
            // the sync; any other answer stays on the customer page. Without a sync, the start
            // page is shown directly.
            if (_CustomerInfoPage.IsDBSynching && _MVDeviceInfo.IsOnlineSupported)
            {
                MessageBoxResults result = ProlinkMessageBox.Show(this.Context.Device.ResourceProvider.GetString("DoYouWantToFinish"), this.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Question);

                // User wants to finish the process
                if (result == MessageBoxResults.Yes || result == MessageBoxResults.Affirmative)
                {
                    this.Navigate(this._StartPage);
                    _CustomerInfoPage.StopSyncProcess();
                }
            }
            else {
                this.Navigate(this._StartPage);
            }

            // `Title` and `oldtitle` are set here whichever branch above ran.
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

        #region IWidget Members

        public bool IsItSafeToClose(ref string status)
        {
            // Always true; closing is actually gated in `MVLiteWizard_Closing` and
            // `PrepareToClose`.
            return true;
        }

        #endregion

        #region IWidget Members

        public void HideWidget()
        {
        }

        public void ShowWidget()
        {
        }
        #endregion

        # region IDisposable members
        /// <summary>
        /// Forwards to `Dispose(true)`.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Clears the references this window holds so the device, context and container can be
        /// released. It does not close the window or detach the page handlers, and later use of
        /// `Context` after this would fail.
        /// </summary>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                this.DeviceWidget = null;
                this.Context = null;
                this.Definition = null;
                this._MVDeviceInfo = null;
                this.Container = null;
                this.EventAggregator = null;
            }
        }

        #endregion
    }
}
