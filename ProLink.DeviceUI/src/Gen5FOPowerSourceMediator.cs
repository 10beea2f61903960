/*
 * After each read, shows or hides three frequency output groups of a widget based on the device's
 * channel features and type code. It then clears hot items whose source is the screen.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class Gen5FOPowerSourceMediator : WidgetMediatorBase
    {
        public Gen5FOPowerSourceMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The first group shows when any of three features is enabled, and also for type codes
            // 75 and 82 regardless of features.
            if (Device.IsFeatureEnabled("ChannelCFrequency") || Device.IsFeatureEnabled("ChannelBFrequencyOutput") ||
                Device.IsFeatureEnabled("IsChannelBFrequencyOutput") || Device.Identity.DeviceTypeCode == 75
                || Device.Identity.DeviceTypeCode == 82)
            {
                _DeviceWidget.ShowGroup("FrequencyOutput1");
            }
            else
            {
                _DeviceWidget.HideGroup("FrequencyOutput1");
            }

            // Group FrequencyOutput2_B depends on either of two features and FrequencyOutput2_D on
            // a single feature; each group is hidden when its features are off.
            if (Device.IsFeatureEnabled("ChannelBSecondaryFrequencyOutput") || Device.IsFeatureEnabled("IsChannelASecondaryFrequencyOutput"))
            {
                _DeviceWidget.ShowGroup("FrequencyOutput2_B");
            }
            else
            {
                _DeviceWidget.HideGroup("FrequencyOutput2_B");
            }

            if (Device.IsFeatureEnabled("ChannelDSecondaryFrequencyOutput"))
            {
                _DeviceWidget.ShowGroup("FrequencyOutput2_D");
            }
            else
            {
                _DeviceWidget.HideGroup("FrequencyOutput2_D");
            }
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }
    }
}
