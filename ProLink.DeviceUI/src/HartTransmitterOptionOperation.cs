using System;
using System.Text;
using System.Windows;
using ProLink.Core.Client;
using ProLink.MessageBox;
using ProLink.DataEntityLibrary;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Adds the single-option limit in front of the standard property grid write.
    /// </summary>
    public class HartTransmitterOptionOperation : PropertyGridWriteHotItemsOperation
    {
        public HartTransmitterOptionOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            // More than one changed option blocks the write entirely and prompts the user to pick
            // one.
            if (_DeviceWidget.GetHotItems().Count > 1)
            {
                string message = _DeviceWidget.ResourceProvider.GetString("TransmitterOptionSelection");
                string message2 = message + " \n " + DateTime.Now.ToString() + " \n "
                                  + _DeviceWidget.ResourceProvider.GetString("TransmitterOptionsContext");
                ProlinkMessageBox.Show(message2, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                return false;
            }
            return base.Execute();
        }
    }
}
