/*
 * Asks the user to confirm a transmitter reset, sends the reset request through a
 * protocol-specific item, and reports the outcome in a message box. Execute handles the prompt and
 * the request. On a bad status it passes the StatusCode to writeErrorMessage, which may first
 * replace the status message and then builds and shows the error text. Declining the prompt
 * returns true without touching the device; only a rejected request returns false.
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
    internal class MasterResetOperation : OperationBase, ProLink.Core.IOperation
    {
        public MasterResetOperation(IDeviceWidget DeviceDataConfiguration)
            :base(DeviceDataConfiguration)
        {
        }


        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("ResetTransmitterWarningmessage"),
            _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning)
            == MessageBoxResults.Yes)
            {
                // Code only receives the read value on the non-Modbus path and is never inspected;
                // success or failure rests on Code1 alone.
                object Code = null;
                StatusCode Code1 = null;
                
                //(781)HART--Standard Reset/Configure-->it wil reset (like restart) the current device to default config
                //(782)Modbus--Master Reset-->it wil restart the current device
                if (Device.IsFeatureEnabled("IsModbus"))
                {
                    Code1 = Device.Write("ResetTransmitter", 1);
                }
                else
                {
                    Code1 = Device.Read("ResetTransmitter", out Code);
                }

                if (StatusCode.IsGood(Code1))
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("ResetTransmitterSuccessfullmessage"), 
                        _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                }
                else
                {
                    writeErrorMessage(Code1);
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Builds one error dialog: a rejection header, then one localized line per CRLF-separated
        /// key in Code1.Message, then the current local time. On Modbus, when
        /// HART_EnableWriteProtection reads true, the message is overwritten with the single key
        /// WriteProtect, so any device-supplied keys are dropped. The StatusCode object passed in
        /// is itself modified.
        /// </summary>
        public void writeErrorMessage(StatusCode Code1)
        {
            if (Device.IsFeatureEnabled("IsModbus"))
            {
                if (Device.Context.Device.ReadValue<bool>("HART_EnableWriteProtection"))
                {
                    Code1.Message = "WriteProtect";
                }
            }

            StringBuilder messageBuilder = new StringBuilder();
            messageBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
            messageBuilder.Append("\r\n");

            if (!string.IsNullOrEmpty(Code1.Message))
            {
                string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                bool isFrist = true;
                // Each split piece is used as a resource key. The first line gets the localized
                // Device label plus ": ". After that the prefix becomes spaces of the same length,
                // so later lines line up under the first. For a Message of A CRLF B, the text
                // reads "<label>: <A>" and then "<spaces><B>".
                foreach (string error in Code1.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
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
        }
    }
}
