/*
 * Upgrades the schema of a SQLite database whose path is the first command-line argument. It then
 * copies backup values whose top byte is non-zero back into the live columns. Main opens an
 * append-mode log and builds a Program, whose constructor runs updateDBVersions, then
 * getBackupValues, then updateTable only when the static flag set by getBackupValues is true.
 * getBackupValues fills instance dictionaries and, through Get32BitDatas and Get24BitDatas, two
 * Records maps that updateTable reads on the same instance. Each stage opens its own connection
 * from the shared path, so later stages read what earlier ones wrote. Every message goes through
 * logMessage to both the log file and the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.IO;

namespace SQLiteSamples
{
    /// <summary>
    /// Holds all state for one run: static fields are set by Main before the constructor does the
    /// work, and instance maps are filled by getBackupValues and read by updateTable on the same
    /// instance.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Shared by every logMessage call, so Main must assign it before anything logs; opened in
        /// append mode, so lines from earlier runs remain in the file.
        /// </summary>
        static StreamWriter m_LogFile = null;
        /// <summary>
        /// Set once from args[0] and used to build the connection string in every method that opens
        /// the database.
        /// </summary>
        private static string m_databasePath = "";
        /// <summary>
        /// Keyed by MVReport ID; each inner map holds the CPHartUniqueIDBackup and
        /// SensorSerialNumberBackup texts exactly as read.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> m_dicBackupReports = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Keyed by MVData row ID; inner keys are Name, Value and ReportID, so updateTable can find
        /// the target row by report and by the name without its Backup suffix.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> m_dicBackupMVData = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Same shape as the report map but keyed by KDVData ID; updateTable writes these values to
        /// KDVData.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> m_dicBackupKDVData = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Maps an MVDeviceInfo ReportID to its TransmitterSerialNumberBackup text; a repeated
        /// ReportID keeps the last row read.
        /// </summary>
        private Dictionary<string, string> m_dicTransBackupInfo = new Dictionary<string, string>();

        static bool m_Trim32BitValues = false;
        /// <summary>
        /// Records built from the backup columns of reports whose backup values have a non-zero top
        /// byte, keyed by report ID; the first record stored for a key is kept.
        /// </summary>
        private Dictionary<string, Records> Data32Bit = new Dictionary<string, Records>();
        /// <summary>
        /// Records built from the live columns of reports whose backup values are blank;
        /// updateTable compares each one with every entry in Data32Bit.
        /// </summary>
        private Dictionary<string, Records> Data24Bit = new Dictionary<string, Records>();
        /// <summary>
        /// Set by getBackupValues and read by the constructor to decide whether updateTable runs.
        /// </summary>
        static bool Is32BitvalueExits = false;
      
        static void Main(string[] args)
        {
            // The file name is relative, so the log is written in the process's current directory.
            m_LogFile = new StreamWriter("ProLinkDBUpdate.log", true);
            
            // Only the first argument is used; with none, the message is logged and the program
            // exits before any database work.
            if (args == null || args.Length == 0)
            {
                logMessage("Invalid args, please input ProLinkIII database path");
                return;
            }
            m_databasePath = args[0];
            logMessage("ProLinkIII database path: " + m_databasePath);

            // All work happens in the constructor; the instance itself is not kept.
            new Program();
            
            m_LogFile.Close();
        }

        private static void logMessage(string message)
        {
            // H prints the hour in 24-hour form without a leading zero, so a morning hour shows as
            // one digit while month and day always show two.
            string logData = string.Format("{0:MM/dd/yy H:mm:ss} {1}", DateTime.Now, message);
            m_LogFile.WriteLine(logData);
            // Flushing after every line keeps the log complete up to the last message even if the
            // process stops later.
            m_LogFile.Flush();
            Console.WriteLine(logData);
        }

        /// <summary>
        /// Runs the stages in a fixed order: schema upgrade, backup read, then conditional restore.
        /// Only a SQLiteException is caught around the upgrade; exceptions from the later stages go
        /// up to Main.
        /// </summary>
        public Program()
        {
            logMessage("Application Start execution");

            try
            {
                updateDBVersions();
            }
            catch (System.Data.SQLite.SQLiteException sqlEx)
            {
                // Only the message is logged; the constructor then goes on to the backup stage
                // even when the upgrade stopped early.
                logMessage(sqlEx.Message);
            }
            logMessage("Database Version update completed");

            // Fills the backup maps and sets Is32BitvalueExits; updateTable depends on both, so it
            // must run after this call.
            getBackupValues();           
            if(Is32BitvalueExits)
            {
                updateTable();            
                logMessage("Values are revereted to 32 bit");
            }

            logMessage("Application exits");
        }

        /// <summary>
        /// Applies each schema step in its own try block, so a failing step is logged and the later
        /// steps still run. Each step first tests sqlite_master, the MVTestInfo column count or a
        /// column's presence, so a repeated run skips steps already applied.
        /// </summary>
        private void updateDBVersions()
        {
            logMessage("UpdateDBVersion Entered");
            // Version=3 selects the SQLite 3 format in a System.Data.SQLite connection string.
            string cs = string.Format(@"Data Source={0};Version=3;", m_databasePath);

            SQLiteConnection conn = new SQLiteConnection(cs);
            // An exception from Open leaves this method before any step runs; the constructor logs
            // it if it is a SQLiteException.
            conn.Open();
            logMessage("Database Opened");

            string sql;
            SQLiteCommand cmd;
            SQLiteDataReader reader;

            //1.0 => 2.0 DatabaseVersion 
            try
            {
                // A returned row means the table exists; no row means the first upgrade step has
                // not run yet.
                sql = "SELECT name FROM SQLITE_MASTER WHERE TYPE=\"table\" AND name=\"DatabaseVersion\"";
                cmd = new SQLiteCommand(sql, conn);
                reader = cmd.ExecuteReader();
                if (!reader.Read())
                {
                    // The reader and command are released before the DDL below runs on the same
                    // connection.
                    reader.Dispose();
                    cmd.Dispose();

                    // DatabaseVersion gets an autoincrement integer key; later steps only append
                    // rows to it.
                    sql = "CREATE TABLE [DatabaseVersion] ( " +
                            "[ID] INTEGER  NOT NULL PRIMARY KEY AUTOINCREMENT, " +
                            "[MajorVersion] INTEGER  NULL, " +
                            "[MinorVersion] INTEGER  NULL, " +
                            "[Description] NVARCHAR(100)  NULL " +
                            ")";
                    ExecuteNoneQuery(sql, conn);

                    // Version rows are appended, not updated, so the table keeps one row per step
                    // applied.
                    sql = "INSERT INTO DatabaseVersion ( MajorVersion,MinorVersion,Description) VALUES(1,0,\"ProLinkIII 1.0 Patch Release\")";
                    ExecuteNoneQuery(sql, conn);

                    // MVReport is rebuilt by renaming it and copying every row into a new table
                    // with ID as primary key. The copy is positional, so the old table must have
                    // eight columns in this order; MVReportBackUp is left in place afterwards.
                    sql = "ALTER TABLE MVReport RENAME TO MVReportBackUp";
                    ExecuteNoneQuery(sql, conn);
                    sql = "CREATE TABLE MVReport" +
                                    "(ID NVARCHAR(100) PRIMARY KEY," +
                                    "Result BIT," +
                                    "DateTime datetime," +
                                    "CPHartUniqueID NVARCHAR(50)," +
                                    "SensorSerialnumber NVARCHAR(50)," +
                                    "RunNumber INTEGER," +
                                    "SourceType INTEGER," +
                                    "IsOffline BIT" +
                                    ")";
                    ExecuteNoneQuery(sql, conn);
                    sql = "INSERT INTO MVReport SELECT * FROM MVReportBackUp";
                    ExecuteNoneQuery(sql, conn);
                }
                else
                {
                    reader.Dispose();
                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                logMessage("Exception while creating DatabaseVersion, " + ex.Message);
            }
            
            //--------1.0 => 2.0 KDVData 
            try
            {
                // A missing KDVData table triggers both its creation and the matching version row;
                // if the table exists, neither happens.
                sql = "SELECT name FROM SQLITE_MASTER WHERE TYPE=\"table\" AND name=\"KDVData\"";
                cmd = new SQLiteCommand(sql, conn);
                reader = cmd.ExecuteReader();
                if (!reader.Read())
                {
                    reader.Dispose();
                    cmd.Dispose();

                    StringBuilder sqlcmd = new StringBuilder();
                    sqlcmd.Append("CREATE TABLE [KDVData]");
                    sqlcmd.Append("([Elevation] nvarchar(5)  NULL,");
                    sqlcmd.Append("[TemperatureAverage] nvarchar(50)  NULL,");
                    sqlcmd.Append("[TemperatureCheckAverage] nvarchar(50)  NULL,");
                    sqlcmd.Append("[CaseTemperatureAverage] nvarchar(50)  NULL,");
                    sqlcmd.Append("[CaseTemperatureStability] nvarchar(50)  NULL,");
                    sqlcmd.Append("[TemperatureDifferenceAverage] nvarchar(50)  NULL,");
                    sqlcmd.Append("[TemperatureDifferenceMaxDev] nvarchar(50)  NULL,");
                    sqlcmd.Append("[DriveGainAverage] nvarchar(50)  NULL,");
                    sqlcmd.Append("[DriveGainStability] nvarchar(50)  NULL,");
                    sqlcmd.Append("[KDVResult] nvarchar(5)  NULL,");
                    sqlcmd.Append("[CPHartUniqueID] nvarchar(50)  NOT NULL,");
                    sqlcmd.Append("[SensorSerialNumber] nvarchar(50)  NOT NULL,");
                    sqlcmd.Append("[DateTime] datetime  NOT NULL,");
                    sqlcmd.Append("[CorrectedTimePeriodAverageFailurebit_0] nvarchar(5)  NULL,");
                    sqlcmd.Append("[TemperatureStabilityAverageFailurebit_2] nvarchar(5)  NULL,");
                    sqlcmd.Append("[DriveGainStabilityAverageFailurebit_3] nvarchar(5)  NULL,");
                    sqlcmd.Append("[CaseTempStabilityAverageFailurebit_4] nvarchar(5)  NULL,");
                    sqlcmd.Append("[ID] nvarchar(100)  PRIMARY KEY NOT NULL,");
                    sqlcmd.Append("[Density_A1] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Density_A2] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Temperature_A3] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Temperature_A4] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Temperature_A6] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Temperature_A7] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Pressure_A5] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Pressure_A8] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Velocity_A9] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Density_K0] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Density_K1] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Density_K2] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Temperature_k18] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Temperature_K19] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Velocity_K3] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Velocity_K4] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[SpecificGravity_K0] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[SpecificGravity_K1] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[SpecificGravity_K2] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_V0_UltraLow] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_V0_Low] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_V0_Medium] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_V0_High] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_V1_UltraLow] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_V1_Low] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_V1_Medium] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_V1_High] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_V2_UltraLow] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_V2_Low] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_V2_Medium] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_V2_High] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_K20_Medium] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_K20_High] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_K21_Medium] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_K21_High] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_K22_Medium] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[Viscosity_K22_High] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[InstrumentOwner] NVARCHAR(100)  NULL,");
                    sqlcmd.Append("[Company] NVARCHAR(100)  NULL,");
                    sqlcmd.Append("[TestName] NVARCHAR(100)  NULL,");
                    sqlcmd.Append("[ContactName] NVARCHAR(100)  NULL,");
                    sqlcmd.Append("[Telephone] NVARCHAR(100)  NULL,");
                    sqlcmd.Append("[Note] NVARCHAR(100)  NULL,");
                    sqlcmd.Append("[FactoryAverageTimePeriod_UserCalibration] VARCHAR(20)  NULL,");
                    sqlcmd.Append("[FactoryAverageTimePeriod_FactoryCalibration] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[TimePeriodStability_UserCalibration] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[TimePeriodStability_FactoryCalibration] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[ModelCode] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[TimePeriodAverageFailurebit_1] NVARCHAR(5)  NULL,");
                    sqlcmd.Append("[DeviceModel] NVARCHAR(100)  NULL,");
                    sqlcmd.Append("[DensityK0Set1] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[DensityK0Set2] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[DensityK0Set3] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[DensityK0Set4] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[DensityK1Set1] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[DensityK1Set2] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[DensityK1Set3] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[DensityK1Set4] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[DensityK2Set1] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[DensityK2Set2] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[DensityK2Set3] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[DensityK2Set4] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[TemperatureK18Set1] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[TemperatureK18Set2] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[TemperatureK19Set1] NVARCHAR(20)  NULL,");
                    sqlcmd.Append("[TemperatureK19Set2] NVARCHAR(20)  NULL)");

                    // ExecuteNoneQuery logs and swallows a failure, so the version row below is
                    // inserted even if this CREATE fails.
                    ExecuteNoneQuery(sqlcmd.ToString(), conn);

                    sql = "INSERT INTO DatabaseVersion ( MajorVersion,MinorVersion,Description) VALUES(2,0,\"ProLinkIII 2.0 Release\")";
                    ExecuteNoneQuery(sql, conn);
                }
                else
                {
                    reader.Dispose();
                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                logMessage("Exception while creating KDVData, " + ex.Message);
            }

            //-------1.0 => 2.0 KDVDeviceData 
            try
            {
                // KDVDeviceData is created when missing, but this step writes no version row.
                sql = "SELECT name FROM sqlite_master WHERE type=\"table\" AND name=\"KDVDeviceData\"";
                cmd = new SQLiteCommand(sql, conn);
                reader = cmd.ExecuteReader();
                if (!reader.Read())
                {
                    reader.Dispose();
                    cmd.Dispose();

                    // ID is an INTEGER PRIMARY KEY, which SQLite uses as the rowid, so an insert
                    // without an ID gets one assigned.
                    sql = "CREATE TABLE [KDVDeviceData]([ReportID] nvarchar(50)  NULL,[DataItemName] nvarchar(50)  NULL,[DataItemValue] nvarchar(50)  NULL,[ID] INTEGER NOT NULL PRIMARY KEY)";
                    ExecuteNoneQuery(sql, conn);
                }
                else
                {
                    reader.Dispose();
                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                logMessage("Exception while creating KDVDeviceData, " + ex.Message);
            }

            //-------2.0 => 3.0  
            try
            {
                sql = "SELECT name FROM sqlite_master WHERE type=\"table\" And name=\"RFMVReport\"";
                cmd = new SQLiteCommand(sql, conn);
                reader = cmd.ExecuteReader();
                // Creates RFMVReport with the same eight columns as the rebuilt MVReport and
                // records a version row with MajorVersion 4; getBackupValues later requires a
                // non-blank Description on that MajorVersion 4 row.
                if (!reader.Read())
                {
                    sql = "CREATE TABLE RFMVReport" +
                                    "(ID NVARCHAR(100) PRIMARY KEY," +
                                    "Result BIT," +
                                    "DateTime datetime," +
                                    "CPHartUniqueID NVARCHAR(50)," +
                                    "SensorSerialnumber NVARCHAR(50)," +
                                    "RunNumber INTEGER," +
                                    "SourceType INTEGER," +
                                    "IsOffline BIT" +
                                    ")";
                    ExecuteNoneQuery(sql, conn);
                    sql = "INSERT INTO DatabaseVersion ( MajorVersion,MinorVersion,Description) VALUES(4,0,\"ProLinkIII 3.0 Release\")";
                    ExecuteNoneQuery(sql, conn);
                }
                else
                {
                    reader.Dispose();
                    cmd.Dispose();
                }
            }
            catch (Exception ex)
            {
                logMessage("Exception captured while creating RFMVReport" + ex.Message);
            }

            try
            {
                // Only the column count is used: FieldCount comes from the statement without
                // reading any row, so this also works on an empty table.
                sql = "SELECT * FROM MVTestInfo";
                cmd = new SQLiteCommand(sql, conn);
                reader = cmd.ExecuteReader();
                // Seven columns means none of the three newer columns exist yet; adding all three
                // brings the count to ten, so a rerun skips this block.
                if (reader.FieldCount == 7)
                {
                    sql = "ALTER TABLE MVTestInfo ADD COLUMN Location nvarchar(50)";
                    ExecuteNoneQuery(sql, conn);
                    sql = "ALTER TABLE MVTestInfo ADD COLUMN AppService nvarchar(50)";
                    ExecuteNoneQuery(sql, conn);
                    sql = "ALTER TABLE MVTestInfo ADD COLUMN ProLinkVersion VARCHAR(20)";
                    ExecuteNoneQuery(sql, conn);
                    sql = "INSERT INTO DatabaseVersion ( MajorVersion,MinorVersion,Description) VALUES(5,0,\"ProLinkIII 3.3 Release\")";
                    ExecuteNoneQuery(sql, conn);
                }
                reader.Dispose();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                logMessage("Exception while Adding Column to MVTestInfo, " + ex.Message);
            }

            //----------- ProlinkIII3.4
            try
            {
                sql = "SELECT * FROM MVTestInfo";
                cmd = new SQLiteCommand(sql, conn);
                reader = cmd.ExecuteReader();
                // A count of nine is handled separately and gets only the ProLinkVersion column.
                if (reader.FieldCount == 9)
                {
                    sql = "ALTER TABLE MVTestInfo ADD COLUMN ProLinkVersion VARCHAR(20)";
                    ExecuteNoneQuery(sql, conn);
                }
                reader.Dispose();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                logMessage("Exception while Adding Column to MVTestInfo, " + ex.Message);
            }

            try
            {
                bool bresult = CheckIfColumnExists("MVReport", "BaselineCount", conn);
                if (!bresult)
                {
                    //Add BaseLineCount field filly with NULL
                    sql = "ALTER TABLE MVReport ADD COLUMN BaselineCount INTEGER";
                    ExecuteNoneQuery(sql, conn);
                }
            }
            catch (Exception ex)
            {
                logMessage("Exception while Adding Column to MVReport, " + ex.Message);
            }

            conn.Close();
            conn.Dispose();
        }

        private bool CheckIfColumnExists(string tableName, string columnName, SQLiteConnection dbConnection)
        {
            // The table name is written into the statement text; every caller here passes a fixed
            // table name.
            string sqlQuery = string.Format("PRAGMA table_info({0})", tableName);
            SQLiteCommand sqlCommand = new SQLiteCommand(sqlQuery, dbConnection);
            SQLiteDataReader sqlReader = sqlCommand.ExecuteReader();
            // The ordinal of the column-name field is looked up once, before the loop.
            int nameIndex = sqlReader.GetOrdinal("Name");
            while (sqlReader.Read())
            {
                if (sqlReader.GetString(nameIndex).Equals(columnName))
                {
                    sqlReader.Dispose(); return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs one statement on the given connection and returns the affected-row count, or 0 if
        /// it throws. Errors are logged together with the statement text and not rethrown, so a
        /// failed statement inside updateDBVersions does not stop the next one. Every caller in
        /// this class ignores the return value.
        /// </summary>
        private int ExecuteNoneQuery(string sqlQuery, SQLiteConnection connection)
        {
            int result = 0;
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(sqlQuery, connection);
                result = cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception exp)
            {
                logMessage(string.Format("Exception at FN ExecuteNoneQuery:\r\n\tQuery string : {0}\r\n\t{1} ", sqlQuery, exp.Message));
            }
            return result;
        }

        /// <summary>
        /// Loads backup data only when MVReport has both backup columns and more than eight
        /// columns, and the MajorVersion 4 version row has a non-blank Description; otherwise every
        /// map stays empty and the flag stays false. Each MVReport row is recorded, and rows whose
        /// backups are 32-bit or blank also start a per-report lookup that fills Data32Bit or
        /// Data24Bit.
        /// </summary>
        private void getBackupValues()
        {
            string sql;
            SQLiteCommand cmd;
            SQLiteDataReader reader;
            string checkBackup = "SELECT * FROM MVReport";
            SQLiteDataReader cBreader;
            string cs = string.Format(@"Data Source={0};Version=3;", m_databasePath);
            SQLiteConnection conn = new SQLiteConnection(cs);
            conn.Open();

            // Both column checks must pass before the SELECT below names these columns; without
            // them that query would fail.
            bool bCph = CheckIfColumnExists("MVReport", "CPHartUniqueIDBackup", conn);
            bool bSSN = CheckIfColumnExists("MVReport", "SensorSerialNumberBackup", conn);

            if (bCph)
            {
                if (bSSN)
                {
                    // Getting the Back Up Values
                    sql = "SELECT ID, CPHartUniqueIDBackup, SensorSerialNumberBackup FROM MVReport";
                    cmd = new SQLiteCommand(sql, conn);

                    // This reader is used only for its column count; a freshly rebuilt MVReport
                    // has eight columns and does not pass the test, so at least one added column
                    // is needed.
                    SQLiteCommand count = new SQLiteCommand(checkBackup, conn);
                    cBreader = count.ExecuteReader();
                    string sqlProLinkVersion = "SELECT Description FROM DatabaseVersion WHERE MajorVersion = 4";
                    SQLiteCommand sqlProLinkVersionCmd = new SQLiteCommand(sqlProLinkVersion, conn);
                    SQLiteDataReader sqlProLinkVersionReader = sqlProLinkVersionCmd.ExecuteReader();
                    // An empty string, from a missing MajorVersion 4 row or a null Description,
                    // blocks the whole backup read below.
                    string ProLinkVersion = sqlProLinkVersionReader.Read() ? sqlProLinkVersionReader["Description"].ToString() : "";

                    if (cBreader.FieldCount > 8 && !string.IsNullOrWhiteSpace(ProLinkVersion))
                    {
                        reader = cmd.ExecuteReader();

                        //Values to ADD into Dictionary to use the getBackupValues easily
                        while (reader.Read())
                        {
                            // Every row gets an entry whatever its values, so any MVReport row
                            // makes this map non-empty.
                            string key = reader["ID"].ToString();
                            m_dicBackupReports[key] = new Dictionary<string, string>();
                            m_dicBackupReports[key]["CPHartUniqueIDBackup"] = reader["CPHartUniqueIDBackup"].ToString();
                            m_dicBackupReports[key]["SensorSerialNumberBackup"] = reader["SensorSerialNumberBackup"].ToString();

                            uint HartUniqueID = 0x00;
                            uint SensorSerialNumber = 0x00;

                            // A failed parse, including empty or non-numeric text, leaves the
                            // value at 0, which fails the top-byte test. For example 28036591
                            // (0x01ABCDEF) has top byte 0x01 and goes to Get32BitDatas, while
                            // 11259375 (0x00ABCDEF) does not.
                            UInt32.TryParse(reader["CPHartUniqueIDBackup"].ToString(), out HartUniqueID);
                            UInt32.TryParse(reader["SensorSerialNumberBackup"].ToString(), out SensorSerialNumber);
                                                        
                            if (((HartUniqueID & 0xFF000000) > 0x00) || ((SensorSerialNumber & 0xFF000000) > 0x00)) // MSB 1 byte is Non-Zero       
                            {
                                //Check with 32 bit Values and get the Datas.
                                Get32BitDatas(key);                             
                            }
                            // A blank backup in either column sends the report to Get24BitDatas; a
                            // row with one 32-bit backup and one blank backup reaches both
                            // lookups.
                            if (string.IsNullOrWhiteSpace(reader["CPHartUniqueIDBackup"].ToString()) || string.IsNullOrWhiteSpace(reader["SensorSerialNumberBackup"].ToString()))
                            {
                                Get24BitDatas(key);
                            }
                        }
                        // Readers and commands are released before the next queries on this
                        // connection run.
                        sqlProLinkVersionReader.Dispose();
                        count.Dispose();
                        sqlProLinkVersionCmd.Dispose();
                        reader.Dispose();
                        cBreader.Dispose();
                        cmd.Dispose();

                        // MVData backup rows are read only when both backup checks pass. Each
                        // entry is keyed by the MVData row ID, with its name, value and ReportID.
                        // The names are string literals: in double quotes SQLite would read them
                        // as the backup columns checked for here.
                        bool bCPFinal = CheckIfColumnExists("MVData", "CoreProcessorFinalAssemblyNumberBackup", conn);
                        bool bFinal = CheckIfColumnExists("MVData", "FinalAssemblyNumberBackup", conn);
                        if (bCPFinal)
                        {


                            if (bFinal)
                            {
                                sql = "SELECT * FROM MVData WHERE Name in ( 'CoreProcessorFinalAssemblyNumberBackup', 'FinalAssemblyNumberBackup')";
                                cmd = new SQLiteCommand(sql, conn);

                                reader = cmd.ExecuteReader();
                                while (reader.Read())
                                {
                                    string valueKey = reader["ID"].ToString();
                                    m_dicBackupMVData[valueKey] = new Dictionary<string, string>();
                                    m_dicBackupMVData[valueKey]["Name"] = reader["Name"].ToString();
                                    m_dicBackupMVData[valueKey]["Value"] = reader["Value"].ToString();
                                    m_dicBackupMVData[valueKey]["ReportID"] = reader["ReportID"].ToString();
                                }
                                reader.Dispose();
                                cmd.Dispose();

                            }
                        }


                        // Transmitter backups follow the same split: a non-zero top byte goes to
                        // the 32-bit lookup and a blank value to the 24-bit lookup, both keyed by
                        // ReportID.
                        bool bTrans = CheckIfColumnExists("MVDeviceInfo", "TransmitterSerialNumberBackup", conn);
                        if (bTrans)
                        {
                            sql = "SELECT ReportID,TransmitterSerialNumberBackup FROM MVDeviceInfo";
                            cmd = new SQLiteCommand(sql, conn);

                            reader = cmd.ExecuteReader();
                            while (reader.Read())
                            {
                                string transKey = reader["ReportID"].ToString();
                                // Overwritten per row, so when several rows share one ReportID the
                                // last one read is kept.
                                m_dicTransBackupInfo[reader["ReportID"].ToString()] = reader["TransmitterSerialNumberBackup"].ToString();

                                uint pNumber = 0x00;
                                UInt32.TryParse(reader["TransmitterSerialNumberBackup"].ToString(), out pNumber);

                                if ((pNumber & 0xFF000000) > 0x00) // MSB 1 byte is Non-Zero
                                {                                   
                                    //Check with 32 bit Values and get the Datas.
                                    Get32BitDatas(transKey);                                  
                                }

                                if (string.IsNullOrWhiteSpace(reader["TransmitterSerialNumberBackup"].ToString()))
                                {
                                    Get24BitDatas(transKey);
                                }
                            }
                            reader.Dispose();
                            cmd.Dispose();

                        }

                        // KDVData backups are only stored; no per-report lookup runs for them
                        // here.
                        bool csnBackup = CheckIfColumnExists("KDVData", "SensorSerialNumberBackup", conn);
                        bool cphBackup = CheckIfColumnExists("KDVData", "CPHartUniqueIDBackup", conn);

                        if (csnBackup)
                        {
                            if (cphBackup)
                            {
                                // Stores the two backup texts of every KDVData row whatever their
                                // values; updateTable applies the top-byte filter.
                                sql = "SELECT ID, CPHartUniqueIDBackup, SensorSerialNumberBackup FROM KDVData";
                                cmd = new SQLiteCommand(sql, conn);

                                reader = cmd.ExecuteReader();
                                while (reader.Read())
                                {
                                    string key = reader["ID"].ToString();
                                    m_dicBackupKDVData[key] = new Dictionary<string, string>();
                                    m_dicBackupKDVData[key]["CPHartUniqueIDBackup"] = reader["CPHartUniqueIDBackup"].ToString();
                                    m_dicBackupKDVData[key]["SensorSerialNumberBackup"] = reader["SensorSerialNumberBackup"].ToString();
                                }
                                reader.Dispose();
                                cmd.Dispose();
                            }
                        }

                        // The flag depends only on whether any map has entries, not on whether any
                        // value is 32-bit; updateTable repeats the top-byte tests before writing.
                        if (m_dicBackupReports.Count > 0 || m_dicBackupMVData.Count > 0 || m_dicTransBackupInfo.Count > 0 || m_dicBackupKDVData.Count > 0)
                        {
                            Is32BitvalueExits = true;
                        }
                    }
                    conn.Close();
                    conn.Dispose();
                }
            }
        }
       
        /// <summary>
        /// Collects, for one report, the backup unique ID and serial values from MVReport,
        /// MVDeviceInfo and the CoreProcessorFinalAssemblyNumberBackup row of MVData, plus
        /// TransmitterModel, into one Records stored under the report ID. Opens and closes its own
        /// connection on each call and adds nothing if the ID is already stored.
        /// </summary>
        private void Get32BitDatas(string reportID)
        {
            string cs = string.Format(@"Data Source={0};Version=3;", m_databasePath);
            SQLiteConnection conn = new SQLiteConnection(cs);
            conn.Open();

            SQLiteCommand SQLiteCmdforMVDeviceInfoCaphBackUp = conn.CreateCommand();
            SQLiteCmdforMVDeviceInfoCaphBackUp.CommandText = "SELECT TransmitterSerialNumberBackup, TransmitterModel FROM MVDeviceInfo  WHERE ReportID=@RRportID";
            // The parameter is created with an empty value and then assigned, the pattern used for
            // every command in this class.
            SQLiteCmdforMVDeviceInfoCaphBackUp.Parameters.AddWithValue("@RRportID", "");
            SQLiteCmdforMVDeviceInfoCaphBackUp.Parameters["@RRportID"].Value = reportID;
            SQLiteDataReader MVDeviceInfoCaphBackUpReader = SQLiteCmdforMVDeviceInfoCaphBackUp.ExecuteReader();

            SQLiteCommand SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberBackup = conn.CreateCommand();
            SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberBackup.CommandText = "SELECT Value FROM MVData WHERE(Name=@RName AND ReportID=@RRportID)";
            SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberBackup.Parameters.AddWithValue("@RRportID", "");
            SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberBackup.Parameters.AddWithValue("@RName", "");
            SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberBackup.Parameters["@RRportID"].Value = reportID;
            SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberBackup.Parameters["@RName"].Value = @"CoreProcessorFinalAssemblyNumberBackup";
            SQLiteDataReader SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberBackupReader = SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberBackup.ExecuteReader();

            SQLiteCommand SQLiteCmdforMVReportCaphBackUp = conn.CreateCommand();
            SQLiteCmdforMVReportCaphBackUp.CommandText = "SELECT CPHartUniqueIDBackup, SensorSerialNumberBackup FROM MVReport  WHERE ID=@RRportID";
            SQLiteCmdforMVReportCaphBackUp.Parameters.AddWithValue("@RRportID", "");
            SQLiteCmdforMVReportCaphBackUp.Parameters["@RRportID"].Value = reportID;
            SQLiteDataReader MVReportCaphBackUpReader = SQLiteCmdforMVReportCaphBackUp.ExecuteReader();

            // The three queries have already run even for an ID that is stored; only creating the
            // record is skipped.
            if (!Data32Bit.ContainsKey(reportID))
            {
                // Read must come first: the HasRows-guarded lookup on the next line uses the row
                // Read just positioned, and when Read finds nothing HasRows is false and both
                // fields become empty.
                string SensorSerialNumber = MVReportCaphBackUpReader.Read() ? MVReportCaphBackUpReader["SensorSerialNumberBackup"].ToString() : "";
                string HartUniqueId = MVReportCaphBackUpReader.HasRows ? MVReportCaphBackUpReader["CPHartUniqueIDBackup"].ToString() : "";
                string TransmitterSerialNumber = MVDeviceInfoCaphBackUpReader.Read() ? MVDeviceInfoCaphBackUpReader["TransmitterSerialNumberBackup"].ToString() : "";
                string CoreProcessorFinalAssemblyNumber = SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberBackupReader.Read() ? SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberBackupReader["Value"].ToString() : "";
                // Takes TransmitterModel from the MVDeviceInfo row positioned by the Read above;
                // only the first matching row of each query is used.
                string DeviceModel = MVDeviceInfoCaphBackUpReader.HasRows ? MVDeviceInfoCaphBackUpReader["TransmitterModel"].ToString() : "";

                // Passed in the order sensor serial, transmitter serial, core processor value,
                // CPHartUniqueID value, model; updateTable reads them back through the Records
                // properties.
                Data32Bit.Add(reportID, new Records(SensorSerialNumber, TransmitterSerialNumber, CoreProcessorFinalAssemblyNumber, HartUniqueId, DeviceModel));
            }

            MVDeviceInfoCaphBackUpReader.Dispose();
            SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberBackupReader.Dispose();
            MVReportCaphBackUpReader.Dispose();

            SQLiteCmdforMVDeviceInfoCaphBackUp.Dispose();
            SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberBackup.Dispose();
            SQLiteCmdforMVReportCaphBackUp.Dispose();
            conn.Close();
            conn.Dispose();
        }

        /// <summary>
        /// Same steps as Get32BitDatas, but reads the live TransmitterSerialNumber, CPHartUniqueID
        /// and SensorSerialNumber columns and the CoreProcessorFinalAssemblyNumber row of MVData
        /// instead of their backups, and stores the result in Data24Bit.
        /// </summary>
        private void Get24BitDatas(string reportID)
        {
            string cs = string.Format(@"Data Source={0};Version=3;", m_databasePath);
            SQLiteConnection conn = new SQLiteConnection(cs);
            conn.Open();

            SQLiteCommand SQLiteCmdforMVDeviceInfoCaph = conn.CreateCommand();
            SQLiteCmdforMVDeviceInfoCaph.CommandText = "SELECT TransmitterSerialNumber, TransmitterModel FROM MVDeviceInfo  WHERE ReportID=@RRportID";
            SQLiteCmdforMVDeviceInfoCaph.Parameters.AddWithValue("@RRportID", "");
            SQLiteCmdforMVDeviceInfoCaph.Parameters["@RRportID"].Value = reportID;
            SQLiteDataReader MVDeviceInfoCaphReader = SQLiteCmdforMVDeviceInfoCaph.ExecuteReader();

            SQLiteCommand SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumber = conn.CreateCommand();
            SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumber.CommandText = "SELECT Value FROM MVData WHERE(Name=@RName AND ReportID=@RRportID)";
            SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumber.Parameters.AddWithValue("@RRportID", "");
            SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumber.Parameters.AddWithValue("@RName", "");
            SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumber.Parameters["@RRportID"].Value = reportID;
            // The name is matched exactly, so only the row without the Backup suffix is read.
            SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumber.Parameters["@RName"].Value = @"CoreProcessorFinalAssemblyNumber";
            SQLiteDataReader SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberReader = SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumber.ExecuteReader();

            SQLiteCommand SQLiteCmdforMVReportCaph = conn.CreateCommand();
            SQLiteCmdforMVReportCaph.CommandText = "SELECT CPHartUniqueID, SensorSerialNumber FROM MVReport  WHERE ID=@RRportID";
            SQLiteCmdforMVReportCaph.Parameters.AddWithValue("@RRportID", "");
            SQLiteCmdforMVReportCaph.Parameters["@RRportID"].Value = reportID;
            SQLiteDataReader MVReportCaphReader = SQLiteCmdforMVReportCaph.ExecuteReader();

            // As in Get32BitDatas, the first record for a report is kept; later calls for the same
            // ID only run the queries.
            if (!Data24Bit.ContainsKey(reportID))
            {
                string SensorSerialNumber = MVReportCaphReader.Read() ? MVReportCaphReader["SensorSerialNumber"].ToString() : "";
                string HartUniqueId = MVReportCaphReader.HasRows ? MVReportCaphReader["CPHartUniqueID"].ToString() : "";
                string TransmitterSerialNumber = MVDeviceInfoCaphReader.Read() ? MVDeviceInfoCaphReader["TransmitterSerialNumber"].ToString() : "";
                string CoreProcessorFinalAssemblyNumber = SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberReader.Read() ? SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberReader["Value"].ToString() : "";
                string DeviceModel = MVDeviceInfoCaphReader.HasRows ? MVDeviceInfoCaphReader["TransmitterModel"].ToString() : "";

                Data24Bit.Add(reportID, new Records(SensorSerialNumber, TransmitterSerialNumber, CoreProcessorFinalAssemblyNumber, HartUniqueId, DeviceModel));
            }

            MVDeviceInfoCaphReader.Dispose();
            SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumberReader.Dispose();
            MVReportCaphReader.Dispose();

            SQLiteCmdforMVDeviceInfoCaph.Dispose();
            SQLiteCmdforMVDataCoreProcessorFinalAssemblyNumber.Dispose();
            SQLiteCmdforMVReportCaph.Dispose();
            conn.Close();
            conn.Dispose();
        }

        /// <summary>
        /// Writes all restored values inside one transaction on a single connection, committed once
        /// at the end. Each target table gets one reusable parameterized command, and the helper
        /// methods only set its parameters and execute it. Passes run in order: MVReport, MVData,
        /// MVDeviceInfo, KDVData, then the cross-match of Data32Bit against Data24Bit, which reuses
        /// the commands of the earlier passes.
        /// </summary>
        private void updateTable()
        {
            string cs = string.Format(@"Data Source={0};Version=3;", m_databasePath);
            SQLiteConnection conn = new SQLiteConnection(cs);
            conn.Open();
            SQLiteCommand cmd = conn.CreateCommand();


            SQLiteTransaction sqlTransaction = conn.BeginTransaction();

            // Parameters are added once with empty values and overwritten for each row by
            // updateMVReport.
            cmd.CommandText = @"UPDATE MVReport SET CPHartUniqueID=@CPID, SensorSerialNumber=@SSN WHERE ID=@RECORDID";
            cmd.Parameters.AddWithValue("@CPID", "");
            cmd.Parameters.AddWithValue("@SSN", "");
            cmd.Parameters.AddWithValue("@RECORDID", "");

            foreach (KeyValuePair<string, Dictionary<string, string>> reportsValues in m_dicBackupReports)
            {
                uint HartUniqueID = 0x00;
                uint SensorSerialNumber = 0x00;

                // For example, backups 28036591 and 11259375 pass because the first has top byte
                // 0x01, and both parsed numbers are written back as decimal text.
                UInt32.TryParse(reportsValues.Value["CPHartUniqueIDBackup"].ToString(), out HartUniqueID);
                UInt32.TryParse(reportsValues.Value["SensorSerialNumberBackup"].ToString(), out SensorSerialNumber);

                // at least one has update 32 bit      
                if (((HartUniqueID & 0xFF000000) > 0x00) || ((SensorSerialNumber & 0xFF000000) > 0x00))
                    updateMVReport(HartUniqueID, SensorSerialNumber, reportsValues.Key, cmd);
            }

            SQLiteCommand cmd2 = conn.CreateCommand();
            cmd2.CommandText = @"UPDATE MVData SET Value=@ConvertedValue WHERE(ReportID=@RECORDID AND Name =@RName)";
            cmd2.Parameters.AddWithValue("@ConvertedValue", "");
            cmd2.Parameters.AddWithValue("@RECORDID", "");
            cmd2.Parameters.AddWithValue("@RName", "");

            // Only backup values whose top byte is non-zero are written back. The value goes to
            // the row of the backup's report whose name is the backup's name without "Backup".
            foreach (KeyValuePair<string, Dictionary<string, string>> dataValues in m_dicBackupMVData)
            {
                uint pNumber = 0x00;
                UInt32.TryParse(dataValues.Value["Value"].ToString(), out pNumber);

                // For example FinalAssemblyNumberBackup becomes FinalAssemblyNumber; Replace
                // removes every occurrence of Backup in the name, not only a trailing one.
                string rName = dataValues.Value["Name"].ToString().Replace("Backup", string.Empty);
                
                if ((pNumber & 0xFF000000) > 0x00) // MSB 1 byte is Non-Zero
                {
                       // Writes the decimal form of pNumber, so the stored text is the parsed
                       // number rather than the original backup text.
                       updateMVDataNew(pNumber.ToString(), dataValues.Value["ReportID"], rName, cmd2);
                }
            }

            SQLiteCommand cmd3 = conn.CreateCommand();
            cmd3.CommandText = @"UPDATE MVDeviceInfo SET TransmitterSerialNumber=@RTransSNumber WHERE ReportID=@RRportID";
            cmd3.Parameters.AddWithValue("@RTransSNumber", "");
            cmd3.Parameters.AddWithValue("@RRportID", "");

            foreach (KeyValuePair<string, string> transValues in m_dicTransBackupInfo)
            {                
                uint transSerialNumber = 0x00;
                UInt32.TryParse(transValues.Value.ToString(), out transSerialNumber);
                // Blank or unparsable transmitter backups parse to 0 and are skipped.
                if ((transSerialNumber & 0xFF000000) > 0x00) // MSB 1 byte is Non-Zero
                    updateMVTransmitter(transSerialNumber.ToString(), transValues.Key, cmd3);
            }

            SQLiteCommand cmd4 = conn.CreateCommand();
            cmd4.CommandText = @"UPDATE KDVData SET CPHartUniqueID=@CPID, SensorSerialNumber=@SSN WHERE ID=@RECORDID";
            cmd4.Parameters.AddWithValue("@CPID", "");
            cmd4.Parameters.AddWithValue("@SSN", "");
            cmd4.Parameters.AddWithValue("@RECORDID", "");

            // KDVData reuses updateMVReport because cmd4 declares the same @CPID, @SSN and
            // @RECORDID parameters as cmd; here the record ID is a KDVData ID.
            foreach (KeyValuePair<string, Dictionary<string, string>> reportsValues in m_dicBackupKDVData)
            {
                uint HartUniqueID = 0x00;
                uint SensorSerialNumber = 0x00;

                UInt32.TryParse(reportsValues.Value["CPHartUniqueIDBackup"].ToString(), out HartUniqueID);
                UInt32.TryParse(reportsValues.Value["SensorSerialNumberBackup"].ToString(), out SensorSerialNumber);

                // at least one has update 32 bit      
                if (((HartUniqueID & 0xFF000000) > 0x00) || ((SensorSerialNumber & 0xFF000000) > 0x00))
                    updateMVReport(HartUniqueID, SensorSerialNumber, reportsValues.Key, cmd4);
            }
          
            SQLiteCommand cmd5 = conn.CreateCommand();
            // A second MVData update command with the same text as cmd2, used only by the
            // cross-match below.
            cmd5.CommandText = @"UPDATE MVData SET Value=@ConvertedValue WHERE(ReportID=@RECORDID AND Name =@RName)";
            cmd5.Parameters.AddWithValue("@ConvertedValue", "");
            cmd5.Parameters.AddWithValue("@RECORDID", "");
            cmd5.Parameters.AddWithValue("@RName", "");

            // Compares every Data32Bit record with every Data24Bit record, so the work grows with
            // the product of their sizes. A pair matches when the model strings are equal and the
            // low 24 bits of each 32-bit unique ID, sensor serial and transmitter serial equal the
            // 24-bit value: 28036591 & 0x00FFFFFF is 11259375, which matches a 24-bit value of
            // 11259375.
            foreach (KeyValuePair<string, Records> Records32 in Data32Bit)
            {
                foreach (KeyValuePair<string, Records> Records24 in Data24Bit)
                {
                    uint CPHartUniqueID32, CPHartUniqueID24, SensorSerialNumber32, SensorSerialNumber24, TransmitterSerialNumber32, TransmitterSerialNumber24;

                    // Failed parses give 0, so two records that are both blank in a field compare
                    // equal on that field.
                    UInt32.TryParse(Records32.Value.CPHartUniqueID, out CPHartUniqueID32);
                    UInt32.TryParse(Records24.Value.CPHartUniqueID, out CPHartUniqueID24);
                    UInt32.TryParse(Records32.Value.SensorSerialNumber, out SensorSerialNumber32);
                    UInt32.TryParse(Records24.Value.SensorSerialNumber, out SensorSerialNumber24);
                    UInt32.TryParse(Records32.Value.TransmitterSerialNumber, out TransmitterSerialNumber32);
                    UInt32.TryParse(Records24.Value.TransmitterSerialNumber, out TransmitterSerialNumber24);
                  
                    if (((CPHartUniqueID32 & 0x00FFFFFF) == CPHartUniqueID24) && ((SensorSerialNumber32 & 0x00FFFFFF) == SensorSerialNumber24) && 
                        (Records32.Value.DeviceModel == Records24.Value.DeviceModel) && ((TransmitterSerialNumber32 & 0x00FFFFFF) == TransmitterSerialNumber24 ))
                    {
                        // The 32-bit values are written under the 24-bit record's report ID. The
                        // same ID also goes through the KDVData command, where it changes only a
                        // KDVData row whose ID equals that report ID.
                        updateMVReport(CPHartUniqueID32, SensorSerialNumber32, Records24.Key, cmd);
                        updateMVTransmitter(Records32.Value.TransmitterSerialNumber, Records24.Key, cmd3);
                        updateMVReport(CPHartUniqueID32, SensorSerialNumber32, Records24.Key, cmd4);
                        // The 32-bit transmitter serial text is written into the
                        // FinalAssemblyNumber row of MVData for the matched report.
                        updateMVDataNew( Records32.Value.TransmitterSerialNumber, Records24.Key, "FinalAssemblyNumber", cmd5);

                        // Runs only when neither record holds a core processor final assembly
                        // value.
                        if ( string.IsNullOrEmpty(Records32.Value.CoreProcessorFinalAssemblyNumber) && string.IsNullOrEmpty(Records24.Value.CoreProcessorFinalAssemblyNumber))
                        {
                            UInt32.TryParse(Records32.Value.TransmitterSerialNumber, out TransmitterSerialNumber32);
                            UInt32.TryParse(Records24.Value.TransmitterSerialNumber, out TransmitterSerialNumber24);
                            if (((TransmitterSerialNumber32 & 0x00FFFFFF) == TransmitterSerialNumber24) )
                            {
                                updateMVDataNew(Records32.Value.CoreProcessorFinalAssemblyNumber, Records24.Key, "CoreProcessorFinalAssemblyNumber", cmd5);
                            }
                        }
                    }
                }
            }
            // Commit makes every update above visible together.
            sqlTransaction.Commit();
            cmd.Dispose();
            cmd3.Dispose();
            cmd5.Dispose();
            conn.Close();
            conn.Dispose();
            cmd4.Dispose();
        }

        private int updateMVReport(uint CPHartUniqueID, uint SensorSerialNumber, Object repordID, SQLiteCommand command)
        {

            command.Parameters["@CPID"].Value = CPHartUniqueID.ToString();
            command.Parameters["@SSN"].Value = SensorSerialNumber.ToString();
            command.Parameters["@RECORDID"].Value = repordID;
            return command.ExecuteNonQuery();
        }

        private int updateMVData(string Value, Object repordID, string Name, SQLiteCommand command)
        {
            command.Parameters["@ConvertedValue"].Value = Value;
            command.Parameters["@RECORDID"].Value = repordID;
            command.Parameters["@RName"].Value = Name;
            return command.ExecuteNonQuery();
        }

        private int updateMVDataNew(string Value, Object repordID, string Name, SQLiteCommand command)
        {
            command.Parameters["@ConvertedValue"].Value = Value;
            command.Parameters["@RECORDID"].Value = repordID;
            command.Parameters["@RName"].Value = Name;
            return command.ExecuteNonQuery();
        }

        private int addMVDataBackup(Object rID, Object rName, Object rValue, SQLiteCommand command)
        {
            command.Parameters["@RID"].Value = rID;
            command.Parameters["@RName"].Value = rName;
            command.Parameters["@RValue"].Value = rValue;
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Binds the serial text and report ID to the MVDeviceInfo command; every MVDeviceInfo row
        /// with that ReportID is updated.
        /// </summary>
        private int updateMVTransmitter(string Value, Object repordID, SQLiteCommand command)
        {
            command.Parameters["@RTransSNumber"].Value = Value;
            command.Parameters["@RRportID"].Value = repordID;
            return command.ExecuteNonQuery();
        }
    }
}
