/*
 * Confirms with a Yes/No/Cancel prompt and writes 1 to the total_control item, showing a message
 * only when the device rejects the write. Only Yes proceeds; No and Cancel both return true
 * without device access. A good status returns true silently, while a bad one shows the formatted
 * rejection text and returns false.
 */
using ProLink.Controls;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System;
using System.Text;

namespace Pelvato.Device
{
    /// <summary>
    /// TotalizerStartOperation
    /// </summary>
    internal class TotalizerStartOperation8732E : OperationBase, ProLink.Core.IOperation
    {
       
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="DeviceDataConfiguration">Device</param>
        public TotalizerStartOperation8732E(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Execute
        /// </summary>
        /// <returns>True/False</returns>
        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TotalizerStartALLWarningmessage"),
            _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNoCancel, MessageBoxImage.Warning)
            == MessageBoxResults.Yes)
            {
                // This variant writes total_control, whereas TotalizerResetOperation and
                // TotalizerStopOperation write TotalizerControl.
                StatusCode code = this.Device.Write("total_control", 1);
                
                if (StatusCode.IsGood(code))
                {
                    return true;
                }
                else
                {
                    StringBuilder messageBuilder = new StringBuilder();
                    messageBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    messageBuilder.Append("\r\n");

                    // An empty or null Message skips the per-key lines, leaving only the header
                    // and the timestamp. Otherwise each CRLF-separated key is localized, the first
                    // prefixed by the Device label and ": ", and later ones by an equal number of
                    // spaces so the text lines up.
                    if (!string.IsNullOrEmpty(code.Message))
                    {
                        string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool isFrist = true;
                        foreach (var error in code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            messageBuilder.Append(prefix);
                            messageBuilder.Append(_DeviceWidget.ResourceProvider.GetString(error));
                            messageBuilder.Append("\r\n");

                            if (isFrist)
                            {
                                prefix = new string(' ', prefix.Length);
                                isFrist = false;
                            }
                        }
                    }

                    messageBuilder.Append(DateTime.Now.ToString());

                    ProlinkMessageBox.Show(messageBuilder.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            return true;
        }
    }
}
