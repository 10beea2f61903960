/*
 * Shows an OK/Cancel dialog with a stop icon and the PropertyGridMessageBox text, and lets the
 * operation continue only if the user does not cancel.
 */
using PLog;
using ProLink.Core;
using ProLink.MessageBox;
using System;
using System.Threading.Tasks;

namespace ProLink.DeviceUI
{
    class TrimUserPermission : OperationBase, IOperation
    {
        public TrimUserPermission(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public async Task<bool> ExecuteAsync()
        {
            var warning = await ProlinkMessageBox.Show(ResourceProvider.GetString("PropertyGridMessageBox"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Stop);
            // Only an explicit Cancel result blocks; any other dialog result is treated as
            // permission.
            if (warning == MessageBoxResults.Cancel)
                return false;
            return true;
        }
    }
}
