/*
 * Downloads the device's stored trend history and saves it as a tab-separated text file, which can
 * then be handed to ProcessViz. A save click picks the path and starts a BackgroundWorker. Its
 * DoWork reads identity items to build a header line, then walks back through up to four hour
 * blocks of the device's trend buffer. For each block it writes the hour and variable index items
 * and decodes up to 60 four-byte floats per variable through FetchTrendData and
 * AddTrendDataToList. AppendLatestValues turns each block into timestamped rows placed just below
 * the header, so the file reads oldest first. State is shared in fields: _ParsedData holds the
 * whole file text, eight per-variable lists hold one block at a time, and a cancel flag set on the
 * UI thread is checked by the worker between blocks. The worker changes the UI only through the
 * dispatcher, and AbortHistorianTransfer empties every buffer after success, failure or cancel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using Unity;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using ProLink.MessageBox;
using Application = System.Windows.Forms.Application;
using application = System.Windows.Application;
using FileHelper = ProLink.Core.Util.FileHelper;

namespace ProLink.Controls
{
    public partial class HistoricalDataFilesControl : ProLinkDataControl
    {

        /// <summary>
        /// Target path of the export; set from the save dialog and possibly extended by
        /// FileHelper.AppendFileExtension before the worker writes to it.
        /// </summary>
        private string _FilePath = string.Empty;
        /// <summary>
        /// One worker per download; the click handler creates it, and AbortHistorianTransfer
        /// disposes it and sets it back to null, which lets the next click start a new run.
        /// </summary>
        private BackgroundWorker _Worker;
        /// <summary>
        /// Whole output text built in memory: the identity-and-column-names line first, data rows
        /// inserted below it, and the units line inserted directly under the first line at the end.
        /// It keeps growing until AbortHistorianTransfer clears it.
        /// </summary>
        private StringBuilder _ParsedData = new StringBuilder();
        /// <summary>
        /// These per-variable lists hold only the hour block being processed; FetchTrendData fills
        /// them, AppendLatestValues reads them by a shared row index, and the worker clears them
        /// before the next block, so they must stay the same length.
        /// </summary>
        private List<double> _MassFlow = new List<double>();
        private List<double> _VolumeFlow = new List<double>();
        private List<double> _Density = new List<double>();
        private List<double> _Temperature = new List<double>();
        private List<double> _DriveGain= new List<double>();
        private List<double> _LPO = new List<double>();
        private List<double> _LiveZero = new List<double>();
        /// <summary>
        /// Scratch list for one variable's decoded values, cleared at the start of each variable in
        /// FetchTrendData and copied into the matching list by AddTrendDataToList.
        /// </summary>
        private List<double> _FirstItems= new List<double>();
        private List<double> _RPO = new List<double>(); 
        /// <summary>
        /// Four byte-placement patterns, one per floating-point byte order code, filled in
        /// Initialize.
        /// </summary>
        private uint[] _FloatByteOrders;
        /// <summary>
        /// Byte order code read from the device; used directly as an index into _FloatByteOrders,
        /// so it has to be 0 to 3.
        /// </summary>
        private int _FloatingOrder;
        /// <summary>
        /// Written on the UI thread by CancelLogOperation_Click and read by the worker only after
        /// each hour block and once before the file is written.
        /// </summary>
        private bool _IsOperationCancelled;
        /// <summary>
        /// Timestamp for the next data row; set from the PC clock when fetching starts and moved
        /// back 60 seconds per row, so row times are computed rather than read from the device.
        /// </summary>
        private DateTime _DateTime;
        /// <summary>
        /// Device trend hour and slot position at download start; the first hour block starts
        /// reading at _VariableIndex, and the rollover pass rewrites _HourIndex to the device.
        /// </summary>
        private ushort _HourIndex;
        private ushort _VariableIndex;
        private string _ProcessVizPath = string.Empty;
        /// <summary>
        /// Any entry here, whether a read failure or a cancel, makes LaunchProcessViz show an error
        /// instead of opening the file; cleared at each new download.
        /// </summary>
        private ObservableCollection<string> _FailedTransferCollection = new ObservableCollection<string>();
        readonly Logger _Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Reused across downloads; its FileName is what OpenProcessVizInstance sends to
        /// ProcessViz.
        /// </summary>
        System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
        /// <summary>
        /// Start and end of a download; _TimeDiff, in minutes, decides in LaunchProcessViz whether
        /// the user is asked before ProcessViz opens.
        /// </summary>
        private DateTime _StartTime;
        private DateTime _EndTime;
        private double _TimeDiff;

        public HistoricalDataFilesControl()
        {
            InitializeComponent();
        }


        #region Initialization
        /// <summary>
        /// Must run before a download: it fills _FloatByteOrders, which FetchTrendData indexes, and
        /// enables the ProcessViz option only when its executable path exists.
        /// </summary>
        public override void Initialize()
        {

            _ProcessVizPath = ProLinkPath.ProcessVizPath;
            ProcessVizCheckBox.IsEnabled = File.Exists(_ProcessVizPath);
            // Each entry's bytes, lowest first, give the destination of source bytes 0 to 3:
            // 0x03020100 keeps the order, 0x00010203 reverses it, 0x02030001 swaps the bytes
            // within each half, and 0x01000302 swaps the two halves.
            _FloatByteOrders = new uint[] { 0x00010203u, 0x02030001u, 0x01000302u, 0x03020100u };
            ApplyLabels();
        }
        #endregion

        #region Events
        ///------------------------------------------------------------------------------------------------
        /// <summary>
        /// Handles the Click event of the HistoricalSaveOperation control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        ///------------------------------------------------------------------------------------------------
        private void HistoricalSaveOperation_Click(object sender, RoutedEventArgs e)
        {
            // A click while a download is still running is ignored, so only one worker touches the
            // shared buffers at a time.
            if (_Worker?.IsBusy == true)
            {
                return;
            }
            // Emptied so that this run can open ProcessViz unless it fails or is cancelled.
            _FailedTransferCollection.Clear();
            saveFileDialog.DefaultExt = "csv";
            saveFileDialog.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.Title = "Save As";
            // Default name is "FlowHistory" followed by the device short name.
            saveFileDialog.FileName = "FlowHistory" + Context.Device.DeviceShortName;
            // The dialog is replaced by the one ProLinkSettings.CreateOrSaveDialogPath returns for
            // this widget name, and that returned dialog is the one shown.
            saveFileDialog = (System.Windows.Forms.SaveFileDialog)ProLinkSettings.CreateOrSaveDialogPath(saveFileDialog, DeviceWidget.Name);
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (File.Exists(_ProcessVizPath))
                {
                    // The ProcessViz option is locked while the download runs;
                    // EnableDisableControls, SetReadFailureStatus or the cancel handler enable it
                    // again.
                    ProcessVizCheckBox.IsEnabled = false;
                }
                // Start time feeds _TimeDiff when the download completes.
                _StartTime = DateTime.Now;
                _FilePath = saveFileDialog.FileName.ToString();
                // Reset so that a cancel from an earlier run does not stop this one.
                _IsOperationCancelled = false;
                ProLinkSettings.DialogPathUpdate(DeviceWidget.Name, saveFileDialog.FileName.ToString());
                string extension = Path.GetExtension(_FilePath);
                try
                {
                   // A failure here is only logged; the worker still starts with _FilePath as it
                   // then stands.
                   FileHelper.AppendFileExtension(extension, ref _FilePath);
                }
                catch (Exception ex)
                {
                    _Log.Error(@"HistoricalDataFilesControl :: HistoricalSaveOperation_Click : Exception Caught", ex);
                }
                HistoryDataProgressTxt.Text = Context.ResourceProvider.GetString("PreparingToFileTransfer");
                // No RunWorkerCompleted handler is attached; Worker_DoWork reports everything
                // itself through the dispatcher and AbortHistorianTransfer.
                _Worker = new BackgroundWorker { WorkerSupportsCancellation = true };
                _Worker.DoWork += Worker_DoWork;
                _Worker.RunWorkerAsync();
            }
        }

        ///------------------------------------------------------------------------------------------------
        /// <summary>
        /// Handles the DoWork event of the Worker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        ///------------------------------------------------------------------------------------------------
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {

            #region LocalMembers
            // Runs on the worker thread and does the whole download: reads identity items, builds
            // the header, fetches up to four hour blocks plus an optional rollover pass, inserts
            // the units line and writes the file. Every early exit calls AbortHistorianTransfer,
            // and read failures also queue SetReadFailureStatus on the UI thread. Without Context,
            // Device or ResourceProvider it only logs and returns.
            if (Context == null || Context.Device == null || Context.ResourceProvider == null)
            {
                _Log.Error(@"HistoricalDataFilesControl() :: Worker_DoWork : Context or Context.Device or Context.ResourceProvider is Null");
                return;
            }
            // Unit names for the units line; they are later used as resource keys, so the printed
            // unit text comes from the resource provider.
            string MassFlowUnit = Context.Device.GetPrintItemUnit("MassFlowRate");
            string VolumeFlowUnit = Context.Device.GetPrintItemUnit("VolumeFlowRate");
            string DensityUnit = Context.Device.GetPrintItemUnit("Density");
            string TemperatureUnit = Context.Device.GetPrintItemUnit("Temperature");
            string GSVUnit = Context.Device.GetPrintItemUnit("GSVRefVolumeFlowRate");
            // isLiquid picks between the volume flow and the GSV reference volume flow column name
            // and unit.
            bool isLiquid = Context.Device.IsFeatureEnabled("Liquid");
            bool isRollover = false;
            // Trend position items, the rollover flag and the byte order code are read in the same
            // batch as the identity items, so one status covers all of them.
            string[] Tvars = {"MC_Trend_CurrentHourIndex", "MC_Trend_CurrentVariableIndex", 
                              "MC_Trend_Rollover", "FloatingPointByteOrderCode"};
            ItemValueResultCollection ResultCollection;
            DiagnosticInfoCollection DiagnosticCollection;
            ItemCollection TItemCollection = new ItemCollection();
            TItemCollection.AddItems(Tvars);
            TItemCollection.Add(new Item("Tag_Str8"));
            TItemCollection.Add(new Item("TransmitterSoftwareVersionNumber"));
            TItemCollection.Add(new Item("DeviceTypeCode"));
            TItemCollection.Add(new Item("SensorType_Str16"));
            TItemCollection.Add(new Item("SensorSerialNumber"));
            TItemCollection.Add(new Item("700HartDevID_Int32"));
            TItemCollection.Add(new Item("700HartDevID_700"));
            TItemCollection.Add(new Item("FinalAssemblyNumber"));
            // This status is checked only after the header is built, and it may be overwritten
            // with Good below for some device types.
            StatusCode status = Context.Device.Read(new OperationContext(IOPriority.High), TItemCollection, out ResultCollection, out DiagnosticCollection);
            //Get the device specific data which is specific to each of the Masses
            ItemCollection SpecificBlock = new ItemCollection();
            ItemValueResultCollection SpecificBlockResult;
            DiagnosticInfoCollection SpecificDiagnostic;
            string[] SpecificItems = {"Tag_Str8_9701", "FinalAssemblyNumber_Int32", "LongTag_Str32", 
                                "Model700SoftwareRevision", "SensorSerialNumber_UINT32",
                                "TransmitterSoftwareRevision", "700HartDevID_700_Int32",
                                "FieldbusTag"};
            SpecificBlock.AddItems(SpecificItems);

            // The status of this second read is not inspected; each field taken from it falls back
            // to a default such as "0" when its item is missing or null.
            Context.Device.Read(new OperationContext(IOPriority.High), SpecificBlock, out SpecificBlockResult, out SpecificDiagnostic);
            //get the tagname
            string tagName = string.Empty;
            // Every identity field follows this pattern: the item's text when present and
            // non-null, otherwise a fallback.
            tagName = ResultCollection.Contains("Tag_Str8") && ResultCollection["Tag_Str8"].Value != null ? ResultCollection["Tag_Str8"].Value.ToString() : "0";
            // The device type code decides which read supplies the tag: FieldbusTag for codes 72,
            // 73, 74 and 78, Tag_Str8_9701 for code 30, Tag_Str8 otherwise.
            if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 72 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 73 ||
                ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 74 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 78)     //MVD DIRECT CONNECT
            {
                tagName = SpecificBlockResult.Contains("FieldbusTag") && SpecificBlockResult["FieldbusTag"].Value != null ? SpecificBlockResult["FieldbusTag"].Value.ToString() : "0";
            }
            else
            {
                if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 30)                                //GMSS    
                    tagName = SpecificBlockResult.Contains("Tag_Str8_9701") && SpecificBlockResult["Tag_Str8_9701"].Value != null ? SpecificBlockResult["Tag_Str8_9701"].Value.ToString() : "0";
            }

            // The software version comes from the first of three items that has a value, in this
            // order; it stays empty if none does.
            string SW = string.Empty;
            //Software Version
            if (ResultCollection.Contains("TransmitterSoftwareVersionNumber") && ResultCollection["TransmitterSoftwareVersionNumber"].Value != null)
            {
                SW = ResultCollection["TransmitterSoftwareVersionNumber"].Value.ToString();
            }
            else if (SpecificBlockResult.Contains("TransmitterSoftwareRevision") && SpecificBlockResult["TransmitterSoftwareRevision"].Value != null)
            {
                SW = SpecificBlockResult["TransmitterSoftwareRevision"].Value.ToString();
            }
            else if (SpecificBlockResult.Contains("Model700SoftwareRevision") && SpecificBlockResult["Model700SoftwareRevision"].Value != null)
            {
                SW = SpecificBlockResult["Model700SoftwareRevision"].Value.ToString();
            }
            // 800 Software Version
            String STR800 = String.Empty;
            // For these type codes the 800 field is the NotApplicableInSMV text; code 75 gets
            // "00000011" only on a simulation connection; all others get "000000" plus
            // Model700SoftwareRevision, or "00000000".
            if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 21 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 58 ||
                    ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 61 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 23 ||
                    ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 7 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 40 ||
                    ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 22 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 57 ||
                    ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 59 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 80 ||
                    ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 24 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 30)
                STR800 = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
            else
                if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 75)
                {
                    if (((ProLink.Core.Device)Context.Device).Identity.ConnectionType.Contains("simulation"))
                        STR800 = "00000011";
                    else
                        STR800 = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
                }
                else
                    STR800 = SpecificBlockResult.Contains("Model700SoftwareRevision") && SpecificBlockResult["Model700SoftwareRevision"].Value != null ? "000000" + SpecificBlockResult["Model700SoftwareRevision"].Value.ToString() : "00000000";

            // For codes 50, 52, 54 and 55 the 800 field is replaced by the transmitter software
            // version number, and status is set to Good, so a failed first read does not abort the
            // download for these types.
            if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 52 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 55 ||
                    ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 54 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 50)
            {
                STR800 = ResultCollection.Contains("TransmitterSoftwareVersionNumber") && ResultCollection["TransmitterSoftwareVersionNumber"].Value != null ? "000000" + ResultCollection["TransmitterSoftwareVersionNumber"].Value.ToString() : "00000000";
                status = StatusCode.Good;
            }
            //deviceType
            String deviceType = String.Empty;

            // Type codes with more than two digits lose their last digit, for example 361 becomes
            // "36"; shorter codes are used as they are.
            if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode.ToString().Length > 2)
            {
                deviceType = ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode.ToString().Remove(((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode.ToString().Length - 1, 1);
            }
            else
            {
                deviceType = ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode.ToString();
            }
            //Sensor Serial Number
            String SSN = String.Empty;

            // Sensor serial source: not applicable for code 30, the 32-bit item from the second
            // read for the listed codes, otherwise SensorSerialNumber from the first read.
            if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 30)
            {
                SSN = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
            }
            else if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 55 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 53 ||
                     ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 44 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 40 ||
                     ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 57 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 23 ||
                     ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 59 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 7 ||
                     ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 80 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 50)
            {
                SSN = SpecificBlockResult.Contains("SensorSerialNumber_UINT32") && SpecificBlockResult["SensorSerialNumber_UINT32"].Value != null ? SpecificBlockResult["SensorSerialNumber_UINT32"].Value.ToString() : "0";
            }
            else
            {
                SSN = ResultCollection.Contains("SensorSerialNumber") && ResultCollection["SensorSerialNumber"].Value != null ? ResultCollection["SensorSerialNumber"].Value.ToString() : "0";
            }
            //Meter Model
            string MM = ResultCollection.Contains("SensorType_Str16") && ResultCollection["SensorType_Str16"].Value != null ? ResultCollection["SensorType_Str16"].Value.ToString() : "0";
            // On simulation or offline connections the meter model shows the NotApplicableInSMV
            // text instead of the read value.
            if (((ProLink.Core.Device)Context.Device).Identity.ConnectionType.Contains("simulation") || ((ProLink.Core.Device)Context.Device).Identity.ConnectionType.Contains("offline"))
            {
                MM = Context.Device.ResourceProvider.GetString("NotApplicableInSMV");
            }
            else
                MM = MM.Trim();

            //Transmitter Serial Number
            String TSN = String.Empty;
            // The transmitter serial number comes from FinalAssemblyNumber_Int32 for the listed
            // codes and from FinalAssemblyNumber otherwise.
            if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 53 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 44 ||
                     ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 40 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 57 ||
                     ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 59 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 30 ||
                     ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 7 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 50 ||
                     ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 80)
            {
                TSN = SpecificBlockResult.Contains("FinalAssemblyNumber_Int32") && SpecificBlockResult["FinalAssemblyNumber_Int32"].Value != null ? SpecificBlockResult["FinalAssemblyNumber_Int32"].Value.ToString() : "0";
            }
            else
            {
                TSN = ResultCollection.Contains("FinalAssemblyNumber") && ResultCollection["FinalAssemblyNumber"].Value != null ? ResultCollection["FinalAssemblyNumber"].Value.ToString() : "0";
            }

            //CPUniqueId
            string CPUniqueID = string.Empty;
            // The nested conditional picks the CPUniqueID source: 700HartDevID_Int32 for the first
            // group of codes or any Gen5 device, 700HartDevID_700_Int32 for 53, 44, 80 and 30,
            // 700HartDevID_700 for 65, otherwise the NotApplicableInSMV text.
            CPUniqueID = ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 37 ||
                         ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 41 ||
                         ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 39 ||
                         ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 361 ||
                         ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 42 ||
                         ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 36 ||
                         ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 43 ||
                         ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 38 ||
                         ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 65 ||
                         ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 75 || Context.Device.IsGen5Device
                    ? ResultCollection.Contains("700HartDevID_Int32") && ResultCollection["700HartDevID_Int32"].Value != null ? ResultCollection["700HartDevID_Int32"].Value.ToString() : "0"
                    : ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 53 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 44 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 80 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 30 ? SpecificBlockResult.Contains("700HartDevID_700_Int32") && SpecificBlockResult["700HartDevID_700_Int32"].Value != null ? SpecificBlockResult["700HartDevID_700_Int32"].Value.ToString() : "0"
                      : ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 65 ? ResultCollection.Contains("700HartDevID_700") && ResultCollection["700HartDevID_700"].Value != null ? ResultCollection["700HartDevID_700"].Value.ToString() : "0"
                          : Context.Device.ResourceProvider.GetString("NotApplicableInSMV");

            //HARTDeviceId
            string HARTDeviceID = string.Empty;
            int swNumber;
            // The HART device ID is not applicable for 54, 55, 53 and 43, and for 44 when SW
            // parses to a number below 3; for example, SW "2" on code 44 gives NotApplicableInSMV,
            // while a non-numeric SW falls through to the other branches.
            HARTDeviceID = ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 54 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 55 ||
                           ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 53 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 43 ||
                           (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 44 && int.TryParse(SW, out swNumber) && swNumber < 3)
                        ? Context.Device.ResourceProvider.GetString("NotApplicableInSMV")
                        : ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 24 ||
                           ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 40 ||
                           ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 50
                            ? SpecificBlockResult.Contains("700HartDevID_700_Int32") && SpecificBlockResult["700HartDevID_700_Int32"].Value != null ? SpecificBlockResult["700HartDevID_700_Int32"].Value.ToString() : "0"
                            : ResultCollection.Contains("700HartDevID_700") && ResultCollection["700HartDevID_700"].Value != null ? ResultCollection["700HartDevID_700"].Value.ToString() : "0";

            //ProlinkV3 Software Version
            Version ver = Assembly.GetEntryAssembly().GetName().Version;
            // Version fields come from the running executable's assembly version: Major.Minor,
            // then Build and Revision joined by "Rev".
            string VersionNo = ver.Major + "." + ver.Minor;
            string BuildNo = ver.Build + "Rev" + ver.Revision;

            //DaylightSavings
            string DST = String.Empty;
            if (!Context.Device.ReadValue<bool>("DayLightSavingsTime"))
            {
                DST = Context.ResourceProvider.GetString("DSTOFF");
            }
            else
            {
                DST = Context.ResourceProvider.GetString("DSTON");
            }
            // Device Name //
            string _DeviceName = String.Empty;
            // The device name appears as the Model field of the header.
            _DeviceName = ((ProLink.Core.Device)Context.Device).Identity.DeviceName.ToString();
            //
            string firstline = string.Empty;
            // Only code 61 meets this condition; that variant writes N/A for SM and SSN and adds
            // MM and MSN fields, while the other variant puts the meter model in SM and the sensor
            // serial in SSN.
            if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 61 || ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 61 && ((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 43)
            {
                firstline = "TAG:" + tagName.Trim() + " UID:" + "N/A" + " SW:000000" + SW.Trim() + " 800:" + STR800.Trim() + " DeviceType:" + deviceType.Trim() + " Model:" + _DeviceName + " SM:" + "N/A" + " SSN:" + "N/A" + " TSN:" + TSN.Trim() + " MM:" + MM.Trim() + " MSN:" + SSN.Trim() + " CPUniqueID:" + CPUniqueID.Trim() + " HARTDeviceID:" + HARTDeviceID.Trim() + " ProLinkIIIVersion:" + VersionNo.Trim() + " Build:" + BuildNo.Trim();
            }
            else
            {
                firstline = "TAG:" + tagName.Trim() + " UID:" + "N/A" + " SW:000000" + SW.Trim() + " 800:" + STR800.Trim() + " DeviceType:" + deviceType.Trim() + " Model:" + _DeviceName + " SM:" + MM.Trim() + " SSN:" + SSN.Trim() + " TSN:" + TSN.Trim() + " CPUniqueID:" + CPUniqueID.Trim() + " HARTDeviceID:" + HARTDeviceID.Trim() + " ProLinkIIIVersion:" + VersionNo.Trim() + " Build:" + BuildNo.Trim(); 
            }
            // First line of the file: the identity string, then eight tab-separated column names
            // in the same order as the row values in AppendLatestValues and the variable indices 0
            // to 7 in AddTrendDataToList.
            _ParsedData.Append(String.Format(firstline.Trim() + "\t" 
                + Context.ResourceProvider.GetString("MassFlowRate").Trim() + "\t"
                + Context.ResourceProvider.GetString(isLiquid ? "VolumeFlowRate" : "GSVRefVolumeFlowRate").Trim() + "\t"
                + Context.ResourceProvider.GetString("Density").Trim() + "\t"
                + Context.ResourceProvider.GetString("Temperature").Trim() + "\t"
                + Context.ResourceProvider.GetString("DriveGain").Trim() + "\t"
                + Context.ResourceProvider.GetString("LPOAmplitude").Trim() + "\t"
                + Context.ResourceProvider.GetString("RPOAmplitude").Trim() + "\t"
                + Context.ResourceProvider.GetString("LiveZero").Trim() + "\n"));
            // Length just after the first line; the units line is inserted here at the end, so it
            // becomes the second line, above all data rows.
            var StringBuilderLength = Convert.ToString(_ParsedData).Length;
                        
            // Progress goes to 1, then 12, then 30, 50 and 75 after hour blocks 1 to 3, and 100
            // after the file is written.
            UpdateProgressBarValue(1);
            #endregion
            //Check the read status
            if (!StatusCode.IsGood(status))
            {
                // This check runs after the header has been appended, so AbortHistorianTransfer
                // has to clear _ParsedData here.
                _Log.Error(string.Format(@"HistoricalDataFilesControl() :: Worker_DoWork : Failed to read. Status Code : {0}", status));
                AbortHistorianTransfer();
                // Dispatcher.Invoke is synchronous, so the worker waits until the UI shows the
                // failure before returning.
                this.Dispatcher.Invoke(new Action(SetReadFailureStatus), DispatcherPriority.ContextIdle);
                return;
            }
            
            //Floating Point Byte Order 
            if (ResultCollection.Contains("FloatingPointByteOrderCode") && ResultCollection["FloatingPointByteOrderCode"].Value != null)
            {
                // Parses straight into the field; if the item is absent, the value from the
                // previous run stays, or 0 on the first run, which selects pattern 0x00010203.
                if (!int.TryParse(ResultCollection["FloatingPointByteOrderCode"].Value.ToString(), out _FloatingOrder))
                {
                    _Log.Error(@"HistoricalDataFilesControl() :: Worker_DoWork : Failed to TryParse the FloatingPointByteOrderCode variable value");
                    AbortHistorianTransfer(); 
                    this.Dispatcher.Invoke(new Action(SetReadFailureStatus), DispatcherPriority.ContextIdle);
                    return;
                }
            }

            // If an index item is absent, the local stays 0 while the matching field keeps its
            // previous value.
            ushort hourIndex = 0;
            if (ResultCollection.Contains("MC_Trend_CurrentHourIndex") && ResultCollection["MC_Trend_CurrentHourIndex"].Value != null)
            {
                if (!ushort.TryParse(ResultCollection["MC_Trend_CurrentHourIndex"].Value.ToString(), out hourIndex))
                {
                    _Log.Error("HistoricalDataFilesControl() :: Worker_DoWork : Failed to TryParse the MC_Trend_CurrentHourIndex variable value");
                    AbortHistorianTransfer(); 
                    this.Dispatcher.Invoke(new Action(SetReadFailureStatus), DispatcherPriority.ContextIdle);
                    return;
                }
                // _HourIndex keeps the starting hour, so the rollover pass can return to it after
                // hourIndex has been counted down.
                _HourIndex = hourIndex;
            }

            ushort variableIndex = 0;
            if (ResultCollection.Contains("MC_Trend_CurrentVariableIndex") && ResultCollection["MC_Trend_CurrentVariableIndex"].Value != null )
            {
                if (!ushort.TryParse(ResultCollection["MC_Trend_CurrentVariableIndex"].Value.ToString(), out variableIndex))
                {
                    _Log.Error("HistoricalDataFilesControl() :: Worker_DoWork : Failed to TryParse the MC_Trend_CurrentVariableIndex variable value");
                    AbortHistorianTransfer(); 
                    this.Dispatcher.Invoke(new Action(SetReadFailureStatus), DispatcherPriority.ContextIdle);
                    return;
                }
                _VariableIndex = variableIndex;
            }

            bool ByFlag = false;
            if (ResultCollection.Contains("MC_Trend_Rollover") && ResultCollection["MC_Trend_Rollover"].Value != null)
            {
                // A missing or unparsable rollover value leaves ByFlag false, which ends the walk
                // after hour 0 and skips the rollover pass.
                bool.TryParse(ResultCollection["MC_Trend_Rollover"].Value.ToString(), out ByFlag);
            }

            // Switches the UI into transfer mode: progress visible, save disabled, cancel enabled.
            EnableDisableControls(true);
            UpdateProgressBarValue(12);
            
            // Rows are stamped backwards from this moment.
            _DateTime = DateTime.Now;
            // 60 slots per hour block, matching the 60-second step between row timestamps.
            const int bufferlimit = 60;

            // Walks at most four hour blocks, newest first, starting at the current hour; starting
            // at hour 2, it reads hours 2, 1 and 0 and stops without rollover, and reads 2, 1, 0
            // and 3 with rollover.
            for (int i = 0; i <4; i++)
            {
                //Set the hour to the one from which we need to start fetching the data
                status = Context.Device.Write("MC_Trend_HourIndex", hourIndex);
                if (!StatusCode.IsGood(status))
                {
                    _Log.Error(string.Format(@"HistoricalDataFilesControl() :: Worker_DoWork : Failed to write the Current Hour Index. Status Code : {0}", status));
                    AbortHistorianTransfer(); 
                    this.Dispatcher.Invoke(new Action(SetReadFailureStatus), DispatcherPriority.ContextIdle);
                    return;
                }

                // The returned value is FetchTrendData's success result; false means it already
                // logged the failure and reported it to the UI.
                isRollover = FetchTrendData(i, bufferlimit);

                // Cancel is honored only here, after a whole block of eight variable reads, so a
                // cancel click can take that long to stop the worker.
                if (_IsOperationCancelled)
                {
                    AbortHistorianTransfer();
                    return;
                }

                if (!isRollover)
                {
                    _Log.Error(string.Format(@"HistoricalDataFilesControl() :: Worker_DoWork : Failed to FetchTrendData. Status Code : {0}", isRollover));
                    AbortHistorianTransfer();
                    this.Dispatcher.Invoke(new Action(SetReadFailureStatus), DispatcherPriority.ContextIdle);
                    return;
                }
                // Must run before the lists are cleared below; it turns this block into rows whose
                // timestamps continue from the previous block.
                AppendLatestValues();

                if (i == 1)
                {
                    UpdateProgressBarValue(30);
                }
                else if (i == 2)
                {
                    UpdateProgressBarValue(50);
                }
                else if (i == 3)
                {
                    UpdateProgressBarValue(75);
                }

                // Clearing keeps the lists aligned per block; _FirstItems is cleared inside
                // FetchTrendData instead.
                _MassFlow.Clear();
                _LiveZero.Clear();
                _VolumeFlow.Clear();
                _Temperature.Clear();
                _DriveGain.Clear();
                _LPO.Clear();
                _Density.Clear();
                _RPO.Clear();
                // Moves to the next older hour; decrementing 0 wraps to ushort.MaxValue, which
                // marks the step from hour 0 back to hour 3.
                hourIndex--;
                //   if variable index is exhausted use the previous value
                if (hourIndex == ushort.MaxValue)
                {
                    hourIndex = 3;
                    // Without the rollover flag the walk ends after hour 0.
                    if (!ByFlag)
                    {
                        break;
                    }
                }
            }
            if (ByFlag)
            {
                // The rollover pass goes back to the starting hour's block to read the slots above
                // the current position.
                status = Context.Device.Write("MC_Trend_HourIndex", _HourIndex);
                if (!StatusCode.IsGood(status))
                {
                    _Log.Error(string.Format(@"HistoricalDataFilesControl() :: Worker_DoWork : Failed to read. Status Code : {0}", status));
                    AbortHistorianTransfer(); 
                    this.Dispatcher.Invoke(new Action(SetReadFailureStatus), DispatcherPriority.ContextIdle);
                    return;
                }
                // With _VariableIndex 20, buffer is 40, and passing 3 as the block index makes
                // FetchTrendData start at slot 59, so slots 59 down to 20 are read.
                int buffer = bufferlimit - _VariableIndex;
                FetchTrendData(3, buffer);
                // These rows get the oldest timestamps, continuing back from the last block.
                AppendLatestValues();
            }
            // This second cancel check covers a cancel during the rollover pass.
            if (_IsOperationCancelled)
            {
                AbortHistorianTransfer();
                return;
            }
            // The units line goes in at the saved position, directly under the first line; LPO and
            // RPO both use the Vpp text, and live zero reuses the mass flow unit.
            _ParsedData.Insert(StringBuilderLength, 
                string.Format("DateTime" + "\t" 
                    + Context.ResourceProvider.GetString(MassFlowUnit).Trim() + "\t"
                    + Context.ResourceProvider.GetString(isLiquid ? VolumeFlowUnit : GSVUnit).Trim() + "\t"
                    + Context.ResourceProvider.GetString(DensityUnit).Trim() + "\t"
                    + Context.ResourceProvider.GetString(TemperatureUnit).Trim() + "\t"
                    + Context.ResourceProvider.GetString("DriveGainUnit").Trim() + "\t"
                    + Context.ResourceProvider.GetString("Vpp").Trim() + "\t"
                    + Context.ResourceProvider.GetString("Vpp").Trim() + "\t"
                    + Context.ResourceProvider.GetString(MassFlowUnit).Trim() + "\n"));

            #region WriteFile
            // Overwrites any existing file with UTF-16 little-endian text; row values are doubles
            // formatted with the current culture.
            using (StreamWriter outputFile = new StreamWriter(_FilePath, false, Encoding.Unicode))
            {
                outputFile.Write(_ParsedData);
                outputFile.Dispose();
            }
            UpdateProgressBarValue(100);
            // Keeps the full progress bar on screen for two seconds before EnableDisableControls
            // hides it.
            Thread.Sleep(2000); 
            #endregion
            // Completing the UI also launches ProcessViz when the option is ticked; the worker
            // waits for that through the synchronous dispatcher call.
            EnableDisableControls(false);
            // On success too, this clears _ParsedData and the lists and drops the worker, so the
            // next download starts from an empty buffer.
            AbortHistorianTransfer();
        }

        /// <summary>
        /// For each of the eight trend variables, selects it on the device, reads its byte array
        /// and decodes up to buffer floats, newest slot first, into the matching list. Block 0
        /// starts at slot _VariableIndex; any other Index starts at slot 59. Returns false after
        /// logging and reporting a failed write or read, otherwise true.
        /// </summary>
        private bool FetchTrendData(int Index, int buffer)
        {
            for (int i = 0; i < 8; i++)
            {
                _FirstItems.Clear();
                //Set the variable you want to retrieve the data for
                StatusCode status = Context.Device.Write("MC_Trend_VariableIndex", i);
                if (!StatusCode.IsGood(status))
                {
                    _Log.Error(string.Format(@"HistoricalDataFilesControl :: FetchTrendData() : Failed to write the Current Variable Index . Status Code : {0}", status));
                    AbortHistorianTransfer();
                    this.Dispatcher.Invoke(new Action(SetReadFailureStatus), DispatcherPriority.ContextIdle);
                    return false;
                }
                
                //Get the data and put it in the associated variable
                object obTrendData;
                status = Context.Device.Read("MC_Trend_VariableData", out obTrendData);
                if (!StatusCode.IsGood(status))
                {
                    _Log.Error(string.Format(@"HistoricalDataFilesControl :: FetchTrendData() : Failed to read the Trend Data. Status Code : {0}", status));
                    AbortHistorianTransfer();
                    this.Dispatcher.Invoke(new Action(SetReadFailureStatus), DispatcherPriority.ContextIdle);
                    return false;
                }
                // Four bytes per slot; slot n starts at byte n * 4, so slot 59 uses bytes 236 to
                // 239.
                var arrayObj = (byte[])obTrendData;
                ushort variableindex = 59;

                if (Index == 0)
                {
                    // With _VariableIndex 5 the inner loop reads slots 5 down to 0 and then stops
                    // at the wrap, giving six values for every variable of this block.
                    variableindex = _VariableIndex;
                }
                for (int j = 0; j < buffer; j++)
                {
                    // Decrementing slot 0 wraps to ushort.MaxValue, which ends the block early.
                    if (variableindex == ushort.MaxValue) break;
                    
                    int startIndex = variableindex * 4;
                    byte[] valByte = new byte[4];
                    // The same pattern is used for every value; Initialize shows how each pattern
                    // places the bytes.
                    uint dwValFlt = _FloatByteOrders[_FloatingOrder];
                    // Source byte k of the slot is stored at the index held in byte k of the
                    // pattern, and the four bytes are then converted together.
                    valByte[(int)(dwValFlt & 0xFF)] = arrayObj[startIndex++];
                    valByte[(int)((dwValFlt >> 8) & 0xFF)] = arrayObj[startIndex++];
                    valByte[(int)((dwValFlt >> 16) & 0xFF)] = arrayObj[startIndex++];
                    valByte[(int)(dwValFlt >> 24)] = arrayObj[startIndex++];

                    // The float widens to double when added, so the text written later can show
                    // more digits than the float's own shortest form.
                    var val = BitConverter.ToSingle(valByte, 0);
                    _FirstItems.Add(val);
                    //next item it the previous index because the list read from the bottom
                    variableindex--;
                }
                // Variable index i selects the list and column in the same order as the header.
                AddTrendDataToList(i, _FirstItems);
            }
            return true;
        }

        /// <summary>
        /// Maps trend variable index 0 to 7 onto its list; any other index is ignored.
        /// </summary>
        private void AddTrendDataToList(int index, List<double> list)
        {
            switch (index)
            {
                default:
                    break;
                case 0:
                    _MassFlow.AddRange(list);
                    break;
                case 1:
                    _VolumeFlow.AddRange(list);
                    break;
                case 2:
                    _Density.AddRange(list);
                    break;
                case 3:
                    _Temperature.AddRange(list);
                    break;
                case 4:
                    _DriveGain.AddRange(list);
                    break;
                case 5:
                    _LPO.AddRange(list);
                    break;
                case 6:
                    _RPO.AddRange(list);
                    break;
                case 7:
                    _LiveZero.AddRange(list);
                    break;
            }
        }

        /// <summary>
        /// Turns the current block into rows. Each row is inserted right after the first line, so
        /// later rows, which have older times, end up above earlier ones and the file reads oldest
        /// first. The row count follows _MassFlow, so every list must hold at least that many
        /// items.
        /// </summary>
        private void AppendLatestValues()
        {
            int _Count = _MassFlow.Count;
            string lines = Convert.ToString(_ParsedData);
            string[] LinesAry = lines.Split('\n');
            string FirstLine = LinesAry.FirstOrDefault();
            // Insertion point just past the first line's newline; it stays valid because the units
            // line is added only after all blocks. With _DateTime at 10:00:00, the 10:00 row goes
            // in first and the 09:59 row then goes in above it.
            int Value = FirstLine.Length + 1;
            for (int i = 0; i < _Count; i++)
            {
                _ParsedData.Insert(Value, 
                    string.Format(_DateTime.ToString("MM/dd/yyyy HH:mm:ss").Trim() + "\t"
                    + _MassFlow[i] + "\t"
                    + _VolumeFlow[i] + "\t"
                    + _Density[i] + "\t"
                    + _Temperature[i] + "\t"
                    + _DriveGain[i] + "\t"
                    + _LPO[i] + "\t"
                    + _RPO[i] + "\t"
                    + _LiveZero[i] + "\n"));
                // Each row is one minute older than the one before, and the next block carries on
                // from here.
                _DateTime = _DateTime.AddSeconds(-60);
            }
        }

        /// <summary>
        /// Updates the UI at once but only sets the flag for the worker; the transfer stops at the
        /// worker's next check. The stop message added to _FailedTransferCollection means a ticked
        /// ProcessViz option then shows the error message rather than opening a file.
        /// </summary>
        private void CancelLogOperation_Click(object sender, RoutedEventArgs e)
        {
            // The worker checks this flag only between hour blocks and clears the buffers there,
            // so a block still being read is discarded.
            _IsOperationCancelled = true;
            HistoricalSaveOperation.IsEnabled = true;
            CancelLogOperation.IsEnabled = false;
            UpdateProgressBarValue(0);
            HistoryDataProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferStop");
            HistoryDataProgress.Visibility = Visibility.Collapsed;
            _FailedTransferCollection.Add(HistoryDataProgressTxt.Text);
            if (File.Exists(_ProcessVizPath))
            {
                ProcessVizCheckBox.IsEnabled = true;
            }
            if (ProcessVizCheckBox.IsChecked == true)
            {
                LaunchProcessViz();
            }
        }
        #endregion

        #region HelperMethods

        ///<summary>
        ///This method is used to abort data transfer.
        ///</summary>
        private void AbortHistorianTransfer()
        {
            // Called by the worker on each exit and from Dispose; a later call finds _Worker null
            // and only clears again. Worker_DoWork never reads CancellationPending, so stopping
            // depends on _IsOperationCancelled, not on CancelAsync.
            if (_Worker != null)
            {
                _Worker.CancelAsync();
                _Worker.Dispose();
                _Worker.DoWork -= Worker_DoWork;
                _Worker = null;
            }
            // The null-conditional clears let this run after Dispose has set the lists to null.
            _MassFlow?.Clear();
            _LiveZero?.Clear();
            _VolumeFlow?.Clear();
            _Temperature?.Clear();
            _DriveGain?.Clear();
            _LPO?.Clear();
            _Density?.Clear();
            _RPO?.Clear();
            _ParsedData?.Clear();
            // The half-second pause is added to every abort, including the end of a successful
            // download.
            Thread.Sleep(500);
        }

        ///------------------------------------------------------------------------------------------------
        /// <summary>
        /// Sets the read failure status.
        /// </summary>
        ///------------------------------------------------------------------------------------------------
        private void SetReadFailureStatus()
        {
            // Runs on the UI thread through Dispatcher.Invoke from the worker; it resets the
            // buttons and progress, and the failure entry it adds keeps ProcessViz from opening
            // for this run.
            HistoricalSaveOperation.IsEnabled = true;
            CancelLogOperation.IsEnabled = false;
            UpdateProgressBarValue(0);
            HistoryDataProgress.Visibility = Visibility.Collapsed;
            HistoryDataProgressTxt.Text = Context.ResourceProvider.GetString("ReadFailureOccured");
            _FailedTransferCollection.Add(HistoryDataProgressTxt.Text);
            ProcessVizCheckBox.IsEnabled = true;
        }
        /// <summary>
        /// Applies the labels.
        /// </summary>
        private void ApplyLabels()
        {
            // Needs Context.ResourceProvider, so it only works once a context is set; every text
            // comes from a resource key.
            FeatureNote.Text = Context.ResourceProvider.GetString("HistorianDataNote");
            CheckBoxtext.Text=  Context.ResourceProvider.GetString("CheckBoxName");
            HistoricalSaveOperation.Content = Context.ResourceProvider.GetString("Download");
            CancelLogOperation.Content = Context.ResourceProvider.GetString("Cancel");
            HistorianTxt.Text = Context.ResourceProvider.GetString("HistorianData");
            HistoryDataProgressTxt.Text = Context.ResourceProvider.GetString("ReadyToTransfer");
            HistoricalTxt.Text = Context.ResourceProvider.GetString("HistoryFiles");
            StatusTxt.Text = Context.ResourceProvider.GetString("Status");
        }


        ///------------------------------------------------------------------------------------------------
        /// Updates the progress bar value.
        ///------------------------------------------------------------------------------------------------
        private void UpdateProgressBarValue(int value)
        {
            // The synchronous dispatcher call lets the worker thread update the bar and makes it
            // wait until the update is done.
            application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                HistoryDataProgress.UpdateProgressBarValue(value);
            }));
        }

        ///------------------------------------------------------------------------------------------------
        /// Enable or disable the gui controls
        ///------------------------------------------------------------------------------------------------
        private void EnableDisableControls(bool value)
        {
            // true enters transfer mode; false finishes a successful download, computes _TimeDiff
            // when ProcessViz exists and launches it if the option is ticked. Runs on the UI
            // thread and blocks the calling worker until done.
            application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (value)
                {
                    HistoryDataProgressTxt.Text = Context.ResourceProvider.GetString("FileTransferProgressMsg");
                    HistoryDataProgress.Visibility = Visibility.Visible;
                    HistoricalSaveOperation.IsEnabled = false;
                    CancelLogOperation.IsEnabled = true;
                }
                else
                {
                    HistoryDataProgressTxt.Text = Context.ResourceProvider.GetString("TransferCompleted");
                    HistoryDataProgress.Visibility = Visibility.Collapsed;
                    HistoricalSaveOperation.IsEnabled = true;
                    if (File.Exists(_ProcessVizPath))
                    {
                        _EndTime = DateTime.Now;
                        // Minutes from the click to completion; more than 2 makes LaunchProcessViz
                        // ask before opening.
                        _TimeDiff = _EndTime.Subtract(_StartTime).TotalMinutes;
                        ProcessVizCheckBox.IsEnabled = true;
                    }
                    if (ProcessVizCheckBox.IsChecked == true)
                    {
                        LaunchProcessViz();
                    }
                    CancelLogOperation.IsEnabled = false;
                }
            }));
        }

        ///------------------------------------------------------------------------------------------------
        /// <summary>
        /// Launches the process viz.
        /// </summary>
        ///------------------------------------------------------------------------------------------------
        private void LaunchProcessViz()
        {
            // Any failure or cancel recorded since the last click blocks opening and shows an
            // error instead.
            if (_FailedTransferCollection.Count > 0)
            {
                ProlinkMessageBox.Show(Context.ResourceProvider.GetString("ProcessVizErrorMessage"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                return;
            }

            // For downloads longer than two minutes the user confirms first, otherwise ProcessViz
            // opens straight away; _TimeDiff is refreshed only when ProcessViz exists, so
            // otherwise it holds an earlier run's value.
            if (_TimeDiff > 2)
            {
                if (ProlinkMessageBox.Show(Context.ResourceProvider.GetString("OpenProcessVizPopupmessage"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Asterisk) == MessageBoxResults.Yes)
                {
                    OpenProcessVizInstance();
                }
            }
            else
            {
                OpenProcessVizInstance();
            }
        }

        /// <summary>
        /// Starts ProcessViz or reuses a running instance, and sends it the dialog's file name
        /// through PipeClient.Send.
        /// </summary>
        private void OpenProcessVizInstance()
        {
            var processVizPath = ProLinkPath.ProcessVizPath;
            if (!File.Exists(processVizPath))
            {
                ProlinkMessageBox.Show(Context.ResourceProvider.GetString("ProcessVizUnavailable"), "ProLinkIII", MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                return;
            }
            var result = MessageBoxResults.None;
            //check the storage availability
            long availBytes = ProcessVizRestrictions.GetStorageInformation();

            //if storage is below 500MB throw a message stating low storage and get user confirmation
            if (availBytes < 500)
            {
                result = ProlinkMessageBox.Show(string.Format(Context.ResourceProvider.GetString("MemoryLimitExceed"), availBytes), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Error);
            }
            // Opens when the user pressed OK on the low-storage prompt or availBytes is above 500;
            // a value of exactly 500 shows no prompt and opens nothing.
            if (result == MessageBoxResults.OK || availBytes > 500)
            {
                if (!string.IsNullOrEmpty(ProLinkPath.ProcessVizPath))
                {
                    var vizInstances = Process.GetProcessesByName("ProcessViz");
                    string recievedProcessId = string.Empty;
                    var found = true;
                    if (vizInstances.Length == 0)
                    {
                        // With no running instance, one is started maximized, and the file name is
                        // sent after a two-second wait.
                        using (Process myProcess = new Process())
                        {
                            myProcess.StartInfo.FileName = processVizPath;
                            myProcess.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                            myProcess.Start();
                            Thread.Sleep(2000);
                            PipeClient.Send(Context.ResourceProvider, saveFileDialog.FileName, "LaunchDataVizFromProLinkPipe", 6000, out recievedProcessId, out found);
                        }
                    }
                    else
                    {
                        // With running instances, the file name is sent once per instance until
                        // the pipe reports not found or returns a process id, which is then
                        // brought to the front.
                        foreach (var processInstance in vizInstances)
                        {
                            if (processInstance != null)
                            {
                                PipeClient.Send(Context.ResourceProvider, saveFileDialog.FileName, "LaunchDataVizFromProLinkPipe", 6000, out recievedProcessId, out found);
                                if (found == false)
                                    break;
                                if (!string.IsNullOrEmpty(recievedProcessId))
                                {
                                    int processId;
                                    int.TryParse(recievedProcessId, out processId);
                                    ForegroundSettings.BringApplicationFront("ProcessViz", processId);
                                    break;
                                }
                            }

                        }
                    }
                }
            }
        }
        #endregion

        #region Dispose
        ///------------------------------------------------------------------------------------------------
        /// <summary>
        /// dispose event
        /// </summary>
        ///------------------------------------------------------------------------------------------------
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Aborts first so that the worker is released and the buffers are emptied, then
                // drops the references.
                AbortHistorianTransfer();
                _FirstItems = null;
                _ParsedData = null;
                _MassFlow = null;
                _VolumeFlow = null;
                _Density = null;
                _Temperature = null;
                _LiveZero = null;
                _LPO = null;
                _RPO = null;
                _DriveGain = null;
            }
            base.Dispose(disposable);
        }
        #endregion
    }
}
