/*
 * After each read, shows the first frequency output group only when ChannelBFrequency is enabled
 * and the second only when ChannelCFrequency is enabled, hiding each otherwise. It then clears hot
 * items whose source is the screen.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class FOPowerSourceMediator : WidgetMediatorBase
    {
        public FOPowerSourceMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            if (Device.IsFeatureEnabled("ChannelBFrequency"))
            {
                _DeviceWidget.ShowGroup("FrequencyOutput1");
            }
            else
            {
                _DeviceWidget.HideGroup("FrequencyOutput1");
            }

            // The two groups are decided independently, so both, one or neither can be visible.
            if (Device.IsFeatureEnabled("ChannelCFrequency"))
            {
                _DeviceWidget.ShowGroup("FrequencyOutput2");
            }
            else
            {
                _DeviceWidget.HideGroup("FrequencyOutput2");
            }

            _DeviceWidget.ClearHotItemsBySource("Screen");
        }
    }
}
