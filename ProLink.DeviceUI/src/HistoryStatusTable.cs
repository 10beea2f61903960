/*
 * Holds one history row: run number, timestamp, SMVResult, reason, result text and whether a
 * report exists.
 */
using System;

namespace ProLink.DeviceUI
{
    internal class HistoryStatusTable
    {
        public int RunNumber { get; set; }
        public DateTime DateTime { get; set; }
        public string SMVResult { get; set; }
        public string Reason { get; set; }
        public bool IsReportExist { get; set; }
        public string ResultText { get; set; }
    }
}
