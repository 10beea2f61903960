/*
 * Two tests write report rows through one ProLinkDBContext, dispose it, and read the rows back
 * through a second context on the same SQLite file. This way the checked values come from the
 * database, not from objects the writer still tracks. The OfflineDatabase collection shares one
 * file that keeps rows from other tests, so a new GUID hart id per test scopes every query to the
 * test's own rows.
 */
using System;
using System.Data.Linq;
using System.Data.SQLite;
using System.Linq;
using ProLink.DataEntityLibrary;
using ProLink.Tests.Offline;
using Xunit;

namespace ProLink.Tests.DataEntityLibrary
{
    /// <summary>
    /// Report rows written through ProLinkDBContext as the verification contexts of 011 write them, read back by a
    /// new context with the queries their viewers use.
    /// </summary>
    [Collection("OfflineDatabase")]
    public class ReportTests
    {
        private readonly OfflineDatabase _Database;

        public ReportTests(OfflineDatabase database)
        {
            _Database = database;
        }

        /// <summary>
        /// Each context gets its own connection to the fixture's file.
        /// </summary>
        private ProLinkDBContext NewContext()
        {
            return new ProLinkDBContext(new SQLiteConnection("Data Source=" + _Database.Path));
        }

        /// <summary>
        /// Inserts and submits the report first, then reloads it by ID. Its test info and data rows
        /// are added in a second submit and take the stored report's ID. The reloaded report is
        /// returned.
        /// </summary>
        private static RFMVReport AddReport(ProLinkDBContext context, string hartId, DateTime time, string dataValue)
        {
            // RFMeterVerificationContext.AddReport, AddTestInfo, AddDeviceData and Save.
            var report = new RFMVReport { ID = Guid.NewGuid().ToString(), CPHartUniqueID = hartId, SensorSerialNumber = "SN1", DateTime = time, Result = true, RunNumber = 1 };
            context.RFMVReport.InsertOnSubmit(report);
            context.SubmitChanges();
            report = context.RFMVReport.Single(r => r.ID == report.ID);
            context.MVTestInfo.InsertOnSubmit(new MVTestInfo { ReportID = report.ID, TestName = "Test " + dataValue });
            context.MVData.InsertOnSubmit(new MVData { ReportID = report.ID, Name = "DriveGain", Value = dataValue });
            context.SubmitChanges();
            return report;
        }

        [Fact]
        public void MeterVerificationReport_IsReadBackByTheViewersQueries()
        {
            string hartId = Guid.NewGuid().ToString("N");
            using (ProLinkDBContext writer = NewContext())
            {
                // Two reports under the same hart id and sensor, a month apart, so the
                // newest-first query must pick the February one.
                AddReport(writer, hartId, new DateTime(2024, 1, 1, 8, 0, 0), "older");
                AddReport(writer, hartId, new DateTime(2024, 2, 1, 8, 0, 0), "newer");
            }

            using (ProLinkDBContext reader = NewContext())
            {
                // RFMeterVerificationContext.GetReport / GetMVTestData / GetTestInfo.
                RFMVReport latest = reader.RFMVReport.Where(r => r.CPHartUniqueID == hartId && r.SensorSerialNumber == "SN1")
                    .OrderByDescending(r => r.DateTime).FirstOrDefault();
                // After the descending sort, FirstOrDefault yields the latest report: 1 February
                // comes before 1 January.
                Assert.Equal(new DateTime(2024, 2, 1, 8, 0, 0), latest.DateTime);
                Assert.True(latest.Result);
                // The report's MVData association holds only its own row, so the older report's
                // data does not show up here.
                Assert.Equal(new[] { "newer" }, latest.MVData.Select(d => d.Value).ToArray());
                Assert.Equal("Test newer", reader.MVTestInfo.Where(d => d.ReportID == latest.ID).FirstOrDefault().TestName.Trim());
                // GetMVDataList joins through MVData.MVReport, which an RF report's data has not.
                Assert.Empty(reader.MVData.Where(d => d.MVReport.ID == latest.ID).ToList());
            }
        }

        [Fact]
        public void KnownDensityVerificationReport_IsReadBackByTheViewersQueries()
        {
            string hartId = Guid.NewGuid().ToString("N");
            // The hart id scopes the later query, and the report's ID also links the device data
            // row to it.
            var report = new Kdvdata { ID = Guid.NewGuid().ToString(), DateTime = DateTime.UtcNow, DeviceModel = "FDM", CphArtUniqueID = hartId, SensorSerialNumber = "SN2", KdvrEsult = "Pass", DensityK0 = "1.5" };
            using (ProLinkDBContext writer = NewContext())
            {
                // KDVDataContext.FDM_AddReport.
                writer.KdvDeviceData.InsertOnSubmit(new KDVDeviceData { Name = "FinalAssemblyNumber", Value = "12345", ReportID = report.ID });
                writer.KDVData.InsertOnSubmit(report);
                // FailOnFirstConflict stops at the first change conflict rather than collecting
                // all of them.
                writer.SubmitChanges(ConflictMode.FailOnFirstConflict);
            }

            using (ProLinkDBContext reader = NewContext())
            {
                // KDVDataContext.GetLatestReport and GetDeviceDataCollection.
                Kdvdata latest = reader.KDVData.Where(r => r.CphArtUniqueID == hartId && r.SensorSerialNumber == "SN2" && r.DeviceModel.ToString() == "FDM")
                    .OrderByDescending(r => r.DateTime).FirstOrDefault();
                Assert.Equal(report.ID, latest.ID);
                Assert.Equal("Pass", latest.KdvrEsult);
                Assert.Equal("1.5", latest.DensityK0);
                // ToList runs the query, and Single then requires exactly one device data row for
                // the report.
                KDVDeviceData data = reader.KdvDeviceData.Where(r => r.ReportID == latest.ID).ToList().Single();
                Assert.Equal("FinalAssemblyNumber", data.Name);
                Assert.Equal("12345", data.Value);
            }
        }
    }
}
