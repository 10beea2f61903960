/*
 * Confirms with a Yes/No/Cancel prompt and writes 2 to the total_control item, the same item
 * TotalizerStartOperation8732E writes with 1. Only Yes reaches the device; No and Cancel return
 * true. A good status returns true silently, while a rejected write shows an error box and returns
 * false.
 */
using System;
using System.Text;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    /// <summary>
    /// TotalizerStopOperation
    /// </summary>
    internal class TotalizerStopOperation8732E : OperationBase, ProLink.Core.IOperation
    {
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="DeviceDataConfiguration">Device</param>
        public TotalizerStopOperation8732E(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Execute
        /// </summary>
        /// <returns>True/False</returns>
        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TotalizerStopALLWarningmessage"),
            _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNoCancel, MessageBoxImage.Warning)
            == MessageBoxResults.Yes)
            {
                StatusCode code = this.Device.Write("total_control", 2);
                if (StatusCode.IsGood(code))
                {
                    return true;
                }
                else
                {
                    StringBuilder messageBuilder = new StringBuilder();
                    messageBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    messageBuilder.Append("\r\n");

                    // An empty or null Message leaves only the header and the time. Otherwise each
                    // CRLF-separated key becomes a localized line: the first is prefixed by the
                    // Device label and ": ", and later ones by an equal run of spaces.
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

                    // The local time closes the error text, after the CRLF left by the last key
                    // line or by the header.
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
