/*
 * Shows an OK/Cancel warning before running the normal hot-item write of WriteHotItemsOperation.
 * Cancel returns false without writing anything.
 */
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class WriteHotItemsWithWarningOperation : WriteHotItemsOperation
    {
        public WriteHotItemsWithWarningOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(ResourceProvider.GetString("PropertyGridMessageBox"),
                                    ResourceProvider.GetString("ProLinkIII"),
                                    MessageBoxButtons.OKCancel, MessageBoxImage.Warning) == MessageBoxResults.Cancel)
            {
                // User pressed the Cancel button, don't write.
                return false;
            }

            // Any answer other than Cancel goes on to the full write and error reporting of the
            // base class.
            return base.Execute();
        }
    }
}
