/*
 * Converts between device date encodings and .NET values. Days and months use 0 to mean 1, and
 * years are stored as offsets from 1900. A packed word carries the month in its high byte and the
 * year offset in its low byte. A count of seconds is turned into a DateTime counted from 1996. The
 * Downcast methods build the forms sent back to the device.
 */
using ProLink.Core.Util;
using System;

namespace ProLink.Core.Client
{
   public class DeviceDateTimeFormatter
    {
        /// <summary>
        /// A day of 0 becomes 1; other values pass through unchecked.
        /// </summary>
        public int DayFormatter(object devicedayValue)
        {
            Guard.ArgumentNotNull(devicedayValue, "devicedayValue");
            int intday = 1;
            int day = Convert.ToInt32(devicedayValue);
            if (day == 0)
            {
                intday = 1;
            }
            else
            {
                intday = day;
            }
            return intday;
        }

        /// <summary>
        /// Same rule as DayFormatter: 0 becomes 1.
        /// </summary>
        public int MonthFormatter(object deviceMonthValue)
        {
            Guard.ArgumentNotNull(deviceMonthValue, "deviceMonthValue");
            int intMonth = 1;
            int month = Convert.ToInt32(deviceMonthValue);
            if (month == 0)
            {
                intMonth = 1;
            }
            else
            {
                intMonth = month;
            }
            return intMonth;
        }

        public int YearFormatter(object deviceYearValue)
        {
            Guard.ArgumentNotNull(deviceYearValue, "deviceYearValue");
            int year = Convert.ToInt32(deviceYearValue);
            // The device year is an offset from 1900, so 123 gives 2023.
            return 1900 + year;
        }

        //format device year and month to display correctly
        public DateTime MonthYearFormatter(object deviceMonthYearValue)
        {
            Guard.ArgumentNotNull(deviceMonthYearValue, "deviceMonthYearValue");
            int monthyear = Convert.ToInt32(deviceMonthYearValue);
            int dd = 1;
            int mm = 1;
            int yyyy = 1900;
            // Example: 0x0A7B has high byte 0x0A, giving month 10, and low byte 0x7B (123), giving
            // 2023, so the result is 1 October 2023. A zero month byte becomes January.
            mm = MonthFormatter((monthyear & 0xff00) >> 8);
            yyyy = yyyy + (monthyear & 0x00ff);
            return new DateTime(yyyy, mm, dd);
        }

        //format device year to send to Downcast
        public int DownCastYearFormatter(object modifiedYearValue)
        {
            Guard.ArgumentNotNull(modifiedYearValue, "modifiedYearValue");
            int modifiedYear = Convert.ToInt32(modifiedYearValue);
            int year = 1900;
            // Inverse of YearFormatter: 2023 gives 123.
            return (modifiedYear - year);
        }

        //format device year and month to send to Downcast
        public int DownCastMonthYearFormatter(DateTime modifiedDateValue)
        {
            Guard.ArgumentNotNull(modifiedDateValue, "modifiedDateValue");
            // Inverse of MonthYearFormatter: October 2023 gives (10 << 8) + 123 = 2683.
            int month = (modifiedDateValue.Month << 8);
            int year = ((modifiedDateValue.Year) - 1900);
            return (month + year);
        }

        // format device 64bit value to date and time string format
        public string DateTimeHoursFormat(object itemValue)
        {
            // Zero, negative or null values give an empty string, because Convert.ToInt64 of null
            // returns 0.
            if(Convert.ToInt64(itemValue) > 0 && itemValue != null)
            {
                DateTime date = DateTimeFormat(itemValue);
                return string.Format("{0:d-MMMM-yy HH:mm:ss}", date);
            }
            else
                return "";
        }
        //format device 64 bit value to datetime
        public DateTime DateTimeFormat(object formateditemValue)
        {
            Guard.ArgumentNotNull(formateditemValue, "formateditemValue");
            // Splits the count into seconds, minutes, hours and days. Example: 2,682,000 s is 31
            // days and 1 hour, which is year 1996 (a leap year) and gives 1 February 1996
            // 01:00:00.
            long itemValue = Convert.ToInt64(formateditemValue);
            int[] DaysInMonth = new int[12] { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
            int sec = (int)(itemValue % 60);
            itemValue = itemValue / 60;
            int min = (int)(itemValue % 60);
            itemValue = itemValue / 60;
            int hour = (int)(itemValue % 24);
            itemValue = itemValue / 24; //day

            // Days fall into 1461-day blocks of four years, each starting with a 366-day leap year
            // at 1996, so (days / 1461) << 2 is the whole blocks times 4 years.
            int year4 = (int)((itemValue / ((3 * 365 + 366))) << 2);
            itemValue = itemValue % (3 * 365 + 366);
            int year = 1996 + year4;
            // After the first 366-day year, the rest of the block is counted in 365-day years.
            if (itemValue >= 366)
            {
                itemValue -= 366;
                year += 1;
                year += (int)(itemValue / 365);
                itemValue = itemValue % 365;
            }
            if ((year & 3) == 0)
            {
                DaysInMonth[1] += 1; //29 Febuary allow

            }
            int i;
            // Subtracts each month's length while the remaining days cover it. i ends as the
            // 1-based month, and the remainder plus 1 is the day; for 31 remaining days January is
            // skipped, leaving month 2, day 1.
            for (i = 1; DaysInMonth[i - 1] <= itemValue; itemValue -= DaysInMonth[i - 1], i++)
            {

            }
            int day =(int)itemValue+1;//day

            return new System.DateTime(year, i, day, hour, min, sec);
        }
    }
}
