/*
 * Stores and looks up RF meter verification results in a SQLite database through one DbLinq data
 * context that the object opens when it is created. The Add methods queue new report, test-info,
 * device-info and measurement rows, and Save writes the queued rows. AddReport is the only Add
 * method that saves at once. Lookups mostly select reports by the pair of CP HART unique ID and
 * sensor serial number, then reach the child rows through the report's ID. GetData turns a
 * device's reports into Pass/Fail rows of a caller-supplied DataTable.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using DbLinq.Data.Linq;
using NLog;
using ProLink.DataEntityLibrary;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Most lookups catch exceptions, log them and return null, false or an empty list. GetReport
    /// with a run number, GetLatestReport, GetOnlineMaxRunNumber, GetReportsFromRunNumber,
    /// GetReportsFromDateTime and GetCollection have no catch and let database errors reach the
    /// caller.
    /// </summary>
    public class RFMeterVerificationContext
    {
        //Local Members
        private readonly ProLinkDBContext _ProLinkDBEntities;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Field initializers run before the constructor body, so this value is already read from
        /// the app settings when the constructor builds the connection.
        /// </summary>
        private readonly string _DBConnectionString = ConfigurationSettings.AppSettings["DBConnectionString"];

        //private Members
        private RFMVReport _report;
        private MVTestInfo _testInfo;
        private MVDeviceInfo _deviceInfo;
        private MVData _data;

        //Public Member
        public RFMVReport Report
        {
            get { return _report; }
            set { _report = value; }
        }
        public MVTestInfo TestInfo
        {
            get { return _testInfo; }
            set { _testInfo = value; }
        }
        public MVDeviceInfo DeviceInfo
        {
            get { return _deviceInfo; }
            set { _deviceInfo = value; }
        }
        public MVData Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public RFMeterVerificationContext()
        {
            _ProLinkDBEntities = new ProLinkDBContext(new SQLiteConnection(_DBConnectionString));
        }

        /// <summary>
        /// Saves the report at once, unlike the other Add methods, and then reads it back by its ID
        /// to cache it in Report. If the save fails, Save only logs the error, and Single then
        /// throws because no row matches. That exception is caught and logged here, and Report
        /// keeps its earlier value.
        /// </summary>
        public void AddReport(RFMVReport report)
        {
            try
            {
                _ProLinkDBEntities.RFMVReport.InsertOnSubmit(report);
                Save();
                _report = _ProLinkDBEntities.RFMVReport.Single(r => r.ID == report.ID);
            }
            catch (Exception e)
            {
                log.Error("Exception captured while saving report to DB", e);
            }
        }
        /// <summary>
        /// Only queues the row; it reaches the database on the next Save or SubmitChanges.
        /// </summary>
        public void AddTestInfo(MVTestInfo testInfo)
        {
            try
            {
                _ProLinkDBEntities.MVTestInfo.InsertOnSubmit(testInfo);
            }
            catch (Exception ex)
            {
                log.Debug("Error while adding Meterverification Test Info ", ex.InnerException);
            }
        }
        public void AddDeviceInfo(MVDeviceInfo deviceInfo)
        {
            try
            {
                _ProLinkDBEntities.MVDeviceInfo.InsertOnSubmit(deviceInfo);
            }
            catch (Exception ex)
            {
                log.Debug("Error while adding Meterverification Device Info ", ex.InnerException);
            }
        }
        public void AddDeviceData(MVData data)
        {
            try
            {
                _ProLinkDBEntities.MVData.InsertOnSubmit(data);
            }
            catch (Exception ex)
            {
                log.Debug("Error while adding Meterverification Test Info ", ex.InnerException);
            }
        }
        /// <summary>
        /// Returns the first measurement row tied to the report, or null when none exists or the
        /// query throws.
        /// </summary>
        public MVData GetMVData(RFMVReport report)
        {
            try
            {
                return _ProLinkDBEntities.MVData.Where(d => d.ReportID == report.ID).FirstOrDefault();
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
            return null;
        }

        /// <summary>
        /// Matches through the MVReport navigation property, not through the ReportID column, and
        /// returns every match. It returns null, not an empty list, when the query throws.
        /// </summary>
        public List<MVData> GetMVDataList(RFMVReport report)
        {
            try
            {
                return _ProLinkDBEntities.MVData.Where(d => d.MVReport.ID == report.ID).ToList();
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
            return null;
        }

        /// <summary>
        /// Narrows the lookup to one named measurement item of the report.
        /// </summary>
        public MVData GetMVData(RFMVReport report, string itemName)
        {
            try
            {
                return _ProLinkDBEntities.MVData.Where(d => d.ReportID == report.ID && d.Name == itemName).FirstOrDefault();
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
            return null;
        }
        public MVTestInfo GetTestInfo(RFMVReport report)
        {
            try
            {
                return _ProLinkDBEntities.MVTestInfo.Where(d => d.ReportID == report.ID).FirstOrDefault();
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
            }
            return null;
        }
        public MVDeviceInfo GetDeviceInfo(RFMVReport report)
        {
            try
            {
                return _ProLinkDBEntities.MVDeviceInfo.Where(d => d.ReportID == report.ID).FirstOrDefault();
            }
            catch (Exception e)
            {
                log.Error("Exception Captured GetDeviceInfo method", e);
            }
            return null;
        }
        /// <summary>
        /// Returns true as soon as at least one report matches both IDs, and false when none match
        /// or the query throws.
        /// </summary>
        public Boolean ISMVDataExist(string CPHartDeviceID, string sensorSerialNumber)
        {
            Boolean isDataExist = false;
            try
            {
                List<RFMVReport> ReportCollection = _ProLinkDBEntities.RFMVReport.Where(p => p.CPHartUniqueID == CPHartDeviceID && p.SensorSerialNumber == sensorSerialNumber).ToList();
                if (ReportCollection != null && ReportCollection.Count > 0)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return isDataExist;
        }
        /// <summary>
        /// Picks the newest report by DateTime for the device and sensor, caches it in Report and
        /// returns it, or null when nothing matches.
        /// </summary>
        public RFMVReport GetReport(string CPHartDeviceID, string sensorSerialNumber)
        {
            try
            {
                _report = _ProLinkDBEntities.RFMVReport.Where(r => r.CPHartUniqueID == CPHartDeviceID && r.SensorSerialNumber == sensorSerialNumber).OrderByDescending(r => r.DateTime).FirstOrDefault();
                return _report;
            }
            catch (Exception e)
            {
                log.Error("Error while retrieving report", e);
                return null;
            }
        }

        /// <summary>
        /// Loads every report into memory and compares timestamps as general date/time strings in
        /// the current culture, which drop fractions of a second. For example, 10:15:30.400 and
        /// 10:15:30.900 both match 10:15:30. If several reports match, the last one in the list
        /// wins.
        /// </summary>
        public RFMVReport GetReportBasedOnTime(DateTime dateTime)
        {
            RFMVReport report = null;
            try
            {
                _ProLinkDBEntities.RFMVReport.ToList().ForEach(x =>
                {
                    if (x.DateTime.ToString("G") == dateTime.ToString("G"))
                    {
                        report = x;
                    }
                });
            }
            catch (Exception e)
            {
                log.Error("Exception captured in RFMeterVerificationContext::  GetReportBasedOnTime(): " + e.Message);
            }
            return report;
        }

        /// <summary>
        /// Submits pending inserts first so the query sees them. It then sorts by ascending
        /// RunNumber, breaking ties by newest DateTime, so the report it caches and returns has the
        /// lowest run number for the pair.
        /// </summary>
        public RFMVReport GetReport(string CPHartDeviceID, string sensorSerialNumber, int runnumber)
        {
            _ProLinkDBEntities.SubmitChanges();
            _report = _ProLinkDBEntities.RFMVReport.Where(r => r.CPHartUniqueID == CPHartDeviceID && r.SensorSerialNumber == sensorSerialNumber).OrderBy(r => r.RunNumber).ThenByDescending(r => r.DateTime).FirstOrDefault();
            return _report;
        }

        /// <summary>
        /// When no report matches, FirstOrDefault yields null and reading MVData throws. The catch
        /// block then turns that case into an empty list.
        /// </summary>
        public List<MVData> GetMVTestData(string cpHartDeviceID, string sensorSerialNumber)
        {
            try
            {
                return _ProLinkDBEntities.RFMVReport.Where(r => r.CPHartUniqueID == cpHartDeviceID && r.SensorSerialNumber == sensorSerialNumber).OrderByDescending(r => r.DateTime).FirstOrDefault().MVData.ToList();
            }
            catch (Exception e)
            {
                log.Error("Exception Captured", e);
                return new List<MVData>();
            }
        }

        public RFMVReport GetLatestReport(string cpHartDeviceID, string sensorSerialNumber)
        {
            return _ProLinkDBEntities.RFMVReport.Where(r => r.CPHartUniqueID == cpHartDeviceID && r.SensorSerialNumber == sensorSerialNumber).OrderByDescending(r => r.DateTime).FirstOrDefault();
        }

        /// <summary>
        /// Returns 0 when the pair has no reports, which keeps Max from throwing on an empty list.
        /// For runs 1, 3 and 2 it returns 3.
        /// </summary>
        public int GetOnlineMaxRunNumber(string CPHartDeviceID, string sensorSerialNumber)
        {
            List<RFMVReport> reportList = _ProLinkDBEntities.RFMVReport.Where(r => r.CPHartUniqueID == CPHartDeviceID && r.SensorSerialNumber == sensorSerialNumber).ToList();
            if (reportList == null || reportList.Count == 0)
            {
                return 0;
            }
            return reportList.Max(p => Convert.ToInt32(p.RunNumber));
        }

        /// <summary>
        /// Sorts newest first, so GetData writes its rows in that order. It returns null if the
        /// query throws.
        /// </summary>
        public List<RFMVReport> GetReportCollection(string CPHartUniqueID, string sensorSerialNumber)
        {
            List<RFMVReport> reportCollection = null;
            try
            {
                reportCollection = _ProLinkDBEntities.RFMVReport.Where(r => r.CPHartUniqueID == CPHartUniqueID && r.SensorSerialNumber == sensorSerialNumber).OrderByDescending(r => r.DateTime).ToList();
            }
            catch (Exception e)
            {
                log.Error("RFMVDataContext.cs :: RFMeterVerificationContext :GetReportCollection() " + e);
            }
            return reportCollection;
        }
        /// <summary>
        /// Does not filter by device; it returns reports of every device whose RunNumber is at or
        /// below the given value.
        /// </summary>
        public List<RFMVReport> GetReportsFromRunNumber(int runNumber)
        {
            return _ProLinkDBEntities.RFMVReport.Where(r => r.RunNumber <= runNumber).ToList();
        }
        /// <summary>
        /// Returns every report of the given CP HART ID in the order the database provides.
        /// </summary>
        public List<RFMVReport> GetReportsFromDateTime(DateTime datetime, string CPHartUniqueID)
        {
            return _ProLinkDBEntities.RFMVReport.Where(r => r.CPHartUniqueID == CPHartUniqueID).ToList();
        }
        public List<RFMVReport> GetCollection(string CPHartUniqueID, string sensorSerialNumber)
        {
            // Sorts by RunNumber with the highest first, unlike GetReportCollection, which sorts
            // by time.
            return _ProLinkDBEntities.RFMVReport.Where(r => r.CPHartUniqueID == CPHartUniqueID && r.SensorSerialNumber == sensorSerialNumber).OrderByDescending(r => r.RunNumber).ToList();
        }
        /// <summary>
        /// Errors are logged at Debug level and swallowed, so callers cannot tell whether the write
        /// succeeded.
        /// </summary>
        public void Save()
        {
            try
            {
                _ProLinkDBEntities.SubmitChanges();
            }
            catch (Exception ex)
            {
                log.Debug("Error while saving data to database", ex);
            }

        }
        /// <summary>
        /// The table must already have three columns that accept, in this order, a DateTime, the
        /// test name and a string. Rows are appended to the caller's table, which is also returned.
        /// </summary>
        public DataTable GetData(DataTable table, string deviceName, string CPHartID, string SensorSerialNumber)
        {
            try
            {

                List<RFMVReport> reportCollection = GetReportCollection(CPHartID, SensorSerialNumber);

                if (reportCollection != null && reportCollection.Count > 0)
                {
                    foreach (RFMVReport report in reportCollection)
                    {
                        MVTestInfo kdvTestInfo = GetTestInfo(report);
                        String strKDVResult = String.Empty;
                        // Any Result other than true, including a missing one, counts as Fail.
                        if (report.Result == true)
                        {
                            strKDVResult = "Pass";
                        }
                        else
                        {
                            strKDVResult = "Fail";
                        }
                        // Reports without a test-info row add no line, so the table can have fewer
                        // rows than there are reports.
                        if (kdvTestInfo != null)
                        {
                            // Timestamps are converted to UTC before they are added.
                            table.Rows.Add(report.DateTime.ToUniversalTime(), kdvTestInfo.TestName, strKDVResult);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to get KDV Data", e);
            }
            return table;
        }
    }
}
