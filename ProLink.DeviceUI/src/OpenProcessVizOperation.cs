/*
 * Exports a device's trend history to a tab-separated file and opens or reuses the ProcessViz
 * viewer. Execute checks storage and instance limits, then either brings a running instance listed
 * in Settings.ini to the front through IsInstanceWithData or starts the executable maximized.
 * SMVBufferTransfer reads identity items once, then walks trend blocks from the current hour index
 * down to zero. It writes a block index before reading each block and hands the decoded points to
 * AppendLatestValues, which takes its state text from FlowMultiphaseValueString. OpenProcessViz
 * passes a file path to a running or new viewer through PipeClient.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class OpenProcessVizOperation : OperationBase
    {
        private readonly Logger _Log = LogManager.GetCurrentClassLogger();

        public OpenProcessVizOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        { }

        /// <summary>
        /// Returns false only when the user declines at the storage warning or the instance
        /// restriction fails; every other path, including a launch, returns true.
        /// </summary>
        public override bool Execute()
        {
            var vizStorage = ProcessVizRestrictions.GetStorageInformation();
            // A storage figure below 500 only warns: answering Yes continues, and No cancels the
            // operation with false.
            if (vizStorage < 500)
            {
                if (ProlinkMessageBox.Show(string.Format(_DeviceWidget.Context.ResourceProvider.GetString("MemoryLimitExceed"), vizStorage), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Error) == MessageBoxResults.No)
                {
                    return false;
                }
            }

            // A failed instance restriction blocks the launch outright, with no option to
            // continue.
            if (!ProcessVizRestrictions.InstanceRestriction())
            {
                ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("InstanceRestrict"), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }

            if (_DeviceWidget.Context == null || _DeviceWidget.Context.Device == null || _DeviceWidget.Context.ResourceProvider == null)
            {
                _Log.Error("OpenProcessVizOperation :: Execute() : Context or Context.Device is Null");
                return true;
            }

            string processVizPath = ProLinkPath.ProcessVizPath;

            // When the executable is missing the user is told, yet the method still returns true.
            if (!File.Exists(processVizPath))
            {
                ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("ProcessVizUnavailable"), "ProLinkIII", MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                return true;
            }

            // A running instance whose entry qualifies is reused by bringing its window forward,
            // and only otherwise is a new process started. Disposing the Process object right
            // after Start does not end the launched program.
            if (!IsInstanceWithData(processVizPath))
            {
                using (var viz = new Process())
                {
                    viz.StartInfo.FileName = processVizPath;
                    viz.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                    viz.Start();
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true after bringing forward a running ProcessViz recorded in the Settings.ini
        /// beside the executable. Each entry of the Instances list names a key before its first
        /// comma, and the value stored under that key carries a process ID as its second comma
        /// field. Entries whose process still exists are kept, and one of them that contains
        /// neither "*" nor ".dvp" is brought to the front.
        /// </summary>
        public bool IsInstanceWithData(string processVizPath)
        {
            Int32 PID = 0;
            // Replace acts on the whole path string, so a path ending in \ProcessViz.exe becomes
            // the same folder ending in \Settings.ini.
            var settingsPath = processVizPath.Replace("ProcessViz.exe", "Settings.ini");

            var processId = new List<string>();

            var instances = ApplicationSettings.ReadValue("Instances", settingsPath);
            instances.Reverse();

            foreach (var i in instances)
            {
                if (!string.IsNullOrEmpty(i))
                {
                    var instanceKey = i.Split(new char[] { ',' })[0];

                    string customFilePath = ApplicationSettings.ReadValue("Instances", instanceKey, settingsPath);
                    if (!String.IsNullOrEmpty(customFilePath))
                    {
                        // If the second field does not parse, PID becomes 0 and the entry is kept
                        // only when ProcessExists accepts 0.
                        Int32.TryParse(customFilePath.Split(new char[] { ',' })[1], out PID);
                        if (ForegroundSettings.ProcessExists(PID))
                        {
                            processId.Add(customFilePath);
                        }
                    }
                }
            }

            if (processId.Count > 0)
            {
                // Of the live entries, the last one in list order without "*" or ".dvp" supplies
                // the process ID that is brought forward.
                if (processId.Select(x => x).Any(x => !x.Contains("*") && !x.Contains(".dvp")))
                {
                    PID = 0;
                    var lastInstance = processId.Select(last => last).Where(last => !last.Contains("*") && !last.Contains(".dvp")).LastOrDefault().ToString();

                    if (!string.IsNullOrEmpty(lastInstance))
                    {
                        Int32.TryParse(lastInstance.Split(new char[] { ',' })[1], out PID);
                        ForegroundSettings.BringApplicationFront("ProcessViz", PID);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sends filePath through PipeClient so that a ProcessViz window opens it. With no
        /// ProcessViz process running, a new one is started and sent the path after a short pause.
        /// Otherwise the send is repeated at most once per running process: a failed send stops at
        /// once, and the first non-empty response is taken as the process ID to bring forward. For
        /// example, with three processes and an empty reply each time, three sends are made and
        /// nothing is foregrounded.
        /// </summary>
        public void OpenProcessViz(string processVizPath,string filePath)
        {
            Process[] vizProcesses = Process.GetProcessesByName("ProcessViz");
            string response = string.Empty;
            bool result = true;
            int remaining = vizProcesses.Length;

            if (remaining == 0)
            {
                using (var viz = new Process())
                {
                    viz.StartInfo.FileName = processVizPath;
                    viz.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                    viz.Start();
                    // Gives the new process 100 ms to start before the pipe message is sent.
                    Thread.Sleep(100);
                    ProLink.Controls.PipeClient.Send(this.Device.Context.ResourceProvider, filePath, "LaunchDataVizFromProLinkPipe", 6000, out response, out result, false);
                }
                return;
            }

            while (remaining > 0)
            {
                ProLink.Controls.PipeClient.Send(this.Device.Context.ResourceProvider, filePath, "LaunchDataVizFromProLinkPipe", 6000, out response, out result, false);
                if (!result)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(response))
                {
                    int vizProcessId = 0;
                    // An unparsable response leaves the ID at 0, which is still passed to
                    // BringApplicationFront.
                    int.TryParse(response, out vizProcessId);
                    ProLink.Core.Util.ForegroundSettings.BringApplicationFront("ProcessViz", vizProcessId);
                    return;
                }

                remaining--;
            }
        }

        /// <summary>
        /// Builds the trend export and sets filepath before any device access, so the caller
        /// receives a path even when a read or write fails and the method returns without creating
        /// the file. IsMultiPhaseActive selects the column titles, which half of each point's byte
        /// is kept, and the state text.
        /// </summary>
        public void SMVBufferTransfer(out string filepath, bool IsMultiPhaseActive)
        {
            var trendMinuteDatapoints = new List<int>();
            var folderPath = ProLinkPath.ApplicationPath + @"\FlowMultiphaseLogs";
            // Creates FlowMultiphaseLogs under the application folder when it does not yet exist.
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            filepath = CreateFilePath(folderPath);

            var parseData = new StringBuilder();
            // Starts at the Unix epoch; the RTCDate value is added to it as seconds below.
            var dateTime = new DateTime(1970, 1, 1);

            var readData = new ItemValueResultCollection();
            var diagnosticInfo = new DiagnosticInfoCollection();
            var dataItem = new ItemCollection();

            dataItem.Add(new Item("MC_Trend_CurrentHourIndex"));
            dataItem.Add(new Item("MC_Trend_CurrentVariableIndex"));
            dataItem.Add(new Item("RTCDate"));
            dataItem.Add(new Item("Tag_Str8"));
            dataItem.Add(new Item("DeviceUID"));
            dataItem.Add(new Item("TransmitterSoftwareVersionNumber"));
            dataItem.Add(new Item("TimeZone"));
            dataItem.Add(new Item("Model700SoftwareRevision"));
            dataItem.Add(new Item("DeviceTypeCode"));
            dataItem.Add(new Item("SensorType_Str16"));
            dataItem.Add(new Item("SensorSerialNumber"));
            dataItem.Add(new Item("700HartDevID_Int32"));
            dataItem.Add(new Item("700HartDevID_700"));
            dataItem.Add(new Item("FinalAssemblyNumber"));

            // Identity and trend-position items are read in one request at the highest priority.
            // Missing or null items fall back below to "0" strings or to zero numbers.
            StatusCode status = _DeviceWidget.Context.Device.Read(new OperationContext(IOPriority.Highest), dataItem, out readData, out diagnosticInfo);
            var tag = readData.Contains("Tag_Str8") && readData["Tag_Str8"].Value != null ? readData["Tag_Str8"].Value.ToString() : "0";
            var UID = (uint)(readData.Contains("DeviceUID") && readData["DeviceUID"].Value != null ? Convert.ToUInt32(readData["DeviceUID"].Value) : 0);
            // DeviceUID is shown in uppercase hex without padding, so 305419896 becomes 12345678
            // and 0 stays 0.
            var uid = UID.ToString("X");

            var timezoneVal = readData.Contains("TimeZone") && readData["TimeZone"].Value != null ? Convert.ToInt16(readData["TimeZone"].Value) : 0;
            // The numeric time zone is matched against TimeZoneEnumeration, and the item's label
            // is localized for the header.
            var enumdef = ((ProLink.Core.Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("TimeZoneEnumeration").GetItemMatchingValue(timezoneVal);
            var timezone = _DeviceWidget.Device.ResourceProvider.GetString(enumdef.Label);
            var swversion = readData.Contains("TransmitterSoftwareVersionNumber") && readData["TransmitterSoftwareVersionNumber"].Value != null ? readData["TransmitterSoftwareVersionNumber"].Value.ToString() : "0";
            var s800 = readData.Contains("Model700SoftwareRevision") && readData["Model700SoftwareRevision"].Value != null ? "000000" + readData["Model700SoftwareRevision"].Value.ToString() : "00000000";

            // When Model700SoftwareRevision is absent, s800 holds the eight-zero placeholder and
            // is replaced by the transmitter software version with the same six-zero prefix.
            // Status is then set to Good, so the read-status check below lets processing continue.
            if (s800 == "00000000" || string.IsNullOrEmpty(s800))
            {
                s800 = "000000" + swversion;
                status = StatusCode.Good;
            }

            var deviceType = readData.Contains("DeviceTypeCode") && readData["DeviceTypeCode"].Value != null ? readData["DeviceTypeCode"].Value.ToString() : "0";
            var stationName = readData.Contains("SensorType_Str16") && readData["SensorType_Str16"].Value != null ? readData["SensorType_Str16"].Value.ToString() : "0";
            var sensorSerialNum = readData.Contains("SensorSerialNumber") && readData["SensorSerialNumber"].Value != null ? readData["SensorSerialNumber"].Value.ToString() : "0";
            var tranSerialNum = readData.Contains("FinalAssemblyNumber") && readData["FinalAssemblyNumber"].Value != null ? readData["FinalAssemblyNumber"].Value.ToString() : "0";
            var CPUID = readData.Contains("700HartDevID_Int32") && readData["700HartDevID_Int32"].Value != null ? readData["700HartDevID_Int32"].Value.ToString() : "0";
            var HARTID = readData.Contains("700HartDevID_700") && readData["700HartDevID_700"].Value != null ? readData["700HartDevID_700"].Value.ToString() : "0";
            var version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            var ProlinkVersion = version.Major.ToString() + "." + version.Minor.ToString();
            var Build = version.Build.ToString() + "Rev" + version.Revision.ToString();
            var dst = string.Empty;
            dst = !_DeviceWidget.Device.ReadValue<bool>("DayLightSavingsTime") ? _DeviceWidget.ResourceProvider.GetString("DSTOFF") : _DeviceWidget.ResourceProvider.GetString("DSTON");
            var deviceName = !string.IsNullOrEmpty(((ProLink.Core.Device)_DeviceWidget.Device).Identity.DeviceName.ToString()) ? ((ProLink.Core.Device)_DeviceWidget.Device).Identity.DeviceName.ToString() : string.Empty;
            // The header is one line of space-separated KEY:value pairs, followed by the two
            // column titles; the DST label and the time zone share one pair as label:zone.
            var stationHeader = "TAG:" + tag.Trim() + " UID:" + uid.Trim() + " SW:" + "000000" + swversion.Trim() + " 800:" + s800.Trim() + " DeviceType:" + deviceType.Trim() + " Model:" + deviceName + " " + dst.Trim() + ":" + timezone.Trim() + " SM:" + stationName.Trim() + " SSN:" + sensorSerialNum.Trim() + " TSN:" + tranSerialNum.Trim() + " CPUniqueID:" + CPUID.Trim() + " HARTDeviceID:" + HARTID.Trim() + " ProLinkIIIVersion:" + ProlinkVersion.Trim() + " Build:" + Build.Trim();

            if (!IsMultiPhaseActive)
            {
                parseData.Append(string.Format(stationHeader + "\t" + _DeviceWidget.Context.ResourceProvider.GetString("FlowRangeValue_label") + "\t" + _DeviceWidget.Context.ResourceProvider.GetString("FlowRangeState_label") + "\n"));
            }
            else
            {
                parseData.Append(string.Format(stationHeader + "\t" + _DeviceWidget.Context.ResourceProvider.GetString("MultiValue_label") + "\t" + _DeviceWidget.Context.ResourceProvider.GetString("MultiState_label") + "\n"));
            }

            // Checked after the header is built, so a failed read ends the method before any file
            // is written.
            if (!StatusCode.IsGood(status))
            {
                _Log.Error(string.Format("OpenProcessVizOperation :: ReadFlowMultiphaseData() : Read is Failed. Status code : {0}", status));
                return;
            }
            UInt16 HourIndex = 0;
            if (readData.Contains("MC_Trend_CurrentHourIndex") && readData["MC_Trend_CurrentHourIndex"].Value != null)
            {
                UInt16.TryParse(readData["MC_Trend_CurrentHourIndex"].Value.ToString(), out HourIndex);
                _Log.Debug(string.Format("OpenProcessVizOperation :: ReadFlowMultiphaseData() : MC_Trend_CurrentHourIndex value : {0}", HourIndex));
            }

            uint miliseconds = 0;
            if (readData.Contains("RTCDate") && readData["RTCDate"].Value != null)
            {
                UInt32.TryParse(readData["RTCDate"].Value.ToString(), out miliseconds);
                // The value is applied as seconds from the epoch and becomes the timestamp of the
                // newest point.
                dateTime = dateTime.AddSeconds(miliseconds);
            }

            UInt16 Index = 0;
            if (readData.Contains("MC_Trend_CurrentVariableIndex") && readData["MC_Trend_CurrentVariableIndex"].Value != null)
            {
                UInt16.TryParse(readData["MC_Trend_CurrentVariableIndex"].Value.ToString(), out Index);
                _Log.Debug(string.Format("OpenProcessVizOperation :: ReadFlowMultiphaseData() : MC_Trend_CurrentVariableIndex value : {0}", Index));
            }

            // Walks blocks from the current hour index down to 0 inclusive; a HourIndex of 2
            // visits blocks 2, 1 and 0.
            for (int i = HourIndex;i != -1;i--)
            {
                trendMinuteDatapoints.Clear();

                // Writing MC_Trend_Data_Index selects the block that the following
                // MC_Trend_VariableData read returns, so the write must come first, and a failed
                // write ends the export.
                status = _DeviceWidget.Context.Device.Write("MC_Trend_Data_Index", i);
                if (!StatusCode.IsGood(status))
                {
                    _Log.Error(string.Format("OpenProcessVizOperation :: ReadFlowMultiphaseData() : Write is failed for Data Index variable. Status code : {0}", status));
                    return;
                }

                object trendVariableData;
                status = _DeviceWidget.Context.Device.Read("MC_Trend_VariableData", out trendVariableData);
                if (!StatusCode.IsGood(status))
                {
                    _Log.Error(string.Format("OpenProcessVizOperation :: ReadFlowMultiphaseData() : Read is failed for Trend Data Point. Status code : {0}", status));
                    return;
                }
                var startIndex = 0;
                // Only the current block is partly filled, up to the current variable index; older
                // blocks are read from their last slot, 119.
                if (i != HourIndex)
                {
                    startIndex = 119;
                }
                else
                    startIndex = Index;


                   var trendPoints = (byte[])trendVariableData;
                // Each point is two bytes at startIndex*2, read from the newest slot down to slot
                // 0, so a block yields startIndex+1 values. For an Index of 5, the current block
                // gives 6 points from slots 5 to 0. A null byte array yields no points.
                for (var j = 0;j < 120;j++)
                {
                    var pos = startIndex * 2;
                    var data = new byte[2];
                    if (trendPoints != null)
                    {
                        data[0] = trendPoints[pos++];
                        data[1] = trendPoints[pos];

                        int ihigh = data[1];
                        // Only the second byte is used: single-phase mode keeps its upper four
                        // bits and multiphase its lower four, so 0x25 gives 2 or 5.
                        int fnval = !IsMultiPhaseActive ? ihigh >> 4 : ihigh & 0x0f;
                        trendMinuteDatapoints.Add(fnval);
                        startIndex -= 1;
                        if (startIndex == -1)
                        {
                            break;
                        }
                    }
                }

                // Timestamps start from the RTC time and count back 10 seconds per point. Each
                // older block continues from where the newer block ended.
                AppendLatestValues(trendMinuteDatapoints, IsMultiPhaseActive, parseData, dateTime);
                dateTime = dateTime.AddSeconds(-10 * trendMinuteDatapoints.Count);
            }

                // Passing false overwrites any file of the same name, and the text is written as
                // UTF-16 through Encoding.Unicode.
                using (var sw = new StreamWriter(filepath, false, Encoding.Unicode))
                {
                    sw.Write(parseData);
                    sw.Dispose();
                    _Log.Debug("File Created");
                }
            
        }

        /// <summary>
        /// Writes one tab-separated row of timestamp, number and state text per point, in list
        /// order, stepping the timestamp back 10 seconds per row from the given start. Any
        /// exception is logged and ends the appending, leaving the rows already written in
        /// parseData.
        /// </summary>
        private void AppendLatestValues(List<int> flowMultiphaseItems, bool IsMultiphaseActive, StringBuilder parseData, DateTime dateTime)
        {
            try
            {
                var maxMin = flowMultiphaseItems.Count;
                for (var index = 0;index < maxMin;index++)
                {
                    parseData.Append(string.Format(dateTime.ToString("MM/dd/yyyy HH:mm:ss") + "\t" + flowMultiphaseItems[index].ToString() + "\t" + FlowMultiphaseValueString(IsMultiphaseActive, flowMultiphaseItems[index]) + "\n"));
                    dateTime = dateTime.AddSeconds(-10);
                }
            }
            catch (Exception ex)
            {
                _Log.Error(string.Format("OpenProcessVizOperation :: AppendLatestValues() : Error : {0}", ex.Message));
            }
        }

        /// <summary>
        /// Maps a decoded point to its localized state text. Both modes test the same three
        /// FlowMultiphaseValue members but use different labels, and any other value yields an
        /// empty string.
        /// </summary>
        private string FlowMultiphaseValueString(bool IsMultiphase, int value)
        {
            string multiValue = string.Empty;
            if (!IsMultiphase)
            {
                switch (value)
                {
                    case (int)FlowMultiphaseValue.Normal:
                        multiValue = _DeviceWidget.Context.ResourceProvider.GetString("Optimum_label");
                        break;
                    case (int)FlowMultiphaseValue.Zero:
                        multiValue = _DeviceWidget.Context.ResourceProvider.GetString("VerifyZero_label");
                        break;
                    case (int)FlowMultiphaseValue.TooLow:
                        multiValue = _DeviceWidget.Context.ResourceProvider.GetString("FlowToolow_label");
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (value)
                {
                    case (int)FlowMultiphaseValue.Normal:
                        multiValue = _DeviceWidget.Context.ResourceProvider.GetString("SinglePhase_label");
                        break;
                    case (int)FlowMultiphaseValue.Zero:
                        multiValue = _DeviceWidget.Context.ResourceProvider.GetString("ModeratePhase_label");
                        break;
                    case (int)FlowMultiphaseValue.TooLow:
                        multiValue = _DeviceWidget.Context.ResourceProvider.GetString("SeverePhase_label");
                        break;
                }
            }
            return multiValue;
        }

        /// <summary>
        /// Builds folderPath\FlowHistory_&lt;year&gt;_&lt;full month
        /// name&gt;_&lt;day&gt;_&lt;time&gt;.csv from the current local time, with the month name
        /// taken from the current culture.
        /// </summary>
        public string CreateFilePath(string folderPath)
        {
            var dateTime = DateTime.Now;
            string timeFormat = "HHmm";
            System.Globalization.DateTimeFormatInfo time = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
            if (time.LongTimePattern != null)
            {
                // A culture whose long time pattern contains H:mm or HH:mm gets 24-hour HHmm; any
                // other gets 12-hour hhmm, with no AM/PM marker.
                timeFormat = time.LongTimePattern.ToString().Contains("HH:mm") || time.LongTimePattern.ToString().Contains("H:mm") ? "HHmm" : "hhmm";
            }
            return string.Format(@"{0}\{1}_{2}_{3}{4}", folderPath, "FlowHistory", dateTime.ToString("yyyy_MMMM_dd"), dateTime.ToString(timeFormat), ".csv");
        }
    }
}
