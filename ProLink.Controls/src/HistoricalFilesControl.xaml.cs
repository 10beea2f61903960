/*
 * Reads a device's hourly trend buffer on a background worker and writes it to a tab-separated
 * text file in the folder the user picked. Two batch reads of identity items build a one-line
 * metadata header. Then, for each hour from the current hour index down to zero, the method writes
 * the hour index to the device, reads that hour's byte array and splits each entry into FlowItems
 * and MultiItems for AppendLatestValues to add to _ParsedData. _ParsedData, _DateTime, FlowItems,
 * MultiItems and the error and success collections are fields shared with other members of the
 * class. All UI work goes through Dispatcher.Invoke, and every exit path, success included, ends
 * with Abort24HourBufferTransfer.
 */
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Text;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.IO;
using System.Runtime.Serialization.Json;
using MahApps.Metro.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ServiceFilesControl.xaml
    /// </summary>
    public partial class ServiceFilesControl : ProLinkDataControl
    {
        /// <summary>
        /// Runs as a BackgroundWorker DoWork handler, so it is off the UI thread and every control
        /// access has to go through the Dispatcher. It returns early on any failed device write or
        /// read, or on cancellation, after recording a "ReadFailureOccured" entry.
        /// </summary>
        private void _SMVBufferThread_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Sets the shared file-name field from a localized resource string before any device
            // traffic, so other members see which transfer is in progress.
            _CurrentNameOfFile = Context.Device.ResourceProvider.GetString("SMV24hourBuffer");
            // The status line is only updated when the download-all panel is visible. Invoke
            // blocks the worker until the text has been set.
            if (DownloadAllFilesVisiblity == System.Windows.Visibility.Visible)
            {
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    CurrentFileTransfer.Text = Context.ResourceProvider.GetString("DeviceStatus") + ": " + Context.ResourceProvider.GetString("CurrentTransferringFileName") + " " + _FileName;
                }));
            }
            if (Context == null || Context.Device == null || Context.ResourceProvider == null)
            {
                log.Error("HistoricalFilesControl :: ReadFlowMultiphaseData() : Context or Context.Device is Null");
                this.Dispatcher.Invoke(new Action(() =>
                {
                    SMVTwentyFourProgressTxt.Text = Context.ResourceProvider.GetString("ReadFailureOccured");
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                lstErrorList.Visibility = Visibility.Visible;
                _FailedTransferCollection.Add(Context.ResourceProvider.GetString("ReadFailureOccured"));
                ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("ReadFailureOccured") + " " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                Abort24HourBufferTransfer();
                return;
            }
            // The output path is the selected folder plus "\FlowHistory", the device short name
            // and ".csv". The same name is reused on each run, and the StreamWriter below
            // overwrites it.
            string qfilepathandname = folderDialog.SelectedPath + "\\FlowHistory" + Context.Device.DeviceShortName + ".csv";
            // Both fields are reset at the start of every run, so a previous export's text or
            // timestamp never carries over.
            _ParsedData = new StringBuilder();
            _DateTime = new DateTime(1970, 1, 1);
            ItemValueResultCollection results;
            DiagnosticInfoCollection diag;
            ProLink.Core.ItemCollection items = new ProLink.Core.ItemCollection();
            items.Add(new Item("MC_Trend_CurrentHourIndex"));
            items.Add(new Item("MC_Trend_CurrentVariableIndex"));
            items.Add(new Item("RTCDate"));
            items.Add(new Item("Tag_Str8"));
            items.Add(new Item("DeviceUID"));
            items.Add(new Item("TransmitterSoftwareVersionNumber"));
            items.Add(new Item("TimeZone"));
            items.Add(new Item("Model700SoftwareRevision"));
            items.Add(new Item("DeviceTypeCode"));
            items.Add(new Item("SensorType_Str16"));
            items.Add(new Item("SensorSerialNumber"));
            items.Add(new Item("700HartDevID_Int32"));
            items.Add(new Item("700HartDevID_700"));
            items.Add(new Item("FinalAssemblyNumber"));
            // The first batch read holds the trend indexes, the real-time clock and the primary
            // identity items. Its status is the one checked before the hour loop starts.
            var status = Context.Device.Read(new OperationContext(IOPriority.Normal), items, out results, out diag);


            ProLink.Core.ItemCollection items2 = new ProLink.Core.ItemCollection();
            ItemValueResultCollection results2;
            DiagnosticInfoCollection diag2;
            var itemsTime2 = new[]
            {
                "Tag_Str8_9701",
                "FinalAssemblyNumber_Int32",
                "LongTag_Str32",
                "SensorSerialNumber_UINT32",
                "TransmitterSoftwareRevision",
                "700HartDevID_700_Int32",
                "FieldbusTag"
            };
            // The second batch holds alternate-format variants of some identity items. Its results
            // are only looked up item by item with Contains and a null check, so a missing entry
            // falls back to a default.
            items2.AddItems(itemsTime2);
            Context.Device.Read(new OperationContext(IOPriority.Normal), items2, out results2, out diag2);
            var gTag = string.Empty;
            // The device type code decides which of three tag items supplies the TAG field. A
            // missing or null value becomes "0".
            if (Context.Device.Identity.DeviceTypeCode == 72 || Context.Device.Identity.DeviceTypeCode == 73 || Context.Device.Identity.DeviceTypeCode == 74 || Context.Device.Identity.DeviceTypeCode == 78)
            {
                gTag = results2.Contains("FieldbusTag") && results2["FieldbusTag"].Value != null ? results2["FieldbusTag"].Value.ToString() : "0";
            }
            else if (Context.Device.Identity.DeviceTypeCode == 30)
            {
               gTag = results2.Contains("Tag_Str8_9701") && results2["Tag_Str8_9701"].Value != null ? results2["Tag_Str8_9701"].Value.ToString() : "0";
            }
            else
            {
                gTag = results.Contains("Tag_Str8") && results["Tag_Str8"].Value != null ? results["Tag_Str8"].Value.ToString() : "0";
            }
            // DeviceUID is rendered in uppercase hexadecimal without padding, for example 255
            // gives "FF". A missing value gives "0".
            uint gUID = results.Contains("DeviceUID") && results["DeviceUID"].Value != null ? Convert.ToUInt32(results["DeviceUID"].Value) : 0;
            string uid = gUID.ToString("X");
            var gDSTime = results.Contains("TimeZone") && results["TimeZone"].Value != null ? Convert.ToInt16(results["TimeZone"].Value) : 0;

            // The numeric TimeZone value (0 when missing) is matched to an entry of the device's
            // TimeZoneEnumeration, and that entry's label is localized for the header.
            var timeZoneValue = Context.Device.NDDADeviceConfiguration.GetEnumeration("TimeZoneEnumeration").GetItemMatchingValue(gDSTime);
            var timeZoneString = Context.Device.ResourceProvider.GetString(timeZoneValue.Label);

            // On simulated connections the UID is replaced with the localized not-applicable text.
            if (Context.Device.Identity.ConnectionType.Contains("simulation"))
            {
                uid = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
            }
            var versionid = string.Empty;
            // The software version comes from the first non-null of three items, tried in this
            // order. If none is present it stays empty.
            if (results.Contains("TransmitterSoftwareVersionNumber") && results["TransmitterSoftwareVersionNumber"].Value != null)
            {
                versionid = results["TransmitterSoftwareVersionNumber"].Value.ToString();
            }
            else if (results2.Contains("TransmitterSoftwareRevision") && results2["TransmitterSoftwareRevision"].Value != null)
            {
                versionid = results2["TransmitterSoftwareRevision"].Value.ToString();
            }
            else if (results.Contains("Model700SoftwareRevision") && results["Model700SoftwareRevision"].Value != null)
            {
                versionid = results["Model700SoftwareRevision"].Value.ToString();
            }
            var id700 = string.Empty;
            // For the listed device type codes this field is reported as not applicable. Other
            // devices get a zero-padded revision value.
            if (Context.Device.Identity.DeviceTypeCode == 22 || Context.Device.Identity.DeviceTypeCode == 21 || Context.Device.Identity.DeviceTypeCode == 58 || Context.Device.Identity.DeviceTypeCode == 61
                || Context.Device.Identity.DeviceTypeCode == 24 || Context.Device.Identity.DeviceTypeCode == 23 || Context.Device.Identity.DeviceTypeCode == 75 || Context.Device.Identity.DeviceTypeCode == 7
                || Context.Device.Identity.DeviceTypeCode == 57 || Context.Device.Identity.DeviceTypeCode == 59 || Context.Device.Identity.DeviceTypeCode == 52 || Context.Device.Identity.DeviceTypeCode == 55 
                || Context.Device.Identity.DeviceTypeCode == 54 || Context.Device.Identity.DeviceTypeCode == 50 || Context.Device.Identity.DeviceTypeCode == 80 || Context.Device.Identity.DeviceTypeCode == 40)
            {
                id700 = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
            }
            else
            {
                // The revision is prefixed with six zeros, so a revision of "12" gives "00000012".
                // When the item is missing, the sentinel "00000000" triggers the fallback below.
                id700 = results.Contains("Model700SoftwareRevision") && results["Model700SoftwareRevision"].Value != null ? "000000" + results["Model700SoftwareRevision"].Value.ToString() : "00000000";
                // The fallback builds the value from versionid instead. With an empty versionid
                // the result is just "000000".
                if (id700 == "00000000" || string.IsNullOrEmpty(id700))
                {
                    id700 = "000000" + versionid;
                    status = StatusCode.Good;
                }
            }

            var DevType = string.Empty;
            // Codes of three or more decimal digits lose their last digit, so 361 becomes "36",
            // while a two-digit code such as 72 is kept whole.
            if (Context.Device.Identity.DeviceTypeCode.ToString().Length > 2)
            {
                DevType = Context.Device.Identity.DeviceTypeCode.ToString().Remove(Context.Device.Identity.DeviceTypeCode.ToString().Length - 1, 1);
            }
            else
            {
                DevType = Context.Device.Identity.DeviceTypeCode.ToString();
            }

            var devFId = string.Empty;
            // The sensor serial (SSN field) is not applicable for code 30. For the listed codes it
            // comes from the UINT32 variant in the second batch, and otherwise from the first
            // batch.
            if (Context.Device.Identity.DeviceTypeCode == 30)
            {
                devFId = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
            }
            else if (Context.Device.Identity.DeviceTypeCode == 55 || Context.Device.Identity.DeviceTypeCode == 53 || Context.Device.Identity.DeviceTypeCode == 44 || Context.Device.Identity.DeviceTypeCode == 40 || Context.Device.Identity.DeviceTypeCode == 57 || Context.Device.Identity.DeviceTypeCode == 23 || Context.Device.Identity.DeviceTypeCode == 59 || Context.Device.Identity.DeviceTypeCode == 7 || Context.Device.Identity.DeviceTypeCode == 80 || Context.Device.Identity.DeviceTypeCode == 50) 
            {
               devFId = results2.Contains("SensorSerialNumber_UINT32") && results2["SensorSerialNumber_UINT32"].Value != null ? results2["SensorSerialNumber_UINT32"].Value.ToString() : "0";
            }
            else
            {
               devFId = results.Contains("SensorSerialNumber") && results["SensorSerialNumber"].Value != null ? results["SensorSerialNumber"].Value.ToString() : "0";
            }
            
            var postName = results.Contains("SensorType_Str16") && results["SensorType_Str16"].Value != null ? results["SensorType_Str16"].Value.ToString() : "0";
            // The sensor model text is trimmed only for live connections. A connection type
            // containing "simulation" or "offline" replaces it with the not-applicable text.
            postName = !Context.Device.Identity.ConnectionType.Contains("simulation") && !Context.Device.Identity.ConnectionType.Contains("offline") ? postName.Trim() : Context.Device.ResourceProvider.GetString("NotApplicableInSMV");

            var finalAssembly = string.Empty;
            // The listed codes take the TSN value from the Int32 variant in the second batch. All
            // others use the first-batch item, and a missing value gives "0".
            if (Context.Device.Identity.DeviceTypeCode == 53 || Context.Device.Identity.DeviceTypeCode == 44 || Context.Device.Identity.DeviceTypeCode == 40 || Context.Device.Identity.DeviceTypeCode == 57 || Context.Device.Identity.DeviceTypeCode == 59 || Context.Device.Identity.DeviceTypeCode == 30 || Context.Device.Identity.DeviceTypeCode == 7 || Context.Device.Identity.DeviceTypeCode == 50 || Context.Device.Identity.DeviceTypeCode == 80)
            {
                finalAssembly = results2.Contains("FinalAssemblyNumber_Int32") && results2["FinalAssemblyNumber_Int32"].Value != null ? results2["FinalAssemblyNumber_Int32"].Value.ToString() : "0";
            }
            else
            {
                finalAssembly = results.Contains("FinalAssemblyNumber") && results["FinalAssemblyNumber"].Value != null ? results["FinalAssemblyNumber"].Value.ToString() : "0";
            }
            var cPUid = string.Empty;
            // The device type code picks which HART device ID item supplies the CPUniqueID field.
            // Codes not matched by any branch report not applicable.
            if (Context.Device.Identity.DeviceTypeCode == 37 || Context.Device.Identity.DeviceTypeCode == 41 || Context.Device.Identity.DeviceTypeCode == 39 || Context.Device.Identity.DeviceTypeCode == 361 || Context.Device.Identity.DeviceTypeCode == 42 || Context.Device.Identity.DeviceTypeCode == 36 || Context.Device.Identity.DeviceTypeCode == 43 || Context.Device.Identity.DeviceTypeCode == 38 || Context.Device.Identity.DeviceTypeCode == 65 || Context.Device.Identity.DeviceTypeCode == 72 || Context.Device.Identity.DeviceTypeCode == 71 || Context.Device.Identity.DeviceTypeCode == 70 || Context.Device.Identity.DeviceTypeCode == 75 || Context.Device.Identity.DeviceTypeCode == 78 || Context.Device.Identity.DeviceTypeCode == 76 || Context.Device.Identity.DeviceTypeCode == 79)
            {
                cPUid = results.Contains("700HartDevID_Int32") && results["700HartDevID_Int32"].Value != null ? results["700HartDevID_Int32"].Value.ToString() : "0";
            }
            else if (Context.Device.Identity.DeviceTypeCode == 53 || Context.Device.Identity.DeviceTypeCode == 44 || Context.Device.Identity.DeviceTypeCode == 80 || Context.Device.Identity.DeviceTypeCode == 30)
            {
                cPUid = results2.Contains("700HartDevID_700_Int32") && results2["700HartDevID_700_Int32"].Value != null ? results2["700HartDevID_700_Int32"].Value.ToString() : "0";
            }
            else if (Context.Device.Identity.DeviceTypeCode == 65)
            {
                cPUid = results.Contains("700HartDevID_700") && results["700HartDevID_700"].Value != null ? results["700HartDevID_700"].Value.ToString() : "0";
            }
            else
            {
                cPUid = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
            }


            var hARTid = string.Empty;
            int swRev;
            // Code 44 is not applicable only when versionid parses as an integer below 3. For
            // example "2" matches here, while "5" or a non-numeric string falls through to the
            // last branch.
            if (Context.Device.Identity.DeviceTypeCode == 54 || Context.Device.Identity.DeviceTypeCode == 55 || Context.Device.Identity.DeviceTypeCode == 53 || Context.Device.Identity.DeviceTypeCode == 43 || (Context.Device.Identity.DeviceTypeCode == 44 && int.TryParse(versionid, out swRev) && swRev < 3))
            {
                hARTid = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");

            }
            else if (Context.Device.Identity.DeviceTypeCode == 24 || Context.Device.Identity.DeviceTypeCode == 40 || Context.Device.Identity.DeviceTypeCode == 50)
            {
                hARTid = results2.Contains("700HartDevID_700_Int32") && results2["700HartDevID_700_Int32"].Value != null ? results2["700HartDevID_700_Int32"].Value.ToString() : "0";
            }
            else
            {
                hARTid = results.Contains("700HartDevID_700") && results["700HartDevID_700"].Value != null ? results["700HartDevID_700"].Value.ToString() : "0";
            }

            System.Version vsn = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            var version = vsn.Major.ToString() + "." + vsn.Minor.ToString();
            var build = vsn.Build.ToString() + "Rev" + vsn.Revision.ToString();
            var daylightsaving = string.Empty;
            // The daylight-saving flag is read separately from the batches. It picks the DSTON or
            // DSTOFF label, which becomes the key in front of the time-zone text in the header.
            if (!Context.Device.ReadValue<bool>("DayLightSavingsTime"))
            {
                daylightsaving = Context.ResourceProvider.GetString("DSTOFF");
            }
            else
            {
                daylightsaving = Context.ResourceProvider.GetString("DSTON");
            }
            var name = string.Empty;
            // The model name stays empty when the device or its identity is null.
            if (Context.Device != null && Context.Device.Identity != null)
            {
                name = Context.Device.Identity.DeviceName.ToString();
            }
            // All identity values are joined into a single line of space-separated KEY:value
            // pairs. Each value is trimmed so padding from fixed-length device strings does not
            // leak into the header.
            var metadata = "TAG:" + gTag.Trim() + " UID:" + uid.Trim() + " SW:000000" + versionid.Trim() + " 800:" + id700.Trim() + " DeviceType:" + DevType.Trim() + " Model:"+name+" " + daylightsaving.Trim() + ":" + timeZoneString.Trim() + " SM:" + postName.Trim() + " SSN:" + devFId.Trim() + " TSN:" + finalAssembly.Trim() + " CPUniqueID:" + cPUid.Trim() + " HARTDeviceID:" + hARTid.Trim() + " ProLinkIIIVersion:" + version.Trim() + " Build:" + build.Trim();
            // This title line, with the local time of the export, is the first line of the output.
            // The column header is later inserted directly after it.
            _ParsedData.Append("FlowHistory Export " + DateTime.Now.ToString() + "\n");

            // A bad status here aborts before any trend index is written, so the device's data
            // index is never changed on this path.
            if (!StatusCode.IsGood(status))
            {
                log.Error(string.Format("HistoricalFilesControl :: ReadFlowMultiphaseData() : Read is Failed. Status code : {0}", status));
                this.Dispatcher.Invoke(new Action(() =>
                {
                    SMVTwentyFourProgressTxt.Text = Context.ResourceProvider.GetString("ReadFailureOccured");
                    lstErrorList.Visibility = Visibility.Visible;
                    _FailedTransferCollection.Add(Context.ResourceProvider.GetString("ReadFailureOccured"));
                    ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("ReadFailureOccured") + " " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                Abort24HourBufferTransfer();
                return;
            }
            // Each index defaults to 0 when its item is missing or does not parse as a ushort,
            // because TryParse leaves the out value at 0.
            ushort HourIndexcount = 0;
            if (results.Contains("MC_Trend_CurrentHourIndex") && results["MC_Trend_CurrentHourIndex"].Value != null)
            {
                ushort.TryParse(results["MC_Trend_CurrentHourIndex"].Value.ToString(), out HourIndexcount);
                log.Debug(string.Format("HistoricalFilesControl :: ReadFlowMultiphaseData() : MC_Trend_CurrentHourIndex value : {0}", HourIndexcount));
            }
            uint gDateTime = 0;
            if (results.Contains("RTCDate") && results["RTCDate"].Value != null)
            {
                // RTCDate is taken as seconds added to the 1970 base in _DateTime. For example,
                // 3600 moves it one hour past the base.
                uint.TryParse(results["RTCDate"].Value.ToString(), out gDateTime);
                _DateTime = _DateTime.AddSeconds(gDateTime);
            }
            ushort varIndex = 0;
            if (results.Contains("MC_Trend_CurrentVariableIndex") && results["MC_Trend_CurrentVariableIndex"].Value != null)
            {
                ushort.TryParse(results["MC_Trend_CurrentVariableIndex"].Value.ToString(), out varIndex);
                log.Debug(string.Format("HistoricalFilesControl :: ReadFlowMultiphaseData() : MC_Trend_CurrentVariableIndex value : {0}", varIndex));
            }
            // Swaps the status text for the progress bar and starts it at 1 before the first
            // device round trip.
            this.Dispatcher.Invoke(new Action(() =>
            {
                SMVTwentyFourProgressTxt.Visibility = Visibility.Hidden;
                SMVTwentyFourProgress.Visibility = Visibility.Visible;
                UpdateProgressBarValue(1);
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
            // Walks the hours from the current index down to zero inclusive, so the loop runs
            // HourIndexcount + 1 times. For example, an index of 3 reads hours 3, 2, 1 and 0.
            for (int i = HourIndexcount; i != -1; i--)
            {
                // The lists are cleared each hour so AppendLatestValues only sees the entries
                // decoded for that hour.
                FlowItems.Clear();
                MultiItems.Clear();
                // Cancellation is polled once per hour, before the next write, so a cancel takes
                // effect between device round trips.
                if (_IsOperationCancelled)
                {
                    Abort24HourBufferTransfer();
                    return;
                }
                // Writing the data index selects which hour the following read of
                // MC_Trend_VariableData returns, so the write must come before that read.
                status = Context.Device.Write("MC_Trend_Data_Index", i);

                if (!StatusCode.IsGood(status))
                {
                    log.Error(string.Format("HistoricalFilesControl :: ReadFlowMultiphaseData() : Write is failed for Data Index variable. Status code : {0}", status));
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        SMVTwentyFourProgressTxt.Text = Context.ResourceProvider.GetString("ReadFailureOccured");

                        lstErrorList.Visibility = Visibility.Visible;
                        // Records the text currently shown in the transfer status block as the
                        // failure entry for this path.
                        _FailedTransferCollection.Add(TransferOperation.StatusMessageControlBlock.Text);
                        ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("ReadFailureOccured") + " " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                    Abort24HourBufferTransfer();
                    return;
                }

                object objdata;
                status = Context.Device.Read("MC_Trend_VariableData", out objdata);
                if (!StatusCode.IsGood(status))
                {
                    log.Error(string.Format("HistoricalFilesControl :: ReadFlowMultiphaseData() : Read is failed for Trend Data Point. Status code : {0}", status));
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        SMVTwentyFourProgressTxt.Text = Context.ResourceProvider.GetString("ReadFailureOccured");
                        lstErrorList.Visibility = Visibility.Visible;
                        _FailedTransferCollection.Add(Context.ResourceProvider.GetString("ReadFailureOccured"));
                        ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("ReadFailureOccured") + " " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/Cancel.ico") });
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                    Abort24HourBufferTransfer();
                    return;
                }
                // The current hour is only filled up to varIndex, so reading starts there. Every
                // older hour is full, so reading starts at slot 119, the last of 120 slots.
                int value = i != HourIndexcount ? 119 : varIndex;
                int bytespos = value;
                byte[] flowacquired = new Byte[2];
                var array = (byte[])objdata;
                // Slots are read backwards from the start slot to slot 0, newest first. With
                // varIndex 5 the current hour yields six entries (slots 5 to 0), and a full hour
                // yields 120.
                for (int j = 0; j < 120; j++)
                {
                    // Each slot is two bytes wide, so slot 5 is at bytes 10 and 11, and slot 119
                    // at bytes 238 and 239.
                    int bytespos1 = bytespos * 2;

                    if (array != null)
                    {
                        flowacquired[0] = array[bytespos1++];
                        flowacquired[1] = array[bytespos1];
                        
                        // Only the second byte of the pair is decoded. Its high nibble goes to
                        // FlowItems and its low nibble to MultiItems, so 0x3A gives 3 and 10.
                        byte mySecondByte = flowacquired[1];
                        int highNibbleValue = mySecondByte >> 4;
                        int lowNibbleValue = mySecondByte & 0x0F;

                        FlowItems.Add(highNibbleValue);
                        MultiItems.Add(lowNibbleValue);
                        bytespos--;
                        // Stops once slot 0 has been read. If the array is null, nothing is added
                        // and the hour produces empty lists.
                        if (bytespos == -1)
                        {
                            break;
                        }
                    }
                }
                if (i == 0)
                {
                    // The insert position is just past the first newline, which is the end of the
                    // title line.
                    int istest = _ParsedData.ToString().Split('\n').FirstOrDefault().Length+1;
                    AppendLatestValues();
                    // The column header is inserted at i == 0, after the last hour has been
                    // appended, so it lands between the title line and all data rows. It holds the
                    // metadata followed by four tab-separated localized column labels.
                    _ParsedData.Insert(istest, string.Format(metadata.Trim() + "\t" + Context.ResourceProvider.GetString("FlowRangeValue_label") + "\t" + Context.ResourceProvider.GetString("FlowRangeState_label") + "\t" + Context.ResourceProvider.GetString("MultiValue_label") + "\t" + Context.ResourceProvider.GetString("MultiState_label") + "\n"));
                }
                else
                {
                    AppendLatestValues();
                }
                #region update progress bar value
                // Progress is set at fixed hour indexes: 25 at hour 60 and 50 at hour 35. A run
                // that starts below those hours skips those values.
                if (i == 60)
                {
                    UpdateProgressBarValue(25);
                }
                if (i == 35)
                {
                    UpdateProgressBarValue(50);
                }
                // Every hour at or below 15 sets 75, so the bar holds at 75 until hour 0 sets 100.
                if (i <= 15)
                {
                    UpdateProgressBarValue(75);
                }
                if (i == 0)
                {
                    UpdateProgressBarValue(100);
                }
                #endregion
            }
            // The file is created anew (append is false) and written as UTF-16 with
            // Encoding.Unicode.
            using (var sw = new StreamWriter(qfilepathandname, false, Encoding.Unicode))
            {
                sw.Write(_ParsedData);
                sw.Dispose();
            }
            Thread.Sleep(1000);
            // Restores the status text, marks the transfer as completed, and adds a success entry
            // and the file name to the success collection.
            this.Dispatcher.Invoke(new Action(() =>
            {
                SMVTwentyFourProgressTxt.Visibility = Visibility.Visible;
                SMVTwentyFourProgress.Visibility = Visibility.Hidden;
                ServiceFiletransfer.StatusmessageControlname.Text = Context.ResourceProvider.GetString("TransferCompleted");
                lstErrorList.Visibility = Visibility.Visible;
                ErrorItemList.Add(new ErrorBinding() { ErrorLabel = Context.ResourceProvider.GetString("FileTransferCompletedFor") + " " + _FileName, ImageSource = ProLinkPath.GetAbsoultePath("Images/ticks.png") });
                _SuccessfullTransferCollection.Add(_FileName);
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
            // The success path ends with the same Abort24HourBufferTransfer call used by every
            // failure and cancel exit.
            Abort24HourBufferTransfer();
        }
    }
}
