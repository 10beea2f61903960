/*
 * Runs a two-page field reference point wizard. It holds the pages in an observable list and
 * tracks the current page through SelectedIndex and SelectedView. Initilize must run first: it
 * stores the device context and builds the first page, then the phone or tablet second page.
 * NavigateToNext and NavigateTopPrevious move the index within the list. OnCancel asks
 * IsPooupClose whether to exit; that choice depends on whether a reference point run is active and
 * on its result, and can abort the run on the device. Close then tells the pages they are
 * disappearing and raises Closed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using ProLink.Core.UI;
using ProLink.Core;
using ProLink.MessageBox;
using System.Threading.Tasks;
using System;
using MeterVerification.FRP;
using PLog;
using ProLink.Core.Client;
using ProLink.Core.IntegratedAlertSystems;
using ProLink.Core.Interfaces;
using ProLink.Utilities;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// The pages receive this instance and call back into it for navigation and cancel.
    /// </summary>
    public class FRPWizardViewModel : BaseViewModel, IFRPWizardVM
    {
        /// <summary>
        /// The resource provider.
        /// </summary>
        public IResourceProvider ResourceProvider { get; set; }

        /// <summary>
        /// pLog
        /// </summary>
        private readonly ILog _Log = LogManager.GetLogger(typeof(MVTestResult));

        /// <summary>
        /// Result text for a run stopped by the user; it is both compared with and written to the
        /// device's FRPResult.
        /// </summary>
        private const string MANUALABORT = "ManualAbort";
        /// <summary>
        /// Stays -1 (no page) until the first AddView selects index 0.
        /// </summary>
        private int _SelectedIndex = -1;
        private ObservableCollection<View> _InitiatedViews = new ObservableCollection<View>();
        /// <summary>
        /// Set while a close prompt is pending. A cancel that arrives during the prompt then does
        /// not open a second one; OnCancel clears it afterwards.
        /// </summary>
        private bool _IsCloseBtnClicked = false;

        private bool _IsLoading;

        private View _SelectedView;

        private string _Title = string.Empty;

        /// <summary>
        /// Set by the second page's constructor, not by this class.
        /// </summary>
        private MVFRPPageViewModel _MVFRPPageViewModel;

        public ClientNDDADevice Device { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether  is loading.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _IsLoading;
            }
            set
            {
                _IsLoading = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the selected view.
        /// </summary>
        public View SelectedView
        {
            get { return _SelectedView; }
            set
            {
                // Null and the current view are ignored, so re-selecting a page raises no change
                // notification.
                if (value == null
                    || value == _SelectedView)
                {
                    return;
                }

                _SelectedView = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the selected index.
        /// </summary>
        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            set
            {
                // The index must lie within InitiatedViews, or the lookup below throws. For
                // example, with two views, 1 selects the second page.
                _SelectedIndex = value;
                OnPropertyChanged();
                SelectedView = InitiatedViews[_SelectedIndex];
            }
        }
        /// <summary>
        /// Gets or sets the initiated views.
        /// </summary>
        public ObservableCollection<View> InitiatedViews
        {
            get { return _InitiatedViews; }
            set
            {
                _InitiatedViews = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets  property.
        /// </summary>
        public bool WithoutFRPbtnCLick { get; set; }
        /// <summary>
        /// Gets or sets the include if collection.
        /// </summary>
        public List<string> IncludeIfCollection { get; set; }
        /// <summary>
        /// Gets or sets the mv field reference point.
        /// </summary>
        public MVFRPPageViewModel MVFRPPageViewModel
        {
            get { return _MVFRPPageViewModel; }
            set
            {
                _MVFRPPageViewModel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set
            {
                _Title = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Closed
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        public IDeviceContext Context { get; set; }

        /// <summary>
        /// Gets or sets the container.
        /// </summary>
        public IProLinkContainer Container { get; set; }

        /// <summary>
        /// Creates the view model with the specified container.
        /// </summary>
        public FRPWizardViewModel(IProLinkContainer container)
        {
            // Context and Device stay unset until Initilize is called.
            Container = container;
        }

        /// <summary>
        /// Initilize the specified context.
        /// </summary>
        /// <param name="context">Context.</param>
        public virtual void Initilize(IDeviceContext context)
        {
            // Context and ResourceProvider are set before the pages are built, because their
            // constructors are given this view model.
            Context = context;
            Device = Context.Device;
            ResourceProvider = Context.ResourceProvider;
            // A fresh collection lets the first AddView below select index 0 again when Initilize
            // runs more than once.
            InitiatedViews = new ObservableCollection<View>();

            Title = Context.ResourceProvider.GetString("SMVFieldReferencePoint");

            var view1 = new FRPFirstPageTab(this);
            AddView(view1);
            
            // The second page is added after this line, inside its own try block.
            IsLoading = false;

            // UI Initilizations that are device type specific
            InitializeNavigationViews();
        }

        /// <summary>
        /// Add Views to the Navigation
        /// </summary>
        /// <param name="view"></param>
        public void AddView(View view)
        {
            // Each page is stretched to fill the vertical space of the wizard host.
            view.VerticalOptions = LayoutOptions.FillAndExpand;
            InitiatedViews.Add(view);


            // Only the first page added is selected automatically; later pages are reached through
            // NavigateToNext.
            if (InitiatedViews.Count == 1)
            {
                SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Initialize views based on the screen type.
        /// </summary>
        private void InitializeNavigationViews()
        {
            try
            {
                // Phones get the phone layout of the second page and every other idiom gets the
                // tablet layout.
                if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
                {
                    var view2 = new FRPSecondPagePhone(this);
                    AddView(view2);
                }
                else
                {
                    var view2 = new FRPSecondPageTab(this);
                    AddView(view2);
                }

            }
            catch (Exception ex)
            {
                // Only the message is logged, and the wizard keeps only its first page.
                _Log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Navigates to the next screen.
        /// </summary>
        public void NavigateToNext()
        {
            // Stops at the last page: with two pages and index 1, the index stays 1.
            if (SelectedIndex < InitiatedViews.Count-1)
            {
                SelectedIndex += 1;
            }
            IsLoading = false;
        }

        /// <summary>
        /// Navigate to previous method
        /// </summary>
        public void NavigateTopPrevious()
        {
            // Stops at the first page, so index 0 never goes to -1.
            if (SelectedIndex > 0)
            {
                SelectedIndex -= 1;
            }
        }

        /// <summary>
        /// When it is completed, raise this method.
        /// </summary>
        public void OnFinished()
        {
        }

        /// <summary>
        /// On Cancel button clicked methods
        /// </summary>
        public async void OnCancel()
        {
            // A click made while a prompt is pending skips the prompt and only resets the flag.
            if (!_IsCloseBtnClicked)
            {
                var result = await IsPooupClose();
                if (result)
                {
                    Close();
                }
            }
            _IsCloseBtnClicked = false;
        }

        /// <summary>
        /// Notifies the views that they disappear and raises Closed.
        /// </summary>
        public void Close()
        {
            // Only pages that implement IMVInterface are notified; the others are skipped.
            foreach (ContentView item in InitiatedViews)
            {
                var pageToDispose = item as IMVInterface;
                pageToDispose?.OnDisappearing();
            }
            Closed?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// Is pooup close
        /// </summary>
        public async Task<bool> IsPooupClose()
        {
            // Returns true to close the wizard and false to keep it open. Every path that asks the
            // user first shows the general exit question.
            bool isExit = true;
            string message = Context.ResourceProvider.GetString("ExitWarningMessage");
            // Closing has been allowed ahead of time, so no prompts are shown.
            if (WithoutFRPbtnCLick)
            {
                return true;
            }
            WithoutFRPbtnCLick = false;
            // No run is active: a stored "Pass" closes at once. Otherwise the user confirms and
            // then sees a warning.
            if (Context.Device.MVFieldReferencePoint.IsMVFieldReferencePoint == false)
            {
                if (Context.Device.MVFieldReferencePoint.FRPResult == "Pass")
                {
                    isExit = true;
                    return isExit;
                }
                string warningMessage;
                // The warning text depends on the current page and on whether the reset feature is
                // enabled.
                if (SelectedView is FRPFirstPageTab)
                {
                    warningMessage = Context.Device.IsFeatureEnabled("IsFRPSuccess") ? Context.ResourceProvider.GetString("ResetFirstExitWarnMessage") : Context.ResourceProvider.GetString("FirstExitWarnMessage");
                }
                else
                {
                    warningMessage = Context.Device.IsFeatureEnabled("IsFRPSuccess") ? Context.ResourceProvider.GetString("FirstExitWarnMessage") : Context.ResourceProvider.GetString("SecondExitWarnMessage");
                }

                _IsCloseBtnClicked = true;
                var result = await ProlinkMessageBox.Show(message, Context.ResourceProvider.GetString("SMVFieldReferencePoint"), MessageBoxButtons.YesNo, MessageBoxImage.Question);
                // Closing the dialog without choosing counts the same as No.
                if (result == MessageBoxResults.No || result == MessageBoxResults.Cancel)
                {
                    isExit = false;
                }
                else
                {
                    var res = await ProlinkMessageBox.Show(warningMessage, Context.ResourceProvider.GetString("SMVFieldReferencePoint"), MessageBoxButtons.OK, MessageBoxImage.Information);
                    isExit = true;
                }
            }
            else if (Context.Device.MVFieldReferencePoint.IsMVFieldReferencePoint == true)
            {
                var frpMessage = string.Empty;
                switch (Context.Device.MVFieldReferencePoint.FRPResult)
                {
                    case "Pass":
                        frpMessage = Context.Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess == true ? Context.Device.ResourceProvider.GetString("ResetFRPSuccessMessage") : Context.Device.ResourceProvider.GetString("FRPSuccessMessage");
                        break;
                    case MANUALABORT:
                        Context.Device.MVFieldReferencePoint.FRPResult = MANUALABORT;
                        frpMessage = Context.Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess == true ? Context.Device.ResourceProvider.GetString("FRPAbortedMessage") : Context.Device.ResourceProvider.GetString("FirstAbortedMessage");
                        break;
                    case "Fail":
                    case "DeviceAbort":
                        frpMessage = Context.Device.ResourceProvider.GetString("FRPFailedMessage");
                        break;
                    default:
                        break;
                }

                // An empty result or a manual abort means the run has no final result yet, so
                // exiting must be confirmed and ends by aborting the run.
                if (Context.Device.MVFieldReferencePoint.FRPResult == string.Empty || Context.Device.MVFieldReferencePoint.FRPResult == MANUALABORT)
                {
                    _IsCloseBtnClicked = true;
                    var result = await ProlinkMessageBox.Show(message,
                        Context.ResourceProvider.GetString("SMVFieldReferencePoint"),
                        MessageBoxButtons.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResults.No || result == MessageBoxResults.Cancel)
                    {
                        isExit = false;
                    }
                    else
                    {
                        _IsCloseBtnClicked = true;
                        // The device is written before the local state is changed, so the device
                        // is told about the abort first.
                        Context.Device.Write("EnableFCFVerification", 5);
                        Context.Device.MVFieldReferencePoint.FRPResult = MANUALABORT;
                        frpMessage = Context.Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess == true ? Context.Device.ResourceProvider.GetString("FRPAbortedMessage") : Context.Device.ResourceProvider.GetString("FirstAbortedMessage");
                        await ProlinkMessageBox.Show(frpMessage,
                         Context.ResourceProvider.GetString("SMVFieldReferencePoint"),
                         MessageBoxButtons.OK, MessageBoxImage.Information);
                        // Both flags are cleared so that a later close request takes the
                        // no-active-run path.
                        Context.Device.MVFieldReferencePoint.IsMVFieldReferencePoint = false;
                        Context.Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess = false;
                        isExit = true;
                    }
                }
                else
                {
                    // A final result ("Pass", "Fail" or "DeviceAbort") is shown and the flags are
                    // cleared. The wizard still stays open, and the next close request takes the
                    // no-active-run path.
                    await ProlinkMessageBox.Show(frpMessage.ToString(),
                        Context.ResourceProvider.GetString("SMVFieldReferencePoint"),
                        MessageBoxButtons.OK, MessageBoxImage.Information);
                    Context.Device.MVFieldReferencePoint.IsMVFieldReferencePoint = false;
                    Context.Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess = false;
                    isExit = false;
                }
            }
            return isExit;

        }
    }
}
