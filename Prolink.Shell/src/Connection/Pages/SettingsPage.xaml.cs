/*
 * Shows a tabbed settings page for a device, with the toolbar placed at the bottom on Android. It
 * builds a SettingsViewModel from the container, the device and the connection flag. It keeps the
 * device and the flag so it can restart the device's subscriptions when the page is left while
 * connected. Hardware back presses go first to any open popup.
 */
using System;
using System.Linq;
using AlertPopup.Popup.Services;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls.Pages;
using ProLink.Infrastructure.Events;
using ProLink.Infrastructure.Globalization;
using ProLink.DeviceUI.VM;
using Prolink.Shell.Connection.Controls;
using Prolink.Shell.Connection.VM;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Prolink.Shell.Connection.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ExtendedTabbedPage
    {
        /// <summary>
        /// The flag is captured at construction and is not refreshed afterwards.
        /// </summary>
        bool isDeviceConnected;
        ClientNDDADevice devices;
        
        public SettingsPage(IProLinkContainer container, ClientNDDADevice device, bool isDeviceConnected)
        {
            devices = device;
            this.isDeviceConnected = isDeviceConnected;
            InitializeComponent();
            BindingContext = new SettingsViewModel(container, device, isDeviceConnected);
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetToolbarPlacement(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
        }

        public void OnBackButtonClicked(object sender, EventArgs e)
        {
            var svm = BindingContext as SettingsViewModel;
            if (svm != null)
            {
                // On the file explorer tab, back steps through the explorer via its command
                // instead of leaving the page.
                if (CurrentPage is ProLinkFileExplorer)
                {
                    svm.FileExplorerVM.BackButtonCommand.Execute(null);
                }
                else
                {
                    if (isDeviceConnected)
                        devices.StartAllSubscription();
                    
                    Navigation.PopAsync();
                }
            }
        }
        protected override bool OnBackButtonPressed()
        {
            var popupNavigation = PopupNavigation.Instance;
            // While a popup is open, the topmost one receives the press and the page reports it
            // handled, so no navigation happens.
            if (popupNavigation != null && popupNavigation.PopupStack != null && popupNavigation.PopupStack.Count > 0)
            {
                popupNavigation.PopupStack.Last().SendBackButtonPressed();
                return true;
            }
            else
            {
                var handled = base.OnBackButtonPressed();
                // Subscriptions restart only when the default handling lets the back navigation
                // proceed.
                if (!handled && isDeviceConnected)
                    devices.StartAllSubscription();
                return handled;
            }
        }
    }
}
