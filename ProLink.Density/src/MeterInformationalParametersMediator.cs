/*
 * Keeps the composite item TransmitterInfoDate in step with the device's separate date items.
 * After every read and every device value change, SetDate rebuilds a DateTime from the parts. On
 * HART devices it takes DateDay, DateMonth and DateYear through the shared formatter; otherwise it
 * uses DateDay plus the packed DateMonthYear value. When the user edits the composite date,
 * UserValueChanged splits it back into those parts and marks each part hot. After a write,
 * AfterWriteItems marks the composite hot if any of the part writes reported an error.
 */
using ProLink.Core.Client;
using ProLink.DeviceUI;
using System;
using System.Linq;
using System.Windows;
using ProLink.Core;
using ProLink.MessageBox;
using NLog;

namespace ProLink.Density
{
    /// <summary>
    /// Holds no date state of its own beyond the logger and formatter; every value lives in the
    /// widget items reached through _DeviceWidget.
    /// </summary>
    public class MeterInformationalParametersMediator : WidgetMediatorBase
    {
        #region FIELDS

        /// <summary>
        /// Used only by UserValueChanged, to record exceptions instead of letting them escape the
        /// handler.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// One formatter instance serves both directions: SetDate converts device parts to calendar
        /// numbers with it, and UserValueChanged converts the year and the packed month-year back.
        /// </summary>
        private readonly DeviceDateTimeFormatter _deviceDateTimeFormatter = new DeviceDateTimeFormatter();
        #endregion
        #region ============================== CONSTRUCTORS =================================
        public MeterInformationalParametersMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion        

        #region METHODS       

        #region OVERRIDE METHODS
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            // Base handling runs first; the date check below only adds highlighting on top of it.
            base.AfterWriteItems(source, eventArgs);
            //Highlight the item which write failed
            if (eventArgs != null && eventArgs.ItemResultCollection != null)
            {
                // Set when at least one date part failed; the loop stops at the first failure,
                // since one is enough to highlight the composite.
                bool dateHotFlag=false;

                // Both the HART and the non-HART part names are listed, so one check serves either
                // kind of device; a part that was not in this write is simply not found in the
                // results.
                string[] dateNames ={ "DateMonth", "DateYear","DateDay", "DateMonthYear" }; 
                ProLink.Core.Client.DataItem infoDate;
                //check itemResult
                for (int i = 0; i < dateNames.Length; i++)
                {
                    // Contains is tested before the indexer, and a null result is skipped, so only
                    // a present result whose status code counts as an error sets the flag.
                    if (eventArgs.ItemResultCollection.Contains(dateNames[i])
                        && eventArgs.ItemResultCollection[dateNames[i]] != null
                        && StatusCode.IsError(new StatusCode(eventArgs.ItemResultCollection[dateNames[i]].StatusCode.Code)))
                    {
                        dateHotFlag = true;
                        break;
                    }
                }
                // The parts are what got written, but the user edited the composite item, so that
                // is the one marked.
                infoDate = _DeviceWidget.GetItem("TransmitterInfoDate");
                if (infoDate != null && dateHotFlag)
                {
                    // Only ever sets the flag; a successful write leaves IsHot as it was.
                    infoDate.IsHot = true;
                }
            }
        }

        public override void BeforeReadItems(Core.ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }
        
