/*
 * Resets the transmitter after the user confirms a warning. Execute shows the warning, then
 * requests the reset by reading the "ResetTransmitter" item. A good status brings up a success
 * box; a bad one goes to writeErrorMessage, which turns the device's status message into an error
 * box. When the warning is not confirmed, nothing is sent and true is returned.
 */
namespace Pelvato.Device
{
    using System;
    using System.Text;
    using System.Windows;
    using NLog;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;

    /// <summary>
    ///  Implements Master Reset operation for 8732E PCC 
    /// </summary>
    public class MasterResetOperation8712 : OperationBase, IOperation
    {
        /// <summary>
        ///  Creates an instance of the class MasterResetOperation8712
        /// </summary>
        /// <param name="DeviceDataConfiguration">Device data context</param>
        public MasterResetOperation8712(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Implments the root level Device "Master reset" operation.
        /// Does the start and processes of Master reset.
        /// </summary>        
        /// <returns>true if Related operation was sucessful else false.</returns>
        public override bool Execute()
        {
            if ((ProlinkMessageBox.Show(this._DeviceWidget.ResourceProvider.GetString("ResetTransmitterWarningmessage8712"), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning)) == MessageBoxResults.Yes)
            {
                object Value = null;
                StatusCode Code1 = null;
                // The reset is triggered by a Read of the command item; the value read back is not
                // used, only the status code.
                Code1 = this.Device.Read("ResetTransmitter", out Value);
                if (StatusCode.IsGood(Code1))
                {
                    ProlinkMessageBox.Show(this._DeviceWidget.ResourceProvider.GetString("ResetTransmitterSuccessfullmessage8712"), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                }
                else
                {
                    this.writeErrorMessage(Code1);
                    return false;
                }
            }

            // Reached both after a successful reset and when the user did not confirm.
            return true;
        }
        
        #region // Method to Write Error Message to the User
        /// <summary>
        /// Method to Write Error Message to the User.
        /// </summary>
        /// <param name="Code1">Code1 status Code</param>
        public void writeErrorMessage(StatusCode Code1)
        {
            // On Modbus with HART write protection enabled, the device message is replaced by the
            // "WriteProtect" key so the user sees the write-protect text. This changes the
            // StatusCode object passed in.
            if (this.Device.IsFeatureEnabled("IsModbus") && this.Device.Context.Device.ReadValue<bool>("HART_EnableWriteProtection"))
            {
                Code1.Message = "WriteProtect";
            }

            StringBuilder error = new StringBuilder();
            error.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
            error.Append("\r\n");
            if (!string.IsNullOrEmpty(Code1.Message))
            {
                string indent = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                Boolean first = true;
                // Each CRLF-separated line is a resource key; only the first line carries the
                // "Device: " label, and later lines are indented to the same width.
                foreach (string line in Code1.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                {
                    error.Append(indent);
                    error.Append(this._DeviceWidget.ResourceProvider.GetString(line));
                    error.Append("\r\n");

                    if (first)
                    {
                        indent = new string(' ', indent.Length);
                        first = false;
                    }
                }
            }

            // The box ends with the current local time.
            error.Append(System.DateTime.Now.ToString());
            ProlinkMessageBox.Show(error.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
        }
        #endregion
    }
}
