/*
 * Builds a date from device readings and prints it as MM/dd/yyyy. HART devices pass day, month and
 * year through DeviceDateTimeFormatter. Other devices read the day plus a packed DateMonthYear
 * word, whose high byte is the month and low byte the years after 1900.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class TransmitterInfoDatePrint : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {

            int d = 1, m = 1, y = 1900;
            DeviceDateTimeFormatter DeviceDateTimeFormatter = new DeviceDateTimeFormatter();

            if (base.Context.Device.IsFeatureEnabled("IsHart"))
            {
                 d = DeviceDateTimeFormatter.DayFormatter(base.Context.Device.ReadValue<int>("DateDay"));
                 m = DeviceDateTimeFormatter.MonthFormatter(base.Context.Device.ReadValue<int>("DateMonth"));
                 y = DeviceDateTimeFormatter.YearFormatter(base.Context.Device.ReadValue<int>("DateYear"));
                 base.Value = new DateTime(y, m, d);
            }
            else
            {
               
                d = base.Context.Device.ReadValue<int>("DateDay");
                int date_monthyear = Convert.ToInt32(base.Context.Device.ReadValue<int>("DateMonthYear"));
                m = (date_monthyear & 0xFF00) >> 8;
                // Example: a word of 0x0C18 gives month 12 and year 1900 + 24 = 1924.
                y = 1900 + (date_monthyear & 0xFF);
                // A zero month or day becomes 1, so the DateTime constructor gets valid parts.
                if (m == 0)
                    m = 1;
                if (d == 0)
                    d = 1;
                    if (m > 0 && y > 0 && d > 0)
                        base.Value = new DateTime(y, m, d);

            }

            // Converts Value back to a DateTime so both branches share the same formatting.
            DateTime date =Convert.ToDateTime(base.Value);
            base.Value = string.Format("{0:MM/dd/yyyy}", date);

            return base.GetPrintableItem();
        }
    }
}
