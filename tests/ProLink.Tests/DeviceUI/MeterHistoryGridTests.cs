using System;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using Xunit;

namespace ProLink.Tests.DeviceUI
{
    /// <summary>
    /// The meter verification history grid: runs copied from the simulated transmitter's run log on one context, and
    /// the rows HistoryMeterStatusViewModel builds for them (RetrievePreviousMVData, as MCMeterHistory fills its grid).
    /// </summary>
    [Collection("OfflineDatabase")]
    public class MeterHistoryGridTests
    {
        private static void SyncRun(ClientNDDADevice device, MVHistoryDataLog dataLog, int runNumber, int status)
        {
            Assert.True(StatusCode.IsGood(device.Write("FCFVDatalog_RunNumber", runNumber)));
            Assert.True(StatusCode.IsGood(device.Write("FCFVDatalog_TimeInitiated", 1700000000 + runNumber)));
            Assert.True(StatusCode.IsGood(device.Write("FCFVDatalog_Status", status)));
            Assert.Equal(runNumber, dataLog.SyncData().RunNumber);
            Assert.False(dataLog.IsReportExists);
        }

        private static object Get(object row, string name)
        {
            return row.GetType().GetProperty(name).GetValue(row);
        }

        [Fact]
        public void SyncedRuns_AreTheHistoryGridsRows()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            try
            {
                int hartId = (Environment.TickCount & 0xFFFFFF) + 7;
                Assert.True(StatusCode.IsGood(device.Write("700HartDevID", hartId)));
                Assert.True(StatusCode.IsGood(device.Write("SensorSerialNumber", 4711)));
                MeterVerificationContext context = null;
                var dataLog = new MVHistoryDataLog(device, ref context);
                Assert.True(StatusCode.IsGood(dataLog.SetDataLogIndex(0)));
                SyncRun(device, dataLog, 5, 0x00);
                SyncRun(device, dataLog, 6, 0x80);   // bit 7: failed

                // The view model's constructor takes its WPF view; the grid's rows are built without it.
                Type type = typeof(MVHistoryDataLog).Assembly.GetType("ProLink.DeviceUI.HistoryMeterStatusViewModel");
                object model = RuntimeHelpers.GetUninitializedObject(type);
                type.GetField("Device").SetValue(model, device);
                type.GetProperty("historyLogMV").SetValue(model, Activator.CreateInstance(type.GetProperty("historyLogMV").PropertyType));
                var rows = ((IEnumerable)type.GetMethod("RetrievePreviousMVData").Invoke(model, new object[] { "MeterStatus", 20, null }))
                    .Cast<object>().Select(r => string.Join("|", Get(r, "RunNumber"), ((DateTime)Get(r, "DateTime")).ToString("s"), Get(r, "ResultText"), Get(r, "IsReportExist")));

                // Newest first; runs read from the device have no report of their own to show.
                Assert.Equal(new[]
                {
                    "6|2023-11-14T22:13:26|" + device.ResourceProvider.GetString("Fail") + "|False",
                    "5|2023-11-14T22:13:25|" + device.ResourceProvider.GetString("Pass") + "|False",
                }, rows);
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
