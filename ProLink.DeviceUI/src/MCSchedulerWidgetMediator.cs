/*
 * Keeps the meter verification scheduler screen in step with the device's timer items. A change to
 * the time until the next run is formatted into days, hours and minutes in a text label. Changes
 * to the time until the first run or between runs are split into days, hours and minutes and
 * pushed into three up-down controls each. Every timer value is read from the device as a float
 * number of hours.
 */
using System;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Controls;


namespace ProLink.DeviceUI
{
    public class MCSchedulerWidgetMediator : WidgetMediatorBase, ProLink.Core.Client.IWidgetMediator
    {
        #region CONSTRUCTOR
        public MCSchedulerWidgetMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        #endregion

        #region Public Methods
        public override void Initialize()
        {
            base.Initialize();
            
        }
        #endregion

        #region Public Methods
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }
        #endregion

        #region Public Methods
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
           
            // Only the three timer items are handled; other value changes go to the base alone.
            if ((eventArgs.Item.Name == "FCFVTimer_TimeUntilNextRunHours"))
            {
                // TimeSpan.FromHours throws on infinity, NaN, or values beyond the TimeSpan range,
                // so infinity and NaN are shown as zero and out-of-range values are clamped.
                float hoursValue = _DeviceWidget.Device.ReadValue<float>(eventArgs.Item.Name);
                if (float.IsInfinity(hoursValue) || float.IsNaN(hoursValue))
                {
                    hoursValue = 0;
                }
                TimeSpan myTimeSpan = (Math.Abs((double)hoursValue) < TimeSpan.MaxValue.TotalHours)
                    ? TimeSpan.FromHours(hoursValue)
                    : (hoursValue > 0 ? TimeSpan.MaxValue : TimeSpan.MinValue);

                IProLinkControl timerFields = _DeviceWidget.GetControl("TimeUntilNextRun");
                if (timerFields != null)
                {
                    var hour = timerFields as ProLinkStaticTextBlock;
                    if (hour != null)
                    {
                        // The localized format string receives days, hours and minutes as
                        // arguments 0, 1 and 2. For example, 25.5 hours gives 1 day, 1 hour and 30
                        // minutes.
                        hour.SetLabelText(string.Format(
                        Device.ResourceProvider.GetString("Scheduler_TimeUntilNextRunHours"), myTimeSpan.Days, myTimeSpan.Hours, myTimeSpan.Minutes));
                    }
                }
            }

            if ((eventArgs.Item.Name == "FCFVTimer_TimeUntilFirstRunHours"))
            {
                SetDateTimeValue("FCFVTimer_TimeUntilFirstRunHours", "scheduleDays_TimeUntilFirstRun",
                    "scheduleHours_TimeUntilFirstRun", "scheduleMinutes_TimeUntilFirstRun");

            }

            if ((eventArgs.Item.Name == "FCFVTimer_TimeBetweenEachRun"))
            {
                SetDateTimeValue("FCFVTimer_TimeBetweenEachRun", "scheduleDays_TimeBetweenEachRun",
                    "scheduleHours_TimeBetweenEachRun", "scheduleMinutes_TimeBetweenEachRun");

            }
        }
        #endregion
       
        # region PRIVATE METHODS
        /// <summary>
        /// Reads registerName as hours and splits it into whole days, hours and minutes, each
        /// truncated. Each part is written only to a control that exists and is an
        /// UpDownDecimalControl.
        /// </summary>
        private void SetDateTimeValue(string registerName, string dayCntrl, string hourContrl, string minutesCntrl)
        {
            float readValue = _DeviceWidget.Device.ReadValue<float>(registerName);
            double Days = 0;
            double Hours = 0;
            double minutes = 0;
            
            // Infinite readings are shown as zero.
            if (float.IsInfinity(readValue))
            {
                readValue = 0;
            }

            // Above 99999999 hours the split is done with plain arithmetic instead of a TimeSpan.
            // For example, 120000000 hours gives 5000000 days, 0 hours and 0 minutes.
            if (readValue > 99999999)
            {
                double val = readValue / 24;
                Days = Math.Truncate(val);
                val = Days * 24;
                double val2 = readValue - val;
                Hours = Math.Truncate(val2);
                minutes = Math.Truncate((val2 - Hours) * 60);
            }
            else
            {
                // For example, 49.75 hours gives 2 days, 1 hour and 45 minutes.
                TimeSpan myTimeSpan = TimeSpan.FromHours(readValue);
                Days = myTimeSpan.Days;
                Hours = myTimeSpan.Hours;
                minutes = myTimeSpan.Minutes;
            }

            IProLinkControl dayFields = _DeviceWidget.GetControl(dayCntrl);
            if (dayFields != null)
            {
                var day = dayFields as UpDownDecimalControl;
                if (day != null)
                {
                    day.SetValueForControl(Days);
                }
            }

            IProLinkControl hourFields = _DeviceWidget.GetControl(hourContrl);
            if (hourFields != null)
            {
                var hour = hourFields as UpDownDecimalControl;
                if (hour != null)
                {
                    hour.SetValueForControl(Hours);
                }
            }

            IProLinkControl minuteFields = _DeviceWidget.GetControl(minutesCntrl);
            if (minuteFields != null)
            {
                var minute = minuteFields as UpDownDecimalControl;
                if (minute != null)
                {
                    minute.SetValueForControl(minutes);
                }
            }

        }
        #endregion
    }
}
