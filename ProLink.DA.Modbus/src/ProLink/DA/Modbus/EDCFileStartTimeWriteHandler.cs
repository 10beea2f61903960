/*
 * Replaces only the time of day of the EDCFileStartTime item, which holds seconds since
 * 1970-01-01, and keeps its stored date. It reads the current seconds through the data source and
 * rebuilds a DateTime from the stored date and the written hour, minute and second. The new
 * seconds value is written back to the same item. Both the read and the write use a new
 * OperationContext instead of the caller's.
 */
#region

using System;
using ProLink.Core;

#endregion

namespace ProLink.DA.Modbus
{
    public class EDCFileStartTimeWriteHandler : WriteHandlerBase, IWriteHandler
    {
        public EDCFileStartTimeWriteHandler(IModbusDataSource dataSource) : base(dataSource)
        {
        }

        /// <summary>
        /// Always throws; time writes go through the overload without an address.
        /// </summary>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result,
            out DiagnosticInfo diagnosticInfo)
        {
            // If a ConfigurationException occurs before the read, this initial Bad is returned.
            // Otherwise it holds the read's status and then the write's.
            var statusCode = StatusCode.Bad;

            result = new ItemResult();
            diagnosticInfo = null;

            try
            {
                // Only the time part of this value is used. A conversion failure is not a
                // ConfigurationException, so it propagates to the caller.
                var writeDateTime = Convert.ToDateTime(itemToWrite.Value);

                ItemValueResult resultValue;
                DiagnosticInfo diagInfo;
                statusCode = m_DataSource.Read(new OperationContext(),
                    new Item("EDCFileStartTime"), out resultValue, out diagInfo);

                // The early return leaves result as an empty ItemResult without a name.
                if (!StatusCode.IsGood(statusCode)) return statusCode;

                var tempTotal = new DateTime(1970, 1, 1);
                // The seconds are added without time-zone conversion. For example, 86400 becomes
                // 1970-01-02 00:00:00.
                tempTotal = tempTotal.AddSeconds(Convert.ToDouble(resultValue.Value));

                var day = tempTotal.Day;
                var month = tempTotal.Month;
                var year = tempTotal.Year;
                var hour = tempTotal.Hour;
                var minute = tempTotal.Minute;
                var second = tempTotal.Second;

                // Day, month and year keep the stored values, since the initial value and each
                // branch both read tempTotal. As they come from one valid date, the constructor
                // cannot reject them.
                if (tempTotal.Day != writeDateTime.Day) day = tempTotal.Day;

                if (tempTotal.Month != writeDateTime.Month) month = tempTotal.Month;

                if (tempTotal.Year != writeDateTime.Year) year = tempTotal.Year;

                // Hour, minute and second end up as the written value's in every case. For
                // example, stored 86400 with written time 12:30:15 gives 1970-01-02 12:30:15.
                if (tempTotal.Hour != writeDateTime.Hour) hour = writeDateTime.Hour;

                if (tempTotal.Minute != writeDateTime.Minute) minute = writeDateTime.Minute;

                if (tempTotal.Second != writeDateTime.Second) second = writeDateTime.Second;

                var tempDateTime = new DateTime(year, month, day, hour, minute, second);

                var dateTime1970 = new DateTime(1970, 1, 1);

                var time = tempDateTime - dateTime1970;

                // For the example above this is 86400 + 45015 = 131415 seconds; fractional stored
                // seconds are lost.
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
                // The returned status is not taken from the exception and stays Bad or the last
                // status obtained.
                result.StatusCode = ex.StatusCode.Code;
                diagnosticInfo = ex.DiagnosticInfo;
            }

            return statusCode;
        }
    }
}
