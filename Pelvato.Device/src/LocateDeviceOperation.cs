/*
 * Reads the "SquawkControlCode" item from the device once per Execute and reports the outcome in a
 * message box. A rejected read shows the device's status lines, each translated through the
 * resource provider and aligned under a Device label, and returns false. A good read shows an OK
 * box with the "find_device_help_cancel" text and returns true.
 */
using System;
using System.Text;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    /// <summary>
    /// Locate Device Operation
    /// </summary>
    public class LocateDeviceOperation : OperationBase, IOperation
    {
        /// <summary>
        /// Receives the read value. Execute stores it, but only the status code of the read decides
        /// the outcome.
        /// </summary>
        object value;

        /// <summary>
        /// These fields keep the last run's result and are overwritten by each Execute.
        /// </summary>
        bool ReturnStatus;
        StatusCode Code;
        #region Constructor

        /// <summary>
        /// LocateDeviceOperation
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public LocateDeviceOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        #endregion

        #region IOperation Members

        /// <summary>
        /// Checks Code to Locate Device
        /// </summary>
        /// <returns>Device locate status</returns>
        public override bool Execute()
        {

            Code = Device.Read("SquawkControlCode", out value);
            if (!StatusCode.IsGood(Code))
            {
                System.Text.StringBuilder message = new System.Text.StringBuilder();
                message.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                message.Append("\r\n");
                if (!string.IsNullOrEmpty(Code.Message))
                {
                    string preMessage = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool first = true;
                    // The first message line follows the label and later lines are indented by the
                    // label's length, so multi-line device messages line up. The box ends with a
                    // timestamp.
                    foreach (string m in Code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                    {
                        message.Append(preMessage);
                        message.Append(this._DeviceWidget.ResourceProvider.GetString(m));
                        message.Append("\r\n");
                        if (first)
                        {
                            preMessage = new string(' ', preMessage.Length);
                            first = false;
                        }
                    }
                }
                message.Append(DateTime.Now.ToString());

                ProlinkMessageBox.Show(message.ToString(),
                        this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                        MessageBoxButtons.None,
                        System.Windows.MessageBoxImage.Hand);
                ReturnStatus = false;
            }

            else
            {
                // Unlike the error box, the success box uses an OK button and the Asterisk icon.
                ProlinkMessageBox.Show(this._DeviceWidget.ResourceProvider.GetString("find_device_help_cancel"),
                    this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Asterisk);
                ReturnStatus = true;
            }
            return this.ReturnStatus;
        }
           
        #endregion
    }
}
