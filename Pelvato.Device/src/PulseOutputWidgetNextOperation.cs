/*
 * Applies the pulse output mode chosen on a screen. Execute checks four option items on the
 * widget. For each option whose value reads "True", it writes a mode number to the device's
 * PulseOutputMode item. Only when that write succeeds does it store a matching code in that
 * option's data item definition. GetCommandStatus turns a failed write into an error dialog and
 * clears the returnStatus field, which Execute returns after the loop.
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
    internal class PulseOutputWidgetNextOperation : WriteHotItemsOperation
    {
        /// <summary>
        /// Variable to hold return status value
        /// </summary>
        private bool returnStatus = true;

        /// <summary>
        /// Initializes a new instance of the PulseOutputWidgetNextOperation class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">DeviceDataConfiguration</param>
        public PulseOutputWidgetNextOperation(IDeviceWidget DeviceDataConfiguration)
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
            // Options are checked in this order. If more than one reads "True", each is written in
            // turn, so the device keeps the mode of the last one written.
            string[] dataItem = { "PulseOutputModeScaledVolumetric", "PulseOutputModeScaledVelocity", "PulseOutputModeScaledMass", "PulseOutputModeCorrectedScaledVol" };
            for (int i = 0; i < dataItem.Length; ++i)
            {
                DataItemDefinition def = this.Device.GetDataItemDefinition(dataItem[i]);
                DataItem item = this._DeviceWidget.GetItem(dataItem[i]);
                // An option is acted on only when its definition exists and the text of its widget
                // value is exactly "True". A null value or any other text skips it without a
                // write.
                if (def != null && item.Value != null && item.Value.ToString() == "True")
                {
                    switch (dataItem[i])
                    {
                        case "PulseOutputModeScaledVolumetric":
                            // The device mode is one above the stored code: Volumetric writes 2
                            // and stores "1", Velocity writes 3 and stores "2", Mass writes 4 and
                            // stores "3", and Corrected writes 5 and stores "4".
                            writeStatusCode = this.Device.Write("PulseOutputMode", 2);
                            // The returned flag is not read here. A failure is recorded in
                            // returnStatus, and the IsGood check below keeps the definition
                            // unchanged.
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
                        case "PulseOutputModeCorrectedScaledVol":
                            writeStatusCode = this.Device.Write("PulseOutputMode", 5);
                            this.GetCommandStatus(writeStatusCode);
                            if (StatusCode.IsGood(writeStatusCode))
                            {
                                def.Value = "4";
                            }

                            break;
                    }
                }
            }

            // Stays true unless some write failed in this call or in an earlier Execute on the
            // same instance, since nothing sets the field back to true.
            return this.returnStatus;
        }

        /// <summary>
        /// Handle write error
        /// </summary>
        /// <param name="code">error message</param>
        /// <returns>true or false</returns>
        private bool GetCommandStatus(StatusCode code)
        {
            // A good status shows nothing and returns the current returnStatus, so the result
            // still reflects any earlier failure.
            if (!StatusCode.IsGood(code))
            {
                StringBuilder message = new StringBuilder();
                message.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                message.Append("\r\n");
                if (!string.IsNullOrEmpty(code.Message))
                {
                    string prefix = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool first = true;
                    // Each line of the device message is looked up as a resource key. The first
                    // line gets the localized Device label plus ": ", and later lines get the same
                    // number of spaces, so "A\r\nB" lists the text for A after the label and the
                    // text for B aligned under it.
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

                // The local time ends the message, and returnStatus is cleared after the dialog is
                // shown.
                message.Append(DateTime.Now.ToString());
                ProlinkMessageBox.Show(message.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                this.returnStatus = false;
            }

            return this.returnStatus;
        }
    }
}
