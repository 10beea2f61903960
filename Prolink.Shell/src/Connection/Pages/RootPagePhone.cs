/*
 * Phone root page with a fixed drawer width. It reacts to NavigateToConnectionPage by showing
 * PhoneConnectionPage modally inside a NavigationPage and by popping the modal when the flag turns
 * false. It also sets the bar text colour by which page is current.
 */
using System;
using System.ComponentModel;
using ProLink.Controls.ViewModel;
using Prolink.Shell.Connection.VM;
using Xamarin.Forms;
using ProLink.FileExplorer;
using ProLink.MessageBox;

namespace Prolink.Shell.Connection.Pages
{
    public class RootPagePhone : RootPageBase
    {
        public RootPagePhone()
        {
            DrawerWidth = 1500;
        }

        protected override async void OnMasterViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs the base handling of Detail and the drawer first.
            base.OnMasterViewModelPropertyChanged(sender, e);

            if (e.PropertyName == nameof(MasterViewModel.NavigateToConnectionPage))
            {
                if (MasterViewModel.NavigateToConnectionPage)
                {
                    var navigationPage = new NavigationPage(new PhoneConnectionPage(MasterViewModel)) { BarTextColor = Color.Black };
                    // This handler is separate from the base OnPropertyChanged override; it only
                    // listens to this navigation page.
                    navigationPage.PropertyChanged += OnPropertyChanged;
                    await Navigation.PushModalAsync(navigationPage);
                }
                else
                {
                    // Pops whichever modal is topmost, animated.
                    await Navigation.PopModalAsync(true);
                }
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NavigationPage.CurrentPage))
            {
                if (sender is NavigationPage navPageSender)
                {
                    // Black text for the connection page, white for any page pushed on top of it.
                    if (!(navPageSender.CurrentPage is PhoneConnectionPage))
                    {
                        navPageSender.BarTextColor = Color.White;
                    }
                    else
                    {
                        navPageSender.BarTextColor = Color.Black;
                    }
                }
            }
        }
    }
}
