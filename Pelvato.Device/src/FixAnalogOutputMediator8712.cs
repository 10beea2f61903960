/*
 * Fills the "SetOutputTo" field when the fixed-output widget subscribes, and writes reset values
 * when it closes. If the device flag "PVFixed_byDeviceStatus_3" reads true, the field gets the
 * current "AnalogOutput" value; otherwise it gets 0. On close it writes 0 to "PVFixedCurrent". In
 * simulation or offline mode it also writes 22.6 to "AnalogOutput" and 0 to the status flag.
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
    public class FixAnalogOutputMediator8712 : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public FixAnalogOutputMediator8712(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            if (Device.ReadValue<bool>("PVFixed_byDeviceStatus_3"))
            {
                if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                {
                    // Port out to current value
                    DataItem aoCurrentItem = _DeviceWidget.GetItem("AnalogOutput"); // without Modbus modification
                    if (aoCurrentItem != null && aoCurrentItem.Value != null)
                    {
                        _DeviceWidget.SetValue("SetOutputTo", aoCurrentItem.Value);
                    }
                }

                // This read runs in simulated and hardware mode alike. In simulation it replaces
                // the widget item value copied just above, so the field ends up holding the device
                // reading.
                float aoCurrent = Device.ReadValue<float>("AnalogOutput"); // without Modbus modification
                _DeviceWidget.SetValue("SetOutputTo", aoCurrent);
            }
            else
                _DeviceWidget.SetValue("SetOutputTo", 0);
        }
        
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();

            Device.Write("PVFixedCurrent", 0); // without Modbus modification
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                Device.Write("AnalogOutput", 22.6); // without Modbus modification
                Device.Write("PVFixed_byDeviceStatus_3", 0); // without Modbus modification
            }
        }
    }
}
