using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using GALRAVIO.Device;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Writes transmitter options for Gen5 devices. Devices whose BufferMaxLength is 55 are handled
    /// through gl.
    /// </summary>
    public class Gen5TransmitterOptionOperation : OperationBase
    {
        public Gen5TransmitterOptionOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
   
        }

        /// <summary>
        /// Writes the changed transmitter options to the device
        /// </summary>
        /// <returns>Whether the operation was successful</returns>
        public override bool Execute()
        {
            bool flag = false;
            // On a non-HART device with a buffer length of 55, gl is set and flag follows the
            // USB option change. Together they lead to the reboot branch.
            bool gl=false;
            if (Device.IsFeatureEnabled("IsHart"))
            {
                DataItem usbInterfaceItem = _DeviceWidget.GetItem("EnableUSBInterface");
                if ((usbInterfaceItem != null) && (usbInterfaceItem.IsHot) &&
                (Convert.ToString(usbInterfaceItem.Value) == "0"))
                    flag = true;
            }
            else
            {
                if (Device.Identity.BufferMaxLength == 55)
                {
                    gl = true;
                    DataItem usbOptionsItem = _DeviceWidget.GetItem("EnableUSBOptions");
                    if ((usbOptionsItem != null) && (usbOptionsItem.IsHot) && (Convert.ToString(usbOptionsItem.Value) == "0"))
                        flag = true;
                }
                else
                {
                    DataItem usbOptionsItem = _DeviceWidget.GetItem("EnableUSBOptions");
                    if ((usbOptionsItem != null) && (usbOptionsItem.IsHot) && (Convert.ToString(usbOptionsItem.Value) == "0"))
                        flag = true;
                }
            }
            
            ItemValueCollection hotScreenItems = _DeviceWidget.GetHotItemsBySource("Screen");
            ItemValueCollection hotApplicationItems = _DeviceWidget.GetHotItemsBySource("Application");
            
            // Only one changed option may be written per run. With more than one, the user is
            // asked to choose.
            if (_DeviceWidget.GetHotItems().Count > 1)
            {
                string message = _DeviceWidget.ResourceProvider.GetString("TransmitterOptionSelection");
                string message2 = message + " \n " + DateTime.Now.ToString() + " \n "
                                  + _DeviceWidget.ResourceProvider.GetString("TransmitterOptionsContext");
                ProlinkMessageBox.Show(message2, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                return false;
            }
            if (hotApplicationItems.Count > 0 && DeathByStupidity())
            {
                if (flag)
                {
                    string Message = ResourceProvider.GetString("EnableUSBOptionsChangeMessage");
                    // Cancel drops the USB change but still writes any other changed item. OK
                    // keeps the change.
                    if (ProlinkMessageBox.Show(Message,
                                                 _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.None) ==
                            MessageBoxResults.Cancel)
                    {
                        _DeviceWidget.ClearHotItem("EnableUSBOptions");
                        _DeviceWidget.ClearHotItem("EnableUSBInterface");
                        flag = false;
                    }
                }
                // Failures are reported with the write protection message only. No feature note is
                // added here.
                if (!StatusCode.IsGood(_DeviceWidget.WriteHotItems()))
                {
                    string Message = ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                                     ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString();
                    ProlinkMessageBox.Show(Message,
                        ResourceProvider.GetString("TransmitterOptions"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;
                }
                // The reboot follows the written change, as the other option writes do.
                if (gl & flag)
                {
                    Device.Write("Force700HardReboot",1);
                    ProlinkMessageBox.Show(ResourceProvider.GetString("ProLinkIIIDisconnected"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.None);
                }
            }
           
            return true;
        }

    }
}
