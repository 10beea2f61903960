using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation Definition:Read_Dir.
    /// Function - provides file transferring from device to pc.
    /// </summary>
    public class ReadDirInfoOperation : OperationBase, IOperation
    {
        public ReadDirInfoOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Continues to File transferring in a new Screen
        /// </summary>
        public override bool Execute()
        {
            // A modal window hosting the file transfer view; Execute blocks until the user closes
            // it.
            var win = new Window();
            var readWidget = new ProLinkFileTransferView();
            readWidget.Device = Device;
            win.Content = readWidget;
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.ShowInTaskbar = false;
            // Owning the window keeps it above the main application window while the dialog is
            // open.
            win.Owner = ProlinkWindowOwner.WindowOwner;
            win.ShowDialog();
            return true;
        }
    }
}
