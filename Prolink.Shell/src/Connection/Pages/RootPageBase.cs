/*
 * Acts as the master-detail root bound to MasterViewModels. When the binding context changes, it
 * installs the master page from the view model, chooses the drawer behaviour by device idiom, and
 * shows an empty detail page. Selecting a menu item puts that item's WorkArea in Detail.
 * IsSideMenuPresented is kept in step across MasterViewModels, this page's IsPresented and the
 * DeviceMainViewModel of the current work area. The back button closes popups first and otherwise
 * asks before exiting.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using AlertPopup.Popup.Services;
using Prolink.Shell.Connection.Controls;
using Prolink.Shell.Connection.Model;
using Prolink.Shell.Connection.VM;
using ProLink.Controls.ViewModel;
using ProLink.FileExplorer;
using ProLink.MessageBox;
using PLog;
using Xamarin.Forms;

namespace Prolink.Shell.Connection.Pages
{
    public class RootPageBase : CustomMasterDetailPage
    {
		private ILog _Log = PLog.LogManager.GetLogger("MasterViewModels");
        private MasterPageBase MasterPage;
        public MasterViewModels MasterViewModel { get; private set; }

        public static Action EmulateBackPressed;

        public RootPageBase()
        {
            
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // With no side menu items, subclasses are sent to the connection page by raising
            // NavigateToConnectionPage; the guard avoids setting it again while it is already
            // true.
            if (MasterViewModel != null && MasterViewModel.SideMenuItems.Count < 1 && !MasterViewModel.NavigateToConnectionPage)
            {
                MasterViewModel.NavigateToConnectionPage = true;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is MasterViewModels)
            {
                MasterViewModel = BindingContext as MasterViewModels;
                // This handler drives Detail and the drawer state from the view model.
                MasterViewModel.PropertyChanged += OnMasterViewModelPropertyChanged;

                MasterPage = MasterViewModel.GetMasterPage();
                MasterPage.Title = "Title";

                try
                {
                    // A failure here is only logged, so MasterBehavior and Detail are still set
                    // below.
                    Master = MasterPage;
                }
                catch (Exception ex)
                {
					_Log.Error("Exception: ", ex);
                }

                // Tablets get Popover; every other idiom gets SplitOnLandscape.
                MasterBehavior = Device.Idiom == TargetIdiom.Tablet ? MasterBehavior.Popover : MasterBehavior.SplitOnLandscape;
                // Placeholder until a menu item is selected and replaces it.
                Detail = new ContentPage();

                NavigationPage.SetHasNavigationBar(this, false);
            }
        }
		/// <summary>
		/// Set only after the user confirms exit; once it is true, back returns false and the
		/// platform handles the press.
		/// </summary>
		bool isExit;
        protected override bool OnBackButtonPressed()
        {

            var popupNav = PopupNavigation.Instance;
            if (popupNav?.PopupStack?.Count > 0)
            {
                popupNav?.PopupStack?.Last()?.SendBackButtonPressed();
                return true;
            }
            if (!isExit)
            {
                // PromptForExit is async void, so the press is consumed immediately while the
                // dialog is still showing.
                PromptForExit();
                return true;
            }
            
            return false;
        }

        async void PromptForExit()
        {
            var okCheck = await ProlinkMessageBox.Show("Do you want to Exit the App", "ProLink III", MessageBoxButtons.YesNo, MessageBoxImage.Information, false);

            if (okCheck == MessageBoxResults.Yes)
            {
                isExit = true;
                DependencyService.Get<IShare>().CloseApp();
            }
        }

        protected virtual void OnMasterViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MasterViewModel.SelectedMenuItem) && MasterViewModel.SelectedMenuItem != null)
            {
                // The selected item's page becomes the detail. If it is driven by a
                // DeviceMainViewModel, its side menu flag is watched so the work area can open or
                // close the drawer.
                Detail = MasterViewModel.SelectedMenuItem.WorkArea;

                if (MasterViewModel.SelectedMenuItem.WorkArea.BindingContext is DeviceMainViewModel deviceMainViewModel)
                {
                    deviceMainViewModel.PropertyChanged += OnDeviceMainViewModelPropertyChanged;
                }
                
            }
            else if (e.PropertyName == nameof(MasterViewModel.IsSideMenuPresented))
            {
                // Mirrors the view model flag onto the drawer.
                IsPresented = MasterViewModel.IsSideMenuPresented;
            }
        }

        void OnDeviceMainViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DeviceMainViewModel.IsSideMenuPresented))
            {
                if (sender is DeviceMainViewModel deviceMainViewModel)
                {
                    // Chain: work area flag, then MasterViewModel, then IsPresented through the
                    // handler above.
                    MasterViewModel.IsSideMenuPresented = deviceMainViewModel.IsSideMenuPresented;
                }
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(IsPresented))
            {
                // When the drawer opens or closes, for example by a swipe, the state is pushed
                // back to the current work area's view model.
                if (MasterViewModel.SelectedMenuItem?.WorkArea.BindingContext is DeviceMainViewModel deviceMainViewModel)
                {
                    deviceMainViewModel.IsSideMenuPresented = IsPresented;
                }
            }
        }
    }
}
