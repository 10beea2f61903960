/*
 * Manages the channel settings on an Ethernet channels widget. After each read and each user
 * change, the "ChannelCPower" item is enabled or disabled from the channel C type assignment;
 * unlike the other handlers, no device value change triggers this check. After each read and each
 * subscribe, the channel A and B type assignments are both set to 0 and their hot markings
 * cleared.
 */
using System;
using NLog;
using ProLink.Core.Client;
using ProLink.Core;


namespace ProLink.DeviceUI
{
    class Gen5EthernetChannelsMediator : WidgetMediatorBase
    {
        public Gen5EthernetChannelsMediator(string name, IDeviceWidget dataConfiguration,
                                                        WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            EnableDisablePowerSource();

            EnumDataItem outputChannelATypeAssignmentItem = _DeviceWidget.GetItem("OutputChannelATypeAssignment") as EnumDataItem;
            EnumDataItem outputChannelBTypeAssignmentItem = _DeviceWidget.GetItem("OutputChannelBTypeAssignment") as EnumDataItem;

            // Both items must be present as EnumDataItem; if either is missing, neither is reset.
            if (outputChannelATypeAssignmentItem != null && outputChannelBTypeAssignmentItem != null)
            {
                outputChannelATypeAssignmentItem.SetValue(0);
                outputChannelBTypeAssignmentItem.SetValue(0);
                _DeviceWidget.ClearHotItem("OutputChannelATypeAssignment");
                _DeviceWidget.ClearHotItem("OutputChannelBTypeAssignment");
            }
        }

        /// <summary>
        /// Repeats the reset done after reads, so both channels start at 0 whether values arrive by
        /// read or by subscription.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            EnumDataItem outputChannelATypeAssignmentItem = _DeviceWidget.GetItem("OutputChannelATypeAssignment") as EnumDataItem;
            EnumDataItem outputChannelBTypeAssignmentItem = _DeviceWidget.GetItem("OutputChannelBTypeAssignment") as EnumDataItem;

            if (outputChannelATypeAssignmentItem != null && outputChannelBTypeAssignmentItem != null)
            {
                outputChannelATypeAssignmentItem.SetValue(0);
                outputChannelBTypeAssignmentItem.SetValue(0);
                _DeviceWidget.ClearHotItem("OutputChannelATypeAssignment");
                _DeviceWidget.ClearHotItem("OutputChannelBTypeAssignment");
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            EnableDisablePowerSource();

        }

        /// <summary>
        /// A channel C value of 6 disables "ChannelCPower" and any other value enables it; a
        /// missing item or null value changes nothing.
        /// </summary>
        public void EnableDisablePowerSource()
        {
            DataItem item;
            item = _DeviceWidget.GetItem("OutputChannelCTypeAssignment");

            if (item != null && item.Value != null)
            {
                if (Convert.ToInt16(item.Value) == 6)
                    _DeviceWidget.DisableItem("ChannelCPower");
                else
                    _DeviceWidget.EnableItem("ChannelCPower");
            }

        }
    }
}
