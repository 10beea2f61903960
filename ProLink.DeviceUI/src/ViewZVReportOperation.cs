/*
 * Opens the zero verification report viewer for the operation's device as a modal dialog, and
 * always reports success once it closes, whatever the user did in it.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class ViewZVReportOperation : OperationBase, IOperation
    {
        public ViewZVReportOperation(IDeviceWidget deviceDataConfiguration) :
            base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            ZeroVerificationReportViewer zeroVerificationReportViewer = new ZeroVerificationReportViewer(this.Device);
            zeroVerificationReportViewer.ShowDialog();

            return true;
        }

    }
}
