/*
 * Shows one MV start page inside a navigation window for the device in `Context`, and guards the
 * window's closing. `Initialize` must run after `Context` is set and before the window loads,
 * because it builds the shared `MVDeviceData` and the `_StartPage` that the `Loaded` handler
 * navigates to. Every route to closing (the page's Cancel button, `Close()`, or either interface
 * `Close`) passes through `MVWizard_Closing`. That handler asks `PrepareToClose` first and cancels
 * the close if any check refuses. Only when all checks pass does it clear the device's
 * baseline-run flag and drop the start page's subscription.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Unity;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Client;
using ProLink.Controls;
using System.Windows;
using ProLink.UI;
using Microsoft.Practices.Composite.Events;
using System.ComponentModel;
using ProLink.MessageBox;
using NLog;
using System.Windows.Media;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for MVBasicWizard.xaml
    /// </summary>
    public partial class MVBasicWizard : System.Windows.Navigation.NavigationWindow, IProLinkControl, IDisposable, IProLinkControlEx, ILocalizable, IWidget, INotifyPropertyChanged
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private MVStartPage _StartPage;
        private string _Oldtitle;
        private MVDeviceData _MVDeviceInfo;

        /// <summary>
        /// Raises `PropertyChanged` with the given name; an exception thrown by a handler is logged
        /// and swallowed, so a failing subscriber never propagates into the caller.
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
                this.log.Error("MVBasicWizard.xaml.cs :: MVBasicWizard : OnPropertyChanged() - " + e.Message);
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
                // Returns false when no `DeviceWidget` is attached, which avoids dereferencing a
                // null widget.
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
                // Always reports dirty, while `Save` has nothing to write and always succeeds.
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
        /// Only the container is stored here; `Context` and `DeviceWidget` are assigned later by
        /// the host, so page construction waits for `Initialize`.
        /// </summary>
        public MVBasicWizard(IUnityContainer unityContainer)
        {
            InitializeComponent();
            try
            {
                // A missing or wrongly typed resource leaves the icon null or is logged, so the
                // window is still constructed either way.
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
        /// Requires `Context.Device` to be set. The start page is the only page here, so its Back
        /// and Next buttons are collapsed, and its Cancel button simply closes the window and
        /// relies on the closing checks. Handlers are attached on each call, so calling this twice
        /// would attach every handler twice.
        /// </summary>
        public void Initialize()
        {
            _MVDeviceInfo = new MVDeviceData(this.Context.Device);

            _StartPage = new MVStartPage(this.Container, this.Context, false, true,_MVDeviceInfo);
            _StartPage.btnBackStartPage.Visibility = Visibility.Collapsed;
            _StartPage.btnNextStartPage.Visibility = Visibility.Collapsed;
            _StartPage.btnCanelStartPage.Click += this.WindowClose;

            this.Loaded += MVBasicWizard_Loaded;
            this.Closing += MVWizard_Closing;
        }

        private void MVBasicWizard_Loaded(object sender, RoutedEventArgs e)
        {
            // The title is chosen after navigating: `IsOnlineSupported` picks the "SmartMVStart"
            // resource string, otherwise "MVStart".
            this.Navigate(_StartPage);

            if (_MVDeviceInfo.IsOnlineSupported)
            {
                this.Title = Context.ResourceProvider.GetString("SmartMVStart");
            }
            else
            {
                this.Title = Context.ResourceProvider.GetString("MVStart");
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Restores the title saved in `_Oldtitle` before stepping back in the navigation
            // journal.
            this.Title = _Oldtitle;
            this.GoBack();
        }

        public void MVWizard_Closing(object sender, CancelEventArgs e)
        {
            if (this.PrepareToClose())
            {
                if (_StartPage != null)
                {
                    // if MV fails to start, ISMVFieldBaseLineRun was true so to enable 
                    // sensor/reset PV amp/temp it is being set to false
                    if (this.Context.Device != null)
                    {
                        this.Context.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = false;
                    }

                    // Runs only after every `PrepareToClose` check has passed, so a cancelled
                    // close leaves the page's subscription live.
                    _StartPage.RemoveSubscription();
                }
            }
            else
            {
                // Setting `Cancel` keeps the window open after a check refuses.
                e.Cancel = true;
            }
        }

        public void WindowClose(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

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
            // Routes the interface call to `Window.Close`, so it goes through the same `Closing`
            // checks as a user close.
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
        /// Checks run in order and the first refusal returns false. A device still synchronising
        /// (`IsStopSync` false) gets a message; then the start page may refuse via `SyncContinued`,
        /// `VerifyAndAbortMVIfRunning` or `InformUserWhileSavingToDB`. `_StartPage` is used without
        /// a null check, so `Initialize` must have run.
        /// </summary>
        public bool PrepareToClose()
        {
            if (!this.Context.Device.IsStopSync)
            {
                MessageBoxResults result = ProlinkMessageBox.Show(this.Context.Device.ResourceProvider.GetString("IDS_SYNCRONIZING_MSG"), this.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);

                return false;
            }

            if (_StartPage.SyncContinued())
            {
                return false;
            }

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

        #region IWidget Members

        public bool IsItSafeToClose(ref string status)
        {
            // Always true; the real gating for this window happens in `PrepareToClose` during
            // `Closing`.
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

        public void Dispose()
        {
        }
    }
}
