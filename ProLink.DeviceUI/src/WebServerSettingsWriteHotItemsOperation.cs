/*
 * Writes pending web server edits to the device, and takes its own path when an admin or operator
 * password is among them. On that path each item is written one by one: blank passwords are
 * refused, successes clear their hot mark, and any failure makes the result false and ends in one
 * error dialog. An SSL/TLS change defers a reboot prompt until every item has been tried. Edits
 * without passwords go to the base write unchanged.
 */
using System.Text;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using System;
using MessageBoxButtons = ProLink.MessageBox.MessageBoxButtons;
using MessageBoxResults = ProLink.MessageBox.MessageBoxResults;
namespace ProLink.DeviceUI
{
    public class WebServerSettingsWriteHotItemsOperation : PropertyGridWriteHotItemsOperation
    {
        private readonly IResourceProvider _stringProvider;

        public WebServerSettingsWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration) :
            base(DeviceDataConfiguration)
        {
            _stringProvider = _DeviceWidget.Context.ResourceProvider;
        }

        public override bool Execute()
        {
            ItemValueCollection items = _DeviceWidget.GetHotItems();
            if (items.Count == 0)
            {
                return true;
            }

            bool result = true;
            bool rebootForSsl = false;
            if (items.Contains("AdminPwd") || items.Contains("OperatorPwd"))
            {
                if (!DeathByStupidity())
                {
                    // Returning here aborts before any item is written, so every hot item stays
                    // pending.
                    return false;
                }

                foreach (ItemValue iv in items)
                {
                    DataItem di = _DeviceWidget.GetItem(iv.Name);
                    // Empty or whitespace passwords are never sent; the item is marked No_Write
                    // and skipped, and the loop goes on so the other items are still written.
                    if ((iv.Name == "AdminPwd" || iv.Name == "OperatorPwd") && string.IsNullOrWhiteSpace(iv.Value.ToString()))
                    {
                        di.Status = IOStatus.No_Write;
                        result = false;
                        continue;
                    }

                    // Changing SSL/TLS writes the value below, then asks the user to confirm a
                    // device reboot once all items have been written.
                    if (iv.Name == "WebServerSSL/TLS")
                    {
                        rebootForSsl = true; 
                    }

                    // Only a good status clears the hot mark; a rejected item keeps it and shows
                    // No_Write.
                    if (StatusCode.IsGood(Device.Write(iv.Name, iv.Value)))
                    {
                        _DeviceWidget.ClearHotItem(iv.Name);
                    }
                    else
                    {
                        di.Status = IOStatus.No_Write;
                        result = false;
                    }
                }

                // The flag is set before the SSL/TLS write, so the reboot is offered even if that
                // write was rejected.
                if (rebootForSsl)
                {
                    WriteWebServerSSL();
                }

                if (!result)
                {
                    ProLink.MessageBox.ProlinkMessageBox.Show
                        (_stringProvider.GetString("TransmitterRejectedValue") + "\n\n" + _stringProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), _stringProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Error);
                }

                _DeviceWidget.RefreshAsync();
                return result;
            }
            // Without password items no blank check or reboot prompt takes place; the base write
            // handles everything.
            return base.Execute();
        }

        /// <summary>
        /// Offers a device reboot; only a Yes writes 1 to the hard reboot item, and a rejected
        /// write ends in an error dialog whose wording depends on the vendor code.
        /// </summary>
        private void WriteWebServerSSL()
        {     
            if (ProLink.MessageBox.ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("ChangePortSettingsWarningMessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information) == MessageBoxResults.Yes)
            {
                StatusCode s = Device.Write("Force700HardReboot", 1);
                if (!StatusCode.IsGood(s))
                {                                                      
                      // Vendor code 31 gets the write-protection message; any other vendor gets a
                      // generic rejection text.
                      if (Device.Identity.VendorCode == 31)
                    {
                        ProLink.MessageBox.ProlinkMessageBox.Show
                        (_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Error);
                    }
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                    sb.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    sb.Append("\r\n");

                    // The status message is never shown itself; it only decides whether the
                    // reboot-failure line is added.
                    if (!string.IsNullOrEmpty(s.Message))
                    {
                        string devicelabel = _DeviceWidget.ResourceProvider.GetString("Device")+": ";
                        sb.Append(devicelabel);                       
                        sb.Append(_DeviceWidget.ResourceProvider.GetString("FailedToRebootDevice"));
                        sb.Append("\r\n");
                    }
                    sb.Append(DateTime.Now.ToString());
                    ProLink.MessageBox.ProlinkMessageBox.Show(sb.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Error);
                    }
                }
            }
        }
    }
}
