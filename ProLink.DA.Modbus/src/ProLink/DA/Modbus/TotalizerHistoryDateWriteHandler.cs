/*
 * Sets the date of the device's totalizer history log timestamp while keeping its time of day.
 * Write reads TotalizerHistoryLogDateTime as seconds since the 1970 epoch and takes year, month
 * and day from the written value. It keeps the device's hour, minute and second and writes the
 * combined value back as seconds. The overload that takes an address is not supported.
 */
using System;
using NLog;

namespace ProLink.DA.Modbus
{
    public class TotalizerHistoryDateWriteHandler : WriteHandlerBase, IWriteHandler
    {
        public TotalizerHistoryDateWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public new Core.StatusCode Write(Core.OperationContext context, Core.ItemValue itemToWrite, out Core.ItemResult result, out Core.DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Worked example: the device value decodes to 10:30:00 on one day and the written value is
        /// 14:05:00 on another day, so the result is the written day at 10:30:00. No time-zone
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
                Core.ItemValueResult complexItemFirstTimeResult;
                Core.DiagnosticInfo diagnosticInfo1;

                // If the read fails, its status is returned and result keeps no name.
                status = this.m_DataSource.Read(new Core.OperationContext(), new Core.Item("TotalizerHistoryLogDateTime"), out complexItemFirstTimeResult, out diagnosticInfo1);
                if (!Core.StatusCode.IsGood(status))
                    return status;
                DateTime time = new DateTime(1970, 1, 1);
                time = time.AddSeconds(Convert.ToDouble(complexItemFirstTimeResult.Value));

                int day = time.Day;
                int month = time.Month;
                int year = time.Year;
                int hour = time.Hour;
                int minute = time.Minute;
                int second = time.Second;

                if (time.Day != actual.Day)
                {
                    day = actual.Day;
                }
                if (time.Month != actual.Month)
                {
                    month = actual.Month;
                }
                if (time.Year != actual.Year)
                {
                    year = actual.Year;
                }
                // These three branches assign the device's own values, so the time of day is
                // always the one read from the device.
                if (time.Hour != actual.Hour)
                {
                    hour = time.Hour;
                }
                if (time.Minute != actual.Minute)
                {
                    minute = time.Minute;
                }
                if (time.Second != actual.Second)
                {
                    second = time.Second;
                }
                // The date comes whole from the written value and the time whole from the device,
                // so the combination is always a valid DateTime.
                DateTime actualDate = new DateTime(year, month, day, hour, minute, second);
                var epochTimeCounter1 = new DateTime(1970, 1, 1);
                TimeSpan span1 = actualDate - epochTimeCounter1;
                double seconds = span1.TotalSeconds;

                Core.ItemResult itemResult = null;
                Core.DiagnosticInfo diagnosticInfo2;
                // The new timestamp is written as a double count of seconds, and its status is
                // both returned and stored in result.
                Core.StatusCode writeStatus = this.m_DataSource.Write(new Core.OperationContext(), new Core.ItemValue("TotalizerHistoryLogDateTime", seconds), out itemResult, out diagnosticInfo2);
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
