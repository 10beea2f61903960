/*
 * Keeps the totalizer Start, Stop and Reset buttons and the status control in step with the device
 * value "total_control". The status is refreshed on subscription, after each write and on every
 * device value change, so a write from a button is followed by a fresh read. In simulation mode
 * the refresh returns before changing any control.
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
using ProLink.Core.UI;

namespace Pelvato.Device
{
    public class TotalizerControlMediator8712ERF : WidgetMediatorBase, IWidgetMediator, IDisposable
    {

        public TotalizerControlMediator8712ERF(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            GetTotalizerStatus();
        }

        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            GetTotalizerStatus();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            GetTotalizerStatus();
        }

        public void GetTotalizerStatus()
        {
            int value = Device.ReadValue<int>("total_control"); // without modbus modification

            IProLinkControl item = _DeviceWidget.GetControl("TotalizerControl");
            IProLinkControl item2 = _DeviceWidget.GetControl("Start");
            IProLinkControl item3 = _DeviceWidget.GetControl("Stop");
            IProLinkControl item4 = _DeviceWidget.GetControl("Reset");

            // All four controls must be found, or the refresh leaves every control as it was.
            if (item == null || item2 == null || item3 == null || item4 == null)
            {
                return;
            }

            IProLinkStatusControl statusControl = item as IProLinkStatusControl;

            // Only the simulation flag is checked, unlike the other mediators, so offline mode
            // still applies the mapping below.
            if (Device.IsFeatureEnabled("IsSimulation"))
            {
                /// Meter is off line, CMD 19, 20 are disabled
                value = 3;
                return;
            }


            // Mapping: 1 shows Start and disables Start; 2 shows Stop and disables Stop; 4
            // disables Reset and leaves the status text as it was. Any other value, such as 0 or
            // 3, changes nothing.
            if (value == 1)
            {
                // Start is selected
                statusControl.SetStatus("Start");
                _DeviceWidget.DisableControl(item2);
                _DeviceWidget.EnableControl(item3);
                _DeviceWidget.EnableControl(item4);

            }
            else if (value == 2)
            {
                // Stop is selected
                statusControl.SetStatus("Stop");

                //Handle CMD to Start and Stop
                _DeviceWidget.DisableControl(item3);
                _DeviceWidget.EnableControl(item2);
                _DeviceWidget.EnableControl(item4);
            }
            else if (value == 4)
            {
                // In the 4 case both Start and Stop are enabled.
                _DeviceWidget.DisableControl(item4);
                _DeviceWidget.EnableControl(item3);
                _DeviceWidget.EnableControl(item2);
            }
        }
    }
}
