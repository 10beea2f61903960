using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Copies meter verification runs from the transmitter's run log into the local database. The
    /// log holds one run per slot; a slot is selected by writing its index (FCFVDatalog_Index) and
    /// then read through the FCFVDatalog_ items. A run already stored for this core processor and
    /// sensor (same run number) is not stored again; IsReportExists tells the callers so, and they
    /// stop walking the log there.
    /// </summary>
    public class MVHistoryDataLog
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private readonly ClientNDDADevice _device;
        private readonly MeterVerificationContext _dbContext;
        private readonly MVDeviceData _deviceData;

        /// <summary>The items of one logged run of transmitters before Gen5: bit 7 of the status is the fail flag.</summary>
        private static readonly string[] DataLogItems =
        {
            MVNDDANames.FCFVDatalog_RunNumber, MVNDDANames.FCFVDatalog_TimeInitiated, MVNDDANames.FCFVDatalog_Status,
            MVNDDANames.FCFVDatalog_LPONormalizedData, MVNDDANames.FCFVDatalog_RPONormalizedData
        };

        /// <summary>The items of one logged run of Gen5 transmitters: the run fails when a stiffness is out of limits.</summary>
        private static readonly string[] Gen5DataLogItems =
        {
            MVNDDANames.FCFVDatalog_RunNumber, MVNDDANames.FCFVDatalog_TimeInitiated, "FCFVDatalog_AbortCode", "FCFVDatalog_StateAtAbort",
            "FCFVDatalog_StiffnessOutOfLimitsLPO", "FCFVDatalog_StiffnessOutOfLimitsRPO",
            MVNDDANames.FCFVDatalog_LPONormalizedData, MVNDDANames.FCFVDatalog_RPONormalizedData
        };

        public MVHistoryDataLog(ClientNDDADevice device, ref MeterVerificationContext dbContext)
        {
            _device = device;
            if (dbContext == null)
                dbContext = new MeterVerificationContext();
            _dbContext = dbContext;
            _deviceData = new MVDeviceData(device);
        }

        /// <summary>Run number of the slot read last.</summary>
        public int RunNumber { get; private set; }

        /// <summary>Highest run number the database holds for this core processor and sensor.</summary>
        public int OnlineMaxRunNumber { get; private set; }

        /// <summary>True when the slot read last was already in the database.</summary>
        public bool IsReportExists { get; private set; }

        public StatusCode SetDataLogIndex(int index)
        {
            return _device.Write(MVNDDANames.FCFVDatalog_Index, index);
        }

        /// <summary>
        /// The same selection for HART transmitters, whose log index is also reached through the
        /// Modbus map: the index is written as a 16-bit register value.
        /// </summary>
        public StatusCode SetDataLogIndexModbus(int index)
        {
            return _device.Write(MVNDDANames.FCFVDatalog_Index, (ushort)index);
        }

        public StatusCode SetFCFVerificationDataSetIndex(int index)
        {
            return _device.Write(MVNDDANames.FCFVerificationDataSetIndex, index);
        }

        /// <summary>Reads the selected slot of a transmitter before Gen5 and stores it when it is new.</summary>
        public MVReport SyncData()
        {
            return Sync(DataLogItems, values =>
            {
                int status = Convert.ToInt32(values[MVNDDANames.FCFVDatalog_Status].Value, CultureInfo.InvariantCulture);
                return new Dictionary<string, string>
                {
                    { "AbortCode", (status & 15).ToString() },
                    { "AbortStatus", ((status >> 4) & 7).ToString() },
                    { "MVState", (!((status & 128) == 128)).ToString() }
                };
            });
        }

        /// <summary>Reads the selected slot of a Gen5 transmitter and stores it when it is new.</summary>
        public MVReport SyncGen5Data()
        {
            return Sync(Gen5DataLogItems, values =>
            {
                int lpo = Convert.ToInt32(values["FCFVDatalog_StiffnessOutOfLimitsLPO"].Value, CultureInfo.InvariantCulture);
                int rpo = Convert.ToInt32(values["FCFVDatalog_StiffnessOutOfLimitsRPO"].Value, CultureInfo.InvariantCulture);
                return new Dictionary<string, string>
                {
                    { "AbortCode", Convert.ToString(values["FCFVDatalog_AbortCode"].Value, CultureInfo.InvariantCulture) },
                    { "AbortStatus", Convert.ToString(values["FCFVDatalog_StateAtAbort"].Value, CultureInfo.InvariantCulture) },
                    { "MVState", ((lpo + rpo) <= 0).ToString() }
                };
            });
        }

        /// <summary>
        /// Reads the run that the device has just finished (the slot selected before) without
        /// storing it; the caller stores each value with its report.
        /// </summary>
        public ItemValueResultCollection SyncLiveData()
        {
            string[] names = (_device.IsGen5Device || _device.IsFRPDevice) ? Gen5DataLogItems : DataLogItems;
            ItemValueResultCollection values = Read(names);
            if (values != null && values.Contains(MVNDDANames.FCFVDatalog_RunNumber) && values[MVNDDANames.FCFVDatalog_RunNumber].Value != null)
                RunNumber = Convert.ToInt32(values[MVNDDANames.FCFVDatalog_RunNumber].Value, CultureInfo.InvariantCulture);
            return values;
        }

        private MVReport Sync(string[] names, Func<ItemValueResultCollection, Dictionary<string, string>> results)
        {
            IsReportExists = false;
            MVReport report = new MVReport { RunNumber = 0 };
            ItemValueResultCollection values = Read(names);
            if (values == null || !values.Contains(MVNDDANames.FCFVDatalog_RunNumber) || values[MVNDDANames.FCFVDatalog_RunNumber].Value == null)
                return report;

            RunNumber = Convert.ToInt32(values[MVNDDANames.FCFVDatalog_RunNumber].Value, CultureInfo.InvariantCulture);
            OnlineMaxRunNumber = _dbContext.GetOnlineMaxRunNumber(_deviceData.CPHartDeviceID, _deviceData.SensorSerialNumber, _device.DeviceName);
            report.RunNumber = RunNumber;
            // Run number 0 is an empty slot: nothing to store.
            if (RunNumber == 0)
                return report;

            MVReport stored = _dbContext.GetReport(_deviceData.CPHartDeviceID, _deviceData.SensorSerialNumber, RunNumber);
            if (stored != null)
            {
                IsReportExists = true;
                return stored;
            }

            Dictionary<string, string> derived = results(values);
            report.ID = Guid.NewGuid().ToString();
            report.CPHartUniqueID = _deviceData.CPHartDeviceID;
            report.SensorSerialNumber = _deviceData.SensorSerialNumber;
            report.Result = Convert.ToBoolean(derived["MVState"]);
            report.IsOffline = false;
            report.SourceType = (int)MeterVerificationFileType.SensorFile;
            long initiated;
            report.DateTime = long.TryParse(Convert.ToString(values[MVNDDANames.FCFVDatalog_TimeInitiated].Value, CultureInfo.InvariantCulture), out initiated)
                ? DateTimeOffset.FromUnixTimeSeconds(initiated).UtcDateTime
                : DateTime.UtcNow;
            _dbContext.AddReport(report);
            report = _dbContext.Report ?? report;

            _dbContext.AddDeviceInfo(new MVDeviceInfo
            {
                ReportID = report.ID,
                TransmitterModel = _device.DeviceName,
                Tag = _device.Identity.DeviceTag
            });
            foreach (ItemValueResult value in values)
            {
                if (value != null && value.Value != null)
                    AddData(report, value.Name, Convert.ToString(value.Value, CultureInfo.InvariantCulture));
            }
            foreach (KeyValuePair<string, string> value in derived)
                AddData(report, value.Key, value.Value);
            _dbContext.Save();
            return report;
        }

        private void AddData(MVReport report, string name, string value)
        {
            _dbContext.AddDeviceData(new MVData { Name = name, Value = value, ReportID = report.ID, MVReport = report });
        }

        /// <summary>Reads those of the named items that the device defines; null when the read fails.</summary>
        private ItemValueResultCollection Read(IEnumerable<string> names)
        {
            ItemCollection items = new ItemCollection();
            foreach (string name in names.Where(n => _device.NDDADeviceConfiguration.GetDataItemTag(n) != null))
                items.Add(new Item(name));
            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnostics;
            StatusCode status = _device.Read(new OperationContext(), items, out values, out diagnostics);
            if (!StatusCode.IsGood(status))
            {
                log.Error("Reading the meter verification run log failed: " + status);
                return null;
            }
            return values;
        }
    }
}
