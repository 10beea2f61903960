/*
 * A widget mediator that adds no behavior of its own: its after-read handler only forwards to
 * WidgetMediatorBase, so reads for its widget are handled as in the base class.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    class ReadFrequencyInputMediator : WidgetMediatorBase
    {
        public ReadFrequencyInputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) :
            base(name, dataConfiguration, widgetDefinition)
        {
        }
        /// <summary>
        /// Handles 'after read' event
        /// </summary>
        /// <param name="source">Attached widget instance</param>
        /// <param name="eventArgs">event args</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // This call keeps the base class's after-read handling; without it, that handling
            // would not run for this widget.
            base.AfterReadItems(source, eventArgs);
        }
    }
}
