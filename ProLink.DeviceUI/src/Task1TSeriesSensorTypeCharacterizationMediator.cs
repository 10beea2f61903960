/*
 * Mediator for a characterization widget that adds no behavior of its own: its AfterReadItems
 * override only forwards to the base implementation.
 */
using ProLink.Core.Client;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    class Task1TSeriesSensorTypeCharacterizationMediator : WidgetMediatorBase, IWidgetMediator
    {
        public Task1TSeriesSensorTypeCharacterizationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {

            base.AfterReadItems(source, eventArgs);

        }

    }
}
