/*
 * Android code-behind for the connection page. A tapped device becomes the selected device and
 * triggers an offline configuration prompt. The login button runs the connection setter and then
 * broadcasts the connection result.
 */
using System;
using Plugin.CurrentActivity;
using Prolink.Shell.Connection.VM;
using Prolink.Shell.Login.VM;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Common;
using UnityProLink;
using Xamarin.Forms;
using PLog;
using Android.Content;

namespace Prolink.Shell.Connection.Views
{
    public partial class DeviceConnectionView 
    {
        /// <summary>
        /// Items that are not a DeviceIdentity are ignored; the prompt gets a new
        /// OfflineConfigurationViewModel built on the same container.
        /// </summary>
        private void DeviceListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var model = (DeviceConnectionViewModel)ViewModel;
            if (e.Item is DeviceIdentity device)
            {
                model.SelectedDeviceIdentity = device;

                new OfflineConfigurationViewModel(model.Container).PromptLoadConfiguration(null);
            }
        }

        /// <summary>
        /// The loading overlay stays visible while ConnectionSetter runs for the selected type
        /// name. The branch below reads the type from ProLinkSettings, not from the view model.
        /// </summary>
        private async void LoginClicked(object sender, EventArgs e)
        {
            LoadingScreen.IsVisible = true;
            var model = (DeviceConnectionViewModel)ViewModel;
            var connectionType = model.GetConnectionType();
            await model.ConnectionSetter(connectionType);
            LoadingScreen.IsVisible = false;
            MessagingCenter.Send(this, "DisplaySelection");

            if (ProLinkSettings.Connection.ConnectionType == "ModbusWIFI"
             || ProLinkSettings.Connection.ConnectionType == "ModbusTCP")
            {
                // Converter setups are announced as LAN and flag the view model, so
                // PhysicalConnectDevice requires and sends the Modbus address.
                if (ProLinkSettings.Connection.ConverterSelected)
                {
                    model._converterSelected = true;
                    MessagingCenter.Send(this, "LANConnected", true);
                }
                else
                {
                    MessagingCenter.Send(this, "WIFIConnected", true);
                }

                // Runs only while FirstToggle is set and clears it, so the save, device
                // registration and switch to MainView happen once per toggle.
                // SelectedDeviceIdentity must already be set.
                if (ProLinkSettings.Common.FirstToggle)
                {
                    model.SaveSettings();
                    UserConnectionChecks.PopulateDevice(model.SelectedDeviceIdentity);
                    UserConnectionChecks.AssignIdentityConnection(model.Container, model.SelectedDeviceIdentity);
                    ProLinkSettings.Common.ConnectedDeviceIdentity = UserConnectionChecks.CreateDeviceIdentity(model.SelectedDeviceIdentity.ConnectionParameters);
                    ProLinkSettings.Common.FirstToggle = false;
                    Xamarin.Forms.Application.Current.MainPage = new MainView(model.Container);
                    model.MasterViewModel.ShowOfflineMenu = true;
                }
            }
        }
    }
}
