/*
 * Saves device health-check reports to a SQLite database through a LINQ data context and reads
 * them back for display and lookup. Each add method builds one Kdvdata report row from a keyed
 * result collection. It fills a common set of fields plus the coefficients of one device family,
 * queues one KDVDeviceData row per captured value linked by the report's GUID, and writes them all
 * with a single SubmitChanges. A failed add is logged, the context is swapped for a new one, and
 * the method returns false. The lookups match reports on unique ID, sensor serial number and
 * device model; the four-argument GetCollection and ISKDVDataExist also call Convert24BitNumber,
 * which rewrites reports stored under identifiers cut to their low 24 bits back to the full
 * values. Every method works through the one context the instance holds, and query failures are
 * caught and returned as null, empty or false results rather than thrown.
 */
using DbLinq.Vendor;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.Linq;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Linq.Expressions;
using NLog;
using System.Globalization;
using DbLinq.Data.Linq;
namespace ProLink.Controls
{
    /// <summary>
    /// Holds one database context for its whole life, and only a failed add method replaces it.
    /// Changes queued through it by any method are written by the next SubmitChanges from any
    /// method, so Save, the add methods and Convert24BitNumber all flush the same pending set. The
    /// two public row fields keep the last report and device data row built, whether or not they
    /// were saved.
    /// </summary>
    public class KDVDataContext
    {
        // The logger
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Read once per instance. If the setting is missing, the value is null and the connection
        /// fails when it is first used.
        /// </summary>
        private readonly string _DBConnectionString = ConfigurationSettings.AppSettings["DBConnectionString"];
        
        /// <summary>
        /// Database Context
        /// </summary>
       public  ProLinkDBContext _ProLinkDBEntities;

        /// <summary>
        /// KDV Data Row
        /// </summary>
        public Kdvdata _kDVData;

        /// <summary>
        /// KDV Device Data Row
        /// </summary>
       public KDVDeviceData _KDVDeviceData;

        /// <summary>
        /// KDV Context Constructor
        /// </summary>
        public KDVDataContext()
        {
            // Every query and save in this instance goes through this context and connection,
            // until a failed report save replaces them with new ones.
            _ProLinkDBEntities = new ProLinkDBContext(new SQLiteConnection(_DBConnectionString));
        }

        /// <summary>
        /// Save Database Context
        /// </summary>
        public void Save()
        {
            // Unlike the add methods, which return false, this method logs a failure and then
            // passes it on to the caller.
            try
            {
                // Writes every change pending in the context, including rows or edits queued by
                // other methods of this instance that have not been submitted yet.
                _ProLinkDBEntities.SubmitChanges();
            }
            catch (Exception Ecp)
            {
                // The context is left as it is after a failure, unlike in the add methods, which
                // create a new one before returning.
                log.Error("Error while saving data to database", Ecp);
                // A bare throw passes on the original exception with its stack trace, so the
                // caller sees the database error itself and not a wrapper.
                throw;
            }
        }

