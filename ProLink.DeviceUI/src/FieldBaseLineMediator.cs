/*
 * Collapses the "GetLayout1" layout for one device type code and software version pair, checked
 * once after the base subscription is set up.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class FieldBaseLineMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public FieldBaseLineMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            HideorShowControl();
        }

        private void HideorShowControl()
        {
            var widget = _DeviceWidget.GetControl("GetLayout1") as ProLinkStackLayout;
            // Both tests must hold; the layout is only ever collapsed here, never made visible
            // again, so other devices keep its existing visibility.
            if (((Device)Device).Identity.DeviceTypeCode == 75 &&
                Device.ReadValue<ushort>("TransmitterSoftwareVersionNumber") == 181)
            {
                widget.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
