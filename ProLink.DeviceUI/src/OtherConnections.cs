/*
 * Shows which other connections a device reports, plus a Bluetooth indicator on some device types.
 * After subscription, each boolean result named X drives the visibility of control txtX. When the
 * OtherConnection value marks a USB connection, those controls are hidden and the
 * txtNoOtherConnections text is shown instead. The Bluetooth indicator is re-evaluated when the
 * subscription is set up and on every device value change.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class OtherConnections : WidgetMediatorBase
    {
        public OtherConnections(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            BluetoothConnection4700();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            BluetoothConnection4700();
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            bool usbConnection = false;
            var textBoxNoOtherConn = _DeviceWidget.GetControl("txtNoOtherConnections");
            if ((eventArgs != null && eventArgs.ItemValueResultCollection != null) && eventArgs.ItemValueResultCollection.Contains("OtherConnection")
                && (eventArgs.ItemValueResultCollection["OtherConnection"].Value) != null)
            {
                int otherConn;
                int.TryParse((eventArgs.ItemValueResultCollection["OtherConnection"].Value).ToString(), out otherConn);
                // Because && binds tighter than ||, the test is 64, or 0 on device type 78 or 70.
                // A value that fails to parse leaves otherConn at 0, which counts as USB on those
                // two types.
                if (otherConn == 64 || (Device.Identity.DeviceTypeCode == 78 || Device.Identity.DeviceTypeCode == 70) && otherConn == 0)
                {
                    usbConnection = true;
                }
            }
            if (eventArgs == null || eventArgs.ItemValueResultCollection == null)
            {
                return;
            }
            foreach (var result in eventArgs.ItemValueResultCollection)
            {
                if (result != null && result.Value != null)
                {
                    bool value;
                    // A value that isn't a boolean string parses to false and hides its control.
                    bool.TryParse((result.Value).ToString(), out value);
                    IProLinkControl co = _DeviceWidget.GetControl("txt" + result.Name);
                    if (co != null)
                    {
                        if (usbConnection)
                        {
                            co.Visible = false;
                            textBoxNoOtherConn.Visible = true;
                        }
                        else
                        {
                            co.Visible = value;
                            textBoxNoOtherConn.Visible = false;
                        }
                    }
                }
            }
        }

        public void BluetoothConnection4700()
        {
            // The indicator is updated only for device type codes 76, 78 and 79 with the
            // IsBLEDisplayDetected feature; for any other device its visibility is left as it is.
            if (Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 78 || Device.Identity.DeviceTypeCode == 79)
            {
                if (Device.IsFeatureEnabled("IsBLEDisplayDetected"))
                {
                    var txtWebBluetooth = _DeviceWidget.GetControl("txtWebBluetooth");
                    if (txtWebBluetooth != null)
                    {
                        // The indicator is visible only while BluetoothCommState reads 1.
                        txtWebBluetooth.Visible = (_DeviceWidget.Context.Device.ReadValue<ushort>("BluetoothCommState") == 1);
                    }
                }
            }
        }

    }
}
