/*
 * Manages the pulse-output test field when its widget subscribes, and writes reset values when it
 * closes. On subscription, if "PULSE_OUT_FIXED" reads true and the widget defines that item,
 * "pulse_output_test1" is filled from "pulse_output_value". In simulation or offline mode, the
 * fixed flag and "pulse_output_test" are then written back to 0 at once. On close, the fixed flag
 * (where defined), the test value and, in simulation or offline mode, the pulse value are written
 * to 0. The test-value write is skipped for one device type code.
 */
using System;
using System.Windows;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    public class PulseOutputFixUnfixtMediator8712 : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public PulseOutputFixUnfixtMediator8712(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
             : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // only for 8762, there is no FIXED variable for 8760, 8721, 8735, 8741, 8746,
            DataItem FixedItem = _DeviceWidget.GetItem("PULSE_OUT_FIXED");
            // The && evaluates the device read first, so the read happens even when the widget
            // lacks the item. Both conditions must hold to take the fixed branch.
            if (Device.ReadValue<bool>("PULSE_OUT_FIXED") && FixedItem != null) // Fix without Modbus modification
            {
                if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                {
                    // Port old value to new value
                    DataItem pulseOutputItem = _DeviceWidget.GetItem("pulse_output_value"); // without Modbus modification
                    if (pulseOutputItem != null && pulseOutputItem.Value != null)
                    {
                        // Uses the widget item's value rather than a device read, and skips the
                        // copy when that item is missing or empty.
                        _DeviceWidget.SetValue("pulse_output_test1", pulseOutputItem.Value); // without Modbus modification
                    }
                    Device.Write("PULSE_OUT_FIXED", 0); // without Modbus modification
                    Device.Write("pulse_output_test", 0); // without Modbus modification
                }
                else
                {
                    // On hardware the field takes the value read from the device as a float.
                    float pulseOutputPct = Device.ReadValue<float>("pulse_output_value"); // without Modbus modification
                    _DeviceWidget.SetValue("pulse_output_test1", pulseOutputPct);
                }
            }
            else
            {
                // When not fixed, or when the widget has no fixed item, the field shows 0.
                _DeviceWidget.SetValue("pulse_output_test1", 0);

            }
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();

            // Guarded by the widget item, like the subscription path, so the flag is only written
            // where the widget defines it.
            if ((_DeviceWidget.GetItem("PULSE_OUT_FIXED") != null))
                Device.Write("PULSE_OUT_FIXED", 0); // without Modbus modification

            if (Device.Identity.DeviceTypeCode != 0x3A)
                Device.Write("pulse_output_test", 0); // without Modbus modification

            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                Device.Write("pulse_output_value", 0); // without Modbus modification
            }
        }
    }
}
