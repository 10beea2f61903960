/*
 * Reads a device audit log text file and turns its lines into AuditLogTable rows for the
 * MCConfigTool view. ParseAuditLogData splits each line on spaces and tracks the previous and
 * current device UID, tag and time zone from line to line. When one of them changes it sets
 * IsTagChanged, and ProcessData then builds a merged details row in place of a parameter row.
 * Lines of seven or eight tokens become parameter-change rows. After the whole file is read, the
 * list is reversed and the view is asked to refresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NLog;
using ProLink.Core.Client;

namespace ProLink.Controls
{
    /// <summary>
    /// View model of the MCConfig tool page. Parses the audit log of the device.
    /// </summary>
    internal class MCConfigToolViewModel : BaseModel
    {
        #region Variable(s)

        // <summary>
        // Instance of the device
        // </summary>
        public ClientNDDADevice Device;

        // <summary>
        // Instance of the MCConfig tool view
        // </summary>
        public MCConfigTool View;

        /// <summary>
        /// Rows are added in file order, then reversed once the file is fully read, so the list
        /// ends with the last lines of the file first.
        /// </summary>
        private List<AuditLogTable> _lstConfigLog;

        public Dictionary<string, AuditLogTable> MCConfigParsedValues;

        private bool _IsSort;

        // <summary>
        // get instance of log.
        // </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public bool IsWidgetActive = true;

        #endregion

        #region Properties

        public List<AuditLogTable> lstConfigLog
        {
            get { return _lstConfigLog; }
            set { _lstConfigLog = value; }
        }

        /// <summary>
        /// Set when the UID, tag or time zone differs from its previous value; cleared once a row
        /// is added, or when the rebuilt details text equals LastDetails.
        /// </summary>
        public bool IsTagChanged { get; set; }

        /// <summary>
        /// Details text of the last merged row; ParseAuditLogData compares a newly built text with
        /// it so the same merged row is not emitted twice.
        /// </summary>
        public string LastDetails { get; set; }

        public string CurrentDetails { get; set; }

        public string LastDeviceUID { get; set; }

        public string LastDeviceTag { get; set; }

        public string LastTimeZone { get; set; }

        public string CurrentDeviceUID { get; set; }

        public string CurrentDeviceTag { get; set; }

        public string CurrentTimeZone { get; set; }

        public bool IsSort
        {
            get { return _IsSort; }
            set
            {
                _IsSort = value;
                OnPropertyChanged("IsSort");
            }
        }

        #endregion

        #region Constructor(s)

        public MCConfigToolViewModel(ClientNDDADevice _Device, MCConfigTool _MCConfigView)
        {
            Device = _Device;
            View = _MCConfigView;
            MCConfigParsedValues = new Dictionary<string, AuditLogTable>();
            _lstConfigLog = new List<AuditLogTable>();
        }

        #endregion

        #region Method(s)

        // <summary>
        // Reads the audit log file and fills the configuration log list.
        // </summary>
        internal void ParseAuditLogData(string _Filepath)
        {
            // FileShare.ReadWrite lets the file be opened even while another handle still has it
            // open for writing.
            using (var fileStream = new FileStream(_Filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // ISO-8859-1 maps every byte to exactly one character, so no byte in the log can
                // fail to decode.
                using (var reader = new StreamReader(fileStream, Encoding.GetEncoding("iso-8859-1")))
                {
                    while (reader.Peek() != -1)
                    {
                        string line = reader.ReadLine();
                        // RemoveEmptyEntries collapses runs of spaces, so token positions depend
                        // only on word order; for example "A   B" yields two items.
                        string[] items = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                        // A blank line, or one made only of spaces, yields no items and is
                        // skipped.
                        if (items.Count() == 0 || string.IsNullOrEmpty(line))
                        {
                            continue;
                        }

                        // Device UID
                        int uidIndex = Array.FindIndex(items, item => item.Contains("UID"));
                        // The value is the token after the label, or, when that token is a lone
                        // ":", the colon is joined to the label and the next token is the value;
                        // items "UID", ":", "42" give "UID: 42".
                        if (uidIndex != -1 && items.Count() > 2)
                        {
                            LastDeviceUID = CurrentDeviceUID;
                            CurrentDeviceUID = items[uidIndex + 1] != ":"
                                ? items[uidIndex] + " " + items[uidIndex + 1]
                                : items[uidIndex] + items[uidIndex + 1] + " " + items[uidIndex + 2];

                            // A change is flagged only when both the old and new values are known,
                            // so the first UID seen does not produce a merged row.
                            if (LastDeviceUID != null && CurrentDeviceUID != null && CurrentDeviceUID != LastDeviceUID)
                            {
                                IsTagChanged = true;
                            }
                        }

                        // Device tag
                        int tagIndex = -1;
                        // Takes the first token containing "Tag:" and skips tokens that also
                        // contain "SYS".
                        for (int index = 0; index < items.Length; index++)
                        {
                            if (items[index].Contains("Tag:") && !items[index].Contains("SYS"))
                            {
                                tagIndex = index;
                                break;
                            }
                        }

                        if (tagIndex != -1 && tagIndex + 1 < items.Length)
                        {
                            LastDeviceTag = CurrentDeviceTag;
                            // The five leading spaces indent the tag inside the details text, in
                            // the same way as the time zone below.
                            CurrentDeviceTag = items[tagIndex + 1] != ":"
                                ? "     " + items[tagIndex] + " " + items[tagIndex + 1]
                                : "     " + items[tagIndex] + items[tagIndex + 1] + " " + items[tagIndex + 2];

                            // For device type code 76, a tag equal to the current UID text is
                            // blanked.
                            if (Device.Identity.DeviceTypeCode == 76 && CurrentDeviceTag == CurrentDeviceUID)
                            {
                                CurrentDeviceTag = string.Empty;
                            }

                            if (LastDeviceTag != null && CurrentDeviceTag != null && CurrentDeviceTag != LastDeviceTag)
                            {
                                IsTagChanged = true;
                            }
                        }

                        // Time zone
                        int zoneIndex = Array.IndexOf(items, "Zone:");
                        // Needs more than eight tokens. Type codes 76 and 79 take the two tokens
                        // after "Zone:"; other devices take fixed token 9. Token 10, when present,
                        // is appended with no space.
                        if (zoneIndex != -1 && items.Count() > 8)
                        {
                            string zoneSuffix = items.Count() > 10 ? items[10] : string.Empty;
                            LastTimeZone = CurrentTimeZone;

                            if (Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79)
                            {
                                CurrentTimeZone = "     " + Device.ResourceProvider.GetString("TimeZone") + ": " + items[zoneIndex + 1] + " " + items[zoneIndex + 2] + zoneSuffix;
                            }
                            else
                            {
                                CurrentTimeZone = "     " + Device.ResourceProvider.GetString("TimeZone") + ": " + items[9] + zoneSuffix;
                            }

                            if (LastTimeZone != null && CurrentTimeZone != null && CurrentTimeZone != LastTimeZone)
                            {
                                IsTagChanged = true;
                            }
                        }

                        if (LastDetails != null)
                        {
                            // Built from the Last values in the same format ProcessData uses. If
                            // it matches LastDetails, the change flag is cleared so an identical
                            // merged row is not added again.
                            CurrentDetails = string.Format(" New Value(s) appear below: {0}, {1} and {2}", LastDeviceUID, LastDeviceTag, LastTimeZone);
                            if (LastDetails.Equals(CurrentDetails))
                            {
                                IsTagChanged = false;
                            }
                        }

                        // While IsTagChanged is set, ProcessData returns a merged row instead of
                        // this line's own parameter row, even for a seven- or eight-token line.
                        if (items.Count() == 7 || items.Count() == 8 || IsTagChanged)
                        {
                            AuditLogTable logEntry = ProcessData(items);
                            if (logEntry != null)
                            {
                                lstConfigLog.Add(logEntry);
                                IsTagChanged = false;
                            }
                        }
                    }
                }
            }

            // Runs once after the whole file is read; UpdateDataSource then lets the view show the
            // rows.
            lstConfigLog.Reverse();
            View.UpdateDataSource();
        }

        // <summary>
        // Creates a log entry from the items of one line of the audit log.
        // </summary>
        public AuditLogTable ProcessData(string[] itemArray)
        {
            // If building the row throws, the error is logged and the partly filled entry is still
            // returned, so fields not yet set stay null.
            AuditLogTable logEntry = new AuditLogTable();
            try
            {
                if (IsTagChanged)
                {
                    logEntry.Address = string.Empty;
                    logEntry.Name = string.Empty;
                    logEntry.NewValue = string.Empty;
                    logEntry.OldValue = string.Empty;
                    logEntry.Unit = string.Empty;
                    // The merged row is stamped with the current local time, not with a time taken
                    // from the log.
                    logEntry.DateTime = DateTime.Now;
                    logEntry.Host = string.Empty;
                    // Uses the Last values, which are the values before the change that triggered
                    // this row, matching the text ParseAuditLogData compares against.
                    logEntry.Details = string.Format(" New Value(s) appear below: {0}, {1} and {2}", LastDeviceUID, LastDeviceTag, LastTimeZone);
                    LastDetails = logEntry.Details;
                    logEntry.IsMerged = true;
                }
                else
                {
                    // Seven tokens are read as address, name, old value, new value, date, time and
                    // host, with no unit. Note that the old value is token 2 and the new value is
                    // token 3.
                    if (itemArray.Count() == 7)
                    {
                        logEntry.Address = itemArray[0];
                        logEntry.Name = itemArray[1];
                        logEntry.NewValue = itemArray[3];
                        logEntry.OldValue = itemArray[2];
                        logEntry.Unit = string.Empty;
                        string dateTimeText = string.Format("{0} {1}", itemArray[4], itemArray[5]);
                        // Removes any NUL-plus-hyphen sequence before parsing. Convert.ToDateTime
                        // uses the current culture and throws on unparsable text, which the catch
                        // below logs.
                        dateTimeText = dateTimeText.Replace("\0-", string.Empty);
                        logEntry.DateTime = Convert.ToDateTime(dateTimeText);
                        logEntry.Host = itemArray[6];
                        logEntry.Details = string.Empty;
                        logEntry.IsMerged = false;
                    }

                    // Eight tokens add a unit at index 4, which shifts the date, time and host one
                    // position to the right.
                    if (itemArray.Count() == 8)
                    {
                        logEntry.Address = itemArray[0];
                        logEntry.Name = itemArray[1];
                        logEntry.NewValue = itemArray[3];
                        logEntry.OldValue = itemArray[2];
                        logEntry.Unit = itemArray[4];
                        string dateTimeText = string.Format("{0} {1}", itemArray[5], itemArray[6]);
                        dateTimeText = dateTimeText.Replace("\0-", string.Empty);
                        logEntry.DateTime = Convert.ToDateTime(dateTimeText);
                        logEntry.Host = itemArray[7];
                        logEntry.Details = string.Empty;
                        logEntry.IsMerged = false;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Error while Proccessing SMV long term data:MCSMVHistoryViewModel- {0}", ex));
            }
            return logEntry;
        }

        #endregion
    }

    /// <summary>
    /// One row of the audit log.
    /// </summary>
    internal class AuditLogTable
    {
        public string Address { get; set; }

        public string Name { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }

        public string Unit { get; set; }

        public DateTime DateTime { get; set; }

        public string Host { get; set; }

        public string Details { get; set; }

        /// <summary>
        /// True only for details rows, whose other text fields are empty strings.
        /// </summary>
        public bool IsMerged { get; set; }

        public AuditLogTable()
        {
        }
    }
}
