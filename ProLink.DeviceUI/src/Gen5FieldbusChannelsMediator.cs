/*
 * Forces fixed starting values onto a fieldbus channels widget. After each read and each
 * subscribe, it sets the channel A type assignment to 0, the channel B type assignment to 3 and
 * both the "ChannelBPower" and "ChannelCPower" items to 0, then clears the hot marking on all
 * four. This class does not enable or disable any item and does not respond to user or device
 * value changes.
 */
using NLog;
using ProLink.Core.Client;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    class Gen5FieldbusChannelsMediator : WidgetMediatorBase
    {
        public Gen5FieldbusChannelsMediator(string name, IDeviceWidget dataConfiguration,
                                                        WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            EnumDataItem outputChannelATypeAssignmentItem = _DeviceWidget.GetItem("OutputChannelATypeAssignment") as EnumDataItem;
            EnumDataItem outputChannelBTypeAssignmentItem = _DeviceWidget.GetItem("OutputChannelBTypeAssignment") as EnumDataItem;
            // The power items are fetched with the same cast as the type items.
            EnumDataItem channelBPowerSourceItem = _DeviceWidget.GetItem("ChannelBPower") as EnumDataItem;
            EnumDataItem channelCPowerSourceItem = _DeviceWidget.GetItem("ChannelCPower") as EnumDataItem;

            // Only the two type-assignment items gate this block; when both are present, all four
            // items are set and cleared.
            if (outputChannelATypeAssignmentItem != null && outputChannelBTypeAssignmentItem != null)
            {
                outputChannelATypeAssignmentItem.SetValue(0);
                // Channel B starts at 3 here, not 0 as in the other channel mediators.
                outputChannelBTypeAssignmentItem.SetValue(3);
                channelBPowerSourceItem.SetValue(0);
                channelCPowerSourceItem.SetValue(0);
                // Hot markings are cleared only after all four values are set.
                _DeviceWidget.ClearHotItem("OutputChannelATypeAssignment");
                _DeviceWidget.ClearHotItem("OutputChannelBTypeAssignment");
                _DeviceWidget.ClearHotItem("ChannelBPower");
                _DeviceWidget.ClearHotItem("ChannelCPower");
            }
        }

        /// <summary>
        /// Applies the same fixed values as after a read, so the widget gets them whether its data
        /// arrives by read or by subscription.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            EnumDataItem outputChannelATypeAssignmentItem = _DeviceWidget.GetItem("OutputChannelATypeAssignment") as EnumDataItem;
            EnumDataItem outputChannelBTypeAssignmentItem = _DeviceWidget.GetItem("OutputChannelBTypeAssignment") as EnumDataItem;
            EnumDataItem channelBPowerSourceItem = _DeviceWidget.GetItem("ChannelBPower") as EnumDataItem;
            EnumDataItem channelCPowerSourceItem = _DeviceWidget.GetItem("ChannelCPower") as EnumDataItem;

            if (outputChannelATypeAssignmentItem != null && outputChannelBTypeAssignmentItem != null)
            {
                outputChannelATypeAssignmentItem.SetValue(0);
                outputChannelBTypeAssignmentItem.SetValue(3);
                channelBPowerSourceItem.SetValue(0);
                channelCPowerSourceItem.SetValue(0);
                _DeviceWidget.ClearHotItem("OutputChannelATypeAssignment");
                _DeviceWidget.ClearHotItem("OutputChannelBTypeAssignment");
                _DeviceWidget.ClearHotItem("ChannelBPower");
                _DeviceWidget.ClearHotItem("ChannelCPower");
            }

        }
    }
}
