/*
 * Releases a fixed loop current. Execute only calls FixAnalogOutput(0). When the connection type
 * text contains "simulation" or "offline", that method resets the shown output and the
 * fixed-status flag locally. Otherwise it writes the value to "PVFixedCurrent" on the device and
 * shows an error box if the write reports an error.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System;
using System.Windows;

namespace Pelvato.Device
{
    /// <summary>
    /// Releases a fixed output by treating it as a fix at 0.
    /// </summary>
    public class UnFixAnalogOutputOperation : OperationBase, IOperation
    {

        public UnFixAnalogOutputOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// This always passes 0, the value the fix operation also treats as a release.
        /// </summary>
        public override bool Execute()
        {
            return FixAnalogOutput(0);
        }

        /// <summary>
        /// This takes any value, but in simulation or offline mode the argument is ignored and only
        /// the local reset is made.
        /// </summary>
        public bool FixAnalogOutput(object fixingValue)
        {
            var result = false;

            // In simulation or offline mode the output returns to 4.0 mA and the fixed flag is
            // cleared locally; no device write is made.
            if (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))
            {
                var statusControl = default(IProLinkStatusControl);
                statusControl =
                _DeviceWidget.GetControl("PVFixed_byDeviceStatus_3") as IProLinkStatusControl;

                // 4.0 mA is the same output the fix operation shows when it releases in
                // simulation. None of these writes has its status checked.
                Device.Write("AnalogOutput", 4.0);
                Device.Write("PVFixed_byDeviceStatus_3", false);
                // This assumes the status control exists; unlike the fix operation, there is no
                // null check here.
                statusControl.SetStatus("False");
            }
            else
            {

                // No IsHart check is made here: any connection type without "simulation" or
                // "offline" gets the device write.
                ItemValueCollection itemvalues = new ItemValueCollection();
                ItemResultCollection results1;
                DiagnosticInfoCollection diagnositics;
                ItemValue item = new ItemValue { Name = "PVFixedCurrent", Value = fixingValue };

                itemvalues.Add(item);
                StatusCode status = Device.Write(
                   new OperationContext(), itemvalues, out results1, out diagnositics);

                // Only a status that IsError accepts counts as a failure; any other status sets
                // the result to true.
                if (StatusCode.IsError(status))
                {

                    var statusBuilder = new System.Text.StringBuilder();
                    statusBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")); statusBuilder.Append("\r\n");

                    if (!string.IsNullOrEmpty(status.Message))
                    {
                        // Later message lines replace this label with spaces of equal length, so
                        // they align under the first line.
                        var label = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool doOnce = true;
                        foreach (string message in status.Message.Split(new[] { "\r\n" }, StringSplitOptions.None))
                        {
                            statusBuilder.Append(label);
                            statusBuilder.Append(_DeviceWidget.ResourceProvider.GetString(message));
                            statusBuilder.Append("\r\n");
                            if (doOnce)
                            {
                                label = new string(' ', label.Length);
                                doOnce = false;
                            }
                        }
                    }
                    statusBuilder.Append(DateTime.Now.ToString());
                    ProlinkMessageBox.Show(statusBuilder.ToString(),_DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    result = false;
                }
                else
                {
                    result = true;
                }
            }
            // This stays false after the simulation or offline branch, because only a device write
            // that is not an error sets it to true.
            return result;
        }

    }
}
