/*
 * Checks the meter verification history path end to end against the simulated transmitter. LogRun
 * writes one run's fields into the device, and Sync has MVHistoryDataLog copy the selected log
 * slot into the shared offline database. A separate MeterVerificationContext then reads the run
 * back, as the report does. Each test derives a HART device ID from the tick count so that its
 * lookups find only its own runs. A last test feeds a progress update to the field reference point
 * view model behind a view proxy that does nothing.
 */
using System.Reflection;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using ProLink.DeviceUI;
using Xunit;

namespace ProLink.Tests.DeviceUI
{
    /// <summary>
    /// Meter verification runs copied from the simulated transmitter's run log into the database by MVHistoryDataLog
    /// and read back through MeterVerificationContext, as the MV report reads them.
    /// </summary>
    [Collection("OfflineDatabase")]
    public class MeterVerificationTests
    {
        /// <summary>
        /// Opens the simulated transmitter with feature key 0. Every test stops the returned device
        /// in a finally block so the simulation ends even when an assertion fails.
        /// </summary>
        internal static ClientNDDADevice Connect()
        {
            return SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=52;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;");
        }

        /// <summary>Puts one run into the selected log slot of the simulated transmitter.</summary>
        private static void LogRun(ClientNDDADevice device, int hartId, int runNumber, int status)
        {
            // Each write is asserted good, so a write the simulation rejects stops the test at
            // that item rather than at a later, less clear report check.
            Assert.True(StatusCode.IsGood(device.Write("700HartDevID", hartId)));
            Assert.True(StatusCode.IsGood(device.Write("SensorSerialNumber", 4711)));
            Assert.True(StatusCode.IsGood(device.Write("FCFVDatalog_RunNumber", runNumber)));
            // Run 3 gets 1700000003 here, which the first test expects back as the report time
            // 2023-11-14 22:13:23.
            Assert.True(StatusCode.IsGood(device.Write("FCFVDatalog_TimeInitiated", 1700000000 + runNumber)));
            Assert.True(StatusCode.IsGood(device.Write("FCFVDatalog_Status", status)));
            Assert.True(StatusCode.IsGood(device.Write("FCFVDatalog_LPONormalizedData", 0.25f)));
        }

        /// <summary>
        /// The data log is given a null context by ref. Log slot 0 must be selected before
        /// SyncData, which returns the report built from that slot.
        /// </summary>
        private static MVReport Sync(ClientNDDADevice device, out MVHistoryDataLog dataLog)
        {
            MeterVerificationContext context = null;
            dataLog = new MVHistoryDataLog(device, ref context);
            Assert.True(StatusCode.IsGood(dataLog.SetDataLogIndex(0)));
            return dataLog.SyncData();
        }

        /// <summary>
        /// The run is stored once, read back with its result, time, abort fields and LPO value, and
        /// then found again instead of being stored a second time.
        /// </summary>
        [Fact]
        public void SyncData_StoresTheRun_AndTheReportReadsItBack()
        {
            ClientNDDADevice device = Connect();
            try
            {
                // Masking keeps the ID within 0 to 0xFFFFFF and varies it from run to run, so runs
                // left in the database by earlier runs are not matched.
                int hartId = System.Environment.TickCount & 0xFFFFFF;
                // The assertions below expect status 0x25 to give AbortCode 5 and AbortStatus 2,
                // which are its low four bits and the bits above them.
                LogRun(device, hartId, 3, 0x25);   // bit 7 clear: passed

                MVHistoryDataLog dataLog;
                MVReport stored = Sync(device, out dataLog);
                // This is false on the first sync because the run was not in the database yet.
                Assert.False(dataLog.IsReportExists);

                // A fresh context reads from the database itself, not from the objects the data
                // log built.
                var reader = new MeterVerificationContext();
                MVReport report = reader.GetReport(hartId.ToString(), "4711", 3);
                Assert.Equal(stored.ID, report.ID);
                Assert.True(report.Result);
                Assert.Equal(new System.DateTime(2023, 11, 14, 22, 13, 23), report.DateTime);
                // The maximum is 3 because run 3 is the only run logged under this HART ID.
                Assert.Equal(3, reader.GetOnlineMaxRunNumber(hartId.ToString(), "4711", device.DeviceName));
                Assert.NotNull(reader.GetDeviceInfo(report));
                Assert.Equal("5", reader.GetMVData(report, "AbortCode").Value);
                Assert.Equal("2", reader.GetMVData(report, "AbortStatus").Value);
                Assert.Equal(0.25f, float.Parse(reader.GetMVData(report, "FCFVDatalog_LPONormalizedData").Value,
                    System.Globalization.CultureInfo.InvariantCulture));

                // The same run is not stored twice.
                Assert.Equal(stored.ID, Sync(device, out dataLog).ID);
                // The second sync found the stored run, so it reports that the run already exists.
                Assert.True(dataLog.IsReportExists);
            }
            finally
            {
                device.Stop();
            }
        }

        /// <summary>
        /// Status 0x80 sets bit 7, so the run is stored and read back as failed. Then run number 0
        /// stands for an empty slot and yields an unsaved report.
        /// </summary>
        [Fact]
        public void SyncData_StatusBit7_MarksTheRunFailed_AndAnEmptySlotIsNotStored()
        {
            ClientNDDADevice device = Connect();
            try
            {
                // Adding 1 keeps this ID apart from the first test's ID if both tests read the
                // same tick count.
                int hartId = (System.Environment.TickCount & 0xFFFFFF) + 1;
                LogRun(device, hartId, 4, 0x80);

                MVHistoryDataLog dataLog;
                // The result is checked both on the report SyncData returns and on the stored
                // record.
                Assert.False(Sync(device, out dataLog).Result);
                Assert.False(new MeterVerificationContext().GetReport(hartId.ToString(), "4711", 4).Result);

                LogRun(device, hartId, 0, 0);
                MVReport empty = Sync(device, out dataLog);
                // An empty slot still yields a report object, but its null ID shows it was never
                // written to the database.
                Assert.Equal(0, empty.RunNumber);
                Assert.Null(empty.ID);
            }
            finally
            {
                device.Stop();
            }
        }

        /// <summary>The field reference point page's view; the progress handling only reports to it.</summary>
        public class SilentView : DispatchProxy
        {
            /// <summary>
            /// Every call on the proxied view returns the default of its return type: a new
            /// instance of a value type (0 or false), and null for reference types and void.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void)
                    ? System.Activator.CreateInstance(targetMethod.ReturnType) : null;
            }
        }

        /// <summary>
        /// A finished run whose update carries no stiffness items still ends the run, and the
        /// device's SMVResult is set to 2, the failed outcome this test expects.
        /// </summary>
        [Fact]
        public void FieldReferencePoint_FinishedRunWithoutStiffnessItems_IsReportedFailed()
        {
            ClientNDDADevice device = Connect();
            try
            {
                // The view model gets the silent proxy as its start page, so its calls to the view
                // change nothing the test depends on.
                var viewModel = new MVFRPPageViewModel(DispatchProxy.Create<IMVStartPage, SilentView>(), device.Context);
                // A finished run (state 15, no abort) in an update that carries neither stiffness item.
                viewModel.HandleMVProgress(new ItemValueResultCollection
                {
                    new ItemValueResult("AbortCode") { Value = 0 },
                    new ItemValueResult("StateAtAbort") { Value = 15 }
                });
                Assert.True(viewModel.isMVDone);
                // SMVResult is read from the device, so the view model writes its outcome there as
                // well as setting isMVDone.
                Assert.Equal(2, device.SMVResult);
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
