/*
 * Asks the user to confirm, then writes 0 to RestoreFactoryConfiguration and reports success or a
 * formatted rejection in a message box. The whole flow lives in Execute. Declining returns true
 * without touching the device, and success shows an information box and returns true. A bad status
 * shows an error box listing each key the device reported, then returns false.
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
    internal class RecallFactoryTrimOperation : OperationBase, ProLink.Core.IOperation
    {
        public RecallFactoryTrimOperation(IDeviceWidget DeviceDataConfiguration)
            :base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Execute
        /// </summary>
        public override bool Execute()
        {
            // The warning text gets a trailing CRLF before it is shown; the builder exists only to
            // add it.
            StringBuilder messageBuilder = new StringBuilder();
            messageBuilder.Append(_DeviceWidget.ResourceProvider.GetString("RecallFactoryTrim_WarningMessage"));
            messageBuilder.Append("\r\n");

            if (ProlinkMessageBox.Show(messageBuilder.ToString(),
                            _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning)
            == MessageBoxResults.Yes)
            {
                StatusCode code = Device.Write("RestoreFactoryConfiguration", 0);
                // The check is given code.Code rather than the StatusCode object itself; any code
                // that is not good goes to the error branch.
                if (StatusCode.IsGood(code.Code))
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("RecallFactoryTrimSuccessfulMessage"),_DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                    return true;
                }
                else
                {
                    StringBuilder errorMessageBuilder = new StringBuilder();
                    errorMessageBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    errorMessageBuilder.Append("\r\n");

                    if (!string.IsNullOrEmpty(code.Message))
                    {
                        // Message holds CRLF-separated resource keys, and each is localized on its
                        // own line. Only the first line carries the "<Device label>: " prefix. The
                        // prefix is then replaced by the same number of spaces, so an 8-character
                        // prefix becomes 8 spaces and later lines stay aligned. An empty or null
                        // Message leaves only the header and the timestamp.
                        string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool isFrist = true;
                        foreach (var error in code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            errorMessageBuilder.Append(prefix);
                            errorMessageBuilder.Append(_DeviceWidget.ResourceProvider.GetString(error));
                            errorMessageBuilder.Append("\r\n");

                            if (isFrist)
                            {
                                prefix = new string(' ', prefix.Length);
                                isFrist = false;
                            }
                        }
                    }

                    errorMessageBuilder.Append(DateTime.Now.ToString());

                    ProlinkMessageBox.Show(errorMessageBuilder.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            return true;
        }
    }

}
