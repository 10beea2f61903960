/*
 * Exports a Gen 5 device's flow-range or multiphase history buffer to a CSV, runs two historian
 * transfer passes, and then hands the newest export folder to the external ProcessViz application.
 * Execute checks the storage and instance limits, finds the HistoricalFilesControl through a
 * widget definition, and starts one thread for the download and one for the modal progress window.
 * The download runs in two passes counted by _FileDownloadCount. Pass 0 writes the flow history
 * CSV through SMVBufferTransfer and then calls HistorianDataCheck.
 * TransferOperation_PropertyChanged starts pass 1 when that transfer ends. After pass 1, the
 * number of recorded successes decides whether ProcessViz opens directly or only after a
 * partial-data prompt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using NLog;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ProLink.Controls;
using ProLink.Controls.UserControls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Class for opening data in ProcessViz for Gen 5 Devices
    /// </summary>
    public class OpenProcessVizOperationGen5 : OperationBase
    {
        #region Fields

        private readonly Logger _Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Control found through the widget definition in Execute. Its _TransferOperation raises
        /// the PropertyChanged events that advance the passes, and HistorianDataCheck is called on
        /// it once per pass.
        /// </summary>
        HistoricalFilesControl _DownloadFiles;
        /// <summary>
        /// Last message box answer. It is written inside Dispatcher.Invoke and read right after on
        /// the worker thread, which works because Invoke waits until the dialog returns.
        /// </summary>
        ProLink.MessageBox.MessageBoxResults result;
        /// <summary>
        /// Widget chosen from the view name in Execute; it is only used to look up the
        /// SaveHistoricalFiles control.
        /// </summary>
        DeviceWidget _DeviceWidgetDefinition;

        /// <summary>
        /// Set when Execute launches the downloads. OpenDataInProcessViz subtracts it from _EndTime
        /// to get _TimeDiff in minutes.
        /// </summary>
        DateTime _StartTime;
        DateTime _EndTime;
        double _TimeDiff;
        /// <summary>
        /// Running timestamp for CSV rows: the Unix epoch plus the device RTCDate seconds, lowered
        /// by 10 seconds for each row written.
        /// </summary>
        private DateTime _DateTime;
        /// <summary>
        /// Starts true. SMVBufferTransfer sets it false when a device read or write fails, and
        /// DownloadFilesInBackGround treats false as the failure path. Execute does not reset it.
        /// </summary>
        private bool _IsFlowMultiDataFailed = true;
        /// <summary>
        /// Pass number: 0 for the flow history and the first HistorianDataCheck, 1 for the second.
        /// Only the end of pass 1 finishes the operation.
        /// </summary>
        private int _FileDownloadCount;
        private ProgressBarWindow _ProgressBarWindow;

        /// <summary>
        /// One entry per successful step. A count of 3 (flow history plus two transfers) means
        /// complete data, and every add checks Count != 3 so the count stops at 3.
        /// </summary>
        private ObservableCollection<string> _SuccessfullTransferCollection;

        #endregion

        #region Constructore

        /// <summary>
        /// parameterized constructor
        /// </summary>
        public OpenProcessVizOperationGen5(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Execute method for performing operation
        /// </summary>
        /// <returns>Execute Status</returns>
        public override bool Execute()
        {
            long driveRemovable = ProcessVizRestrictions.GetStorageInformation();
            // Free storage below 500 triggers a Yes/No prompt. A No result aborts.
            if (driveRemovable < 500 && ProlinkMessageBox.Show(string.Format(_DeviceWidget.Context.ResourceProvider.GetString("MemoryLimitExceed"), driveRemovable), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.YesNo, MessageBoxImage.Error) == MessageBoxResults.No)
            {
                return false;
            }
            else
            {
                // Reached when storage is at least 500 or the user answered Yes. A failed instance
                // restriction shows an error and stops the operation.
                if (!ProcessVizRestrictions.InstanceRestriction())
                {
                    ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("InstanceRestrict"), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"),
                   MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            // A missing context, device or resource provider is only logged. The method still
            // returns true without starting a download.
            if (_DeviceWidget.Context == null || _DeviceWidget.Context.Device == null || _DeviceWidget.Context.ResourceProvider == null)
            {
                _Log.Error("OpenProcessVizOperation :: Execute() : Context or Context.Device is Null");
                return true;
            }

            // Resets the per-run state so a repeated Execute starts at pass 0 with no recorded
            // successes.
            _FileDownloadCount = 0;
            _SuccessfullTransferCollection = new ObservableCollection<string>();
            if (!string.IsNullOrEmpty(_DeviceWidget.Name))
            {
                // Only these two view names select a widget definition. Each maps to a widget
                // whose SaveHistoricalFiles control runs the historian transfers.
                if (_DeviceWidget.Name == "MultiPhaseFlowGraphView")
                {
                    _DeviceWidgetDefinition = Device.Context.WidgetCollection["MCMultiPhaseFS"] as DeviceWidget;
                }
                else if (_DeviceWidget.Name == "FlowRangeGraphView")
                {
                    _DeviceWidgetDefinition = Device.Context.WidgetCollection["MCFlowRangeNew"] as DeviceWidget;
                }
                if (_DeviceWidgetDefinition != null)
                {
                    IProLinkControl historicalFilesControl = _DeviceWidgetDefinition.GetControl("SaveHistoricalFiles");
                    _DownloadFiles = historicalFilesControl as HistoricalFilesControl;
                }
            }

            // The window gets the same control. The transfer handler and OpenDataInProcessViz read
            // its IsCancledFromDashBoard flag to stop later steps.
            _ProgressBarWindow = new ProgressBarWindow(_DownloadFiles, _DeviceWidget.Context.ResourceProvider);
            _StartTime = DateTime.Now;
            if (_DeviceWidget.Context.Device != null)
            {
                // Two threads let Execute return at once. One runs the download passes; the other
                // calls ShowPopup(true), which stays blocked in Dispatcher.Invoke while the modal
                // window is open.
                Thread t = new Thread(() => { DownloadFilesInBackGround(); });
                t.Start();
                Thread t1 = new Thread(() => { ShowPopup(true); });
                t1.Start(); 
            }
            return true;
        }

        /// <summary>
        /// To show the pop-up
        /// </summary>
        /// <param name="value">true to show the progress window, false to close it</param>
        public void ShowPopup(bool value)
        {
            try
            {
                // Marshals to the UI thread that owns the window. Invoke is synchronous, so with
                // true the caller waits until the dialog closes, and with false it waits until
                // Close has run.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (value)
                    {
                        _ProgressBarWindow.ShowDialog();
                    }
                    else
                    {
                        _ProgressBarWindow.Close();
                    }
                }));
            }
            catch(Exception ex)
            {
                _Log.Error("Exception occured at HistoricalFilesControl :: ShowPopup()" + ex.Message);
            }
        }
        /// <summary>
        /// Runs one download pass on a new background thread, so the transfer handler that calls it
        /// returns at once. Pass 0 first builds the flow history CSV. Both passes then attach the
        /// handler and call HistorianDataCheck with the pass number. The handler detaches itself
        /// when the transfer ends, so each pass holds one subscription.
        /// </summary>
        public void DownloadFilesInBackGround()
        {
            // Set for both passes. The handler clears it on a successful transfer, or on a failure
            // at pass 1.
            Device.IsDownloadInProgress = true;

            new Thread(() =>
            {
                if (_FileDownloadCount == 0)
                {
                    DownloadFlow();
                    // False means SMVBufferTransfer stopped on a failed read or write. The bar
                    // still moves to 33, but no success is recorded, so this run can at best end
                    // with the partial-data prompt.
                    if (_IsFlowMultiDataFailed == false)
                        UpdateProgressBarValue(33);
                    else
                    {
                        // The flow history counts as one of the three successes that mean complete
                        // data.
                        if (_SuccessfullTransferCollection.Count != 3)
                        {
                            _SuccessfullTransferCollection.Add("Transfer Sucessfull For Flow History");
                        }
                    }
                }
                // The handler is attached before HistorianDataCheck starts the pass, so status
                // changes from that pass reach it.
                _DownloadFiles._TransferOperation.PropertyChanged += TransferOperation_PropertyChanged;
                _DownloadFiles.HistorianDataCheck(_FileDownloadCount, _ProgressBarWindow);
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Creates a new time-stamped folder under FlowMultiphaseLogs for this run and writes the
        /// flow history CSV into it. OpenDataInProcessViz later picks the newest folder there by
        /// write time, which is how this export reaches ProcessViz.
        /// </summary>
        private void DownloadFlow()
        {
            String saveFolderPath = string.Empty;

            bool IsMultiphaseActive = false;

            string folderPath = ProLinkPath.ApplicationPath + "\\FlowMultiphaseLogs";
            // The timestamp uses 24-hour fields, so a run at 2:05:09 PM gives a name ending in
            // _14_05_09.
            string subfoldername = "FlowMultiPhase" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
            string combinedpath = System.IO.Path.Combine(folderPath, subfoldername);

            if (!System.IO.Directory.Exists(combinedpath))
            {
                System.IO.Directory.CreateDirectory(combinedpath);
            }

            // Only MultiPhaseFlowGraphView marks the export as multiphase. Any other name gives
            // the flow-range title.
            if (this._DeviceWidget.Name == "MultiPhaseFlowGraphView")
            {
                IsMultiphaseActive = true;
            }
            else if (this._DeviceWidget.Name == "FlowRangeGraphView")
            {
                IsMultiphaseActive = false;
            }

            SMVBufferTransfer(out saveFolderPath, IsMultiphaseActive, combinedpath);
        }

        /// <summary>
        /// Drives the pass sequence from status changes. A Sucessful status, a set
        /// HistoricalFileFailed, or any status other than Continue or Pending ends the current
        /// pass. The handler then detaches, and either starts pass 1 (after pass 0) or closes the
        /// window and decides about ProcessViz (after pass 1). Continue and Pending changes fall
        /// through with no action.
        /// </summary>
        private void TransferOperation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var transferOperation = sender as ProLink.Controls.FileTransferOperation;

            // A dashboard cancel detaches the handler and closes the window, but the status checks
            // below still run for this event. The cancel flag then blocks starting pass 1 and the
            // launch inside OpenDataInProcessViz.
            if (_ProgressBarWindow.IsCancledFromDashBoard)
            {
                _DownloadFiles._TransferOperation.PropertyChanged -= TransferOperation_PropertyChanged;
                ShowPopup(false);
            }

            if (transferOperation != null)
            {
                if (transferOperation.fileTransferStatus.Equals(FileTransferStatus.Sucessful))
                {
                    _DownloadFiles._TransferOperation.PropertyChanged -= TransferOperation_PropertyChanged;
                    // Detached first so later events from this transfer cannot run this branch
                    // twice.
                    if (_SuccessfullTransferCollection.Count != 3)
                    {
                        _SuccessfullTransferCollection.Add("Transfer Sucessfull For" + transferOperation.CurrentFileTransferName);
                    }
                    Device.IsDownloadInProgress = false;
                    // The window closes after pass 1 or after a cancel. A pass-0 success leaves it
                    // open for the next pass.
                    if (_FileDownloadCount == 1 || _ProgressBarWindow.IsCancledFromDashBoard)
                    {
                        ShowPopup(false);
                    }
                    // At pass 1 with fewer than 3 successes, the user is asked whether to open
                    // partial data. Example: the flow history failed but both transfers succeeded,
                    // giving a count of 2. Yes opens the data; No or Cancel only detaches the
                    // handler.
                    if (_SuccessfullTransferCollection.Count != 3 && _FileDownloadCount == 1)
                    {
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            result = ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("ProcessVizPartialDataErrorMessage"), Device.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNoCancel, MessageBoxImage.Error);
                        }));

                        if (result == MessageBoxResults.Yes)
                        {
                            OpenDataInProcessViz();
                        }
                        else if (result == MessageBoxResults.No || result == MessageBoxResults.Cancel)
                        {
                            _DownloadFiles._TransferOperation.PropertyChanged -= TransferOperation_PropertyChanged;
                        }
                    }
                    else if(_SuccessfullTransferCollection.Count == 3 && _FileDownloadCount == 1)
                    {
                        OpenDataInProcessViz();
                    }
                    // The end of pass 0 leads to pass 1. The count is raised before the new thread
                    // starts, so the next completion is handled as pass 1.
                    if (_FileDownloadCount == 0 && !_ProgressBarWindow.IsCancledFromDashBoard)
                    {
                        _FileDownloadCount += 1;
                        DownloadFilesInBackGround();
                    }
                    // Cleared so a failure flag from this transfer does not carry into the next
                    // pass's checks.
                    transferOperation.HistoricalFileFailed = false;
                }
                else if (transferOperation.HistoricalFileFailed || (!transferOperation.fileTransferStatus.Equals(FileTransferStatus.Continue) && !transferOperation.fileTransferStatus.Equals(FileTransferStatus.Pending)))
                {
                    // Failure path: the pass ends without adding a success entry.
                    _DownloadFiles._TransferOperation.PropertyChanged -= TransferOperation_PropertyChanged;

                    if (_FileDownloadCount == 1)
                    {
                        // With earlier successes, the user may still open the partial data unless
                        // the window was cancelled. With none, only an error is shown and
                        // ProcessViz is not opened.
                        if (_SuccessfullTransferCollection.Count > 0)
                        {
                            if (_ProgressBarWindow.IsCancledFromDashBoard != true)
                            {
                                Device.IsDownloadInProgress = false;
                                ShowPopup(false);
                                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                                {
                                    result = ProlinkMessageBox.Show(
                                    Device.Context.ResourceProvider.GetString("ProcessVizPartialDataErrorMessage"),
                                    Device.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNoCancel,
                                    MessageBoxImage.Error);
                                }));
                                if (result == MessageBoxResults.Yes)
                                {
                                    OpenDataInProcessViz();
                                }
                                else if (result == MessageBoxResults.No || result == MessageBoxResults.Cancel)
                                {
                                    _DownloadFiles._TransferOperation.PropertyChanged -= TransferOperation_PropertyChanged;
                                }
                            }
                        }
                        else
                        {
                            Device.IsDownloadInProgress = false;
                            ShowPopup(false);
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                result = ProlinkMessageBox.Show(
                                Device.Context.ResourceProvider.GetString("ProcessVizErrorMessage"),
                                Device.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
                                MessageBoxImage.Error);
                            }));
                        }
                    }

                    // A failed pass 0 still moves on to pass 1, so the second transfer is still
                    // tried.
                    if (_FileDownloadCount == 0 && !_ProgressBarWindow.IsCancledFromDashBoard)
                    {
                        _FileDownloadCount += 1;
                        transferOperation.HistoricalFileFailed = false;
                        DownloadFilesInBackGround();
                    }
                }
            }
        }

        /// <summary>
        /// Sends the newest export folder to ProcessViz. The folder is the subdirectory of
        /// FlowMultiphaseLogs with the latest LastWriteTime; if there is none, an empty path is
        /// sent. Launching needs pass 1 and no dashboard cancel. Runs longer than two minutes ask
        /// the user first.
        /// </summary>
        public void OpenDataInProcessViz()
        {
            string folderPath = ProLinkPath.ApplicationPath + "\\FlowMultiphaseLogs";
            // A start value older than any real folder, so the first subdirectory always wins the
            // first comparison.
            DateTime fileDate = new DateTime(1900, 1, 1);

            string recentfile = string.Empty;

            foreach (string dirpath in Directory.GetDirectories(folderPath))
            {
                DirectoryInfo info = new DirectoryInfo(dirpath);
                DateTime dtmodified = info.LastWriteTime;
                if (dtmodified > fileDate)
                {
                    recentfile = dirpath;
                    fileDate = dtmodified;
                }
            }

            string processVizPath = ProLinkPath.ProcessVizPath;
            _EndTime = DateTime.Now;
            // Elapsed minutes as a fraction. Example: 150 seconds gives 2.5 and takes the prompt
            // path; 90 seconds gives 1.5 and opens directly.
            _TimeDiff = _EndTime.Subtract(_StartTime).TotalMinutes;
            if (_TimeDiff > 2)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    result = ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("OpenProcessVizPopupmessage"), Device.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNoCancel, MessageBoxImage.Information);
                }));
                // The executable check comes after the prompt, so the user answers before learning
                // ProcessViz is unavailable. A missing file ends the method either way.
                if (!File.Exists(processVizPath))
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("ProcessVizUnavailable"), "ProLinkIII", MessageBoxButtons.OK, MessageBoxImage.Information);
                    }));
                    return;
                }
                _Log.Debug("Logged result is " + result.ToString());
                // Only Yes goes on; No and Cancel leave without launching.
                if (result == MessageBoxResults.Yes && _FileDownloadCount == 1 && _ProgressBarWindow.IsCancledFromDashBoard != true)
                {
                    Process[] processes = Process.GetProcessesByName("ProcessViz");
                    string responseFromProcessViz = string.Empty;
                    bool pipeConnected = true;

                    // With no ProcessViz running, one is started maximized. After a 100 ms wait
                    // the folder path is sent over the LaunchDataVizFromProLinkPipe pipe.
                    if (processes.Length == 0)
                    {
                        using (Process process = new Process())
                        {
                            process.StartInfo.FileName = processVizPath;
                            process.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                            process.Start();
                            Thread.Sleep(100);

                            PipeClient.Send(Device.Context.ResourceProvider, recentfile, "LaunchDataVizFromProLinkPipe", 6000, out responseFromProcessViz, out pipeConnected, false);
                        }
                    }
                    else
                    {
                        // With instances running, the send is tried at most once per running
                        // process. A disconnected pipe stops the loop. A non-empty reply is parsed
                        // as the server's process id (0 if not numeric), and that window is
                        // brought to the front.
                        for (int i = processes.Length; i > 0; )
                        {
                            PipeClient.Send(Device.Context.ResourceProvider, recentfile, "LaunchDataVizFromProLinkPipe", 6000, out responseFromProcessViz, out pipeConnected, false);

                            if (!pipeConnected)
                                break;

                            if (!string.IsNullOrEmpty(responseFromProcessViz))
                            {
                                int serverPid = 0;
                                int.TryParse(responseFromProcessViz, out serverPid);

                                ForegroundSettings.BringApplicationFront("ProcessViz", serverPid);
                                break;
                            }
                            --i;
                        }
                    }
                }
            }
            else if (_FileDownloadCount == 1 && _ProgressBarWindow.IsCancledFromDashBoard != true)
            {
                // Runs of two minutes or less skip the prompt and go straight to the same launch
                // logic as the prompt branch.
                if (!File.Exists(processVizPath))
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("ProcessVizUnavailable"), "ProLinkIII", MessageBoxButtons.OK, MessageBoxImage.Information);
                    }));
                    return;
                }
                Process[] processes = Process.GetProcessesByName("ProcessViz");
                string responseFromProcessViz = string.Empty;
                bool pipeConnected = true;

                if (processes.Length == 0)
                {
                    using (Process process = new Process())
                    {
                        process.StartInfo.FileName = processVizPath;
                        process.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                        process.Start();
                        Thread.Sleep(100);

                        PipeClient.Send(Device.Context.ResourceProvider, recentfile, "LaunchDataVizFromProLinkPipe", 6000, out responseFromProcessViz, out pipeConnected, false);
                    }
                }
                else
                {
                    for (int i = processes.Length; i > 0; )
                    {
                        PipeClient.Send(Device.Context.ResourceProvider, recentfile, "LaunchDataVizFromProLinkPipe", 6000, out responseFromProcessViz, out pipeConnected, false);

                        if (!pipeConnected)
                            break;

                        if (!string.IsNullOrEmpty(responseFromProcessViz))
                        {
                            int serverPid = 0;
                            int.TryParse(responseFromProcessViz, out serverPid);

                            ForegroundSettings.BringApplicationFront("ProcessViz", serverPid);
                            break;
                        }
                        --i;
                    }
                }
            }
        }

        /// <summary>
        /// Looks for a running ProcessViz instance listed in Settings.ini beside the executable and
        /// brings one to the front. Each key in the Instances section is cut at its first comma and
        /// looked up. The value's second comma-separated field is read as a process id, and only
        /// entries whose process exists are kept. Returns true after bringing forward a kept value
        /// that contains neither '*' nor '.dvp'; otherwise returns false.
        /// </summary>
        public bool IsInstanceWithData(string processVizPath)
        {
            int processId = 0;
            // Example: ...\ProcessViz.exe becomes ...\Settings.ini.
            string applicationSettingsFilePath = processVizPath.Replace("ProcessViz.exe", "Settings.ini");
            List<string> instanceNamesWithDataFile = new List<string>();

            //Read instance names from setings file
            List<string> instanceNames = new List<string>(ApplicationSettings.ReadValue("Instances", applicationSettingsFilePath));

            //reverse the collection to get the last added instance name
            instanceNames.Reverse();

            foreach (string instance in instanceNames)
            {
                if (!string.IsNullOrEmpty(instance))
                {
                    string instanceName = instance.Split(',')[0];
                    string processName = ApplicationSettings.ReadValue("Instances", instanceName, applicationSettingsFilePath);

                    if (!string.IsNullOrEmpty(processName))
                    {
                        // A value with no comma would throw on the [1] index. A non-numeric field
                        // parses as 0.
                        int.TryParse(processName.Split(',')[1], out processId);
                        if (ForegroundSettings.ProcessExists(processId))
                        {
                            instanceNamesWithDataFile.Add(processName);
                        }
                    }
                }
            }

            if (instanceNamesWithDataFile.Count > 0)
            {
                if (instanceNamesWithDataFile.Select(x => x).Any(x => !x.Contains("*") && !x.Contains(".dvp")))
                {
                    processId = 0;
                    // The list was reversed, so LastOrDefault returns the matching entry that came
                    // first in the order ReadValue returned. The Any check above ensures one
                    // exists.
                    var frstInstance = instanceNamesWithDataFile.Select(last => last).Where(last => !last.Contains("*") && !last.Contains(".dvp")).LastOrDefault();
                    if (!string.IsNullOrEmpty(frstInstance.ToString()))
                    {
                        int.TryParse(frstInstance.ToString().Split(',')[1], out processId);
                        ForegroundSettings.BringApplicationFront("ProcessViz", processId);
                        return true;
                    }
                }
            }
            return false;
        }
        private void UpdateProgressBarValue(int value)
        {
            // Every progress update carries the DownloadFlowHistoryFiles caption; the value is
            // passed as given, e.g. 33 when the flow history ends.
            _ProgressBarWindow.UpdateProgressBarValue(value, Device.Context.ResourceProvider.GetString("DownloadFlowHistoryFiles"));
        }
        /// <summary>
        /// Builds the flow history CSV from the device's trend buffer. One batch read gets the
        /// buffer position, clock and identity values. Each hour slot, from the current hour index
        /// down to 0, is then selected by writing MC_Trend_Data_Index and read as a byte array of
        /// 2-byte samples. Any failed read or write logs, sets _IsFlowMultiDataFailed false, and
        /// returns before a file is written.
        /// </summary>
        public void SMVBufferTransfer(out string filepath, bool IsMultiPhaseActive, string SubFolder)
        {
            List<int> flow = new List<int>();
            List<int> multi = new List<int>();

            if (!Directory.Exists(SubFolder))
            {
                Directory.CreateDirectory(SubFolder);
            }

            // Assigned before any early return, so the out parameter always holds the intended CSV
            // path.
            filepath = CreateFilePath(SubFolder);
            
            StringBuilder parseData = new StringBuilder();
            // RTCDate is read as seconds since this epoch. Example: 3600 gives 01:00:00 on the
            // epoch day as the time of the newest row.
            _DateTime = new DateTime(1970, 1, 1); //Date for FlowMultiphase File entry
            ItemValueResultCollection itemvaluecoll = new ItemValueResultCollection();
            DiagnosticInfoCollection diagnosticInfoCollection = new DiagnosticInfoCollection();
            ItemCollection collection = new ItemCollection();
            collection.Add(new Item("MC_Trend_CurrentHourIndex"));
            collection.Add(new Item("MC_Trend_CurrentVariableIndex"));
            collection.Add(new Item("RTCDate"));
            collection.Add(new Item("Tag_Str8"));
            collection.Add(new Item("DeviceUID"));
            collection.Add(new Item("TransmitterSoftwareVersionNumber"));
            collection.Add(new Item("TimeZone"));
            collection.Add(new Item("Model700SoftwareRevision"));
            collection.Add(new Item("DeviceTypeCode"));
            collection.Add(new Item("SensorType_Str16"));
            collection.Add(new Item("SensorSerialNumber"));
            collection.Add(new Item("700HartDevID_Int32"));
            collection.Add(new Item("700HartDevID_700"));
            collection.Add(new Item("FinalAssemblyNumber"));
            // Waits 500 ms, then reads all fourteen items in one collection. Missing or null
            // values fall back to the defaults below.
            Thread.Sleep(500);
            StatusCode statusCode = _DeviceWidget.Context.Device.Read(new OperationContext(IOPriority.Low), collection, out itemvaluecoll, out diagnosticInfoCollection);
            string sTag = (itemvaluecoll.Contains("Tag_Str8") && itemvaluecoll["Tag_Str8"].Value != null) ? (itemvaluecoll["Tag_Str8"].Value).ToString() : "0";
            UInt32 UID = (uint)((itemvaluecoll.Contains("DeviceUID") && itemvaluecoll["DeviceUID"].Value != null) ? Convert.ToUInt32(itemvaluecoll["DeviceUID"].Value) : 0);
            // Uppercase hex without padding, e.g. 255 becomes FF. A missing UID gives 0.
            string sUID = UID.ToString("X");
            int timeZone =  (itemvaluecoll.Contains("TimeZone") && itemvaluecoll["TimeZone"].Value != null) ? Convert.ToInt16(itemvaluecoll["TimeZone"].Value) : 0;

            // The signed TimeZone value is matched in TimeZoneEnumeration, and its translated
            // label goes into the header.
            EnumItemDefinition TimeZoneEnumItem = ((Device)_DeviceWidget.Device).NDDADeviceConfiguration.GetEnumeration("TimeZoneEnumeration").GetItemMatchingValue(timeZone);
            string timeZoneLabelEnum = _DeviceWidget.Device.ResourceProvider.GetString(TimeZoneEnumItem.Label);
            string sTransmitterSoftwareVersion = (itemvaluecoll.Contains("TransmitterSoftwareVersionNumber") && itemvaluecoll["TransmitterSoftwareVersionNumber"].Value != null) ? (itemvaluecoll["TransmitterSoftwareVersionNumber"].Value).ToString() : "0";
            // The revision is padded with six leading zeros. When it is missing, the transmitter
            // version is used instead and statusCode is forced to Good, so the batch-read check
            // below passes whenever this fallback is taken.
            string sModel700SoftwareRevision = (itemvaluecoll.Contains("Model700SoftwareRevision") && itemvaluecoll["Model700SoftwareRevision"].Value != null) ? "000000"+ (itemvaluecoll["Model700SoftwareRevision"].Value).ToString() : "00000000";
            if (sModel700SoftwareRevision == "00000000" || string.IsNullOrEmpty(sModel700SoftwareRevision))
            {
                sModel700SoftwareRevision = "000000" + sTransmitterSoftwareVersion;
                statusCode = StatusCode.Good;
            }
            string deviceType = (itemvaluecoll.Contains("DeviceTypeCode") && itemvaluecoll["DeviceTypeCode"].Value != null) ? (itemvaluecoll["DeviceTypeCode"].Value).ToString() : "0";
            string sensorType = (itemvaluecoll.Contains("SensorType_Str16") && itemvaluecoll["SensorType_Str16"].Value != null) ? (itemvaluecoll["SensorType_Str16"].Value).ToString() : "0";
            string sensorSerialNumber = (itemvaluecoll.Contains("SensorSerialNumber") && itemvaluecoll["SensorSerialNumber"].Value != null) ? (itemvaluecoll["SensorSerialNumber"].Value).ToString() : "0";
            string tSerialNumber = (itemvaluecoll.Contains("FinalAssemblyNumber") && itemvaluecoll["FinalAssemblyNumber"].Value != null) ? (itemvaluecoll["FinalAssemblyNumber"].Value).ToString() : "0";
            string deviceIDLC = (itemvaluecoll.Contains("700HartDevID_Int32") && itemvaluecoll["700HartDevID_Int32"].Value != null) ? (itemvaluecoll["700HartDevID_Int32"].Value).ToString() : "0";
            string deviceIDFlag = (itemvaluecoll.Contains("700HartDevID_700") && itemvaluecoll["700HartDevID_700"].Value != null) ? (itemvaluecoll["700HartDevID_700"].Value).ToString() : "0";
 
            var versionInfo = Assembly.GetEntryAssembly().GetName().Version;
            string Major = versionInfo.Major.ToString() + "." + versionInfo.Minor.ToString();
            string Build = versionInfo.Build.ToString() + "Rev" + versionInfo.Revision.ToString();

            string dstLine = string.Empty;
            dstLine = _DeviceWidget.Device.ReadValue<bool>("DayLightSavingsTime") == false ? _DeviceWidget.ResourceProvider.GetString("DSTOFF") : _DeviceWidget.ResourceProvider.GetString("DSTON");
            
            var Model = !string.IsNullOrEmpty(((Device)(_DeviceWidget.Device)).Identity.DeviceName.ToString()) ? ((Device)(_DeviceWidget.Device)).Identity.DeviceName.ToString() : string.Empty;

            // One header string of label:value pairs. It is later joined by tabs with the four
            // translated column labels and inserted as the file's second line.
            String Data = "TAG:" + sTag.Trim() + " UID:" + sUID.Trim() + " SW:000000" + sTransmitterSoftwareVersion.Trim() + " 800:" + sModel700SoftwareRevision.Trim() + " DeviceType:" + deviceType.Trim() + " Model:" + Model + " " + dstLine.Trim() + ":" + timeZoneLabelEnum.Trim() + " SM:" + sensorType.Trim() + " SSN:" + sensorSerialNumber.Trim()
                    + " TSN:" + tSerialNumber.Trim() + " CPUniqueID:" + deviceIDLC.Trim() + " HARTDeviceID:" + deviceIDFlag.Trim() + " ProLinkIIIVersion:" + Major.Trim() + " Build:" + Build.Trim();

            // The first line is a title naming the export kind and the local time; row inserts
            // count their offset from its end.
            if (!IsMultiPhaseActive)
            {
                parseData.Append("FlowHistory Export_FlowRange " + DateTime.Now.ToString() + "\n");
            }
            else
            {
                parseData.Append("FlowHistory Export_Multiphase " + DateTime.Now.ToString() + "\n");
            }

            if (!StatusCode.IsGood(statusCode))
            {
                _Log.Error(string.Format("OpenProcessVizOperationGen5 :: ReadFlowMultiphaseData() : Read is Failed. Status code : {0}", statusCode));
                _IsFlowMultiDataFailed = false;
                return;
            }
            else
            {  
                // reading the currenthourindex and rtcdate for the latest set of values
                ushort hourIndex = 0;
                // Missing or unparsable index values stay 0, so only hour slot 0 is read, and only
                // its sample 0.
                if (itemvaluecoll.Contains("MC_Trend_CurrentHourIndex") && itemvaluecoll["MC_Trend_CurrentHourIndex"].Value != null)
                {
                    UInt16.TryParse(itemvaluecoll["MC_Trend_CurrentHourIndex"].Value.ToString(), out hourIndex);
                    _Log.Debug(string.Format("OpenProcessVizOperationGen5 :: ReadFlowMultiphaseData() : MC_Trend_CurrentHourIndex value : {0}", hourIndex));
                }
                uint bintime = 0;
                if (itemvaluecoll.Contains("RTCDate") && itemvaluecoll["RTCDate"].Value != null)
                {
                    uint.TryParse(itemvaluecoll["RTCDate"].Value.ToString(), out bintime);
                    _DateTime = _DateTime.AddSeconds(bintime);
                }
                ushort remainingElements = 0;
                if (itemvaluecoll.Contains("MC_Trend_CurrentVariableIndex") && itemvaluecoll["MC_Trend_CurrentVariableIndex"].Value != null)
                {
                    ushort.TryParse(itemvaluecoll["MC_Trend_CurrentVariableIndex"].Value.ToString(), out remainingElements);
                    _Log.Debug(string.Format("OpenProcessVizOperationGen5 :: ReadFlowMultiphaseData() : MC_Trend_CurrentVariableIndex value : {0}", remainingElements));
                }

                UpdateProgressBarValue(1);

                // Walks the slots from the current hour index down to 0; e.g. index 2 reads slots
                // 2, 1 and 0.
                for (int item = hourIndex; item != -1; item--)
                {
                    flow.Clear();
                    multi.Clear();

                    //Write data index
                    statusCode = _DeviceWidget.Context.Device.Write("MC_Trend_Data_Index", item);
                    if (!StatusCode.IsGood(statusCode))
                    {
                        _Log.Error(string.Format("OpenProcessVizOperationGen5 :: ReadFlowMultiphaseData() : Write is failed for Data Index variable. Status code : {0}", statusCode));
                        _IsFlowMultiDataFailed = false;
                        return;
                    }
                    //Read Trending Data point
                    object value;
                    statusCode = _DeviceWidget.Context.Device.Read("MC_Trend_VariableData", out value);
                    if (!StatusCode.IsGood(statusCode))
                    {
                        _Log.Error(string.Format("OpenProcessVizOperationGen5 :: ReadFlowMultiphaseData() : Read is failed for Trend Data Point. Status code : {0}", statusCode));
                        _IsFlowMultiDataFailed = false;
                        return;
                    }

                    // Parse he remaining data starting from the remaining no of elements in data point variable
                    int localVariable = 0;
                    // The current slot is filled only up to remainingElements. Older slots are
                    // full and are read from sample 119 down to 0.
                    localVariable = item == hourIndex ? remainingElements : 119;
                    byte[] arr = (byte[])value;

                    // Samples are read newest first: sample n sits at bytes 2n and 2n+1. Only the
                    // second byte is decoded: its high nibble is the flow range state and its low
                    // nibble the multiphase state. Example: remainingElements 5 reads samples 5 to
                    // 0, starting at bytes 10 and 11. A second byte of 0x21 gives flow 2 and
                    // multiphase 1. A null array yields no samples for that slot.
                    for (int index = 0; index < 120; index++)
                    {
                        int byteIndex = localVariable * 2;
                        byte[] splitArray = new byte[2];
                        if (arr != null)
                        {
                            splitArray[0] = arr[byteIndex++];
                            splitArray[1] = arr[byteIndex];
                            byte secondvalue = splitArray[1];
                            int type = secondvalue >> 4;
                            int multiPhase = secondvalue & 0x0f;
                            flow.Add(type);
                            multi.Add(multiPhase);
                            localVariable--;
                            if (localVariable == -1)
                            {
                                break;
                            }
                        }
                    }
                    // Slot 0 is written last, so the column header line is inserted after its
                    // rows, directly under the title and above all rows.
                    if (item == 0)
                    {
                        int firstLineIndex = Convert.ToString(parseData).Split('\n').FirstOrDefault().Length + 1;
                        AppendLatestValues(flow, multi, parseData);
                        parseData.Insert(firstLineIndex, String.Format(Data + "\t" + _DeviceWidget.Context.ResourceProvider.GetString("FlowRangeValue_label") + "\t" + _DeviceWidget.Context.ResourceProvider.GetString("FlowRangeState_label") + "\t" + _DeviceWidget.Context.ResourceProvider.GetString("MultiValue_label") + "\t" + _DeviceWidget.Context.ResourceProvider.GetString("MultiState_label")+"\n"));
                    }
                    else
                    {
                        AppendLatestValues(flow, multi, parseData);
                    }

                    // Progress steps 7, 17, 25 and 33 are tied to fixed slot numbers. A current
                    // index below 60 or 35 skips those steps, and every slot from 15 down reports
                    // 25.
                    if (item == 60)
                    {
                        UpdateProgressBarValue(7);
                    }
                    if (item == 35)
                    {
                        UpdateProgressBarValue(17);
                    }
                    if (item <= 15)
                    {
                        UpdateProgressBarValue(25);
                    }
                    if (item == 0)
                    {
                        UpdateProgressBarValue(33);
                    }
                }
            }
            if (_IsFlowMultiDataFailed == false)
            {
                ShowPopup(false);
                return;
            }

            // Encoding.Unicode writes UTF-16, and false overwrites any file at that path.
            using (StreamWriter sw = new StreamWriter(filepath, false, Encoding.Unicode))
            {
                sw.Write(parseData);
                sw.Dispose();
                _Log.Debug("OpenProcessVizOperationGen5 :: SMVBufferTransfer() : File Created Sucessfully");
            }
        }
        /// <summary>
        /// Each row is inserted directly after the title line, so each new row lands above the one
        /// before it. Samples arrive newest first and _DateTime drops 10 seconds per row, so the
        /// finished file lists rows oldest first. Example: times T, T-10 and T-20 in that order end
        /// up as T-20, T-10, T.
        /// </summary>
        private void AppendLatestValues(List<int> flowItems, List<int> multiItems, StringBuilder parseData)
        {
            try
            {
                int itemCount = flowItems.Count;

                // Offset just past the first newline; e.g. a 40-character title gives 41.
                int firstLineIndex = Convert.ToString(parseData).Split('\n').FirstOrDefault().Length + 1;
                for (int i = 0; i < itemCount; i++)
                {
                    parseData.Insert(firstLineIndex, _DateTime.ToString("MM/dd/yyyy HH:mm:ss") + "\t" + flowItems[i].ToString() + "\t" + FlowRangeValueString(flowItems[i]) + "\t" + multiItems[i].ToString() + "\t" + MultiphaseValueString(multiItems[i]) + "\n");
                    this._DateTime = this._DateTime.AddSeconds(-10);
                }
            }
            catch(Exception ex)
            {
                // An exception is only logged. Rows already inserted stay, and the caller goes on
                // to the next slot.
                _Log.Error(string.Format("OpenProcessVizOperation :: AppendLatestValues() : Error : {0}",ex.Message));
            }
        }
        /// <summary>
        /// Maps flow range states 0, 1 and 2 to translated labels; any other nibble value leaves
        /// the cell empty.
        /// </summary>
        private string FlowRangeValueString(int value)
        {
            string flowrange = string.Empty;
            switch (value)
            {
                case 0:
                    flowrange = _DeviceWidget.Context.ResourceProvider.GetString("Optimum_label");
                    break;
                case 1:
                    flowrange = _DeviceWidget.Context.ResourceProvider.GetString("VerifyZero_label");
                    break;
                case 2:
                    flowrange = _DeviceWidget.Context.ResourceProvider.GetString("FlowToolow_label");
                    break;
            }
            return flowrange;
        }
        /// <summary>
        /// Maps multiphase states 0, 1 and 2 to translated labels; any other nibble value leaves
        /// the cell empty.
        /// </summary>
        private string MultiphaseValueString(int value)
        {
            string multiphase = string.Empty;
            switch (value)
            {
                case 0:
                    multiphase = _DeviceWidget.Context.ResourceProvider.GetString("SinglePhase_label");
                    break;
                case 1:
                    multiphase = _DeviceWidget.Context.ResourceProvider.GetString("ModeratePhase_label");
                    break;
                case 2:
                    multiphase = _DeviceWidget.Context.ResourceProvider.GetString("SeverePhase_label");
                    break;
            }
            return multiphase;
        }
        /// <summary>
        /// Builds folder\FlowHistory_year_full month name_day_time.csv using the current culture. A
        /// long time pattern containing H:mm (which also matches HH:mm) keeps the 24-hour HHmm
        /// format; any other pattern uses hhmm. Example: at 2:05 PM, a culture using h:mm:ss tt
        /// gives 0205, and one using HH:mm:ss gives 1405.
        /// </summary>
        public string CreateFilePath(string folderPath)
        {

            DateTime dateTime = DateTime.Now;
            string filePath = string.Empty;
            string eventTimeformat = "HHmm";
            DateTimeFormatInfo ft = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
            if (ft.LongTimePattern != null)
            {
                if (ft.LongTimePattern.ToString().Contains("HH:mm") || ft.LongTimePattern.ToString().Contains("H:mm"))
                {
                    eventTimeformat = "HHmm";
                }
                else
                {
                    eventTimeformat = "hhmm";
                }
            }

            filePath = string.Format("{0}\\{1}_{2}_{3}{4}", folderPath, "FlowHistory", dateTime.ToString("yyyy_MMMM_dd"),
                dateTime.ToString(eventTimeformat), ".csv");
            return filePath;
        }
        #endregion


    }
}
