/*
 * Guards the property-grid write of hot items with a confirmation: when the pending edits include
 * the Modbus TCP port, the user must answer Yes to a warning before the base write runs, and No
 * cancels with a false result.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace ProLink.DeviceUI
{
    public class ModbusTCPPortNumber : PropertyGridWriteHotItemsOperation
    {
        public ModbusTCPPortNumber(IDeviceWidget DeviceDataConfiguration) :
         base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            ItemValueCollection items = _DeviceWidget.GetHotItems();
            // With no pending edits there is nothing to write, so it reports success without
            // showing the warning.
            if (items.Count == 0)
            {
                return true;
            }

            if (items.Contains("ModbusTCPPort"))
            {
                if (ProLink.MessageBox.ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("ModbusTCPPortWarningMessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.No)
                {
                    return false;
                }
            }

            return base.Execute();
        }
    }
}
