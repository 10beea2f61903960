/*
 * Holds one earlier test run's number, time, result and reason, all as strings.
 */
using System;

namespace ProLink.DeviceUI
{
    public class PreviousTestResult
    {
        public string RunNumber { get; set; }
        public string DateTime { get; set; }
        public string Result { get; set; }
        public string Reason { get; set; }
    }
}
