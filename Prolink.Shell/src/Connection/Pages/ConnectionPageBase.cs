/*
 * Tracks device orientation into the shared MasterViewModels, decides what the hardware back
 * button does, and reports location and Wi-Fi state for the connection pages. The constructor sets
 * IsPortrait once. OnAppearing subscribes to orientation changes and OnDisappearing unsubscribes,
 * so the page follows rotation only while it is visible. A back press is swallowed while
 * connecting; otherwise it goes to the top popup, then to default navigation when side menu items
 * exist, and otherwise closes the app. WifiStatusCheck first asks for GPS to be enabled, then
 * writes either a permission prompt or the current network name into DeviceConnectionVM.SSID.
 */
using System;
using System.Linq;
using System.Text;
using PLog;
using ProLink.Controls;
using ProLink.Controls.Images;
using ProLink.Controls.ViewModel;
using ProLink.Core;
using ProLink.FileExplorer;
using ProLink.MessageBox;
using Prolink.Shell.Connection.VM;
using Xamarin.Forms;
using ProLink.Controls.MenuModel;
using ProLink.Controls.UIPages.SharedPages;
using ProLink.WifiConnect;
using System.Threading.Tasks;
using Prolink.Droid.Connection.Infrastructure;
using Prolink.Shell.Connection.Pages.SharedPages;
using Android.Content;
using Prolink.Shell.Connection.Model;
using Prolink.Shell.Connection.WaterMark;
using Prolink.Shell.Connection.Controls;

using ProLink.WifiConnect.View;
using ProLink.Controls.Permissions;
using ProLink.Controls.Permissions.Abstractions;
using Plugin.CurrentActivity;
using Android.Net;
using Android.Net.Wifi;
using Android.Locations;

namespace Prolink.Shell.Connection.Pages
{
    public class ConnectionPageBase : ContentPage
    {
        /// <summary>
        /// Resolved once in the constructor and used both for the initial orientation and for
        /// change events.
        /// </summary>
        IOrientation _Orientation;

        /// <summary>
        /// Shared view model passed in by the constructor; it receives the orientation flag and the
        /// Wi-Fi status results.
        /// </summary>
        public MasterViewModels masterViewModels;
        protected IResourceProvider _ResourceProvider;

        public ConnectionPageBase(MasterViewModels connectionViewModel)
        {
            masterViewModels = connectionViewModel;
            _Orientation = DependencyService.Get<IOrientation>();
            // Unknown counts as portrait, so if the service cannot tell the orientation, the
            // layout falls back to portrait.
            connectionViewModel.IsPortrait = _Orientation.GetCurrentOrientation() == ProLink.Controls.Orientation.Portrait || _Orientation.GetCurrentOrientation() == ProLink.Controls.Orientation.ReversePortrait || _Orientation.GetCurrentOrientation() == ProLink.Controls.Orientation.Unknown;

        }

        protected override void OnAppearing()
        {
            // Skipped while DeviceConnectionVM is null. The subscription below is paired with the
            // removal in OnDisappearing.
            masterViewModels.DeviceConnectionVM?.WifiStatusCheck(true);
            _Orientation.OrientationChanged += OnOrientationChanged;
        }

        protected virtual void OnOrientationChanged(object sender, ProLink.Controls.Orientation e)
        {
            // Re-queries the service instead of reading e and applies the same rule as the
            // constructor: portrait, reverse portrait or unknown mean portrait.
            masterViewModels.IsPortrait = _Orientation.GetCurrentOrientation() == ProLink.Controls.Orientation.Portrait || _Orientation.GetCurrentOrientation() == ProLink.Controls.Orientation.ReversePortrait || _Orientation.GetCurrentOrientation() == ProLink.Controls.Orientation.Unknown;
        }
        protected override bool OnBackButtonPressed()
        {
            bool IsConnecting = (BindingContext as MasterViewModels).IsConnecting;
            // While a connection is in progress, the final branch returns true, so back does
            // nothing.
            if (!IsConnecting)
            {
                var popupNav = AlertPopup.Popup.Services.PopupNavigation.Instance;
                // An open popup gets the press first, but only the topmost one, and returning true
                // stops the page from navigating as well.
                if (popupNav?.PopupStack?.Count > 0)
                {
                    popupNav?.PopupStack?.Last()?.SendBackButtonPressed();
                    return true;
                }
                // With no side menu items there is nothing to go back to, so the platform share
                // service is asked to close the app and its result is returned.
                if ((BindingContext as MasterViewModels).SideMenuItems.Count > 0)
                    return base.OnBackButtonPressed();
                else
                {
                    return DependencyService.Get<IShare>().CloseApp();
                }
            }
            else
                return true;

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Undoes the subscription made in OnAppearing.
            _Orientation.OrientationChanged -= OnOrientationChanged;

        }
        public async Task WifiStatusCheck(bool showMessage)
        {
            string name = string.Empty;
            // Only the GPS provider is checked, so a device with only network location enabled
            // still gets the prompt, and SSID is left unchanged.
            if (!((LocationManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.LocationService)).IsProviderEnabled(LocationManager.GpsProvider))
            {
                // Pressing OK opens the system location settings screen through the current
                // activity; the status is not checked again afterwards.
                if (await ProlinkMessageBox.Show(masterViewModels.ResourceProvider.GetString("LocationAlert"), "", MessageBoxButtons.OK, MessageBoxImage.Question, false) == MessageBoxResults.OK)
                {
                    CrossCurrentActivity.Current.Activity.StartActivity(new Android.Content.Intent(Android.Provider.Settings.ActionLocationSourceSettings));
                }
            }

            else
            {
                
                var status = await CrossPermissions.Current.CheckStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                {
                    // Without location permission the SSID field shows a localized prompt instead
                    // of a network name.
                    masterViewModels.DeviceConnectionVM.SSID = masterViewModels.ResourceProvider.GetString("EnablePermission");
                }
                else
                {
                    name = DependencyService.Get<IWifiConnection>()?.GetStatusWifi(true);

                    // A null result, including when no IWifiConnection service is registered, or
                    // an empty name keeps the previous SSID text rather than clearing it.
                    if (!string.IsNullOrEmpty(name))
                        masterViewModels.DeviceConnectionVM.SSID = name;
                }
                // Stored on both permission branches, but not when GPS was off.
                masterViewModels.DeviceConnectionVM.permissionStatus = status;
                
            }

        }      

    }
}
