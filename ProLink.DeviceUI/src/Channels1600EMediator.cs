/*
 * Drives the channel power item and the channel A type assignment on a channels widget. After
 * every read, user change and device change, the "ChannelBPower" item is enabled or disabled from
 * the current channel B type assignment. After every read and every subscribe, the channel A type
 * assignment is put back to 0 and its hot marking cleared, whatever the device reported.
 */
using System;
using System.Security.Cryptography;
using System.Security;
using NLog;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    class Channels1600EMediator : WidgetMediatorBase
    {
        public Channels1600EMediator(string name, IDeviceWidget dataConfiguration,
                                                        WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Uses the channel B value just read, so the power item's state matches the fresh data
            // before the channel A reset runs.
            EnableDisablePowerSource();

            EnumDataItem outputChannelATypeAssignmentItem = _DeviceWidget.GetItem("OutputChannelATypeAssignment") as EnumDataItem;

            // Skipped when the item is missing or is not an EnumDataItem; the value is set first,
            // then its hot marking is cleared.
            if (outputChannelATypeAssignmentItem != null)
            {
                outputChannelATypeAssignmentItem.SetValue(0);
                _DeviceWidget.ClearHotItem("OutputChannelATypeAssignment");
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            EnableDisablePowerSource();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            EnableDisablePowerSource();
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            EnumDataItem outputChannelATypeAssignmentItem = _DeviceWidget.GetItem("OutputChannelATypeAssignment") as EnumDataItem;

            if (outputChannelATypeAssignmentItem != null)
            {
                outputChannelATypeAssignmentItem.SetValue(0);
                _DeviceWidget.ClearHotItem("OutputChannelATypeAssignment");
            }

        }

        /// <summary>
        /// A channel B value of 6 disables "ChannelBPower" and any other value enables it. A
        /// missing item or null value leaves the power item in its current state.
        /// </summary>
        public void EnableDisablePowerSource()
        {
            DataItem item;
            item = _DeviceWidget.GetItem("OutputChannelBTypeAssignment");

            if (item != null && item.Value != null)
            {
                if (Convert.ToInt16(item.Value) == 6)
                    _DeviceWidget.DisableItem("ChannelBPower");
                else
                    _DeviceWidget.EnableItem("ChannelBPower");
            }

        }
    }
}
