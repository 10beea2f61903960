/*
 * Resets the smart-diagnostics event counter. The reset is written to the device before the mode
 * is checked, so simulated and offline devices also get the write, but their status is ignored. A
 * live device that rejects the write gets a localized message, and Execute returns false. Success
 * on either path returns true with no dialog.
 */
using System;
using System.Text;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System.Linq;

namespace Pelvato.Device
{
    /// <summary>
    /// Resets events for smart diagnostics view
    /// </summary>
    public class SmartResetOperation : OperationBase, IOperation
    {
        #region Constructor

        /// <summary>
        /// SmartResetOperation Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public SmartResetOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        #endregion

        #region IOperation Members

        /// <summary>
        /// Resets events for Smart diagnostics view.
        /// </summary>
        /// <returns>Status of execution</returns>
        public override bool Execute()
        {
            //Resetting events
            StatusCode code = this.Device.Write("smartDiagCounterReset", 1);
            // In simulated or offline mode the write status is ignored, and the local counter is
            // zeroed to show the reset.
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                Device.Write("smartDiagCounter", 0);
                return true;
            }
            else if (!StatusCode.IsGood(code))
            {
                // The rejection text is built the same way as in the alarm acknowledgement: a
                // heading, the translated device lines, then a timestamp.
                System.Text.StringBuilder message = new System.Text.StringBuilder();
                message.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                message.Append("\r\n");
                // An empty or null status message skips the per-line block, so the dialog shows
                // only the heading and the time.
                if (!string.IsNullOrEmpty(code.Message))
                {
                    string preMessage = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool first = true;
                    foreach (string m in code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                    {
                        message.Append(preMessage);
                        message.Append(this._DeviceWidget.ResourceProvider.GetString(m));
                        message.Append("\r\n");
                        if (first)
                        {
                            // For example, an 8-character label is replaced by 8 spaces for the
                            // second and later lines.
                            preMessage = new string(' ', preMessage.Length);
                            first = false;
                        }
                    }
                }
                message.Append(DateTime.Now.ToString());

                // The dialog has no buttons, so the user only dismisses it.
                ProlinkMessageBox.Show(message.ToString(),
                        this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                        MessageBoxButtons.None,
                        System.Windows.MessageBoxImage.Hand);
                // False tells the caller the counter was not reset on the device.
                return false;
            }
            // Reached only on a live device whose reset write came back good.
            return true;
        }

        #endregion
    }
}
