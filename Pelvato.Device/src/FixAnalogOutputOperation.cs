/*
 * Fixes a device's analog output current at the value the user entered in the widget item
 * "SetOutputTo". Execute chooses the path. On a connection whose type contains "simulation" or
 * "offline", it range-checks the value, echoes it into "AnalogOutput" and updates the
 * "PVFixed_byDeviceStatus_3" status control. When the HART feature is on and neither the
 * simulation nor the offline feature is, it writes the value to the device. Both paths call
 * FixAnalogOutput, which skips the device write on a simulated or offline connection and shows a
 * message box when the device rejects the write.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System;
using System.Windows;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    public class FixAnalogOutputOperation : SequenceOperationBase, IOperation
    {
        /// <summary>
        /// Device type code that gets the narrower 3.5 to 23 range in the simulated range check,
        /// instead of 3.75 to 23.25.
        /// </summary>
        private const int GasAnalyzerDeviceTypeCode = 61;

        public FixAnalogOutputOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
            DeviceDataConfiguration = deviceDataConfiguration;
        }

        /// <summary>
        /// Returns true only when some branch ran FixAnalogOutput and it succeeded; if neither the
        /// simulated/offline connection branch nor the live HART branch applies, result stays
        /// false. Every failure returns false at once, before the status control is touched.
        /// </summary>
        public override bool Execute()
        {
            var statusControl = default(IProLinkStatusControl);            
            var result = false;            

            // A missing item or a null value ends the operation with false and shows no message.
            var item = _DeviceWidget.GetItem("SetOutputTo");
            if (item == null || item.Value == null)
            {
                return false;
            }            

            if (item.Value != null)
            {
                // The connection type string, not the feature flags, selects this path, so this
                // block and the HART block below are tested independently of each other.
                if (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))
                {
                    // Example: on a device with any other type code, 2.0 is out of range (below
                    // 3.75) and 12.0 is in range; on type code 61, 3.6 passes but 23.1 fails.
                    if ((Device.Identity.DeviceTypeCode != GasAnalyzerDeviceTypeCode && (Convert.ToDouble(item.Value) < 3.75 || Convert.ToDouble(item.Value) > 23.25)) ||
                        (Device.Identity.DeviceTypeCode == GasAnalyzerDeviceTypeCode && (Convert.ToDouble(item.Value) < 3.5 || Convert.ToDouble(item.Value) > 23)))
                    {
                        // Zero is out of range yet accepted: the output is echoed as 4.0 and the
                        // nonzero block below is skipped, so an entry of 0 ends with the status
                        // False.
                        if (Convert.ToDouble(item.Value) == 0)
                        {
                            result = FixAnalogOutput(item.Value);
                            if (result)
                            {
                                Device.Write("AnalogOutput", 4.0);
                                item.IsHot = false;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            // Any other out-of-range value shows the error and stops without
                            // writing anything.
                            DisplayOutofRangeValueMessage();
                            return false;
                        }
                    }
                    // Reached for in-range values, and the entered value itself is echoed into
                    // AnalogOutput.
                    if (Convert.ToDouble(item.Value) != 0)
                    {
                        result = FixAnalogOutput(item.Value);
                        if (result)
                        {
                            Device.Write("AnalogOutput", item.Value);    //On success Analog Output will be set.
                            item.IsHot = false;
                        }
                        else
                        {                            
                            return false;
                        }
                    }
                }
                // Live HART device: FixAnalogOutput performs the real write to PVFixedCurrent, and
                // AnalogOutput is not echoed here.
                if (Device.IsFeatureEnabled("IsHart") && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                {
                    result = FixAnalogOutput(item.Value);
                    if (result)
                    {
                        item.IsHot = false;
                    }
                    else
                    {                        
                        return false;
                    }
                }
            }

            // The status control reflects the outcome only on a simulated or offline connection:
            // True when the fix succeeded with a nonzero value, and False for zero or for failure.
            if (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))
            {
                statusControl =
                _DeviceWidget.GetControl("PVFixed_byDeviceStatus_3") as IProLinkStatusControl;
                if (statusControl != null)
                {
                    if (Convert.ToBoolean(result))
                    {
                        if (Convert.ToDouble(item.Value) == 0)
                        {
                            Device.Write("PVFixed_byDeviceStatus_3", false);
                            statusControl.SetStatus("False");
                        }
                        else
                        {
                            Device.Write("PVFixed_byDeviceStatus_3", true);
                            statusControl.SetStatus("True");
                        }
                    }
                    else
                    {
                        Device.Write("PVFixed_byDeviceStatus_3", false);
                        statusControl.SetStatus("False");
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Shows the localized out-of-range error with the current time, then blanks the status
        /// control text so that it shows neither True nor False.
        /// </summary>
        public void DisplayOutofRangeValueMessage()
        {
            ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("outofrange") + " \n " + DateTime.Now.ToString(),_DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
            var statusControl =
                _DeviceWidget.GetControl("PVFixed_byDeviceStatus_3") as IProLinkStatusControl;
            if (statusControl != null)
            {
                statusControl.SetStatus(string.Empty);
            }
        }

        /// <summary>
        /// Writes 0 to PVFixedCurrent and returns true only when the device reports a good status.
        /// </summary>
        public bool UnFixAnalogOutput()
        {
            var status = Device.Write("PVFixedCurrent", 0);
            if (!StatusCode.IsGood(status))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true without contacting the device on a simulated or offline connection;
        /// otherwise it writes fixingValue to PVFixedCurrent. Only a status that StatusCode.IsError
        /// flags counts as failure, so any other status returns true.
        /// </summary>
        public bool FixAnalogOutput(object fixingValue)
        {
            StatusCode status = StatusCode.Good;
            bool results = false;

            if (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))
            {
                results = true;
            }
            else
            {
                ItemValueCollection itemvalues = new ItemValueCollection();
                ItemResultCollection results1;
                DiagnosticInfoCollection diagnositics;
                // The value is passed on unconverted, as the only item of a batch write.
                ItemValue item = new ItemValue { Name = "PVFixedCurrent", Value = fixingValue };

                itemvalues.Add(item);
                status = Device.Write(
                    new OperationContext()
                    , itemvalues, out results1, out diagnositics);

                if (StatusCode.IsError(status))
                {

                    var statusBuilder = new System.Text.StringBuilder();
                    statusBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")); statusBuilder.Append("\r\n");

                    // Each CRLF-separated line of the status message is looked up as a resource
                    // key. The first line gets the localized Device label, and later lines get the
                    // same number of spaces so that they line up under it.
                    if (!string.IsNullOrEmpty(status.Message))
                    {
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
                    // The timestamp closes the message, after the device lines.
                    statusBuilder.Append(DateTime.Now.ToString());
                    ProlinkMessageBox.Show(statusBuilder.ToString(),_DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    results = false;
                }
                else
                {
                    results = true;
                }
            }
            return results;
        }

    }
}
