/*
 * Confirms a transmitter reset, reads the MasterReset item, and judges the outcome from the value
 * read rather than from a status code. A value of 0 counts as success. A null or any other value
 * shows the rejection text with the device's write-protection message. Execute returns true on
 * every path, including a declined prompt.
 */
using System;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    internal class TransmitterResetOperation : OperationBase, ProLink.Core.IOperation
    {

        public TransmitterResetOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("ResetTransmitterWarningmessage"),
            _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning)
            != MessageBoxResults.Yes)
            {
                return true;
            }

            object Code;
            Device.Read("MasterReset", out Code);
            // Convert.ToInt16 throws for a value it cannot convert, and nothing in this method
            // catches that exception.
            if ((Code != null) && (Convert.ToInt16(Code) == 0))
            {
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("ResetTransmitterSuccessfullmessage"),
                    _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
            }
            else
            {
                // The second part comes from base.ResourceProvider, keyed by the write-protection
                // message the device object reports.
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + base.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())+" \n "  +DateTime.Now.ToString(), 
                    _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
            }

            return true;
        }
    }
}
