/*
 * In simulation or offline mode, each completed read sets the TransmitterTime item to the PC's
 * current local time. Every device value change enables or disables the totalizer history log date
 * and start time items, depending on whether secure mode is enabled.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class ConfigureTotalizersHistoryMediator : WidgetMediatorBase
    {
        public ConfigureTotalizersHistoryMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                DataItem transmitterTimeItem = _DeviceWidget.GetItem("TransmitterTime");
                // A widget without a TransmitterTime item is skipped, so the read still completes
                // normally.
                if (transmitterTimeItem != null)
                {
                    transmitterTimeItem.SetValue(DateTime.Now);
                }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // This check runs on every device value change, not only for one item, so the two
            // items follow the secure mode flag whenever any value arrives.
            if (Device.IsFeatureEnabled("IsSecureModeEnabled"))
            {
                _DeviceWidget.DisableItems("TotalizerHistoryLogDate", "TotalizerLogStartTime");               
            }
            else
            {
                _DeviceWidget.EnableItems("TotalizerHistoryLogDate", "TotalizerLogStartTime");
            }
        }
    }
}
