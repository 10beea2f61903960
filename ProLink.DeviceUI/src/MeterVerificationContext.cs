/*
 * Stores and queries meter verification reports, with each report's test info, device info and
 * named data items, through a data context over a local SQLite database. Reports are found by the
 * pair of HART unique ID and sensor serial number, then narrowed by run number, timestamp or ROWID
 * order. Several lookups also cache the report they find in a shared field exposed through Report.
 * Most Add methods only queue inserts, so nothing reaches the database until Save or another
 * SubmitChanges call runs; AddReport is the exception and saves at once. Convert24BitNumber
 * rewrites stored identifiers that equal the low 24 bits of the device's current values, replacing
 * them with the full values.
 */
#region Using Directive

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.Linq;

using NLog;

using ProLink.DataEntityLibrary;

#endregion

namespace ProLink.DeviceUI
{
    /// <summary>
    /// One instance owns one context and its connection for its whole life. Entities fetched
    /// through it stay tracked by that context, so edits made to them are written by the next Save
    /// or SubmitChanges on the same instance.
    /// </summary>
    public class MeterVerificationContext
    {
        #region Private Date Members

        /// <summary>
        /// LOGGER
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Local database TM resourcs
        /// </summary>
        private readonly ProLinkDBContext _ProLinkDBEntities;

        /// <summary>
        /// The DB connection String for local db. 
        /// </summary>
        private readonly String _DBConnectionString = ConfigurationSettings.AppSettings["DBConnectionString"];

        /// <summary>
        /// Report for Meter verification
        /// </summary>
        private MVReport _report;

        /// <summary>
        /// Test information for meter verification test
        /// </summary>
        private MVTestInfo _testInfo;

        /// <summary>
        /// Device information for meter verification test
        /// </summary>
        private MVDeviceInfo _deviceInfo;

        /// <summary>
        /// Data collection referring to the the test information
        /// </summary>
        private MVData _data;

        #endregion

        #region Public Properties

        //----------------Reports ------------------------------

        /// <summary>
        /// Get and set MV report for meter verification
        /// 
        /// </summary>
        public MVReport Report
        {
            // AddReport, both GetReport overloads and GetSelectedReport also overwrite this field,
            // so the value read here is whatever report the last of those calls left.
            get { return _report; }
            set { _report = value; }
        }

        //-----------------TESTS--------------------------------

        /// <summary>
        /// Get and set Test information for Meter verification
        /// 
        /// </summary>
        public MVTestInfo TestInfo
        {
            get { return _testInfo; }
            set { _testInfo = value; }
        }

        //-------------------DEVICES----------------------------

        /// <summary>
        /// Get and set Device Infomration for Meter Verification test
        /// 
        /// </summary>
        public MVDeviceInfo DeviceInfo
        {
            get { return _deviceInfo; }
            set { _deviceInfo = value; }
        }

        //-------------------DATA-------------------------------

