/*
 * Opens a window that compares several connected devices in a matrix view. The constructor
 * resolves the connection and resource services, then chooses the devices before showing anything.
 * With more than three devices connected, a modal dialog lets the user pick them, and cancelling
 * or picking none closes the window. The hosted view closes this window through its CloseWindow
 * event.
 */
#region Using directives

using System;
using System.Windows;
using CustomWPFColorPicker.UI.ViewModels;
using Unity;
using ProLink.Core;
using ProLink.Core.Client.Connection;

#endregion

namespace ProLink.Controls
{
    public class MultiMeterMatrixWindow : ProLinkWindow
    {
        #region Protected Fields

        protected IConnectionService _ConnectionService;

        #endregion

        #region Public Fields

        public MultiMeterMatrixView _View;

        #endregion

        #region Constructors

        public MultiMeterMatrixWindow(IUnityContainer container)
            : base(container)
        {
            if (container != null)
            {
                _ConnectionService = container.Resolve<IConnectionService>();
                // Fills the resource provider field declared by the base window, which the title
                // lookup below reads.
                _ResourceProvider = container.Resolve<IResourceProvider>();
            }

            // The window is non-resizable while devices are chosen and becomes resizable once
            // selection finishes.
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;
            Title = _ResourceProvider.GetString("MultiDeviceComparison");

            SelectDevices();

            ResizeMode = ResizeMode.CanResize;
        }

        #endregion

        #region Private Instance Methods

        private void SelectDevices()
        {
            var deviceCollection = _ConnectionService.GetDevices();
            // Three or fewer devices are all shown without asking, while four or more open the
            // selection dialog.
            if (deviceCollection.Count > 3)
            {
                var deviceSelection = new DeviceSelectionWindow(_Container);
                deviceSelection.Owner = ProlinkWindowOwner.WindowOwner;
                deviceSelection.Initialize();
                deviceSelection.ShowDialog();
                if (deviceSelection.Devices != null)
                {
                    deviceCollection = deviceSelection.Devices;
                }

                // A null or empty selection closes the window before the view exists, so _View
                // stays null and no content is set.
                if (deviceSelection.Devices == null || deviceSelection.Devices.Count == 0)
                {
                    Close();
                    return;
                }
            }

            _View = new MultiMeterMatrixView();
            _View.Container = _Container;
            Content = _View;

            _View.Initialize(deviceCollection);
            _View.CloseWindow += _View_CloseWindow;
        }

        /// <summary>
        /// Lets the hosted view close its own window.
        /// </summary>
        private void _View_CloseWindow(object sender, EventArgs args)
        {
            Close();
        }

        #endregion
    }
}
