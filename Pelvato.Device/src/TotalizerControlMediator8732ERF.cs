/*
 * Toggles the Start and Stop buttons whenever the device value "total_control" changes. A value of
 * 1 disables Start and enables Stop, and 2 does the reverse. Any other value leaves both buttons
 * as they are.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    internal class TotalizerControlMediator8732ERF : WidgetMediatorBase
    {

        public TotalizerControlMediator8732ERF(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            //Controls logic
            if (eventArgs.Item.Name == "total_control")
            {
                ProLinkButton btnStart = this._DeviceWidget.GetControl("Start") as ProLinkButton;
                ProLinkButton btnStop = this._DeviceWidget.GetControl("Stop") as ProLinkButton;
                // Convert.ToInt16 turns a null value into 0, which matches no case. A value that
                // cannot be converted throws.
                switch (Convert.ToInt16(eventArgs.Item.Value))
                {
                    case 1:
                        this._DeviceWidget.DisableControl(btnStart);
                        this._DeviceWidget.EnableControl(btnStop);
                        break;
                    case 2:
                        this._DeviceWidget.DisableControl(btnStop);
                        this._DeviceWidget.EnableControl(btnStart);
                        break;
                }
            }
        }
    }
}