        /// <summary>
        /// Get and Set Meter Verification Data on a given test
        /// 
        /// </summary>
        public MVData Data
        {
            get { return _data; }
            set { _data = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor for the MeterVerificationContext Class
        /// 
        /// </summary>
        public MeterVerificationContext()
        {
            // The connection string comes from the DBConnectionString app setting, read in the
            // field initializer, which runs before this body. The context is handed a new SQLite
            // connection that is not opened here.
            _ProLinkDBEntities = new ProLinkDBContext(new SQLiteConnection(_DBConnectionString));
        }

        #endregion

        #region add and remove methods

        /// <summary>
        /// Add a MV report addMeter
        /// </summary>
        /// <param name="report">report</param>
        public void AddReport(MVReport report)
        {
            try
            {
                // InsertOnSubmit only queues the row and the Save call that follows writes it.
                // Save logs and swallows its own failures, so a failed write is not rethrown here.
                _ProLinkDBEntities.MVReport.InsertOnSubmit(report);
                Save();
                // Re-reading by ID sets _report to the instance the context tracks. Single throws
                // when no row or more than one row has that ID; the catch below logs it and leaves
                // _report as it was.
                _report = _ProLinkDBEntities.MVReport.Single(r => r.ID == report.ID);
            }
            catch (Exception ex)
            {
                log.Error("Exception captured while saving report to DB", ex);
            }
        }

        /// <summary>
        /// Add a MV Test Info
        /// </summary>
        /// <param name="testInfo">Test Information</param>
        public void AddTestInfo(MVTestInfo testInfo)
        {
            try
            {
                // The test info is only queued; it reaches the database on the next Save or
                // SubmitChanges, such as the one GetReport(string, string) makes before querying.
                _ProLinkDBEntities.MVTestInfo.InsertOnSubmit(testInfo);
            }
            catch (Exception inner)
            {
                log.Debug<Exception>("Error while adding Meterverification Test Info ", inner.InnerException);
            }
        }

        /// <summary>
        /// Add a MV Device Info addMeter
        /// 
        /// </summary>
        /// <param name="deviceInfo">Test Information</param>
        public void AddDeviceInfo(MVDeviceInfo deviceInfo)
        {
            try
            {
                // Queued like the test info; a later Save writes it together with any other
                // pending inserts.
                _ProLinkDBEntities.MVDeviceInfo.InsertOnSubmit(deviceInfo);
            }
            catch (Exception inner)
            {
                log.Debug<Exception>("Error while adding Meterverification Device Info ", inner.InnerException);
            }
        }

        /// <summary>
        /// Add a meter verification data
        /// 
        /// </summary>
        /// <param name="data">MV Data collection</param>
        public void AddDeviceData(MVData data)
        {
            // This method has no try block, so an exception while queuing the data item reaches
            // the caller, unlike the other Add methods.
            _ProLinkDBEntities.MVData.InsertOnSubmit(data);
        }

        /// <summary>
        /// Retrieves an item matching a criteria
        /// 
        /// Extracted from ResetDevice to allow for testing of the reset feature
        /// </summary>
        /// <param name="report">report</param>
        /// <returns>mvdata entity matching the criteria</returns>
        public MVData GetMVData(MVReport report)
        {
            try
            {
                
                    // Matches on the ReportID column and returns the first item of that report, or
                    // null when the report has none. Any query error is logged and also yields
                    // null.
                    return _ProLinkDBEntities.MVData.Where(d => (d.ReportID == report.ID)).FirstOrDefault();
                
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            return null;
        }

        public MVData GetMVData(List<MVData> mvDataList, string itemName)
        {
            try
            {
                // Filters a list that is already loaded, so no database call is made. The name
                // match is exact and case-sensitive. A null list makes Where throw, which is
                // logged and gives null.
                return mvDataList.Where(d => d.Name == itemName).FirstOrDefault();            
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            return null;
        }
        public List<MVData> GetMVDataList(MVReport report)
        {
            try
            {
                // Joins through the MVReport association instead of the ReportID column used by
                // GetMVData. It returns null rather than an empty list when the query fails.
                return _ProLinkDBEntities.MVData.Where(d => (d.MVReport.ID == report.ID)).ToList();

            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            return null;
        }

        /// <summary>
        /// Retrieves an item matching a criteria
        /// 
        /// Extracted from ResetDevice to allow for testing of the reset feature
        /// </summary>
        /// <param name="report">report</param>
        /// <param name="itemName"></param>
        /// <returns>mvdata entity matching the criteria</returns>
        public MVData GetMVData(MVReport report, string itemName)
        {
            try
            {
                // Both the report ID and the exact item name must match. Convert24BitNumber does
                // the same name lookup in memory through the list overload instead.
                return _ProLinkDBEntities.MVData.Where(d => (d.ReportID == report.ID) 
                                                         && (d.Name == itemName)).FirstOrDefault();

            } catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            return null;
        }

        /// <summary>
        /// Get the test info
        /// 
        /// </summary>
        /// <param name="report">report phisical ID</param>
        /// <returns>test info</returns>
        public MVTestInfo GetTestInfo(MVReport report)
        {
            // This lookup has no catch, so a query failure propagates to the caller; no match
            // gives null.
            return _ProLinkDBEntities.MVTestInfo.Where(d => d.MVReport.ID == report.ID).FirstOrDefault();
        }

        /// <summary>
        /// Get the device info
        /// 
        /// </summary>
        /// <param name="report">MVReport</param>
        /// <returns>device info</returns>
        public MVDeviceInfo GetDeviceInfo(MVReport report)
        {
            try
            {
                // Returns the first device info linked to the report, or null when none exists or
                // the query throws. Convert24BitNumber treats null as a reason to leave that
                // report alone.
                return _ProLinkDBEntities.MVDeviceInfo.Where(d => d.MVReport.ID == report.ID).FirstOrDefault();
            }
            catch (Exception inner)
            {
                log.Error("Exception Captured GetDeviceInfo method", inner);
            }
            return null;
        }

        public bool ISMVDataExist(string CPHartDeviceID, string sensorSerialNumber)
        {
            bool IsMVDataPresent = false;
            List<MVReport> rep_Collection = new List<MVReport>();
            try
            {
                // Returns true when at least one report exists for this HART ID and serial pair. A
                // query failure returns false, so "no reports" and "could not query" look the same
                // to the caller.
                rep_Collection = _ProLinkDBEntities.MVReport.Where(p => (p.CPHartUniqueID == CPHartDeviceID)
                                                                   && (p.SensorSerialNumber == sensorSerialNumber)).ToList();

                if (rep_Collection != null && rep_Collection.Count > 0)
                {
                    return true; ;
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            return IsMVDataPresent;
        }

        public bool ISMVDataExistGen5(string CPHartDeviceID, string sensorSerialNumber)
        {
            bool IsMVDataPresent = false;
            List<MVReport> rep_Collection = new List<MVReport>();
            try
            {
                // Same query and same outcomes as ISMVDataExist for the given pair.
                rep_Collection = _ProLinkDBEntities.MVReport.Where(p => (p.CPHartUniqueID == CPHartDeviceID)
                                                                   && (p.SensorSerialNumber == sensorSerialNumber)).ToList();

                if (rep_Collection != null && rep_Collection.Count > 0)
                {
                    return true; ;
                }
            }
            catch (Exception ex)
            {
                return false;
            }

            return IsMVDataPresent;
        }

        /// <summary>
        /// Get Report for CPHartID, sensorserialnumber, run number 
        /// 
        /// </summary>
        /// <param name="CPHartDeviceID"></param>
        /// <param name="sensorSerialNumber"></param>
        /// <param name="runNumber"></param>
        /// <returns></returns>
        public MVReport GetReport(string CPHartDeviceID, string sensorSerialNumber, int runNumber)
        {
           
            try
            {
                // All three keys must match, and the first match is cached in _report. No match
                // sets _report to null. On a query error, null is returned and _report keeps its
                // old value.
                _report = _ProLinkDBEntities.MVReport.Where(r => (r.CPHartUniqueID == CPHartDeviceID)
                                                        && (r.SensorSerialNumber == sensorSerialNumber)
                                                        && (r.RunNumber == runNumber
                                                        )).FirstOrDefault();
            
                  return _report;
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
                // DateTime is compared for exact equality, so initiatedTime must equal the stored
                // value exactly. A time that differs in any part finds nothing and sets _report to
                // null.
                _report = _ProLinkDBEntities.MVReport.Where(r => (r.CPHartUniqueID == CPHartDeviceID)
                                                        && (r.SensorSerialNumber == sensorSerialNumber)
                                                        && (r.RunNumber == runNumber
                                                        && (r.DateTime == initiatedTime)
                                                        )).FirstOrDefault();

                return _report;
            }
            catch (Exception ex)
            {
                log.Error("Error while retrieving report", ex);
                return null;
            }
        }
        public MVReport GetReport(string CPHartDeviceID, string sensorSerialNumber)
        {
            // Flushes pending inserts and edits before querying so that queued rows are visible to
            // the query. This call sits outside the try, so a failure here propagates to the
            // caller.
            _ProLinkDBEntities.SubmitChanges();
            try
            {
                // Rows are ordered by RunNumber ascending, then DateTime descending. The result is
                // therefore the lowest run number and, among rows sharing it, the newest. For run
                // 1 at 09:00, run 1 at 10:00 and run 2, the 10:00 run 1 is returned and cached in
                // _report.
                _report = (from r in _ProLinkDBEntities.MVReport
                           where r.CPHartUniqueID == CPHartDeviceID
                           && r.SensorSerialNumber == sensorSerialNumber
                           orderby r.RunNumber, r.DateTime descending
                           select r).FirstOrDefault();
                return _report;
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
                // Takes the newest report by DateTime and returns all of its data items. When no
                // report matches, FirstOrDefault gives null, the MVData access throws, and the
                // catch turns that into an empty list.
                return (from r in _ProLinkDBEntities.MVReport
                        where r.CPHartUniqueID == cpHartDeviceID
                        && r.SensorSerialNumber == sensorSerialNumber
                        orderby r.DateTime descending
                        select r).FirstOrDefault().MVData.ToList();
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
                return new List<MVData>();
            }
        }

        /// <summary>
        /// Get Latest report for CPHartID or sensorserialnumber
        /// 
        /// </summary>
        /// <param name="cpHartDeviceID"></param>
        /// <param name="sensorSerialNumber"></param>
        /// <returns></returns>
        public MVReport GetLatestReport(string cpHartDeviceID, string sensorSerialNumber)
        {
            // Newest here means the highest ROWID, not the latest DateTime or the highest run
            // number. It returns null when the pair has no reports. There is no catch, so query
            // errors propagate.
            return (from r in _ProLinkDBEntities.MVReport
                    where r.CPHartUniqueID == cpHartDeviceID
                    && r.SensorSerialNumber == sensorSerialNumber
                    orderby r.ROWID descending
                    select r).FirstOrDefault();
        }

        /// <summary>
        /// Return Maximum of the run number in report.
        /// </summary>
        /// <param name="sensorSerialNumber"></param>
        /// <param name="CPHartDeviceID"></param>
        /// <param name="DeviceModel"></param>
        /// <returns></returns>
        public int GetOnlineMaxRunNumber(string CPHartDeviceID, string sensorSerialNumber, string DeviceModel)
        {
            List<MVReport> rep_Collection = new List<MVReport>();           
                // All reports for the pair are loaded, and the maximum run number is taken in
                // memory.
                rep_Collection = _ProLinkDBEntities.MVReport.Where(r => (r.CPHartUniqueID == CPHartDeviceID)
                                                            && (r.SensorSerialNumber == sensorSerialNumber)                                                             
                                                            ).ToList();
          

            // With no reports this returns 0 instead of letting Max throw on an empty list. For
            // stored runs 1, 3 and 2 the result is 3.
            if (rep_Collection == null || rep_Collection.Count == 0)
            {
                return 0;
            }

            return rep_Collection.Max(p => Convert.ToInt32(p.RunNumber));
        }

        #endregion

        public List<MVReport> GetReportCollection(string CPHartUniqueID, string sensorSerialNumber, string DeviceModel, string TransmitterNumber, string CoreProcessorSerialNumber, bool IsMCSupported)
        {
            List<MVReport> rep_Collection = new List<MVReport>();
                // Without MC support, every report for the pair comes back in whatever order the
                // database returns. With it, only the 20 highest ROWIDs come back, newest first.
                if (!IsMCSupported)
                {
                    rep_Collection = _ProLinkDBEntities.MVReport.Where(r => (r.CPHartUniqueID == CPHartUniqueID)
                                                                 && (r.SensorSerialNumber == sensorSerialNumber)  
                                                                 ).ToList();
                                                                
                }
                else
                {
                    rep_Collection = _ProLinkDBEntities.MVReport.Where(r => (r.CPHartUniqueID == CPHartUniqueID)
                                                                 && (r.SensorSerialNumber == sensorSerialNumber)
                                                                 ).OrderByDescending(r => r.ROWID).Take(20).ToList();
                }

                return rep_Collection;
        }

        public short GetReportBaselineCount(string CPHartUniqueID, string sensorSerialNumber)
        {
            List<MVReport> rep_Collection = new List<MVReport>();
                rep_Collection = _ProLinkDBEntities.MVReport.Where(r => (r.CPHartUniqueID == CPHartUniqueID)
                                                                   && (r.SensorSerialNumber == sensorSerialNumber)
                                                                   ).ToList();

                // Takes the largest BaselineCount across the pair's reports in memory; a null
                // maximum falls through to 0.
                Int32? blCnt = rep_Collection.ToList().Max(y => y.BaselineCount);

                if (blCnt != null)
                {
                    // Convert.ToInt16 throws OverflowException for counts above 32767, and nothing
                    // here catches it.
                    return Convert.ToInt16(blCnt);
                }           

                return 0;

        }

        public short GetReportBaselineCount_Gen5(string CPHartUniqueID, string sensorSerialNumber)
        {
            // Delegates unchanged to GetReportBaselineCount.
            return GetReportBaselineCount(CPHartUniqueID, sensorSerialNumber);
        }

        public List<MVReport> GetReportCollectionCPID(string CPHartUniqueID, string sensorSerialNumber, string DeviceModel, string TransmitterNumber, string CoreProcessorSerialNumber, bool IsMCSupported)
        {
            List<MVReport> rep_Collection = new List<MVReport>();
                // Differs from GetReportCollection in that the non-MC branch is also ordered by
                // ROWID, newest first. The MC branch again caps the list at 20.
                if (!IsMCSupported)
                {
                    rep_Collection = _ProLinkDBEntities.MVReport.Where(r => (r.CPHartUniqueID == CPHartUniqueID)
                                                                 && (r.SensorSerialNumber == sensorSerialNumber)
                                                                 ).OrderByDescending(r => r.ROWID).ToList();
                }
                else
                {
                    rep_Collection = _ProLinkDBEntities.MVReport.Where(r => (r.CPHartUniqueID == CPHartUniqueID)
                                                                 && (r.SensorSerialNumber == sensorSerialNumber)
                                                                 ).OrderByDescending(r => r.ROWID).Take(20).ToList();
                }

                return rep_Collection;

        }
        /// <summary>
        /// Get list of Reports for passed runnumber.Actually It will return the runnumber
        /// as well as runnumbers lower to the data in database and matching to the data
        /// passed parameters.
        /// </summary>
        /// <param name="runNumber"></param>
        /// <param name="sensorSerialNumber"></param>
        /// <param name="CPHartUniqueID"></param>
        /// <returns></returns>
        public List<MVReport> GetReportsFromRunNumber(Int32 runNumber, string sensorSerialNumber, string CPHartUniqueID)
        {
           // Returns every report of the pair whose run number is at or below runNumber, in
           // database order. For runNumber 3 and stored runs 1, 2, 3 and 5, it returns runs 1 to
           // 3.
           return _ProLinkDBEntities.MVReport.Where(r => (r.RunNumber <= runNumber)
                                                      && (r.CPHartUniqueID == CPHartUniqueID)
                                                      && (r.SensorSerialNumber == sensorSerialNumber)).ToList();
        }
        /// <summary>
        /// This method will return the last 20 runs to allow the user do pick at a time.
        /// 
        /// </summary>
        /// <param name="CPHartUniqueID"></param>
        /// <param name="sensorSerialNumber"></param>
        /// <param name="DeviceModel"></param>
        /// <returns></returns>
        public List<MVReport> GetCollection(string CPHartUniqueID, string sensorSerialNumber, string DeviceModel, bool IsMCSupported)
        {
            List<MVReport> rep_Collection = new List<MVReport>();

                // Without MC support this returns all of the pair's reports, newest ROWID first;
                // with it, only the newest 20.
                if (!IsMCSupported)
                {
                    rep_Collection = _ProLinkDBEntities.MVReport.Where(r => (r.CPHartUniqueID == CPHartUniqueID)
                                                                 && (r.SensorSerialNumber == sensorSerialNumber)
                                                                 ).OrderByDescending(r => r.ROWID).ToList();
                }
                else
                {
                    rep_Collection = _ProLinkDBEntities.MVReport.Where(r => (r.CPHartUniqueID == CPHartUniqueID)
                                                                 && (r.SensorSerialNumber == sensorSerialNumber)
                                                                 ).OrderByDescending(r => r.ROWID).Take(20).ToList();
                }

                return rep_Collection;
        }

        #region Save Method

        /// <summary>
        /// Save data to the database
        /// </summary>
        public void Save()
        {
            try
            {
                if (_ProLinkDBEntities != null)
                {
                    // Writes every queued insert and every change to tracked entities in one call.
                    // A failure is logged at Debug level and swallowed, so callers get no signal
                    // that the save failed.
                    _ProLinkDBEntities.SubmitChanges();
                }
            }
            catch (Exception ex)
            {
                log.Debug<Exception>("Error while saving data to database", ex);
            }
        }

        #endregion

#region CPDID unsigned int check methods

        /// <summary>
        /// First byte of the 4-byte Hexadecimal string will be set as 00 to 
        /// unsigned Integer as 24 bit integer value.
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        private string GetConvert24BitNum(uint number)
        {
            // Masks off the top byte, keeps the low 24 bits and returns them as a decimal string.
            // For example, 16777217 (0x01000001) becomes "1", and any value below 16777216 comes
            // back unchanged.
            return (number & 0xffffff).ToString();
        }

        /// <summary>
        /// Convert the CPDID received from device 
        /// </summary>
        public void Convert24BitNumber(string CPHartUniqueID, string sensorSerialNumber, string DeviceModel, string TransmitterSerialNumber ,string CoreprocessorSerialNumber, List<MVReport> ReportCollection)
        {
            // Each identifier is parsed as an unsigned 32-bit number. A string that fails to parse
            // leaves its value at 0, so it can never trigger the 24-bit path below.
            uint mvhart = 0;
            uint senserserial = 0;
            uint transmitterserial = 0;
            uint coreprocessorserial = 0;
            
            // Convert into uint
            uint.TryParse(CPHartUniqueID, out mvhart);
            uint.TryParse(sensorSerialNumber, out senserserial);
            uint.TryParse(TransmitterSerialNumber, out transmitterserial);
            uint.TryParse(CoreprocessorSerialNumber, out coreprocessorserial);

            // The rewrite runs only when at least one identifier uses its top byte, meaning it is
            // 16777216 or more. If all four values fit in 24 bits, nothing is changed.
            if ((mvhart & 0xff000000) > 0 || (senserserial & 0xff000000) > 0 || (transmitterserial & 0xff000000) > 0 || (coreprocessorserial & 0xff000000) > 0)
            {
                string transmitterserial24Bit = GetConvert24BitNum(transmitterserial);
                string coreprocessorserial24Bit = GetConvert24BitNum(coreprocessorserial);

                // Reassigning the parameter builds a new local list sorted by run number, highest
                // first; the caller's list keeps its order.
                ReportCollection = ReportCollection.OrderByDescending(r => r.RunNumber).ToList();

                MVDeviceInfo dev_Details = null;
                MVData d_finalassemblymvData = null;
                MVData d_cpfinalassemblymvData = null;
                MVData d_serialnumbermvData = null;

                if (ReportCollection.Count > 0)
                {
                    foreach (MVReport rep in ReportCollection)
                    {
                        // This call sits before the try. GetMVDataList logs its own failures and
                        // returns null, and the name lookups below then also return null.
                        List<MVData> rep_mvData_Collection = GetMVDataList(rep);

                        try
                        {
                            dev_Details = GetDeviceInfo(rep);                            
                            d_finalassemblymvData = GetMVData(rep_mvData_Collection, "FinalAssemblyNumber");
                            d_cpfinalassemblymvData = GetMVData(rep_mvData_Collection, "CoreProcessorFinalAssemblyNumber");
                            d_serialnumbermvData = GetMVData(rep_mvData_Collection, "SensorSerialNumber");

                            // A report is rewritten only if its device info exists, its stored
                            // transmitter serial equals the 24-bit form of the current one, and
                            // its model equals DeviceModel. For example, a stored "1" matches a
                            // device now reporting 16777217.
                            if ((null != dev_Details) && 
                                (dev_Details.TransmitterSerialNumber == transmitterserial24Bit) &&
                                (dev_Details.TransmitterModel == DeviceModel))
                            {
                                // set CPHART ID
                                rep.CPHartUniqueID = CPHartUniqueID;
                                
                                // Set sensor serial Number
                                rep.SensorSerialNumber = sensorSerialNumber;
                                
                                // Set the transmitter Serial Number
                                dev_Details.TransmitterSerialNumber = TransmitterSerialNumber; 

                                // These two items are assigned without a null check. If either is
                                // missing, the exception is caught below and the loop moves on.
                                // This report's earlier edits stay tracked and are written by the
                                // next SubmitChanges.
                                d_finalassemblymvData.Value = TransmitterSerialNumber;

                                d_serialnumbermvData.Value  = sensorSerialNumber;

                                // The core processor item is optional. It is replaced only while
                                // it still holds the 24-bit form of the core processor serial.
                                if (d_cpfinalassemblymvData != null && (d_cpfinalassemblymvData.Value == coreprocessorserial24Bit))
                                {
                                    d_cpfinalassemblymvData.Value = CoreprocessorSerialNumber;
                                }
                                                                                                
                                // Each matching report is committed on its own, so reports handled
                                // before a later failure stay saved.
                                _ProLinkDBEntities.SubmitChanges();
                            }

                        }
                        catch (Exception ex)
                        {
                            log.Error("MVDataContext.cs :: MeterVerificationContext :Convert24BitNumber() " + ex);                            
                        }
                    }

                 }
            }
        }

#endregion
    }

    /// <summary>
    /// Keys each data item by its Name, so items can be looked up by name. Adding a second item
    /// with an equal name throws ArgumentException, and names compare case-sensitively.
    /// </summary>
    public class MVDataCollection : KeyedCollection<string, MVData>
    {
        #region KeyedCollection Overriden Methods

        /// <summary>
        /// Function to to return Name as the key 
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override String GetKeyForItem(MVData item)
        {
            return item.Name;
        }

        #endregion

        #region Public Methods

        public List<MVData> GetMVDataAsList()
        {
            // Copies the items into a new list in insertion order, so adding to or removing from
            // the returned list does not change this collection.
            List<MVData> dataCollection = new List<MVData>();

            foreach (MVData data in this)
            {
                dataCollection.Add(data);
            }

            return dataCollection;
        }

        #endregion
    }
}
