/*
 * Confirms with an OK/Cancel prompt, then writes 4 to the TotalizerControl item and reports only
 * failures. Cancel returns true without device access, and success returns true with no message. A
 * rejected write shows an error box listing each localized key from the status message plus the
 * local time, then returns false.
 */
using System;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System.Text;

namespace Pelvato.Device
{
    internal class TotalizerResetOperation : OperationBase, ProLink.Core.IOperation
    {
        public TotalizerResetOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TotalizerResetWarningmessage"),
            _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Warning)
            == MessageBoxResults.OK)
            {
                
                StatusCode code = this.Device.Write("TotalizerControl", 4);
                
                // A good status returns at once, with no information box.
                if (StatusCode.IsGood(code))
                {
                    return true;
                }
                else
                {
                    StringBuilder messageBuilder = new StringBuilder();
                    messageBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    messageBuilder.Append("\r\n");

                    if (!string.IsNullOrEmpty(code.Message))
                    {
                        // The status message is split on CRLF, and each piece is used as a
                        // resource key. The first line gets the "<Device label>: " prefix and
                        // later lines the same width of spaces. For two keys, the box reads the
                        // header, "<label>: <first>", "<spaces><second>", then the time.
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
