using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Diagnostics;
using System.Threading.Tasks;
using PLog = ProLinkMobile.Log.Logging;
using ProLinkMobile.Model.ProLinkDB.MeterVerification;
using System.IO;
using ProLink.DataEntityLibrary;

namespace ProLink.DataEntityLibrary
{
    public class MeterVerificationContext
    {
        /// <summary>
        /// Logger instance
        /// </summary>
        readonly

            static PLog.ILog log = PLog.LogManager.GetLogger(typeof(MeterVerificationContext));

        /// <summary>
        /// DB connection String
        /// </summary>
        string _DBConnectionString;

        /// <summary>
        /// ProLink DB entities for inroute class
        /// </summary>
        ProLinkDBContext _ProLinkDBEntities;

        //Model classes
        /// <summary>
        /// Report PlC5/Gen5
        /// </summary>
        MVReport _report;
        /// <summary>
        /// TestInfo PlC5/Gen5
        /// </summary>
        MVTestInfo _testInfo;
        /// <summary>
        /// DeviceInfo PlC5/Gen5
        /// </summary>
        MVDeviceInfo _deviceInfo;
        /// <summary>
        /// Data PlC5/Gen5
        /// </summary>
        MVData _data;

        //List classes
        /// <summary>
        /// MVDatas PlC5/Gen5
        /// </summary>
        List<MVData> _MVDatas;
        /// <summary>
        /// MVReports PlC5/Gen5
        /// </summary>
        List<MVReport> _MVReports;
        /// <summary>
        /// MVTestInfos PlC5/Gen5
        /// </summary>
        List<MVTestInfo> _MVTestInfos;
        /// <summary>
        /// MVDeviceInfos PlC5/Gen5
        /// </summary>
        List<MVDeviceInfo> _MVDeviceInfos;
        /// <summary>
        /// Report PlC5/Gen5
        /// </summary>
        public MVReport Report
        {
            get { return _report; }
            set { _report = value; }
        }
        /// <summary>
        /// TestInfo PlC5/Gen5
        /// </summary>
        public MVTestInfo TestInfo
        {
            get { return _testInfo; }
            set { _testInfo = value; }
        }
        /// <summary>
        /// DeviceInfo PlC5/Gen5
        /// </summary>
        public MVDeviceInfo DeviceInfo
        {
            get { return _deviceInfo; }
            set { _deviceInfo = value; }
        }
        /// <summary>
        /// Data PlC5/Gen5
        /// </summary>
        public MVData Data
        {
            get { return _data; }
            set { _data = value; }
        }
        /// <summary>
        /// Gets the MVData property of MVData object
        /// </summary>
        public List<MVData> MVDatas
        {
            get { return _MVDatas; }
        }
        /// <summary>
        /// MVReports property of MVReport generic object
        /// </summary>
        public List<MVReport> MVReports
        {
            get { return _MVReports; }
        }
        /// <summary>
        /// Gets the default property of MVTestInfo object
        /// </summary>
        public List<MVTestInfo> MVTestInfos
        {
            get { return _MVTestInfos; }
        }
        /// <summary>
        /// Gets the default property of MVDeviceInfo object
        /// </summary>
        public List<MVDeviceInfo> MVDeviceInfos
        {
            get { return _MVDeviceInfos; }
        }
        //---- End PLC5/Gen5 Properties ----//

