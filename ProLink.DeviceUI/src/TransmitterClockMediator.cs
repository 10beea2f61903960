/*
 * Keeps the transmitter clock screen consistent with the selected time zone. TimeZoneUnits is
 * enabled only for zone 33, and DayLightSavingsTime is shown only for the zone codes accepted by
 * IsDayLightSavingsAvailable. In simulation or offline mode, reads fill TimeZone from the PC's
 * local offset until a TimeZone write sets the TimeZoneChanged flag, after which the stored value
 * is kept. When the device reports a new TimeZone, the clock items are also disabled while custody
 * transfer is licensed and write protection is on.
 */
using System;
using System.Linq;

using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class TransmitterClockMediator : WidgetMediatorBase
    {

        public TransmitterClockMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        /// <summary>
        /// Finds the first TimeZone enum entry whose AlternateName equals the local base UTC offset
        /// written as two-digit hours and minutes, and writes its value to the device; if nothing
        /// matches, nothing is written. For example, +5:30 gives "05:30" and UTC gives "00:00".
        /// BaseUtcOffset excludes daylight saving, so the standard offset is always used.
        /// ClearCachedData forces TimeZoneInfo.Local to be read again, so a change to the PC's zone
        /// is picked up.
        /// </summary>
        private void UpdateLocalZone()
        {

            EnumDataItem timeZoneDataItems = _DeviceWidget.GetItem("TimeZone") as EnumDataItem;
            TimeZoneInfo localTimeZone = TimeZoneInfo.Local;
            TimeZoneInfo.ClearCachedData();
            localTimeZone = TimeZoneInfo.Local;

            if (timeZoneDataItems != null)
            {
                EnumItem selectedTimeZoneEnum = timeZoneDataItems.Enumeration.Where(e => e.EnumItemDefinition.AlternateName == localTimeZone.BaseUtcOffset.Hours.ToString("00") + ":" + localTimeZone.BaseUtcOffset.Minutes.ToString("00")).FirstOrDefault();

                if (selectedTimeZoneEnum != null)
                {
                    Device.Write("TimeZone", selectedTimeZoneEnum.Value);
                }

            }

        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);
        }


        /// <summary>
        /// In simulation or offline mode, a write whose results include TimeZone sets
        /// TimeZoneChanged to 1, which stops AfterReadItems from replacing the zone with the local
        /// one. The cast gives access to the keyed Contains lookup by item name.
        /// </summary>
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);

            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                if (((System.Collections.ObjectModel.KeyedCollection<string, ItemResult>)eventArgs.ItemResultCollection).Contains("TimeZone"))
                {
                    Device.Write("TimeZoneChanged", 1);
                }

            }


        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Time zones incorrectly displayed back on Transmitter Clock screen - update dropdown with local time zone in offline or sim mode only if data has not been modified
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                // Convert.ToInt16 turns a null TimeZoneChanged value into 0, so an unset flag
                // counts as unchanged.
                if ((_DeviceWidget.GetItem("TimeZone") as EnumDataItem) is EnumDataItem &&
                    Convert.ToInt16(_DeviceWidget.GetItem("TimeZoneChanged").Value) == 0)
                {
                    UpdateLocalZone();

                }
            }

            // From here on the code runs in every mode, online included.
            DataItem timeZone = _DeviceWidget.GetItem("TimeZone");
            if (timeZone != null && timeZone.Value != null)
            {
                // Only zone code 33 enables TimeZoneUnits. The same rule is repeated in
                // DeviceValueChanged and UserValueChanged, so any change to it must be made in all
                // three places.
                if (Convert.ToInt32(timeZone.Value) == 33) // Timezone: Other
                {
                    _DeviceWidget.EnableItem("TimeZoneUnits");
                }
                else
                {
                    _DeviceWidget.DisableItem("TimeZoneUnits");
                }


            }

            EnableDisableDayLightSavings(timeZone);
        }



        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "TimeZone")
            {
                DataItem timeZone = _DeviceWidget.GetItem("TimeZone");
                if (timeZone != null && timeZone.Value != null)
                {
                    if (Convert.ToInt32(timeZone.Value) == 33) // Timezone: Other
                    {
                        _DeviceWidget.EnableItem("TimeZoneUnits");
                    }
                    else
                    {
                        _DeviceWidget.DisableItem("TimeZoneUnits");
                    }

                }

                EnableDisableDayLightSavings(timeZone);

                ProLink.Core.UI.IProLinkControl control = _DeviceWidget.GetControl("SMDateTime");

                // Write protection is only consulted when custody transfer is licensed. Otherwise
                // every TimeZone change from the device re-enables these items and the SMDateTime
                // control.
                if (Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") && _DeviceWidget.Device.WriteProtectionErrorMessage.IsWriteProtectionEnabled)
                {
                    // disable items if write protect is on regardless of switch position simply because we do not 
                    // want the user to be able to change the setting because it won't work anyway
                    _DeviceWidget.DisableItems("TimeZone", "TimeZoneUnits", "TransmitterDate", "TransmitterTime", "PPILanguageSelectCode");

                    if (control != null)
                    {
                        _DeviceWidget.DisableControl(control);
                    }
                }
                else
                {

                    _DeviceWidget.EnableItems("TimeZone", "TimeZoneUnits", "TransmitterDate", "TransmitterTime", "PPILanguageSelectCode");

                    if (control != null)
                    {
                        _DeviceWidget.EnableControl(control);
                    }
                }

            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (eventArgs.Item.Name == "TimeZone")
            {
                DataItem timeZone = _DeviceWidget.GetItem("TimeZone");

                if (timeZone != null && timeZone.Value != null)
                {
                    if (Convert.ToInt32(timeZone.Value) == 33) // Timezone: Other
                    {
                        _DeviceWidget.EnableItem("TimeZoneUnits");
                    }
                    else
                    {
                        _DeviceWidget.DisableItem("TimeZoneUnits");
                    }

                }

                EnableDisableDayLightSavings(timeZone);
            }
        }

        /// <summary>
        /// Shows DayLightSavingsTime when the zone qualifies and hides it otherwise. If the item is
        /// missing or has no value yet, its visibility is left as it was.
        /// </summary>
        private void EnableDisableDayLightSavings(DataItem TimeZone)
        {
            DataItem dstItem = _DeviceWidget.GetItem("DayLightSavingsTime");

            if (dstItem != null && dstItem.Value != null)
            {
                if (IsDayLightSavingsAvailable(Convert.ToInt16(TimeZone.Value)))
                {
                    _DeviceWidget.ShowItem(dstItem);
                }
                else
                {
                    _DeviceWidget.HideItem(dstItem);
                }

            }
        }

        /// <summary>
        /// Returns true only when the zone code is one of the listed values and either custody
        /// transfer is licensed or the device type code is 82. For example, code 5 on a type 82
        /// device gives true, while code 11 gives false on any device.
        /// </summary>
        private bool IsDayLightSavingsAvailable(int value)
        {
            if ((value == 3 || value == 4 || value == 5 || value == 6 || value == 7 || value == 8 || value == 9 || value == 10 || value == 12 || value == 14 || value == 15 || value == 17 || value == 18 || value == 28 || value == 29 || value == 31 || value == 32))
            {
                if (Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") || Device.Identity.DeviceTypeCode == 82)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
