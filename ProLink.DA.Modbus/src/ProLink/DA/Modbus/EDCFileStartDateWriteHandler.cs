/*
 * Replaces only the calendar date of the EDCFileStartTime item, which holds seconds since
 * 1970-01-01, and keeps its stored time of day. It reads the current seconds through the data
 * source and rebuilds a DateTime from the written date and the stored clock time. It then converts
 * that back to seconds and writes it to the same item. Both data-source calls use a new
 * OperationContext rather than the caller's.
 */
#region

using System;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class EDCFileStartDateWriteHandler : WriteHandlerBase, IWriteHandler
    {
        public EDCFileStartDateWriteHandler(IModbusDataSource dataSource) : base(dataSource)
        {
        }

        /// <summary>
        /// Always throws; the date is written only through the overload without an address.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            // Starting at Bad means a ConfigurationException raised before the read returns Bad.
            // After the read, this holds the read's status.
            var statusCode = StatusCode.Bad;

            result = new ItemResult();
            diagnosticInfo = null;

            try
            {
                // Only ConfigurationException is caught below, so a FormatException or
                // InvalidCastException from this conversion reaches the caller.
                var writeDateTime = Convert.ToDateTime(itemToWrite.Value);

                ItemValueResult resultValue;
                DiagnosticInfo diagInfo;
                statusCode = m_DataSource.Read(new OperationContext(),
                    new Item("EDCFileStartTime"), out resultValue, out diagInfo);

                // On a failed read, result stays an empty ItemResult with no name set.
                if (!StatusCode.IsGood(statusCode)) return statusCode;

                var tempTotal = new DateTime(1970, 1, 1);
                // No time-zone conversion is applied to the stored seconds. For example, 3600
                // becomes 1970-01-01 01:00:00.
                tempTotal = tempTotal.AddSeconds(Convert.ToDouble(resultValue.Value));

                var day = tempTotal.Day;
                var month = tempTotal.Month;
                var year = tempTotal.Year;
                var hour = tempTotal.Hour;
                var minute = tempTotal.Minute;
                var second = tempTotal.Second;

                // Day, month and year end up as the written date's whether or not they differ.
                // Because all three come from one valid date, the constructor below cannot reject
                // them.
                if (tempTotal.Day != writeDateTime.Day) day = writeDateTime.Day;

                if (tempTotal.Month != writeDateTime.Month) month = writeDateTime.Month;

                if (tempTotal.Year != writeDateTime.Year) year = writeDateTime.Year;

                // Hour, minute and second keep the stored values, since both the initial value and
                // the branch take them from tempTotal. For example, stored 3600 with written date
                // 1970-01-03 gives 1970-01-03 01:00:00.
                if (tempTotal.Hour != writeDateTime.Hour) hour = tempTotal.Hour;

                if (tempTotal.Minute != writeDateTime.Minute) minute = tempTotal.Minute;

                if (tempTotal.Second != writeDateTime.Second) second = tempTotal.Second;

                // Any fractional second in the stored value is dropped here.
                var tempDateTime = new DateTime(year, month, day, hour, minute, second);

                var dateTime1970 = new DateTime(1970, 1, 1);

                var time = tempDateTime - dateTime1970;

                // In the example above this is two days plus one hour, which is 176400 seconds.
                var seconds = time.TotalSeconds;
                ItemResult resultOut2 = null;
                DiagnosticInfo diagOut2 = null;
                statusCode = m_DataSource.Write(new OperationContext(),
                    new ItemValue("EDCFileStartTime", Convert.ToDouble(seconds)), out resultOut2, out diagOut2);

                result.Name = itemToWrite.Name;
                result.StatusCode = statusCode.Code;
                return statusCode;
            }
            catch (ConfigurationException ex)
            {
                // The exception does not change the returned status, which is still Bad or the
                // read's status.
                result.StatusCode = ex.StatusCode.Code;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            return statusCode;
        }
    }
}
