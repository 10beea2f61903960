/*
 * Drives a device's analog output to its high or low alarm current, in two variants. Each Execute
 * reads "AlarmDirection" from the device first. In simulation or offline mode it writes a chosen
 * current only to the displayed "AnalogOutput" item. On a live HART connection it reads the alarm
 * level from the device and writes it to "PVFixedCurrent". A rejected write shows an error box
 * built from the status message and returns false; every other path, including one where neither
 * branch runs, returns true.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System;
using System.Windows;

namespace Pelvato.Device
{
    /// <summary>
    /// Drives the output to the alarm current chosen by "AlarmDirection": 0 selects the high alarm
    /// and any other value selects the low alarm.
    /// </summary>
    public class SimulateAlarmOperation : OperationBase, IOperation
    {

        public SimulateAlarmOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // This is read from the device before the mode is checked, so the read happens in
            // simulation and offline mode too.
            var alarmDirection = Device.ReadValue<int>("AlarmDirection");
            // Assigned only in the live HART branch; the simulated branch uses value1 instead.
            float value;
            // A connection that is neither simulation, offline nor HART matches neither branch, so
            // nothing is written and Execute still returns true.
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                float value1;
                // In simulation the shown output is the configured alarm current for the
                // selected direction.
                if (Convert.ToInt16(_DeviceWidget.GetItem("AlarmDirection").Value) == 0)
                {
                    // The direction here comes from the widget item, not from alarmDirection read
                    // above, so the simulated choice follows the shown value, which can differ
                    // from the device value the HART branch uses.
                    value1 = Convert.ToSingle(_DeviceWidget.GetItem("AOHigh_Alarm").Value);
                }
                else
                {
                    value1 = Convert.ToSingle(_DeviceWidget.GetItem("AOLow_Alarm").Value);
                }
                // Only the displayed output changes; PVFixedCurrent is not written in this branch.
                Device.Write("AnalogOutput", value1);
            }

            // The real write is made only on a live HART connection; simulation and offline stop
            // after the displayed value.
            if (Device.IsFeatureEnabled("IsHart") && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
            {
                // Same rule as the simulated branch, but using the device-read direction: 0 means
                // high alarm and anything else means low.
                if (alarmDirection == 0)
                {
                    value = Device.ReadValue<float>("AOHigh_Alarm");
                }
                else
                {
                    value = Device.ReadValue<float>("AOLow_Alarm");
                }
                var statusCode = Device.Write("PVFixedCurrent", value);
                // Failure is any status IsGood does not accept, a stricter test than the IsError
                // check the fix and unfix operations use.
                if (!StatusCode.IsGood(statusCode))
                {
                    var statusBuilder = new System.Text.StringBuilder();
                    // The box reads: the localized rejection line, then one line per part of the
                    // device message, then the current time.
                    statusBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")); statusBuilder.Append("\r\n");

                    if (!string.IsNullOrEmpty(statusCode.Message))
                    {
                        // Only the first message line carries the label; later lines get the same
                        // number of spaces so they line up. For example, with an 8-character
                        // label, "A\r\nB" gives the label plus A, then 8 spaces plus B. Each part
                        // is used as a resource key before it is appended.
                        var label = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool doOnce = true;
                        foreach (string message in statusCode.Message.Split(new[] { "\r\n" }, StringSplitOptions.None))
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
                    // The error box has already been shown, so the caller only needs the false
                    // result.
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Same as SimulateAlarmOperation, but it uses different alarm-level item names and fixed
    /// simulated currents.
    /// </summary>
    public class SimulateAlarmOperation8732E : OperationBase, IOperation
    {
        public SimulateAlarmOperation8732E(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            float value;
            // Read before the mode check as in the first class, but only the HART branch uses it.
            var alarmDirection = Device.ReadValue<int>("AlarmDirection");
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                float value1;
                if (Convert.ToInt16(_DeviceWidget.GetItem("AlarmDirection").Value) == 0)
                {
                    // In simulation, high alarm shows 22.6 mA and low alarm shows 3.75 mA.
                    value1 = (float)22.6;
                }
                else
                {
                    value1 = (float)3.75;
                }
                // Unlike the first class, the simulated current comes from no configured item, so
                // changing the alarm levels does not change what simulation shows.
                Device.Write("AnalogOutput", value1);
            }

            // The real write is made only on a live HART connection; simulation and offline stop
            // after the displayed value.
            if (Device.IsFeatureEnabled("IsHart") && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
            {
                if (alarmDirection == 0)
                {
                    // The live values come from high_alarm_level and low_alarm_level, not from
                    // AOHigh_Alarm and AOLow_Alarm.
                    value = Device.ReadValue<float>("high_alarm_level");
                }
                else
                {
                    value = Device.ReadValue<float>("low_alarm_level");
                }
                var statusCode = Device.Write("PVFixedCurrent", value);
                if (!StatusCode.IsGood(statusCode))
                {
                    // The error text is built the same way as in SimulateAlarmOperation.
                    var statusBuilder = new System.Text.StringBuilder();
                    statusBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")); statusBuilder.Append("\r\n");

                    if (!string.IsNullOrEmpty(statusCode.Message))
                    {
                        var label = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool doOnce = true;
                        foreach (string message in statusCode.Message.Split(new[] { "\r\n" }, StringSplitOptions.None))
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
                    return false;
                }
            }
            return true;
        }
    }
}
