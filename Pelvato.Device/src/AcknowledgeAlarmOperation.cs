/*
 * Acknowledges smart-diagnostics alarms. A simulated or offline device never reaches the
 * transmitter: the code zeroes "SMART_FLUID" locally and reports success. A live device gets the
 * acknowledge write, and a status that is not good becomes a localized rejection dialog instead of
 * an exception.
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
    /// AcknowledgeAlarmOperation
    /// </summary>
    public class AcknowledgeAlarmOperation :OperationBase, IOperation
    {
        /// <summary>
        /// Constructor for AcknowledgeAlarmOperation
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public AcknowledgeAlarmOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Acknowledges the smart diagnostics alarms
        /// </summary>
        /// <returns>Execution status</returns>
        public override bool Execute()
        {
            // Acknowledging events
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                // The status of this local write is not checked, so the simulated path returns
                // true even if the write fails.
                Device.Write("SMART_FLUID",0);
                return true;
            }
            // Writing 1 to "smartDiagACKReset" acknowledges the active alarms on a live device.
            StatusCode code = this.Device.Write("smartDiagACKReset", 1);
            if (!StatusCode.IsGood(code))
            {
                // A rejected write shows the device's translated message lines and returns false.
                System.Text.StringBuilder message = new StringBuilder();
                // The heading line comes first, then one line per status message line, then a
                // timestamp.
                message.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                message.Append("\r\n");
                if (!string.IsNullOrEmpty(code.Message))
                {
                    string preMessage = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool first = true;
                    // The status message is split on CRLF, and each piece is used as a resource
                    // key, so every line is translated on its own.
                    foreach (string m in code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                    {
                        message.Append(preMessage);
                        message.Append(this._DeviceWidget.ResourceProvider.GetString(m));
                        message.Append("\r\n");
                        if (first)
                        {
                            // Only the first line shows the "Device: " label; later lines get the
                            // same number of spaces so they line up under it.
                            preMessage = new string(' ', preMessage.Length);
                            first = false;
                        }
                    }
                }
                // The timestamp ends the message with no trailing line break.
                message.Append(DateTime.Now.ToString());

                // The dialog has no buttons and shows the hand icon, with its title taken from
                // resources.
                ProlinkMessageBox.Show(message.ToString(),
                        this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                        MessageBoxButtons.None,
                        System.Windows.MessageBoxImage.Hand);
                return false;
            }

            // A good status needs no feedback, so success is silent.
            return true;
        }

    }
}