        /// <summary>
        /// Rebuilds the date on every device value change, whichever item changed, after the base
        /// handler has run.
        /// </summary>
        public override void DeviceValueChanged(object sender, Core.Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            SetDate();
        }
        public override void AfterReadItems(object source, Core.Client.ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The date is rebuilt after the base read handling, from whatever part values the
            // items hold at that point.
            SetDate();
        }
        /// <summary>
        /// SetDate
        /// </summary>
        public void SetDate()
        {
            ProLink.Core.Client.DataItem infoDate = _DeviceWidget.GetItem("TransmitterInfoDate");
            // HART path: the default is 1 January 1900, used for any part that is unread. An
            // impossible date from the formatters, such as 31 February, is not set.
            if (this.Device.IsFeatureEnabled("IsHart"))
            {
                //Calculate date via DAY,MONTH and YEAR
                int day=1, month=1, year=1900;
                ProLink.Core.Client.DataItem dayItem = _DeviceWidget.GetItem("DateDay");
                if (dayItem != null && dayItem.Value != null)
                {
                    // Day is read through GetValue, while month and year below pass the item's
                    // Value straight to their formatters.
                    day = _deviceDateTimeFormatter.DayFormatter(_DeviceWidget.GetValue("DateDay"));
                }

                ProLink.Core.Client.DataItem monthItem = _DeviceWidget.GetItem("DateMonth");
                ProLink.Core.Client.DataItem yearItem = _DeviceWidget.GetItem("DateYear");
                if (monthItem != null && monthItem.Value != null)
                {
                    month = _deviceDateTimeFormatter.MonthFormatter(monthItem.Value);
                }
                if (yearItem != null && yearItem.Value != null)
                {                    
                    year = _deviceDateTimeFormatter.YearFormatter(yearItem.Value);
                }

                // The month bounds are tested before DaysInMonth, which throws for a month outside
                // 1 to 12; short-circuit evaluation keeps it from being called then. Example: day
                // 31 with month 4 fails because that month has 30 days, so the composite keeps its
                // previous value.
                if (month > 0 && day > 0 && month <= 12 && day <= DateTime.DaysInMonth(year, month))
                {
                    infoDate.SetValue(new DateTime(year, month, day));
                }
            }
            else
            {
                //Calculate date via DAY and MONTH/YEAR
                int day = -1, month = -1, year = -1;
                ProLink.Core.Client.DataItem dayItem = _DeviceWidget.GetItem("DateDay");
                if (dayItem != null && dayItem.Value != null)
                {
                    // Non-HART parts use plain integer conversion rather than the formatter.
                    day = Convert.ToInt32(dayItem.Value);
                }
                ProLink.Core.Client.DataItem MonthYear = _DeviceWidget.GetItem("DateMonthYear");
                if (MonthYear != null && MonthYear.Value != null)
                {
                    int tempMonthYear = Convert.ToInt32(MonthYear.Value);
                    // The high byte holds the month and the low byte the year offset from 1900.
                    // Example: 0x0310 gives month 3 and year 1900 + 16 = 1916.
                    month = (tempMonthYear & 0xFF00) >> 8;
                    year = 1900 + (tempMonthYear & 0x00FF);
                }
                // A zero month or day is shifted to 1, so an unset register still produces a valid
                // date. A month above 12 or a day beyond the month length is rejected below.
                if (month == 0)
                {
                    month = 1;
                }
                if (day == 0)
                {
                    day = 1;
                }
                // The year is always at least 1900 when MonthYear was read, so this check
                // rejects an unread item, a missing day, or a month or day out of range.
                if (month > 0 && year > 0 && day > 0 && month <= 12 && day <= DateTime.DaysInMonth(year, month))
                {
                    // Unlike the HART branch, which calls SetValue on the item, this branch writes
                    // through the widget by item name.
                    _DeviceWidget.SetValue("TransmitterInfoDate", new DateTime(year, month, day));
                }
            }
        }
        public override void UserValueChanged(object sender, ProLink.Core.Client.DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Any exception during the split, such as a null Value or one that Convert.ToDateTime
            // cannot handle, is caught and logged rather than passed to the caller.
            try
            {
                if (eventArgs.Item.Name == "TransmitterInfoDate")
                {
                    DateTime DAdateTime;
                    // origDate supplies the parts written below; the TryParse result only decides
                    // whether the split happens at all.
                    DateTime origDate = Convert.ToDateTime(eventArgs.Item.Value);
                    if (DateTime.TryParse(eventArgs.Item.Value.ToString(), out DAdateTime))
                    {
                        if (this.Device.IsFeatureEnabled("IsHart"))
                        {
                            ProLink.Core.Client.DataItem infoDateItem = _DeviceWidget.GetItem("TransmitterInfoDate");
                            ProLink.Core.Client.DataItem dayItem = _DeviceWidget.GetItem("DateDay");
                            if (dayItem != null)
                            {
                                // Each part is set from origDate and marked hot; a part item that
                                // the widget lacks is skipped.
                                dayItem.SetValue(origDate.Day);
                                dayItem.IsHot = true;
                            }

                            ProLink.Core.Client.DataItem monthItem = _DeviceWidget.GetItem("DateMonth");
                            if (monthItem != null)
                            {
                                monthItem.SetValue(origDate.Month);
                                monthItem.IsHot = true;
                            }

                            ProLink.Core.Client.DataItem yearItem = _DeviceWidget.GetItem("DateYear");
                            if (yearItem != null)
                            {
                                // The year goes through SetUserValue with the formatter's
                                // down-cast value, whereas day and month are set with SetValue as
                                // plain calendar numbers.
                                yearItem.SetUserValue(_deviceDateTimeFormatter.DownCastYearFormatter(origDate.Year));
                                yearItem.IsHot = true;
                            }
                        }
                        else
                        {                            
                            ProLink.Core.Client.DataItem dayItem = _DeviceWidget.GetItem("DateDay");
                            if (dayItem != null)
                            {
                                dayItem.SetValue(origDate.Day);
                                dayItem.IsHot = true;
                            }

                            ProLink.Core.Client.DataItem monthYearItem = _DeviceWidget.GetItem("DateMonthYear");
                            if (monthYearItem != null)
                            {
                                _deviceDateTimeFormatter.DownCastMonthYearFormatter(origDate);
                                // The formatter turns origDate into the single combined value this
                                // item holds.
                                monthYearItem.SetValue(_deviceDateTimeFormatter.DownCastMonthYearFormatter(origDate));
                                monthYearItem.IsHot = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the stack trace is not kept.
                log.Error("MeterInformationalParametersMediator.cs :: MeterInformationalParametersMediator : UserValueChanged() - " 
                                                                                                                                + ex.Message);
            }           
        }
        #endregion

        #endregion
    }
}
