/*
 * Builds the list of earlier meter verification reports for a connected device, keeping only
 * non-calibration runs whose abort code is "0". The constructor fills dataSets at once through
 * CollectAllReport, which queries the database by device identifiers, shifts each report timestamp
 * and then filters. Gen5 and FRP devices use the time zone and daylight saving flag read from the
 * device; other devices use the local system time zone.
 */
using ProLink.DataEntityLibrary;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class MVPreviousReportInfoViewModel
    {
        private readonly global::ProLink.Core.Client.ClientNDDADevice _Device;
        private readonly MVDeviceData _DeviceInfo;
        private readonly MeterVerificationContext _dbContext = null;
        /// <summary>
        /// Filled by CollectAllReport, newest ROWID first; stays empty when no device is given.
        /// </summary>
        internal List<ReportDataSets> dataSets = new List<ReportDataSets>();

        public MVPreviousReportInfoViewModel(ClientNDDADevice device, MeterVerificationContext dbContext, MVDeviceData deviceData)
        {
            _Device = device;
            _dbContext = dbContext;
            _DeviceInfo = deviceData;

            // With no device there is nothing to read identifiers from, so collection is skipped.
            if (_Device == null)
                return;

            CollectAllReport();
        }

        public void CollectAllReport()
        {
            List<MVReport> reportCollection = null;
            string FinalAssemblyNumber = _Device.ReadValue<string>("FinalAssemblyNumber");
            string CoreProcessorFinalAssemblyNumber = _Device.ReadValue<string>("CoreProcessorFinalAssemblyNumber");

            bool isFactoryZero = _Device.IsFeatureEnabled("IsMeasurementConfidence");

            if (_Device.IsGen5Device || _Device.IsFRPDevice)
            {
                float timeZone = _Device.ReadValue<float>("TimeZoneUnits");
                // Turned into 0 or 1 so it can be added directly as an hour offset.
                int daylightSettings = _Device.ReadValue<Boolean>("DayLightSavingsTime") ? 1 : 0;

                reportCollection = _dbContext.GetReportCollectionCPID(_DeviceInfo.CPHartDeviceID, _DeviceInfo.SensorSerialNumber, _Device.DeviceName, FinalAssemblyNumber, CoreProcessorFinalAssemblyNumber, isFactoryZero);
                reportCollection = ConvertToDeviceTimeZone(reportCollection, timeZone, daylightSettings);
            }
            else
            {
                reportCollection = _dbContext.GetReportCollection(_DeviceInfo.CPHartDeviceID, _DeviceInfo.SensorSerialNumber, _Device.DeviceName, FinalAssemblyNumber, CoreProcessorFinalAssemblyNumber, isFactoryZero);
                reportCollection = ConvertToSystemTimeZone(reportCollection);
            }
            
            if (reportCollection.Count < 0)
                return;

            // Descending ROWID puts the most recent reports first in dataSets.
            foreach (MVReport mvReport in reportCollection.OrderByDescending(x => x.ROWID))
            {
                // Calibration-sourced reports are excluded from the previous-report list.
                if (mvReport.SourceType != (int)MVReportSourceType.Calibration)
                {
                    MVData abortCode = _dbContext.GetMVData(mvReport, "AbortCode");
                    // A report is listed only when its AbortCode value exists and equals "0"; a
                    // missing value also excludes it.
                    if (abortCode != null && abortCode.Value == "0")
                    {
                        ReportDataSets dataset = new ReportDataSets();
                        dataset.Report = mvReport;
                        dataset.TestInfo = _dbContext.GetTestInfo(mvReport);
                        if (!dataSets.Contains(dataset))
                            dataSets.Add(dataset);
                    }
                }
            }


        }

        /// <summary>
        /// Convert UTC Time to Device Time Zone
        /// </summary>
        public List<MVReport> ConvertToDeviceTimeZone(List<MVReport> reportCollection, float currentZone, int daylightSettings)
        {
            List<MVReport> convertedCollection = new List<MVReport>();
            if (reportCollection.Count > 0)
            {
                foreach (MVReport report in reportCollection)
                {
                    // Stored timestamps are treated as UTC and shifted by whole offsets, not by
                    // time zone rules.
                    DateTime ReportDate = Convert.ToDateTime(report.DateTime);
                    // Example: stored 10:00, zone -6, daylight flag 1 gives 10 - 6 + 1 = 05:00.
                    DateTime CalDatetime = ReportDate.AddHours(currentZone).AddHours(daylightSettings);
                    report.DateTime = CalDatetime;
                    convertedCollection.Add(report);
                }
            }
            return convertedCollection;
        }


        public List<MVReport> ConvertToSystemTimeZone(List<MVReport> reportCollection)
        {
            List<MVReport> convertedCollection = new List<MVReport>();
            if (reportCollection.Count > 0)
            {
                foreach (MVReport report in reportCollection)
                {
                    // Marking the value Unspecified lets ConvertTimeFromUtc accept it as UTC and
                    // convert it with the machine's local time zone rules, daylight saving
                    // included.
                    DateTime FinalDateTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(Convert.ToDateTime(report.DateTime), DateTimeKind.Unspecified), TimeZoneInfo.Local);
                    report.DateTime = FinalDateTime;
                    convertedCollection.Add(report);
                }
            }

            return convertedCollection;
        }
    }
}
