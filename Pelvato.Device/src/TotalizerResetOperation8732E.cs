/*
 * Resets the device totalizer after the user confirms in a Yes/No dialog. A Modbus device gets 1
 * written to Totalizer_Reset_1, and any other device gets 4 written to total_control. A rejected
 * write shows the rejection text, the status message lines and the current time, then returns
 * false. Answering No writes nothing and returns true, as does a successful write.
 */
namespace Pelvato.Device
{    
	using System;
	using System.Linq;
	using System.Text;
	using ProLink.Core;
	using ProLink.Core.Client;
	using ProLink.Core.Configuration;
	using ProLink.Core.UI;
	using ProLink.DeviceUI;
    using System.Windows;
    using ProLink.MessageBox;
    using NLog;
    internal class TotalizerResetOperation8732E : OperationBase, IOperation, IDisposable
    {
        public TotalizerResetOperation8732E(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
        }

       
        /// <summary>
        /// Asks the user for confirmation and resets the totalizer.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TotalizerResetWarningmessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation) == MessageBoxResults.Yes)
            {
                StatusCode status;
                // The value and item written differ by protocol, but only the returned status is
                // checked and both are handled the same way.
                if (Device.IsFeatureEnabled("IsModbus") == true)
                {
                    status = Device.Write("Totalizer_Reset_1", 1);
                }
                else
                {
                    status = Device.Write("total_control", 4);
                }
                if (!ProLink.Core.StatusCode.IsGood(status))
                {
                    StringBuilder deviceErrorString_resource = new StringBuilder();
                    deviceErrorString_resource.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    deviceErrorString_resource.Append("\r\n");
                    // Each CRLF-separated line of the status message is resolved as a resource
                    // key. The first line gets the Device prefix and later lines an equal run of
                    // spaces, so a second line prints indented under the first. A null or empty
                    // message leaves only the rejection text and the time.
                    if (!string.IsNullOrEmpty(status.Message))
                    {
                        string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool isfirst = true;
                        foreach (string message in status.Message.Split(new[] { "\r\n" }, StringSplitOptions.None))
                        {
                            deviceErrorString_resource.Append(prefix);
                            deviceErrorString_resource.Append(_DeviceWidget.ResourceProvider.GetString(message));
                            deviceErrorString_resource.Append("\r\n");
                            if (isfirst)
                            {
                                prefix = new string(' ', prefix.Length);
                                isfirst = false;
                            }
                        }
                    }
                    deviceErrorString_resource.Append(DateTime.Now.ToString());
                    ProlinkMessageBox.Show(deviceErrorString_resource.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;

                }
            }
            return true;
        }
    }
}
