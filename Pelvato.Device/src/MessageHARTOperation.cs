/*
 * Writes the "Message" item through a special path when its text is "HART5" or "HART7" and the
 * device identity matches one of four type-code and revision combinations; every other case goes
 * straight to the base Execute. On the special path, a guard check runs first and a dialog
 * follows, and only after a good message write does the code clear the hot item, mark the status
 * widget's protocol as not connected, set the communication status and disconnect. The remaining
 * hot items are then written, and an error status becomes a rejection dialog that ends the
 * operation with false.
 */
namespace Pelvato.Device
{
    using System.Windows;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;
    using System;
    using System.Text;
    using ProLink.Core.UI;

    /// <summary>
    /// The command class for writing HART Message.
    /// </summary>
    public class MessageHARTOperation : ValidateFinalAssemblyNumberOperation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageHARTOperation"/> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public MessageHARTOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// The method executes HART Message Writing.
        /// </summary>
        /// <returns>The status of the execute method.</returns>
        public override bool Execute()
        {
            // Only the write inside the dialog-result branch assigns this, so the good-status
            // check below sees whatever that branch left, null included.
            StatusCode statusCode = null;

            //// Get the modified Cached data value
            var messageItem = this._DeviceWidget.GetItem("Message");

            // Without a Message item there is nothing to inspect, so the operation fails without
            // calling base.Execute.
            if (messageItem == null)
            {
                return false;
            }

            // "HART5" matches type code 115 at field revision 2 or higher, or type code 111 at any
            // revision; "HART7" matches 58 at revision 3 or higher, or 60 at any revision. For
            // example, "HART7" on type 58 revision 2 does not match and falls through to
            // base.Execute.
            if ((messageItem.Text == "HART5" &&
                 ((this.Device.Identity.DeviceTypeCode == 115 && this.Device.Identity.FieldDeviceRevision >= 2) ||
                  this.Device.Identity.DeviceTypeCode == 111)) ||
                (messageItem.Text == "HART7" &&
                 ((this.Device.Identity.DeviceTypeCode == 58 && this.Device.Identity.FieldDeviceRevision >= 3) ||
                  this.Device.Identity.DeviceTypeCode == 60)))
            {
                // If this check fails, the operation stops with false before any dialog or write.
                if (!this.DeathByStupidity())
                {
                    return false;
                }

                if (ProlinkMessageBox.Show(this.Device.ResourceProvider.GetString("DisconnectMsg_HART5_and_HART7"), this.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK) ==
                    MessageBoxResults.Yes)
                {
                    statusCode = this.Device.Write("Message", messageItem.Text);
                }

                // The connection is torn down only after the message write returns a good status.
                if (StatusCode.IsGood(statusCode))
                {
                    this._DeviceWidget.ClearHotItem("Message");

                    var dataStatusWidget = this.Device.Context.GetWidget("DeviceInfoWidgetScreen");
                    // The status widget and its ProtocolName control are both optional, so a
                    // missing one skips only the status update.
                    if (dataStatusWidget != null)
                    {
                        var protocolName = dataStatusWidget.GetControl("ProtocolName") as IProLinkStatusControl;
                        if (protocolName != null)
                        {
                            protocolName.SetStatus("DeviceNotConnected");
                        }
                    }

                    this.Device.DeviceCommunicationStatus = 1;

                    // A connection type containing "simulation" or "offline" closes the data
                    // source directly; any other type disconnects through the connection service
                    // by device ID.
                    if (this._DeviceWidget.Context.Device.Identity.ConnectionType.Contains("simulation") ||
                        this._DeviceWidget.Context.Device.Identity.ConnectionType.Contains("offline"))
                    {
                        //// simulation / offline connection type.
                        this._DeviceWidget.Device.DataSource.Disconnect();
                    }
                    else
                    {
                        this._DeviceWidget.Context.ConnectionService.DisconnectDevice(this._DeviceWidget.Context.Device.DeviceID);
                    }
                }

                // This runs whether or not the message write or the disconnect happened, so other
                // pending hot items are still written.
                statusCode = this._DeviceWidget.WriteHotItems();
                if (StatusCode.IsError(statusCode))
                {
                    var builder = new StringBuilder();
                    builder.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    builder.Append("\r\n");
                    // An empty message gives a dialog with only the header line and the timestamp.
                    if (!string.IsNullOrEmpty(statusCode.Message))
                    {
                        string deviceLabel = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";

                        bool first = true;
                        // Each line of the status message is looked up as a resource key. For
                        // example, "A\r\nB" gives "Device: " plus the text for A, then a line of
                        // spaces of the same width plus the text for B.
                        foreach (var reason in statusCode.Message.Split(
                            new string[] { "\r\n" },
                            StringSplitOptions.None))
                        {
                            builder.Append(deviceLabel);
                            builder.Append(this._DeviceWidget.ResourceProvider.GetString(reason));
                            builder.Append("\r\n");

                            if (first)
                            {
                                deviceLabel = new string(' ', deviceLabel.Length);
                                first = false;
                            }
                        }
                    }

                    builder.Append(System.DateTime.Now.ToString());
                    ProlinkMessageBox.Show(
                        builder.ToString(),
                        this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                        MessageBoxButtons.OK,
                        MessageBoxImage.Hand);
                    // An error ends the operation here, and base.Execute is not called.
                    return false;
                }
            }

            return base.Execute();
        }
    }
}
