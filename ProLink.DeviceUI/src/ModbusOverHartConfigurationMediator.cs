/*
 * Mediator for the Modbus-over-HART widget. Each override only forwards to WidgetMediatorBase, so
 * the widget behaves exactly as the base class does. Widget-specific handling belongs in these
 * overrides, after the base call.
 */
namespace ProLink.DeviceUI
{
    using NLog;
    using ProLink.Core;
    using ProLink.Core.Client;

    public class ModbusOverHartConfigurationMediator : WidgetMediatorBase
    {
        public ModbusOverHartConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
        }
    }
}
