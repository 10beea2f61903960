using Unity;
using NLog;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.MessageBox;
using ProLink.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for FRPWizard.xaml
    /// </summary>
    public partial class FRPWizard : IWidget, IDisposable
    {
        #region Private Fields

        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private FRPFirstPage _FRPFirstPage;
        private FRPSecondPage _FRPSecondPage;
        /// <summary>
        /// Set by RunWithoutFRP_Click before it closes the window so that PrepareToClose allows the
        /// close without prompts or device checks.
        /// </summary>
        public bool _WithoutFRPbtnCLick;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FRPWizard"/> class.
        /// </summary>
        /// <param name="unityContainer">The unity container.</param>
        public FRPWizard(IUnityContainer unityContainer)
        {
            InitializeComponent();
            Container = unityContainer;
            try
            {
                // FindResource throws when the key is missing; the failure is only logged, and the
                // wizard opens without an icon.
                Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource;
            }
            catch (Exception ex)
            {
            log.Error<Exception>("Meter verification wizard initialization error", ex);
            }

            IncludeIfCollection = new List<string>();
        }

        #endregion Public Constructors

        #region Public Events

        /// <summary>
        /// occurs when a widget has been closed outside of the close widget call (e.g. user pressed the
        ///  cancel button instead of the close button)
        /// </summary>
        public event RequestCloseWidgetDelegate RequestCloseWidget;

        /// <summary>
        /// Occurs when widget closed.
        /// </summary>
        public event WidgetClosedDelegate WidgetClosed;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Gets or sets the control definition
        /// </summary>
        /// <value>The definition.</value>
        public ControlDefinition Definition { get; set; }

        /// <summary>
        /// Gets or sets the device widget.
        /// </summary>
        public ProLink.Core.Client.IDeviceWidget DeviceWidget { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether enable close widget.
        /// </summary>
        public bool EnableCloseWidget { get; set; }

        /// <summary>
        /// Gets or sets the device context.
        /// </summary>
        public IDeviceContext Context { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether enabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether visible.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Gets or sets IncludeIfCollection.
        /// </summary>
        public List<string> IncludeIfCollection { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether visible.
        /// </summary>
        public bool HideorShowVisibility { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Gets the widget header.
        /// </summary>
        /// <returns></returns>
        public virtual object GetWidgetHeader()
        {
            return string.Empty;
        }

        /// <summary>
        /// Activates the widget.
        /// </summary>
        public virtual void ActivateWidget()
        {
        }

        /// <summary>
        /// Deactivates the widget.
        /// </summary>
        public virtual void DeactivateWidget()
        {
        }

        ///<summary>
        ///Whether the screen is open for the active device or not.
        ///</summary>
        public bool IsWidgetSubscriptionActive
        {
            // False until Initialize has created DeviceWidget.
            get { return DeviceWidget != null && DeviceWidget.WidgetSubscription.IsActive; }
        }

        /// <summary>
        /// Occurs when a wizard wants to cancel changes.
        /// </summary>
        public void CancelChanges()
        {
        }

        /// <summary>
        /// Occurs when a wizards saves changes of some sort.
        /// </summary>
        public bool Save()
        {
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is dirty.
        /// </summary>
        /// <value><c>true</c> if this instance is dirty; otherwise, <c>false</c>.</value>
        public bool IsDirty
        {
            get { return true; }
        }
        #endregion Public Methods

        #region Private Methods

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnNextTestPage_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MVWizard_Closing(object sender, CancelEventArgs e)
        {
            // A false result cancels the close; the second page's subscription is removed only
            // when the window really closes.
            if (PrepareToClose())
            {
                if (_FRPSecondPage != null)
                    _FRPSecondPage.RemoveSubscription();
            }
            else
                e.Cancel = true;
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            GoBack();
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            Navigate(_FRPSecondPage);
        }

        private void RunWithoutFRP_Click(object sender, RoutedEventArgs e)
        {
            // Both flags must be set before Close, because Close raises Closing synchronously and
            // PrepareToClose checks _WithoutFRPbtnCLick first.
            _WithoutFRPbtnCLick = true;
            Context.Device.WithoutSMVButtonClick = true;
            Close();
            // Full wizard when meter verification is licensed, or for a legacy FRP device with the
            // coil or MeterVerify feature; every other case gets the basic wizard, shown modally
            // after this window has closed.
            if (Context.Device.IsFeatureEnabled("IsMeterVerificationFeatureLicensed") || (Context.Device.IsFRPLegacyDevice && (Context.Device.IsFeatureEnabled("IsMeterVerificationCoilEnabled") || Context.Device.IsFeatureEnabled("MeterVerify"))))
            {
                MVWizard mVWizard = new MVWizard(Container) { Context = Context };
                mVWizard.Initialize();
                mVWizard.ShowDialog();
            }
            else
            {
                MVBasicWizard mVBasicWizard = new MVBasicWizard(Container) { Context = Context };
                mVBasicWizard.Initialize();
                mVBasicWizard.ShowDialog();
            }
        }

        private void MVWizard_Loaded(object sender, RoutedEventArgs e)
        {
            // Initialize must have run before the window loads, or the page navigated to is null.
            Navigate(_FRPFirstPage);
        }

        /// <summary>
        /// Requires Context and Container to be set first. Builds both pages once, so navigating
        /// back and forth reuses the same instances, and hooks Loaded, so it must be called before
        /// the window is shown.
        /// </summary>
        public void Initialize()
        {
            DeviceWidget = new DeviceWidget(Context);
            DeviceWidget.Definition = Definition as WidgetDefinition;
            DeviceWidget.Device = Context.Device;
            DeviceWidget.Widget = this;
            // Get user controls
            _FRPFirstPage = new FRPFirstPage(Container, Context.Device, Context);
            _FRPSecondPage = new FRPSecondPage(Container, Context);

            // Set up events
            _FRPFirstPage.btnNext.Click += Next_Click;
            _FRPFirstPage.btnRunWithoutFRP.Click += RunWithoutFRP_Click;
            _FRPFirstPage.btnCancel.Click += btnCancel_Click;
            _FRPSecondPage.btnBackStartPage.Click += btnBack_Click;
            _FRPSecondPage.btnCanelStartPage.Click += btnCancel_Click;

            Title = Context.ResourceProvider.GetString("SMVFieldReferencePoint");

            Loaded += MVWizard_Loaded;
            Closing += MVWizard_Closing;
        }

        /// <summary>
        /// Sets the container that should be used for resolving dependencies.
        /// </summary>
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Called when the culture changes.
        /// </summary>
        /// <param name="culture">The culture that was changed to.</param>
        public void OnCultureChanged(string culture)
        {
        }

        public void OnRequestCloseDeviceWidget()
        {
        }

        void IWidget.Close()
        {
            this.Close();
        }

        /// <summary>
        /// Returns whether the window may close, asking the user and, on a confirmed abort during a
        /// run, writing the abort to the device. With no run in progress a Pass result closes
        /// silently; anything else asks first.
        /// </summary>
        public bool PrepareToClose()
        {
            bool trueorfalse = false;
            string exitMessage = Context.ResourceProvider.GetString("ExitWarningMessage");
            if (_WithoutFRPbtnCLick)
                return true;
            else
                _WithoutFRPbtnCLick = false;

            if (!Context.Device.MVFieldReferencePoint.IsMVFieldReferencePoint)
            {
                if (Context.Device.MVFieldReferencePoint.FRPResult == "Pass")
                {
                    trueorfalse = true;
                }
                else
                {
                    string exitMessageWarn = string.Empty;
                    //if the Reset FRP :Start_FRP window/page is up.
                    if (this.Content.ToString() == "ProLink.DeviceUI.FRPFirstPage")
                    {
                        // In reset mode the first page uses the reset wording and the second page
                        // reuses the first page's warning.
                        exitMessageWarn = Context.Device.IsFeatureEnabled("IsFRPSuccess") == true ? Context.ResourceProvider.GetString("ResetFirstExitWarnMessage") : Context.ResourceProvider.GetString("FirstExitWarnMessage");
                    }
                    if (this.Content.ToString() == "ProLink.DeviceUI.FRPSecondPage")  //if the Second B:Start_FRP window/page is up. 
                    {
                        exitMessageWarn = Context.Device.IsFeatureEnabled("IsFRPSuccess") == true ? Context.ResourceProvider.GetString("FirstExitWarnMessage") : Context.ResourceProvider.GetString("SecondExitWarnMessage");
                    }                    
                    // The generic exit question comes first; the page-specific warning follows
                    // only after Yes. No and Cancel both keep the window open.
                    MessageBoxResults result = ProlinkMessageBox.Show(exitMessage, Context.ResourceProvider.GetString("SMVFieldReferencePoint"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
                    if (result == MessageBoxResults.No || result == MessageBoxResults.Cancel)
                    {
                        trueorfalse = false; //Do not close
                    }
                    else
                    {
                        ProlinkMessageBox.Show(exitMessageWarn, Context.ResourceProvider.GetString("SMVFieldReferencePoint"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                        trueorfalse = true; //close
                    }
                }
            }
            else if (Context.Device.MVFieldReferencePoint.IsMVFieldReferencePoint)
            {
                string finalMessage = string.Empty;
                switch (Context.Device.MVFieldReferencePoint.FRPResult)
                {
                    case "Pass":
                        // IsMVFieldReferencePointSuccess selects the reset wording here: false
                        // gives FRPSuccessMessage, true ResetFRPSuccessMessage.
                        finalMessage = !Context.Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess ? Context.Device.ResourceProvider.GetString("FRPSuccessMessage") : Context.Device.ResourceProvider.GetString("ResetFRPSuccessMessage");
                        break;
                    case "ManualAbort":
                        Context.Device.MVFieldReferencePoint.FRPResult = "ManualAbort";
                        finalMessage = Context.Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess ? Context.Device.ResourceProvider.GetString("FRPAbortedMessage") : Context.Device.ResourceProvider.GetString("FirstAbortedMessage");
                        break;
                    case "Fail":
                    case "DeviceAbort":
                        finalMessage = Context.Device.ResourceProvider.GetString("FRPFailedMessage");
                        break;
                }
                // An empty result is not matched by the switch and, like ManualAbort, needs
                // confirmation; the message chosen above is replaced after Yes.
                if (Context.Device.MVFieldReferencePoint.FRPResult == string.Empty || Context.Device.MVFieldReferencePoint.FRPResult == "ManualAbort")
                {
                    MessageBoxResults result = ProlinkMessageBox.Show(exitMessage, Context.ResourceProvider.GetString("SMVFieldReferencePoint"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation);
                    if (result == MessageBoxResults.No || result == MessageBoxResults.Cancel)
                    {
                        trueorfalse = false; //Do not close
                    }
                    else
                    {
                        // The abort reaches the device only after the user confirms, and before
                        // the flags below are cleared.
                        Context.Device.Write("EnableFCFVerification", 5); //EFCFV_Abort = 5
                        Context.Device.MVFieldReferencePoint.FRPResult = "ManualAbort";
                        finalMessage = !Context.Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess ? Context.Device.ResourceProvider.GetString("FirstAbortedMessage") : Context.Device.ResourceProvider.GetString("FRPAbortedMessage");
                        ProlinkMessageBox.Show(finalMessage, Context.ResourceProvider.GetString("SMVFieldReferencePoint"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                        // Clearing both flags routes any later close attempt through the first
                        // branch.
                        Context.Device.MVFieldReferencePoint.IsMVFieldReferencePoint = false;
                        Context.Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess = false;
                        trueorfalse = true; //close
                    }
                }
                else
                {
                    ProlinkMessageBox.Show(finalMessage, Context.ResourceProvider.GetString("SMVFieldReferencePoint"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                    Context.Device.MVFieldReferencePoint.IsMVFieldReferencePoint = false;
                    Context.Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess = false;
                    // The window stays open after the final message. Example: after Pass the flags
                    // are now false, so the next close attempt takes the first branch and closes
                    // without a prompt; after Fail or DeviceAbort it asks again.
                    trueorfalse = false;
                }
            }
            return trueorfalse;
        }

        public bool IsItSafeToClose(ref string status)
        {
            return true;
        }

        public void HideWidget()
        {
        }

        public void ShowWidget()
        {
            
        }

        public void Dispose()
        {
        }
    
        #endregion Private Methods
    }
}
