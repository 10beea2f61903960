/*
 * Sets the time of day of the device's RTCDate clock while keeping its date. Write reads RTCDate
 * as seconds since the 1970 epoch and takes hour, minute and second from the written value. It
 * keeps the device's year, month and day and writes the combined value back as seconds. The
 * overload that takes an address is not supported.
 */
using System;
using NLog;

namespace ProLink.DA.Modbus
{
    public class TransmitterTimeWriteHandler : WriteHandlerBase, IWriteHandler
    {
        public TransmitterTimeWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public new Core.StatusCode Write(Core.OperationContext context, Core.ItemValue itemToWrite, out Core.ItemResult result, out Core.DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Worked example: the device clock decodes to 08:15:00 on one day and the written value is
        /// 17:40:00 on another day, so the result is the device's day at 17:40:00. No time-zone
        /// conversion happens; the components are taken and rebuilt exactly as they are.
        /// </summary>
        public new Core.StatusCode Write(Core.OperationContext context, Core.ItemValue itemToWrite, out Core.ItemResult result, out Core.DiagnosticInfo diagnosticInfo)
        {
            Core.StatusCode status = Core.StatusCode.Bad;
            result = new Core.ItemResult();
            diagnosticInfo = null;
            try
            {
                // Conversion errors, and any other exception that is not a ConfigurationException,
                // are not caught and reach the caller.
                DateTime actual = Convert.ToDateTime(itemToWrite.Value);
                Core.ItemValueResult timeResult;
                Core.DiagnosticInfo diagnosticInfo1;

                // If the read fails, its status is returned and result keeps no name.
                status = this.m_DataSource.Read(new Core.OperationContext(), new Core.Item("RTCDate"), out timeResult, out diagnosticInfo1);
                if (!Core.StatusCode.IsGood(status))
                    return status;
                DateTime time = new DateTime(1970, 1, 1);
                time = time.AddSeconds(Convert.ToDouble(timeResult.Value));

                int day = time.Day;
                int month = time.Month;
                int year = time.Year;
                int hour = time.Hour;
                int minute = time.Minute;
                int second = time.Second;
                // These three branches assign the device's own values, so the date is always the
                // one read from the clock.
                if (time.Day != actual.Day)
                {
                    day = time.Day;
                }
                if (time.Month != actual.Month)
                {
                    month = time.Month;
                }
                if (time.Year != actual.Year)
                {
                    year = time.Year;
                }
                if (time.Hour != actual.Hour)
                {
                    hour = actual.Hour;
                }
                if (time.Minute != actual.Minute)
                {
                    minute = actual.Minute;
                }
                if (time.Second != actual.Second)
                {
                    second = actual.Second;
                }
                // The date comes whole from the device and the time whole from the written value,
                // so the combination is always a valid DateTime.
                DateTime actual1 = new DateTime(year, month, day, hour, minute, second);

                var epochTimeCounter1 = new DateTime(1970, 1, 1);
                TimeSpan span1 = actual1 - epochTimeCounter1;
                double seconds = span1.TotalSeconds;

                Core.ItemResult itemResult = null;
                Core.DiagnosticInfo diagnosticInfo2;
                // The new clock value is written as a double count of seconds, and its status is
                // both returned and stored in result.
                Core.StatusCode writeStatus = this.m_DataSource.Write(new Core.OperationContext(), new Core.ItemValue("RTCDate", seconds), out itemResult, out diagnosticInfo2);
                result.Name = itemToWrite.Name;
                result.StatusCode = writeStatus;
                return writeStatus;
            }
            catch (ConfigurationException ex)
            {
                // The return value is whatever status held at the time of the exception: Bad
                // before the read, and the read's status after it.
                result.StatusCode = ex.StatusCode;
                diagnosticInfo = ex.DiagnosticInfo;
            }
            return status;
        }
    }
}
