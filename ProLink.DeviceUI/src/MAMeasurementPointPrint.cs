/*
 * Prints the Value of the AnalogOutputConfigurationPropertyGridWidget definition. When the
 * configuration has no such widget, Value keeps its previous content.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;

    public class MAMeasurementPointPrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            WidgetDefinition widgetDefinition = base.Context.Device.DeviceConfiguration.GetWidgetDefinition("AnalogOutputConfigurationPropertyGridWidget");
            if (widgetDefinition != null)
            {
                base.Value = widgetDefinition.Value;
            }
            return base.GetPrintableItem();
        }
    }
}
