/*
 * Replaces only the time of day of TotalizerHistoryLogDateTime, which holds seconds since
 * 1970-01-01, and keeps its stored date. It reads the current seconds through the data source and
 * combines the stored date with the written hour, minute and second. The result is converted back
 * to seconds and written to the same item. Both data-source calls use a new OperationContext, not
 * the caller's.
 */
#region

using System;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class TotalizerHistoryTimeWriteHandler : WriteHandlerBase, IWriteHandler
    {
        public TotalizerHistoryTimeWriteHandler(IModbusDataSource dataSource) : base(dataSource)
        {
        }

        /// <summary>
        /// Every call throws NotSupportedException.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            // A ConfigurationException before the read returns this Bad. After that, the variable
            // holds the read's status and then the write's.
            var statusCode = StatusCode.Bad;

            result = new ItemResult();
            diagnosticInfo = null;

            try
            {
                // Only the time part is used. Conversion errors are not ConfigurationException, so
                // they propagate to the caller.
                var writeDateTime = Convert.ToDateTime(itemToWrite.Value);

                ItemValueResult resultValue;
                DiagnosticInfo diagInfo;
                statusCode = m_DataSource.Read(new OperationContext(),
                    new Item("TotalizerHistoryLogDateTime"), out resultValue, out diagInfo);

                // A failed read returns early with result left as an empty ItemResult that has no
                // name.
                if (!StatusCode.IsGood(statusCode)) return statusCode;

                var storedDateTime = new DateTime(1970, 1, 1);
                // The seconds are added without time-zone conversion. For example, 172800 becomes
                // 1970-01-03 00:00:00.
                storedDateTime = storedDateTime.AddSeconds(Convert.ToDouble(resultValue.Value));

                var day = storedDateTime.Day;
                var month = storedDateTime.Month;
                var year = storedDateTime.Year;
                var hour = storedDateTime.Hour;
                var minute = storedDateTime.Minute;
                var second = storedDateTime.Second;

                // Day, month and year stay as stored, since both the initial value and each branch
                // read storedDateTime. Coming from one valid date, they always form a valid day
                // for the constructor.
                if (storedDateTime.Day != writeDateTime.Day) day = storedDateTime.Day;

                if (storedDateTime.Month != writeDateTime.Month) month = storedDateTime.Month;

                if (storedDateTime.Year != writeDateTime.Year) year = storedDateTime.Year;

                // Hour, minute and second become the written value's in every case. For example,
                // stored 172800 with written 08:00:00 gives 1970-01-03 08:00:00.
                if (storedDateTime.Hour != writeDateTime.Hour) hour = writeDateTime.Hour;

                if (storedDateTime.Minute != writeDateTime.Minute) minute = writeDateTime.Minute;

                if (storedDateTime.Second != writeDateTime.Second) second = writeDateTime.Second;

                var newDateTime = new DateTime(year, month, day, hour, minute, second);

                var dateTime1970 = new DateTime(1970, 1, 1);

                var elapsed = newDateTime - dateTime1970;

                // For the example this is 172800 + 28800 = 201600 seconds; stored fractional
                // seconds are dropped.
                var seconds = elapsed.TotalSeconds;
                ItemResult writeResult = null;
                DiagnosticInfo writeDiagnostic = null;
                statusCode = m_DataSource.Write(new OperationContext(),
                    new ItemValue("TotalizerHistoryLogDateTime", seconds), out writeResult, out writeDiagnostic);

                result.Name = itemToWrite.Name;
                result.StatusCode = statusCode.Code;
                return statusCode;
            }
            catch (ConfigurationException ex)
            {
                // The exception does not alter the returned status, which remains Bad or the last
                // status obtained.
                result.StatusCode = ex.StatusCode.Code;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            return statusCode;
        }
    }
}
