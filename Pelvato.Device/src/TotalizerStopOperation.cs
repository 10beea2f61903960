/*
 * Confirms with a Yes/No/Cancel prompt and writes 2 to TotalizerControl, the same item
 * TotalizerResetOperation writes with 4. Only Yes proceeds; No or Cancel return true without
 * touching the device. A good status returns true with no message. A bad one shows a rejection box
 * built from the status message keys and the local time, then returns false.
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
    internal class TotalizerStopOperation : OperationBase, ProLink.Core.IOperation
    {
        public TotalizerStopOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TotalizerStopWarningmessage"),
            _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNoCancel, MessageBoxImage.Warning)
            == MessageBoxResults.Yes)
            {
                
                StatusCode code = this.Device.Write("TotalizerControl", 2);
               
                if (StatusCode.IsGood(code))
                {
                    return true;
                }
                else
                {
                    StringBuilder messageBuilder = new StringBuilder();
                    messageBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    messageBuilder.Append("\r\n");

                    // The message may carry several CRLF-separated resource keys, and each is
                    // localized on its own line.
                    if (!string.IsNullOrEmpty(code.Message))
                    {
                        // Lines after the first swap the "<Device label>: " prefix for spaces of
                        // the same length, so an 8-character prefix becomes 8 spaces and each
                        // further key's text starts in the same column.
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
