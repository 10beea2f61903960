/*
 * Releases a fixed pulse output. In simulation or offline it resets the local pulse value and the
 * PULSE_OUT_FIXED flag to 0. Online it writes 0 to "pulse_output_test" and shows a formatted error
 * box when the transmitter rejects the write.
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
    /// This class brings Unfix Pulse Output 8712E Operation
    /// </summary>
    public class UnFixPulseOutputOperation8712E : OperationBase, IOperation
    {
        /// <summary>
        /// Initializes a new instance of "UnFixPulseOutputOperation8712E" class
        /// </summary>
        /// <param name="deviceDataConfiguration">Device Data Configuration</param>
        public UnFixPulseOutputOperation8712E(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Executes the operation within.
        /// </summary>
        /// <returns>true if operation succeeded. Otherwise false</returns>
        public override bool Execute()
        {
            StatusCode Code1 = null;
            bool Result = false;

            if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
            {
                // Matches the zero case of the fix operation: a value of 0 and a flag of 0 clear
                // the fixed state locally.
                this.Device.Write("pulse_output_value", 0);
                this.Device.Write("PULSE_OUT_FIXED", 0);
            }
            else
            {
                // Writing 0 to the test item is how the online path releases the output.
                Code1 = this.Device.Write("pulse_output_test", 0);
                if (!StatusCode.IsGood(Code1))
                {
                    Result = false;
                    StringBuilder error = new StringBuilder();
                    error.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    error.Append("\r\n");
                    if (!string.IsNullOrEmpty(Code1.Message))
                    {
                        string indent = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;
                        // Each message line becomes a translated resource string; the first
                        // follows a "Device: " label and later lines are indented to match.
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

                    error.Append(System.DateTime.Now.ToString());

                    ProlinkMessageBox.Show(error.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                }
            }

            return Result;
        }
    }
}
