/*
 * Adds an upgrade tool test in which MVData holds each report's full assembly numbers in rows
 * whose names end in Backup, and checks that the tool writes them back into that report's own
 * rows.
 */
using Xunit;

namespace ProLink.Tests.SQLiteSamples
{
    public partial class DatabaseUpgradeToolTests
    {
        [Fact]
        public void EachReportsMVDataBackupsAreWrittenBackToItsOwnRows()
        {
            CreateVersion1Database();
            // The first run upgrades the schema; the backup tables are added after it, so only the
            // second run sees them.
            Run(m_db);
            // The assembly numbers hold their low 24 bits, the rows named ...Backup the full values; the tool reads
            // those rows when MVData has the backup columns too.
            Exec("ALTER TABLE MVReport ADD COLUMN CPHartUniqueIDBackup NVARCHAR(50)",
                 "ALTER TABLE MVReport ADD COLUMN SensorSerialNumberBackup NVARCHAR(50)",
                 "CREATE TABLE MVDeviceInfo (ReportID NVARCHAR(100), TransmitterSerialNumber NVARCHAR(50), TransmitterModel NVARCHAR(50))",
                 "CREATE TABLE MVData (ID INTEGER PRIMARY KEY, ReportID NVARCHAR(100), Name NVARCHAR(50), Value NVARCHAR(50), " +
                 "CoreProcessorFinalAssemblyNumberBackup NVARCHAR(50), FinalAssemblyNumberBackup NVARCHAR(50))",
                 "INSERT INTO MVData (ReportID, Name, Value) VALUES ('r1', 'FinalAssemblyNumber', '1'), ('r1', 'FinalAssemblyNumberBackup', '167772161'), " +
                 "('r1', 'CoreProcessorFinalAssemblyNumber', '2'), ('r1', 'CoreProcessorFinalAssemblyNumberBackup', '167772162'), " +
                 "('r2', 'FinalAssemblyNumber', '3'), ('r2', 'FinalAssemblyNumberBackup', '33554435')");

            // 167772161 is 10 × 2^24 + 1, 167772162 is 10 × 2^24 + 2 and 33554435 is 2 × 2^24 + 3,
            // so each stored 1, 2 or 3 is the low 24 bits of the Backup row with the same report
            // and name.
            Assert.Contains("Values are revereted to 32 bit", Run(m_db));
            // r2 has no CoreProcessor rows, so only its FinalAssemblyNumber changes; the Backup
            // rows themselves are left out of the check.
            Assert.Equal(new[] { "r1|CoreProcessorFinalAssemblyNumber|167772162", "r1|FinalAssemblyNumber|167772161", "r2|FinalAssemblyNumber|33554435" },
                Rows("SELECT ReportID, Name, Value FROM MVData WHERE Name NOT LIKE '%Backup' ORDER BY ReportID, Name"));
        }
    }
}
