/*
 * Ties the meter verification detail items to the MeterVerification item. A value of 1 enables
 * meter_verif_limit_cont and shows the coil, electrode, transmitter and ao items. Any other value
 * disables meter_verif_limit_cont and hides those four. The rule runs after each read and again
 * whenever the device reports a change to MeterVerification.
 */
using NLog;
using ProLink.Core.Client;
using System;

namespace Pelvato.Device
{
   
    public class RFConfigureMeterVerificationMediator : ProLink.DeviceUI.WidgetMediatorBase, ProLink.Core.Client.IWidgetMediator, IDisposable
    {
        public RFConfigureMeterVerificationMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            
        }

        public override void AfterReadItems(object source, ProLink.Core.Client.ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // The value is read from the widget's item after the base handler has run. For
            // example, 0 hides all four result items.
            if (Convert.ToInt16(_DeviceWidget.GetItem("MeterVerification").Value) == 1)
            {
                _DeviceWidget.EnableItem("meter_verif_limit_cont");
                _DeviceWidget.ShowItem("meter_verif_coil");
                _DeviceWidget.ShowItem("meter_verif_electrode");
                _DeviceWidget.ShowItem("meter_verif_transmitter");
                _DeviceWidget.ShowItem("meter_verif_ao");
            }
            else
            {
                _DeviceWidget.DisableItem("meter_verif_limit_cont");
                _DeviceWidget.HideItem("meter_verif_coil");
                _DeviceWidget.HideItem("meter_verif_electrode");
                _DeviceWidget.HideItem("meter_verif_transmitter");
                _DeviceWidget.HideItem("meter_verif_ao");
            }
            
        }

        public override void DeviceValueChanged(object sender, ProLink.Core.Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Other device changes leave these items as they are. The value is taken from the
            // widget's item rather than from the event's item.
            if (eventArgs.Item.Name == "MeterVerification")
            {
                if(Convert.ToInt16(_DeviceWidget.GetItem("MeterVerification").Value) == 1)
                {
                    _DeviceWidget.EnableItem("meter_verif_limit_cont");
                    _DeviceWidget.ShowItem("meter_verif_coil");
                    _DeviceWidget.ShowItem("meter_verif_electrode");
                    _DeviceWidget.ShowItem("meter_verif_transmitter");
                    _DeviceWidget.ShowItem("meter_verif_ao");
                }
                else
                {
                    _DeviceWidget.DisableItem("meter_verif_limit_cont");
                    _DeviceWidget.HideItem("meter_verif_coil");
                    _DeviceWidget.HideItem("meter_verif_electrode");
                    _DeviceWidget.HideItem("meter_verif_transmitter");
                    _DeviceWidget.HideItem("meter_verif_ao");
                }
            }
        }

    }
}
