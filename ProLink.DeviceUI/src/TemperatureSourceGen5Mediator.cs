/*
 * Drives the temperature-source page of a Gen5 device widget by showing, hiding, enabling and
 * disabling its items. AfterReadItems and DeviceValueChanged show or hide the TemparatureSource
 * group from EnableFuelConsumption when the fuel-efficiency licence is present, and then re-run
 * the source layout. UserValueChanged re-runs the layout only when TemparatureSource_Gen5 itself
 * was edited. AfterReadItems and UserValueChanged also disable the external input while
 * TemperatureUnitCode holds an unsaved edit. For source "1", EnableDisable_TempSource picks a
 * polling slot by scanning the four polled-variable codes through the two slot-search helpers.
 */
namespace ProLink.DeviceUI
{
    using PLog;
    using ProLink.Core;
    using ProLink.Core.Client;
    using System;

    /// <summary>
    /// Source mediator for Gen5 devices. It uses TemparatureSource_Gen5 and TemperaturePollingSlot
    /// instead of the "Ext" items.
    /// </summary>
    public class TemperatureSourceGen5Mediator : WidgetMediatorBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(TemperatureConfigurationMediator));
        /// <summary>
        /// Item name shared by the show, hide, enable and disable calls for the external
        /// temperature input.
        /// </summary>
        private const string ExternalTemperatureInput = "ExternalTemperatureInput";

        public TemperatureSourceGen5Mediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// The source group follows EnableFuelConsumption only when the fuel-efficiency licence is
        /// present: hidden when it is false, shown when it is true.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            DataItem item = base._DeviceWidget.GetItem("EnableFuelConsumption");
            // The licence is tested first. Without it, or with a missing or null
            // EnableFuelConsumption, the group keeps whatever visibility it had.
            if (((base.Device.IsFeatureEnabled("IsFuelEfficiencyFeatureLicensed") && (item != null)) && (item.Value != null)))
            {
                if (!Convert.ToBoolean(item.Value))
                {
                    base._DeviceWidget.HideGroup("TemparatureSource");
                }
                else
                {
                    base._DeviceWidget.ShowGroup("TemparatureSource");
                }
            }
            // The external input stays disabled while the temperature unit has an unsaved edit.
            DataItem item2 = base._DeviceWidget.GetItem("TemperatureUnitCode");
            // A missing unit item leaves the external input's enabled state untouched.
            if (item2 != null)
            {
                if (item2.IsHot)
                {
                    base._DeviceWidget.DisableItem(ExternalTemperatureInput);
                }
                else
                {
                    base._DeviceWidget.EnableItem(ExternalTemperatureInput);
                }
            }
            // The source layout only shows and hides items and sets the slot value, so it does not
            // undo the enable or disable set just above.
            this.EnableDisable_TempSource();
        }

        /// <summary>
        /// Runs for any device-side change, not only the source item, so the licence check and
        /// source layout are re-evaluated on every change. The unit-code enable check is not
        /// repeated here.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            DataItem item = base._DeviceWidget.GetItem("EnableFuelConsumption");
            if (((base.Device.IsFeatureEnabled("IsFuelEfficiencyFeatureLicensed") && (item != null)) && (item.Value != null)))
            {
                // The mapping here matches AfterReadItems: false hides the group.
                if (!Convert.ToBoolean(item.Value))
                {
                    base._DeviceWidget.HideGroup("TemparatureSource");
                }
                else
                {
                    base._DeviceWidget.ShowGroup("TemparatureSource");
                }
            }
            this.EnableDisable_TempSource();
        }

        /// <summary>
        /// Scans the slot items in order 1, 2, 3, 4 and returns the index 0 to 3 of the first whose
        /// device value is 0xfb. A missing item is skipped, and a null device value converts to 0,
        /// so it never matches. For example, codes 5, 0xfb, 0xfb, 0 return 1. The result is -1 when
        /// nothing matches.
        /// </summary>
        private int GetAvailableDefaultSlot()
        {
            DataItem item = base._DeviceWidget.GetItem("PolledVariableCode1");
            if (((item != null) && (Convert.ToInt32(item.DeviceValue) == 0xfb)))
            {
                return 0;
            }
            DataItem item2 = base._DeviceWidget.GetItem("PolledVariableCode2");
            if (((item2 != null) && (Convert.ToInt32(item2.DeviceValue) == 0xfb)))
            {
                return 1;
            }
            DataItem item3 = base._DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (((item3 != null) && (Convert.ToInt32(item3.DeviceValue) == 0xfb)))
            {
                return 2;
            }
            DataItem item4 = base._DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (((item4 != null) && (Convert.ToInt32(item4.DeviceValue) == 0xfb)))
            {
                return 3;
            }
            return -1;
        }

        /// <summary>
        /// Same scan as GetAvailableDefaultSlot but for code 0x37. For example, codes 0, 0, 0x37,
        /// 0x37 return 2.
        /// </summary>
        private int GetTempAvaialableSlot()
        {
            DataItem item = base._DeviceWidget.GetItem("PolledVariableCode1");
            if (((item != null) && (Convert.ToInt32(item.DeviceValue) == 0x37)))
            {
                return 0;
            }
            DataItem item2 = base._DeviceWidget.GetItem("PolledVariableCode2");
            if (((item2 != null) && (Convert.ToInt32(item2.DeviceValue) == 0x37)))
            {
                return 1;
            }
            DataItem item3 = base._DeviceWidget.GetItem("DEN_PolledVariable_Code3");
            if (((item3 != null) && (Convert.ToInt32(item3.DeviceValue) == 0x37)))
            {
                return 2;
            }
            DataItem item4 = base._DeviceWidget.GetItem("DEN_PolledVariable_Code4");
            if (((item4 != null) && (Convert.ToInt32(item4.DeviceValue) == 0x37)))
            {
                return 3;
            }
            return -1;
        }

        /// <summary>
        /// The unit-code check runs on every user edit, so the external input is re-enabled as soon
        /// as the unit edit is cleared.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem item = base._DeviceWidget.GetItem("TemperatureUnitCode");
            if (item != null)
            {
                if (item.IsHot)
                {
                    base._DeviceWidget.DisableItem(ExternalTemperatureInput);
                }
                else
                {
                    base._DeviceWidget.EnableItem(ExternalTemperatureInput);
                }
            }
            // Edits to any other item keep the current layout.
            if (eventArgs.Item.Name == "TemparatureSource_Gen5")
            {
                this.EnableDisable_TempSource();
            }
        }

        /// <summary>
        /// Sources "0" and "1" are applied even while the source is hot. Sources "2" and "3" only
        /// change visibility when it is not hot.
        /// </summary>
        private void EnableDisable_TempSource()
        {
            // A missing or null source leaves every item as it is.
            DataItem item = base._DeviceWidget.GetItem("TemparatureSource_Gen5");
            if (((item == null) || (item.Value == null)))
            {
                return;
            }
            // The source is compared as text, so it must render as "0" to "3". Any other value
            // changes nothing.
            string str = item.Value.ToString();
            if (str == "0")
            {
                base._DeviceWidget.ShowItem(ExternalTemperatureInput);
                base._DeviceWidget.ShowItem("TemperatureUnitCode");
                base._DeviceWidget.HideItem("TemperaturePollingSlot");
                // -1 marks "no slot selected". The source "1" branch tests for it, so a later user
                // switch to polling proposes a default slot.
                base._DeviceWidget.SetValue("TemperaturePollingSlot", -1);
            }
            else if (str == "1")
            {
                base._DeviceWidget.HideItem(ExternalTemperatureInput);
                base._DeviceWidget.ShowItem("TemperaturePollingSlot");
                base._DeviceWidget.ShowItem("TemperatureUnitCode");
                // Holds the proposed slot in the hot path and the synced slot in the device path.
                // Only one of the two blocks below can run on a call, because they test IsHot in
                // opposite ways.
                int availableDefaultSlot = 0;
                if (item.IsHot)
                {
                    // When no slot is set (null or -1), the first 0xfb slot is proposed, with slot
                    // 0 as the fallback. The slot is marked hot so it is written with the source.
                    if ((base._DeviceWidget.GetItem("TemperaturePollingSlot").Value == null) || (Convert.ToInt16(base._DeviceWidget.GetItem("TemperaturePollingSlot").Value) == -1))
                    {
                        // Example: codes 0x37, 5, 0xfb, 0 give slot 2. The slot is set to 2 and
                        // marked hot.
                        availableDefaultSlot = this.GetAvailableDefaultSlot();
                        base._DeviceWidget.SetValue("TemperaturePollingSlot", availableDefaultSlot);
                        if (availableDefaultSlot != -1)
                        {
                            base._DeviceWidget.SetHotItem("TemperaturePollingSlot");
                        }
                        else
                        {
                            // When no slot holds 0xfb, the -1 written just above is replaced here
                            // by 0.
                            base._DeviceWidget.SetValue("TemperaturePollingSlot", 0);
                            base._DeviceWidget.SetHotItem("TemperaturePollingSlot");
                        }
                    }
                }
                // Example: with the source unchanged on a live device and slot 2 carrying 0x37,
                // the shown slot becomes 2. In simulation or offline, or when no slot carries
                // 0x37, the current slot value is kept.
                if (!item.IsHot && (!base.Device.IsFeatureEnabled("IsSimulation") && !base.Device.IsFeatureEnabled("IsOffline")))
                {
                    availableDefaultSlot = this.GetTempAvaialableSlot();
                    if (availableDefaultSlot != -1)
                    {
                        base._DeviceWidget.SetValue("TemperaturePollingSlot", availableDefaultSlot);
                    }
                }
            }
            else if (str == "2")
            {
                // While source "2" is hot nothing changes, so the previous layout stays until the
                // edit is settled.
                if (!item.IsHot)
                {
                    base._DeviceWidget.HideItem(ExternalTemperatureInput);
                    base._DeviceWidget.HideItem("TemperaturePollingSlot");
                    base._DeviceWidget.SetValue("TemperaturePollingSlot", -1);
                    // The temperature unit remains visible on the two configuration grids when the
                    // source is "2". It is hidden in every other widget.
                    if ((base._DeviceWidget.Name == "TemperatureConfigurationPropertyGridWidget") || (base._DeviceWidget.Name == "PMConfigurationPropertyGridWidget"))
                    {
                        base._DeviceWidget.ShowItem("TemperatureUnitCode");
                    }
                    else
                    {
                        base._DeviceWidget.HideItem("TemperatureUnitCode");
                    }
                }
            }
            else if (str == "3")
            {
                // Source "3" only hides the external input. The unit and polling-slot items keep
                // the visibility left by an earlier call.
                if (!item.IsHot)
                {
                    base._DeviceWidget.HideItem(ExternalTemperatureInput);
                }
            }
        }
    }
}
