/*
 * Lets the user pick devices from those the connection service reports, each shown as a checkable
 * row, and ticks in advance those already in AlreadySelectedDeviceList. Container must be set, and
 * AlreadySelectedDeviceList may be set, before Initialize is called; Initialize resolves its
 * services and binds the rows to LstDeviceToCompare. CheckBox_Checked and CheckBox_Unchecked add
 * or remove a row's device in SelectedDeviceList as boxes toggle. OK rebuilds that list from the
 * rows' IsChecked flags and raises CloseWindow only when two or three devices are ticked. Cancel
 * raises CancelWindow, and the host reads SelectedDeviceList once CloseWindow fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace ProLink.Controls
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.MessageBox;
    using Unity;
    using ProLink.Core.Client.Connection;

    /// <summary>
    /// DeviceToSelect.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceToSelect : UserControl
    {
        public DeviceToSelect()
        {
            InitializeComponent();
        }

        public IUnityContainer Container { get; set; }

        private IResourceProvider _ResourceProvider;

        IConnectionService _ConnectionService;
        /// <summary>
        /// Supplied by the caller before Initialize; null means no row starts ticked.
        /// </summary>
        public DeviceCollection AlreadySelectedDeviceList;
        public DeviceCollection SelectedDeviceList;

        /// <summary>
        /// One row per device returned by GetDevices, in that order; BtnOK_Click reads the
        /// IsChecked flags from these rows.
        /// </summary>
        private ObservableCollection<CheckedDevice> _SelectedDeviceList;

        /// <summary>
        /// Lists the connected devices, those of AlreadySelectedDeviceList ticked.
        /// </summary>
        public void Initialize()
        {
            _ResourceProvider = Container.Resolve<IResourceProvider>();
            _ConnectionService = Container.Resolve<IConnectionService>();
            SelectedDeviceList = new DeviceCollection();
            _SelectedDeviceList = new ObservableCollection<CheckedDevice>();
            foreach (ClientNDDADevice device in _ConnectionService.GetDevices())
            {
                // Membership decides the starting tick, but these devices are not put into
                // SelectedDeviceList here.
                bool selected = AlreadySelectedDeviceList != null && AlreadySelectedDeviceList.Contains(device);
                _SelectedDeviceList.Add(new CheckedDevice { Device = device, IsChecked = selected });
            }
            LstDeviceToCompare.ItemsSource = _SelectedDeviceList;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox dc = sender as CheckBox;
            if (dc != null)
            {
                CheckedDevice devic = dc.DataContext as CheckedDevice;
                if (devic != null)
                {
                    // Removes the row's device from the running list kept while boxes toggle.
                    SelectedDeviceList.Remove(devic.Device);
                }
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox dc = sender as CheckBox;
            if (dc != null)
            {
                CheckedDevice devic = dc.DataContext as CheckedDevice;
                if (devic != null)
                {
                    SelectedDeviceList.Add(devic.Device);
                }
            }
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Guards a click that comes before Initialize, so the loop below runs over an empty
            // list.
            if (_SelectedDeviceList == null)
                _SelectedDeviceList = new ObservableCollection<CheckedDevice>();

            if (SelectedDeviceList == null)
            {
                SelectedDeviceList = new DeviceCollection();
            }

            // Clearing first discards whatever the check handlers gathered, so the result depends
            // only on the rows' current flags.
            SelectedDeviceList.Clear();
            foreach (CheckedDevice item in _SelectedDeviceList)
            {
                if (item.IsChecked)
                    SelectedDeviceList.Add(item.Device);
            }

            // Counts outside 2 to 3 show a stop message and return, leaving the window open; for
            // example, four ticked devices fail the check below and CloseWindow is not raised.
            if (SelectedDeviceList.Count < 2)
            {
                ProlinkMessageBox.Show(_ResourceProvider.GetString("LessThan2Device"), _ResourceProvider.GetString("ProLinkIII"),
                                                MessageBoxButtons.OK, System.Windows.MessageBoxImage.Stop);
                return;
            }

            if (SelectedDeviceList.Count > 3)
            {
                ProlinkMessageBox.Show(_ResourceProvider.GetString("MoreThan2Device"), _ResourceProvider.GetString("ProLinkIII"),
                                                MessageBoxButtons.OK, System.Windows.MessageBoxImage.Stop);
                return;
            }

            // Raised only when a handler is attached.
            if (this.CloseWindow != null)
                this.CloseWindow(this, e);
        }

        public event CloseWindowDelegate CloseWindow;

        public event CloseWindowDelegate CancelWindow;

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (this.CancelWindow != null)
                this.CancelWindow(this, e);
        }

        #region Nested Type
        /// <summary>
        /// Pairs a device with its tick state for the list binding.
        /// </summary>
        internal class CheckedDevice
        {
            public bool IsChecked { get; set; }
            public ClientNDDADevice Device { get; set; }
        }
        #endregion
    }
}
