/*
 * Tests the database upgrade tool end to end. Each test builds a database in a fresh temporary
 * folder, runs the tool on it as a child process, then checks the tables the tool leaves.
 * CreateVersion1Database and Exec write the starting schema. Run starts the tool with the folder
 * as its working directory and fails the test on a timeout or a nonzero exit code. Rows and
 * Snapshot read the results back as strings. The class is partial, so the backup tests in
 * MVDataBackupTests.cs use the same helpers.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Xunit;

namespace ProLink.Tests.SQLiteSamples
{
    /// <summary>
    /// Runs the database upgrade tool (SQLiteSamples) as its own process, in a folder of its own,
    /// on databases made here. A process keeps the tool's statics and its log apart for each run.
    /// </summary>
    public partial class DatabaseUpgradeToolTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance, and xUnit creates one instance per test, so no two tests
        /// share a folder.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "SQLiteSamples-" + Guid.NewGuid().ToString("N"));
        private readonly string m_db;

        public DatabaseUpgradeToolTests()
        {
            Directory.CreateDirectory(m_dir);
            // The path the tool is given; the tool's log goes to its working directory, which is
            // also m_dir.
            m_db = Path.Combine(m_dir, "ProLink.db");
        }

        public void Dispose()
        {
            // Removes the database, the log and anything else the tool wrote.
            Directory.Delete(m_dir, true);
        }

        [Fact]
        public void OldDatabaseIsUpgradedToVersion5AndKeepsItsReports()
        {
            CreateVersion1Database();

            Run(m_db);

            // The tool adds one DatabaseVersion row for each step it applies; a 1.0 database goes
            // through 1, 2, 4 and 5, with no row for 3.
            Assert.Equal(new[] { "1", "2", "4", "5" }, Rows("SELECT MajorVersion FROM DatabaseVersion ORDER BY ID"));
            // The old report rows keep their values when MVReport is rebuilt.
            Assert.Equal(new[] { "r1|3430008|1|7", "r2|12|34|8" }, Rows("SELECT ID, CPHartUniqueID, SensorSerialnumber, RunNumber FROM MVReport ORDER BY ID"));
            Assert.Equal(new[] { "KDVData", "KDVDeviceData", "RFMVReport" }, Rows("SELECT name FROM sqlite_master WHERE name IN ('KDVData','KDVDeviceData','RFMVReport') ORDER BY name"));
            // MVTestInfo starts with seven columns, so the upgrade must add three.
            Assert.Equal(new[] { "10" }, Rows("SELECT COUNT(*) FROM pragma_table_info('MVTestInfo')"));
            Assert.Equal(new[] { "1" }, Rows("SELECT COUNT(*) FROM pragma_table_info('MVReport') WHERE name = 'BaselineCount'"));
        }

        [Fact]
        public void SecondRunChangesNothing()
        {
            CreateVersion1Database();
            Run(m_db);
            // Taken after the first upgrade, so the second run is compared against a database that
            // is already current.
            List<string> before = Snapshot();

            Run(m_db);

            // Equal schema text and equal rows mean the second run added no version rows and
            // rewrote nothing.
            Assert.Equal(before, Snapshot());
        }

        [Fact]
        public void BackedUp32BitValuesAreWrittenBack()
        {
            CreateVersion1Database();
            Run(m_db);
            // r1 holds the low 24 bits of its backups; r3 has no backup of its own but the same
            // truncated numbers and model, so it takes r1's full values too.
            Exec("ALTER TABLE MVReport ADD COLUMN CPHartUniqueIDBackup NVARCHAR(50)",
                 "ALTER TABLE MVReport ADD COLUMN SensorSerialNumberBackup NVARCHAR(50)",
                 "UPDATE MVReport SET CPHartUniqueIDBackup = '305419896', SensorSerialNumberBackup = '16777217' WHERE ID = 'r1'",
                 "INSERT INTO MVReport (ID, CPHartUniqueID, SensorSerialnumber, CPHartUniqueIDBackup, SensorSerialNumberBackup) VALUES ('r3', '3430008', '1', '', '')",
                 "CREATE TABLE MVDeviceInfo (ReportID NVARCHAR(100), TransmitterSerialNumber NVARCHAR(50), TransmitterModel NVARCHAR(50), TransmitterSerialNumberBackup NVARCHAR(50))",
                 "INSERT INTO MVDeviceInfo VALUES ('r1', '1', '2700', '167772161'), ('r3', '1', '2700', '')",
                 "CREATE TABLE MVData (ID INTEGER PRIMARY KEY, ReportID NVARCHAR(100), Name NVARCHAR(50), Value NVARCHAR(50))",
                 "ALTER TABLE KDVData ADD COLUMN CPHartUniqueIDBackup NVARCHAR(50)",
                 "ALTER TABLE KDVData ADD COLUMN SensorSerialNumberBackup NVARCHAR(50)",
                 "INSERT INTO KDVData (ID, CPHartUniqueID, SensorSerialNumber, DateTime, CPHartUniqueIDBackup, SensorSerialNumberBackup) VALUES ('k1', '3430008', '1', '2020-01-01', '305419896', '16777217')");

            // Only this second run sees the backup columns and tables added above.
            string output = Run(m_db);

            Assert.Contains("Values are revereted to 32 bit", output);
            // r1 takes its own backups. r2 has none and stays unchanged. r3 has the same truncated
            // numbers and model as r1, so it takes r1's values. For example, 16777217 is 2^24 + 1,
            // and its low 24 bits are the stored 1.
            Assert.Equal(new[] { "r1|305419896|16777217", "r2|12|34", "r3|305419896|16777217" }, Rows("SELECT ID, CPHartUniqueID, SensorSerialnumber FROM MVReport ORDER BY ID"));
            // 167772161 is 10 × 2^24 + 1, so its low 24 bits match the stored serial number 1; r3
            // has no backup and takes r1's value.
            Assert.Equal(new[] { "r1|167772161", "r3|167772161" }, Rows("SELECT ReportID, TransmitterSerialNumber FROM MVDeviceInfo ORDER BY ReportID"));
            Assert.Equal(new[] { "k1|305419896|16777217" }, Rows("SELECT ID, CPHartUniqueID, SensorSerialNumber FROM KDVData"));
        }

        [Fact]
        public void NoArgumentIsLoggedAndLeavesNoDatabase()
        {
            Run();

            // With no arguments the tool still exits with 0, as Run requires, and records the
            // problem only in its log.
            Assert.Contains("Invalid args", File.ReadAllText(Path.Combine(m_dir, "ProLinkDBUpdate.log")));
            // The log is the only file left, so the tool created no database when it was given
            // none.
            Assert.Equal(new[] { "ProLinkDBUpdate.log" }, Array.ConvertAll(Directory.GetFiles(m_dir), Path.GetFileName));
        }

        /// <summary>
        /// A 1.0 database as the tool expects it: no DatabaseVersion table, MVReport with the eight
        /// columns the tool rebuilds it with, MVTestInfo with its seven columns.
        /// </summary>
        private void CreateVersion1Database()
        {
            // r1's CPHartUniqueID and SensorSerialnumber are the truncated values that the backup
            // tests later restore; r2's values have no backups in any test.
            Exec("CREATE TABLE MVReport(ID NVARCHAR(100) PRIMARY KEY,Result BIT,DateTime datetime,CPHartUniqueID NVARCHAR(50),SensorSerialnumber NVARCHAR(50),RunNumber INTEGER,SourceType INTEGER,IsOffline BIT)",
                 "INSERT INTO MVReport VALUES ('r1', 1, '2020-01-01 10:00:00', '3430008', '1', 7, 0, 0), ('r2', 0, '2020-01-02 10:00:00', '12', '34', 8, 1, 1)",
                 "CREATE TABLE MVTestInfo (ReportID NVARCHAR(100), TestName NVARCHAR(100), Company NVARCHAR(100), ContactName NVARCHAR(100), Telephone NVARCHAR(100), InstrumentOwner NVARCHAR(100), Note NVARCHAR(100))",
                 "INSERT INTO MVTestInfo VALUES ('r1', 'Test', 'Company', 'Contact', '123', 'Owner', 'Note')");
        }

        /// <summary>Starts the built tool with the same dotnet host and returns what it printed.</summary>
        private string Run(params string[] args)
        {
            // Uses the dotnet host that the test runner puts in DOTNET_HOST_PATH, or dotnet from
            // the PATH if that variable is unset.
            ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                WorkingDirectory = m_dir,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            // The tool must be built as SQLiteSamples.dll next to the test assembly.
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "SQLiteSamples.dll"));
            foreach (string arg in args)
                info.ArgumentList.Add(arg);

            using (Process process = Process.Start(info))
            {
                // Each read returns only once the tool closes that stream, normally when it exits;
                // the wait below then limits the exit itself to 60 seconds.
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000), "the tool did not exit");
                // On failure the assertion message carries everything the tool printed.
                Assert.True(process.ExitCode == 0, output + error);
                return output;
            }
        }

        private SQLiteConnection Open()
        {
            // Each helper opens its own connection and closes it before returning, so no
            // connection is open while the tool runs.
            SQLiteConnection conn = new SQLiteConnection(string.Format("Data Source={0};Version=3;", m_db));
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Statements run in order, each as its own command and outside any transaction; the first
        /// statement that fails throws, and the rest are skipped.
        /// </summary>
        private void Exec(params string[] statements)
        {
            using (SQLiteConnection conn = Open())
            {
                foreach (string sql in statements)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                        cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>Each row as its values joined with '|'.</summary>
        private List<string> Rows(string sql)
        {
            List<string> rows = new List<string>();
            using (SQLiteConnection conn = Open())
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    string[] values = new string[reader.FieldCount];
                    // Invariant culture keeps numbers and dates the same on every machine; a NULL
                    // becomes an empty string.
                    for (int i = 0; i < values.Length; i++)
                        values[i] = Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
                    rows.Add(string.Join("|", values));
                }
            }
            return rows;
        }

        /// <summary>The schema and the rows of every table.</summary>
        private List<string> Snapshot()
        {
            // Holds the type, name and CREATE text of every schema object, so any schema change
            // shows up in the comparison.
            List<string> snapshot = Rows("SELECT type, name, sql FROM sqlite_master ORDER BY name");
            // Table names are bracketed to quote them; the rows come in SQLite's own scan order,
            // because there is no ORDER BY.
            foreach (string table in Rows("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name"))
                snapshot.AddRange(Rows("SELECT * FROM [" + table + "]"));
            return snapshot;
        }
    }
}
