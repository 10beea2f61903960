/*
 * Shows or hides the two discrete output groups of a widget after each read, depending on which
 * channel features the device reports, then clears hot items whose source is the screen.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class ConfigDOPowerSourceMediator : WidgetMediatorBase
    {
        public ConfigDOPowerSourceMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            if (Device.IsFeatureEnabled("ChannelBDiscreteOutput"))
            {
                _DeviceWidget.ShowGroup("DiscreteOutput1");
            }
            else
            {
                _DeviceWidget.HideGroup("DiscreteOutput1");
            }

            // Either feature alone is enough to show the second group; it is hidden only when both
            // are off.
            if (Device.IsFeatureEnabled("ChannelCDiscreteOutput") || Device.IsFeatureEnabled("IsChannelASecondaryDiscreteOutput"))
            {
                _DeviceWidget.ShowGroup("DiscreteOutput2");
            }
            else
            {
                _DeviceWidget.HideGroup("DiscreteOutput2");
            }
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }
    }
}
