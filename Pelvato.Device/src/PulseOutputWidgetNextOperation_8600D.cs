/*
 * Applies the pulse output mode chosen from three options on a screen. Execute checks each option
 * item on the widget. For an option whose value reads "True", it writes a mode number to the
 * device's PulseOutputMode item, and only on a good write does it store a matching code in that
 * option's data item definition. GetCommandStatus reports a failed write in an error dialog and
 * clears the returnStatus field, which Execute returns at the end.
 */
namespace Pelvato.Device
{
    using System;
    using System.Text;
    using System.Windows;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;
    
    /// <summary>
    /// This class is designed for go to next widget
    /// </summary>
    internal class PulseOutputWidgetNextOperation_8600D : WriteHotItemsOperation
    {
        /// <summary>
        /// Variable to hold return status value
        /// </summary>
        private bool returnStatus = true;

        /// <summary>
        /// Initializes a new instance of the PulseOutputWidgetNextOperation_8600D class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">DeviceDataConfiguration</param>
        public PulseOutputWidgetNextOperation_8600D(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Overridden method
        /// </summary>
        /// <returns>true if success</returns>
        public override bool Execute()
        {
            StatusCode writeStatusCode = null;
            // The three options are checked in this order, and every one reading "True" is
            // written, so the last such write sets the device mode.
            string[] dataItem = { "PulseOutputModeScaledVolumetric", "PulseOutputModeScaledVelocity", "PulseOutputModeScaledMass" };
            for (int i = 0; i < dataItem.Length; ++i)
            {
                DataItemDefinition def = this.Device.GetDataItemDefinition(dataItem[i]);
                DataItem item = this._DeviceWidget.GetItem(dataItem[i]);
                // Only an existing definition with a widget value whose text is exactly "True"
                // leads to a write; null or other text is skipped.
                if (def != null && item.Value != null && item.Value.ToString() == "True")
                {
                    switch (dataItem[i])
                    {
                        case "PulseOutputModeScaledVolumetric":
                            // Mode numbers run one above the stored codes: Volumetric writes 2 and
                            // stores "1", Velocity writes 3 and stores "2", and Mass writes 4 and
                            // stores "3".
                            writeStatusCode = this.Device.Write("PulseOutputMode", 2);
                            // Its return is ignored. The failure surfaces through returnStatus,
                            // and the IsGood check below leaves the definition unchanged.
                            this.GetCommandStatus(writeStatusCode);
                            if (StatusCode.IsGood(writeStatusCode))
                            {
                                def.Value = "1";
                            }

                            break;
                        case "PulseOutputModeScaledVelocity":
                            writeStatusCode = this.Device.Write("PulseOutputMode", 3);
                            this.GetCommandStatus(writeStatusCode);
                            if (StatusCode.IsGood(writeStatusCode))
                            {
                                def.Value = "2";
                            }

                            break;
                        case "PulseOutputModeScaledMass":
                            writeStatusCode = this.Device.Write("PulseOutputMode", 4);
                            this.GetCommandStatus(writeStatusCode);
                            if (StatusCode.IsGood(writeStatusCode))
                            {
                                def.Value = "3";
                            }

                            break;
                    }
                }
            }

            // True unless a write failed during this or an earlier Execute on this instance, since
            // the field is never set back to true.
            return this.returnStatus;
        }

        /// <summary>
        /// Handle write error
        /// </summary>
        /// <param name="code">error message</param>
        /// <returns>true or false</returns>
        private bool GetCommandStatus(StatusCode code)
        {
            // On success nothing is shown and returnStatus is returned as it stands.
            if (!StatusCode.IsGood(code))
            {
                StringBuilder message = new StringBuilder();
                message.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                message.Append("\r\n");
                if (!string.IsNullOrEmpty(code.Message))
                {
                    string prefix = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool first = true;
                    // Every line of the status message is treated as a resource key. The first
                    // line follows the localized Device label and ": ", and later lines are
                    // indented by the same width.
                    foreach (string line in code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                    {
                        message.Append(prefix);
                        message.Append(this._DeviceWidget.ResourceProvider.GetString(line));
                        message.Append("\r\n");
                        if (first)
                        {
                            prefix = new string(' ', prefix.Length);
                            first = false;
                        }
                    }
                }

                // The message closes with the local time, and the flag is cleared once the error
                // dialog has been shown.
                message.Append(DateTime.Now.ToString());
                ProlinkMessageBox.Show(message.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                this.returnStatus = false;
            }

            return this.returnStatus;
        }
    }
}