        /// <summary>
        /// Retrieve the list of data from the input Meter Verification Table
        /// </summary>
        /// <param name="tableName">TableName PLC5/Gen5</param>
        /// <returns></returns>
        private async Task Retrieve_Table_ListAsync(string tableName)
        {
            switch (tableName)
            {
                case "MVData":
                    _MVDatas = await _ProLinkDBEntities.MVData();
                    break;
                case "MVDeviceInfo":
                    _MVDeviceInfos = await _ProLinkDBEntities.MVDeviceInfo();
                    break;
                case "MVTestInfo":
                    _MVTestInfos = await _ProLinkDBEntities.MVTestInfo();
                    break;
                case "MVReport":
                    _MVReports = await _ProLinkDBEntities.MVReport();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="MeterVerificationContext"/> class.
        /// </summary>
        public MeterVerificationContext()
        {
            _DBConnectionString = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "ProLinkDB.db");
            _ProLinkDBEntities = new ProLinkDBContext(_DBConnectionString);
            // The four loads are started without being awaited, so the lists can still be null
            // when the constructor returns; the Get methods catch that or check for null.
            RefreshTable();
        }
        /// <summary>
        /// Refreshes the tables.
        /// </summary>
        private void RefreshTable()
        {
            // Each call replaces one whole cached list; the lists are snapshots and reflect no
            // write made after the load completes.
            Retrieve_Table_ListAsync("MVData");
            Retrieve_Table_ListAsync("MVDeviceInfo");
            Retrieve_Table_ListAsync("MVTestInfo");
            Retrieve_Table_ListAsync("MVReport");
        }
        //---- End PLC5/Gen5 Constructors ----//

        #region Public Add Methods

        /// <summary>
        /// Add new Report 
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        public async Task AddReport(MVReport report)
        {
            try
            {
                await _ProLinkDBEntities.InsertOnSubmit<MVReport>(report);

                // Save only restarts the unawaited loads, so the lookup below reads the old
                // MVReports list and can return null or an older row for the new ID.
                Save();
                Report = MVReports?.FirstOrDefault(r => r.ID == report.ID);
            }
            catch (Exception ex)
            {
                log.Error("Exception captured while saving report to DB", ex);
            }
        }
        /// <summary>
        /// Add new MVTestInfo PLC5/Gen5 New
        /// </summary>
        /// <param name="testInfo"></param>
        public async Task AddTestInfo(MVTestInfo testInfo)
        {
            try
            {
                // Unlike AddReport, this does not refresh the cached lists; TestInfo holds the
                // object that was passed in.
                await _ProLinkDBEntities.InsertOnSubmit(testInfo);
                TestInfo = testInfo;
            }
            catch (Exception ex)
            {
                // Only the inner exception is logged, and it can be null.
                log.Debug("Error while adding Meterverification Test Info ", ex.InnerException);
            }
        }
        /// <summary>
        /// Add new MVDeviceInfo PLC5/Gen5 New
        /// </summary>
        /// <param name="deviceInfo"></param>
        public async Task AddDeviceInfo(MVDeviceInfo deviceInfo)
        {
            try
            {
                await _ProLinkDBEntities.InsertOnSubmit(deviceInfo);
                DeviceInfo = deviceInfo;
            }
            catch (Exception ex)
            {
                log.Debug("Error while adding Meterverification Device Info ", ex.InnerException);
            }

        }
        /// <summary>
        /// Add new Data PLC5/Gen5
        /// </summary>
        /// <param name="data"></param>
        public async Task AddDeviceData(MVData data)
        {
            try
            {
                // Does not refresh the cached lists, so GetMVData will not see this row until Save
                // is called or the context is rebuilt.
                await _ProLinkDBEntities.InsertOnSubmit(data);

            }
            catch (Exception ex)
            {
                log.Error("While Saving throwing Exception", ex);
            }
        }
        #endregion

        #region Public Get Methods

        /// <summary>
        /// Get MVData for the particular Report PlC5/Gen5
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        public MVData GetMVData(MVReport report)
        {
            try
            {
                // Returns the first data row for the report; a report can have many rows, so use
                // GetMVDataList for all of them.
                var datalist = MVDatas.Where(d => d.ReportID == report.ID).FirstOrDefault();
                return datalist;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            return null;
        }
        /// <summary>
        /// Get MVDataList under the particular Report PlC5/Gen5
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        public List<MVData> GetMVDataList(MVReport report)
        {
            try
            {
                var datalist = MVDatas.Where(d => d.ReportID == report.ID).ToList();
                return datalist;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            return null;
        }
        /// <summary>
        /// Gets MVData Name of item under the particular report PLC5/Gen5
        /// </summary>
        /// <param name="report"></param>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public MVData GetMVData(MVReport report, string itemName)
        {
            try
            {
                // Item names are expected to be unique within a report; if there are duplicates,
                // the first match is used.
                var data = MVDatas.Where(d => d.ReportID == report.ID && d.Name == itemName)?.FirstOrDefault();
                return data;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            return null;
        }
        /// <summary>
        /// Gets TestInfo under the particular Report PlC5/Gen5
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        public MVTestInfo GetTestInfo(MVReport report)
        {
            MVTestInfo info = null;
            // Returns null when the list has not loaded yet, where the other Get methods rely on
            // try/catch instead.
            if (MVTestInfos != null)
            {
                info = MVTestInfos.Where(d => d.ReportID == report.ID).FirstOrDefault();
            }
            return info;
        }
        /// <summary>
        /// Gets DeviceInfo under the particular Report PlC5/Gen5
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        public MVDeviceInfo GetDeviceInfo(MVReport report)
        {
            try
            {
                var info = MVDeviceInfos.Where(d => d.ReportID == report.ID).FirstOrDefault();
                return info;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured GetDeviceInfo method", ex);
            }
            return null;
        }
        /// <summary>
        /// Check if the MVReports exists in the DB by using particular CPHartDeviceID PLC5/Gen5
        /// </summary>
        public bool ISMVDataExist(string CPHartDeviceID, string sensorSerialNumber)
        {
            bool result = false;
            List<MVReport> list = new List<MVReport>();
            try
            {
                // A null MVReports throws inside the try, which is reported as false.
                list = MVReports.Where(p => p.CPHartUniqueID == CPHartDeviceID && p.SensorSerialNumber == sensorSerialNumber).ToList();

                if (list != null && list.Count > 0)
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
            return result;
        }
        /// <summary>
        /// Check if the MVReports exists in the DB by using particular CPHartDeviceID Gen5
        /// </summary>
        public bool ISMVDataExistGen5(string CPHartDeviceID, string sensorSerialNumber)
        {
            bool result = false;
            List<MVReport> list = new List<MVReport>();
            try
            {
                list = MVReports.Where(p => p.CPHartUniqueID == CPHartDeviceID && p.SensorSerialNumber == sensorSerialNumber).ToList();

                if (list != null && list.Count > 0)
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
            return result;
        }

        /// <summary>
        /// Gets the MV report of the selected device using the unique id and the run number. PLC5/Gen5
        /// </summary>
        /// <param name="CPHartDeviceID">The CPHartDeviceID.</param>
        /// <param name="sensorSerialNumber">The sensorSerialNumber.</param>
        /// <param name="runNumber">The run number.</param>
        /// <returns></returns>
        public MVReport GetReport(string CPHartDeviceID, string sensorSerialNumber, int runNumber)
        {
            try
            {
                // Also stores the match in Report, so a miss clears the current report.
                Report = MVReports.Where(r => (r.CPHartUniqueID == CPHartDeviceID && r.SensorSerialNumber == sensorSerialNumber) && r.RunNumber == runNumber).FirstOrDefault();
                return Report;
            }
            catch (Exception ex)
            {
                log.Error("Error while retrieving report", ex);
                return null;
            }
        }

        public MVReport GetSelectedReport(string CPHartDeviceID, string sensorSerialNumber, int runNumber, DateTime initiatedTime)
        {
            try
            {
                Report = MVReports.Where(r => (r.CPHartUniqueID == CPHartDeviceID && r.SensorSerialNumber == sensorSerialNumber) && r.RunNumber == runNumber
                        && r.DateTime == initiatedTime).FirstOrDefault();
                return Report;
            }
            catch (Exception ex)
            {
                log.Error("Error while retrieving report", ex);
                return null;
            }
        }

        public MVReport GetReportById(string reportId)
        {
            try
            {
                // Sets Report as well, and to null if the ID is not found.
                Report = MVReports.Where(r => r.ID == reportId).FirstOrDefault();
                return Report;
            }
            catch(Exception ex)
            {
                log.Error("Error while retrieving report", ex);
                return null;
            }
        }


        /// <summary>
        /// Gets the report information from MVReport DB using device Unique id and sensor SSN. PLC5/Gen5
        /// </summary>
        /// <param name="CPHartDeviceID">The CPHartDeviceID.</param>
        /// <param name="sensorSerialNumber">The sensorSerialNumber.</param>
        /// <returns></returns>
        public MVReport GetReport(string CPHartDeviceID, string sensorSerialNumber)
        {
            try
            {

                // Sorts by run number ascending and then by date descending, so the first row is
                // the lowest run and its newest entry, not the latest run.
                Report = (from r in MVReports
                          where r.CPHartUniqueID == CPHartDeviceID && r.SensorSerialNumber == sensorSerialNumber
                          orderby r.RunNumber, r.DateTime descending
                          select (r)).FirstOrDefault();
                return Report;
            }
            catch (Exception ex)
            {
                log.Error("Error while retrieving report", ex);
                return null;
            }
        }
        public List<MVData> GetMVTestData(string cpHartDeviceID, string sensorSerialNumber)
        {
            try
            {
                MVReport report = null;
                if (MVReports != null)
                {
                    report = (from r in MVReports
                              where r.CPHartUniqueID == cpHartDeviceID && r.SensorSerialNumber == sensorSerialNumber
                              orderby r.DateTime descending
                              select (r)).FirstOrDefault();
                    // If no report matches, report is null and reading ID throws; the catch then
                    // returns an empty list.
                    var data = MVDatas.Where(r => r.ReportID == report.ID)?.ToList();
                    return data;
                }
                return new List<MVData>();
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
                return new List<MVData>();
            }
        }
        public MVReport GetLatestReport(string cpHartDeviceID, string sensorSerialNumber)
        {
            // Returns null, not this new empty object, when the list exists but nothing matches;
            // the empty object is returned only when MVReports is null.
            MVReport report = new MVReport();
            if (MVReports != null)
            {
                report = (from r in MVReports
                          where r.CPHartUniqueID == cpHartDeviceID && r.SensorSerialNumber == sensorSerialNumber
                          orderby r.ROWID descending
                          select (r)).FirstOrDefault();
            }
            return report;
        }
        /// <summary>
        /// Get Run number for the Unique Id PLC5/Gen5
        /// </summary>
        public int GetOnlineMaxRunNumber(string CPHartDeviceID, string sensorSerialNumber, string DeviceModel)
        {
            var reportCollection = new List<MVReport>();
            if (MVReports != null)
            {
                reportCollection = MVReports.Where(r => r.CPHartUniqueID == CPHartDeviceID && r.SensorSerialNumber == sensorSerialNumber).ToList();
            }

            if (reportCollection == null || reportCollection.Count == 0)
            {
                return 0;
            }
            else
            {
                // Gives 0 when no report matches; DeviceModel does not affect the result.
                int maxRunNumber = reportCollection.Max(p => Convert.ToInt32(p.RunNumber));
                return maxRunNumber;
            }
        }
        /// <summary>
        ///Gets the report collection for specific meter.
        /// </summary>
        /// <param name="CPHartUniqueID">Gets CP unique ID</param>
        /// <param name="sensorSerialNumber">Gets the Sensor serial number</param>
        /// <param name="DeviceModel">Gets the device model of transmitter </param>
        /// <returns></returns>
        public List<MVReport> GetReportCollection(string CPHartUniqueID, string sensorSerialNumber, string DeviceModel, string TransmitterNumber, string CoreProcessorSerialNumber)
        {
            List<MVReport> reportCollection = new List<MVReport>();
            if (MVReports != null)
            {
                reportCollection = MVReports.Where(r => r.CPHartUniqueID == CPHartUniqueID && r.SensorSerialNumber == sensorSerialNumber).ToList();

                // Truncated reports are restored only after the matches are collected, so the
                // returned list does not include reports that were just converted.
                Convert24BitNumber(CPHartUniqueID, sensorSerialNumber, DeviceModel, TransmitterNumber, CoreProcessorSerialNumber);

            }

            return reportCollection;
        }

        /// <summary>
        /// Gets baseline count for given serial number
        /// </summary>
        /// <param name="CPHartUniqueID"></param>
        /// <param name="sensorSerialNumber"></param>
        /// <returns>count</returns>
        public short GetReportBaselineCount(string CPHartUniqueID, string sensorSerialNumber)
        {
            List<MVReport> reportCollection = new List<MVReport>();

            if (MVReports != null)
            {
                reportCollection = MVReports.Where(r => r.CPHartUniqueID == CPHartUniqueID && r.SensorSerialNumber == sensorSerialNumber).ToList();
            }

            // Max over nullable values gives null when the list is empty or every BaselineCount is
            // null, so 0 is returned. Convert.ToInt16 throws if the count is above 32767.
            int? baselineRunCounts = reportCollection.Max(y => y.BaselineCount);

            if (baselineRunCounts != null)
            {
                return Convert.ToInt16(baselineRunCounts);
                
            }

            return 0;
        }

        /// <summary>
        /// Gets baseline count for given serial number for PLC5/Gen5
        /// </summary>
        /// <param name="CPHartUniqueID"></param>
        /// <param name="sensorSerialNumber"></param>
        /// <returns>count</returns>
        public short GetReportBaselineCount_Gen5(string CPHartUniqueID, string sensorSerialNumber)
        {
            List<MVReport> reportCollection = new List<MVReport>();

            if (MVReports != null)
            {
                reportCollection = MVReports.Where(r => r.CPHartUniqueID == CPHartUniqueID && r.SensorSerialNumber == sensorSerialNumber).ToList();
            }

            int? baselineRunCounts = reportCollection.Max(y => y.BaselineCount);

            if (baselineRunCounts != null)
            {
                return Convert.ToInt16(baselineRunCounts);

            }

            return 0;
        }
        /// <summary>
        /// Gets the report collection for specific meter.
        /// </summary>
        /// <param name="CPHartUniqueID">Gets CP unique ID</param>
        /// <param name="sensorSerialNumber">Gets the Sensor serial number</param>
        /// <param name="DeviceModel">Gets the device model of transmitter </param>
        /// <returns></returns>
        public List<MVReport> GetReportCollectionCPID(string CPHartUniqueID, string sensorSerialNumber, string DeviceModel, string TransmitterNumber, string CoreProcessorSerialNumber)
        {
            List<MVReport> reportCollection = new List<MVReport>();
            if (MVReports != null)
            {
                reportCollection = MVReports.Where(r => r.CPHartUniqueID == CPHartUniqueID && r.SensorSerialNumber == sensorSerialNumber).ToList();
            }

            Convert24BitNumber(CPHartUniqueID, sensorSerialNumber, DeviceModel, TransmitterNumber, CoreProcessorSerialNumber);

            return reportCollection;
        }
        /// <summary>
        /// Gets the report collection For Generation 5
        /// </summary>
        /// <param name="runNumber"></param>
        /// <param name="sensorSerialNumber"></param>
        /// <param name="CPHartUniqueID"></param>
        /// <returns></returns>
        public List<MVReport> GetReportsFromRunNumber(int runNumber, string sensorSerialNumber, string CPHartUniqueID)
        {
            // Returns every run up to and including runNumber for this device. It throws if
            // MVReports has not loaded yet.
            List<MVReport> reportCollection = MVReports.Where(r => r.RunNumber <= runNumber && r.CPHartUniqueID == CPHartUniqueID && r.SensorSerialNumber == sensorSerialNumber).ToList();

            return reportCollection;
        }

        /// <summary>
        /// Gets collection of reports.
        /// </summary>
        /// <param name="CPHartUniqueID">Gets CP unique ID</param>
        /// <param name="sensorSerialNumber">Gets Sensor Serial Number</param>
        /// <param name="DeviceModel">Gets the Device Model of device</param>
        /// <returns></returns>
        public List<MVReport> GetCollection(string CPHartUniqueID, string sensorSerialNumber, string DeviceModel)
        {
            List<MVReport> reportList = new List<MVReport>();
            // Newest insert first, ordered by ROWID. It throws if MVReports has not loaded yet.
            reportList = (from r in MVReports
                        where r.CPHartUniqueID == CPHartUniqueID && r.SensorSerialNumber == sensorSerialNumber
                        orderby r.ROWID descending
                        select (r)).ToList();
            return reportList;

        }
        /// <summary>
        /// Save method to save the data
        /// </summary>
        public void Save()
        {
            try
            {
                // Writes nothing to the database; it only reloads the cached lists in the
                // background.
                RefreshTable();
            }
            catch (Exception ex)
            {
                log.Debug("Error while saving data to database", ex);
            }
        }



        /// <summary>
        /// Converts to uint and AND with Max numer
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        private string GetConvert24BitNum(uint number)
        {
            string ConvertedValue = string.Empty;
            // Keeps the low 24 bits and writes them in decimal, matching how truncated serial
            // numbers are stored. For example, 16777221 gives "5".
            ConvertedValue = Convert.ToString(number & Convert.ToUInt32(0xFFFFFF));
            return ConvertedValue;
        }

        /// <summary>
        /// Method to convert to 24 bit number
        /// </summary>
        private string IsConvert24BitNumExits(uint SSNnumber, uint CPIDNnumber)
        {
            string ConvertedValue = string.Empty;
            ConvertedValue = Convert.ToString(CPIDNnumber & Convert.ToUInt32(0xFFFFFF));
            string ConvertedSSNValue = string.Empty;
            ConvertedSSNValue = Convert.ToString(SSNnumber & Convert.ToUInt32(0xFFFFFF));

            var ID = MVReports.Where(d => d.CPHartUniqueID == ConvertedValue && d.SensorSerialNumber == ConvertedSSNValue).Select(d=>d.ID).ToString();


            var values = MVDeviceInfos.Where(r => r.ReportID == ID).Select(r => r.ReportID);


            var val = values.ToString();

            return val;

        }

        /// <summary>
        /// Convert to 24 bit number
        /// </summary>
        /// <param name="CPHartUniqueID"></param>
        /// <param name="sensorSerialNumber"></param>
        /// <param name="DeviceModel"></param>
        public void Convert24BitNumber(string CPHartUniqueID, string sensorSerialNumber, string DeviceModel, string TransmitterSerialNumber, string CoreprocessorSerialNumber)
        {
            List<MVReport> reportCollection = new List<MVReport>();
            // A failed parse leaves the value at 0, which has no high byte and so does not by
            // itself start the conversion.
            UInt32.TryParse(CPHartUniqueID, out uint CPID);
            UInt32.TryParse(sensorSerialNumber, out uint SSN);
            UInt32.TryParse(TransmitterSerialNumber, out uint TSPA);
            UInt32.TryParse(CoreprocessorSerialNumber, out uint CPSPA);

            // Conversion runs only if some input has bits above the low 24 set. For example,
            // 0x01000005 (16777221) has a high byte, and its 24-bit form is 5.
            if ((CPID & Convert.ToUInt32(0xFF000000)) > 0 || (SSN & Convert.ToUInt32(0xFF000000)) > 0 ||
                (TSPA & Convert.ToUInt32(0xFF000000)) > 0 || (CPSPA & Convert.ToUInt32(0xFF000000)) > 0)
            {
                string ConvertCPId = GetConvert24BitNum(CPID);
                string ConvertSSN = GetConvert24BitNum(SSN);

                string ConvertTSPA = GetConvert24BitNum(TSPA);

                string ConvertCPSPA = GetConvert24BitNum(CPSPA);

                MVDeviceInfo mvDeviceInfoObj = null;
                MVData MVDataObj = null;
                MVData MVData2Obj = null;
                MVData MVData3Obj = null;

                // Finds the reports stored under the truncated IDs, highest run first, so that
                // each can be rewritten with the full-width numbers.
                reportCollection = MVReports.Where(r => r.CPHartUniqueID == ConvertCPId && r.SensorSerialNumber == ConvertSSN).OrderByDescending(r => r.RunNumber).ToList();

                if (reportCollection.Count > 0)
                {
                    foreach (MVReport report in reportCollection)
                    {
                        try
                        {
                            mvDeviceInfoObj = GetDeviceInfo(report);

                            MVDataObj = GetMVData(report, "FinalAssemblyNumber"); // TSPA
                            MVData2Obj = GetMVData(report, "CoreProcessorFinalAssemblyNumber"); // CPSPA
                            MVData3Obj = GetMVData(report, "SensorSerialNumber");

                            // A report is rewritten only if its transmitter serial number is still
                            // the truncated form and the model matches, so reports that were
                            // already restored are left alone.
                            if (mvDeviceInfoObj != null && mvDeviceInfoObj.TransmitterSerialNumber == ConvertTSPA && mvDeviceInfoObj.TransmitterModel == DeviceModel)
                            {

                                // These changes are made only to the cached objects in memory;
                                // nothing here writes them to the database.
                                report.CPHartUniqueID = CPHartUniqueID;
                                report.SensorSerialNumber = sensorSerialNumber;

                                mvDeviceInfoObj.TransmitterSerialNumber = TransmitterSerialNumber;
                                MVDataObj.Value = TransmitterSerialNumber;
                                MVData3Obj.Value = sensorSerialNumber;

                                if (MVData2Obj != null)
                                {
                                    // The core processor value is replaced only while it still
                                    // holds the truncated form.
                                    if (MVData2Obj.Value == ConvertCPSPA)
                                    {
                                        MVData2Obj.Value = CoreprocessorSerialNumber;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one report is logged and the loop goes on to the next
                            // report.
                            log.Error("Exception Captured", ex);
                        }
                    }
                }
            }
        }
        #endregion
    }

    #region MVDataCollection
    /// <summary>
    /// This class is subclass to KeyedCollection class
    /// </summary>
    public class MVDataCollection : KeyedCollection<string, MVData>
    {
        /// <summary>
        /// This function returns Item names
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override string GetKeyForItem(MVData item)
        {
            // Item names are the keys, so adding two items with the same Name throws.
            return item.Name;
        }

        /// <summary>
        /// This function add the values to the List object
        /// </summary>
        /// <returns></returns>
        public List<MVData> GetMVDataAsList()
        {
            var list = new List<MVData>();
            foreach (var item in this)
            {
                list.Add(item);
            }
            return list;
        }
    }



    #endregion

    
}
