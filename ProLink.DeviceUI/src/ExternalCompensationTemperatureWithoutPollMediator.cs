/*
 * Adds no behavior of its own: reads go straight to the base mediator, so the widget gets only the
 * handling WidgetMediatorBase provides.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class ExternalCompensationTemperatureWithoutPollMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public ExternalCompensationTemperatureWithoutPollMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }
    }
}
