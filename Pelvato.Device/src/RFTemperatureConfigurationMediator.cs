/*
 * Manages the RF temperature configuration screen. The "Damping" group and the process temperature
 * unit item are shown or hidden by the IsWithTemperatureSensor feature, rechecked at subscription
 * start, after subscribing and after each read. While the fixed process temperature or its unit is
 * hot, the other one is disabled, and each read enables both again.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    internal class RFTemperatureConfigurationMediator : WidgetMediatorBase
    {
        public RFTemperatureConfigurationMediator(string name, IDeviceWidget dataConfiguration,
            WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            HideShowGroup();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            HideShowGroup();
            // Enabling both after each read lifts any lock left from a hot edit below.
            _DeviceWidget.EnableItems(new[] {"FixedProcessTemperature", "FixedProcessTemperatureUnits"});
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            HideShowGroup();
        }

        private void HideShowGroup()
        {
            // Feature on shows both the group and the item, feature off hides both; the two are
            // always switched together.
            if (Device.IsFeatureEnabled("IsWithTemperatureSensor"))
            {
                _DeviceWidget.ShowGroup("Damping");
                _DeviceWidget.ShowItem("ProcessTemperatureUnits");                
            }
            else
            {
                _DeviceWidget.HideGroup("Damping");
                _DeviceWidget.HideItem("ProcessTemperatureUnits");
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // For example, editing FixedProcessTemperatureUnits disables FixedProcessTemperature
            // until the unit item is no longer hot, after which it is enabled again.
            if (eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "FixedProcessTemperatureUnits":
                        _DeviceWidget.DisableItem("FixedProcessTemperature");
                        break;
                    case "FixedProcessTemperature":
                        _DeviceWidget.DisableItem("FixedProcessTemperatureUnits");
                        break;
                }
            }
            if (!eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "FixedProcessTemperatureUnits":
                        _DeviceWidget.EnableItem("FixedProcessTemperature");
                        break;
                    case "FixedProcessTemperature":
                        _DeviceWidget.EnableItem("FixedProcessTemperatureUnits");
                        break;
                }
            }
        }
    }
}