        /// <summary>
        /// Adding the KDV Report to the Database 
        /// </summary>
        /// <param name="report">Total Report</param>
        /// <param name="DeviceDataReport">Device Data Report</param>
        /// <param name="device">NDD Device</param>
        public bool FDM_AddReport(ItemValueResultCollection report, ItemValueResultCollection DeviceDataReport, ClientNDDADevice device)
        {
            // Building, queuing and writing all sit inside this one try. An unknown key, a failed
            // conversion, a null device or a database error therefore all end in the same catch
            // with a false result.
            try
            {
                // A fixed culture keeps numeric values written with '.' decimals whatever the
                // machine's regional settings. The free-text fields below are converted without
                // it.
                CultureInfo culture = new CultureInfo("en-US");

                // A new report object is made on every call. The public field keeps pointing at it
                // afterwards, even when the save below fails.
                _kDVData = new Kdvdata();
                // The GUID string is the key that ties each device data row to this report.
                _kDVData.ID = Guid.NewGuid().ToString();
                // Timestamps are stored in UTC. Lookups sort and compare on this value.
                _kDVData.DateTime = DateTime.UtcNow;
                // device and its Identity are dereferenced here. If either is null, the
                // NullReferenceException is caught below and the method returns false without
                // writing anything.
                _kDVData.DeviceModel = device.Identity.DeviceModel;

                // Each key must exist in the report. A key that is missing throws before anything
                // is queued, and the method returns false.
                _kDVData.ModelCode = Convert.ToString(report["OrionProductCode"].Value, culture);
                // The identifiers are stored as text, and every lookup in this class compares
                // CphArtUniqueID and SensorSerialNumber as strings with the values it is given.
                // The text form written here is therefore what callers must pass later.
                _kDVData.CphArtUniqueID = Convert.ToString(report["700HartDevID_700"].Value, culture);
                _kDVData.SensorSerialNumber = Convert.ToString(report["SensorSerialNumber"].Value, culture);
                // A null item value is stored as an empty string rather than null, because
                // Convert.ToString returns an empty string for null.
                _kDVData.InstrumentOwner = Convert.ToString(report["InstrumentOwner"].Value);
                _kDVData.Company = Convert.ToString(report["Company"].Value);
                _kDVData.TestName = Convert.ToString(report["TestName"].Value);
                _kDVData.ContactName = Convert.ToString(report["ContactName"].Value);
                _kDVData.Telephone = Convert.ToString(report["Telephone"].Value);
                _kDVData.Note = Convert.ToString(report["Note"].Value);
                // Health-check result code 0 means Pass; any other value means Fail. A missing or
                // non-numeric value throws, so the report is not saved.
                _kDVData.KdvrEsult = (Convert.ToInt16(report["DEN_HealthCheckResult"].Value) == 0 ? "Pass" : "Fail");
                // Elevation, the averages and the coefficients are stored as strings, not numbers.
                // Any later comparison on these columns works on text.
                _kDVData.Elevation = Convert.ToString(report["Elevation_Knw_Density"].Value, culture);
                // Factory and user calibration readings go to separate columns. Each pair of keys
                // differs only in its _FactoryCalibration or _UserCalibration suffix.
                _kDVData.FactoryAverageTimePeriodFactoryCalibration = Convert.ToString(report["DEN_FactoryAverageTimePeriod_FactoryCalibration"].Value, culture);
                _kDVData.TimePeriodStabilityFactoryCalibration = Convert.ToString(report["DEN_TimePeriodStability_FactoryCalibration"].Value, culture);
                _kDVData.FactoryAverageTimePeriodUserCalibration = Convert.ToString(report["DEN_FactoryAverageTimePeriod_UserCalibration"].Value, culture);
                _kDVData.TimePeriodStabilityUserCalibration = Convert.ToString(report["DEN_TimePeriodStability_UserCalibration"].Value, culture);
                // The device returns these flags as booleans. Only the text "True" counts as Fail;
                // null or any other value is stored as Pass.
                _kDVData.CorrectedTimePeriodAverageFailurebit0 = Convert.ToString(report["CorrectedTimePeriodSignalOutofRange"].Value) == "True" ? "Fail" : "Pass";
                // A boolean true formats as "True" and gives Fail. A string value "true" in lower
                // case does not match and is stored as Pass.
                _kDVData.TimePeriodAverageFailurebit1 = Convert.ToString(report["1_CorrectedTimeStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.TemperatureAverage = Convert.ToString(report["DEN_TemperatureAverage"].Value, culture);
                _kDVData.TemperatureCheckAverage = Convert.ToString(report["DEN_TemperatureCheckAverage"].Value, culture);
                // The bit number in each column name follows the digit prefix of its key; for
                // example, 2_TemperatureStabilityAverageOutofRange goes to
                // TemperatureStabilityAverageFailurebit2. The key for bit 0 has no prefix.
                _kDVData.TemperatureStabilityAverageFailurebit2 = Convert.ToString(report["2_TemperatureStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.DriveGainStabilityAverageFailurebit3 = Convert.ToString(report["3_DriveGainStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.DriveGainAverage = Convert.ToString(report["DEN_DriveGainAverage"].Value, culture);
                _kDVData.DriveGainStability = Convert.ToString(report["DEN_DriveGainStability"].Value, culture);
                // K0 to K2 and K18/K19 fill the plain coefficient columns. The set-numbered
                // columns that other families use stay unset for this one.
                _kDVData.DensityK0 = Convert.ToString(report["DEN_K0"].Value, culture);
                _kDVData.DensityK1 = Convert.ToString(report["DEN_K1"].Value, culture);
                _kDVData.DensityK2 = Convert.ToString(report["DEN_K2"].Value, culture);
                _kDVData.TemperatureK18 = Convert.ToString(report["DEN_K18"].Value, culture);
                _kDVData.TemperatureK19 = Convert.ToString(report["DEN_K19"].Value, culture);

                // One row per captured device value, each tied to the report by ID. If the
                // collection is empty, only the report row is written.
                foreach (ItemValueResult value in DeviceDataReport)
                {
                    // Each pass makes a new row. The public field ends up pointing at the last row
                    // queued, or at a row from an earlier call when the collection is empty.
                    _KDVDeviceData = new KDVDeviceData();
                    _KDVDeviceData.Name = value.Name;
                    // Device values are formatted with the same fixed culture as the report's
                    // numeric fields, and a null value becomes an empty string.
                    _KDVDeviceData.Value = Convert.ToString(value.Value, culture);
                    // ReportID holds the GUID string set on the report above.
                    // GetDeviceDataCollection and GetKDVDeviceData find these rows only through
                    // it.
                    _KDVDeviceData.ReportID = _kDVData.ID;
                    // InsertOnSubmit only queues the row in the context. Nothing reaches the
                    // database until SubmitChanges runs.
                    _ProLinkDBEntities.KdvDeviceData.InsertOnSubmit(_KDVDeviceData);
                }
                // The report and its device data rows are queued together and written by a single
                // SubmitChanges.
                _ProLinkDBEntities.KDVData.InsertOnSubmit(_kDVData);
                // Stops at the first conflict. On any exception the method returns false and the
                // context is replaced, so the rows queued here are not written by a later Save or
                // SubmitChanges on this instance.
                _ProLinkDBEntities.SubmitChanges(ConflictMode.FailOnFirstConflict);
                // True is returned only after SubmitChanges has returned without an exception.
                return true;
            }

            catch (Exception ex)
            {
                log.Error("Exception captured while saving report to DB", ex);
                // The new context also stops tracking every entity loaded earlier through the old
                // one, so later edits to those objects are not submitted. It opens a new
                // connection with the connection string read when the instance was built.
                _ProLinkDBEntities = new ProLinkDBContext(new SQLiteConnection(_DBConnectionString));
                // false tells the caller the save failed. The cause is recorded only in the log.
                return false;
            }
        }
        /// <summary>
        /// Same as FDM_AddReport, plus viscosity coefficients V0 to V2 for four ranges (indexes 0
        /// to 3). The key spelling "Vicosity" must match the report item names.
        /// </summary>
        public bool FVM_AddReport(ItemValueResultCollection report, ItemValueResultCollection DeviceDataReport, ClientNDDADevice device)
        {
            // The field mapping, key rules and failure handling match FDM_AddReport. Only the
            // viscosity block below is added.
            try
            {
                // The fixed culture formats the viscosity values below in the same way as the
                // common numeric fields.
                CultureInfo culture = new CultureInfo("en-US");

                _kDVData = new Kdvdata();
                _kDVData.ID = Guid.NewGuid().ToString();
                _kDVData.DateTime = DateTime.UtcNow;
                _kDVData.DeviceModel = device.Identity.DeviceModel;

                _kDVData.ModelCode = Convert.ToString(report["OrionProductCode"].Value, culture);
                _kDVData.CphArtUniqueID = Convert.ToString(report["700HartDevID_700"].Value, culture);
                _kDVData.SensorSerialNumber = Convert.ToString(report["SensorSerialNumber"].Value, culture);
                _kDVData.InstrumentOwner = Convert.ToString(report["InstrumentOwner"].Value);
                _kDVData.Company = Convert.ToString(report["Company"].Value);
                _kDVData.TestName = Convert.ToString(report["TestName"].Value);
                _kDVData.ContactName = Convert.ToString(report["ContactName"].Value);
                _kDVData.Telephone = Convert.ToString(report["Telephone"].Value);
                _kDVData.Note = Convert.ToString(report["Note"].Value);
                // A null value converts to 0 and is stored as Pass, and a boolean true converts to
                // 1 and gives Fail. A number outside the Int16 range, such as 40000, throws
                // OverflowException, so the save fails.
                _kDVData.KdvrEsult = (Convert.ToInt16(report["DEN_HealthCheckResult"].Value) == 0 ? "Pass" : "Fail");
                _kDVData.Elevation = Convert.ToString(report["Elevation_Knw_Density"].Value, culture);
                _kDVData.FactoryAverageTimePeriodFactoryCalibration = Convert.ToString(report["DEN_FactoryAverageTimePeriod_FactoryCalibration"].Value, culture);
                _kDVData.TimePeriodStabilityFactoryCalibration = Convert.ToString(report["DEN_TimePeriodStability_FactoryCalibration"].Value, culture);
                _kDVData.FactoryAverageTimePeriodUserCalibration = Convert.ToString(report["DEN_FactoryAverageTimePeriod_UserCalibration"].Value, culture);
                _kDVData.TimePeriodStabilityUserCalibration = Convert.ToString(report["DEN_TimePeriodStability_UserCalibration"].Value, culture);
                // The four failure-bit columns hold only the strings "Pass" or "Fail", never the
                // raw flag value read from the device.
                _kDVData.CorrectedTimePeriodAverageFailurebit0 = Convert.ToString(report["CorrectedTimePeriodSignalOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.TimePeriodAverageFailurebit1 = Convert.ToString(report["1_CorrectedTimeStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.TemperatureAverage = Convert.ToString(report["DEN_TemperatureAverage"].Value, culture);
                _kDVData.TemperatureCheckAverage = Convert.ToString(report["DEN_TemperatureCheckAverage"].Value, culture);
                _kDVData.TemperatureStabilityAverageFailurebit2 = Convert.ToString(report["2_TemperatureStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.DriveGainStabilityAverageFailurebit3 = Convert.ToString(report["3_DriveGainStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.DriveGainAverage = Convert.ToString(report["DEN_DriveGainAverage"].Value, culture);
                _kDVData.DriveGainStability = Convert.ToString(report["DEN_DriveGainStability"].Value, culture);
                _kDVData.DensityK0 = Convert.ToString(report["DEN_K0"].Value, culture);
                _kDVData.DensityK1 = Convert.ToString(report["DEN_K1"].Value, culture);
                _kDVData.DensityK2 = Convert.ToString(report["DEN_K2"].Value, culture);
                _kDVData.TemperatureK18 = Convert.ToString(report["DEN_K18"].Value, culture);
                _kDVData.TemperatureK19 = Convert.ToString(report["DEN_K19"].Value, culture);

                // The first digit in each key selects V0, V1 or V2, and the index picks the range:
                // 0 UltraLow, 1 Low, 2 Medium, 3 High. For example, Vicosity2Index1 goes to
                // ViscosityV2lOw.
                _kDVData.ViscosityV0uLtraLow = Convert.ToString(report["Vicosity0Index0"].Value, culture);
                _kDVData.ViscosityV1uLtraLow = Convert.ToString(report["Vicosity1Index0"].Value, culture);
                _kDVData.ViscosityV2uLtraLow = Convert.ToString(report["Vicosity2Index0"].Value, culture);
                _kDVData.ViscosityV0lOw = Convert.ToString(report["Vicosity0Index1"].Value, culture);
                _kDVData.ViscosityV1lOw = Convert.ToString(report["Vicosity1Index1"].Value, culture);
                _kDVData.ViscosityV2lOw = Convert.ToString(report["Vicosity2Index1"].Value, culture);
                _kDVData.ViscosityV0mEdium = Convert.ToString(report["Vicosity0Index2"].Value, culture);
                _kDVData.ViscosityV1mEdium = Convert.ToString(report["Vicosity1Index2"].Value, culture);
                _kDVData.ViscosityV2mEdium = Convert.ToString(report["Vicosity2Index2"].Value, culture);
                // The High range (index 3) is required here. HFVM_AddReport does not read it, so a
                // report without these keys fails in this method but not in that one.
                _kDVData.ViscosityV0hIgh = Convert.ToString(report["Vicosity0Index3"].Value, culture);
                _kDVData.ViscosityV1hIgh = Convert.ToString(report["Vicosity1Index3"].Value, culture);
                _kDVData.ViscosityV2hIgh = Convert.ToString(report["Vicosity2Index3"].Value, culture);


                // Device data rows are built exactly as in FDM_AddReport, one per item, each tied
                // to the new report's ID.
                foreach (ItemValueResult value in DeviceDataReport)
                {
                    _KDVDeviceData = new KDVDeviceData();
                    _KDVDeviceData.Name = value.Name;
                    _KDVDeviceData.Value = Convert.ToString(value.Value, culture);
                    _KDVDeviceData.ReportID = _kDVData.ID;
                    _ProLinkDBEntities.KdvDeviceData.InsertOnSubmit(_KDVDeviceData);
                }
                _ProLinkDBEntities.KDVData.InsertOnSubmit(_kDVData);
                // The report with its viscosity columns and all device rows goes to the database
                // in this one call.
                _ProLinkDBEntities.SubmitChanges(ConflictMode.FailOnFirstConflict);
                return true;
            }

            catch (Exception ex)
            {
                log.Error("Exception captured while saving report to DB", ex);
                // The replacement context starts with nothing queued. The public row fields still
                // hold the rows that were not saved.
                _ProLinkDBEntities = new ProLinkDBContext(new SQLiteConnection(_DBConnectionString));
                return false;
            }
        }

        /// <summary>
        /// Stores the common fields plus viscosity ranges 0 and 1. The density and temperature K
        /// coefficients are read only when the device reports the feature checked below. Failure
        /// handling is the same as in FDM_AddReport.
        /// </summary>
        public bool HFVM_AddReport(ItemValueResultCollection report, ItemValueResultCollection DeviceDataReport, ClientNDDADevice device)
        {
            try
            {
                CultureInfo culture = new CultureInfo("en-US");

                _kDVData = new Kdvdata();
                _kDVData.ID = Guid.NewGuid().ToString();
                _kDVData.DateTime = DateTime.UtcNow;
                // As in every add method, the model stored here is one of the three values the
                // lookups later filter on.
                _kDVData.DeviceModel = device.Identity.DeviceModel;

                _kDVData.ModelCode = Convert.ToString(report["OrionProductCode"].Value, culture);
                _kDVData.CphArtUniqueID = Convert.ToString(report["700HartDevID_700"].Value, culture);
                _kDVData.SensorSerialNumber = Convert.ToString(report["SensorSerialNumber"].Value, culture);
                _kDVData.InstrumentOwner = Convert.ToString(report["InstrumentOwner"].Value);
                _kDVData.Company = Convert.ToString(report["Company"].Value);
                _kDVData.TestName = Convert.ToString(report["TestName"].Value);
                _kDVData.ContactName = Convert.ToString(report["ContactName"].Value);
                _kDVData.Telephone = Convert.ToString(report["Telephone"].Value);
                _kDVData.Note = Convert.ToString(report["Note"].Value);
                _kDVData.KdvrEsult = (Convert.ToInt16(report["DEN_HealthCheckResult"].Value) == 0 ? "Pass" : "Fail");
                _kDVData.Elevation = Convert.ToString(report["Elevation_Knw_Density"].Value, culture);
                _kDVData.FactoryAverageTimePeriodFactoryCalibration = Convert.ToString(report["DEN_FactoryAverageTimePeriod_FactoryCalibration"].Value, culture);
                _kDVData.TimePeriodStabilityFactoryCalibration = Convert.ToString(report["DEN_TimePeriodStability_FactoryCalibration"].Value, culture);
                _kDVData.FactoryAverageTimePeriodUserCalibration = Convert.ToString(report["DEN_FactoryAverageTimePeriod_UserCalibration"].Value, culture);
                _kDVData.TimePeriodStabilityUserCalibration = Convert.ToString(report["DEN_TimePeriodStability_UserCalibration"].Value, culture);
                _kDVData.CorrectedTimePeriodAverageFailurebit0 = Convert.ToString(report["CorrectedTimePeriodSignalOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.TimePeriodAverageFailurebit1 = Convert.ToString(report["1_CorrectedTimeStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.TemperatureAverage = Convert.ToString(report["DEN_TemperatureAverage"].Value, culture);
                _kDVData.TemperatureCheckAverage = Convert.ToString(report["DEN_TemperatureCheckAverage"].Value, culture);
                _kDVData.TemperatureStabilityAverageFailurebit2 = Convert.ToString(report["2_TemperatureStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.DriveGainStabilityAverageFailurebit3 = Convert.ToString(report["3_DriveGainStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.DriveGainAverage = Convert.ToString(report["DEN_DriveGainAverage"].Value, culture);
                _kDVData.DriveGainStability = Convert.ToString(report["DEN_DriveGainStability"].Value, culture);
                // Density and temperature coefficients are stored only when this feature is
                // enabled. Otherwise those columns stay unset.
                if (device.IsFeatureEnabled("IsOrionViscomaster"))
                {
                    // Inside this branch all five K keys are required. With the feature off they
                    // are not read at all, so their absence cannot fail the save.
                    _kDVData.DensityK0 = Convert.ToString(report["DEN_K0"].Value, culture);
                    _kDVData.DensityK1 = Convert.ToString(report["DEN_K1"].Value, culture);
                    _kDVData.DensityK2 = Convert.ToString(report["DEN_K2"].Value, culture);
                    _kDVData.TemperatureK18 = Convert.ToString(report["DEN_K18"].Value, culture);
                    _kDVData.TemperatureK19 = Convert.ToString(report["DEN_K19"].Value, culture);
                }

                // Only ranges 0 and 1 are read for this family, and only those keys need to be
                // present.
                _kDVData.ViscosityV0uLtraLow = Convert.ToString(report["Vicosity0Index0"].Value, culture);
                // The Medium and High columns stay unset, so a report saved here has no values for
                // ranges 2 and 3 even if the device sent them.
                _kDVData.ViscosityV1uLtraLow = Convert.ToString(report["Vicosity1Index0"].Value, culture);
                _kDVData.ViscosityV2uLtraLow = Convert.ToString(report["Vicosity2Index0"].Value, culture);
                _kDVData.ViscosityV0lOw = Convert.ToString(report["Vicosity0Index1"].Value, culture);
                _kDVData.ViscosityV1lOw = Convert.ToString(report["Vicosity1Index1"].Value, culture);
                _kDVData.ViscosityV2lOw = Convert.ToString(report["Vicosity2Index1"].Value, culture);

                // Device data rows are queued exactly as in the other add methods.
                foreach (ItemValueResult value in DeviceDataReport)
                {
                    _KDVDeviceData = new KDVDeviceData();
                    _KDVDeviceData.Name = value.Name;
                    _KDVDeviceData.Value = Convert.ToString(value.Value, culture);
                    _KDVDeviceData.ReportID = _kDVData.ID;
                    _ProLinkDBEntities.KdvDeviceData.InsertOnSubmit(_KDVDeviceData);
                }
                _ProLinkDBEntities.KDVData.InsertOnSubmit(_kDVData);
                // One call writes the report and its device rows. A failure is handled by the
                // catch below in the same way as in FDM_AddReport.
                _ProLinkDBEntities.SubmitChanges(ConflictMode.FailOnFirstConflict);
                return true;
            }

            catch (Exception ex)
            {
                log.Error("Exception captured while saving report to DB", ex);
                _ProLinkDBEntities = new ProLinkDBContext(new SQLiteConnection(_DBConnectionString));
                return false;
            }
        }

        /// <summary>
        /// Stores the report for the family that uses A-coefficients and case temperature. It adds
        /// bit 4 and the temperature-difference fields to the common set.
        /// </summary>
        public bool AddReport(ItemValueResultCollection report, ItemValueResultCollection DeviceDataReport, ClientNDDADevice device)
        {
            // The common fields are read first, in the same order and with the same key rules as
            // in FDM_AddReport.
            try
            {
                CultureInfo culture = new CultureInfo("en-US");

                _kDVData = new Kdvdata();
                _kDVData.ID = Guid.NewGuid().ToString();
                _kDVData.DateTime = DateTime.UtcNow;
                _kDVData.DeviceModel = device.Identity.DeviceModel;

                _kDVData.ModelCode = Convert.ToString(report["OrionProductCode"].Value, culture);
                _kDVData.CphArtUniqueID = Convert.ToString(report["700HartDevID_700"].Value, culture);
                _kDVData.SensorSerialNumber = Convert.ToString(report["SensorSerialNumber"].Value, culture);
                _kDVData.InstrumentOwner = Convert.ToString(report["InstrumentOwner"].Value);
                _kDVData.Company = Convert.ToString(report["Company"].Value);
                _kDVData.TestName = Convert.ToString(report["TestName"].Value);
                _kDVData.ContactName = Convert.ToString(report["ContactName"].Value);
                _kDVData.Telephone = Convert.ToString(report["Telephone"].Value);
                _kDVData.Note = Convert.ToString(report["Note"].Value);
                _kDVData.KdvrEsult = (Convert.ToInt16(report["DEN_HealthCheckResult"].Value) == 0 ? "Pass" : "Fail");
                _kDVData.Elevation = Convert.ToString(report["Elevation_Knw_Density"].Value, culture);
                _kDVData.FactoryAverageTimePeriodFactoryCalibration = Convert.ToString(report["DEN_FactoryAverageTimePeriod_FactoryCalibration"].Value, culture);
                _kDVData.TimePeriodStabilityFactoryCalibration = Convert.ToString(report["DEN_TimePeriodStability_FactoryCalibration"].Value, culture);
                _kDVData.FactoryAverageTimePeriodUserCalibration = Convert.ToString(report["DEN_FactoryAverageTimePeriod_UserCalibration"].Value, culture);
                _kDVData.TimePeriodStabilityUserCalibration = Convert.ToString(report["DEN_TimePeriodStability_UserCalibration"].Value, culture);
                _kDVData.CorrectedTimePeriodAverageFailurebit0 = Convert.ToString(report["CorrectedTimePeriodSignalOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.TimePeriodAverageFailurebit1 = Convert.ToString(report["1_CorrectedTimeStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.TemperatureAverage = Convert.ToString(report["DEN_TemperatureAverage"].Value, culture);
                _kDVData.TemperatureCheckAverage = Convert.ToString(report["DEN_TemperatureCheckAverage"].Value, culture);
                _kDVData.TemperatureStabilityAverageFailurebit2 = Convert.ToString(report["2_TemperatureStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.DriveGainStabilityAverageFailurebit3 = Convert.ToString(report["3_DriveGainStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                // The temperature-difference keys are read only here and in CDM_TPS_AddReport.
                // Both are required for these two families.
                _kDVData.TemperatureDifferenceAverage = Convert.ToString(report["DEN_TemperatureDifferenceAverage"].Value, culture);
                _kDVData.TemperatureDifferenceMaxDev = Convert.ToString(report["DEN_TemperatureDifferenceMaxDev"].Value, culture);
                _kDVData.DriveGainAverage = Convert.ToString(report["DEN_DriveGainAverage"].Value, culture);
                _kDVData.DriveGainStability = Convert.ToString(report["DEN_DriveGainStability"].Value, culture);
                // Case temperature average and stability go to their own columns. Bit 4 below
                // comes from its own key, not from these values.
                _kDVData.CaseTemperatureAverage = Convert.ToString(report["CaseTemperatureAverage"].Value, culture);
                _kDVData.CaseTemperatureStability = Convert.ToString(report["CaseTemperatureStability"].Value, culture);
                _kDVData.CaseTempStabilityAverageFailurebit4 = Convert.ToString(report["4_CaseTempStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                // A1 and A2 go to density columns, A3, A4 and A6 to temperature columns, and A5 to
                // the pressure column. No K0 to K2 or K18/K19 column is set by this method.
                _kDVData.DensityA1 = Convert.ToString(report["DEN_A1"].Value, culture);
                _kDVData.DensityA2 = Convert.ToString(report["DEN_A2"].Value, culture);
                _kDVData.TemperatureA3 = Convert.ToString(report["DEN_A3"].Value, culture);
                _kDVData.TemperatureA4 = Convert.ToString(report["DEN_A4"].Value, culture);
                _kDVData.TemperatureA6 = Convert.ToString(report["DEN_A6"].Value, culture);
                _kDVData.PressureA5 = Convert.ToString(report["DEN_A5"].Value, culture);

                // Device data rows are queued as in the other add methods, all tied to the report
                // ID above.
                foreach (ItemValueResult value in DeviceDataReport)
                {
                    _KDVDeviceData = new KDVDeviceData();
                    _KDVDeviceData.Name = value.Name;
                    _KDVDeviceData.Value = Convert.ToString(value.Value, culture);
                    _KDVDeviceData.ReportID = _kDVData.ID;
                    _ProLinkDBEntities.KdvDeviceData.InsertOnSubmit(_KDVDeviceData);
                }
                // The report row is queued after its device data rows. All of them go out in the
                // single submit that follows.
                _ProLinkDBEntities.KDVData.InsertOnSubmit(_kDVData);
                _ProLinkDBEntities.SubmitChanges(ConflictMode.FailOnFirstConflict);
                return true;
            }

            catch (Exception ex)
            {
                log.Error("Exception captured while saving report to DB", ex);
                _ProLinkDBEntities = new ProLinkDBContext(new SQLiteConnection(_DBConnectionString));
                return false;
            }
        }

        /// <summary>
        /// Like AddReport for case temperature and bit 4, but it stores set-1 K coefficients taken
        /// from the CDM_ keys.
        /// </summary>
        public bool CDM_TPS_AddReport(ItemValueResultCollection report, ItemValueResultCollection DeviceDataReport, ClientNDDADevice device)
        {
            // The common fields, the temperature-difference keys, case temperature and bit 4 are
            // read exactly as in AddReport.
            try
            {
                CultureInfo culture = new CultureInfo("en-US");

                _kDVData = new Kdvdata();
                _kDVData.ID = Guid.NewGuid().ToString();
                _kDVData.DateTime = DateTime.UtcNow;
                _kDVData.DeviceModel = device.Identity.DeviceModel;

                _kDVData.ModelCode = Convert.ToString(report["OrionProductCode"].Value, culture);
                _kDVData.CphArtUniqueID = Convert.ToString(report["700HartDevID_700"].Value, culture);
                _kDVData.SensorSerialNumber = Convert.ToString(report["SensorSerialNumber"].Value, culture);
                _kDVData.InstrumentOwner = Convert.ToString(report["InstrumentOwner"].Value);
                _kDVData.Company = Convert.ToString(report["Company"].Value);
                _kDVData.TestName = Convert.ToString(report["TestName"].Value);
                _kDVData.ContactName = Convert.ToString(report["ContactName"].Value);
                _kDVData.Telephone = Convert.ToString(report["Telephone"].Value);
                _kDVData.Note = Convert.ToString(report["Note"].Value);
                _kDVData.KdvrEsult = (Convert.ToInt16(report["DEN_HealthCheckResult"].Value) == 0 ? "Pass" : "Fail");
                _kDVData.Elevation = Convert.ToString(report["Elevation_Knw_Density"].Value, culture);
                _kDVData.FactoryAverageTimePeriodFactoryCalibration = Convert.ToString(report["DEN_FactoryAverageTimePeriod_FactoryCalibration"].Value, culture);
                _kDVData.TimePeriodStabilityFactoryCalibration = Convert.ToString(report["DEN_TimePeriodStability_FactoryCalibration"].Value, culture);
                _kDVData.FactoryAverageTimePeriodUserCalibration = Convert.ToString(report["DEN_FactoryAverageTimePeriod_UserCalibration"].Value, culture);
                _kDVData.TimePeriodStabilityUserCalibration = Convert.ToString(report["DEN_TimePeriodStability_UserCalibration"].Value, culture);
                _kDVData.CorrectedTimePeriodAverageFailurebit0 = Convert.ToString(report["CorrectedTimePeriodSignalOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.TimePeriodAverageFailurebit1 = Convert.ToString(report["1_CorrectedTimeStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.TemperatureAverage = Convert.ToString(report["DEN_TemperatureAverage"].Value, culture);
                _kDVData.TemperatureCheckAverage = Convert.ToString(report["DEN_TemperatureCheckAverage"].Value, culture);
                _kDVData.TemperatureStabilityAverageFailurebit2 = Convert.ToString(report["2_TemperatureStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.DriveGainStabilityAverageFailurebit3 = Convert.ToString(report["3_DriveGainStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.TemperatureDifferenceAverage = Convert.ToString(report["DEN_TemperatureDifferenceAverage"].Value, culture);
                _kDVData.TemperatureDifferenceMaxDev = Convert.ToString(report["DEN_TemperatureDifferenceMaxDev"].Value, culture);
                _kDVData.DriveGainAverage = Convert.ToString(report["DEN_DriveGainAverage"].Value, culture);
                _kDVData.DriveGainStability = Convert.ToString(report["DEN_DriveGainStability"].Value, culture);
                _kDVData.CaseTemperatureAverage = Convert.ToString(report["CaseTemperatureAverage"].Value, culture);
                _kDVData.CaseTemperatureStability = Convert.ToString(report["CaseTemperatureStability"].Value, culture);
                _kDVData.CaseTempStabilityAverageFailurebit4 = Convert.ToString(report["4_CaseTempStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                // The density coefficients go to the set-1 columns, while K18 and K19 go to the
                // plain columns below. One report therefore fills both column groups.
                _kDVData.DensityK0sEt1 = Convert.ToString(report["CDM_K0Set1"].Value, culture);
                _kDVData.DensityK1sEt1 = Convert.ToString(report["CDM_K1Set1"].Value, culture);
                _kDVData.DensityK2sEt1 = Convert.ToString(report["CDM_K2Set1"].Value, culture);
                // The CDM_ keys are stored in the same K18 and K19 columns that other families
                // fill from their DEN_ keys.
                _kDVData.TemperatureK18 = Convert.ToString(report["CDM_K18"].Value, culture);
                // Sets 2 to 4 are not read, so their columns stay unset for this family.
                _kDVData.TemperatureK19 = Convert.ToString(report["CDM_K19"].Value, culture);

                foreach (ItemValueResult value in DeviceDataReport)
                {
                    _KDVDeviceData = new KDVDeviceData();
                    _KDVDeviceData.Name = value.Name;
                    _KDVDeviceData.Value = Convert.ToString(value.Value, culture);
                    _KDVDeviceData.ReportID = _kDVData.ID;
                    _ProLinkDBEntities.KdvDeviceData.InsertOnSubmit(_KDVDeviceData);
                }
                _ProLinkDBEntities.KDVData.InsertOnSubmit(_kDVData);
                // A failure here leads to the catch below, which replaces the context and returns
                // false.
                _ProLinkDBEntities.SubmitChanges(ConflictMode.FailOnFirstConflict);
                return true;
            }

            catch (Exception ex)
            {
                log.Error("Exception captured while saving report to DB", ex);
                _ProLinkDBEntities = new ProLinkDBContext(new SQLiteConnection(_DBConnectionString));
                return false;
            }
        }

        /// <summary>
        /// Gas family: set-1 density coefficients, K18/K19 per set, and velocity-of-sound factors
        /// K3 and K4.
        /// </summary>
        public bool GDM_AddReport(ItemValueResultCollection report, ItemValueResultCollection DeviceDataReport, ClientNDDADevice device)
        {
            try
            {
                CultureInfo culture = new CultureInfo("en-US");

                _kDVData = new Kdvdata();
                _kDVData.ID = Guid.NewGuid().ToString();
                _kDVData.DateTime = DateTime.UtcNow;
                _kDVData.DeviceModel = device.Identity.DeviceModel;

                _kDVData.ModelCode = Convert.ToString(report["OrionProductCode"].Value, culture);
                _kDVData.CphArtUniqueID = Convert.ToString(report["700HartDevID_700"].Value, culture);
                _kDVData.SensorSerialNumber = Convert.ToString(report["SensorSerialNumber"].Value, culture);
                _kDVData.InstrumentOwner = Convert.ToString(report["InstrumentOwner"].Value);
                _kDVData.Company = Convert.ToString(report["Company"].Value);
                _kDVData.TestName = Convert.ToString(report["TestName"].Value);
                _kDVData.ContactName = Convert.ToString(report["ContactName"].Value);
                _kDVData.Telephone = Convert.ToString(report["Telephone"].Value);
                _kDVData.Note = Convert.ToString(report["Note"].Value);
                _kDVData.KdvrEsult = (Convert.ToInt16(report["DEN_HealthCheckResult"].Value) == 0 ? "Pass" : "Fail");
                _kDVData.Elevation = Convert.ToString(report["Elevation_Knw_Density"].Value, culture);
                _kDVData.FactoryAverageTimePeriodFactoryCalibration = Convert.ToString(report["DEN_FactoryAverageTimePeriod_FactoryCalibration"].Value, culture);
                _kDVData.TimePeriodStabilityFactoryCalibration = Convert.ToString(report["DEN_TimePeriodStability_FactoryCalibration"].Value, culture);
                _kDVData.FactoryAverageTimePeriodUserCalibration = Convert.ToString(report["DEN_FactoryAverageTimePeriod_UserCalibration"].Value, culture);
                _kDVData.TimePeriodStabilityUserCalibration = Convert.ToString(report["DEN_TimePeriodStability_UserCalibration"].Value, culture);
                _kDVData.CorrectedTimePeriodAverageFailurebit0 = Convert.ToString(report["CorrectedTimePeriodSignalOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.TimePeriodAverageFailurebit1 = Convert.ToString(report["1_CorrectedTimeStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.TemperatureAverage = Convert.ToString(report["DEN_TemperatureAverage"].Value, culture);
                _kDVData.TemperatureCheckAverage = Convert.ToString(report["DEN_TemperatureCheckAverage"].Value, culture);
                _kDVData.TemperatureStabilityAverageFailurebit2 = Convert.ToString(report["2_TemperatureStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.DriveGainStabilityAverageFailurebit3 = Convert.ToString(report["3_DriveGainStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.DriveGainAverage = Convert.ToString(report["DEN_DriveGainAverage"].Value, culture);
                _kDVData.DriveGainStability = Convert.ToString(report["DEN_DriveGainStability"].Value, culture);
                // These Gas_ keys are the same ones SGM_AddReport reads for set 1, so both
                // families fill the set-1 density columns from the same key names.
                _kDVData.DensityK0sEt1 = Convert.ToString(report["Gas_K0Set1"].Value, culture);
                _kDVData.DensityK1sEt1 = Convert.ToString(report["Gas_K1Set1"].Value, culture);
                _kDVData.DensityK2sEt1 = Convert.ToString(report["Gas_K2Set1"].Value, culture);
                // K18 for set 1 is required and goes to the set-numbered temperature column, not
                // the plain TemperatureK18 column that FDM_AddReport fills.
                _kDVData.TemperatureK18sEt1 = Convert.ToString(report["GDM_K18Set1"].Value, culture);
                // Set 2 is optional. It is read only when the key is present, and its columns are
                // left unset otherwise.
                if (report.Contains("GDM_K18Set2"))
                {
                    // Runs only after the Contains check has passed, so the indexer cannot fail
                    // here on an absent key.
                    _kDVData.TemperatureK18sEt2 = Convert.ToString(report["GDM_K18Set2"].Value, culture);
                }
                // K19 for set 1 is required, as K18 is. Only the set-2 values are guarded.
                _kDVData.TemperatureK19sEt1 = Convert.ToString(report["GDM_K19Set1"].Value, culture);
                // For example, a report with GDM_K18Set2 but without GDM_K19Set2 saves K18 for
                // both sets and K19 for set 1 only.
                if (report.Contains("GDM_K19Set2"))
                {
                    _kDVData.TemperatureK19sEt2 = Convert.ToString(report["GDM_K19Set2"].Value, culture);
                }
                // The velocity-of-sound factors have no presence check, so both keys must exist or
                // the save fails.
                _kDVData.VelocityK3 = Convert.ToString(report["K3VelocitySoundFactor"].Value, culture);
                _kDVData.VelocityK4 = Convert.ToString(report["K4VelocitySoundFactor"].Value, culture);

                foreach (ItemValueResult value in DeviceDataReport)
                {
                    _KDVDeviceData = new KDVDeviceData();
                    _KDVDeviceData.Name = value.Name;
                    _KDVDeviceData.Value = Convert.ToString(value.Value, culture);
                    _KDVDeviceData.ReportID = _kDVData.ID;
                    _ProLinkDBEntities.KdvDeviceData.InsertOnSubmit(_KDVDeviceData);
                }
                _ProLinkDBEntities.KDVData.InsertOnSubmit(_kDVData);
                _ProLinkDBEntities.SubmitChanges(ConflictMode.FailOnFirstConflict);
                return true;
            }

            catch (Exception ex)
            {
                log.Error("Exception captured while saving report to DB", ex);
                _ProLinkDBEntities = new ProLinkDBContext(new SQLiteConnection(_DBConnectionString));
                return false;
            }
        }

        /// <summary>
        /// Stores density coefficients K0 to K2 for four sets. All twelve keys must be present or
        /// the save fails.
        /// </summary>
        public bool SGM_AddReport(ItemValueResultCollection report, ItemValueResultCollection DeviceDataReport, ClientNDDADevice device)
        {
            // The common fields are read as in FDM_AddReport. This family then adds only density
            // coefficients for four sets.
            try
            {
                CultureInfo culture = new CultureInfo("en-US");

                _kDVData = new Kdvdata();
                _kDVData.ID = Guid.NewGuid().ToString();
                _kDVData.DateTime = DateTime.UtcNow;
                _kDVData.DeviceModel = device.Identity.DeviceModel;

                _kDVData.ModelCode = Convert.ToString(report["OrionProductCode"].Value, culture);
                _kDVData.CphArtUniqueID = Convert.ToString(report["700HartDevID_700"].Value, culture);
                _kDVData.SensorSerialNumber = Convert.ToString(report["SensorSerialNumber"].Value, culture);
                _kDVData.InstrumentOwner = Convert.ToString(report["InstrumentOwner"].Value);
                _kDVData.Company = Convert.ToString(report["Company"].Value);
                _kDVData.TestName = Convert.ToString(report["TestName"].Value);
                _kDVData.ContactName = Convert.ToString(report["ContactName"].Value);
                _kDVData.Telephone = Convert.ToString(report["Telephone"].Value);
                _kDVData.Note = Convert.ToString(report["Note"].Value);
                _kDVData.KdvrEsult = (Convert.ToInt16(report["DEN_HealthCheckResult"].Value) == 0 ? "Pass" : "Fail");
                _kDVData.Elevation = Convert.ToString(report["Elevation_Knw_Density"].Value, culture);
                _kDVData.FactoryAverageTimePeriodFactoryCalibration = Convert.ToString(report["DEN_FactoryAverageTimePeriod_FactoryCalibration"].Value, culture);
                _kDVData.TimePeriodStabilityFactoryCalibration = Convert.ToString(report["DEN_TimePeriodStability_FactoryCalibration"].Value, culture);
                _kDVData.FactoryAverageTimePeriodUserCalibration = Convert.ToString(report["DEN_FactoryAverageTimePeriod_UserCalibration"].Value, culture);
                _kDVData.TimePeriodStabilityUserCalibration = Convert.ToString(report["DEN_TimePeriodStability_UserCalibration"].Value, culture);
                _kDVData.CorrectedTimePeriodAverageFailurebit0 = Convert.ToString(report["CorrectedTimePeriodSignalOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.TimePeriodAverageFailurebit1 = Convert.ToString(report["1_CorrectedTimeStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.TemperatureAverage = Convert.ToString(report["DEN_TemperatureAverage"].Value, culture);
                _kDVData.TemperatureCheckAverage = Convert.ToString(report["DEN_TemperatureCheckAverage"].Value, culture);
                _kDVData.TemperatureStabilityAverageFailurebit2 = Convert.ToString(report["2_TemperatureStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.DriveGainStabilityAverageFailurebit3 = Convert.ToString(report["3_DriveGainStabilityAverageOutofRange"].Value) == "True" ? "Fail" : "Pass";
                _kDVData.DriveGainAverage = Convert.ToString(report["DEN_DriveGainAverage"].Value, culture);
                _kDVData.DriveGainStability = Convert.ToString(report["DEN_DriveGainStability"].Value, culture);
                // Each key Gas_K<n>Set<m> goes to DensityK<n>sEt<m>; for example, Gas_K1Set3 fills
                // DensityK1sEt3.
                _kDVData.DensityK0sEt1 = Convert.ToString(report["Gas_K0Set1"].Value, culture);
                _kDVData.DensityK0sEt2 = Convert.ToString(report["Gas_K0Set2"].Value, culture);
                _kDVData.DensityK0sEt3 = Convert.ToString(report["Gas_K0Set3"].Value, culture);
                _kDVData.DensityK0sEt4 = Convert.ToString(report["Gas_K0Set4"].Value, culture);
                _kDVData.DensityK1sEt1 = Convert.ToString(report["Gas_K1Set1"].Value, culture);
                _kDVData.DensityK1sEt2 = Convert.ToString(report["Gas_K1Set2"].Value, culture);
                _kDVData.DensityK1sEt3 = Convert.ToString(report["Gas_K1Set3"].Value, culture);
                _kDVData.DensityK1sEt4 = Convert.ToString(report["Gas_K1Set4"].Value, culture);
                _kDVData.DensityK2sEt1 = Convert.ToString(report["Gas_K2Set1"].Value, culture);
                _kDVData.DensityK2sEt2 = Convert.ToString(report["Gas_K2Set2"].Value, culture);
                _kDVData.DensityK2sEt3 = Convert.ToString(report["Gas_K2Set3"].Value, culture);
                _kDVData.DensityK2sEt4 = Convert.ToString(report["Gas_K2Set4"].Value, culture);






                // No temperature or velocity coefficients are read for this family. Only the
                // common fields and the twelve density values are stored.
                foreach (ItemValueResult value in DeviceDataReport)
                {
                    _KDVDeviceData = new KDVDeviceData();
                    _KDVDeviceData.Name = value.Name;
                    _KDVDeviceData.Value = Convert.ToString(value.Value, culture);
                    _KDVDeviceData.ReportID = _kDVData.ID;
                    _ProLinkDBEntities.KdvDeviceData.InsertOnSubmit(_KDVDeviceData);
                }
                _ProLinkDBEntities.KDVData.InsertOnSubmit(_kDVData);
                // The report, its twelve density values and all device rows are written together
                // here.
                _ProLinkDBEntities.SubmitChanges(ConflictMode.FailOnFirstConflict);
                return true;
            }

            catch (Exception ex)
            {
                log.Error("Exception captured while saving report to DB", ex);
                _ProLinkDBEntities = new ProLinkDBContext(new SQLiteConnection(_DBConnectionString));
                return false;
            }
        }

        /// <summary>
        /// Returns the device's reports as they are stored now, then converts truncated records so
        /// that the next call finds them. The transmitter serial number is used only by that
        /// conversion, not by the query.
        /// </summary>
        public List<Kdvdata> GetCollection(string DeviceName, string CPHartUniqueID, string sensorSerialNumber, string TransmitterSerialNumber)
        {
            // Stays null if the query throws, because the assignment below then never completes.
            List<Kdvdata> vector = null;
            try
            {


                // ToList runs the query at once, so the list is complete before Convert24BitNumber
                // changes any row. All three filters must match.
                vector = _ProLinkDBEntities.KDVData.Where(r => r.CphArtUniqueID == CPHartUniqueID && r.SensorSerialNumber == sensorSerialNumber && r.DeviceModel.ToString() == DeviceName).ToList<Kdvdata>();
                // The list has already been read before the identifiers are rewritten. Records
                // converted by this call therefore show up only on the next lookup.
                this.Convert24BitNumber(CPHartUniqueID, sensorSerialNumber, DeviceName, TransmitterSerialNumber);
            }
            catch (Exception ex)
            {
                // A failure in either the query or the conversion ends up here. When only the
                // conversion throws, the list already read is still returned.
                log.Error("Failed to get KDV Data Colelction", ex);
            }
            // Returns null on failure, not an empty list; callers must check for null.
            return vector;
        }

        /// <summary>
        /// Uses the same filter as the four-argument overload but skips the conversion step.
        /// Reports stored under truncated identifiers are not found by it until another method has
        /// converted them.
        /// </summary>
        public List<Kdvdata> GetCollection(string DeviceName, string CPHartUniqueID, string sensorSerialNumber)
        {
            List<Kdvdata> vector = null;
            try
            {
                // ToList runs the query immediately, so any database error surfaces inside this
                // try.
                vector = _ProLinkDBEntities.KDVData.Where(r => r.CphArtUniqueID == CPHartUniqueID && r.SensorSerialNumber == sensorSerialNumber && r.DeviceModel.ToString() == DeviceName).ToList<Kdvdata>();
            }
            catch (Exception ex)
            {
                // The error is logged and the initial null is returned.
                log.Error("Failed to get KDV Data Colelction", ex);
            }
            // Returns null on failure, not an empty list.
            return vector;
        }

        /// <summary>
        /// Builds a map from item name to value for every device data row saved with one report.
        /// ReportID must be the GUID string stored as that report's ID.
        /// </summary>
        public Dictionary<string, string> GetDeviceDataCollection(string ReportID)
        {
            Dictionary<string, string> deviceDataCollection = new Dictionary<string, string>();
            try
            {

                // ToList reads every matching row before the loop starts, so the dictionary is
                // filled from a complete result.
                foreach (KDVDeviceData data in _ProLinkDBEntities.KdvDeviceData.Where(r => r.ReportID == ReportID).ToList<KDVDeviceData>())
                {
                    // Indexer assignment means that for a repeated name, the last row read wins
                    // and no exception is thrown.
                    deviceDataCollection[data.Name] = data.Value;
                }
            }
            catch (Exception ex)
            {
                // Rows added before a failure in the loop, such as a null Name, stay in the
                // dictionary, so a partial map can be returned.
                log.Error("Failed to get KDV Data Colelction", ex);
            }
            // An empty dictionary can mean either no rows or a failed query; the failure shows up
            // only in the log.
            return deviceDataCollection;
        }

        /// <summary>
        /// Finds the newest report for one device by unique ID, sensor serial number and model. No
        /// truncated-identifier conversion is done here.
        /// </summary>
        public Kdvdata GetLatestReport(string DeviceName, string cpHartDeviceID, string sensorSerialNumber)
        {
            Kdvdata kdvReport = null;
            try
            {

                // Newest report first by saved time, or null when none match or the query fails.
                kdvReport = _ProLinkDBEntities.KDVData.Where(r => r.CphArtUniqueID == cpHartDeviceID && r.SensorSerialNumber == sensorSerialNumber && r.DeviceModel.ToString() == DeviceName).OrderByDescending(r => r.DateTime).FirstOrDefault();
            }
            catch (Exception ex)
            {
                log.Error("Failed to get KDV Latest Report", ex);
            }
            return kdvReport;
        }


        /// <summary>
        /// Only the saved time and the model string are compared. Unique ID and serial number play
        /// no part in the match.
        /// </summary>
        public Kdvdata GetReport(DateTime dateTime, string DeviceName)
        {
            Kdvdata kdvReport = null;
            try
            {
                // Loads the whole table and compares timestamps as general date/time strings in
                // the current culture, so values that differ only below a second are treated as
                // equal. When several records match, the last one enumerated wins.
                _ProLinkDBEntities.KDVData.ToList<Kdvdata>().ForEach(x =>
                {
                    // DeviceModel is compared through ToString(), so DeviceName must match that
                    // string form exactly.
                    if ((x.DateTime.ToString("G") == dateTime.ToString("G")) && (x.DeviceModel.ToString() == DeviceName))
                    {
                        // The dateTime argument is compared as given, with no time-zone
                        // conversion. It must be in the same form as the stored UTC value, such as
                        // one taken from a report returned by another lookup.
                        kdvReport = x;
                    }
                });
            }
            catch (Exception ex)
            {
                // The error is logged and null is returned, which looks the same to the caller as
                // no match.
                log.Error("Failed to get KDV  Report", ex);
            }
            return kdvReport;
        }

        /// <summary>
        /// Appends one row per stored report to the caller's table and returns that same table.
        /// Each row holds the saved time, the test name and the Pass or Fail result, so the table
        /// must already have at least three columns that accept those types.
        /// </summary>
        public DataTable GetData(DataTable table, string deviceName, string CPHartID, string SensorSerialNumber)
        {
            try
            {
                // Uses the three-argument lookup, so reports stored under truncated identifiers
                // are neither converted nor shown here.
                List<Kdvdata> vector = this.GetCollection(deviceName, CPHartID, SensorSerialNumber);
                // A null list from a failed query, or an empty one, leaves the table unchanged.
                if ((vector != null) && (vector.Count > 0))
                {
                    // Reverses the stored order. No ORDER BY is applied, so the row order depends
                    // on what the database returns.
                    vector.Reverse();
                    foreach (Kdvdata data in vector)
                    {

                        // ToUniversalTime treats a value whose Kind is Local or Unspecified as
                        // local time and shifts it, even though it was saved with DateTime.UtcNow.
                        table.Rows.Add(new object[] { data.DateTime.ToUniversalTime(), data.TestName, data.KdvrEsult });
                    }
                }
            }
            catch (Exception ex)
            {
                // If Rows.Add throws, for example because the table has fewer than three columns,
                // the rows already added stay and the partly filled table is returned.
                log.Error("Failed to get KDV Data", ex);
            }
            return table;
        }


        /// <summary>
        /// Answers whether any report exists for the device, converting truncated records first. It
        /// returns true as soon as the query finds at least one.
        /// </summary>
        public bool ISKDVDataExist(string deviceName, string CPHartDeviceID, string sensorSerialNumber, string TransmitterSerialNumber)
        {
            bool exist = false;
            try
            {
                // Converting before the query lets reports saved under truncated identifiers count
                // as existing on the first check.
                this.Convert24BitNumber(CPHartDeviceID, sensorSerialNumber, deviceName, TransmitterSerialNumber);
                // Runs after the conversion, so it sees the full identifiers just written back to
                // converted reports.
                List<Kdvdata> source = _ProLinkDBEntities.KDVData.Where(p => p.CphArtUniqueID == CPHartDeviceID && p.SensorSerialNumber == sensorSerialNumber && p.DeviceModel.ToString() == deviceName).ToList();
                if (source != null && source.Count > 0)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                // Any failure, including one from the conversion, is reported as "no data" and is
                // not logged.
                return false;
            }
            // Reached only when no report matched. The flag still holds its initial false.
            return exist;
        }

        /// <summary>
        /// Returns the first device data row with the given report ID and item name, or null.
        /// Convert24BitNumber edits the row this returns; because the row comes from the shared
        /// context, the edit is written by the next SubmitChanges.
        /// </summary>
        public KDVDeviceData GetKDVDeviceData(string reportId, string itemName)
        {
            try
            {
                return _ProLinkDBEntities.KdvDeviceData.Where(d => d.ReportID == reportId && d.Name == itemName).FirstOrDefault();
            }
            catch (Exception ex)
            {
                // The error is logged and null is returned below.
                log.Error("Exception Captured", ex);
            }
            // Null means either that no row matched or that the query threw.
            return null;
        }
        /// <summary>
        /// Convert 32-Bit number to 24-bit number
        /// </summary>
        public void Convert24BitNumber(string CPHartUniqueID, string sensorSerialNumber, string DeviceModel, string TransmitterSerialNumber)
        {
            string ConvertCPId, ConvertSSN, ConvertTSN;
            // Starts empty and is replaced by the query result only when the conversion condition
            // below holds.
            List<Kdvdata> kdvDataCollection = new List<Kdvdata>();

            uint CPId;
            // TryParse leaves 0 on failure. Text that is not a whole number from 0 to 4294967295,
            // such as -5 or 12a, therefore counts as 0 here.
            uint.TryParse(CPHartUniqueID, out CPId);
            uint SSN;
            uint.TryParse(sensorSerialNumber, out SSN);

            uint TSN;
            uint.TryParse(TransmitterSerialNumber, out TSN);

            // Converts only when at least one identifier uses its top byte; a value that fits in
            // 24 bits would be stored the same either way, so there is nothing to find. An input
            // that does not parse as uint becomes 0 here and never starts the conversion on its
            // own.
            if ((CPId & 0xFF000000) > 0 || (SSN & 0xFF000000) > 0 || (TSN & 0xFF000000) > 0)
            {
                // Each identifier is cut to its low 24 bits. A unique ID of 33554437 (0x02000005)
                // becomes "5", while a value that already fits, such as 500, stays "500". An input
                // that did not parse becomes "0", so only reports stored with "0" can match on it.
                ConvertCPId = GetConvert24BitNum(CPId);
                ConvertSSN = GetConvert24BitNum(SSN);
                ConvertTSN = GetConvert24BitNum(TSN);

                KDVDeviceData device = null;
                // Finds older reports saved under the truncated identifiers. The transmitter
                // serial number is not part of this match; it is written back later through the
                // device data row.
                kdvDataCollection = _ProLinkDBEntities.KDVData.Where(r => r.CphArtUniqueID == ConvertCPId && r.SensorSerialNumber == ConvertSSN && r.DeviceModel.ToString() == DeviceModel).ToList<Kdvdata>();
                // An empty result means no report was stored under the truncated identifiers, and
                // nothing is changed.
                if (kdvDataCollection.Count > 0)
                {
                    // The reports were already loaded by ToList, so submitting inside the loop
                    // does not disturb the enumeration.
                    foreach (var item in kdvDataCollection)
                    {
                        try
                        {
                            // The transmitter serial number is stored as a device data row, not as
                            // a report column. The "_Int32" name is tried first and the plain name
                            // is the fallback; without either row the report is left as it is.
                            device = GetKDVDeviceData(item.ID, "FinalAssemblyNumber_Int32");
                            if (device == null)
                                device = GetKDVDeviceData(item.ID, "FinalAssemblyNumber");

                            if (device != null)
                            {
                                // Puts the full 32-bit identifiers back on the report and the
                                // device data row, so the lookups by the untruncated values that
                                // follow will find it.
                                item.CphArtUniqueID = CPHartUniqueID;
                                // The values written are the caller's strings as given, not the
                                // parsed numbers. That text is what later queries must match.
                                item.SensorSerialNumber = sensorSerialNumber;
                                // device.Value is set to the transmitter serial number text even
                                // if that text did not parse as a number.
                                device.Value = TransmitterSerialNumber;
                                // Submits once per report, so a failure on one report is logged
                                // and the loop goes on with the next; reports already submitted
                                // keep their new values.
                                _ProLinkDBEntities.SubmitChanges();
                            }
                        }
                        catch (Exception ec)
                        {
                            // Only the exception message is logged, without the stack trace.
                            log.Error("Exception captured in KDVDataContext::  Convert24BitNumber(): " + ec.Message);
                        }
                    }
                }
            }
        }
   
        /// <summary>
        /// Returns the masked value as decimal text, in the form the report columns store
        /// identifiers.
        /// </summary>
        string GetConvert24BitNum(uint number)
        {
            string num24Bit = string.Empty;
            // Keeps only the low 24 bits, so a stored truncated identifier can be matched against
            // the full value read from the device. Example: 16777316 (0x01000064) becomes "100".
            num24Bit = (number & 0x00FFFFFF).ToString();
            // The result is never empty: even an input of 0 yields "0".
            return num24Bit;
        }
    }
}
