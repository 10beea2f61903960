/*
 * Shows or hides the event notification settings of a device widget according to the
 * HART7EventNotifyControl item. A value of 0 hides them and any other value shows them. The same
 * check runs once when the subscription starts, reading the value from the device, and again
 * whenever the device or the user changes that item, using the item's new value. Before a write,
 * the debounce interval and the retry time held by the widget are multiplied by 32000 and sent as
 * unsigned integers in place of the values in the write collection.
 */
namespace ProLink.DeviceUI
{
    using System;
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using ProLink.Infrastructure;
    using NLog;

    internal class EventNotificationMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Used only when GetConvertedValue cannot convert an item.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public EventNotificationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            :base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // The starting state comes from the device value; later changes arrive through the two
            // value-changed handlers below.
            var event_notify_control = Device.ReadValue<int>("HART7EventNotifyControl");

            if (event_notify_control == 0)
            {
                this.EnableorDisableItems(false);
                this.ShoworHideInfo(false);
            }
            else
            {
                this.EnableorDisableItems(true);
                this.ShoworHideInfo(true);
            }
        }

        private void ShoworHideInfo(bool condition)
        {
            // A control of one of these names changes only when it is a ProLinkStaticTextBlock; a
            // missing control or one of another type is left as it is.
            string[] names = { "SelctAlarttoTriggerInfo", "AdjustTrigger", "AdjustTriggerInterval", "AdjustRetryTime" };
            foreach (string name in names)
            {
                IProLinkControl control = this._DeviceWidget.GetControl(name);

                if (control != null)
                {
                    var item = control as ProLinkStaticTextBlock;

                    if (item != null)
                    {
                        item.Visible = condition;
                    }
                }
            }
        }

        #region Mediator Event Handlers
        /// <summary>
        /// Convert.ToInt16 turns a null value into 0, so a null value hides the settings as well.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            if (eventArgs.Item.Name == "HART7EventNotifyControl")
            {
                if (Convert.ToInt16(eventArgs.Item.Value) == 0)
                {
                    this.EnableorDisableItems(false);
                    this.ShoworHideInfo(false);
                }
                else
                {
                    this.EnableorDisableItems(true);
                    this.ShoworHideInfo(true);
                }
            }
        }

        /// <summary>
        /// Applies the same rule as DeviceValueChanged when the user edits the switch, so the page
        /// follows the edit at once.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (eventArgs.Item.Name == "HART7EventNotifyControl")
            {
                if (Convert.ToInt16(eventArgs.Item.Value) == 0)
                {
                    this.EnableorDisableItems(false);
                    this.ShoworHideInfo(false);
                }
                else
                {
                    this.EnableorDisableItems(true);
                    this.ShoworHideInfo(true);
                }
            }
        }

        /// <summary>
        /// Although the name speaks of enabling, this sets Visible. The first three names change
        /// only when they are ProLinkGroupBoxLayout controls, while the second group changes for
        /// any control type that exists.
        /// </summary>
        private void EnableorDisableItems(bool condition)
        {
            string[] names = { "Failed", "Maintenance", "Advisory" };
            foreach (string name in names)
            {
                IProLinkControl control = this._DeviceWidget.GetControl(name);

                if (control != null)
                {
                    var box = control as ProLinkGroupBoxLayout;
                    if (box != null)
                    {
                        box.Visible = condition;
                    }
                }
            }

            string[] control_names = { "EventDebounceInterval", "EventNotificationretryTime", "MaximumUpdatedTime" };
            foreach (string control_name in control_names)
            {
                var control = this._DeviceWidget.GetControl(control_name);

                if (control != null)
                {
                    control.Visible = condition;
                }
            }
        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);

            // An item is replaced only when it is already part of this write. The new value is
            // taken from the widget's item, not from the collection.
            if (eventArgs.ItemValueCollection.Contains("EventNotificationretryTime"))
            {
                eventArgs.ItemValueCollection["EventNotificationretryTime"].Value = this.GetConvertedValue("EventNotificationretryTime");
            }

            if (eventArgs.ItemValueCollection.Contains("EventDebounceInterval"))
            {
                eventArgs.ItemValueCollection["EventDebounceInterval"].Value = this.GetConvertedValue("EventDebounceInterval");
            }
        }

        /// <summary>
        /// A missing item, or a negative value such as -1 that makes Convert.ToUInt32 throw, also
        /// ends in the catch and gives 0. A null value converts to 0. The product is rounded to the
        /// nearest integer, so 0.00001 × 32000 = 0.32 becomes 0.
        /// </summary>
        public UInt32 GetConvertedValue(string ItemName)
        {
            try
            {
                // The value is scaled before the conversion, so the fraction is kept. For example,
                // 1.5 becomes 48000; a value too large for UInt32 is logged and gives 0.
                return Convert.ToUInt32(Convert.ToDouble(this._DeviceWidget.GetItem(ItemName).Value) * 32000.0);
            }
            catch(Exception ex)
            {
                log.Error(" Error while executing Event notification's Methods", ex);
            }

            return 0;
        }
        #endregion

    }
}
