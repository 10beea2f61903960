/*
 * Resets the elapsed value on the device after the user confirms a warning dialog. The write of 1
 * to ElapsedReset happens only when the device has the IsHart feature. A rejected write shows the
 * localized rejection text and returns false. Declining the dialog, or a device without the
 * feature, returns true without writing.
 */
namespace Pelvato.Device
{
    using NLog;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;
    using System;
    using System.Text;
    using System.Windows;

    /// <summary>
    /// Operation class for ElapsedReset
    /// </summary>
    internal class ElapsedResetOperation : OperationBase, IOperation
    {
        /// <summary>Initializes a new instance of the <see cref="ElapsedResetOperation" /> class.</summary>
        /// <param name="DeviceDataConfiguration">The device data.</param>
        public ElapsedResetOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>Executes this instance.</summary>
        /// <returns>Returns <see cref="bool" />value.</returns>
        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(base._DeviceWidget.ResourceProvider.GetString("ElapsedResetWarningmessage"), base._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes)
            {
                if (Device.IsFeatureEnabled("IsHart"))
                {
                    // Writing 1 is the reset command; the value is not read back afterwards.
                    var code = Device.Write("ElapsedReset", 1);
                    if (StatusCode.IsGood(code))
                    {
                        return true;
                    }

                    // Same message layout as the other operations: header, each status message
                    // line looked up as a resource key with an aligned Device prefix on the first,
                    // then the local time.
                    var sb = new System.Text.StringBuilder();
                    sb.Append(base._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    sb.Append("\r\n");
                    if (!string.IsNullOrEmpty(code.Message))
                    {
                        var indent = base._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        var isFirstLine = true;
                        foreach (var line in code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            sb.Append(indent);
                            sb.Append(base._DeviceWidget.ResourceProvider.GetString(line));
                            sb.Append("\r\n");
                            if (isFirstLine)
                            {
                                indent = new string(' ', indent.Length);
                                isFirstLine = false;
                            }
                        }
                    }
                    sb.Append(DateTime.Now.ToString());
                    ProlinkMessageBox.Show(sb.ToString(), base._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);

                    return false;
                }

                // Confirmed but the feature is absent: nothing is written, and true is returned.
                return true;
            }

            return true;
        }
    }
}
