/*
 * Keeps the widget's combined TransmitterInfoDate item in step with the device's separate date
 * items, in both directions. After a read or a device-side value change, SetDate builds a DateTime
 * from DateDay, DateMonth, DateYear or DateMonthYear and stores it in TransmitterInfoDate. When
 * the user edits TransmitterInfoDate, UserValueChanged splits the date back into those items and
 * flags each one IsHot. The item layout depends on the device: HART devices use one item per field
 * through DeviceDateTimeFormatter, and the others use packed integers whose layout depends on
 * DeviceTypeCode. After a write, an error on any date item flags the combined item IsHot as well.
 */
using System;
using System.Linq;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// Widget mediator whose overrides first call the base implementation and then add the date
    /// handling for this widget.
    /// </summary>
    public class InformationalParametersMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        
        /// <summary>
        /// Converts between raw item values and day, month and year on the HART path, in both
        /// SetDate and UserValueChanged.
        /// </summary>
        private readonly DeviceDateTimeFormatter _deviceDateTimeFormatter = new DeviceDateTimeFormatter();
        /// <summary>
        /// Used only by the catch in UserValueChanged.
        /// </summary>
        private readonly Logger log;

        public InformationalParametersMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            log = LogManager.GetCurrentClassLogger();
        }

       
        /// <summary>
        /// After a write, looks at the results of the four date items and flags TransmitterInfoDate
        /// IsHot if any of them came back with an error status.
        /// </summary>
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            if (eventArgs != null && eventArgs.ItemResultCollection != null)
            {
               var itemResultFailed = false;
                // Only the date item names present in the result collection are checked, so a
                // write that did not include them leaves the combined item untouched.
                foreach (var itemString in new[] { "DateMonth", "DateYear", "DateDay", "DateMonthYear" }.Where(x => eventArgs.ItemResultCollection.Contains(x)))
                {
                   // A null result entry counts as not failed; the first error stops the loop,
                   // because one failure is enough to flag the combined item.
                   if (eventArgs.ItemResultCollection[itemString] != null && StatusCode.IsError(new StatusCode(eventArgs.ItemResultCollection[itemString].StatusCode.Code)))
                   {
                       itemResultFailed = true;
                       break;
                   }
                    
                }
                var transmitterInfoDate = _DeviceWidget.GetItem("TransmitterInfoDate");
               if (transmitterInfoDate != null && itemResultFailed)
               {
                   transmitterInfoDate.IsHot = true;

               }
                
            }
            
        }

        /// <summary>
        /// Before each read, the DeviceModel item is filled from the connected device's identity
        /// name rather than read from the device.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            _DeviceWidget.SetValue("DeviceModel", Device.Identity.DeviceName);
        }

        /// <summary>
        /// Both this and AfterReadItems rebuild the combined date, so it follows changes from
        /// either source.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            SetDate();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            SetDate();
        }

        /// <summary>
        /// Derives TransmitterInfoDate from the separate date items; the HART path always writes a
        /// value, while the other path writes only when all three parts are known and positive.
        /// </summary>
        public void SetDate()
        {
            var transmitterInfoDate = _DeviceWidget.GetItem("TransmitterInfoDate");
            if (Device.IsFeatureEnabled("IsHart"))
            {
                // Defaults for the HART path, so a missing or null item yields the matching part
                // of 1 January 1900 instead of skipping the update.
                var day = 1;
                var month = 1;
                var year = 1900;
                var dayItem = _DeviceWidget.GetItem("DateDay");
                if (dayItem != null && dayItem.Value != null)
                {
                    day = _deviceDateTimeFormatter.DayFormatter(_DeviceWidget.GetValue("DateDay"));
                }
                var monthitem = _DeviceWidget.GetItem("DateMonth");
                var yearItem = _DeviceWidget.GetItem("DateYear");
                if (monthitem != null && monthitem.Value != null)
                {
                    month = _deviceDateTimeFormatter.MonthFormatter(monthitem.Value);
                }
                if (yearItem != null && yearItem.Value != null)
                {
                    year = _deviceDateTimeFormatter.YearFormatter(yearItem.Value);
                }


                transmitterInfoDate.SetValue(new DateTime(year, month, day));

            }
            else
            {
                // -1 marks a part as not yet known; the final check then skips the update rather
                // than building a partial date.
                int day = -1;
                int month = -1;
                int year = -1;
                var dayItem = _DeviceWidget.GetItem("DateDay");
                if (dayItem != null && dayItem.Value != null)
                {
                    // Device type 0x15 packs the whole date into DateDay: bits 16 to 23 hold the
                    // day, 8 to 15 the month, and 0 to 7 the years since 1900. For example,
                    // 0x0F0C5A gives day 15, month 12 and year 1900 + 90 = 1990.
                    if (_DeviceWidget.Device.Identity.DeviceTypeCode == 0x15)
                    {
                        int dayMonthYear = Convert.ToInt32(dayItem.Value);
                        day = (dayMonthYear & 0x00FF0000) >> 16;
                        month = (dayMonthYear & 0xFF00) >> 8;
                        year = 1900 + (dayMonthYear & 0x00FF);

                    }
                    else
                    {
                        
                        // Other non-HART devices keep the day alone in DateDay and pack the month
                        // in bits 8 to 15 and the year offset in bits 0 to 7 of DateMonthYear; if
                        // DateMonthYear is missing, month and year stay -1 and no date is set.
                        day = Convert.ToInt32(dayItem.Value);

                        var monthdayitem = _DeviceWidget.GetItem("DateMonthYear");
                        if (monthdayitem != null && monthdayitem.Value != null)
                        {
                            int monthYear = Convert.ToInt32(monthdayitem.Value);
                            month = (monthYear & 0xFF00) >> 8;
                            year = 1900 + (monthYear & 0x00FF);
                        }
                    }
                }
                // A zero day or month, as in an unset packed value of 0, is turned into 1, so an
                // all-zero date becomes 1 January 1900 instead of being rejected.
                if (month == 0)
                {
                    month = 1;
                }
                if (day == 0)
                {
                    day = 1;
                }
                if (month > 0 && year > 0 && day > 0)
                {
                    _DeviceWidget.SetValue("TransmitterInfoDate", new DateTime(year, month, day));
                }
            }
        }

        /// <summary>
        /// Pushes a user-entered TransmitterInfoDate down into the device's separate date items, in
        /// the layout SetDate reads back, and flags each item IsHot. Any exception is logged and
        /// swallowed, so a bad entry leaves the items unchanged from that point on.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            try
            {
                if (eventArgs.Item.Name == "TransmitterInfoDate")
                {
                    DateTime outdateTime;
                    var newDateTime = Convert.ToDateTime(eventArgs.Item.Value);
                    // The split is done only when the value's string form also parses as a date.
                    if (DateTime.TryParse(eventArgs.Item.Value.ToString(), out outdateTime))
                    {
                        if (Device.IsFeatureEnabled("IsHart"))
                        {
                            var dayItem = _DeviceWidget.GetItem("DateDay");
                            if (dayItem != null)
                            {
                                dayItem.SetValue(newDateTime.Day);
                                dayItem.IsHot = true;
                            }
                            var monthItem = _DeviceWidget.GetItem("DateMonth");
                            if (monthItem != null)
                            {
                                monthItem.SetValue(newDateTime.Month);
                                monthItem.IsHot = true;
                            }
                            var yearItem = _DeviceWidget.GetItem("DateYear");
                            if (yearItem != null)
                            {
                                // The year goes through SetUserValue with the formatter's
                                // down-cast form, unlike day and month, which are set directly.
                                yearItem.SetUserValue(_deviceDateTimeFormatter.DownCastYearFormatter(newDateTime.Year));
                                yearItem.IsHot = true;
                            }
                        }
                        else
                        {
                            var dateDayItem = _DeviceWidget.GetItem("DateDay");
                            if (dateDayItem != null)
                            {
                                // Packs the date in the reverse of the SetDate layout: day << 16 |
                                // month << 8 | (year - 1900). For example, 15 March 2020 gives
                                // 0x0F0000 | 0x0300 | 0x78 = 0x0F0378. The decode side reads only
                                // the low byte for the year, so years from 1900 to 2155
                                // round-trip.
                                if (_DeviceWidget.Device.Identity.DeviceTypeCode == 0x15)
                                {
                                    var dayMonthYearValue = newDateTime.Day << 16;
                                    dayMonthYearValue = dayMonthYearValue | newDateTime.Month << 8;
                                    dayMonthYearValue = dayMonthYearValue | (newDateTime.Year - 1900);
                                    dateDayItem.SetValue(dayMonthYearValue);
                                    dateDayItem.IsHot = true;
                                }
                                else
                                {
                                    dateDayItem.SetValue(newDateTime.Day);
                                    dateDayItem.IsHot = true;

                                    var monthYearItem = _DeviceWidget.GetItem("DateMonthYear");
                                    if (monthYearItem != null)
                                    {
                                        // The month and year go into DateMonthYear through the
                                        // formatter, while the day goes into DateDay.
                                        monthYearItem.SetValue(_deviceDateTimeFormatter.DownCastMonthYearFormatter(newDateTime));
                                        monthYearItem.IsHot = true;
                                    }
                                }

                            }

                        }
                    }
                }
            }
            catch (Exception)
            {

                log.Error("RF_SpecificFeatureConfiguration.cs :: InformationalParametersMediator : UserValueChanged()");
            }
        }
    }
}
