/*
 * Shows a modal Yes/No prompt that asks whether to upgrade a device's core processor firmware. The
 * constructor that takes a device stores it, fills the warning and button texts from the device's
 * resource provider, and focuses the window once it loads. LaunchWindow attaches the shared owner
 * window, blocks in ShowDialog, and then reports whether Yes was clicked. Clicking Yes also writes
 * 1 to the device's ForcetoReprogramAttachedCore parameter and shows an error box if that write
 * fails.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Windows;
using System.Windows.Input;

namespace ProLink.Controls
{
    public partial class CPUpgradePopupWindow : Window
    {
        public MessageBoxButtons _dialog;

        private ClientNDDADevice Device;

        private bool IsCpUpgrade;

        /// <summary>
        /// Leaves Device unset, so ApplyLabels and the Yes handler work only on windows built with
        /// the device constructor.
        /// </summary>
        public CPUpgradePopupWindow()
        {
            InitializeComponent();
        }

        public CPUpgradePopupWindow(ClientNDDADevice ClientDevice)
        {
            InitializeComponent();
            Device = ClientDevice;
            ApplyLabels();
            this.Loaded += CPUpgradePopupWindow_Loaded;
        }

        public void CPUpgradePopupWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            //if main focused is not set the text is in black and the button has white background
            Focus();
        }
        
        public void ApplyLabels()
        {
            // Device type codes 78 and 79 share one warning key, 76 and 82 share another, and
            // every other code uses the generic key.
            switch (Device.Identity.DeviceTypeCode)
            {
                case 78:
                case 79:
                    txtWarning.Text = Device.ResourceProvider.GetString("1600E_UpgradeCPFirmwareWarningMessage");
                    break;
                case 76:
                case 82:
                    txtWarning.Text = Device.ResourceProvider.GetString("4700_UpgradeCPFirmwareWarningMessage");
                    break;
                default:
                    txtWarning.Text = Device.ResourceProvider.GetString("UpgradeCPFirmwareWarningMessage");
                    break;
            }
            btnYes.Content = Device.ResourceProvider.GetString("Yes");
            btnNo.Content = Device.ResourceProvider.GetString("No");
        }

        public void MouseLeftClick(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        public void Close_Click(object sender, RoutedEventArgs e)
        {
            btnNo_Click(sender, e);
        }

        public void btnNo_Click(object sender, RoutedEventArgs e)
        {
            _dialog = MessageBoxButtons.OK;
            Close();
        }

        public void btnYes_Click(object sender, RoutedEventArgs e)
        {
            StatusCode code;
            // This is set before the write and never cleared, so LaunchWindow returns true even
            // when the write fails.
            IsCpUpgrade = true;
            _dialog = MessageBoxButtons.OK;
            code = Device.Write("ForcetoReprogramAttachedCore", 1);
            // The window closes before the failure check, so any error box appears after the
            // prompt is gone.
            Close();
            if (StatusCode.IsGood(code) == false)
            {
                ProlinkMessageBox.Show(Device.ResourceProvider.GetString("FailedToUpgradeCP"),
                    Device.ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.OK, MessageBoxImage.Error);
            }
        }

        public bool LaunchWindow()
        {
            this.Owner = ProlinkWindowOwner.WindowOwner;
            this.ShowInTaskbar = false;

            this.ShowDialog();
            return IsCpUpgrade;
        }

    }
}
